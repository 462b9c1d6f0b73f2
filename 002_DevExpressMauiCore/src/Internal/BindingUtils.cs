using System;
using System.Linq.Expressions;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    public class BindingUtils {
        public static BindingUtils Instance { get; } = new BindingUtils();

        /// <summary>
        /// The property name is read from the member access in the expression, so the bindable
        /// property always carries the name of its CLR wrapper.
        /// </summary>
        public BindableProperty CreateBindableProperty<TOwner, TValue>(Expression<Func<TOwner, TValue>> property, TValue defaultValue = default, BindableProperty.BindingPropertyChangedDelegate propertyChanged = null) {
            string name = ((MemberExpression)property.Body).Member.Name;
            return BindableProperty.Create(name, typeof(TValue), typeof(TOwner), defaultValue, propertyChanged: propertyChanged);
        }
    }
}
