using System.IO.IsolatedStorage;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Windows;
using Telerik.Windows.Controls;
using Xunit;

namespace SyvoRio.Tests;

public class SessionTests : IDisposable
{
    /// <summary>
    /// Each test instance calls this, but the database, server, App and admin login are set up only
    /// once per process.
    /// </summary>
    public SessionTests() => TestEnv.Ensure();

    /// <summary>
    /// Tests log out, fail logins or switch users, so this logs the test admin back in and the next
    /// test starts from that session.
    /// </summary>
    public void Dispose() => TestEnv.Login(TestEnv.User, TestEnv.Password);

    /// <summary>
    /// Read on every use and never cached, because a new App replaces Session.SessionManager.
    /// </summary>
    static SessionManager S => Session.SessionManager;

    /// <summary>
    /// Polls up to 200 times at 50 ms, about 10 seconds, then asserts once more so a condition that
    /// turns true at the very end still passes.
    /// </summary>
    static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        Assert.True(condition());
    }

    [Fact]
    public void Login_with_one_module_fills_the_session_and_loads_its_BC_row()
    {
        var op = TestEnv.Login(TestEnv.User, TestEnv.Password);
        Assert.True(op.LoginSuccess && op.IsComplete && !op.IsCanceled);
        Assert.True(S.IsLoggedId);
        Assert.Equal("Alice Admin", S.Name);
        Assert.Equal("P-ADMIN", S.Id);
        Assert.Equal(1, S.BC);
        Assert.True(S.IsAdmin);
        Assert.Equal("BC Un", S.BcRow.Nom);
        Assert.Equal(S.AccessToken, SessionToken.AccessToken);
    }

    [Fact]
    public void Login_loads_the_roles_the_value_cache_and_the_standard_follow_ups()
    {
        // INSERT IGNORE leaves rows already present from an earlier run or test on the same
        // database.
        TestEnv.Exec("INSERT IGNORE INTO role (id, description, amisgest) VALUES (1, 'Administration', 1); INSERT IGNORE INTO role_personne (personne_id, role_id) VALUES ('P-ADMIN', 1);"
            + "INSERT IGNORE INTO domainevaleur (id, bc_id, domaine, description, color, type) VALUES (9011, 1, 11, 'Valeur onze', '#FF0000', 0);"
            + "INSERT IGNORE INTO suivi (id, bc_id, suivi_type, titre, description, rsg, assistante, remplacante, bac, cer, aec, `dec`, email_actif) VALUES ('S-RC', 1, 211, 'Assurance', 'RC', 1, 0, 0, 0, 0, 0, 0, 0)");
        TestEnv.Login(TestEnv.User, TestEnv.Password);
        Until(() => S.IsAdministration && S.Dvs != null && S.Dvs.Any(d => d.Description == "Valeur onze"));
        Assert.False(S.IsAssurance);
        Deployment.Current.Dispatcher.Invoke(() => S.LoadSuiviInfo());
        Until(() => S.SuiviAssRespCivile != null);
        Assert.Equal("Assurance", S.SuiviAssRespCivile.Titre);
    }

    [Fact]
    public void A_wrong_password_is_refused_and_nothing_is_logged_in()
    {
        var op = TestEnv.Login(TestEnv.User, "wrong");
        Assert.False(op.LoginSuccess);
        Assert.True(op.IsCanceled);
        Assert.False(S.IsLoggedId);
        // A refused login leaves Id at "-1".
        Assert.Equal("-1", S.Id);

        TestEnv.Exec("INSERT INTO personne (id, nom, usager, mot_de_passe, bc_id, statut) VALUES ('P-CASE', 'Roy', 'case@bc1.test', 'Pomme#2024', 1, 208), ('P-NOBC', 'Roy', 'nobc@bc.test', 'pw', 0, 208)");
        // Password comparison is case-sensitive: the upper-cased password is refused.
        Assert.False(TestEnv.Login("case@bc1.test", "POMME#2024").LoginSuccess);
        var shown = new StringWriter();
        var old = Console.Out;
        // The no-module message is read from console output; the old writer comes back in finally
        // so a failed wait does not leave later tests writing here.
        Console.SetOut(shown);
        try
        {
            op = TestEnv.Login("nobc@bc.test", "pw");
            Until(() => shown.ToString().Contains(ErrorResources.NoModule));
        }
        finally { Console.SetOut(old); }
        Assert.True(op.IsCanceled && !op.LoginSuccess);
    }

    [Fact]
    public void With_two_modules_the_window_opens_OK_enters_the_chosen_one_and_Cancel_cancels()
    {
        TestEnv.Exec(TestEnv.BcInsert(2, "BC Deux") + "INSERT INTO personne (id, nom, prenom, usager, mot_de_passe, bc_id, admin, statut) VALUES"
            + " ('P-M1', 'Roy', 'Marc', 'marc@bc.test', 'pw', 1, 0, 208), ('P-M2', 'Roy', 'Marc', 'marc@bc.test', 'pw', 2, 0, 208)");
        // Runs twice with the same user, who has a personne row in BC 1 and in BC 2: first OK,
        // then Cancel.
        foreach (var ok in new[] { true, false })
        {
            var done = new TaskCompletionSource<LoginOperation>();
            // Success arrives through Completed and failure through the DoLogin callback;
            // TrySetResult keeps whichever comes first.
            S.Completed = op => done.TrySetResult(op);
            Deployment.Current.Dispatcher.Invoke(() => S.DoLogin("marc@bc.test", "pw", op => { if (!op.LoginSuccess) done.TrySetResult(op); }, false, false));
            Until(() => RadWindowManager.Current.GetWindows().OfType<ModulesWindow>().Any());
            var window = RadWindowManager.Current.GetWindows().OfType<ModulesWindow>().Single();
            // Modules are listed by BC id, and the first one is preselected.
            Assert.Equal(new[] { 1, 2 }, window.Context.Modules.Select(m => m.Id));
            Assert.Equal(1, window.Context.SelectedModule.Id);
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                // Picking the second module before clicking means OK must enter BC 2, not the
                // default.
                window.Context.SelectedModule = window.Context.Modules[1];
                window.GetVisualDescendants().OfType<RadButton>().Single(b => (string)b.Content == (ok ? "OK" : "Annuler")).PerformClick();
            });
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(ok, done.Task.Result.LoginSuccess);
            Assert.Equal(!ok, done.Task.Result.IsCanceled);
            if (ok)
            {
                Assert.Equal("P-M2", S.Id);
                Assert.Equal(2, S.BC);
                Assert.Equal("BC Deux", S.BcRow.Nom);
            }
            else Assert.False(S.IsLoggedId);
        }
    }

    [Fact]
    public void A_new_App_restores_the_saved_session_and_logs_in_again_then_Logout_clears_it()
    {
        TestEnv.Login(TestEnv.User, TestEnv.Password);
        var before = S;
        // Re-reads isolated storage so the new App sees the saved session the way a fresh start
        // would.
        IsolatedStorageSettings.Reload();
        new App().RaiseStartup(new Dictionary<string, string> { { "RootUrl", TestEnv.RootUrl }, { "DataBaseName", TestEnv.Database }, { "DataBaseCRM", "crm_syvorio" } });
        Assert.NotSame(before, S);
        Until(() => S.IsLoggedId && S.BcRow != null);
        Assert.Equal("P-ADMIN", S.Id);
        Assert.Equal(TestEnv.User, S.UserName);

        bool called = false;
        Deployment.Current.Dispatcher.Invoke(() => S.Logout(() => called = true));
        Assert.True(called);
        Assert.False(S.IsLoggedId);
        Assert.Equal("", S.AccessToken);
        Assert.Equal(new Uri("\\MustLogin", UriKind.Relative), ((App)Application.Current).Navigation.Source);
        // The cleared token must also be what storage holds, not only the live session.
        IsolatedStorageSettings.Reload();
        var restored = new SessionManager();
        restored.RestoreSession();
        Assert.Equal("", restored.AccessToken);
    }

    [Fact]
    public void The_next_invoice_and_employee_numbers_count_up()
    {
        // Both sequence tables are reset on every run. Each call returns the stored value plus one
        // and advances it: 10 gives 11, then 12.
        TestEnv.Exec("CREATE TABLE IF NOT EXISTS SEQUENCE_FACTURE_1 (id INT); DELETE FROM SEQUENCE_FACTURE_1; INSERT INTO SEQUENCE_FACTURE_1 VALUES (10);"
            + "CREATE TABLE IF NOT EXISTS SEQUENCE_EMPLOYE_1 (id INT); DELETE FROM SEQUENCE_EMPLOYE_1; INSERT INTO SEQUENCE_EMPLOYE_1 VALUES (100)");
        Assert.Equal(11, TestEnv.Wait<int>(cb => S.GetNextSeqFacture(cb)));
        Assert.Equal(12, TestEnv.Wait<int>(cb => S.GetNextSeqFacture(cb)));
        Assert.Equal(101, TestEnv.Wait<int>(cb => S.GetNextSeqEmploye(cb)));
    }

    [Fact]
    public void A_changed_password_is_the_one_that_logs_in()
    {
        TestEnv.Exec("INSERT INTO personne (id, nom, prenom, usager, mot_de_passe, bc_id, admin, statut) VALUES ('P-PW', 'Roy', 'Léa', 'lea@bc1.test', 'ancien', 1, 0, 208)");
        // The quote and backslash check that the password is stored literally. ChangePassword
        // takes no callback, so the test polls the table.
        S.ChangePassword("lea@bc1.test", "nouveau'\\");
        Until(() => (string)TestEnv.Scalar("SELECT mot_de_passe FROM personne WHERE id = 'P-PW'") == "nouveau'\\");
        Assert.False(TestEnv.Login("lea@bc1.test", "ancien").LoginSuccess);
        Assert.True(TestEnv.Login("lea@bc1.test", "nouveau'\\").LoginSuccess);
        Assert.Equal("P-PW", S.Id);
    }

    [Fact]
    public void A_pager_limit_and_a_persistent_param_survive_a_new_session()
    {
        // A grid key that was never saved gets 25.
        Assert.Equal(25, new SessionManager().GetDataPagerLimit(SyvorioGrid.Educatrice + 1000));
        S.SaveDataPagerLimit(SyvorioGrid.Educatrice, 50);
        S.SavePersistentParam(SyvorioPersistent.HorairePeriode, 3);
        IsolatedStorageSettings.Reload();
        var next = new SessionManager();
        Assert.Equal(50, next.GetDataPagerLimit(SyvorioGrid.Educatrice));
        Assert.Equal(3, next.GetPersistentParam(SyvorioPersistent.HorairePeriode));
    }
}
