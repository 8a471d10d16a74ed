/*
 * Base for bindable objects. SetProperty assigns a backing field and raises PropertyChanged only
 * when the value actually changes, naming the calling property by default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Amp.Forms.ViewModels
{
    public class AmpNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses T's default equality, so for a reference type without an Equals override only a
            // different instance counts as a change.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // Works only for a plain member access such as () => Title. Any other lambda body
            // throws InvalidCastException.
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
