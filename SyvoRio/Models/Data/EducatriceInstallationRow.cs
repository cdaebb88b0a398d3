/*
 * Maps rows of the educatrice_installation table, keyed by installation_id and personne_id with a
 * boolean demande_conge column, to an editable, validating object backed by WebCommand. The
 * loaders build a SELECT, read each result row into a private record and mark the row as already
 * stored; the setters change that record, mark the row dirty and recheck PersonneId. SaveAsync
 * sends an INSERT for detached rows or an UPDATE matched on the key as last loaded or saved, and
 * DeleteAsync removes the row matched on its current key. BeginEdit, CancelEdit and EndEdit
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

	public class EducatriceInstallationRow : Row, IEditableObject
	{
		/// <summary>
		/// Matches the three columns of SelectClause, read by position 0 to 2 in LoadAsync.
		/// </summary>
		public const int FieldCount = 3;

		/// <summary>
		/// Columns carry the t alias defined in TableName.
		/// </summary>
		public const string SelectClause = @"SELECT t.demande_conge,t.installation_id,t.personne_id";

		/// <summary>
		/// Values the properties read and write; as a struct every assignment copies it, which
		/// keeps _original and _backup apart from later edits.
		/// </summary>
		private EducatriceInstallationRecord _current;

		/// <summary>
		/// Key as last read from or written to the server; UPDATE matches on it so an edited key
		/// still finds the stored row.
		/// </summary>
		private EducatriceInstallationRecord _original;

		/// <summary>
		/// Boxed copy of _current made by BeginEdit; null means no edit is open.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;

		public static string TableName;

		public static string RealTableName;

		/// <summary>
		/// TableName carries the t alias for load queries; RealTableName is the bare name used by
		/// INSERT, UPDATE and DELETE.
		/// </summary>
		static EducatriceInstallationRow()
		{
			TableName = "educatrice_installation t";
			RealTableName = "educatrice_installation";
		}

		public EducatriceInstallationRow()
		{
			Validate();
		}

		/// <summary>
		/// Returns early while a snapshot exists, so nested calls keep the first one.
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

			// Puts back the values and dirty flag from BeginEdit and revalidates, since errors set
			// by setters after it may no longer apply.
			_current = (EducatriceInstallationRecord)_backup;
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
				CommandText = @"DELETE FROM " + RealTableName + @" WHERE `installation_id` = " + _current.InstallationId.ToSql() + @" AND `personne_id` = " + _current.PersonneId.ToSql()
			};
			cmd.ExecuteNonQuery(result =>
			{
				// A server error clears the processing flag before rethrowing, so the row can be
				// retried; the callback is skipped.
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
		/// With no loader the query is SelectClause followed by FROM educatrice_installation t; a
		/// loader may replace the column list when its Select is not empty, replace the FROM part,
		/// request DISTINCT and add a selector for extra columns.
		/// </summary>
		public static void LoadAsync(Action<List<EducatriceInstallationRow>> callback, RowLoader<EducatriceInstallationRow> rowLoader = null)
		{
			string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// Replace acts on every SELECT in the text, so a custom Select with a subquery gets
			// DISTINCT there too.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			string sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			WebCommand cmd = new WebCommand
			{
				CommandText = sql,
				IsSynchronizedWithDispatcher = false
			};
			// Runs off the dispatcher, so the finished list is handed to callback through
			// BeginInvoke.
			cmd.ExecuteReader(result =>
			{
				List<EducatriceInstallationRow> list = new List<EducatriceInstallationRow>();
				using (WebReader reader = result.ReadResult())
				{
					Action<WebReader, EducatriceInstallationRow> selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Inserted marks the row as stored, so SaveAsync will send UPDATE for it.
						EducatriceInstallationRow row = new EducatriceInstallationRow
						{
							RowState = RowState.Inserted,
							_current = new EducatriceInstallationRecord
							{
								DemandeConge = reader.GetBoolean(0),
								InstallationId = reader.GetInt32(1),
								PersonneId = reader.GetString(2)
							}

						};
						if (selector != null)
							selector(reader, row);
						// Copied before the selector's changes are discarded as edits: IsDirty is
						// cleared below, so values set while loading are not saved back.
						row._original = row._current;
						row.Validate();
						row.IsDirty = false;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Clean or deleted rows call back at once with no request; a row still processing returns
		/// without calling back.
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
            
			// Snapshot of the values being sent; on success it becomes _original so the next
			// UPDATE matches on them.
			EducatriceInstallationRecord saved = _current;
			WebCommand cmd = new WebCommand();

			// demande_conge is written in both statements but is not part of the WHERE, since it
			// is not a key column.
			if (this.RowState == RowState.Detached)
				cmd.CommandText = @"INSERT INTO " + RealTableName + @" (`demande_conge`,`installation_id`,`personne_id`) VALUES (" + _current.DemandeConge.ToSql() + @"," + _current.InstallationId.ToSql() + @"," + _current.PersonneId.ToSql() + @")";
			else
				cmd.CommandText = @"UPDATE " + RealTableName + @" SET `demande_conge`=" + _current.DemandeConge.ToSql() + @",`installation_id`=" + _current.InstallationId.ToSql() + @",`personne_id`=" + _current.PersonneId.ToSql() + @" WHERE `installation_id` = " + _original.InstallationId.ToSql() + @" AND `personne_id` = " + _original.PersonneId.ToSql() + @"";
			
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
		public bool DemandeConge
		{
			get
			{
				return _current.DemandeConge;
			}
			set
			{
				// DemandeConge and InstallationId have no validation, so their setters only clear
				// any errors on the field.
				if (_current.DemandeConge == value)
					return;
				bool oldValue = _current.DemandeConge;
				_current.DemandeConge = value;
				IsDirty = true;
				ClearErrors("DemandeConge");
				OnNotify("DemandeConge");
			}
		}

		[Display(AutoGenerateField = false)]
		public int InstallationId
		{
			get
			{
				return _current.InstallationId;
			}
			set
			{
				if (_current.InstallationId == value)
					return;
				int oldValue = _current.InstallationId;
				_current.InstallationId = value;
				IsDirty = true;
				ClearErrors("InstallationId");
				OnNotify("InstallationId");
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
				// Null and empty string count as equal, so switching between them neither marks
				// the row dirty nor notifies.
				if ((_current.PersonneId ?? "") == (value ?? ""))
					return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;
				string oldValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				// Recomputes only the PersonneId errors; the full Validate runs on construction,
				// load and CancelEdit.
				if (string.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);

				if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
					AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}

		/// <summary>
		/// Loads the rows for personne, keeping through the join only installations with statut
		/// 208.
		/// </summary>
		public static void LoadAsync(string personne, Action<List<EducatriceInstallationRow>> callback)
		{
			RowLoader<EducatriceInstallationRow> rowLoader = new RowLoader<EducatriceInstallationRow>
			{
				Sql = " FROM " + TableName + " inner join installation i on t.installation_id = i.id and i.statut = 208 WHERE t.personne_id = " + personne.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Loads the rows for one installation, keeping through the join only persons with statut
		/// 208.
		/// </summary>
		public static void LoadAsync(int installation, Action<List<EducatriceInstallationRow>> callback)
		{
			RowLoader<EducatriceInstallationRow> rowLoader = new RowLoader<EducatriceInstallationRow>
			{
				Sql = " FROM " + TableName + " inner join personne p on p.id = t.personne_id and p.statut = 208 WHERE t.installation_id = " + installation.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Loads rows whose person has bc_id equal to bcId, with the same person statut filter as
		/// the installation loader.
		/// </summary>
		public static void LoadBcAsync(int bcId, Action<List<EducatriceInstallationRow>> callback)
		{
			RowLoader<EducatriceInstallationRow> rowLoader = new RowLoader<EducatriceInstallationRow>
			{
				Sql = " FROM " + TableName + " inner join personne p on p.id = t.personne_id and p.statut = 208 WHERE p.bc_id = " + bcId.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		private struct EducatriceInstallationRecord
		{
			public bool DemandeConge;
			public int InstallationId;
			public string PersonneId;
		}
	}

	#endregion Row

	/// <summary>
	/// Lists the columns in SelectClause order, followed by Invalid and ALL.
	/// </summary>
	public enum EducatriceInstallationField
	{
		DemandeConge,
		InstallationId,
		PersonneId,
		Invalid,
		ALL
	}

}
