/*
 * Builds the calendar page's controls in code: a loading popup shown while IsBusy, a header card,
 * a calendar bound two-way to SelectedDate, and an appointment list hidden when Appointments.Count
 * is 0.
 */
#nullable disable
namespace EvvoVan.Views.Datos;
public partial class CalendarioPage : global::Microsoft.Maui.Controls.ContentPage {
    
    /// <summary>
    /// The seven named fields are assigned here, so handlers that use them rely on this method
    /// having run first.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("grid")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("popUpCargando")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("calendar")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("stackLayout")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("lblEventos")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("collectionView")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("menuInferior")]
    private void InitializeComponent() {
        var invertedboolconverter1 = new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter();
        global::Microsoft.Maui.Controls.ResourceDictionary resourcedictionary1 = new global::Microsoft.Maui.Controls.ResourceDictionary();
        global::Microsoft.Maui.Controls.OnIdiom<double> onidiom1 = new global::Microsoft.Maui.Controls.OnIdiom<double>();
        global::Microsoft.Maui.Controls.OnIdiom<global::Microsoft.Maui.Thickness> onidiom2 = new global::Microsoft.Maui.Controls.OnIdiom<global::Microsoft.Maui.Thickness>();
        global::Microsoft.Maui.Controls.OnIdiom<global::Microsoft.Maui.Thickness> onidiom3 = new global::Microsoft.Maui.Controls.OnIdiom<global::Microsoft.Maui.Thickness>();
        global::Microsoft.Maui.Controls.OnIdiom<global::Microsoft.Maui.Thickness> onidiom4 = new global::Microsoft.Maui.Controls.OnIdiom<global::Microsoft.Maui.Thickness>();
        global::Microsoft.Maui.Graphics.Color color1 = new Microsoft.Maui.Graphics.Color(0.9607843f, 0.9607843f, 0.9647059f, 1f);
        global::Microsoft.Maui.Graphics.Color color2 = new Microsoft.Maui.Graphics.Color(0.827451f, 0.8352941f, 0.84705883f, 1f);
        global::Microsoft.Maui.Graphics.Color color3 = new Microsoft.Maui.Graphics.Color(0.33333334f, 0.34117648f, 0.36078432f, 1f);
        global::Microsoft.Maui.Graphics.Color color4 = new Microsoft.Maui.Graphics.Color(0.95686275f, 0.28235295f, 0.28235295f, 1f);
        global::Microsoft.Maui.Controls.Grid grid1 = new global::Microsoft.Maui.Controls.Grid();
        var mCCSbinding1 = new global::Microsoft.Maui.Controls.Binding();
        global::Microsoft.Maui.Controls.VerticalStackLayout verticalstacklayout1 = new global::Microsoft.Maui.Controls.VerticalStackLayout();
        global::DevExpress.Maui.Controls.DXPopup dxpopup1 = new global::DevExpress.Maui.Controls.DXPopup();
        global::Microsoft.Maui.Controls.StackLayout stacklayout1 = new global::Microsoft.Maui.Controls.StackLayout();
        global::SkiaSharp.Extended.UI.Controls.SKLottieView sklottieview1 = new global::SkiaSharp.Extended.UI.Controls.SKLottieView();
        global::Microsoft.Maui.Controls.Label label1 = new global::Microsoft.Maui.Controls.Label();
        var mCCSbinding2 = new global::Microsoft.Maui.Controls.Binding();
        global::Microsoft.Maui.Controls.Frame frame1 = new global::Microsoft.Maui.Controls.Frame();
        global::Microsoft.Maui.Controls.VerticalStackLayout verticalstacklayout2 = new global::Microsoft.Maui.Controls.VerticalStackLayout();
        global::Microsoft.Maui.Controls.Label label2 = new global::Microsoft.Maui.Controls.Label();
        global::Microsoft.Maui.Controls.Label label3 = new global::Microsoft.Maui.Controls.Label();
        global::Microsoft.Maui.Controls.Frame frame2 = new global::Microsoft.Maui.Controls.Frame();
        global::DevExpress.Maui.Editors.DXCalendar dxcalendar1 = new global::DevExpress.Maui.Editors.DXCalendar();
        var mCCSbinding3 = new global::Microsoft.Maui.Controls.Binding();
        global::CommunityToolkit.Maui.Converters.InvertedBoolConverter iCommunitytoolkitvalueconverter1 = new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter();
        var mCCSbinding4 = new global::Microsoft.Maui.Controls.Binding();
        var mCCSbinding5 = new global::Microsoft.Maui.Controls.Binding();
        global::DevExpress.Maui.Editors.CalendarHeaderAppearance calendarheaderappearance1 = new global::DevExpress.Maui.Editors.CalendarHeaderAppearance();
        global::DevExpress.Maui.Editors.CalendarDayOfWeekCellAppearance calendardayofweekcellappearance1 = new global::DevExpress.Maui.Editors.CalendarDayOfWeekCellAppearance();
        global::DevExpress.Maui.Editors.CalendarDayCellAppearance calendardaycellappearance1 = new global::DevExpress.Maui.Editors.CalendarDayCellAppearance();
        global::DevExpress.Maui.Editors.CalendarMonthCellAppearance calendarmonthcellappearance1 = new global::DevExpress.Maui.Editors.CalendarMonthCellAppearance();
        global::DevExpress.Maui.Editors.CalendarYearCellAppearance calendaryearcellappearance1 = new global::DevExpress.Maui.Editors.CalendarYearCellAppearance();
        global::Microsoft.Maui.Controls.StackLayout stacklayout2 = new global::Microsoft.Maui.Controls.StackLayout();
        var mCCSbinding6 = new global::Microsoft.Maui.Controls.Binding();
        global::Microsoft.Maui.Controls.Setter setter1 = new global::Microsoft.Maui.Controls.Setter();
        global::Microsoft.Maui.Controls.DataTrigger datatrigger1 = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::Microsoft.Maui.Controls.StackLayout));
        global::Microsoft.Maui.Controls.Label label4 = new global::Microsoft.Maui.Controls.Label();
        var mCCSbinding7 = new global::Microsoft.Maui.Controls.Binding();
        global::Microsoft.Maui.Controls.BoxView boxview1 = new global::Microsoft.Maui.Controls.BoxView();
        global::Microsoft.Maui.Controls.DataTemplate datatemplate1 = new global::Microsoft.Maui.Controls.DataTemplate();
        var mCCSbinding8 = new global::Microsoft.Maui.Controls.Binding();
        var mCCSbinding9 = new global::Microsoft.Maui.Controls.Binding();
        global::Microsoft.Maui.Controls.Setter setter2 = new global::Microsoft.Maui.Controls.Setter();
        global::Microsoft.Maui.Controls.DataTrigger datatrigger2 = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::DevExpress.Maui.CollectionView.DXCollectionView));
        global::DevExpress.Maui.CollectionView.DXCollectionView dxcollectionview1 = new global::DevExpress.Maui.CollectionView.DXCollectionView();
        var mCCSbinding10 = new global::Microsoft.Maui.Controls.Binding();
        global::Microsoft.Maui.Controls.Setter setter3 = new global::Microsoft.Maui.Controls.Setter();
        global::Microsoft.Maui.Controls.DataTrigger datatrigger3 = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::EvvoVan.Controls.MenuInferiorContentView));
        global::EvvoVan.Controls.MenuInferiorContentView menuinferiorcontentview1 = new global::EvvoVan.Controls.MenuInferiorContentView();
        global::Microsoft.Maui.Controls.ResourceDictionary appResources = global::Microsoft.Maui.Controls.Application.Current.Resources;

        grid = grid1;
        popUpCargando = dxpopup1;
        calendar = dxcalendar1;
        stackLayout = stacklayout2;
        lblEventos = label4;
        collectionView = dxcollectionview1;
        menuInferior = menuinferiorcontentview1;

        resourcedictionary1.Add("InvertedBoolConverter", invertedboolconverter1);
        this.Title = "Mi Calendario Laboral";
        this.Resources.Add(resourcedictionary1);
        onidiom1.Phone = 16;
        onidiom1.Tablet = 24;
        this.Resources.Add("ListItemTextSize", onidiom1);
        onidiom2.Phone = new global::Microsoft.Maui.Thickness(0, 16, 0, 0);
        onidiom2.Tablet = new global::Microsoft.Maui.Thickness(0, 24, 0, 0);
        this.Resources.Add("SeparatorMargin", onidiom2);
        onidiom3.Phone = new global::Microsoft.Maui.Thickness(10);
        onidiom3.Tablet = new global::Microsoft.Maui.Thickness(24);
        this.Resources.Add("ItemPadding", onidiom3);
        onidiom4.Phone = new global::Microsoft.Maui.Thickness(0, 10);
        onidiom4.Tablet = new global::Microsoft.Maui.Thickness(0, 24);
        this.Resources.Add("DayNumberPadding", onidiom4);
        this.Resources.Add("CalendarViewBackgroundColor", color1);
        this.Resources.Add("CalendarViewSeparatorColor", color2);
        this.Resources.Add("CalendarViewTextColor", color3);
        this.Resources.Add("CalendarViewHolidayTextColor", color4);

        grid1.SetValue(global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new global::Microsoft.Maui.Controls.RowDefinitionCollection(
            new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto),
            new global::Microsoft.Maui.Controls.RowDefinition(new global::Microsoft.Maui.GridLength(2, global::Microsoft.Maui.GridUnitType.Star)),
            new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto),
            new global::Microsoft.Maui.Controls.RowDefinition(new global::Microsoft.Maui.GridLength(2, global::Microsoft.Maui.GridUnitType.Star)),
            new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)));
        grid1.SetValue(global::Microsoft.Maui.Controls.VisualElement.InputTransparentProperty, true);
        grid1.SetValue(global::Microsoft.Maui.Controls.Layout.CascadeInputTransparentProperty, false);

        verticalstacklayout1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
        verticalstacklayout1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);

        mCCSbinding1.Path = "IsBusy";
        dxpopup1.SetBinding(global::DevExpress.Maui.Controls.DXPopup.IsOpenProperty, mCCSbinding1);
        dxpopup1.Closing += popUpCargando_Closing;
        dxpopup1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 2);
        dxpopup1.SetValue(global::DevExpress.Maui.Controls.DXPopup.CloseOnScrimTapProperty, true);
        dxpopup1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
        dxpopup1.SetValue(global::DevExpress.Maui.Controls.DXPopup.CornerRadiusProperty, new global::Microsoft.Maui.CornerRadius(20));
        dxpopup1.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
        dxpopup1.SetValue(global::DevExpress.Maui.Controls.DXPopup.VerticalAlignmentProperty, global::DevExpress.Maui.Controls.PopupVerticalAlignment.Bottom);
        dxpopup1.SetValue(global::DevExpress.Maui.Controls.DXPopup.AllowScrimProperty, true);
        dxpopup1.SetValue(global::DevExpress.Maui.Controls.DXPopup.AllowShadowProperty, true);
        dxpopup1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(10));

        stacklayout1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
        stacklayout1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
        stacklayout1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(10));
        stacklayout1.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(10));

        sklottieview1.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
        sklottieview1.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnSpanProperty, 2);
        sklottieview1.SetValue(global::SkiaSharp.Extended.UI.Controls.SKLottieView.RepeatCountProperty, -1);
        sklottieview1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
        sklottieview1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
        sklottieview1.SetValue(global::SkiaSharp.Extended.UI.Controls.SKLottieView.SourceProperty, new global::SkiaSharp.Extended.UI.Controls.Converters.SKLottieImageSourceConverter().ConvertFromInvariantString("uploading.json"));
        sklottieview1.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 100d);
        sklottieview1.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 100d);
        sklottieview1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(10, -10, 10, 0));
        stacklayout1.Children.Add(sklottieview1);

        label1.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, appResources["Secondary"]);
        label1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(5, -15, 5, 10));
        label1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
        label1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
        label1.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Start);
        label1.SetValue(global::Microsoft.Maui.Controls.Label.FontFamilyProperty, "RobotoLight");
        label1.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 14d);
        label1.SetValue(global::Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
        label1.SetValue(global::Microsoft.Maui.Controls.Label.LineBreakModeProperty, global::Microsoft.Maui.LineBreakMode.TailTruncation);
        label1.SetValue(global::Microsoft.Maui.Controls.Label.MaxLinesProperty, 1);
        mCCSbinding2.Path = "MensajeAccion";
        label1.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, mCCSbinding2);
        stacklayout1.Children.Add(label1);
        dxpopup1.SetValue(global::DevExpress.Maui.Controls.DXPopup.ContentProperty, stacklayout1);
        verticalstacklayout1.Children.Add(dxpopup1);

        frame1.SetValue(global::Microsoft.Maui.Controls.VisualElement.ZIndexProperty, 1);
        frame1.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, appResources["Primary"]);
        frame1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
        frame1.SetValue(global::Microsoft.Maui.Controls.Grid.RowSpanProperty, 2);
        frame1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
        frame1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
        frame1.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 150d);
        frame1.SetValue(global::Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 20f);
        frame1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(-5, -10, -5, 0));
        frame1.Loaded += Frame_Loaded;

        label2.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "¿A dónde debes ir a trabajar hoy?");
        label2.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
        label2.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 18d);
        label2.SetValue(global::Microsoft.Maui.Controls.Label.FontFamilyProperty, "RobotoBold");
        label2.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
        verticalstacklayout2.Children.Add(label2);
        label3.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "¡Hora de revisar tu calendario!");
        label3.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
        label3.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 12d);
        label3.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
        verticalstacklayout2.Children.Add(label3);
        frame1.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, verticalstacklayout2);
        verticalstacklayout1.Children.Add(frame1);
        grid1.Children.Add(verticalstacklayout1);

        frame2.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
        frame2.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, appResources["cardButtonStyle"]);
        frame2.SetValue(global::Microsoft.Maui.Controls.VisualElement.ZIndexProperty, 2);
        frame2.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(10, -70, 10, 0));
        frame2.SetValue(global::Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(18, 18, 18, 5));

        dxcalendar1.SetValue(global::Microsoft.Maui.Controls.VisualElement.ZIndexProperty, 2);
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.FirstDayOfWeekProperty, global::System.DayOfWeek.Monday);
        dxcalendar1.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
        mCCSbinding3.Path = "DisplayDate";
        dxcalendar1.SetBinding(global::DevExpress.Maui.Editors.DXCalendar.DisplayDateProperty, mCCSbinding3);
        dxcalendar1.SelectedDateChanged += calendar_SelectedDateChanged;
        mCCSbinding4.Converter = iCommunitytoolkitvalueconverter1;
        mCCSbinding4.Path = "IsBusy";
        dxcalendar1.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsEnabledProperty, mCCSbinding4);
        mCCSbinding5.Mode = global::Microsoft.Maui.Controls.BindingMode.TwoWay;
        mCCSbinding5.Path = "SelectedDate";
        dxcalendar1.SetBinding(global::DevExpress.Maui.Editors.DXCalendar.SelectedDateProperty, mCCSbinding5);
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.ActiveViewTypeProperty, global::DevExpress.Maui.Editors.DXCalendarViewType.Day);
        dxcalendar1.PropertyChanged += calendar_PropertyChanged;
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.ShowTrailingDaysProperty, false);
        dxcalendar1.CustomDayCellAppearance += calendar_CustomDayCellAppearance;

        calendarheaderappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarHeaderAppearance.HeaderTitleFontFamilyProperty, "RobotoLight");
        calendarheaderappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarHeaderAppearance.HeaderSubtitleTextColorProperty, appResources["Primary"]);
        calendarheaderappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarHeaderAppearance.HeaderTitleTextColorProperty, appResources["Secondary"]);
        calendarheaderappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarHeaderAppearance.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.White);
        calendarheaderappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarHeaderAppearance.HeaderSubtitleFontFamilyProperty, "RobotoLight");
        calendarheaderappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarHeaderAppearance.HeaderTitleFontSizeProperty, 14d);
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.HeaderAppearanceProperty, calendarheaderappearance1);

        calendardayofweekcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontSizeProperty, 13d);
        calendardayofweekcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontFamilyProperty, "RobotoLight");
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.DayOfWeekCellAppearanceProperty, calendardayofweekcellappearance1);

        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontSizeProperty, 14d);
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontFamilyProperty, "RobotoLight");
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.TextColorProperty, appResources["Gray300"]);
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarSelectableCellAppearance.SelectedEllipseBackgroundColorProperty, appResources["Secondary"]);
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarDayCellAppearance.TodayFontFamilyProperty, "RobotoBold");
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarDayCellAppearance.TodayEllipseBackgroundColorProperty, appResources["Blue400Accent"]);
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarSelectableCellAppearance.SelectedFontSizeProperty, 14d);
        calendardaycellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarSelectableCellAppearance.SelectedFontFamilyProperty, "RobotoBold");
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.DayCellAppearanceProperty, calendardaycellappearance1);

        calendarmonthcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontSizeProperty, 13d);
        calendarmonthcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontFamilyProperty, "RobotoLight");
        calendarmonthcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarSelectableCellAppearance.SelectedEllipseBackgroundColorProperty, appResources["Primary"]);
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.MonthCellAppearanceProperty, calendarmonthcellappearance1);

        calendaryearcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontSizeProperty, 13d);
        calendaryearcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarCellAppearance.FontFamilyProperty, "RobotoLight");
        calendaryearcellappearance1.SetValue(global::DevExpress.Maui.Editors.CalendarSelectableCellAppearance.SelectedEllipseBackgroundColorProperty, appResources["Primary"]);
        dxcalendar1.SetValue(global::DevExpress.Maui.Editors.DXCalendar.YearCellAppearanceProperty, calendaryearcellappearance1);

        frame2.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, dxcalendar1);
        grid1.Children.Add(frame2);

        stacklayout2.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 2);
        stacklayout2.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, (global::Microsoft.Maui.Thickness)onidiom3);
        stacklayout2.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(5, 10, 5, 0));
        stacklayout2.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
        stacklayout2.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
        mCCSbinding6.Path = "Appointments.Count";
        datatrigger1.Binding = mCCSbinding6;
        datatrigger1.Value = "0";
        setter1.Property = global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty;
        setter1.Value = false;
        datatrigger1.Setters.Add(setter1);
        stacklayout2.Triggers.Add(datatrigger1);

        mCCSbinding7.StringFormat = "EVENTOS ({0:MMMM})";
        mCCSbinding7.Path = "SelectedDate";
        label4.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, mCCSbinding7);
        label4.SetValue(global::Microsoft.Maui.Controls.Label.TextTransformProperty, global::Microsoft.Maui.TextTransform.Uppercase);
        label4.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, appResources["Gray400"]);
        label4.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, 12d);
        stacklayout2.Children.Add(label4);

        boxview1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
        boxview1.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 0.5);
        boxview1.SetValue(global::Microsoft.Maui.Controls.BoxView.ColorProperty, appResources["Gray200"]);
        boxview1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(0, 5));
        stacklayout2.Children.Add(boxview1);
        grid1.Children.Add(stacklayout2);

        dxcollectionview1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 3);
        dxcollectionview1.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(15, 0, 15, 15));
        mCCSbinding8.Path = "Appointments";
        dxcollectionview1.SetBinding(global::DevExpress.Maui.CollectionView.DXCollectionView.ItemsSourceProperty, mCCSbinding8);
        dxcollectionview1.SetValue(global::DevExpress.Maui.CollectionView.DXCollectionView.IsScrollBarVisibleProperty, true);
        dxcollectionview1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.StartAndExpand);
        dxcollectionview1.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Fill);
        datatemplate1.LoadTemplate = new global::System.Func<object>(new PlantillaCita { root = this, parentValues = new object[] { this } }.LoadDataTemplate);
        dxcollectionview1.SetValue(global::DevExpress.Maui.CollectionView.DXCollectionView.ItemTemplateProperty, datatemplate1);
        mCCSbinding9.Path = "Appointments.Count";
        datatrigger2.Binding = mCCSbinding9;
        datatrigger2.Value = "0";
        setter2.Property = global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty;
        setter2.Value = false;
        datatrigger2.Setters.Add(setter2);
        dxcollectionview1.Triggers.Add(datatrigger2);
        grid1.Children.Add(dxcollectionview1);

        menuinferiorcontentview1.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 4);
        menuinferiorcontentview1.SetValue(global::Microsoft.Maui.Controls.VisualElement.ZIndexProperty, 4);
        mCCSbinding10.Path = "IsBusy";
        datatrigger3.Binding = mCCSbinding10;
        datatrigger3.Value = "True";
        setter3.Property = global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty;
        setter3.Value = false;
        datatrigger3.Setters.Add(setter3);
        menuinferiorcontentview1.Triggers.Add(datatrigger3);
        grid1.Children.Add(menuinferiorcontentview1);

        this.Content = grid1;
    }
}
