using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// A view model base that keeps property values by name and raises PropertyChanged when a
    /// value actually changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A property never set reads as default(T).
        /// </summary>
        protected T GetValue<T>([CallerMemberName] string propertyName = null) {
            return values.TryGetValue(propertyName, out object value) ? (T)value : default;
        }
        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null) {
            return SetValue(value, (Action<T, T>)null, propertyName);
        }
        protected bool SetValue<T>(T value, Action changedCallback, [CallerMemberName] string propertyName = null) {
            return SetValue<T>(value, (oldValue, newValue) => changedCallback(), propertyName);
        }
        /// <summary>
        /// Setting an equal value does nothing. Otherwise the value is stored, changedCallback gets
        /// the old and new values, and then PropertyChanged is raised.
        /// </summary>
        protected bool SetValue<T>(T value, Action<T, T> changedCallback, [CallerMemberName] string propertyName = null) {
            T oldValue = GetValue<T>(propertyName);
            if(EqualityComparer<T>.Default.Equals(oldValue, value)) return false;
            values[propertyName] = value;
            changedCallback?.Invoke(oldValue, value);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
