/*
 * Integration tests for the mail loaders. They cover mail lists with paging and totals in three
 * variants, recipient naming, subscriptions, search criteria seeded per user, broadcast messages,
 * templates and text-message recipients. Most tests delete and reinsert DOC- persons and rows with
 * ids 7700–7799 through raw SQL, then read the loaders' callbacks through TestEnv.Wait. The CRM
 * recipient test flips the static SyvoRioUrl.IsCRM flag and restores it in a finally block.
 */
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class MailLoaderTests
{
    public MailLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Shared seed: DOC-P1 (Durand Paul, installation 7700) and DOC-P2 (Roy Léa, no installation),
    /// both in BC 7700. Their usager values come back as their mail addresses.
    /// </summary>
    const string Persons = "DELETE FROM personne WHERE id LIKE 'DOC-%';"
        + "INSERT INTO personne (id, nom, prenom, usager, bc_id, statut, personne_type_id, installation_id) VALUES"
        + " ('DOC-P1', 'Durand', 'Paul', 'paul@doc.test', 7700, 208, 2, 7700), ('DOC-P2', 'Roy', 'Léa', 'lea@doc.test', 7700, 208, 2, NULL);";

    [Fact]
    public void Mail_lists_are_paged_with_counts_recipients_and_statuses_in_the_BC_CRM_and_RSG_variants()
    {
        // Seed: five mails of BC 7700, where 7704 is dated 2025 and 7705 has a NULL statut. Mails
        // 7701 and 7702 each have one person recipient and one direct address (empty personne_id).
        // DOC-P1 receives 7701, 7703, 7704 and 7705.
        TestEnv.Exec(Persons + "DELETE FROM email WHERE id BETWEEN 7700 AND 7799; DELETE FROM destinataire WHERE id BETWEEN 7700 AND 7799; DELETE FROM installation WHERE id = 7700;"
            + "INSERT INTO installation (id, nom, bc_id, courriel1) VALUES (7700, 'Inst Doc', 7700, 'inst@doc.test');"
            + "INSERT INTO email (id, bc_id, date, statut, reply_to, sujet) VALUES (7701, 7700, '2026-03-01', 1, 'admin@bc1.test', 'Réunion'), (7702, 7700, '2026-04-01', 1, 'autre@doc.test', 'Paie'),"
            + " (7703, 7700, '2026-05-01', 2, 'admin@bc1.test', 'Rappel'), (7704, 7700, '2025-05-01', 1, 'admin@bc1.test', 'Ancien'), (7705, 7700, '2026-06-01', NULL, 'admin@bc1.test', 'Brouillon');"
            + "INSERT INTO destinataire (id, email_id, personne_id, direct_email, statut, date, date_read, message_final) VALUES"
            + " (7701, 7701, 'DOC-P1', NULL, 2, '2026-03-01 09:00:00', '2026-03-02 10:00:00', 'Bonjour Paul'), (7702, 7701, '', 'x@y.test', 1, '2026-03-01 09:05:00', NULL, NULL),"
            + " (7703, 7702, 'DOC-P2', NULL, 1, NULL, NULL, NULL), (7704, 7702, '', 'inst@doc.test', 1, NULL, NULL, NULL), (7705, 7703, 'DOC-P1', NULL, 0, NULL, NULL, NULL),"
            + " (7706, 7704, 'DOC-P1', NULL, 1, NULL, NULL, NULL), (7707, 7705, 'DOC-P1', NULL, 0, NULL, NULL, NULL);");
        (List<EmailRow> list, int count) Load(Action<Action<List<EmailRow>, int>> start) => TestEnv.Wait<(List<EmailRow>, int)>(cb => start((l, c) => cb((l, c))));

        // For 2026 the count is 3, because 7704 (2025) and 7705 (NULL statut) are out. With 2 as
        // the fifth argument, the first page holds the two newest mails, 7703 then 7702.
        var page = Load(cb => EmailRow.LoadAsync(2026, null, 0, 0, 2, 7700, 0, null, false, cb));
        Assert.Equal(3, page.count);
        Assert.Equal(new[] { 7703, 7702 }, page.list.Select(r => r.Id));
        // A person recipient is listed as nom prenom and a direct one by its address. The list is
        // sorted here because its order is not asserted.
        Assert.Equal(new[] { "Roy Léa", "inst@doc.test" }, page.list[1].ListDestinataires.Split(',').OrderBy(s => s, StringComparer.Ordinal));
        // Page index 1 holds the one remaining mail.
        Assert.Equal(7701, Assert.Single(Load(cb => EmailRow.LoadAsync(2026, null, 0, 1, 2, 7700, 0, null, false, cb)).list).Id);
        // Searching "durand" counts the 2026 mails DOC-P1 receives, 7701 and 7703.
        Assert.Equal(2, Load(cb => EmailRow.LoadAsync(2026, "durand", 0, 0, 10, 7700, 0, null, false, cb)).count);
        Assert.Equal(1, Load(cb => EmailRow.LoadAsync(2026, null, 0, 0, 10, 7700, 1, null, true, cb)).count);

        // The CRM variant takes no year, so 7704 from 2025 joins, newest first, while 7705 (NULL
        // statut) stays out.
        var crm = Load(cb => EmailRow.LoadCRMAsync(null, 0, 0, 10, 7700, -1, null, "7700", false, cb));
        Assert.Equal(4, crm.count);
        Assert.Equal(new[] { 7703, 7702, 7701, 7704 }, crm.list.Select(r => r.Id));
        // For mail 7701, Compte counts its two recipients and DateEnvoi is the later recipient
        // date, 09:05.
        Assert.Equal((2, new DateTime(2026, 3, 1, 9, 5, 0)), (crm.list[2].Compte, crm.list[2].DateEnvoi.Value));

        // DOC-P1's own list includes 7705 with its NULL statut but not 7703 (statut 2), newest
        // first.
        var rsg = Load(cb => EmailRow.LoadRSGAsync(null, 0, 0, 10, 7700, 1, "DOC-P1", true, false, cb));
        Assert.Equal(3, rsg.count);
        Assert.Equal(new[] { 7705, 7701, 7704 }, rsg.list.Select(r => r.Id));
        var r1 = rsg.list[1];
        // The row carries DOC-P1's own recipient id, final message and read date, while Compte
        // still counts both recipients of 7701.
        Assert.Equal((7701, "Bonjour Paul", 2, new DateTime(2026, 3, 2, 10, 0, 0)), (r1.DestinataireId, r1.MessageFinal, r1.Compte, r1.DateLu.Value));
    }

    [Fact]
    public void Recipients_are_named_from_the_persons_or_in_the_CRM_from_the_edition_databases()
    {
        // Seed: DOC-MG1 and DOC-MC1 exist only in the syvorio_gestion and syvorio_cpe schemas.
        // Mail 7701 goes to DOC-P1 and a direct address; mail 7702 goes to those two outside
        // persons plus a direct address.
        TestEnv.Exec(Persons + "DELETE FROM destinataire WHERE id BETWEEN 7700 AND 7799;"
            + "DELETE FROM syvorio_gestion.personne WHERE id LIKE 'DOC-M%'; DELETE FROM syvorio_cpe.personne WHERE id LIKE 'DOC-M%';"
            + "INSERT INTO syvorio_gestion.personne (id, nom, prenom, usager) VALUES ('DOC-MG1', 'Gagnon', 'Luc', 'luc@bc.test');"
            + "INSERT INTO syvorio_cpe.personne (id, nom, prenom, usager) VALUES ('DOC-MC1', 'Tremblay', 'Marie', 'marie@cpe.test');"
            + "INSERT INTO destinataire (id, email_id, personne_id, direct_email) VALUES (7701, 7701, 'DOC-P1', NULL), (7702, 7701, '', 'x@y.test'),"
            + " (7703, 7702, 'DOC-MG1', NULL), (7704, 7702, 'DOC-MC1', NULL), (7705, 7702, '', 'z@doc.test');");

        var local = Assert.Single(TestEnv.Wait<List<DestinataireRow>>(cb => DestinataireRow.LoadAsync(7701, cb)));
        Assert.Equal(("Durand", "Paul", "paul@doc.test", ""), (local.Nom, local.Prenom, local.Courriel, local.Produit));

        // IsCRM is static, so it is reset in the finally block even when an assertion fails, which
        // keeps later tests in the default mode.
        SyvoRioUrl.IsCRM = true;
        try
        {
            var crm = TestEnv.Wait<List<DestinataireRow>>(cb => DestinataireRow.LoadAsync(7702, cb)).OrderBy(r => r.Id).Select(r => (r.Nom, r.Prenom, r.Courriel, r.Produit));
            // Persons are named from the schema they exist in and tagged BC or CPE. A direct
            // address fills both Nom and Courriel, with a null Prenom and an empty Produit.
            Assert.Equal(new[] { ("Gagnon", "Luc", "luc@bc.test", "BC"), ("Tremblay", "Marie", "marie@cpe.test", "CPE"), ("z@doc.test", null, "z@doc.test", "") }, crm);
        }
        finally { SyvoRioUrl.IsCRM = false; }
    }

    [Fact]
    public void Subscriptions_of_this_database_and_BC_come_with_the_subscriber_name()
    {
        TestEnv.Exec(Persons + "DELETE FROM crm_syvorio.email_abonnement WHERE id BETWEEN 7700 AND 7799;"
            + "INSERT INTO crm_syvorio.email_abonnement (id, bc_id, courriel, `database`) VALUES (7701, 7700, 'paul@doc.test', DATABASE()), (7702, 7700, 'inconnu@doc.test', DATABASE()),"
            + " (7703, 7799, 'paul@doc.test', DATABASE()), (7704, 7700, 'paul@doc.test', 'syvorio_autre');");

        // Only rows of BC 7700 in the current schema (DATABASE()) load, so 7703 (BC 7799) and 7704
        // (another schema) are expected out. An address that matches no person gives an empty
        // NomPrenom.
        var rows = TestEnv.Wait<List<EmailAbonnementRow>>(cb => EmailAbonnementRow.LoadAsync(7700, cb)).OrderBy(r => r.Id);
        Assert.Equal(new[] { (7701, "Durand Paul"), (7702, "") }, rows.Select(r => (r.Id, r.NomPrenom)));
    }

    [Fact]
    public void Search_criteria_are_seeded_for_the_user_then_loaded_keeping_the_user_choices()
    {
        TestEnv.Exec("DELETE FROM critere_recherche WHERE id = 16 OR id BETWEEN 7700 AND 7799; DELETE FROM critere_recherche_user WHERE personne_id = 'DOC-P1';"
            + "INSERT INTO critere_recherche (id, description) VALUES (16, 'Inactifs'), (7701, 'Nom'), (7702, 'Ville');"
            + "INSERT INTO critere_recherche_user VALUES (7701, 'DOC-P1', 0);");

        // Loading seeds a row per criterion for DOC-P1 and keeps the existing choice: 7701 stays
        // 0, the new 7702 gets 1, and criterion 16 is seeded as 0. ToDictionary would throw on a
        // duplicate criterion, and the count check ties the rows to every criterion in the table.
        var rows = TestEnv.Wait<List<CritereRechercheUserRow>>(cb => CritereRechercheUserRow.LoadAsync("DOC-P1", cb)).ToDictionary(r => r.CritereRechercheId, r => r.Statut);
        Assert.Equal((0, 0, 1), (rows[16], rows[7701], rows[7702]));
        Assert.Equal(TestEnv.Scalar("SELECT COUNT(*) FROM critere_recherche"), (long)rows.Count);
    }

    [Fact]
    public void Broadcast_messages_of_the_last_two_weeks_not_yet_acknowledged_are_shown()
    {
        TestEnv.Exec("DELETE FROM message_utilisateur WHERE id BETWEEN 7700 AND 7799; DELETE FROM message_utilisateur_personne WHERE message_utilisateur_id BETWEEN 7700 AND 7799;"
            + "INSERT INTO message_utilisateur (id, date, titre) VALUES (7701, NOW() - INTERVAL 1 DAY, 'Nouveau'), (7702, NOW() - INTERVAL 1 DAY, 'Lu'), (7703, NOW() - INTERVAL 20 DAY, 'Ancien');"
            + "INSERT INTO message_utilisateur_personne VALUES (7702, 'P-ADMIN');");
        // Keeps only this test's ids, since the message table holds other rows too.
        int[] Ids(bool all) => TestEnv.Wait<List<MessageUtilisateurRow>>(cb => MessageUtilisateurRow.LoadAsync(all, cb)).Select(r => r.Id).Where(i => i >= 7700 && i <= 7799).OrderBy(i => i).ToArray();

        // Without the flag, 7702 (acknowledged by P-ADMIN) and 7703 (20 days old) drop out; with
        // the flag, all three return.
        Assert.Equal(new[] { 7701 }, Ids(false));
        Assert.Equal(new[] { 7701, 7702, 7703 }, Ids(true));
    }

    [Fact]
    public void Templates_and_text_message_recipients_load_by_BC()
    {
        TestEnv.Exec("DELETE FROM email_template WHERE id BETWEEN 7700 AND 7799; DELETE FROM message_destinataire WHERE message_id BETWEEN 7700 AND 7799;"
            + "INSERT INTO email_template (id, bc_id, description) VALUES (7701, 7700, 'Bienvenue'), (7702, 7799, 'Autre');"
            + "INSERT INTO message_destinataire (message_id, personne_id, bc_id) VALUES (7701, 'DOC-P1', 7700), (7702, 'DOC-P2', 7799);");

        // Rows of BC 7799 are left out of both loads.
        Assert.Equal(new[] { 7701 }, TestEnv.Wait<List<EmailTemplateRow>>(cb => EmailTemplateRow.LoadAsync(7700, cb)).Select(r => r.Id));
        Assert.Equal(new[] { 7701 }, TestEnv.Wait<List<MessageDestinataireRow>>(cb => MessageDestinataireRow.LoadBcAsync(7700, cb)).Select(r => r.MessageId));
    }
}
