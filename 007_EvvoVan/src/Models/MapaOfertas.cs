/*
 * Holds a total count of offers, a count for today, a map value kept as a string, and a Mensaje
 * slot that the one-argument constructor fills alone.
 */
namespace EvvoVan.Models {
    public class MapaOfertas {

        public int Ofertas { get; set; }
        public int OfertasHoy { get; set; }
        public string Mapa { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public MapaOfertas() {
        }

        public MapaOfertas(string mensaje) {
            Mensaje = mensaje;
        }

        #endregion
    }
}
