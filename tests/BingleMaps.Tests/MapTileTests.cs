/*
 * Checks how SettingsViewModel turns the chosen map source and view into a tile source, and how
 * each tile source builds a tile URI from x, y and zoom. Each URI comes out as one exact string,
 * and zoom 0 yields null for Bing and Mapnik.
 */
using BingleMaps.Models;
using BingleMaps.ViewModels;
using Xunit;

namespace BingleMaps.Tests
{
    public class MapTileTests
    {
        [Fact]
        public void TheTileSourceFollowsTheMapSourceAndView()
        {
            var settings = new SettingsViewModel();
            Assert.Equal(GoogleMapsType.Street, Assert.IsType<GoogleMapSource>(settings.MapTileSource).MapType);

            settings.MapView = MapView.Satellite;
            // For Google, the satellite view maps to the Hybrid layer, not a plain satellite type.
            Assert.Equal(GoogleMapsType.Hybrid, Assert.IsType<GoogleMapSource>(settings.MapTileSource).MapType);

            settings.MapSource = SettingsViewModel.AvailableMapSources[1];
            // After switching the source, the view set earlier still counts: satellite picks the
            // aerial Bing source.
            Assert.IsType<BingMapsAerial>(settings.MapTileSource);

            settings.MapView = MapView.Street;
            Assert.IsType<BingMapsRoad>(settings.MapTileSource);

            settings.MapSource = SettingsViewModel.DefaultMapSource;
            Assert.Equal(GoogleMapsType.Street, Assert.IsType<GoogleMapSource>(settings.MapTileSource).MapType);
        }

        [Fact]
        public void GoogleTilesPickTheServerByParityAndTheLayerByMapType()
        {
            var source = new GoogleMapSource { MapType = GoogleMapsType.Hybrid };

            // Tile (3,2) goes to server mt1 and (4,3) to mt2; the Hybrid type is sent as lyrs=y.
            Assert.Equal("http://mt1.google.com/vt/lyrs=y&z=5&x=3&y=2", source.GetUri(3, 2, 5).ToString());
            Assert.Equal("http://mt2.google.com/vt/lyrs=y&z=5&x=4&y=3", source.GetUri(4, 3, 5).ToString());
        }

        [Fact]
        public void BingTilesAreAddressedByQuadKey()
        {
            // Quadkey from high bit to low: x=3 (011) and y=5 (101) give digits 2, 1, 3, so "213".
            // The server number equals the last digit. For the aerial tile, x=10 and y=4 at zoom 4
            // give "1210" on t0.
            Assert.Equal("http://ecn.t3.tiles.virtualearth.net/tiles/r213.png?g=1", new BingMapsRoad().GetUri(3, 5, 3).ToString());
            Assert.Equal("http://ecn.t0.tiles.virtualearth.net/tiles/a1210.jpeg?g=1", new BingMapsAerial().GetUri(10, 4, 4).ToString());
            Assert.Null(new BingMapsRoad().GetUri(0, 0, 0));
        }

        [Fact]
        public void MapnikTilesSpreadRowsOverItsThreeHosts()
        {
            // The host letter follows the row modulo three: row 7 gives 1, host b; row 6 gives 0,
            // host a.
            Assert.Equal("http://b.tile.openstreetmap.org/4/3/7.png", new Mapnik().GetUri(3, 7, 4).ToString());
            Assert.Equal("http://a.tile.openstreetmap.org/4/3/6.png", new Mapnik().GetUri(3, 6, 4).ToString());
            Assert.Null(new Mapnik().GetUri(0, 0, 0));
        }
    }
}
