using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using EvvoVan.Models;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace EvvoVan.ViewModels.MisDatos;

public partial class MisDatosViewModel : ViewModelBase
{
    #region PROPIEDADES 
    IDataMisDatos DataMisDatos;

    [ObservableProperty]
    public bool hayError;

    [ObservableProperty]
    public string error = "";

    [ObservableProperty]
    public bool opcionesAbiertas;

    [ObservableProperty]
    public bool hayIRPF;

    [ObservableProperty]
    public bool hayVestuario;

    [ObservableProperty]
    public bool emailSinVerificar;

    [ObservableProperty]
    public string particularidades;

    public Action UpdateImagenAction;
    #endregion

    #region CONSTRUCTOR
    public MisDatosViewModel()
    {

        try
        {
            Particularidades = App.miMainPage.SettingsService.Particularidades;

            DataMisDatos = new DataMisDatos();
        }
        catch (Exception ex)
        {

        }
    }
    #endregion

    #region METODOS

    [RelayCommand]
    public async Task CargarImagen()
    {
        if (IsBusy) return;

        IsBusy = true;
        Error = "";
        HayError = false;
        OpcionesAbiertas = false;

        try
        {
            FileResult image = await MediaPicker.Default.PickPhotoAsync();
            if (image != null)
            {

                // Only the file name's extension is checked, ignoring case; the file contents are
                // not inspected.
                if (image.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || image.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                {
                    long tamanyo;
                    byte[] bytes;
#if ANDROID
                    using Stream stream = await image.OpenReadAsync();
#else
                    using Stream stream = File.OpenRead(image.FullPath);
#endif
                    using (var memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        tamanyo = memoryStream.Length;
                        bytes = memoryStream.ToArray();
                    }

                    // The limit is compared with the raw byte count, before Base64 encoding, which
                    // makes the sent text about a third larger.
                    if (tamanyo > App.miMainPage.SettingsService.TamanyoMaximoSubida)
                    {
                        // Sizes are shown in MiB with two decimals and a comma separator, for
                        // example 3,670,016 bytes gives "3,50MB".
                        Error = "El archivo seleccionado tiene " + (Convert.ToDouble(tamanyo) / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + "MB. (El máximo son " + (Convert.ToDouble(App.miMainPage.SettingsService.TamanyoMaximoSubida) / Math.Pow(1024, 2)).ToString("F", CultureInfo.CreateSpecificCulture("es-ES")) + " MB)";
                        return;
                    }

                    ImagenPerfil iPerfil = new ImagenPerfil()
                    {
                        BBDD = App.miMainPage.SettingsService.BBDD.ToString(),
                        Empresa = App.miMainPage.SettingsService.Empresa,
                        CodigoCandidato = App.miMainPage.SettingsService.CodigoCandidato,
                        NombreImagen = image.FileName,
                        AdjuntoImagen = Convert.ToBase64String(bytes)
                    };

                    var resultado = await DataMisDatos.UpdateImagenCandidato(iPerfil);

                    if (resultado != "OK")
                    {
                        // A failure reply is expected in the form "code-message", and only the
                        // part after the first '-' is shown. A reply without '-' throws here, the
                        // catch swallows it, and no error text appears.
                        Error = resultado.Split('-')[1];
                        return;
                    }

                    // The stored image is updated only after the server accepts it, so the local
                    // copy never holds a photo the server rejected.
                    App.miMainPage.SettingsService.ImagenCandidato = Convert.ToBase64String(bytes);

                    UpdateImagenAction.Invoke();
                }
                else
                {
                    Error = "Formatos permitidos: .JPG|.JPEG";
                    return;
                }
            }
        }
        catch (Exception ex)
        {

        }
        finally
        {
            IsBusy = false;
            // Every early return passes through here, so any message set above turns on the error
            // display while IsBusy is cleared.
            if (Error != "")
            {
                HayError = true;
            }
        }
    }

    [RelayCommand]
    public async Task EliminarImagen()
    {
        if (IsBusy) return;

        IsBusy = true;
        Error = "";
        HayError = false;
        OpcionesAbiertas = false;

        try
        {
            var resultado = await DataMisDatos.DeleteImagen(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);

            if (resultado != "OK")
            {
                Error = resultado.Split('-')[1];
                return;
            }

            // An empty string marks the candidate as having no photo before the view is told to
            // refresh.
            App.miMainPage.SettingsService.ImagenCandidato = "";

            UpdateImagenAction.Invoke();
        }
        catch (Exception ex)
        {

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
    #endregion
}
