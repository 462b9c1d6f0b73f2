/*
 * Loads one month of calendar entries for the configured company and worker through an
 * IDataCalendario service, and exposes the entries for the selected day as Appointments.
 * CargaCalendario builds the first and last day of the month as dd/MM/yyyy strings, fetches the
 * entries into Calendario, picks SelectedDate and then calls LoadAppointments, which filters
 * Calendario by that date. DiaLaboral answers per date from the same Calendario, so it reflects
 * whichever month was last loaded. IsBusy stops a second load from starting while one is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Services.Navigation;
using EvvoVan.ViewModels.Base;
using EvvoVan.Views.Datos;
using CommunityToolkit.Mvvm.ComponentModel;
using DevExpress.Maui.Core;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Editors;
using Microsoft.Maui.Animations;
namespace EvvoVan.ViewModels.MisDatos
{
    // VIEW MODEL DE VISTA CALENDARIO
    public partial class CalendarioViewModel : ViewModelBase
    {
        private IDataCalendario DataCalendario;

        [ObservableProperty]
        public string mensajeAccion;

        [ObservableProperty]
        public ObservableCollection<Calendario> calendario = new ObservableCollection<Calendario>();

        [ObservableProperty]
        public ObservableCollection<Calendario> appointments = new ObservableCollection<Calendario>();

        [ObservableProperty]
        public ObservableCollection<TipoDia> tiposDiaDataCollection = new ObservableCollection<TipoDia>();

        [ObservableProperty]
        public DateTime displayDate;

        [ObservableProperty]
        public DateTime? selectedDate;

        [ObservableProperty]
        public DXCalendarViewType activeViewType;

        [ObservableProperty]
        public bool isVisible;

        private DateTime _displayDate;

        private DateTime? _selectedDate;
        
        private DXCalendarViewType _activeViewType;

        private bool _isVisible;

        private DateTime _anteriorDate;

        /// <summary>
        /// A new source is created on every load and passed to GetCalendario, so a caller can
        /// cancel the current fetch through it.
        /// </summary>
        public CancellationTokenSource TokenSource;

        /// <summary>
        /// False from the start of a load until Calendario has been replaced, so readers can tell
        /// whether the data belongs to the requested month.
        /// </summary>
        public bool bFechaCargada;

        public CalendarioViewModel()
        {
            try
            {
                this.DisplayDate = DateTime.Today;
                this.IsVisible = false;
                DataCalendario = DependencyService.Get<IDataCalendario>();
                // Falls back to the concrete DataCalendario when DependencyService has no
                // implementation registered.
                DataCalendario = DataCalendario ?? new DataCalendario();
                MensajeAccion = "Organizando agenda del mes...";
            }
            catch (Exception)
            {
            }
        }

        public async Task CargaCalendario(int mes = 0, int año = 0)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                bFechaCargada = false;

                TokenSource = new CancellationTokenSource();

                // A zero month or year stands for the current one.
                if (mes == 0)
                    mes = DateTime.Now.Month;
                
                if (año == 0)
                    año = DateTime.Now.Year;

                string sFechaDesde = "01/" + mes.ToString("00") + "/" + año.ToString("0000");
                // Last day of the month: for mes 2 and año 2024, "01/02/2024" plus one month is
                // 01/03/2024, minus one day gives "29/02/2024".
                string sFechaAux = DateTime.ParseExact(sFechaDesde, "dd/MM/yyyy", null).AddMonths(1).AddDays(-1).ToString("dd/MM/yyyy");

                var data = await DataCalendario.GetCalendario(App.miMainPage.SettingsService.BBDD.ToString(), 
                                                    App.miMainPage.SettingsService.Empresa,
                                                    App.miMainPage.SettingsService.Trabajador,
                                                    sFechaDesde,
                                                    sFechaAux,
															 TokenSource);
                Calendario = data;
                bFechaCargada = true;
                // In the current month the selection is today; any other month starts on its first
                // day.
                SelectedDate = mes == DateTime.Now.Month && año == DateTime.Now.Year ? DateTime.Now.Date : DateTime.ParseExact(sFechaDesde, "dd/MM/yyyy", null);
                LoadAppointments();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void LoadAppointments()
        {
            try
            {
                Appointments.Clear();
                // If SelectedDate is null, Value throws and the catch leaves Appointments empty
                // after the Clear above.
                Appointments = new ObservableCollection<Calendario>(Calendario.Where(x => x.StartTime.Date == SelectedDate.Value.Date).ToList());
                if (Appointments.Count == 0)
                {
                    // A placeholder entry, so a day with no entries still shows a line.
                    Appointments.Add(new Calendario() { Subject = "Sin jornada laboral" });
                }
            }
            catch (Exception)
            {
            }
        }

        public bool DiaLaboral(DateTime date)
        {
            try
            {
                // True when at least one entry on that date has HayPresencias set; entries without
                // presences do not count.
                return Calendario.Count(x => x.StartTime.Date == date.Date && x.HayPresencias == true) == 0 ? false : true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    } 
}
