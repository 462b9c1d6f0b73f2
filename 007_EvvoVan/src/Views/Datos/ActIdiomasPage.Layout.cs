/*
 * Builds in code the page for editing one language entry: a loading popup whose open state follows
 * IsBusy, an error popup, a header, a form of five validated combo boxes with a titles field and
 * two checkboxes, and a confirmation card. The form section and the confirmation card are both
 * bound to SolicitudEnviada, the form through an inverted converter, so only one of them is
 * visible at a time. Each combo box comes from CrearComboBox, and colors and styles come from
 * ObtenerRecurso.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using EvvoVan.Behaviors;
using CommunityToolkit.Maui.Converters;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;
using SkiaSharp;
using SkiaSharp.Extended.UI.Controls;
using Plugin.LocalNotification;
namespace EvvoVan.Views.Datos;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ActIdiomasPage : ContentPage, IQueryAttributable
{
/// <summary>
/// These fields are assigned in InitializeComponent, and MemberNotNull tells the compiler they are
/// non-null once it returns.
/// </summary>
private DXPopup popUpCargando;
private DXPopup popUpError;
private Label lblError;
private SimpleButton btnEliminar;
private SKLottieView lottieEnviada;
private SimpleButton btnVolver;
#region Diseño
/// <summary>
/// Construye el contenido visual de la página
/// </summary>
[MemberNotNull(nameof(popUpCargando), nameof(popUpError), nameof(lblError), nameof(btnEliminar), nameof(lottieEnviada), nameof(btnVolver))]
private void InitializeComponent()
{
Title = "Modificar Idioma";

// Popup de carga
var animacionCarga = new SKLottieView
{
RepeatCount = -1,
HorizontalOptions = LayoutOptions.Center,
VerticalOptions = LayoutOptions.Start,
Source = new SKFileLottieImageSource { File = "uploading.json" },
HeightRequest = 100,
WidthRequest = 100,
Margin = new Thickness(10, -10, 10, 0)
};
Grid.SetColumn(animacionCarga, 0);
Grid.SetColumnSpan(animacionCarga, 2);
var lblCargando = new Label
{
TextColor = ObtenerRecurso<Color>("Secondary"),
Margin = new Thickness(5, -15, 5, 0),
HorizontalOptions = LayoutOptions.Center,
VerticalOptions = LayoutOptions.Start,
HorizontalTextAlignment = TextAlignment.Start,
FontFamily = "RobotoLight",
FontSize = 14,
VerticalTextAlignment = TextAlignment.Center,
LineBreakMode = LineBreakMode.TailTruncation,
MaxLines = 1,
Text = "Un segundo..."
};
popUpCargando = new DXPopup
{
HorizontalOptions = LayoutOptions.FillAndExpand,
CloseOnScrimTap = false,
CornerRadius = new CornerRadius(20),
BackgroundColor = Colors.White,
VerticalAlignment = PopupVerticalAlignment.Bottom,
AllowScrim = true,
AllowShadow = true,
Margin = new Thickness(10),
Content = new StackLayout
{
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.Fill,
Margin = new Thickness(10),
Padding = new Thickness(10),
Children = { animacionCarga, lblCargando }
}
};
popUpCargando.SetBinding(DXPopup.IsOpenProperty, "IsBusy");
popUpCargando.Closing += popUpCargando_Closing;

// Popup de error
lblError = new Label
{
TextColor = Colors.Red,
Margin = new Thickness(5, 10),
HorizontalOptions = LayoutOptions.Center,
VerticalOptions = LayoutOptions.Start,
HorizontalTextAlignment = TextAlignment.Start,
FontFamily = "RobotoLight",
FontSize = 14,
VerticalTextAlignment = TextAlignment.Center
};
var btnAceptar = new Button
{
Text = "Aceptar",
Margin = new Thickness(10),
WidthRequest = 100,
BorderColor = ObtenerRecurso<Color>("Secondary"),
BorderWidth = 1,
BackgroundColor = Colors.White,
TextColor = ObtenerRecurso<Color>("Secondary")
};
btnAceptar.Clicked += Button_Clicked;
popUpError = new DXPopup
{
CloseOnScrimTap = true,
HorizontalOptions = LayoutOptions.FillAndExpand,
MinimumWidthRequest = 300,
CornerRadius = new CornerRadius(20),
BackgroundColor = Colors.White,
VerticalAlignment = PopupVerticalAlignment.Bottom,
AllowScrim = true,
AllowShadow = true,
Margin = new Thickness(10),
Content = new StackLayout
{
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.Fill,
Margin = new Thickness(10),
Padding = new Thickness(10),
Children =
{
new Label
{
Text = "¡Atención!",
HorizontalOptions = LayoutOptions.FillAndExpand,
TextColor = ObtenerRecurso<Color>("Primary"),
Margin = new Thickness(0, 0, 0, 5),
HorizontalTextAlignment = TextAlignment.Center
},
new BoxView
{
Color = Colors.LightGray,
HorizontalOptions = LayoutOptions.FillAndExpand,
HeightRequest = 0.3,
Margin = new Thickness(10, 0, 10, 0)
},
lblError,
btnAceptar
}
}
};

// Cabecera
var cabecera = new Frame
{
ZIndex = 1,
BackgroundColor = ObtenerRecurso<Color>("Primary"),
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand,
HeightRequest = 120,
CornerRadius = 20,
Margin = new Thickness(-5, -10, -5, 0),
Content = new VerticalStackLayout
{
Children =
{
new Label
{
Text = "¿Los datos son correctos?",
TextColor = Colors.White,
FontSize = 18,
FontFamily = "RobotoBold",
HorizontalOptions = LayoutOptions.Center
},
new Label
{
Text = "Los campos obligatorios, contendrán (*)",
TextColor = Colors.White,
FontSize = 12,
HorizontalOptions = LayoutOptions.Center
}
}
}
};
Grid.SetRow(cabecera, 0);
Grid.SetRowSpan(cabecera, 2);

// Formulario
var cmbIdioma = CrearComboBox("IdiomasCollection", "Idioma *", "SelectedIdioma", "Valor", "ValidateSelectedIdiomaCommand");
cmbIdioma.IsFilterEnabled = true;
var cmbHabla = CrearComboBox("NivelIdiomaCollection", "Habla *", "Habla", "Codigo", "ValidateHablaCommand");
var cmbEscribe = CrearComboBox("NivelIdiomaCollection", "Escribe *", "Escribe", "Codigo", "ValidateEscribeCommand");
var cmbTraduce = CrearComboBox("NivelIdiomaCollection", "Traduce *", "Traduce", "Codigo", "ValidateTraduceCommand");
var cmbLee = CrearComboBox("NivelIdiomaCollection", "Lee *", "Lee", "Codigo", "ValidateLeeCommand");

var txtTitulos = new MultilineEdit
{
HeightRequest = 100,
ReturnType = ReturnType.Done,
Style = ObtenerRecurso<Style>("MultilineEditStyle"),
HorizontalOptions = LayoutOptions.FillAndExpand,
LabelText = "Titulos"
};
txtTitulos.SetBinding(TextEditBase.TextProperty, new Binding("IdiomaSelected.Titulos", BindingMode.TwoWay));

var chkBilingue = new CheckEdit
{
VerticalOptions = LayoutOptions.Start,
Margin = new Thickness(0, 0, 20, 0),
LabelFontSize = 14,
CheckBoxColor = ObtenerRecurso<Color>("Primary"),
Label = "Bilingüe",
LabelColor = ObtenerRecurso<Color>("Primary"),
CheckedCheckBoxColor = ObtenerRecurso<Color>("Primary"),
HorizontalOptions = LayoutOptions.StartAndExpand
};
chkBilingue.SetBinding(CheckEdit.IsCheckedProperty, new Binding("IdiomaSelected.Bilingue", BindingMode.TwoWay));
var chkNativo = new CheckEdit
{
VerticalOptions = LayoutOptions.Start,
LabelFontSize = 14,
CheckBoxColor = ObtenerRecurso<Color>("Primary"),
Label = "Nativo",
LabelColor = ObtenerRecurso<Color>("Primary"),
CheckedCheckBoxColor = ObtenerRecurso<Color>("Primary"),
HorizontalOptions = LayoutOptions.StartAndExpand
};
chkNativo.SetBinding(CheckEdit.IsCheckedProperty, new Binding("IdiomaSelected.Nativo", BindingMode.TwoWay));

var tarjetaFormulario = new Frame
{
Style = ObtenerRecurso<Style>("cardButtonStyle"),
Margin = new Thickness(20, -30, 20, 0),
Padding = new Thickness(10),
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.FillAndExpand,
HasShadow = true,
Content = new VerticalStackLayout
{
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.Fill,
Padding = new Thickness(10),
Margin = new Thickness(0),
Children =
{
cmbIdioma,
cmbHabla,
cmbEscribe,
cmbTraduce,
cmbLee,
txtTitulos,
new HorizontalStackLayout
{
Margin = new Thickness(0, 20, 0, 10),
HorizontalOptions = LayoutOptions.CenterAndExpand,
VerticalOptions = LayoutOptions.Center,
Children = { chkBilingue, chkNativo }
}
}
}
};

btnEliminar = new SimpleButton
{
Text = "Eliminar",
ShowShadow = true,
CornerRadius = new CornerRadius(10),
HorizontalOptions = LayoutOptions.FillAndExpand,
TextColor = Colors.White,
BorderColor = ObtenerRecurso<Color>("Blue100Accent"),
BackgroundColor = ObtenerRecurso<Color>("Blue200Accent")
};
btnEliminar.SetBinding(SimpleButton.CommandProperty, "EliminarCommand");
var btnGuardar = new SimpleButton
{
Text = "Guardar",
ShowShadow = true,
Margin = new Thickness(10, 0, 0, 0),
CornerRadius = new CornerRadius(10),
HorizontalOptions = LayoutOptions.FillAndExpand,
TextColor = Colors.White,
BorderColor = ObtenerRecurso<Color>("Blue100Accent"),
BackgroundColor = ObtenerRecurso<Color>("Blue200Accent")
};
btnGuardar.SetBinding(SimpleButton.CommandProperty, "GuardarCommand");

var seccionFormulario = new VerticalStackLayout
{
ZIndex = 2,
Children =
{
tarjetaFormulario,
new StackLayout
{
Orientation = StackOrientation.Horizontal,
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.Center,
Margin = new Thickness(20, 10, 20, 20),
Padding = new Thickness(0, 0),
Children = { btnEliminar, btnGuardar }
}
}
};
seccionFormulario.SetBinding(VisualElement.IsVisibleProperty, new Binding("SolicitudEnviada", converter: new InvertedBoolConverter()));

// Confirmación
lottieEnviada = new SKLottieView
{
RepeatCount = 0,
Source = new SKFileLottieImageSource { File = "sent.json" },
HorizontalOptions = LayoutOptions.Center,
VerticalOptions = LayoutOptions.Center,
Margin = new Thickness(0),
HeightRequest = 200,
WidthRequest = 200
};
lottieEnviada.SetBinding(SKAnimatedSurfaceView.IsAnimationEnabledProperty, "SolicitudEnviada");
var lblMensaje = new Label
{
Margin = new Thickness(0, -40),
HorizontalOptions = LayoutOptions.Center,
TextColor = Colors.DarkGreen
};
lblMensaje.SetBinding(Label.TextProperty, "MensajeAccion");
btnVolver = new SimpleButton
{
Text = "Continuar",
Margin = new Thickness(10),
WidthRequest = 120,
BorderColor = ObtenerRecurso<Color>("Secondary"),
CornerRadius = new CornerRadius(10),
BorderThickness = 1,
BackgroundColor = Colors.White,
TextColor = ObtenerRecurso<Color>("Secondary")
};
btnVolver.Loaded += btnVolver_Loaded;
btnVolver.Clicked += btnVolver_Clicked;
var tarjetaEnviada = new Frame
{
ZIndex = 2,
Style = ObtenerRecurso<Style>("cardButtonStyle"),
Margin = new Thickness(20, -30, 20, 0),
Padding = new Thickness(0),
HeightRequest = 350,
HorizontalOptions = LayoutOptions.FillAndExpand,
HasShadow = true,
VerticalOptions = LayoutOptions.StartAndExpand,
Content = new StackLayout
{
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.FillAndExpand,
Children =
{
lottieEnviada,
lblMensaje,
new Label
{
Margin = new Thickness(0, 40),
Text = "Ya puedes seguir revisando tus idiomas...",
HorizontalOptions = LayoutOptions.Center,
TextColor = ObtenerRecurso<Color>("Primary")
},
btnVolver
}
}
};
tarjetaEnviada.SetBinding(VisualElement.IsVisibleProperty, "SolicitudEnviada");

Content = new ScrollView
{
Content = new VerticalStackLayout
{
Children = { popUpCargando, popUpError, cabecera, seccionFormulario, tarjetaEnviada }
}
};
}
/// <summary>
/// Crea un desplegable con validación ligado a un campo del ViewModel
/// </summary>
private ComboBoxEdit CrearComboBox(string coleccion, string etiqueta, string campo, string miembroValor, string comando)
{
var combo = new ComboBoxEdit
{
Style = ObtenerRecurso<Style>("ComboBoxEditStyle"),
LabelText = etiqueta,
DisplayMember = "Descripcion",
ValueMember = miembroValor,
FilterCondition = DataFilterCondition.Contains,
PickerShowMode = DropDownShowMode.BottomSheet,
ReserveBottomTextLine = true,
EndIconColor = Color.FromArgb("#BA1A1A"),
IsErrorIconVisible = false,
EndIcon = ImageSource.FromFile("error")
};
combo.SetBinding(ItemsEditBase.ItemsSourceProperty, coleccion);
// The field name is a prefix for every binding path, so campo "Habla" binds SelectedItem to
// "Habla.Value".
combo.SetBinding(ComboBoxEdit.SelectedItemProperty, new Binding($"{campo}.Value", BindingMode.TwoWay));
combo.EndIconClicked += ErrorIconClicked;
combo.SetBinding(EditBase.ErrorTextProperty, $"{campo}.HelpText");
combo.SetBinding(EditBase.HelpTextProperty, $"{campo}.Error");
// The inverted converter turns IsValid false into HasError true, and the same happens for the end
// icon below.
combo.SetBinding(EditBase.HasErrorProperty, new Binding($"{campo}.IsValid", converter: new InvertedBoolConverter()));
combo.SetBinding(EditBase.IsEndIconVisibleProperty, new Binding($"{campo}.IsValid", converter: new InvertedBoolConverter()));
// Runs the bound validation command each time SelectionChanged fires.
var validacion = new EventToCommandBehavior();
validacion.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
validacion.SetBinding(EventToCommandBehavior.CommandProperty, comando);
combo.Behaviors.Add(validacion);
return combo;
}
/// <summary>
/// Obtiene un recurso de la aplicación por su clave
/// </summary>
private static T ObtenerRecurso<T>(string clave)
{
// The cast has no fallback, so a missing key or a resource of another type throws while the page
// is being built.
return (T)Application.Current!.Resources[clave];
}
#endregion
}
