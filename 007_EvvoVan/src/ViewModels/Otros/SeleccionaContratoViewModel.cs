/*
 * Lists the current worker's active contracts and forwards the chosen one to a page whose route is
 * set from outside. CargaDatos replaces ContratosCollection with the service result and sets
 * NoHayDatos when it is null or empty; Continuar passes the chosen contract's company, centre and
 * contract number to the page held in route.
 */
using System.Collections.ObjectModel;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
namespace EvvoVan.ViewModels.Otros
{
    public partial class SeleccionaContratoViewModel : ViewModelBase
    {
        private IDataMisDatos dataMisDatos;
        /// <summary>
        /// Destination for Continuar; it has no default, so it must be set before a contract is
        /// chosen.
        /// </summary>
        public string route;
        [ObservableProperty]
        public bool noHayDatos;
        [ObservableProperty]
        public ObservableCollection<ContratoActivo> contratosCollection = new ObservableCollection<ContratoActivo>();

        public SeleccionaContratoViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                this.dataMisDatos = dataMisDatos;
            }
            catch (Exception ex)
            {

            }   
        }
        /// <summary>
        /// Replaces the collection instance instead of refilling it, so the generated property
        /// change notifies bindings of the new list.
        /// </summary>
        public async Task CargaDatos()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                ContratosCollection = await dataMisDatos.GetContratosActivos(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador);
                NoHayDatos = (ContratosCollection is null || ContratosCollection.Count == 0);
            }
            catch (Exception ex)
            {

            }
            finally
            { 
                IsBusy = false;
            }
        }
        [RelayCommand]
        public async void Continuar(ContratoActivo contrato)
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // EMPRESA, SUCURSAL and CONTRATO are the query keys the target page receives;
                // SUCURSAL carries the contract's CentroxContra.
                routeParameters.Add("EMPRESA", contrato.Empresa);
                routeParameters.Add("SUCURSAL", contrato.CentroxContra);
                routeParameters.Add("CONTRATO", contrato.Contrato);
                await App.miMainPage.NavigationService.NavigateToAsync(route, routeParameters, true, false);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
            
        }
    }
}
