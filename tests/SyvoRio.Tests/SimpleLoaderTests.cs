using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

/// <summary>
/// Each loader runs against rows seeded for key 7800 and for a second key 7801, plus decoys it must
/// leave out. Results are narrowed to this file's ids, so schema rows and other tests' rows do not
/// count.
/// </summary>
public class SimpleLoaderTests
{
    public SimpleLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Ids whose absolute value is 7800–7999, or exactly 216, or strings starting "SIM-". Abs keeps
    /// the -7800 bureau, so the loader itself must drop it.
    /// </summary>
    static bool Mine(object k) => k is int i ? Math.Abs(i) is >= 7800 and <= 7999 or 216 : k is string s && s.StartsWith("SIM-");

    /// <summary>
    /// Where keeps the loader's order, so a case compares in order unless it calls Order() first.
    /// </summary>
    static object[] Ids<T>(Action<Action<List<T>>> load, Func<T, object> key) => TestEnv.Wait(load).Select(key).Where(Mine).ToArray();

    [Fact]
    public void R1_loads_return_only_the_rows_of_their_key()
    {
        // Each of these tables has id and bc_id. Every table gets one row in BC 7800 and one in BC
        // 7801, so a load keyed by 7800 must return only id 7800.
        var bcTables = new[] { "allergie", "appel_raison", "diplome", "entite", "ferie", "frais", "groupe_age", "groupe_contact", "medicament", "paie_code", "paie_code_type", "paie_periode", "raison_dispo", "region", "tache", "service", "statut", "bc_remote_access", "plainte", "import_log" };
        TestEnv.Exec(string.Concat(bcTables.Select(t => $"DELETE FROM {t} WHERE id BETWEEN 7800 AND 7999; INSERT INTO {t} (id, bc_id) VALUES (7800, 7800), (7801, 7801);"))
            + "DELETE FROM langue WHERE ID BETWEEN 7800 AND 7999; INSERT INTO langue (ID, bc_id) VALUES (7800, 7800), (7801, 7801);"
            + "UPDATE paie_code SET archived = 0 WHERE id IN (7800, 7801); INSERT INTO paie_code (id, bc_id, archived) VALUES (7802, 7800, 1);"
            + "INSERT INTO service (id, bc_id, type) VALUES (7802, 7800, 'hidden'), (7803, 7800, 'garde');"
            + "UPDATE statut SET type = 1 WHERE id IN (7800, 7801); INSERT INTO statut (id, bc_id, type) VALUES (7802, 7800, 0);"
            + "UPDATE import_log SET type = 0 WHERE id IN (7800, 7801); INSERT INTO import_log (id, bc_id, type) VALUES (7802, 7800, 1);"
            + "DELETE FROM bc_switch WHERE bc_id BETWEEN 7800 AND 7999; INSERT INTO bc_switch (bc_id) VALUES (7800), (7801);"
            + "DELETE FROM enfant WHERE id BETWEEN 7800 AND 7999; INSERT INTO enfant (id, personne_id, bc_id) VALUES (7800, 'SIM-E1', 7800), (7801, 'SIM-E2', 7801);"
            + "DELETE FROM domainevaleur WHERE id BETWEEN 7800 AND 7999; INSERT INTO domainevaleur (id, bc_id, domaine) VALUES (7800, 7800, 7), (7801, 7801, 7), (7802, 7800, 8), (7803, -1, 7);"
            + "INSERT IGNORE INTO domainevaleur (id, bc_id, domaine) VALUES (216, -1, 7);"
            + "DELETE FROM personne WHERE id LIKE 'SIM-%'; INSERT INTO personne (id, nom, bc_id, mf_id, statut, secteur) VALUES ('SIM-P1', 'Un', 7800, 'SIM-MF1', 208, 'SIM-Nord'), ('SIM-P2', 'Deux', 7801, 'SIM-MF1', 208, 'SIM-Nord'),"
            + " ('SIM-P3', 'Trois', 7800, 'SIM-MF1', 220, 'SIM-Sud'), ('SIM-P4', 'Quatre', 7800, 'SIM-MF1', 208, ''), ('SIM-P5', 'Cinq', 7800, 'SIM-MF2', 208, 'SIM-Est');"
            + "DELETE FROM milieu_familial WHERE id LIKE 'SIM-%'; INSERT INTO milieu_familial (id, bc_id, statut) VALUES ('SIM-MF1', 7800, 208), ('SIM-MF2', 7800, 220);"
            + "DELETE FROM allergie_personne WHERE id BETWEEN 7800 AND 7999; INSERT INTO allergie_personne (id, personne_id) VALUES (7800, 'SIM-P1'), (7801, 'SIM-P2');"
            + "DELETE FROM medicament_personne WHERE id BETWEEN 7800 AND 7999; INSERT INTO medicament_personne (id, personne_id) VALUES (7800, 'SIM-P1'), (7801, 'SIM-P2');"
            + "DELETE FROM personne_mf WHERE personne_id LIKE 'SIM-%'; INSERT INTO personne_mf (mf_id, personne_id) VALUES ('SIM-MF1', 'SIM-P1'), ('SIM-MF2', 'SIM-P2');"
            + "DELETE FROM personne_texte WHERE personne_id LIKE 'SIM-%'; INSERT INTO personne_texte (personne_id, texte) VALUES ('SIM-P1', 'a\\nb'), ('SIM-P2', 'c');"
            + "DELETE FROM personne_telephone_type WHERE personne_id LIKE 'SIM-%'; INSERT INTO personne_telephone_type (personne_id) VALUES ('SIM-P1'), ('SIM-P2');"
            + "DELETE FROM bc_remote_access_database WHERE id BETWEEN 7800 AND 7999; INSERT INTO bc_remote_access_database (id, bc_remote_access_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM bc_remote_access_database_param WHERE id BETWEEN 7800 AND 7999; INSERT INTO bc_remote_access_database_param (id, import_database_cfg_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM bc_remote_access_database_param_valeur WHERE bc_remote_access_database_id BETWEEN 7800 AND 7999;"
            + " INSERT INTO bc_remote_access_database_param_valeur (bc_remote_access_database_id, bc_remote_access_database_param_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM bc_remote_access_pass WHERE id BETWEEN 7800 AND 7999; INSERT INTO bc_remote_access_pass (id, bc_remote_access_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM bc_remote_access_version WHERE id BETWEEN 7800 AND 7999; INSERT INTO bc_remote_access_version (id, bc_remote_access_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM bc_remote_access_synchro WHERE id BETWEEN 7800 AND 7999; INSERT INTO bc_remote_access_synchro (id, bc_remote_access_database_id, date_done) VALUES (7800, 7800, NULL), (7801, 7801, NULL), (7802, 7800, NOW());"
            + "DELETE FROM import_corr_cfg WHERE id BETWEEN 7800 AND 7999; INSERT INTO import_corr_cfg (id, import_field_cfg_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM import_table_cfg WHERE id BETWEEN 7800 AND 7999; INSERT INTO import_table_cfg (id, import_database_cfg_id) VALUES (7800, 7800), (7801, 7801);"
            + "DELETE FROM import_cache WHERE id BETWEEN 7800 AND 7999; INSERT INTO import_cache (id, bc_remote_access_id, date) VALUES (7800, 7800, '2026-01-10'), (7801, 7801, '2026-01-10'), (7802, 7800, '2026-01-12'), (7803, 7800, '2026-01-11 15:00');"
            + "DELETE FROM service_log WHERE id BETWEEN 7800 AND 7999; INSERT INTO service_log (id, public_key, serveur, date) SELECT 7800 + seq, 'SIM-K', 'S1', '2026-01-01' + INTERVAL seq DAY FROM seq_0_to_30;"
            + " INSERT INTO service_log (id, public_key, serveur, date) VALUES (7831, 'SIM-K', 'S2', '2026-03-01');"
            + "DELETE FROM pays WHERE id BETWEEN 7800 AND 7999; INSERT INTO pays (id) VALUES (7800);"
            + "DELETE FROM province WHERE id BETWEEN 7800 AND 7999; INSERT INTO province (id) VALUES (7800);"
            + "DELETE FROM telephone_type WHERE id BETWEEN 7800 AND 7999; INSERT INTO telephone_type (id) VALUES (7800);"
            + "DELETE FROM bureau_coord WHERE id IN (7800, -7800);" + TestEnv.BcInsert(7800, "BC Simple") + TestEnv.BcInsert(-7800, "BC Négatif"));

        // Captured inside the array initializer so its Texte can be checked after the loop.
        PersonneTexteRow texte = null;
        var cases = new (string, object[], object[])[]
        {
            ("allergie", Ids<AllergieRow>(cb => AllergieRow.LoadAllergieAsync(7800, cb), r => r.Id), [7800]),
            ("appel_raison", Ids<AppelRaisonRow>(cb => AppelRaisonRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("diplome", Ids<DiplomeRow>(cb => DiplomeRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("entite", Ids<EntiteRow>(cb => EntiteRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("ferie", Ids<FerieRow>(cb => FerieRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("frais", Ids<FraisRow>(cb => FraisRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("groupe_age", Ids<GroupeAgeRow>(cb => GroupeAgeRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("groupe_contact", Ids<GroupeContactRow>(cb => GroupeContactRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("langue", Ids<LangueRow>(cb => LangueRow.LoadAsync(7800, cb), r => r.ID), [7800]),
            ("medicament", Ids<MedicamentRow>(cb => MedicamentRow.LoadMedicamentAsync(7800, cb), r => r.Id), [7800]),
            ("paie_code archived=0", Ids<PaieCodeRow>(cb => PaieCodeRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("paie_code_type", Ids<PaieCodeTypeRow>(cb => PaieCodeTypeRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("paie_periode", Ids<PaiePeriodeRow>(cb => PaiePeriodeRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("raison_dispo", Ids<RaisonDispoRow>(cb => RaisonDispoRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("region", Ids<RegionRow>(cb => RegionRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("service not hidden", Ids<ServiceRow>(cb => ServiceRow.LoadAsync(7800, cb), r => r.Id), [7800, 7803]),
            ("statut by type", Ids<StatutRow>(cb => StatutRow.LoadAsync(7800, StatutRowType.ConfirmationEmployeRemplacement, cb), r => r.Id), [7800]),
            ("tache", Ids<TacheRow>(cb => TacheRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("bc_remote_access", Ids<BcRemoteAccessRow>(cb => BcRemoteAccessRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("bc_switch", Ids<BcSwitchRow>(cb => BcSwitchRow.LoadAsync(7800, cb), r => r.BcId), [7800]),
            ("plainte", Ids<PlainteRow>(cb => PlainteRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("enfant", Ids<EnfantRow>(cb => EnfantRow.LoadEnfantDetailAsync(7800, cb), r => r.Id), [7800]),
            ("import_log", Ids<ImportLogRow>(cb => ImportLogRow.LoadAsync(7800, cb), r => r.Id), [7800, 7802]),
            ("import_log by type", Ids<ImportLogRow>(cb => ImportLogRow.LoadAsync(7800, ImportLogType.Acomba, cb), r => r.Id), [7802]),
            ("domainevaleur", Ids<DomainevaleurRow>(cb => DomainevaleurRow.LoadAsync(7800, 7, cb), r => r.Id), [7800]),
            ("frequences", Ids<DomainevaleurRow>(cb => DomainevaleurRow.LoadFrequence(cb), r => r.Id), [7803]),
            ("frequences formation", Ids<DomainevaleurRow>(cb => DomainevaleurRow.LoadFrequenceFormation(cb), r => r.Id).Order().ToArray(), [216, 7803]),
            ("allergie_personne", Ids<AllergiePersonneRow>(cb => AllergiePersonneRow.LoadAllergiePersonneAsync("SIM-P1", cb), r => r.Id), [7800]),
            ("medicament_personne", Ids<MedicamentPersonneRow>(cb => MedicamentPersonneRow.LoadMedicamentAsync("SIM-P1", cb), r => r.Id), [7800]),
            ("personne_mf", Ids<PersonneMfRow>(cb => PersonneMfRow.LoadAsync("SIM-P1", cb), r => r.MfId), ["SIM-MF1"]),
            ("personne_texte", [(texte = TestEnv.Wait<PersonneTexteRow>(cb => PersonneTexteRow.LoadAsync("SIM-P1", cb))).PersonneId], ["SIM-P1"]),
            ("personne_telephone_type", Ids<PersonneTelephoneTypeRow>(cb => PersonneTelephoneTypeRow.LoadAsync(7800, cb), r => r.PersonneId), ["SIM-P1"]),
            ("secteurs", Ids<VSecteurRow>(cb => VSecteurRow.LoadAsync(7800, cb), r => r.Secteur), ["SIM-Nord"]),
            ("bureaux id>0", Ids<BureauCoordRow>(cb => BureauCoordRow.LoadAllBureauAsync(cb), r => r.Id), [7800]),
            ("bc_remote_access_database", Ids<BcRemoteAccessDatabaseRow>(cb => BcRemoteAccessDatabaseRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("bc_remote_access_database_param", Ids<BcRemoteAccessDatabaseParamRow>(cb => BcRemoteAccessDatabaseParamRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("bc_remote_access_database_param_valeur", Ids<BcRemoteAccessDatabaseParamValeurRow>(cb => BcRemoteAccessDatabaseParamValeurRow.LoadAsync(7800, cb), r => r.BcRemoteAccessDatabaseId), [7800]),
            ("bc_remote_access_pass", Ids<BcRemoteAccessPassRow>(cb => BcRemoteAccessPassRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("bc_remote_access_version", Ids<BcRemoteAccessVersionRow>(cb => BcRemoteAccessVersionRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("bc_remote_access_version of bc", Ids<BcRemoteAccessVersionRow>(cb => BcRemoteAccessVersionRow.LoadBcAsync(7800, cb), r => r.Id), [7800]),
            ("bc_remote_access_synchro pending", Ids<BcRemoteAccessSynchroRow>(cb => BcRemoteAccessSynchroRow.LoadAsync(7800, cb), r => r.Id), [7800]),
            ("import_corr_cfg", Ids<ImportCorrCfgRow>(cb => ImportCorrCfgRow.LoadCorrAsync(7800, cb), r => r.Id), [7800]),
            ("import_table_cfg", Ids<ImportTableCfgRow>(cb => ImportTableCfgRow.LoadTableAsync(7800, cb), r => r.Id), [7800]),
            ("import_cache by dates", Ids<ImportCacheRow>(cb => ImportCacheRow.LoadAsync(7800, new DateTime(2026, 1, 10), new DateTime(2026, 1, 11), cb), r => r.Id).Order().ToArray(), [7800, 7803]),
            ("service_log last 30", Ids<ServiceLogRow>(cb => ServiceLogRow.LoadAsync("SIM-K", "S1", cb), r => r.Id), Enumerable.Range(7801, 30).Reverse().Cast<object>().ToArray()),
            ("pays", Ids<PaysRow>(cb => PaysRow.LoadAsync(cb), r => r.Id), [7800]),
            ("province", Ids<ProvinceRow>(cb => ProvinceRow.LoadAsync(cb), r => r.Id), [7800]),
            ("telephone_type", Ids<TelephoneTypeRow>(cb => TelephoneTypeRow.LoadAsync(cb), r => r.Id), [7800]),
        };
        // The message names the case and the ids that came back.
        foreach (var (name, got, want) in cases)
            Assert.True(want.SequenceEqual(got), name + ": " + string.Join(",", got));
        Assert.Equal("a<br/>b", texte.Texte);
        // NomId is the name followed by the id in parentheses.
        Assert.Equal("BC Simple (7800)", TestEnv.Wait<List<BureauCoordRow>>(cb => BureauCoordRow.LoadAllBureauAsync(cb)).Single(r => r.Id == 7800).NomId);
    }

    [Fact]
    public void Remote_accesses_with_data_carry_their_cfg_14_database_and_active_databases_match_a_type()
    {
        // Access 7812 has data = 0 and access 7813 is in another BC, so neither is in
        // LoadDataAsync. Database 7811 of access 7810 uses import_database_cfg_id 14.
        TestEnv.Exec("DELETE FROM bc_remote_access WHERE id BETWEEN 7810 AND 7819; INSERT INTO bc_remote_access (id, bc_id, data) VALUES (7810, 7810, 1), (7811, 7810, 1), (7812, 7810, 0), (7813, 7811, 1);"
            + "DELETE FROM bc_remote_access_database WHERE id BETWEEN 7810 AND 7819; INSERT INTO bc_remote_access_database (id, bc_remote_access_id, import_database_cfg_id, active)"
            + " VALUES (7811, 7810, 14, 0), (7812, 7810, 7810, 1), (7813, 7810, 7811, 1), (7814, 7810, 7812, 1), (7815, 7810, 7810, 0), (7816, 7811, 7810, 1);"
            + "DELETE FROM import_database_cfg WHERE id BETWEEN 7810 AND 7819; INSERT INTO import_database_cfg (id, name) VALUES (7810, 'SIM Enfantin'), (7811, 'SIM Gestionnaire'), (7812, 'SIM Enfantin export');"
            + "DELETE FROM import_table_cfg WHERE id BETWEEN 7810 AND 7819; INSERT INTO import_table_cfg (id, import_database_cfg_id, import_export) VALUES (7810, 7810, 0), (7811, 7811, NULL), (7812, 7812, 1);");

        var data = TestEnv.Wait<List<BcRemoteAccessRow>>(cb => BcRemoteAccessRow.LoadDataAsync(7810, cb));
        // Ordre holds the id of the access's cfg 14 database: 7811 for access 7810, and 0 for
        // access 7811, which has none. The row with 0 comes first.
        Assert.Equal(new[] { (7811, 0), (7810, 7811) }, data.Select(r => (r.Id, r.Ordre)));
        // 'enfantin' matches 'SIM Enfantin' despite the case. 7814's cfg also contains the word
        // but its table cfg has import_export = 1. 7816 is active with the same cfg but belongs to
        // access 7811, so the key is the access id.
        Assert.Equal(new[] { 7812 }, TestEnv.Wait<List<BcRemoteAccessDatabaseRow>>(cb => BcRemoteAccessDatabaseRow.LoadActiveDataAsync(7810, "enfantin", cb)).Select(r => r.Id));
        // With no type, import_export NULL (7813) is kept like 0, and 7814 is still left out.
        Assert.Equal(new[] { 7812, 7813 }, TestEnv.Wait<List<BcRemoteAccessDatabaseRow>>(cb => BcRemoteAccessDatabaseRow.LoadActiveDataAsync(7810, null, cb)).Select(r => r.Id).Order());
    }

    [Fact]
    public void Roles_of_a_BC_and_of_a_person_and_the_field_security_of_their_roles()
    {
        TestEnv.Exec("DELETE FROM role WHERE id BETWEEN 7820 AND 7829; INSERT INTO role (id, amisgest, description) VALUES (7820, 1, 'Libre'), (7821, 1, 'BC 7820'), (7822, 1, 'BC 7821'), (7823, 0, 'Hors'), (7824, 1, 'BC 1');"
            + "DELETE FROM role_bc WHERE role_id BETWEEN 7820 AND 7829; INSERT INTO role_bc (role_id, bc_id) VALUES (7821, 7820), (7822, 7821), (7824, 1);"
            + "DELETE FROM personne WHERE id = 'SIM-R1'; INSERT INTO personne (id, nom) VALUES ('SIM-R1', 'Rôle');"
            + "DELETE FROM role_personne WHERE personne_id = 'SIM-R1'; INSERT INTO role_personne (personne_id, role_id) VALUES ('SIM-R1', 7820), ('SIM-R1', 7821), ('SIM-R1', 7822), ('SIM-R1', 7823), ('SIM-R1', 7824);"
            + "DELETE FROM field_security_profile WHERE id BETWEEN 7820 AND 7829; INSERT INTO field_security_profile (id) VALUES (7820), (7821);"
            + "DELETE FROM field_security_role WHERE field_security_profile_id BETWEEN 7820 AND 7829; INSERT INTO field_security_role (field_security_profile_id, role_id) VALUES (7820, 7820), (7821, 7825);"
            + "DELETE FROM field_security WHERE id BETWEEN 7820 AND 7829; INSERT INTO field_security (id, field_security_profile_id, table_name, field_name) VALUES (7820, 7820, 'personne', 'nom'), (7821, 7821, 'personne', 'prenom');");

        // Kept: a role with no role_bc row, and the role bound to this BC. Dropped: roles of other
        // BCs and the role with amisgest 0.
        Assert.Equal(new object[] { 7820, 7821 }, Ids<RoleRow>(cb => RoleRow.LoadFilteredAsync(7820, cb), r => r.Id).Order());
        var roles = TestEnv.Wait<List<RolePersonneRow>>(cb => RolePersonneRow.LoadAsync("SIM-R1", cb));
        // Of the person's five roles, only 7820 (no BC) and 7824 (BC 1, the logged-in admin's BC)
        // come back; Nom is the person's name.
        Assert.Equal(new[] { (7820, "Rôle"), (7824, "Rôle") }, roles.Select(r => (r.RoleId, r.Nom)).Order());
        // Profile 7821 belongs to role 7825, which the person does not hold, so only field 7820
        // comes back.
        Assert.Equal(new[] { 7820 }, TestEnv.Wait<List<FieldSecurityRow>>(cb => FieldSecurityRow.LoadAsync("SIM-R1", cb)).Select(r => r.Id));
    }

    [Fact]
    public void Links_of_a_child_split_into_parents_others_and_family_with_the_persons_joined()
    {
        TestEnv.Exec("DELETE FROM personne WHERE id LIKE 'SIM-L%'; INSERT INTO personne (id, nom, bc_id, statut, personne_type_id) VALUES ('SIM-LC1', 'Enfant', 7830, 208, -1), ('SIM-LM', 'Mère', 7830, 208, 1), ('SIM-LF', 'Père', 7830, 208, 1),"
            + " ('SIM-LG', 'Grand-mère', 7830, 208, 1), ('SIM-LX', 'Voisin', 7830, 208, 1), ('SIM-LC2', 'Soeur', 7830, 208, -1), ('SIM-LC3', 'Parti', 7830, 220, -1), ('SIM-LC9', 'Autre BC', 7831, 208, -1), ('SIM-LM9', 'Mère 9', 7831, 208, 1);"
            + "DELETE FROM personne_lien WHERE personne_id LIKE 'SIM-L%'; INSERT INTO personne_lien (personne_id, personne_liee_id, type) VALUES ('SIM-LC1', 'SIM-LM', 1), ('SIM-LC1', 'SIM-LF', -106),"
            + " ('SIM-LC1', 'SIM-LG', 5), ('SIM-LC1', 'SIM-LX', NULL), ('SIM-LC2', 'SIM-LC1', 3), ('SIM-LC3', 'SIM-LC1', 3), ('SIM-LC9', 'SIM-LM9', 1);");

        // Each loader is keyed by SIM-LC1; ids are sorted so link order does not matter.
        string[] Of(Action<string, Action<List<PersonneLien>>> load) => TestEnv.Wait<List<PersonneLien>>(cb => load("SIM-LC1", cb)).Select(l => l.Personne.Id).Order().ToArray();
        // Link types 1 and -106 both count as parents.
        Assert.Equal(new[] { "SIM-LF", "SIM-LM" }, Of(PersonneLienRow.LoadParentsOfChildAsync));
        // Type 5 and a NULL type both land in the others list.
        Assert.Equal(new[] { "SIM-LG", "SIM-LX" }, Of(PersonneLienRow.LoadAutresOfChildAsync));
        // Siblings are found through a type 3 link from the other child to SIM-LC1. SIM-LC3 has
        // statut 220 and is left out.
        Assert.Equal(new[] { "SIM-LC2" }, Of(PersonneLienRow.LoadFreresSoeursOfChildAsync));
        // Only parent links of BC 7830 children come back: not other types, not BC 7831.
        Assert.Equal(new object[] { "SIM-LF", "SIM-LM" }, Ids<PersonneLienRow>(cb => PersonneLienRow.LoadLinkForBCListAsync(7830, cb), r => r.PersonneLieeId).Order());
    }

    [Fact]
    public void Opening_hours_load_by_id_and_MF_with_day_labels_and_type()
    {
        const string a = "00000000-0000-0000-0000-000000007840", b = "00000000-0000-0000-0000-000000007841";
        TestEnv.Exec("DELETE FROM heure_ouverture WHERE id IN ('" + a + "', '" + b + "'); INSERT INTO heure_ouverture (id, mf_id, type, lundi_debut, lundi_fin, mardi_debut, samedi_debut, samedi_fin) VALUES"
            + " ('" + a + "', 'SIM-MF40', 1, '2000-01-01 07:00', '2000-01-01 17:30', '2000-01-01 08:00', NULL, NULL), ('" + b + "', 'SIM-MF41', 0, NULL, NULL, NULL, '2000-01-01 09:00', '2000-01-01 12:00');"
            + "DELETE FROM milieu_familial WHERE id LIKE 'SIM-MF4%'; INSERT INTO milieu_familial (id, bc_id, heure_ouverture_id) VALUES ('SIM-MF40', 7840, '" + a + "'), ('SIM-MF41', 7840, '" + b + "'), ('SIM-MF42', 7840, NULL);");

        var ha = TestEnv.Wait<HeureOuvertureRow>(cb => HeureOuvertureRow.Load(new Guid(a), cb));
        // Only the time of day shows in the label. Tuesday has a start but no end, so it is
        // inactive with a null label. Type 1 reads "Soir".
        Assert.Equal((true, ApplicationStrings.Lundi + " : 07:00 - 17:30", false, null, "Soir"), (ha.LundiActif, ha.LundiDesc, ha.MardiActif, ha.MardiDesc, ha.TypeDesc));
        var tag = new object();
        // LoadMf hands the caller's object back unchanged with the row.
        var (hb, back) = TestEnv.Wait<(HeureOuvertureRow, object)>(cb => HeureOuvertureRow.LoadMf("SIM-MF41", tag, (r, o) => cb((r, o))));
        Assert.Same(tag, back);
        Assert.Equal((b, ApplicationStrings.Samedi + " : 09:00 - 12:00", false, "Jour"), (hb.Id, hb.SamediDesc, hb.LundiActif, hb.TypeDesc));
        // LoadMfs takes an already quoted, comma-separated id list. SIM-MF42 has no hours and adds
        // no row.
        Assert.Equal(new[] { a, b }, TestEnv.Wait<List<HeureOuvertureRow>>(cb => HeureOuvertureRow.LoadMfs("'SIM-MF40','SIM-MF41','SIM-MF42'", cb)).Select(r => r.Id).Order());
        Assert.Equal(new[] { a }, TestEnv.Wait<List<HeureOuvertureRow>>(cb => HeureOuvertureRow.LoadASync("SIM-MF40", cb)).Select(r => r.Id));
    }

    [Fact]
    public void Members_of_a_contact_group_are_loaded_person_by_person()
    {
        TestEnv.Exec("DELETE FROM groupe_contact WHERE id BETWEEN 7850 AND 7859; INSERT INTO groupe_contact (id, bc_id) VALUES (7850, 7850), (7851, 7850), (7852, 7850);"
            + "DELETE FROM groupe_contact_user WHERE groupe_contact_id BETWEEN 7850 AND 7859; INSERT INTO groupe_contact_user (groupe_contact_id, personne_id) VALUES (7850, 'SIM-GC1'), (7850, 'SIM-GC2'), (7851, 'SIM-GC3');"
            + "DELETE FROM personne WHERE id LIKE 'SIM-GC%'; INSERT INTO personne (id, nom, statut) VALUES ('SIM-GC1', 'Un', 208), ('SIM-GC2', 'Deux', 220), ('SIM-GC3', 'Trois', 208);");

        var membres = TestEnv.Wait<List<PersonneRow>>(cb => GroupeContactRow.LoadMembresAsync(7850, cb));
        // Members are returned whatever their statut: 220 is kept.
        Assert.Equal(new[] { ("SIM-GC1", 208), ("SIM-GC2", 220) }, membres.Select(p => (p.Id, p.Statut)).Order());
        // A group without members gives an empty list, not null.
        Assert.Empty(TestEnv.Wait<List<PersonneRow>>(cb => GroupeContactRow.LoadMembresAsync(7852, cb)));
    }

    [Fact]
    public void A_new_planif_retour_info_client_row_keeps_its_BC_as_key_for_the_next_save_and_delete()
    {
        TestEnv.Exec("DELETE FROM planif_retour_info_client WHERE bc_id BETWEEN 7860 AND 7869");
        var row = new PlanifRetourInfoClientRow { BcId = 7860, Nom = "Avant" };
        // After the first save, the second must update the same row, keyed by BcId, rather than
        // insert another one.
        TestEnv.Wait(done => row.SaveAsync(done));
        row.Nom = "Après";
        TestEnv.Wait(done => row.SaveAsync(done));
        Assert.Equal((7860, "Après"), (row.BcId, TestEnv.Scalar("SELECT nom FROM planif_retour_info_client WHERE bc_id = 7860")));
        TestEnv.Wait(done => row.DeleteAsync(done));
        // MySQL COUNT(*) is BIGINT, hence a long 0.
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM planif_retour_info_client WHERE bc_id = 7860"));
    }
}
