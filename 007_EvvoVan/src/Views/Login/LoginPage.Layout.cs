/*
 * Builds the login page's controls in code: a header animation, a shimmer card shown while IsBusy,
 * user and password editors bound two-way to the binding context, and a company-database popup
 * whose open state follows MostrarPopUpEmpresasBD.
 */
using EvvoVan.Models;
using EvvoVan.Services;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Editors;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using SkiaSharp.Extended.UI.Controls;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DXControls = DevExpress.Maui.Controls;
using Task = System.Threading.Tasks.Task;

namespace EvvoVan.Views.Login
{
    public partial class LoginPage : ContentPage, IQueryAttributable
    {
        private Button btnCancelar;
        private StackLayout layout;
        private TextEdit Usuario;
        private StackLayout layoutPassword;
        private PasswordEdit Password;
        private DXControls.DXPopup popUpEmpresaBD;
        private Label lblTituloPopUp;
        private ComboBoxEdit cboEmpresasBD;
        private Button btnCancelarFiltros;
        private Button btnAceptar;

        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            Title = "Inicio de sesión";
            BackgroundColor = (Color)BuscarRecurso("Primary");
            Resources.Add("FirstValidationErrorConverter", new Converters.FirstValidationErrorConverter());
            Resources.Add(new ResourceDictionary { { "InvertedBoolConverter", new InvertedBoolConverter() } });

            var contenido = new VerticalStackLayout();
            contenido.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)BuscarRecurso("White"), (Color)BuscarRecurso("Black"));

            btnCancelar = new Button
            {
                Text = "Cancelar",
                ZIndex = 2,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Colors.White,
                BackgroundColor = Colors.Transparent,
                CornerRadius = 2
            };
            btnCancelar.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            btnCancelar.Clicked += btnCancelar_Clicked;
            contenido.Children.Add(btnCancelar);

            var animacion = new SKLottieView
            {
                RepeatCount = -1,
                Source = new SKFileLottieImageSource { File = "login.json" },
                HeightRequest = 550,
                Rotation = 5,
                WidthRequest = 600,
                Margin = new Thickness(0, -70, 0, -60)
            };
            contenido.Children.Add(animacion);

            layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, -180, 20, 0),
                Padding = new Thickness(0, 10, 0, 0)
            };

            var lblTitulo = new Label
            {
                Text = "Inicio de sesión",
                FontSize = 20,
                FontFamily = "RobotoBold",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, -60, 20, 0),
                TextColor = (Color)BuscarRecurso("Primary")
            };
            layout.Children.Add(lblTitulo);

            var imagenCarga = new Image
            {
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 60, 10, 10),
                HorizontalOptions = LayoutOptions.Center
            };
            imagenCarga.SetBinding(Image.SourceProperty, "Imagen");

            var lblMensaje = new Label
            {
                TextColor = (Color)BuscarRecurso("Secondary"),
                Margin = new Thickness(5, -10, 5, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "RobotoLight",
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            lblMensaje.SetBinding(Label.TextProperty, "Mensaje");

            var contenidoTarjeta = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            contenidoTarjeta.Children.Add(imagenCarga);
            contenidoTarjeta.Children.Add(lblMensaje);

            var tarjeta = new Frame
            {
                Style = (Style)BuscarRecurso("cardButtonStyle"),
                HeightRequest = 200,
                Padding = new Thickness(0),
                Margin = new Thickness(10, 10, 5, 10),
                Content = contenidoTarjeta
            };

            var vistaCarga = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            vistaCarga.Children.Add(tarjeta);

            var shimmer = new DXControls.ShimmerView
            {
                WaveWidth = 0.5,
                ZIndex = 3,
                WaveBackgroundOpacity = 1,
                BackgroundColor = Colors.White,
                LoadingView = vistaCarga
            };
            shimmer.SetBinding(DXControls.ShimmerView.IsLoadingProperty, "IsBusy");
            layout.Children.Add(shimmer);

            var layoutUsuario = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layoutUsuario.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            layoutUsuario.Children.Add(new Image
            {
                Source = ImageSource.FromFile("user_primary.png"),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 5, 0),
                HorizontalOptions = LayoutOptions.Start
            });

            Usuario = new TextEdit
            {
                ReturnType = ReturnType.Next,
                Style = (Style)BuscarRecurso("TextEditStyle"),
                TextFontSize = 15,
                BoxPadding = new Thickness(15, 17, 15, 15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderText = "Usuario"
            };
            Usuario.Focused += Usuario_Focused;
            Usuario.Unfocused += Usuario_Unfocused;
            Usuario.SetBinding(EditBase.ErrorTextProperty, "ErrorUsuario");
            Usuario.SetBinding(EditBase.HasErrorProperty, new Binding("Usuario.IsValid", converter: (IValueConverter)BuscarRecurso("InvertedBoolConverter")));
            Usuario.SetBinding(TextEditBase.TextProperty, new Binding("Usuario.Value", BindingMode.TwoWay));
            Usuario.Triggers.Add(new DataTrigger(typeof(TextEdit))
            {
                Binding = new Binding("Usuario.IsValid"),
                Value = "False"
            });
            layoutUsuario.Children.Add(Usuario);
            layout.Children.Add(layoutUsuario);

            layoutPassword = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layoutPassword.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            layoutPassword.Children.Add(new Image
            {
                Source = ImageSource.FromFile("password.png"),
                HeightRequest = 35,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(2, 7, 8, 0),
                HorizontalOptions = LayoutOptions.Start
            });

            Password = new PasswordEdit
            {
                ReturnType = ReturnType.Done,
                Style = (Style)BuscarRecurso("PasswordEditStyle"),
                TextFontSize = 15,
                BoxPadding = new Thickness(15, 17, 15, 15),
                IsEndIconVisible = false,
                ClearIconVisibility = DevExpress.Maui.Core.IconVisibility.Never,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                PlaceholderText = "Contraseña"
            };
            Password.Focused += Password_Focused;
            Password.Unfocused += Password_Unfocused;
            Password.SetBinding(EditBase.ErrorTextProperty, "ErrorPassword");
            Password.SetBinding(EditBase.HasErrorProperty, new Binding("Password.IsValid", converter: (IValueConverter)BuscarRecurso("InvertedBoolConverter")));
            Password.SetBinding(TextEditBase.TextProperty, new Binding("Password.Value", BindingMode.TwoWay));
            Password.Triggers.Add(new DataTrigger(typeof(PasswordEdit))
            {
                Binding = new Binding("Password.IsValid"),
                Value = "False"
            });
            layoutPassword.Children.Add(Password);
            layout.Children.Add(layoutPassword);

            var lblOlvido = new Label
            {
                Margin = new Thickness(10, -5, 0, 20),
                HorizontalOptions = LayoutOptions.End,
                Text = "He olvidado mi contraseña",
                TextDecorations = TextDecorations.Underline
            };
            lblOlvido.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            lblOlvido.SetAppThemeColor(Label.TextColorProperty, (Color)BuscarRecurso("Secondary"), (Color)BuscarRecurso("Black"));
            var toque = new TapGestureRecognizer();
            toque.Tapped += TapGestureRecognizer_Tapped;
            lblOlvido.GestureRecognizers.Add(toque);
            layout.Children.Add(lblOlvido);

            var chkMantenerSesion = new CheckEdit
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(8, 45, 8, 10),
                LabelFontSize = 14,
                CheckBoxColor = (Color)BuscarRecurso("Primary"),
                Label = "Mantener la sesión abierta",
                LabelColor = (Color)BuscarRecurso("Primary"),
                CheckedCheckBoxColor = (Color)BuscarRecurso("Primary"),
                HorizontalOptions = LayoutOptions.Start
            };
            chkMantenerSesion.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            chkMantenerSesion.SetBinding(CheckEdit.IsCheckedProperty, "IsSwitchOn");
            layout.Children.Add(chkMantenerSesion);

            var btnAcceder = new DXControls.SimpleButton
            {
                Margin = new Thickness(8, 5),
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.White,
                Text = "Acceder",
                CornerRadius = new CornerRadius(5),
                BorderColor = Colors.White,
                BorderThickness = 1
            };
            btnAcceder.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            btnAcceder.SetBinding(DXControls.SimpleButton.CommandProperty, "SubmitCommand");
            btnAcceder.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)BuscarRecurso("Primary"), (Color)BuscarRecurso("Black"));
            layout.Children.Add(btnAcceder);

            var separador = new BoxView
            {
                HeightRequest = 0.5,
                BackgroundColor = Colors.White,
                Color = Colors.DimGray,
                Margin = new Thickness(23, 0)
            };
            separador.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            layout.Children.Add(separador);

            var btnRegistro = new Button
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, -5, 0, 0),
                Text = "¿Todavía no tienes cuenta? Regístrate",
                BackgroundColor = Colors.Transparent,
                TextColor = (Color)BuscarRecurso("Secondary")
            };
            btnRegistro.SetBinding(VisualElement.IsVisibleProperty, NoOcupado());
            btnRegistro.SetBinding(Button.CommandProperty, "RegisterCommand");
            layout.Children.Add(btnRegistro);

            contenido.Children.Add(layout);

            var cuerpoPopUp = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 200,
                Margin = new Thickness(10),
                Padding = new Thickness(10)
            };

            lblTituloPopUp = new Label
            {
                Text = "Me voy a conectar a...",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)BuscarRecurso("Primary"),
                Margin = new Thickness(0, 0, 0, 15),
                HorizontalTextAlignment = TextAlignment.Center
            };
            cuerpoPopUp.Children.Add(lblTituloPopUp);

            cuerpoPopUp.Children.Add(new BoxView
            {
                Color = Colors.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Margin = new Thickness(10, 0, 10, 10)
            });

            cboEmpresasBD = new ComboBoxEdit
            {
                Style = (Style)BuscarRecurso("ComboBoxEditStyle"),
                ReturnType = ReturnType.Next,
                TextFontSize = 14,
                DropDownItemFontSize = 14,
                PickerShowMode = DropDownShowMode.BottomSheet,
                IsFilterEnabled = false,
                LabelText = "Empresa",
                EndIconColor = Color.FromArgb("#BA1A1A"),
                DisplayMember = "Descripcion",
                ValueMember = "Valor",
                FilterCondition = DevExpress.Maui.Core.DataFilterCondition.Contains
            };
            cboEmpresasBD.SetBinding(ItemsEditBase.ItemsSourceProperty, "EmpresaBDCollection");
            cboEmpresasBD.SetBinding(ComboBoxEdit.SelectedItemProperty, new Binding("SelectedEmpresaBD.Value", BindingMode.TwoWay));
            cboEmpresasBD.SetBinding(EditBase.ErrorTextProperty, "SelectedEmpresaBD.Error");
            cboEmpresasBD.SetBinding(EditBase.IsErrorIconVisibleProperty, new Binding("SelectedEmpresaBD.IsValid", converter: (IValueConverter)BuscarRecurso("InvertedBoolConverter")));
            cuerpoPopUp.Children.Add(cboEmpresasBD);

            var botonesPopUp = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 10, 10, 20)
            };

            btnCancelarFiltros = new Button
            {
                Text = "Cancelar",
                BackgroundColor = Colors.White,
                TextColor = (Color)BuscarRecurso("Secondary")
            };
            btnCancelarFiltros.Clicked += btnCancelarFiltros_Clicked;
            botonesPopUp.Children.Add(btnCancelarFiltros);

            btnAceptar = new Button
            {
                Text = "Aceptar",
                BackgroundColor = Colors.White,
                TextColor = (Color)BuscarRecurso("Secondary")
            };
            btnAceptar.Clicked += buttonAceptarConexionSelected;
            botonesPopUp.Children.Add(btnAceptar);

            cuerpoPopUp.Children.Add(botonesPopUp);

            popUpEmpresaBD = new DXControls.DXPopup
            {
                CloseOnScrimTap = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumWidthRequest = 300,
                CornerRadius = new CornerRadius(20),
                BackgroundColor = Colors.White,
                VerticalAlignment = DXControls.PopupVerticalAlignment.Stretch,
                AllowScrim = true,
                AllowShadow = true,
                Margin = new Thickness(10),
                Content = cuerpoPopUp
            };
            popUpEmpresaBD.Closing += popUpEmpresaBD_Closing;
            popUpEmpresaBD.SetBinding(DXControls.DXPopup.IsOpenProperty, "MostrarPopUpEmpresasBD");
            Grid.SetRow(popUpEmpresaBD, 2);
            contenido.Children.Add(popUpEmpresaBD);

            Content = contenido;
        }

        /// <summary>
        /// Each call creates a new binding that shows a control only while IsBusy is false.
        /// </summary>
        private static Binding NoOcupado() => new Binding("IsBusy", converter: new InvertedBoolConverter());

        private object BuscarRecurso(string clave)
        {
            // Checks page resources first, then application resources, where a missing key throws.
            if (Resources.TryGetValue(clave, out var valor))
                return valor;
            return Application.Current.Resources[clave];
        }
    }
}
