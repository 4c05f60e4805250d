// Stand-in for the phone's location service (System.Device.Location): GeoCoordinate and
// GeoCoordinateWatcher. Positions come from GeoCoordinateWatcher.EmulatePosition, which stands in
// for the emulator's location tool and reaches started watchers only.
using System;
using System.Collections.Generic;

namespace System.Device.Location
{
    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);

        public GeoCoordinate()
            : this(double.NaN, double.NaN)
        {
        }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// There is no range check here. In .NET, a latitude outside -90 to 90 throws
        /// ArgumentOutOfRangeException, while this stub keeps any value.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool IsUnknown
        {
            get { return Equals(Unknown); }
        }

        /// <summary>
        /// Great-circle distance in metres.
        /// </summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            // An unknown (NaN) coordinate gives NaN here, whereas .NET throws ArgumentException
            // when either point is unknown.
            const double earthRadius = 6371009d;
            double lat1 = Latitude * Math.PI / 180, lat2 = other.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLng = (other.Longitude - Longitude) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 2 * earthRadius * Math.Asin(Math.Min(1d, Math.Sqrt(a)));
        }

        public bool Equals(GeoCoordinate other)
        {
            return !ReferenceEquals(other, null) && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GeoCoordinate);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        public static bool operator ==(GeoCoordinate left, GeoCoordinate right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GeoCoordinate left, GeoCoordinate right)
        {
            return !(left == right);
        }

    }

    public enum GeoPositionAccuracy
    {
        Default,
        High
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        static readonly List<GeoCoordinateWatcher> Started = new List<GeoCoordinateWatcher>();

        GeoPosition<GeoCoordinate> _position = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);

        /// <summary>
        /// desiredAccuracy is dropped, unlike .NET, which keeps it as the DesiredAccuracy property.
        /// </summary>
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
        }

        /// <summary>
        /// A new position closer than this many metres to the last reported one is not reported.
        /// </summary>
        public double MovementThreshold { get; set; }

        public GeoPosition<GeoCoordinate> Position
        {
            get { return _position; }
        }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public void Start()
        {
            lock (Started)
                if (!Started.Contains(this))
                    Started.Add(this);
        }

        public void Stop()
        {
            lock (Started)
                Started.Remove(this);
        }

        /// <summary>
        /// The emulator's location tool: sends a position to every started watcher.
        /// </summary>
        public static void EmulatePosition(GeoCoordinate location)
        {
            GeoCoordinateWatcher[] watchers;
            lock (Started)
                watchers = Started.ToArray();
            foreach (var watcher in watchers)
                watcher.Report(location);
        }

        void Report(GeoCoordinate location)
        {
            if (!_position.Location.IsUnknown && _position.Location.GetDistanceTo(location) < MovementThreshold)
                return;

            _position = new GeoPosition<GeoCoordinate>(location);
            var handler = PositionChanged;
            if (handler != null)
                handler(this, new GeoPositionChangedEventArgs<GeoCoordinate>(_position));
        }
    }
}
