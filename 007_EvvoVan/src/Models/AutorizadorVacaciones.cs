/*
 * Observable authoriser entry whose generated properties notify bound views; every text field
 * starts as an empty string, not null.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EvvoVan.Models
{
    public partial class AutorizadorVacaciones : ObservableObject
    {
        [ObservableProperty]
        public string usuario = "";

        [ObservableProperty]
        public string nombreUsuario = "";

        [ObservableProperty]
        public string fechaConsulta = "";

        [ObservableProperty]
        public bool compartir;

        [ObservableProperty]
        public string notas = "";

        [ObservableProperty]
        public string estado = "";

        [ObservableProperty]
        public string fechaAutorizacion = "";

        /// <summary>
        /// Plain property, so setting Mensaje raises no change notification; the one-argument
        /// constructor fills only it.
        /// </summary>
        public string? Mensaje { get; set; }

        [ObservableProperty]
        public bool esUsuarioAutorizador;

        public AutorizadorVacaciones() { }

        public AutorizadorVacaciones(string mensaje)
        {
            Mensaje = mensaje;
        }

    }
}
