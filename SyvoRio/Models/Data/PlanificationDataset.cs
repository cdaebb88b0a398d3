/*
 * Keeps the signed-in user's planification rows in memory as a record cursor, and turns edits to
 * one shared row into SQL statements. Initialize must run before Load, because Load hands a select
 * query to the loader that Initialize creates. That query is limited to the session's personne id
 * plus the optional Filter. Moving SelectedIndex copies the chosen item's fields into the shared
 * Row, which CurrentItem returns; an index of -1 fills Row with new-row defaults instead. Update,
 * Delete and DeletePlanif build statements from that row or from Filter, run them through
 * MySQLDataUpdater and report back through AddUpdateDeleteComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.ServiceModel.DomainServices.Client;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class PlanificationDataset : Dataset
    {
        /// <summary>
        /// Every member casts this back to IEnumerable&lt;PlanificationRow&gt;, because the Items
        /// setter stores it with that cast.
        /// </summary>
        IEnumerable fItems;
        PlanificationDatasetLoader fLoader;
        /// <summary>
        /// A single row object reused for every position: moves overwrite its fields rather than
        /// replacing it, so anyone holding CurrentItem sees later moves.
        /// </summary>
        PlanificationRow fRow;
        /// <summary>
        /// -1 marks a new row being added; see Add and Update.
        /// </summary>
        int fSelectedIndex = 0;
        int _pageIndex = -1;

        public override Action<string> AddUpdateDeleteComplete { get; set; }
        string fFilter = "";
        string fRangeFilter = "";
        public override IEnumerable Items { get { return fItems; }
            set { fItems = (IEnumerable<PlanificationRow>)value;
            }
        }
        public override int Count { get { return ((IEnumerable<PlanificationRow>)fItems).Count(); } }
        public override bool Bof { get { return fSelectedIndex==0; } }
        /// <summary>
        /// True only when the index is the last position; for example, with 3 items it is true at
        /// index 2.
        /// </summary>
        public override bool Eof { get { return ((IEnumerable<PlanificationRow>)fItems).Count() - 1 == fSelectedIndex; } }
    
     
        public override int PageSize { get; set; }
        public override int PageIndex { get { return _pageIndex; } 
            set {
                _pageIndex = value;
            } 
        }
        /// <summary>
        /// Created on first use and kept for the dataset's lifetime.
        /// </summary>
        public PlanificationRow Row { 
            get {
                if (fRow == null)
                {
                    fRow = new PlanificationRow();
                }
                return fRow;
            } }
        public override int SelectedIndex {
            get { return fSelectedIndex; }
            set
            {
                fSelectedIndex = value;
                // Row is refreshed at once. A non-negative index at or past Count makes ElementAt
                // throw inside SyncCurrent.
                SyncCurrent();
            }
        }
        public override object CurrentItem
        {
            get
            {
                return Row;
            }
        }

        public override string Filter { get { return fFilter; } set { fFilter = value; } }
        public override string RangeFilter { get { return fRangeFilter; } set { fRangeFilter = value; } }


        /// <summary>
        /// Any negative index resets Row to defaults: empty activity, current time, hour 0, the
        /// session id as personne, and a new Guid string as id.
        /// </summary>
        private void SyncCurrent()
        {
            if (fSelectedIndex >= 0)
            {
                Row.Activite = ((IEnumerable<PlanificationRow>)fItems).ElementAt(fSelectedIndex).Activite;
                Row.Day = ((IEnumerable<PlanificationRow>)fItems).ElementAt(fSelectedIndex).Day;
                Row.Hour = ((IEnumerable<PlanificationRow>)fItems).ElementAt(fSelectedIndex).Hour;
                Row.Personne = ((IEnumerable<PlanificationRow>)fItems).ElementAt(fSelectedIndex).Personne;
                Row.id = ((IEnumerable<PlanificationRow>)fItems).ElementAt(fSelectedIndex).id;
            }
            else
            {
                Row.Activite = "";
                Row.Day = DateTime.Now;
                Row.Hour = 0;
                Row.Personne = Session.SessionManager.Id;
                Row.id = Guid.NewGuid().ToString();
            }

        }


        public override IEnumerable GetFilteredItems(Object filter)
        {
            return fItems;
        }

        /// <summary>
        /// Finds the item with the same id and moves the selection there, which refreshes Row. It
        /// then copies Row's fields back into the passed row, so the caller gets the stored values.
        /// When no id matches, it returns false and the selection is unchanged.
        /// </summary>
        public override bool FindRow(Object row)
        {
            PlanificationRow r = (PlanificationRow)row;
            for (int i = 0; i <= ((IEnumerable<PlanificationRow>)fItems).Count() - 1; i++)
            {
                if (((IEnumerable<PlanificationRow>)fItems).ElementAt(i).id == r.id)
                {
                    this.SelectedIndex = i;
                    r.Activite = this.Row.Activite;
                    r.Day = this.Row.Day;
                    r.Hour = this.Row.Hour;
                    r.Personne = this.Row.Personne;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// At index 0 or below, Math.Min(0, Count - 1) gives 0 when items exist. With Count 0 it
        /// gives -1, which resets Row to new-row defaults.
        /// </summary>
        public override void Prior()
        {
            if (SelectedIndex > 0)
                SelectedIndex = SelectedIndex - 1;
            else
                SelectedIndex = Math.Min(0, Count - 1);

        }

        public override void Delete()
        {
            if (SelectedIndex >= 0)
            {
                // Deletes by the escaped id. The personne_id clause limits the delete to the
                // session user's rows.
                MySQLDataUpdater t = new MySQLDataUpdater(Session.SessionManager.Id, @"delete from planification where id ='" + ((PlanificationRow)CurrentItem).id.ToString().ToMySqlEscapeString() + "' and personne_id = '" + Session.SessionManager.Id.ToString() + "'"); 
                t.UploadComplete += AddUpdateDeleteComplete;
                t.Execute();
            }
        
        }
        /// <summary>
        /// Deletes every row matching the current Filter text for the session user, and does
        /// nothing while Filter is empty. Both AddUpdateDeleteComplete and e are subscribed to the
        /// same UploadComplete event.
        /// </summary>
        public void DeletePlanif(Action<string> e)
        {
            if (fFilter != "")
            {
                MySQLDataUpdater t = new MySQLDataUpdater(Session.SessionManager.Id, @"delete from planification where " + fFilter + " and personne_id = '" + Session.SessionManager.Id.ToString() + "'"); 
                t.UploadComplete += AddUpdateDeleteComplete;
                t.UploadComplete += e;
                t.Execute();
            }

        }

        /// <summary>
        /// Writes the values held in CurrentItem. An index of 0 or more sends an update keyed on
        /// the row id; -1 sends an insert; any other negative index sends nothing.
        /// </summary>
        public override void Update(Object row)
        {
            string txt;
            if (SelectedIndex >= 0)
            {
                txt = "update planification set ";
                txt = txt + "activite_id = '" + ((PlanificationRow)CurrentItem).Activite.ToMySqlEscapeString() + "',";
                txt = txt + "personne_id = '" + ((PlanificationRow)CurrentItem).Personne.ToString().ToMySqlEscapeString() + "',";
                // Day is sent as an eight-digit yyyyMMdd string, while hour is sent unquoted as an
                // integer.
                txt = txt + "day = '" + this.ConvertDateToString(((PlanificationRow)CurrentItem).Day) + "',";
                txt = txt + "hour = " + ((PlanificationRow)CurrentItem).Hour.ToString();
                txt = txt + " where id ='" + ((PlanificationRow)CurrentItem).id.ToString().ToMySqlEscapeString() + "'";
                MySQLDataUpdater u = new MySQLDataUpdater(Session.SessionManager.Id,txt);
                u.UploadComplete += AddUpdateDeleteComplete;
                u.Execute();
            }
            else if (SelectedIndex==-1)
            {
                txt = "insert into planification (id, activite_id, personne_id, day,hour) values ( ";
                txt = txt + "'" + ((PlanificationRow)CurrentItem).id.ToMySqlEscapeString() + "',";
                txt = txt + "'" + ((PlanificationRow)CurrentItem).Activite.ToMySqlEscapeString() + "',";
                txt = txt + "'" + ((PlanificationRow)CurrentItem).Personne.ToString().ToMySqlEscapeString() + "',";
                txt = txt + "'" + this.ConvertDateToString(((PlanificationRow)CurrentItem).Day) + "',";
                txt = txt + ((PlanificationRow)CurrentItem).Hour.ToString();
                txt = txt + ")";
                MySQLDataUpdater u = new MySQLDataUpdater(Session.SessionManager.Id, txt);
                u.UploadComplete += AddUpdateDeleteComplete;
                u.Execute();
            }
        }

        /// <summary>
        /// Selecting -1 refills Row with fresh defaults and a new id, so the next Update inserts.
        /// </summary>
        public override void Add()
        {
            SelectedIndex = -1;
        }

        /// <summary>
        /// At or past the last index this stays at Count - 1, so an empty dataset lands on -1 and
        /// Row gets new-row defaults.
        /// </summary>
        public override void Next()
        {
            if (SelectedIndex < (Count - 1))
                SelectedIndex = SelectedIndex + 1;
            else
                SelectedIndex = Count - 1;

        }

        /// <summary>
        /// Stores dataevent on the loader as the callback for loaded data; Load depends on this
        /// loader existing.
        /// </summary>
        public override void Initialize(DataLoadedEvent dataevent)
        {
            fLoader = new PlanificationDatasetLoader();
            fLoader.DataLoaded = dataevent;
        }



        /// <summary>
        /// The query always keeps the session's personne_id and excludes empty ids. A non-empty
        /// Filter is wrapped in parentheses and ANDed on; for example, a Filter of "hour = 8"
        /// appends " and (hour = 8)".
        /// </summary>
        public override void Load()
        {
            string filter= @"select * from planification p "+
                " where personne_id = '" + Session.SessionManager.Id.ToString() + "' and p.id <> '' ";
            if (fFilter != "")
                filter = filter + " and (" + fFilter + ")";
            fLoader.LoadData(this,"planification" , filter);
        }
        public override void SetGrid(RadGridView grid)
        {

        }
        public string ConvertDateToString(DateTime date)
        {
            // The year is padded to four digits and the month and day to two, then joined with no
            // separators into an eight-character string.
            string itemdate = date.Year.ToString("0000") + date.Month.ToString("00") + date.Day.ToString("00");
            return itemdate;
        }


    }
}
