/*
 * Holds one row of the horaire_frais table in a struct record and persists it by sending SQL text
 * through WebCommand. LoadAsync builds a SELECT, fills a new row per result record, snapshots it
 * as the original and hands the list to the UI dispatcher; the two Load helpers only supply a
 * FROM/WHERE fragment to it. Property setters mark the row dirty and raise notifications, then
 * SaveAsync picks INSERT for detached rows or UPDATE keyed on the original id. BeginEdit,
 * CancelEdit and EndEdit keep a boxed copy of the record so an edit can be rolled back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;
using System.Windows.Browser;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
	public class HoraireFraisRow : Row, IEditableObject
	{
		public const int FieldCount = 6;
		/// <summary>
		/// LoadAsync reads columns by ordinal 0 to 5, so this column order must match the reads
		/// there; the alias t comes from TableName.
		/// </summary>
		public const string SelectClause = "SELECT t.description,t.frais_id,t.horaire_id,t.id,t.statut_transfert,t.valeur";

		public static string TableName;
		public static string RealTableName;

		/// <summary>
		/// Being a struct, assigning it copies every field, which is what makes the _original and
		/// _backup snapshots independent of later edits.
		/// </summary>
		private struct HoraireFraisRecord 
		{
			public string Description;
			public int FraisId;
			public int HoraireId;
			public int Id;
			public int StatutTransfert;
			public decimal? Valeur;
		}

		static HoraireFraisRow() 
		{
			// The aliased name is used in SELECT and in the exists subqueries; statements that
			// write use RealTableName, which has no alias.
			TableName = @"horaire_frais t";
			RealTableName = @"horaire_frais";
		}

		public HoraireFraisRow()
		{
			Validate();
		}

		/// <summary>
		/// Holds a boxed copy of _current while an edit is open; null means no edit is in progress.
		/// </summary>
		object _backup;
		bool _backupIsDirty;
		HoraireFraisRecord _current;
		HoraireFraisRecord _original;

		public void BeginEdit()
		{
			// A nested BeginEdit is ignored, so the first snapshot is the one CancelEdit restores.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null) return;

			// Restores both the values and the dirty flag as they were at BeginEdit, then
			// revalidates and raises a notification with an empty property name.
			_current = (HoraireFraisRecord)_backup;
			_backup = null;

			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing) return;
			IsProcessing = true;
 
			var command = new WebCommand {
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};
 
			command.ExecuteNonQuery(result => {
				// IsProcessing is cleared before rethrowing so the guard above does not block
				// later calls after a failure.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
 
				RowState = RowState.Deleted;
 
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
 
		public void EndEdit()
		{
			// Drops the snapshot and keeps the edited values.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(Action<List<HoraireFraisRow>> callback, RowLoader<HoraireFraisRow> rowLoader = null)
		{
			var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			// Replace swaps every occurrence of SELECT in the clause, not only the first.
			select = select.Replace(@"SELECT", (rowLoader != null && rowLoader.Distinct) ? @"SELECT DISTINCT" : @"SELECT");

			// A custom Sql fragment is appended directly after the column list, so it must start
			// with its own FROM.
			var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? (" FROM " + TableName) : rowLoader.Sql);

			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result => {
				var list = new List<HoraireFraisRow>();
				var reader = result.ReadResult();
				try {
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read()) {
						var row = new HoraireFraisRow();
						// Loaded rows are marked Inserted so that SaveAsync issues an UPDATE for
						// them rather than an INSERT.
						row.RowState = RowState.Inserted;
						row._current.Description = reader.IsDbNull(0) ? (string)null : reader.GetString(0);
						row._current.FraisId = reader.GetInt32(1);
						row._current.HoraireId = reader.GetInt32(2);
						row._current.Id = reader.GetInt32(3);
						row._current.StatutTransfert = reader.GetInt32(4);
						row._current.Valeur = !reader.IsDbNull(5) ? reader.GetDecimal(5) : (decimal?)null;
 
						// The selector runs before the dirty flag is reset and the original is
						// snapshotted, so values it sets are not counted as edits.
						if (selector != null) selector(reader, row);
 
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;

						list.Add(row);
					}
				}
				finally { if (reader != null) reader.Dispose(); }

				// The command is not synchronized with the dispatcher, so the callback is
				// marshalled to the UI thread here.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback) 
		{
			if (IsProcessing) return;

			// Clean rows and deleted rows send nothing, but the callback is still invoked.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}

			if (RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();
				return;
			}
 
			IsProcessing = true;
			var command = new WebCommand();
			if (RowState == RowState.Detached) { 
				command.CommandText = "INSERT INTO " + RealTableName + " (`description`,`frais_id`,`horaire_id`,`id`,`statut_transfert`,`valeur`) VALUES (" + _current.Description.ToSql() + "," + _current.FraisId.ToSql() + "," + _current.HoraireId.ToSql() + "," + _current.Id.ToSql() + "," + _current.StatutTransfert.ToSql() + "," + _current.Valeur.ToSql() + ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result => {
					// The id comes from LAST_INSERT_ID and goes through the Id setter, which sets
					// IsDirty; it is reset to false afterward.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
			else {
				// The WHERE clause uses the original id, so a changed Id is written as the row's
				// new key.
				command.CommandText = "UPDATE " + RealTableName + " SET `description`=" + _current.Description.ToSql() + ",`frais_id`=" + _current.FraisId.ToSql() + ",`horaire_id`=" + _current.HoraireId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`statut_transfert`=" + _current.StatutTransfert.ToSql() + ",`valeur`=" + _current.Valeur.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
				// The record is copied before the call, so edits made while the update runs are
				// not recorded as the saved original.
				var saved = _current;
				command.ExecuteNonQuery(result => {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;

					RowState = RowState.Inserted;
 
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
		}

		public override void Validate()
		{
			base.Validate();
			// Math.Min(int.MaxValue, 100) is 100, so a 101-character description gets an error and
			// a 100-character one does not.
			if (Description != null && Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
		}

		[Display(AutoGenerateField=false)]
		public string Description
		{
			get { return _current.Description; }
			set
			{ 
				// null and empty string count as equal, so switching between them neither marks
				// the row dirty nor raises a notification.
				if ((_current.Description ?? "") == (value ?? "")) return;
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
				var __previous = _current.Description;
				_current.Description = value;

				IsDirty = true;
				ClearErrors("Description");
				if (Description != null && Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Description");
			}
		}

		[Display(AutoGenerateField=false)]
		public int FraisId
		{
			get { return _current.FraisId; }
			set
			{ 
				if (_current.FraisId == value) return;
				var __previous = _current.FraisId;
				_current.FraisId = value;

				IsDirty = true;
				ClearErrors("FraisId");
				OnNotify("FraisId");
			}
		}

		[Display(AutoGenerateField=false)]
		public int HoraireId
		{
			get { return _current.HoraireId; }
			set
			{ 
				if (_current.HoraireId == value) return;
				var __previous = _current.HoraireId;
				_current.HoraireId = value;

				IsDirty = true;
				ClearErrors("HoraireId");
				OnNotify("HoraireId");
			}
		}

		[Display(AutoGenerateField=false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{ 
				if (_current.Id == value) return;
				var __previous = _current.Id;
				_current.Id = value;

				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[Display(AutoGenerateField=false)]
		public int StatutTransfert
		{
			get { return _current.StatutTransfert; }
			set
			{ 
				if (_current.StatutTransfert == value) return;
				var __previous = _current.StatutTransfert;
				_current.StatutTransfert = value;

				IsDirty = true;
				ClearErrors("StatutTransfert");
				OnNotify("StatutTransfert");
			}
		}

		[Display(AutoGenerateField=false)]
		public decimal? Valeur
		{
			get { return _current.Valeur; }
			set
			{ 
				// Nullable comparison treats null and 0 as different, so either change marks the
				// row dirty.
				if (_current.Valeur == value) return;
				var __previous = _current.Valeur;
				_current.Valeur = value;

				IsDirty = true;
				ClearErrors("Valeur");
				OnNotify("Valeur");
			}
		}

		// Load functions.

		public static void LoadRemplacementASync(int remplacement, Action<List<HoraireFraisRow>> callback)
		{
			// Selects fees whose horaire belongs to the given remplacement id.
			var rowLoader = new RowLoader<HoraireFraisRow> {
				Sql = " FROM " + TableName + " WHERE exists ( select 1 from horaire h where t.horaire_id = h.id and h.remplacement_id = " + remplacement.ToSql() + ")"
			};

			LoadAsync(callback, rowLoader);
		}

		public static void LoadExistsASync(string exists, Action<List<HoraireFraisRow>> callback)
		{
			// The text is placed as-is inside IN (...), so it must be a comma-separated list such
			// as "3,7", which yields in (3,7).
			var rowLoader = new RowLoader<HoraireFraisRow> {
				Sql = " FROM " + TableName + " WHERE exists ( select 1 from horaire h where t.horaire_id = h.id and h.remplacement_id in (" + exists.ToString() + "))"
			};

			LoadAsync(callback, rowLoader);
		}
	}
}
