/*
 * Checks the static follow-up loaders, each of which hands its rows to a callback, against seeded
 * data. They cover follow-up definitions, their dated instances with due and reminder dates,
 * professional development hours per period, letter templates, reminder subscriptions and
 * settings, due-reminder counts including the management schema, home visits and user options.
 * Every test starts with Base, which deletes rows tagged SUI- or with ids 7400-7499, then seeds
 * people, three milieu_familial rows and follow-ups S1 to S5 in BC 7400. BC 7401 holds the rows
 * that must stay out. Each call goes through TestEnv.Wait, which returns the value passed to the
 * callback, and dates are built from Today, so the expectations move with the run day.
 */
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class FollowUpLoaderTests
{
    public FollowUpLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Read once when the class is first used, so every test builds its dates from the same day.
    /// </summary>
    static readonly DateTime Today = DateTime.Today;
    /// <summary>
    /// Formats dates with the application's DateConverter for the text date and date_reelle columns
    /// of suivi_date.
    /// </summary>
    static string D(DateTime d) => DateConverter.ConvertDateToString(d);
    /// <summary>
    /// ISO form for the date_d and date_reelle_d columns.
    /// </summary>
    static string Q(DateTime d) => d.ToString("yyyy-MM-dd");

    /// <summary>
    /// internal, so other classes in the test assembly can reuse it. The deletes come first so
    /// reruns start empty. Of the people, SUI-P2 and SUI-P3 have no mf_id, only SUI-P2 has a
    /// date_embauche, and SUI-X1 is the one person in BC 7401.
    /// </summary>
    internal const string Base =
        "DELETE FROM suivi WHERE id LIKE 'SUI-%'; DELETE FROM suivi_date WHERE id LIKE 'SUI-%';"
        + "DELETE FROM suivi_text WHERE suivi_date_id LIKE 'SUI-%'; DELETE FROM suivi_date_template WHERE suivi_date_id LIKE 'SUI-%'; DELETE FROM suivi_document WHERE suivi_date_id LIKE 'SUI-%';"
        + "DELETE FROM suivi_date_reglement WHERE id BETWEEN 7400 AND 7499; DELETE FROM suivi_template WHERE id BETWEEN 7400 AND 7499; DELETE FROM visitemf_suivi_date WHERE suivi_date_id LIKE 'SUI-%';"
        + "DELETE FROM visitemf WHERE id LIKE 'SUI-%'; DELETE FROM personne WHERE id LIKE 'SUI-%'; DELETE FROM personne_crm WHERE id LIKE 'SUI-%'; DELETE FROM personne_mf WHERE personne_id LIKE 'SUI-%'; DELETE FROM educatrice_fonction WHERE personne_id LIKE 'SUI-%';"
        + "DELETE FROM milieu_familial WHERE id LIKE 'SUI-%'; DELETE FROM documents WHERE id LIKE 'SUI-%'; DELETE FROM installation WHERE id BETWEEN 7400 AND 7499; DELETE FROM bureau_coord WHERE id BETWEEN 7400 AND 7499;"
        + "DELETE FROM domainevaleur WHERE id BETWEEN 7400 AND 7499; DELETE FROM reglement WHERE id BETWEEN 7400 AND 7499; DELETE FROM reglement_chapitre WHERE id BETWEEN 7400 AND 7499;"
        + "DELETE FROM reglement_section WHERE id BETWEEN 7400 AND 7499; DELETE FROM reglement_detail WHERE id BETWEEN 7400 AND 7499; DELETE FROM rappel WHERE id BETWEEN 7400 AND 7499;"
        + "DELETE FROM rappel_bc WHERE rappel_id BETWEEN 7400 AND 7499; DELETE FROM rappel_personne WHERE rappel_id BETWEEN 7400 AND 7499; DELETE FROM rappel_personne_crm WHERE rappel_id BETWEEN 7400 AND 7499;"
        + "DELETE FROM rappel_suivi_user WHERE id BETWEEN 7400 AND 7499; DELETE FROM rappel_suivi_user_crm WHERE id BETWEEN 7400 AND 7499; DELETE FROM liste_rappel_param WHERE bc_id BETWEEN 7400 AND 7499;"
        + "DELETE FROM user_option WHERE personne_id LIKE 'SUI-%'; DELETE FROM user_crm_option WHERE personne_id LIKE 'SUI-%';"
        + "INSERT INTO personne (id, nom, prenom, usager, bc_id, statut, personne_type_id, mf_id, secteur, assistante, bac, date_embauche) VALUES"
        + " ('SUI-P1', 'Roy', 'Lea', 'lea@sui.test', 7400, 208, 2, 'SUI-MF1', 'Nord', 0, 0, NULL), ('SUI-P2', 'Cote', 'Ana', 'ana@sui.test', 7400, 208, 229, NULL, NULL, 1, 0, '2021-02-03'),"
        + " ('SUI-P3', 'Lac', 'Jo', NULL, 7400, 208, 229, NULL, NULL, 1, 0, NULL), ('SUI-P5', 'Roy', 'Zoe', NULL, 7400, 208, 2, 'SUI-MF3', 'Sud', 0, 1, NULL),"
        + " ('SUI-E1', 'Gagnon', 'Marc', NULL, 7400, 208, 3, NULL, NULL, 0, 0, NULL), ('SUI-E2', 'Paquette', 'Eve', NULL, 7400, 208, 3, NULL, NULL, 0, 0, NULL), ('SUI-X1', 'Autre', 'Bc', 'x@sui.test', 7401, 208, 3, NULL, NULL, 0, 0, NULL);"
        + "INSERT INTO milieu_familial (id, nom, bc_id, statut, date_reconnaissance, id_rsg_assurance, agente_ped_id, ville) VALUES ('SUI-MF1', 'Garderie Soleil', 7400, 208, '2020-05-01', 7401, 'SUI-AG', 'Laval'),"
        + " ('SUI-MF2', 'Garderie Lune', 7400, 209, NULL, NULL, NULL, NULL), ('SUI-MF3', 'Garderie Etoile', 7400, 208, NULL, NULL, NULL, NULL);"
        + "INSERT INTO suivi (id, bc_id, suivi_type, sub_type, frequence, unite, frequence_rappel, unite_rappel, titre, email_actif) VALUES"
        + " ('SUI-S1', 7400, 211, 0, 194, 1, 195, 2, 'Assurance', 1), ('SUI-S2', 7400, 230, 0, 196, 10, 196, 3, 'Inspection', 0), ('SUI-S3', 7400, 203, 2, 196, 30, 196, 5, 'Contravention', 1),"
        + " ('SUI-S4', 7400, 240, 0, 212, NULL, NULL, NULL, 'Evacuation', 0), ('SUI-S5', 7400, 199, 1, 216, 1, 195, 1, 'Perfectionnement', 1);";

    [Fact]
    public void Follow_up_definitions_load_by_type_sub_type_and_type_list()
    {
        // Adds S6, with S5's type but another sub_type; S7, with a type of its own; and S8, of
        // type 199 in BC 7401.
        TestEnv.Exec(Base + "INSERT INTO suivi (id, bc_id, suivi_type, sub_type, titre, email_actif) VALUES ('SUI-S6', 7400, 199, 3, 'Secourisme', 0), ('SUI-S7', 7400, 204, 0, 'Entente', 0), ('SUI-S8', 7401, 199, 1, 'Ailleurs', 0)");
        // Runs a loader and returns its ids sorted, so the assertions do not depend on load order.
        List<string> Ids(Action<Action<List<SuiviRow>>> load) => TestEnv.Wait(load).Select(r => r.Id).OrderBy(i => i).ToList();

        // Type and sub-type together leave S5 alone, since S6 differs in sub_type and S8 in BC.
        Assert.Equal(new[] { "SUI-S5" }, Ids(cb => SuiviRow.LoadAsync(7400, SuiviType.Formation, SubType.Perfectionnement, cb)));
        // Type alone adds S6, so the test expects SuiviType.Formation to select the type-199
        // definitions of BC 7400.
        Assert.Equal(new[] { "SUI-S5", "SUI-S6" }, Ids(cb => SuiviRow.LoadAsync(7400, SuiviType.Formation, cb)));
        // The list form takes the types as text. For this list, with its uneven spaces and a
        // non-numeric entry, the test expects the 199 and 211 definitions, and not S2 of type 230.
        Assert.Equal(new[] { "SUI-S1", "SUI-S5", "SUI-S6" }, Ids(cb => SuiviRow.LoadAsync(7400, "199, 211,230,x", cb)));
        // All seven definitions of BC 7400, S1 to S7, with S8 of BC 7401 left out.
        Assert.Equal(7, Ids(cb => SuiviRow.LoadAllAsync(7400, cb)).Count);
        // LoadAutreAsync returns S2 alone by default, and nothing when its last argument is false.
        Assert.Equal(new[] { "SUI-S2" }, Ids(cb => SuiviRow.LoadAutreAsync(7400, cb)));
        Assert.Empty(Ids(cb => SuiviRow.LoadAutreAsync(7400, cb, false)));
        // LoadAdminFormationAsync leaves out S2 and S7 and keeps the other five.
        Assert.Equal(new[] { "SUI-S1", "SUI-S3", "SUI-S4", "SUI-S5", "SUI-S6" }, Ids(cb => SuiviRow.LoadAdminFormationAsync(7400, cb)));
    }

    [Fact]
    public void Follow_up_instances_load_per_person_MF_installation_visit_and_group_with_due_and_reminder_dates()
    {
        // Seeds S1 instances for three people and two installations, and two S3 instances in MF1,
        // of which D8 has visibilite 0. It adds a child note D7A under D7 and three S4 instances
        // across installations. D7 also gets two regulation articles, two document links and a
        // link to visit V1, and D5 gets a date_reelle 20 days ahead.
        TestEnv.Exec(Base + "INSERT INTO personne_mf (mf_id, personne_id) VALUES ('SUI-MF1', 'SUI-P2'); INSERT INTO educatrice_fonction (fonction_id, personne_id) VALUES (7400, 'SUI-P1'), (7401, 'SUI-P5'); INSERT INTO documents (id, id_rsg_assurance) VALUES ('SUI-DOC1', 7401);"
            + "INSERT INTO installation (id, nom, bc_id, statut, mode) VALUES (7400, 'Installation Nord', 7400, 208, 0), (7401, 'Installation Sud', 7400, 208, 1);"
            + "INSERT INTO suivi_date (id, suivi_id, personne_id, mf_id, installation_id, date, visibilite, note, value, parent_id) VALUES"
            + $" ('SUI-D1', 'SUI-S1', 'SUI-P1', 'SUI-MF1', NULL, '{D(Today.AddMonths(-11))}', 1, NULL, NULL, NULL), ('SUI-D2', 'SUI-S1', 'SUI-P2', NULL, NULL, '{D(Today.AddYears(-2))}', 1, NULL, NULL, NULL),"
            + $" ('SUI-D3', 'SUI-S1', 'SUI-P3', NULL, NULL, '{D(Today)}', 1, NULL, NULL, NULL), ('SUI-D4', 'SUI-S1', 'SUI-P5', 'SUI-MF2', NULL, '{D(Today)}', 1, NULL, NULL, NULL),"
            + $" ('SUI-D5', 'SUI-S1', NULL, NULL, 7400, '{D(Today)}', 1, NULL, NULL, NULL), ('SUI-D6', 'SUI-S1', NULL, NULL, 7401, '{D(Today)}', 1, NULL, NULL, NULL),"
            + $" ('SUI-D7', 'SUI-S3', 'SUI-P1', 'SUI-MF1', NULL, '{D(Today)}', 1, 'Porte ouverte', NULL, NULL), ('SUI-D8', 'SUI-S3', 'SUI-P1', 'SUI-MF1', NULL, '{D(Today)}', 0, NULL, NULL, NULL),"
            + " ('SUI-D7A', NULL, NULL, NULL, NULL, NULL, 1, 'Suivi fait', 1, 'SUI-D7'),"
            + $" ('SUI-D9', 'SUI-S4', 'SUI-P1', NULL, 7400, '{D(Today)}', 1, NULL, NULL, NULL), ('SUI-D10', 'SUI-S4', 'SUI-P1', NULL, 7400, '{D(Today)}', 1, NULL, NULL, NULL),"
            + $" ('SUI-D11', 'SUI-S4', 'SUI-P1', NULL, 7401, '{D(Today)}', 1, 'concluant', NULL, NULL); UPDATE suivi_date SET date_reelle = '{D(Today.AddDays(20))}' WHERE id = 'SUI-D5';"
            + "INSERT INTO reglement (id, code) VALUES (7400, 'RSG'); INSERT INTO reglement_chapitre (id, reglement_id) VALUES (7400, 7400); INSERT INTO reglement_section (id, reglement_chapitre_id) VALUES (7400, 7400);"
            + "INSERT INTO reglement_detail (id, code, reglement_section_id) VALUES (7400, '12', 7400), (7401, '15', 7400);"
            + "INSERT INTO suivi_date_reglement (id, suivi_date_id, reglement_detail_id) VALUES (7400, 'SUI-D7', 7400), (7401, 'SUI-D7', 7401);"
            + "INSERT INTO suivi_document (document_id, suivi_date_id) VALUES ('SUI-DOC1', 'SUI-D7'), ('SUI-DOC2', 'SUI-D7'); INSERT INTO visitemf_suivi_date (suivi_date_id, visitemf_id) VALUES ('SUI-D7', 'SUI-V1'), ('SUI-D8', 'SUI-V1');"
            + "INSERT INTO suivi_text (suivi_date_id, texte) VALUES ('SUI-D9', 'Exercice concluant'); INSERT INTO suivi_date_template (suivi_date_id, suivi_template_id) VALUES ('SUI-D9', 7400)");

        // With no person and no other filter, the S1 instances D1, D2 and D4 load. D3 of SUI-P3
        // and the installation instances D5 and D6 do not.
        var personnes = TestEnv.Wait<List<SuiviDateRow>>(cb => SuiviDateRow.LoadSuiviPersonne(7400, "SUI-S1", null, false, false, "", 0, cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { "SUI-D1", "SUI-D2", "SUI-D4" }, personnes.Select(r => r.Id));
        var (d1, d2) = (personnes[0], personnes[1]);
        // NomPrenom puts nom before prenom.
        Assert.Equal("Roy Lea", d1.NomPrenom);
        // DateReconnaissance comes from the person's milieu_familial when there is one, as for D1,
        // and otherwise from the person's date_embauche, as for D2.
        Assert.Equal(new DateTime(2020, 5, 1), d1.DateReconnaissance);
        Assert.Equal(new DateTime(2021, 2, 3), d2.DateReconnaissance);
        // The due date is one year after the recorded date: for D1, 11 months ago plus a year puts
        // it one month ahead. The reminder falls two months before that, one month ago, and
        // DateRappel equals the stored reminder.
        Assert.Equal(Today.AddMonths(-11).AddYears(1), d1.DatePrevue);
        Assert.Equal(Today.AddMonths(-11).AddYears(1).AddMonths(-2), d1.DateRappelDB);
        Assert.Equal(d1.DateRappel, d1.DateRappelDB);
        // D1, whose reminder has passed but whose due date is still ahead, expects Delay 5. D2,
        // whose due date passed a year ago, expects 4.
        Assert.Equal(5, d1.Delay);
        Assert.Equal(Today.AddYears(-1).AddMonths(-2), d2.DateRappelDB);
        Assert.Equal(4, d2.Delay);
        // Passing the loaded person with the flag set narrows the list to that person's instance,
        // D1.
        var p1 = TestEnv.Wait<PersonneRow>(cb => PersonneRow.LoadByIdAsync("SUI-P1", cb));
        Assert.Equal("SUI-D1", Assert.Single(TestEnv.Wait<List<SuiviDateRow>>(cb => SuiviDateRow.LoadSuiviPersonne(7400, "SUI-S1", p1, true, false, "", 0, cb))).Id);
        // IsCPE is static and shared, so finally resets it for the other tests.
        SyvoRioUrl.IsCPE = true;
        try
        {
            // In this mode, with the BC list "7400" and the argument 208, only D1 loads;
            // DateReconnaissance stays null and Delay is still 5.
            var cpe = Assert.Single(TestEnv.Wait<List<SuiviDateRow>>(cb => SuiviDateRow.LoadSuiviPersonne(7400, "SUI-S1", null, true, false, "7400", 208, cb)));
            Assert.Equal(("SUI-D1", "Roy Lea", null, 5), (cpe.Id, cpe.NomPrenom, cpe.DateReconnaissance, cpe.Delay));
        }
        finally { SyvoRioUrl.IsCPE = false; }

        // With the arguments 1 and 1, the MF loader returns a single row while the count it passes
        // reports 2 matches. DocumentIdCalc reaches SUI-DOC1 through MF1's id_rsg_assurance 7401,
        // the same value the document holds.
        var (page, count) = TestEnv.Wait<(List<SuiviDateRow>, int)>(cb => SuiviDateRow.LoadSuiviMf("", 0, 1, 1, 7400, "SUI-S1", null, false, 0, "", (l, n) => cb((l, n))));
        Assert.Equal(2, count);
        var mf = Assert.Single(page);
        Assert.Equal(("SUI-D1", "Garderie Soleil", "SUI-DOC1"), (mf.Id, mf.NomMF, mf.DocumentIdCalc));
        // Filtering on agente_ped_id SUI-AG, which only MF1 carries, gives a count of 1.
        Assert.Equal(1, TestEnv.Wait<(List<SuiviDateRow>, int)>(cb => SuiviDateRow.LoadSuiviMf("", 0, 0, 10, 7400, "SUI-S1", null, true, 0, "SUI-AG", (l, n) => cb((l, n)))).Item2);

        // Only D5 of installation 7400 comes back, not D6 of 7401. Its date_reelle, 20 days ahead,
        // stands as the due date, and the reminder falls two months earlier.
        var (insts, instCount) = TestEnv.Wait<(List<SuiviDateRow>, int)>(cb => SuiviDateRow.LoadSuiviInstallation("", 0, 0, 10, 7400, "SUI-S1", null, true, 0, (l, n) => cb((l, n))));
        var inst = Assert.Single(insts);
        Assert.Equal((1, "SUI-D5", "Installation Nord", 5), (instCount, inst.Id, inst.NomMF, inst.Delay));
        Assert.Equal((Today.AddDays(20), Today.AddDays(20).AddMonths(-2)), (inst.DatePrevue, inst.DateRappelDB.Value));

        // D7 loads for visit V1, while D8 of the same visit stays out through visibilite 0.
        // Articles joins the reglement code with each detail code, Sujet takes the note of the
        // child D7A, and NbDocs counts both document links, though only SUI-DOC1 exists in
        // documents.
        var suivi = Assert.Single(TestEnv.Wait<List<SuiviDateRow>>(cb => SuiviDateRow.LoadSuivi(7400, SuiviType.Contravention, 2, "", -1, "", null, "", "SUI-V1", cb)));
        Assert.Equal(("SUI-D7", "Garderie Soleil", "Contravention", "RSG 12, RSG 15", "Suivi fait", 2), (suivi.Id, suivi.NomMF, suivi.SuiviTitre, suivi.Articles, suivi.Sujet, suivi.NbDocs));
        // D7 is dated today, and the expected reminder is 25 days ahead.
        Assert.Equal(Today.AddDays(25), suivi.DateRappelDB);
        Assert.Equal(2, TestEnv.Wait<List<SuiviDateReglementRow>>(cb => SuiviDateReglementRow.LoadAsync("SUI-D7", cb)).Count);

        var visite = Assert.Single(TestEnv.Wait<List<SuiviDateRow>>(cb => SuiviDateRow.LoadSuiviVisite("SUI-V1", cb)));
        // S3's sub_type 2 reads as SubType.Soutien.
        Assert.Equal(("SUI-D7", "Contravention", SubType.Soutien), (visite.Id, visite.SuiviTitre, visite.SubType));

        // With the text concluant and installation 7400, D9 matches through its suivi_text. D10
        // has no text, and D11 has the word only in its note and sits in installation 7401.
        var groupe = Assert.Single(TestEnv.Wait<List<SuiviDateRow>>(cb => SuiviDateRow.LoadGroupe(7400, SuiviType.Evacuation, 0, "", -1, "concluant", "-1", 7400, cb)));
        Assert.Equal(("SUI-D9", "Roy Lea", "Evacuation"), (groupe.Id, groupe.NomPrenom, groupe.SuiviTitre));
        // S4 has no frequency, and the test expects the far-future sentinel DateTime as its
        // reminder date.
        Assert.Equal(new DateTime(9999, 12, 31), groupe.DateRappelDB);
        Assert.Equal("Exercice concluant", TestEnv.Wait<SuiviTextRow>(cb => SuiviTextRow.LoadAsync("SUI-D9", cb)).Texte);
        Assert.Equal(7400, Assert.Single(TestEnv.Wait<List<SuiviDateTemplateRow>>(cb => SuiviDateTemplateRow.LoadSuiviAsync("SUI-D9", cb))).SuiviTemplateId);
    }

    [Fact]
    public void Professional_development_hours_add_up_over_the_current_previous_and_before_previous_periods()
    {
        // l anchors the periods: the test later expects the current period to end at l plus one
        // year and the previous one to end at l.
        var l = SuiviDateRow.GetLast31Mars();
        // PD1 and PD2 are S5 instances for SUI-P1 and SUI-P5. G1 and G2 are PD1's period groups,
        // G1 starting the day after l and G2 a year earlier. Through note3, H1 and H2 (2.5 and 1
        // hours) hang from G1 and H3 (4 hours) from G2.
        TestEnv.Exec(Base + "INSERT INTO suivi_date (id, suivi_id, personne_id, mf_id, date, date_d, date_reelle_d, note2, note3, parent_id, value, traiter, type1) VALUES"
            + " ('SUI-PD1', 'SUI-S5', 'SUI-P1', 'SUI-MF1', '20200401', '2020-04-01', NULL, NULL, NULL, NULL, NULL, 0, NULL), ('SUI-PD2', 'SUI-S5', 'SUI-P5', 'SUI-MF3', '20200229', '2020-04-01', NULL, NULL, NULL, NULL, NULL, 0, NULL),"
            + $" ('SUI-G1', NULL, NULL, NULL, NULL, '{Q(l.AddDays(1))}', '{Q(l.AddYears(1))}', '1', NULL, 'SUI-PD1', NULL, 0, 1), ('SUI-G2', NULL, NULL, NULL, NULL, '{Q(l.AddYears(-1).AddDays(1))}', '{Q(l)}', '1', NULL, 'SUI-PD1', NULL, 0, 0),"
            + " ('SUI-H1', NULL, NULL, NULL, NULL, NULL, NULL, NULL, 'SUI-G1', 'SUI-PD1', 2.5, 1, 0), ('SUI-H2', NULL, NULL, NULL, NULL, NULL, NULL, NULL, 'SUI-G1', 'SUI-PD1', 1, 0, 0),"
            + " ('SUI-H3', NULL, NULL, NULL, NULL, NULL, NULL, NULL, 'SUI-G2', 'SUI-PD1', 4, 0, 1)");

        var periode = TestEnv.Wait<List<SuiviDatePerfectionnement>>(cb => SuiviDateRow.LoadPerfectionnement(7400, "", false, "", true, "", 0, cb)).Select(p => p.SuiviDate).ToList();
        // PD2 comes before PD1, and PD2's person, SUI-P5, has bac 1, which shows as Diplome.
        Assert.Equal(new[] { "SUI-PD2", "SUI-PD1" }, periode.Select(r => r.Id));
        Assert.True(periode[0].Diplome);
        // PD2 is dated on a leap day, and AddYears moves that to the 28th in a common year. The
        // expected due date is the day before this year's anniversary while it is still ahead, and
        // the day before next year's once it is reached.
        var leapDay = new DateTime(2020, 2, 29).AddYears(Today.Year - 2020);
        Assert.Equal(Today >= leapDay ? leapDay.AddYears(1).AddDays(-1) : leapDay.AddDays(-1), periode[0].DatePrevue);
        var r = periode[1];
        Assert.Equal(("Garderie Soleil", "Roy Lea", true, false), (r.NomMF, r.NomPrenom, r.Perfectionnement, r.Diplome));
        // The current hours, 3.5, are G1's entries 2.5 + 1; the previous hours, 4, are H3 under
        // G2; nothing falls in the period before that.
        Assert.Equal((3.5, 2.5, 2.5), (r.Heure, r.ProgEducDevEnfantHeure, r.MinProgEducDevEnfantHeure));
        Assert.Equal((4.0, 4.0, 2.0), (r.HeurePrec, r.ProgEducDevEnfantHeurePrec, r.MinProgEducDevEnfantHeurePrec));
        Assert.Equal((0.0, 0.0, 3.0), (r.HeurePrePrec, r.ProgEducDevEnfantHeurePrePrec, r.MinProgEducDevEnfantHeurePrePrec));
        // Paye is set only for the current period, the one holding H1, the sole entry with traiter
        // 1.
        Assert.Equal((true, false, false), (r.Paye, r.PayePrec, r.PayePrePrec));
        Assert.Equal((true, true, false), (r.HeureBeforeStart, r.HeurePrecBeforeStart, r.HeurePrePrecBeforeStart));
        // The reminder falls one month before the current period's end, l plus one year.
        Assert.Equal(l.AddYears(1).AddMonths(-1), r.DateRappelDB);
        Assert.Equal(r.DateRappel, r.DateRappelDB);

        // With the third argument true and the last one 1, only PD1 loads, with the same hour
        // totals, and the two period ends appear as DateEcheance and DateEcheancePrec.
        var jour = Assert.Single(TestEnv.Wait<List<SuiviDatePerfectionnement>>(cb => SuiviDateRow.LoadPerfectionnement(7400, "", true, "", true, "", 1, cb))).SuiviDate;
        Assert.Equal(("SUI-PD1", 3.5, 4.0, 4.0), (jour.Id, jour.Heure.Value, jour.HeurePrec.Value, jour.ProgEducDevEnfantHeurePrec.Value));
        Assert.Equal((true, true), (jour.HeureBeforeStart, jour.HeurePrecBeforeStart));
        Assert.Equal((l.AddYears(1), l), (jour.DateEcheance, jour.DateEcheancePrec));

        // Returns the detail ids sorted.
        List<string> Ids(Action<Action<List<SuiviDateDetail>>> load) => TestEnv.Wait(load).Select(d => d.SuiviDate.Id).OrderBy(i => i).ToList();
        // PD1's groups are G1 and G2. PerfDetail for G1 gives the hour entries whose note3 names
        // G1, and SuiviDateDetail returns the hour entries when its flag is true and the groups
        // when it is false.
        Assert.Equal(new[] { "SUI-G1", "SUI-G2" }, Ids(cb => SuiviDateRow.LoadSuiviDateGroupeDetail("SUI-PD1", cb)));
        Assert.Equal(new[] { "SUI-H1", "SUI-H2" }, Ids(cb => SuiviDateRow.LoadPerfDetail("SUI-PD1", "SUI-G1", cb)));
        Assert.Equal(new[] { "SUI-H1", "SUI-H2", "SUI-H3" }, Ids(cb => SuiviDateRow.LoadSuiviDateDetail("SUI-PD1", true, cb)));
        Assert.Equal(new[] { "SUI-G1", "SUI-G2" }, Ids(cb => SuiviDateRow.LoadSuiviDateDetail("SUI-PD1", false, cb)));
    }

    [Fact]
    public void Letter_templates_load_per_BC_and_follow_up_with_the_follow_up_type()
    {
        // Templates 7400 and 7401 belong to BC 7400, for S1 and S3, and 7402 to BC 7401.
        TestEnv.Exec(Base + "INSERT INTO suivi_template (id, bc_id, suivi_id, titre, texte) VALUES (7400, 7400, 'SUI-S1', 'Rappel', 'Votre assurance'), (7401, 7400, 'SUI-S3', 'Avis', NULL), (7402, 7401, 'SUI-S1', 'Autre BC', NULL)");

        var all = TestEnv.Wait<List<SuiviTemplateRow>>(cb => SuiviTemplateRow.LoadAsync(7400, cb)).OrderBy(t => t.Id).ToList();
        // SuiviType comes from the linked follow-up: 211 for S1 and 203 for S3.
        Assert.Equal(new[] { (7400, 211), (7401, 203) }, all.Select(t => (t.Id, t.SuiviType)));
        var one = Assert.Single(TestEnv.Wait<List<SuiviTemplateRow>>(cb => SuiviTemplateRow.LoadBCSuiviAsync(7400, "SUI-S1", cb)));
        // SearchDescription joins titre and texte with two spaces.
        Assert.Equal((7400, 211, "Rappel  Votre assurance"), (one.Id, one.SuiviType, one.SearchDescription));
    }

    [Fact]
    public void Reminder_subscriptions_and_settings_load_per_user_and_BC()
    {
        // P1 subscribes to S1 and S2, and the CRM table links P1 to S3 and S4. Base created S1 and
        // S3 with email_actif 1, and S2 and S4 with 0.
        TestEnv.Exec(Base + "INSERT INTO rappel_suivi_user (id, personne_id, suivi_id, rappel) VALUES (7400, 'SUI-P1', 'SUI-S1', 7), (7401, 'SUI-P1', 'SUI-S2', 7), (7402, 'SUI-P2', 'SUI-S1', 3);"
            + "INSERT INTO rappel_suivi_user_crm (id, personne_id, suivi_id, rappel) VALUES (7400, 'SUI-P1', 'SUI-S3', 1), (7401, 'SUI-P1', 'SUI-S4', 1);"
            + "INSERT INTO rappel (id, description) VALUES (7400, 'Echeances'), (7401, 'Central'), (7402, 'Hors BC');"
            + "INSERT INTO rappel_bc (bc_id, rappel_id) VALUES (7400, 7400), (88888, 7401), (99999, 7402);"
            + "INSERT INTO rappel_personne (rappel_id, personne_id, key_value) VALUES (7400, 'SUI-P1', 'PARAM'), (7400, 'SUI-P1', 'SUI-D1'), (7400, 'SUI-P2', 'PARAM'), (7402, 'SUI-P1', 'PARAM');"
            + "INSERT INTO rappel_personne_crm (rappel_id, personne_id, key_value) VALUES (7400, 'SUI-P1', 'PARAM'), (7400, 'SUI-P2', 'PARAM'), (7401, 'SUI-P1', 'X');"
            + "INSERT INTO liste_rappel_param (bc_id, from_adr) VALUES (7401, 'bc@sui.test')");

        // Of P1's subscriptions only S1's comes back, with the follow-up title as SuiviDesc and
        // its rappel value 7.
        var abonnement = Assert.Single(TestEnv.Wait<List<RappelSuiviUserRow>>(cb => RappelSuiviUserRow.LoadAsync("SUI-P1", cb)));
        Assert.Equal((7400, "Assurance", (int?)7), (abonnement.Id, abonnement.SuiviDesc, abonnement.Rappel));
        // On the CRM side only the S3 link comes back.
        var crm = Assert.Single(TestEnv.Wait<List<RappelSuiviUserCrmRow>>(cb => RappelSuiviUserCrmRow.LoadAsync("SUI-P1", cb)));
        Assert.Equal((7400, "Contravention"), (crm.Id, crm.SuiviDesc));

        // Rappel 7400 is linked to BC 7400 alone. Loading for BC 99999 is expected to return both
        // the 88888 and the 99999 links, and ids below 7400 are filtered out to ignore rows not
        // seeded here.
        Assert.Equal(7400, Assert.Single(TestEnv.Wait<List<RappelBcRow>>(cb => RappelBcRow.LoadAsync(7400, cb))).RappelId);
        Assert.Equal(new[] { 7401, 7402 }, TestEnv.Wait<List<RappelBcRow>>(cb => RappelBcRow.LoadAsync(99999, cb)).Where(b => b.RappelId >= 7400).Select(b => b.RappelId).OrderBy(i => i));
        Assert.Equal("Echeances", Assert.Single(TestEnv.Wait<List<RappelRow>>(cb => RappelRow.LoadAsync(7400, cb))).Description);

        // For rappel 7400 and P1, only the PARAM row loads, not the row keyed SUI-D1.
        Assert.Equal("PARAM", Assert.Single(TestEnv.Wait<List<RappelPersonneRow>>(cb => RappelPersonneRow.LoadAsync(7400, "SUI-P1", cb))).KeyValue);
        // The load without arguments is expected to give rappel ids 7400 and 7402, once each.
        Assert.Equal(new[] { 7400, 7402 }, TestEnv.Wait<List<RappelPersonneRow>>(cb => RappelPersonneRow.LoadAsync(cb)).Select(p => p.RappelId).Where(i => i >= 7400).OrderBy(i => i));
        // All four rappel_personne rows seeded for people of BC 7400 load.
        Assert.Equal(4, TestEnv.Wait<List<RappelPersonneRow>>(cb => RappelPersonneRow.LoadBcAsync(7400, cb)).Count);
        // The CRM load for P1 returns only rappel 7400; 7401, with key X, does not load.
        Assert.Equal(7400, Assert.Single(TestEnv.Wait<List<RappelPersonneCrmRow>>(cb => RappelPersonneCrmRow.LoadAsync("SUI-P1", cb))).RappelId);
        Assert.Equal(new[] { 7400 }, TestEnv.Wait<List<RappelPersonneCrmRow>>(cb => RappelPersonneCrmRow.LoadAsync(cb)).Select(p => p.RappelId).Where(i => i >= 7400));

        // BC 7401 reads back its stored sender address as FromAdr.
        Assert.Equal("bc@sui.test", Assert.Single(TestEnv.Wait<List<ListeRappelParamRow>>(cb => ListeRappelParamRow.LoadAsync(7401, cb))).FromAdr);
        // BC 7400 has no settings row, yet one comes back with BcId 7400 and the stored row
        // appears afterwards. The loop polls up to 50 times, 100 ms apart, before the count is
        // checked.
        Assert.Equal(7400, Assert.Single(TestEnv.Wait<List<ListeRappelParamRow>>(cb => ListeRappelParamRow.LoadAsync(7400, cb))).BcId);
        for (int i = 0; i < 50 && (long)TestEnv.Scalar("SELECT COUNT(*) FROM liste_rappel_param WHERE bc_id = 7400") == 0; i++) Thread.Sleep(100);
        Assert.Equal(1L, TestEnv.Scalar("SELECT COUNT(*) FROM liste_rappel_param WHERE bc_id = 7400"));
    }

    [Fact]
    public void Due_reminders_count_per_follow_up_now_this_week_and_across_the_management_edition()
    {
        // Besides the local instances, seeds the management schema with BC 7450, follow-up GS1,
        // two people of MF GMF1 and three dated instances. Local installation 7402 is linked to
        // that BC through bc_groupe_id.
        TestEnv.Exec(Base + TestEnv.BcInsert(7400, "BC Suivi")
            // Reminders (suivi_date_calc): D1 two months ago, D7 and D9 today, D8 in 30 days.
            + $"INSERT INTO suivi_date (id, suivi_id, personne_id, mf_id, date_reelle) VALUES ('SUI-D1', 'SUI-S1', 'SUI-P1', 'SUI-MF1', '{D(Today)}'), ('SUI-D7', 'SUI-S3', 'SUI-P1', 'SUI-MF1', '{D(Today.AddDays(5))}'), ('SUI-D8', 'SUI-S3', 'SUI-P1', 'SUI-MF1', '{D(Today.AddDays(35))}'), ('SUI-D9', 'SUI-S2', 'SUI-P1', 'SUI-MF3', '{D(Today.AddDays(3))}');"
            + "INSERT INTO installation (id, nom, bc_id, bc_groupe_id) VALUES (7402, 'Groupe', 7400, 7450);"
            + "DELETE FROM syvorio_gestion.suivi WHERE id LIKE 'SUI-%'; DELETE FROM syvorio_gestion.suivi_date WHERE id LIKE 'SUI-%';"
            + "DELETE FROM syvorio_gestion.personne WHERE id LIKE 'SUI-%'; DELETE FROM syvorio_gestion.milieu_familial WHERE id LIKE 'SUI-%'; DELETE FROM syvorio_gestion.bureau_coord WHERE id BETWEEN 7400 AND 7499;"
            + TestEnv.BcInsert(7450, "BC Gestion").Replace("INTO bureau_coord", "INTO syvorio_gestion.bureau_coord")
            + "INSERT INTO syvorio_gestion.suivi (id, bc_id, suivi_type, titre, rsg, assistante, `dec`) VALUES ('SUI-GS1', 7450, 199, 'Formation RSG', 1, 1, 1);"
            + "INSERT INTO syvorio_gestion.personne (id, nom, bc_id, statut, personne_type_id, mf_id, assistante, `dec`) VALUES ('SUI-GP1', 'Rsg', 7450, 208, 2, 'SUI-GMF1', 0, 0), ('SUI-GP2', 'Aide', 7450, 208, 229, 'SUI-GMF1', 1, 1);"
            + "INSERT INTO syvorio_gestion.milieu_familial (id, nom, bc_id, statut, ville) VALUES ('SUI-GMF1', 'MF Gestion', 7450, 208, 'Laval');"
            + "INSERT INTO syvorio_gestion.suivi_date (id, suivi_id, personne_id, mf_id, date_reelle) VALUES ('SUI-GD1', 'SUI-GS1', 'SUI-GP1', 'SUI-GMF1', '20260615'), ('SUI-GD2', 'SUI-GS1', 'SUI-GP1', 'SUI-GMF1', '20250615'), ('SUI-GD3', 'SUI-GS1', 'SUI-GP2', 'SUI-GMF1', '20260615')");

        // Counts per follow-up for BC 7400, each with the BC name and type. S3 counts 1 although
        // it has D7 and D8.
        var dus = TestEnv.Wait<List<VRappelSuiviRow>>(cb => VRappelSuiviRow.LoadAsync(7400, "", cb)).OrderBy(v => v.SuiviId).ToList();
        Assert.Equal(new[] { ("SUI-S1", 1L, "BC Suivi", 211), ("SUI-S2", 1L, "BC Suivi", 230), ("SUI-S3", 1L, "BC Suivi", 203) }, dus.Select(v => (v.SuiviId, v.Compte.Value, v.Nom, v.SuiviType.Value)));
        // Week view for SUI-AG: D7 of S3 in MF1 counts, while D9 sits in MF3, which has no
        // agente_ped_id, and D1's reminder lies two months back.
        var semaine = Assert.Single(TestEnv.Wait<List<VRappelSuiviRow>>(cb => VRappelSuiviRow.LoadSemaineAsync(7400, "SUI-AG", cb)));
        Assert.Equal(("SUI-S3", 1L, 7400), (semaine.SuiviId, semaine.Compte.Value, semaine.BcId));

        // Statistics over the management schema for the given range and -1: one of the three
        // instances is counted, and Nom carries the milieu_familial's ville.
        var stat = Assert.Single(TestEnv.Wait<List<VRappelSuiviRow>>(cb => VRappelSuiviRow.LoadStatAsync(7400, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), -1, cb)));
        Assert.Equal((-1, 1L, "Laval", 199, "Formation RSG"), (stat.BcId, stat.Compte.Value, stat.Nom, stat.SuiviType.Value, stat.Titre));
        // With no date range and installation 7402, which points at management BC 7450, the count
        // is 2.
        Assert.Equal(2L, Assert.Single(TestEnv.Wait<List<VRappelSuiviRow>>(cb => VRappelSuiviRow.LoadStatAsync(7400, null, null, 7402, cb))).Compte);
    }

    [Fact]
    public void Home_visits_load_per_visit_year_employee_daycare_and_follow_up()
    {
        // Domain value 7400 gives V1 its visit type, and V2 to V4 have none. V1 and V4 share
        // employee and date, V3 is in MF1 with SUI-E2, and D7 is linked to V1.
        TestEnv.Exec(Base + "INSERT INTO domainevaleur (id, bc_id, domaine, type, description) VALUES (7400, 7400, 9, 3, 'Visite annuelle');"
            + "INSERT INTO visitemf (id, bc_id, rsg_id, personne_id, ladate, type, statut) VALUES ('SUI-V1', 7400, 'SUI-MF1', 'SUI-E1', '2025-10-05', 7400, 1),"
            + " ('SUI-V2', 7400, 'SUI-MF3', 'SUI-E2', '2026-02-10', NULL, 0), ('SUI-V3', 7400, 'SUI-MF1', 'SUI-E2', '2026-09-15', NULL, 0), ('SUI-V4', 7400, 'SUI-MF2', 'SUI-E1', '2025-10-05', NULL, 0);"
            + "INSERT INTO visitemf_suivi_date (suivi_date_id, visitemf_id) VALUES ('SUI-D7', 'SUI-V1')");
        // Employee pickers: both employees checked, or only SUI-E1.
        var tous = new List<SimpleItem> { new SimpleItem { Ids = "SUI-E1", IsChecked = true }, new SimpleItem { Ids = "SUI-E2", IsChecked = true } };
        var e1 = new List<SimpleItem> { new SimpleItem { Ids = "SUI-E1", IsChecked = true }, new SimpleItem { Ids = "SUI-E2", IsChecked = false } };
        List<string> Ids(List<VisitemfRow> l) => l.Select(v => v.Id).OrderBy(i => i).ToList();

        // For SUI-E1 only V1 loads, without V4 of MF2. NomEmploye is nom then prenom, Secteur
        // comes from the person whose mf_id is MF1, and the type and its description come from
        // domain value 7400.
        var v1 = Assert.Single(TestEnv.Wait<List<VisitemfRow>>(cb => VisitemfRow.LoadAsync(7400, 2025, e1, cb)));
        Assert.Equal(("SUI-V1", "Garderie Soleil", "Gagnon Marc", "Nord", 3, "Visite annuelle", false), (v1.Id, v1.NomMF, v1.NomEmploye, v1.Secteur, v1.TypeVisite, v1.TypeVisiteDesc, v1.ModeAnnuel));
        // Annual mode with both employees takes V1 and V2 but not V3, though V2 and V3 fall in the
        // same calendar year, so the year argument reaches into the next calendar year without
        // covering V3.
        var annuel = TestEnv.Wait<List<VisitemfRow>>(cb => VisitemfRow.LoadModeAnnuelAsync(7400, 2025, tous, cb)).OrderBy(v => v.Id).ToList();
        Assert.Equal(new[] { "SUI-V1", "SUI-V2" }, Ids(annuel));
        // Here NomEmploye is prenom then nom, a visit without a type shows 1, and ModeAnnuel is
        // set.
        Assert.Equal(("Eve Paquette", "Sud", 1, true), (annuel[1].NomEmploye, annuel[1].Secteur, annuel[1].TypeVisite, annuel[1].ModeAnnuel));
        // Narrowed to MF3, only V2 loads.
        Assert.Equal(new[] { "SUI-V2" }, Ids(TestEnv.Wait<List<VisitemfRow>>(cb => VisitemfRow.LoadModeAnnuelRSGAsync(7400, 2025, tous, "SUI-MF3", cb))));
        // Loading by suivi_date id follows visitemf_suivi_date from D7 to V1.
        Assert.Equal("Marc Gagnon", Assert.Single(TestEnv.Wait<List<VisitemfRow>>(cb => VisitemfRow.LoadAsync("SUI-D7", cb))).NomEmploye);
        // Per MF and across years, V1 and V3 load.
        Assert.Equal(new[] { "SUI-V1", "SUI-V3" }, Ids(TestEnv.Wait<List<VisitemfRow>>(cb => VisitemfRow.LoadAsync(7400, "SUI-MF1", cb))));
    }

    [Fact]
    public void User_options_load_per_BC_and_user_with_name_and_e_mail()
    {
        // Options exist for P1 and P2 of BC 7400 and for X1 of BC 7401, and CRM options exist for
        // C1 of BC 7400 and C2 of BC 7401.
        TestEnv.Exec(Base + "INSERT INTO user_option (personne_id, installation_id, type_impression) VALUES ('SUI-P1', 5, 1), ('SUI-P2', 6, 2), ('SUI-X1', 7, 1);"
            + "INSERT INTO personne_crm (id, nom, prenom, usager, bc_id) VALUES ('SUI-C1', 'Fortin', 'Luc', 'luc@crm.test', 7400), ('SUI-C2', 'Blais', 'Ines', 'ines@crm.test', 7401);"
            + "INSERT INTO user_crm_option (personne_id, installation_id, type_impression) VALUES ('SUI-C1', 5, 1), ('SUI-C2', 5, 1)");

        // Only the users of BC 7400 load.
        Assert.Equal(new[] { "SUI-P1", "SUI-P2" }, TestEnv.Wait<List<UserOptionRow>>(cb => UserOptionRow.LoadOptionsAsync(7400, cb)).Select(o => o.PersonneId).OrderBy(i => i));
        var o = Assert.Single(TestEnv.Wait<List<UserOptionRow>>(cb => UserOptionRow.LoadOptionsAsync("SUI-P1", cb)));
        // PrenomNom is prenom then nom, Email is the usager column, and InstallationId is expected
        // to be -1 although 5 is stored.
        Assert.Equal(("Lea Roy", "lea@sui.test", (int?)-1, (int?)1), (o.PrenomNom, o.Email, o.InstallationId, o.TypeImpression));
        var c = Assert.Single(TestEnv.Wait<List<UserCrmOptionRow>>(cb => UserCrmOptionRow.LoadOptionsAsync(7400, cb)));
        Assert.Equal(("SUI-C1", "Luc Fortin", "luc@crm.test", (int?)-1), (c.PersonneId, c.PrenomNom, c.Email, c.InstallationId));
        // Loading by person id finds C2 even though it belongs to BC 7401.
        Assert.Equal("Ines Blais", Assert.Single(TestEnv.Wait<List<UserCrmOptionRow>>(cb => UserCrmOptionRow.LoadOptionsAsync("SUI-C2", cb))).PrenomNom);
    }
}
