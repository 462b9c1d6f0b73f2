/*
 * Binds the page to an injected view model, recolors its controls for dark mode from the app
 * resources, and keeps the loading popup open while the view model is busy.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Firma;

namespace EvvoVan.Views.Firma;

public partial class ActSubFirmaDocsPage : ContentPage
{
    private ActSubFirmaDocsViewModel? _viewModel;
    public ActSubFirmaDocsPage(ActSubFirmaDocsViewModel viewModel)
    {
        try
        {
            InitializeComponent();

            Title = RoutesHelper.PageActSubFirmaDocs.PageTitle;
            // The view model is also kept in a field so the popup closing handler can check its
            // busy state.
            BindingContext = _viewModel = viewModel;

            if (Application.Current?.PlatformAppTheme == AppTheme.Dark)
            {
                // Takes the first merged dictionary, whose Primary and White entries recolor the
                // frame and controls.
                var resources = Application.Current?.Resources.MergedDictionaries.ElementAt(0);

                frame.BackgroundColor = (Color)resources["Primary"]; 
                lblAcepto.TextColor = (Color)resources["White"];
                rbtnAcepto.TextColor = (Color)resources["White"];
                rbtnRechazar.TextColor = (Color)resources["White"];
                txtObservaciones.FocusedLabelColor = (Color)resources["White"];
                txtObservaciones.BackgroundColor = (Color)resources["Primary"];
            }
        }
        catch (Exception ex)
        {

        }
    }
    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            // Cancelling the close keeps the loading popup shown until IsBusy turns false.
            if ((_viewModel is not null) && _viewModel.IsBusy == true)
            {
                e.Cancel = true;
            }
        }
        catch (Exception ex)
        {

        }
    }
}
