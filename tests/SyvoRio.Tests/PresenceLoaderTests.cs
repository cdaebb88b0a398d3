/*
 * Integration tests for the attendance loaders: the live board and status totals, the attendance
 * history and its follow-up, per-slot occupancy from real and contracted presence, processed badge
 * events and the daily group journal. Every test starts with Clean, which deletes PRE- persons and
 * 7500–7599 rows across the attendance tables. Clean then inserts three installations of BC 7500,
 * two family groups, four children, one employee and two schedule codes, which each test extends.
 * Results are read through TestEnv.Wait and usually compared after sorting by id.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class PresenceLoaderTests
{
    const int Bc = 7500;
    /// <summary>
    /// 3 March 2025, a Monday, the day most history rows use.
    /// </summary>
    static readonly DateTime D = new(2025, 3, 3);

    /// <summary>
    /// In the base data the children have personne_type_id -1 and PRE-EMP1 has type 2. Only PRE-E1
    /// holds badge PRE-PUCE1. PRE-E2 is in installation 7501 and group PRE-MF2, while the other
    /// children are in 7500 and PRE-MF1.
    /// </summary>
    const string Clean = "DELETE FROM presence WHERE id BETWEEN 7500 AND 7599; DELETE FROM presence_histo WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM installation WHERE id BETWEEN 7500 AND 7599; DELETE FROM personne WHERE id LIKE 'PRE-%'; DELETE FROM tableau WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM bc_remote_access WHERE id BETWEEN 7500 AND 7599; DELETE FROM horairecode WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM contrat WHERE id BETWEEN 7500 AND 7599; DELETE FROM contrat_detail WHERE id BETWEEN 7500 AND 7599; DELETE FROM enfant WHERE personne_id LIKE 'PRE-%';"
        + " DELETE FROM groupe_age WHERE id BETWEEN 7500 AND 7599; DELETE FROM milieu_familial WHERE id LIKE 'PRE-%'; DELETE FROM puce WHERE id LIKE 'PRE-%';"
        + " DELETE FROM service WHERE id BETWEEN 7500 AND 7599; DELETE FROM presence_ft_horaire WHERE bc_id = 7500; DELETE FROM presence_ft_presence_histo WHERE bc_id = 7500;"
        + " DELETE FROM presence_periode WHERE id BETWEEN 7500 AND 7599; DELETE FROM presence_traitement WHERE id BETWEEN 7500 AND 7599;"
        + " DELETE FROM educatrice_puce WHERE personne_id LIKE 'PRE-%'; DELETE FROM tableau_presence WHERE `key` BETWEEN 7500 AND 7599; DELETE FROM journal WHERE personne_id LIKE 'PRE-%';"
        + " INSERT INTO installation (id, nom, bc_id, statut) VALUES (7500, 'Pouponnière PRE', 7500, 208), (7501, 'Trottineurs PRE', 7500, 208), (7502, 'Annexe PRE', 7500, 208);"
        + " INSERT INTO milieu_familial (id, nom, bc_id, statut) VALUES ('PRE-MF1', 'Groupe Soleil', 7500, 208), ('PRE-MF2', 'Groupe Lune', 7500, 208);"
        + " INSERT INTO personne (id, nom, prenom, bc_id, statut, personne_type_id, installation_id, mf_id, puce_id) VALUES"
        + " ('PRE-E1', 'Roy', 'Léa', 7500, 208, -1, 7500, 'PRE-MF1', 'PRE-PUCE1'), ('PRE-E2', 'Côté', 'Noé', 7500, 208, -1, 7501, 'PRE-MF2', NULL),"
        + " ('PRE-E3', 'Gagnon', 'Zoé', 7500, 208, -1, 7500, 'PRE-MF1', NULL), ('PRE-E4', 'Lévesque', 'Éli', 7500, 208, -1, 7500, 'PRE-MF1', NULL), ('PRE-EMP1', 'Roy', 'Ana', 7500, 208, 2, 7500, NULL, NULL);"
        + " INSERT INTO horairecode (id, bc_id, code) VALUES (7500, 7500, 'M'), (7501, 7500, 'P');";

    public PresenceLoaderTests() => TestEnv.Ensure();

    [Fact]
    public void The_live_board_shows_each_child_with_the_boards_installation_and_todays_counts_per_status()
    {
        TestEnv.Exec(Clean
            + "INSERT INTO bc_remote_access (id, bc_id) VALUES (7500, 7500); INSERT INTO tableau (id, bc_remote_access_id, installation_id, ip) VALUES (7500, 7500, 7500, '10.75.0.1');"
            + "INSERT INTO presence (id, bc_id, ip, personne_id, statut) VALUES (7500, 7500, '10.75.0.1', 'PRE-E1', 1), (7501, 7500, NULL, 'PRE-E3', 0), (7502, 7500, NULL, 'PRE-E2', 2);"
            + "INSERT INTO presence_histo (id, bc_id, personne_id, start_time, end_time, statut, horairecode_id) VALUES"
            + " (7500, 7500, 'PRE-E1', CURDATE() + INTERVAL 8 HOUR, NULL, 1, NULL), (7501, 7500, 'PRE-E3', CURDATE() + INTERVAL 7 HOUR, CURDATE() + INTERVAL 9 HOUR, 1, NULL),"
            + " (7502, 7500, 'PRE-E2', CURDATE(), NULL, 2, 7500);"
            + "INSERT INTO contrat (id, bc_id, personne_id, date_debut, periodicite) VALUES (7500, 7500, 'PRE-E4', CURDATE() - INTERVAL 30 DAY, 1);"
            + "INSERT INTO contrat_detail (id, bc_id, contrat_id, semaine, dimanche, lundi, mardi, mercredi, jeudi, vendredi, samedi) VALUES (7500, 7500, 7500, 1, 1, 1, 1, 1, 1, 1, 1);");

        // For installation 7500 the board lists PRE-E1 and PRE-E3. PRE-E4, also of 7500, has no
        // presence row.
        var board = TestEnv.Wait<List<PresenceRow>>(cb => PresenceRow.LoadPresenceAsync(Bc, 7500, -1, cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { "PRE-E1", "PRE-E3" }, board.Select(r => r.PersonneId));
        // The name is Pouponnière PRE for the row whose IP matches the board at installation 7500,
        // and empty for the row without an IP.
        Assert.Equal("Pouponnière PRE", board[0].Installation);
        Assert.Equal("", board[1].Installation);
        // Statut 1 shows present.png, and PRE-E3's statut 0 row is dimmed to opacity 0.25.
        Assert.EndsWith("present.png", board[0].StatutImageSource);
        Assert.Equal(0.25, board[1].StatutImageOpacity);
        // With -1 as the installation every child loads, so PRE-E2 of 7501 appears, with
        // absent.png for its statut 2.
        var all = TestEnv.Wait<List<PresenceRow>>(cb => PresenceRow.LoadPresenceAsync(Bc, -1, -1, cb));
        Assert.EndsWith("absent.png", all.Single(r => r.PersonneId == "PRE-E2").StatutImageSource);

        // One count per statut and installation: 0, 1 and 2 come from the presence rows of PRE-E3,
        // PRE-E1 and PRE-E2. Statut 3 at 7500 matches PRE-E4, the contracted child without
        // presence.
        var counts = TestEnv.Wait<List<VPresenceTotalStatutRow>>(cb => VPresenceTotalStatutRow.LoadAsync(Bc, -1, cb));
        Assert.Equal(new[] { "0:7500:1", "1:7500:1", "2:7501:1", "3:7500:1" },
            counts.Select(r => r.Statut + ":" + r.InstallationId + ":" + r.Compte).OrderBy(s => s));
        Assert.Equal("Trottineurs PRE", counts.Single(r => r.Statut == 2).Installation);
        // Restricting to installation 7501 leaves only PRE-E2's statut 2 total.
        var one = TestEnv.Wait<List<VPresenceTotalStatutRow>>(cb => VPresenceTotalStatutRow.LoadAsync(Bc, 7501, cb));
        Assert.Equal(2, Assert.Single(one).Statut);
    }

    [Fact]
    public void Attendance_history_filters_by_child_day_installation_and_group_and_the_follow_up_adds_code_service_and_badge_installation()
    {
        // Seed: badge PRE-PUCE1 belongs to installation 7502, and service 7500 runs 07:00–11:00.
        // History row 7510 is PRE-E1's on 3 March, at installation 7500 with badge installation
        // 7501 and group PRE-MF2, although PRE-E1's own group is PRE-MF1. Rows 7512 and 7514 fall
        // on 4 March. FT 7520 links rows 7510 and 7511, and FT 7521 links row 7510 only.
        TestEnv.Exec(Clean
            + "INSERT INTO puce (id, bc_id, installation_id) VALUES ('PRE-PUCE1', 7500, 7502);"
            + "INSERT INTO service (id, bc_id, heure_debut, heure_fin) VALUES (7500, 7500, '2000-01-01 07:00:00', '2000-01-01 11:00:00');"
            + "INSERT INTO presence_histo (id, bc_id, personne_id, mf_id, installation_id, installation_puce_id, start_time, end_time, statut, horairecode_id) VALUES"
            + " (7510, 7500, 'PRE-E1', 'PRE-MF2', 7500, 7501, '2025-03-03 08:00:00', '2025-03-03 16:30:00', 1, 7501),"
            + " (7511, 7500, 'PRE-E2', 'PRE-MF2', 7501, NULL, '2025-03-03 09:00:00', '2025-03-03 12:15:00', 2, 7500),"
            + " (7512, 7500, 'PRE-E1', 'PRE-MF1', 7500, NULL, '2025-03-04 08:00:00', '2025-03-04 10:00:00', 1, NULL),"
            + " (7513, 7500, 'PRE-E3', 'PRE-MF1', 7500, NULL, '2025-03-03 08:00:00', '2025-03-03 09:00:00', 1, NULL),"
            + " (7514, 7500, 'PRE-E2', 'PRE-MF2', 7501, NULL, '2025-03-04 13:00:00', '2025-03-04 15:00:00', 1, NULL);"
            + "INSERT INTO presence_ft_presence_histo (bc_id, presence_ft_id, presence_histo_id) VALUES (7500, 7520, 7510), (7500, 7521, 7510), (7500, 7520, 7511);"
            + "INSERT INTO presence_ft_horaire (bc_id, horaire_id, presence_ft_id) VALUES (7500, 7500, 7520);"
            + "INSERT INTO presence_periode (id, date_remise_fiche_assiduite, date_reclamation_subvention) VALUES (7500, '2031-07-05', '2031-07-20'), (7501, '2031-06-05', '2031-07-05'), (7502, '2031-08-05', '2031-08-20');");
        // Sorts the ids so each expectation ignores query order.
        int[] Ids(List<PresenceHistoRow> l) => l.Select(r => r.Id).OrderBy(i => i).ToArray();

        // The child list is a comma-separated id string, so PRE-E3's row 7513 is left out. Heure
        // of 7510 is 08:00 to 16:30, that is 8.5.
        var day = TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadPresenceAsync(Bc, "PRE-E1,PRE-E2", D, D, -1, null, cb));
        Assert.Equal(new[] { 7510, 7511 }, Ids(day));
        Assert.Equal(8.5f, day.Single(r => r.Id == 7510).Heure);
        // Over two days with group PRE-MF1 this load keeps 7510 and 7512. Both belong to PRE-E1,
        // whose person group is PRE-MF1, although 7510's own mf_id is PRE-MF2.
        Assert.Equal(new[] { 7510, 7512 }, Ids(TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadPresenceAsync(Bc, "PRE-E1,PRE-E2", D, D.AddDays(1), -1, "PRE-MF1", cb))));
        // The Enfant variant with PRE-MF2 keeps 7510, 7511 and 7514, whose own mf_id is PRE-MF2,
        // and drops 7512.
        Assert.Equal(new[] { 7510, 7511, 7514 }, Ids(TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadPresenceEnfantAsync(Bc, "PRE-E1,PRE-E2", D, D.AddDays(1), -1, "PRE-MF2", cb))));
        // An empty child list yields no rows.
        Assert.Empty(TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadPresenceEnfantAsync(Bc, "", D, D, -1, null, cb)));

        // With 7501 and service 7500, 7510 is kept through its badge installation 7501, and 7511
        // and 7514 through installation 7501. 7512 (installation 7500, no badge installation) is
        // out.
        var suivi = TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadSuiviPresenceAsync(Bc, "PRE-E1,PRE-E2", D, D.AddDays(1), 7501, null, 7500, cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { 7510, 7511, 7514 }, suivi.Select(r => r.Id));
        // HoraireCode holds the code text, empty for a row without a code.
        Assert.Equal(new[] { "P", "M", "" }, suivi.Select(r => r.HoraireCode));
        // Include is true when the row overlaps the 07:00–11:00 service: 08:00–16:30 and
        // 09:00–12:15 do, 13:00–15:00 does not.
        Assert.Equal(new[] { true, true, false }, suivi.Select(r => r.Include));
        // Row 7510 gets 7502, the installation of PRE-E1's badge PRE-PUCE1. PRE-E2 has no badge,
        // so its rows get 0.
        Assert.Equal(new[] { 7502, 0, 0 }, suivi.Select(r => r.InstallationPuceDossierId));

        // Day D at installation 7500 gives PRE-E1's row 7510 and PRE-E3's row 7513.
        Assert.Equal(new[] { 7510, 7513 }, Ids(TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadSuiviPresenceEmployeAsync(Bc, D, 7500, cb))));

        Assert.Equal(new[] { 7510, 7511 }, Ids(TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadPresenceFTAsync(7520, cb))));
        // PresenceFT lists every FT id of a row as strings. It stays null, not empty, for a row
        // that has none.
        var ft = TestEnv.Wait<List<PresenceHistoRow>>(cb => PresenceHistoRow.LoadFTAsync(Bc, "PRE-E1", -1, D, D.AddDays(1), cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { 7510, 7512 }, ft.Select(r => r.Id));
        Assert.Equal(new[] { "7520", "7521" }, ft[0].PresenceFT.OrderBy(s => s));
        Assert.Null(ft[1].PresenceFT);
        Assert.Equal(7500, Assert.Single(TestEnv.Wait<List<PresenceFtHoraireRow>>(cb => PresenceFtHoraireRow.LoadAsync(Bc, cb))).HoraireId);
        Assert.Equal(3, TestEnv.Wait<List<PresenceFtPresenceHistoRow>>(cb => PresenceFtPresenceHistoRow.LoadAsync(Bc, cb)).Count);

        // Both periods whose span from date_remise_fiche_assiduite to date_reclamation_subvention
        // touches 5 July 2031 at an end load: 7500 starts on that day and 7501 ends on it. Period
        // 7502 starts in August.
        var x = new DateTime(2031, 7, 5);
        Assert.Equal(new[] { 7500, 7501 }, TestEnv.Wait<List<PresencePeriodeRow>>(cb => PresencePeriodeRow.LoadPeriodeAsync(x, cb)).Select(r => r.Id).OrderBy(i => i));
        // The claim load returns only 7501, whose date_reclamation_subvention is that day.
        Assert.Equal(7501, Assert.Single(TestEnv.Wait<List<PresencePeriodeRow>>(cb => PresencePeriodeRow.LoadPeriodeReclamationAsync(x, cb))).Id);
    }

    [Fact]
    public void Occupancy_per_time_slot_sums_the_real_presences_and_the_contracted_ones_with_names_groups_and_age_ratios()
    {
        // Seed: group Poupons has ratio 5. On 3 March PRE-E1 is present 08:00–09:00 and PRE-E2
        // 08:30–10:00, both recorded at installation 7500 and group PRE-MF1. PRE-E4 has a
        // 07:30–11:00 stay (450 minutes past midnight) on the last Saturday before today, found by
        // subtracting DAYOFWEEK days. PRE-E4 also has a contract from 30 days ago for every day
        // but Sunday.
        TestEnv.Exec(Clean
            + "INSERT INTO groupe_age (id, bc_id, description, ratio, age_min, age_max) VALUES (7500, 7500, 'Poupons', 5, 0, 18);"
            + "INSERT INTO enfant (id, bc_id, personne_id, groupe_age_id) VALUES (7500, 7500, 'PRE-E1', 7500), (7501, 7500, 'PRE-E2', 7500), (7502, 7500, 'PRE-E4', 7500);"
            + "INSERT INTO presence_histo (id, bc_id, personne_id, mf_id, installation_id, date_histo, start_time, end_time, statut) VALUES"
            + " (7520, 7500, 'PRE-E1', 'PRE-MF1', 7500, '2025-03-03', '2025-03-03 08:00:00', '2025-03-03 09:00:00', 1),"
            + " (7521, 7500, 'PRE-E2', 'PRE-MF1', 7500, '2025-03-03', '2025-03-03 08:30:00', '2025-03-03 10:00:00', 1),"
            + " (7522, 7500, 'PRE-E4', 'PRE-MF1', 7500, NULL, CURDATE() - INTERVAL DAYOFWEEK(CURDATE()) DAY + INTERVAL 450 MINUTE, CURDATE() - INTERVAL DAYOFWEEK(CURDATE()) DAY + INTERVAL 11 HOUR, 1);"
            + "INSERT INTO contrat (id, bc_id, personne_id, date_debut, periodicite, installation_id, mf_id) VALUES (7501, 7500, 'PRE-E4', CURDATE() - INTERVAL 30 DAY, 1, 7500, 'PRE-MF1');"
            + "INSERT INTO contrat_detail (id, bc_id, contrat_id, semaine, installation_id, mf_id, dimanche, lundi, mardi, mercredi, jeudi, vendredi, samedi) VALUES (7501, 7500, 7501, 1, 7500, 'PRE-MF1', 0, 1, 1, 1, 1, 1, 1);");
        // Today plus 6 minus DayOfWeek (Sunday 0 to Saturday 6) is this week's Saturday; for
        // example, a Wednesday (3) moves 3 days. The extra 420 days are 60 whole weeks, so f stays
        // a Saturday.
        var f = DateTime.Today.AddDays(420 + 6 - (int)DateTime.Today.DayOfWeek); // a Saturday, contracted though Sunday is not

        // The 15-minute slots run from 08:00 to 09:30. Slots 08:30 through 09:00 count both
        // children, so a stay ending at 09:00 still counts in the 09:00 slot, and the 09:30 end
        // slot is included.
        var real = TestEnv.Wait<List<PresenceHistoDetailRow>>(cb => PresenceHistoDetailRow.LoadViewAsync(Bc, D, D, -1, D.AddHours(8), D.AddHours(9.5), 0, 0, 15, 0, 0, cb));
        Assert.Equal(new[] { "08:00=1", "08:15=1", "08:30=2", "08:45=2", "09:00=2", "09:15=1", "09:30=1" },
            real.OrderBy(r => r.Hour).Select(r => r.HourStringFormat + "=" + r.Presence));
        // The contract alone fills f with 15 slots, minutes 450 to 660 (07:30 through 11:00),
        // which match PRE-E4's Saturday stay. Each slot counts one child.
        var entente = TestEnv.Wait<List<PresenceHistoDetailRow>>(cb => PresenceHistoDetailRow.LoadViewEntenteAsync(Bc, f, f, -1, null, null, 0, 0, 15, 0, 0, cb));
        Assert.Equal(Enumerable.Range(0, 15).Select(i => 450 + 15 * i), entente.Select(r => r.Hour).OrderBy(h => h));
        Assert.All(entente, r => Assert.Equal(1, r.Presence));

        var both = TestEnv.Wait<List<PresenceHistoDetailRow>>(cb => PresenceHistoDetailRow.LoadAsync(Bc, D, f, -1, true, null, 0, 0, 15, 0, 0, cb))
            .Where(r => r.StartTime?.Date == D || r.StartTime?.Date == f).ToList(); // all_dates is shared: other days may be there
        // Slots per child: PRE-E1's 08:00–09:00 gives 5, PRE-E2's 08:30–10:00 gives 7, and
        // PRE-E4's contracted Saturday gives 15.
        Assert.Equal(new[] { "PRE-E1:5", "PRE-E2:7", "PRE-E4:15" }, both.GroupBy(r => r.PersonneId).Select(g => g.Key + ":" + g.Count()).OrderBy(s => s));
        // At minute 600 (10:00), PRE-E2's row shows the group and installation of the history row,
        // Groupe Soleil and Pouponnière PRE, not its own PRE-MF2 and 7501. It also carries the
        // Poupons ratio 5, and NomPrenom is prenom then nom.
        var noe = both.Single(r => r.PersonneId == "PRE-E2" && r.Hour == 600);
        Assert.Equal(("Noé Côté", "Groupe Soleil", "Pouponnière PRE", 7500, "Poupons", 5, 1), (noe.NomPrenom, noe.Groupe, noe.Installation, noe.InstallationId, noe.GroupeAge, noe.Ratio, noe.Presence));
        // PRE-E4's contracted slot is dated f and carries its name, family group and age group
        // like a real presence.
        var eli = both.Single(r => r.PersonneId == "PRE-E4" && r.Hour == 450);
        Assert.Equal((f, "Éli Lévesque", "Groupe Soleil", "Poupons"), (eli.StartTime.Value.Date, eli.NomPrenom, eli.Groupe, eli.GroupeAge));
    }

    [Fact]
    public void Processed_badge_events_of_a_day_show_their_installation_end_time_and_badge_holders()
    {
        // Seed: badge PRE-PUCE1 is held by PRE-E1 through personne.puce_id and by PRE-EMP1 through
        // educatrice_puce. Events 7500 and 7501 fall on 3 March and event 7502 on 4 March. The
        // board rows tie PRE-PUCE1 to BC 7500 and PRE-PUCE2 to BC 7501.
        TestEnv.Exec(Clean
            + "INSERT INTO educatrice_puce (personne_id, puce_id) VALUES ('PRE-EMP1', 'PRE-PUCE1');"
            + "INSERT INTO presence_traitement (id, bc_id, date, duree, installation_id, puce_id) VALUES (7500, 7500, '2025-03-03 08:00:00', 30, 7500, 'PRE-PUCE1'),"
            + " (7501, 7500, '2025-03-03 09:00:00', 1, NULL, 'PRE-PUCE2'), (7502, 7500, '2025-03-04 08:00:00', 5, 7500, 'PRE-PUCE1');"
            + "INSERT INTO tableau_presence (`key`, bc_id, ip, puce_id) VALUES (7500, 7500, '10.75.0.1', 'PRE-PUCE1'), (7501, 7501, '10.75.0.2', 'PRE-PUCE2');");

        // A time of 15:00 on 3 March loads only that day's events.
        var rows = TestEnv.Wait<List<PresenceTraitementRow>>(cb => PresenceTraitementRow.LoadAsync(Bc, D.AddHours(15), cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { 7500, 7501 }, rows.Select(r => r.Id));
        // DateFin is the date plus duree minutes minus one: 08:00 + 30 − 1 = 08:29, and 09:00 + 1
        // − 1 = 09:00. NomPersonnes joins both badge holders as prenom nom, separated by a comma.
        Assert.Equal(("Pouponnière PRE", new DateTime(2025, 3, 3, 8, 29, 0), "Léa Roy,Ana Roy"), (rows[0].InstallationNom, rows[0].DateFin.Value, rows[0].NomPersonnes));
        // An event with no installation and no badge holders gets empty texts for both.
        Assert.Equal(("", new DateTime(2025, 3, 3, 9, 0, 0), ""), (rows[1].InstallationNom, rows[1].DateFin.Value, rows[1].NomPersonnes));

        // Only the BC 7500 board row loads.
        Assert.Equal("PRE-PUCE1", Assert.Single(TestEnv.Wait<List<TableauPresenceRow>>(cb => TableauPresenceRow.LoadAsync(Bc, cb))).PuceId);
    }

    [Fact]
    public void The_journal_of_a_group_creates_the_missing_rows_of_its_active_children_once_and_loads_them_with_names()
    {
        // PRE-E4 is set to statut 0 after Clean, and PRE-E1 already has a journal row for 3 March.
        TestEnv.Exec(Clean + "UPDATE personne SET statut = 0 WHERE id = 'PRE-E4';"
            + "INSERT INTO journal (personne_id, date_journal, note) VALUES ('PRE-E1', '2025-03-03', 'Bonne journée');");

        // The first call creates the missing rows; the second call checks that repeating the load
        // adds none.
        TestEnv.Wait<List<JournalRow>>(cb => JournalRow.LoadJournalAsync("PRE-MF1", D, cb));
        var rows = TestEnv.Wait<List<JournalRow>>(cb => JournalRow.LoadJournalAsync("PRE-MF1", D, cb)).OrderBy(r => r.PersonneId).ToList();
        // PRE-E4 (statut 0) gets no row. PRE-E3 gets a new row with a null note, while PRE-E1
        // keeps its note.
        Assert.Equal(new[] { "PRE-E1", "PRE-E3" }, rows.Select(r => r.PersonneId));
        Assert.Equal(new[] { "Léa Roy", "Zoé Gagnon" }, rows.Select(r => r.PrenomNom));
        Assert.Equal(new[] { "Bonne journée", null }, rows.Select(r => r.Note));
        // Two rows in all: the existing one and the single row created for PRE-E3 across both
        // calls.
        Assert.Equal(2L, TestEnv.Scalar("SELECT COUNT(*) FROM journal WHERE personne_id LIKE 'PRE-%'"));
    }
}
