/*
 * Shows the PIN confirmation page bound to its injected view model, and keeps the loading popup
 * open while that view model reports it is busy.
 */
using System.ComponentModel;
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Otros;

namespace EvvoVan.Views.Otros;

public partial class ConfirmaPINPage : ContentPage
{
    ConfirmaPINViewModel viewModel;
    public ConfirmaPINPage(ConfirmaPINViewModel viewModel)
	{
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageConfirmaPIN.PageTitle;
            // The field is kept so the popup closing handler can read IsBusy.
            BindingContext = this.viewModel = viewModel;
        }
        catch (Exception) { }
    }

    private void popUpCargando_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            // If the view model was never assigned, the popup closes normally.
            if (viewModel != null && viewModel.IsBusy)
            {
                e.Cancel = true;
            }
        }
        catch (Exception) { }
    }
}
