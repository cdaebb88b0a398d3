/*
 * Keeps rows of the activite_theme link table in memory and moves a cursor over them: setting
 * SelectedIndex copies the chosen row's Activite, Theme and ThemeDesc into one reused Row object,
 * which CurrentItem returns. Load builds a select that joins activite_theme to domainevaleur for
 * the theme description and passes it to the loader made by Initialize, so Initialize must run
 * first. Callers edit Row, then call Update: it sends an update when a row is selected, or an
 * insert after Add has set the index to -1. Delete and DeleteAll send deletes, and every write
 * goes through MySQLDataUpdater and reports back through AddUpdateDeleteComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;
using System.IO.IsolatedStorage;
using System.Collections;


namespace SyvoRio.Models.Data
{
    public class ActiviteThemeDataset : Dataset
    {
        
        
        public override Action<string> AddUpdateDeleteComplete
        {
            get
            {
                return this.fAddUpdateDeleteComplete;
            }
            set
            {
                this.fAddUpdateDeleteComplete = value;
            }
        }
        
        public override IEnumerable Items
        {
            get
            {
                return this.fItems;
            }
            set
            {
                // The cast needs an IEnumerable<ActiviteThemeRow>. Any other sequence type throws
                // InvalidCastException here, not later.
                this.fItems = (IEnumerable<ActiviteThemeRow>)(value);
            }
        }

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

        public override int Count
        {
            get
            {
                // Enumerates fItems again on each call, so a null sequence throws
                // ArgumentNullException.
                return System.Linq.Enumerable.Count<ActiviteThemeRow>(this.fItems);
            }
        }
        
        public override bool Bof
        {
            get
            {
                // True only at index 0, not at -1 after Add.
                return (this.fSelectedIndex == 0);
            }
        }
        
        public override bool Eof
        {
            get
            {
                // With 3 items this is true at index 2. With no items, Count-1 is -1, so Eof is
                // also true after Add or an empty Next.
                return ((System.Linq.Enumerable.Count<ActiviteThemeRow>(this.fItems) - 1) 
                            == this.fSelectedIndex);
            }
        }
        
        public ActiviteThemeRow Row
        {
            get
            {
                // Created once and then reused. SyncCurrent overwrites its fields instead of
                // replacing it, so anyone holding Row or CurrentItem sees each new position.
                if ((this.fRow == null))
                {
                    this.fRow = new ActiviteThemeRow();
                }
                return this.fRow;
            }
        }

        public override int SelectedIndex
        {
            get
            {
                return this.fSelectedIndex;
            }
            set
            {
                this.fSelectedIndex = value;
                // Every assignment refreshes Row. An index at or beyond Count makes ElementAt
                // throw.
                this.SyncCurrent();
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
                return this.fFilter;
            }
            set
            {
                this.fFilter = value;
            }
        }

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
        
        private void SyncCurrent()
        {
            // A negative index, as set by Add, clears Row to Theme -1 and an empty Activite.
            // ThemeDesc keeps its previous value.
            if ((this.fSelectedIndex >= 0))
            {
                this.Row.Activite = System.Linq.Enumerable.ElementAt<ActiviteThemeRow>(this.fItems, this.fSelectedIndex).Activite;
                this.Row.Theme = System.Linq.Enumerable.ElementAt<ActiviteThemeRow>(this.fItems, this.fSelectedIndex).Theme;
                this.Row.ThemeDesc = System.Linq.Enumerable.ElementAt<ActiviteThemeRow>(this.fItems, this.fSelectedIndex).ThemeDesc;
            }
            else
            {
                this.Row.Theme = -1;
                this.Row.Activite = "";
            }
        }
        
        public override IEnumerable GetFilteredItems(object filter)
        {
            // Returns every loaded item whatever the argument is.
            return this.fItems;
        }

        public override bool FindRow(object row)
        {
            IEnumerable<ActiviteThemeRow> items;
            Func<ActiviteThemeRow,bool> predicate;
            // Any object that is not an ActiviteThemeRow throws InvalidCastException here. A null
            // row returns false.
            var act_row = ((ActiviteThemeRow)row);
            items = this.fItems;
            if ((act_row != null))
            {
                predicate = delegate (ActiviteThemeRow item)
                {
                    // A row counts as present when both Theme and Activite match. ThemeDesc is
                    // ignored.
                    return ((item.Theme == act_row.Theme) && (item.Activite == act_row.Activite));
                };
                items = System.Linq.Enumerable.Where<ActiviteThemeRow>(items, predicate);
                return (System.Linq.Enumerable.Count<ActiviteThemeRow>(items) > 0);
            }
            else
            {
                return false;
            }
        }

        public override void Prior()
        {
            if ((this.SelectedIndex > 0))
            {
                this.SelectedIndex = (this.SelectedIndex - 1);
            }
            else
            {
                // Clamps at the start. With items, Min(0, Count-1) is 0. With none, it is -1,
                // which is the new-row position.
                this.SelectedIndex = Math.Min(0, this.Count - 1);
            }
        }

        public override void Delete()
        {
            if ((SelectedIndex >= 0))
            {
                // The key comes from Row, so an edit made to Row after selecting deletes the
                // edited key, not the loaded one. Theme is numeric and goes in unquoted.
                MySQLDataUpdater mySQLDataUpdater = new MySQLDataUpdater(Session.SessionManager.Id,
                    "delete from activite_theme where activite_id = '" +
                        EscapeSql(((ActiviteThemeRow) this.CurrentItem).Activite.ToString())+
                    "' and theme_id = " +
                        ((ActiviteThemeRow)this.CurrentItem).Theme.ToString());
                mySQLDataUpdater.UploadComplete += AddUpdateDeleteComplete;
                mySQLDataUpdater.Execute();
            }
        }

        public void DeleteAll(string activite_id, Action<string> e)
        {
            {
                MySQLDataUpdater mySQLDataUpdater = new MySQLDataUpdater(Session.SessionManager.Id,
                    "delete from activite_theme where activite_id = '" +
                        EscapeSql(activite_id) +
                    "'");
                mySQLDataUpdater.UploadComplete += AddUpdateDeleteComplete;
                // Subscribed after AddUpdateDeleteComplete, so both handlers run when the delete
                // completes.
                mySQLDataUpdater.UploadComplete += e;
                mySQLDataUpdater.Execute();
            }
        }

        public override void Update(object row)
        {
            string str;
            MySQLDataUpdater mySQLDataUpdater;
            // SET takes the new values from Row, and WHERE takes the old key from fItems at
            // SelectedIndex, so the key itself can change. If item 2 is (X, 5) and Row is edited
            // to (X, 7), this sends "update activite_theme set activite_id = 'X',theme_id = 7
            // where (activite_id ='X') and ( theme_id = 5 )".
            if ((this.SelectedIndex >= 0))
            {
                str = "update activite_theme set ";
                str = (str 
                            + ("activite_id = \'" 
                            + (EscapeSql(((ActiviteThemeRow)(this.CurrentItem)).Activite.ToString()) + "\',")));
                str = (str 
                            + ("theme_id = " 
                            + ((ActiviteThemeRow)(this.CurrentItem)).Theme.ToString()));
                string str1 = str;
               
                

                str = str1 + 
                    " where (activite_id ='" +
                        EscapeSql(System.Linq.Enumerable.ElementAt<ActiviteThemeRow>(this.fItems, this.SelectedIndex).Activite.ToString()) +
                    "') and ( theme_id = " +
                        System.Linq.Enumerable.ElementAt<ActiviteThemeRow>(this.fItems, this.SelectedIndex).Theme.ToString() +
                    " )";
                mySQLDataUpdater = new MySQLDataUpdater(Session.SessionManager.Id, str);
                mySQLDataUpdater.UploadComplete += this.AddUpdateDeleteComplete;
                mySQLDataUpdater.Execute();
            }
            else if ((this.SelectedIndex == -1))
            {
                // For Row (X, 7) this builds "insert into activite_theme (activite_id, theme_id)
                // values ( 'X',7)".
                str = "insert into activite_theme (activite_id, theme_id) values ( ";
                str = (str 
                            + ("\'" 
                            + (EscapeSql(((ActiviteThemeRow)(this.CurrentItem)).Activite.ToString()) + "\',")));
                str = (str + (((ActiviteThemeRow)(this.CurrentItem)).Theme.ToString()));
                str = (str + ")");
                mySQLDataUpdater = new MySQLDataUpdater(Session.SessionManager.Id, str);
                mySQLDataUpdater.UploadComplete += AddUpdateDeleteComplete;
                mySQLDataUpdater.Execute();
            }
        }

        public override void Add()
        {
            // Through SyncCurrent this clears Row, so the caller fills in the new values and then
            // calls Update to insert them.
            this.SelectedIndex = -1;
        }

        public override void Next()
        {
            if ((this.SelectedIndex < (this.Count - 1)))
            {
                this.SelectedIndex = (this.SelectedIndex + 1);
            }
            else
            {
                // Stays on the last row at the end. On an empty set it moves to -1.
                this.SelectedIndex = (this.Count - 1);
            }
        }

        public override void Initialize(DataLoadedEvent dataevent)
        {
            // Load uses this loader, so calling Load before Initialize throws
            // NullReferenceException.
            this.fLoader = new ActiviteThemeDatasetLoader();
            this.fLoader.DataLoaded = dataevent;
        }

        public override void Load()
        {
            string str = "select a.*, t.description theme_desc from activite_theme a, domainevaleur t where a.theme_id = t.id";
            // An empty Filter loads every link. A null Filter is not "", and concatenating the
            // null that EscapeSql returns adds the condition activite_id = ''.
            if (fFilter != "")
                str = str + " and activite_id = '" + EscapeSql(fFilter) + "'";
            this.fLoader.LoadData(this, "activite_theme", str);
        }

        public override void SetGrid(RadGridView grid)
        {

        }

        private static string EscapeSql(string value)
        {
            if ((value == null))
            {
                return value;
            }
            // Doubles backslashes and single quotes, so O'Brien\ becomes O''Brien\\.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
        
        private IEnumerable<ActiviteThemeRow> fItems;
        
        private ActiviteThemeDatasetLoader fLoader;
        
        private ActiviteThemeRow fRow;
        
        private int fSelectedIndex;
        
        private Action<string> fAddUpdateDeleteComplete;

        private int fPageSize;

        /// <summary>
        /// Starts at -1, unlike fSelectedIndex, which starts at 0.
        /// </summary>
        private int _pageIndex = -1;

        /// <summary>
        /// An empty string means Load applies no activite_id condition.
        /// </summary>
        private string fFilter = "";

        private string fRangeFilter = "";

    }
}
