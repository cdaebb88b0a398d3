/*
 * Holds one row of the tableau table in memory and moves it to and from the database as SQL text
 * run through WebCommand. LoadAsync builds a SELECT, reads each record by column ordinal into a
 * TableauRecord, and returns the finished list on the UI dispatcher; the two filtered loaders only
 * supply the FROM/WHERE tail. Property setters edit the current record, mark the row dirty and
 * refresh its errors. SaveAsync then sends an INSERT for detached rows or an UPDATE keyed by the
 * last saved id, and DeleteAsync removes the row. BeginEdit, CancelEdit and EndEdit snapshot and
 * restore the record, and IsProcessing blocks overlapping save or delete calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
	public class TableauRow : Row, IEditableObject
	{
		/// <summary>
		/// The column order here is the ordinal order LoadAsync reads, from 0 for balayage_employe
		/// to 18 for type, which is why FieldCount is 19; moving or adding a column here means
		/// renumbering every reader call in LoadAsync.
		/// </summary>
		public const string SelectClause = "SELECT t.balayage_employe,t.balayage_enfant,t.balayage_frequence,t.bc_remote_access_id,t.description,t.duree_relais,t.frequence_lecture,t.id,t.installation_id,t.ip,t.keep_alive,t.last_ping,t.last_ping_count,t.last_synchro_acces,t.load_puce_auto,t.note,t.planif_synchro_acces,t.tableau_count,t.type";
		public const int FieldCount = 19;
		public static string TableName;
		public static string RealTableName;
		/// <summary>
		/// TableName carries the alias t that the t. prefixes in SelectClause and the join in
		/// LoadBCAsync depend on, while INSERT, UPDATE and DELETE use the bare RealTableName.
		/// </summary>
		static TableauRow()
		{
			TableName = @"tableau t";
			RealTableName = @"tableau";
		}

		/// <summary>
		/// Validate runs here on an all-default record, so rows built by LoadAsync's initializer
		/// are validated once here and again after their fields are filled.
		/// </summary>
		public TableauRow()
: base()
		{
			Validate();
		}

		/// <summary>
		/// Being a struct, each assignment of a record copies every field, which is what lets
		/// _original and _backup act as snapshots that later edits to _current don't touch.
		/// </summary>
		struct TableauRecord
		{
			public bool? BalayageEmploye;
			public bool? BalayageEnfant;
			public int? BalayageFrequence;
			public int? BcRemoteAccessId;
			public string Description;
			public int? DureeRelais;
			public int? FrequenceLecture;
			public int Id;
			public int? InstallationId;
			public string Ip;
			public int? KeepAlive;
			public DateTime? LastPing;
			public int LastPingCount;
			public DateTime? LastSynchroAcces;
			public int? LoadPuceAuto;
			public string Note;
			public DateTime? PlanifSynchroAcces;
			public int? TableauCount;
			public int? Type;
		}

		/// <summary>
		/// Every property getter and setter reads or writes this record; it is the only copy that
		/// is edited.
		/// </summary>
		TableauRecord _current;
		/// <summary>
		/// Last loaded or saved state; the UPDATE in SaveAsync uses only its Id, as the WHERE key.
		/// </summary>
		TableauRecord _original;
		/// <summary>
		/// Boxed copy of _current while an edit is open; null means no edit is open, which is what
		/// BeginEdit and CancelEdit test.
		/// </summary>
		object _backup;
		bool _backupIsDirty;

		/// <summary>
		/// A second BeginEdit before EndEdit or CancelEdit returns early, so the first snapshot and
		/// its dirty flag are the ones restored.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}


		/// <summary>
		/// Without an open edit this does nothing. Otherwise it puts back the values and dirty flag
		/// from BeginEdit, then rebuilds errors from the restored values, since errors added by
		/// setters would no longer match them.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null) return;
			_current = (TableauRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			// An empty property name is passed instead of one per field because any of the fields
			// may have changed.
			OnNotify("");
		}

		/// <summary>
		/// Runs a DELETE on the current Id; a call made while a save or delete is pending returns
		/// without running and without calling back.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (this.IsProcessing) return;
			this.IsProcessing = true;
			WebCommand cmd = new WebCommand() { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			cmd.ExecuteNonQuery(result =>
			{
				// A failed read clears IsProcessing before rethrowing, so the row can be saved or
				// deleted again; RowState, IsDirty and the callback are then left as they were.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = Models.Data.RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;

				if (callback != null) callback();
			});
		}

		/// <summary>
		/// Only drops the snapshot; the changed values stay in _current and IsDirty stays set until
		/// SaveAsync sends them.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}

		protected override void OnBeginEdit() { }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

		/// <summary>
		/// Runs off the UI thread and calls back on the dispatcher. With no rowLoader, every
		/// tableau row is read; a rowLoader can replace the select list, add DISTINCT, or replace
		/// the whole FROM/WHERE tail.
		/// </summary>
		public static void LoadAsync(Action<List<TableauRow>> callback, RowLoader<TableauRow> rowLoader = null)
		{
			string selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// Every occurrence of SELECT in the clause is rewritten, so with Distinct set the
			// default clause starts with SELECT DISTINCT t.balayage_employe and so on.
			selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? @"SELECT DISTINCT" : @"SELECT");
			// rowLoader.Sql is appended directly after the select list, so it must begin with its
			// own FROM, as the two filtered loaders below do.
			string sql = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? @" FROM " + TableName : rowLoader.Sql);
			// The result is parsed off the UI thread, so the list is handed to the callback
			// through the dispatcher at the end.
			WebCommand cmd = new WebCommand() { CommandText = sql, IsSynchronizedWithDispatcher = false };
			cmd.ExecuteReader(result =>
			{
				List<TableauRow> list = new List<TableauRow>();
				using (var sdr = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (sdr.Read())
					{
						// Ordinals 0 to 18 are read whatever select list was used, so a custom
						// Select must still yield these columns first and in this order; id and
						// last_ping_count are read without a null check.
						var row = new TableauRow()
						{
							_current = new TableauRecord()
							{
								BalayageEmploye = (sdr.IsDbNull(0) ? (bool?)null : sdr.GetBoolean(0)),
								BalayageEnfant = (sdr.IsDbNull(1) ? (bool?)null : sdr.GetBoolean(1)),
								BalayageFrequence = (sdr.IsDbNull(2) ? (int?)null : sdr.GetInt32(2)),
								BcRemoteAccessId = (sdr.IsDbNull(3) ? (int?)null : sdr.GetInt32(3)),
								Description = (sdr.IsDbNull(4) ? (string)null : sdr.GetString(4)),
								DureeRelais = (sdr.IsDbNull(5) ? (int?)null : sdr.GetInt32(5)),
								FrequenceLecture = (sdr.IsDbNull(6) ? (int?)null : sdr.GetInt32(6)),
								Id = sdr.GetInt32(7),
								InstallationId = (sdr.IsDbNull(8) ? (int?)null : sdr.GetInt32(8)),
								Ip = (sdr.IsDbNull(9) ? (string)null : sdr.GetString(9)),
								KeepAlive = (sdr.IsDbNull(10) ? (int?)null : sdr.GetInt32(10)),
								LastPing = (sdr.IsDbNull(11) ? (DateTime?)null : sdr.GetDateTime(11)),
								LastPingCount = sdr.GetInt32(12),
								LastSynchroAcces = (sdr.IsDbNull(13) ? (DateTime?)null : sdr.GetDateTime(13)),
								LoadPuceAuto = (sdr.IsDbNull(14) ? (int?)null : sdr.GetInt32(14)),
								Note = (sdr.IsDbNull(15) ? (string)null : sdr.GetString(15)),
								PlanifSynchroAcces = (sdr.IsDbNull(16) ? (DateTime?)null : sdr.GetDateTime(16)),
								TableauCount = (sdr.IsDbNull(17) ? (int?)null : sdr.GetInt32(17)),
								Type = (sdr.IsDbNull(18) ? (int?)null : sdr.GetInt32(18))
							},
							RowState = Models.Data.RowState.Inserted
						};
						// The selector runs after the record is filled but before IsDirty is
						// cleared, so values it sets through properties don't leave the row dirty.
						if (selector != null) selector(sdr, row);
						row.Validate();
						row.IsDirty = false;
						// A loaded row starts with _original equal to _current, so a later UPDATE
						// targets the id it was read with.
						row._original = row._current;
						list.Add(row);
					}
				}
				System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Does nothing and skips the callback while a save or delete is pending. An unchanged row,
		/// or one already marked deleted, calls back at once without touching the database.
		/// </summary>
		public void SaveAsync(Action callback)
		{
            if (this.IsProcessing) return;
			if (!IsDirty)
			{
				if (callback != null) callback();
				return;
			}
			else if (this.RowState == RowState.Deleted) {

				if (callback != null) callback();
				return;
            }
			this.IsProcessing = true;
			WebCommand cmd = new WebCommand();
			// Detached rows are new and get an INSERT; every other state, including the Inserted
			// state LoadAsync sets, gets an UPDATE.
			if (this.RowState == RowState.Detached)
			{
				cmd.CommandText = @"INSERT INTO " + RealTableName + " (`balayage_employe`,`balayage_enfant`,`balayage_frequence`,`bc_remote_access_id`,`description`,`duree_relais`,`frequence_lecture`,`id`,`installation_id`,`ip`,`keep_alive`,`last_ping`,`last_ping_count`,`last_synchro_acces`,`load_puce_auto`,`note`,`planif_synchro_acces`,`tableau_count`,`type`) VALUES (" +
					_current.BalayageEmploye.ToSql() + "," + _current.BalayageEnfant.ToSql() + "," + _current.BalayageFrequence.ToSql() + "," + _current.BcRemoteAccessId.ToSql() + "," + _current.Description.ToSql() + "," + _current.DureeRelais.ToSql() + "," + _current.FrequenceLecture.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Ip.ToSql() + "," + _current.KeepAlive.ToSql() + "," + _current.LastPing.ToSql() + "," + _current.LastPingCount.ToSql() + "," + _current.LastSynchroAcces.ToSql() + "," + _current.LoadPuceAuto.ToSql() + "," + _current.Note.ToSql() + "," + _current.PlanifSynchroAcces.ToSql() + "," + _current.TableauCount.ToSql() + "," + _current.Type.ToSql() +
					");SELECT LAST_INSERT_ID();";
				// The INSERT is followed by LAST_INSERT_ID(), whose scalar result becomes the
				// row's Id.
				cmd.ExecuteScalar(result =>
				{
					// The Id setter marks the row dirty, which is why IsDirty is cleared
					// afterwards and _original is copied only after Id holds the new value.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
					_original = _current;
					RowState = Models.Data.RowState.Inserted;
					this.IsProcessing = false;
					IsDirty = false;

					if (callback != null) callback();
				});
			}
			else
			{
				// The WHERE uses _original.Id, not _current.Id, so an Id changed since the last
				// load or save is written into the row that still holds the old id.
				cmd.CommandText = @"UPDATE " + RealTableName + " SET `balayage_employe`=" + _current.BalayageEmploye.ToSql() + ",`balayage_enfant`=" + _current.BalayageEnfant.ToSql() + ",`balayage_frequence`=" + _current.BalayageFrequence.ToSql() + ",`bc_remote_access_id`=" + _current.BcRemoteAccessId.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`duree_relais`=" + _current.DureeRelais.ToSql() + ",`frequence_lecture`=" + _current.FrequenceLecture.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`ip`=" + _current.Ip.ToSql() + ",`keep_alive`=" + _current.KeepAlive.ToSql() + ",`last_ping`=" + _current.LastPing.ToSql() + ",`last_ping_count`=" + _current.LastPingCount.ToSql() + ",`last_synchro_acces`=" + _current.LastSynchroAcces.ToSql() + ",`load_puce_auto`=" + _current.LoadPuceAuto.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`planif_synchro_acces`=" + _current.PlanifSynchroAcces.ToSql() + ",`tableau_count`=" + _current.TableauCount.ToSql() + ",`type`=" + _current.Type.ToSql() +
                    " WHERE `id` = " + _original.Id.ToSql();
				// The values being sent are copied now, so edits made while the call is pending
				// don't end up in _original.
				var saved = _current;
				cmd.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
					_original = saved;
					// After any successful save the row is treated as persisted, so the next
					// SaveAsync sends an UPDATE.
					RowState = Models.Data.RowState.Inserted;
					this.IsProcessing = false;
					IsDirty = false;

					if (callback != null) callback();
				});
			}
		}

		/// <summary>
		/// Beyond base checks, only the three string columns are limited: Description, Ip or Note
		/// longer than 255 characters gets a ContentToLong error, so 256 characters fail and 255
		/// pass.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (Description != null && Description.Length > Math.Min(int.MaxValue, 255))
				AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
			if (Ip != null && Ip.Length > Math.Min(int.MaxValue, 255))
				AddError("Ip", string.Format(ErrorResources.ContentToLong, 255));
			if (Note != null && Note.Length > Math.Min(int.MaxValue, 255))
				AddError("Note", string.Format(ErrorResources.ContentToLong, 255));
		}

		/// <summary>
		/// Keeps the property out of fields and columns that data-bound controls generate
		/// automatically; every property below carries the same attribute.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public bool? BalayageEmploye
		{
			get
			{
				return _current.BalayageEmploye;
			}

			set
			{
				// Assigning the value already held returns early, so it neither marks the row
				// dirty nor raises a notification.
				if (_current.BalayageEmploye == value) return;
				var oldValue = _current.BalayageEmploye;
				_current.BalayageEmploye = value;
				IsDirty = true;
				ClearErrors("BalayageEmploye");
				OnNotify("BalayageEmploye");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool? BalayageEnfant
		{
			get
			{
				return _current.BalayageEnfant;
			}

			set
			{
				if (_current.BalayageEnfant == value) return;
				var oldValue = _current.BalayageEnfant;
				_current.BalayageEnfant = value;
				IsDirty = true;
				ClearErrors("BalayageEnfant");
				OnNotify("BalayageEnfant");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? BalayageFrequence
		{
			get
			{
				return _current.BalayageFrequence;
			}

			set
			{
				if (_current.BalayageFrequence == value) return;
				var oldValue = _current.BalayageFrequence;
				_current.BalayageFrequence = value;
				IsDirty = true;
				ClearErrors("BalayageFrequence");
				OnNotify("BalayageFrequence");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? BcRemoteAccessId
		{
			get
			{
				return _current.BcRemoteAccessId;
			}

			set
			{
				if (_current.BcRemoteAccessId == value) return;
				var oldValue = _current.BcRemoteAccessId;
				_current.BcRemoteAccessId = value;
				IsDirty = true;
				ClearErrors("BcRemoteAccessId");
				OnNotify("BcRemoteAccessId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Description
		{
			get
			{
				return _current.Description;
			}

			set
			{
				// Null and empty text count as equal, so putting "" in a null Description, or the
				// other way round, leaves the row clean.
				if ((_current.Description ?? "") == (value ?? "")) return;
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
				var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				// The length rule from Validate is checked again here so the error appears as soon
				// as the value is set, after ClearErrors removed the old one.
				if (Description != null && Description.Length > Math.Min(int.MaxValue, 255))
					AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Description");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? DureeRelais
		{
			get
			{
				return _current.DureeRelais;
			}

			set
			{
				if (_current.DureeRelais == value) return;
				var oldValue = _current.DureeRelais;
				_current.DureeRelais = value;
				IsDirty = true;
				ClearErrors("DureeRelais");
				OnNotify("DureeRelais");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? FrequenceLecture
		{
			get
			{
				return _current.FrequenceLecture;
			}

			set
			{
				if (_current.FrequenceLecture == value) return;
				var oldValue = _current.FrequenceLecture;
				_current.FrequenceLecture = value;
				IsDirty = true;
				ClearErrors("FrequenceLecture");
				OnNotify("FrequenceLecture");
			}
		}
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}

			// Changing Id marks the row dirty; an UPDATE then writes the new id into the row found
			// by _original.Id.
			set
			{
				if (_current.Id == value) return;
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
			get
			{
				return _current.InstallationId;
			}

			set
			{
				if (_current.InstallationId == value) return;
				var oldValue = _current.InstallationId;
				_current.InstallationId = value;
				IsDirty = true;
				ClearErrors("InstallationId");
				OnNotify("InstallationId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Ip
		{
			get
			{
				return _current.Ip;
			}

			set
			{
				// Same null-or-empty equality as Description, so a cleared Ip doesn't count as a
				// change.
				if ((_current.Ip ?? "") == (value ?? "")) return;
				if ((_current.Ip == "" ? null : _current.Ip) == (value == "" ? null : value)) return;
				var oldValue = _current.Ip;
				_current.Ip = value;
				IsDirty = true;
				ClearErrors("Ip");
				if (Ip != null && Ip.Length > Math.Min(int.MaxValue, 255))
					AddError("Ip", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Ip");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? KeepAlive
		{
			get
			{
				return _current.KeepAlive;
			}

			set
			{
				if (_current.KeepAlive == value) return;
				var oldValue = _current.KeepAlive;
				_current.KeepAlive = value;
				IsDirty = true;
				ClearErrors("KeepAlive");
				OnNotify("KeepAlive");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? LastPing
		{
			get
			{
				return _current.LastPing;
			}

			set
			{
				if (_current.LastPing == value) return;
				var oldValue = _current.LastPing;
				_current.LastPing = value;
				IsDirty = true;
				ClearErrors("LastPing");
				OnNotify("LastPing");
			}
		}
		[Display(AutoGenerateField = false)]
		public int LastPingCount
		{
			get
			{
				return _current.LastPingCount;
			}

			set
			{
				if (_current.LastPingCount == value) return;
				var oldValue = _current.LastPingCount;
				_current.LastPingCount = value;
				IsDirty = true;
				ClearErrors("LastPingCount");
				OnNotify("LastPingCount");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? LastSynchroAcces
		{
			get
			{
				return _current.LastSynchroAcces;
			}

			set
			{
				if (_current.LastSynchroAcces == value) return;
				var oldValue = _current.LastSynchroAcces;
				_current.LastSynchroAcces = value;
				IsDirty = true;
				ClearErrors("LastSynchroAcces");
				OnNotify("LastSynchroAcces");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? LoadPuceAuto
		{
			get
			{
				return _current.LoadPuceAuto;
			}

			set
			{
				if (_current.LoadPuceAuto == value) return;
				var oldValue = _current.LoadPuceAuto;
				_current.LoadPuceAuto = value;
				IsDirty = true;
				ClearErrors("LoadPuceAuto");
				OnNotify("LoadPuceAuto");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Note
		{
			get
			{
				return _current.Note;
			}

			set
			{
				// Same null-or-empty equality and 255-character check as Description and Ip.
				if ((_current.Note ?? "") == (value ?? "")) return;
				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;
				var oldValue = _current.Note;
				_current.Note = value;
				IsDirty = true;
				ClearErrors("Note");
				if (Note != null && Note.Length > Math.Min(int.MaxValue, 255))
					AddError("Note", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Note");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? PlanifSynchroAcces
		{
			get
			{
				return _current.PlanifSynchroAcces;
			}

			set
			{
				if (_current.PlanifSynchroAcces == value) return;
				var oldValue = _current.PlanifSynchroAcces;
				_current.PlanifSynchroAcces = value;
				IsDirty = true;
				ClearErrors("PlanifSynchroAcces");
				OnNotify("PlanifSynchroAcces");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? TableauCount
		{
			get
			{
				return _current.TableauCount;
			}

			set
			{
				if (_current.TableauCount == value) return;
				var oldValue = _current.TableauCount;
				_current.TableauCount = value;
				IsDirty = true;
				ClearErrors("TableauCount");
				OnNotify("TableauCount");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? Type
		{
			get
			{
				return _current.Type;
			}

			set
			{
				if (_current.Type == value) return;
				var oldValue = _current.Type;
				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
				OnNotify("Type");
			}
		}

		/// <summary>
		/// Loads the rows whose bc_remote_access_id equals id, through the general LoadAsync with
		/// the default select list.
		/// </summary>
		public static void LoadAsync(int id, Action<List<TableauRow>> callback)
		{
			RowLoader<TableauRow> rowLoader = new RowLoader<TableauRow>() { Sql = " FROM " + TableName + " WHERE bc_remote_access_id = " + id.ToSql() };
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Loads rows through a join on bc_remote_access, keeping those whose linked
		/// bc_remote_access row has bc_id equal to bc_id; the select list still reads only tableau
		/// columns.
		/// </summary>
		public static void LoadBCAsync(int bc_id, Action<List<TableauRow>> callback)
		{
			RowLoader<TableauRow> rowLoader = new RowLoader<TableauRow>() { Sql = " FROM " + TableName + " INNER JOIN bc_remote_access bra ON t.bc_remote_access_id = bra.id WHERE bra.bc_id = " + bc_id.ToSql() };
			LoadAsync(callback, rowLoader);
		}

	}
}
