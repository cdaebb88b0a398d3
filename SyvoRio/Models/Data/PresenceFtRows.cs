using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	///
	/// Row Entity Class
	///    
	public class PresenceFtHoraireRow : Row, IEditableObject
	{
		#region Constants
		/// 
		/// Number of fields.
		/// 
		public const int FieldCount = 2;
		
		/// 
		/// SQL Select clause.
		/// 
		public const string SelectClause = "SELECT t.horaire_id,t.presence_ft_id";
		#endregion

		#region IEditableObject Methods and Properties
		/// <summary>
		/// A struct holds the values, so assigning it to the object backup boxes a separate copy.
		/// Later edits to the current record then leave the snapshot unchanged.
		/// </summary>
		private struct PresenceFtHoraireRecord
		{
			public int HoraireId;
			public int PresenceFtId;
		}
		
		private object _backup;
		private bool _backupIsDirty;
		private PresenceFtHoraireRecord _current;
		private PresenceFtHoraireRecord _original;
		
		/// 
		/// Creates a copy of the row and persists the copy in the backup field.
		/// 
		public void BeginEdit()
		{
			if (_backup != null) return;
			// This snapshots the values as they are when the edit begins. A second BeginEdit
			// without an EndEdit or CancelEdit keeps the earlier snapshot.
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// 
		/// CancelEdit method sets all values to their previous values in the
		/// backup object.
		/// 
		public void CancelEdit()
		{
			// Without a pending BeginEdit, or after EndEdit or CancelEdit, there is nothing to
			// restore and the row is left as it is.
			if (_backup == null) return;
			_current = (PresenceFtHoraireRecord)_backup;
			_backup = null;
			// The row gets back the dirty state it had when the edit began.
			IsDirty = _backupIsDirty;
			Validate();
			// An empty property name signals that every property may have changed, so bound
			// controls refresh all fields.
			OnNotify(String.Empty);
		}
		
		/// 
		/// EndEdit method discards the backup object.
		/// 		
		public void EndEdit() 
		{
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}
		#endregion

		#region Constructors
		/// 
		/// All data aware row entities should have a default constructor for full control.
		/// 
		public PresenceFtHoraireRow()
		{
			Validate();
		}
		#endregion

		#region Static Constructors and Variables
		/// 
		/// The name of this table. Used to query the database.
		/// 
		public static string TableName;
		
		/// 
		/// The real table name of this table (without alias). Used to update the database.
		/// 
		public static string RealTableName;
		
		static PresenceFtHoraireRow()
		{
			// The alias "t" matches the "t." prefix in SelectClause. Both must change together.
			TableName = "presence_ft_horaire t";
			RealTableName = "presence_ft_horaire";
		}
		#endregion

		#region Public Methods
		/// 
		/// Asynchronously deletes this Row from the database.
		/// 
		public void DeleteAsync(Action callback)
		{	
			// A call made while another command on this row is pending is ignored, and its
			// callback never runs.
			if (IsProcessing) return;
			IsProcessing = true;
			// Both columns are needed in the WHERE clause to identify a single link row.
			var command = new WebCommand { CommandText = 
				"DELETE FROM " + RealTableName + " WHERE " +
				"`horaire_id` = " + _current.HoraireId.ToSql() + " AND " +
				"`presence_ft_id` = " + _current.PresenceFtId.ToSql()
			};
			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// A Deleted row is skipped by SaveAsync, so it cannot be saved again after this.
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}
		
		/// 
		/// Static method which asynchronously loads a List with rows from the database.
		/// 
		public static void LoadAsync(Action<List<PresenceFtHoraireRow>> callback, RowLoader<PresenceFtHoraireRow> rowLoader = null)
		{		
			// With no loader, or an empty Select, the default columns are read. Example: with
			// Distinct set and no Select, the query becomes "SELECT DISTINCT
			// t.horaire_id,t.presence_ft_id FROM presence_ft_horaire t".
			var select = rowLoader == null || rowLoader.Select == String.Empty
				? SelectClause
				: rowLoader.Select;
			// Replace changes every occurrence of "SELECT" in the text, not only the first one.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			// The reply is not marshalled to the UI thread, so the rows are built on the worker
			// thread. Only the final callback is dispatched.
			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
			{
				var list = new List<PresenceFtHoraireRow>();
				using (WebReader reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read()) 
					{
						var row = new PresenceFtHoraireRow 
						{ 
							RowState = RowState.Inserted,
							_current = new PresenceFtHoraireRecord
							{
								HoraireId = reader.GetInt32(0),
								PresenceFtId = reader.GetInt32(1)
							}
						};

						row._original = row._current;
						// The selector may read extra columns through property setters, which set
						// IsDirty. The flag is cleared afterwards so freshly loaded rows start
						// clean.
						if (selector != null) selector(reader, row);
						row.Validate();
						row.IsDirty = false;
						list.Add(row);
					}
				}
				// The list is handed to the callback on the UI thread. An empty result still calls
				// back, with an empty list.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// 
		/// Asynchronously saves this Row in or entirely to the database.
		/// 
		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			// A clean row needs no command, so the callback runs at once and synchronously.
			if (!IsDirty)
			{
				if (callback != null) callback();
				return;
			}
			else if (RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}
			IsProcessing = true;
			var command = new WebCommand();
			var saved = _current;
			// Only a Detached row, one created in code and never saved, is inserted.
			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`horaire_id`,`presence_ft_id`) VALUES (" +
					_current.HoraireId.ToSql() + "," +
					_current.PresenceFtId.ToSql() +
					")";
			}
			else
			{
				command.CommandText = "UPDATE " + RealTableName + " SET " +
				"`horaire_id`=" + _current.HoraireId.ToSql() + "," +
				"`presence_ft_id`=" + _current.PresenceFtId.ToSql() +
				" WHERE `horaire_id` = " + _original.HoraireId.ToSql() + " AND `presence_ft_id` = " + _original.PresenceFtId.ToSql();
			}

			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// After a successful insert the row counts as stored, so the next save becomes an
				// UPDATE.
				RowState = RowState.Inserted;
				_original = saved;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		/// 
		/// Validates the object.
		/// 
		public override void Validate()
		{
			base.Validate();
		}
		#endregion

		#region Public Properties
		/// 
		/// The HoraireId property gets or sets the value for the underlying row.
		/// 
		[Display(AutoGenerateField = false)]
		public int HoraireId
		{
			get { return _current.HoraireId; }
			set
			{
				// Assigning the same value returns early, so the row is not marked dirty and no
				// notification is raised.
				if (_current.HoraireId == value) return;
				_current.HoraireId = value; 
				IsDirty = true;
				// Errors for this field are cleared before the change is announced, so bound
				// controls see the new value without the stale errors.
				ClearErrors("HoraireId");
				OnNotify("HoraireId");
			}
		}

		/// 
		/// The PresenceFtId property gets or sets the value for the underlying row.
		/// 
		[Display(AutoGenerateField = false)]
		public int PresenceFtId
		{
			get { return _current.PresenceFtId; }
			set
			{
				if (_current.PresenceFtId == value) return;
				_current.PresenceFtId = value; 
				IsDirty = true;
				ClearErrors("PresenceFtId");
				OnNotify("PresenceFtId");
			}
		}

		#endregion
		
		#region RelationLoader Static Methods
		
		/// 
		/// Loads the Row collection with entries from the database for the
		/// child bc Relation.
		/// 
		public static void LoadAsync(int bc_id, Action<List<PresenceFtHoraireRow>> callback)
		{
			// The relation filter replaces the whole FROM part of the query, so it has to repeat
			// the table name with its alias.
			var rowLoader = new RowLoader<PresenceFtHoraireRow>()
			{
				Sql = " FROM " + TableName
					+ " WHERE bc_id = " + bc_id.ToSql()
			};
			LoadAsync(callback, rowLoader);			
		}
		#endregion
		
		#region Events

		private void OnRowChanged()
		{
			if (RowChanged != null) RowChanged(this);
		}

		#endregion
	}
}

namespace SyvoRio.Models.Data
{
	///
	/// Row Entity Class
	///    
	public class PresenceFtPresenceHistoRow : Row, IEditableObject
	{
		#region Constants
		/// 
		/// Number of fields.
		/// 
		public const int FieldCount = 2;
		
		/// 
		/// SQL Select clause.
		/// 
		public const string SelectClause = "SELECT t.presence_ft_id,t.presence_histo_id";
		#endregion

		#region IEditableObject Methods and Properties
		/// <summary>
		/// As in the other row type, the struct boxed into the backup object gives an independent
		/// snapshot for CancelEdit.
		/// </summary>
		private struct PresenceFtPresenceHistoRecord
		{
			public int PresenceFtId;
			public int PresenceHistoId;
		}
		
		private object _backup;
		private PresenceFtPresenceHistoRecord _current;
		private PresenceFtPresenceHistoRecord _original;
		private bool _backupIsDirty;
		
		/// 
		/// Creates a copy of the row and persists the copy in the backup field.
		/// 
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// 
		/// CancelEdit method sets all values to their previous values in the
		/// backup object.
		/// 
		public void CancelEdit()
		{
			// Without a pending BeginEdit there is nothing to restore, so the row is left as it
			// is.
			if (_backup == null) return;
			_current = (PresenceFtPresenceHistoRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify(String.Empty);
		}
		
		/// 
		/// EndEdit method discards the backup object.
		/// 		
		public void EndEdit() 
		{
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}
		#endregion

		#region Constructors
		/// 
		/// All data aware row entities should have a default constructor for full control.
		/// 
		public PresenceFtPresenceHistoRow()
		{
			Validate();
		}
		#endregion

		#region Static Constructors and Variables
		/// 
		/// The name of this table. Used to query the database.
		/// 
		public static string TableName;
		
		/// 
		/// The real table name of this table (without alias). Used to update the database.
		/// 
		public static string RealTableName;
		
		static PresenceFtPresenceHistoRow()
		{
			// The alias "t" must match the "t." prefix used in SelectClause.
			TableName = "presence_ft_presence_histo t";
			RealTableName = "presence_ft_presence_histo";
		}
		#endregion

		#region Public Methods
		/// 
		/// Asynchronously deletes this Row from the database.
		/// 
		public void DeleteAsync(Action callback)
		{	
			// A call made while a command is pending on this row is ignored without invoking its
			// callback.
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand { CommandText = 
				"DELETE FROM " + RealTableName + " WHERE " +
				"`presence_ft_id` = " + _current.PresenceFtId.ToSql() + " AND " +
				"`presence_histo_id` = " + _current.PresenceHistoId.ToSql()
			};
			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}
		
		/// 
		/// Static method which asynchronously loads a List with rows from the database.
		/// 
		public static void LoadAsync(Action<List<PresenceFtPresenceHistoRow>> callback, RowLoader<PresenceFtPresenceHistoRow> rowLoader = null)
		{		
			var select = rowLoader == null || rowLoader.Select == String.Empty
				? SelectClause
				: rowLoader.Select;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			// The reader callback runs off the UI thread. Only the finished list is dispatched
			// back to it.
			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
			{
				var list = new List<PresenceFtPresenceHistoRow>();
				using (WebReader reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read()) 
					{
						// Loaded rows are marked Inserted so later saves update them rather than
						// insert them.
						var row = new PresenceFtPresenceHistoRow 
						{ 
							RowState = RowState.Inserted,
							_current = new PresenceFtPresenceHistoRecord
							{
								PresenceFtId = reader.GetInt32(0),
								PresenceHistoId = reader.GetInt32(1)
							}
						};

						row._original = row._current;
						if (selector != null) selector(reader, row);
						row.Validate();
						// This runs after the selector, whose property setters may have set
						// IsDirty.
						row.IsDirty = false;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// 
		/// Asynchronously saves this Row in or entirely to the database.
		/// 
		public void SaveAsync(Action callback)
		{
			// A call made while a command is pending on this row returns without invoking its
			// callback.
			if (IsProcessing) return;
			if (!IsDirty)
			{
				if (callback != null) callback();
				return;
			}
			else if (RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}
			IsProcessing = true;
			var command = new WebCommand();
			var saved = _current;
			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`presence_ft_id`,`presence_histo_id`) VALUES (" +
					_current.PresenceFtId.ToSql() + "," +
					_current.PresenceHistoId.ToSql() +
					")";
			}
			else
			{
				command.CommandText = "UPDATE " + RealTableName + " SET " +
				"`presence_ft_id`=" + _current.PresenceFtId.ToSql() + "," +
				"`presence_histo_id`=" + _current.PresenceHistoId.ToSql() +
				" WHERE `presence_ft_id` = " + _original.PresenceFtId.ToSql() + " AND `presence_histo_id` = " + _original.PresenceHistoId.ToSql();
			}

			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// After a successful insert or update, the row counts as stored, so the next save
				// updates it.
				RowState = RowState.Inserted;
				_original = saved;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		/// 
		/// Validates the object.
		/// 
		public override void Validate()
		{
			base.Validate();
		}
		#endregion

		#region Public Properties
		/// 
		/// The PresenceFtId property gets or sets the value for the underlying row.
		/// 
		[Display(AutoGenerateField = false)]
		public int PresenceFtId
		{
			get { return _current.PresenceFtId; }
			set
			{
				// An unchanged value leaves IsDirty and the notifications untouched.
				if (_current.PresenceFtId == value) return;
				_current.PresenceFtId = value; 
				IsDirty = true;
				ClearErrors("PresenceFtId");
				OnNotify("PresenceFtId");
			}
		}

		/// 
		/// The PresenceHistoId property gets or sets the value for the underlying row.
		/// 
		[Display(AutoGenerateField = false)]
		public int PresenceHistoId
		{
			get { return _current.PresenceHistoId; }
			set
			{
				if (_current.PresenceHistoId == value) return;
				_current.PresenceHistoId = value; 
				IsDirty = true;
				ClearErrors("PresenceHistoId");
				OnNotify("PresenceHistoId");
			}
		}

		#endregion
		
		#region RelationLoader Static Methods
		
		/// 
		/// Loads the Row collection with entries from the database for the
		/// child bc Relation.
		/// 
		public static void LoadAsync(int bc_id, Action<List<PresenceFtPresenceHistoRow>> callback)
		{
			var rowLoader = new RowLoader<PresenceFtPresenceHistoRow>()
			{
				Sql = " FROM " + TableName
					+ " WHERE bc_id = " + bc_id.ToSql()
			};
			LoadAsync(callback, rowLoader);			
		}
		#endregion
		
		#region Events

		private void OnRowChanged()
		{
			if (RowChanged != null) RowChanged(this);
		}

		#endregion
	}
}
