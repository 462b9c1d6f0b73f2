/*
 * Backs a screen that asks the signed-in user to accept something before going on, chosen by the
 * navigation query value ID: the privacy policy (RGPD), the digital signature authorization
 * (FIRMADIGITAL) or an IBAN confirmation (COMPRUEBAIBAN). ApplyQueryAttributes stores ID, loads
 * the matching text from the web parameter service and sets the labels. For the signature and IBAN
 * cases it also starts a check that may send the user to certificate creation. Guardar records the
 * RGPD acceptance or requests a PIN for the signature authorization, GuardarIBAN requests a PIN
 * for the IBAN case, and Cancelar offers to close the session. The server calls take database,
 * company, candidate and worker values from App.miMainPage.SettingsService.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Storage;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.ViewModels.Otros
{
    public partial class RedirectViewModel: ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Data services set by the constructor and not reassigned anywhere in this class.
        /// </summary>
        private IDataParamWeb DataParamWeb;
        private IDataRedirect DataRedirect;
        private IDataMisDatos DataMisDatos;
        [ObservableProperty]
        public string textoAuxiliar;
        [ObservableProperty]
        public string textoCheck;
        [ObservableProperty]
        public bool checkMarcado;
        /// <summary>
        /// True only for COMPRUEBAIBAN, and reset to false at the start of every
        /// ApplyQueryAttributes call.
        /// </summary>
        [ObservableProperty]
        public bool esCompruebaIBAN;
        [ObservableProperty]
        public bool firmaHabilitada = true;
        [ObservableProperty]
        public string textoGuardar;
        [ObservableProperty]
        public string titulo;
        [ObservableProperty]
        public string subTitulo;
        /// <summary>
        /// ID kept from the last navigation query; Cancelar and Guardar choose their message and
        /// action by it, so an unknown value gets no specific handling.
        /// </summary>
        private string ID;
        public RedirectViewModel(IDataParamWeb dataParamWeb,
                                 IDataRedirect dataRedirect,
                                 IDataMisDatos dataMisDatos)
        {
            try
            {
                DataParamWeb = dataParamWeb;
                DataRedirect = dataRedirect;
                DataMisDatos = dataMisDatos;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Acts only on a non-blank ID; a blank or missing ID leaves every property except
        /// EsCompruebaIBAN unchanged.
        /// </summary>
        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                EsCompruebaIBAN = false;
                if (!String.IsNullOrWhiteSpace((string?)query.GetValueOrDefault("ID")))
                {
                    Titulo = "Antes de continuar...";
                    ID = (string?)query.GetValueOrDefault("ID");
                    // The switch compares the raw query object with string constants, so only an
                    // exact string value of one of the three IDs selects a case.
                    switch (query.GetValueOrDefault("ID"))
                    {
                        case "RGPD":
                            SubTitulo = "Aceptación de RGPD";
                            TextoGuardar = "Guardar";
                            TextoCheck = "He leído, he entendido y estoy conforme con la Política de Privacidad y Aviso Legal.";
                            // The privacy text is requested with -1 for candidate and worker,
                            // while the other two requests pass the current candidate and worker.
                            string? texto = await DataParamWeb.GetParamWeb(App.miMainPage.SettingsService.BBDD.ToString(), "LOPD", App.miMainPage.SettingsService.Empresa, -1, -1);
                            TextoAuxiliar = texto;
                            break;
                        case "FIRMADIGITAL":
                            SubTitulo = "Autorización de la Firma Digital";
                            TextoGuardar = "Guardar";
                            TextoCheck = "He leído, he entendido y estoy conforme con lo anteriormente especificado en la Autorización de la Firma Digital.";
                            texto = await DataParamWeb.GetParamWeb(App.miMainPage.SettingsService.BBDD.ToString(), "AUTORIZAFD", App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador);
                            TextoAuxiliar = texto;
                            // Not awaited: the signature check runs on its own after the text is
                            // set and may navigate to the certificate page.
                            CompruebaFirmaDigital();
                            break;
                        case "COMPRUEBAIBAN":
                            SubTitulo = "Confirmación de IBAN";
                            TextoGuardar = "Cambiar IBAN";
                            EsCompruebaIBAN = true;
                            texto = await DataParamWeb.GetParamWeb(App.miMainPage.SettingsService.BBDD.ToString(), "COMPROBACIONIBAN", App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador);
                            TextoAuxiliar = texto;
                            // The IBAN confirmation opens with the check already marked.
                            CheckMarcado = true;
                            CompruebaFirmaDigital();
                            break;
                    }
                    // Turns each escaped line-break tag into the newline character reference, e.g.
                    // "A&lt;br /&gt;B" becomes "A&#10;B".
                    TextoAuxiliar = TextoAuxiliar.Replace("&lt;br /&gt;", "&#10;");
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Queries advanced signature by candidate code and PFX presence by worker code; only when
        /// the first is true and the second false does it open the new-certificate page with
        /// OBLIGATORIO set to "S".
        /// </summary>
        private async void CompruebaFirmaDigital()
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            try
            {
                bool firmaDigital = await DataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
                if (firmaDigital)
                {
                    bool tienePFX = await DataMisDatos.GetTienePFX(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador);
                    if (tienePFX == false)
                    {
                        routeParameters.Add("OBLIGATORIO", "S");
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNuevoCertificado.PageRoute, routeParameters, true, true);
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Builds a warning naming what must be accepted for the current ID, e.g. RGPD gives "Es
        /// obligatorio aceptar la Política de Privacidad y Aviso Legal. ¿Estás seguro de que
        /// quieres salir?"; answering "Si" closes the session and "No" leaves the screen as it is.
        /// </summary>
        [RelayCommand]
        public async Task Cancelar()
        {
            try
            {
                string texto = "Es obligatorio aceptar ";
                switch (ID)
                {
                    case "RGPD":
                        texto += "la Política de Privacidad y Aviso Legal.";
                        break;
                    case "FIRMADIGITAL":
                        texto += "la Autorización de la Firma Digital.";
                        break;
                    case "COMPRUEBAIBAN":
                        texto += "el IBAN.";
                        break;
                }
                texto += " ¿Estás seguro de que quieres salir?";
                if (await App.miMainPage.DisplayAlert("¡Atención!", texto, "Si", "No"))
                {
                    App.miMainPage.CerrarSesion(true);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Handles RGPD and FIRMADIGITAL; COMPRUEBAIBAN has no case here and goes through
        /// GuardarIBAN. The IsBusy check returns at once on repeated taps while a request runs, and
        /// finally clears the flag on every exit, early returns included.
        /// </summary>
        [RelayCommand]
        public async Task Guardar()
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            FuncionesGlobales fg = new ();
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                switch (ID)
                {
                    case "RGPD":
                        // Acceptance record sent with the request: user, local date and time, the
                        // IP from GetIP, device maker, model and OS version, and the exact policy
                        // and confirmation texts shown.
                        string observaciones = "·· POLITICA DE PRIVACIDAD Y AVISO LEGAL ··\n";
                        observaciones += " USUARIO: " + App.miMainPage.SettingsService.Usuario + "\n";
                        observaciones += " FECHA y HORA: " + DateTime.Now.ToLongDateString() + " - " + DateTime.Now.ToLongTimeString() + "\n";
                        observaciones += " IP: " + await fg.GetIP() + "\n";
                        observaciones += " DISPOSITIVO: " + DeviceInfo.Manufacturer.ToUpper() + " " + DeviceInfo.Model + " (v" + DeviceInfo.VersionString + ")\n";
                        observaciones += " TEXTO POLITICA DE PRIVACIDAD Y AVISO LEGAL: " + TextoAuxiliar + "\n";
                        observaciones += " CONFIRMACIÓN: " + TextoCheck + "\n";

                        string retorno = await DataRedirect.AceptarRGPD(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato, observaciones);
                        // Any reply starting with "KO" (which also covers "KOK") stops here: the
                        // alert shows the text between the first and second dash, e.g. "KO-Sin
                        // conexión" shows "Sin conexión", and the screen stays open.
                        if (retorno.StartsWith("KO"))
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", retorno.Split('-')[1], "Aceptar");
                            return;
                        }

                        // The flag is set before PopAsync so it is already true when this page is
                        // removed.
                        App.miMainPage.SettingsService.DejarSalirRedirectPage = true;
                        await App.miMainPage.NavigationService.PopAsync();

                        break;
                    case "FIRMADIGITAL":
                        // Requests a PIN for document type "N4AF" with the user and IP; the
                        // remaining numeric and text arguments are passed as zero or empty.
                        retorno = await DataRedirect.GenerarEnviarPIN(App.miMainPage.SettingsService.BBDD.ToString(), 
                                                                      App.miMainPage.SettingsService.Empresa, 
                                                                      App.miMainPage.SettingsService.CodigoCandidato, 
                                                                      App.miMainPage.SettingsService.Trabajador, 
                                                                      "N4AF", 
                                                                      App.miMainPage.SettingsService.Usuario, 
				                                                      await fg.GetIP() , 
                                                                      0, 
                                                                      0, 
                                                                      "", 
                                                                      "", 
                                                                      "", 
                                                                      0, 
                                                                      0, 
                                                                      0);
                        // Three outcomes: "KOK-…" shows an informational alert and still
                        // continues, exactly "OK" continues silently, and anything else shows the
                        // part after the first dash and stops.
                        if (retorno.StartsWith("KOK"))
                        {
                            await App.miMainPage.DisplayAlert("Información", retorno.Split('-')[1], "Aceptar");
                        }
                        else if (retorno != "OK")
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", retorno.Split('-')[1], "Ok");
                            return;
                        }
                        // The PIN confirmation page gets the document type, "S" or "N" for
                        // advanced signature of the candidate, and "S" or "N" for whether the PIN
                        // is sent by email per the setting.
                        bool firmaAvanzada = await DataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
                        routeParameters.Clear();
                        routeParameters.Add("TIPODOCUMENTO", "N4AF");
                        routeParameters.Add("FIRMAAVANZADA", (firmaAvanzada ? "S" : "N"));
                        routeParameters.Add("EMAILSMS", (App.miMainPage.SettingsService.UsaEnvioPINFirmaViaEmail ? "S" : "N"));
                        await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageConfirmaPIN.PageRoute, routeParameters, true, false);
                        break;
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
        /// <summary>
        /// Same PIN flow as the FIRMADIGITAL branch of Guardar but with document type "N4IF". A
        /// "KOK" reply is shown with its "KOK-" prefix removed instead of split, so further dashes
        /// are kept, e.g. "KOK-Ya enviado - revise" shows "Ya enviado - revise".
        /// </summary>
        [RelayCommand]
        public async Task GuardarIBAN()
        {
            FuncionesGlobales fg = new();
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                string retorno = await DataRedirect.GenerarEnviarPIN(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                      App.miMainPage.SettingsService.Empresa,
                                                                      App.miMainPage.SettingsService.CodigoCandidato,
                                                                      App.miMainPage.SettingsService.Trabajador,
                                                                      "N4IF",
                                                                      App.miMainPage.SettingsService.Usuario,
                                                                      await fg.GetIP(),
                                                                      0,
                                                                      0,
                                                                      "",
                                                                      "",
                                                                      "",
                                                                      0,
                                                                      0,
                                                                      0);
                if (retorno.StartsWith("KOK"))
                {
                    await App.miMainPage.DisplayAlert("Información", retorno.Replace("KOK-",""), "Aceptar");
                }
                else if (retorno != "OK")
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", retorno.Split('-')[1], "Ok");
                    return;
                }
                bool firmaAvanzada = await DataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
                routeParameters.Clear();
                routeParameters.Add("TIPODOCUMENTO", "N4IF");
                routeParameters.Add("FIRMAAVANZADA", (firmaAvanzada ? "S" : "N"));
                routeParameters.Add("EMAILSMS", (App.miMainPage.SettingsService.UsaEnvioPINFirmaViaEmail ? "S" : "N"));
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageConfirmaPIN.PageRoute, routeParameters, true, false);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
