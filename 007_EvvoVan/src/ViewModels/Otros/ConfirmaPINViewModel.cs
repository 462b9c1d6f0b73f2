/*
 * A view model for a screen where the user types a PIN, plus a certificate password in advanced
 * mode, to sign a document or to validate attendance records. ApplyQueryAttributes reads the
 * navigation parameters and fills the fields that the commands use later: the document type, the
 * on-screen texts, the advanced-mode flag and the data to forward. Enviar checks the inputs
 * locally, then asks the server through DataPresencias (attendance) or DataRedirect (every other
 * type). It turns the reply into a field error or an alert, and on "OK" moves to the signing page
 * with the collected data. Cancelar either goes back or, for a document marked mandatory in
 * settings, asks for confirmation and closes the session.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.ViewModels.Otros
{
    public partial class ConfirmaPINViewModel : ViewModelBase, IQueryAttributable
    {
        #region PROPIEDADES
        /// <summary>
        /// Injected services. DataPresencias is called only for the "PRESENCIAS" type and
        /// DataRedirect for all other types.
        /// </summary>
        private IDataMisDatos DataMisDatos;
        private IDataRedirect DataRedirect;
        private IDataPresencias DataPresencias;

        /// <summary>
        /// Each [ObservableProperty] field generates a public PascalCase property that raises
        /// change notifications, and the page binds to those generated properties.
        /// </summary>
        [ObservableProperty]
        public bool pinEnviado;
        /// <summary>
        /// Holds the PIN. Its Error, HelpText and IsValid are set both by ValidatePIN and by the
        /// server reply handled in Enviar.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<string> codigoFirma = new ValidatableObject<string>();
        /// <summary>
        /// The certificate password. It is required only when FirmaAvanzada is true.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<string> claveCertificado = new ValidatableObject<string>();
        /// <summary>
        /// Set from the "FIRMAAVANZADA" query value. It decides whether the password is validated,
        /// sent to the server and forwarded as "CONTRASEÑA".
        /// </summary>
        [ObservableProperty]
        public bool firmaAvanzada;
        [ObservableProperty]
        public string mensajePINCorrecto;
        [ObservableProperty]
        public string mensajeAccion;
        [ObservableProperty]
        public string textoTipoFirma;
        [ObservableProperty]
        public string textoAuxiliar;
        /// <summary>
        /// Stays empty unless the signing assistant is active for "FIRMADOCS", where settings
        /// supply the color.
        /// </summary>
        [ObservableProperty]
        public string colorTextoAuxiliar = "";
        /// <summary>
        /// Taken from settings in the constructor and forced to false for "PRESENCIAS".
        /// </summary>
        [ObservableProperty]
        public bool asistenteDeFirmaActivo;
        [ObservableProperty]
        public string textoCabecera;
        [ObservableProperty]
        public string textoBoton;

        /// <summary>
        /// Chooses the texts, the server call and the error wording. It stays null until a query
        /// supplies a non-blank "TIPODOCUMENTO".
        /// </summary>
        string? TipoDocumento;

        /// <summary>
        /// Filled only for "PRESENCIAS" and passed as-is to the attendance validation call.
        /// </summary>
        List<Presencia> ListPresencias;
        /// <summary>
        /// Set only for "FIRMADOCS". When it is non-null, Enviar takes company, centre, contract,
        /// counter and action from it.
        /// </summary>
        FirmaDocumento? FirmaDocumento;
        /// <summary>
        /// This field and the next two are only carried through and forwarded unchanged to the
        /// signing page.
        /// </summary>
        List<FirmaDocumentoRel> FirmaDocsRelDataCollection;
        List<FirmaDocumento> ListEnviosFirmaDocumentos;
        SolicitudVacaciones Solicitud;
        #endregion
        #region CONSTRUCTORES
        public ConfirmaPINViewModel(IDataMisDatos dataMisDatos, IDataRedirect dataRedirect, IDataPresencias dataPresencias)
        {
            try
            {
                DataMisDatos = dataMisDatos;
                DataRedirect = dataRedirect;
                DataPresencias = dataPresencias;

                // The services are assigned before this line. If AsistenteFirma is null, the
                // exception here is swallowed and the services remain set.
                AsistenteDeFirmaActivo = App.miMainPage.SettingsService.AsistenteFirma.Activo;
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region COMANDOS     
        /// <summary>
        /// Clears any earlier message first, so an error set by the server is replaced. Only null
        /// or "" count as empty here; spaces do not, unlike the check in ValidateClave.
        /// </summary>
        [RelayCommand]
        public void ValidatePIN()
        {
            try
            {
                CodigoFirma.Error = "";
                CodigoFirma.HelpText = "";

                if (CodigoFirma.Value == null || CodigoFirma.Value == "")
                {
                    if (TipoDocumento == "PRESENCIAS")
                        CodigoFirma.Error = "Introduce el código de validación.";
                    else
                        CodigoFirma.Error = "Introduce el código de firma.";
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Runs in finally, so IsValid is recomputed even if the body throws. It is valid
                // exactly when no error text was set.
                CodigoFirma.IsValid = string.IsNullOrWhiteSpace(CodigoFirma.Error);
            }
        }

        /// <summary>
        /// In simple mode the password is never required, so IsValid always ends up true.
        /// </summary>
        [RelayCommand]
        public void ValidateClave()
        {
            try
            {
                ClaveCertificado.Error = "";
                ClaveCertificado.HelpText = "";

                if (FirmaAvanzada && string.IsNullOrWhiteSpace(ClaveCertificado.Value))
                {
                    ClaveCertificado.Error = "Introduce la clave del certificado.";
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                ClaveCertificado.IsValid = string.IsNullOrWhiteSpace(ClaveCertificado.Error);
            }
        }

        /// <summary>
        /// Passes "PRESENCIAS" = "S" only for attendance validation; for any other type the
        /// parameter dictionary is empty.
        /// </summary>
        [RelayCommand]
        public async void NuevoCertificado()
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();
            try
            {
                if (TipoDocumento == "PRESENCIAS")
                {
                    routeParameters.Add("PRESENCIAS", "S");
                }
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNuevoCertificado.PageRoute, routeParameters, true, false);
            }
            catch (Exception ex)
            {
            }
        }

        [RelayCommand]
        public async void Enviar()
        {
            IDictionary<string, object> routeParameters = new Dictionary<string, object>();

            // Defaults used when there is no FirmaDocumento: company from settings, zero for
            // centre, contract and counter, and empty action and type.
            int pEmpresa = App.miMainPage.SettingsService.Empresa;
            int pCentro = 0;
            int pContrato = 0;
            int pContador = 0;
            string pAccion = "";
            string pTipoDocumento = "";
            // The busy flag is checked and set before the first await, so a second tap while a
            // check is running does nothing.
            if (IsBusy)
                return;

            //Realiza las validaciones
            MensajeAccion = "Comprobando " + (FirmaAvanzada ? "las claves" : "la clave") + (TipoDocumento == "PRESENCIAS" ? " de validación..." : " de firma...");
            IsBusy = true;
            try
            {
                // Both validators run before any server call. The early return still goes through
                // finally, which clears IsBusy and MensajeAccion.
                ValidatePIN();
                ValidateClave();
                if (!CodigoFirma.IsValid || !ClaveCertificado.IsValid)
                    return;

                if (FirmaDocumento != null)
                {
                    pEmpresa = FirmaDocumento.Empresa;
                    pCentro = FirmaDocumento.Centro;
                    pContrato = FirmaDocumento.Contrato;

                    // Contador is a string. A non-numeric value throws here, the catch swallows
                    // it, and nothing is sent or navigated.
                    pContador = int.Parse(FirmaDocumento.Contador);
                    pAccion = FirmaDocumento.Accion;
                    pTipoDocumento = FirmaDocumento.TipoDocumento;
                    // When Accion is "1000", company and centre come from RdEmpresa and RdCentro,
                    // which override the values read just above.
                    if (pAccion == "1000")
                    {
                        pEmpresa = int.Parse(FirmaDocumento.RdEmpresa);
                        pCentro = int.Parse(FirmaDocumento.RdCentro);
                    }
                }

                string pError;
                // Attendance validation always uses the company from settings, not pEmpresa, and
                // sends the password only in advanced mode.
                if (TipoDocumento == "PRESENCIAS")
                {
                    pError = await DataPresencias.PostValidaFirmaPresencia(ListPresencias, App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato,
                        App.miMainPage.SettingsService.Trabajador, CodigoFirma.Value, (FirmaAvanzada ? ClaveCertificado.Value : ""));
                }
                else
                {
                    pError = await DataRedirect.ComprobarPINContra(App.miMainPage.SettingsService.BBDD.ToString(), pEmpresa, App.miMainPage.SettingsService.CodigoCandidato,
                        App.miMainPage.SettingsService.Trabajador, TipoDocumento, CodigoFirma.Value, (FirmaAvanzada ? ClaveCertificado.Value : ""), pCentro, pContrato, pAccion, pTipoDocumento, pContador);
                }
                // The reply is either "OK" or a coded error. "KO1-" marks a PIN error, "KO2-" a
                // password error, and anything else is shown in an alert with "KO-" removed. For
                // example, "KO2-Clave incorrecta" sets ClaveCertificado.Error to "Clave
                // incorrecta". A null reply throws at StartsWith and is swallowed by the catch.
                if (pError != "OK")
                {
                    if (pError.StartsWith("KO1"))
                    {
                        // IsValid is set directly because ValidatePIN only detects an empty value,
                        // not a wrong one.
                        CodigoFirma.IsValid = false;
                        CodigoFirma.Error = pError.Replace("KO1-", "");
                        return;
                    }
                    else if (pError.StartsWith("KO2"))
                    {
                        ClaveCertificado.IsValid = false;
                        ClaveCertificado.Error = pError.Replace("KO2-", "");
                        return;
                    }
                    else
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", pError.Replace("KO-", ""), "Ok");
                        return;
                    }
                }

                //Continuamos después de comprobar el PIN
                routeParameters.Clear();
                // Every key is added even when its value is null: SELECCIONADO outside
                // "FIRMADOCS", FIRMADOCS when coming from related documents, and SOLICITUD outside
                // "N4CM".
                routeParameters.Add("SELECCIONADO", FirmaDocumento);
                routeParameters.Add("FIRMADOCS", ListEnviosFirmaDocumentos);
                routeParameters.Add("FIRMADOCSREL", FirmaDocsRelDataCollection);
                routeParameters.Add("TIPODOCUMENTO", TipoDocumento);
                routeParameters.Add("PIN", CodigoFirma.Value);
                routeParameters.Add("SOLICITUD", Solicitud);

                // The password is forwarded only in advanced mode, so the key is absent in simple
                // mode.
                if (FirmaAvanzada)
                    routeParameters.Add("CONTRASEÑA", ClaveCertificado.Value);

                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageFirma.PageRoute, routeParameters, true, false);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Always runs, including after the early returns for validation and server errors.
                IsBusy = false;
                MensajeAccion = "";
            }
        }

        /// <summary>
        /// "N4MI" is excluded from the mandatory check and can always go back. Only "N4AF" and
        /// "N4IF" add a specific phrase. For example, "N4IF" gives "Es obligatorio aceptar la
        /// Confirmación del IBAN. ¿Estás seguro de que quieres salir?"
        /// </summary>
        [RelayCommand]
        public async void Cancelar()
        {
            try
            {
                //Si el usuario debe aceptar el documento obligatorio y no vuelve atrás
                if (App.miMainPage.SettingsService.Obligatorio && TipoDocumento != "N4MI")
                {
                    string pMensaje = "Es obligatorio aceptar ";
                    switch (TipoDocumento)
                    {
                        case "N4AF":
                            pMensaje += "la Autorización de la Firma Digital.";
                            break;
                        case "N4IF":
                            pMensaje += "la Confirmación del IBAN.";
                            break;
                    }
                    pMensaje += " ¿Estás seguro de que quieres salir?";
                    if (await App.miMainPage.DisplayAlert("¡Atención!", pMensaje, "Si", "No"))
                    {
                        // Answering "Si" closes the session; answering "No" leaves the user on
                        // this page.
                        App.miMainPage.CerrarSesion(true);
                    }
                }
                else
                {
                    await App.miMainPage.NavigationService.PopAsync();
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region METODOS PARA CARGAR LOS PARAMETROS
        /// <summary>
        /// Each call resets the header, the button text and FirmaAvanzada. If "TIPODOCUMENTO" is
        /// missing or blank, nothing else changes and TipoDocumento keeps its previous value.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            string pCanalEnvio = "";

            try
            {

                TextoCabecera = "¡Indica los datos que se solicitan y pulsa 'Enviar y Firmar'!";
                TextoBoton = "Enviar y Firmar";
                FirmaAvanzada = false;
                pCanalEnvio = "";

                // The "as string" cast yields null for a missing key or a value that is not a
                // string, and the blank check treats that as absent.
                if (!string.IsNullOrWhiteSpace(query.GetValueOrDefault("TIPODOCUMENTO") as string))
                {
                    TipoDocumento = query.GetValueOrDefault("TIPODOCUMENTO") as string;
                    switch (TipoDocumento)
                    {
                        case "N4AF": //Proveedor de autorizacion de la firma digital
                            TextoTipoFirma = "Firma de Autorización de la Firma Digital";
                            break;
                        case "N4IF": //Proveedor de entidad bancaria
                            TextoTipoFirma = "Firma de la Confirmación del IBAN";
                            break;
                        case "N4MI": //Firma del Modelo 145
                            TextoTipoFirma = "Firma del Modelo 145";
                            break;
                        case "N4CM": //Firma del Modelo de Cambio de valor minimo de IRPF
                            TextoTipoFirma = "Firma de Cambio de % Mínimo de IRPF";
                            TextoBoton = "Firmar y Guardar";
                            // A direct cast, so a missing "SOLICITUD" key leaves Solicitud null.
                            Solicitud = (SolicitudVacaciones)query.GetValueOrDefault("SOLICITUD");
                            break;
                        case "PRESENCIAS": //Firma de fichajes
                            TextoTipoFirma = "Validación de Presencias";
                            TextoCabecera = "¡Indica los datos que se solicitan y pulsa 'Enviar y Validar'!";
                            TextoBoton = "Enviar y Validar";
                            ListPresencias = (List<Presencia>)query.GetValueOrDefault("PRESENCIAS");
                            AsistenteDeFirmaActivo = false;
                            break;
                        case "FIRMADOCS":
                            TextoTipoFirma = "Firma de Documentos";
                            if (App.miMainPage.SettingsService.AsistenteFirma != null && App.miMainPage.SettingsService.AsistenteFirma.Activo)
                            {
                                TextoTipoFirma = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTitulo;
                            }

                            // Without "SELECCIONADO" the first item of the list is used. An empty
                            // or missing list throws and is swallowed, which skips the auxiliary
                            // text set below.
                            if (query.GetValueOrDefault("SELECCIONADO") == null)//Vengo de la pantalla de avisos
                            {
                                ListEnviosFirmaDocumentos = (List<FirmaDocumento>)query.GetValueOrDefault("FIRMADOCS");
                                FirmaDocumento = ListEnviosFirmaDocumentos[0];
                            }
                            else //Vengo de la página de Nueva Firma de Documentos asociados
                            {
                                FirmaDocumento = (FirmaDocumento)query.GetValueOrDefault("SELECCIONADO");
                                FirmaDocsRelDataCollection = (List<FirmaDocumentoRel>)query.GetValueOrDefault("FIRMADOCSREL");
                                ListEnviosFirmaDocumentos = null;
                            }

                            break;
                        default:
                            break;
                    }

                    // "S" turns advanced mode on and any other non-blank value turns it off. A
                    // missing value keeps the false set at the top of the method.
                    if (!string.IsNullOrWhiteSpace(query.GetValueOrDefault("FIRMAAVANZADA") as string))
                    {
                        if (query.GetValueOrDefault("FIRMAAVANZADA") as string == "S")
                        {
                            FirmaAvanzada = true;
                        }
                        else
                        {
                            FirmaAvanzada = false;
                        }
                    }
                    // "S" selects e-mail and any other non-blank value selects SMS. A missing
                    // value leaves "", which the text below shows as SMS.
                    if (!string.IsNullOrWhiteSpace(query.GetValueOrDefault("EMAILSMS") as string))
                    {
                        if (query.GetValueOrDefault("EMAILSMS") as string == "S")
                        {
                            pCanalEnvio = "EMAIL";
                        }
                        else
                        {
                            pCanalEnvio = "SMS";
                        }
                    }

                    // Example: type "N4MI", EnvioOTPSmsEmail false, "EMAILSMS" = "S" and advanced
                    // mode give "A continuación, introduce el PIN de  firma que se te ha enviado
                    // por E-Mail y la contraseña del Certificado:". The literal adds a second
                    // space after "de".
                    TextoAuxiliar = "A continuación, introduce el PIN de " + (TipoDocumento == "PRESENCIAS" ? " validación" : " firma") + " que se te ha enviado por " +
                        (App.miMainPage.SettingsService.EnvioOTPSmsEmail ? "E-Mail/SMS" : (pCanalEnvio == "EMAIL" ? "E-Mail" : "SMS")) + (FirmaAvanzada ? " y la contraseña del Certificado:" : ":");

                    // With the assistant active, its configured text comes first, with
                    // "##NumTelefono##" replaced by the mobile number from settings. It is
                    // followed by a newline and the default text.
                    if (TipoDocumento == "FIRMADOCS" && App.miMainPage.SettingsService.AsistenteFirma.Activo)
                    {
                        TextoAuxiliar = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTextoPaso3DespuesEnvioCodigo.Replace("##NumTelefono##", App.miMainPage.SettingsService.Movil) +
                            Environment.NewLine + TextoAuxiliar;
                        ColorTextoAuxiliar = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTextoPaso3DespuesEnvioCodFirmaColor;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
