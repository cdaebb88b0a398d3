/*
 * Integration tests for the document-related row loaders: the knowledge base search, documents
 * loaded by person, office, category and follow-up, report history, photos, link tables and
 * communications. Every test deletes its own reserved rows, with DOC- keys or ids in the 7700–7799
 * range, before inserting them again, so reruns start clean. Rows are seeded in office 7700 and a
 * second office 7799, so each assertion can show which office's rows a loader includes or leaves
 * out. The static loaders report through callbacks, which TestEnv.Wait turns into return values.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class DocumentLoaderTests
{
    public DocumentLoaderTests() => TestEnv.Ensure();

    /// <summary>
    /// Two persons of office 7700 share MF DOC-MF but differ in statut (208 and 209). The history
    /// and photo tests use them as uploader and as photo holders.
    /// </summary>
    const string Persons = "DELETE FROM personne WHERE id LIKE 'DOC-%';"
        + "INSERT INTO personne (id, nom, prenom, usager, bc_id, statut, personne_type_id, mf_id) VALUES"
        + " ('DOC-P1', 'Durand', 'Paul', 'paul@doc.test', 7700, 208, 2, 'DOC-MF'), ('DOC-P2', 'Roy', 'Léa', 'lea@doc.test', 7700, 209, 2, 'DOC-MF');";

    [Fact]
    public void The_knowledge_base_search_finds_visible_entries_with_ranking_linked_documents_and_text()
    {
        // K1 matches the term by title, K2 by keyword, and K3 only by its text. K3 is private but
        // owned by P-ADMIN. K4 is also private but owned by someone else. K5 has type 4, and K6
        // does not contain the term.
        TestEnv.Exec("DELETE FROM documentation WHERE id LIKE 'DOC-%'; DELETE FROM documentation_texte WHERE documentation_id LIKE 'DOC-%';"
            + "DELETE FROM documentation_classement WHERE documentation_id LIKE 'DOC-%'; DELETE FROM documentation_document WHERE documentation_id LIKE 'DOC-%'; DELETE FROM documents WHERE id LIKE 'DOC-%';"
            + "INSERT INTO documentation (id, bc_id, type, visibility, personne_id, titre, mot_cle) VALUES"
            + " ('DOC-K1', 7700, 1, 1, 'DOC-X', 'Guide zqx', ''), ('DOC-K2', 7799, 2, 2, 'DOC-X', 'Paie', 'horaire,zqx'), ('DOC-K3', 7799, 0, 0, 'P-ADMIN', 'Mien', ''),"
            + " ('DOC-K4', 7700, 1, 0, 'DOC-X', 'Caché zqx', ''), ('DOC-K5', 7700, 4, 2, 'DOC-X', 'Vidéo zqx', ''), ('DOC-K6', 7700, 1, 2, 'DOC-X', 'Autre', '');"
            + "INSERT INTO documentation_texte VALUES ('DOC-K3', 'Le texte zqx du guide');"
            + "INSERT INTO documentation_classement VALUES (5, 'DOC-K1', 'P-ADMIN'), (2, 'DOC-K1', 'DOC-X');"
            + "INSERT INTO documents (id, bc_id, description, date) VALUES ('DOC-D1', '7700', 'Fiche jointe', '2026-03-04 10:00:00');"
            + "INSERT INTO documentation_document VALUES ('DOC-K1', 'DOC-D1');");

        // Searching as P-ADMIN in office 7700 finds K1, K2 from office 7799, and K3 through its
        // text. K4 and K5 are not listed.
        var found = TestEnv.Wait<List<DocumentationRow>>(cb => DocumentationRow.LoadAsync("zqx", 0, 0, 7700, "P-ADMIN", cb));
        Assert.Equal(new[] { "DOC-K1", "DOC-K2", "DOC-K3" }, found.Select(r => r.Id).OrderBy(i => i));
        // With the third argument at 1, only K5, the type 4 entry, matches.
        var videos = TestEnv.Wait<List<DocumentationRow>>(cb => DocumentationRow.LoadAsync("zqx", 0, 1, 7700, "P-ADMIN", cb));
        Assert.Equal("DOC-K5", Assert.Single(videos).Id);
        Assert.Equal("DOC-K2", Assert.Single(TestEnv.Wait<List<DocumentationRow>>(cb => DocumentationRow.LoadAsync("zqx", 2, 0, 7700, "P-ADMIN", cb))).Id);

        // The ranking is read for one user, so P-ADMIN gets 5 and not the 2 stored for the other
        // person.
        Assert.Equal(5, TestEnv.Wait<DocumentationClassementRow>(cb => DocumentationClassementRow.LoadASync("DOC-K1", "P-ADMIN", null, (r, o) => cb(r))).Classement);
        var linked = Assert.Single(TestEnv.Wait<List<DocumentationDocumentRow>>(cb => DocumentationDocumentRow.LoadASync("DOC-K1", cb)));
        Assert.Equal(("DOC-D1", "Fiche jointe", new DateTime(2026, 3, 4, 10, 0, 0)), (linked.DocumentId, linked.Description, linked.Date.Value));
        Assert.Equal("Le texte zqx du guide", TestEnv.Wait<DocumentationTexteRow>(cb => DocumentationTexteRow.LoadAsync("DOC-K3", cb)).Texte);
    }

    [Fact]
    public void Document_rows_load_by_purpose_including_the_MODELE_templates()
    {
        TestEnv.Exec("DELETE FROM documents WHERE id LIKE 'DOC-%' OR id LIKE 'MODELE_7742%';"
            + "INSERT INTO documents (id, bc_id, categorie_id, personne_id, suivi_id, file_name) VALUES"
            + " ('DOC-1', '7700', 221, 'DOC-P1', 'DOC-S1', 'a.pdf'), ('DOC-2', '7700', 221, NULL, 'DOC-S2', 'b.pdf'), ('DOC-3', '7700', -250, 'DOC-P1', NULL, 'sig.png'),"
            + " ('DOC-4', '7700', 1, NULL, NULL, 'photo.png'), ('DOC-5', '7799', 221, NULL, 'DOC-S1', 'c.pdf'), ('MODELE_7742_DOC', '7799', 500, NULL, NULL, 'modele.docx');");
        // Runs a loader through TestEnv.Wait and returns its ids sorted, so assertions do not
        // depend on row order.
        Func<Action<Action<List<DocumentsRow>>>, string[]> ids = load => TestEnv.Wait(load).Select(r => r.Id).OrderBy(i => i).ToArray();

        Assert.Equal("a.pdf", Assert.Single(TestEnv.Wait<List<DocumentsRow>>(cb => DocumentsRow.LoadDocument("DOC-1", cb))).FileName);
        // By person, DOC-1 and DOC-3 are returned; by signature, only DOC-3 with category -250.
        Assert.Equal(new[] { "DOC-1", "DOC-3" }, ids(cb => DocumentsRow.LoadDocumentPersonne("DOC-P1", cb)));
        Assert.Equal(new[] { "DOC-3" }, ids(cb => DocumentsRow.LoadDocumentSignature("DOC-P1", cb)));
        // DOC-5 has the same category but belongs to office 7799, so only DOC-1 and DOC-2 are
        // returned; naming follow-up DOC-S1 narrows this to DOC-1.
        Assert.Equal(new[] { "DOC-1", "DOC-2" }, ids(cb => DocumentsRow.LoadDocumentBc(7700, CategoryDoc.Fiche, cb)));
        Assert.Equal(new[] { "DOC-1" }, ids(cb => DocumentsRow.LoadDocumentBc(7700, CategoryDoc.Fiche, "DOC-S1", cb)));
        // The template MODELE_7742_DOC belongs to office 7799 but is still returned when 7742 is
        // passed, alongside DOC-1.
        Assert.Equal(new[] { "DOC-1", "MODELE_7742_DOC" }, ids(cb => DocumentsRow.LoadModeleBc(7700, CategoryDoc.Fiche, "DOC-S1", 7742, cb)));
        // Passing several categories returns rows of any of them.
        Assert.Equal(new[] { "DOC-3", "DOC-4" }, ids(cb => DocumentsRow.LoadDocumentBc(7700, new[] { CategoryDoc.Signature, CategoryDoc.Photo }, cb)));
    }

    [Fact]
    public void The_report_history_names_its_uploader_and_the_photos_name_their_active_holders()
    {
        TestEnv.Exec(Persons + "DELETE FROM documents WHERE id LIKE 'DOC-%';"
            + "INSERT INTO documents (id, bc_id, categorie_id, personne_id, usager_id, file_name) VALUES"
            + " ('DOC-H1', '7700', 601, NULL, 'P-ADMIN', 'rapport.docx'), ('DOC-H2', '7700', 601, NULL, 'DOC-P1', 'autre.docx'), ('DOC-H3', '7799', 601, NULL, 'P-ADMIN', 'rapport.docx'),"
            + " ('DOC-F1', '7700', 1, 'DOC-P1', NULL, 'p1.png'), ('DOC-F2', '7700', NULL, 'DOC-P2', NULL, 'p2.png'), ('DOC-F3', '7700', 1, NULL, NULL, 'logo.png');");

        // Office 7700 has two history rows, H1 and H2; H3 is in office 7799. UsagerNom gives the
        // uploader's last name followed by the first name.
        var histo = TestEnv.Wait<List<DocumentsRow>>(cb => DocumentsRow.LoadHistoDocuments(7700, null, cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { "Admin Alice", "Durand Paul" }, histo.Select(r => r.UsagerNom));
        // Passing a file name narrows the history to H1, although H3 in the other office has the
        // same name.
        Assert.Equal("DOC-H1", Assert.Single(TestEnv.Wait<List<DocumentsRow>>(cb => DocumentsRow.LoadHistoDocuments(7700, "rapport.docx", cb))).Id);

        // F2, whose holder has the other statut and which has no category, is not returned. F3 has
        // no holder, so its personne is null.
        var photos = TestEnv.Wait<List<DocumentsRow>>(cb => DocumentsRow.LoadPhotosAsync(7700, null, "DOC-MF", cb)).OrderBy(r => r.Id).ToList();
        Assert.Equal(new[] { "DOC-F1", "DOC-F3" }, photos.Select(r => r.Id));
        // In this list the name parts stay separate, and type comes from personne_type_id.
        Assert.Equal(("DOC-P1", "Durand", "Paul", 2), (photos[0].personne.id, photos[0].personne.nom, photos[0].personne.prenom, photos[0].personne.type));
        Assert.Null(photos[1].personne);
        // With 3 and no MF, only F3 is returned.
        Assert.Equal(new[] { "DOC-F3" }, TestEnv.Wait<List<DocumentsRow>>(cb => DocumentsRow.LoadPhotosAsync(7700, 3, null, cb)).Select(r => r.Id));

        var photo = Assert.Single(TestEnv.Wait<List<DocumentsRow>>(cb => DocumentsRow.LoadPhotoAsync("DOC-F1", cb)));
        // Loaded singly, the photo's personne.nom holds the last and first names together, unlike
        // the list load above.
        Assert.Equal(("DOC-P1", "Durand Paul", 2), (photo.personne.id, photo.personne.nom, photo.personne.type));
    }

    [Fact]
    public void Link_rows_come_joined_to_their_documents()
    {
        // Each link table ties DOC-L1 and DOC-L2 to different keys, so every loader below must
        // return only the document for the key it is given. DOC-P1 has two language rows.
        TestEnv.Exec(Persons + "DELETE FROM documents WHERE id LIKE 'DOC-%';"
            + "DELETE FROM suivi_document WHERE document_id LIKE 'DOC-%'; DELETE FROM jira_document WHERE document_id LIKE 'DOC-%'; DELETE FROM personne_document WHERE document_id LIKE 'DOC-%';"
            + "DELETE FROM client_document WHERE document_id LIKE 'DOC-%'; DELETE FROM email_document WHERE document_id LIKE 'DOC-%'; DELETE FROM personne_langue WHERE personne_id LIKE 'DOC-%';"
            + "INSERT INTO documents (id, bc_id, description, date) VALUES ('DOC-L1', '7700', 'Bail', '2026-02-01 08:30:00'), ('DOC-L2', '7700', NULL, '2026-02-02 09:00:00');"
            + "INSERT INTO suivi_document VALUES ('DOC-L1', 'DOC-S1'), ('DOC-L2', 'DOC-S2');"
            + "INSERT INTO jira_document VALUES ('DOC-L1', 7701), ('DOC-L2', 7702);"
            + "INSERT INTO personne_document VALUES ('DOC-L1', 'DOC-P1', 1), ('DOC-L2', 'DOC-P2', 0);"
            + "INSERT INTO client_document VALUES (7700, 'DOC-L1', 1), (7799, 'DOC-L2', 0);"
            + "INSERT INTO email_document VALUES (0, 'DOC-L1', 7701), (0, 'DOC-L2', 7702);"
            + "INSERT INTO personne_langue VALUES (1, 'DOC-P1', 1), (2, 'DOC-P1', 0), (1, 'DOC-P2', 1);");
        // The document id, description and date that every link loader must join for DOC-L1.
        var bail = ("DOC-L1", "Bail", new DateTime(2026, 2, 1, 8, 30, 0));

        var s = Assert.Single(TestEnv.Wait<List<SuiviDocumentRow>>(cb => SuiviDocumentRow.LoadASync("DOC-S1", cb)));
        Assert.Equal(bail, (s.DocumentId, s.Description, s.Date.Value));
        var j = Assert.Single(TestEnv.Wait<List<JiraDocumentRow>>(cb => JiraDocumentRow.LoadASync(7701, cb)));
        Assert.Equal(bail, (j.DocumentId, j.Description, j.Date.Value));
        var p = Assert.Single(TestEnv.Wait<List<PersonneDocumentRow>>(cb => PersonneDocumentRow.LoadASync("DOC-P1", cb)));
        Assert.Equal(bail, (p.DocumentId, p.Description, p.Date.Value));
        var c = Assert.Single(TestEnv.Wait<List<ClientDocumentRow>>(cb => ClientDocumentRow.LoadASync(7700, cb)));
        Assert.Equal(bail, (c.DocumentId, c.Description, c.Date.Value));
        var e = Assert.Single(TestEnv.Wait<List<EmailDocumentRow>>(cb => EmailDocumentRow.LoadASync(7702, cb)));
        // DOC-L2 has no description in the table and comes back with an empty string.
        Assert.Equal(("DOC-L2", ""), (e.DocumentId, e.Description));

        Assert.Equal(new[] { 1, 2 }, TestEnv.Wait<List<PersonneLangueRow>>(cb => PersonneLangueRow.LoadAsync("DOC-P1", cb)).Select(r => r.LangueId).OrderBy(i => i));
    }

    [Fact]
    public void Communications_give_a_video_source_or_a_pdf_link()
    {
        // One communication of type video and one of type PDF, the latter with a bare file name.
        TestEnv.Exec("DELETE FROM communication WHERE id BETWEEN 7700 AND 7799;"
            + "INSERT INTO communication (id, date, titre, type, url) VALUES (7701, '2026-01-05', 'Nouveautés', 'video', 'https://video.test/1'), (7702, '2026-01-06', 'Guide', 'PDF', 'guide.pdf');");

        var rows = TestEnv.Wait<List<CommunicationRow>>(cb => CommunicationRow.LoadAsync(cb)).Where(r => r.Id >= 7700 && r.Id <= 7799).OrderBy(r => r.Id).ToList();
        // A video row exposes its url as Source and no Pdf. A PDF row gets an empty Source and a
        // Pdf path prefixed with "../pdf/".
        Assert.Equal(("https://video.test/1", null), (rows[0].Source, rows[0].Pdf));
        Assert.Equal(("", "../pdf/guide.pdf"), (rows[1].Source, rows[1].Pdf));
    }
}
