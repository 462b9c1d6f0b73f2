/*
 * Describes a reason option with a string id and name, anonymity and attachment flags, helper
 * text, and a constructor that sets only the message.
 */
namespace EvvoVan.Models
{
    public class Motivo
    {
        public string Nombre { get; set; }
        public string Id { get; set; }
        public bool Anonimo { get; set; }
        public bool AdjuntarArchivo { get; set; }
        public string TextoAuxiliar { get; set; }
        public string Mensaje { get; set; }

        public Motivo()
        {
        }
        public Motivo(string mensaje)
        {
            Mensaje = mensaje;
        }
    }
}
