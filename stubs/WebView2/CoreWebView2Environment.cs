// Stand-in for Microsoft.Web.WebView2.Core.CoreWebView2Environment: names the script runner
// that stands in for the browser runtime.
namespace Microsoft.Web.WebView2.Core
{
    public static class CoreWebView2Environment
    {
        public static string GetAvailableBrowserVersionString()
        {
            return "Jint " + typeof(Jint.Engine).Assembly.GetName().Version;
        }
    }
}
