/*
 * Describes one video by id, title, description, link texts, state, optional viewed date and text,
 * and thumbnail. The class has no access modifier, so it is internal and visible only inside its
 * own assembly.
 */
using System;

namespace EvvoVan.Models {
	class Video {
		#region Propiedades

		public int ID { get; set; }
		public string Titulo { get; set; }
		public string Descripcion { get; set; }
		public string Enlace { get; set; }
		public string URLEnlace { get; set; }
		public string Estado { get; set; }
		/// <summary>
		/// FechaVisualizado stays null until a viewing date is assigned.
		/// </summary>
		public DateTime? FechaVisualizado { get; set; }
		public string TextoVisualizado { get; set; }
		public string Miniatura { get; set; }
        public string Mensaje { get; set; }

		#endregion Propiedades

		#region Constructores

		public Video() {
        }

        public Video(string mensaje) {
            Mensaje = mensaje;
        }

        #endregion Constructores
    }
}
