/*
 * Data holder for a concept: a code, a name, a double quantity, an optional column and the flag
 * OmiteEnPartes. Each constructor sets a wider subset of these.
 */
using Microsoft.Maui.Controls;

namespace EvvoVan.Models
{
    public class Concepto
    {
        public string Columna { get; set; }
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public double Cantidad { get; set; }
        public bool OmiteEnPartes { get; set; }
        public string Mensaje { get; set; }

        public Concepto() { }

        public Concepto(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        /// <summary>
        /// With this constructor OmiteEnPartes stays false and Columna stays null.
        /// </summary>
        public Concepto(int codigo, string nombre, double cantidad)
        {
            Codigo = codigo;
            Nombre = nombre;
            Cantidad = cantidad;
        }

        public Concepto(int codigo, string nombre, double cantidad, bool omiteEnPartes)
        {
            Codigo = codigo;
            Nombre = nombre;
            Cantidad = cantidad;
            OmiteEnPartes = omiteEnPartes;
        }

        /// <summary>
        /// Only this constructor sets Columna, and Mensaje is set only by the message-only
        /// constructor.
        /// </summary>
        public Concepto(string columna, int codigo, string nombre, double cantidad, bool omiteEnPartes)
        {
            Columna = columna;
            Codigo = codigo;
            Nombre = nombre;
            Cantidad = cantidad;
            OmiteEnPartes = omiteEnPartes;
        }
    }
}
