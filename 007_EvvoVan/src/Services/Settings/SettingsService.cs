/*
 * Maps each user and session setting onto a typed property whose value is kept as text in a
 * key-value store, reached through the static SecureSettings.GetGeneralSettings and
 * SetGeneralSettings calls under the key constants declared below. Every getter reads its key and
 * treats null or "" as unset, returning a default chosen for that property. Otherwise it returns
 * the text as it is, or parses it as bool, int or long, or as JSON through Newtonsoft. Setters
 * turn the value into text with ToString or JsonConvert.SerializeObject and write it back. The
 * class holds no instance fields, so every read sees whatever SecureSettings currently holds.
 * LimpiarSesion is the one method: it writes reset values into most of the keys, and one
 * configuration value decides whether the database and company selection survive.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace EvvoVan.Services.Settings
{
    /// <summary>
    /// Documenta configuraciones de usuario
    /// </summary>
    public class SettingsService : ISettingsService
    {
        #region Propiedades
        /// <summary>
        /// Store keys, one for each property below; each getter and setter touches only its own
        /// key. If a string here is changed, the property looks under the new key, no longer sees
        /// what was written under the old one, and falls back to its default until it is set again.
        /// </summary>
        private const string _sessionActiva = "SessionActiva";
        private const string _modoOscuro = "ModoOscuro";
        private const string _tokenAcceso = "TokenAcceso";
        private const string _tokenNotificaciones = "TokenNotificaciones";
        private const string _muestraEmpresas = "MuestraEmpresas";
        private const string _codigoCandidato = "CodigoCandidato";
        private const string _usuario = "Usuario";
        private const string _password = "Password";
        private const string _bbdd = "BBDD";
        private const string _empresa = "Empresa";
        private const string _empresaOfertas = "EmpresaOfertas";
        private const string _trabajador = "Trabajador";
        private const string _esTrabajador = "EsTrabajador";
        private const string _emailVerificado = "EmailVerificado";
        private const string _imagenCandidato = "ImagenCandidato";
        private const string _recibeNotificaciones = "RecibeNotificaciones";
        private const string _nombreCandidato = "NombreCandidato";
        private const string _tamanyoMaximoSubida = "TamanyoMaximoSubida";
        private const string _hayContactar = "HayContactar";
        private const string _nombreContactar = "NombreContactar";
        private const string _permiteModificarTrabajador = "PermiteModificarTrabajador";
        private const string _particularidades = "Particularidades";
        private const string _estaEnChats = "EstaEnChats";
        private const string _hayNotificacionesPendientes = "HayNotificacionesPendientes";
        private const string _hayValidaPresencias = "HayValidaPresencias";
        private const string _hayPresenciasPendientesValidacion = "HayPresenciasPendientesValidacion";
        private const string _hayOfertas = "HayOfertas";
        private const string _nombreOfertas = "NombreOfertas";
        private const string _hayFirma = "HayFirma";
        private const string _hayDocumentosPendientesFirma = "HayDocumentosPendientesFirma";
        private const string _hayDocumentos = "HayDocumentos";
        private const string _ocultarNominas = "OcultarNominas";
        private const string _ocultarCertificado = "OcultarCertificado";
        private const string _hayDocumentosTrabajador = "HayDocumentosTrabajador";
        private const string _nombreOtrosModulos = "NombreOtrosModulos";
        private const string _linkOtrosModulos = "LinkOtrosModulos";
        private const string _nombreOtrosModulos2 = "NombreOtrosModulos2";
        private const string _linkOtrosModulos2 = "LinkOtrosModulos2";
        private const string _hayVestuario = "HayVestuario";
        private const string _hayIRPF = "HayIRPF";
        private const string _hayPartesProduccion = "HayPartesProduccion";
        private const string _haySolicitudesNET4 = "HaySolicitudesNET4";
        private const string _hayVideosWeb = "HayVideosWeb";
        private const string _hayPresencias = "HayPresencias";
        private const string _hayPartes = "HayPartes";
        private const string _hayFichajes = "HayFichajes";
        private const string _hayConsultaFichajes = "HayConsultaFichajes";
        private const string _hayCalendario = "HayCalendario";
        private const string _accesoDirecto2 = "AccesoDirecto2";
        private const string _accesoDirecto3 = "AccesoDirecto3";
        private const string _usaModoSeguro = "UsaModoSeguro";
        private const string _usaSeguridadWebEncriptada = "UsaSeguridadWebEncriptada";
        private const string _usaSeguridadWebEncriptadaPersonalizada = "UsaSeguridadWebEncriptadaPersonalizada";
        /// <summary>
        /// Like the password maximum key, this key text contains a non-ASCII letter, and it must
        /// match exactly for earlier stored values to be found.
        /// </summary>
        private const string _minCaracteresContraseña = "MinCaracteresContraseña";
        private const string _maxCaracteresContraseña = "MaxCaracteresContraseña";
        private const string _obligatorio = "Obligatorio";
        private const string _dejarSalirRedirectPage = "DejarSalirRedirectPage";
        private const string _asistenteFirma = "AsistenteFirma";
        private const string _usaEnvioPINFirmaViaEmail = "UsaEnvioPINFirmaViaEmail";
        private const string _movil = "Movil";
        private const string _email = "Email";
        private const string _usaFirmaPDFVisUnico = "UsaFirmaPDFVisUnico";
        private const string _usaNoPermitirFirmaFueraPlazo = "UsaNoPermitirFirmaFueraPlazo";
        private const string _diasPermitidosParaFirmarContrato = "DiasPermitidosParaFirmarContrato";
        private const string _textoRecNoObligatorio = "TextoRecNoObligatorio";
        private const string _textoRecObligatorio = "TextoRecObligatorio";
        private const string _metodoFirma = "MetodoFirma";
        private const string _metodoFirma3Visualizando = "MetodoFirma3Visualizando";
        private const string _textoUltimoRegistro = "TextoUltimoRegistro";
        private const string _mapaOfertas = "MapaOfertas";
        private const string _calendarioHoy = "CalendarioHoy";
        private const string _envioOTPSmsEmail = "EnvioOTPSmsEmail";
        private const string _pioActivado = "PIOActivado";
        private const string _solicitarCambioContra = "SolicitarCambioContra";
        private const string _abrirPorNotificacion = "AbrirPorNotificacion";
        private const string _baseDatosNotificacion = "BaseDatosNotificacion";
        private const string _empresaNotificacion = "EmpresaNotificacion";
        private const string _candidatoNotificacion = "CandidatoNotificacion";
        private const string _codigoConversacionNotificacion = "CodigoConversacionNotificacion";
        private const string _codigoMultipleNotificacion = "CodigoMultipleNotificacion";
        /// <summary>
        /// The keys for Ascendientes, Descendientes, BBDDEmpresasGuardadas and AsistenteFirma hold
        /// JSON text produced by Newtonsoft rather than a single scalar, so their stored format
        /// depends on the shape of those model classes.
        /// </summary>
        private const string _ascendientes = "Ascendientes";
        private const string _descendientes = "Descendientes";
        private const string _bBDDEmpresasGuardadas = "BBDDEmpresasGuardadas";
        private const string _esUsuarioAutorizador = "EsUsuarioAutorizador";

        /// <summary>
        /// Stored through bool.ToString(), which gives "True" or "False"; bool.Parse reads either
        /// back case-insensitively. An unset key reads as false, the same value LimpiarSesion
        /// writes, so a fresh install and a cleared session look the same here.
        /// </summary>
        public bool SessionActiva
        {
            get
            {
                string? sessionActiva = SecureSettings.GetGeneralSettings(_sessionActiva);
                // Null and "" both count as never set. Any other text that is not a boolean
                // literal, for example "1" or "yes", makes bool.Parse throw FormatException, which
                // escapes the getter to its caller.
                if (sessionActiva != null && sessionActiva != "")
                    return bool.Parse(sessionActiva);

                return false;
            }
            // The setter always writes a value, so after the first assignment the getter takes the
            // parse branch and no longer uses its default.
            set => SecureSettings.SetGeneralSettings(_sessionActiva, value.ToString());
        }
        /// <summary>
        /// LimpiarSesion never assigns this flag, so the dark-mode choice stays across logout and
        /// the next login.
        /// </summary>
        public bool ModoOscuro
        {
            get
            {
                string? modoOscuro = SecureSettings.GetGeneralSettings(_modoOscuro);
                if (modoOscuro != null && modoOscuro != "")
                    return bool.Parse(modoOscuro);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_modoOscuro, value.ToString());
        }
        /// <summary>
        /// The stored token comes back unchanged. An unset key yields "" rather than null, so
        /// callers can check it with a plain comparison to "". LimpiarSesion writes "" here on
        /// logout.
        /// </summary>
        public string TokenAcceso
        {
            get
            {
                string? tokenAcceso = SecureSettings.GetGeneralSettings(_tokenAcceso);
                if (tokenAcceso != null && tokenAcceso != "")
                    return tokenAcceso;

                return "";
            }
            // value.ToString() on a string returns the same text. Assigning null to this or any
            // other string property throws NullReferenceException before anything is written, so
            // clearing is done by assigning "", as LimpiarSesion does.
            set => SecureSettings.SetGeneralSettings(_tokenAcceso, value.ToString());
        }
        /// <summary>
        /// Set back to false on logout, which is also what an unset key reads as.
        /// </summary>
        public bool MuestraEmpresas
        {
            get
            {
                string? muestraEmpresas = SecureSettings.GetGeneralSettings(_muestraEmpresas);
                if (muestraEmpresas != null && muestraEmpresas != "")
                    return bool.Parse(muestraEmpresas);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_muestraEmpresas, value.ToString());
        }
        /// <summary>
        /// Unlike TokenAcceso, this token is not cleared by LimpiarSesion, so it remains stored
        /// from one session to the next.
        /// </summary>
        public string TokenNotificaciones
        {
            get
            {
                string? tokenNotificaciones = SecureSettings.GetGeneralSettings(_tokenNotificaciones);
                if (tokenNotificaciones != null && tokenNotificaciones != "")
                    return tokenNotificaciones;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_tokenNotificaciones, value.ToString());
        }
        /// <summary>
        /// int.Parse uses the current culture, and the setter writes int.ToString() in that same
        /// culture, so for example 1234 is stored as "1234" and read back as 1234. Text outside the
        /// int range throws OverflowException; non-numeric text throws FormatException. An unset
        /// key reads as 0, the same value the reset writes.
        /// </summary>
        public int CodigoCandidato
        {
            get
            {
                string? codigoCandidato = SecureSettings.GetGeneralSettings(_codigoCandidato);
                if (codigoCandidato != null && codigoCandidato != "")
                    return int.Parse(codigoCandidato);

                return 0;
            }
            set => SecureSettings.SetGeneralSettings(_codigoCandidato, value.ToString());
        }
        /// <summary>
        /// Plain text, "" when unset; LimpiarSesion clears it along with Password.
        /// </summary>
        public string Usuario
        {
            get
            {
                string? usuario = SecureSettings.GetGeneralSettings(_usuario);
                if (usuario != null && usuario != "")
                    return usuario;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_usuario, value.ToString());
        }
        /// <summary>
        /// Stored and returned as the same text that was assigned; this class applies no
        /// transformation of its own to it.
        /// </summary>
        public string Password
        {
            get
            {
                string? password = SecureSettings.GetGeneralSettings(_password);
                if (password != null && password != "")
                    return password;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_password, value.ToString());
        }
        /// <summary>
        /// An unset key reads as -1, but LimpiarSesion writes 0, so after a logout the getter
        /// returns 0 rather than -1; a test for -1 only matches before this key has ever been
        /// written. When the configured Particularidades is "VELTARENINTERNOS" the reset skips this
        /// key and the previous value stays.
        /// </summary>
        public int BBDD
        {
            get
            {
                string? bBDD = SecureSettings.GetGeneralSettings(_bbdd);
                // Calling ToString() on a string returns the string itself, so this is the same
                // null-or-empty test the other getters use.
                if (bBDD != null && bBDD.ToString() != "")
                    return int.Parse(bBDD);

                return -1;
            }
            set => SecureSettings.SetGeneralSettings(_bbdd, value.ToString());
        }
        /// <summary>
        /// Reads as 0 when unset. It is reset together with BBDD and, like BBDD, kept across logout
        /// under the "VELTARENINTERNOS" configuration.
        /// </summary>
        public int Empresa
        {
            get
            {
                string? empresa = SecureSettings.GetGeneralSettings(_empresa);
                if (empresa != null && empresa != "")
                    return int.Parse(empresa);

                return 0;
            }
            set => SecureSettings.SetGeneralSettings(_empresa, value.ToString());
        }
        /// <summary>
        /// Unset reads as -1, while LimpiarSesion stores 0, so a cleared session and a never-set
        /// key return different values: 0 versus -1.
        /// </summary>
        public int EmpresaOfertas
        {
            get
            {
                string? empresaOfertas = SecureSettings.GetGeneralSettings(_empresaOfertas);
                if (empresaOfertas != null && empresaOfertas != "")
                    return int.Parse(empresaOfertas);

                return -1;
            }
            set => SecureSettings.SetGeneralSettings(_empresaOfertas, value.ToString());
        }
        /// <summary>
        /// Integer code, 0 when unset and 0 after logout, so 0 is the value that means no current
        /// worker code.
        /// </summary>
        public int Trabajador
        {
            get
            {
                string? trabajador = SecureSettings.GetGeneralSettings(_trabajador);
                if (trabajador != null && trabajador != "")
                    return int.Parse(trabajador);

                return 0;
            }
            set => SecureSettings.SetGeneralSettings(_trabajador, value.ToString());
        }
        /// <summary>
        /// Boolean flag reset to false on logout, matching its unset default.
        /// </summary>
        public bool EsTrabajador
        {
            get
            {
                string? esTrabajador = SecureSettings.GetGeneralSettings(_esTrabajador);
                if (esTrabajador != null && esTrabajador != "")
                    return bool.Parse(esTrabajador);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_esTrabajador, value.ToString());
        }
        /// <summary>
        /// Same pattern as EsTrabajador: false when unset and written false by the reset.
        /// </summary>
        public bool EmailVerificado
        {
            get
            {
                string? emailVerificado = SecureSettings.GetGeneralSettings(_emailVerificado);
                if (emailVerificado != null && emailVerificado != "")
                    return bool.Parse(emailVerificado);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_emailVerificado, value.ToString());
        }
        /// <summary>
        /// This flag defaults to true when unset, yet LimpiarSesion writes false, so after a logout
        /// it reads false until something assigns it again. A fresh install and a cleared session
        /// therefore disagree here.
        /// </summary>
        public bool RecibeNotificaciones
        {
            get
            {
                string? recibeNotificaciones = SecureSettings.GetGeneralSettings(_recibeNotificaciones);
                if (recibeNotificaciones != null && recibeNotificaciones != "")
                    return bool.Parse(recibeNotificaciones);

                return true;
            }
            set => SecureSettings.SetGeneralSettings(_recibeNotificaciones, value.ToString());
        }
        /// <summary>
        /// Display text, "" when unset; cleared on logout.
        /// </summary>
        public string NombreCandidato
        {
            get
            {
                string? nombreCandidato = SecureSettings.GetGeneralSettings(_nombreCandidato);
                if (nombreCandidato != null && nombreCandidato != "")
                    return nombreCandidato;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_nombreCandidato, value.ToString());
        }
        /// <summary>
        /// Whatever text was assigned is returned unchanged, "" when unset; the reset writes "".
        /// </summary>
        public string ImagenCandidato
        {
            get
            {
                string? imagenCandidato = SecureSettings.GetGeneralSettings(_imagenCandidato);
                if (imagenCandidato != null && imagenCandidato != "")
                    return imagenCandidato;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_imagenCandidato, value.ToString());
        }
        /// <summary>
        /// A long with a default of 256000 when unset. LimpiarSesion does not touch it, so a value
        /// stored during one session keeps applying after logout. long.Parse throws FormatException
        /// on text such as "256000.5" and OverflowException beyond the long range.
        /// </summary>
        public long TamanyoMaximoSubida
        {
            get
            {
                string? tamanyoMaximoSubida = SecureSettings.GetGeneralSettings(_tamanyoMaximoSubida);
                if (tamanyoMaximoSubida != null && tamanyoMaximoSubida != "")
                    return long.Parse(tamanyoMaximoSubida);

                return 256000;
            }
            set => SecureSettings.SetGeneralSettings(_tamanyoMaximoSubida, value.ToString());
        }
        /// <summary>
        /// Paired with NombreContactar below; both are cleared on logout, the flag to false and the
        /// name to "".
        /// </summary>
        public bool HayContactar
        {
            get
            {
                string? hayContactar = SecureSettings.GetGeneralSettings(_hayContactar);
                if (hayContactar != null && hayContactar != "")
                    return bool.Parse(hayContactar);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayContactar, value.ToString());
        }
        /// <summary>
        /// Returned as stored, "" when unset.
        /// </summary>
        public string NombreContactar
        {
            get
            {
                string? nombreContactar = SecureSettings.GetGeneralSettings(_nombreContactar);
                if (nombreContactar != null && nombreContactar != "")
                    return nombreContactar;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_nombreContactar, value.ToString());
        }
        /// <summary>
        /// The feature flags from here through HayVideosWeb all read as false when unset and are
        /// written false by LimpiarSesion. HayOfertas is the one "Hay" flag that behaves
        /// differently.
        /// </summary>
        public bool HayPresencias
        {
            get
            {
                string? hayPresencias = SecureSettings.GetGeneralSettings(_hayPresencias);
                if (hayPresencias != null && hayPresencias != "")
                    return bool.Parse(hayPresencias);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayPresencias, value.ToString());
        }
        public bool HayFichajes
        {
            get
            {
                string? hayFichajes = SecureSettings.GetGeneralSettings(_hayFichajes);
                if (hayFichajes != null && hayFichajes != "")
                    return bool.Parse(hayFichajes);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayFichajes, value.ToString());
        }
        public bool HayPartes
        {
            get
            {
                string? hayPartes = SecureSettings.GetGeneralSettings(_hayPartes);
                if (hayPartes != null && hayPartes != "")
                    return bool.Parse(hayPartes);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayPartes, value.ToString());
        }
        /// <summary>
        /// The local variable name differs from the key name, but it reads the
        /// _permiteModificarTrabajador key; false when unset and after logout.
        /// </summary>
        public bool PermiteModificarTrabajador
        {
            get
            {
                string? permiteModificar = SecureSettings.GetGeneralSettings(_permiteModificarTrabajador);
                if (permiteModificar != null && permiteModificar != "")
                    return bool.Parse(permiteModificar);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_permiteModificarTrabajador, value.ToString());
        }
        /// <summary>
        /// This stored value is not the one LimpiarSesion checks. The reset reads Particularidades
        /// from the "Settings" configuration section to decide whether to keep BBDD and Empresa,
        /// and separately writes "" to this stored key.
        /// </summary>
        public string Particularidades
        {
            get
            {
                string? particularidades = SecureSettings.GetGeneralSettings(_particularidades);
                if (particularidades != null && particularidades != "")
                    return particularidades;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_particularidades, value.ToString());
        }
        /// <summary>
        /// False when unset; reset to false on logout.
        /// </summary>
        public bool EstaEnChats
        {
            get
            {
                string? estaEnChats = SecureSettings.GetGeneralSettings(_estaEnChats);
                if (estaEnChats != null && estaEnChats != "")
                    return bool.Parse(estaEnChats);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_estaEnChats, value.ToString());
        }
        /// <summary>
        /// Cleared to false by LimpiarSesion, which is also its unset value.
        /// </summary>
        public bool HayNotificacionesPendientes
        {
            get
            {
                string? hayNotificacionesPendientes = SecureSettings.GetGeneralSettings(_hayNotificacionesPendientes);
                if (hayNotificacionesPendientes != null && hayNotificacionesPendientes != "")
                    return bool.Parse(hayNotificacionesPendientes);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayNotificacionesPendientes, value.ToString());
        }
        public bool HayConsultaFichajes
        {
            get
            {
                string? hayConsultaFichajes = SecureSettings.GetGeneralSettings(_hayConsultaFichajes);
                if (hayConsultaFichajes != null && hayConsultaFichajes != "")
                    return bool.Parse(hayConsultaFichajes);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayConsultaFichajes, value.ToString());
        }
        /// <summary>
        /// Reset to false alongside HayPresenciasPendientesValidacion.
        /// </summary>
        public bool HayValidaPresencias
        {
            get
            {
                string? hayValidaPresencias = SecureSettings.GetGeneralSettings(_hayValidaPresencias);
                if (hayValidaPresencias != null && hayValidaPresencias != "")
                    return bool.Parse(hayValidaPresencias);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayValidaPresencias, value.ToString());
        }
        public bool HayPresenciasPendientesValidacion
        {
            get
            {
                string? hayPresenciasPendientesValidacion = SecureSettings.GetGeneralSettings(_hayPresenciasPendientesValidacion);
                if (hayPresenciasPendientesValidacion != null && hayPresenciasPendientesValidacion != "")
                    return bool.Parse(hayPresenciasPendientesValidacion);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayPresenciasPendientesValidacion, value.ToString());
        }
        public bool HayPartesProduccion
        {
            get
            {
                string? hayPartesProduccion = SecureSettings.GetGeneralSettings(_hayPartesProduccion);
                if (hayPartesProduccion != null && hayPartesProduccion != "")
                    return bool.Parse(hayPartesProduccion);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayPartesProduccion, value.ToString());
        }
        public bool HayCalendario
        {
            get
            {
                string? hayCalendario = SecureSettings.GetGeneralSettings(_hayCalendario);
                if (hayCalendario != null && hayCalendario != "")
                    return bool.Parse(hayCalendario);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayCalendario, value.ToString());
        }
        /// <summary>
        /// HayDocumentos, HayDocumentosPendientesFirma, HayDocumentosTrabajador and HayFirma all
        /// follow the same false-when-unset rule and are each written false on logout.
        /// </summary>
        public bool HayDocumentos
        {
            get
            {
                string? hayDocumentos = SecureSettings.GetGeneralSettings(_hayDocumentos);
                if (hayDocumentos != null && hayDocumentos != "")
                    return bool.Parse(hayDocumentos);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayDocumentos, value.ToString());
        }
        public bool HayDocumentosPendientesFirma
        {
            get
            {
                string? hayDocumentosPendientesFirma = SecureSettings.GetGeneralSettings(_hayDocumentosPendientesFirma);
                if (hayDocumentosPendientesFirma != null && hayDocumentosPendientesFirma != "")
                    return bool.Parse(hayDocumentosPendientesFirma);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayDocumentosPendientesFirma, value.ToString());
        }
        public bool HayDocumentosTrabajador
        {
            get
            {
                string? hayDocumentosTrabajador = SecureSettings.GetGeneralSettings(_hayDocumentosTrabajador);
                if (hayDocumentosTrabajador != null && hayDocumentosTrabajador != "")
                    return bool.Parse(hayDocumentosTrabajador);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayDocumentosTrabajador, value.ToString());
        }
        public bool HayFirma
        {
            get
            {
                string? hayFirma = SecureSettings.GetGeneralSettings(_hayFirma);
                if (hayFirma != null && hayFirma != "")
                    return bool.Parse(hayFirma);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayFirma, value.ToString());
        }
        public bool HayIRPF
        {
            get
            {
                string? hayIRPF = SecureSettings.GetGeneralSettings(_hayIRPF);
                if (hayIRPF != null && hayIRPF != "")
                    return bool.Parse(hayIRPF);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayIRPF, value.ToString());
        }
        public bool HayVestuario
        {
            get
            {
                string? hayVestuario = SecureSettings.GetGeneralSettings(_hayVestuario);
                if (hayVestuario != null && hayVestuario != "")
                    return bool.Parse(hayVestuario);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayVestuario, value.ToString());
        }
        /// <summary>
        /// The key name contains digits, but it is stored and read as a plain boolean like the
        /// other flags.
        /// </summary>
        public bool HaySolicitudesNET4
        {
            get
            {
                string? haySolicitudesNET4 = SecureSettings.GetGeneralSettings(_haySolicitudesNET4);
                if (haySolicitudesNET4 != null && haySolicitudesNET4 != "")
                    return bool.Parse(haySolicitudesNET4);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_haySolicitudesNET4, value.ToString());
        }
        public bool HayVideosWeb
        {
            get
            {
                string? hayVideosWeb = SecureSettings.GetGeneralSettings(_hayVideosWeb);
                if (hayVideosWeb != null && hayVideosWeb != "")
                    return bool.Parse(hayVideosWeb);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_hayVideosWeb, value.ToString());
        }
        /// <summary>
        /// Unlike the other feature flags, this one defaults to true when unset, and LimpiarSesion
        /// never assigns it. Whatever was last written stays across logout, and a never-written key
        /// reads as true.
        /// </summary>
        public bool HayOfertas
        {
            get
            {
                string? hayOfertas = SecureSettings.GetGeneralSettings(_hayOfertas);
                if (hayOfertas != null && hayOfertas != "")
                    return bool.Parse(hayOfertas);

                return true;
            }
            set => SecureSettings.SetGeneralSettings(_hayOfertas, value.ToString());
        }
        /// <summary>
        /// This getter calls GetGeneralSettings up to three times, once for each of the two checks
        /// and once more for the value it returns, instead of reading once into a local. It returns
        /// the same result as the single-read getters whenever the stored text does not change
        /// between those calls.
        /// </summary>
        public string NombreOtrosModulos
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_nombreOtrosModulos) != null && SecureSettings.GetGeneralSettings(_nombreOtrosModulos) != "")
                    return SecureSettings.GetGeneralSettings(_nombreOtrosModulos);

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_nombreOtrosModulos, value.ToString());
        }
        /// <summary>
        /// Same repeated-read shape as NombreOtrosModulos; "" when unset and "" after logout.
        /// </summary>
        public string LinkOtrosModulos
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_linkOtrosModulos) != null && SecureSettings.GetGeneralSettings(_linkOtrosModulos) != "")
                    return SecureSettings.GetGeneralSettings(_linkOtrosModulos);

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_linkOtrosModulos, value.ToString());
        }
        /// <summary>
        /// Second name slot, handled like the first; LimpiarSesion clears both names and both
        /// links.
        /// </summary>
        public string NombreOtrosModulos2
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_nombreOtrosModulos2) != null && SecureSettings.GetGeneralSettings(_nombreOtrosModulos2) != "")
                    return SecureSettings.GetGeneralSettings(_nombreOtrosModulos2);

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_nombreOtrosModulos2, value.ToString());
        }
        public string LinkOtrosModulos2
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_linkOtrosModulos2) != null && SecureSettings.GetGeneralSettings(_linkOtrosModulos2) != "")
                    return SecureSettings.GetGeneralSettings(_linkOtrosModulos2);

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_linkOtrosModulos2, value.ToString());
        }
        /// <summary>
        /// Plain text, "" when unset. LimpiarSesion leaves it untouched, just as it leaves
        /// HayOfertas.
        /// </summary>
        public string NombreOfertas
        {
            get
            {
                string? nombreOfertas = SecureSettings.GetGeneralSettings(_nombreOfertas);
                if (nombreOfertas != null && nombreOfertas != "")
                    return nombreOfertas;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_nombreOfertas, value.ToString());
        }
        /// <summary>
        /// Reads as false when the key is unset, but LimpiarSesion writes true, so after a logout
        /// this returns true even though a fresh install returns false. The getter calls
        /// GetGeneralSettings three times before parsing.
        /// </summary>
        public bool OcultarNominas
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_ocultarNominas) != null && SecureSettings.GetGeneralSettings(_ocultarNominas) != "")
                    return bool.Parse(SecureSettings.GetGeneralSettings(_ocultarNominas));

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_ocultarNominas, value.ToString());
        }
        /// <summary>
        /// Same asymmetry as OcultarNominas: unset means false, while a cleared session stores
        /// true.
        /// </summary>
        public bool OcultarCertificado
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_ocultarCertificado) != null && SecureSettings.GetGeneralSettings(_ocultarCertificado) != "")
                    return bool.Parse(SecureSettings.GetGeneralSettings(_ocultarCertificado));

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_ocultarCertificado, value.ToString());
        }

        /// <summary>
        /// Text returned as stored, reading the key up to three times like the other repeated-read
        /// getters; AccesoDirecto2 and AccesoDirecto3 are both cleared to "" on logout.
        /// </summary>
        public string AccesoDirecto2
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_accesoDirecto2) != null && SecureSettings.GetGeneralSettings(_accesoDirecto2) != "")
                    return SecureSettings.GetGeneralSettings(_accesoDirecto2);

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_accesoDirecto2, value.ToString());
        }
        public string AccesoDirecto3
        {
            get
            {
                if (SecureSettings.GetGeneralSettings(_accesoDirecto3) != null && SecureSettings.GetGeneralSettings(_accesoDirecto3) != "")
                    return SecureSettings.GetGeneralSettings(_accesoDirecto3);

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_accesoDirecto3, value.ToString());
        }
        /// <summary>
        /// The three security flags here are false when unset and all written false by
        /// LimpiarSesion.
        /// </summary>
        public bool UsaModoSeguro
        {
            get
            {
                string? usaModoSeguro = SecureSettings.GetGeneralSettings(_usaModoSeguro);
                if (usaModoSeguro != null && usaModoSeguro != "")
                    return bool.Parse(usaModoSeguro);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_usaModoSeguro, value.ToString());
        }
        public bool UsaSeguridadWebEncriptada
        {
            get
            {
                string? usaSeguridadWebEncriptada = SecureSettings.GetGeneralSettings(_usaSeguridadWebEncriptada);
                if (usaSeguridadWebEncriptada != null && usaSeguridadWebEncriptada != "")
                    return bool.Parse(usaSeguridadWebEncriptada);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_usaSeguridadWebEncriptada, value.ToString());
        }
        public bool UsaSeguridadWebEncriptadaPersonalizada
        {
            get
            {
                string? usaSeguridadWebEncriptadaPersonalizada = SecureSettings.GetGeneralSettings(_usaSeguridadWebEncriptadaPersonalizada);
                if (usaSeguridadWebEncriptadaPersonalizada != null && usaSeguridadWebEncriptadaPersonalizada != "")
                    return bool.Parse(usaSeguridadWebEncriptadaPersonalizada);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_usaSeguridadWebEncriptadaPersonalizada, value.ToString());
        }
        /// <summary>
        /// 0 when unset. Neither this minimum nor the maximum below is reset on logout, so the last
        /// stored limits remain in place.
        /// </summary>
        public int MinCaracteresContraseña
        {
            get
            {
                string? minCaracteresContraseña = SecureSettings.GetGeneralSettings(_minCaracteresContraseña);
                if (minCaracteresContraseña != null && minCaracteresContraseña != "")
                    return int.Parse(minCaracteresContraseña);

                return 0;
            }
            set => SecureSettings.SetGeneralSettings(_minCaracteresContraseña, value.ToString());
        }
        /// <summary>
        /// 0 when unset and kept across logout, like the minimum above.
        /// </summary>
        public int MaxCaracteresContraseña
        {
            get
            {
                string? maxCaracteresContraseña = SecureSettings.GetGeneralSettings(_maxCaracteresContraseña);
                if (maxCaracteresContraseña != null && maxCaracteresContraseña != "")
                    return int.Parse(maxCaracteresContraseña);

                return 0;
            }
            set => SecureSettings.SetGeneralSettings(_maxCaracteresContraseña, value.ToString());
        }
        /// <summary>
        /// False when unset; written false by the reset.
        /// </summary>
        public bool Obligatorio
        {
            get
            {
                string? obligatorio = SecureSettings.GetGeneralSettings(_obligatorio);
                if (obligatorio != null && obligatorio != "")
                    return bool.Parse(obligatorio);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_obligatorio, value.ToString());
        }
        /// <summary>
        /// False when unset and cleared on logout.
        /// </summary>
        public bool DejarSalirRedirectPage
        {
            get
            {
                string? dejarSalirRedirectPage = SecureSettings.GetGeneralSettings(_dejarSalirRedirectPage);
                if (dejarSalirRedirectPage != null && dejarSalirRedirectPage != "")
                    return bool.Parse(dejarSalirRedirectPage);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_dejarSalirRedirectPage, value.ToString());
        }
        /// <summary>
        /// Holds a serialized AsistenteFirma model. The getter returns null for an unset or empty
        /// key and otherwise deserializes with Newtonsoft; text that is not valid JSON for that
        /// type makes DeserializeObject throw an exception derived from JsonException.
        /// LimpiarSesion leaves this key as it is.
        /// </summary>
        public AsistenteFirma? AsistenteFirma
        {
            get
            {
                string? asistenteFirma = SecureSettings.GetGeneralSettings(_asistenteFirma);
                if (asistenteFirma != null && asistenteFirma != "")
                    return JsonConvert.DeserializeObject<AsistenteFirma>(asistenteFirma);

                return null;
            }

            set
            {
                // Unlike the other setters, this one removes the key first, then writes either the
                // JSON of the value or null. Assigning null therefore does not throw here, unlike
                // the string setters.
                SecureSettings.RemoveGeneralSettings(_asistenteFirma);
                SecureSettings.SetGeneralSettings(_asistenteFirma, (value != null ? JsonConvert.SerializeObject(value) : null));
            }
        }
        /// <summary>
        /// False when unset; not reset by LimpiarSesion, so it keeps its stored value across
        /// logout.
        /// </summary>
        public bool UsaEnvioPINFirmaViaEmail
        {
            get
            {
                string? usaEnvioPINFirmaViaEmail = SecureSettings.GetGeneralSettings(_usaEnvioPINFirmaViaEmail);
                if (usaEnvioPINFirmaViaEmail != null && usaEnvioPINFirmaViaEmail != "")
                    return bool.Parse(usaEnvioPINFirmaViaEmail);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_usaEnvioPINFirmaViaEmail, value.ToString());
        }
        /// <summary>
        /// Mobile and Email are plain text, "" when unset, and both are cleared to "" on logout.
        /// </summary>
        public string Movil
        {
            get
            {
                string? movil = SecureSettings.GetGeneralSettings(_movil);
                if (movil != null && movil != "")
                    return movil;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_movil, value.ToString());
        }
        public string Email
        {
            get
            {
                string? email = SecureSettings.GetGeneralSettings(_email);
                if (email != null && email != "")
                    return email;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_email, value.ToString());
        }
        /// <summary>
        /// This signature flag and the next one are false when unset and are not assigned by
        /// LimpiarSesion.
        /// </summary>
        public bool UsaFirmaPDFVisUnico
        {
            get
            {
                string? usaFirmaPDFVisUnico = SecureSettings.GetGeneralSettings(_usaFirmaPDFVisUnico);
                if (usaFirmaPDFVisUnico != null && usaFirmaPDFVisUnico != "")
                    return bool.Parse(usaFirmaPDFVisUnico);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_usaFirmaPDFVisUnico, value.ToString());
        }
        public bool UsaNoPermitirFirmaFueraPlazo
        {
            get
            {
                string? usaNoPermitirFirmaFueraPlazo = SecureSettings.GetGeneralSettings(_usaNoPermitirFirmaFueraPlazo);
                if (usaNoPermitirFirmaFueraPlazo != null && usaNoPermitirFirmaFueraPlazo != "")
                    return bool.Parse(usaNoPermitirFirmaFueraPlazo);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_usaNoPermitirFirmaFueraPlazo, value.ToString());
        }
        /// <summary>
        /// Kept as text and never parsed, so a value such as "15" comes back as the string "15"; a
        /// caller that needs a number must convert it. "" means unset. Not reset on logout.
        /// </summary>
        public string DiasPermitidosParaFirmarContrato
        {
            get
            {
                string? diasPermitidosParaFirmarContrato = SecureSettings.GetGeneralSettings(_diasPermitidosParaFirmarContrato);
                if (diasPermitidosParaFirmarContrato != null && diasPermitidosParaFirmarContrato != "")
                    return diasPermitidosParaFirmarContrato;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_diasPermitidosParaFirmarContrato, value.ToString());
        }
        /// <summary>
        /// Text for the non-mandatory case, "" when unset; LimpiarSesion leaves it and its
        /// mandatory counterpart unchanged.
        /// </summary>
        public string TextoRecNoObligatorio
        {
            get
            {
                string? textoRecNoObligatorio = SecureSettings.GetGeneralSettings(_textoRecNoObligatorio);
                if (textoRecNoObligatorio != null && textoRecNoObligatorio != "")
                    return textoRecNoObligatorio;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_textoRecNoObligatorio, value.ToString());
        }
        public string TextoRecObligatorio
        {
            get
            {
                string? textoRecObligatorio = SecureSettings.GetGeneralSettings(_textoRecObligatorio);
                if (textoRecObligatorio != null && textoRecObligatorio != "")
                    return textoRecObligatorio;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_textoRecObligatorio, value.ToString());
        }
        /// <summary>
        /// Returned as a string, with the default "1" when unset rather than "". The value is not
        /// reset on logout, so it keeps whatever was last written.
        /// </summary>
        public string MetodoFirma
        {
            get
            {
                string? metodoFirma = SecureSettings.GetGeneralSettings(_metodoFirma);
                if (metodoFirma != null && metodoFirma != "")
                    return metodoFirma;

                return "1";
            }
            set => SecureSettings.SetGeneralSettings(_metodoFirma, value.ToString());
        }
        /// <summary>
        /// False when unset and not assigned by LimpiarSesion.
        /// </summary>
        public bool MetodoFirma3Visualizando
        {
            get
            {
                string? metodoFirma3Visualizando = SecureSettings.GetGeneralSettings(_metodoFirma3Visualizando);
                if (metodoFirma3Visualizando != null && metodoFirma3Visualizando != "")
                    return bool.Parse(metodoFirma3Visualizando);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_metodoFirma3Visualizando, value.ToString());
        }
        /// <summary>
        /// Its unset default is the same text LimpiarSesion writes, so a never-set key and a
        /// cleared one read identically as "-- No disponible --".
        /// </summary>
        public string TextoUltimoRegistro
        {
            get
            {
                string? textoUltimoRegistro = SecureSettings.GetGeneralSettings(_textoUltimoRegistro);
                if (textoUltimoRegistro != null && textoUltimoRegistro != "")
                    return textoUltimoRegistro;

                return "-- No disponible --";
            }
            set => SecureSettings.SetGeneralSettings(_textoUltimoRegistro, value.ToString());
        }
        /// <summary>
        /// Defaults to "KO-No disponible", and the reset writes that same text, so an unset key and
        /// a cleared session cannot be told apart through this property.
        /// </summary>
        public string MapaOfertas
        {
            get
            {
                string? mapaOfertas = SecureSettings.GetGeneralSettings(_mapaOfertas);
                if (mapaOfertas != null && mapaOfertas != "")
                    return mapaOfertas;

                return "KO-No disponible";
            }
            set => SecureSettings.SetGeneralSettings(_mapaOfertas, value.ToString());
        }
        /// <summary>
        /// "KO" is both the unset default and the value written on logout.
        /// </summary>
        public string CalendarioHoy
        {
            get
            {
                string? calendarioHoy = SecureSettings.GetGeneralSettings(_calendarioHoy);
                if (calendarioHoy != null && calendarioHoy != "")
                    return calendarioHoy;

                return "KO";
            }
            set => SecureSettings.SetGeneralSettings(_calendarioHoy, value.ToString());
        }
        /// <summary>
        /// False when unset; LimpiarSesion does not assign it.
        /// </summary>
        public bool EnvioOTPSmsEmail
        {
            get
            {
                string? envioOTPSmsEmail = SecureSettings.GetGeneralSettings(_envioOTPSmsEmail);
                if (envioOTPSmsEmail != null && envioOTPSmsEmail != "")
                    return bool.Parse(envioOTPSmsEmail);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_envioOTPSmsEmail, value.ToString());
        }
        /// <summary>
        /// False when unset; set back to false on logout.
        /// </summary>
        public bool PIOActivado
        {
            get
            {
                string? pioActivado = SecureSettings.GetGeneralSettings(_pioActivado);
                if (pioActivado != null && pioActivado != "")
                    return bool.Parse(pioActivado);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_pioActivado, value.ToString());
        }
        /// <summary>
        /// Written false by the reset, matching its unset default.
        /// </summary>
        public bool SolicitarCambioContra
        {
            get
            {
                string? solicitarCambioContra = SecureSettings.GetGeneralSettings(_solicitarCambioContra);
                if (solicitarCambioContra != null && solicitarCambioContra != "")
                    return bool.Parse(solicitarCambioContra);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_solicitarCambioContra, value.ToString());
        }
        /// <summary>
        /// False when unset; cleared by LimpiarSesion.
        /// </summary>
        public bool AbrirPorNotificacion
        {
            get
            {
                string? abrirPorNotificacion = SecureSettings.GetGeneralSettings(_abrirPorNotificacion);
                if (abrirPorNotificacion != null && abrirPorNotificacion != "")
                    return bool.Parse(abrirPorNotificacion);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_abrirPorNotificacion, value.ToString());
        }
        /// <summary>
        /// This and the other notification fields down to CodigoMultipleNotificacion are stored as
        /// text, never parsed, return "" when unset, and are not assigned by LimpiarSesion, so they
        /// keep their last values after logout.
        /// </summary>
        public string BaseDatosNotificacion
        {
            get
            {
                string? baseDatosNotificacion = SecureSettings.GetGeneralSettings(_baseDatosNotificacion);
                if (baseDatosNotificacion != null && baseDatosNotificacion != "")
                    return baseDatosNotificacion;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_baseDatosNotificacion, value.ToString());
        }
        public string EmpresaNotificacion
        {
            get
            {
                string? empresaNotificacion = SecureSettings.GetGeneralSettings(_empresaNotificacion);
                if (empresaNotificacion != null && empresaNotificacion != "")
                    return empresaNotificacion;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_empresaNotificacion, value.ToString());
        }
        public string CandidatoNotificacion
        {
            get
            {
                string? candidatoNotificacion = SecureSettings.GetGeneralSettings(_candidatoNotificacion);
                if (candidatoNotificacion != null && candidatoNotificacion != "")
                    return candidatoNotificacion;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_candidatoNotificacion, value.ToString());
        }
        public string CodigoConversacionNotificacion
        {
            get
            {
                string? codigoConversacionNotificacion = SecureSettings.GetGeneralSettings(_codigoConversacionNotificacion);
                if (codigoConversacionNotificacion != null && codigoConversacionNotificacion != "")
                    return codigoConversacionNotificacion;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_codigoConversacionNotificacion, value.ToString());
        }
        public string CodigoMultipleNotificacion
        {
            get
            {
                string? codigoMultipleNotificacion = SecureSettings.GetGeneralSettings(_codigoMultipleNotificacion);
                if (codigoMultipleNotificacion != null && codigoMultipleNotificacion != "")
                    return codigoMultipleNotificacion;

                return "";
            }
            set => SecureSettings.SetGeneralSettings(_codigoMultipleNotificacion, value.ToString());
        }
        /// <summary>
        /// JSON list. An unset or empty key returns null, not an empty list. The setter serializes
        /// whatever it receives: an empty list is stored as "[]" and reads back as an empty list,
        /// while null is stored as the text "null", which Newtonsoft deserializes back to null.
        /// </summary>
        public List<Ascendiente> Ascendientes
        {
            get
            {
                string? ascendientes = SecureSettings.GetGeneralSettings(_ascendientes);
                // Every read parses the stored JSON again, so each call returns a new list;
                // changing that list does not update the store unless it is assigned back through
                // the setter.
                if (ascendientes != null && ascendientes != "")
                    return JsonConvert.DeserializeObject<List<Ascendiente>>(ascendientes);

                return null;
            }
            set => SecureSettings.SetGeneralSettings(_ascendientes, JsonConvert.SerializeObject(value));
        }
        /// <summary>
        /// Same storage rules as Ascendientes, using the Descendiente model.
        /// </summary>
        public List<Descendiente> Descendientes
        {
            get
            {
                string? descendientes = SecureSettings.GetGeneralSettings(_descendientes);
                if (descendientes != null && descendientes != "")
                    return JsonConvert.DeserializeObject<List<Descendiente>>(descendientes);

                return null;
            }
            set => SecureSettings.SetGeneralSettings(_descendientes, JsonConvert.SerializeObject(value));
        }
        /// <summary>
        /// JSON list of saved database and company entries, null when unset. Assigning null stores
        /// "null", which the getter turns back into null, so unset and cleared both read as null.
        /// </summary>
        public List<BBDDEmpresa>? BBDDEmpresasGuardadas
        {
            get
            {
                string? bBDDEmpresasGuardadas = SecureSettings.GetGeneralSettings(_bBDDEmpresasGuardadas);
                if (bBDDEmpresasGuardadas != null && bBDDEmpresasGuardadas != "")
                    return JsonConvert.DeserializeObject<List<BBDDEmpresa>>(bBDDEmpresasGuardadas);

                return null;
            }
            set => SecureSettings.SetGeneralSettings(_bBDDEmpresasGuardadas, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// False when unset and written false by LimpiarSesion.
        /// </summary>
        public bool EsUsuarioAutorizador
        {
            get
            {
                string? esUsuarioAutorizador = SecureSettings.GetGeneralSettings(_esUsuarioAutorizador);
                if (esUsuarioAutorizador != null && esUsuarioAutorizador != "")
                    return bool.Parse(esUsuarioAutorizador);

                return false;
            }
            set => SecureSettings.SetGeneralSettings(_esUsuarioAutorizador, value.ToString());
        }

        /// <summary>
        /// Método usado para limpiar los campos planteados para
        /// referencia de usuarios anteriores.
        /// </summary>
        public void LimpiarSesion(bool bVaciarEmpresasGuardadas = true)
        {
            // Read from the "Settings" configuration section before the try block, so a missing
            // section, which GetRequiredSection reports with an exception, reaches the caller
            // instead of being caught. Properties that this method never assigns, such as
            // ModoOscuro, TokenNotificaciones, TamanyoMaximoSubida, HayOfertas, MetodoFirma,
            // AsistenteFirma and the notification fields, keep their stored values.
            AppSettings appSettings = MauiProgram.Services.GetService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>();
            // Each assignment below is one setter call that writes one key. If any step throws,
            // the keys after it keep their old values, and the catch block does nothing with the
            // exception, so the caller receives no error.
            try
            {
                SessionActiva = false;
                TokenAcceso = "";
                MuestraEmpresas = false;
                CodigoCandidato = 0;
                Usuario = "";
                Password = "";

                // When the configured Particularidades equals "VELTARENINTERNOS", BBDD and Empresa
                // are kept across logout, so the next login starts with the same database and
                // company selected.
                if (appSettings.Particularidades != "VELTARENINTERNOS")
                {
                    // 0 is written here rather than the -1 that an unset BBDD reads as, so after
                    // this reset BBDD returns 0.
                    BBDD = 0;
                    Empresa = 0;
                }

                // Same shift as BBDD: the getter's unset default is -1, but the reset writes 0.
                EmpresaOfertas = 0;
                Trabajador = 0;
                EsTrabajador = false;
                EmailVerificado = false;
                ImagenCandidato = "";
                // Writes false even though an unset key reads as true, so notifications read as
                // off until the next assignment.
                RecibeNotificaciones = false;
                NombreCandidato = "";
                HayContactar = false;
                NombreContactar = "";
                PermiteModificarTrabajador = false;
                // Clears only the stored value; the configured value read into appSettings above
                // is unaffected and still decides the BBDD and Empresa branch on the next logout.
                Particularidades = "";
                EstaEnChats = false;
                HayNotificacionesPendientes = false;
                HayValidaPresencias = false;
                HayPresenciasPendientesValidacion = false;
                HayFirma = false;
                HayDocumentosPendientesFirma = false;
                HayDocumentos = false;
                // Boolean.Parse("true") yields true, so after logout both hide flags read true,
                // while a never-written key reads false.
                OcultarNominas = Boolean.Parse("true");
                OcultarCertificado = Boolean.Parse("true");
                HayDocumentosTrabajador = false;
                NombreOtrosModulos = "";
                LinkOtrosModulos = "";
                NombreOtrosModulos2 = "";
                LinkOtrosModulos2 = "";

                HayVestuario = false;
                HayIRPF = false;
                HayPartesProduccion = false;
                HaySolicitudesNET4 = false;
                HayVideosWeb = false;

                HayPresencias = false;
                HayPartes = false;
                HayFichajes = false;
                HayConsultaFichajes = false;
                HayCalendario = false;

                AccesoDirecto2 = "";
                AccesoDirecto3 = "";

                UsaModoSeguro = false;
                UsaSeguridadWebEncriptada = false;
                UsaSeguridadWebEncriptadaPersonalizada = false;
                Obligatorio = false;
                DejarSalirRedirectPage = false;

                Movil = "";
                Email = "";
                // These three texts match their getters' defaults exactly, so reading them after
                // the reset gives the same result as reading a key that was never set.
                TextoUltimoRegistro = "-- No disponible --";
                CalendarioHoy = "KO";
                MapaOfertas = "KO-No disponible";
                PIOActivado = false;
                SolicitarCambioContra = false;
                AbrirPorNotificacion = false;
                // Only a list that is already stored is replaced with an empty one, written as
                // "[]"; if the key is unset it stays unset. The check itself reads and
                // deserializes the stored JSON.
                if (Ascendientes != null)
                    Ascendientes = new List<Ascendiente>();
                if (Descendientes != null)
                    Descendientes = new List<Descendiente>();
                // With the default true, a stored list is overwritten with the JSON text "null",
                // which reads back as null. With false, the saved list is kept as it is.
                if (bVaciarEmpresasGuardadas)
                {
                    if (BBDDEmpresasGuardadas != null)
                        BBDDEmpresasGuardadas = null;
                }
                // Last flag cleared before the page state below.
                EsUsuarioAutorizador = false;
                // Clears Login on the page held by App.miMainPage. If miMainPage is null, this
                // throws NullReferenceException, which the empty catch absorbs; every key above
                // has already been written by then.
                App.miMainPage.Login = null;
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
