/*
 * Declares the redirect and consent steps: asking for the next destination, accepting the legal
 * notice, sending and checking a PIN, and accepting signature authorisation, IBAN checks and IRPF
 * change requests, each with PIN, device and optional password.
 */
using EvvoVan.Models;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataRedirect
    {
        /// <summary>
        /// iPaso is optional and 0 unless given.
        /// </summary>
        Task<string> GetRedirect(string BBDD, int Empresa, int Candidato, int Trabajador, int iPaso = 0);
        Task<string> AceptarRGPD(string BBDD, int Empresa, int Candidato, string AvisoLegal);
        /// <summary>
        /// Most context arguments are optional with 0 or empty-string defaults, so one call shape
        /// serves every TipoDocumento.
        /// </summary>
        Task<string> GenerarEnviarPIN(string BBDD, int Empresa, int Candidato, int Trabajador, string TipoDocumento, string Usuario, string IP, int Centro = 0, int Contrato = 0, string TipoContratoOtros = "", string TipoDocContratoOtros = "", string FechaVencRecMed = "", int RdEmpresa = 0, int RdCentro = 0, int Contador = 0);
        Task<string> GenerarEnviarPINConListaEnvios(string BBDD, string Tipo, int Empresa, int Candidato, string Usuario, string IP, List<FirmaDocumento> ListFirmaDocumentos);
        /// <summary>
        /// Mirrors the optional context of GenerarEnviarPIN, but the parameter is spelled
        /// TipoDocContraOtros here and TipoDocContratoOtros there, so named arguments must use each
        /// name as declared.
        /// </summary>
        Task<string> ComprobarPINContra(string BBDD, int Empresa, int Candidato, int Trabajador, string TipoDocumento, string PIN, string Contraseña = "", int Centro = 0, int Contrato = 0, string TipoContratoOtros = "", string TipoDocContraOtros = "", int Contador = 0);
        Task<string> AceptarAutorizacionFD(string BBDD, int Empresa, int Candidato, int Trabajador, string Usuario, string IP, string PIN, string Dispositivo, string Contraseña = "");
        /// <summary>
        /// IBAN is optional and empty by default, like Contraseña.
        /// </summary>
        Task<string> AceptarComprobacionIBAN(string BBDD, int Empresa, int Candidato, int Trabajador, string Usuario, string IP, string PIN, string Dispositivo, string Contraseña = "", string IBAN = "");
        Task<string> AceptarSolicitudCambioIRPF(string BBDD, int Empresa, int Candidato, int Trabajador, string CodSolicitud, string IrpfSolicitado, string EjercicioIRPF, string Usuario, string IP, string PIN, string Dispositivo, string Contraseña = "");
    }
}
