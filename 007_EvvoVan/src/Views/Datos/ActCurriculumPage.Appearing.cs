using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using System;

namespace EvvoVan.Views.Datos
{
    public partial class ActCurriculumPage : ContentPage
    {
        /// <summary>
        /// Runs on every appearance, so a popup left open on the main page is closed each time this
        /// page returns.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (ViewModel != null)
                {
                    // Ejecutar la carga de datos en un hilo en segundo plano
                    _ = Task.Run(() => ViewModel.CargaDatos());

                    // Cerrar el popup si no es nulo
                    if (App.miMainPage.popup != null)  //CERRAR SI EXISTE ABIERTO   
                    {
                        // The close is not awaited, so its errors and those of the background load
                        // skip this catch.
                        _ = App.miMainPage.popup.CloseAsync();//CERRAR SI EXISTE ABIERTO   
                        // Cleared right away so a later appearance won't close the same popup
                        // again.
                        App.miMainPage.popup = null;//CERRAR SI EXISTE ABIERTO   
                    }
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
