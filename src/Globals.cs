using System;
using System.Net.NetworkInformation;
using BingleMaps.ViewModels;

namespace BingleMaps
{
    /// <summary>
    /// App-wide values.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The assembly's version, stamped on saved state by MainViewModel.Sleep.
        /// </summary>
        public static Version CurrentVersion
        {
            get { return ViewModelLocator.MainStatic.CurrentVersion; }
        }

        /// <summary>
        /// Saved state stamped with an older version than this is cleared on Wake.
        /// </summary>
        public static readonly Version BackwardCompatibleVersion = new Version(1, 0);

        public const double DefaultZoomLevel = 15d;

        /// <summary>
        /// How far a held pin floats above the finger, in pixels; negative is upwards.
        /// </summary>
        public const double PinDragFloatOffsetY = -20d;

        public static bool IsNetworkAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
