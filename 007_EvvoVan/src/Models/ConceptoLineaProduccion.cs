/*
 * Pairs a line number, service description and remarks with a nested Concepto. Neither constructor
 * creates that Concepto, so it stays null until assigned.
 */
using Microsoft.Maui.Controls;

namespace EvvoVan.Models
{
    public class ConceptoLineaProduccion
    {
        public int Linea { get; set; }
        public string DescripcionServicio { get; set; }
        public string Observaciones { get; set; }
        public Concepto Concepto { get; set; }
        public string Mensaje { get; set; }

        public ConceptoLineaProduccion() { }

        public ConceptoLineaProduccion(string mensaje)
        {
            this.Mensaje = mensaje;
        }
    }
}
