/*
 * Describes what the Android side reads from the collection view. It holds read-only layout and
 * appearance settings, which the handler copies by property name. It also has visible-index
 * queries for templates, grouping and items. Callbacks cover taps, drag and drop, pull-to-refresh,
 * load-more, scrolling and swipes.
 */
using Microsoft.Maui.Controls;
using DevExpress.Maui.Core;
using Microsoft.Maui.Graphics;
using IView = Microsoft.Maui.IView;

namespace DevExpress.Maui.CollectionView.Internal {
    public enum ItemViewType { Item, SelectedItem, Group }

    public interface IDXCollectionView  {
        Color BackgroundColor { get; }
        bool IsEnabled { get; }

        LayoutOrientation Orientation { get; }


        bool AllowCascadeUpdate { get; }
        bool ReduceSizeToContent { get; }
        bool IsScrollBarVisible { get; }

        double MinItemSize { get; }
        double ItemSize { get; }
        double MinGroupHeaderSize { get; }
        double GroupHeaderSize { get; }

        double ItemSpacing { get; }
        int ItemSpanCount { get; }
        double ItemSpanSpacing { get; }

        Color ItemSeparatorColor { get; }
        double ItemSeparatorThickness { get; }
        /// <summary>
        /// The handler maps Width to the start cap margin and Height to the end cap margin; the
        /// group variant below is mapped the same way.
        /// </summary>
        Size ItemSeparatorCapMargin { get; }
        bool ItemSeparatorShowBeforeGroup { get; }

        Color GroupItemSeparatorColor { get; }
        double GroupItemSeparatorThickness { get; }
        Size GroupItemSeparatorCapMargin { get; }

        bool IsLoadMoreEnabled { get; }
        bool IsPullToRefreshEnabled { get; }
        Color IndicatorColor { get; }
        bool IsRefreshing { get; }

        bool UseRippleEffect { get; }
        Color RippleColor { get; }
        RippleEffectPosition RippleEffectPosition { get; }

        bool IsItemsSourceGrouped { get; }
        bool IsGridLayout { get; }
        int ItemCount { get; }


        ItemViewType GetViewTypeByIndex(int visibleIndex);
        /// <summary>
        /// The out flag tells the caller whether the returned template is the selected-item
        /// template.
        /// </summary>
        DataTemplate GetTemplate(int visibleIndex, out bool isSelectedItemTemplate);
        object GetInfo(int index, bool updateInfo);

        bool CanDropItem(int sourceIndex, int targetIndex);
        bool CanDragItem(int sourceIndex);
        void Drop(int sourceIndex, int targetIndex);

        void ItemTap(int visibleIndex);
        void ItemTapConfirmed(int visibleIndex);
        void ItemDoubleTap(int visibleIndex);
        void ItemLongPress(int visibleIndex);

        bool CanLoadMoreExecute();
        bool CanPullToRefreshExecute();
        void StartLoadMore();
        void StartPullToRefresh();

        void RaiseScrolled(double delta, double offset, int firstVisibleItemIndex, int lastVisibleItemIndex, double viewport, double extent);

        /// <summary>
        /// Receives the swipe item being shown and the visible index of its row; the meaning of the
        /// last flag and the result is left to the implementation.
        /// </summary>
        bool RaiseSwipeItemShowing(SwipeItemBase swipeItem, int visibleIndex, bool v);
        int CalculateNodePosition(int itemVisibleIndex);
        int GetStartVisibleIndexInNodeByItem(int itemVisibleIndex);
        int GetEndVisibleIndexInNodeByItem(int itemVisibleIndex);
        int GetStartVisibleIndexInNode(int nodePosition);
        /// <summary>
        /// Items are reached in two steps: a visible index maps to a handle, and GetItem maps that
        /// handle to the data item.
        /// </summary>
        int GetItemHandleByVisibleIndex(int visibleIndex);
        object GetItem(int itemHandle);
    }
}
