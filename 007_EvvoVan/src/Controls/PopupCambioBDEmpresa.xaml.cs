/*
 * Shows the saved database and company sessions in a popup and lets the user switch to one, delete
 * one or start a new connection. StackLayout_Loaded fills listaSesiones from the settings service,
 * puts the active session in the header labels and removes it from the list. Taps mark one entry
 * as selected. Accept then reads that mark and navigates to the log-in route with that session's
 * user and token. Every handler catches its own exceptions.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Views;

namespace EvvoVan.Controls;

public partial class PopupCambioBDEmpresa : CommunityToolkit.Maui.Views.Popup
{
    /// <summary>
    /// Null until StackLayout_Loaded runs, so a tap or accept before then throws and is swallowed.
    /// </summary>
    List<BBDDEmpresa> listaSesiones;

    public PopupCambioBDEmpresa()
	{
		try
		{
			InitializeComponent();
			// Pixel width divided by density gives device-independent units, e.g. 1080 px at
			// density 3 makes a 360-unit minimum.
			MainContentGrid.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
		}
		catch (Exception)
		{				
		}
	}
    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
		try
		{

			Close();
		}
		catch (Exception)
		{
		}

    }
	private async void btnAceptar_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The tap handler clears every other mark, so this finds at most the one entry tapped
			// last.
			BBDDEmpresa selectedBBDDEmpresa = listaSesiones.FirstOrDefault(h => h.Seleccionado);

			if (selectedBBDDEmpresa == null)
			{
				await App.miMainPage.DisplayAlert("Atención", "Debe seleccionar una sesión válida, para poder cambiar de conexión", "Aceptar");
				return;
			}

			App.miMainPage.popup = new PopupContentView("Cambiando sesión...", false, false, true);
			App.miMainPage.ShowPopup(App.miMainPage.popup);
			await Task.Delay(120);

			Close();
			App.miMainPage.HuboCambioConexion = true;
			App.miMainPage.CurrentItem = App.miMainPage.Items[15];

			Page vistaActual = Shell.Current.Navigation.NavigationStack.LastOrDefault();
			// Takes the route text after its last underscore, lowercased, e.g. "x_PageLogin" gives
			// "pagelogin", to compare with the type name of the top page.
			string nombrePaginaActual = RoutesHelper.PageLogin.PageRoute.Substring(RoutesHelper.PageLogin.PageRoute.LastIndexOf('_') + 1).ToLower();
			// If the log-in page is already on top, it is removed so the navigation below does not
			// stack a second copy.
			if (vistaActual != null && nombrePaginaActual.Equals(vistaActual.GetType().Name.ToLower()))
			{
				App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 1]);
			}

			App.miMainPage.SettingsService.Obligatorio = false;
			IDictionary<string, object> values = new Dictionary<string, object>();

			// These keys tell the log-in page that this is a session switch and which user and
			// token to use.
			values.Add("CAMBIOCONEXION", "S");
			values.Add("USUARIOCONEXION", selectedBBDDEmpresa.Usuario);
			values.Add("TOKENCONEXION", selectedBBDDEmpresa.TokenUsuario);

			await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageLogin.PageRoute, values, true);
		}
		catch (Exception)
		{

			// Even on failure the popup closes rather than staying open.
			Close();
		}
	}
	private async void imgBtnBorrarConexion_Clicked(object sender, EventArgs e)
    {
        try
        {
			if(await App.miMainPage.DisplayAlert("Ups...","Se borrará esta sesión de las disponibles, ¿estás seguro?","Sí", "No"))
			{
                // Each row's delete button is bound to its own session item.
                BBDDEmpresa BBDDEmpresaABorrar = (BBDDEmpresa)((ImageButton)sender).BindingContext;
                listaSesiones.Remove(BBDDEmpresaABorrar);
                // Clearing ItemsSource first forces the CollectionView to redraw, because a List
                // raises no change notifications.
                collectionBBDDEmpresas.ItemsSource = null;
                collectionBBDDEmpresas.ItemsSource = listaSesiones;
				List<BBDDEmpresa> listaUltimasSesiones = App.miMainPage.SettingsService.BBDDEmpresasGuardadas;
                // The stored list is changed by database, company, user and candidate code and then
                // assigned back, so the settings service saves the removal. If no entry matches,
                // FindIndex returns -1 and RemoveAt throws, which the catch swallows.
                listaUltimasSesiones.RemoveAt(listaUltimasSesiones.FindIndex(h => (h.BBDD == BBDDEmpresaABorrar.BBDD) && (h.Empresa == BBDDEmpresaABorrar.Empresa) && (h.Usuario == BBDDEmpresaABorrar.Usuario) && (h.CodigoCandidato == BBDDEmpresaABorrar.CodigoCandidato)));
                App.miMainPage.SettingsService.BBDDEmpresasGuardadas = listaUltimasSesiones;
            }
        }
        catch (Exception)
        {			
		}

    }
    private async void btnNuevaConexion_Clicked(object sender, EventArgs e)
    {
		IDictionary<string, object> values = new Dictionary<string, object>();
		try
		{
			Close();
			// A new connection's log-in page opens over the current page, so cancelling it goes back there.
			App.miMainPage.HuboCambioConexion = true;
			values.Add("NUEVACONEXION", "S");
			await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageLogin.PageRoute, values, true);
		}
		catch (Exception)
		{
		}
    }
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
		try
		{
            // The tapped frame's binding context is the row's session.
            BBDDEmpresa BBDDEmpresaActual = (BBDDEmpresa)((Frame)sender).BindingContext;
			foreach (BBDDEmpresa sesion in listaSesiones) 
			{
				sesion.Seleccionado = false;
			}
            // The tapped entry itself gets the mark.
            BBDDEmpresaActual.Seleccionado = true;
            collectionBBDDEmpresas.ItemsSource = null;
            collectionBBDDEmpresas.ItemsSource = listaSesiones;
        }
		catch (Exception)
		{				
		}
    }

    private void StackLayout_Loaded(object sender, EventArgs e)
    {
		try
		{
            listaSesiones = App.miMainPage.SettingsService.BBDDEmpresasGuardadas;

            // The active session is matched on database, company and candidate code only. If none
            // matches, the next line throws and the labels and list stay empty.
            BBDDEmpresa BBDDEmpresaEncontrada = listaSesiones.FirstOrDefault(h => (h.BBDD == App.miMainPage.SettingsService.BBDD) && (h.Empresa == App.miMainPage.SettingsService.Empresa) && (h.CodigoCandidato == App.miMainPage.SettingsService.CodigoCandidato));
			// Company 7 shows as "0007 | " and database 5 as "(005) " below.
			lblEmpresa.Text = BBDDEmpresaEncontrada.Empresa.ToString().PadLeft(4, '0') + " | ";
            lblNombreEmpresa.Text = BBDDEmpresaEncontrada.NombreEmpresa;
			lblBBDD.Text = "(" + BBDDEmpresaEncontrada.BBDD.ToString().PadLeft(3, '0') + ") ";
			lblUsuario.Text = App.miMainPage.SettingsService.Usuario;
            listaSesiones.Remove(BBDDEmpresaEncontrada);


			collectionBBDDEmpresas.ItemsSource = listaSesiones;
            collectionBBDDEmpresas.SelectedItem = BBDDEmpresaEncontrada;

        }
		catch (Exception)
		{
			
		}
    }
}
