/*
 * Data holder for a classification record. Its only constructor takes a message, so the other
 * properties always start at 0 or null.
 */
namespace EvvoVan.Models
{
    public class Clasificacion
    {
        public int Empresa { get; set; }
        public int Codigo { get; set; }
        public string AreaFun { get; set; }
        public string Sector { get; set; }
        public string Puesto { get; set; }
        public string NivelExpe { get; set; }
        public string Mensaje { get; set; }

        public Clasificacion(string mensaje)
        {
            this.Mensaje = mensaje;
        }
    }
}
