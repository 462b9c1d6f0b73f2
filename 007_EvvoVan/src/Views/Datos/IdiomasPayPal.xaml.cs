/*
 * Builds the languages page in code, switching between a loading shimmer, an empty-state card and
 * two item lists by binding their visibility to IsBusy and NoHayDatos.
 */
namespace EvvoVan.Views.Datos;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

public partial class IdiomasPage : ContentPage
{
    /// <summary>
    /// The local Resource helper checks the page's own resources first, then falls back to the
    /// application's resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(listIdiomasiOS))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(listIdiomasAndroid))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(btnNuevoIdioma))]
    private void InitializeComponent()
    {
        var nameScope = global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new global::Microsoft.Maui.Controls.Internals.NameScope();
        global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);

        var rootGrid = new Grid();
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

        var scrollView = new ScrollView { ZIndex = 1 };
        Grid.SetRow(scrollView, 0);

        var pageContent = new VerticalStackLayout();

        // Header shown once the data has loaded
        var headerFrame = BuildHeaderFrame();
        headerFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter()));
        pageContent.Children.Add(headerFrame);

        // Shimmer shown while the data is loading
        var shimmer = new global::DevExpress.Maui.Controls.ShimmerView
        {
            ZIndex = 3,
            BackgroundColor = Colors.Transparent,
        };
        shimmer.SetValue(global::DevExpress.Maui.Controls.ShimmerView.WaveWidthProperty, 0.5);
        shimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
        Grid.SetRow(shimmer, 0);
        shimmer.SetBinding(global::DevExpress.Maui.Controls.ShimmerView.IsLoadingProperty, new Binding("IsBusy"));
        shimmer.SetValue(global::DevExpress.Maui.Controls.ShimmerView.WaveBackgroundOpacityProperty, 1d);

        var loadingLayout = new VerticalStackLayout { ZIndex = 3 };
        loadingLayout.Children.Add(BuildHeaderFrame());

        var loadingFrame = new Frame
        {
            ZIndex = 3,
            HeightRequest = 80,
            Padding = new Thickness(0),
            Margin = new Thickness(10, -30, 5, 10),
        };
        loadingFrame.SetValue(VisualElement.StyleProperty, Resource("cardButtonStyle"));
        loadingFrame.Content = BuildMessageLabel("Obteniendo tus idiomas...", new Thickness(5), LayoutOptions.Center);
        loadingLayout.Children.Add(loadingFrame);

        shimmer.SetValue(global::DevExpress.Maui.Controls.ShimmerView.LoadingViewProperty, loadingLayout);
        pageContent.Children.Add(shimmer);

        // Languages list and empty state
        var listLayout = new VerticalStackLayout
        {
            ZIndex = 2,
            Margin = new Thickness(10, -40, 10, 0),
        };

        var emptyFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
        };
        emptyFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos"));
        emptyFrame.SetValue(VisualElement.StyleProperty, Resource("cardButtonStyle"));

        var emptyContent = new VerticalStackLayout();
        var noDataAnimation = new global::SkiaSharp.Extended.UI.Controls.SKLottieView
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HeightRequest = 100,
            WidthRequest = 100,
            Margin = new Thickness(10, 10, 10, 0),
        };
        noDataAnimation.SetValue(global::SkiaSharp.Extended.UI.Controls.SKLottieView.RepeatCountProperty, -1);
        noDataAnimation.SetValue(global::SkiaSharp.Extended.UI.Controls.SKLottieView.SourceProperty, new global::SkiaSharp.Extended.UI.Controls.Converters.SKLottieImageSourceConverter().ConvertFromInvariantString("nodata.json"));
        emptyContent.Children.Add(noDataAnimation);
        emptyContent.Children.Add(BuildMessageLabel("Sin datos para mostrar", new Thickness(5, -10, 5, 20), LayoutOptions.Start));
        emptyFrame.Content = emptyContent;
        listLayout.Children.Add(emptyFrame);

        listIdiomasiOS = new CollectionView
        {
            StyleId = "listIdiomasiOS",
            ZIndex = 2,
            Margin = new Thickness(5, 5, 5, 10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Fill,
        };
        nameScope.RegisterName("listIdiomasiOS", listIdiomasiOS);
        listIdiomasiOS.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter()));
        listIdiomasiOS.SetBinding(ItemsView.ItemsSourceProperty, new Binding("IdiomasDataCollection"));
        listIdiomasiOS.SetValue(ItemsView.ItemTemplateProperty, CrearPlantillaIdioma());
        listLayout.Children.Add(listIdiomasiOS);

        listIdiomasAndroid = new global::DevExpress.Maui.CollectionView.DXCollectionView
        {
            StyleId = "listIdiomasAndroid",
            ZIndex = 2,
            Margin = new Thickness(5, 5, 5, 10),
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalOptions = LayoutOptions.Fill,
        };
        nameScope.RegisterName("listIdiomasAndroid", listIdiomasAndroid);
        listIdiomasAndroid.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoHayDatos", converter: new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter()));
        listIdiomasAndroid.SetValue(global::DevExpress.Maui.CollectionView.DXCollectionView.IsScrollBarVisibleProperty, false);
        listIdiomasAndroid.SetValue(global::DevExpress.Maui.CollectionView.DXCollectionView.IsPullToRefreshEnabledProperty, false);
        listIdiomasAndroid.SetBinding(global::DevExpress.Maui.CollectionView.DXCollectionView.ItemsSourceProperty, new Binding("IdiomasDataCollection"));
        listIdiomasAndroid.SetValue(global::DevExpress.Maui.CollectionView.DXCollectionView.ItemTemplateProperty, CrearPlantillaIdioma());
        listLayout.Children.Add(listIdiomasAndroid);

        pageContent.Children.Add(listLayout);
        scrollView.Content = pageContent;
        rootGrid.Children.Add(scrollView);

        // "Agregar Idioma" button
        var nuevoIdiomaFrame = new Frame
        {
            ZIndex = 3,
            Padding = new Thickness(0),
            Margin = new Thickness(25),
            WidthRequest = 155,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            CornerRadius = 30,
            HeightRequest = 50,
        };
        nuevoIdiomaFrame.SetValue(VisualElement.StyleProperty, Resource("cardButtonStyle"));
        nuevoIdiomaFrame.SetValue(Microsoft.Maui.Controls.Frame.BorderColorProperty, Resource("Primary"));
        nuevoIdiomaFrame.SetValue(VisualElement.BackgroundColorProperty, Resource("Primary"));
        Grid.SetRow(nuevoIdiomaFrame, 1);

        btnNuevoIdioma = new global::DevExpress.Maui.Controls.SimpleButton
        {
            StyleId = "btnNuevoIdioma",
            HeightRequest = 50,
            WidthRequest = 155,
        };
        nameScope.RegisterName("btnNuevoIdioma", btnNuevoIdioma);
        btnNuevoIdioma.SetValue(global::DevExpress.Maui.Controls.SimpleButton.BorderColorProperty, Resource("Primary"));
        btnNuevoIdioma.SetValue(global::DevExpress.Maui.Controls.SimpleButton.BorderThicknessProperty, 1d);
        btnNuevoIdioma.SetValue(global::DevExpress.Maui.Controls.SimpleButton.CornerRadiusProperty, new CornerRadius(2));
        btnNuevoIdioma.SetValue(global::DevExpress.Maui.Controls.SimpleButton.ShowShadowProperty, false);
        btnNuevoIdioma.Clicked += btnNuevoIdioma_Clicked;

        var buttonContent = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
        buttonContent.Children.Add(new Image
        {
            Source = ImageSource.FromFile("add.png"),
            HeightRequest = 20,
        });
        var addLabel = new Label
        {
            Text = "Agregar Idioma",
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3),
        };
        addLabel.SetValue(Label.TextColorProperty, Resource("White"));
        buttonContent.Children.Add(addLabel);

        btnNuevoIdioma.SetValue(global::DevExpress.Maui.Controls.SimpleButton.ContentProperty, buttonContent);
        nuevoIdiomaFrame.Content = btnNuevoIdioma;
        rootGrid.Children.Add(nuevoIdiomaFrame);

        // Badge with the total of languages
        var totalFrame = new Frame
        {
            ZIndex = 3,
            Margin = new Thickness(25, 80),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            Padding = new Thickness(0),
            CornerRadius = 90,
            HeightRequest = 30,
            WidthRequest = 90,
        };
        totalFrame.SetValue(VisualElement.StyleProperty, Resource("cardButtonStyle"));
        Grid.SetRow(totalFrame, 1);
        totalFrame.SetValue(Microsoft.Maui.Controls.Frame.BorderColorProperty, Resource("Secondary"));
        totalFrame.SetValue(VisualElement.BackgroundColorProperty, Resource("Secondary"));

        var hideWhenEmpty = new DataTrigger(typeof(Frame))
        {
            Binding = new Binding("IdiomasTotales"),
            Value = "",
        };
        hideWhenEmpty.Setters.Add(new Setter
        {
            Property = VisualElement.IsVisibleProperty,
            Value = false,
        });
        totalFrame.Triggers.Add(hideWhenEmpty);

        var totalLabel = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3),
        };
        totalLabel.SetBinding(Label.TextProperty, new Binding("IdiomasTotales"));
        totalLabel.SetValue(Label.TextColorProperty, Resource("White"));
        totalFrame.Content = totalLabel;
        rootGrid.Children.Add(totalFrame);

        Content = rootGrid;

        object Resource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key];

        Frame BuildHeaderFrame()
        {
            var frame = new Frame
            {
                ZIndex = 1,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 120,
                CornerRadius = 20,
                Margin = new Thickness(-5, -10, -5, 0),
            };
            frame.SetValue(VisualElement.BackgroundColorProperty, Resource("Primary"));
            Grid.SetRow(frame, 0);
            Grid.SetRowSpan(frame, 2);

            var layout = new VerticalStackLayout();
            layout.Children.Add(new Label
            {
                Text = "Revisa tus datos",
                TextColor = Colors.White,
                FontSize = 18,
                FontFamily = "RobotoBold",
                HorizontalOptions = LayoutOptions.Center,
            });
            layout.Children.Add(new Label
            {
                Text = "¿Has aprendido un nuevo idioma?",
                TextColor = Colors.White,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
            });
            frame.Content = layout;
            return frame;
        }

        Label BuildMessageLabel(string text, Thickness margin, LayoutOptions verticalOptions)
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
                Text = text,
            };
            label.SetValue(Label.TextColorProperty, Resource("Secondary"));
            return label;
        }
    }
}
