/*
 * Shows the candidate's work-experience records and lets the user open one. CargaDatos takes the
 * database, company and candidate code from the main page's settings service and requests the list
 * from the injected IDataMisDatos service. The returned collection replaces the bound one, and
 * NoHayDatos drives the empty state. IsBusy blocks a second load until the first finishes.
 * AbrirExperiencia sends the tapped item as the "SELECCIONADO" navigation parameter to the
 * experience page route.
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
    public partial class ExperienciaViewModel : ViewModelBase
    {
        private IDataMisDatos _dataMisDatos;

        [ObservableProperty]
        public ObservableCollection<Experiencia> experienciaDataCollection;

        [ObservableProperty]
        public bool noHayDatos;

        public ExperienciaViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                _dataMisDatos = dataMisDatos;
                ExperienciaDataCollection = new ObservableCollection<Experiencia>();
            }
            catch (Exception E)
            {
            }
        }

        public async void CargaDatos()
        {
            // This guard makes repeated calls during a pending request do nothing.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                ExperienciaDataCollection?.Clear();

                var result = await _dataMisDatos.GetExperiencia(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);

                ExperienciaDataCollection = result;

                if (ExperienciaDataCollection == null || ExperienciaDataCollection.Count == 0)
                {
                    // A null result counts as empty. Returning here still reaches finally, which
                    // clears IsBusy.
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
        public async void AbrirExperiencia(Experiencia experienciaSeleccionada)
        {
            IDictionary<string, object> nav = new Dictionary<string, object>();

            try
            {
                // The key "SELECCIONADO" is how the target page finds the selected record among
                // its navigation parameters.
                nav.Add("SELECCIONADO", experienciaSeleccionada);
                App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActExperiencia.PageRoute, nav, true, false);
            }
            catch (Exception ex)
            {
            }
        }

    }
}
