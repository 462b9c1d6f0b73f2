/*
 * Carries registration data: credentials, name and surnames, identifier type and number, mobile,
 * an optional CV as raw bytes with its file name, two API credential strings, and a Mensaje.
 */
namespace EvvoVan.Models.Register
{
    public class Register
    {
        public string Usuario { get; set; }
        public string Password { get; set; }
        public string Nombre { get; set; }
        public string Apellido1 { get; set; }
        public string Apellido2 { get; set; }
        public string TipoIdent { get; set; }
        public string NIF { get; set; }
        public string Movil { get; set; }
        public string NombreFicheroCV { get; set; }
        /// <summary>
        /// CV holds the file's raw bytes and is null until assigned.
        /// </summary>
        public byte[] CV { get; set; }
        public string APIUsu { get; set; }
        public string APIPWd { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public Register()
        {

        }

        /// <summary>
        /// The last argument, sms, goes into Mensaje; otherwise this matches the eight-argument
        /// overload. Neither overload sets NombreFicheroCV, CV, APIUsu or APIPWd, which stay null.
        /// </summary>
        public Register(string usu, string pass, string nombre, string ape1, string ape2, string tipo, string nif, string mov, string sms)
        {
            Usuario = usu;
            Password = pass;
            Nombre = nombre;
            Apellido1 = ape1;
            Apellido2 = ape2;
            TipoIdent = tipo;
            NIF = nif;
            Movil = mov;
            Mensaje = sms;
        }

        public Register(string usu, string pass, string nombre, string ape1, string ape2, string tipo, string nif, string mov)
        {
            Usuario = usu;
            Password = pass;
            Nombre = nombre;
            Apellido1 = ape1;
            Apellido2 = ape2;
            TipoIdent = tipo;
            NIF = nif;
            Movil = mov;
        }
        #endregion
    }
}
