using System;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// Base of the DX views: a border and padding around a content area that derived views
    /// measure (MeasureCore) and arrange (ArrangeCore) themselves, with MAUI's layout calls going
    /// through MeasureOverride and ArrangeOverride, and theme-derived defaults kept in
    /// ActualAppearance.
    /// </summary>
    public class DXViewBase : DXViewBaseCore {
        static readonly BPRegistrar<DXViewBase> BP = new BPRegistrar<DXViewBase>();
        public static readonly BindableProperty BorderColorProperty = BP.Create<Color>(nameof(BorderColor), null);
        public static readonly BindableProperty BorderThicknessProperty = BP.Create<Thickness>(nameof(BorderThickness), Thickness.Zero, (x, ov, nv) => x.InvalidateMeasure());
        public static readonly BindableProperty CornerRadiusProperty = BP.Create<CornerRadius>(nameof(CornerRadius), new CornerRadius(0));
        public static readonly BindableProperty PaddingProperty = BP.Create<Thickness>(nameof(Padding), Thickness.Zero, (x, ov, nv) => x.InvalidateMeasure());

        public Color BorderColor {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        public Thickness BorderThickness {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }
        public CornerRadius CornerRadius {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        public Thickness Padding {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        bool isCtorInitialized;
        DXViewBaseCore.Appearance actualAppearance;

        public DXViewBase() {
            EnsureCtor();
            ThemeConnector = new DXThemeConnector(this);
        }

        protected internal DXThemeConnector ThemeConnector { get; }

        /// <summary>
        /// Runs OnBeforeCtor once, at the start of construction or earlier if a property callback
        /// needs its results first.
        /// </summary>
        protected void EnsureCtor() {
            if(isCtorInitialized) return;
            isCtorInitialized = true;
            OnBeforeCtor();
        }
        protected virtual void OnBeforeCtor() {
        }

        /// <summary>
        /// Created on first use; the defaults are computed then and again on every theme change,
        /// so an Application must exist by the time it is read.
        /// </summary>
        protected DXViewBaseCore.Appearance ActualAppearance {
            get {
                if(actualAppearance == null) {
                    actualAppearance = CreateActualAppearance();
                    UpdateAppearanceDefaultValues();
                }
                return actualAppearance;
            }
        }
        protected virtual DXViewBaseCore.Appearance CreateActualAppearance() {
            return new DXViewBaseCore.Appearance(this);
        }
        /// <summary>
        /// The base view has no themed defaults.
        /// </summary>
        protected virtual void UpdateAppearanceDefaultValues() {
        }
        protected virtual void OnThemeChanged() {
            if(actualAppearance != null) UpdateAppearanceDefaultValues();
        }
        internal void RaiseThemeChanged() {
            OnThemeChanged();
        }

        /// <summary>
        /// The space between the view's edge and its content area.
        /// </summary>
        protected virtual Thickness ActualPadding => Padding;
        protected virtual Thickness ActualBorderThickness => BorderThickness;

        /// <summary>
        /// The content area is what remains inside the margin, the border and the padding; an
        /// explicit size request or the minimum and maximum requests win over the measured size.
        /// </summary>
        protected override Size MeasureOverride(double widthConstraint, double heightConstraint) {
            IView view = this;
            Thickness margin = Margin;
            Thickness inset = Inset;
            double width = widthConstraint - margin.HorizontalThickness;
            double height = heightConstraint - margin.VerticalThickness;
            if(!double.IsNaN(view.Width)) width = Math.Min(width, view.Width);
            if(!double.IsNaN(view.Height)) height = Math.Min(height, view.Height);
            Size content = MeasureCore(new Size(Math.Max(0, width - inset.HorizontalThickness), Math.Max(0, height - inset.VerticalThickness)));
            width = LayoutManager.ResolveConstraints(width, view.Width, content.Width + inset.HorizontalThickness, view.MinimumWidth, view.MaximumWidth);
            height = LayoutManager.ResolveConstraints(height, view.Height, content.Height + inset.VerticalThickness, view.MinimumHeight, view.MaximumHeight);
            return new Size(width + margin.HorizontalThickness, height + margin.VerticalThickness);
        }
        protected override Size ArrangeOverride(Rect bounds) {
            Size size = base.ArrangeOverride(bounds);
            Thickness inset = Inset;
            ArrangeCore(new Rect(inset.Left, inset.Top, Math.Max(0, size.Width - inset.HorizontalThickness), Math.Max(0, size.Height - inset.VerticalThickness)));
            return size;
        }
        Thickness Inset {
            get {
                Thickness padding = ActualPadding, border = ActualBorderThickness;
                return new Thickness(padding.Left + border.Left, padding.Top + border.Top, padding.Right + border.Right, padding.Bottom + border.Bottom);
            }
        }

        /// <summary>
        /// By default the visual children share the content area: the size is the largest child,
        /// and each child is arranged over the whole area.
        /// </summary>
        protected virtual Size MeasureCore(Size s) {
            double width = 0, height = 0;
            foreach(VisualElement child in VisualChildrenCore) {
                Size size = MeasureChild(child, s);
                width = Math.Max(width, size.Width);
                height = Math.Max(height, size.Height);
            }
            return new Size(width, height);
        }
        protected virtual void ArrangeCore(Rect bounds) {
            foreach(VisualElement child in VisualChildrenCore)
                ArrangeChild(child, bounds);
        }

        /// <summary>
        /// A hidden child takes no space.
        /// </summary>
        protected Size MeasureChild(VisualElement child, Size s) {
            if(!child.IsVisible) return Size.Zero;
            return ((IView)child).Measure(s.Width, s.Height);
        }
        /// <summary>
        /// bounds are in this view's coordinates.
        /// </summary>
        protected void ArrangeChild(VisualElement child, Rect bounds) {
            ((IView)child).Arrange(bounds);
        }
        protected Size GetDesiredSize(VisualElement child) {
            return child.DesiredSize;
        }
        /// <summary>
        /// The child's requested size; -1 marks a side with no request.
        /// </summary>
        protected Size GetSizeRequest(VisualElement child) {
            return new Size(child.WidthRequest, child.HeightRequest);
        }
        protected Size GetMaxSizeRequest(VisualElement child) {
            return new Size(child.MaximumWidthRequest, child.MaximumHeightRequest);
        }

        /// <summary>
        /// Invalidates this view's measure and, if asked, each visual child's too, so children
        /// with cached sizes are measured again.
        /// </summary>
        protected void InvalidateMeasure(bool invalidateChildren) {
            if(invalidateChildren) {
                foreach(IView child in VisualChildrenCore)
                    child.InvalidateMeasure();
            }
            InvalidateMeasure();
        }
        internal void InvalidateMeasureFromChild() {
            InvalidateMeasure();
        }

        /// <summary>
        /// Moves the border and background colours to the given ones over length milliseconds.
        /// Without a platform view there is nothing to animate, and a null colour has no
        /// in-between values, so in those cases the colours are set at once.
        /// </summary>
        public void ColorTo(Color borderColor, Color backgroundColor, uint length) {
            Color fromBorder = BorderColor, fromBackground = BackgroundColor;
            if(Handler?.MauiContext == null || length == 0 || fromBorder == null || fromBackground == null || borderColor == null || backgroundColor == null) {
                BorderColor = borderColor;
                BackgroundColor = backgroundColor;
                return;
            }
            this.AbortAnimation(nameof(ColorTo));
            new Animation(t => {
                BorderColor = Lerp(fromBorder, borderColor, t);
                BackgroundColor = Lerp(fromBackground, backgroundColor, t);
            }).Commit(this, nameof(ColorTo), length: length);
        }
        static Color Lerp(Color from, Color to, double t) {
            float f = (float)t;
            return new Color(from.Red + (to.Red - from.Red) * f, from.Green + (to.Green - from.Green) * f, from.Blue + (to.Blue - from.Blue) * f, from.Alpha + (to.Alpha - from.Alpha) * f);
        }
    }
}
