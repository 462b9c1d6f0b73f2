using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Data;
using EvvoVan.Services.Interfaces;
using EvvoVan.Validations;
using EvvoVan.ViewModels.Base;

namespace EvvoVan.ViewModels.Solicitudes
{
    /// <summary>
    /// A new request or an existing one of the worker: its type, permit, dates, days and
    /// justificantes. Sending inserts it (and its authorisers) or updates it; an open request can
    /// also be cancelled.
    /// </summary>
    public partial class ActSolicitudesVacacionesViewModel : ViewModelBase
    {
        protected IDataSolicitudesVacaciones DataSolicitud;

        /// <summary>
        /// Set while the file picker is open, so the page does not reload the request when it
        /// shows again.
        /// </summary>
        public bool bSePidioFoto;

        /// <summary>
        /// True when the request comes from the contract selection page, which is then taken out
        /// of the stack.
        /// </summary>
        public bool bEliminarPageAnterior;

        /// <summary>
        /// Totals of the vacation year: days of the contract, taken, pending and still free.
        /// Empty until a vacation type is chosen.
        /// </summary>
        private int[] TotalesVacaciones = new int[] { };
        private bool bDiasLaborables;
        private int iEjercicio;
        private int iDiasOriginales;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Insert))]
        [NotifyPropertyChangedFor(nameof(NoEstaCerrada))]
        [NotifyPropertyChangedFor(nameof(SePuedeAnular))]
        public SolicitudVacaciones solicitud;

        [ObservableProperty]
        public string textoCargar;

        [ObservableProperty]
        public ObservableCollection<ClaseGenerica> tipoCollection = new ObservableCollection<ClaseGenerica>();

        [ObservableProperty]
        public ValidatableObject<ClaseGenerica> selectedTipo = new ValidatableObject<ClaseGenerica>();

        [ObservableProperty]
        public ObservableCollection<TipoPermiso> tipoPermisoCollection = new ObservableCollection<TipoPermiso>();

        [ObservableProperty]
        public ValidatableObject<TipoPermiso> selectedTipoPermiso = new ValidatableObject<TipoPermiso>();

        [ObservableProperty]
        public ValidatableObject<DateTime?> fechaInicio = new ValidatableObject<DateTime?>();

        [ObservableProperty]
        public ValidatableObject<DateTime?> fechaFin = new ValidatableObject<DateTime?>();

        [ObservableProperty]
        public ValidatableObject<decimal?> dias = new ValidatableObject<decimal?>();

        [ObservableProperty]
        public ValidatableObject<decimal?> importeAnticipo = new ValidatableObject<decimal?>();

        [ObservableProperty]
        public bool esPermiso;

        [ObservableProperty]
        public bool esVacaciones;

        [ObservableProperty]
        public string textoVacaciones = "";

        [ObservableProperty]
        public ObservableCollection<Documento> docCollection = new ObservableCollection<Documento>();

        [ObservableProperty]
        public double docsHeight;

        /// <summary>
        /// A request not yet saved carries NumSolicitud -1.
        /// </summary>
        public bool Insert => Solicitud == null || Solicitud.NumSolicitud == -1;

        /// <summary>
        /// Only a pending request can still be changed, sent or decided.
        /// </summary>
        public bool NoEstaCerrada => Solicitud != null && (Solicitud.Estado == "P" || Solicitud.Estado == "T");

        public bool SePuedeAnular => !Insert && NoEstaCerrada;

        public ActSolicitudesVacacionesViewModel()
        {
            try
            {
                // As in the list's view model, the data service is built here when none is
                // registered with DependencyService.
                DataSolicitud = DependencyService.Get<IDataSolicitudesVacaciones>() ?? new DataSolicitudesVacaciones();
                // The day count follows the dates as the user picks them.
                // A vacation starting in another year is measured against that year's balance.
                FechaInicio.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(FechaInicio.Value))
                        return;
                    if (EsVacaciones && (FechaInicio.Value ?? DateTime.Today).Year != iEjercicio)
                        CambioTipo();
                    else
                        CalcularDias();
                };
                FechaFin.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(FechaFin.Value)) CalcularDias(); };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Like the list's CargaDatos, this is async void and ends quietly on any failure.
        /// </summary>
        public virtual async void CargaDatos()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                await CargarSolicitud();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected async Task CargarSolicitud()
        {
            TextoCargar = "Cargando solicitud...";
            TipoCollection = await DataSolicitud.GetTiposSolicitud(false);
            TipoPermisoCollection = await DataSolicitud.GetTiposPermiso();
            if (Insert)
                return;
            // An existing request shows what it holds; the permit is stored as the text of its code.
            iDiasOriginales = Solicitud.Dias ?? 0;
            SelectedTipo.Value = TipoCollection.FirstOrDefault(x => x.Valor == Solicitud.TipoSolicitud);
            SelectedTipoPermiso.Value = TipoPermisoCollection.FirstOrDefault(x => x.Codigo.ToString() == Solicitud.TipoPermiso);
            FechaInicio.Value = Solicitud.FechaInicio;
            FechaFin.Value = Solicitud.FechaFin;
            Dias.Value = Solicitud.Dias;
            ImporteAnticipo.Value = Solicitud.Importe;
            DocCollection = await DataSolicitud.GetJustificante(Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud, Solicitud.Trabajador);
            DocsHeight = DocCollection.Count * 80;
        }

        public async void CambioTipo()
        {
            try
            {
                string sTipo = SelectedTipo.Value?.Valor;
                EsPermiso = sTipo == "P";
                EsVacaciones = sTipo == "V";
                if (!EsPermiso)
                    SelectedTipoPermiso.Value = null;
                TextoVacaciones = "";
                TotalesVacaciones = new int[] { };
                if (EsVacaciones)
                {
                    // The balance is that of the year the vacation starts in, or of this year.
                    iEjercicio = (FechaInicio.Value ?? DateTime.Today).Year;
                    bDiasLaborables = await DataSolicitud.GetTipoDiasVacacionesConvenio(Solicitud.Empresa, Solicitud.Centro, Solicitud.Contrato) == "L";
                    TotalesVacaciones = await DataSolicitud.GetTotalesVacaciones(Solicitud.Empresa, Solicitud.Centro, Solicitud.Contrato, iEjercicio);
                    if (TotalesVacaciones.Length == 4)
                        TextoVacaciones = $"Vacaciones {iEjercicio}: {TotalesVacaciones[0]} días, {TotalesVacaciones[1]} disfrutados, {TotalesVacaciones[2]} pendientes de autorizar, {TotalesVacaciones[3]} disponibles ({(bDiasLaborables ? "días laborables" : "días naturales")}).";
                    CalcularDias();
                }
                // A new IRPF change shows the worker's current %; a second one waits until the pending one is decided.
                if (sTipo == "N4CM" && Insert)
                {
                    if (await DataSolicitud.GetExistenSolicitudesIRPFPendientes(Solicitud.Empresa, Solicitud.Trabajador))
                    {
                        await App.miMainPage.DisplayAlert("¡Atención!", "Ya tienes una solicitud de cambio de IRPF pendiente.", "Aceptar");
                        SelectedTipo.Value = null;
                        return;
                    }
                    Solicitud.IrpfOriginal = await DataSolicitud.GetPorcentajeIRPFTrabajador(Solicitud.Empresa, Solicitud.Trabajador);
                    OnPropertyChanged(nameof(Solicitud));
                }
            }
            catch (Exception)
            {
            }
        }

        public void CambioPermiso()
        {
            try
            {
                SelectedTipoPermiso.IsValid = true;
                SelectedTipoPermiso.Error = "";
                SelectedTipoPermiso.HelpText = "";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts the days between both dates, both included. With working days (convenio "L")
        /// Saturdays and Sundays are left out. An end before the start gives 0.
        /// </summary>
        public static int ContarDias(DateTime inicio, DateTime fin, bool bLaborables)
        {
            int iDias = 0;
            for (DateTime dia = inicio.Date; dia <= fin.Date; dia = dia.AddDays(1))
            {
                if (!bLaborables || (dia.DayOfWeek != DayOfWeek.Saturday && dia.DayOfWeek != DayOfWeek.Sunday))
                    iDias++;
            }
            return iDias;
        }

        private void CalcularDias()
        {
            if (FechaInicio.Value.HasValue && FechaFin.Value.HasValue && FechaFin.Value >= FechaInicio.Value)
                Dias.Value = ContarDias(FechaInicio.Value.Value, FechaFin.Value.Value, EsVacaciones && bDiasLaborables);
        }

        /// <summary>
        /// Marks each wrong field and returns whether the request can be sent.
        /// </summary>
        public bool Validar()
        {
            Marcar(SelectedTipo, "");
            Marcar(SelectedTipoPermiso, "");
            Marcar(FechaInicio, "");
            Marcar(FechaFin, "");
            Marcar(Dias, "");

            string sTipo = SelectedTipo.Value?.Valor;
            if (string.IsNullOrEmpty(sTipo))
                Marcar(SelectedTipo, "El tipo de solicitud es obligatorio.");
            if (sTipo == "P" && SelectedTipoPermiso.Value == null)
                Marcar(SelectedTipoPermiso, "El tipo de permiso es obligatorio.");
            // The IRPF and IBAN changes carry no dates.
            if (sTipo != "N4CM" && sTipo != "N4CI")
            {
                if (FechaInicio.Value == null)
                    Marcar(FechaInicio, "La fecha de inicio es obligatoria.");
                else if (FechaFin.Value != null && FechaFin.Value < FechaInicio.Value)
                    Marcar(FechaFin, "La fecha fin debe ser posterior a la fecha de inicio.");
            }
            if (sTipo == "V")
            {
                // The days this request already held are pending in the totals, so they count as free here.
                int iDisponibles = TotalesVacaciones.Length == 4 ? TotalesVacaciones[3] + (Insert ? 0 : iDiasOriginales) : int.MaxValue;
                if (Dias.Value == null || Dias.Value <= 0)
                    Marcar(Dias, "Los días son obligatorios.");
                else if (Dias.Value > iDisponibles)
                    Marcar(Dias, "Solo te quedan " + iDisponibles + " días de vacaciones disponibles.");
            }
            return SelectedTipo.IsValid && SelectedTipoPermiso.IsValid && FechaInicio.IsValid && FechaFin.IsValid && Dias.IsValid;
        }

        private static void Marcar<T>(ValidatableObject<T> campo, string sError)
        {
            campo.IsValid = sError == "";
            campo.Error = sError;
            campo.HelpText = sError == "" ? "" : "Pulsa el icono para ver más detalles";
        }

        [RelayCommand]
        public virtual async Task Guardar()
        {
            if (IsBusy || !NoEstaCerrada)
                return;
            try
            {
                IsBusy = true;
                TextoCargar = "Enviando solicitud...";
                if (!Validar())
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
                    return;
                }
                Solicitud.TipoSolicitud = SelectedTipo.Value.Valor;
                Solicitud.TipoNombre = SelectedTipo.Value.Descripcion;
                Solicitud.TipoPermiso = SelectedTipoPermiso.Value?.Codigo.ToString();
                Solicitud.NombreTipoPermiso = SelectedTipoPermiso.Value?.Nombre;
                Solicitud.Concepto = SelectedTipoPermiso.Value?.Concepto;
                Solicitud.FechaInicio = FechaInicio.Value;
                Solicitud.FechaFin = FechaFin.Value;
                Solicitud.Dias = (int?)Dias.Value;
                Solicitud.Importe = ImporteAnticipo.Value;
                Solicitud.Ejercicio = (FechaInicio.Value ?? DateTime.Today).Year;
                Solicitud.Usuario = App.miMainPage.SettingsService.Usuario;

                // The IRPF and IBAN changes are signed with a PIN first; the signing page inserts them.
                if (Solicitud.TipoSolicitud == "N4CM" || Solicitud.TipoSolicitud == "N4CI")
                {
                    await App.miMainPage.NavigationService.NavigateToAsync(Solicitud.TipoSolicitud == "N4CM" ? RoutesHelper.PageFirmaCambioIRPF.PageRoute : RoutesHelper.PageFirmaIBAN.PageRoute,
                        new Dictionary<string, object> { { "DATOS", Solicitud }, { "Imagen1", DocCollection.ElementAtOrDefault(0) }, { "Imagen2", DocCollection.ElementAtOrDefault(1) } }, true);
                    return;
                }

                string sResult;
                if (Insert)
                {
                    sResult = await DataSolicitud.InsertSolicitud(Solicitud);
                    if (!sResult.StartsWith("KO"))
                    {
                        // "OK-125" gives the request number 125.
                        Solicitud.NumSolicitud = Convert.ToInt32(sResult.Split('-')[1]);
                        await DataSolicitud.InsertAutorizadores(Solicitud);
                    }
                }
                else
                {
                    sResult = await DataSolicitud.UpdateSolicitud(Solicitud) ? "OK" : "KO-No se ha podido modificar la solicitud.";
                }
                if (!sResult.StartsWith("KO"))
                    sResult = await DataSolicitud.UpdateJustificantes(Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud, DocCollection);

                if (sResult.StartsWith("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", sResult.Replace("KO-", ""), "Aceptar");
                    return;
                }
                await App.miMainPage.DisplayAlert("¡Solicitud enviada!", "Tu solicitud queda pendiente de autorizar.", "Aceptar");
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public async Task Anular()
        {
            if (IsBusy || !SePuedeAnular)
                return;
            try
            {
                if (!await App.miMainPage.DisplayAlert("¡Atención!", "Se anulará la solicitud, ¿estás seguro?", "Sí", "No"))
                    return;
                IsBusy = true;
                TextoCargar = "Anulando solicitud...";
                string sResult = await DataSolicitud.AnularSolicitud(Solicitud.Empresa, Solicitud.Centro, Solicitud.NumSolicitud);
                if (sResult.StartsWith("KO"))
                {
                    await App.miMainPage.DisplayAlert("¡Atención!", sResult.Replace("KO-", ""), "Aceptar");
                    return;
                }
                await App.miMainPage.DisplayAlert("¡Atención!", "¡Solicitud anulada!", "Aceptar");
                await App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds a justificante: the given file, or one the user picks when none is given.
        /// </summary>
        public async Task NuevoJustificante(FileResult fichero)
        {
            try
            {
                if (fichero == null)
                {
                    bSePidioFoto = true;
                    fichero = await FilePicker.PickAsync(new PickOptions { PickerTitle = "Selecciona un justificante" });
                }
                if (fichero == null)
                    return;
#if ANDROID
                using var stream = await fichero.OpenReadAsync();
#else
                using var stream = File.OpenRead(fichero.FullPath);
#endif
                using var memoria = new MemoryStream();
                await stream.CopyToAsync(memoria);
                DocCollection.Add(new Documento
                {
                    Nombre = fichero.FileName,
                    NombreFichero = fichero.FileName,
                    Fecha = DateTime.Now,
                    Archivo = Convert.ToBase64String(memoria.ToArray())
                });
                DocsHeight = DocCollection.Count * 80;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the justificante to the cache folder and opens it with the phone's viewer.
        /// </summary>
        public async Task AbrirDocumento(Documento documento)
        {
            try
            {
                if (documento?.Archivo == null)
                    return;
                string sRuta = Path.Combine(FileSystem.CacheDirectory, documento.NombreFichero ?? documento.Nombre ?? "justificante");
                await File.WriteAllBytesAsync(sRuta, Convert.FromBase64String(documento.Archivo));
                await Launcher.Default.OpenAsync(new OpenFileRequest(documento.NombreFichero, new ReadOnlyFile(sRuta)));
            }
            catch (Exception)
            {
            }
        }
    }
}
