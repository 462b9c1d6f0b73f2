/*
 * A bottom menu bar with grid options; tapping one fades it, then either navigates through
 * App.miMainPage's NavigationService or opens the flyout. Personalizar chooses which options are
 * visible and highlights the active one by changing its icon tint, label color and font. The fade
 * animation and color dictionary created in the constructor are shared by the tap handlers and by
 * Personalizar. Exceptions are caught inside each member, so a failure ends that call without
 * reaching the caller.
 */
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Views;

namespace EvvoVan.Controls;

public partial class MenuInferiorContentView : ContentView
{
    /// <summary>
    /// One instance is reused by every tap handler to fade the tapped grid.
    /// </summary>
    FadeAnimation fadeAnimation;
    /// <summary>
    /// Taken from the application's first merged dictionary; Personalizar looks up the "Secondary"
    /// and "Blue200Accent" colors here.
    /// </summary>
    ResourceDictionary resourceColors;

    public MenuInferiorContentView()
    {
        try
        {
            InitializeComponent();
            fadeAnimation = new FadeAnimation();
            // If there are no merged dictionaries, ElementAt throws and is caught, so
            // resourceColors stays null and later color lookups in Personalizar throw.
            resourceColors = (ResourceDictionary)Application.Current.Resources.MergedDictionaries.ElementAt(0);
        }
        catch (Exception)
        {
        }
    }

    async void GridInicioTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            fadeAnimation.Animate(gridInicio);
            App.miMainPage.NavigationService.NavigateToAsync(Helpers.RoutesHelper.PageMain.PageRoute, null, false, false);
        }
        catch (Exception)
        {
        }
    }

    async void GridMiPerfilTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            // The profile popup and navigation are skipped when the main page's current item is
            // already Items at index 12.
            if (App.miMainPage.CurrentItem != App.miMainPage.Items[12])
            {
                App.miMainPage.popup = new PopupContentView("Mi Perfil...", false, false, false);
                App.miMainPage.ShowPopup(App.miMainPage.popup);
                // The popup is shown and given 120 ms before the fade and navigation start.
                await Task.Delay(120);

                fadeAnimation.Animate(gridMiPerfil);
                App.miMainPage.NavigationService.NavigateToAsync(Helpers.RoutesHelper.PageDatos.PageRoute, null, false, false);
            }
        }
        catch (Exception)
        {
        }
    }

    async void GridFirmaTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            fadeAnimation.Animate(gridFirma);
            App.miMainPage.NavigationService.NavigateToAsync(Helpers.RoutesHelper.PageFirmaDocs.PageRoute, null, false, false);
        }
        catch (Exception)
        {
            // If the plain route throws here, the same route is tried again with a "///" prefix.
            try
            {
                App.miMainPage.NavigationService.NavigateToAsync("///" + Helpers.RoutesHelper.PageFirmaDocs.PageRoute, null, false, false);
            }
            catch (Exception)
            {
                
            }
        }
        
    }

    async void GridHorasTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            fadeAnimation.Animate(gridHoras);
            App.miMainPage.NavigationService.NavigateToAsync(Helpers.RoutesHelper.PageRegistroHoras.PageRoute, null, false, false);
        }
        catch (Exception)
        {
            // Same fallback as the signature option: the route is retried with a "///" prefix.
            try
            {
                App.miMainPage.NavigationService.NavigateToAsync("///" + Helpers.RoutesHelper.PageRegistroHoras.PageRoute, null, false, false);
            }
            catch (Exception)
            {

            }
        }
    }

    async void GridMenuTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            fadeAnimation.Animate(gridMenu);
            // This option opens the main page's flyout instead of navigating.
            App.miMainPage.FlyoutIsPresented = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// opcionActivada 0 to 3 selects Inicio, Mi Perfil, Firma or Horas for highlighting; -1 or any
    /// other value highlights none. For example, 2 with HayFirma true tints Firma "Secondary" with
    /// RobotoBold, and every other visible option "Blue200Accent" with RobotoLight.
    /// </summary>
    public void Personalizar(bool activarOpcionesCandidato = false, int opcionActivada = -1)
    {
        try
        {
            // In candidate mode, Firma and Horas stay hidden and their colors and fonts are left
            // as they were.
            if (activarOpcionesCandidato)
            {
                gridFirma.IsVisible = false;
                gridHoras.IsVisible = false;
            }
            else
            {
                gridFirma.IsVisible = true;
                gridHoras.IsVisible = true;
            }



            imageInicio.TintColor = (opcionActivada == 0) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
            lblInicio.TextColor = (opcionActivada == 0) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
            lblInicio.FontFamily = (opcionActivada == 0) ? "RobotoBold" : "RobotoLight";

            imageMiPerfil.TintColor = (opcionActivada == 1) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
            lblMiPerfil.TextColor = (opcionActivada == 1) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
            lblMiPerfil.FontFamily = (opcionActivada == 1) ? "RobotoBold" : "RobotoLight";

            // In non-candidate mode, the visibility set above is replaced by the settings flags,
            // so an option only shows when its flag is true.
            if (!activarOpcionesCandidato)
            {
                // When HayFirma is false, Firma is hidden and its styling is not updated.
                if (App.miMainPage.SettingsService.HayFirma)
                {
                    gridFirma.IsVisible = true;
                    imageFirma.TintColor = (opcionActivada == 2) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
                    lblFirma.TextColor = (opcionActivada == 2) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
                    lblFirma.FontFamily = (opcionActivada == 2) ? "RobotoBold" : "RobotoLight";
                }
                else
                {
                    gridFirma.IsVisible = false;
                }

                // When HayPresencias is false, Horas is hidden and its styling is not updated.
                if (App.miMainPage.SettingsService.HayPresencias)
                {
                    gridHoras.IsVisible = true;
                    imageHoras.TintColor = (opcionActivada == 3) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
                    lblHoras.TextColor = (opcionActivada == 3) ? (Color)resourceColors["Secondary"] : (Color)resourceColors["Blue200Accent"];
                    lblHoras.FontFamily = (opcionActivada == 3) ? "RobotoBold" : "RobotoLight";
                }
                else
                {
                    gridHoras.IsVisible = false;
                }
            }
        }
        catch (Exception)
        {
        }
    }


}
