/*
 * Backs a video list screen. The constructor gets the videos data service and fills a fixed list
 * of viewing states, with the second state selected by default. CargaDatos then loads the videos
 * for the configured company and worker, filtered by the selected state's value. CargaVideo
 * selects a video and, if it is still pending, records on the server that it was viewed. IsBusy
 * stops overlapping loads, and each method swallows its exceptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.Videos
{
    partial class VideosViewModel : ViewModelBase
    {
        private IDataVideos DataVideos;

        [ObservableProperty]
        public ObservableCollection<Video> videosDataCollection;

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> estadoCollection;

        [ObservableProperty]
        public Video selectedVideo;

        [ObservableProperty]
        public ClaseGenerica selectedEstado;

        [ObservableProperty]
        public bool noHayDatos;

        [ObservableProperty]
        public string miniatura;

        public VideosViewModel()
        {
            try
            {
                // Uses a directly built DataVideos when the DependencyService returns null.
                DataVideos = DependencyService.Get<IDataVideos>() ?? new Services.Data.DataVideos();

                VideosDataCollection = new ObservableCollection<Video>();

                EstadoCollection = new ObservableCollection<ClaseGenerica>();

                // Runs after both collections exist, because CargaEstados adds to
                // EstadoCollection.
                CargaEstados();
            }
            catch (Exception) { }
        }


        private void CargaEstados()
        {
            if (IsBusy) { return; }

            IsBusy = true;

            try
            {
                EstadoCollection.Add(new ClaseGenerica("0", "Visualizados"));
                EstadoCollection.Add(new ClaseGenerica("1", "No Visualizados"));
                EstadoCollection.Add(new ClaseGenerica("2", "Todos"));

                // Defaults the filter to "No Visualizados", whose value "1" is what CargaDatos
                // sends to GetVideos.
                SelectedEstado = EstadoCollection[1];
            }
            catch (Exception) { }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Callers cannot await this method. While a load is running, IsBusy is true, so a second
        /// call returns at once.
        /// </summary>
        public async void CargaDatos()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                VideosDataCollection?.Clear();

                // Assigns a new collection instead of filling the cleared one, so the generated
                // property raises a change notification for the bound list.
                VideosDataCollection = await DataVideos.GetVideos(App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, SelectedEstado.Valor);

                // A non-null Mensaje on the first item marks a message rather than data, so
                // NoHayDatos is true even when the list has items.
                if (VideosDataCollection == null || VideosDataCollection.Count == 0 || VideosDataCollection[0].Mensaje != null)
                {
                    NoHayDatos = true;
                }
                else
                {
                    NoHayDatos = false;
                }
            }
            catch (Exception)
            {
                
            }
            finally
            {
                IsBusy = false;
            }
        }


        public async void CargaVideo(Video video)
        {

            FuncionesGlobales miFunciones = new FuncionesGlobales();

            try
            {
                SelectedVideo = video;

                // Only pending videos send the update. The update carries the current time as
                // day/month/year hour:minute and the device IP.
                if (SelectedVideo.TextoVisualizado=="Pendiente de visualizar")
                {

                    string resultado = await DataVideos.UpdateEstadoVideo(SelectedVideo.ID, App.miMainPage.SettingsService.Trabajador, App.miMainPage.SettingsService.Usuario, DateTime.Now.ToString("dd/MM/yyyy HH:mm"), await miFunciones.GetIP());

                    if (resultado != "OK")
                    {
                        // Shows the part after the first hyphen. For example, "ERR-Not found"
                        // shows "Not found".
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido, actualizar el estado del vídeo a visualizado: " + resultado.Split('-')[1], "Ok");
                    }

                }
              
            }
            catch (Exception)
            {

            }
        }


    }
}
