/*
 * Handles two page events: when a request arrives, it reloads the view model's data in the
 * background and can drop the previous page from the navigation stack; when an authorizer's button
 * is tapped, it copies that authorizer into the view model and opens a bottom sheet. The sheet is
 * editable only for the tapped user's own undecided authorization.
 */
using EvvoVan.Models;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using System;

namespace EvvoVan.Views.Solicitudes;

public partial class ActAutorizarSolicitudesPage : ContentPage, IQueryAttributable
{
    private async void Page_Request(object sender)
    {
        try
        {
            // The reload is skipped when the view model's photo flag is set; the flag is then
            // cleared, so only that one request skips it.
            if (viewModel != null && !viewModel.bSePidioFoto)
            {
                // The load runs on a background task and is not awaited, so navigation below does
                // not wait for the data.
                _ = Task.Run(() => viewModel.CargaDatos());

                if (viewModel.Insert && viewModel.bEliminarPageAnterior)
                {
                    // The index Count - 2 is the page just beneath the current one. For example,
                    // with 3 pages on the stack, index 1 is removed.
                    App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
                    viewModel.bEliminarPageAnterior = false;
                }
            }
            viewModel.bSePidioFoto = false;
        }
        catch (Exception)
        {
        }
    }

    private async void btnNotificacion_TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            bottomSheet.IsVisible = false;

            // The tapped button's binding context supplies the authorizer whose data fills the
            // sheet.
            au = (AutorizadorVacaciones)((SimpleButton)sender).BindingContext;
            viewModel.Autorizador.Usuario = au.Usuario;
            viewModel.Autorizador.NombreUsuario = au.NombreUsuario;
            viewModel.NombreCompletoAutorizador.Value = au.NombreUsuario + " (" + au.Usuario + ")";
            // An empty consultation date is replaced by the current time in dd/MM/yyyy HH:mm:ss
            // format.
            viewModel.Autorizador.FechaConsulta = au.FechaConsulta == "" ? DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") : au.FechaConsulta;
            viewModel.Autorizador.Compartir = au.Compartir;
            viewModel.Autorizador.Notas = au.Notas;
            viewModel.Autorizador.Estado = au.Estado;
            viewModel.Autorizador.FechaAutorizacion = au.FechaAutorizacion;

            // Status letters map to combo positions: "A" to 1, "R" to 2, and any other value to 0.
            switch (au.Estado.ToUpper())
            {
                case "A":
                    cboEstadoAutorizador.SelectedIndex = 1;
                    break;
                case "R":
                    cboEstadoAutorizador.SelectedIndex = 2;
                    break;
                default:
                    cboEstadoAutorizador.SelectedIndex = 0;
                    break;
            }

            // The sheet is read-only unless this is the user's authorization and it is neither "A"
            // nor "R".
            if (au.EsUsuarioAutorizador)
            {
                if (au.Estado.ToUpper() == "A" || au.Estado.ToUpper() == "R")
                {
                    btnGuardar.Text = "Aceptar";
                    btnCancelar.IsVisible = false;
                    chkCompartir.IsEnabled = false;
                    cboEstadoAutorizador.IsEnabled = false;
                    txtNotas.IsEnabled = false;
                }
                else
                {
                    btnGuardar.Text = "Guardar";
                    btnCancelar.IsVisible = true;
                    chkCompartir.IsEnabled = true;
                    cboEstadoAutorizador.IsEnabled = true;
                    txtNotas.IsEnabled = true;
                }
            }
            else
            {
                btnGuardar.Text = "Aceptar";
                btnCancelar.IsVisible = false;
                chkCompartir.IsEnabled = false;
                cboEstadoAutorizador.IsEnabled = false;
                txtNotas.IsEnabled = false;
            }

            // The sheet was hidden at the start and is shown again here at 60% height.
            bottomSheet.IsVisible = true;
            bottomSheet.HalfExpandedRatio = 0.6;
            bottomSheet.State = DevExpress.Maui.Controls.BottomSheetState.HalfExpanded;
        }
        catch (Exception)
        {
        }
    }
}
