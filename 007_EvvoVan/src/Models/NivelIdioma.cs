/*
 * A string id and display name for one language level.
 */
namespace EvvoVan.Models
{
    public class NivelIdioma
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
    }
}
