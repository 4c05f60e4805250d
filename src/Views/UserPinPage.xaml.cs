/*
 * Shows one UserPin, read from the DataContext right after InitializeComponent, and fetches a
 * static map thumbnail if the pin has none. It shares the pin's title and Display text by SMS or
 * email from a panel that replaces the application bar while it is open.
 */
using System;
using System.ComponentModel;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using BingleMaps.Models;
using BingleMaps.Services;
using Microsoft.Phone.Tasks;

namespace BingleMaps.Views
{
    public partial class UserPinPage : PhoneApplicationPage
    {
        private readonly UserPin _userPin;

        public UserPinPage()
        {
            InitializeComponent();
            // The DataContext must already be a UserPin at this point; otherwise the cast or the
            // Image check throws.
            _userPin = (UserPin) DataContext;
            if (_userPin.Image != null) return;

            // Requests a 125 by 125 map at zoom 15 for the pin's location. Storing it in Image
            // lets later visits skip the request.
            _userPin.Image = GoogleMapsServices.GetStaticMap(
                _userPin.Location,
                15,
                new Models.GoogleMaps.Size {Width = 125, Height = 125});
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                base.OnBackKeyPress(e);
                return;
            }

            // With no page to return to, the back key is cancelled and the page stays open.
            e.Cancel = true;
        }

        private void PhoneApplicationPageBackKeyPress(object sender, CancelEventArgs e)
        {
            if (SharePanel.Visibility == Visibility.Collapsed)
            {
                // When the share panel is closed, focus moves to the page so that any focused text
                // box loses focus, and the back press goes ahead.
                Focus();
                return;
            }

            // When the share panel is open, the back press only closes it and restores the
            // application bar.
            e.Cancel = true;
            SharePanel.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
        }

        private void TitleTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectionStart = 0;
        }

        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void AppBarIconButtonSendClick(object sender, EventArgs e)
        {
            ApplicationBar.IsVisible = false;
            SharePanel.Visibility = Visibility.Visible;
        }

        private void AppBarMenuItemSettingsClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/MoreView.xaml", UriKind.RelativeOrAbsolute));
        }

        private void SmsHyperlinkButtonClick(object sender, RoutedEventArgs e)
        {
            SharePanel.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
            new SmsComposeTask {Body = _userPin.Title + Environment.NewLine + _userPin.Display}.Show();
        }

        private void EmailHyperlinkButtonClick(object sender, RoutedEventArgs e)
        {
            SharePanel.Visibility = Visibility.Collapsed;
            ApplicationBar.IsVisible = true;
            new EmailComposeTask {Subject = _userPin.Title, Body = _userPin.Display}.Show();
        }
    }
}
