using System;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Access to MAUI members that are hidden from ordinary callers.
    /// </summary>
    public static class MauiReflection {
        public static class Element {
            /// <summary>
            /// Sets a value as coming from the platform: it does not remove a binding on the
            /// property, so a two-way binding passes the value on to its source.
            /// </summary>
            public static void SetValueFromRenderer(Microsoft.Maui.Controls.Element element, BindableProperty property, object value) {
                ((IElementController)element).SetValueFromRenderer(property, value);
            }
            public static void SetValueFromRenderer(Microsoft.Maui.Controls.Element element, BindablePropertyKey propertyKey, object value) {
                ((IElementController)element).SetValueFromRenderer(propertyKey, value);
            }
        }

        public static class MergedStyle {
            static readonly Type mergedStyleType = typeof(Microsoft.Maui.Controls.Element).Assembly.GetType("Microsoft.Maui.Controls.MergedStyle", true);

            /// <summary>
            /// MAUI's internal style holder for a target, which looks up and applies the implicit
            /// style of targetType once the target is in an element tree.
            /// </summary>
            public static object Create(Type targetType, BindableObject target) {
                return Activator.CreateInstance(mergedStyleType, targetType, target);
            }
        }
    }
}
