/*
 * Two list-backed datasets hold loaded rows, track a selected index and mirror the selected row
 * into one reusable Row object, which CurrentItem returns. Navigation (Next, Prior, FindRow, Add)
 * goes through the SelectedIndex setter, which copies the chosen row's fields into Row. Index -1
 * instead fills Row with blank values, so the next Update inserts rather than updates. Update and
 * Delete build SQL text from Row and run it through MySQLDataUpdater, adding
 * AddUpdateDeleteComplete to its UploadComplete. Initialize must run before Load, because Load
 * uses the loader that Initialize creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;
using Telerik.Windows;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace SyvoRio.Models.Data
{
    public class DomaineValeurDataset : Dataset
    {
        /// <summary>
        /// Loaded rows. Every member that reads them casts back to
        /// IEnumerable&lt;DomaineValeurOldRow&gt;.
        /// </summary>
        private IEnumerable fItems;
        
        /// <summary>
        /// Either a domain number or a raw SQL condition for Load. Update also reads it as the
        /// domain for an inserted row.
        /// </summary>
        private string fFilter;
        private DomaineValeurLoader fLoader;
        /// <summary>
        /// The one Row instance reused for every selection. Bindings to CurrentItem therefore keep
        /// seeing the same object.
        /// </summary>
        private DomaineValeurOldRow fRow;
        /// <summary>
        /// A value of -1 means a new, unsaved row is being edited. The field starts at 0.
        /// </summary>
        private int fSelectedIndex;

        private Action<String> _addUpdateDeleteComplete;
        public override Action<String> AddUpdateDeleteComplete
        {
            get { return _addUpdateDeleteComplete; }
            set { _addUpdateDeleteComplete = value; }
        }


        public override System.Collections.IEnumerable Items
        {
            get
            {
                return fItems;
            }
            set
            {
                 // The explicit cast throws InvalidCastException if the sequence is not of
                 // DomaineValeurOldRow, but a null value passes it.
                 fItems = (IEnumerable<DomaineValeurOldRow>)value;
            }

        }
        private int _pageIndex = -1;
        public override int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }
        private int _pageSize;
        public override int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }
        public override int Count
        {
            get 
            { 
                // Count() walks the whole sequence on every call and throws ArgumentNullException
                // while fItems is null.
                return ((IEnumerable<DomaineValeurOldRow>)fItems).Count();
            }
        }
        public override bool Bof
        {
            get 
            {
                // At index -1, for a new row, Bof is false.
                return fSelectedIndex == 0;
            }
        }
        public override bool Eof
        {
            get 
            {
                // With an empty list the left side is -1, so Eof is true while a new row is being
                // edited.
                return (((IEnumerable<DomaineValeurOldRow>)fItems).Count() - 1) == fSelectedIndex;               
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
        public DomaineValeurOldRow Row
        {
            get 
            {
                // The row is created lazily on first access, and the same instance is returned
                // afterwards.
                if (fRow == null)
                {
                    fRow = new DomaineValeurOldRow();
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
                // The setter runs SyncCurrent even when the value is unchanged, so Row is always
                // recopied from the list.
                fSelectedIndex = value;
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

        private string fRangeFilter = "";
        private void SyncCurrent()
        {
            // Fields are copied one by one into the shared Row rather than replacing it, so
            // holders of Row see the new values. An index past the end makes ElementAt throw
            // ArgumentOutOfRangeException. Domaine is not copied from the list row.
            if (fSelectedIndex >= 0)
            {
                Row.id = ((IEnumerable<DomaineValeurOldRow>)fItems).ElementAt(fSelectedIndex).id;
                Row.Description = ((IEnumerable<DomaineValeurOldRow>)fItems).ElementAt(fSelectedIndex).Description;
                Row.Color = ((IEnumerable<DomaineValeurOldRow>)fItems).ElementAt(fSelectedIndex).Color;
                Row.Type = ((IEnumerable<DomaineValeurOldRow>)fItems).ElementAt(fSelectedIndex).Type;
            }
            else
            {
                // For a new row, id and Domaine keep the values from the previous selection. The
                // insert in Update does not use id.
                Row.Description = "";
                Row.Color="";
                Row.Type = 0;
            }
        }
        public override IEnumerable GetFilteredItems(object filter)
        {
            if (filter != null && filter is StandardFilters)
            {
                IEnumerable<DomaineValeurOldRow> rows = (IEnumerable<DomaineValeurOldRow>)fItems;
                var f = (StandardFilters)filter;
                // The match is a case-insensitive substring search on Description. Example: Text
                // "rou" keeps "Rouge". An empty Text returns every row.
                if (f.Text != "") rows = rows.Where(a => a.Description.ToUpper().IndexOf(f.Text.ToUpper())>=0);
                return rows;
            }
            else return fItems;
        }

        public override bool FindRow(object row)
        {
            // The first row whose id equals the given row's id becomes selected, which copies its
            // fields into Row. When nothing matches, the selection is left as it was.
            DomaineValeurOldRow hr = (DomaineValeurOldRow)row;
            for(int i =0;i<=((IEnumerable<DomaineValeurOldRow>)fItems).Count() - 1;i++)
            {
                if (((IEnumerable<DomaineValeurOldRow>)fItems).ElementAt(i).id == hr.id)
                {
                    SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }
        public override void Prior()
        {
            // At index 0 or -1 this yields Math.Min(0, Count - 1). Example: with 3 rows that is 0;
            // with none it is -1, which blanks Row instead of reading a missing element.
            if (SelectedIndex > 0) SelectedIndex -= 1;
            else 
                SelectedIndex = Math.Min(0, Count - 1);
        }

        public override void Delete()
        {
            if (SelectedIndex >= 0)
            {
                string se;
                // The id comes from Row, the current selection, so a row must be selected first.
                se = "delete from domainevaleur where id =" + ((DomaineValeurOldRow)CurrentItem).id.ToString();

                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, se);
                // Handlers are added in this order: the caller's callback, then the session
                // refresh.
                updater.UploadComplete += AddUpdateDeleteComplete;
                updater.UploadComplete += RefreshInfo;
                updater.Execute();
            }
 
        }
        /// <summary>
        /// The row argument is not used; the values come from CurrentItem. Index -1 inserts, a
        /// non-negative index updates, and any other negative index does nothing.
        /// </summary>
        public override void Update(object row)
        {
            if (SelectedIndex >= 0)
            {
                String sq;
                sq = "update domainevaleur set ";
                // Text columns are quoted and escaped with ToMySqlEscapeString. Numeric columns
                // are written with ToString.
                sq = sq + "description = '" + ((DomaineValeurOldRow)CurrentItem).Description.ToMySqlEscapeString() + "',";
                sq = sq + "color = '" + ((DomaineValeurOldRow)CurrentItem).Color.ToMySqlEscapeString() + "',";
                sq = sq + "type = " + ((DomaineValeurOldRow)CurrentItem).Type.ToString();
                sq = sq + " where id =" + ((DomaineValeurOldRow)CurrentItem).id.ToString();
                
                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, sq);
                updater.UploadComplete += AddUpdateDeleteComplete;
                updater.UploadComplete += RefreshInfo;
                updater.Execute();
             
            }
            else if (SelectedIndex == -1)
            {
                int domaine;
                // A numeric filter sets the new row's domain. Otherwise Row keeps whatever Domaine
                // it already had.
                if (Int32.TryParse(fFilter, out domaine))
                    ((DomaineValeurOldRow)CurrentItem).Domaine = domaine;
                string s;
                s = "insert into domainevaleur (description, color,type, domaine, bc_id) values ( ";
                s = s + "'" + ((DomaineValeurOldRow)CurrentItem).Description.ToMySqlEscapeString() + "',";
                s = s + "'" + ((DomaineValeurOldRow)CurrentItem).Color.ToMySqlEscapeString() + "',";
                s = s + ((DomaineValeurOldRow)CurrentItem).Type.ToString() + ",";               
                s = s + ((DomaineValeurOldRow)CurrentItem).Domaine.ToString() + ",";
                // The new row is tagged with the session's BC value, which is the column Load
                // filters on.
                s += Session.SessionManager.BC.ToString();

                s += ")";

                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, s);
                updater.UploadComplete +=  AddUpdateDeleteComplete;
                updater.UploadComplete += RefreshInfo;
                updater.Execute();
            }
  
        }
        private void RefreshInfo(string r)
        {
            // The result string is ignored; each completed write triggers the refresh.
            Session.SessionManager.RefreshDVInfo();
        }
        public override void Add()
        {
            // Index -1 makes SyncCurrent blank Row, so the next Update call inserts.
            SelectedIndex = -1;

        }
        public override void Next()
        {
             // The index is clamped to the last row, or to -1 when the list is empty.
             if (SelectedIndex < (Count - 1)) SelectedIndex += 1;
                else SelectedIndex = Count - 1;
  
        }
        public override void Initialize(DataLoadedEvent dataevent)
        {
            // The loader receives the event to raise when data has loaded. Load fails if this has
            // not run.
            fLoader = new DomaineValeurLoader();
            fLoader.DataLoaded = dataevent;
        }
        /// <summary>
        /// This bc_id filter is used only once. Load(int) sets it, and Load resets it to -1 after
        /// building the query, so a plain Load() filters on bc_id = -1.
        /// </summary>
        private int bc_filter = -1;
        public void Load(int bc_id)
        {
            bc_filter = bc_id;
            Load();
        }
        public override void Load()
        {
            string s;
            s = "select * from domainevaleur  ";
            // A numeric filter selects one domain plus the row with id -1. The value 200 expands
            // to a fixed list of five codes. A non-numeric filter is inserted as a raw condition.
            if (!String.IsNullOrEmpty(fFilter))
            {
                int domaine;
                if (Int32.TryParse(fFilter, out domaine))
                {
                    if (domaine != 200)
                        s = s + " where ( (domaine = " + fFilter + ") or (id = -1))";
                    else
                        s = s + " where ( (domaine in (200,211,203,202,210)) or (id = -1))";
                }
                else
                    s = s + " where ( " + fFilter + ")";
            }
            // Example: fFilter "5" and Load(7) give "select * from domainevaleur   where (
            // (domaine = 5) or (id = -1)) and bc_id = 7 order by description". An empty filter
            // gives "... where bc_id = ...".
            s = s + (String.IsNullOrEmpty(fFilter) ? " where" : " and") + " bc_id = " + bc_filter.ToString();
            s += " order by description";
             bc_filter = -1;
             // The dataset itself and the table name are passed to the loader along with the
             // query.
             fLoader.LoadData(this, "domainevaleur", s);
        }
        public override void SetGrid(RadGridView grid)
        {
            // A star-width Description column takes the remaining width, next to a fixed
            // 100-pixel, read-only color column with an empty header.
            GridViewDataColumn descriptionColumn = new GridViewDataColumn();
            descriptionColumn.Header = DomaineValeurStrings.DescriptionLabel;
            descriptionColumn.Width = new GridViewLength(1, GridViewLengthUnitType.Star);
            descriptionColumn.DataMemberBinding = new Binding("Description");
            descriptionColumn.HeaderCellStyle = (Style)Application.Current.Resources["GridViewHeaderCellWhiteStyle"];
            grid.Columns.Add(descriptionColumn);

            RadColorPickerColumn c = new RadColorPickerColumn();
            c.Header = "";
            c.IsReadOnly = true;
            
            c.Width = new GridViewLength(100);
            c.DataMemberBinding = new Binding("Color");
            c.HeaderCellStyle = (Style)Application.Current.Resources["GridViewHeaderCellWhiteStyle"];
            grid.Columns.Add(c);
        }


    }
    /// <summary>
    /// Setters of Description, Color, Domaine and Type raise PropertyChanged even when the value is
    /// unchanged. The id setter raises nothing.
    /// </summary>
    public class DomaineValeurOldRow: INotifyPropertyChanged
    {
        private string fDescription;
        private string fColor;
        private int fDomaine;
        private int fType;
        private int fid;
        public int id { get { return fid; } set { fid = value; } } 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers, the event is null and the call does nothing.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                fDescription = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Description"));
            }
        }
        public string Color
        {
            get
            {
                return fColor;
            }
            set
            {
                fColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Color"));
            }
        }
        public int Domaine
        {
            get
            {
                return fDomaine;
            }
            set
            {
                fDomaine = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Domaine"));
            }
        }
        public int Type
        {
            get
            {
                return fType;
            }
            set
            {
                fType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Type"));
            }
        }

    }
    /// <summary>
    /// This follows the same pattern as the domain-value dataset, with id as a string. New rows get
    /// a fresh GUID on the client, and Load picks sent, received or archived mail depending on
    /// Filter.
    /// </summary>
    public class EmailDataset : Dataset
    {
        /// <summary>
        /// Loaded rows, read back as IEnumerable&lt;EmailOldRow&gt;.
        /// </summary>
        private IEnumerable fItems;
        private EmailDatasetLoader fLoader;
        /// <summary>
        /// The one reusable row returned by CurrentItem.
        /// </summary>
        private EmailOldRow fRow;
        /// <summary>
        /// A value of -1 means a new message is being composed.
        /// </summary>
        private int fSelectedIndex;

        private Action<String> _addUpdateDeleteComplete;
        public override Action<String> AddUpdateDeleteComplete
        {
            get { return _addUpdateDeleteComplete; }
            set { _addUpdateDeleteComplete = value; }
        }


        public override System.Collections.IEnumerable Items
        {
            get
            {
                return fItems;
            }
            set
            {
                fItems = (IEnumerable<EmailOldRow>)value;
            }

        }
        private int _pageIndex = -1;
        public override int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }
        private int _pageSize;
        public override int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }
        public override int Count
        {
            get
            {
                return ((IEnumerable<EmailOldRow>)fItems).Count();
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
                // With an empty list the left side is -1, so Eof is true for a new message.
                return (((IEnumerable<EmailOldRow>)fItems).Count() - 1) == fSelectedIndex;
            }
        }

        public EmailOldRow Row
        {
            get
            {
                if (fRow == null)
                {
                    fRow = new EmailOldRow();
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
        /// Unlike the domain-value dataset, the filter starts as "" rather than null.
        /// </summary>
        private string fFilter="";
        private string fRangeFilter = "";
        private void SyncCurrent()
        {
            // An index past the end makes ElementAt throw ArgumentOutOfRangeException.
            if (fSelectedIndex >= 0)
            {
                Row.id = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).id ;
                Row.Personne = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).Personne ;
                Row.Expediteur = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).Expediteur ;
                Row.ExpediteurNom = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).ExpediteurNom;
                Row.ExpediteurPrenom = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).ExpediteurPrenom ;
                Row.Message = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).Message ;
                Row.Statut = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).Statut;
                Row.Sujet = ((IEnumerable<EmailOldRow>)fItems).ElementAt(fSelectedIndex).Sujet;


            }
            else
            {
                // A new message has the session user as both Personne and Expediteur.
                Row.Personne = Session.SessionManager.Id;
                Row.Expediteur = Session.SessionManager.Id;
                Row.ExpediteurNom = "";
                Row.ExpediteurPrenom = "";
                Row.Message = "";
                Row.Statut = 0;
                Row.Sujet = "";
                // Each call with index -1 makes a new GUID. Repeating Add therefore changes the id
                // that Update's insert will send.
                Row.id = Guid.NewGuid().ToString();
            }
        }
        public override IEnumerable GetFilteredItems(object filter)
        {
            if (filter != null && filter is StandardFilters)
            {
                IEnumerable<EmailOldRow> rows = (IEnumerable<EmailOldRow>)fItems;
                var f = (StandardFilters)filter;
                // This is a case-insensitive substring search on Message only. An empty Text
                // returns all rows.
                if (f.Text != "") rows = rows.Where(a => a.Message.ToUpper().IndexOf(f.Text.ToUpper()) >= 0);
                return rows;
            }
            else return fItems;
        }
        /// <summary>
        /// Every field except id is copied into a new object, so the copy carries the id a new
        /// EmailOldRow starts with.
        /// </summary>
        public EmailOldRow CopyRow()
        {
            EmailOldRow r = new EmailOldRow();
            r.Personne = Row.Personne;
            r.Expediteur = Row.Expediteur;
            r.ExpediteurNom = Row.ExpediteurNom;
            r.ExpediteurPrenom = Row.ExpediteurPrenom;
            r.Message = Row.Message;
            r.Statut = Row.Statut;
            r.Sujet = Row.Sujet;
            return r;
        }
        /// <summary>
        /// After selecting the matching row, its values are also written into the passed-in row, so
        /// the caller's object ends up matching the list entry.
        /// </summary>
        public override bool FindRow(object row)
        {
            EmailOldRow hr = (EmailOldRow)row;
            for (int i = 0; i <= ((IEnumerable<EmailOldRow>)fItems).Count() - 1; i++)
            {
                if (((IEnumerable<EmailOldRow>)fItems).ElementAt(i).id == hr.id)
                {
                    SelectedIndex = i;
                    // Row was just filled from the list row, so these assignments copy the list
                    // values into hr.
                    hr.Personne = Row.Personne;
                    hr.Expediteur = Row.Expediteur;
                    hr.ExpediteurNom = Row.ExpediteurNom;
                    hr.ExpediteurPrenom = Row.ExpediteurPrenom;
                    hr.Message = Row.Message;
                    hr.Statut = Row.Statut;
                    hr.Sujet = Row.Sujet;
                    return true;
                }
            }
            return false;
        }
        public override void Prior()
        {
            if (SelectedIndex > 0) SelectedIndex -= 1;
            else
                SelectedIndex = Math.Min(0, Count - 1);
        }

        /// <summary>
        /// The id is quoted because it is text. Unlike the domain-value dataset, no session refresh
        /// is attached.
        /// </summary>
        public override void Delete()
        {
            if (SelectedIndex >= 0)
            {
                string se;
                se = "delete from email where id = '" + ((EmailOldRow)CurrentItem).id.ToString().ToMySqlEscapeString() + "'";

                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, se);
                updater.UploadComplete += AddUpdateDeleteComplete;
                updater.Execute();
            }

        }
        /// <summary>
        /// The row argument is not used. Index -1 inserts using Row's client-made id, a
        /// non-negative index updates by id, and other negative values do nothing.
        /// </summary>
        public override void Update(object row)
        {
            if (SelectedIndex >= 0)
            {
                String sq;
                sq = "update email set ";
                sq = sq + "message = '" + ((EmailOldRow)CurrentItem).Message.ToMySqlEscapeString() + "',";
                // The person ids are written as quoted strings.
                sq = sq + "personne_id = '" + ((EmailOldRow)CurrentItem).Personne.ToString() + "',";
                sq = sq + "sujet = '" + ((EmailOldRow)CurrentItem).Sujet.ToMySqlEscapeString() + "',";
                sq = sq + "expediteur_id = '" + ((EmailOldRow)CurrentItem).Expediteur.ToString() + "',";
                sq = sq + "statut = " + ((EmailOldRow)CurrentItem).Statut.ToString();

                sq = sq + " where id = '" + ((EmailOldRow)CurrentItem).id.ToString() + "'";

                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, sq);
                updater.UploadComplete += AddUpdateDeleteComplete;
                updater.Execute();

            }
            else if (SelectedIndex == -1)
            {
                string s;
                // The id is sent with the insert, so Delete and Update can later find the row by
                // that same GUID.
                s = "insert into email (id, message,  personne_id,sujet,  expediteur_id, statut) values ( ";
                s = s + "'" + ((EmailOldRow)CurrentItem).id.ToMySqlEscapeString() + "',";
                s = s + "'" + ((EmailOldRow)CurrentItem).Message.ToMySqlEscapeString() + "',";
                s = s + "'" + ((EmailOldRow)CurrentItem).Personne.ToString() + "',";
                s = s + "'" + ((EmailOldRow)CurrentItem).Sujet.ToMySqlEscapeString() + "',";
                s = s + "'" + ((EmailOldRow)CurrentItem).Expediteur.ToString() + "',";
                s += ((EmailOldRow)CurrentItem).Statut.ToString();

                s += ")";

                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, s);
                updater.UploadComplete += AddUpdateDeleteComplete;
                updater.Execute();
            }

        }
        public override void Add()
        {
            SelectedIndex = -1;

        }
        public override void Next()
        {
            if (SelectedIndex < (Count - 1)) SelectedIndex += 1;
            else SelectedIndex = Count - 1;

        }
        public override void Initialize(DataLoadedEvent dataevent)
        {
            fLoader = new EmailDatasetLoader();
            fLoader.DataLoaded = dataevent;
        }
        /// <summary>
        /// This sets statut to 2 in the recipient entry for the session user and this message. No
        /// completion handler is attached.
        /// </summary>
        public void ArchiveMail(EmailOldRow r)
        {
            string s;
            s = "update destinataire set statut = 2 where personne_id = '" + Session.SessionManager.Id.ToString() + "'";
            s = s + " and email_id = '" + (r.id == null ? r.id : r.id.ToMySqlEscapeString()) + "'";
            MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, s);
            updater.Execute();
        }
        /// <summary>
        /// Filter "1" lists mail sent by the session user, one row per recipient, and nom_ex and
        /// prenom_ex hold the recipient's names. Filters "0" and "2" list mail received by the
        /// session user, with the sender's names.
        /// </summary>
        public override void Load()
        {
            string s ="";
            if (Filter == "1")
            {
                s = s + "select e.*, ex.nom nom_ex, ex.prenom prenom_ex from email e, destinataire d, personne ex where e.id = d.email_id and d.personne_id = ex.id";
                s = s + " and e.expediteur_id = '" + Session.SessionManager.Id.ToString() + "'";
            }
            else if (Filter == "0" || Filter == "2")
            {
                s = s + "select e.*, ex.nom nom_ex, ex.prenom prenom_ex from email e, personne ex where e.expediteur_id = ex.id";
                s = s + " and exists ( select 1 from destinataire d where d.email_id = e.id and d.personne_id = '" + Session.SessionManager.Id.ToString() + "'";
                // Filter "0" excludes recipient entries with statut 2, the value ArchiveMail
                // writes. Filter "2" keeps only those entries.
                if (Filter == "0") s += " and statut <> 2";
                if (Filter == "2") s += " and statut = 2";
                s += ")";
            }

            s += " order by date desc";
            // The previous rows are dropped before the request is sent.
            fItems = null;
            fLoader.LoadData(this, "email", s);
        }
        /// <summary>
        /// No grid columns are added for this dataset.
        /// </summary>
        public override void SetGrid(RadGridView grid)
        {

        }


    }



    


}
