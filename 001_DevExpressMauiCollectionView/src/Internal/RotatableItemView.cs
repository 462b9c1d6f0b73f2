using DevExpress.Maui.Core;

namespace DevExpress.Maui.CollectionView.Internal {
    /// <summary>
    /// A row view that the list fills from its ElementViewInfo rather than through bindings; it
    /// shows the info's text.
    /// </summary>
    public class RotatableItemView : DXContentPresenter {
        protected internal virtual void UpdateBindings(ElementViewInfo viewInfo) {
            Content = viewInfo?.DisplayText;
        }
    }
}
