/*
 * A FirmaViewModel-bound page that plays a Lottie animation whenever the view model raises
 * UpdateLottie, choosing an error or sent animation by HayError. During navigation its title is
 * set from the TIPODOCUMENTO query value, and a loading popup is kept open while the view model is
 * busy.
 */
namespace EvvoVan.Views.Otros;
using EvvoVan.ViewModels.Otros;
using DevExpress.Maui.Core.Internal;
using SkiaSharp.Extended.UI.Controls;

public partial class FirmaPage : ContentPage, IQueryAttributable
	{
		private FirmaViewModel viewModel;
		public FirmaPage(FirmaViewModel viewModel)
		{
		try
		{
			InitializeComponent();
			// The field keeps the view model so the popup closing handler can read IsBusy later.
			BindingContext = this.viewModel = viewModel;

			viewModel.UpdateLottie += () =>
			{
			   SKFileLottieImageSource animationSource = new SKFileLottieImageSource();
				if (viewModel.HayError)
					animationSource.File = "error.json";
				else
					animationSource.File = "sent.json";
				lottieEnviada.Source = null;
				lottieEnviada.Source = animationSource;
				// A repeat count of zero plays the animation once without looping.
				lottieEnviada.RepeatCount = 0;
			};
		}
		catch (Exception ex)
		{
		}
	}

	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		try
		{
			// A missing key yields null and skips the switch. Codes not listed leave the title
			// unchanged.
			if (!string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("TIPODOCUMENTO")))
			{
				// Upper-casing makes the match case-insensitive, so "n4if" gives "Confirmación del
				// IBAN".
				switch (((string)query.GetValueOrDefault("TIPODOCUMENTO")).ToUpper())
				{
					case "N4AF":
						this.Title = "Autorización de Firma Digital";
						break;
					case "N4IF":
						this.Title = "Confirmación del IBAN";
						break;
					case "N4MI":
						this.Title = "Firma del M145 (IRPF)";
						break;
					case "N4CM":
						this.Title = "Firma Cambio % IRPF";
						break;
					case "PRESENCIAS":
						this.Title = "Validación de Presencias";
						break;
					case "FIRMADOCS":
						this.Title = "Firma de documentos";
						break;
				}
			}
		}
		catch (Exception ex)
		{
		}
	}

		private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		try
		{
			if (viewModel != null && viewModel.IsBusy)
			{
				// Cancelling keeps the loading popup open while work is running.
				e.Cancel = true;
			}
		}
		catch (Exception ex)
		{
		}
	}
}
