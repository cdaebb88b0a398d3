/*
 * Maps one row of the presence_periode table to an editable object and sends its SQL through
 * WebCommand. Its values live in a private record struct kept twice: _current holds edits and
 * _original holds the values last read or saved, so an UPDATE can find the row by its earlier Id.
 * LoadAsync builds a SELECT, reads each result row by column position and hands the list to the
 * callback on the UI dispatcher; the two LoadPeriode methods only supply WHERE clauses. SaveAsync
 * issues an INSERT for a detached row and an UPDATE otherwise, and DeleteAsync removes the row by
 * Id. While one of these commands is pending, IsProcessing makes further save or delete calls
 * return without acting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SyvoRio.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
	public class PresencePeriodeRow : Row, IEditableObject
	{
		public const int FieldCount = 7;
		/// <summary>
		/// Column order here fixes the reader ordinals in LoadAsync, from calendrier at 0 to id at
		/// 6, so reordering this string means changing those indexes too.
		/// </summary>
		public const string SelectClause = "SELECT t.calendrier,t.date_debut,t.date_fin,t.date_paiement,t.date_reclamation_subvention,t.date_remise_fiche_assiduite,t.id";
		/// <summary>
		/// Carries the alias t that SelectClause's columns use, so it serves only SELECT queries;
		/// INSERT, UPDATE and DELETE use RealTableName.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		/// <summary>
		/// Because this is a struct, each assignment copies all seven values, which BeginEdit,
		/// CancelEdit and the _original snapshots depend on.
		/// </summary>
		private struct PresencePeriodeRecord
		{
			public int Calendrier;
			public DateTime DateDebut;
			public DateTime DateFin;
			public DateTime DatePaiement;
			public DateTime DateReclamationSubvention;
			public DateTime DateRemiseFicheAssiduite;
			public int Id;		}

		private PresencePeriodeRecord _current;
		/// <summary> Holds the values of the row as last read from or written to the database. </summary>
		private PresencePeriodeRecord _original;

		static PresencePeriodeRow()
		{
			TableName = "presence_periode t";
			RealTableName = "presence_periode";
		}


		public PresencePeriodeRow()
		{
			Validate();
		}
		/// <summary>
		/// Holds a boxed copy of _current while an edit is open, and null otherwise; _backupIsDirty
		/// keeps the dirty flag from that moment.
		/// </summary>
		object _backup;
		bool _backupIsDirty;
		public void BeginEdit()
		{
			// A nested BeginEdit keeps the first snapshot, so CancelEdit reverts to the state
			// before the outermost call.
			if (_backup != null) return;
			_backup = this._current;
			_backupIsDirty = IsDirty;
			this.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null) return;
			
			// All seven fields revert together, and IsDirty returns to its value at BeginEdit.
			this._current = (PresencePeriodeRecord)this._backup;
			this._backup = null;
			this.IsDirty = this._backupIsDirty;
			this.Validate();
			// Passes an empty name because every field may have changed at once.
			this.OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (this.IsProcessing) return;
			IsProcessing = true;
			// The row is chosen by the Id currently held in _current.
			var sql = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
;			var command = new WebCommand
			{
				CommandText = sql
			};
			command.ExecuteNonQuery(result =>
			{
				// On a failed result IsProcessing is reset before the exception propagates,
				// leaving RowState and IsDirty unchanged.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// From here on, SaveAsync ignores this row.
				this.RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public void EndEdit()
		{
			// Drops the snapshot and keeps the edits along with their dirty flag.
			_backup = null;
		}

		public override void Validate()
		{
			base.Validate();
		}

		protected override void OnBeginEdit()
		{
			
		}

		private void OnRowChanged()
		{
			if (RowChanged != null) RowChanged(this);
		}


		/// <summary>
		/// Each setter returns early on an equal value, so setting Calendrier to 3 when it is
		/// already 3 leaves IsDirty and notifications untouched; otherwise it marks the row dirty
		/// and clears that property's errors.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Calendrier
		{
			get { return _current.Calendrier; }
			set
			{
				if (_current.Calendrier == value)
					return;
				var oldValue = _current.Calendrier;
				_current.Calendrier = value;
				IsDirty = true;
				ClearErrors("Calendrier");
				OnNotify("Calendrier");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime DateDebut
		{
			get { return _current.DateDebut; }
			set
			{
				if (_current.DateDebut == value)
					return;
				var oldValue = _current.DateDebut;
				_current.DateDebut = value;
				IsDirty = true;
				ClearErrors("DateDebut");
				OnNotify("DateDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime DateFin
		{
			get { return _current.DateFin; }
			set
			{
				if (_current.DateFin == value)
					return;
				var oldValue = _current.DateFin;
				_current.DateFin = value;
				IsDirty = true;
				ClearErrors("DateFin");
				OnNotify("DateFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime DatePaiement
		{
			get { return _current.DatePaiement; }
			set
			{
				if (_current.DatePaiement == value)
					return;
				var oldValue = _current.DatePaiement;
				_current.DatePaiement = value;
				IsDirty = true;
				ClearErrors("DatePaiement");
				OnNotify("DatePaiement");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime DateReclamationSubvention
		{
			get { return _current.DateReclamationSubvention; }
			set
			{
				if (_current.DateReclamationSubvention == value)
					return;
				var oldValue = _current.DateReclamationSubvention;
				_current.DateReclamationSubvention = value;
				IsDirty = true;
				ClearErrors("DateReclamationSubvention");
				OnNotify("DateReclamationSubvention");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime DateRemiseFicheAssiduite
		{
			get { return _current.DateRemiseFicheAssiduite; }
			set
			{
				if (_current.DateRemiseFicheAssiduite == value)
					return;
				var oldValue = _current.DateRemiseFicheAssiduite;
				_current.DateRemiseFicheAssiduite = value;
				IsDirty = true;
				ClearErrors("DateRemiseFicheAssiduite");
				OnNotify("DateRemiseFicheAssiduite");
			}
		}

		/// <summary>
		/// On a loaded row, a changed Id is written by the next UPDATE, while its WHERE still uses
		/// _original.Id.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if (_current.Id == value)
					return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}


		public static void LoadAsync(Action<List<PresencePeriodeRow>> callback, RowLoader<PresencePeriodeRow> rowLoader = null)
		{
			// With no loader or an empty Select, the standard column list is used; a custom Select
			// must still begin with these seven columns in this order.
			var sel = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			// Replace affects every occurrence, so "SELECT t.calendrier,..." becomes "SELECT
			// DISTINCT t.calendrier,...".
			sel = sel.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			// A loader's Sql replaces the whole tail of the query, so it must carry its own FROM
			// clause.
			var commandText = sel + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : (" FROM " + TableName));
			var command = new WebCommand
			{
				CommandText = commandText,
				IsSynchronizedWithDispatcher = false,
			};
			command.ExecuteReader(result =>
			{
				var list = new List<PresencePeriodeRow>();
				var reader = result.ReadResult();
				try
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Loaded rows are marked Inserted so that SaveAsync updates them instead
						// of inserting them.
						var row = new PresencePeriodeRow
						{
							RowState = RowState.Inserted,
							_current = new PresencePeriodeRecord
							{
								Calendrier = reader.GetInt32(0),
								DateDebut = reader.GetDateTime(1),
								DateFin = reader.GetDateTime(2),
								DatePaiement = reader.GetDateTime(3),
								DateReclamationSubvention = reader.GetDateTime(4),
								DateRemiseFicheAssiduite = reader.GetDateTime(5),
								Id = reader.GetInt32(6),
						}
						};
						// The selector runs after the fixed columns are read and may read more
						// from the same reader.
						if (selector != null) selector(reader, row);
						row.Validate();
						// Cleared after the selector and Validate so that a freshly loaded row
						// starts clean; the _original copy supplies the Id for later UPDATEs.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				finally
				{
					// The reader is disposed even when a read throws, in which case the callback
					// is never called.
					if (reader != null) reader.Dispose();
				}
				// Since the command is not synchronized with the dispatcher, the list is handed to
				// the UI thread here.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			// With nothing changed, the callback runs at once and no command is sent.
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

			// The batch ends with SELECT LAST_INSERT_ID(), whose scalar result is assigned through
			// the Id setter before _original is copied, so later UPDATEs match on that value.
			if (RowState == RowState.Detached)
			{
				command.CommandText = 
					"INSERT INTO " + RealTableName + 
					" (`calendrier`,`date_debut`,`date_fin`,`date_paiement`,`date_reclamation_subvention`,`date_remise_fiche_assiduite`,`id`) VALUES (" + 
					_current.Calendrier.ToSql() + "," + _current.DateDebut.ToSql() + "," + _current.DateFin.ToSql() + "," + _current.DatePaiement.ToSql() + "," + _current.DateReclamationSubvention.ToSql() + "," + _current.DateRemiseFicheAssiduite.ToSql() + "," + _current.Id.ToSql() +
					");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result =>
				{
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					this.RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
			else
			{
				// The row is matched by the Id last read or saved. After the Id property is
				// changed, the UPDATE still targets the row that was loaded.
				var saved = this._current;
				command.CommandText = 
					"UPDATE " + RealTableName + 
					" SET `calendrier`=" + this._current.Calendrier.ToSql() + ",`date_debut`=" + this._current.DateDebut.ToSql() + ",`date_fin`=" + this._current.DateFin.ToSql() + ",`date_paiement`=" + this._current.DatePaiement.ToSql() + ",`date_reclamation_subvention`=" + this._current.DateReclamationSubvention.ToSql() + ",`date_remise_fiche_assiduite`=" + this._current.DateRemiseFicheAssiduite.ToSql() + ",`id`=" + this._current.Id.ToSql() + 
					" WHERE `id` = " + this._original.Id.ToSql()
;				command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					this._original = saved;
					this.RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
		}

		public static void LoadPeriodeAsync(DateTime date, Action<List<PresencePeriodeRow>> callback)
		{
			var rowLoader = new RowLoader<PresencePeriodeRow>
			{
				Sql = " FROM " + TableName + " WHERE date_remise_fiche_assiduite = " + date.ToSql() + " OR date_reclamation_subvention = " + date.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Matches only on the reclamation date.
		/// </summary>
		public static void LoadPeriodeReclamationAsync(DateTime date, Action<List<PresencePeriodeRow>> callback)
		{
			var rowLoader = new RowLoader<PresencePeriodeRow>
			{
				Sql = " FROM " + TableName + " WHERE date_reclamation_subvention = " + date.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
	}
}
