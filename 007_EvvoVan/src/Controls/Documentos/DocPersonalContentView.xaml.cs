/*
 * XAML content view code-behind that only loads its markup.
 */
using EvvoVan.ViewModels.Documentos;

namespace EvvoVan.Controls.Documentos;



public partial class DocPersonalContentView : ContentView
{
    public DocPersonalContentView()
    {
        // Builds the controls declared in the paired XAML file.
        InitializeComponent();
    }

}
