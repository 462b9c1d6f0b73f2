/*
 * Declares the production-report flow for one centre: listing centres, reading the report header,
 * listing workers with a roster for a date, reading and updating one worker's detail, and closing
 * the day. Fecha travels as a string throughout, and TrabajadorGrabaProduccion is passed to the
 * list, detail and close calls alike.
 */
using System.Collections.ObjectModel;
using EvvoVan.Models;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataProduccion
    {
        Task<ObservableCollection<CentroCliente>> GetCentros(string BBDD, int Empresa, int Trabajador, CancellationTokenSource tokenSource = default);
        Task<CabeceraParteProduccion> GetCabeceraParte(string BBDD, int Empresa, int Trabajador, int Centro, int Cliente, int CentroCliente, CancellationTokenSource tokenSource = default);
        Task<ObservableCollection<TrabajadorCuadrante>> GetTrabajadoresConCuadrante(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, string Fecha, bool TrabajadorGrabaProduccion, CancellationTokenSource tokenSource = default);
        /// <summary>
        /// Takes and returns a TrabajadorCuadrante, the type GetTrabajadoresConCuadrante lists and
        /// UpdateDetalleTrabajador takes.
        /// </summary>
        Task<TrabajadorCuadrante> GetDetalleTrabajador(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, string Fecha, bool TrabajadorGrabaProduccion, TrabajadorCuadrante Trabajador);
        Task<string> UpdateDetalleTrabajador(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, string Fecha, TrabajadorCuadrante Trabajador);
        Task<string> CerrarDia(string BBDD, int Empresa, int Centro, int Cliente, int CentroCliente, int Trabajador, string Fecha, bool TrabajadorGrabaProduccion);
    }
}
