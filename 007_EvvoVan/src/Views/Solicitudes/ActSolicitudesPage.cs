#pragma warning disable CS0105
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels;
using EvvoVan.ViewModels.Solicitudes;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Controls.Internal;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml;
using SkiaSharp.Extended.UI.Controls;
using EvvoVan.Controls;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp.Views.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Alerts;
using DevExpress.Maui.Core.Widget.Themes;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
namespace EvvoVan.Views.Solicitudes;
public partial class ActSolicitudesPage : ContentPage, IQueryAttributable
{
	private ActSolicitudesVacacionesViewModel viewModel;
	public ActSolicitudesPage(ActSolicitudesVacacionesViewModel viewModel)
	{
		try
		{
			InitializeComponent();
			BindingContext = this.viewModel = viewModel;
		}
		catch (Exception)
		{
		}
	}
	private async void Label_Loaded(object sender, EventArgs e)
	{
		try
		{
			if (viewModel != null && !viewModel.bSePidioFoto)
			{
				_ = Task.Run(() => viewModel.CargaDatos());
				if (viewModel.Insert && viewModel.bEliminarPageAnterior)
				{
					App.miMainPage.Navigation.RemovePage(App.miMainPage.Navigation.NavigationStack[App.miMainPage.Navigation.NavigationStack.Count - 2]);
					viewModel.bEliminarPageAnterior = false;
				}
			}
			viewModel.bSePidioFoto = false;
		}
		catch (Exception)
		{
		}
	}

	void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
	{
		try
		{
			if (query != null)
			{
				if (query.ContainsKey("SOLICITUD"))
				{
					viewModel.Solicitud = (SolicitudVacaciones)CastHelper.GetValueOrDefault<string, object>(query, "SOLICITUD");
					if (viewModel.Solicitud.FechaInicio == DateTime.MinValue)
					{
						viewModel.Solicitud.FechaInicio = null;
					}
					if (viewModel.Solicitud.FechaFin == DateTime.MinValue)
					{
						viewModel.Solicitud.FechaFin = null;
					}
				}
				else
				{
					Title = "Nueva solicitud";
					viewModel.Solicitud = new SolicitudVacaciones
					{
						Empresa = Convert.ToInt32(CastHelper.GetValueOrDefault<string, object>(query, "EMPRESA")),
						Centro = Convert.ToInt32(CastHelper.GetValueOrDefault<string, object>(query, "SUCURSAL")),
						Contrato = Convert.ToInt32(CastHelper.GetValueOrDefault<string, object>(query, "CONTRATO")),
						Trabajador = App.miMainPage.SettingsService.Trabajador,
						FechaApertura = DateTime.Now.Date,
						Estado = "P"
					};
					base.ToolbarItems.Clear();
					if (query.ContainsKey("SINSELECCIONCONTRATO"))
					{
						viewModel.bEliminarPageAnterior = false;
					}
					else
					{
						viewModel.bEliminarPageAnterior = true;
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	private void Button_Clicked(object sender, EventArgs e)
	{
		try
		{
			lblError.Text = "";
			popUpError.IsOpen = false;
		}
		catch (Exception)
		{
		}
	}

	private async void btnNuevoDocumento_Clicked(object sender, EventArgs e)
	{
		try
		{
			await viewModel.NuevoJustificante(null);
		}
		catch (Exception)
		{
		}
	}

	private void cboTipos_SelectionChanged(object sender, EventArgs e)
	{
		try
		{
			viewModel.CambioTipo();
			frameObservaciones.IsVisible = cboTipos.SelectedIndex != -1;
		}
		catch (Exception)
		{
		}
	}

	private void cboTipoPermiso_SelectionChanged(object sender, EventArgs e)
	{
		try
		{
			viewModel.CambioPermiso();
		}
		catch (Exception)
		{
		}
	}

	private async void btnBorrar_Clicked(object sender, EventArgs e)
	{
		try
		{
			if (!(await App.miMainPage.DisplayAlert("¡Atención!", "¿Se eliminará el justificante, estás seguro?", "Sí", "No")))
			{
				return;
			}
			Documento documento = (Documento)((SimpleButton)sender).BindingContext;
			viewModel.DocCollection.Remove(documento);
			viewModel.DocsHeight = viewModel.DocCollection.Count * 80;
		}
		catch (Exception)
		{
		}
	}

	private async void btnVer_Clicked(object sender, EventArgs e)
	{
		try
		{
			Documento documento = (Documento)((SimpleButton)sender).BindingContext;
			await viewModel.AbrirDocumento(documento);
		}
		catch (Exception)
		{
		}
	}

	private async void TapVer_Tapped(object sender, TappedEventArgs e)
	{
		try
		{
			Documento documento = (Documento)((Label)sender).BindingContext;
			await viewModel.AbrirDocumento(documento);
		}
		catch (Exception)
		{
		}
	}

	private void ErrorIconClicked(object sender, EventArgs e)
	{
		try
		{
			if (sender is TextEdit)
			{
				lblError.Text = ((TextEdit)sender).HelpText;
			}
			else if (sender is ComboBoxEdit)
			{
				lblError.Text = ((ComboBoxEdit)sender).HelpText;
			}
			else if (sender is DevExpress.Maui.Editors.DateEdit)
			{
				lblError.Text = ((DevExpress.Maui.Editors.DateEdit)sender).HelpText;
			}
			else if (sender is NumericEdit)
			{
				lblError.Text = ((NumericEdit)sender).HelpText;
			}
			popUpError.IsOpen = true;
		}
		catch (Exception)
		{
		}
	}

	private void chkNoSoyTitular_CheckedChanged(object sender, EventArgs e)
	{
		try
		{
			pnlImagen1.IsVisible = viewModel.Solicitud.SoyTitularIBAN;
			pnlImagen2.IsVisible = !viewModel.Solicitud.SoyTitularIBAN;
		}
		catch (Exception)
		{
		}
	}

	private void popUpCargando_Closing(object sender, CancelEventArgs e)
	{
		try
		{
			if (viewModel != null && viewModel.IsBusy)
			{
				e.Cancel = true;
			}
		}
		catch (Exception)
		{
		}
	}

	private void chkJornadaCompleta_CheckedChanged(object sender, EventArgs e)
	{
		try
		{
			if (viewModel == null)
			{
				return;
			}
			if (chkJornadaCompleta.IsChecked.GetValueOrDefault())
			{
				viewModel.ImporteAnticipo.IsValid = true;
				viewModel.ImporteAnticipo.HelpText = "";
				viewModel.ImporteAnticipo.Error = "";
				viewModel.ImporteAnticipo.Value = 0m;
			}
		}
		catch (Exception)
		{
		}
	}
}
