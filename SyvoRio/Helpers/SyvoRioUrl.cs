/*
 * Holds process-wide settings that Init fills once from the host page's parameters. App calls Init
 * at startup, before the session is opened. Other helpers build their request addresses by
 * appending paths to RootUrl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Browser;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Addresses, database names and mode flags, filled from the host page's init params.
    /// </summary>
    public static class SyvoRioUrl
    {
        /// <summary>
        /// Stays empty until Init runs, so a request built before then goes to a relative path.
        /// </summary>
        public static string RootUrl = "";
        public static string Url = "/";
        public static string ImageUrl = "/";
        public static string DataBaseName = "";
        public static string DataBaseCRM = "";
        public static bool IsCRM;
        public static bool IsCPE;
        public static bool IsGroupe;

        public static void Init(IDictionary<string, string> initParams)
        {
            string v;
            // A trailing slash is removed so that paths such as /login.aspx can be appended; for
            // example, /app/ becomes /app.
            RootUrl = initParams.TryGetValue("RootUrl", out v) ? v.TrimEnd('/') : "";
            Url = RootUrl + "/";
            // Without an ImageUrl parameter, images are taken from the images folder under Url.
            ImageUrl = initParams.TryGetValue("ImageUrl", out v) ? v : Url + "images/";
            DataBaseName = initParams.TryGetValue("DataBaseName", out v) ? v : "";
            DataBaseCRM = initParams.TryGetValue("DataBaseCRM", out v) ? v : "";
            // A missing key gives false. A value that bool.Parse cannot read, meaning anything
            // other than True or False in any letter case, throws.
            IsCRM = initParams.TryGetValue("IsCRM", out v) && bool.Parse(v);
            IsCPE = initParams.TryGetValue("IsCPE", out v) && bool.Parse(v);
            IsGroupe = initParams.TryGetValue("IsGroupe", out v) && bool.Parse(v);
        }

        public static void OpenLink(Uri uri, string target, string features, bool popup)
        {
            HtmlPage.Window.Navigate(uri, target, features);
        }
    }
}
