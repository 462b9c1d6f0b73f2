/*
 * Tracks the on-screen keyboard for a view by watching layouts of that view's root view. While the
 * owner is attached to a window, it replaces the activity's soft-input mode, saving the original
 * and restoring it on detach. On every global layout or layout change it recomputes the keyboard
 * height. Below API level 30 the height comes from the visible display frame; from 30 on it comes
 * from IME window insets. KeyboardChanged fires when the visibility or the shown height changes.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Microsoft.Maui.Platform;
using AView = Android.Views.View;

namespace DevExpress.Maui.Core.Android.Internal;

public class KeyboardController : IDisposable {
    bool disposedValue;

    public int DefaultKeyboardHeight { get; } = 500;
    public KeyboardController(AView ownerView) {
        OwnerView = ownerView;
        // SDK levels below 30 use the visible-frame measurement, and level 30 and above use IME
        // insets.
        IsLegacyAPI = (int)global::Android.OS.Build.VERSION.SdkInt < 30;
        Attach();
    }
    public int KeyboardHeight { get; set; }
    public bool IsKeyboardVisible { get; set; }
    public bool IsLegacyAPI { get; }
    AView OwnerView { get; }
    AView RootView { get; set; }
    SoftInput? BaseSoftInputMode { get; set; }
    public event EventHandler KeyboardChanged;
    /// <summary>
    /// Sets up at once if the owner is already attached, and subscribes so that later attachments
    /// and detachments are handled too.
    /// </summary>
    public void Attach() {
        if(OwnerView.IsAttachedToWindow)
            OnAttachedToWindow();
        OwnerView.ViewAttachedToWindow += OnAttachedToWindow;
        OwnerView.ViewDetachedFromWindow += OnDetachedFromWindow;
    }
    public void Detach() {
        if(OwnerView != null) {
            OwnerView.ViewAttachedToWindow -= OnAttachedToWindow;
            OwnerView.ViewDetachedFromWindow -= OnDetachedFromWindow;
            // Runs the detach cleanup directly, so the listeners are removed and the soft-input
            // mode is restored even while the view stays attached.
            OnDetachedFromWindow(OwnerView, null);
        }
    }
    void OnDetachedFromWindow(object sender, AView.ViewDetachedFromWindowEventArgs e) {
        if (RootView != null) {
            RootView.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
            RootView.LayoutChange -= OnLayoutChange;
            RootView = null;
        }
        if (BaseSoftInputMode != null) {
            var window = OwnerView.Context.GetActivity().Window;
            window.SetSoftInputMode(BaseSoftInputMode.Value);
            BaseSoftInputMode = null;
        }
    }
    void OnAttachedToWindow(object sender, AView.ViewAttachedToWindowEventArgs e) {
        OnAttachedToWindow();
    }
    void OnAttachedToWindow() {
        var window = OwnerView.Context.GetActivity().Window;
        // The original mode is saved so OnDetachedFromWindow can put it back. Legacy devices get
        // AdjustResize, so the window shrinks and the visible frame shows the keyboard; newer ones
        // get AdjustNothing and read the height from insets.
        BaseSoftInputMode = window.Attributes.SoftInputMode;
        if (IsLegacyAPI)
            window.SetSoftInputMode(SoftInput.AdjustResize);
        else
            window.SetSoftInputMode(SoftInput.AdjustNothing);
        // Listeners on any previous root are removed first, so repeated attachments never
        // subscribe the same root twice.
        if(RootView != null) {
            RootView.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
            RootView.LayoutChange -= OnLayoutChange;
        }
        RootView = OwnerView.RootView;
        RootView.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
        RootView.LayoutChange += OnLayoutChange;
    }
    void OnLayoutChange(object sender, AView.LayoutChangeEventArgs e) {
        UpdateKeyboardInfo();
    }
    void OnGlobalLayout(object sender, EventArgs e) {
        UpdateKeyboardInfo();
    }
    void UpdateKeyboardInfo() {
        int keyboardHeight = IsLegacyAPI
            ? GetKeyboardHeightLegacyAPI()
            : GetKeyboardHeightModernAPI();
        // For example, a height of 874 after 0 marks the keyboard visible, stores 874 and raises
        // the event. A later 0 marks it hidden and raises the event again, while KeyboardHeight
        // keeps 874 as the last shown height.
        bool isVisible = keyboardHeight > 0;
        bool isChanged = IsKeyboardVisible != isVisible;
        IsKeyboardVisible = isVisible;
        if (isVisible) {
            isChanged |= KeyboardHeight != keyboardHeight;
            if(keyboardHeight > 0)
                KeyboardHeight = keyboardHeight;
        }
        if(isChanged) {
            RaiseKeyboardChanged();
        }
    }
    int GetKeyboardHeightModernAPI() {
        var rootInsets = RootView.RootWindowInsets;
        if(rootInsets == null)
            return 0;
        // The stable bottom inset is subtracted from the IME bottom inset: 1000 - 126 gives 874.
        // With the keyboard hidden, 0 - 126 is negative and counts as not visible.
        return rootInsets.GetInsets(WindowInsets.Type.Ime()).Bottom
            - rootInsets.StableInsetBottom;
    }
    int GetKeyboardHeightLegacyAPI() {
        var windowInsets = AndroidX.Core.View.ViewCompat.GetRootWindowInsets(RootView);
        int navigationBarHeight =windowInsets?.GetInsets(AndroidX.Core.View.WindowInsetsCompat.Type.SystemBars()).Bottom ?? 0;
        Rect r = new Rect();
        RootView.GetWindowVisibleDisplayFrame(r);
        // Root height minus the visible frame's bottom, less the bottom system-bar inset; for
        // example, 2400 - 1400 - 126 = 874.
        return RootView.Height - r.Bottom - navigationBarHeight;
    }
    void RaiseKeyboardChanged() {
        KeyboardChanged?.Invoke(this, EventArgs.Empty);
    }
    protected virtual void Dispose(bool disposing) {
        // disposedValue makes every Dispose call after the first do nothing.
        if (!disposedValue) {
            if (disposing) {
                Detach();
            }
            disposedValue = true;
        }
    }
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
