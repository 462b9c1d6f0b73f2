// Stand-in for the web view's script engine running the HTML editor's page (HtmlEditPage.html): it records the calls and delivers the callbacks.
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Stubs.HtmlEditorScriptHost;

/// <summary>A call the .NET side made into the page: Runtime.invoke(Path, Function, Args).</summary>
public sealed record ScriptCall(string Path, string Function, JsonElement[] Args);

/// <summary>
/// Runs a web view's scripts in place of the platform's engine, on the page's contract: each
/// Runtime.invoke(path, fn, args) is recorded in Calls and answered as the page answers (the
/// Base64 of {"result": ...}); the document set by setHtml is what getHtml returns. Attaching
/// loads the page, which calls OnLoaded; Callback makes any other call into .NET, queued and rung
/// through the page's callback URL.
/// </summary>
public sealed class ScriptHost
{
    const string CallbackUrl = "dxhtmledit://callback";
    readonly WebView webView;
    readonly List<object> queue = new();
    string html = "";

    public ScriptHost(WebView webView)
    {
        this.webView = webView;
        ((IWebViewController)webView).EvaluateJavaScriptRequested += Evaluate;
        Callback("OnLoaded");
    }

    public List<ScriptCall> Calls { get; } = new();

    /// <summary>args are serialized to JSON as the page would pass them.</summary>
    public void Callback(string method, params object[] args)
    {
        queue.Add(new { method, args });
        ((IWebView)webView).Navigating(WebNavigationEvent.NewPage, CallbackUrl);
    }

    Task<string> Evaluate(string script)
    {
        // Off Android MAUI hands over try{JSON.stringify(eval('<escaped script>'))}catch(e){'null'};
        var wrapped = Regex.Match(script, @"^try\{(?:JSON\.stringify\()?eval\('(.*)'\)\)?\}catch", RegexOptions.Singleline);
        if (wrapped.Success)
            script = Regex.Replace(wrapped.Groups[1].Value, @"\\(u2028|u2029|.)", m => m.Groups[1].Value switch
            {
                "n" => "\n",
                "r" => "\r",
                "u2028" => "\u2028",
                "u2029" => "\u2029",
                var c => c
            });
        var invoke = Regex.Match(script, @"^Runtime\.invoke\((.*)\)$", RegexOptions.Singleline);
        if (!invoke.Success)
            return Task.FromResult("null");
        var call = JsonDocument.Parse("[" + invoke.Groups[1].Value + "]").RootElement;
        string fn = call[1].GetString();
        object result = null;
        if (fn == "takeMessages")
        {
            result = queue.ToArray();
            queue.Clear();
        }
        else
        {
            var args = call[2].EnumerateArray().Select(x => x.Clone()).ToArray();
            Calls.Add(new ScriptCall(call[0].GetString(), fn, args));
            if (fn == "setHtml")
                html = Encoding.UTF8.GetString(Convert.FromBase64String(args[0].GetString()));
            else if (fn == "getHtml")
                result = html;
        }
        string answer = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { result })));
        return Task.FromResult("\"" + answer + "\"");
    }
}
