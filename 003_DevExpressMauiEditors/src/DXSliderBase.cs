using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// What DXSlider and DXRangeSlider share: the value range, the orientation, the track look,
	/// the tick marks every TickmarkStep from MinValue, and the mapping between values and
	/// positions along the work area (the track between its end caps; vertical sliders grow
	/// upward). The derived sliders lay out their own tracks and thumbs.
	/// </summary>
	public abstract class DXSliderBase : DXViewBase {
		public static readonly BindableProperty MinValueProperty;
		public static readonly BindableProperty MaxValueProperty;
		public static readonly BindableProperty OrientationProperty;
		public static readonly BindableProperty TrackAppearanceProperty;
		public static readonly BindableProperty TickmarkStepProperty;
		public static readonly BindableProperty AnimationDurationProperty;
		public static readonly BindableProperty AnimationEasingProperty;

		static DXSliderBase() {
			var registrar = new BPRegistrar<DXSliderBase>();
			MinValueProperty = registrar.Create(nameof(MinValue), 0d, (x, _, _) => x.OnMinValueChangedCore());
			MaxValueProperty = registrar.Create(nameof(MaxValue), 100d, (x, _, _) => x.OnMaxValueChangedCore());
			OrientationProperty = registrar.Create(nameof(Orientation), StackOrientation.Horizontal, (x, _, _) => x.OnOrientationChanged());
			TrackAppearanceProperty = registrar.Create<DXSliderTrackAppearance>(nameof(TrackAppearance), null, (x, ov, nv) => x.OnTrackAppearanceChangedCore(ov, nv));
			TickmarkStepProperty = registrar.Create(nameof(TickmarkStep), 0d, (x, _, _) => x.UpdateTickmarks());
			AnimationDurationProperty = registrar.Create(nameof(AnimationDuration), TimeSpan.Zero, (x, _, _) => x.OnAnimationDurationChanged());
			AnimationEasingProperty = registrar.Create<Easing>(nameof(AnimationEasing), null, (x, _, _) => x.OnAnimationEasingChanged());
		}

		protected DXSliderBase() {
			Tickmarks = new List<DXSliderTickmark>();
			TrackAppearance = new DXSliderTrackAppearance();
			AnimationDuration = TimeSpan.FromMilliseconds(200);
			AnimationEasing = Easing.CubicOut;
		}

		public double MinValue {
			get { return (double)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}
		public double MaxValue {
			get { return (double)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}
		public StackOrientation Orientation {
			get { return (StackOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
		public DXSliderTrackAppearance TrackAppearance {
			get { return (DXSliderTrackAppearance)GetValue(TrackAppearanceProperty); }
			set { SetValue(TrackAppearanceProperty, value); }
		}
		/// <summary>
		/// The distance between tick marks; zero shows none.
		/// </summary>
		public double TickmarkStep {
			get { return (double)GetValue(TickmarkStepProperty); }
			set { SetValue(TickmarkStepProperty, value); }
		}
		/// <summary>
		/// How long a thumb takes to move to a value set by a tap or from code.
		/// </summary>
		public TimeSpan AnimationDuration {
			get { return (TimeSpan)GetValue(AnimationDurationProperty); }
			set { SetValue(AnimationDurationProperty, value); }
		}
		public Easing AnimationEasing {
			get { return (Easing)GetValue(AnimationEasingProperty); }
			set { SetValue(AnimationEasingProperty, value); }
		}

		public event EventHandler ValueChanged;

		protected List<DXSliderTickmark> Tickmarks { get; }
		/// <summary>
		/// Where value MinValue lies along the slider's axis (the left end, or the bottom end of a
		/// vertical slider), and how long the range is; set by ArrangeCore.
		/// </summary>
		protected double WorkAreaAbsoluteStart { get; set; }
		protected double WorkAreaLength { get; set; }
		protected internal override bool UserInteractionEnabled => true;

		protected static double CorrectValue(double value, double minValue, double maxValue) {
			return Math.Max(minValue, Math.Min(maxValue, value));
		}
		protected void RaiseValueChanged() {
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
		protected DXSliderAnimation CreateValueAnimation(string name) {
			return new DXSliderAnimation(this, name) { Length = (uint)AnimationDuration.TotalMilliseconds, Easing = AnimationEasing };
		}

		/// <summary>
		/// The distance from the start of the work area to a value; zero for an empty range.
		/// </summary>
		protected double GetTrackLengthForValue(double value) {
			double range = MaxValue - MinValue;
			return range <= 0 ? 0 : (value - MinValue) / range * WorkAreaLength;
		}
		protected double GetPositionByValue(double value) {
			double length = GetTrackLengthForValue(value);
			return Orientation == StackOrientation.Horizontal ? WorkAreaAbsoluteStart + length : WorkAreaAbsoluteStart - length;
		}
		/// <summary>
		/// The value at a position along the axis, not yet clamped to the range.
		/// </summary>
		protected double GetValueByPosition(double position) {
			if(WorkAreaLength <= 0)
				return MinValue;
			double length = Orientation == StackOrientation.Horizontal ? position - WorkAreaAbsoluteStart : WorkAreaAbsoluteStart - position;
			return MinValue + length / WorkAreaLength * (MaxValue - MinValue);
		}
		protected bool IsPositionInThumb(double position, DXSliderThumb thumb) {
			Rect bounds = thumb.Bounds;
			return Orientation == StackOrientation.Horizontal
				? position >= bounds.Left && position <= bounds.Right
				: position >= bounds.Top && position <= bounds.Bottom;
		}

		/// <summary>
		/// A track is as thick as TrackAppearance.Thickness across the axis and rounded at the
		/// caps it ends in; the active part takes the active color.
		/// </summary>
		protected void SetupTrack(DXSliderTrack track) {
			if(track == null || TrackAppearance == null)
				return;
			double thickness = TrackAppearance.Thickness;
			bool horizontal = Orientation == StackOrientation.Horizontal;
			track.WidthRequest = horizontal ? -1 : thickness;
			track.HeightRequest = horizontal ? thickness : -1;
			double start = track.HasStartCap ? thickness / 2 : 0, end = track.HasEndCap ? thickness / 2 : 0;
			track.CornerRadius = horizontal ? new CornerRadius(start, end, start, end) : new CornerRadius(end, end, start, start);
			Color color = track.IsActive ? TrackAppearance.ActiveBackgroundColor ?? ThemeResourcesProvider.SliderActiveColor : TrackAppearance.BackgroundColor ?? ThemeResourcesProvider.SliderInactiveColor;
			track.BackgroundColor = IsEnabled ? color : ThemeResourcesProvider.SliderDisabledColor(track.IsActive);
		}
		/// <summary>
		/// A thumb is a circle of the appearance's size; a pressed thumb takes the pressed color.
		/// </summary>
		protected void SetupThumb(DXSliderThumb thumb, DXSliderThumbAppearance appearance) {
			if(thumb == null || appearance == null)
				return;
			thumb.WidthRequest = appearance.Width;
			thumb.HeightRequest = appearance.Height;
			thumb.CornerRadius = Math.Min(appearance.Width, appearance.Height) / 2;
			Color color = appearance.BackgroundColor ?? ThemeResourcesProvider.SliderActiveColor;
			if(thumb.IsPressed && appearance.PressedBackgroundColor != null)
				color = appearance.PressedBackgroundColor;
			thumb.BackgroundColor = IsEnabled ? color : ThemeResourcesProvider.SliderDisabledColor(true);
		}
		protected void SetupTickmarkColor(DXSliderTickmark tickmark, bool isActive) {
			tickmark.BackgroundColor = isActive ? TrackAppearance.ActiveTickmarkColor ?? ThemeResourcesProvider.SliderActiveTickmarkColor : TrackAppearance.TickmarkColor ?? ThemeResourcesProvider.SliderTickmarkColor;
		}
		/// <summary>
		/// Each tick mark is centred on its value's position and on the middle of the cross axis.
		/// </summary>
		protected void ArrangeTickmarks(Rect bounds) {
			foreach(DXSliderTickmark tickmark in Tickmarks) {
				Size size = GetDesiredSize(tickmark);
				double position = GetPositionByValue(tickmark.Value);
				Point origin = Orientation == StackOrientation.Horizontal
					? new Point(position - size.Width / 2, bounds.Y + bounds.Height / 2 - size.Height / 2)
					: new Point(bounds.X + bounds.Width / 2 - size.Width / 2, position - size.Height / 2);
				ArrangeChild(tickmark, new Rect(origin, size));
			}
		}

		/// <summary>
		/// Puts a tick mark at MinValue and every TickmarkStep after it up to MaxValue.
		/// </summary>
		protected virtual void RebuildTickmarks() {
			foreach(DXSliderTickmark tickmark in Tickmarks)
				VisualChildrenCore.Remove(tickmark);
			Tickmarks.Clear();
			if(TickmarkStep <= 0)
				return;
			for(int i = 0; MinValue + i * TickmarkStep <= MaxValue; i++) {
				var tickmark = new DXSliderTickmark(MinValue + i * TickmarkStep);
				Tickmarks.Add(tickmark);
				VisualChildrenCore.Add(tickmark);
			}
		}
		protected virtual void SetupTickmarksColor() {
		}
		protected virtual void OnIsEnabledChanged() {
			SetupTickmarksColor();
		}
		protected virtual void OnOrientationChanged() {
		}
		protected virtual void OnAnimationDurationChanged() {
		}
		protected virtual void OnAnimationEasingChanged() {
		}
		protected virtual void OnTrackAppearancePropertyChanged(object sender, PropertyChangedEventArgs e) {
			SizeTickmarks();
			SetupTickmarksColor();
		}
		protected virtual void OnTrackAppearanceChanged(DXSliderTrackAppearance oldValue, DXSliderTrackAppearance newValue) {
			SizeTickmarks();
			SetupTickmarksColor();
		}
		protected virtual void OnMinValueChanged() {
		}
		protected virtual void OnMaxValueChanged() {
		}
		protected override void OnThemeChanged() {
			base.OnThemeChanged();
			SetupTickmarksColor();
		}
		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
			base.OnPropertyChanged(propertyName);
			if(propertyName == IsEnabledProperty.PropertyName)
				OnIsEnabledChanged();
		}

		internal void OnValueAnimationFrame() {
			SetupTickmarksColor();
			InvalidateMeasure();
		}

		void OnMinValueChangedCore() {
			UpdateTickmarks();
			OnMinValueChanged();
		}
		void OnMaxValueChangedCore() {
			UpdateTickmarks();
			OnMaxValueChanged();
		}
		void UpdateTickmarks() {
			RebuildTickmarks();
			SizeTickmarks();
			SetupTickmarksColor();
			InvalidateMeasure();
		}
		void SizeTickmarks() {
			if(TrackAppearance == null)
				return;
			foreach(DXSliderTickmark tickmark in Tickmarks) {
				tickmark.WidthRequest = tickmark.HeightRequest = TrackAppearance.TickmarkSize;
				tickmark.CornerRadius = TrackAppearance.TickmarkSize / 2;
			}
		}
		/// <summary>
		/// The appearance takes part in the element tree (binding context, resources), and its
		/// property changes restyle the slider.
		/// </summary>
		void OnTrackAppearanceChangedCore(DXSliderTrackAppearance oldValue, DXSliderTrackAppearance newValue) {
			if(oldValue != null) {
				oldValue.PropertyChanged -= OnTrackAppearancePropertyChanged;
				LogicalChildrenCore.Remove(oldValue);
			}
			if(newValue != null) {
				newValue.PropertyChanged += OnTrackAppearancePropertyChanged;
				LogicalChildrenCore.Add(newValue);
			}
			OnTrackAppearanceChanged(oldValue, newValue);
		}
	}

	/// <summary>
	/// Runs a thumb from one value to another. CurrentValue is the value shown meanwhile, and
	/// null while nothing runs; without a platform view there is no animation clock, so the
	/// thumb goes to the new value at once.
	/// </summary>
	public class DXSliderAnimation {
		readonly DXSliderBase owner;
		readonly string name;

		public DXSliderAnimation(DXSliderBase owner, string name) {
			this.owner = owner;
			this.name = name;
		}

		public double? CurrentValue { get; private set; }
		/// <summary>
		/// Milliseconds; zero moves at once.
		/// </summary>
		public uint Length { get; set; }
		public Easing Easing { get; set; }

		public void Animate(double from, double to) {
			Stop();
			if(Length == 0 || from == to || owner.Handler?.MauiContext == null)
				return;
			CurrentValue = from;
			owner.Animate(name, v => {
				CurrentValue = v;
				owner.OnValueAnimationFrame();
			}, from, to, length: Length, easing: Easing, finished: (v, canceled) => {
				CurrentValue = null;
				owner.OnValueAnimationFrame();
			});
		}
		public void Stop() {
			if(CurrentValue == null)
				return;
			owner.AbortAnimation(name);
			CurrentValue = null;
		}
	}

	public class DXSliderThumb : DXBorder {
		public bool IsPressed { get; set; }
	}

	/// <summary>
	/// One part of the track. isActive marks the part that shows the chosen range; hasStartCap
	/// and hasEndCap mark the parts that end the track and are rounded there.
	/// </summary>
	public class DXSliderTrack : DXBorder {
		public DXSliderTrack(bool isActive, bool hasStartCap, bool hasEndCap) {
			IsActive = isActive;
			HasStartCap = hasStartCap;
			HasEndCap = hasEndCap;
		}
		public bool IsActive { get; }
		public bool HasStartCap { get; }
		public bool HasEndCap { get; }
	}

	public class DXSliderTickmark : DXBorder {
		public DXSliderTickmark(double value) {
			Value = value;
		}
		public double Value { get; }
	}

	/// <summary>
	/// The look of the track: its thickness, the length of the rounded caps past both ends of
	/// the range, the colors of the active and inactive parts, and the tick marks.
	/// </summary>
	public class DXSliderTrackAppearance : Element {
		public static readonly BindableProperty ThicknessProperty;
		public static readonly BindableProperty CapLengthProperty;
		public static readonly BindableProperty BackgroundColorProperty;
		public static readonly BindableProperty ActiveBackgroundColorProperty;
		public static readonly BindableProperty TickmarkSizeProperty;
		public static readonly BindableProperty TickmarkColorProperty;
		public static readonly BindableProperty ActiveTickmarkColorProperty;

		static DXSliderTrackAppearance() {
			var registrar = new BPRegistrar<DXSliderTrackAppearance>();
			ThicknessProperty = registrar.Create(nameof(Thickness), 4d);
			CapLengthProperty = registrar.Create(nameof(CapLength), 2d);
			BackgroundColorProperty = registrar.Create<Color>(nameof(BackgroundColor));
			ActiveBackgroundColorProperty = registrar.Create<Color>(nameof(ActiveBackgroundColor));
			TickmarkSizeProperty = registrar.Create(nameof(TickmarkSize), 2d);
			TickmarkColorProperty = registrar.Create<Color>(nameof(TickmarkColor));
			ActiveTickmarkColorProperty = registrar.Create<Color>(nameof(ActiveTickmarkColor));
		}

		public double Thickness {
			get { return (double)GetValue(ThicknessProperty); }
			set { SetValue(ThicknessProperty, value); }
		}
		public double CapLength {
			get { return (double)GetValue(CapLengthProperty); }
			set { SetValue(CapLengthProperty, value); }
		}
		public Color BackgroundColor {
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		public Color ActiveBackgroundColor {
			get { return (Color)GetValue(ActiveBackgroundColorProperty); }
			set { SetValue(ActiveBackgroundColorProperty, value); }
		}
		public double TickmarkSize {
			get { return (double)GetValue(TickmarkSizeProperty); }
			set { SetValue(TickmarkSizeProperty, value); }
		}
		public Color TickmarkColor {
			get { return (Color)GetValue(TickmarkColorProperty); }
			set { SetValue(TickmarkColorProperty, value); }
		}
		public Color ActiveTickmarkColor {
			get { return (Color)GetValue(ActiveTickmarkColorProperty); }
			set { SetValue(ActiveTickmarkColorProperty, value); }
		}
	}

	/// <summary>
	/// The look of a thumb; SideMargin is the gap left between the thumb and the tracks on
	/// either side.
	/// </summary>
	public class DXSliderThumbAppearance : Element {
		public static readonly BindableProperty WidthProperty;
		public static readonly BindableProperty HeightProperty;
		public static readonly BindableProperty SideMarginProperty;
		public static readonly BindableProperty BackgroundColorProperty;
		public static readonly BindableProperty PressedBackgroundColorProperty;

		static DXSliderThumbAppearance() {
			var registrar = new BPRegistrar<DXSliderThumbAppearance>();
			WidthProperty = registrar.Create(nameof(Width), 20d);
			HeightProperty = registrar.Create(nameof(Height), 20d);
			SideMarginProperty = registrar.Create(nameof(SideMargin), 0d);
			BackgroundColorProperty = registrar.Create<Color>(nameof(BackgroundColor));
			PressedBackgroundColorProperty = registrar.Create<Color>(nameof(PressedBackgroundColor));
		}

		public double Width {
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}
		public double Height {
			get { return (double)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}
		public double SideMargin {
			get { return (double)GetValue(SideMarginProperty); }
			set { SetValue(SideMarginProperty, value); }
		}
		public Color BackgroundColor {
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		public Color PressedBackgroundColor {
			get { return (Color)GetValue(PressedBackgroundColorProperty); }
			set { SetValue(PressedBackgroundColorProperty, value); }
		}
	}
}
