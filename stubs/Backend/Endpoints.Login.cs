// Backend stand-in: login, password, company list, registration, web parameters and account settings endpoints.
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using EvvoVan.Models;
using EvvoVan.Models.Register;
using Newtonsoft.Json;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	Login LoginDe(Cuenta u, string token)
	{
		var l = JsonConvert.DeserializeObject<Login>(JsonConvert.SerializeObject(u.Modulos));
		var candi = S.Candi(u.Empresa, u.Candidato);
		var conf = S.Conf(u.BBDD, u.Empresa);
		var hoy = S.Dias(u.Empresa, u.Trabajador, DateTime.Today, DateTime.Today);
		l.Usuario = u.Usuario;
		l.Password = u.Password;
		l.Empresa = u.Empresa;
		l.EmpresaOfertas = u.Empresa;
		l.Codigo = u.Candidato;
		l.EsTrabajador = u.Trabajador > 0;
		l.Trabajador = u.Trabajador;
		l.EmailVerificado = u.EmailVerificado;
		l.SolicitarCambioContra = u.SolicitarCambioContra;
		l.BBDDLogin = u.BBDD.ToString();
		l.EmpresaLogin = u.Empresa.ToString();
		l.NombreEmpresa = conf.Nombre;
		l.TokenAcceso = token;
		l.ImagenCandidato = string.IsNullOrEmpty(u.Imagen) ? "KO" : u.Imagen;
		l.RecibeNotificaciones = u.RecibeNotificaciones;
		l.ModoOscuro = u.ModoOscuro;
		l.NombreCandidato = $"{candi?.Nombre} {candi?.Apellido1}".Trim();
		l.Particularidades ??= "";
		l.Movil = candi?.TelefMovil;
		l.Email = candi?.Email;
		l.UsaModoSeguro = conf.UsaModoSeguro;
		l.UsaSeguridadWebEncriptada = l.UsaSeguridadWebEncriptadaPersonalizada = conf.MinCaracteres > 0;
		l.MinCaracteresContraseña = conf.MinCaracteres;
		l.MaxCaracteresContraseña = conf.MaxCaracteres;
		l.UsaEnvioPINFirmaViaEmail |= conf.EnvioPINFirmaViaEmail;
		l.HayDocumentosPendientesFirma = PendientesFirma(u).Any();
		l.HayNotificacionesPendientes = S.Mensajes.Any(m => m.Empresa == u.Empresa && m.Codigo == u.Candidato && m.Emisor == "EMPRESA" && m.Estado != "L");
		l.HayPresenciasPendientesValidacion = S.Presencias.Any(p => p.Empresa == u.Empresa && p.Trabajador == u.Trabajador && u.Trabajador > 0 && p.Validado != "S");
		l.TextoUltimoRegistro = TextoRegistro(u.Empresa, u.Trabajador, l.HayFichajes, l.HayPartes);
		l.CalendarioHoy = hoy;
		l.CalendarioLocalizacion = hoy.FirstOrDefault()?.Location;
		l.MapaOfertas = Mapa(u.BBDD, u.Empresa);
		l.Redirect = Pasos(u).FirstOrDefault() ?? "";
		// The app stores the login's texts as they come (value.ToString()): none may be null.
		foreach (var texto in typeof(Login).GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(l) == null))
			texto.SetValue(l, "");
		l.Mensaje = null;
		return l;
	}

	/// <summary>The mandatory steps still pending after login, in the order the app walks them.</summary>
	List<string> Pasos(Cuenta u)
	{
		var pasos = new List<string>();
		if (!u.RGPDAceptado)
			pasos.Add("RGPD");
		if (u.Trabajador > 0 && u.Modulos.HayFirma && !u.AutorizaFD)
			pasos.Add("FIRMADIGITAL");
		if (u.Trabajador > 0 && !u.IBANComprobado)
			pasos.Add("COMPRUEBAIBAN");
		if (u.Trabajador > 0 && ObligatoriosPendientes(u.BBDD, u.Empresa, u.Trabajador).Any())
			pasos.Add("DOCUMENTOS");
		return pasos;
	}

	/// <summary>Password rules of the company: "" when valid, else a KO- text.</summary>
	string ReglasContraseña(Cuenta u, string pwd)
	{
		var conf = S.Conf(u.BBDD, u.Empresa);
		int min = conf.MinCaracteres > 0 ? conf.MinCaracteres : conf.UsaModoSeguro ? 10 : 6, max = conf.MaxCaracteres > 0 ? conf.MaxCaracteres : 12;
		if (string.IsNullOrEmpty(pwd) || pwd.Length < min || pwd.Length > max)
			return $"KO-La contraseña debe tener entre {min} y {max} caracteres.";
		if (!pwd.Any(char.IsUpper) || !pwd.Any(char.IsLower) || !pwd.Any(char.IsDigit))
			return "KO-La contraseña debe tener mayúsculas, minúsculas y números.";
		if (pwd == u.Password)
			return "KO-La contraseña nueva debe ser distinta de la actual.";
		return "";
	}

	void MapLogin(WebApplication app)
	{
		Post<Login>(app, "api/Loginapp", (c, b) =>
		{
			if (b == null)
				return new Login { Mensaje = "KO-Faltan los datos de acceso." };
			if (!string.IsNullOrEmpty(b.TokenAcceso))
			{
				var yo = S.Cuenta(b.TokenAcceso);
				return yo == null ? new Login { Mensaje = "KO-La sesión ha caducado, vuelve a iniciar sesión." } : LoginDe(yo, b.TokenAcceso);
			}
			bool multi = b.BBDDLogin == "" && b.EmpresaLogin == "";
			var plano = Store.Decrypt(b.Password ?? "");
			var cuentas = S.Usuarios.Where(u => string.Equals(u.Usuario, b.Usuario?.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
			// -1 (nothing chose the database and company) and 0 (what a log-out stores) are not given, as "".
			if (int.TryParse(b.BBDDLogin, out var bd) && int.TryParse(b.EmpresaLogin, out var em) && bd > 0 && em > 0)
				cuentas = cuentas.Where(u => u.BBDD == bd && u.Empresa == em).ToList();
			string error = cuentas.Count == 0 ? "KO-El usuario no existe." : !cuentas.Any(u => u.Password == plano) ? "KO-La contraseña no es correcta." : null;
			if (error != null)
				return multi ? new List<Login> { new() { Mensaje = error } } : new Login { Mensaje = error };
			cuentas = cuentas.Where(u => u.Password == plano).ToList();
			if (multi)
				return cuentas.Select(u => LoginDe(u, S.NuevoToken(u))).ToList();
			return LoginDe(cuentas[0], S.NuevoToken(cuentas[0]));
		});

		Get(app, "api/login", c =>
		{
			if (c.Request.Query.ContainsKey("trabajador"))
			{
				var yo = S.CuentaTrabajador(c.I("empresa"), c.I("trabajador"));
				return yo != null && PendientesFirma(yo).Any() ? "S" : "N";
			}
			var cuentas = S.Usuarios.Where(u => string.Equals(u.Usuario, c.Q("usuario").Trim(), StringComparison.OrdinalIgnoreCase)
				&& (c.Q("BBDD") == "" || u.BBDD == c.I("BBDD")) && (c.Q("Empresa") == "" || u.Empresa == c.I("Empresa"))).ToList();
			if (cuentas.Count == 0)
				return "KO;No existe ningún usuario con ese correo.";
			var temporal = "Tmp" + RandomNumberGenerator.GetInt32(100000, 1000000);
			foreach (var u in cuentas)
			{
				u.Password = temporal;
				u.SolicitarCambioContra = true;
			}
			var email = S.Candi(cuentas[0].Empresa, cuentas[0].Candidato)?.Email ?? cuentas[0].Usuario;
			S.Enviar("email", email, $"Recuperación de contraseña: tu contraseña temporal es {temporal}");
			return "OK;Se ha enviado el correo de recuperación a " + email;
		});

		Get(app, "api/GetEmpresasBBDDPorUsu", c => S.Usuarios.Where(u => string.Equals(u.Usuario, c.Q("Usu").Trim(), StringComparison.OrdinalIgnoreCase))
			.Select(u => new BBDDEmpresa
			{
				BBDD = u.BBDD, Empresa = u.Empresa, Usuario = u.Usuario, CodigoCandidato = u.Candidato,
				NombreBBDD = S.Empresas.FirstOrDefault(e => e.BBDD == u.BBDD)?.NombreBBDD, NombreEmpresa = S.Conf(u.BBDD, u.Empresa).Nombre,
			}).ToList());

		Get(app, "api/UpdatePWD", c =>
		{
			var u = S.Usuarios.FirstOrDefault(x => x.BBDD == c.I("BBDD") && x.Empresa == c.I("Empresa") && x.Candidato == c.I("Candidato"));
			if (u == null || !string.Equals(u.Usuario, c.Q("Usuario"), StringComparison.OrdinalIgnoreCase))
				return "KO-No se encuentra el usuario.";
			var pwd = Store.Decrypt(c.Q("PWD"));
			if (pwd == null)
				return "KO-La contraseña no llega cifrada correctamente.";
			var error = ReglasContraseña(u, pwd);
			if (error != "")
				return error;
			u.Password = pwd;
			u.SolicitarCambioContra = false;
			return "OK|" + S.NuevoToken(u);
		});

		Get(app, "api/ComprobarContraseña", c =>
		{
			var u = S.Usuarios.FirstOrDefault(x => x.BBDD == c.I("BBDD") && x.Empresa == c.I("Empresa") && x.Candidato == c.I("Candidato"));
			return u == null ? "KO-No se encuentra el usuario." : ReglasContraseña(u, c.Q("Contraseña"));
		});

		Get(app, "GetParamWeb", c =>
		{
			var conf = c.I("Empresa", -1) > 0 ? S.Conf(c.I("BBDD"), c.I("Empresa")) : S.Config.FirstOrDefault(x => x.BBDD == c.I("BBDD")) ?? S.Config.First();
			return conf.ParamWeb.TryGetValue(c.Q("Parametro"), out var valor) ? valor : "KO-No existe el parámetro " + c.Q("Parametro") + ".";
		});

		Get(app, "api/bbddempresa/GetBBDDEmpresa", c => new Doble(S.Empresas));

		Get(app, "api/Register/GetTiposIdentificador", c => new Doble(S.Listas["TipoIdenti"].Select(t => new TipoIdentificador(t.Codigo, t.Descripcion)).ToList()));

		Get(app, "api/Register/GetRGPD", c => S.Config.FirstOrDefault(x => x.Registro)?.ParamWeb.GetValueOrDefault("LOPD") ?? "");

		Get(app, "api/Register/GetValidUser", c =>
		{
			var usu = c.Q("usu").Trim();
			if (!MailAddress.TryCreate(usu, out _))
				return "KO-El usuario debe ser un correo electrónico válido.";
			return S.Usuarios.Any(u => string.Equals(u.Usuario, usu, StringComparison.OrdinalIgnoreCase)) ? "KO-Ya existe un usuario con ese correo." : "OK";
		});

		Get(app, "api/Register/GetNIFValido", c => NifValido(c.Q("NIF"), c.Q("TipoIden")) ? "OK" : "KO-El documento de identidad no es correcto.");

		Post<Register>(app, "api/register/PostUsuario", (c, r) =>
		{
			if (r == null || string.IsNullOrWhiteSpace(r.Usuario))
				return "KO;Faltan los datos del usuario.";
			var pwd = Store.Decrypt(r.Password ?? "");
			var nif = HttpUtility.UrlDecode(Store.Decrypt(r.NIF ?? "") ?? "");
			var movil = HttpUtility.UrlDecode(Store.Decrypt(r.Movil ?? "") ?? "");
			var conf = S.Config.FirstOrDefault(x => x.Registro) ?? S.Config.First();
			if (pwd == null)
				return "KO;La contraseña no llega cifrada correctamente.";
			if (!MailAddress.TryCreate(r.Usuario, out _) || S.Usuarios.Any(u => string.Equals(u.Usuario, r.Usuario, StringComparison.OrdinalIgnoreCase)))
				return "KO;Ya existe un usuario con ese correo o no es un correo válido.";
			if (!NifValido(nif, r.TipoIdent))
				return "KO;El documento de identidad no es correcto.";
			if (S.Candidatos.Any(x => x.Empresa == conf.Empresa && string.Equals(x.Nif, nif, StringComparison.OrdinalIgnoreCase)))
				return "KO;Ya existe un candidato con ese documento de identidad.";
			int codigo = (int)S.Candidatos.Max(x => x.Codigo) + 1;
			S.Candidatos.Add(new Candidato
			{
				Empresa = conf.Empresa, Codigo = codigo, Nombre = r.Nombre, Apellido1 = r.Apellido1, Apellido2 = r.Apellido2, Nif = nif,
				TipoIdent = int.TryParse(r.TipoIdent, out var ti) ? ti : 1, TelefMovil = movil, Email = r.Usuario.ToLowerInvariant(), Estado = "A",
			});
			var plantilla = S.Usuarios.FirstOrDefault(u => u.Empresa == conf.Empresa && u.Trabajador == 0);
			S.Usuarios.Add(new Cuenta
			{
				Usuario = r.Usuario, Password = pwd, BBDD = conf.BBDD, Empresa = conf.Empresa, Candidato = codigo, RecibeNotificaciones = true, RGPDAceptado = true,
				Modulos = plantilla?.Modulos ?? new Login { HayOfertas = true, HayContactar = true },
			});
			if (r.CV == null)
				return "OK;" + codigo;
			var texto = Pdf.Texto(r.CV);
			if (texto == null)
				return "OK;KO;" + codigo;
			S.CVs.Add(new CvSeed { Empresa = conf.Empresa, Candidato = codigo, Nombre = r.NombreFicheroCV, CV = r.CV, Texto = texto });
			return "OK;" + codigo;
		});

		Get(app, "api/Register/GetEmailBienvenidaSeguro", c => Bienvenida(S.Candi(c.I("Empresa"), c.I("Codigo"))));
		Get(app, "api/Register/GetEmailBienvenida", c => Bienvenida(S.Candidatos.FirstOrDefault(x => x.Codigo == c.I("Codigo"))));
		Get(app, "api/Register/GetInfoCV", c => S.Config.FirstOrDefault(x => x.Registro)?.ParamWeb.GetValueOrDefault("INFOCV") ?? "");

		Get(app, "api/inicio/GetModoOscuro", c => S.CuentaDe(c.I("empresa"), c.I("codigo")) is Cuenta u ? (u.ModoOscuro ? "S" : "N") : "KO");
		Get(app, "api/inicio/PutModoOscuro", c => Ajuste(c, u => u.ModoOscuro = c.Q("estado") == "S"));
		Get(app, "api/Notificaciones/putestado", c => Ajuste(c, u => u.RecibeNotificaciones = c.Q("estado") == "S"));
		Get(app, "api/Notificaciones/estado", c => S.CuentaDe(c.I("empresa"), c.I("codigo")) is Cuenta u ? (u.RecibeNotificaciones ? "S" : "N") : "KO");

		Post<Login>(app, "api/notificaciones/add", (c, b) =>
		{
			if (b == null || string.IsNullOrEmpty(c.Q("token")))
				return "KO-Faltan los datos del dispositivo.";
			var registro = $"{int.Parse(b.BBDDLogin ?? "0")}|{b.EmpresaLogin}|{b.Codigo}|{c.Q("id")}|{c.Q("so")}|{c.Q("token")}";
			S.Dispositivos.RemoveAll(d => d.StartsWith($"{int.Parse(b.BBDDLogin ?? "0")}|{b.EmpresaLogin}|{b.Codigo}|{c.Q("id")}|"));
			S.Dispositivos.Add(registro);
			return "OK";
		});

		Post(app, "api/MisDatos/DeleteUsuarioXCod", c =>
		{
			var cuentas = S.Usuarios.Where(u => u.Empresa == c.I("Empresa") && u.Candidato == c.I("CodCandidato") && (c.Q("BBDD") == "" || u.BBDD == c.I("BBDD"))).ToList();
			if (cuentas.Count == 0)
				return "KO;No existe el usuario.";
			foreach (var u in cuentas)
			{
				S.Usuarios.Remove(u);
				foreach (var t in S.Tokens.Where(t => t.Value == u.Clave).Select(t => t.Key).ToList())
					S.Tokens.Remove(t);
			}
			return "OK;Usuario eliminado.";
		});
	}

	string Ajuste(HttpContext c, Action<Cuenta> cambio)
	{
		var u = S.CuentaDe(c.I("empresa"), c.I("codigo"));
		if (u == null || (c.Q("estado") != "S" && c.Q("estado") != "N"))
			return "KO";
		cambio(u);
		return "OK";
	}

	string Bienvenida(Candidato candi)
	{
		if (candi == null)
			return "KO;No existe el candidato.";
		if (string.IsNullOrWhiteSpace(candi.Email))
			return "KO;El candidato no tiene correo electrónico.";
		S.Enviar("email", candi.Email, $"¡Bienvenid@, {candi.Nombre}! Confirma tu cuenta con el código {Store.Encrypt(candi.Email)}");
		return "OK;Correo enviado a " + candi.Email;
	}

	/// <summary>Spanish NIF (8 digits + letter) and NIE (X/Y/Z + 7 digits + letter) check letter; other identity types only need a value.</summary>
	static bool NifValido(string nif, string tipo)
	{
		nif = (nif ?? "").Trim().ToUpperInvariant();
		if (tipo != "1" && tipo != "2")
			return nif.Length > 0;
		var numero = nif.Length == 9 && "XYZ".Contains(nif[0]) ? "XYZ".IndexOf(nif[0]) + nif[1..8] : nif.Length == 9 ? nif[..8] : "";
		return numero.All(char.IsDigit) && numero.Length == 8 && "TRWAGMYFPDXBNJZSQVHLCKE"[int.Parse(numero) % 23] == nif[8];
	}
}
