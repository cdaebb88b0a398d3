// Stand-in for the Silverlight runtime: System.Net.Browser.WebRequestCreator and System.Windows.Browser.HtmlPage (the host page).
using System.Net;

namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        private static readonly IWebRequestCreate clientHttp = new ClientHttpCreator();

        /// <summary>The client HTTP stack: .NET's HttpWebRequest.</summary>
        public static IWebRequestCreate ClientHttp { get { return clientHttp; } }

        private sealed class ClientHttpCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
#pragma warning disable SYSLIB0014 // WebRequest is what the Silverlight callers program against.
                // CreateHttp ignores prefixes registered with WebRequest.RegisterPrefix, so it cannot loop back here.
                return WebRequest.CreateHttp(uri);
#pragma warning restore SYSLIB0014
            }
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        private static readonly HtmlWindow window = new HtmlWindow();

        /// <summary>The host page's browser window.</summary>
        public static HtmlWindow Window { get { return window; } }
    }

    public sealed class HtmlWindow
    {
        private Uri lastNavigated;

        internal HtmlWindow()
        {
        }

        /// <summary>The last URI opened with Navigate (null when none).</summary>
        public Uri LastNavigated { get { return lastNavigated; } }

        /// <summary>No browser here: records the URI and writes "open &lt;uri&gt;" to standard output.</summary>
        public void Navigate(Uri navigateToUri, string target, string targetFeatures)
        {
            if (navigateToUri == null)
                throw new ArgumentNullException("navigateToUri");
            lastNavigated = navigateToUri;
            Console.Out.WriteLine("open " + (navigateToUri.IsAbsoluteUri ? navigateToUri.AbsoluteUri : navigateToUri.OriginalString));
        }
    }
}
