using System;

namespace DevExpress.Maui.Core {
    public class ValueChangedEventArgs<T> : EventArgs {
        public ValueChangedEventArgs(T oldValue, T newValue) {
            OldValue = oldValue;
            NewValue = newValue;
        }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    /// <summary>
    /// Raised before a value changes; setting Cancel keeps the old value.
    /// </summary>
    public class ValueChangingEventArgs<T> : ValueChangedEventArgs<T> {
        public ValueChangingEventArgs(T oldValue, T newValue) : base(oldValue, newValue) {
        }
        public bool Cancel { get; set; }
    }
}
