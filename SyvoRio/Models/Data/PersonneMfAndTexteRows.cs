/*
 * Maps rows of two database tables onto editable objects that load, insert, update and delete
 * themselves through asynchronous WebCommand calls. Each row keeps its field values in a private
 * struct and holds three copies of it: the live values, the values last loaded or saved, and a
 * boxed snapshot taken by BeginEdit. Property setters write the live copy, mark the row dirty,
 * recheck that field's rules and notify. SaveAsync sends an INSERT for a Detached row and
 * otherwise an UPDATE keyed on the stored key values. While IsProcessing is set, further save and
 * delete calls return at once without running their callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;



namespace SyvoRio.Models.Data
{
	/// <summary>
	/// A row of personne_mf, whose stored key is the pair of mf_id and personne_id, as used in the
	/// DELETE and UPDATE filters.
	/// </summary>
	public class PersonneMfRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the number of columns in SelectClause, which LoadAsync reads by ordinals 0 to 5.
		/// </summary>
		public const int FieldCount = 6;
		public const string SelectClause = @"SELECT t.date_debut,t.date_fin,t.mf_id,t.note,t.personne_id,t.statut";
		/// <summary>
		/// Boxing the struct copies it, so later writes to _Current leave this snapshot unchanged;
		/// null means no edit is open.
		/// </summary>
		private object _Backup;
		private PersonneMfRecord _Current;
		/// <summary>
		/// Values as last loaded or saved; UPDATE filters on these, so a row whose key fields were
		/// edited still targets the stored record.
		/// </summary>
		private PersonneMfRecord _Original;
		private bool _BackupIsDirty;
		/// <summary>
		/// TableName carries the alias t used by SelectClause, while RealTableName is the bare name
		/// used in INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName; 
		public static string RealTableName; 
		
		/// <summary>
		/// A value type, so each assignment copies every field; this is what makes _Original and
		/// the edit snapshot independent of later edits.
		/// </summary>
		private struct PersonneMfRecord
		{
			public @DateTime? DateDebut;
			public @DateTime? DateFin;
			public string MfId;
			public string Note;
			public string PersonneId;
			public Int32 Statut;
			}
			
		static PersonneMfRow()
		{
			TableName = "personne_mf t"; 
			RealTableName = "personne_mf"; 
		}
		
		public PersonneMfRow() 
		{
			// A new empty row therefore starts with mandatory-field errors on MfId and PersonneId.
			Validate();
		}
		
		public void BeginEdit()
		{
			// A nested BeginEdit keeps the first snapshot, so CancelEdit returns to the state from
			// the outermost edit start.
			if (_Backup != null) return;
			_Backup = _Current;
			_BackupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_Backup == null)
				return;
			_Current = (PersonneMfRecord)_Backup;
			_Backup = null;
			// The dirty flag is restored with the values, so cancelling edits on a clean row
			// leaves it clean.
			IsDirty = _BackupIsDirty;
			Validate();
			// All fields were replaced at once, so a single notification with an empty name is
			// raised instead of one per property.
			OnNotify("");
		}
		
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;
			// Filters on the live key values, not on _Original, so unsaved edits to the key fields
			// change which row is deleted.
			var log = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `mf_id` = " + _Current.MfId.ToSql() + " AND `personne_id` = " + _Current.PersonneId.ToSql() };
 			log.ExecuteNonQuery(result =>
			{
				// The server error is rethrown after clearing IsProcessing, so the row can be
				// retried; RowState and the callback are left untouched on failure.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
 				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		
		public void EndEdit()
		{
			// Keeps the edited values and drops the snapshot; IsDirty is left as the setters made
			// it.
			_Backup = null;
		}
		
		protected override void OnBeginEdit()
		{
		}
		

		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}
		
		/// <summary>
		/// With no loader the query is the default column list followed by " FROM personne_mf t";
		/// Distinct turns every "SELECT" in the select text into "SELECT DISTINCT", and a non-empty
		/// loader Sql replaces the whole FROM part.
		/// </summary>
		public static void LoadAsync(Action<List<PersonneMfRow>> callback, RowLoader<PersonneMfRow> rowLoader = null)
		{
			var sql = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			sql += ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
			// The reader callback is not synchronized with the dispatcher, so the finished list is
			// handed over through Dispatcher.BeginInvoke at the end.
			var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			cmd.ExecuteReader(result => {
				var rdr = result.ReadResult();
				var list = new List<PersonneMfRow>();
				try {
					var func = rowLoader == null ? null : rowLoader.Selector;
					while (rdr.Read())
					{
						// Rows from the database are marked Inserted so that saving them issues
						// UPDATE; a custom Select must keep these six columns at ordinals 0 to 5,
						// and only the nullable columns are checked with IsDbNull.
						var row = new PersonneMfRow() { RowState = RowState.Inserted, _Current = new PersonneMfRecord {DateDebut = rdr.IsDbNull(0) ? (@DateTime?)null : rdr.GetDateTime(0), DateFin = rdr.IsDbNull(1) ? (@DateTime?)null : rdr.GetDateTime(1), MfId = rdr.GetString(2), Note = rdr.IsDbNull(3) ? null : rdr.GetString(3), PersonneId = rdr.GetString(4), Statut = rdr.GetInt32(5)}};
// The selector may read extra columns or adjust the row before the baseline snapshot is taken.
if (func != null)
								func(rdr, row);
						// Snapshot, validation and the clean flag come after the selector, so its
						// changes count as loaded state and not as edits.
						row._Original = row._Current;
						row.Validate();
						row.IsDirty = false;
						list.Add(row);
					}
				}
				finally {
					// The reader is disposed even when a row fails to read; the exception then
					// propagates and the callback is not invoked.
					if (rdr != null)
						rdr.Dispose();
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}
		
		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;			
			// A clean row and a deleted row both call back at once without sending any command.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}
			if (RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();
				return;
			}
			IsProcessing = true;
			var log = new WebCommand();
			// Example: a row loaded with mf_id 'A' and edited to 'B' is not Detached, so it gets
			// UPDATE ... SET `mf_id`='B' ... WHERE `mf_id` = 'A', because the filter uses
			// _Original.
			if (RowState == RowState.Detached)
				log.CommandText = "INSERT INTO " + RealTableName + " (`date_debut`,`date_fin`,`mf_id`,`note`,`personne_id`,`statut`) VALUES (" + _Current.DateDebut.ToSql() + "," + _Current.DateFin.ToSql() + "," + _Current.MfId.ToSql() + "," + _Current.Note.ToSql() + "," + _Current.PersonneId.ToSql() + "," + _Current.Statut.ToSql() + ")";
			else
				log.CommandText = "UPDATE " + RealTableName + " SET `date_debut`=" + _Current.DateDebut.ToSql() + ",`date_fin`=" + _Current.DateFin.ToSql() + ",`mf_id`=" + _Current.MfId.ToSql() + ",`note`=" + _Current.Note.ToSql() + ",`personne_id`=" + _Current.PersonneId.ToSql() + ",`statut`=" + _Current.Statut.ToSql() + " WHERE `mf_id` = " + _Original.MfId.ToSql() + " AND `personne_id` = " + _Original.PersonneId.ToSql() + "";
			// Struct copy of the values being sent, so edits made while the command runs are not
			// taken as the saved baseline.
			var saved = _Current;
 			log.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// After a successful insert the row is Inserted, so the next save takes the UPDATE
				// branch.
				RowState = RowState.Inserted;
				_Original = saved;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		
		/// <summary>
		/// Runs the base rules, then the same mandatory and length checks that the string setters
		/// apply field by field.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrWhiteSpace(MfId))
				AddError("MfId", ErrorResources.MandatoryField);
			if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
			if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 1000))
				AddError("Note", string.Format(ErrorResources.ContentToLong, 1000));
			if (string.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);
			if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
		}

		[Display(AutoGenerateField=false)]
		public @DateTime? DateDebut 
		{ 
			get 
			{
				return _Current.DateDebut;
			}
			set 
			{
				// Dates have no rules, so the setter only clears earlier errors for the field.
				if (_Current.DateDebut == value)
					return;
				var oldValue = _Current.DateDebut;
				_Current.DateDebut = value;
				IsDirty = true;
				ClearErrors("DateDebut");
				OnNotify("DateDebut");
			}
		}

		[Display(AutoGenerateField=false)]
		public @DateTime? DateFin 
		{ 
			get 
			{
				return _Current.DateFin;
			}
			set 
			{
				if (_Current.DateFin == value)
					return;
				var oldValue = _Current.DateFin;
				_Current.DateFin = value;
				IsDirty = true;
				ClearErrors("DateFin");
				OnNotify("DateFin");
			}
		}

		[Display(AutoGenerateField=false)]
		public string MfId 
		{ 
			get 
			{
				return _Current.MfId;
			}
			set 
			{
				// Null and "" count as equal here, so setting "" on a null field changes nothing
				// and does not mark the row dirty.
				if ((_Current.MfId ?? "") == (value ?? "")) return;
				if ((_Current.MfId == "" ? null : _Current.MfId) == (value == "" ? null : value)) return;
				var oldValue = _Current.MfId;
				_Current.MfId = value;
				IsDirty = true;
				ClearErrors("MfId");
				// Rechecks only this field, with the same rules and limits as Validate.
				if (string.IsNullOrWhiteSpace(MfId))
					AddError("MfId", ErrorResources.MandatoryField);
				if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("MfId");
			}
		}

		[Display(AutoGenerateField=false)]
		public string Note 
		{ 
			get 
			{
				return _Current.Note;
			}
			set 
			{
				if ((_Current.Note ?? "") == (value ?? "")) return;
				if ((_Current.Note == "" ? null : _Current.Note) == (value == "" ? null : value)) return;
				var oldValue = _Current.Note;
				_Current.Note = value;
				IsDirty = true;
				ClearErrors("Note");
				if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 1000))
					AddError("Note", string.Format(ErrorResources.ContentToLong, 1000));
				OnNotify("Note");
			}
		}

		[Display(AutoGenerateField=false)]
		public string PersonneId 
		{ 
			get 
			{
				return _Current.PersonneId;
			}
			set 
			{
				if ((_Current.PersonneId ?? "") == (value ?? "")) return;
				if ((_Current.PersonneId == "" ? null : _Current.PersonneId) == (value == "" ? null : value)) return;
				var oldValue = _Current.PersonneId;
				_Current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				if (string.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);
				if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}

 		/// <summary>
 		/// Not nullable; LoadAsync reads statut with GetInt32 and no null check.
 		/// </summary>
 		[Display(AutoGenerateField=false)]
		public Int32 Statut 
		{ 
			get 
			{
				return _Current.Statut;
			}
			set 
			{
				if (_Current.Statut == value)
					return;
				var oldValue = _Current.Statut;
				_Current.Statut = value;
				IsDirty = true;
				ClearErrors("Statut");
				OnNotify("Statut");
			}
		}


 
		/// <summary>
		/// Loads every row for one person by putting the ToSql form of the value into the WHERE
		/// clause.
		/// </summary>
		public static void LoadAsync(string personne, Action<List<PersonneMfRow>> callback)
		{
			var rowLoader = new RowLoader<PersonneMfRow>() { Sql = " FROM " + TableName + " WHERE personne_id = " + personne.ToSql() };
			LoadAsync(callback, rowLoader);
		}
	}

	/// <summary>
	/// A row of personne_texte, whose stored key is personne_id alone.
	/// </summary>
	public class PersonneTexteRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the two columns of SelectClause, read by ordinals 0 and 1.
		/// </summary>
		public const int FieldCount = 2;
		public const string SelectClause = @"SELECT t.personne_id,t.texte";
		private object _Backup;
		private bool _backupIsDirty;
		private PersonneTexteRecord _Current;
		private PersonneTexteRecord _Original;
		public static string TableName; 
		public static string RealTableName; 
		
		private struct PersonneTexteRecord
		{
			public String PersonneId;
			public string Texte;
			}
			
		static PersonneTexteRow()
		{
			TableName = "personne_texte t"; 
			RealTableName = "personne_texte"; 
		}
		
		public PersonneTexteRow() 
		{
			Validate();
		}
		
		public void BeginEdit()
		{
			// Same snapshot rule as above: only the first BeginEdit is kept.
			if (_Backup != null) return;
			_Backup = _Current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_Backup == null)
				return;
			_Current = (PersonneTexteRecord)_Backup;
			_Backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}
		
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;
			// Filters on the live PersonneId, so an unsaved edit to it changes which row is
			// deleted.
			var log = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _Current.PersonneId.ToSql() };
 			log.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
 				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		
		public void EndEdit()
		{
			_Backup = null;
		}
		
		protected override void OnBeginEdit()
		{
		}
		

		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}
		
		/// <summary>
		/// Builds the query the same way as the other row type, but also runs OnLoaded on each row
		/// before taking its baseline.
		/// </summary>
		public static void LoadAsync(Action<List<PersonneTexteRow>> callback, RowLoader<PersonneTexteRow> rowLoader = null)
		{
			var sql = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			sql += ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
			var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			cmd.ExecuteReader(result => {
				var rdr = result.ReadResult();
				var list = new List<PersonneTexteRow>();
				try {
					var func = rowLoader == null ? null : rowLoader.Selector;
					while (rdr.Read())
					{
						var row = new PersonneTexteRow() { RowState = RowState.Inserted, _Current = new PersonneTexteRecord {PersonneId = rdr.GetString(0), Texte = rdr.IsDbNull(1) ? null : rdr.GetString(1)}};
if (func != null)
								func(rdr, row);
						// OnLoaded may rewrite Texte through its setter, which marks the row dirty
						// and raises TexteChanged; the snapshot and the IsDirty reset below then
						// treat the rewritten text as loaded state.
						row.OnLoaded();
						row._Original = row._Current;
						row.Validate();
						row.IsDirty = false;
						list.Add(row);
					}
				}
				finally {
					if (rdr != null)
						rdr.Dispose();
				}
				// The list is handed to the callback through the dispatcher, because the reader
				// callback does not run synchronized with it.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}
		
		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;			
			// A clean row and a deleted row call back at once without sending a command.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}
			if (RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();
				return;
			}
			IsProcessing = true;
			var log = new WebCommand();
			// The UPDATE is keyed on the last saved personne_id, so changing PersonneId moves the
			// stored row to the new key.
			if (RowState == RowState.Detached)
				log.CommandText = "INSERT INTO " + RealTableName + " (`personne_id`,`texte`) VALUES (" + _Current.PersonneId.ToSql() + "," + _Current.Texte.ToSql() + ")";
			else
				log.CommandText = "UPDATE " + RealTableName + " SET `personne_id`=" + _Current.PersonneId.ToSql() + ",`texte`=" + _Current.Texte.ToSql() + " WHERE `personne_id` = " + _Original.PersonneId.ToSql() + "";
			// A value copy, so edits made while the command runs are not recorded as the baseline.
			var saved = _Current;
 			log.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Inserted;
				_Original = saved;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);
			if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
			if (Texte != null && Texte.Length > Math.Min(Int32.MaxValue, UInt32.MaxValue))
				AddError("Texte", string.Format(ErrorResources.ContentToLong, UInt32.MaxValue));
		}

		[Display(AutoGenerateField=false)]
		public String PersonneId 
		{ 
			get 
			{
				return _Current.PersonneId;
			}
			set 
			{
				if ((_Current.PersonneId ?? "") == (value ?? "")) return;
				if ((_Current.PersonneId == "" ? null : _Current.PersonneId) == (value == "" ? null : value)) return;
				var oldValue = _Current.PersonneId;
				_Current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				if (string.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);
				if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}

		[Display(AutoGenerateField=false)]
		public string Texte 
		{ 
			get 
			{
				return _Current.Texte;
			}
			set 
			{
				if ((_Current.Texte ?? "") == (value ?? "")) return;
				if ((_Current.Texte == "" ? null : _Current.Texte) == (value == "" ? null : value)) return;
				var oldValue = _Current.Texte;
				_Current.Texte = value;
				IsDirty = true;
				// Listeners run after the new value is stored but before its errors are recomputed
				// and before the change notification.
				OnTexteChanged(oldValue, value);
				ClearErrors("Texte");
				if (Texte != null && Texte.Length > Math.Min(Int32.MaxValue, UInt32.MaxValue))
					AddError("Texte", string.Format(ErrorResources.ContentToLong, UInt32.MaxValue));
				OnNotify("Texte");
			}
		}



		/// <summary>
		/// Returns the first matching row, or null when the person has no text row.
		/// </summary>
		public static void LoadAsync(string id, Action<PersonneTexteRow> callback)
		{
			var rowLoader = new RowLoader<PersonneTexteRow>() { Sql = " FROM " + TableName + " WHERE personne_id = " + id.ToSql() };
			LoadAsync(list => callback(list.FirstOrDefault()), rowLoader);
		}
		/// <summary>
		/// Example: "a\nb" becomes "a&lt;br/&gt;b"; since the setter is used, a later save writes
		/// the converted form back to the table.
		/// </summary>
		private void OnLoaded()
		{
			if (Texte.IsNotNull(null))
				Texte = Texte.Replace("\n", "<br/>");
		}
		
 		/// <summary>
 		/// Set by callers and raised on every change to Texte, including the conversion done by
 		/// OnLoaded while loading.
 		/// </summary>
 		public Action<PersonneTexteRow> TexteChanged { get; set; }
 		private void OnTexteChanged(string oldValue, string newValue) {
			if (TexteChanged.IsNotNull(null))
				TexteChanged(this);
		}
	}

}
