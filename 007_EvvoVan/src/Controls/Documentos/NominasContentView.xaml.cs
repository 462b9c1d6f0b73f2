/*
 * Code-behind that gives a MAUI ContentView its layout from XAML.
 */
namespace EvvoVan.Controls.Documentos {
    public partial class NominasContentView : Microsoft.Maui.Controls.ContentView {
        public NominasContentView() {
            // Builds the view's elements from its XAML markup.
            InitializeComponent();
        }
    }
}
