/*
 * Keeps the detail rows of ensembles in memory, using the same cursor-and-Row pattern as the
 * ensemble dataset. When Filter holds an ensemble id, Load fetches only the details of that
 * ensemble. Update writes Row back as an UPDATE or an INSERT, and DeleteEnsemble removes every
 * detail of a given ensemble with an extra completion callback.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvoRio.Helpers;
using System.Windows;
using System.Windows.Controls; 
using Telerik.Windows.Controls; 

namespace SyvoRio.Models.Data
{
    public class EnsembleDetailDataset : Dataset 
    {
		private IEnumerable<EnsembleDetailRow> fItems;

		private EnsembleDetailDatasetLoader fLoader;
		private EnsembleDetailRow fRow;
		private int _pageIndex = -1;
		private int fSelectedIndex;
		/// <summary>
		/// Has no initializer, so it starts as null; null is not equal to "" in Load, so a where
		/// clause with an empty ensemble id is still added.
		/// </summary>
		private string fFilter;
		private string fRangeFilter = "";

        private Action<String> _AddUpdateDeleteComplete;
        public override Action<String> AddUpdateDeleteComplete
        {
            get { return _AddUpdateDeleteComplete; }
            set { _AddUpdateDeleteComplete = value; }
        }

		public override IEnumerable Items
        {
            get { return fItems; }
            set { fItems = (IEnumerable<EnsembleDetailRow>)value; }
        }

		public override int Count
		{
 			// Enumerates fItems, so Items must be assigned before Count, Bof, Eof or any
 			// navigation is used.
 			get { return this.fItems.Count(); }
		}

		public override bool Bof
		{
 			get { return fSelectedIndex == 0; }
		}

		public override bool Eof
		{
 			get { return this.fItems.Count() - 1 == fSelectedIndex; }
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

		public EnsembleDetailRow Row
		{ 
			get
			{
				// One instance is reused for the object's lifetime; CurrentItem always returns it.
				if (fRow == null)
				{
					fRow = new EnsembleDetailRow();
				}
				return fRow;
			}
		}

		public override int SelectedIndex
		{
			get { return fSelectedIndex; }
			set 
				{ 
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

		private static string SqlText(string value)
		{
			return value == null ? "" : value.ToMySqlEscapeString();
		}

		private void SyncCurrent()
		{
			// Index 0 or above copies that row's values; any negative index resets Row for a new
			// entry.
			if (fSelectedIndex >= 0)
			{								
				this.Row.Activite = fItems.ElementAt(fSelectedIndex).Activite;
				this.Row.id = fItems.ElementAt(fSelectedIndex).id;
				this.Row.Ensemble = fItems.ElementAt(fSelectedIndex).Ensemble;
				this.Row.Day = fItems.ElementAt(fSelectedIndex).Day;
				this.Row.Time = fItems.ElementAt(fSelectedIndex).Time;
			} else
			{
				// The reset leaves Row.id as it was, and the INSERT in Update does not use id.
				this.Row.Activite = "";
				this.Row.Ensemble = "";
				// A new detail defaults to day 1 and time 0.
				this.Row.Day = 1;
				this.Row.Time = 0;
			}
		}

		public override System.Collections.IEnumerable GetFilteredItems(object filter)
		{	 
			// The filter argument is ignored, and the full list is always returned.
			return fItems;
		}  

		public override bool FindRow(object row)
		{
            EnsembleDetailRow l = (EnsembleDetailRow)row;
			// The first row whose id equals the given row's id becomes selected.
			for (int i = 0; i <= fItems.Count() - 1; i++)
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
			// Same boundary rule as the ensemble dataset: with an empty list, Prior moves to -1
			// (new-row mode).
			if (SelectedIndex > 0)
				SelectedIndex -= 1;
			else
				SelectedIndex = Math.Min(0, Count - 1);
		}

		public override void Delete()
		{
			// Runs only when an existing detail row is selected.
			if (fSelectedIndex >= 0)
			{
				Helpers.MySQLDataUpdater m = new SyvoRio.Helpers.MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, "delete from ensemble_detail where id =" + ((EnsembleDetailRow)this.CurrentItem).id);
				m.UploadComplete += this.AddUpdateDeleteComplete;
				m.Execute();
			}
		}
        /// <summary>
        /// Deletes every detail of ensemble r, not just the current row; both the dataset callback
        /// and e receive the result, but nothing is sent unless the cursor is at 0 or above.
        /// </summary>
        public void DeleteEnsemble(EnsembleRow r, Action<String> e)
        {
            if (fSelectedIndex >= 0)
            {
            Helpers.MySQLDataUpdater m = new SyvoRio.Helpers.MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, "delete from ensemble_detail where ensemble_id = '" + SqlText(r.id)  + "'");
            m.UploadComplete += this.AddUpdateDeleteComplete;
            m.UploadComplete += e;
			m.Execute();
		}
}
		public override void Update(object row)
		{
			string sql;
			// Values come from CurrentItem, not from the row argument; index -1 inserts, and other
			// negative values send nothing.
			if (fSelectedIndex >= 0)
			{									
				sql = "update ensemble_detail set ";
				sql += "ensemble_id = '" + SqlText(((EnsembleDetailRow)this.CurrentItem).Ensemble) + "',";
				sql += "day = " + ((EnsembleDetailRow)this.CurrentItem).Day + ",";
				sql += "activite_id = '" + SqlText(((EnsembleDetailRow)this.CurrentItem).Activite) + "',";
				sql += "time = " + ((EnsembleDetailRow)this.CurrentItem).Time;
				sql +=  " where id = '" + ((EnsembleDetailRow)this.CurrentItem).id + "'";
 				Helpers.MySQLDataUpdater m = new SyvoRio.Helpers.MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, sql);
				m.UploadComplete += this.AddUpdateDeleteComplete;
				m.Execute();
		}
		else
			if (fSelectedIndex == -1)
			{
				// No id column is supplied in this insert.
				sql = "insert into ensemble_detail (ensemble_id, day, activite_id,  time) values ( ";
				sql += "'" + SqlText(((EnsembleDetailRow)this.CurrentItem).Ensemble) + "',";
				sql += ((EnsembleDetailRow)this.CurrentItem).Day + ",";
				sql += "'" + SqlText(((EnsembleDetailRow)this.CurrentItem).Activite) + "',";
				sql += ((EnsembleDetailRow)this.CurrentItem).Time;
				sql += ")";
				Helpers.MySQLDataUpdater m = new SyvoRio.Helpers.MySQLDataUpdater(SyvoRio.Session.SessionManager.Id, sql);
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
			 if (SelectedIndex < this.Count - 1)
				 SelectedIndex += 1;
			 else
				 SelectedIndex = this.Count - 1;
		}

        public override void Initialize(DataLoadedEvent dataevent)
        {
            // Must be called before Load, which uses this loader.
            fLoader = new EnsembleDetailDatasetLoader();
            fLoader.DataLoaded = dataevent;
        }
        
        public override void Load()
		{
			string sql = "select * from ensemble_detail";
			// An empty Filter loads every detail row; otherwise only the rows of that ensemble are
			// loaded.
			if (this.fFilter != "")
				sql += " where ensemble_id = '" + SqlText(fFilter) + "'";
			fLoader.LoadData(this, "ensemble_detail", sql);
		}

		public override void SetGrid(Telerik.Windows.Controls.RadGridView grid)
		{
		}
    }
}
