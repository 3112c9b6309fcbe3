/*
 * Holds the viewport size, full-screen flag and board column and row counts as static state that
 * ISO reads on every coordinate conversion. Defaults are height 1024, width 768 and full screen
 * on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrickPainter
{
    class GameSetup
    {

        private static float _viewportHeight = 1024f;
        private static float _viewportWidth = 768f;
        private static bool _fullScreen = true;
        /// <summary>
        /// Columns and rows start at zero; ISO divides one by the other when they differ, so set
        /// both before converting positions.
        /// </summary>
        private static float _gameCols;
        private static float _gameRows;

        public static float GameCols
        {
            get { return _gameCols; }
            set { _gameCols = value; }
        }

        public static float GameRows
        {
            get { return _gameRows; }
            set { _gameRows = value; }
        }


        public static bool FullScreen {
            get { return _fullScreen; }
            set { _fullScreen = value; }
        }

        public static float ViewportHeight
        {
            get { return _viewportHeight; }
            set { _viewportHeight = value; }
        }

        public static float ViewportWidth
        {
            get { return _viewportWidth; }
            set { _viewportWidth = value; }
        }


    }
}
