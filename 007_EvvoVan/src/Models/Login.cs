/*
 * Holds what a login returns for a user: credentials, company and worker codes, workplace texts,
 * and a long set of flags and names that switch application modules on or off. The constructors
 * fill only identity fields, in different combinations. Module flags, texts and the nested objects
 * AsistenteFirma, MapaOfertas and CalendarioHoy keep their defaults until they are set one by one
 * or by a deserializer.
 */
using System;
using System.Collections.Generic;

namespace EvvoVan.Models {
    public class Login {


        public string WeakReference { get; set; }
        public string Usuario { get; set; }
        public string Password { get; set; }
        public int Empresa { get; set; }
        public int EmpresaOfertas { get; set; }
        /// <summary>
        /// Codigo is a long, unlike the int Empresa and Trabajador, so copying it into an int field
        /// needs an explicit cast.
        /// </summary>
        public long Codigo { get; set; } //Codigo del trabajador
        public string Direccion_CenCli { get; set; }
        public string Puesto { get; set; }
        public string Horario { get; set; }
        public string Nombre_Cliente { get; set; }
        public string TipoCaptura { get; set; }
        public bool EsTrabajador { get; set; }
        public bool EmailVerificado { get; set; }
        public bool SolicitarCambioContra { get; set; }
        public string Mensaje { get; set; }
        public int EmpresaCandidato { get; set; }
        public string NombreEmpresa { get; set; }
        public string EmpresaLogin { get; set; }
        public string BBDDLogin { get; set; }
        /// <summary>
        /// Trabajador is a separate int from Codigo, and no constructor assigns it.
        /// </summary>
        public int Trabajador { get; set; }
        public bool Especialistas { get; set; }
        public string MuestraEmpresas { get; set; }
        public string TokenAcceso { get; set; }
        public string ImagenCandidato { get; set; }
        public bool RecibeNotificaciones { get; set; } //Variable que indica si el usuario puede recibir notificaciones para poder activar o desactivar el switch en MenuPage
        public string NombreCandidato { get; set; } //Nombre y PrimerApellido del candidato
        public long TamanyoMaximoSubida { get; set; } //Tamaño máximo, en MB, que puede tener el fichero subido por el trabajador.
        public bool PermiteModificarTrabajador { get; set; } //Indica si el trabajador puede realizar cambios en sus datos.
        public string Particularidades { get; set; }
        public bool HayContactar { get; set; }
        public string NombreContactar { get; set; }
        public bool HayOfertas { get; set; }
        public string NombreOfertas { get; set; }
        public bool HayDocumentosPendientesFirma { get; set; }
        public bool HayFirma { get; set; }
        public bool HayDocumentos { get; set; }
        public bool OcultarNominas { get; set; }
        public bool OcultarCertificado { get; set; }
        public bool HayDocumentosTrabajador { get; set; }
        public string NombreOtrosModulos { get; set; }
        public string LinkOtrosModulos { get; set; }
        public string NombreOtrosModulos2 { get; set; }
        public string LinkOtrosModulos2 { get; set; }
        public bool HayVestuario { get; set; }
        public bool HayIRPF { get; set; }
        public bool HayPartesProduccion { get; set; }
        public bool HaySolicitudesNET4 { get; set; }
        public bool HayVideosWeb { get; set; }
        public bool HayPresencias { get; set; }
        public bool HayPartes { get; set; }
        public bool HayFichajes { get; set; }
        public bool HayConsultaFichajes { get; set; }
        public bool HayValidaPresencias { get; set; }
        public bool HayNotificacionesPendientes { get; set; }
        public bool HayCalendario { get; set; }
        public string AccesoDirecto2 { get; set; }
        public string AccesoDirecto3 { get; set; }
        public bool UsaModoSeguro { get; set; }
        public bool UsaSeguridadWebEncriptada { get; set; }
        public bool UsaSeguridadWebEncriptadaPersonalizada { get; set; }
        /// <summary>
        /// Both limits are 0 unless delivered, and this class does not check that the minimum stays
        /// at or below the maximum.
        /// </summary>
        public int MinCaracteresContraseña { get; set; }
        public int MaxCaracteresContraseña { get; set; }
        /// <summary>
        /// AsistenteFirma, MapaOfertas and CalendarioHoy are reference types that stay null until
        /// assigned, so readers must test for null before using them.
        /// </summary>
        public AsistenteFirma AsistenteFirma { get; set; }
        public bool UsaEnvioPINFirmaViaEmail { get; set; }
        public string Movil { get; set; }
        public string Email { get; set; }
        public bool UsaFirmaPDFVisUnico { get; set; } //Indica si el contrato se muestra en un PDF o se muestran cada una de las secciones
        public bool UsaNoPermitirFirmaFueraPlazo { get; set; }
        /// <summary>
        /// The allowed number of days is held as a string, so any date arithmetic with it needs
        /// parsing first.
        /// </summary>
        public string DiasPermitidosParaFirmarContrato { get; set; }
        public string TextoRecNoObligatorio { get; set; }
        public string TextoRecObligatorio { get; set; }
        public string MetodoFirma { get; set; }
        public bool ModoOscuro { get; set; }
        public bool MetodoFirma3Visualizando { get; set; }
        public string TextoUltimoRegistro { get; set; }
        public MapaOfertas MapaOfertas { get; set; }
        public List<Calendario> CalendarioHoy { get; set; }
        public bool EnvioOTPSmsEmail { get; set; }
        public bool PIOActivado { get; set; }
        public string CalendarioLocalizacion { get; set; }
		public string Redirect { get; set; }
        public bool HayPresenciasPendientesValidacion { get; set; }

        /// <summary>
        /// Leaves every string and object null, every number 0 and every flag false, so a
        /// deserializer can start from it and fill in only the keys it receives.
        /// </summary>
        public Login()
        {
        }
        /// <summary>
        /// Sets only Usuario; Password, Empresa and Codigo keep their defaults.
        /// </summary>
        public Login(string usuario)
        {
            Usuario = usuario;
        }

        /// <summary>
        /// Sets Usuario and Password; Empresa and Codigo stay 0.
        /// </summary>
        public Login(string usuario, string password)
        {
            Usuario = usuario;
            Password = password;
        }

        /// <summary>
        /// Sets Usuario and the long worker code; Password stays null.
        /// </summary>
        public Login(string usuario, long cod)
        {
            Usuario = usuario;
            Codigo = cod;
        }

        /// <summary>
        /// Sets the five basic identity values plus EmailVerificado. The next overload does the
        /// same but leaves EmailVerificado false.
        /// </summary>
        public Login(string usuario, string pass, int emp, long cod, bool esTrab, bool emailverificado)
        {
            Usuario = usuario;
            Password = pass;
            Empresa = emp;
            Codigo = cod;
            EsTrabajador = esTrab;
            EmailVerificado = emailverificado;
        }

        public Login(string usuario, string pass, int emp, long cod, bool esTrab)
        {
            Usuario = usuario;
            Password = pass;
            Empresa = emp;
            Codigo = cod;
            EsTrabajador = esTrab;
        }

        /// <summary>
        /// Unlike the overloads after it, this one takes no company, so Empresa stays 0. The sms
        /// argument goes into Mensaje. Its six string arguments must be passed in exact order
        /// (address, post, schedule, client, message, capture type), because the compiler cannot
        /// catch a swap between strings.
        /// </summary>
        public Login(string usuario, long cod, string direccion_CenCli, string puesto, string horario, string nombre_Cliente, string sms, string tipocap, bool estrab, bool emailverifica)
        {
            Usuario = usuario;
            Codigo = cod;
            Direccion_CenCli = direccion_CenCli;
            Puesto = puesto;
            Horario = horario;
            Nombre_Cliente = nombre_Cliente;
            TipoCaptura = tipocap;
            EsTrabajador = estrab;
            EmailVerificado = emailverifica;
            Mensaje = sms;
        }

        /// <summary>
        /// Makes the same assignments as the previous overload and also stores emp in Empresa.
        /// Password stays null here and in the overload after it.
        /// </summary>
        public Login(string usuario, int emp, long cod, string direccion_CenCli, string puesto, string horario, string nombre_Cliente, string sms, string tipocap, bool estrab, bool emailverifica)
        {
            Usuario = usuario;
            Codigo = cod;
            Direccion_CenCli = direccion_CenCli;
            Puesto = puesto;
            Horario = horario;
            Nombre_Cliente = nombre_Cliente;
            TipoCaptura = tipocap;
            EsTrabajador = estrab;
            Mensaje = sms;
            Empresa = emp;
            EmailVerificado = emailverifica;
        }

        /// <summary>
        /// Makes the same assignments as the previous overload and also sets SolicitarCambioContra
        /// from the last argument.
        /// </summary>
        public Login (string usuario, int emp, long cod, string direccion_CenCli, string puesto,string horario, string nombre_Cliente,
                        string sms, string tipocap, bool estrab, bool emailverifica, bool solicitarcambio)
        {
            Usuario = usuario;
            Codigo = cod;
            Direccion_CenCli = direccion_CenCli;
            Puesto = puesto;
            Horario = horario;
            Nombre_Cliente = nombre_Cliente;
            TipoCaptura = tipocap;
            EsTrabajador = estrab;
            Mensaje = sms;
            Empresa = emp;
            EmailVerificado = emailverifica;
            SolicitarCambioContra = solicitarcambio;
        }
    }
}
