/*
 * Code-behind for the app's start page. The constructor reads the Particularidades setting and
 * picks the welcome texts, logo layout and popup width before binding the view model. OnAppearing
 * switches to an in-progress view while a login is under way. It then goes either to the
 * password-change page or to menu generation. A database/company popup fills its database list
 * through SimpleButton_Loaded, and choosing a database filters the companies. Accepting checks
 * both choices and writes their codes to App.miMainPage.SettingsService.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.Inicio;
using DevExpress.Maui.Controls;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;

namespace EvvoVan.Views.Inicio
{
    public partial class SplashPage : ContentPage
    {
        /// <summary>
        /// Created in the constructor; every handler below reads it, so they depend on construction
        /// having got that far.
        /// </summary>
        private SplashViewModel viewModel;

        /// <summary>
        /// Set to true on a valid accept, just before the popup is hidden.
        /// </summary>
        bool bPuedeCerrarPopUp;

        public SplashPage()
        {
            try
            {
                InitializeComponent();

                viewModel = new SplashViewModel();

                // GetRequiredSection throws if there is no Settings section; the catch then leaves
                // BindingContext unset.
                string sParticularidades = MauiProgram.Services.GetRequiredService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>().Particularidades;

                if (sParticularidades == "VELTAREN" || sParticularidades == "VELTARENINTERNOS")
                {
                    viewModel.MensajeBienvenida = "Portal del Empleado";
                    viewModel.NombreAPP = "¡Bienvenido/a a Veltaren!";

                    imageLogo.HorizontalOptions = LayoutOptions.Center;
                    imageLogo.Margin = new Thickness(0, 180, 0, 0);

                    // Screen width in device-independent units, e.g. 1080 px at density 2.75 gives
                    // about 392.7.
                    popUpEmpresaBD.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
                }
                else if (sParticularidades == "ATTITUDE")
                {
                    viewModel.NombreAPP = "Encuentra las mejores &lt;br;&gt; &lt;span style=&quot;color:#0030ff&quot;&gt;&lt;strong&gt;ofertas&lt;/strong&gt;&lt;/span&gt; y gestiona tus &lt;br;&gt; contratos y nóminas &lt;br;&gt; desde nuestra &lt;span style=&quot;color:#0030ff&quot;&gt;&lt;strong&gt;app&lt;/strong&gt;&lt;/span&gt;";

                    // Needed so the markup assigned to NombreAPP above is rendered as HTML, not
                    // shown as literal text.
                    LabelNombreAPP.TextType = Microsoft.Maui.TextType.Html;
                    LabelNombreAPP.TextColor = Microsoft.Maui.Graphics.Color.FromArgb("#FF000000");

                    TodaviaNoTienesCuenta.Margin = new Thickness(10, 80, 10, 3);

                    imageLogo.Margin = new Thickness(30, 100, 0, 0);
                }
                else
                {
                    // Takes the third merged dictionary; ElementAt throws if there are fewer than
                    // three, and BindingContext is then never set.
                    ResourceDictionary temaActual = Application.Current.Resources.MergedDictionaries.ElementAt(2);

                    viewModel.NombreAPP = (string)temaActual["NombreAPP"];
                    viewModel.MensajeBienvenida = "Bienvenid@ al Portal del Empleado";
                }

                // Assigned last, so the bound labels pick up texts that are already final.
                BindingContext = viewModel;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Being async void, any failure after the await can only surface through this method's own
        /// catch.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // When no login is in progress the page stays as laid out in XAML.
                if (App.miMainPage.EnProcesoLogin)
                {
                    // Dispatch queues the visibility change on the UI thread.
                    this.Dispatcher.Dispatch(new Action(() =>
                    {
                        stackInicioSesion.IsVisible = false;
                        stackEnProceso.IsVisible = true;
                    }));

                    // A requested password change takes priority unless the session is being
                    // closed; otherwise the menu is built.
                    if (App.miMainPage.SettingsService.SolicitarCambioContra && !App.miMainPage.CerrandoSesion)
                        await App.miMainPage.NavigationService.NavigateToAsync(Helpers.RoutesHelper.PageCambiaContra.PageRoute);
                    else
                        App.miMainPage.GenerarMenu();
                    
                    // Restores the sign-in view once navigation or menu generation returns.
                    this.Dispatcher.Dispatch(new Action(() =>
                    {
                        stackInicioSesion.IsVisible = true;
                        stackEnProceso.IsVisible = false;
                    }));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);

                // The same restore on failure, so the page does not stay stuck on the progress
                // view.
                this.Dispatcher.Dispatch(new Action(() =>
                {
                    stackInicioSesion.IsVisible = true;
                    stackEnProceso.IsVisible = false;
                }));
            }
        }

        private void popUpEmpresaBD_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private async void btnAceptar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Clears earlier errors first, so only the current check's result is shown.
                viewModel.SelectedBBDD.IsValid = true;
                viewModel.SelectedBBDD.Error = "";

                viewModel.SelectedEmpresa.IsValid = true;
                viewModel.SelectedEmpresa.Error = "";

                // The database is checked before the company, so at most one error appears at a
                // time.
                if (cboBaseDatos.SelectedIndex < 0)
                {
                    viewModel.SelectedBBDD.IsValid = false;
                    viewModel.SelectedBBDD.Error = "¡Selecciona una base de datos!";
                }
                else if (cboEmpresa.SelectedIndex < 0)
                {
                    viewModel.SelectedEmpresa.IsValid = false;
                    viewModel.SelectedEmpresa.Error = "¡Selecciona una empresa!";
                }
                else
                {
                    global::Controls.UserDialogs.Maui.AlertConfig miAlertConfig = new global::Controls.UserDialogs.Maui.AlertConfig();

                    ResourceDictionary temaActual = Application.Current.Resources.MergedDictionaries.ElementAt(2);

                    miAlertConfig.Title = (string)temaActual["NombreAPP"];
                    bPuedeCerrarPopUp = true;
                    viewModel.MostrarPopUpEmpresasBD = false;

                    // Codigo goes through ToString and then int.Parse, e.g. 12 becomes "12" and
                    // then 12. A non-numeric code throws after the popup has already been hidden.
                    App.miMainPage.SettingsService.BBDD = int.Parse(viewModel.SelectedBBDD.Value.Codigo.ToString());
                    App.miMainPage.SettingsService.Empresa = int.Parse(viewModel.SelectedEmpresa.Value.Codigo.ToString());

                    lblTituloPopUp.Text = "Me voy a conectar a...";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void SimpleButton_Loaded(object sender, EventArgs e)
        {
            try
            {
                // The database/company list is loaded only when Particularidades is
                // VELTARENINTERNOS.
                if (MauiProgram.Services.GetRequiredService<IConfiguration>().GetRequiredSection("Settings").Get<AppSettings>().Particularidades == "VELTARENINTERNOS")
                    viewModel.LoadBBDDEmpresa();
            }
            catch (Exception ex)
            {

            }
        }

        private void cboBaseDatos_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // With nothing selected this is null, and reading Codigo throws into the catch.
                ClaseGenerica miBBDD = (ClaseGenerica)cboBaseDatos.SelectedItem;

                ObservableCollection<ClaseGenerica> coleccionEmpresas = [];

                foreach(BBDDEmpresa item in viewModel.EmpresaBDCollection)
                {
                    // Keeps only the companies that belong to the chosen database.
                    if(item.BBDD == miBBDD.Codigo)
                    {
                        ClaseGenerica miEmpresa = new ClaseGenerica();

                        miEmpresa.Codigo = item.Empresa;
                        // Company 7 named "Norte" gives "Norte (0007)"; codes longer than four
                        // digits are shown unpadded.
                        miEmpresa.Descripcion = item.NombreEmpresa + " (" + item.Empresa.ToString().PadLeft(4, '0') + ")";
                        
                        coleccionEmpresas.Add(miEmpresa);
                    }
                }

                viewModel.EmpresaCustomCollection = coleccionEmpresas;

                cboEmpresa.ItemsSource = coleccionEmpresas;
                // Preselects the first matching company so the accept check on cboEmpresa passes
                // without a manual choice.
                cboEmpresa.SelectedIndex = 0;
            }
            catch (Exception ex)
            {

            }
        }
    }
}
