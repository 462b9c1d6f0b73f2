/*
 * Pairs an integer code with a name for one identifier type. It offers empty, message-only and
 * code-plus-name constructors.
 */
namespace EvvoVan.Models.Register
{
    public class TipoIdentificador
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public string Mensaje { get; set; }

        public TipoIdentificador()
        {
        }

        public TipoIdentificador(string mensaje)
        {
            Mensaje = mensaje;
        }

        public TipoIdentificador(int cod, string nom)
        {
            Codigo = cod;
            Nombre = nom;
        }
    }
}
