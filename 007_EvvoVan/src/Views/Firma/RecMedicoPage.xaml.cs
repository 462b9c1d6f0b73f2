/*
 * Code-behind for a page bound to the injected view model: it keeps the loading popup open while
 * the view model reports busy, and passes each radio button change on to the view model's
 * selection command.
 */
using System.ComponentModel;
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Firma;
namespace EvvoVan.Views.Firma;
public partial class RecMedicoPage : ContentPage
{
    private bool bRecargar;
    private RecMedicoViewModel _viewModel;
    public RecMedicoPage(RecMedicoViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageRecMedico.PageTitle;
            // The same instance is kept in the field so the event handlers below can reach it.
            BindingContext = _viewModel = viewModel;
        }
        catch (Exception ex)
        {
        }
    }
    private void popUpCargando_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            if (_viewModel != null && _viewModel.IsBusy)
            {
                // Cancelling the closing event keeps the popup on screen until the busy work ends.
                e.Cancel = true;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        try
        {
            // The command receives null, so it gets no selection from its argument.
            _viewModel.SelectedChangedCommand.Execute(null);
        }
        catch (Exception ex)
        {
        }
    }
}
