/*
 * Supplies shared Android helpers and a generic base for view handlers. The base creates the
 * native view through an abstract factory and caches the virtual and native views as Element and
 * Control. While connected, it subscribes to the element's InvalidateView event. Each invalidation
 * runs a Before hook, UpdateAll and an After hook, with IsUpdateOnThemeChanged telling them
 * whether a theme change caused it. Maximum width and height requests are converted to pixels and
 * pushed to native views of type DXNativeView.
 */
using System;
using Android.Content;
using Android.Views;
using DevExpress.Android.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Java.Lang;
using NativeObj = Java.Lang.Object;
using View = Microsoft.Maui.Controls.View;
using AView = Android.Views.View;

namespace DevExpress.Maui.Core.Android.Internal;

public static class FontExtensions {
    public static float GetSize(this Microsoft.Maui.Font font) {
        return (float)font.Size;
    }
}

public static class TypeExtensions {
    /// <summary>
    /// A value whose pixel size would exceed int.MaxValue, such as an infinite maximum request, is
    /// clamped to int.MaxValue rather than passed to the cast.
    /// </summary>
    public static int ToNative(this double value, global::Android.Content.Context context) {
        if(value > context.FromPixels(int.MaxValue))
            return int.MaxValue;
        return (int)context.ToPixels(value);
    }
}

public abstract class DXViewHandler<V, N> : ViewHandler<V, N> where V : View, IDXViewController where N : AView {
    /// <summary>
    /// Starts from the standard MAUI view mapper, so derived handlers inherit the default property
    /// mappings.
    /// </summary>
    protected static readonly PropertyMapper<IView, ViewHandler> DXViewMapper
        = new PropertyMapper<IView, ViewHandler>(ViewHandler.ViewMapper);

    protected abstract N CreateNativeView();
    public V Element { get; private set; }
    public N Control { get; private set; }

    protected DXViewHandler() : base(DXViewMapper) { }
    protected DXViewHandler(IPropertyMapper mapper) : base(mapper, null) {   }
    protected DXViewHandler(IPropertyMapper mapper, CommandMapper commandMapper) : base(mapper, commandMapper) { }

    protected bool IsUpdateOnThemeChanged { get; private set; }
    protected virtual void Setup() { }

    protected override N CreatePlatformView() {
        // Element is assigned before CreateNativeView and Setup run, so both can read it.
        Element = VirtualView;
        Control = CreateNativeView();
        Setup();
        return Control;
    }
    protected override void ConnectHandler(N nativeView) {
        Element.InvalidateView += OnInvalidateView;
        base.ConnectHandler(nativeView);
    }
    protected override void DisconnectHandler(N nativeView) {
        Element.InvalidateView -= OnInvalidateView;
        base.DisconnectHandler(nativeView);
    }
    public override void UpdateValue(string property) {
        // Property updates are dropped once the native view is missing or disposed.
        if(Control == null || Control.IsDisposed())
            return;
        switch(property) {
            case nameof(View.MaximumWidthRequest): UpdateMaximumWidth(); break;
            case nameof(View.MaximumHeightRequest): UpdateMaximumHeight(); break;
            default:
            base.UpdateValue(property);
            break;
        }
    }
    protected virtual void UpdateAll() {
        if(Control == null || Control.IsDisposed())
            return;
        UpdateMaximumWidth();
        UpdateMaximumHeight();
    }
    void UpdateMaximumWidth() {
        // Only native views of type DXNativeView take maximum sizes; for any other view this does
        // nothing.
        var control = PlatformView as DXNativeView;
        if(control != null)
            control.MaximumWidth = ((View)VirtualView).MaximumWidthRequest.ToNative(Context);
    }
    void UpdateMaximumHeight() {
        var control = PlatformView as DXNativeView;
        if(control != null)
            control.MaximumHeight = ((View)VirtualView).MaximumHeightRequest.ToNative(Context);
    }
    protected virtual void AfterInvalidateView() { }

    protected virtual void BeforeInvalidateView() { }

    void OnInvalidateView(object sender, DXViewInvalidateEventArgs e) {
        try {
            // The flag stays set only while the hooks and UpdateAll run, and the finally block
            // clears it even if one of them throws.
            IsUpdateOnThemeChanged = e.IsThemeChanged;
            BeforeInvalidateView();
            UpdateAll();
            AfterInvalidateView();
        } finally {
            IsUpdateOnThemeChanged = false;
        }
    }
}
