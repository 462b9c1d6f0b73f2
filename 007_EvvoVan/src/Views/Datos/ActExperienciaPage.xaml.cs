/*
 * Shows a form for one experience record, bound to a view model passed into the constructor. Shell
 * query parameters decide whether the page opens for a new record, which sets a flag on that view
 * model. Clicking an error icon on a DevExpress editor shows that editor's help text in a popup,
 * and a button clears and closes it. When the save button loads, the view model's data loading
 * starts on a background thread.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Views.Datos;

public partial class ActExperienciaPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Stays null if InitializeComponent throws before assignment, which is why btnGuardar_Loaded
    /// checks it.
    /// </summary>
    ActExperienciaViewModel _viewModel;

    public ActExperienciaPage(ActExperienciaViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActExperiencia.PageTitle;
            BindingContext = viewModel;
            _viewModel = viewModel;
        }
        catch
        {
        }
    }

    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                string sNUEVO = (string)query.GetValueOrDefault("NUEVO");
                // Only the exact value "S" marks a new record; a missing key or any other value
                // clears the flag.
                if (sNUEVO == "S")
                {
                    Title = "Nueva experiencia";
                    _viewModel.bAccedeAInsertarNoValidarAlEntrar = true;
                }
                else
                {
                    _viewModel.bAccedeAInsertarNoValidarAlEntrar = false;
                }
            }
        }
        catch
        {
        }
    }

    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try { App.miMainPage.NavigationService.PopAsync(); }
        catch  {}
    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            // An editor type not listed here leaves the previous message in place, but the popup
            // still opens.
            if (sender is DevExpress.Maui.Editors.TextEdit)
                lblError.Text = ((DevExpress.Maui.Editors.TextEdit)sender).HelpText;
            else if (sender is DevExpress.Maui.Editors.ComboBoxEdit)
                lblError.Text = ((DevExpress.Maui.Editors.ComboBoxEdit)sender).HelpText;
            else if (sender is DevExpress.Maui.Editors.DateEdit)
                lblError.Text = ((DevExpress.Maui.Editors.DateEdit)sender).HelpText;
            else if (sender is DevExpress.Maui.Editors.MultilineEdit)
                lblError.Text = ((DevExpress.Maui.Editors.MultilineEdit)sender).HelpText;
            popUpError.IsOpen = true;
        }
        catch { }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Emptying the text matters because an unlisted editor type would otherwise reopen the
            // popup with a stale message.
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch 
        {
        }
    }

    private void btnGuardar_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // CargaDatos is not awaited, so this handler returns at once and exceptions from
                // the task escape this try block.
                Task.Run(()
                 => _viewModel.CargaDatos());

            }

        }
        catch { }
    }
}
