/*
 * Shows a message in a toolkit popup through a PopupViewModel binding, with optional accept and
 * cancel buttons. Each button closes the popup and hands the caller true for accept or false for
 * cancel; the exit flag swaps the image for the exit icon.
 */
using CommunityToolkit.Maui.Views;

namespace EvvoVan.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopupContentView : Popup
{
    public string sInfoText = "Un segundo...";

    public PopupContentView(string sInfoText, bool bMostrarBotones = false, bool bMostrarCancelar = false, bool bEsSalir = false)
	{
        try
        {
			InitializeComponent();

            this.BindingContext = new PopupViewModel(sInfoText);

            btnAceptar.IsVisible = bMostrarBotones;
            // Cancel shows only when both flags are set, so bMostrarCancelar true with
            // bMostrarBotones false hides both buttons.
            btnCancelar.IsVisible = bMostrarBotones && bMostrarCancelar;

            if (bEsSalir == true)
            {
                image.Source = "salir.png";
            }
        }
        catch (Exception ex)
        {
        }
    }

    private async void btnAceptar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The token is cancelled after five seconds if CloseAsync has not finished by then.
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            await CloseAsync(true, cts.Token); // true para devolver OK
        }
        catch (Exception ex)
        {
        }
    }


    private async void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            await CloseAsync(false, cts.Token);
        }
        catch (Exception ex)
        {
        }
    }
}
