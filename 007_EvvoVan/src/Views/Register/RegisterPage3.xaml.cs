/*
 * Loads the page's XAML layout and binds it to a new RegisterViewModel3.
 */
using SkiaSharp.Extended.UI.Controls;

namespace EvvoVan.Views.Register;

public partial class RegisterPage3 : ContentPage
{
    public RegisterPage3()
    {
        InitializeComponent();
        // Each page instance gets its own view model.
        BindingContext = new ViewModels.Register.RegisterViewModel3();
    }
}
