// Stand-in for Microsoft.Web.WebView2.Core.CoreWebView2: loads the page at the control's Source
// (http or file URL) when a script first runs, runs the page's inline scripts with Jint, and
// answers ExecuteScriptAsync with the script's result as JSON text, as the real control does.
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Jint;
using Jint.Native;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private static readonly Regex INLINE_SCRIPT = new Regex(@"<script(?![^>]*\bsrc\s*=)[^>]*>(.*?)</script>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        private readonly WinForms.WebView2 control;
        private readonly object locker = new object();
        private Engine engine;
        private Uri loaded;

        internal CoreWebView2(WinForms.WebView2 control)
        {
            this.control = control;
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            Uri source = control.Source;
            return Task.Run(() =>
            {
                lock (locker)
                {
                    if (engine == null || loaded != source)
                    {
                        engine = new Engine();
                        foreach (Match script in INLINE_SCRIPT.Matches(LoadPage(source)))
                        {
                            engine.Execute(script.Groups[1].Value);
                        }
                        loaded = source;
                    }
                    JsValue result = engine.Evaluate(javaScript);
                    if (result.IsUndefined()) return "null";
                    return new Jint.Native.Json.JsonSerializer(engine).Serialize(result).ToString();
                }
            });
        }

        private static string LoadPage(Uri source)
        {
            if (source == null) return "";
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(source);
            }
        }
    }
}
