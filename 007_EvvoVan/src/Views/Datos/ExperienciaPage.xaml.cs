using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Data;
using DevExpress.Maui.Controls;
using DevExpress.Maui.CollectionView;
using CommunityToolkit.Maui.Converters;
using SkiaSharp.Extended.UI.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

#if ANDROID
using Microsoft.Maui.Platform;
#endif

#if ANDROID
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using static Android.Provider.Settings;
using DevExpress.Maui.CollectionView.Editors;
using System.Drawing;
using SkiaSharp;

#endif

namespace EvvoVan.Views.Datos;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ExperienciaPage : ContentPage
{
    private CollectionView listExperienciasiOS;
    private DXCollectionView listExperienciasAndroid;
    private SimpleButton btnFlotante;
    private Label lblNuevaExperiencia;
    private ExperienciaViewModel viewModel;

    public ExperienciaPage(ExperienciaViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = this.viewModel = viewModel;
        // One list per platform, as in EstudiosPage: the other platform's list stays hidden.
        View listaOculta = DeviceInfo.Current.Platform == DevicePlatform.iOS ? listExperienciasAndroid : listExperienciasiOS;
        listaOculta.RemoveBinding(VisualElement.IsVisibleProperty);
        listaOculta.IsVisible = false;
    }

    /// <summary>
    /// Reloads on every appearance, so an experience saved or deleted on ActExperienciaPage shows
    /// on return, and closes the loading popup the profile page left open.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            viewModel.CargaDatos();
            if (App.miMainPage.popup != null)
            {
                _ = App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception)
        {
        }
    }

    private async void btnNuevaExperiencia_Clicked(object sender, EventArgs e)
    {
        try
        {
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActExperiencia.PageRoute, new Dictionary<string, object> { { "NUEVO", "S" } }, true, false);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Every card shares this handler; the card's item is the experience to edit.
    /// </summary>
    private void btnModificarExperiencia_Clicked(object sender, EventArgs e)
    {
        viewModel.AbrirExperienciaCommand.Execute(((BindableObject)sender).BindingContext as Experiencia);
    }

    private void InitializeComponent()
    {
        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

        var scroll = new ScrollView
        {
            ZIndex = 1,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };
        Grid.SetRow(scroll, 0);

        var content = new VerticalStackLayout();

        // Header shown once loading has finished
        var header = CreateHeader();
        header.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: new InvertedBoolConverter()));
        content.Children.Add(header);

        // Loading placeholder
        var loadingCard = new Frame
        {
            ZIndex = 3,
            HeightRequest = 80,
            Padding = new Thickness(0),
            Margin = new Thickness(10, -30, 5, 10),
            Content = CreateInfoLabel("Obteniendo tu experiencia...", new Thickness(5), LayoutOptions.Center)
        };
        loadingCard.SetValue(VisualElement.StyleProperty, FindResource("cardButtonStyle"));

        var loadingView = new VerticalStackLayout();
        loadingView.Children.Add(CreateHeader());
        loadingView.Children.Add(loadingCard);

        var shimmer = new ShimmerView
        {
            WaveWidth = 0.5,
            ZIndex = 3,
            WaveBackgroundOpacity = 1,
            BackgroundColor = Colors.Transparent,
            LoadingView = loadingView
        };
        Grid.SetRow(shimmer, 0);
        shimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
        shimmer.SetBinding(ShimmerView.IsLoadingProperty, new Binding("IsBusy"));
        content.Children.Add(shimmer);

        var listContainer = new VerticalStackLayout
        {
            ZIndex = 2,
            Margin = new Thickness(10, -40, 10, 0)
        };

        // Empty state
        var noDataLayout = new VerticalStackLayout();
        noDataLayout.Children.Add(new SKLottieView
        {
            RepeatCount = -1,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Source = new SKFileLottieImageSource { File = "nodata.json" },
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, 10, 10, 0)
        });
        noDataLayout.Children.Add(CreateInfoLabel("Sin datos para mostrar", new Thickness(5, -10, 5, 20), LayoutOptions.Start));

        var noDataCard = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Content = noDataLayout
        };
        noDataCard.SetValue(VisualElement.StyleProperty, FindResource("cardButtonStyle"));
        noDataCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos"));
        listContainer.Children.Add(noDataCard);

        // List used on iOS
        listExperienciasiOS = new CollectionView
        {
            StyleId = "listExperienciasiOS",
            ZIndex = 2,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(5, 5, 5, 20),
            ItemTemplate = CrearPlantillaExperiencia()
        };
        listExperienciasiOS.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        listExperienciasiOS.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ExperienciaDataCollection"));
        listContainer.Children.Add(listExperienciasiOS);

        // List used on Android
        listExperienciasAndroid = new DXCollectionView
        {
            StyleId = "listExperienciasAndroid",
            ZIndex = 2,
            IsScrollBarVisible = false,
            IsPullToRefreshEnabled = false,
            Margin = new Thickness(5, 5, 5, 20),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Fill,
            ItemTemplate = CrearPlantillaExperiencia()
        };
        listExperienciasAndroid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new InvertedBoolConverter()));
        listExperienciasAndroid.SetBinding(DXCollectionView.ItemsSourceProperty, new Binding("ExperienciaDataCollection"));
        listContainer.Children.Add(listExperienciasAndroid);

        content.Children.Add(listContainer);
        scroll.Content = content;
        grid.Children.Add(scroll);

        // Floating "new experience" button
        lblNuevaExperiencia = new Label
        {
            StyleId = "lblNuevaExperiencia",
            Text = "Nueva Experiencia",
            FontSize = 12,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3)
        };
        lblNuevaExperiencia.SetValue(Label.TextColorProperty, FindResource("White"));

        var buttonContent = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        buttonContent.Children.Add(new Image
        {
            Source = ImageSource.FromFile("add.png"),
            HeightRequest = 20
        });
        buttonContent.Children.Add(lblNuevaExperiencia);

        btnFlotante = new SimpleButton
        {
            StyleId = "btnFlotante",
            CornerRadius = new CornerRadius(2),
            ShowShadow = false,
            HeightRequest = 50,
            WidthRequest = 180,
            Content = buttonContent
        };
        btnFlotante.Clicked += btnNuevaExperiencia_Clicked;

        var buttonFrame = new Frame
        {
            ZIndex = 3,
            Margin = new Thickness(25, 25, 20, 25),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            Padding = new Thickness(5),
            CornerRadius = 30,
            HeightRequest = 50,
            WidthRequest = 180,
            Content = btnFlotante
        };
        buttonFrame.SetValue(VisualElement.StyleProperty, FindResource("cardButtonStyle"));
        buttonFrame.SetValue(Microsoft.Maui.Controls.Frame.BorderColorProperty, FindResource("Primary"));
        buttonFrame.SetValue(VisualElement.BackgroundColorProperty, FindResource("Primary"));
        Grid.SetRow(buttonFrame, 1);
        grid.Children.Add(buttonFrame);

        Content = grid;
    }

    private Frame CreateHeader()
    {
        var titles = new VerticalStackLayout();
        titles.Children.Add(new Label
        {
            Text = "Revisa tus datos",
            TextColor = Colors.White,
            FontSize = 18,
            FontFamily = "RobotoBold",
            HorizontalOptions = LayoutOptions.Center
        });
        titles.Children.Add(new Label
        {
            Text = "¿Tienes tu experiencia actualizada?",
            TextColor = Colors.White,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center
        });

        var header = new Frame
        {
            ZIndex = 1,
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 120,
            CornerRadius = 20,
            Margin = new Thickness(-5, -10, -5, 0),
            Content = titles
        };
        header.SetValue(VisualElement.BackgroundColorProperty, FindResource("Primary"));
        Grid.SetRow(header, 0);
        Grid.SetRowSpan(header, 2);
        return header;
    }

    private Label CreateInfoLabel(string text, Thickness margin, LayoutOptions verticalOptions)
    {
        var label = new Label
        {
            Margin = margin,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = verticalOptions,
            HorizontalTextAlignment = TextAlignment.Start,
            FontFamily = "RobotoLight",
            FontSize = 14,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Text = text
        };
        label.SetValue(Label.TextColorProperty, FindResource("Secondary"));
        return label;
    }

    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        var app = Microsoft.Maui.Controls.Application.Current;
        if (app != null && app.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
