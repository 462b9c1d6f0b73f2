/*
 * Data holder for a contact request: a Motivo, description, email, phone, a named byte-array
 * attachment, company, candidate and user, plus a message set by the one-argument constructor.
 */
namespace EvvoVan.Models
{
    public class Contacto
    {
        public Motivo Motivo { get; set; }
        public string Descripcion  { get; set; }
        public string Email { get; set; }
        public string Telefono { get; set; }
        public string NombreAdjunto { get; set; }
        public byte[] Adjunto { get; set; }
        public int Empresa { get; set; }
        public int Candidato { get; set; }
        public string Usuario { get; set; }
        public string Mensaje { get; set; }

        public Contacto() { }

        public Contacto(string mensaje)
        {
            this.Mensaje = mensaje;
        }
    }
}
