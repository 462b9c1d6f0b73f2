using DevExpress.Maui.Editors;
using EvvoVan.Models;
using EvvoVan.Helpers;
using System.Text.Json.Serialization;
using EvvoVan.Services;
using EvvoVan.Views.RegistroHoras;
using System.Text.Json;
using System.Net.Http;

namespace EvvoVan.Views.RegistroHoras;

public partial class PresConsultaMarcajesPage : ContentPage
{
    private sealed partial class ex
    {
    }
}
