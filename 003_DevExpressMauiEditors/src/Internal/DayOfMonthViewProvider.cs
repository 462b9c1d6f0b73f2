/*
 * Supplies native Android calendar cells for the day, month and year views. Each provider turns
 * the native picker's coordinates into a CalendarCellData through DXCalendar. The shared
 * CellViewProvider base then uses that data, with the calendar's cell template and view info, to
 * create, check and update views. Check builds its data lazily through a delegate, while Request
 * and Update build it at once.
 */
using Android.Content;
using DevExpress.Android.Core;
using DevExpress.Android.Editors.Pickers.Providers;
using DevExpress.Maui.Core.Android.Internal;

namespace DevExpress.Maui.Editors.Internal {
    /// <summary>
    /// Of the three providers, only day cells are drawn as circles and only day cells can be
    /// withheld from Request.
    /// </summary>
    internal class DayOfMonthViewProvider : CellViewProvider<SelectableCellViewInfo, CalendarCellData>, IDayOfMonthViewProvider {
        public DayOfMonthViewProvider(Context context, DXCalendar calendar) : base(context, calendar) { }
        protected override Microsoft.Maui.Controls.DataTemplate DataTemplate => Calendar.DayCellTemplate;

        protected override bool IsCircle => true;
        /// <summary>
        /// The native side numbers months from zero and the calendar numbers them from one, so
        /// zeroBasedMonth 0 becomes month 1 for January.
        /// </summary>
        CalendarCellData GetBindingContext(int year, int zeroBasedMonth, int cellIndex) {
            return Calendar.CreateDayCellData(year, zeroBasedMonth + 1, cellIndex);
        }
        protected override SelectableCellViewInfo GetCellViewInfo(CalendarCellData cellDataContext) {
            return Calendar.GetDayCellViewInfo(cellDataContext);
        }

        public bool Check(global::Android.Views.View view, int year, int zeroBasedMonth, int cellIndex) {
            return CheckViewCore(view, () => GetBindingContext(year, zeroBasedMonth, cellIndex));
        }

        public global::Android.Views.View Request(int year, int zeroBasedMonth, int cellIndex) {
            var context = GetBindingContext(year, zeroBasedMonth, cellIndex);
            // A trailing day gets no view and returns null unless ShowTrailingDays is set.
            // Non-trailing days go on to RequestCore.
            if(!IsViewVisible(context)) {
                return null;
            }
            return RequestCore(context);
        }
        public void Update(global::Android.Views.View view, int year, int zeroBasedMonth, int cellIndex) {
            UpdateCore(view, GetBindingContext(year, zeroBasedMonth, cellIndex));
        }

        protected override bool IsViewVisible(CalendarCellData cellDataContext) {
            return !cellDataContext.IsTrailing || Calendar.ShowTrailingDays;
        }
    }

    /// <summary>
    /// Month cells are addressed by year and cellIndex, and Request passes straight to RequestCore
    /// with no visibility check.
    /// </summary>
    internal class MonthViewProvider : CellViewProvider<SelectableCellViewInfo, CalendarCellData>, IMonthViewProvider {
        public MonthViewProvider(Context context, DXCalendar calendar) : base(context, calendar) { }
        protected override Microsoft.Maui.Controls.DataTemplate DataTemplate => Calendar.MonthCellTemplate;
        CalendarCellData GetBindingContext(int year, int cellIndex ) {
            return Calendar.CreateMonthCellData(year, cellIndex);
        }
        protected override SelectableCellViewInfo GetCellViewInfo(CalendarCellData cellDataContext) {
            return Calendar.GetMonthCellViewInfo(cellDataContext);
        }
        public bool Check(global::Android.Views.View view, int year, int cellIndex) {
            return CheckViewCore(view, () => GetBindingContext(year, cellIndex));
        }
        public global::Android.Views.View Request(int year, int cellIndex) {
            return RequestCore(GetBindingContext(year, cellIndex));
        }
        public void Update(global::Android.Views.View view, int year, int cellIndex) {
            UpdateCore(view, GetBindingContext(year, cellIndex));
        }
    }

    /// <summary>
    /// Year cells are addressed by decade and cellIndex, and, as with the month provider, Request
    /// skips any visibility check.
    /// </summary>
    internal class YearViewProvider : CellViewProvider<SelectableCellViewInfo, CalendarCellData>, IYearViewProvider {
        public YearViewProvider(Context context, DXCalendar calendar) : base(context, calendar) { }
        protected override Microsoft.Maui.Controls.DataTemplate DataTemplate => Calendar.YearCellTemplate;
        CalendarCellData GetBindingContext(int decade, int cellIndex ) {
            return Calendar.CreateYearCellData(decade, cellIndex);
        }
        protected override SelectableCellViewInfo GetCellViewInfo(CalendarCellData cellDataContext) {
            return Calendar.GetYearCellViewInfo(cellDataContext);
        }

        public bool Check(global::Android.Views.View view, int decade, int cellIndex) {
            return CheckViewCore(view, () => GetBindingContext(decade, cellIndex));
        }

        public global::Android.Views.View Request(int decade, int cellIndex) {
            return RequestCore(GetBindingContext(decade, cellIndex));
        }
        public void Update(global::Android.Views.View view, int decade, int cellIndex) {
            UpdateCore(view, GetBindingContext(decade, cellIndex));
        } 
    }
}
