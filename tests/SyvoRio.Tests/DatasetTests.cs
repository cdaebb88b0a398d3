/*
 * Takes BcDataset through a full cycle against the database. It checks which BCs each value of the
 * session's TypePersonne sees, cursor moves, and saving an edited BC and a new one, whose
 * coordinates are filled from the geocode table. It then deletes one BC and empties the
 * milieu_familial rows of another. The test changes the shared session, so it saves TypePersonne
 * first and restores it in finally, together with removing BC 6.
 */
using SyvoRio.Models.Data;
using Xunit;

namespace SyvoRio.Tests;

public class DatasetTests
{
    public DatasetTests() => TestEnv.Ensure();

    /// <summary>
    /// Registers the completion callback before Load starts, then returns the loaded rows as BcRow.
    /// </summary>
    static List<BcRow> Load(BcDataset ds)
    {
        TestEnv.Wait(done => { ds.Initialize(() => done()); ds.Load(); });
        return ds.Items.Cast<BcRow>().ToList();
    }

    [Fact]
    public void BcDataset_lists_what_the_role_sees_moves_and_writes_the_current_row()
    {
        var s = Session.SessionManager;
        var type = s.TypePersonne;
        // Seeds BCs 3 and 4, two geocode rows, and for BC 4 a milieu_familial BC4-MF with one
        // suivi_date. BC4-AIDE points at BC4-MF even though its bc_id is 1, while BC4-AUTRE sits
        // in BC 1 with BC4-MF1.
        TestEnv.Exec("DELETE FROM bureau_coord WHERE id >= 3;" + TestEnv.BcInsert(3, "BC Trois") + TestEnv.BcInsert(4, "BC Quatre")
            + "INSERT IGNORE INTO geocode (code_postal, lattitude, longitude) VALUES ('H2H2H2', '46.1', '-72.2'), ('H3H3H3', '47.3', '-71.3');"
            + "DELETE FROM milieu_familial WHERE id LIKE 'BC4-%'; DELETE FROM personne WHERE id LIKE 'BC4-%'; DELETE FROM suivi_date WHERE id LIKE 'BC4-%';"
            + "INSERT INTO milieu_familial (id, bc_id) VALUES ('BC4-MF', 4), ('BC4-MF1', 1);"
            + "INSERT INTO personne (id, nom, bc_id, mf_id) VALUES ('BC4-RSG', 'Rsg', 4, 'BC4-MF'), ('BC4-AIDE', 'Aide', 1, 'BC4-MF'), ('BC4-AUTRE', 'Autre', 1, 'BC4-MF1');"
            + "INSERT INTO suivi_date (id, mf_id) VALUES ('BC4-SD', 'BC4-MF')");
        try
        {
            // With the session's starting type only BC 1 is listed; type 1 lists none, and type 0
            // lists every BC, including 3.
            Assert.Equal(new[] { 1 }, Load(new BcDataset()).Select(r => r.id));
            s.TypePersonne = 1;
            Assert.Empty(Load(new BcDataset()));

            s.TypePersonne = 0;
            var ds = new BcDataset();
            var all = Load(ds);
            Assert.Contains(all, r => r.id == 3);
            // At index 0 Bof holds and Prior stays put; Next then runs until Eof stops it on the
            // last index.
            ds.SelectedIndex = 0;
            Assert.True(ds.Bof);
            ds.Prior();
            Assert.Equal(0, ds.SelectedIndex);
            while (!ds.Eof) ds.Next();
            Assert.Equal(all.Count - 1, ds.SelectedIndex);
            Assert.True(ds.FindRow(new BcRow { id = 3 }));
            Assert.Equal("BC Trois", ds.Row.Nom);

            // The C# literal holds a backslash followed by a quote, and the stored name must equal
            // it character for character.
            ds.Row.Nom = "BC Trois \\' modifié";
            ds.Row.CodePostal = "H2H2H2";
            TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; ds.Update(null); });
            Assert.Equal("BC Trois \\' modifié", TestEnv.Scalar("SELECT nom FROM bureau_coord WHERE id = 3"));
            // The lattitude column is filled from the geocode row for the new postal code after
            // the save completes, so it is polled.
            Assert.True(SpinWait.SpinUntil(() => (string)TestEnv.Scalar("SELECT lattitude FROM bureau_coord WHERE id = 3") == "46.1", 5000));

            ds.Add();
            // A row from Add has id 0 until it is saved.
            Assert.Equal(0, ds.Row.id);
            ds.Row.Nom = "BC Cinq";
            ds.Row.Adresse = "5 rue Nord";
            ds.Row.VilleDesc = "Laval";
            ds.Row.Ville = 1;
            ds.Row.CodePostal = "H3H3H3";
            TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; ds.Update(null); });
            Assert.True(SpinWait.SpinUntil(() => (string)TestEnv.Scalar("SELECT lattitude FROM bureau_coord WHERE nom = 'BC Cinq'") == "47.3", 5000));
            // Geocoding the new BC must leave BC 3's coordinates as they were.
            Assert.Equal("46.1", TestEnv.Scalar("SELECT lattitude FROM bureau_coord WHERE id = 3"));
            Assert.Contains(Load(new BcDataset()), r => r.Nom == "BC Cinq");

            Assert.True(ds.FindRow(new BcRow { id = 4 }));
            TestEnv.Wait<string>(cb => { ds.AddUpdateDeleteComplete = cb; ds.Delete(); });
            Assert.Equal(0L, TestEnv.Scalar("SELECT COUNT(*) FROM bureau_coord WHERE id = 4"));

            // EmptyBC(4) works from BC 4's milieu_familial, even after BC 4 itself was deleted.
            // BC4-MF goes, along with its suivi_date and both people who point at it, BC4-AIDE of
            // BC 1 included, while BC4-AUTRE and BC4-MF1 stay.
            ds.EmptyBC(4);
            Assert.True(SpinWait.SpinUntil(() => (long)TestEnv.Scalar("SELECT COUNT(*) FROM milieu_familial WHERE id = 'BC4-MF'") == 0, 5000));
            Assert.Equal(0L, TestEnv.Scalar("SELECT (SELECT COUNT(*) FROM personne WHERE id IN ('BC4-RSG', 'BC4-AIDE')) + (SELECT COUNT(*) FROM suivi_date WHERE id = 'BC4-SD')"));
            Assert.Equal(2L, TestEnv.Scalar("SELECT (SELECT COUNT(*) FROM personne WHERE id = 'BC4-AUTRE') + (SELECT COUNT(*) FROM milieu_familial WHERE id = 'BC4-MF1')"));

            // A BC not geocoded yet can't be read: the rows loaded before stay.
            TestEnv.Exec(TestEnv.BcInsert(6, "BC Six") + "UPDATE bureau_coord SET longitude = NULL WHERE id = 6");
            Assert.DoesNotContain(Load(ds), r => r.id == 6);
        }
        finally { s.TypePersonne = type; TestEnv.Exec("DELETE FROM bureau_coord WHERE id = 6"); }
    }
}
