
/*
 * Declares part of a private nested sealed class whose only shown member is an empty constructor.
 */
namespace EvvoVan.Views.RegistroHoras;

public partial class PresConsultaMarcajesPage : ContentPage
{
    private sealed partial class ew
    {
        public ew()
        {
        }
    }
}
