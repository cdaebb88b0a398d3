/*
 * Integration tests for the CRM ticket loaders, run against a database seeded by the single SQL
 * script Seed. Each test runs Seed first. The script deletes every row in the reserved id range
 * 7700–7799 or with a DOC- key across the CRM, person, office and Jira schemas, then inserts a
 * fixed set, so reruns start from the same data. Load turns the callback-style JiraRow loaders
 * into a blocking call that returns both the rows and the reported count. The first test covers
 * ticket listing, filters, details and votes. The second covers the improvement list built from
 * Jira issues.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class CrmTicketLoaderTests
{
    /// <summary>
    /// xUnit builds a new instance for every test method, so TestEnv.Ensure runs before each test
    /// seeds its data.
    /// </summary>
    public CrmTicketLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// The deletes run before the inserts so a rerun never hits duplicate keys. Tickets 7701 and
    /// 7702 belong to office 7701; 7702 is closed and has no Jira key or support person. 7703 is a
    /// CPE ticket and 7704 a SERVICEDEGARDE ticket linked to the rsg person. Project DOC has issues
    /// 12 to 15. DOC-12 has two votes and is tied to ticket 7701. DOC-13 has one vote with no
    /// ticket, and DOC-15 has a different issuetype.
    /// </summary>
    const string Seed = "DELETE FROM crm_syvorio.jira WHERE id BETWEEN 7700 AND 7799; DELETE FROM crm_syvorio.jira_detail WHERE id BETWEEN 7700 AND 7799; DELETE FROM crm_syvorio.jira_vote WHERE jira_no LIKE 'DOC-%';"
        + "DELETE FROM syvorio_gestion.personne WHERE id LIKE 'DOC-J%'; DELETE FROM syvorio_cpe.personne WHERE id LIKE 'DOC-J%'; DELETE FROM syvorio_rsg.personne WHERE id LIKE 'DOC-J%';"
        + "DELETE FROM syvorio_gestion.bureau_coord WHERE id BETWEEN 7700 AND 7799; DELETE FROM syvorio_cpe.bureau_coord WHERE id BETWEEN 7700 AND 7799;"
        + "DELETE FROM jira.jiraissue WHERE id BETWEEN 7700 AND 7799; DELETE FROM jira.project WHERE id BETWEEN 7700 AND 7799; DELETE FROM jira.project_key WHERE project_id BETWEEN 7700 AND 7799;"
        + "DELETE FROM jira.component WHERE id BETWEEN 7700 AND 7799; DELETE FROM jira.nodeassociation WHERE source_node_id BETWEEN 7700 AND 7799; DELETE FROM jira.customfieldvalue WHERE issue BETWEEN 7700 AND 7799;"
        + "DELETE FROM jira.ao_60db71_sprint WHERE id BETWEEN 7700 AND 7799; DELETE FROM jira.ao_60db71_rapidview WHERE id BETWEEN 7700 AND 7799;"
        + "INSERT INTO syvorio_gestion.personne (id, nom, prenom, usager, telephone1) VALUES ('DOC-J1', 'Gagnon', 'Luc', 'luc@bc.test', '514 555 0101'), ('DOC-J2', 'Support', 'Sophie', 's@crm.test', NULL);"
        + "INSERT INTO syvorio_cpe.personne (id, nom, prenom, usager, telephone1) VALUES ('DOC-J3', 'Tremblay', 'Marie', 'marie@cpe.test', '4505550102');"
        + "INSERT INTO syvorio_rsg.personne (id, nom, prenom, usager, telephone1) VALUES ('DOC-J4', 'Roy', 'Léa', 'lea@rsg.test', '8195550103');"
        + "INSERT INTO syvorio_gestion.bureau_coord (id, nom, indicatif1, tel1part1, tel1part2) VALUES (7701, 'BC Nord', '514', '555', '0199');"
        + "INSERT INTO syvorio_cpe.bureau_coord (id, nom, indicatif1, tel1part1, tel1part2) VALUES (7703, 'CPE Soleil', '450', '555', '0200');"
        + "INSERT INTO crm_syvorio.jira (id, produit, bc_id, personne_id, personne_support_id, jira_id, status, case_closed, date) VALUES"
        + " (7701, 'BC', 7701, 'DOC-J1', 'DOC-J2', 'DOC-12', 3, 0, '2026-11-01'), (7702, 'BC', 7701, 'DOC-J1', NULL, NULL, 6, 1, '2026-10-01'),"
        + " (7703, 'CPE', 7703, 'DOC-J3', NULL, NULL, 1, 0, '2026-11-02'), (7704, 'SERVICEDEGARDE', 7704, 'DOC-J4', NULL, NULL, 6, 0, '2026-11-03');"
        + "INSERT INTO crm_syvorio.jira_detail (id, jira_id, message) VALUES (7701, 7701, 'Première réponse'), (7702, 7702, 'Autre');"
        + "INSERT INTO crm_syvorio.jira_vote (jira_id, jira_no, personne_id, type) VALUES (7701, 'DOC-12', 'P-ADMIN', 1), (7701, 'DOC-12', 'DOC-J1', 1), (NULL, 'DOC-13', 'DOC-J1', 1);"
        + "INSERT INTO jira.project VALUES (7701, 'DOC'); INSERT INTO jira.project_key VALUES (7701, 'DOC');"
        + "INSERT INTO jira.jiraissue (id, issuenum, project, issuetype, issuestatus, created, description) VALUES (7701, 12, 7701, '7', '10000', '2026-09-01', 'Export'),"
        + " (7702, 13, 7701, '7', '10000', '2026-09-02', 'Tri'), (7703, 14, 7701, '7', '10000', '2026-09-03', 'Couleurs'), (7704, 15, 7701, '1', '10000', '2026-09-04', 'Bogue');"
        + "INSERT INTO jira.component VALUES (7701, 'Paie'), (7702, 'Horaire'); INSERT INTO jira.nodeassociation VALUES (7701, 7701, 'IssueComponent'), (7701, 7702, 'IssueComponent');"
        + "INSERT INTO jira.customfieldvalue VALUES (7701, 10305, '7701'); INSERT INTO jira.ao_60db71_sprint VALUES (7701, 'Sprint 42', 1, 0, 7701); INSERT INTO jira.ao_60db71_rapidview VALUES (7701, 'Tableau DOC');";

    /// <summary>
    /// The loaders report through a two-argument callback (list, count) but TestEnv.Wait completes
    /// with one value, so both are packed into a tuple that callers read as .list and .count.
    /// </summary>
    static (List<JiraRow> list, int count) Load(Action<Action<List<JiraRow>, int>> start) => TestEnv.Wait<(List<JiraRow>, int)>(cb => start((l, c) => cb((l, c))));

    [Fact]
    public void Tickets_are_listed_with_client_contact_support_sprint_and_categories_then_details_and_votes()
    {
        TestEnv.Exec(Seed);

        // Only one row comes back while count is 2, so count reports every matching ticket of
        // office 7701 and not just the rows returned.
        var bc = Load(cb => JiraRow.LoadAsync("", 7701, true, false, -1, "", -1, "", 0, 0, 1, false, false, "", cb));
        var t = Assert.Single(bc.list);
        Assert.Equal((2, 7701), (bc.count, t.Id));
        // The person's digits "514 555 0101" come back as "(514) 555-0101". TelClient is assembled
        // from the office's three phone parts and keeps a leading space. Names read first name
        // then last name.
        Assert.Equal(("BC Nord", "(514) 555-0101", "Luc Gagnon", "luc@bc.test", " (514) 555-0199", "Sophie Support"), (t.NomClient, t.Contact, t.ContactNom, t.Courriel, t.TelClient, t.Responsable));
        Assert.Equal(("Sprint 42", 7701), (t.SprintName, t.JiraInternalId));
        // Both components linked through nodeassociation are returned; their order is not fixed,
        // so they are sorted before comparing.
        Assert.Equal(new[] { "Horaire", "Paie" }, t.Categories.OrderBy(c => c));
        // With "Aucune" in the sixth argument, office 7701 narrows to ticket 7702, the one with
        // neither a Jira key nor a support person.
        Assert.Equal(7702, Assert.Single(Load(cb => JiraRow.LoadAsync("", 7701, true, false, -1, "Aucune", -1, "", 0, 0, 10, false, false, "", cb)).list).Id);

        // The last argument picks a ticket by id across all offices. The CPE ticket takes its
        // client and contact from the syvorio_cpe schema. A phone stored without spaces is
        // formatted the same way, and with no support person Responsable reads "Aucun".
        var cpe = Assert.Single(Load(cb => JiraRow.LoadAsync("", -1, true, false, -1, "", -1, "", 0, 0, 10, false, false, "7703", cb)).list);
        Assert.Equal(("CPE Soleil", "(450) 555-0102", "Marie Tremblay", "marie@cpe.test", "Aucun"), (cpe.NomClient, cpe.Contact, cpe.ContactNom, cpe.Courriel, cpe.Responsable));
        var rsg = Assert.Single(Load(cb => JiraRow.LoadAsync("", -1, true, false, -1, "", -1, "", 0, 0, 10, false, false, "7704", cb)).list);
        Assert.Equal(("(819) 555-0103", "Léa Roy", "lea@rsg.test"), (rsg.Contact, rsg.ContactNom, rsg.Courriel));
        // The database may hold rows outside the seed, so only the reserved id range is compared;
        // tickets 7701 and 7702 must not appear in this list.
        var queue = Load(cb => JiraRow.LoadAsync("", -1, false, false, -1, "", -1, "", 0, 0, 50, false, false, "", cb)).list.Select(r => r.Id).Where(i => i >= 7700 && i <= 7799);
        Assert.Equal(new[] { 7703, 7704 }, queue.OrderBy(i => i));

        Assert.Equal("Première réponse", Assert.Single(TestEnv.Wait<List<JiraDetailRow>>(cb => JiraDetailRow.LoadAsync(7701, cb))).Message);
        // Votes are looked up by Jira key, so DOC-12 yields its two voters and the DOC-13 vote is
        // not included.
        Assert.Equal(new[] { "DOC-J1", "P-ADMIN" }, TestEnv.Wait<List<JiraVoteRow>>(cb => JiraVoteRow.LoadAsync("DOC-12", cb)).Select(v => v.PersonneId).OrderBy(p => p));
    }

    [Fact]
    public void Improvement_requests_come_from_Jira_ranked_by_vote_popularity()
    {
        TestEnv.Exec(Seed);

        // Ordered by popularity, DOC-12 with two votes comes before DOC-13 with one, and the count
        // matches the two rows.
        var popular = Load(cb => JiraRow.LoadAmelioAsync("DOC", "", -1, "popularity DESC", false, 0, 0, 10, false, false, "", cb));
        Assert.Equal(2, popular.count);
        Assert.Equal(new[] { "DOC-12", "DOC-13" }, popular.list.Select(r => r.JiraId));
        Assert.Equal(new[] { "Horaire", "Paie" }, popular.list[0].Categories.OrderBy(c => c));
        Assert.Equal(new[] { "DOC-14", "DOC-13" }, Load(cb => JiraRow.LoadAmelioAsync("DOC", "Aucune", -1, "", false, 0, 0, 10, false, false, "", cb)).list.Select(r => r.JiraId));
        // With the fifth argument true, only DOC-12, the issue referenced by a CRM ticket, is
        // listed.
        Assert.Equal(new[] { "DOC-12" }, Load(cb => JiraRow.LoadAmelioAsync("DOC", "", -1, "", true, 0, 0, 10, false, false, "", cb)).list.Select(r => r.JiraId));
    }
}
