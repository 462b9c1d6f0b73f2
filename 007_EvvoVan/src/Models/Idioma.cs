/*
 * Describes one language entry of a CV: row id, company, language code and name, optional
 * speaking, writing, translating and reading scores with their level texts, titles, and bilingual
 * and native flags.
 */
using Newtonsoft.Json;

namespace EvvoVan.Models
{
    public class Idioma
    {

    
        public int ID { get; set; } //ID de la fila en IdiomasCV
        public int Empresa { get; set; }
        public int Codigo { get; set; } //Codigo del idioma
        /// <summary>
        /// Newtonsoft maps this property to the JSON key "Idioma"; the C# name has to differ
        /// because a member cannot share its enclosing class's name.
        /// </summary>
        [JsonProperty(PropertyName = "Idioma")] //Codigo que tiene el idioma en Navision
        public string Idiom { get; set; }
        public string NombreIdioma { get; set; }
        /// <summary>
        /// The four scores are int?, so a missing value stays null rather than 0; the Nivel strings
        /// beside them are set on their own and are not derived from the numbers.
        /// </summary>
        public int? Habla { get; set; }
        public string NivelHabla { get; set; }
        public int? Escribe { get; set; }
        public string NivelEscribe { get; set; }
        public int? Traduce { get; set; }
        public string NivelTraduce { get; set; }
        public int? Lee { get; set; }
        public string NivelLee { get; set; }
        public string Titulos { get; set; }
        public bool Bilingue { get; set; }
        public bool Nativo { get; set; }
        public string Mensaje { get; set; }
        public Idioma()
        {
        }
        public Idioma(string mensaje)
        {
            Mensaje = mensaje;
        }

    }
}
