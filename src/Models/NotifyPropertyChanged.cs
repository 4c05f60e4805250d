/*
 * Base for bindable models. SetProperty stores a new value and raises PropertyChanged under the
 * given name, unless the comparer reports the old and new values as equal.
 */
using System;
using System.ComponentModel;

namespace BingleMaps.Models
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public void SetProperty<T>(ref T property, T value, string name)
        {
            // Defaults to object.Equals, so a reference type without value equality counts as
            // changed whenever a different instance arrives.
            SetProperty(ref property, value, (p1, p2) => Equals(p1, p2), name);
        }
        public void SetProperty<T>(ref T property, T value, Func<T, T, bool> comparer, string name)
        {
            if (comparer(property, value)) return;

            property = value;

            RaisePropertyChanged(name);
        }
    }
}
