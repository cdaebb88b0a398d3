/*
 * Maps one row of the facturation_periode table to an editable, change-notifying object and moves
 * it to and from the database through WebCommand SQL text. Each row keeps three copies of its
 * values in a private struct: _current for live edits, _original for the last loaded or saved
 * state, and _backup for the IEditableObject edit session. LoadAsync builds rows from a reader and
 * hands the list to the dispatcher thread. SaveAsync chooses INSERT or UPDATE from RowState, and
 * DeleteAsync removes the row by id. IsProcessing blocks a second save or delete while one is
 * still running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	#region FacturationPeriodeRow
	/// <summary>
	/// Represents a row of the 'facturation_periode' table.
	/// </summary>
	public class FacturationPeriodeRow: Row, IEditableObject
	{
		#region Constants

		/// <summary>
		/// Number of columns in SelectClause; LoadAsync reads them by ordinal 0 to 7 in this order.
		/// </summary>
		public const int FieldCount = 8;

		public const string SelectClause = "SELECT t.bc_id,t.date_debut,t.date_facturation,t.date_fin,t.description,t.id,t.import_key,t.statut";

		#endregion // Constants

		#region Initialization

		static FacturationPeriodeRow()
		{
			// Keeps the "t" alias because the SELECT text uses t.-qualified columns; RealTableName
			// has no alias and is used for INSERT, UPDATE and DELETE.
			TableName = "facturation_periode t";
			RealTableName = "facturation_periode";
		}

		public FacturationPeriodeRow()
		{
			// Runs the length checks at once, so a new row starts with the same error state that
			// later edits would give it.
			this.Validate();
		}

		#endregion // Initialization

		#region Methods

		/// <summary>
		/// Because the record is a struct, the assignment stores a boxed copy, so later edits to
		/// _current leave the snapshot unchanged. A second call while a session is open returns
		/// early and keeps the first snapshot.
		/// </summary>
		public void BeginEdit() 
		{
			if (this._backup != null) return;
			this._backup = this._current; 
			this._backupIsDirty = this.IsDirty;
			base.OnBeginEdit();
		}

		public void CancelEdit()
		{
			// With no open edit session there is nothing to restore.
			if (this._backup == null)
				return;
			this._current = (FacturationPeriodeRecord)this._backup;
			this._backup = null;
			this.IsDirty = this._backupIsDirty;
			// The setters clear each property's errors, so errors are rebuilt from the restored
			// values; the empty name passed to OnNotify covers every property at once.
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
				// IsProcessing is reset before rethrowing, so a failed delete does not block later
				// saves or deletes.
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
			// Commits only the in-memory edits by dropping the snapshot; nothing is written until
			// SaveAsync.
			this._backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged() 
		{
			if (this.RowChanged != null) this.RowChanged(this); 
		}

		public static void LoadAsync(Action<List<FacturationPeriodeRow>> callback, RowLoader<FacturationPeriodeRow> rowLoader = null)
		{
			// An empty loader Select falls back to SelectClause. With Distinct set, "SELECT"
			// becomes "SELECT DISTINCT". A non-empty loader Sql replaces the whole " FROM
			// facturation_periode t" tail, e.g. " FROM facturation_periode t WHERE bc_id = 5".
			var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;			
			var sql = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct? "SELECT DISTINCT": "SELECT") 
				 + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

			// The reader callback is not marshalled, so the user callback is posted to the
			// dispatcher further down.
			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			
			command.ExecuteReader(result =>
			{
				var list = new List<FacturationPeriodeRow>();
				using (var reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;

					while (reader.Read())
					{						
		var row = new FacturationPeriodeRow();
		// Inserted marks a row that already exists in the database, so a later SaveAsync sends
		// UPDATE rather than INSERT.
		row.RowState = RowState.Inserted;
		// The ordinals must follow the SelectClause order. Id is read without a null check, so the
		// id column must be non-null.
		row._current = new FacturationPeriodeRecord()			{
BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
DateDebut = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),
DateFacturation = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2),
DateFin = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
Description = reader.IsDbNull(4) ? (string)null : reader.GetString(4),
Id = reader.GetInt32(5),
ImportKey = reader.IsDbNull(6) ? (string)null : reader.GetString(6),
Statut = reader.IsDbNull(7) ? (int?)null : reader.GetInt32(7),
			};
			// Lets the caller read extra columns from the same reader position into the row.
			if (selector != null)
				selector(reader, row);
			row.Validate();
			// Validate and the selector can touch state, so dirtiness is cleared afterwards and
			// the loaded values become the original.
			row.IsDirty = false;
			row._original = row._current;
			list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			// A call made while a command is still running returns without invoking the callback.
			if (this.IsProcessing)
				return;
			if (!this.IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}

			// A deleted row is not written again; the callback still runs.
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
				// The insert and LAST_INSERT_ID run in one command, and the scalar result is the
				// generated id.
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date_debut`,`date_facturation`,`date_fin`,`description`,`id`,`import_key`,`statut`) VALUES (" + ( this._current.BcId.ToSql() ) + "," + ( this._current.DateDebut.ToSql() ) + "," + ( this._current.DateFacturation.ToSql() ) + "," + ( this._current.DateFin.ToSql() ) + "," + ( this._current.Description.ToSql() ) + "," + ( this._current.Id.ToSql() ) + "," + ( this._current.ImportKey.ToSql() ) + "," + ( this._current.Statut.ToSql() ) + ");" + @"SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result =>
				{
					// Id goes through its setter, which marks the row dirty; IsDirty is cleared a
					// few lines later, after _original takes the record with the new id.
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
				// The WHERE uses _original.Id, so changing Id updates the stored key of the
				// existing row rather than matching the new value.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + ( this._current.BcId.ToSql() ) + ",`date_debut`=" + ( this._current.DateDebut.ToSql() ) + ",`date_facturation`=" + ( this._current.DateFacturation.ToSql() ) + ",`date_fin`=" + ( this._current.DateFin.ToSql() ) + ",`description`=" + ( this._current.Description.ToSql() ) + ",`id`=" + ( this._current.Id.ToSql() ) + ",`import_key`=" + ( this._current.ImportKey.ToSql() ) + ",`statut`=" + ( this._current.Statut.ToSql() ) + " WHERE `id` = " + this._original.Id.ToSql() + "";
				// The record is copied before the asynchronous call, so _original gets the values
				// actually sent even if edits happen while the command runs.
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
			// Math.Min(int.MaxValue, 255) is 255, so texts of 256 characters or more get a
			// ContentToLong error.
			if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 255)) AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
			if (this.ImportKey != null && this.ImportKey.Length > Math.Min(int.MaxValue, 255)) AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
		}

		#endregion // Methods

		#region Row Properties

		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return this._current.BcId; }
			set
			{
				// An unchanged value neither marks the row dirty nor raises a notification.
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
		public DateTime? DateDebut
		{
			get { return this._current.DateDebut; }
			set
			{
				if (this._current.DateDebut == value)
					return;
				DateTime? oldValue = this._current.DateDebut;
				this._current.DateDebut = value;
				this.IsDirty = true;
				this.ClearErrors("DateDebut");
				OnNotify("DateDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateFacturation
		{
			get { return this._current.DateFacturation; }
			set
			{
				if (this._current.DateFacturation == value)
					return;
				DateTime? oldValue = this._current.DateFacturation;
				this._current.DateFacturation = value;
				this.IsDirty = true;
				this.ClearErrors("DateFacturation");
				OnNotify("DateFacturation");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateFin
		{
			get { return this._current.DateFin; }
			set
			{
				if (this._current.DateFin == value)
					return;
				DateTime? oldValue = this._current.DateFin;
				this._current.DateFin = value;
				this.IsDirty = true;
				this.ClearErrors("DateFin");
				OnNotify("DateFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return this._current.Description; }
			set
			{
				// Together these two checks treat null and "" as equal: changing null to "" or ""
				// to null returns before the row is marked dirty.
				if ((this._current.Description == null ? "" : this._current.Description) == (value == null ? "" : value))
					return;
				if ((this._current.Description == "" ? null : this._current.Description) == (value == "" ? null : value))
					return;
				string oldValue = this._current.Description;
				this._current.Description = value;
				this.IsDirty = true;
				this.ClearErrors("Description");
				// The length check runs again right after clearing errors, so a too-long value is
				// flagged during editing without a full Validate.
				if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 255)) AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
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

		[Display(AutoGenerateField = false)]
		public string ImportKey
		{
			get { return this._current.ImportKey; }
			set
			{
				if ((this._current.ImportKey == null ? "" : this._current.ImportKey) == (value == null ? "" : value))
					return;
				if ((this._current.ImportKey == "" ? null : this._current.ImportKey) == (value == "" ? null : value))
					return;
				string oldValue = this._current.ImportKey;
				this._current.ImportKey = value;
				this.IsDirty = true;
				this.ClearErrors("ImportKey");
				if (this.ImportKey != null && this.ImportKey.Length > Math.Min(int.MaxValue, 255)) AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ImportKey");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Statut
		{
			get { return this._current.Statut; }
			set
			{
				if (this._current.Statut == value)
					return;
				int? oldValue = this._current.Statut;
				this._current.Statut = value;
				this.IsDirty = true;
				this.ClearErrors("Statut");
				OnNotify("Statut");
			}
		}

		#endregion // Row Properties

		#region Member Variables

		private FacturationPeriodeRecord _current;
		private FacturationPeriodeRecord _original;
		/// <summary>
		/// Typed as object so that "no edit session" can be null; it holds a boxed record.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		public static string TableName;
		public static string RealTableName;

		#endregion // Member Variables

		#region Helper Structures

		/// <summary>
		/// A value type, so plain assignment between _current, _original and _backup makes
		/// independent snapshots.
		/// </summary>
		private struct FacturationPeriodeRecord
		{
			public int? BcId;
			public DateTime? DateDebut;
			public DateTime? DateFacturation;
			public DateTime? DateFin;
			public string Description;
			public int Id;
			public string ImportKey;
			public int? Statut;
		}

		#endregion

		public static void LoadAsync(int bc_id, Action<List<FacturationPeriodeRow>> callback) 
		{
		// The loader's Sql replaces the default FROM clause, so only rows with the given bc_id are
		// loaded with the standard columns.
		var rowLoader = new RowLoader<FacturationPeriodeRow>() { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()};
		LoadAsync(callback, rowLoader) ;
		}
	}

	#endregion // FacturationPeriodeRow
}
