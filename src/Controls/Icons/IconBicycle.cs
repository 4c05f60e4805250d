/*
 * Declares a bicycle icon control that keeps the icon base behaviour and asks for the default
 * style keyed on its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BingleMaps.Models;

namespace BingleMaps.Controls.Icons
{
    public class IconBicycle : IconBase
    {
        public IconBicycle() : base()
        {
            DefaultStyleKey = typeof(IconBicycle);
        }
    }
}
