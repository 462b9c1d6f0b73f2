/*
 * Builds, in code, the item template for the contract list on the contract-selection page. Each
 * item is a framed DevExpress SimpleButton. Its content shows the center and client names and the
 * start and end dates of the bound contract. Pressing the button runs the page view model's
 * ContinuarCommand with that contract as the parameter. Styles and colors come through
 * FindResource, which checks the page's resources before the application's.
 */
using EvvoVan.ViewModels.Otros;
using DevExpress.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace EvvoVan.Views.Otros;

[XamlCompilation (XamlCompilationOptions.Compile )]
public partial class SeleccionaContratoPage : ContentPage, IQueryAttributable
{
	#pragma warning disable
	private global::Microsoft.Maui.Controls.ContentPage Main;
#pragma warning restore

	private DataTemplate CreateContratoTemplate()
	{
		// The factory runs again for each item the list creates, so every contract gets its own
		// controls and bindings instead of sharing one instance.
		return new DataTemplate(() =>
		{
			var frame = new Frame();
			// A separate name scope per item lets every instance register the same three names
			// without clashing with the others.
			var nameScope = new NameScope();
			NameScope.SetNameScope(frame, nameScope);

			var btnContratoSelected = new SimpleButton();
			((INameScope)nameScope).RegisterName("btnContratoSelected", btnContratoSelected);
			btnContratoSelected.StyleId = "btnContratoSelected";

			var lblFechaInicio = new Label();
			((INameScope)nameScope).RegisterName("lblFechaInicio", lblFechaInicio);
			lblFechaInicio.StyleId = "lblFechaInicio";

			var lblFechaFin = new Label();
			((INameScope)nameScope).RegisterName("lblFechaFin", lblFechaFin);
			lblFechaFin.StyleId = "lblFechaFin";

			frame.SetValue(VisualElement.StyleProperty, FindResource("cardButtonStyle"));
			frame.Padding = new Thickness(0);
			frame.Margin = new Thickness(5);
			frame.HorizontalOptions = LayoutOptions.Fill;
			frame.VerticalOptions = LayoutOptions.StartAndExpand;

			btnContratoSelected.SetValue(SimpleButton.CornerRadiusProperty, new CornerRadius(10));
			btnContratoSelected.SetValue(SimpleButton.PaddingProperty, new Thickness(15));
			btnContratoSelected.SetValue(SimpleButton.HorizontalContentAlignmentProperty, TextAlignment.Start);
			btnContratoSelected.VerticalOptions = LayoutOptions.FillAndExpand;
			// The item's BindingContext is the contract, so the command is found by walking up to
			// the first ancestor whose BindingContext is a SeleccionaContratoViewModel.
			btnContratoSelected.SetBinding(SimpleButton.CommandProperty,
				new Binding("ContinuarCommand",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SeleccionaContratoViewModel))));
			// Binding to "." passes the whole contract object, not one of its properties, to
			// ContinuarCommand.
			btnContratoSelected.SetBinding(SimpleButton.CommandParameterProperty, new Binding("."));

			var contenido = new StackLayout();

			var cabecera = new StackLayout { Orientation = StackOrientation.Horizontal };

			var imagen = new Image();
			Grid.SetColumn(imagen, 0);
			imagen.HeightRequest = 35;
			imagen.WidthRequest = 35;
			imagen.VerticalOptions = LayoutOptions.Center;
			imagen.Source = ImageSource.FromFile("centro_trabajo_secondary.png");
			cabecera.Children.Add(imagen);

			var nombres = new StackLayout { Margin = new Thickness(10, 0, 0, 0) };

			var lblCentro = new Label();
			lblCentro.SetBinding(Label.TextProperty, new Binding("NombreCentroCliente"));
			lblCentro.HorizontalOptions = LayoutOptions.Start;
			lblCentro.SetValue(VisualElement.StyleProperty, FindResource("TitleLabelStyle"));
			lblCentro.SetValue(Label.TextColorProperty, FindResource("Secondary"));
			nombres.Children.Add(lblCentro);

			var lblCliente = new Label();
			lblCliente.SetBinding(Label.TextProperty, new Binding("NombreCliente"));
			lblCliente.HorizontalOptions = LayoutOptions.Start;
			lblCliente.SetValue(VisualElement.StyleProperty, FindResource("SubTitleLabelStyle"));
			// The negative top margin pulls the client name 3 units up, tight under the center
			// name.
			lblCliente.Margin = new Thickness(1, -3, 0, 0);
			nombres.Children.Add(lblCliente);

			cabecera.Children.Add(nombres);
			contenido.Children.Add(cabecera);

			var fechas = new StackLayout();

			var filaInicio = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };
			lblFechaInicio.Margin = new Thickness(0);
			lblFechaInicio.SetValue(Label.TextColorProperty, FindResource("Gray500"));
			// The format shows the start date as two-digit day, two-digit month and four-digit
			// year after the fixed Spanish prefix.
			lblFechaInicio.SetBinding(Label.TextProperty, new Binding("FechaInicio", stringFormat: "Inicio del contrato: {0:dd/MM/yyyy}"));
			lblFechaInicio.FontAttributes = FontAttributes.None;
			lblFechaInicio.SetValue(VisualElement.StyleProperty, FindResource("SubTitleLabelStyle"));
			filaInicio.Children.Add(lblFechaInicio);
			fechas.Children.Add(filaInicio);

			var filaFin = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };
			// Hides the whole end-date row, not just the label, when HayFechaFinReal is False, so
			// no empty gap remains.
			var sinFechaFin = new DataTrigger(typeof(StackLayout))
			{
				Binding = new Binding("HayFechaFinReal"),
				Value = "False"
			};
			sinFechaFin.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			filaFin.Triggers.Add(sinFechaFin);

			lblFechaFin.Margin = new Thickness(0);
			lblFechaFin.SetValue(Label.TextColorProperty, FindResource("Gray500"));
			// When FechaFinReal is null the label shows an empty string instead of the prefix with
			// a blank date.
			lblFechaFin.SetBinding(Label.TextProperty, new Binding("FechaFinReal", stringFormat: "Fin del contrato: {0:dd/MM/yyyy}") { TargetNullValue = "" });
			lblFechaFin.FontAttributes = FontAttributes.None;
			lblFechaFin.SetValue(VisualElement.StyleProperty, FindResource("SubTitleLabelStyle"));
			filaFin.Children.Add(lblFechaFin);
			fechas.Children.Add(filaFin);

			contenido.Children.Add(fechas);

			// The button is filled only after the whole content tree has been built, and the frame
			// then wraps that button.
			btnContratoSelected.SetValue(SimpleButton.ContentProperty, contenido);
			frame.Content = btnContratoSelected;
			return frame;
		});
	}

	/// <summary>
	/// Looks in the page's own Resources first and then in the application's. It returns null when
	/// neither has the key, so callers then assign null as the style or color.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
