/*
 * Declares the popup's alignment enums and a popup control whose open state is gated by cancelable
 * events. Every request to change IsOpen first passes through CoerceIsOpen, which raises Opening
 * or Closing and may turn the request back. Only a change that survives coercion reaches
 * OnIsOpenChanged, which then raises Opened or Closed. The scrim, shadow, corner, alignment and
 * animation properties are only stored here and are not read by any code in this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Controls {
    /// <summary>
    /// End is another name for Bottom and Fill another name for Stretch.
    /// </summary>
    public enum PopupVerticalAlignment {
        /// <summary>
        /// Center is member 0, so it is also the value of an unset PopupVerticalAlignment field;
        /// the property default names it explicitly anyway.
        /// </summary>
        Center,
        Bottom,
        Stretch,
        /// <summary>
        /// An alias has the same numeric value as the member it names, so a switch on this enum can
        /// list only one of End and Bottom, or only one of Fill and Stretch.
        /// </summary>
        End = Bottom,
        Fill = Stretch
    }

    public enum PopupHorizontalAlignment { Center, Fill }

    /// <summary>
    /// Shows Content over the page while IsOpen is true. Every change of IsOpen, from code, a
    /// binding or the user, first raises Opening or Closing; a handler that sets Cancel keeps the
    /// popup as it was. Content stays a logical child, so its bindings follow the popup's
    /// BindingContext even while it is closed, but it is a visual child only while open.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class DXPopup : View, IVisualTreeElement {
        static readonly BPRegistrar<DXPopup> BP = new BPRegistrar<DXPopup>();

        public static readonly BindableProperty ContentProperty = BP.Create<View>(nameof(Content), changed: (x, ov, nv) => x.OnContentChanged(ov, nv));
        /// <summary>
        /// Coercion runs before the value is stored, so Opening and Closing can veto a change.
        /// TwoWay means a binding with no explicit mode also writes the popup's own changes back to
        /// its source.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty = BP.Create<bool>(nameof(IsOpen),
            coerce: (x, v) => x.CoerceIsOpen(v), changed: (x, ov, nv) => x.OnIsOpenChanged(nv), mode: BindingMode.TwoWay);
        public static readonly BindableProperty AllowScrimProperty = BP.Create(nameof(AllowScrim), true);
        public static readonly BindableProperty ScrimColorProperty = BP.Create<Color>(nameof(ScrimColor));
        public static readonly BindableProperty CloseOnScrimTapProperty = BP.Create(nameof(CloseOnScrimTap), true);
        public static readonly BindableProperty AllowShadowProperty = BP.Create(nameof(AllowShadow), true);
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<CornerRadius>(nameof(CornerRadius));
        public static readonly BindableProperty VerticalAlignmentProperty = BP.Create(nameof(VerticalAlignment), PopupVerticalAlignment.Center);
        public static readonly BindableProperty HorizontalAlignmentProperty = BP.Create(nameof(HorizontalAlignment), PopupHorizontalAlignment.Center);
        /// <summary>
        /// With no default given, the duration starts at TimeSpan.Zero.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty = BP.Create<TimeSpan>(nameof(AnimationDuration));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public bool AllowScrim { get => (bool)GetValue(AllowScrimProperty); set => SetValue(AllowScrimProperty, value); }
        public Color ScrimColor { get => (Color)GetValue(ScrimColorProperty); set => SetValue(ScrimColorProperty, value); }
        public bool CloseOnScrimTap { get => (bool)GetValue(CloseOnScrimTapProperty); set => SetValue(CloseOnScrimTapProperty, value); }
        public bool AllowShadow { get => (bool)GetValue(AllowShadowProperty); set => SetValue(AllowShadowProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public PopupVerticalAlignment VerticalAlignment { get => (PopupVerticalAlignment)GetValue(VerticalAlignmentProperty); set => SetValue(VerticalAlignmentProperty, value); }
        public PopupHorizontalAlignment HorizontalAlignment { get => (PopupHorizontalAlignment)GetValue(HorizontalAlignmentProperty); set => SetValue(HorizontalAlignmentProperty, value); }
        public TimeSpan AnimationDuration { get => (TimeSpan)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }

        public event CancelEventHandler Opening;
        public event EventHandler Opened;
        public event CancelEventHandler Closing;
        public event EventHandler Closed;

        /// <summary>
        /// Example: IsOpen is false and true is requested, so Opening runs; if a handler sets
        /// Cancel, false is returned, the stored value does not change and Opened never fires. A
        /// request equal to the current state returns early, so asking to open an open popup raises
        /// no Opening.
        /// </summary>
        bool CoerceIsOpen(bool value) {
            if(value == IsOpen) return value;
            var args = new CancelEventArgs();
            if(value)
                Opening?.Invoke(this, args);
            else
                Closing?.Invoke(this, args);
            // When the request is cancelled, the negated value is the current state, so nothing
            // changes.
            return args.Cancel ? !value : value;
        }
        /// <summary>
        /// This runs only after a real change, so each Opened or Closed follows an Opening or
        /// Closing that was not cancelled.
        /// </summary>
        void OnIsOpenChanged(bool isOpen) {
            if(isOpen)
                Opened?.Invoke(this, EventArgs.Empty);
            else
                Closed?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Content is moved between logical children whether the popup is open or not, so a
        /// replacement gets its BindingContext immediately.
        /// </summary>
        void OnContentChanged(View oldContent, View newContent) {
            if(oldContent != null) RemoveLogicalChild(oldContent);
            if(newContent != null) AddLogicalChild(newContent);
        }

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            // A closed popup, or one with no Content, reports no visual children.
            return IsOpen && Content != null ? new IVisualTreeElement[] { Content } : Array.Empty<IVisualTreeElement>();
        }
    }
}
