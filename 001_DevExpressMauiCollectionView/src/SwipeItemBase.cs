using Microsoft.Maui.Controls;

namespace DevExpress.Maui.CollectionView {
    /// <summary>
    /// An action shown under a row when the user swipes it. Swiping is done by the native list,
    /// so nothing on net10.0 reads a swipe item's members.
    /// </summary>
    public abstract class SwipeItemBase : View {
    }
}
