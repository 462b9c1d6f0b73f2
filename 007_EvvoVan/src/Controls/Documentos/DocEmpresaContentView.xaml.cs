/*
 * Content view code-behind that only loads its XAML-defined layout.
 */
namespace EvvoVan.Controls.Documentos;
using EvvoVan.ViewModels.Documentos;

public partial class DocEmpresaContentView : ContentView
{
	public DocEmpresaContentView()
	{
		// Without this call, the XAML-declared child controls are never created.
		InitializeComponent();
	}
}
