namespace DevExpress.Maui.Core {
    /// <summary>
    /// The app names this class in a using static directive and calls no member of it.
    /// </summary>
    public static class FilteringController {
    }
}

namespace DevExpress.Maui.Core.Native {
    // The app imports this namespace without using a type from it.
    static class NamespaceAnchor { }
}

namespace DevExpress.Maui.Core.Widget.Themes {
    // The app imports this namespace without using a type from it.
    static class NamespaceAnchor { }
}
