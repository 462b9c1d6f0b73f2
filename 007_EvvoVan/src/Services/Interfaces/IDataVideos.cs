/*
 * Declares, with assembly-internal visibility because it has no access modifier, an async Video
 * listing filtered by estado and an update that returns a string.
 */
using EvvoVan.Models;
using System.Collections.ObjectModel;

namespace EvvoVan.Services.Interfaces
{
    interface IDataVideos
    {
        Task<ObservableCollection<Video>> GetVideos(int empresa, int trabajador, string estado);
        Task<string> UpdateEstadoVideo(int id, int trabajador, string usuario, string fecha, string IP);
    }
}
