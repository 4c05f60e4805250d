/*
 * A templated content control whose Click event relays clicks from the HyperlinkButton part of its
 * template. Caption and NavigateUri are dependency properties with no default value and no change
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BingleMaps.Controls
{
    public class CaptionButton : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof (string), typeof (CaptionButton), null);

        public static readonly DependencyProperty NavigateUriProperty =
            DependencyProperty.Register("NavigateUri", typeof (Uri), typeof (CaptionButton), null);

        public CaptionButton()
        {
            // Makes the control pick up the default style keyed by its own type.
            DefaultStyleKey = typeof (CaptionButton);
        }
        #region Overrides of FrameworkElement
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var hlb = GetTemplateChild("HyperlinkButton") as HyperlinkButton;

            // If the template has no HyperlinkButton part, Click is never raised.
            if (hlb == null) return;

            hlb.Click += (s, e) => { if (Click != null) Click(this, e); };
            // Marks taps handled so elements further up the tree do not also react to them.
            hlb.Tap += (s, e) => e.Handled = true;
        }
        #endregion
        public string Caption
        {
            get { return (string) GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
        public Uri NavigateUri
        {
            get { return (Uri) GetValue(NavigateUriProperty); }
            set { SetValue(NavigateUriProperty, value); }
        }

        public event RoutedEventHandler Click;
    }
}
