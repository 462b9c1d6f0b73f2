/*
 * Declares the asynchronous contract for document signing: listing a worker's documents over a
 * date range and their related entries, fetching a document as PDF, recording accepted, rejected
 * or viewed states one at a time or in bulk, and signing. Results come back as
 * ObservableCollection lists, model objects or plain strings, so callers must read the string
 * replies themselves. The calls are linked by their types: the FirmaDocumento returned by
 * GetFirmaDocs is the input of PostObtieneRecMed, and the FirmaDocumentoRel list from
 * GetFirmaDocsRel is the type PostFirmaDocumento takes back.
 */
using System.Collections.ObjectModel;
using EvvoVan.Models;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataFirma
    {
        /// <summary>
        /// Returns a bindable collection for one Trabajador, bounded by a FechaDesde and FechaHasta
        /// DateTime pair and narrowed by the free-text Ambito value.
        /// </summary>
        Task<ObservableCollection<FirmaDocumento>> GetFirmaDocs(string BBDD, int Empresa, int Trabajador, DateTime FechaDesde, DateTime FechaHasta, string Ambito);
        Task<ObservableCollection<FirmaDocumentoRel>> GetFirmaDocsRel(string BBDD, int Empresa, int Centro, int Contrato, string Accion, string Entidad, int Contador, string TipoEntidad, string TipoDocumento);
        Task<FirmaDocumentoRecMedico> PostObtieneRecMed(string BBDD, FirmaDocumento FirmaDocumento);
        Task<string> PostEstableceRecMed(string BBDD, int Empresa, string IdDoc, bool AceptarSeleccionado, bool RechazarSeleccionado, string Usuario, string IP);
        Task<FirmaDocumentoPDF> PostObtieneDocYEstableceVisualizado(string BBDD, int Empresa, string IDDoc, string FechaInicio, string FechaFin, string Puesto, string CentroCliente, string Descripcion);
        /// <summary>
        /// The single and bulk variants take nearly the same arguments; the bulk one adds
        /// TipoDocumento and drops RutaArchivo. Contador is a string in both, but an int in
        /// GetFirmaDocsRel.
        /// </summary>
        Task<string> PostEstableceAceptadoRechazado(string BBDD, int Empresa, int Centro, int Contrato, string Accion, string IdDoc, string NumDoc, string Contador, string Entidad, string TipoEntidad, string OpcionSeleccionada, string MotivoSeleccionado, string Usuario, string IP, string FechaVencRecMedico, int CodigoCandidato, int CodigoTrabajador, string RutaArchivo);
        Task<string> PostEstableceTodosAceptadosRechazados(string BBDD, int Empresa, int Centro, int Contrato, string Accion, string IdDoc, string NumDoc, string Contador, string Entidad, string TipoEntidad, string OpcionSeleccionada, string MotivoSeleccionado, string Usuario, string TipoDocumento, string IP, string FechaVencRecMedico, int CodigoCandidato, int CodigoTrabajador);
        /// <summary>
        /// TraeDocumento is optional and true unless the caller passes false explicitly.
        /// </summary>
        Task<string> PostEstableceTodosVisualizados(string BBDD, int Empresa, int Centro, string Accion, string TipoDocumento, string Contador, int Contrato, string Entidad, string TipoEntidad, int RdEmpresa, int RdCentro, bool TraeDocumento = true);
        /// <summary>
        /// The only member here without BBDD or Empresa; it works from a worker code and a list of
        /// FirmaDocumentoTodosVisualizados.
        /// </summary>
        Task<string> PostEstableceTodosEnviosVisualizados(int Trabajador, List<FirmaDocumentoTodosVisualizados> Lista);
        /// <summary>
        /// Takes both an Empresa/Centro pair and an EmpresaAcciones/CentroAcciones pair, plus the
        /// FirmaDocumentoRel list; PwdCertificadoPFX and PINFirma arrive as plain strings.
        /// </summary>
        Task<string> PostFirmaDocumento(string BBDD, int Empresa, int Centro, int EmpresaAcciones, int CentroAcciones, int Contrato, string Accion, int Contador, string Entidad, string TipoEntidad, string Usuario, string TipoDocumento, string FechaInicio, string FechaFin, string PwdCertificadoPFX, string PINFirma, string Puesto, string IP, int CodigoCandidato, int CodigoTrabajador, List<FirmaDocumentoRel> ListFirmaDocsRel);
        Task<bool> GetHayDocumentosPendientesFirma(string BBDD, int Empresa, int Trabajador);
    }
}
