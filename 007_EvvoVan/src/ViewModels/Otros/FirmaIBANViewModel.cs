using System.Collections.ObjectModel;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;

namespace EvvoVan.ViewModels.Otros;

/// <summary>
/// Signs a request to change the IBAN (DATOS) with a PIN sent for N4IF when the page opens.
/// The holder's document (Imagen1, or Imagen2 when the worker is not the holder) is saved with the
/// request before it is signed.
/// </summary>
public partial class FirmaIBANViewModel : FirmaSolicitudViewModel
{
	public FirmaIBANViewModel(IDataMisDatos dataMisDatos, IDataRedirect dataRedirect, IDataSolicitudesVacaciones dataSolicitud)
		: base(dataMisDatos, dataRedirect, dataSolicitud)
	{
	}

	protected override string TipoPIN => "N4IF";

	protected override string Asunto => "el cambio de IBAN";

	protected override string Dato => "IBAN";

	protected override async Task<string> FirmarSolicitud(FuncionesGlobales fg, string sDispositivo)
	{
		var settings = App.miMainPage.SettingsService;
		var documentos = new ObservableCollection<Documento>(new[] { Imagen1, Imagen2 }.Where(d => d != null));
		if (documentos.Count > 0)
		{
			string sResult = await _dataSolicitud.InsertDocuCambioIBAN(Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud, Solicitud.Trabajador, documentos);
			if (sResult.StartsWith("KO"))
				return sResult;
		}
		return await _dataRedirect.AceptarComprobacionIBAN(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato, settings.Trabajador, settings.Usuario,
			await fg.GetIP(), CodigoFirma.Value, sDispositivo, ClaveCertificado.Value ?? "", Solicitud.IBAN);
	}
}
