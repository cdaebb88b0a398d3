/*
 * Integration tests for the document, custom field, visit and follow-up loaders and their editable
 * rows. Each test seeds rows keyed with a DS2- prefix, plus domainevaleur rows 7201–7203, after
 * deleting earlier copies. Data is read through loader callbacks that complete a TestEnv.Wait.
 * Saves and refreshes run asynchronously, so edits are awaited either through the PropertyChanged
 * event of the last property a refresh copies back (Saved) or, for deletes, by polling the table
 * with SpinWait. Session flags that change what a user may see are set for a check and restored in
 * finally blocks, because every test shares the one session.
 */
using System.ComponentModel;
using System.Windows.Media;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using Xunit;

namespace SyvoRio.Tests;

public class DatasetDocumentFieldVisitTests
{
    public DatasetDocumentFieldVisitTests() => TestEnv.Ensure();

    /// <summary>
    /// Shortcut to the shared session. These tests change IsAdmin, TypePersonne, MF and
    /// BcRow.DateVisite, and must put them back.
    /// </summary>
    static SessionManager S => Session.SessionManager;

    /// <summary>Runs an edit and waits until the row's refresh has copied the saved row back (its last copied property).</summary>
    static void Saved(Row row, string last, Action edit) => TestEnv.Wait(done =>
    {
        // h starts as null so the lambda can refer to itself and unsubscribe. Removing it before
        // done() keeps a later edit of the same row from completing a wait that has already
        // finished.
        PropertyChangedEventHandler h = null;
        h = (s, e) => { if (e.PropertyName == last) { row.PropertyChanged -= h; done(); } };
        // The handler is attached before edit() runs, so a fast save cannot raise the event before
        // anyone listens.
        row.PropertyChanged += h;
        edit();
    });

    /// <summary>
    /// Returns a column's binding path for comparison; a column that is not a bound column makes
    /// the cast throw.
    /// </summary>
    static string Bound(GridViewColumn c) => ((GridViewBoundColumnBase)c).DataMemberBinding.Path;

    [Fact]
    public void Documents_are_listed_by_role_without_the_excluded_categories_and_added_updated_copied_deleted()
    {
        // D1 has no office or MF, D2 is in office 1 with MF1, and D3 is in office 7299 with MF9;
        // all three use category 7201. D4 and D5 use categories -100 and 1. INSERT IGNORE leaves
        // those two domain values alone if they already exist.
        TestEnv.Exec("DELETE FROM documents WHERE id LIKE 'DS2-%' OR file_name LIKE 'DS2-%'; DELETE FROM domainevaleur WHERE id = 7201;"
            + "INSERT INTO domainevaleur (id, bc_id, domaine, description, type, color) VALUES (7201, 1, 7200, 'DS2 Fiche', 0, '');"
            + "INSERT IGNORE INTO domainevaleur (id, bc_id, domaine, description, type, color) VALUES (-100, 1, 7200, 'Attaché', 0, ''), (1, 1, 7200, 'Photo', 0, '');"
            + "INSERT INTO documents (id, file_name, size, type, description, date, mf_id, personne_id, bc_id, usager_id, categorie_id) VALUES"
            + " ('DS2-D1', 'global.docx', '10', 'docx', 'Tous', '2024-01-02 10:00', '-1', '-1', '-1', 'P-ADMIN', 7201),"
            + " ('DS2-D2', 'bc1.docx', '10', 'docx', 'BC 1', '2024-01-02 10:00', 'DS2-MF1', '-1', '1', 'P-ADMIN', 7201),"
            + " ('DS2-D3', 'mf9.docx', '10', 'docx', 'MF 9', '2024-01-02 10:00', 'DS2-MF9', '-1', '7299', 'P-ADMIN', 7201),"
            + " ('DS2-D4', 'attache.docx', '10', 'docx', 'Attaché', '2024-01-02 10:00', '-1', '-1', '-1', 'P-ADMIN', -100),"
            + " ('DS2-D5', 'photo.jpg', '10', 'jpg', 'Photo', '2024-01-02 10:00', '-1', '-1', '-1', 'P-ADMIN', 1)");
        // Runs whichever LoadData overload the lambda picks on a fresh loader, then keeps only the
        // seeded ids in sorted order so other rows in the table do not matter.
        List<string> Ids(Action<DocumentLoader> load) => TestEnv.Wait<List<DocumentRow>>(cb => { var l = new DocumentLoader { DataLoaded = x => cb(x) }; load(l); })
            .Select(r => r.id).Where(id => id.StartsWith("DS2-")).OrderBy(id => id).ToList();

        // Under the session as it stands, only one seeded row is listed, and its CategorieDesc is
        // the description joined from domainevaleur 7201.
        var all = TestEnv.Wait<List<DocumentRow>>(cb => new DocumentLoader { DataLoaded = x => cb(x) }.LoadData(CategoryDoc.Aucune));
        Assert.Equal("DS2 Fiche", Assert.Single(all, r => r.id.StartsWith("DS2-")).CategorieDesc);
        // The photo category lists none of the seeded rows.
        Assert.Empty(Ids(l => l.LoadData(CategoryDoc.Photo)));
        // The three values are saved before the try, so finally restores them even when an
        // assertion fails.
        var (admin, type, mf) = (S.IsAdmin, S.TypePersonne, S.MF);
        try
        {
            S.IsAdmin = false;
            S.TypePersonne = 3;
            // The string overload takes a raw SQL condition on the alias d. A non-admin of type 3
            // sees D1, which has no office, and D2 of office 1, but not D3 of office 7299.
            Assert.Equal(new[] { "DS2-D1", "DS2-D2" }, Ids(l => l.LoadData("d.id LIKE 'DS2-%'")));
            S.TypePersonne = 2;
            S.MF = "DS2-MF9";
            // Type 2 with MF set to DS2-MF9 sees D1 and D3, its own MF's document from office
            // 7299, while D2 of another MF drops out.
            Assert.Equal(new[] { "DS2-D1", "DS2-D3" }, Ids(l => l.LoadData("d.id LIKE 'DS2-%'")));
            S.TypePersonne = 1;
            Assert.Empty(Ids(l => l.LoadData("d.id LIKE 'DS2-%'")));
        }
        finally { (S.IsAdmin, S.TypePersonne, S.MF) = (admin, type, mf); }

        var list = new List<DocumentRow>();
        DocumentRow added = null, copied = null;
        // The list is handed to the row as its owner. RowAdded and RowCopied record which row each
        // callback received.
        var row = new DocumentRow(list) { FileName = "DS2-nouveau.docx", Categorie = 7201, Description = "Nouveau", RowAdded = r => added = r, RowCopied = r => copied = r };
        // For a row with no id yet, Update inserts it, raises RowAdded and appends the row to the
        // owner list; the wait ends once CategorieDesc has been copied back.
        Saved(row, "CategorieDesc", row.Update);
        Assert.Same(row, added);
        Assert.Same(row, Assert.Single(list));
        Assert.Equal("DS2 Fiche", row.CategorieDesc);

        // The change is made directly in the table, including file content, so that Refresh must
        // read it from the database.
        TestEnv.Exec("UPDATE documents SET file = 'DS2 contenu', description = 'En base' WHERE id = '" + row.id + "'");
        Saved(row, "CategorieDesc", row.Refresh);
        Assert.Equal("En base", row.Description);

        // Setting Modified to true is what triggers the save, which the following query checks in
        // the table.
        Saved(row, "CategorieDesc", () => { row.Description = "Modifiée"; row.Modified = true; });
        Assert.Equal("Modifiée", TestEnv.Scalar("SELECT description FROM documents WHERE id = '" + row.id + "'"));

        // Copy stores a new document whose name has " - Copie" appended and whose file bytes come
        // from the stored row. RowCopied is still handed the original row.
        Saved(row, "CategorieDesc", row.Copy);
        Assert.Same(row, copied);
        // The file column comes back as a byte array, so it is decoded as UTF-8 before comparing.
        Assert.Equal("DS2 contenu", System.Text.Encoding.UTF8.GetString((byte[])TestEnv.Scalar("SELECT file FROM documents WHERE file_name = 'DS2-nouveau.docx - Copie'")));

        // RowDeleted is set before Delete so the callback cannot be missed. Deleting removes the
        // row from the owner list as well as from the table.
        Assert.Same(row, TestEnv.Wait<DocumentRow>(cb => { row.RowDeleted = r => cb(r); row.Delete(); }));
        Assert.Empty(list);
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM documents WHERE id = '" + row.id + "'"));
    }

    [Fact]
    public void Custom_fields_are_defined_placed_and_valued_each_edit_saving_itself()
    {
        // CF1 belongs to office 1 and has details at locations 0 and 1. CF9 belongs to office 7299
        // and has one detail. One stored value links CFD1 to MF1, which sits in office 1.
        TestEnv.Exec("DELETE FROM custom_field_value WHERE id LIKE 'DS2-%' OR custom_field_detail_id LIKE 'DS2-%';"
            + "DELETE FROM custom_field_detail WHERE id LIKE 'DS2-%' OR custom_field_id LIKE 'DS2-%'; DELETE FROM custom_field WHERE id LIKE 'DS2-%' OR display_label LIKE 'DS2%';"
            + "DELETE FROM milieu_familial WHERE id LIKE 'DS2-%'; INSERT INTO milieu_familial (id, nom, bc_id, statut) VALUES ('DS2-MF1', 'DS2 Soleil', 1, 208);"
            + "INSERT INTO custom_field (id, display_label, field_type, bc_id) VALUES ('DS2-CF1', 'DS2 Allergies', 0, 1), ('DS2-CF9', 'DS2 Autre BC', 1, 7299);"
            + "INSERT INTO custom_field_detail (id, custom_field_id, location, sub_location, sub_location_label) VALUES"
            + " ('DS2-CFD1', 'DS2-CF1', 0, 0, 'Santé'), ('DS2-CFD2', 'DS2-CF1', 1, 0, 'Suivi'), ('DS2-CFD9', 'DS2-CF9', 0, 0, 'Autre');"
            + "INSERT INTO custom_field_value (id, custom_field_detail_id, key_value, field_value) VALUES ('DS2-CFV1', 'DS2-CFD1', 'DS2-MF1', 'arachides')");

        // The condition matches both seeded fields, but only CF1 of office 1 comes back.
        var fields = TestEnv.Wait<List<CustomField>>(cb => new CustomFieldLoader { DataLoaded = x => cb(x) }.LoadData("id LIKE 'DS2-%'"));
        Assert.Equal("DS2 Allergies", Assert.Single(fields).DisplayLabel);
        var grid = new RadGridView();
        // SetGrid adds two bound columns in this order.
        new CustomFieldLoader().SetGrid(grid);
        Assert.Equal(new[] { "FieldType", "DisplayLabel" }, grid.Columns.Select(Bound));

        var cf = new CustomField { DisplayLabel = "DS2 Nouveau", FieldType = CustomFieldType.cftDate };
        // A new field saved through Modified is inserted with office 1, and the date type is
        // stored as 3. The wait ends on BC, the last property copied back.
        Saved(cf, "BC", () => cf.Modified = true);
        Assert.Equal(3, TestEnv.Scalar("SELECT field_type FROM custom_field WHERE display_label = 'DS2 Nouveau' AND bc_id = 1"));
        // After the insert the object holds its new id, so the second save updates that row
        // instead of inserting another.
        cf.DisplayLabel = "DS2 Renommé";
        Saved(cf, "BC", () => cf.Modified = true);
        Assert.Equal("DS2 Renommé", TestEnv.Scalar("SELECT display_label FROM custom_field WHERE id = '" + cf.id + "'"));
        // Delete takes no completion callback here, so the table is polled for up to 20 seconds.
        cf.Delete();
        Assert.True(SpinWait.SpinUntil(() => (long)TestEnv.Scalar("SELECT COUNT(*) FROM custom_field WHERE id = '" + cf.id + "'") == 0, 20000));

        List<string> Details() => TestEnv.Wait<List<CustomFieldDetail>>(cb => new CustomFieldDetailLoader { DataLoaded = x => cb(x) }.LoadData("id LIKE 'DS2-%'"))
            .Select(d => d.id).OrderBy(id => id).ToList();
        var (type, mf) = (S.TypePersonne, S.MF);
        try
        {
            // Type 3 sees both details of CF1 and not CFD9, whose field belongs to office 7299;
            // type 2 with MF set to DS2-MF1 sees the same two.
            S.TypePersonne = 3;
            Assert.Equal(new[] { "DS2-CFD1", "DS2-CFD2" }, Details());
            S.TypePersonne = 2;
            S.MF = "DS2-MF1";
            Assert.Equal(new[] { "DS2-CFD1", "DS2-CFD2" }, Details());
        }
        finally { (S.TypePersonne, S.MF) = (type, mf); }
        grid = new RadGridView();
        new CustomFieldDetailLoader().SetGrid(grid);
        // The detail grid's columns appear asynchronously, so the test polls until all four exist.
        // The first is a combo column whose items include CF1.
        Assert.True(SpinWait.SpinUntil(() => grid.Columns.Count == 4, 20000));
        Assert.Contains(((GridViewComboBoxColumn)grid.Columns[0]).ItemsSource.Cast<CustomField>(), c => c.id == "DS2-CF1");
        Assert.Equal("SubLocationLabel", Bound(grid.Columns[3]));

        // The cflAutreSuivi location is stored as 1, as the query after the save checks.
        var detail = new CustomFieldDetail { CustomField = "DS2-CF1", Location = CustomFieldLocation.cflAutreSuivi, SubLocationLabel = "DS2 Section" };
        Saved(detail, "SubLocationLabel", () => detail.Modified = true);
        Assert.Equal(1, TestEnv.Scalar("SELECT location FROM custom_field_detail WHERE id = '" + detail.id + "' AND custom_field_id = 'DS2-CF1'"));
        detail.SubLocationLabel = "DS2 Section 2";
        Saved(detail, "SubLocationLabel", () => detail.Modified = true);
        Assert.Equal("DS2 Section 2", TestEnv.Scalar("SELECT sub_location_label FROM custom_field_detail WHERE id = '" + detail.id + "'"));
        detail.Delete();
        Assert.True(SpinWait.SpinUntil(() => (long)TestEnv.Scalar("SELECT COUNT(*) FROM custom_field_detail WHERE id = '" + detail.id + "'") == 0, 20000));

        // Values loaded with a condition on the alias cfv also carry the field label and the
        // sub-location label of their detail.
        var stored = Assert.Single(TestEnv.Wait<List<CustomFieldValue>>(cb => new CustomFieldValueLoader { DataLoaded = x => cb(x) }.LoadData("cfv.key_value = 'DS2-MF1'")));
        Assert.Equal(("DS2-CFV1", "arachides", "DS2 Allergies", "Santé"), (stored.id, stored.FieldValue, stored.DisplayLabel, stored.SubLocationLabel));
        // With a key value as second argument, a detail that has no stored value for that key
        // still yields a row with id "-1", the key and an empty value.
        var value = Assert.Single(TestEnv.Wait<List<CustomFieldValue>>(cb => new CustomFieldValueLoader { DataLoaded = x => cb(x) }.LoadData("cfd.id = 'DS2-CFD2'", "DS2-MF1")));
        Assert.Equal(("-1", "DS2-MF1", ""), (value.id, value.KeyValue, value.FieldValue));
        value.FieldValue = "oui";
        // Saving the placeholder inserts a value for the detail and key. The row then holds the
        // new id, so the next save updates it by id.
        Saved(value, "FieldValue", () => value.Modified = true);
        Assert.Equal("oui", TestEnv.Scalar("SELECT field_value FROM custom_field_value WHERE custom_field_detail_id = 'DS2-CFD2' AND key_value = 'DS2-MF1'"));
        value.FieldValue = "non";
        Saved(value, "FieldValue", () => value.Modified = true);
        Assert.Equal("non", TestEnv.Scalar("SELECT field_value FROM custom_field_value WHERE id = '" + value.id + "'"));
        value.Delete();
        Assert.True(SpinWait.SpinUntil(() => (long)TestEnv.Scalar("SELECT COUNT(*) FROM custom_field_value WHERE id = '" + value.id + "'") == 0, 20000));
        grid = new RadGridView();
        new CustomFieldValueLoader().SetGrid(grid);
        Assert.Equal("DisplayLabel", Bound(grid.Columns[0]));
    }

    [Fact]
    public void Visits_of_active_MFs_are_listed_by_agent_moved_through_written_and_the_yearly_grid_marks_the_date_month()
    {
        // MF1 and MF2 share one statut and MF3 has another. MF1 has AG1 as its ped agent and MF2
        // has AG2 as its conf agent. Visits V1, V2 and V3 belong to MF1, MF2 and MF3 in that
        // order.
        TestEnv.Exec("DELETE FROM visitemf WHERE id LIKE 'DS2-%' OR rsg_id LIKE 'DS2-%'; DELETE FROM milieu_familial WHERE id LIKE 'DS2-%'; DELETE FROM domainevaleur WHERE id = 7202;"
            + "INSERT INTO domainevaleur (id, bc_id, domaine, description, type, color) VALUES (7202, 1, 7200, 'DS2 Visite annuelle', 0, '');"
            + "INSERT INTO milieu_familial (id, nom, bc_id, statut, agente_ped_id, agente_conf_id, date_reconnaissance, adresse, code_postal, ville) VALUES"
            + " ('DS2-MF1', 'DS2 Soleil', 1, 208, 'DS2-AG1', NULL, '2020-03-15', '1 rue A', 'H1H1H1', 'Montréal'),"
            + " ('DS2-MF2', 'DS2 Lune', 1, 208, NULL, 'DS2-AG2', '2021-08-01', '2 rue B', 'H2H2H2', 'Laval'),"
            + " ('DS2-MF3', 'DS2 Fermée', 1, 209, 'DS2-AG1', NULL, '2019-01-01', '3 rue C', 'H3H3H3', 'Laval');"
            + "INSERT INTO visitemf (id, rsg_id, personne_id, ladate, note, type, statut) VALUES ('DS2-V1', 'DS2-MF1', 'P-ADMIN', '2024-02-10 10:00', 'Note 1', 7202, 0),"
            + " ('DS2-V2', 'DS2-MF2', 'P-ADMIN', '2024-05-10 10:00', 'Note 2', 7202, 1), ('DS2-V3', 'DS2-MF3', 'P-ADMIN', '2024-06-10 10:00', 'Note 3', 7202, 0)");

        var mem = new VisiteMemDataset();
        // The dataset is filled from a raw query. renouv is computed in SQL as the recognition
        // date plus three months, formatted as year, month, day, hour and minute, and read back as
        // the Renouv date.
        TestEnv.Wait(done => new VisiteMemDatasetLoader { DataLoaded = () => done() }.LoadData(mem, "milieu_familial",
            "select mf.id, mf.nom, mf.statut, mf.adresse, mf.code_postal, mf.ville, date_format(mf.date_reconnaissance + interval 3 month, '%Y%m%d%H%i') renouv,"
            + " mf.date_reconnaissance from milieu_familial mf where mf.id like 'DS2-%' and mf.statut = 208 order by mf.id"));
        // The query keeps only statut 208, so MF3 is not loaded.
        Assert.Equal(new[] { "DS2-MF1", "DS2-MF2" }, mem.MemoryItems.Select(r => r.id));
        var rsg = mem.MemoryItems[0];
        // A recognition date of March 15 plus three months gives June 15.
        Assert.Equal(new DateTime(2020, 6, 15), rsg.Renouv);
        var dateVisite = S.BcRow.DateVisite;
        try
        {
            // The same row reports different colours after the session value changes, so the
            // colours are worked out when they are read. With DateVisite 1 the renewal month,
            // June, is red; with 0 the recognition month, March, is red.
            S.BcRow.DateVisite = 1;
            Assert.Equal((Colors.Red, Colors.Transparent), (rsg.JunBack.Color, rsg.MarBack.Color));
            S.BcRow.DateVisite = 0;
            Assert.Equal((Colors.Transparent, Colors.Red), (rsg.JunBack.Color, rsg.MarBack.Color));
        }
        finally { S.BcRow.DateVisite = dateVisite; }

        var ds = rsg.Loader;
        ds.Filter = "p.rsg_id LIKE 'DS2-%'";
        // The Initialize callback is registered before Load so that completion cannot be missed.
        TestEnv.Wait(done => { ds.Initialize(s => done()); ds.Load(); });
        // V3, whose MF has the other statut, is not listed although it matches the filter.
        Assert.Equal(new[] { "DS2-V1", "DS2-V2" }, ds.Items.Cast<VisiteMFOldRow>().Select(v => v.id).OrderBy(id => id));
        // With two rows, selecting the first sets Bof, Next reaches Eof, and Prior returns to Bof.
        ds.SelectedIndex = 0;
        Assert.True(ds.Bof && !ds.Eof);
        ds.Next();
        Assert.True(ds.Eof);
        ds.Prior();
        Assert.True(ds.Bof);
        // FindRow positions the dataset on the row with the same id. Nom comes from the MF, and
        // Type is the description of domainevaleur 7202.
        Assert.True(ds.FindRow(new VisiteMFOldRow { id = "DS2-V1" }));
        Assert.Equal(("DS2 Soleil", "DS2 Visite annuelle", "Note 1", new DateTime(2024, 2, 10, 10, 0, 0)), (ds.Row.Nom, ds.Row.Type, ds.Row.Note, ds.Row.Date));

        ds.Row.Note = "Note modifiée";
        // AddUpdateDeleteComplete is set before Update so that the completion ends the wait.
        TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; ds.Update(ds.Row); });
        // Editing the note must leave the stored type unchanged.
        Assert.Equal("Note modifiée/7202", TestEnv.Scalar("SELECT CONCAT(note, '/', type) FROM visitemf WHERE id = 'DS2-V1'"));
        // Add puts a fresh row in Row; its fields are set before Update inserts it. The query
        // checks that the new visit is attributed to P-ADMIN.
        ds.Add();
        ds.Row.RSG = "DS2-MF2";
        ds.Row.Note = "DS2 nouvelle";
        ds.Row.TypeId = 7202;
        TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; ds.Update(ds.Row); });
        Assert.Equal(7202, TestEnv.Scalar("SELECT type FROM visitemf WHERE rsg_id = 'DS2-MF2' AND note = 'DS2 nouvelle' AND personne_id = 'P-ADMIN'"));

        // The agent filter matches the ped agent of MF1, so only V1 remains. With AG2 it matches
        // the conf agent of MF2, whose visits are now V2 and the one just added.
        ds.AgenteFilter = "DS2-AG1";
        TestEnv.Wait(done => { ds.Initialize(s => done()); ds.Load(); });
        Assert.Equal("DS2-V1", Assert.Single(ds.Items.Cast<VisiteMFOldRow>()).id);
        ds.AgenteFilter = "DS2-AG2";
        TestEnv.Wait(done => { ds.Initialize(s => done()); ds.Load(); });
        Assert.Equal(2, ds.Count);
        Assert.True(ds.FindRow(new VisiteMFOldRow { id = "DS2-V2" }));
        // Delete removes the current row, V2, positioned by FindRow just before.
        TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; ds.Delete(); });
        Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM visitemf WHERE id = 'DS2-V2'"));
    }

    [Fact]
    public void Follow_up_definitions_and_follow_up_counts_load_into_their_datasets()
    {
        TestEnv.Exec("DELETE FROM suivi WHERE id LIKE 'DS2-%'; DELETE FROM suivi_date WHERE id LIKE 'DS2-%'; DELETE FROM domainevaleur WHERE id = 7203;"
            + "INSERT INTO domainevaleur (id, bc_id, domaine, description, type, color) VALUES (7203, 1, 7200, 'DS2 Annuelle', 0, '');"
            + "INSERT INTO suivi (id, bc_id, suivi_type, sub_type, titre, description, frequence, unite, frequence_rappel, unite_rappel, debut, rsg, assistante, remplacante, bac, cer, aec, `dec`, email_actif)"
            + " VALUES ('DS2-S1', 1, 199, 2, 'DS2 Secourisme', 'Cours', 7203, 1, NULL, 0, '20240115', 1, 0, 1, 0, 0, 0, 1, 1);"
            + "INSERT INTO suivi_date (id, suivi_id, mf_id, traiter) VALUES ('DS2-SD1', 'DS2-S1', 'DS2-MF1', 0), ('DS2-SD2', 'DS2-S1', 'DS2-MF1', 1), ('DS2-SD3', 'DS2-S1', 'DS2-MF2', 1)");

        var suivis = new SuiviDataset { Filter = "a.id LIKE 'DS2-%'" };
        TestEnv.Wait(done => { suivis.Initialize(() => done()); suivis.Load(); });
        var s = Assert.Single(suivis.Items);
        // suivi_type 199 reads as Formation, and the frequency description is joined from
        // domainevaleur 7203. The null frequence_rappel comes back as 212.
        Assert.Equal((SuiviType.Formation, 2, "DS2 Secourisme", "DS2 Annuelle", 212), (s.SuiviType, s.SubType, s.Titre, s.FrequenceDesc, s.FrequenceRappel));
        // debut, stored as a year-month-day string, parses to a date; with no end set, Fin stays
        // DateTime.MinValue.
        Assert.Equal((new DateTime(2024, 1, 15), DateTime.MinValue), (s.Debut, s.Fin));
        Assert.Equal((true, false, true, true), (s.RSG, s.Assistante, s.Remplacante, s.DEC));

        var stats = new SuiviDateDataset();
        // The stat loader reads the grouped query: traiter 0 occurs once and traiter 1 twice.
        TestEnv.Wait(done => new SuiviDateStatDatasetLoader { DataLoaded = () => done() }.LoadData(stats, "suivi_date",
            "select traiter, count(*) compte from suivi_date where id like 'DS2-%' group by traiter order by traiter"));
        Assert.Equal(new[] { (0, 1), (1, 2) }, stats.Items.Select(r => (r.Traiter, r.Compte)));
    }
}
