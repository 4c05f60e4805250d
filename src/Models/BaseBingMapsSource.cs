/*
 * Tile source that turns tile coordinates into a Bing quadkey and formats it into the UriFormat a
 * derived class supplies. The key's last digit is argument 0 and the whole key is argument 1.
 */
using System;
using System.Text;
using Microsoft.Phone.Controls.Maps;

namespace BingleMaps.Models
{
    public abstract class BaseBingMapsSource : TileSource
    {
        static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            StringBuilder quadKey = new StringBuilder();
            // Each level, from the most significant bit down, adds one digit: 1 for a set x bit
            // plus 2 for a set y bit. For example, x=3, y=5 at level 3 gives "213".
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                {
                    digit++;
                }
                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                quadKey.Append(digit);
            }
            return quadKey.ToString();
        }

        public override Uri GetUri(int x, int y, int zoomLevel)
        {
            if (0 < zoomLevel)
            {
                string quadkey = TileXYToQuadKey(x, y, zoomLevel);
                return new Uri(String.Format(UriFormat, quadkey[quadkey.Length - 1], quadkey));
            }
            // Zoom 0 or below has no quadkey, so no tile URI is returned.
            return null;
        }
    }
}
