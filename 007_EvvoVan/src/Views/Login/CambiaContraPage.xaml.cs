/*
 * Code-behind for a password-change page that binds to a new CambiaContraViewModel. Leaving the
 * page requires confirmation and then ends the session. Each password field's help text can be
 * shown in an error popup. A loading popup refuses to close while the view model reports busy.
 * Each event handler catches and discards exceptions.
 */
using System;
using System.ComponentModel;
using EvvoVan.ViewModels.Login;
using DevExpress.Maui.Editors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace EvvoVan.Views.Login;

public partial class CambiaContraPage : ContentPage
{
    private CambiaContraViewModel viewModel;

    public CambiaContraPage()
    {
        try
        {
            InitializeComponent();

            BindingContext = viewModel = new CambiaContraViewModel();

            // Popup minimum width is the screen width in device-independent units (physical pixels
            // divided by density), e.g. 1080 / 2.75 ≈ 393.
            popUpError.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
        }
        catch (Exception)
        {
        }
    }

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    private async void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (await App.miMainPage.DisplayAlert("¡Atención!", "Es necesario que cambies la contraseña, ¿estás seguro de que quieres salir?", "Sí", "No"))
            {
                // The flag is set before the page is popped, and CerrarSesion runs only after the
                // pop completes.
                App.miMainPage.CerrandoSesion = true;

                await App.miMainPage.NavigationService.PopAsync();

                App.miMainPage.CerrarSesion(true);
            }
        }
        catch (Exception)
        {

        }

    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            // A sender that is not a PasswordEdit throws on this cast, the exception is swallowed,
            // and the popup stays closed.
            lblError.Text = ((PasswordEdit)sender).HelpText;

            popUpError.IsOpen = true;
        }
        catch (Exception)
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
        catch (Exception)
        {

        }

    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            // Closing is cancelled only while the view model exists and IsBusy is true.
            if (viewModel != null)
                if (viewModel.IsBusy)
                    e.Cancel = true;
        }
        catch (Exception)
        {

        }

    }

}
