/*
 * Drives a real BrickPainter through UpdateGame with keyboard and mouse states built by the tests,
 * each update standing for 1000/60 ms, so one key press plus 60 updates covers one second of play.
 * Most tests load a small level string with LoadLevels and StartLevel and then check plates,
 * player and screen. Others check rendering through an off-screen target, the missing-level-file
 * path of Program.Main and the saved high-score table. Tests run one at a time because they share
 * hs.enc, lv.enc and Console.Error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrickPainter.Tests
{
    /// <summary>
    /// Drives the game as Program starts it, one update at a time with keyboard and mouse states
    /// built here; a GraphicsDevice needs a display (xvfb-run).
    /// </summary>
    public class GameTests : IDisposable
    {
        private BrickPainter _game;

        public GameTests()
        {
            // Each test starts with an empty high-score table; RunOneFrame lets the game load its
            // content and create its graphics device before any step.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "hs.enc"));
            _game = new BrickPainter();
            _game.RunOneFrame();
        }

        private void Restart()
        {
            // A fresh instance reads hs.enc again, so a test can check what was saved.
            _game.Dispose();
            _game = new BrickPainter();
            _game.RunOneFrame();
        }

        public void Dispose()
        {
            _game.Dispose();
            // Removes any table a test wrote next to the assembly.
            File.Delete(_game.HighScorePath);
        }

        private void Update(params Keys[] keys)
        {
            // No mouse input; each call stands for 1000/60 ms.
            _game.UpdateGame(new KeyboardState(keys), default, 1000 / 60.0);
        }

        /// <summary>Presses a key for one update, then lets a second of updates pass.</summary>
        private void Press(Keys key)
        {
            Update(key);
            // One second with no keys lets a move finish, and the release means the next Press
            // starts a new move.
            for (int i = 0; i < 60; i++) Update();
        }

        private void Play(string level, Vector2 start)
        {
            _game.LoadLevels(level);
            _game.StartLevel(0, true);
            // Moving the player after StartLevel lets a test start from any tile, including one on
            // an edge.
            _game.Player.Position = start;
        }

        private FloorPlate Plate(int x, int y)
        {
            return _game.Plates.Single(plate => plate.Position == new Vector2(x, y));
        }

        [Fact]
        public void StartsFullScreenAtGameSetupSizeOnLevelSelect()
        {
            // The back buffer must match GameSetup's size and full-screen flag.
            PresentationParameters screen = _game.GraphicsDevice.PresentationParameters;
            Assert.Equal((int)GameSetup.ViewportWidth, screen.BackBufferWidth);
            Assert.Equal((int)GameSetup.ViewportHeight, screen.BackBufferHeight);
            Assert.Equal(GameSetup.FullScreen, screen.IsFullScreen);
            Assert.Equal(BrickPainter.Screens.LevelSelect, _game.Screen);
        }

        [Fact]
        public void MissingLevelFileStopsBeforeTheGame()
        {
            string levels = Path.Combine(AppContext.BaseDirectory, "lv.enc");
            StringWriter error = new StringWriter();
            TextWriter console = Console.Error;
            // The file is moved back in finally, so later tests still find lv.enc even if Main
            // throws.
            File.Move(levels, levels + ".away");
            try
            {
                Console.SetError(error);
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetError(console);
                File.Move(levels + ".away", levels);
            }
            Assert.Contains("Some of the game files are missing", error.ToString());
        }

        [Fact]
        public void ShippedLevelsBuildBoardsWithEveryTileType()
        {
            Assert.True(_game.LevelCount >= 3);
            var types = new System.Collections.Generic.HashSet<int>();
            for (int level = 0; level < _game.LevelCount; level++)
            {
                _game.StartLevel(level, true);
                // Every level must be rectangular, with one plate per cell, every visible plate
                // textured, and the start tile (0,0) a plain type 1 tile.
                Assert.Equal(GameSetup.GameCols * GameSetup.GameRows, _game.Plates.Count);
                Assert.All(_game.Plates, plate => Assert.True(plate.TileType == 0 || plate.Texture != null));
                Assert.All(_game.Plates, plate => Assert.True(Vector2.Distance(plate.Position,
                    ISO.ISOToTwoD(ISO.TwoDToISO(plate.Position, 128, 128, 20), 128, 128, 20)) < 0.001f));
                Assert.Equal(1, Plate(0, 0).TileType);
                Assert.Equal(Vector2.Zero, _game.Player.Position);
                types.UnionWith(_game.Plates.Select(plate => plate.TileType));
            }
            // Across all levels, each type from 0 to 10 appears at least once.
            Assert.Equal(Enumerable.Range(0, 11), types.OrderBy(type => type));
        }

        [Theory]
        [InlineData(128 + 60, 60, 1)]
        [InlineData(700, 60, -1)]
        public void ClickOnABoxStartsItsLevelWithANewPlayer(int x, int y, int level)
        {
            _game.Player.Score = 50;
            // The click at (188, 60) must map to tile (1,0), since level = row * 5 + column and
            // only row 0, column 1 gives 1. The click at (700, 60) must start nothing.
            _game.UpdateGame(default, new MouseState(x, y, 0, ButtonState.Pressed, 0, 0, 0, 0), 16);
            if (level < 0)
            {
                Assert.Equal(BrickPainter.Screens.LevelSelect, _game.Screen);
                return;
            }
            Assert.Equal(BrickPainter.Screens.Playing, _game.Screen);
            Assert.Equal(level, _game.Level);
            // A new game resets the score set above and starts with 3 lives.
            Assert.Equal(0, _game.Player.Score);
            Assert.Equal(3, _game.Player.Lives);
        }

        [Fact]
        public void ArrowMovesThePlayerAndPaintsTheTileLandedOn()
        {
            Play("1,1,1\n1,1,1", Vector2.Zero);
            Update(Keys.Right);
            Assert.True(_game.Player.MovingPlayer);
            for (int i = 0; i < 60; i++) Update();
            Assert.Equal(new Vector2(1, 0), _game.Player.Position);
            Assert.True(Plate(1, 0).Painted);
            Assert.False(Plate(0, 0).Painted);
            Assert.Equal(10, _game.Player.Score);
        }

        [Theory]
        [InlineData(Keys.Left, 0, 0)]
        [InlineData(Keys.Up, 0, 0)]
        [InlineData(Keys.Right, 2, 1)]
        [InlineData(Keys.Down, 2, 1)]
        public void MoveOffAnEdgeCostsALifeAndRestartsOnTheStartTile(Keys key, int x, int y)
        {
            Play("1,1,1\n1,1,1", new Vector2(x, y));
            _game.Player.Score = 30;
            Update(key);
            Assert.True(_game.Player.PlayerDied);
            // 70 updates come to about 1167 ms, past FallTime; the player loses one life but keeps
            // the score.
            for (int i = 0; i < 70; i++) Update();
            Assert.Equal(2, _game.Player.Lives);
            Assert.Equal(30, _game.Player.Score);
            Assert.Equal(Vector2.Zero, _game.Player.Position);
            Assert.False(_game.Player.PlayerDied);
        }

        [Fact]
        public void HiddenTileMakesThePlayerFallAndTheLastLifeEndsTheGame()
        {
            Play("1,0", Vector2.Zero);
            _game.Player.Lives = 1;
            Update(Keys.Right);
            // 30 updates give the move time to end on the hidden tile; the landing then starts the
            // fall.
            for (int i = 0; i < 30; i++) Update();
            Assert.True(_game.Player.PlayerDied);
            for (int i = 0; i < 70; i++) Update();
            // With no saved table, any score qualifies, so the last life leads to name entry.
            Assert.Equal(BrickPainter.Screens.EnterName, _game.Screen);
        }

        [Fact]
        public void GlassCracksFirstAndIsPaintedOnALaterLanding()
        {
            Play("1,2,1", Vector2.Zero);
            // Tile (1,0) is glass (type 2): the first landing only cracks it, leaving it off the
            // board's painted count.
            Press(Keys.Right);
            Assert.True(Plate(1, 0).TileCracked);
            Assert.False(Plate(1, 0).Painted);
            Press(Keys.Right);
            Assert.True(Plate(1, 0).MovedAway);
            Press(Keys.Left);
            Assert.True(Plate(1, 0).Painted);
        }

        [Fact]
        public void BonusIsGivenOnce()
        {
            // Tile 4 gives a life and tile 5 gives time. Landing on tile 4 twice must leave 4
            // lives, not 5. After four seconds of play, the clock must sit above the earlier value
            // plus 5000 ms, because 10000 ms were added.
            Play("1,4,5", Vector2.Zero);
            double time = _game.TimeLeft;
            Press(Keys.Right);
            Press(Keys.Left);
            Press(Keys.Right);
            Assert.Equal(4, _game.Player.Lives);
            Press(Keys.Right);
            Assert.True(_game.TimeLeft > time + 5000);
        }

        [Theory]
        [InlineData(6, new[] { 1, 4, 7 })]
        [InlineData(7, new[] { 0, 1, 2 })]
        public void RowTilesPaintThePlayersColumnOrRow(int type, int[] painted)
        {
            Play("1," + type + ",1\n1,1,1\n1,1,1", Vector2.Zero);
            Press(Keys.Right);
            // Type 6 paints column 1 (IDs 1, 4, 7) and type 7 paints row 0 (IDs 0, 1, 2), scoring
            // three tiles each.
            Assert.Equal(painted, _game.Plates.Where(plate => plate.Painted).Select(plate => plate.ID));
            Assert.Equal(10 * painted.Length, _game.Player.Score);
        }

        [Fact]
        public void BombExplodesThePlayerWhoLosesALife()
        {
            Play("1,3,1", Vector2.Zero);
            Press(Keys.Right);
            Assert.True(_game.Player.Boom);
            // The explosion sheet has more frames than the player's own sprites, which the test
            // takes to be at most 26.
            Assert.True(_game.Player.TotalSprites > 26);
            for (int i = 0; i < 60; i++) Update();
            Assert.Equal(2, _game.Player.Lives);
            Assert.Equal(Vector2.Zero, _game.Player.Position);
        }

        [Theory]
        [InlineData(8)]
        [InlineData(9)]
        [InlineData(10)]
        public void StickySlickAndReverseHoldUntilTheNextReset(int type)
        {
            Play("1," + type + ",1", Vector2.Zero);
            Press(Keys.Right);
            Assert.Equal(new[] { type == 8, type == 9, type == 10 }, new[] { _game.Player.Sticky, _game.Player.Slick, _game.Player.Reverse });
            // With Reverse, Left moves right; every type must reach (2,0).
            Press(type == 10 ? Keys.Left : Keys.Right);
            Assert.Equal(new Vector2(2, 0), _game.Player.Position);
            // Moving up from row 0 leaves the board; after the fall and the life loss, all three
            // flags are clear again.
            Press(Keys.Up);
            for (int i = 0; i < 60; i++) Update();
            Assert.False(_game.Player.Sticky || _game.Player.Slick || _game.Player.Reverse);
        }

        [Fact]
        public void ClockRunOutDestroysUnpaintedTilesAndTheirPlayerFalls()
        {
            Play("1,1,1", Vector2.Zero);
            Plate(2, 0).PaintPlate();
            // One 16.7 ms update brings 10 ms below zero, so only the unpainted plates start being
            // destroyed, while the player stays up until a plate is actually removed.
            _game.TimeLeft = 10;
            Update();
            Assert.Equal(new[] { true, true, false }, _game.Plates.Select(plate => plate.BeingDestroyed));
            Assert.False(_game.Player.PlayerDied);
            // Draw sets RemovingTile once the tile's flashing is over.
            Plate(0, 0).RemovingTile = true;
            Update();
            Assert.True(_game.Player.PlayerDied);
        }

        [Fact]
        public void PaintedLevelStartsTheNextAndTheLastEndsTheGame()
        {
            Play("1,1\n\n1,1", Vector2.Zero);
            Press(Keys.Right);
            Press(Keys.Left);
            // Both tiles are painted, so this update starts level 1 with score 20 and lives kept;
            // repeating that on the last level ends the game.
            Update();
            Assert.Equal(1, _game.Level);
            Assert.Equal(20, _game.Player.Score);
            Assert.Equal(3, _game.Player.Lives);
            Press(Keys.Right);
            Press(Keys.Left);
            Update();
            Assert.Equal(BrickPainter.Screens.EnterName, _game.Screen);
        }

        /// <summary>Draws one frame of the game into a target of the screen's size and reads it back.</summary>
        private Color[] Render()
        {
            // The target is 768 pixels wide, so the first 768 * 40 pixels are the top 40 rows,
            // where the HUD is drawn.
            Color[] pixels = new Color[768 * 1024];
            RenderTarget2D frame = new RenderTarget2D(_game.GraphicsDevice, 768, 1024);
            _game.GraphicsDevice.SetRenderTarget(frame);
            typeof(BrickPainter).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_game, new object[] { new GameTime() });
            _game.GraphicsDevice.SetRenderTarget(null);
            frame.GetData(pixels);
            return pixels;
        }

        [Fact]
        public void HudIsDrawnDuringPlay()
        {
            _game.StartLevel(0, true);
            // Any pixel with red above 128 in those rows counts as HUD text.
            Assert.Contains(Render().Take(768 * 40), pixel => pixel.R > 128);
        }

        [Fact]
        public void BonusGuideShowsEachBonusTileAndClosesWithAKey()
        {
            Update(Keys.B);
            Assert.Equal(BrickPainter.Screens.BonusGuide, _game.Screen);
            Color[] pixels = Render();
            // Each guide tile is sampled 64 pixels right of x 10 and 64 pixels below its top at
            // row * 120 + 10, and the sample must be white.
            Assert.All(Enumerable.Range(0, 8), row => Assert.Equal(Color.White, pixels[(74 + row * 120) * 768 + 74]));
            Update(Keys.Escape);
            Assert.Equal(BrickPainter.Screens.LevelSelect, _game.Screen);
        }

        [Fact]
        public void EscapeLeavesPlayThenEndsTheGame()
        {
            bool exiting = false;
            _game.Exiting += (sender, args) => exiting = true;
            _game.StartLevel(0, true);
            Update(Keys.Escape);
            Assert.Equal(BrickPainter.Screens.LevelSelect, _game.Screen);
            // The empty update releases Escape, so the next Escape is a new press that exits from
            // the select screen.
            Update();
            Update(Keys.Escape);
            _game.RunOneFrame();
            Assert.True(exiting);
        }
    
        private void EndGame(double score)
        {
            _game.StartLevel(0, true);
            _game.Player.Score = score;
            _game.Player.Lives = 1;
            // Left from (0,0) leaves the board, and with one life, the 70 updates of the fall end
            // the game.
            Update(Keys.Left);
            for (int i = 0; i < 70; i++) Update();
        }

        [Fact]
        public void TopTenScoreTakesATypedNameAndTheTableIsKept()
        {
            EndGame(70);
            Assert.Equal(BrickPainter.Screens.EnterName, _game.Screen);
            // Enter with an empty name is ignored.
            Update(Keys.Enter);
            Assert.Equal(BrickPainter.Screens.EnterName, _game.Screen);
            // A, B, Backspace and 7 build "A7"; the empty update after each one releases the key.
            foreach (Keys key in new[] { Keys.A, Keys.B, Keys.Back, Keys.D7 }) { Update(key); Update(); }
            Update(Keys.Enter);
            Assert.Equal(BrickPainter.Screens.HighScores, _game.Screen);
            Restart();
            HighScore row = Assert.Single(_game.HighScores);
            Assert.Equal((1, "A7", 70.0), (row.Position, row.Name, row.Score));
        }

        [Fact]
        public void ScoreEntersAtItsPlaceAndTooLowAsksForNoName()
        {
            File.WriteAllText(_game.HighScorePath, CryptorEngine.Encrypt(string.Join("\n",
                Enumerable.Range(1, 10).Select(position => position + ",P" + position + "," + (110 - position * 10))), true));
            Restart();
            EndGame(55);
            Update(Keys.C);
            Update(Keys.Enter);
            Assert.Equal(Enumerable.Range(1, 10), _game.HighScores.Select(row => row.Position));
            // 55 beats 50, so it enters at position 6; rows below move down one place and the row
            // with 10 drops off.
            Assert.Equal(new double[] { 100, 90, 80, 70, 60, 55, 50, 40, 30, 20 }, _game.HighScores.Select(row => row.Score));
            Assert.Equal("C", _game.HighScores[5].Name);
            EndGame(5);
            // With a full table whose lowest score is 20, a score of 5 skips name entry.
            Assert.Equal(BrickPainter.Screens.HighScores, _game.Screen);
        }
    }
}
