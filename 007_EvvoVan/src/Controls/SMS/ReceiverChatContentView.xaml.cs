/*
 * Defines a MAUI content view whose layout comes from XAML compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace EvvoVan.Controls.SMS;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReceiverChatContentView : ContentView
{
	/// <summary>
	/// InitializeComponent builds the XAML-declared children; without it the view renders empty.
	/// </summary>
	public ReceiverChatContentView() => this.InitializeComponent();
}
