/*
 * Creates its view model as binding context at construction, then asks it to load data once the
 * inner stack layout loads.
 */
using EvvoVan.ViewModels.Otros;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Views.Otros;

public partial class ConexionPage : ContentPage
{
    ConexionPageViewModel viewModel;

    public ConexionPage()
    {
        try
        {

            InitializeComponent();
            // Kept in the field so the load handler reaches the bound instance.
            BindingContext = this.viewModel = new ConexionPageViewModel();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Se llama cuando el control cumple el layout INTERNO.
    /// </summary>
    void VerticalStackLayout_Loaded(object sender, EventArgs e)
    {
        try
        {
            // Null if construction threw before assignment.
            if (viewModel != null)
                viewModel.CargaDatos();
        }
        catch (Exception ex)
        {
        }
    }
}
