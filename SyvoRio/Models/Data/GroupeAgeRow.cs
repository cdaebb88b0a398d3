/*
 * Maps one groupe_age database row to an editable, validating object whose field values sit in a
 * private record struct. LoadAsync runs a SELECT through WebCommand, fills a record per result row
 * and copies it to _original, then hands the list to the UI dispatcher. Property setters change
 * only _current, mark the row dirty and revalidate. SaveAsync then sends an INSERT (Detached rows)
 * or an UPDATE keyed on _original.Id, and DeleteAsync removes the row by its current Id.
 * BeginEdit, CancelEdit and EndEdit snapshot and restore _current for IEditableObject callers.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models;
using SyvoRio.Models.Data;


namespace SyvoRio.Models.Data
{

	public class GroupeAgeRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the column count of SelectClause.
		/// </summary>
		public const int FieldCount = 7;

		/// <summary>
		/// Column order here fixes the reader ordinals 0 to 6 used in LoadAsync.
		/// </summary>
		public const string SelectClause = "SELECT t.age_max,t.age_min,t.bc_id,t.description,t.id,t.import_key,t.ratio";

		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; boxing copies the struct, so later edits to
		/// _current leave it unchanged. Null means no edit is open.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;

		private GroupeAgeRecord _current;
		/// <summary>
		/// The values last read from or written to the database; SaveAsync's UPDATE finds the row
		/// by _original.Id, so changing Id still updates the stored row.
		/// </summary>
		private GroupeAgeRecord _original;

		private struct GroupeAgeRecord
		{
			public int? AgeMax;

			public int? AgeMin;

			public int? BcId;

			public string Description;

			public int Id;

			public string ImportKey;

			public int? Ratio;

		}

		public static string TableName;

		public static string RealTableName;

		static GroupeAgeRow()
		{
			TableName = "groupe_age t";
			RealTableName = "groupe_age";
		}


		public GroupeAgeRow()
		{
			// Runs the length checks at once so a new row starts with its error state set.
			Validate();
		}


		public void BeginEdit()
		{
			// Only the first BeginEdit takes a snapshot; nested calls are ignored until EndEdit or
			// CancelEdit clears _backup.
			if (this._backup != null) return;
			this._backup = this._current;
			this._backupIsDirty = this.IsDirty;
			this.OnBeginEdit();
		}


		public void CancelEdit()
		{
			if (this._backup == null)
				return;
			// Restores every field at once and bypasses the setters, so Validate and a
			// notification for all properties are run by hand afterwards.
			this._current = (GroupeAgeRecord)this._backup;
			this._backup = null;
			this.IsDirty = this._backupIsDirty;
			this.Validate();
			this.OnNotify("");
		}


		public void DeleteAsync(Action callback)
		{
			// A save or delete already running makes this call a no-op, and the callback is not
			// invoked.
			if (this.IsProcessing)
				return;
			this.IsProcessing = true;
			WebCommand command = new WebCommand()
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + this._current.Id.ToSql()
			};
			command.ExecuteNonQuery(delegate(WebResult<int> result)
			{
				// ReadResult throws if the command failed; IsProcessing is reset first so the row
				// can be retried, and the exception goes on to the caller of the handler.
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				this.RowState = RowState.Deleted;
				this.IsProcessing = false;
				this.IsDirty = false;
				if (callback != null) callback();
			});
		}


		public void EndEdit()
		{
			this._backup = null;
		}


		protected override void OnBeginEdit()
		{
		}


		private void OnRowChanged()
		{
			if (this.RowChanged != null)
				this.RowChanged(this);
		}


		public static void LoadAsync(Action<List<GroupeAgeRow>> callback, RowLoader<GroupeAgeRow> rowLoader = null)
		{
			string select = rowLoader==null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// Replace acts on every "SELECT" in the string; with Distinct set, "SELECT
			// t.age_max,..." becomes "SELECT DISTINCT t.age_max,...".
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// A loader's Sql replaces the whole FROM part, which is how the bc overload adds its
			// WHERE clause.
			string command = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			// The result handler is not run on the dispatcher, so rows are built off the UI thread
			// and only the callback is posted back.
			WebCommand wc = new WebCommand() { CommandText = command, IsSynchronizedWithDispatcher = false };
			wc.ExecuteReader(delegate(WebResult<WebReader> result)
			{
				var list = new List<GroupeAgeRow>();
				using (WebReader reader = result.ReadResult())
				{
					Action<WebReader, GroupeAgeRow> selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Inserted marks a row that already exists in the table, so a later
						// SaveAsync issues an UPDATE rather than an INSERT.
						GroupeAgeRow row = new GroupeAgeRow() { RowState = RowState.Inserted };
						// Ordinals follow SelectClause, so a custom Select must keep these seven
						// columns first and in this order; id is read with no null check.
						row._current = new GroupeAgeRecord()
						{
							AgeMax = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
							AgeMin = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
							BcId = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2),
							Description = reader.IsDbNull(3) ? null : reader.GetString(3),
							Id = reader.GetInt32(4),
							ImportKey = reader.IsDbNull(5) ? null : reader.GetString(5),
							Ratio = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6)
						};
						// The loader's selector can read extra columns or adjust the row before it
						// is validated and snapshotted.
						if (selector != null) selector(reader, row);
						row.Validate();
						// Cleared after the selector and Validate, so a freshly loaded row never
						// counts as changed.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(delegate()
				{
					callback(list);
				});
			});
		}


		public void SaveAsync(Action callback)
		{
			if (this.IsProcessing)
				return;
			// A clean row or a deleted row sends nothing and invokes the callback at once.
			if (!this.IsDirty)
			{
				if (callback != null) callback();
			}
			else if (this.RowState == RowState.Deleted)
			{
				if (callback != null) callback();
			}
			else
			{
				this.IsProcessing = true;
				WebCommand command = new WebCommand();
				Action<WebResult<object>> selector = null;
				if (this.RowState == RowState.Detached)
				{
					// Values are formatted by ToSql; the trailing SELECT LAST_INSERT_ID() returns
					// the id the database assigned, which ExecuteScalar hands to the handler.
					command.CommandText = "INSERT INTO " + RealTableName + " (`age_max`,`age_min`,`bc_id`,`description`,`id`,`import_key`,`ratio`) VALUES (" + this._current.AgeMax.ToSql() + "," + this._current.AgeMin.ToSql() + "," + this._current.BcId.ToSql() + "," + this._current.Description.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.ImportKey.ToSql() + "," + this._current.Ratio.ToSql() + ");SELECT LAST_INSERT_ID();";
					command.ExecuteScalar(selector ?? (selector = delegate(WebResult<object> result)
					{
						// Assigning through the Id property sets IsDirty and raises a
						// notification; IsDirty is cleared again below once the snapshot is taken.
						try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
						_original = _current;
						this.RowState = RowState.Inserted;
						this.IsProcessing = false;
						this.IsDirty = false;
						if (callback != null) callback();
					}));
				}
				else
				{
					command.CommandText = "UPDATE " + RealTableName + " SET `age_max`=" + this._current.AgeMax.ToSql() + ",`age_min`=" + this._current.AgeMin.ToSql() + ",`bc_id`=" + this._current.BcId.ToSql() + ",`description`=" + this._current.Description.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`import_key`=" + this._current.ImportKey.ToSql() + ",`ratio`=" + this._current.Ratio.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
					// Copies the struct before the request, so _original receives exactly the
					// values that were sent even if _current changes during the round trip.
					var saved = _current;
					command.ExecuteNonQuery(delegate(WebResult<int> result)
					{
						try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
						_original = saved;
						this.RowState = RowState.Inserted;
						this.IsProcessing = false;
						this.IsDirty = false;
						if (callback != null) callback();
					});
				}
			}
		}


		[Display(AutoGenerateField = false)]
		public int? AgeMax
		{
			get
			{
				return this._current.AgeMax;
			}

			set
			{
				// Assigning the value already held is ignored, so it neither marks the row dirty
				// nor raises a notification.
				if (this._current.AgeMax == value)
					return;
				this._current.AgeMax = value;
				this.IsDirty = true;
				this.ClearErrors("AgeMax");

				this.OnNotify("AgeMax");
			}
		}


		[Display(AutoGenerateField = false)]
		public int? AgeMin
		{
			get
			{
				return this._current.AgeMin;
			}

			set
			{
				if (this._current.AgeMin == value)
					return;
				this._current.AgeMin = value;
				this.IsDirty = true;
				this.ClearErrors("AgeMin");

				this.OnNotify("AgeMin");
			}
		}


		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get
			{
				return this._current.BcId;
			}

			set
			{
				if (this._current.BcId == value)
					return;
				this._current.BcId = value;
				this.IsDirty = true;
				this.ClearErrors("BcId");

				this.OnNotify("BcId");
			}
		}


		[Display(AutoGenerateField = false)]
		public string Description
		{
			get
			{
				return this._current.Description;
			}

			set
			{
				// Null and empty are treated as the same value: changing null to "" returns here
				// and leaves IsDirty untouched.
				if ((this._current.Description??"") == (value??""))
					return;
				if ((this._current.Description=="" ? null : this._current.Description) == (value=="" ? null : value))
					return;
				this._current.Description = value;
				this.IsDirty = true;
				this.ClearErrors("Description");
				// Math.Min(int.MaxValue, 50) is 50, so a 51-character description records a
				// ContentToLong error; the value is stored anyway.
				if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 50))
					this.AddError("Description", string.Format(ErrorResources.ContentToLong, 50));

				this.OnNotify("Description");
			}
		}


		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return this._current.Id;
			}

			set
			{
				if (this._current.Id == value)
					return;
				this._current.Id = value;
				this.IsDirty = true;
				this.ClearErrors("Id");


				this.OnNotify("Id");
			}
		}


		[Display(AutoGenerateField = false)]
		public string ImportKey
		{
			get
			{
				return this._current.ImportKey;
			}

			set
			{
				if ((this._current.ImportKey??"") == (value??""))
					return;
				if ((this._current.ImportKey=="" ? null : this._current.ImportKey) == (value=="" ? null : value))
					return;
				this._current.ImportKey = value;
				this.IsDirty = true;
				this.ClearErrors("ImportKey");
				// The limit here is 255 characters; errors for this field are cleared above, so
				// only the current value's error remains.
				if (this.ImportKey != null && this.ImportKey.Length > Math.Min(int.MaxValue, 255))
					this.AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));

				this.OnNotify("ImportKey");
			}
		}


		[Display(AutoGenerateField = false)]
		public int? Ratio
		{
			get
			{
				return this._current.Ratio;
			}

			set
			{
				if (this._current.Ratio == value)
					return;
				this._current.Ratio = value;
				this.IsDirty = true;
				this.ClearErrors("Ratio");

				this.OnNotify("Ratio");
			}
		}


		public override void Validate()
		{
			// Called from the constructor, after loading and after CancelEdit; it only adds errors
			// on top of what base.Validate leaves.
			base.Validate();
			if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 50))
				this.AddError("Description", string.Format(ErrorResources.ContentToLong, 50));
			if (this.ImportKey != null && this.ImportKey.Length > Math.Min(int.MaxValue, 255))
				this.AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
		}


		public static void LoadAsync(int bc, Action<List<GroupeAgeRow>> callback)
		{
			// Leaves Select unset so SelectClause is used; the Sql replaces the default FROM with
			// a filter on bc_id.
			var loader = new RowLoader<GroupeAgeRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql() };
			LoadAsync(callback, loader);
		}
	}
}
