/*
 * Code-behind for a page that edits one language entry, bound to an injected ActIdiomasViewModel
 * that both stores and exposes as BindingContext. Navigation query data can switch the page into
 * new-entry mode. Editor error icons copy the editor's help text into a popup that a button clears
 * and closes. Data loading starts when the back button loads, and a loading popup stays open while
 * the view model is busy.
 */
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;
using EvvoVan.ViewModels.MisDatos;
using SkiaSharp.Extended.UI.Controls;

namespace EvvoVan.Views.Datos;

public partial class ActIdiomasPage : ContentPage, IQueryAttributable
{
    private ActIdiomasViewModel viewModel;
    public ActIdiomasPage(ActIdiomasViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            this.viewModel = viewModel;
            BindingContext = viewModel;
        }
        catch (Exception ex)
        {
            
        }
    }
    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                // A missing NUEVO key gives null, so the title stays unchanged; only the exact
                // string "S" switches to new-entry mode, and a non-string value throws on the
                // cast.
                if ((string)query.GetValueOrDefault("NUEVO") == "S")
                {
                    Title = "Nuevo idioma";
                    // In new-entry mode there is nothing to delete, so the delete button is
                    // relabelled as cancel.
                    btnEliminar.Text = "Cancelar";
                }
            }            
        }
        catch (Exception ex)
        {
            
        }
    }
    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is TextEdit)
            {
                lblError.Text = (sender as TextEdit).HelpText;
            }
            else if (sender is ComboBoxEdit)
            {
                lblError.Text = (sender as ComboBoxEdit).HelpText;
            }
            else if (sender is DateEdit)
            {
                lblError.Text = (sender as DateEdit).HelpText;
            }

            // The popup opens for any sender, keeping the previous label text when the sender is
            // none of the three editor types.
            popUpError.IsOpen = true;
        }
        catch (Exception ex)
        {
            
        }
    }
    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception ex)
        {
            
        }
    }
    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {
        }
    }
    private void btnVolver_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (viewModel != null)
            {
                // Loading is tied to this button's Loaded event rather than the constructor, so it
                // runs once the page content is in place.
                viewModel.CargaDatos();
            }
        }
        catch (Exception ex)
        {
            
        }
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (viewModel != null)
            {
                if (viewModel.IsBusy)
                {
                    // Cancelling the close keeps the loading popup visible until IsBusy turns
                    // false.
                    e.Cancel = true;
                }                
            }
        }
        catch (Exception ex)
        {
            
        }
    }

}
