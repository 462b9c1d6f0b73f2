/*
 * Declares the login contract: authenticating a user, recovering the email, saving session state,
 * changing and checking passwords, and listing the BBDDEmpresa entries for a user.
 */
using EvvoVan.Models;
using EvvoVan.Models.Register;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataLogin
    {
        /// <summary>
        /// Returns object rather than a typed result, so callers must check the runtime type; token
        /// and tokenSource are optional.
        /// </summary>
        Task<object> GetLoginAsync(string usu, string pass, string token = "", CancellationTokenSource tokenSource = default);
        Task<string> GetEmailRecuperaciónAsync(string usu, bool bMultilogin = false, string sBaseDatos = "", string sEmpresa = "");
        /// <summary>
        /// The only synchronous member; the session stays active by default and ModoOscuro is false
        /// unless set.
        /// </summary>
        void GuardarDatosSesion(Login login, bool MantenerSesionActiva = true, bool ModoOscuro = false);
        Task<string> UpdatePWD(string BBDD, int Empresa, int Candidato, string Usuario, string PWD);
        Task<string> ComprobarContraseña(string BBDD, int Empresa, int Candidato, string Usuario, string Contraseña);
        Task<List<BBDDEmpresa>> GetEmpresasBBDDPorUsu(string usuario);
    }
}
