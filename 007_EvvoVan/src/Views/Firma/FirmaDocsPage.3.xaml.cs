/*
 * Builds the page by loading its XAML-defined layout, with no other logic.
 */
using EvvoVan.ViewModels.Firma;
using EvvoVan.Controls;
using DevExpress.Maui.Controls;

namespace EvvoVan.Views.Firma;

public partial class FirmaDocsPage : ContentPage
{
	public FirmaDocsPage()
	{
		InitializeComponent();
	}
}
