using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using BingleMaps.ViewModels;

namespace BingleMaps
{
    public partial class App : Application
    {
        /// <summary>
        /// The root frame of the app; the first page is the one WMAppManifest.xml names.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        private bool _phoneApplicationInitialized;

        public App()
        {
            InitializeComponent();
            InitializePhoneApplication();
        }

        // The saved state is woken on launch and on activation; Wake keeps any state still in
        // memory, so an activation without tombstoning changes nothing.
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            ViewModelLocator.MainStatic.Wake();
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            ViewModelLocator.MainStatic.Wake();
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            ViewModelLocator.MainStatic.Sleep();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            ViewModelLocator.MainStatic.Sleep();
        }

        private void InitializePhoneApplication()
        {
            if (_phoneApplicationInitialized)
                return;

            // The frame is shown only once the first page has been navigated to.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            _phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
