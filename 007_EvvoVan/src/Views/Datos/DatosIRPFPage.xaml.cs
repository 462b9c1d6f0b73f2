/*
 * Code-behind for the IRPF data page, bound to a DatosIRPFViewModel. It passes the ascendant and
 * descendant lists to their edit pages through App.miMainPage.SettingsService. A new entry gets a
 * "NUEVO" flag and a "NUMERO" value; an existing entry gets its "SELECCIONADO" index. When the
 * page is shown again, ApplyQueryAttributes or OnAppearing loads the lists back into the view
 * model. The handlers wrap their work in try/catch blocks that discard exceptions, so a failure
 * leaves the page unchanged and shows nothing to the user.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Maui.Editors;

namespace EvvoVan.Views.Datos;

public partial class DatosIRPFPage : ContentPage, IQueryAttributable
{
    DatosIRPFViewModel? _viewModel;

    /// <summary>
    /// Starts false, so the first OnAppearing only sets it to true. Only later appearances, such as
    /// returning from an edit page, run the reload branch.
    /// </summary>
    bool bRecargar = false;

    public DatosIRPFPage(DatosIRPFViewModel viewModel)
	{
		try
		{
			InitializeComponent();
			Title = RoutesHelper.PageDatosIRPF.PageTitle;
			BindingContext = viewModel;
			_viewModel = viewModel;
		}
		catch (Exception)
		{

		}
	}

    protected override void OnAppearing()
    {
        try
        {
            // The task is not awaited, so OnAppearing goes on at once without waiting for
            // NuevoCertificado to finish.
            Task.Run(() =>
            {
                return _viewModel!.NuevoCertificado();
            });

            if (bRecargar)
            {
                // A plain return brings no query, so ApplyQueryAttributes doesn't run: the lists
                // the descendant and ascendant pages left in the settings are taken here.
                _viewModel!.ActualizarAscendientesDescendientes();
                _viewModel!.ActualizaAltura();

                // A "OK" message is cleared, and editing is switched off, so the page goes back to
                // read-only once the saved state has been seen.
                if (_viewModel.DatosIRPF!.Mensaje == "OK")
                {
                    _viewModel.DatosIRPF!.Mensaje = null;
                    _viewModel.EstaHabilitado = false;
                }
            }
            else
            {
                bRecargar = true;
            }
        }
        catch (Exception)
        {
        }

        // Siempre se tiene que ejecutar al final
        base.OnAppearing();
    }

    private async void btnNuevoDescendiente_Clicked(object sender, EventArgs e)
    {
        var parametro = new Dictionary<string, object>();

        try
        {
            parametro.Add("NUEVO", "S");

            // With both lists empty the next number is 0. Otherwise it is one more than the
            // highest Numero in either list. For example, ascendants 1 and 3 with descendant 2
            // give Max(3, 2) + 1 = 4. DefaultIfEmpty lets an empty list count as the default value
            // instead of making Max throw.
            if (_viewModel!.AscendienteCollection.Count == 0 && _viewModel.DescendienteCollection.Count == 0)
                parametro.Add("NUMERO", 0);
            else
                parametro.Add("NUMERO", Math.Max(_viewModel!.AscendienteCollection.Select(asc => asc.Numero).DefaultIfEmpty().Max(), _viewModel.DescendienteCollection.Select(desc => desc.Numero).DefaultIfEmpty().Max()) + 1);

            // The edit page reads the list from the settings service, not from the query, so a
            // copy of the current collection is stored before navigating.
            App.miMainPage!.SettingsService.Descendientes = _viewModel.DescendienteCollection.ToList();

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDescendiente.PageRoute, parametro, true, false);
        }
        catch (Exception)
        {

        }
    }
    private async void btnNuevoAscendiente_Clicked(object sender, EventArgs e)
    {
        var parametro = new Dictionary<string, object>();

        try
        {
            parametro.Add("NUEVO", "S");

            if (_viewModel!.AscendienteCollection.Count == 0 && _viewModel.DescendienteCollection.Count == 0)
                parametro.Add("NUMERO", 0);
            else
                parametro.Add("NUMERO", Math.Max(_viewModel!.AscendienteCollection.Select(asc => asc.Numero).DefaultIfEmpty().Max(), _viewModel.DescendienteCollection.Select(desc => desc.Numero).DefaultIfEmpty().Max()) + 1);

            // The same numbering as for descendants is used, so ascendants and descendants share
            // one sequence of Numero values.
            App.miMainPage!.SettingsService.Ascendientes = _viewModel.AscendienteCollection.ToList();

            // This call is not awaited, so the handler returns before navigation completes.
            App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActAscendiente.PageRoute, parametro, true, false);
        }
        catch (Exception)
        {

        }
    }

    private async void btnDescendiente_Clicked(object sender, EventArgs e)
    {
        var parametro = new Dictionary<string, object>();

        try
        {
            // The tapped control's BindingContext is the row's Descendiente. IndexOf returns -1 if
            // that item is no longer in the collection.
            var _descendiente = (Descendiente)((Microsoft.Maui.Controls.BindableObject)sender).BindingContext;

            parametro.Add("SELECCIONADO", _viewModel!.DescendienteCollection.IndexOf(_descendiente));

            App.miMainPage!.SettingsService.Descendientes = _viewModel.DescendienteCollection.ToList();

            App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDescendiente.PageRoute, parametro, true, false);
        }
        catch (Exception)
        {

        }
    }

    private async void btnAscendiente_Clicked(object sender, EventArgs e)
    {
        var parametro = new Dictionary<string, object>();

        try
        {
            // The ascendant row is resolved the same way as a descendant row, and its position in
            // AscendienteCollection is sent as "SELECCIONADO".
            var _ascendiente = (Ascendiente)((Microsoft.Maui.Controls.BindableObject)sender).BindingContext;

            parametro.Add("SELECCIONADO", _viewModel!.AscendienteCollection.IndexOf(_ascendiente));

            App.miMainPage!.SettingsService.Ascendientes = _viewModel.AscendienteCollection.ToList();

            App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActAscendiente.PageRoute, parametro, true, false);
        }
        catch (Exception)
        {

        }
    }

    private void btnModificar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Enables the editors; the Cancelar button and a later "OK" message switch them off
            // again.
            _viewModel!.EstaHabilitado = true;
        }
        catch (Exception)
        {

        }
    }

    private async void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // When confirming is obligatory, cancelling asks whether to leave. Answering "Si" ends
            // the session through CerrarSesion(true), and "No" keeps the page open. Otherwise the
            // edits are dropped by disabling the editors and reloading the data.
            if (App.miMainPage!.SettingsService.Obligatorio)
            {
                string sMensaje = "Es obligatorio confirmar los datos para el cálculo del IRPF.";
                sMensaje += " ¿Estás seguro de que quieres salir?";

                if (await ((Microsoft.Maui.Controls.Page)App.miMainPage!).DisplayAlert("¡Atención!", sMensaje, "Si", "No"))
                    App.miMainPage!.CerrarSesion(true);
            }
            else
            {
                _viewModel!.EstaHabilitado = false;
                _viewModel.CargaDatos();
            }
        }
        catch (Exception)
        {

        }
    }

    private void ErrorIconClicked(object? sender, EventArgs e)
    {
        try
        {
            // Copies the HelpText of whichever editor raised the click into the popup. Any other
            // sender keeps the previous text, but the popup still opens.
            if (sender is TextEdit textEdit)
                lblError.Text = textEdit.HelpText;
            else if (sender is ComboBoxEdit comboBox)
                lblError.Text = comboBox.HelpText;
            else if (sender is DateEdit dateEdit)
                lblError.Text = dateEdit.HelpText;

            popUpError.IsOpen = true;
        }
        catch (Exception)
        {
        }
    }

    private void chkDiscapacidad33_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // The 33% and 65% checkboxes are exclusive: checking one unchecks the other. Reduced
            // mobility is enabled only while 33% is checked, and its checkbox is cleared
            // otherwise.
            if (chkDiscapacidad33.IsChecked.GetValueOrDefault())
                chkDiscapacidad65.IsChecked = false;

            _viewModel!.MovilidadHabilitado = chkDiscapacidad33.IsChecked.GetValueOrDefault();

            if (!_viewModel.MovilidadHabilitado)
                chkMovilidadReducida.IsChecked = false;

            _viewModel.ActualizaCertiDisca(chkDiscapacidad33.IsChecked!.Value, chkDiscapacidad65.IsChecked!.Value);
        }
        catch (Exception)
        {
        }
    }

    private void chkDiscapacidad65_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkDiscapacidad65.IsChecked.GetValueOrDefault())
                chkDiscapacidad33.IsChecked = false;

            // This reads the 33% box, not the 65% one. Checking 65% unchecks 33%, which here
            // disables reduced mobility and clears it.
            _viewModel!.MovilidadHabilitado = chkDiscapacidad33.IsChecked.GetValueOrDefault();

            if (!_viewModel.MovilidadHabilitado)
                chkMovilidadReducida.IsChecked = false;

            _viewModel.ActualizaCertiDisca(chkDiscapacidad33.IsChecked!.Value, chkDiscapacidad65.IsChecked!.Value);
        }
        catch (Exception)
        {
        }
    }

    private async void Label_Loaded(object? sender, EventArgs e)
    {
        try
        {
            // Para saber si mostramos un texto o un control: enCampañaRenta == "N"

            if (_viewModel!.EnCampañaRenta == "N" && sender is Label label && label!.FontSize == 30 && !label.IsVisible)
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // Outside the tax campaign, hidden labels with font size 30 show when
                    // MostrarSoloLectura is true. Otherwise, hidden ContentViews with height 53
                    // show only when it is false. Size is the only thing that picks out the
                    // targeted elements.
                    label.IsVisible = Convert.ToBoolean(_viewModel.DatosIRPF!.MostrarSoloLectura);
                });
            else if (sender is ContentView control && control!.HeightRequest == 53 && !control!.IsVisible)
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    control.IsVisible = !Convert.ToBoolean(_viewModel.DatosIRPF!.MostrarSoloLectura);
                });
        }
        catch (Exception)
        {
        }
    }

    private void Button_Clicked(object? sender, EventArgs e)
    {
        try
        {
            // Clears the message and closes the error popup opened by ErrorIconClicked.
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }

    private void popUpCargando_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            // Cancels closing the loading popup while the view model is busy, so it stays up until
            // the work ends.
            if (_viewModel is not null && _viewModel.IsBusy)
            {
                e.Cancel = true;
            }
        }
        catch (Exception)
        {
        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // The query contents are not read. The lists are reloaded from what the edit pages
            // left in the settings service.
            _viewModel!.ActualizarAscendientesDescendientes();
        }
        catch (Exception)
        {
        }
    }
}
