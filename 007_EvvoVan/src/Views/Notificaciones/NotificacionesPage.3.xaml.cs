/*
 * Nests a private sealed type in NotificacionesPage that implements
 * IApiNotificaciones.interfaceHistoricoNotificaciones.
 */
using AppWebPeldeZaEspecialistasETT.Helpers;
using AppWebPeldeZaEspecialistasETT.Notificaciones;
using AppWebPeldeZaEspecialistasETT.Services.Interfaces;
using AppWebPeldeZaEspecialistasETT.ViewModels.Notificaciones;
using AppWebPeldeZaEspecialistasETT.Views;
using Refit;

namespace EvvoVan.Views.Notificaciones;

public partial class NotificacionesPage : ContentPage
{
    private sealed partial class hn : IApiNotificaciones.interfaceHistoricoNotificaciones
    {
        /// <summary>
        /// Sets no state; since the type is private, only NotificacionesPage can create hn.
        /// </summary>
        public hn()
        {
        }
    }
}
