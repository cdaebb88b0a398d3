/*
 * Maps rows of the facturation table to bindable objects that track edits and validation. The
 * static LoadAsync overloads build a SELECT, read each result row into a private FacturationRecord
 * struct held in _current, and hand the finished list to the callback on the UI dispatcher.
 * Property setters write into _current, mark the row dirty, recheck string length limits and raise
 * change notifications. BeginEdit, CancelEdit and EndEdit snapshot and restore _current. SaveAsync
 * sends an INSERT or UPDATE depending on RowState, DeleteAsync sends a DELETE, and both ignore
 * calls made while IsProcessing is set.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.ScheduleView;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using System.ComponentModel;

namespace SyvoRio.Models.Data
{
	public class FacturationRow : Row, IEditableObject
	{
		/// <summary>
		/// Number of columns in SelectClause, indices 0 to 13; LoadCalc reads the first extra
		/// joined column at this index.
		/// </summary>
		public const int FieldCount = 14;
		/// <summary>
		/// Column order here must match the reader indices used in LoadAsync and the INSERT and
		/// UPDATE column lists in SaveAsync.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.date,t.date_creation,t.date_modification,t.facturation_periode_id,t.id,t.installation_id,t.note,t.note2,t.no_facture,t.personne_creation_id,t.personne_modification_id,t.remplacement_id,t.statut";

		/// <summary>
		/// TableName carries the alias t used by SelectClause and the WHERE clauses; RealTableName
		/// is the bare name used for INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		static FacturationRow()
		{
			TableName = "facturation t";
			RealTableName = "facturation";
		}

		/// <summary>
		/// All string fields start null here, so the length checks in Validate add no errors for a
		/// new row.
		/// </summary>
		public FacturationRow()
		{
			Validate();
		}

		/// <summary>
		/// A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot. Assigning the
		/// struct to an object field boxes a copy, so later setter changes to _current do not alter
		/// _backup.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// <summary>
		/// Unboxes the snapshot back into _current, restores the dirty flag saved by BeginEdit, and
		/// re-runs Validate so the error list matches the restored values.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null)
			{
				return;
			}

			_current = (FacturationRecord)_backup;
			_backup = null;

			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		/// <summary>
		/// A call made while another command is running returns without invoking the callback. The
		/// row is located by _current.Id. If reading the result throws, IsProcessing is cleared and
		/// the exception rethrown, leaving RowState and IsDirty unchanged and the callback
		/// uncalled.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
			{
				return;
			}

			IsProcessing = true;

			var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };

			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }

				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;

				if (callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// Only discards the snapshot; edits stay in _current and nothing is saved until SaveAsync.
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
			{
				RowChanged(this);
			}
		}

		/// <summary>
		/// The SELECT text comes from rowLoader.Select when it is non-empty, else SelectClause;
		/// with Distinct set, "SELECT t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...". A
		/// non-empty rowLoader.Sql replaces the default " FROM facturation t", so it must supply
		/// its own FROM.
		/// </summary>
		public static void LoadAsync(Action<List<FacturationRow>> callback, RowLoader<FacturationRow> rowLoader = null)
		{
			var select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
			select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			var command = new WebCommand { CommandText = select + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName), IsSynchronizedWithDispatcher = false };

			command.ExecuteReader(result =>
			{
				using (var reader = result.ReadResult())
				{
					var list = new List<FacturationRow>();
					var selector = (rowLoader != null) ? rowLoader.Selector : null;

					// An empty result still reaches the callback, as an empty list.
					while (reader.Read())
					{
						var row = new FacturationRow();
						// Loaded rows are marked Inserted so a later SaveAsync sends an UPDATE
						// rather than an INSERT. Column 5 is read without a null check.
						row.RowState = RowState.Inserted;
						row._current = new FacturationRecord
						{
							BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
							Date = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),
							DateCreation = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2),
							DateModification = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
							FacturationPeriodeId = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4),
							Id = reader.GetInt32(5),
							InstallationId = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6),
							Note = reader.IsDbNull(7) ? null : reader.GetString(7),
							Note2 = reader.IsDbNull(8) ? null : reader.GetString(8),
							NoFacture = reader.IsDbNull(9) ? null : reader.GetString(9),
							PersonneCreationId = reader.IsDbNull(10) ? null : reader.GetString(10),
							PersonneModificationId = reader.IsDbNull(11) ? null : reader.GetString(11),
							RemplacementId = reader.IsDbNull(12) ? (int?)null : reader.GetInt32(12),
							Statut = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13),
						};

						// The selector runs after the fourteen base columns are read, so it can
						// pull extra columns appended after index 13.
						if (selector != null)
						{
							selector(reader, row);
						}

						// Validation runs first, then the dirty flag is cleared and _original is
						// taken, so the UPDATE in SaveAsync targets the id as it was loaded.
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;

						list.Add(row);
					}

					// The whole reader is consumed before the list is posted to the UI dispatcher.
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}
			});
		}

		/// <summary>
		/// Each non-string setter returns early on an equal value, so nothing is marked dirty or
		/// notified; otherwise it stores the value, sets IsDirty, clears this property's errors and
		/// notifies.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			set
			{
				if (_current.BcId == value)
				{
					return;
				}

				var oldValue = _current.BcId;

				_current.BcId = value;

				IsDirty = true;

				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? Date
		{
			get { return _current.Date; }
			set
			{
				if (_current.Date == value)
				{
					return;
				}

				var oldValue = _current.Date;

				_current.Date = value;

				IsDirty = true;

				ClearErrors("Date");
				OnNotify("Date");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateCreation
		{
			get { return _current.DateCreation; }
			set
			{
				if (_current.DateCreation == value)
				{
					return;
				}

				var oldValue = _current.DateCreation;

				_current.DateCreation = value;

				IsDirty = true;

				ClearErrors("DateCreation");
				OnNotify("DateCreation");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateModification
		{
			get { return _current.DateModification; }
			set
			{
				if (_current.DateModification == value)
				{
					return;
				}

				var oldValue = _current.DateModification;

				_current.DateModification = value;

				IsDirty = true;

				ClearErrors("DateModification");
				OnNotify("DateModification");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? FacturationPeriodeId
		{
			get { return _current.FacturationPeriodeId; }
			set
			{
				if (_current.FacturationPeriodeId == value)
				{
					return;
				}

				var oldValue = _current.FacturationPeriodeId;

				_current.FacturationPeriodeId = value;

				IsDirty = true;

				ClearErrors("FacturationPeriodeId");
				OnNotify("FacturationPeriodeId");
			}
		}

		/// <summary>
		/// SaveAsync's UPDATE matches on _original.Id, so changing Id here rewrites the key of the
		/// stored row.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if (_current.Id == value)
				{
					return;
				}

				var oldValue = _current.Id;

				_current.Id = value;

				IsDirty = true;

				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? InstallationId
		{
			get { return _current.InstallationId; }
			set
			{
				if (_current.InstallationId == value)
				{
					return;
				}

				var oldValue = _current.InstallationId;

				_current.InstallationId = value;

				IsDirty = true;

				ClearErrors("InstallationId");
				OnNotify("InstallationId");
			}
		}

		/// <summary>
		/// The first check treats null and "" as equal, so setting "" over null returns without
		/// marking the row dirty. Errors are cleared before the length check, so only the latest
		/// value's error remains; the limit is 2000 characters.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Note
		{
			get { return _current.Note; }
			set
			{
				if ((_current.Note ?? "") == (value ?? ""))
				{
					return;
				}

				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
				{
					return;
				}

				var oldValue = _current.Note;

				_current.Note = value;

				IsDirty = true;

				ClearErrors("Note");
				if (Note != null && Note.Length > Math.Min(int.MaxValue, 2000))
				{
					AddError("Note", string.Format(ErrorResources.ContentToLong, 2000));
				}

				OnNotify("Note");
			}
		}

		/// <summary>
		/// Same null-or-empty comparison as Note, with a 200 character limit.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Note2
		{
			get { return _current.Note2; }
			set
			{
				if ((_current.Note2 ?? "") == (value ?? ""))
				{
					return;
				}

				if ((_current.Note2 == "" ? null : _current.Note2) == (value == "" ? null : value))
				{
					return;
				}

				var oldValue = _current.Note2;

				_current.Note2 = value;

				IsDirty = true;

				ClearErrors("Note2");
				if (Note2 != null && Note2.Length > Math.Min(int.MaxValue, 200))
				{
					AddError("Note2", string.Format(ErrorResources.ContentToLong, 200));
				}

				OnNotify("Note2");
			}
		}

		/// <summary>
		/// Same null-or-empty comparison as Note, with a 40 character limit.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string NoFacture
		{
			get { return _current.NoFacture; }
			set
			{
				if ((_current.NoFacture ?? "") == (value ?? ""))
				{
					return;
				}

				if ((_current.NoFacture == "" ? null : _current.NoFacture) == (value == "" ? null : value))
				{
					return;
				}

				var oldValue = _current.NoFacture;

				_current.NoFacture = value;

				IsDirty = true;

				ClearErrors("NoFacture");
				if (NoFacture != null && NoFacture.Length > Math.Min(int.MaxValue, 40))
				{
					AddError("NoFacture", string.Format(ErrorResources.ContentToLong, 40));
				}

				OnNotify("NoFacture");
			}
		}

		/// <summary>
		/// Same null-or-empty comparison as Note, with a 255 character limit.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string PersonneCreationId
		{
			get { return _current.PersonneCreationId; }
			set
			{
				if ((_current.PersonneCreationId ?? "") == (value ?? ""))
				{
					return;
				}

				if ((_current.PersonneCreationId == "" ? null : _current.PersonneCreationId) == (value == "" ? null : value))
				{
					return;
				}

				var oldValue = _current.PersonneCreationId;

				_current.PersonneCreationId = value;

				IsDirty = true;

				ClearErrors("PersonneCreationId");
				if (PersonneCreationId != null && PersonneCreationId.Length > Math.Min(int.MaxValue, 255))
				{
					AddError("PersonneCreationId", string.Format(ErrorResources.ContentToLong, 255));
				}

				OnNotify("PersonneCreationId");
			}
		}

		/// <summary>
		/// Same null-or-empty comparison as Note, with a 255 character limit.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string PersonneModificationId
		{
			get { return _current.PersonneModificationId; }
			set
			{
				if ((_current.PersonneModificationId ?? "") == (value ?? ""))
				{
					return;
				}

				if ((_current.PersonneModificationId == "" ? null : _current.PersonneModificationId) == (value == "" ? null : value))
				{
					return;
				}

				var oldValue = _current.PersonneModificationId;

				_current.PersonneModificationId = value;

				IsDirty = true;

				ClearErrors("PersonneModificationId");
				if (PersonneModificationId != null && PersonneModificationId.Length > Math.Min(int.MaxValue, 255))
				{
					AddError("PersonneModificationId", string.Format(ErrorResources.ContentToLong, 255));
				}

				OnNotify("PersonneModificationId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? RemplacementId
		{
			get { return _current.RemplacementId; }
			set
			{
				if (_current.RemplacementId == value)
				{
					return;
				}

				var oldValue = _current.RemplacementId;

				_current.RemplacementId = value;

				IsDirty = true;

				ClearErrors("RemplacementId");
				OnNotify("RemplacementId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Statut
		{
			get { return _current.Statut; }
			set
			{
				if (_current.Statut == value)
				{
					return;
				}

				var oldValue = _current.Statut;

				_current.Statut = value;

				IsDirty = true;

				ClearErrors("Statut");
				OnNotify("Statut");
			}
		}

		/// <summary>
		/// Loads every row of one billing period; the Sql starts with " FROM" because it replaces
		/// the default FROM clause.
		/// </summary>
		public static void LoadAsync(int periode, Action<List<FacturationRow>> callback)
		{
			var rowLoader = new RowLoader<FacturationRow>();
			rowLoader.Sql = " FROM " + TableName + " WHERE facturation_periode_id = " + periode.ToSql();
			FacturationRow.LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// The bc_id and period filters and statut &gt;= 0 are always applied; the installation,
		/// statut and entity filters are added only when IsDefined returns true for them. The inner
		/// join leaves out rows with no matching installation, in both the count and the page.
		/// </summary>
		public static void LoadAsyncRanged(string rangeFilter, int pageCount, int pageIndex, int pageSize, int bc_id, int installation, int facturation_periode, int statut, int entiteId, Action<List<FacturationRow>, int> callback)
		{
			var sql = " FROM " + TableName +
					  " inner join installation i on i.id = t.installation_id " +
					  " left outer join personne pc on pc.id = t.personne_creation_id " +
					  " left outer join personne pm on pm.id = t.personne_modification_id" +
					  " WHERE t.statut >= 0 and t.bc_id = " + bc_id.ToSql() + " and t.facturation_periode_id = " + facturation_periode.ToSql() + 
					  (installation.IsDefined() ? " and t.installation_id = " + installation.ToSql() : "") + 
					  (statut.IsDefined() ? " and t.statut = " + statut.ToSql() : "") + 
					  (entiteId.IsDefined() ? " and t.installation_id in ( select id from installation where entite_id = " + entiteId.ToSql() + ")" : "");

			// The count query runs first and the page query is started inside its callback, so the
			// total is known when the list arrives. The callback's second argument is this
			// COUNT(*) of matching rows.
			var command = new WebCommand {CommandText = "SELECT COUNT(*) " + sql};

			int _pageCount = 0;

			command.ExecuteScalar(r =>
			{
				_pageCount = Convert.ToInt32(r.ReadResult());

				// pageIndex is zero-based: pageIndex 2 with pageSize 25 gives LIMIT 50, 25, rows
				// 51 to 75 in installation name order.
				var limits = " ORDER BY I.NOM LIMIT " + (pageIndex * pageSize) + ", " + pageSize;

				var rowLoader = new RowLoader<FacturationRow>();
				// These three columns follow the fourteen of SelectClause, landing at indices 14,
				// 15 and 16 for LoadCalc. MySQL CONCAT returns NULL when any argument is NULL, so
				// a missing person yields NULL.
				rowLoader.Sql = ", i.nom, concat(pc.prenom, ' ', pc.nom), concat(pm.prenom, ' ', pm.nom) " + sql + limits;
				rowLoader.Selector = LoadCalc;

				FacturationRow.LoadAsync(list => callback(list, _pageCount), rowLoader);
			});
		}		
		
		/// <summary>
		/// Indices must follow the column order set in LoadAsyncRanged; each read passes "" as its
		/// second argument.
		/// </summary>
		private static void LoadCalc(WebReader w, FacturationRow r)
		{
			r.InstallationDesc = w.GetString(FacturationRow.FieldCount, "");
			r.CreationNom = w.GetString(15, "");
			r.ModificationNom = w.GetString(16, "");
		}
		
		/// <summary>
		/// These joined display values set no dirty flag and add no errors, and SaveAsync never
		/// writes them.
		/// </summary>
		public string InstallationDesc
		{
			get { return _current.InstallationDesc; }
			set { if (_current.InstallationDesc == value) return; _current.InstallationDesc = value; OnNotify("InstallationDesc");}
		}		
		
		public string ModificationNom
		{
			get { return _current.ModificationNom; }
			set { if (_current.ModificationNom == value) return; _current.ModificationNom = value; OnNotify("ModificationNom");}
		}		
		
		public string CreationNom
		{
			get { return _current.CreationNom; }
			set { if (_current.CreationNom == value) return; _current.CreationNom = value; OnNotify("CreationNom");}
		}
		
		
		/// <summary>
		/// Runs after base.Validate and re-adds the same length errors the string setters check;
		/// both sets of limits must be changed together.
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			if (Note != null && Note.Length > Math.Min(int.MaxValue, 2000))
			{
				AddError("Note", string.Format(ErrorResources.ContentToLong, 2000));
			}
			if (Note2 != null && Note2.Length > Math.Min(int.MaxValue, 200))
			{
				AddError("Note2", string.Format(ErrorResources.ContentToLong, 200));
			}
			if (NoFacture != null && NoFacture.Length > Math.Min(int.MaxValue, 40))
			{
				AddError("NoFacture", string.Format(ErrorResources.ContentToLong, 40));
			}
			if (PersonneCreationId != null && PersonneCreationId.Length > Math.Min(int.MaxValue, 255))
			{
				AddError("PersonneCreationId", string.Format(ErrorResources.ContentToLong, 255));
			}
			if (PersonneModificationId != null && PersonneModificationId.Length > Math.Min(int.MaxValue, 255))
			{
				AddError("PersonneModificationId", string.Format(ErrorResources.ContentToLong, 255));
			}
		}

		/// <summary>
		/// Checks run in order: a call during a running command returns with no callback; a clean
		/// row or a Deleted row gets its callback at once with no command sent. Detached rows are
		/// inserted, all others updated.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
			{
				return;
			}

			if (!IsDirty)
			{
				if (callback != null)
				{
					callback();
				}

				return;
			}

			if (this.RowState == RowState.Deleted)
			{
				if (callback != null)
				{
					callback();
				}

				return;
			}

			IsProcessing = true;

			var command = new WebCommand();
			
			if (this.RowState == RowState.Detached)
			{
				// The id column is sent with the current value, and SELECT LAST_INSERT_ID()
				// returns the key MySQL assigned, which is written back through the Id setter.
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date`,`date_creation`,`date_modification`,`facturation_periode_id`,`id`,`installation_id`,`note`,`note2`,`no_facture`,`personne_creation_id`,`personne_modification_id`,`remplacement_id`,`statut`) VALUES (" + _current.BcId.ToSql() + "," + _current.Date.ToSql() + "," + _current.DateCreation.ToSql() + "," + _current.DateModification.ToSql() + "," + _current.FacturationPeriodeId.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Note.ToSql() + "," + _current.Note2.ToSql() + "," + _current.NoFacture.ToSql() + "," + _current.PersonneCreationId.ToSql() + "," + _current.PersonneModificationId.ToSql() + "," + _current.RemplacementId.ToSql() + "," + _current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();";
		
				command.ExecuteScalar(result =>
				{
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					// _original is taken after the new Id is set, so a later UPDATE matches the
					// inserted row.
					_original = _current;

					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
					{
						callback();
					}
				});
			}
			else
			{
				// Matching on _original.Id lets an edited Id still find the stored row.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`date_creation`=" + _current.DateCreation.ToSql() + ",`date_modification`=" + _current.DateModification.ToSql() + ",`facturation_periode_id`=" + _current.FacturationPeriodeId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`note2`=" + _current.Note2.ToSql() + ",`no_facture`=" + _current.NoFacture.ToSql() + ",`personne_creation_id`=" + _current.PersonneCreationId.ToSql() + ",`personne_modification_id`=" + _current.PersonneModificationId.ToSql() + ",`remplacement_id`=" + _current.RemplacementId.ToSql() + ",`statut`=" + _current.Statut.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

				// Copies the values being sent; that copy, not _current at completion time,
				// becomes _original.
				var saved = _current;
				command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;

					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
					{
						callback();
					}
				});
			}
		}

		/// <summary>
		/// A value type, so every assignment among _current, _original and _backup copies all
		/// fields. The last three fields hold joined display values that are never written to the
		/// table.
		/// </summary>
		private struct FacturationRecord
		{
			public int? BcId;
			public DateTime? Date;
			public DateTime? DateCreation;
			public DateTime? DateModification;
			public int? FacturationPeriodeId;
			public int Id;
			public int? InstallationId;
			public string Note;
			public string Note2;
			public string NoFacture;
			public string PersonneCreationId;
			public string PersonneModificationId;
			public int? RemplacementId;
			public int? Statut;
			
			public string InstallationDesc;
			public string ModificationNom;
			public string CreationNom;
		}

		/// <summary>
		/// Live values read and written by every property.
		/// </summary>
		private FacturationRecord _current;
		/// <summary>
		/// Values as last loaded or saved; its Id selects the row in UPDATE.
		/// </summary>
		private FacturationRecord _original;
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null when no edit is open.
		/// </summary>
		private object _backup;
		/// <summary>
		/// Dirty flag at BeginEdit time, restored by CancelEdit.
		/// </summary>
		private bool _backupIsDirty;
	}
}
