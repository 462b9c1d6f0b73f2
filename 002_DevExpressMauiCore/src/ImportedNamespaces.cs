// Namespaces the app imports without using a type from them; a namespace exists for a
// referencing project only if it holds a type.

namespace DevExpress.Maui.Core.Native {
    static class NamespaceAnchor { }
}

namespace DevExpress.Maui.Core.Widget.Themes {
    static class NamespaceAnchor { }
}
