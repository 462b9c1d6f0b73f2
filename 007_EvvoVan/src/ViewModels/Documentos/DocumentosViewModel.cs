/*
 * Decides once, at construction, which document sections the view shows, reading flags from the
 * settings service on App.miMainPage and exposing them as observable booleans for binding. Each
 * section needs both HayDocumentos and HayDocumentosTrabajador true, and the settings can hide
 * payslips or the certificate on their own.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvvoVan.Views;
using System;
using CommunityToolkit.Maui.Core.Extensions;
using EvvoVan.Views.Documentos;
using EvvoVan.ViewModels.Base;
using EvvoVan.Controls;

namespace EvvoVan.ViewModels.Documentos
{
    public partial class DocumentosViewModel : Base.ViewModelBase
    {
        public DocumentosViewModel()
        {
            // If reading settings throws, flags set before the failure keep their values and the
            // rest stay false.
            try
            {
                HayNominas = App.miMainPage.SettingsService.HayDocumentos == true && App.miMainPage.SettingsService.HayDocumentosTrabajador == true && App.miMainPage.SettingsService.OcultarNominas == false;
                HayCertificado = App.miMainPage.SettingsService.HayDocumentos == true && App.miMainPage.SettingsService.HayDocumentosTrabajador == true && App.miMainPage.SettingsService.OcultarCertificado == false;
                HayEmpresaDocs = App.miMainPage.SettingsService.HayDocumentos == true && App.miMainPage.SettingsService.HayDocumentosTrabajador == true;
                // Own documents also appear, even with document flags off, when Particularidades
                // upper-cased equals this value.
                HayMisDocs = (App.miMainPage.SettingsService.HayDocumentos == true && App.miMainPage.SettingsService.HayDocumentosTrabajador == true)||  (App.miMainPage.SettingsService.Particularidades.ToUpper() == "IXRELIN");

            }
            catch (Exception ex)
            {
            }
           
        }

        /// <summary>
        /// The toolkit generates a notifying HayNominas property from this field; the constructor
        /// assigns through it.
        /// </summary>
        [ObservableProperty]
        public bool hayNominas;
        [ObservableProperty]
        public bool hayCertificado;
        [ObservableProperty]
        public bool hayEmpresaDocs;
        [ObservableProperty]
        public bool hayMisDocs;
    }
}
