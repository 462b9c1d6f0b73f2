using System;
using System.Globalization;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A time editor. Time and TimeSpan are two views of one value, kept in step: TimeSpan is the
	/// time of day of Time, and Time is that span on the first day of the calendar. Both are null
	/// while no time is picked.
	/// </summary>
	public class TimeEdit : EditBase {
		public static readonly BindableProperty TimeProperty;
		public static readonly BindableProperty TimeSpanProperty;

		static TimeEdit() {
			var registrar = new BPRegistrar<TimeEdit>();
			TimeProperty = registrar.Create<DateTime?>(nameof(Time), null, (x, _, nv) => x.OnTimeChanged(nv), mode: BindingMode.TwoWay);
			TimeSpanProperty = registrar.Create<TimeSpan?>(nameof(TimeSpan), null, (x, _, nv) => x.Time = nv == null ? null : DateTime.MinValue + nv.Value, mode: BindingMode.TwoWay);
		}

		public DateTime? Time {
			get { return (DateTime?)GetValue(TimeProperty); }
			set { SetValue(TimeProperty, value); }
		}
		public TimeSpan? TimeSpan {
			get { return (TimeSpan?)GetValue(TimeSpanProperty); }
			set { SetValue(TimeSpanProperty, value); }
		}

		internal override bool HasValueToClear { get { return Time != null; } }
		internal override void ClearEditValue() {
			Time = null;
		}

		/// <summary>
		/// Only the time of day counts: setting a Time with another date part keeps that date, but
		/// TimeSpan and the shown text take its hours and minutes.
		/// </summary>
		void OnTimeChanged(DateTime? time) {
			TimeSpan = time?.TimeOfDay;
			DisplayText = time?.ToString("t", CultureInfo.CurrentCulture) ?? string.Empty;
		}
	}
}
