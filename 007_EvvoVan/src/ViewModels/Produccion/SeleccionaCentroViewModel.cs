/*
 * Loads the work centres for the current database, company and worker, then routes the user based
 * on what comes back. A single centre either has its message shown as an alert or opens the
 * production parts page directly. Several centres are passed under the CENTROS key to the centre
 * selection page, whose view model takes them in ApplyQueryAttributes. Continuar then opens the
 * parts page for whichever centre the user picks, and both paths share the IsBusy guard.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.Produccion
{
    public partial class SeleccionaCentroViewModel : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Resolved from the app's service container in the constructor; GetService gives null when
        /// no IDataProduccion is registered.
        /// </summary>
        IDataProduccion? DataProduccion;

        [ObservableProperty]
        public bool noHayDatos;
        /// <summary>
        /// Replaced by a new source before each fetch and handed to GetCentros.
        /// </summary>
        public CancellationTokenSource TokenSource;
        public SeleccionaCentroViewModel()
        {
            try
            {
                DataProduccion = MauiProgram.Services.GetService<IDataProduccion>();
            }
            catch (Exception ex)
            {

            }
        }

        [ObservableProperty]
        public ObservableCollection<CentroCliente> centroCollection = new System.Collections.ObjectModel.ObservableCollection<CentroCliente>();
        public async Task CargaDatos(bool bCargarCentrosEnProduccionPage = true, bool bYaHeCargadoCentrosEnProduccionPage = false)
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            // A second call made while a load is running returns at once and leaves the first load
            // untouched.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // Returning inside the try still lets the finally clear IsBusy.
                if (bYaHeCargadoCentrosEnProduccionPage)
                {
                    return;
                }
                TokenSource = new CancellationTokenSource();
                ObservableCollection<CentroCliente> collection = await DataProduccion.GetCentros(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                     App.miMainPage.SettingsService.Trabajador, TokenSource);
                CentroCollection = collection;
                if (CentroCollection.Count == 1)
                {
                    // A single entry carrying a Mensaje is treated as a notice rather than a
                    // centre. Its text is shown with every "KO-" removed, and no navigation
                    // happens.
                    if (!string.IsNullOrWhiteSpace(CentroCollection[0].Mensaje))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", CentroCollection[0].Mensaje.Replace("KO-", ""), "Aceptar");
                        return;
                    }

                    routeParameters.Add("CENTRO", CentroCollection[0]); ;
                    // Sent alongside CENTRO only on this single-centre path; Continuar sends
                    // CENTRO alone.
                    routeParameters.Add("CENTROUNICO", "S");
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePartesProduccion.PageRoute, routeParameters, true);
                    return;
                }

                // This line is reached only with zero or two or more centres, so the single-centre
                // path leaves NoHayDatos unchanged. For example, 0 centres sets it true and skips
                // navigation, while 3 centres with bCargarCentrosEnProduccionPage true opens the
                // selection page.
                NoHayDatos = CentroCollection.Count == 0;
                if (!NoHayDatos & bCargarCentrosEnProduccionPage)
                {
                    routeParameters.Add("CENTROS", CentroCollection);
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageSeleccionaCentro.PageRoute, routeParameters, true);
                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }


        }

        #region Comandos
        [RelayCommand]
        public async void Continuar(CentroCliente centroCliente)
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();

            // Same guard as CargaDatos, so a second tap during navigation is ignored.
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                routeParameters.Add("CENTRO", centroCliente);
                
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePartesProduccion.PageRoute, routeParameters, true);
            }
            catch (Exception ex)
            {
                
            }
            finally
            {
                IsBusy = false;
            }

        }

        #endregion
        /// <summary>
        /// Takes the list that CargaDatos sent under CENTROS; a missing or null key leaves the
        /// current collection as it is.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                if (query.GetValueOrDefault("CENTROS")!= null)
                    CentroCollection = (ObservableCollection<CentroCliente>)query.GetValueOrDefault("CENTROS");

            }
            catch (Exception ex)
            {
                
            }

        }
    }
}
