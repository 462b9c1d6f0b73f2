// Not yet compiled: placeholders for the page, view and view-model types whose files are still in the
// "Not yet compiled" list of EvvoVan.csproj, so that the rest of the app builds meanwhile. Each line goes
// when its type's own file comes into the build; this file is deleted when the list is empty.
namespace EvvoVan.Controls { public partial class MenuInferiorContentView : ContentView { public void Personalizar(bool activarOpcionesCandidato = false, int opcionActivada = -1){} } }
