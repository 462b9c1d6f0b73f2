/*
 * Takes the Shell navigation query for this page and copies its ROUTE entry, when present, into
 * viewModel.route.
 */
namespace EvvoVan.Views.Otros;

using EvvoVan.ViewModels.Otros;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;


public partial class SeleccionaContratoPage : ContentPage , IQueryAttributable
{


    public async void ApplyQueryAttributes( IDictionary<string , object> query )
    {
        try
        {
            if ( query is not null )
            {
                if ( query.ContainsKey( "ROUTE" ) )
                {
                    // A non-string value makes this cast throw; the empty catch then swallows it,
                    // leaving route unchanged.
                    viewModel.route = (string)CastHelper.GetValueOrDefault( query , "ROUTE" );
                }
            }
        }
        catch ( Exception )
        {

        }
    }
}
