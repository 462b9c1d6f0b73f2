/*
 * Loads the user's garment list from the data service and sends the chosen sizes back one garment
 * at a time. CargaDatos replaces VestuarioDataCollection with the service result and sets
 * NoHayDatos when nothing comes back, guarded by IsBusyInicial. GuardarVestuario walks the same
 * collection, guarded by IsBusy, and stops at the first rejected garment. ValidarCampos lets
 * callers check that at least one size is picked before saving.
 */
using System.Collections.ObjectModel;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.MisDatos
{
    public partial class VestuarioViewModel : ViewModelBase
    {
        IDataMisDatos _dataMisDatos;

        [ObservableProperty]
        public ObservableCollection<Vestuario> vestuarioDataCollection;

        [ObservableProperty]
        public bool noHayDatos;

        [ObservableProperty]
        public bool solicitudEnviada;

        [ObservableProperty]
        public bool isBusyInicial;

        #region Constructor
        public VestuarioViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                _dataMisDatos = dataMisDatos;

                VestuarioDataCollection = new ObservableCollection<Vestuario>();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Public Methods
        public async void CargaDatos()
        {
            // A load already in progress makes further calls return at once.
            if (IsBusyInicial)
                return;
            try
            {
                IsBusyInicial = true;

                // The old list is emptied first, so the page shows no rows while the request runs;
                // on an exception the cleared collection stays and NoHayDatos is not changed.
                VestuarioDataCollection?.Clear();

                VestuarioDataCollection = await _dataMisDatos.GetVestuario();

                if (VestuarioDataCollection == null || VestuarioDataCollection.Count == 0)
                {
                    NoHayDatos = true;
                    return;
                }

                NoHayDatos = false;

                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusyInicial = false;
            }
        }

        /// <summary>
        /// True when a garment has a size chosen, which is what GuardarVestuario sends.
        /// </summary>
        public bool ValidarCampos()
        {
            return VestuarioDataCollection.Any(vestuario => vestuario.TallaSeleccionada != null && vestuario.TallaSeleccionada.IdTalla != null);
        }

        /// <summary>
        /// Gives the last answer ("KO-" ones are shown here), or null when the save failed
        /// unexpectedly.
        /// </summary>
        [RelayCommand]
        public async Task<string> GuardarVestuario()
        {
            String result = "OK";

            // A call made while a save is running returns "OK" at once without sending anything.
            if (IsBusy)
                return result;

            try
            {
                IsBusy = true;

                // Garments without a chosen size are skipped; if none has one, nothing is sent,
                // the result stays "OK" and SolicitudEnviada still becomes true.
                foreach (Vestuario vestuario in VestuarioDataCollection)
                {
                    if (vestuario.TallaSeleccionada != null && vestuario.TallaSeleccionada.IdTalla != null)
                    {
                        result = await _dataMisDatos.UpdateVestuario(vestuario);

                        // Any answer containing "KO" stops the loop, and garments sent before it
                        // are not undone here. The alert is queued on the main thread without
                        // awaiting, so the method returns while it is still showing; "KO-abc" is
                        // displayed as "abc".
                        if (result.Contains("KO"))
                        {
                            MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await App.miMainPage.DisplayAlert("Información", "No se ha podido guardar la talla de " + vestuario.NombrePrenda + ". " + result.Replace("KO-", ""), "Aceptar");
                            });
                            return result;
                        }
                    }
                }
                SolicitudEnviada = true;
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
