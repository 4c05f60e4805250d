/*
 * Adds to the MvvmLight view model base a SetProperty that assigns the value, raises
 * PropertyChanged for the given name, and returns whether the value changed. It compares with
 * object.Equals unless a comparer is supplied.
 */
using System;
using GalaSoft.MvvmLight;

namespace BingleMaps.ViewModels
{
    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        public bool SetProperty<T>(ref T property, T value, string name)
        {
            return SetProperty(ref property, value, name, (p1, p2) => Equals(p1, p2));
        }

        public bool SetProperty<T>(ref T property, T value, string name, Func<T, T, bool> comparer)
        {
            if (comparer(property, value)) return false;

            property = value;

            RaisePropertyChanged(name);
            return true;
        }
    }
}
