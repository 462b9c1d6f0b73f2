/*
 * A plain string id and name pair with no behaviour.
 */
namespace EvvoVan.Models {
    public class ItemGenerico {
        public string Id { get; set; }
        public string Nombre { get; set; }
    }
}
