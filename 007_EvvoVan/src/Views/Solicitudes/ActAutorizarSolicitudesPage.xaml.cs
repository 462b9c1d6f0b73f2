/*
 * Code-behind for a leave request page built on DevExpress MAUI controls, which forwards most user
 * actions to ActAutorizarSolicitudesVacacionesViewModel. Shell navigation passes query parameters
 * to ApplyQueryAttributes, which either builds a new pending SolicitudVacaciones or loads the one
 * passed in. Three tab buttons switch between the general, other and authorizer panels. A bottom
 * sheet lets a user whose AutorizadorVacaciones reports EsUsuarioAutorizador write a state, notes
 * and sharing flag into their own entry of AutorizadoresDataCollection. Save and submit copy the
 * notification checkboxes into the request before running the view model's commands, and every
 * handler ends in an empty catch, so a thrown exception stops the handler with no message.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.Solicitudes;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;

namespace EvvoVan.Views.Solicitudes;

public partial class ActAutorizarSolicitudesPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// The same instance is the page's BindingContext, so XAML bindings and these handlers read and
    /// write one shared state.
    /// </summary>
    ActAutorizarSolicitudesVacacionesViewModel viewModel;
    /// <summary>
    /// First merged dictionary of the application resources; the tab handlers look up the
    /// "Blue100Accent" and "Blue200Accent" colors in it.
    /// </summary>
    ResourceDictionary resourceColors;

    /// <summary>
    /// Its EsUsuarioAutorizador flag decides whether btnModificar and btnGuardar change anything.
    /// </summary>
    AutorizadorVacaciones au;
    /// <summary>
    /// Runs once per page instance, with the view model supplied by the caller.
    /// </summary>
    public ActAutorizarSolicitudesPage(ActAutorizarSolicitudesVacacionesViewModel viewModel)
    {
        try
            {
                InitializeComponent();
                BindingContext = this.viewModel = viewModel;
                // If there are no merged dictionaries, ElementAt(0) throws and the catch leaves
                // resourceColors and au null; later tab clicks then throw and are caught, and the
                // authorizer buttons skip their update.
                resourceColors = Application.Current.Resources.MergedDictionaries.ElementAt(0);
                au = new AutorizadorVacaciones();
            }
        catch (Exception ex)
            {

            }
    }

    private async void Label_Loaded(object sender, EventArgs e)
    {
        Page_Request(sender);
    }

    /// <summary>
    /// Called by Shell navigation with the query parameters; a null dictionary leaves the view
    /// model untouched.
    /// </summary>
    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                // A missing "SOLICITUD" key means a new request is being created.
                if (!query.ContainsKey("SOLICITUD"))
                {
                    Title = "Nueva solicitud";
                    // GetValueOrDefault returns null for an absent key, and Convert.ToInt32(null)
                    // yields 0, so a missing EMPRESA, SUCURSAL or CONTRATO becomes 0 rather than
                    // an error. The new request starts in state "P", with today's date and no
                    // time.
                    var oNueva = new SolicitudVacaciones()
                    {
                        Empresa = Convert.ToInt32(query.GetValueOrDefault("EMPRESA")),
                        Centro = Convert.ToInt32(query.GetValueOrDefault("SUCURSAL")),
                        Contrato = Convert.ToInt32(query.GetValueOrDefault("CONTRATO")),
                        Trabajador = App.miMainPage.SettingsService.Trabajador,
                        FechaApertura = DateTime.Now.Date,
                        Estado = "P",
                    };
                    viewModel.Solicitud = oNueva;
                    // A new request shows no toolbar items.
                    ToolbarItems.Clear();

                    // Only the presence of the key matters; its value is never read.
                    if (query.ContainsKey("SINSELECCIONCONTRATO"))
                    {
                        viewModel.bEliminarPageAnterior = false;
                    }
                    else
                    {
                        viewModel.bEliminarPageAnterior = true;
                    }
                }
                else
                {
                    // A value that is not a SolicitudVacaciones makes the cast throw. A null value
                    // makes the next line throw. In both cases the catch skips the date clean-up.
                    viewModel.Solicitud = (SolicitudVacaciones)query.GetValueOrDefault("SOLICITUD");
                    // DateTime.MinValue stands for an unset date here. A FechaInicio equal to
                    // MinValue becomes null, while a null date or any other value is left
                    // unchanged; FechaFin gets the same treatment below.
                    if(viewModel.Solicitud.FechaInicio.HasValue ? viewModel.Solicitud.FechaInicio.GetValueOrDefault() == DateTime.MinValue : false)
                    {
                        viewModel.Solicitud.FechaInicio = null;
                    }    
                    if(viewModel.Solicitud.FechaFin.HasValue ? viewModel.Solicitud.FechaFin.GetValueOrDefault() == DateTime.MinValue : false)
                    {
                        viewModel.Solicitud.FechaFin = null;
                    }    
                }
            }
        }
        catch (Exception ex)
        {

        }
    }
       
    /// <summary>
    /// Clears and closes the error popup that ErrorIconClicked opens.
    /// </summary>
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

    private async void btnNuevoDocumento_Clicked(object sender, EventArgs e)
    {
        try
            {
                // The view model is called with a null argument.
                await viewModel.NuevoJustificante(null);
            }
        catch (Exception ex)
            {
                
            }
    }

    private void cboTipos_SelectionChanged(object sender, EventArgs e)
    {
        try
            {
                viewModel.CambioTipo();
            }
        catch (Exception ex)
            {
                
            }
    }

    private void cboTipoPermiso_SelectionChanged(object sender, EventArgs e)
    {
        try
            {
                viewModel.CambioPermiso();
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Removal only takes effect after the user confirms the alert; answering "No" changes nothing.
    /// </summary>
    private async void btnBorrar_Clicked(object sender, EventArgs e)
    {
        try
            {
                // The confirmation is shown on App.miMainPage rather than on this page.
                if (await App.miMainPage.DisplayAlert("¡Atención!", "¿Se eliminará el justificante, estás seguro?", "Sí", "No"))
                {
                    // The pressed button's BindingContext is cast to the Documento of its row.
                    Documento sSelected = (Documento)((SimpleButton)sender).BindingContext;
                    viewModel.DocCollection.Remove(sSelected);
                    // Each remaining document takes 80 units of list height, so 3 documents give
                    // 240 and an empty list gives 0.
                    viewModel.DocsHeight = viewModel.DocCollection.Count * 80;
                }
            }
        catch (Exception ex)
            {
                
            }
    }

    private async void btnVer_Clicked(object sender, EventArgs e)
    {
        try
            {
                Documento doc = (Documento)((SimpleButton)sender).BindingContext;
                await viewModel.AbrirDocumento(doc);
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Same path as btnVer_Clicked, but started by tapping a label whose BindingContext is the
    /// Documento.
    /// </summary>
    private async void TapVer_Tapped(object sender, TappedEventArgs e)
    {
        try
            {
                Documento doc = (Documento)((Label)sender).BindingContext;
                await viewModel.AbrirDocumento(doc);
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Shows the HelpText of the editor whose error icon was pressed.
    /// </summary>
    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
            {
                // Types are tested in order. A sender of any other type leaves the previous
                // message in lblError, but the popup still opens.
                if (sender is TextEdit)
                {
                    lblError.Text = ((TextEdit)sender).HelpText;
                }
                else if (sender is ComboBoxEdit)
                {
                    lblError.Text = ((ComboBoxEdit)sender).HelpText;
                }
                else if (sender is DateEdit)
                {
                    lblError.Text = ((DateEdit)sender).HelpText;
                }
                else if (sender is NumericEdit)
                {
                    lblError.Text = ((NumericEdit)sender).HelpText;
                }

                popUpError.IsOpen = true;
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Reads SoyTitularIBAN from the request rather than from the checkbox, so exactly one of the
    /// two image panels is visible: pnlImagen1 when it is true, pnlImagen2 otherwise.
    /// </summary>
    private void chkNoSoyTitular_CheckedChanged(object sender, EventArgs e)
    {
        try
            {
                pnlImagen1.IsVisible = viewModel.Solicitud.SoyTitularIBAN;
                pnlImagen2.IsVisible = !viewModel.Solicitud.SoyTitularIBAN;
            }
        catch (Exception ex)
            {
                
            }
    }
    
    /// <summary>
    /// Cancelling the close keeps the loading popup open for as long as the view model reports
    /// IsBusy.
    /// </summary>
    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
            {
                if (viewModel != null)
                {
                    if (viewModel.IsBusy)
                    {
                        e.Cancel = true;
                    }
                }
            }
        catch (Exception ex)
            {
                
            }
    }

    private void chkJornadaCompleta_CheckedChanged(object sender, EventArgs e)
    {
        try
            {
               
                if (viewModel != null)
                {
                   
                    // Only checking the box acts: it marks ImporteAnticipo valid, clears its help
                    // and error texts and sets it to 0. Unchecking restores nothing.
                    if (chkJornadaCompleta.IsChecked.GetValueOrDefault())
                    {
                        viewModel.ImporteAnticipo.IsValid = true;
                        viewModel.ImporteAnticipo.HelpText = "";
                        viewModel.ImporteAnticipo.Error = "";
                        viewModel.ImporteAnticipo.Value = 0;
                    }
                }
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Tab switch. Exactly one of the three panels is shown, its button gets Blue100Accent and the
    /// other two get Blue200Accent; the next two handlers follow the same pattern for their own
    /// panel.
    /// </summary>
    private void btnDatosGenerales_Clicked(object sender, EventArgs e)
    {
        try
            {
                bdOtrosDatos.IsVisible = false;
                bdDatosGenerales.IsVisible = true;
                bdAutorizadores.IsVisible = false;
                btnDatosGenerales.BackgroundColor = (Color)resourceColors["Blue100Accent"];
                btnOtrosDatos.BackgroundColor = (Color)resourceColors["Blue200Accent"];
                btnAutorizadores.BackgroundColor = (Color)resourceColors["Blue200Accent"];

            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Shows the other-data panel and marks its button as selected.
    /// </summary>
    private void btnOtrosDatos_Clicked(object sender, EventArgs e)
    {
        try
            {
                bdOtrosDatos.IsVisible = true;
                bdDatosGenerales.IsVisible = false;
                bdAutorizadores.IsVisible = false;
                btnDatosGenerales.BackgroundColor = (Color)resourceColors["Blue200Accent"];
                btnOtrosDatos.BackgroundColor = (Color)resourceColors["Blue100Accent"];
                btnAutorizadores.BackgroundColor = (Color)resourceColors["Blue200Accent"];
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Shows the authorizer panel and marks its button as selected.
    /// </summary>
    private void btnAutorizadores_Clicked(object sender, EventArgs e)
    {
        try
            {
                bdOtrosDatos.IsVisible = false;
                bdDatosGenerales.IsVisible = false;
                bdAutorizadores.IsVisible = true;
                btnDatosGenerales.BackgroundColor = (Color)resourceColors["Blue200Accent"];
                btnOtrosDatos.BackgroundColor = (Color)resourceColors["Blue200Accent"];
                btnAutorizadores.BackgroundColor = (Color)resourceColors["Blue100Accent"];
            }
        catch (Exception ex)
            {
                
            }
    }

    /// <summary>
    /// Writes the edited authorizer data into the list but leaves the bottom sheet open.
    /// </summary>
    private async void btnModificar_Clicked(object sender, EventArgs e)
    {
        try
            {
                if (au != null)
                {
                    if (au.EsUsuarioAutorizador)
                    {
                        // Finds the first entry whose Usuario matches
                        // viewModel.Autorizador.Usuario and updates only that entry. With no
                        // match, nothing changes.
                        for (int i = 0; i < viewModel.AutorizadoresDataCollection.Count; i++)
                        {
                            if (viewModel.AutorizadoresDataCollection[i].Usuario == viewModel.Autorizador.Usuario)
                            {
                                viewModel.AutorizadoresDataCollection[i].Compartir = viewModel.Autorizador.Compartir;
                                viewModel.AutorizadoresDataCollection[i].Notas = viewModel.Autorizador.Notas;
                                // The combo text is mapped to a state code: "Autorizar" gives "A",
                                // "Rechazar" gives "R", and anything else, including no selection,
                                // gives "p".
                                switch (cboEstadoAutorizador.SelectedItem as string)
                                {
                                    case "Autorizar":
                                        viewModel.AutorizadoresDataCollection[i].Estado = "A";
                                        break;
                                    case "Rechazar":
                                        viewModel.AutorizadoresDataCollection[i].Estado = "R";
                                        break;
                                    default:
                                        viewModel.AutorizadoresDataCollection[i].Estado = "p";
                                        break;
                                }
                                // AutorizadorNET4 is left pointing at the same list entry that was
                                // just updated.
                                viewModel.AutorizadorNET4 = viewModel.AutorizadoresDataCollection[i];
                                break;
                            }
                        }
                    }
                }
            }
        catch (Exception ex)
            {

            }
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
            {
                bottomSheet.State = DevExpress.Maui.Controls.BottomSheetState.Hidden;
            }
        catch (Exception ex)
            {

            }
    }

    /// <summary>
    /// Applies the same update as btnModificar_Clicked and then hides the sheet.
    /// </summary>
    private void btnGuardar_Clicked(object sender, EventArgs e)
    {
        try
            {
                if (au != null)
                {
                    if (au.EsUsuarioAutorizador)
                    {
                        for (int i = 0; i < viewModel.AutorizadoresDataCollection.Count; i++)
                        {
                            if (viewModel.AutorizadoresDataCollection[i].Usuario == viewModel.Autorizador.Usuario)
                            {
                                viewModel.AutorizadoresDataCollection[i].Compartir = viewModel.Autorizador.Compartir;
                                viewModel.AutorizadoresDataCollection[i].Notas = viewModel.Autorizador.Notas;
                                switch (cboEstadoAutorizador.SelectedItem as string)
                                {
                                    case "Autorizar":
                                        viewModel.AutorizadoresDataCollection[i].Estado = "A";
                                        break;
                                    case "Rechazar":
                                        viewModel.AutorizadoresDataCollection[i].Estado = "R";
                                        break;
                                    default:
                                        viewModel.AutorizadoresDataCollection[i].Estado = "p";
                                        break;
                                }
                                viewModel.AutorizadorNET4 = viewModel.AutorizadoresDataCollection[i];
                                break;
                            }
                        }
                    }
                }

                // Runs whether or not an entry was updated; only an exception earlier in the
                // handler keeps the sheet open.
                bottomSheet.State = DevExpress.Maui.Controls.BottomSheetState.Hidden;
            }
        catch (Exception ex)
            {
                
            }
    }

    protected override void OnDisappearing()
    {
        try
            {
                // The bottom sheet is hidden before the base call, so it is not left open when the
                // page goes away; if this line throws, base.OnDisappearing is skipped.
                bottomSheet.State = DevExpress.Maui.Controls.BottomSheetState.Hidden;
                base.OnDisappearing();
            }
        catch (Exception ex)
            {
                
            }
    }

    private void SimpleButton_Clicked(object sender, EventArgs e)
    {
        try
            {
                // An open request is saved with the current notification choices; a closed one
                // runs CancelarCommand instead.
                if (viewModel.NoEstaCerrada)
                {
                    // IsChecked.Value throws when a checkbox holds null. The catch then skips the
                    // command, and flags copied before that point stay on the request.
                    viewModel.Solicitud.AperturaMail = chkAperturaEmail.IsChecked.Value;
                    viewModel.Solicitud.AperturaApp = chkAperturaAPP.IsChecked.Value;
                    viewModel.Solicitud.AperturaSMS = chkAperturaSMS.IsChecked.Value;

                    viewModel.Solicitud.CierreMail = chkCierreEmail.IsChecked.Value;
                    viewModel.Solicitud.CierreApp = chkCierreAPP.IsChecked.Value;
                    viewModel.Solicitud.CierreSMS = chkCierreSMS.IsChecked.Value;

                    viewModel.GuardarCommand.Execute(null);
                }
                else
                {
                    viewModel.CancelarCommand.Execute(null);
                }
            }
        catch (Exception ex)
            {

            }
    }

    /// <summary>
    /// Copies the same six notification flags as SimpleButton_Clicked and then submits the request.
    /// A closed request does nothing.
    /// </summary>
    private void btnTramitar_Clicked(object sender, EventArgs e)
    {
        try
            {
                if (viewModel.NoEstaCerrada)
                {
                    viewModel.Solicitud.AperturaMail = chkAperturaEmail.IsChecked.Value;
                    viewModel.Solicitud.AperturaApp = chkAperturaAPP.IsChecked.Value;
                    viewModel.Solicitud.AperturaSMS = chkAperturaSMS.IsChecked.Value;

                    viewModel.Solicitud.CierreMail = chkCierreEmail.IsChecked.Value;
                    viewModel.Solicitud.CierreApp = chkCierreAPP.IsChecked.Value;
                    viewModel.Solicitud.CierreSMS = chkCierreSMS.IsChecked.Value;

                    // Runs only after all six flags have been copied, so the command sees the
                    // current checkbox states.
                    viewModel.TramitarCommand.Execute(null);
                }
            }
        catch (Exception ex)
            {

            }
    }
}
