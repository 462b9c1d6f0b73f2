using System.Collections.ObjectModel;
using EvvoVan.Models;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Controls;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Maui.Core.Internal;
using EvvoVan.ViewModels.Base;
using Application = Microsoft.Maui.Controls.Application;
using EvvoVan.Helpers;

#pragma warning disable IDE0060 // Eliminar parámetro no utilizado

namespace EvvoVan.ViewModels.RegistroHoras;




/// <summary>
/// Página de selección de contrato en relación con la funcionalidad de 'Captura'.
/// Recibe en los parámetros si es un nuevo registro, el tipo de captura y los contratos
/// en los que el usuario puede trabajar.
/// Muestra la lista de Contratos para seleccionar.
/// Accede a la página 'Marcaje' si el tipo es "2".
/// Accede a 'Presencia' (o a 'Consulta de Partes' en la particularidad "CRIT") si el tipo es "3".
/// </summary>
public partial class CapturaSeleccioneViewModel : ViewModelBase, IQueryAttributable {

    private bool _bEsNuevo = false;

    String _tipo;


    [ObservableProperty]
    bool noHayDatos;

    [ObservableProperty]
    string subtitulo = "";



    [ObservableProperty]
    ObservableCollection<ContratoActivo> contratoCollection;

    /// <summary>
    /// The contract the list scrolls to once it has loaded; none until one is set.
    /// </summary>
    public ContratoActivo CurrentItem { get; set; }

    // ============ Constructor
    // ============ Constructor
    // ============ Constructor
    public CapturaSeleccioneViewModel() {
        try {
            ContratoCollection = new ObservableCollection<ContratoActivo>();
        }
        catch (Exception) {
        }
    }


    // ############ Continuar
    // ############ Continuar
    // ############ Continuar
    [RelayCommand]
    public async void Continuar(ContratoActivo contratoActivo) {
        // Drops repeated taps while a navigation is in progress; IsBusy is cleared in finally, so
        // a failed navigation does not leave the page locked.
        if (IsBusy) {
            return;
        }

        var parameters = new Dictionary<string, object>();

        try {

            IsBusy = true;

            if (_bEsNuevo) {
                parameters.Add("NUEVO", "S");
            }


            // Every target page receives the chosen contract and SELECCION "S"; NUEVO is added
            // only when the page was opened for a new record.
            parameters.Add("CONTRATO", contratoActivo);
            parameters.Add("SELECCION", "S");

            if (_tipo == "2") {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaMarcaje.PageRoute, parameters, true);
                return;
            }

            if (_tipo == "3") {


                // The CRIT variant opens the report list instead of attendance, after a popup; the
                // comparison is case-insensitive through ToUpper, and a null Particularidades
                // throws and is swallowed below.
                if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT") {

                    App.miMainPage.popup = new PopupContentView("Accediendo a Grabar Partes...", false, false, false);
                    App.miMainPage.ShowPopup(App.miMainPage.popup);

                    // Short pause after showing the popup before navigating.
                    await Task.Delay(120);

                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresConsultaPartes.PageRoute, parameters, true);
                }
                else {
                    await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaPresencia.PageRoute, parameters, true);
                }

                return;
            }


            // Any other type does nothing, so an unknown or missing TIPO leaves the selection
            // without effect.
            return;

        }
        catch (Exception) {
        }
        finally {
            IsBusy = false;
        }
    }





    // ############ ApplyQueryAttributes
    // ############ ApplyQueryAttributes
    // ############ ApplyQueryAttributes
    public void ApplyQueryAttributes(IDictionary<string, object> query) {
        try {

            // Any non-empty NUEVO value marks a new record; the flag is never reset here. A
            // non-string value makes the cast throw and the rest of the method is skipped.
            if (!string.IsNullOrEmpty((string)query.GetValueOrDefault("NUEVO"))) _bEsNuevo = true;

            if (!string.IsNullOrEmpty((string)query.GetValueOrDefault("TIPO"))) {
                _tipo = (string)query.GetValueOrDefault("TIPO");

                if (_tipo == "2") {
                    Subtitulo = "Selecciona el centro en el que vas a fichar...";
                }
                else if (_tipo == "3") {
                    Subtitulo = "Selecciona el centro del nuevo parte...";
                }
            }


            // A missing CONTRATOS entry keeps the current collection, which starts empty from the
            // constructor.
            if ((ObservableCollection<ContratoActivo>)query.GetValueOrDefault("CONTRATOS") != null) {
                ContratoCollection = (ObservableCollection<ContratoActivo>)query.GetValueOrDefault("CONTRATOS");
            }


            // Drives the empty-list notice; null and zero contracts are treated the same.
            if (ContratoCollection == null || ContratoCollection.Count == 0) {
                NoHayDatos = true;
            }
            else {
                NoHayDatos = false;
            }


        }
        catch (Exception) {
        }
    }



}
