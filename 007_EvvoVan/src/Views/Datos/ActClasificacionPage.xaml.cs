using System.Diagnostics.CodeAnalysis;
using EvvoVan.Helpers;
using EvvoVan.ViewModels.MisDatos;
using CommunityToolkit.Maui.Views;
using Controls.UserDialogs.Maui;
using System.Threading.Tasks;
using DevExpress.Maui.Editors;
using EvvoVan.Services;

namespace EvvoVan.Views.Datos;

public partial class ActClasificacionPage : ContentPage
{
    private ActClasificacionViewModel _viewModel;

    public ActClasificacionPage(ActClasificacionViewModel viewModel)
	{
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActClasificacion.PageTitle;
            BindingContext = viewModel;
            _viewModel = viewModel;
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

    private async void btnGuardar_Loaded(object sender, EventArgs e)
    {
        try
        {   
            if (_viewModel != null)
            {
                cboArea.IsDropDownOpen = false;
                cboSector.IsDropDownOpen = false;
                cboPuesto.IsDropDownOpen = false;
                cboExperiencia.IsDropDownOpen = false;

#if ANDROID
                _ = Task.Run(() => _viewModel.CargaDatos());
#else
                _ = _viewModel.CargaDatos();                
#endif

                if (App.miMainPage.popup != null)
                {
                    _ = App.miMainPage.popup.CloseAsync();
                    App.miMainPage.popup = null;
                }
            }            
        }
        catch (Exception)
        {
        }
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (_viewModel != null && _viewModel.IsBusy)
            {
                e.Cancel = true;
            }            
        }
        catch (Exception)
        {
        }
    }
}
