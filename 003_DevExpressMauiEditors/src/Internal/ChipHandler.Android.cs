/*
 * Connects a MAUI Chip element to a native Android chip view and copies the element's state onto
 * it, taking most visual values from the element's ActualAppearance. ConnectHandler subscribes to
 * icon notifications and pushes every property once. After that, UpdateValue sends each changed
 * property name to one Assign method, and UpdateAll repeats the full push. Every Assign method
 * returns early if the native control is already disposed. Colors become Android int colors and
 * sizes become pixels; images load asynchronously and are applied in a callback, and templated
 * content is kept in a field so its measure changes can trigger a platform resize.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using DevExpress.Android.Editors;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using AndroidView = Android.Views.View;

namespace DevExpress.Maui.Editors.Internal {
    /// <summary>
    /// Element is the MAUI chip and Control is the native chip created below; every method in this
    /// class reads from the first and writes to the second.
    /// </summary>
    public class ChipHandler : DXViewHandler<Chip, DevExpress.Android.Editors.Chip> {
        /// <summary>
        /// Cached together with defaultLabelTextSize the first time a non-default font is applied,
        /// so the native default can be restored when the element's font returns to Font.Default.
        /// </summary>
        Typeface defaultLabelTypeface;
        /// <summary>
        /// A value of 0 means the native defaults have not been captured yet; AssignFontSettings
        /// relies on this both to skip work and to decide when to cache.
        /// </summary>
        float defaultLabelTextSize;
        /// <summary>
        /// MAUI view built from ContentTemplate. It is kept so its MeasureInvalidated handler can
        /// be detached when the content is replaced, and so IsEnabled changes reach it.
        /// </summary>
        VisualElement content;

        /// <summary>
        /// Resolved appearance values for colors, sizes, padding, fonts and indents; text, icons,
        /// visibility flags and selection are read from Element directly.
        /// </summary>
        ChipActualAppearance ActualAppearance { get => Element.ActualAppearance; }

        /// <summary>
        /// Each native chip gets its own action object, built around the element, and assigns it
        /// before the view is returned.
        /// </summary>
        protected override DevExpress.Android.Editors.Chip CreateNativeView() {
            IChipAction chipAction = new ChipActionImplementation(Element);
            return new DevExpress.Android.Editors.Chip(Context) {
                ChipAction = chipAction
            };
        }

        /// <summary>
        /// The base connection runs first, then the icon event is hooked, then AssignProperties
        /// runs so a freshly created native view starts with the element's full state rather than
        /// waiting for individual property changes.
        /// </summary>
        protected override void ConnectHandler(DevExpress.Android.Editors.Chip nativeView) {
            base.ConnectHandler(nativeView);
            Element.IconPropertyChanged += OnIconPropertyChanged;
            AssignProperties();
        }

        /// <summary>
        /// Removing the handler keeps the element's event from holding on to this handler and
        /// calling into a disconnected native view.
        /// </summary>
        protected override void DisconnectHandler(DevExpress.Android.Editors.Chip nativeView) {
            base.DisconnectHandler(nativeView);
            Element.IconPropertyChanged -= OnIconPropertyChanged;
        }

        /// <summary>
        /// Turning off padding and child clipping lets the chip's content draw into its padding
        /// area and outside child bounds instead of being cut at the edges.
        /// </summary>
        protected override void Setup() {
            base.Setup();
            Control.SetClipToPadding(false);
            Control.SetClipChildren(false);
        }

        /// <summary>
        /// Only the image slot named by the event is reloaded; any other IconType value is ignored.
        /// </summary>
        void OnIconPropertyChanged(object sender, IconPropertyChangedEventArgs<Chip.IconType> e) {
            switch (e.IconType) {
                case Chip.IconType.Icon:
                    AssignIcon();
                    break;
                case Chip.IconType.Check:
                    AssignCheckIcon();
                    break;
                case Chip.IconType.Remove:
                    AssignRemoveIcon();
                    break;
            }
        }

        /// <summary>
        /// Each property name is sent to exactly one Assign method, and names not listed go to the
        /// base handler. For example, a change to "FontSize" calls AssignFontSettings, which
        /// rebuilds the whole font from attributes, family and size together, so those three names
        /// share one case.
        /// </summary>
        public override void UpdateValue(string property) {
            if (Control.IsDisposed())
                return;
            switch (property) {
                case "Text":
                    AssignText();
                    break;
                case "FontAttributes":
                case "FontFamily":
                case "FontSize":
                    AssignFontSettings();
                    break;
                case "IsVisible":
                    UpdateVisibility();
                    break;
                case "BackgroundColor":
                    AssignBackgroundColor();
                    break;
                case "PressedBackgroundColor":
                    AssignPressedBackgroundColor();
                    break;
                case "DisabledBackgroundColor":
                    AssignDisabledBackgroundColor();
                    break;
                case "SelectedBackgroundColor":
                    AssignSelectedBackgroundColor();
                    break;
                case "SelectedDisabledBackgroundColor":
                    AssignSelectedDisabledBackgroundColor();
                    break;
                case "TextColor":
                    AssignTextColor();
                    break;
                case "PressedTextColor":
                    AssignPressedTextColor();
                    break;
                case "DisabledTextColor":
                    AssignDisabledTextColor();
                    break;
                case "SelectedTextColor":
                    AssignSelectedTextColor();
                    break;
                case "SelectedDisabledTextColor":
                    AssignSelectedDisabledTextColor();
                    break;
                case "BorderColor":
                    AssignBorderColor();
                    break;
                case "PressedBorderColor":
                    AssignPressedBorderColor();
                    break;
                case "DisabledBorderColor":
                    AssignDisabledBorderColor();
                    break;
                case "SelectedBorderColor":
                    AssignSelectedBorderColor();
                    break;
                case "SelectedDisabledBorderColor":
                    AssignSelectedDisabledBorderColor();
                    break;
                case "IconColor":
                    AssignIconColor();
                    break;
                case "DisabledIconColor":
                    AssignDisabledIconColor();
                    break;
                case "PressedIconColor":
                    AssignPressedIconColor();
                    break;
                case "SelectedIconColor":
                    AssignSelectedIconColor();
                    break;
                case "SelectedDisabledIconColor":
                    AssignSelectedDisabledIconColor();
                    break;
                case "CheckIconColor":
                    AssignCheckIconColor();
                    break;
                case "DisabledCheckIconColor":
                    AssignDisabledCheckIconColor();
                    break;
                case "PressedCheckIconColor":
                    AssignPressedCheckIconColor();
                    break;
                case "RemoveIconColor":
                    AssignRemoveIconColor();
                    break;
                case "DisabledRemoveIconColor":
                    AssignDisabledRemoveIconColor();
                    break;
                case "PressedRemoveIconColor":
                    AssignPressedRemoveIconColor();
                    break;
                case "SelectedRemoveIconColor":
                    AssignSelectedRemoveIconColor();
                    break;
                case "SelectedDisabledRemoveIconColor":
                    AssignSelectedDisabledRemoveIconColor();
                    break;
                case "BorderThickness":
                    AssignBorderThickness();
                    break;
                case "CornerRadius":
                    AssignCornerRadius();
                    break;
                case "UseRippleEffect":
                    AssignUseRippleEffect();
                    break;
                case "Padding":
                    AssignPadding();
                    break;
                // Both names rebuild the content, because the templated view is requested with the
                // element's current BindingContext.
                case "BindingContext":
                case "ContentTemplate":
                    AssignContent();
                    break;
                case "IconIndent":
                    AssignIconIndent();
                    break;
                case "Icon":
                    AssignIcon();
                    break;
                case "RemoveIcon":
                    AssignRemoveIcon();
                    break;
                case "CheckIcon":
                    AssignCheckIcon();
                    break;
                // Besides the native Checked flag, a selection change also reapplies padding and
                // signals a size change; see AssignIsSelected.
                case "IsSelected":
                    AssignIsSelected();
                    break;
                case "IsIconVisible":
                    AssignIsIconVisible();
                    break;
                case "IsRemoveIconVisible":
                    AssignIsRemoveIconVisible();
                    break;
                case "IsCheckIconVisible":
                    AssignIsCheckIconVisible();
                    break;
                case "VerticalContentAlignment":
                    AssignVerticalContentAlignment();
                    break;
                case "HorizontalContentAlignment":
                    AssignHorizontalContentAlignment();
                    break;
                case "IconSize":
                    AssignIconSize();
                    break;
                case "RoundedIcon":
                    AssignRoundedIcon();
                    break;
                case "IsEnabled":
                    AssignIsEnabled();
                    break;
                default:
                    base.UpdateValue(property);
                    break;
            }
        }

        /// <summary>
        /// Width and height are converted to pixels separately and then cut to int by the cast, so
        /// a converted width of 52.7 becomes 52.
        /// </summary>
        private void AssignIconSize() {
            if (Control.IsDisposed())
                return;
            Control.UpdateIconSize((int)Context.DXToPixels(ActualAppearance.IconSize.Width), (int)Context.DXToPixels(ActualAppearance.IconSize.Height));
        }

        private void AssignRoundedIcon() {
            if (Control.IsDisposed())
                return;
            Control.RoundedIcon = Element.RoundedIcon;
        }

        /// <summary>
        /// The enabled state is also copied to templated content, so that content follows the
        /// chip's disabled state; if there is no content, only the native control changes.
        /// </summary>
        private void AssignIsEnabled() {
            if (Control.IsDisposed())
                return;
            Control.Enabled = Element.IsEnabled;
            if (content != null)
                content.IsEnabled = Element.IsEnabled;
        }

        /// <summary>
        /// Icon colors go through ToAndroidIconColorDX, while background, text and border colors
        /// use ToAndroidColor; in both cases the result is cast to the int color the native
        /// properties take.
        /// </summary>
        void AssignIconColor() {
            if (Control.IsDisposed())
                return;
            Control.EnabledIconColor = (int)ActualAppearance.IconColor.ToAndroidIconColorDX();
        }

        void AssignSelectedIconColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedIconColor = (int)ActualAppearance.SelectedIconColor.ToAndroidIconColorDX();
        }

        void AssignPressedIconColor() {
            if (Control.IsDisposed())
                return;
            Control.PressedIconColor = (int)ActualAppearance.PressedIconColor.ToAndroidIconColorDX();
        }

        void AssignDisabledIconColor() {
            if (Control.IsDisposed())
                return;
            Control.DisabledIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
        }

        void AssignSelectedDisabledIconColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedDisabledIconColor = (int)ActualAppearance.SelectedDisabledIconColor.ToAndroidIconColorDX();
        }

        /// <summary>
        /// The check icon only has enabled, disabled and pressed colors; no selected variants are
        /// pushed for it.
        /// </summary>
        void AssignCheckIconColor() {
            if (Control.IsDisposed())
                return;
            Control.EnabledCheckIconColor = (int)ActualAppearance.CheckIconColor.ToAndroidIconColorDX();
        }

        void AssignDisabledCheckIconColor() {
            if (Control.IsDisposed())
                return;
            Control.DisabledCheckIconColor = (int)ActualAppearance.DisabledCheckIconColor.ToAndroidIconColorDX();
        }

        void AssignPressedCheckIconColor() {
            if (Control.IsDisposed())
                return;
            Control.PressedCheckIconColor = (int)ActualAppearance.PressedCheckIconColor.ToAndroidIconColorDX();
        }

        /// <summary>
        /// The element's remove icon is the native close icon, so each RemoveIcon color goes to the
        /// matching Close property.
        /// </summary>
        void AssignRemoveIconColor() {
            if (Control.IsDisposed())
                return;
            Control.EnabledCloseIconColor = (int)ActualAppearance.RemoveIconColor.ToAndroidIconColorDX();
        }

        void AssignDisabledRemoveIconColor() {
            if (Control.IsDisposed())
                return;
            Control.DisabledCloseIconColor = (int)ActualAppearance.DisabledRemoveIconColor.ToAndroidIconColorDX();
        }

        void AssignPressedRemoveIconColor() {
            if (Control.IsDisposed())
                return;
            Control.PressedCloseIconColor = (int)ActualAppearance.PressedRemoveIconColor.ToAndroidIconColorDX();
        }

        void AssignSelectedRemoveIconColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedCloseIconColor = (int)ActualAppearance.SelectedRemoveIconColor.ToAndroidIconColorDX();
        }

        void AssignSelectedDisabledRemoveIconColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedDisabledCloseIconColor = (int)ActualAppearance.SelectedDisabledRemoveIconColor.ToAndroidIconColorDX();
        }

        /// <summary>
        /// Only a new layout pass is requested here; no native visibility flag is set, so the
        /// visible state comes from layout.
        /// </summary>
        void UpdateVisibility() {
            if (Control.IsDisposed())
                return;
            Control.RequestLayout();
        }

        /// <summary>
        /// A full refresh re-pushes every property through the same path used at connect time.
        /// </summary>
        protected override void UpdateAll() {
            if (Control.IsDisposed())
                return;
            AssignProperties();
        }

        /// <summary>
        /// Icons and content are applied before colors and sizes. Each visibility setter and
        /// AssignIsSelected reapplies padding, so padding is set several times in one pass.
        /// UpdateVisibility comes last so the layout request follows all the other native changes.
        /// </summary>
        void AssignProperties() {
            if (Control.IsDisposed())
                return;
            AssignText();
            AssignIcon();
            AssignRemoveIcon();
            AssignCheckIcon();
            AssignContent();
            AssignBackgroundColor();
            AssignPressedBackgroundColor();
            AssignDisabledBackgroundColor();
            AssignSelectedBackgroundColor();
            AssignSelectedDisabledBackgroundColor();
            AssignTextColor();
            AssignPressedTextColor();
            AssignDisabledTextColor();
            AssignSelectedTextColor();
            AssignSelectedDisabledTextColor();
            AssignIconColor();
            AssignPressedIconColor();
            AssignDisabledIconColor();
            AssignSelectedIconColor();
            AssignSelectedDisabledIconColor();
            AssignCheckIconColor();
            AssignDisabledCheckIconColor();
            AssignPressedCheckIconColor();
            AssignRemoveIconColor();
            AssignPressedRemoveIconColor();
            AssignDisabledRemoveIconColor();
            AssignSelectedRemoveIconColor();
            AssignSelectedDisabledRemoveIconColor();
            AssignBorderColor();
            AssignPressedBorderColor();
            AssignDisabledBorderColor();
            AssignSelectedBorderColor();
            AssignSelectedDisabledBorderColor();
            AssignCornerRadius();
            AssignBorderThickness();
            AssignPadding();
            AssignIconIndent();
            AssignFontSettings();
            AssignUseRippleEffect();
            AssignIsSelected();
            AssignIsIconVisible();
            AssignIsRemoveIconVisible();
            AssignIsCheckIconVisible();
            AssignVerticalContentAlignment();
            AssignHorizontalContentAlignment();
            AssignIconSize();
            AssignRoundedIcon();
            UpdateVisibility();
        }

        /// <summary>
        /// Start maps to 2 and End maps to 3; Center and any other TextAlignment fall to 1.
        /// </summary>
        void AssignHorizontalContentAlignment() {
            if (Control.IsDisposed())
                return;
            Control.HorizontalContentAlignment = Element.HorizontalContentAlignment switch {
                TextAlignment.Start => 2,
                TextAlignment.End => 3,
                _ => 1
            };
        }

        /// <summary>
        /// Same mapping as the horizontal case: Start to 2, End to 3, anything else to 1.
        /// </summary>
        void AssignVerticalContentAlignment() {
            if (Control.IsDisposed())
                return;
            Control.VerticalContentAlignment = Element.VerticalContentAlignment switch {
                TextAlignment.Start => 2,
                TextAlignment.End => 3,
                _ => 1
            };
        }

        /// <summary>
        /// Changing whether the check icon is shown is followed by padding being pushed again.
        /// </summary>
        void AssignIsCheckIconVisible() {
            if (Control.IsDisposed())
                return;
            Control.CheckedIconVisible = Element.IsCheckIconVisible;
            AssignPadding();
        }

        /// <summary>
        /// Changing whether the close icon is shown is followed by padding being pushed again.
        /// </summary>
        void AssignIsRemoveIconVisible() {
            if (Control.IsDisposed())
                return;
            Control.CloseIconVisible = Element.IsRemoveIconVisible;
            AssignPadding();
        }

        /// <summary>
        /// The native icon is shown only when the element has an icon and IsIconVisible is true, so
        /// a null Icon keeps it hidden even with IsIconVisible set; padding is then pushed again.
        /// </summary>
        void AssignIsIconVisible() {
            if (Control.IsDisposed())
                return;
            Control.ChipIconVisible = Element.Icon != null && Element.IsIconVisible;
            AssignPadding();
        }

        /// <summary>
        /// Sets the native checked state, pushes padding again, then signals a platform size change
        /// for the element so MAUI measures the chip again.
        /// </summary>
        void AssignIsSelected() {
            if (Control.IsDisposed())
                return;
            Control.Checked = Element.IsSelected;
            AssignPadding();
            if(Element != null)
                MauiReflection.VisualElement.PlatformSizeChanged(Element);
        }

        /// <summary>
        /// Copies the element's UseRippleEffect flag straight to the native chip.
        /// </summary>
        void AssignUseRippleEffect() {
            if (Control.IsDisposed())
                return;
            Control.UseRippleEffect = Element.UseRippleEffect;
        }

        /// <summary>
        /// A non-null icon is loaded asynchronously on the element's dispatcher and the returned
        /// task is discarded. The callback checks that the control exists and still has a native
        /// handle before using it, and then shows the icon according to IsIconVisible alone, since
        /// an image is now present. A null icon clears the image and hides it at once.
        /// </summary>
        void AssignIcon() {
            if (Control.IsDisposed())
                return;
            if (Element.Icon != null) {
                _ = ImageConverter.SetPlatformImageAsync(Element.Dispatcher, Element.Icon, (icon) => {
                    if (Control != null && Control.Handle != IntPtr.Zero) {
                        Control.ChipIcon = icon;
                        Control.ChipIconVisible = Element.IsIconVisible;
                    }
                }).ConfigureAwait(false);
            } else {
                Control.ChipIcon = null;
                Control.ChipIconVisible = false;
            }
        }

        /// <summary>
        /// Same loading pattern as AssignIcon, but only the image is set; whether the check icon is
        /// shown is handled by AssignIsCheckIconVisible.
        /// </summary>
        void AssignCheckIcon() {
            if (Control.IsDisposed())
                return;
            if (Element.CheckIcon != null) {
                _ = ImageConverter.SetPlatformImageAsync(Element.Dispatcher, Element.CheckIcon, (icon) => {
                    if (Control != null && Control.Handle != IntPtr.Zero)
                        Control.CheckedIcon = icon;
                }).ConfigureAwait(false);
            } else {
                Control.CheckedIcon = null;
            }
        }

        /// <summary>
        /// Same loading pattern for the close icon; a null RemoveIcon clears the native close image
        /// at once, and its visibility stays with AssignIsRemoveIconVisible.
        /// </summary>
        void AssignRemoveIcon() {
            if (Control.IsDisposed())
                return;
            if (Element.RemoveIcon != null) {
                _ = ImageConverter.SetPlatformImageAsync(Element.Dispatcher, Element.RemoveIcon, (icon) => {
                    if (Control != null && Control.Handle != IntPtr.Zero)
                        Control.CloseIcon = icon;
                }).ConfigureAwait(false);
            } else {
                Control.CloseIcon = null;
            }
        }

        /// <summary>
        /// One appearance value drives both indents, so the leading icon and the close icon always
        /// get the same spacing in pixels.
        /// </summary>
        void AssignIconIndent() {
            if (Control.IsDisposed())
                return;
            Control.IconIndent = Context.DXToPixels(ActualAppearance.IconIndent);
            Control.CloseIconIndent = Context.DXToPixels(ActualAppearance.IconIndent);
        }

        /// <summary>
        /// Each side is converted to pixels and cut to int for SetPadding; for example, converted
        /// sides of 10.6, 4, 10.6, 4 become 10, 4, 10, 4.
        /// </summary>
        void AssignPadding() {
            if (Control.IsDisposed())
                return;
            Thickness padding = ActualAppearance.Padding;
            Control.SetPadding((int)Context.DXToPixels(padding.Left), (int)Context.DXToPixels(padding.Top), (int)Context.DXToPixels(padding.Right), (int)Context.DXToPixels(padding.Bottom));
        }

        /// <summary>
        /// Border thickness is passed as converted pixels without an int cast.
        /// </summary>
        void AssignBorderThickness() {
            if (Control.IsDisposed())
                return;
            Control.BorderThickness = Context.DXToPixels(ActualAppearance.BorderThickness);
        }

        /// <summary>
        /// Background, text and border colors for each state are converted with ToAndroidColor and
        /// cast to int for the native color properties.
        /// </summary>
        void AssignBackgroundColor() {
            if (Control.IsDisposed())
                return;
            Control.EnabledBackgroundColor = (int)ActualAppearance.BackgroundColor.ToAndroidColor();
        }

        void AssignTextColor() {
            if (Control.IsDisposed())
                return;
            Control.EnabledTextColor = (int)ActualAppearance.TextColor.ToAndroidColor();
        }

        void AssignBorderColor() {
            if (Control.IsDisposed())
                return;
            Control.EnabledBorderColor = (int)ActualAppearance.BorderColor.ToAndroidColor();
        }

        void AssignPressedBackgroundColor() {
            if (Control.IsDisposed())
                return;
            Control.PressedBackgroundColor = (int)ActualAppearance.PressedBackgroundColor.ToAndroidColor();
        }

        void AssignPressedTextColor() {
            if (Control.IsDisposed())
                return;
            Control.PressedTextColor = (int)ActualAppearance.PressedTextColor.ToAndroidColor();
        }

        void AssignPressedBorderColor() {
            if (Control.IsDisposed())
                return;
            Control.PressedBorderColor = (int)ActualAppearance.PressedBorderColor.ToAndroidColor();
        }

        void AssignDisabledBackgroundColor() {
            if (Control.IsDisposed())
                return;
            Control.DisabledBackgroundColor = (int)ActualAppearance.DisabledBackgroundColor.ToAndroidColor();
        }

        void AssignDisabledTextColor() {
            if (Control.IsDisposed())
                return;
            Control.DisabledTextColor = (int)ActualAppearance.DisabledTextColor.ToAndroidColor();
        }

        void AssignDisabledBorderColor() {
            if (Control.IsDisposed())
                return;
            Control.DisabledBorderColor = (int)ActualAppearance.DisabledBorderColor.ToAndroidColor();
        }

        void AssignSelectedBackgroundColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedBackgroundColor = (int)ActualAppearance.SelectedBackgroundColor.ToAndroidColor();
        }

        void AssignSelectedTextColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedTextColor = (int)ActualAppearance.SelectedTextColor.ToAndroidColor();
        }

        void AssignSelectedBorderColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedBorderColor = (int)ActualAppearance.SelectedBorderColor.ToAndroidColor();
        }

        void AssignSelectedDisabledBackgroundColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedDisabledBackgroundColor = (int)ActualAppearance.SelectedDisabledBackgroundColor.ToAndroidColor();
        }

        void AssignSelectedDisabledTextColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedDisabledTextColor = (int)ActualAppearance.SelectedDisabledTextColor.ToAndroidColor();
        }

        void AssignSelectedDisabledBorderColor() {
            if (Control.IsDisposed())
                return;
            Control.SelectedDisabledBorderColor = (int)ActualAppearance.SelectedDisabledBorderColor.ToAndroidColor();
        }

        /// <summary>
        /// The four corners are converted separately and passed in the order top-left, top-right,
        /// bottom-left, bottom-right.
        /// </summary>
        void AssignCornerRadius() {
            if(Control.IsDisposed())
                return;
            Control.SetCornerRadii(
                Context.DXToPixels(ActualAppearance.CornerRadius.TopLeft),
                Context.DXToPixels(ActualAppearance.CornerRadius.TopRight),
                Context.DXToPixels(ActualAppearance.CornerRadius.BottomLeft),
                Context.DXToPixels(ActualAppearance.CornerRadius.BottomRight));
        }

        /// <summary>
        /// With a template, a new provider is created on each call; it inflates a native view for
        /// the current BindingContext, enables it and maps it back to its MAUI view. Without a
        /// template both stay null, which clears the content. The measure subscription is moved
        /// only when the MAUI content changes, and the native ContentView is replaced, and a size
        /// change signaled, only when the native view differs. For example, setting ContentTemplate
        /// to null unhooks the old content, sets content to null, clears ContentView and triggers a
        /// resize.
        /// </summary>
        void AssignContent() {
            if (Control.IsDisposed())
                return;
            DataTemplate contentTemplate = Element.ContentTemplate;
            AndroidView androidContent = null;
            VisualElement xamarinContent = null;
            if (contentTemplate != null) {
                TemplatedViewProvider templatedView = new TemplatedViewProvider(Element, contentTemplate, true, Context);
                androidContent = templatedView.RequestView(Element.BindingContext);
                templatedView.EnableView(androidContent);
                xamarinContent = templatedView.GetXamarinViewByNative(androidContent);
            }
            if (content != xamarinContent) {
                if (content != null)
                    content.MeasureInvalidated -= OnContentMeasureInvalidated;
                if (xamarinContent != null)
                    xamarinContent.MeasureInvalidated += OnContentMeasureInvalidated;
                content = xamarinContent;
            }
            if (Control.ContentView != androidContent) {
                Control.ContentView = androidContent;
                MauiReflection.VisualElement.PlatformSizeChanged(Element);
            }
        }

        /// <summary>
        /// When the templated content's measure becomes invalid, the chip's platform size is
        /// reported as changed so the chip is measured again around it.
        /// </summary>
        void OnContentMeasureInvalidated(object sender, EventArgs e) => MauiReflection.VisualElement.PlatformSizeChanged(Element);

        /// <summary>
        /// Copies the element's Text straight to the native chip.
        /// </summary>
        void AssignText() {
            if (Control.IsDisposed())
                return;
            Control.Text = Element.Text;
        }

        /// <summary>
        /// The font is rebuilt from all three appearance values on every call. For example, a first
        /// call with FontSize 16 finds nothing cached, so it stores the native typeface and text
        /// size and then applies the new font. A later change back to the default restores those
        /// stored values.
        /// </summary>
        void AssignFontSettings() {
            if (Control.IsDisposed())
                return;
            Font font = FontBuilder.CreateFont(ActualAppearance.FontAttributes, ActualAppearance.FontFamily, ActualAppearance.FontSize);
            // A default font requested before anything was cached needs no work, because the
            // native control still shows its own defaults.
            if (font == Font.Default && defaultLabelTextSize == 0) return;
            // Caching happens only once, because a non-zero size marks the defaults as captured;
            // after that, later fonts cannot overwrite the stored defaults.
            if (defaultLabelTextSize == 0) {
                defaultLabelTypeface = Control.Typeface;
                defaultLabelTextSize = Control.TextSize;
            }
            // A default font restores the cached native values; any other font is converted to a
            // typeface for this element, and its size from GetSize is applied.
            if (font == Font.Default) {
                Control.Typeface = defaultLabelTypeface;
                Control.TextSize = defaultLabelTextSize;
            } else {
                Control.Typeface = font.ConvertToTypeface(Element);
                Control.TextSize = font.GetSize();
            }
        }
    }
}
