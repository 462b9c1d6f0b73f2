/*
 * Handles Shiny push events for the app. OnEntry and OnReceived copy the notification's database,
 * company, candidate and conversation keys into the shared SettingsService. With an active
 * session, each then either flags pending notifications on the settings and on the main page view
 * model, or, under one Particularidades value, asks whether to switch to the session the
 * notification belongs to. OnReceived also schedules a local notification, so a push that arrives
 * in the foreground is still shown. OnNewToken stores the new push token and sends it to the
 * backend, while both notification handlers discard any exception.
 */
using CommunityToolkit.Maui.Views;
using Plugin.LocalNotification;
using Shiny.Push;

namespace EvvoVan.Services.Firebase
{
    public class MyPushDelegate : PushDelegate
    {
        /// <summary>
        /// OnEntry copies the payload before checking the session, so the keys are stored even when
        /// no session is active; OnReceived copies them only when a session is active.
        /// </summary>
        public override async Task OnEntry(PushNotification notification)
        {
            try
            {
                //Es para ir a home y hacer lo necesario para mostrar los datos de la notificacion.
                if (notification.Data.ContainsKey("baseDatos") && notification.Data["baseDatos"] != null)
                    App.miMainPage.SettingsService.BaseDatosNotificacion = notification.Data["baseDatos"].ToString();

                // Each key is copied only when it is present and non-null; an absent key leaves
                // the value from an earlier notification in place.
                if (notification.Data.ContainsKey("empresa") && notification.Data["empresa"] != null)
                    App.miMainPage.SettingsService.EmpresaNotificacion = notification.Data["empresa"].ToString();

                if (notification.Data.ContainsKey("codCandidato") && notification.Data["codCandidato"] != null)
                    App.miMainPage.SettingsService.CandidatoNotificacion = notification.Data["codCandidato"].ToString();

                // codigomultiple takes precedence: codigoconversacion is read only when
                // codigomultiple is absent or null, so a payload with both updates only
                // CodigoMultipleNotificacion.
                if (notification.Data.ContainsKey("codigomultiple") && notification.Data["codigomultiple"] != null)
                    App.miMainPage.SettingsService.CodigoMultipleNotificacion = notification.Data["codigomultiple"].ToString();
                else
                {
                    if (notification.Data.ContainsKey("codigoconversacion") && notification.Data["codigoconversacion"] != null)
                        App.miMainPage.SettingsService.CodigoConversacionNotificacion = notification.Data["codigoconversacion"].ToString();
                }

                // Without an active session nothing is flagged, and the open-by-notification flag
                // is cleared; with one, the app opens the notification's chat once the main page
                // has loaded (FuncionesGlobales.Redirect).
                if (App.miMainPage.SettingsService.SessionActiva)
                {
                    App.miMainPage.SettingsService.AbrirPorNotificacion = true;

                    // Only under this Particularidades value is the notification matched to the
                    // logged-in user; with any other value it is flagged as pending without that
                    // check.
                    if (App.miMainPage.SettingsService.Particularidades == "TELSAZO")
                    {
                        // The three stored strings go through int.Parse, so a missing or
                        // non-numeric value throws and the outer catch ends the handler with
                        // HayNotificacionesPendientes unchanged. Example: a session with BBDD 2,
                        // Empresa 5 and CodigoCandidato 10 matches a payload of "2", "5", "10" and
                        // flags the notification, while a payload with empresa "6" falls to the
                        // else branch.
                        if (App.miMainPage.SettingsService.BBDD == int.Parse(App.miMainPage.SettingsService.BaseDatosNotificacion) &&
                            App.miMainPage.SettingsService.Empresa == int.Parse(App.miMainPage.SettingsService.EmpresaNotificacion) &&
                            App.miMainPage.SettingsService.CodigoCandidato == int.Parse(App.miMainPage.SettingsService.CandidatoNotificacion))
                        {
                            App.miMainPage.SettingsService.HayNotificacionesPendientes = true;

                            // The view model is updated only when the main page has created it;
                            // the flag on SettingsService is set either way.
                            if (App.miMainPage.MainPageViewModel != null)
                                App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = true;
                        }
                        else
                        {
                            //Compruebo si es obligatorio el mismo usuario para mostrar notificaciones.
                            if (!App.miMainPage.SettingsService.Obligatorio)
                            {
                                //Obtengo el nombre de la empresa para mostrar en el mensaje

                                string sNombreUsuario = "";
                                // The saved sessions are searched for all three values. When one
                                // matches, its Usuario names it in the prompt; otherwise the text
                                // says the notification comes from another user.
                                EvvoVan.Models.BBDDEmpresa? oUsuario = App.miMainPage.SettingsService.BBDDEmpresasGuardadas.Find(x => x.BBDD == int.Parse(App.miMainPage.SettingsService.BaseDatosNotificacion) && x.Empresa == int.Parse(App.miMainPage.SettingsService.EmpresaNotificacion) && x.CodigoCandidato == int.Parse(App.miMainPage.SettingsService.CandidatoNotificacion));

                                if (oUsuario != null)
                                    sNombreUsuario = oUsuario.Usuario;

                                //Mustro la pregunta en el dispatcher
                                App.miMainPage.Dispatcher.Dispatch(async () =>
                                {
                                    // The question runs through the page dispatcher, since
                                    // DisplayAlert needs the UI thread. Answering Sí returns true
                                    // and opens a PopupCambioBDEmpresa on the current Shell page,
                                    // while No does nothing.
                                    if (await App.miMainPage.DisplayAlert("¡Atención!", "La notificación que te acaba de llegar es " + (sNombreUsuario != "" ? "del usuario " + sNombreUsuario : "de otro usuario") + ", ¿quieres cambiar de sesión?", "Sí", "No"))
                                    {
                                        MainThread.InvokeOnMainThreadAsync(() =>
                                        {
                                            EvvoVan.Controls.PopupCambioBDEmpresa oPopupCBDEmpresa = new();
                                            Shell.Current.CurrentPage.ShowPopup(oPopupCBDEmpresa);
                                        });
                                    }
                                });
                            }
                        }
                    }
                    else
                    {
                        // Outside that configuration, every notification that arrives during an
                        // active session is flagged as pending.
                        App.miMainPage.SettingsService.HayNotificacionesPendientes = true;

                        if (App.miMainPage.MainPageViewModel != null)
                            App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = true;

                    }
                }
                else
                    App.miMainPage.SettingsService.AbrirPorNotificacion = false;

            }
            catch (Exception) { }
        }

        // if the notification is received while in the foreground, you may want to present the notification to the user still
        public override async Task OnReceived(PushNotification notification)
        {
            try
            {
                // Without an active session the payload is not stored and no flag is set; only the
                // local notification below is shown.
                if (App.miMainPage.SettingsService.SessionActiva)
                {
                    //Es para ir a home y hacer lo necesario para mostrar los datos de la notificacion.
                    if (notification.Data.ContainsKey("baseDatos") && notification.Data["baseDatos"] != null)
                        App.miMainPage.SettingsService.BaseDatosNotificacion = notification.Data["baseDatos"].ToString();

                    if (notification.Data.ContainsKey("empresa") && notification.Data["empresa"] != null)
                        App.miMainPage.SettingsService.EmpresaNotificacion = notification.Data["empresa"].ToString();

                    if (notification.Data.ContainsKey("codCandidato") && notification.Data["codCandidato"] != null)
                        App.miMainPage.SettingsService.CandidatoNotificacion = notification.Data["codCandidato"].ToString();

                    if (notification.Data.ContainsKey("codigomultiple") && notification.Data["codigomultiple"] != null)
                        App.miMainPage.SettingsService.CodigoMultipleNotificacion = notification.Data["codigomultiple"].ToString();
                    else
                    {
                        if (notification.Data.ContainsKey("codigoconversacion") && notification.Data["codigoconversacion"] != null)
                            App.miMainPage.SettingsService.CodigoConversacionNotificacion = notification.Data["codigoconversacion"].ToString();
                    }

                    // Same matching and prompt as in OnEntry, but AbrirPorNotificacion is not set
                    // here.
                    if (App.miMainPage.SettingsService.Particularidades == "TELSAZO")
                    {
                        if (App.miMainPage.SettingsService.BBDD == int.Parse(App.miMainPage.SettingsService.BaseDatosNotificacion) &&
                            App.miMainPage.SettingsService.Empresa == int.Parse(App.miMainPage.SettingsService.EmpresaNotificacion) &&
                            App.miMainPage.SettingsService.CodigoCandidato == int.Parse(App.miMainPage.SettingsService.CandidatoNotificacion))
                        {
                            App.miMainPage.SettingsService.HayNotificacionesPendientes = true;

                            if (App.miMainPage.MainPageViewModel != null)
                                App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = true;
                        }
                        else
                        {
                            //Compruebo si es obligatorio el mismo usuario para mostrar notificaciones.
                            if (!App.miMainPage.SettingsService.Obligatorio)
                            {
                                //Obtengo el nombre de la empresa para mostrar en el mensaje
                                string sNombreUsuario = "";
                                EvvoVan.Models.BBDDEmpresa? oUsuario = App.miMainPage.SettingsService.BBDDEmpresasGuardadas.Find(x => x.BBDD == int.Parse(App.miMainPage.SettingsService.BaseDatosNotificacion) && x.Empresa == int.Parse(App.miMainPage.SettingsService.EmpresaNotificacion) && x.CodigoCandidato == int.Parse(App.miMainPage.SettingsService.CandidatoNotificacion));

                                if (oUsuario != null)
                                    sNombreUsuario = oUsuario.Usuario;

                                //Mustro la pregunta en el dispatcher
                                App.miMainPage.Dispatcher.Dispatch(async () =>
                                {
                                    if (await App.miMainPage.DisplayAlert("¡Atención!", "La notificación que te acaba de llegar es " + (sNombreUsuario != "" ? "del usuario " + sNombreUsuario : "de otro usuario") + ", ¿quieres cambiar de sesión?", "Sí", "No"))
                                    {
                                        MainThread.InvokeOnMainThreadAsync(() =>
                                        {
                                            EvvoVan.Controls.PopupCambioBDEmpresa oPopupCBDEmpresa = new();
                                            Shell.Current.CurrentPage.ShowPopup(oPopupCBDEmpresa);
                                        });
                                    }
                                });
                            }
                        }
                    }
                    else
                    {
                        App.miMainPage.SettingsService.HayNotificacionesPendientes = true;

                        if (App.miMainPage.MainPageViewModel != null)
                            App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = true;
                    }
                }


                // The local notification repeats the push title and message, with badge 1 and a
                // fixed NotificationId of 4, and is scheduled three seconds from now.
                NotificationRequest OReqNotify = new NotificationRequest
                {
                    NotificationId = 4,
                    Title = notification.Notification.Title,
                    Subtitle = "",
                    Description = notification.Notification.Message,
                    BadgeNumber = 1,
                    Schedule = new NotificationRequestSchedule
                    {
                        NotifyTime = DateTime.Now.AddSeconds(3)
                    }
                };

                // Reached with or without an active session, but an exception earlier in the
                // handler, such as a failed int.Parse, skips it.
                LocalNotificationCenter.Current.Show(OReqNotify);
            }
            catch (Exception) { }
        }

        // you will receive a new token if anything should cause it to change
        public override async Task OnNewToken(string token)
        {
            // The new token is kept and registered with the backend for the session's user.
            App.miMainPage.SettingsService.TokenNotificaciones = token;
            // Unlike the two handlers above, this call is not wrapped in a try, so an exception
            // from the send reaches the caller.
            await App.miMainPage.fg.EnvioTokenNotificacionesAsync();
        }

        // This is sent when the app is alerted that the device has been unregistered
        public override async Task OnUnRegistered(string token) { }
    }
}
