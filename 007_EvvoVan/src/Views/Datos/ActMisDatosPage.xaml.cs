using EvvoVan.Helpers;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Maui.Editors;

namespace EvvoVan.Views.Datos;

/// <summary>
/// The candidate's general data (route PageActDatos, from the profile's "Datos generales" tile).
/// </summary>
public partial class ActMisDatosPage : ContentPage
{
    private ActMisDatosViewModel viewModel;
    private bool bCargado = false;
    private bool bCargandoCarnets = false;

    public ActMisDatosPage(ActMisDatosViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActDatos.PageTitle;
            BindingContext = this.viewModel = viewModel;
            // The view model loads the candidate and then asks the page to show its driving licences.
            viewModel.CargaCarnetsAction = CargaCarnets;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Loads the data once, on the first appearance, and closes the loading popup the profile page
    /// left open.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            if (!bCargado)
            {
                bCargado = true;
                _ = viewModel.CargaDatos();
            }
            if (App.miMainPage.popup != null)
            {
                _ = App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception)
        {
        }
    }

    private void CargaCarnets()
    {
        // Each box raises CheckedChanged as it is set; the flag keeps the handler from writing the
        // boxes not yet set back into the candidate.
        bCargandoCarnets = true;
        chkCarnetA.IsChecked = viewModel.Candidato.CarnetA;
        chkCarnetB.IsChecked = viewModel.Candidato.CarnetB;
        chkCarnetC.IsChecked = viewModel.Candidato.CarnetC;
        chkCarnetD.IsChecked = viewModel.Candidato.CarnetD;
        chkCarnetE.IsChecked = viewModel.Candidato.CarnetE;
        chkCarnetBTP.IsChecked = viewModel.Candidato.CarnetBTP;
        bCargandoCarnets = false;
    }

    /// <summary>
    /// The licences go straight into the candidate the view model saves.
    /// </summary>
    private void chkCarnet_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (viewModel.Candidato == null || bCargandoCarnets)
                return;

            viewModel.Candidato.CarnetA = chkCarnetA.IsChecked == true;
            viewModel.Candidato.CarnetB = chkCarnetB.IsChecked == true;
            viewModel.Candidato.CarnetC = chkCarnetC.IsChecked == true;
            viewModel.Candidato.CarnetD = chkCarnetD.IsChecked == true;
            viewModel.Candidato.CarnetE = chkCarnetE.IsChecked == true;
            viewModel.Candidato.CarnetBTP = chkCarnetBTP.IsChecked == true;
        }
        catch (Exception)
        {
        }
    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is EditBase editor)
                lblError.Text = editor.HelpText;

            popUpError.IsOpen = true;
        }
        catch (Exception)
        {
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }

    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception)
        {
        }
    }
}
