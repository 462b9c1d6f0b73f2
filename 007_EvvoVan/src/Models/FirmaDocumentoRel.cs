/*
 * Describes one related document row and works out its display colour on each read of
 * BackgroundColor from the app-wide AsistenteFirma settings, reached through
 * App.miMainPage.SettingsService and keyed on the Estado string.
 */
using System;


namespace EvvoVan.Models
{
    public class FirmaDocumentoRel
    {
        public string Tipo { get; set; }

        public string NombreTipo { get; set; }

        public string IdDoc { get; set; }

        public int NumDoc { get; set; }

        public string Descripcion { get; set; }

        public DateTime FechaVisualizado { get; set; }

        public string Estado { get; set; }

        public string EstadoPersonalizado { get; set; }

        public DateTime FechaEstado { get; set; }

        public string Observaciones { get; set; }

        public string Mensaje { get; set; }

        public bool PinEnviadoUltimos30Minutos { get; set; }

        public string MensajeDocumentosFirmados { get; set; }


        private string _BackgroundColor { get; set; }
        public string BackgroundColor
        {
            get
            {
                // The null check comes first so Activo is never read on a missing settings object;
                // when the settings are missing or inactive, every row gets white.
                if (App.miMainPage.SettingsService.AsistenteFirma != null && App.miMainPage.SettingsService.AsistenteFirma.Activo)
                {
                    // Matching is exact and case-sensitive: "Aceptado" and "Rechazado" get their
                    // configured colours, while any other value, null included, falls to the
                    // pending colour.
                    switch (Estado)
                    {
                        case "Aceptado":
                            _BackgroundColor = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelAceptadoColor;
                            break;
                        case "Rechazado":
                            _BackgroundColor = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelRechazadoColor;
                            break;
                        default:
                            _BackgroundColor = App.miMainPage.SettingsService.AsistenteFirma.FirmaDocsRelPendienteColor;
                            break;
                    }
                }
                else
                    _BackgroundColor = "#FFFFFF";

                return _BackgroundColor;
            }
            set { _BackgroundColor = value; }
        }


    }
}
