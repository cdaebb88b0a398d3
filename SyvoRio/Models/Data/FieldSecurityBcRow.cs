/*
 * Maps rows of the field_security_bc table, which pairs a bc_id with a field_security_profile_id,
 * to editable objects. LoadAsync sends a SELECT through WebCommand, fills one record struct per
 * result row and hands the list back on the UI dispatcher. The setters write into _current, while
 * _original keeps the values last loaded or saved so that UPDATE can find the stored row by both
 * columns. BeginEdit, CancelEdit and EndEdit snapshot and restore _current, and SaveAsync and
 * DeleteAsync are guarded by IsProcessing and report completion through a callback.
 */
namespace SyvoRio.Models.Data
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using SyvoRio.Helpers;
	using System.ComponentModel.DataAnnotations;

	public class FieldSecurityBcRow : Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// TableName carries the alias t that the t.-prefixed columns of SelectClause rely on;
		/// RealTableName is the bare name used by INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		public const int FieldCount = 2;

		public const string SelectClause = "SELECT t.bc_id,t.field_security_profile_id";

		/// <summary>
		/// _backup holds a boxed copy of _current taken by BeginEdit, so later edits to _current
		/// leave it untouched; null means no edit is open.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private FieldSecurityBcRecord _current;
		/// <summary>
		/// The record as last loaded or saved; its key values form the WHERE clause of UPDATE.
		/// </summary>
		private FieldSecurityBcRecord _original;

		static FieldSecurityBcRow()
		{
			TableName = "field_security_bc t";
			RealTableName = "field_security_bc";
		}
		
		public FieldSecurityBcRow()
		{
			
			this.Validate();
		}

		public void BeginEdit()
		{
			// A second BeginEdit while an edit is open keeps the first snapshot.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			this.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup != null)
			{
				// Restores both the values and the dirty flag from the snapshot, then revalidates
				// and sends one notification with an empty name instead of one per property.
				_current = (FieldSecurityBcRecord) _backup;
				_backup = null;
				IsDirty = _backupIsDirty;
				
				Validate();
				OnNotify(String.Empty);
			}
		}

		public void DeleteAsync(Action callback)
		{
			// While a save or delete is in flight the call returns without running callback.
			if (IsProcessing)
				return;
			IsProcessing = true;
			var command = new WebCommand();
			// The row is matched on both columns, taken from the current values.
			command.CommandText = "DELETE FROM " + RealTableName + " WHERE `bc_id` = " + _current.BcId.ToSql() + " AND `field_security_profile_id` = " + _current.FieldSecurityProfileId.ToSql();

			command.ExecuteNonQuery(result =>
				{
					// If reading the result throws, IsProcessing is cleared before rethrowing so
					// the row can be tried again; the callback is then not called.
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					RowState = RowState.Deleted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
		}

		public void EndEdit()
		{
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
		
		public static void LoadAsync(Action<List<FieldSecurityBcRow>> callback, RowLoader<FieldSecurityBcRow> rowLoader = null)
		{
			// An empty custom Select falls back to SelectClause; columns are read by position, so
			// a custom Select must keep bc_id and field_security_profile_id as its first two
			// columns.
			var selectClause = (rowLoader == null || rowLoader.Select == "")
													? SelectClause
													: rowLoader.Select;
			selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			// rowLoader.Sql replaces the whole FROM part and is appended as is, so it needs its
			// own leading space and FROM. With no loader the text is SELECT
			// t.bc_id,t.field_security_profile_id FROM field_security_bc t.
			var commandText = selectClause + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql))
													? " FROM " + TableName 
													: rowLoader.Sql);
			var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
									{
										var list = new List<FieldSecurityBcRow>();
										using (var reader = result.ReadResult())
										{
											var selector = rowLoader == null ? null : rowLoader.Selector;
											while (reader.Read())
											{
												var item = new FieldSecurityBcRow();
												// Loaded rows are marked Inserted so that SaveAsync
												// issues UPDATE rather than INSERT.
												item.RowState = RowState.Inserted;
												item._current = new FieldSecurityBcRecord();
												item._current.BcId = reader.GetInt32(0);
												item._current.FieldSecurityProfileId = reader.GetInt32(1);
												// The selector can read extra columns and set
												// further state on the item before validation.
												if (selector != null)
													selector(reader, item);
												item.Validate();
												item.IsDirty = false;
												item._original = item._current;

												list.Add(item);
											}
										}
										// The reader is consumed without dispatcher
										// synchronization; only the finished list is passed to
										// callback on the UI dispatcher.
										Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
									});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// A clean or deleted row needs no command, so the callback runs at once.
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
			var command = new WebCommand();

			// saved is the struct copy that is written; it becomes _original on success.
			var saved = _current;
			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`field_security_profile_id`) VALUES (" + _current.BcId.ToSql() + "," + _current.FieldSecurityProfileId.ToSql() + ")";
			}
			else
			{
				// Both key columns can change, so the WHERE clause uses _original to find the
				// stored row.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`field_security_profile_id`=" + _current.FieldSecurityProfileId.ToSql() + " WHERE `bc_id` = " + _original.BcId.ToSql() + " AND `field_security_profile_id` = " + _original.FieldSecurityProfileId.ToSql();
					
			}
			command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					RowState = RowState.Inserted; // no longer detached
					_original = saved;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
		}
		
		public override void Validate()
		{
			base.Validate();
		}

		[Display(AutoGenerateField = false)]
		public int BcId
		{
			get { return _current.BcId; } 
			set
			{
				if (_current.BcId == value)
					return;
				int oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int FieldSecurityProfileId
		{
			get { return _current.FieldSecurityProfileId; } 
			set
			{
				if (_current.FieldSecurityProfileId == value)
					return;
				int oldValue = _current.FieldSecurityProfileId;
				_current.FieldSecurityProfileId = value;
				IsDirty = true;
				ClearErrors("FieldSecurityProfileId");
				OnNotify("FieldSecurityProfileId");
			}
		}
/// <summary>
/// A value type, so assignments between _current, _original and _backup copy the fields rather than
/// share them.
/// </summary>
private struct FieldSecurityBcRecord
		{
			public int BcId;
			public int FieldSecurityProfileId;
		}
	}
}
