/*
 * Runs the app's Google Maps calls against the in-process server from the class fixture. It checks
 * search, place details, reverse geocoding, autocomplete, directions and the static map address
 * against what that server computes from its gazetteer. Every call reports through a callback, so
 * Answer turns each one into a wait of up to ten seconds. GoogleMapsServices.BaseApiUrl is static
 * and shared: the fixture sets it once, and each test's constructor sets it again because the last
 * test leaves it pointing at a stopped server.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BingleMaps.Models;
using BingleMaps.Models.GoogleMaps;
using BingleMaps.Services;
using BingleMaps.Stubs;
using BingleMaps.ViewModels;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Xunit;
using Location = BingleMaps.Models.Location;

namespace BingleMaps.Tests
{
    /// <summary>
    /// Starts the stand-in of Google's Maps web service on 127.0.0.1 and points the app at it.
    /// </summary>
    public sealed class GoogleMapsServerFixture : IDisposable
    {
        /// <summary>
        /// xUnit builds the fixture once before the class's first test and disposes it, closing the
        /// listener, after the last one.
        /// </summary>
        public readonly GoogleMapsServer Server = new GoogleMapsServer();

        public GoogleMapsServerFixture()
        {
            GoogleMapsServices.BaseApiUrl = Server.BaseUrl;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class GoogleMapsServicesTests : IClassFixture<GoogleMapsServerFixture>
    {
        static readonly Location OperaHouse = new Location { Latitude = -33.8568, Longitude = 151.2153 };

        public GoogleMapsServicesTests(GoogleMapsServerFixture fixture)
        {
            // This is set again for every test, since xUnit makes a new instance per test and
            // WithTheServiceStoppedARequestGivesNull leaves the static address on a closed port.
            GoogleMapsServices.BaseApiUrl = fixture.Server.BaseUrl;
        }

        static T Answer<T>(Action<Action<T>> request)
        {
            var answer = new TaskCompletionSource<T>();
            // The service's callback completes the task. The wait fails the test if the callback
            // never comes within ten seconds, and SetResult would throw if it were called twice.
            request(answer.SetResult);
            Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(10)), "no answer");
            return answer.Task.Result;
        }

        [Fact]
        public void SearchGivesTheNamedPlacesNearTheMapCentreUpToThePageSize()
        {
            // Both names hold "sydney", ignoring case, and the server keeps gazetteer order rather
            // than sorting, so the Opera House comes first.
            var places = Answer<IEnumerable<Place>>(done => GoogleMapsServices.SearchPlaces(OperaHouse, "sydney", 10, done));
            Assert.Equal(new[] { "Sydney Opera House", "Sydney Harbour Bridge" }, places.Select(p => p.Name));
            Assert.Equal(-33.8568, places.First().Geometry.Location.Latitude);

            // A page size of 1 leaves just the first of the two results.
            places = Answer<IEnumerable<Place>>(done => GoogleMapsServices.SearchPlaces(OperaHouse, "sydney", 1, done));
            Assert.Equal("Sydney Opera House", places.Single().Name);
        }

        [Fact]
        public void WhereNothingIsNearTheSearchFallsBackToGeocodingTheAddress()
        {
            // The result is empty, not null, because no place named with Mascot lies within the
            // search radius around the Opera House.
            var places = Answer<IEnumerable<Place>>(done => GoogleMapsServices.SearchPlaces(OperaHouse, "Mascot", 10, done));
            Assert.Empty(places);

            var bounds = new ViewPort { SouthWest = new Location { Latitude = -34, Longitude = 151 }, NorthEast = new Location { Latitude = -33.7, Longitude = 151.3 } };
            // Geocoding matches the text against addresses too and finds Mascot, which the name
            // search above missed.
            var found = Answer<IEnumerable<PlaceDetails>>(done => GoogleMapsServices.GetPlaceDetails("Mascot", bounds, done));

            Assert.Equal("Mascot NSW 2020, Australia", found.Single().FormattedAddress);
            Assert.Equal(151.1753, found.Single().Geometry.Location.Longitude);
        }

        [Fact]
        public void ASuggestionsReferenceGivesItsPlaceDetails()
        {
            var details = Answer<PlaceDetails>(done => GoogleMapsServices.GetPlaceDetails("bondi-beach", done));

            Assert.Equal("Bondi Beach", details.Name);
            Assert.Equal("Bondi Beach NSW 2026, Australia", details.FormattedAddress);
            LocationRect view = details.Geometry.ViewPort;
            // Read as north, west, south and east: north -33.8860 lies above south -33.8970, and
            // west 151.2700 lies left of east 151.2830, so a swapped corner fails here.
            Assert.Equal(new[] { -33.8860, 151.2700, -33.8970, 151.2830 }, new[] { view.North, view.West, view.South, view.East });

            // The server answers an unknown reference with NOT_FOUND, and the caller gets null.
            Assert.Null(Answer<PlaceDetails>(done => GoogleMapsServices.GetPlaceDetails("no-such-reference", done)));
        }

        [Fact]
        public void ADroppedPinGetsTheNearestAddress()
        {
            var nearBondiCafe = new Location { Latitude = -33.8907, Longitude = 151.2745 };
            // The server returns places within 50 km sorted by distance, so the street address
            // nearest the pin comes before the beach's own entry.
            var places = Answer<IEnumerable<PlaceDetails>>(done => GoogleMapsServices.GetPlaceDetails(nearBondiCafe, done));

            Assert.Equal("Campbell Parade, Bondi Beach NSW 2026, Australia", places.First().FormattedAddress);
            Assert.Equal("Bondi Beach NSW 2026, Australia", places.ElementAt(1).FormattedAddress);

            var midOcean = new Location { Latitude = -40, Longitude = 170 };
            // This is empty only because no gazetteer place lies within the server's 50 km
            // reverse-geocode radius of this point.
            Assert.Empty(Answer<IEnumerable<PlaceDetails>>(done => GoogleMapsServices.GetPlaceDetails(midOcean, done)));
        }

        [Fact]
        public void TypingFillsSuggestionsNearTheMapCentreAndAnUnchangedInputCancels()
        {
            // The server orders autocomplete matches by distance from the location sent, and this
            // centre is closer to Bondi Cafe than to Bondi Beach.
            ViewModelLocator.MainStatic.MapCenter = new GeoCoordinate(-33.8908, 151.2743);
            var completed = new ManualResetEventSlim();
            var query = new SearchQuery { Input = "Bondi Beach" };
            query.CommandSuggestionComplete = new RelayCommand(completed.Set);

            var unchanged = new PopulatingEventArgs();
            // The input has not changed since it was set, so the lookup is cancelled.
            query.CommandSuggest.Execute(unchanged);
            Assert.True(unchanged.Cancel);

            query.Input = "bon";
            var typed = new PopulatingEventArgs();
            query.CommandSuggest.Execute(typed);

            Assert.False(typed.Cancel);
            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "Bondi Cafe", "Bondi Beach" }, query.Suggestions.Select(s => s.Description.Split(',')[0]));
            Assert.Equal("bondi-cafe", query.Suggestions.First().Reference);

            // Picking a suggestion puts its description in the input, which must not start another
            // lookup.
            query.Input = query.Suggestions.First().Description;    // the suggestion picked
            var picked = new PopulatingEventArgs();
            query.CommandSuggest.Execute(picked);
            Assert.True(picked.Cancel);

            // Reset so that the next Wait sees only this new request finish.
            completed.Reset();
            query.Input = "Sydney & Bondi";    // three places start with "Sydney ", none with all of it
            // The ampersand must reach the server escaped. Sent raw, it would end the input at
            // "Sydney " and bring back three suggestions instead of none.
            query.CommandSuggest.Execute(new PopulatingEventArgs());
            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            Assert.Empty(query.Suggestions);
        }

        [Fact]
        public void DirectionsGiveARouteBetweenTheTwoPlacesInTheAskedUnit()
        {
            // The server routes straight through the midpoint, so the line runs from the Opera
            // House at -33.8568,151.2153 to Bondi Beach at -33.8915,151.2767.
            var route = Answer<Route>(done => GoogleMapsServices.GetDirections("Sydney Opera House", "Bondi Beach", TravelMode.Driving, RoutingMethod.AvoidTolls, SettingsViewModel.UnitKey.Metric, done));

            var line = GoogleMapsServices.DecodePolylinePoints(route.OverviewPolyline.Points);
            Assert.Equal(new[] { -33.8568, 151.2153 }, new[] { line.First().Latitude, line.First().Longitude });
            Assert.Equal(new[] { -33.8915, 151.2767 }, new[] { line.Last().Latitude, line.Last().Longitude });
            var steps = route.Legs.Single().Steps.ToList();
            Assert.All(steps, s => Assert.EndsWith(" km", s.Distance.Text));
            Assert.Equal(-33.8915, steps.Last().EndLocation.Latitude);
            Assert.Contains("<b>", steps.First().HtmlInstructions);
            // The north-east corner takes the largest latitude of the three points, and -33.8568
            // is north of -33.8915.
            Assert.Equal(-33.8568, route.Bounds.NorthEast.Latitude);

            // A coordinate origin: the server reads a "lat,lng" text as a point before trying it
            // as a place name.
            var from = new Location { Latitude = -33.8568, Longitude = 151.2153 }.ToString();
            route = Answer<Route>(done => GoogleMapsServices.GetDirections(from, "Taronga Zoo", TravelMode.Walking, RoutingMethod.Default, SettingsViewModel.UnitKey.Imperial, done));
            Assert.All(route.Legs.Single().Steps, s => Assert.EndsWith(" mi", s.Distance.Text));

            route = Answer<Route>(done => GoogleMapsServices.GetDirections("Central Station", "Oxford St & Bourke St", TravelMode.Driving, RoutingMethod.Default, SettingsViewModel.UnitKey.Metric, done));
            // The summary repeats both texts, so the escaped ampersand must arrive intact;
            // otherwise the destination would stop at "Oxford St ".
            Assert.Equal("Central Station to Oxford St & Bourke St", route.Summary);

            // No gazetteer place matches Atlantis, so the server answers NOT_FOUND with no routes,
            // and the caller gets null.
            Assert.Null(Answer<Route>(done => GoogleMapsServices.GetDirections("Atlantis", "Bondi Beach", TravelMode.Driving, RoutingMethod.Default, SettingsViewModel.UnitKey.Metric, done)));
        }

        [Fact]
        public void APinsImageIsAStaticMapOfItsPlace()
        {
            // Only the text of the address is compared. The server has no staticmap path and would
            // answer 404.
            var image = GoogleMapsServices.GetStaticMap(OperaHouse, 15, new Size { Width = 125, Height = 125 });

            Assert.Equal(GoogleMapsServices.BaseApiUrl + "/staticmap?sensor=true&center=-33.8568,151.2153&zoom=15&size=125x125", image);
        }

        [Fact]
        public void WithTheServiceStoppedARequestGivesNull()
        {
            // After Dispose nothing listens on this port, and the service methods are expected to
            // report null rather than throw.
            var stopped = new GoogleMapsServer();
            stopped.Dispose();
            GoogleMapsServices.BaseApiUrl = stopped.BaseUrl;

            Assert.Null(Answer<IEnumerable<Place>>(done => GoogleMapsServices.SearchPlaces(OperaHouse, "sydney", 10, done)));
            Assert.Null(Answer<PlaceDetails>(done => GoogleMapsServices.GetPlaceDetails("bondi-beach", done)));
        }
    }
}
