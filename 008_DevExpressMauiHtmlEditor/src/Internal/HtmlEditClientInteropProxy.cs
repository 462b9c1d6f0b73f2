/*
 * Bridges an HtmlEdit control and a script runtime in both directions. Outgoing operations become
 * named invocations on "Runtime.client", and incoming notifications are forwarded to the owning
 * editor. InitClientSide must run first: every other invocation waits on the init task, so early
 * calls are held until init finishes and fail if it faulted. Client errors are turned into .NET
 * exceptions by their message text. Dispose cancels both the init task and the shared token, after
 * which invocations return without calling the runtime.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Text;
using Microsoft.Maui.Graphics;
using System.Threading.Tasks;
using DevExpress.Maui.Core.Internal;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class HtmlEditClientInteropProxy : IDisposable {
        /// <summary>
        /// Held weakly so the proxy does not keep the editor alive; Owner throws
        /// ObjectDisposedException once the editor has been collected.
        /// </summary>
        readonly WeakReference<HtmlEdit> ownerRef;
        bool isDisposed;

        /// <summary>
        /// Settles once: success at the end of InitClientSide, a fault if init throws, or
        /// cancellation in Dispose. Because only TrySet calls are used, the first outcome wins and
        /// later ones are ignored.
        /// </summary>
        TaskCompletionSource WaitClientInitTaskCompletionSource { get; } = new TaskCompletionSource();

        public HtmlEditClientInteropProxy(HtmlEdit htmlEdit, ISafeJSRuntime runtime) {
            ownerRef = new WeakReference<HtmlEdit>(htmlEdit);
            ClientRuntime = runtime;

            // One source per proxy. Its token is passed directly by InsertImageAsync and
            // GetImageAsync, is linked into the other runtime calls, and is cancelled by Dispose.
            CancellationTokenSource = new CancellationTokenSource();
            CancellationToken = CancellationTokenSource.Token;
        }

        /// <summary>
        /// True only after init succeeded; a faulted or cancelled init leaves it false.
        /// </summary>
        public bool IsClientInitialized => WaitClientInitTaskCompletionSource.Task.IsCompletedSuccessfully;

        internal Task WaitClientInitTask => WaitClientInitTaskCompletionSource.Task;
        protected HtmlEdit Owner {
            get {
                if(!ownerRef.TryGetTarget(out var owner)) {
                    throw new ObjectDisposedException("Owner");
                }
                return owner;
            }
        }
        CancellationTokenSource CancellationTokenSource { get; }
        CancellationToken CancellationToken { get; }
        ISafeJSRuntime ClientRuntime { get; set; }

        /// <summary>
        /// Any exception from the owner, including ObjectDisposedException from Owner itself, is
        /// caught and dropped here. In the other callbacks it reaches the caller.
        /// </summary>
        public void OnSelectionChanged(RangeInfo selectionRange, TextFormatInfo textFormat, HistoryStateInfo historyStateInfo, string selectedText) {
            try {
                Owner?.OnClientSelectionChanged(selectionRange, textFormat, historyStateInfo, selectedText);
            } catch(Exception) {
            }
        }

        public void OnTextChanged(HistoryStateInfo historyStateInfo, RangeInfo selectionRange) {
            Owner?.OnClientTextChanged(historyStateInfo, selectionRange);
        }

        public void OnLoaded() {
            Owner?.OnClientRuntimeInitialized();
        }

        public void OnGotFocus() {
            Owner?.OnClientGotFocus();
        }

        public void OnLostFocus() {
            Owner?.OnClientLostFocus();
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The script reports failures as HtmlEditClientException, sometimes wrapped. Either form
        /// is mapped by CheckJSException, which always throws, so the init task faults
        /// and IsClientInitialized stays false.
        /// </summary>
        internal async Task InitClientSide(bool isReadOnly, bool isFocused, HtmlFontSize defaultFontSize) {
            try {
                // Targets "Runtime" rather than "Runtime.client" and passes no cancellation token,
                // so Dispose cannot cancel it. It passes the container id, the read-only and focus
                // flags, and the font size as the enum's ToString text.
                await ClientRuntime.InvokeVoidAsync("Runtime", "init", CancellationToken.None, new object[] {
                    "html-container",
                    isReadOnly,
                    isFocused,
                    defaultFontSize.ToString()
                });
            } catch(Exception e) when(e is HtmlEditClientException || e.InnerException is HtmlEditClientException) {
                var jsException = e as HtmlEditClientException ?? e.InnerException as HtmlEditClientException;
                // Faulting the task first means calls waiting on init see the original client
                // exception, while the caller of InitClientSide gets the mapped one.
                WaitClientInitTaskCompletionSource.TrySetException(jsException);
                CheckJSException(jsException, "init");
            } catch(Exception e) {
                WaitClientInitTaskCompletionSource.TrySetException(e);
                throw;
            }
            // Reached only when the runtime call returned without throwing.
            WaitClientInitTaskCompletionSource.TrySetResult();
        }

        internal async Task<string> GetHtmlAsync(CancellationToken cancellationToken) {
            return await this.InvokeAsync<string>("getHtml", cancellationToken);
        }

        internal async Task SetHtmlAsync(string html, CancellationToken cancellationToken) {
            // HTML travels as Base64 of its UTF-8 bytes; null or empty HTML is sent as an empty
            // string.
            await InvokeVoidAsync("setHtml", cancellationToken, ToBase64String(html));
        }

        internal async Task SetTextFormatAsync(TextFormatInfo textFormat, CancellationToken cancellationToken) {
            await InvokeVoidAsync("setFormat", cancellationToken, textFormat);
        }

        internal async Task<string> GetTextFormatAsync(CancellationToken cancellationToken) {
            return await this.InvokeAsync<string>("getFormat", cancellationToken);
        }

        internal Task UndoAsync(CancellationToken cancellationToken = default)
            => InvokeVoidAsync("undo", cancellationToken);

        internal Task RedoAsync(CancellationToken cancellationToken = default)
            => InvokeVoidAsync("redo", cancellationToken);

        internal Task SetSelectionAsync(RangeInfo selectionRange, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("setSelection", cancellationToken, selectionRange);
        }


        internal Task SetHyperlinkAsync(HyperlinkInfo hyperlinkInfo, RangeInfo range, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("setHyperlink", cancellationToken, hyperlinkInfo, range);
        }

        internal Task ClearHyperlinkAsync(RangeInfo range, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("clearHyperlink", cancellationToken, range);
        }

        /// <summary>
        /// Both image overloads use the proxy's own token, so only Dispose can cancel them.
        /// </summary>
        internal Task InsertImageAsync(string fileBase64Content, HtmlImageType imageType, string width, string height,
            RangeInfo range = null) {
            return InvokeVoidAsync("insertImage", CancellationToken, fileBase64Content, imageType, width, height, range);
        }

        internal Task InsertImageAsync(string url, string width, string height, RangeInfo range = null) {
            return InvokeVoidAsync("insertImageByUrl", CancellationToken, url, width, height, range);
        }

        internal Task FocusAsync(CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("focus", cancellationToken);
        }

        internal Task UnfocusAsync(CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("unfocus", cancellationToken);
        }

        internal Task SetReadOnlyAsync(bool readOnly, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("setReadOnly", cancellationToken, readOnly);
        }

        internal Task SetFontFamilyAsync(string value, RangeInfo selectionRange, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("setFontFamily", cancellationToken, value, selectionRange);
        }
        
        internal Task InsertTableAsync(int rowCount, int columnCount, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("insertTable", cancellationToken, rowCount, columnCount);
        }

        internal Task ExecuteTableOperationAsync(HtmlTableOperation operation, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("executeTableOperation", cancellationToken, operation);
        }

        internal Task SetDefaultFontSizeAsync(string fontSize, CancellationToken cancellationToken = default) {
            return InvokeVoidAsync("setDefaultFontSize", cancellationToken, fontSize);
        }

        internal async Task<HtmlImage> GetImageAsync() {
            // Uses the proxy token, then converts the returned info through
            // HtmlImageConvert.FromHtmlImageInfo.
            var htmlImageInfo = await this.InvokeAsync<HtmlImageInfo>("getImageInfo", CancellationToken);
            var result = HtmlImageConvert.FromHtmlImageInfo(htmlImageInfo);

            return result;
        }

        /// <summary>
        /// After disposal this returns without doing anything. Before init completes it waits, and
        /// it throws if init failed or the proxy was disposed.
        /// </summary>
        internal async Task InvokeVoidAsync(string identifier, CancellationToken cancellationToken, params object[] args) {
            if(isDisposed)
                return;
            // Cancelling the caller's token ends this wait with OperationCanceledException. A
            // faulted init rethrows its exception here, and an init cancelled by Dispose throws
            // TaskCanceledException.
            await WaitClientInitTaskCompletionSource.Task.WaitAsync(cancellationToken);

            try {
                await ClientRuntime.InvokeVoidAsync("Runtime.client", identifier, GetLinkedCancellationToken(cancellationToken), args);
            } catch(Exception e) when(e is HtmlEditClientException || e.InnerException is HtmlEditClientException) {
                // Only client errors, thrown directly or wrapped as InnerException, are mapped;
                // any other exception propagates unchanged.
                var jsException = e as HtmlEditClientException ?? e.InnerException as HtmlEditClientException;
                CheckJSException(jsException, identifier);
            }
        }

        async Task<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, params object[] args) {
            if(isDisposed)
                return default;
            // Same early return and wait rules as InvokeVoidAsync, except that it returns
            // default(TValue) after disposal.
            await WaitClientInitTaskCompletionSource.Task.WaitAsync(cancellationToken);

            try {
                return await ClientRuntime.InvokeAsync<TValue>("Runtime.client", identifier, GetLinkedCancellationToken(cancellationToken), args);
            } catch(Exception e) when(e is HtmlEditClientException || e.InnerException is HtmlEditClientException) {
                var jsException = e as HtmlEditClientException ?? e.InnerException as HtmlEditClientException;
                CheckJSException(jsException, identifier);
                return default;
            }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes as Base64, so "hi" becomes "aGk=".
        /// </summary>
        string ToBase64String(string htmlString) {
            if(string.IsNullOrEmpty(htmlString))
                return string.Empty;

            var bytes = Convert.ToBase64String(Encoding.UTF8.GetBytes(htmlString));
            return bytes;
        }

        /// <summary>
        /// Allocates an array of the stream's Length and reads into its unfilled tail until the
        /// total reaches that length. A zero-length stream returns an empty array without reading.
        /// </summary>
        async Task<byte[]> ReadBytesFromStream(IClientStreamProxy streamReference, CancellationToken cancellationToken) {
            var dataReferenceStream = streamReference.Open(cancellationToken);
            using(dataReferenceStream) {
                var streamLength = dataReferenceStream.Length;

                var bytes = new byte[streamLength];
                var totalReadByte = 0;
                while(totalReadByte < streamLength) {
                    var tempTotalReadByte = totalReadByte;
                    var readBytes = await dataReferenceStream.ReadAsync(bytes.AsMemory(totalReadByte, bytes.Length - totalReadByte), cancellationToken);
                    totalReadByte = tempTotalReadByte + readBytes;
                }

                return bytes;
            }
        }

        /// <summary>
        /// Invokes functionName to get a stream reference, reads it fully, and decodes the bytes as
        /// UTF-8; the reference is disposed asynchronously afterwards.
        /// </summary>
        async Task<string> GetStringContentFromClient(string functionName, CancellationToken cancellationToken, params object[] args) {
            var streamReference = await this.InvokeAsync<IClientStreamProxy>(functionName, cancellationToken, args);
            await using(streamReference) {
                var bytes = await ReadBytesFromStream(streamReference, cancellationToken);
                var result = Encoding.UTF8.GetString(bytes);
                return result;
            }
        }

        /// <summary>
        /// A default token cannot be cancelled, so it maps to the proxy token alone, and passing
        /// the proxy token itself needs no link either. Any other token is linked, so the call
        /// cancels when either the caller or Dispose cancels.
        /// </summary>
        CancellationToken GetLinkedCancellationToken(CancellationToken cancellationToken) {
            if(CancellationToken.Equals(cancellationToken) || !cancellationToken.CanBeCanceled)
                return CancellationToken;

            return CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationToken).Token;
        }

        /// <summary>
        /// Maps by exact message and always throws. "index", "position" and "length" become
        /// ArgumentOutOfRangeException with the message as parameter name. Two messages become
        /// InvalidOperationException, "invalid Rtf" becomes ArgumentException, and anything else
        /// becomes a plain Exception with the same message.
        /// </summary>
        void CheckJSException(HtmlEditClientException jsException, string identifier) {
            switch(jsException.Message) {
                case "index":
                case "position":
                case "length":
                    throw new ArgumentOutOfRangeException(jsException.Message);

                case "Mail Merge cannot be performed.":
                case "subDocument":
                    throw new InvalidOperationException(jsException.Message);

                case "invalid Rtf":
                    throw new ArgumentException(jsException.Message);

                default:
                    throw new Exception(jsException.Message);
            }
        }

        /// <summary>
        /// The flag is set whether or not disposing is true, so a second call does nothing.
        /// Cancelling the init task first releases calls still waiting in InvokeVoidAsync or
        /// InvokeAsync; cancelling the token then signals runtime calls that use it.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(!isDisposed) {
                if(disposing) {
                    WaitClientInitTaskCompletionSource.TrySetCanceled();
                    CancellationTokenSource.Cancel();
                    CancellationTokenSource.Dispose();
                }
                isDisposed = true;
            }
        }
    }
}
