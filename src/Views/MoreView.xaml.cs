using System.Windows;
using Microsoft.Phone.Controls;
using BingleMaps.Models;
using BingleMaps.ViewModels;

namespace BingleMaps.Views
{
    /// <summary>
    /// The saved pins, with a way to remove the checked ones, and the settings.
    /// </summary>
    public partial class MoreView : PhoneApplicationPage
    {
        private readonly MainViewModel _mainViewModel;

        public MoreView()
        {
            InitializeComponent();

            _mainViewModel = (MainViewModel) DataContext;
        }

        private void UserPinListItemEdit(object sender, RoutedEventArgs e)
        {
            ((UserPin) ((FrameworkElement) sender).DataContext).EditCommand.Execute(e);
        }

        private void UserPinListItemGo(object sender, RoutedEventArgs e)
        {
            // Editing the pin re-centres the map on it; going back shows the map.
            _mainViewModel.EditingUserPin = (UserPin) ((FrameworkElement) sender).DataContext;
            NavigationService.GoBack();
        }

        private void RemoveCheckedButtonClick(object sender, RoutedEventArgs e)
        {
            _mainViewModel.UserPinLog.RemoveCheckedPins();
        }
    }
}
