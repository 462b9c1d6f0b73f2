using CommunityToolkit.Mvvm.ComponentModel;

namespace EvvoVan.Validations
{
    /// <summary>
    /// A value bound to an editor together with its validation state. The view model checks the
    /// value and sets IsValid and Error; the page shows Error (and HelpText) while IsValid is false.
    /// </summary>
    public partial class ValidatableObject<T> : ObservableObject, IValidity
    {
        [ObservableProperty]
        private T value;

        [ObservableProperty]
        private bool isValid = true;

        [ObservableProperty]
        private string error = "";

        [ObservableProperty]
        private string helpText = "";

        public ValidatableObject()
        {
        }
    }
}
