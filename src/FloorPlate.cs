/*
 * Models one isometric floor tile whose animations are all advanced inside Draw, using the elapsed
 * time gt passed in on each call. DestroyTile starts a flashing countdown that ends with the tile
 * sliding off the bottom of the screen and being marked destroyed. RevealTile starts a loop that
 * plays the sprite frames forward, holds them, then plays them back. PaintPlate starts a short
 * colour flash that ends in red, and it stops both the countdown and the reveal. Hidden or
 * destroyed tiles draw nothing, so their timers freeze.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BrickPainter
{
    class FloorPlate
    {
        private int         _ID;
        private Texture2D   _texture;
        private int         _width;
        private int         _height;
        private int         _tileType;
        private Vector2     _position;
        private int         _currentSprite;
        private int         _previousSprite;
        private Color       _color;
        private bool        _painted;
        private bool        _beingDestroyed;
        private int         DestroyTime = 0;
        private bool        _destroyed;
        private bool        _removingTile;
        private bool        _beingRevealed = false;
        private int         RevealTime = 0;
        /// <summary>
        /// The same length is used twice: as the pause before a reveal plays forward and as the
        /// hold on the last frame before it plays back.
        /// </summary>
        private const int RevealTotalTime = 3000;
        /// <summary>
        /// In the 128-pixel grid layout this is two rows of 13 frames, so frame 26 is the last
        /// frame of the second row.
        /// </summary>
        private int _totalSprites = 26;
        private bool _hiding = false;
        private int HideTime = 0;
        private Color _lastColor;
        private bool _tileCracked;
        private bool _tileExploded;
        private bool _usedBonus = false;
        private bool _movedOff = false;
        private bool _beingPainted = false;
        private int BeingPaintedTime = 0;
        private int PaintedDelay = 100;

        /// <summary>
        /// These values are compared against the int _tileType. Normal and Glass cut frames from a
        /// single strip, and every type above Glass uses the 128-pixel grid.
        /// </summary>
        public enum TileTypes
        {
            Hidden = 0,
            Normal = 1,
            Glass = 2,
            Bomb = 3,
            ExtraLife = 4,
            ExtraTime = 5,
            PaintRowNS = 6,
            PaintRowEW = 7,
            Sticky = 8,
            Slick = 9,
            Reverse = 10
        }

        public bool TileCracked { get { return _tileCracked; } set { _tileCracked = value; } }

        public bool MovedAway { get { return _movedOff; } set { _movedOff = value; } }
        public bool UsedBonus { get { return _usedBonus; } set { _usedBonus = value; } }
        public void ExplodeTile() { _tileExploded = true; }

        /// <summary>
        /// Cracking a tile clears MovedAway. From then on, Draw tints the tile orange until it is
        /// painted.
        /// </summary>
        public void CrackTile()
        {
            _tileCracked = true;
            _movedOff = false;
        }
        public void CrackTileRemove() { _removingTile = true; }

        public int CurrentSprite { get { return _currentSprite; } }
        public int TotalSprites { get { return _totalSprites; } }
        public bool BeingDestroyed      { get { return _beingDestroyed; }   set { _beingDestroyed = value; } }
        public bool BeingRevealed       { get { return _beingRevealed; }    set { _beingRevealed = value; } }
        public bool RemovingTile        { get { return _removingTile; }     set { _removingTile = value; } }
        public bool Destroyed           { get { return _destroyed; }        set { _destroyed = value; } }
        public bool Painted             { get { return _painted; }          set { _painted = value; } }
        public Color Colour             { get { return _color; }    set { _color = value; } }
        public int Width                { get { return _width; }    set { _width = value; } }
        public int Height               { get { return _height; }   set { _height = value; } }
        public int TileType             { get { return _tileType; } set { _tileType = value; } }
        public int ID                   { get { return _ID; }       set { _ID = value; } }
        public Texture2D Texture        { get { return _texture; }  set { _texture = value; } }
        public Vector2 Position         { get { return _position; } set { _position = value; } }
        /// <summary>
        /// Reads and writes the same field as BeingRevealed.
        /// </summary>
        public bool RevealingTile       { get { return _beingRevealed; } set { _beingRevealed = value; } }

        public FloorPlate(int ID, Vector2 Position, Texture2D Texture, int Width, int Height, int TileType)
        {
            _ID = ID;
            _position = Position;
            _width = Width;
            _height = Height;
            _texture = Texture;
            _currentSprite = 1;
            _previousSprite = 1;
            _color = Color.White;
            _beingDestroyed = false;
            _destroyed = false;
            _removingTile = false;
            _tileType = TileType;
        }
        /// <summary>
        /// Setting _painted stops the destroy branch in Draw, which only runs while the tile is
        /// unpainted. Clearing _beingRevealed freezes the reveal at its current frame until the
        /// flash snaps it.
        /// </summary>
        public void PaintPlate()
        {
            _beingPainted = true;
            _painted = true;
            _beingDestroyed = false;
            _usedBonus = true;
            _beingRevealed = false;
        }

        /// <summary>
        /// Frame indices start at 1. Normal and Glass tiles with a width of 128 map index 3 to x =
        /// 256 on row 0. The grid layout maps index 20 to row y = 128, curX 7, x = 768.
        /// </summary>
        private Rectangle GetSourceRectangle(int index)
        {
            Rectangle rt;
            switch (_tileType)
            {
                case (int)TileTypes.Normal:
                case (int)TileTypes.Glass:
                    rt = new Rectangle(index * _width - _width, 0, _width, _height);
                    break;
                default:
                    int curY = 0; int curX = index;
                    if (index > 13) { curY = 128; curX = index - 13; }

                    rt = new Rectangle(curX * 128 - 128, curY, 128, 128);
                    break;
            }

            return rt;
        }

        public void Draw(SpriteBatch sb, int gt, SpriteFont sf)
        {
            if (_tileType.Equals((int)TileTypes.Hidden) || _destroyed.Equals(true)) return;

            // Each 150-unit band alternates on every Draw call between its own colour and pink, by
            // comparing against the last colour drawn. After 450 units the flash ends on red.
            if (_beingPainted)
            {
                if (BeingPaintedTime <= 150)
                {
                    if (_lastColor == Color.Yellow) _color = Color.Pink;
                    else _color = Color.Yellow;
                }
                else if (BeingPaintedTime > 150 && BeingPaintedTime <= 300)
                {
                    if (_lastColor == Color.Orange) _color = Color.Pink;
                    else _color = Color.Orange;
                }
                else if (BeingPaintedTime > 300 && BeingPaintedTime <= 450)
                {
                    if (_lastColor == Color.DarkViolet) _color = Color.Pink;
                    else _color = Color.DarkViolet;
                }
                else if (BeingPaintedTime > 450)
                {
                    _beingPainted = false;
                    _color = Color.Red;
                    // Special tiles snap to their last frame if they were stepping forward, and to
                    // frame 1 otherwise. Normal and Glass tiles always return to frame 1.
                    if (_tileType > (int)TileTypes.Glass)
                    {
                        if (_previousSprite < _currentSprite) _currentSprite = _totalSprites;
                        else _currentSprite = 1;
                    }
                    else _currentSprite = 1;
                }
                BeingPaintedTime += gt;
                _lastColor = _color;
            }
            else if (_painted.Equals(false) && _beingDestroyed.Equals(true))
            {

                // There are three 1500-unit bands, each alternating its colour with white on every
                // call. Past 4500 units the tile starts its removal slide.
                if (DestroyTime <= 1500)
                {
                    if (_lastColor.Equals(Color.Green))
                        _color = Color.White;
                    else
                        _color = Color.Green;
                }
                else if (DestroyTime > 1500 && DestroyTime <= 3000)
                {
                    if (_lastColor.Equals(Color.IndianRed))
                        _color = Color.White;
                    else
                        _color = Color.IndianRed;
                }
                else if (DestroyTime > 3000 && DestroyTime <= 4500)
                {
                    if (_lastColor.Equals(Color.Purple))
                        _color = Color.White;
                    else
                        _color = Color.Purple;
                }
                else if (DestroyTime > 4500) _removingTile = true;
                _lastColor = _color;
                DestroyTime += gt;
            }
            Vector2 drawPos = ISO.TwoDToISO(_position, _width, _height, 20);

            if (_removingTile.Equals(true))
            {

                // On each call the tile drifts 0.2 down and 0.3 right. The drift is also added to
                // _position, so the next projection starts from the moved spot. Once the projected
                // Y reaches the viewport bottom, the tile is marked destroyed, and later Draw
                // calls return early.
                if (drawPos.Y < GameSetup.ViewportHeight)
                {
                    drawPos.Y = drawPos.Y + 0.2F;
                    drawPos.X = drawPos.X + 0.3F;
                    _position.Y = _position.Y + 0.2F;
                    _position.X = _position.X + 0.3F;
                }
                else
                {
                    _removingTile = false;
                    _destroyed = true;
                }
            }
            else
                drawPos = ISO.TwoDToISO(_position, _width, _height, 20);

            // RevealTile presets HideTime to the full wait, so frames advance one per call from 1
            // to 26 straight away. The tile then holds for RevealTotalTime, then steps back one
            // frame per call. When it reaches frame 0 it resets to frame 1 and zeroes HideTime, so
            // the next forward run waits the full 3000 units. The loop repeats until UsedBonus is
            // set, at which point the reveal ends and the tile counts as painted.
            if (_beingRevealed.Equals(true))
            {
                if (_hiding.Equals(true))
                {
                    _previousSprite = _currentSprite;
                    _currentSprite--;
                    if (_currentSprite.Equals(0))
                    {
                        _currentSprite = 1;
                        _previousSprite = 1;
                        _hiding = false;
                        HideTime = 0;

                        if (_usedBonus.Equals(true))
                        {
                            _beingRevealed = false;
                            _painted = true;
                        }

                    }
                }
                else
                {
                    if (HideTime >= RevealTotalTime)
                    {
                        if (_currentSprite.Equals(_totalSprites))
                        {
                            if (RevealTime >= RevealTotalTime)
                            {
                                _hiding = true;
                                RevealTime = 0;
                            }
                            else RevealTime += gt;
                        }
                        else
                        {
                            _previousSprite = _currentSprite;
                            _currentSprite++;
                        }
                    }
                    else HideTime += gt;
                }
            }
            // This runs after the flash code, so an unpainted cracked tile always draws orange,
            // whatever colour a flash has chosen.
            if(_tileCracked.Equals(true)) {
                if(!_painted) _color = Color.Orange;
            }
            sb.Draw(_texture, drawPos, GetSourceRectangle(_currentSprite), _color);
        }

        /// <summary>
        /// This restarts the countdown from zero. It has no visible effect on a tile that is
        /// already painted, because the destroy branch requires it to be unpainted.
        /// </summary>
        public void DestroyTile()
        {
            _beingDestroyed = true;
            DestroyTime = 0;
            _destroyed = false;
        }
        /// <summary>
        /// The sprite is reset to frame 1 here, so a reveal always starts from the first frame.
        /// </summary>
        public void RevealTile()
        {
            _beingRevealed = true;
            HideTime = RevealTotalTime;
            RevealTime = 0;
            _currentSprite = 1;
            _previousSprite = 1;
        }
    }
}
