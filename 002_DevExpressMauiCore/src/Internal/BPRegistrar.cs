/*
 * Turns the typed change, coerce and validate lambdas given by an owner into the untyped delegates
 * MAUI expects, and passes them to BindableProperty.Create or CreateReadOnly; each adapter casts
 * the BindableObject to TOwner and the values to T before calling the lambda.
 */
using System;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Creates bindable properties of TOwner with typed callbacks, so owners write
    /// (x, oldValue, newValue) lambdas instead of casting from BindableObject and object.
    /// </summary>
    public class BPRegistrar<TOwner> where TOwner : BindableObject {
        public BindableProperty Create<T>(string name, T defaultValue = default, Action<TOwner, T, T> changed = null, Func<TOwner, T, T> coerce = null, Func<TOwner, T, bool> validate = null, BindingMode mode = BindingMode.OneWay) {
            // Validation is adapted inline here, while change and coerce callbacks go through the
            // helpers below; the binding mode defaults to OneWay.
            return BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode,
                validate == null ? null : (b, v) => validate((TOwner)b, (T)v),
                Changed(changed), coerceValue: Coerce(coerce));
        }
        public BindablePropertyKey CreateReadOnly<T>(string name, T defaultValue = default, Action<TOwner, T, T> changed = null) {
            return BindableProperty.CreateReadOnly(name, typeof(T), typeof(TOwner), defaultValue, propertyChanged: Changed(changed));
        }

        static BindableProperty.BindingPropertyChangedDelegate Changed<T>(Action<TOwner, T, T> changed) {
            // A null lambda becomes a null delegate, so MAUI registers no callback at all.
            if(changed == null) return null;
            return (b, ov, nv) => changed((TOwner)b, (T)ov, (T)nv);
        }
        static BindableProperty.CoerceValueDelegate Coerce<T>(Func<TOwner, T, T> coerce) {
            if(coerce == null) return null;
            return (b, v) => coerce((TOwner)b, (T)v);
        }
    }
}
