/*
 * Shows content whose generated label is aligned vertically, with an optional icon beside it.
 * TextVerticalAlignment is applied again both when it changes and whenever the content connector
 * swaps its actual view, so a newly made label also gets it. The icon image exists only while Icon
 * is set. Measuring sizes the icon first and gives the content what is left, and arranging pins
 * the icon to its edge and places the content in the remaining rectangle.
 */
using System;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// A border that shows text content in a label it styles itself.
    /// </summary>
    public class DXContentPresenterBase : DXBorder {
        public static readonly BindableProperty TextVerticalAlignmentProperty = new BPRegistrar<DXContentPresenterBase>()
            .Create<TextAlignment>(nameof(TextVerticalAlignment), TextAlignment.Center, (x, ov, nv) => x.UpdateTextView());
        public TextAlignment TextVerticalAlignment {
            get { return (TextAlignment)GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }

        protected override void OnBeforeCtor() {
            base.OnBeforeCtor();
            // The property callback fires only when the value changes, so without this handler a
            // label created later would miss the current setting.
            ContentConnector.ActualViewChanged += (s, e) => UpdateTextView();
        }

        /// <summary>
        /// The label made for text content, or null.
        /// </summary>
        protected Label TextView => ContentConnector.TextView;

        protected virtual void UpdateTextView() {
            // With no label there is nothing to align; the value is applied once a label appears
            // through ActualViewChanged.
            if(TextView == null) return;
            TextView.VerticalTextAlignment = TextVerticalAlignment;
        }
    }

    /// <summary>
    /// Content with an optional icon placed on one side of it.
    /// </summary>
    public class DXContentPresenter : DXContentPresenterBase {
        static readonly BPRegistrar<DXContentPresenter> BP = new BPRegistrar<DXContentPresenter>();
        /// <summary>
        /// Both icon properties go through UpdateIcon, so a colour change reaches an existing image
        /// and is ignored while there is no icon.
        /// </summary>
        public static readonly BindableProperty IconProperty = BP.Create<ImageSource>(nameof(Icon), null, (x, ov, nv) => x.UpdateIcon());
        public static readonly BindableProperty IconColorProperty = BP.Create<Color>(nameof(IconColor), null, (x, ov, nv) => x.UpdateIcon());
        public static readonly BindableProperty IconPlacementProperty = BP.Create<Dock>(nameof(IconPlacement), Dock.Left, (x, ov, nv) => x.InvalidateMeasure());

        public ImageSource Icon {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        /// <summary>
        /// Tints the icon; null shows the image's own colours.
        /// </summary>
        public Color IconColor {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }
        public Dock IconPlacement {
            get { return (Dock)GetValue(IconPlacementProperty); }
            set { SetValue(IconPlacementProperty, value); }
        }

        DXImage iconView;

        /// <summary>
        /// The image showing Icon, or null while there is no icon.
        /// </summary>
        protected DXImage IconView => iconView;
        protected virtual Color ActualIconColor => IconColor;
        /// <summary>
        /// The gap between the icon and the content when both are shown.
        /// </summary>
        protected virtual double ActualIconIndent => 0;

        /// <summary>
        /// Keeps iconView in step with Icon. The image is removed from the visual children when
        /// Icon is null, created and added once when an icon appears, then reused for later
        /// sources. The tint is applied again on every call.
        /// </summary>
        protected void UpdateIcon() {
            if(Icon == null) {
                if(iconView != null) VisualChildrenCore.Remove(iconView);
                iconView = null;
                return;
            }
            if(iconView == null) {
                iconView = new DXImage();
                VisualChildrenCore.Add(iconView);
            }
            iconView.Source = Icon;
            UpdateIconView(iconView);
        }
        protected virtual void UpdateIconView(DXImage icon) {
            icon.TintColor = ActualIconColor;
        }

        bool IsIconHorizontal => IconPlacement == Dock.Left || IconPlacement == Dock.Right;

        protected override Size MeasureCore(Size s) {
            View content = ContentConnector.ActualView;
            // The icon is measured against the whole available size and the content gets the
            // remainder; with no content the result is the icon's size, or zero when there is no
            // icon either.
            Size icon = iconView == null ? Size.Zero : MeasureChild(iconView, s);
            if(content == null) return icon;
            double indent = iconView == null ? 0 : ActualIconIndent;
            if(IsIconHorizontal) {
                // Example: 200×50 available, a 24×24 icon and an indent of 8 leave the content
                // 168×50; content of 100×20 makes the total 24+8+100 = 132 wide and max(24, 20) =
                // 24 high. Math.Max keeps the constraint at zero when the icon is wider than the
                // space.
                Size size = MeasureChild(content, new Size(Math.Max(0, s.Width - icon.Width - indent), s.Height));
                return new Size(icon.Width + indent + size.Width, Math.Max(icon.Height, size.Height));
            } else {
                Size size = MeasureChild(content, new Size(s.Width, Math.Max(0, s.Height - icon.Height - indent)));
                return new Size(Math.Max(icon.Width, size.Width), icon.Height + indent + size.Height);
            }
        }
        /// <summary>
        /// The icon keeps its desired size at its side of the content area, centred across it;
        /// the content takes the rest.
        /// </summary>
        protected override void ArrangeCore(Rect bounds) {
            View content = ContentConnector.ActualView;
            Rect rest = bounds;
            if(iconView != null) {
                Size icon = GetDesiredSize(iconView);
                // The indent is dropped without content, matching MeasureCore, which then returns
                // the icon's size alone.
                double indent = content == null ? 0 : ActualIconIndent;
                // Both coordinates start centred and each case moves one of them to an edge, so
                // the icon stays centred across the other axis; e.g. 40-high bounds and a 24-high
                // Left icon give y = Y + 8.
                double x = bounds.X + (bounds.Width - icon.Width) / 2, y = bounds.Y + (bounds.Height - icon.Height) / 2;
                switch(IconPlacement) {
                    case Dock.Left:
                        x = bounds.X;
                        rest = new Rect(x + icon.Width + indent, bounds.Y, Math.Max(0, bounds.Width - icon.Width - indent), bounds.Height);
                        break;
                    case Dock.Right:
                        x = bounds.Right - icon.Width;
                        rest = new Rect(bounds.X, bounds.Y, Math.Max(0, bounds.Width - icon.Width - indent), bounds.Height);
                        break;
                    case Dock.Top:
                        y = bounds.Y;
                        rest = new Rect(bounds.X, y + icon.Height + indent, bounds.Width, Math.Max(0, bounds.Height - icon.Height - indent));
                        break;
                    // Bottom and any other value land here, just as IsIconHorizontal treats
                    // everything but Left and Right as vertical.
                    default:
                        y = bounds.Bottom - icon.Height;
                        rest = new Rect(bounds.X, bounds.Y, bounds.Width, Math.Max(0, bounds.Height - icon.Height - indent));
                        break;
                }
                ArrangeChild(iconView, new Rect(x, y, icon.Width, icon.Height));
            }
            if(content != null) ArrangeChild(content, rest);
        }
    }
}
