// Not yet compiled: placeholders for the page, view and view-model types whose files are still in the
// "Not yet compiled" list of EvvoVan.csproj, so that the rest of the app builds meanwhile. Each line goes
// when its type's own file comes into the build; this file is deleted when the list is empty.
namespace EvvoVan.Views.Configuracion { public partial class CerrarSesionPage : ContentPage {} }
namespace EvvoVan.Views.Configuracion { public partial class ConfiguracionPage : ContentPage {} }
namespace EvvoVan.Views.Configuracion { public partial class ContactarPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActAscendiente : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActClasificacionPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActCurriculumPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActDescendiente : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActEstudiosPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActExperienciaPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActIdiomasPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ActMisDatosPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class CalendarioPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class DatosIRPFPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class EstudiosPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class ExperienciaPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class IdiomasPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class MisDatosPage : ContentPage {} }
namespace EvvoVan.Views.Datos { public partial class VestuarioPage : ContentPage {} }
namespace EvvoVan.Views.Documentos { public partial class ActDocumentosPage : ContentPage {} }
namespace EvvoVan.Views.Documentos { public partial class ActSubDocumentosPage : ContentPage {} }
namespace EvvoVan.Views.Documentos { public partial class DocumentosPage : ContentPage {} }
namespace EvvoVan.Views.Firma { public partial class ActFirmaDocsPage : ContentPage {} }
namespace EvvoVan.Views.Firma { public partial class ActSubFirmaDocsPage : ContentPage {} }
namespace EvvoVan.Views.Firma { public partial class FirmaDocsPage : ContentPage {} }
namespace EvvoVan.Views.Firma { public partial class RecMedicoPage : ContentPage {} }
namespace EvvoVan.Views.Login { public partial class CambiaContraPage : ContentPage {} }
namespace EvvoVan.Views.Notificaciones { public partial class NotificacionesChatPage : ContentPage {} }
namespace EvvoVan.Views.Notificaciones { public partial class NotificacionesPage : ContentPage {} }
namespace EvvoVan.Views.Ofertas { public partial class OfertasEmpleoPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class ActEmbeddedPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class ConfirmaPINPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class EmbeddedPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class FirmaCambioIRPFPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class FirmaIBANPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class FirmaIRPF : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class FirmaPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class NuevoCertificadoPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class RedirectPage : ContentPage {} }
namespace EvvoVan.Views.Otros { public partial class SeleccionaContratoPage : ContentPage {} }
namespace EvvoVan.Views.Produccion { public partial class PartesProduccionPage : ContentPage {} }
namespace EvvoVan.Views.Produccion { public partial class ProduccionPage : ContentPage {} }
namespace EvvoVan.Views.Produccion { public partial class SeleccionaCentroPage : ContentPage {} }
namespace EvvoVan.Views.Register { public partial class RegisterPage : ContentPage {} }
namespace EvvoVan.Views.Register { public partial class RegisterPage2 : ContentPage {} }
namespace EvvoVan.Views.Register { public partial class RegisterPage3 : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class CapturaMarcajePage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class CapturaPartePage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class CapturaPresenciaPage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class CapturaSeleccionePage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class PresConsultaMarcajesPage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class PresConsultaPartesPage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class PresValidacionPresenciasPage : ContentPage {} }
namespace EvvoVan.Views.RegistroHoras { public partial class RegistroHorasPage : ContentPage {} }
namespace EvvoVan.Views.Solicitudes { public partial class ActAutorizarSolicitudesPage : ContentPage {} }
namespace EvvoVan.Views.Solicitudes { public partial class ActSolicitudesPage : ContentPage {} }
namespace EvvoVan.Views.Solicitudes { public partial class AutorizarSolicitudesPage : ContentPage {} }
namespace EvvoVan.Views.Solicitudes { public partial class SolicitudesGlobalPage : ContentPage {} }
namespace EvvoVan.Views.Solicitudes { public partial class SolicitudesPage : ContentPage {} }
namespace EvvoVan.Views.Videos { public partial class VideosPage : ContentPage {} }
namespace EvvoVan.Controls { public partial class PopupCambioBDEmpresa : CommunityToolkit.Maui.Views.Popup {} }
namespace EvvoVan.Controls.Documentos { public partial class CertificadoIRPFContentView : ContentView {} }
namespace EvvoVan.Controls.Documentos { public partial class DocEmpresaContentView : ContentView {} }
namespace EvvoVan.Controls.Documentos { public partial class DocPersonalContentView : ContentView {} }
namespace EvvoVan.Controls.Documentos { public partial class NominasContentView : ContentView {} }
namespace EvvoVan.ViewModels.MisDatos { public class ActAscendienteViewModel {} }
namespace EvvoVan.ViewModels.MisDatos { public class DatosIRPFViewModel {} }
namespace EvvoVan.ViewModels.Otros { public class FirmaCambioIRPFViewModel {} }
namespace EvvoVan.ViewModels.Otros { public class FirmaIBANViewModel {} }
namespace EvvoVan.ViewModels.Otros { public class NuevoCertificadoViewModel {} }
namespace EvvoVan.ViewModels.Register { public class RegisterViewModel {} }
namespace EvvoVan.ViewModels.Register { public class RegisterViewModel2 {} }
namespace EvvoVan.ViewModels.Solicitudes { public class ActAutorizarSolicitudesVacacionesViewModel {} }
namespace EvvoVan.ViewModels.Solicitudes { public class ActSolicitudesVacacionesViewModel {} }
