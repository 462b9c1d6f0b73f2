/*
 * Builds, in code, the card shown for each study item on the page. Each card is a frame holding a
 * clickable button, and the button's grid lays out an icon and one-line texts bound to the item's
 * properties. CrearPlantillaEstudio assembles the card. It gets each bound label from
 * CrearEtiquetaEstudio and gets triggers that hide a label for a given bound value from
 * CrearOcultarSi. Colours and the frame style come from BuscarRecurso, which searches the page's
 * resources before the application's.
 */
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;
using EvvoVan.Clases;
using EvvoVan.Modelos;
using Microsoft.VisualBasic;
using System.Collections.ObjectModel;
using static DevExpress.Maui.Core.FilteringController;

namespace EvvoVan.Views.Datos;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EstudiosPage : ContentPage
{
    ClasWebApiRest ws = new ClasWebApiRest();
    public ObservableCollection<ItemEstudioDT> ItemsCompletoEstudios { get; set; }

    // Plantilla de la tarjeta de cada estudio
    DataTemplate CrearPlantillaEstudio()
    {
        // The factory lambda runs each time a card is created, so every item gets its own controls
        // and click subscription. No binding source is set here, so the label paths resolve
        // against the card's binding context.
        return new DataTemplate(() =>
        {
            var marco = new Frame
            {
                Style = (Style)BuscarRecurso("cardButtonStyle"),
                Padding = new Thickness(0),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var boton = new DevExpress.Maui.Controls.SimpleButton
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 140
            };
            // Every card's button shares this one handler, so cards can only be told apart through
            // the sender.
            boton.Clicked += btnModificarEstudio_Clicked;

            // Eight fixed rows (15+15+20+5+15+15+15+15 = 115 units, plus 20 of vertical padding =
            // 135) fit inside the button's 140 minimum. Row 3 is a 5-unit empty gap, and column 0
            // is 40 wide for the icon.
            var rejilla = new Grid
            {
                Padding = new Thickness(10, 10),
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(new GridLength(5)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15)),
                    new RowDefinition(new GridLength(15))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(GridLength.Star)
                },
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var imagen = new Image
            {
                Source = ImageSource.FromFile("education_primary.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                WidthRequest = 30
            };
            Grid.SetRow(imagen, 0);
            Grid.SetColumn(imagen, 0);
            // Spanning rows 0 to 2 (50 units) keeps the 35-high icon level with the title,
            // specialty and dates.
            Grid.SetRowSpan(imagen, 3);
            rejilla.Children.Add(imagen);

            var titulo = CrearEtiquetaEstudio("Secondary", 12, LayoutOptions.Center, "TituloDescripcion", null);
            titulo.TextTransform = TextTransform.Uppercase;
            Grid.SetRow(titulo, 0);
            Grid.SetColumn(titulo, 1);
            rejilla.Children.Add(titulo);

            var especialidad = CrearEtiquetaEstudio("Blue100Accent", 11, LayoutOptions.Start, "Especialidad", "Especialidad: {0}");
            Grid.SetRow(especialidad, 1);
            Grid.SetColumn(especialidad, 1);
            rejilla.Children.Add(especialidad);

            // A horizontal stack lets the end-date text follow directly after the start date on
            // row 2, whatever the start's width.
            var fechas = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(fechas, 2);
            Grid.SetColumn(fechas, 1);

            var desde = CrearEtiquetaEstudio("Blue200Accent", 10, LayoutOptions.Start, "FechaIni", "Desde {0:dd/MM/yyyy}");
            fechas.Children.Add(desde);

            var hasta = CrearEtiquetaEstudio("Blue200Accent", 10, LayoutOptions.Start, "FechaFin", " hasta {0:dd/MM/yyyy}");
            // Hides the " hasta ..." part when FechaFin matches the given value, so only the
            // "Desde ..." text remains.
            hasta.Triggers.Add(CrearOcultarSi("FechaFin", "01/01/0001"));
            fechas.Children.Add(hasta);
            rejilla.Children.Add(fechas);

            var centro = CrearEtiquetaEstudio("Blue200Accent", 11, LayoutOptions.Start, "Centro", "Centro: {0}");
            Grid.SetRow(centro, 4);
            // No column is set, so this label starts at column 0. Spanning both columns, it runs
            // under the icon from the card's left edge. Rows 5 to 7 are laid out the same way.
            Grid.SetColumnSpan(centro, 2);
            rejilla.Children.Add(centro);

            var nivel = CrearEtiquetaEstudio("Blue200Accent", 11, LayoutOptions.Start, "NivelEstudiosDescripcion", "Nivel: {0}");
            Grid.SetRow(nivel, 5);
            Grid.SetColumnSpan(nivel, 2);
            rejilla.Children.Add(nivel);

            var tipo = CrearEtiquetaEstudio("Blue200Accent", 11, LayoutOptions.Start, "TipoDescripcion", "Tipo: {0}");
            Grid.SetRow(tipo, 6);
            Grid.SetColumnSpan(tipo, 2);
            rejilla.Children.Add(tipo);

            var duracion = CrearEtiquetaEstudio("Blue100Accent", 11, LayoutOptions.Start, "Horas", "Duración: {0}h");
            // The text comes from Horas, but visibility is decided by a different property, Tipo,
            // which hides the label when it matches "0".
            duracion.Triggers.Add(CrearOcultarSi("Tipo", "0"));
            Grid.SetRow(duracion, 7);
            Grid.SetColumnSpan(duracion, 2);
            rejilla.Children.Add(duracion);

            boton.Content = rejilla;
            marco.Content = boton;
            return marco;
        });
    }

    Label CrearEtiquetaEstudio(string recursoColor, double tamanoLetra, LayoutOptions vertical, string ruta, string formato)
    {
        var etiqueta = new Label
        {
            TextColor = (Color)BuscarRecurso(recursoColor),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = vertical,
            HorizontalTextAlignment = TextAlignment.Start,
            FontSize = tamanoLetra,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };
        // A null formato, as passed for the title, shows the bound value without formatting.
        etiqueta.SetBinding(Label.TextProperty, new Binding(ruta, stringFormat: formato));
        return etiqueta;
    }

    DataTrigger CrearOcultarSi(string ruta, object valor)
    {
        var disparador = new DataTrigger(typeof(Label))
        {
            Binding = new Binding(ruta),
            Value = valor
        };
        // The setter only applies while the bound value equals Value; otherwise IsVisible goes
        // back to its normal value.
        disparador.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        return disparador;
    }

    object BuscarRecurso(string clave)
    {
        // Page-level entries take precedence over application entries with the same key.
        if (Resources.TryGetValue(clave, out var valor))
            return valor;
        // If neither dictionary has the key, or there is no current application, valor is left
        // null, so the callers' casts yield null.
        Application.Current?.Resources.TryGetValue(clave, out valor);
        return valor;
    }
}
