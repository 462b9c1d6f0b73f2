namespace EvvoVan.Views.Configuracion;

/// <summary>
/// Log out, from the side menu: clears the session (the saved sessions of other companies stay)
/// and goes back to the welcome page.
/// </summary>
public partial class CerrarSesionPage : ContentPage
{
    public CerrarSesionPage()
    {
        InitializeComponent();
    }

    private void btnCerrarSesion_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.CerrarSesion(false);
        }
        catch (Exception)
        {
        }
    }

    private async void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            await App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception)
        {
        }
    }
}
