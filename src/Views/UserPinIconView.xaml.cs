/*
 * Page whose list sends the user back to the previous page when its selection changes.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace BingleMaps.Views
{
    public partial class UserPinIconView : PhoneApplicationPage
    {
        public UserPinIconView()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An initial selection removes nothing, so it does not navigate back. Nothing happens
            // either when there is no navigation service or no page to go back to.
            if (e.RemovedItems.Count == 0 ||
                e.RemovedItems[0] == null ||
                NavigationService == null ||
                !NavigationService.CanGoBack) return;

            NavigationService.GoBack();
        }
    }
}
