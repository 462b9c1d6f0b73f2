using EvvoVan.Helpers;
using EvvoVan.Services.Interfaces;

namespace EvvoVan.ViewModels.Otros;

/// <summary>
/// Signs a request to change the minimum IRPF % (DATOS) with a PIN sent for N4CM when the page
/// opens. Imagen1 and Imagen2 come with the page's query but this request carries no documents.
/// </summary>
public partial class FirmaCambioIRPFViewModel : FirmaSolicitudViewModel
{
	public FirmaCambioIRPFViewModel(IDataMisDatos dataMisDatos, IDataRedirect dataRedirect, IDataSolicitudesVacaciones dataSolicitud)
		: base(dataMisDatos, dataRedirect, dataSolicitud)
	{
	}

	protected override string TipoPIN => "N4CM";

	protected override string Asunto => "la solicitud de cambio de IRPF";

	protected override string Dato => "IRPF";

	protected override async Task<string> FirmarSolicitud(FuncionesGlobales fg, string sDispositivo)
	{
		var settings = App.miMainPage.SettingsService;
		return await _dataRedirect.AceptarSolicitudCambioIRPF(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato, settings.Trabajador, Solicitud.NumSolicitud.ToString(),
			Solicitud.IrpfSolicitado.ToString(), Solicitud.Ejercicio.ToString(), settings.Usuario, await fg.GetIP(), CodigoFirma.Value, sDispositivo, ClaveCertificado.Value ?? "");
	}
}
