/*
 * Connects a DXCollectionView to a native Android list view. On connect, the handler pushes every
 * mapped property into the native view. It then builds one ViewProvider that supplies both item
 * and swipe-item views, registers itself with the virtual view as its INativeCollectionView, and
 * attaches listener delegates that route native events back. Later property changes come through
 * UpdateValue and reach the same name-keyed switch as the first push, so each property is mapped
 * in one place. DisconnectHandler undoes these steps before the base teardown, and property
 * updates are skipped once the native view is disposed.
 */
using Microsoft.Maui;
using Android.Views;
using DevExpress.Android.CollectionView;
using DevExpress.Android.CollectionView.Swipes;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.CollectionView.Android.Internal;
using Java.Lang;
using Microsoft.Maui.Graphics;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Context = Android.Content.Context;

namespace DevExpress.Maui.CollectionView.Internal {
    using System.Reflection;

    /// <summary>
    /// Android handler that copies DXCollectionView settings to DXListViewNative and routes
    /// native callbacks back to the virtual view.
    /// </summary>
    public class DXCollectionViewHandler : DXViewHandler<DXCollectionView, DXListViewNative>, INativeCollectionView {
        /// <summary>
        /// One provider per connection, used as both the item and swipe-item view source and handed
        /// to the swipe delegate; it is created in ConnectHandler and disposed in
        /// DisconnectHandler.
        /// </summary>
        internal ViewProvider viewProvider;

        protected override DXListViewNative CreateNativeView() {
            return new DXListViewNative(Context);
        }

        /// <summary>
        /// Hides the base VirtualView with the IDXCollectionView surface that the property switch
        /// and the native delegates read.
        /// </summary>
        public IDXCollectionView VirtualView => (IDXCollectionView)base.VirtualView;

        protected override void ConnectHandler(DXListViewNative nativeView) {
            base.ConnectHandler(nativeView);
            // Properties are pushed first, so the layout and appearance settings are in place
            // before the providers and listeners are attached.
            AssignProperties();
            viewProvider = new ViewProvider(Context, VirtualView);
            nativeView.ItemsViewProvider = viewProvider;
            nativeView.SwipeItemsViewProvider = viewProvider;
            ((DXCollectionView)VirtualView).SetNativeView(this);
            nativeView.NativeListener = new ListViewDelegate(Context, VirtualView);
            nativeView.SwipeViewListener = new SwipeViewDelegate(VirtualView, viewProvider);
        }
        protected override void DisconnectHandler(DXListViewNative nativeView) {
            ((DXCollectionView)VirtualView).SetNativeView(null);
            nativeView.NativeListener = null;
            nativeView.SwipeViewListener = null;
            // DisconnectHandler needs a prior ConnectHandler, because the field is null until a
            // connect creates it.
            viewProvider.Dispose();
            viewProvider = null;
            base.DisconnectHandler(nativeView);
        }
        public override void UpdateValue(string property) {
            // Updates are skipped once the native view is disposed; otherwise the base update runs
            // first, then the name is mapped to the native property.
            if(PlatformView.IsDisposed()) return;
            base.UpdateValue(property);
            ApplyPropertyChange(property);
        }
        protected override void UpdateAll() {
            base.UpdateAll();
            AssignProperties();
        }
        void AssignProperties() {
            if(PlatformView.IsDisposed()) return;
            // Reflection yields the name of every public instance property of DXCollectionView;
            // names with no case below pass through the switch with no effect, so this replays
            // only the mapped settings.
            var properties = typeof(DXCollectionView).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach(var propertyInfo in properties) ApplyPropertyChange(propertyInfo.Name);
        }

        void ApplyPropertyChange(string propertyName) {
            // Keys are property names; using nameof keeps them equal to the names that arrive from
            // UpdateValue and from the reflection loop.
            switch (propertyName) {
                case nameof(VirtualView.BackgroundColor):
                    PlatformView.SetBackgroundColor(VirtualView.BackgroundColor.ToAndroidColor());
                    break;
                case nameof(VirtualView.AllowCascadeUpdate):
                    PlatformView.AllowCascadeUpdate = VirtualView.AllowCascadeUpdate;
                    break;
                case nameof(VirtualView.Orientation):
                    PlatformView.Orientation = VirtualView.Orientation.ToNative();
                    break;
                case nameof(VirtualView.ReduceSizeToContent):
                    PlatformView.ReduceSizeToContent = VirtualView.ReduceSizeToContent;
                    // A change to ReduceSizeToContent can alter the measured size, so the virtual
                    // element is told through a reflection helper that its platform size changed.
                    MauiReflection.VisualElement.PlatformSizeChanged((VisualElement)VirtualView);
                    break;
                case nameof(VirtualView.MinItemSize):
                    PlatformView.MinItemSize = VirtualView.MinItemSize.ToNative(Context); break;
                case nameof(VirtualView.ItemSize):
                    PlatformView.ItemSize = VirtualView.ItemSize.ToNative(Context);
                    break;
                case nameof(VirtualView.ItemSpacing):
                    PlatformView.ItemSpacing = VirtualView.ItemSpacing.ToNative(Context);
                    break;
                case nameof(VirtualView.ItemSpanCount):
                    PlatformView.SpanCount = VirtualView.ItemSpanCount;
                    break;
                case nameof(VirtualView.ItemSpanSpacing):
                    PlatformView.SpanSpacing = VirtualView.ItemSpanSpacing.ToNative(Context);
                    break;
                case nameof(VirtualView.MinGroupHeaderSize):
                    PlatformView.MinGroupItemSize = VirtualView.MinGroupHeaderSize.ToNative(Context);
                    break;
                case nameof(VirtualView.GroupHeaderSize):
                    PlatformView.GroupItemSize = VirtualView.GroupHeaderSize.ToNative(Context);
                    break;
                case nameof(VirtualView.IndicatorColor):
                    // ToAndroidColor gives an Android color, and its int cast is the packed ARGB
                    // value that the native property stores.
                    PlatformView.IndicatorColor = (int)VirtualView.IndicatorColor.ToAndroidColor();
                    break;
                case nameof(VirtualView.IsPullToRefreshEnabled):
                    PlatformView.PullToRefreshEnabled = VirtualView.IsPullToRefreshEnabled;
                    break;
                case nameof(VirtualView.IsLoadMoreEnabled):
                    PlatformView.LoadMoreEnabled = VirtualView.IsLoadMoreEnabled;
                    break;
                case nameof(VirtualView.IsRefreshing):
                    PlatformView.Refreshing = VirtualView.IsRefreshing;
                    break;
                case nameof(VirtualView.IsScrollBarVisible):
                    PlatformView.ScrollBarVisible = VirtualView.IsScrollBarVisible;
                    break;
				// Besides setting the enabled flag, the visible items are refreshed so they
				// reflect the new state.
				case nameof(VirtualView.IsEnabled):
                    PlatformView.Enabled = VirtualView.IsEnabled;
                    PlatformView.UpdateItems();
                    break;
                case nameof(VirtualView.ItemSeparatorColor):
                    PlatformView.ItemSeparatorColor = (int)VirtualView.ItemSeparatorColor.ToAndroidColor();
                    break;
                case nameof(VirtualView.ItemSeparatorThickness):
                    PlatformView.ItemSeparatorThickness = VirtualView.ItemSeparatorThickness.ToNative(Context);
                    break;
                case nameof(VirtualView.ItemSeparatorCapMargin):
                    // The Size is used as a pair of margins: Width becomes the start cap margin
                    // and Height the end one, so Size(8, 0) indents only the start side.
                    PlatformView.StartItemSeparatorCapMargin = VirtualView.ItemSeparatorCapMargin.Width.ToNative(Context);
                    PlatformView.EndItemSeparatorCapMargin = VirtualView.ItemSeparatorCapMargin.Height.ToNative(Context);
                    break;
                case nameof(VirtualView.ItemSeparatorShowBeforeGroup):
                    PlatformView.ShowItemSeparatorBeforeGroup = VirtualView.ItemSeparatorShowBeforeGroup;
                    break;
                case nameof(VirtualView.GroupItemSeparatorColor):
                    PlatformView.GroupItemSeparatorColor = (int)VirtualView.GroupItemSeparatorColor.ToAndroidColor();
                    break;
                case nameof(VirtualView.GroupItemSeparatorThickness):
                    PlatformView.GroupItemSeparatorThickness = VirtualView.GroupItemSeparatorThickness.ToNative(Context);
                    break;
                case nameof(VirtualView.GroupItemSeparatorCapMargin):
                    PlatformView.StartGroupItemSeparatorCapMargin = VirtualView.GroupItemSeparatorCapMargin.Width.ToNative(Context);
                    PlatformView.EndGroupItemSeparatorCapMargin = VirtualView.GroupItemSeparatorCapMargin.Height.ToNative(Context);
                    break;
                // These two settings have no native property here; a change to either only
                // triggers an item refresh.
                case nameof(VirtualView.RippleColor):
                case nameof(VirtualView.RippleEffectPosition):
                    PlatformView.UpdateItems();
                    break;
                case nameof(VirtualView.UseRippleEffect):
                    PlatformView.UseRippleEffect = VirtualView.UseRippleEffect;
                    PlatformView.UpdateItems();
                    break;

            }
        }

        /// <summary>
        /// The explicit INativeCollectionView members forward one-to-one to the native view, which
        /// the virtual view reaches after SetNativeView has registered this handler.
        /// </summary>
        void INativeCollectionView.UpdateItems() {
            PlatformView.UpdateItems();
        }
        void INativeCollectionView.Rebuild() {
            PlatformView.Rebuild();
        }
        void INativeCollectionView.ScrollTo(int index) {
			PlatformView.ScrollToItem(index);
        }

        void INativeCollectionView.MoveItem(int fromVisibleIndex, int toVisibleIndex, Action updateSource, Action completeAction, bool animate) {
            // Both callbacks are wrapped in Java Runnables so the native Java API can accept them;
            // when each one runs is up to the native side.
            PlatformView.MoveItem(fromVisibleIndex, toVisibleIndex, new Runnable(updateSource), new Runnable(completeAction), animate);
        }
        void INativeCollectionView.HideSwipeItems(bool animated) {
            PlatformView.HideSwipeItems(animated);
        }

        bool INativeCollectionView.IsDisposed() {
            return PlatformView.IsDisposed();
        }

        void IDisposable.Dispose() { }
    }
}
