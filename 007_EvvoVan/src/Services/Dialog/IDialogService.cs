/*
 * Declares an asynchronous alert taking a message, title and button label.
 */
using System.Threading.Tasks;

namespace EvvoVan.Services.Dialog
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);
    }
}
