using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Validations;

namespace EvvoVan.ViewModels.Solicitudes
{
    /// <summary>
    /// A request seen by one of its authorisers: the request as its worker sent it, plus the
    /// authorisers with their decisions. The page copies the decision taken in its bottom sheet
    /// into AutorizadorNET4; Guardar and Tramitar send it.
    /// </summary>
    public partial class ActAutorizarSolicitudesVacacionesViewModel : ActSolicitudesVacacionesViewModel
    {
        private FuncionesGlobales fg = new FuncionesGlobales();

        [ObservableProperty]
        public ObservableCollection<AutorizadorVacaciones> autorizadoresDataCollection = new ObservableCollection<AutorizadorVacaciones>();

        /// <summary>
        /// The authoriser shown in the bottom sheet.
        /// </summary>
        [ObservableProperty]
        public AutorizadorVacaciones autorizador = new AutorizadorVacaciones();

        [ObservableProperty]
        public ValidatableObject<string> nombreCompletoAutorizador = new ValidatableObject<string>();

        /// <summary>
        /// The entry of AutorizadoresDataCollection whose decision was taken on this page; null
        /// until the user saves one in the bottom sheet.
        /// </summary>
        public AutorizadorVacaciones AutorizadorNET4 { get; set; }

        public override async void CargaDatos()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                await CargarSolicitud();
                TextoCargar = "Cargando autorizadores...";
                AutorizadoresDataCollection = await DataSolicitud.GetDatosAutorizadores(Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud);
                AutorizadorNET4 = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves the notice options of the request and this authoriser's decision. A rejection
        /// needs its reason in the notes.
        /// </summary>
        private async Task<bool> GuardarAutorizador()
        {
            if (AutorizadorNET4 == null)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "Indica tu decisión en la pestaña de autorizadores.", "Aceptar");
                return false;
            }
            if (AutorizadorNET4.Estado == "R" && string.IsNullOrWhiteSpace(AutorizadorNET4.Notas))
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "Indica la causa por la cual rechazas la solicitud", "Aceptar");
                return false;
            }
            if (!await DataSolicitud.UpdateSolicitud(Solicitud)
                || !await DataSolicitud.UpdateAutorizador(AutorizadorNET4.Estado, AutorizadorNET4.Usuario, App.miMainPage.SettingsService.CodigoCandidato.ToString(),
                    Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud, AutorizadorNET4.Notas, AutorizadorNET4.Compartir))
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar la autorización.", "Aceptar");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the decision in place of the worker's send, through the same GuardarCommand.
        /// </summary>
        public override async Task Guardar()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                TextoCargar = "Guardando autorización...";
                if (await GuardarAutorizador())
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "¡Autorización guardada correctamente!", "Aceptar");
                    await App.miMainPage.NavigationService.PopAsync();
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

        /// <summary>
        /// Saves the decision like Guardar; when it was the last one pending, the request itself
        /// takes it (accepted or rejected).
        /// </summary>
        [RelayCommand]
        public async Task Tramitar()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                TextoCargar = "Tramitando solicitud...";
                var S = App.miMainPage.SettingsService;
                // Asked before saving: once saved, this authoriser is no longer pending.
                bool bUltimo = AutorizadorNET4 != null && await DataSolicitud.GetEsUltimoAutorizador(S.BBDD.ToString(), S.Empresa, AutorizadorNET4.Usuario, S.CodigoCandidato.ToString(),
                    Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud) == "S";
                if (!await GuardarAutorizador())
                    return;
                if (bUltimo && (AutorizadorNET4.Estado == "A" || AutorizadorNET4.Estado == "R"))
                {
                    Solicitud.Estado = AutorizadorNET4.Estado;
                    string sDispositivo = Microsoft.Maui.Devices.DeviceInfo.Manufacturer.ToUpper() + " " + Microsoft.Maui.Devices.DeviceInfo.Model + " (v" + Microsoft.Maui.Devices.DeviceInfo.VersionString + ")";
                    await DataSolicitud.UpdateEstadoSolicitud(S.Usuario, S.CodigoCandidato.ToString(), await fg.GetIP(), "", sDispositivo, Solicitud);
                }
                await App.miMainPage.DisplayAlert("¡Atención!", "¡Solicitud tramitada correctamente!", "Aceptar");
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public async Task Cancelar()
        {
            try
            {
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception)
            {
            }
        }
    }
}
