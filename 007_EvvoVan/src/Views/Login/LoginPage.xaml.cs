/*
 * Code-behind for a login page: it runs the "forgot password" flow, moves the form up while an
 * entry has focus, guards a company/database selection pop-up, and reacts to navigation query
 * parameters. A recovery request either goes straight to the email service or first fetches the
 * user's companies through DataLogin. When there are several companies it fills the view model's
 * EmpresaBDCollection and opens the pop-up. The pop-up refuses to close until the cancel button
 * sets a flag. Navigation parameters can trigger a login with a received user and token, then
 * close the app-level pop-up.
 */
using EvvoVan.Services.Data;
using EvvoVan.ViewModels.Login;
using Controls.UserDialogs.Maui;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Views.Login;

public partial class LoginPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Shared service used both to list a user's company/database pairs and to request the recovery
    /// email.
    /// </summary>
    DataLogin _dataLogin;
    LoginViewModel viewModel;
    /// <summary>
    /// Read by the pop-up's Closing handler; only btnCancelarFiltros_Clicked sets it to true, and
    /// until then every close attempt is cancelled.
    /// </summary>
    bool bPuedeCerrarPopUp = false;
    /// <summary>
    /// Set to true when the pop-up is opened for choosing where the recovery email goes, and back
    /// to false when it is cancelled.
    /// </summary>
    bool bEnvioEmailRecuperacionContra= false;
    /// <summary>
    /// Set by ApplyQueryAttributes from the NUEVACONEXION and CAMBIOCONEXION parameters.
    /// </summary>
    bool bEsNuevaConexion = false;

    public LoginPage(LoginViewModel loginViewModel)
    {
        try
        {
            InitializeComponent();

            _dataLogin = new DataLogin();

            // The page and its bindings share one view model instance, so later viewModel calls
            // affect what the bound controls show.
            BindingContext = viewModel = loginViewModel;

            // The pop-up is at least as wide as the display's device-independent width.
            popUpEmpresaBD.MinimumWidthRequest = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Width / Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Density;
        }
        catch (Exception)
        {

        }
    }
    
    protected override void OnDisappearing()
    {
        // This clears the page's own IsBusy, not the view model's IsBusy that the focus handlers
        // check.
        IsBusy = false;
        base.OnDisappearing();
    }

    private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            //Se ha pulsado el 'Me olvidé de la contraseña'
            ResourceDictionary resourceStrings = Application.Current.Resources.MergedDictionaries.ElementAt(2);

            // An empty user name stops the flow before any service call, because every lookup and
            // send below uses Usuario.Text.
            if (Usuario.Text == null || Usuario.Text == "")
            {
                App.miMainPage.DisplayAlert(((string)resourceStrings["NombreAPP"]), "Es necesario que introduzcas tu Usuario para poder enviar el correo de recuperación.", 
                    "OK");
            }
            else
            {
                // Only these two sParticularidades values look up the user's companies; any other
                // value requests the email without company or database.
                if (viewModel.sParticularidades == "TELSAZO" || viewModel.sParticularidades == "ESPECIALISTAS")
                {
                    using (UserDialogs.Instance.Loading("Buscando correo...", null, true, MaskType.Black))
                    {
                           
                        // The user name is trimmed here and again in EnviarCorreoRecuperacion, so
                        // stray spaces in the entry do not change the lookup.
                        List<EvvoVan.Models.BBDDEmpresa> lstBBDDEmpresa = await _dataLogin.GetEmpresasBBDDPorUsu(Usuario.Text.Trim());

                        if (lstBBDDEmpresa == null || lstBBDDEmpresa.Count == 0)
                        {
                            App.miMainPage.DisplayAlert(((string)resourceStrings["NombreAPP"]), "¡No se ha podido enviar el correo de recuperación! Inténtalo de nuevo más tarde",
                    "OK");
                        }
                        else
                        {
                    
                            // EnviarCorreoRecuperacion is async void, so this call returns at its
                            // first await, and this loading dialog closes while the send carries
                            // on under its own dialog.
                            if (lstBBDDEmpresa.Count == 1)
                            {
                                //Si solo hay (a la que pertenece el usu) enviamos a enviar correo
                                EnviarCorreoRecuperacion((string)resourceStrings["NombreAPP"], true, lstBBDDEmpresa[0].BBDD.ToString(), lstBBDDEmpresa[0].Empresa.ToString());
                            }
                            else
                            {
                                string sContenido = "";

                                lblTituloPopUp.Text = "Enviar a...";
                                bEnvioEmailRecuperacionContra = true;
                                viewModel.EmpresaBDCollection.Clear(); //Por si se repintan los datos
                        
                                //Si hay mas de una empresa a la que pertenezca, mostramos popup de seleccion de empresa-bbdd
                                foreach (EvvoVan.Models.BBDDEmpresa oBBDDEmpresa in lstBBDDEmpresa)
                                {
                                    // For example, Empresa 12, name "Norte" and BBDD 3 give "0012
                                    // - Norte (003)"; Valor and Descripcion hold the same text.
                                    sContenido = oBBDDEmpresa.Empresa.ToString("0000") + " - " + oBBDDEmpresa.NombreEmpresa + " (" + oBBDDEmpresa.BBDD.ToString().PadLeft(3, '0') + ")";

                                    viewModel.EmpresaBDCollection.Add(new EvvoVan.Models.ClaseGenerica()
                                    {
                                        Valor = sContenido,
                                        Descripcion = sContenido
                                    });
                                }

                                //Ponemos el primero de valor por defecto
                                viewModel.SelectedEmpresaBD.Value = viewModel.EmpresaBDCollection[0];

                                // The pop-up now stays open until the cancel button allows it to
                                // close.
                                popUpEmpresaBD.IsOpen = true;
                            }
                        }
                    }
                }
                else
                {
                    EnviarCorreoRecuperacion((string)resourceStrings["NombreAPP"]);
                }
                
            }
        }
        catch (Exception)
        {

        }
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The token is cancelled before navigating back, so work that checks TokenSource is
            // told to stop before the page leaves the stack.
            viewModel.TokenSource.Cancel();
            App.miMainPage.NavigationService.PopAsync(); //Con esto vamos para atrás en el historico de navegacion
        }
        catch (Exception)
        {
        }
    }

    private void Usuario_Focused(object sender, FocusEventArgs e)
    {
        try
        {
            // The form moves 30 units up over 50 ms while the field is being edited, and it moves
            // back in the matching Unfocused handler.
            layout.TranslateTo(0, -30, 50);
            //Ponemos el cursor al final
            if (Usuario.Text != null)
            {
                Usuario.CursorPosition = Usuario.Text.Length;
            }
        }
        catch (Exception)
        {
        }
    }

    private void Usuario_Unfocused(object sender, FocusEventArgs e)
    {
        try
        {
            layout.TranslateTo(0, 0, 50);
            // Focus moves from the user field to the password only while no login is running.
            if (!viewModel.IsBusy)
                Password.Focus();
        }
        catch (Exception)
        {
        }
    }

    private void Password_Focused(object sender, FocusEventArgs e)
    {
        try
        {
            layout.TranslateTo(0, -30, 50);
            //Ponemos el cursor al final
            if (Password.Text != null)
            {
                Password.CursorPosition = Password.Text.Length;
            }

            //Si estamos procesando el login, no dejamos escribir
            if (viewModel.IsBusy)
            {
                // Focus is given back straight away during a login, so the password cannot be
                // edited.
                Password.Unfocus();
            }
        }
        catch (Exception)
        {
        }
    }

    private void Password_Unfocused(object sender, FocusEventArgs e)
    {
        try
        {
            layout.TranslateTo(0, 0, 50);
        }
        catch (Exception)
        {
        }
    }

    private void popUpEmpresaBD_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (viewModel != null)
            {
                //Exceptuar cuando se de a CANCELAR
                if (!bPuedeCerrarPopUp)
                {
                    //Para no cerrarlo
                    e.Cancel = true;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private async void EnviarCorreoRecuperacion(string titulo, bool bMultilogin = false, string sBaseDatos="", string sEmpresa = "")
    {
        try
        {       
            using (UserDialogs.Instance.Loading("Enviando correo...", null, true, MaskType.Black))
            {
                string sRespuesta = await _dataLogin.GetEmailRecuperaciónAsync(Usuario.Text.Trim(), bMultilogin, sBaseDatos, sEmpresa);

                // The reply is read as "STATUS;message": for example, "OK;..." shows the success
                // alert, and "ERROR;Usuario no encontrado" appends "Usuario no encontrado" to the
                // failure text.
                if (sRespuesta.Split(';')[0].Equals("OK"))
                {
                    App.miMainPage.DisplayAlert(titulo, "¡Correo de recuperación enviado con éxito! Accede al enlace que se indica en el correo, para cambiar la contraseña.",
              "OK");
                }
                else
                {
                    // A failure reply with no ';' has no index 1. It throws, the empty catch below
                    // swallows it, and no alert is shown.
                    App.miMainPage.DisplayAlert(titulo, "No se ha podido enviar el correo de recuperación de contraseña. " + sRespuesta.Split(';')[1],
              "OK");
                }
            }                 
        }
        catch (Exception)
        {
        }
    }

    private void btnCancelarFiltros_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The flag has to be set before the pop-up is hidden, or popUpEmpresaBD_Closing would
            // cancel the close.
            bPuedeCerrarPopUp = true;
               
            //Resetear datos de los filtros
            cboEmpresasBD.SelectedIndex = 0;

            bEnvioEmailRecuperacionContra = false;

            //Ocultar popup
            viewModel.MostrarPopUpEmpresasBD = false;

            //Quitar la marea quitar mascara
            viewModel.IsBusy = false;

            // This restores the connection title that the recovery flow replaced with "Enviar
            // a...".
            lblTituloPopUp.Text = "Me voy a conectar a...";
        }
        catch (Exception)
        {
        }
    }
   
    //RECIBIDO DE CONECTIONVIEWPAGE
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // CAMBIOCONEXION is checked first, so it takes precedence if NUEVACONEXION is also
        // present. A key counts as present only when its value is not null.
        try
        {
            //Previamente venimos del login, con un popup mostrando la empresa a la que nos estamos conectando y esperando respuesta
            if (query.GetValueOrDefault("CAMBIOCONEXION") != null)
            {
                viewModel.IsBusy = true;

                bEsNuevaConexion = false;

                // The user and token come from the query, and the password is empty. A missing
                // USUARIOCONEXION or TOKENCONEXION makes ToString throw, so the login and pop-up
                // cleanup are skipped.
                await viewModel.LoginEstandar(query.GetValueOrDefault("USUARIOCONEXION").ToString(), "", query.GetValueOrDefault("TOKENCONEXION").ToString());

                //Al terminar de ejecutar el login estandar entrando, limpiamos y eliminamos el popup. Hay que hacerlo desde aqui, no desde LoginEstandar
                if (App.miMainPage.popup != null)
                {
                    // CloseAsync is not awaited, and the reference is cleared at once, so a later
                    // pass sees no pop-up to close.
                    App.miMainPage.popup.CloseAsync();
                    App.miMainPage.popup = null;
                }
            }
            else if (query.GetValueOrDefault("NUEVACONEXION") != null)
            {
                bEsNuevaConexion = true;
            }
            else
            {
                bEsNuevaConexion = false;
            }
        }       
        catch (Exception)
        {
        }
    }
}
