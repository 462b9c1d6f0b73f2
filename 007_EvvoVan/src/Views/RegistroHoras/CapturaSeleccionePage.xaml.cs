/*
 * Builds this page's layout in code and casts its binding context to CapturaSeleccioneViewModel.
 * Bindings read that view model by name: IsBusy opens a loading popup, Subtitulo fills the header,
 * ContratoCollection feeds both list views, and NoHayDatos hides the lists and shows an
 * empty-state card. When the DevExpress list loads, it scrolls to the view model's CurrentItem.
 */
using Microsoft.Maui.Controls;
using System;
using EvvoVan.ViewModels.RegistroHoras;
using System.Linq;
using EvvoVan.Models;
using System.Collections.Generic;
using System.Web;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Converters;
using DevExpress.Maui.Controls;
using DevExpress.Maui.CollectionView;
using SkiaSharp.Extended.UI.Controls;
namespace EvvoVan.Views.RegistroHoras;

public partial class CapturaSeleccionePage : ContentPage, IQueryAttributable
{
    private DXPopup popUpCargando;
    private CollectionView collectionViewiOS;
    private DXCollectionView collectionViewAndroid;

    public CapturaSeleccionePage()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        var lottieCargando = new SKLottieView
        {
            RepeatCount = -1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Source = new SKFileLottieImageSource { File = "uploading.json" },
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, -10, 10, 0)
        };
        Grid.SetColumn(lottieCargando, 0);
        Grid.SetColumnSpan(lottieCargando, 2);

        var labelCargando = new Label
        {
            TextColor = (Color)Application.Current.Resources["Secondary"],
            Margin = new Thickness(5, -15, 5, 0),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            FontFamily = "RobotoLight",
            FontSize = 14,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Text = "Un segundo..."
        };

        popUpCargando = new DXPopup();
        popUpCargando.SetBinding(DXPopup.IsOpenProperty, "IsBusy");
        popUpCargando.Closing += popUpCargando_Closing;
        popUpCargando.CloseOnScrimTap = false;
        popUpCargando.HorizontalOptions = LayoutOptions.FillAndExpand;
        popUpCargando.CornerRadius = new CornerRadius(20);
        popUpCargando.BackgroundColor = Colors.White;
        popUpCargando.VerticalAlignment = PopupVerticalAlignment.Bottom;
        popUpCargando.AllowScrim = true;
        popUpCargando.AllowShadow = true;
        popUpCargando.Margin = new Thickness(10);
        popUpCargando.Content = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(10),
            Padding = new Thickness(10),
            Children = { lottieCargando, labelCargando }
        };

        var labelSubtitulo = new Label
        {
            TextColor = Colors.White,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center
        };
        labelSubtitulo.SetBinding(Label.TextProperty, "Subtitulo");

        var frameEncabezado = new Frame
        {
            BackgroundColor = (Color)Application.Current.Resources["Primary"],
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 90,
            CornerRadius = 20,
            Margin = new Thickness(-5, -10, -2, 0),
            Content = new VerticalStackLayout
            {
                Children =
                {
                    new Label
                    {
                        Text = "Centro de Trabajo",
                        TextColor = Colors.White,
                        FontSize = 18,
                        FontFamily = "RobotoBold",
                        HorizontalOptions = LayoutOptions.Center
                    },
                    labelSubtitulo
                }
            }
        };

        collectionViewiOS = new CollectionView();
        collectionViewiOS.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        collectionViewiOS.Margin = new Thickness(5, 5, 5, 0);
        collectionViewiOS.HorizontalOptions = LayoutOptions.FillAndExpand;
        collectionViewiOS.VerticalOptions = LayoutOptions.FillAndExpand;
        collectionViewiOS.SetBinding(ItemsView.ItemsSourceProperty, "ContratoCollection");
        collectionViewiOS.ItemTemplate = new DataTemplate(CrearPlantillaContrato);

        collectionViewAndroid = new DXCollectionView();
        collectionViewAndroid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        collectionViewAndroid.Loaded += DXCollectionView_Loaded;
        collectionViewAndroid.IsScrollBarVisible = false;
        collectionViewAndroid.IsPullToRefreshEnabled = false;
        collectionViewAndroid.Margin = new Thickness(5, 5, 5, 0);
        collectionViewAndroid.HorizontalOptions = LayoutOptions.StartAndExpand;
        collectionViewAndroid.VerticalOptions = LayoutOptions.Fill;
        collectionViewAndroid.SetBinding(DXCollectionView.ItemsSourceProperty, "ContratoCollection");
        collectionViewAndroid.ItemTemplate = new DataTemplate(CrearPlantillaContrato);

        var frameSinDatos = new Frame();
        frameSinDatos.SetBinding(VisualElement.IsVisibleProperty, "NoHayDatos");
        frameSinDatos.Style = (Style)Application.Current.Resources["cardButtonStyle"];
        frameSinDatos.Padding = new Thickness(0);
        frameSinDatos.Margin = new Thickness(5);
        frameSinDatos.HorizontalOptions = LayoutOptions.Fill;
        frameSinDatos.VerticalOptions = LayoutOptions.Fill;
        frameSinDatos.Content = new VerticalStackLayout
        {
            Children =
            {
                new SKLottieView
                {
                    RepeatCount = -1,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Source = new SKFileLottieImageSource { File = "nodata.json" },
                    HeightRequest = 100,
                    WidthRequest = 100,
                    Margin = new Thickness(10, 10, 10, 0)
                },
                new Label
                {
                    TextColor = (Color)Application.Current.Resources["Secondary"],
                    Margin = new Thickness(5, -10, 5, 20),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontFamily = "RobotoLight",
                    FontSize = 14,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    Text = "Sin datos para mostrar"
                }
            }
        };

        var contenido = new VerticalStackLayout
        {
            Margin = new Thickness(10, -25, 10, 0),
            Children = { collectionViewiOS, collectionViewAndroid, frameSinDatos }
        };

        Content = new ScrollView
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { popUpCargando, frameEncabezado, contenido }
            }
        };
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The contracts and the kind of capture (CONTRATOS, TIPO) are the view model's to read.
        ((CapturaSeleccioneViewModel)BindingContext).ApplyQueryAttributes(query);
    }

    public void DXCollectionView_Loaded(object sender, EventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            if (MainThread.IsMainThread)
            {
                if (!Dispatcher.IsDispatchRequired)
                {
                    // Puts CurrentItem at the top of the list without animation, then focuses the
                    // list.
                    collectionViewAndroid.ScrollToItem(((CapturaSeleccioneViewModel)BindingContext).CurrentItem, DevExpress.Maui.CollectionView.CollectionViewScrollLocation.Start, false);
                    collectionViewAndroid.Focus();
                }
            }
        });
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // While IsBusy is true, each attempt to close the popup is cancelled.
        e.Cancel = ((CapturaSeleccioneViewModel)BindingContext).IsBusy;
    }
}
