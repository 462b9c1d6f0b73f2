/*
 * Code-behind for a calendar page that connects a day calendar to its view model and builds, in
 * code, the item layout for the day's entries. When the header loads, it adjusts the bottom menu,
 * closes a popup left open on the main page, and loads the current month unless the view model
 * says a month is already loaded. Selecting a day passes the date to the view model and reloads
 * that day's entries. Moving the calendar to a month other than the selected day's loads that
 * month. Day cells are bolded when the view model reports a working day, and the nested template
 * class builds each entry row, hiding parts of it with data triggers.
 */
using EvvoVan.ViewModels.MisDatos;

namespace EvvoVan.Views.Datos;

public partial class CalendarioPage : ContentPage
{
    /// <summary>
    /// Named elements of the page; of these, the handlers below read only calendar and
    /// menuInferior.
    /// </summary>
    private Grid grid;
    private DevExpress.Maui.Controls.DXPopup popUpCargando;
    private DevExpress.Maui.Editors.DXCalendar calendar;
    private StackLayout stackLayout;
    private Label lblEventos;
    private DevExpress.Maui.CollectionView.DXCollectionView collectionView;
    private EvvoVan.Controls.MenuInferiorContentView menuInferior;

    /// <summary>
    /// The same instance as BindingContext, kept typed so the handlers can call it without casting.
    /// </summary>
    private CalendarioViewModel viewModel;

    public CalendarioPage(CalendarioViewModel viewModel)
    {
        InitializeComponent();
        // Assigned after InitializeComponent, so any handler raised while the XAML is being built
        // still sees a null viewModel.
        BindingContext = this.viewModel = viewModel;
    }

    /// <summary>
    /// Loads the current month once the header is shown, and closes the loading popup the page
    /// that opened this one left open.
    /// </summary>
    private async void Frame_Loaded(object sender, EventArgs e)
    {
        // The handler is async void, so no caller could observe a failure; every exception is
        // swallowed and the page stays as it was.
        try
        {
            // Personalizar receives true exactly when the settings say the user is not a worker.
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador);
            if (App.miMainPage.popup != null)
            {
                // The close is started but not awaited, and the reference is cleared at once, so a
                // later Loaded does not try to close the same popup again.
                _ = App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
            // The bFechaCargada flag keeps a repeated Loaded from reloading a month the view model
            // already holds.
            if (!viewModel.bFechaCargada)
                await viewModel.CargaCalendario();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A tapped day shows its entries; the day arrives here before the binding hands it on.
    /// </summary>
    private void calendar_SelectedDateChanged(object sender, DevExpress.Maui.Core.ValueChangedEventArgs<DateTime?> e)
    {
        // NewValue may be null; it is passed through unchanged, and the reload that follows runs
        // with this value.
        viewModel.SelectedDate = e.NewValue;
        viewModel.LoadAppointments();
    }

    /// <summary>
    /// Moving to another month loads that month.
    /// </summary>
    private async void calendar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        try
        {
            // Only DisplayDate changes matter here, and with no selected day there is nothing to
            // compare against, so nothing loads.
            if (e.PropertyName != nameof(calendar.DisplayDate) || viewModel.SelectedDate == null)
                return;
            // Month and year are both compared: a display of month 3 against a selected day in
            // month 3 of another year still differs, so that month and year are loaded.
            if (calendar.DisplayDate.Month != viewModel.SelectedDate.Value.Month || calendar.DisplayDate.Year != viewModel.SelectedDate.Value.Year)
                await viewModel.CargaCalendario(calendar.DisplayDate.Month, calendar.DisplayDate.Year);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Working days are marked in bold.
    /// </summary>
    private void calendar_CustomDayCellAppearance(object sender, DevExpress.Maui.Editors.CustomDayCellAppearanceEventArgs e)
    {
        // The null check covers cells drawn before the constructor has stored the view model.
        if (viewModel != null && viewModel.DiaLaboral(e.Date))
            e.FontAttributes = FontAttributes.Bold;
    }

    /// <summary>
    /// Closing is refused while the view model is busy, so the loading popup cannot be dismissed
    /// until the work ends.
    /// </summary>
    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (viewModel != null && viewModel.IsBusy)
            e.Cancel = true;
    }

    private sealed partial class PlantillaCita
    {
        internal CalendarioPage root;
        /// <summary>
        /// Searched in array order for resources before the application's resources are tried.
        /// </summary>
        internal object[] parentValues;

        /// <summary>
        /// Builds a new element tree on each call. All bindings are relative to the entry bound to
        /// the row: StartTime, TextDiaColor, BgColor, Subject, Horario, Location, Observaciones,
        /// TextoTipoDia and TextColor.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var dayLabel = new Label
            {
                FontSize = 20.0,
                FontFamily = "RobotoBold",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, -5, 0, 4)
            };
            // StartTime feeds three labels with different formats: a two-digit day here, the month
            // abbreviation below and the four-digit year after it.
            dayLabel.SetBinding(Label.TextProperty, new Binding("StartTime", stringFormat: "{0:dd}"));
            dayLabel.SetBinding(Label.TextColorProperty, new Binding("TextDiaColor"));

            var monthLabel = new Label
            {
                FontSize = 10.0,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, -8, 0, 4),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // MMM yields the abbreviated month name of the current culture, so its text follows
            // the device language.
            monthLabel.SetBinding(Label.TextProperty, new Binding("StartTime", stringFormat: "{0:MMM}"));
            monthLabel.SetBinding(Label.TextColorProperty, new Binding("TextDiaColor"));

            var yearLabel = new Label
            {
                FontSize = 10.0,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -5, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            yearLabel.SetBinding(Label.TextProperty, new Binding("StartTime", stringFormat: "{0:yyyy}"));
            yearLabel.SetBinding(Label.TextColorProperty, new Binding("TextDiaColor"));

            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stackLayout.Children.Add(dayLabel);
            stackLayout.Children.Add(monthLabel);
            stackLayout.Children.Add(yearLabel);

            var frame = new Frame
            {
                CornerRadius = 5f,
                BorderColor = Colors.White,
                Padding = new Thickness(10),
                WidthRequest = 50.0,
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(frame, 0);
            frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BgColor"));
            // The date badge is hidden only when Subject equals this exact text; any other
            // spelling or casing leaves it visible.
            frame.Triggers.Add(HideWhen(typeof(Frame), "Subject", "Sin jornada laboral"));
            frame.Content = stackLayout;

            var subjectLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 13.0,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2
            };
            Grid.SetRow(subjectLabel, 0);
            subjectLabel.SetBinding(Label.TextProperty, new Binding("Subject"));
            // A one-time value rather than a binding: the colour is resolved while the template is
            // built, and it is null when no resource has that key.
            subjectLabel.SetValue(Label.TextColorProperty, LookupStaticResource("Secondary"));

            var boxView = new BoxView
            {
                HeightRequest = 0.3,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 500.0,
                Margin = new Thickness(0, 3, 10, 3)
            };
            Grid.SetRow(boxView, 1);
            boxView.SetValue(BoxView.ColorProperty, LookupStaticResource("Secondary"));
            // The separator hides on the same Subject text as the badge, so both disappear
            // together.
            boxView.Triggers.Add(HideWhen(typeof(BoxView), "Subject", "Sin jornada laboral"));

            var scheduleImage = new Image
            {
                Source = ImageSource.FromFile("partes_primary.png"),
                HeightRequest = 11.0,
                VerticalOptions = LayoutOptions.Start
            };
            // Because HideWhen maps null to an empty string, the icon hides both when Horario is
            // empty and when it is null.
            scheduleImage.Triggers.Add(HideWhen(typeof(Image), "Horario", ""));

            var scheduleLabel = new Label
            {
                FontSize = 11.0,
                MaxLines = 3,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = new Thickness(5, 0, 0, 0)
            };
            scheduleLabel.SetBinding(Label.TextProperty, new Binding("Horario"));
            scheduleLabel.SetValue(Label.TextColorProperty, LookupStaticResource("Blue200Accent"));

            var scheduleLayout = new HorizontalStackLayout
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
            Grid.SetRow(scheduleLayout, 2);
            scheduleLayout.Children.Add(scheduleImage);
            scheduleLayout.Children.Add(scheduleLabel);

            var locationImage = new Image
            {
                Source = ImageSource.FromFile("marker_primary.png"),
                HeightRequest = 11.0,
                VerticalOptions = LayoutOptions.Start
            };
            locationImage.Triggers.Add(HideWhen(typeof(Image), "Location", ""));

            var locationLabel = new Label
            {
                FontSize = 11.0,
                MaxLines = 10,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = new Thickness(5, 0, 0, 0)
            };
            locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
            locationLabel.SetValue(Label.TextColorProperty, LookupStaticResource("Blue200Accent"));

            var locationLayout = new HorizontalStackLayout();
            Grid.SetRow(locationLayout, 3);
            locationLayout.Children.Add(locationImage);
            locationLayout.Children.Add(locationLabel);

            var notesLabel = new Label
            {
                FontSize = 10.0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 550,
                Padding = new Thickness(0, 5, 0, 0)
            };
            notesLabel.SetBinding(Label.TextProperty, new Binding("Observaciones"));
            notesLabel.SetValue(Label.TextColorProperty, LookupStaticResource("Gray300"));
            Grid.SetRow(notesLabel, 4);

            var dayTypeLabel = new Label
            {
                FontSize = 10.0,
                Padding = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.Bold
            };
            dayTypeLabel.SetBinding(Label.TextProperty, new Binding("TextoTipoDia"));
            dayTypeLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
            // While TextoTipoDia is exactly Vacacion, this setter overrides the bound text with
            // Vacaciones; any other value shows as bound.
            var vacationTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("TextoTipoDia"),
                Value = "Vacacion"
            };
            vacationTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Vacaciones" });
            dayTypeLabel.Triggers.Add(vacationTrigger);

            var dayTypeLayout = new HorizontalStackLayout
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
            Grid.SetRow(dayTypeLayout, 5);
            // The whole day-type row, not just its label, hides when TextoTipoDia is empty or
            // null.
            dayTypeLayout.Triggers.Add(HideWhen(typeof(HorizontalStackLayout), "TextoTipoDia", ""));
            dayTypeLayout.Children.Add(dayTypeLabel);

            // Rows in order: subject (auto), separator (star), schedule (fixed 20), location
            // (fixed 15), notes (auto) and day type (auto); each child is placed by its
            // Grid.SetRow value.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                RowSpacing = 0.0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(20.0)),
                    new RowDefinition(new GridLength(15.0)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star))
            };
            // Column 1 of the outer grid, beside the badge placed in column 0.
            Grid.SetColumn(grid, 1);
            grid.Children.Add(subjectLabel);
            grid.Children.Add(boxView);
            grid.Children.Add(scheduleLayout);
            grid.Children.Add(locationLayout);
            grid.Children.Add(notesLabel);
            grid.Children.Add(dayTypeLayout);

            // The auto-width first column sizes to the 50-wide badge; the star column gives the
            // details the remaining width.
            var root = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                ColumnSpacing = 3.0,
                Margin = new Thickness(0, 5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star))
            };
            root.Children.Add(frame);
            root.Children.Add(grid);

            return root;
        }

        /// <summary>
        /// Returns a trigger that sets IsVisible to false while the bound value equals the given
        /// string. TargetNullValue turns a null value into an empty string, so a trigger given an
        /// empty string also fires for null.
        /// </summary>
        private static DataTrigger HideWhen(Type targetType, string path, string value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(path) { TargetNullValue = "" },
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            return trigger;
        }

        /// <summary>
        /// Lookup order: the first VisualElement in parentValues whose Resources has the key, then
        /// the application resources, then null. Non-visual entries in parentValues are skipped.
        /// </summary>
        private object LookupStaticResource(string key)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var found))
                        return found;
                }
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                return value;

            return null;
        }
    }
}
