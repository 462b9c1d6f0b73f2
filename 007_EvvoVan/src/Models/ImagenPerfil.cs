namespace EvvoVan.Models {
    /// <summary>
    /// AdjuntoImagen holds the whole image as a Base64 string, so the payload is about a third
    /// larger than the raw bytes.
    /// </summary>
    public class ImagenPerfil {

		#region Propiedades

		public string BBDD { get; set; }
		public int Empresa { get; set; }
		public int CodigoCandidato { get; set; } //Codigo del candidato
		public string NombreImagen { get; set; } //Nombre de la imagen
		public string AdjuntoImagen { get; set; } //Adjunto en Base64

		#endregion Propiedades

	}
}
