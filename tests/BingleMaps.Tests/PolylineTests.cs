/*
 * Decodes an encoded polyline string with GoogleMapsServices and checks that all three points
 * match the expected latitudes and longitudes exactly, in order.
 */
using System.Linq;
using BingleMaps.Services;
using Xunit;

namespace BingleMaps.Tests
{
    public class PolylineTests
    {
        [Fact]
        public void DecodesGooglesDocumentedExample()
        {
            var points = GoogleMapsServices.DecodePolylinePoints("_p~iF~ps|U_ulLnnqC_mqNvxq`@");

            Assert.Equal(new[] { 38.5, 40.7, 43.252 }, points.Select(p => p.Latitude));
            Assert.Equal(new[] { -120.2, -120.95, -126.453 }, points.Select(p => p.Longitude));
        }
    }
}
