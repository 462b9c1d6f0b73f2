/*
 * Drives a page where the user accepts or renounces a medical check linked to a contract document.
 * Navigation hands in the selected document through ApplyQueryAttributes, which stores it and
 * calls CargaDatos to set the title, warning text and button visibility from the document's option
 * codes and the settings texts. GuardarEstadoRecMed posts the choice held in SelectedAcepto and
 * SelectedRechazo through IDataFirma, then either pops back or opens the signing documents page.
 * When the signing assistant is active, SelectedChanged saves as soon as an option is picked.
 * IsBusy keeps loading and saving from overlapping.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Helpers;
using DevExpress.Maui.Core.Internal;
using System.Collections.Generic;
using EvvoVan.ViewModels.Base;
using Microsoft.Maui.Controls;

namespace EvvoVan.ViewModels.Firma
{
    public partial class RecMedicoViewModel : ViewModelBase, IQueryAttributable
    {
        #region "Declaraciones"

        /// <summary>
        /// Set only by the constructor and used only by GuardarEstadoRecMed to post the choice.
        /// </summary>
        IDataFirma _dataFirma;

        [ObservableProperty] public string titulo;
        /// <summary>
        /// Stays empty unless CargaDatos handles an RMOB or RMPR option.
        /// </summary>
        [ObservableProperty] public string avisoOpcion = "";
        /// <summary>
        /// Turned false only by the RMOB option; CargaDatos copies it into MostrarBotonGuardar.
        /// </summary>
        [ObservableProperty] public bool permiteContinuar = true;
        [ObservableProperty] public bool mostrarBotonCancelar = true;
        [ObservableProperty] public bool mostrarBotonGuardar;
        /// <summary>
        /// -1 means nothing selected; CargaDatos sets 0 when the renounce option is preselected.
        /// </summary>
        [ObservableProperty] public int selectedIndex = -1;
        /// <summary>
        /// Changing either choice flag raises CanExecuteChanged on SelectedChangedCommand.
        /// </summary>
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SelectedChangedCommand))]public bool selectedRechazo;
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SelectedChangedCommand))] public bool selectedAcepto;
        /// <summary>
        /// Copied from settings in CargaDatos; its Activo flag decides whether saving happens
        /// automatically in SelectedChanged.
        /// </summary>
        [ObservableProperty] public AsistenteFirma asistenteDeFirma;
        /// <summary>
        /// Must be set, with a non-null FirmaDoc, before CargaDatos runs; otherwise the catch ends
        /// the load with the defaults untouched.
        /// </summary>
        [ObservableProperty] public FirmaDocumentoRecMedico selectedFirmaDocRecMed;

        #endregion

        #region "Constructores"

        public RecMedicoViewModel(IDataFirma dataFirma)
        {
            try
            {
                _dataFirma = dataFirma;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region "Propiedades"

        #endregion

        #region "Métodos"

        public async void CargaDatos()
        {
            // Skips the load while another load or a save is running.
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                // Read first because the final assistant check depends on it.
                AsistenteDeFirma = App.miMainPage.SettingsService.AsistenteFirma;

                // A non-empty expiry date means the contract is tied to an existing medical check,
                // so the wording refers to that check.
                if (!string.IsNullOrEmpty(SelectedFirmaDocRecMed.FirmaDoc.FechaVenciRecMedico))
                {
                    Titulo = "El contrato asociado al reconocimiento médico seleccionado, necesita que informes si Aceptas o Renuncias a dicho reconocimiento médico";
                }
                else
                {
                    Titulo = "El contrato seleccionado necesita que informes si Aceptas o Renuncias al reconocimiento médico";
                }                

                // Any option other than RMOB or RMPR leaves AvisoOpcion and PermiteContinuar as
                // they were.
                switch (SelectedFirmaDocRecMed.Opcion)
                {
                    case "RMOB": // recono OBLIGATORIO
                        AvisoOpcion = "HAS RENUNCIADO AL RECONOCIMIENTO MÉDICO, EN UN CONTRATO DONDE ERA OBLIGATORIO";
                        // Blocks saving, because a mandatory check has already been renounced.
                        PermiteContinuar = false;
                        break;
                    case "RMPR": // reco pregun

                        PermiteContinuar = true;

                        // Settings text overrides the default warning: "NULL" clears it, an empty
                        // string keeps the default, and any other text replaces it. For example,
                        // TextoRecNoObligatorio set to "NULL" leaves AvisoOpcion as "".
                        if (SelectedFirmaDocRecMed.HayDocRecRenuncia == "RMPRS") // ACEPTAR
                        {
                            AvisoOpcion = "IMPORTANTE: Si aceptas el reconocimiento médico, NO podrás trabajar, hasta haberlo realizado:";

                            if (App.miMainPage.SettingsService.TextoRecNoObligatorio == "NULL")
                            {
                                AvisoOpcion = "";
                            }
                            else
                            {
                                if (App.miMainPage.SettingsService.TextoRecNoObligatorio != "")
                                {
                                    AvisoOpcion = App.miMainPage.SettingsService.TextoRecNoObligatorio;
                                }
                            }
                        }
                        else if (SelectedFirmaDocRecMed.HayDocRecRenuncia == "RMPRN") // RENUNCIAR
                        {
                            // With an expiry date only the selected document is rejected; without
                            // one, every document of the contract is.
                            if (!string.IsNullOrEmpty(SelectedFirmaDocRecMed.FirmaDoc.FechaVenciRecMedico))
                            {
                                AvisoOpcion = "IMPORTANTE: Al renunciar al reconocimiento se rechazará la firma del documento seleccionado:";
                            }
                            else
                            {
                                AvisoOpcion = "IMPORTANTE: Al renunciar al reconocimiento se rechazará la firma de todos los documentos de este contrato y no se podrá realizar la contratación:";
                            }
                                

                            // Same override rule as for acceptance, using TextoRecObligatorio.
                            if (App.miMainPage.SettingsService.TextoRecObligatorio == "NULL")
                            {
                                AvisoOpcion = "";
                            }
                            else
                            {
                                if (App.miMainPage.SettingsService.TextoRecObligatorio != "")
                                {
                                    AvisoOpcion = App.miMainPage.SettingsService.TextoRecObligatorio;
                                }
                            }
                        }

                        break;
                }                   

                // The save button is shown only when continuing is allowed.
                MostrarBotonGuardar = PermiteContinuar;

                // si renunció por defecto, no hacer nada al pasar directamente a firma
                if (SelectedFirmaDocRecMed.HayDocRecRenuncia == "RMPRS" && SelectedFirmaDocRecMed.RenuncioPorDefecto)
                {
                    SelectedRechazo = true; // por defecto se selecciona renunciar, si la opción es reconocimiento preguntado
                    SelectedIndex = 0; // que aparezca seleccionado 1º elemento
                }

                // para que no pase al siguiente del flujo y que espere a que el asistente seleccione una de las 2 opciones (si es que estamos con el asistente activo)
                if (AsistenteDeFirma.Activo && MostrarBotonGuardar)
                {
                    // Trace: with the assistant active and the save button visible,
                    // RenuncioPorDefecto true with RMPRS keeps both buttons, since renounce is
                    // preselected. Any other case hides both buttons, so the pick itself triggers
                    // the save through SelectedChanged.
                    if (!SelectedFirmaDocRecMed.RenuncioPorDefecto || (SelectedFirmaDocRecMed.RenuncioPorDefecto && SelectedFirmaDocRecMed.HayDocRecRenuncia != "RMPRS"))
                    {
                        MostrarBotonGuardar = false;
                        MostrarBotonCancelar = false;
                    }
                }                

                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Cleared on every path, including exceptions, so later loads and saves are not
                // blocked.
                IsBusy = false;
            }            
        }

        #endregion

        #region "Comandos"

        [RelayCommand]
        public async void GuardarEstadoRecMed()
        {
            // Also drops calls arriving from SelectedChanged while a save is in progress.
            if (IsBusy) return;

            // Crear un diccionario de parámetros
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            // Used only to get the IP address sent with the post.
            FuncionesGlobales funcionesGlobales = new();

            // Set before the try so that the finally clears it on every return, including the
            // validation return.
            IsBusy = true;

            try
            {
                // no marcó una opción
                if (!SelectedAcepto && !SelectedRechazo)
                {
                    // Neither option chosen: warns and returns without posting anything.
                    await App.miMainPage.DisplayAlert("¡Atención!", "¡Debe seleccionar una opción!", "Ok");
                    return;
                }
                else
                {
                    string resultado;
                    var ip = await funcionesGlobales.GetIP();

                    // invoca rest
                    IDataFirma miDataFirma = _dataFirma;

                    // Sends acceptance and renunciation as two separate flags, together with the
                    // database, company, document id, user and IP taken from settings.
                    resultado = await miDataFirma.PostEstableceRecMed(App.miMainPage.SettingsService.BBDD.ToString(), 
                                                                      App.miMainPage.SettingsService.Empresa, 
                                                                      SelectedFirmaDocRecMed.IdDoc, 
                                                                      SelectedAcepto, 
                                                                      SelectedRechazo, 
                                                                      App.miMainPage.SettingsService.Usuario, 
                                                                      ip);

                    // A reply containing "KO" is shown as an error with its "KO-" prefix removed,
                    // so "KO-xyz" displays "xyz".
                    if (!string.IsNullOrEmpty(resultado) && resultado.Contains("KO"))
                    {
                        resultado = resultado.Replace("KO-", "");

                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido aceptar/rechazar el reconocimiento médico: " + resultado, "Aceptar");

                        return;
                    }

                    // si estamos con el asistente de firma, con la renuncia por defecto activada, hay que redirigir de nuevo a firmas
                    if (resultado.Contains("NOREDIRECT"))
                    {                        
                        // Returns to the previous page and skips the navigation below.
                        await App.miMainPage.NavigationService.PopAsync();
                        // A NOREDIRECT reply returns to the previous page instead of opening the
                        // signing page.
                        return;
                    }                   

                    // Passes the parent FirmaDoc under the same SELECCIONADO key that this page
                    // reads in ApplyQueryAttributes.
                    routeParameters.Add("SELECCIONADO", SelectedFirmaDocRecMed.FirmaDoc);
                    await App.miMainPage.NavigationService.NavigateToAsync($"{RoutesHelper.PageActFirmaDocs.PageRoute}", routeParameters, true, false);
                    // After the new page is pushed, the entry second from the top is this page;
                    // removing it makes Back skip it.
                    App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
                }

                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }        

        [RelayCommand]
        public async void Volver()
        {
            try
            {
                // Leaves the page without saving the choice.
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception)
            { 
            }
        }

        [RelayCommand]
        public async void SelectedChanged()
        {                                                                   
            try
            {
                // lo que llega es con asistente activo
                if (AsistenteDeFirma.Activo)
                {
                    // seleccionó una opción
                    if (SelectedAcepto || SelectedRechazo)
                    {
                        // renuncio por defecto y existe doc de renuncia, no se hace nada al ser el siguiente firma
                        if (SelectedFirmaDocRecMed.RenuncioPorDefecto && SelectedFirmaDocRecMed.HayDocRecRenuncia == "RMPRS")
                        {                            
                        }
                        else
                        {
                            // Not awaited, so this handler returns before the post finishes; the
                            // IsBusy guard in GuardarEstadoRecMed drops overlapping calls.
                            GuardarEstadoRecMed();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region "RedirigirPorNotificacionFCM (vuelta)"

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                // Only a FirmaDocumentoRecMedico under SELECCIONADO triggers a load; any other
                // query leaves the page state unchanged.
                if (query.GetValueOrDefault("SELECCIONADO") is FirmaDocumentoRecMedico mensaje)
                {
                    // Holds the same object as mensaje, so the cast cannot fail here.
                    SelectedFirmaDocRecMed = (FirmaDocumentoRecMedico)query.GetValueOrDefault("SELECCIONADO");
                    CargaDatos();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
