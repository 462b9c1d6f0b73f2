/*
 * Plain model pairing a database and a company, each by number and name, with a user, token and
 * selection flags.
 */
namespace EvvoVan.Models;

public class BBDDEmpresa
{
    public int BBDD { get; set; }
    public string? NombreBBDD { get; set; }

    public int Empresa { get; set; }
    public string? NombreEmpresa { get; set; }

    public string? UrlWebPeldeZa { get; set; }

    public string? Usuario { get; set; }   
    
    public string? TokenUsuario { get; set; }


    public string? Mensaje { get; set; }

    public bool SesionActual { get; set; }

    public bool Seleccionado { get; set; }

    public int CodigoCandidato { get; set; }
}
