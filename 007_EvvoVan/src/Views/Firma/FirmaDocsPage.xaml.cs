using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Firma;
using DevExpress.Maui.Core.Internal;
using System.ComponentModel;

namespace EvvoVan.Views.Firma;

public partial class FirmaDocsPage : ContentPage
{
    /// <summary>
    /// Each page instance owns its own view model; it is the page's binding context and is never
    /// replaced, so the null checks below only guard against future changes.
    /// </summary>
    private FirmaDocsViewModel viewModel = new FirmaDocsViewModel();
	private FuncionesGlobales fg = new FuncionesGlobales();
    private bool bRecargar, bSeleccionados;

	public FirmaDocsPage()
	{
		try
		{
			InitializeComponent();

            Title = RoutesHelper.PageFirmaDocs.PageTitle;
            BindingContext = viewModel;
			popUpFiltros.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
			popUpRecMed.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
            popUpAvisosGenericos.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
			popupAceptaRechazaTodos.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;

			// When the signing method is "3" after a load, multi-selection is switched off and
			// every document is unselected so no stale selection survives the new data.
			viewModel.ActualizaSeleccionMultiple += () => {
				if (viewModel.sMetodoFirma == "3")
				{
                    viewModel.PermiteSeleccion = false;
                    checkSeleccionarTodos.IsEnabled = false;
                    checkSeleccionarTodos.IsChecked = false;

                    // IsBusy brackets the bulk change; popUpCargando_Closing refuses to close the
                    // loading popup while it is true.
                    viewModel.IsBusy = true;
                    viewModel.FirmaDocumentosDataCollection.ForEach(c => c.Seleccionado = false);
                    viewModel.IsBusy = false;

                    viewModel.TextoSeleccionActivadaDesactivada = "SELECCIÓN DESACTIVADA";
                }
            };

            // The first argument is true only for users who are not staff (EsTrabajador false).
            menuInferior.Personalizar(!((App.miMainPage.SettingsService.EsTrabajador) ? true : false), 2); ;
        }
		catch (Exception ex)
		{
		}
	}

	protected override void OnAppearing()
	{
		try
		{
			// The first appearance skips the reload because btnFiltros_Loaded already starts the
			// initial load with CargaDatos(false); every later return to the page reloads with
			// CargaDatos(true).
			if (bRecargar)
			{
				viewModel.TextoCargando = "Un segundo...";
                // Loading runs off the UI thread so OnAppearing returns at once; the view model is
                // expected to raise property changes from there.
                Task.Run(() => {
                    viewModel.CargaDatos(true);
                });
			}
			else
			{
                bRecargar = true;
            }

			// Resets the select-all toggle state so the next tap on the select-all check marks
			// every document again.
			bSeleccionados = false;
			
			if (viewModel != null && viewModel.sMetodoFirma == "3")
			{
				if (viewModel.SelectedAmbito == "Pendientes de Firma")
				{
					frameSeleccion.IsVisible = true;
				}
            }
        }
		catch (Exception ex)
		{
		}

		base.OnAppearing();
	}

	/// <summary>
	/// Keeps the loading popup open while the view model reports work in progress.
	/// </summary>
	private void popUpCargando_Closing(object sender, CancelEventArgs e)
	{
		try
        {
			if(viewModel != null)
			{
				if (viewModel.IsBusy)
				{
                    e.Cancel = true;
                }
			}
        }
		catch (Exception ex)
		{
		}
    }

	private void FiltroTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		try
        {
            popUpFiltros.IsOpen = true;
        }
		catch (Exception ex)
		{
		}
    }

	private void SeleccionTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		try
        {
            // The label text doubles as the selection state, so these strings must match exactly
            // what is assigned below and in the view model.
            if (viewModel.TextoSeleccionActivadaDesactivada == "SELECCIÓN ACTIVADA")
            {
                viewModel.PermiteSeleccion = false;
                checkSeleccionarTodos.IsEnabled = false;
                checkSeleccionarTodos.IsChecked = false;

                viewModel.IsBusy = true;
                viewModel.FirmaDocumentosDataCollection.ForEach(c => c.Seleccionado = false);
                viewModel.IsBusy = false;
                // Clearing this keeps the select-all toggle in step with the now empty selection.
                bSeleccionados = false;

                viewModel.TextoSeleccionActivadaDesactivada = "SELECCIÓN DESACTIVADA";
            }
            else
            {
                viewModel.PermiteSeleccion = true;
                checkSeleccionarTodos.IsEnabled = true;
                checkSeleccionarTodos.IsChecked = false;

                viewModel.TextoSeleccionActivadaDesactivada = "SELECCIÓN ACTIVADA";
            }
        }
		catch (Exception ex)
		{
		}
	}

	private void TapGestureDesdeRecognizer_Tapped(object sender, TappedEventArgs e)
	{
        // Passing null is harmless because the click handler never reads its EventArgs.
        btnFechaDesde_Clicked(sender, null);
    }

	private void TapGestureHastaRecognizer_Tapped(object sender, TappedEventArgs e)
	{
        btnFechaHasta_Clicked(sender, null);
    }

	private void btnFechaDesde_Clicked(object sender, EventArgs e)
	{
		DateTime dtFechaDesde = DateTime.Now.Date;

		try
        {
            // An empty string means no date filter; the picker then opens on today. The stored
            // text is "dd/MM/yyyy" and DateTime.Parse reads it with the current culture, so a
            // culture with another day/month order would misread it or throw, and the throw is
            // swallowed.
            if (viewModel.SelectedFechaDesde != "")
            {
				dtFechaDesde = DateTime.Parse(viewModel.SelectedFechaDesde);
            }

            dpFechaDesde.Date = dtFechaDesde;
#if ANDROID
            (dpFechaDesde.Handler as Microsoft.Maui.Handlers.IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFechaDesde.Focus();
        }
		catch (Exception ex)
		{
		}
    }

	private void btnFechaHasta_Clicked(object sender, EventArgs e)
	{
        DateTime dtFechaHasta = DateTime.Now.Date;

        try
        {
            if (viewModel.SelectedFechaHasta != "")
            {
                dtFechaHasta = DateTime.Parse(viewModel.SelectedFechaHasta);
            }

            dpFechaHasta.Date = dtFechaHasta;
#if ANDROID
            (dpFechaHasta.Handler as Microsoft.Maui.Handlers.IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFechaHasta.Focus();
        }
        catch (Exception ex)
        {
        }
    }

	private void btnCancelarFiltros_Clicked(object sender, EventArgs e)
	{
		try
        {
            popUpFiltros.IsOpen = false;

            // Builds the filter summary, e.g. "Filtro activado: Pendientes de Firma, Desde:
            // 01/03/2024 hasta 31/03/2024"; each date part appears only when that date is set.
            viewModel.TextoFiltro = "Filtro activado: " + viewModel.SelectedAmbito;

            if (viewModel.SelectedFechaDesde != "")
            {
				viewModel.TextoFiltro = viewModel.TextoFiltro + ", Desde: " + viewModel.SelectedFechaDesde;
			}

            if (viewModel.SelectedFechaHasta != "")
            {
                viewModel.TextoFiltro = viewModel.TextoFiltro + " hasta " + viewModel.SelectedFechaHasta;
            }

			// Multi-selection is offered only for signing method "3" while viewing documents
			// pending signature; leaving that view also clears any selection so hidden documents
			// cannot be signed in bulk.
			if (viewModel.sMetodoFirma == "3" && viewModel.SelectedAmbito == "Pendientes de Firma")
			{
				frameSeleccion.IsVisible = true;
				viewModel.PermiteSeleccion = true;
            }
			else if (viewModel.sMetodoFirma == "3" && viewModel.SelectedAmbito != "Pendientes de Firma")
            {
				frameSeleccion.IsVisible = false;
                viewModel.PermiteSeleccion = false;

				checkSeleccionarTodos.IsChecked = false;
                viewModel.IsBusy = true;
                viewModel.FirmaDocumentosDataCollection.ForEach(c => c.Seleccionado = false);
                viewModel.IsBusy = false;
                checkSeleccionarTodos.IsEnabled = false;
                viewModel.TextoSeleccionActivadaDesactivada = "SELECCIÓN DESACTIVADA";
            }
			else
			{
                viewModel.PermiteSeleccion = false;
                checkSeleccionarTodos.IsEnabled = false;
                viewModel.TextoSeleccionActivadaDesactivada = "SELECCIÓN DESACTIVADA";
                frameSeleccion.IsVisible = false;
            }

			cboTipo.IsDropDownOpen = false;

            // Runs last so the filter is applied after the selection state has been settled.
            viewModel.FiltrarCommand.Execute(null);
        }
		catch (Exception ex)
		{
		}
	}

	private void btnFiltros_Loaded(object sender, EventArgs e)
	{
		try
        {
            if (viewModel != null)
            {
                Task.Run(() => {
                    viewModel.CargaDatos(false);
                });
            }

			// Closes the popup kept on the main page once this page has loaded, and clears the
			// reference so it is not closed twice.
			if(App.miMainPage.popup != null)
			{
				App.miMainPage.popup.CloseAsync();
				App.miMainPage.popup = null;
			}
        }
		catch (Exception ex)
		{
		}
    }

	private void tbFiltros_Clicked(object sender, EventArgs e)
	{
		try
        {
            popUpFiltros.IsOpen = true;
        }
		catch (Exception ex)
		{
		}
    }

	private void dpFechaDesde_DateSelected(object sender, DateChangedEventArgs e)
	{
		try
        {
            if (viewModel != null)
            {
                // Stored in the same "dd/MM/yyyy" form that btnFechaDesde_Clicked parses back.
                viewModel.SelectedFechaDesde = dpFechaDesde.Date?.ToString("dd/MM/yyyy");
                lblFechaDesde.Text = viewModel.SelectedFechaDesde;
            }
        }
		catch (Exception ex)
		{
		}
    }

	private void dpFechaHasta_DateSelected(object sender, DateChangedEventArgs e)
	{
		try
        {
            if (viewModel != null)
            {
                viewModel.SelectedFechaHasta = dpFechaHasta.Date?.ToString("dd/MM/yyyy");
                lblFechaHasta.Text = viewModel.SelectedFechaHasta;
            }
        }
		catch (Exception ex)
		{
		}
    }

	private void popupAceptaRechazaTodos_Closing(object sender, CancelEventArgs e)
	{
		try
        {
			if(viewModel != null)
			{
				// While the view model still asks for an accept or decline answer, the popup
				// cannot be dismissed.
				if(viewModel.MostrarAceptoRechazoPopUp)
				{
                    e.Cancel = true;
				}
			}
        }
		catch (Exception ex)
		{
		}
    }

	private void ChoiceChipGroup_ChipTap(object sender, DevExpress.Maui.Editors.ChipEventArgs e)
	{
		try
        {
			if(viewModel != null)
			{
                DevExpress.Maui.Editors.ChoiceChipGroup objCadena = (DevExpress.Maui.Editors.ChoiceChipGroup)sender;

                // Matches on the chip caption, so these strings must stay identical to the XAML
                // text; any other chip leaves both flags unchanged.
                if(objCadena.SelectedChip.Text == "RENUNCIO al reconocimiento médico")
				{
					viewModel.SelectedRechazo = true;
					viewModel.SelectedAcepto = false;
                }
				else if(objCadena.SelectedChip.Text == "ACEPTO el reconocimiento médico")
				{
                    viewModel.SelectedRechazo = false;
                    viewModel.SelectedAcepto = true;
                }
			}
        }
		catch (Exception ex)
		{
		}
	}

	private void rbtnAcepto_CheckedChanged(object sender, EventArgs e)
	{
		try
        {
			// Only the box being checked clears the other, so both may end up unchecked but never
			// both checked.
			if(rbtnAcepto.IsChecked.GetValueOrDefault())
				rbtnRechazar.IsChecked = false;
        }
		catch (Exception ex)
		{
		}
	}

	private void rbtnRechazar_CheckedChanged(object sender, EventArgs e)
	{
		try
        {
			if(rbtnRechazar.IsChecked.GetValueOrDefault())
				rbtnAcepto.IsChecked = false;
        }
		catch (Exception ex)
		{
		}
    }

	private void CheckEdit_CheckedChanged(object sender, EventArgs e)
	{
        try
        {
			// Toggles between selecting all and none, based on the page's own flag rather than the
			// check box value.
			if(bSeleccionados)
			{
                viewModel.IsBusy = true;
                viewModel.FirmaDocumentosDataCollection.ForEach(c => c.Seleccionado = false);
                viewModel.IsBusy = false;
                bSeleccionados = false;
            }
			else
			{
                viewModel.IsBusy = true;
                viewModel.FirmaDocumentosDataCollection.ForEach(c => c.Seleccionado = true);
                viewModel.IsBusy = false;
                bSeleccionados = true;
            }
        }
        catch (Exception ex)
        {
        }
    }

	private void cboTipo_SelectionChanged(object sender, EventArgs e)
	{
        try
        {
            // Index 1 clears both dates, meaning no date range; any other choice sets the last
            // month, e.g. opened on 15/03 it gives 15/02 to 15/03.
            if (cboTipo.SelectedIndex == 1)
            {
                viewModel.SelectedFechaDesde = "";
                viewModel.SelectedFechaHasta = "";
            }
            else
            {
                viewModel.SelectedFechaDesde = DateTime.Now.AddMonths(-1).ToString("dd/MM/yyyy");
                viewModel.SelectedFechaHasta = DateTime.Now.ToString("dd/MM/yyyy");
            }

            lblFechaDesde.Text = viewModel.SelectedFechaDesde;
            lblFechaHasta.Text = viewModel.SelectedFechaHasta;
        }
        catch (Exception ex)
        {
        }
    }
}
