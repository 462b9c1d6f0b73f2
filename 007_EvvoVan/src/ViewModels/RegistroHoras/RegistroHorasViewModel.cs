/*
 * Holds the visibility flags for the sections of the hours-registration menu. The constructor sets
 * none of them, so all four start false until something else assigns them.
 */
using EvvoVan.Services.Settings;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;


namespace EvvoVan.ViewModels.RegistroHoras
{
    public partial class RegistroHorasViewModel : ViewModelBase
    {

        #region Servicios
        /// <summary>
        /// The parameterless constructor does not assign this field.
        /// </summary>
        private ISettingsService settingsService;
        #endregion Servicios


        #region Observables

        [ObservableProperty]
        public bool esVisiblePartes;

        [ObservableProperty]
        public bool esVisibleFichaje;

        [ObservableProperty]
        public bool esVisibleConsultaMarcajes;

        [ObservableProperty]
        public bool esVisibleValidaPresencias;
        #endregion Observables

        #region Constructores

        public RegistroHorasViewModel()
        {
        }
      #endregion Constructores
     
    }
}
