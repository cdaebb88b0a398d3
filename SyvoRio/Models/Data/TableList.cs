/*
 * Builds, once in the constructor, the list of tables offered to the current session, choosing
 * rows from Session.SessionManager's admin flag and person type. Each TableListRow pairs a display
 * label with a table name and a filter string, and several rows share one table name and differ
 * only by filter, such as domainevaleur with filters 1, 7 and 8. FindTable returns the position of
 * the first row with a given table name, or -1. Because the session is read only at construction,
 * a later change of role does not alter a list already built.
 */
using System.Collections.Generic;

using System.ComponentModel;

namespace SyvoRio.Models.Data
{
    public class TableList : List<TableListRow>
    {
        #region constructor
        /// <summary>
        /// A TableType other than Information or Activity leaves the list empty.
        /// </summary>
        public TableList(TableType t)
        {
            if (t == TableType.Information) AddInformationTables();
            else if (t == TableType.Activity) AddActivityTables();
        }
        #endregion
        #region public methods
        /// <summary>
        /// Matches on TableName alone with exact, case-sensitive equality and returns the first
        /// hit, so rows sharing a table name cannot be told apart: in an admin's information list
        /// "domainevaleur" gives 0 (Types de personnes) although Fréquences and Types de suivi use
        /// it too. An empty list or no match gives -1.
        /// </summary>
        public int FindTable(string tablename)
        {
            for (int i = 0; i <= this.Count - 1; i++)
            {
                if (this[i].TableName == tablename)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
        #region private methods
        /// <summary>
        /// The order of Add calls fixes each row's index, which FindTable returns. For a non-admin
        /// Parent only Enfants, Formations and Parents are added, giving three rows; an admin gets
        /// up to ten.
        /// </summary>
        private void AddInformationTables()
        {
            TableListRow TL;
            if (Session.SessionManager.IsAdmin)
            {
                TL = new TableListRow();
                TL.Description = "Types de personnes";
				TL.TableName = "domainevaleur";
                TL.Filter = "1";
                this.Add(TL);
                TL = new TableListRow();
                TL.Description = "Fréquences";
				TL.TableName = "domainevaleur";
                TL.Filter = "7";
                this.Add(TL);
                TL = new TableListRow();
                TL.Description = "Types de suivi";
				TL.TableName = "domainevaleur";
                TL.Filter = "8";
                this.Add(TL);
            }
			// AdminBC users get Milieux familiaux and Administrateurs but none of the admin-only
			// domainevaleur rows or Bureaux coordonnateurs.
			if (Session.SessionManager.IsAdmin || Session.SessionManager.TypePersonne == (int)PersonneType.AdminBC)
			{
				TL = new TableListRow();
				TL.Description = "Milieux familiaux";
				TL.TableName = "milieu_familial";
				TL.Filter = "";
				this.Add(TL);
			}
			TL = new TableListRow();
            TL.Description = "Enfants";
			TL.TableName = "enfant";
            TL.Filter = "";
            this.Add(TL);
            TL = new TableListRow();
            TL.Description = "Formations";
			TL.TableName = "formation";
            TL.Filter = "";
            this.Add(TL);
			// Éducatrices, Parents and Administrateurs all use table personne and differ only by
			// Filter ("2", "1", "3").
			if (Session.SessionManager.TypePersonne != (int)PersonneType.Parent)
			{
				TL = new TableListRow();
				TL.Description = "Éducatrices";
				TL.TableName = "personne";
				TL.Filter = "2";
				this.Add(TL);
			}
			TL = new TableListRow();
            TL.Description = "Parents";
			TL.TableName = "personne";
            TL.Filter = "1";
            this.Add(TL);
			if (Session.SessionManager.IsAdmin || Session.SessionManager.TypePersonne == (int)PersonneType.AdminBC)
			{
				TL = new TableListRow();
				TL.Description = "Administrateurs";
				TL.TableName = "personne";
				TL.Filter = "3";
				this.Add(TL);
			}
            if (Session.SessionManager.IsAdmin)
            {
                TL = new TableListRow();
                TL.Description = "Bureaux coordonnateurs";
				TL.TableName = "bureau_coord";
                TL.Filter = "";
                this.Add(TL);
            }
        }
        /// <summary>
        /// Admins get four domainevaleur rows (filters 2, 3, 4, 6); any non-Parent gets Activités
        /// and Thèmes, the latter also domainevaleur with filter 5. A non-admin Parent ends with an
        /// empty list.
        /// </summary>
        private void AddActivityTables()
        {
            TableListRow TL;
            if (Session.SessionManager.IsAdmin)
            {
                TL = new TableListRow();
                TL.Description = "Types d'activités";
				TL.TableName = "domainevaleur";
                TL.Filter = "2";
                this.Add(TL);
                TL = new TableListRow();
                TL.Description = "Groupes d'âge";
				TL.TableName = "domainevaleur";
                TL.Filter = "3";
                this.Add(TL);
                TL = new TableListRow();
                TL.Description = "Saisons";
				TL.TableName = "domainevaleur";
                TL.Filter = "4";
                this.Add(TL);
                TL = new TableListRow();
                TL.Description = "Unités de mesure";
				TL.TableName = "domainevaleur";
                TL.Filter = "6";
                this.Add(TL);
            }
			if (Session.SessionManager.TypePersonne != (int)PersonneType.Parent)
			{
				TL = new TableListRow();
				TL.Description = "Activités";
				TL.TableName = "activite";
				TL.Filter = "";
				this.Add(TL);
				TL = new TableListRow();
				TL.Description = "Thèmes";
				TL.TableName = "domainevaleur";
				TL.Filter = "5";
				this.Add(TL);
			}
        }
        #endregion
    }
    /// <summary>
    /// Every setter raises PropertyChanged on each assignment, even when the value does not change.
    /// </summary>
    public class TableListRow : INotifyPropertyChanged
    {
        #region members declaration

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (null != PropertyChanged) PropertyChanged(this, e);
        }
        private string fTableName;
        private string fDescription;
        private string fFilter;

        #endregion
        #region public Properties

        public string TableName
        {
            get { return fTableName; }
            set
            {
                fTableName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TableName"));
            }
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
        public string Filter
        {
            get { return fFilter; }
            set
            {
                fFilter = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Filter"));
            }
        }
        #endregion
    }
}
