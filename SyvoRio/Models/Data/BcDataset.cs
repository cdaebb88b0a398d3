/*
 * Holds a list of BcRow records read from the bureau_coord table and mirrors the record at the
 * selected index into one reusable Row object, which is exposed as CurrentItem. Every selection
 * change, whether from navigation, Add or FindRow, goes through SyncCurrent. SyncCurrent either
 * copies the listed record into Row or, for index -1, resets Row to defaults for a new record.
 * Update writes Row, or a given row, back as an SQL update or insert depending on that index, then
 * runs the completion callback and possibly geocoding from address fields it saved. Initialize
 * must run before Load, which builds a select narrowed by the session's person type and passes it
 * to the loader.
 */
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class BcDataset : Dataset
    {
        /// <summary>
        /// Every read casts to BcRow and re-enumerates the sequence, so Count, Eof and SyncCurrent
        /// each walk the whole list; a null value makes them throw.
        /// </summary>
        IEnumerable fItems;
        BcDatasetLoader fLoader;
        /// <summary>
        /// Created on first use and then only overwritten field by field, so bindings to
        /// CurrentItem keep seeing the same object.
        /// </summary>
        BcRow fRow = null;
        /// <summary>
        /// -1 means a new, unsaved record: SyncCurrent fills Row with defaults and Update inserts
        /// instead of updating.
        /// </summary>
        int fSelectedIndex;
        /// <summary>
        /// Load parses this as an integer; the value 1 widens an association's admin view to every
        /// row linked to that association.
        /// </summary>
        string fFilter;
        string fRangeFilter = "";
        int _pageIndex = -1;
        /// <summary>
        /// These four fields hold the address and key captured in Update so that UploadGeocode,
        /// which runs later as a callback, still has them; after an insert, id is replaced with the
        /// new key.
        /// </summary>
        string adresse;
        string ville;
        string codepostal;
        int id;
        Action<string> fAddUpdateDeleteComplete;
        int fPageSize;

        public override Action<string> AddUpdateDeleteComplete
        {
            get { return fAddUpdateDeleteComplete; }
            set { fAddUpdateDeleteComplete = value; }
        }

        public override IEnumerable Items
        {
            get { return fItems; }
            // The cast throws InvalidCastException for any sequence that is not
            // IEnumerable<BcRow>, so only typed rows can be assigned.
            set { fItems = (IEnumerable<BcRow>)value; }
        }

        public override int PageSize
        {
            get
            {
                return fPageSize;
            }
            set
            {
                fPageSize = value;
            }
        }

        public override int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                _pageIndex = value;
            }
        }

        public override int Count
        {
            get { return fItems.Cast<BcRow>().Count(); }
        }

        public override bool Bof
        {
            // Only index 0 counts as the start; in new-record mode (-1) this is false.
            get { return fSelectedIndex == 0; }
        }

        public override bool Eof
        {
            // With an empty list, Count - 1 is -1, so this is true exactly when the index is -1.
            get { return fItems.Cast<BcRow>().Count() - 1 == fSelectedIndex; }
        }

        public BcRow Row
        {
            get
            {
                if (fRow == null)
                {
                    fRow = new BcRow();
                }
                return fRow;
            }
        }
        public override int SelectedIndex
        {
            get { return fSelectedIndex; }
            // There is no bounds check: an index at or past Count makes ElementAt throw inside
            // SyncCurrent.
            set { fSelectedIndex = value; SyncCurrent(); }
        }

        public override Object CurrentItem
        {
            get { return Row; }
        }

        public override string Filter
        {
            get
            {
                return fFilter;
            }
            set
            {
                fFilter = value;
            }
        }

        public override string RangeFilter
        {
            get
            {
                return fRangeFilter;
            }
            set
            {
                fRangeFilter = value;
            }
        }

        /// <summary>
        /// Copies each field of the listed record into the existing Row rather than swapping
        /// objects, so Row's identity never changes.
        /// </summary>
        void SyncCurrent()
        {
            if (fSelectedIndex >= 0)
            {
                Row.id = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).id;
                Row.Nom = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Nom;
                Row.Adresse = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Adresse;
                Row.Ville = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Ville;
                Row.ProvinceId = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).ProvinceId;
                Row.VilleDesc = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).VilleDesc;
                Row.CodePostal = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).CodePostal;
                Row.Indicatif1 = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Indicatif1;
                Row.Tel1Part1 = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Tel1Part1;
                Row.Tel1Part2 = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Tel1Part2;
                Row.SuiviAssiduite = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).SuiviAssiduite;
                Row.SuiviReclamation = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).SuiviReclamation;
                Row.PlaceDisponible = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).PlaceDisponible;
                Row.PlaceTotal = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).PlaceTotal;
                Row.Longitude = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Longitude;
                Row.Lattitude = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Lattitude;
                Row.Type = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Type;
                Row.Association = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).Association;
                Row.MMVisite = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).MMVisite;
                Row.DateVisite = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).DateVisite;
                Row.RefreshAffichagePresence = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).RefreshAffichagePresence;
                Row.PublicKey = fItems.Cast<BcRow>().ElementAt(fSelectedIndex).PublicKey;
            }
            else
            {
                // Defaults for a new record. DateVisite is not reset, and Association is set only
                // in the case below, so both otherwise keep the values of the previously shown
                // row.
                Row.id = 0;
                Row.Nom = "";
                Row.Adresse = "";
                Row.Ville = -1;
                Row.ProvinceId = 1;
                Row.VilleDesc = "";
                Row.CodePostal = "";
                Row.Indicatif1 = "";
                Row.Tel1Part1 = "";
                Row.Tel1Part2 = "";
                Row.PlaceDisponible = 0;
                Row.PlaceTotal = 0;
                Row.SuiviAssiduite = SuiviOldRow.SuiviAssiduiteA;
                Row.SuiviReclamation = SuiviOldRow.SuiviReclamationA;
                Row.Lattitude = 0;
                Row.Longitude = 0;
                Row.Type = TypeBC.BC;
                Row.MMVisite = 1;
                Row.RefreshAffichagePresence = 300;
                Row.PublicKey = "";
                // When the session's BC row is of type Association, a new record starts out linked
                // to that association.
                if (Session.SessionManager.BC > 0)
                    if (Session.SessionManager.BcRow.Type == TypeBC.Association)
                        Row.Association = Session.SessionManager.BC;
            }
        }

        /// <summary>
        /// Applies only to StandardFilters. An empty Text returns every row; otherwise the match is
        /// a case-insensitive substring test on Nom, so "nord" matches "Bureau Nord". The result is
        /// lazy and reflects fItems when it is enumerated.
        /// </summary>
        public override IEnumerable GetFilteredItems(object filter)
        {
            if (filter != null && filter is StandardFilters)
            {
                IEnumerable<BcRow> a = fItems.Cast<BcRow>();
                StandardFilters f = (StandardFilters)filter;
                if (f.Text != "") a = a.Where(t => t.Nom.ToUpper().IndexOf(f.Text.ToUpper()) >= 0);
                return a;
            }
            else
                return fItems;
        }

        /// <summary>
        /// Does a linear search by id. On a match it selects that index, which syncs Row, and
        /// copies Row's values back into the caller's object, so the caller sees the list's current
        /// data. It returns false when nothing matches or no list is loaded.
        /// </summary>
        public override bool FindRow(object row)
        {
            BcRow a = (BcRow)row;
            if (fItems == null)
                return false;
            for (int i = 0; i <= fItems.Cast<BcRow>().Count() - 1; i++)
            {
                if (fItems.Cast<BcRow>().ElementAt(i).id == a.id)
                {
                    SelectedIndex = i;
                    a.Nom = Row.Nom;
                    a.Adresse = Row.Adresse;
                    a.Ville = Row.Ville;
                    a.ProvinceId = Row.ProvinceId;
                    a.VilleDesc = Row.VilleDesc;
                    a.CodePostal = Row.CodePostal;
                    a.Indicatif1 = Row.Indicatif1;
                    a.Tel1Part1 = Row.Tel1Part1;
                    a.Tel1Part2 = Row.Tel1Part2;
                    a.SuiviAssiduite = Row.SuiviAssiduite;
                    a.SuiviReclamation = Row.SuiviReclamation;
                    a.PlaceTotal = Row.PlaceTotal;
                    a.PlaceDisponible = Row.PlaceDisponible;
                    a.Lattitude = Row.Lattitude;
                    a.Longitude = Row.Longitude;
                    a.Type = Row.Type;
                    a.Association = Row.Association;
                    a.MMVisite = Row.MMVisite;
                    a.DateVisite = Row.DateVisite;
                    a.RefreshAffichagePresence = Row.RefreshAffichagePresence;
                    a.PublicKey = Row.PublicKey;

                    return true;
                }
            }
            return false;
        }

        public override void Prior()
        {
            // At index 0 or -1, Math.Min(0, Count - 1) gives 0 for a non-empty list. For an empty
            // list it gives -1, which switches to new-record defaults.
            if (SelectedIndex > 0)
                SelectedIndex -= 1;
            else
                SelectedIndex = Math.Min(0, Count - 1);
        }

        /// <summary>
        /// Deletes by the id held in Row, which mirrors the selection. The in-memory list is not
        /// changed here.
        /// </summary>
        public override void Delete()
        {
            if (SelectedIndex >= 0)
            {
                MySQLDataUpdater m = new MySQLDataUpdater(Session.SessionManager.Id, "delete from bureau_coord where id =" + ((BcRow)CurrentItem).id.ToString());
                m.UploadComplete += AddUpdateDeleteComplete;
                m.Execute();
            }
        }

        /// <summary>
        /// Four deletes run one after another, each started from the previous one's UploadComplete.
        /// Rows in personne and suivi_date are found through a subquery on milieu_familial, so
        /// milieu_familial must be emptied last or those subqueries would match nothing. The last
        /// statement has no completion handler.
        /// </summary>
        public void EmptyBC(int id)
        {
            string sql = " (select id from milieu_familial where bc_id = " + id.ToString() + ")";
            if (id >= 0)
            {
                MySQLDataUpdater m = new MySQLDataUpdater(Session.SessionManager.Id, "delete from personne where mf_id in " + sql);
                MySQLDataUpdater m1 = new MySQLDataUpdater(Session.SessionManager.Id, "delete from personne where bc_id = " + id.ToString());
                m.UploadComplete += r => m1.Execute();
                MySQLDataUpdater m2 = new MySQLDataUpdater(Session.SessionManager.Id, "delete from suivi_date where mf_id in " + sql);
                m1.UploadComplete += r => m2.Execute();
                MySQLDataUpdater m3 = new MySQLDataUpdater(Session.SessionManager.Id, "delete from milieu_familial where bc_id = " + id.ToString());
                m2.UploadComplete += r => m3.Execute();
                m.Execute();
            }
        }


        /// <summary>
        /// The branch depends on SelectedIndex, not on the row's id. A null row means the current
        /// Row is saved.
        /// </summary>
        public override void Update(object row)
        {
            BcRow a;
            if (row != null)
            {
                a = (BcRow)row;
            }
            else
            {
                a = (BcRow)CurrentItem;
            }

            if (SelectedIndex >= 0)
            {
                String sql = "update bureau_coord set ";

                sql += "nom = '" + a.Nom.ToString().ToMySqlEscapeString() + "',";
                sql += "ville_id = " + a.Ville.ToString() + ",";
                sql += "mois_debut_visite = " + a.MMVisite.ToString() + ",";
                sql += "date_visite = " + a.DateVisite.ToString() + ",";
                sql += "adresse = '" + a.Adresse.ToMySqlEscapeString() + "',";
                sql += "ville = '" + a.VilleDesc.ToMySqlEscapeString() + "',";
                // Replacing the comma keeps the SQL numeric literal valid under cultures that
                // write 45,5 instead of 45.5.
                sql += "longitude = '" + a.Longitude.ToString().Replace(',', '.') + "',";
                sql += "lattitude = '" + a.Lattitude.ToString().Replace(',', '.') + "',";
                sql += "code_postal = '" + a.CodePostal.ToMySqlEscapeString() + "',";
                sql += "indicatif1 = '" + a.Indicatif1.ToMySqlEscapeString() + "',";
                sql += "tel1part1 = '" + a.Tel1Part1.ToMySqlEscapeString() + "',";
                sql += "assiduite_id = '" + a.SuiviAssiduite.ToMySqlEscapeString() + "',";
                sql += "reclamation_id = '" + a.SuiviReclamation.ToMySqlEscapeString() + "',";

                // The TypeBC value is stored as its integer.
                sql += "type = " + Convert.ToInt32(a.Type).ToString() + ",";
                sql += "association_id = " + a.Association.ToString() + ",";

                sql += "tel1part2 = '" + a.Tel1Part2.ToMySqlEscapeString() + "'";
                sql += " where id =" + a.id.ToString();

                MySQLDataUpdater m = new MySQLDataUpdater(Session.SessionManager.Id, sql);

                // These values are captured before the asynchronous call so that UploadGeocode
                // geocodes this row.
                adresse = a.Adresse;
                ville = a.VilleDesc;
                codepostal = a.CodePostal;
                id = a.id;

                m.UploadComplete += AddUpdateDeleteComplete;
                // After an update, geocoding always runs, after AddUpdateDeleteComplete.
                m.UploadComplete += UploadGeocode;
                m.Execute();

            }
            else if (SelectedIndex == -1)
            {
                String sql = "insert into bureau_coord (nom,  longitude, lattitude,  ville_id, mois_debut_visite, date_visite, adresse, code_postal, indicatif1, tel1part1, assiduite_id, reclamation_id, tel1part2, type, association_id, ville) values ( ";

                sql += "'" + a.Nom.ToString().ToMySqlEscapeString() + "',";
                sql += "'" + a.Longitude.ToString().Replace(',', '.') + "',";
                sql += "'" + a.Lattitude.ToString().Replace(',', '.') + "',";
                sql += a.Ville.ToString() + ",";
                sql += a.MMVisite.ToString() + ",";
                sql += a.DateVisite.ToString() + ",";
                sql += "'" + a.Adresse.ToMySqlEscapeString() + "',";
                sql += "'" + a.CodePostal.ToMySqlEscapeString() + "',";
                sql += "'" + a.Indicatif1.ToMySqlEscapeString() + "',";
                sql += "'" + a.Tel1Part1.ToMySqlEscapeString() + "',";
                sql += "'" + a.SuiviAssiduite.ToMySqlEscapeString() + "',";
                sql += "'" + a.SuiviReclamation.ToMySqlEscapeString() + "',";
                sql += "'" + a.Tel1Part2.ToMySqlEscapeString() + "',";
                sql += Convert.ToInt32(a.Type).ToString() + ",";
                sql += a.Association.ToString() + ",";
                sql += "'" + a.VilleDesc.ToMySqlEscapeString() + "'";
                sql += ")";

                adresse = a.Adresse;
                ville = a.VilleDesc;
                codepostal = a.CodePostal;
                id = a.id;

                // LAST_INSERT_ID is appended so the same call returns the new key, which is then
                // stored in id for UploadGeocode.
                WebCommand m = new WebCommand { CommandText = sql + ";SELECT LAST_INSERT_ID();" };
                // Delegates are immutable, so adding UploadGeocode to this local copy leaves
                // fAddUpdateDeleteComplete unchanged. On insert, geocoding runs only when a
                // coordinate is 0.
                Action<string> complete = AddUpdateDeleteComplete;
                if (a.Longitude == 0 || a.Lattitude == 0)
                    complete += UploadGeocode;
                m.ExecuteScalar(result =>
                {
                    id = Convert.ToInt32(result.ReadResult());
                    // This is null when no completion callback was set and geocoding was not
                    // added.
                    if (complete != null)
                        complete("");
                });
                // The field is set directly, bypassing SyncCurrent, so Row keeps the values just
                // inserted.
                fSelectedIndex = 0;
            }
        }

        /// <summary>
        /// The result string is ignored. The address is joined as adresse + ",+" + ville, for
        /// example "12 rue X,+Laval". The coordinates are written to the bureau_coord row whose id
        /// matches, and the session's BC info is then refreshed.
        /// </summary>
        private void UploadGeocode(string r)
        {
            String addy = adresse + ",+" + ville;
            Geocode g = new Geocode(addy, codepostal);
            g.Update(Session.SessionManager.Id, "bureau_coord", "id = " + id);
            Session.SessionManager.RefreshBcInfo();
        }

        public override void Add()
        {
            // Going through the property triggers SyncCurrent, which loads default values for a
            // new record.
            SelectedIndex = -1;
        }

        public override void Next()
        {
            if (SelectedIndex < Count - 1)
                SelectedIndex += 1;
            else
                SelectedIndex = Count - 1;
        }

        /// <summary>
        /// Load uses fLoader, so this must be called first or Load throws NullReferenceException.
        /// </summary>
        public override void Initialize(DataLoadedEvent dataevent)
        {
            fLoader = new BcDatasetLoader();
            fLoader.DataLoaded = dataevent;
        }

        public override void Load()
        {
            String sql;
            // This branch sums place_total and place_dispo over the milieu_familial rows with one
            // statut value, using 0 when none match. The CRM branch returns zeros and a fixed
            // province_id. Both branches skip ids of 0 or less.
            if (!SyvoRioUrl.IsCRM)
                sql = "select b.*, b.ville VilleDesc, ifnull(( select sum(place_total) from milieu_familial m where m.statut = 208 and m.bc_id = b.id),0) place_total, ifnull(( select sum(place_dispo) from milieu_familial m where m.statut = 208 and m.bc_id = b.id),0) place_dispo from bureau_coord b, ville v where b.ville_id = v.id and b.id > 0";
            else
                sql = "select b.*, b.ville VilleDesc, 0 place_total, 0 place_dispo, 1 province_id from bureau_coord b, ville v where b.ville_id = v.id and b.id > 0";

            // A non-numeric or null filter counts as 0. For example, with session BC 7 of type
            // Association and filter "1", rows with association_id = 7 are listed; in any other
            // case only row 7 is listed.
            if (Session.SessionManager.TypePersonne == (int)PersonneType.AdminBC)
            {
                int aff = 0;
                if (!Int32.TryParse(fFilter, out aff))
                    aff = 0;
                if (Session.SessionManager.BC > 0 && Session.SessionManager.BcRow != null && Session.SessionManager.BcRow.Type == TypeBC.Association)
                {
                    if (aff == 1)
                    {
                        sql += " and b.association_id = " + Session.SessionManager.BC.ToString();
                    }
                    else
                        sql += " and b.id = " + Session.SessionManager.BC.ToString();
                }
                else
                    sql += " and b.id = " + Session.SessionManager.BC.ToString();
            }

            if (Session.SessionManager.TypePersonne == (int)PersonneType.Educatrice)
            {
                // Keeps only the BC that owns the session's milieu_familial.
                sql += " and exists (select * from milieu_familial m where m.bc_id = b.id and m.id = '" + Session.SessionManager.MF.ToString() + "')";
            }

            if (Session.SessionManager.TypePersonne == (int)PersonneType.Parent)
            {
                // The always-false condition returns no rows but keeps the query valid, so the
                // loader still runs and raises its loaded event.
                sql += " and 1 = 0";
            }


            // The loader fills this dataset from the results.
            fLoader.LoadData(this, "bureau_coord", sql);
        }

        public override void SetGrid(RadGridView grid)
        {
            // Sets up a single star-width column bound to Nom, so it takes all the grid's free
            // width.
            GridViewDataColumn ns = new GridViewDataColumn();
            ns.Header = BcStrings.Name;
            ns.Width = new GridViewLength(1, GridViewLengthUnitType.Star);
            ns.DataMemberBinding = new Binding("Nom");
            ns.HeaderCellStyle = (System.Windows.Style)Application.Current.Resources["GridViewHeaderCellWhiteStyle"];
            grid.Columns.Add(ns);
        }
    }
}
