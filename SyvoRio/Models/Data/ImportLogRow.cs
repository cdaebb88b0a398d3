/*
 * Wraps one import_log table row for data binding: it holds the column values, tracks edits and
 * checks text lengths. Values live in a private struct, so `_current`, `_original` and the edit
 * backup are separate copies that the IEditableObject methods swap between. Static LoadAsync
 * builds a SELECT, reads each result row by column position and hands back the list on the UI
 * dispatcher. SaveAsync and DeleteAsync send INSERT, UPDATE or DELETE text through WebCommand,
 * with IsProcessing blocking overlapping calls. After a successful load or save the row's RowState
 * is Inserted, which sends the next save down the UPDATE path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;

using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
	public class ImportLogRow: Row, IEditableObject
	{
		#region ImportLogRow
		public const int FieldCount = 8;
		/// <summary>
		/// Column order here fixes the reader positions 0 to 7 that LoadAsync reads, so any custom
		/// Select must keep the same order.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.detail,t.id,t.import_date,t.key_value,t.sql_statement,t.status,t.type";

		/// <summary>
		/// Holds a boxed copy of `_current` taken by BeginEdit; while it is non-null an edit is
		/// open.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// Values as edited now; because the record is a struct, the property setters change this
		/// field in place.
		/// </summary>
		private ImportLogRecord _current;
		/// <summary>
		/// Values as last loaded or saved; the UPDATE matches its Id, so a changed Id still finds
		/// the stored row.
		/// </summary>
		private ImportLogRecord _original;

		public static string TableName;
		public static string RealTableName;

		static ImportLogRow()
		{
			// The alias "t" matches the "t." prefixes in SelectClause, so this name is used only
			// in FROM clauses.
			TableName = "import_log t";
			// Plain name without the alias, for DELETE, INSERT and UPDATE statements.
			RealTableName = "import_log";
		}

		public ImportLogRow()
		{
			// `_current` is still the default record here (null columns, Id 0), so this sets the
			// row's starting error state.
			Validate();
		}

		public void BeginEdit()
		{
			// Only the first BeginEdit takes a snapshot; nested calls keep the older backup until
			// EndEdit or CancelEdit.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;

			// Unboxing gives back the snapshot values and drops every edit made since BeginEdit.
			_current = (ImportLogRecord) _backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			// An empty name is passed instead of one property name, because any column may have
			// changed.
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			// A second call while a request is pending returns at once, and its callback is never
			// run.
			if (IsProcessing)
				return;

			IsProcessing = true;
			var command =
			 	new WebCommand
			 	{
					CommandText = "DELETE FROM " + RealTableName +
					" WHERE `id` = " + _current.Id.ToSql() + ""
			 	};
			command.ExecuteNonQuery((result) =>
			{
				// If reading the result throws, IsProcessing is reset before rethrowing, so the
				// row can be used again.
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
			// Keeps the edited values and drops the snapshot, so the next BeginEdit takes a fresh
			// one.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(Action<List<ImportLogRow>> callback, RowLoader<ImportLogRow> rowLoader = null)
		{
			// With no loader, or an empty Select, the default columns are used.
			var select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			// Replace changes every "SELECT" in the text; e.g. Distinct with the default gives
			// "SELECT DISTINCT t.bc_id,…" followed by " FROM import_log t".
			select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			string sql = select + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql))
			                	? (" FROM " + TableName + "") 
			                	: rowLoader.Sql);

			var command = new WebCommand
			{
				CommandText = sql, 
				IsSynchronizedWithDispatcher = false
			};
			// The reader callback does not run on the dispatcher, so the list is built off the UI
			// thread and the callback is posted back at the end.
			command.ExecuteReader((result) =>
			{
				var list = new List<ImportLogRow>();
				using (var reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						var row = new ImportLogRow();
						row.RowState = RowState.Inserted;
						// Columns are read by position; Id at position 2 is read without a null
						// check, unlike the other columns.
						row._current = new ImportLogRecord
						               {
						               	BcId = reader.IsDbNull(0) ? (int?) null : reader.GetInt32(0), 
						               	Detail = reader.IsDbNull(1) ? null : reader.GetString(1), 
						               	Id = reader.GetInt32(2), 
						               	ImportDate = reader.IsDbNull(3) ? (DateTime?) null : reader.GetDateTime(3), 
						               	KeyValue = reader.IsDbNull(4) ? null : reader.GetString(4), 
						               	SqlStatement = reader.IsDbNull(5) ? null : reader.GetString(5), 
						               	Status = reader.IsDbNull(6) ? null : reader.GetString(6), 
						               	Type = reader.IsDbNull(7) ? (int?) null : reader.GetInt32(7)
						               };
						// The selector runs after the standard columns are filled, so it can read
						// extra columns or overwrite values.
						if (selector != null)
							selector(reader, row);
						row.Validate();
						// Cleared after the selector so that its changes do not mark a freshly
						// loaded row as edited.
						row.IsDirty = false;
						// Copies the struct, giving a separate baseline for the UPDATE's WHERE
						// clause.
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;

			// A clean row still gets its callback, so callers can chain saves without checking
			// IsDirty.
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
			var command = new WebCommand();
			// Only Detached rows are inserted; every other non-deleted state is updated.
			if (RowState == RowState.Detached)
			{
				// The batch ends with LAST_INSERT_ID(), so the scalar result is the Id the
				// database gave the new row.
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`detail`,`id`,`import_date`,`key_value`,`sql_statement`,`status`,`type`) VALUES (" +
				 	_current.BcId.ToSql() + "," +
				 	_current.Detail.ToSql() + "," +
				 	_current.Id.ToSql() + "," +
				 	_current.ImportDate.ToSql() + "," +
				 	_current.KeyValue.ToSql() + "," +
				 	_current.SqlStatement.ToSql() + "," +
				 	_current.Status.ToSql() + "," +
				 	_current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";

				command.ExecuteScalar((result) =>
				                      {
				                      	// The Id written into the row is the one the database
				                      	// returned, not the one sent in the INSERT.
				                      	try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
				                      	_original = _current;
				                      	RowState = RowState.Inserted;
				                      	IsProcessing = false;
				                      	IsDirty = false;
				                      	if (callback != null) 
				                      		callback();
				                      });
			}
			else
			{
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`detail`=" + _current.Detail.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_date`=" + _current.ImportDate.ToSql() + ",`key_value`=" + _current.KeyValue.ToSql() + ",`sql_statement`=" + _current.SqlStatement.ToSql() + ",`status`=" + _current.Status.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
				// Copy of the values as sent, so edits made while the request runs do not become
				// the new baseline.
				var saved = _current;
				command.ExecuteNonQuery((result) =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					                           	RowState = RowState.Inserted;
					                           	IsProcessing = false;
					                           	IsDirty = false;
					                           	if (callback != null) 
					                           		callback();
				});
			}
		}

		/// <summary>
		/// Re-runs the same length checks as the setters, so errors can be rebuilt after loading or
		/// CancelEdit.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			// Math.Min(Int32.MaxValue, 1000) is just 1000; the other limits are 255, 4000 and 45
			// characters.
			if (Detail != null && Detail.Length > Math.Min(Int32.MaxValue, 1000))
				AddError("Detail", String.Format(ErrorResources.ContentToLong, 1000));
			if (KeyValue != null && KeyValue.Length > Math.Min(Int32.MaxValue, 255))
				AddError("KeyValue", String.Format(ErrorResources.ContentToLong, 255));
			if (SqlStatement != null && SqlStatement.Length > Math.Min(Int32.MaxValue, 4000))
				AddError("SqlStatement", String.Format(ErrorResources.ContentToLong, 4000));
			if (Status != null && Status.Length > Math.Min(Int32.MaxValue, 45))
				AddError("Status", String.Format(ErrorResources.ContentToLong, 45));
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			set 
			{ 
				if (_current.BcId == value)
					return;

				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public string Detail
		{
			get { return _current.Detail; }
			set 
			{ 
				// Null and empty count as equal, so setting "" on a null Detail does not mark the
				// row dirty or notify.
				if ((_current.Detail ?? "") == (value ?? ""))
					return;

				var oldValue = _current.Detail;
				_current.Detail = value;
				IsDirty = true;
				// Old errors for the field are cleared before the new value is checked, so a fixed
				// value drops its error.
				ClearErrors("Detail");
				if (Detail != null && Detail.Length > Math.Min(Int32.MaxValue, 1000))
					AddError("Detail", String.Format(ErrorResources.ContentToLong, 1000));
				OnNotify("Detail");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set 
			{ 
				// Changing Id here changes the key written by UPDATE, while the WHERE clause still
				// uses `_original.Id`.
				if (_current.Id == value)
					return;

				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public DateTime? ImportDate
		{
			get { return _current.ImportDate; }
			set 
			{ 
				// Lifted nullable comparison: null equals null, and null differs from any date.
				if (_current.ImportDate == value)
					return;

				var oldValue = _current.ImportDate;
				_current.ImportDate = value;
				IsDirty = true;
				ClearErrors("ImportDate");
				OnNotify("ImportDate");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public string KeyValue
		{
			get { return _current.KeyValue; }
			set 
			{ 
				// As with Detail, null and "" are treated as the same value.
				if ((_current.KeyValue ?? "") == (value ?? ""))
					return;

				var oldValue = _current.KeyValue;
				_current.KeyValue = value;
				IsDirty = true;
				ClearErrors("KeyValue");
				if (KeyValue != null && KeyValue.Length > Math.Min(Int32.MaxValue, 255))
					AddError("KeyValue", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("KeyValue");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public string SqlStatement
		{
			get { return _current.SqlStatement; }
			set 
			{ 
				if ((_current.SqlStatement ?? "") == (value ?? ""))
					return;

				var oldValue = _current.SqlStatement;
				_current.SqlStatement = value;
				IsDirty = true;
				ClearErrors("SqlStatement");
				if (SqlStatement != null && SqlStatement.Length > Math.Min(Int32.MaxValue, 4000))
					AddError("SqlStatement", String.Format(ErrorResources.ContentToLong, 4000));
				OnNotify("SqlStatement");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public string Status
		{
			get { return _current.Status; }
			set 
			{ 
				if ((_current.Status ?? "") == (value ?? ""))
					return;

				var oldValue = _current.Status;
				_current.Status = value;
				IsDirty = true;
				ClearErrors("Status");
				if (Status != null && Status.Length > Math.Min(Int32.MaxValue, 45))
					AddError("Status", String.Format(ErrorResources.ContentToLong, 45));
				OnNotify("Status");
			}
		}

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public int? Type
		{
			get { return _current.Type; }
			set 
			{ 
				// Nullable comparison, so changing from null to any value counts as a change.
				if (_current.Type == value)
					return;

				var oldValue = _current.Type;
				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
				OnNotify("Type");
			}
		}

		/// <summary>
		/// Loads all log rows whose bc_id equals bc, using the default column list.
		/// </summary>
		public static void LoadAsync(int bc, Action<List<ImportLogRow>> callback)
		{
			var rowLoader = new RowLoader<ImportLogRow>
			{
				Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		public static void LoadAsync(int bc, ImportLogType type, Action<List<ImportLogRow>> callback)
		{
			var rowLoader = new RowLoader<ImportLogRow>
			{
				Sql = " FROM " + TableName + " WHERE type = " + Convert.ToInt32(type).ToSql() + "  and bc_id = " + bc.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// A value type, so each assignment between `_current`, `_original` and `_backup` copies
		/// all eight fields.
		/// </summary>
		private struct ImportLogRecord
		{
			public int? BcId;
			public string Detail;
			public int Id;
			public DateTime? ImportDate;
			public string KeyValue;
			public string SqlStatement;
			public string Status;
			public int? Type;
		}
		#endregion
	}
}
