namespace DevExpress.Maui.Data {
    // Internal/ListViewDataAdapter.cs imports this namespace without using a type from it.
    static class NamespaceAnchor { }
}

namespace DevExpress.Maui.CollectionView.Editors {
    // The app imports this namespace without using a type from it.
    static class NamespaceAnchor { }
}
