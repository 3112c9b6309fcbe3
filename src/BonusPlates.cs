/*
 * Draws one bonus legend entry: a single fixed sprite-sheet frame at the plate's position, with
 * its description text beside it. The constructor stores the position, texture and text, and Draw
 * is then called each frame inside an open SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BrickPainter
{
    class BonusPlates
    {
        private int _id;
        private Vector2 _position;
        private Texture2D _texture;
        private int _tileSize = 128;
        private int _totalSprites = 1;
        /// <summary>
        /// Frames are numbered from 1, with 13 per row. Frame 25 falls in the second row at curX
        /// 12, so the source rectangle starts at x = 12*128-128 = 1408, y = 128.
        /// </summary>
        private int _currentSprite = 25;
        private string _description = "";

        public int TileSize { get { return _tileSize; } set { _tileSize = value; } }

        public int      ID       { get { return _id; }       set { _id = value; } }
        public Vector2  Position { get { return _position; } set { _position = value; } }
        public Texture2D Texture { get { return _texture; }  set { _texture = value; } }

        public BonusPlates(int ID, Vector2 Position, Texture2D Texture, string Description)
        {
            _id = ID;
            _position = Position;
            _description = Description;
            _texture = Texture;
        }

        private Rectangle GetSourceRectangle(int index)
        {
            int curY = 0; int curX = index;
            if (index > 13) {curY = _tileSize; curX = index - 13;}

            return new Rectangle(curX * (_tileSize) - _tileSize, curY, _tileSize, _tileSize);
        }

        public void Draw(SpriteBatch sb, SpriteFont sf)
        {
            Vector2 holdPos = _position;
            sb.Draw(_texture, _position, GetSourceRectangle(_currentSprite), Color.White);

            // The text goes 50 pixels below the plate's top and tileSize+30 pixels right of its
            // left edge, so it clears the drawn frame.
            holdPos.Y = holdPos.Y + 50;
            holdPos.X = holdPos.X + (_tileSize + 30);
            sb.DrawString(sf, _description, holdPos, Color.White);
        }
    }
}
