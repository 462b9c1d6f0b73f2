/*
 * Builds the page from its XAML and makes the injected IRPFVM both its binding context and its
 * viewModel field.
 */
using EvvoVan.ViewModels;
using System.Net.Mime;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using DevExpress.Maui.Editors;
using EvvoVan.Services;
using EvvoVan.Views.AyudaPages;

namespace EvvoVan.Views.Datos
{
	public partial class DatosIRPFPage : ContentPage, IQueryAttributable
	{
		public DatosIRPFPage(IRPFVM _viewModel)
		{
			InitializeComponent();

			// Assigned after InitializeComponent, so the elements created from XAML exist and pick
			// up this view model.
			BindingContext = viewModel = _viewModel;
		}
	}
}
