using Microsoft.Phone.Controls;

namespace BingleMaps.Views
{
    /// <summary>
    /// Picks the map source; the map page takes the new tiles when it is shown again.
    /// </summary>
    public partial class LayersView : PhoneApplicationPage
    {
        public LayersView()
        {
            InitializeComponent();
        }
    }
}
