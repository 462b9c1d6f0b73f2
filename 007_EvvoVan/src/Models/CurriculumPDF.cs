/*
 * Holds a CV as a name, its raw bytes and a text form, plus a message. The three-argument
 * constructor stores the given byte-array reference as it is.
 */
namespace EvvoVan.Models
{
    public class CurriculumPDF
    {
        public string Nombre { get; set; }
        public byte[] CV { get; set; }
        public string TextoCV { get; set; }
        public string Mensaje { get; set; }

        public CurriculumPDF() { }

        public CurriculumPDF(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        public CurriculumPDF(string nombre, byte[] cv, string textocv)
        {
            Nombre = nombre;
            CV = cv;
            TextoCV = textocv;
        }
    }
}
