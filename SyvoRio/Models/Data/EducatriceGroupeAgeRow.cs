/*
 * Maps rows of the educatrice_groupe_age table, keyed by the pair groupe_age_id and personne_id,
 * to an editable, validating object that talks to the server through WebCommand. LoadAsync builds
 * a SELECT, reads each result row into a private record and marks the row as already stored. The
 * property setters change that record, mark the row dirty and recheck PersonneId. SaveAsync sends
 * an INSERT for detached rows or an UPDATE matched on the last loaded or saved key, and
 * DeleteAsync removes the row matched on its current key; BeginEdit, CancelEdit and EndEdit
 * snapshot and restore the record for IEditableObject callers.
 */
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Security;

namespace SyvoRio.Models.Data
{
	#region Row

	public class EducatriceGroupeAgeRow : Row, IEditableObject
	{
		/// <summary>
		/// Matches the two columns of SelectClause, which LoadAsync reads by position 0 and 1.
		/// </summary>
		public const int FieldCount = 2;

		/// <summary>
		/// Columns carry the t alias, so they resolve against TableName but not RealTableName.
		/// </summary>
		public const string SelectClause = @"SELECT t.groupe_age_id,t.personne_id";

		/// <summary>
		/// Values the properties read and write; being a struct it is copied on every assignment,
		/// which keeps the snapshot in _backup and _original apart from later edits.
		/// </summary>
		private EducatriceGroupeAgeRecord _current;

		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is open.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;

		/// <summary>
		/// Key as last read from or written to the server; UPDATE matches on it, so a row whose key
		/// was edited still finds its stored version.
		/// </summary>
		private EducatriceGroupeAgeRecord _original;

		/// <summary>
		/// Aliased form used in load queries; RealTableName is the bare name used by INSERT, UPDATE
		/// and DELETE.
		/// </summary>
		public static string TableName;

		public static string RealTableName;

		static EducatriceGroupeAgeRow()
		{
			TableName = "educatrice_groupe_age t";
			RealTableName = "educatrice_groupe_age";
		}

		public EducatriceGroupeAgeRow()
		{
			Validate();
		}

		/// <summary>
		/// Returns early while a snapshot exists, so nested BeginEdit calls keep the first one and
		/// CancelEdit rolls back to it.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;

			// Restores the values and the dirty flag as they were at BeginEdit, then revalidates
			// because errors added since then may no longer apply.
			_current = (EducatriceGroupeAgeRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		/// <summary>
		/// Ignored while a save or delete is in flight; the WHERE clause uses the current key, not
		/// _original.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (this.IsProcessing)
				return;
			this.IsProcessing = true;

			WebCommand cmd = new WebCommand
			{
				CommandText = @"DELETE FROM " + RealTableName + @" WHERE `groupe_age_id` = " + _current.GroupeAgeId.ToSql() + @" AND `personne_id` = " + _current.PersonneId.ToSql()
			};
			cmd.ExecuteNonQuery(result =>
			{
				// On a server error the processing flag is cleared before rethrowing, so the row
				// can be saved or deleted again; the callback is not called.
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				this.RowState = RowState.Deleted;

				this.IsProcessing = false;
				this.IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		/// <summary>
		/// Keeps the edits and drops the snapshot, so a later CancelEdit does nothing.
		/// </summary>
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

		/// <summary>
		/// With no loader the query is SelectClause followed by FROM educatrice_groupe_age t. A
		/// loader can replace the column list when its Select is not empty, replace the FROM part,
		/// ask for DISTINCT and supply a selector that reads extra columns into each row.
		/// </summary>
		public static void LoadAsync(Action<List<EducatriceGroupeAgeRow>> callback, RowLoader<EducatriceGroupeAgeRow> rowLoader = null)
		{
			string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// String.Replace changes every occurrence of SELECT in the text, including one inside
			// a subquery of a custom Select.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			string sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			WebCommand cmd = new WebCommand
			{
				CommandText = sql,
				IsSynchronizedWithDispatcher = false
			};
			// The reader runs off the dispatcher, so the list is built here and callback is
			// marshalled back with BeginInvoke.
			cmd.ExecuteReader(result =>
			{
				List<EducatriceGroupeAgeRow> list = new List<EducatriceGroupeAgeRow>();
				using (WebReader reader = result.ReadResult())
				{
					Action<WebReader, EducatriceGroupeAgeRow> selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Inserted marks the row as already on the server, so a later SaveAsync
						// sends UPDATE rather than INSERT.
						EducatriceGroupeAgeRow row = new EducatriceGroupeAgeRow
						{
							RowState = RowState.Inserted,
							_current = new EducatriceGroupeAgeRecord
							{
								GroupeAgeId = reader.GetInt32(0),
								PersonneId = reader.GetString(1)
							}

						};
						if (selector != null)
							selector(reader, row);
						row.Validate();
						// Cleared after the initializer and selector, so values set while loading
						// do not count as edits.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Clean rows and deleted rows call back at once without a request; a row still processing
		/// returns without calling back.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if (this.IsProcessing)
				return;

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
            
			WebCommand cmd = new WebCommand();
			// Captures the values being sent so that, on success, they become _original and the
			// next UPDATE matches on them.
			EducatriceGroupeAgeRecord saved = _current;

			// Example: a loaded row changed from key (3, a) to (4, a) sends SET groupe_age_id=4
			// with a WHERE on groupe_age_id 3 and personne_id a.
			if (this.RowState == RowState.Detached)
				cmd.CommandText = @"INSERT INTO " + RealTableName + @" (`groupe_age_id`,`personne_id`) VALUES (" + _current.GroupeAgeId.ToSql() + @"," + _current.PersonneId.ToSql() + @")";
			else
				cmd.CommandText = @"UPDATE " + RealTableName + @" SET `groupe_age_id`=" + _current.GroupeAgeId.ToSql() + @",`personne_id`=" + _current.PersonneId.ToSql() + @" WHERE `groupe_age_id` = " + _original.GroupeAgeId.ToSql() + @" AND `personne_id` = " + _original.PersonneId.ToSql() + @"";
			
			cmd.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				this.RowState = RowState.Inserted;
				this._original = saved;

				this.IsProcessing = false;
				this.IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		public override void Validate()
		{
			base.Validate();

			if (string.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);

			// Rejects a PersonneId longer than 255 characters; Math.Min leaves the limit at 255.
			if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
				AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));

		}

		[Display(AutoGenerateField = false)]
		public int GroupeAgeId
		{
			get
			{
				return _current.GroupeAgeId;
			}
			set
			{
				if (_current.GroupeAgeId == value)
					return;
				int oldValue = _current.GroupeAgeId;
				_current.GroupeAgeId = value;
				IsDirty = true;
				ClearErrors("GroupeAgeId");
				OnNotify("GroupeAgeId");
			}
		}

		[Display(AutoGenerateField = false)]
		public string PersonneId
		{
			get
			{
				return _current.PersonneId;
			}
			set
			{
				// Null and empty string count as the same value, so switching between them neither
				// marks the row dirty nor notifies.
				if ((_current.PersonneId ?? "") == (value ?? ""))
					return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;
				string oldValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				// Only the PersonneId errors are recomputed here; the full Validate runs on
				// construction, load and CancelEdit.
				if (string.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);

				if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
					AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}

		/// <summary>
		/// Loads the rows whose personne_id equals personne.
		/// </summary>
		public static void LoadAsync(string personne, Action<List<EducatriceGroupeAgeRow>> callback)
		{
			RowLoader<EducatriceGroupeAgeRow> rowLoader = new RowLoader<EducatriceGroupeAgeRow>
			{
				Sql = " FROM " + TableName + " WHERE personne_id = " + personne.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Loads rows whose person has bc_id equal to bc, keeping through the join only persons
		/// with statut 208.
		/// </summary>
		public static void LoadAsync(int bc, Action<List<EducatriceGroupeAgeRow>> callback)
		{
			RowLoader<EducatriceGroupeAgeRow> rowLoader = new RowLoader<EducatriceGroupeAgeRow>
			{
				Sql = " FROM " + TableName + " inner join personne p on p.id = t.personne_id and p.statut = 208 WHERE p.bc_id = " + bc.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		private struct EducatriceGroupeAgeRecord
		{
			public int GroupeAgeId;
			public string PersonneId;
		}
	}

	#endregion Row

	/// <summary>
	/// Lists the columns in SelectClause order, followed by Invalid and ALL.
	/// </summary>
	public enum EducatriceGroupeAgeField
	{
		GroupeAgeId,
		PersonneId,
		Invalid,
		ALL
	}

}
