/*
 * Bindable appearance objects for a calendar: one for the header, and a cell hierarchy in which
 * each level adds properties to its parent's, from text font, size and colour, to a selected state
 * drawn with an ellipse, to the today highlight of day cells. Each class registers only its own
 * properties, in a static constructor, through a BPRegistrar for that class. Colours and font
 * families are registered without a default argument; the title font size defaults to 16 and cell
 * font sizes to 14.
 */
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// The look of the calendar's header: the month title and the subtitle under it.
	/// </summary>
	public class CalendarHeaderAppearance : BindableObject {
		/// <summary>
		/// These static fields stay null until the static constructor below has run, which the
		/// runtime does before any static member of the class is first used.
		/// </summary>
		public static readonly BindableProperty BackgroundColorProperty;
		public static readonly BindableProperty HeaderTitleFontFamilyProperty;
		public static readonly BindableProperty HeaderTitleFontSizeProperty;
		public static readonly BindableProperty HeaderTitleTextColorProperty;
		public static readonly BindableProperty HeaderSubtitleFontFamilyProperty;
		public static readonly BindableProperty HeaderSubtitleTextColorProperty;

		static CalendarHeaderAppearance() {
			var registrar = new BPRegistrar<CalendarHeaderAppearance>();
			BackgroundColorProperty = registrar.Create<Color>(nameof(BackgroundColor));
			HeaderTitleFontFamilyProperty = registrar.Create<string>(nameof(HeaderTitleFontFamily));
			// The d suffix keeps the default a double, which the double cast in
			// HeaderTitleFontSize needs; a boxed int would not unbox to double.
			HeaderTitleFontSizeProperty = registrar.Create(nameof(HeaderTitleFontSize), 16d);
			HeaderTitleTextColorProperty = registrar.Create<Color>(nameof(HeaderTitleTextColor));
			HeaderSubtitleFontFamilyProperty = registrar.Create<string>(nameof(HeaderSubtitleFontFamily));
			// The subtitle has no font size property of its own, unlike the title.
			HeaderSubtitleTextColorProperty = registrar.Create<Color>(nameof(HeaderSubtitleTextColor));
		}

		public Color BackgroundColor {
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		public string HeaderTitleFontFamily {
			get { return (string)GetValue(HeaderTitleFontFamilyProperty); }
			set { SetValue(HeaderTitleFontFamilyProperty, value); }
		}
		public double HeaderTitleFontSize {
			get { return (double)GetValue(HeaderTitleFontSizeProperty); }
			set { SetValue(HeaderTitleFontSizeProperty, value); }
		}
		public Color HeaderTitleTextColor {
			get { return (Color)GetValue(HeaderTitleTextColorProperty); }
			set { SetValue(HeaderTitleTextColorProperty, value); }
		}
		public string HeaderSubtitleFontFamily {
			get { return (string)GetValue(HeaderSubtitleFontFamilyProperty); }
			set { SetValue(HeaderSubtitleFontFamilyProperty, value); }
		}
		public Color HeaderSubtitleTextColor {
			get { return (Color)GetValue(HeaderSubtitleTextColorProperty); }
			set { SetValue(HeaderSubtitleTextColorProperty, value); }
		}
	}

	/// <summary>
	/// The text look of a calendar cell.
	/// </summary>
	public abstract class CalendarCellAppearance : BindableObject {
		/// <summary>
		/// Shared by every cell kind, selectable or not; subclasses register only their additions.
		/// </summary>
		public static readonly BindableProperty FontFamilyProperty;
		public static readonly BindableProperty FontSizeProperty;
		public static readonly BindableProperty TextColorProperty;

		static CalendarCellAppearance() {
			var registrar = new BPRegistrar<CalendarCellAppearance>();
			FontFamilyProperty = registrar.Create<string>(nameof(FontFamily));
			// A double default of 14, for the same cast reason as the header's title size.
			FontSizeProperty = registrar.Create(nameof(FontSize), 14d);
			TextColorProperty = registrar.Create<Color>(nameof(TextColor));
		}

		public string FontFamily {
			get { return (string)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}
		public double FontSize {
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}
		public Color TextColor {
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}
	}

	/// <summary>
	/// A cell that can be picked; a picked cell is drawn on an ellipse.
	/// </summary>
	public abstract class CalendarSelectableCellAppearance : CalendarCellAppearance {
		/// <summary>
		/// No selected text colour is registered; the base TextColor is the only text colour a
		/// selectable cell has.
		/// </summary>
		public static readonly BindableProperty SelectedEllipseBackgroundColorProperty;
		public static readonly BindableProperty SelectedFontFamilyProperty;
		public static readonly BindableProperty SelectedFontSizeProperty;

		static CalendarSelectableCellAppearance() {
			var registrar = new BPRegistrar<CalendarSelectableCellAppearance>();
			SelectedEllipseBackgroundColorProperty = registrar.Create<Color>(nameof(SelectedEllipseBackgroundColor));
			SelectedFontFamilyProperty = registrar.Create<string>(nameof(SelectedFontFamily));
			// Same default as the unselected FontSize, 14.
			SelectedFontSizeProperty = registrar.Create(nameof(SelectedFontSize), 14d);
		}

		public Color SelectedEllipseBackgroundColor {
			get { return (Color)GetValue(SelectedEllipseBackgroundColorProperty); }
			set { SetValue(SelectedEllipseBackgroundColorProperty, value); }
		}
		public string SelectedFontFamily {
			get { return (string)GetValue(SelectedFontFamilyProperty); }
			set { SetValue(SelectedFontFamilyProperty, value); }
		}
		public double SelectedFontSize {
			get { return (double)GetValue(SelectedFontSizeProperty); }
			set { SetValue(SelectedFontSizeProperty, value); }
		}
	}

	/// <summary>
	/// Day cells add a today highlight: an ellipse colour and a font family, with no today font
	/// size or text colour.
	/// </summary>
	public class CalendarDayCellAppearance : CalendarSelectableCellAppearance {
		public static readonly BindableProperty TodayEllipseBackgroundColorProperty;
		public static readonly BindableProperty TodayFontFamilyProperty;

		static CalendarDayCellAppearance() {
			var registrar = new BPRegistrar<CalendarDayCellAppearance>();
			TodayEllipseBackgroundColorProperty = registrar.Create<Color>(nameof(TodayEllipseBackgroundColor));
			TodayFontFamilyProperty = registrar.Create<string>(nameof(TodayFontFamily));
		}

		public Color TodayEllipseBackgroundColor {
			get { return (Color)GetValue(TodayEllipseBackgroundColorProperty); }
			set { SetValue(TodayEllipseBackgroundColorProperty, value); }
		}
		public string TodayFontFamily {
			get { return (string)GetValue(TodayFontFamilyProperty); }
			set { SetValue(TodayFontFamilyProperty, value); }
		}
	}

	/// <summary>
	/// Month and year cells add nothing to the selectable set; they differ from it and from each
	/// other only by type.
	/// </summary>
	public class CalendarMonthCellAppearance : CalendarSelectableCellAppearance {
	}

	public class CalendarYearCellAppearance : CalendarSelectableCellAppearance {
	}

	/// <summary>
	/// Derived from the plain cell appearance, so day-of-week cells have no selected or today
	/// properties.
	/// </summary>
	public class CalendarDayOfWeekCellAppearance : CalendarCellAppearance {
	}
}
