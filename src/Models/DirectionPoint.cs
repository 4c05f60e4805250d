/*
 * A search query for one route endpoint that also holds its resolved Location. Replacing a
 * non-null input clears that Location.
 */
using System;
using Serialization;

namespace BingleMaps.Models
{
    public class DirectionPoint : SearchQuery
    {
        #region Constants
        private const string LocationPropertyName = "Location";
        [DoNotSerialize]
        public const string CurrentLocationString = "Current Location";
        #endregion

        #region  Private

        private Location _location;
        #endregion

        #region  Properties
        /// <summary>
        /// Hides the base Input rather than overriding it, so only writes made through a
        /// DirectionPoint reference clear Location.
        /// </summary>
        public new string Input
        {
            get { return base.Input; }
            set
            {
                if (base.Input != null)
                    Location = null;
                base.Input = value;
            }
        }

        public Location Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value, LocationPropertyName); }
        }

        [DoNotSerialize]
        public bool IsCurrentLocation
        {
            // Matches CurrentLocationString ignoring case under the current culture. Null or empty
            // input is never the current location.
            get { return !string.IsNullOrEmpty(Input) && Input.Equals(CurrentLocationString, StringComparison.CurrentCultureIgnoreCase); }
        }
        #endregion
    }
}
