/*
 * Reads the settings service once, at construction, and exposes the results as observable
 * properties: a flag for the "ZENVITO" particularity and two optional module names, each paired
 * with a flag that says whether the name has text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvvoVan.Services.Settings;
using EvvoVan.ViewModels.Base;


namespace EvvoVan.ViewModels.Otros;


public partial class EmbeddedViewModel : ViewModelBase
{
    [ObservableProperty]
	public bool esZenvito;

	[ObservableProperty]
	public bool hayOtrosModulos1;
    [ObservableProperty]
    public string otrosModulos1;
    [ObservableProperty]
    public bool hayOtrosModulos2;
    [ObservableProperty]
    public string otrosModulos2;

    public EmbeddedViewModel()
    {
        // If any read throws, the exception is swallowed and every property not yet assigned keeps
        // its default (false or null).
        try
        {
            // The value is upper-cased before comparing, so "zenvito" and "Zenvito" both match.
            EsZenvito = App.miMainPage.SettingsService.Particularidades.ToUpper() == "ZENVITO";
            OtrosModulos1 = App.miMainPage.SettingsService.NombreOtrosModulos;
            HayOtrosModulos1 = !string.IsNullOrWhiteSpace(OtrosModulos1);
			OtrosModulos2 = App.miMainPage.SettingsService.NombreOtrosModulos2;
			HayOtrosModulos2 = !string.IsNullOrWhiteSpace(OtrosModulos2);
        }
        catch (Exception)
        {
        }
    }
}
