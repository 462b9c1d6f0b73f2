using EvvoVan.Helpers;
using EvvoVan.ViewModels.Firma;

namespace EvvoVan.Views.Firma;

public partial class ActFirmaDocsPage : ContentPage
{
    private ActFirmaDocsViewModel _viewModel;

    public ActFirmaDocsPage(ActFirmaDocsViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActFirmaDocs.PageTitle;
            // The envío comes in the query (SELECCIONADO), which Shell hands to the view model.
            BindingContext = _viewModel = viewModel;
        }
        catch (Exception ex)
        {
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            // The documents are read again on every visit, so one accepted or rejected on its own
            // page shows its new state on return.
            if (_viewModel != null && _viewModel.SelectedFirmaDocumento != null)
            {
                _ = _viewModel.CargaDatos(true);
            }
        }
        catch (Exception ex)
        {
        }
        base.OnAppearing();
    }
}
