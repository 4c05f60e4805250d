/*
 * Runs the map page: it turns touch gestures into placing, holding, dragging and tapping user
 * pins, runs place searches and direction requests through GoogleMapsServices, and switches the
 * page between visual states. A press records the pin under the finger in _touchedPin. The hold,
 * drag, tap and release handlers then read and clear it, together with the view model's
 * HeldUserPin and EditingUserPin. Network results come back through callbacks, which fill in pin
 * addresses, itineraries and route points and turn off the progress bar. GoToState and
 * GoToDefaultState attach and detach the back-key handler, so that Back leaves an overlay state
 * instead of the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BingleMaps.Converters;
using BingleMaps.Models;
using BingleMaps.Models.GoogleMaps;
using BingleMaps.ViewModels;
using BingleMaps.Services;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Core;
using Microsoft.Phone.Shell;
using Location = BingleMaps.Models.Location;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;
namespace BingleMaps.Views
{
	public partial class MapView
	{
        #region Private Fields

        /// <summary>
        /// Visual state names passed to VisualStateManager; a transition only happens when the page
        /// defines a state with the same name.
        /// </summary>
        private const string STATE_Default = "Default";
        private const string STATE_Directions = "Directions";
        private const string STATE_Search = "Search";
        private const string STATE_Itinerary = "Itinerary";
        private const string STATE_PinDrop = "PinDrop";

		/// <summary>
		/// The binding objects are static, so every instance of the page shares them; the path
		/// resolves against each picker's own DataContext. TwoWay writes the picker's selection
		/// back into Settings.MapView. The converter is read from application resources when the
		/// type initializes, so that resource must exist by then.
		/// </summary>
		private static readonly Binding _mapViewBinding = new Binding("Settings.MapView")
		{
			Mode = BindingMode.TwoWay,
			Converter = (IValueConverter) Application.Current.Resources["MapViewConverter"]
		};

		/// <summary>
		/// Two-way link between the travel-mode picker and DirectionsCriteria.Mode, which
		/// GetDirections later sends with the request.
		/// </summary>
		private static readonly Binding _travelModeBinding = new Binding("DirectionsCriteria.Mode")
		{
            Mode = BindingMode.TwoWay,
			Converter = new TravelModeConverter()
		};

		/// <summary>
		/// Two-way link between the routing-method picker and DirectionsCriteria.Method, also read
		/// by GetDirections.
		/// </summary>
		private static readonly Binding _routingMethodBinding = new Binding("DirectionsCriteria.Method")
		{
            Mode = BindingMode.TwoWay,
			Converter = new RoutingMethodConverter()
		};

        /// <summary>
        /// Taken from the page's DataContext in the constructor; every handler reads and writes
        /// this one view model.
        /// </summary>
        private readonly MainViewModel _mainViewModel;
        /// <summary>
        /// One converter instance is shared by the opacity bindings that UserPushpinLoaded attaches
        /// to every user pin.
        /// </summary>
        private readonly SpecialUserPinToOpacityConverter _specialUserPinToOpacityConverter = new SpecialUserPinToOpacityConverter();
        /// <summary>
        /// Shared by the hit-test bindings that UserPushpinLoaded attaches to every user pin.
        /// </summary>
        private readonly SpecialUserPinToBoolConverter _specialUserPinToBoolConverter = new SpecialUserPinToBoolConverter();
        /// <summary>
        /// Picks one random pushpin color for each batch of search results.
        /// </summary>
        private readonly Random _rdm = new Random();
        /// <summary>
        /// The pin under the finger at the last press, set by MapMouseLeftButtonDown; tap, release
        /// and drag completion reset it to null.
        /// </summary>
        private Pushpin _touchedPin;
        /// <summary>
        /// True while the current-location button waits for a first valid fix;
        /// OnCurrentLocationReached and OnIsFollowingCurrentLocationChanged clear it.
        /// </summary>
        private bool _waitingForLocation;
        /// <summary>
        /// Backing field for SuppressMapPan, used so the MapPan handler is attached at most once.
        /// </summary>
        private bool _suppressMapPan;
        #endregion

        #region Constructors

        public MapView()
		{
			// Must run first, because it creates the pickers, the application bar and the layers
			// used below.
			InitializeComponent();

        	// The pickers get their bindings in code, because the binding objects are shared
        	// static fields.
        	MapModeListPicker.SetBinding(ListPicker.SelectedItemProperty, _mapViewBinding);
        	TravelModeListPicker.SetBinding(ListPicker.SelectedItemProperty, _travelModeBinding);
			RoutingMethodListPicker.SetBinding(ListPicker.SelectedItemProperty, _routingMethodBinding);

            // The cast expects the DataContext to already hold a MainViewModel once
            // InitializeComponent has run.
            _mainViewModel = (MainViewModel) DataContext;

			// Buttons and menu items are picked by index, so reordering the application bar in
			// markup changes which control each field refers to.
			AppBarIconButtonCurrentLocation = (ApplicationBarIconButton) ApplicationBar.Buttons[0];
			AppBarIconButtonLayers = (ApplicationBarIconButton) ApplicationBar.Buttons[3];
			AppBarMenuItemItinerary = (ApplicationBarMenuItem) ApplicationBar.MenuItems[0];
			AppBarMenuItemSync = (ApplicationBarMenuItem) ApplicationBar.MenuItems[3];

            // Keeps the current-location button's enabled state in step with
            // IsFollowingCurrentLocation.
            _mainViewModel.PropertyChanged += OnIsFollowingCurrentLocationChanged;

            // The map-mode picker and the layers page change the tile source; the handler, like the
            // one above, lives as long as the page, so it follows both.
            _mainViewModel.Settings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "MapTileSource")
                {
                    RefreshTileSource();
                }
            };
            // The initial call puts the configured tile source on the layer before any settings
            // change arrives.
            RefreshTileSource();
		}

		#endregion

        #region Overridden Methods

        public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Puts the page in the Default state with the application bar visible once the
			// template is applied.
			GoToDefaultState();
		}

		#endregion
		
        #region Event Handlers

		/// <summary>
		/// Turns on following. With a known fix the map is centred at once; otherwise the progress
		/// bar runs until OnCurrentLocationReached sees the first valid location.
		/// </summary>
		private void AppBarIconButtonCurrentLocationClick(object sender, EventArgs e)
		{
			_mainViewModel.IsFollowingCurrentLocation = true;

		     // An unknown or missing fix cannot be used as a centre, so in that case the code
		     // waits for one instead.
		     if (_mainViewModel.CurrentLocation != null && !_mainViewModel.CurrentLocation.IsUnknown)
		     {
		         _mainViewModel.MapCenter = _mainViewModel.CurrentLocation;
		     }
		     else
		     {
		         _waitingForLocation = ProgressBar.IsIndeterminate = true;
		         _mainViewModel.PropertyChanged += OnCurrentLocationReached;
		     }
		}

	    /// <summary>
	    /// Ignores every other property change and any fix that is null or unknown. On the first
	    /// usable location it stops the progress bar and unsubscribes, so its work is done once per
	    /// wait.
	    /// </summary>
	    private void OnCurrentLocationReached(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	    {
            if (e.PropertyName != MainViewModel.CurrentLocationPropertyName || _mainViewModel.CurrentLocation == null || _mainViewModel.CurrentLocation.IsUnknown)
	        {
                return;
	        }

		    _waitingForLocation = ProgressBar.IsIndeterminate = false;

	        _mainViewModel.PropertyChanged -= OnCurrentLocationReached;
	    }

	    /// <summary>
	    /// Write-only switch that attaches CancelMapPan while a pin is dragged. The equality check
	    /// stops a repeated true from adding the handler twice, and a repeated false from removing
	    /// a handler that is absent.
	    /// </summary>
	    private bool SuppressMapPan
	    {
            set
            {
                if (value == _suppressMapPan)
                {
                    return;
                }

                _suppressMapPan = value;

                if (value)
                {
                    Map.MapPan += CancelMapPan;
                }
                else
                {
                    Map.MapPan -= CancelMapPan;
                }
            }
	    }

	    private static void CancelMapPan(object sender, MapDragEventArgs e)
	    {
	        // Marking the pan as handled keeps the map still, so the drag gesture moves only the
	        // pin.
	        e.Handled = true;
	    }

	    /// <summary>
	    /// A long press on empty map, or on a temporary search pin, drops the catalog pushpin at
	    /// the touch point and opens PinDrop. A long press on a saved pin lifts it with an
	    /// animation so it floats above the finger, and marks it as HeldUserPin.
	    /// </summary>
	    private void MapHold(object sender, GestureEventArgs e)
		{
			Point touchPoint = e.GetPosition(Map);

			// Closes any open pin editor before either branch runs.
			_mainViewModel.EditingUserPin = null;

			// Temporary pins cannot be lifted; a hold on one behaves like a hold on empty map.
			if (_touchedPin == null || ((UserPin) _touchedPin.DataContext).IsTemporary)
			{
				CatalogPushpin.Location = Map.ViewportPointToLocation(touchPoint);
				GoToState(STATE_PinDrop, true);

				return;
			}

            // The pin's top-left corner in map coordinates, used as the origin of the lift
            // offsets.
            Point pinLocation = _touchedPin.TransformToVisual(Map).Transform(new Point());

			// The storyboard is stopped first so its animations can be pointed at this pin.
			PushpinHoldStoryboard.Stop();

			Storyboard.SetTarget(PushpinHoldAnimationY, _touchedPin);
			Storyboard.SetTarget(PushpinHoldAnimationX, _touchedPin);

			// Example: a touch at (200,300) on a pin whose top-left is at (180,250) gives X = 20.
			// The pin moves sideways so its left edge sits under the finger.
			PushpinHoldAnimationX.To = touchPoint.X - pinLocation.X;
			// With the same numbers and a 40-pixel-high pin, Y = 300 - 250 - 40 +
			// PinDragFloatOffsetY = 10 + PinDragFloatOffsetY. The pin's bottom edge lands at the
			// finger, shifted by the float offset.
			PushpinHoldAnimationY.To = touchPoint.Y - pinLocation.Y - _touchedPin.RenderSize.Height + Globals.PinDragFloatOffsetY;

			PushpinHoldStoryboard.Begin();
			// Set after the animation starts; the drag handlers act only while this is non-null.
			_mainViewModel.HeldUserPin = (UserPin) _touchedPin.DataContext;
		}

		/// <summary>
		/// Moves the held pin by each gesture delta through its RenderTransform. The cast expects
		/// the pin template to supply a TranslateTransform. The pin's Location stays unchanged
		/// until MapDragCompleted.
		/// </summary>
		private void MapDragDelta(object sender, DragDeltaGestureEventArgs e)
		{
		    if (_mainViewModel.HeldUserPin == null || _touchedPin == null)
		    {
		        return;
		    }

            var transform = (TranslateTransform) _touchedPin.RenderTransform;

			transform.X += e.HorizontalChange;
			transform.Y += e.VerticalChange;
		}

		/// <summary>
		/// A tap first closes an open pin-drop overlay. On empty map it closes the pin editor; on a
		/// pin it toggles that pin's editor.
		/// </summary>
		private void MapTap(object sender, GestureEventArgs e)
		{
			if (CatalogPushpin.Visibility == Visibility.Visible)
			{
				GoToDefaultState();
			}

		    if (_touchedPin == null)
		    {
		        _mainViewModel.EditingUserPin = null;
		        return;
		    }

		    var dataContext = (UserPin) _touchedPin.DataContext;

			// Example: if pin A's editor is open, tapping A again sets null, which closes it;
			// tapping B sets B. Pins are compared by Key, not by reference.
			_mainViewModel.EditingUserPin = _mainViewModel.EditingUserPin != null && dataContext.Key == _mainViewModel.EditingUserPin.Key ? null : dataContext;
			_touchedPin = null;
		}

        /// <summary>
        /// Ends a pin drag. It turns the pin's new screen position into a coordinate, stores it on
        /// the pin, resets the visual offset, releases the hold and opens the editor for the moved
        /// pin.
        /// </summary>
        private void MapDragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            if (_mainViewModel.HeldUserPin == null)
            {
                return;
            }

            Point offsetedLocation = _touchedPin.TransformToVisual(Map).Transform(new Point());
            // Adding the height moves the point from the pin's top-left corner to its bottom-left,
            // which is the point converted into the new location.
            offsetedLocation.Y += _touchedPin.RenderSize.Height;

            UserPin userPin = _mainViewModel.HeldUserPin;

            GeoCoordinate geoLocation = Map.ViewportPointToLocation(offsetedLocation);
            userPin.Location = geoLocation;

            var location = new Location
            {
                Latitude = geoLocation.Latitude,
                Longitude = geoLocation.Longitude
            };

            var imageSize = new Models.GoogleMaps.Size
            {
                Width = 125,
                Height = 125
            };

            userPin.Image = GoogleMapsServices.GetStaticMap(location, 15, imageSize);
            // The old address no longer fits the new spot. It stays null when there is no network
            // or the lookup finds nothing, and the direction buttons then fall back to the
            // coordinate text.
            userPin.Address = null;

            if (Globals.IsNetworkAvailable)
            {
                // Reverse geocoding runs asynchronously, so the address appears on the pin later,
                // from the first result.
                GoogleMapsServices.GetPlaceDetails(location, places =>
                {
                    if (places == null || places.Count() == 0)
                    {
                        return;
                    }

                    userPin.Address = places.First().FormattedAddress;
                });

                userPin.Image = GoogleMapsServices.GetStaticMap(location, 15, imageSize);
            }
            
            var transform = (TranslateTransform) _touchedPin.RenderTransform;

            // The offset is cleared because the pin's Location now carries the move; keeping it
            // would shift the pin twice.
            transform.X = transform.Y = 0;
            _mainViewModel.HeldUserPin.IsMoving = false;

            _mainViewModel.HeldUserPin = null;
            // The moved pin's editor opens so the refreshed details can be seen.
            _mainViewModel.EditingUserPin = (UserPin) _touchedPin.DataContext;

            _touchedPin = null;

            // Lets the map pan again now that the pin drag is over.
            SuppressMapPan = false;
        }

        /// <summary>
        /// Runs only while a pin is held. It stops map panning so the gesture drags the pin.
        /// IsMoving then stops MapRelease from dropping the pin back.
        /// </summary>
        private void MapDragStarted(object sender, DragStartedGestureEventArgs e)
		{
			if (_mainViewModel.HeldUserPin == null || _touchedPin == null)
			{
				return;
			}

            SuppressMapPan = true;
		    _mainViewModel.HeldUserPin.IsMoving = true;
		}

		/// <summary>
		/// A lift that ended without a drag: the pin is animated back to offset 0 and the hold is
		/// released. A pin that is moving is left for MapDragCompleted.
		/// </summary>
		private void MapRelease(object sender, MouseButtonEventArgs e)
		{
			if (_touchedPin == null || _mainViewModel.HeldUserPin == null || _mainViewModel.HeldUserPin.IsMoving)
			{
				return;
			}

			PushpinHoldAnimationX.To = PushpinHoldAnimationY.To = 0;

			PushpinHoldStoryboard.Begin();

			_mainViewModel.HeldUserPin = null;
			_touchedPin = null;
		}

		private void UserPushpinRemoveButtonClick(object sender, RoutedEventArgs e)
		{
		    // The button's DataContext is the pin it belongs to; the log entry is removed by that
		    // pin's Key.
		    _mainViewModel.UserPinLog.Remove(((UserPin) ((FrameworkElement) sender).DataContext).Key);
			_mainViewModel.EditingUserPin = null;
		}

		/// <summary>
		/// Records which pin, if any, is under the press. User pins are checked before fixed pins,
		/// so a user pin wins where the two overlap. If neither layer has a Pushpin at the point,
		/// the field is cleared.
		/// </summary>
		private void MapMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Passing null gives coordinates relative to the application root, which is the frame
			// FindElementsInHostCoordinates expects.
			var point = e.GetPosition(null);

            foreach (UIElement element in VisualTreeHelper.FindElementsInHostCoordinates(point, UserPushpinLayer))
            {
                if (element is Pushpin)
                {
                    _touchedPin = (Pushpin) element;
                    return;
                }
            }

			foreach (UIElement element in VisualTreeHelper.FindElementsInHostCoordinates(point, FixedPushpinLayer))
			{
				if (element is Pushpin)
				{
					_touchedPin = (Pushpin) element;
					return;
				}
			}

			_touchedPin = null;
		}

        /// <summary>
        /// Fills the From field from the open pin. A pin with an address also sets From.Location,
        /// so GetDirections sends its coordinates rather than the address text.
        /// </summary>
        private void UserPushpinDirectionFromPinButtonClick(object sender, RoutedEventArgs e)
        {
            if (_mainViewModel.EditingUserPin.Address == null)
            {
                _mainViewModel.DirectionsCriteria.From.Input = _mainViewModel.EditingUserPin.Location.ToString();
            }
            else
            {
                _mainViewModel.DirectionsCriteria.From.Input = _mainViewModel.EditingUserPin.Address;
                _mainViewModel.DirectionsCriteria.From.Location = _mainViewModel.EditingUserPin.Location;
            }

            GoToState(STATE_Directions);
            FromTextBox.Focus();
        }

        private void CancelMouseButtonEvent(object sender, MouseButtonEventArgs e)
        {
            // Stops the press from reaching the map, so touching this element does not start pin
            // hit-testing or gestures.
            e.Handled = true;
        }

        /// <summary>
        /// Same as the From button, for the To field: the coordinate text is used when no address
        /// is known.
        /// </summary>
        private void UserPushpinDirectionToPinButtonClick(object sender, RoutedEventArgs e)
        {
            if (_mainViewModel.EditingUserPin.Address == null)
            {
                _mainViewModel.DirectionsCriteria.To.Input = _mainViewModel.EditingUserPin.Location.ToString();
            }
            else
            {
                _mainViewModel.DirectionsCriteria.To.Input = _mainViewModel.EditingUserPin.Address;
                _mainViewModel.DirectionsCriteria.To.Location = _mainViewModel.EditingUserPin.Location;
            }

            GoToState(STATE_Directions);
            ToTextBox.Focus();
        }

		private void OnGetDirections(object sender, RoutedEventArgs e)
		{
			GetDirections();
		}

        /// <summary>
        /// Checks that a current location exists when either end needs it, and fills that end in.
        /// It then sends the request and, in the callback, builds the itinerary from the first leg
        /// and the route line from the overview polyline, then fits the map to the route.
        /// </summary>
        private void GetDirections()
        {
            if (_mainViewModel.DirectionsCriteria.From.IsCurrentLocation || _mainViewModel.DirectionsCriteria.To.IsCurrentLocation)
            {
                if (_mainViewModel.CurrentLocation == null || _mainViewModel.CurrentLocation.IsUnknown)
                {
                    MessageBox.Show("Your current location is unavailable at the moment. Please try again later.",
                                    "No Current Location",
                                    MessageBoxButton.OK);
                    return;
                }
            }

            // Leaves the directions overlay before the request is sent, so the map is visible when
            // the route arrives.
            GoToDefaultState();

            DirectionPoint from = _mainViewModel.DirectionsCriteria.From;
            DirectionPoint to = _mainViewModel.DirectionsCriteria.To;

            if (from.IsCurrentLocation)
            {
                from.Location = _mainViewModel.CurrentLocation;
            }

            if (to.IsCurrentLocation)
            {
                to.Location = _mainViewModel.CurrentLocation;
            }

            // A known coordinate wins over the typed text. A point with Location set sends its
            // coordinate text; otherwise the user's input goes as typed.
            var start = from.Location == null ? from.Input : from.Location.ToString();
            var destination = to.Location == null ? to.Input : to.Location.ToString();

            ProgressBar.IsIndeterminate = true;
            GoogleMapsServices.GetDirections(start, destination, _mainViewModel.DirectionsCriteria.Mode, _mainViewModel.DirectionsCriteria.Method, _mainViewModel.Settings.DistanceUnit, results =>
            {
                ProgressBar.IsIndeterminate = false;

                // An empty reply, a reply with no legs, or one with no overview polyline all count
                // as failure, and no map state is changed.
                if (results == null || results.Legs.Count() == 0 || results.OverviewPolyline == null)
                {
                    MessageBox.Show("There was a problem finding directions for you. Please make sure your \"From\" and \"To\" locations are valid and you are connected to the Internet.",
                                    "Unable To Find Directions",
                                    MessageBoxButton.OK);
                    return;
                }

                Collection<ItineraryItem> itineraries = new Collection<ItineraryItem>();
                // Only the first leg of the route is turned into itinerary steps.
                IEnumerable<Models.GoogleMaps.Step> steps = results.Legs.First().Steps;
                Collection<Location> routes = new Collection<Location>();

                foreach (Models.GoogleMaps.Step step in steps)
                {
                    itineraries.Add(new ItineraryItem
                                        {
                                            DistanceString = step.Distance.Text,
                                            Instruction = _xmlTagRegex.Replace(_divTagRegex.Replace(step.HtmlInstructions, Environment.NewLine), string.Empty),
                                            Location = step.StartLocation
                                        });
                    routes.Union(GoogleMapsServices.DecodePolylinePoints(step.Polyline.Points));
                }

                // Adds a closing item at the last step's end location, so the list ends at the
                // destination.
                itineraries.Add(new ItineraryItem
                                    {
                                        DistanceString = "End",
                                        Instruction = "Arriving at destination",
                                        Location = steps.Last().EndLocation
                                    });

                _mainViewModel.Itineraries = itineraries;
                // The drawn route comes from the overview polyline as a whole, not from the
                // per-step polylines.
                _mainViewModel.RouteLocations = GoogleMapsServices.DecodePolylinePoints(results.OverviewPolyline.Points);

                Map.SetView(results.Bounds);
                _mainViewModel.EditingUserPin = null;

                AppBarMenuItemItinerary.IsEnabled = true;

                // The coordinate was filled in only for this request; clearing it makes the next
                // request read the current location again.
                if (_mainViewModel.DirectionsCriteria.From.IsCurrentLocation)
                {
                    _mainViewModel.DirectionsCriteria.From.Location = null;
                }

                if (_mainViewModel.DirectionsCriteria.To.IsCurrentLocation)
                {
                    _mainViewModel.DirectionsCriteria.To.Location = null;
                }
            });
        }

		private void AppBarIconButtonDirectionsClick(object sender, EventArgs e)
		{
			// Opens the directions overlay, hides the application bar and puts the cursor in the
			// From box.
			GoToState(STATE_Directions);
			FromTextBox.Focus();
		}

		private void AppBarIconButtonSearchClick(object sender, EventArgs e)
		{
			// Opens the search overlay and puts the cursor in the search box.
			GoToState(STATE_Search);
			SearchBox.Focus();
		}

        /// <summary>
        /// An empty query does nothing. Otherwise the previous temporary pins are cleared. With no
        /// chosen suggestion, a text search runs around the map centre; a chosen suggestion is
        /// looked up directly by its reference.
        /// </summary>
        private void BeginSearch()
        {
	        if (string.IsNullOrEmpty(_mainViewModel.SearchQuery.Input))
	        {
		        return;
	        }

	        GoToDefaultState();

	        ProgressBar.IsIndeterminate = true;
	        _mainViewModel.TemporaryPins.Clear();

	        if (_mainViewModel.SearchQuery.SelectedSuggestion == null)
            {
                GoogleMapsServices.SearchPlaces(Map.Center,
                                                _mainViewModel.SearchQuery.Input,
                                                10,
                                                places =>
                                                {
                                                    // When the place search finds nothing, the same text
                                                    // is geocoded, limited to the area now visible on
                                                    // the map.
                                                    if (places == null || places.Count() == 0)
                                                    {
                                                        GoogleMapsServices.GetPlaceDetails(_mainViewModel.SearchQuery.Input,
                                                                                            new ViewPort
                                                                                                {
                                                                                                    SouthWest = new Location { Latitude = Map.BoundingRectangle.South, Longitude = Map.BoundingRectangle.West },
                                                                                                    NorthEast = new Location { Latitude = Map.BoundingRectangle.North, Longitude = Map.BoundingRectangle.East }
                                                                                                },
                                                                                                geoCodeResults =>
                                                                                                {
                                                                                                    if (geoCodeResults == null || geoCodeResults.Count() == 0)
                                                                                                    {
                                                                                                        // The progress bar is switched off here on failure;
                                                                                                        // on success ShowSearchResults does it.
                                                                                                        ProgressBar.IsIndeterminate = false;
                                                                                                        MessageBox.Show("The search did not find any results. Please make sure that you are connected to the Internet. Otherwise, try refining your keywords and try again.",
                                                                                                                        "Nothing Was Found",
                                                                                                                        MessageBoxButton.OK);
                                                                                                        return;
                                                                                                    }
                                                                                                    // Keeps only the results that are Place instances
                                                                                                    // before pins are made.
                                                                                                    ShowSearchResults(geoCodeResults.OfType<Place>());
                                                                                                });
                                                        return;
                                                    }
                                                    ShowSearchResults(places);
                                                });
                return;
            }

	        string selectedReference = _mainViewModel.SearchQuery.SelectedSuggestion.Reference;

	        GoogleMapsServices.GetPlaceDetails(selectedReference, details =>
		    {
				// A null reply means the lookup failed, so the no-results message is shown instead
				// of a pin.
				if (details == null)
				{
					ProgressBar.IsIndeterminate = false;
					MessageBox.Show("The search did not find any results. Please make sure that you are connected to the Internet. Otherwise, try refining your keywords and try again.",
									"Nothing Was Found",
									MessageBoxButton.OK);
					return;
				}
				ShowSearchResult(details);
            	return;
			});
        }

        /// <summary>
        /// Shows one result as a temporary pin with a random color. A PlaceDetails result brings
        /// its own address; otherwise the address is looked up asynchronously. The map zooms to the
        /// place's viewport if it has one, or centres on it at zoom 15.
        /// </summary>
        private void ShowSearchResult(Place place)
        {
			ProgressBar.IsIndeterminate = false;
        	_mainViewModel.EditingUserPin = null;

			// Picks a random key position in the color dictionary. Example: with 4 colors, a
			// colorIndex of 2 makes First test i = 0, 1 and 2, and return the third key. This
			// relies on First walking the keys in order.
			var colorIndex = _rdm.Next(SettingsViewModel.AvailablePushpinColors.Count);
			int i = 0;
			string color = SettingsViewModel.AvailablePushpinColors[SettingsViewModel.AvailablePushpinColors.Keys.First(key => i++ == colorIndex)];

            var userPin = new UserPin
            {
                Location = place.Geometry.Location,
                Title = string.IsNullOrEmpty(place.Name) ? "My Search" : place.Name,
                IsTemporary = true,
				Color = color,
				Key = Guid.NewGuid()
            };

            if (place is PlaceDetails)
            {
                userPin.Address = ((PlaceDetails) place).FormattedAddress;
            }
            else if (Globals.IsNetworkAvailable)
            {
                GoogleMapsServices.GetPlaceDetails(place.Geometry.Location, reverseGeocodeResults =>
                {
                    if (reverseGeocodeResults != null && reverseGeocodeResults.Count() > 0)
                    {
                        userPin.Address = reverseGeocodeResults.First().FormattedAddress;
                    }
                });
            }
            userPin.Image = GoogleMapsServices.GetStaticMap(userPin.Location, 15, new Models.GoogleMaps.Size
            {
                Width = 125,
                Height = 125
            });
			_mainViewModel.TemporaryPins.Add(userPin);

			ViewPort viewPort = place.Geometry.ViewPort;

			// Results without a viewport get a fixed zoom of 15 around their location.
			if (viewPort == null)
			{
				Map.SetView(place.Geometry.Location, 15);
				return;
			}

			Map.SetView(viewPort);
        }

        /// <summary>
        /// Places every result as a temporary pin in one shared random color, then fits the map to
        /// all of them. Each result adds its location, or its viewport's two corners, to the set of
        /// points the final view must contain.
        /// </summary>
        private void ShowSearchResults(IEnumerable<Place> places)
        {
			ProgressBar.IsIndeterminate = false;
			_mainViewModel.EditingUserPin = null;

            var locationCollection = new LocationCollection();
			var colorIndex = _rdm.Next(SettingsViewModel.AvailablePushpinColors.Count);
			int i = 0;
            string color = SettingsViewModel.AvailablePushpinColors[SettingsViewModel.AvailablePushpinColors.Keys.First(key => i++ == colorIndex)];

            foreach (Place place in places)
			{
                var userPin = new UserPin
                {
                    Location = place.Geometry.Location,
                    Title = string.IsNullOrEmpty(place.Name) ? "My Search" : place.Name,
					IsTemporary = true,
					Color = color,
					Key = Guid.NewGuid()
                };

                if (place is PlaceDetails)
                {
                    userPin.Address = ((PlaceDetails)place).FormattedAddress;
                }
                else if (Globals.IsNetworkAvailable)
                {
                    GoogleMapsServices.GetPlaceDetails(place.Geometry.Location, reverseGeocodeResults =>
                    {
                        if (reverseGeocodeResults != null && reverseGeocodeResults.Count() > 0)
                        {
                            userPin.Address = reverseGeocodeResults.First().FormattedAddress;
                        }
                    });
                }
                userPin.Image = GoogleMapsServices.GetStaticMap(userPin.Location, 15, new Models.GoogleMaps.Size
                {
                    Width = 125,
                    Height = 125
                });
                _mainViewModel.TemporaryPins.Add(userPin);

                // Example: two points plus a viewport with corners NE and SW give four points. The
                // view rectangle spans all four.
                if (place.Geometry.ViewPort == null)
                {
                    locationCollection.Add(userPin.Location);
                }
                else
                {
                    ViewPort viewPort = place.Geometry.ViewPort;

                    locationCollection.Add(viewPort.NorthEast);
                    locationCollection.Add(viewPort.SouthWest);
                }
			}

            Map.SetView(LocationRect.CreateLocationRect(locationCollection));
        }

        /// <summary>
        /// Closes the editor only when it shows a temporary pin, so an editor open on a saved pin
        /// stays open.
        /// </summary>
        private void AppBarMenuItemClearSearchClick(object sender, EventArgs e)
        {
            if (_mainViewModel.TemporaryPins.Contains(_mainViewModel.EditingUserPin))
            {
                _mainViewModel.EditingUserPin = null;
            }

            _mainViewModel.TemporaryPins.Clear();
        }

        /// <summary>
        /// Moves the pin from the temporary set into the saved log. Setting IsTemporary to false
        /// lets MapHold lift and drag it afterwards.
        /// </summary>
        private void TemporaryPushpinPinButtonClick(object sender, RoutedEventArgs e)
        {
            var pin = (UserPin) ((FrameworkElement) sender).DataContext;
			pin.IsTemporary = false;

            _mainViewModel.TemporaryPins.Remove(pin);
            _mainViewModel.UserPinLog.Add(pin);
        }

        private void SetFromLocationToCurrentLocationHyperlinkButtonClick(object sender, RoutedEventArgs e)
        {
            // The marker text is set only when a fix exists now; GetDirections checks again before
            // sending.
            if (_mainViewModel.CurrentLocation == null || _mainViewModel.CurrentLocation.IsUnknown)
            {
                MessageBox.Show("Your current location is unavailable at the moment. Please try again later.",
                                "No Current Location",
                                MessageBoxButton.OK);
                return;
            }

            // Puts the current-location marker into From. GetDirections swaps in the real
            // coordinate at request time.
            _mainViewModel.DirectionsCriteria.From.Input = DirectionPoint.CurrentLocationString;
        }

        private void SetToLocationToCurrentLocationHyperlinkButtonClick(object sender, RoutedEventArgs e)
        {
            if (_mainViewModel.CurrentLocation == null || _mainViewModel.CurrentLocation.IsUnknown)
            {
                MessageBox.Show("Your current location is unavailable at the moment. Please try again later.",
                                "No Current Location",
                                MessageBoxButton.OK);
                return;
            }

            // The same marker for the To field.
            _mainViewModel.DirectionsCriteria.To.Input = DirectionPoint.CurrentLocationString;
        }

        /// <summary>
        /// Each user pin gets two bindings to EditingUserPin, with the pin itself as converter
        /// parameter. Its opacity and whether it accepts touch then follow whichever pin's editor
        /// is open.
        /// </summary>
        private void UserPushpinLoaded(object sender, RoutedEventArgs e)
        {
			var pushpin = (FrameworkElement) sender;

			pushpin.SetBinding(OpacityProperty, new Binding("EditingUserPin")
													{
														Source = _mainViewModel,
														Converter = _specialUserPinToOpacityConverter,
														ConverterParameter = pushpin.DataContext
													});
			pushpin.SetBinding(IsHitTestVisibleProperty, new Binding("EditingUserPin")
																{
																	Source = _mainViewModel,
																	Converter = _specialUserPinToBoolConverter,
																	ConverterParameter = pushpin.DataContext
																});
        }

        private void AppBarMenuItemClearRouteClick(object sender, EventArgs e)
        {
            // Clearing both removes the route line and the itinerary; the itinerary menu item is
            // disabled to match.
            _mainViewModel.RouteLocations = null;
			_mainViewModel.Itineraries = null;

            AppBarMenuItemItinerary.IsEnabled = false;
        }

        private void ZoomInButtonClick(object sender, RoutedEventArgs e)
        {
            // Steps the zoom by one level per press.
            Map.ZoomLevel += 1;
        }

        private void ZoomOutButtonClick(object sender, RoutedEventArgs e)
        {
            // Steps the zoom out by one level per press.
            Map.ZoomLevel -= 1;
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one back-key subscription, however
        /// many times a state is entered. The application bar is hidden unless the caller asks for
        /// it.
        /// </summary>
        private void GoToState(string name, bool isApplicationBarVisible = false)
        {
            BackKeyPress -= BackToDefaultState;
            BackKeyPress += BackToDefaultState;

            ApplicationBar.IsVisible = isApplicationBarVisible;
            VisualStateManager.GoToState(this, name, true);
        }

        private void BackToDefaultState(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the back navigation keeps the user on the page and only closes the
            // overlay state.
            e.Cancel = true;
            GoToDefaultState();
        }

        private void GoToDefaultStateButtonEvent(object sender, MouseButtonEventArgs e)
        {
            // Lets a touch on a page element close the open overlay.
            GoToDefaultState();
        }

        private void GoToDefaultState()
        {
            // Detached so that in the Default state Back navigates normally.
            BackKeyPress -= BackToDefaultState;

            VisualStateManager.GoToState(this, STATE_Default, true);
            ApplicationBar.IsVisible = true;
            // Gives focus to the page so no text box keeps it after the overlay closes.
            Focus();
        }

        private void AppBarIconButtonLayersClick(object sender, EventArgs e)
        {
            // Opens the layers page, which can change the tile source that the constructor's
            // handler follows.
            NavigationService.Navigate(new Uri("/Views/LayersView.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Centres the map at zoom 16 on the start of the chosen itinerary step. An empty selection
        /// is ignored. The list's items are key/value pairs that wrap the itinerary items.
        /// </summary>
        private void ItineraryContentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            var itineraryItem = (KeyValuePair<ushort, ItineraryItem>) e.AddedItems[0];

			Map.SetView(itineraryItem.Value.Location, 16);
        }

        private void CurrentLocationPushpinTap(object sender, GestureEventArgs e)
        {
            // Handled so the map's tap handler does not also run and close the pin-drop state that
            // opens below.
            e.Handled = true;

            // Drops the catalog pushpin on the current location, ready for a pin to be saved
            // there.
            CatalogPushpin.Location = CurrentLocationPushpin.Location;
            GoToState(STATE_PinDrop, isApplicationBarVisible: true);
        }

        private void AppBarMenuItemSyncClick(object sender, EventArgs e)
        {
            // With no stored login, the user is sent to sign in first; the progress bar and the
            // disabled sync item are only set when a sync really starts.
            if (_mainViewModel.Settings.DropNetUserLogin == null)
            {
                NavigationService.Navigate(new Uri("/Views/DropBoxView.xaml", UriKind.Relative));
                return;
            }

            // The progress bar and the disabled menu item stop a second sync from starting until
            // the callback runs.
            ProgressBar.IsIndeterminate = true;
            AppBarMenuItemSync.IsEnabled = false;
            Sync();
        }

        /// <summary>
        /// Uploads the saved pin log with the stored login. Any status other than OK counts as a
        /// failure. The callback restores the progress bar and the menu item in both cases.
        /// </summary>
        private void Sync()
        {
            DropBoxServices.Sync(_mainViewModel.Settings.DropNetUserLogin, _mainViewModel.UserPinLog, status =>
            {
                ProgressBar.IsIndeterminate = false;
                AppBarMenuItemSync.IsEnabled = true;

				if (status == HttpStatusCode.OK)
				{
					MessageBox.Show("Your data has been synchronised successfully.",
									"Sync Successful",
									MessageBoxButton.OK);
					return;
				}

				MessageBox.Show("There was a problem syncing your data, please try again later.",
								"Sync Failed",
								MessageBoxButton.OK);
            });
        }

        private void AppBarMenuItemMoreClick(object sender, EventArgs e)
        {
            // Opens the secondary options page.
            NavigationService.Navigate(new Uri("/Views/MoreView.xaml", UriKind.Relative));
        }

        /// <summary>
        /// On the first run, asks for consent and enables the location service only if OK is
        /// chosen. Every load then applies the settings to the controls, so changes made on other
        /// pages take effect when the user returns.
        /// </summary>
        private void PhoneApplicationPageLoaded(object sender, RoutedEventArgs e)
        {
	        if (_mainViewModel.Settings.IsFirstTime)
	        {
                _mainViewModel.Settings.EnableLocationService = MessageBox.Show(Application.Current.Resources["PrivacyPolicyText"].ToString(),
																				"Location Service",
																				MessageBoxButton.OKCancel) ==
																MessageBoxResult.OK;
	            _mainViewModel.Settings.IsFirstTime = false;
	        }

			// Sync stays disabled unless the settings enable it.
			AppBarMenuItemSync.IsEnabled = _mainViewModel.Settings.Sync;
			AppBarIconButtonCurrentLocation.IsEnabled = _mainViewModel.Settings.EnableLocationService;
            // The itinerary item is enabled only while directions from an earlier request are
            // kept.
            AppBarMenuItemItinerary.IsEnabled = _mainViewModel.Itineraries != null;
            ZoomBar.Visibility = _mainViewModel.Settings.ShowZoomBar ? Visibility.Visible : Visibility.Collapsed;
            Map.AnimationLevel = _mainViewModel.Settings.UseMapAnimation ? AnimationLevel.Full : AnimationLevel.UserInput;
        }

        private void RefreshTileSource()
        {
            // Clearing first leaves exactly one tile source on the layer.
            TileLayer.TileSources.Clear();
            TileLayer.TileSources.Add(_mainViewModel.Settings.MapTileSource);
        }

        private void AppBarMenuItemItineraryClick(object sender, EventArgs e)
        {
            GoToState(STATE_Itinerary);
        }

        /// <summary>
        /// Directions can be requested only when both the From and To boxes hold text.
        /// </summary>
        private void DirectionTextBoxTextChanged(object sender, RoutedEventArgs e)
        {
            ShowDirectionsButton.IsEnabled = !string.IsNullOrEmpty(FromTextBox.Text) && !string.IsNullOrEmpty(ToTextBox.Text);
        }

        /// <summary>
        /// Saves a new pin at the catalog pushpin's position. The icon comes from the tapped
        /// catalog entry, a string pair whose Value is the icon. The address, if the network is up,
        /// arrives later from a reverse-geocode callback. The page then returns to Default.
        /// </summary>
        private void CatelogPushpinHyperlinkButtonClick(object sender, RoutedEventArgs e)
        {
            var userPin = new UserPin
                              {
                                  Location = CatalogPushpin.Location,
                                  Icon = ((KeyValuePair<string, string>)((FrameworkElement)sender).DataContext).Value,
                                  Image = GoogleMapsServices.GetStaticMap(CatalogPushpin.Location, 15, new Models.GoogleMaps.Size
                                                                                                            {
                                                                                                                Width = 125,
                                                                                                                Height = 125
                                                                                                            })
                              };
            
            if (Globals.IsNetworkAvailable)
            {
                GoogleMapsServices.GetPlaceDetails(userPin.Location, places =>
                {
                    if (places == null || places.Count() == 0)
                    {
                        return;
                    }
                    userPin.Address = places.First().FormattedAddress;
                });
            }

            _mainViewModel.UserPinLog.Add(userPin);
            GoToDefaultState();
        }


		/// <summary>
		/// Disables the current-location button while following is on. If following is turned off
		/// during a wait for a fix, the wait ends: the progress bar stops and
		/// OnCurrentLocationReached is unsubscribed.
		/// </summary>
		public void OnIsFollowingCurrentLocationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName != MainViewModel.IsFollowingCurrentLocationPropertyName)
			{
				return;
			}

			AppBarIconButtonCurrentLocation.IsEnabled = !_mainViewModel.IsFollowingCurrentLocation;

			if (_mainViewModel.IsFollowingCurrentLocation || !_waitingForLocation)
			{
				return;
			}

			_waitingForLocation = ProgressBar.IsIndeterminate = false;
			_mainViewModel.PropertyChanged -= OnCurrentLocationReached;
		}

		/// <summary>
		/// Matches any tag, and is applied after div tags have already become line breaks.
		/// </summary>
		private static readonly Regex _xmlTagRegex = new Regex("<[^>]+>");
        /// <summary>
        /// Matches opening div tags, including ones with attributes.
        /// </summary>
        private static readonly Regex _divTagRegex = new Regex("<div[^>]*>");
 

        private void OnSearch(object sender, EventArgs e)
        {
			// Search is started from the search box's event.
			BeginSearch();
        }

        #endregion
    }
}
