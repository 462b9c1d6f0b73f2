/*
 * Holds one parte for a worker and contract at a client centre: recording and report dates, total
 * presence hours, up to four entry and exit time pairs, concept lists, an optional discrepancy and
 * coordinates, and CPD, origin and state texts. Both full constructors set only the identifying
 * values, the hour total, Origen and Traspasado. Times, concepts, discrepancy, coordinates and
 * Procesado are left for later assignment.
 */
using System;
using System.Collections.Generic;

namespace EvvoVan.Models {
    public class Parte {
		public DateTime FechaGrabacion { get; set; }
		public DateTime FechaParte { get; set; }
		public int Codigo { get; set; }
		public int Empresa { get; set; }
		public int Centro { get; set; }
		public int Cliente { get; set; }
		public string NombreCliente { get; set; }
		public int CentroCliente { get; set; }
		public string NombreCentroCliente { get; set; }
		public int Contrato { get; set; }
		public int Trabajador { get; set; }
        public double TotalHorasPresencia { get; set; }
        /// <summary>
        /// Each Entrada/Salida pair is a nullable TimeSpan that starts at null. HayHora2 to
        /// HayHora4 are separate flags, so filling a pair does not switch its flag on, and whoever
        /// fills the pairs must keep the flags in step.
        /// </summary>
        public TimeSpan? Entrada1 { get; set; } = null;
        public TimeSpan? Salida1 { get; set; } = null;
        public bool HayHora2 { get; set; }
        public TimeSpan? Entrada2 { get; set; } = null;
        public TimeSpan? Salida2 { get; set; } = null;
		public bool HayHora3 { get; set; }
		public TimeSpan? Entrada3 { get; set; } = null;
        public TimeSpan? Salida3 { get; set; } = null;
        public bool HayHora4 { get; set; }
        public TimeSpan? Entrada4 { get; set; } = null;
        public TimeSpan? Salida4 { get; set; } = null;
        /// <summary>
        /// Conceptos, OtrosConceptos, Discrepancia and Coordenadas stay null until assigned, and
        /// HayOtrosConceptos and HayDiscrepancia are not tied to them, so readers must check for
        /// null themselves.
        /// </summary>
        public List<Concepto> Conceptos { get; set; }
        public bool HayOtrosConceptos { get; set; }
        public List<Concepto> OtrosConceptos { get; set; }
        public bool HayDiscrepancia { get; set; }
        public Discrepancia Discrepancia { get; set; }
        public Geolocalizacion Coordenadas { get; set; }
		public int CPD { get; set; }
		public string Origen { get; set; }
		public string Traspasado { get; set; }
		public string Procesado { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public Parte()
        {
        }

		public Parte(string mensaje) {
			Mensaje = mensaje;
		}

        /// <summary>
        /// Leaves CPD at 0 and otherwise assigns the same values as the next overload.
        /// </summary>
        public Parte(DateTime fechaGrabacion, DateTime fechaParte, int codigo, int empresa, int centro, int cliente, string nombreCliente, int centroCliente, string nombreCentroCliente, int contrato, int trabajador, double totalHorasPresencia, string origen, string traspasado)
        {
            FechaGrabacion = fechaGrabacion;
            FechaParte = fechaParte;
            Codigo = codigo;
            Empresa = empresa;
            Centro = centro;
            Cliente = cliente;
            NombreCliente = nombreCliente;
            CentroCliente = centroCliente;
            NombreCentroCliente = nombreCentroCliente;
            Contrato = contrato;
            Trabajador = trabajador;
            TotalHorasPresencia = totalHorasPresencia;
            Origen = origen;
            Traspasado = traspasado;
        }

        /// <summary>
        /// cpd sits between contrato and trabajador, and all three are int, so mixing up the two
        /// overloads shifts values silently. For example, arguments (..., 7, 3, 120, ...) give
        /// contrato 7, CPD 3 and trabajador 120.
        /// </summary>
        public Parte(DateTime fechaGrabacion, DateTime fechaParte, int codigo, int empresa, int centro, int cliente, string nombreCliente, int centroCliente, string nombreCentroCliente, int contrato, int cpd, int trabajador, double totalHorasPresencia, string origen, string traspasado)
        {
            FechaGrabacion = fechaGrabacion;
            FechaParte = fechaParte;
            Codigo = codigo;
            Empresa = empresa;
            Centro = centro;
            Cliente = cliente;
            NombreCliente = nombreCliente;
            CentroCliente = centroCliente;
            NombreCentroCliente = nombreCentroCliente;
            Contrato = contrato;
            CPD = cpd;
            Trabajador = trabajador;
            TotalHorasPresencia = totalHorasPresencia;
            Origen = origen;
            Traspasado = traspasado;
        }

        #endregion
    }
}
