using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;

namespace EvvoVan.ViewModels.Contactar;

public partial class ContactarViewModel : ViewModelBase
{
    public ContactarViewModel(IDataContactar dataContactar)
    {
        try
        {
            DataContactar = dataContactar;
        }
        catch (Exception ex)
        {
            return;
        }
    }

    private readonly IDataContactar DataContactar;

    [ObservableProperty]
    string? nombreAdjunto;
    [ObservableProperty]
    bool correoTlfVisible = false;
    [ObservableProperty]
    bool adjuntoVisible = false;
    [ObservableProperty]
    bool solicitudEnviada = false;
    [ObservableProperty]
    string? textoAdjunto;

    [ObservableProperty]
    public ValidatableObject<string> descripcion = new ValidatableObject<string>();
    [ObservableProperty]
    public ValidatableObject<string> telefono = new ValidatableObject<string>();
    [ObservableProperty]
    public ValidatableObject<string> email = new ValidatableObject<string>();

    [ObservableProperty]
    string? error = "";
    [ObservableProperty]
    bool hayError = false;

    [ObservableProperty]
    public Contacto contacto = new Contacto();
    [ObservableProperty]
    public Motivo selectedMotivo = null;
    [ObservableProperty]
    public ObservableCollection<Motivo> motivosCollection = new ObservableCollection<Motivo>();

    [ObservableProperty]
    bool hayRRSS = false;
    [ObservableProperty]
    bool hayFacebook = false;
    [ObservableProperty]
    string? urlFacebook;
    [ObservableProperty]
    bool hayLinkedIn = false;
    [ObservableProperty]
    string? urlLinkedIn;
    [ObservableProperty]
    bool hayTwitter = false;
    [ObservableProperty]
    string? urlTwitter;
    [ObservableProperty]
    bool hayInstagram = false;
    [ObservableProperty]
    string? urlInstagram;
    [ObservableProperty]
    bool hayYoutube = false;
    [ObservableProperty]
    string? urlYoutube;

    [ObservableProperty]
    bool isBusyInicial = false;

    private bool valida = true;

    private byte[]? Adjunto;

    public async Task CargaDatos()
    {
        List<ClaseGenerica> respRRSS = new List<ClaseGenerica>();
        // This guard stops a second load from running while one is in progress. The flag is
        // cleared in finally on every exit path.
        if (IsBusyInicial)
        {
            return;
        }
        IsBusyInicial = true;
        try
        {
            //Motivos
            MotivosCollection.Clear();
            ObservableCollection<Motivo> lMotivos;
            lMotivos = await DataContactar.GetMotivos(App.miMainPage.SettingsService.BBDD.ToString());
            MotivosCollection = lMotivos;
            // A one-item list whose Mensaje starts with "KO" carries an error, not a reason. The
            // text after the first '-' is shown, so "KO-Sin conexión" shows "Sin conexión", and
            // loading stops before the social links.
            if (MotivosCollection.Count == 1)
            {
                if (!string.IsNullOrWhiteSpace(MotivosCollection[0].Mensaje))
                {
                    if (MotivosCollection[0].Mensaje.StartsWith("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", MotivosCollection[0].Mensaje.Split('-')[1], "Ok");
                        return;
                    }
                }
            }

            // The first reason is preselected, and its settings decide which fields start visible.
            if (MotivosCollection.Count > 0)
            {
                SelectedMotivo = MotivosCollection[0];
                CorreoTlfVisible = !SelectedMotivo.Anonimo;
                // The attachment field is offered only when Particularidades is "PERSONAL7"
                // (compared case-insensitively) and the selected reason allows attachments.
                if ((App.miMainPage.SettingsService.Particularidades as string).ToUpper() == "PERSONAL7")
                {
                    AdjuntoVisible = SelectedMotivo.AdjuntarArchivo;
                    // A custom label gets a trailing colon unless it already has one, so "CV"
                    // becomes "CV:" and "CV:" stays as is. An empty label falls back to the
                    // default text.
                    TextoAdjunto = (string.IsNullOrWhiteSpace(SelectedMotivo.TextoAuxiliar) ? "Documento adjunto:" : SelectedMotivo.TextoAuxiliar + (SelectedMotivo.TextoAuxiliar.EndsWith(':') ? "" : ":"));
                }
                else
                {
                    AdjuntoVisible = false;
                }
            }

            //RRSS
            respRRSS = await DataContactar.GetRRSS(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa);
            if (respRRSS.Count == 1)
            {
                if (!string.IsNullOrWhiteSpace(respRRSS[0].Mensaje))
                {
                    if (respRRSS[0].Mensaje.StartsWith("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", respRRSS[0].Mensaje.Split('-')[1], "Ok");
                        return;
                    }
                }
            }

            // Any non-error reply turns on the social section, even if none of the five known
            // networks is in it.
            if (respRRSS.Count > 0)
            {
                HayRRSS = true;

                // Names are matched case-insensitively through ToUpper. If a name appears twice,
                // Find returns the first match.
                if (respRRSS.Exists(rs => rs.Descripcion.ToUpper() == "FACEBOOK"))
                {
                    HayFacebook = true;
                    UrlFacebook = respRRSS.Find(rs => rs.Descripcion.ToUpper() == "FACEBOOK").Valor;
                }
                if (respRRSS.Exists(rs => rs.Descripcion.ToUpper() == "LINKEDIN"))
                {
                    HayLinkedIn = true;
                    UrlLinkedIn = respRRSS.Find(rs => rs.Descripcion.ToUpper() == "LINKEDIN").Valor;
                }
                if (respRRSS.Exists(rs => rs.Descripcion.ToUpper() == "TWITTER"))
                {
                    HayTwitter = true;
                    UrlTwitter = respRRSS.Find(rs => rs.Descripcion.ToUpper() == "TWITTER").Valor;
                }
                if (respRRSS.Exists(rs => rs.Descripcion.ToUpper() == "INSTAGRAM"))
                {
                    HayInstagram = true;
                    UrlInstagram = respRRSS.Find(rs => rs.Descripcion.ToUpper() == "INSTAGRAM").Valor;
                }
                if (respRRSS.Exists(rs => rs.Descripcion.ToUpper() == "YOUTUBE"))
                {
                    HayYoutube = true;
                    UrlYoutube = respRRSS.Find(rs => rs.Descripcion.ToUpper() == "YOUTUBE").Valor;
                }
            }

            return;
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusyInicial = false;
        }
    }

    /// <summary>
    /// Changing the reason discards everything entered, including any attachment, because the
    /// required fields depend on the reason.
    /// </summary>
    [RelayCommand]
    void SelectedMotivoChanged()
    {
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        // Turning validation off while the fields are cleared lets each Validate call reset its
        // error without flagging the now-empty fields as missing. The finally block turns it back
        // on even if a step throws.
        valida = false;
        try
        {
            Adjunto = null;
            NombreAdjunto = "";
            Error = "";
            HayError = false;

            Descripcion.Value = "";
            ValidateDescripcion();

            Email.Value = "";
            ValidateEmailContacto();

            Telefono.Value = "";
            ValidateTelefonoContacto();

            // This runs after the three validators, but that order is harmless only because valida
            // is false. With validation on, email and phone would be checked against the previous
            // reason's visibility.
            CorreoTlfVisible = !SelectedMotivo.Anonimo;
            if ((App.miMainPage.SettingsService.Particularidades as string).ToUpper() == "PERSONAL7")
            {
                AdjuntoVisible = SelectedMotivo.AdjuntarArchivo;
            }
            else
            {
                AdjuntoVisible = false;
            }

            return;
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            IsBusy = false;
            valida = true;
        }
    }

    [RelayCommand]
    void ValidateDescripcion()
    {
        try
        {
            Descripcion.IsValid = true;
            Descripcion.Error = "";
            Descripcion.HelpText = "";

            if (valida)
            {
                if (string.IsNullOrWhiteSpace(Descripcion.Value))
                {
                    Descripcion.IsValid = false;
                    Descripcion.Error = "La descripción es obligatoria.";
                    Descripcion.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    [RelayCommand]
    void ValidateEmailContacto()
    {
        try
        {
            Email.IsValid = true;
            Email.Error = "";
            Email.HelpText = "";

            if (valida)
            {
                // Email is required only when the selected reason is not anonymous.
                if (CorreoTlfVisible)
                {
                    if (string.IsNullOrWhiteSpace(Email.Value))
                    {
                        Email.IsValid = false;
                        Email.Error = "El email de contacto es obligatorio.";
                        Email.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    [RelayCommand]
    void ValidateTelefonoContacto()
    {
        try
        {
            Telefono.IsValid = true;
            Telefono.Error = "";
            Telefono.HelpText = "";

            if (valida)
            {
                // Phone follows the same rule as email: it is required only for non-anonymous
                // reasons.
                if (CorreoTlfVisible)
                {
                    if (string.IsNullOrWhiteSpace(Telefono.Value))
                    {
                        Telefono.IsValid = false;
                        Telefono.Error = "El teléfono de contacto es obligatorio.";
                        Telefono.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    /// <summary>
    /// This returns false if any validator throws, so a send never goes ahead on a failed check.
    /// </summary>
    bool Validar()
    {
        try
        {
            ValidateDescripcion();
            ValidateEmailContacto();
            ValidateTelefonoContacto();

            Error = "";
            HayError = false;

            // An attachment is required only while the attachment field is visible. A name without
            // bytes, or bytes without a name, both count as missing.
            if (AdjuntoVisible)
            {
                if (string.IsNullOrWhiteSpace(NombreAdjunto) || Adjunto == null)
                {
                    Error = "Introduzca documento adjunto.";
                    HayError = true;
                }
            }

            // The three validators must run first, because this check reads the IsValid flags they
            // set. A missing required attachment also fails through HayError.
            if (!Descripcion.IsValid || !Email.IsValid || !Telefono.IsValid || HayError) return false;

            return !HayError;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    [RelayCommand]
    public async Task Contactar()
    {
        // The shared IsBusy flag blocks sending while a file is being picked or cleared, and the
        // reverse.
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        try
        {
            if (!Validar())
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                return;
            }

            Contacto.Motivo = SelectedMotivo;
            Contacto.Descripcion = Descripcion.Value;
            Contacto.Email = Email.Value;
            Contacto.Telefono = Telefono.Value;

            // The file is sent only while the attachment field is visible. Otherwise Contacto
            // keeps whatever Adjunto it held before.
            if (AdjuntoVisible)
            {
                Contacto.Adjunto = Adjunto;
                Contacto.NombreAdjunto = NombreAdjunto;
            }

            Contacto.Empresa = App.miMainPage.SettingsService.Empresa;
            Contacto.Candidato = App.miMainPage.SettingsService.CodigoCandidato;
            Contacto.Usuario = App.miMainPage.SettingsService.Usuario;

            string sResult;
            sResult = await DataContactar.PostContactar(App.miMainPage.SettingsService.BBDD.ToString(), Contacto);
            // On success the fields are emptied so the form cannot be resent with the same text.
            // The selected reason and any attachment are kept.
            if (sResult == "OK")
            {
                SolicitudEnviada = true;

                Descripcion.Value = null;
                Email.Value = null;
                Telefono.Value = null;
                IsBusy = false;
            }
            else
            {
                await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split('-')[1], "Ok");
                // A reply that is not "OK" and does not start with "KO" still marks the request as
                // sent, after its message is shown. Every reply other than "OK" is expected to
                // contain a '-'.
                if (!sResult.StartsWith("KO") && !sResult.StartsWith("KOK"))
                {
                    SolicitudEnviada = true;
                }
            }

            return;
        }
        catch (Exception ex)
        {
            await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido enviar la solicitud. " + ex.Message, "Ok");
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// This is async void, so callers cannot await it or observe its failures. Errors are surfaced
    /// only through Error.
    /// </summary>
    [RelayCommand]
    async void Examinar()
    {
        bool bPermisoConcedido;

        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        Error = "";
        HayError = false;
        try
        {
            Adjunto = null;
            NombreAdjunto = "";
            bPermisoConcedido = false;

            // On Android 13 and later the storage permission request is skipped and the PDF picker
            // is opened directly.
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                bPermisoConcedido = true;
            }
            else
            {
                // On older versions the permission is asked for only when it has not already been
                // granted.
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }
                if (status == PermissionStatus.Granted) bPermisoConcedido = true;
            }

            if (bPermisoConcedido)
            {
                var opcionesSeleccion = new PickOptions
                {
#if ANDROID
                    FileTypes = FilePickerFileType.Pdf
#else
                    FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { { DeviceInfo.Platform, new[] { ".pdf" } } })
#endif
                };
                var pdf = await FilePicker.Default.PickAsync(opcionesSeleccion);

                // A null result means the picker was cancelled. The previous attachment has
                // already been cleared at this point.
                if (pdf != null)
                {
                    long length;

#if ANDROID
                    Stream stream = await pdf.OpenReadAsync();
#else
                    using var stream = File.OpenRead(pdf.FullPath);
#endif
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        length = ms.Length;
                        Adjunto = ms.ToArray();
                    }
                    // The size is checked only after the whole file is in memory. Adjunto is
                    // cleared again when it is too large, so Validar will then reject the send.
                    if (length > App.miMainPage.SettingsService.TamanyoMaximoSubida)
                    {
                        // Sizes are shown in MiB with two decimals in Spanish format, so a
                        // 5,242,880-byte limit reads as "5,00 MB" and a 6,291,456-byte file as
                        // "6,00MB".
                        Error = "El archivo seleccionado tiene " + (length / Math.Pow(1024, 2)).ToString("F", System.Globalization.CultureInfo.CreateSpecificCulture("es-ES")) + "MB. (El máximo son " + (App.miMainPage.SettingsService.TamanyoMaximoSubida / Math.Pow(1024, 2)).ToString("F", System.Globalization.CultureInfo.CreateSpecificCulture("es-ES")) + " MB)";
                        Adjunto = null;
                        return;
                    }
                    NombreAdjunto = pdf.FileName;
                }
            }
            else
            {
                Error = "Es necesario que permitas a la aplicación buscar archivos en el dispositivo (Permiso de Almacenamiento).";
            }
            return;
        }
        catch (Exception ex)
        {
            Error = ex.Message;
            return;
        }
        finally
        {
            IsBusy = false;

            // HayError is derived from Error here, so the early return on an oversized file and a
            // caught exception both show the message.
            if (Error != "") HayError = true;
        }
    }

    [RelayCommand]
    void Borrar()
    {
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        try
        {
            NombreAdjunto = "";
            Adjunto = null;

            Error = "";
            HayError = false;

            return;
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
}
