/*
 * Declares the asynchronous data contract for SolicitudVacaciones records and their related
 * lookups, documents, authorizers, contracts and permission lists. Every member returns a Task, so
 * callers await each result. List queries return ObservableCollection instances that can be bound
 * or observed directly. Several queries take an optional CancellationTokenSource that defaults to
 * null. Outcomes of writes come back in two shapes: some members return bool, while
 * InsertSolicitud, AnularSolicitud, UpdateJustificantes and InsertDocuCambioIBAN return string.
 */
using EvvoVan.Models;
using System.Collections.ObjectModel;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataSolicitudesVacaciones
    {
        /// <summary>
        /// Date bounds and the type and state filters are passed as strings, so their expected
        /// format is set by the implementation rather than by the type system.
        /// </summary>
        Task<ObservableCollection<SolicitudVacaciones>> GetSolicitudesVacaciones(int empresa, int trabajador, 
            string fechaDesde, string fechaHasta, string tipoSolicitud, string tipoEstado,
            CancellationTokenSource tokenSource = null);
        /// <summary>
        /// Only usuario and empresa are required. Every other filter defaults to 0 or an empty
        /// string, and the token source defaults to null.
        /// </summary>
        Task<ObservableCollection<SolicitudVacaciones>> GetSolicitudesVacacionesAutorizar(string usuario, int empresa, int sucursal = 0,
            int cliente = 0, int cencli = 0, int trabajador = 0, string fechaDesde = "", string fechaHasta = "",
            string tipoSolicitud = "", string tipoEstado = "" ,CancellationTokenSource tokenSource = null);
        /// <summary>
        /// bTodos defaults to false, so a call with no arguments passes false.
        /// </summary>
        Task<ObservableCollection<ClaseGenerica>> GetTiposSolicitud(bool bTodos = false, CancellationTokenSource tokenSource = null);
        Task<ObservableCollection<ClaseGenerica>> GetTiposEstado(CancellationTokenSource tokenSource = null);
        Task<ObservableCollection<TipoPermiso>> GetTiposPermiso();
        /// <summary>
        /// empresa and centro are Int16 here, while the other members take int, so callers holding
        /// int values need an explicit cast.
        /// </summary>
        Task<SolicitudVacaciones> GetSolicitud(Int16 empresa, Int16 centro, int codigo);
        Task<string> InsertSolicitud(SolicitudVacaciones solicitud);
        Task<bool> UpdateSolicitud(SolicitudVacaciones solicitud);
        /// <summary>
        /// The identity arguments are all required and come before the solicitud. Only Contraseña
        /// is optional, and it defaults to an empty string.
        /// </summary>
        Task<bool> UpdateEstadoSolicitud(string Usuario, string CodigoUsuario, string IP, string PIN, string Dispositivo, SolicitudVacaciones solicitud, string Contraseña = "");
        Task<bool> DeleteSolicitud(SolicitudVacaciones solicitud);
        Task<string> AnularSolicitud(int Empresa, int Centro, int Solicitud);
        Task<bool> InsertAutorizadores(SolicitudVacaciones solicitud);
        Task<bool> UpdateAutorizador(string estado, string usuario, string codigoUsuario, int empresa, int centro, int numSolicitud, string observaciones, bool compartir);
        Task<int> GetNumITContraPeriodo(int empresa, int sucursal, int contrato, string fechaDesde, string fechaHasta);
        Task<ObservableCollection<Documento>> GetJustificante(int Empresa, int Sucursal, int Solicitud, int Trabajador);
        Task<ObservableCollection<Documento>> GetDocuCambioIBAN(int Empresa, int Sucursal, int Solicitud, int Trabajador);
        Task<string> GetTipoDiasVacacionesConvenio(int Empresa, int Sucursal, int Contrato);
        /// <summary>
        /// The result is a bare int array, so its length and element order are fixed by the
        /// implementation, not by this signature.
        /// </summary>
        Task<int[]> GetTotalesVacaciones(int Empresa, int Sucursal, int Contrato, int Ejercicio);
        Task<decimal> GetPorcentajeIRPFTrabajador(int empresa, int trabajador);
        Task<bool> GetExistenSolicitudesIRPFPendientes(int empresa, int trabajador);
        /// <summary>
        /// The whole justificantes collection is passed in one call, and the outcome comes back as
        /// a string rather than a bool.
        /// </summary>
        Task<string> UpdateJustificantes(int Empresa, int Sucursal, int Solicitud, ObservableCollection<Documento> justificantes);
        Task<string> InsertDocuCambioIBAN(int Empresa, int Sucursal, int Solicitud, int Trabajador, ObservableCollection<Documento> documentos);
        Task<string> GetTiposNotificacion(string BBDD, int Empresa, int Trabajador);
        Task<string> GetEsUltimoAutorizador(string BBDD, int Empresa, string Usuario, string CodigoUsuario, int EmpresaSolicitud, int CentroSolicitud, int NumSolicitud);
        Task<ObservableCollection<ClaseGenerica>> GetEmpresasConPermiso(string usuario, string codigoUsuario, string empresaUsuario, string modulo);
        Task<ObservableCollection<ClaseGenerica>> GetCentrosConPermiso(string usuario, string codigoUsuario, string empresaUsuario, string modulo, int empresa);
        Task<Contrato> GetDatosContrato(int empresa, int centro, int contrato, int trabajador);
        Task<ObservableCollection<AutorizadorVacaciones>> GetDatosAutorizadores(int empresa, int centro, int solicitud);
        Task<string> GetUsuarioAutorizadorNET4(string BBDD, int Empresa, string CodigoUsuario);
        Task<string> GetAnhoFinContrato(int empresa, int centro, int contrato);
    }
}
