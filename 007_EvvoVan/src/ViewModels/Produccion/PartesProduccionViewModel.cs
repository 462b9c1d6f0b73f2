/*
 * A view model for a production-report screen covering one client centre and the current day.
 * ApplyQueryAttributes takes the centre from navigation. CargarDatos then loads the report header
 * and the list of workers. CargaDetalle loads the selected worker's detail, fills the two absence
 * pickers and builds editor grids for presences and absences. Editor changes write into the
 * detail's concepts and recompute totals, Guardar sends the detail back and reloads, and CerrarDia
 * closes the day. Centro, CabeceraParte and both grid fields must be set before the detail calls,
 * and IsBusy keeps these operations from overlapping.
 */
using System.Collections.ObjectModel;
using EvvoVan.Models;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;
using EvvoVan.Services.Interfaces;

namespace EvvoVan.ViewModels.Produccion
{
	public partial class PartesProduccionViewModel : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Service that every read and write here goes through; it is received once in the
        /// constructor.
        /// </summary>
        readonly IDataProduccion DataProduccion;

        /// <summary>
        /// Replaced as a whole by CargarDatos and emptied when the service answers with a message
        /// instead of workers.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<TrabajadorCuadrante> trabajadorCollection = new();

		/// <summary>
		/// Header of today's report; its TrabajadorGrabaProduccion is passed to the worker list,
		/// detail and close-day calls.
		/// </summary>
		[ObservableProperty]
        CabeceraParteProduccion cabeceraParte;

		/// <summary>
		/// Read when editors are built (IsEnabled = !DiaCerrado), so changing it later does not
		/// affect editors already on screen.
		/// </summary>
		[ObservableProperty]
        bool diaCerrado;

        [ObservableProperty]
        string trabajador;

        [ObservableProperty]
        string puesto;

        [ObservableProperty]
        double totalHorasPresencia;

		[ObservableProperty]
        double totalHorasAusencia;

		[ObservableProperty]
        double totalHorasProduccion;

		[ObservableProperty]
        bool noHayDatos;

        /// <summary>
        /// Worker detail whose Presencias and Ausencias lists the editors write into; set to null
        /// at the start of each CargaDetalle.
        /// </summary>
        [ObservableProperty]
        TrabajadorCuadrante detalleTrabajador;

        [ObservableProperty]
        double totalHorasPresenciaDetalle;

		/// <summary>
		/// Sum of the grid absences plus both picker quantities, as computed by
		/// RecalcularAusencias.
		/// </summary>
		[ObservableProperty]
        double totalHorasAusenciaDetalle;

		/// <summary>
		/// Absence picker selection; a Codigo of -1 means no concept, which disables its quantity
		/// and resets it to 0.
		/// </summary>
		[ObservableProperty]
        Concepto conceptoAusencia10;

		[ObservableProperty]
        bool conceptoAusencia10Habilitado;

        [ObservableProperty]
        double conceptoAusencia10Cantidad;

		[ObservableProperty]
        Concepto conceptoAusencia11;

		[ObservableProperty]
        bool conceptoAusencia11Habilitado;

		[ObservableProperty]
        double conceptoAusencia11Cantidad;

		/// <summary>
		/// Both pickers get separate collections copied from the same ComboAusencias list.
		/// </summary>
		[ObservableProperty]
        ObservableCollection<Concepto> comboAusencias10 = new();

		[ObservableProperty]
        ObservableCollection<Concepto> comboAusencias11 = new();

        [ObservableProperty]
        ObservableCollection<ConceptoLineaProduccion> conceptosLineaProduccion = new();

		/// <summary>
		/// Centre from navigation; every service call reads its Centro, Cliente and Codigo.
		/// </summary>
		CentroCliente Centro;

		/// <summary>
		/// Worker whose detail CargaDetalle loads; CargaDetalle does nothing when it is null.
		/// </summary>
		public TrabajadorCuadrante SelectedTrabajador;

		/// <summary>
		/// Containers the editors are built into; each call to CreaGridPresencias or
		/// CreaGridAusencias empties them and rebuilds them for the current worker.
		/// </summary>
		public Grid gridPresencias;
		public Grid gridAusencias;

		/// <summary>
		/// A new source is created on every CargarDatos and passed only to its two load calls.
		/// </summary>
		public CancellationTokenSource TokenSource;

        public PartesProduccionViewModel(IDataProduccion dataProduccion)
        {
			try
			{
                DataProduccion = dataProduccion;
			}
			catch (Exception)
			{
            				
			}
        }

        /// <summary>
        /// Centro is overwritten only when the "CENTRO" entry is non-null, so navigating without it
        /// keeps the previous centre.
        /// </summary>
        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
			try
			{
				CentroCliente? c = (CentroCliente)query.GetValueOrDefault("CENTRO");
				if (c != null)
				{
                    Centro = (CentroCliente)query.GetValueOrDefault("CENTRO");
                }
			}
			catch (Exception)
			{
            			
			}
        }

        /// <summary>
        /// With bCheckBusy true a load already in progress is skipped; the default false loads even
        /// while busy, which Guardar relies on.
        /// </summary>
        public async Task CargarDatos(bool bCheckBusy = false)
        {
            if (bCheckBusy && IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // Cleared first so an earlier "no data" state does not outlive a successful load.
                NoHayDatos = false;

                TokenSource = new CancellationTokenSource();

                var responseCabeceraParteProduccion = await DataProduccion.GetCabeceraParte(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                    App.miMainPage.SettingsService.Trabajador, Centro.Centro, Centro.Cliente, Centro.Codigo, TokenSource);
				CabeceraParte = responseCabeceraParteProduccion;
				// A non-empty Mensaje carries the service's error; the "KO-" prefix is stripped
				// for display and the header is replaced with an empty one before stopping.
				if (!string.IsNullOrWhiteSpace(CabeceraParte.Mensaje))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", CabeceraParte.Mensaje.Replace("KO-", ""), "Aceptar");
					CabeceraParte = new CabeceraParteProduccion();
                    NoHayDatos = true;
                    return;
                }
				DiaCerrado = CabeceraParte.DiaCerrado;

                // The "/" in the format is the current culture's date separator, so the date text
                // sent follows the device culture.
                var response = await DataProduccion.GetTrabajadoresConCuadrante(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, Centro.Centro, Centro.Cliente, Centro.Codigo, App.miMainPage.SettingsService.Trabajador, DateTime.Now.ToString("dd/MM/yyyy"),
					CabeceraParte.TrabajadorGrabaProduccion, TokenSource);
				TrabajadorCollection = response;
				// An error arrives as a single-item list with Mensaje set; a single real worker
				// with an empty Mensaje passes this check.
				if (TrabajadorCollection.Count == 1 && !string.IsNullOrWhiteSpace(TrabajadorCollection[0].Mensaje))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", TrabajadorCollection[0].Mensaje.Replace("KO-", ""), "Aceptar");
					TrabajadorCollection.Clear();
                    NoHayDatos = true;
                    return;
                }
            }
            catch (Exception ex)
            {
				
			}
			finally
            {
                IsBusy = false;
            }
        }

		public void CreaGridPresencias(List<Concepto> presencias)
		{
			// row starts at -1 so the first even item moves it to 0.
			int i = 0, col = 0, row = -1;
            try
            {
				gridPresencias.Children.Clear();
				gridPresencias.RowDefinitions.Clear();
				gridPresencias.ColumnDefinitions.Clear();
				foreach (var presencia in presencias)
				{
					// Items are laid out in pairs: with 5 concepts, rows are 0,0,1,1,2 and columns
					// 0,1,0,1,0, giving 3 rows.
					if (i % 2 == 0)//fila para la izquierda
					{
						gridPresencias.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
						row++;
						col = 0;
					}
					else
					{
						col = 1;
					}
					// Resources are picked by position: the style comes from merged dictionary 1
					// and the colour from dictionary 0, so their order in the app resources
					// matters.
					var resourceCollection = Application.Current.Resources.MergedDictionaries.ElementAt(1);
					var resourceCollection2 = Application.Current.Resources.MergedDictionaries.ElementAt(0);

					// Each editor accepts 0 to 24 with two decimals; a stored quantity of zero or
					// below is shown as 0.
					NumericEdit txtPresencia = new NumericEdit
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Style = (Style)resourceCollection["NumericEditStyle"],
						TextFontSize = 14,
						LabelFontSize = DeviceInfo.Platform == DevicePlatform.iOS ? 10 : 13,
						ClearIconVisibility = IconVisibility.Never,
						ClearIconColor = (Microsoft.Maui.Graphics.Color)resourceCollection2["Blue300Accent"],
						Margin = new Thickness(15, 5),
						IsLabelFloating = false,
						LabelText = presencia.Nombre,
						PlaceholderText = "0,00",
						DisplayFormat = "n2",
						MaxValue = 24,
						MinValue = 0,
						MaxDecimalDigitCount = 2,
						SelectValueOnFocus = true,
						IsEnabled = !DiaCerrado,
						Value = presencia.Cantidad > 0 ? (decimal)presencia.Cantidad : 0,
					};
					txtPresencia.ValueChanged += TxtPresencia_ValueChanged;
					gridPresencias.Add(txtPresencia, col, row);

					i++;
				}
			}
			catch (Exception ex)
            {
				
			}
		}

		/// <summary>
		/// A cleared editor is set back to 0 so the stored quantity never stays empty.
		/// </summary>
		void TxtPresencia_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				var NumEdit = (NumericEdit)sender;
				if (!NumEdit.Value.HasValue)
				{
					NumEdit.Value = (decimal)0;
				}

				foreach (var presencia in DetalleTrabajador.Presencias)
				{
					// Concepts are matched by name against the label, so several presences with
					// the same Nombre would all receive this value.
					if (presencia.Nombre == NumEdit.LabelText)
						presencia.Cantidad = Convert.ToDouble(NumEdit.Value);
				}

				RecalcularPresencias();
			}
			catch (Exception ex)
			{
				
			}
		}

		/// <summary>
		/// The total is summed again from every presence instead of being adjusted by the change.
		/// </summary>
		void RecalcularPresencias()
		{
			try
			{
				TotalHorasPresenciaDetalle = 0;
				foreach (var presencia in DetalleTrabajador.Presencias)
				{
					TotalHorasPresenciaDetalle += presencia.Cantidad;
				}
			}
			catch (Exception ex)
			{
				
			}
		}

		public void CreaGridAusencias(List<Concepto> ausencias)
		{
            // Same two-column layout as the presence grid, but the column definitions are not
            // cleared here.
            int i = 0, col = 0, row = -1;
			try
			{
                var resourceCollection = Application.Current.Resources.MergedDictionaries.ElementAt(1);
                var resourceCollection2 = Application.Current.Resources.MergedDictionaries.ElementAt(0);
				// The previous worker's editors and rows go first, as in the presence grid.
				gridAusencias.Children.Clear();
				gridAusencias.RowDefinitions.Clear();
				foreach (var ausencia in ausencias)
				{
					if (i % 2 == 0)//fila para la izquierda
					{
						// Rows are inserted from index 0 upward into the grid emptied above.
						gridAusencias.RowDefinitions.Insert(row + 1, new RowDefinition(GridLength.Star));
						row++;
						col = 0;
					}
					else
					{
						col = 1;
					}

					NumericEdit txtAusencia = new NumericEdit
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Style = (Style)resourceCollection["NumericEditStyle"],
						TextFontSize = 14,
						LabelFontSize = DeviceInfo.Platform == DevicePlatform.iOS ? 10 : 13,
						ClearIconVisibility = IconVisibility.Never,
						ClearIconColor = (Microsoft.Maui.Graphics.Color)resourceCollection2["Blue300Accent"],
						Margin = new Thickness(15, 5),
						IsLabelFloating = false,
						LabelText = ausencia.Nombre,
						PlaceholderText = "0,00",
						DisplayFormat = "n2",
						MaxValue = 24,
						MinValue = 0,
						MaxDecimalDigitCount = 2,
						SelectValueOnFocus = true,
						IsEnabled = !DiaCerrado,
						Value = ausencia.Cantidad > 0 ? (decimal)ausencia.Cantidad : 0,
					};
					txtAusencia.ValueChanged += TxtAusencia_ValueChanged;
					gridAusencias.Add(txtAusencia, col, row);

					i++;
				}
			}
			catch (Exception ex)
			{
				
			}
		}

		/// <summary>
		/// Only updates the enabled state and quantity; it does not call RecalcularAusencias
		/// itself.
		/// </summary>
		[RelayCommand]
		public void SelectedConceptoAusencia10Changed()
		{
			try
			{
				if (ConceptoAusencia10.Codigo == -1)
				{
					ConceptoAusencia10Habilitado = false;
					ConceptoAusencia10Cantidad = 0;
				}
				else
				{
					ConceptoAusencia10Habilitado = true;
				}
			}
			catch (Exception ex)
			{
				
			}
		}

		/// <summary>
		/// Recomputes the absence total after the first picker's quantity changes.
		/// </summary>
		[RelayCommand]
		public void ValueConceptoAusencia10Changed()
		{
			try
			{
				RecalcularAusencias();
			}
			catch (Exception ex)
			{
				
			}
		}

		[RelayCommand]
		public void SelectedConceptoAusencia11Changed()
		{
			try
			{
				if (ConceptoAusencia11.Codigo == -1)
				{
					ConceptoAusencia11Habilitado = false;
					ConceptoAusencia11Cantidad = 0;
				}
				else
				{
					ConceptoAusencia11Habilitado = true;
				}
			}
			catch (Exception ex)
			{
				
			}
		}

		[RelayCommand]
		public void ValueConceptoAusencia11Changed()
		{
			try
			{
				RecalcularAusencias();
			}
			catch (Exception ex)
			{
				
			}
		}

		void TxtAusencia_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				var NumEdit = (NumericEdit)sender;
				if (!NumEdit.Value.HasValue)
				{
					NumEdit.Value = (decimal)0;
				}

				foreach (var ausencias in DetalleTrabajador.Ausencias)
				{
					if (ausencias.Nombre == NumEdit.LabelText)
						ausencias.Cantidad = Convert.ToDouble(NumEdit.Value);
				}

				RecalcularAusencias();
			}
			catch (Exception ex)
			{
				
			}
		}

		/// <summary>
		/// Example: grid absences of 2 and 1.5, a first picker quantity of 3 and a null second
		/// picker give 6.5.
		/// </summary>
		void RecalcularAusencias()
		{
			try
			{
				TotalHorasAusenciaDetalle = 0;
				foreach (var ausencia in DetalleTrabajador.Ausencias)
				{
					TotalHorasAusenciaDetalle += ausencia.Cantidad;
				}
                if (ConceptoAusencia10 != null)
                {
                    TotalHorasAusenciaDetalle += ConceptoAusencia10Cantidad;
                }
                if (ConceptoAusencia11 != null)
                {
                    TotalHorasAusenciaDetalle += ConceptoAusencia11Cantidad;
                }
            }
            catch (Exception ex)
			{
				
			}
		}

		/// <summary>
		/// Skipped while another operation is running. Otherwise it loads the detail, then fills
		/// the pickers, grids and totals in that order.
		/// </summary>
		public async Task CargaDetalle()
		{
            if (IsBusy)
			{
				return;
			}

			IsBusy = true;
			try
			{
				DetalleTrabajador = null;

				if (SelectedTrabajador != null)
				{
					var response = await DataProduccion.GetDetalleTrabajador(App.miMainPage.SettingsService.BBDD.ToString(), SelectedTrabajador.Empresa, Centro.Centro, Centro.Cliente, Centro.Codigo,
                        DateTime.Now.ToString("dd/MM/yyyy"), CabeceraParte.TrabajadorGrabaProduccion, SelectedTrabajador);
					DetalleTrabajador = response;
                    // On a service message it returns before the pickers, grids and totals are
                    // touched.
                    if (!string.IsNullOrWhiteSpace(DetalleTrabajador.Mensaje))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", DetalleTrabajador.Mensaje.Replace("KO-", ""), "Aceptar");
						return;
                    }
                    ComboAusencias10 = new ObservableCollection<Concepto>(DetalleTrabajador.ComboAusencias);
                    ComboAusencias11 = new ObservableCollection<Concepto>(DetalleTrabajador.ComboAusencias);

                    ConceptosLineaProduccion = new ObservableCollection<ConceptoLineaProduccion>(DetalleTrabajador.ConceptosLineaProduccion);

					// Reset first so that a null concept leaves its picker disabled with quantity
					// 0.
					ConceptoAusencia10Habilitado = false;
					ConceptoAusencia10Cantidad = 0;
					ConceptoAusencia11Habilitado = false;
					ConceptoAusencia11Cantidad = 0;

					// A concept with Codigo -1 stays disabled, but its Cantidad is still copied
					// into the quantity.
					ConceptoAusencia10 = DetalleTrabajador.ConceptoAusencia10;
					if (ConceptoAusencia10 != null)
					{
						ConceptoAusencia10Habilitado = ConceptoAusencia10 != null && ConceptoAusencia10.Codigo != -1;
						ConceptoAusencia10Cantidad = ConceptoAusencia10.Cantidad;
					}
					ConceptoAusencia11 = DetalleTrabajador.ConceptoAusencia11;
					if(ConceptoAusencia11 != null)
					{
						ConceptoAusencia11Habilitado = ConceptoAusencia11 != null && ConceptoAusencia11.Codigo != -1;
						ConceptoAusencia11Cantidad = ConceptoAusencia11.Cantidad;
					}

                    // Grids are built after the concepts are set, using the DiaCerrado value
                    // loaded by CargarDatos.
                    CreaGridPresencias(DetalleTrabajador.Presencias);

					CreaGridAusencias(DetalleTrabajador.Ausencias);

					// The totals are worked out from this worker's concepts, not kept from the last one.
					RecalcularPresencias();
					RecalcularAusencias();
				}
			}
			catch (Exception ex)
            {
				
			}
			finally
			{
				IsBusy = false;
			}
		}

        /// <summary>
        /// Returns true only when the service answers "OK" and no exception escapes; CargarDatos
        /// catches its own exceptions, so a failed reload still yields true.
        /// </summary>
        [RelayCommand]
        public async Task<bool> Guardar()
        {
            if (IsBusy)
            {
				return false;
            }

			IsBusy = true;
			try
			{
				// The picker quantity is written onto the selected Concepto instance itself before
				// that instance is stored in the detail.
				DetalleTrabajador.ConceptoAusencia10 = null;
				if (ConceptoAusencia10 != null)
				{
					DetalleTrabajador.ConceptoAusencia10 = ConceptoAusencia10;
					DetalleTrabajador.ConceptoAusencia10.Cantidad = ConceptoAusencia10Cantidad;
				}
				DetalleTrabajador.ConceptoAusencia11 = null;
				if (ConceptoAusencia11 != null)
				{
					DetalleTrabajador.ConceptoAusencia11 = ConceptoAusencia11;
					DetalleTrabajador.ConceptoAusencia11.Cantidad = ConceptoAusencia11Cantidad;
				}
				// Totals are taken from the detail fields as last recomputed, not summed again
				// here.
				DetalleTrabajador.TotalHorasPresencia = TotalHorasPresenciaDetalle;
				DetalleTrabajador.TotalHorasAusencia = TotalHorasAusenciaDetalle;
				DetalleTrabajador.ConceptosLineaProduccion = ConceptosLineaProduccion.ToList();

				// The date comes from the detail's own Fecha, unlike the load calls, which use
				// today.
				var response = await DataProduccion.UpdateDetalleTrabajador(App.miMainPage.SettingsService.BBDD.ToString(), DetalleTrabajador.Empresa, Centro.Centro, Centro.Cliente, Centro.Codigo,
					DetalleTrabajador.Fecha.ToString("dd/MM/yyyy"), DetalleTrabajador);
				if (response != "OK")
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", response.Replace("KO-", ""), "Aceptar");
					return false;
                }
				// Reloads while IsBusy is still true; CargarDatos's default does not check it, and
				// its finally clears IsBusy before this method's finally runs.
				await CargarDatos();
			}
			catch (Exception ex)
			{
				return false;
			}
			finally
			{
				IsBusy = false;
			}
			return true;
		}

		/// <summary>
		/// On an "OK" answer only DiaCerrado is set; nothing is reloaded, and the editors keep
		/// their enabled state until they are rebuilt.
		/// </summary>
		public async Task CerrarDia()
		{
			if(IsBusy)
			{
				return;
			}

			IsBusy = true;
			try
			{

				var response = await DataProduccion.CerrarDia(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, Centro.Centro, Centro.Cliente, Centro.Codigo,
					App.miMainPage.SettingsService.Trabajador, DateTime.Now.ToString("dd/MM/yyyy"), CabeceraParte.TrabajadorGrabaProduccion);

				if (response != "OK")
				{
                    await App.miMainPage.DisplayAlert("¡Atención!", response.Replace("KO-", ""), "Aceptar");
					return;
				}

				DiaCerrado = true;
			}
			catch (Exception ex)
            {
				
			}
			finally
			{
				IsBusy = false;
			}
		}
    }
}
