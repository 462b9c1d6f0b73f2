/*
 * Data holder for a client within a company and centre, with an optional message. The
 * four-argument constructor sets everything except Mensaje, and the message-only one sets only
 * Mensaje.
 */
namespace EvvoVan.Models
{
    public class Cliente
    {
        public int Empresa { get; set; }
        public int Centro { get; set; }
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public string Mensaje { get; set; }

        public Cliente() { }

        public Cliente(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        public Cliente(int empresa, int centro, int codigo, string nombre)
        {
            Empresa = empresa;
            Centro = centro;
            Codigo = codigo;
            Nombre = nombre;
        }
    }
}
