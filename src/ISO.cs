/*
 * Converts board grid positions to isometric screen positions and back, centering the board with
 * values read from GameSetup. Both directions need the same tile sizes, yOffset and GameSetup
 * values to match.
 */
using System;
using Microsoft.Xna.Framework;

namespace BrickPainter
{
    static class ISO
    {
        public static Vector2 TwoDToISO(Vector2 position2D, int TileWidth, int TileHeight, int yOffset)
        {
            Vector2 positionISO = new Vector2(0, 0);

            // Tile sizes are halved with integer division before the constant is subtracted; for
            // TileWidth 64, grid (1,0) gives X = 1 * (32 - 13) = 19.
            positionISO.X = (position2D.X - position2D.Y) * ((TileWidth/ 2)-13);
            positionISO.Y = (position2D.X + position2D.Y) * ((TileHeight/2)-yOffset);

            

            // The added offset depends only on GameSetup and the tile arguments, never on
            // position2D, which is what lets ISOToTwoD cancel it by subtraction.
            if (GameSetup.GameRows > GameSetup.GameCols)
            {
                positionISO.X = positionISO.X + (GameSetup.ViewportWidth / 2) + ((GameSetup.GameRows/GameSetup.GameCols) * (TileWidth / 2)) - 13 - yOffset;
                positionISO.Y = positionISO.Y + (GameSetup.ViewportHeight / 2) - ((GameSetup.GameRows / 2) * (TileHeight / 2)) - ((TileHeight / 2) + yOffset);
            }
            else if (GameSetup.GameCols > GameSetup.GameRows)
            {
                positionISO.X = positionISO.X + (GameSetup.ViewportWidth / 2) - ((GameSetup.GameCols / GameSetup.GameRows) * (TileWidth / 2));
                positionISO.Y = positionISO.Y + (GameSetup.ViewportHeight / 2) - ((GameSetup.GameRows/2) * (TileHeight));
            }
            else if (GameSetup.GameCols == GameSetup.GameRows)
            {
                positionISO.X = positionISO.X + (GameSetup.ViewportWidth / 2) - ((TileWidth) / 2);
                positionISO.Y = positionISO.Y + (GameSetup.ViewportHeight / 2) - ((TileHeight)*2);
            }

            return positionISO;

        }

        public static Vector2 ISOToTwoD(Vector2 positionISO, int TileWidth, int TileHeight, int yOffset)
        {
            Vector2 position2D = new Vector2(0, 0);
            // Take off the screen offset that TwoDToISO adds (its result for tile 0,0), then undo
            // its tile scales.
            positionISO = positionISO - TwoDToISO(Vector2.Zero, TileWidth, TileHeight, yOffset);
            // With a = X / horizontal scale = x - y and b = Y / vertical scale = x + y, x is (a +
            // b) / 2 and y is (b - a) / 2; a = 1, b = 0 gives (0.5, -0.5).
            position2D.X = ((positionISO.X / ((TileWidth / 2) - 13)) + (positionISO.Y / ((TileHeight / 2) - yOffset))) / 2;
            position2D.Y = ((positionISO.Y / ((TileHeight / 2) - yOffset)) - (positionISO.X / ((TileWidth / 2) - 13))) / 2;

            return position2D;
        }

        public static Vector2 GetTileCoordinates(Vector2 ISOPosition, int TileHeight)
        {
            Vector2 tileCoords;
            // Both axes divide by TileHeight, and Math.Floor rounds negatives down, so (130, -10)
            // with 64 gives tile (2, -1).
            tileCoords.X = (float)Math.Floor(ISOPosition.X / TileHeight);
            tileCoords.Y = (float)Math.Floor(ISOPosition.Y / TileHeight);
            return tileCoords;
        }
    }
}
