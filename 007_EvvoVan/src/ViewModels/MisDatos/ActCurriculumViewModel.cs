using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System.Globalization;
using Microsoft.Maui.ApplicationModel;


namespace EvvoVan.ViewModels.MisDatos
{
    public partial class ActCurriculumViewModel : ViewModelBase
    {
        IDataMisDatos DataMisDatos;

        [ObservableProperty]
        public CurriculumPDF curriculumActual = new();
        [ObservableProperty]
        public CurriculumPDF curriculumNuevo = new();
        [ObservableProperty]
        public string textoCV;
        [ObservableProperty]
        public string error = "";
        [ObservableProperty]
        public bool hayError;
        [ObservableProperty]
        public double maxSize;
        [ObservableProperty]
        public bool faltaCV;
        [ObservableProperty]
        public bool solicitudEnviada;
        [ObservableProperty]
        public bool hayCV = true;
        [ObservableProperty]
        public bool isBusyInicial;

        public ActCurriculumViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                DataMisDatos = dataMisDatos;

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Loads the candidate's stored CV. The IsBusyInicial guard drops a second call made while
        /// the first is still running, so overlapping loads never race to set CurriculumActual.
        /// </summary>
        public async Task CargaDatos()
        {
            if (IsBusyInicial)
                return;
            IsBusyInicial = true;
            try
            {
                // TamanyoMaximoSubida is in bytes and MaxSize is in megabytes rounded to three
                // places. For example, 5242880 bytes becomes 5.0 and 1500000 bytes becomes 1.431.
                MaxSize = Math.Round(App.miMainPage.SettingsService.TamanyoMaximoSubida / Math.Pow(1024, 2), 3);

                var response = await DataMisDatos.GetCV(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
                
                CurriculumActual = response;

                // A message starting with "KO" marks a service failure. A missing document only
                // hides the current CV and sets no error. For any other failure, the text after
                // the first '-' is shown, so a message with no '-' throws an index exception,
                // which the catch turns into Error.
                if (!string.IsNullOrWhiteSpace(CurriculumActual.Mensaje) && CurriculumActual.Mensaje.StartsWith("KO"))
                {
                    if (CurriculumActual.Mensaje == "KO-Documento no encontrado")
                        HayCV = false;
                    else
                        Error = CurriculumActual.Mensaje.Split('-')[1];
                    return;
                }

                TextoCV = CurriculumActual.TextoCV;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            finally
            {
                IsBusyInicial = false;
                // HayError is raised only here, from a non-empty Error, and that also covers the
                // early return above. Every command follows this pattern: clear Error at the
                // start, set HayError in finally.
                if (Error != "")
                {
                    HayError = true;
                }
            }
        }
        [RelayCommand]
        private async Task VerCV()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Error = "";
            HayError = false;

            try
            {
                // The stored bytes are written under the document's own name in the cache folder,
                // overwriting any earlier copy. The launcher needs a real file path and cannot
                // take a byte array.
                var filename = Path.Combine(FileSystem.Current.CacheDirectory, CurriculumActual.Nombre);
                File.WriteAllBytes(filename, CurriculumActual.CV);

                await Launcher.Default.OpenAsync(new OpenFileRequest
                {
                    Title = CurriculumActual.Nombre,
                    File = new ReadOnlyFile(filename),
                    PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                       ? new Rect(0, 20, 0, 0)
                       : Rect.Zero
                });
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            finally
            {
                IsBusy = false;
                if (Error != "")
                {
                    HayError = true;
                }
            }
        }
        [RelayCommand]
        private async void ExaminarCV()
        {
            bool bPermisoConcedido = false;

            if (IsBusy)
                return;
            IsBusy = true;
            Error = "";
            HayError = false;
            FaltaCV = false;

            try
            {
                // On Android 13 and later, reading through the system file picker needs no
                // storage-read permission, so the permission request is skipped there.
                if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
                {
                    bPermisoConcedido = true;
                }
                else
                {
                    PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.StorageRead>();
                    }
                    if (status == PermissionStatus.Granted)
                        bPermisoConcedido = true;
                }
                if (bPermisoConcedido)
                {
                    PickOptions options = new PickOptions
                    {
#if ANDROID
                        FileTypes = FilePickerFileType.Pdf
#else
                        FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { { DeviceInfo.Platform, new[] { ".pdf" } } })
#endif
                    };

                    var pdf = await FilePicker.Default.PickAsync(options);

                    // A null result means the user cancelled the picker. Nothing changes in that
                    // case, and no error is set.
                    if (pdf != null)
                    {
                        long long_size = 0;

#if ANDROID
                        var f = await pdf.OpenReadAsync();
#else
                        using var f = File.OpenRead(pdf.FullPath);
#endif
                        byte[] bytes;
                        using (var memstream = new MemoryStream())
                        {
                            f.CopyTo(memstream);
                            // The whole file is buffered before its size is checked, so an
                            // oversized file is still read fully into memory before it is
                            // rejected.
                            long_size = memstream.Length;
                            bytes = memstream.ToArray();
                        }

                        if (long_size > App.miMainPage.SettingsService.TamanyoMaximoSubida)
                        {
                            // Both sizes are shown in megabytes with two decimals using Spanish
                            // formatting. For example, 6291456 bytes against a 5242880-byte limit
                            // gives "6,00MB. (El máximo son 5,00 MB)". The return still passes
                            // through finally, so HayError is set.
                            Error = "El archivo seleccionado tiene " + (long_size / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + "MB. (El máximo son " + (App.miMainPage.SettingsService.TamanyoMaximoSubida / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + " MB)";
                            return;
                        }
                        var response = await DataMisDatos.GetTextoCV(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, pdf.FileName, Convert.ToBase64String(bytes));
                        TextoCV = response;
                        // If text extraction fails, the new CV is still kept, but with empty text.
                        if (TextoCV.StartsWith("KO"))
                            TextoCV = "";
                        CurriculumNuevo = new CurriculumPDF { Nombre = pdf.FileName, CV = bytes, TextoCV = TextoCV };
                    }
                }
                else
                {
                    Error = "Es necesario que permitas a la aplicación buscar archivos en el dispositivo (Permiso de Almacenamiento).";
                    return;
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            finally
            {
                IsBusy = false;
                if (Error != "")
                {
                    HayError = true;
                }
            }
        }
        [RelayCommand]
        private void BorrarCV()
        {
            if (IsBusy)
                return;
            FaltaCV = false;

            try
            {
                // Clears the new CV only when one has been picked. Note that HayCV becomes false
                // even if a current CV exists.
                if (!string.IsNullOrWhiteSpace(CurriculumNuevo.Nombre))
                {
                    IsBusy = true;
                    CurriculumNuevo = new CurriculumPDF();
                    TextoCV = "";
                    HayCV = false;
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
        private async Task Guardar()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            Error = "";
            HayError = false;
            FaltaCV = false;

            try
            {
                // Saving requires a picked file. FaltaCV is raised as a validation flag, not
                // reported as an error.
                if (string.IsNullOrWhiteSpace(CurriculumNuevo.Nombre) || CurriculumNuevo.CV == null)
                {
                    FaltaCV = true;
                    return;
                }
                var response = await DataMisDatos.UpdateCV(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, CurriculumNuevo, App.miMainPage.SettingsService.Usuario);
                if (response != "OK")
                {
                    // Any reply other than "OK" is expected in the form "KO-message", and the text
                    // after the first '-' is shown. A reply with no '-' throws, and the catch
                    // turns that into Error.
                    Error = response.Split('-')[1];
                    return;
                }
                SolicitudEnviada = true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            finally
            {
                IsBusy = false;
                if (Error != "")
                {
                    HayError = true;
                }
            }
        }

    }
}
