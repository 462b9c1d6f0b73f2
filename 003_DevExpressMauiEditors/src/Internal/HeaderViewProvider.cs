/*
 * Styles the native Android calendar header. CalendarHeaderViewProvider maps the picker's view
 * state and date parts to header data. The base class then fetches the calendar's header view info
 * for that data and copies its colors, fonts and texts onto the title and subtitle text views,
 * centering both.
 */
using Android.Views;
using DevExpress.Android.Editors.Pickers;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using Java.Lang;

namespace DevExpress.Maui.Editors.Internal {
    /// <summary>
    /// Deriving from Java.Lang.Object lets subclasses implement Java-bound provider interfaces such
    /// as IHeaderViewProvider.
    /// </summary>
    internal abstract class HeaderViewProvider : Java.Lang.Object {
        protected DXCalendar Calendar { get; }
        protected HeaderViewProvider(DXCalendar calendar) {
            Calendar = calendar;
        }
        protected HeaderViewInfo GetHeaderViewInfo(DevExpress.Maui.Editors.Internal.HeaderData dataContext) {
            return Calendar.GetHeaderViewInfo(dataContext);
        }

        protected void UpdateHeaderView(global::Android.Views.View header, DevExpress.Maui.Editors.Internal.HeaderData dataContext) {
            // View info is fetched before the type check, and a view that is not a
            // CalendarHeaderView is left unchanged.
            var viewInfo = GetHeaderViewInfo(dataContext);
            var headerView = header as CalendarHeaderView;
            if(headerView is null)
                return;

            headerView.SetBackgroundColor(viewInfo.BackgroundColor.ToAndroidColor());

            var titleFont = FontBuilder.CreateFont(viewInfo.TitleFontAttributes, viewInfo.TitleFontFamily, viewInfo.TitleFontSize);
            var subtitleFont = FontBuilder.CreateFont(viewInfo.SubtitleFontAttributes, viewInfo.SubtitleFontFamily, viewInfo.SubtitleFontSize);

            headerView.TitleTextView.Typeface = titleFont.ConvertToTypeface(Calendar);
            // TextView.TextSize is measured in scaled pixels, so the font size is taken as sp.
            headerView.TitleTextView.TextSize = titleFont.GetSize();
            headerView.TitleTextView.SetTextColor(viewInfo.TitleTextColor.ToAndroidColor());
            headerView.TitleTextView.Text = viewInfo.TitleText;
            headerView.TitleTextView.TextAlignment = TextAlignment.Center;

            headerView.SubtitleTextView.Typeface = subtitleFont.ConvertToTypeface(Calendar);
            headerView.SubtitleTextView.TextSize = subtitleFont.GetSize();
            headerView.SubtitleTextView.SetTextColor(viewInfo.SubtitleTextColor.ToAndroidColor());
            headerView.SubtitleTextView.Text = viewInfo.SubtitleText;
            headerView.SubtitleTextView.TextAlignment = TextAlignment.Center;
        }
    }

    internal class CalendarHeaderViewProvider : HeaderViewProvider, DevExpress.Android.Editors.Pickers.Providers.IHeaderViewProvider {
        public CalendarHeaderViewProvider(DXCalendar calendar) : base(calendar) { }
        /// <summary>
        /// Month state adds one to the zero-based month, so 11 becomes 12 for December. Year state
        /// uses only the year, and decade state uses only the decade. Any other state returns null,
        /// which Update passes on unchecked.
        /// </summary>
        HeaderData CreateBindingContext(int decade, int year, int month , CalendarViewStates states) {
            if(states == CalendarViewStates.StateMonth)
                return DisplayData.CreateMonthViewHeaderData(year, month + 1);
            if(states == CalendarViewStates.StateYear)
                return DisplayData.CreateYearViewHeaderData(year);
            if(states == CalendarViewStates.StateDecade)
                return DisplayData.CreateDecadeViewHeaderData(decade);
            return null;
        }
        public void Update(global::Android.Views.View view, int decade, int year, int month, CalendarViewStates states) {
            UpdateHeaderView(view, CreateBindingContext(decade, year, month, states));
        }
    }
}
