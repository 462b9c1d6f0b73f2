/*
 * Shows the final result of a registration flow. Navigation hands in a "RESULTADO" value, and
 * ApplyQueryAttributes splits it on semicolons, asks the data register service for a welcome email
 * and sets Valido and Mensaje for the view. SubmitCommand then clears pages from the navigation
 * stack, with IsBusy guarding it against reentry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;

namespace EvvoVan.ViewModels.Register
{
    #region RegisterViewModel3

    public partial class RegisterViewModel3 : ViewModelBase, IQueryAttributable
    {
        #region Constructor

        public RegisterViewModel3() : base()
        {
            try
            {
                // Falls back to a new DataRegister when DependencyService has no implementation
                // registered.
                DataRegister = DependencyService.Get<IDataRegister>() ?? new DataRegister();
                SubmitCommand = new Command(async () => ExecuteSubmitCommand());
            }
            catch (Exception)
            {
                // A constructor failure only marks the view model as invalid and is not rethrown.
                Valido = false;
            }
        }

        #endregion

        #region Atributos

        private IDataRegister DataRegister;

        /// <summary>
        /// Starts empty, so a null query still reaches the parsing below; there the missing second
        /// field throws and is caught.
        /// </summary>
        private string sms = "";

        [ObservableProperty]
        public string mensaje;

        [ObservableProperty]
        public bool valido = true;
        #endregion

        #region Propiedades

        public Command SubmitCommand { get; set; }

        #endregion

        #region Métodos privados
        /// <summary>
        /// Each RemovePage targets whatever is on top of the stack at that moment. The two calls
        /// therefore drop the top two entries, and PopAsync then closes the page left on top.
        /// </summary>
        private async Task ExecuteSubmitCommand()
        {
            //Controlar el acceso
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                //Eliminar las dos últimas páginas del stack
                App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count-1]);
                App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count-1]);

                //Cerrar la actual
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception)
            {

            }
            finally
            {
                //Desbloquear el acceso
                IsBusy = false; 
                // Raises the change notification explicitly after IsBusy is reset.
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                if (query != null)
                {
                    // A missing key yields null, and a value that is not a string makes the cast
                    // throw into the catch.
                    sms = (string)query.GetValueOrDefault("RESULTADO");
                }
                // Traces: "OK;KO;42" takes the inner branch and sends the email for id 42. "OK;15"
                // sends it for id 15. "KO;text" shows text and sets Valido to false.
                if (!sms.Split(';')[0].Equals("KO"))
                {
                    if (sms.Split(';')[1].Equals("KO"))
                    {
                        // The id comes from the third field here, because the second field holds
                        // the KO flag.
                        string resultado_ = await DataRegister.GetEmailBienvenida(int.Parse(sms.Split(';')[2]), -1,-1);
                        if (!resultado_.Split(';')[0].Equals("KO")) 
                        {
                            Valido = true;
                            Mensaje = "Registro finalizado con éxito, pero no se ha podido añadir el Currículum Vitae. A continuación, se enviará un correo al email proporcionado, para que confirmes tu cuenta. ¡Bienvenid@!"; 
                        }
                        else
                        {
                            // A failed email still leaves Valido true on this branch, and the
                            // service's reason is appended in brackets.
                            Valido = true;
                            Mensaje = "Registro finalizado con éxito, pero no se ha podido añadir el Currículum Vitae, ni enviar el email de Bienvenida. [" + resultado_.Split(';')[1] + "]";
                        }
                    }
                    else
                    {
                        string resultado_ = await DataRegister.GetEmailBienvenida(int.Parse(sms.Split(';')[1]), -1, -1);
                        if (!resultado_.Split(';')[0].Equals("KO"))
                        {
                            Valido = true;
                            Mensaje = "Registro finalizado con éxito. A continuación, se enviará un correo al email proporcionado, para que confirmes tu cuenta. ¡Bienvenid@!"; 
                        }
                        else
                        {
                            // Without the KO flag, a failed email marks the result invalid and
                            // shows only the service's reason.
                            Valido = false;
                            Mensaje = resultado_.Split(';')[1];
                        }
                    }
                }
                else
                {
                    Valido = false;
                    Mensaje = sms.Split(';')[1];
                }
            }
            catch (Exception ex)
            {
                // Catches failures from int.Parse, from missing split fields and from the service
                // call, and shows the exception text.
                Valido = false;
                Mensaje = "Se ha producido un imprevisto: " + ex.Message;
            }
        }

        #endregion
    }
    #endregion
}
