namespace EvvoVan.Models.CustomModels
{
    /// <summary>
    /// One chat message (or, from the chats list, the last message of a conversation). Emisor is
    /// "TRABAJADOR" or "EMPRESA"; Estado "E" sent, "L" read.
    /// </summary>
    public class SMS
    {
        public string BBDD { get; set; }
        public int Empresa { get; set; }
        public int Codigo { get; set; }
        public int CodigoConversacion { get; set; }
        public int CodigoMultiple { get; set; }
        public int CPD { get; set; }
        public int Centro { get; set; }
        public int CentroCliente { get; set; }
        public int CentroContrato { get; set; }
        public int Cliente { get; set; }
        public int Contrato { get; set; }
        public int Cuadrilla { get; set; }
        public int NumRemesa { get; set; }
        public int Peticion { get; set; }
        public string Tipo { get; set; }
        public string Usuario { get; set; }
        public string NombreUsuarioNET4 { get; set; }
        public string Emisor { get; set; }
        public string Estado { get; set; }
        public string Titulo { get; set; }
        public string Texto { get; set; }
        public string TextoExtendido { get; set; }
        public string NumPendientes { get; set; }
        public DateTime Fecha { get; set; }
        public DateTime FechaEstado { get; set; }

        public SMS()
        {
        }
    }
}
