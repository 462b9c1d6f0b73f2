/*
 * Connects the cross-platform SimpleButton to the native Android SimpleButton, copying each mapped
 * property onto the native view whenever it changes. Most colors, font, padding, corner and border
 * values are read from the element's ActualAppearance; a few values are read straight from the
 * element, such as pressed and disabled icon colors, pressed background, text, content and
 * alignments. ConnectHandler wires click, touch and icon-change listeners, and DisconnectHandler
 * removes them. Setters that can change the button's measured size finish by calling
 * PlatformSizeChanged so the layout is measured again. The font path keeps the native view's own
 * typeface and size so that a return to the default font can restore them.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Controls.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Thickness = Microsoft.Maui.Thickness;

namespace DevExpress.Maui.Controls.Internal {
    /// <summary>
    /// Each Map method below starts by checking whether the native view is disposed, so a property
    /// change that arrives after the native view has been released does nothing.
    /// </summary>
    public class SimpleButtonHandler : DXViewHandler<SimpleButton, DevExpress.Android.Editors.SimpleButton>, ISimpleButtonHandler {
        /// <summary>
        /// Zero means the native defaults have not been captured yet; UpdateFont fills both fields
        /// together on its first non-default font.
        /// </summary>
        float defaultTextSize;
        global::Android.Graphics.Typeface defaultTypeface;

        /// <summary>
        /// Chained to DXViewMapper so its entries are included as well; each key is a property name
        /// and each entry ignores its second argument and calls the matching Map method on the
        /// handler.
        /// </summary>
        protected static readonly PropertyMapper<SimpleButton, ISimpleButtonHandler> SimpleButtonMapper = new PropertyMapper<SimpleButton, ISimpleButtonHandler>(DXViewMapper) {
            [nameof(DevExpress.Maui.Controls.SimpleButton.BackgroundColor)] = (handler, _) => handler.MapBackgroundColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.DisabledBackgroundColor)] = (handler, _) => handler.MapDisabledBackgroundColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.PressedBackgroundColor)] = (handler, _) => handler.MapPressedBackgroundColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.TextColor)] = (handler, _) => handler.MapTextColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.DisabledTextColor)] = (handler, _) => handler.MapDisabledTextColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.PressedTextColor)] = (handler, _) => handler.MapPressedTextColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.Padding)] = (handler, _) => handler.MapPadding(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.BorderColor)] = (handler, _) => handler.MapBorderColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.PressedBorderColor)] = (handler, _) => handler.MapPressedBorderColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.DisabledBorderColor)] = (handler, _) => handler.MapDisabledBorderColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.CornerRadius)] = (handler, _) => handler.MapCornerRadius(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.BorderThickness)] = (handler, _) => handler.MapBorderThickness(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.CornerMode)] = (handler, _) => handler.MapCornerMode(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.Icon)] = (handler, _) => handler.MapIcon(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.IconColor)] = (handler, _) => handler.MapIconColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.PressedIconColor)] = (handler, _) => handler.MapPressedIconColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.DisabledIconColor)] = (handler, _) => handler.MapDisabledIconColor(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.IconIndent)] = (handler, _) => handler.MapIconIndent(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.IconVisible)] = (handler, _) => handler.MapIconVisible(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.IconHorizontalPosition)] = (handler, _) => handler.MapIconHorizontalPosition(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.FontAttributes)] = (handler, _) => handler.MapFontAttributes(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.FontFamily)] = (handler, _) => handler.MapFontFamily(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.FontSize)] = (handler, _) => handler.MapFontSize(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.ShowShadow)] = (handler, _) => handler.MapShowShadow(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.UseRippleEffect)] = (handler, _) => handler.MapUseRippleEffect(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.IsEnabled)] = (handler, _) => handler.MapIsEnabled(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.Text)] = (handler, _) => handler.MapText(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.Content)] = (handler, _) => handler.MapContent(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.HorizontalContentAlignment)] = (handler, _) => handler.MapHorizontalContentAlignment(),
            [nameof(DevExpress.Maui.Controls.SimpleButton.VerticalContentAlignment)] = (handler, _) => handler.MapVerticalContentAlignment(),
        };

        /// <summary>
        /// Reads the element's current appearance, which most Map methods use for colors, font,
        /// padding, corners and border.
        /// </summary>
        SimpleButtonActualAppearance ActualAppearance { get {
            return this.Element.ActualAppearance;
        } }

        public SimpleButtonHandler() : base(SimpleButtonMapper) { }

        protected override DevExpress.Android.Editors.SimpleButton CreateNativeView() {
            return new DevExpress.Android.Editors.SimpleButton(this.Context);
        }
        /// <summary>
        /// Runs once a native view exists; base.ConnectHandler is called first so Control and
        /// Element are set before the listeners below use them.
        /// </summary>
        protected override void ConnectHandler(DevExpress.Android.Editors.SimpleButton button) {
            base.ConnectHandler(button);
            // Reset so that a newly connected native view has its own default typeface and size
            // captured again, rather than keeping values from an earlier view.
            defaultTextSize = 0.0f;
            // Turning off clipping lets children and drawing, such as a shadow, extend past the
            // padding and bounds.
            Control.SetClipToPadding(false);
            Control.SetClipChildren(false);
            Control.SetOnClickListener(new OnClickListener(Element));
            Control.SetOnTouchListener(new OnTouchListener(Element));
            // Icon changes that are not mapped property changes still reach UpdateIcon through
            // this event; it must be unsubscribed in DisconnectHandler, or the element keeps this
            // handler alive.
            Element.IconPropertyChanged += OnIconPropertyChanged;
        }
        protected override void DisconnectHandler(DevExpress.Android.Editors.SimpleButton button) {
            base.DisconnectHandler(button);
            Control.SetOnClickListener(null);
            Control.SetOnTouchListener(null);
            Element.IconPropertyChanged -= OnIconPropertyChanged;
        }

        /// <summary>
        /// Shared by MapIcon, MapIconVisible and the icon change event: it shows the icon only when
        /// it is visible and not null, and otherwise clears it.
        /// </summary>
        void UpdateIcon() {
            if(this.Control.IsDisposed()) return;
            if(Element.Icon == null) {
                this.Control.Icon = null;
                MauiReflection.VisualElement.PlatformSizeChanged(this.Element);
            }
            if(Element.IconVisible && Element.Icon != null) {
                // The image load is started and not awaited; the native icon is assigned later in
                // the callback, once the image is ready.
                DevExpress.Maui.Core.Internal.ImageConverter.SetPlatformImageAsync(Element.Dispatcher, Element.Icon, (icon) => {
                    // By the time the callback runs the native view may have been released, so a
                    // zero handle means the result is dropped.
                    if(Control != null && Control.Handle != System.IntPtr.Zero) {
                        this.Control.Icon = icon;
                        MauiReflection.VisualElement.PlatformSizeChanged(Element);
                    }
                }).ConfigureAwait(false);
            }
            else {
                // Covers both a hidden icon and a null one; clearing the icon changes the button's
                // size, so layout is notified.
                this.Control.Icon = null;
                MauiReflection.VisualElement.PlatformSizeChanged(this.Element);
            }
        }
        /// <summary>
        /// Builds a Font from the appearance's attributes, family and size, and either applies it
        /// or restores the native defaults.
        /// </summary>
        void UpdateFont() {
            if(this.Control.IsDisposed()) return;
            Font font = FontBuilder.CreateFont(ActualAppearance.FontAttributes, ActualAppearance.FontFamily, ActualAppearance.FontSize);
            // While no font has ever been set, a default font needs no work, and the native view
            // keeps its own style untouched.
            if(font == Font.Default && defaultTextSize == 0.0f) return;
            // First non-default font: the native typeface and size are saved before being
            // overwritten. For example, if the native size is 42 px, then 42 is stored and later
            // put back when the font returns to default.
            if(defaultTextSize == 0.0f) {
                defaultTypeface = this.Control.Typeface;
                defaultTextSize = this.Control.TextSize;
            }
            if(font == Font.Default) {
                Control.Typeface = defaultTypeface;
                // The stored size came from TextSize, which is in pixels, so it is restored in Px
                // and not in Sp.
                Control.SetTextSize(global::Android.Util.ComplexUnitType.Px, defaultTextSize);
            }
            else {
                Control.Typeface = font.ConvertToTypeface(Element);
                // Custom sizes are given in scaled pixels, so they follow the user's font scale
                // setting.
                Control.SetTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
            }
            // A change of font changes the text size and so the button's measured size.
            MauiReflection.VisualElement.PlatformSizeChanged(this.Element);
        }
        void OnIconPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            UpdateIcon();
        }

        /// <summary>
        /// Besides the disposed check, this also guards against a missing Control or Element.
        /// </summary>
        public void MapBackgroundColor() {
            if(this.Control == null || this.Element == null || this.Control.IsDisposed())
                return;
            Control.SetBackgroundColor(ActualAppearance.BackgroundColor.ToAndroidColor());
        }
        public void MapBorderColor() {
            // Colors are passed to the native view as packed int values.
            if(!this.Control.IsDisposed()) this.Control.BorderColor = (int)ActualAppearance.BorderColor.ToAndroidColor();
        }
        public void MapBorderThickness() {
            // Thickness is given in density-independent pixels, like the corner radii, icon indent
            // and padding below.
            if(!this.Control.IsDisposed()) this.Control.SetBorderThickness(global::Android.Util.ComplexUnitType.Dip, (float)ActualAppearance.BorderThickness);
        }
        /// <summary>
        /// A MAUI view set as Content is wrapped in a DXViewContainer so it can sit inside the
        /// native button; null removes any content.
        /// </summary>
        public void MapContent() {
            if(this.Control.IsDisposed())
                return;
            var content = Element.Content;
            Control.ContentView = content == null ? null : new DXViewContainer(this.Context, content, null);
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
        public void MapCornerMode() {
            // CornerMode is read from the element, not from ActualAppearance.
            if(!this.Control.IsDisposed()) this.Control.CornerMode = Element.CornerMode.ToAndroid();
        }
        /// <summary>
        /// Each of the four corners is set on its own, so corners with different radii are kept.
        /// </summary>
        public void MapCornerRadius() {
            if(this.Control.IsDisposed()) return;
            var cornerRadius = ActualAppearance.CornerRadius;
            Control.SetTopLeftCornerRadius(global::Android.Util.ComplexUnitType.Dip, (float)cornerRadius.TopLeft);
            Control.SetTopRightCornerRadius(global::Android.Util.ComplexUnitType.Dip, (float)cornerRadius.TopRight);
            Control.SetBottomLeftCornerRadius(global::Android.Util.ComplexUnitType.Dip, (float)cornerRadius.BottomLeft);
            Control.SetBottomRightCornerRadius(global::Android.Util.ComplexUnitType.Dip, (float)cornerRadius.BottomRight);
        }
        public void MapDisabledBackgroundColor() {
            if(!this.Control.IsDisposed()) this.Control.DisabledBackgroundColor = (int)ActualAppearance.DisabledBackgroundColor.ToAndroidColor();
        }
        public void MapDisabledBorderColor() {
            if(!this.Control.IsDisposed()) this.Control.DisabledBorderColor = (int)ActualAppearance.DisabledBorderColor.ToAndroidColor();
        }
        public void MapDisabledIconColor() {
            // Icon colors go through ToAndroidIconColorDX rather than ToAndroidColor; the disabled
            // and pressed icon colors are read from the element itself.
            if(!this.Control.IsDisposed()) this.Control.DisabledIconColor = (int)Element.DisabledIconColor.ToAndroidIconColorDX();
        }
        public void MapDisabledTextColor() {
            if(!this.Control.IsDisposed()) this.Control.DisabledTextColor = (int)ActualAppearance.DisabledTextColor.ToAndroidColor();
        }
        /// <summary>
        /// Font attributes, family and size all go through UpdateFont, which rebuilds the whole
        /// font from the three current values.
        /// </summary>
        public void MapFontAttributes() {
            UpdateFont();
        }
        public void MapFontFamily() {
            UpdateFont();
        }
        public void MapFontSize() {
            UpdateFont();
        }
        /// <summary>
        /// Start and End map directly; any other TextAlignment value, such as Center or Justify,
        /// falls to Center.
        /// </summary>
        public void MapHorizontalContentAlignment() {
            if(this.Control.IsDisposed()) return;
            switch(Element.HorizontalContentAlignment) {
                case TextAlignment.Start:
                    Control.HorizontalContentAlignment = DXSimpleButtonContentAlignment.Start;
                    break;
                case TextAlignment.End:
                    Control.HorizontalContentAlignment = DXSimpleButtonContentAlignment.End;
                    break;
                default:
                    Control.HorizontalContentAlignment = DXSimpleButtonContentAlignment.Center;
                    break;
            }
        }
        public void MapIcon() {
            UpdateIcon();
        }
        public void MapIconColor() {
            if(!this.Control.IsDisposed()) this.Control.IconColor = (int)ActualAppearance.IconColor.ToAndroidIconColorDX();
        }
        /// <summary>
        /// Left maps to Start and Right to End; any other value leaves the native icon position as
        /// it was.
        /// </summary>
        public void MapIconHorizontalPosition() {
            if(this.Control.IsDisposed()) return;
            switch(Element.IconHorizontalPosition) {
                case IconHorizontalPosition.Left:
                    Control.IconPosition = DXSimpleButtonIconPosition.Start;
                    break;
                case IconHorizontalPosition.Right:
                    Control.IconPosition = DXSimpleButtonIconPosition.End;
                    break;
            }
            // Moving the icon can change the measured size, so layout is notified even when the
            // position was left unchanged.
            MauiReflection.VisualElement.PlatformSizeChanged(this.Element);
        }
        public void MapIconIndent() {
            if(this.Control.IsDisposed()) return;
            Control.SetIconIndent(global::Android.Util.ComplexUnitType.Dip, (float)ActualAppearance.IconIndent);
            MauiReflection.VisualElement.PlatformSizeChanged(this.Element);
        }
        public void MapIconVisible() {
            UpdateIcon();
        }
        /// <summary>
        /// Reads the element's own IsEnabled, which decides whether the native view shows its
        /// normal, pressed or disabled colors.
        /// </summary>
        public void MapIsEnabled() {
            if(!this.Control.IsDisposed()) this.Control.Enabled = Element.IsEnabled;
        }
        public void MapPadding() {
            if(this.Control.IsDisposed()) return;
            var padding = ActualAppearance.Padding;
            // Padding changes the content area and the measured size, so layout is notified after
            // it.
            Control.SetPadding(global::Android.Util.ComplexUnitType.Dip, (float)padding.Left, (float)padding.Top, (float)padding.Right, (float)padding.Bottom);
            MauiReflection.VisualElement.PlatformSizeChanged(this.Element);
        }
        public void MapPressedBackgroundColor() {
            if(this.Control == null || this.Element == null || this.Control.IsDisposed())
                return;
            // Read from the element, not from ActualAppearance.
            Color backgroundColor = Element.PressedBackgroundColor;
            // A null color and Transparent both end up as the Android transparent value, so the
            // native view always receives a defined color.
            this.Control.PressedBackgroundColor = (int)(backgroundColor == DXColor.Transparent || backgroundColor == null ? DXColor.Transparent.ToAndroidColor() : backgroundColor.ToAndroidColor());
        }
        public void MapPressedBorderColor() {
            if(!this.Control.IsDisposed()) this.Control.PressedBorderColor = (int)ActualAppearance.PressedBorderColor.ToAndroidColor();
        }
        public void MapPressedIconColor() {
            if(!this.Control.IsDisposed()) this.Control.PressedIconColor = (int)Element.PressedIconColor.ToAndroidIconColorDX();
        }
        public void MapPressedTextColor() {
            if(!this.Control.IsDisposed()) this.Control.PressedTextColor = (int)ActualAppearance.PressedTextColor.ToAndroidColor();
        }
        public void MapShowShadow() {
            if(!this.Control.IsDisposed()) this.Control.ShowShadow = ActualAppearance.ShowShadow;
        }
        /// <summary>
        /// New text can change the button's width, so layout is notified after it.
        /// </summary>
        public void MapText() {
            if(this.Control.IsDisposed()) return;
            Control.Text = Element.Text;
            MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }
        public void MapTextColor() {
            if(!this.Control.IsDisposed()) this.Control.TextColor = (int)ActualAppearance.TextColor.ToAndroidColor();
        }
        /// <summary>
        /// Ripple on press comes from the element itself, not from ActualAppearance.
        /// </summary>
        public void MapUseRippleEffect() {
            if(!this.Control.IsDisposed()) this.Control.UseRippleEffect = Element.UseRippleEffect;
        }
        /// <summary>
        /// Same mapping as the horizontal case: Start and End map directly, and any other value
        /// becomes Center.
        /// </summary>
        public void MapVerticalContentAlignment() {
            if(this.Control.IsDisposed()) return;
            switch(Element.VerticalContentAlignment) {
                case TextAlignment.Start:
                    Control.VerticalContentAlignment = DXSimpleButtonContentAlignment.Start;
                    break;
                case TextAlignment.End:
                    Control.VerticalContentAlignment = DXSimpleButtonContentAlignment.End;
                    break;
                default:
                    Control.VerticalContentAlignment = DXSimpleButtonContentAlignment.Center;
                    break;
            }
        }
    }
}
