/*
 * Holds one worker request: number, company, centre, opening date and user, type and type name,
 * contract, notes, optional days, dates and year, and permission type. It also carries a concept
 * and amount, status texts, mail, SMS and app notification flags for opening and closing, IBAN
 * data, IRPF values, and the client centre.
 */
using System;

namespace EvvoVan.Models {
    public class SolicitudVacaciones {
        public int NumSolicitud { get; set; }
        public int Empresa { get; set; }
        public int Centro { get; set; }
        public DateTime FechaApertura { get; set; }
        public string Usuario { get; set; }
        public string TipoSolicitud { get; set; }
        public string TipoNombre { get; set; }
        public int Trabajador { get; set; }
        public int Contrato { get; set; }
        public string Notas { get; set; }
        public string NotaInterna { get; set; }
        /// <summary>
        /// Dias, the dates, Ejercicio, Concepto, Importe and both IRPF values are nullable, so an
        /// unset value reads as null rather than 0 or DateTime.MinValue.
        /// </summary>
        public int? Dias { get; set; }
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public int? Ejercicio { get; set; }
        public string Observaciones { get; set; }
        public string TipoPermiso { get; set; }
        public string NombreTipoPermiso { get; set; }
        public int? Concepto { get; set; }
        public decimal? Importe { get; set; }
        public string Estado { get; set; }
        public string EstadoSol { get; set; }
        public bool AperturaMail { get; set; }
        public bool CierreMail { get; set; }
        public bool AperturaSMS { get; set; }
        public bool CierreSMS { get; set; }
        public bool AperturaApp { get; set; }
        public bool CierreApp { get; set; }
        public bool GenerarAut { get; set; }
        public string IBAN { get; set; }
        public bool SoyTitularIBAN { get; set; }
        public string InfoPeriodo { get; set; }
        public decimal? IrpfOriginal { get; set; }
        public decimal? IrpfSolicitado { get; set; }
        public int Cliente { get; set; }
        public string NombreCliente { get; set; }
        public int CentroCliente { get; set; }
        public string NombreCentroCliente { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        /// <summary>
        /// NumSolicitud starts at -1 with this constructor, whereas the message constructor leaves
        /// it at 0. A check for -1 therefore only matches objects built here.
        /// </summary>
        public SolicitudVacaciones() {
            NumSolicitud = -1;
        }

        public SolicitudVacaciones(string mensaje) {
            Mensaje = mensaje;
        }

        #endregion
    }
}
