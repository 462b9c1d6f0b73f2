using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Settings;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Maui.CollectionView.Internal;
using Microsoft.Maui.Controls;
using System.Globalization;
using System.IO;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace EvvoVan.ViewModels.Documentos
{
  public partial class ActSubDocumentosViewModel : ViewModelBase, IQueryAttributable
    {
        private DataDocumentos _DataDocumentos;
        private SettingsService settingsService ;
        private byte[] Adjunto;
        //Tamaño máximo de 250KB en bytes
        private Int64 AdjuntoTamaño = 256000;

        [ObservableProperty]
        public ValidatableObject<TipoDocumento> selectedTipoDocumento = new ValidatableObject<TipoDocumento>();

        [ObservableProperty]
        public ValidatableObject<string> nombreAdjunto = new ValidatableObject<string>();

        [ObservableProperty]
        public string descripcion;

        [ObservableProperty]
        public string mensajeError;

        [ObservableProperty]
        public bool solicitudEnviada;

        [ObservableProperty]
        public ObservableCollection<TipoDocumento> tiposDocumentosCollection;
        private TipoDocumento TipoDocumentoCarpeta;
        public ActSubDocumentosViewModel(IDataDocumentos dataDocumentos)
        {
            try
            {
                // The cast needs the concrete DataDocumentos; any other IDataDocumentos fails here
                // and the exception is swallowed, leaving the service unset.
                this._DataDocumentos = (DataDocumentos)dataDocumentos;
                TiposDocumentosCollection = new ObservableCollection<TipoDocumento>();
                settingsService = new SettingsService();
                SolicitudEnviada = false;                
                NombreAdjunto.Value = "-- Sin especificar --";
            }
            catch (Exception ex)
            {

            }
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                if (query.GetValueOrDefault("SELECCIONADO") != null)
                {
                    // The type chosen on the previous page is kept and used to preselect it once
                    // CargaDatos loads the list.
                    TipoDocumentoCarpeta = (TipoDocumento)query.GetValueOrDefault("SELECCIONADO");
                }
            }
            catch (Exception ex)
            {

            }
        }         

        public async void CargaDatos()
        {
            // IsBusy keeps overlapping loads, sends and picks from running at the same time; each
            // method clears it in finally.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                if (TiposDocumentosCollection != null)
                    TiposDocumentosCollection.Clear();
                // Clear the selection before loading so that a stale type from the previous list
                // does not stay selected.
                SelectedTipoDocumento.Value = null;

                // In mandatory mode only the types this worker has not yet provided are offered;
                // otherwise the types the company lets upload, after a blank "no type chosen" entry.
                if (App.miMainPage.SettingsService.Obligatorio)
                {
                    var MisDocumentos = await _DataDocumentos.GetTipoDocumentosObligatoriosNoProporcionados(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador);
                    TiposDocumentosCollection = MisDocumentos;
                }
                else
                {
                    TiposDocumentosCollection = await _DataDocumentos.GetTipoDocumentos(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, "", true);
                }                

                if (TiposDocumentosCollection.Count == 1 && !string.IsNullOrWhiteSpace(TiposDocumentosCollection[0].Mensaje))
                {
                    // A single entry carrying Mensaje is a status reply from the service, not a
                    // real document type; its text after the first "-" is shown and nothing is
                    // selected.
                    await App.miMainPage.DisplayAlert("¡Atención!", TiposDocumentosCollection[0].Mensaje.Split('-')[1], "Ok");
                }
                else
                {
                    if (TiposDocumentosCollection.Count > 0)
                    {
                        // Codigo "-1" on the passed type means no preselection, so the first type
                        // in the list is used.
                        if (TipoDocumentoCarpeta != null && TipoDocumentoCarpeta.Codigo != "-1")
                        {
                            // First throws if the type passed in SELECCIONADO is not in the loaded
                            // list, for example one already provided in mandatory mode; the catch
                            // then leaves nothing selected.
                            SelectedTipoDocumento.Value = TiposDocumentosCollection.First(x => x.Codigo == TipoDocumentoCarpeta.Codigo);
                        }
                        else
                        {
                            SelectedTipoDocumento.Value = TiposDocumentosCollection[0];
                        }
                    }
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

        public async Task<bool> Validar()
        {
            try
            {
                SelectedTipoDocumento.IsValid = true;
                SelectedTipoDocumento.Error = "";
                SelectedTipoDocumento.HelpText = "";
                // Value is null when nothing is selected, so this line throws and the catch
                // returns false, which still blocks the send.
                if (string.IsNullOrWhiteSpace(SelectedTipoDocumento.Value.Codigo))
                {
                    SelectedTipoDocumento.IsValid = false;
                    SelectedTipoDocumento.Error = "El tipo de documento es obligatorio.";
                    SelectedTipoDocumento.HelpText = "Pulsa el icono para ver más detalles";
                }

                NombreAdjunto.IsValid = true;
                NombreAdjunto.Error = "";
                NombreAdjunto.HelpText = "";
                // The placeholder text stands for no file, so it counts as empty, the same as a
                // blank name.
                if (string.IsNullOrWhiteSpace(NombreAdjunto.Value) || NombreAdjunto.Value== "-- Sin especificar --")
                {
                    MensajeError = "El documento a anexar es obligatorio.";
                    NombreAdjunto.IsValid = false;
                }
                else if (Adjunto != null && Adjunto.Length > App.miMainPage.SettingsService.TamanyoMaximoSubida)
                {
                    NombreAdjunto.IsValid = false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return SelectedTipoDocumento.IsValid && NombreAdjunto.IsValid;
        }
        [RelayCommand]
        public async Task InsertarDocumento()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                if (!await Validar())
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                    return;
                }

                Models.Documento documento = new Models.Documento();
                // Adjunto is null after Borrar or when no file has been chosen; Validar rejects
                // the placeholder name first so this line is not reached in that state.
                documento.Archivo = Convert.ToBase64String(Adjunto);
                documento.Empresa = settingsService.Empresa;
                documento.NombreFichero = NombreAdjunto.Value;
                documento.Tipo = SelectedTipoDocumento.Value.Codigo;
                documento.Descripcion = Descripcion;
                var result = await _DataDocumentos.AddDocumento(documento);
                if (!result.Contains("OK"))
                {
                    // The service answers with a text that contains "OK" on success; otherwise the
                    // part after the first "-" is shown. For example "ERROR-Fichero no válido"
                    // gives "Fichero no válido". A reply with no "-" throws here and the catch
                    // shows a generic message instead.
                    MensajeError = result.Split("-")[1];     
                }
                else
                {
                    // In mandatory mode the form is cleared and the pending list is reloaded so
                    // the worker continues with the next missing document; otherwise the screen
                    // just reports success.
                    if (App.miMainPage.SettingsService.Obligatorio)
                    {
                        Descripcion = "";
                        Borrar();
                        await CompruebaDocumentosObligatoriosPendientes();
                    }
                    else
                    {
                        SolicitudEnviada = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MensajeError = "No se ha podido enviar el documento.";
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task CompruebaDocumentosObligatoriosPendientes()
        {
            try
            {
                if (TiposDocumentosCollection != null)
                    TiposDocumentosCollection.Clear();

                var MisDocumentos = await _DataDocumentos.GetTipoDocumentosObligatoriosNoProporcionados(App.miMainPage.SettingsService.BBDD.ToString(), 
                    App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador);
                TiposDocumentosCollection = MisDocumentos;

                if (TiposDocumentosCollection.Count == 1 && !string.IsNullOrWhiteSpace(TiposDocumentosCollection[0].Mensaje))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", TiposDocumentosCollection[0].Mensaje.Split('-')[1], "Ok");
                    // The status message means there is nothing valid to pick, so the selection is
                    // cleared.
                    SelectedTipoDocumento.Value = null;
                }
                else
                {
                    if (TiposDocumentosCollection.Count > 0)
                        SelectedTipoDocumento.Value = TiposDocumentosCollection[0];
                    else
                    {
                        // Nothing is left to provide, so leaving is allowed and the screen closes.
                        // The flag is set before PopAsync so the exit is not blocked.
                        App.miMainPage.SettingsService.DejarSalirRedirectPage = true;
                        App.miMainPage.NavigationService.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public async Task Examinar()
        {
            bool bPermisoConcedido = false;

            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Int64 tamnyo = 0;
                //Si estamos en ANDROID 13 o superior ya se puede acceder por defecto a los archivos sin permisos
                if (Device.RuntimePlatform == "Android" && DeviceInfo.Version.Major >= 13)
                {
                    bPermisoConcedido = true;
                }
                else //En el resto de versiones de Android habría que comprobar que tenemos permisos de acceder a los archivos del Teléfono
                {
#if ANDROID
                    var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                    if (status != PermissionStatus.Granted)
                        status = await Permissions.RequestAsync<Permissions.StorageRead>();
                    if (status == PermissionStatus.Granted)
                        bPermisoConcedido = true;
#else
                    bPermisoConcedido = true;
#endif
                }

                if (bPermisoConcedido)
                {
                    // Only GIF, JPEG and PDF can be picked, given as UTIs on iOS and MIME types on
                    // Android.
                    var customFileType = new FilePickerFileType(
                    new Dictionary<DevicePlatform, IEnumerable<string>>
                        {
                        { DevicePlatform.iOS, new[] { "com.compuserve.gif", "public.jpeg", "com.adobe.pdf" } },
                        { DevicePlatform.Android, new[] { "image/gif", "image/jpeg", "application/pdf" } }
                        });

                    var fichero = await FilePicker.PickAsync(new PickOptions
                    {
                        PickerTitle = "Selecciona un archivo",
                        FileTypes = customFileType
                    });
                    if (fichero != null)
                    {
                        NombreAdjunto.Value = fichero.FileName;
#if ANDROID
                        var stream = await fichero.OpenReadAsync();
#else
                        var stream = File.OpenRead(fichero.FullPath);
#endif
                        using (var memoria = new MemoryStream())
                        {
                            stream.CopyTo(memoria);
                            tamnyo = memoria.Length;
                            Adjunto = memoria.ToArray();
                        }
                        // Only a warning is set here; Adjunto keeps the oversized bytes and the
                        // name stays. Validar checks the size again, so sending is blocked until
                        // the user picks again or clears.
                        if (tamnyo > App.miMainPage.SettingsService.TamanyoMaximoSubida)
                        {
                            NombreAdjunto.IsValid = false;
                            // Sizes are shown in MB (bytes / 1024²) with two decimals and the
                            // Spanish comma. For example 3,145,728 bytes shows "3,00MB".
                            MensajeError = "El archivo seleccionado tiene " + (tamnyo / (Math.Pow(1024, 2))).ToString("F", 
                                CultureInfo.CreateSpecificCulture("es-ES")) + "MB. (El máximo son " + (App.miMainPage.SettingsService.TamanyoMaximoSubida / (Math.Pow(1024, 2))).ToString("F", 
                                CultureInfo.CreateSpecificCulture("es-ES")) + " MB)";
                        }
                    }
                }
                else
                {
                    MensajeError = "Es necesario que permitas a la aplicación buscar archivos en el dispositivo. (Permiso de Almacenamiento)";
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

        [RelayCommand]
        public async Task Foto()
        {
            Int64 tamnyo = 0;
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {                
#if ANDROID
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
#else
                var status = PermissionStatus.Granted;
#endif
                // On first use this only asks for permission and does not open the camera; the
                // user has to tap again once it is granted.
                if (status != PermissionStatus.Granted)
                    await Permissions.RequestAsync<Permissions.Camera>();
                else
                {
                    var fichero = await MediaPicker.CapturePhotoAsync();
                    if (fichero != null)
                    {
                        // Camera captures always get this fixed name, which the server receives as
                        // NombreFichero.
                        NombreAdjunto.Value = "Imagen.jpg";
#if ANDROID
                        var stream = await fichero.OpenReadAsync();
#else
                        var stream = File.OpenRead(fichero.FullPath);
#endif
                        using (var memoria = new MemoryStream())
                        {
                            stream.CopyTo(memoria);
                            tamnyo = memoria.Length;
                            Adjunto = memoria.ToArray();
                        }                        
                    }
                }
                // Unlike Examinar, this check sits outside the capture branch, so when permission
                // was just requested or the capture was cancelled tamnyo is still 0 and no warning
                // is shown.
                if (tamnyo > App.miMainPage.SettingsService.TamanyoMaximoSubida)
                {
                    NombreAdjunto.IsValid = false;
                    MensajeError = "El archivo seleccionado tiene " + (tamnyo / (Math.Pow(1024, 2))).ToString("F",
                        CultureInfo.CreateSpecificCulture("es-ES")) + "MB. (El máximo son " + (App.miMainPage.SettingsService.TamanyoMaximoSubida / (Math.Pow(1024, 2))).ToString("F",
                        CultureInfo.CreateSpecificCulture("es-ES")) + " MB)";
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

        [RelayCommand]
        public void Borrar()
        {
            try
            {
                // The placeholder must match the text Validar treats as no file.
                NombreAdjunto.Value = "-- Sin especificar --";
                Adjunto = null;
            }
            catch (Exception ex)
            {

            }
        }

        [RelayCommand]
        public async void Cancelar()
        {
            try
            {
                // Leaving while mandatory documents are missing ends the session after the user
                // confirms; otherwise it goes back to the previous page.
                if (App.miMainPage.SettingsService.Obligatorio)
                {
                    string mensajeAuxiliar = "Es obligatorio proporcionar los documentos que se te solicitan.";
                    mensajeAuxiliar += " ¿Estás seguro de que quieres salir?";
                    if (await App.miMainPage.DisplayAlert("¡Atención!", mensajeAuxiliar, "Si", "No"))
                    {
                        App.miMainPage.CerrarSesion(true);
                    }
                }
                else
                {
                    if (await App.miMainPage.DisplayAlert("Cancelar", "Todavía no has guardado el documento. ¿Quieres salir igualmente?", "Sí", "No"))
                    {
                        await App.miMainPage.NavigationService.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
 
    }
}
