/*
 * Page that reads an ID from the navigation query, uses it to choose its title and the wording of
 * a warning, and stops the back button from leaving without confirmation. ApplyQueryAttributes
 * stores the ID in a field that OnBackButtonPressed reads later, so the warning text depends on
 * navigation having supplied it first. The view model is the binding context and is also checked
 * by the loading popup's closing handler. Each method catches exceptions and only writes them to
 * debug output.
 */
using EvvoVan.ViewModels.Otros;
using DevExpress.Maui.Core.Internal;
using System.Diagnostics;

namespace EvvoVan.Views.Otros;

public partial class RedirectPage : IQueryAttributable
{
    /// <summary>
    /// Set in the constructor. It stays null if InitializeComponent throws, which is why the popup
    /// handler checks it for null.
    /// </summary>
    RedirectViewModel viewModel;
    /// <summary>
    /// Null until a query brings a non-blank ID. A later query without one leaves the previous
    /// value in place.
    /// </summary>
    string ID;

    public RedirectPage(RedirectViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            // One assignment fills both the field and BindingContext, so the bindings and the
            // code-behind share the same view model.
            BindingContext = this.viewModel = viewModel;
        }
        catch (Exception ex)
        {
            Debug.WriteLine("---------------------------------------------");
            Debug.WriteLine("--- Excepción en RedirectPage.cs: Metodo constructor: " + ex.Message);
            Debug.WriteLine("---------------------------------------------");

        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // A missing key yields null, which counts as blank, so nothing changes. A value that
            // is not a string makes the cast throw, and the catch below handles it.
            if (!String.IsNullOrWhiteSpace((string)query.GetValueOrDefault("ID")))
            {
                ID = (string)query.GetValueOrDefault("ID");
                // Any other non-blank ID is still stored but leaves Title unchanged.
                switch ((string)query.GetValueOrDefault("ID"))
                {
                    case "RGPD":
                        Title = "Aceptación del RGPD";
                        break;
                    case "FIRMADIGITAL":
                        Title = "Autorización de Firma Digital";
                        break;
                    case "COMPRUEBAIBAN":
                        Title = "Confirmación del IBAN";
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine("---------------------------------------------");
            Debug.WriteLine("--- Excepción en RedirectPage.cs: Metodo ApplyQueryAttributes: " + ex.Message);
            Debug.WriteLine("---------------------------------------------");
        }
    }

    private void CheckEdit_CheckedChanged(object sender, EventArgs e)
    {

    }

    protected override bool OnBackButtonPressed()
    {
        try
        {
            Dispatcher.Dispatch(async () =>
            {
                string sMensaje = "Es obligatorio aceptar ";
                // For a null or unrecognised ID no case matches. The message then goes straight
                // from "Es obligatorio aceptar " to the closing question.
                switch (ID)
                {
                    case "RGPD":
                        sMensaje += "la Política de Privacidad y Aviso Legal.";
                        break;
                    case "FIRMADIGITAL":
                        sMensaje += "la Autorización de la Firma Digital.";
                        break;
                    case "COMPRUEBAIBAN":
                        sMensaje += "el IBAN.";
                        break;
                }
                sMensaje += " ¿Estás seguro de que quieres salir?";
                // The dialog result is true only when the "Si" button is chosen.
                if (await App.miMainPage.DisplayAlert("¡Atención!", sMensaje, "Si", "No"))
                {
                    App.miMainPage.CerrarSesion(true);
                }
            });
        }
        catch (Exception ex)
        {
            Debug.WriteLine("---------------------------------------------");
            Debug.WriteLine("--- Excepción en RedirectPage.cs: Metodo OnBackButtonPressed: " + ex.Message);
            Debug.WriteLine("---------------------------------------------");
        }
        // Returning true cancels the default back navigation in every case. The dialog runs later
        // on the dispatcher, so this method does not wait for the user's answer.
        return true;
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            //Para impedir que se pueda cerrar el Popup (al hacer click fuera de él) mientras está cargando
            if (viewModel != null && viewModel.IsBusy)
            {   //Cancelamos el cierre
                e.Cancel = true;
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine("---------------------------------------------");
            Debug.WriteLine("--- Excepción en RedirectPage.cs: Metodo popUpCargando_Closing: " + ex.Message);
            Debug.WriteLine("---------------------------------------------");
        }
    }
}
