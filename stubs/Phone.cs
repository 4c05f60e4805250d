// Stand-ins for the phone's own classes that the app's core calls: System.Windows.Application (its
// Resources hold the string resources of the app's App.xaml, read from beside the program as the
// phone loads it), RoutedEventArgs, System.Net.HttpUtility, PhoneApplicationService,
// PhoneApplicationFrame, the toolkit's PopulatingEventArgs, the map control's TileSource and
// LocationRect, and the Microsoft.Phone.Info namespace that SettingsViewModel imports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string SystemNamespace = "clr-namespace:System;assembly=mscorlib";
        static Application _current;

        public static Application Current
        {
            get { return _current ?? (_current = new Application()); }
        }

        public Application()
        {
            Resources = new Dictionary<object, object>();
            var appXaml = Path.Combine(AppContext.BaseDirectory, "App.xaml");
            foreach (var resource in XDocument.Load(appXaml).Descendants(XName.Get("String", SystemNamespace)))
                Resources[(string)resource.Attribute(XName.Get("Key", XamlNamespace))] = resource.Value;
        }

        public Dictionary<object, object> Resources { get; private set; }

        public object RootVisual { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class PhoneApplicationService
    {
        static readonly PhoneApplicationService _current = new PhoneApplicationService();

        public static PhoneApplicationService Current
        {
            get { return _current; }
        }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The page host: Navigate opens the page at the given address, which becomes CurrentSource.
    /// </summary>
    public class PhoneApplicationFrame
    {
        public Uri CurrentSource { get; private set; }

        public bool Navigate(Uri source)
        {
            CurrentSource = source;
            return true;
        }
    }

    public class PopulatingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}

namespace Microsoft.Phone.Controls.Maps
{
    public class TileSource
    {
        public string UriFormat { get; set; }

        public virtual Uri GetUri(int x, int y, int zoomLevel)
        {
            return null;
        }
    }

    public class LocationRect
    {
        public LocationRect(double north, double west, double south, double east)
        {
            North = north;
            West = west;
            South = south;
            East = east;
        }

        public double North { get; private set; }
        public double West { get; private set; }
        public double South { get; private set; }
        public double East { get; private set; }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// Nothing in this namespace is called; the class only lets SettingsViewModel's using resolve.
    /// </summary>
    public static class DeviceStatus
    {
    }
}
