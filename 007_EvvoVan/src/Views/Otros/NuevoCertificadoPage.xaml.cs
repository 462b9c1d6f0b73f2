/*
 * Page that gets its view model by constructor, sets the title and binding context, and refuses to
 * close the loading popup while the view model reports busy.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Otros;

namespace EvvoVan.Views.Otros;

public partial class NuevoCertificadoPage : ContentPage
{
	NuevoCertificadoViewModel? viewModel;
	public NuevoCertificadoPage(NuevoCertificadoViewModel viewModel)
	{
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageNuevoCertificado.PageTitle;
            // The field lets the popup handler read IsBusy; if initialization throws first, it
            // stays null and the handler allows closing.
            BindingContext = this.viewModel = viewModel;
        }
        catch (Exception)
        {
        }
	}

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
			if(viewModel is not null)
			{
				if (viewModel.IsBusy)
				{
                    // Cancelling blocks only this close attempt; each later attempt is checked
                    // again.
                    e.Cancel = true;
				}
            }
        }
        catch (Exception)
        {
        }
    }
}
