/*
 * Builds, in code, the visual card for one study item in EstudiosPage's list. LoadDataTemplate
 * nests a grid of bound labels inside a SimpleButton, a Frame and a padded stack, and returns the
 * stack as the item view. CreateLabel gives each label a shared look and binds its text to one
 * property of the item's binding context. HideWhen adds data triggers that hide a label for one
 * bound value, and GetResource looks up styles and colors first on the owning page and then on the
 * application. The root field must point at the owning page before LoadDataTemplate runs, because
 * both the click wiring and the resource lookup read it.
 */
using DevExpress.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvvoVan.Views.Datos
{
    public partial class EstudiosPage : ContentPage
    {
        private sealed partial class PlantillaEstudio
        {
            /// <summary>
            /// Owning page, read for its click handler and its resources, so it must be assigned
            /// before any card is built.
            /// </summary>
            internal EstudiosPage root;

            /// <summary>
            /// Each call creates a fresh set of controls, and all their bindings resolve against
            /// whatever binding context the list gives the returned view.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var layout = new VerticalStackLayout
                {
                    Padding = new Thickness(5),
                    Margin = new Thickness(5, 5, 5, 0)
                };

                var frame = new Frame
                {
                    Style = (Style)GetResource("cardButtonStyle"),
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                var button = new SimpleButton
                {
                    CornerRadius = new Microsoft.Maui.CornerRadius(10),
                    Padding = new Thickness(10),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    MinimumHeightRequest = 140
                };
                // Every card's button shares the page's handler, so that handler must tell cards
                // apart by the sender or its binding context.
                button.Clicked += root.btnModificarEstudio_Clicked;

                // Eight fixed rows hold the title, specialty and dates, then a 5-unit spacer in
                // row 3 that is left empty, then centre, level, type and hours. Column 0 is 40
                // units wide and is reserved for the icon.
                var grid = new Grid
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
                        new RowDefinition(new GridLength(15)),
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(new GridLength(40)),
                        new ColumnDefinition(GridLength.Star),
                    },
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var icon = new Microsoft.Maui.Controls.Image
                {
                    Source = ImageSource.FromFile("education_primary.png"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 35,
                    WidthRequest = 30
                };
                Grid.SetRow(icon, 0);
                Grid.SetColumn(icon, 0);
                // Spanning rows 0 to 2 (15 + 15 + 20 = 50 units) keeps the 35-unit icon beside the
                // title, specialty and dates only.
                Grid.SetRowSpan(icon, 3);
                grid.Children.Add(icon);

                var titulo = CreateLabel("Secondary", 12, LayoutOptions.Center, "TituloDescripcion");
                titulo.TextTransform = TextTransform.Uppercase;
                Grid.SetRow(titulo, 0);
                Grid.SetColumn(titulo, 1);
                grid.Children.Add(titulo);

                var especialidad = CreateLabel("Blue100Accent", 11, LayoutOptions.Start, "Especialidad", "Especialidad: {0}");
                Grid.SetRow(especialidad, 1);
                Grid.SetColumn(especialidad, 1);
                grid.Children.Add(especialidad);

                var fechas = new HorizontalStackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetRow(fechas, 2);
                Grid.SetColumn(fechas, 1);

                // Both date labels sit in one horizontal stack, so "Desde ..." and " hasta ..."
                // read as one line; the leading space in the second format is the gap between
                // them.
                var fechaIni = CreateLabel("Blue200Accent", 10, LayoutOptions.Start, "FechaIni", "Desde {0:dd/MM/yyyy}");
                fechas.Children.Add(fechaIni);

                var fechaFin = CreateLabel("Blue200Accent", 10, LayoutOptions.Start, "FechaFin", " hasta {0:dd/MM/yyyy}");
                // The trigger compares the bound FechaFin value with this string and hides the
                // whole " hasta ..." part when they match.
                HideWhen(fechaFin, "FechaFin", "01/01/0001");
                fechas.Children.Add(fechaFin);

                grid.Children.Add(fechas);

                var centro = CreateLabel("Blue200Accent", 11, LayoutOptions.Start, "Centro", "Centro: {0}");
                Grid.SetRow(centro, 4);
                // No column is set, so the label starts in column 0 and also spans the icon
                // column, using the full card width.
                Grid.SetColumnSpan(centro, 2);
                grid.Children.Add(centro);

                var nivel = CreateLabel("Blue200Accent", 11, LayoutOptions.Start, "NivelEstudiosDescripcion", "Nivel: {0}");
                Grid.SetRow(nivel, 5);
                Grid.SetColumnSpan(nivel, 2);
                grid.Children.Add(nivel);

                var tipo = CreateLabel("Blue200Accent", 11, LayoutOptions.Start, "TipoDescripcion", "Tipo: {0}");
                Grid.SetRow(tipo, 6);
                Grid.SetColumnSpan(tipo, 2);
                grid.Children.Add(tipo);

                var horas = CreateLabel("Blue100Accent", 11, LayoutOptions.Start, "Horas", "Duración: {0}h");
                // Visibility here depends on Tipo, not on Horas: the duration label is hidden when
                // the bound Tipo matches "0".
                HideWhen(horas, "Tipo", "0");
                Grid.SetRow(horas, 7);
                Grid.SetColumnSpan(horas, 2);
                grid.Children.Add(horas);

                button.Content = grid;
                frame.Content = button;
                layout.Children.Add(frame);
                return layout;
            }

            /// <summary>
            /// When stringFormat is null, the bound value is shown without formatting.
            /// TailTruncation with MaxLines 1 keeps each label on one line within its fixed row
            /// height.
            /// </summary>
            private Label CreateLabel(string colorKey, double fontSize, LayoutOptions verticalOptions, string path, string stringFormat = null)
            {
                var label = new Label
                {
                    TextColor = (Color)GetResource(colorKey),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = verticalOptions,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = fontSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                return label;
            }

            /// <summary>
            /// The setter applies only while the bound value equals value; otherwise the label
            /// keeps its default visibility.
            /// </summary>
            private static void HideWhen(Label label, string path, string value)
            {
                var trigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(path),
                    Value = value
                };
                trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                label.Triggers.Add(trigger);
            }

            /// <summary>
            /// Page resources take precedence over application resources with the same key. If
            /// neither has the key, null is returned, and the caller's cast leaves the style or
            /// color null.
            /// </summary>
            private object GetResource(string key)
            {
                if (root.Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }
    }
}
