/*
 * Declares a synchronous contract: OpenSettings returns nothing, and isGpsAvailable returns a
 * bool.
 */
namespace EvvoVan.Services.Interfaces
{
	public interface ILocSettings
    {
        void OpenSettings();
        bool isGpsAvailable();
    }
}
