/*
 * Holds the app's user settings as bindable properties. Each setter ignores an unchanged value,
 * stores the new one and raises a change notice under the property's name. Static tables list the
 * choices for distance units, pushpin icons, pushpin colours and map sources, each with a default
 * taken from its first entry, and these are marked DoNotSerialize. Two settings do more than
 * notify: PreventScreenLock switches the phone's idle detection, and changing MapSource or MapView
 * rebuilds MapTileSource from the current pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DropNet.Models;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Info;
using Serialization;
using BingleMaps.Models;

namespace BingleMaps.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        #region Constructor
        public SettingsViewModel()
        {
        }
        #endregion

        #region Property Names
        [DoNotSerialize]
        private const string PreventScreenLockPropertyName = "PreventScreenLock";
        #endregion

        #region Fields
        private bool _preventScreenLock;
        #endregion

        #region Public Properties
        public bool PreventScreenLock
        {
            get
            {
                return _preventScreenLock;
            }
            set
            {
                if (value == _preventScreenLock)
                    return;

                _preventScreenLock = value;

                RaisePropertyChanged(PreventScreenLockPropertyName);
                // Applied to the running application service as soon as the value changes.
                // Disabling idle detection keeps the screen from locking while this is on, and
                // turning it off enables idle detection again.
                Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode =
                    value ?
                    Microsoft.Phone.Shell.IdleDetectionMode.Disabled :
                    Microsoft.Phone.Shell.IdleDetectionMode.Enabled;

            }
        }
        #endregion

        #region Distance Unit
        /// <summary>
        /// Auto means follow the device region's measurement system, both for the label shown and
        /// for the units sent with directions requests.
        /// </summary>
        public enum UnitKey
        {
            Auto,
            Metric,
            Imperial
        }

        [DoNotSerialize]
        private const string UnitStringMetric = "km";
        [DoNotSerialize]
        private const string UnitStringImperial = "mi";

        /// <summary>
        /// The Auto label is fixed from the region during type initialisation: km in metric regions
        /// and mi otherwise.
        /// </summary>
        [DoNotSerialize]
        private static readonly Dictionary<UnitKey, string> _availableDistanceUnits =
            new Dictionary<UnitKey, string>
            {
                { UnitKey.Auto, RegionInfo.CurrentRegion.IsMetric ? UnitStringMetric : UnitStringImperial },
                { UnitKey.Metric, UnitStringMetric },
                { UnitKey.Imperial, UnitStringImperial }
            };
        [DoNotSerialize]
        public static Dictionary<UnitKey, string> AvailableDistanceUnits
        {
            get { return _availableDistanceUnits; }
        }
        /// <summary>
        /// Taken from the first enumerated entry of the unit table. DistanceUnitConverter falls
        /// back to it for a null or unmatched key.
        /// </summary>
        [DoNotSerialize]
        public static readonly KeyValuePair<UnitKey, string> DefaultDistanceUnit =
            AvailableDistanceUnits.First();

        [DoNotSerialize]
        private const string DistanceUnitPropertyName = "DistanceUnit";

        /// <summary>
        /// Starts as Auto, the enum's zero value, until a value is assigned.
        /// </summary>
        private UnitKey _distanceUnit;
        public UnitKey DistanceUnit
        {
            get { return _distanceUnit; }
            set
            {
                if (value == _distanceUnit) return;
                _distanceUnit = value;
                RaisePropertyChanged(DistanceUnitPropertyName);
            }
        }
        #endregion

        #region Pushpin Icons
        /// <summary>
        /// Maps an icon category name to the path of its image resource.
        /// </summary>
        [DoNotSerialize]
        private static readonly Dictionary<string, string> _availablePushpinIcons =
            new Dictionary<string, string>
            {
                { "general", "/Resources/Icons/Pushpins/PushpinLocation.png"},
                { "recreation", "/Resources/Icons/Pushpins/PushpinBicycle.png"},
                { "vehicle", "/Resources/Icons/Pushpins/PushpinCar.png"},
                { "drink", "/Resources/Icons/Pushpins/PushpinDrink.png"},
                { "fuel", "/Resources/Icons/Pushpins/PushpinFuel.png"},
                { "property", "/Resources/Icons/Pushpins/PushpinHouse.png"},
                { "restaurant", "/Resources/Icons/Pushpins/PushpinRestaurant.png"},
                { "shop", "/Resources/Icons/Pushpins/PushpinShop.png"},
            };
        [DoNotSerialize]
        public static Dictionary<string, string> AvailablePushpinIcons
        {
            get { return _availablePushpinIcons; }
        }

        /// <summary>
        /// The first enumerated icon entry, offered as the icon choice when none is picked.
        /// </summary>
        [DoNotSerialize]
        public static readonly KeyValuePair<string, string> DefaultPushpinIcon =
            AvailablePushpinIcons.First();
        #endregion

        #region Pushpin Colors
        /// <summary>
        /// Maps a colour name to its hex RGB string.
        /// </summary>
        [DoNotSerialize]
        private static readonly Dictionary<string, string> _availablePushpinColors =
            new Dictionary<string, string>
            {
                { "blue", "#1BA1E2"},
                { "magenta", "#FF0097"},
                { "purple", "#A200FF"},
                { "teal", "#00ABA9"},
                { "lime", "#8CBF26"},
                { "brown", "#A05000"},
                { "pink", "#E671B8"},
                { "orange", "#F09609"},
                { "red", "#E51400"},
                { "green", "#339933"},
            };
        [DoNotSerialize]
        public static Dictionary<string, string> AvailablePushpinColors
        {
            get { return _availablePushpinColors; }
        }

        /// <summary>
        /// The first enumerated colour entry, offered as the colour choice when none is picked.
        /// </summary>
        [DoNotSerialize]
        public static readonly KeyValuePair<string, string> DefaultPushpinColor =
            AvailablePushpinColors.First();
        #endregion

        #region Map Type
        /// <summary>
        /// MapSource is compared against this exact string. Any other string, not only the Bing
        /// one, selects Bing tiles.
        /// </summary>
        [DoNotSerialize]
        private const string MapSourceGoogle = "Google Maps";
        [DoNotSerialize]
        private const string MapSourceBing = "Bing Maps";

        [DoNotSerialize]
        private static readonly string[] _availableMapSources = new string[] {
            MapSourceGoogle,
            MapSourceBing
        };
        [DoNotSerialize]
        public static string[] AvailableMapSources
        {
            get { return _availableMapSources; }
        }

        [DoNotSerialize]
        public static readonly string DefaultMapSource =
            AvailableMapSources.First();

        /// <summary>
        /// A public field rather than a property, so setting it raises no change notice.
        /// </summary>
        public bool IsFirstTime = true;

        /// <summary>
        /// Starts at the first listed source, Google Maps.
        /// </summary>
        private string _mapSource = DefaultMapSource;

        private MapView _mapView;
        public MapView MapView
        {
            get { return _mapView; }
            set
            {
                if (value == _mapView) return;
                _mapView = value;
                RaisePropertyChanged("MapView");
                // The change notice is raised first, and then the tile source is rebuilt from the
                // new view and the current source.
                UpdateMapTileSource();
            }
        }

        public string MapSource
        {
            get { return _mapSource; }
            set
            {
                if (value == _mapSource) return;
                _mapSource = value;
                RaisePropertyChanged("MapSource");
                // Same order as MapView: notify, then rebuild the tiles for the new source and the
                // current view.
                UpdateMapTileSource();
            }
        }

        /// <summary>
        /// Any source other than Google Maps is treated as Bing. Any view other than Street gets the
        /// imagery variant: Hybrid for Google, Aerial for Bing.
        /// </summary>
        private void UpdateMapTileSource()
        {
            MapTileSource = MapSource == MapSourceGoogle ? (
                MapView == MapView.Street ? (TileSource)new GoogleMapSource { MapType = GoogleMapsType.Street } :
                    new GoogleMapSource { MapType = GoogleMapsType.Hybrid }) :
                MapView == MapView.Street ? (TileSource)new BingMapsRoad() :
                    new BingMapsAerial();
        }

        /// <summary>
        /// Starts as Google Street, matching the default source with the Street view. It is only
        /// recomputed when MapSource or MapView changes.
        /// </summary>
        [DoNotSerialize]
        private TileSource _mapTileSource = new GoogleMapSource
        {
            MapType = GoogleMapsType.Street
        };
        /// <summary>
        /// The setter compares by reference, and each rebuild creates a new tile object, so every
        /// MapSource or MapView change also announces MapTileSource.
        /// </summary>
        [DoNotSerialize]
        public TileSource MapTileSource
        {
            get { return _mapTileSource; }
            set
            {
                if (value == _mapTileSource) return;
                _mapTileSource = value;
                RaisePropertyChanged("MapTileSource");
            }
        }
        #endregion

        #region DropNet
        private UserLogin _dropNetUserLogin;
        public UserLogin DropNetUserLogin
        {
            get { return _dropNetUserLogin; }
            set
            {
                if (value == _dropNetUserLogin) return;
                _dropNetUserLogin = value;
                RaisePropertyChanged("DropNetUserLogin");
            }
        }
        #endregion

        #region UserLoginName
        private string _userLoginName;
        public string UserLoginName
        {
            get { return _userLoginName; }
            set
            {
                if (value == _userLoginName) return;
                _userLoginName = value;
                RaisePropertyChanged("UserLoginName");
            }
        }
        #endregion

        #region ShowZoomBar
        /// <summary>
        /// Starts true, so the zoom bar is shown until the setting is turned off.
        /// </summary>
        private bool _showZoomBar = true;
        public bool ShowZoomBar
        {
            get { return _showZoomBar; }
            set
            {
                if (value == _showZoomBar) return;
                _showZoomBar = value;
                RaisePropertyChanged("ShowZoomBar");
            }
        }
        #endregion

        #region Sync
        /// <summary>
        /// Starts false, like the other plain flags below without an initialiser.
        /// </summary>
        private bool _sync;
        public bool Sync
        {
            get { return _sync; }
            set
            {
                if (value == _sync) return;
                _sync = value;
                RaisePropertyChanged("Sync");
            }
        }
        #endregion

        #region Map Animation
        private bool _useMapAnimation;
        public bool UseMapAnimation
        {
            get { return _useMapAnimation; }
            set
            {
                if (value == _useMapAnimation) return;
                _useMapAnimation = value;
                RaisePropertyChanged("UseMapAnimation");
            }
        }
        #endregion

        #region Location Service
        private bool _enableLocationService;
        public bool EnableLocationService
        {
            get { return _enableLocationService; }
            set
            {
                if (value == _enableLocationService) return;
                _enableLocationService = value;
                RaisePropertyChanged("EnableLocationService");
            }
        }
        #endregion

        #region Navigation
        /// <summary>
        /// Starts true, so the map view is shown until the setting is turned off.
        /// </summary>
        private bool _showMapView = true;
        public bool ShowMapView
        {
            get { return _showMapView; }
            set
            {
                if (value == _showMapView) return;
                _showMapView = value;
                RaisePropertyChanged("ShowMapView");
            }
        }
        private bool _isWalking;
        private const string IsWalkingPropertyName = "IsWalking";
        /// <summary>
        /// Raises its notice through the name constant above, as PreventScreenLock and DistanceUnit
        /// do.
        /// </summary>
        public bool IsWalking
        {
            get { return _isWalking; }
            set
            {
                if (value == _isWalking) return;
                _isWalking = value;
                RaisePropertyChanged(IsWalkingPropertyName);
            }
        }
        #endregion
    }
}
