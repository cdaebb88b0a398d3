/*
 * Keeps a list of activity rows loaded from a MySQL database and presents them as a dataset you
 * can move through, with one current record. A selected index picks a row from the loaded items,
 * and SyncCurrent copies that row's fields into a single reusable Row object. CurrentItem returns
 * that Row, and Update and Delete read from it. Add sets the index to -1, which resets Row to
 * defaults with a fresh id, so the next Update inserts instead of updating. Initialize must run
 * before Load, because Load hands its query to the loader Initialize creates; writes go through
 * MySQLDataUpdater and report to AddUpdateDeleteComplete.
 */
namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Data;
    using System.Linq;
    using Telerik.Windows.Controls;
    using Helpers;

    /// <summary>
    /// Implements the Dataset members over a sequence of ActiviteRow, with navigation state in
    /// fSelectedIndex and the record buffer in fRow.
    /// </summary>
    public class ActiviteDataset : Dataset
    {
        /// <summary>
        /// Only stored and returned here; starts at -1 until a caller sets it.
        /// </summary>
        private int _pageIndex = -1;
        /// <summary>
        /// SQL condition text that Load appends to its WHERE clause when not empty; Delete also
        /// uses it as the activite_id for the etape and materiel deletes.
        /// </summary>
        private string fFilter = "";
        private string fRangeFilter = "";

        /// <summary>
        /// Count, Eof, SyncCurrent and FindRow enumerate this again on each access, so it must be
        /// set through Items before any of them run.
        /// </summary>
        private IEnumerable fItems;
        private ActiviteDatasetLoader fLoader;
        /// <summary>
        /// Created on first use by Row and then reused; its fields are overwritten rather than the
        /// object replaced, so anything holding it sees each new selection.
        /// </summary>
        private ActiviteRow fRow;
        private Action<string> addUpdateDeleteComplete;
        private int pageSize;
        /// <summary>
        /// -1 means a new, unsaved record; any value from 0 up is a position in fItems.
        /// </summary>
        private int fSelectedIndex;

        public override Action<string> AddUpdateDeleteComplete
        {
            get { return this.addUpdateDeleteComplete; }
            set { this.addUpdateDeleteComplete = value; }
        }

        public override IEnumerable Items
        {
            get { return this.fItems;}
            // The cast means assigning a sequence that is not IEnumerable<ActiviteRow> throws
            // InvalidCastException.
            set { this.fItems = (IEnumerable<ActiviteRow>)value; }
        }

        public override int PageSize
        {
            get { return this.pageSize; }
            set { this.pageSize = value; }
        }

        public override int PageIndex
        {
            get { return this._pageIndex; }
            set { this._pageIndex = value; }
        }

        public override int Count
        {
            get { return this.fItems.Cast<ActiviteRow>().Count(); }
        }

        public override bool Bof
        {
            get
            {
                // True only at index 0; while a new record is being edited (index -1) this is
                // false.
                return this.fSelectedIndex == 0;
            }
        }

        public override bool Eof
        {
            get
            {
                // With 5 items this is true at index 4; with no items Count - 1 is -1, so it is
                // true while the index is -1.
                return (this.fItems.Cast<ActiviteRow>().Count() - 1) == this.fSelectedIndex;
            }
        }

        /// <summary>
        /// Lazily creates the shared buffer so CurrentItem never returns null.
        /// </summary>
        public ActiviteRow Row
        {
            get
            {
                if (this.fRow == null)
                {
                    this.fRow = new ActiviteRow();
                }
                return this.fRow;
            }
        }

        public override int SelectedIndex
        {
            get { return this.fSelectedIndex; }
            // The value is not range-checked: an index at or past Count makes ElementAt in
            // SyncCurrent throw ArgumentOutOfRangeException.
            set
            {
                this.fSelectedIndex = value;
                this.SyncCurrent();
            }
        }

        public override object CurrentItem
        {
            // Returns the buffer, not the list element, so edits made through it reach fItems only
            // after a reload.
            get { return this.Row; }
        }

        public override string Filter
        {
            get { return this.fFilter; }
            set { this.fFilter = value; }
        }

        public override string RangeFilter
        {
            get { return this.fRangeFilter; }
            set { this.fRangeFilter = value; }
        }

        /// <summary>
        /// Returns a separate ActiviteRow built from the buffer's fields, so later selection
        /// changes do not alter the copy.
        /// </summary>
        public ActiviteRow CopyRow()
        {
            return new ActiviteRow
            {
                Benefices = this.Row.Benefices,
                Cout = this.Row.Cout,
                Description = this.Row.Description,
                Notes = this.Row.Notes,
                GroupeAge = this.Row.GroupeAge,
                Duree = this.Row.Duree,
                Theme = this.Row.Theme,
                TypeActivite = this.Row.TypeActivite,
                id = this.Row.id,
                Personne = this.Row.Personne,
                Nom = this.Row.Nom,
                GroupeAgeDesc = this.Row.GroupeAgeDesc,
                TypeActiviteDesc = this.Row.TypeActiviteDesc
            };

        }

        private void SyncCurrent()

        {
            // Any index from 0 up copies the stored row's fields into the buffer; each field
            // lookup walks the sequence again with ElementAt.
            if (this.fSelectedIndex >= 0)
            {
                this.Row.Benefices = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Benefices;
                this.Row.Cout = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Cout;
                this.Row.Description = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Description;
                this.Row.Notes = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Notes;
                this.Row.GroupeAge = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).GroupeAge;
                this.Row.Duree = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Duree;
                this.Row.Theme = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Theme;
                this.Row.TypeActivite = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).TypeActivite;
                this.Row.TypeActiviteDesc = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).TypeActiviteDesc;
                this.Row.GroupeAgeDesc = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).GroupeAgeDesc;            
                this.Row.ThemeDesc = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).ThemeDesc;
                this.Row.id = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).id;
                this.Row.Nom = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Nom;
                this.Row.Personne = this.fItems.Cast<ActiviteRow>().ElementAt(this.fSelectedIndex).Personne;
            }
            else
            {
                // New-record defaults: GroupeAge and Theme -1, Duree 30, no type, a fresh GUID as
                // id, and the current session user as owner.
                this.Row.Benefices = "";
                this.Row.Cout = 0;
                this.Row.Description = "";
                this.Row.Notes = "";
                this.Row.GroupeAge = -1;
                this.Row.Duree = 30;
                this.Row.Theme = -1;
                this.Row.TypeActivite = ActivityType.None;
                this.Row.id= Guid.NewGuid().ToString();
                this.Row.Personne = Session.SessionManager.Id;
                this.Row.Nom = "";
            };
       }

        

 
        /// <summary>
        /// Only an ActivityFilters argument narrows the list; null or any other object returns
        /// fItems unchanged. The Where chain is lazy, so it is evaluated against fItems when the
        /// result is enumerated.
        /// </summary>
        public override IEnumerable GetFilteredItems(object filter)
        {
            if (filter != null && filter is ActivityFilters)
            {
                var f = filter as ActivityFilters;
                IEnumerable<ActiviteRow> i = this.fItems.Cast<ActiviteRow>();
                // With text, a row must contain it case-insensitively in ThemeDesc or Nom (for
                // example "mus" matches "Musique") and also pass the type and owner tests; without
                // text only those two tests apply.
                if (f.Text != "")
                {
                    i = i.Where(fa => (fa.ThemeDesc.ToUpper().IndexOf(f.Text.ToUpper()) >= 0 || fa.Nom.ToUpper().IndexOf(f.Text.ToUpper()) >= 0) && this.ActivityTypeSelected(fa.TypeActivite,f.IsActivity,f.IsBricolage,f.IsCollation,f.IsMusique,f.IsRepas) && this.SyvorioSelected(fa.Personne,f.IsSyvorio) );
                }
                else
                {
                    i = i.Where(fa => (this.ActivityTypeSelected(fa.TypeActivite,f.IsActivity,f.IsBricolage,f.IsCollation,f.IsMusique,f.IsRepas)) && this.SyvorioSelected(fa.Personne,f.IsSyvorio) );                        
                }
                
                return i;
            }

            return this.fItems;
        }

        /// <summary>
        /// Returns false only when personne_id is "0" and the session is not admin; every other id,
        /// including "-1", passes.
        /// </summary>
        private bool SyvorioSelected(string personne_id, bool IsSyvorio)
        {
            if ((personne_id != "0") || (IsSyvorio && personne_id == "-1") || Session.SessionManager.IsAdmin)
                return true;
            return false;
        }

        /// <summary>
        /// True only when the type is one of the five listed values and its matching flag is set;
        /// ActivityType.None or any other value never passes.
        /// </summary>
        private bool ActivityTypeSelected(ActivityType type, bool fIsActivity,bool fIsBricolage,bool fIsCollation, bool fIsMusique, bool fIsRepas)
        {
            if ((type == ActivityType.Activite && fIsActivity)
                || (type == ActivityType.Bricolage && fIsBricolage)
                || (type == ActivityType.Collation && fIsCollation)
                || (type == ActivityType.Musique && fIsMusique)
                || (type == ActivityType.Repas && fIsRepas))
                return true;
            return false;
        }

        /// <summary>
        /// Linear search by id. On a match, setting SelectedIndex refreshes the buffer, and the
        /// buffer's fields are then copied back into the caller's object, so the caller ends up
        /// holding the stored values. With no match it returns false and leaves the selection as it
        /// was.
        /// </summary>
        public override bool FindRow(object row)
        {
            var a = (ActiviteRow)row;
            for (var i = 0; i <= (this.fItems.Cast<ActiviteRow>().Count() - 1); i++)
            {
                if (this.fItems.Cast<ActiviteRow>().ElementAt(i).id == a.id)
                {
                    this.SelectedIndex = i;
                    a.Benefices = this.Row.Benefices;
                    a.Cout = this.Row.Cout;
                    a.Description = this.Row.Description;
                    a.Notes = this.Row.Notes;
                    a.GroupeAge = this.Row.GroupeAge ;
                    a.Duree = this.Row.Duree;
                    a.Theme = this.Row.Theme;
                    a.TypeActivite = this.Row.TypeActivite;
                    a.Nom = this.Row.Nom;
                    a.TypeActiviteDesc = this.Row.TypeActiviteDesc;
                    a.GroupeAgeDesc = this.Row.GroupeAgeDesc;
                    a.ThemeDesc = this.Row.ThemeDesc;
                    a.Personne = this.Row.Personne;
                    return true;
                }
            }
            return false;
        }

     

        /// <summary>
        /// From any index above 0 it steps back one. Otherwise Math.Min(0, Count - 1) gives 0 when
        /// there are items, and -1 for an empty list, which resets the buffer to new-record
        /// defaults.
        /// </summary>
        public override void Prior()
        {
            if (this.SelectedIndex > 0)
                this.SelectedIndex -= 1;
            else
                this.SelectedIndex = Math.Min(0, this.Count - 1);
        }
 
        /// <summary>
        /// Acts only on a stored record. The activite row is deleted by the buffer's id, and
        /// completion is reported through AddUpdateDeleteComplete; the etape and materiel deletes
        /// that follow have no completion handler attached.
        /// </summary>
        public override void Delete()
        {
            if (this.SelectedIndex >= 0)
            {
                var u = new MySQLDataUpdater(Session.SessionManager.Id, "delete from activite where id ='" +
                                                              ((ActiviteRow) this.CurrentItem).id.ToString().ToMySqlEscapeString() + "'");
                u.UploadComplete += this.AddUpdateDeleteComplete;
                u.Execute();
 
                var query = "delete from etape where activite_id = '" + this.fFilter.ToMySqlEscapeString() + "'";
                var up = new MySQLDataUpdater(Session.SessionManager.Id, query);
                up.Execute();
                query = "delete from materiel where activite_id = '" + this.fFilter.ToMySqlEscapeString() + "'";
                up = new MySQLDataUpdater(Session.SessionManager.Id, query);
                up.Execute();
            }
        }

        /// <summary>
        /// The row parameter is not read; values come from CurrentItem. Index 0 or more issues an
        /// UPDATE keyed on id, -1 issues an INSERT, and any other negative index does nothing. Text
        /// fields are escaped and quoted, numbers go in through ToString, and TypeActivite is
        /// written as its integer enum value.
        /// </summary>
        public override void Update(object row)
        {
            if (this.SelectedIndex >= 0)
            {
                int it = (int) ((ActiviteRow) this.CurrentItem).TypeActivite;
                var query = "update activite set ";
                query = query + "benefice = '" + ((ActiviteRow)this.CurrentItem).Benefices.ToMySqlEscapeString() + "',";
                query = query + "cout = " + ((ActiviteRow)this.CurrentItem).Cout.ToString() + ",";
                query = query + "description = '" + ((ActiviteRow)this.CurrentItem).Description.ToMySqlEscapeString()  + "',";
                query = query + "duree = " + ((ActiviteRow)this.CurrentItem).Duree.ToString() + ",";
                query = query + "groupe_age_id = " + ((ActiviteRow)this.CurrentItem).GroupeAge.ToString() + ",";
                query = query + "notes = '" + ((ActiviteRow)this.CurrentItem).Notes.ToMySqlEscapeString() + "',";
                query = query + "nom = '" + ((ActiviteRow)this.CurrentItem).Nom.ToMySqlEscapeString() + "',";
                query = query + "theme_id = " + ((ActiviteRow)this.CurrentItem).Theme.ToString() + ",";
                query = query + "personne_id = '" + ((ActiviteRow)this.CurrentItem).Personne.ToString().ToMySqlEscapeString() + "',";
                query = query + "type_activite_id = " + it.ToString() ;
                query = query + " where id ='" + ((ActiviteRow)this.CurrentItem).id.ToString().ToMySqlEscapeString() + "'";
                var u = new MySQLDataUpdater(Session.SessionManager.Id, query);
                u.UploadComplete += this.AddUpdateDeleteComplete;
                u.Execute();
            }
            else if (this.SelectedIndex == -1)
            {
                int it = (int) ((ActiviteRow) this.CurrentItem).TypeActivite;
                var query = "insert into activite (id, personne_id, benefice, cout, description,duree,groupe_age_id,notes,nom,theme_id,type_activite_id) values ( " ;
                query = query + "'" + ((ActiviteRow)this.CurrentItem).id.ToMySqlEscapeString() + "',";
                query = query + "'" + ((ActiviteRow)this.CurrentItem).Personne.ToString().ToMySqlEscapeString() + "',";
                query = query + "'" + ((ActiviteRow)this.CurrentItem).Benefices.ToMySqlEscapeString() + "',";
                query = query + ((ActiviteRow)this.CurrentItem).Cout.ToString() + ",";
                query = query + "'" + ((ActiviteRow)this.CurrentItem).Description.ToMySqlEscapeString()  + "',";
                query = query + ((ActiviteRow)this.CurrentItem).Duree.ToString() + ",";
                query = query + ((ActiviteRow)this.CurrentItem).GroupeAge.ToString() + ",";
                query = query + "'" + ((ActiviteRow)this.CurrentItem).Notes.ToMySqlEscapeString() + "',";
                query = query + "'" + ((ActiviteRow)this.CurrentItem).Nom.ToMySqlEscapeString() + "',";
                query = query + ((ActiviteRow)this.CurrentItem).Theme.ToString() + ",";
                query = query + it.ToString();
                query = query + ")";
                var u = new MySQLDataUpdater(Session.SessionManager.Id, query);
                u.UploadComplete += this.AddUpdateDeleteComplete;
                u.Execute();
            }
        }
 
        /// <summary>
        /// Setting -1 runs SyncCurrent's default branch; calling Update afterwards inserts the new
        /// record.
        /// </summary>
        public override void Add()
        {
            this.SelectedIndex = -1;
        }
 
        /// <summary>
        /// Clamps to the last index; with an empty list Count - 1 is -1, so this also starts a new
        /// record.
        /// </summary>
        public override void Next()
        {
            if (this.SelectedIndex < this.Count - 1)
                this.SelectedIndex += 1;
            else
                this.SelectedIndex = this.Count - 1;            
        }
 
        /// <summary>
        /// Creates the loader and passes it the callback it raises once data arrives; Load depends
        /// on this loader existing.
        /// </summary>
        public override void Initialize(DataLoadedEvent dataevent)
        {
            this.fLoader = new ActiviteDatasetLoader();
            this.fLoader.DataLoaded = dataevent;
        }
 
        public override  void Load()
        {
            // Joins activite to domainevaleur three times to get the theme, activity type and age
            // group descriptions. It keeps rows whose personne_id is the shared "-1" or the
            // current session id, and drops rows with an empty id.
            string q = "select a.*, t.description theme, g.description groupeage, ta.description typeactivite from activite a, domainevaleur t, domainevaleur ta, domainevaleur g  where  g.id = a.groupe_age_id and ta.id = a.type_activite_id and t.id = a.theme_id and a.id <> '' and ( (a.personne_id = '-1') or (a.personne_id = '" + Session.SessionManager.Id.ToString().ToMySqlEscapeString() + "' )) ";
            // fFilter is inserted as raw SQL inside parentheses, so it must be a complete boolean
            // condition.
            if (this.fFilter != "")
                q = q + " and (" + this.fFilter + ")";
            this.fLoader.LoadData(this, "activite", q);
        }

        /// <summary>
        /// Appends five columns bound by property name to ActiviteRow; theme, type and age group
        /// show their *Desc text, and Description is capped at 300 wide. Existing columns are kept,
        /// so calling this twice duplicates them.
        /// </summary>
        public override void SetGrid(RadGridView grid)
        {
            var col = new GridViewDataColumn();
            col.Header = ActiviteStrings.Nom;
            col.Width = GridViewLength.Auto;
            col.DataMemberBinding = new Binding("Nom");
            grid.Columns.Add(col);

            col = new GridViewDataColumn();
            col.Header = ActiviteStrings.Description;
            col.Width = GridViewLength.Auto;
            col.MaxWidth = 300;
            col.DataMemberBinding = new Binding("Description");
            grid.Columns.Add(col);
            col = new GridViewDataColumn();
            col.Header = ActiviteStrings.Theme;
            col.Width = GridViewLength.Auto;
            col.DataMemberBinding = new Binding("ThemeDesc");
            grid.Columns.Add(col);
            col = new GridViewDataColumn();
            col.Header = ActiviteStrings.TypeActivite;
            col.Width = GridViewLength.Auto;
            col.DataMemberBinding = new Binding("TypeActiviteDesc");
            grid.Columns.Add(col);
            col = new GridViewDataColumn();
            col.Header = ActiviteStrings.GroupeAge;
            col.Width = GridViewLength.Auto;
            col.DataMemberBinding = new Binding("GroupeAgeDesc");
            grid.Columns.Add(col);
        }
    }
}
