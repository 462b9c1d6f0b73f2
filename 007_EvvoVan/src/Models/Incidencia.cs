/*
 * Pairs a name with an integer code for one incidence. Its constructors build an empty object, a
 * message-only object, or one with a name and code.
 */
namespace EvvoVan.Models {
    public class Incidencia {
        public string Nombre { get; set; }
        public int Codigo { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public Incidencia() {
        }

        public Incidencia(string mensaje) {
            Mensaje = mensaje;
        }

        public Incidencia(string nombre, int codigo){
            Nombre = nombre;
            Codigo = codigo;
        }

        #endregion
    }
}
