// The README example: plays the Silverlight plug-in's part (creates the App, raises Startup with
// the host page's init params), then logs in and prints what the session loaded.
using System;
using System.Collections.Generic;
using System.Threading;
using SyvoRio;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: Example <RootUrl> <user> <password> [DataBaseName]");
            return 2;
        }
        var app = new App();
        app.RaiseStartup(new Dictionary<string, string> { { "RootUrl", args[0] }, { "DataBaseName", args.Length > 3 ? args[3] : "syvorio" } });

        // A saved session logs in again at start (AutoLogin): the login page waits for it to end.
        for (int i = 0; i < 300 && (Session.SessionManager.IsLoggingIn || (Session.SessionManager.IsLoggedId && Session.SessionManager.BcRow == null)); i++) Thread.Sleep(100);
        var done = new ManualResetEventSlim();
        LoginOperation result = null;
        Session.SessionManager.Completed = op => { result = op; done.Set(); };
        Session.SessionManager.DoLogin(args[1], args[2], op => { if (!op.LoginSuccess) { result = op; done.Set(); } }, true, true);
        if (!done.Wait(TimeSpan.FromSeconds(30)) || !result.LoginSuccess)
        {
            Console.WriteLine("login refused" + (result == null ? " (no answer)" : ""));
            return 1;
        }
        var s = Session.SessionManager;
        Console.WriteLine("Name: " + s.Name);
        Console.WriteLine("BC: " + s.BC + (s.IsAdmin ? " (admin)" : ""));
        Console.WriteLine("BcRow: " + (s.BcRow == null ? "(none)" : s.BcRow.Nom + ", " + s.BcRow.Adresse));
        return 0;
    }
}
