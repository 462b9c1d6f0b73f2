/*
 * Plain holder for the Settings section bound from configuration, including the backend base URL.
 */
namespace EvvoVan.Models
{
    public class AppSettings
    {
        public string? Particularidades { get; set; }
        public string? APIBackendUrl { get; set; }
    }
}
