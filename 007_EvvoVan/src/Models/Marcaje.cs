using System;

namespace EvvoVan.Models {
    public class Marcaje {
		public DateTime FechaHora { get; set; }
        public string Tipo { get; set; }
        public string Incidencia { get; set; }
        public string Mensaje { get; set; }


		#region Constructores

		public Marcaje() {
        }

		public Marcaje(string mensaje) {
			Mensaje = mensaje;
		}

		/// <summary>
		/// Incidencia is kept only for type "S" and only when its text is not ENTRADA or SALIDA,
		/// compared case-insensitively; otherwise it stays null.
		/// </summary>
		public Marcaje(DateTime fechahora, string tipo, string incidencia) {
			FechaHora = fechahora;
            Tipo = tipo;
            // incidencia.ToUpper() runs only when tipo is "S" and incidencia is not null; a null
            // incidencia leaves Incidencia null.
            if((tipo == "S") && (incidencia != null) && ((incidencia.ToUpper() != "ENTRADA") && (incidencia.ToUpper() != "SALIDA"))){
                Incidencia = incidencia;
            }
		}

        #endregion
    }
}
