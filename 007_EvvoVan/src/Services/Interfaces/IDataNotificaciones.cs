/*
 * Declares device-token registration and a read and write pair for two per-user settings, passed
 * and returned as strings keyed by emp and cod.
 */
namespace EvvoVan.Services.Interfaces
{
    public interface IDataNotificaciones
    {
        Task<string> AddOrUpdateTokenDeviceAsync();
        Task<string> GetRecibirNotificacionesAsync(int emp, int cod);
        Task<string> GetModoOscuroAsync(int emp, int cod);
        Task<string> PutRecibirNotificacionesAsync(int emp, int cod, string estado);
        Task<string> PutModoOscuroAsync(int emp, int cod, string estado);
    }
}
