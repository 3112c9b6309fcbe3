using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrickPainter
{
    /// <summary>
    /// One box of the level select screen: drawn at its position with the level's number on it.
    /// </summary>
    public class LevelSelect
    {
        private int _level;
        private Vector2 _position;

        public int Level { get { return _level; } set { _level = value; } }
        public Vector2 Position { get { return _position; } set { _position = value; } }

        public LevelSelect(int Level, Vector2 Position)
        {
            _level = Level;
            _position = Position;
        }

        public void Draw(SpriteBatch sb, Texture2D box, SpriteFont sf)
        {
            sb.Draw(box, _position, Color.White);
            string number = (_level + 1).ToString();
            Vector2 centre = (new Vector2(box.Width, box.Height) - sf.MeasureString(number)) / 2;
            sb.DrawString(sf, number, _position + centre, Color.Black);
        }
    }
}
