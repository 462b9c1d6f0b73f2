// Not yet compiled: placeholders for the page, view and view-model types whose files are still in the
// "Not yet compiled" list of EvvoVan.csproj, so that the rest of the app builds meanwhile. Each line goes
// when its type's own file comes into the build; this file is deleted when the list is empty.
namespace EvvoVan.Views.Datos { public partial class CalendarioPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class MisDatosPage : ContentPage {} }
namespace EvvoVan.Views.Documentos { public partial class DocumentosPage : ContentPage {} }
namespace EvvoVan.Views.Firma { public partial class FirmaDocsPage : ContentPage {} }
namespace EvvoVan.Views.Inicio { public partial class SplashPage : ContentPage {} }
namespace EvvoVan.Views.Login { public partial class LoginPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class ConexionPage : ContentPage {} }
namespace EvvoVan { public partial class MainPage : ContentPage {} }
namespace EvvoVan.Controls { public partial class PopupContentView : CommunityToolkit.Maui.Views.Popup { public PopupContentView(string s, bool a=false, bool b=false, bool c=false){} } }
namespace EvvoVan.ViewModels.Login { public class LoginViewModel : EvvoVan.ViewModels.Base.ViewModelBase { public LoginViewModel(EvvoVan.Services.Data.DataLogin d){} public Task ExecuteSubmitCommand(string u, string p) => Task.CompletedTask; } }
namespace EvvoVan.Controls { public partial class MenuInferiorContentView : ContentView { public void Personalizar(bool activarOpcionesCandidato = false, int opcionActivada = -1){} } }
