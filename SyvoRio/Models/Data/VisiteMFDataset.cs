/*
 * Keeps an in-memory sequence of visit rows and one reusable Row object that mirrors the selected
 * item. Setting SelectedIndex copies that item's fields into Row, and an index of -1 instead fills
 * Row with defaults for a new record. Prior, Next, Add and FindRow move the index, and Update and
 * Delete build MySQL statements that MySQLDataUpdater runs, reporting through
 * AddUpdateDeleteComplete. Load builds a select from Filter and AgenteFilter and passes it to the
 * loader created by the DataLoadedObjectEvent overload of Initialize, so that overload must run
 * before Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class VisiteMFDataset : Dataset
    {
        /// <summary>
        /// Count, Eof, SyncCurrent and FindRow all read this with Count() and ElementAt, so while
        /// it is still null those members throw. The Items setter casts, so assigning a sequence of
        /// another element type throws InvalidCastException.
        /// </summary>
        IEnumerable<VisiteMFOldRow> fItems;

        private string _agenteFilter = "";
        private int _pageIndex = -1;
        VisiteMFDatasetLoader fLoader;
        VisiteMFOldRow fRow;
        /// <summary>
        /// Starts at 0, and -1 marks a new, unsaved record: Add sets it and the insert branch of
        /// Update checks for it.
        /// </summary>
        int fSelectedIndex;
        string fFilter = "";
        string fRangeFilter = "";

        public override System.Action<string> AddUpdateDeleteComplete { get; set; }
        public override System.Collections.IEnumerable Items
        {
            get
            {
                return fItems;
            }
            set
            {
                fItems = (IEnumerable<VisiteMFOldRow>)value;
            }
        }

        public string AgenteFilter
        {
            get { return _agenteFilter; }
            set { _agenteFilter = value; }
        }

        public override int PageSize { get; set; }
        public override int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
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
                return fSelectedIndex == 0;
            }
        }

        public override bool Eof
        {
            get
            {
                // With an empty sequence Count() - 1 is -1, so Eof is true exactly when the
                // dataset is in new-record mode.
                return fItems.Count() - 1 == fSelectedIndex;
            }
        }

        public VisiteMFOldRow Row
        {
            get
            {
                // Created once and reused, and CurrentItem returns this same instance, so a caller
                // holding it sees every later SyncCurrent change.
                if (fRow == null)
                    fRow = new VisiteMFOldRow();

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
                // No range check: an index at or past Count makes ElementAt in SyncCurrent throw
                // ArgumentOutOfRangeException.
                fSelectedIndex = value;
                SyncCurrent();
            }
        }

        public override object CurrentItem
        {
            get
            {
                return this.Row;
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
      
            // Any negative index takes the default branch. Nom and TypeId are not assigned there,
            // so they keep whatever the last selected item held.
            if (fSelectedIndex >= 0)
            {

                Row.RSG = fItems.ElementAt(fSelectedIndex).RSG;
                Row.Date = fItems.ElementAt(fSelectedIndex).Date;
                Row.Note = fItems.ElementAt(fSelectedIndex).Note;
                Row.Nom = fItems.ElementAt(fSelectedIndex).Nom;
                Row.Personne = fItems.ElementAt(fSelectedIndex).Personne;
                Row.id = fItems.ElementAt(fSelectedIndex).id;
                Row.Type = fItems.ElementAt(fSelectedIndex).Type;
                Row.TypeId = fItems.ElementAt(fSelectedIndex).TypeId;
                Row.Statut = fItems.ElementAt(fSelectedIndex).Statut;
            }
            else
            {

                Row.RSG = "-1";
                Row.Date = DateTime.Now;
                Row.Note = "";
                Row.Personne = Session.SessionManager.Id;
                Row.id = Guid.NewGuid().ToString();
                Row.Type = "";
                Row.Statut = 0;
               

            }


        }

        public override System.Collections.IEnumerable GetFilteredItems(object filter)
        {

            if (filter != null && filter is StandardFilters)
            {
                StandardFilters f = (StandardFilters)filter;
             
                IEnumerable<VisiteMFOldRow> items =  fItems;
                // The match is a case-insensitive substring test on Nom, so Text "dup" matches
                // "Dupont". An empty Text, or a filter that is not StandardFilters, returns every
                // item. Where is lazy and is evaluated against fItems only when enumerated.
                if (f.Text != "")
                    items = items.Where(a => a.Nom.ToUpper().IndexOf(f.Text.ToUpper()) >= 0);
              
                return items;

            }
            else
            {
                return fItems;
            }
        }

      

        public override bool FindRow(object row)
        {
         
            // Rows are matched by id. Selecting the match syncs Row, and Row's fields are then
            // copied back into the passed row, except id and TypeId. When nothing matches, it
            // returns false and the selection is unchanged.
            VisiteMFOldRow r = (VisiteMFOldRow)row;
            for (int i = 0; i <= fItems.Count() - 1; i++)
            {

                if (fItems.ElementAt(i).id == r.id)
                {
                    SelectedIndex = i;

                    r.RSG = Row.RSG;
                    r.Date = Row.Date;
                    r.Note = Row.Note;
                    r.Nom = Row.Nom;
                    r.Personne = Row.Personne;
                    r.Type = Row.Type;
                    r.Statut = Row.Statut;
                    return true;
                }
            }
            return false;
        }

        public override void Prior()
        {

            // Coming from -1 this jumps to 0 and leaves new-record mode.
            if (SelectedIndex > 0)
                SelectedIndex -= 1;
            else
                SelectedIndex = 0;
        }

        public override void Delete()
        {
            // The id comes from Row, that is, from the selected item. The statement only runs on
            // the server, so fItems still holds the row until the next Load.
            if (fSelectedIndex >= 0)
            {
                MySQLDataUpdater u = new MySQLDataUpdater(Session.SessionManager.Id,"delete from visitemf where id = '" + ((VisiteMFOldRow)CurrentItem).id.ToMySqlEscapeString() + "'");
                u.UploadComplete += AddUpdateDeleteComplete;
                u.Execute();
            }
        }

        public override void Update(object row)
        {
            string sql;
            // An index of 0 or above updates from the passed row, keyed by that row's id. An index
            // of -1 inserts from CurrentItem and ignores the passed row. The quoted ':' in the
            // date format forces a colon whatever the culture's time separator, and seconds are
            // dropped.
            if (fSelectedIndex >= 0)
            {
                sql = "update visitemf set ";
                sql = sql + "rsg_id = '" + ((VisiteMFOldRow)row).RSG.ToMySqlEscapeString() + "',";
                sql = sql + "personne_id = '" + ((VisiteMFOldRow)row).Personne.ToString().ToMySqlEscapeString() + "',";
                sql = sql + "type = " + ((VisiteMFOldRow)row).TypeId + ",";
                sql = sql + "statut = " + ((VisiteMFOldRow)row).Statut + ",";
                sql = sql + "ladate = '" + ((VisiteMFOldRow)row).Date.ToString("yyyy-MM-dd HH':'mm") + "',";
                sql = sql + "note = '" + ((VisiteMFOldRow)row).Note.ToMySqlEscapeString() + "'";
                sql = sql + " where id = '" +  ((VisiteMFOldRow)row).id.ToMySqlEscapeString() + "'";
                MySQLDataUpdater u = new MySQLDataUpdater(Session.SessionManager.Id,sql); 
                u.UploadComplete += AddUpdateDeleteComplete;
                u.Execute();
            }
            else if (fSelectedIndex == -1)
            {

                sql = "insert into visitemf (id, rsg_id, personne_id, ladate,note, type, statut) values ( ";
                sql = sql + "'" + ((VisiteMFOldRow)CurrentItem).id.ToMySqlEscapeString() + "',";
                sql = sql + "'" + ((VisiteMFOldRow)CurrentItem).RSG.ToMySqlEscapeString() + "',";
                sql = sql + "'" + ((VisiteMFOldRow)CurrentItem).Personne.ToString().ToMySqlEscapeString() + "',";
                sql = sql + "'" + ((VisiteMFOldRow)CurrentItem).Date.ToString("yyyy-MM-dd HH':'mm") + "',";
                sql = sql + "'" + ((VisiteMFOldRow)CurrentItem).Note.ToMySqlEscapeString() + "',";
                sql = sql + ((VisiteMFOldRow)CurrentItem).TypeId + ",";
                sql = sql + ((VisiteMFOldRow)CurrentItem).Statut ;
                sql = sql + ")";

                MySQLDataUpdater u = new MySQLDataUpdater(Session.SessionManager.Id, sql);
                u.UploadComplete += AddUpdateDeleteComplete;
                u.Execute();

                // This assigns the field directly and bypasses SyncCurrent, so Row still holds the
                // inserted values while index 0 refers to the first item of fItems.
                this.fSelectedIndex = 0;
            }

            
           
        }

        public override void Add()
        {
            SelectedIndex = -1;
        }

        public override void Next()
        {
            // On an empty sequence Count - 1 is -1, so Next puts the dataset into new-record mode.
            if (SelectedIndex < Count - 1)
                SelectedIndex += 1;
            else
                SelectedIndex = Count - 1;
        }

        /// <summary>
        /// Load calls fLoader, so skipping this overload leaves fLoader null and Load throws
        /// NullReferenceException. The DataLoadedEvent overload below does nothing.
        /// </summary>
        public void Initialize (DataLoadedObjectEvent dataevent)
        {
            fLoader = new VisiteMFDatasetLoader();
            fLoader.DataLoaded = dataevent;
        }


        public override void Initialize(DataLoadedEvent dataevent)
        {
        }


        public override void Load()
        {
            // The base query keeps rows whose family has statut 208 and whose id is not empty, and
            // joins in the family name and the type description.
            string sql = "select p.*, mf.nom, d.description from visitemf p inner join milieu_familial mf on p.rsg_id = mf.id left outer join domainevaleur d on d.id = p.type   where mf.statut = 208  and  p.id <> '' ";

            // fFilter is appended verbatim inside parentheses, so it must be a complete SQL
            // condition on the aliases p, mf or d.
            if (fFilter != "")
                sql = sql + " and (" + fFilter + ")";

            if (AgenteFilter != "")
            {
                // The agent value, converted by ToSql, is matched against either the pedagogical
                // or the conformity agent column of the family.
                sql = sql + " and ( mf.agente_ped_id = " + AgenteFilter.ToSql() + " or mf.agente_conf_id = " + AgenteFilter.ToSql() + ")";

            }
            


            // Loading is handed to the loader along with this dataset, and the result goes to the
            // DataLoaded handler set in Initialize.
            fLoader.LoadData(this, "visitemf" , sql);

        }

        public override void SetGrid(RadGridView grid)
        {
        }

    }
}
