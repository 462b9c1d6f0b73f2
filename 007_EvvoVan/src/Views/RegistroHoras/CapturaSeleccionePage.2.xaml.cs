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
    /// Navigation to this page must supply a "centro" query parameter; the indexer below throws
    /// KeyNotFoundException when it is missing.
    /// </summary>
    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        query.TryAdd("centro", query["centro"]);
    }
}
