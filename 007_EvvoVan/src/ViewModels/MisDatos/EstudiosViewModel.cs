/*
 * Loads the candidate's study records into a bindable list and opens a page for one of them.
 * CargaDatos reads the database, company and candidate code from the main page's settings service
 * and asks the injected data service for the records. The result then replaces the collection, and
 * NoHayDatos is set when it is null or empty. IsBusy stops overlapping loads and is reset in
 * finally. AbrirEstudio passes the chosen record to the navigation service under the
 * "SELECCIONADO" key.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.MisDatos
{
    public partial class EstudiosViewModel : ViewModelBase
    {
        private IDataMisDatos _dataMisDatos;

        [ObservableProperty]
        public ObservableCollection<Estudio> estudiosDataCollection;

        [ObservableProperty]
        public bool noHayDatos;

        public EstudiosViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                _dataMisDatos = dataMisDatos;
                EstudiosDataCollection = new ObservableCollection<Estudio>();
            }
            catch(Exception E)
            {
            }
        }

        public async void CargaDatos()
        {
            // A call made while a load is still running returns at once, so two requests never
            // fill the list together.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                EstudiosDataCollection?.Clear();

                var result = await _dataMisDatos.GetEstudios(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);

                // Assigning a new instance raises the property change, so the view rebinds to the
                // returned list. The earlier Clear only empties the list shown while the request
                // runs.
                EstudiosDataCollection = result;

                if (EstudiosDataCollection == null || EstudiosDataCollection.Count == 0)
                {
                    // This return still runs finally, so IsBusy is reset even when there is no
                    // data.
                    NoHayDatos = true; return;
                }

                NoHayDatos = false;
            }
            catch (Exception Ex)
            {
            }
            finally
            {
                IsBusy = false;
            }

        }

        [RelayCommand]
        public async void AbrirEstudio(Estudio estudioSeleccionado)
        {
            IDictionary<string, object> nav = new Dictionary<string, object>();

            try
            {
                nav.Add("SELECCIONADO", estudioSeleccionado);
                App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActEstudios.PageRoute, nav, true, false);
            }
            catch (Exception ex)
            {
            }
        }

    }
}
