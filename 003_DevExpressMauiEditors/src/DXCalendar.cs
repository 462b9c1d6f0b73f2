using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A month calendar. DisplayDate names the month shown and SelectedDate the picked day; each
	/// change of SelectedDate, tapped or set, raises SelectedDateChanged. When the days are laid
	/// out (the shown month, the first day of the week, trailing days or the selection changed)
	/// CustomDayCellAppearance is raised once per shown day so handlers can style it.
	/// The month is shown as its child: a header (previous month, "month year", next month)
	/// and one button per shown day, styled as the handlers said; tapping a day selects it.
	/// </summary>
	public class DXCalendar : View, IVisualTreeElement {
		public static readonly BindableProperty SelectedDateProperty;
		public static readonly BindableProperty DisplayDateProperty;
		public static readonly BindableProperty ActiveViewTypeProperty;
		public static readonly BindableProperty FirstDayOfWeekProperty;
		public static readonly BindableProperty ShowTrailingDaysProperty;
		public static readonly BindableProperty HeaderAppearanceProperty;
		public static readonly BindableProperty DayCellAppearanceProperty;
		public static readonly BindableProperty DayOfWeekCellAppearanceProperty;
		public static readonly BindableProperty MonthCellAppearanceProperty;
		public static readonly BindableProperty YearCellAppearanceProperty;

		static DXCalendar() {
			var registrar = new BPRegistrar<DXCalendar>();
			SelectedDateProperty = registrar.Create<DateTime?>(nameof(SelectedDate), null, (x, ov, nv) => x.OnSelectedDateChanged(ov, nv), mode: BindingMode.TwoWay);
			DisplayDateProperty = registrar.Create(nameof(DisplayDate), DateTime.Today, (x, ov, nv) => x.OnDisplayDateChanged(ov, nv), mode: BindingMode.TwoWay);
			ActiveViewTypeProperty = registrar.Create(nameof(ActiveViewType), DXCalendarViewType.Day, mode: BindingMode.TwoWay);
			FirstDayOfWeekProperty = registrar.Create(nameof(FirstDayOfWeek), CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek, (x, _, _) => x.LayoutDays());
			ShowTrailingDaysProperty = registrar.Create(nameof(ShowTrailingDays), true, (x, _, _) => x.LayoutDays());
			HeaderAppearanceProperty = registrar.Create<CalendarHeaderAppearance>(nameof(HeaderAppearance));
			DayCellAppearanceProperty = registrar.Create<CalendarDayCellAppearance>(nameof(DayCellAppearance));
			DayOfWeekCellAppearanceProperty = registrar.Create<CalendarDayOfWeekCellAppearance>(nameof(DayOfWeekCellAppearance));
			MonthCellAppearanceProperty = registrar.Create<CalendarMonthCellAppearance>(nameof(MonthCellAppearance));
			YearCellAppearanceProperty = registrar.Create<CalendarYearCellAppearance>(nameof(YearCellAppearance));
		}

		readonly VerticalStackLayout month = new VerticalStackLayout();

		public DXCalendar() {
			AddLogicalChild(month);
			LayoutDays();
		}

		public DateTime? SelectedDate {
			get { return (DateTime?)GetValue(SelectedDateProperty); }
			set { SetValue(SelectedDateProperty, value); }
		}
		/// <summary>
		/// Any day of the month to show.
		/// </summary>
		public DateTime DisplayDate {
			get { return (DateTime)GetValue(DisplayDateProperty); }
			set { SetValue(DisplayDateProperty, value); }
		}
		public DXCalendarViewType ActiveViewType {
			get { return (DXCalendarViewType)GetValue(ActiveViewTypeProperty); }
			set { SetValue(ActiveViewTypeProperty, value); }
		}
		public DayOfWeek FirstDayOfWeek {
			get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
			set { SetValue(FirstDayOfWeekProperty, value); }
		}
		/// <summary>
		/// Whether the days of the previous and next months that fill the first and last weeks
		/// are shown.
		/// </summary>
		public bool ShowTrailingDays {
			get { return (bool)GetValue(ShowTrailingDaysProperty); }
			set { SetValue(ShowTrailingDaysProperty, value); }
		}
		public CalendarHeaderAppearance HeaderAppearance {
			get { return (CalendarHeaderAppearance)GetValue(HeaderAppearanceProperty); }
			set { SetValue(HeaderAppearanceProperty, value); }
		}
		public CalendarDayCellAppearance DayCellAppearance {
			get { return (CalendarDayCellAppearance)GetValue(DayCellAppearanceProperty); }
			set { SetValue(DayCellAppearanceProperty, value); }
		}
		public CalendarDayOfWeekCellAppearance DayOfWeekCellAppearance {
			get { return (CalendarDayOfWeekCellAppearance)GetValue(DayOfWeekCellAppearanceProperty); }
			set { SetValue(DayOfWeekCellAppearanceProperty, value); }
		}
		public CalendarMonthCellAppearance MonthCellAppearance {
			get { return (CalendarMonthCellAppearance)GetValue(MonthCellAppearanceProperty); }
			set { SetValue(MonthCellAppearanceProperty, value); }
		}
		public CalendarYearCellAppearance YearCellAppearance {
			get { return (CalendarYearCellAppearance)GetValue(YearCellAppearanceProperty); }
			set { SetValue(YearCellAppearanceProperty, value); }
		}

		public event EventHandler<ValueChangedEventArgs<DateTime?>> SelectedDateChanged;
		public event EventHandler<CustomDayCellAppearanceEventArgs> CustomDayCellAppearance;

		void OnSelectedDateChanged(DateTime? oldValue, DateTime? newValue) {
			SelectedDateChanged?.Invoke(this, new ValueChangedEventArgs<DateTime?>(oldValue, newValue));
			LayoutDays();
		}
		void OnDisplayDateChanged(DateTime oldValue, DateTime newValue) {
			if(oldValue.Year != newValue.Year || oldValue.Month != newValue.Month)
				LayoutDays();
		}
		/// <summary>
		/// The shown weeks run from the week of the month's first day to the week of its last
		/// day, each starting on FirstDayOfWeek; the days outside the month are trailing days.
		/// </summary>
		void LayoutDays() {
			var monthStart = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
			var monthEnd = monthStart.AddMonths(1).AddDays(-1);
			DateTime day = monthStart.AddDays(-(((int)monthStart.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
			DateTime last = monthEnd.AddDays(((int)FirstDayOfWeek + 6 - (int)monthEnd.DayOfWeek) % 7);
			month.Children.Clear();
			var previous = new Button { Text = "<" };
			previous.Clicked += (_, _) => DisplayDate = monthStart.AddMonths(-1);
			var next = new Button { Text = ">" };
			next.Clicked += (_, _) => DisplayDate = monthStart.AddMonths(1);
			month.Children.Add(new HorizontalStackLayout { previous, new Label { Text = monthStart.ToString("MMMM yyyy") }, next });
			for(; day <= last; day = day.AddDays(1)) {
				bool isTrailing = day < monthStart || day > monthEnd;
				if(isTrailing && !ShowTrailingDays)
					continue;
				var args = new CustomDayCellAppearanceEventArgs(day, isTrailing, day == SelectedDate?.Date);
				CustomDayCellAppearance?.Invoke(this, args);
				DateTime date = day;
				var cell = new Button { Text = day.Day.ToString(), FontAttributes = args.FontAttributes ?? FontAttributes.None };
				if(args.TextColor != null)
					cell.TextColor = args.TextColor;
				if(args.EllipseBackgroundColor != null)
					cell.BackgroundColor = args.EllipseBackgroundColor;
				cell.Clicked += (_, _) => SelectedDate = date;
				month.Children.Add(cell);
			}
		}

		IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
			return new IVisualTreeElement[] { month };
		}
	}

	/// <summary>
	/// Asks for the look of one day cell. A property left null keeps the DayCellAppearance value.
	/// </summary>
	public class CustomDayCellAppearanceEventArgs : EventArgs {
		public CustomDayCellAppearanceEventArgs(DateTime date, bool isTrailing, bool isSelected) {
			Date = date;
			IsTrailing = isTrailing;
			IsSelected = isSelected;
		}
		public DateTime Date { get; }
		public bool IsTrailing { get; }
		public bool IsSelected { get; }
		public Color TextColor { get; set; }
		public Color EllipseBackgroundColor { get; set; }
		public FontAttributes? FontAttributes { get; set; }
	}
}
