/*
 * Calls the collection view makes into its platform view; on Android the handler implements each
 * one by forwarding it to the native list.
 */
using Microsoft.Maui;
using System;
namespace DevExpress.Maui.CollectionView.Internal {
    public interface INativeCollectionView : IDisposable {
        void ScrollTo(int index);

        void UpdateItems();

        void Rebuild();

        void MoveItem(int fromVisibleIndex, int toVisibleIndex, Action updateDataSource, Action completeAction, bool animate);
        void HideSwipeItems(bool animated);
        bool IsDisposed();
    }
}
