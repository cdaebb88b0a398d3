/*
 * Loads person rows from the personne table and exposes one of them through a single reused Row
 * object, copying field by field whenever the selected index changes. Initialize must run before
 * either Load overload, because it creates the loader that receives each SELECT; the WHERE clause
 * is built from Filter, RangeFilter and the session user's role. Next, Prior, Add and the
 * SelectedIndex setter all go through SyncCurrent. Update turns the current or a given row into an
 * UPDATE when the index is zero or more, or into an INSERT when it is -1, and sends it through
 * MySQLDataUpdater with AddUpdateDeleteComplete attached. Rows made by AddNewPersonne stay in a
 * separate in-memory list until SaveMemoryItems writes the modified ones.
 */
using System.Collections;
using System.Collections.Generic;
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using SyvoRio;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;



namespace SyvoRio.Models.Data
{
    public class PersonneDataset : Dataset
    {
        /// <summary>
        /// The loaded rows. Every reader casts this to IEnumerable&lt;PersonRow&gt;, so Count, Bof,
        /// Eof, navigation and FindRow need it set first.
        /// </summary>
        private IEnumerable fItems;
        private UserDataSetLoader fLoader;
        /// <summary>
        /// The one PersonRow handed out as Row and CurrentItem. Navigation overwrites its fields
        /// rather than replacing it, so anything bound to it keeps the same object.
        /// </summary>
        private PersonRow fRow;
        /// <summary>
        /// Index into fItems of the row mirrored in fRow. The value -1 means new-record mode: Row
        /// holds blank defaults, and Update inserts instead of updating.
        /// </summary>
        private int fSelectedIndex;
        /// <summary>
        /// Not initialized, unlike fRangeFilter, so it is null until Filter is assigned.
        /// </summary>
        private string fFilter;
        private Action<string> fAddUpdateDeleteComplete;
        private int fPageSize;
        public override Action<string> AddUpdateDeleteComplete
        {
            get { return this.fAddUpdateDeleteComplete; }
            set { this.fAddUpdateDeleteComplete = value; }
        }
        public override IEnumerable Items
        {
            get
            {
                return this.fItems;
            }

            // The cast means only a sequence of PersonRow is accepted; any other IEnumerable
            // throws InvalidCastException here rather than later.
            set
            {
                this.fItems = (IEnumerable<PersonRow>)value;
            }
        }

        /// <summary>
        /// Rows created by AddNewPersonne. They are kept apart from Items and are never read by
        /// navigation, Count or FindRow.
        /// </summary>
        public List<PersonRow> MemoryItems
        {
            get
            {
                return this.fMemoryItems;
            }
        }

        /// <summary>
        /// Page size and page index are only stored here; nothing in this class reads them.
        /// </summary>
        public override int PageSize
        {
            get
            {
                return this.fPageSize;
            }
            set
            {
                this.fPageSize = value;
            }
        }

        private List<PersonRow> fMemoryItems = new List<PersonRow>();
        private int _pageIndex = -1;


        public override int PageIndex
        {
            get
            {
                return this._pageIndex;
            }
            set
            {
                this._pageIndex = value;
            }
        }
        /// <summary>
        /// Starts empty so that Load adds no range condition until a caller sets RangeFilter.
        /// </summary>
        private string fRangeFilter = "";

        /// <summary>
        /// Enumerates fItems on every read, so the cost grows with the list size.
        /// </summary>
        public override int Count
        {
            get
            {
                return ((IEnumerable<PersonRow>)fItems).Count();

            }
        }

        public override bool Bof
        {
            get { return (this.fSelectedIndex == 0); }
        }

        /// <summary>
        /// Compares against the last index. With an empty list the last index is -1, so Eof is true
        /// in new-record mode.
        /// </summary>
        public override bool Eof
        {
            get { return ((((IEnumerable<PersonRow>)fItems).Count() - 1) == this.fSelectedIndex); }
        }

        /// <summary>
        /// Created lazily on first access, and the same instance is returned every time after that.
        /// </summary>
        public PersonRow Row
        {
            get
            {
                if (fRow == null)
                {
                    fRow = new PersonRow();
                }


                return fRow;
            }
        }

        public override int SelectedIndex
        {
            get { return this.fSelectedIndex; }
            // Every assignment re-syncs Row, even when the value is unchanged. SaveMemoryItems and
            // the insert branch of Update write the field directly to change the mode without
            // overwriting Row.
            set { this.fSelectedIndex = value; this.SyncCurrent();
            }
        }

        /// <summary>
        /// Always the shared Row instance, never an element of Items, so edits to it do not touch
        /// the loaded list until FindRow or navigation copies a row back in.
        /// </summary>
        public override object CurrentItem
        {
            get
            {

                return Row;
            }
        }

        public override string Filter
        {
            get
            {
                return this.fFilter;
            }
            set
            {
                this.fFilter = value;
            }
        }

        /// <summary>
        /// Appended verbatim inside parentheses by Load, so it must be a complete SQL condition on
        /// the p alias or on unqualified personne columns.
        /// </summary>
        public override string RangeFilter
        {
            get
            {
                return this.fRangeFilter;
            }
            set
            {
                this.fRangeFilter = value;
            }
        }

        /// <summary>
        /// Copies every listed field of fItems[fSelectedIndex] into Row when the index is zero or
        /// more; the index must then be below Count, or ElementAt throws. Any negative index
        /// instead resets Row to blank defaults and gives it a fresh Guid id, so a later Update on
        /// it inserts a new record.
        /// </summary>
        private void SyncCurrent()
        {
            if (fSelectedIndex >= 0)
            {

                PersonRow row = ((IEnumerable<PersonRow>)fItems).ElementAt(fSelectedIndex);
                Row.BureauCoord = row.BureauCoord;
                Row.LastVisit = row.LastVisit;
                Row.Adresse = row.Adresse;
                Row.Ville = row.Ville;
                Row.VilleDesc = row.VilleDesc;
                Row.CodePostal = row.CodePostal;
                Row.Indicatif1 = row.Indicatif1;
                Row.Indicatif2 = row.Indicatif2;
                Row.Tel1Part1 = row.Tel1Part1;
                Row.Tel1Part2 = row.Tel1Part2;
                Row.Tel2Part1 = row.Tel2Part1;
                Row.Tel2Part2 = row.Tel2Part2;
                Row.id = row.id;
                Row.MilieuFamilial = row.MilieuFamilial;
                Row.MotPasse = row.MotPasse;
                Row.MotPasseConf = row.MotPasseConf;
                Row.Nom = row.Nom;
                Row.Prenom = row.Prenom;
                Row.Sexe = row.Sexe;
                Row.TypePersonne = row.TypePersonne;
                Row.TypePersonneDesc = row.TypePersonneDesc;
                Row.Usager = row.Usager;
                Row.Admin = row.Admin;
                Row.Super = row.Super;
                Row.DateModif = row.DateModif;
                Row.Statut = row.Statut;
                Row.StatutDesc = row.StatutDesc;
                Row.DateNaissance = row.DateNaissance;
                Row.ImportKey = row.ImportKey;
                Row.AEC = row.AEC;
                Row.BAC = row.BAC;
                Row.CER = row.CER;
                Row.DEC = row.DEC;
                Row.Note = row.Note;
                Row.Secteur = row.Secteur;
                Row.EmailActif = row.EmailActif;
                Row.DateEmbauche = row.DateEmbauche;
                Row.Lien = row.Lien;
                Row.Assistante = row.Assistante;
                Row.Remplacante = row.Remplacante;
            }
            else
            {

                Row.BureauCoord = -1;
                Row.MilieuFamilial = "-1";
                Row.MotPasse = "";
                Row.MotPasseConf = "";
                Row.Nom = "";
                Row.Prenom = "";
                Row.Sexe = "";
                Row.TypePersonne = -1;
                Row.Usager = "";
                Row.Adresse = "";
                Row.Ville = -1;
                Row.VilleDesc = "";
                Row.CodePostal = "";
                Row.Indicatif1 = "";
                Row.Indicatif2 = "";
                Row.Tel1Part1 = "";
                Row.Tel1Part2 = "";
                Row.Tel2Part1 = "";
                Row.Tel2Part2 = "";
                // Status 208 is the default status here and in AddNewPersonne, so a blank row and
                // a new in-memory row start out the same.
                Row.Statut = 208;
                Row.DateNaissance = DateTime.MinValue;
                Row.ImportKey = "";
                Row.BAC = false;
                Row.CER = false;
                Row.AEC = false;
                Row.DEC = false;
                Row.Note = "";
                Row.Secteur = "";
                Row.EmailActif = false;
                Row.DateEmbauche = null;
                Row.Lien = -100;
                Row.Assistante = false;
                Row.Remplacante = false;
                // A new record starts with a last visit one year before the current time, not at a
                // minimum date.
                Row.LastVisit = System.DateTime.Now.AddYears(-1);
                Row.id = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Builds a blank PersonRow for the given milieu familial id and type, flags it NewRow, and
        /// appends it to MemoryItems only; it is not added to Items. The return value is whatever
        /// id the PersonRow object carries, because no id is assigned here.
        /// </summary>
        public string AddNewPersonne(string mf_id, PersonneType type,bool assistante = false, bool remplacante = false)
        {
            PersonRow personne = new PersonRow();

            personne.MilieuFamilial = mf_id;
            personne.TypePersonne = (int)type;
            personne.BureauCoord = -1;
            personne.Super = 0;
            personne.CheckMotPasseConf = false;
            personne.Prenom = "";
            personne.Nom = "";
            personne.Statut = 208;
            // NewRow makes SaveMemoryItems send this row as an INSERT once it is also marked
            // Modified.
            personne.NewRow = true;
            personne.Indicatif1 = "";
            personne.Tel1Part1 = "";
            personne.Tel1Part2 = "";
            personne.DateNaissance = DateTime.MinValue;
            personne.ImportKey = "";
            personne.BAC = false;
            personne.CER = false;
            personne.AEC = false;
            personne.DEC = false;
            personne.Note = "";
            personne.Secteur = "";
            personne.Lien = -100;
            // The RSGAssist type forces Assistante to true and RSGRempl forces Remplacante to
            // true, whatever the arguments say. For any other type the arguments are used as
            // given.
            personne.Assistante = type == PersonneType.RSGAssist ? true : assistante;
            personne.Remplacante = type == PersonneType.RSGRempl ? true: remplacante;
           

            fMemoryItems.Add(personne);
            return personne.id;

        }

        /// <summary>
        /// Returns a separate PersonRow holding the current values of Row, so later navigation,
        /// which overwrites Row, does not change the copy.
        /// </summary>
        public PersonRow CopyRow()
        {
            PersonRow copiedRow = new PersonRow();
            SetCurrent(Row, copiedRow);

            return copiedRow;
        }
        /// <summary>
        /// Copies each listed property from source to dest. Used both to snapshot Row and, in
        /// FindRow, to load a found row into Row.
        /// </summary>
        public void SetCurrent(PersonRow source, PersonRow dest)
        {
            dest.id = source.id;
            dest.BureauCoord = source.BureauCoord;
            dest.MilieuFamilial = source.MilieuFamilial;
            dest.MotPasse = source.MotPasse;
            dest.MotPasseConf = source.MotPasseConf;
            dest.Nom = source.Nom;
            dest.Prenom = source.Prenom;
            dest.Sexe = source.Sexe;
            dest.TypePersonne = source.TypePersonne;
            dest.Usager = source.Usager;
            dest.Adresse = source.Adresse;
            dest.Ville = source.Ville;
            dest.VilleDesc = source.VilleDesc;
            dest.TypePersonneDesc = source.TypePersonneDesc;
            dest.CodePostal = source.CodePostal;
            dest.Indicatif1 = source.Indicatif1;
            dest.Indicatif2 = source.Indicatif2;
            dest.Tel1Part1 = source.Tel1Part1;
            dest.Tel1Part2 = source.Tel1Part2;
            dest.Tel2Part1 = source.Tel2Part1;
            dest.Tel2Part2 = source.Tel2Part2;
            dest.LastVisit = source.LastVisit;
            dest.DateModif = source.DateModif;
            dest.Statut = source.Statut;
            dest.StatutDesc = source.StatutDesc;
            dest.DateNaissance = source.DateNaissance;
            dest.ImportKey = source.ImportKey;
            dest.BAC = source.BAC;
            dest.CER = source.CER;
            dest.AEC = source.AEC;
            dest.DEC = source.DEC;
            dest.Note = source.Note;
            dest.Secteur = source.Secteur;
            dest.EmailActif = source.EmailActif;
            dest.DateEmbauche = source.DateEmbauche;
            dest.Lien = source.Lien;
            dest.Assistante = source.Assistante;
            dest.Remplacante = source.Remplacante;
        }
        /// <summary>
        /// Looks up a row in Items by id. Row is overwritten only when exactly one match exists,
        /// but the method returns true for one or more matches. SelectedIndex is left unchanged, so
        /// Bof, Eof and the next Update still follow the old index.
        /// </summary>
        public override bool FindRow(object row)
        {
            IEnumerable<PersonRow> Rows = (IEnumerable<PersonRow>)fItems;

            if (((PersonRow)row) != null)
            {
                // The Where is deferred, so each of the Count and First calls below enumerates
                // Items again.
                Rows = Rows.Where(a => a.id == ((PersonRow)row).id);

                if (Rows.Count() == 1)
                    SetCurrent(Rows.First(), this.Row);


                return Rows.Count() > 0;
            }
            else
                return false;

        }

        /// <summary>
        /// Any argument other than a StandardFilters returns Items unchanged. With a
        /// StandardFilters and non-empty Text, keeps the rows whose Nom or Prenom contains Text,
        /// ignoring case. For example, Text "ab" matches Nom "XABY". Empty Text returns every row.
        /// </summary>
        public override System.Collections.IEnumerable GetFilteredItems(object filter)
        {
            if (filter != null && filter is StandardFilters)
            {
                StandardFilters f = (StandardFilters)filter;

                IEnumerable<PersonRow> personnes = (IEnumerable<PersonRow>)fItems;

                if (f.Text != "")
                    personnes = personnes.Where(a => a.Nom.ToUpper().IndexOf(f.Text.ToUpper()) >= 0 || a.Prenom.ToUpper().IndexOf(f.Text.ToUpper()) >= 0);

                return personnes;
            }
            else
                return fItems;
        }
        /// <summary>
        /// Steps back one row. At index 0 or in new-record mode it assigns 0, which re-syncs Row
        /// from the first row; with an empty list that ElementAt call throws.
        /// </summary>
        public override void Prior()
        {
            if (this.SelectedIndex > 0)
            {
                this.SelectedIndex = this.SelectedIndex - 1;
            }
            else
            {
                this.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Deletes the database record whose id is on Row, not the record at any other index; Items
        /// and SelectedIndex are not changed here.
        /// </summary>
        public override void Delete()
        {
            MySQLDataUpdater util = new MySQLDataUpdater(Session.SessionManager.Id, "delete from personne where id = '" + ((PersonRow)this.CurrentItem).id.ToString() + "'");
            // The handler is read now, so assigning a different AddUpdateDeleteComplete afterwards
            // does not affect this request. If the handler is null, nothing is subscribed.
            util.UploadComplete += AddUpdateDeleteComplete;
            util.Execute();
        }


        /// <summary>
        /// Writes a person to the database. A null argument means the shared Row. SelectedIndex
        /// picks the statement: zero or more builds an UPDATE keyed on the row's id, -1 builds an
        /// INSERT, and any other negative value sends nothing.
        /// </summary>
        public override void Update(object row)
        {
            string sql;
            PersonRow personne = (PersonRow)(row == null ? this.CurrentItem : row);
            
            if (this.SelectedIndex >= 0)
            {
                sql = "update personne set ";

                sql += "usager = '" + (personne.Usager ?? "").ToMySqlEscapeString() + "',";
                sql += "nom = '" + personne.Nom.ToMySqlEscapeString() + "',";
                sql += "prenom = '" + personne.Prenom.ToMySqlEscapeString() + "',";
                sql += "sexe = '" + personne.Sexe + "',";
                sql += "mot_de_passe = '" + (personne.MotPasse ?? "").ToMySqlEscapeString() + "',";
                sql += "import_key = '" + (personne.ImportKey ?? "").ToMySqlEscapeString() + "',";
                sql +=  "note = " + personne.Note.ToSql() + "," ;
                sql += "secteur = " + personne.Secteur.ToSql() + ",";
                sql += "lien = " + Convert.ToInt32(personne.Lien) + ",";
                sql += "assistante = " + Convert.ToInt32(personne.Assistante) + ",";
                sql += "remplacante = " + Convert.ToInt32(personne.Remplacante) + ",";
                sql += "bac = " + Convert.ToInt32(personne.BAC) + ",";
                sql += "cer = " + Convert.ToInt32(personne.CER) + ",";
                sql += "aec = " + Convert.ToInt32(personne.AEC) + ",";
                sql += "`dec` = " + Convert.ToInt32(personne.DEC) + ",";
                sql += "ville_id = " + personne.Ville + ",";
                sql += "statut = " + personne.Statut + ",";
                sql += "adresse = '" + personne.Adresse.ToMySqlEscapeString() + "',";
                sql += "code_postal = '" + personne.CodePostal.ToMySqlEscapeString() + "',";
                
                // A null birth date is written as SQL null; otherwise only the date part is sent,
                // in year-month-day form with dashes.
                if (personne.DateNaissance != null)
                    sql += "date_naissance = '" + ((DateTime)personne.DateNaissance).ToString("yyyy-MM-dd") + "',";
                else
                    sql += "date_naissance = null,";

                sql += "indicatif1 = '" + personne.Indicatif1.ToMySqlEscapeString() + "',";
                sql += "indicatif2 = '" + personne.Indicatif2.ToMySqlEscapeString() + "',";
                sql += "tel1part1 = '" + personne.Tel1Part1.ToMySqlEscapeString() + "',";
                sql += "tel1part2 = '" + personne.Tel1Part2.ToMySqlEscapeString() + "',";
                sql += "tel2part1 = '" + personne.Tel2Part1.ToMySqlEscapeString() + "',";
                sql += "tel2part2 = '" + personne.Tel2Part2.ToMySqlEscapeString() + "',";
                // last_visit uses ConvertDateToString, the compact year, month and day form
                // without dashes, unlike date_naissance above.
                sql += "last_visit = '" + ConvertDateToString(personne.LastVisit) + "',";
                sql += "bc_id = " + personne.BureauCoord + ",";
                sql += "mf_id = '" + personne.MilieuFamilial + "',";
                sql += "super = " + personne.Super + ",";
                sql += "personne_type_id = " + personne.TypePersonne + ",";
                sql += "email_actif = " + personne.EmailActif + ",";
                sql += "date_embauche = " + personne.DateEmbauche.ToSql();

                // The WHERE clause uses the row's id, so an UPDATE whose id matches no record
                // changes nothing.
                sql += " where id = '" + personne.id + "'";


                MySQLDataUpdater util = new MySQLDataUpdater(Session.SessionManager.Id,sql);
                util.UploadComplete += AddUpdateDeleteComplete;
                util.Execute();

            }
            else if (this.SelectedIndex == -1)
            {
                // The column list and the value list below must stay in the same order. Adding a
                // column means inserting its value at the same position, or every later value
                // shifts into the wrong column.
                sql = "insert into personne (id, import_key, usager, nom, prenom, sexe, mot_de_passe, statut, date_naissance, " +
                "note, secteur, assistante, remplacante, lien,bac, cer, aec, `dec`, ville_id, adresse, code_postal, indicatif1, indicatif2, tel1part1, tel1part2, tel2part1, tel2part2, last_visit, " +
                "bc_id, mf_id, super, personne_type_id, email_actif, " +
                "date_embauche) values ( ";

                sql += "'" + personne.id + "',";
                sql += "'" + (personne.ImportKey ?? "").ToMySqlEscapeString() + "',";
                sql += "'" + (personne.Usager ?? "").ToMySqlEscapeString() + "',";
                sql += "'" + personne.Nom.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Prenom.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Sexe + "',";
                sql += "'" + (personne.MotPasse ?? "").ToMySqlEscapeString() + "',";
                sql += personne.Statut + ",";
                sql += (personne.DateNaissance != null ? "'" + ((DateTime)personne.DateNaissance).ToString("yyyy-MM-dd") + "'," : "null,");
                sql +=  personne.Note.ToSql() + ",";
                sql += personne.Secteur.ToSql() + ",";
                sql += Convert.ToInt32(personne.Assistante) + ",";
                sql += Convert.ToInt32(personne.Remplacante) + ",";
                sql += Convert.ToInt32(personne.Lien) + ",";
                sql += Convert.ToInt32(personne.BAC) + ",";
                sql += Convert.ToInt32(personne.CER) + ",";
                sql += Convert.ToInt32(personne.AEC) + ",";
                sql += Convert.ToInt32(personne.DEC) + ",";
                sql += personne.Ville + ",";
                sql += "'" + personne.Adresse.ToMySqlEscapeString() + "',";
                sql += "'" + personne.CodePostal.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Indicatif1.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Indicatif2.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Tel1Part1.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Tel1Part2.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Tel2Part1.ToMySqlEscapeString() + "',";
                sql += "'" + personne.Tel2Part2.ToMySqlEscapeString() + "',";
                sql += "'" + ConvertDateToString(personne.LastVisit) + "',";
                sql += personne.BureauCoord + ",";
                sql += "'" + personne.MilieuFamilial + "',";
                sql += personne.Super + ",";
                sql += personne.TypePersonne + ",";
                sql += Convert.ToInt32(personne.EmailActif) + ",";
                sql +=  personne.DateEmbauche.ToSql();

                sql += ")";

                MySQLDataUpdater util = new MySQLDataUpdater(Session.SessionManager.Id, sql);
                util.UploadComplete += AddUpdateDeleteComplete;
                util.Execute();
                // After an insert the field, not the property, is set to 0, so Row keeps the
                // values just inserted and the next Update on this dataset updates instead of
                // inserting again.
                this.fSelectedIndex = 0;
            }
        }

        /// <summary>
        /// Pads the year to four digits and the month and day to two, with no separators; month 3
        /// becomes "03". The time of day is dropped.
        /// </summary>
        public string ConvertDateToString(DateTime date)
        {
            string sTemp = date.Year.ToString("0000") + date.Month.ToString("00") + date.Day.ToString("00");
            return sTemp;
        }

        /// <summary>
        /// Enters new-record mode: the setter runs SyncCurrent with -1, which blanks Row and gives
        /// it a new Guid id, ready for an insert by Update.
        /// </summary>
        public override void Add()
        {
            this.SelectedIndex = -1;
        }

        /// <summary>
        /// Steps forward one row and stops at the last one. With an empty list Count - 1 is -1, so
        /// this switches to new-record mode and blanks Row.
        /// </summary>
        public override void Next()
        {
            if (this.SelectedIndex < this.Count - 1)
            {
                this.SelectedIndex = this.SelectedIndex + 1;
            }
            else
            {
                this.SelectedIndex = this.Count - 1;
            }
        }

        /// <summary>
        /// Must be called before either Load overload, because fLoader is null until this runs. The
        /// given event is stored on the loader as its DataLoaded callback.
        /// </summary>
        public override void Initialize(DataLoadedEvent dataevent)
        {
            fLoader = new UserDataSetLoader();
            fLoader.DataLoaded = dataevent;
        }

        /// <summary>
        /// Loads persons matching a caller-supplied SQL condition instead of the Filter and
        /// RangeFilter properties, with no role scoping and no ordering. VilleDesc comes back empty
        /// and the ville table is not joined, so persons whose ville_id has no matching ville row
        /// are still returned, unlike in Load().
        /// </summary>
        public void Load(string filter)
        {
            String sql = "select p.*, bc.nom BCDesc, mf.nom MFDesc, '' VilleDesc, 'test' tel1, 'test2' tel2, pt.description personnetypedesc, st.description statutdesc from personne p, bureau_coord bc, milieu_familial mf, domainevaleur pt, domainevaleur st where p.statut = st.id and pt.id = p.personne_type_id and p.bc_id = bc.id and p.mf_id = mf.id and p.id != '0'";

            // Only the empty string skips the condition; any other value, including one of spaces,
            // is appended inside parentheses.
            if (filter != "" ) sql += " and (" + filter + ")";

            // Leaves out persons with status -1 and persons whose milieu familial has status -1.
            // Load() applies the same exclusion.
            sql += " and p.statut <> -1 and not exists (select 1 from milieu_familial m where p.mf_id = m.id and m.statut = -1) ";


            fLoader.LoadData(this, "personne", sql);


           
        }
        /// <summary>
        /// Builds the main person query. Filter is a comma-separated list of personne_type_id
        /// values placed inside IN (...), RangeFilter is an extra condition, and the session user's
        /// role then narrows the result for some Filter values. The inner join on ville drops
        /// persons whose ville_id has no ville row.
        /// </summary>
        public override void Load()
        {
            String sql = "select p.*, bc.nom BCDesc, mf.nom MFDesc, v.municipalite VilleDesc, 'test' tel1, 'test2' tel2, pt.description personnetypedesc, st.description statutdesc from personne p, bureau_coord bc, milieu_familial mf, ville v, domainevaleur pt, domainevaleur st where p.statut = st.id and pt.id = p.personne_type_id and  p.ville_id = v.id and p.bc_id = bc.id and p.mf_id = mf.id and p.id != '0'";

            if (fFilter != "") sql = sql + " and personne_type_id in (" + fFilter + ")";
            if (fRangeFilter != "") sql += " and (" + fRangeFilter + ")";

            sql += " and p.statut <> -1 and not exists (select 1 from milieu_familial m where p.mf_id = m.id and m.statut = -1) ";

            // Role scoping applies only when Filter equals one of these exact strings; the same
            // ids in another order or spacing get no extra restriction.
            if (fFilter == "2" || fFilter == "2,214,213,215,229")
            {
                if (Session.SessionManager.TypePersonne == (int)PersonneType.BC)
                {

                    if (Session.SessionManager.BC != -1)
                    {
                        // A session BC whose row type is Association widens the scope to every
                        // bureau whose association_id is that BC. Any other positive BC limits it
                        // to milieux familiaux of that bureau alone.
                        if (Session.SessionManager.BC > 0 && Session.SessionManager.BcRow.Type == TypeBC.Association)
                            sql += " and exists ( select 1 from milieu_familial m where m.id = p.mf_id and m.bc_id in (select id from bureau_coord where association_id = " + Session.SessionManager.BC.ToString() + "))";
                        else
                            sql += " and exists ( select 1 from milieu_familial m where m.id = p.mf_id and m.bc_id = " + Session.SessionManager.BC.ToString() + ")";


                    }


                }
                if (Session.SessionManager.TypePersonne == (int)PersonneType.ResponsableMF)
                {

                    // A ResponsableMF user sees only their own person record in this list.
                    sql += " and p.id = '" + Session.SessionManager.Id.ToString() + "'";
                }

                if (Session.SessionManager.TypePersonne == (int)PersonneType.RSGRoulante)
                {

                    // The always-false condition makes the query return no rows for this role
                    // while keeping the SQL valid.
                    sql += " and 1 = 0";
                }

            }

            if (fFilter == "1")
            {
                if (Session.SessionManager.TypePersonne == (int)PersonneType.BC)
                {

                    if (Session.SessionManager.BC != -1)
                    sql += " and exists ( select 1 from milieu_familial m where m.id = p.mf_id and m.bc_id = " + Session.SessionManager.BC.ToString() + ")";

                }

                if (Session.SessionManager.TypePersonne == (int)PersonneType.ResponsableMF)
                {

                    // The MF value "-1" leaves the list unrestricted instead of filtering on that
                    // id.
                    if (Session.SessionManager.MF != "-1")
                    sql += " and p.mf_id = '" + Session.SessionManager.MF.ToString() + "'";

                }

                if (Session.SessionManager.TypePersonne == (int)PersonneType.RSGRoulante)
                {
                    // This condition filters on the unqualified id column; it matches only the
                    // session user's own person record.
                    sql += " and id = '" + Session.SessionManager.Id.ToString() + "'";
                }





            }

            // Compares Filter with the numeric value of the BC type written as a string, so it
            // matches only a single-type Filter.
            if (fFilter == ((int)PersonneType.BC).ToString())
            {
                if (Session.SessionManager.TypePersonne == (int)PersonneType.BC)
                {
                    if (Session.SessionManager.BC != -1)
                    sql += " and p.bc_id = " + Session.SessionManager.BC.ToString();

                }

                if (Session.SessionManager.TypePersonne == (int)PersonneType.ResponsableMF)
                {

                    sql += " and 1 = 0";

                }

                if (Session.SessionManager.TypePersonne == (int)PersonneType.RSGRoulante)
                {
                    sql += " and 1 = 0";
                }

                // Users who are not administrators never see persons whose admin column is 1 in
                // this list.
                if (!Session.SessionManager.IsAdmin)
                    sql += " and p.admin <> 1";


            }


            // Sorting by last name and then first name fixes the order of Items, which
            // SelectedIndex, Next and Prior rely on.
            sql += " order by p.nom, p.prenom";
            fLoader.LoadData(this, "personne", sql);
        }

        /// <summary>
        /// Adds the person columns to the given grid; it does not clear existing columns, so
        /// calling it twice duplicates them. When Filter is "3", the milieu familial and type
        /// columns are replaced by one bureau column whose header depends on the session bureau's
        /// type.
        /// </summary>
        public override void SetGrid(RadGridView grid)
        {

            GridViewDataColumn Column3 = new GridViewDataColumn();
            Column3.Header = PersonStrings.Prenom;
            Column3.Width = GridViewLength.Auto;
            Column3.DataMemberBinding = new Binding("Prenom");
            grid.Columns.Add(Column3);

            Column3 = new GridViewDataColumn();
            Column3.Header = PersonStrings.Name;
            Column3.Width = GridViewLength.Auto;
            Column3.DataMemberBinding = new Binding("Nom");
            grid.Columns.Add(Column3);

            if (fFilter != "3")
            {
                Column3 = new GridViewDataColumn();
                Column3.Header = MfStrings.MfLabel;
                Column3.Width = GridViewLength.Auto;
                Column3.DataMemberBinding = new Binding("MfDesc");
                grid.Columns.Add(Column3);
            }

            if (fFilter != "3")
            {
                Column3 = new GridViewDataColumn();
                Column3.Header = ApplicationStrings.Type;
                Column3.Width = GridViewLength.Auto;
                Column3.DataMemberBinding = new Binding("TypePersonneDesc");
                grid.Columns.Add(Column3);
            }
            if (fFilter == "3")
            {
                Column3 = new GridViewDataColumn();
                if (Session.SessionManager.BC > 0 && Session.SessionManager.BcRow.Type == TypeBC.Association)
                    Column3.Header = ApplicationStrings.Association;
                else
                    Column3.Header = BcStrings.BC;

                Column3.Width = GridViewLength.Auto;
                Column3.DataMemberBinding = new Binding("BcDesc");
                grid.Columns.Add(Column3);
            }

            Column3 = new GridViewDataColumn();
            Column3.Header = PersonStrings.Email;
            Column3.Width = GridViewLength.Auto;
            Column3.DataMemberBinding = new Binding("Usager");
            grid.Columns.Add(Column3);

            Column3 = new GridViewDataColumn();
            Column3.Header = PersonStrings.Tel1;
            Column3.Width = GridViewLength.Auto;
            Column3.DataMemberBinding = new Binding("Tel1");
            grid.Columns.Add(Column3);

            Column3 = new GridViewDataColumn();
            Column3.Header = PersonStrings.Tel2;
            Column3.Width = GridViewLength.Auto;
            Column3.DataMemberBinding = new Binding("Tel2");
            grid.Columns.Add(Column3);

            Column3 = new GridViewDataColumn();
            Column3.Header = ApplicationStrings.Status;
            Column3.Width = GridViewLength.Auto;
            // The UniqueName lets other code find the status column by name instead of by
            // position.
            Column3.UniqueName = "Statut";
            Column3.DataMemberBinding = new Binding("StatutDesc");
            grid.Columns.Add(Column3);

            Column3 = new GridViewDataColumn();
            Column3.Header = ApplicationStrings.NoDossierExterne ;
            Column3.Width = GridViewLength.Auto;
            Column3.DataMemberBinding = new Binding("ImportKey");
            grid.Columns.Add(Column3);

            Column3 = new GridViewDataColumn();
            Column3.Header = ApplicationStrings.DernierModif ;
            // Star width makes this last column take whatever width the Auto columns leave.
            Column3.Width = new GridViewLength(1, GridViewLengthUnitType.Star);
            Column3.DataMemberBinding = new Binding("DateModif");
            grid.Columns.Add(Column3);

        }

        /// <summary>
        /// Clears the Modified and NewRow flags on every in-memory row so that the next
        /// SaveMemoryItems sends nothing for them. The rows stay in MemoryItems.
        /// </summary>
        public void ResetAllChanges()
        {
            foreach (PersonRow p in MemoryItems)
            {
                p.Modified = false;
                p.NewRow = false;
            }
        }
        /// <summary>
        /// Sends each modified in-memory row through Update, as an INSERT when NewRow is set and as
        /// an UPDATE otherwise. Unmodified rows are skipped. The flags are not cleared here, so a
        /// second call sends the same statements again unless ResetAllChanges runs in between.
        /// </summary>
        public void SaveMemoryItems()
        {



            foreach (PersonRow personne in this.fMemoryItems)
            {
                if (personne.Modified)
                {
                    // Reset new
                    if (personne.NewRow)
                        fSelectedIndex = -1;
                    else
                        fSelectedIndex = 0;

                    // The field was set just above without going through SelectedIndex, so
                    // SyncCurrent does not run and Row is not overwritten. Update sees only the
                    // mode and uses this row's values.
                    this.Update(personne);

                }

            }

            // Called once with null after every modified row has been handed to Update. This is
            // separate from the completion handler each individual update already received.
            if (AddUpdateDeleteComplete != null)
            {

               AddUpdateDeleteComplete(null);


            }
        } 
      



        
    }
}
