/*
 * General holder for a code, a value and a description, with an optional message. The two
 * two-argument constructors differ by the type of their first parameter: an int sets Codigo and a
 * string sets Valor, and the other stays at its default.
 */
namespace EvvoVan.Models
{
    public class ClaseGenerica
    {
        public int Codigo { get; set; }
        public string Valor { get; set; }
        public string Descripcion { get; set; }
        public string Mensaje { get; set; }

        public ClaseGenerica() { }

        public ClaseGenerica(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        public ClaseGenerica(int codigo, string descripcion)
        {
            Codigo = codigo;
            Descripcion = descripcion;
        }

        public ClaseGenerica(string valor, string descripcion)
        {
            Valor = valor;
            Descripcion = descripcion;
        }
    }
}
