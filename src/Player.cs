using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace BrickPainter
{
    class Player
    {
        private int _spriteDirection = 1;
        private int _totalSprites = 26;
        private bool _movingPlayer = false;
        private int spriteDelay = 0;
        private int spriteUpdateDelay = 50;
        private bool _playerDied = false;
        private Vector2 _finalDiePosition = new Vector2(0, 0);
        private float XDieMove = 0;
        private bool _boom = false;
        private bool _slick = false;
        private bool _sticky = false;
        private bool _reverse = false;
        private int _stickyMult = 1;
        public bool Sticky { get { return _sticky; } set { _sticky = value; } }
        public bool Slick { get { return _slick; } set { _slick = value; } }
        public int StickyMult { get { return _stickyMult; } set { _stickyMult = value; } }
        public bool Reverse { get { return _reverse; } set { _reverse = value; } }
        /// <summary>
        /// The values match the tile type numbers used in FloorPlate.
        /// </summary>
        private enum TileTypes
        {
            Sticky = 8,
            Slick = 9,
            Reverse = 10
        }

        private const int cstInitialLives = 3;
        public bool Boom { get { return _boom; } set { _boom = value; } }
        public int TotalSprites { get { return _totalSprites; } set { _totalSprites = value; } }
        public int CurrentSprite { get { return _currentSprite; } set { _currentSprite = value; } }

        public bool PlayerDied { get { return _playerDied; }  set { _playerDied = value; } }
        private Texture2D _texture;
        private int _size;
        private Vector2 _position;
        private int _currentSprite;
        private double _score;
        private int _lives;
        private float _newX;
        private float _newY;
        private Vector2 _lastMovePosition;
        public float NewX { get { return _newX; } set { _newX = value; } }
        public float NewY { get { return _newY; } set { _newY = value; } }

        public bool MovingPlayer { get { return _movingPlayer; } set { _movingPlayer = value; } }
        public int Lives { get { return _lives; } set { _lives = value; } }
        public double Score                     { get { return _score; }    set { _score = value; }
        }
        public int Size                         { get { return _size; }     set { _size = value; }      }
        public Texture2D Texture                  { get { return _texture; }  set { _texture = value; }   }
        public Vector2 Position                 { get { return _position; } set { _position = value; }  }

        public Player(int Size, Texture2D Texture)
        {
            _size = Size;
            _texture = Texture;
            _currentSprite = 1;
            // -2 marks "no pending move" on an axis. The move methods and Draw test for it to tell
            // which axis is moving.
            _newX = -2;
            _newY = -2;
        }

        public void ResetPlayer(bool FirstTime, Vector2 startPosition, Texture2D Texture)
        {

            _position = startPosition;
            _texture = Texture;
            _newX = -2;
            _newY = -2;
            _playerDied = false;
            _movingPlayer = false;
            _lastMovePosition = _position;
            _boom = false;
            _stickyMult = 1;
            // Score and lives reset only when FirstTime is true; otherwise they carry over.
            if (FirstTime.Equals(true))
            {
                _score = 0;
                _lives =  cstInitialLives;
            }
            _currentSprite = 1;
            // Restores the 26-frame length in case it was changed for an explosion.
            _totalSprites = 26;
            _slick = false;
            _sticky = false;
            _reverse = false;
        }
        private Rectangle GetSourceRectangle(int index)
        {
            int curY = 0; int curX = index;

            // Explosion frames use up to six rows of the sheet; the normal sprite uses two rows.
            if (_boom.Equals(true))
            {
                if (index > 13 && index <= 26) { curY = 128; curX = index - 13; }
                else if (index > 26 && index <= 39) { curY = 128 * 2; curX = index - 26; }
                else if (index > 39 && index <= 52) { curY = 128 * 3; curX = index - 39; }
                else if (index > 52 && index <= 65) { curY = 128 * 4; curX = index - 52; }
                else if (index > 65) { curY = 128 * 5; curX = index - 65; }
            }
            else
            {
                if(index > 13) {curY = 128 ; curX = index - 13;}
            }

            if(_boom) System.Console.Write("index=" + index + ", xPos=" + curX + "\n");

            // Frames are 256 by 128, with 13 to a row. For example, index 20 gives curX 7 and curY
            // 128, so the rectangle is (1536, 128, 256, 128).
            return new Rectangle(curX * 128 * 2 - (128 * 2), curY, 128 * 2, 128);

        }

        public void Draw(SpriteBatch sb, int gt, SpriteFont sf)
        {
            Vector2 newPosOnScreen = default(Vector2); // this is the position that the icon will be drawn - it uses the difference calculations till it ends
            int width = 128;
            int height = 128;
            Vector2 drawMovePos = default(Vector2);


            spriteDelay += gt;

            //===========================================================
            //calculate the position for the difference the player is meant to move

            float tile_east = 1.56F;  // this is how much the tile will move in an isometric position to get to the east
            float tile_south = 2.09F; // this is how much the tile will move in an isometric position to get to the south
            float tile_west = 1.85F;  // this is basically the negative of East - as it should return east
            float tile_north = 1.8F; // this is basically the negative of South (North) - it should return back to the new position
            float tile_heightnorth = 1.75F;
            float tile_lastmove = 2.09F;

            //===========================================================


            if(_boom.Equals(false))
            {
                if (_movingPlayer.Equals(true) && _playerDied.Equals(false))
                {
                    // Each call adds a fixed step to _lastMovePosition, so the slide builds up per
                    // draw call and does not follow elapsed time.
                    spriteDelay = 0;

                    newPosOnScreen = _lastMovePosition;
                    if (_spriteDirection.Equals(1))
                    {
                        // The factors 2.0 and 0.5 match the slick and sticky frame steps in
                        // ChangeSprite.
                        if (_slick) { //if on a slick tile, move it twice as much for the difference
                            newPosOnScreen.Y = newPosOnScreen.Y + tile_east * 2.0F; // move it east or south
                            // _newX set means the move is along X, so the screen shifts right.
                            // Otherwise the move is along Y and the screen shifts left. Y rises
                            // either way.
                            if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + tile_south * 2.0F; // move it east or south
                            else if (!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - tile_west * 2.0F; // move it east or south
                        }
                        else if (_sticky) { //if on a sticky tile, move it 50% for the difference
                            newPosOnScreen.Y = newPosOnScreen.Y + tile_east * 0.5F; // move it east or south
                            if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + tile_south * 0.5F; // move it east or south
                            else if (!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - tile_west * 0.5F; // move it east or south
                        }
                        else { 
                            newPosOnScreen.Y = newPosOnScreen.Y + tile_east; // move it east or south
                            if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + tile_south; // move it east or south
                            else if (!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X -  tile_west; // move it east or south
                        }
                    }
                    else if (_spriteDirection.Equals(-1))
                    {

                        if (_slick)
                        { //if on a slick tile, move it twice as much for the difference
                            newPosOnScreen.Y = newPosOnScreen.Y - tile_heightnorth * 2.0F; // move it north
                            if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - tile_north * 2.0F; // move it north
                            else if(!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + tile_lastmove * 2.0F; // move it north
                        }
                        else if (_sticky)
                        { //if on a sticky tile, move it 50% for the difference
                            newPosOnScreen.Y = newPosOnScreen.Y - tile_heightnorth * 0.5F; // move it north
                            if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - tile_north * 0.5F; // move it north
                            else if (!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + tile_lastmove * 0.5F; // move it north
                        }
                        else { 
                            newPosOnScreen.Y = newPosOnScreen.Y - tile_heightnorth; // move it north
                            if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - tile_north; // move it north
                            else if(!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + tile_lastmove; // move it north
                        }

                    }

                    drawMovePos = newPosOnScreen;
                    // Store the slide position before the centring offsets below, so they are not
                    // added again on every frame.
                    _lastMovePosition = drawMovePos; // update the last move position, so it can be used to animate the player sliding to the appropriate tile
                    drawMovePos.X = drawMovePos.X - ((width/2) + 3);  // position it in the centre
                    drawMovePos.Y = drawMovePos.Y - 16; // centre it on the screen
                }
                else if (_playerDied.Equals(true))
                {
                    spriteDelay = 0;

                    newPosOnScreen = _lastMovePosition;
                    // The falling piece sinks 7 pixels and drifts 1 pixel sideways on each draw
                    // call.
                    newPosOnScreen.Y = newPosOnScreen.Y + 7;
                    if (_spriteDirection.Equals(1))
                    {
                        if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + 1; // move it east or south
                        else if (!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - 1; // move it east or south
                    }
                    else if (_spriteDirection.Equals(-1))
                    {
                        if (!_newX.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X - 1; // move it north
                        else if (!_newY.Equals(-2)) newPosOnScreen.X = newPosOnScreen.X + 1; // move it north
                    }

                    drawMovePos = newPosOnScreen;
                    _lastMovePosition = drawMovePos; // update the last move position, so it can be used to animate the player sliding to the appropriate tile
                }
                else
                {
                    newPosOnScreen = ISO.TwoDToISO(_position, width, height, 20);
                    newPosOnScreen.Y = newPosOnScreen.Y - 18;
                    newPosOnScreen.X = newPosOnScreen.X - (width / 2);
                    drawMovePos = newPosOnScreen;
                }
            }
            else
            {
                newPosOnScreen = ISO.TwoDToISO(_position, width, height, 20);
                newPosOnScreen.Y = newPosOnScreen.Y - 18;
                newPosOnScreen.X = newPosOnScreen.X - (width / 2);
                drawMovePos = newPosOnScreen;
            }

            // Nothing is drawn once the sprite's top edge is at or below the bottom of the
            // viewport.
            if (drawMovePos.Y < GameSetup.ViewportHeight)
            {
                Color newColor = Color.White;
                // The tint follows the order reverse, then slick, then sticky, so only one
                // applies.
                if (_reverse) newColor = Color.DeepPink;
                else if (_slick) newColor = Color.LightGreen;
                else if (_sticky) newColor = Color.Chocolate;

                sb.Draw(_texture, drawMovePos, GetSourceRectangle(_currentSprite), newColor);
            }
        }

        public void ChangeSprite()
        {
            if (_boom)
            {
                _currentSprite++;

                // The explosion plays until the frame passes _totalSprites. It then stops on frame
                // 51 and clears the boom and moving flags.
                if (_currentSprite > _totalSprites)
                {

                    _boom = false;
                    _movingPlayer = false;
                    _currentSprite = 51;
                }
            }
            else
            {
                // Slick steps two frames at a time: counting up, it runs 1, 3, ..., 25, then 27 is
                // clamped to 26, so the move takes 13 calls.
                if (_slick) _currentSprite = _currentSprite + (_spriteDirection * 2); // double the sprite direction speed if slick
                else if (_sticky) {
                    // Sticky toggles the multiplier between 0 and 1, so the frame only advances on
                    // every other call and a 26-frame move takes 52 calls.
                    if (_stickyMult == 0) _stickyMult = 1; else _stickyMult = 0;
                    _currentSprite = _currentSprite + (_spriteDirection * _stickyMult); //slow the player down if it is a sticky tile
                }
                else _currentSprite = _currentSprite + _spriteDirection;

                // Direction 1 counts frames up from 1 to _totalSprites. Direction -1 counts down
                // from _totalSprites to 1. Either way, only reaching the end commits the move.
                if (_spriteDirection.Equals(1))
                {
                    if (_currentSprite > _totalSprites)
                    {
                        _currentSprite = _totalSprites; _movingPlayer = false;
                        // A move that leaves the board never updates _position; the piece only
                        // falls on screen.
                        if (_playerDied.Equals(false))
                        {
                            // finished moving, so set the actual coordinates with the new coordinates
                            if (!_newX.Equals(-2)) _position.X = _newX;
                            else if (!_newY.Equals(-2)) _position.Y = _newY;
                        }
                    }
                }
                else
                {
                    if (_currentSprite <= 0)
                    {
                        _currentSprite = 1; _movingPlayer = false;
                        if (_playerDied.Equals(false))
                        {
                            // finished moving, so set the actual coordinates with the new coordinates
                            if (!_newX.Equals(-2)) _position.X = _newX;
                            else if (!_newY.Equals(-2)) _position.Y = _newY;
                        }
                    }
                }
            }
        }

        public bool MoveLeft()
        {
            // Clear both axes first, so only the axis set below counts as the move.
            _newX = -2;
            _newY = -2;
            _movingPlayer = true;
            _spriteDirection = -1;
            // Left and up start on the last frame and count down; right and down start on frame 1.
            _currentSprite = _totalSprites;
            bool valid = true;
            // The slide starts from the iso screen point of the current tile.
            _lastMovePosition = ISO.TwoDToISO(_position, 128, 128, 20);
            _newX = this.Position.X - 1;
            // this should kill the player
            if (_position.X <= 0)
            {
                valid = false;
                _playerDied = true;
                // On this edge the half-tile shift is applied here; the fall branch in Draw adds
                // no centring offset.
                _lastMovePosition.X = _lastMovePosition.X - (128 / 2);
                _finalDiePosition = _lastMovePosition;
                _finalDiePosition.X = _finalDiePosition.X - (128 * 1);
                XDieMove = (_finalDiePosition.X - _lastMovePosition.X) / _totalSprites;

            }
            return valid;
        }

        public bool MoveRight()
        {
            _newX = -2;
            _newY = -2;
            _movingPlayer = true;
            _spriteDirection = 1;
            _currentSprite = 1;
            bool valid = true;
            _lastMovePosition = ISO.TwoDToISO(_position, 128, 128, 20);
            _newX = this.Position.X + 1;
            // this should kill the player
            if (_position.X >= GameSetup.GameCols - 1)
            {
                valid = false;
                _playerDied = true;
                _finalDiePosition = _lastMovePosition;
                _finalDiePosition.X = _finalDiePosition.X + (128 * 1);
                XDieMove = (_finalDiePosition.X - _lastMovePosition.X) / _totalSprites;
            }
            return valid;
        }

        public bool MoveUp()
        {
            _newX = -2;
            _newY = -2;
            _movingPlayer = true;
            _spriteDirection = -1;
            _currentSprite = _totalSprites;
            bool valid = true;
            _lastMovePosition = ISO.TwoDToISO(_position, 128, 128, 20);
            _newY = this.Position.Y - 1;

            // this should kill the player
            if (_position.Y <= 0)
            {
                valid = false;
                _playerDied = true;
                _finalDiePosition = _lastMovePosition;
                _finalDiePosition.X = _finalDiePosition.X + (128 * 1);
                XDieMove = (_finalDiePosition.X - _lastMovePosition.X) / _totalSprites;
            }
            return valid;
        }

        public bool MoveDown()
        {
            _newX = -2;
            _newY = -2;
            _movingPlayer = true;
            _spriteDirection = 1;
            _currentSprite = 1;
            bool valid = true;
            _lastMovePosition = ISO.TwoDToISO(_position, 128, 128, 20);
            _newY = this.Position.Y + 1;

            // this should kill the player
            if (_position.Y >= GameSetup.GameRows - 1) 
            {
                valid = false;
                _playerDied = true;
                _lastMovePosition.X = _lastMovePosition.X - (128 / 2);
                _finalDiePosition = _lastMovePosition;
                _finalDiePosition.X = _finalDiePosition.X - (128 * 1);
                XDieMove = (_finalDiePosition.X - _lastMovePosition.X) / _totalSprites;
            }
            return valid;
        }
    }
}
