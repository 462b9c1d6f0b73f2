/*
 * Handles confirmation of the company choice popup on the login page: it checks that a company is
 * selected, closes the popup, then either sends a password-recovery email for that company or
 * starts a standard login against it. The bEnvioEmailRecuperacionContra flag picks the branch and
 * is cleared after each confirmed choice.
 */
using EvvoVan.ViewModels.Login;
using System;
using System.Net.Mail;
using DevExpress.Maui.Core.Native;
using System.Net.Http;
using System.Linq;
using Newtonsoft.Json;
using Controls.UserDialogs.Maui;

namespace EvvoVan.Views.Login;

public partial class LoginPage : ContentPage, IQueryAttributable
{
    private async void buttonAceptarConexionSelected(object sender, EventArgs e)
    {
        try
        {
            // Validity is reset first so an earlier error clears once a company is picked.
            viewModel.SelectedEmpresaBD.IsValid = true;
            viewModel.SelectedEmpresaBD.Error = "";
            if (cboEmpresasBD.SelectedIndex < 0)
            {
                viewModel.SelectedEmpresaBD.IsValid = false;
                viewModel.SelectedEmpresaBD.Error = "¡Selecciona una empresa!";
            }
            else
            {
                AlertConfig alertConfig = new AlertConfig();
                // The app name comes from the third merged resource dictionary, so that
                // dictionary's position matters.
                var arrayResource = Application.Current!.Resources.MergedDictionaries.ElementAt(2);
                alertConfig.Title = (string)arrayResource["NombreAPP"];

                bPuedeCerrarPopUp = true;
                viewModel.MostrarPopUpEmpresasBD = false;
                lblTituloPopUp.Text = "Me voy a conectar a...";

                if (bEnvioEmailRecuperacionContra)
                {
                    // For a description like "12 - Sede (ABC)", the number parsed is 12 and the
                    // reference is ABC.
                    int numeroEmpresaActual = int.Parse(viewModel.SelectedEmpresaBD.Value.Descripcion.ToString().Split('-')[0].Trim());
                    string numeroReferenciaEmpresa = viewModel.SelectedEmpresaBD.Value.Descripcion.ToString().Split('(').Last().Split(')')[0].Trim();
                    EnviarCorreoRecuperacion((string)arrayResource["NombreAPP"], true, numeroReferenciaEmpresa, numeroEmpresaActual.ToString());
                }
                else
                {
                    App.miMainPage.NombreEmpresaActualParaCambioConexion = viewModel.SelectedEmpresaBD.Value.Mensaje;
                    viewModel.LoginEstandar(Usuario.Text.Trim(), "", viewModel.SelectedEmpresaBD.Value.Valor);
                }
                bEnvioEmailRecuperacionContra = false;
            }
        }
        catch (Exception)
        {
        }
    }
}
