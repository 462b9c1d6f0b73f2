using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor {
    /// <summary>
    /// Where an HtmlEdit takes its document from. The editor reads it with GetAsync when it is
    /// assigned and again each time Changed is raised. It is a logical child of the editor,
    /// so bindings in it resolve against the editor's binding context.
    /// </summary>
    public abstract class HtmlSource : Element {
        public event EventHandler Changed;

        public abstract Task<string> GetAsync(CancellationToken cancellationToken);

        protected void OnChanged() {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A document held as text; setting Html loads it into the editor again.
    /// </summary>
    public class StringHtmlSource : HtmlSource {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(StringHtmlSource), null,
            propertyChanged: (x, ov, nv) => ((StringHtmlSource)x).OnChanged());

        public string Html {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public override Task<string> GetAsync(CancellationToken cancellationToken) {
            return Task.FromResult(Html);
        }
    }
}
