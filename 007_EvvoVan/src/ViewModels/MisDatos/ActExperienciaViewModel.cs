/*
 * Drives the screen for adding, editing or deleting one work-experience record.
 * ApplyQueryAttributes receives the record from navigation, or creates a new one, and sets
 * EsInsercion. CargaDatos must run after that because it reads Experiencia: it copies the record
 * into the editable ValidatableObject wrappers and loads four lookup lists from IDataMisDatos,
 * each with an empty-valued placeholder at index 0. Guardar runs every validator through Validar,
 * writes the wrappers back into the same Experiencia instance and calls add or update. Eliminar
 * confirms and deletes, and SolicitudEnviada and MensajeAccion carry the outcome back to the view.
 */
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.MisDatos;

public partial class ActExperienciaViewModel : ViewModelBase, IQueryAttributable
{
    /// <summary>
    /// Service for every remote read and write here; each call is given the BBDD setting converted
    /// to a string.
    /// </summary>
    private IDataMisDatos _dataMisDatos;

    /// <summary>
    /// Record being edited; Guardar writes the form values back into this same instance before
    /// sending it.
    /// </summary>
    [ObservableProperty]
    Experiencia experiencia;
    /// <summary>
    /// True when navigation passed no record; it selects AddExperiencia or UpdateExperiencia in
    /// Guardar and makes Eliminar just close the page.
    /// </summary>
    [ObservableProperty]
    bool esInsercion;
    /// <summary>
    /// Set to true only around the Validar call in Guardar and cleared again there and in its
    /// finally block.
    /// </summary>
    private bool bNoValides = false;
    /// <summary>
    /// While true, the four required-field validators and the company-name validator clear the
    /// error without checking the value; the date check ignores it. Guardar resets it to false so a
    /// save always checks everything.
    /// </summary>
    public bool bAccedeAInsertarNoValidarAlEntrar;
    /// <summary>
    /// Guards CargaDatos against running twice at once; the finally block clears it on every exit
    /// path.
    /// </summary>
    [ObservableProperty]
    bool isBusyInicial = false;
    /// <summary>
    /// Set when the server accepts the change, or when the reply is not "OK" but also does not
    /// start with "KO".
    /// </summary>
    [ObservableProperty]
    bool solicitudEnviada = false;

    //campos editables
    [ObservableProperty]
    ValidatableObject<DateTime> selectedFechaDesde = new ValidatableObject<DateTime>();
    /// <summary>
    /// Nullable: null means no end date, and Guardar then saves FechaFin as null.
    /// </summary>
    [ObservableProperty]
    ValidatableObject<DateTime?> selectedFechaHasta = new ValidatableObject<DateTime?>();
    [ObservableProperty]
    ValidatableObject<string> selectedNombreEmpresa = new ValidatableObject<string>();
    /// <summary>
    /// The ETT is optional: no validator checks it, so its "Sin especificar" placeholder can be
    /// saved as an empty code.
    /// </summary>
    [ObservableProperty]
    ValidatableObject<ClaseGenerica> selectedETT = new ValidatableObject<ClaseGenerica>();
    [ObservableProperty]
    ValidatableObject<ClaseGenerica> selectedSector = new ValidatableObject<ClaseGenerica>();
    [ObservableProperty]
    ValidatableObject<ClaseGenerica> selectedAreaFuncional = new ValidatableObject<ClaseGenerica>();
    [ObservableProperty]
    ValidatableObject<ClaseGenerica> selectedPuesto = new ValidatableObject<ClaseGenerica>();
    [ObservableProperty]
    ValidatableObject<string> selectedFunciones = new ValidatableObject<string>();

    /// <summary>
    /// Each lookup list is replaced wholesale by the service result, then gets a placeholder
    /// inserted at index 0.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<ClaseGenerica> eTTsCollection = new ObservableCollection<ClaseGenerica>();
    [ObservableProperty]
    ObservableCollection<ClaseGenerica> sectoresCollection = new ObservableCollection<ClaseGenerica>();
    [ObservableProperty]
    ObservableCollection<ClaseGenerica> areasFuncionalesCollection = new ObservableCollection<ClaseGenerica>();
    [ObservableProperty]
    ObservableCollection<ClaseGenerica> puestosCollection = new ObservableCollection<ClaseGenerica>();
    /// <summary>
    /// Shown after success; ApplyQueryAttributes resets it to the save text and Eliminar replaces
    /// it on deletion.
    /// </summary>
    [ObservableProperty]
    string mensajeAccion = "¡Datos guardados correctamente!";

    /// <summary>
    /// Starts the start date at today with the time stripped; exceptions here are swallowed.
    /// </summary>
    public ActExperienciaViewModel(IDataMisDatos dataMisDatos)
    {
        try
        {
            _dataMisDatos = dataMisDatos;

            SelectedFechaDesde.Value = DateTime.Now.Date;
        }
        catch (Exception ex)
        {
            return;
        }
    }

    /// <summary>
    /// For an edit, copies the record into the wrappers, then loads ETTs, sectors, functional areas
    /// and positions in that order. Each selection is matched by code against its list.
    /// </summary>
    public async Task CargaDatos()
    {
        if (IsBusyInicial)
            return;
        try
        {
            IsBusyInicial = true;

            if (!EsInsercion)
            {
                SelectedFechaDesde.Value = Experiencia.FechaIni;
                // FechaFin is stored as text, so it is parsed with the current culture's rules; a
                // null or empty string gives no end date.
                SelectedFechaHasta.Value = !string.IsNullOrEmpty(Experiencia.FechaFin) ? DateTime.Parse(Experiencia.FechaFin) : null;
                SelectedNombreEmpresa.Value = Experiencia.NombreEmpresa;
                SelectedFunciones.Value = Experiencia.Funciones;
            }

            //ETTs
            ETTsCollection = await _dataMisDatos.GetETTs(App.miMainPage.SettingsService.BBDD.ToString());
            // Failure convention: a single item whose Mensaje contains "KO". The alert shows the
            // text after the first '-', so "KO-timeout" shows "timeout".
            if (ETTsCollection.Count == 1 && ETTsCollection[0].Mensaje != null && ETTsCollection[0].Mensaje.Contains("KO"))
            {
                // The alert is queued on the main thread without being awaited, and the return
                // skips every later list, which stays unloaded.
                MainThread.InvokeOnMainThreadAsync(async () => { await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar las ETTs: " + ETTsCollection[0].Mensaje.Split('-')[1], "Ok"); });
                return;
            }

            if (ETTsCollection.Count > 0)
            {
                // Placeholder with an empty Valor, so index 0 always means "no ETT".
                ETTsCollection.Insert(0, new ClaseGenerica() { Valor = "", Descripcion = "Sin especificar" });

                // A new record always starts on the placeholder; an edit looks up the stored code,
                // and FirstOrDefault gives null if it is absent, which the fallback below handles.
                if (string.IsNullOrEmpty(Experiencia.ETT) || EsInsercion)
                    SelectedETT.Value = ETTsCollection[0];
                else
                    SelectedETT.Value = ETTsCollection.FirstOrDefault(ti => ti.Valor == Experiencia.ETT);
            }

            //sectores
            SectoresCollection = await _dataMisDatos.GetSectores(App.miMainPage.SettingsService.BBDD.ToString());
            if (SectoresCollection.Count == 1 && SectoresCollection[0].Mensaje != null && SectoresCollection[0].Mensaje.Contains("KO"))
            {
                MainThread.InvokeOnMainThreadAsync(async () => { await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los sectores: " + SectoresCollection[0].Mensaje.Split('-')[1], "Ok"); });
                return;
            }

            if (SectoresCollection.Count > 0)
            {
                // The "Selecciona" placeholder has an empty Valor, so ValidateSector rejects it
                // until a real sector is chosen.
                SectoresCollection.Insert(0, new ClaseGenerica() { Valor = "", Descripcion = "Selecciona" });

                // No EsInsercion check here, so a new record lands on the placeholder only when
                // its Sector is empty.
                if (string.IsNullOrEmpty(Experiencia.Sector))
                    SelectedSector.Value = SectoresCollection[0];
                else
                    SelectedSector.Value = SectoresCollection.FirstOrDefault(ti => ti.Valor == Experiencia.Sector);
            }

            //areas funcionales
            AreasFuncionalesCollection = await _dataMisDatos.GetAreasFuncionales(App.miMainPage.SettingsService.BBDD.ToString());
            if (AreasFuncionalesCollection.Count == 1 && AreasFuncionalesCollection[0].Mensaje != null && AreasFuncionalesCollection[0].Mensaje.Contains("KO"))
            {
                MainThread.InvokeOnMainThreadAsync(async () => { await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar las áreas funcionales: " + AreasFuncionalesCollection[0].Mensaje.Split('-')[1], "Ok"); });
                return;
            }

            if (AreasFuncionalesCollection.Count > 0)
            {
                AreasFuncionalesCollection.Insert(0, new ClaseGenerica() { Valor = "", Descripcion = "Selecciona" });

                if (string.IsNullOrEmpty(Experiencia.AreaFun))
                    SelectedAreaFuncional.Value = AreasFuncionalesCollection[0];
                else
                    SelectedAreaFuncional.Value = AreasFuncionalesCollection.FirstOrDefault(ti => ti.Valor == Experiencia.AreaFun);
            }

            //puestos
            PuestosCollection = await _dataMisDatos.GetPuestos(App.miMainPage.SettingsService.BBDD.ToString());
            if (PuestosCollection.Count == 1 && PuestosCollection[0].Mensaje != null && PuestosCollection[0].Mensaje.Contains("KO"))
            {
                MainThread.InvokeOnMainThreadAsync(async () => { await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los puestos: " + PuestosCollection[0].Mensaje.Split('-')[1], "Ok"); });
                return;
            }

            if (PuestosCollection.Count > 0)
            {
                PuestosCollection.Insert(0, new ClaseGenerica() { Valor = "", Descripcion = "Selecciona" });

                if (string.IsNullOrEmpty(Experiencia.Puesto))
                    SelectedPuesto.Value = PuestosCollection[0];
                else
                    SelectedPuesto.Value = PuestosCollection.FirstOrDefault(ti => ti.Valor == Experiencia.Puesto);
            }

            // Fallback for stored codes missing from a list. Count > 1 means the placeholder plus
            // at least one real entry. For example, a stored sector absent from the list leaves
            // null, which resets to "Selecciona" and then fails validation.
            if (SelectedETT.Value == null && ETTsCollection.Count > 1)
                SelectedETT.Value = ETTsCollection[0];
            if (SelectedSector.Value == null && SectoresCollection.Count > 1)
                SelectedSector.Value = SectoresCollection[0];
            if (SelectedAreaFuncional.Value == null && AreasFuncionalesCollection.Count > 1)
                SelectedAreaFuncional.Value = AreasFuncionalesCollection[0];
            if (SelectedPuesto.Value == null && PuestosCollection.Count > 1)
                SelectedPuesto.Value = PuestosCollection[0];
        }
        catch (Exception ex)
        {
            return;
        }
        finally { IsBusyInicial = false; }
    }

    /// <summary>
    /// Clears both date errors, then flags only the end date. Equal dates pass because only Compare
    /// &gt; 0 fails: start 10/05 and end 09/05 gives 1, so the end date is marked invalid.
    /// </summary>
    [RelayCommand]
    void ValidateFechas()
    {
        try
        { 
            SelectedFechaDesde.IsValid = true;
            SelectedFechaDesde.Error = "";
            SelectedFechaDesde.HelpText = "";

            SelectedFechaHasta.IsValid = true;
            SelectedFechaHasta.Error = "";
            SelectedFechaHasta.HelpText = "";

            DateTime fDesde = SelectedFechaDesde.Value;
            if (SelectedFechaHasta.Value != null)
            {
                if (DateTime.Compare(SelectedFechaDesde.Value, SelectedFechaHasta.Value.Value) > 0)
                {
                    SelectedFechaHasta.IsValid = false;
                    SelectedFechaHasta.Error = "La fecha hasta debe ser posterior a la fecha desde";
                    SelectedFechaHasta.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    /// <summary>
    /// Every validator first resets the field to valid so a stale error disappears once the input
    /// is fixed, then applies its rule.
    /// </summary>
    [RelayCommand]
    void ValidateNombreEmpresa()
    {
        try
        {
            SelectedNombreEmpresa.IsValid = true;
            SelectedNombreEmpresa.Error = "";
            SelectedNombreEmpresa.HelpText = "";

            if (!bAccedeAInsertarNoValidarAlEntrar)
            {
                // IsNullOrEmpty accepts a name made only of spaces, unlike the whitespace checks
                // used for the other text and list fields.
                if (string.IsNullOrEmpty(SelectedNombreEmpresa.Value))
                {
                    SelectedNombreEmpresa.IsValid = false;
                    SelectedNombreEmpresa.Error = "El nombre de la empresa es obligatorio";
                    SelectedNombreEmpresa.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    [RelayCommand]
    void ValidateSector()
    {
        try
        {
            SelectedSector.IsValid = true;
            SelectedSector.Error = "";
            SelectedSector.HelpText = "";

            if (!bAccedeAInsertarNoValidarAlEntrar)
            {
                // Both the placeholder's empty Valor and a whitespace-only Valor count as missing.
                if (string.IsNullOrWhiteSpace(SelectedSector.Value.Valor))
                {
                    SelectedSector.IsValid = false;
                    SelectedSector.Error = "El sector es obligatorio.";
                    SelectedSector.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    [RelayCommand]
    void ValidateAreaFuncional()
    {
        try
        {
            SelectedAreaFuncional.IsValid = true;
            SelectedAreaFuncional.Error = "";
            SelectedAreaFuncional.HelpText = "";

            if (!bAccedeAInsertarNoValidarAlEntrar)
            {
                // Same rule as the sector: the placeholder's empty code is rejected.
                if (string.IsNullOrWhiteSpace(SelectedAreaFuncional.Value.Valor))
                {
                    SelectedAreaFuncional.IsValid = false;
                    SelectedAreaFuncional.Error = "El área funcional es obligatoria.";
                    SelectedAreaFuncional.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    [RelayCommand]
    void ValidatePuesto()
    {
        try
        {
            SelectedPuesto.IsValid = true;
            SelectedPuesto.Error = "";
            SelectedPuesto.HelpText = "";

            if (!bAccedeAInsertarNoValidarAlEntrar)
            {
                // Same rule as the sector: the placeholder's empty code is rejected.
                if (string.IsNullOrWhiteSpace(SelectedPuesto.Value.Valor))
                {
                    SelectedPuesto.IsValid = false;
                    SelectedPuesto.Error = "El puesto es obligatorio.";
                    SelectedPuesto.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }
    /// <summary>
    /// The job description is required; whitespace-only text is rejected.
    /// </summary>
    [RelayCommand]
    void ValidateFunciones()
    {
        try
        {
            SelectedFunciones.IsValid = true;
            SelectedFunciones.Error = "";
            SelectedFunciones.HelpText = "";

            if (!bAccedeAInsertarNoValidarAlEntrar)
            {
                if (string.IsNullOrWhiteSpace(SelectedFunciones.Value))
                {
                    SelectedFunciones.IsValid = false;
                    SelectedFunciones.Error = "Las funciones son obligatorias.";
                    SelectedFunciones.HelpText = "Pulsa el icono para ver más detalles";
                }
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    /// <summary>
    /// Runs all six validators before combining the flags, so every invalid field shows its error
    /// at once instead of stopping at the first. The ETT is not part of the result.
    /// </summary>
    public async Task<bool> Validar()
    {
        try
        {
            ValidateFechas();
            ValidateNombreEmpresa();
            ValidateSector();
            ValidateAreaFuncional();
            ValidatePuesto();
            ValidateFunciones();

            return
                SelectedFechaDesde.IsValid &&
                SelectedFechaHasta.IsValid &&
                SelectedNombreEmpresa.IsValid &&
                SelectedSector.IsValid &&
                SelectedAreaFuncional.IsValid &&
                SelectedPuesto.IsValid &&
                SelectedFunciones.IsValid;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// IsBusy, from the base class, blocks a second save while one is running.
    /// </summary>
    [RelayCommand]
    async Task Guardar()
    {
        if (IsBusy)
            return;

        string sResult = "";
        try
        {
            IsBusy = true;

            // Clears the skip flag so every required field is checked on save.
            bAccedeAInsertarNoValidarAlEntrar = false;
            bNoValides = true;
            bool AllValidations = await Validar();
            bNoValides = false;

            // Nothing is written to Experiencia unless all fields pass, so a failed save leaves
            // the record untouched.
            if (!AllValidations)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                return;
            }

            //Continua
            Experiencia.Empresa = App.miMainPage.SettingsService.Empresa;
            // Company and candidate codes come from the app settings, not from the form.
            Experiencia.Codigo = App.miMainPage.SettingsService.CodigoCandidato;
            Experiencia.FechaIni = SelectedFechaDesde.Value;
            // The end date is saved as dd/MM/yyyy text, so 3 March 2021 becomes "03/03/2021".
            if (SelectedFechaHasta.Value != null)
                Experiencia.FechaFin = SelectedFechaHasta.Value.Value.ToString("dd/MM/yyyy");
            else
                Experiencia.FechaFin = null;
            Experiencia.NombreEmpresa = SelectedNombreEmpresa.Value;
            Experiencia.Actividad = Experiencia.Actividad;
            // Null-checked because the ETT selection can stay null when its list failed or was
            // empty.
            Experiencia.ETT = SelectedETT.Value != null ? SelectedETT.Value.Valor : null;
            Experiencia.Sector = SelectedSector.Value.Valor;
            Experiencia.AreaFun = SelectedAreaFuncional.Value.Valor;
            Experiencia.Puesto = SelectedPuesto.Value.Valor;
            Experiencia.Funciones = SelectedFunciones.Value;
            Experiencia.SalarAnual = Experiencia.SalarAnual;
            Experiencia.CausaBaja = Experiencia.CausaBaja;

            // EsInsercion, fixed by ApplyQueryAttributes, picks the add or update call.
            if (EsInsercion)
            {
                sResult = await _dataMisDatos.AddExperiencia(App.miMainPage.SettingsService.BBDD.ToString(), Experiencia);
            }
            else
            {
                sResult = await _dataMisDatos.UpdateExperiencia(App.miMainPage.SettingsService.BBDD.ToString(), Experiencia);
            }

            // Exactly "OK" means success. Any other reply is shown from its text after the first
            // '-', and a reply that does not start with "KO" is still treated as sent.
            if (sResult == "OK")
                SolicitudEnviada = true;
            else
            {
                await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split('-')[1], "Ok");
                if (!sResult.StartsWith("KO"))
                    SolicitudEnviada = true;
            }
            return;
        }
        catch (Exception ex)
        {
            // Exceptions from the service or from the reply parsing surface to the user with their
            // message.
            await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar: " + ex.Message, "Ok");
            return;
        }
        finally
        {
            // Clears the flags again here, because an exception after Validar would otherwise
            // leave them set.
            bNoValides = false;
            IsBusy = false;
        }
    }

    /// <summary>
    /// For an existing record, asks for confirmation and deletes it by Id; for a new record, it
    /// only pops the page, since nothing was stored yet.
    /// </summary>
    [RelayCommand]
    async Task Eliminar()
    {
        string sResult = "";
        try
        {
            if (!EsInsercion)
            {
                bool resp = await App.miMainPage.DisplayAlert("¡Atención!", "Se eliminará la experiencia, ¿estás seguro?", "Sí", "No");
                if (resp)
                {
                    sResult = await _dataMisDatos.DeleteExperiencia(App.miMainPage.SettingsService.BBDD.ToString(), Experiencia.Id);
                    // Success here sets the deletion message, which the view shows instead of the
                    // save message.
                    if (sResult == "OK")
                    {
                        SolicitudEnviada = true;
                        MensajeAccion = "¡Experiencia eliminada correctamente!";                        
                    }
                    else
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido, eliminar la experiencia: " + sResult.Split('-')[1], "Ok");
                        // Same reply convention as Guardar: a non-"KO" reply counts as sent.
                        if (!sResult.StartsWith("KO"))
                            SolicitudEnviada = true;
                    }
                }
                else
                    return;
            }
            else
            {
                await App.miMainPage.NavigationService.PopAsync();
            }
        }
        catch (Exception ex)
        {
            return;
        }
    }

    /// <summary>
    /// An entry under "SELECCIONADO" means edit mode with that record; no entry means a new empty
    /// record in insert mode.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
           
            // Resets to the save message, since Eliminar may have replaced it.
            MensajeAccion = "¡Experiencia guardada correctamente!";

            if (query.GetValueOrDefault("SELECCIONADO") != null)
            {
                Experiencia = (Experiencia)query.GetValueOrDefault("SELECCIONADO");
                EsInsercion = false;
            }
            else
            {
                Experiencia = new Experiencia();
                EsInsercion = true;
            }

            // Empties the dictionary once read; a later call with this emptied dictionary would
            // take the insert branch.
            query.Clear();
        }
        catch (Exception ex)
        {
            // On failure, only the busy flag is reset.
            IsBusy = false;
        }
    }
}
