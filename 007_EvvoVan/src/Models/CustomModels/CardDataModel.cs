/*
 * Holds the fields of one offer card: company, centre and offer codes, a private-offer flag, and
 * title, place, vacancy, schedule and description texts. It also records whether the user is
 * signed up, with signup and end dates. The message overload sets only Mensaje and leaves every
 * other property at its default.
 */
namespace EvvoVan.Models.CustomModels
{
    public class CardDataModel
    {
        public int Empresa { get; set; }
        public int Centro { get; set; }
        public int Oferta { get; set; }
        public bool EsOfertaPrivada { get; set; }
        public string Titulo { get; set; }
        public string Poblacion { get; set; }
        public string Provincia { get; set; }
        /// <summary>
        /// FechaPublicacion, FechaInscripcion and FechaFinReal are strings, so sorting or comparing
        /// them as dates needs parsing first.
        /// </summary>
        public string FechaPublicacion { get; set; }
        public string Vacantes { get; set; }
        public string Horario { get; set; }
        public string Descripcion { get; set; }
        public string Id { get; set; }
        public bool EstaApuntado { get; set; }
        public string FechaInscripcion { get; set; }
        public string FechaFinReal { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public CardDataModel()
        {

        }

        public CardDataModel(string mensaje)
        {
            Mensaje = mensaje;
        }
    }


        #endregion
    }
