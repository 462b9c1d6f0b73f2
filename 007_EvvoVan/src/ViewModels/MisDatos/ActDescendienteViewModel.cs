/*
 * View model for the page that adds or edits one descendant's birth and adoption years in a shared
 * list. Two text fields hold the years; the two validators check them and set their error and help
 * text. Saving parses the years into the selected record, adds it when `index` is negative or
 * replaces the entry at `index`, then stores a copy of the list in the settings service and closes
 * the page. Deleting asks for confirmation first, then stores the list and closes the page the
 * same way.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.MisDatos
{
    public partial class ActDescendienteViewModel : ViewModelBase
    {
        [ObservableProperty]
        public bool movilidadHabilitado;
        [ObservableProperty]
        public bool solicitudEnviada;
        /// <summary>
        /// Record being edited; the year fields below are only copied into it on a successful save.
        /// </summary>
        [ObservableProperty]
        public Descendiente descendienteSelected;

        /// <summary>
        /// List the record is added to or replaced in; every save or delete writes a copy of it to
        /// the settings service.
        /// </summary>
        public ObservableCollection<Descendiente> lstDescendiente;
        /// <summary>
        /// While true, both validators return without touching the fields, so IsValid keeps
        /// whatever value it already had.
        /// </summary>
        public bool bAccedeAInsertarNoValidarAlEntrar;
        [ObservableProperty]
        public ValidatableObject<string> fechaNacimiento = new ValidatableObject<string>();
        [ObservableProperty]
        public ValidatableObject<string> fechaAdopcion = new ValidatableObject<string>();
        /// <summary>
        /// Position of the record in `lstDescendiente`; -1 means a new record, which saving appends
        /// instead of replacing.
        /// </summary>
        public int index = -1;


        public ActDescendienteViewModel()
        {

        }

        [RelayCommand]
        private async Task Guardar()
        {
            try
            {
                // Validar already checks that the birth year is present and numeric, and that a
                // non-empty adoption year is numeric.
                if (await Validar())
                {
                    DescendienteSelected.FechaNacimiento = Int16.Parse(FechaNacimiento.Value);
                    // Adoption year is optional; when empty, FechaAcogida keeps its previous
                    // value.
                    if (FechaAdopcion.Value != null && FechaAdopcion.Value != "")
                    {
                        DescendienteSelected.FechaAcogida = Int16.Parse(FechaAdopcion.Value);
                    }

                    if (index < 0)
                    {
                        // New records are given -1 as Numero.
                        DescendienteSelected.Numero = -1;
                        this.lstDescendiente.Add(DescendienteSelected);
                    }
                    else
                    {
                        this.lstDescendiente[index] = DescendienteSelected;
                    }
                    // ToList stores a separate list, so later edits to lstDescendiente do not
                    // change the stored one.
                    App.miMainPage.SettingsService.Descendientes = this.lstDescendiente.ToList();

                    await App.miMainPage.NavigationService.PopAsync();
                }
                else
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos!", "Ok");
                }
            }
            catch (Exception ex)
            {
                await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar: " + ex.Message, "Ok");
            }
        }

        [RelayCommand]
        private async Task Eliminar()
        {
            try
            {
                // With a negative index there is nothing to remove, so the list is stored
                // unchanged and the page closes.
                if (this.index >= 0)
                {
                    bool response = await App.miMainPage.DisplayAlert("¡Atención!", "¿Se eliminará el descendiente, estás seguro?", "Sí", "No");
                    if (response)
                    {
                        this.lstDescendiente.RemoveAt(this.index);
                    }
                    else
                    {
                        // Declining leaves the page open with nothing stored.
                        return;
                    }
                }
                App.miMainPage.SettingsService.Descendientes = this.lstDescendiente.ToList();
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception ex)
            {
                // Any error during delete closes the page without an alert.
                await App.miMainPage.NavigationService.PopAsync();
            }
        }

        public async Task<bool> Validar()
        {
            try
            {
                // Birth year is validated first because the adoption check compares against its
                // value.
                this.ValidateFechaNacimiento();
                this.ValidateFechaAdopcion();
            }
            catch (Exception e)
            {
                return false;
            }
            // Both results are combined, so one invalid field is enough to block the save.
            return this.FechaNacimiento.IsValid && this.FechaAdopcion.IsValid;
        }

        [RelayCommand]
        public void ValidateFechaNacimiento()
        {
            try
            {
                if (!this.bAccedeAInsertarNoValidarAlEntrar)
                {

                    // Resets the state first so an earlier error clears once the value is
                    // corrected.
                    FechaNacimiento.IsValid = true;
                    FechaNacimiento.Error = "";
                    FechaNacimiento.HelpText = "";

                    Int32 iTrue;
                    // Example: in a year earlier than 2099, "2099" fails here, as do "", null and
                    // "abc".
                    if (FechaNacimiento.Value == null || FechaNacimiento.Value == "" || !Int32.TryParse(FechaNacimiento.Value.ToString(), out iTrue)
                        || Int16.Parse(FechaNacimiento.Value) > DateTime.Now.Date.Year)
                    {
                        FechaNacimiento.IsValid = false;
                        FechaNacimiento.Error = "Año de nacimiento obligatorio (no puede ser superior al año actual)";
                        FechaNacimiento.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (Int16.Parse(FechaNacimiento.Value) <= 1753)
                    {
                        FechaNacimiento.IsValid = false;
                        FechaNacimiento.Error = "Año de nacimiento debe ser superior a 1753";
                        FechaNacimiento.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        [RelayCommand]
        public void ValidateFechaAdopcion()
        {
            try
            {
                if (!this.bAccedeAInsertarNoValidarAlEntrar)
                {

                    FechaAdopcion.IsValid = true;
                    FechaAdopcion.Error = "";
                    FechaAdopcion.HelpText = "";
                    Int32 iTrue;
                    // Empty or whitespace input counts as valid, because the adoption year is
                    // optional.
                    if (!String.IsNullOrWhiteSpace(FechaAdopcion.Value))
                    {
                        if (!Int32.TryParse(FechaAdopcion.Value.ToString(), out iTrue)
                        || Int16.Parse(FechaAdopcion.Value) > DateTime.Now.Date.Year)
                        {
                            FechaAdopcion.IsValid = false;
                            FechaAdopcion.Error = "Año de adopción/acogida obligatorio (no puede ser superior al año actual)";
                            FechaAdopcion.HelpText = "Pulsa el icono para ver más detalles";
                        }
                        else if (!String.IsNullOrEmpty(this.FechaNacimiento.Value) && (Int16.Parse(FechaAdopcion.Value) < Int16.Parse(this.FechaNacimiento.Value)))
                        {
                            FechaAdopcion.IsValid = false;
                            FechaAdopcion.Error = "Año de adopción/acogida no puede ser inferior al año de nacimiento";
                            FechaAdopcion.HelpText = "Pulsa el icono para ver más detalles";
                        }
                    }
                    
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
