/*
 * Loads the candidate's languages for the current database, company and candidate code from the
 * data service, and shows them as a bound list with an empty flag and a count label. It also opens
 * an edit page for a chosen language. The constructor only stores the service and an empty
 * collection, so CargaDatos must be called to fill the list.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.MisDatos;

public partial class IdiomasViewModel : ViewModelBase
{
    #region PROPIEDADES 

    IDataMisDatos _dataMisDatos;

    [ObservableProperty]
    public ObservableCollection<Idioma> idiomasDataCollection;

    [ObservableProperty]
    public bool noHayDatos;

    [ObservableProperty]
    public string idiomasTotales = "";
    #endregion

    #region CONSTRUCTOR
    public IdiomasViewModel(IDataMisDatos dataMisDatos)
    {
        try
        {
            _dataMisDatos = dataMisDatos;
            IdiomasDataCollection = new ObservableCollection<Idioma>();
        }
        catch (Exception ex)
        {

        }
    }
    #endregion

    #region METODOS
    public async void CargaDatos()
    {
        // IsBusy stops overlapping loads, so a call made while one runs returns at once, and
        // finally clears it even if the fetch throws.
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            // Clearing first empties the bound list at once, and the awaited result then replaces
            // the whole collection instance.
            IdiomasDataCollection?.Clear();
            IdiomasDataCollection = await _dataMisDatos.GetIdiomas(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
            // A null reply counts as empty, so it sets NoHayDatos and blanks the label.
            if (IdiomasDataCollection == null || IdiomasDataCollection.Count == 0)
            {
                NoHayDatos = true;
                IdiomasTotales = "";
            }
            else
            {
                NoHayDatos = false;
                // For example, 3 items gives "¡3 idiomas!".
                IdiomasTotales = "¡" + IdiomasDataCollection.Count.ToString() + " idiomas!";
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
    #endregion

    #region COMMANDS
    [RelayCommand]
    public async void AbrirIdioma(Idioma idiomaSeleccionado)
    {
        IDictionary<string, object> parametros = new Dictionary<string, object>();
        try
        {
            // The chosen language is passed to the target page under the key "SELECCIONADO".
            parametros.Add("SELECCIONADO", idiomaSeleccionado);
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActIdiomas.PageRoute, parametros, true, false);
        }
        catch (Exception ex)
        {

        }
    }


    #endregion
}
