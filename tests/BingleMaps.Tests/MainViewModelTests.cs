/*
 * Exercises MainViewModel's life cycle. Sleep writes its state to local settings, and Wake on a
 * fresh instance reads it back, clears stale versions, restarts the location watcher and rebuilds
 * the map view. The constructor and the Woken helper set the order every test relies on: local
 * settings are emptied first, then a view model is built and woken before any property is touched.
 * Location tests push positions through GeoCoordinateWatcher.EmulatePosition and check how
 * CurrentLocation, MapCenter and following react. Other tests drive commands, navigation and idle
 * detection through shared static objects.
 */
using System;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Linq;
using BingleMaps.Models;
using BingleMaps.Models.GoogleMaps;
using BingleMaps.Services;
using BingleMaps.ViewModels;
using DropNet.Models;
using Microsoft.Phone.Controls;
using Xunit;
using Location = BingleMaps.Models.Location;

namespace BingleMaps.Tests
{
    public class MainViewModelTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so this runs before each one.
        /// </summary>
        public MainViewModelTests()
        {
            // Without this, state saved by Sleep in one test would be loaded by Wake in the next
            // and change its results.
            LocalServices.ClearLocalSettings();
        }

        /// <summary>
        /// Wake must come before the state is read or set, because it loads whatever local settings
        /// hold at that moment.
        /// </summary>
        static MainViewModel Woken()
        {
            var main = new MainViewModel();
            main.Wake();
            return main;
        }

        [Fact]
        public void SleepThenWakeOnANewInstanceGivesBackTheState()
        {
            var main = Woken();
            var pin = new UserPin { Title = "home", Location = new Location { Latitude = -33.91, Longitude = 151.21 }, Address = "South Dowling St" };
            main.UserPinLog.Add(pin);
            // This pin has no title, yet the assertions expect "my pin" for it after the reload,
            // so an untitled pin comes back with that title.
            main.UserPinLog.Add(new UserPin { Location = new Location { Latitude = 1, Longitude = 2 } });
            main.EditingUserPin = pin;
            main.ZoomLevel = 12;
            main.MapCenter = new GeoCoordinate(-33.9, 151.2);
            main.DirectionsCriteria.From.Input = "Sydney";
            main.DirectionsCriteria.From.Location = new Location { Latitude = -33.87, Longitude = 151.21 };
            main.DirectionsCriteria.To.Input = "Bondi";
            main.DirectionsCriteria.Mode = TravelMode.Walking;
            main.DirectionsCriteria.Method = RoutingMethod.AvoidTolls;
            // The assertions below expect latitudes 38.5 and 40.7 from this route after the round
            // trip.
            main.RouteLocations = GoogleMapsServices.DecodePolylinePoints("_p~iF~ps|U_ulLnnqC");
            main.Itineraries = new Collection<ItineraryItem> { new ItineraryItem { DistanceString = "2 km", Instruction = "Head north", Location = new Location { Latitude = 3, Longitude = 4 } } };
            main.SearchQuery.Input = "cafe";
            main.Settings.DistanceUnit = SettingsViewModel.UnitKey.Imperial;
            // Index 1 combined with the default street view is expected to come back as a
            // BingMapsRoad tile source.
            main.Settings.MapSource = SettingsViewModel.AvailableMapSources[1];
            main.Settings.ShowZoomBar = false;
            main.Settings.DropNetUserLogin = new UserLogin { Token = "token", Secret = "secret" };
            // Everything set above must be persisted here; the new instance below sees only what
            // Sleep saved.
            main.Sleep();

            var woken = Woken();

            Assert.Equal(new[] { "home", "my pin" }, woken.UserPinLog.Pins.Select(p => p.Title));
            // Compares against the instance that slept, so the change log must survive the round
            // trip with the same keys in the same order.
            Assert.Equal(main.UserPinLog.Changes.Select(c => c.Key), woken.UserPinLog.Changes.Select(c => c.Key));
            // Assert.Same requires the restored editing pin to be the very object held in the log,
            // not a separate copy with equal values.
            Assert.Same(woken.UserPinLog.Pins[0], woken.EditingUserPin);
            Assert.True(woken.EditingUserPin.IsEditing);
            Assert.Equal("South Dowling St", woken.EditingUserPin.Address);
            Assert.Equal(12, woken.ZoomLevel);
            // The centre set before Sleep (-33.9, 151.2) does not come back; the restored editing
            // pin's location (-33.91, 151.21) wins.
            Assert.Equal(new GeoCoordinate(-33.91, 151.21), woken.MapCenter); // editing the pin centred the map on it
            Assert.Equal("Sydney", woken.DirectionsCriteria.From.Input);
            Assert.Equal(-33.87, woken.DirectionsCriteria.From.Location.Latitude);
            Assert.Equal("Bondi", woken.DirectionsCriteria.To.Input);
            Assert.Equal(TravelMode.Walking, woken.DirectionsCriteria.Mode);
            Assert.Equal(RoutingMethod.AvoidTolls, woken.DirectionsCriteria.Method);
            Assert.Equal(new[] { 38.5, 40.7 }, woken.RouteLocations.Select(l => l.Latitude));
            Assert.Equal("Head north", woken.Itineraries.Single().Instruction);
            Assert.Equal("cafe", woken.SearchQuery.Input);
            Assert.Equal(SettingsViewModel.UnitKey.Imperial, woken.Settings.DistanceUnit);
            Assert.IsType<BingMapsRoad>(woken.Settings.MapTileSource);
            Assert.False(woken.Settings.ShowZoomBar);
            Assert.Equal("token", woken.Settings.DropNetUserLogin.Token);
        }

        [Fact]
        public void WakeClearsStateOlderThanTheBackwardCompatibleVersion()
        {
            Version handedOn = null;
            var called = false;
            Woken();    // a first run, with nothing saved, is no old version
            // Plants a saved zoom level stamped with version 0.9, which the test name calls older
            // than the backward-compatible version.
            LocalServices.SaveLocalSetting("ZoomLevel", 7d);
            LocalServices.SaveLocalSetting("Version", "0.9");

            // The callback must be called with the parsed old version, and the stale setting must
            // be wiped.
            new MainViewModel().Wake(v => { called = true; handedOn = v; });

            Assert.True(called);
            Assert.Equal(new Version(0, 9), handedOn);
            Assert.Null(LocalServices.LoadLocalSetting("ZoomLevel"));

            called = false;
            LocalServices.SaveLocalSetting("ZoomLevel", 7d);    // saved with no version stamp at all
            var main = new MainViewModel();
            main.Wake(v => { called = true; handedOn = v; });

            Assert.True(called);
            // With no version stamp the callback still runs but receives null, so it must allow
            // for a missing version.
            Assert.Null(handedOn);
            // The wiped zoom level falls back to the default instead of the saved 7.
            Assert.Equal(Globals.DefaultZoomLevel, main.ZoomLevel);
        }

        [Fact]
        public void FollowingTheCurrentLocationRecentresTheMapUntilTheMapIsMoved()
        {
            var main = Woken();
            // The location service has to be on, or positions are ignored (see the next test).
            main.Settings.EnableLocationService = true;
            main.IsFollowingCurrentLocation = true;

            GeoCoordinateWatcher.EmulatePosition(new GeoCoordinate(-33.8, 151.2));

            Assert.Equal(new GeoCoordinate(-33.8, 151.2), main.CurrentLocation);
            Assert.Equal(new GeoCoordinate(-33.8, 151.2), main.MapCenter);
            Assert.True(main.IsFollowingCurrentLocation);

            // Moving the map by hand ends following. The next position then updates
            // CurrentLocation only and leaves this centre alone.
            main.MapCenter = new GeoCoordinate(-34.5, 150);
            GeoCoordinateWatcher.EmulatePosition(new GeoCoordinate(-33.7, 151.2));

            Assert.False(main.IsFollowingCurrentLocation);
            Assert.Equal(new GeoCoordinate(-33.7, 151.2), main.CurrentLocation);
            Assert.Equal(new GeoCoordinate(-34.5, 150), main.MapCenter);
        }

        [Fact]
        public void TurningTheLocationServiceOffStopsTheWatcherAndClearsTheLocation()
        {
            var main = Woken();
            GeoCoordinateWatcher.EmulatePosition(new GeoCoordinate(10, 10));
            Assert.Null(main.CurrentLocation);     // the service is off until the user allows it

            main.Settings.EnableLocationService = true;
            GeoCoordinateWatcher.EmulatePosition(new GeoCoordinate(10, 11));
            Assert.Equal(new GeoCoordinate(10, 11), main.CurrentLocation);

            main.Sleep();   // the phone suspends the app and resumes the same instance
            // Waking the same instance again must start the watcher again, or the position below
            // would not reach CurrentLocation.
            main.Wake();
            GeoCoordinateWatcher.EmulatePosition(new GeoCoordinate(10, 11.5));
            Assert.Equal(new GeoCoordinate(10, 11.5), main.CurrentLocation);

            main.Settings.EnableLocationService = false;
            // Turning the service off clears the location at once, and positions pushed later are
            // ignored.
            Assert.Null(main.CurrentLocation);
            GeoCoordinateWatcher.EmulatePosition(new GeoCoordinate(10, 12));
            Assert.Null(main.CurrentLocation);
        }

        [Fact]
        public void SwitchFromToLocationsSwapsTheDirectionsEnds()
        {
            var main = Woken();
            main.DirectionsCriteria.From.Input = "Sydney Opera House";
            main.DirectionsCriteria.To.Input = "Bondi Beach";

            // The command swaps the From and To inputs, so pressing it again would restore the
            // original order.
            main.SwitchFromToLocationsCommand.Execute(null);

            Assert.Equal("Bondi Beach", main.DirectionsCriteria.From.Input);
            Assert.Equal("Sydney Opera House", main.DirectionsCriteria.To.Input);
        }

        [Fact]
        public void EditingAPinOpensThePinPageForIt()
        {
            var frame = new PhoneApplicationFrame();
            // Navigation needs a PhoneApplicationFrame as the root visual; the test reads the page
            // it went to from CurrentSource.
            System.Windows.Application.Current.RootVisual = frame;
            var pin = new UserPin { Location = new Location { Latitude = 1, Longitude = 2 } };
            // The pin's EditCommand acts on the shared ViewModelLocator.MainStatic, so that
            // instance is the one woken and checked, not a local one.
            ViewModelLocator.MainStatic.Wake();

            pin.EditCommand.Execute(null);

            Assert.Same(pin, ViewModelLocator.MainStatic.EditingUserPin);
            Assert.Equal("/Views/UserPinPage.xaml", frame.CurrentSource.OriginalString);
        }

        [Fact]
        public void PreventScreenLockTurnsThePhonesIdleDetectionOffAndOn()
        {
            // Setting the property in the initializer already switches idle detection on the
            // application service.
            var settings = new SettingsViewModel { PreventScreenLock = true };
            Assert.Equal(Microsoft.Phone.Shell.IdleDetectionMode.Disabled, Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode);

            settings.PreventScreenLock = false;
            Assert.Equal(Microsoft.Phone.Shell.IdleDetectionMode.Enabled, Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode);
        }
    }
}
