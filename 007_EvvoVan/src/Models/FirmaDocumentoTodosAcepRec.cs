/*
 * Bundles the parameters of a request over a set of documents: database, company, centre and
 * contract codes, an action, entity and document identifiers, the chosen option and reason, user,
 * IP, a date text, and candidate and worker codes. Each value sits in a private field behind a
 * public property with no logic, so reads and writes pass straight through.
 */
namespace EvvoVan.Models {
    public class FirmaDocumentoTodosAcepRec {
	/// <summary>
	/// Integer fields default to 0 and string fields to null until their property is set, and
	/// nothing here checks their values.
	/// </summary>
	string bbdd;
	int empresa;
	int centro;
	int contrato;
	string accion;
	int rdempresa;
	int rdcentro;
	string tipoentidad;
	string entidad;
	string contador;
	string tipodocumento;
	string iddoc;
	string opcionSeleccionada;
	string motivoSeleccionado;
	string usuario;
	string ip;
	string fechavencrecmed;
	int codigocandidato;
	int codigotrabajador;

	public FirmaDocumentoTodosAcepRec() {

	}

	public string BBDD {
		get => bbdd;
		set => bbdd = value;
	}
	public int Empresa {
		get => empresa;
		set => empresa = value;
	}
	public int Centro {
		get => centro;
		set => centro = value;
	}
	public int Contrato {
		get => contrato;
		set => contrato = value;
	}
	public string Accion {
		get => accion;
		set => accion = value;
	}
	public int RdEmpresa {
		get => rdempresa;
		set => rdempresa = value;
	}
	public int RdCentro {
		get => rdcentro;
		set => rdcentro = value;
	}
	public string TipoEntidad {
		get => tipoentidad;
		set => tipoentidad = value;
	}
	public string Entidad {
		get => entidad;
		set => entidad = value;
	}
	public string Contador {
		get => contador;
		set => contador = value;
	}
	public string TipoDocumento {
		get => tipodocumento;
		set => tipodocumento = value;
	}
	public string IdDoc {
		get => iddoc;
		set => iddoc = value;
	}
	public string OpcionSeleccionada {
		get => opcionSeleccionada;
		set => opcionSeleccionada = value;
	}

	public string MotivoSeleccionado {
		get => motivoSeleccionado;
		set => motivoSeleccionado = value;
	}
	public string Usuario {
		get => usuario;
		set => usuario = value;
	}
	public string IP {
		get => ip;
		set => ip = value;
	}
	/// <summary>
	/// The property is named FechaVencRecMedico while its field is fechavencrecmed, so any code
	/// that works on public properties sees the longer name.
	/// </summary>
	public string FechaVencRecMedico {
		get => fechavencrecmed;
		set => fechavencrecmed = value;
	}
	public int CodigoCandidato {
		get => codigocandidato;
		set => codigocandidato = value;
	}
	public int CodigoTrabajador {
		get => codigotrabajador;
		set => codigotrabajador = value;
	}
}

}
