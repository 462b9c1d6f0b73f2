/*
 * Builds, in code, the card template for each item of the page's video collection view: a framed
 * button holding an icon beside two stacked labels bound to the item's Titulo and TextoVisualizado
 * properties. Styles and colors come from FindResource, which looks in page resources before
 * application resources. Every card's button raises the same btnReproducir_Clicked handler, with
 * that card's button as sender.
 */
namespace EvvoVan.Views.Videos;
using DevExpress.Maui.Controls;
public partial class VideosPage : ContentPage
{
    public VideosPage()
    {
        InitializeComponent();
        // The factory runs once per realized item, so each card gets its own controls and its own
        // handler subscription, and its bindings resolve against that item.
        collectionViewVideos.ItemTemplate = new DataTemplate(() =>
        {
            // Zero padding lets the button fill the frame edge to edge, and the 5-unit margin
            // spaces neighbouring cards.
            Frame frame = new Frame
            {
                Style = (Style)FindResource("cardButtonStyle"),
                Padding = new Thickness(0),
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            SimpleButton button = new SimpleButton()
            {
                CornerRadius = 10,
                Padding = new Thickness(10, 10, 10, 10),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            button.Clicked += btnReproducir_Clicked;

            HorizontalStackLayout horz = new HorizontalStackLayout();

            Image img = new Image
            {
                Source = ImageSource.FromFile("videoplaylist.png"),
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };
            horz.Children.Add(img);

            VerticalStackLayout vert = new VerticalStackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // One line with tail truncation keeps every card's title row the same height however
            // long the title is.
            Label lblTitulo = new Label
            {
                Margin = new Thickness(0, 5, 0, 10),
                TextColor = (Color)FindResource("Secondary"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };

            lblTitulo.SetBinding(Label.TextProperty, "Titulo");
            vert.Children.Add(lblTitulo);

            // The -10 top margin cancels the title's 10-unit bottom margin, so this line sits
            // directly under the title.
            Label lblDestacado = new Label
            {
                TextColor = (Color)FindResource("Gray400"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, -10, 0, 5),
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };

            lblDestacado.SetBinding(Label.TextProperty, new Binding("TextoVisualizado", stringFormat: "{0}"));

            // When TextoVisualizado is exactly "Pendiente de visualizar" the label turns
            // IndianRed. Any other value keeps the Gray400 color, and the color reverts if the
            // value later changes.
            DataTrigger trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("TextoVisualizado"),
                Value = "Pendiente de visualizar"
            };

            trigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = Colors.IndianRed
            });

            lblDestacado.Triggers.Add(trigger);
            vert.Children.Add(lblDestacado);

            horz.Children.Add(vert);
            // The layers are assembled from the inside out, so the frame returned below is the
            // item's root.
            button.Content = horz;
            frame.Content = button;

            return frame;
        });
    }

    /// <summary>
    /// Returns null when neither dictionary has the key, and callers then assign that null to the
    /// property.
    /// </summary>
    private object FindResource(string key)
    {
        // The page is checked first, so a page-level key overrides an application-wide one with
        // the same name.
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
