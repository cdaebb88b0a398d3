/*
 * Seeds schedules (horaire) and related tables for bc 7300, then checks each schedule loader. The
 * loaders cover employee shifts with worked hours and replacement chains, child and group
 * schedules, base templates and periods, availabilities, time codes, surveys and a year of weeks.
 * Every test starts from the Personnes seed, which clears the shift, installation and time-code
 * ranges, then adds its own rows. Decoys let each filter be seen rejecting something: bc 7301
 * rows, a person with statut 0, and rows of another type or date. Loaders report through
 * callbacks, turned into return values by TestEnv.Wait.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class ScheduleLoaderTests
{
    /// <summary>
    /// TestEnv.Ensure runs before every test, because xUnit builds a new instance for each fact.
    /// </summary>
    public ScheduleLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// SCH-X has statut 0 where the others have 208. SCH-E belongs to milieu familial SCH-MF, and
    /// SCH-F to '-1', which has no milieu_familial row. SCH-Z sits in bc 7301.
    /// </summary>
    const string Personnes = "DELETE FROM personne WHERE id LIKE 'SCH-%'; INSERT INTO personne (id, nom, prenom, bc_id, statut, mf_id) VALUES"
        + " ('SCH-A','Ahn','Alice',7300,208,NULL),('SCH-B','Blais','Bruno',7300,208,NULL),('SCH-C','Côté','Chloé',7300,208,NULL),('SCH-D','Dion','Denis',7300,208,NULL),"
        + " ('SCH-X','Xu','Xavier',7300,0,NULL),('SCH-E','Roy','Emma',7300,208,'SCH-MF'),('SCH-F','Roy','Félix',7300,208,'-1'),('SCH-Z','Zed','Zoé',7301,208,NULL);"
        + " DELETE FROM horaire WHERE id BETWEEN 7300 AND 7399; DELETE FROM installation WHERE id BETWEEN 7300 AND 7399; DELETE FROM horairecode WHERE id BETWEEN 7300 AND 7399;"
        + " INSERT INTO installation (id, nom, bc_id) VALUES (7300,'Inst Nord',7300),(7301,'Inst Sud',7300);";

    /// <summary>
    /// Most shifts fall on D; D.AddDays(1) reaches the 5 March rows.
    /// </summary>
    static readonly DateTime D = new(2031, 3, 4);

    static List<T> Load<T>(Action<Action<List<T>>> start) => TestEnv.Wait(start);

    [Fact]
    public void Employee_schedules_come_with_hours_and_the_real_replacee_and_replacement()
    {
        // Shifts 7300, 7301 and 7302 form a chain through horaire_id: SCH-B's shift points at
        // SCH-A's, and SCH-C's points at SCH-B's. Shifts 7302, 7304 and 7305 have `mod` set, and
        // the task and presence_ft rows attach to 7300 and 7302.
        TestEnv.Exec(Personnes + "DELETE FROM fonction WHERE id = 7300; DELETE FROM horaire_tache WHERE id BETWEEN 7300 AND 7399; DELETE FROM presence_ft_horaire WHERE presence_ft_id = 7300;"
            + "INSERT INTO fonction (id, description) VALUES (7300,'Éducatrice');"
            + "INSERT INTO horairecode (id, bc_id, code, description, type, remplace) VALUES (7300,7300,'AB','Absence',1,1),(7301,7300,'P','Présence',0,0);"
            + "INSERT INTO horaire (id, bc_id, personne_id, horaire_id, start_time, debut, fin, debut_repas, fin_repas, pause, ajustement, ajustement_employe, horairecode_id, installation_id, fonction_id, type, `mod`) VALUES"
            + " (7300,7300,'SCH-A',NULL,'2031-03-04','2031-03-04 08:00','2031-03-04 16:00','2031-03-04 12:00','2031-03-04 12:30',0.25,0.5,NULL,7300,7300,7300,0,0),"
            + " (7301,7300,'SCH-B',7300,'2031-03-04','2031-03-04 08:00','2031-03-04 12:00',NULL,NULL,NULL,NULL,NULL,7300,7300,7300,0,0),"
            + " (7302,7300,'SCH-C',7301,'2031-03-04','2031-03-04 08:00','2031-03-04 16:00',NULL,NULL,NULL,NULL,-1,7301,7300,7300,0,1),"
            + " (7303,7300,'SCH-D',NULL,'2031-03-04','2031-03-04 09:00','2031-03-04 17:00',NULL,NULL,NULL,NULL,NULL,7300,7300,7300,0,0),"
            + " (7304,7300,'SCH-X',NULL,'2031-03-04','2031-03-04 09:00','2031-03-04 17:00',NULL,NULL,NULL,NULL,NULL,7301,7300,7300,0,1),"
            + " (7305,7300,'SCH-A',NULL,'2031-03-05','2031-03-05 08:00','2031-03-05 10:00',NULL,NULL,NULL,NULL,NULL,7301,7300,7300,0,1);"
            + "INSERT INTO horaire_tache (id, horaire_id, horairecode_id) VALUES (7300,7300,7301),(7301,7303,7301);"
            + "INSERT INTO presence_ft_horaire (horaire_id, presence_ft_id) VALUES (7300,7300),(7302,7300)");

        // For D alone, 7304 (SCH-X, statut 0) and 7305 (the next day) are left out.
        var rows = Load<HoraireRow>(cb => HoraireRow.LoadHoraireEmploye(7300, false, false, null, false, "", D, D, 0, 0, "", cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7301, 7302, 7303 }, rows.Keys.Order());
        var a = rows[7300];
        // Shift 7300 works 8 hours, less the 0.5 meal and 0.25 pause, plus the 0.5 adjustment:
        // 7.75. HoraireRemplIdCalc is 7300, the head of the chain, and the type comes from time
        // code 7300.
        Assert.Equal(("Alice Ahn", 7.75f, "Inst Nord", "Éducatrice", 7300, 1), (a.PrenomNom, a.Heure, a.InstallationNom, a.FonctionDesc, a.HoraireRemplIdCalc, a.HoraireCodeType));
        // The descriptions follow the whole chain. The replacee is the person at its head and the
        // replacement the person at its end, so 7300 has no replacee and is replaced by SCH-C
        // rather than SCH-B. The middle shift 7301 names both ends.
        Assert.Equal("", a.DescHoraire);
        Assert.EndsWith(" Côté Chloé", a.DescHoraireRempl);
        Assert.EndsWith(" Alice Ahn", rows[7301].DescHoraire);
        Assert.EndsWith(" Côté Chloé", rows[7301].DescHoraireRempl);
        Assert.EndsWith(" Alice Ahn", rows[7302].DescHoraire);
        // 7302 ends the chain, so it has no replacement; its 8 hours plus the -1 employee
        // adjustment give 7.
        Assert.Equal(("", 7f), (rows[7302].DescHoraireRempl, rows[7302].Heure));
        // Among the listed people with code 7300, shifts 7300 and 7301 are each pointed at by a
        // later shift's horaire_id, and only 7303 comes back.
        var toReplace = Load<HoraireRow>(cb => HoraireRow.LoadHoraireEmploye(7300, false, true, D, false, "'SCH-A','SCH-B','SCH-C','SCH-D'", null, null, 7300, 0, "7300", cb, true));
        Assert.Equal(7303, Assert.Single(toReplace).Id);

        // This loader names the direct link instead of the chain end: SCH-B is both 7300's
        // replacement and 7302's replacee.
        var day = Load<HoraireRow>(cb => HoraireRow.LoadHoraireAllEmploye(7300, D, cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7301, 7302, 7303 }, day.Keys.Order());
        Assert.EndsWith(" Bruno Blais", day[7300].DescHoraireRempl);
        Assert.EndsWith(" Bruno Blais", day[7302].DescHoraire);
        // The two-date overload reaches 7305 on the next day and carries the code description and
        // installation name.
        var range = Load<HoraireRow>(cb => HoraireRow.LoadHoraireAllEmploye(7300, D, D.AddDays(1), cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7301, 7302, 7303, 7305 }, range.Keys.Order());
        Assert.Equal(("Absence", "Inst Nord", 7.75f), (range[7300].HorairecodeDesc, range[7300].InstallationNom, range[7300].Heure));
        // The LR variant covers the same shifts, with first-name-first names; 7302's time code
        // 7301 gives type 0.
        var lr = Load<HoraireRow>(cb => HoraireRow.LoadHoraireAllEmployeLR(7300, D, D.AddDays(1), cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7301, 7302, 7303, 7305 }, lr.Keys.Order());
        Assert.Equal(("Chloé Côté", "Présence", 0), (lr[7302].PrenomNom, lr[7302].HorairecodeDesc, lr[7302].HoraireCodeType));

        // The modified shifts are exactly the ones with `mod` set, including SCH-X's despite its
        // statut 0.
        Assert.Equal(new[] { 7302, 7304, 7305 }, Load<HoraireRow>(cb => HoraireRow.LoadHoraireEmployeModif(7300, null, D, D.AddDays(1), cb)).Select(r => r.Id).Order());
        var alice = TestEnv.Wait<PersonneRow>(cb => PersonneRow.LoadByIdAsync("SCH-A", cb));
        // Passing a person keeps only that person's shifts, and a null end date still finds 7305,
        // dated the day after D.
        Assert.Equal(7305, Assert.Single(Load<HoraireRow>(cb => HoraireRow.LoadHoraireEmployeModif(7300, alice, D, null, cb))).Id);

        // The two shifts listed in presence_ft_horaire come back with the time code text and
        // ApprouveCpe 0.
        var ft = Load<HoraireRow>(cb => HoraireRow.LoadFTAsync(7300, cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7302 }, ft.Keys.Order());
        Assert.Equal(("AB", 0, 7.75f), (ft[7300].HoraireCode, ft[7300].ApprouveCpe, ft[7300].Heure));
        Assert.Equal(7300, Assert.Single(Load<HoraireTacheRow>(cb => HoraireTacheRow.LoadAsync(7300, cb))).Id);
    }

    [Fact]
    public void Child_and_group_schedules_come_with_names_installation_and_replacement_status()
    {
        // SCH-E's shift gets a name through milieu familial SCH-MF. Shifts 7312 and 7314 have no
        // person; they hang on request 7300, whose status has horaire 1, and request 7301, whose
        // status has horaire 0.
        TestEnv.Exec(Personnes + "DELETE FROM milieu_familial WHERE id = 'SCH-MF'; DELETE FROM statut WHERE id BETWEEN 7300 AND 7399; DELETE FROM remplacement WHERE id BETWEEN 7300 AND 7399;"
            + "INSERT INTO milieu_familial (id, nom, bc_id) VALUES ('SCH-MF','Garderie Soleil',7300);"
            + "INSERT INTO statut (id, bc_id, description, horaire) VALUES (7300,7300,'Confirmé',1),(7301,7300,'Annulé',0);"
            + "INSERT INTO remplacement (id, bc_id, installation_id, personne_id, statut) VALUES (7300,7300,7300,'SCH-B',7300),(7301,7300,7301,'SCH-B',7301);"
            + "INSERT INTO horairecode (id, bc_id, code, description, type) VALUES (7301,7300,'P','Présence',0);"
            + "INSERT INTO horaire (id, bc_id, personne_id, mf_id, remplacement_id, start_time, debut, fin, horairecode_id, installation_id, horaire_periode_id, type) VALUES"
            + " (7310,7300,'SCH-E','SCH-MF',NULL,'2031-03-04','2031-03-04 08:00','2031-03-04 16:00',NULL,7300,7300,0),"
            + " (7311,7300,'SCH-F','-1',NULL,'2031-03-04','2031-03-04 08:00','2031-03-04 12:00',NULL,7300,7300,0),"
            + " (7312,7300,NULL,NULL,7300,'2031-03-04','2031-03-04 08:00','2031-03-04 12:00',7301,NULL,NULL,0),"
            + " (7313,7300,'SCH-A',NULL,NULL,'2031-03-04','2031-03-04 09:00','2031-03-04 17:00',7301,NULL,NULL,0),"
            + " (7314,7300,NULL,NULL,7301,'2031-03-04','2031-03-04 08:00','2031-03-04 12:00',7301,NULL,NULL,0)");

        // Both children in the quoted id list come back. SCH-F's mf '-1' matches no milieu
        // familial, so NomMF is null.
        var enfants = Load<HoraireRow>(cb => HoraireRow.LoadHoraireEnfant(7300, "'SCH-E','SCH-F'", D, D, 7300, "", 7300, cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7310, 7311 }, enfants.Keys.Order());
        Assert.Equal(("Garderie Soleil", "Emma Roy", "Inst Nord"), (enfants[7310].NomMF, enfants[7310].PrenomNom, enfants[7310].InstallationNom));
        Assert.Null(enfants[7311].NomMF);
        // With no id list, the milieu familial id alone selects SCH-E's shift.
        Assert.Equal(7310, Assert.Single(Load<HoraireRow>(cb => HoraireRow.LoadHoraireEnfant(7300, "", D, D, 0, "SCH-MF", 0, cb))).Id);

        // The group loader takes quoted person ids and statut 208. It leaves out 7314, whose
        // request status has horaire 0.
        var groupe = Load<HoraireRow>(cb => HoraireRow.LoadHoraireEmployeGroupe(7300, null, "'SCH-A','SCH-B'", 0, D, D, 208, 0, cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7312, 7313 }, groupe.Keys.Order());
        var r = groupe[7312];
        // Shift 7312 has no person of its own: the person, installation, status id and status text
        // come from request 7300. DescHoraire is that installation's name, and 08:00–12:00 is 4
        // hours.
        Assert.Equal(("Bruno Blais", "Inst Nord", 7300, "Confirmé", "SCH-B", 7300, 4f), (r.PrenomNom, r.DescHoraire, r.StatutRemplacement, r.StatutRemplacementDesc, r.PersonneId, r.InstallationId, r.Heure));
        // A shift without a request reports status -1; 09:00–17:00 with no pause is 8 hours.
        Assert.Equal(("Alice Ahn", -1, "SCH-A", 8f), (groupe[7313].PrenomNom, groupe[7313].StatutRemplacement, groupe[7313].PersonneId, groupe[7313].Heure));
        var tous = Load<HoraireRow>(cb => HoraireRow.LoadHoraireAllEmployeGroupe(7300, D, D, "'SCH-A','SCH-B'", cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7312, 7313 }, tous.Keys.Order());
        Assert.Equal(("Bruno Blais", "P"), (tous[7312].PrenomNom, tous[7312].HoraireCode));
    }

    [Fact]
    public void Base_schedule_templates_and_periods_load_by_their_parent()
    {
        // Periods 7300 and 7302 are consecutive type-0 periods of bc 7300, 7301 is a type-1
        // period, and 7303 belongs to bc 7301. Shift 7323 has type 0, and 7324 belongs to bc 7301.
        TestEnv.Exec(Personnes + "DELETE FROM horaire_periode WHERE id BETWEEN 7300 AND 7399; DELETE FROM base WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_base WHERE id BETWEEN 7300 AND 7399;"
            + "DELETE FROM horaire_base_employe WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_base_modele WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_base_tache WHERE id BETWEEN 7300 AND 7399;"
            + "DELETE FROM horaire_employe WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_rotation WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_param WHERE bc_id = 7300;"
            + "INSERT INTO horaire_periode (id, bc_id, type, date_debut, date_fin_periode, description) VALUES (7300,7300,0,'2031-03-02','2031-03-29','Printemps'),(7301,7300,1,'2031-03-02','2031-03-29','Enfants'),(7302,7300,0,'2031-03-30','2031-04-26','Été'),(7303,7301,0,'2031-04-05','2031-05-02','Autre BC');"
            + "INSERT INTO base (id, bc_id, code, description) VALUES (7300,7300,'B1','Base matin'),(7301,7300,'B2','Base soir');"
            + "INSERT INTO horaire_base (id, base_id, horaire_periode_id) VALUES (7300,7300,7300),(7301,7301,7300),(7302,7300,7302),(7303,7300,7303);"
            + "INSERT INTO horaire (id, bc_id, horaire_base_id, horaire_base_lie_id, start_time, debut, fin, type) VALUES (7320,7300,7300,7301,'2031-03-03','2031-03-03 07:00','2031-03-03 15:00',1),"
            + " (7321,7300,7301,NULL,'2031-03-03',NULL,NULL,1),(7322,7300,7302,NULL,'2031-03-31',NULL,NULL,1),(7323,7300,7300,NULL,'2031-03-03',NULL,NULL,0),(7324,7301,7303,NULL,'2031-04-07',NULL,NULL,1);"
            + "INSERT INTO horaire_base_employe (id, horaire_base_id, type, personne_id) VALUES (7300,7300,0,'SCH-A'),(7301,7300,1,'SCH-B'),(7302,7301,0,'SCH-A');"
            + "INSERT INTO horaire_base_modele (id, horaire_base_id, jour) VALUES (7300,7300,1),(7301,7300,2),(7302,7301,1);"
            + "INSERT INTO horaire_base_tache (id, horaire_base_id, lundi) VALUES (7300,7300,1),(7301,7301,1);"
            + "INSERT INTO horaire_employe (id, horaire_periode_id, personne_id, base_id) VALUES (7300,7300,'SCH-A',7300),(7301,7300,'SCH-B',7301),(7302,7302,'SCH-B',7302);"
            + "INSERT INTO horaire_rotation (id, horaire_base_id, horaire_base_lie_id) VALUES (7300,7300,7301),(7301,7301,NULL);"
            + "INSERT INTO horaire_param (bc_id, horaire_cycle) VALUES (7300,2)");

        var vm = new object();
        // The state object passed in comes back with the list, so a caller can tell which request
        // a result answers.
        var (modele, back) = TestEnv.Wait<(List<HoraireRow>, object)>(cb => HoraireRow.LoadHoraireBase(7300, vm, (l, o) => cb((l, o))));
        Assert.Same(vm, back);
        var m = Assert.Single(modele);
        // Model shift 7320 carries its base description, the linked base code in parentheses,
        // Periode -1 and an all-day flag.
        Assert.Equal((7320, "Base matin", "(B2)", -1, true), (m.Id, m.HoraireBaseDesc, m.HoraireBaseLieCode, m.Periode, m.IsAllDayEvent));
        Assert.EndsWith("Base soir", m.HoraireBaseLieDesc);
        // Given 4 March, rows from the running period 7300 and from the later 7302 come back, each
        // tagged with its period id. On 1 April period 7300 has ended and only 7322 is left.
        Assert.Equal(new[] { (7320, 7300), (7321, 7300), (7322, 7302) }, Load<HoraireRow>(cb => HoraireRow.LoadHoraireBase(7300, D, cb)).Select(r => (r.Id, r.Periode)).Order());
        Assert.Equal((7322, 7302), Assert.Single(Load<HoraireRow>(cb => HoraireRow.LoadHoraireBase(7300, new DateTime(2031, 4, 1), cb)).Select(r => (r.Id, r.Periode))));

        // Type 0 keeps base employee 7300; 7301 is type 1 and 7302 is on another template.
        Assert.Equal(7300, Assert.Single(Load<HoraireBaseEmployeRow>(cb => HoraireBaseEmployeRow.LoadAsync(7300, 0, cb))).Id);
        // Both models of template 7300 come back; 7302 belongs to 7301.
        Assert.Equal(new[] { 7300, 7301 }, Load<HoraireBaseModeleRow>(cb => HoraireBaseModeleRow.LoadAllAsync(7300, cb)).Select(r => r.Id).Order());
        Assert.Equal(7300, Assert.Single(Load<HoraireBaseTacheRow>(cb => HoraireBaseTacheRow.LoadAsync(7300, cb))).Id);
        Assert.Equal(7300, Assert.Single(Load<HoraireEmployeRow>(cb => HoraireEmployeRow.LoadAsync(7300, "SCH-A", cb))).Id);
        Assert.Equal(7300, Assert.Single(Load<HoraireRotationRow>(cb => HoraireRotationRow.LoadAsync(7300, cb))).Id);
        Assert.Equal(2, Assert.Single(Load<HoraireParamRow>(cb => HoraireParamRow.LoadHoraireParam(7300, cb))).HoraireCycle);

        // A person id keeps the type-0 periods where that person has a horaire_employe row.
        Assert.Equal(7300, Assert.Single(Load<HorairePeriodeRow>(cb => HorairePeriodeRow.LoadAsync(7300, "SCH-A", HorairePeriodeType.Employe, cb))).Id);
        // "-1" returns every type-0 period of the bc, and the Enfant type gives period 7301.
        Assert.Equal(new[] { 7300, 7302 }, Load<HorairePeriodeRow>(cb => HorairePeriodeRow.LoadAsync(7300, "-1", HorairePeriodeType.Employe, cb)).Select(r => r.Id).Order());
        Assert.Equal(7301, Assert.Single(Load<HorairePeriodeRow>(cb => HorairePeriodeRow.LoadAsync(7300, "-1", HorairePeriodeType.Enfant, cb))).Id);
        // On 1 April the FT loader picks period 7302, which spans that date.
        Assert.Equal(7302, Assert.Single(Load<HorairePeriodeRow>(cb => HorairePeriodeRow.LoadFTAsync(7300, new DateTime(2031, 4, 1), cb))).Id);
    }

    [Fact]
    public void Availabilities_come_with_the_name_and_the_weekly_availability()
    {
        // SCH-A has a timed dispo on D and another on 14 March, outside the range. Long-term 7300
        // covers D, 7301 is SCH-X's open-ended one, 7302 ended in January, and 7303 has no dates.
        TestEnv.Exec(Personnes + "DELETE FROM educatrice WHERE personne_id LIKE 'SCH-%'; DELETE FROM dispo WHERE id BETWEEN 7300 AND 7399; DELETE FROM dispo_long_terme WHERE id BETWEEN 7300 AND 7399;"
            + "INSERT INTO educatrice (personne_id, liste_rappel, lundi, mardi) VALUES ('SCH-A',1,1,0),('SCH-B',0,0,1);"
            + "INSERT INTO dispo (id, personne_id, start_time, type, debut, fin) VALUES (7300,'SCH-A','2031-03-04',0,'2031-03-04 08:00','2031-03-04 12:00'),"
            + " (7301,'SCH-B','2031-03-04',0,NULL,NULL),(7302,'SCH-A','2031-03-14',0,NULL,NULL);"
            + "INSERT INTO dispo_long_terme (id, bc_id, personne_id, debut, fin, lundi, heure_debut_lun) VALUES (7300,7300,'SCH-A','2031-02-22','2031-03-14',1,'2031-02-22 08:00'),"
            + " (7301,7300,'SCH-X','2031-02-22',NULL,1,NULL),(7302,7300,'SCH-A','2030-11-24','2031-01-13',1,NULL),(7303,7300,'SCH-B',NULL,NULL,0,NULL)");

        var state = new object();
        // The state object comes back unchanged with the result.
        var (mine, back) = TestEnv.Wait<(List<DispoRow>, object)>(cb => DispoRow.LoadEmployeASync(state, "SCH-A", D, D.AddDays(1), (l, o) => cb((l, o))));
        Assert.Same(state, back);
        var a = Assert.Single(mine);
        // Lundi and Mardi are the weekly flags from educatrice, and the row counts as all-day.
        Assert.Equal((7300, "Alice Ahn", 1, 0, true), (a.Id, a.PrenomNom, a.Lundi, a.Mardi, a.IsAllDayEvent));
        // Setting Type to 1 clears Debut and Fin on the row.
        a.Type = 1;
        Assert.True(a.Debut == null && a.Fin == null);
        // Only dispos between D and the next day come back, which drops 7302 on 14 March.
        var all = Load<DispoRow>(cb => DispoRow.LoadASync(7300, D, D.AddDays(1), "'SCH-A','SCH-B'", cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7301 }, all.Keys.Order());
        Assert.Equal(("Bruno Blais", 0, 1), (all[7301].PrenomNom, all[7301].Lundi, all[7301].Mardi));

        // Long-term rows 7300 (covering D) and the undated 7303 come back, with names surname
        // first. 7302 ended before D, and SCH-X's 7301 is absent.
        var lt = Load<DispoLongTermeRow>(cb => DispoLongTermeRow.LoadAsync(7300, "", D, D, true, cb)).ToDictionary(r => r.Id);
        Assert.Equal(new[] { 7300, 7303 }, lt.Keys.Order());
        Assert.Equal("Ahn Alice", lt[7300].NomPrenom);
        // Clearing Lundi also clears its start hour.
        lt[7300].Lundi = false;
        Assert.Null(lt[7300].HeureDebutLun);
        // Asking for SCH-X from D with no end and the flag false finds its open-ended row.
        Assert.Equal(7301, Assert.Single(Load<DispoLongTermeRow>(cb => DispoLongTermeRow.LoadAsync(7300, "SCH-X", D, null, false, cb))).Id);
    }

    [Fact]
    public void Time_codes_load_by_use()
    {
        // Codes of type 0, 1, 2 and NULL exist in bc 7300, two type-2 codes in bc -1, and a P code
        // in bc 7301. The seniority rows link syndicat 7300 to code 7300 and syndicat 7301 to code
        // 7301.
        TestEnv.Exec(Personnes + "DELETE FROM anciennete_horairecode WHERE id BETWEEN 7300 AND 7399;"
            + "INSERT INTO horairecode (id, bc_id, code, type) VALUES (7300,7300,'P',0),(7301,7300,'AB',1),(7302,7300,'EN',2),(7303,-1,'EN',2),(7304,-1,'RC',2),(7305,7300,'N',NULL),(7306,7301,'P',0);"
            + "INSERT INTO anciennete_horairecode (id, syndicat_id, horairecode_id) VALUES (7300,7300,7300),(7301,7301,7301)");

        // The bc loader keeps types 0, 1 and NULL and drops type 2 and bc 7301.
        Assert.Equal(new[] { 7300, 7301, 7305 }, Load<HorairecodeRow>(cb => HorairecodeRow.LoadAsync(7300, cb)).Select(r => r.Id).Order());
        // The id list tolerates spaces, and the non-numeric entry does not stop the two numeric
        // ids from loading.
        Assert.Equal(new[] { 7300, 7302 }, Load<HorairecodeRow>(cb => HorairecodeRow.LoadAsync("7300, 7302,x", cb)).Select(r => r.Id).Order());
        // Only type-2 codes of bc 7300 and bc -1 come back, limited to the test range; one EN
        // comes back although two are stored.
        Assert.Equal(new[] { "EN", "RC" }, Load<HorairecodeRow>(cb => HorairecodeRow.LoadEnfantAsync(7300, cb)).Where(r => r.Id >= 7300 && r.Id < 7400).Select(r => r.Code).Order());
        // Claim codes include both bc -1 type-2 codes but not bc 7300's.
        var reclamation = Load<HorairecodeRow>(cb => HorairecodeRow.LoadReclamationAsync(cb)).Select(r => r.Id).ToList();
        Assert.Contains(7303, reclamation);
        Assert.Contains(7304, reclamation);
        Assert.DoesNotContain(7302, reclamation);
        // The employee loader returns the same set as the bc loader for this data.
        Assert.Equal(new[] { 7300, 7301, 7305 }, Load<HorairecodeRow>(cb => HorairecodeRow.LoadEmployeAsync(7300, cb)).Select(r => r.Id).Order());
        Assert.Equal(7300, Assert.Single(Load<AncienneteHorairecodeRow>(cb => AncienneteHorairecodeRow.LoadAsync(7300, cb))).Id);
    }

    [Fact]
    public void Schedule_surveys_and_answers_load_per_period_with_the_child_name()
    {
        // Period 7300 is in bc 7300 and 7301 in bc 7301. Survey 7300 is type 1 and 7301 type 2,
        // and responses come from SCH-E (bc 7300) and SCH-Z (bc 7301).
        TestEnv.Exec(Personnes + "DELETE FROM horaire_periode WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_sondage WHERE id BETWEEN 7300 AND 7399; DELETE FROM horaire_sondage_reponse WHERE id BETWEEN 7300 AND 7399;"
            + "INSERT INTO horaire_periode (id, bc_id, type) VALUES (7300,7300,1),(7301,7301,1);"
            + "INSERT INTO horaire_sondage (id, horaire_periode_id, type, description) VALUES (7300,7300,1,'Semaine'),(7301,7300,2,'Période'),(7302,7301,2,'Autre BC');"
            + "INSERT INTO horaire_sondage_reponse (id, horaire_sondage_id, personne_id) VALUES (7300,7301,'SCH-E'),(7301,7300,'SCH-E'),(7302,7301,'SCH-Z')");

        // Period 7300 yields both its surveys; period 7301 under bc 7300 yields none.
        Assert.Equal(new[] { 7300, 7301 }, Load<HoraireSondageRow>(cb => HoraireSondageRow.LoadAsync(7300, 7300, cb)).Select(r => r.Id).Order());
        Assert.Empty(Load<HoraireSondageRow>(cb => HoraireSondageRow.LoadAsync(7300, 7301, cb)));
        // The period loader keeps only the type-2 survey.
        Assert.Equal(7301, Assert.Single(Load<HoraireSondageRow>(cb => HoraireSondageRow.LoadPeriodeAsync(7300, 7300, cb))).Id);
        Assert.Equal(7300, Assert.Single(Load<HoraireSondageReponseRow>(cb => HoraireSondageReponseRow.LoadPeriodeAsync(7300, 7300, cb))).Id);
        // Of the two responses to survey 7301, only SCH-E's passes the bc filter, with the child's
        // name surname first.
        var reponse = Assert.Single(Load<HoraireSondageReponseRow>(cb => HoraireSondageReponseRow.LoadAsync(7300, 7301, cb)));
        Assert.Equal((7300, "Roy Emma"), (reponse.Id, reponse.EnfantNomPrenom));
    }

    [Fact]
    public void Weeks_ahead_tell_whether_the_person_has_a_schedule()
    {
        // Next Sunday, or a full week ahead when today is Sunday; on a Wednesday (DayOfWeek 3) it
        // adds 4 days.
        var sunday = DateTime.Today.AddDays(7 - (int)DateTime.Today.DayOfWeek);
        // Only 7390, SCH-A's type-0 shift in bc 7300, falls in the week from that Sunday; the
        // others differ by type, bc or person. Personnes clears 7390–7393 first.
        TestEnv.Exec(Personnes + $"INSERT INTO horaire (id, bc_id, personne_id, start_time, type) VALUES (7390,7300,'SCH-A','{sunday.AddDays(2):yyyy-MM-dd}',0),(7391,7300,'SCH-A','{sunday.AddDays(9):yyyy-MM-dd}',1),"
            + $" (7392,7301,'SCH-A','{sunday.AddDays(16):yyyy-MM-dd}',0),(7393,7300,'SCH-B','{sunday.AddDays(23):yyyy-MM-dd}',0)");

        var weeks = Load<AllDatesRow>(cb => AllDatesRow.LoadAsync(7300, "SCH-A", cb));
        // A year of weeks, each keyed by its Sunday, starting from the current week's Sunday.
        Assert.InRange(weeks.Count, 52, 53);
        Assert.All(weeks, w => Assert.Equal(DayOfWeek.Sunday, w.Date.DayOfWeek));
        Assert.Equal(sunday.AddDays(-7), weeks.Min(w => w.Date));
        // Only the week beginning on that Sunday has a schedule.
        Assert.Equal(sunday, Assert.Single(weeks, w => w.HoraireExists).Date);
    }
}
