/*
 * Describes one permission type with integer code and concept, a name, a type string and a
 * PideJustificante flag, plus a constructor that sets only the message.
 */
namespace EvvoVan.Models
{
    public class TipoPermiso
    {
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public int Concepto { get; set; }
        public string Tipo { get; set; }
        public bool PideJustificante { get; set; }
        public string Mensaje { get; set; }

		#region Constructores

		public TipoPermiso()
        {
        }

		public TipoPermiso(string mensaje)
		{
			Mensaje = mensaje;
		}

		#endregion
	}
}
