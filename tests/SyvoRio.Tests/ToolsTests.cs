/*
 * Drives client helpers against the running test server and database: document save and download,
 * the portal login link and its fallback, the value-in-use check, the SQL updater, the
 * role-filtered reference-table list and two UI helpers. Tests seed data with TestEnv.Exec and
 * verify it with Scalar. Shared state they change, such as Console output, the running server and
 * the session role, is put back in finally blocks.
 */
using System.Net;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using Xunit;

namespace SyvoRio.Tests;

public class ToolsTests
{
    public ToolsTests() => TestEnv.Ensure();

    [Fact]
    public void A_saved_document_downloads_with_the_same_bytes_and_an_unknown_id_shows_the_error()
    {
        // Deleting before inserting lets the test run again on the same database.
        TestEnv.Exec("DELETE FROM documents WHERE id = 'DOC-1'; INSERT INTO documents (id, file_name) VALUES ('DOC-1', 'a.bin')");
        Directory.CreateDirectory(SyvoRioServer.Server.UploadFolder);
        // The bytes include 0 and 0xFF, so any text conversion during the save or download would
        // alter them.
        File.WriteAllBytes(Path.Combine(SyvoRioServer.Server.UploadFolder, "DOC-1"), new byte[] { 0, 0xFF, 0x10 });
        // The save counts as done when UploadComplete fires, and its result string is passed on
        // but not checked.
        TestEnv.Wait<string>(cb =>
        {
            var save = new MySQLDocumentSave("DOC-1", "bin");
            save.UploadComplete += (s, e) => cb(e.Result);
            save.Execute();
        });
        var bytes = TestEnv.Wait<byte[]>(cb =>
        {
            var d = new MySQLDocumentDownload("DOC-1");
            d.DownloadComplete += (s, e) => { var m = new MemoryStream(); e.Result.CopyTo(m); cb(m.ToArray()); };
            d.Execute();
        });
        Assert.Equal(new byte[] { 0, 0xFF, 0x10 }, bytes);
        // The document lives in the syvorio_groupe schema. The row's DocumentDownloadUri is
        // fetched with a plain HttpClient, and the body must equal the stored file column.
        TestEnv.Exec("DELETE FROM syvorio_groupe.documents WHERE id = 'DOC-G1'; INSERT INTO syvorio_groupe.documents (id, file) VALUES ('DOC-G1', 'groupe')");
        using (var http = new HttpClient())
            Assert.Equal("groupe", http.GetStringAsync(new SuiviDateRow { DocumentIdCalc = "DOC-G1" }.DocumentDownloadUri).Result);

        // The download failure is looked for on Console, so output is captured. The loop below
        // polls up to 100 × 50 ms = 5 s for "404".
        var shown = new StringWriter();
        var old = Console.Out;
        Console.SetOut(shown);
        try
        {
            new MySQLDocumentDownload("DOC-unknown").Execute();
            for (int i = 0; i < 100 && !shown.ToString().Contains("404"); i++) Thread.Sleep(50);
        }
        finally { Console.SetOut(old); }
        Assert.Contains("404", shown.ToString());
    }

    [Fact]
    public void The_Zoho_link_carries_the_session_user_and_falls_back_when_the_server_fails()
    {
        // LoginToZoho runs on the dispatcher, and navigation happens later, so LastNavigated is
        // polled.
        Deployment.Current.Dispatcher.Invoke(() => new ZohoCommand().LoginToZoho());
        for (int i = 0; i < 100 && HtmlPage.Window.LastNavigated?.ToString().Contains("portal") != true; i++) Thread.Sleep(50);
        var url = HtmlPage.Window.LastNavigated.ToString();
        Assert.StartsWith(TestEnv.RootUrl + "/portal?", url);
        // The user must appear URL-escaped in the link.
        Assert.Contains(Uri.EscapeDataString(TestEnv.User), url);
        Assert.Contains("Alice", url);

        // With the server stopped, the link request fails. The server is restarted in finally with
        // the same port and connection string.
        SyvoRioServer.Server.Stop();
        try
        {
            Deployment.Current.Dispatcher.Invoke(() => new ZohoCommand().LoginToZoho());
            // LastNavigated still holds the earlier portal URL, so the loop waits until that
            // changes.
            for (int i = 0; i < 100 && HtmlPage.Window.LastNavigated.ToString().Contains("portal"); i++) Thread.Sleep(50);
            Assert.Equal("https://support.helpdesk.example/", HtmlPage.Window.LastNavigated.ToString());
        }
        finally { SyvoRioServer.Server.Start(TestEnv.Port, TestEnv.Admin + ";Database=" + TestEnv.Database); }
    }

    [Fact]
    public void IsValueUsed_finds_a_value_in_another_tables_column_and_honours_the_exception_list()
    {
        // Region 77 is referenced only from educatrice_region.
        TestEnv.Exec("INSERT INTO educatrice_region (personne_id, region_id) VALUES ('P-ADMIN', 77)");
        var util = new DatabaseUtil();
        Assert.True(TestEnv.Wait<bool>(cb => util.IsValueUsed("region", 77, cb)));
        Assert.False(TestEnv.Wait<bool>(cb => util.IsValueUsed("region", 78, cb)));
        // The last argument names tables to leave out, in quoted SQL form. Excluding the only
        // table that uses 77 makes the value count as unused.
        Assert.False(TestEnv.Wait<bool>(cb => util.IsValueUsed("region", 77, cb, "'educatrice_region'")));
        // String ids are checked too: TOO-P9 is used only by this visitemf row.
        TestEnv.Exec("DELETE FROM visitemf WHERE id = 'TOO-V1'; INSERT INTO visitemf (id, bc_id, personne_id) VALUES ('TOO-V1', 1, 'TOO-P9')");
        Assert.True(TestEnv.Wait<bool>(cb => util.IsValueUsed("personne", "TOO-P9", cb)));
    }

    [Fact]
    public void MySQLDataUpdater_runs_the_write_then_reports_completion()
    {
        TestEnv.Exec("INSERT INTO region (id, bc_id, description) VALUES (501, 1, 'Nord')");
        // Success is reported as an empty string.
        var answer = TestEnv.Wait<string>(cb => new MySQLDataUpdater(Session.SessionManager.Id, "update region set description = 'Sud' where id = 501") { UploadComplete = cb }.Execute());
        Assert.Equal("", answer);
        Assert.Equal("Sud", TestEnv.Scalar("SELECT description FROM region WHERE id = 501"));

        var failing = "update no_such_region set description = 'Sud' where id = 501";
        // A failing statement never fires UploadComplete, so the wait times out. The statement is
        // written to crm_syvorio.error_log instead, and SpinUntil allows up to 5000 ms for it to
        // appear.
        Assert.Throws<TimeoutException>(() => TestEnv.Wait<string>(cb => new MySQLDataUpdater(Session.SessionManager.Id, failing) { UploadComplete = cb }.Execute(), 2));
        Assert.True(SpinWait.SpinUntil(() => (long)TestEnv.Scalar("SELECT COUNT(*) FROM crm_syvorio.error_log WHERE sql_statement LIKE '%no_such_region%'") > 0, 5000));
    }

    [Fact]
    public void TableList_offers_the_reference_tables_of_the_role()
    {
        var s = Session.SessionManager;
        // The session role is saved here and restored in finally.
        var (admin, type) = (s.IsAdmin, s.TypePersonne);
        try
        {
            var all = new TableList(TableType.Information);
            // An admin sees domainevaleur filtered by "8" and bureau_coord. FindTable returns an
            // index, or -1 when the table is absent.
            Assert.Contains(all, r => r.TableName == "domainevaleur" && r.Filter == "8");
            Assert.Contains(all, r => r.TableName == "bureau_coord");
            Assert.True(all.FindTable("bureau_coord") >= 0);

            // As a non-admin with TypePersonne 1, the list holds exactly these three tables in
            // this order, personne is filtered by "1", and no activity tables are offered.
            s.IsAdmin = false;
            s.TypePersonne = 1;
            var parent = new TableList(TableType.Information);
            Assert.Equal(new[] { "enfant", "formation", "personne" }, parent.Select(r => r.TableName));
            Assert.Equal("1", parent.Single(r => r.TableName == "personne").Filter);
            Assert.Empty(new TableList(TableType.Activity));
            Assert.Equal(-1, parent.FindTable("bureau_coord"));
        }
        finally { (s.IsAdmin, s.TypePersonne) = (admin, type); }
    }

    [Fact]
    public void CloseAllDropDown_closes_the_open_buttons_and_AllowDisplay_hides_without_login()
    {
        // One button sits directly in the grid and the other inside a nested StackPanel, so
        // CloseAllDropDown has to walk nested children to close both.
        var split = new RadSplitButton { IsOpen = true };
        var drop = new RadDropDownButton { IsOpen = true };
        var root = new Grid();
        var panel = new StackPanel();
        panel.Children.Add(drop);
        root.Children.Add(split);
        root.Children.Add(panel);
        Patch.CloseAllDropDown(root);
        Assert.False(split.IsOpen);
        Assert.False(drop.IsOpen);

        // The test session allows display and leaves the element visible. A fresh SessionManager
        // refuses and collapses the element.
        var e = new TextBlock();
        Assert.True(Session.SessionManager.AllowDisplay(e));
        Assert.Equal(Visibility.Visible, e.Visibility);
        Assert.False(new SessionManager().AllowDisplay(e));
        Assert.Equal(Visibility.Collapsed, e.Visibility);
    }
}
