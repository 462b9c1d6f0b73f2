/*
 * Drives a bottom menu bar of five options plus two mode buttons, one for worker mode and one for
 * administrator mode. The selected option is kept in iSeleccionada and shown by MarcarOpcion,
 * which swaps colours, icons and sizes between the previous and the new option. Each option
 * handler marks its option before it navigates, so its own guard on iSeleccionada rejects a second
 * tap on the same option. Pages call Personalizar, which records the mode in modoTrabajador; that
 * flag picks the icon set in MarcarOpcion and decides which mode button responds. The mode buttons
 * rewrite the app theme, the App colour strings and SettingsService.ModoAdministrador.
 */
using EvvoVan.Helpers;

namespace EvvoVan.Controls
{
    public partial class MenuInferiorContentView : ContentView
    {
        /// <summary>
        /// Starts true, so until Personalizar is called the control acts in worker mode:
        /// MarcarOpcion uses full-colour icons and larger bold labels, and only the administrator
        /// button responds.
        /// </summary>
        private bool modoTrabajador = true;
        /// <summary>
        /// Defaults to 0, which matches no option, so the first MarcarOpcion treats Home as the
        /// previous option and no tap guard blocks the first tap.
        /// </summary>
        private int iSeleccionada;
        /// <summary>
        /// Routes in the order of option numbers 1 to 5, the same order MarcarOpcion and the click
        /// handlers use.
        /// </summary>
        private readonly string[] sPaginasMenu = { RoutesHelper.PageMenuPrincipal.PageRoute, RoutesHelper.PageCalendarioMarcajes.PageRoute, RoutesHelper.PageForms.PageRoute, RoutesHelper.PageSolicitudesGlobal.PageRoute, RoutesHelper.PagePersonal.PageRoute };
        private FuncionesGlobales fg = new FuncionesGlobales();
        /// <summary>
        /// Sets the baseline sizes that MarcarOpcion restores on a deselected option: 25 for icons
        /// and 12 for labels. Any exception, including one from InitializeComponent, is swallowed
        /// and leaves the remaining sizes unset.
        /// </summary>
        public MenuInferiorContentView()
        {
            try
            {
                InitializeComponent();
                imgHome.HeightRequest = 25;
                imgCalendario.HeightRequest = 25;
                imgFormsRRHH.HeightRequest = 25;
                imgAusencia.HeightRequest = 25;
                imgPersonas.HeightRequest = 25;
                lblHome.FontSize = 12;
                lblCalendario.FontSize = 12;
                lblFormsRRHH.FontSize = 12;
                lblAusencia.FontSize = 12;
                lblPersonas.FontSize = 12;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// In worker mode only the flag changes, so no option is highlighted. Otherwise an option
        /// in 1..5 is marked first, and DesactivarOpciones then replaces every option icon with its
        /// fixed gray image. The selected option keeps the label colour and icon height that
        /// MarcarOpcion set. For example, (false, -1) marks nothing and disables every option.
        /// </summary>
        public void Personalizar(bool bModoTrabajador, int iOpcionSeleccionada)
        {
            try
            {
                modoTrabajador = bModoTrabajador;

                if (!modoTrabajador)
                {
                    if (iOpcionSeleccionada >= 1 && iOpcionSeleccionada <= 5)
                    {
                        MarcarOpcion(iOpcionSeleccionada);
                    }
                    DesactivarOpciones();
                }
            }
            catch (Exception)
            {
            }
        }

        public void DesactivarOpcio(int iOpcionDesactivada)
        {
            try
            {
                if ((iOpcionDesactivada >= 1) && (iOpcionDesactivada <= 6))
                {
                    switch (iOpcionDesactivada)
                    {
                        case 1: // Mis gestiones personales.
                            break;

                        case 5: // Mi equipo

                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Highlights an option by swapping colours between the previously selected option (Home
        /// if none) and the chosen option, not by applying a fixed palette. This assumes the
        /// previous option currently holds the highlight colours and the chosen option holds the
        /// plain ones. Calling it with the current selection swaps that option with itself and
        /// leaves its colours as they are. A value outside 1..5 leaves the selected controls null,
        /// and the resulting exception is swallowed after iSeleccionada has already been updated.
        /// </summary>
        private void MarcarOpcion(int iOpcionMarcar)
        {
            try
            {
                int iAnterior = iSeleccionada;
                iSeleccionada = iOpcionMarcar;
                Frame? frInicial = null;
                Label? lblInicial = null;
                Image? imgInicial = null;
                Frame? frSeleccionada = null;
                Label? lblSeleccionada = null;
                Image? imgSeleccionada = null;

                // Home is the fallback for the previous option: an iAnterior of 0, 1 or anything
                // outside 2..5 leaves these three assignments in place, which is why the next
                // switch has no case 1.
                frInicial = frOpcionHome;
                lblInicial = lblHome;
                imgInicial = imgHome;

                switch (iAnterior)
                {
                    case 2:
                        frInicial = frOpcionCalendario;
                        lblInicial = lblCalendario;
                        imgInicial = imgCalendario;
                        break;
                    case 3:
                        frInicial = frOpcionFormsRRHH;
                        lblInicial = lblFormsRRHH;
                        imgInicial = imgFormsRRHH;
                        break;
                    case 4:
                        frInicial = frOpcionAusencias;
                        lblInicial = lblAusencia;
                        imgInicial = imgAusencia;
                        break;
                    case 5:
                        frInicial = frOpcionPersonal;
                        lblInicial = lblPersonas;
                        imgInicial = imgPersonas;
                        break;
                }

                // Captured before the switch. Once the assignments below run, the previous
                // option's original colours would otherwise be lost.
                Color? colorLabelInicial = lblInicial.TextColor;
                Color? colorFrameInicial = frInicial.BackgroundColor;

                switch (iOpcionMarcar)
                {
                    case 1: // Home
                        {
                            frSeleccionada = frOpcionHome;
                            lblSeleccionada = lblHome;
                            imgSeleccionada = imgHome;
                        }
                        break;

                    case 2: // Calendario
                        {
                            frSeleccionada = frOpcionCalendario;
                            lblSeleccionada = lblCalendario;
                            imgSeleccionada = imgCalendario;
                        }
                        break;

                    case 3: // Formularios RRHH 
                        {
                            frSeleccionada = frOpcionFormsRRHH;
                            lblSeleccionada = lblFormsRRHH;
                            imgSeleccionada = imgFormsRRHH;
                        }
                        break;

                    case 4: // Solicitudes
                        {
                            frSeleccionada = frOpcionAusencias;
                            lblSeleccionada = lblAusencia;
                            imgSeleccionada = imgAusencia;
                        }
                        break;

                    case 5: // Mi equipo
                        {
                            frSeleccionada = frOpcionPersonal;
                            lblSeleccionada = lblPersonas;
                            imgSeleccionada = imgPersonas;
                        }
                        break;
                }

                Color? colorLabelAMarcar = lblSeleccionada.TextColor;
                Color? colorFrameAMarcar = frSeleccionada.BackgroundColor;

                // Example: with Calendario (2) marked and option 4 chosen, the Calendario frame
                // and label take the Ausencias colours, and the Ausencias frame and label take the
                // Calendario ones.
                frInicial.BackgroundColor = colorFrameAMarcar;
                lblInicial.TextColor = colorLabelAMarcar;
                frSeleccionada.BackgroundColor = colorFrameInicial;
                lblSeleccionada.TextColor = colorLabelInicial;

                // Icon file names are the image's StyleId plus a suffix. In worker mode the
                // previous icon gets _secondary and the selected icon gets no suffix, and each
                // adds _dark when the requested theme is dark. When the previous and chosen option
                // are the same control, the selected-option writes come last and win, so that
                // option ends with the selected icon, a height of 37.5 and 16-point bold text.
                if (modoTrabajador)
                {
                    imgInicial.Source = App.Current!.RequestedTheme==AppTheme.Dark ? ImageSource.FromFile($"{imgInicial.StyleId}_secondary_dark.png") : ImageSource.FromFile($"{imgInicial.StyleId}_secondary.png");
                    imgSeleccionada.Source = App.Current!.RequestedTheme == AppTheme.Dark ? ImageSource.FromFile($"{imgSeleccionada.StyleId}_dark.png") : ImageSource.FromFile($"{imgSeleccionada.StyleId}.png");
                    // The previous icon returns to the constructor's 25, and the selected icon
                    // scales from it to 37.5.
                    imgInicial.HeightRequest = 25;
                    imgSeleccionada.HeightRequest = imgInicial.HeightRequest * 1.5;
                    lblInicial.FontSize = 12;
                    lblInicial.FontAttributes = FontAttributes.None;
                    lblSeleccionada.FontSize = 16;
                    lblSeleccionada.FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    // Outside worker mode only icons and heights change; label size and weight
                    // stay as they were.
                    imgInicial.Source = ImageSource.FromFile($"{imgInicial.StyleId}_secondary_gray.png");
                    imgSeleccionada.Source = ImageSource.FromFile($"{imgSeleccionada.StyleId}_gray.png");
                    imgInicial.HeightRequest = 25;
                    imgSeleccionada.HeightRequest = imgInicial.HeightRequest * 1.5;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disables the five option frames and gives them and both mode buttons fixed gray images.
        /// It then applies the noHighLightMenu style from the application resources to each option
        /// frame. Unlike MarcarOpcion, it uses literal file names rather than names built from
        /// StyleId. Every step runs in order inside one try, so if the resource lookup or cast
        /// throws, the disabling and images already applied stay in place.
        /// </summary>
        private void DesactivarOpciones()
        {
            try
            {
                frOpcionHome.IsEnabled = false;
                imgHome.Source = ImageSource.FromFile("home_secondary_gray.png");

                frOpcionCalendario.IsEnabled = false;
                imgCalendario.Source = ImageSource.FromFile("calendario_secondary_gray.png");

                frOpcionFormsRRHH.IsEnabled = false;
                imgFormsRRHH.Source = ImageSource.FromFile("formsrrhh_secondary_gray.png");
                
                frOpcionAusencias.IsEnabled = false;
                imgAusencia.Source = ImageSource.FromFile("ausencias_secondary_gray.png");

                frOpcionPersonal.IsEnabled = false;
                imgPersonas.Source = ImageSource.FromFile("personas_secondary_gray.png");

                imgModoTrabajador.Source = ImageSource.FromFile("cara_pequeno_gray.png");

                imgModoAdministrador.Source = ImageSource.FromFile("brief_fondotransparente_gray.png");
                frOpcionHome.Style = (Style)Application.Current!.Resources["noHighLightMenu"];
                frOpcionCalendario.Style = (Style)Application.Current!.Resources["noHighLightMenu"];
                frOpcionFormsRRHH.Style = (Style)Application.Current!.Resources["noHighLightMenu"];
                frOpcionAusencias.Style = (Style)Application.Current!.Resources["noHighLightMenu"];
                frOpcionPersonal.Style = (Style)Application.Current!.Resources["noHighLightMenu"];
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks Home (1), then starts navigation to the personal management route without awaiting
        /// it. The handler returns as soon as navigation starts, and the catch covers only the call
        /// that starts it.
        /// </summary>
        private void FrameGestionPersonal_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 1))
                {
                    MarcarOpcion(1);
                    App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageGestionPersonal.PageRoute);
                }
            }
            catch (Exception)
            {
            }
        }

        private void FrameGestionEquipo_Tapped(object sender, TappedEventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 4))
                {
                    // Marks option 4, so after this tap iSeleccionada is 4 and the guard on this
                    // handler blocks a repeat tap.
                    MarcarOpcion(4);
                    // Not awaited, so the handler returns once navigation has started.
                    App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageGestionEquipo.PageRoute);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The same pattern holds in all five option handlers. The guard checks NavigationService,
        /// but the page change goes through NativeNavigation: it pops the top page and pushes a new
        /// MenuDownView titled with the option's page title, so the top page is replaced rather
        /// than stacked. Marking first updates iSeleccionada before the awaits, so a second click
        /// during navigation fails the guard. If the pop or push throws, the highlight has already
        /// moved.
        /// </summary>
        private async void frOpcionHome_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 1))
                {
                    MarcarOpcion(1);
                    await App.miMainPage.NativeNavigation!.PopAsync();
                    await App.miMainPage.NativeNavigation!.PushAsync(new MenuDownView(RoutesHelper.PageMenuPrincipal.PageTitle));
                }
            }
            catch (Exception)
            {
            }
        }

        private async void frOpcionCalendario_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 2))
                {
                    MarcarOpcion(2);
                    await App.miMainPage.NativeNavigation!.PopAsync();
                    await App.miMainPage.NativeNavigation!.PushAsync(new MenuDownView(RoutesHelper.PageCalendarioMarcajes.PageTitle));
                }
            }
            catch (Exception)
            {
            }
        }

        private async void frOpcionFormsRRHH_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 3))
                {
                    MarcarOpcion(3);
                    await App.miMainPage.NativeNavigation!.PopAsync();
                    await App.miMainPage.NativeNavigation!.PushAsync(new MenuDownView(RoutesHelper.PageForms.PageTitle));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// FrameGestionEquipo_Tapped marks this same slot 4, so after either handler this click is
        /// ignored until another option is marked.
        /// </summary>
        private async void frOpcionAusencias_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 4))
                {
                    MarcarOpcion(4);
                    await App.miMainPage.NativeNavigation!.PopAsync();
                    await App.miMainPage.NativeNavigation!.PushAsync(new MenuDownView(RoutesHelper.PageSolicitudesGlobal.PageTitle));
                }
            }
            catch (Exception)
            {
            }
        }

        private async void frOpcionPersonal_Clicked(object sender, EventArgs e)
        {
            try
            {
                if ((App.miMainPage.NavigationService != null) && (iSeleccionada != 5))
                {
                    MarcarOpcion(5);
                    await App.miMainPage.NativeNavigation!.PopAsync();
                    await App.miMainPage.NativeNavigation!.PushAsync(new MenuDownView(RoutesHelper.PagePersonal.PageTitle));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs only while modoTrabajador is false. The popup is put in the shared
        /// App.miMainPage.popup field and not closed here, so a page's Loaded handler, such as
        /// SolicitudesGlobalPage.Grid_Loaded, can close it. The 120 ms wait follows showing the
        /// popup and precedes navigation. Navigation finishes before the theme and colour strings
        /// change.
        /// </summary>
        private async void frImgModoTrabajador_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!modoTrabajador)
                {
                    App.miMainPage.popup = new PopupContentView("", false, false, true);
                    App.miMainPage.ShowPopup(App.miMainPage.popup);
                    await Task.Delay(120);

                    await App.miMainPage.NavigationService.PopAsync();
                    await App.miMainPage.NavigationService.NavigateToAsync(nameof(Views.Menu.MenuPrincipalPage));
                    App.Current.UserAppTheme = AppTheme.Light;
                    App.sIdColorLineas = "870051";
                    App.sIdColorNodos = "bf398a";
                    App.sIdColorCompartido = "7ae582";
                    App.sIdColorErroneo = "d90429";
                    App.sIdColorReloj = "dacfe7";
                    App.sIdColorMarcajeAuto = "bf398a";
                    App.sIdColorMarcajeManual = "CA4F2F";
                    App.miMainPage.SettingsService.ModoAdministrador = false;
                    // The default worker palette is written first, and a matching Particularidades
                    // value overwrites it. The two checks compare against different values, so at
                    // most one of them applies.
                    if (App.miMainPage.SettingsService.Particularidades == "VELVARA")
                    {
                        App.sIdColorLineas = "01426a";
                        App.sIdColorNodos = "46adc4";
                        App.sIdColorCompartido = "AD983C";
                        App.sIdColorErroneo = "FF0000";
                        App.sIdColorReloj = "dacfe7";
                        App.sIdColorMarcajeAuto = "772ce8";
                        App.sIdColorMarcajeManual = "DA70D6";
                    }
                    if (App.miMainPage.SettingsService.Particularidades == "VELVEREL")
                    {
                        App.sIdColorLineas = "b20c66";
                        App.sIdColorNodos = "e0158d";
                        App.sIdColorCompartido = "e0118c";
                        App.sIdColorErroneo = "FF0000";
                        App.sIdColorReloj = "dacfe7";
                        App.sIdColorMarcajeAuto = "772ce8";
                        App.sIdColorMarcajeManual = "DA70D6";
                    }


                    // Runs last, with modoTrabajador still false in this handler, so Home is
                    // marked using the gray icon variants.
                    MarcarOpcion(1);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirror of the worker switch that runs only while modoTrabajador is true: the same popup
        /// and delay, then a pop and navigation to MenuGestionPage with ORIGEN set to the main menu
        /// route, the light theme and the administrator palette. It changes neither modoTrabajador
        /// nor the marked option.
        /// </summary>
        private async void frImgModoAdministrador_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (modoTrabajador)
                {
                    App.miMainPage.popup = new PopupContentView("", false, false, true);
                    App.miMainPage.ShowPopup(App.miMainPage.popup);
                    await Task.Delay(120);

                    await App.miMainPage.NavigationService.PopAsync();
                    await App.miMainPage.NavigationService.NavigateToAsync(nameof(Views.Menu.MenuGestionPage), new Dictionary<string, object>
                    {
                        {"ORIGEN", RoutesHelper.PageMenuPrincipal.PageRoute}
                    });
                    App.Current.UserAppTheme = AppTheme.Light;
                    App.sIdColorLineas = "Black";
                    App.sIdColorNodos = "Black";
                    App.sIdColorCompartido = "6EA7D8";
                    App.sIdColorErroneo = "F17B2C";
                    App.sIdColorReloj = "7893AC";
                    App.sIdColorMarcajeAuto = "Silver";
                    App.sIdColorMarcajeManual = "DBDBDB"; 
                    App.miMainPage.SettingsService.ModoAdministrador = true;
                    // Both Particularidades values share one administrator override, unlike the
                    // worker switch, which has a separate palette for each.
                    if ((App.miMainPage.SettingsService.Particularidades == "VELVARA")||(App.miMainPage.SettingsService.Particularidades=="VELVEREL"))
                    {
                        App.sIdColorLineas = "01426a";
                        App.sIdColorNodos = "46adc4";
                        App.sIdColorCompartido = "e0118c";
                        App.sIdColorErroneo = "FF0000";
                        App.sIdColorReloj = "7893AC";
                        App.sIdColorMarcajeAuto = "DBDBDB";
                        App.sIdColorMarcajeManual = "A8927E";
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
