/*
 * Supplies a fixed Title, "Experiencia Técnica", and four settable command properties; the
 * constructor sets Title and then calls the RestoreState hook.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Alerts;
using EvvoVan.ViewModels.Base;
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

            RestoreState();
        }
        /// <summary>
        /// Called from the constructor, so a subclass override runs before that subclass's own
        /// constructor body.
        /// </summary>
        public virtual void RestoreState()
        {
        }
    }
}
