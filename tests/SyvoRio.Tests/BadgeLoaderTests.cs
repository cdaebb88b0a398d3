/*
 * Checks the badge, access-event and access-window loaders of SyvoRio.Models.Data against the
 * database. Each test runs Clean plus its own rows through TestEnv.Exec. It passes each loader the
 * callback that TestEnv.Wait supplies, compares what Wait returns, and reads writes back with
 * TestEnv.Scalar. Test rows carry the PRE- prefix or ids 7500–7599, so Clean can wipe them first.
 * BC 7501 is seeded beside BC 7500 to show what each loader leaves out.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class BadgeLoaderTests
{
    const int Bc = 7500;
    /// <summary>
    /// Monday 3 March 2025, used as both ends of the period in the event test.
    /// </summary>
    static readonly DateTime D = new(2025, 3, 3);

    /// <summary>
    /// Wipes the test rows, then seeds BC 7500 with installations and boards 7500 and 7501 and BC
    /// 7501 with 7502. It also seeds three people: PRE-B1 (puce_id PRE-P1), PRE-ANA (type 2,
    /// puce_id PRE-P7) and PRE-X of BC 7501.
    /// </summary>
    const string Clean = "DELETE FROM puce WHERE id LIKE 'PRE-%'; DELETE FROM educatrice_puce WHERE personne_id LIKE 'PRE-%';"
        + " DELETE FROM personne WHERE id LIKE 'PRE-%'; DELETE FROM installation WHERE id BETWEEN 7500 AND 7599; DELETE FROM tableau WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM bc_remote_access WHERE id BETWEEN 7500 AND 7599; DELETE FROM horaire_installation WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM horaire_installation_puce WHERE id BETWEEN 7500 AND 7599 OR puce_id LIKE 'PRE-%'; DELETE FROM evenement_acces WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM tableau_panne WHERE id BETWEEN 7500 AND 7599; DELETE FROM tableau_personne WHERE personne_id LIKE 'PRE-%';"
        + " INSERT INTO installation (id, nom, bc_id, statut) VALUES (7500, 'Pouponnière PRE', 7500, 208), (7501, 'Trottineurs PRE', 7500, 208), (7502, 'Ailleurs PRE', 7501, 208);"
        + " INSERT INTO bc_remote_access (id, bc_id) VALUES (7500, 7500), (7501, 7501);"
        + " INSERT INTO tableau (id, bc_remote_access_id, installation_id, description) VALUES (7500, 7500, 7500, 'Porte avant'), (7501, 7500, 7501, 'Porte arrière'), (7502, 7501, 7502, 'Porte ailleurs');"
        + " INSERT INTO personne (id, nom, prenom, bc_id, statut, personne_type_id, puce_id) VALUES ('PRE-B1', 'Roy', 'Léa', 7500, 208, -1, 'PRE-P1'),"
        + " ('PRE-ANA', 'Tremblay', 'Ana', 7500, 208, 2, 'PRE-P7'), ('PRE-X', 'Autre', 'Bob', 7501, 208, 2, NULL);";

    /// <summary>
    /// xUnit creates one instance per test, so Ensure runs before each test.
    /// </summary>
    public BadgeLoaderTests() => TestEnv.Ensure();

    [Fact]
    public void Badges_free_or_held_are_listed_per_BC_and_type_detached_everywhere_and_moved_to_a_new_server_ip_and_installation()
    {
        TestEnv.Exec(Clean
            + "INSERT INTO puce (id, bc_id, type, code, server, ip, installation_id) VALUES ('PRE-P1', 7500, 1, 'BADGE-1', 'SRV-A', '10.75.1.1', 7500), ('PRE-P2', 7500, 1, NULL, NULL, NULL, NULL),"
            + " ('PRE-P3', 7500, 2, NULL, 'SRV-A', '10.75.1.1', 7501), ('PRE-P4', 7500, 3, NULL, NULL, NULL, NULL), ('PRE-P5', 7500, 1, NULL, NULL, NULL, NULL),"
            + " ('PRE-P6', 7501, 1, NULL, 'SRV-A', '10.75.1.1', 7500), ('PRE-P7', 7500, 1, NULL, NULL, NULL, NULL);"
            + "INSERT INTO educatrice_puce (personne_id, puce_id) VALUES ('PRE-ANA', 'PRE-P2'), ('PRE-X', 'PRE-P5');"
            + "INSERT INTO horaire_installation_puce (id, bc_id, horaire_installation_id, puce_id) VALUES (7500, 7500, 7500, 'PRE-P2');");
        // Keeps only PRE- ids, sorted, so other rows in the database and the loaders' own order
        // don't matter.
        string[] Ids(List<PuceRow> l) => l.Select(r => r.Id).Where(i => i.StartsWith("PRE-")).OrderBy(i => i).ToArray();

        // P1 and P7 are someone's puce_id and P2 is linked to PRE-ANA, so none of them is free. P5
        // is listed although it is linked to PRE-X of BC 7501, and P6 belongs to BC 7501.
        Assert.Equal(new[] { "PRE-P3", "PRE-P4", "PRE-P5" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadPuceDispoAsync(Bc, cb))));
        // These are the free badges narrowed by type: P3 is the only type 2 badge and P4 the only
        // type 3.
        Assert.Equal(new[] { "PRE-P3" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadPuceAccesDispoAsync(Bc, cb))));
        Assert.Equal(new[] { "PRE-P4" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadPuceTableauDispoAsync(Bc, cb))));
        var held = TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadAsync(Bc, cb)).OrderBy(r => r.Id).ToList();
        // Sorted by id, there are six badges. PRE-B1 holds P1 by puce_id, PRE-ANA holds P2 by link
        // and P7 by puce_id, and P5 shows no holder despite its PRE-X link.
        Assert.Equal(new[] { "PRE-B1", "PRE-ANA", null, null, null, "PRE-ANA" }, held.Select(r => r.PersonneId));
        Assert.Equal("BADGE-1", Assert.Single(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadByIdAsync("PRE-P1", cb))).Code);
        Assert.Equal(new[] { "PRE-P4" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadAllAsync(TypePuce.Tableau, cb))));
        // A null type lists all seven PRE- badges across both BCs.
        Assert.Equal(7, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadAllAsync(null, cb))).Length);
        Assert.Equal(new[] { "PRE-P3" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadAccesAsync(Bc, cb))));
        Assert.Equal(new[] { "PRE-P4" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadTableauAsync(Bc, cb))));
        Assert.Equal(new[] { "PRE-P2" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadEducatriceAsync("PRE-ANA", cb))));
        // Unlike LoadEducatriceAsync, this adds P7, which is PRE-ANA's own puce_id.
        Assert.Equal(new[] { "PRE-P2", "PRE-P7" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadPersonneAsync("PRE-ANA", cb))));
        Assert.Equal(new[] { "PRE-P1" }, Ids(TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadPersonneAsync("PRE-B1", cb))));
        var educatrices = TestEnv.Wait<List<PuceRow>>(cb => PuceRow.LoadEducatricesAsync(Bc, cb));
        // P5:PRE-X counts although PRE-X is of BC 7501. P1 of PRE-B1, whose personne_type_id is
        // -1, is absent.
        Assert.Equal(new[] { "PRE-P2:PRE-ANA", "PRE-P5:PRE-X", "PRE-P7:PRE-ANA" }, educatrices.Select(r => r.Id + ":" + r.PersonneId).OrderBy(s => s));
        Assert.Equal("PRE-P2", Assert.Single(TestEnv.Wait<List<EducatricePuceRow>>(cb => EducatricePuceRow.LoadAsync("PRE-ANA", cb))).PuceId);

        TestEnv.Wait(done => PuceRow.RemovePuceAsync("PRE-P2", Bc, done));
        // No link to P2 is left in either table. The expected value is 0L because the objects
        // compared must both be long, the type the sum comes back as.
        Assert.Equal(0L, TestEnv.Scalar("SELECT (SELECT COUNT(*) FROM educatrice_puce WHERE puce_id = 'PRE-P2') + (SELECT COUNT(*) FROM horaire_installation_puce WHERE puce_id = 'PRE-P2')"));
        TestEnv.Wait(done => PuceRow.UpdateServerAsync(Bc, "SRV-A", "SRV-B", done));
        // Only BC 7500's SRV-A badges, P1 and P3, move to SRV-B; P6 of BC 7501 keeps SRV-A.
        Assert.Equal("PRE-P1:SRV-B,PRE-P3:SRV-B,PRE-P6:SRV-A", TestEnv.Scalar("SELECT GROUP_CONCAT(id, ':', server ORDER BY id) FROM puce WHERE server IS NOT NULL AND id LIKE 'PRE-%'"));
        TestEnv.Wait(done => PuceRow.UpdateIpAndInstallationAsync(Bc, "10.75.1.1", "10.75.1.9", 7500, 7501, done));
        Assert.Equal("PRE-P1:10.75.1.9:7501,PRE-P3:10.75.1.1:7501,PRE-P6:10.75.1.1:7500", TestEnv.Scalar("SELECT GROUP_CONCAT(id, ':', ip, ':', installation_id ORDER BY id) FROM puce WHERE ip IS NOT NULL AND id LIKE 'PRE-%'"));

        // The two-digit pairs come back in reverse order and upper-cased: CA FE 02 00 01 00 49 a0
        // becomes A0 49 00 01 00 02 FE CA.
        Assert.Equal("A04900010002FECA", PuceRow.ReversePuceId("CAFE0200010049a0"));
        // A 4-digit input gives ERR_L.
        Assert.Equal("ERR_L", PuceRow.ReversePuceId("CAFE"));
    }

    [Fact]
    public void Door_access_events_of_a_BC_are_paged_with_holder_window_and_installation_filtered_by_person_and_installation_and_purged_by_period()
    {
        // On D, events 7500 and 7501 are P1 at board 7500 at 08:00 and 20:00, and 7502 is P2 at
        // board 7501. Event 7503 is the unknown badge P9 at board 7500, 7504 is at BC 7501's
        // board, and 7505 comes two days later. P1's window 7500 runs on Mondays from 07:00 to
        // 18:00.
        TestEnv.Exec(Clean
            + "INSERT INTO puce (id, bc_id, code) VALUES ('PRE-P1', 7500, 'BADGE-1'), ('PRE-P2', 7500, NULL);"
            + "INSERT INTO educatrice_puce (personne_id, puce_id) VALUES ('PRE-ANA', 'PRE-P2');"
            + "INSERT INTO horaire_installation (id, bc_id, installation_id, tableau_id, description, debut, fin, lundi) VALUES (7500, 7500, 7500, 7500, 'Semaine', '2000-01-01 07:00:00', '2000-01-01 18:00:00', 1);"
            + "INSERT INTO horaire_installation_puce (id, bc_id, horaire_installation_id, puce_id) VALUES (7500, 7500, 7500, 'PRE-P1');"
            + "INSERT INTO evenement_acces (id, tableau_id, puce_id, date) VALUES (7500, 7500, 'PRE-P1', '2025-03-03 08:00:00'), (7501, 7500, 'PRE-P1', '2025-03-03 20:00:00'),"
            + " (7502, 7501, 'PRE-P2', '2025-03-03 09:00:00'), (7503, 7500, 'PRE-P9', '2025-03-03 10:00:00'), (7504, 7502, 'PRE-P1', '2025-03-03 11:00:00'), (7505, 7500, 'PRE-P1', '2025-03-05 08:00:00');");

        Assert.Equal(new[] { 7500, 7501, 7503, 7505 }, TestEnv.Wait<List<EvenementAccesRow>>(cb => EvenementAccesRow.LoadAsync(7500, cb)).Select(r => r.Id).OrderBy(i => i));

        // Installation -1 means no filter (compare the 7500 call below), and the call asks for
        // page 0 of size 2. The lambda packs list and count into one tuple. The count of 4 is
        // events 7500–7503, listed newest first.
        var (page0, count) = TestEnv.Wait<(List<EvenementAccesRow>, int)>(cb => EvenementAccesRow.LoadBCAsync(Bc, D, D, "", -1, -1, 0, 2, (l, c) => cb((l, c))));
        Assert.Equal(4, count);
        Assert.Equal(new[] { 7501, 7503 }, page0.Select(r => r.Id));
        // Event 7501 is named from PRE-B1, whose puce_id is P1, last name first. It has no window
        // because 20:00 is after 18:00.
        Assert.Equal(("Roy Léa", "", "PRE-B1", "Pouponnière PRE", "BADGE-1"), (page0[0].PersonneNom, page0[0].ModeleAcces, page0[0].PersonneId, page0[0].InstallationNom, page0[0].PuceCode));
        // An unknown badge gives no name and its id in place of a code.
        Assert.Equal(("", "PRE-P9"), (page0[1].PersonneNom, page0[1].PuceCode));
        var page1 = TestEnv.Wait<(List<EvenementAccesRow>, int)>(cb => EvenementAccesRow.LoadBCAsync(Bc, D, D, "", -1, -1, 1, 2, (l, c) => cb((l, c)))).Item1;
        Assert.Equal(new[] { 7502, 7500 }, page1.Select(r => r.Id));
        // PRE-ANA is found through the link to P2, not her puce_id, and a badge without a code
        // shows its id.
        Assert.Equal(("Tremblay Ana", "PRE-ANA", "Trottineurs PRE", "PRE-P2"), (page1[0].PersonneNom, page1[0].PersonneId, page1[0].InstallationNom, page1[0].PuceCode));
        Assert.Equal("Semaine", page1[1].ModeleAcces);
        // PRE-X has no events, so only 7502 remains.
        var person = TestEnv.Wait<(List<EvenementAccesRow>, int)>(cb => EvenementAccesRow.LoadBCAsync(Bc, D, D, "PRE-ANA, PRE-X", -1, 2, 0, 10, (l, c) => cb((l, c))));
        Assert.Equal((1, 7502), (person.Item2, Assert.Single(person.Item1).Id));
        var installation = TestEnv.Wait<(List<EvenementAccesRow>, int)>(cb => EvenementAccesRow.LoadBCAsync(Bc, D, D, "", 7500, -1, 0, 10, (l, c) => cb((l, c))));
        Assert.Equal(3, installation.Item2);
        Assert.Equal(new[] { 7501, 7503, 7500 }, installation.Item1.Select(r => r.Id));

        TestEnv.Wait(done => EvenementAccesRow.DeleteBCAsync(Bc, D, D, done));
        // 7504 belongs to BC 7501 and 7505 falls outside D, so both remain.
        Assert.Equal("7504,7505", TestEnv.Scalar("SELECT GROUP_CONCAT(id ORDER BY id) FROM evenement_acces WHERE id BETWEEN 7500 AND 7599"));
    }

    [Fact]
    public void Access_windows_are_listed_per_installation_board_and_default_the_free_ones_for_a_badge_and_a_badges_links_are_removed()
    {
        // BC 7500's windows are 7500 Jour and 7501 Soir at installation and board 7500, and 7502
        // Matin at 7501; 7503 belongs to BC 7501. P1 is linked to 7500, 7502 and BC 7501's 7503,
        // and P2 to 7501.
        TestEnv.Exec(Clean
            + "INSERT INTO horaire_installation (id, bc_id, installation_id, tableau_id, description, defaut_parent, defaut_employe) VALUES (7500, 7500, 7500, 7500, 'Jour', 1, 0),"
            + " (7501, 7500, 7500, 7500, 'Soir', 0, 1), (7502, 7500, 7501, 7501, 'Matin', 1, 1), (7503, 7501, 7502, 7502, 'Ailleurs', 1, 1);"
            + "INSERT INTO horaire_installation_puce (id, bc_id, horaire_installation_id, puce_id) VALUES (7500, 7500, 7500, 'PRE-P1'), (7501, 7500, 7502, 'PRE-P1'), (7502, 7500, 7501, 'PRE-P2'), (7503, 7501, 7503, 'PRE-P1');"
            + "INSERT INTO tableau_panne (id, bc_id, tableau_id, description) VALUES (7500, 7500, 7500, 'Hors ligne'), (7501, 7500, 7501, 'Relais');"
            + "INSERT INTO tableau_personne (personne_id, tableau_id) VALUES ('PRE-B1', 7500), ('PRE-ANA', 7501);");
        int[] Hi(List<HoraireInstallationRow> l) => l.Select(r => r.Id).OrderBy(i => i).ToArray();
        int[] Hip(List<HoraireInstallationPuceRow> l) => l.Select(r => r.Id).OrderBy(i => i).ToArray();

        Assert.Equal(new[] { 7500, 7501 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadAsync(7500, cb))));
        Assert.Equal(new[] { 7500, 7501, 7502 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadAllBCAsync(Bc, cb))));
        Assert.Equal(new[] { 7502 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadAccesAsync(7501, Bc, cb))));
        // The parent default is set on 7500 and 7502 and the employee default on 7501 and 7502.
        // Window 7503 has both but belongs to BC 7501.
        Assert.Equal(new[] { 7500, 7502 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadDefautParentAccesBCAsync(Bc, cb))));
        Assert.Equal(new[] { 7501, 7502 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadDefautEmployeAccesBCAsync(Bc, cb))));
        Assert.Equal(new[] { 7500 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadDefautParentAccesInstallationAsync(7500, cb))));
        Assert.Equal(new[] { 7501 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadDefautEmployeAccesInstallationAsync(7500, cb))));
        Assert.Equal(new[] { 7502 }, Hi(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadTableauAsync(7501, cb))));
        // Soir is the only BC 7500 window P1 lacks. Its text joins the installation, board and
        // window descriptions with dashes.
        var dispo = Assert.Single(TestEnv.Wait<List<HoraireInstallationRow>>(cb => HoraireInstallationRow.LoadHoraireDispoAsync("PRE-P1", Bc, cb)));
        Assert.Equal("Pouponnière PRE - Porte avant - Soir", dispo.DescriptionDispo);

        // Links 7500 and 7502 point to windows at 7500, while link 7501 points to window 7502 at
        // 7501.
        Assert.Equal(new[] { 7500, 7502 }, Hip(TestEnv.Wait<List<HoraireInstallationPuceRow>>(cb => HoraireInstallationPuceRow.LoadAsync(7500, cb))));
        Assert.Equal(new[] { 7501 }, Hip(TestEnv.Wait<List<HoraireInstallationPuceRow>>(cb => HoraireInstallationPuceRow.LoadAccesAsync(7501, Bc, cb))));
        Assert.Equal(new[] { 7500, 7501, 7502 }, Hip(TestEnv.Wait<List<HoraireInstallationPuceRow>>(cb => HoraireInstallationPuceRow.LoadAllBCAsync(Bc, cb))));
        Assert.Equal(new[] { 7500, 7501, 7503 }, Hip(TestEnv.Wait<List<HoraireInstallationPuceRow>>(cb => HoraireInstallationPuceRow.LoadAccesPuceAsync("PRE-P1", cb))));
        TestEnv.Wait(done => HoraireInstallationPuceRow.DeleteAccesAsync("PRE-P1", done));
        // P1's links are removed in both BCs.
        Assert.Equal("7502", TestEnv.Scalar("SELECT GROUP_CONCAT(id) FROM horaire_installation_puce WHERE id BETWEEN 7500 AND 7599"));

        Assert.Equal(new[] { 7500, 7501 }, TestEnv.Wait<List<TableauRow>>(cb => TableauRow.LoadAsync(7500, cb)).Select(r => r.Id).OrderBy(i => i));
        Assert.Equal(new[] { 7500, 7501 }, TestEnv.Wait<List<TableauRow>>(cb => TableauRow.LoadBCAsync(Bc, cb)).Select(r => r.Id).OrderBy(i => i));
        // Both faults belong to BC 7500, so the single result shows faults are taken per board.
        Assert.Equal("Hors ligne", Assert.Single(TestEnv.Wait<List<TableauPanneRow>>(cb => TableauPanneRow.LoadAsync(7500, cb))).Description);
        Assert.Equal("PRE-B1", Assert.Single(TestEnv.Wait<List<TableauPersonneRow>>(cb => TableauPersonneRow.LoadAsync(7500, cb))).PersonneId);
    }
}
