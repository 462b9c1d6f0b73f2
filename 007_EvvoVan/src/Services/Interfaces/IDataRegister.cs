/*
 * Declares registration: synchronous user-name and NIF checks, then asynchronous user creation,
 * welcome mail, identifier types and legal texts.
 */
using EvvoVan.Models.Register;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataRegister
    {
        bool GetValidUser(string user);
        bool GetValidNIF(string nif, string tipo);
        /// <summary>
        /// BBDD is an int here, defaulting to -1 like Empresa.
        /// </summary>
        Task<string> GetEmailBienvenida(int codigo, int BBDD = -1, int Empresa = -1);
        Task<string> PostUsuarioAsync(Register register);
        Task<List<TipoIdentificador>> GetTiposNIF();
        Task<string> GetRGPD();
        Task<string> GetInfoCV();
    }
}
