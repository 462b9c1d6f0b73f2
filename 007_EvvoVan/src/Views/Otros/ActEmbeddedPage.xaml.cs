/*
 * Shows a web page inside the app. Shell navigation passes query parameters that set the page
 * title and pick the URL for the web view. A button then opens that URL in the system browser.
 * Each step catches and discards its own exceptions.
 */
using System;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Views.Otros;

public partial class ActEmbeddedPage : ContentPage, IQueryAttributable
{
	public ActEmbeddedPage()
	{
        try
        {
            InitializeComponent();
        }
        catch (Exception) { }
	}

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            // A missing or blank TITLE gives an empty title.
            Title = !string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("TITLE")) ? (string)query.GetValueOrDefault("TITLE") : "";

            if (!string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("ID")))
            {
                // An ID that matches no case leaves the web view's source unchanged.
                switch ((string)query.GetValueOrDefault("ID"))
                {
                    case "ZENVITO":
                        webView.Source = "https://candidates.example/candidate_dashboard";
                        break;
                    case "ZENVITO2":
                        webView.Source = "https://candidates.example/search_offers/0/";
                        break;
                    case "ZENVITO3":
                        webView.Source = "https://candidates.example/candidaturas";
                        break;
                    case "ZENVITO4":
                        webView.Source = "https://candidates.example/curriculum";
                        break;
                    case "ZENVITO5":
                        webView.Source = "https://candidates.example/my_documents";
                        break;
                    case "OTROSMODULOS1":
                        // OTROSMODULOS1 and OTROSMODULOS2 load the caller's SOURCE URL, or an
                        // empty string if it is blank.
                        webView.Source = !string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("SOURCE")) ? (string)query.GetValueOrDefault("SOURCE") : "";
                        break;
                    case "OTROSMODULOS2":
                        webView.Source = !string.IsNullOrWhiteSpace((string)query.GetValueOrDefault("SOURCE")) ? (string)query.GetValueOrDefault("SOURCE") : "";
                        break;
                }
            }
        }
        catch (Exception) { }
    }

    private async void btnNavegador_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Throws if the source is not a URL source or its URL cannot be parsed; the catch then
            // leaves the click with no effect.
            Uri uri = new(((UrlWebViewSource)webView.Source).Url);

            await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception) { }
    }
}
