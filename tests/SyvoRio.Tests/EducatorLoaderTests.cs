/*
 * Integration tests that seed educator, seniority, function, job application and installation rows
 * through raw SQL, then call the static Load…Async methods of the row classes and compare the
 * results. Each test first runs deletes scoped to the CON- person prefix or the 7600–7699 id
 * range, so reruns with fixed ids start from the same state. The loaders report through callbacks,
 * and TestEnv.Wait turns each callback into a return value. List comparisons usually sort first
 * because the order of query rows is not asserted.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class EducatorLoaderTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so TestEnv.Ensure runs before each test, ahead
    /// of any TestEnv.Exec or loader call.
    /// </summary>
    public EducatorLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Projects each row to its person id and sorts the ids, so an assertion compares the set with
    /// duplicates kept instead of the query's row order; a person linked twice appears twice.
    /// </summary>
    static string[] Persons<T>(IEnumerable<T> rows, Func<T, string> id) => rows.Select(id).OrderBy(i => i).ToArray();

    /// <summary>
    /// Shared start of the setup scripts: it removes CON- persons and installations 7600–7699 left
    /// by an earlier run, so the INSERTs with fixed ids do not collide.
    /// </summary>
    const string Clean = "DELETE FROM personne WHERE id LIKE 'CON-%'; DELETE FROM installation WHERE id BETWEEN 7600 AND 7699;";

    [Fact]
    public void Educator_details_load_by_BC_and_person_and_the_region_list_leaves_out_those_already_in_the_installation()
    {
        // Seed: CON-E1, CON-E2 and CON-E4 belong to BC 7600 and CON-E3 to BC 7601. CON-E4 alone
        // has statut 0, as does installation 7602 (Gamma, region 7699). CON-E2 is linked to
        // installations 7601 and 7602. Each side table gets one row for CON-E1 and one for another
        // person, so loads for a single person can be told apart.
        TestEnv.Exec(Clean + "DELETE FROM educatrice WHERE personne_id LIKE 'CON-%'; DELETE FROM educatrice_installation WHERE personne_id LIKE 'CON-%';"
            + "DELETE FROM educatrice_groupe_age WHERE personne_id LIKE 'CON-%'; DELETE FROM educatrice_tache WHERE personne_id LIKE 'CON-%';"
            + "DELETE FROM educatrice_diplome WHERE personne_id LIKE 'CON-%'; DELETE FROM educatrice_entite WHERE personne_id LIKE 'CON-%'; DELETE FROM educatrice_region WHERE personne_id LIKE 'CON-%';"
            + "INSERT INTO personne (id, nom, bc_id, statut, personne_type_id) VALUES ('CON-E1', 'Un', 7600, 208, 2), ('CON-E2', 'Deux', 7600, 208, 2), ('CON-E3', 'Trois', 7601, 208, 2), ('CON-E4', 'Quatre', 7600, 0, 2);"
            + "INSERT INTO educatrice (id, personne_id, echelon) VALUES (7600, 'CON-E1', 3), (7601, 'CON-E2', 1), (7602, 'CON-E3', 1), (7603, 'CON-E4', 1);"
            + "INSERT INTO installation (id, nom, bc_id, statut, region_id) VALUES (7600, 'Alpha', 7600, 208, 7600), (7601, 'Beta', 7600, 208, 7600), (7602, 'Gamma', 7600, 0, 7699);"
            + "INSERT INTO educatrice_installation (installation_id, personne_id) VALUES (7600, 'CON-E1'), (7601, 'CON-E2'), (7602, 'CON-E2'), (7601, 'CON-E3'), (7600, 'CON-E4');"
            + "INSERT INTO educatrice_groupe_age (groupe_age_id, personne_id) VALUES (7600, 'CON-E1'), (7601, 'CON-E4');"
            + "INSERT INTO educatrice_tache (tache_id, personne_id) VALUES (7600, 'CON-E1'), (7601, 'CON-E4');"
            + "INSERT INTO educatrice_diplome (diplome_id, personne_id) VALUES (7600, 'CON-E1'), (7601, 'CON-E2');"
            + "INSERT INTO educatrice_entite (entite_id, personne_id) VALUES (7600, 'CON-E1'), (7601, 'CON-E2');"
            + "INSERT INTO educatrice_region (region_id, personne_id) VALUES (7600, 'CON-E1'), (7601, 'CON-E2')");

        // With "-1" as the person, the whole of BC 7600 comes back, CON-E4 included despite its
        // statut 0. CON-E3 is absent because its bc_id is 7601.
        Assert.Equal(new[] { "CON-E1", "CON-E2", "CON-E4" }, Persons(TestEnv.Wait<List<EducatriceRow>>(cb => EducatriceRow.LoadEducatriceDetailAsync(7600, "-1", cb)), r => r.PersonneId));
        // Naming one person narrows the same load to that person, and Echelon is read back as the
        // string "3".
        Assert.Equal("3", Assert.Single(TestEnv.Wait<List<EducatriceRow>>(cb => EducatriceRow.LoadEducatriceDetailAsync(7600, "CON-E1", cb))).Echelon);
        // With all three arguments set to 7600, only CON-E2 is expected: CON-E1 and CON-E4 are
        // already linked to installation 7600, and CON-E3 is in BC 7601.
        Assert.Equal(new[] { "CON-E2" }, Persons(TestEnv.Wait<List<EducatriceRow>>(cb => EducatriceRow.LoadEducatriceFromSectorAsync(7600, 7600, 7600, cb)), r => r.PersonneId));

        // CON-E2 is linked to 7601 and 7602, but only 7601 comes back; 7602 is the installation
        // with statut 0.
        Assert.Equal(7601, Assert.Single(TestEnv.Wait<List<EducatriceInstallationRow>>(cb => EducatriceInstallationRow.LoadAsync("CON-E2", cb))).InstallationId);
        // Loading by installation 7600 drops CON-E4, the linked person with statut 0.
        Assert.Equal(new[] { "CON-E1" }, Persons(TestEnv.Wait<List<EducatriceInstallationRow>>(cb => EducatriceInstallationRow.LoadAsync(7600, cb)), r => r.PersonneId));
        // The BC load keeps CON-E2 twice, once per link, so here the link to the statut-0
        // installation 7602 counts. CON-E4 (statut 0) is not expected. CON-E3 is not expected
        // either: its own bc_id is 7601, even though installation 7601 is in BC 7600.
        Assert.Equal(new[] { "CON-E1", "CON-E2", "CON-E2" }, Persons(TestEnv.Wait<List<EducatriceInstallationRow>>(cb => EducatriceInstallationRow.LoadBcAsync(7600, cb)), r => r.PersonneId));
        // The next four lines check the age group and task tables both ways, by person and by the
        // linked id.
        Assert.Equal(7600, Assert.Single(TestEnv.Wait<List<EducatriceGroupeAgeRow>>(cb => EducatriceGroupeAgeRow.LoadAsync("CON-E1", cb))).GroupeAgeId);
        Assert.Equal(new[] { "CON-E1" }, Persons(TestEnv.Wait<List<EducatriceGroupeAgeRow>>(cb => EducatriceGroupeAgeRow.LoadAsync(7600, cb)), r => r.PersonneId));
        // Loading by person still returns CON-E4's task, although that person has statut 0 and was
        // dropped by the load by installation.
        Assert.Equal(7601, Assert.Single(TestEnv.Wait<List<EducatriceTacheRow>>(cb => EducatriceTacheRow.LoadAsync("CON-E4", cb))).TacheId);
        Assert.Equal(new[] { "CON-E1" }, Persons(TestEnv.Wait<List<EducatriceTacheRow>>(cb => EducatriceTacheRow.LoadAsync(7600, cb)), r => r.PersonneId));
        // Diploma, entity and region are checked only by person, each expecting CON-E2's single
        // link to 7601.
        Assert.Equal(7601, Assert.Single(TestEnv.Wait<List<EducatriceDiplomeRow>>(cb => EducatriceDiplomeRow.LoadAsync("CON-E2", cb))).DiplomeId);
        Assert.Equal(7601, Assert.Single(TestEnv.Wait<List<EducatriceEntiteRow>>(cb => EducatriceEntiteRow.LoadAsync("CON-E2", cb))).EntiteId);
        Assert.Equal(7601, Assert.Single(TestEnv.Wait<List<EducatriceRegionRow>>(cb => EducatriceRegionRow.LoadAsync("CON-E2", cb))).RegionId);
    }

    [Fact]
    public void Seniority_rows_are_seeded_per_union_then_count_the_capped_weekly_hours_of_eligible_codes_since_date_cumul()
    {
        // Seed: BC 7600 has three unions, and 7602 has statut 0. Only union 7600 is given a
        // schedule code (7600) in anciennete_horairecode, and CON-A1 has a date_cumul of
        // 2025-03-03 for it. CON-A1 has one shift before that date, three shifts in the weeks of 3
        // and 10 March 2025 (both Mondays) and one shift with code 7699. CON-A3 differs from the
        // others by personne_type_id 1 and a NULL hire date.
        TestEnv.Exec(Clean + "DELETE FROM syndicat WHERE id BETWEEN 7600 AND 7699; DELETE FROM anciennete_horairecode WHERE id BETWEEN 7600 AND 7699;"
            + "DELETE FROM educatrice_anciennete WHERE personne_id LIKE 'CON-%'; DELETE FROM horaire WHERE id BETWEEN 7600 AND 7699;"
            + "INSERT INTO personne (id, nom, bc_id, statut, personne_type_id, date_embauche) VALUES ('CON-A1', 'Un', 7600, 208, 2, '2024-05-01'), ('CON-A2', 'Deux', 7600, 208, 2, '2024-06-01'), ('CON-A3', 'Trois', 7600, 208, 1, NULL);"
            + "INSERT INTO syndicat (id, bc_id, nom, statut, max_heure_annee) VALUES (7600, 7600, 'CSN', 208, 520), (7601, 7600, 'FTQ', 208, 1040), (7602, 7600, 'Ancien', 0, 520);"
            + "INSERT INTO installation (id, nom, bc_id, statut, syndicat_id) VALUES (7600, 'Alpha', 7600, 208, 7600);"
            + "INSERT INTO anciennete_horairecode (id, syndicat_id, horairecode_id) VALUES (7600, 7600, 7600);"
            + "INSERT INTO educatrice_anciennete (personne_id, syndicat_id, date_cumul) VALUES ('CON-A1', 7600, '2025-03-03');"
            + "INSERT INTO horaire (id, personne_id, installation_id, horairecode_id, start_time, debut, fin, pause, ajustement) VALUES"
            + " (7600, 'CON-A1', 7600, 7600, '2025-02-24', '2025-02-24 08:00', '2025-02-24 16:00', 0, 0),"
            + " (7601, 'CON-A1', 7600, 7600, '2025-03-03', '2025-03-03 08:00', '2025-03-03 16:00', 0.5, 0),"
            + " (7602, 'CON-A1', 7600, 7600, '2025-03-04', '2025-03-04 08:00', '2025-03-04 16:00', 0, 0),"
            + " (7603, 'CON-A1', 7600, 7600, '2025-03-10', '2025-03-10 09:00', '2025-03-10 15:30', 0, 0.5),"
            + " (7604, 'CON-A1', 7600, 7699, '2025-03-11', '2025-03-11 08:00', '2025-03-11 12:00', 0, 0)");

        // Loading one person also creates its missing per-union rows: the one inserted row plus
        // two more give the count of three checked next.
        var a1 = TestEnv.Wait<List<EducatriceAncienneteRow>>(cb => EducatriceAncienneteRow.LoadAsync("CON-A1", cb));
        Assert.Equal(3L, TestEnv.Scalar("SELECT COUNT(*) FROM educatrice_anciennete WHERE personne_id = 'CON-A1'"));
        // Only unions 7600 and 7601 come back, although three rows exist. Union 7600 starts at
        // date_cumul. The week of 3 March has 7.5 hours (8 h minus a 0.5 pause) plus 8 = 15.5, but
        // counts 10, which equals max_heure_annee 520 over 52 weeks. The week of 10 March adds 6.5
        // plus 0.5 ajustement = 7, so the total is 17. The 24 February shift, before date_cumul,
        // and the code-7699 shift add nothing. Union 7601's seeded row has 0 hours and the hire
        // date.
        Assert.Equal(new[] { "7600:17:2025-03-03", "7601:0:2024-05-01" }, a1.Select(r => r.SyndicatId + ":" + r.HeureAcc.ToString("0.##") + ":" + r.DateAnc?.ToString("yyyy-MM-dd")).OrderBy(s => s));
        // Exactly one year back gives "1 an" with no day part, since zero leftover days add
        // nothing.
        Assert.Equal("1 an", EducatriceAncienneteRow.GetAncienneteDateDesc(DateTime.Today.AddYears(-1)));
        // Builds the expected text for 15 January 2024: whole years by stepping AddYears while
        // still not past today, then the leftover days. For example, on 10 March 2025 ans = 1 (15
        // January 2026 is past) and jours = 54, giving "1 an - 54 jours". The plural forms "ans"
        // and "jours" are used only above 1.
        var janvier = new DateTime(2024, 1, 15);
        int ans = 0;
        while (janvier.AddYears(ans + 1) <= DateTime.Today) ans++;
        int jours = (DateTime.Today - janvier.AddYears(ans)).Days;
        Assert.Equal(ans + (ans > 1 ? " ans" : " an") + (jours > 0 ? " - " + jours + (jours > 1 ? " jours" : " jour") : ""), EducatriceAncienneteRow.GetAncienneteDateDesc(janvier));

        // Loading the BC as of 10 March 2025 gives CON-A1 only 10 hours on union 7600, the capped
        // first week, so the week starting that day is not counted. The Where keeps this test's
        // persons out of whatever else BC 7600 holds.
        var bc = TestEnv.Wait<List<EducatriceAncienneteRow>>(cb => EducatriceAncienneteRow.LoadAsync(7600, new DateTime(2025, 3, 10), cb)).Where(r => r.PersonneId.StartsWith("CON-")).ToList();
        // CON-A2 gets seeded rows with 0 hours for unions 7600 and 7601, and union 7602 is again
        // absent.
        Assert.Equal(new[] { "CON-A1:7600:10", "CON-A1:7601:0", "CON-A2:7600:0", "CON-A2:7601:0" }, bc.Select(r => r.PersonneId + ":" + r.SyndicatId + ":" + r.HeureAcc.ToString("0.##")).OrderBy(s => s));
        // CON-A3 (personne_type_id 1, no hire date) still has no seniority row after the BC load.
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM educatrice_anciennete WHERE personne_id = 'CON-A3'"));

        // The union list itself includes 7602 despite its statut 0.
        Assert.Equal(new[] { 7600, 7601, 7602 }, TestEnv.Wait<List<SyndicatRow>>(cb => SyndicatRow.LoadAsync(7600, cb)).Select(s => s.Id).OrderBy(i => i));
    }

    [Fact]
    public void Function_hours_count_completed_replacements_since_the_last_echelon_or_evaluation_and_feed_the_recall_and_call_lists()
    {
        // Seed: statut 7600 is marked complete and 7601 is not; statut_emploi 7600 has recall
        // order 1 and 7601 order 2. CON-F1 holds function 7600 (echelon changed 1 March 2025,
        // evaluated 1 February 2025) and function 7601 (no dates). Its shifts are 4 h on 15
        // February and 6 h on 10 March under the complete replacement 7600 for function 7600, 3 h
        // under the incomplete replacement 7601, and 2 h under replacement 7602, which has no
        // function. CON-F3 has statut 209.
        TestEnv.Exec(Clean + "DELETE FROM fonction WHERE id BETWEEN 7600 AND 7699; DELETE FROM statut WHERE id BETWEEN 7600 AND 7699; DELETE FROM statut_emploi WHERE id BETWEEN 7600 AND 7699;"
            + "DELETE FROM educatrice_fonction WHERE personne_id LIKE 'CON-%'; DELETE FROM remplacement WHERE id BETWEEN 7600 AND 7699; DELETE FROM horaire WHERE id BETWEEN 7600 AND 7699;"
            + "INSERT INTO personne (id, nom, prenom, bc_id, statut, date_embauche) VALUES ('CON-F1', 'Roy', 'Léa', 7600, 208, '2025-01-01'), ('CON-F2', 'Gagnon', 'Eve', 7600, 208, '2025-01-01'), ('CON-F3', 'Côté', 'Ana', 7600, 209, NULL);"
            + "INSERT INTO installation (id, nom, bc_id, statut) VALUES (7600, 'Alpha', 7600, 208);"
            + "INSERT INTO fonction (id, description) VALUES (7600, 'Éducatrice'), (7601, 'Cuisinière');"
            + "INSERT INTO statut (id, bc_id, complete) VALUES (7600, 7600, 1), (7601, 7600, 0);"
            + "INSERT INTO statut_emploi (id, bc_id, description, ordre_liste_rappel) VALUES (7600, 7600, 'Permanent', 1), (7601, 7600, 'Temporaire', 2);"
            + "INSERT INTO educatrice_fonction (personne_id, fonction_id, dernier_changement_echelon, date_evaluation, statut_emploi_id) VALUES"
            + " ('CON-F1', 7600, '2025-03-01', '2025-02-01', 7601), ('CON-F1', 7601, NULL, NULL, 7600), ('CON-F2', 7600, NULL, NULL, 7600), ('CON-F3', 7600, NULL, NULL, 7600);"
            + "INSERT INTO remplacement (id, bc_id, personne_id, installation_id, fonction_id, statut) VALUES (7600, 7600, 'CON-F1', 7600, 7600, 7600), (7601, 7600, 'CON-F1', 7600, 7600, 7601), (7602, 7600, 'CON-F1', 7600, NULL, 7600);"
            + "INSERT INTO horaire (id, remplacement_id, personne_id, start_time, debut, fin, pause) VALUES"
            + " (7600, 7600, 'CON-F1', '2025-02-15', '2025-02-15 08:00', '2025-02-15 12:00', 0), (7601, 7600, 'CON-F1', '2025-03-10', '2025-03-10 08:00', '2025-03-10 14:30', 0.5),"
            + " (7602, 7601, 'CON-F1', '2025-03-11', '2025-03-11 08:00', '2025-03-11 11:00', 0), (7603, 7602, 'CON-F1', '2025-03-12', '2025-03-12 08:00', '2025-03-12 10:00', 0)");

        var f1 = TestEnv.Wait<List<EducatriceFonctionRow>>(cb => EducatriceFonctionRow.LoadAsync("CON-F1", cb));
        // For function 7600, the hours since the echelon date are the 6 h of 10 March plus the 2 h
        // of the function-less replacement, which gives 8. The hours since the evaluation date are
        // 4 + 6 + 2 = 12. Function 7601, which has no dates, gets only the function-less 2 h both
        // ways. The 3 h of the incomplete replacement count nowhere.
        Assert.Equal(new[] { "7600:8:12", "7601:2:2" }, f1.Select(r => r.FonctionId + ":" + r.HeureAcc.ToString("0.##") + ":" + r.HeureAccEval.ToString("0.##")).OrderBy(s => s));

        // The echelon recall list puts the hours since the echelon change into HeureAcc, names
        // people as nom then prenom, and leaves out CON-F3.
        var echelon = TestEnv.Wait<List<EducatriceFonctionRow>>(cb => EducatriceFonctionRow.LoadRappelAsync(7600, RappelFonction.Echelon, cb)).Where(r => r.PersonneId.StartsWith("CON-"));
        Assert.Equal(new[] { "Gagnon Eve:Éducatrice:0:2025-01-01", "Roy Léa:Cuisinière:2:2025-01-01", "Roy Léa:Éducatrice:8:2025-01-01" },
            echelon.Select(r => r.NomPrenom + ":" + r.Fonction + ":" + r.HeureAcc.ToString("0.##") + ":" + r.DateEmbauche?.ToString("yyyy-MM-dd")).OrderBy(s => s));
        // The evaluation variant puts the hours since date_evaluation into the same HeureAcc
        // field: 12 for CON-F1 on function 7600.
        var evaluation = TestEnv.Wait<List<EducatriceFonctionRow>>(cb => EducatriceFonctionRow.LoadRappelAsync(7600, RappelFonction.Evaluation, cb));
        Assert.Equal(12m, evaluation.Single(r => r.PersonneId == "CON-F1" && r.FonctionId == 7600).HeureAcc);

        // OrdreListeRappel follows the statut_emploi of each link: CON-F1's function 7600 uses
        // 7601 (order 2) and the other links use 7600 (order 1). With 0 as the second argument
        // CON-F3 (statut 209) is absent; with 209 it is the only row.
        var appel = TestEnv.Wait<List<EducatriceFonctionRow>>(cb => EducatriceFonctionRow.LoadAsync(7600, 0, cb));
        Assert.Equal(new[] { "CON-F1:7600:2", "CON-F1:7601:1", "CON-F2:7600:1" }, appel.Select(r => r.PersonneId + ":" + r.FonctionId + ":" + r.OrdreListeRappel).OrderBy(s => s));
        Assert.Equal("CON-F3", Assert.Single(TestEnv.Wait<List<EducatriceFonctionRow>>(cb => EducatriceFonctionRow.LoadAsync(7600, 209, cb))).PersonneId);
        Assert.Equal(new[] { "Permanent", "Temporaire" }, TestEnv.Wait<List<StatutEmploiRow>>(cb => StatutEmploiRow.LoadAsync(7600, cb)).Select(s => s.Description).OrderBy(s => s));

        // Changing FonctionId and saving must update CON-F3's existing link. GROUP_CONCAT then
        // yields "7601", whereas an added row would give two ids.
        var f3 = Assert.Single(TestEnv.Wait<List<EducatriceFonctionRow>>(cb => EducatriceFonctionRow.LoadAsync("CON-F3", cb)));
        f3.FonctionId = 7601;
        TestEnv.Wait(done => f3.SaveAsync(done));
        Assert.Equal("7601", TestEnv.Scalar("SELECT GROUP_CONCAT(fonction_id) FROM educatrice_fonction WHERE personne_id = 'CON-F3'")?.ToString());
    }

    [Fact]
    public void Job_applications_of_a_BC_load_with_their_language_and_weekly_availability_text()
    {
        TestEnv.Exec("DELETE FROM candidature WHERE id BETWEEN 7600 AND 7699; DELETE FROM langue WHERE id BETWEEN 7600 AND 7699;"
            + "INSERT INTO langue (id, bc_id, description) VALUES (7600, 7600, 'Français');"
            + "INSERT INTO candidature (id, bc_id, langue_id, lastName, monday, mondayStartTime, mondayEndTime, friday, fridayStartTime, fridayEndTime) VALUES"
            + " (7600, 7600, 7600, 'Roy', 1, '2025-01-01 07:30', '2025-01-01 17:00', 0, '2025-01-01 08:00', '2025-01-01 12:00'), (7601, 7601, NULL, 'Autre', 0, NULL, NULL, 0, NULL, NULL)");

        // Only the BC 7600 application loads, and its language description comes from langue.
        // HeuresLundi joins the time parts of the Monday start and end. HeuresVendredi is empty
        // because friday is 0, even though its times are set.
        var c = Assert.Single(TestEnv.Wait<List<CandidatureRow>>(cb => CandidatureRow.LoadAsync(7600, cb)));
        Assert.Equal(("Roy", "Français", "07:30-17:00", ""), (c.LastName, c.LangueDesc, c.HeuresLundi, c.HeuresVendredi));
    }

    [Fact]
    public void Installation_contacts_load_for_display_and_by_text_search_and_functions_of_active_installations_load_by_BC()
    {
        // Seed: installation 7602 and contact 7602 have statut 0, contact 7601 has remplacement 0,
        // and contact 7603 is in installation 7601 of BC 7601. installation_fonction has one row
        // on the statut-0 installation and one with function 7699, which no fonction row
        // describes. installation_texte holds a real newline, because \n is a C# escape inside the
        // SQL literal.
        TestEnv.Exec(Clean + "DELETE FROM installation_contact WHERE id BETWEEN 7600 AND 7699; DELETE FROM installation_fonction WHERE installation_id BETWEEN 7600 AND 7699;"
            + "DELETE FROM fonction WHERE id BETWEEN 7600 AND 7699; DELETE FROM installation_educatrice WHERE installation_id BETWEEN 7600 AND 7699;"
            + "DELETE FROM installation_frais WHERE id BETWEEN 7600 AND 7699; DELETE FROM installation_texte WHERE installation_id BETWEEN 7600 AND 7699;"
            + "INSERT INTO installation (id, nom, bc_id, statut, adresse, ville, code_postal, mode, type) VALUES (7600, 'Alpha', 7600, 208, '1 rue A', 'Laval', 'H7A1A1', 1, 2), (7601, 'Beta', 7601, 208, NULL, NULL, NULL, 0, 0), (7602, 'Gamma', 7600, 0, NULL, NULL, NULL, 0, 0);"
            + "INSERT INTO installation_contact (id, installation_id, nom, prenom, statut, remplacement) VALUES (7600, 7600, 'Roy', 'Julie', 208, 1), (7601, 7600, 'Tremblay', 'Marc', 208, 0), (7602, 7600, 'Roy', 'Paul', 0, 1), (7603, 7601, 'Roy', 'Anne', 208, 1);"
            + "INSERT INTO fonction (id, description) VALUES (7600, 'Éducatrice');"
            + "INSERT INTO installation_fonction (bc_id, fonction_id, installation_id, code_paie) VALUES (7600, 7600, 7600, 'E1'), (7600, 7600, 7602, 'E2'), (7600, 7699, 7600, 'X');"
            + "INSERT INTO personne (id, nom, bc_id, statut) VALUES ('CON-I1', 'Un', 7600, 208), ('CON-I2', 'Deux', 7600, 0);"
            + "INSERT INTO installation_educatrice (installation_id, personne_id) VALUES (7600, 'CON-I1'), (7600, 'CON-I2');"
            + "INSERT INTO installation_frais (id, installation_id, frais_id, valeur) VALUES (7600, 7600, 1, 12.5), (7601, 7601, 1, 3);"
            + "INSERT INTO installation_texte (installation_id, texte) VALUES (7600, 'Ligne 1\nLigne 2')");

        // Loading by installation returns all three contacts of 7600, statut 0 included, each
        // carrying the installation name.
        var contacts = TestEnv.Wait<List<InstallationContactRow>>(cb => InstallationContactRow.LoadAsync(7600, cb));
        Assert.Equal(new[] { 7600, 7601, 7602 }, contacts.Select(r => r.Id).OrderBy(i => i));
        Assert.All(contacts, r => Assert.Equal("Alpha", r.Installation));
        // The display load keeps only contact 7600, the one with both statut 208 and remplacement
        // 1.
        Assert.Equal(7600, Assert.Single(TestEnv.Wait<List<InstallationContactRow>>(cb => InstallationContactRow.LoadDisplayAsync(7600, cb))).Id);
        // The text search "Julie Roy" finds contact 7600 (prenom Julie, nom Roy). Adresse joins
        // adresse, ville and code_postal with spaces.
        var found = Assert.Single(TestEnv.Wait<List<InstallationContactRow>>(cb => InstallationContactRow.LoadAllAsync(7600, "Julie Roy", cb)));
        Assert.Equal((7600, "Alpha", "1 rue A Laval H7A1A1", 1, 2), (found.Id, found.Installation, found.Adresse, found.Mode, found.Type));
        // Searching "alpha" matches installation Alpha despite the case and returns its contacts
        // 7600 and 7601, without the statut-0 contact 7602.
        Assert.Equal(new[] { 7600, 7601 }, TestEnv.Wait<List<InstallationContactRow>>(cb => InstallationContactRow.LoadAllAsync(7600, "alpha", cb)).Select(r => r.Id).OrderBy(i => i));

        // Only E1 remains: E2 sits on the statut-0 installation 7602, and X on function 7699,
        // which no fonction row describes.
        Assert.Equal("E1", Assert.Single(TestEnv.Wait<List<InstallationFonctionRow>>(cb => InstallationFonctionRow.LoadBcAsync(7600, cb))).CodePaie);
        // CON-I2, which has statut 0, is left out.
        Assert.Equal("CON-I1", Assert.Single(TestEnv.Wait<List<InstallationEducatriceRow>>(cb => InstallationEducatriceRow.LoadAsync(7600, cb))).PersonneId);
        Assert.Equal(12.5m, Assert.Single(TestEnv.Wait<List<InstallationFraisRow>>(cb => InstallationFraisRow.LoadAsync(7600, cb))).Valeur);
        // The stored newline comes back as <br/>.
        Assert.Equal("Ligne 1<br/>Ligne 2", TestEnv.Wait<InstallationTexteRow>(cb => InstallationTexteRow.LoadAsync(7600, cb)).Texte);
    }
}
