// Not yet compiled: placeholders for the page, view and view-model types whose files are still in the
// "Not yet compiled" list of EvvoVan.csproj, so that the rest of the app builds meanwhile. Each line goes
// when its type's own file comes into the build; this file is deleted when the list is empty.
namespace EvvoVan.Views.Configuracion { public partial class ContactarPage : ContentPage {} }
namespace EvvoVan.Views.Notificaciones { public partial class NotificacionesPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class EmbeddedPage : ContentPage {} }
namespace EvvoVan.Views.Videos { public partial class VideosPage : ContentPage {} }
namespace EvvoVan.Controls { public partial class MenuInferiorContentView : ContentView { public void Personalizar(bool activarOpcionesCandidato = false, int opcionActivada = -1){} } }
