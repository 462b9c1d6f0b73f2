/*
 * Stores a latitude and longitude pair as doubles, plus a Mensaje slot. Each constructor fills
 * only its own arguments, so the message overload leaves the coordinates at 0,0.
 */
namespace EvvoVan.Models
{
    public class Geolocalizacion
    {
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        public string Mensaje { get; set; }
        

        public Geolocalizacion()
        {
            
        }
        public Geolocalizacion(string mensaje)
        {
            Mensaje = mensaje;
        }
        public Geolocalizacion(double latitud, double longitud)
        {
            Latitud = latitud;
            Longitud = longitud;
            
        }
    }
}
