/*
 * Runs a tile-painting game on MonoGame, where a screen state machine in UpdateGame routes each
 * frame's keyboard and mouse input to level select, play, name entry or the two read-only screens,
 * and Draw renders whichever screen is current. LoadContent loads the textures, decrypts lv.enc
 * into integer grids and reads the high-score table from hs.enc when that file exists. StartLevel
 * turns one grid into FloorPlate objects stored row by row, which PlateAt relies on. UpdatePlay
 * then ticks the clock and advances the player's explosion, fall or move, and on each landing Land
 * cracks glass, gives a bonus and paints the tile. Losing the last life or finishing the last
 * level goes through GameOver to name entry or the table, and AddHighScore rewrites hs.enc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BrickPainter
{
    /// <summary>
    /// The game: the level select screen, the levels of lv.enc played tile by tile, the bonus
    /// guide and the high-score table.
    /// </summary>
    class BrickPainter : Game
    {
        /// <summary>
        /// Each value selects both the input branch in UpdateGame and what Draw renders; BonusGuide
        /// and HighScores share the default branch, which only waits for Escape.
        /// </summary>
        public enum Screens { LevelSelect, Playing, BonusGuide, EnterName, HighScores }

        /// <summary>
        /// Tile width and height in pixels, given to every plate, to the player and to the
        /// click-to-tile conversion on the select screen.
        /// </summary>
        private const int TileSize = 128;
        /// <summary>
        /// Milliseconds on the clock at the start of each level, because _timeLeft is reduced by
        /// elapsed milliseconds; the HUD shows it as 60.
        /// </summary>
        private const int LevelTime = 60000;
        /// <summary>
        /// Milliseconds the ExtraTime tile adds to the clock.
        /// </summary>
        private const int ExtraTime = 10000;
        /// <summary>
        /// Milliseconds a falling player waits before the life is taken.
        /// </summary>
        private const int FallTime = 1000;
        /// <summary>
        /// Sprite count set as TotalSprites while the explosion sheet plays.
        /// </summary>
        private const int ExplosionFrames = 78;
        /// <summary>
        /// Points for each tile that becomes painted; an already painted tile scores nothing.
        /// </summary>
        private const double TileScore = 10;
        /// <summary>
        /// The table keeps at most this many rows, and GameOver only asks for a name while a score
        /// can still enter it.
        /// </summary>
        private const int HighScoreRows = 10;
        /// <summary>
        /// Indexed by tile type minus 3, so the order must follow the bonus types 3 (Bomb) to 10
        /// (Reverse).
        /// </summary>
        private static readonly string[] BonusText =
        {
            "Bomb: you explode and lose a life",
            "Extra life: one more life",
            "Extra time: 10 more seconds",
            "Paint N-S: paints your whole column",
            "Paint E-W: paints your whole row",
            "Sticky: you move slower",
            "Slick: you move faster",
            "Reverse: the arrow keys are reversed"
        };

        private GraphicsDeviceManager _graphics;
        private SpriteBatch _spriteBatch;
        private SpriteFont _font;
        private Texture2D _levelBox;
        private Texture2D _playerTexture;
        private Texture2D _explosionTexture;
        /// <summary>
        /// Indexed by tile type 0 to 10; slot 0 stays null because hidden tiles are never drawn
        /// with a texture.
        /// </summary>
        private Texture2D[] _tileTextures = new Texture2D[11];
        /// <summary>
        /// One jagged array per level: rows of tile types, read as [y][x].
        /// </summary>
        private List<int[][]> _levels = new List<int[][]>();
        private MapLevelSelect _levelSelect;
        private List<FloorPlate> _plates = new List<FloorPlate>();
        private List<BonusPlates> _bonusPlates = new List<BonusPlates>();
        private List<HighScore> _highScores = new List<HighScore>();
        private Player _player;
        private Screens _screen = Screens.LevelSelect;
        private int _level;
        /// <summary>
        /// Milliseconds left on the level's clock; it can go below zero, and Draw clamps it at
        /// zero.
        /// </summary>
        private double _timeLeft;
        /// <summary>
        /// Milliseconds since the player began to fall; StartLevel and LoseLife set it back to
        /// zero.
        /// </summary>
        private double _fallTime;
        private string _name = "";
        /// <summary>
        /// Kept from the previous UpdateGame call so Pressed and the click check react only on the
        /// update a key or button goes down.
        /// </summary>
        private KeyboardState _previousKeys;
        private MouseState _previousMouse;
        /// <summary>
        /// Folder of the running assembly, where lv.enc is read and hs.enc is read and written.
        /// </summary>
        private string _folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public Screens Screen { get { return _screen; } }
        public int Level { get { return _level; } }
        public int LevelCount { get { return _levels.Count; } }
        public double TimeLeft { get { return _timeLeft; } set { _timeLeft = value; } }
        public Player Player { get { return _player; } }
        public List<FloorPlate> Plates { get { return _plates; } }
        public List<HighScore> HighScores { get { return _highScores; } }
        public string HighScorePath { get { return Path.Combine(_folder, "hs.enc"); } }

        public BrickPainter()
        {
            // These preferences have to be set before the game runs and creates its graphics
            // device.
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = (int)GameSetup.ViewportWidth;
            _graphics.PreferredBackBufferHeight = (int)GameSetup.ViewportHeight;
            _graphics.IsFullScreen = GameSetup.FullScreen;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _font = Content.Load<SpriteFont>("Font");
            _levelBox = Content.Load<Texture2D>("LevelBox");
            _playerTexture = Content.Load<Texture2D>("Player");
            _explosionTexture = Content.Load<Texture2D>("Explosion");
            // Starts at 1, because type 0 (hidden) has no texture.
            for (int type = 1; type < _tileTextures.Length; type++)
                _tileTextures[type] = Content.Load<Texture2D>("Tiles/Tile" + type);
            // One guide entry per bonus type 3 to 10, stacked 120 pixels apart: type 3 sits at y
            // 10 and type 10 at y 850.
            for (int type = 3; type < _tileTextures.Length; type++)
                _bonusPlates.Add(new BonusPlates(type, new Vector2(10, (type - 3) * 120 + 10), _tileTextures[type], BonusText[type - 3]));
            _player = new Player(TileSize, _playerTexture);
            // File.ReadAllText throws if lv.enc is absent, and nothing here catches that.
            LoadLevels(CryptorEngine.Decrypt(File.ReadAllText(Path.Combine(_folder, "lv.enc")), true));
            if (File.Exists(HighScorePath))
            {
                // Each line is "position,name,score", in the same layout AddHighScore writes, best
                // score first, so the last row holds the lowest score.
                foreach (string line in CryptorEngine.Decrypt(File.ReadAllText(HighScorePath), true).Split('\n'))
                {
                    string[] cells = line.Split(',');
                    _highScores.Add(new HighScore(int.Parse(cells[0]), cells[1], double.Parse(cells[2])));
                }
            }
        }

        /// <summary>
        /// Level text: one row of comma-separated tile types a line, levels parted by a blank line.
        /// </summary>
        public void LoadLevels(string text)
        {
            _levels.Clear();
            // Removing '\r' first lets CRLF text split the same way, and the empty entries dropped
            // in both splits mean surplus blank lines create neither empty levels nor empty rows;
            // for example, "1,1\n\n1,1" gives two levels of one row [1,1].
            foreach (string level in text.Replace("\r", "").Split("\n\n", StringSplitOptions.RemoveEmptyEntries))
                _levels.Add(level.Split('\n', StringSplitOptions.RemoveEmptyEntries)
                    .Select(row => row.Split(',').Select(int.Parse).ToArray()).ToArray());
            // Rebuilt from the level count so the select screen shows one box per loaded level.
            _levelSelect = new MapLevelSelect(_levels.Count);
        }

        public void StartLevel(int level, bool newGame)
        {
            int[][] rows = _levels[level];
            _level = level;
            GameSetup.GameRows = rows.Length;
            // The column count comes from the first row only, and PlateAt assumes every row has
            // that length.
            GameSetup.GameCols = rows[0].Length;
            // Plates are added row by row, so a plate's ID equals y * columns + x; with 3 columns,
            // tile (1,2) gets ID 7.
            _plates.Clear();
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    int type = rows[y][x];
                    FloorPlate plate = new FloorPlate(_plates.Count, new Vector2(x, y), _tileTextures[type], TileSize, TileSize, type);
                    // Bonus tiles (types 3-10) open and close from the level's start.
                    if (type > (int)FloorPlate.TileTypes.Glass) plate.RevealTile();
                    _plates.Add(plate);
                }
            }
            // Puts the player back on tile (0,0). With newGame false, the case for the next level,
            // score and lives carry over.
            _player.ResetPlayer(newGame, Vector2.Zero, _playerTexture);
            _timeLeft = LevelTime;
            _fallTime = 0;
            _screen = Screens.Playing;
        }

        protected override void Update(GameTime gameTime)
        {
            // Play logic lives in the public UpdateGame so that states and elapsed time can also
            // be fed in directly.
            UpdateGame(Keyboard.GetState(), Mouse.GetState(), gameTime.ElapsedGameTime.TotalMilliseconds);
            base.Update(gameTime);
        }

        public void UpdateGame(KeyboardState keys, MouseState mouse, double ms)
        {
            switch (_screen)
            {
                case Screens.LevelSelect:
                    if (Pressed(keys, Keys.Escape)) Exit();
                    else if (Pressed(keys, Keys.B)) _screen = Screens.BonusGuide;
                    else if (Pressed(keys, Keys.H)) _screen = Screens.HighScores;
                    else if (mouse.LeftButton == ButtonState.Pressed && _previousMouse.LeftButton == ButtonState.Released)
                    {
                        Vector2 tile = ISO.GetTileCoordinates(new Vector2(mouse.X, mouse.Y), TileSize);
                        // Boxes are taken as five per row: tile (1,0) gives level 1 and tile (0,1)
                        // gives level 5. The check below rejects columns outside 0 to 4, negative
                        // rows and numbers beyond the last level.
                        int level = (int)(tile.Y * 5 + tile.X);
                        if (tile.X >= 0 && tile.X < 5 && tile.Y >= 0 && level < _levels.Count) StartLevel(level, true);
                    }
                    break;
                case Screens.Playing:
                    // Leaving with Escape drops the level without going through GameOver, so no
                    // score is recorded.
                    if (Pressed(keys, Keys.Escape)) _screen = Screens.LevelSelect;
                    else UpdatePlay(keys, ms);
                    break;
                case Screens.EnterName:
                    UpdateName(keys);
                    break;
                default:
                    if (Pressed(keys, Keys.Escape)) _screen = Screens.LevelSelect;
                    break;
            }
            // Stored only after the screen has been handled, so the next call's Pressed compares
            // against this frame.
            _previousKeys = keys;
            _previousMouse = mouse;
        }

        private bool Pressed(KeyboardState keys, Keys key)
        {
            // True only on the update where the key changes from up to down; holding the key
            // returns false afterwards.
            return keys.IsKeyDown(key) && _previousKeys.IsKeyUp(key);
        }

        private void UpdatePlay(KeyboardState keys, double ms)
        {
            if (_timeLeft > 0)
            {
                // Once the clock reaches zero, every unpainted plate is destroyed exactly once;
                // after that the outer check skips this block until extra time lifts the clock
                // above zero again.
                _timeLeft -= ms;
                if (_timeLeft <= 0)
                    foreach (FloorPlate plate in _plates)
                        if (!plate.Painted) plate.DestroyTile();
            }

            // At most one of these runs per update, in this priority: explosion, fall, a move in
            // progress, standing on a vanished tile, level complete, new input.
            if (_player.Boom)
            {
                _player.ChangeSprite();
                // The life is taken on the update where the sprite step leaves Boom false.
                if (!_player.Boom) LoseLife();
            }
            else if (_player.PlayerDied)
            {
                // The movement animation keeps playing during the fall; at 1000/60 ms per update,
                // the life goes after about 60 updates.
                if (_player.MovingPlayer) _player.ChangeSprite();
                _fallTime += ms;
                if (_fallTime >= FallTime) LoseLife();
            }
            else if (_player.MovingPlayer)
            {
                _player.ChangeSprite();
                // Landing is handled once, on the update where the move animation ends.
                if (!_player.MovingPlayer) Land(PlateAt(_player.Position));
            }
            else if (Gone(PlateAt(_player.Position))) _player.PlayerDied = true;
            else if (_plates.TrueForAll(plate => plate.TileType == (int)FloorPlate.TileTypes.Hidden || plate.Destroyed || plate.Painted))
            {
                // The next level is started with newGame false, so score and lives carry over.
                if (_level + 1 < _levels.Count) StartLevel(_level + 1, false);
                else GameOver();
            }
            else Move(keys);
        }

        private void Move(KeyboardState keys)
        {
            // Reverse swaps each pair of arrows. Only one direction is taken per update, checked
            // in the order left, right, up, down.
            bool reverse = _player.Reverse;
            FloorPlate from = PlateAt(_player.Position);
            if (keys.IsKeyDown(reverse ? Keys.Right : Keys.Left)) _player.MoveLeft();
            else if (keys.IsKeyDown(reverse ? Keys.Left : Keys.Right)) _player.MoveRight();
            else if (keys.IsKeyDown(reverse ? Keys.Down : Keys.Up)) _player.MoveUp();
            else if (keys.IsKeyDown(reverse ? Keys.Up : Keys.Down)) _player.MoveDown();
            else return;
            // Marks cracked glass as left behind, so the next landing on it paints it.
            if (from.TileCracked) from.MovedAway = true;
        }

        private FloorPlate PlateAt(Vector2 position)
        {
            // Row-major lookup matching the order StartLevel adds plates: with 3 columns, position
            // (2,1) gives index 5.
            return _plates[(int)position.Y * (int)GameSetup.GameCols + (int)position.X];
        }

        private bool Gone(FloorPlate plate)
        {
            // A plate that is still flashing before destruction does not count, so the player can
            // keep standing on it until RemovingTile is set.
            return plate.TileType == (int)FloorPlate.TileTypes.Hidden || plate.RemovingTile || plate.Destroyed;
        }

        private void Land(FloorPlate plate)
        {
            if (Gone(plate)) _player.PlayerDied = true;
            else if (plate.TileType == (int)FloorPlate.TileTypes.Glass)
            {
                // Glass cracks on the first landing and is painted on a landing after the player left it.
                if (!plate.TileCracked) plate.CrackTile();
                else if (plate.MovedAway) Paint(plate);
            }
            else
            {
                // The bonus comes first: a column or row bonus already paints the landed plate, so
                // the Paint call that follows returns early and the tile scores only once.
                if (!plate.UsedBonus) GiveBonus(plate);
                Paint(plate);
            }
        }

        private void Paint(FloorPlate plate)
        {
            // Stops a plate from scoring twice and stops vanished plates from being painted.
            if (plate.Painted || Gone(plate)) return;
            plate.PaintPlate();
            _player.Score += TileScore;
        }

        private void GiveBonus(FloorPlate plate)
        {
            // Types without a case here, such as a plain tile, get no bonus.
            switch (plate.TileType)
            {
                case (int)FloorPlate.TileTypes.Bomb:
                    // The player's sheet becomes the 78-frame explosion, starting at frame 1;
                    // UpdatePlay plays it until Boom clears and then takes a life.
                    plate.ExplodeTile();
                    _player.Boom = true;
                    _player.Texture = _explosionTexture;
                    _player.TotalSprites = ExplosionFrames;
                    _player.CurrentSprite = 1;
                    break;
                case (int)FloorPlate.TileTypes.ExtraLife: _player.Lives++; break;
                case (int)FloorPlate.TileTypes.ExtraTime: _timeLeft += ExtraTime; break;
                // Same X means the player's column: landing on (1,0) of a 3x3 board paints IDs 1,
                // 4 and 7, which scores 30.
                case (int)FloorPlate.TileTypes.PaintRowNS: _plates.FindAll(other => other.Position.X == _player.Position.X).ForEach(Paint); break;
                case (int)FloorPlate.TileTypes.PaintRowEW: _plates.FindAll(other => other.Position.Y == _player.Position.Y).ForEach(Paint); break;
                case (int)FloorPlate.TileTypes.Sticky: _player.Sticky = true; break;
                case (int)FloorPlate.TileTypes.Slick: _player.Slick = true; break;
                case (int)FloorPlate.TileTypes.Reverse: _player.Reverse = true; break;
            }
        }

        private void LoseLife()
        {
            _player.Lives--;
            // Clearing this lets the next fall count from zero.
            _fallTime = 0;
            if (_player.Lives <= 0) GameOver();
            else _player.ResetPlayer(false, Vector2.Zero, _playerTexture);
        }

        private void GameOver()
        {
            _name = "";
            // The table is kept best first, so the last row is the lowest. A score only equal to
            // it does not qualify; with a full table whose lowest score is 20, a score of 5 goes
            // straight to the table.
            bool topTen = _highScores.Count < HighScoreRows || _player.Score > _highScores[_highScores.Count - 1].Score;
            _screen = topTen ? Screens.EnterName : Screens.HighScores;
        }

        private void UpdateName(KeyboardState keys)
        {
            foreach (Keys key in keys.GetPressedKeys())
            {
                // Only keys that were up on the last update count, so a held key types once; Enter
                // with an empty name does nothing.
                if (_previousKeys.IsKeyDown(key)) continue;
                if (key == Keys.Enter && _name.Length > 0) AddHighScore(_name, _player.Score);
                else if (key == Keys.Back && _name.Length > 0) _name = _name.Substring(0, _name.Length - 1);
                // The last character of the key's name: "A" gives A, "D7" gives 7.
                else if (_name.Length < 12 && (key >= Keys.A && key <= Keys.Z || key >= Keys.D0 && key <= Keys.D9))
                    _name += key.ToString()[^1];
            }
        }

        private void AddHighScore(string name, double score)
        {
            // The new row goes before the first row it beats strictly, so a tie goes below the
            // existing equal score. For scores 100, 90 and so on down to 10, a score of 55 lands
            // at index 5 with position 6.
            int index = _highScores.FindIndex(row => score > row.Score);
            if (index < 0) index = _highScores.Count;
            // The rows pushed down each move one place before the insert.
            for (int i = index; i < _highScores.Count; i++) _highScores[i].Position++;
            _highScores.Insert(index, new HighScore(index + 1, name, score));
            // Drops the eleventh row, so the table stays at ten.
            if (_highScores.Count > HighScoreRows) _highScores.RemoveAt(HighScoreRows);
            // The whole table is rewritten in the line layout that LoadContent parses.
            File.WriteAllText(HighScorePath, CryptorEngine.Encrypt(string.Join("\n",
                _highScores.Select(row => row.Position + "," + row.Name + "," + row.Score)), true));
            _screen = Screens.HighScores;
        }

        protected override void Draw(GameTime gameTime)
        {
            // Elapsed milliseconds, truncated to an int, passed to the plates' and the player's
            // Draw.
            int gt = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Footer position 40 pixels above the bottom of the viewport, shared by several
            // screens.
            Vector2 bottom = new Vector2(10, GameSetup.ViewportHeight - 40);
            GraphicsDevice.Clear(Color.Black);
            _spriteBatch.Begin();
            switch (_screen)
            {
                case Screens.LevelSelect:
                    foreach (LevelSelect box in _levelSelect.Levels) box.Draw(_spriteBatch, _levelBox, _font);
                    _spriteBatch.DrawString(_font, "Click a level.  B: bonus guide  H: high scores  Esc: quit", bottom, Color.White);
                    break;
                case Screens.Playing:
                    foreach (FloorPlate plate in _plates) plate.Draw(_spriteBatch, gt, _font);
                    _player.Draw(_spriteBatch, gt, _font);
                    _spriteBatch.DrawString(_font, "Level " + (_level + 1) + "   Score " + _player.Score + "   Lives " + _player.Lives
                        + "   Time " + Math.Ceiling(Math.Max(_timeLeft, 0) / 1000), new Vector2(10, 10), Color.White);
                    break;
                case Screens.BonusGuide:
                    foreach (BonusPlates plate in _bonusPlates) plate.Draw(_spriteBatch, _font);
                    break;
                case Screens.EnterName:
                    _spriteBatch.DrawString(_font, "Game over. Score " + _player.Score + " makes the top ten.\nType your name, then Enter: "
                        + _name, new Vector2(10, 10), Color.White);
                    break;
                case Screens.HighScores:
                    foreach (HighScore row in _highScores)
                        _spriteBatch.DrawString(_font, row.Position + ". " + row.Name + "   " + row.Score, new Vector2(10, row.Position * 40), Color.White);
                    break;
            }
            if (_screen == Screens.BonusGuide || _screen == Screens.HighScores)
                _spriteBatch.DrawString(_font, "Esc: back", bottom, Color.White);
            _spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
