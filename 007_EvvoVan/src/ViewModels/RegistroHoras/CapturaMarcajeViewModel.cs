/*
 * Drives a time-recording screen for one contract. ApplyQueryAttributes receives the contract and
 * a navigation flag. CargaDatos asks the server for that client centre's data, parses the last
 * record, calls GetCurrentLocation to measure distance and decide PermiteFichar, and rebuilds the
 * incident list. GrabarMarcaje validates through Comprobar, posts the record with coordinates,
 * address and device text, and reloads with CargaDatos(true) on "OK". Mensaje is shared state: an
 * empty Mensaje is the only thing that enables PermiteFichar, so Contrato and DisplayChipValue
 * must be set before CargaDatos runs.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using EvvoVan.Services;
using System.Linq;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Devices;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.ViewModels.RegistroHoras
{
    public partial class CapturaMarcajeViewModel : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Assigned once in the constructor and used by both server calls, GetInfoFichajeXCliente
        /// in CargaDatos and PostFichajeXCliente in GrabarMarcaje.
        /// </summary>
        private IDataPresencias _dataPresencias;

        /// <summary>
        /// Set by GetCurrentLocation when a location is read and set to null when it returns none;
        /// on the exception paths it keeps its previous value. Comprobar refuses to save while it
        /// is null.
        /// </summary>
        public Geolocalizacion CoordenadasMovil { get; set; }
        /// <summary>
        /// Sent unchanged to PostFichajeXCliente; when it equals "S" and MarcajeConIncidencia is
        /// true, the selected incident code is sent as well.
        /// </summary>
        public string TipoFichaje { get; set; }
        /// <summary>
        /// Replaced by CargaDatos only when the server reply is not a KO message;
        /// GetCurrentLocation reads its Coordenadas, Metros, Mensaje and Bloqueado.
        /// </summary>
        public InfoFichaje InfoFichaje { get; set; }
        /// <summary>
        /// Set from the "SELECCION" query value; Continuar uses it to decide whether to drop the
        /// page beneath this one.
        /// </summary>
        private bool bVieneDeSeleccionarContra = false;

        [ObservableProperty]
        public ObservableCollection<Incidencia> incidencias = new ObservableCollection<Incidencia>();
        [ObservableProperty]
        public DateTime fechaServidor;
        [ObservableProperty]
        public string combinado;
        [ObservableProperty]
        public string nombreCliente;
        [ObservableProperty]
        public string nombreCentroCliente;
        [ObservableProperty]
        public double distancia;
        [ObservableProperty]
        public bool errorDistancia;
        /// <summary>
        /// An empty string means no problem was found; the finally block of GetCurrentLocation sets
        /// PermiteFichar only when this is empty, so any text placed here blocks recording.
        /// </summary>
        [ObservableProperty]
        public string mensaje = "";
        [ObservableProperty]
        public string ultimoRegistro1;
        [ObservableProperty]
        public string ultimoRegistro2;
        [ObservableProperty]
        public string tipoFichajeUltimoRegistro = "";
        /// <summary>
        /// Only written while bTipoUltimoRegistro2Cargado is false, so after the first load later
        /// reloads leave it at the first value seen.
        /// </summary>
        [ObservableProperty]
        public string tipoFichajeUltimoRegistro2 = ""; //entrada o salida --> visible
        [ObservableProperty]
        public Incidencia selectedIncidencia;
        [ObservableProperty]
        public bool marcajeConIncidencia;
        [ObservableProperty]
        public bool permiteFichar;
        [ObservableProperty]
        public bool distanciaExcedida;
        /// <summary>
        /// Address text built from the first geocoding placemark, or empty when none is found; it
        /// is sent with the record.
        /// </summary>
        private string Direccion = "";
        [ObservableProperty]
        public bool solicitudEnviada;
        [ObservableProperty]
        public bool isCheckIncidenciaVisible;
        [ObservableProperty]
        public bool isBusyObligatorio;
        /// <summary>
        /// Becomes true at the end of the first load that gets past the KO check, freezing
        /// TipoFichajeUltimoRegistro2.
        /// </summary>
        private bool bTipoUltimoRegistro2Cargado = false;
        private bool MsgGeolocalizacionMostrado = false;
        /// <summary>
        /// Must be assigned through ApplyQueryAttributes before CargaDatos or GrabarMarcaje, since
        /// both read its fields directly.
        /// </summary>
        public ContratoActivo Contrato;

        /// <summary>
        /// Invoked without a null check in CargaDatos; if unassigned, the call throws and the catch
        /// ends the load before location and incidents are refreshed.
        /// </summary>
        public Action DisplayChipValue;

        public CapturaMarcajeViewModel(IDataPresencias dataPresencias)
        {
            try
            {
                this._dataPresencias = dataPresencias;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Reads a high-accuracy position with a 5 second timeout, compares it with the work-centre
        /// coordinates and leaves the outcome in Mensaje, DistanciaExcedida, ErrorDistancia and
        /// PermiteFichar.
        /// </summary>
        public async Task GetCurrentLocation()
        {
            FuncionesGlobales fg = new FuncionesGlobales();
            Location location = null;
            try
            {
                Mensaje = "";
                Direccion = "";
                location = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(5)));

                if (location != null)
                {
                    CoordenadasMovil = new Geolocalizacion(location.Latitude, location.Longitude);
                    if (InfoFichaje != null)
                    {
                        if (InfoFichaje.Coordenadas != null)
                        {
                            //Comprobar coordenadas
                            Distancia = Math.Abs(fg.GetDistance(CoordenadasMovil.Latitud, InfoFichaje.Coordenadas.Latitud, CoordenadasMovil.Longitud, InfoFichaje.Coordenadas.Longitud));
                            // Strict comparison in the units GetDistance returns: with Metros 200,
                            // a distance of 150 is inside, while exactly 200 counts as too far.
                            if (Distancia < InfoFichaje.Metros)
                            {
                                DistanciaExcedida = false;
                                ErrorDistancia = false;
                                Mensaje = InfoFichaje.Mensaje ?? "";
                                // Even inside the allowed range a blocked centre appends text to
                                // Mensaje, which makes PermiteFichar false in the finally block.
                                if (InfoFichaje.Bloqueado)
                                {
                                    if (Mensaje != "")
                                    {
                                        Mensaje += Environment.NewLine;
                                    }
                                    Mensaje += "No se permite el fichaje. Contacta con tu delegación.";
                                }
                            }
                            else
                            {
                                // Being out of range sets a message, so recording is disabled;
                                // DistanciaExcedida lets the view tell this case from an error.
                                DistanciaExcedida = true;
                                ErrorDistancia = false;
                                Mensaje = "Estás demasiado lejos del centro de trabajo.";
                                if (InfoFichaje.Bloqueado)
                                {
                                    if (Mensaje != "")
                                    {
                                        Mensaje += Environment.NewLine;
                                    }
                                    Mensaje += "No se permite el fichaje. Contacta con tu delegación.";
                                }
                            }
                        }
                        else
                        {
                            Mensaje = "No se ha podido obtener correctamente la ubicación del centro de trabajo. Contacta con tu delegación.";
                            ErrorDistancia = true;
                            DistanciaExcedida = false;
                            PermiteFichar = false;
                        }
                    }
                    else
                    {
                        Mensaje = "No se ha podido obtener correctamente la información del centro de trabajo. Contacta con tu delegación.";
                        ErrorDistancia = true;
                        DistanciaExcedida = false;
                        PermiteFichar = false;
                    }

                    //obtenemos la dirección
                    try
                    {
                        var placemarks = await Geocoding.Default.GetPlacemarksAsync(location);
                        var placemark = placemarks?.FirstOrDefault();
                        if (placemark != null)
                        {
                            // Components are concatenated as they are, so missing parts leave
                            // empty segments between the separators.
                            Direccion = placemark.Thoroughfare + ", " + placemark.SubThoroughfare + ", " + placemark.PostalCode + " " + placemark.Locality + ", " + placemark.SubAdminArea + ", " + placemark.CountryName;
                        }
                        else
                        {
                            Direccion = "";
                        }
                    }
                    catch (Exception ex_direccion)
                    {
                        Direccion = "";
                    }
                }
                else
                {
                    // ErrorDistancia is not changed here, but the non-empty message still disables
                    // recording.
                    Mensaje = "No se ha podido obtener la localización del dispositivo.";
                    CoordenadasMovil = null;
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Mensaje = "No se ha podido obtener la ubicación del dispositivo.";
                ErrorDistancia = true;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                Mensaje = "No se permite obtener la ubicación del dispositivo.";
                ErrorDistancia = true;
            }
            catch (PermissionException pEx)
            {
                Mensaje = "No se tienen permisos para obtener la ubicación del dispositivo.";
                ErrorDistancia = true;
            }
            catch (Exception ex)
            {
                // Unlike the specific location exceptions, an unexpected error is also shown to
                // the user in an alert.
                Mensaje = "ERROR: " + ex.Message;
                await App.miMainPage.DisplayAlert("Atención", Mensaje, "Aceptar");
            }
            finally
            {
                // Final decision for every path: recording is allowed exactly when no message was
                // set above.
                PermiteFichar = Mensaje == "";
                if (location != null)
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
            }
        }
        /// <summary>
        /// With duerme true (the call after a save) IsBusy is not raised and the query is delayed
        /// by 1000 ms; the finally block clears IsBusy in both cases.
        /// </summary>
        public async Task CargaDatos(bool duerme = false)
        {
            if (duerme == false)
            {
                IsBusy = true;
            }
            InfoFichaje aux = null;
            FuncionesGlobales fg = new FuncionesGlobales();
            try
            {
                if (Incidencias != null)
                {
                    Incidencias.Clear();
                }
                SelectedIncidencia = null;
                if (duerme)
                {
                    await Task.Delay(1000);
                }
                aux = await _dataPresencias.GetInfoFichajeXCliente(App.miMainPage.SettingsService.BBDD.ToString(), Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.CentroCliente, App.miMainPage.SettingsService.Trabajador, false);
                if (aux.Mensaje != null)
                {
                    // Expects the form "KO-text" and shows only the second '-' segment, so "KO-Sin
                    // datos" shows "Sin datos" and "KO-a-b" shows "a"; the early return keeps the
                    // previous InfoFichaje.
                    if (aux.Mensaje.Contains("KO"))
                    {
                        await App.miMainPage.DisplayAlert("Atención", aux.Mensaje.Split('-')[1], "Aceptar");
                        return;
                    }
                }
                InfoFichaje = aux;
                FechaServidor = aux.FechaServidor;
                Combinado = Contrato.NombreCliente + " (" + Contrato.NombreCentroCliente + ")";
                NombreCliente = Contrato.NombreCliente;
                NombreCentroCliente = Contrato.NombreCentroCliente;
                // InfoUltimoRegistro is read as fields separated by ';': date, time, type, reason.
                // For "d;10:00;E;" UltimoRegistro1 becomes the long date plus ", 10:00", the type
                // is "E", and UltimoRegistro2 is empty.
                if (aux.InfoUltimoRegistro != "-- No disponible --")
                {
                    UltimoRegistro1 = Convert.ToDateTime(aux.InfoUltimoRegistro.Split(';')[0]).ToLongDateString() + ", " + aux.InfoUltimoRegistro.Split(';')[1];
                    TipoFichajeUltimoRegistro = aux.InfoUltimoRegistro.Split(';')[2];
                    if (bTipoUltimoRegistro2Cargado == false)
                    {
                        //la primera vez que se carga, el TipoFichajeUltimoRegistro es el mismo que el de la última fecha registrada
                        TipoFichajeUltimoRegistro2 = TipoFichajeUltimoRegistro;
                    }
                    if (aux.InfoUltimoRegistro.Split(';')[3] != "")
                    {
                        UltimoRegistro2 = "Motivo: " + aux.InfoUltimoRegistro.Split(';')[3];
                    }
                    else
                    {
                        UltimoRegistro2 = "";
                    }
                    // The incident check is offered only when the last record's type is "E".
                    if (TipoFichajeUltimoRegistro == "E")
                    {
                        IsCheckIncidenciaVisible = true;
                    }
                    else
                    {
                        IsCheckIncidenciaVisible = false;
                    }
                }
                else
                {
                    TipoFichajeUltimoRegistro = "";
                    if (bTipoUltimoRegistro2Cargado == false)
                    {
                        TipoFichajeUltimoRegistro2 = "";
                    }
                    UltimoRegistro1 = aux.InfoUltimoRegistro;
                    UltimoRegistro2 = "";
                    IsCheckIncidenciaVisible = false;
                }
                bTipoUltimoRegistro2Cargado = true;
                DisplayChipValue(); //cambiar el color del chip
                // Location is checked after InfoFichaje is assigned, because the distance test
                // reads its coordinates and range.
                await GetCurrentLocation();
                Incidencias = new ObservableCollection<Incidencia>(aux.Incidencias);
                if (Incidencias.Count > 0)
                {
                    // The placeholder has code -1, which Comprobar treats as no incident selected.
                    Incidencias.Insert(0, new Incidencia("-- Selecciona --", -1));
                    SelectedIncidencia = Incidencias[0];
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
        /// <summary>
        /// Returns an empty string when the record may be saved, otherwise the message to show; an
        /// incident is required only when MarcajeConIncidencia is set.
        /// </summary>
        private string Comprobar()
        {
            try
            {
                if (MarcajeConIncidencia == true)
                {
                    if (SelectedIncidencia == null || SelectedIncidencia.Codigo == -1)
                    {
                        return "Recuerda seleccionar una incidencia si ha marcado 'Salida con Incidencia'";
                    }
                }
                if (CoordenadasMovil == null)
                {
                    return "No se ha podido averiguar la localización del usuario, inténtalo de nuevo más tarde.";

                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "";
        }
        /// <summary>
        /// Returns true only when the server answers exactly "OK"; IsBusyObligatorio is cleared on
        /// every exit by the finally block.
        /// </summary>
        public async Task<bool> GrabarMarcaje()
        {
            string sMensaje;
            FuncionesGlobales fg = new FuncionesGlobales();
            string sInfoMovil;
            try
            {
                IsBusyObligatorio = true;
                sMensaje = Comprobar();
                if (sMensaje != "")
                {
                    IsBusyObligatorio = false;
                    await App.miMainPage.DisplayAlert("Atención", sMensaje, "Aceptar");
                    return false;
                }
                // Produces text such as "MAKER Model (v14)": upper-cased manufacturer, model and
                // OS version.
                sInfoMovil = DeviceInfo.Current.Manufacturer.ToUpper() + " " + DeviceInfo.Current.Model +
                    " (v" + DeviceInfo.Current.VersionString + ")";
                App.miMainPage.Login.TextoUltimoRegistro = null; //forzar que cambie
                // The incident code is sent only for type "S" with MarcajeConIncidencia true,
                // otherwise 0; the IP is awaited while building the arguments.
                sMensaje = await _dataPresencias.PostFichajeXCliente(App.miMainPage.SettingsService.BBDD.ToString(), Contrato.Empresa, Contrato.CentroxContra, Contrato.Cliente, Contrato.CentroCliente,
                    App.miMainPage.SettingsService.Trabajador, TipoFichaje, await fg.GetIP(), CoordenadasMovil.Latitud, CoordenadasMovil.Longitud,
                    Direccion, sInfoMovil, (TipoFichaje == "S" && MarcajeConIncidencia == true) ? SelectedIncidencia.Codigo : 0);
                // Any reply other than "OK" is treated as an error and is expected to contain a
                // '-' with the message after it.
                if (sMensaje != "OK")
                {
                    IsBusyObligatorio = false;
                    PermiteFichar = true;
                    await App.miMainPage.DisplayAlert("Atención", sMensaje.Split('-')[1], "Aceptar");
                    return false;
                }
                else
                {
                    // CargaDatos catches its own exceptions, so a successful post still returns
                    // true even if the reload fails.
                    await CargaDatos(true);
                }
                return true;

            }
            catch (Exception ex)
            {
                IsBusyObligatorio = false;
                await App.miMainPage.DisplayAlert("Atención", "Error al grabar fichaje: " + ex.Message, "Aceptar");
                return false;
            }
            finally
            {
                IsBusyObligatorio = false;
            }
        }
        /// <summary>
        /// Exposed as ContinuarCommand by the toolkit generator; it is ignored while IsBusy is set,
        /// and the pop is not awaited before the finally clears IsBusy.
        /// </summary>
        [RelayCommand]
        public void Continuar()
        {
            if (IsBusy)
                return;
            try
            {
                SolicitudEnviada = true;
                if (bVieneDeSeleccionarContra == true)
                {
                    //solo se remueve si viene de seleccionar contrato
                    Page miPag = App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2];
                    App.miMainPage.Navigation.RemovePage(miPag);
                }
                App.miMainPage.NavigationService.PopAsync();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Each key overwrites state only when present and non-null, so a missing "SELECCION"
        /// leaves the previous flag and any value other than "S" clears it.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            try
            {
                if (query.GetValueOrDefault("CONTRATO") != null)
                {
                    Contrato = (ContratoActivo)query.GetValueOrDefault("CONTRATO");
                }
                if (query.GetValueOrDefault("SELECCION") != null)
                {
                    if ((string)query.GetValueOrDefault("SELECCION") == "S")
                    {
                        bVieneDeSeleccionarContra = true;
                    }
                    else
                    {
                        bVieneDeSeleccionarContra = false;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
