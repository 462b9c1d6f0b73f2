/*
 * Shows the second registration page and binds it to a view model.
 */
using EvvoVan.ViewModels.Register;

namespace EvvoVan.Views.Register;

public partial class RegisterPage2 : ContentPage
{
	public RegisterPage2()
	{
		InitializeComponent();
        // Every new page gets its own view model instance.
        BindingContext = new RegisterViewModel2();
    }
}
