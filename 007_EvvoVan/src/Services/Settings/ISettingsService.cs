/*
 * Declares a shared store of session, credential, company, feature-flag and notification values as
 * read-write properties, plus one reset method. Because every property has both a getter and a
 * setter, any holder of the interface can change values that others read. The backing store and
 * any persistence are left to the implementation. LimpiarSesion is the only method. Its
 * bVaciarEmpresasGuardadas flag defaults to true, so callers must pass false explicitly to get the
 * other behaviour.
 */
using EvvoVan.Models;

namespace EvvoVan.Services.Settings
{
    public interface ISettingsService
    {
        bool SessionActiva { get; set; }
        bool ModoOscuro { get; set; }
        string TokenAcceso { get; set; }
        string TokenNotificaciones { get; set; }
        bool MuestraEmpresas { get; set; }
        string NombreCandidato { get; set; }
        int CodigoCandidato { get; set; }
        string Usuario { get; set; }
        string Password { get; set; }
        /// <summary>
        /// BBDD is an int here, while several IDataSolicitudesVacaciones methods take BBDD as a
        /// string, so a conversion is needed when passing it between them.
        /// </summary>
        int BBDD { get; set; }
        int Empresa { get; set; }
        int EmpresaOfertas { get; set; }
        int Trabajador { get; set; }
        bool EsTrabajador { get; set; }
        bool EmailVerificado { get; set; }
        bool RecibeNotificaciones { get; set; }
        string ImagenCandidato { get; set; }
        /// <summary>
        /// This property is a long rather than an int, so sizes above int.MaxValue fit without
        /// overflow.
        /// </summary>
        long TamanyoMaximoSubida { get; set; }
        bool HayContactar { get; set; }
        string NombreContactar { get; set; }
        bool PermiteModificarTrabajador { get; set; } 
        string Particularidades { get; set; }
        bool EstaEnChats { get; set; }
        bool HayValidaPresencias { get; set; }
        bool HayPresenciasPendientesValidacion { get; set; }
        bool HayOfertas { get; set; }
        string NombreOfertas { get; set; }
        bool HayDocumentosPendientesFirma { get; set; }
        bool HayFirma { get; set; }
        bool HayDocumentos { get; set; }
        bool OcultarNominas { get; set; }
        bool OcultarCertificado { get; set; }
        bool HayDocumentosTrabajador { get; set; }
        string NombreOtrosModulos { get; set; }
        string LinkOtrosModulos { get; set; }
        string NombreOtrosModulos2 { get; set; }
        string LinkOtrosModulos2 { get; set; }
        bool HayVestuario { get; set; }
        bool HayIRPF { get; set; }
        bool HayPartesProduccion { get; set; }
        bool HaySolicitudesNET4 { get; set; }
        bool HayVideosWeb { get; set; }
        bool HayPresencias { get; set; }
        bool HayPartes { get; set; }
        bool HayFichajes { get; set; }
        bool HayConsultaFichajes { get; set; }
        bool HayNotificacionesPendientes { get; set; }
        bool HayCalendario { get; set; }
        string AccesoDirecto2 { get; set; }
        string AccesoDirecto3 { get; set; }
        bool UsaModoSeguro { get; set; }
        bool UsaSeguridadWebEncriptada { get; set; }
        bool UsaSeguridadWebEncriptadaPersonalizada { get; set; }
        /// <summary>
        /// The minimum and maximum are independent setters, and nothing in this contract ties them
        /// together. Callers that change one should keep minimum ≤ maximum.
        /// </summary>
        int MinCaracteresContraseña { get; set; }
        int MaxCaracteresContraseña { get; set; }
        bool Obligatorio { get; set; }
        bool DejarSalirRedirectPage { get; set; }
        /// <summary>
        /// The property shares the name of its type, so inside implementations the bare name
        /// AsistenteFirma can mean either. C# resolves this by context.
        /// </summary>
        AsistenteFirma AsistenteFirma { get; set; }
        bool UsaEnvioPINFirmaViaEmail { get; set; }
        string Movil { get; set; }
        string Email { get; set; }
        bool UsaFirmaPDFVisUnico { get; set; }
        bool UsaNoPermitirFirmaFueraPlazo { get; set; }
        /// <summary>
        /// This property is typed as a string, so any numeric use requires the caller to parse it.
        /// </summary>
        string DiasPermitidosParaFirmarContrato { get; set; }
        string TextoRecNoObligatorio { get; set; }
        string TextoRecObligatorio { get; set; }
        string MetodoFirma { get; set; }
        bool MetodoFirma3Visualizando { get; set; }
        string TextoUltimoRegistro { get; set; }
        string MapaOfertas { get; set; }
        string CalendarioHoy { get; set; }
        bool EnvioOTPSmsEmail { get; set; }
        bool PIOActivado { get; set; }
        bool SolicitarCambioContra { get; set; }
        bool AbrirPorNotificacion{ get; set; }
        /// <summary>
        /// All the notification values are strings, including EmpresaNotificacion, while Empresa
        /// itself is an int. Converting between them is the caller's job.
        /// </summary>
        string BaseDatosNotificacion { get; set; }
        string EmpresaNotificacion { get; set; }
        string CandidatoNotificacion { get; set; }
        string CodigoConversacionNotificacion { get; set; }
        string CodigoMultipleNotificacion { get; set; }
        /// <summary>
        /// Settable List properties let callers either replace the whole list or mutate the
        /// returned instance. The contract does not say which of these changes the implementation
        /// keeps.
        /// </summary>
        List<Ascendiente> Ascendientes { get; set; }  
        List<Descendiente> Descendientes { get; set; }
        List<BBDDEmpresa> BBDDEmpresasGuardadas { get; set; }
        bool EsUsuarioAutorizador { get; set; }
        void LimpiarSesion(bool bVaciarEmpresasGuardadas = true);

    }
}
