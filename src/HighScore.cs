/*
 * Holds one high-score table entry: its rank, the player's name and the score, each exposed
 * through a read-write property.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BrickPainter
{
    class HighScore
    {
        /// <summary>
        /// The rank is stored exactly as given. Nothing here checks it or derives it from the
        /// score.
        /// </summary>
        private int         _position;
        private string      _name;
        private double      _score;

        public HighScore(int Position, string Name, double Score)
        {
            _position = Position;
            _name = Name;
            _score = Score;
        }

        public int      Position { get { return _position;  } set { _position = value; } }
        public string   Name     { get { return _name;       } set { _name = value;     } }
        public double   Score    { get { return _score;      } set { _score = value;    } }
    }
}
