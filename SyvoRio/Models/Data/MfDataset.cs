/*
 * Keeps a list of MfRow records and a cursor over it. The cursor is `SelectedIndex`, and the
 * current record is copied into one reusable `Row` object. Saves, inserts and deletes go to the
 * milieu_familial table through `MySQLDataUpdater`. `Initialize` must run before `Load`, because
 * `Load` uses the loader that `Initialize` creates. `Add` sets the cursor to -1, and `Update`
 * reads the cursor to choose between an UPDATE and an INSERT. `Update` also stores the saved
 * address in shared fields so `UploadGeocode` can geocode it later, as a completion callback, when
 * a coordinate is zero. `SetGrid` builds the `RadGridView` columns, which bind to MfRow property
 * names.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Messaging;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using System.Linq;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class MfDataset : Dataset
    {
        /// <summary>
        /// Loaded records, enumerated again on every `Count`, `Eof`, `SyncCurrent` and `FindRow`
        /// call; nothing in this class adds or removes elements after a save.
        /// </summary>
        IEnumerable<MfRow> fItems;
        MfDatasetLoader fLoader;
        /// <summary>
        /// Created lazily by `Row` and then reused. `SyncCurrent` and `FindRow` overwrite its
        /// fields instead of replacing it, so `CurrentItem` always returns the same instance.
        /// </summary>
        MfRow fRow;
        /// <summary>
        /// Cursor position. Zero or more points into fItems; -1, set by `Add`, means a new record
        /// not yet saved.
        /// </summary>
        int fSelectedIndex;

        string fFilter;

        /// <summary>
        /// Address and id of the record last sent by `Update`, read by `UploadGeocode` after the
        /// database call completes; a second `Update` before that completes overwrites them.
        /// </summary>
        string adresse;
        string ville;
        string codepostal;
        string id;


        /// <summary>
        /// Attached to `UploadComplete` of every delete, update and insert this class issues.
        /// </summary>
        Action<string> fAddUpdateDeleteComplete;

        public override Action<string> AddUpdateDeleteComplete
        {
            get
            {
                return fAddUpdateDeleteComplete;
            }
            set
            {
                fAddUpdateDeleteComplete = value;
            }
        }
        int fPageSize;


        public override System.Collections.IEnumerable Items
        {
            get
            {
                return fItems;
            }
            set {
                // The cast means assigning a collection that is not an `IEnumerable<MfRow>` throws
                // `InvalidCastException` here rather than later.
                fItems = (IEnumerable<MfRow>)value;
            }
        }

        public override int Count
        {
            get
            {
                return fItems.Count();
            }
        }

        public override bool Bof
        {
            get
            {
                // True only at index 0; a new record at -1 gives false.
                return fSelectedIndex == 0;
            }
        }

        public override bool Eof
        {
            get
            {
                // With 5 items the last index is 4, so `Eof` is true when the cursor is 4.
                return (fItems.Count() - 1 == fSelectedIndex);
            }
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

        /// <summary>
        /// Starts at -1 and is only stored; no method here reads it.
        /// </summary>
        int _pageIndex = -1;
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

        String _agenteFilter = "";
        public String AgenteFilter
        {
            get
            {
                return _agenteFilter;
            }
            set
            {
                _agenteFilter = value;
            }
        }

        public MfRow Row
        {

            get
            {
                if (fRow == null)
                {
                    fRow = new MfRow();
                }
                return fRow;
            }

        }

        public override int SelectedIndex
        {
            get
            {
                return fSelectedIndex;
            }
            set
            {
                fSelectedIndex = value;
                // Re-synchronizes `Row` right away, so any assignment, including `Next`'s and
                // `Prior`'s, replaces the fields of the shared `Row`.
                SyncCurrent();
            }
        }

        public override object CurrentItem
        {
            get
            {
                // Returns the shared copy, not the element in fItems, so edits to it leave the
                // loaded list unchanged until the data is loaded again.
                return Row;
            }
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

        string fRangeFilter = "";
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

        void SyncCurrent()
        {
            // Zero or more copies the record at that position; any negative value, in practice -1
            // from `Add`, resets `Row` to defaults for a new record.
            if (fSelectedIndex >= 0)
            {
                // `ElementAt` walks the sequence up to the index, and it throws
                // `ArgumentOutOfRangeException` when the index is at or past `Count`.
                MfRow m = fItems.ElementAt(fSelectedIndex);
                Row.SuiviAssiduite = m.SuiviAssiduite;
                Row.SuiviReclamation = m.SuiviReclamation;
                Row.id = m.id;
                Row.Nom = m.Nom;
                Row.BureauCoord = m.BureauCoord;
                Row.BcDesc = m.BcDesc;
                Row.Adresse = m.Adresse;
                Row.Ville = m.Ville;
                Row.VilleDesc = m.VilleDesc;
                Row.CodePostal = m.CodePostal;
                Row.Indicatif1 = m.Indicatif1;
                Row.Tel1Part1 = m.Tel1Part1;
                Row.Tel1Part2 = m.Tel1Part2;
                Row.Statut = m.Statut;
                Row.ArmeFeu = m.ArmeFeu;
                Row.PlaceDisponible = m.PlaceDisponible;
                Row.PlaceTotal = m.PlaceTotal;
                Row.DateReconnaissance = m.DateReconnaissance;
                Row.StatutDesc = m.StatutDesc;
                Row.DateModif = m.DateModif;
                Row.Longitude = m.Longitude;
                Row.Lattitude = m.Lattitude;
                Row.Usager = m.Usager;
                Row.ImportKey = m.ImportKey;
                Row.Secteur = m.Secteur;
                Row.AgenteConfId = m.AgenteConfId;
                Row.AgenteConf = m.AgenteConf;
                Row.AgentePedId = m.AgentePedId;
                Row.AgentePed = m.AgentePed;
                // This field list matches `SetCurrent`; a property added to MfRow must be copied
                // in both places.
                Row.HeureOuvertureId = m.HeureOuvertureId;
            }

            else
            {
                // `BcDesc`, `StatutDesc` and `DateModif` are not reset in this branch, so they
                // keep the values of the previous current record.
                Row.SuiviAssiduite = "";
                Row.SuiviReclamation = "";
                Row.BureauCoord = -1;
                Row.Nom = "";
                Row.Adresse = "";
                Row.Ville = -1;
                Row.Statut = 208;
                Row.VilleDesc = "";
                Row.CodePostal = "";
                Row.Indicatif1 = "";
                Row.Tel1Part1 = "";
                Row.Tel1Part2 = "";
                // A fresh GUID becomes the primary key written by the INSERT in `Update`.
                Row.id = System.Guid.NewGuid().ToString();
                Row.PlaceDisponible = 0;
                Row.PlaceTotal = 0;
                Row.ArmeFeu = false;
                // This is a value, not null, so `Update` sees `HasValue` as true and writes
                // '0001-01-01' unless the date is changed first.
                Row.DateReconnaissance = DateTime.MinValue;
                Row.Lattitude = 0;
                Row.Longitude = 0;
                Row.ImportKey = "";
                Row.Usager = "";
                Row.Secteur = "";
                Row.AgenteConf = "";
                // String ids use "-1", the same value `Update` substitutes for a null or empty id.
                Row.AgenteConfId = "-1";
                Row.AgentePed = "";
                Row.AgentePedId = "-1";
                Row.HeureOuvertureId = null;
            }
        }

        /// <summary>
        /// Return a sorted and filtered collection.
        /// </summary>
        /// <param name="filter">filter</param>
        /// <returns>flirterd items</returns>
        public override System.Collections.IEnumerable GetFilteredItems(object filter)
        {
            // Only a StandardFilters value is applied; null or any other type returns the full
            // list.
            if (filter != null && filter is StandardFilters)
            {
                IEnumerable<MfRow> r = fItems;
                StandardFilters f = (StandardFilters)filter;
                // Case-insensitive substring match on `Nom`. With Text "tre", "Maison Tremblay"
                // matches, since both sides are upper-cased; empty Text skips filtering.
                if (f.Text != "") r = r.Where(a => a.Nom.ToUpper().IndexOf(f.Text.ToUpper()) >= 0);
                // `Where` is deferred, so the filter runs each time the result is enumerated,
                // against fItems as it is at that time.
                return r;
            }
            else
                return fItems;
        }


        /// <summary>
        /// Copies every column field from source to dest; unlike `SyncCurrent`, it never generates
        /// an id.
        /// </summary>
        public void SetCurrent(MfRow source, MfRow dest)
        {
            dest.SuiviAssiduite = source.SuiviAssiduite;
            dest.SuiviReclamation = source.SuiviReclamation;
            dest.id = source.id;
            dest.Nom = source.Nom;
            dest.BureauCoord = source.BureauCoord;
            dest.Adresse = source.Adresse;
            dest.BcDesc = source.BcDesc;
            dest.Ville = source.Ville;
            dest.VilleDesc = source.VilleDesc;
            dest.CodePostal = source.CodePostal;
            dest.Indicatif1 = source.Indicatif1;
            dest.Tel1Part1 = source.Tel1Part1;
            dest.Tel1Part2 = source.Tel1Part2;
            dest.Statut = source.Statut;
            dest.ArmeFeu = source.ArmeFeu;
            dest.PlaceTotal = source.PlaceTotal;
            dest.PlaceDisponible = source.PlaceDisponible;
            dest.DateReconnaissance = source.DateReconnaissance;
            dest.StatutDesc = source.StatutDesc;
            dest.DateModif = source.DateModif;
            dest.Lattitude = source.Lattitude;
            dest.Longitude = source.Longitude;
            dest.ImportKey = source.ImportKey;
            dest.Usager = source.Usager;
            dest.Secteur = source.Secteur;
            dest.AgenteConf = source.AgenteConf;
            dest.AgenteConfId = source.AgenteConfId;
            dest.AgentePed = source.AgentePed;
            dest.AgentePedId = source.AgentePedId;
            dest.HeureOuvertureId = source.HeureOuvertureId;
        }

        /// <summary>
        /// Find a given row in the collection.
        /// </summary>
        /// <param name="row">Row to find</param>
        /// <returns>true if found.</returns>
        public override bool FindRow(object row)
        {
            IEnumerable<MfRow> s = fItems;
            
            // A non-MfRow argument throws `InvalidCastException` at this cast; null falls through
            // to return false.
            MfRow r = (MfRow)row;
            if (r != null)
            {
                // Matches on id. The first match is copied into `Row`, but `SelectedIndex` is left
                // unchanged, so `Next` and `Prior` continue from the old position.
                s = s.Where(a => (a.id == r.id));
                if (s.Count() >= 1)
                    SetCurrent(s.First(), Row);
                
                return s.Count() > 0;
            }
            return false;
        }

        /// <summary>
        /// Move to the previous record in the active collection.
        /// </summary>
        public override void Prior()
        {
            // Stops at 0; from -1 it moves to 0, which loads the first record into `Row`.
            if (SelectedIndex > 0)
                SelectedIndex -= 1;
            else
                SelectedIndex = 0;
        }

        /// <summary>
        /// Delete the current record.
        /// </summary>
        public override void Delete()
        {
            // Deletes by the id held in `Row`; a new record (-1) sends nothing. The local list is
            // not changed, so the caller reacts in `AddUpdateDeleteComplete`.
            if (SelectedIndex >= 0)
            {
                SyvoRio.Helpers.MySQLDataUpdater sql = new SyvoRio.Helpers.MySQLDataUpdater(Session.SessionManager.Id, "delete from milieu_familial where id = '" + ((MfRow)CurrentItem).id +"'");
                // The handler is subscribed before `Execute` so the completion notice is not
                // missed.
                sql.UploadComplete += AddUpdateDeleteComplete;
                sql.Execute();
            }
        }

        public override void Update(Object row)
        {
            MfRow r;
            // A null argument saves the shared `Row`, the usual case when the form edits
            // `CurrentItem`.
            if (row != null)
                r = (MfRow)row;
            else
                r = (MfRow)CurrentItem;

            // Empty ids become "-1" before `ToSql` formats them, the same value `SyncCurrent` uses
            // for a new record.
            if(r.AgentePedId == null || r.AgentePedId == "")
                r.AgentePedId = "-1";

            if(r.AgenteConfId == null || r.AgenteConfId == "")
                r.AgenteConfId = "-1";

            String ls_sql;
            SyvoRio.Helpers.MySQLDataUpdater sql; 

            // Zero or more issues an UPDATE keyed on r.id, -1 issues an INSERT, and any other
            // negative cursor sends nothing.
            if (SelectedIndex >= 0)
            {
                ls_sql = "update milieu_familial set ";
                ls_sql += "nom = '" + r.Nom.ToMySqlEscapeString() + "'," ;
                ls_sql += "assiduite_id = '" + (r.SuiviAssiduite ?? "").ToMySqlEscapeString() + "'," ;
                ls_sql += "reclamation_id = '" + (r.SuiviReclamation ?? "").ToMySqlEscapeString() +"'," ;

                ls_sql += "import_key = '" + (r.ImportKey ?? "").ToMySqlEscapeString() +"'," ;
                // `ToString` follows the current culture, which may use a comma; replacing it
                // gives MySQL a dot, so 45,5 is written as '45.5'.
                ls_sql += "longitude = '" + r.Longitude.ToString().Replace(',', '.') +"'," ;
                ls_sql += "lattitude = '" + r.Lattitude.ToString().Replace(',', '.')  +"'," ;

                ls_sql += "bc_id = " + r.BureauCoord  + ",";

                ls_sql += "agente_ped_id = " + r.AgentePedId.ToSql() +"," ;
                ls_sql += "agente_conf_id = " + r.AgenteConfId.ToSql() +"," ;

                ls_sql += "ville_id = " + r.Ville + "," ;
                ls_sql += "arme_feu = " + Convert.ToInt32(r.ArmeFeu )+"," ;
                ls_sql += "place_total = " + r.PlaceTotal +"," ;
                // Dates are written as yyyy-MM-dd, or as SQL null when absent.
                if(r.DateReconnaissance.HasValue)
                    ls_sql += "date_reconnaissance = '" + r.DateReconnaissance.Value.ToString("yyyy-MM-dd") + "'," ;
                else ls_sql += "date_reconnaissance = null," ;
                ls_sql += "place_dispo = " + r.PlaceDisponible + "," ;
                ls_sql += "statut = " + r.Statut + "," ;
                ls_sql += "adresse = '" + r.Adresse.ToMySqlEscapeString() + "'," ;
                ls_sql += "code_postal = '" + r.CodePostal.ToMySqlEscapeString()+ "'," ;
                ls_sql += "indicatif1 = '" + r.Indicatif1.ToMySqlEscapeString()+ "'," ;
                ls_sql += "tel1part1 = '" + r.Tel1Part1.ToMySqlEscapeString()+ "'," ;
                ls_sql += "ville = '" + r.VilleDesc.ToMySqlEscapeString() +"'," ;
                ls_sql += "tel1part2 = '" + r.Tel1Part2.ToMySqlEscapeString()+ "'," ;
                // This is the last SET clause, so it has no trailing comma before the WHERE added
                // next.
                if (r.HeureOuvertureId.HasValue)
                    ls_sql += "heure_ouverture_id = " + r.HeureOuvertureId.ToSql(true);
                else
                    ls_sql += "heure_ouverture_id = null";

                ls_sql += " where id = '" + r.id + "'";

                sql = new SyvoRio.Helpers.MySQLDataUpdater(Session.SessionManager.Id, ls_sql);
                
                // Saved for `UploadGeocode`, which runs later and has no access to r.
                this.adresse = r.Adresse;
                this.ville = r.VilleDesc;
                this.codepostal = r.CodePostal;
                this.id = r.id;
                // Geocoding runs only when either coordinate is exactly 0. In this branch its
                // handler is added before `AddUpdateDeleteComplete`; the insert branch adds it
                // after.
                if (r.Longitude == 0 || r.Lattitude == 0)
                    sql.UploadComplete += UploadGeocode;
                sql.UploadComplete += AddUpdateDeleteComplete;
                sql.Execute();
             
            }
            else if (SelectedIndex == -1)
            {
                // Column order here must match the order of the values appended below, one value
                // per column.
                ls_sql = "insert into milieu_familial (id, import_key, nom, longitude, lattitude, bc_id, " ;
                ls_sql += "agente_ped_id, agente_conf_id, " ;
                ls_sql += "assiduite_id, ";
                ls_sql += "reclamation_id, " ;
                ls_sql += "arme_feu, place_total, " ;
                ls_sql += "date_reconnaissance, "; ;
                ls_sql += "place_dispo, adresse, code_postal, indicatif1, tel1part1, tel1part2," ;
                ls_sql += "ville_id, statut, ville, heure_ouverture_id) values ( ";
                ls_sql += "'" + r.id + "'," ;
                ls_sql += "'" + (r.ImportKey ?? "").ToMySqlEscapeString() + "'," ;
                ls_sql += "'" + r.Nom.ToMySqlEscapeString() + "'," ;
                ls_sql += "'" + r.Longitude.ToString().Replace(',', '.') + "'," ;
                ls_sql += "'" + r.Lattitude.ToString().Replace(',', '.') + "'," ;

                ls_sql += r.BureauCoord +"," ;

                ls_sql += r.AgentePedId.ToSql() +"," ;
                ls_sql += r.AgenteConfId.ToSql() + ",";

                ls_sql += "'" + (r.SuiviAssiduite ?? "").ToMySqlEscapeString() + "'," ;
                ls_sql += "'" + (r.SuiviReclamation ?? "").ToMySqlEscapeString() + "'," ;

                ls_sql += Convert.ToInt32(r.ArmeFeu) + "," ;
                ls_sql += r.PlaceTotal + "," ;

                // Same date rule as the update branch: quoted yyyy-MM-dd plus comma, or null plus
                // comma.
                ls_sql += r.DateReconnaissance.HasValue ? "'" + r.DateReconnaissance.Value.ToString("yyyy-MM-dd") + "'," : "null,";

                ls_sql += r.PlaceDisponible + "," ;
                ls_sql += "'" + r.Adresse.ToMySqlEscapeString()+ "'," ;
                ls_sql += "'" + r.CodePostal.ToMySqlEscapeString() + "'," ;
                ls_sql += "'" + r.Indicatif1.ToMySqlEscapeString()+ "'," ;
                ls_sql += "'" + r.Tel1Part1.ToMySqlEscapeString()+ "'," ;
                ls_sql += "'" + r.Tel1Part2.ToMySqlEscapeString() + "'," ;
                ls_sql += r.Ville + "," ;
                ls_sql += r.Statut + "," ;
                ls_sql += "'" + r.VilleDesc.ToMySqlEscapeString()+ "'," ;
                // The last value, with no trailing comma before the closing parenthesis.
                ls_sql +=  r.HeureOuvertureId.HasValue ? r.HeureOuvertureId.ToSql(true) : "null";
                ls_sql += ")";

                this.adresse = r.Adresse;
                this.ville = r.VilleDesc;
                this.codepostal = r.CodePostal;
                this.id = r.id;
                sql = new SyvoRio.Helpers.MySQLDataUpdater(Session.SessionManager.Id, ls_sql);
                sql.UploadComplete += AddUpdateDeleteComplete;
                if (r.Longitude == 0 || r.Lattitude == 0)
                    sql.UploadComplete += UploadGeocode;

                sql.Execute();

                // Set directly, bypassing `SyncCurrent`, so `Row` keeps the inserted values; a
                // second `Update` then sees index 0 and issues an UPDATE for the same id.
                fSelectedIndex = 0;
                
                
            }

        }

        /// <summary>
        /// Builds "adresse,+ville" from the fields stored by `Update`, for example "12 rue
        /// X,+Laval". It hands that and the postal code to `Geocode`, with a where clause selecting
        /// the saved id in milieu_familial.
        /// </summary>
        void UploadGeocode(String r)
        {
            String addr = adresse + ",+" + ville;
            Geocode gc = new Geocode(addr, codepostal);
            gc.Update(Session.SessionManager.Id, "milieu_familial", "id = '" + id + "'");
        }

        public override void Add()
        {
            // Going through the property runs `SyncCurrent`'s reset branch, which gives `Row`
            // defaults and a new GUID.
            this.SelectedIndex = -1;
        }
        public override void Next()
        {
            // Stops at the last index. With Count 3, index 2 stays 2; with an empty list, Count -
            // 1 is -1, which resets `Row` as a new record.
            if (SelectedIndex < Count - 1)
                SelectedIndex += 1;
            else
                SelectedIndex = Count - 1;
        }

        public override void Initialize(DataLoadedEvent dataevent)
        {
            // Each call makes a new loader, so a handler attached by an earlier call is not
            // attached to it.
            fLoader = new MfDatasetLoader();
            fLoader.DataLoaded += dataevent;
        }

        public override void Load()
        {
            // Passes the dataset itself and the range filter; `Filter` is not used by loading.
            fLoader.LoadData(this, fRangeFilter);
        }

        public override void SetGrid(RadGridView grid)
        {
            // Columns appear in the order they are added, and each binding path must match an
            // MfRow property name.
            GridViewDataColumn cl_name = new GridViewDataColumn()
            {
                Header = MfStrings.NameLabel,
                Width = GridViewLength.Auto,
                DataMemberBinding = new System.Windows.Data.Binding("Nom")
            };

            grid.Columns.Add(cl_name);

            // The `BcDesc` column is added only when the session `BC` is positive and its row type
            // is Association.
            if (Session.SessionManager.BC > 0 && Session.SessionManager.BcRow.Type == TypeBC.Association)
            {
                GridViewDataColumn cl_bc = new GridViewDataColumn()
                {
                    Header = BcStrings.BC,
                    Width = GridViewLength.Auto,
                    DataMemberBinding = new System.Windows.Data.Binding("BcDesc")
                };

                grid.Columns.Add(cl_bc);
            }
            GridViewDataColumn cl_placetotal = new GridViewDataColumn()
            {
                Header = ApplicationStrings.PlaceTotal2,
                Width = GridViewLength.Auto,
                DataMemberBinding = new System.Windows.Data.Binding("PlaceTotal")
            };
            grid.Columns.Add(cl_placetotal);

            GridViewDataColumn cl_placedispo = new GridViewDataColumn()
            {
                Header = ApplicationStrings.PlaceDispo2,
                Width = GridViewLength.Auto,
                DataMemberBinding = new System.Windows.Data.Binding("PlaceDisponible")
            };
            grid.Columns.Add(cl_placedispo);

            GridViewDataColumn cl_statut = new GridViewDataColumn()
            {
                Header = ApplicationStrings.Status,
                Width = GridViewLength.Auto,
                UniqueName = "Statut",
                DataMemberBinding = new System.Windows.Data.Binding("StatutDesc")
            };

            grid.Columns.Add(cl_statut);

            GridViewDataColumn cl_telephone = new GridViewDataColumn()
            {
                Header = ApplicationStrings.Telephone,
                Width = GridViewLength.Auto,
                UniqueName = "Telephone",
                DataMemberBinding = new System.Windows.Data.Binding("Tel1")
            };

            grid.Columns.Add(cl_telephone);

            GridViewDataColumn cl_usager = new GridViewDataColumn()
            {
                CellTemplate = Application.Current.Resources["UsagerMailToColumnTemplate"] as System.Windows.DataTemplate,

                Header = ApplicationStrings.Courriel,
                Width = GridViewLength.Auto,
                UniqueName = "Usager",
                DataMemberBinding = new System.Windows.Data.Binding("Usager")
            };


            grid.Columns.Add(cl_usager);

            GridViewDataColumn cl_reco = new GridViewDataColumn()
            {
                Header = ApplicationStrings.DateReconnaissance2,
                Width = GridViewLength.Auto,
                UniqueName = "DateReconnaissance",
                DataMemberBinding = new System.Windows.Data.Binding("DateReconnaissance"),
            };
            // The converter formats the date cell; the same binding object is reused, so setting
            // `Converter` here applies to the column.
            cl_reco.DataMemberBinding.Converter = new SyvoRio.Helpers.DateConverter();
            grid.Columns.Add(cl_reco);

            GridViewDataColumn cl_secteur = new GridViewDataColumn()
            {
                Header = ApplicationStrings.Secteur,
                Width = GridViewLength.Auto,
                UniqueName = "Secteur",
                DataMemberBinding = new System.Windows.Data.Binding("Secteur")
            };

            grid.Columns.Add(cl_secteur);

            GridViewDataColumn cl_agenteped = new GridViewDataColumn()
            {
                Header = ApplicationStrings.AgentePed2,
                Width = GridViewLength.Auto,
                UniqueName = "AgentPed",
                DataMemberBinding = new System.Windows.Data.Binding("AgentePed")
            };

            grid.Columns.Add(cl_agenteped);

            GridViewDataColumn cl_agenteconf = new GridViewDataColumn()
            {
                Header = ApplicationStrings.AgenteConf2,
                Width = GridViewLength.Auto,
                UniqueName = "AgenteConf",
                DataMemberBinding = new System.Windows.Data.Binding("AgenteConf")
            };

            grid.Columns.Add(cl_agenteconf);

            GridViewDataColumn cl_dossier = new GridViewDataColumn()
            {
                Header = ApplicationStrings.NoDossierExterne2,
                Width = GridViewLength.Auto,
                UniqueName = "NoDossier",
                DataMemberBinding = new System.Windows.Data.Binding("ImportKey")
            };

            grid.Columns.Add(cl_dossier);


            GridViewDataColumn cl_datemodif = new GridViewDataColumn()
            {
                Header = ApplicationStrings.DernierModif2,
                Width = new GridViewLength(1, GridViewLengthUnitType.Star),
                DataMemberBinding = new System.Windows.Data.Binding("DateModif"),
            };
            cl_datemodif.DataMemberBinding.Converter = new SyvoRio.Helpers.DateTimeConverter();

            grid.Columns.Add(cl_datemodif);

        }
    }
}
