/*
 * Maps one paie_code_type row, identified by its id column, to a bindable object that can be
 * loaded, edited, saved and deleted. _current holds edited values and _original holds the values
 * last loaded or saved, and UPDATE finds its row by _original.Id. The bc_id overload of LoadAsync
 * builds a filter and passes it to the general LoadAsync. That method runs the query, turns each
 * row into a clean Inserted item, and returns the list on the dispatcher. Saving a Detached row
 * sends INSERT followed by SELECT LAST_INSERT_ID() and writes the returned value into Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class PaieCodeTypeRow : Row, IEditableObject
	{
		#region Constants

		/// <summary>
		/// Matches the six columns of SelectClause, read by position 0 to 5.
		/// </summary>
		public const int FieldCount = 6;
		public const string SelectClause = "SELECT t.bc_id,t.code,t.description,t.id,t.import_key,t.sort";
		#endregion

		#region Fields

		/// <summary>
		/// Holds a boxed copy of the _current struct while an edit is open, and null otherwise.
		/// Property sets change _current, not this copy.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private PaieCodeTypeRecord _current;
		private PaieCodeTypeRecord _original;

		#endregion

		#region Constructors

		public static string TableName;
		public static string RealTableName;

		public static void LoadAsync(int bc_id, Action<List<PaieCodeTypeRow>> callback)
		{
			// The bc_id in the WHERE carries no alias, which works because paie_code_type is the
			// only table in the FROM. The column list comes from the general overload.
			var rowLoader = new RowLoader<PaieCodeTypeRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() };
			LoadAsync(callback, rowLoader);
		}

		static PaieCodeTypeRow()
		{
			// The alias t matches the t. prefixes in SelectClause, and write statements use the
			// bare name.
			TableName = "paie_code_type t";
			RealTableName = "paie_code_type";
		}

		public PaieCodeTypeRow()
		{
			Validate();
		}

		#endregion

		#region IEditableObject Implementations

		public void BeginEdit()
		{
			// A nested BeginEdit is ignored, so the snapshot stays the state from the first call.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;
			// The record and IsDirty are restored to their state at BeginEdit, then the three
			// length checks run again on the restored strings.
			_current = (PaieCodeTypeRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			// A call made during another save or delete returns without running the callback.
			if (IsProcessing)
				return;
			IsProcessing = true;
			// The delete targets the current Id.
			var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			cmd.ExecuteNonQuery(result =>
			{
				// On a failed result IsProcessing is reset before the rethrow, and RowState and
				// IsDirty are left unchanged.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public void EndEdit()
		{
			// Commits the edits by dropping the snapshot, and IsDirty stays as it was.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		#endregion

		#region Event Handlers

		private void OnRowChanged()
		{
			if (RowChanged != null) RowChanged(this);
		}

		#endregion

		#region Methods

		public static void LoadAsync(Action<List<PaieCodeTypeRow>> callback, RowLoader<PaieCodeTypeRow> rowLoader = null)
		{
			// An empty Select uses SelectClause, and Distinct turns every SELECT in the text into
			// SELECT DISTINCT. With no loader the FROM is paie_code_type t.
			var sql = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			var commandText = sql + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);

			var cmd = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };

			cmd.ExecuteReader(result =>
			{
				var list = new List<PaieCodeTypeRow>();
				using (var reader = result.ReadResult())
				{
					var selector = (rowLoader == null) ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Fields are read by position, so a custom Select must keep SelectClause's
						// column order. Id is read with no null check.
						var item = new PaieCodeTypeRow 
						{ 
							RowState = RowState.Inserted, 
							_current = new PaieCodeTypeRecord
							{
								BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
								Code = reader.IsDbNull(1) ? null : reader.GetString(1),
								Description = reader.IsDbNull(2) ? null : reader.GetString(2),
								Id = reader.GetInt32(3),
								ImportKey = reader.IsDbNull(4) ? null : reader.GetString(4),
								Sort = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
							} 
						};
						// The Selector may fill extra data from the reader before validation runs.
						if (selector != null) selector(reader, item);
						item.Validate();
						// Clearing IsDirty after Validate and taking _original last leaves each
						// loaded row clean, with its loaded Id as the UPDATE key.
						item.IsDirty = false;
						item._original = item._current;
						list.Add(item);
					}
				}
				// **!!!**
				// We are on the server thead
				// If some binading come up to server side it will crash silverlight
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// A clean row or a Deleted row calls back at once without sending anything.
			if (!IsDirty)
			{
				if (callback != null) callback();
				return;
			}
			if (RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand();
			// The id column is sent with the current Id, and the value returned by SELECT
			// LAST_INSERT_ID() then becomes the row's Id.
			if (RowState == RowState.Detached)
			{
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`code`,`description`,`id`,`import_key`,`sort`) VALUES ("
					+ _current.BcId.ToSql() + "," + _current.Code.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImportKey.ToSql() + "," + _current.Sort.ToSql() + ");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(result =>
				{
					// Setting Id through the property marks the row dirty, which IsDirty = false
					// undoes below. _original is copied after Id is set, so later UPDATEs target
					// the id the database returned.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
				return;
			}

			// The row is found by _original.Id, so changing Id rewrites the key. For example, a
			// row loaded with id 12 and set to 15 gets SET id 15 WHERE id is 12.
			cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`code`=" + _current.Code.ToSql() +
				",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_key`=" + _current.ImportKey.ToSql() + ",`sort`=" + _current.Sort.ToSql() + "" +
				" WHERE `id` = " + _original.Id.ToSql();
			;
			// Captured before the request, so _original becomes the values sent even if properties
			// change before the reply.
			var saved = _current;
			cmd.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public override void Validate()
		{
			base.Validate();
			// Each limit reduces to its second argument: Code 10, Description 100 and ImportKey
			// 255. An 11-character Code gets an error on Code, and null values pass.
			if (Code != null && Code.Length > Math.Min(int.MaxValue, 10))
				AddError("Code", string.Format(ErrorResources.ContentToLong, 10));
			if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
				AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
			if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255))
				AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
		}

		#endregion

		#region Properties

		[Display(AutoGenerateField = false)]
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

		[Display(AutoGenerateField = false)]
		public string Code
		{
			get { return _current.Code; }
			set
			{
				// Null and "" count as equal, so swapping one for the other neither marks the row
				// dirty nor notifies.
				if ((_current.Code ?? "") == (value ?? ""))
					return;
				if ((_current.Code == "" ? null : _current.Code) == (value == "" ? null : value))
					return;
				var oldValue = _current.Code;
				_current.Code = value;
				IsDirty = true;
				ClearErrors("Code");
				if (Code != null && Code.Length > Math.Min(int.MaxValue, 10))
					AddError("Code", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Code");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return _current.Description; }
			set
			{
				if ((_current.Description ?? "") == (value ?? ""))
					return;
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
					return;
				var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
					AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Description");
			}
		}

		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if (_current.Id == value)
					return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[Display(AutoGenerateField = false)]
		public string ImportKey
		{
			get { return _current.ImportKey; }
			set
			{
				if ((_current.ImportKey ?? "") == (value ?? ""))
					return;
				if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
					return;
				var oldValue = _current.ImportKey;
				_current.ImportKey = value;
				IsDirty = true;
				ClearErrors("ImportKey");
				if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255))
					AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ImportKey");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Sort
		{
			get { return _current.Sort; }
			set
			{
				// Nullable comparison treats null and 0 as different, so moving between them marks
				// the row dirty.
				if (_current.Sort == value)
					return;
				var oldValue = _current.Sort;
				_current.Sort = value;
				IsDirty = true;
				ClearErrors("Sort");
				OnNotify("Sort");
			}
		}

		#endregion

		/// <summary>
		/// The value-type copy is what lets _original, the edit snapshot and the saved values stay
		/// apart from _current.
		/// </summary>
		private struct PaieCodeTypeRecord
		{
			public int? BcId;
			public string Code;
			public string Description;
			public int Id;
			public string ImportKey;
			public int? Sort;
		}
	}
}
