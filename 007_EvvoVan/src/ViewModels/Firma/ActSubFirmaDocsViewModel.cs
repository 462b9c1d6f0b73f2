/*
 * Drives a screen where the user views a PDF document and then accepts or rejects it.
 * ApplyQueryAttributes stores the document keys from the navigation query in private fields. For
 * any state other than "Pendiente" it loads the document at once; otherwise VerDocumento loads it
 * on first view using the same fields. The SelectedAcepto and SelectedRechazo flags feed
 * SelectedChanged and Guardar, which posts the decision through the injected firma service and
 * pops the page. The base-class IsBusy flag keeps VerDocumento and Guardar from running twice at
 * once.
 */
using EvvoVan.Helpers;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvvoVan.ViewModels.Firma;

public partial class ActSubFirmaDocsViewModel : ViewModelBase, IQueryAttributable
{
    #region Properties
    [ObservableProperty]
    public bool noHayDatos;

    [ObservableProperty]
    public string titulo;

    /// <summary>
    /// Starts as "Continuar"; SelectedChanged replaces it with the accept or reject wording once
    /// the user picks an option.
    /// </summary>
    [ObservableProperty]
    public string textoBotonGuardar = "Continuar";

    /// <summary>
    /// Hidden from the start when the signing assistant is active, because accepting then saves
    /// without the button.
    /// </summary>
    [ObservableProperty]
    public bool mostrarBotonGuardar = true;

    [ObservableProperty]
    public string textoSubtitulo;

    [ObservableProperty]
    public bool selectedAcepto;

    [ObservableProperty]
    public bool selectedRechazo;

    /// <summary>
    /// Holds the rejection reason; ValidateObservaciones fills its IsValid and Error, which Guardar
    /// checks before posting a rejection.
    /// </summary>
    [ObservableProperty]
    public Validations.ValidatableObject<string> motivoRechazo = new Validations.ValidatableObject<string>();

    /// <summary>
    /// Turned on by VerDocumento only after it fetches the document itself. It is turned off again
    /// when Guardar gets a response with neither "KO" nor "OK-".
    /// </summary>
    [ObservableProperty]
    public bool mostrarAceptarRechazar;

    /// <summary>
    /// Signing assistant settings; its Activo flag decides whether accepting triggers an automatic
    /// save.
    /// </summary>
    [ObservableProperty]
    public Models.AsistenteFirma asistenteDeFirma;

    /// <summary>
    /// Document currently shown; null means it has not been fetched yet, which makes VerDocumento
    /// fetch it before opening.
    /// </summary>
    [ObservableProperty]
    public Models.FirmaDocumentoPDF selectedDocumentoPDF;

    IDataFirma _dataFirma;

    /// <summary>
    /// Document keys copied from the navigation query by ApplyQueryAttributes and passed unchanged
    /// to PostObtieneDocYEstableceVisualizado.
    /// </summary>
    string sIdDoc;
    string sFechaInicio;
    string sFechaFinReal;
    string sPuesto;
    string sNombreCentro;
    string sDescripcion;
    bool bValida = false;
    #endregion

    #region Constructor 
    public ActSubFirmaDocsViewModel(IDataFirma dataFirma)
    {
        try
        {
            _dataFirma = dataFirma;

            // A missing setting is replaced by an inactive assistant, so the later reads of
            // AsistenteDeFirma.Activo have an object to read.
            AsistenteDeFirma = App.miMainPage.SettingsService.AsistenteFirma;
            if (AsistenteDeFirma == null)
                AsistenteDeFirma = new Models.AsistenteFirma { Activo = false };

            if (AsistenteDeFirma.Activo)
                MostrarBotonGuardar = false;
        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Methods    
    [RelayCommand]
    private void ValidateObservaciones()
    {
        try
        {
            // Reset first so an error left by an earlier check disappears once the reason is
            // filled in or the user accepts.
            MotivoRechazo.IsValid = true;
            MotivoRechazo.Error = "";

            // A reason is required only when the document is not accepted; for example, a reason
            // of "   " is whitespace, so it is marked invalid with the message below.
            if (!SelectedAcepto)
            {
                if (string.IsNullOrWhiteSpace(MotivoRechazo.Value))
                {
                    MotivoRechazo.IsValid = false;
                    MotivoRechazo.Error = "Indica la causa por la cual rechazas el presente documento";
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    [RelayCommand]
    public void SelectedChanged()
    {
        try
        {
            // The two checks are independent; if both flags were true, the rejection branch runs
            // last and its text and visible button win.
            if (SelectedAcepto)
            {
                TextoBotonGuardar = "Aceptar documento";

                //Si está activo el asistente de firma y se le ha aceptado el doc, pulsamos de manera automática el botón guardar
                if (AsistenteDeFirma.Activo)
                {
                    MostrarBotonGuardar = false;

                    // Guardar is async void and not awaited, so this method returns before the
                    // save finishes; Guardar's own IsBusy check drops it if another operation is
                    // running.
                    Guardar();
                }
            }

            if (SelectedRechazo)
            {
                TextoBotonGuardar = "Rechazar documento";

                // The button is shown again because a rejection needs the user to type a reason
                // and confirm it by hand.
                MostrarBotonGuardar = true;
                
                bValida = false;
            }
        }
        catch (Exception ex)
        {
        }
    }

    [RelayCommand]
    public async void VerDocumento()
    {        
        // Ignores taps while another load or save is running; the finally block clears the flag on
        // every exit path.
        if (IsBusy)
            return;

        IsBusy = true;

        try
        {
            //Si entramos con datos de la ventana de notificaciones, no lanzamos el POST, porque ya se ha hecho desde dentro de notificaciones
            if (SelectedDocumentoPDF == null)
            {
                // Fetching through this call also records the document as viewed on the server
                // side.
                Models.FirmaDocumentoPDF sDoc = await _dataFirma.PostObtieneDocYEstableceVisualizado(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                                                                                                     sIdDoc, sFechaInicio, sFechaFinReal, sPuesto, sNombreCentro, sDescripcion);
                SelectedDocumentoPDF = sDoc;

                // A non-null Mensaje carries a server error; the "KO-" prefix is stripped for
                // display, so "KO-No existe" shows as "No existe".
                if (SelectedDocumentoPDF != null && SelectedDocumentoPDF.Mensaje != null)
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener información del documento: " + SelectedDocumentoPDF.Mensaje.Replace("KO-", ""), "Aceptar");
                    SelectedDocumentoPDF = null;
                    return;
                }
                else
                {
                    // A null result or one without a file name cannot be written to disk, so the
                    // document is cleared and the user asked to retry.
                    if (SelectedDocumentoPDF == null || string.IsNullOrEmpty(SelectedDocumentoPDF.Nombre))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener información del documento, inténtalo, de nuevo, más tarde", "Aceptar");
                        SelectedDocumentoPDF = null;
                        return;
                    }
                }

                // The accept and reject options appear only after the document has been fetched
                // here. A document already loaded by ApplyQueryAttributes skips this block and
                // leaves them as they are.
                MostrarAceptarRechazar = true;
            }

            // The Base64 content is decoded and written into the cache directory under the
            // document's own name, replacing any earlier file with that name, and then handed to
            // the platform launcher.
            var sNombreFic = SelectedDocumentoPDF.Nombre;
            var filename = Path.Combine(FileSystem.Current.CacheDirectory, sNombreFic);
            File.WriteAllBytes(filename, Convert.FromBase64String(SelectedDocumentoPDF.Archivo));

            // On iOS tablets a small non-zero anchor rectangle is passed for the presentation;
            // other platforms use Rect.Zero.
            await Launcher.Default.OpenAsync(new OpenFileRequest()
            {
                Title = sNombreFic,
                File = new ReadOnlyFile(filename),
                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                                                            ? new Rect(0, 20, 0, 0)
                                                            : Rect.Zero
            });
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    public async void Descargar()
    {
        // Decodes the stored Base64 content into memory and lets the platform file saver ask the
        // user where to put it. Only a successful save shows the toast; a cancelled or failed save
        // ends silently.
        try
        {
            using MemoryStream stream = new MemoryStream(Convert.FromBase64String(SelectedDocumentoPDF.Archivo));

            var fileSaveResult = await FileSaver.Default.SaveAsync(SelectedDocumentoPDF.Nombre, stream);
            if (fileSaveResult.IsSuccessful)
            {
                var toast = Toast.Make("¡Documento guardado correctamente!", ToastDuration.Short, 14);
                await toast.Show();
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    [RelayCommand]
    public async void Guardar()
    {
        if (IsBusy)
            return;

        Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
        FuncionesGlobales fGlobales = new FuncionesGlobales();
        string respuesta;

        // Read before the try block; a save with no selected document yet is dropped first.
        if (SelectedDocumentoPDF == null)
            return;
        // Company and centre default to the document's own values; the "1000" branch below may
        // replace them.
        Int32 EmpresaPdf = SelectedDocumentoPDF.Empresa;
        Int32 CentroPdf = SelectedDocumentoPDF.Centro;        

        try
        {
            IsBusy = true;

            // The user must pick one of the two options before anything is posted.
            if (!SelectedAcepto && !SelectedRechazo)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "Debes indicar si aceptas o rechazas el documento", "Aceptar");
                return;
            }

            // The bValida flag is set before validating, and a rejection without a valid reason
            // stops here without calling the service.
            if (SelectedRechazo)
            {
                bValida = true;
                ValidateObservaciones();

                if (!MotivoRechazo.IsValid)
                    return;
            }

            //Si la RD es de 1000, no cogemos la información que hemos recibido en el SelectedDocumentoPDF 
            //De la RD en cuestión, sino del 1000, para actualizar los datos en BBDD
            if (SelectedDocumentoPDF.RdAccion == "1000")
            {
                EmpresaPdf = int.Parse(SelectedDocumentoPDF.RdEmpresa);
                CentroPdf = int.Parse(SelectedDocumentoPDF.RdCentro);
            }

            // Acceptance sends "A" with an empty reason; rejection sends "R" with the typed
            // reason. The other arguments are the same in both calls.
            if (SelectedAcepto)
            {
                respuesta = await _dataFirma.PostEstableceAceptadoRechazado(App.miMainPage.SettingsService.BBDD.ToString(), EmpresaPdf, CentroPdf, SelectedDocumentoPDF.Contrato, 
                                                                            SelectedDocumentoPDF.RdAccion, SelectedDocumentoPDF.RdIdDoc, 
                                                                            SelectedDocumentoPDF.RdNumDoc, SelectedDocumentoPDF.Contador, 
                                                                            SelectedDocumentoPDF.Entidad, SelectedDocumentoPDF.TipoEntidad,
                                                                            "A", "", App.miMainPage.SettingsService.Usuario, await fGlobales.GetIP(),
                                                                            SelectedDocumentoPDF.FechaVencRecMedico, App.miMainPage.SettingsService.CodigoCandidato, 
                                                                            App.miMainPage.SettingsService.Trabajador, SelectedDocumentoPDF.RutaArchivo);
            }
            else
            {
                respuesta = await _dataFirma.PostEstableceAceptadoRechazado(App.miMainPage.SettingsService.BBDD.ToString(), EmpresaPdf, CentroPdf, SelectedDocumentoPDF.Contrato, 
                                                                            SelectedDocumentoPDF.RdAccion, SelectedDocumentoPDF.RdIdDoc, 
                                                                            SelectedDocumentoPDF.RdNumDoc, SelectedDocumentoPDF.Contador, 
                                                                            SelectedDocumentoPDF.Entidad, SelectedDocumentoPDF.TipoEntidad,
                                                                            "R", MotivoRechazo.Value, App.miMainPage.SettingsService.Usuario, await fGlobales.GetIP(),
                                                                            SelectedDocumentoPDF.FechaVencRecMedico, App.miMainPage.SettingsService.CodigoCandidato, 
                                                                            App.miMainPage.SettingsService.Trabajador, SelectedDocumentoPDF.RutaArchivo);
            }

            // "KO" is tested before "OK-", so a response holding both is treated as an error and
            // the user stays on the page to retry.
            if (!string.IsNullOrEmpty(respuesta) && respuesta.Contains("KO"))
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido actualizar el estado del documento: " + respuesta.Replace("KO-", ""), "Aceptar");
                return;
            }
            else if (!string.IsNullOrEmpty(respuesta) && respuesta.Contains("OK-"))
            {
                // "OK-" means the state was saved but the notification failed; the user is warned
                // and still sent back.
                await App.miMainPage.DisplayAlert("¡Atención!", "Se ha actualizado el estado del documento, pero no se ha podido notificarlo", "Aceptar");
            }
            else
                MostrarAceptarRechazar = false;

            //En cualquier caso devolvemos al usuario a la página anterior, porque el sp ha realizado todas las operaciones correctamente
            await App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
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
            // Returns to the previous page without saving anything.
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Metodos de IQueryAttributable
    //IQueryAttributable nos permite recibir los parámetros
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            //Si no llega el ESTADO, no hacemos nada
            if (string.IsNullOrEmpty((string)CastHelper.GetValueOrDefault(query, "ESTADO")))
            {
                return;
            }
            else
            {
                // Every value is cast to string, so a query entry of another type throws and is
                // swallowed by the catch, leaving the remaining fields unset.
                sIdDoc = (string)CastHelper.GetValueOrDefault(query, "IDDOC");
                sFechaInicio = (string)CastHelper.GetValueOrDefault(query, "FECHAINICIO");
                sFechaFinReal = (string)CastHelper.GetValueOrDefault(query, "FECHAFINREAL");

                sPuesto = (string)CastHelper.GetValueOrDefault(query, "PUESTO");
                sNombreCentro = (string)CastHelper.GetValueOrDefault(query, "NOMBRECENTRO");
                sDescripcion = (string)CastHelper.GetValueOrDefault(query, "DESCRIPCION");

                //Si estamos en situación de pendiente, no recuperamos todavía el documento
                if ((string)CastHelper.GetValueOrDefault(query, "ESTADO") == "Pendiente")
                {
                    Titulo = "PENDIENTE";
                    TextoSubtitulo = "Recuerda que debes visualizar y aceptar en esta ventana el documento, para continuar con el proceso de firma:";

                    SelectedDocumentoPDF = null;
                }
                else
                {
                    // Any other state loads the document straight away, with the same error
                    // handling as VerDocumento. MostrarAceptarRechazar is not set here, so those
                    // options stay hidden.
                    TextoSubtitulo = "Puedes visualizarlo o descargarlo, a continuación:";

                    //Además, recuperamos los datos del documento pdf 
                    Models.FirmaDocumentoPDF sDoc = await _dataFirma.PostObtieneDocYEstableceVisualizado(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                                                                                                         sIdDoc, sFechaInicio, sFechaFinReal, sPuesto, sNombreCentro, sDescripcion);
                    SelectedDocumentoPDF = sDoc;

                    if (SelectedDocumentoPDF != null && SelectedDocumentoPDF.Mensaje != null)
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener información del documento: " + SelectedDocumentoPDF.Mensaje.Replace("KO-", ""), "Aceptar");
                        SelectedDocumentoPDF = null;
                        return;
                    }
                    else
                    {
                        if (SelectedDocumentoPDF == null || string.IsNullOrEmpty(SelectedDocumentoPDF.Nombre))
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener información del documento, inténtalo, de nuevo, más tarde", "Aceptar");
                            SelectedDocumentoPDF = null;
                            return;
                        }
                    }

                    // The title shows the state text sent back by the server for this document.
                    Titulo = SelectedDocumentoPDF.EstadoTexto;
                }
            }            
        }
        catch (Exception ex)
        {
        }
    }
    #endregion
}
