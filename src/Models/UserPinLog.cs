/*
 * Keeps the live pin collection together with a journal of pin additions and deletions, both keyed
 * by each pin's Guid. Add gives the pin a fresh key and records an Add entry. Remove consults both
 * lists, so a pin that is added and then removed leaves no trace in either.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

namespace BingleMaps.Models
{
    public class UserPinLog : ViewModelBase
    {
        private ObservableCollection<UserPin> _pins;
        public Collection<UserPinChange> Changes { get; private set; }
        public ObservableCollection<UserPin> Pins
        {
            get { return _pins; }
            set
            {
                if (value == _pins) return;
                _pins = value;
                RaisePropertyChanged(() => Pins);
            }
        }
        public UserPinLog()
        {
            Changes = new Collection<UserPinChange>();
            Pins = new ObservableCollection<UserPin>();
        }
        public void Add(UserPin pin)
        {
            pin.Key = Guid.NewGuid();
            Pins.Add(pin);
            Changes.Add(new UserPinChange {Key = pin.Key, Action = UserPinAction.Add});
        }
        /// <summary>
        /// If both pin and entry are present, as after Add, both are dropped. An entry without a
        /// pin becomes a Delete. A pin with no entry is removed and a Delete is recorded. If
        /// neither is present, nothing happens.
        /// </summary>
        public void Remove(Guid key)
        {
            var pin = GetPin(key);
            var change = GetChange(key);

            if (pin != null && change != null)
            {
                Pins.Remove(pin);
                Changes.Remove(change);
                return;
            }
            if (pin == null && change != null)
            {
                change.Action = UserPinAction.Delete;
                return;
            }
            if (pin != null)
            {
                Pins.Remove(pin);
                Changes.Add(new UserPinChange {Action = UserPinAction.Delete, Key = pin.Key});
            }

        }
        public void RemoveCheckedPins()
        {
            // Walks backwards so that removing an item does not shift the indices still to be
            // visited.
            for (var i = Pins.Count - 1; i >= 0; i--)
            {
                var item = Pins[i];
                if (!item.IsChecked) continue;
                Remove(Pins[i].Key);
            }
        }
        public UserPin GetPin(Guid key)
        {
            return Pins.FirstOrDefault(item => item.Key == key);
        }
        public UserPinChange GetChange(Guid key)
        {
            return Changes.FirstOrDefault(item => item.Key == key);
        }
    }
}
