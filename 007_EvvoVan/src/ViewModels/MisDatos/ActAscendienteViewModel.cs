/*
 * Edits one ascendant inside the shared list. The caller sets lstAscendiente, index and
 * AscendienteSelected before the page is used. Guardar checks the birth year, then either appends
 * the record or replaces it at index, writes a copy of the list to the settings and closes the
 * page. Eliminar removes the entry at index once the user confirms, writes the list back the same
 * way and closes the page.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.Base;
using EvvoVan.Validations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using System.Collections.ObjectModel;

namespace EvvoVan.ViewModels.MisDatos
{
    /// <summary>
    /// Edits one ascendant of the IRPF data. The list comes from and goes back to
    /// SettingsService.Ascendientes; the IRPF page rebuilds its own list from there on return.
    /// </summary>
    public partial class ActAscendienteViewModel : ViewModelBase
    {
        [ObservableProperty]
        public bool movilidadHabilitado;
        [ObservableProperty]
        public bool solicitudEnviada;
        [ObservableProperty]
        public Ascendiente ascendienteSelected;

        public ObservableCollection<Ascendiente> lstAscendiente;
        /// <summary>
        /// While true, ValidateFechaNacimiento leaves the field as it is, so setting up a blank
        /// record shows no error.
        /// </summary>
        public bool bAccedeAInsertarNoValidarAlEntrar;
        [ObservableProperty]
        public ValidatableObject<string> fechaNacimiento = new ValidatableObject<string>();
        /// <summary>
        /// -1 adds a new ascendant; zero or above is the position in lstAscendiente being edited.
        /// </summary>
        public int index = -1;

        public ActAscendienteViewModel()
        {
        }

        [RelayCommand]
        private async Task Guardar()
        {
            try
            {
                if (await Validar())
                {
                    // A value that passed validation is between 1754 and the current year, so it
                    // fits in Int16.
                    AscendienteSelected.FechaNacimiento = Int16.Parse(FechaNacimiento.Value);

                    // A negative index means the record is new.
                    if (index < 0)
                    {
                        // Numero -1 marks an entry added here, as for descendants.
                        AscendienteSelected.Numero = -1;
                        this.lstAscendiente.Add(AscendienteSelected);
                    }
                    else
                    {
                        this.lstAscendiente[index] = AscendienteSelected;
                    }
                    // ToList stores a new list, so later changes to lstAscendiente reach the
                    // settings only through another write like this one.
                    App.miMainPage.SettingsService.Ascendientes = this.lstAscendiente.ToList();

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
                // With index -1 there is nothing stored to remove. The unchanged list is still
                // written back and the page closes, which drops the record that was never saved.
                if (this.index >= 0)
                {
                    bool response = await App.miMainPage.DisplayAlert("¡Atención!", "¿Se eliminará el ascendiente, estás seguro?", "Sí", "No");
                    if (response)
                    {
                        this.lstAscendiente.RemoveAt(this.index);
                    }
                    else
                    {
                        // Answering "No" keeps the page open and leaves the settings as they were.
                        return;
                    }
                }
                App.miMainPage.SettingsService.Ascendientes = this.lstAscendiente.ToList();
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception ex)
            {
                // A failure still closes the page. The settings then keep whatever list was
                // written last.
                await App.miMainPage.NavigationService.PopAsync();
            }
        }

        public async Task<bool> Validar()
        {
            try
            {
                // ValidateFechaNacimiento catches its own exceptions, so the result depends only
                // on the IsValid it leaves behind.
                this.ValidateFechaNacimiento();
            }
            catch (Exception e)
            {
                return false;
            }
            return this.FechaNacimiento.IsValid;
        }

        [RelayCommand]
        public void ValidateFechaNacimiento()
        {
            try
            {
                // While the flag is set, IsValid, Error and HelpText keep their earlier values.
                if (!this.bAccedeAInsertarNoValidarAlEntrar)
                {
                    FechaNacimiento.IsValid = true;
                    FechaNacimiento.Error = "";
                    FechaNacimiento.HelpText = "";

                    Int32 iTrue;
                    // The first branch covers an empty, non-numeric or future year, for example
                    // "abc". The second rejects anything up to 1753: "1753" fails and "1754"
                    // passes.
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
    }
}
