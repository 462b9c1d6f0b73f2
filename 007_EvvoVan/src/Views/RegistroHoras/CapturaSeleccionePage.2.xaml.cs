using EvvoVan.ViewModels.RegistroHoras;
using Controls.UserDialogs.Maui;

namespace EvvoVan.Views.RegistroHoras;
public partial class CapturaSeleccionePage : ContentPage, IQueryAttributable
{
	public CapturaSeleccionePage()
	{
        InitializeComponent();
     
    }

    /// <summary>
    /// Shell calls the interface's method, so the query is handed on to the page's public one.
    /// </summary>
    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        ApplyQueryAttributes(query);
    }
}
