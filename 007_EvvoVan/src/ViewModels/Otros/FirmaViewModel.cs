/*
 * Runs one signing or confirmation step chosen by the navigation query and shows its outcome.
 * Shell hands in the document type, PIN, optional password and a type-specific payload.
 * ApplyQueryAttributes stores them and starts Firmar without awaiting it. Firmar calls the
 * matching backend, turns the reply string into two bound texts, an error flag and colours, and
 * trims the navigation stack. It then calls the view's UpdateLottie callback, and its finally
 * block picks the animation. Volver later unwinds the stack according to type and outcome. Firmar
 * and Volver share IsBusy, so neither starts while the other is running.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Views.Inicio;
using EvvoVan.Views.Ofertas;
using EvvoVan.Views.Otros;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;
using DevExpress.Maui.Core.Internal;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Maui.Core;
using EvvoVan.ViewModels.Inicio;


namespace EvvoVan.ViewModels.Otros;
public partial class FirmaViewModel : ViewModelBase, IQueryAttributable
{
    /// <summary>
    /// Backend for the identity, IBAN and IRPF confirmations (N4AF, N4IF, N4CM) handled by Firmar.
    /// </summary>
    IDataRedirect DataRedirect;
    /// <summary>
    /// Backend for the FIRMADOCS path, used for both the single-document and the batch signature.
    /// </summary>
    IDataFirma DataFirma;
    /// <summary>
    /// Used only by the N4CM path to insert, delete and add approvers to the request. Resolved in
    /// the constructor rather than injected.
    /// </summary>
    IDataSolicitudesVacaciones DataSolicitud;

    /// <summary>
    /// Headline shown on the page; each branch of Firmar overwrites it with the result.
    /// </summary>
    [ObservableProperty]
    public string texto1;

    /// <summary>
    /// Detail line under the headline, usually the backend reply with its status prefix stripped.
    /// </summary>
    [ObservableProperty]
    public string texto2;

    /// <summary>
    /// Outcome flag read after the switch to choose colours and the animation, and read again by
    /// Volver to choose how to leave.
    /// </summary>
    [ObservableProperty]
    public bool hayError;

    /// <summary>
    /// Lottie file name bound by the page. It starts as the upload animation and is swapped in
    /// Firmar's finally block.
    /// </summary>
    [ObservableProperty]
    public string sourceLottie;

    /// <summary>
    /// Hex colour strings for the two texts, chosen from fixed values, the theme's Primary colour
    /// or the signing assistant's settings.
    /// </summary>
    [ObservableProperty]
    public string colorTexto1;

    [ObservableProperty]
    public string colorTexto2;

    /// <summary>
    /// Request payload for N4CM. Its NumSolicitud is filled from the insert reply before the IRPF
    /// confirmation is sent.
    /// </summary>
    [ObservableProperty]
    public SolicitudVacaciones solicitud;

    /// <summary>
    /// Copied from the query. Firmar's switch and the colour selection compare it upper-cased, but
    /// Volver and ApplyQueryAttributes compare it as given.
    /// </summary>
    string TipoDocumento;
    string PIN;
    string Contraseña;
    /// <summary>
    /// Non-null only for a single FIRMADOCS signature. It is set to null when a batch list arrives,
    /// and that is how Firmar tells the two modes apart.
    /// </summary>
    FirmaDocumento SelectedFirmaDocumento;
    List<FirmaDocumentoRel> FirmaDocsRelDataCollection;
    /// <summary>
    /// Batch of sends signed one by one when the query carries a FIRMADOCS list.
    /// </summary>
    List<FirmaDocumento> EnviosFirmaDocsDataCollection;
    /// <summary>
    /// First merged resource dictionary of the application, used to read the Primary theme colour
    /// for success text.
    /// </summary>
    ResourceDictionary resourceColors;

    /// <summary>
    /// Callback set by the view. Firmar invokes it after texts and colours are final, but before
    /// the finally block changes SourceLottie.
    /// </summary>
    public Action UpdateLottie;

    /// <summary>
    /// Sets the initial "processing" state shown while the query is pending. Any exception here is
    /// caught and ignored, so assignments after the failing one are skipped.
    /// </summary>
    public FirmaViewModel(IDataRedirect dataRedirect, IDataFirma dataFirma)
    {
        try
        {
            DataRedirect = dataRedirect;
            DataFirma = dataFirma;
            // Uses the registered implementation when DependencyService has one, and otherwise a
            // new concrete instance.
            DataSolicitud = DependencyService.Get<IDataSolicitudesVacaciones>() ?? new DataSolicitudesVacaciones();
            Texto1 = "Procesando solicitud...";
            Texto2 = "";
            HayError = false;
            SourceLottie = "uploading.json";

            // ElementAt(0) expects at least one merged dictionary, and the next lines expect it to
            // contain a Color under "Primary".
            resourceColors = Application.Current.Resources.MergedDictionaries.ElementAt(0);
            // These assign the backing fields directly, so no property-changed notification is
            // raised. This happens before any binding reads them.
            colorTexto1 = "#006400";
            colorTexto2 = ((Color)resourceColors["Primary"]).ToHex();
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Async void started by ApplyQueryAttributes: exceptions are caught inside and reported
    /// through Texto1, Texto2 and HayError rather than reaching the caller. The IsBusy guard drops
    /// a second call made while one is running.
    /// </summary>
    private async void Firmar()
    {
        FuncionesGlobales fg = new FuncionesGlobales();
        string sResult;
        string sFechaFinReal = "";
        string sDispositivo;
        string sError = "";
        int iContador = 1;
        int id;
        int ce;

        if (IsBusy) return;

        try
        {
            IsBusy = true;

            // The query comes before Shell pushes this page; signing waits for the page, as the
            // stack changes below count on it being on top.
            for (int i = 0; i < 100 && !(App.miMainPage.Navigation.NavigationStack.LastOrDefault() is FirmaPage); i++)
                await Task.Delay(50);

            // Builds a label such as "XYZ M1 (v14)" from manufacturer "Xyz", model "M1" and OS
            // version "14". It is sent with every signature request.
            sDispositivo = Microsoft.Maui.Devices.DeviceInfo.Manufacturer.ToUpper() + " " + Microsoft.Maui.Devices.DeviceInfo.Model + " (v" + Microsoft.Maui.Devices.DeviceInfo.VersionString + ")";

            // A type matching none of the cases goes to default. It makes no call, keeps the
            // initial texts with HayError false, and so ends with success colours and the sent
            // animation.
            switch (TipoDocumento.ToUpper())
            {
                case "N4AF":
                    // The backend replies with the exact string "OK" on success. Anything else is
                    // treated as an error whose text carries a status prefix.
                    sResult = await DataRedirect.AceptarAutorizacionFD(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador, App.miMainPage.SettingsService.Usuario, await fg.GetIP(), PIN, sDispositivo, Contraseña);
                    if (sResult != "OK")
                    {
                        Texto1 = "Ha ocurrido un problema durante el proceso de firma.";
                        // A reply without a dash gives no second part here; the prefix-stripped
                        // values below replace this one.
                        Texto2 = sResult.Split('-').ToArray().ElementAtOrDefault(1);
                        // Worked example: "KOK-PIN incorrecto" becomes "PIN incorrecto", and
                        // "KO-Sin datos" becomes "Sin datos". Replace removes every occurrence of
                        // the prefix, not only the leading one.
                        if (sResult.StartsWith("KOK"))
                        {
                            Texto2 = sResult.Replace("KOK-", "");
                        }
                        else
                        {
                            Texto2 = sResult.Replace("KO-", "");
                        }
                        HayError = true;
                    }
                    else
                    {
                        Texto1 = "¡Documentos firmados correctamente!";
                        Texto2 = "Pulsa continuar, para seguir navegando por la aplicación...";
                        HayError = false;
                        // Only N4AF success records that a signature exists and makes the
                        // signature option visible on the main view model.
                        App.miMainPage.SettingsService.HayFirma = true;
                        App.miMainPage.ViewModel.EsVisibleFirma = true;
                    }
                    break;
                case "N4IF":
                    // Same reply handling as N4AF, with one extra empty argument passed. Success
                    // here does not touch HayFirma.
                    sResult = await DataRedirect.AceptarComprobacionIBAN(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador, App.miMainPage.SettingsService.Usuario, await fg.GetIP(), PIN, sDispositivo, Contraseña, "");
                    if (sResult != "OK")
                    {
                        Texto1 = "Ha ocurrido un imprevisto durante el proceso de firma.";
                        Texto2 = sResult.Split('-').ToArray().ElementAtOrDefault(1);
                        if (sResult.StartsWith("KOK"))
                        {
                            Texto2 = sResult.Replace("KOK-", "");
                        }
                        else
                        {
                            Texto2 = sResult.Replace("KO-", "");
                        }
                        HayError = true;
                    }
                    else
                    {
                        Texto1 = "¡Documentos firmados correctamente!";
                        Texto2 = "Pulsa continuar, para seguir navegando por la aplicación...";
                        HayError = false;
                    }
                    break;
                case "N4CM":
                    // Step one of two: the request is created first, and its reply must contain a
                    // dash followed by the new request number.
                    sResult = await DataSolicitud.InsertSolicitud(Solicitud);
                    if (sResult.StartsWith("KO"))
                    {
                        // A rejected insert is reported only through the alert. No signature call
                        // is made and no request number is set.
                        await App.miMainPage.DisplayAlert("¡Atención!", sResult.Replace("KO-", ""), "Aceptar");
                    }
                    else
                    {
                        // Takes the text after the first dash as the number, so "OK-125" gives
                        // 125. A reply with no dash, or a non-numeric part, throws and ends in the
                        // catch block.
                        Solicitud.NumSolicitud = Convert.ToInt32(sResult.Split('-').ToArray()[1]);
                        sDispositivo = Microsoft.Maui.Devices.DeviceInfo.Manufacturer.ToUpper() + " " + Microsoft.Maui.Devices.DeviceInfo.Model + " (v" + Microsoft.Maui.Devices.DeviceInfo.VersionString + ")";
                        // Step two sends the request number, the requested IRPF value and the
                        // fiscal year with the PIN and password.
                        sResult = await DataRedirect.AceptarSolicitudCambioIRPF(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador, Solicitud.NumSolicitud.ToString(), Solicitud.IrpfSolicitado.ToString(), Solicitud.Ejercicio.ToString(), App.miMainPage.SettingsService.Usuario, await fg.GetIP(), PIN, sDispositivo, Contraseña);
                        if (sResult != "OK")
                        {
                            // Removes the request just inserted so that no request stays stored
                            // without a matching signature.
                            await DataSolicitud.DeleteSolicitud(Solicitud);

                            Texto1 = "Ha ocurrido un imprevisto durante el proceso de firma.";
                            Texto2 = sResult.Split('-').ToArray().ElementAtOrDefault(1);
                            if (sResult.StartsWith("KOK"))
                            {
                                Texto2 = sResult.Replace("KOK-", "");
                            }
                            else
                            {
                                Texto2 = sResult.Replace("KO-", "");
                            }
                            HayError = true;
                        }
                        else
                        {
                            // Approvers are added only after the signature succeeded, so a failed
                            // signature leaves none behind.
                            await DataSolicitud.InsertAutorizadores(Solicitud);

                            Texto1 = "¡Documentos firmados correctamente!";
                            Texto2 = "Pulsa continuar, para seguir navegando por la aplicación...";
                            HayError = false;
                        }
                    }
                    break;
                case "PRESENCIAS":
                    // Presence validation makes no backend call here. It only shows the success
                    // message.
                    Texto1 = "¡Presencias validadas correctamente!";
                    Texto2 = "Pulsa continuar, para seguir navegando por la aplicación...";
                    HayError = false;
                    break;

                /********************************************************************/
                /***********************  FIRMADOCSRELACIONADOS  ************************/
                /********************************************************************/
                case "FIRMADOCS":
                    //Si viene informado el FirmaDocumento significa que solo va a firmar un elemento y por tanto, no viene informada FirmaDocsRelDataCollection
                    if (SelectedFirmaDocumento != null)
                    {
                        // Company and centre sent for signing default to the document's own
                        // values. Action "1000" replaces them with the parsed RdEmpresa and
                        // RdCentro, which throws on non-numeric text.
                        id = SelectedFirmaDocumento.Empresa;
                        ce = SelectedFirmaDocumento.Centro;
                        if (SelectedFirmaDocumento.Accion == "1000")
                        {
                            id = Int32.Parse(SelectedFirmaDocumento.RdEmpresa);
                            ce = Int32.Parse(SelectedFirmaDocumento.RdCentro);
                        }
                        // An unset end date equals default(DateTime) and is sent as an empty
                        // string. Any other date goes as dd/MM/yyyy.
                        if (SelectedFirmaDocumento.FechaFinReal != default(DateTime))
                        {
                            sFechaFinReal = SelectedFirmaDocumento.FechaFinReal.ToString("dd/MM/yyyy");
                        }

                        // The related-document list received with the single selection is sent
                        // with this call. Contador is parsed to int and throws if it is not
                        // numeric.
                        sResult = await DataFirma.PostFirmaDocumento(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                                                                        SelectedFirmaDocumento.Centro,
                                                                        id, ce,
                                                                        SelectedFirmaDocumento.Contrato,
                                                                        SelectedFirmaDocumento.Accion,
                                                                        Int32.Parse(SelectedFirmaDocumento.Contador),
                                                                        SelectedFirmaDocumento.Entidad,
                                                                        SelectedFirmaDocumento.TipoEntidad,
                                                                        App.miMainPage.SettingsService.Usuario,
                                                                        SelectedFirmaDocumento.TipoDocumento,
                                                                        SelectedFirmaDocumento.FechaInicio.ToString("dd/MM/yyyy"),
                                                                        sFechaFinReal,
                                                                        Contraseña,
                                                                        PIN,
                                                                        SelectedFirmaDocumento.Puesto, await fg.GetIP(),
                                                                        App.miMainPage.SettingsService.CodigoCandidato, SelectedFirmaDocumento.Trabajador,
                                                                        FirmaDocsRelDataCollection);

                        //Quitar las páginas de Filtros y lista
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
                        // Index Count-2 is recomputed after the first removal, so the same
                        // expression removes two different pages. With [Home, Filtros, Lista,
                        // Firma], index 2 (Lista) goes first, leaving [Home, Filtros, Firma].
                        // Index 1 (Filtros) goes next, leaving [Home, Firma]. This depends on
                        // FirmaPage being on top.
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);

                        // Unlike the other types, any occurrence of "KO" anywhere in the reply
                        // counts as failure here.
                        if (sResult.Contains("KO"))
                        {
                            HayError = true;
                            // When the signing assistant is active, its configured title and text
                            // replace the fixed messages. The backend detail is appended on a new
                            // line.
                            if (App.miMainPage.SettingsService.AsistenteFirma.Activo)
                            {
                                Texto1 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTituloErrorFirma;
                                Texto2 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTextoErrorFirma + "\n" + sResult.Replace("KO-", "");
                            }
                            else
                            {
                                Texto1 = "¡Atención!\nHa ocurrido un imprevisto durante el proceso de firma.";
                                Texto2 = sResult.Replace("KO-", "");
                            }
                        }
                        else
                        {
                            HayError = false;
                            if (App.miMainPage.SettingsService.AsistenteFirma.Activo)
                            {
                                Texto1 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTituloDespuesFirma;

                                Texto2 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTextoDespuesFirma;
                                // Compared in lower case, so any capitalisation of "enviado email"
                                // in the reply adds the line with the user's address.
                                if (sResult.ToLower().Contains("enviado email"))
                                {
                                    Texto2 = Texto2 + "\n" + "Enviados los documentos firmados al email: " + App.miMainPage.SettingsService.Email;
                                }
                            }
                            else
                            {
                                Texto1 = "¡Documentos firmados correctamente!";
                                Texto2 = "Enviado email con los datos adjuntos. Pulsa continuar, para seguir navegando por la aplicación...";
                            }
                        }

                        // Unless the reply asks to keep signing (checked upper-cased), the
                        // assistant is switched off and the mandatory flag is cleared. With both
                        // cleared, the user is no longer held in the signing sequence.
                        if (!sResult.ToUpper().Contains("OBLIGATORIOSEGUIRFIRMANDO"))
                        {
                            var oasist = App.miMainPage.SettingsService.AsistenteFirma;
                            oasist.Activo = false;
                            // The modified assistant object is assigned back to the settings
                            // property so its setter runs with Activo set to false.
                            App.miMainPage.SettingsService.AsistenteFirma = oasist;
                            App.miMainPage.SettingsService.Obligatorio = false;
                        }
                    }
                    else
                    {
                        bool bError = false;
                        // Marked mandatory while the batch runs and cleared once the loop ends,
                        // including when some sends failed.
                        App.miMainPage.SettingsService.Obligatorio = true;
                        foreach (FirmaDocumento oEnvio in EnviosFirmaDocsDataCollection)
                        {
                            Texto1 = "Procesando solicitud...";
                            // Progress shown per send; the third of five reads "Firmando envío:
                            // 3/5".
                            Texto2 = "Firmando envío: " + iContador.ToString() + "/" + EnviosFirmaDocsDataCollection.Count.ToString();
                            //Realizo firma uno a uno;
                            id = oEnvio.Empresa;
                            ce = oEnvio.Centro;
                            if (oEnvio.Accion == "1000")
                            {
                                id = Int32.Parse(oEnvio.RdEmpresa);
                                ce = Int32.Parse(oEnvio.RdCentro);
                            }
                            // Reset on each pass so an end date from the previous send is not
                            // carried into one without it.
                            sFechaFinReal = "";
                            if (oEnvio.FechaFinReal != default(DateTime))
                            {
                                sFechaFinReal = oEnvio.FechaFinReal.ToString("dd/MM/yyyy");
                            }

                            sResult = await DataFirma.PostFirmaDocumento(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                                                                            oEnvio.Centro,
                                                                            id, ce,
                                                                            oEnvio.Contrato,
                                                                            oEnvio.Accion,
                                                                            Int32.Parse(oEnvio.Contador),
                                                                            oEnvio.Entidad,
                                                                            oEnvio.TipoEntidad,
                                                                            App.miMainPage.SettingsService.Usuario,
                                                                            oEnvio.TipoDocumento,
                                                                            oEnvio.FechaInicio.ToString("dd/MM/yyyy"),
                                                                            sFechaFinReal,
                                                                            Contraseña,
                                                                            PIN,
                                                                            oEnvio.Puesto, await fg.GetIP(),
                                                                            App.miMainPage.SettingsService.CodigoCandidato, oEnvio.Trabajador,
                                                                            FirmaDocsRelDataCollection);

                            // A failure does not stop the loop. Later sends are still signed, and
                            // only the last error text is kept in sError.
                            if (sResult.Contains("KO"))
                            {
                                bError = true;
                                sError = sResult.Replace("KO-", "");
                            }
                            iContador++;
                        }

                        //Quitar la lista de Firma
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);

                        // An empty batch never enters the loop, so it ends here as a full success.
                        if (bError == true)
                        {
                            HayError = true;
                            Texto1 = " ¡Atención! Ha ocurrido un imprevisto durante el proceso de firma.";
                            Texto2 = sError;
                        }
                        else
                        {
                            HayError = false;
                            Texto1 = "¡Todos los Documentos firmados correctamente!";
                            Texto2 = "Enviado email con los datos adjuntos. Pulsa continuar, para seguir navegando por la aplicación...";
                        }
                        App.miMainPage.SettingsService.Obligatorio = false;
                    }
                    break;
                /********************************************************************/
                /********************************************************************/
                default:

                    break;
            }

            if (HayError == true)
            {
                // The assistant's colours apply only to FIRMADOCS while the assistant is still
                // active. Otherwise fixed red tones mark the error.
                if (TipoDocumento.ToUpper() == "FIRMADOCS" && App.miMainPage.SettingsService.AsistenteFirma.Activo)
                {
                    ColorTexto1 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTituloErrorFirmaColor;
                    ColorTexto2 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTextoErrorFirmaColor;
                }
                else
                {
                    ColorTexto1 = "#ff0000";
                    ColorTexto2 = "#cd5c5c";
                }
            }
            else
            {
                if (TipoDocumento.ToUpper() == "FIRMADOCS" && App.miMainPage.SettingsService.AsistenteFirma.Activo)
                {
                    ColorTexto1 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTituloDespuesFirmaColor;
                    ColorTexto2 = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTextoDespuesFirmaColor;
                }
                else
                {
                    // Default success colours: the same dark green and theme Primary set in the
                    // constructor.
                    ColorTexto1 = "#006400";
                    ColorTexto2 = ((Color)resourceColors["Primary"]).ToHex();
                }
            }

            // Called inside the try block, so an exception thrown by the callback is reported as a
            // signing error.
            UpdateLottie();
        }
        catch (Exception ex)
        {
            Texto1 = "Ha ocurrido un imprevisto durante el proceso de firma.";
            Texto2 = ex.Message;
            HayError = true;
        }
        finally
        {
            // The animation source is chosen in finally so an exception still ends on the error
            // animation.
            IsBusy = false;
            // The finally block runs after the catch has set HayError, so a thrown exception also
            // ends on error.json.
            if (HayError == true)
            {
                SourceLottie = "error.json";
            }
            else
            {
                SourceLottie = "sent.json";
            }
        }
    }

    /// <summary>
    /// Exposed as a generated command bound to the page's continue action. It is ignored while
    /// Firmar or a previous tap is still busy.
    /// </summary>
    [RelayCommand]
    public async void Volver()
    {
        if (IsBusy) return;

        try
        {
            IsBusy = true;
            if (TipoDocumento == "FIRMADOCS")
            {
                // Obligatorio is cleared only for the duration of the pop and then restored to its
                // previous value. This leaves the flag as Firmar set it.
                bool bTempObligatorio = App.miMainPage.SettingsService.Obligatorio;
                if (bTempObligatorio)
                {
                    App.miMainPage.SettingsService.Obligatorio = false;
                }
                await App.miMainPage.NavigationService.PopAsync();
                App.miMainPage.SettingsService.Obligatorio = bTempObligatorio;
            }
            else
            {
                if (HayError == false)
                {
                    // DejarSalirRedirectPage is set to true before every removal and before the
                    // pop below.
                    App.miMainPage.SettingsService.DejarSalirRedirectPage = true;
                    App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);

                    if (TipoDocumento != "PRESENCIAS")
                    {
                        App.miMainPage.SettingsService.DejarSalirRedirectPage = true;
                        // For types other than PRESENCIAS, two pages below this one are removed
                        // and then this page is popped. [Home, A, B, Firma] becomes [Home, A,
                        // Firma], then [Home, Firma], then [Home].
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
                    }
                    else
                    {
                        // For PRESENCIAS, index Count-1 is the top entry after the first removal.
                        // [Home, A, B, Firma] becomes [Home, A, Firma], then [Home, A], and the
                        // pop below then leaves [Home].
                        App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 1]);
                    }
                    App.miMainPage.SettingsService.DejarSalirRedirectPage = true;
                    await App.miMainPage.NavigationService.PopAsync();
                }
                else
                {
                    if (TipoDocumento != "PRESENCIAS")
                    {
                        // A failed signature of any type other than PRESENCIAS ends the session
                        // through the main page instead of navigating back.
                        App.miMainPage.CerrarSesion(true);
                    }
                    else
                    {
                        await App.miMainPage.NavigationService.PopAsync();
                    }
                }
            }
        }
        catch (Exception ex)
        {

        }
        finally { IsBusy = false; }
    }

    #region Eventos
    /// <summary>
    /// Called by Shell with the navigation parameters. Nothing is stored or started unless both
    /// TIPODOCUMENTO and PIN are non-blank, and a non-string value for either makes the cast throw
    /// into the empty catch.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("TIPODOCUMENTO")) && !string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("PIN")))
            {
                TipoDocumento = (string)query.GetValueOrDefault("TIPODOCUMENTO");
                PIN = (string)query.GetValueOrDefault("PIN");
                // The password is optional and defaults to an empty string, which is then sent as
                // is.
                Contraseña = "";
                if (!string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("CONTRASEÑA")))
                {
                    Contraseña = (string)query.GetValueOrDefault("CONTRASEÑA");
                }
                // These comparisons are case-sensitive, while Firmar's switch upper-cases the
                // type. The payloads are read only when the type is spelled in capitals.
                if (TipoDocumento == "FIRMADOCS")
                {
                    // A null FIRMADOCS entry means single mode: the selected document and its
                    // related-document list are taken. Otherwise the batch list is taken and the
                    // selection is cleared.
                    if (query.GetValueOrDefault("FIRMADOCS") == null)
                    {
                        SelectedFirmaDocumento = (FirmaDocumento)query.GetValueOrDefault("SELECCIONADO");
                        FirmaDocsRelDataCollection = (List<FirmaDocumentoRel>)query.GetValueOrDefault("FIRMADOCSREL");
                    }
                    else
                    {
                        SelectedFirmaDocumento = null;
                        EnviosFirmaDocsDataCollection = (List<FirmaDocumento>)query.GetValueOrDefault("FIRMADOCS");
                    }
                }
                if (TipoDocumento == "N4CM")
                {
                    Solicitud = (SolicitudVacaciones)query.GetValueOrDefault("SOLICITUD");
                }

                // Not awaited: the call returns at Firmar's first await, and the rest completes
                // after this method has returned.
                Firmar();
            }
        }
        catch (Exception ex)
        {

        }
    }
    #endregion
}
