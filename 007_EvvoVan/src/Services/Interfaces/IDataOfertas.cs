/*
 * Declares job-offer queries and sign-up calls: general and own offer lists as CardDataModel
 * collections, adding or removing a registration, and map data.
 */
using EvvoVan.Models;
using EvvoVan.Models.CustomModels;
using System.Collections.ObjectModel;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataOfertas
    {
        /// <summary>
        /// Empresa defaults to -1 and both dates to empty strings, which are strings here rather
        /// than DateTime; the optional CancellationTokenSource lets a caller drop a slow load.
        /// </summary>
        Task<ObservableCollection<CardDataModel>> GetOfertas(string BBDD, long Candidato, int Empresa = -1, string FechaDesde = "", string FechaHasta = "", CancellationTokenSource tokenSource = default);
        Task<ObservableCollection<CardDataModel>> GetMisOfertas(string BBDD, long Candidato, int Empresa = -1, string FechaDesde = "", string FechaHasta = "", CancellationTokenSource tokenSource = default);
        Task<string> AddInscripcion(string BBDD, int Empresa, int Centro, int Oferta, long Candidato);
        Task<string> DeleteInscripcion(string BBDD, int Empresa, int Centro, int Oferta, long Candidato);
        Task<MapaOfertas> GetMapaOfertas(string BBDD, int Empresa, long Candidato);
    }
}
