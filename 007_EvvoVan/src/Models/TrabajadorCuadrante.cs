/*
 * Holds one worker's row in a cuadrante for a date: worker, post, contract and line codes with
 * their names, and presence, absence and production hour totals. It also holds concept lists for
 * presences and absences, two fixed absence concepts, production-line concepts and a decimals
 * count. Three read-only properties build display text by zero-padding a code and appending its
 * name.
 */
using System;
using System.Collections.Generic;

namespace EvvoVan.Models {
    public class TrabajadorCuadrante {
        public int Empresa { get; set; }
        public int Trabajador { get; set; }
        public string NombreTrabajador { get; set; }
        public int Puesto { get; set; }
        public string NombrePuesto { get; set; }
        /// <summary>
        /// Pads Puesto to six digits, so 42 with the name "A" gives "000042 A". Longer codes print
        /// in full, and negative codes keep a leading minus.
        /// </summary>
        public string PuestoDescripcion { get => Puesto.ToString("000000") + " " + NombrePuesto; }
        public double TotalHorasPresencia { get; set; }
        public double TotalHorasAusencia { get; set; }
        public double TotalHorasProduccion { get; set; }
        public string Titulo { get; set; }
        public int Contrato { get; set; }
        public string DescripcionContrato { get; set; }
        /// <summary>
        /// Uses the same pattern with eight digits: Contrato 1234 gives "00001234 " followed by the
        /// description. A null description leaves just the code and a trailing space.
        /// </summary>
        public string ContratoDescripcion { get => $"{Contrato:00000000} {DescripcionContrato}"; }
        public int Linea { get; set; }
        public string DescripcionLinea { get; set; }
        /// <summary>
        /// Uses four digits, so Linea 5 gives "0005 " followed by DescripcionLinea.
        /// </summary>
        public string LineaDescripcion { get => $"{Linea:0000} {DescripcionLinea}"; }
        public DateTime Fecha { get; set; }
        public int Cuadrante { get; set; }
        public List<Concepto> Presencias { get; set; }
        public List<Concepto> Ausencias { get; set; }
        public List<Concepto> ComboAusencias { get; set; }
        public Concepto ConceptoAusencia10 { get; set; }
        public Concepto ConceptoAusencia11 { get; set; }
        public List<ConceptoLineaProduccion> ConceptosLineaProduccion { get; set; }
        public int Decimales { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public TrabajadorCuadrante() {
        }

        public TrabajadorCuadrante(string mensaje) {
            Mensaje = mensaje;
        }

        #endregion
    }
}
