/*
 * Maps rows of field_security_profile, a description plus an integer id, to editable objects that
 * load, insert, update and delete themselves through WebCommand SQL text. LoadAsync builds the
 * SELECT, fills one record per result row and returns the list on the UI dispatcher. The setters
 * write into _current, and _original keeps the last loaded or saved values so that the UPDATE can
 * still target the stored row after Id changes. Validate and the Description setter both enforce
 * the 45-character limit on description.
 */
namespace SyvoRio.Models.Data
{
	using System;
	using System.Text;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using SyvoRio.Helpers;
	using System.ComponentModel.DataAnnotations;

	public class FieldSecurityProfileRow : Row, System.ComponentModel.IEditableObject
	{
		public static string TableName;
		public static string RealTableName;

		public const int FieldCount = 2;

		/// <summary>
		/// Column order matters: LoadAsync reads description at ordinal 0 and id at ordinal 1, and
		/// FieldCount is the number of these columns.
		/// </summary>
		public const string SelectClause = "SELECT t.description,t.id";
		
		private object _backup;
		private bool _backupIsDirty;
		private FieldSecurityProfileRecord _current;
		private FieldSecurityProfileRecord _original;

		static FieldSecurityProfileRow()
		{
			TableName = "field_security_profile t";
			RealTableName = "field_security_profile";
		}
		
		public FieldSecurityProfileRow()
		{
			
			this.Validate();
		}

		public void BeginEdit()
		{
			// Nested BeginEdit keeps the first snapshot; _current is a struct, so the boxed copy
			// does not change with later edits.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			this.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup != null)
			{
				// Restores the values and the dirty flag, revalidates, and notifies once with an
				// empty property name.
				_current = (FieldSecurityProfileRecord) _backup;
				_backup = null;
				IsDirty = _backupIsDirty;
				
				Validate();
				OnNotify(String.Empty);
			}
		}

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;
			var command = new WebCommand();
			// Deletes by the current Id.
			command.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();

			command.ExecuteNonQuery(result =>
				{
					// On failure IsProcessing is reset before rethrowing and the callback is
					// skipped.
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
		
		public static void LoadAsync(Action<List<FieldSecurityProfileRow>> callback, RowLoader<FieldSecurityProfileRow> rowLoader = null)
		{
			var selectClause = (rowLoader == null || rowLoader.Select == "")
													? SelectClause
													: rowLoader.Select;
			// With Distinct set, SELECT becomes SELECT DISTINCT; Sql from the loader replaces the
			// default FROM field_security_profile t and must carry its own leading space.
			selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			var commandText = selectClause + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql))
													? " FROM " + TableName 
													: rowLoader.Sql);
			var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
									{
										var list = new List<FieldSecurityProfileRow>();
										using (var reader = result.ReadResult())
										{
											var selector = rowLoader == null ? null : rowLoader.Selector;
											while (reader.Read())
											{
												var item = new FieldSecurityProfileRow();
												item.RowState = RowState.Inserted;
												item._current = new FieldSecurityProfileRecord();
												// A NULL description stays null rather than becoming
												// an empty string.
												item._current.Description = reader.IsDbNull(0) ? (string)null : reader.GetString(0);
												item._current.Id = reader.GetInt32(1);
												if (selector != null)
													selector(reader, item);
												item.Validate();
												item.IsDirty = false;
												item._original = item._current;

												list.Add(item);
											}
										}
										// Only the finished list is marshalled to the UI
										// dispatcher; the reader runs without dispatcher
										// synchronization.
										Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
									});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// A clean or deleted row has nothing to write, so the callback runs immediately.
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

			if (RowState == RowState.Detached)
			{
				// A Detached row is new and gets INSERT with the id it currently holds; any other
				// state gets UPDATE.
				command.CommandText = "INSERT INTO " + RealTableName + " (`description`,`id`) VALUES (" + _current.Description.ToSql() + "," + _current.Id.ToSql() + ")";
			}
			else
			{
				// WHERE uses _original.Id, so after Id is changed from 3 to 7 the row stored under
				// 3 is updated and its id becomes 7.
				command.CommandText = "UPDATE " + RealTableName + " SET `description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
					
			}
			// saved is the copy actually written; after success it becomes _original and the row
			// counts as Inserted.
			var saved = _current;
			command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted; // no longer detached
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
		}
		
		public override void Validate()
		{
			base.Validate();
			
			// Math.Min(Int32.MaxValue, 45) is 45, so a 46-character description adds an error
			// formatted with 45.
			if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 45))
				AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
		}

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return _current.Description; } 
			set
			{
				// Null and empty count as equal, so setting an empty string on a null description
				// changes nothing and does not mark the row dirty.
				if ((_current.Description ?? String.Empty) == (value ?? String.Empty))
					return;
				if ((_current.Description == String.Empty ? null : _current.Description) == (value == String.Empty ? null : value))
					return;
				string oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				// Re-checks the limit at once so that the error shows without a full Validate.
				if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 45))
					AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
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
				int oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}
/// <summary>
/// A value type, so _current, _original and the boxed _backup are independent copies.
/// </summary>
private struct FieldSecurityProfileRecord
		{
			public string Description;
			public int Id;
		}
	}
}
