/*
 * Backs a page that creates or edits one study record (`Estudio`) for the current candidate.
 * `ApplyQueryAttributes` decides the mode and supplies the record, and `CargaDatos` then fills the
 * level and title pick lists and copies the record's values into validatable wrappers. The
 * `Validate*` commands set `IsValid`, `Error` and `HelpText` on those wrappers, and `Validar` runs
 * all four of them. `Guardar` validates, writes the wrappers back into the record and calls add or
 * update, while `Eliminar` deletes after confirmation. Two private flags keep the validation
 * commands from reloading titles or reporting errors while values are being loaded or saved.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using System.Collections.ObjectModel;


namespace EvvoVan.ViewModels.MisDatos
{
    public partial class ActEstudiosViewModel : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Data service used for the pick lists and for add, update and delete; it is assigned only
        /// in the constructor.
        /// </summary>
        private IDataMisDatos _dataMisDatos;

        /// <summary>
        /// The record being edited, set by `ApplyQueryAttributes`; `CargaDatos` in edit mode reads
        /// it and `Guardar` writes into it, so the query must be applied before either runs.
        /// </summary>
        [ObservableProperty]
        public Estudio estudio;
        /// <summary>
        /// True when a new record is being created and false when an existing one came in through
        /// the query.
        /// </summary>
        [ObservableProperty]
        public bool esInsercion = false;
        /// <summary>
        /// Set while `CargaDatos` runs so that a second call made meanwhile returns at once.
        /// </summary>
        [ObservableProperty]
        public bool isBusyInicial = false;
        /// <summary>
        /// While true, `ValidateNivelEstudio` does not fetch titles or reset `SelectedTitulo`; it
        /// is raised during edit-mode loading and around validation in `Guardar`.
        /// </summary>
        private bool bNoValides = false;
        /// <summary>
        /// Set in the constructor; while true, level validation skips its required check and title
        /// loading, and title validation reports valid. It is cleared by edit-mode loading or by
        /// the first `ValidateTituloEstudio` call.
        /// </summary>
        private bool bAccedeAInsertarNoValidarAlEntrar = false;


        /// <summary>
        /// Each wrapper holds the chosen value together with the validity, error text and help text
        /// that the validation commands set.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedTipoEstudio = new ValidatableObject<ClaseGenerica>();
        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedNivelEstudio = new ValidatableObject<ClaseGenerica>();
        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedTitulo = new ValidatableObject<ClaseGenerica>();
        /// <summary>
        /// Initialised to today's date by the constructor; insertion mode keeps that default
        /// because `CargaDatos` returns before copying dates.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<DateTime> selectedFechaInicio = new ValidatableObject<DateTime>();
        /// <summary>
        /// Nullable; null means the study has no end date, and `ValidateFechas` then skips the
        /// order check.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<DateTime?> selectedFechaFin = new ValidatableObject<DateTime?>();
        /// <summary>
        /// Hours kept as text; `ValidateHoras` checks it only for courses and `Guardar` parses it
        /// with `int.Parse`.
        /// </summary>
        [ObservableProperty]
        public ValidatableObject<string> selectedHoras = new ValidatableObject<string>();

        /// <summary>
        /// Fixed two entries added in the constructor: "0" for regular education and "1" for a
        /// course, the value `ValidateHoras` tests.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> tipoEstudiosCollection = new ObservableCollection<ClaseGenerica>();
        /// <summary>
        /// Replaced by the service result in `CargaDatos`, with a "Selecciona" placeholder with
        /// empty `Valor` inserted at index 0.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> nivelEstudiosCollection = new ObservableCollection<ClaseGenerica>();
        /// <summary>
        /// Reloaded whenever the level changes; index 0 is the empty-valued placeholder that the
        /// required check rejects.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> titulosCollection = new ObservableCollection<ClaseGenerica>();

        /// <summary>
        /// Set after a successful save or delete, and also when the service returns an error text
        /// that does not start with "KO".
        /// </summary>
        [ObservableProperty]
        public bool solicitudEnviada = false;

        /// <summary>
        /// Reset in `ApplyQueryAttributes` and changed by `Eliminar` to the deletion message.
        /// </summary>
        [ObservableProperty]
        public string mensajeAccion = "¡Datos guardados correctamente!";

        #region Constructores
        /// <summary>
        /// Any exception while preparing defaults is swallowed, leaving the instance partly
        /// initialised.
        /// </summary>
        public ActEstudiosViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                _dataMisDatos = dataMisDatos;
                SelectedFechaInicio.Value = DateTime.Now.Date;
                bAccedeAInsertarNoValidarAlEntrar = true;
                TipoEstudiosCollection.Add(new ClaseGenerica { Valor = "0", Descripcion = "E. Reglada" });
                TipoEstudiosCollection.Add(new ClaseGenerica { Valor = "1", Descripcion = "Curso" });
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Inicializar

        /// <summary>
        /// Loads the pick lists and selects the current values. In insertion mode only placeholders
        /// are selected; in edit mode each list is matched by `Valor` against the stored record.
        /// </summary>
        public async Task CargaDatos()
        {
            // Re-entrance guard; `IsBusyInicial` is cleared in `finally`, including on early
            // returns.
            if (IsBusyInicial)
                return;
            try
            {
                IsBusyInicial = true;

                if (EsInsercion)
                {
                    // New records default to the first type, "E. Reglada".
                    SelectedTipoEstudio.Value = TipoEstudiosCollection[0];
                }
                else
                {
                    // Yields null if the stored `Tipo` matches neither "0" nor "1".
                    SelectedTipoEstudio.Value = TipoEstudiosCollection.FirstOrDefault(ti => ti.Valor == Estudio.Tipo);
                    bAccedeAInsertarNoValidarAlEntrar = false;
                }

                // The database setting is passed as a string to every service call in this class.
                NivelEstudiosCollection = await _dataMisDatos.GetNivelesEstudio(App.miMainPage.SettingsService.BBDD.ToString());
                // The service signals failure as a single item whose `Mensaje` contains "KO"; the
                // alert shows the text after the first hyphen. The alert is not awaited, and the
                // method returns with no selections made.
                if (NivelEstudiosCollection.Count == 1 && NivelEstudiosCollection[0].Mensaje != null && NivelEstudiosCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los niveles de estudio: " + NivelEstudiosCollection[0].Mensaje.Split('-')[1], "Ok");
                    });
                    return;
                }
                // With an empty list nothing else is assigned, not even dates or hours.
                if (NivelEstudiosCollection.Count > 0)
                {
                    // busco nivel estudio por el valor
                    NivelEstudiosCollection.Insert(0, new ClaseGenerica { Valor = "", Descripcion = "Selecciona" });
                    // The placeholder at index 0 has an empty `Valor`, which
                    // `ValidateNivelEstudio` treats as missing.
                    if (EsInsercion)
                    {
                        SelectedNivelEstudio.Value = NivelEstudiosCollection[0];
                    }
                    else
                    {
                        // Keeps the level assignment below from triggering a title fetch through
                        // `ValidateNivelEstudio` while titles are loaded here explicitly.
                        bNoValides = true;
                        if (string.IsNullOrEmpty(Estudio.NivelEstudios))
                        {
                            SelectedNivelEstudio.Value = NivelEstudiosCollection[0];
                        }
                        else
                        {
                            // Null when the stored level code is not in the list, and then no
                            // titles are loaded.
                            SelectedNivelEstudio.Value = NivelEstudiosCollection.FirstOrDefault(ti => ti.Valor == Estudio.NivelEstudios);
                        }
                    }
                    // busco titulo por el valor
                    if (EsInsercion)
                    {
                        // New records get only the placeholder; the return skips the date and
                        // hours assignments, so the defaults stay.
                        TitulosCollection.Insert(0, new ClaseGenerica { Valor = "", Descripcion = "Selecciona" });
                        SelectedTitulo.Value = TitulosCollection[0];
                        return;
                    }
                    else
                    {
                        if (SelectedNivelEstudio.Value != null)
                        {
                            if (!string.IsNullOrEmpty(SelectedNivelEstudio.Value.Valor))
                            {
                                // Titles depend on the level, so they are fetched with the
                                // selected level's code.
                                TitulosCollection = await _dataMisDatos.GetTitulaciones(App.miMainPage.SettingsService.BBDD.ToString(), SelectedNivelEstudio.Value.Valor);
                                if (TitulosCollection.Count == 1 && TitulosCollection[0].Mensaje != null && TitulosCollection[0].Mensaje.Contains("KO"))
                                {
                                    MainThread.InvokeOnMainThreadAsync(async () =>
                                    {
                                        await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los titulos: " + TitulosCollection[0].Mensaje.Split('-')[1], "Ok");
                                    });
                                    return;
                                }

                                if (TitulosCollection.Count > 0)
                                {
                                    TitulosCollection.Insert(0, new ClaseGenerica { Valor = "", Descripcion = "Selecciona" });
                                    // An empty stored title selects the placeholder, so validation
                                    // will flag it as missing.
                                    if (string.IsNullOrEmpty(Estudio.Titulo))
                                    {
                                        SelectedTitulo.Value = TitulosCollection[0];
                                    }
                                    else
                                    {
                                        SelectedTitulo.Value = TitulosCollection.FirstOrDefault(ti => ti.Valor == Estudio.Titulo);
                                    }
                                }
                            }
                        }
                    }
                    //fecha inicio
                    SelectedFechaInicio.Value = Estudio.FechaIni;
                    // fecha fin
                    if (Estudio.FechaFin != null && Estudio.FechaFin.Value.Date.ToString("dd/MM/yyyy") != "01/01/0001")
                    {
                        // An end date equal to `DateTime.MinValue` (formatted "01/01/0001") is
                        // treated like null, meaning no end date.
                        SelectedFechaFin.Value = Estudio.FechaFin;
                    }
                    else
                    {
                        SelectedFechaFin.Value = null;
                    }

                    // horas y tipo estudio
                    SelectedHoras.Value = Estudio.Horas == null ? "0" : Estudio.Horas.ToString();
                    // Re-enables title reloading on level changes once all values are in place.
                    bNoValides = false;
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusyInicial = false;
            }
        }
        #endregion

        #region Validar campos
        /// <summary>
        /// VALIDACIONES
        /// 1-NIVEL ESTUDIOS
        /// </summary>
        [RelayCommand]
        private async void ValidateNivelEstudio() //IP02
        {
            try
            {
                // Each call starts from a valid state so that a previous error does not persist
                // after the user corrects the value.
                SelectedNivelEstudio.IsValid = true;
                SelectedNivelEstudio.Error = "";
                SelectedNivelEstudio.HelpText = "";
                // An empty `Valor`, as on the placeholder, fails the check; titles are cleared
                // because they belong to a level.
                if (bAccedeAInsertarNoValidarAlEntrar == false && string.IsNullOrWhiteSpace(SelectedNivelEstudio.Value.Valor))
                {
                    SelectedNivelEstudio.IsValid = false;
                    SelectedNivelEstudio.Error = "El nivel de estudio es obligatorio.";
                    SelectedNivelEstudio.HelpText = "Pulsa el icono para ver más detalles";
                    TitulosCollection.Clear();
                    return;
                }
                // On first entry the method returns before loading titles.
                if (bAccedeAInsertarNoValidarAlEntrar)
                {
                    return;
                }
                // Only a genuine level change reloads titles and resets the title to the
                // placeholder. While `bNoValides` is set, as in `Guardar`, the user's title choice
                // survives.
                if (!bNoValides)
                {
                    TitulosCollection.Clear();
                    TitulosCollection = await _dataMisDatos.GetTitulaciones(App.miMainPage.SettingsService.BBDD.ToString(), SelectedNivelEstudio.Value.Valor);
                    if (TitulosCollection.Count == 1 && TitulosCollection[0].Mensaje != null && TitulosCollection[0].Mensaje.Contains("KO"))
                    {
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los titulos: " + TitulosCollection[0].Mensaje.Split('-')[1], "Ok");
                        });
                        return;
                    }
                    TitulosCollection.Insert(0, new ClaseGenerica { Valor = "", Descripcion = "Selecciona" });
                    // The previous title may not exist for the new level, so selection restarts at
                    // the placeholder.
                    SelectedTitulo.Value = TitulosCollection[0];
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// VALIDACIONES
        /// 2-TITULO ESTUDIOS
        /// </summary>
        [RelayCommand]
        private void ValidateTituloEstudio() //IP02
        {
            try
            {
                SelectedTitulo.IsValid = true;
                SelectedTitulo.Error = "";
                SelectedTitulo.HelpText = "";
                // The first call after entry only clears the flag and reports valid; later calls
                // apply the required check.
                if (bAccedeAInsertarNoValidarAlEntrar)
                {
                    bAccedeAInsertarNoValidarAlEntrar = false;
                    return;
                }
                // The placeholder's empty `Valor` counts as no title selected.
                if (string.IsNullOrWhiteSpace(SelectedTitulo.Value.Valor))
                {
                    SelectedTitulo.IsValid = false;
                    SelectedTitulo.Error = "El título es obligatorio.";
                    SelectedTitulo.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// VALIDACIONES
        /// 3-FECHAS
        /// </summary>
        [RelayCommand]
        private void ValidateFechas() //IP02
        {
            try
            {
                SelectedFechaInicio.IsValid = true;
                SelectedFechaInicio.Error = "";
                SelectedFechaInicio.HelpText = "";

                SelectedFechaFin.IsValid = true;
                SelectedFechaFin.Error = "";
                SelectedFechaFin.HelpText = "";
                var fechaIni = SelectedFechaInicio.Value;
                if (SelectedFechaFin.Value != null)
                {
                    // Invalid only when the start is strictly after the end. For example, start 10
                    // May and end 1 May gives Compare > 0 and an error; equal dates pass.
                    if (DateTime.Compare(SelectedFechaInicio.Value, SelectedFechaFin.Value.Value) > 0)
                    {
                        SelectedFechaFin.IsValid = false;
                        SelectedFechaFin.Error = "La fecha fin debe ser posterior a la fecha de inicio";
                        SelectedFechaFin.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// VALIDACIONES
        /// 4-HORAS
        /// </summary>
        [RelayCommand]
        private void ValidateHoras() //IP02
        {
            try
            {
                SelectedHoras.IsValid = true;
                SelectedHoras.Error = "";
                SelectedHoras.HelpText = "";
                if (SelectedTipoEstudio.Value != null)
                {
                    // Hours are required only for type "1", a course; regular education skips this
                    // check.
                    if (SelectedTipoEstudio.Value.Valor == "1") //tipo curso
                    {
                        int iHoras;
                        // A null value, "0", or text that is not an integer such as "abc" makes
                        // the field invalid.
                        if (SelectedHoras.Value == null || SelectedHoras.Value == "0" || !int.TryParse(SelectedHoras.Value.ToString(), out iHoras))
                        {
                            SelectedHoras.IsValid = false;
                            SelectedHoras.Error = "Las horas son obligatorias";
                            SelectedHoras.HelpText = "Pulsa el icono para ver más detalles";
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// VALIDACIONES
        /// </summary>
        public async Task<bool> Validar() //IP02
        {
            try
            {
                // All four run without short-circuit so every field shows its own error at once.
                ValidateNivelEstudio();
                ValidateTituloEstudio();
                ValidateFechas();
                ValidateHoras();

                // True only if every wrapper passed, including both date wrappers set by
                // `ValidateFechas`.
                return SelectedNivelEstudio.IsValid &&
                        SelectedTitulo.IsValid &&
                        SelectedFechaInicio.IsValid &&
                        SelectedFechaFin.IsValid &&
                        SelectedHoras.IsValid;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion

        #region Servidor
        [RelayCommand]
        private async Task Guardar()
        {
            // Ignores repeated taps while a save is in progress.
            if (IsBusy)
                return;
            string sResult;
            try
            {
                IsBusy = true;
                // Prevents `ValidateNivelEstudio` from refetching titles and resetting
                // `SelectedTitulo` to the placeholder before the selection is copied below.
                bNoValides = true;
                var valido = await Validar();
                bNoValides = false;
                if (valido == false)
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                    return;
                }
                // Company and candidate code come from settings, and the rest comes from the
                // wrappers.
                Estudio.Empresa = App.miMainPage.SettingsService.Empresa;
                Estudio.Codigo = App.miMainPage.SettingsService.CodigoCandidato;
                Estudio.Tipo = SelectedTipoEstudio.Value.Valor;
                Estudio.NivelEstudios = SelectedNivelEstudio.Value.Valor;
                Estudio.Especialidad = Estudio.Especialidad;
                Estudio.Centro = Estudio.Centro;
                Estudio.Titulo = SelectedTitulo.Value.Valor;
                Estudio.FechaIni = SelectedFechaInicio.Value;
                Estudio.FechaFin = SelectedFechaFin.Value;
                // Hours are written only when text is present; non-numeric text makes `int.Parse`
                // throw, which the catch reports in an alert.
                if (!string.IsNullOrEmpty(SelectedHoras.Value))
                {
                    Estudio.Horas = int.Parse(SelectedHoras.Value);
                }

                // The mode chosen in `ApplyQueryAttributes` picks add or update.
                if (EsInsercion)
                {
                    sResult = await _dataMisDatos.AddEstudio(App.miMainPage.SettingsService.BBDD.ToString(), Estudio);
                }
                else
                {
                    sResult = await _dataMisDatos.UpdateEstudio(App.miMainPage.SettingsService.BBDD.ToString(), Estudio);
                }
                // "OK" means success. Otherwise the text after the first hyphen is shown, and a
                // result not starting with "KO" still counts as sent.
                if (sResult == "OK")
                {
                    SolicitudEnviada = true;
                }
                else
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split('-')[1], "Ok");
                    if (!sResult.StartsWith("KO"))
                    {
                        SolicitudEnviada = true;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error or a service exception, is shown with the
                // exception message.
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar: " + ex.Message, "Ok");
            }
            finally
            {
                // Both flags are reset on every exit path so that later level changes reload
                // titles again.
                bNoValides = false;
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task Eliminar()
        {
            string sResult;
            try
            {
                // Only an existing record can be deleted; in insertion mode the button just leaves
                // the page.
                if (!EsInsercion)
                {
                    var resultadoAlert = await App.miMainPage.DisplayAlert("¡Atención!", "Se eliminará el estudio, ¿estás seguro?", "Sí", "No");
                    if (resultadoAlert == true)
                    {
                        // Deletes by the record's `ID` after the user confirms with "Sí".
                        sResult = await _dataMisDatos.DeleteEstudio(App.miMainPage.SettingsService.BBDD.ToString(), Estudio.ID);
                        if (sResult == "OK")
                        {
                            SolicitudEnviada = true;
                            // Replaces the save message so the confirmation matches the action
                            // taken.
                            MensajeAccion = "¡Estudio eliminado correctamente!";
                        }
                        else
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido, eliminar el estudio: " + sResult.Split('-')[1], "Ok");
                            if (!sResult.StartsWith("KO"))
                            {
                                SolicitudEnviada = true;
                            }
                        }
                    }
                    else
                    {
                        return;
                    }

                }
                else
                {
                    await App.miMainPage.NavigationService.PopAsync();
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        /// <summary>
        /// The "SELECCIONADO" key carries the record to edit; without it a blank record is created
        /// and insertion mode is set. The message is reset here because `Eliminar` may have changed
        /// it.
        /// </summary>
        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                MensajeAccion = "¡Estudio guardado correctamente!";
                if (query.GetValueOrDefault("SELECCIONADO") != null)
                {
                    Estudio = (Estudio)query.GetValueOrDefault("SELECCIONADO");
                    EsInsercion = false;
                }
                else
                {
                    Estudio = new Estudio();
                    EsInsercion = true;
                }
                // Clearing the query keeps the same parameters from being applied again.
                query.Clear();
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }
        }

    }
}
