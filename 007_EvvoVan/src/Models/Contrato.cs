/*
 * Data holder for a contract summary in which every field is a string, the four dates included, so
 * any date parsing or formatting happens outside this class. The one-argument constructor sets
 * only Mensaje.
 */
namespace EvvoVan.Models
{
    public class Contrato
    {
        public string EstadoCto { get; set; }
        public string TipoCto { get; set; }
        public string FechaInicio { get; set; }
        public string FechaFinPrevista { get; set; }
        public string FechaFinObligatoria { get; set; }
        public string FechaFinReal { get; set; }
        public string CausaBaja { get; set; }
        public string Puesto { get; set; }
        public string NivelSalarial { get; set; }
        public string CorreoTrabajador { get; set; }
        public string TelefonoTrabajador { get; set; }
        public string Mensaje { get; set; }

        public Contrato() { }
        
        public Contrato(string mensaje)
        {
            this.Mensaje = mensaje;
        }
    }
}
