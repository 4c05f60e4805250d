/*
 * Declares a satellite image control that keeps the image base behaviour and asks for the default
 * style keyed on its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BingleMaps.Controls.Images
{
    public class ImageSatellite : ImageBase
    {
        public ImageSatellite() : base()
        {
            DefaultStyleKey = typeof(ImageSatellite);
        }
    }
}
