/*
 * Maps one row of the ferie table, with four columns: bc_id, date_ferie, description and id. It
 * follows the same pattern as the other row classes: edits go to a private struct _current,
 * _original holds the last loaded or saved values, and _backup holds an IEditableObject snapshot.
 * Rows are loaded through WebCommand SQL, and their list is delivered on the dispatcher thread. A
 * save sends INSERT for a Detached row and UPDATE otherwise. IsProcessing keeps a second save or
 * delete from starting while one is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	#region FerieRow
	/// <summary>
	/// Represents a row of the 'ferie' table.
	/// </summary>
	public class FerieRow: Row, IEditableObject
	{
		#region Constants

		public const int FieldCount = 4;

		/// <summary>
		/// Column order here fixes the reader ordinals 0 to 3 in LoadAsync.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.date_ferie,t.description,t.id";

		#endregion // Constants

		#region Initialization

		static FerieRow()
		{
			// The "t" alias matches the t.-qualified SELECT; write commands use the unaliased
			// RealTableName.
			TableName = "ferie t";
			RealTableName = "ferie";
		}

		public FerieRow()
		{
			this.Validate();
		}

		#endregion // Initialization

		#region Methods

		public void BeginEdit() 
		{
			if (this._backup != null) return;
			// Assigning the struct boxes a copy, so the snapshot stays independent of later edits;
			// repeated BeginEdit calls keep the first snapshot.
			this._backup = this._current;
			this._backupIsDirty = this.IsDirty; 
			base.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (this._backup == null)
				return;
			this._current = (FerieRecord)this._backup;
			this._backup = null;
			// Dirtiness returns to its state at BeginEdit. Validate rebuilds the errors that the
			// setters cleared.
			this.IsDirty = this._backupIsDirty;
			this.Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (this.IsProcessing)
				return;
			this.IsProcessing = true;
			var command = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + this._current.Id.ToSql()
			};

			command.ExecuteNonQuery(result =>
			{
				// IsProcessing is reset before rethrowing, so a failed delete leaves the row
				// usable.
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				this.RowState = RowState.Deleted;
				this.IsProcessing = false;
				this.IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		public void EndEdit()
		{
			// Ends the session by discarding the snapshot, keeping the edits in memory only.
			this._backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged() 
		{
			if (this.RowChanged != null) this.RowChanged(this); 
		}

		public static void LoadAsync(Action<List<FerieRow>> callback, RowLoader<FerieRow> rowLoader = null)
		{
			// An empty loader Select uses SelectClause. Distinct rewrites "SELECT" to "SELECT
			// DISTINCT". A non-empty loader Sql replaces the default " FROM ferie t".
			var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;			
			var sql = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct? "SELECT DISTINCT": "SELECT") 
				 + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			
			command.ExecuteReader(result =>
			{
				var list = new List<FerieRow>();
				using (var reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;

					while (reader.Read())
					{						
		var row = new FerieRow();
		// Loaded rows count as persisted, so saving them later issues UPDATE.
		row.RowState = RowState.Inserted;
		// Id at ordinal 3 is read without a null check and must be non-null.
		row._current = new FerieRecord()			{
BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
DateFerie = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),
Description = reader.IsDbNull(2) ? (string)null : reader.GetString(2),
Id = reader.GetInt32(3),
			};
			if (selector != null)
				selector(reader, row);
			row.Validate();
			// Cleared after the selector and Validate, so a freshly loaded row is never reported
			// as dirty.
			row.IsDirty = false;
			row._original = row._current;
			list.Add(row);
					}
				}
				// The command runs unsynchronized, so the result list is posted to the UI
				// dispatcher.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (this.IsProcessing)
				return;
			// A clean row skips the database but still gets its callback; a call made during
			// processing does not.
			if (!this.IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}

			if (this.RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();
				return;
			}
			this.IsProcessing = true;
			var command = new WebCommand();
			if (this.RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date_ferie`,`description`,`id`) VALUES (" + ( this._current.BcId.ToSql() ) + "," + ( this._current.DateFerie.ToSql() ) + "," + ( this._current.Description.ToSql() ) + "," + ( this._current.Id.ToSql() ) + ");" + @"SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result =>
				{
					// Setting Id through the property marks the row dirty; that flag is cleared
					// below once _original holds the new id.
					try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
					_original = _current;
					this.RowState = RowState.Inserted;
					this.IsProcessing = false;
					this.IsDirty = false;
					if (callback != null)
						callback();
				});
			}
			else
			{
				// The WHERE matches the previously stored id (_original.Id), so an edited Id
				// replaces the key of the same database row.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + ( this._current.BcId.ToSql() ) + ",`date_ferie`=" + ( this._current.DateFerie.ToSql() ) + ",`description`=" + ( this._current.Description.ToSql() ) + ",`id`=" + ( this._current.Id.ToSql() ) + " WHERE `id` = " + this._original.Id.ToSql() + "";
				// A copy taken before sending keeps _original equal to what the UPDATE wrote.
				var saved = _current;
				command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
					_original = saved;
					this.RowState = RowState.Inserted;
					this.IsProcessing = false;
					this.IsDirty = false;
					if (callback != null)
						callback();
				});
			}
		}

		public override void Validate()
		{
			base.Validate();
			// The limit is 100 characters here, since Math.Min(int.MaxValue, 100) is 100.
			if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
		}

		#endregion // Methods

		#region Row Properties

		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return this._current.BcId; }
			set
			{
				if (this._current.BcId == value)
					return;
				int? oldValue = this._current.BcId;
				this._current.BcId = value;
				this.IsDirty = true;
				this.ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateFerie
		{
			get { return this._current.DateFerie; }
			set
			{
				if (this._current.DateFerie == value)
					return;
				DateTime? oldValue = this._current.DateFerie;
				this._current.DateFerie = value;
				this.IsDirty = true;
				this.ClearErrors("DateFerie");
				OnNotify("DateFerie");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return this._current.Description; }
			set
			{
				// Null and "" count as the same value, so switching between them neither marks the
				// row dirty nor notifies.
				if ((this._current.Description == null ? "" : this._current.Description) == (value == null ? "" : value))
					return;
				if ((this._current.Description == "" ? null : this._current.Description) == (value == "" ? null : value))
					return;
				string oldValue = this._current.Description;
				this._current.Description = value;
				this.IsDirty = true;
				this.ClearErrors("Description");
				// Checks the length right away, giving feedback before a full Validate.
				if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Description");
			}
		}

		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return this._current.Id; }
			set
			{
				if (this._current.Id == value)
					return;
				int oldValue = this._current.Id;
				this._current.Id = value;
				this.IsDirty = true;
				this.ClearErrors("Id");
				OnNotify("Id");
			}
		}

		#endregion // Row Properties

		#region Member Variables

		private FerieRecord _current;
		private FerieRecord _original;
		private object _backup;
		private bool _backupIsDirty;
		public static string TableName;
		public static string RealTableName;

		#endregion // Member Variables

		#region Helper Structures

		/// <summary>
		/// A value type, so copying the record between _current, _original and _backup gives
		/// independent snapshots.
		/// </summary>
		private struct FerieRecord
		{
			public int? BcId;
			public DateTime? DateFerie;
			public string Description;
			public int Id;
		}

		#endregion

		public static void LoadAsync(int bc_id, Action<List<FerieRow>> callback) 
		{
		// Filters by bc_id through the loader's Sql and keeps the default column list.
		var rowLoader = new RowLoader<FerieRow>() { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()};
		LoadAsync(callback, rowLoader) ;
		}
	}

	#endregion // FerieRow
}
