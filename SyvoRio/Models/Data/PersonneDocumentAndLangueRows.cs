/*
 * Maps two link tables, personne_document and personne_langue, onto editable rows that load,
 * insert, update and delete themselves by sending SQL text through WebCommand. Each row keeps its
 * values in a private record struct. _current holds the edited values, _original holds the key
 * last loaded or saved, and _backup holds a boxed copy between BeginEdit and CancelEdit or
 * EndEdit. LoadAsync reads rows, optionally shaped by a RowLoader, and hands the list to the
 * dispatcher. SaveAsync sends INSERT for Detached rows and UPDATE for the rest, using _original in
 * the WHERE clause.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Models;
using SyvoRio.Models.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;
using System.Linq;
using System.Text;
namespace SyvoRio.Models.Data {
	public class PersonneDocumentRow : Row, IEditableObject {
		public const int FieldCount = 3;
		public const string SelectClause = @"SELECT t.document_id,t.personne_id,t.visibility";
		public static string TableName = @"personne_document t";
		public static string RealTableName = @"personne_document";
		/// <summary>
		/// Value-type snapshot of one row; assigning it to _original, _backup or saved copies every
		/// field, so later edits to _current do not leak into those copies. Description and Date
		/// come only from the documents join and are never written back.
		/// </summary>
		private struct PersonneDocumentRecord {
			public string DocumentId;
			public string PersonneId;
			public int Visibility;
			public string Description;
			public DateTime? Date;
		}
		public PersonneDocumentRow() {
			// Running validation here means a new row starts with MandatoryField errors on both
			// empty keys until they are set.
			Validate();
		}
		private PersonneDocumentRecord _current;
		/// <summary>
		/// Key values as last read or saved; SaveAsync's UPDATE matches on these so a row whose
		/// DocumentId or PersonneId was edited still finds its stored record.
		/// </summary>
		private PersonneDocumentRecord _original;
		/// <summary>
		/// Null means no edit is in progress; otherwise it is the boxed _current taken at
		/// BeginEdit.
		/// </summary>
		private Object _backup;
		private bool _backupIsDirty;
		#region IEditableObject
		public void BeginEdit() {
			// A second BeginEdit while an edit is open keeps the first snapshot, so CancelEdit
			// returns to the state before the outermost edit.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
		public void CancelEdit() {
			if (_backup == null) return;
			// Restores the snapshot and the earlier IsDirty flag, then revalidates because the
			// property setters, which normally refresh errors, are bypassed.
			_current = (PersonneDocumentRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}
		public void DeleteAsync(Action callback) {
			// While a request is in flight the call returns at once and the callback is never
			// invoked.
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand {CommandText=@"DELETE FROM " + RealTableName + @" WHERE `document_id` = " + _current.DocumentId.ToSql() + @" AND `personne_id` = " + _current.PersonneId.ToSql()};
			command.ExecuteNonQuery(result => {
				// On failure IsProcessing is reset before rethrowing, so RowState and IsDirty stay
				// as they were and the callback is skipped.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}
		public void EndEdit() {
			// Keeps the edited values; only the undo snapshot is dropped.
			_backup = null;
		}
		protected override void OnBeginEdit() {} 
		private void OnRowChanged() {
			if (RowChanged != null) RowChanged(this);
		}
		public static void LoadAsync(Action<List<PersonneDocumentRow>> callback, RowLoader<PersonneDocumentRow> rowLoader=null) {
			// A non-empty RowLoader.Select replaces SelectClause; Distinct turns SELECT into
			// SELECT DISTINCT in whatever field list is used.
			string fields = rowLoader!=null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			fields = fields.Replace("SELECT", rowLoader!=null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// RowLoader.Sql, when given, replaces the whole FROM part and must follow the field
			// list directly, since it is appended with no separator.
			var commandText = fields + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : @" FROM " + TableName);
			var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher=false};
			command.ExecuteReader(result => {
				using (var reader = result.ReadResult()) {
					var list = new List<PersonneDocumentRow>();
					var s = rowLoader != null ? rowLoader.Selector : null;
					while (reader.Read()) { 
						// Loaded rows are marked Inserted so that a later SaveAsync issues UPDATE
						// rather than INSERT.
						var row = new PersonneDocumentRow{
							RowState = RowState.Inserted,
							_current = new PersonneDocumentRecord {
								DocumentId = reader.GetString(0),
								PersonneId = reader.GetString(1),
								Visibility = reader.GetInt32(2)
							}
						};
						// The selector runs before validation and before IsDirty is cleared and
						// _original captured, so any values it sets count as the loaded state.
						if (s != null) s(reader, row);
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
					// The reader callback runs with dispatcher synchronisation turned off, so the
					// finished list is posted to the dispatcher before the caller sees it.
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}
			});
		}
		public void SaveAsync(Action callback) {
			if (IsProcessing) return;
			// A clean row or a deleted one sends nothing but still gets its callback.
			if (!IsDirty) {
				if (callback != null) callback();
			} else if (RowState == RowState.Deleted) {
				if (callback != null) callback();
			} else {
				IsProcessing = true;
				var command = new WebCommand();
				// Detached rows have never been stored, so they are inserted; any other state
				// updates the record found by the _original keys.
				if (RowState == RowState.Detached)
					command.CommandText = @"INSERT INTO " + RealTableName + @" (`document_id`,`personne_id`,`visibility`) VALUES (" + _current.DocumentId.ToSql() + @","+ _current.PersonneId.ToSql() + @","+ _current.Visibility.ToSql() + @")";
				else 
					command.CommandText = @"UPDATE " + RealTableName + @" SET `document_id`=" + _current.DocumentId.ToSql() + @",`personne_id`=" + _current.PersonneId.ToSql() + @",`visibility`=" + _current.Visibility.ToSql() + @" WHERE `document_id` = " + _original.DocumentId.ToSql() + @" AND `personne_id` = " + _original.PersonneId.ToSql();
				// Snapshot taken before the request so _original becomes exactly what was sent,
				// even if _current changes during the round trip.
				var saved = _current;
				command.ExecuteNonQuery(result => {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					// After a successful insert the row counts as stored, so the next save becomes
					// an UPDATE.
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			} 
		}
		#endregion
		public override void Validate() {
			base.Validate();
			if( string.IsNullOrWhiteSpace(DocumentId) ) AddError("DocumentId",ErrorResources.MandatoryField);
			// Math.Min gives 255, so a DocumentId of 256 characters gets the ContentToLong error
			// while 255 passes.
			if( (DocumentId ?? "").Length > Math.Min(Int32.MaxValue, 255) ) AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
			if( string.IsNullOrWhiteSpace(PersonneId) ) AddError("PersonneId",ErrorResources.MandatoryField);
			if( (PersonneId ?? "").Length > Math.Min(Int32.MaxValue, 255) ) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
		}
		#region ROW PROPERTIES 
		[DisplayAttribute(AutoGenerateField = false)]
		public string DocumentId {
			get { return _current.DocumentId; }
			set {
				// Null and empty compare equal, so setting "" on a row whose DocumentId is null
				// leaves it clean and raises no notification.
				if ((_current.DocumentId ?? "") == (value ?? "")) return;
				if ((_current.DocumentId ?? "") == (value ?? "")) return;
				var oldValue = _current.DocumentId;
				// Errors for this property are cleared and then recomputed from the new value, as
				// Validate does for the whole row.
				_current.DocumentId = value; IsDirty = true; ClearErrors("DocumentId");
				if( string.IsNullOrWhiteSpace(DocumentId) ) AddError("DocumentId",ErrorResources.MandatoryField);
				if( (DocumentId ?? "").Length > Math.Min(Int32.MaxValue, 255) ) AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("DocumentId");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public string PersonneId {
			get { return _current.PersonneId; }
			set {
				if ((_current.PersonneId ?? "") == (value ?? "")) return;
				if ((_current.PersonneId ?? "") == (value ?? "")) return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value; IsDirty = true; ClearErrors("PersonneId");
				if( string.IsNullOrWhiteSpace(PersonneId) ) AddError("PersonneId",ErrorResources.MandatoryField);
				if( (PersonneId ?? "").Length > Math.Min(Int32.MaxValue, 255) ) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public int Visibility {
			get { return _current.Visibility; }
			set {
				// Visibility has no validation rule; any int is accepted and only a real change
				// marks the row dirty.
				if (_current.Visibility == value) return;
				var oldValue = _current.Visibility;
				_current.Visibility = value; IsDirty = true; ClearErrors("Visibility");
				OnNotify("Visibility");
			}
		}
		#endregion

		#region JOINED PROPERTIES
		/// <summary>
		/// Produces SELECT t.document_id,t.personne_id,t.visibility, d.description, d.date from
		/// personne_document t inner join documents d ... where t.personne_id = the given value, so
		/// each row also carries its document's description and date.
		/// </summary>
		public static void LoadASync(string personne, Action<List<PersonneDocumentRow>> callback) {
			var rowLoader = new RowLoader<PersonneDocumentRow>{
				Sql = @", d.description, d.date from " + TableName + @" inner join documents d on t.document_id = d.id  where t.personne_id = " + personne.ToSql(),
				Selector = Load
			};
			LoadAsync(rows => callback(rows), rowLoader);
		}
		/// <summary>
		/// Reads columns 3 and 4, which exist only because LoadASync appends d.description and
		/// d.date after SelectClause.
		/// </summary>
		private static void Load(WebReader w, PersonneDocumentRow r) {
			r.Description = w.GetString(3,"");
			r.Date = w.GetDateTime(4, DateTime.Now);
		}
		public DateTime? Date {
			get { return _current.Date; }
			// Unlike the key properties, Date and Description do not set IsDirty and are not part
			// of INSERT or UPDATE, so changing them never triggers a save.
			set {if (_current.Date == value) return;
				_current.Date = value;
				OnNotify("Date");
			}
		}
		public string Description {
			get { return _current.Description; }
			set { if(_current.Description == value) return;
				_current.Description = value;
				OnNotify("Description");
			}
		}
		#endregion
}
	public class PersonneLangueRow : Row, IEditableObject {
		public const int FieldCount = 3;
		public const string SelectClause = @"SELECT t.langue_id,t.personne_id,t.principal";
		public static string TableName = @"personne_langue t";
		public static string RealTableName = @"personne_langue";
		private struct PersonneLangueRecord {
			public int LangueId;
			public string PersonneId;
			public int? Principal;
		}
		public PersonneLangueRow() {
			Validate();
		}
		private PersonneLangueRecord _current;
		private PersonneLangueRecord _original;
		private Object _backup;
		private bool _backupIsDirty;
		#region IEditableObject
		public void BeginEdit() {
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
		public void CancelEdit() {
			if (_backup == null) return;
			_current = (PersonneLangueRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}
		public void DeleteAsync(Action callback) {
			if (IsProcessing) return;
			IsProcessing = true;
			// The delete matches on the current keys rather than on _original.
			var command = new WebCommand {CommandText=@"DELETE FROM " + RealTableName + @" WHERE `langue_id` = " + _current.LangueId.ToSql() + @" AND `personne_id` = " + _current.PersonneId.ToSql()};
			command.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}
		public void EndEdit() {
			_backup = null;
		}
		protected override void OnBeginEdit() {} 
		private void OnRowChanged() {
			if (RowChanged != null) RowChanged(this);
		}
		public static void LoadAsync(Action<List<PersonneLangueRow>> callback, RowLoader<PersonneLangueRow> rowLoader=null) {
			string fields = rowLoader!=null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			fields = fields.Replace("SELECT", rowLoader!=null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var commandText = fields + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : @" FROM " + TableName);
			var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher=false};
			command.ExecuteReader(result => {
				using (var reader = result.ReadResult()) {
					var list = new List<PersonneLangueRow>();
					var s = rowLoader != null ? rowLoader.Selector : null;
					while (reader.Read()) { 
						var row = new PersonneLangueRow{
							RowState = RowState.Inserted,
							_current = new PersonneLangueRecord {
								LangueId = reader.GetInt32(0),
								PersonneId = reader.GetString(1),
								Principal = !reader.IsDbNull(2) ? reader.GetInt32(2) : default(Int32?)
							}
						};
						if (s != null) s(reader, row);
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}
			});
		}
		public void SaveAsync(Action callback) {
			if (IsProcessing) return;
			if (!IsDirty) {
				if (callback != null) callback();
			} else if (RowState == RowState.Deleted) {
				if (callback != null) callback();
			} else {
				IsProcessing = true;
				var command = new WebCommand();
				if (RowState == RowState.Detached)
					command.CommandText = @"INSERT INTO " + RealTableName + @" (`langue_id`,`personne_id`,`principal`) VALUES (" + _current.LangueId.ToSql() + @","+ _current.PersonneId.ToSql() + @","+ _current.Principal.ToSql() + @")";
				else 
					command.CommandText = @"UPDATE " + RealTableName + @" SET `langue_id`=" + _current.LangueId.ToSql() + @",`personne_id`=" + _current.PersonneId.ToSql() + @",`principal`=" + _current.Principal.ToSql() + @" WHERE `langue_id` = " + _original.LangueId.ToSql() + @" AND `personne_id` = " + _original.PersonneId.ToSql();
				var saved = _current;
				command.ExecuteNonQuery(result => {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			} 
		}
		#endregion
		public override void Validate() {
			base.Validate();
			// LangueId and Principal have no rules, so only PersonneId can make this row invalid.
			if( string.IsNullOrWhiteSpace(PersonneId) ) AddError("PersonneId",ErrorResources.MandatoryField);
			if( (PersonneId ?? "").Length > Math.Min(Int32.MaxValue, 255) ) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
		}
		#region ROW PROPERTIES
		[DisplayAttribute(AutoGenerateField = false)]
		public int LangueId {
			get { return _current.LangueId; }
			set {
				if (_current.LangueId == value) return;
				var oldValue = _current.LangueId;
				_current.LangueId = value; IsDirty = true; ClearErrors("LangueId");
				OnNotify("LangueId");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public string PersonneId {
			get { return _current.PersonneId; }
			set {
				if ((_current.PersonneId ?? "") == (value ?? "")) return;
				if ((_current.PersonneId ?? "") == (value ?? "")) return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value; IsDirty = true; ClearErrors("PersonneId");
				if( string.IsNullOrWhiteSpace(PersonneId) ) AddError("PersonneId",ErrorResources.MandatoryField);
				if( (PersonneId ?? "").Length > Math.Min(Int32.MaxValue, 255) ) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public int? Principal {
			get { return _current.Principal; }
			set {
				// Nullable comparison treats null and 0 as different values, so changing between
				// them marks the row dirty.
				if (_current.Principal == value) return;
				var oldValue = _current.Principal;
				_current.Principal = value; IsDirty = true; ClearErrors("Principal");
				OnNotify("Principal");
			}
		}
		#endregion
		/// <summary>
		/// Keeps the default SelectClause and adds a FROM clause filtered on personne_id, giving
		/// every language row for one person.
		/// </summary>
		public static void LoadAsync(string personne, Action<List<PersonneLangueRow>> callback) {
			var rowLoader = new RowLoader<PersonneLangueRow>{
				Sql = @" FROM " + TableName + @" WHERE personne_id = " + personne.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
	}
}
