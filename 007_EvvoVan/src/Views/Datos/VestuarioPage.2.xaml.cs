/*
 * A MAUI content page whose constructor builds its XAML-defined layout; showing the page runs no
 * code of its own.
 */
using EvvoVan.Models;
using CommunityToolkit.Maui.Views;
using DevExpress.ClipboardSource.SpreadsheetML;
using DevExpress.Maui.CollectionView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvvoVan.Views.Datos;

public partial class VestuarioPage : ContentPage
{
    int xx = 0;

    /// <summary>
    /// These hide VisualElement's inherited Width and Height, so reads through a VestuarioPage
    /// reference return these settable values, not the laid-out size.
    /// </summary>
    public double Width { get; set; }
    public double Height { get; set; }
    public VestuarioPage()
	{
		InitializeComponent();
    }  

    /// <summary>
    /// MAUI calls this each time the page becomes visible, not only the first time.
    /// </summary>
    protected override async void OnAppearing()
    {
    }


}
