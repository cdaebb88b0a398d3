/*
 * Keeps an in-memory list of ensemble rows and a cursor into it, and copies the selected row's
 * fields into one reusable Row object, which CurrentItem returns. Next, Prior, FindRow and Add all
 * move the cursor through the SelectedIndex setter, so every move refreshes Row. Add sets the
 * index to -1, which fills Row with defaults and a new GUID id. Update then sends either an UPDATE
 * or an INSERT built from Row. Initialize must run before Load, since Load uses the loader it
 * creates, and each write reports back through AddUpdateDeleteComplete.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls; 
using Telerik.Windows.Controls;
using SyvoRio.Helpers;
using System.Linq;

 
namespace SyvoRio.Models.Data
{
    public class EnsembleDataset : Dataset 
    {
		/// <summary>
		/// Count, Eof, SyncCurrent and FindRow enumerate this with Count() and ElementAt, so Items
		/// must be set before any of them run.
		/// </summary>
		private IEnumerable<EnsembleRow> fItems;

		private EnsembleDatasetLoader fLoader;
		/// <summary>
		/// Created once and then only overwritten field by field, so a caller holding CurrentItem
		/// sees each later cursor move.
		/// </summary>
		private EnsembleRow fRow;
		private int _pageIndex = -1;
		private string fFilter = "";
		private string fRangeFilter = "";
		/// <summary>
		/// An index of -1 means Row holds a new, unsaved ensemble.
		/// </summary>
		private int fSelectedIndex;

        private Action<String> _AddUpdateDeleteComplete;
        public override Action<String> AddUpdateDeleteComplete
        {
            get { return _AddUpdateDeleteComplete; }
            set { _AddUpdateDeleteComplete = value; }
        }

		public override IEnumerable Items
        {
            get { return fItems; }
            set { fItems = (IEnumerable<EnsembleRow>)value; }
        }
        
        private int _PageSize;
        public override int PageSize 
        {
            get { return _PageSize; }
            set { _PageSize = value; }
        }


		public override int PageIndex 
		{
			get { return _pageIndex; }
			set { _pageIndex = value; }
		}

		public override int Count
		{
			get {
				 return fItems.Count();
			}
		}

		public override bool Bof
		{
			get {
				 return fSelectedIndex == 0;
			}
		}

		public override bool Eof
		{
			get {
                 // On an empty list with the index at -1, Count()-1 is -1, so Eof is true.
                 return fItems.Count()-1 == fSelectedIndex;
			}
		}

		public EnsembleRow Row { 
			get {
                if (fRow == null)
                {
                    fRow = new EnsembleRow();
                }
				return fRow;
			}
		}

		public override int SelectedIndex
		{
			get { return fSelectedIndex; }
			set { 
				fSelectedIndex = value;
				SyncCurrent();
			}
		}
		
		public override object CurrentItem
		{
			get { return this.Row; }
		}

		public override string Filter
		{
			get { return fFilter; }
			set { fFilter = value;  }
		}

		public override string RangeFilter
		{
			get { return fRangeFilter; }
			set { fRangeFilter = value;  }
		}

		/// <summary>
		/// Turns null into an empty string and escapes any other value before it is placed inside
		/// quotes in SQL.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? "" : value.ToMySqlEscapeString();
		}

        private void SyncCurrent()
		{
			// Any negative index takes the default branch; an index at or past Count makes
			// ElementAt throw.
			if (fSelectedIndex >= 0)
			{								
				this.Row.StartDate = fItems.ElementAt(fSelectedIndex).StartDate;
				this.Row.id = fItems.ElementAt(fSelectedIndex).id;
				this.Row.Description = fItems.ElementAt(fSelectedIndex).Description;
				this.Row.Days = fItems.ElementAt(fSelectedIndex).Days;
				this.Row.Ressource = fItems.ElementAt(fSelectedIndex).Ressource;				
				this.Row.Theme = fItems.ElementAt(fSelectedIndex).Theme;
			} else
			{
				// A new ensemble starts today, runs 5 days, belongs to the session user and has no
				// theme (-1).
				this.Row.StartDate = DateTime.Now.Date;
				this.Row.Description = "";
				this.Row.Days = 5;
				this.Row.Ressource = SyvoRio.Session.SessionManager.Id;
				this.Row.Theme = -1;
				// The id is made on the client, so the INSERT in Update already has a key to
				// write.
				this.Row.id = Guid.NewGuid().ToString(); 
			}
		}

		public override System.Collections.IEnumerable GetFilteredItems(object filter)
		{	 
			if (filter != null)
			{		 
				if (filter is SyvoRio.Models.Data.StandardFilters)
				{ 
					IEnumerable<EnsembleRow> filtered;
					StandardFilters f = (StandardFilters)filter;
					filtered = fItems;
					// A case-insensitive substring match on Description, so the text "ab" matches
					// "Lab test".
					if (f.Text != "")
						filtered = filtered.Where(r => r.Description.ToUpper().IndexOf(f.Text.ToUpper()) >= 0);
					return filtered;
				}
			}
			// A null filter, or one that is not StandardFilters, returns the full list.
			return fItems;
		}  

		public override bool FindRow(object row)
		{
            EnsembleRow l = (EnsembleRow)row;
			// Linear search by id; the first match becomes selected, which also refreshes Row.
			for (int i = 0; i <= fItems.Count()-1; i++)
			{
				if (fItems.ElementAt(i).id == l.id)
				{
					SelectedIndex = i;
					return true;
				}
			}
			return false;
		}

		public override void Prior()
		{
			// At the start, Math.Min(0, Count-1) gives 0 when there are items and -1 when the list
			// is empty, so an empty list falls into new-row mode.
			if (SelectedIndex > 0)
				SelectedIndex -= 1;
			else
				SelectedIndex = Math.Min(0, Count - 1);
		}

		public override void Delete()
		{
			// Only a selected, saved row is deleted; in new-row mode nothing is sent.
			if (fSelectedIndex >= 0)
			{
				MySQLDataUpdater m = new MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, "delete from ensemble where id = '" + SqlText(((EnsembleRow)this.CurrentItem).id) + "'");
				m.UploadComplete += this.AddUpdateDeleteComplete;
				m.Execute();

				// A second statement removes the ensemble's detail rows; the completion callback
				// is attached to both updaters.
				m = new MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, "delete from ensemble_detail where ensemble_id = '" + SqlText(((EnsembleRow)this.CurrentItem).id) + "'");
				m.UploadComplete += this.AddUpdateDeleteComplete;
				m.Execute();
			}
		}

		public override void Update(object row)
		{
			string sql;
			// Uses CurrentItem, not the row argument; index 0 or above updates, -1 inserts, and
			// other negative values send nothing.
			if (fSelectedIndex >= 0)
			{									
				sql = "update ensemble set ";
				sql += "description = '" + ((EnsembleRow)this.CurrentItem).Description.ToMySqlEscapeString() + "',";
				sql += "days = " + ((EnsembleRow)this.CurrentItem).Days + ",";
				sql += "startdate = " + ((EnsembleRow)this.CurrentItem).StartDate.ToSql() + ",";
				sql += "theme_id = " + ((EnsembleRow)this.CurrentItem).Theme + ",";
				sql += "ressource_id = '" + SqlText(((EnsembleRow)this.CurrentItem).Ressource) + "'";
				sql +=  " where id = '" + SqlText(((EnsembleRow)this.CurrentItem).id) + "'";
				MySQLDataUpdater m = new MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, sql);
				m.UploadComplete += this.AddUpdateDeleteComplete;
				m.Execute();
			}
			else
				if (fSelectedIndex == -1)
				{
					sql = "insert into ensemble (id, description, days, startdate,  ressource_id, theme_id) values ( ";
					sql += "'" + SqlText(((EnsembleRow)this.CurrentItem).id) + "',";
					sql += "'" + ((EnsembleRow)this.CurrentItem).Description.ToMySqlEscapeString() + "',";
					sql += ((EnsembleRow)this.CurrentItem).Days + ",";
					sql += ((EnsembleRow)this.CurrentItem).StartDate.ToSql() + ",";
					sql += "'" + SqlText(((EnsembleRow)this.CurrentItem).Ressource) + "',";
					sql += ((EnsembleRow)this.CurrentItem).Theme;
					sql += ")";
					MySQLDataUpdater m = new MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, sql);
					m.UploadComplete += this.AddUpdateDeleteComplete;
					m.Execute();
				}
		}

		public override void Add()
		{
			 SelectedIndex = -1;
		}

		public override void Next()
		{
			 // At or past the end the index is clamped to Count-1, which is -1 for an empty list.
			 if (SelectedIndex < this.Count - 1)
				 SelectedIndex += 1;
			 else
				 SelectedIndex = this.Count - 1;
		}

        public override void Initialize(DataLoadedEvent dataevent)
        {
            // Load depends on this loader, so Initialize has to be called first.
            fLoader = new EnsembleDatasetLoader();
            fLoader.DataLoaded = dataevent;
        }
        
        public override void Load()
		{
			// Returns rows with a negative ressource_id plus the session user's own rows, and adds
			// an empty theme_desc column.
			string sql = "select e.*, '' theme_desc from ensemble e where ( (e.ressource_id < 0) or (ressource_id = '" + SyvoRio.Session.SessionManager.Id + "' ))";
			fLoader.LoadData(this, "ensemble", sql);
		}

		public override void SetGrid(Telerik.Windows.Controls.RadGridView grid)
		{
		}
    }
}
