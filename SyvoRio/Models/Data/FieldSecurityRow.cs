/*
 * Maps rows of field_security, which tie a field name and table name to an optional profile id and
 * an optional mode, to editable objects. They follow the same load, edit, save and delete flow as
 * the row classes above. LoadAsync reads columns by position into a record struct and returns the
 * list on the UI dispatcher. The setters write into _current, and _original keeps the last loaded
 * or saved values for the UPDATE key. INSERT also asks the database for LAST_INSERT_ID and writes
 * the result into Id. A second LoadAsync overload narrows the load to rows whose profile is linked
 * through a role to a given person id.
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

	public class FieldSecurityRow : Row, System.ComponentModel.IEditableObject
	{
		public static string TableName;
		public static string RealTableName;

		public const int FieldCount = 5;

		/// <summary>
		/// Ordinals follow this order: field_name 0, field_security_profile_id 1, id 2, mode 3,
		/// table_name 4; FieldCount is the number of these columns.
		/// </summary>
		public const string SelectClause = "SELECT t.field_name,t.field_security_profile_id,t.id,t.mode,t.table_name";
		
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// _current holds the live values the properties read and write; _original holds the values
		/// as last loaded or saved.
		/// </summary>
		private FieldSecurityRecord _current;
		private FieldSecurityRecord _original;

		static FieldSecurityRow()
		{
			TableName = "field_security t";
			RealTableName = "field_security";
		}
		
		public FieldSecurityRow()
		{
			
			this.Validate();
		}

		public void BeginEdit()
		{
			// Only the first BeginEdit takes a snapshot; boxing the struct makes it an independent
			// copy.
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
				_current = (FieldSecurityRecord) _backup;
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
			// Deletes by the current Id.
			command.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();

			command.ExecuteNonQuery(result =>
				{
					// If reading the result throws, IsProcessing is cleared before rethrowing and
					// callback is not called.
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
		
		public static void LoadAsync(Action<List<FieldSecurityRow>> callback, RowLoader<FieldSecurityRow> rowLoader = null)
		{
			// An empty custom Select falls back to SelectClause; a custom one must keep these five
			// columns first, in order, because they are read by ordinal.
			var selectClause = (rowLoader == null || rowLoader.Select == "")
													? SelectClause
													: rowLoader.Select;
			selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			// Sql replaces the default FROM clause and is appended as is; the userId overload
			// below shows the expected form.
			var commandText = selectClause + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql))
													? " FROM " + TableName 
													: rowLoader.Sql);
			var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
									{
										var list = new List<FieldSecurityRow>();
										using (var reader = result.ReadResult())
										{
											var selector = rowLoader == null ? null : rowLoader.Selector;
											while (reader.Read())
											{
												var item = new FieldSecurityRow();
												// Marked Inserted because the row already exists in
												// the table, so a later save issues UPDATE.
												item.RowState = RowState.Inserted;
												item._current = new FieldSecurityRecord();
												item._current.FieldName = reader.IsDbNull(0) ? (string)null : reader.GetString(0);
												// Nullable columns map DB NULL to null; id is read
												// without a null check.
												item._current.FieldSecurityProfileId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1);
												item._current.Id = reader.GetInt32(2);
												item._current.Mode = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3);
												item._current.TableName_ = reader.IsDbNull(4) ? (string)null : reader.GetString(4);
												if (selector != null)
													selector(reader, item);
												item.Validate();
												item.IsDirty = false;
												// _original receives a copy, so later edits to
												// _current leave the stored key intact.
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

			if (RowState == RowState.Detached)
			{
				// The INSERT is followed by MySQL's SELECT LAST_INSERT_ID() and sent with
				// ExecuteScalar, so the key the database generated comes back as the scalar
				// result.
				command.CommandText = "INSERT INTO " + RealTableName + " (`field_name`,`field_security_profile_id`,`id`,`mode`,`table_name`) VALUES (" + _current.FieldName.ToSql() + "," + _current.FieldSecurityProfileId.ToSql() + "," + _current.Id.ToSql() + "," + _current.Mode.ToSql() + "," + _current.TableName_.ToSql() + ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(
					result => 
						{
						    // Setting Id through the property marks the row dirty and notifies Id;
						    // IsDirty is cleared again below, and _original is taken afterwards so
						    // it holds the generated key.
						    try { Id = (System.Int32) Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
							_original = _current;
							RowState = RowState.Inserted; // no longer detached
							IsProcessing = false;
							IsDirty = false;
							if (callback != null) callback();
						}
				);
			}
			else
			{
				// WHERE uses _original.Id, so a changed Id still finds the stored row.
				command.CommandText = "UPDATE " + RealTableName + " SET `field_name`=" + _current.FieldName.ToSql() + ",`field_security_profile_id`=" + _current.FieldSecurityProfileId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`mode`=" + _current.Mode.ToSql() + ",`table_name`=" + _current.TableName_.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
					
				// saved is the copy actually written; it becomes _original once the UPDATE
				// succeeds.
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
		}
		
		public override void Validate()
		{
			base.Validate();
			
			// Both names are limited to 100 characters; a 101-character field name adds an error
			// formatted with 100.
			if (FieldName != null && FieldName.Length > Math.Min(Int32.MaxValue, 100))
				AddError("FieldName", String.Format(ErrorResources.ContentToLong, 100));
				
			if (TableName_ != null && TableName_.Length > Math.Min(Int32.MaxValue, 100))
				AddError("TableName_", String.Format(ErrorResources.ContentToLong, 100));
		}

		[Display(AutoGenerateField = false)]
		public string FieldName
		{
			get { return _current.FieldName; } 
			set
			{
				// Null and empty count as equal, so replacing null with an empty string neither
				// marks the row dirty nor notifies.
				if ((_current.FieldName ?? String.Empty) == (value ?? String.Empty))
					return;
				if ((_current.FieldName == String.Empty ? null : _current.FieldName) == (value == String.Empty ? null : value))
					return;
				string oldValue = _current.FieldName;
				_current.FieldName = value;
				IsDirty = true;
				ClearErrors("FieldName");
				// Re-checks the limit at once so that the error shows without a full Validate.
				if (FieldName != null && FieldName.Length > Math.Min(Int32.MaxValue, 100))
					AddError("FieldName", String.Format(ErrorResources.ContentToLong, 100));
				OnNotify("FieldName");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? FieldSecurityProfileId
		{
			get { return _current.FieldSecurityProfileId; } 
			set
			{
				// Lifted comparison: two nulls are equal, but null and 0 are not, so setting 0
				// over null marks the row dirty.
				if (_current.FieldSecurityProfileId == value)
					return;
				int? oldValue = _current.FieldSecurityProfileId;
				_current.FieldSecurityProfileId = value;
				IsDirty = true;
				ClearErrors("FieldSecurityProfileId");
				OnNotify("FieldSecurityProfileId");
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

		[Display(AutoGenerateField = false)]
		public int? Mode
		{
			get { return _current.Mode; } 
			set
			{
				// Same null handling as FieldSecurityProfileId: null to 0 counts as a change.
				if (_current.Mode == value)
					return;
				int? oldValue = _current.Mode;
				_current.Mode = value;
				IsDirty = true;
				ClearErrors("Mode");
				OnNotify("Mode");
			}
		}

		[Display(AutoGenerateField = false)]
		public string TableName_
		{
			get { return _current.TableName_; } 
			set
			{
				// Null and empty count as equal, as in FieldName.
				if ((_current.TableName_ ?? String.Empty) == (value ?? String.Empty))
					return;
				if ((_current.TableName_ == String.Empty ? null : _current.TableName_) == (value == String.Empty ? null : value))
					return;
				string oldValue = _current.TableName_;
				_current.TableName_ = value;
				IsDirty = true;
				ClearErrors("TableName_");
				if (TableName_ != null && TableName_.Length > Math.Min(Int32.MaxValue, 100))
					AddError("TableName_", String.Format(ErrorResources.ContentToLong, 100));
				OnNotify("TableName_");
			}
		}
		
		/// <summary>
		/// Loads the field_security rows of every profile that is granted, through
		/// field_security_role, to a role the person userId holds in role_personne; userId is
		/// rendered with ToSql and placed into the subquery by String.Format.
		/// </summary>
		public static void LoadAsync(string userId, Action<List<FieldSecurityRow>> callback)
		{
			var rowLoader = new RowLoader<FieldSecurityRow>();
			// Sql begins with FROM and the aliased table name, as the generic LoadAsync expects,
			// so the default SelectClause still applies.
			rowLoader.Sql = " FROM " + FieldSecurityRow.TableName +
					   String.Format(" WHERE t.field_security_profile_id in ( select id from field_security_profile p join field_security_role r on p.id = r.field_security_profile_id join role_personne rp on rp.role_id = r.role_id and rp.personne_id = {0})" 
					   , userId.ToSql());
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// A value type, so _current, _original and the boxed _backup never share fields.
		/// </summary>
		private struct FieldSecurityRecord
		{
			public string FieldName;
			public int? FieldSecurityProfileId;
			public int Id;
			public int? Mode;
			public string TableName_;
		}
	}
}
