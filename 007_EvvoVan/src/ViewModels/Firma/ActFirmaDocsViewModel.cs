/*
 * Shows the related documents of one signing request and steers the worker through viewing,
 * accepting or rejecting them and asking for a signing code. ApplyQueryAttributes stores the
 * FirmaDocumento received under "SELECCIONADO" and must run before CargaDatos, which dereferences
 * it. CargaDatos loads the related documents through IDataFirma and sets the title, the assistant
 * step texts and the button text, and returns whether signing is still allowed. The commands save
 * acceptance or rejection through GuardarAceptarRechazar and then reload, or call
 * GenerarEnviarPIN, which asks IDataRedirect for a code and navigates to the PIN confirmation
 * page. IsBusyInicial guards reloads and IsBusy guards the commands, so a command can reload while
 * it still holds IsBusy.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Plugin.LocalNotification;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.Firma
{
	public partial class ActFirmaDocsViewModel : ViewModelBase, IQueryAttributable
	{
		#region Constructor
		private IDataFirma _dataFirma;
		private IDataMisDatos _dataMisDatos;
		private IDataRedirect _dataRedirect;
		/// <summary>
		/// Extra days allowed to sign after the start date, read from settings as text. CargaDatos
		/// parses it with int.Parse; "" and "0" both mean the deadline is the start date itself.
		/// </summary>
		private string sDiasPermitirFirmarFueraDePlazo = "";
		/// <summary>
		/// bMostrarAvisoSiCorresponde lets the PIN reminder appear only once per selected document.
		/// bContinuarPaginaIntroducirCodigoFirma asks CargaDatos to request a code automatically
		/// when a PIN was already sent recently.
		/// </summary>
		private bool bValida = false, bTodosAceptados = false, bMostrarAvisoSiCorresponde = true, bContinuarPaginaIntroducirCodigoFirma = false;
		/// <summary>
		/// CargaDatos overwrites SelectedFirmaDocumento.FechaInicio with the computed deadline, so
		/// the start date seen first is cached here together with the document it belongs to.
		/// Without the cache, each reload would add the allowed days again.
		/// </summary>
		private FirmaDocumento oDocFechaInicioOriginal = null;
		private DateTime dFechaInicioOriginal;

		/// <summary>
		/// Services arrive by injection. An assistant missing from settings is replaced by an
		/// inactive one, so later checks of Activo have an object to read. Any exception is ignored
		/// and leaves the fields as they were.
		/// </summary>
		public ActFirmaDocsViewModel(IDataFirma dataFirma, IDataRedirect dataRedirect, IDataMisDatos dataMisDatos)
		{
			try
			{
				this._dataFirma = dataFirma;
				this._dataRedirect = dataRedirect;
				this._dataMisDatos = dataMisDatos;
				AsistenteDeFirma = App.miMainPage.SettingsService.AsistenteFirma;
				if (AsistenteDeFirma == null)
					AsistenteDeFirma = new AsistenteFirma()
					{
						Activo = false
					};
				sDiasPermitirFirmarFueraDePlazo = App.miMainPage.SettingsService.DiasPermitidosParaFirmarContrato;
				// The "view all" button is shown only when the single-PDF signing mode is on.
				if (App.miMainPage.SettingsService.UsaFirmaPDFVisUnico == true)
					MostrarVisualizarTodos = true;
				else
					MostrarVisualizarTodos = false;
			}
			catch (Exception) { }
		}
		#endregion

		[ObservableProperty]
		public string textoAceptarTodosOSolicitarCodigo = "";

		[ObservableProperty]
		public string titulo = "¡Documentos listos para la firma!";

		[ObservableProperty]
		public string paso = "";

		/// <summary>
		/// Hex colour defaults. When the assistant is active, they are replaced by the colours it
		/// supplies.
		/// </summary>
		[ObservableProperty]
		public string colorPaso = "#CD5C5C";

		[ObservableProperty]
		public string infoEnvioCodigo = "";

		[ObservableProperty]
		public string colorInfoEnvioCodigo = "#CD5C5C";

		[ObservableProperty]
		public string colorTitulo = "#CD5C5C";

		/// <summary>
		/// Set to true when the load returns null, an empty list or a first item carrying a
		/// Mensaje.
		/// </summary>
		[ObservableProperty]
		public bool noHayDatos;

		[ObservableProperty]
		public bool mostrarVisualizarTodos;

		[ObservableProperty]
		public bool mostrarAceptarRechazarTodos;

		[ObservableProperty]
		public bool mostrarAvisoSolicitarPIN;

		[ObservableProperty]
		public bool collapsarFrameRelacionDocumentos;

		/// <summary>
		/// Reentrancy guard used only by CargaDatos. Because it is separate from IsBusy, commands
		/// that hold IsBusy can still trigger a reload.
		/// </summary>
		[ObservableProperty]
		public bool isBusyInicial;

		/// <summary>
		/// SelectedAcepto and SelectedRechazo hold the accept-all or reject-all choice.
		/// GuardarAceptarRechazar needs one of them, and it sends acceptance whenever
		/// SelectedAcepto is true.
		/// </summary>
		[ObservableProperty]
		public bool selectedAcepto;

		[ObservableProperty]
		public bool selectedRechazo;

		/// <summary>
		/// Rejection reason, checked by ValidateObservaciones. It is sent to the server only with a
		/// rejection.
		/// </summary>
		[ObservableProperty]
		public ValidatableObject<string> motivoRechazo = new ValidatableObject<string>();

		[ObservableProperty]
		public string textoBotonGuardar = "Continuar";

		[ObservableProperty]
		public bool mostrarAceptoRechazoPopUp;

		[ObservableProperty]
		public FirmaDocumento selectedFirmaDocumento;

		[ObservableProperty]
		public AsistenteFirma asistenteDeFirma;

		/// <summary>
		/// CargaDatos replaces the whole collection, so bindings are notified through the property
		/// change rather than through item changes.
		/// </summary>
		[ObservableProperty]
		public ObservableCollection<FirmaDocumentoRel> firmaDocsRelDataCollection = new ObservableCollection<FirmaDocumentoRel>();

		#region CargaDatos
		/// <summary>
		/// Returns bPuedeFirmar, not the unused result. The value starts as the argument and
		/// becomes false when a document is rejected, the request is already signed, or a deadline
		/// has passed. A second call while one is running returns false at once. A failing service
		/// call or parse is absorbed by the catch and returns the incoming value, with the UI flags
		/// already reset.
		/// </summary>
		public async Task<bool> CargaDatos(bool bPuedeFirmar = true)
		{
			var result = false;
			var htmlPlantTest = new Dictionary<string, object>();
			var oFunciones = new FuncionesGlobales();
			var sIP = "";

			if (IsBusyInicial)
				return false;

			try
			{
				IsBusyInicial = true;
				AsistenteDeFirma = App.miMainPage.SettingsService.AsistenteFirma;
				if (AsistenteDeFirma == null)
					AsistenteDeFirma = new AsistenteFirma()
					{
						Activo = false
					};
				// Clears the previous load's decisions first, so a reload cannot keep a stale
				// button, reminder or automatic PIN request.
				MostrarAceptarRechazarTodos = false;
				TextoAceptarTodosOSolicitarCodigo = "";
				MostrarAvisoSolicitarPIN = false;
				bContinuarPaginaIntroducirCodigoFirma = false;
				CollapsarFrameRelacionDocumentos = false;
				FirmaDocsRelDataCollection.Clear();

				// Contador is parsed with int.Parse, so a non-numeric value throws and ends the
				// load here.
				FirmaDocsRelDataCollection = await _dataFirma.GetFirmaDocsRel(App.miMainPage.SettingsService.BBDD.ToString(), SelectedFirmaDocumento.Empresa, SelectedFirmaDocumento.Centro, SelectedFirmaDocumento.Contrato,
					SelectedFirmaDocumento.Accion, SelectedFirmaDocumento.Entidad, int.Parse(SelectedFirmaDocumento.Contador), SelectedFirmaDocumento.TipoEntidad, SelectedFirmaDocumento.TipoDocumento);
				// A Mensaje on the first item marks a server message instead of documents, and is
				// treated as no data.
				if ((FirmaDocsRelDataCollection != null) && (FirmaDocsRelDataCollection.Count > 0) && (string.IsNullOrEmpty(FirmaDocsRelDataCollection[0].Mensaje)))
				{
					NoHayDatos = false;
					FirmaDocumentoRel oSelectFirmaDocRel = FirmaDocsRelDataCollection[0];

					// No document is pending, so each one has been accepted or rejected, or
					// carries some other state.
					if (FirmaDocsRelDataCollection.FirstOrDefault(h => h.Estado == "Pendiente") == null)
					{
						if (FirmaDocsRelDataCollection.FirstOrDefault(h => h.Estado == "Rechazado") != null)
						{
							Titulo = "¡Existe algún documento rechazado!";
							if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
								ColorTitulo = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelTituloErrorFirmaColor;
							bPuedeFirmar = false;
						}
						else
						{
							if (!SelectedFirmaDocumento.EnvioFirmado)
							{
								if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
									CollapsarFrameRelacionDocumentos = true;
								TextoAceptarTodosOSolicitarCodigo = "Solicitar código de firma";
								if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
									MostrarAvisoSolicitarPIN = false;
								else
								{
									// The reminder is raised only if it has not been shown for
									// this selection. Once shown, the flag is cleared, and
									// ApplyQueryAttributes sets it again.
									if (bMostrarAvisoSiCorresponde)
										MostrarAvisoSolicitarPIN = true;
									if (MostrarAvisoSolicitarPIN)
										bMostrarAvisoSiCorresponde = false;
								}
								bContinuarPaginaIntroducirCodigoFirma = false;
							}

							// The recent-PIN flag is read from the first related document only.
							if ((!SelectedFirmaDocumento.EnvioFirmado) && (oSelectFirmaDocRel.PinEnviadoUltimos30Minutos == true))
							{
								bContinuarPaginaIntroducirCodigoFirma = true;
							}
						}
					}
					else if (FirmaDocsRelDataCollection.FirstOrDefault(h => h.FechaVisualizado.ToString("dd/MM/yyyy") == "01/01/0001") == null)
					{
						if (App.miMainPage.SettingsService.UsaFirmaPDFVisUnico)
						{
							MostrarAceptarRechazarTodos = true;
							if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
							{
								// When Particularidades is "CRIT", the accept or reject popup
								// opens directly instead of waiting for the button.
								if (App.miMainPage.SettingsService.Particularidades == "CRIT")
									MostrarAceptoRechazoPopUp = true;
							}
							TextoAceptarTodosOSolicitarCodigo = "Aceptar o rechazar todos";
						}
						else
						{
							MostrarAceptarRechazarTodos = false;
							TextoAceptarTodosOSolicitarCodigo = "";
						}
					}
					else if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
						CollapsarFrameRelacionDocumentos = true;
					if (SelectedFirmaDocumento.EnvioFirmado)
					{
						Titulo = "RELACIÓN DE DOCUMENTOS FIRMADOS EL DÍA " + SelectedFirmaDocumento.FechaEnvioFirmado;
						bPuedeFirmar = false;
					}
					else if (SelectedFirmaDocumento.Accion != "1000")
					{
						//CASO 1
						if (App.miMainPage.SettingsService.UsaNoPermitirFirmaFueraPlazo == true)
						{
							// The comparison is by reference, so only a different document object
							// resets the cached original date.
							if (oDocFechaInicioOriginal != SelectedFirmaDocumento)
							{
								oDocFechaInicioOriginal = SelectedFirmaDocumento;
								dFechaInicioOriginal = SelectedFirmaDocumento.FechaInicio;
							}
							if ((!string.IsNullOrEmpty(sDiasPermitirFirmarFueraDePlazo)) && (sDiasPermitirFirmarFueraDePlazo != "0"))
								SelectedFirmaDocumento.FechaInicio = new DateTime(dFechaInicioOriginal.Year, dFechaInicioOriginal.Month, dFechaInicioOriginal.Day, 23, 59, 59).AddDays(int.Parse(sDiasPermitirFirmarFueraDePlazo));
							else
								SelectedFirmaDocumento.FechaInicio = new DateTime(dFechaInicioOriginal.Year, dFechaInicioOriginal.Month, dFechaInicioOriginal.Day, 23, 59, 59);
							if (DateTime.Now.CompareTo(SelectedFirmaDocumento.FechaInicio) > 0)
							{
								if ((SelectedFirmaDocumento.Accion == "0") || (SelectedFirmaDocumento.Accion == "1"))
								{
									Titulo = "No es posible firmar digitalmente este contrato ya que se ha superado la fecha de inicio del mismo." +
										System.Environment.NewLine + "Por favor, ponte en contacto con la oficina urgentemente.";
									bPuedeFirmar = false;
								}
								CollapsarFrameRelacionDocumentos = false;
								TextoAceptarTodosOSolicitarCodigo = "";
								bContinuarPaginaIntroducirCodigoFirma = false;
							}
						}

						//CASO 2
						if (App.miMainPage.SettingsService.Particularidades == "CRIT")
						{
							if (!SelectedFirmaDocumento.EnvioFirmado)
							{
								// Novación limit: start plus 5760 minutes. For a start of 12/03
								// 23:59:59, that is 16/03 23:59:59. Finiquito limit: start plus 12
								// months.
								int iDiasANoPermitirFirma = 5760, iMesesANoPermitirFirmaFiniquito = 12;
								switch (oSelectFirmaDocRel.NombreTipo)
								{
									// FechaInicio here is the value that CASO 1 may already have
									// moved to 23:59:59 plus the allowed days.
									case "Novación":
										if (DateTime.Now.CompareTo(SelectedFirmaDocumento.FechaInicio.AddMinutes(iDiasANoPermitirFirma)) > 0)
										{
											Titulo = "* No es posible firmar digitalmente esta novación porque ya se han superado los tres días de margen desde la fecha de inicio de la misma *";
											Titulo += System.Environment.NewLine + "* Por favor, ponte en contacto con la oficina urgentemente *";
											TextoAceptarTodosOSolicitarCodigo = "";
											bContinuarPaginaIntroducirCodigoFirma = false;
											bPuedeFirmar = false;
										}
										break;
									case "Finiquito":
										// A FechaFinReal other than the DateTime default means the
										// contract has an end date. Without one, control skips the
										// 12-month check and falls to the no-end-date message
										// below.
										if (SelectedFirmaDocumento.FechaFinReal != new DateTime())
										{
											if (DateTime.Now.CompareTo(SelectedFirmaDocumento.FechaInicio.AddMonths(iMesesANoPermitirFirmaFiniquito)) > 0)
											{
												Titulo = "* No es posible firmar digitalmente esta finiquito porque ya se han superado los 12 meses de margen desde la fecha de emisión del mismo *";
												Titulo += System.Environment.NewLine + "* Por favor, ponte en contacto con la oficina urgentemente *";
												TextoAceptarTodosOSolicitarCodigo = "";
												bContinuarPaginaIntroducirCodigoFirma = false;
												bPuedeFirmar = false;
											}
											break;
										}

										Titulo = "* No es posible firmar digitalmente esta finiquito porque el contrato no tiene fecha fin *";
										Titulo += System.Environment.NewLine + "* Por favor, ponte en contacto con la oficina urgentemente *";
										TextoAceptarTodosOSolicitarCodigo = "";
										bContinuarPaginaIntroducirCodigoFirma = false;
										bPuedeFirmar = false;
										break;
								}
							}
						}
					}

					// Runs after every flag and the button text are settled, because
					// ConfiguraAsistenteFirma compares TextoAceptarTodosOSolicitarCodigo.
					if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
					{
						ConfiguraAsistenteFirma(CollapsarFrameRelacionDocumentos);
					}

					// With the assistant active and a PIN already sent recently, a new code is
					// requested and the PIN page opens without a tap.
					if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo) && (bContinuarPaginaIntroducirCodigoFirma))
					{
						string sResult = "";
						sResult = await GenerarEnviarPIN(SelectedFirmaDocumento.Empresa, SelectedFirmaDocumento.Centro);
						if (sResult != "OK")
						{
							App.miMainPage.DisplayAlert("¡Atención!", sResult, "Aceptar");
						}
					}
				}
				else
				{
					NoHayDatos = true;
				}
			}
			catch (Exception) { }
			finally
			{
				IsBusyInicial = false;
			}
			return bPuedeFirmar;
		}

		/// <summary>
		/// Returns "OK", or the error text that follows the first '-' of a "KO" answer; "KO-a-b"
		/// gives "a". For Accion "1000", the company, centre and counter come from the Rd fields;
		/// otherwise the counter sent is 0.
		/// </summary>
		private async Task<string> GenerarEnviarPIN(int iEmpresa, int iCentro)
		{
			var result = false;
			var routeParameters = new Dictionary<string, object>();
			var oFunciones = new FuncionesGlobales();
			var sResult = "";
			var sRespuesta = "OK";
			IsBusy = true;
			int iContador = 0;
			try
			{
				if (SelectedFirmaDocumento.Accion == "1000")
				{
					iEmpresa = int.Parse(SelectedFirmaDocumento.RdEmpresa);
					iCentro = int.Parse(SelectedFirmaDocumento.RdCentro);
					iContador = int.Parse(SelectedFirmaDocumento.Contador);
				}

				sResult = await _dataRedirect.GenerarEnviarPIN(App.miMainPage.SettingsService.BBDD.ToString(), iEmpresa,
						   App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador, "FIRMADOCS", App.miMainPage.SettingsService.Usuario, await oFunciones.GetIP(), iCentro,
						   SelectedFirmaDocumento.Contrato, SelectedFirmaDocumento.Accion, SelectedFirmaDocumento.TipoDocumento, SelectedFirmaDocumento.FechaVenciRecMedico, iEmpresa, iCentro, iContador);
				
				// The "KOK" test must come before "KO", since "KOK" also starts with "KO". That
				// message is shown on the UI thread and the flow goes on to navigation.
				if (sResult.StartsWith("KOK")) //Se quiere mostrar el error, pero se permite continuar
				{
					App.miMainPage.Dispatcher.Dispatch(async () =>
					{
						await Application.Current.MainPage.DisplayAlert("Información", sResult.Replace("KOK-", ""), "Aceptar");
					});
				}
				else if (sResult.StartsWith("KO"))
				{
					sRespuesta = sResult.Split('-')[1];
					return sRespuesta;
				}

				// The advanced-certificate lookup uses the settings company, not iEmpresa.
				bool bExisteCertificadoFirmaDigitalAvanzada = await _dataMisDatos.GetTrabajadorConFirmaDigitalAvanzada(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);

				// These keys are what the PIN confirmation page reads. The related documents go as
				// a List copy of the collection.
				routeParameters.Clear();
				routeParameters.Add("SELECCIONADO", SelectedFirmaDocumento);
				routeParameters.Add("TIPODOCUMENTO", "FIRMADOCS");
				routeParameters.Add("FIRMAAVANZADA", bExisteCertificadoFirmaDigitalAvanzada ? "S" : "N");
				routeParameters.Add("EMAILSMS", App.miMainPage.SettingsService.UsaEnvioPINFirmaViaEmail ? "S" : "N");
				routeParameters.Add("FIRMADOCSREL", FirmaDocsRelDataCollection.ToList());

				// Navigation is queued on the main thread without awaiting, so "OK" is returned
				// before the page appears.
				MainThread.InvokeOnMainThreadAsync(async () =>
				{
					await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageConfirmaPIN.PageRoute, routeParameters, true, false);
				});
			}
			catch (Exception) { }
			finally
			{
				IsBusy = false;
			}

			return sRespuesta;
		}

		/// <summary>
		/// Chooses the assistant step from how many documents are neither accepted nor rejected.
		/// Example: 4 documents with 1 accepted leave 3 pending, giving step 2 with
		/// "##NumDocuPtes##" replaced by "3". All 4 pending gives step 1. Zero pending gives step 3
		/// only when the code button is showing; otherwise the texts are left unchanged.
		/// </summary>
		public void ConfiguraAsistenteFirma(bool CollapseInfo)
		{
			try
			{
				if (App.miMainPage.SettingsService.AsistenteFirma.Activo)
				{
					int iNumDocumentosContrato = FirmaDocsRelDataCollection.Count;
					int iNumDocumentosContratoPendientesAceptar = FirmaDocsRelDataCollection.Where(h => h.Estado != "Aceptado" && h.Estado != "Rechazado").Count();

					if (iNumDocumentosContratoPendientesAceptar == iNumDocumentosContrato) //Primer paso.
					{
						Titulo = AsistenteDeFirma.FirmaDocsRelTitulo;
						Paso = AsistenteDeFirma.FirmaDocsRelTextoPaso1;
						ColorPaso = AsistenteDeFirma.FirmaDocsRelTextoPaso1Color;
					}
					else if ((iNumDocumentosContratoPendientesAceptar < iNumDocumentosContrato) && (iNumDocumentosContratoPendientesAceptar != 0))
					{
						Titulo = AsistenteDeFirma.FirmaDocsRelTitulo;
						Paso = AsistenteDeFirma.FirmaDocsRelTextoPaso2.Replace("##NumDocuPtes##", iNumDocumentosContratoPendientesAceptar.ToString());
						ColorPaso = AsistenteDeFirma.FirmaDocsRelTextoPaso2Color;
					}
					else if ((iNumDocumentosContratoPendientesAceptar == 0) && (TextoAceptarTodosOSolicitarCodigo == "Solicitar código de firma"))
					{
						Titulo = AsistenteDeFirma.FirmaDocsRelTitulo;
						Paso = AsistenteDeFirma.FirmaDocsRelTextoPaso3AntesEnvioCodigo.Replace("##NumTelefono##", App.miMainPage.SettingsService.Movil);
						ColorPaso = AsistenteDeFirma.FirmaDocsRelTextoPaso3AntesEnvioCodFirmaColor;

						// Checked in order: both email and SMS, then email only, then SMS only.
						if (App.miMainPage.SettingsService.EnvioOTPSmsEmail)
							InfoEnvioCodigo = "Recibirás un Email en tu correo " + App.miMainPage.SettingsService.Email + " y un SMS en tu móvil " + App.miMainPage.SettingsService.Movil + " con un código.";
						else if (App.miMainPage.SettingsService.UsaEnvioPINFirmaViaEmail)
							InfoEnvioCodigo = "Recibirás un Email en tu correo " + App.miMainPage.SettingsService.Email + " con un código.";
						else
							InfoEnvioCodigo = "Recibirás un SMS en tu móvil " + App.miMainPage.SettingsService.Movil + " con un código.";
						ColorInfoEnvioCodigo = AsistenteDeFirma.FirmaDocsRelTextoPaso3AntesEnvioCodFirmaColor;
					}
				}
			}
			catch (Exception) { }
		}
		#endregion

		#region Commando
		/// <summary>
		/// Opens one document's page, passing its state, id, description and the request's dates as
		/// dd/MM/yyyy strings. It does nothing while another command holds IsBusy.
		/// </summary>
		[RelayCommand]
		public async void VisualizarDocumento(FirmaDocumentoRel firmaDocRel)
		{
			if (IsBusy)
				return;
			var routeParameters = new Dictionary<string, object>();
			IsBusy = true;
			try
			{
				routeParameters.Add("ESTADO", firmaDocRel.Estado);
				routeParameters.Add("IDDOC", firmaDocRel.IdDoc);
				routeParameters.Add("FECHAINICIO", SelectedFirmaDocumento.FechaInicio.ToString("dd/MM/yyyy"));
				routeParameters.Add("FECHAFINREAL", SelectedFirmaDocumento.FechaFinReal.ToString("dd/MM/yyyy"));
				routeParameters.Add("PUESTO", SelectedFirmaDocumento.Puesto);
				routeParameters.Add("NOMBRECENTRO", SelectedFirmaDocumento.NombreCentro);
				routeParameters.Add("DESCRIPCION", firmaDocRel.Descripcion);
				await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActSubFirmaDocs.PageRoute, routeParameters, true, false);
			}
			catch (Exception) { }
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Marks all documents as viewed on the server, which returns them as one Base64 PDF. The
		/// file is written to the cache directory and opened with the system viewer; on an iPad,
		/// the viewer is anchored at (0,20). The reload afterwards picks up the new viewed state
		/// and can run while IsBusy is still true, since CargaDatos checks only IsBusyInicial.
		/// </summary>
		[RelayCommand]
		public async void VisualizarTodosDocumentos()
		{
			if (IsBusy)
				return;
			var sResult = "";

			IsBusy = true;
			try
			{
				int iRdEmpresa = SelectedFirmaDocumento.Empresa;
				int iRdCentro = SelectedFirmaDocumento.Centro;
				if (SelectedFirmaDocumento.Accion == "1000")
				{
					iRdEmpresa = int.Parse(SelectedFirmaDocumento.RdEmpresa);
					iRdCentro = int.Parse(SelectedFirmaDocumento.RdCentro);
				}
				sResult = await _dataFirma.PostEstableceTodosVisualizados(App.miMainPage.SettingsService.BBDD.ToString(), SelectedFirmaDocumento.Empresa, SelectedFirmaDocumento.Centro, SelectedFirmaDocumento.Accion, SelectedFirmaDocumento.TipoDocumento, SelectedFirmaDocumento.Contador, SelectedFirmaDocumento.Contrato, SelectedFirmaDocumento.Entidad, SelectedFirmaDocumento.TipoEntidad, iRdEmpresa, iRdCentro, true);
				// Any "KO-" in the answer stops here. Anything else is decoded as Base64, and a
				// non-Base64 answer throws into the catch.
				if (sResult.Contains("KO-"))
				{
					await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido obtener información de los documentos: " + sResult.Replace("KO-", ""), "Aceptar");
					return;
				}

				// Example name: company 3, centre 12, contract 456, action 0 and document 789 give
				// "Documento_3_12_456_0_789.pdf". The same request overwrites the same file.
				string _sFileName = "Documento_" + iRdEmpresa.ToString() + "_" + iRdCentro.ToString() + "_" + SelectedFirmaDocumento.Contrato.ToString() + "_" +
					SelectedFirmaDocumento.Accion + "_" + SelectedFirmaDocumento.IdDoc + ".pdf";
				var _sDatafilePath = Path.Combine(FileSystem.Current.CacheDirectory, _sFileName);
				File.WriteAllBytes(_sDatafilePath, Convert.FromBase64String(sResult));

				await Launcher.Default.OpenAsync(new OpenFileRequest()
				{
					Title = _sFileName,
					File = new ReadOnlyFile(_sDatafilePath),
					PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS &&
					   DeviceInfo.Idiom == DeviceIdiom.Tablet
					? new Rect(0, 20, 0, 0)
					: Rect.Zero
				});

				//Se recarga lo que hay
				CargaDatos(true);
			}
			catch (Exception) { }
			finally
			{
				IsBusy = false;
			}
		}

		[RelayCommand]
		private void ValidateObservaciones()
		{
			try
			{
				MotivoRechazo.IsValid = true;
				MotivoRechazo.Error = "";
				if ((!SelectedAcepto) && (string.IsNullOrWhiteSpace(MotivoRechazo.Value)))
				{
					MotivoRechazo.IsValid = false;
					MotivoRechazo.Error = "Indica la causa por la cual rechazas todos los documentos";
				}
			}
			catch (Exception) { }
		}

		[RelayCommand]
		public async void SelectedChanged()
		{
			string sResult = "";
			try
			{
				if (SelectedAcepto)
				{
					TextoBotonGuardar = "Aceptar Todos Docs";
					if ((AsistenteDeFirma != null) && (AsistenteDeFirma.Activo))
					{
						MostrarAceptoRechazoPopUp = false;
						// Accept-all is awaited, so the PIN is requested once the server has
						// stored the acceptance. The list is not reloaded here: with a PIN sent in
						// the last 30 minutes the reload would ask for another code.
						await GuardarAceptarRechazar(false, true);
						sResult = await GenerarEnviarPIN(SelectedFirmaDocumento.Empresa, SelectedFirmaDocumento.Centro);
						if (sResult != "OK")
						{
							App.miMainPage.DisplayAlert("¡Atención!", sResult, "Aceptar");
						}
					}
				}
				if (SelectedRechazo)
				{
					TextoBotonGuardar = "Rechazar Todos Docs";
					bValida = false;
					GuardarAceptarRechazar(true, false);
				}
			}
			catch (Exception) { }
		}

		[RelayCommand]
		public async void AceptarTodosOSolicitarCodigoFirma()
		{
			string sResult = "";
			
			try
			{
				if (TextoAceptarTodosOSolicitarCodigo == "Solicitar código de firma")
				{
					sResult = await GenerarEnviarPIN(SelectedFirmaDocumento.Empresa, SelectedFirmaDocumento.Centro);
					if (sResult != "OK")
					{
						App.miMainPage.DisplayAlert("¡Atención!", sResult, "Aceptar");
						return;
					}
				}
				else if (TextoAceptarTodosOSolicitarCodigo == "Aceptar o rechazar todos")
					MostrarAceptoRechazoPopUp = true;
			}
			catch (Exception) { }
		}

		[RelayCommand]
		public async void GuardarAceptarRechazarTodos()
		{
			try
			{
				GuardarAceptarRechazar(true, false);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// bSigueCargando marks a save that another step follows. It then refuses to start while
		/// busy and leaves IsBusy set at the end, including after an early return. GenerarEnviarPIN
		/// later clears it. When bSigueCargando is false, no busy check is made.
		/// </summary>
		private async Task GuardarAceptarRechazar(bool bCargarTodosOtraVez = true, bool bSigueCargando = false)
		{
			if ((bSigueCargando) && (IsBusy))
				return;
			var sResult = "";
			var routeParameters = new Dictionary<string, object>();
			var oFunciones = new FuncionesGlobales();

			IsBusy = true;
			try
			{
				if ((!SelectedAcepto) && (!SelectedRechazo))
				{
					await App.miMainPage.DisplayAlert("¡Atención!", "Debes indicar si aceptas o rechazas los documentos", "Aceptar");
					return;
				}

				// A rejection must pass reason validation before anything is sent.
				if (SelectedRechazo)
				{
					bValida = true;
					ValidateObservaciones();

					if (!MotivoRechazo.IsValid)
						return;
				}

				int iRdEmpresa = SelectedFirmaDocumento.Empresa;
				int iRdCentro = SelectedFirmaDocumento.Centro;
				if (SelectedFirmaDocumento.Accion == "1000")
				{
					iRdEmpresa = int.Parse(SelectedFirmaDocumento.RdEmpresa);
					iRdCentro = int.Parse(SelectedFirmaDocumento.RdCentro);
				}

				// Sends "A" with an empty reason, or "R" with the entered reason.
				if (SelectedAcepto)
				{
					sResult = await _dataFirma.PostEstableceTodosAceptadosRechazados(App.miMainPage.SettingsService.BBDD.ToString(), iRdEmpresa, iRdCentro, SelectedFirmaDocumento.Contrato, SelectedFirmaDocumento.Accion,
							SelectedFirmaDocumento.IdDoc, SelectedFirmaDocumento.NumImagen.ToString(), SelectedFirmaDocumento.Contador, SelectedFirmaDocumento.Entidad, SelectedFirmaDocumento.TipoEntidad, "A", "",
							App.miMainPage.SettingsService.Usuario, SelectedFirmaDocumento.TipoDocumento, await oFunciones.GetIP(), SelectedFirmaDocumento.FechaVenciRecMedico,
							App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador);
				}
				else
				{
					sResult = await _dataFirma.PostEstableceTodosAceptadosRechazados(App.miMainPage.SettingsService.BBDD.ToString(), iRdEmpresa, iRdCentro, SelectedFirmaDocumento.Contrato, SelectedFirmaDocumento.Accion,
							SelectedFirmaDocumento.IdDoc, SelectedFirmaDocumento.NumImagen.ToString(), SelectedFirmaDocumento.Contador, SelectedFirmaDocumento.Entidad, SelectedFirmaDocumento.TipoEntidad, "R", MotivoRechazo.Value,
							App.miMainPage.SettingsService.Usuario, SelectedFirmaDocumento.TipoDocumento, await oFunciones.GetIP(), SelectedFirmaDocumento.FechaVenciRecMedico,
							App.miMainPage.SettingsService.CodigoCandidato, App.miMainPage.SettingsService.Trabajador);
				}

				// Any "KO" in the answer counts as failure and leaves the popup open.
				if ((!string.IsNullOrEmpty(sResult)) && (sResult.Contains("KO")))
				{
					await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido actualizar el estado de los documentos: " + sResult.Replace("KO-", ""), "Aceptar");
					return;
				}
				// "OK-" means the state was stored but the notification failed. The flow continues
				// as a success.
				if ((!string.IsNullOrEmpty(sResult)) && (sResult.Contains("OK-")))
				{
					await App.miMainPage.DisplayAlert("¡Atención!", "Se ha actualizado el estado de los documentos, pero no se ha podido notificarlo", "Aceptar");
				}
				MostrarAceptoRechazoPopUp = false;

				if (bCargarTodosOtraVez)
					CargaDatos(true);
			}
			catch (Exception) { }
			finally
			{
				if (!bSigueCargando)
					IsBusy = false;
			}
		}

		[RelayCommand]
		public async void CancelarAceptarRechazarTodos()
		{
			try
			{
				MostrarAceptoRechazoPopUp = false;
			}
			catch (Exception) { }
		}

		[RelayCommand]
		public async void SiSolicitar()
		{
			string sResult = "";
			try
			{
				MostrarAvisoSolicitarPIN = false;
				sResult = await GenerarEnviarPIN(SelectedFirmaDocumento.Empresa, SelectedFirmaDocumento.Centro);
				if (sResult != "OK")
				{
					App.miMainPage.DisplayAlert("¡Atención!", sResult, "Aceptar");
				}
			}
			catch (Exception) { }
		}

		[RelayCommand]
		public async void NoSolicitar()
		{
			try
			{
				MostrarAvisoSolicitarPIN = false;
			}
			catch (Exception) { }
		}

		#endregion

		#region Extraccion de parametros
		/// <summary>
		/// Called with the navigation query. A missing "SELECCIONADO" keeps the current selection.
		/// A value of another type throws InvalidCastException, which the catch absorbs. A new
		/// selection re-enables the PIN reminder.
		/// </summary>
		public void ApplyQueryAttributes(IDictionary<string, object> query)
		{
			try
			{
				if ((FirmaDocumento)query.GetValueOrDefault("SELECCIONADO") != null)
				{
					SelectedFirmaDocumento = (FirmaDocumento)query.GetValueOrDefault("SELECCIONADO");
					bMostrarAvisoSiCorresponde = true;
				}
			}
			catch (Exception) { }
		}
		#endregion
	}
}
