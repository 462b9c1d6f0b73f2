/*
 * Declares settable state for a page that takes navigation query attributes: search, user and
 * level strings, two integer counters defaulting to 0 and 30, and a default SQL filter-and-order
 * fragment.
 */
using System;
using EvvoVan.ViewModels.Solicitudes;
using EvvoVan.Services;
using EvvoVan.Models.Solicitudes;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using Shiny.Infrastructure;
using EvvoVan;
using System.Net.NetworkInformation;
using Plugin.LocalNotification;
namespace EvvoVan.Views.Solicitudes
{
    public partial class ActSolicitudesPage : ContentPage, IQueryAttributable
    {
        public string? toda         { get; set; } 
        public string  clavebuscar  { get; set; }
        public String? usuario     { get; set; }
        public int     solicituds  { get; set; } = 0;
        public int     nitems      { get; set; }=30;
        /// <summary>
        /// The default is a raw SQL WHERE and ORDER BY fragment that lists the highest SolicitudId
        /// rows first.
        /// </summary>
        public string  paginacion    { get; set; } = " WHERE A.SolicitudId > 0 and A.ProcCve=rhcat.fn_muestra_funcionario_id(8) ORDER BY A.SolicitudId desc";
        public string? nivel         { get; set; }

        private sealed partial class PageState
        {
        }
    }
}
