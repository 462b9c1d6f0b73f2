/*
 * Plain candidate record with identity, address, contact, licence and payroll fields. It has three
 * constructors: an empty one, a message-only one, and a full positional one that copies each
 * argument into the matching property.
 */
namespace EvvoVan.Models
{
    public class Candidato
    {

        public int Empresa { get; set; }
        public long Codigo { get; set; }
        /// <summary>
        /// Nullable here, but the full constructor takes a plain long, so that path always stores a
        /// value, zero included.
        /// </summary>
        public long? CodigoTrabajador { get; set; }
        public string? Apellido1 { get; set; }
        public string? Apellido2 { get; set; }
        public string? Nombre { get; set; }
        public string? Calle { get; set; }
        public string? Numero { get; set; }
        public string? Puerta { get; set; }
        public string? Poblacion { get; set; }
        public string? CodPostal { get; set; }
        public string? Provincia { get; set; }
        public string? Telefono { get; set; }
        public string? Nif { get; set; }
        /// <summary>
        /// FechaNac is the only date and may be null.
        /// </summary>
        public DateTime? FechaNac { get; set; }
        public string? LugarNac { get; set; }
        public string? Sexo { get; set; }
        public string? Estado { get; set; }
        /// <summary>
        /// TipoIdent and the other int codes default to 0 when unset.
        /// </summary>
        public int TipoIdent { get; set; }
        public string? TelefMovil { get; set; }
        public string? Email { get; set; }
        public int Centro { get; set; }
        public string? Pais { get; set; }
        public string? Nacionalidad { get; set; }
        /// <summary>
        /// Six licence flags, each passed separately to the full constructor in this order.
        /// </summary>
        public bool CarnetA { get; set; }
        public bool CarnetB { get; set; }
        public bool CarnetC { get; set; }
        public bool CarnetD { get; set; }
        public bool CarnetE { get; set; }
        public bool CarnetBTP { get; set; }
        public string? ObservacionWeb { get; set; }
        public string? VehiculoPropio { get; set; }
        public int Municipio { get; set; }
        public int NivFormativo { get; set; }
        /// <summary>
        /// NumSS and IBAN are nullable properties, yet the full constructor's numss and iban
        /// parameters are declared non-nullable.
        /// </summary>
        public string? NumSS { get; set; }
        public string? IBAN { get; set; }
        public bool AceptaFD { get; set; }
        /// <summary>
        /// These two flags are not constructor parameters and stay false unless set afterwards;
        /// Mensaje likewise stays null on the full path.
        /// </summary>
        public bool TieneContratosActivos { get; set; }
        public bool TieneNominasCalculadas { get; set; }
        public string? Sigla { get; set; }
        public string? Mensaje { get; set; }

        public Candidato() { }

        /// <summary>
        /// Leaves every field but Mensaje at its default: zero codes, null strings, false flags.
        /// </summary>
        public Candidato(string mensaje)
        {
            Mensaje = mensaje;
        }

        /// <summary>
        /// Arguments are positional and many neighbours share a type, such as six bools and runs of
        /// strings, so swapping two still compiles but stores values in the wrong properties.
        /// </summary>
        public Candidato(int empresa, long codigo, long codigotrabajador,
            string? apellido1, string? apellido2, string? nombre,
            string? calle, string? numero, string? puerta, string? poblacion, string? codPostal, string? provincia,
            string? telefono, string? nif, DateTime? fechaNac, string? lugarNac, string? sexo, string? estado, int tipoIdent,
            string? telefMovil, string? email, int centro, string? pais, string? nacionalidad,
            bool carnetA, bool carnetB, bool carnetC, bool carnetD, bool carnetE, bool carnetBTP,
            string? observacionWeb, string? vehiculoPropio, int municipio, int nivFormativo, string numss, string iban, bool aceptafd,
            string? sigla)
        {
 
            Empresa = empresa;
            Codigo = codigo;
            CodigoTrabajador = codigotrabajador;
            Apellido1 = apellido1;
            Apellido2 = apellido2;
            Nombre = nombre;
            Calle = calle;
            Numero = numero;
            Puerta = puerta;
            Poblacion = poblacion;
            CodPostal = codPostal;
            Provincia = provincia;
            Telefono = telefono;
            Nif = nif;
            FechaNac = fechaNac;
            LugarNac = lugarNac;
            Sexo = sexo;
            Estado = estado;
            TipoIdent = tipoIdent;
            TelefMovil = telefMovil;
            Email = email;
            Centro = centro;
            Pais = pais;
            Nacionalidad = nacionalidad;
            CarnetA = carnetA;
            CarnetB = carnetB;
            CarnetC = carnetC;
            CarnetD = carnetD;
            CarnetE = carnetE;
            CarnetBTP = carnetBTP;
            ObservacionWeb = observacionWeb;
            VehiculoPropio = vehiculoPropio;
            Municipio = municipio;
            NivFormativo = nivFormativo;
            NumSS = numss;
            IBAN = iban;
            AceptaFD = aceptafd;
            Sigla = sigla;
        }

    }
}
