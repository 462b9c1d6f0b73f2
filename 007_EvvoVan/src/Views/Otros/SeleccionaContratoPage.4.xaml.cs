using EvvoVan.Resources.Culture;
using EvvoVan.Utils.Helper;
using EvvoVan.ViewModels.Common;
using EvvoVan.ViewModels.Otros;

namespace EvvoVan.Views.Otros;

public partial class SeleccionaContratoPage : ContentPage, IQueryAttributable
{
	private readonly SeleccionaContratoViewModel viewModel;



	public SeleccionaContratoPage()
	{
		InitializeComponent();
		viewModel = new();
		// The card's button finds ContinuarCommand through this view model, so it must be the
		// binding context.
		BindingContext = viewModel;
	}

	// Método que se llama al llegar a la página
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs each time the page is shown, not just once, so the view model's appearing logic
        // repeats on every return to this page.
        await viewModel.OnAppearingAsyncCommand.ExecuteAsync(null);
    }

	// Método para dar valores a algunas variables a vinculadas a esta página
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        await viewModel.OnApplyQueryAttributesCommand.ExecuteAsync(query);
    }
}
