/*
 * Declares one lookup of a named parameter returned as a string; the three codes default to -1.
 */
namespace EvvoVan.Services.Interfaces
{
    public interface IDataParamWeb
    {
        Task<string> GetParamWeb(string BBDD, string Parametro, int Empresa = -1, int Candidato = -1, int Trabajador = -1);
    }
}
