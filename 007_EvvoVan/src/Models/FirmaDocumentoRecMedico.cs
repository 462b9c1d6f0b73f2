/*
 * Plain data holder with no logic, bundling flags, text fields, dates and a nested FirmaDocumento
 * reference.
 */
using System;

namespace EvvoVan.Models
{
    public class FirmaDocumentoRecMedico
    {
        public bool MostrarVentanaRecMedico { get; set; }

        public string Opcion { get; set; }


        /// <summary>
        /// A string rather than a bool, so the meaning of its values rests on callers.
        /// </summary>
        public string HayDocRecRenuncia { get; set; }
        public string IdDoc { get; set; }

        public int Contrato { get; set; }

        public string NombreCentro { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime FechaFinReal { get; set; }

        public bool RenuncioPorDefecto { get; set; }

        public FirmaDocumento FirmaDoc { get; set; }

        public string Mensaje { get; set; }
    }
}
