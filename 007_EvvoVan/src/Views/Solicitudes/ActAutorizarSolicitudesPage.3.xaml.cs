using DevExpress.Maui.CollectionView;
using EvvoVan.ViewModels;
using EvvoVan.Models;
using EvvoVan.Helpers;
using SkiaSharp;
using DevExpress.Maui.Core;
using static Microsoft.Maui.ApplicationModel.Permissions;
using DevExpress.Maui.Editors;

namespace EvvoVan.Views.Solicitudes;

[QueryProperty(nameof(Origen), "Origen")]
public partial class ActAutorizarSolicitudesPage : ContentPage, IQueryAttributable {
}
