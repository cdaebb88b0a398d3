/*
 * Holds document records that save themselves by building SQL text, and a loader that reads them
 * back with session-based visibility rules. Update inserts a row whose id is "-1" under a new
 * Guid, or updates it otherwise. After the update completes, Refresh reloads the row by id through
 * DocumentLoader and CopyRow writes the server values back. Insert, copy and delete each set a
 * flag before running. Their completion handlers check and clear that flag, then change the shared
 * list and fire the matching event. DocumentLoader parses each XML "data" element into a
 * DocumentRow that shares the list passed to DataLoaded.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data {
	#region Row

	public class DocumentRow : Row {

		private DocumentRowAddedEvent fRowAddedEvent;
		public DocumentRowAddedEvent RowAdded {
			get { return fRowAddedEvent; }
			set { fRowAddedEvent = value; }
		}

		private DocumentRowCopiedEvent fRowCopiedEvent;
		public DocumentRowCopiedEvent RowCopied {
			get { return fRowCopiedEvent; }
			set { fRowCopiedEvent = value; }
		}

		private DocumentRowDeletedEvent fRowDeletedEvent;
		public DocumentRowDeletedEvent RowDeleted {
			get { return fRowDeletedEvent; }
			set { fRowDeletedEvent = value; }
		}

		/// <summary>
		/// Set before an operation runs and cleared in its completion handler, so each event fires
		/// once per operation.
		/// </summary>
		private bool fRefreshing = false;
		private bool fRowAdded = false;
		private bool fRowDeleted = false;
		private bool fRowCopied = false;
		/// <summary>
		/// List this row belongs to: the row is added to it when an insert completes and removed
		/// from it when a delete completes. It may be null.
		/// </summary>
		private List<DocumentRow> fList;

		private string fid;
		public string id { get { return fid; } set { fid = value; } }

		public DocumentRow This { get { return this; } }

		public bool Refreshing {
			get { return fRefreshing; }
			set { fRefreshing = value; }
		}

		/// <summary>
		/// True for the scope the constructor gives admins (BC -1, MF "-1"). These are also the
		/// only rows the loader's admin filter selects.
		/// </summary>
		public bool IsSyvorio {
			get { return fBC == -1 && fMF == "-1"; }
		}

		public Visibility IsSyvorioVisible {
			get {
				if (IsSyvorio)
					return Visibility.Visible;
				else
					return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Doubles backslashes and single quotes for use inside quoted SQL literals: a'b\c becomes
		/// a''b\\c. A null stays null, and concatenating null yields an empty string, so the SQL
		/// gets ''.
		/// </summary>
		internal static string EscapeSql(string value) {
			if (value == null)
				return value;
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		/// <summary>
		/// Saves automatically whenever the base class reports a content change while Modified is
		/// set.
		/// </summary>
		protected override void ContentStateChanged() {
			if (Modified)
				Update();
		}

		/// <summary>
		/// The id "-1" marks the row as unsaved so Update inserts it. Categorie -1 is one of the
		/// values the loader excludes, so a row saved with that value is not found again by
		/// Refresh.
		/// </summary>
		public DocumentRow(List<DocumentRow> list)
			: base() {
			fList = list;
			id = "-1";
			if (Session.SessionManager.IsAdmin) {
				BC = -1;
				MF = "-1";
			} else {
				BC = Session.SessionManager.BC;
				MF = Session.SessionManager.MF;
			}
			Personne = "-1";
			Usager = Session.SessionManager.Id;
			FileName = "";
			Size = "0";
			Type = "docx";
			Description = "";
			Date = DateTime.Now;
			Categorie = -1;
		}

		private string fMF;
		public string MF {
			get { return fMF; }
			set {
				fMF = value;
				OnNotify(() => MF);
			}
		}

		private string fPersonne;
		public string Personne {
			get { return fPersonne; }
			set {
				fPersonne = value;
				OnNotify(() => Personne);
			}
		}

		private string fUsager;
		public string Usager {
			get { return fUsager; }
			set {
				fUsager = value;
				OnNotify(() => Usager);
			}
		}

		private int fBC;
		public int BC {
			get { return fBC; }
			set {
				fBC = value;
				OnNotify(() => BC);
			}
		}

		private string fFileName;
		public string FileName {
			get { return fFileName; }
			set {
				// Old errors are cleared before assigning so the required-field check reflects
				// only the new value.
				ClearErrors(() => FileName);
				fFileName = value;
				RequiredFieldEmpty(() => FileName, value, ErrorResources.MandatoryField);
				OnNotify(() => FileName);
			}
		}

		private string fSize;
		public string Size {
			get { return fSize; }
			set {
				fSize = value;
				OnNotify(() => Size);
			}
		}

		private int fCategorie;
		public int Categorie {
			get { return fCategorie; }
			set {
				ClearErrors(() => Categorie);
				fCategorie = value;
				RequiredFieldEmpty(() => Categorie, value, ErrorResources.MandatoryField);
				OnNotify(() => Categorie);
			}
		}

		private string fCategorieDesc;
		public string CategorieDesc {
			get { return fCategorieDesc; }
			set {
				fCategorieDesc = value;
				OnNotify(() => CategorieDesc);
			}
		}

		private DateTime fDate;
		public DateTime Date {
			get { return fDate; }
			set {
				fDate = value;
				OnNotify(() => Date);
			}
		}

		private string fType;
		public string Type {
			get { return fType; }
			set {
				fType = value;
				OnNotify(() => Type);
			}
		}

		private string fDescription;
		public string Description {
			get { return fDescription; }
			set {
				fDescription = value;
				OnNotify(() => Description);
			}
		}

		/// <summary>
		/// Duplicates the stored row on the server through insert-select. The copy gets a new Guid,
		/// " - Copie" appended to its file name, the current time, and the session's scope and
		/// user. The file column is copied as is. Refresh afterwards reloads this row's own id, not
		/// the copy's.
		/// </summary>
		public void Copy() {

			Date = DateTime.Now;
			string mf = "-1";
			int bc = -1;
			if (!Session.SessionManager.IsAdmin) {
				mf = Session.SessionManager.MF;
				bc = Session.SessionManager.BC;
			}

			string SQL = "insert into documents (file, id, file_name, size, type, description, date, mf_id, personne_id, bc_id, usager_id, categorie_id)";
			// The format gives minute precision. Quoting ':' makes it a literal colon instead of
			// the culture's time separator.
			SQL += " select file, '" + Guid.NewGuid().ToString() + "', concat(file_name, ' - Copie'), size, type, description, '" +
				Date.ToString("yyyy-MM-dd HH\':\'mm") + "', '" + EscapeSql(mf) + "', personne_id, '" + bc.ToString() + "','" + EscapeSql(Session.SessionManager.Id) + "', categorie_id";
			SQL += " from documents where id = '" + EscapeSql(id) + "'";
			fRowCopied = true;

			MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, SQL);
			updater.UploadComplete += new System.Action<string>(Copy_UploadComplete);
			updater.Execute();
		}

		public void Update() {

			string SQL;
			// "-1" is the unsaved marker set by the constructor, and it chooses between update and
			// insert.
			if (id != "-1") {
				Date = DateTime.Now;
				SQL = "update documents set ";
				SQL += "file_name = '" + EscapeSql(FileName) + "',";
				SQL += "size = '" + EscapeSql(Size) + "',";
				SQL += "type = '" + EscapeSql(Type) + "',";
				SQL += "description = '" + EscapeSql(Description) + "',";
				SQL += "date = '" + Date.ToString("yyyy-MM-dd HH\':\'mm") + "',";
				SQL += "mf_id = '" + EscapeSql(MF) + "',";
				SQL += "personne_id = '" + EscapeSql(Personne) + "',";
				// BC and Categorie are ints, so they go in unquoted.
				SQL += "bc_id = " + BC.ToString() + ",";
				SQL += "usager_id = '" + EscapeSql(Usager) + "',";
				SQL += "categorie_id = " + Categorie.ToString();
				SQL += " where id = '" + EscapeSql(id) + "'";

				MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, SQL);
				updater.UploadComplete += new System.Action<string>(Update_UploadComplete);
				updater.Execute();
			} else {
				Date = DateTime.Now;
				// The new id is assigned before the insert runs, so the Refresh in the completion
				// handler looks up the inserted row.
				id = Guid.NewGuid().ToString();
				SQL = "insert into documents (id, file_name, size, type, description, date, mf_id, personne_id, bc_id, usager_id,categorie_id) values ( ";
				SQL += "'" + EscapeSql(id) + "',";
				SQL += "'" + EscapeSql(FileName) + "',";
				SQL += "'" + EscapeSql(Size) + "',";
				SQL += "'" + EscapeSql(Type) + "',";
				SQL += "'" + EscapeSql(Description) + "',";
				SQL += "'" + Date.ToString("yyyy-MM-dd HH\':\'mm") + "',";
				SQL += "'" + EscapeSql(MF) + "',";
				SQL += "'" + EscapeSql(Personne) + "',";
				SQL += BC.ToString() + ",";
				SQL += "'" + EscapeSql(Usager) + "',";
				SQL += Categorie.ToString();
				SQL += ")";
				fRowAdded = true;
				MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, SQL);
				updater.UploadComplete += new System.Action<string>(Update_UploadComplete);
				updater.Execute();
			}
		}

		/// <summary>
		/// Runs after both updates and inserts. Only an insert, seen through fRowAdded, adds the
		/// row to the list and raises RowAdded.
		/// </summary>
		private void Update_UploadComplete(string r) {
			Refresh();
			if (fRowAdded) {
				fRowAdded = false;
				if (fList != null)
					fList.Add(this);
				if (fRowAddedEvent != null)
					fRowAddedEvent(this);
			}
		}

		private void Copy_UploadComplete(string r) {
			Refresh();
			if (fRowCopied) {
				fRowCopied = false;
				if (fRowCopiedEvent != null)
					fRowCopiedEvent(this);
			}
		}

		/// <summary>
		/// Refreshing stays true until Select_UploadComplete receives the loader's result.
		/// </summary>
		public void Refresh() {
			fRefreshing = true;
			DocumentLoader loader = new DocumentLoader();
			loader.DataLoaded += new DataLoadedDocumentsEvent(Select_UploadComplete);
			loader.LoadData("d.id = '" + EscapeSql(id) + "'");
		}

		/// <summary>
		/// An unsaved row has nothing stored, so deleting it does nothing.
		/// </summary>
		public void Delete() {
			if (id != "-1") {
				MySQLDataUpdater updater =
					new MySQLDataUpdater(Session.SessionManager.Id, "delete from documents where id = '" + EscapeSql(id) + "'");
				updater.UploadComplete += new System.Action<string>(Delete_UploadComplete);
				fRowDeleted = true;
				updater.Execute();
			}
		}

		private void Delete_UploadComplete(string r) {
			if (fRowDeleted) {
				fRowDeleted = false;
				if (fList != null)
					fList.Remove(this);
				if (fRowDeletedEvent != null)
					fRowDeletedEvent(this);
			}
		}

		/// <summary>
		/// Fields are copied only when exactly one row matches the id. With zero or several matches
		/// the current values stay. Modified and Refreshing are cleared either way.
		/// </summary>
		private void Select_UploadComplete(List<DocumentRow> list) {
			if (list.Count == 1) {
				CopyRow(list[0], this);
			}
			Modified = false;
			fRefreshing = false;
		}

		/// <summary>
		/// Assigns through the setters, so notifications and the FileName and Categorie validation
		/// run on the destination.
		/// </summary>
		private void CopyRow(DocumentRow source, DocumentRow dest) {
			dest.FileName = source.FileName;
			dest.Size = source.Size;
			dest.Type = source.Type;
			dest.Description = source.Description;
			dest.Date = source.Date;
			dest.MF = source.MF;
			dest.Personne = source.Personne;
			dest.BC = source.BC;
			dest.Usager = source.Usager;
			dest.id = source.id;
			dest.Categorie = source.Categorie;
			dest.CategorieDesc = source.CategorieDesc;
		}
	}

	public class DocumentLoader {
		private DataLoadedDocumentsEvent fDataLoaded;
		private List<DocumentRow> fList;

		public DataLoadedDocumentsEvent DataLoaded {
			get { return fDataLoaded; }
			set { fDataLoaded = value; }
		}

		/// <summary>
		/// Joins documents to domainevaleur for the category description and skips categories -100,
		/// -200, -300, -1 and 1. The caller's filter is appended as is inside parentheses.
		/// Non-admins are narrowed by role. An AdminBC with a BC other than -1 sees that BC plus
		/// shared rows (mf '-1', bc -1), and an Educatrice sees their MF plus shared rows. A Parent
		/// gets "1 = 0", which returns nothing. Other types get no extra clause. Admins see only
		/// shared rows.
		/// </summary>
		private string SQL(string filter) {
			string SQL = "select d.file_name, d.id, d.size, d.type, d.description, d.date, d.bc_id, d.mf_id, d.usager_id, d.personne_id, d.categorie_id, c.description categorie ";
			SQL += "from documents d, domainevaleur c ";
			SQL += " where d.categorie_id not in (-100, -200, -300, -1, 1) and d.categorie_id = c.id";
			if (filter != "")
				SQL += " and ( " + filter + ")";
			if (!Session.SessionManager.IsAdmin) {
				if (Session.SessionManager.TypePersonne == (int)PersonneType.AdminBC) {
					if (Session.SessionManager.BC != -1)
						SQL += " and (( d.bc_id = " + Session.SessionManager.BC.ToString() + ") or ( d.mf_id = '-1' and d.bc_id = -1))";
				}
				if (Session.SessionManager.TypePersonne == (int)PersonneType.Educatrice) {
					SQL += " and (( d.mf_id = '" + DocumentRow.EscapeSql(Session.SessionManager.MF) + "') or ( d.mf_id = '-1' and d.bc_id = -1))";
				}
				if (Session.SessionManager.TypePersonne == (int)PersonneType.Parent) {
					SQL += " and 1 = 0";
				}
			} else
				SQL += " and d.mf_id = '-1' and d.bc_id = -1";

			return SQL;
		}

		public void LoadData(string filter = "") {
			try {
				MySQLDataAccess DataAccess = new MySQLDataAccess(Session.SessionManager.Id, "documents", SQL(filter));
				DataAccess.UploadComplete += new System.Action<string>(helper_UploadComplete);
				DataAccess.Execute();
			} catch { }
		}

		public void LoadData(CategoryDoc c) {
			try {
				string filter = "";
				// Aucune means no category filter. Any other value filters on the enum's integer
				// value.
				if (c != CategoryDoc.Aucune)
					filter = "d.categorie_id = " + Convert.ToInt32(c).ToString();
				MySQLDataAccess DataAccess = new MySQLDataAccess(Session.SessionManager.Id, "documents", SQL(filter));
				DataAccess.UploadComplete += new System.Action<string>(helper_UploadComplete);
				DataAccess.Execute();
			} catch { }
		}

		private void helper_UploadComplete(string xml) {
			try {
				XDocument xmlSource = XDocument.Parse(xml);
				List<DocumentRow> list = new List<DocumentRow>();
				List<DocumentRow> loaded = new List<DocumentRow>();
				// Each row gets loaded as its list, so later adds and deletes on these rows change
				// the list handed to DataLoaded. The query is deferred until ToList, so parse
				// errors are raised inside the try.
				IEnumerable<DocumentRow> rows = xmlSource.Descendants("data").Select(data => new DocumentRow(loaded) {
					FileName = ((string)data.Element("file_name")).Trim(),
					Size = ((string)data.Element("size")).Trim(),
					Type = ((string)data.Element("type")).Trim(),
					Description = ((string)data.Element("description")).Trim(),
					Date = data.Element("date").Value != "" ? (DateTime)data.Element("date") : DateTime.MinValue,
					MF = ((string)data.Element("mf_id")).Trim(),
					Personne = ((string)data.Element("personne_id")).Trim(),
					BC = Convert.ToInt32(((string)data.Element("bc_id")).Trim()),
					Usager = ((string)data.Element("usager_id")).Trim(),
					Categorie = Convert.ToInt32(((string)data.Element("categorie_id")).Trim()),
					CategorieDesc = ((string)data.Element("categorie")).Trim(),
					id = ((string)data.Element("id")).Trim()
				});
				list = rows.ToList<DocumentRow>();
				foreach (DocumentRow row in list) {
					// Cleared after the initializer's property sets, so each loaded row starts
					// unmodified.
					row.Modified = false;
					loaded.Add(row);
				}
				fList = loaded;
			} catch (Exception ex) {
				System.Diagnostics.Debug.WriteLine(ex);
				// On any failure listeners receive an empty list, and DataLoaded is raised in both
				// cases.
				fList = new List<DocumentRow>();
			}
			if (fDataLoaded != null)
				fDataLoaded(fList);

		}
	}
	#endregion

}
