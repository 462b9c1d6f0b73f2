using CommunityToolkit.Mvvm.ComponentModel;

namespace EvvoVan.ViewModels.Base
{
    /// <summary>
    /// Base of the app's view models. IsBusy guards loads and sends against running twice and
    /// drives the pages' loading indicators.
    /// </summary>
    public partial class ViewModelBase : ObservableObject
    {
        [ObservableProperty]
        private bool isBusy;

        public ViewModelBase()
        {
        }
    }
}
