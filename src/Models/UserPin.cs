/*
 * A user's map pin as a bindable view model. Most setters store their value and raise a change
 * only when it differs; Color always notifies, Location ignores null, and Key raises nothing.
 * Address and Location also raise Display, the text shown for the pin. Fields marked
 * DoNotSerialize are left out when the pin is serialized. EditCommand hands the pin to the main
 * view model before opening the edit page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using BingleMaps.ViewModels;
using Serialization;

namespace BingleMaps.Models
{
    public class UserPin : ViewModelBase
    {
        #region Constructors
        public UserPin()
        {
            // Requires the root visual to be a PhoneApplicationFrame and an EditPage resource
            // whose string form is the page URI. EditingUserPin is set before Navigate, so the pin
            // is in place when the edit page loads.
            EditCommand = new RelayCommand<RoutedEventArgs>(e =>
                                                                {
                                                                    var frame =
                                                                        Application.Current.RootVisual
                                                                        as PhoneApplicationFrame;
                                                                    ViewModelLocator.MainStatic.EditingUserPin = this;
                                                                    frame.Navigate(new Uri(
                                                                        Application.Current.Resources["EditPage"]
                                                                            .ToString(),
                                                                        UriKind.RelativeOrAbsolute));
                                                                });
        }
        #endregion

        #region Properties
        [DoNotSerialize]
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value == _isChecked) return;
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Identity UserPinLog uses to find the pin and its change entry. UserPinLog.Add replaces
        /// it with a new Guid, and setting it raises no change.
        /// </summary>
        public Guid Key { get; set; }
        public Location Location
        {
            get { return _location; }
            set
            {
                // Null is ignored, so a Location cannot be cleared once set. The check compares
                // references, so a distinct but equal Location still notifies.
                if (value == null || ReferenceEquals(value, _location))
                    return;

                _location = value;
                RaisePropertyChanged(() => Location);
                // Display falls back to Location when Address is null, so it is raised as well.
                RaisePropertyChanged(() => Display);
            }
        }
        public bool IsTemporary
        {
            get { return _isTemporary; }
            set
            {
                if (value == _isTemporary) return;
                _isTemporary = value;
                RaisePropertyChanged(() => IsTemporary);
            }
        }

        [DoNotSerialize]
        public string FriendlyCoordinates
        {
            get
            {
                // Read afresh on each get and has no change notification of its own, so bindings
                // to it are not refreshed when Location changes.
                return Location.ToString();
            }
        }
        public string Note
        {
            get { return _note; }
            set
            {
                if (value == _note) return;
                _note = value;
                RaisePropertyChanged(() => Note);
            }
        }
        public string Image
        {
            get { return _image; }
            set
            {
                if (value == _image) return;
                _image = value;
                RaisePropertyChanged(()=>Image);
            }
        }
        public string Color
        {
            get { return _color; }
            set
            {
                // There is no equality check, so assigning the same colour again still raises a
                // change.
                _color = value;
                RaisePropertyChanged(() => Color);
            }
        }

        [DoNotSerialize]
        public bool IsMoving
        {
            get { return _isMoving; }
            set
            {
                if (value == _isMoving) return;
                _isMoving = value;
                RaisePropertyChanged(() => IsMoving);
            }
        }
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (value == _isEditing) return;
                _isEditing = value;
                RaisePropertyChanged(() => IsEditing);
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title) return;
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (value == _address)
                    return;

                _address = value;
                RaisePropertyChanged(() => Address);
                // Display shows Address whenever Address is non-null, so it changes along with it.
                RaisePropertyChanged(() => Display);
            }
        }

        [DoNotSerialize]
        public string Display
        {
            // An empty Address still wins over Location, because only null falls through.
            get { return Address ?? Location.ToString(); }
        }
        [DoNotSerialize]
        public RelayCommand<RoutedEventArgs> EditCommand;

        public string Icon
        {
            get { return _icon; }
            set
            {
                if (value == _icon) return;
                _icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Checked and moving state are marked DoNotSerialize, like their properties, so they are
        /// not persisted with the pin.
        /// </summary>
        [DoNotSerialize]
        private bool _isChecked;
        private Location _location;
        private bool _isTemporary;
        private string _note;
        private string _image;
        [DoNotSerialize]
        private bool _isMoving;
        private bool _isEditing;
        /// <summary>
        /// New pins start titled "my pin", and Color and Icon are read from the settings defaults
        /// each time a pin is constructed.
        /// </summary>
        private string _title = "my pin";
        private string _address;
        private string _color = SettingsViewModel.DefaultPushpinColor.Value;
        private string _icon = SettingsViewModel.DefaultPushpinIcon.Value;
        #endregion

    }
}
