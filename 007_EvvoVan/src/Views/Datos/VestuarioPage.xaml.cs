/*
 * Builds a page in code where the user picks a size for each garment and saves the choices.
 * InitializeComponent assembles the whole view tree and binds each part's visibility to view model
 * flags. IsBusyInicial swaps the header for a shimmer placeholder. NoHayDatos swaps the list for
 * an empty-state card and hides the save button. SolicitudEnviada swaps the list and the save
 * button for a confirmation card. IsBusy drives the loading popup. Saving validates and asks for
 * confirmation before calling GuardarVestuario, and Continuar pops the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using EvvoVan.ViewModels.MisDatos;
using CommunityToolkit.Maui.Converters;
using DevExpress.Maui.Controls;
using SkiaSharp.Extended.UI.Controls;

namespace EvvoVan.Views.Datos
{
    public partial class VestuarioPage : ContentPage
    {
        /// <summary>
        /// Views created in InitializeComponent and kept as fields; popUpCargando is closed
        /// directly from btnGuardar_Clicked when a save returns null.
        /// </summary>
        private DXPopup popUpCargando;
        private CollectionView collectionViewEstudios;
        private SKLottieView lottieEnviada;
        private SimpleButton btnVolver;
        private SimpleButton btnGuardar;
        /// <summary>
        /// Same instance as BindingContext; OnAppearing and popUpCargando_Closing read it without
        /// casting.
        /// </summary>
        private VestuarioViewModel viewModel;

        public VestuarioPage(VestuarioViewModel viewModel)
        {
            // The tree is built before BindingContext is set, so its bindings first resolve
            // against the view model on the next line.
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Loads the garments and their sizes, and closes the loading popup the profile page left
        /// open.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any exception from loading or closing the popup is caught and ignored, so the page
            // still appears.
            try
            {
                // Runs on every appearance, including a return from another page, so the list is
                // reloaded each time.
                viewModel.CargaDatos();
                if (App.miMainPage.popup != null)
                {
                    // The close is not awaited, and the reference is cleared at once so a later
                    // appearance does not try to close the same popup again.
                    _ = App.miMainPage.popup.CloseAsync();
                    App.miMainPage.popup = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One card per garment: its name and a picker of its sizes, whose position is the
        /// garment's Index (the chosen size).
        /// </summary>
        private object LoadDataTemplate()
        {
            var nombre = new Label
            {
                TextColor = GetRecurso("Blue100Accent") as Color,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 13,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Margin = new Thickness(0, 0, 0, 10)
            };
            nombre.SetBinding(Label.TextProperty, new Binding("NombrePrenda"));

            // The sizes are bound before the position in them, so the position finds its list.
            var talla = new DevExpress.Maui.Editors.ComboBoxEdit();
            // DisplayMember and ValueMember only shape what the picker shows; it is SelectedIndex
            // that writes back to Index. With Tallas [S, M, L], choosing L sets Index to 2.
            talla.SetBinding(DevExpress.Maui.Editors.ItemsEditBase.ItemsSourceProperty, new Binding("Tallas"));
            talla.SetBinding(DevExpress.Maui.Editors.ComboBoxEdit.SelectedIndexProperty, new Binding("Index", BindingMode.TwoWay));
            talla.Style = GetRecurso("ComboBoxEditStyle") as Style;
            talla.LabelText = "Talla";
            talla.DisplayMember = "NombreTalla";
            talla.ValueMember = "IdTalla";
            talla.IsFilterEnabled = true;
            // With Contains filtering, typing "L" keeps every size whose name contains that
            // letter, such as L and XL.
            talla.FilterCondition = DevExpress.Maui.Core.DataFilterCondition.Contains;
            talla.PickerShowMode = DevExpress.Maui.Editors.DropDownShowMode.Dialog;
            talla.ReserveBottomTextLine = true;

            var tarjeta = new Frame
            {
                Style = GetRecurso("cardButtonStyle") as Style,
                Padding = new Thickness(15, 15, 15, 5),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Content = new StackLayout { Children = { nombre, talla } }
            };
            // The outer stack only adds spacing around the card between items.
            return new VerticalStackLayout { Padding = new Thickness(5), Margin = new Thickness(5, 5, 5, 0), Children = { tarjeta } };
        }

        private void InitializeComponent()
        {
            var gridPrincipal = new Grid();
            gridPrincipal.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var scroll = new ScrollView { ZIndex = 1 };
            Grid.SetRow(scroll, 0);

            var contenido = new VerticalStackLayout();

            // Popup de carga
            popUpCargando = new DXPopup
            {
                StyleId = "popUpCargando",
                CloseOnScrimTap = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                BackgroundColor = Colors.White,
                VerticalAlignment = PopupVerticalAlignment.Bottom,
                AllowScrim = true,
                AllowShadow = true,
                Margin = new Thickness(10)
            };
            popUpCargando.SetBinding(DXPopup.IsOpenProperty, new Binding("IsBusy"));
            popUpCargando.Closing += popUpCargando_Closing;

            var stackPopup = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10),
                Padding = new Thickness(10)
            };
            var lottieSubiendo = new SKLottieView
            {
                RepeatCount = -1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Source = new SKFileLottieImageSource { File = "uploading.json" },
                HeightRequest = 100,
                WidthRequest = 100,
                Margin = new Thickness(10, -10, 10, 0)
            };
            Grid.SetColumn(lottieSubiendo, 0);
            Grid.SetColumnSpan(lottieSubiendo, 2);
            stackPopup.Children.Add(lottieSubiendo);
            stackPopup.Children.Add(CrearLabelEspera(new Thickness(5, -15, 5, 0), LayoutOptions.Start));
            popUpCargando.Content = stackPopup;
            contenido.Children.Add(popUpCargando);

            // Cabecera
            var cabecera = CrearCabecera();
            cabecera.ZIndex = 1;
            cabecera.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusyInicial", converter: new InvertedBoolConverter()));
            Grid.SetRow(cabecera, 0);
            Grid.SetRowSpan(cabecera, 2);
            contenido.Children.Add(cabecera);

            // Carga inicial
            var shimmer = new ShimmerView
            {
                WaveWidth = 0.5,
                WaveBackgroundOpacity = 1,
                BackgroundColor = Colors.Transparent
            };
            Grid.SetRow(shimmer, 0);
            shimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusyInicial"));
            shimmer.SetBinding(ShimmerView.IsLoadingProperty, new Binding("IsBusyInicial"));

            var stackCargando = new VerticalStackLayout { ZIndex = 3 };
            var cabeceraCargando = CrearCabecera();
            cabeceraCargando.ZIndex = 2;
            stackCargando.Children.Add(cabeceraCargando);
            var frameEspera = new Frame
            {
                ZIndex = 3,
                Style = GetRecurso("cardButtonStyle") as Style,
                HeightRequest = 80,
                Padding = new Thickness(0),
                Margin = new Thickness(10, -30, 10, 10),
                Content = CrearLabelEspera(new Thickness(5), LayoutOptions.Center)
            };
            stackCargando.Children.Add(frameEspera);
            shimmer.LoadingView = stackCargando;
            contenido.Children.Add(shimmer);

            // Listado de vestuario
            var stackDatos = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ZIndex = 2,
                Margin = new Thickness(10, -40, 10, 0)
            };
            stackDatos.SetBinding(VisualElement.IsVisibleProperty, new Binding("SolicitudEnviada", converter: new InvertedBoolConverter()));

            collectionViewEstudios = new CollectionView
            {
                StyleId = "collectionViewEstudios",
                Margin = new Thickness(5, 5, 5, 0),
                VerticalOptions = LayoutOptions.Fill,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            collectionViewEstudios.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
            collectionViewEstudios.SetBinding(ItemsView.ItemsSourceProperty, new Binding("VestuarioDataCollection"));
            stackDatos.Children.Add(collectionViewEstudios);

            var frameSinDatos = new Frame
            {
                Style = GetRecurso("cardButtonStyle") as Style,
                Padding = new Thickness(0),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            frameSinDatos.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos"));
            var stackSinDatos = new VerticalStackLayout();
            stackSinDatos.Children.Add(new SKLottieView
            {
                RepeatCount = -1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Source = new SKFileLottieImageSource { File = "nodata.json" },
                HeightRequest = 100,
                WidthRequest = 100,
                Margin = new Thickness(10, 10, 10, 0)
            });
            stackSinDatos.Children.Add(new Label
            {
                TextColor = GetRecurso("Secondary") as Color,
                Margin = new Thickness(5, -10, 5, 20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "RobotoLight",
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Text = "Sin datos para mostrar"
            });
            frameSinDatos.Content = stackSinDatos;
            stackDatos.Children.Add(frameSinDatos);
            contenido.Children.Add(stackDatos);

            // Solicitud enviada
            var frameEnviada = new Frame
            {
                ZIndex = 2,
                Margin = new Thickness(20, -30, 20, 0),
                Style = GetRecurso("cardButtonStyle") as Style,
                Padding = new Thickness(0),
                HeightRequest = 350,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = true,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            frameEnviada.SetBinding(VisualElement.IsVisibleProperty, new Binding("SolicitudEnviada"));

            var stackEnviada = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lottieEnviada = new SKLottieView
            {
                StyleId = "lottieEnviada",
                RepeatCount = 0,
                Source = new SKFileLottieImageSource { File = "sent.json" },
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 200,
                WidthRequest = 200
            };
            lottieEnviada.SetBinding(SKAnimatedSurfaceView.IsAnimationEnabledProperty, new Binding("SolicitudEnviada"));
            stackEnviada.Children.Add(lottieEnviada);
            stackEnviada.Children.Add(new Label
            {
                Margin = new Thickness(0, -40),
                Text = "¡Tallas del vestuario, actualizadas correctamente!",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Colors.DarkGreen
            });
            stackEnviada.Children.Add(new Label
            {
                Margin = new Thickness(0, 40),
                Text = "Ya puedes seguir navegando por la app...",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = GetRecurso("Primary") as Color
            });
            btnVolver = new SimpleButton
            {
                StyleId = "btnVolver",
                Text = "Continuar",
                Margin = new Thickness(10),
                WidthRequest = 120,
                BorderColor = GetRecurso("Secondary") as Color,
                CornerRadius = new CornerRadius(10),
                BorderThickness = 1,
                BackgroundColor = Colors.White,
                TextColor = GetRecurso("Secondary") as Color
            };
            btnVolver.Clicked += btnVolver_Clicked;
            stackEnviada.Children.Add(btnVolver);
            frameEnviada.Content = stackEnviada;
            contenido.Children.Add(frameEnviada);

            scroll.Content = contenido;
            gridPrincipal.Children.Add(scroll);

            // Botón guardar
            var frameGuardar = new Frame
            {
                Style = GetRecurso("cardButtonStyle") as Style,
                Padding = new Thickness(5),
                BorderColor = Colors.Transparent,
                BackgroundColor = Colors.Transparent,
                ZIndex = 3,
                Margin = new Thickness(25),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 50,
                WidthRequest = 100
            };
            frameGuardar.SetBinding(VisualElement.IsVisibleProperty, new Binding("SolicitudEnviada", converter: new InvertedBoolConverter()));
            Grid.SetRow(frameGuardar, 1);

            btnGuardar = new SimpleButton
            {
                StyleId = "btnGuardar",
                TextColor = Colors.White,
                Text = "Guardar",
                FontSize = 13,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                BorderColor = GetRecurso("Primary") as Color,
                BorderThickness = 1,
                BackgroundColor = GetRecurso("Primary") as Color,
                CornerRadius = new CornerRadius(15),
                ShowShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalContentAlignment = TextAlignment.Center,
                HeightRequest = 50
            };
            btnGuardar.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
            btnGuardar.Clicked += btnGuardar_Clicked;

            var contenidoGuardar = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center };
            contenidoGuardar.Children.Add(new Image
            {
                Source = ImageSource.FromFile("guardar_white.png"),
                HeightRequest = 22
            });
            contenidoGuardar.Children.Add(new Label
            {
                Text = "Guardar",
                TextColor = GetRecurso("White") as Color,
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(3)
            });
            btnGuardar.Content = contenidoGuardar;
            frameGuardar.Content = btnGuardar;
            gridPrincipal.Children.Add(frameGuardar);

            Content = gridPrincipal;
        }

        /// <summary>
        /// Returns a new header on each call, because a view can have only one parent. One copy is
        /// the visible header and the other sits inside the shimmer's loading view.
        /// </summary>
        private Frame CrearCabecera()
        {
            var cabecera = new Frame
            {
                BackgroundColor = GetRecurso("Primary") as Color,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 120,
                CornerRadius = 20,
                Margin = new Thickness(-5, -10, -5, 0)
            };
            var stackCabecera = new VerticalStackLayout();
            stackCabecera.Children.Add(new Label
            {
                Text = "Revisa tu vestuario",
                TextColor = Colors.White,
                FontSize = 18,
                FontFamily = "RobotoBold",
                HorizontalOptions = LayoutOptions.Center
            });
            stackCabecera.Children.Add(new Label
            {
                Text = "¿Has indicado tu talla en todos los EPIs?",
                TextColor = Colors.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center
            });
            cabecera.Content = stackCabecera;
            return cabecera;
        }

        /// <summary>
        /// Shared by the popup and the shimmer card, which differ only in margin and vertical
        /// placement.
        /// </summary>
        private Label CrearLabelEspera(Thickness margen, LayoutOptions verticalOptions)
        {
            return new Label
            {
                TextColor = GetRecurso("Secondary") as Color,
                Margin = margen,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = verticalOptions,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "RobotoLight",
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Text = "Un segundo..."
            };
        }

        /// <summary>
        /// Looks in the page's resources first, then in the application's. A missing key returns
        /// null, which the callers' "as Color" and "as Style" casts pass on as null.
        /// </summary>
        private object GetRecurso(string clave)
        {
            if (Resources.TryGetValue(clave, out var valor))
            {
                return valor;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out valor))
            {
                return valor;
            }
            return null;
        }

        private void popUpCargando_Closing(object sender, CancelEventArgs e)
        {
            // The loading popup cannot be closed while a save runs; it closes when IsBusy goes
            // false through its binding.
            e.Cancel = viewModel.IsBusy;
        }

        private async void btnGuardar_Clicked(object sender, EventArgs e)
        {
            VestuarioViewModel vm = (VestuarioViewModel)BindingContext;
            bool respuesta;
            // Only valid fields get the confirmation dialog; with invalid fields the code goes
            // straight to GuardarVestuario.
            bool camposValidos = vm.ValidarCampos();

            if (camposValidos)
            {
                respuesta = await DisplayAlert("PortalApp", "Tu solicitud se tramitará y esta acción NO permitirá modificar más adelante. ¿Deseas continuar con la solicitud?", "Ok", "Cancelar");
                if (respuesta == false)
                {
                    return;
                }
            }

            // The result is typed dynamic and is only tested for null here.
            dynamic resultado = await vm.GuardarVestuario();
            // A null result is a failure the view model has not shown ("KO-" answers it shows).
            if (resultado == null)
            {
                // Closes the popup directly rather than through the IsBusy binding, before the
                // error alert is shown.
                popUpCargando.IsOpen = false;
                await DisplayAlert("PortalApp", "Ha ocurrido un error con tu solicitud. Vuelve a intentarlo y si el error persiste, ponte en contacto con nosotros", "Ok");
            }
        }

        private async void btnVolver_Clicked(object sender, EventArgs e)
        {
            // Returns to the previous page, whose own OnAppearing then runs.
            await Navigation.PopAsync();
        }
    }
}
