using System;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// A markup extension whose value can change later (theme, display size): on a bindable
    /// property it subscribes to its source and writes each new value into the target, which it
    /// holds weakly. In a style setter or on a plain property the value is given once.
    /// </summary>
    public abstract class DynamicMarkupExtensionBase : IMarkupExtension {
        /// <summary>
        /// Marks "no value": GetValue returns it when nothing applies, and the target property is
        /// then cleared back to its default.
        /// </summary>
        protected static object Unset => BindableProperty.UnsetValue;

        WeakReference<BindableObject> targetReference;
        BindableProperty targetProperty;

        public object ProvideValue(IServiceProvider serviceProvider) {
            IProvideValueTarget provideValueTarget = serviceProvider?.GetService<IProvideValueTarget>()
                ?? throw new ArgumentException("serviceProvider does not provide valid IProvideValueTarget service.");
            Type propType;
            if(provideValueTarget.TargetObject is Setter setter) {
                propType = setter.Property.ReturnType;
            } else if(provideValueTarget.TargetProperty is BindableProperty property && provideValueTarget.TargetObject is BindableObject target) {
                propType = property.ReturnType;
                targetReference = new WeakReference<BindableObject>(target);
                targetProperty = property;
            } else if(provideValueTarget.TargetProperty is PropertyInfo propertyInfo) {
                propType = propertyInfo.PropertyType;
            } else {
                throw new InvalidOperationException("Cannot determine property type.");
            }
            OnBeforeProvideValue(propType);
            if(targetReference != null)
                Subscribe();
            object value = GetValue();
            return value == Unset ? targetProperty?.DefaultValue : value;
        }

        /// <summary>
        /// Writes the current value into the target; once the target is collected the extension
        /// unsubscribes instead.
        /// </summary>
        protected void UpdateValue() {
            if(targetReference == null) return;
            if(!targetReference.TryGetTarget(out BindableObject target)) {
                Unsubscribe();
                targetReference = null;
                return;
            }
            object value = GetValue();
            if(value == Unset) target.ClearValue(targetProperty);
            else target.SetValue(targetProperty, value);
        }

        protected abstract object? GetValue();
        protected abstract void Subscribe();
        protected abstract void Unsubscribe();
        protected abstract void OnBeforeProvideValue(Type propType);
    }
}
