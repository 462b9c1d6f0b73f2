using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core {
    public static class DXBindingExtensions {
        /// <summary>
        /// Binds the property to a path of the binding context and returns the target, so
        /// bindings can be chained inside an object initializer.
        /// </summary>
        public static T Bind<T>(this T target, BindableProperty property, string path, BindingMode mode = BindingMode.Default) where T : BindableObject {
            target.SetBinding(property, new Binding(path, mode));
            return target;
        }
    }
}
