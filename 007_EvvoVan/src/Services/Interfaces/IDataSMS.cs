/*
 * Declares chat messaging: adding an SMS, updating its state, and listing chats by type and date
 * range or the messages of one conversation, both lists cancellable.
 */
using EvvoVan.Models.CustomModels;
using System.Collections.ObjectModel;

namespace EvvoVan.Services.Interfaces
{
    public interface IDataSMS
    {
        Task<string> AddSMS(SMS sms);
        Task<string> UpdateEstadoSMS(SMS sms);
        Task<ObservableCollection<SMS>> GetMisSMSPorChat(int empresa, long codigo, long codigoconversacion, CancellationTokenSource TokenSource);
        Task<ObservableCollection<SMS>> GetMisChats(string tipo, string fechaDesde, string fechaHasta, CancellationTokenSource TokenSource);
    }
}
