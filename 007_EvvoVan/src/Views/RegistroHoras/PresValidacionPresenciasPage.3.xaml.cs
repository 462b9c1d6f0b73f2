/*
 * Page code-behind whose button opens the validation detail page through Shell navigation.
 */
using EvvoVan.Helpers;
using CommunityToolkit.Mvvm.Messaging;

namespace EvvoVan.Views.RegistroHoras;

public partial class PresValidacionPresenciasPage : ContentPage
{
    public PresValidacionPresenciasPage()
    {
        InitializeComponent();
    }

    async void SimpleButton_Clicked(System.Object sender, System.EventArgs e)
    {
        // The type name serves as the route string, so it must match a registered route.
        await Shell.Current.GoToAsync(nameof(PresDetalleValidacionPage));
    }
}
