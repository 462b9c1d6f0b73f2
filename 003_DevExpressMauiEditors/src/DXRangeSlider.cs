/*
 * Implements a two-thumb range slider on DXSliderBase. StartValue and EndValue are drawn as three
 * track segments (before, between and after the thumbs) and two thumbs. When one value changes,
 * the other value is passed through CorrectValue with the new value as its bound. Tickmarks are
 * then recolored and layout is invalidated, and unless a drag is running, a per-value animation
 * starts whose CurrentValue ArrangeCore and tickmark coloring read instead of the property. The
 * tap, pan and release handlers share gestureThumb and tapShift, so a tap picks the thumb and the
 * following pan moves only that thumb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using DevExpress.Maui.Editors.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using System.ComponentModel;
using Microsoft.Maui.Animations;
using static DevExpress.Maui.Editors.Internal.ThemeResourcesProvider;

namespace DevExpress.Maui.Editors {
    public class DXRangeSlider : DXSliderBase {
        public static readonly BindableProperty StartValueProperty;
        public static readonly BindableProperty EndValueProperty;
        public static readonly BindableProperty StartThumbAppearanceProperty;
        public static readonly BindableProperty EndThumbAppearanceProperty;

        static DXRangeSlider() {
            var registrator = new BPRegistrar<DXRangeSlider>();

            // Both values bind two-way by default and start at 0 and 100; each change is routed to
            // its own handler with the old value, which becomes the animation's start point.
            StartValueProperty = registrator.Create(nameof(StartValue), 0d,
                (x, ov, _) => x.OnStartValueChanged(ov), coerce: null, validate: null, mode: BindingMode.TwoWay);

            EndValueProperty = registrator.Create(nameof(EndValue), 100d,
                (x, ov, _) => x.OnEndValueChanged(ov), coerce: null, validate: null, mode: BindingMode.TwoWay);

            // The appearances default to null, so the constructor supplies instances; both share
            // one change handler, which re-subscribes and re-applies both thumbs.
            StartThumbAppearanceProperty = registrator.Create(nameof(StartThumbAppearance), defaultValue: (DXSliderThumbAppearance)null,
                (x, ov, nv) => x.OnThumbAppearanceChanged(ov, nv), coerce: null, validate: null, mode: BindingMode.OneWay);

            EndThumbAppearanceProperty = registrator.Create(nameof(EndThumbAppearance), defaultValue: (DXSliderThumbAppearance)null,
                (x, ov, nv) => x.OnThumbAppearanceChanged(ov, nv), coerce: null, validate: null, mode: BindingMode.OneWay);
        }

        DXSliderTrack startTrack;
        DXSliderTrack activeTrack;
        DXSliderTrack endTrack;

        DXSliderThumb startThumb;
        DXSliderThumb endThumb;
        /// <summary>
        /// Thumb chosen by the last tap; OnPan compares against it to decide which value a drag
        /// moves.
        /// </summary>
        DXSliderThumb gestureThumb;
        /// <summary>
        /// Offset between the chosen thumb's center and the tap point, added to each pan position
        /// so a thumb grabbed off-center does not jump under the finger; 0 when the tap landed on
        /// the track.
        /// </summary>
        double tapShift;
        /// <summary>
        /// True while a pan is Started or Running; the value-changed handlers skip animation then,
        /// so the thumb follows the finger directly.
        /// </summary>
        bool isPan;

        DXSliderAnimation startValueAnimation;
        DXSliderAnimation endValueAnimation;

        public DXRangeSlider() {
            startTrack = new DXSliderTrack(false, true, false);
            VisualChildrenCore.Add(startTrack);
            activeTrack = new DXSliderTrack(true, false, false);
            VisualChildrenCore.Add(activeTrack);
            endTrack = new DXSliderTrack(false, false, true);
            VisualChildrenCore.Add(endTrack);

            // The thumbs exist before the appearances are assigned below, because assigning an
            // appearance runs OnThumbAppearanceChanged, which calls SetupThumb on both thumbs.
            startThumb = new DXSliderThumb();
            VisualChildrenCore.Add(startThumb);
            endThumb = new DXSliderThumb();
            VisualChildrenCore.Add(endThumb);

            if(StartThumbAppearance == null) {
                StartThumbAppearance = new DXSliderThumbAppearance();
            }
            if(EndThumbAppearance == null) {
                EndThumbAppearance = new DXSliderThumbAppearance();
            }

            startValueAnimation = CreateValueAnimation(nameof(StartValue));
            endValueAnimation = CreateValueAnimation(nameof(EndValue));
            SetupTrack(startTrack);
            SetupTrack(activeTrack);
            SetupTrack(endTrack);

            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);

            TapPressed += OnTapPressed;
            Pan += OnPan;
            TapReleased += OnTapReleased;
        }

        public double StartValue {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }
        public double EndValue {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }
        public DXSliderThumbAppearance StartThumbAppearance {
            get { return (DXSliderThumbAppearance)GetValue(StartThumbAppearanceProperty); }
            set { SetValue(StartThumbAppearanceProperty, value); }
        }
        public DXSliderThumbAppearance EndThumbAppearance {
            get { return (DXSliderThumbAppearance)GetValue(EndThumbAppearanceProperty); }
            set { SetValue(EndThumbAppearanceProperty, value); }
        }

        protected internal DXBorder StartTrack => startTrack;
        protected internal DXBorder ActiveTrack => activeTrack;
        protected internal DXBorder EndTrack => endTrack;
        protected internal DXBorder StartThumb => startThumb;
        protected internal DXBorder EndThumb => endThumb;
        protected internal DXSliderAnimation StartValueAnimation => startValueAnimation;
        protected internal DXSliderAnimation EndValueAnimation => endValueAnimation;

        #region Measure & Arrange
        /// <summary>
        /// Across the slider the size is the largest of the track, first tickmark and thumbs. Along
        /// it, the track's own length is ignored and the minimum is the larger of both caps and a
        /// thumb. Horizontally, with CapLength 4 and 20-wide thumbs, the width is max(8, 20) = 20.
        /// </summary>
        protected override Size MeasureCore(Size s) {
            var trackSize = MeasureChild(StartTrack, s);
            MeasureChild(ActiveTrack, s);
            MeasureChild(EndTrack, s);
            var maxTickmarkSize = Size.Zero;
            // Every tickmark is measured, but only the first one's size enters the result.
            if(Tickmarks.Count > 0) {
                foreach(var tickmark in Tickmarks) {
                    MeasureChild(tickmark, s);
                }
                maxTickmarkSize = MeasureChild(Tickmarks[0], s);
            }
            var startThumbSize = MeasureChild(startThumb, s);
            var endThumbSize = MeasureChild(endThumb, s);

            double width, height;
            if(Orientation == StackOrientation.Horizontal) {
                width = new List<double>() { 2 * TrackAppearance.CapLength, maxTickmarkSize.Width, startThumbSize.Width, endThumbSize.Width }.Max();
                height = new List<double>() { trackSize.Height, maxTickmarkSize.Height, startThumbSize.Height, endThumbSize.Height }.Max();
            } else {
                width = new List<double>() { trackSize.Width, maxTickmarkSize.Width, startThumbSize.Width, endThumbSize.Width }.Max();
                height = new List<double>() { 2 * TrackAppearance.CapLength, maxTickmarkSize.Height, startThumbSize.Height, endThumbSize.Height }.Max();
            }

            return new Size(width, height);
        }
        /// <summary>
        /// Splits bounds into a work area inset by the larger of the cap length and a thumb's half
        /// size at each end, converts each value to a length inside it, and places segments so each
        /// stops SideMargin short of a thumb edge. The animation's CurrentValue is used while it
        /// runs, so thumbs and tracks move together.
        /// </summary>
        protected override void ArrangeCore(Rect bounds) {
            var startTrackPosition = Point.Zero;
            var activeTrackPosition = Point.Zero;
            var endTrackPosition = Point.Zero;
            var startTrackSize = GetDesiredSize(StartTrack);
            var activeTrackSize = GetDesiredSize(ActiveTrack);
            var endTrackSize = GetDesiredSize(EndTrack);
            var startThumbSize = GetDesiredSize(startThumb);
            var endThumbSize = GetDesiredSize(endThumb);
            var capLength = TrackAppearance.CapLength;
            var startThumbRadiusWidth = startThumbSize.Width / 2;
            var startThumbRadiusHeight = startThumbSize.Height / 2;
            var endThumbRadiusWidth = endThumbSize.Width / 2;
            var endThumbRadiusHeight = endThumbSize.Height / 2;
            var startThumbMargin = StartThumbAppearance.SideMargin;
            var endThumbMargin = EndThumbAppearance.SideMargin;

            Point startThumbPosition, endThumbPosition;
            double startLength, endLength;
            // Horizontal example: X 0, Width 200, cap 4, 20-wide thumbs, margins 2, lengths 40 and
            // 120. The work area is 10 to 190. The start track spans 6 to 38, the start thumb 40
            // to 60, the active track 62 to 118, the end thumb 120 to 140 and the end track 142 to
            // 194.
            if(Orientation == StackOrientation.Horizontal) {
                var startSize = Math.Max(capLength, startThumbRadiusWidth);
                var endSize = Math.Max(capLength, endThumbRadiusWidth);
                WorkAreaAbsoluteStart = bounds.X + startSize;
                WorkAreaLength = bounds.Width - startSize - endSize;
                startLength = GetTrackLengthForValue(startValueAnimation.CurrentValue ?? StartValue);
                endLength = GetTrackLengthForValue(endValueAnimation.CurrentValue ?? EndValue);
                startTrackPosition = new Point(WorkAreaAbsoluteStart - capLength, bounds.Y + bounds.Height / 2 - startTrackSize.Height / 2);
                startTrackSize.Width = capLength + startLength - startThumbMargin - startThumbRadiusWidth;
                activeTrackPosition = new Point(WorkAreaAbsoluteStart + startLength + startThumbRadiusWidth + startThumbMargin, startTrackPosition.Y);
                activeTrackSize.Width = endLength - startLength - startThumbRadiusWidth - startThumbMargin - endThumbRadiusWidth - endThumbMargin;
                endTrackPosition = new Point(WorkAreaAbsoluteStart + endLength + endThumbRadiusWidth + endThumbMargin, startTrackPosition.Y);
                endTrackSize.Width = WorkAreaLength - endLength - endThumbRadiusWidth - endThumbMargin + capLength;
                startThumbPosition = new Point(WorkAreaAbsoluteStart + startLength - startThumbRadiusWidth, bounds.Y + bounds.Height / 2 - startThumbRadiusHeight);
                endThumbPosition = new Point(WorkAreaAbsoluteStart + endLength - endThumbRadiusWidth, bounds.Y + bounds.Height / 2 - endThumbRadiusHeight);
            } else {
                var startSize = Math.Max(capLength, startThumbRadiusHeight);
                var endSize = Math.Max(capLength, endThumbRadiusHeight);
                WorkAreaAbsoluteStart = bounds.Y + bounds.Height - startSize;
                WorkAreaLength = bounds.Height - startSize - endSize;
                startLength = GetTrackLengthForValue(startValueAnimation.CurrentValue ?? StartValue);
                endLength = GetTrackLengthForValue(endValueAnimation.CurrentValue ?? EndValue);
                startTrackPosition = new Point(bounds.X + bounds.Width / 2 - startTrackSize.Width / 2, WorkAreaAbsoluteStart - startLength + startThumbRadiusHeight + startThumbMargin);
                startTrackSize.Height = startLength - startThumbRadiusHeight - startThumbMargin + capLength;
                activeTrackPosition = new Point(startTrackPosition.X, WorkAreaAbsoluteStart - endLength + endThumbRadiusHeight + endThumbMargin);
                activeTrackSize.Height = endLength - startLength - startThumbRadiusHeight - startThumbMargin - endThumbRadiusHeight - endThumbMargin;
                // The end segment begins at the top of the work area minus the cap and runs down
                // to just above the end thumb.
                endTrackPosition = new Point(startTrackPosition.X, WorkAreaAbsoluteStart - WorkAreaLength - capLength);
                endTrackSize.Height = WorkAreaLength - endLength - endThumbRadiusHeight - endThumbMargin + capLength;
                startThumbPosition = new Point(bounds.X + bounds.Width / 2 - startThumbRadiusWidth, WorkAreaAbsoluteStart - startLength - startThumbRadiusHeight);
                endThumbPosition = new Point(bounds.X + bounds.Width / 2 - endThumbRadiusWidth, WorkAreaAbsoluteStart - endLength - endThumbRadiusHeight);
            }

            ArrangeChild(StartTrack, new Rect(startTrackPosition, startTrackSize));
            ArrangeChild(ActiveTrack, new Rect(activeTrackPosition, activeTrackSize));
            ArrangeChild(EndTrack, new Rect(endTrackPosition, endTrackSize));

            // Tickmarks are arranged after the tracks and before the thumbs, keeping the same
            // order the children were added in the constructor.
            ArrangeTickmarks(bounds);

            ArrangeChild(startThumb, new Rect(startThumbPosition, startThumbSize));
            ArrangeChild(endThumb, new Rect(endThumbPosition, endThumbSize));
        }
        #endregion

        #region Properties mutations
        /// <summary>
        /// Enabled state, orientation, theme and track appearance all feed SetupTrack and
        /// SetupThumb, so each of these handlers re-applies every segment and thumb; orientation
        /// and appearance changes also alter sizes and re-measure.
        /// </summary>
        protected override void OnIsEnabledChanged() {
            base.OnIsEnabledChanged();
            SetupTrack(startTrack);
            SetupTrack(activeTrack);
            SetupTrack(endTrack);
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
        }
        protected override void OnOrientationChanged() {
            base.OnOrientationChanged();
            SetupTrack(startTrack);
            SetupTrack(activeTrack);
            SetupTrack(endTrack);
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
            InvalidateMeasure();
        }
        protected override void OnAnimationDurationChanged() {
            base.OnAnimationDurationChanged();
            // The null check covers calls made before the constructor has created the animations;
            // both are created together, so one check guards both.
            if(startValueAnimation != null) {
                startValueAnimation.Length = (uint)AnimationDuration.TotalMilliseconds;
                endValueAnimation.Length = (uint)AnimationDuration.TotalMilliseconds;
            }
        }
        protected override void OnAnimationEasingChanged() {
            base.OnAnimationEasingChanged();
            if(startValueAnimation != null) {
                startValueAnimation.Easing = AnimationEasing;
                endValueAnimation.Easing = AnimationEasing;
            }
        }
        protected override void OnTrackAppearancePropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnTrackAppearancePropertyChanged(sender, e);
            SetupTrack(startTrack);
            SetupTrack(activeTrack);
            SetupTrack(endTrack);
            InvalidateMeasure();
        }
        protected override void OnTrackAppearanceChanged(DXSliderTrackAppearance oldValue, DXSliderTrackAppearance newValue) {
            base.OnTrackAppearanceChanged(oldValue, newValue);
            SetupTrack(startTrack);
            SetupTrack(activeTrack);
            SetupTrack(endTrack);
            InvalidateMeasure();
        }
        /// <summary>
        /// A new range can leave either value outside it; StartValue is corrected first, and its
        /// own handler then corrects EndValue against it.
        /// </summary>
        protected override void OnMinValueChanged() {
            base.OnMinValueChanged();
            StartValue = CorrectValue(StartValue, MinValue, MaxValue);
            EndValue = CorrectValue(EndValue, MinValue, MaxValue);
        }
        protected override void OnMaxValueChanged() {
            base.OnMaxValueChanged();
            StartValue = CorrectValue(StartValue, MinValue, MaxValue);
            EndValue = CorrectValue(EndValue, MinValue, MaxValue);
        }
        /// <summary>
        /// The corrected start becomes the lower bound for EndValue, so moving the start past the
        /// end drags the end with it.
        /// </summary>
        protected virtual void OnStartValueChanged(double oldValue) {
            var correctValue = CorrectValue(StartValue, MinValue, MaxValue);
            if(StartValue != correctValue) {
                StartValue = correctValue;
            }
            EndValue = CorrectValue(EndValue, correctValue, MaxValue);
            SetupTickmarksColor();
            InvalidateMeasure();
            RaiseValueChanged();
            // The animation runs from the old value to the corrected one; during a pan it is
            // skipped so the thumb is not left behind the finger.
            if(!isPan) {
                startValueAnimation?.Animate(oldValue, correctValue);
            }
        }
        /// <summary>
        /// StartValue is corrected with the new end as its upper bound before EndValue itself is
        /// reassigned, so pushing the end below the start moves the start down.
        /// </summary>
        protected virtual void OnEndValueChanged(double oldValue) {
            var correctValue = CorrectValue(EndValue, MinValue, MaxValue);
            StartValue = CorrectValue(StartValue, MinValue, correctValue);
            if(EndValue != correctValue) {
                EndValue = correctValue;
            }
            SetupTickmarksColor();
            InvalidateMeasure();
            RaiseValueChanged();
            if(!isPan) {
                endValueAnimation?.Animate(oldValue, correctValue);
            }
        }
        /// <summary>
        /// The appearance is added as a logical child and its property changes are watched so edits
        /// inside it restyle the thumbs; the old instance is detached first so it no longer
        /// triggers updates.
        /// </summary>
        protected virtual void OnThumbAppearanceChanged(DXSliderThumbAppearance oldValue, DXSliderThumbAppearance newValue) {
            if(oldValue != null) {
                oldValue.PropertyChanged -= OnThumbAppearancePropertyChanged;
                LogicalChildrenCore.Remove(oldValue);
            }
            if(newValue != null) {
                newValue.PropertyChanged += OnThumbAppearancePropertyChanged;
                LogicalChildrenCore.Add(newValue);
            }
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
            InvalidateMeasure();
        }
        protected override void OnThemeChanged() {
            base.OnThemeChanged();
            SetupTrack(startTrack);
            SetupTrack(activeTrack);
            SetupTrack(endTrack);
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
        }
        #endregion

        #region Other methods
        protected override void RebuildTickmarks() {
            base.RebuildTickmarks();
            // With a zero step the base produces no usable set, so a single tickmark at MinValue
            // is added, both to the list and as a visual child.
            if(Tickmarks != null && TickmarkStep == 0) {
                var tickmark = new DXSliderTickmark(MinValue);
                Tickmarks.Add(tickmark);
                VisualChildrenCore.Add(tickmark);
            }
        }
        protected override void SetupTickmarksColor() {
            base.SetupTickmarksColor();
            if(Tickmarks != null) {
                foreach(DXSliderTickmark tickmark in Tickmarks) {
                    // A tickmark is colored as inside the range when it lies between the start and
                    // end values inclusively, using animated values while they run. With start 20
                    // and end 60, tickmarks at 20, 40 and 60 are inside and 80 is not.
                    SetupTickmarkColor(tickmark, tickmark.Value >= (startValueAnimation?.CurrentValue ?? StartValue) && tickmark.Value <= (endValueAnimation?.CurrentValue ?? EndValue));
                }
            }
        }
        void OnTapPressed(object sender, DXTapEventArgs e) {
            var position = Orientation == StackOrientation.Horizontal ? e.Position.X : e.Position.Y;
            // A tap on a thumb grabs it and records tapShift. Otherwise the nearer value by
            // midpoint moves to the tapped point. With start 20 and end 80 the midpoint is 50, so
            // a tap at value 50 moves the start thumb and one at 51 the end thumb.
            if(IsPositionInThumb(position, startThumb)) {
                gestureThumb = startThumb;
                // Example: the thumb center is at 100 and the tap at 95, so tapShift is 5 and a
                // later pan at 120 is read as 125.
                tapShift = GetPositionByValue(StartValue) - position;
            } else if(IsPositionInThumb(position, endThumb)) {
                gestureThumb = endThumb;
                tapShift = GetPositionByValue(EndValue) - position;
            } else {
                var value = GetValueByPosition(position);
                if(value <= StartValue + (EndValue - StartValue) / 2) {
                    gestureThumb = startThumb;
                    // The tapped value is corrected against EndValue, or StartValue below, so a
                    // tap cannot push one thumb past the other.
                    StartValue = CorrectValue(value, MinValue, EndValue);
                } else {
                    gestureThumb = endThumb;
                    EndValue = CorrectValue(value, StartValue, MaxValue);
                }
                tapShift = 0;
            }
            // Only the chosen thumb is marked pressed; both thumbs are re-set up because either
            // may have changed state.
            gestureThumb.IsPressed = true;
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
            InvalidateMeasure();
        }
        void OnPan(object sender, DXPanEventArgs e) {
            if(e.StatusType == GestureStatus.Started || e.StatusType == GestureStatus.Running) {
                isPan = true;
                var position = Orientation == StackOrientation.Horizontal ? e.Position.X : e.Position.Y;
                // The pan position is shifted by tapShift so the value matches the thumb center
                // rather than the finger.
                var value = GetValueByPosition(position + tapShift);
                if(gestureThumb == startThumb) {
                    // Stopping the running animation makes ArrangeCore fall back to the live value
                    // instead of a stale animated one.
                    startValueAnimation.Stop();
                    startThumb.IsPressed = true;
                    SetupThumb(startThumb, StartThumbAppearance);
                    StartValue = CorrectValue(value, MinValue, EndValue);
                } else {
                    endValueAnimation.Stop();
                    endThumb.IsPressed = true;
                    SetupThumb(endThumb, EndThumbAppearance);
                    EndValue = CorrectValue(value, StartValue, MaxValue);
                }
            } else if(e.StatusType == GestureStatus.Completed || e.StatusType == GestureStatus.Canceled) {
                // Clearing isPan on Completed or Canceled re-enables animations for later value
                // changes, and both thumbs drop their pressed look.
                isPan = false;
                startThumb.IsPressed = false;
                endThumb.IsPressed = false;
                SetupThumb(startThumb, StartThumbAppearance);
                SetupThumb(endThumb, EndThumbAppearance);
                InvalidateMeasure();
            }
        }
        /// <summary>
        /// Releasing a tap resets both thumbs, so a tap with no pan still clears the pressed state
        /// set in OnTapPressed.
        /// </summary>
        void OnTapReleased(object sender, DXTapEventArgs e) {
            startThumb.IsPressed = false;
            endThumb.IsPressed = false;
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
            InvalidateMeasure();
        }
        /// <summary>
        /// Any property change inside either appearance re-applies both thumbs and re-measures,
        /// because SideMargin and thumb size feed ArrangeCore.
        /// </summary>
        void OnThumbAppearancePropertyChanged(object sender, PropertyChangedEventArgs e) {
            SetupThumb(startThumb, StartThumbAppearance);
            SetupThumb(endThumb, EndThumbAppearance);
            InvalidateMeasure();
        }
        #endregion
    }
}
