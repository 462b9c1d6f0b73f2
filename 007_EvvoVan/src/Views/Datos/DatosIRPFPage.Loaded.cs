/*
 * On page load, starts fetching IRPF data in the background when the view model has none, then
 * closes and clears any popup left open on the main page; exceptions are only written to debug
 * output.
 */
using System;
using System.Diagnostics;
using System.Web;
using CommunityToolkit.Maui.Views;

namespace EvvoVan.Views.Datos
{
    public partial class DatosIRPFPage : ContentPage, IQueryAttributable
    {
        private async void ContentPage_Loaded(object sender, EventArgs e)
        {
            try
            {
                if (this._viewModel != null)
                {
                    if (this._viewModel.DatosIRPF == null)
                    {
                        // Not awaited, so the popup closes without waiting for loading to finish.
                        Task t1 = Task.Run(() => this._viewModel.CargaDatos());
                    }

                    if(App.miMainPage.popup!= null)
                    {
                        App.miMainPage.popup.CloseAsync();
                        App.miMainPage.popup = null;
                    }
                }               
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

    }
}
