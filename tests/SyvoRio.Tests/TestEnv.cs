/*
 * Sets up one shared test environment per process and lets tests reach it directly. Start
 * recreates the MySQL test database and loads schema.sql through the mysql command-line client. It
 * then seeds a city, one BC row and an admin person, starts the server on a free loopback port,
 * raises App startup and checks that the admin can log in. Ensure runs Start only once, under a
 * lock. Exec and Scalar use the admin connection string, and Wait turns callback-style calls into
 * blocking ones with a timeout.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using MySqlConnector;
using SyvoRio;

namespace SyvoRio.Tests;

/// <summary>
/// One test database made from database/schema.sql, the server stand-in on a free loopback
/// port, and the App started as a host page would start it, logged in as the test admin.
/// </summary>
public static class TestEnv
{
    /// <summary>
    /// Seeded into the personne row, then used by Start to prove that login works.
    /// </summary>
    public const string User = "admin@bc1.test", Password = "secret";
    /// <summary>
    /// Holds no database name; Exec and Scalar append Database when they connect.
    /// </summary>
    public static readonly string Admin = Environment.GetEnvironmentVariable("SYVORIO_TEST_DB") ?? "Server=127.0.0.1;User ID=syvorio;Password=syvorio";
    public static readonly string Database = Environment.GetEnvironmentVariable("SYVORIO_TEST_DBNAME") ?? "syvorio_test";
    public static string RootUrl { get; private set; }
    public static int Port { get; private set; }
    /// <summary>
    /// Lazy runs Start at most once; if Start throws, the exception is cached and every later
    /// Ensure rethrows it.
    /// </summary>
    static readonly Lazy<bool> started = new(Start);
    static readonly object gate = new();

    public static void Ensure() { lock (gate) { _ = started.Value; } }

    static bool Start()
    {
        // Names the settings file after the process id, so separate test processes never share
        // one.
        Environment.SetEnvironmentVariable("SYVORIO_SETTINGS", Path.Combine(Path.GetTempPath(), "syvorio-tests-" + Environment.ProcessId + ".json"));
        // Runs without a database in the connection string, because the test database may not
        // exist yet.
        Exec("DROP DATABASE IF EXISTS " + Database + "; CREATE DATABASE " + Database, false);
        LoadSchema();
        Exec("INSERT INTO ville (id, municipalite) VALUES (1, 'Montréal');" + BcInsert(1, "BC Un")
           + "INSERT INTO personne (id, nom, prenom, usager, mot_de_passe, bc_id, admin, statut, personne_type_id) VALUES ('P-ADMIN', 'Admin', 'Alice', '" + User + "', '" + Password + "', 1, 1, 208, 3)");
        int port;
        // Binding to port 0 lets the OS pick a free port, and stopping the listener frees it for
        // the server.
        using (var l = new TcpListener(IPAddress.Loopback, 0)) { l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); }
        Port = port;
        SyvoRioServer.Server.Start(port, Admin + ";Database=" + Database);
        RootUrl = "http://127.0.0.1:" + port;
        var app = new App();
        app.RaiseStartup(new Dictionary<string, string> { { "RootUrl", RootUrl }, { "DataBaseName", Database }, { "DataBaseCRM", "crm_syvorio" } });
        var op = Login(User, Password);
        // Throwing here fails the Lazy, so every test that calls Ensure fails too.
        if (!op.LoginSuccess) throw new InvalidOperationException("the test admin could not log in");
        return true;
    }

    /// <summary>
    /// For example, BcInsert(2, "BC Deux") gives public_key 'K2', the address '2 rue Principale'
    /// and association_id 0.
    /// </summary>
    public static string BcInsert(int id, string nom, int association = 0) =>
        "INSERT INTO bureau_coord (id, nom, public_key, adresse, code_postal, ville, ville_id, province_id, mois_debut_visite, date_visite, refresh_affichage_presence,"
        + " indicatif1, tel1part1, tel1part2, longitude, lattitude, type, association_id, assiduite_id, reclamation_id) VALUES"
        + $" ({id}, '{nom}', 'K{id}', '{id} rue Principale', 'H1H1H1', 'Montréal', 1, 1, 9, 1, 30, '514', '555', '0101', '-73.5', '45.5', 3, {association}, '', '');";

    static void LoadSchema()
    {
        var b = new MySqlConnectionStringBuilder(Admin);
        // The mysql client reads the schema from standard input; MYSQL_PWD supplies the password
        // outside the argument list.
        var psi = new ProcessStartInfo("mysql", $"-h{b.Server} -P{b.Port} -u{b.UserID} {Database}") { RedirectStandardInput = true, RedirectStandardError = true };
        psi.Environment["MYSQL_PWD"] = b.Password;
        using var p = Process.Start(psi);
        p.StandardInput.Write(File.ReadAllText(Path.Combine(Root(), "database", "schema.sql")));
        p.StandardInput.Close();
        // Reads standard error to the end before waiting for exit, so a full error pipe cannot
        // block the child.
        var err = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new InvalidOperationException("schema.sql: " + err);
    }

    static string Root()
    {
        var d = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "SyvoRio.sln"))) d = Path.GetDirectoryName(d);
        return d;
    }

    /// <summary>Runs SQL on the test database directly (the test's own set-up, not the program's path).</summary>
    public static void Exec(string sql, bool onTestDb = true)
    {
        // AllowUserVariables lets the SQL use @variables.
        using var c = new MySqlConnection(Admin + (onTestDb ? ";Database=" + Database : "") + ";AllowUserVariables=true");
        c.Open();
        using var cmd = new MySqlCommand(sql, c);
        cmd.ExecuteNonQuery();
    }

    public static object Scalar(string sql)
    {
        using var c = new MySqlConnection(Admin + ";Database=" + Database);
        c.Open();
        using var cmd = new MySqlCommand(sql, c);
        return cmd.ExecuteScalar();
    }

    /// <summary>Starts an asynchronous call and waits for its callback.</summary>
    public static T Wait<T>(Action<Action<T>> start, int seconds = 20)
    {
        // Runs continuations asynchronously so they never run inline on the callback's thread.
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // TrySetResult keeps only the first value; later callbacks are ignored.
        start(v => tcs.TrySetResult(v));
        if (!tcs.Task.Wait(TimeSpan.FromSeconds(seconds))) throw new TimeoutException();
        return tcs.Task.Result;
    }

    /// <summary>
    /// Adapts callbacks that carry no value by reporting true.
    /// </summary>
    public static void Wait(Action<Action> start) => Wait<bool>(done => start(() => done(true)));

    /// <summary>Logs in through the session as the login page does; answers once the BC row is loaded or the login failed.</summary>
    public static LoginOperation Login(string user, string password, SessionManager s = null)
    {
        s ??= Session.SessionManager;
        return Wait<LoginOperation>(done =>
        {
            // Completed reports success, while the DoLogin callback reports only failure, so done
            // runs once on either path.
            s.Completed = op => done(op);
            s.DoLogin(user, password, op => { if (!op.LoginSuccess) done(op); }, true, true);
        });
    }
}
