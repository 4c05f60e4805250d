namespace BingleMaps.ViewModels
{
    /// <summary>
    /// Holds the one MainViewModel of the app. App.xaml declares it as the "Locator" resource, so
    /// the pages bind to {Binding Main} and {Binding Settings} with it as their source.
    /// </summary>
    public class ViewModelLocator
    {
        private static readonly MainViewModel _main = new MainViewModel();

        public static MainViewModel MainStatic
        {
            get { return _main; }
        }

        public MainViewModel Main
        {
            get { return MainStatic; }
        }

        /// <summary>
        /// Null until MainStatic has woken, which loads the settings.
        /// </summary>
        public SettingsViewModel Settings
        {
            get { return MainStatic.Settings; }
        }
    }
}
