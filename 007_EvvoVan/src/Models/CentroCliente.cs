/*
 * Plain data holder tying a company, centre and client to a code and name, with an optional
 * message. Its constructors fill different subsets: the message-only one sets just Mensaje, the
 * five-argument one leaves NombreCentro and NombreCliente null, and the seven-argument one sets
 * every property except Mensaje.
 */
namespace EvvoVan.Models
{
    public class CentroCliente
    {
        public int Empresa { get; set; }
        public int Centro { get; set; }
        public string NombreCentro { get; set; }
        public int Cliente { get; set; }
        public string NombreCliente { get; set; }
        public int Codigo { get; set; }
        public string Nombre { get; set; }
        public string Mensaje { get; set; }
        public CentroCliente() { }

        public CentroCliente(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        public CentroCliente(int empresa, int centro, int cliente, int codigo, string nombre)
        {
            Empresa = empresa;
            Centro = centro;
            Cliente = cliente;
            Codigo = codigo;
            Nombre = nombre;
        }

        public CentroCliente(int empresa, int centro, string nombrecentro, int cliente, string nombrecliente, int codigo, string nombre)
        {
            Empresa = empresa;
            Centro = centro;
            NombreCentro = nombrecentro;
            Cliente = cliente;
            NombreCliente = nombrecliente;
            Codigo = codigo;
            Nombre = nombre;
        }
    }
}
