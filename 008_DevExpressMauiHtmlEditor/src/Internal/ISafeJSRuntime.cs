using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Calls a function of the page's script: objPath names the object that holds it ("Runtime",
    /// "Runtime.client"), fn the function. A failure inside the script comes back as an
    /// HtmlEditClientException carrying the script's message.
    /// </summary>
    public interface ISafeJSRuntime {
        Task InvokeVoidAsync(string objPath, string fn, CancellationToken cancellationToken, object[] args);
        Task<T> InvokeAsync<T>(string objPath, string fn, CancellationToken cancellationToken, object[] args);
    }

    /// <summary>
    /// A large result the script hands over as a stream rather than inline.
    /// </summary>
    public interface IClientStreamProxy : IAsyncDisposable {
        Stream Open(CancellationToken cancellationToken);
    }

    /// <summary>
    /// An error thrown inside the page's script; Message is the script error's message.
    /// </summary>
    public class HtmlEditClientException : Exception {
        public HtmlEditClientException(string message) : base(message) {
        }
    }
}
