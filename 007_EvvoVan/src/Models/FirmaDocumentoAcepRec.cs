/*
 * Carries the data for an action on a document: database, company, centre, contract, document ids,
 * chosen option and reason, user, IP and file path. They are public fields, not properties, so
 * there are no accessors and no change notifications.
 */
using Microsoft.Maui.Storage;

namespace EvvoVan.Models
{
    public class FirmaDocumentoAcepRec
    {
        public string BBDD;
        public int Empresa;
        public int Centro;
        public int Contrato;
        public string Accion;
        public string IdDoc;
        public string NumDoc;
        public string Contador;
        public string Entidad;
        public string TipoEntidad;
        public string OpcionSeleccionada;
        public string MotivoSeleccionado;
        public string Usuario;
        public string IP;
        public string FechaVencRecMedico;
        public int CodigoCandidato;
        public int CodigoTrabajador;
        public string RutaArchivo;
    }
}
