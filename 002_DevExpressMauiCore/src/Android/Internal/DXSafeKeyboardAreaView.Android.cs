/*
 * Keeps content clear of the on-screen keyboard by owning a KeyboardController and exposing its
 * height, visibility and legacy-API flag. The controller's change events are re-raised as
 * KeyboardHeightChanged with this view as the sender. The controller is attached while this view
 * is visible and detached otherwise. Two helpers let callers force a layout pass up to the root
 * and compute how much height is left below this view.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AView = Android.Views.View;

namespace DevExpress.Maui.Core.Android.Internal;

public class DXSafeKeyboardAreaView : PView {
    /// <summary>
    /// This is a public field, so subscribers attach to it directly; OnKeyboardHeightChanged raises
    /// it.
    /// </summary>
    public EventHandler KeyboardHeightChanged;
    public DXSafeKeyboardAreaView(Context context) : base(context, true) {
        KeyboardController = new KeyboardController(RootView);
        KeyboardController.KeyboardChanged += OnKeyboardHeightChanged;
    }
    public int KeyboardHeight {
        get { return KeyboardController.KeyboardHeight; }
    }
    public bool IsKeyboardVisible {
        get { return KeyboardController.IsKeyboardVisible; }
    }
    public bool IsLegacyAPI {
        get { return KeyboardController.IsLegacyAPI; }
    }
    KeyboardController KeyboardController { get; set; }
    /// <summary>
    /// Requests layout on this view and then on each ancestor in turn, up to the top of the tree.
    /// </summary>
    internal void ForceInvalidateMeasureToRoot() {
        RequestLayout();
        var parent = Parent;
        while (parent != null) {
            parent.RequestLayout();
            parent = parent.Parent;
        }
    }
    /// <summary>
    /// Returns 0 until the root has a positive height. Otherwise, a root height of 2400, a bottom
    /// system-bar inset of 126 and this view sitting 200 pixels below the root's top give 2400 -
    /// 126 - 200 = 2074 pixels.
    /// </summary>
    internal int GetAvailableDisplayHeight() {
        if (RootView == null || RootView.Height <= 0)
            return 0;
        var rootLocation = new int[2];
        RootView.GetLocationOnScreen(rootLocation);
        var location = new int[2];
        GetLocationOnScreen(location);
        int offset = location[1] - rootLocation[1];
        var bottomInsets = AndroidX.Core.View.ViewCompat.GetRootWindowInsets(RootView)?.GetInsets(AndroidX.Core.View.WindowInsetsCompat.Type.SystemBars());
        return RootView.Height - (bottomInsets?.Bottom ?? 0) - offset;
    }
    protected override void DispatchVisibilityChanged(AView changedView, [GeneratedEnum] ViewStates visibility) {
        base.DispatchVisibilityChanged(changedView, visibility);
        if (visibility == ViewStates.Visible)
            KeyboardController.Attach();
        else
            KeyboardController.Detach();
    }
    /// <summary>
    /// The handler is removed before the controller is disposed, so no change event reaches this
    /// view afterwards.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(disposing) {
            KeyboardController.KeyboardChanged -= OnKeyboardHeightChanged;
            KeyboardController.Dispose();
            KeyboardController = null;
        }
        base.Dispose(disposing);
    }
    void OnKeyboardHeightChanged(object sender, EventArgs e) {
        KeyboardHeightChanged?.Invoke(this, EventArgs.Empty);
    }
}
