/*
 * A Shell navigation page that copies five query parameters, such as the "AltaSubsanacionVM" key,
 * into same-named properties through its QueryProperty attributes and builds its XAML layout when
 * constructed.
 */
using EvvoVan.ViewModels.Documentos;
using CommunityToolkit.Maui.Alerts;
using Plugin.LocalNotification;
using Shiny;

namespace EvvoVan.Views.Documentos;

[QueryProperty(nameof(AltaSubsanacionViewModel), "AltaSubsanacionVM")]
[QueryProperty(nameof(NroDocumento), "NroDocumento")]
[QueryProperty(nameof(ClienteNombre), "ClienteNombre")]
[QueryProperty(nameof(Subsanaciones), "Subsanaciones")]
[QueryProperty(nameof(DatoParaFoto), "DatoParaFoto")]
public partial class ActSubDocumentosPage : ContentPage
{
    public ActSubDocumentosPage()
    {
        // Loads the XAML markup paired with this partial class, creating the page's declared
        // elements.
        InitializeComponent();
    }
}
