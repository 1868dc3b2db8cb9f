/*
 * Base for the bindable contract models. Each property setter calls SetField, which stores a
 * changed value and raises PropertyChanged with that property's name, so a bound view refreshes.
 * An equal value raises nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace BackupContracts
{
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, Expression<Func<T>> selectorExpression)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            // The selector must be a plain member access such as () => Name; any other lambda body
            // fails this cast with InvalidCastException.
            OnPropertyChanged(((MemberExpression)selectorExpression.Body).Member.Name);
            return true;
        }
    }
}
