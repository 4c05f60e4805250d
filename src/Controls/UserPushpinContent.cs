/*
 * Shows the content of a user-placed pin and switches between the "Expanded" and "Collapsed"
 * visual states as IsExpanded changes. Clicks on four template buttons are forwarded as the
 * control's own events. On load it takes its UserPin from the DataContext. If that pin has no
 * address yet, it asks GoogleMapsServices for place details at the pin's location and stores the
 * first formatted address back on the pin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BingleMaps.Models;
using Microsoft.Phone.Controls;
using BingleMaps.Services;
using BingleMaps.Models.GoogleMaps;
using System.Collections.Generic;
using System.Linq;

namespace BingleMaps.Controls
{
    public class UserPushpinContent : Control
    {
        public static readonly DependencyProperty IsExpandedProperty = 
            DependencyProperty.Register("IsExpanded", typeof (bool), typeof (UserPushpinContent), new PropertyMetadata(false, (s, e) =>
        {
            // Every change of IsExpanded, including one coming from a binding, moves the control
            // to the matching visual state with transitions.
            VisualStateManager.GoToState((UserPushpinContent) s, (bool) e.NewValue ? "Expanded" : "Collapsed", true);
        }));

        private UserPin _userPin;

        public UserPushpinContent()
        {
            DefaultStyleKey = typeof(UserPushpinContent);

            // DataContext is inherited only once the control is in the tree, so it is read on
            // Loaded; if it is not a UserPin, no address lookup runs and _userPin stays null.
            Loaded += (sender, args) =>
            {
                _userPin = DataContext as UserPin;
                if (_userPin == null) return;

                if (_userPin.Address == null)
                {
                    GoogleMapsServices.GetPlaceDetails(_userPin.Location, (IEnumerable<PlaceDetails> places) =>
                    {
                        // A null or empty result leaves Address null, so the lookup runs again the
                        // next time Loaded fires.
                        if (places == null || places.Count() == 0) return;
                        _userPin.Address = places.First().FormattedAddress;
                    });
                }
            };

            VisualStateManager.GoToState(this, IsExpanded ? "Expanded" : "Collapsed", true);

            GestureService.GetGestureListener(this).Hold += (s, e) =>
            {
                // Marking Hold handled stops other gesture listeners that check Handled from
                // acting on a long press on this content.
                e.Handled = true;
            };
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// The template must supply all four parts as CaptionButtons under these names, because the
        /// casts have no fallback. Each click is passed on with its original sender, and only when
        /// a handler is attached.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ((CaptionButton)GetTemplateChild("FromButton")).Click += (s, e) => { if (FromButtonClick != null) FromButtonClick(s, e); };
            ((CaptionButton)GetTemplateChild("ToButton")).Click += (s, e) => { if (ToButtonClick != null) ToButtonClick(s, e); };
            ((CaptionButton)GetTemplateChild("DeleteButton")).Click += (s, e) => { if (DeleteButtonClick != null) DeleteButtonClick(s, e); };
            ((CaptionButton)GetTemplateChild("PinButton")).Click += (s, e) => { if (PinButtonClick != null) PinButtonClick(s, e); };
        }

        public event RoutedEventHandler FromButtonClick;

        public event RoutedEventHandler ToButtonClick;

        public event RoutedEventHandler DeleteButtonClick;

        public event RoutedEventHandler PinButtonClick;
    }
}
