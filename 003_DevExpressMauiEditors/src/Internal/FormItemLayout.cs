/*
 * Defines a form item whose parts are held in bindable properties and registered as named child
 * views, plus a separator line that the item creates and owns itself. The parts are an image, a
 * text label, a detail label, main content, inline content and an arrow. Sizing and placement are
 * handed to a CellViewLayoutManager. OnPropertyChanged sends separator settings to the owned
 * DXSeparator, and padding or alignment changes make the item and all its children measure again.
 * Hiding the separator removes it as a child view, and showing it adds the same instance back.
 */
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DevExpress.Maui.Editors.Internal {
    internal class FormItemLayout : FormItemLayoutBase {
        /// <summary>
        /// With these defaults a new item has no parts and shows a black separator 1 unit thick
        /// with no margin. It aligns the arrow to the text but not the image, and its indents and
        /// overlap are zero.
        /// </summary>
        public static readonly BindableProperty ImageContentProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.ImageContent, defaultValue: null);
        public static readonly BindableProperty ImageAlignToTextProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.ImageAlignToText, defaultValue: false);
        public static readonly BindableProperty TextLabelProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.TextLabel, defaultValue: null);
        public static readonly BindableProperty DetailLabelProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.DetailLabel, defaultValue: null);
        public static readonly BindableProperty ContentProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.Content, defaultValue: null);
        public static readonly BindableProperty ArrowContentProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.ArrowContent, defaultValue: null);
        public static readonly BindableProperty ArrowAlignToTextProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.ArrowAlignToText, defaultValue: true);
        public static readonly BindableProperty ShowSeparatorProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.ShowSeparator, defaultValue: true);
        public static readonly BindableProperty SeparatorColorProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.SeparatorColor, defaultValue: Colors.Black);
        public static readonly BindableProperty SeparatorThicknessProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.SeparatorThickness, defaultValue: 1d);
        public static readonly BindableProperty SeparatorMarginProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.SeparatorMargin, defaultValue: Thickness.Zero);
        public static readonly BindableProperty InlineContentProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.InlineContent, defaultValue: null);
        public static readonly BindableProperty VerticalIndentProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.VerticalIndent, defaultValue: 0d);
        public static readonly BindableProperty HorizontalIndentProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.HorizontalIndent, defaultValue: 0d);
        public static readonly BindableProperty TextDetailOverlapProperty = BindingUtils.Instance.CreateBindableProperty((FormItemLayout o) => o.TextDetailOverlap, defaultValue: 0d);

        public FormItemLayout() {
            DisableLayout = true;
            RegisterViewProperty(ImageContentProperty);
            RegisterViewProperty(TextLabelProperty);
            RegisterViewProperty(DetailLabelProperty);
            RegisterViewProperty(ContentProperty);
            RegisterViewProperty(ArrowContentProperty);
            RegisterViewProperty(InlineContentProperty);
            // The separator starts with zero margin, which matches the default of SeparatorMargin;
            // that property is copied to it only when it changes.
            this.separator = new DXSeparator() { Margin = new Thickness(0) };
            // Thickness and color are applied here because OnPropertyChanged runs only on changes,
            // and default values never raise one. Visibility needs no call, since ShowSeparator
            // defaults to true and the separator is registered right after.
            UpdateBottomLineThickness();
            UpdateBottomLineColor();
            UpdateView("Separator", this.separator);
            // Cleared once every view is registered: it was set so that registering them does not
            // trigger layout passes, and a part put in later lays the item out again.
            DisableLayout = false;
        }

        /// <summary>
        /// Created once and kept even while hidden, so showing the separator again or changing its
        /// style reuses this instance.
        /// </summary>
        readonly DXSeparator separator;

        public double VerticalIndent {
            get { return (double)GetValue(VerticalIndentProperty); }
            set { SetValue(VerticalIndentProperty, value); }
        }
        public double HorizontalIndent {
            get { return (double)GetValue(HorizontalIndentProperty); }
            set { SetValue(HorizontalIndentProperty, value); }
        }
        public double TextDetailOverlap {
            get { return (double)GetValue(TextDetailOverlapProperty); }
            set { SetValue(TextDetailOverlapProperty, value); }
        }
        public View ImageContent {
            get { return (View)GetValue(ImageContentProperty); }
            set { SetValue(ImageContentProperty, value); }
        }
        public bool ImageAlignToText {
            get { return (bool)GetValue(ImageAlignToTextProperty); }
            set { SetValue(ImageAlignToTextProperty, value); }
        }
        public Label TextLabel {
            get { return (Label)GetValue(TextLabelProperty); }
            set { SetValue(TextLabelProperty, value); }
        }
        public Label DetailLabel {
            get { return (Label)GetValue(DetailLabelProperty); }
            set { SetValue(DetailLabelProperty, value); }
        }
        public View Content {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        public View InlineContent {
            get { return (View)GetValue(InlineContentProperty); }
            set { SetValue(InlineContentProperty, value); }
        }
        public View ArrowContent {
            get { return (View)GetValue(ArrowContentProperty); }
            set { SetValue(ArrowContentProperty, value); }
        }
        public bool ArrowAlignToText {
            get { return (bool)GetValue(ArrowAlignToTextProperty); }
            set { SetValue(ArrowAlignToTextProperty, value); }
        }
        public bool ShowSeparator {
            get { return (bool)GetValue(ShowSeparatorProperty); }
            set { SetValue(ShowSeparatorProperty, value); }
        }
        public double SeparatorThickness {
            get { return (double)GetValue(SeparatorThicknessProperty); }
            set { SetValue(SeparatorThicknessProperty, value); }
        }
        /// <summary>
        /// Reads the registered child rather than the field, so it returns null while ShowSeparator
        /// is false.
        /// </summary>
        public DXSeparator Separator { get { return GetView("Separator") as DXSeparator; } }
        public Color SeparatorColor {
            get { return (Color)GetValue(SeparatorColorProperty); }
            set { SetValue(SeparatorColorProperty, value); }
        }
        public Thickness SeparatorMargin {
            get { return (Thickness)GetValue(SeparatorMarginProperty); }
            set { SetValue(SeparatorMarginProperty, value); }
        }
        /// <summary>
        /// The base class handles the change first. Separator color, thickness and visibility go
        /// through the UpdateBottomLine methods, while a margin change is only copied to the
        /// separator.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            base.OnPropertyChanged(propertyName);
            switch(propertyName) {
                case "SeparatorColor": UpdateBottomLineColor(); break;
                case "ShowSeparator": UpdateBottomLineVisibility(); break;
                case "SeparatorThickness": UpdateBottomLineThickness(); break;
                case "SeparatorMargin": separator.Margin = SeparatorMargin; break;
                case "Padding":
                case "ImageAlignToText":
                // Padding and the two alignment flags invalidate the item and every child, so no
                // cached child size survives the change.
                case "ArrowAlignToText": InvalidateMeasureWithChildren(); break;
            }
        }
        protected override ILayoutManager CreateLayoutManager() {
            return new CellViewLayoutManager(this);
        }
        /// <summary>
        /// Invalidates the item and then each current child, so the next layout pass measures all
        /// of them anew; a separator that has been removed is no longer a child and is not touched.
        /// </summary>
        void InvalidateMeasureWithChildren() {
            this.InvalidateMeasure();
            foreach(var view in this.Children) {
                view.InvalidateMeasure();
            }
        }
        void UpdateBottomLineColor() {
            // The background and the line color get the same value, so the whole separator area
            // shows one color.
            separator.BackgroundColor = SeparatorColor;
            separator.Color = SeparatorColor;
        }
        void UpdateBottomLineVisibility() {
            if(ShowSeparator) {
                // The check keeps the separator from being registered a second time when it is
                // already a child.
                if(GetView("Separator") == null) {
                    UpdateView("Separator", separator);
                }
            } else {
                // Hiding removes the separator as a child view, so it takes no space and the
                // Separator property returns null.
                UpdateView("Separator", null);
            }
            InvalidateMeasureWithChildren();
        }
        void UpdateBottomLineThickness() {
            // HeightRequest and the line thickness get the same value, so the separator takes up
            // exactly the height it draws; a new thickness makes the item and its children measure
            // again.
            separator.HeightRequest = SeparatorThickness;
            separator.HeightRequest = SeparatorThickness;
            separator.Thickness = SeparatorThickness;
            InvalidateMeasureWithChildren();
        }
    }
}
