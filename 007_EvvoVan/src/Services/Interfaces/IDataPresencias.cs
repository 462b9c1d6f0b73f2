/*
 * Declares the attendance contract: choosing an active contract, clocking by client, work reports
 * (Parte) with their concepts and discrepancies, marking records, and listing, viewing, bundling
 * and signing Presencia records. Two report models sit side by side: calls keyed by CodParte and
 * calls keyed by Contrato, CPD and Fecha. The client hierarchy narrows step by step, from
 * GetClientesConPartes to GetCenCliConPartes for one Cliente to GetPartes for one CentroCliente.
 * Signing takes a Presencia list both in GenerarEnviarPIN and in PostValidaFirmaPresencia, which
 * also takes the PIN and certificate password.
 */
using System.Collections.ObjectModel;
using EvvoVan.Models;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataPresencias
    {
        /// <summary>
        /// Tipo is a required int filter with no default.
        /// </summary>
        Task<ObservableCollection<ContratoActivo>> GetSeleccionContrato(string BBDD, int Empresa, int Trabajador, int Tipo);
        Task<InfoFichaje> GetInfoFichajeXCliente(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, bool SoloFechaHora);
        /// <summary>
        /// Incidencia defaults to 0; position is sent as Latitud, Longitud and a Direccion text,
        /// with device details in InfoMovil.
        /// </summary>
        Task<string> PostFichajeXCliente(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, string TipoFichaje, string IP, double Latitud, double Longitud, string Direccion, string InfoMovil, int Incidencia = 0);
        Task<string> GetTipoConcepto(string BBDD, int Empresa, int Concepto);
        Task<ObservableCollection<Cliente>> GetClientesConPartes(string BBDD, int Empresa, int Trabajador, CancellationTokenSource tokenSource = default);
        Task<ObservableCollection<CentroCliente>> GetCenCliConPartes(string BBDD, int Empresa, int Cliente, int Trabajador);
        /// <summary>
        /// SoloDiscrepancias defaults to false and the cancellation token is optional.
        /// </summary>
        Task<ObservableCollection<Parte>> GetPartes(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, bool SoloDiscrepancias = false, CancellationTokenSource tokenSource = default);
        /// <summary>
        /// Per-concept counterpart of GetPartes: it adds Contrato and takes no cancellation token.
        /// </summary>
        Task<ObservableCollection<Parte>> GetPartesPorConceptos(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Contrato, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, bool SoloDiscrepancias = false);
        /// <summary>
        /// Takes the UsaPartesPorConceptos flag, the same choice that separates GetPartes from
        /// GetPartesPorConceptos.
        /// </summary>
        Task<string> PostIncidenciaParte(string BBDD, Parte Parte, string Mensaje, bool UsaPartesPorConceptos);
        Task<string> PostParte(string BBDD, string Usuario, string Modo, Parte Parte, string IP);
        Task<string> PostPartePorConcepto(string BBDD, string Usuario, string Modo, Parte Parte);
        Task<ObservableCollection<Concepto>> GetConceptosPresencia(string BBDD, int Empresa, int Centro, int Cliente);
        /// <summary>
        /// CPD defaults to -1 when the caller has none.
        /// </summary>
        Task<ObservableCollection<Concepto>> GetConceptosParte(string BBDD, int Empresa, int Centro, int Cliente, int Cencli, int CPD = -1);
        /// <summary>
        /// CodParte-keyed counterpart of GetConceptosPorParte, which is keyed by Contrato, CPD and
        /// Fecha; the two GetDiscrepancia members follow the same split.
        /// </summary>
        Task<ObservableCollection<Concepto>> GetConceptosPresenciaXParte(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int CodParte, bool HayDiscrepancia);
        Task<ObservableCollection<Concepto>> GetConceptosPorParte(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int Contrato, int CPD, DateTime Fecha, bool HayDiscrepancia);
        Task<ObservableCollection<Concepto>> GetOtrosConceptos(string BBDD, int Empresa, int Centro, int Cliente);
        Task<ObservableCollection<Concepto>> GetOtrosConceptosXParte(string BBDD, int Empresa, int Centro, int Cliente, int CodParte);
        Task<Discrepancia> GetDiscrepanciaXParte(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int CodParte);
        Task<Discrepancia> GetDiscrepanciaPartePorConceptos(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, int Contrato, int CPD, DateTime Fecha);
        /// <summary>
        /// Returns the minimum date as a string, not a DateTime, so callers parse it.
        /// </summary>
        Task<string> GetFechaMinimaPartes(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Contrato);
        Task<string> PermitePortalSinPresencias(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente);
        /// <summary>
        /// TokenSource is required here, not optional as in GetPartes.
        /// </summary>
        Task<ObservableCollection<CentroCliente>> GetCenCliConMarcajes(string BBDD, int Empresa, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, CancellationTokenSource TokenSource);
        Task<ObservableCollection<MarcajeFecha>> GetMarcajeFechas(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, CancellationTokenSource TokenSource);
        Task<string> GetTextoRegistroHoras(string BBDD, int Empresa, int Trabajador, bool HayFichajes, bool HayPartes);
        /// <summary>
        /// This member and the ones after it take no BBDD argument.
        /// </summary>
        Task<ObservableCollection<Presencia>> GetPresencias(int Empresa, int Trabajador, int Estado, DateTime FechaDesde, DateTime FechaHasta);
        /// <summary>
        /// TipoEntidad is an int here but a string in IDataFirma.
        /// </summary>
        Task<string> PostRegistroPresenciaVisualizada(int Empresa, int Centro, int TipoEntidad, string Entidad, string TipoDocumento, int Contador, string IP);
        Task<string> PostPDFTodasPresencias(ObservableCollection<Presencia> presencias, int Empresa, string Entidad, string IP);
        Task<string> GenerarEnviarPIN(string BBDD, int Empresa, int Candidato, string Usuario, string IP, List<Presencia> presencias);
        /// <summary>
        /// Takes the Presencia list with both candidato and trabajador codes, the PinCertificado
        /// and the certificate password.
        /// </summary>
        Task<string> PostValidaFirmaPresencia(List<Presencia> presencias, int Empresa, int candidato, int trabajador, string PinCertificado, string contraseñaCertificado);
    }
}
