/*
 * Collects a certificate password twice, checks both entries, then asks the data service to create
 * the certificate for the database, company, worker and user held in the app settings. Query
 * attributes decide whether cancelling is offered and set the header before the page is used.
 * Guardar runs both validators itself, so it does not rely on the per-field commands having run.
 * On success it shows an alert and pops the page; a failure stays on the page with its text in
 * Mensaje.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.Otros;

/// <summary>
/// Creates the worker's digital certificate (PFX) with a password of their choice. Opened from the
/// signing pages ("No recuerdo la contraseña...") or forced with OBLIGATORIO = "S" (mandatory step,
/// no cancel) or "SEMI" (signing needs it first) when advanced signing has no certificate yet.
/// </summary>
public partial class NuevoCertificadoViewModel : ViewModelBase, IQueryAttributable
{
    private IDataMisDatos _dataMisDatos;

    [ObservableProperty]
    public ValidatableObject<string> contra = new ValidatableObject<string>();

    [ObservableProperty]
    public ValidatableObject<string> contraRepe = new ValidatableObject<string>();

    [ObservableProperty]
    public string mensaje = "";

    [ObservableProperty]
    public string textoCabecera = "Crea tu nuevo certificado digital con la contraseña que elijas";

    [ObservableProperty]
    public bool hayCancelar = true;

    [ObservableProperty]
    public bool solicitudEnviada;

    public NuevoCertificadoViewModel(IDataMisDatos dataMisDatos)
    {
        _dataMisDatos = dataMisDatos;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // A missing key or a non-string value gives "", which keeps Cancel available and the
            // default header.
            string sObligatorio = query.GetValueOrDefault("OBLIGATORIO") as string ?? "";

            // A mandatory certificate cannot be skipped; a forced one ("SEMI") can be left for later.
            HayCancelar = sObligatorio != "S";
            // Any non-empty value changes the header, including "S".
            if (sObligatorio != "")
                TextoCabecera = "Para firmar necesitas un certificado digital. ¡Créalo ahora!";
        }
        catch (Exception)
        {
        }
    }

    [RelayCommand]
    private void ValidateContra()
    {
        // The field is reset first, so an error it showed earlier clears once the value is fixed.
        Contra.IsValid = true;
        Contra.Error = "";

        if (string.IsNullOrWhiteSpace(Contra.Value))
        {
            Contra.IsValid = false;
            Contra.Error = "Introduce la contraseña del certificado.";
        }
    }

    [RelayCommand]
    private void ValidateContraRepe()
    {
        ContraRepe.IsValid = true;
        ContraRepe.Error = "";

        if (string.IsNullOrWhiteSpace(ContraRepe.Value))
        {
            ContraRepe.IsValid = false;
            ContraRepe.Error = "Repite la contraseña";
        }
        else if (ContraRepe.Value != Contra.Value)
        {
            ContraRepe.IsValid = false;
            ContraRepe.Error = "La contraseña y su repetición no coinciden";
        }
    }

    [RelayCommand]
    private async Task Guardar()
    {
        // Ignores repeated taps while a request is running.
        if (IsBusy)
            return;

        try
        {
            IsBusy = true;
            Mensaje = "";

            // Both validators run before checking, so each field shows its own message.
            ValidateContra();
            ValidateContraRepe();
            if (!Contra.IsValid || !ContraRepe.IsValid)
            {
                Mensaje = "No se ha podido crear el certificado. ¡Revisa los datos introducidos!";
                return;
            }

            string sResult = await _dataMisDatos.NuevoCertificado(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                App.miMainPage.SettingsService.Trabajador, App.miMainPage.SettingsService.Usuario, Contra.Value);

            if (sResult != "OK")
            {
                // Only the text after the first hyphen is shown: "KO-Texto" becomes "Texto". A
                // result without a hyphen is shown whole.
                Mensaje = sResult.Contains('-') ? sResult.Substring(sResult.IndexOf('-') + 1) : sResult;
                return;
            }

            SolicitudEnviada = true;
            // Clears the busy state before the alert, so the alert is not shown while the page
            // still reads as busy.
            IsBusy = false;
            await App.miMainPage.DisplayAlert("¡Certificado creado!", "¡Tu certificado digital se ha creado correctamente! Ya puedes firmar con su contraseña.", "Continuar");
            await App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {
            Mensaje = ex.Message;
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task Cancelar()
    {
        try
        {
            // A failure to go back is ignored, and the page stays open.
            await App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception)
        {
        }
    }
}
