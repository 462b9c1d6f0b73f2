using Microsoft.Maui.Controls;

namespace EvvoVan.Views.Firma;

public partial class FirmaDocsPage : ContentPage
{
    
}
