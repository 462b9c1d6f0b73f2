/*
 * Shows a modal alert through UserDialogs and returns its task, so callers can await the alert.
 */
using Controls.UserDialogs.Maui;

namespace EvvoVan.Services.Dialog
{
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel, null, null);
        }
    }
}
