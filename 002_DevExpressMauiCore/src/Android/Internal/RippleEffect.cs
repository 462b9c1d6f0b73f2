/*
 * Wraps an Android RippleDrawable that shows pressed feedback for an owner view. The drawable is
 * built lazily with a color state list for the current color. Showing the ripple makes the owner
 * draw and attaches the drawable as its callback so animation frames invalidate it. Hiding resets
 * the state so the ripple fades, and Dispose detaches the drawable and stops the owner from
 * drawing.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace DevExpress.Maui.Core.Android.Internal;

public class RippleEffect : IDisposable {
    /// <summary>
    /// A pressed state and an empty catch-all state. ColorList holds the same color twice, so the
    /// ripple keeps one color in any state.
    /// </summary>
    int[][] StateList { get; } = new int[][] {
        new int[]{ global::Android.Resource.Attribute.StatePressed },
        new int[]{  }
    };
    RippleDrawable rippleDrawable;
    Color rippleColor = Color.Transparent;
    public RippleEffect(View owner) {
        Owner = owner;
        UpdateRippleColor();
    }
    public Color RippleColor {
        get => rippleColor;
        set {
            if(rippleColor == value)
                return;
            rippleColor = value;
            UpdateRippleColor();
        }
    }
    /// <summary>
    /// The black ColorDrawable is the mask, which only limits where the ripple shows. The null
    /// content means nothing is drawn beneath it.
    /// </summary>
    RippleDrawable RippleDrawable => rippleDrawable ?? (rippleDrawable = new global::Android.Graphics.Drawables.RippleDrawable(new global::Android.Content.Res.ColorStateList(StateList, ColorList), null, new ColorDrawable(Color.Black)));
    View Owner { get; set; }
    int[] ColorList { get; set; }
    public void ShowRippleLayer(float touchX, float touchY) {
        // A ViewGroup skips its own drawing by default. Enabling it lets the owner draw the
        // ripple.
        Owner.SetWillNotDraw(false);
        RippleDrawable.Callback = Owner;
        RippleDrawable.SetBounds(0, 0, Owner.Width, Owner.Height);
        RippleDrawable.SetHotspot(touchX, touchY);
        RippleDrawable.SetState(new int[] { global::Android.Resource.Attribute.StatePressed, global::Android.Resource.Attribute.StateEnabled });
    }
    /// <summary>
    /// Without a touch point, the ripple starts from the center of the owner.
    /// </summary>
    public void ShowRippleLayer() {
        var touchX = Owner.Width / 2;
        var touchY = Owner.Height / 2;
        ShowRippleLayer(touchX, touchY);
    }
    public void Draw(Canvas canvas) {
        RippleDrawable.Draw(canvas);
    }
    public void HideRippleLayer() {
        RippleDrawable.SetBounds(0, 0, Owner.Width, Owner.Height);
        // The new state set omits pressed, so the ripple animates out.
        RippleDrawable.SetState(new int[] { global::Android.Resource.Attribute.Enabled });
    }

    public void Dispose() {
        Owner.SetWillNotDraw(true);
        if(rippleDrawable != null) {
            rippleDrawable.Callback = null;
            rippleDrawable.Dispose();
            rippleDrawable = null;
        }
        GC.SuppressFinalize(this);
    }
    void UpdateRippleColor() {
        // Android Color converts to its packed ARGB int, which ColorStateList expects.
        ColorList = new int[] { (int)rippleColor, (int)rippleColor };
        if(rippleDrawable != null)
            rippleDrawable.SetColor(new global::Android.Content.Res.ColorStateList(StateList, ColorList));
    }
}
