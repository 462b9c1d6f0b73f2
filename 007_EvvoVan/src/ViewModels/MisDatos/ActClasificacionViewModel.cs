/*
 * Loads one candidate's classification record through IDataMisDatos, fills four pick lists
 * (functional areas, sectors, puestos, experience levels) and preselects the items whose Valor
 * matches the codes stored in that record. CargaDatos must run before Guardar, because Guardar
 * writes the four selected Valor codes into the Clasificacion that CargaDatos loaded and sends
 * that object back with UpdateClasificacion. Validar sits between the selections and the save:
 * Guardar stops unless all four selections are set. The four ValidatableObject wrappers and
 * Clasificacion are the state that loading, validation and saving share.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using EvvoVan.Validations;

namespace EvvoVan.ViewModels.MisDatos
{
    public partial class ActClasificacionViewModel : ViewModelBase
    {
        #region Servicios

        /// <summary>
        /// Stored by the constructor and used for every read and for the update; all calls pass
        /// App.miMainPage.SettingsService.BBDD as text.
        /// </summary>
        private IDataMisDatos _dataMisDatos;

        #endregion

        #region Propiedades

        /// <summary>
        /// Set to true after a save that returns "OK", or any result that does not start with "KO";
        /// nothing in this class sets it back to false.
        /// </summary>
        [ObservableProperty]
        public bool solicitudEnviada;

        /// <summary>
        /// Replaced on each CargaDatos; Guardar changes its AreaFun, Sector, Puesto and NivelExpe
        /// in place before sending it.
        /// </summary>
        [ObservableProperty]
        public Clasificacion clasificacion;

        /// <summary>
        /// Guards CargaDatos against starting again while a load is running; Guardar uses the base
        /// IsBusy flag instead.
        /// </summary>
        [ObservableProperty]
        public bool isBusyInicial;

        /// <summary>
        /// Value points at an item taken from AreaFuncionalCollection, and IsValid is set only by
        /// Validar.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedArea = new ValidatableObject<ClaseGenerica>();

        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedSector = new ValidatableObject<ClaseGenerica>();

        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedPuesto = new ValidatableObject<ClaseGenerica>();

        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedNivelExperiencia = new ValidatableObject<ClaseGenerica>();

        /// <summary>
        /// Each load assigns a new collection returned by the service rather than filling this one,
        /// so the generated setter raises the change notification.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> areaFuncionalCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> sectorCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> puestoCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> nivelExperienciaCollection = new ObservableCollection<ClaseGenerica>();

        #endregion

        public ActClasificacionViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                _dataMisDatos = dataMisDatos;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Runs five service calls in a fixed order: the record, then areas, sectors, puestos and
        /// levels. The first one that reports KO shows an alert and ends the load, so later lists
        /// keep their earlier contents.
        /// </summary>
        public async Task CargaDatos()
        {
            // A second call made while the first is still awaiting returns at once and does
            // nothing.
            if (IsBusyInicial) return;

            try
            {
                IsBusyInicial = true;
                // Selections are cleared first, so a load that stops early leaves nothing from the
                // previous load selected.
                SelectedArea.Value = null;
                SelectedSector.Value = null;
                SelectedPuesto.Value = null;
                SelectedNivelExperiencia.Value = null;
                Clasificacion = await _dataMisDatos.GetClasificacion(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.CodigoCandidato);
                // The error text shown is the part after the first hyphen. For example, a Mensaje
                // of "KO-Sin conexión" shows "Sin conexión".
                if (Clasificacion.Mensaje!=null && Clasificacion.Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los datos de la clasificación: " + Clasificacion.Mensaje.Split('-')[1], "Ok");
                    });
                    return;
                }
                AreaFuncionalCollection = await _dataMisDatos.GetAreasFuncionales(App.miMainPage.SettingsService.BBDD.ToString());
                // A list-level error comes back as a single element whose Mensaje contains KO. A
                // real one-item list with a null Mensaje passes this check.
                if (AreaFuncionalCollection.Count == 1 && AreaFuncionalCollection[0].Mensaje!=null && AreaFuncionalCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar las áreas funcionales: " + AreaFuncionalCollection[0].Mensaje.Split('-')[1], "Ok");
                    });
                    return;
                }
                if (AreaFuncionalCollection.Count > 0)
                {
                    if (String.IsNullOrEmpty(Clasificacion.AreaFun))
                    {
                        SelectedArea.Value = null;
                    }
                    else
                    {
                        // Matching is by Valor against the stored code. If no item matches,
                        // FirstOrDefault yields null, so the field stays empty and Validar will
                        // flag it.
                        SelectedArea.Value = AreaFuncionalCollection.FirstOrDefault(nf => nf.Valor == Clasificacion.AreaFun);
                    }
                }
                // Sectors, puestos and levels follow the same fetch, check and preselect steps as
                // areas. An empty list leaves its selection null.
                SectorCollection = await _dataMisDatos.GetSectores(App.miMainPage.SettingsService.BBDD.ToString());
                if (SectorCollection.Count == 1 && SectorCollection[0].Mensaje != null && SectorCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los sectores: " + SectorCollection[0].Mensaje.Split('-')[1], "Ok");
                    });
                    return;
                }
                if (SectorCollection.Count > 0)
                {
                    if (String.IsNullOrEmpty(Clasificacion.Sector))
                    {
                        SelectedSector.Value = null;
                    }
                    else
                    {
                        SelectedSector.Value = SectorCollection.FirstOrDefault(nf => nf.Valor == Clasificacion.Sector);
                    }
                }
                PuestoCollection = await _dataMisDatos.GetPuestos(App.miMainPage.SettingsService.BBDD.ToString());
                if (PuestoCollection.Count == 1 && PuestoCollection[0].Mensaje != null && PuestoCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los puestos: " + PuestoCollection[0].Mensaje.Split('-')[1], "Ok");
                    });
                    return;
                }
                if (PuestoCollection.Count > 0)
                {
                    if (String.IsNullOrEmpty(Clasificacion.Puesto))
                    {
                        SelectedPuesto.Value = null;
                    }
                    else
                    {
                        SelectedPuesto.Value = PuestoCollection.FirstOrDefault(nf => nf.Valor == Clasificacion.Puesto);
                    }
                }
                NivelExperienciaCollection = await _dataMisDatos.GetNivelesExperiencia(App.miMainPage.SettingsService.BBDD.ToString());
                if (NivelExperienciaCollection.Count == 1 && NivelExperienciaCollection[0].Mensaje != null && NivelExperienciaCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los niveles de experiencia: " + NivelExperienciaCollection[0].Mensaje.Split('-')[1], "Ok");
                    });
                    return;
                }
                if (NivelExperienciaCollection.Count > 0)
                {
                    if (String.IsNullOrEmpty(Clasificacion.NivelExpe))
                    {
                        SelectedNivelExperiencia.Value = null;
                    }
                    else
                    {
                        SelectedNivelExperiencia.Value = NivelExperienciaCollection.FirstOrDefault(nf => nf.Valor == Clasificacion.NivelExpe);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on the early KO returns and on exceptions as well, so a later CargaDatos is
                // not blocked.
                IsBusyInicial = false;
            }
        }
        /// <summary>
        /// Marks all four fields valid, then flags each null Value. All four are checked without
        /// short-circuiting, so every empty field shows as invalid at the same time. The result is
        /// computed synchronously and wrapped in a completed Task.
        /// </summary>
        public Task<bool> Validar()
        {
            try
            {
                SelectedArea.IsValid = true;
                SelectedSector.IsValid = true;
                SelectedPuesto.IsValid = true;
                SelectedNivelExperiencia.IsValid = true;

                if (SelectedArea.Value == null)
                {
                    SelectedArea.IsValid = false;
                }

                if (SelectedSector.Value == null)
                {
                    SelectedSector.IsValid = false;
                }

                if (SelectedPuesto.Value == null)
                {
                    SelectedPuesto.IsValid = false;
                }

                if (SelectedNivelExperiencia.Value == null)
                {
                    SelectedNivelExperiencia.IsValid = false;
                }
            }
            catch (Exception)
            {
                return Task.FromResult(false);
            }

            // Example: area and sector chosen but puesto and level null gives false, and two
            // fields are marked invalid.
            return Task.FromResult(SelectedArea.IsValid && SelectedSector.IsValid && SelectedPuesto.IsValid && SelectedNivelExperiencia.IsValid);
        }
        /// <summary>
        /// The RelayCommand attribute generates a GuardarCommand property that the view can bind to
        /// this method.
        /// </summary>
        [RelayCommand]
        private async Task Guardar()
        {
            string sResult;
            try
            {
                IsBusy = true;
                // Nothing is sent unless all four selections pass Validar.
                if (!await Validar())
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Debes proporcionar, todos los campos de la clasificación!", "Ok");
                    return;
                }
                // Validar has just confirmed that all four Values are non-null, and these Valor
                // reads depend on that check.
                Clasificacion.AreaFun = SelectedArea.Value.Valor;
                Clasificacion.Sector = SelectedSector.Value.Valor;
                Clasificacion.Puesto = SelectedPuesto.Value.Valor;
                Clasificacion.NivelExpe = SelectedNivelExperiencia.Value.Valor;
                // The returned string decides the outcome: exactly "OK" means success, and
                // anything else carries a message after a hyphen.
                sResult= await _dataMisDatos.UpdateClasificacion(App.miMainPage.SettingsService.BBDD.ToString(), Clasificacion);
                if (sResult=="OK")
                {
                    SolicitudEnviada = true;
                }
                else
                {
                    // Shows the text after the first hyphen. A result starting with "KO" leaves
                    // SolicitudEnviada false so the user can try again, while any other non-OK
                    // result is still treated as sent after the alert.
                    await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split('-')[1], "Ok");
                    if (!sResult.StartsWith("KO"))
                    {
                        SolicitudEnviada = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception thrown during validation, the update or the result handling ends
                // with this one generic alert.
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar la clasificación.", "Ok");
            }
            finally
            {
                // Clears the busy flag after every path, including the early return when
                // validation fails.
                IsBusy = false;
            }
        }
    }
}
