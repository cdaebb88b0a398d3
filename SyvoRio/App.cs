using System.Windows;
using System.Windows.Controls;
using SyvoRio.Helpers;

namespace SyvoRio
{
    /// <summary>
    /// The application: on startup it reads the host page's settings, opens the session and
    /// logs in again with a saved token pair.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
        }

        public Frame Navigation { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SyvoRioUrl.Init(e.InitParams);
            Session.SessionManager = new SessionManager();
            Navigation = new Frame();
            Session.SessionManager.Navigation = Navigation;
            Session.SessionManager.RestoreSession();
            if (Session.SessionManager.AccessToken != "" && Session.SessionManager.PrivateKey != "")
                Session.SessionManager.AutoLogin(null, true, true);
        }
    }
}
