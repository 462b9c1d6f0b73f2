/*
 * Lets the user record an entry ("E") or exit ("S") clocking by picking a chip and completing a
 * slide gesture, which calls the view model's GrabarMarcaje. When the view model raises
 * DisplayChipValue, the page preselects the opposite of the last recorded type and resets the
 * slider through the chip selection handler. A repeating 10-second timer asks the server for
 * clocking info, copies the server time into the view model, refreshes the location and clears the
 * success message when PermiteFichar is false. The timer is stopped when the page disappears, and
 * the loading popup cannot be closed while IsBusyObligatorio is set.
 */
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.RegistroHoras;
using System;
using System.ComponentModel;
using System.Timers;

namespace EvvoVan.Views.RegistroHoras;

public partial class CapturaMarcajePage : ContentPage
{
    /// <summary>
    /// Used only by the timer refresh to fetch server clocking info.
    /// </summary>
    IDataPresencias DataPresencias;
    CapturaMarcajeViewModel ViewModel;
    /// <summary>
    /// Created in the constructor and stopped in OnDisappearing, on a "KO" reply, or on any refresh
    /// exception. Its Elapsed event runs off the UI thread.
    /// </summary>
    System.Timers.Timer aTimer;

    public CapturaMarcajePage(CapturaMarcajeViewModel viewModel, IDataPresencias dataPresencias)
	{
        try
        {
            InitializeComponent();

            Title = RoutesHelper.PageCapturaMarcaje.PageTitle;
            DataPresencias = dataPresencias;           

            ViewModel = viewModel;
            BindingContext = viewModel;

            // If the last record was "S", entry is preselected; any other value preselects exit.
            // For example, "S" selects chipEntrada and sets TipoFichaje to "E". Either branch then
            // calls the chip handler with null args to reset the slider and labels.
            ViewModel.DisplayChipValue += () =>
            {
                if (ViewModel.TipoFichajeUltimoRegistro2 == "S")
                {
                    chipEntrada.IsSelected = true;
                    chipSalida.IsSelected = false;
                    // The incidence checkbox is meaningful only for exits, so it is hidden and
                    // unchecked here. Unchecking it also fires chkIncidencia_CheckedChanged, which
                    // clears the incidence in the view model.
                    chkIncidencia.IsVisible = false;
                    chkIncidencia.IsChecked = false;
                    lblFichaje.Text = "¡Desliza para entrar!";
                    if (ViewModel != null)
                    {
                        ViewModel.TipoFichaje = "E";
                    }
                    ccgFichaje_SelectionChanged(ccgFichaje, null);
                }
                else
                {
                    chipSalida.IsSelected = true;
                    chipEntrada.IsSelected = false;
                    chkIncidencia.IsVisible = true;
                    lblFichaje.Text = "¡Desliza para salir!";
                    if (ViewModel != null)
                    {
                        ViewModel.TipoFichaje = "S";
                    }
                    ccgFichaje_SelectionChanged(ccgFichaje, null);
                }
            };            

            // The timer is started here only, so polling begins once the page is built rather than
            // when it appears.
            StartTimer();

        }
        catch (Exception ex)
        {
        }

    }
    private void chkIncidencia_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkIncidencia.IsChecked == true && ViewModel != null)
            {
                ViewModel.MarcajeConIncidencia = true;
                // Preselects the first incidence, or null when the list is empty.
                ViewModel.SelectedIncidencia = ViewModel.Incidencias.Count > 0 ? ViewModel.Incidencias[0] : null;
            }
            else if (ViewModel != null)
            {
                ViewModel.MarcajeConIncidencia = false;
                ViewModel.SelectedIncidencia = null;
            }
        }
        catch (Exception ex)
        {
        }

    }

    #region Reloj
    private void StartTimer()
    {
        try
        {
            // Uses a 10000 ms interval. With AutoReset true, the refresh repeats every 10 seconds
            // until the timer is stopped.
            aTimer = new System.Timers.Timer(10000);
            aTimer.Elapsed += RefrescaHoraSituacion;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }
        catch (Exception ex)
        {
        }

    }
    private void StopTimer()
    {
        try
        {
            if (aTimer != null)
            {
                aTimer.Stop();
            }
        }
        catch (Exception ex)
        {
        }
    }
    private async void RefrescaHoraSituacion(System.Object source, ElapsedEventArgs e)
    {
        try
        {
            if (ViewModel != null)
            {
                InfoFichaje respuesta = await DataPresencias.GetInfoFichajeXCliente(App.miMainPage.SettingsService.BBDD.ToString(), ViewModel.Contrato.Empresa, ViewModel.Contrato.CentroxContra, ViewModel.Contrato.Cliente,
                    ViewModel.Contrato.CentroCliente, App.miMainPage.SettingsService.Trabajador, true);

                // A Mensaje containing "KO" counts as an error. The alert shows the part after the
                // first hyphen, so "KO-text" shows "text". Polling then stops.
                if (respuesta.Mensaje != null && respuesta.Mensaje.Contains("KO"))
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Atención", "Error al actualizar la hora del servidor: " + respuesta.Mensaje.Split('-')[1], "Aceptar");
                        aTimer.Stop();
                    });
                }
                else
                {
                    ViewModel.FechaServidor = respuesta.FechaServidor;

                    // The location is refreshed only when the view model is not already busy.
                    if (!ViewModel.IsBusy)
                    {
                        await ViewModel.GetCurrentLocation();
                    }

                    // Label changes are marshalled to the main thread because this handler runs on
                    // a timer thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        //Si al volver a recargar datos no existe dentro del perimetro y al slide le estaba enviando un fichaje enviado
                        //reseteo los datos y dejo de enviar el fichaje
                        if (!ViewModel.PermiteFichar)
                        {
                            lblFichajeCorrecto.Text = "";
                            ViewModel.SolicitudEnviada = false;
                        }
                    });
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure during a refresh stops polling for the rest of the page's life.
            aTimer.Stop();
        }
    }
    /// <summary>
    /// Stops the timer so server polling does not continue after the page leaves the screen.
    /// </summary>
    protected override void OnDisappearing() // called when navigator changes Page and send.this Page Back 
    {
        try
        {
            StopTimer();
            base.OnDisappearing();
        }
        catch (Exception ex)
        {
        }

    }
    #endregion

    #region Funciones propias de página
    /// <summary>
    /// Acts only while the chip group is enabled. It re-enables the slider, hides the success
    /// message, and clears SolicitudEnviada and TipoFichajeUltimoRegistro2. It then aligns the
    /// other chip, the checkbox, the prompt and TipoFichaje with whichever chip is selected.
    /// </summary>
    private async void ccgFichaje_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            if (ccgFichaje.IsEnabled)
            {
                slideFichaje.IsEnabled = true;
                lblFichajeCorrecto.Text = "";
                lblFichajeCorrecto.IsVisible = false;
                ViewModel.SolicitudEnviada = false;
                ViewModel.TipoFichajeUltimoRegistro2 = "";

                if (chipSalida.IsSelected)
                {
                    chipEntrada.IsSelected = false;
                    chkIncidencia.IsVisible = true;
                    lblFichaje.Text = "¡Desliza para salir!";
                    if (ViewModel != null)
                    {
                        ViewModel.TipoFichaje = "S";
                    }
                }
                else if (chipEntrada.IsSelected)
                {
                    chipSalida.IsSelected = false;
                    chkIncidencia.IsVisible = false;
                    chkIncidencia.IsChecked = false;
                    lblFichaje.Text = "¡Desliza para entrar!";
                    if (ViewModel != null)
                    {
                        ViewModel.TipoFichaje = "E";
                    }
                }

                // Returns the slider to its start so the user can slide again.
                await slideFichaje.ResetBar();
            }
        }
        catch (Exception ex)
        {
        }
    }
    private async void slideFichaje_SlideCompleted(object sender, EventArgs e)
    {
        try
        {
            // The slider is disabled before saving so a second slide cannot start a duplicate
            // save. The chip handler re-enables it.
            slideFichaje.IsEnabled = false;
            lblFichajeCorrecto.Text = "";
            lblFichajeCorrecto.IsVisible = false;
            ViewModel.SolicitudEnviada = false;

            if (ViewModel != null)
            {
                // While this flag is set, popUpCargando_Closing cancels attempts to close the
                // loading popup.
                ViewModel.IsBusyObligatorio = true;
                if (await ViewModel.GrabarMarcaje())
                {
                    lblFichajeCorrecto.IsVisible = true;
                    // The message is based on TipoFichajeUltimoRegistro after the save. "S" gives
                    // the exit message and any other value gives the entry message.
                    if (ViewModel.TipoFichajeUltimoRegistro == "S")
                    {
                        lblFichajeCorrecto.Text = "¡Has salido del centro de trabajo!";
                    }
                    else
                    {
                        lblFichajeCorrecto.Text = "¡Has entrado al centro de trabajo!";
                    }
                    ViewModel.SolicitudEnviada = true;
                }
                else
                {
                    // A failed save puts the slider back at its start and shows no success
                    // message.
                    await slideFichaje.ResetBar();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Acciones del usuario
    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            // Toggles a day's frame between collapsed and expanded. A collapsed frame is 38 tall
            // and grows by 50 per marcaje, so 3 marcajes gives 38 + 150 = 188. A tap on an
            // expanded frame sets it back to 38. On iOS this code leaves the height unchanged.
            Frame senderFrame = (Frame)sender;
            var BindingContext = (MarcajeFecha)senderFrame.BindingContext;
            if (Device.RuntimePlatform != Device.iOS) //Esto en Android tapGestureRecognizer.Tapped se ejecuta 2 veces al tocar el frame e iOS 1
            {                
                if (senderFrame.HeightRequest == 38)
                {
                    senderFrame.HeightRequest += 50 * BindingContext.Marcajes.Count;
                    return;
                }
                else
                {
                    senderFrame.HeightRequest = 38;
                }
            }
        }
        catch (Exception ex)
        {
        }

    }
    private void slideFichaje_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (ViewModel != null)
            {
                // Loads the page data once the slider control has loaded, passing false.
                ViewModel.CargaDatos(false);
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
            if (ViewModel != null)
            {
                if (ViewModel.IsBusyObligatorio)
                {
                    // Keeps the loading popup open while a mandatory operation such as saving a
                    // marcaje is running.
                    e.Cancel = true;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
    #endregion
}
