/*
 * Builds in code the item template for a list of requests. Each item is a card with an icon and
 * single-line labels bound to the item's properties, placed in a button inside a styled frame.
 * CreateSolicitudItem lays out the grid and uses CreateLabel for shared label settings. The
 * DataTriggers from CreateEstadoTrigger and CreateTipoSolicitudTrigger swap text and colours per
 * item. FindResource looks up colours and styles in the page resources first, then in the
 * application resources, and every card's tap goes to btnModificar_Clicked.
 */
namespace EvvoVan.Views.Solicitudes;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SolicitudesPage : ContentPage
{
	/// <summary>
	/// Each read of this property returns a new DataTemplate, and the list calls the
	/// CreateSolicitudItem factory once for every item view it creates.
	/// </summary>
	internal DataTemplate SolicitudItemTemplate => new DataTemplate(CreateSolicitudItem);

	private View CreateSolicitudItem()
	{
		// Nine fixed-height rows. Rows 0–2 form the header beside the icon, row 3 (height 5) is
		// only a gap, and rows 4–8 hold detail lines that span both columns. Column 0 is 40 wide
		// for the icon.
		var grid = new Grid
		{
			Padding = new Thickness(10, 10),
			RowDefinitions =
			{
				new RowDefinition(15),
				new RowDefinition(15),
				new RowDefinition(20),
				new RowDefinition(5),
				new RowDefinition(15),
				new RowDefinition(15),
				new RowDefinition(20),
				new RowDefinition(15),
				new RowDefinition(15)
			},
			ColumnDefinitions =
			{
				new ColumnDefinition(40),
				new ColumnDefinition(GridLength.Star)
			},
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand
		};

		var icono = new Image
		{
			Source = ImageSource.FromFile("vacaciones.png"),
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center,
			HeightRequest = 35,
			WidthRequest = 30
		};
		Grid.SetRow(icono, 0);
		Grid.SetColumn(icono, 0);
		// Spanning rows 0–2 gives the icon 15 + 15 + 20 = 50 units of height next to the type,
		// state and date lines.
		Grid.SetRowSpan(icono, 3);
		grid.Children.Add(icono);

		var tipoLabel = CreateLabel(12, LayoutOptions.Center);
		tipoLabel.SetValue(Label.TextColorProperty, FindResource("Secondary"));
		tipoLabel.TextTransform = TextTransform.Uppercase;
		tipoLabel.SetBinding(Label.TextProperty, new Binding("TipoNombre"));
		Grid.SetRow(tipoLabel, 0);
		Grid.SetColumn(tipoLabel, 1);
		grid.Children.Add(tipoLabel);

		// This label has no text binding. Its text and colour come only from the triggers below,
		// so an Estado value that matches none of the five codes leaves it without text.
		var estadoLabel = CreateLabel(11, LayoutOptions.Start);
		estadoLabel.FontFamily = "RobotoBold";
		estadoLabel.Triggers.Add(CreateEstadoTrigger("P", "#d4cf3d", "Estado: Pendiente"));
		estadoLabel.Triggers.Add(CreateEstadoTrigger("A", "#478a38", "Estado: Aceptada"));
		estadoLabel.Triggers.Add(CreateEstadoTrigger("X", "#960e0e", "Estado: Anulada"));
		estadoLabel.Triggers.Add(CreateEstadoTrigger("R", "#960e0e", "Estado: Rechazada"));
		estadoLabel.Triggers.Add(CreateEstadoTrigger("T", "#bf8600", "Estado: Tramitando"));
		Grid.SetRow(estadoLabel, 1);
		Grid.SetColumn(estadoLabel, 1);
		grid.Children.Add(estadoLabel);

		var fechaLabel = CreateLabel(10, LayoutOptions.Start);
		fechaLabel.SetValue(Label.TextColorProperty, FindResource("Blue200Accent"));
		// The date is wrapped in a horizontal stack, so the cell holds a layout rather than the
		// label itself.
		fechaLabel.SetBinding(Label.TextProperty, new Binding("FechaApertura", stringFormat: "Fecha Grabación: {0:dd/MM/yyyy}"));
		var fechaLayout = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = LayoutOptions.Fill,
			Children = { fechaLabel }
		};
		Grid.SetRow(fechaLayout, 2);
		Grid.SetColumn(fechaLayout, 1);
		grid.Children.Add(fechaLayout);

		var contratoLabel = CreateLabel(11, LayoutOptions.Start);
		contratoLabel.SetValue(Label.TextColorProperty, FindResource("Blue200Accent"));
		// D6 pads an integer to six digits, so a Contrato of 42 shows "Contrato: 000042". This is
		// the text for request types that no trigger below matches.
		contratoLabel.SetBinding(Label.TextProperty, new Binding("Contrato", stringFormat: "Contrato: {0:D6}"));
		// For type "N4CM" the trigger's setter value is a Binding, so the row shows the bound IRPF
		// percentage instead, e.g. 15 becomes "IRPF Solicitado: 15%". For "N4CI" it shows the
		// fixed caption "IBAN:", and the value appears on the next row.
		contratoLabel.Triggers.Add(CreateTipoSolicitudTrigger("N4CM", new Binding("IrpfSolicitado", stringFormat: "IRPF Solicitado: {0}%")));
		contratoLabel.Triggers.Add(CreateTipoSolicitudTrigger("N4CI", "IBAN:"));
		Grid.SetRow(contratoLabel, 4);
		Grid.SetColumnSpan(contratoLabel, 2);
		grid.Children.Add(contratoLabel);

		var clienteLabel = CreateLabel(11, LayoutOptions.Start);
		clienteLabel.SetValue(Label.TextColorProperty, FindResource("Blue200Accent"));
		clienteLabel.SetBinding(Label.TextProperty, new Binding("NombreCliente", stringFormat: "Nombre Cliente: {0}"));
		clienteLabel.Triggers.Add(CreateTipoSolicitudTrigger("N4CM", new Binding("Ejercicio", stringFormat: "Ejercicio: {0}")));
		// Paired with the "IBAN:" caption above, this row then shows the raw IBAN for "N4CI"
		// requests.
		clienteLabel.Triggers.Add(CreateTipoSolicitudTrigger("N4CI", new Binding("IBAN")));
		Grid.SetRow(clienteLabel, 5);
		Grid.SetColumnSpan(clienteLabel, 2);
		grid.Children.Add(clienteLabel);

		var permisoLabel = CreateLabel(11, LayoutOptions.End);
		permisoLabel.SetValue(Label.TextColorProperty, FindResource("Blue100Accent"));
		permisoLabel.SetBinding(Label.TextProperty, new Binding("NombreTipoPermiso", stringFormat: "Permiso: {0}"));
		// TargetNullValue maps a null NombreTipoPermiso to "", so both null and empty values match
		// this trigger and hide row 6.
		var sinPermisoTrigger = new DataTrigger(typeof(Label))
		{
			Binding = new Binding("NombreTipoPermiso") { TargetNullValue = "" },
			Value = ""
		};
		sinPermisoTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
		permisoLabel.Triggers.Add(sinPermisoTrigger);
		Grid.SetRow(permisoLabel, 6);
		Grid.SetColumnSpan(permisoLabel, 2);
		grid.Children.Add(permisoLabel);

		var numSolicitudLabel = CreateLabel(11, LayoutOptions.Start);
		numSolicitudLabel.SetValue(Label.TextColorProperty, FindResource("Blue300Accent"));
		numSolicitudLabel.SetBinding(Label.TextProperty, new Binding("NumSolicitud", stringFormat: "Nº Solicitud: {0:D6}"));
		Grid.SetRow(numSolicitudLabel, 7);
		Grid.SetColumnSpan(numSolicitudLabel, 2);
		grid.Children.Add(numSolicitudLabel);

		var periodoLabel = CreateLabel(11, LayoutOptions.Start);
		periodoLabel.SetValue(Label.TextColorProperty, FindResource("Blue100Accent"));
		periodoLabel.SetBinding(Label.TextProperty, new Binding("InfoPeriodo", stringFormat: "Período (Info): {0}"));
		Grid.SetRow(periodoLabel, 8);
		Grid.SetColumnSpan(periodoLabel, 2);
		grid.Children.Add(periodoLabel);

		// The whole grid is the button's content, so a tap anywhere on the card raises Clicked.
		var button = new DevExpress.Maui.Controls.SimpleButton
		{
			CornerRadius = new CornerRadius(10),
			Padding = new Thickness(10),
			VerticalOptions = LayoutOptions.FillAndExpand,
			MinimumHeightRequest = 140,
			Content = grid
		};
		button.Clicked += btnModificar_Clicked;

		var frame = new Frame
		{
			Style = FindResource("cardButtonStyle") as Style,
			Padding = new Thickness(0),
			Margin = new Thickness(0, 2, 0, 2),
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.StartAndExpand,
			Content = button
		};

		return new VerticalStackLayout
		{
			Margin = new Thickness(5, 0, 2, 2),
			Padding = new Thickness(5, 0),
			Children = { frame }
		};
	}

	/// <summary>
	/// Every label shares these settings: left-aligned, one line, and cut off with an ellipsis at
	/// the end when too long.
	/// </summary>
	private static Label CreateLabel(double fontSize, LayoutOptions verticalOptions)
	{
		return new Label
		{
			HorizontalOptions = LayoutOptions.StartAndExpand,
			VerticalOptions = verticalOptions,
			HorizontalTextAlignment = TextAlignment.Start,
			FontSize = fontSize,
			VerticalTextAlignment = TextAlignment.Center,
			LineBreakMode = LineBreakMode.TailTruncation,
			MaxLines = 1
		};
	}

	private static DataTrigger CreateEstadoTrigger(string estado, string color, string texto)
	{
		// When the bound Estado equals the given code, both setters apply. They are undone when
		// the value changes to a different code.
		var trigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Estado"), Value = estado };
		// Color.FromArgb parses the hex string, e.g. "#478a38" for accepted requests.
		trigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb(color) });
		trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = texto });
		return trigger;
	}

	/// <summary>
	/// texto is typed object so callers can pass either a fixed string or a Binding. A Binding used
	/// as the setter value binds the label's text while the trigger is active.
	/// </summary>
	private static DataTrigger CreateTipoSolicitudTrigger(string tipoSolicitud, object texto)
	{
		var trigger = new DataTrigger(typeof(Label)) { Binding = new Binding("TipoSolicitud"), Value = tipoSolicitud };
		trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = texto });
		return trigger;
	}

	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		// Falls back to the application's resources. It returns null when neither dictionary has
		// the key or no application exists, and the comparison with true handles the nullable
		// result of the null-conditional call.
		return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
	}
}
