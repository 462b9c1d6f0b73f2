using AppWebPeldeZaEspecialistasETT.Models.FilesModels;
using AppWebPeldeZaEspecialistasETT.Resources.Languages;
using AppWebPeldeZaEspecialistasETT.Services;
using AppWebPeldeZaEspecialistasETT.Services.CommonServices;
using AppWebPeldeZaEspecialistasETT.Services.ControlsServices;
using AppWebPeldeZaEspecialistasETT.Utilities;
using AppWebPeldeZaEspecialistasETT.ViewModels.CustomModels;
using AppWebPeldeZaEspecialistasETT.Views.CustomComponents.CardView;
using Plugin.LocalNotification;

namespace EvvoVan.Views.Ofertas;

public partial class OfertasEmpleoPage : ContentPage
{
}
