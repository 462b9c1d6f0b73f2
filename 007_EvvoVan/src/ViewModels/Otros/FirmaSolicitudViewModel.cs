using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.Otros;

/// <summary>
/// Signs a change request of the worker's data (DATOS) with a PIN sent, for the request's PIN type,
/// when the page opens. The request is saved first and deleted again when the signature is refused;
/// each kind of request signs in its own way (FirmarSolicitud).
/// </summary>
public abstract partial class FirmaSolicitudViewModel : ViewModelBase
{
	#region Services

	private IDataMisDatos _dataMisDatos;
	protected IDataRedirect _dataRedirect;
	protected IDataSolicitudesVacaciones _dataSolicitud;

	#endregion

	#region Properties

	[ObservableProperty]
	public SolicitudVacaciones solicitud;

	[ObservableProperty]
	public Documento imagen1;

	[ObservableProperty]
	public Documento imagen2;

	[ObservableProperty]
	public ValidatableObject<string> codigoFirma = new ValidatableObject<string>();

	[ObservableProperty]
	public ValidatableObject<string> claveCertificado = new ValidatableObject<string>();

	[ObservableProperty]
	public bool solicitudEnviada;

	[ObservableProperty]
	public bool firmaAvanzada;

	[ObservableProperty]
	public string texto;

	[ObservableProperty]
	public string mensajeAccion;

	[ObservableProperty]
	public string mensaje;

	#endregion Properties

	/// <summary>The PIN's type of this request ("N4CM").</summary>
	protected abstract string TipoPIN { get; }

	/// <summary>What is signed, in the messages ("la solicitud de cambio de IRPF").</summary>
	protected abstract string Asunto { get; }

	/// <summary>The data the request changes, in the success message ("IRPF").</summary>
	protected abstract string Dato { get; }

	/// <summary>Signs the saved request with the PIN and the certificate's password; "OK" when signed.</summary>
	protected abstract Task<string> FirmarSolicitud(FuncionesGlobales fg, string sDispositivo);

	protected FirmaSolicitudViewModel(IDataMisDatos dataMisDatos, IDataRedirect dataRedirect, IDataSolicitudesVacaciones dataSolicitud)
	{
		try
		{
			_dataMisDatos = dataMisDatos;
			_dataRedirect = dataRedirect;
			_dataSolicitud = dataSolicitud;
			MensajeAccion = "Un segundo...";
			LoadDatos();
		}
		catch (Exception ex)
		{
		}
	}

	#region Events and Commands

	public async void LoadDatos()
	{
		if (IsBusy)
		{
			return;
		}
		try
		{
			IsBusy = true;
			var settings = App.miMainPage.SettingsService;
			FuncionesGlobales fg = new FuncionesGlobales();

			// The request page sends the request here unsigned; the signing PIN is asked for now.
			string retorno = await _dataRedirect.GenerarEnviarPIN(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato, settings.Trabajador, TipoPIN, settings.Usuario, await fg.GetIP());
			if (retorno.StartsWith("KOK"))
			{
				await App.miMainPage.DisplayAlert("Información", retorno.Replace("KOK-", ""), "Aceptar");
			}
			else if (retorno != "OK")
			{
				await App.miMainPage.DisplayAlert("¡Atención!", retorno.Replace("KO-", ""), "Ok");
			}
			FirmaAvanzada = await _dataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(settings.BBDD.ToString(), settings.Empresa, settings.CodigoCandidato);
			bool enviarPINviaEmail = await _dataMisDatos.GetEnvioPINFirmaViaEmail(settings.BBDD.ToString(), settings.Empresa);

			// The same wording as the other signing pages: the channel the PIN went by, and the
			// certificate password only with advanced signing.
			Texto = "A continuación, introduce el PIN de firma, que se te ha enviado por " + (settings.EnvioOTPSmsEmail == true ? "E-Mail/SMS" : (enviarPINviaEmail == true ? "E-Mail" : "SMS")) + (FirmaAvanzada == true ? ", y la contraseña del Certificado:" : ":");
		}
		catch (Exception ex)
		{
		}
		finally
		{
			IsBusy = false;
			MensajeAccion = "Un segundo...";
		}
	}

	[RelayCommand]
	private async Task NuevoCertificado()
	{
		try
		{
			await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageNuevoCertificado.PageRoute, null, true, false);
		}
		catch (Exception ex)
		{
		}
	}

	[RelayCommand]
	private async Task Enviar()
	{
		FuncionesGlobales fg = new FuncionesGlobales();

		if (IsBusy)
			return;
		try
		{
			MensajeAccion = "Firmando " + Asunto + "...";
			IsBusy = true;

			if (Validar() == false)
			{
				await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido firmar. ¡Rellena todos los campos!", "Ok");
				return;
			}

			// The request is saved first: its number ("OK-125") ties the documents and the
			// signature to it.
			string sResult = await _dataSolicitud.InsertSolicitud(Solicitud);
			if (sResult.StartsWith("KO"))
			{
				await App.miMainPage.DisplayAlert("¡Atención!", sResult.Replace("KO-", ""), "Aceptar");
				return;
			}
			Solicitud.NumSolicitud = Convert.ToInt32(sResult.Split('-')[1]);

			string sDispositivo = Microsoft.Maui.Devices.DeviceInfo.Manufacturer.ToUpper() + " " + Microsoft.Maui.Devices.DeviceInfo.Model + " (v" + Microsoft.Maui.Devices.DeviceInfo.VersionString + ")";
			sResult = await FirmarSolicitud(fg, sDispositivo);

			// A refused signature leaves no unsigned change request on file.
			if (sResult != "OK")
			{
				await _dataSolicitud.DeleteSolicitud(Solicitud);
				await App.miMainPage.DisplayAlert("Información", "No se ha podido firmar " + Asunto + ". " + sResult.Replace("KO-", ""), "Aceptar");
				await App.miMainPage.NavigationService.PopAsync();
				return;
			}

			// Approvers are recorded only after the signature succeeds.
			await _dataSolicitud.InsertAutorizadores(Solicitud);

			Mensaje = "¡Solicitud de cambio de " + Dato + " firmada y enviada correctamente!";
			SolicitudEnviada = true;
		}
		catch (Exception ex)
		{
		}
		finally
		{
			IsBusy = false;
			MensajeAccion = "Un segundo...";
		}
	}

	[RelayCommand]
	public async Task Cancelar()
	{
		try
		{
			// Once signed, the request form below has done its work and goes too, so the user
			// lands on the list that now holds the request.
			if (SolicitudEnviada == true)
			{
				App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
			}
			await App.miMainPage.NavigationService.PopAsync();
		}
		catch (Exception ex)
		{
		}
	}

	[RelayCommand]
	private void ValidatePIN()
	{
		try
		{
			CodigoFirma.IsValid = true;
			CodigoFirma.Error = "";
			CodigoFirma.HelpText = "";

			if (string.IsNullOrWhiteSpace(CodigoFirma.Value))
			{
				CodigoFirma.IsValid = false;
				CodigoFirma.Error = "El código de firma no puede estar en blanco";
				CodigoFirma.HelpText = "Pulsa el icono para ver más detalles";
			}
		}
		catch (Exception ex)
		{
		}
	}

	[RelayCommand]
	private void ValidateClave()
	{
		try
		{
			ClaveCertificado.IsValid = true;
			ClaveCertificado.Error = "";
			ClaveCertificado.HelpText = "";

			if (FirmaAvanzada == true && string.IsNullOrWhiteSpace(ClaveCertificado.Value))
			{
				ClaveCertificado.IsValid = false;
				ClaveCertificado.Error = "Introduce la clave del certificado.";
				ClaveCertificado.HelpText = "Pulsa el icono para ver más detalles";
			}
		}
		catch (Exception ex)
		{
		}
	}

	public bool Validar()
	{
		ValidatePIN();
		ValidateClave();

		return CodigoFirma.IsValid && ClaveCertificado.IsValid;
	}
	#endregion Events and Commands
}
