// Stand-in for the WebView2 control (Microsoft.Web.WebView2.WinForms.WebView2). The Edge
// runtime is a renderer that does not run here: this control draws nothing, and its
// CoreWebView2 runs the inline scripts of the page at Source with the Jint interpreter.
using System;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public WebView2()
        {
            CoreWebView2 = new CoreWebView2(this);
        }

        /// <summary>
        /// The page; it is loaded when a script first runs.
        /// </summary>
        public Uri Source { get; set; }

        public CoreWebView2 CoreWebView2 { get; private set; }
    }
}
