/*
 * Declares asynchronous data-access contracts, grouped by area, that return model collections, a
 * count or strings. Calls take values such as BBDD, Empresa, Trabajador or date bounds, and
 * several accept a CancellationTokenSource.
 */
using System.Threading;
using System.Threading.Tasks;



namespace EvvoVan.Services.Interfaces
{
    /// <summary>
    /// Takes no filter argument and returns the BBDDEmpresa entries as an observable collection.
    /// </summary>
    public interface IDataBBDDEmpresa
    {
        Task<System.Collections.ObjectModel.ObservableCollection<Models.BBDDEmpresa>> GetBBDDAsync();
    }

    public interface IDataCalendario
    {
        /// <summary>
        /// Month and year arrive as separate integers (mes, anho), while GetCalendario takes its
        /// date bounds as strings.
        /// </summary>
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Calendario>> GetDiasCalendario(int empresa, int trabajador, int mes, int anho);
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Calendario>> GetDiaCalendario(int BBDD, int empresa, int trabajador,  int dia, int mes, int anho);
        Task<int> GetNumAsignaCuadrante(int BBDD, int empresa, int trabajador);
        /// <summary>
        /// The only calendar call that takes BBDD as a string and a CancellationTokenSource; the
        /// other calendar calls take BBDD as an int or not at all.
        /// </summary>
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Calendario>> GetCalendario(string BBDD, int Empresa, int Trabajador, string FechaDesde, string FechaHasta, CancellationTokenSource tokenSource);
    }

    public interface IDataContactar
    {
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Motivo>> GetMotivos(string BBDD);
        /// <summary>
        /// Returns a string for the posted Contacto.
        /// </summary>
        Task<string> PostContactar(string BBDD, Models.Contacto contacto);
        Task<System.Collections.Generic.List<Models.ClaseGenerica>> GetRRSS(string BBDD, int Empresa);
    }

    public interface IDataDocumentos
    {
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Documento>> GetCertificadoRetencionIRPF(int empresaCertificado, int ejercicio, System.DateTime? dFecha, CancellationTokenSource TokenSource);
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Documento>> GetNominas(string sTipoDoc, System.DateTime? dFechaDesde, System.DateTime? dFechaHasta, CancellationTokenSource TokenSource);
        /// <summary>
        /// The only method here with default values (empty sTipo, EsSubida false, no token source),
        /// so callers may pass just BBDD and Empresa.
        /// </summary>
        Task<System.Collections.ObjectModel.ObservableCollection<Models.TipoDocumento>> GetTipoDocumentos(string BBDD, int Empresa, string sTipo = "", bool EsSubida = false, CancellationTokenSource TokenSource = null);
        Task<System.Collections.ObjectModel.ObservableCollection<Models.TipoDocumento>> GetTipoDocumentosObligatoriosNoProporcionados(string BBDD, int Empresa, int Trabajador);
        Task<string> GetDocumentoNomina(Models.Documento tipoDocumento);
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Documento>> GetDocumentosTrabajador(System.DateTime? dFechaDesde, System.DateTime? dFechaHasta, string sTipoDocumento, CancellationTokenSource TokenSource);
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Documento>> GetDocumentosEmpresa(System.DateTime? dFechaDesde, System.DateTime? dFechaHasta, string sTipoDocumento, CancellationTokenSource TokenSource);
        /// <summary>
        /// GetDocumentoNomina, GetDocumento and AddDocumento each take a Documento and return a
        /// string.
        /// </summary>
        Task<string> GetDocumento(Models.Documento documento);
        Task<string> AddDocumento(Models.Documento documento);
        Task<System.Collections.ObjectModel.ObservableCollection<Models.Empresa>> GetEmpresasIRPF(string sEjercicio, CancellationTokenSource TokenSource);
    }
}
