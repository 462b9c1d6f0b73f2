/*
 * Drives the screen where a worker signs the IRPF model 145 with a PIN, plus a certificate
 * password when the worker has advanced digital signature. Construction starts LoadDatos, which
 * asks the data service whether the worker has advanced signature and how PINs are sent, then
 * builds the instruction text. Enviar validates the fields and sends them to UpdateDatosIRPF along
 * with DatosIRPF, the device IP and session values from settings. Cancelar's route depends on
 * whether signing succeeded and on the Obligatorio setting. IsBusy and MensajeAccion report
 * progress to the view.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using EvvoVan.Models;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using Microsoft.Maui.Controls;
using EvvoVan.Services.Navigation;
using EvvoVan.Services.Settings;
using EvvoVan.Services.Dialog;
using EvvoVan.Helpers;
using CommunityToolkit.Maui.Views;
using EvvoVan.Services.Interfaces;
using System.Threading.Tasks;

namespace EvvoVan.ViewModels.Otros;

public partial class FirmaIRPFViewModel : ViewModelBase
{
	#region Services

	/// <summary>
	/// Created in the constructor, not injected; supplies BBDD, Empresa, CodigoCandidato and the
	/// other session values passed to every data call.
	/// </summary>
	private ISettingsService settingsService;
	private IDataMisDatos _dataMisDatos;

	#endregion

	#region Properties

	/// <summary>
	/// Enviar passes this to UpdateDatosIRPF and writes its Mensaje, so it is expected to be set
	/// before that command runs.
	/// </summary>
	[ObservableProperty]
	public DatosIRPF datosIRPF;

	[ObservableProperty]
	public ValidatableObject<string> codigoFirma = new ValidatableObject<string>();
	
	[ObservableProperty]
	 public ValidatableObject<string> claveCertificado = new ValidatableObject<string>();

	/// <summary>
	/// Becomes true only after a successful signing; Cancelar uses it to choose between leaving and
	/// asking for confirmation.
	/// </summary>
	[ObservableProperty]
	public bool solicitudEnviada;

	/// <summary>
	/// Set by LoadDatos; when true the certificate password becomes required and the instruction
	/// text asks for it.
	/// </summary>
	[ObservableProperty]
	public bool firmaAvanzada;

	[ObservableProperty]
	public string texto;

	[ObservableProperty]
	public string mensajeAccion;

	[ObservableProperty]
	public string mensajeIRPF;

	#endregion Properties

	/// <summary>
	/// LoadDatos is async void, so it is started without being awaited and the constructor returns
	/// before the data arrives.
	/// </summary>
	public FirmaIRPFViewModel(IDataMisDatos dataMisDatos)
	{
		try
		{
			settingsService = new SettingsService();
			_dataMisDatos = dataMisDatos;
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
		// Skips the load if another operation already holds IsBusy.
		if (IsBusy)
		{
			return;
		}
		try
		{
			IsBusy = true;
			bool firmaAvanzada = await _dataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(settingsService.BBDD.ToString(), settingsService.Empresa, settingsService.CodigoCandidato);
			FirmaAvanzada = firmaAvanzada;

			bool enviarPINviaEmail = await _dataMisDatos.GetEnvioPINFirmaViaEmail(settingsService.BBDD.ToString(), settingsService.Empresa);

			if (FirmaAvanzada == true)
			{
				// If the EnvioOTPSmsEmail setting is true both channels are named; otherwise the
				// company flag picks one, e.g. setting false and enviarPINviaEmail true gives
				// "...por E-Mail, y la contraseña del Certificado:".
				Texto = "A continuación, introduce el PIN de firma, que se te ha enviado por " + (App.miMainPage.SettingsService.EnvioOTPSmsEmail == true ? "E-Mail/SMS" : (enviarPINviaEmail == true ? "E-Mail" : "SMS")) + ", y la contraseña del Certificado:";
			}
			else
			{
				Texto = "A continuación, introduce el PIN de firma, que se te ha enviado por " + (App.miMainPage.SettingsService.EnvioOTPSmsEmail == true ? "E-Mail/SMS" : (enviarPINviaEmail == true ? "E-Mail" : "SMS")) + ":";
			}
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
		try
		{
			MensajeAccion = "Firmando el modelo 145...";
			IsBusy = true;

			// IsBusy is already true here; the finally block still clears it after this return.
			if (await Validar() == false)
			{
				await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido firmar. ¡Rellena todos los campos!", "Ok");
				return;
			}

			string ipRemoto = await App.miMainPage.fg.GetIP();

			string enviadoIRPF = await _dataMisDatos.UpdateDatosIRPF(settingsService.BBDD.ToString(), settingsService.Empresa,
				settingsService.CodigoCandidato, settingsService.Trabajador,
				CodigoFirma.Value, ClaveCertificado.Value, settingsService.TokenAcceso, ipRemoto, settingsService.Usuario, DatosIRPF);

			// Any reply containing "KO" counts as failure; the "KO-" prefix is stripped for
			// display, so "KO-PIN incorrecto" shows as "... modelo 145. PIN incorrecto", and the
			// page is then closed.
			if (enviadoIRPF.Contains("KO"))
			{
				await App.miMainPage.DisplayAlert("Información", "No se ha podido firmar el modelo 145. " + enviadoIRPF.Replace("KO-", ""), "Aceptar");
				await App.miMainPage.NavigationService.PopAsync();

				return;
			}

			DatosIRPF.Mensaje = "OK";

			MensajeIRPF = "¡Datos y Modelo 145 de IRPF guardado y enviado correctamente por e-mail!";
			SolicitudEnviada = true;

			// Records on the shared settings that IRPF data now exists.
			App.miMainPage.SettingsService.HayIRPF = true;
		}
		catch (Exception ex)
		{
			await App.miMainPage.DisplayAlert("Información", "No se ha podido firmar el modelo 145.", "Aceptar");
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
			if (SolicitudEnviada == true)
			{
				if (App.miMainPage.SettingsService.Obligatorio == true)
				{
					App.miMainPage.SettingsService.DejarSalirRedirectPage = true;
					// Removes the page just below this one in the stack before popping, so the
					// user returns two levels back.
					App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
					await App.miMainPage.NavigationService.PopAsync();
				}
				else
				{
					await App.miMainPage.NavigationService.PopAsync();
				}

				return;
			}


			if (App.miMainPage.SettingsService.Obligatorio == true)
			{
				string mensaje = "Es obligatorio confirmar los datos para el cálculo del IRPF.";

				mensaje += " ¿Estás seguro de que quieres salir?";
				// Answering "No" leaves the user on this page; "Si" ends the session instead of
				// navigating.
				if (await App.miMainPage.DisplayAlert("¡Atención!", mensaje, "Si", "No") == true)
				{
					App.miMainPage.CerrarSesion(true);
					return;
				}
			}
			else
			{
				await App.miMainPage.NavigationService.PopAsync();
			}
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
		
			// Only null or empty fails here, so a PIN made only of spaces passes, unlike the
			// password check.
			if (CodigoFirma.Value == null || CodigoFirma.Value == "")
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

			// The password is required only for advanced-signature workers.
			if (FirmaAvanzada == true && string.IsNullOrWhiteSpace(ClaveCertificado.Value))
			{
				ClaveCertificado.Error = "Introduce la clave del certificado.";
			}
		}
		catch (Exception ex)
		{
		}
		finally
		{
			// Set in finally from whether Error is empty, so IsValid is updated even if an
			// exception occurs.
			ClaveCertificado.IsValid = string.IsNullOrWhiteSpace(ClaveCertificado.Error);
		}
	}

	/// <summary>
	/// Runs both validators before combining, so both fields show their errors at once; nothing is
	/// awaited inside.
	/// </summary>
	public async Task<bool> Validar()
	{
		try
		{
			ValidatePIN();
			ValidateClave();

			return CodigoFirma.IsValid && ClaveCertificado.IsValid;
		}
		catch (Exception ex)
		{
		}

		return false;
	}
	#endregion Events and Commands
}
