/*
 * Code-behind for a registration page that binds a RegisterViewModel, which receives both this
 * page and the injected IDataRegister. It keeps the Acceder button disabled until a checkbox is
 * ticked, moves focus from user name to password to repeated password as each field completes, and
 * pops the page on cancel.
 */
using EvvoVan.ViewModels.Register;
using EvvoVan.Services.Interfaces;

namespace EvvoVan.Views.Register;

public partial class RegisterPage : ContentPage
{
    RegisterViewModel reg;
    public  RegisterPage(IDataRegister DataRegister)
    {
        try
        {
            InitializeComponent();
            BindingContext = new RegisterViewModel(this,DataRegister);

            Acceder.IsEnabled = false; //Lo habilitara cuando acepten el RGPD

            // The cursor goes to the end of any text already in the next field, so further typing
            // appends rather than inserting at the start.
            UserName.Completed+= (object? sender, EventArgs e) => {
                if (!string.IsNullOrEmpty(Password.Text))
                    Password.CursorPosition = Password.Text.Length;

                Password.Focus();
            };

            Password.Completed += (object? sender, EventArgs e) => {
                if (!string.IsNullOrEmpty(RepeatPassword.Text))
                    RepeatPassword.CursorPosition = RepeatPassword.Text.Length;

                RepeatPassword.Focus();
            };
            
        }
        catch(Exception ex)
        {
        }
    }    

    private void CheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // IsChecked is nullable; a null value makes Value throw, the catch absorbs it, and the
            // button keeps its current state.
            if(((DevExpress.Maui.Editors.CheckEdit)sender).IsChecked.Value)
            {
                Acceder.IsEnabled = true;
            }
            else
            {
                Acceder.IsEnabled = false;
            }
        }
        catch (Exception ex)
        {

        }
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Goes back to the previous page through the shared main page's navigation service.
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {

        }
    }
}
