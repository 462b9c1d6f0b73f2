/*
 * Builds, in code, the item template for the page's work-experience list. Each item becomes a
 * padded stack holding a styled card, whose content is a button wrapping an eight-row, two-column
 * grid of labels bound to the item's fields. Colors and the card style are looked up by key
 * through BuscarRecurso, first in the page's resources and then in the application's. Clicking any
 * card's button runs btnModificarExperiencia_Clicked. Two data triggers hide the end-date and
 * leave-reason labels when those values are empty.
 */
using Controls.UserDialogs.Maui;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Text.Json;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Converters;

namespace EvvoVan.Views.Datos;

using System.Net.Http;

public partial class ExperienciaPage : ContentPage
{
    private DataTemplate CrearPlantillaExperiencia()
    {
        // The factory lambda runs for each item the list creates, so every control, trigger and
        // click subscription is new per item, and its bindings resolve against that item's
        // BindingContext.
        return new DataTemplate(() =>
        {
            // Local helper for single-line, tail-truncated 11-point labels. The color comes from a
            // resource key, and the text comes from a binding path passed through a composite
            // format; for example, NombreSector with "Sector: {0}" shows the sector name after the
            // prefix.
            Label CrearTexto(string claveColor, string ruta, string formato)
            {
                var texto = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 11,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
                // If the key is found in neither dictionary, BuscarRecurso returns null and null
                // is assigned as the text color.
                texto.SetValue(Label.TextColorProperty, BuscarRecurso(claveColor));
                texto.SetBinding(Label.TextProperty, new Binding(ruta, stringFormat: formato));
                return texto;
            }

            // Puts a detail label in the given row of column 1, to the right of the 50-unit icon
            // column.
            Label CrearDetalle(string claveColor, int fila, string ruta, string formato)
            {
                var detalle = CrearTexto(claveColor, ruta, formato);
                Grid.SetRow(detalle, fila);
                Grid.SetColumn(detalle, 1);
                return detalle;
            }

            var contenedor = new VerticalStackLayout
            {
                Padding = new Thickness(5),
                Margin = new Thickness(5, 5, 5, 0)
            };

            var tarjeta = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // The style is resolved once, when each item's controls are built, not re-read when
            // resources change later.
            tarjeta.SetValue(VisualElement.StyleProperty, BuscarRecurso("cardButtonStyle"));

            var boton = new DevExpress.Maui.Controls.SimpleButton
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The sender seen by the handler is this button, whose inherited BindingContext is the
            // tapped item.
            boton.Clicked += btnModificarExperiencia_Clicked;

            // Row 0 (15 units) holds the company name and row 1 the dates. Rows 2–4 hold the icon
            // in column 0, rows 3–5 hold sector, area and position, row 6 stays empty, and row 7
            // holds the leave reason. The star rows split the remaining height equally.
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

            var empresa = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextTransform = TextTransform.Uppercase,
                MaxLines = 1
            };
            empresa.SetValue(Label.TextColorProperty, BuscarRecurso("Secondary"));
            Grid.SetRow(empresa, 0);
            Grid.SetColumnSpan(empresa, 2);
            empresa.SetBinding(Label.TextProperty, new Binding("NombreEmpresa"));
            grid.Children.Add(empresa);

            var fechas = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(fechas, 1);
            Grid.SetColumnSpan(fechas, 2);

            fechas.Children.Add(CrearTexto("Blue100Accent", "FechaIni", "Desde {0:dd/MM/yyyy}"));

            var hasta = CrearTexto("Blue100Accent", "FechaFin", " hasta {0:dd/MM/yyyy}");
            // When the converter reports FechaFin as null or whitespace, the " hasta …" label is
            // hidden, so only the "Desde" start date remains.
            var sinFechaFin = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("FechaFin", converter: new IsStringNullOrWhiteSpaceConverter()),
                Value = "True"
            };
            sinFechaFin.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            hasta.Triggers.Add(sinFechaFin);
            fechas.Children.Add(hasta);
            grid.Children.Add(fechas);

            var icono = new Image
            {
                Source = ImageSource.FromFile("docs_primary.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 18, 0, 0),
                HeightRequest = 30,
                WidthRequest = 30
            };
            Grid.SetRow(icono, 2);
            Grid.SetColumn(icono, 0);
            Grid.SetRowSpan(icono, 3);
            grid.Children.Add(icono);

            grid.Children.Add(CrearDetalle("Blue200Accent", 3, "NombreSector", "Sector:         {0}"));
            grid.Children.Add(CrearDetalle("Blue200Accent", 4, "NombreAreaFun", "Área:            {0}"));
            grid.Children.Add(CrearDetalle("Blue200Accent", 5, "NombrePuesto", "Puesto:        {0}"));

            var causaBaja = CrearDetalle("Secondary", 7, "CausaBaja", "Causa baja: {0}");
            // Compares the raw CausaBaja value with the empty string, so the trigger fires only
            // for exactly "" and hides the "Causa baja:" row.
            var sinCausaBaja = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("CausaBaja"),
                Value = ""
            };
            sinCausaBaja.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            causaBaja.Triggers.Add(sinCausaBaja);
            grid.Children.Add(causaBaja);

            // The nesting is grid inside button, inside frame, inside stack; the stack is the root
            // that the template returns.
            boton.Content = grid;
            tarjeta.Content = boton;
            contenedor.Children.Add(tarjeta);
            return contenedor;
        });
    }

    /// <summary>
    /// Checks the page's own resources before the application's, so a page entry overrides an
    /// application entry with the same key. Returns null when the key is absent from both, or when
    /// there is no current application.
    /// </summary>
    private object BuscarRecurso(string clave)
    {
        if (Resources.TryGetValue(clave, out var valor))
            return valor;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out valor))
            return valor;
        return null;
    }
}
