using EvvoVan.Views.Notificaciones;

namespace EvvoVan.Controls.SMS
{
    /// <summary>
    /// Picks the bubble of a chat message: the worker's own messages (Emisor "TRABAJADOR") take
    /// SenderMessageTemplate, the company's ReceiverMessageTemplate.
    /// </summary>
    public class MyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SenderMessageTemplate { get; set; }
        public DataTemplate ReceiverMessageTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return ((Models.CustomModels.SMS)item).Emisor == "TRABAJADOR" ? SenderMessageTemplate : ReceiverMessageTemplate;
        }
    }

    /// <summary>
    /// Bubble of a message the worker sent: the text and its date and time, on the left.
    /// </summary>
    internal sealed class SenderMessageItemTemplateLoader
    {
        internal NotificacionesChatPage root;

        internal object LoadDataTemplate()
        {
            var texto = new Label { FontSize = 12, Margin = new Thickness(5), Padding = new Thickness(5) };
            texto.SetBinding(Label.TextProperty, "TextoExtendido");

            var fecha = new Label { FontSize = 10, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(10, 0, 10, 10) };
            fecha.SetBinding(Label.TextProperty, new Binding("Fecha", stringFormat: "{0:dd/MM/yyyy HH:mm}"));

            var burbuja = new Grid { Margin = new Thickness(8), Padding = new Thickness(5), ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(new GridLength(60)) } };
            burbuja.Add(new VerticalStackLayout { Children = { texto, fecha } }, 0);
            return burbuja;
        }
    }

    /// <summary>
    /// Bubble of a message from the company: ReceiverChatContentView.
    /// </summary>
    internal sealed class ReceiverMessageItemTemplateLoader
    {
        internal NotificacionesChatPage root;

        internal object LoadDataTemplate()
        {
            return new ReceiverChatContentView();
        }
    }
}
