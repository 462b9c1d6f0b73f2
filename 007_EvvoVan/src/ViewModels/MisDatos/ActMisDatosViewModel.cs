/*
 * Backs an editable personal-data form: each field is a ValidatableObject whose IsValid, Error and
 * HelpText a matching Validate method rewrites, and each drop-down pairs a catalog collection with
 * its selection. CargaDatos must run first; it fetches the Candidato record, fills and validates
 * the fields, then loads each catalog and picks the stored item, stopping at the first catalog
 * that fails. Settings read in the constructor decide which rules apply. Guardar reruns every
 * check through Validar, copies the form back into the same Candidato and sends it. antNumSS,
 * bPropagarNumSSHAYS and _bRecargaDesdeDisenho carry state between these steps.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;
using EvvoVan.Views.Datos;
using System.Net.NetworkInformation;

namespace EvvoVan.ViewModels.MisDatos
{
    public partial class ActMisDatosViewModel : ViewModelBase
    {
        /// <summary>
        /// Data service injected through the constructor; every load, lookup, duplicate check and
        /// save in this class goes through it, always passing SettingsService.BBDD converted to
        /// text.
        /// </summary>
        private IDataMisDatos DataMisDatos;

        /// <summary>
        /// Becomes true after Guardar gets OK or a reply starting with KOK; nothing in this class
        /// sets it back to false.
        /// </summary>
        [ObservableProperty] public bool solicitudEnviada;
        /// <summary>
        /// True while CargaDatos runs; CargarMunicipios checks it and does nothing meanwhile, so
        /// during the initial load municipalities come only from CargaDatos.
        /// </summary>
        [ObservableProperty] public bool isBusyInicial;
        /// <summary>
        /// Record read by CargaDatos. Validators read its flags (AceptaFD, TieneContratosActivos,
        /// TieneNominasCalculadas), and Guardar writes the form back into this same instance, so it
        /// must be loaded before either runs.
        /// </summary>
        [ObservableProperty] public Candidato candidato;

        /// <summary>
        /// Each load replaces the catalog collection rather than filling it, so bindings see a new
        /// instance. A reply of exactly one item whose Mensaje contains KO is an error, not data.
        /// </summary>
        [ObservableProperty] public ObservableCollection<ClaseGenerica> tipoIdentificadorCollection = new();
        /// <summary>
        /// Selections are wrapped in ValidatableObject so the matching Validate method can flag
        /// them. Selection by a stored code uses FirstOrDefault, which leaves Value null when the
        /// code is absent from the catalog.
        /// </summary>
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedTipoIdentificador = new ();
        [ObservableProperty] public ObservableCollection<ClaseGenerica> nacionalidadCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedNacionalidad = new();
        /// <summary>
        /// Plain strings: CargaDatos chooses the visible text from a one-letter code, and Guardar
        /// saves its first character back.
        /// </summary>
        [ObservableProperty] public ObservableCollection<string> sexoCollection = new();
        [ObservableProperty] public string selectedSexo;
        [ObservableProperty] public ObservableCollection<ClaseGenerica> nivelFormativoCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedNivelFormativo = new();
        [ObservableProperty] public ObservableCollection<ClaseGenerica> municipioCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedMunicipio = new();
        [ObservableProperty] public ObservableCollection<ClaseGenerica> provinciaCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedProvincia = new();
        [ObservableProperty] public ObservableCollection<ClaseGenerica> paisCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedPais = new();
        [ObservableProperty] public ObservableCollection<ClaseGenerica> siglasCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedSigla = new();
        /// <summary>
        /// Holds Sí or No; Guardar saves the first letter, S or N, and saves N when nothing was
        /// chosen.
        /// </summary>
        [ObservableProperty] public string selectedVehiculoPropio;
        /// <summary>
        /// Holds Casado, Soltero, Viudo, Divorciado or Seleccione. The first four start with the
        /// letters C, S, V and D that CargaDatos maps from, so the stored code round-trips.
        /// </summary>
        [ObservableProperty] public string selectedEstadoCivil;
        [ObservableProperty] public ObservableCollection<ClaseGenerica> sucursalProximaCollection = new();
        [ObservableProperty] public ValidatableObject<ClaseGenerica> selectedSucursalProxima = new();

        /// <summary>
        /// CargaDatos fills these from Candidato and validates each one at once, so errors show
        /// before the user edits anything.
        /// </summary>
        [ObservableProperty] public ValidatableObject<string> nombre = new();
        [ObservableProperty] public ValidatableObject<string> apellido1 = new();
        [ObservableProperty] public ValidatableObject<string> nif = new();
        [ObservableProperty] public ValidatableObject<DateTime?> fechaNac = new();
        [ObservableProperty] public ValidatableObject<string> numSS = new();
        [ObservableProperty] public ValidatableObject<string> calle = new();
        [ObservableProperty] public ValidatableObject<string> numero = new();
        [ObservableProperty] public ValidatableObject<string> poblacion = new();
        [ObservableProperty] public ValidatableObject<string> codPostal = new();
        [ObservableProperty] public ValidatableObject<string> telefMovil = new();
        [ObservableProperty] public ValidatableObject<string> email = new();

        /// <summary>
        /// Set once in the constructor from SettingsService. EsTrabajador gates the identity
        /// checks, while NoPermiteModificar gates the address and contact checks.
        /// </summary>
        [ObservableProperty] public bool esTrabajador;
        [ObservableProperty] public bool noPermiteModificar;
        /// <summary>
        /// Variant flags compared against the upper-cased Particularidades setting. EsIxrelin
        /// limits which fields Guardar writes, and EsZenvito enables the siglas catalog.
        /// </summary>
        [ObservableProperty] public bool esVeltaren;
        [ObservableProperty] public bool esIxrelin;
        [ObservableProperty] public bool esZenvito;

        /// <summary>
        /// Number recorded when CargaDatos ran. NumSS validation compares against it to detect a
        /// user change and restores it on a duplicate. Guardar empties it in its finally block, so
        /// a later check treats any number as changed.
        /// </summary>
        private string antNumSS;
        private bool _bRecargaDesdeDisenho = true; // Para indicar si la llamada a la carga de municipios es por el diseño o por la carga de datos de la View
        /// <summary>
        /// The user's answer to the propagation prompt, which only workers see after changing the
        /// number. Guardar sends it with the update and then resets it to false.
        /// </summary>
        private bool bPropagarNumSSHAYS;

        public Action CargaCarnetsAction; // Action para cargar carnets desde la ViewModel pero desde la View
        /// <summary>
        /// Reads settings only; no data is loaded here, and the whole body is wrapped so a settings
        /// failure does not escape the constructor.
        /// </summary>
        public ActMisDatosViewModel(IDataMisDatos dataMisDatos)
        {
            try
            {
                DataMisDatos = dataMisDatos;

                EsTrabajador = App.miMainPage.SettingsService.EsTrabajador;
                // Editing is blocked only for a worker whose settings lack
                // PermiteModificarTrabajador; non-workers can always edit.
                NoPermiteModificar = App.miMainPage.SettingsService.EsTrabajador && !App.miMainPage.SettingsService.PermiteModificarTrabajador;
                // Either Particularidades value turns on EsVeltaren; the text is upper-cased
                // first, so case does not matter.
                if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "VELTAREN" || App.miMainPage.SettingsService.Particularidades.ToUpper() == "VELTARENINTERNOS")
                {
                    EsVeltaren = true;
                }
                else
                {
                    EsVeltaren = false;
                }
                EsIxrelin = App.miMainPage.SettingsService.Particularidades.ToUpper() == "IXRELIN";
                EsZenvito = App.miMainPage.SettingsService.Particularidades.ToUpper() == "ZENVITO";
                // Poner Sexo
                if (App.miMainPage.SettingsService.EsTrabajador)
                {
                    // Workers get three options. The fourth, No informar, exists only for
                    // non-workers, which is why CargaDatos shows a stored N only to them.
                    this.SexoCollection = new ObservableCollection<string>
                    {
                        "Seleccione",
                        "Femenino",
                        "Masculino"
                    };
                }
                else
                {
                    this.SexoCollection = new ObservableCollection<string>
                    {
                        "Seleccione",
                        "Femenino",
                        "Masculino",
                        "No informar"
                    };

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Loads the form in a fixed order: the candidate record, the text fields with their
        /// validation, then each catalog followed by its selection. A KO reply posts an alert to
        /// the main thread without waiting for it and returns, leaving later catalogs unloaded. An
        /// exception also ends the load, and finally always clears IsBusyInicial.
        /// </summary>
        public async Task CargaDatos()
        {
            // Raised first so CargarMunicipios, reached through field validation during the load,
            // stays idle.
            IsBusyInicial = true;
            ObservableCollection<ClaseGenerica> dataCollection;

            try
            {
                Candidato candidato = await DataMisDatos.GetDatosGenerales(App.miMainPage.SettingsService.BBDD.ToString(),
                                                                           App.miMainPage.SettingsService.Empresa,
                                                                           App.miMainPage.SettingsService.CodigoCandidato);
                // Assigned before any check, so the validators and Guardar work on this instance
                // even if the load stops early.
                this.Candidato = candidato;
                // Error replies carry KO and then a text after the first dash; Split('-')[1] shows
                // only that part, so KO-text shows text.
                if (Candidato.Mensaje != null && Candidato.Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar los datos generales: {Candidato.Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                // Codigo 0 is treated as no record found, even when no KO message came back.
                if (Candidato.Codigo == 0)
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            "No se han podido recuperar los datos generales, inténtalo de nuevo más tarde ",
                            "Ok");
                    });
                    return;
                }
                antNumSS = Candidato.NumSS; // Guardo el Nº de la SS antiguo por si desde la pantalla lo modifican al validar
                // Para cargar carnets
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    // Runs on the main thread; the view must assign CargaCarnetsAction before
                    // calling CargaDatos.
                    CargaCarnetsAction.Invoke();
                });

                // Each value is assigned before its validator runs, because the validators read
                // Value.
                this.Nombre.Value = Candidato.Nombre;
                ValidateNombre();
                this.Apellido1.Value = Candidato.Apellido1;
                ValidateApellido1();
                // Only assigned here; ValidateNif2 checks it after the identifier type is
                // selected, because that check reads the type.
                this.Nif.Value = Candidato.Nif;
                this.FechaNac.Value = Candidato.FechaNac;
                ValidateFechaNac();
                this.NumSS.Value = Candidato.NumSS;
                // Compares against antNumSS, which was just set to the same number, so loading
                // normally raises no change prompts. Only when a 00 check digit is rewritten does
                // the value differ and the prompts appear.
                await ValidateNumSS2();
                this.Calle.Value = Candidato.Calle;
                ValidateCalle();
                this.Numero.Value = Candidato.Numero;
                ValidateNumero();
                this.Poblacion.Value = Candidato.Poblacion;
                ValidatePoblacion();
                // Cleared so ValidateCodPostal does not fire CargarMunicipiosCommand.
                // Municipalities are loaded further down from the stored code, which keeps the
                // stored selection instead of the first item.
                _bRecargaDesdeDisenho = false;
                // Left-pads to five characters so a shorter stored code passes the length check;
                // for example 8001 becomes 08001. Null becomes empty and fails as required.
                this.CodPostal.Value = Candidato.CodPostal != null ? Candidato.CodPostal.PadLeft(5, '0') : "";
                ValidateCodPostal();
                // Restored so that later edits from the view reload the municipalities.
                _bRecargaDesdeDisenho = true;
                this.TelefMovil.Value = Candidato.TelefMovil;
                ValidateTelefMovil();
                this.Email.Value = Candidato.Email;
                ValidateEmail();

                // Tipo de identificador
                dataCollection = await DataMisDatos.GetTipoIdenti(App.miMainPage.SettingsService.BBDD.ToString(), false);
                this.TipoIdentificadorCollection = dataCollection;
                // Same failure shape as every catalog: one entry whose Mensaje contains KO.
                if (this.TipoIdentificadorCollection.Count == 1 && this.TipoIdentificadorCollection[0].Mensaje != null && this.TipoIdentificadorCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar los tipos de identificador: {this.TipoIdentificadorCollection[0].Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                if (this.TipoIdentificadorCollection.Count > 0)
                {
                    // -1 means no stored type, so the first catalog entry is preselected.
                    // Otherwise the stored code is searched, and a code missing from the catalog
                    // leaves the selection null, which fails validation for non-workers.
                    if (Candidato.TipoIdent == -1)
                    {
                        this.SelectedTipoIdentificador.Value = this.TipoIdentificadorCollection[0];
                    }
                    else
                    {
                        this.SelectedTipoIdentificador.Value = this.TipoIdentificadorCollection.FirstOrDefault(ti => ti.Codigo == Candidato.TipoIdent);
                    }
                    ValidateTipoIdentificador();
                }
                // Runs after the type is validated because it needs
                // SelectedTipoIdentificador.IsValid and Value.Valor; it also calls the server
                // duplicate check.
                await ValidateNif2();

                // Cargar diccionario de nacionalidades
                dataCollection = await DataMisDatos.GetPaises(App.miMainPage.SettingsService.BBDD.ToString());
                // Nationalities reuse the country catalog. GetPaises is called again below for
                // PaisCollection, so the two lists are separate instances.
                this.NacionalidadCollection = dataCollection;
                if (this.NacionalidadCollection.Count == 1 && this.NacionalidadCollection[0].Mensaje != null && this.NacionalidadCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar los nacionalidades: {this.NacionalidadCollection[0].Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                if (this.NacionalidadCollection.Count > 0)
                {
                    // A blank stored nationality selects the first entry. Text catalogs like this
                    // one match on Valor, while the numeric ones match on Codigo.
                    if (string.IsNullOrWhiteSpace(Candidato.Nacionalidad))
                    {
                        this.SelectedNacionalidad.Value = this.NacionalidadCollection[0];
                    }
                    else
                    {
                        this.SelectedNacionalidad.Value = this.NacionalidadCollection.FirstOrDefault(p => p.Valor == Candidato.Nacionalidad);
                    }
                    // Validation runs only when the catalog has entries; an empty catalog leaves
                    // the selection and its error state as they were.
                    ValidateNacionalidad();
                }

                // Sexo
                if (!string.IsNullOrWhiteSpace(Candidato.Sexo))
                {
                    // Maps the stored code to an option: F shows Femenino and M shows Masculino. N
                    // shows No informar for non-workers only, and any other code, or N for a
                    // worker, shows Seleccione.
                    switch(Candidato.Sexo)
                    {
                        case "F":
                            this.SelectedSexo = "Femenino";
                            break;
                        case "M":
                            this.SelectedSexo = "Masculino";
                            break;
                        default:
                            if(!App.miMainPage.SettingsService.EsTrabajador)
                            {
                                if(Candidato.Sexo == "N")
                                {
                                    this.SelectedSexo = "No informar";
                                }
                                else
                                {
                                    this.SelectedSexo = "Seleccione";
                                }
                            }
                            else
                            {
                                this.SelectedSexo = "Seleccione";
                            }
                            break;
                    }
                }
                else
                {
                    this.SelectedSexo = "Seleccione";
                }

                // Cargar niveles formativos
                dataCollection = await DataMisDatos.GetNivelesFormativos(App.miMainPage.SettingsService.BBDD.ToString());
                this.NivelFormativoCollection = dataCollection;
                if (this.NivelFormativoCollection.Count == 1 && this.NivelFormativoCollection[0].Mensaje != null && this.NivelFormativoCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar los niveles formativos: {this.NivelFormativoCollection[0].Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                if (this.NivelFormativoCollection.Count > 0)
                {
                    // -1 means no stored level, so the first entry is preselected.
                    if (Candidato.NivFormativo == -1)
                    {
                        this.SelectedNivelFormativo.Value = this.NivelFormativoCollection[0];
                    }
                    else
                    {
                        this.SelectedNivelFormativo.Value = this.NivelFormativoCollection.FirstOrDefault(nf => nf.Codigo == Candidato.NivFormativo);
                    }
                    ValidateNivelFormativo();
                }

                // Cargar siglas
                if (EsZenvito)
                {
                    // Siglas are loaded only for the Zenvito variant and are never validated;
                    // Guardar writes them back only for that variant too.
                    dataCollection = await DataMisDatos.GetSiglas(App.miMainPage.SettingsService.BBDD.ToString());
                    this.SiglasCollection = dataCollection;
                    if (this.SiglasCollection.Count == 1 && this.SiglasCollection[0].Mensaje != null && this.SiglasCollection[0].Mensaje.Contains("KO"))
                    {
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!",
                                $"No se han podido recuperar las siglas: {this.SiglasCollection[0].Mensaje.Split('-')[1]}",
                                "Ok");
                        });
                        return;
                    }
                    // Selection mirrors the other text catalogs: a blank code selects the first
                    // entry, otherwise the entry with the same Valor.
                    if (this.SiglasCollection.Count > 0)
                    {
                        if (string.IsNullOrWhiteSpace(Candidato.Sigla))
                        {
                            this.SelectedSigla.Value = this.SiglasCollection[0];
                        }
                        else
                        {
                            this.SelectedSigla.Value = this.SiglasCollection.FirstOrDefault(p => p.Valor == Candidato.Sigla);
                        }
                    }
                }

                // Cargar municipio si Candidato.CodPostal está cubierto
                if (Candidato.CodPostal != null)
                {
                    // The stored postal code is padded the same way as the field above, so the
                    // lookup matches what the user sees.
                    dataCollection = await DataMisDatos.GetMunicipios(App.miMainPage.SettingsService.BBDD.ToString(), Candidato.CodPostal.PadLeft(5, '0'));
                    this.MunicipioCollection = dataCollection;
                    if (this.MunicipioCollection.Count == 1 && this.MunicipioCollection[0].Mensaje != null && this.MunicipioCollection[0].Mensaje.Contains("KO"))
                    {
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await App.miMainPage.DisplayAlert("¡Atención!",
                                $"No se han podido recuperar los municipios: {this.MunicipioCollection[0].Mensaje.Split('-')[1]}",
                                "Ok");
                        });
                        return;
                    }
                    if (this.MunicipioCollection.Count > 0)
                    {
                        // Selection follows the stored municipality code; -1 picks the first
                        // entry.
                        if (Candidato.Municipio == -1)
                        {
                            this.SelectedMunicipio.Value = this.MunicipioCollection[0];
                        }
                        else
                        {
                            this.SelectedMunicipio.Value = this.MunicipioCollection.FirstOrDefault(m => m.Codigo == Candidato.Municipio);
                        }
                        ValidateMunicipio();
                    }
                }
                else
                {
                    // With no stored postal code the list is emptied and validation runs. It
                    // reports the municipality as missing when editing is allowed and nothing is
                    // selected.
                    if (this.MunicipioCollection != null)
                    {
                        this.MunicipioCollection.Clear();
                    }
                    ValidateMunicipio();
                }

                // Cargar provincias
                dataCollection = await DataMisDatos.GetProvincias(App.miMainPage.SettingsService.BBDD.ToString());
                this.ProvinciaCollection = dataCollection;
                if (this.ProvinciaCollection.Count == 1 && this.ProvinciaCollection[0].Mensaje != null && this.ProvinciaCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar las provincias: {this.ProvinciaCollection[0].Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                if (this.ProvinciaCollection.Count > 0)
                {
                    // Provinces and countries match the stored text code on Valor; a blank code
                    // selects the first entry.
                    if (string.IsNullOrWhiteSpace(Candidato.Provincia))
                    {
                        this.SelectedProvincia.Value = this.ProvinciaCollection[0];
                    }
                    else
                    {
                        this.SelectedProvincia.Value = this.ProvinciaCollection.FirstOrDefault(p => p.Valor == Candidato.Provincia);
                    }
                    ValidateProvincia();
                }

                // Cargar países
                dataCollection = await DataMisDatos.GetPaises(App.miMainPage.SettingsService.BBDD.ToString());
                this.PaisCollection = dataCollection;
                if (this.PaisCollection.Count == 1 && this.PaisCollection[0].Mensaje != null && this.PaisCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar los países: {this.PaisCollection[0].Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                if (this.PaisCollection.Count > 0)
                {
                    if (string.IsNullOrWhiteSpace(Candidato.Pais))
                    {
                        this.SelectedPais.Value = this.PaisCollection[0];
                    }
                    else
                    {
                        this.SelectedPais.Value = this.PaisCollection.FirstOrDefault(p => p.Valor == Candidato.Pais);
                    }
                    ValidatePais();
                }

                // Vehículo propio
                if (!string.IsNullOrWhiteSpace(Candidato.VehiculoPropio))
                {
                    // S shows Sí and any other non-blank code shows No; a blank code leaves the
                    // selection untouched.
                    this.SelectedVehiculoPropio = Candidato.VehiculoPropio == "S" ? "Sí" : "No";
                }

                // Estado Civil
                if (!string.IsNullOrWhiteSpace(Candidato.Estado))
                {
                    // Maps C, S, V and D to the civil-status labels; any other code, or a blank
                    // one, shows Seleccione. Guardar reverses this by taking the first letter.
                    switch ( Candidato.Estado )
                    {
                        case "C":
                            this.SelectedEstadoCivil = "Casado";
                            break;
                        case "S":
                            this.SelectedEstadoCivil = "Soltero";
                            break;
                        case "V":
                            this.SelectedEstadoCivil = "Viudo";
                            break;
                        case "D":
                            this.SelectedEstadoCivil = "Divorciado";
                            break;
                        default:
                            this.SelectedEstadoCivil = "Seleccione";
                            break;
                    }
                }
                else
                {
                    this.SelectedEstadoCivil = "Seleccione";
                }

                // Cargar Sucursal más próxima
                dataCollection = await DataMisDatos.GetCentros(App.miMainPage.SettingsService.BBDD.ToString(), Convert.ToInt16(App.miMainPage.SettingsService.Empresa));
                // The company setting goes through Convert.ToInt16, so a value outside the 16-bit
                // range throws and ends the load through the catch.
                this.SucursalProximaCollection = dataCollection;
                if (this.SucursalProximaCollection.Count == 1 && this.SucursalProximaCollection[0].Mensaje != null && this.SucursalProximaCollection[0].Mensaje.Contains("KO"))
                {
                    MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!",
                            $"No se han podido recuperar las sucursales: {this.SucursalProximaCollection[0].Mensaje.Split('-')[1]}",
                            "Ok");
                    });
                    return;
                }
                if (this.SucursalProximaCollection.Count > 0)
                {
                    if (Candidato.Centro == -1)
                    {
                        this.SelectedSucursalProxima.Value = this.SucursalProximaCollection[0];
                    }
                    else
                    {
                        this.SelectedSucursalProxima.Value = this.SucursalProximaCollection.FirstOrDefault(sp => sp.Codigo == Candidato.Centro);
                    }

                    // A stored centre missing from the catalog gets a placeholder item built from
                    // 0 and the Sin Especificar label instead of a null selection.
                    if (this.SelectedSucursalProxima.Value == null)
                    {
                        this.SelectedSucursalProxima.Value = new ClaseGenerica(0, "< Sin Especificar >");
                    }
                    ValidateSucursalProxima();
                }
                else
                {
                    // With an empty catalog the placeholder is used only when a centre was stored.
                    // With -1 no selection is made and ValidateSucursalProxima is not run.
                    if (Candidato.Centro != -1)
                    {
                        this.SelectedSucursalProxima.Value = new ClaseGenerica(0, "< Sin Especificar >");
                    }
                }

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
        /// Reached from ValidateCodPostal when the flag allows it. On success it replaces the list
        /// and always preselects the first municipality, which discards any earlier choice. A KO
        /// reply shows an awaited alert and returns.
        /// </summary>
        [RelayCommand]
        async Task CargarMunicipios()
        {
            ObservableCollection<ClaseGenerica> dataCollection;
            try
            {
                // Both guards matter: a blank code has nothing to look up, and during CargaDatos
                // the stored municipality must not be replaced by the first entry.
                if (!string.IsNullOrWhiteSpace(this.CodPostal.Value) && !IsBusyInicial)
                {
                    if (!_bRecargaDesdeDisenho) IsBusy = true;
                    dataCollection = await DataMisDatos.GetMunicipios(App.miMainPage.SettingsService.BBDD.ToString(), CodPostal.Value);
                    this.MunicipioCollection = dataCollection;
                    if (this.MunicipioCollection.Count == 1 && this.MunicipioCollection[0].Mensaje != null && this.MunicipioCollection[0].Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", 
                            $"No se han podido recuperar los municipios: {this.MunicipioCollection[0].Mensaje.Split('-')[1]}", 
                            "Ok");
                        return;
                    }
                    if (this.MunicipioCollection.Count > 0)
                    {
                        this.SelectedMunicipio.Value = this.MunicipioCollection[0];
                    }
                    if (!_bRecargaDesdeDisenho) IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Every validator follows one pattern: reset to valid with empty Error and HelpText, then
        /// set the error when a rule fails, so calling one twice gives the same result. The name is
        /// required only for non-workers.
        /// </summary>
        [RelayCommand]
        void ValidateNombre()
        {
            try
            {
                this.Nombre.IsValid = true;
                this.Nombre.Error = "";
                this.Nombre.HelpText = "";

                if (!EsTrabajador)
                {
                    if (string.IsNullOrWhiteSpace(this.Nombre.Value))
                    {
                        this.Nombre.IsValid = false;
                        this.Nombre.Error = "El nombre es obligatorio.";
                        this.Nombre.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }            
        }

        /// <summary>
        /// Required only for non-workers, as with the name.
        /// </summary>
        [RelayCommand]
        void ValidateApellido1()
        {
            try
            {
                this.Apellido1.IsValid = true;
                this.Apellido1.Error = "";
                this.Apellido1.HelpText = "";

                if (!EsTrabajador)
                {
                    if (string.IsNullOrWhiteSpace(this.Apellido1.Value))
                    {
                        this.Apellido1.IsValid = false;
                        this.Apellido1.Error = "El primer apellido es obligatorio.";
                        this.Apellido1.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Fails for non-workers when nothing is selected or the selected item has code -1.
        /// </summary>
        [RelayCommand]
        void ValidateTipoIdentificador()
        {
            try
            {
                this.SelectedTipoIdentificador.IsValid = true;
                this.SelectedTipoIdentificador.Error = "";
                this.SelectedTipoIdentificador.HelpText = "";

                if (!EsTrabajador)
                {
                    if (this.SelectedTipoIdentificador.Value == null || this.SelectedTipoIdentificador.Value.Codigo == -1)
                    {
                        this.SelectedTipoIdentificador.IsValid = false;
                        this.SelectedTipoIdentificador.Error = "El tipo de identificador es obligatorio";
                        this.SelectedTipoIdentificador.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lighter form of ValidateNif2: it checks only that the type is valid and the number is
        /// not blank, with no letter or duplicate check. Validar and CargaDatos use ValidateNif2.
        /// </summary>
        [RelayCommand]
        void ValidateNif()
        {
            FuncionesGlobales fungbl = new FuncionesGlobales();
            try
            {
                this.Nif.IsValid = true;
                this.Nif.Error = "";
                this.Nif.HelpText = "";

                if (!EsTrabajador)
                {
                    // A failed type check is reported on the NIF field too, since the NIF cannot
                    // be judged without its type.
                    if (this.SelectedTipoIdentificador.IsValid)
                    {
                        if (string.IsNullOrWhiteSpace(this.Nif.Value))
                        {
                            this.Nif.IsValid = false;
                            this.Nif.Error = "El NIF es obligatorio.";
                            this.Nif.HelpText = "Pulsa el icono para ver más detalles";
                        }
                    }
                    else
                    {
                        this.Nif.IsValid = false;
                        this.Nif.Error = "El tipo de identificador es obligatorio.";
                        this.Nif.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Full NIF check for non-workers that stops at the first failure: blank, then the
        /// FuncionesGlobales.LetraNIF letter check for types D and E, then the server duplicate
        /// lookup. Other types skip the letter check.
        /// </summary>
        [RelayCommand]
        async Task ValidateNif2()
        {
            FuncionesGlobales fungbl = new FuncionesGlobales();
            try
            {
                this.Nif.IsValid = true;
                this.Nif.Error = "";
                this.Nif.HelpText = "";

                if (!EsTrabajador)
                {
                    if (this.SelectedTipoIdentificador.IsValid)
                    {
                        // A blank NIF returns before the letter and server checks.
                        if (string.IsNullOrWhiteSpace(this.Nif.Value))
                        {
                            this.Nif.IsValid = false;
                            this.Nif.Error = "El NIF es obligatorio";
                            this.Nif.HelpText = "Pulsa el icono para ver más detalles";
                            return;
                        }

                        // Comprobar letra NIF
                        if (this.SelectedTipoIdentificador.Value.Valor == "D" || this.SelectedTipoIdentificador.Value.Valor == "E" )
                        {
                            if (!fungbl.LetraNIF(this.Nif.Value))
                            {
                                this.Nif.IsValid = false;
                                this.Nif.Error = "NIF incorrecto.";
                                this.Nif.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }
                        }
                        // Sends the company and candidate code with the NIF, plus -1 as the last
                        // argument. Any reply other than OK fails: a reply longer than two
                        // characters shows its text after the first dash, and a shorter one shows
                        // the generic already-registered message.
                        string result = await DataMisDatos.CompruebaNIFDuplicado(App.miMainPage.SettingsService.BBDD.ToString(), Candidato.Empresa,
                                                                                 Candidato.Codigo, Nif.Value, -1);
                        if (result != "OK")
                        {
                            if (result.Length > 2)
                            {
                                this.Nif.IsValid = false;
                                // HelpText stays empty on this branch because it was reset at the
                                // start.
                                this.Nif.Error = result.Split('-')[1];
                                return;
                            }
                            else
                            {
                                this.Nif.IsValid = false;
                                this.Nif.Error = "NIF ya registrado.";
                                this.Nif.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }
                        }
                    }
                    else
                    {
                        this.Nif.IsValid = false;
                        this.Nif.Error = "El tipo de identificador es obligatorio.";
                        this.Nif.HelpText = "Pulsa el icono para ver más detalles";
                    }


                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// For non-workers the date is required and must lie between 70 and 16 years before the
        /// current moment. For example, a date 15 years back fails as too young, while one 30 years
        /// back passes.
        /// </summary>
        [RelayCommand]
        void ValidateFechaNac()
        {
            try
            {
                FechaNac.IsValid = true;
                FechaNac.Error = "";
                FechaNac.HelpText = "";

                if (!EsTrabajador)
                {
                    if (!FechaNac.Value.HasValue)
                    {
                        FechaNac.IsValid = false;
                        FechaNac.Error = "La fecha de nacimiento es obligatoria.";
                        FechaNac.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else
                    {
                        // DateTime.Now carries the time of day, so on the sixteenth birthday a
                        // midnight date is already earlier than the limit and passes.
                        DateTime fecha16Anhos = DateTime.Now.AddYears(-16);
                        DateTime fecha70Anhos = DateTime.Now.AddYears(-70);
                        if (FechaNac.Value.Value < fecha70Anhos || FechaNac.Value.Value > fecha16Anhos)
                        {
                            FechaNac.IsValid = false;
                            FechaNac.Error = "Fecha de nacimiento no válida.";
                            FechaNac.HelpText = "Pulsa el icono para ver más detalles";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Fails for non-workers with no selection, or with an item whose Valor is empty.
        /// </summary>
        [RelayCommand]
        void ValidateNacionalidad()
        {
            try
            {
                this.SelectedNacionalidad.IsValid = true;
                this.SelectedNacionalidad.Error = "";
                this.SelectedNacionalidad.HelpText = "";

                if (!EsTrabajador)
                {
                    if (this.SelectedNacionalidad.Value == null || this.SelectedNacionalidad.Value.Valor == "")
                    {
                        this.SelectedNacionalidad.IsValid = false;
                        this.SelectedNacionalidad.Error = "La nacionalidad es obligatoria.";
                        this.SelectedNacionalidad.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        [RelayCommand]
        void ValidateNivelFormativo()
        {
            try
            {
                this.SelectedNivelFormativo.IsValid = true;
                this.SelectedNivelFormativo.Error = "";
                this.SelectedNivelFormativo.HelpText = "";

                // The education level is required only for IXRELIN, when editing is allowed and
                // there are no active contracts.
                if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "IXRELIN" && !this.NoPermiteModificar && !Candidato.TieneContratosActivos)
                {
                    // -1 is the no-selection code used by the numeric catalogs throughout this
                    // class.
                    if (this.SelectedNivelFormativo.Value == null || this.SelectedNivelFormativo.Value.Codigo == -1)
                    {
                        this.SelectedNivelFormativo.IsValid = false;
                        this.SelectedNivelFormativo.Error = "El nivel formativo es obligatorio";
                        this.SelectedNivelFormativo.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same checks as ValidateNumSS2, but without the server duplicate lookup and without
        /// restoring antNumSS. Validar and CargaDatos use ValidateNumSS2.
        /// </summary>
        [RelayCommand]
        async Task ValidateNumSS()
        {
            FuncionesGlobales fungbl = new FuncionesGlobales();
            try
            {
                this.NumSS.IsValid = true;
                this.NumSS.Error = "";
                this.NumSS.HelpText = "";

                // Para IXRELIN, que el Número de la SS no puede quedar en blanco o incompleto
                if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "IXRELIN" && !this.NoPermiteModificar && !(Candidato.TieneNominasCalculadas))
                {
                    if (string.IsNullOrWhiteSpace(this.NumSS.Value))
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "El Número de la SS es obligatorio";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                        return;
                    }
                    if (this.NumSS.Value.Length != 12)
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "Introduzca todos los dígitos del Número de la SS";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                        return;
                    }
                    const int cnPro = 2;
                    const int cnNum = 8;
                    const int cnDC = 2;
                    var cPro = this.NumSS.Value.Substring(0, cnPro).Trim();
                    var cNum = this.NumSS.Value.Substring(cnPro, cnNum).Trim();
                    var cDC = this.NumSS.Value.Substring(cnPro + cnNum, cnDC).Trim();
                    if (cPro == "" || cNum == "" || cDC == "")
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "Introduzca todos los dígitos del Número de la SS.";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (Microsoft.VisualBasic.Conversion.Val(cPro) == 0d && Microsoft.VisualBasic.Conversion.Val(cNum) == 0d && Microsoft.VisualBasic.Conversion.Val(cDC) == 0d)
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "Número de la SS no válido.";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (!(cPro == "99" && cNum == "99999999" && cDC == "99"))
                    {
                        var cDCNew = fungbl.CompruebaNSS(cPro, cNum, cDC);
                        if (cDCNew != cDC)
                        {
                            if (cDC == "00")
                            {
                                // Aunque no esté informado, aceptamos la nueva versión en la que no es obligatorio
                                cDC = cDCNew;
                                NumSS.Value = cPro + cNum + cDC;
                            }
                            else
                            {
                                this.NumSS.IsValid = false;
                                this.NumSS.Error = "Dígito de control del Número de la SS erróneo";
                                this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }
                        }
                    }
                    
                    if (NumSS.Value != antNumSS) // Cuando cambiamos el Nº de la SS desde la pantalla, preguntamos si queremos que los cambios se propaguen en SLD y AF
                    {
                        if (NumSS.Value == "999999999999")
                        {
                            if (!await App.miMainPage.DisplayAlert
                                    ("¡Atención!",
                                     "Número Seguridad Social solo válido para Profesionales Independientes. ¿Deseas continuar?",
                                     "Si", "No"))
                            {
                                this.NumSS.IsValid = false;
                                this.NumSS.Error = "Número Seguridad Social solo válido para Profesionales Independientes.";
                                this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }
                        }
                        if (App.miMainPage.SettingsService.EsTrabajador)
                        {
                            bool resultado = await App.miMainPage.DisplayAlert
                                                   ("¡Atención!",
                                                    "¿Propagar cambios del Número Seg. Social a las nóminas pendientes de conciliar con el SLD y a los movimentos de Afiliación pentientes de comunicar a la Seg. Social?",
                                                    "Si", "No");
                            this.bPropagarNumSSHAYS = resultado;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Checks the 12-character Social Security number only for the Ixrelin variant, when
        /// editing is allowed and no payrolls are calculated; otherwise the field stays valid. The
        /// order is: required, length, parts, all-zero, check digit, server duplicate, then the
        /// change prompts.
        /// </summary>
        [RelayCommand]
        async Task ValidateNumSS2()
        {
            FuncionesGlobales fungbl = new FuncionesGlobales();
            try
            {
                this.NumSS.IsValid = true;
                this.NumSS.Error = "";
                this.NumSS.HelpText = "";                

                // Para IXRELIN, que el Número de la SS no puede quedar en blanco o incompleto
                if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "IXRELIN" && !this.NoPermiteModificar && !(this.Candidato.TieneNominasCalculadas))
                {
                    if (string.IsNullOrWhiteSpace(this.NumSS.Value))
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "El Número de la SS es obligatorio";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                        return;
                    }
                    // Length is checked before splitting, so the three Substring calls below never
                    // run past the end.
                    if (this.NumSS.Value.Length != 12)
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "Introduzca todos los dígitos del Número de la SS";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                        return;
                    }
                    // Splits the value into 2 + 8 + 2 characters. Each part is trimmed, so a part
                    // typed as spaces becomes empty and is reported as incomplete; for example 28,
                    // eight spaces and 12 fails here.
                    const int cnPro = 2;
                    const int cnNum = 8;
                    const int cnDC = 2;
                    var cPro = this.NumSS.Value.Substring(0, cnPro).Trim();
                    var cNum = this.NumSS.Value.Substring(cnPro, cnNum).Trim();
                    var cDC = this.NumSS.Value.Substring(cnPro + cnNum, cnDC).Trim();
                    if (cPro == "" || cNum == "" || cDC == "")
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "Introduzca todos los dígitos del Número de la SS";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (Microsoft.VisualBasic.Conversion.Val(cPro) == 0d && Microsoft.VisualBasic.Conversion.Val(cNum) == 0d && Microsoft.VisualBasic.Conversion.Val(cDC) == 0d)
                    {
                        this.NumSS.IsValid = false;
                        this.NumSS.Error = "Número de la SS no válido.";
                        this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (!(cPro == "99" && cNum == "99999999" && cDC == "99"))
                    {
                        // CompruebaNSS returns the expected check digits. On a mismatch, an
                        // entered 00 is accepted and the field is rewritten with the computed
                        // digits; any other mismatch fails.
                        var cDCNew = fungbl.CompruebaNSS(cPro, cNum, cDC);
                        if (cDCNew != cDC)
                        {
                            if (cDC == "00")
                            {
                                // Aunque no esté informado, aceptamos la nueva versión en la que no es obligatorio
                                cDC = cDCNew;
                                NumSS.Value = cPro + cNum + cDC;
                            }
                            else
                            {
                                this.NumSS.IsValid = false;
                                this.NumSS.Error = "Dígito de control del Número de la SS erróneo.";
                                this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }                            
                        }
                        // Runs with the possibly rewritten value; the company and candidate code
                        // go with it.
                        string result = await DataMisDatos.CompruebaNumSSDuplicado(App.miMainPage.SettingsService.BBDD.ToString(), Candidato.Empresa,
                                                                                   Candidato.Codigo, this.NumSS.Value);
                        if (result != "OK")
                        {
                            if (antNumSS != "")  // Devuelvo antNumSS al valor original por si acaso lo han modificado en la pantalla. Solo lo retrocedo si se había informado
                            {
                                this.NumSS.Value = antNumSS;
                            }

                            // Handles the reply like the NIF duplicate check: a reply longer than
                            // two characters shows the text after the dash, otherwise a duplicate
                            // message whose wording depends on PIOActivado.
                            if (result.Length > 2)
                            {
                                this.NumSS.IsValid = false;
                                this.NumSS.Error = result.Split('-')[1];
                                return;
                            }
                            else
                            {
                                this.NumSS.IsValid = false;
                                if (App.miMainPage.SettingsService.PIOActivado)
                                {
                                    this.NumSS.Error = "Ya existe al menos un candidat@/persona trabajadora con el mismo número de Afiliación a la Seguridad Social";
                                }
                                else
                                {
                                    this.NumSS.Error = "Ya existe al menos un candidato/trabajador con el mismo número de Afiliación a la Seguridad Social";
                                }
                                this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }
                        }
                    }

                    if (NumSS.Value != antNumSS) // Cuando cambiamos el Nº de la SS desde la pantalla, preguntamos si queremos que los cambios se propaguen en SLD y AF
                    {
                        // Confirmation is asked only when the user has moved to this value;
                        // answering No marks the field invalid.
                        if (NumSS.Value == "999999999999")
                        {
                            if (!await App.miMainPage.DisplayAlert("¡Atención!",
                                                                "Número Seguridad Social solo válido para Profesionales Independientes. ¿Deseas continuar?",
                                                                "Si", "No"))
                            {
                                this.NumSS.IsValid = false;
                                this.NumSS.Error = "Número Seguridad Social solo válido para Profesionales Independientes.";
                                this.NumSS.HelpText = "Pulsa el icono para ver más detalles";
                                return;
                            }
                        }
                        // Only workers are asked about propagation, and the answer waits in
                        // bPropagarNumSSHAYS until Guardar sends it. For a non-worker the flag
                        // keeps its previous value.
                        if (App.miMainPage.SettingsService.EsTrabajador)
                        {
                            bool resultado = await App.miMainPage.DisplayAlert("¡Atención!",
                                                                    "¿Propagar cambios del Número Seg. Social a las nóminas pendientes de conciliar con el SLD y a los movimentos de Afiliación pentientes de comunicar a la Seg. Social?",
                                                                    "Si", "No");
                            this.bPropagarNumSSHAYS = resultado;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Address fields are required whenever editing is allowed, for workers too, unlike the
        /// identity fields.
        /// </summary>
        [RelayCommand]
        void ValidateCalle()
        {
            try
            {
                Calle.IsValid = true;
                Calle.Error = "";
                Calle.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    if (string.IsNullOrWhiteSpace(Calle.Value))
                    {
                        Calle.IsValid = false;
                        Calle.Error = "La calle es obligatoria";
                        Calle.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        [RelayCommand]
        void ValidateNumero()
        {
            try
            {
                Numero.IsValid = true;
                Numero.Error = "";
                Numero.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    if (string.IsNullOrWhiteSpace(Numero.Value))
                    {
                        Numero.IsValid = false;
                        Numero.Error = "El número es obligatorio";
                        Numero.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        [RelayCommand]
        void ValidatePoblacion()
        {
            try
            {
                Poblacion.IsValid = true;
                Poblacion.Error = "";
                Poblacion.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    if (string.IsNullOrWhiteSpace(Poblacion.Value))
                    {
                        Poblacion.IsValid = false;
                        Poblacion.Error = "La población es obligatoria";
                        Poblacion.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Besides the required and five-character checks, an invalid code clears the municipality
        /// selection and list so no stale municipality remains. A valid code reloads municipalities
        /// only while _bRecargaDesdeDisenho is true. For example, 2800 fails the length check and
        /// empties the list.
        /// </summary>
        [RelayCommand]
        void ValidateCodPostal()
        {
            try
            {
                CodPostal.IsValid = true;
                CodPostal.Error = "";
                CodPostal.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    // Dropping the municipality here makes ValidateMunicipio, which runs after
                    // this in Validar, report it as missing.
                    if (string.IsNullOrWhiteSpace(CodPostal.Value))
                    {
                        CodPostal.IsValid = false;
                        CodPostal.Error = "El código postal es obligatorio";
                        CodPostal.HelpText = "Pulsa el icono para ver más detalles";
                        SelectedMunicipio.Value = null;
                        if (MunicipioCollection != null)
                        {
                            MunicipioCollection.Clear();
                        }
                    }
                    else if (CodPostal.Value.Length != 5)
                    {
                        CodPostal.IsValid = false;
                        CodPostal.Error = "El código postal debe ser 5 dígitos";
                        CodPostal.HelpText = "Pulsa el icono para ver más detalles";
                        SelectedMunicipio.Value = null;
                        if (MunicipioCollection != null)
                        {
                            MunicipioCollection.Clear();
                        }
                    }
                    else if (_bRecargaDesdeDisenho) // Si la llamada es por el diseño, cargamos el municipio en esta función. Si no, ya me han pasado el municipio desde la carga de datos
                    {
                        // Starts the generated async command without waiting, so this validation
                        // returns before the new list arrives.
                        CargarMunicipiosCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Fails when editing is allowed and the selection is null or has code -1; a null selection
        /// is what an invalid postal code leaves behind.
        /// </summary>
        [RelayCommand]
        void ValidateMunicipio()
        {
            try
            {
                SelectedMunicipio.IsValid = true;
                SelectedMunicipio.Error = "";
                SelectedMunicipio.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    if (SelectedMunicipio.Value == null || SelectedMunicipio.Value.Codigo == -1)
                    {
                        SelectedMunicipio.IsValid = false;
                        SelectedMunicipio.Error = "El municipio es obligatorio. (Si no se muestra ningún municipio, revisa tu código postal)";
                        SelectedMunicipio.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Province and country both fail on a null selection or an empty Valor when editing is
        /// allowed.
        /// </summary>
        [RelayCommand]
        void ValidateProvincia()
        {
            try
            {
                SelectedProvincia.IsValid = true;
                SelectedProvincia.Error = "";
                SelectedProvincia.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    if (SelectedProvincia.Value == null || SelectedProvincia.Value.Valor == "")
                    {
                        SelectedProvincia.IsValid = false;
                        SelectedProvincia.Error = "La provincia es obligatoria";
                        SelectedProvincia.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        [RelayCommand]
        void ValidatePais()
        {
            try
            {
                SelectedPais.IsValid = true;
                SelectedPais.Error = "";
                SelectedPais.HelpText = "";

                if (!this.NoPermiteModificar)
                {
                    if (SelectedPais.Value == null || SelectedPais.Value.Valor == "")
                    {
                        SelectedPais.IsValid = false;
                        SelectedPais.Error = "El país es obligatorio";
                        SelectedPais.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Required only when editing is allowed and Candidato.AceptaFD is false. It reads
        /// Candidato, so it belongs after CargaDatos has set it.
        /// </summary>
        [RelayCommand]
        void ValidateTelefMovil()
        {
            try
            {
                TelefMovil.IsValid = true;
                TelefMovil.Error = "";
                TelefMovil.HelpText = "";

                if (!NoPermiteModificar && !this.Candidato.AceptaFD)
                {
                    if (string.IsNullOrWhiteSpace(TelefMovil.Value))
                    {
                        TelefMovil.IsValid = false;
                        TelefMovil.Error = "El teléfono móvil es obligatorio";
                        TelefMovil.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        [RelayCommand]
        void ValidateEmail()
        {
            string pattern;
            try
            {
                Email.IsValid = true;
                Email.Error = "";
                Email.HelpText = "";

                pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                // Same condition as the mobile phone: the check is skipped when AceptaFD is true
                // or editing is blocked.
                if (!NoPermiteModificar && !this.Candidato.AceptaFD)
                {
                    // A blank email gets the required message; only a non-blank one is matched
                    // against the pattern.
                    if (string.IsNullOrWhiteSpace(Email.Value))
                    {
                        Email.IsValid = false;
                        Email.Error = "El email es obligatorio.";
                        Email.HelpText = "Pulsa el icono para ver más detalles";
                    }
                    else if (!Regex.IsMatch(Email.Value, pattern))
                    {
                        Email.IsValid = false;
                        Email.Error = "Email incorrecto.";
                        Email.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Required for non-workers: fails on a null selection or code -1.
        /// </summary>
        [RelayCommand]
        void ValidateSucursalProxima()
        {
            try
            {
                SelectedSucursalProxima.IsValid = true;
                SelectedSucursalProxima.Error = "";
                SelectedSucursalProxima.HelpText = "";

                if (!EsTrabajador)
                {
                    if (SelectedSucursalProxima.Value == null || SelectedSucursalProxima.Value.Codigo == -1)
                    {
                        SelectedSucursalProxima.IsValid = false;
                        SelectedSucursalProxima.Error = "La sucursal más próxima es obligatoria";
                        SelectedSucursalProxima.HelpText = "Pulsa el icono para ver más detalles";
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs every validator in dependency order, awaiting the two that call the server and may
        /// show dialogs, and returns true only if every field is valid. Siglas, sex, vehicle and
        /// civil status are not checked. Any exception returns false.
        /// </summary>
        public async Task<bool> Validar()
        {
            try
            {
                // Validar de forma asíncrona
                ValidateNombre();
                ValidateApellido1();
                ValidateTipoIdentificador();
                // Follows ValidateTipoIdentificador because it reads that result.
                await ValidateNif2();
                ValidateFechaNac();
                ValidateNacionalidad();
                ValidateNivelFormativo();
                await ValidateNumSS2();
                ValidateCalle();
                ValidateNumero();
                ValidatePoblacion();
                // Cleared around ValidateCodPostal so that validating before a save does not
                // reload municipalities and reset the chosen one to the first entry.
                _bRecargaDesdeDisenho = false;
                ValidateCodPostal();
                _bRecargaDesdeDisenho = true;
                ValidateMunicipio();
                ValidateProvincia();
                ValidatePais();
                ValidateTelefMovil();
                ValidateEmail();
                ValidateSucursalProxima();

                // Devolver si son todo válidos después de las validaciones asíncronas
                return this.Nombre.IsValid && this.Apellido1.IsValid && this.SelectedTipoIdentificador.IsValid
                    && this.Nif.IsValid && this.FechaNac.IsValid && this.SelectedNacionalidad.IsValid
                    && this.SelectedNivelFormativo.IsValid && this.NumSS.IsValid && this.Calle.IsValid
                    && this.Numero.IsValid && this.Poblacion.IsValid && this.CodPostal.IsValid && this.SelectedMunicipio.IsValid
                    && this.SelectedProvincia.IsValid && this.SelectedPais.IsValid
                    && this.TelefMovil.IsValid && this.Email.IsValid
                    && this.SelectedSucursalProxima.IsValid;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates, copies the form into Candidato, sends it and reports the reply. OK, or a
        /// reply starting with KOK, sets SolicitudEnviada, while other replies only show the text
        /// after the first dash. The finally block clears IsBusy, the propagation flag and antNumSS
        /// on every path, including a failed validation.
        /// </summary>
        [RelayCommand]
        async Task Guardar()
        {
            string sResult;

            try
            {
                IsBusy = true;
                // Comprobar si los datos que me han metido son correctos
                if (!await Validar())
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", 
                                                              "No se ha podido guardar. ¡Revisa los datos!", 
                                                              "Ok");
                    return;
                }

                Candidato.Nombre = Nombre.Value;
                Candidato.Apellido1 = Apellido1.Value;
                // Null-coalescing keeps the stored value when a drop-down has no selection, here
                // and for the other catalog fields below.
                Candidato.TipoIdent = SelectedTipoIdentificador.Value?.Codigo ?? Candidato.TipoIdent;
                Candidato.Nif = Nif.Value;
                Candidato.FechaNac = FechaNac.Value;
                Candidato.Nacionalidad = SelectedNacionalidad.Value?.Valor ?? Candidato.Nacionalidad;
                // Saves the first letter of the label: Femenino gives F, Masculino M and No
                // informar N. Seleccione or no choice saves an empty string.
                Candidato.Sexo = !string.IsNullOrWhiteSpace(SelectedSexo) && SelectedSexo != "Seleccione" ? SelectedSexo[0].ToString() : "";

                // Only IXRELIN saves the education level and the Social Security number. For
                // everyone else, the stored values are sent back unchanged.
                if (this.EsIxrelin)
                {
                    Candidato.NivFormativo = SelectedNivelFormativo.Value?.Codigo ?? Candidato.NivFormativo;
                    Candidato.NumSS = NumSS.Value;
                }

                // Calcular campos del domicilio
                Candidato.Calle = Calle.Value;
                Candidato.Numero = Numero.Value;
                Candidato.Poblacion = Poblacion.Value;
                Candidato.CodPostal = CodPostal.Value.ToString();
                Candidato.Municipio = SelectedMunicipio.Value?.Codigo ?? Candidato.Municipio;
                Candidato.Provincia = SelectedProvincia.Value?.Valor ?? Candidato.Provincia;
                Candidato.Pais = SelectedPais.Value?.Valor ?? Candidato.Pais;
                Candidato.TelefMovil = TelefMovil.Value;
                Candidato.Email = Email.Value;
                // Sí saves S, No saves N, and no choice also saves N.
                Candidato.VehiculoPropio = !string.IsNullOrWhiteSpace(SelectedVehiculoPropio) ? SelectedVehiculoPropio[0].ToString() : "N";
                // Saves the first letter of the label, for example D for Divorciado; Seleccione
                // saves an empty string.
                Candidato.Estado = !string.IsNullOrWhiteSpace(SelectedEstadoCivil) && SelectedEstadoCivil != "Seleccione" ? SelectedEstadoCivil[0].ToString() : "";
                Candidato.Centro = SelectedSucursalProxima.Value?.Codigo ?? Candidato.Centro;
                if (EsZenvito)
                {
                    Candidato.Sigla = SelectedSigla.Value?.Valor ?? Candidato.Sigla;
                }
                // bPropagarNumSSHAYS is true only if a worker answered Si to the prompt during
                // validation.
                sResult = await DataMisDatos.UpdateDatosGenerales(App.miMainPage.SettingsService.BBDD.ToString(), Candidato, bPropagarNumSSHAYS);
                if (sResult == "OK")
                {
                    SolicitudEnviada = true;
                }
                else
                {
                    // The alert shows the part after the first dash for every non-OK reply,
                    // including partial ones.
                    await App.miMainPage.DisplayAlert("¡Atención!", sResult.Split('-')[1], "Ok");
                    if (sResult.StartsWith("KOK")) // Se ha registrado parcialmente la solicitud
                    {
                        SolicitudEnviada = true;
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                // IsBusy returns to false even when validation fails or the send throws.
                IsBusy = false;
                bPropagarNumSSHAYS = false;
                // Emptying antNumSS means a later NumSS check treats the current number as changed
                // and, on a duplicate, no longer restores an earlier value.
                antNumSS = "";
            }
        }
    }
}
