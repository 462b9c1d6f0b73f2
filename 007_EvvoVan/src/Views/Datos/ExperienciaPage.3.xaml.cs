/*
 * Builds in code the item template for work-experience cards. Each card is a frame wrapping a
 * button whose content is a grid of bound labels and an icon. Colours and the card style are
 * looked up by key through FindStaticResource, which tries the page's resources and then the
 * application's. Data triggers hide the end-date and termination-cause labels depending on the
 * bound values.
 */
using CommunityToolkit.Maui.Converters;

namespace EvvoVan.Views.Datos;

public partial class ExperienciaPage : ContentPage
{
    private DataTemplate CreateExperienciaTemplate()
    {
        // The factory lambda builds a fresh set of controls for each card it creates, and the
        // bindings resolve against each card's own binding context.
        return new DataTemplate(() =>
        {
            var frame = new Frame
            {
                Style = FindStaticResource("cardButtonStyle") as Style,
                Padding = new Thickness(5),
                Margin = new Thickness(5, 5, 5, 10),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var button = new DevExpress.Maui.Controls.SimpleButton
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The same click handler is attached to every card's button.
            button.Clicked += btnModificarExperiencia_Clicked;

            // Row 0 is fixed at 15 units for the company name, and seven star rows share the
            // remaining height. Column 0 is fixed at 50 units for the icon. Rows 0-5 and 7 are
            // filled below, and row 6 is left empty.
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(50)),
                    new ColumnDefinition(GridLength.Star)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Local helper for the one-line, 11-point detail labels. The colour comes from a
            // resource key, and it ends up null if the key is missing or is not a Color.
            Label CreateDetailLabel(string colorKey, string path, string format)
            {
                var label = new Label
                {
                    TextColor = FindStaticResource(colorKey) as Color,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 11,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
                // The format wraps the bound value. For example, "Desde {0:dd/MM/yyyy}" with 3
                // March 2021 shows "Desde 03/03/2021" where the culture's date separator is "/".
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
                return label;
            }

            var empresaLabel = new Label
            {
                TextColor = FindStaticResource("Secondary") as Color,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase,
                MaxLines = 1
            };
            empresaLabel.SetBinding(Label.TextProperty, new Binding("NombreEmpresa"));
            grid.Add(empresaLabel, 0, 0);
            // Spanning both columns lets the company name run over the icon column.
            Grid.SetColumnSpan(empresaLabel, 2);

            var fechasLayout = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            fechasLayout.Add(CreateDetailLabel("Blue100Accent", "FechaIni", "Desde {0:dd/MM/yyyy}"));

            var fechaFinLabel = CreateDetailLabel("Blue100Accent", "FechaFin", " hasta {0:dd/MM/yyyy}");
            // The converter turns FechaFin into whether it is a non-empty string. When that result
            // matches "False", the setter hides the label, leaving only the start date.
            var fechaFinTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("FechaFin", converter: new IsStringNotNullOrEmptyConverter()),
                Value = "False"
            };
            fechaFinTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            fechaFinLabel.Triggers.Add(fechaFinTrigger);
            fechasLayout.Add(fechaFinLabel);

            grid.Add(fechasLayout, 0, 1);
            Grid.SetColumnSpan(fechasLayout, 2);

            var image = new Image
            {
                Source = ImageSource.FromFile("docs_primary.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 18, 0, 0),
                HeightRequest = 30,
                WidthRequest = 30
            };
            // The icon sits in column 0 across rows 2-4, beside the sector, area and position
            // labels.
            grid.Add(image, 0, 2);
            Grid.SetRowSpan(image, 3);

            // The spaces inside the format strings line the values up after their captions.
            grid.Add(CreateDetailLabel("Blue200Accent", "NombreSector", "Sector:         {0}"), 1, 3);
            grid.Add(CreateDetailLabel("Blue200Accent", "NombreAreaFun", "Área:            {0}"), 1, 4);
            grid.Add(CreateDetailLabel("Blue200Accent", "NombrePuesto", "Puesto:        {0}"), 1, 5);

            var causaBajaLabel = CreateDetailLabel("Secondary", "CausaBaja", "Causa baja: {0}");
            // When CausaBaja equals the empty string, this trigger hides the termination-cause
            // line in row 7.
            var causaBajaTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("CausaBaja"),
                Value = ""
            };
            causaBajaTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            causaBajaLabel.Triggers.Add(causaBajaTrigger);
            grid.Add(causaBajaLabel, 1, 7);

            // Nesting order is grid inside button inside frame, and the frame is the template's
            // root.
            button.Content = grid;
            frame.Content = button;
            return frame;
        });
    }

    /// <summary>
    /// Returns the first match for the key from the page resources, then from the application
    /// resources when an application exists. Otherwise it returns null, which callers' `as` casts
    /// pass through as a null style or colour.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
