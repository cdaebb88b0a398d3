/*
 * Wraps one row of the medicament_personne table for data binding, loading it and writing it back
 * through SQL text sent with WebCommand. The values live in the struct _current. _original is the
 * copy last loaded or saved, and _backup is the copy BeginEdit takes so CancelEdit can restore it.
 * LoadAsync builds rows that are marked Inserted and clean. SaveAsync inserts Detached rows and
 * updates the others by their original id, and IsProcessing blocks a second save or delete until
 * the server result is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data {
public class MedicamentPersonneRow: Row, IEditableObject {
	public const int FieldCount = 4;
	/// <summary>
	/// The columns carry the alias t that TableName declares; writes use RealTableName, which has
	/// no alias.
	/// </summary>
	public const string SelectClause = "SELECT t.id,t.medicament_id,t.note,t.personne_id";
	/// <summary>
	/// Since the record is a struct, each assignment of _current to _original or _backup keeps a
	/// separate copy that later setter calls do not change.
	/// </summary>
	private MedicamentPersonneRecord _current;
	private MedicamentPersonneRecord _original;
	public static string TableName;
	public static string RealTableName;
	static MedicamentPersonneRow() {
		TableName = "medicament_personne t";
		RealTableName = "medicament_personne";
	}

	public MedicamentPersonneRow() {
		Validate();
	}
#region IEdittableObject Members
	private object _backup;
	private bool _backupIsDirty;

	/// <summary>
	/// A second BeginEdit while a backup exists is ignored, so CancelEdit returns to the state of
	/// the first call.
	/// </summary>
	public void BeginEdit() {
		if (_backup != null) return;
		_backup = _current;
		_backupIsDirty = IsDirty;
		OnBeginEdit();
	}
	public void CancelEdit() {
		if (_backup == null)
			return;
		// Restores the boxed copy and its dirty flag, then revalidates; OnNotify gets an empty
		// name because any property may have reverted.
		_current = (MedicamentPersonneRecord)_backup;
		_backup = null;
		IsDirty = _backupIsDirty;
		Validate();
		OnNotify("");
	}
	/// <summary>
	/// Deletes by the current Id, not _original, and returns without a callback while another save
	/// or delete is running.
	/// </summary>
	public void DeleteAsync(Action callback) {
		if(IsProcessing)
			return;
		IsProcessing = true;
		WebCommand command = new WebCommand {
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};
		command.ExecuteNonQuery(result => {
				// If reading the result throws, IsProcessing is cleared before rethrowing so the
				// row is not left locked; RowState and IsDirty stay as they were.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if(callback != null)
					callback();
			});
	}

	public void EndEdit() {
		_backup = null;
	}
	protected override void OnBeginEdit() {
	}
	private void OnRowChanged() {
		if(RowChanged != null)
			RowChanged(this);
	}
#endregion
	public static void LoadAsync(Action<List<MedicamentPersonneRow>> callback, RowLoader<MedicamentPersonneRow> rowLoader = null) {
		// An empty loader Select falls back to SelectClause, and Distinct turns "SELECT t.id,..."
		// into "SELECT DISTINCT t.id,...".
		string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
		select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

		string sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
		WebCommand command = new WebCommand {
				CommandText = sql, IsSynchronizedWithDispatcher = false
			};
		command.ExecuteReader(result => {
			List<MedicamentPersonneRow> list = new List<MedicamentPersonneRow>();
			using(var reader = result.ReadResult()) {
				// The selector runs after the four base fields are set, so it can fill further
				// values from extra columns.
				var selector = rowLoader == null ? null : rowLoader.Selector;
				while(reader.Read()) {
					var row = new MedicamentPersonneRow {
							RowState = RowState.Inserted,
							_current = new MedicamentPersonneRecord {
									Id = reader.GetInt32(0),
									MedicamentId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
									Note = reader.IsDbNull(2) ? null : reader.GetString(2),
									PersonneId = reader.IsDbNull(3) ? null : reader.GetString(3)
								}
						};
					if(selector != null)
						selector(reader, row);
					// Validation, the clean flag and the _original snapshot come after the
					// selector, so values it sets count as loaded, not edited.
					row.Validate();
					row.IsDirty = false;
					row._original = row._current;
					list.Add(row);
				}
			}
			// The reader callback is not synchronized with the dispatcher, so the list is handed
			// back through the dispatcher queue.
			Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		});
	}
	public void SaveAsync(Action callback) {
		if (IsProcessing)
			return;

		// A clean or deleted row gets its callback at once, with no query.
		if(!IsDirty) {
			if(callback != null)
				callback();
		} else if(RowState == RowState.Deleted) {
			if(callback != null)
				callback();
		} else {
			IsProcessing = true;
			var command = new WebCommand();
			// A Detached row is inserted and LAST_INSERT_ID read back; any other row is updated
			// where id equals _original.Id, so a changed Id is written too.
			if(RowState == RowState.Detached)
				command.CommandText = "INSERT INTO " + RealTableName + " (`id`,`medicament_id`,`note`,`personne_id`) VALUES (" + _current.Id.ToSql() + "," + _current.MedicamentId.ToSql() + "," + _current.Note.ToSql() + "," + _current.PersonneId.ToSql() + ");SELECT LAST_INSERT_ID();";
			else
				command.CommandText = "UPDATE " + RealTableName + " SET `id`=" + _current.Id.ToSql() + ",`medicament_id`=" + _current.MedicamentId.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
			// Snapshot of the values sent, so _original matches the server even if fields change
			// before the reply.
			var saved = _current;
			if(RowState == RowState.Detached)
				command.ExecuteScalar(result => {
						// The returned key goes through the Id setter, which marks the row dirty;
						// IsDirty is reset below.
						try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
						_original = _current;
						RowState = RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;
						if(callback != null)
							callback();
					});
			else
				command.ExecuteNonQuery(result => {
						try { result.ReadResult(); } catch { IsProcessing = false; throw; }
						_original = saved;
						RowState = RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;
						if(callback != null)
							callback();
					});
		}
	}

	public override void Validate() {
		base.Validate();
		// Math.Min yields 65535 for Note; PersonneId is capped at 255 below.
		if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 65535))
			AddError("Note", String.Format(ErrorResources.ContentToLong, 65535));
		if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
			AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
	}

	[Display(AutoGenerateField=false)]
	public int Id {
		get { return _current.Id; }
		set {
			if(_current.Id == value)
				return;
			_current.Id = value;
			IsDirty = true;
			ClearErrors("Id");
			OnNotify("Id");
		}
	}
	[Display(AutoGenerateField=false)]
	public int? MedicamentId {
		get { return _current.MedicamentId; }
		set {
			if(_current.MedicamentId == value)
				return;
			_current.MedicamentId = value;
			IsDirty = true;
			ClearErrors("MedicamentId");
			OnNotify("MedicamentId");
		}
	}
	[Display(AutoGenerateField=false)]
	public string Note {
		get { return _current.Note; }
		set {
			// Null and empty string count as equal, so setting "" on a null Note neither dirties
			// the row nor notifies.
			if((_current.Note == null ? "" : _current.Note) == (value == null ? "" : value))
				return;
			if((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
				return;
			_current.Note = value;
			IsDirty = true;
			ClearErrors("Note");
			if(Note != null && Note.Length > Math.Min(Int32.MaxValue, 65535))
				AddError("Note", String.Format(ErrorResources.ContentToLong, 65535));
			OnNotify("Note");
		}
	}
	[Display(AutoGenerateField=false)]
	public string PersonneId {
		get { return _current.PersonneId; }
		set {
			if((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value))
				return;
			if((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
				return;
			_current.PersonneId = value;
			IsDirty = true;
			ClearErrors("PersonneId");
			if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
			OnNotify("PersonneId");
		}
	}

	public static void LoadMedicamentAsync(string personne, Action<List<MedicamentPersonneRow>> callback) {
		// Supplies only the FROM and WHERE part, filtering on personne_id; LoadAsync adds the
		// column list.
		var loader = new RowLoader<MedicamentPersonneRow> { Sql = " FROM " + TableName + " WHERE personne_id = " + personne.ToSql() };
		LoadAsync(callback, loader);
	}

	private struct MedicamentPersonneRecord {
		public int Id;
		public int? MedicamentId;
		public string Note;
		public string PersonneId;
	}
}
} 
