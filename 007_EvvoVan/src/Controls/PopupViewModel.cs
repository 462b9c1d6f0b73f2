/*
 * Holds the popup's text; the toolkit source generator makes Texto raise change notifications for
 * bindings.
 */
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;

namespace EvvoVan.Controls;

public partial class PopupViewModel : ViewModelBase
{
    [ObservableProperty]
    public string texto = "";

    public PopupViewModel(string sTexto)
    {
        try
        {
            Texto = sTexto;
        }
        catch (Exception ex)
        {
        }
    }
}
