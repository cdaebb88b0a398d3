/*
 * Checks the contract, billing and regulation loaders of SyvoRio.Models.Data. Each test deletes
 * its 7600–7699 or CON- rows, seeds them with TestEnv.Exec, loads them through TestEnv.Wait and
 * compares sorted ids or fields. BC 7601 and out-of-range rows are seeded to show what each loader
 * leaves out.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class ContractBillingLoaderTests
{
    public ContractBillingLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Sorts the ids so the loaders' order doesn't matter; unlike the badge tests, nothing is
    /// filtered by prefix.
    /// </summary>
    static int[] Ids<T>(IEnumerable<T> rows, Func<T, int> id) => rows.Select(id).OrderBy(i => i).ToArray();

    [Fact]
    public void Contracts_of_a_child_an_MF_and_a_BC_load_with_their_lines_and_the_group_lines_active_today()
    {
        TestEnv.Exec("DELETE FROM contrat WHERE id BETWEEN 7600 AND 7699; DELETE FROM contrat_detail WHERE id BETWEEN 7600 AND 7699;"
            + "DELETE FROM contrat_detail_semaine WHERE id BETWEEN 7600 AND 7699; DELETE FROM contrat_parent WHERE contrat_id BETWEEN 7600 AND 7699;"
            + "INSERT INTO contrat (id, personne_id, mf_id, bc_id, date_debut, date_fin) VALUES (7600, 'CON-C1', 'CON-MF1', 7600, '2025-01-06', NULL),"
            + " (7601, 'CON-C1', 'CON-MF2', 7600, '2024-01-08', '2024-12-20'), (7602, 'CON-C2', 'CON-MF1', 7600, '2024-01-08', '2024-06-28'), (7603, 'CON-C3', 'CON-MF3', 7601, '2025-01-06', NULL);"
            + "INSERT INTO contrat_detail (id, contrat_id, bc_id, semaine, lundi) VALUES (7600, 7600, 7600, 1, 1), (7601, 7600, 7600, 2, 0), (7602, 7601, 7600, 1, 1), (7603, 7602, 7600, 1, 1), (7604, 7603, 7601, 1, 1);"
            + "INSERT INTO contrat_detail_semaine (id, contrat_detail_id, semaine, lundi) VALUES (7600, 7600, 1, 1), (7601, 7600, 2, 0), (7602, 7601, 1, 1);"
            + "INSERT INTO contrat_parent (contrat_id, personne_id, pct) VALUES (7600, 'CON-P1', 60), (7600, 'CON-P2', 40), (7601, 'CON-P1', 100)");

        // Both of CON-C1's contracts load, past or current; adding MF1 below leaves only 7600.
        Assert.Equal(new[] { 7600, 7601 }, Ids(TestEnv.Wait<List<ContratRow>>(cb => ContratRow.LoadContratAsync("CON-C1", cb)), r => r.Id));
        Assert.Equal(new[] { 7600 }, Ids(TestEnv.Wait<List<ContratRow>>(cb => ContratRow.LoadContratAsync("CON-C1", "CON-MF1", cb)), r => r.Id));
        // The int overload takes a BC and gives every contract of BC 7600, which excludes 7603.
        Assert.Equal(new[] { 7600, 7601, 7602 }, Ids(TestEnv.Wait<List<ContratRow>>(cb => ContratRow.LoadContratAsync(7600, cb)), r => r.Id));

        // These are the lines of contract 7600; 7602 and 7603 share BC 7600 but not the contract.
        Assert.Equal(new[] { 7600, 7601 }, Ids(TestEnv.Wait<List<ContratDetailRow>>(cb => ContratDetailRow.LoadAsync(7600, cb)), r => r.Id));
        // Lines of both CON-C1 contracts load, the ended one included.
        Assert.Equal(new[] { 7600, 7601, 7602 }, Ids(TestEnv.Wait<List<ContratDetailRow>>(cb => ContratDetailRow.LoadEnfantAsync("CON-C1", cb)), r => r.Id));
        Assert.Equal(new[] { 7600, 7601, 7602 }, Ids(TestEnv.Wait<List<ContratDetailRow>>(cb => ContratDetailRow.LoadDistinctAsync("CON-C1", cb)), r => r.Id));
        // By BC, every BC 7600 line loads; 7604 belongs to BC 7601.
        Assert.Equal(new[] { 7600, 7601, 7602, 7603 }, Ids(TestEnv.Wait<List<ContratDetailRow>>(cb => ContratDetailRow.LoadDistinctAsync(7600, cb)), r => r.Id));
        // Only contract 7600's lines load, since MF1's other contract, 7602, ended in 2024. Each
        // row carries the child and start date of its contract.
        var groupe = TestEnv.Wait<List<ContratDetailRow>>(cb => ContratDetailRow.LoadGroupeAsync("CON-MF1", cb));
        Assert.Equal(new[] { 7600, 7601 }, Ids(groupe, r => r.Id));
        Assert.All(groupe, r => { Assert.Equal("CON-C1", r.PersonneId); Assert.Equal(new DateTime(2025, 1, 6), r.DateDebut); });

        Assert.Equal(new[] { 7600, 7601 }, Ids(TestEnv.Wait<List<ContratDetailSemaineRow>>(cb => ContratDetailSemaineRow.LoadAsync(7600, cb)), r => r.Id));
        var parents = TestEnv.Wait<List<ContratParentRow>>(cb => ContratParentRow.LoadAsync(7600, cb));
        // Format "0" drops decimals, so the shares 60 and 40 read as plain integers.
        Assert.Equal(new[] { "CON-P1:60", "CON-P2:40" }, parents.Select(p => p.PersonneId + ":" + p.Pct.ToString("0")).OrderBy(s => s));
    }

    [Fact]
    public void Invoices_of_a_period_load_paged_and_filtered_with_installation_and_user_names()
    {
        // Invoices 7600–7603 belong to period 7600 and 7604 to period 7601. Invoice 7600 is on
        // Beta (installation 7601, entity 7601), with creator Julie Roy and modifier Marc Roy. The
        // others are on Alpha with no modifier; 7602 has status 2 and 7603 status -1.
        TestEnv.Exec("DELETE FROM installation WHERE id BETWEEN 7600 AND 7699; DELETE FROM personne WHERE id LIKE 'CON-%';"
            + "DELETE FROM facturation WHERE id BETWEEN 7600 AND 7699; DELETE FROM facturation_detail WHERE id BETWEEN 7600 AND 7699;"
            + "DELETE FROM facturation_periode WHERE id BETWEEN 7600 AND 7699; DELETE FROM taux_facturation WHERE id BETWEEN 7600 AND 7699;"
            + "INSERT INTO installation (id, nom, bc_id, statut, entite_id) VALUES (7600, 'Alpha', 7600, 208, 7600), (7601, 'Beta', 7600, 208, 7601);"
            + "INSERT INTO personne (id, nom, prenom, bc_id) VALUES ('CON-P1', 'Roy', 'Julie', 7600), ('CON-P2', 'Roy', 'Marc', 7600);"
            + "INSERT INTO facturation_periode (id, bc_id, description) VALUES (7600, 7600, 'Janvier'), (7601, 7600, 'Février'), (7602, 7601, 'Autre BC');"
            + "INSERT INTO facturation (id, bc_id, facturation_periode_id, installation_id, statut, personne_creation_id, personne_modification_id) VALUES"
            + " (7600, 7600, 7600, 7601, 1, 'CON-P1', 'CON-P2'), (7601, 7600, 7600, 7600, 1, 'CON-P1', NULL), (7602, 7600, 7600, 7600, 2, 'CON-P2', NULL),"
            + " (7603, 7600, 7600, 7600, -1, 'CON-P1', NULL), (7604, 7600, 7601, 7600, 1, 'CON-P1', NULL);"
            + "INSERT INTO facturation_detail (id, facturation_id, taux, valeur) VALUES (7600, 7600, 20, 80), (7601, 7600, 20, 40), (7602, 7601, 20, 20);"
            + "INSERT INTO taux_facturation (id, bc_id, description, taux) VALUES (7600, 7600, 'Régulier', 20), (7601, 7601, 'Autre', 25)");

        // All four of period 7600's invoices load, status -1 included.
        Assert.Equal(new[] { 7600, 7601, 7602, 7603 }, Ids(TestEnv.Wait<List<FacturationRow>>(cb => FacturationRow.LoadAsync(7600, cb)), r => r.Id));

        // Three rows match, so page 1 of size 2 holds only the third, 7600. Names read first name
        // then last, unlike the event loader.
        var (page, count) = TestEnv.Wait<(List<FacturationRow>, int)>(cb => FacturationRow.LoadAsyncRanged("", 0, 1, 2, 7600, 0, 7600, 0, 0, (l, c) => cb((l, c))));
        Assert.Equal(3, count);
        var beta = Assert.Single(page);
        Assert.Equal((7600, "Beta", "Julie Roy", "Marc Roy"), (beta.Id, beta.InstallationDesc, beta.CreationNom, beta.ModificationNom));
        (page, count) = TestEnv.Wait<(List<FacturationRow>, int)>(cb => FacturationRow.LoadAsyncRanged("", 0, 0, 25, 7600, 7600, 7600, 2, 0, (l, c) => cb((l, c))));
        // Only 7602 matches here, and a missing modifier gives an empty name.
        Assert.Equal((1, 7602, "Alpha", "Marc Roy", ""), (count, Assert.Single(page).Id, page[0].InstallationDesc, page[0].CreationNom, page[0].ModificationNom));
        (page, count) = TestEnv.Wait<(List<FacturationRow>, int)>(cb => FacturationRow.LoadAsyncRanged("", 0, 0, 25, 7600, 0, 7600, 0, 7601, (l, c) => cb((l, c))));
        // 7601 as the last argument leaves only 7600, the invoice on installation 7601.
        Assert.Equal((1, 7600), (count, Assert.Single(page).Id));

        Assert.Equal(120m, TestEnv.Wait<List<FacturationDetailRow>>(cb => FacturationDetailRow.LoadAsync(7600, cb)).Sum(d => d.Valeur));
        Assert.Equal(new[] { 7600, 7601 }, Ids(TestEnv.Wait<List<FacturationPeriodeRow>>(cb => FacturationPeriodeRow.LoadAsync(7600, cb)), r => r.Id));
        // Rate 7601 belongs to BC 7601, so only Régulier loads.
        Assert.Equal("Régulier", Assert.Single(TestEnv.Wait<List<TauxFacturationRow>>(cb => TauxFacturationRow.LoadAsync(7600, cb))).Description);
    }

    [Fact]
    public void A_regulation_loads_its_chapters_sections_and_details_and_every_detail_loads_with_its_codes()
    {
        // Regulations 7600 (RSGEE, from 2024) and 7601 (AUTRE, 2020–2023) each have one chapter
        // and one section. Details 7600 and 7601 sit in section 7600, while 7602 points to section
        // 7699, which isn't seeded.
        TestEnv.Exec("DELETE FROM reglement WHERE id BETWEEN 7600 AND 7699; DELETE FROM reglement_chapitre WHERE id BETWEEN 7600 AND 7699;"
            + "DELETE FROM reglement_section WHERE id BETWEEN 7600 AND 7699; DELETE FROM reglement_detail WHERE id BETWEEN 7600 AND 7699;"
            + "INSERT INTO reglement (id, code, date_debut, date_fin) VALUES (7600, 'RSGEE', '2024-01-01', NULL), (7601, 'AUTRE', '2020-01-01', '2023-12-31');"
            + "INSERT INTO reglement_chapitre (id, reglement_id, code) VALUES (7600, 7600, 'CH1'), (7601, 7601, 'CH9');"
            + "INSERT INTO reglement_section (id, reglement_chapitre_id, code) VALUES (7600, 7600, 'S1'), (7601, 7601, 'S9');"
            + "INSERT INTO reglement_detail (id, reglement_section_id, code) VALUES (7600, 7600, 'a. 1'), (7601, 7600, 'a. 2'), (7602, 7699, 'a. 3')");

        // Assert.Subset takes the superset first. The loaded codes must include both seeded ones,
        // the ended AUTRE too, and may hold more.
        Assert.Subset(TestEnv.Wait<List<ReglementRow>>(cb => ReglementRow.LoadAsync(7600, cb)).Select(r => r.Code).ToHashSet(), new HashSet<string> { "RSGEE", "AUTRE" });
        Assert.Equal("CH1", Assert.Single(TestEnv.Wait<List<ReglementChapitreRow>>(cb => ReglementChapitreRow.LoadAsync(7600, cb))).Code);
        Assert.Equal("S1", Assert.Single(TestEnv.Wait<List<ReglementSectionRow>>(cb => ReglementSectionRow.LoadAsync(7600, cb))).Code);
        Assert.Equal(new[] { 7600, 7601 }, Ids(TestEnv.Wait<List<ReglementDetailRow>>(cb => ReglementDetailRow.LoadAsync(7600, cb)), r => r.Id));

        var all = TestEnv.Wait<List<ReglementDetailRow>>(cb => ReglementDetailRow.LoadAllAsync(cb));
        var d = all.Single(r => r.Id == 7601);
        // LoadAllAsync carries each detail's section, chapter and regulation codes along with the
        // regulation's dates.
        Assert.Equal(("RSGEE", "CH1", "S1", (DateTime?)new DateTime(2024, 1, 1), (DateTime?)null), (d.ReglementCode, d.ChapitreCode, d.SectionCode, d.DateDebut, d.DateFin));
        // A detail whose section is missing still loads, with empty codes.
        Assert.Equal(("", ""), (all.Single(r => r.Id == 7602).ReglementCode, all.Single(r => r.Id == 7602).SectionCode));
    }
}
