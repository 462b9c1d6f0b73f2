/*
 * Backs one SMS conversation screen. Navigation passes the conversation in the "CHAT" query
 * attribute. CargaDatos loads its messages and marks it read. SendSMS adds a new outgoing message
 * to the list right away and removes it again unless the data service answers with a text
 * containing "OK". RefrescaChat, run by a timer, merges in new company messages. The view must
 * assign the DisplayInvalidSMSPrompt and DisplayFinalizado callbacks first, because they are
 * called directly. Loads check IsBusyInicial, while sends and timer refreshes check IsBusy. Most
 * exceptions are caught and ignored, so a failure leaves the current state in place.
 */
using EvvoVan.Models;
using EvvoVan.Models.CustomModels;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;

namespace EvvoVan.ViewModels.SMS
{
    public partial class SMSViewModel : ViewModelBase, IQueryAttributable
    {
        #region variables
        private Models.Login login;
        /// <summary>
        /// Conversation received through navigation. Its Empresa, Codigo and CodigoConversacion
        /// identify the chat in every service call, so ApplyQueryAttributes has to run before
        /// CargaDatos, SendSMS or RefrescaChat.
        /// </summary>
        private Models.CustomModels.SMS chat;
        private IDataSMS _dataSMS;
        #endregion
        #region propiedades
        [ObservableProperty]
        public bool isRefreshing;

        /// <summary>
        /// Text being typed, together with its validation state. ValidateMensaje sets IsValid and
        /// Error before each send.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<string> textoEnviar;

        [ObservableProperty]
        public ObservableCollection<Models.CustomModels.SMS> sMSChatCollection;

        [ObservableProperty]
        public string empresa;

        [ObservableProperty]
        public string nombreUsuarioNET4;

        [ObservableProperty]
        public bool isBusyInicial;

        public string ErrorSMS { get; set; }

        /// <summary>
        /// Called after a failed send, once ErrorSMS holds the service's answer or the exception
        /// message, so the view can display it.
        /// </summary>
        public Action DisplayInvalidSMSPrompt;
        /// <summary>
        /// Called after a load, after each validated send attempt and after a refresh that added
        /// messages. The code's own comments use it to scroll to the bottom.
        /// </summary>
        public Action DisplayFinalizado;
        public event EventHandler GenerarSearchMessageEvent;

        /// <summary>
        /// A new source is created for each load and each refresh, so this field refers only to the
        /// latest request.
        /// </summary>
        public CancellationTokenSource? TokenSource;
        #endregion

        #region CONSTRUCTORES
        public SMSViewModel(IDataSMS dataSMS)
        {
            try
            {
                _dataSMS = dataSMS;
                SMSChatCollection = new ObservableCollection<Models.CustomModels.SMS>();

                TextoEnviar = new ValidatableObject<string>();
                // Starts valid so no error shows before the user has typed anything.
                TextoEnviar.IsValid = true;
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region METODOS Y FUNCIONES

        #region VALIDACION DEL MENSAJE
        [RelayCommand]
        void ValidateMensaje()
        {
            try
            {
                TextoEnviar.IsValid = true;
                TextoEnviar.Error = "";

                // Only null and "" are rejected, so a message of only spaces passes validation.
                if (TextoEnviar.Value == null || TextoEnviar.Value == "")
                {
                    TextoEnviar.IsValid = false;
                    TextoEnviar.Error = "¡Escribe un mensaje!";
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region CARGA DE DATOS
        /// <summary>
        /// The parameter picks the indicator. False (the default) shows IsBusyInicial, as on the
        /// first load. True uses IsBusy, so the IsBusyInicial guard above still lets it run.
        /// </summary>
        public async void CargaDatos(bool bNoMostrarIsBusyInicial = false)
        {
            if (IsBusyInicial)
                return;

            if (!bNoMostrarIsBusyInicial)
                IsBusyInicial = true;
            else
                IsBusy = true;

            IsRefreshing = true;
            try
            {                
                // Replaced only after the request, so a failed load keeps the messages already shown.
                TokenSource = new CancellationTokenSource();
                SMSChatCollection = await _dataSMS.GetMisSMSPorChat(chat.Empresa, chat.Codigo, chat.CodigoConversacion,TokenSource) ?? SMSChatCollection;

                // The view is notified before the conversation is marked read.
                DisplayFinalizado();

                //Dice que el chat se ha leído en la BD
                UpdateEstadoSMS(chat, "L");
            }
            catch (Exception)
            {
            }
            finally
            {
                // The same flag decides which indicator to clear, matching the one set at the
                // start.
                if (!bNoMostrarIsBusyInicial)
                    IsBusyInicial = false;
                else
                    IsBusy = false;
                IsRefreshing = false;
            }
        }
        #endregion
        #region ENVIAR EL MENSAJE
        [RelayCommand]
        public async Task ExecuteSend()
        {
            try
            {
                SendSMS();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validates the text, builds the outgoing message from the current conversation and adds
        /// it to the list. It then clears the input and sends the message. If the send fails, it
        /// undoes those steps.
        /// </summary>
        public async void SendSMS()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                ValidateMensaje();
                if (TextoEnviar.IsValid == true)
                {
                    IsRefreshing = true;

                    //sms nuevo
                    Models.CustomModels.SMS smsNuevo = new Models.CustomModels.SMS();
                    string sResultado = "";

                    //datos:
                    smsNuevo.Empresa = chat.Empresa;
                    smsNuevo.Codigo = chat.Codigo;
                    smsNuevo.CodigoConversacion = chat.CodigoConversacion;
                    smsNuevo.Emisor = "TRABAJADOR";
                    smsNuevo.Estado = "E";
                    smsNuevo.Fecha = DateTime.Now;
                    smsNuevo.FechaEstado = DateTime.Now;
                    smsNuevo.NumPendientes = "0";
                    // Texts over 30 characters are shortened to a 25-character preview. For
                    // example, a 40-character message becomes its first 25 characters plus "...".
                    // TextoExtendido keeps the full text.
                    smsNuevo.Texto = TextoEnviar.Value.Length>30?TextoEnviar.Value.Substring(0, 25) + "...": TextoEnviar.Value;
                    smsNuevo.TextoExtendido = TextoEnviar.Value;
                    // Reads the title from the first loaded message. With an empty list this
                    // throws, the outer catch ends the send, and the typed text stays in the box.
                    smsNuevo.Titulo = SMSChatCollection[0].Titulo;
                    smsNuevo.Centro = chat.Centro;
                    smsNuevo.Cliente = chat.Cliente;
                    smsNuevo.CentroCliente = chat.CentroCliente;
                    smsNuevo.CPD = chat.CPD;
                    smsNuevo.Peticion = chat.Peticion;
                    smsNuevo.Tipo = chat.Tipo;
                    smsNuevo.Cuadrilla = chat.Cuadrilla;
                    smsNuevo.NumRemesa = chat.NumRemesa;
                    smsNuevo.CentroContrato = chat.CentroContrato;
                    smsNuevo.Contrato = chat.Contrato;                    
                    smsNuevo.CodigoMultiple = chat.CodigoMultiple;
                    smsNuevo.Usuario=chat.Usuario;


                    //se añade a la colección
                    SMSChatCollection.Add(smsNuevo);
                    // The input is cleared as soon as the message appears in the list. The failure
                    // branch puts the text back.
                    TextoEnviar.Value = "";

                    try
                    {
                        sResultado=await _dataSMS.AddSMS(smsNuevo);
                    }
                    catch (Exception ex)
                    {
                        // The exception text becomes the result, so it takes the same failure path
                        // and ends up in ErrorSMS.
                        sResultado = ex.Message;
                    }

                    //error al mandar el sms
                    if (sResultado == null || !sResultado.Contains("OK"))
                    {
                        // Failure is a null result or any result without "OK" in it. The message
                        // is removed from the list and its full text returns to the input.
                        ErrorSMS = sResultado;
                        DisplayInvalidSMSPrompt();                        
                        SMSChatCollection.Remove(smsNuevo);
                        TextoEnviar.Value = smsNuevo.TextoExtendido;
                    }

                    //para que se deslice hasta abajo del todo
                    DisplayFinalizado();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
                IsRefreshing = false;
            }
        }
        #endregion
        #region UPDATE ESTADO SMS
        public void UpdateEstadoSMS(Models.CustomModels.SMS chat,string estado)
        {
            try
            {
                // Only messages sent by the company that are not yet in state "L" are updated. The
                // worker's own messages and messages already read are left alone.
                if (chat.Emisor != "EMPRESA" || chat.Estado == "L")
                    return;

                // Only the three key fields, the new state and its timestamp are sent to the
                // service.
                Models.CustomModels.SMS smsEstado = new Models.CustomModels.SMS();
                smsEstado.Empresa = chat.Empresa;
                smsEstado.Codigo = chat.Codigo;
                smsEstado.CodigoConversacion = chat.CodigoConversacion;
                smsEstado.Estado = estado;
                smsEstado.FechaEstado = DateTime.Now;
                _dataSMS.UpdateEstadoSMS(smsEstado);
            }
            catch (Exception)
            {

            }
        }
        #endregion
        #region QUERY DE LA PAGINA
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                // The conversation is replaced only when "CHAT" is present, so a navigation
                // without it keeps the previous one.
                if (query.GetValueOrDefault<string, object>("CHAT") != null)
                    this.chat = (Models.CustomModels.SMS)query.GetValueOrDefault<string, object>("CHAT");

                if (chat != null && SMSChatCollection != null)
                {
                    // The conversation's Titulo is shown through the Empresa property.
                    Empresa = chat.Titulo;
                    NombreUsuarioNET4 = chat.NombreUsuarioNET4;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region REFRESCA EL CHAT
        /// <summary>
        /// Timer callback: runs on a timer thread; collection changes are made on the UI thread.
        /// It adds only company messages, then scrolls when any were added.
        /// </summary>
        public async void RefrescaChat(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Skips this tick while a send is running.
            if (IsBusy)
                return;

            bool bHayNuevosMensajes = false;
            ObservableCollection<Models.CustomModels.SMS> listaSMS = new ObservableCollection<Models.CustomModels.SMS>();
            try
            {
                TokenSource = new CancellationTokenSource();
                // Only company messages are kept, because the worker's own messages are already
                // added locally by SendSMS.
                listaSMS = new ObservableCollection<Models.CustomModels.SMS>((await _dataSMS.GetMisSMSPorChat(chat.Empresa, chat.Codigo, chat.CodigoConversacion,TokenSource)).Where(x => x.Emisor == "EMPRESA").ToList());

                //comparamos con los que tenemos en el chat a ver si hay algún nuevo sms
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                foreach (var i in listaSMS)
                {
                    // A message counts as new when no existing message has the same three keys and
                    // the same Fecha, compared as text down to milliseconds. For example,
                    // 10:15:03.120 and 10:15:03.121 count as different messages.
                    if (SMSChatCollection.Where(x => x.Empresa == i.Empresa && x.Codigo == i.Codigo && x.CodigoConversacion == i.CodigoConversacion && x.Fecha.ToString("dd/MM/yyyy HH:mm:ss fff") == i.Fecha.ToString("dd/MM/yyyy HH:mm:ss fff")).ToList().Count == 0)
                    {
                        SMSChatCollection.Add(i);

                        //Dice que el chat se ha leído en la BD
                        UpdateEstadoSMS(i, "L");
                        bHayNuevosMensajes = true;
                    }
                }
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
                // Scrolls only when this tick added at least one message.
                if(bHayNuevosMensajes)
                    DisplayFinalizado();       
            }
        }
        #endregion

        #endregion
    }
}
