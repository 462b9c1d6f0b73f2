/*
 * Hosts the requests landing page. The constructor builds its view model, sets up the bottom menu
 * and shows the authorise frame from the stored EsUsuarioAutorizador flag. When the grid loads, it
 * closes any popup left in App.miMainPage.popup and refreshes that flag from the backend, which
 * can hide or show the frame again. Both buttons put a new popup in that same shared field before
 * they navigate.
 */
using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Solicitudes;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Layouts;
using System;
using System.ComponentModel;
using System.Threading;

namespace EvvoVan.Views.Solicitudes
{
    public partial class SolicitudesGlobalPage : ContentPage, IQueryAttributable
    {
        CancellationTokenSource cts = new();
        FuncionesGlobales fg = new();
        ILocSettings? locationSettings;
        IDataSolicitudesVacaciones dataSolicitudes;
        Models.Login? login;
        AppShell? MainPage;
        bool bMostrarError;
        /// <summary>
        /// Set to an empty string as the constructor's last step, so it keeps this text only when
        /// the constructor throws earlier.
        /// </summary>
        string sError = "Inténtalo de nuevo más tarde";

        SolicitudesVacacionesViewModel? viewModel;

        public SolicitudesGlobalPage()
        {
            try
            {
                InitializeComponent();                
                Title = RoutesHelper.PageSolicitudesGlobal.PageTitle;
                locationSettings = MauiProgram.Services.GetService<ILocSettings>();
                dataSolicitudes = MauiProgram.Services.GetService<IDataSolicitudesVacaciones>();
                viewModel = new SolicitudesVacacionesViewModel();
                BindingContext = viewModel;      
                // Uses the flag as an earlier Grid_Loaded left it. The frame is only ever shown
                // here, and the refresh on load can hide it again.
                if(App.miMainPage.SettingsService.EsUsuarioAutorizador)
                {
                    fraAutorizarSolicitudes.IsVisible = true;
                }   
                // Passes the negation of EsTrabajador with -1, which lies outside 1..5, so no
                // option is highlighted. For example, EsTrabajador true gives Personalizar(false,
                // -1), which disables and greys every option.
                menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, -1);
                sError = "";
            }
            catch (Exception)
            {
            }
        }

        private async void btnConsultaSolicitudes_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The popup goes into the shared App.miMainPage.popup field and is not closed
                // here.
                App.miMainPage.popup = new PopupContentView("Accediendo a Consulta de Solicitudes...", false, false, false);
                this.ShowPopup(App.miMainPage.popup);
                await Task.Delay(120);
                // The list is a shell item (AppShell item 10), which Shell reaches only by an
                // absolute route.
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageSolicitudes.PageRoute, null);
            }
            catch (Exception)
            {
            }
        }

        private async void btnAutorizarSolicitudes_Clicked(object sender, EventArgs e)
        {
            try
            {
                App.miMainPage.popup = new PopupContentView("Accediendo a Autorizaciones...", false, false, false);
                this.ShowPopup(App.miMainPage.popup);
                await Task.Delay(120);
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageAutorizarSolicitudes.PageRoute, null, true);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Cancels closing while IsBusy is true, so the loading popup stays until the page is no
        /// longer busy.
        /// </summary>
        private void popUpCargando_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (IsBusy)
                {
                    e.Cancel = true;
                }                
            }
            catch (Exception)
            {
            }
        }

        private async void Grid_Loaded(object sender, EventArgs e)
        {
            try
            {
                if (App.miMainPage.popup != null)
                {
                    // CloseAsync is not awaited, and the field is cleared at once so a later load
                    // does not close the same popup again.
                    App.miMainPage.popup.CloseAsync();
                    App.miMainPage.popup = null;
                }
                // Nothing else sets EsUsuarioAutorizador: the user authorises requests when the
                // backend knows an authoriser user for the user's candidate code.
                string sUsuarioNET4 = await dataSolicitudes.GetUsuarioAutorizadorNET4(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato.ToString());
                // Example: an empty result, or one starting with KO, makes the user a
                // non-authoriser, and any other text makes them one. If the call throws, the catch
                // leaves both the flag and the frame as they were.
                App.miMainPage.SettingsService.EsUsuarioAutorizador = !string.IsNullOrEmpty(sUsuarioNET4) && !sUsuarioNET4.StartsWith("KO");
                fraAutorizarSolicitudes.IsVisible = App.miMainPage.SettingsService.EsUsuarioAutorizador;
            }
            catch (Exception)
            {
            }
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                // When the lookup gives null the check is skipped, and a non-bool value makes the
                // cast throw, which is swallowed. A true FICHAJE clears the dictionary, which in
                // Shell stops the same values being applied again when the page is returned to.
                if ((CastHelper.GetValueOrDefault(query, "FICHAJE"))!=null)
                {
                    if ((bool)CastHelper.GetValueOrDefault(query, "FICHAJE"))
                    {
                        query.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
