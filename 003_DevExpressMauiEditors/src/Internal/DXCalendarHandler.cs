/*
 * Connects a DXCalendar element to an Android DateEditPicker in both directions. ConnectHandler
 * creates five view providers, hands them to the native control, pushes every property, subscribes
 * to four native events and registers itself as Element.NativeControl, and DisconnectHandler
 * undoes those steps. Property changes arrive by name through UpdateValue and map to one update
 * method each, and each method returns early once the native control is disposed. Native events
 * flow back through SetValueFromRenderer into ActiveViewType, DisplayDate and SelectedDate. The
 * native side counts months from zero, so months gain 1 coming in and lose 1 going out.
 */
namespace DevExpress.Maui.Editors.Internal {
	using System;
	using DevExpress.Android.Editors.Pickers;
	using DevExpress.Android.Editors.Pickers.Providers;
    using DevExpress.Maui.Core.Android.Internal;
    using DevExpress.Maui.Core.Internal;
    using DevExpress.Maui.Controls.Android.Internal;
	using DevExpress.Maui.Editors;
    using Java.Lang;
    public class DXCalendarHandler : DXViewHandler<DXCalendar, DateEditPicker>, IDXCalendarNative {
        /// <summary>
        /// Used only by OnSizeChanged, which wraps each size notification in
        /// DoLockedActionIfNotLocked.
        /// </summary>
        Locker LayoutLocker { get; } = new Locker();
        /// <summary>
        /// Each provider is created in ConnectHandler and also held by Control, so
        /// DisconnectHandler clears the Control reference and disposes and nulls this field.
        /// </summary>
        DayOfWeekViewProvider dayOfWeekViewProvider;
        DayOfMonthViewProvider dayOfMonthViewProvider;
        MonthViewProvider monthViewProvider;
        YearViewProvider yearViewProvider;
        CalendarHeaderViewProvider headerViewProvider;
        protected override DateEditPicker CreateNativeView() {
            return new DateEditPicker(Context);
        }
        /// <summary>
        /// Providers are attached before UpdateAll, and the native events are hooked only after it,
        /// so events the native control raises while initial values are applied are not routed back
        /// to the element.
        /// </summary>
        protected override void ConnectHandler(DateEditPicker nativeView) {
            base.ConnectHandler(nativeView);
            dayOfWeekViewProvider = new DayOfWeekViewProvider(Context, Element);
            Control.DayOfWeekViewProvider = dayOfWeekViewProvider;
            dayOfMonthViewProvider = new DayOfMonthViewProvider(Context, Element);
            Control.DayOfMonthViewProvider = dayOfMonthViewProvider;
            monthViewProvider = new MonthViewProvider(Context, Element);
            Control.MonthViewProvider = monthViewProvider;
            yearViewProvider = new YearViewProvider(Context, Element);
            Control.YearViewProvider = yearViewProvider;
            headerViewProvider = new CalendarHeaderViewProvider(Element);
            Control.HeaderViewProvider = headerViewProvider;
            UpdateAll();
            Control.DayCellTap += OnNativeDayCellTap;
            Control.DisplayYearMonthChanged += OnNativeDisplayYearMonthChanged;
            Control.ActiveViewChanged += OnActiveViewChanged;
            Control.SizeChanged += OnSizeChanged;
            // Set last, after all wiring, so the element calls Update, Rebuild and
            // ResetToDefaultView on a fully connected handler.
            Element.NativeControl = this;
        }
        void OnSizeChanged(object sender, EventArgs e) {
            LayoutLocker.DoLockedActionIfNotLocked(() => {
                // The null check keeps a size notification from reaching PlatformSizeChanged when
                // no element is attached.
                if(Element != null) MauiReflection.VisualElement.PlatformSizeChanged(Element);
            });
        }
        void OnActiveViewChanged(object sender, DateEditPicker.ActiveViewChangedEventArgs e) {
            // The native view type arrives as an int and is cast to the enum; UpdateActiveViewType
            // performs the reverse cast.
            MauiReflection.Element.SetValueFromRenderer(Element, DXCalendar.ActiveViewTypeProperty, (DXCalendarViewType)e.ViewType);
        }
        void OnNativeDisplayYearMonthChanged(object sender, DateEditPicker.DisplayYearMonthChangedEventArgs e) {
            // The displayed month is always stored as day 1, e.g. Year y with ZeroBasedMonth 0
            // becomes the first of January of y.
            MauiReflection.Element.SetValueFromRenderer(Element, DXCalendar.DisplayDateProperty, new DateTime(e.Year, e.ZeroBasedMonth + 1, 1));
        }
        void OnNativeDayCellTap(object sender, DateEditPicker.DayCellTapEventArgs e) {
            // The month is made one-based for the element, and GetDateFromCellIndex returns null
            // for a cell it cannot map, in which case the tap is ignored.
            var date = Element.GetDateFromCellIndex(e.Year, e.ZeroBasedMonth + 1, e.CellIndex);
            if(date == null)
                return;
            if(!Element.IsDisabledDate(e.CellIndex, date.Value)) {
                // Month is turned back to zero-based here because SetSelectedDateFromNative adds 1
                // again.
                SetSelectedDateFromNative(date.Value.Year, date.Value.Month - 1, date.Value.Day);
            }
        }
        /// <summary>
        /// Reverses ConnectHandler: NativeControl is cleared first, events are unhooked, and each
        /// provider is detached from Control before being disposed; base cleanup runs last.
        /// </summary>
        protected override void DisconnectHandler(DateEditPicker nativeView) {
            Element.NativeControl = null;
            Control.DayCellTap -= OnNativeDayCellTap;
            Control.DisplayYearMonthChanged -= OnNativeDisplayYearMonthChanged;
            Control.ActiveViewChanged -= OnActiveViewChanged;
            Control.SizeChanged -= OnSizeChanged;
            Control.DayOfWeekViewProvider = null;
            dayOfWeekViewProvider.Dispose();
            dayOfWeekViewProvider = null;
            Control.DayOfMonthViewProvider = null;
            dayOfMonthViewProvider.Dispose();
            dayOfMonthViewProvider = null;
            Control.MonthViewProvider = null;
            monthViewProvider.Dispose();
            monthViewProvider = null;
            Control.YearViewProvider = null;
            yearViewProvider.Dispose();
            yearViewProvider = null;
            Control.HeaderViewProvider = null;
            headerViewProvider.Dispose();
            headerViewProvider = null;
            base.DisconnectHandler(nativeView);
        }
        protected override void Setup() {
            base.Setup();
             // Turning off padding and child clipping lets the picker's children draw outside its
             // padding area.
             Control.SetClipToPadding(false);
			 Control.SetClipChildren(false);
        }
        public override void UpdateValue(string property) {
            // Property names are matched literally; any name not listed falls to the base handler.
            if(Control.IsDisposed()) return;
            switch(property) {
                case "ActiveViewType":
                    UpdateActiveViewType();
                    break;
                case "HorizontalCellSpacing":
                    UpdateHorizontalCellSpacing();
                    break;
                case "VerticalCellSpacing":
                    UpdateVerticalCellSpacing();
                    break;
                case "DisplayDate":
                    UpdateDisplayDate();
                    break;
                case "FirstDayOfWeek":
                    UpdateFirstDayOfWeek();
                    break;
                case "SelectedDate":
                    UpdateSelectedDate();
                    break;
                case "Padding":
                    UpdatePadding();
                    break;
                case "MinDate":
                    UpdateMinDate();
                    break;
                case "MaxDate":
                    UpdateMaxDate();
                    break;
                case "BackgroundColor":
                    UpdateBackgroundColor();
                    break;
                case "BackwardIconColor":
                    UpdateBackwardIconColor();
                    break;
                case "ForwardIconColor":
                    UpdateForwardIconColor();
                    break;
                case "PressedItemColor":
                    UpdatePressedItemColor();
                    break;
                case "CellMinSize":
                    UpdateCellMinSize();
                    break;
                default:
                    base.UpdateValue(property);
                    break;
            }
        }
        protected override void UpdateAll() {
            if(Control.IsDisposed()) return;
            // The base properties are applied first, then the calendar-specific ones.
            base.UpdateAll();
            UpdateDatePropertiesInRightOrder();
        }
        void UpdateDatePropertiesInRightOrder() {
            // MinDate and MaxDate are set before DisplayDate and SelectedDate, so the native range
            // is in place before the displayed month and selection are applied; ActiveViewType and
            // CellMinSize come last.
            UpdateMinDate();
            UpdateMaxDate();
            UpdateDisplayDate();
            UpdateFirstDayOfWeek();
            UpdateSelectedDate();
            UpdateHorizontalCellSpacing();
            UpdateVerticalCellSpacing();
            UpdateBackgroundColor();
            UpdatePadding();
            UpdateBackwardIconColor();
            UpdateForwardIconColor();
            UpdatePressedItemColor();
            UpdateActiveViewType();
            UpdateCellMinSize();
        }
        void UpdateCellMinSize() {
            if(Control.IsDisposed()) return;
            // The appearance value goes through Context.DXToPixels and the int cast truncates the
            // result, e.g. 10.7 becomes 10.
            Control.CellMinSize = (int)Context.DXToPixels(Element.ActualAppearance.CellMinSize);
        }
        void UpdateActiveViewType() {
            if(Control.IsDisposed()) return;
            // The enum is passed as its underlying int, matching the cast in OnActiveViewChanged.
            Control.SwitchToViewType((int)Element.ActiveViewType);
        }
        void UpdateHorizontalCellSpacing() {
            if(Control.IsDisposed()) return;
            Control.HorizontalCellsSpacing = (int)Context.DXToPixels(Element.ActualAppearance.HorizontalCellSpacing);
        }
        void UpdateVerticalCellSpacing() {
            if(Control.IsDisposed()) return;
            Control.VerticalCellsSpacing = (int)Context.DXToPixels(Element.ActualAppearance.VerticalCellSpacing);
        }
        void UpdateBackwardIconColor() {
            if(Control.IsDisposed()) return;
            // ToAndroidColor gives an Android color, which is cast to its packed int form for the
            // native setter.
            Control.SetPreviousButtonImageColor((int)Element.ActualAppearance.BackwardIconColor.ToAndroidColor());
        }
        void UpdateForwardIconColor() {
            if(Control.IsDisposed()) return;
            Control.SetNextButtonImageColor((int)Element.ActualAppearance.ForwardIconColor.ToAndroidColor());
        }
        void UpdatePressedItemColor() {
            if(Control.IsDisposed()) return;
            Control.SetPressedRippleColorForNavigationButtons((int)Element.ActualAppearance.PressedItemColor.ToAndroidColor());
        }
        void UpdateMinDate() {
            if(Control.IsDisposed()) return;
            var dt = Element.MinDate;
            // .NET months run 1 to 12 and the native ones 0 to 11, so a month of 12 is sent as 11;
            // the day is passed unchanged.
            Control.SetMinDate(dt.Year, dt.Month - 1, dt.Day); ;
        }
        void UpdateMaxDate() {
            if(Control.IsDisposed()) return;
            var dt = Element.MaxDate;
            Control.SetMaxDate(dt.Year, dt.Month - 1, dt.Day);
        }
        void UpdateDisplayDate() {
            if(Control.IsDisposed()) return;
            Control.SetYearMonth(Element.DisplayDate.Year, Element.DisplayDate.Month - 1);
        }
        void UpdateFirstDayOfWeek() {
            if(Control.IsDisposed()) return;
            // No value is passed to the native control here; it is only rebuilt.
            Control.Rebuild();
        }
        void UpdatePadding() {
            if(Control.IsDisposed()) return;
            var rampPadding = Element.ActualAppearance.Padding;
            // Each side is converted and truncated on its own, so sides with different values can
            // round differently.
            Control.SetViewPadding((int)Context.DXToPixels(rampPadding.Left), (int)Context.DXToPixels(rampPadding.Top), (int)Context.DXToPixels(rampPadding.Right), (int)Context.DXToPixels(rampPadding.Bottom));
        }
        void UpdateBackgroundColor() {
            if(Control.IsDisposed()) return;
            Control.SetBackgroundColor(Element.ActualAppearance.BackgroundColor.ToAndroidColor());
        }
        void UpdateSelectedDate() {
            if(Control.IsDisposed()) return;
            // The selected date is not sent to the native control; it is only asked to update.
            Control.Update();
        }
        /// <summary>
        /// Year, month and day come from the native side, while hour, minute, second, millisecond
        /// and Kind come from timePartOfDateTime; the DateTime constructor throws if the day does
        /// not exist in that month.
        /// </summary>
        DateTime GetDateTimeFromNative(DateTime timePartOfDateTime, int year, int zeroBasedMonth, int dayOfMonth) {
            var monthOfYear = zeroBasedMonth + 1;
            return new DateTime(year, monthOfYear, dayOfMonth, timePartOfDateTime.Hour, timePartOfDateTime.Minute, timePartOfDateTime.Second, timePartOfDateTime.Millisecond, timePartOfDateTime.Kind);
        }
        void SetSelectedDateFromNative(int year, int zeroBasedMonth, int dayOfMonth) {
            // Any negative component clears the selection to null instead of building a date.
            if(year > -1 && zeroBasedMonth > -1 && dayOfMonth > -1){
                // The current selection's time of day is kept, e.g. a selection at 14:30 stays at
                // 14:30 on the tapped day; with no selection, DateTime.Today supplies midnight.
                DateTime date = GetDateTimeFromNative(Element.SelectedDate ?? DateTime.Today, year, zeroBasedMonth, dayOfMonth);
                MauiReflection.Element.SetValueFromRenderer(Element, DXCalendar.SelectedDateProperty, date);
            }
            else{
                MauiReflection.Element.SetValueFromRenderer(Element, DXCalendar.SelectedDateProperty, null);
            }
        }
        /// <summary>
        /// These three methods are the entry points the element reaches through NativeControl, and
        /// each does nothing once the native control is disposed.
        /// </summary>
        public void Update() {
            if(Control.IsDisposed()) return;
            Control.Update();
        }
        public void Rebuild() {
            if(Control.IsDisposed()) return;
            Control.Rebuild();
        }
        public void ResetToDefaultView() {
            if(Control.IsDisposed()) return;
            Control.ResetToDefaultView();
        }
    }
}
