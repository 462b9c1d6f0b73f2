/*
 * Drives the splash screen, where the user picks login, registration or guest access, and the app
 * may need to choose a database and company first. The three commands navigate through the main
 * page's navigation service. The guest path also shows a popup and loads configuration for the
 * current database and company. LoadBBDDEmpresa runs only when no database is set in the settings
 * service. It assigns a single result straight to the settings, or builds a deduplicated database
 * list and raises the flag that shows the selection popup.
 */
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using System.Collections;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.Inicio
{
    public partial class SplashViewModel : ViewModelBase
    {
        #region Propies

        [ObservableProperty]
        public string mensajeBienvenida;

        [ObservableProperty]
        public string nombreAPP;

        /// <summary>
        /// Becomes true only when the service returns more than one database/company entry.
        /// </summary>
        [ObservableProperty]
        public bool mostrarPopUpEmpresasBD;


        /// <summary>
        /// Raw database/company entries from the service, kept so the popup can build its lists
        /// from them.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<BBDDEmpresa> empresaBDCollection;

        /// <summary>
        /// One entry per distinct database, labelled with its name and zero-padded id.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> baseDatosCustomCollection;

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> empresaCustomCollection;


        /// <summary>
        /// Created up front so bindings to the validatable wrapper never meet null.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedBBDD = new ValidatableObject<ClaseGenerica>();


        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedEmpresa = new ValidatableObject<ClaseGenerica>();

        #endregion

        #region Commands

        public Command LoginCommand { get; set; }

        public Command RegisterCommand { get; set; }

        public Command ContinueCommand { get; set; }

        #endregion

        /// <summary>
        /// Taken from the global DependencyService instance, or a new DataBBDDEmpresa when none is
        /// registered.
        /// </summary>
        private IDataBBDDEmpresa _dataBBDDEmpresas;

        public SplashViewModel()
        {
            LoginCommand = new Command(async () => await ExecuteLoginCommand());
            RegisterCommand = new Command(async () => await ExecuteRegisterCommand());
            ContinueCommand = new Command(async () => await ExecuteContinueCommand());
            _dataBBDDEmpresas = DependencyService.Get<IDataBBDDEmpresa>(DependencyFetchTarget.GlobalInstance) ?? new DataBBDDEmpresa();
        }


        #region Methods



        private async Task ExecuteLoginCommand()
        {



            try
            {
                App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageLogin.PageRoute, null, false, true);
            }
            catch (System.Exception)
            {




            }

        }

        private async Task ExecuteRegisterCommand()
        {
            //mostramos la página para el registro

            try
            {
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageRegister.PageRoute, null, false, true);





            }
            catch (System.Exception)
            {



            }
        }


        private async Task ExecuteContinueCommand()
        {

            FuncionesGlobales fg = new FuncionesGlobales();
            try
            {

                // Kept on the main page so the catch block, or other code, can close it later.
                App.miMainPage.popup = new PopupContentView("Accediendo como invitado...", false, false, true);
                App.miMainPage.ShowPopup(App.miMainPage.popup);

                // Gives the popup 120 ms to appear before the configuration call runs.
                await Task.Delay(120);

                // Uses the database and company already in settings, plus two fixed section keys.
                fg.GetParamWebConfig(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, "TEXTOS", "OFERTAS");


                                                                            
                //mostramos la página principal.
                await App.miMainPage.NavigationService.NavigateToAsync("///Views_Ofertas_OfertasEmpleoPage", null, true, false);



            }
            catch (System.Exception)
            {

                // The popup is closed only on failure; on success it stays open across navigation.
                if (App.miMainPage.popup != null)
                {
                    App.miMainPage.popup.CloseAsync();
                    App.miMainPage.popup = null;
                }

            }
        }

        public async void LoadBBDDEmpresa()
        {

            // Stops a second load from starting while one is still running; IsBusy is reset in
            // finally.
            if (IsBusy)
                return;

            // Holds the database ids already added, so each database is listed once; Contains
            // compares by Equals.
            ArrayList listBBDD = new ArrayList();


            try
            {
                //reserva de memoria
                BaseDatosCustomCollection = new ObservableCollection<ClaseGenerica>();
                // Both lists are rebuilt on every load, so values from an earlier run never
                // remain.
                EmpresaCustomCollection = new ObservableCollection<ClaseGenerica>();

                IsBusy = true;

                // A value of zero or below means no database is chosen yet; otherwise nothing is
                // fetched.
                if (App.miMainPage.SettingsService.BBDD <= 0)
                {
                    EmpresaBDCollection = await _dataBBDDEmpresas.GetBBDDAsync();

                    // A null or empty result leaves both lists empty and the popup hidden.
                    if (EmpresaBDCollection != null)
                    {

                        if (EmpresaBDCollection.Count > 0)
                        {



                            if (EmpresaBDCollection.Count == 1)//si solo se encuentra una BBDD y una sola empresa, se la asignamos directamente.
                            {
                                //establecemos los parámetros.
                                App.miMainPage.SettingsService.BBDD = EmpresaBDCollection[0].BBDD;
                                App.miMainPage.SettingsService.Empresa = EmpresaBDCollection[0].Empresa;

                            }
                            else
                            {

                                //listado de ID BBDD de las empresas resultantes.
                                foreach (var t in EmpresaBDCollection)
                                {
                                    // For entries (5,1), (5,2) and (12,1), only the first entry
                                    // with id 5 and the one with id 12 are added.
                                    if (!listBBDD.Contains(t.BBDD))
                                    {
                                        // PadLeft gives at least three digits, so id 7 shows as
                                        // "(007)", while 1234 stays "(1234)".
                                        BaseDatosCustomCollection.Add(new ClaseGenerica(t.BBDD, t.NombreBBDD + " (" + t.BBDD.ToString().PadLeft(3, '0') + ")"));
                                        listBBDD.Add(t.BBDD);
                                    }

                                }



                                MostrarPopUpEmpresasBD = true;


                            }
                        }

                    }

                }




            }
            catch (System.Exception)
            {
                // Any failure, including a service error, ends up in this alert titled with the
                // app name.
                await App.miMainPage.DisplayAlert(NombreAPP, "No se ha podido obtener el listado de bases de datos.", "Aceptar");
            }
            finally { IsBusy = false; }

        }



        #endregion





    }
}
