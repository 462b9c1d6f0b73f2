using System.Windows.Input;
using EvvoVan.Views.TiempoTrabajado;
using CommunityToolkit.Maui.Alerts;
using EvvoVan.ViewModels.Base;
using EvvoVan.ViewModels.TiempoTrabajado;
using DevExpress.Maui.Core;
using EvvoVan.Helpers;

namespace EvvoVan.ViewModels
{
    public class ExpTecAboutViewModel : ViewModelBase
    {
        public const string AboutKey = "About";

        public ICommand CommentCommand { get; set; }
        public ICommand FavoriteClickCommand { get; set; }
        public ICommand FavoriteClickCommand2 { get; set; }
        public ICommand FavoriteClickCommand3 { get; set; }
        public string Title { get; set; }


        public ExpTecAboutViewModel()
        {
            Title = "Experiencia Técnica";

            // Runs before any derived constructor body, so overrides must not rely on derived
            // fields.
            RestoreState();
        }
        public virtual void RestoreState()
        {
        }

        /// <summary>
        /// Returns a new view model on every call; nothing is cached.
        /// </summary>
        public ActExpTecViewModel ActExpTecVM(int? ficha, int centro, string bbdd, string empresa)
        {
            return new ActExpTecViewModel(ficha, centro, bbdd, empresa);
        }
    }
}
