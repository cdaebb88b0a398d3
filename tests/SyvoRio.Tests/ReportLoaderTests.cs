/*
 * Seeds visit reports, activity reports and COVID questionnaires for bc 7100, plus decoy rows in
 * bc 7101 or under other parents. It checks that each loader returns only the matching rows,
 * together with the names it joins in. Results come through callbacks unwrapped by TestEnv.Wait;
 * where order is not under test, ids or names are sorted before comparing. Rows use ids 7100–7199
 * and the DS1- prefix and are deleted before each insert, so reruns see the same data.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class ReportLoaderTests
{
    /// <summary>
    /// TestEnv.Ensure runs before every test, because xUnit creates a new instance for each fact.
    /// </summary>
    public ReportLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// DS1-P1 to DS1-P3 in bc 7100 have personne_type_id 2, -1 and 3, which gives the three type
    /// labels the alert test expects. DS1-P4 sits in bc 7101.
    /// </summary>
    const string People = "DELETE FROM personne WHERE id LIKE 'DS1-%';"
        + "INSERT INTO personne (id, nom, prenom, bc_id, personne_type_id, statut) VALUES ('DS1-P1', 'Gagnon', 'Marie', 7100, 2, 208), ('DS1-P2', 'Roy', 'Léo', 7100, -1, 208), ('DS1-P3', 'Côté', 'Ève', 7100, 3, 208), ('DS1-P4', 'Autre', 'Bc', 7101, 2, 208);";

    [Fact]
    public void Visit_reports_load_by_report_category_bc_question_and_MF_with_the_visitor_name()
    {
        // Most tables get one row for report or bc 7100 and one for 7101 or another category, so
        // each filter has something to reject. Result DS1-R2 has no person.
        TestEnv.Exec(People + "DELETE FROM rapport_visite WHERE id BETWEEN 7100 AND 7199; DELETE FROM rapport_visite_categorie WHERE id BETWEEN 7100 AND 7199;"
            + "DELETE FROM rapport_visite_choix WHERE id BETWEEN 7100 AND 7199; DELETE FROM rapport_visite_detail WHERE id BETWEEN 7100 AND 7199;"
            + "DELETE FROM rapport_visite_reponse WHERE id BETWEEN 7100 AND 7199; DELETE FROM rapport_visite_resultat WHERE id LIKE 'DS1-%';"
            + "DELETE FROM rapport_visite_resultat_detail WHERE id BETWEEN 7100 AND 7199;"
            + "INSERT INTO rapport_visite (id, bc_id, description, statut) VALUES (7100, 7100, 'Visite annuelle', 1), (7101, 7101, 'Autre BC', 1);"
            + "INSERT INTO rapport_visite_categorie (id, description, ordre, rapport_visite_id) VALUES (7100, 'Sécurité', 1, 7100), (7101, 'Hygiène', 2, 7101);"
            + "INSERT INTO rapport_visite_choix (id, bc_id, choix) VALUES (7100, 7100, 'Oui/Non'), (7101, 7101, 'Échelle');"
            + "INSERT INTO rapport_visite_detail (id, code, description, rapport_visite_id, rapport_visite_categorie_id) VALUES (7100, 'S1', 'Escaliers', 7100, 7100), (7101, 'H1', 'Cuisine', 7100, 7101);"
            + "INSERT INTO rapport_visite_reponse (id, bc_id, rapport_visite_choix_id, rapport_visite_question_id, reponse) VALUES (7100, 7100, 7100, 7100, 'Oui'), (7101, 7100, 7100, 7101, 'Non'), (7102, 7101, 7101, 7100, 'Autre');"
            + "INSERT INTO rapport_visite_resultat (id, numero_unique, mf_id, installation_id, personne_id, rapport_visite_id) VALUES ('DS1-R1', 7100, 'DS1-MF', 7100, 'DS1-P1', 7100), ('DS1-R2', 7101, 'DS1-MF', 7101, NULL, 7100), ('DS1-R3', 7102, 'DS1-MF2', 7100, 'DS1-P1', 7100);"
            + "INSERT INTO rapport_visite_resultat_detail (id, rapport_visite_resultat_id, text_value) VALUES (7100, '7100', 'Conforme'), (7101, '7101', 'Non conforme')");

        // Report 7101 belongs to bc 7101, so only the annual visit is found.
        Assert.Equal("Visite annuelle", Assert.Single(TestEnv.Wait<List<RapportVisiteRow>>(cb => RapportVisiteRow.LoadAsync(7100, cb))).Description);
        // Category 7101 hangs on report 7101, so a single category remains.
        Assert.Equal("Sécurité", Assert.Single(TestEnv.Wait<List<RapportVisiteCategorieRow>>(cb => RapportVisiteCategorieRow.LoadAsync(7100, cb))).Description);
        Assert.Equal("Oui/Non", Assert.Single(TestEnv.Wait<List<RapportVisiteChoixRow>>(cb => RapportVisiteChoixRow.LoadBcAsync(7100, cb))).Choix);
        // Both details belong to report 7100, but only Escaliers is in category 7100, the second
        // filter.
        Assert.Equal("Escaliers", Assert.Single(TestEnv.Wait<List<RapportVisiteDetailRow>>(cb => RapportVisiteDetailRow.LoadAsync(7100, 7100, cb))).Description);
        // There is no sort here: the assertion relies on the loader returning "Non" (id 7101)
        // before "Oui" (id 7100). Response 7102 belongs to bc 7101.
        Assert.Equal(new[] { "Non", "Oui" }, TestEnv.Wait<List<RapportVisiteReponseRow>>(cb => RapportVisiteReponseRow.LoadBcAsync(7100, cb)).Select(r => r.Reponse));
        // Responses 7100 and 7102 both answer question 7100; the bc filter keeps the first.
        Assert.Equal("Oui", Assert.Single(TestEnv.Wait<List<RapportVisiteReponseRow>>(cb => RapportVisiteReponseRow.LoadQuestionAsync(7100, 7100, cb))).Reponse);
        var mf = TestEnv.Wait<List<RapportVisiteResultatRow>>(cb => RapportVisiteResultatRow.LoadAsync("DS1-MF", cb)).OrderBy(r => r.Id).ToList();
        // The visitor name is surname, a space, then first name. DS1-R2 has no person, so it
        // yields a single space rather than null or empty.
        Assert.Equal(new[] { "Gagnon Marie", " " }, mf.Select(r => r.NomPrenom));
        // Installation 7100 matches results under both MF values; DS1-R2 is at installation 7101.
        Assert.Equal(new[] { "DS1-R1", "DS1-R3" }, TestEnv.Wait<List<RapportVisiteResultatRow>>(cb => RapportVisiteResultatRow.LoadInstallationAsync(7100, cb)).Select(r => r.Id).OrderBy(i => i));
        // The detail's result id column holds the text '7100', and it still matches the numeric
        // argument.
        Assert.Equal("Conforme", Assert.Single(TestEnv.Wait<List<RapportVisiteResultatDetailRow>>(cb => RapportVisiteResultatDetailRow.LoadAsync(7100, cb))).TextValue);
    }

    [Fact]
    public void Activity_reports_load_by_bc_and_report_keeping_positive_statuses_and_the_one_asked()
    {
        // Builds one DELETE per activity table in a loop, all on the same id range.
        var del = "";
        foreach (var t in new[] { "rapport_activite", "rapport_activite_assistante", "rapport_activite_requerante", "rapport_activite_rsg", "rapport_activite_heure_ouverture", "rapport_activite_heure_ouverture_type" })
            del += "DELETE FROM " + t + " WHERE id BETWEEN 7100 AND 7199;";
        // Three child tables get statuses 1, 2 and 0 for report 7100, so the status filter can be
        // checked both ways.
        TestEnv.Exec(del + "INSERT INTO rapport_activite (id, bc_id, annee) VALUES (7100, 7100, 2024), (7101, 7101, 2024);"
            + "INSERT INTO rapport_activite_assistante (id, rapport_activite_id, statut, nom) VALUES (7100, 7100, 1, 'A1'), (7101, 7100, 2, 'A2'), (7102, 7100, 0, 'A0'), (7103, 7101, 1, 'AX');"
            + "INSERT INTO rapport_activite_requerante (id, rapport_activite_id, statut, nom) VALUES (7100, 7100, 1, 'R1'), (7101, 7100, 2, 'R2'), (7102, 7100, 0, 'R0');"
            + "INSERT INTO rapport_activite_rsg (id, rapport_activite_id, statut, nom) VALUES (7100, 7100, 1, 'G1'), (7101, 7100, 2, 'G2'), (7102, 7100, 0, 'G0');"
            + "INSERT INTO rapport_activite_heure_ouverture (id, rapport_activite_id, heure_par_jour, nom) VALUES (7100, 7100, 10.5, 'H1'), (7101, 7101, 8, 'HX');"
            + "INSERT INTO rapport_activite_heure_ouverture_type (id, rapport_activite_id, nombre, type) VALUES (7100, 7100, 3, 'Jour'), (7101, 7101, 1, 'Soir')");

        // The nullable cast gives the expected value the property's type, so Assert.Equal compares
        // like with like.
        Assert.Equal((int?)2024, Assert.Single(TestEnv.Wait<List<RapportActiviteRow>>(cb => RapportActiviteRow.LoadAsync(7100, cb))).Annee);
        // A status of 0 returns statuses 1 and 2 and drops 0, while a non-zero status returns only
        // that status. AX belongs to report 7101.
        Assert.Equal(new[] { "A1", "A2" }, TestEnv.Wait<List<RapportActiviteAssistanteRow>>(cb => RapportActiviteAssistanteRow.LoadAsync(7100, 0, cb)).Select(r => r.Nom).OrderBy(n => n));
        Assert.Equal("A2", Assert.Single(TestEnv.Wait<List<RapportActiviteAssistanteRow>>(cb => RapportActiviteAssistanteRow.LoadAsync(7100, 2, cb))).Nom);
        Assert.Equal(new[] { "R1", "R2" }, TestEnv.Wait<List<RapportActiviteRequeranteRow>>(cb => RapportActiviteRequeranteRow.LoadAsync(7100, 0, cb)).Select(r => r.Nom).OrderBy(n => n));
        Assert.Equal("R1", Assert.Single(TestEnv.Wait<List<RapportActiviteRequeranteRow>>(cb => RapportActiviteRequeranteRow.LoadAsync(7100, 1, cb))).Nom);
        Assert.Equal(new[] { "G1", "G2" }, TestEnv.Wait<List<RapportActiviteRsgRow>>(cb => RapportActiviteRsgRow.LoadAsync(7100, 0, cb)).Select(r => r.Nom).OrderBy(n => n));
        Assert.Equal("G2", Assert.Single(TestEnv.Wait<List<RapportActiviteRsgRow>>(cb => RapportActiviteRsgRow.LoadAsync(7100, 2, cb))).Nom);
        // The 10.5 hours per day is read back exactly as a decimal.
        Assert.Equal((decimal?)10.5m, Assert.Single(TestEnv.Wait<List<RapportActiviteHeureOuvertureRow>>(cb => RapportActiviteHeureOuvertureRow.LoadAsync(7100, cb))).HeureParJour);
        Assert.Equal((int?)3, Assert.Single(TestEnv.Wait<List<RapportActiviteHeureOuvertureTypeRow>>(cb => RapportActiviteHeureOuvertureTypeRow.LoadAsync(7100, cb))).Nombre);
    }

    [Fact]
    public void Covid_questionnaires_filter_by_dates_and_positive_answers_count_notes_and_name_the_alerted_people()
    {
        // Questionnaire 7101 answers yes to symptome and 7102 to question_3. 7103 is in bc 7101,
        // 7104 falls on 11 March, and both notes belong to 7101.
        TestEnv.Exec(People + "DELETE FROM covid_questionnaire WHERE id BETWEEN 7100 AND 7199; DELETE FROM covid_questionnaire_note WHERE covid_questionnaire_id BETWEEN 7100 AND 7199;"
            + "DELETE FROM covid_questionnaire_alerte WHERE id BETWEEN 7100 AND 7199; DELETE FROM covid_questionnaire_question WHERE id LIKE 'DS1-%';"
            + "INSERT INTO covid_questionnaire (id, bc_id, date, personne_id, symptome, question_3) VALUES (7100, 7100, '2024-03-05 08:00', 'DS1-P2', 0, 0), (7101, 7100, '2024-03-10 17:00', 'DS1-P2', 1, 0), (7102, 7100, '2024-04-01', 'DS1-P2', 0, 1), (7103, 7101, '2024-03-05', 'DS1-P4', 1, 0), (7104, 7100, '2024-03-11', 'DS1-P2', 0, 0);"
            + "INSERT INTO covid_questionnaire_note (covid_questionnaire_id, question_note) VALUES (7101, 'note a'), (7101, 'note b');"
            + "INSERT INTO covid_questionnaire_alerte (id, bc_id, personne_id) VALUES (7100, 7100, 'DS1-P1'), (7101, 7100, 'DS1-P2'), (7102, 7100, 'DS1-P3'), (7103, 7100, 'DS1-P4');"
            + "INSERT INTO covid_questionnaire_question (id, column_title) VALUES ('DS1-Q1', 'Fièvre')");

        // The first date pair covers whole days: 7101 at 17:00 on 10 March is kept, while 7104 on
        // 11 March and 7102 in April are not.
        var march = TestEnv.Wait<List<CovidQuestionnaireRow>>(cb => CovidQuestionnaireRow.LoadAsync(7100, new DateTime(2024, 3, 1), new DateTime(2024, 3, 10), false, null, null, cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { 7100, 7101 }, march.Select(r => r.Id));
        // NoteVisible is true only for the questionnaire that has notes; of its two notes, the row
        // carries "note b".
        Assert.Equal(new[] { false, true }, march.Select(r => r.NoteVisible));
        Assert.Equal("note b", march[1].Note);
        // The flag keeps questionnaires with a positive answer over all dates: 7101 by symptome
        // and 7102 by question_3.
        Assert.Equal(new[] { 7101, 7102 }, TestEnv.Wait<List<CovidQuestionnaireRow>>(cb => CovidQuestionnaireRow.LoadAsync(7100, null, null, true, null, null, cb)).Select(r => r.Id).OrderBy(i => i));
        // The second date pair filters on its own; 11 March to 2 April keeps 7104 and 7102.
        Assert.Equal(new[] { 7102, 7104 }, TestEnv.Wait<List<CovidQuestionnaireRow>>(cb => CovidQuestionnaireRow.LoadAsync(7100, null, null, false, new DateTime(2024, 3, 11), new DateTime(2024, 4, 2), cb)).Select(r => r.Id).OrderBy(i => i));

        var alertes = TestEnv.Wait<List<CovidQuestionnaireAlerteRow>>(cb => CovidQuestionnaireAlerteRow.LoadAsync(7100, null, cb)).OrderBy(r => r.Id).ToList();
        // Names are surname first, and Type labels personne_type_id: 2 is Employé, -1 Enfant, 3
        // Autre. The alert for DS1-P4 is stored under bc 7100 but is left out; that person belongs
        // to bc 7101.
        Assert.Equal(new[] { "Gagnon Marie|Employé", "Roy Léo|Enfant", "Côté Ève|Autre" }, alertes.Select(r => r.NomPrenom + "|" + r.Type));
        // A type of -1 keeps only the alert for DS1-P2, the person of type -1.
        Assert.Equal(7101, Assert.Single(TestEnv.Wait<List<CovidQuestionnaireAlerteRow>>(cb => CovidQuestionnaireAlerteRow.LoadAsync(7100, -1, cb))).Id);
        // The test uses Contains rather than an exact list, because the question table may hold
        // rows outside the test prefix.
        Assert.Contains(TestEnv.Wait<List<CovidQuestionnaireQuestionRow>>(cb => CovidQuestionnaireQuestionRow.LoadAsync(cb)), r => r.Id == "DS1-Q1" && r.ColumnTitle == "Fièvre");
    }
}
