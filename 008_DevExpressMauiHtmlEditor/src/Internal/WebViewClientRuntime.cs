/*
 * Sends page calls and receives page callbacks for a single web view. InvokeAsync builds the
 * script, waits for the Base64 answer and decodes it into a result or an error. A callback
 * navigation makes OnNavigating cancel it and pull the page's queue through InvokeAsync, and
 * Deliver hands each message to ProxyObject by method name.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// The bridge to the page's script (Resources/HtmlEditPage.html) in an HtmlEditWebView.
    /// A call is evaluated as Runtime.invoke(objPath, fn, args) with its arguments in JSON. The page
    /// answers with the Base64 of the UTF-8 JSON {"result": value} or {"error": message}, which
    /// passes unchanged through every platform's script result.
    /// The page queues its callbacks and rings by navigating to CallbackUrl. That navigation is
    /// cancelled, the queue is taken with Runtime.takeMessages, and each callback goes to
    /// ProxyObject.
    /// </summary>
    public class WebViewClientRuntime : ISafeJSRuntime {
        internal const string CallbackUrl = "dxhtmledit://callback";

        public WebViewClientRuntime(HtmlEditWebView webView) {
            WebView = webView;
            WebView.Navigating += OnNavigating;
        }

        HtmlEditWebView WebView { get; }
        public HtmlEditClientInteropProxy ProxyObject { get; set; }

        public Task InvokeVoidAsync(string objPath, string fn, CancellationToken cancellationToken, object[] args) {
            // The object result is discarded, but a script error still throws.
            return InvokeAsync<object>(objPath, fn, cancellationToken, args);
        }

        public async Task<T> InvokeAsync<T>(string objPath, string fn, CancellationToken cancellationToken, object[] args) {
            // A cancelled token stops the call before any script is sent.
            cancellationToken.ThrowIfCancellationRequested();
            // For objPath "Runtime", fn "takeMessages" and null args, this builds
            // Runtime.invoke("Runtime","takeMessages",[]).
            string script = "Runtime.invoke(" + Serialize(objPath) + "," + Serialize(fn) + "," + Serialize(args ?? Array.Empty<object>()) + ")";
            // WaitAsync cancels only the wait; the script already sent keeps running in the page.
            string answer = await WebView.EvaluateJavaScriptAsync(script).WaitAsync(cancellationToken);
            // A null answer means the page produced no result for the script.
            if(answer == null)
                throw new HtmlEditClientException($"The page did not run {objPath}.{fn}.");
            // An answer that is not Base64 throws FormatException, and bytes that are not JSON
            // throw JsonException.
            using(var document = JsonDocument.Parse(Convert.FromBase64String(answer))) {
                if(document.RootElement.TryGetProperty("error", out var error))
                    throw new HtmlEditClientException(error.GetString());
                // With neither "error" nor "result", the caller gets default(T).
                if(!document.RootElement.TryGetProperty("result", out var result))
                    return default;
                return result.Deserialize<T>(JsonDefaultOptions.Instance);
            }
        }

        static string Serialize(object value) {
            return JsonSerializer.Serialize(value, JsonDefaultOptions.Instance);
        }

        void OnNavigating(object sender, WebNavigatingEventArgs e) {
            // Any other navigation goes ahead untouched.
            if(e.Url == null || !e.Url.StartsWith(CallbackUrl, StringComparison.OrdinalIgnoreCase))
                return;
            // Cancelling keeps the current page loaded while the queue is read.
            e.Cancel = true;
            DeliverCallbacksAsync();
        }

        /// <summary>
        /// Runs detached from OnNavigating and delivers the taken messages in queue order.
        /// </summary>
        async void DeliverCallbacksAsync() {
            var messages = await InvokeAsync<ClientMessage[]>("Runtime", "takeMessages", CancellationToken.None, null);
            foreach(var message in messages ?? Array.Empty<ClientMessage>())
                Deliver(message);
        }

        void Deliver(ClientMessage message) {
            var proxy = ProxyObject;
            var args = message.Args ?? Array.Empty<JsonElement>();
            // A missing argument gives default: a message with two args yields null for
            // Arg<string>(3).
            T Arg<T>(int index) => index < args.Length ? args[index].Deserialize<T>(JsonDefaultOptions.Instance) : default;
            // Method names are compared with the bare member names, and an unknown name is
            // ignored.
            switch(message.Method) {
                case nameof(proxy.OnLoaded):
                    proxy.OnLoaded();
                    break;
                case nameof(proxy.OnSelectionChanged):
                    proxy.OnSelectionChanged(Arg<RangeInfo>(0), Arg<TextFormatInfo>(1), Arg<HistoryStateInfo>(2), Arg<string>(3));
                    break;
                case nameof(proxy.OnTextChanged):
                    proxy.OnTextChanged(Arg<HistoryStateInfo>(0), Arg<RangeInfo>(1));
                    break;
                case nameof(proxy.OnGotFocus):
                    proxy.OnGotFocus();
                    break;
                case nameof(proxy.OnLostFocus):
                    proxy.OnLostFocus();
                    break;
            }
        }

        /// <summary>
        /// Matches each queued message's "method" and "args" JSON fields.
        /// </summary>
        sealed class ClientMessage {
            [JsonPropertyName("method")]
            public string Method { get; set; }

            [JsonPropertyName("args")]
            public JsonElement[] Args { get; set; }
        }
    }
}
