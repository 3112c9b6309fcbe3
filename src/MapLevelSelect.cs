/*
 * Builds one LevelSelect per level, numbered from 0, laid out in rows of five spaced 128 units
 * apart.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BrickPainter
{
    public class MapLevelSelect
    {
        public List<LevelSelect> Levels = new List<LevelSelect>();
        public MapLevelSelect(int LevelCount)
        {
            int padding = 128;
            int row = 0;
            int col = 0;
            for (int i = 0; i < LevelCount; i++)
            {
                Levels.Add(new LevelSelect(i, new Vector2(col * padding, row * padding)));
                // The column resets after reaching 4, so level 5 starts row 1 at (0, 128) and
                // level 7 sits at (256, 128).
                if (col == 4)
                {
                    col = 0;
                    row++;
                }
                else col++;
            }
        }
    }
}
