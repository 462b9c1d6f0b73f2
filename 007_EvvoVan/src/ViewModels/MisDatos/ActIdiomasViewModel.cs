/*
 * Backs a page that adds, edits or deletes one language entry of the candidate's profile, with
 * levels for speaking, writing, translating and reading. Navigation passes in an existing entry or
 * none, and that choice sets insert or edit mode. CargaDatos then loads the language list through
 * IDataMisDatos and preselects the picker values. Five validators check the pickers and Validar
 * runs them together. Guardar copies the picked values back into the entry before calling add or
 * update, and IsBusy keeps loading, saving and deleting from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;

namespace EvvoVan.ViewModels.MisDatos;

public partial class ActIdiomasViewModel : ViewModelBase, IQueryAttributable
{
    /// <summary>
    /// Data service for the language list and for the add, update and delete calls; it is set once
    /// in the constructor.
    /// </summary>
    private IDataMisDatos DataMisDatos;

    /// <summary>
    /// Entry being edited, or a fresh one in insert mode; Guardar writes the picked values and the
    /// settings' company and candidate code into it before sending it.
    /// </summary>
    [ObservableProperty]
    public Idioma idiomaSelected = new();

    #region Colecciones

    /// <summary>
    /// Set to true when a save or delete is accepted, and also after a non-OK reply that does not
    /// start with KO.
    /// </summary>
    [ObservableProperty]
    public bool solicitudEnviada;

    [ObservableProperty]
    public ObservableCollection<ClaseGenerica> idiomasCollection;

    [ObservableProperty]
    public ObservableCollection<ClaseGenerica> nivelIdiomaCollection;
    #endregion

    #region ValidatableObjects

    /// <summary>
    /// Each picker wrapper carries the chosen item plus IsValid, Error and HelpText, which the
    /// matching Validate command fills in.
    /// </summary>
    [ObservableProperty]
    public ValidatableObject<ClaseGenerica> selectedIdioma = new();

    [ObservableProperty]
    public ValidatableObject<ClaseGenerica> habla = new();

    [ObservableProperty]
    public ValidatableObject<ClaseGenerica> escribe = new();

    [ObservableProperty]
    public ValidatableObject<ClaseGenerica> traduce = new();

    [ObservableProperty]
    public ValidatableObject<ClaseGenerica> lee = new();


    #endregion

    [ObservableProperty]
    public string error = "";

    [ObservableProperty]
    public bool hayError;
    /// <summary>
    /// True when no entry arrived through navigation; it makes Guardar call AddIdioma instead of
    /// UpdateIdioma and makes Eliminar just go back.
    /// </summary>
    private bool EsInsercion;
    /// <summary>
    /// True only while CargaDatos runs, so the validators report no error for values that are set
    /// during loading.
    /// </summary>
    private bool bCargaDatos;

    /// <summary>
    /// Success text; ApplyQueryAttributes sets the save wording and Eliminar switches it to the
    /// delete wording.
    /// </summary>
    [ObservableProperty]
    public string mensajeAccion = "¡Datos guardados correctamente!";

    public ActIdiomasViewModel(IDataMisDatos dataMisDatos)
    {
        try
        {
            DataMisDatos = dataMisDatos;
            // Item 0, with code -1, is the placeholder; the validators treat code -1 or a missing
            // item as nothing picked, so only codes 0 to 4 pass.
            NivelIdiomaCollection = new ObservableCollection<ClaseGenerica>()
            {
                new ClaseGenerica() { Codigo = -1, Descripcion = "Selecciona" },
                new ClaseGenerica() { Codigo = 0, Descripcion = "Nada" },
                new ClaseGenerica() { Codigo = 1, Descripcion = "Bajo" },
                new ClaseGenerica() { Codigo = 2, Descripcion = "Medio" },
                new ClaseGenerica() { Codigo = 3, Descripcion = "Alto" },
                new ClaseGenerica() { Codigo = 4, Descripcion = "Muy alto" },
            };
        }
        catch (Exception)
        { }
    }

    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            MensajeAccion = "¡Idioma guardado correctamente!";
            // An entry under SELECCIONADO means edit mode; a missing or null value means a new
            // entry will be inserted.
            if (query.GetValueOrDefault("SELECCIONADO") != null)
            {
                IdiomaSelected = (Idioma)query.GetValueOrDefault("SELECCIONADO");
                EsInsercion = false;
            }
            else
            {
                IdiomaSelected = new Idioma();
                EsInsercion = true;
            }
            // Clearing the dictionary keeps these values from being applied to this view model a
            // second time.
            query.Clear();
        }
        catch (Exception)
        {
        }
        
    }

    /// <summary>
    /// Reads EsInsercion and IdiomaSelected to decide what to preselect, so it needs
    /// ApplyQueryAttributes to have run first.
    /// </summary>
    public async Task CargaDatos()
    {
        if (IsBusy)
        {
            return;
        }

        IsBusy = true;
        try
        {
            bCargaDatos = true;
            IdiomasCollection = await DataMisDatos.GetIdiomas(App.miMainPage.SettingsService.BBDD.ToString());

            // A single item whose Mensaje contains KO is an error reply rather than a list. The
            // text after the first dash is shown, so KO-Sin conexión shows Sin conexión, and
            // nothing is preselected.
            if (IdiomasCollection.Count == 1 && !string.IsNullOrWhiteSpace(IdiomasCollection[0].Mensaje) &&
               IdiomasCollection[0].Mensaje.Contains("KO"))
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los datos generales: " + IdiomasCollection[0].Mensaje.Split("-")[1], "Ok");
                return;
            }

            if (IdiomasCollection.Count > 0)
            {
                if (EsInsercion)
                {
                    // Insert mode starts on the first language and puts the placeholder level on
                    // all four skills.
                    SelectedIdioma.Value = IdiomasCollection[0];
                    Habla.Value = NivelIdiomaCollection[0];
                    Escribe.Value = NivelIdiomaCollection[0];
                    Traduce.Value = NivelIdiomaCollection[0];
                    Lee.Value = NivelIdiomaCollection[0];
                }
                else
                {
                    // Edit mode matches the stored values back to list items; when nothing
                    // matches, FirstOrDefault gives null, which the validators later treat as not
                    // picked.
                    SelectedIdioma.Value = IdiomasCollection.FirstOrDefault(i => i.Valor == IdiomaSelected.Idiom);

                    if (IdiomaSelected.Habla != null)
                    {
                        Habla.Value = NivelIdiomaCollection.FirstOrDefault(ni => ni.Codigo == IdiomaSelected.Habla);
                    }
                    else
                    {
                        Habla.Value = NivelIdiomaCollection[0];
                    }

                    if (IdiomaSelected.Escribe != null)
                    {
                        Escribe.Value = NivelIdiomaCollection.FirstOrDefault(ni => ni.Codigo == IdiomaSelected.Escribe);
                    }
                    else
                    {
                        Escribe.Value = NivelIdiomaCollection[0];
                    }

                    if (IdiomaSelected.Traduce != null)
                    {
                        // Unlike the other three levels, translation is matched by description
                        // against NivelTraduce rather than by code.
                        Traduce.Value = NivelIdiomaCollection.FirstOrDefault(ni => ni.Descripcion == IdiomaSelected.NivelTraduce);
                    }
                    else
                    {
                        Traduce.Value = NivelIdiomaCollection[0];
                    }

                    if (IdiomaSelected.Lee != null)
                    {
                        Lee.Value = NivelIdiomaCollection.FirstOrDefault(ni => ni.Codigo == IdiomaSelected.Lee);
                    }
                    else
                    {
                        Lee.Value = NivelIdiomaCollection[0];
                    }

                }
               
            }

        }
        catch (Exception ex)
        {
        }
        finally
        {
            IsBusy = false;
            // Cleared in finally, so validation reports errors again even when loading fails or
            // returns early.
            bCargaDatos = false;
        }
    }
    #region Validate

    [RelayCommand]
    void ValidateSelectedIdioma()
    {
        try
        {
            // Each validator first resets its state, so an earlier error disappears once the value
            // is fixed, and then flags the field again only outside loading.
            SelectedIdioma.IsValid = true;
            SelectedIdioma.Error = "";
            SelectedIdioma.HelpText = "";
            if (!bCargaDatos && string.IsNullOrWhiteSpace(SelectedIdioma.Value?.Valor))
            {
                SelectedIdioma.IsValid = false;
                SelectedIdioma.Error = "El idioma es obligatorio.";
                SelectedIdioma.HelpText = "Pulsa el icono para ver más detalles";
            }
        }
        catch (Exception)
        {
        }
        
    }

    [RelayCommand]
    void ValidateHabla()
    {
        try
        {
            Habla.IsValid = true;
            Habla.Error = "";
            Habla.HelpText = "";
            // A null item counts as -1, so an unmatched or missing level fails in the same way as
            // the placeholder.
            if (!bCargaDatos && (Habla.Value?.Codigo ?? -1) == -1)
            {
                Habla.IsValid = false;
                Habla.Error = "El nivel de habla es obligatorio.";
                Habla.HelpText = "Pulsa el icono para ver más detalles";
            }
        }
        catch (Exception)
        {
        }
        
    }

    [RelayCommand]
    void ValidateEscribe()
    {
        try
        {
            Escribe.IsValid = true;
            Escribe.Error = "";
            Escribe.HelpText = "";
            if (!bCargaDatos && (Escribe.Value?.Codigo ?? -1) == -1)
            {
                Escribe.IsValid = false;
                Escribe.Error = "El nivel de escritura es obligatorio.";
                Escribe.HelpText = "Pulsa el icono para ver más detalles";
            }
        }
        catch (Exception)
        {
        }
        
    }

    [RelayCommand]
    void ValidateTraduce()
    {
        try
        {
            Traduce.IsValid = true;
            Traduce.Error = "";
            Traduce.HelpText = "";
            if (!bCargaDatos && (Traduce.Value?.Codigo ?? -1) == -1)
            {
                Traduce.IsValid = false;
                Traduce.Error = "El nivel de traducción es obligatorio.";
                Traduce.HelpText = "Pulsa el icono para ver más detalles";
            }
        }
        catch (Exception)
        {
        }
        
    }

    [RelayCommand]
    void ValidateLee()
    {
        try
        {
            Lee.IsValid = true;
            Lee.Error = "";
            Lee.HelpText = "";
            if (!bCargaDatos && (Lee.Value?.Codigo ?? -1) == -1)
            {
                Lee.IsValid = false;
                Lee.Error = "El nivel de lectura es obligatorio.";
                Lee.HelpText = "Pulsa el icono para ver más detalles";
            }
        }
        catch (Exception)
        {
        }
    }

    public async Task<bool> Validar()
    {
        try
        {
            // All five validators run before the results are combined, so every invalid picker
            // shows its message at once rather than only the first one.
            ValidateSelectedIdioma();
            ValidateHabla();
            ValidateEscribe();
            ValidateTraduce();
            ValidateLee();
        }
        catch (Exception)
        {
            return false;
        }
        return SelectedIdioma.IsValid
            && Habla.IsValid
            && Escribe.IsValid
            && Traduce.IsValid
            && Lee.IsValid;
    }
    #endregion

    #region Commands
    [RelayCommand]
    async Task Guardar()
    {
        if (IsBusy)
        { return; }

        IsBusy = true;

        try
        {
            // When validation fails, nothing is written to IdiomaSelected and the service is not
            // called.
            if (!await Validar())
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                return;
            }

            IdiomaSelected.Empresa = App.miMainPage.SettingsService.Empresa;
            IdiomaSelected.Codigo = App.miMainPage.SettingsService.CodigoCandidato;

            // The Value items can be dereferenced here because Validar has just rejected a null
            // item for every picker.
            IdiomaSelected.Idiom = SelectedIdioma.Value.Valor;
            IdiomaSelected.Habla = Habla.Value.Codigo;
            IdiomaSelected.Escribe = Escribe.Value.Codigo;
            IdiomaSelected.Traduce = Traduce.Value.Codigo;
            IdiomaSelected.Lee = Lee.Value.Codigo;
            string sResult;

            if (EsInsercion)
            {
                sResult = await DataMisDatos.AddIdioma(App.miMainPage.SettingsService.BBDD.ToString(), IdiomaSelected);
            }
            else
            {
                sResult = await DataMisDatos.UpdateIdioma(App.miMainPage.SettingsService.BBDD.ToString(), IdiomaSelected);
            }

            // Only the exact string OK counts as success. Otherwise the text after the first dash
            // is shown: a reply that does not start with KO is still marked as sent, while a KO
            // reply leaves the page open for corrections.
            if (sResult == "OK")
            {
                SolicitudEnviada = true;
                return;
            }
            else
            {
                await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split("-")[1], "Ok");
                if (!sResult.StartsWith("KO"))
                {
                    SolicitudEnviada = true;
                }
            }

        }
        catch (Exception ex)
        {
            // Any exception thrown in the save path is shown with its message, and
            // SolicitudEnviada keeps its earlier value.
            await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    async Task Eliminar()
    {
        if (IsBusy)
        { return; }

        IsBusy = true;

        try
        {
            string sResult;
            // Only a stored entry can be deleted; in insert mode there is nothing to remove, so
            // the page is simply popped.
            if (!EsInsercion)
            {
                // The message is switched before the confirmation, so it keeps the delete wording
                // even if the user answers No.
                MensajeAccion = "¡Idioma eliminado correctamente!";

                if (await App.miMainPage.DisplayAlert("¡Atención!", "Se eliminará el idioma, ¿estás seguro?", "Sí", "No"))
                {
                    // Deletion uses the ID of the entry that was passed in through navigation.
                    sResult = await DataMisDatos.DeleteIdioma(App.miMainPage.SettingsService.BBDD.ToString(), IdiomaSelected.ID);
                    if (sResult == "OK")
                    {
                        SolicitudEnviada = true;
                        return;
                    }
                    else
                    {
                        // Same reply handling as Guardar: a KO reply keeps the page open, and any
                        // other non-OK reply counts as sent.
                        await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split("-")[1], "Ok");
                        if (!sResult.StartsWith("KO"))
                        {
                            SolicitudEnviada = true;
                            return;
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
        finally
        {
            IsBusy = false;
        }
    }
    #endregion

}
