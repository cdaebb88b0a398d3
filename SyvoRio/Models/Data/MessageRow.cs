/*
 * Handles one row of the message table with the same load, save, delete and edit-cancel flow as
 * MedicamentPersonneRow. _current holds the values, _original the last stored copy and _backup the
 * BeginEdit copy. Every column is read as non-null, and Body is required and limited to 16777215
 * characters. SaveAsync inserts Detached rows and updates the others by their original id.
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
public class MessageRow: Row, IEditableObject {
	public const int FieldCount = 5;
	/// <summary>
	/// LoadAsync reads these columns by position, so Id is index 3 here, not 0.
	/// </summary>
	public const string SelectClause = "SELECT t.bc_id,t.body,t.date,t.id,t.type";
	private MessageRecord _current;
	private MessageRecord _original;
	public static string TableName;
	public static string RealTableName;
	static MessageRow() {
		TableName = "message t";
		RealTableName = "message";
	}

	public MessageRow() {
		// Body starts null, so a new row already carries the mandatory-field error on Body.
		Validate();
	}
#region IEdittableObject Members
	private object _backup;
	private bool _backupIsDirty;

	public void BeginEdit() {
		if (_backup != null) return;
		// Assigning the struct to an object field boxes a copy, which CancelEdit unboxes back.
		_backup = _current;
		_backupIsDirty = IsDirty;
		OnBeginEdit();
	}
	public void CancelEdit() {
		if (_backup == null)
			return;
		_current = (MessageRecord)_backup;
		_backup = null;
		IsDirty = _backupIsDirty;
		Validate();
		OnNotify("");
	}
	/// <summary>
	/// A row whose Id was edited but not saved is deleted under the edited value.
	/// </summary>
	public void DeleteAsync(Action callback) {
		if(IsProcessing)
			return;
		IsProcessing = true;
		WebCommand command = new WebCommand {
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};
		command.ExecuteNonQuery(result => {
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
	public static void LoadAsync(Action<List<MessageRow>> callback, RowLoader<MessageRow> rowLoader = null) {
		string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
		select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

		string sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
		WebCommand command = new WebCommand {
				CommandText = sql, IsSynchronizedWithDispatcher = false
			};
		// No column is checked with IsDbNull, so a NULL in any of them makes the Get call fail
		// while rows are built.
		command.ExecuteReader(result => {
			List<MessageRow> list = new List<MessageRow>();
			using(var reader = result.ReadResult()) {
				var selector = rowLoader == null ? null : rowLoader.Selector;
				while(reader.Read()) {
					var row = new MessageRow {
							RowState = RowState.Inserted,
							_current = new MessageRecord {
									BcId = reader.GetInt32(0),
									Body = reader.GetString(1),
									Date = reader.GetDateTime(2),
									Id = reader.GetInt32(3),
									Type = reader.GetInt32(4)
								}
						};
					// Fields the selector sets are made clean and copied into _original just
					// below.
					if(selector != null)
						selector(reader, row);
					row.Validate();
					row.IsDirty = false;
					row._original = row._current;
					list.Add(row);
				}
			}
			// The reader runs off the dispatcher, so the callback is queued on it to receive the
			// list.
			Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		});
	}
	public void SaveAsync(Action callback) {
		if (IsProcessing)
			return;

		// A call made while IsProcessing is set returns without ever invoking callback.
		if(!IsDirty) {
			if(callback != null)
				callback();
		} else if(RowState == RowState.Deleted) {
			if(callback != null)
				callback();
		} else {
			IsProcessing = true;
			var command = new WebCommand();
			// The INSERT also sends the current id, yet Id is replaced with LAST_INSERT_ID when
			// the reply arrives.
			if(RowState == RowState.Detached)
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`body`,`date`,`id`,`type`) VALUES (" + _current.BcId.ToSql() + "," + _current.Body.ToSql() + "," + _current.Date.ToSql() + "," + _current.Id.ToSql() + "," + _current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";
			else
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`body`=" + _current.Body.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
			// UPDATE replies store this pre-call snapshot in _original; INSERT replies store
			// _current after the new key is set.
			var saved = _current;
			if(RowState == RowState.Detached)
				command.ExecuteScalar(result => {
						// On failure the processing flag is cleared and the row stays Detached and
						// dirty, so a later save inserts again.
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
		// Null, empty and whitespace-only bodies each give the mandatory error; the length check
		// adds its own error.
		if (String.IsNullOrWhiteSpace(Body))
			AddError("Body", ErrorResources.MandatoryField);
		if (Body != null && Body.Length > Math.Min(Int32.MaxValue, 16777215))
			AddError("Body", String.Format(ErrorResources.ContentToLong, 16777215));
	}

	[Display(AutoGenerateField=false)]
	public int BcId {
		get { return _current.BcId; }
		set {
			if(_current.BcId == value)
				return;
			_current.BcId = value;
			IsDirty = true;
			ClearErrors("BcId");
			OnNotify("BcId");
		}
	}
	[Display(AutoGenerateField=false)]
	public string Body {
		get { return _current.Body; }
		set {
			// Treating null and "" as equal stops a binding from dirtying the row by swapping one
			// for the other.
			if((_current.Body == null ? "" : _current.Body) == (value == null ? "" : value))
				return;
			if((_current.Body == "" ? null : _current.Body) == (value == "" ? null : value))
				return;
			_current.Body = value;
			IsDirty = true;
			ClearErrors("Body");
			// The setter rechecks only Body, clearing its old errors first so stale messages do
			// not stay.
			if (String.IsNullOrWhiteSpace(Body))
				AddError("Body", ErrorResources.MandatoryField);
			if (Body != null && Body.Length > Math.Min(Int32.MaxValue, 16777215))
				AddError("Body", String.Format(ErrorResources.ContentToLong, 16777215));
			OnNotify("Body");
		}
	}
	[Display(AutoGenerateField=false)]
	public DateTime Date {
		get { return _current.Date; }
		set {
			if(_current.Date == value)
				return;
			_current.Date = value;
			IsDirty = true;
			ClearErrors("Date");
			OnNotify("Date");
		}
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
	public int Type {
		get { return _current.Type; }
		set {
			if(_current.Type == value)
				return;
			_current.Type = value;
			IsDirty = true;
			ClearErrors("Type");
			OnNotify("Type");
		}
	}

	/// <summary>
	/// Field order differs from SelectClause, so record fields are mapped by name from the reader
	/// positions.
	/// </summary>
	private struct MessageRecord {
		public int BcId;
		public string Body;
		public DateTime Date;
		public int Id;
		public int Type;
	}
}
} 
