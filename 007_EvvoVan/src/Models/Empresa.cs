/*
 * Holds a company's code and name and has only a parameterless constructor.
 */
namespace EvvoVan.Models
{
    public class Empresa
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }

        public Empresa() { }
    }
}
