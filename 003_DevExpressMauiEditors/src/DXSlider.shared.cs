/*
 * A single-thumb slider that lays out an active track segment, a remaining track segment,
 * tickmarks and a thumb along a work area, either horizontally or vertically. Value is a two-way
 * bindable property clamped to MinValue..MaxValue. Each change restyles the tickmarks, requests
 * layout and raises the value-changed event, and it animates from the old value unless a pan is in
 * progress. ArrangeCore and the tickmark colouring read the animation's current value when one
 * exists, so the drawn position follows the animation instead of jumping. Tap and pan handlers
 * turn a pointer coordinate on the slider's axis into a value. Appearance, theme, orientation and
 * enabled changes all rerun SetupTrack and SetupThumb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using DevExpress.Maui.Editors.Internal;

namespace DevExpress.Maui.Editors {
    public class DXSlider : DXSliderBase {
        public static readonly BindableProperty ValueProperty;
        public static readonly BindableProperty ThumbAppearanceProperty;

        /// <summary>
        /// The track segment between the start cap and the thumb; track is the segment from the
        /// thumb to the end cap.
        /// </summary>
        DXSliderTrack activeTrack;
        DXSliderTrack track;
        DXSliderThumb thumb;
        /// <summary>
        /// The offset between the current value's position and the press point when the press lands
        /// on the thumb; it is added during a pan so the thumb keeps that offset instead of
        /// snapping its value to the finger.
        /// </summary>
        double tapShift;
        /// <summary>
        /// True while a pan is running, so OnValueChanged skips the value animation and the thumb
        /// follows the finger directly.
        /// </summary>
        bool isPan;
        DXSliderAnimation valueAnimation;

        protected internal DXBorder ActiveTrack { get { return activeTrack; } }
        protected internal DXBorder Track { get { return track; } }
        protected internal DXBorder Thumb { get { return thumb; } }
        protected internal DXSliderAnimation ValueAnimation { get { return valueAnimation; } }

        static DXSlider() {
            var registrator = new BPRegistrar<DXSlider>();
            // Value defaults to 50 and binds two-way, so drags and taps write back to the bound
            // source.
            ValueProperty = registrator.Create<double>("Value", 50, (x, ov, _) => x.OnValueChanged(ov), validate: null, mode: BindingMode.TwoWay);
            ThumbAppearanceProperty = registrator.Create<DXSliderThumbAppearance>("ThumbAppearance", null, (x, ov, nv) => x.OnThumbAppearanceChanged(ov, nv), validate: null, mode: BindingMode.OneWay);
        }
        public DXSlider() {
            activeTrack = new DXSliderTrack(true, true, false);
            VisualChildrenCore.Add(activeTrack);
            track = new DXSliderTrack(false, false, true);
            VisualChildrenCore.Add(track);
            thumb = new DXSliderThumb();
            VisualChildrenCore.Add(thumb);
            // Assigning here runs OnThumbAppearanceChanged, which subscribes to the appearance's
            // property changes; valueAnimation is still null at this point, and the
            // null-conditional calls tolerate that.
            if(ThumbAppearance == null) {
                ThumbAppearance = new DXSliderThumbAppearance();
            }
            valueAnimation = CreateValueAnimation(nameof(Value));

            SetupTrack(activeTrack);
            SetupTrack(track);
            SetupThumb(thumb, ThumbAppearance);

            TapPressed += OnTapPressed;
            Pan += OnPan;
            TapReleased += OnTapReleased;
        }

        public double Value {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public DXSliderThumbAppearance ThumbAppearance {
            get { return (DXSliderThumbAppearance)GetValue(ThumbAppearanceProperty); }
            set { SetValue(ThumbAppearanceProperty, value); }
        }

        /// <summary>
        /// The desired size is the largest of the parts on each axis. Along the slider's axis the
        /// minimum is two caps, the first tickmark or the thumb. Across it, the minimum is the
        /// active track, tickmark or thumb thickness. For example, horizontally with CapLength 4, a
        /// 20x20 thumb, a 2x6 mark and a 0x4 track, the result is width max(8,2,20)=20 and height
        /// max(4,6,20)=20.
        /// </summary>
        protected override Size MeasureCore(Size s) {
            Size sizeActive = MeasureChild(ActiveTrack, s);
            MeasureChild(Track, s);
            Size sizeMark = Size.Zero;
            if(Tickmarks.Count > 0) {
                foreach(DXBorder mark in Tickmarks) {
                    MeasureChild(mark, s);
                }
                // Only the first tickmark's size counts, since every mark is measured against the
                // same constraint.
                sizeMark = MeasureChild(Tickmarks[0], s);
            }
            Size sizeThumb = MeasureChild(thumb, s);
            double maxWidth;
            double maxHeight;
            if(Orientation == StackOrientation.Horizontal) {
                maxWidth = new List<double>() { 2 * TrackAppearance.CapLength, sizeMark.Width, sizeThumb.Width }.Max();
                maxHeight = new List<double>() { sizeActive.Height, sizeMark.Height, sizeThumb.Height }.Max();
            } else {
                maxWidth = new List<double>() { sizeActive.Width, sizeMark.Width, sizeThumb.Width }.Max();
                maxHeight = new List<double>() { 2 * TrackAppearance.CapLength, sizeMark.Height, sizeThumb.Height }.Max();
            }
            return new Size(maxWidth, maxHeight);
        }
        protected override void ArrangeCore(Rect bounds) {
            Size sizeActive = GetDesiredSize(ActiveTrack);
            Size sizeTrack = GetDesiredSize(Track);
            Size sizeThumb = GetDesiredSize(thumb);
            double sideLength = TrackAppearance.CapLength;
            double sidesToCenter = sizeThumb.Width / 2;
            double halfHeight = sizeThumb.Height / 2;
            double margin = ThumbAppearance.SideMargin;

            if(Orientation == StackOrientation.Horizontal) {
                // Reserving the larger of the cap and half the thumb keeps the thumb inside bounds
                // at the minimum and maximum values.
                double originX = Math.Max(sideLength, sidesToCenter);
                WorkAreaAbsoluteStart = bounds.X + originX;
                WorkAreaLength = bounds.Width - 2 * originX;
                // For example, with bounds X 0 and width 200, cap 4, a 20-wide thumb and margin 2,
                // originX is 10, the work area runs from 10 with length 180. If valueLength is 90,
                // the active track spans 6..88, the thumb spans 90..110 and the track spans
                // 112..194, leaving a margin-wide gap on each side of the thumb.
                double valueLength = GetTrackLengthForValue(valueAnimation?.CurrentValue ?? Value);

                Point positionActive = new Point(WorkAreaAbsoluteStart - sideLength, bounds.Y + bounds.Height / 2 - sizeTrack.Height / 2);
                sizeActive.Width = sideLength + valueLength - margin - sidesToCenter;

                Point positionTrack = new Point(WorkAreaAbsoluteStart + valueLength + sidesToCenter + margin, positionActive.Y);
                sizeTrack.Width = WorkAreaLength - valueLength - sidesToCenter - margin + sideLength;

                Point positionThumb = new Point(WorkAreaAbsoluteStart + valueLength - sidesToCenter, bounds.Y + bounds.Height / 2 - halfHeight);

                ArrangeChild(ActiveTrack, new Rect(positionActive, sizeActive));
                ArrangeChild(Track, new Rect(positionTrack, sizeTrack));
                // Tickmarks are arranged before the thumb, and this order is repeated in the
                // vertical branch.
                ArrangeTickmarks(bounds);
                ArrangeChild(thumb, new Rect(positionThumb, sizeThumb));
            } else {
                // Vertical layout measures values upward from the bottom, so WorkAreaAbsoluteStart
                // is near the bottom edge and every position subtracts valueLength.
                double originY = Math.Max(sideLength, halfHeight);
                WorkAreaAbsoluteStart = bounds.Y + bounds.Height - originY;
                WorkAreaLength = bounds.Height - 2 * originY;
                double valueLength = GetTrackLengthForValue(valueAnimation?.CurrentValue ?? Value);

                Point positionActive = new Point(bounds.X + bounds.Width / 2 - sizeActive.Width / 2, WorkAreaAbsoluteStart - valueLength + halfHeight + margin);
                // The active segment extends from margin below the thumb down to one cap below the
                // work-area start.
                sizeActive.Height = valueLength - halfHeight - margin + sideLength;

                // The track starts one cap above the top of the work area and ends margin above
                // the thumb.
                Point positionTrack = new Point(positionActive.X, WorkAreaAbsoluteStart - WorkAreaLength - sideLength);
                sizeTrack.Height = WorkAreaLength - valueLength - halfHeight - margin + sideLength;

                Point positionThumb = new Point(bounds.X + bounds.Width / 2 - sidesToCenter, WorkAreaAbsoluteStart - valueLength - halfHeight);

                ArrangeChild(ActiveTrack, new Rect(positionActive, sizeActive));
                ArrangeChild(Track, new Rect(positionTrack, sizeTrack));
                ArrangeTickmarks(bounds);
                ArrangeChild(thumb, new Rect(positionThumb, sizeThumb));
            }
        }
        protected override void OnIsEnabledChanged() {
            base.OnIsEnabledChanged();
            SetupTrack(activeTrack);
            SetupTrack(track);
            SetupThumb(thumb, ThumbAppearance);
        }
        protected override void OnOrientationChanged() {
            base.OnOrientationChanged();
            SetupTrack(activeTrack);
            SetupTrack(track);
            SetupThumb(thumb, ThumbAppearance);
            // Orientation swaps the axes that MeasureCore uses, so the size must be recomputed and
            // not only restyled.
            InvalidateMeasure(false);
        }
        protected override void OnAnimationDurationChanged() {
            base.OnAnimationDurationChanged();
            if(valueAnimation != null) {
                // The duration is converted to whole milliseconds, and any fractional part is
                // truncated by the cast.
                valueAnimation.Length = (uint)AnimationDuration.TotalMilliseconds;
            }
        }
        protected override void OnAnimationEasingChanged() {
            base.OnAnimationEasingChanged();
            if(valueAnimation != null) {
                valueAnimation.Easing = AnimationEasing;
            }
        }
        protected override void OnTrackAppearancePropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnTrackAppearancePropertyChanged(sender, e);
            SetupTrack(activeTrack);
            SetupTrack(track);
            InvalidateMeasure(false);
        }
        protected override void OnTrackAppearanceChanged(DXSliderTrackAppearance oldValue, DXSliderTrackAppearance newValue) {
            base.OnTrackAppearanceChanged(oldValue, newValue);
            SetupTrack(activeTrack);
            SetupTrack(track);
            InvalidateMeasure(false);
        }
        protected override void OnMinValueChanged() {
            base.OnMinValueChanged();
            // A narrowed range may leave Value outside it, so it is clamped again; assigning it
            // goes through OnValueChanged.
            Value = CorrectValue(Value, MinValue, MaxValue);
        }
        protected override void OnMaxValueChanged() {
            base.OnMaxValueChanged();
            Value = CorrectValue(Value, MinValue, MaxValue);
        }

        /// <summary>
        /// The clamp here covers values set directly or through a binding, which bypass the
        /// handlers that clamp before assigning.
        /// </summary>
        protected virtual void OnValueChanged(double oldValue) {
            double newValue = CorrectValue(Value, MinValue, MaxValue);
            if(Value != newValue) {
                Value = newValue;
            }
            SetupTickmarksColor();
            InvalidateMeasure(false);
            RaiseValueChanged();
            // The animation runs from the old value to the clamped one, and ArrangeCore reads its
            // CurrentValue on each frame.
            if(!isPan) {
                valueAnimation?.Animate(oldValue, newValue);
            }
        }
        protected virtual void OnThumbAppearanceChanged(DXSliderThumbAppearance oldValue, DXSliderThumbAppearance newValue) {
            if (oldValue != null) {
                oldValue.PropertyChanged -= OnThumbAppearancePropertyChanged;
                LogicalChildrenCore.Remove(oldValue);
            }
            if (newValue != null) {
                newValue.PropertyChanged += OnThumbAppearancePropertyChanged;
                LogicalChildrenCore.Add(newValue);
            }
            SetupThumb(thumb, ThumbAppearance);
            InvalidateMeasure(false);
        }
        protected override void OnThemeChanged() {
            base.OnThemeChanged();
            SetupTrack(activeTrack);
            SetupTrack(track);
            SetupThumb(thumb, ThumbAppearance);
        }
        protected override void SetupTickmarksColor() {
            base.SetupTickmarksColor();
            if(Tickmarks != null) {
                foreach(DXSliderTickmark mark in Tickmarks) {
                    // A mark counts as reached when its value is at or below the displayed value.
                    // For example, with a value of 40, a mark at 40 is reached and a mark at 41 is
                    // not. The animated value is used so colours change as the thumb passes each
                    // mark.
                    SetupTickmarkColor(mark, (mark.Value <= (valueAnimation?.CurrentValue ?? Value)));
                }
            }
        }

        void OnTapPressed(object sender, DXTapEventArgs e) {
            double position = Orientation == StackOrientation.Horizontal ? e.Position.X : e.Position.Y;
            // A press on the thumb only records the offset, while a press elsewhere on the track
            // jumps the value there and clears the offset.
            if(IsPositionInThumb(position, thumb)) {
                // For example, if the current value's position is 100 and the press is at 95,
                // tapShift is 5, so a later pan to 120 maps to position 125.
                tapShift = GetPositionByValue(Value) - position;
            } else {
                Value = CorrectValue(GetValueByPosition(position), MinValue, MaxValue);
                tapShift = 0;
            }
            thumb.IsPressed = true;
            SetupThumb(thumb, ThumbAppearance);
            InvalidateMeasure(false);
        }
        void OnPan(object sender, DXPanEventArgs e) {
            // isPan is set before Value changes so that OnValueChanged does not start a new
            // animation. Stopping any running animation keeps it from overriding the dragged
            // position.
            if(e.StatusType == GestureStatus.Started || e.StatusType == GestureStatus.Running) {
                isPan = true;
                valueAnimation.Stop();
                thumb.IsPressed = true;
                SetupThumb(thumb, ThumbAppearance);
                double position = Orientation == StackOrientation.Horizontal ? e.Position.X : e.Position.Y;
                double newValue = GetValueByPosition(position + tapShift);
                Value = CorrectValue(newValue, MinValue, MaxValue);
            } else if(e.StatusType == GestureStatus.Completed || e.StatusType == GestureStatus.Canceled) {
                isPan = false;
                thumb.IsPressed = false;
                SetupThumb(thumb, ThumbAppearance);
                InvalidateMeasure(false);
            }
        }
        /// <summary>
        /// This clears the pressed state for a tap that never became a pan.
        /// </summary>
        void OnTapReleased(object sender, DXTapEventArgs e) {
            thumb.IsPressed = false;
            SetupThumb(thumb, ThumbAppearance);
            InvalidateMeasure(false);
        }
        /// <summary>
        /// Any change to the current appearance object, such as a size or colour, restyles the
        /// thumb and requests a new measure.
        /// </summary>
        void OnThumbAppearancePropertyChanged(object sender, PropertyChangedEventArgs e) {
            SetupThumb(thumb, ThumbAppearance);
            InvalidateMeasure(false);
        }
    }
}
