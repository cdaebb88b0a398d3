/*
 * Seeds a test database with replacement requests and their shifts, expenses, texts, employee
 * requests and calls. It then checks what each loader returns against values worked out by hand
 * from that seed. Every loader reports through a callback, so each call goes through TestEnv.Wait,
 * which hands back the value the callback receives. Rows use ids 7300–7399 and people use the SCH-
 * prefix, and each test deletes those ranges before inserting, so a rerun starts from the same
 * data.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class ReplacementLoaderTests
{
    /// <summary>
    /// TestEnv.Ensure runs before every test, because xUnit builds a new instance of the class for
    /// each fact.
    /// </summary>
    public ReplacementLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Seeds three people in bc 7300 and SCH-Z in bc 7301, so the bc filter has a row to reject. It
    /// also clears installations, requests and shifts in the test range, and it ends with a
    /// semicolon because each test appends more statements.
    /// </summary>
    const string Personnes = "DELETE FROM personne WHERE id LIKE 'SCH-%'; INSERT INTO personne (id, nom, prenom, bc_id, statut, telephone1) VALUES"
        + " ('SCH-A','Ahn','Alice',7300,208,NULL),('SCH-B','Blais','Bruno',7300,208,'514-555-0002'),('SCH-C','Côté','Chloé',7300,208,NULL),('SCH-Z','Zed','Zoé',7301,208,NULL);"
        + " DELETE FROM installation WHERE id BETWEEN 7300 AND 7399; DELETE FROM remplacement WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire WHERE id BETWEEN 7300 AND 7399;";

    /// <summary>
    /// D1 and D2 are the first and last shift days of request 7330, and D3 is the only shift day of
    /// request 7331.
    /// </summary>
    static readonly DateTime D1 = new(2031, 3, 4), D2 = new(2031, 3, 5), D3 = new(2031, 3, 7);

    /// <summary>
    /// Turns a loader that hands a List&lt;T&gt; to a callback into a plain return value, so
    /// assertions can read the list directly.
    /// </summary>
    static List<T> Load<T>(Action<Action<List<T>>> start) => TestEnv.Wait(start);

    [Fact]
    public void Replacement_requests_list_dates_hours_names_and_page_with_their_shifts_and_expenses()
    {
        // Request 7332 has statut -1. Request 7331 has a NULL creator and modifier, and its
        // installation has no phone and voiture_requise 0, which gives the empty-value cases
        // checked below.
        TestEnv.Exec(Personnes + "DELETE FROM horaire_frais WHERE id BETWEEN 7300 AND 7399; DELETE FROM remplacement_frais WHERE id BETWEEN 7300 AND 7399;"
            + "DELETE FROM remplacement_texte WHERE remplacement_id BETWEEN 7300 AND 7399; DELETE FROM remplacement_demande_employe WHERE remplacement_id BETWEEN 7300 AND 7399;"
            + "INSERT INTO installation (id, nom, bc_id, telephone1, voiture_requise) VALUES (7300,'Inst Nord',7300,'514-555-7300',1),(7301,'Inst Sud',7300,NULL,0);"
            + "INSERT INTO remplacement (id, bc_id, installation_id, personne_id, personne_creation_id, personne_modification_id, statut) VALUES"
            + " (7330,7300,7300,'SCH-B','SCH-A','SCH-C',1),(7331,7300,7301,'SCH-C',NULL,NULL,2),(7332,7300,7300,'SCH-B',NULL,NULL,-1);"
            + "INSERT INTO horaire (id, bc_id, personne_id, remplacement_id, start_time, debut, fin, pause, ajustement, approuve_cpe, approuve_employe, type) VALUES"
            + " (7330,7300,'SCH-B',7330,'2031-03-04','2031-03-04 08:00','2031-03-04 12:00',0.5,0.25,1,1,0),"
            + " (7331,7300,'SCH-B',7330,'2031-03-05','2031-03-05 07:30','2031-03-05 16:00',0,NULL,1,1,0),"
            + " (7332,7300,'SCH-C',7331,'2031-03-07','2031-03-07 09:00','2031-03-07 11:00',NULL,NULL,NULL,NULL,0);"
            + "INSERT INTO horaire_frais (id, horaire_id, valeur) VALUES (7330,7330,5),(7331,7331,6),(7332,7332,7);"
            + "INSERT INTO remplacement_frais (id, remplacement_id, valeur) VALUES (7330,7330,10),(7331,7331,11);"
            + "INSERT INTO remplacement_texte (remplacement_id, texte) VALUES (7330,'Apporter les clés');"
            + "INSERT INTO remplacement_demande_employe (personne_id, remplacement_id, note) VALUES ('SCH-B',7330,'Disponible'),('SCH-C',7331,NULL)");

        // Only 7330 and 7331 come back; 7332, the request with statut -1, is left out.
        var rows = Load<RemplacementRow>(cb => RemplacementRow.LoadAsync(7300, 0, "", cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7330, 7331 }, rows.Keys.Order());
        var r = rows[7330];
        // Heure sums the request's shifts. Shift 7330 runs 08:00–12:00, so 4 − 0.5 pause + 0.25
        // adjustment = 3.75; shift 7331 runs 07:30–16:00 with no pause, giving 8.5; together
        // 12.25. The dates come from the first and last shift, and HeureDebut is the first shift's
        // start.
        Assert.Equal((D1, D2, D1.AddHours(8), 12.25m), (r.DateDebut, r.DateFin, r.HeureDebut, r.Heure));
        // The candidate name is expected surname first, while the creator and modifier names on
        // the next line are first name first.
        Assert.Equal(("Inst Nord", "514-555-7300", "Blais Bruno", "514-555-0002", true), (r.InstallationDesc, r.InstallationTel, r.CandidatePrenomNom, r.CandidateTel, r.Voiture));
        Assert.Equal(("Alice Ahn", "Chloé Côté"), (r.CreationNom, r.ModificationNom));
        // Request 7331 has a NULL creator, so it gets an empty name rather than null; its
        // 09:00–11:00 shift with NULL pause counts 2 hours.
        Assert.Equal((D3, 2m, "", false), (rows[7331].DateDebut, rows[7331].Heure, rows[7331].CreationNom, rows[7331].Voiture));
        // A second argument of 1 keeps only 7330, the request with statut 1.
        Assert.Equal(7330, Assert.Single(Load<RemplacementRow>(cb => RemplacementRow.LoadAsync(7300, 1, "", cb))).Id);
        // The third argument is an SQL subquery of request ids; SCH-C's only shift belongs to
        // request 7331.
        Assert.Equal(7331, Assert.Single(Load<RemplacementRow>(cb => RemplacementRow.LoadAsync(7300, 0, "select remplacement_id from horaire where personne_id = 'SCH-C'", cb))).Id);

        // The ranged loader also hands back the total match count. Searching "Blais" from D1 to D2
        // finds one request, with the same 12.25 hours as the unranged loader.
        var (list, count) = TestEnv.Wait<(List<RemplacementRow>, int)>(cb => RemplacementRow.LoadAsyncRanged("Blais", 0, 0, 10, 7300, 0, 0, null, "", 0, D1, D2, 0, "", (l, n) => cb((l, n))));
        Assert.Equal((1, 7330, 12.25m), (count, Assert.Single(list).Id, list[0].Heure));
        (list, count) = TestEnv.Wait<(List<RemplacementRow>, int)>(cb => RemplacementRow.LoadAsyncRanged("", 0, 1, 1, 7300, 0, 0, null, "", 0, null, null, 0, "", (l, n) => cb((l, n))));
        Assert.Equal((2, 7331), (count, Assert.Single(list).Id));

        // Loading by request id gives each shift its own hours as floats, 3.75 and 8.5 as worked
        // out above.
        var shifts = Load<HoraireRow>(cb => HoraireRow.LoadHoraireRemplacement(7330, cb)).ToDictionary(h => h.Id);
        Assert.Equal((3.75f, 8.5f), (shifts[7330].Heure, shifts[7331].Heure));
        // Searches bc 7300 from D1 to D3 by "Blais" and expects only shift 7330, still with 3.75
        // hours.
        var conflicts = Load<HoraireRow>(cb => HoraireRow.LoadHoraireRemplacement(7300, D1, D3, -1, 0, 0, true, "Blais", 0, cb));
        Assert.Equal((7330, 3.75f), (Assert.Single(conflicts).Id, conflicts[0].Heure));
        // With bc -1 and no dates, status 2 and a first-name-first full name find shift 7332,
        // whose request 7331 has statut 2.
        Assert.Equal(7332, Assert.Single(Load<HoraireRow>(cb => HoraireRow.LoadHoraireRemplacement(-1, null, null, 2, 0, 0, false, "Chloé Côté", 0, cb))).Id);

        // Request 7330's shift expenses are those of its two shifts. The next loader takes
        // comma-separated request ids and also finds expense 7332 through shift 7332 of request
        // 7331.
        Assert.Equal(new[] { 7330, 7331 }, Load<HoraireFraisRow>(cb => HoraireFraisRow.LoadRemplacementASync(7330, cb)).Select(f => f.Id).Order());
        Assert.Equal(new[] { 7330, 7331, 7332 }, Load<HoraireFraisRow>(cb => HoraireFraisRow.LoadExistsASync("7330,7331", cb)).Select(f => f.Id).Order());
        Assert.Equal(7330, Assert.Single(Load<RemplacementFraisRow>(cb => RemplacementFraisRow.LoadAsync(7330, cb))).Id);
        Assert.Equal("Apporter les clés", TestEnv.Wait<RemplacementTexteRow>(cb => RemplacementTexteRow.LoadAsync(7330, cb)).Texte);
        // A request without text yields null, not an empty row.
        Assert.Null(TestEnv.Wait<RemplacementTexteRow>(cb => RemplacementTexteRow.LoadAsync(7332, cb)));
        Assert.Equal("SCH-B", TestEnv.Wait<RemplacementDemandeEmployeRow>(cb => RemplacementDemandeEmployeRow.LoadAsync(7330, cb)).PersonneId);
    }

    [Fact]
    public void Replacement_calls_come_with_reason_names_installation_and_the_replacement_hours()
    {
        // All three calls concern request 7340. Call 7340 is dated now and the other two
        // 2031-03-01; 7341 is the only call with statut 0, and 7342 is made by SCH-Z of bc 7301.
        TestEnv.Exec(Personnes + "DELETE FROM appel_raison WHERE id BETWEEN 7300 AND 7399; DELETE FROM appel_remplacement WHERE id BETWEEN 7300 AND 7399;"
            + "INSERT INTO installation (id, nom, bc_id) VALUES (7300,'Inst Nord',7300);"
            + "INSERT INTO appel_raison (id, bc_id, description) VALUES (7300,7300,'Pas disponible');"
            + "INSERT INTO remplacement (id, bc_id, installation_id, personne_id, statut) VALUES (7340,7300,7300,'SCH-B',1);"
            + "INSERT INTO horaire (id, bc_id, remplacement_id, start_time, debut, fin, pause, type) VALUES (7340,7300,7340,'2031-03-04','2031-03-04 08:00','2031-03-04 12:00',NULL,0),"
            + " (7341,7300,7340,'2031-03-05','2031-03-05 13:00','2031-03-05 17:30',0.5,0);"
            + "INSERT INTO appel_remplacement (id, personne_id, personne_rempl_id, horaire_id, remplacement_id, statut, appel_raison_id, date) VALUES"
            + " (7340,'SCH-B','SCH-A',7340,7340,1,7300,NOW()),(7341,'SCH-C','SCH-A',7341,7340,0,NULL,'2031-03-01'),(7342,'SCH-Z','SCH-A',7340,7340,2,NULL,'2031-03-01')");

        // The second argument is a comma-separated list of shift ids. With "-1" and false only
        // call 7340 comes back, with its reason text and both names surname first.
        var a = Assert.Single(Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadAsync(7300, "7340, 7341", "-1", false, cb)));
        Assert.Equal((7340, "Pas disponible", "Blais Bruno", "Ahn Alice"), (a.Id, a.DescRaison, a.PersonneNomPrenom, a.PersonneRemplNomPrenom));
        // Passing SCH-C with true finds that person's call 7341 instead.
        Assert.Equal(7341, Assert.Single(Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadAsync(7300, "7340,7341", "SCH-C", true, cb))).Id);

        // A request id of 0 gives null, not an empty list.
        Assert.Null(TestEnv.Wait<List<AppelRemplacementRow>>(cb => AppelRemplacementRow.LoadRemplacementAsync(0, true, true, cb)));
        var calls = Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadRemplacementAsync(7340, false, false, cb)).ToDictionary(c => c.Id);
        // By request, calls 7340 and 7342 come back, but 7341, the call with statut 0, does not.
        Assert.Equal(new[] { 7340, 7342 }, calls.Keys.Order());
        var c = calls[7340];
        // Heures sums the request's shifts. 08:00–12:00 with a NULL pause is 4, and 13:00–17:30
        // less a 0.5 pause is also 4, so 8. The computed dates are the first and last shift days.
        Assert.Equal(("Pas disponible", "Blais Bruno", "Inst Nord", D1, D2, 8m), (c.DescRaison, c.PersonneNomPrenom, c.CPERemplacement, c.DebutRemplacementCalc, c.FinRemplacementCalc, c.Heures));
        // Given D1, every call of request 7340 comes back.
        Assert.Equal(new[] { 7340, 7341, 7342 }, Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadRemplacementDateAsync(7340, D1, cb)).Select(x => x.Id).Order());
        // Given the current time, only 7340, the call dated now, remains. Ids are limited to the
        // test range because other rows in the table may also match.
        Assert.Equal(new[] { 7340 }, Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadRemplacementDateAsync(7340, DateTime.Now, cb)).Select(x => x.Id).Where(id => id >= 7300 && id < 7400));
        // For bc 7300, an empty person with true gives 7340 and 7341; SCH-B with false gives only
        // call 7340.
        Assert.Equal(new[] { 7340, 7341 }, Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadRemplacementAsync(7300, "", true, cb)).Select(x => x.Id).Order());
        Assert.Equal(7340, Assert.Single(Load<AppelRemplacementRow>(cb => AppelRemplacementRow.LoadRemplacementAsync(7300, "SCH-B", false, cb))).Id);
    }
}
