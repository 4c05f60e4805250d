/*
 * Holds the main map screen's state: map center and zoom, the device location, saved and temporary
 * pins, the pin being edited, directions, the route and the search text. Property setters raise
 * change notifications and are linked: moving the map away from the current location turns off
 * following, and a new location recenters the map while following. Wake restores from local
 * settings each value that is still unset, and Sleep stops location tracking and saves them. The
 * constructor fills in sample data only in design mode, so at runtime Wake must run before the
 * state is used.
 */
using System;
using System.Device.Location;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using BingleMaps.Models;
using BingleMaps.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Location=BingleMaps.Models.Location;
using System.Linq;
using BingleMaps.Extensions;

namespace BingleMaps.ViewModels
{
	public class MainViewModel : ViewModelBase
	{
		#region Constants
		public const string IsFollowingCurrentLocationPropertyName = "IsFollowingCurrentLocation";
		const string ItinerariesPropertyName = "Itineraries";
		const string SearchQueryPropertyName = "SearchQuery";
		const string ZoomLevelPropertyName = "ZoomLevel";
		const string MapCenterPropertyName = "MapCenter";
		public const string CurrentLocationPropertyName = "CurrentLocation";
		const string UserPinLogPropertyName = "UserPinLog";
		const string TemporaryPinsPropertyName = "TemporaryPins";
		const string HeldUserPinPropertyName = "HeldUserPin";
		const string EditingUserPinPropertyName = "EditingUserPin";
		const string RouteLocationsPropertyName = "RouteLocations"; 
		const string DirectionsCriteriaPropertyName = "DirectionsCriteria";
		#endregion

		#region Members
		GeoCoordinateWatcher _geoWatcher;
		Version _currentVersion;
		bool _isFollowingCurrentLocation;
		IEnumerable<ItineraryItem> _itineraries;
		SearchQuery _searchQuery;
		double _zoomLevel;
		GeoCoordinate _mapCenter;
		GeoCoordinate _currentLocation;
		UserPinLog _userPinLog;
		ObservableCollection<UserPin> _temporaryPins;
		UserPin _heldUserPin;
		UserPin _editingUserPin;
		IEnumerable<Location> _routeLocations;
		DirectionsCriteria _directionsCriteria;
		#endregion

		#region Properties
		/// <summary>
		/// Created on first use with high accuracy and a 10 metre movement threshold, so smaller
		/// moves raise no PositionChanged.
		/// </summary>
		GeoCoordinateWatcher GeoWatcher
		{
			get
			{
				return _geoWatcher ?? (_geoWatcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High) { MovementThreshold = 10d});
			}
		}
		
		public Version CurrentVersion
		{
			get
			{
				string fullname = Assembly.GetExecutingAssembly().FullName;
				string version = fullname.Split('=')[1];
				string actualVersion = version.Split(',')[0];
				return _currentVersion = _currentVersion ?? new Version(actualVersion);
			}
		}

		public SettingsViewModel Settings
		{
			get;
			set;
		}

		public bool IsFollowingCurrentLocation
		{
			get
			{
				return _isFollowingCurrentLocation;
			}

			set
			{
				if (value == _isFollowingCurrentLocation)
				{
					return;
				}

				_isFollowingCurrentLocation = value;
				RaisePropertyChanged(IsFollowingCurrentLocationPropertyName);
			}
		}

		public IEnumerable<ItineraryItem> Itineraries
		{
			get
			{
				return _itineraries;
			}

			set
			{
				this.SetProperty(ref _itineraries, value, ItinerariesPropertyName);
			}
		}

		public SearchQuery SearchQuery
		{
			get
			{
				return _searchQuery;
			}

			set
			{
				this.SetProperty(ref _searchQuery, value, SearchQueryPropertyName);
			}
		}

		public double ZoomLevel
		{
			get
			{
				return _zoomLevel;
			}

			set
			{
				this.SetProperty(ref _zoomLevel, value, ZoomLevelPropertyName);
			}
		}

		public GeoCoordinate MapCenter
		{
			get
			{
				return _mapCenter;
			}

			// Any center other than the current location counts as the user panning away and stops
			// following. The check is skipped while Settings is null, so centers restored in Wake
			// before Settings loads leave following as it was.
			set
			{
				this.SetProperty(ref _mapCenter, value, MapCenterPropertyName);
				if (value == CurrentLocation || Settings == null || !Settings.EnableLocationService)
				{
					return;
				}
				IsFollowingCurrentLocation = false;
			}
		}

		public GeoCoordinate CurrentLocation
		{
			get
			{
				return _currentLocation;
			}

			set
			{
				// The comparer treats two nulls or equal latitude and longitude as no change, so
				// repeated fixes at the same spot raise no notification and do not recenter the
				// map.
				this.SetProperty(ref _currentLocation, value, CurrentLocationPropertyName, (l1, l2) => l1 == l2 || (l1 != null && l2 != null && l1.Latitude == l2.Latitude && l1.Longitude == l2.Longitude));
				if (IsFollowingCurrentLocation)
				{
					// The new center equals CurrentLocation, so the MapCenter setter leaves
					// following turned on.
					MapCenter = CurrentLocation;
				}
			}
		}

		public UserPinLog UserPinLog
		{
			get
			{
				return _userPinLog;
			}

			set
			{
				this.SetProperty(ref _userPinLog, value, UserPinLogPropertyName);
			}
		}

		public ObservableCollection<UserPin> TemporaryPins
		{
			get
			{
				return _temporaryPins;
			}

			set
			{
				this.SetProperty(ref _temporaryPins, value, TemporaryPinsPropertyName);
			}
		}

		public UserPin HeldUserPin
		{
			get
			{
				return _heldUserPin;
			}

			set
			{
				// Uses UserPinExtensions.Equals to decide whether the held pin changed, so a pin
				// that counts as equal raises no notification.
				this.SetProperty(ref _heldUserPin, value, HeldUserPinPropertyName, UserPinExtensions.Equals);
			}
		}

		public UserPin EditingUserPin
		{
			get
			{
				return _editingUserPin;
			}

			set
			{
				// Keeps IsEditing on at most one pin: the old pin is cleared before the new one is
				// marked.
				if(UserPinExtensions.Equals(_editingUserPin, value))
					return;

				// dismiss the former
				if(_editingUserPin != null)
					_editingUserPin.IsEditing = false;

				_editingUserPin = value;
				if(value != null)
				{
					value.IsEditing = true;
					// Centering on the edited pin goes through the MapCenter setter, so it also
					// stops following the current location when location service is on.
					MapCenter = value.Location;
				}

				RaisePropertyChanged(EditingUserPinPropertyName);
			}
		}

		public IEnumerable<Location> RouteLocations
		{
			get
			{
				return _routeLocations;
			}

			set
			{
				this.SetProperty(ref _routeLocations, value, RouteLocationsPropertyName);
			}
		}

		public DirectionsCriteria DirectionsCriteria
		{
			get
			{
				return _directionsCriteria;
			}

			set
			{
				this.SetProperty(ref _directionsCriteria, value, DirectionsCriteriaPropertyName);
			}
		}
		#endregion

		public ICommand SwitchFromToLocationsCommand { get; set; }

		#region Lifecycle
		public MainViewModel()
		{
			// Swaps the From and To points in place on the existing criteria object. It needs
			// DirectionsCriteria to be set, which Wake always does.
			SwitchFromToLocationsCommand = new RelayCommand(() =>
			{
				DirectionPoint temp = DirectionsCriteria.From;
				DirectionsCriteria.From = DirectionsCriteria.To;
				DirectionsCriteria.To = temp;
			});
			GeoWatcher.PositionChanged += (s, e) =>
			{
				// Reads the watcher's own Position rather than the event args, and the
				// CurrentLocation setter drops fixes that did not move.
				CurrentLocation = GeoWatcher.Position.Location;
			};
			// At runtime all state comes from Wake. The code below only gives the designer sample
			// pins, an itinerary and a map view.
			if(!IsInDesignMode)
				return;
			#region Single Fake UserPin
			UserPinLog = new UserPinLog();
			UserPinLog.Pins.Add(new UserPin
				{
			    	Address = "South Dowling St, NSW 2017",
			    	Color = SettingsViewModel.DefaultPushpinColor.Value,
			    	Icon = SettingsViewModel.DefaultPushpinIcon.Value,
			    	Key = new Guid("4596fb13-aeda-4608-97f0-c1d688ce2eea"),
			    	Location = new Location { Latitude = -33.91, Longitude = 151.21 },
			    	Title = "this is a very long name, to test a good max height of the name box of user pin page",
					});
			#endregion

			#region Multiple Fake UserPins
			var temps = new ObservableCollection<UserPin>();
			temps.Add(new UserPin
			           	{
			                Address = "South Dowling St, NSW 2017",
							Color = SettingsViewModel.DefaultPushpinColor.Value,
							Icon = SettingsViewModel.DefaultPushpinIcon.Value,
							Key = new Guid("4596fb13-aeda-4608-97f0-c1d688ce2eeb"),
							Location = new Location { Latitude = -35, Longitude = 151.21 },
							Title = "this is a very long name, just to mess around",
			                IsTemporary = true,
			           	});
			TemporaryPins = temps;

			Itineraries = new Collection<ItineraryItem>
				{
					new ItineraryItem
						{
							Distance = 0.1,
							Instruction = "DepartSouth Dowling St toward O'Dea Ave",
							Location = new Location { Latitude = -33.91, Longitude = 151.21 },
						},
				};

			MapCenter = new GeoCoordinate {Latitude = -33.91, Longitude = 151.21};
			ZoomLevel = 8;

			// Passes through the EditingUserPin setter, which marks the sample pin as editing and
			// centers the map on it.
			EditingUserPin = UserPinLog.Pins.First();
			#endregion
		}

		public void Sleep()
		{
			// Stopping first means no PositionChanged can change CurrentLocation while state is
			// saved. Wake starts the watcher again.
			GeoWatcher.Stop();
			LocalServices.SaveLocalSetting(TemporaryPinsPropertyName, TemporaryPins);
			LocalServices.SaveLocalSetting(UserPinLogPropertyName, UserPinLog);
			// Only the pin's key is saved. Wake finds the pin again by this key among the restored
			// pins.
			LocalServices.SaveLocalSetting("EditingUserPinKey", EditingUserPin == null ? Guid.Empty : EditingUserPin.Key);
			LocalServices.SaveLocalSetting(ZoomLevelPropertyName, ZoomLevel);
			LocalServices.SaveLocalSetting(MapCenterPropertyName, MapCenter);
			LocalServices.SaveLocalSetting(DirectionsCriteriaPropertyName, DirectionsCriteria);
			LocalServices.SaveLocalSetting(RouteLocationsPropertyName, _routeLocations);
			LocalServices.SaveLocalSetting(ItinerariesPropertyName, Itineraries);
			// Only the query text is kept, and SearchQuery must be set here, as Wake ensures. Wake
			// builds a new SearchQuery from this text.
			LocalServices.SaveLocalSetting(SearchQueryPropertyName, SearchQuery.Input);
			// Wake compares this saved version with the backward compatible version to decide
			// whether older saved data can still be loaded.
			LocalServices.SaveLocalSetting("Version", Globals.CurrentVersion.ToString());
			LocalServices.SaveLocalSetting("Settings", Settings);
		}

		public void Wake(Action<Version> oldVersionAction = null)
		{
			Version version = null;
			object data = LocalServices.LoadLocalSetting("Version");
			if(data is string)
			{
				version = new Version((string) data);
			}
			// Saved data with no version, or with one older than the backward compatible version,
			// is deleted. The callback then gets that old version, which is null when none was
			// saved.
			if(LocalServices.HasLocalData)
			{
				if(version == null || version < Globals.BackwardCompatibleVersion)
				{
					LocalServices.ClearLocalSettings();
					if(oldVersionAction != null)
					{
						oldVersionAction(version);
					}
				}
			}

			// Each value below is loaded only while still unset, so state already in memory (or
			// design-time data) is kept and only missing pieces come from storage.
			if(ZoomLevel == 0)
			{
				data = LocalServices.LoadLocalSetting(ZoomLevelPropertyName);
				// A stored zoom of zero, a missing value or a value of another type all fall back
				// to the default, since zero also means unset here.
				if(data is double && (double) data != 0d)
					ZoomLevel = (double) data;
				else
					ZoomLevel = Globals.DefaultZoomLevel;
			}

			if(MapCenter == null)
			{
				// The saved center may be absent, so MapCenter can stay null after Wake.
				MapCenter = LocalServices.LoadLocalSetting(MapCenterPropertyName) as GeoCoordinate;
			}

			if(UserPinLog == null)
			{
				data = LocalServices.LoadLocalSetting(UserPinLogPropertyName);
				if(data is UserPinLog)
					UserPinLog = (UserPinLog) data;
				else
					UserPinLog = new UserPinLog();
			}

			if(TemporaryPins == null)
			{
				data = LocalServices.LoadLocalSetting(TemporaryPinsPropertyName);
				if(data is ObservableCollection<UserPin>)
					TemporaryPins = (ObservableCollection<UserPin>) data;
				else
					TemporaryPins = new ObservableCollection<UserPin>();
			}

			// Must run after UserPinLog and TemporaryPins are restored, because the saved key is
			// looked up in both lists. If no pin has that key, nothing is being edited.
			if(EditingUserPin == null)
			{
				data = LocalServices.LoadLocalSetting("EditingUserPinKey");
				if(data is Guid)
				{
					Guid key = (Guid) data;
					EditingUserPin = UserPinLog.Pins.Union(TemporaryPins).FirstOrDefault(p => p.Key == key);
				}
			}

			if(DirectionsCriteria == null)
			{
				data = LocalServices.LoadLocalSetting(DirectionsCriteriaPropertyName);
				if(data is DirectionsCriteria)
					DirectionsCriteria = (DirectionsCriteria) data;
				else
					DirectionsCriteria = new DirectionsCriteria();
			}

			if(RouteLocations == null)
			{
				data = LocalServices.LoadLocalSetting(RouteLocationsPropertyName);
				// Route and itinerary have no default, so they stay null when nothing of the right
				// type was saved.
				if(data is IEnumerable<Location>)
					RouteLocations = (IEnumerable<Location>) data;
			}

			if(Itineraries == null)
			{
				data = LocalServices.LoadLocalSetting(ItinerariesPropertyName);
				if(data is IEnumerable<ItineraryItem>)
					Itineraries = (IEnumerable<ItineraryItem>) data;
			}

			if(SearchQuery == null)
			{
				// A SearchQuery always exists after Wake, with null Input when no text was saved,
				// which is what Sleep needs.
				SearchQuery = new SearchQuery
				              	{
				              		Input = LocalServices.LoadLocalSetting(SearchQueryPropertyName) as string
				              	};
			}

			// The handler is attached only inside this block, so it is subscribed at most once per
			// instance while Settings stays set; the watcher that Sleep stopped starts on every Wake.
			if(Settings == null)
			{
				data = LocalServices.LoadLocalSetting("Settings");
				if(data is SettingsViewModel)
				{
					Settings = (SettingsViewModel) data;
				}
				else
				{
					Settings = new SettingsViewModel();
				}
				Settings.PropertyChanged += (s, e) =>
				                            	{
				                            		// Only changes to EnableLocationService matter.
				                            		// Turning it off stops the watcher and clears
				                            		// CurrentLocation, so no stale position stays shown.
				                            		if(e.PropertyName != "EnableLocationService")
				                            			return;
				                            		if(Settings.EnableLocationService)
				                            		{
				                            			GeoWatcher.Start();
				                            		}
				                            		else
				                            		{
				                            			GeoWatcher.Stop();
				                            			CurrentLocation = null;
				                            		}
				                            	};
			}
			// Restarts tracking on each Wake when the setting is on, since Sleep stopped the
			// watcher.
			if(Settings.EnableLocationService)
			{
				GeoWatcher.Start();
			}
		}
		#endregion
	}
}
