/*
 * Tests six datasets against the database: domain values, old-style mail, mail recipients, sets,
 * set entries and planning days. Each test deletes and reseeds rows tagged with a DS1 prefix or
 * ids 7100-7199, loads a dataset through Load and checks its cursor with Navigate. It then edits
 * the Row found by FindRow, saves it through Write and reads the stored columns back with
 * TestEnv.Scalar. Load and Write hand their completion callback to TestEnv.Wait and read results
 * only after it returns. Effects with no hook, such as session lists or archived statuses, are
 * polled with SpinWait.SpinUntil for up to five seconds.
 */
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using Xunit;

namespace SyvoRio.Tests;

/// <summary>
/// The tests share the database and the session, so each one removes its own tagged rows before
/// inserting and a failed earlier run does not disturb the next.
/// </summary>
public class DatasetMailPlanningTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so TestEnv.Ensure runs before each of them.
    /// </summary>
    public DatasetMailPlanningTests() => TestEnv.Ensure();

    /// <summary>
    /// Registers the completion callback with Initialize before starting the load, then returns
    /// Items cast to T. load defaults to the parameterless Load, so a dataset that needs a BC
    /// argument is given a lambda such as () =&gt; ds.Load(1). Cast throws if Items holds another
    /// row type.
    /// </summary>
    static List<T> Load<T>(Dataset ds, Action load = null)
    {
        TestEnv.Wait(done => { ds.Initialize(() => done()); (load ?? ds.Load)(); });
        return ds.Items.Cast<T>().ToList();
    }

    /// <summary>
    /// Replaces AddUpdateDeleteComplete with Wait's string callback before running the write, so
    /// only the latest hook is live and Write returns on its first completion report; a delete that
    /// reports twice needs its own counter, as in the set test.
    /// </summary>
    static void Write(Dataset ds, Action write) => TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; write(); });

    /// <summary>
    /// Checks the cursor bounds for a dataset of count rows. At index 0 Bof holds and Prior stays
    /// at 0, the Next loop stops on Eof at count - 1, and one more Next stays there; for count 2
    /// the cursor ends on index 1.
    /// </summary>
    static void Navigate(Dataset ds, int count)
    {
        ds.SelectedIndex = 0;
        Assert.True(ds.Bof);
        ds.Prior();
        Assert.Equal(0, ds.SelectedIndex);
        while (!ds.Eof) ds.Next();
        Assert.Equal(count - 1, ds.SelectedIndex);
        ds.Next();
        Assert.Equal(count - 1, ds.SelectedIndex);
    }

    [Fact]
    public void DomaineValeurDataset_lists_a_domain_of_a_bc_writes_and_refreshes_the_session_values()
    {
        // Also clears descriptions starting with DS1, because rows added through Add in an earlier
        // run get ids outside 7100-7199. Rows 7102, 7103 and 7104 each differ from 7100 and 7101
        // in only bc_id or domaine, so each filter below shows what it keeps.
        TestEnv.Exec("DELETE FROM domainevaleur WHERE id BETWEEN 7100 AND 7199 OR description LIKE 'DS1%';"
            + "INSERT INTO domainevaleur (id, bc_id, domaine, description, color, type) VALUES (7100, 1, 11, 'DS1 Zèbre', '#FF0000', 0), (7101, 1, 11, 'DS1 Alpha', '#00FF00', 1),"
            + " (7102, 2, 11, 'DS1 Autre BC', '', 0), (7103, 1, 12, 'DS1 Domaine 12', '', 0), (7104, 1, 211, 'DS1 Suivi', '', 0)");
        var ds = new DomaineValeurDataset { Filter = "11" };
        // Filter 11 with Load(1) keeps only BC 1 and domain 11. The expected order, 7101 before
        // 7100, follows the descriptions alphabetically rather than the ids, so rows[0] is 7101
        // and carries the color inserted for it.
        var rows = Load<DomaineValeurOldRow>(ds, () => ds.Load(1)).Where(r => r.Description.StartsWith("DS1")).ToList();
        Assert.Equal(new[] { 7101, 7100 }, rows.Select(r => r.id));
        Assert.Equal("#00FF00", rows[0].Color);
        // Filter 200 is expected to return only the domain 211 row, and none of the rows of
        // domains 11 or 12.
        var suivi = new DomaineValeurDataset { Filter = "200" };
        Assert.Equal(new[] { 7104 }, Load<DomaineValeurOldRow>(suivi, () => suivi.Load(1)).Where(r => r.Description.StartsWith("DS1")).Select(r => r.id));
        var all = new DomaineValeurDataset();
        // With no filter, all three domains of BC 1 come back in description order, while 7102
        // stays out because it belongs to BC 2.
        Assert.Equal(new[] { 7101, 7103, 7104, 7100 }, Load<DomaineValeurOldRow>(all, () => all.Load(1)).Where(r => r.Description.StartsWith("DS1")).Select(r => r.id));

        // Reloads ds with filter 11 and BC 1, so the cursor checks and edits below run on that
        // list.
        Load<DomaineValeurOldRow>(ds, () => ds.Load(1));
        Navigate(ds, ds.Count);
        // FindRow matches on id alone, so a probe row that carries only an id is enough; it
        // returns true and makes the match the current Row.
        Assert.True(ds.FindRow(new DomaineValeurOldRow { id = 7101 }));
        Assert.Equal("DS1 Alpha", ds.Row.Description);
        ds.Row.Description = "DS1 Alpha modifiée";
        ds.Row.Type = 2;
        // Update(null) saves the current Row, and one CONCAT reads the stored description and type
        // back together.
        Write(ds, () => ds.Update(null));
        Assert.Equal("DS1 Alpha modifiée|2", TestEnv.Scalar("SELECT CONCAT(description, '|', type) FROM domainevaleur WHERE id = 7101"));

        // The test gives the new row no domain or BC; the expected 11|1 shows they come from
        // filter 11 and from the BC passed to Load(1).
        ds.Add();
        ds.Row.Description = "DS1 Nouvelle";
        ds.Row.Color = "#0000FF";
        Write(ds, () => ds.Update(null));
        Assert.Equal("11|1|#0000FF", TestEnv.Scalar("SELECT CONCAT(domaine, '|', bc_id, '|', color) FROM domainevaleur WHERE description = 'DS1 Nouvelle'"));
        // The session's value list refreshes some time after the write completes, so it is polled
        // for up to 5000 ms instead of being checked once.
        Assert.True(SpinWait.SpinUntil(() => Session.SessionManager.Dvs.Any(d => d.Description == "DS1 Nouvelle"), 5000));
        // A filter written as an expression, not a bare domain, must still allow Add and Update;
        // the test checks only that exactly one row was inserted, not which domain it got.
        var expression = new DomaineValeurDataset { Filter = "domaine = 11" };
        Load<DomaineValeurOldRow>(expression, () => expression.Load(1));
        expression.Add();
        expression.Row.Description = "DS1 Par expression";
        expression.Row.Color = "";
        Write(expression, () => expression.Update(null));
        Assert.Equal(1L, TestEnv.Scalar("SELECT COUNT(*) FROM domainevaleur WHERE description = 'DS1 Par expression'"));

        Assert.True(ds.FindRow(new DomaineValeurOldRow { id = 7100 }));
        // Delete removes the current Row, 7100, found just above, and the session list must then
        // drop its description.
        Write(ds, ds.Delete);
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM domainevaleur WHERE id = 7100"));
        Assert.True(SpinWait.SpinUntil(() => !Session.SessionManager.Dvs.Any(d => d.Description == "DS1 Zèbre"), 5000));

        // SetGrid is expected to build exactly two bound columns, Description then Color, with the
        // first header taken from DomaineValeurStrings.
        var grid = new RadGridView();
        ds.SetGrid(grid);
        Assert.Equal(new[] { "Description", "Color" }, grid.Columns.Select(c => ((GridViewBoundColumnBase)c).DataMemberBinding.Path));
        Assert.Equal(DomaineValeurStrings.DescriptionLabel, grid.Columns[0].Header);
    }

    [Fact]
    public void EmailDataset_shows_inbox_sent_and_archived_mail_and_writes_it()
    {
        // Seeds one outside person, DS1-EX, and four mails. E1, E2 and E4 go from DS1-EX to
        // P-ADMIN with recipient statuses 0, 2 and 1, and E3 goes from P-ADMIN to DS1-EX, so each
        // box filter has rows of its own.
        TestEnv.Exec("DELETE FROM personne WHERE id LIKE 'DS1-%'; DELETE FROM email WHERE id LIKE 'DS1-%' OR sujet LIKE 'DS1%'; DELETE FROM destinataire WHERE email_id LIKE 'DS1-%';"
            + "INSERT INTO personne (id, nom, prenom, bc_id) VALUES ('DS1-EX', 'Lavoie', 'Paul', 1);"
            + "INSERT INTO email (id, date, message, sujet, statut, expediteur_id, personne_id) VALUES ('DS1-E1', '2024-01-02', 'Bonjour', 'DS1 Un', 0, 'DS1-EX', 'DS1-EX'),"
            + " ('DS1-E2', '2024-01-03', 'Vieux', 'DS1 Archivé', 0, 'DS1-EX', 'DS1-EX'), ('DS1-E3', '2024-01-04', 'Envoyé', 'DS1 Envoyé', 0, 'P-ADMIN', 'P-ADMIN'),"
            + " ('DS1-E4', '2024-01-05', 'Salut', 'DS1 Quatre', 0, 'DS1-EX', 'DS1-EX');"
            + "INSERT INTO destinataire (email_id, personne_id, statut) VALUES ('DS1-E1', 'P-ADMIN', 0), ('DS1-E2', 'P-ADMIN', 2), ('DS1-E3', 'DS1-EX', 0), ('DS1-E4', 'P-ADMIN', 1)");
        var ds = new EmailDataset { Filter = "1" };
        // Filter 1 gives the sent box: only E3, whose sender is P-ADMIN, the session user (the new
        // mail below also records it as sender). PrenomNom names E3's recipient, prenom first, not
        // its sender.
        var sent = Assert.Single(Load<EmailOldRow>(ds).Where(r => r.id.StartsWith("DS1")));
        Assert.Equal("DS1-E3|Paul Lavoie", sent.id + "|" + sent.PrenomNom);
        ds.Filter = "2";
        // Filter 2 keeps only the mail whose recipient status is 2, which is E2.
        Assert.Equal(new[] { "DS1-E2" }, Load<EmailOldRow>(ds).Where(r => r.id.StartsWith("DS1")).Select(r => r.id));
        ds.Filter = "0";
        var inbox = Load<EmailOldRow>(ds).Where(r => r.id.StartsWith("DS1")).ToList();
        // Filter 0 keeps statuses 0 and 1 alike, so E1 and E4 both load with the later mail E4
        // first, while E2 stays in the archived box.
        Assert.Equal(new[] { "DS1-E4", "DS1-E1" }, inbox.Select(r => r.id));
        // The date column reads back as a DateTime with no time part.
        Assert.Equal(new DateTime(2024, 1, 5), inbox[0].Date);

        Navigate(ds, ds.Count);
        Assert.True(ds.FindRow(new EmailOldRow { id = "DS1-E1" }));
        Assert.Equal("Paul Lavoie", ds.Row.PrenomNom);
        // CopyRow carries the subject, message and sender over, but the id comes out empty: the
        // expected string ends right after the last separator.
        var copy = ds.CopyRow();
        Assert.Equal("DS1 Un|Bonjour|DS1-EX|", copy.Sujet + "|" + copy.Message + "|" + copy.Expediteur + "|" + copy.id);
        ds.Row.Sujet = "DS1 Un lu";
        Write(ds, () => ds.Update(null));
        // Only the subject was changed, so the sender column must still hold DS1-EX after the
        // save.
        Assert.Equal("DS1 Un lu|DS1-EX", TestEnv.Scalar("SELECT CONCAT(sujet, '|', expediteur_id) FROM email WHERE id = 'DS1-E1'"));

        ds.ArchiveMail(ds.Row);
        // The test has no hook to wait on for ArchiveMail, so it polls until E1's recipient status
        // becomes 2.
        Assert.True(SpinWait.SpinUntil(() => Convert.ToInt32(TestEnv.Scalar("SELECT statut FROM destinataire WHERE email_id = 'DS1-E1'")) == 2, 5000));

        ds.Add();
        ds.Row.Sujet = "DS1 Nouveau";
        ds.Row.Message = "Texte";
        Write(ds, () => ds.Update(null));
        // The new id is already set on the row, the sender defaults to P-ADMIN, and the SQL
        // comparison date > NOW() - INTERVAL 1 HOUR yields 1 when the date was stamped at save
        // time.
        Assert.Equal(ds.Row.id + "|P-ADMIN|1", TestEnv.Scalar("SELECT CONCAT(id, '|', expediteur_id, '|', date > NOW() - INTERVAL 1 HOUR) FROM email WHERE sujet = 'DS1 Nouveau'"));

        Assert.True(ds.FindRow(new EmailOldRow { id = "DS1-E4" }));
        Write(ds, ds.Delete);
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM email WHERE id = 'DS1-E4'"));
        // Runs the cleanup again, since the mail added above has a generated id and a DS1 subject.
        TestEnv.Exec(OldMailCleanup);
    }

    // The old mail box's GUID ids don't read as the newer EmailRow / DestinataireRow int ids: leave none behind.
    const string OldMailCleanup = "DELETE FROM email WHERE id LIKE 'DS1-%' OR sujet LIKE 'DS1%'; DELETE FROM destinataire WHERE email_id LIKE 'DS1-%'";

    [Fact]
    public void DestinataireDataset_lists_the_recipients_of_a_mail_with_their_names_and_writes_them()
    {
        // Recipients 7100 and 7101 belong to mail DS1-M1 and 7102 to DS1-M2, so the filter on the
        // mail id can be checked.
        TestEnv.Exec("DELETE FROM personne WHERE id LIKE 'DS1-%'; DELETE FROM destinataire WHERE id BETWEEN 7100 AND 7199 OR email_id LIKE 'DS1-%';"
            + "INSERT INTO personne (id, nom, prenom, bc_id) VALUES ('DS1-D1', 'Dubé', 'Ana', 1), ('DS1-D2', 'Roy', 'Luc', 1);"
            + "INSERT INTO destinataire (id, email_id, personne_id, statut) VALUES (7100, 'DS1-M1', 'DS1-D1', 0), (7101, 'DS1-M1', 'DS1-D2', 1), (7102, 'DS1-M2', 'DS1-D1', 0)");
        var ds = new DestinataireDataset { Filter = "DS1-M1" };
        // Only the two DS1-M1 recipients load, each with prenom and nom joined from personne. The
        // test sorts by id because the dataset's own order is not what it checks.
        var rows = Load<DestinataireOldRow>(ds).OrderBy(r => r.id).ToList();
        Assert.Equal(new[] { "Ana Dubé", "Luc Roy" }, rows.Select(r => r.Prenom + " " + r.Nom));
        // A stored status of 1 reads back as StatutEmail.Read.
        Assert.Equal(StatutEmail.Read, rows[1].Statut);

        Navigate(ds, 2);
        Assert.True(ds.FindRow(new DestinataireOldRow { id = 7100 }));
        ds.Row.Statut = StatutEmail.Archived;
        Write(ds, () => ds.Update(null));
        // StatutEmail.Archived is stored as 2, and email_id keeps its old value.
        Assert.Equal("DS1-M1|2", TestEnv.Scalar("SELECT CONCAT(email_id, '|', statut) FROM destinataire WHERE id = 7100"));

        ds.Add();
        ds.Row.Personne = "DS1-D2";
        ds.Row.Email = "DS1-M2";
        // The new recipient goes to DS1-M2 although the filter is DS1-M1, so the row's Email
        // decides the mail, not the filter; DS1-M2 then has 7102 and this row.
        Write(ds, () => ds.Update(null));
        Assert.Equal(2L, TestEnv.Scalar("SELECT COUNT(*) FROM destinataire WHERE email_id = 'DS1-M2'"));

        Assert.True(ds.FindRow(new DestinataireOldRow { id = 7101 }));
        Write(ds, ds.Delete);
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM destinataire WHERE id = 7101"));
        // Removes every recipient of a DS1 mail, including the one added here with a generated id.
        TestEnv.Exec(OldMailCleanup);
    }

    [Fact]
    public void EnsembleDataset_lists_public_and_own_sets_and_writes_them_with_their_details()
    {
        // EN1 has ressource_id -1, EN2 belongs to P-ADMIN and EN3 to DS1-X. The single detail row,
        // 7150, lets the delete at the end be checked for the set's entries.
        TestEnv.Exec("DELETE FROM ensemble WHERE id LIKE 'DS1-%' OR description LIKE 'DS1%'; DELETE FROM ensemble_detail WHERE id BETWEEN 7100 AND 7199;"
            + "INSERT INTO ensemble (id, description, days, startdate, ressource_id, theme_id) VALUES ('DS1-EN1', 'DS1 Public', 5, '2024-03-04', '-1', 7100),"
            + " ('DS1-EN2', 'DS1 Mien', 3, '2024-03-11', 'P-ADMIN', 7101), ('DS1-EN3', 'DS1 Autre', 5, '2024-03-04', 'DS1-X', 7100);"
            + "INSERT INTO ensemble_detail (id, ensemble_id, day, activite_id, time) VALUES (7150, 'DS1-EN1', 1, 'DS1-A1', 9)");
        var ds = new EnsembleDataset();
        var rows = Load<EnsembleRow>(ds).Where(r => r.id.StartsWith("DS1")).OrderBy(r => r.id).ToList();
        // Only EN1 and EN2 load, the row with ressource -1 and the session user's own row; EN3 of
        // another person does not. theme_id reads as Theme.
        Assert.Equal(new[] { "DS1-EN1", "DS1-EN2" }, rows.Select(r => r.id));
        Assert.Equal(new[] { 7100, 7101 }, rows.Select(r => r.Theme));

        Navigate(ds, ds.Count);
        Assert.True(ds.FindRow(new EnsembleRow { id = "DS1-EN2" }));
        Assert.Equal(new DateTime(2024, 3, 11), ds.Row.StartDate);
        ds.Row.Description = "DS1 Mien modifié";
        ds.Row.Theme = 7102;
        Write(ds, () => ds.Update(null));
        // The save leaves ressource_id and startdate unchanged, and DATE() drops the time part
        // before the comparison.
        Assert.Equal("DS1 Mien modifié|7102|P-ADMIN|2024-03-11", TestEnv.Scalar("SELECT CONCAT(description, '|', theme_id, '|', ressource_id, '|', DATE(startdate)) FROM ensemble WHERE id = 'DS1-EN2'"));

        ds.Add();
        ds.Row.Description = "DS1 Nouveau";
        Write(ds, () => ds.Update(null));
        // A new set given only a description is expected to store 5 days, P-ADMIN as ressource and
        // theme -1, under the id the row already carries.
        Assert.Equal(ds.Row.id + "|5|P-ADMIN|-1", TestEnv.Scalar("SELECT CONCAT(id, '|', days, '|', ressource_id, '|', theme_id) FROM ensemble WHERE description = 'DS1 Nouveau'"));

        Assert.True(ds.FindRow(new EnsembleRow { id = "DS1-EN1" }));
        // Saving EN1 without changes must leave its theme at 7100.
        Write(ds, () => ds.Update(null));
        Assert.Equal(7100, TestEnv.Scalar("SELECT theme_id FROM ensemble WHERE id = 'DS1-EN1'"));
        // Here Delete reports completion twice, so the hook forwards only the second report. The
        // check below then expects both EN1 and its detail row to be gone.
        TestEnv.Wait<string>(cb => { int n = 0; ds.AddUpdateDeleteComplete = s => { if (++n == 2) cb(s); }; ds.Delete(); });
        Assert.Equal(0L, TestEnv.Scalar("SELECT (SELECT COUNT(*) FROM ensemble WHERE id = 'DS1-EN1') + (SELECT COUNT(*) FROM ensemble_detail WHERE ensemble_id = 'DS1-EN1')"));
    }

    [Fact]
    public void EnsembleDetailDataset_lists_the_entries_of_a_set_writes_them_and_empties_the_set()
    {
        // Entries 7100 and 7101 belong to set DS1-EN9 and 7102 to DS1-EN8, which must survive the
        // set-wide delete at the end.
        TestEnv.Exec("DELETE FROM ensemble_detail WHERE id BETWEEN 7100 AND 7199 OR ensemble_id LIKE 'DS1-%';"
            + "INSERT INTO ensemble_detail (id, ensemble_id, day, activite_id, time) VALUES (7100, 'DS1-EN9', 1, 'DS1-A1', 9), (7101, 'DS1-EN9', 2, 'DS1-A2', 10), (7102, 'DS1-EN8', 1, 'DS1-A1', 9)");
        var ds = new EnsembleDetailDataset { Filter = "DS1-EN9" };
        var rows = Load<EnsembleDetailRow>(ds).OrderBy(r => r.id).ToList();
        // Day, Activite and Time read from the day, activite_id and time columns.
        Assert.Equal(new[] { "7100 1 DS1-A1 9", "7101 2 DS1-A2 10" }, rows.Select(r => $"{r.id} {r.Day} {r.Activite} {r.Time}"));

        Navigate(ds, 2);
        Assert.True(ds.FindRow(new EnsembleDetailRow { id = 7100 }));
        ds.Row.Time = 11;
        Write(ds, () => ds.Update(null));
        Assert.Equal(11, TestEnv.Scalar("SELECT time FROM ensemble_detail WHERE id = 7100"));

        ds.Add();
        // The new entry names its own set, and Ensemble, Activite and Day are written to
        // ensemble_id, activite_id and day.
        ds.Row.Ensemble = "DS1-EN9";
        ds.Row.Activite = "DS1-A3";
        ds.Row.Day = 3;
        Write(ds, () => ds.Update(null));
        Assert.Equal(3, TestEnv.Scalar("SELECT day FROM ensemble_detail WHERE activite_id = 'DS1-A3'"));

        Assert.True(ds.FindRow(new EnsembleDetailRow { id = 7101 }));
        Write(ds, ds.Delete);
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM ensemble_detail WHERE id = 7101"));

        // DeleteEnsemble takes the set row and its own callback instead of the hook, and it
        // removes every entry of DS1-EN9.
        TestEnv.Wait<string>(cb => ds.DeleteEnsemble(new EnsembleRow { id = "DS1-EN9" }, cb));
        // SUM over a comparison counts the matching rows, so 0|1 means no entry is left in EN9 and
        // EN8's single entry was kept.
        Assert.Equal("0|1", TestEnv.Scalar("SELECT CONCAT(SUM(ensemble_id = 'DS1-EN9'), '|', SUM(ensemble_id = 'DS1-EN8')) FROM ensemble_detail"));
    }

    [Fact]
    public void PlanificationDataset_lists_the_users_days_writes_them_and_deletes_a_filtered_plan()
    {
        // PL1 and PL2 belong to P-ADMIN and PL3 to DS1-X, all with DS1 activities. day is stored
        // as eight-digit year-month-day text.
        TestEnv.Exec("DELETE FROM planification WHERE id LIKE 'DS1-%' OR activite_id LIKE 'DS1-%';"
            + "INSERT INTO planification (id, activite_id, personne_id, day, hour) VALUES ('DS1-PL1', 'DS1-A1', 'P-ADMIN', '20240305', 9),"
            + " ('DS1-PL2', 'DS1-A2', 'P-ADMIN', '20240306', 10), ('DS1-PL3', 'DS1-A1', 'DS1-X', '20240305', 9)");
        // Here Filter is a SQL condition, yet PL3 of DS1-X does not load although its activity
        // matches.
        var ds = new PlanificationDataset { Filter = "activite_id LIKE 'DS1-%'" };
        var rows = Load<PlanificationRow>(ds).OrderBy(r => r.id).ToList();
        Assert.Equal(new[] { "DS1-PL1", "DS1-PL2" }, rows.Select(r => r.id));
        // PL2's text day is parsed back into the matching DateTime, and hour into an int.
        Assert.Equal(new DateTime(2024, 3, 6), rows[1].Day);
        Assert.Equal(10, rows[1].Hour);

        Navigate(ds, 2);
        Assert.True(ds.FindRow(new PlanificationRow { id = "DS1-PL1" }));
        ds.Row.Day = new DateTime(2024, 3, 8);
        ds.Row.Hour = 14;
        Write(ds, () => ds.Update(null));
        // The DateTime is written back in the same eight-digit text form.
        Assert.Equal("20240308|14", TestEnv.Scalar("SELECT CONCAT(day, '|', hour) FROM planification WHERE id = 'DS1-PL1'"));

        ds.Add();
        ds.Row.Activite = "DS1-A3";
        ds.Row.Day = new DateTime(2024, 3, 7);
        ds.Row.Hour = 11;
        Write(ds, () => ds.Update(null));
        // The new planning row carries its id before the save, and personne_id becomes the session
        // user.
        Assert.Equal(ds.Row.id + "|P-ADMIN|20240307", TestEnv.Scalar("SELECT CONCAT(id, '|', personne_id, '|', day) FROM planification WHERE activite_id = 'DS1-A3'"));

        Assert.True(ds.FindRow(new PlanificationRow { id = "DS1-PL2" }));
        Write(ds, ds.Delete);
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM planification WHERE id = 'DS1-PL2'"));

        // DeletePlanif removes the session user's rows that match the filter. PL1 and the row just
        // added go, while PL3 of DS1-X stays, as the GROUP_CONCAT shows.
        TestEnv.Wait<string>(cb => ds.DeletePlanif(cb));
        Assert.Equal("DS1-PL3", TestEnv.Scalar("SELECT GROUP_CONCAT(id) FROM planification WHERE activite_id LIKE 'DS1-%'"));
    }
}
