using Microsoft.Phone.Controls;

namespace BingleMaps.Views
{
    /// <summary>
    /// Picks the map source; the map page follows the change through its settings handler.
    /// </summary>
    public partial class LayersView : PhoneApplicationPage
    {
        public LayersView()
        {
            InitializeComponent();
        }
    }
}
