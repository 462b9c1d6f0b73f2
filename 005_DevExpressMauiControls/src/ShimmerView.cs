using System;
using System.Collections.Generic;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Controls {
    /// <summary>
    /// Shows LoadingView, with a moving wave over it, while IsLoading is true, and Content
    /// otherwise. Both views stay logical children so their bindings keep the shimmer's
    /// BindingContext; only the one shown is a visual child.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class ShimmerView : View, IVisualTreeElement {
        static readonly BPRegistrar<ShimmerView> BP = new BPRegistrar<ShimmerView>();

        public static readonly BindableProperty ContentProperty = BP.Create<View>(nameof(Content), changed: (x, ov, nv) => x.OnChildChanged(ov, nv));
        public static readonly BindableProperty LoadingViewProperty = BP.Create<View>(nameof(LoadingView), changed: (x, ov, nv) => x.OnChildChanged(ov, nv));
        public static readonly BindableProperty IsLoadingProperty = BP.Create<bool>(nameof(IsLoading));
        /// <summary>
        /// The wave's width as a share of the view's width.
        /// </summary>
        public static readonly BindableProperty WaveWidthProperty = BP.Create(nameof(WaveWidth), 0.5);
        public static readonly BindableProperty WaveBackgroundOpacityProperty = BP.Create(nameof(WaveBackgroundOpacity), 1d);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View LoadingView { get => (View)GetValue(LoadingViewProperty); set => SetValue(LoadingViewProperty, value); }
        public bool IsLoading { get => (bool)GetValue(IsLoadingProperty); set => SetValue(IsLoadingProperty, value); }
        public double WaveWidth { get => (double)GetValue(WaveWidthProperty); set => SetValue(WaveWidthProperty, value); }
        public double WaveBackgroundOpacity { get => (double)GetValue(WaveBackgroundOpacityProperty); set => SetValue(WaveBackgroundOpacityProperty, value); }

        void OnChildChanged(View oldView, View newView) {
            if(oldView != null) RemoveLogicalChild(oldView);
            if(newView != null) AddLogicalChild(newView);
        }

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            View shown = IsLoading ? LoadingView : Content;
            return shown != null ? new IVisualTreeElement[] { shown } : Array.Empty<IVisualTreeElement>();
        }
    }
}
