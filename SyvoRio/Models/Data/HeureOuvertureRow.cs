/*
 * Holds one opening-hours record as an editable, validated, change-notifying row, and reads and
 * writes it through WebCommand SQL text. The static loaders build SELECT text and fill each row by
 * column position. The row then runs Validate and is marked clean, with _original set to the
 * loaded values. Property setters change _current, mark the row dirty and notify listeners.
 * BeginEdit, CancelEdit and EndEdit snapshot and restore _current. SaveAsync and DeleteAsync send
 * INSERT, UPDATE or DELETE text and reset the processing and dirty flags when the reply arrives.
 * OnValidate derives the per-day active flags and description strings from the start and end
 * times.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Models.Data;
namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Row supplies the shared state this class drives: IsDirty, IsProcessing, RowState, per-field
	/// errors and notifications. IEditableObject lets a grid or form open an edit with BeginEdit
	/// and then commit it with EndEdit or roll it back with CancelEdit. Every persisted value lives
	/// in the _current struct. The public properties are thin wrappers that compare, assign, flag
	/// the row dirty and notify.
	/// </summary>
	public class HeureOuvertureRow : Row, IEditableObject
	{
		/// <summary>
		/// Matches the 53 ordinals, 0 through 52, that LoadAsync reads. Any custom Select passed to
		/// LoadAsync must produce at least these columns in this order.
		/// </summary>
		public const int FieldCount = 53;
		/// <summary>
		/// The column order here is alphabetical and is the same order LoadAsync reads by ordinal
		/// and the INSERT lists, so bc_id is 0, id is 31 and vendredi_fin is 52.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.collation_am_dimanche,t.collation_am_jeudi,t.collation_am_lundi,t.collation_am_mardi,t.collation_am_mercredi,t.collation_am_samedi,t.collation_am_vendredi,t.collation_pm_dimanche,t.collation_pm_jeudi,t.collation_pm_lundi,t.collation_pm_mardi,t.collation_pm_mercredi,t.collation_pm_samedi,t.collation_pm_vendredi,t.dejeuner_dimanche,t.dejeuner_jeudi,t.dejeuner_lundi,t.dejeuner_mardi,t.dejeuner_mercredi,t.dejeuner_samedi,t.dejeuner_vendredi,t.dimanche_debut,t.dimanche_fin,t.diner_dimanche,t.diner_jeudi,t.diner_lundi,t.diner_mardi,t.diner_mercredi,t.diner_samedi,t.diner_vendredi,t.id,t.jeudi_debut,t.jeudi_fin,t.lundi_debut,t.lundi_fin,t.mardi_debut,t.mardi_fin,t.mercredi_debut,t.mercredi_fin,t.mf_id,t.samedi_debut,t.samedi_fin,t.souper_dimanche,t.souper_jeudi,t.souper_lundi,t.souper_mardi,t.souper_mercredi,t.souper_samedi,t.souper_vendredi,t.type,t.vendredi_debut,t.vendredi_fin";
		/// <summary>
		/// Includes the alias "t" because every SELECT and join in this class qualifies columns as
		/// t.xxx.
		/// </summary>
		public static string TableName;
		/// <summary>
		/// The bare table name, without the alias, used for INSERT, UPDATE and DELETE statements.
		/// </summary>
		public static string RealTableName;
		/// <summary>
		/// Start time given to a day when its active flag is switched on while it has no start
		/// time: 07:00 on DateTime's minimum date.
		/// </summary>
		public static readonly DateTime DebutDefault;
		/// <summary>
		/// End time given to a day when its active flag is switched on while it has no end time:
		/// 17:00 on DateTime's minimum date.
		/// </summary>
		public static readonly DateTime FinDefault;
		/// <summary>
		/// A value type, so assigning it to _original, or boxing it into _backup, takes an
		/// independent copy of every field. The snapshot and rollback logic depends on this. The
		/// seven Actif flags and seven Desc strings are derived state and are never part of any SQL
		/// text.
		/// </summary>
		private struct HeureOuvertureRecord
		{
			public int? BcId;
			public DateTime? CollationAmDimanche;
			public DateTime? CollationAmJeudi;
			public DateTime? CollationAmLundi;
			public DateTime? CollationAmMardi;
			public DateTime? CollationAmMercredi;
			public DateTime? CollationAmSamedi;
			public DateTime? CollationAmVendredi;
			public DateTime? CollationPmDimanche;
			public DateTime? CollationPmJeudi;
			public DateTime? CollationPmLundi;
			public DateTime? CollationPmMardi;
			public DateTime? CollationPmMercredi;
			public DateTime? CollationPmSamedi;
			public DateTime? CollationPmVendredi;
			public DateTime? DejeunerDimanche;
			public DateTime? DejeunerJeudi;
			public DateTime? DejeunerLundi;
			public DateTime? DejeunerMardi;
			public DateTime? DejeunerMercredi;
			public DateTime? DejeunerSamedi;
			public DateTime? DejeunerVendredi;
			public DateTime? DimancheDebut;
			public DateTime? DimancheFin;
			public DateTime? DinerDimanche;
			public DateTime? DinerJeudi;
			public DateTime? DinerLundi;
			public DateTime? DinerMardi;
			public DateTime? DinerMercredi;
			public DateTime? DinerSamedi;
			public DateTime? DinerVendredi;
			/// <summary>
			/// Primary key text compared in WHERE clauses. Validate requires it to be non-blank and
			/// at most 36 characters.
			/// </summary>
			public string Id;
			public DateTime? JeudiDebut;
			public DateTime? JeudiFin;
			public DateTime? LundiDebut;
			public DateTime? LundiFin;
			public DateTime? MardiDebut;
			public DateTime? MardiFin;
			public DateTime? MercrediDebut;
			public DateTime? MercrediFin;
			/// <summary>
			/// Optional; Validate limits it to 255 characters when it is set.
			/// </summary>
			public string MfId;
			public DateTime? SamediDebut;
			public DateTime? SamediFin;
			public DateTime? SouperDimanche;
			public DateTime? SouperJeudi;
			public DateTime? SouperLundi;
			public DateTime? SouperMardi;
			public DateTime? SouperMercredi;
			public DateTime? SouperSamedi;
			public DateTime? SouperVendredi;
			public int? Type;
			public DateTime? VendrediDebut;
			public DateTime? VendrediFin;
			/// <summary>
			/// True when both the start and end times of that day are set. OnValidate recomputes
			/// it, and the matching property setter can change it.
			/// </summary>
			public bool DimancheActif;
			public bool LundiActif;
			public bool MardiActif;
			public bool MercrediActif;
			public bool JeudiActif;
			public bool VendrediActif;
			public bool SamediActif;
			/// <summary>
			/// Display text such as "&lt;day label&gt; : 07:00 - 17:00", built in OnValidate only
			/// for active days.
			/// </summary>
			public string DimancheDesc;
			public string LundiDesc;
			public string MardiDesc;
			public string MercrediDesc;
			public string JeudiDesc;
			public string VendrediDesc;
			public string SamediDesc;
		}
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is open. This makes a
		/// second BeginEdit call a no-op.
		/// </summary>
		private object _backup;
		/// <summary>
		/// The IsDirty value at BeginEdit, so CancelEdit can restore it. For example, a clean row
		/// that is edited and then cancelled becomes clean again.
		/// </summary>
		private bool _backupIsDirty;
		/// <summary>
		/// Live values that every property reads and writes and that SaveAsync serialises.
		/// </summary>
		private HeureOuvertureRow.HeureOuvertureRecord _current;
		/// <summary>
		/// Values last loaded or saved. SaveAsync's UPDATE targets _original.Id, so changing Id
		/// updates the stored key instead of missing the row.
		/// </summary>
		private HeureOuvertureRow.HeureOuvertureRecord _original;
		/// <summary>
		/// Sets the table names and the 07:00 and 17:00 defaults once, before any row is created or
		/// loaded.
		/// </summary>
		static HeureOuvertureRow()
		{
			HeureOuvertureRow.TableName = "heure_ouverture t";
			HeureOuvertureRow.RealTableName = "heure_ouverture";
			HeureOuvertureRow.DebutDefault = new DateTime(1, 1, 1, 7, 0, 0);
			HeureOuvertureRow.FinDefault = new DateTime(1, 1, 1, 17, 0, 0);
		}
		/// <summary>
		/// Runs Validate at once, so a new row starts with a MandatoryField error on Id and with
		/// every day inactive, because all of its times are null.
		/// </summary>
		public HeureOuvertureRow()
		{
			this.Validate();
		}
		/// <summary>
		/// Opens an edit by boxing a copy of _current. Nested calls are ignored, so only the state
		/// at the first BeginEdit can be restored.
		/// </summary>
		public void BeginEdit()
		{
			if (this._backup != null) return;
			// The struct is boxed here, so later writes to _current do not affect this snapshot.
			this._backup = this._current;
			this._backupIsDirty = this.IsDirty;
			// Calls Row's own OnBeginEdit directly. The empty override below only stops virtual
			// calls from reaching the base behaviour.
			base.OnBeginEdit();
		}
		/// <summary>
		/// Rolls back to the BeginEdit snapshot. It does nothing when no edit is open, for example
		/// after EndEdit or a second CancelEdit.
		/// </summary>
		public void CancelEdit()
		{
			if (this._backup == null)
			{
				return;
			}
			// This restores the Actif and Desc fields together with the times, because they are
			// all stored in the same struct.
			this._current = (HeureOuvertureRow.HeureOuvertureRecord)this._backup;
			this._backup = null;
			// Restores the dirty flag from before the edit, because the setters set IsDirty to
			// true on every change made during the edit.
			base.IsDirty = _backupIsDirty;
			// Validate runs again because errors were recorded against the values that were just
			// discarded, and so the active flags and descriptions are rebuilt from the restored
			// times.
			this.Validate();
			// Any number of fields may have changed, so one notification with an empty property
			// name is sent instead of one per field.
			base.OnNotify("");
		}
		/// <summary>
		/// Deletes the stored record that has the current Id. If the row is already processing, the
		/// call returns without running the callback, so the caller gets no reply in that case.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (base.IsProcessing)
			{
				return;
			}
			// Set before the command is sent, so a second DeleteAsync or SaveAsync made before the
			// reply arrives returns early.
			base.IsProcessing = true;
			WebCommand webCommand = new WebCommand
			{
				CommandText = string.Concat(new string[]
				{
					"DELETE FROM ",
					HeureOuvertureRow.RealTableName,
					" WHERE `id` = ",
					this._current.Id.ToSql()
				})
			};
			// The callback runs only after ReadResult succeeds. If ReadResult throws, the
			// processing flag is cleared, the exception is rethrown and the callback is skipped.
			webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
			{
				// Clearing IsProcessing before rethrowing keeps the row usable, so a later
				// SaveAsync or DeleteAsync is not refused.
				try { result.ReadResult(); } catch { base.IsProcessing = false; throw; }
				// After this, SaveAsync treats the row as gone and only calls its callback.
				this.RowState = RowState.Deleted;
				base.IsProcessing = false;
				base.IsDirty = false;
				if (callback != null)
				{
					callback();
				}
			});
		}
		/// <summary>
		/// Commits an edit by dropping the snapshot. The changes stay in _current, and IsDirty
		/// keeps whatever value the setters gave it.
		/// </summary>
		public void EndEdit()
		{
			this._backup = null;
		}
		/// <summary>
		/// Left empty so that virtual calls to OnBeginEdit made from Row do nothing for this class.
		/// BeginEdit calls the base version explicitly.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}
		/// <summary>
		/// Raises RowChanged with this row, but only when there are subscribers.
		/// </summary>
		private void OnRowChanged()
		{
			if (this.RowChanged != null)
			{
				this.RowChanged(this);
			}
		}
		/// <summary>
		/// Builds a SELECT from the optional loader, runs it through WebCommand and creates one row
		/// per record. The finished list is then posted to the UI dispatcher. The Load, LoadMfs,
		/// LoadASync and LoadMf helpers call this method with only Sql set.
		/// </summary>
		public static void LoadAsync(Action<List<HeureOuvertureRow>> callback, RowLoader<HeureOuvertureRow> rowLoader = null)
		{
			// A null loader, or a loader whose Select is the empty string, falls back to the full
			// 53-column list. Any custom Select must keep these columns first and in this order,
			// because they are read by position.
			string text = (rowLoader == null || !(rowLoader.Select != "")) ? "SELECT t.bc_id,t.collation_am_dimanche,t.collation_am_jeudi,t.collation_am_lundi,t.collation_am_mardi,t.collation_am_mercredi,t.collation_am_samedi,t.collation_am_vendredi,t.collation_pm_dimanche,t.collation_pm_jeudi,t.collation_pm_lundi,t.collation_pm_mardi,t.collation_pm_mercredi,t.collation_pm_samedi,t.collation_pm_vendredi,t.dejeuner_dimanche,t.dejeuner_jeudi,t.dejeuner_lundi,t.dejeuner_mardi,t.dejeuner_mercredi,t.dejeuner_samedi,t.dejeuner_vendredi,t.dimanche_debut,t.dimanche_fin,t.diner_dimanche,t.diner_jeudi,t.diner_lundi,t.diner_mardi,t.diner_mercredi,t.diner_samedi,t.diner_vendredi,t.id,t.jeudi_debut,t.jeudi_fin,t.lundi_debut,t.lundi_fin,t.mardi_debut,t.mardi_fin,t.mercredi_debut,t.mercredi_fin,t.mf_id,t.samedi_debut,t.samedi_fin,t.souper_dimanche,t.souper_jeudi,t.souper_lundi,t.souper_mardi,t.souper_mercredi,t.souper_samedi,t.souper_vendredi,t.type,t.vendredi_debut,t.vendredi_fin" : rowLoader.Select;
			// Replace changes every occurrence of "SELECT" in the text, so with Distinct set
			// "SELECT t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...".
			text = text.Replace("SELECT", ((rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT"));
			// A non-empty loader Sql replaces the whole FROM part, so it must begin with " FROM "
			// itself, as every helper below does. Without it, the query reads every row of
			// heure_ouverture t.
			string commandText = text + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : (" FROM " + HeureOuvertureRow.TableName));
			WebCommand webCommand = new WebCommand
			{
				CommandText = commandText,
				IsSynchronizedWithDispatcher = false
			};
			webCommand.ExecuteReader(delegate(WebResult<WebReader> result)
			{
				List<HeureOuvertureRow> list = new List<HeureOuvertureRow>();
				using (WebReader reader = result.ReadResult())
				{
					// An optional hook that runs after the standard fields are filled. It can read
					// extra columns from the same reader position or adjust the new row.
					Action<WebReader, HeureOuvertureRow> selector = (rowLoader == null) ? null : rowLoader.Selector;
					while (reader.Read())
					{
						HeureOuvertureRow heureOuvertureRow = new HeureOuvertureRow();
						// Loaded rows take the same state that a successful save gives, so a later
						// SaveAsync issues an UPDATE instead of an INSERT.
						heureOuvertureRow.RowState = RowState.Inserted;
						// Assigns the struct directly instead of using the setters, so filling a
						// row triggers no dirty flag, error clearing or notification. Column 31,
						// id, is the only column read without an IsDbNull test.
						heureOuvertureRow._current = new HeureOuvertureRow.HeureOuvertureRecord
						{
							BcId = (reader.IsDbNull(0) ? null : new int?(reader.GetInt32(0))),
							CollationAmDimanche = (reader.IsDbNull(1) ? null : new DateTime?(reader.GetDateTime(1))),
							CollationAmJeudi = (reader.IsDbNull(2) ? null : new DateTime?(reader.GetDateTime(2))),
							CollationAmLundi = (reader.IsDbNull(3) ? null : new DateTime?(reader.GetDateTime(3))),
							CollationAmMardi = (reader.IsDbNull(4) ? null : new DateTime?(reader.GetDateTime(4))),
							CollationAmMercredi = (reader.IsDbNull(5) ? null : new DateTime?(reader.GetDateTime(5))),
							CollationAmSamedi = (reader.IsDbNull(6) ? null : new DateTime?(reader.GetDateTime(6))),
							CollationAmVendredi = (reader.IsDbNull(7) ? null : new DateTime?(reader.GetDateTime(7))),
							CollationPmDimanche = (reader.IsDbNull(8) ? null : new DateTime?(reader.GetDateTime(8))),
							CollationPmJeudi = (reader.IsDbNull(9) ? null : new DateTime?(reader.GetDateTime(9))),
							CollationPmLundi = (reader.IsDbNull(10) ? null : new DateTime?(reader.GetDateTime(10))),
							CollationPmMardi = (reader.IsDbNull(11) ? null : new DateTime?(reader.GetDateTime(11))),
							CollationPmMercredi = (reader.IsDbNull(12) ? null : new DateTime?(reader.GetDateTime(12))),
							CollationPmSamedi = (reader.IsDbNull(13) ? null : new DateTime?(reader.GetDateTime(13))),
							CollationPmVendredi = (reader.IsDbNull(14) ? null : new DateTime?(reader.GetDateTime(14))),
							DejeunerDimanche = (reader.IsDbNull(15) ? null : new DateTime?(reader.GetDateTime(15))),
							DejeunerJeudi = (reader.IsDbNull(16) ? null : new DateTime?(reader.GetDateTime(16))),
							DejeunerLundi = (reader.IsDbNull(17) ? null : new DateTime?(reader.GetDateTime(17))),
							DejeunerMardi = (reader.IsDbNull(18) ? null : new DateTime?(reader.GetDateTime(18))),
							DejeunerMercredi = (reader.IsDbNull(19) ? null : new DateTime?(reader.GetDateTime(19))),
							DejeunerSamedi = (reader.IsDbNull(20) ? null : new DateTime?(reader.GetDateTime(20))),
							DejeunerVendredi = (reader.IsDbNull(21) ? null : new DateTime?(reader.GetDateTime(21))),
							DimancheDebut = (reader.IsDbNull(22) ? null : new DateTime?(reader.GetDateTime(22))),
							DimancheFin = (reader.IsDbNull(23) ? null : new DateTime?(reader.GetDateTime(23))),
							DinerDimanche = (reader.IsDbNull(24) ? null : new DateTime?(reader.GetDateTime(24))),
							DinerJeudi = (reader.IsDbNull(25) ? null : new DateTime?(reader.GetDateTime(25))),
							DinerLundi = (reader.IsDbNull(26) ? null : new DateTime?(reader.GetDateTime(26))),
							DinerMardi = (reader.IsDbNull(27) ? null : new DateTime?(reader.GetDateTime(27))),
							DinerMercredi = (reader.IsDbNull(28) ? null : new DateTime?(reader.GetDateTime(28))),
							DinerSamedi = (reader.IsDbNull(29) ? null : new DateTime?(reader.GetDateTime(29))),
							DinerVendredi = (reader.IsDbNull(30) ? null : new DateTime?(reader.GetDateTime(30))),
							Id = reader.GetString(31),
							JeudiDebut = (reader.IsDbNull(32) ? null : new DateTime?(reader.GetDateTime(32))),
							JeudiFin = (reader.IsDbNull(33) ? null : new DateTime?(reader.GetDateTime(33))),
							LundiDebut = (reader.IsDbNull(34) ? null : new DateTime?(reader.GetDateTime(34))),
							LundiFin = (reader.IsDbNull(35) ? null : new DateTime?(reader.GetDateTime(35))),
							MardiDebut = (reader.IsDbNull(36) ? null : new DateTime?(reader.GetDateTime(36))),
							MardiFin = (reader.IsDbNull(37) ? null : new DateTime?(reader.GetDateTime(37))),
							MercrediDebut = (reader.IsDbNull(38) ? null : new DateTime?(reader.GetDateTime(38))),
							MercrediFin = (reader.IsDbNull(39) ? null : new DateTime?(reader.GetDateTime(39))),
							MfId = (reader.IsDbNull(40) ? null : reader.GetString(40)),
							SamediDebut = (reader.IsDbNull(41) ? null : new DateTime?(reader.GetDateTime(41))),
							SamediFin = (reader.IsDbNull(42) ? null : new DateTime?(reader.GetDateTime(42))),
							SouperDimanche = (reader.IsDbNull(43) ? null : new DateTime?(reader.GetDateTime(43))),
							SouperJeudi = (reader.IsDbNull(44) ? null : new DateTime?(reader.GetDateTime(44))),
							SouperLundi = (reader.IsDbNull(45) ? null : new DateTime?(reader.GetDateTime(45))),
							SouperMardi = (reader.IsDbNull(46) ? null : new DateTime?(reader.GetDateTime(46))),
							SouperMercredi = (reader.IsDbNull(47) ? null : new DateTime?(reader.GetDateTime(47))),
							SouperSamedi = (reader.IsDbNull(48) ? null : new DateTime?(reader.GetDateTime(48))),
							SouperVendredi = (reader.IsDbNull(49) ? null : new DateTime?(reader.GetDateTime(49))),
							Type = (reader.IsDbNull(50) ? null : new int?(reader.GetInt32(50))),
							VendrediDebut = (reader.IsDbNull(51) ? null : new DateTime?(reader.GetDateTime(51))),
							VendrediFin = (reader.IsDbNull(52) ? null : new DateTime?(reader.GetDateTime(52)))
						};
						HeureOuvertureRow heureOuvertureRow2 = heureOuvertureRow;
						if (selector != null)
						{
							// Anything the selector changes through setters is included in the
							// _original snapshot below, and its dirty flag is cleared by the
							// IsDirty reset below.
							selector(reader, heureOuvertureRow2);
						}
						// Validate also runs OnValidate, which turns on the Actif flags of days
						// that have both times and builds their descriptions. Setting Actif to
						// true never overwrites times that already exist.
						heureOuvertureRow2.Validate();
						// This has to come after the selector and Validate, because either of them
						// can call setters that set the row dirty.
						heureOuvertureRow2.IsDirty = false;
						// Taken last, so _original matches exactly what the row shows. SaveAsync's
						// UPDATE then finds the record by this Id.
						heureOuvertureRow2._original = heureOuvertureRow2._current;
						list.Add(heureOuvertureRow2);
					}
				}
				// Hands the list to the caller on the UI thread. When nothing matched, the list is
				// empty rather than null.
				Deployment.Current.Dispatcher.BeginInvoke(delegate
				{
					callback(list);
				});
			});
		}
		/// <summary>
		/// Writes _current to the table. It sends INSERT for a Detached row and UPDATE otherwise,
		/// and the callback runs only after the server replies successfully.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			// A save or delete is already in flight, so this call returns without running the
			// callback.
			if (base.IsProcessing)
			{
				return;
			}
			// A clean row needs no write, and the callback runs at once so the caller's flow
			// continues the same way.
			if (!base.IsDirty)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			// A row already removed by DeleteAsync is not written again, and the callback runs at
			// once.
			if (this.RowState == RowState.Deleted)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			base.IsProcessing = true;
			WebCommand webCommand = new WebCommand();
			// Only a Detached row gets an INSERT. Rows from LoadAsync, or rows that have already
			// been saved, are in the Inserted state and take the UPDATE branch.
			if (this.RowState == RowState.Detached)
			{
				// Values are appended in the same alphabetical column order as the column list,
				// each one formatted by the ToSql helper from SyvoRio.Helpers.
				webCommand.CommandText = string.Concat(new string[]
				{
					"INSERT INTO ",
					HeureOuvertureRow.RealTableName,
					" (`bc_id`,`collation_am_dimanche`,`collation_am_jeudi`,`collation_am_lundi`,`collation_am_mardi`,`collation_am_mercredi`,`collation_am_samedi`,`collation_am_vendredi`,`collation_pm_dimanche`,`collation_pm_jeudi`,`collation_pm_lundi`,`collation_pm_mardi`,`collation_pm_mercredi`,`collation_pm_samedi`,`collation_pm_vendredi`,`dejeuner_dimanche`,`dejeuner_jeudi`,`dejeuner_lundi`,`dejeuner_mardi`,`dejeuner_mercredi`,`dejeuner_samedi`,`dejeuner_vendredi`,`dimanche_debut`,`dimanche_fin`,`diner_dimanche`,`diner_jeudi`,`diner_lundi`,`diner_mardi`,`diner_mercredi`,`diner_samedi`,`diner_vendredi`,`id`,`jeudi_debut`,`jeudi_fin`,`lundi_debut`,`lundi_fin`,`mardi_debut`,`mardi_fin`,`mercredi_debut`,`mercredi_fin`,`mf_id`,`samedi_debut`,`samedi_fin`,`souper_dimanche`,`souper_jeudi`,`souper_lundi`,`souper_mardi`,`souper_mercredi`,`souper_samedi`,`souper_vendredi`,`type`,`vendredi_debut`,`vendredi_fin`) VALUES (",
					this._current.BcId.ToSql(),
					",",
					this._current.CollationAmDimanche.ToSql(),
					",",
					this._current.CollationAmJeudi.ToSql(),
					",",
					this._current.CollationAmLundi.ToSql(),
					",",
					this._current.CollationAmMardi.ToSql(),
					",",
					this._current.CollationAmMercredi.ToSql(),
					",",
					this._current.CollationAmSamedi.ToSql(),
					",",
					this._current.CollationAmVendredi.ToSql(),
					",",
					this._current.CollationPmDimanche.ToSql(),
					",",
					this._current.CollationPmJeudi.ToSql(),
					",",
					this._current.CollationPmLundi.ToSql(),
					",",
					this._current.CollationPmMardi.ToSql(),
					",",
					this._current.CollationPmMercredi.ToSql(),
					",",
					this._current.CollationPmSamedi.ToSql(),
					",",
					this._current.CollationPmVendredi.ToSql(),
					",",
					this._current.DejeunerDimanche.ToSql(),
					",",
					this._current.DejeunerJeudi.ToSql(),
					",",
					this._current.DejeunerLundi.ToSql(),
					",",
					this._current.DejeunerMardi.ToSql(),
					",",
					this._current.DejeunerMercredi.ToSql(),
					",",
					this._current.DejeunerSamedi.ToSql(),
					",",
					this._current.DejeunerVendredi.ToSql(),
					",",
					this._current.DimancheDebut.ToSql(),
					",",
					this._current.DimancheFin.ToSql(),
					",",
					this._current.DinerDimanche.ToSql(),
					",",
					this._current.DinerJeudi.ToSql(),
					",",
					this._current.DinerLundi.ToSql(),
					",",
					this._current.DinerMardi.ToSql(),
					",",
					this._current.DinerMercredi.ToSql(),
					",",
					this._current.DinerSamedi.ToSql(),
					",",
					this._current.DinerVendredi.ToSql(),
					",",
					this._current.Id.ToSql(),
					",",
					this._current.JeudiDebut.ToSql(),
					",",
					this._current.JeudiFin.ToSql(),
					",",
					this._current.LundiDebut.ToSql(),
					",",
					this._current.LundiFin.ToSql(),
					",",
					this._current.MardiDebut.ToSql(),
					",",
					this._current.MardiFin.ToSql(),
					",",
					this._current.MercrediDebut.ToSql(),
					",",
					this._current.MercrediFin.ToSql(),
					",",
					this._current.MfId.ToSql(),
					",",
					this._current.SamediDebut.ToSql(),
					",",
					this._current.SamediFin.ToSql(),
					",",
					this._current.SouperDimanche.ToSql(),
					",",
					this._current.SouperJeudi.ToSql(),
					",",
					this._current.SouperLundi.ToSql(),
					",",
					this._current.SouperMardi.ToSql(),
					",",
					this._current.SouperMercredi.ToSql(),
					",",
					this._current.SouperSamedi.ToSql(),
					",",
					this._current.SouperVendredi.ToSql(),
					",",
					this._current.Type.ToSql(),
					",",
					this._current.VendrediDebut.ToSql(),
					",",
					this._current.VendrediFin.ToSql(),
					")"
				});
			}
			else
			{
				// Every column is written, including id. The WHERE clause uses _original.Id, so
				// changing Id from "a" to "b" updates the record stored as "a" and gives it the
				// key "b".
				webCommand.CommandText = string.Concat(new string[]
				{
					"UPDATE ",
					HeureOuvertureRow.RealTableName,
					" SET `bc_id`=",
					this._current.BcId.ToSql(),
					",`collation_am_dimanche`=",
					this._current.CollationAmDimanche.ToSql(),
					",`collation_am_jeudi`=",
					this._current.CollationAmJeudi.ToSql(),
					",`collation_am_lundi`=",
					this._current.CollationAmLundi.ToSql(),
					",`collation_am_mardi`=",
					this._current.CollationAmMardi.ToSql(),
					",`collation_am_mercredi`=",
					this._current.CollationAmMercredi.ToSql(),
					",`collation_am_samedi`=",
					this._current.CollationAmSamedi.ToSql(),
					",`collation_am_vendredi`=",
					this._current.CollationAmVendredi.ToSql(),
					",`collation_pm_dimanche`=",
					this._current.CollationPmDimanche.ToSql(),
					",`collation_pm_jeudi`=",
					this._current.CollationPmJeudi.ToSql(),
					",`collation_pm_lundi`=",
					this._current.CollationPmLundi.ToSql(),
					",`collation_pm_mardi`=",
					this._current.CollationPmMardi.ToSql(),
					",`collation_pm_mercredi`=",
					this._current.CollationPmMercredi.ToSql(),
					",`collation_pm_samedi`=",
					this._current.CollationPmSamedi.ToSql(),
					",`collation_pm_vendredi`=",
					this._current.CollationPmVendredi.ToSql(),
					",`dejeuner_dimanche`=",
					this._current.DejeunerDimanche.ToSql(),
					",`dejeuner_jeudi`=",
					this._current.DejeunerJeudi.ToSql(),
					",`dejeuner_lundi`=",
					this._current.DejeunerLundi.ToSql(),
					",`dejeuner_mardi`=",
					this._current.DejeunerMardi.ToSql(),
					",`dejeuner_mercredi`=",
					this._current.DejeunerMercredi.ToSql(),
					",`dejeuner_samedi`=",
					this._current.DejeunerSamedi.ToSql(),
					",`dejeuner_vendredi`=",
					this._current.DejeunerVendredi.ToSql(),
					",`dimanche_debut`=",
					this._current.DimancheDebut.ToSql(),
					",`dimanche_fin`=",
					this._current.DimancheFin.ToSql(),
					",`diner_dimanche`=",
					this._current.DinerDimanche.ToSql(),
					",`diner_jeudi`=",
					this._current.DinerJeudi.ToSql(),
					",`diner_lundi`=",
					this._current.DinerLundi.ToSql(),
					",`diner_mardi`=",
					this._current.DinerMardi.ToSql(),
					",`diner_mercredi`=",
					this._current.DinerMercredi.ToSql(),
					",`diner_samedi`=",
					this._current.DinerSamedi.ToSql(),
					",`diner_vendredi`=",
					this._current.DinerVendredi.ToSql(),
					",`id`=",
					this._current.Id.ToSql(),
					",`jeudi_debut`=",
					this._current.JeudiDebut.ToSql(),
					",`jeudi_fin`=",
					this._current.JeudiFin.ToSql(),
					",`lundi_debut`=",
					this._current.LundiDebut.ToSql(),
					",`lundi_fin`=",
					this._current.LundiFin.ToSql(),
					",`mardi_debut`=",
					this._current.MardiDebut.ToSql(),
					",`mardi_fin`=",
					this._current.MardiFin.ToSql(),
					",`mercredi_debut`=",
					this._current.MercrediDebut.ToSql(),
					",`mercredi_fin`=",
					this._current.MercrediFin.ToSql(),
					",`mf_id`=",
					this._current.MfId.ToSql(),
					",`samedi_debut`=",
					this._current.SamediDebut.ToSql(),
					",`samedi_fin`=",
					this._current.SamediFin.ToSql(),
					",`souper_dimanche`=",
					this._current.SouperDimanche.ToSql(),
					",`souper_jeudi`=",
					this._current.SouperJeudi.ToSql(),
					",`souper_lundi`=",
					this._current.SouperLundi.ToSql(),
					",`souper_mardi`=",
					this._current.SouperMardi.ToSql(),
					",`souper_mercredi`=",
					this._current.SouperMercredi.ToSql(),
					",`souper_samedi`=",
					this._current.SouperSamedi.ToSql(),
					",`souper_vendredi`=",
					this._current.SouperVendredi.ToSql(),
					",`type`=",
					this._current.Type.ToSql(),
					",`vendredi_debut`=",
					this._current.VendrediDebut.ToSql(),
					",`vendredi_fin`=",
					this._current.VendrediFin.ToSql(),
					" WHERE `id` = ",
					this._original.Id.ToSql()
				});
			}
			// A copy is taken before sending, because _current can change while the request is in
			// flight. On success, _original becomes the values that were actually sent.
			var saved = this._current;
			webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
			{
				// On failure, processing is cleared and the exception is rethrown. In that case
				// RowState, _original and IsDirty keep their values from before the save, so the
				// same save can be tried again.
				try { result.ReadResult(); } catch { base.IsProcessing = false; throw; }
				// From now on, the next UPDATE targets the Id that was just written.
				this._original = saved;
				// A row that was just inserted now takes the UPDATE branch on its next save.
				this.RowState = RowState.Inserted;
				base.IsProcessing = false;
				// The flag is cleared even if setters changed _current after the snapshot was
				// taken, so such edits are not flagged as unsaved.
				base.IsDirty = false;
				if (callback != null)
				{
					callback();
				}
			});
		}
		/// <summary>
		/// Runs Row's validation, then the Id and MfId rules, then OnValidate. The constructor,
		/// LoadAsync and CancelEdit all call this method.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			// Empty, null or whitespace-only Id values all fail this check.
			if (string.IsNullOrWhiteSpace(this.Id))
			{
				base.AddError("Id", ErrorResources.MandatoryField);
			}
			// Math.Min(2147483647, 36) is 36, so a 37-character Id gets the ContentToLong message
			// formatted with 36. The same rule is repeated in the Id setter.
			if (this.Id != null && this.Id.Length > Math.Min(2147483647, 36))
			{
				base.AddError("Id", string.Format(ErrorResources.ContentToLong, 36));
			}
			// A null MfId passes this check; only text longer than 255 characters is rejected.
			if (this.MfId != null && this.MfId.Length > Math.Min(2147483647, 255))
			{
				base.AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
			}
			// Runs last, so the Actif flags and descriptions reflect the times as they are now.
			this.OnValidate();
		}
		/// <summary>
		/// Every nullable setter follows this pattern. Nullable equality treats null and null as
		/// equal, so assigning the same value, including null, changes nothing. A real change
		/// stores the value, marks the row dirty, clears earlier errors for that field and notifies
		/// listeners under the property's name.
		/// </summary>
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
				{
					return;
				}
				this._current.BcId = value;
				base.IsDirty = true;
				base.ClearErrors("BcId");
				base.OnNotify("BcId");
			}
		}
		/// <summary>
		/// Like every meal-time field, it is stored and saved as given, and no validation rule
		/// covers it.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmDimanche
		{
			get
			{
				return this._current.CollationAmDimanche;
			}
			set
			{
				if (this._current.CollationAmDimanche == value)
				{
					return;
				}
				this._current.CollationAmDimanche = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmDimanche");
				base.OnNotify("CollationAmDimanche");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmJeudi
		{
			get
			{
				return this._current.CollationAmJeudi;
			}
			set
			{
				if (this._current.CollationAmJeudi == value)
				{
					return;
				}
				this._current.CollationAmJeudi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmJeudi");
				base.OnNotify("CollationAmJeudi");
			}
		}
		/// <summary>
		/// Follows the BcId pattern. OnValidate does not read it, so it has no effect on the Actif
		/// flags.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmLundi
		{
			get
			{
				return this._current.CollationAmLundi;
			}
			set
			{
				if (this._current.CollationAmLundi == value)
				{
					return;
				}
				this._current.CollationAmLundi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmLundi");
				base.OnNotify("CollationAmLundi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmMardi
		{
			get
			{
				return this._current.CollationAmMardi;
			}
			set
			{
				if (this._current.CollationAmMardi == value)
				{
					return;
				}
				this._current.CollationAmMardi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmMardi");
				base.OnNotify("CollationAmMardi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmMercredi
		{
			get
			{
				return this._current.CollationAmMercredi;
			}
			set
			{
				if (this._current.CollationAmMercredi == value)
				{
					return;
				}
				this._current.CollationAmMercredi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmMercredi");
				base.OnNotify("CollationAmMercredi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmSamedi
		{
			get
			{
				return this._current.CollationAmSamedi;
			}
			set
			{
				if (this._current.CollationAmSamedi == value)
				{
					return;
				}
				this._current.CollationAmSamedi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmSamedi");
				base.OnNotify("CollationAmSamedi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationAmVendredi
		{
			get
			{
				return this._current.CollationAmVendredi;
			}
			set
			{
				if (this._current.CollationAmVendredi == value)
				{
					return;
				}
				this._current.CollationAmVendredi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationAmVendredi");
				base.OnNotify("CollationAmVendredi");
			}
		}
		/// <summary>
		/// Follows the BcId pattern. It is written to collation_pm_dimanche by both INSERT and
		/// UPDATE.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmDimanche
		{
			get
			{
				return this._current.CollationPmDimanche;
			}
			set
			{
				if (this._current.CollationPmDimanche == value)
				{
					return;
				}
				this._current.CollationPmDimanche = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmDimanche");
				base.OnNotify("CollationPmDimanche");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmJeudi
		{
			get
			{
				return this._current.CollationPmJeudi;
			}
			set
			{
				if (this._current.CollationPmJeudi == value)
				{
					return;
				}
				this._current.CollationPmJeudi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmJeudi");
				base.OnNotify("CollationPmJeudi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmLundi
		{
			get
			{
				return this._current.CollationPmLundi;
			}
			set
			{
				if (this._current.CollationPmLundi == value)
				{
					return;
				}
				this._current.CollationPmLundi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmLundi");
				base.OnNotify("CollationPmLundi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmMardi
		{
			get
			{
				return this._current.CollationPmMardi;
			}
			set
			{
				if (this._current.CollationPmMardi == value)
				{
					return;
				}
				this._current.CollationPmMardi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmMardi");
				base.OnNotify("CollationPmMardi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmMercredi
		{
			get
			{
				return this._current.CollationPmMercredi;
			}
			set
			{
				if (this._current.CollationPmMercredi == value)
				{
					return;
				}
				this._current.CollationPmMercredi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmMercredi");
				base.OnNotify("CollationPmMercredi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmSamedi
		{
			get
			{
				return this._current.CollationPmSamedi;
			}
			set
			{
				if (this._current.CollationPmSamedi == value)
				{
					return;
				}
				this._current.CollationPmSamedi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmSamedi");
				base.OnNotify("CollationPmSamedi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? CollationPmVendredi
		{
			get
			{
				return this._current.CollationPmVendredi;
			}
			set
			{
				if (this._current.CollationPmVendredi == value)
				{
					return;
				}
				this._current.CollationPmVendredi = value;
				base.IsDirty = true;
				base.ClearErrors("CollationPmVendredi");
				base.OnNotify("CollationPmVendredi");
			}
		}
		/// <summary>
		/// Follows the BcId pattern and is read from ordinal 15 by LoadAsync.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerDimanche
		{
			get
			{
				return this._current.DejeunerDimanche;
			}
			set
			{
				if (this._current.DejeunerDimanche == value)
				{
					return;
				}
				this._current.DejeunerDimanche = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerDimanche");
				base.OnNotify("DejeunerDimanche");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerJeudi
		{
			get
			{
				return this._current.DejeunerJeudi;
			}
			set
			{
				if (this._current.DejeunerJeudi == value)
				{
					return;
				}
				this._current.DejeunerJeudi = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerJeudi");
				base.OnNotify("DejeunerJeudi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerLundi
		{
			get
			{
				return this._current.DejeunerLundi;
			}
			set
			{
				if (this._current.DejeunerLundi == value)
				{
					return;
				}
				this._current.DejeunerLundi = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerLundi");
				base.OnNotify("DejeunerLundi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerMardi
		{
			get
			{
				return this._current.DejeunerMardi;
			}
			set
			{
				if (this._current.DejeunerMardi == value)
				{
					return;
				}
				this._current.DejeunerMardi = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerMardi");
				base.OnNotify("DejeunerMardi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerMercredi
		{
			get
			{
				return this._current.DejeunerMercredi;
			}
			set
			{
				if (this._current.DejeunerMercredi == value)
				{
					return;
				}
				this._current.DejeunerMercredi = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerMercredi");
				base.OnNotify("DejeunerMercredi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerSamedi
		{
			get
			{
				return this._current.DejeunerSamedi;
			}
			set
			{
				if (this._current.DejeunerSamedi == value)
				{
					return;
				}
				this._current.DejeunerSamedi = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerSamedi");
				base.OnNotify("DejeunerSamedi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DejeunerVendredi
		{
			get
			{
				return this._current.DejeunerVendredi;
			}
			set
			{
				if (this._current.DejeunerVendredi == value)
				{
					return;
				}
				this._current.DejeunerVendredi = value;
				base.IsDirty = true;
				base.ClearErrors("DejeunerVendredi");
				base.OnNotify("DejeunerVendredi");
			}
		}
		/// <summary>
		/// Changing a start time does not run OnValidate. If it is set to null, DimancheActif stays
		/// true and DimancheDesc keeps its old text until Validate runs again.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? DimancheDebut
		{
			get
			{
				return this._current.DimancheDebut;
			}
			set
			{
				if (this._current.DimancheDebut == value)
				{
					return;
				}
				this._current.DimancheDebut = value;
				base.IsDirty = true;
				base.ClearErrors("DimancheDebut");
				base.OnNotify("DimancheDebut");
			}
		}
		/// <summary>
		/// Along with DimancheDebut, this decides DimancheActif in OnValidate. Setting
		/// DimancheActif to true fills this time with FinDefault when it is null.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? DimancheFin
		{
			get
			{
				return this._current.DimancheFin;
			}
			set
			{
				if (this._current.DimancheFin == value)
				{
					return;
				}
				this._current.DimancheFin = value;
				base.IsDirty = true;
				base.ClearErrors("DimancheFin");
				base.OnNotify("DimancheFin");
			}
		}
		/// <summary>
		/// Follows the BcId pattern and is read from ordinal 24 by LoadAsync.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? DinerDimanche
		{
			get
			{
				return this._current.DinerDimanche;
			}
			set
			{
				if (this._current.DinerDimanche == value)
				{
					return;
				}
				this._current.DinerDimanche = value;
				base.IsDirty = true;
				base.ClearErrors("DinerDimanche");
				base.OnNotify("DinerDimanche");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DinerJeudi
		{
			get
			{
				return this._current.DinerJeudi;
			}
			set
			{
				if (this._current.DinerJeudi == value)
				{
					return;
				}
				this._current.DinerJeudi = value;
				base.IsDirty = true;
				base.ClearErrors("DinerJeudi");
				base.OnNotify("DinerJeudi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DinerLundi
		{
			get
			{
				return this._current.DinerLundi;
			}
			set
			{
				if (this._current.DinerLundi == value)
				{
					return;
				}
				this._current.DinerLundi = value;
				base.IsDirty = true;
				base.ClearErrors("DinerLundi");
				base.OnNotify("DinerLundi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DinerMardi
		{
			get
			{
				return this._current.DinerMardi;
			}
			set
			{
				if (this._current.DinerMardi == value)
				{
					return;
				}
				this._current.DinerMardi = value;
				base.IsDirty = true;
				base.ClearErrors("DinerMardi");
				base.OnNotify("DinerMardi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DinerMercredi
		{
			get
			{
				return this._current.DinerMercredi;
			}
			set
			{
				if (this._current.DinerMercredi == value)
				{
					return;
				}
				this._current.DinerMercredi = value;
				base.IsDirty = true;
				base.ClearErrors("DinerMercredi");
				base.OnNotify("DinerMercredi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DinerSamedi
		{
			get
			{
				return this._current.DinerSamedi;
			}
			set
			{
				if (this._current.DinerSamedi == value)
				{
					return;
				}
				this._current.DinerSamedi = value;
				base.IsDirty = true;
				base.ClearErrors("DinerSamedi");
				base.OnNotify("DinerSamedi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? DinerVendredi
		{
			get
			{
				return this._current.DinerVendredi;
			}
			set
			{
				if (this._current.DinerVendredi == value)
				{
					return;
				}
				this._current.DinerVendredi = value;
				base.IsDirty = true;
				base.ClearErrors("DinerVendredi");
				base.OnNotify("DinerVendredi");
			}
		}
		/// <summary>
		/// The key property. Unlike the generic setters, it treats null and the empty string as the
		/// same value and checks the Validate rules again right away.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Id
		{
			get
			{
				return this._current.Id;
			}
			set
			{
				// Null and "" are treated as equal here, so switching an Id between them does not
				// mark the row dirty or send a notification.
				if ((this._current.Id ?? "") == (value ?? ""))
				{
					return;
				}
				// Compares the two values again with "" mapped to null. Any pair that reaches this
				// check is already different after the first test.
				if (((this._current.Id == "") ? null : this._current.Id) == ((value == "") ? null : value))
				{
					return;
				}
				this._current.Id = value;
				base.IsDirty = true;
				base.ClearErrors("Id");
				// Errors for Id were cleared just above, so after each change only the mandatory
				// rule and the 36-character rule below are in force.
				if (string.IsNullOrWhiteSpace(this.Id))
				{
					base.AddError("Id", ErrorResources.MandatoryField);
				}
				if (this.Id != null && this.Id.Length > Math.Min(2147483647, 36))
				{
					base.AddError("Id", string.Format(ErrorResources.ContentToLong, 36));
				}
				base.OnNotify("Id");
			}
		}
		/// <summary>
		/// Like the other start times, this controls JeudiActif only when OnValidate runs.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? JeudiDebut
		{
			get
			{
				return this._current.JeudiDebut;
			}
			set
			{
				if (this._current.JeudiDebut == value)
				{
					return;
				}
				this._current.JeudiDebut = value;
				base.IsDirty = true;
				base.ClearErrors("JeudiDebut");
				base.OnNotify("JeudiDebut");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? JeudiFin
		{
			get
			{
				return this._current.JeudiFin;
			}
			set
			{
				if (this._current.JeudiFin == value)
				{
					return;
				}
				this._current.JeudiFin = value;
				base.IsDirty = true;
				base.ClearErrors("JeudiFin");
				base.OnNotify("JeudiFin");
			}
		}
		/// <summary>
		/// Along with LundiFin, this decides LundiActif and LundiDesc in OnValidate.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? LundiDebut
		{
			get
			{
				return this._current.LundiDebut;
			}
			set
			{
				if (this._current.LundiDebut == value)
				{
					return;
				}
				this._current.LundiDebut = value;
				base.IsDirty = true;
				base.ClearErrors("LundiDebut");
				base.OnNotify("LundiDebut");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? LundiFin
		{
			get
			{
				return this._current.LundiFin;
			}
			set
			{
				if (this._current.LundiFin == value)
				{
					return;
				}
				this._current.LundiFin = value;
				base.IsDirty = true;
				base.ClearErrors("LundiFin");
				base.OnNotify("LundiFin");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? MardiDebut
		{
			get
			{
				return this._current.MardiDebut;
			}
			set
			{
				if (this._current.MardiDebut == value)
				{
					return;
				}
				this._current.MardiDebut = value;
				base.IsDirty = true;
				base.ClearErrors("MardiDebut");
				base.OnNotify("MardiDebut");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? MardiFin
		{
			get
			{
				return this._current.MardiFin;
			}
			set
			{
				if (this._current.MardiFin == value)
				{
					return;
				}
				this._current.MardiFin = value;
				base.IsDirty = true;
				base.ClearErrors("MardiFin");
				base.OnNotify("MardiFin");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? MercrediDebut
		{
			get
			{
				return this._current.MercrediDebut;
			}
			set
			{
				if (this._current.MercrediDebut == value)
				{
					return;
				}
				this._current.MercrediDebut = value;
				base.IsDirty = true;
				base.ClearErrors("MercrediDebut");
				base.OnNotify("MercrediDebut");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? MercrediFin
		{
			get
			{
				return this._current.MercrediFin;
			}
			set
			{
				if (this._current.MercrediFin == value)
				{
					return;
				}
				this._current.MercrediFin = value;
				base.IsDirty = true;
				base.ClearErrors("MercrediFin");
				base.OnNotify("MercrediFin");
			}
		}
		/// <summary>
		/// Optional foreign-key text. As with Id, null and "" count as equal, and only the
		/// 255-character limit is checked again on each change.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string MfId
		{
			get
			{
				return this._current.MfId;
			}
			set
			{
				// If MfId goes from null to "", or from "" to null, the method returns here
				// without marking the row dirty.
				if ((this._current.MfId ?? "") == (value ?? ""))
				{
					return;
				}
				if (((this._current.MfId == "") ? null : this._current.MfId) == ((value == "") ? null : value))
				{
					return;
				}
				this._current.MfId = value;
				base.IsDirty = true;
				base.ClearErrors("MfId");
				// There is no mandatory rule, so clearing MfId to null leaves it with no errors.
				if (this.MfId != null && this.MfId.Length > Math.Min(2147483647, 255))
				{
					base.AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
				}
				base.OnNotify("MfId");
			}
		}
		/// <summary>
		/// Along with SamediFin, this decides SamediActif and SamediDesc in OnValidate.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? SamediDebut
		{
			get
			{
				return this._current.SamediDebut;
			}
			set
			{
				if (this._current.SamediDebut == value)
				{
					return;
				}
				this._current.SamediDebut = value;
				base.IsDirty = true;
				base.ClearErrors("SamediDebut");
				base.OnNotify("SamediDebut");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SamediFin
		{
			get
			{
				return this._current.SamediFin;
			}
			set
			{
				if (this._current.SamediFin == value)
				{
					return;
				}
				this._current.SamediFin = value;
				base.IsDirty = true;
				base.ClearErrors("SamediFin");
				base.OnNotify("SamediFin");
			}
		}
		/// <summary>
		/// Follows the BcId pattern and is read from ordinal 43 by LoadAsync.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? SouperDimanche
		{
			get
			{
				return this._current.SouperDimanche;
			}
			set
			{
				if (this._current.SouperDimanche == value)
				{
					return;
				}
				this._current.SouperDimanche = value;
				base.IsDirty = true;
				base.ClearErrors("SouperDimanche");
				base.OnNotify("SouperDimanche");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SouperJeudi
		{
			get
			{
				return this._current.SouperJeudi;
			}
			set
			{
				if (this._current.SouperJeudi == value)
				{
					return;
				}
				this._current.SouperJeudi = value;
				base.IsDirty = true;
				base.ClearErrors("SouperJeudi");
				base.OnNotify("SouperJeudi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SouperLundi
		{
			get
			{
				return this._current.SouperLundi;
			}
			set
			{
				if (this._current.SouperLundi == value)
				{
					return;
				}
				this._current.SouperLundi = value;
				base.IsDirty = true;
				base.ClearErrors("SouperLundi");
				base.OnNotify("SouperLundi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SouperMardi
		{
			get
			{
				return this._current.SouperMardi;
			}
			set
			{
				if (this._current.SouperMardi == value)
				{
					return;
				}
				this._current.SouperMardi = value;
				base.IsDirty = true;
				base.ClearErrors("SouperMardi");
				base.OnNotify("SouperMardi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SouperMercredi
		{
			get
			{
				return this._current.SouperMercredi;
			}
			set
			{
				if (this._current.SouperMercredi == value)
				{
					return;
				}
				this._current.SouperMercredi = value;
				base.IsDirty = true;
				base.ClearErrors("SouperMercredi");
				base.OnNotify("SouperMercredi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SouperSamedi
		{
			get
			{
				return this._current.SouperSamedi;
			}
			set
			{
				if (this._current.SouperSamedi == value)
				{
					return;
				}
				this._current.SouperSamedi = value;
				base.IsDirty = true;
				base.ClearErrors("SouperSamedi");
				base.OnNotify("SouperSamedi");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? SouperVendredi
		{
			get
			{
				return this._current.SouperVendredi;
			}
			set
			{
				if (this._current.SouperVendredi == value)
				{
					return;
				}
				this._current.SouperVendredi = value;
				base.IsDirty = true;
				base.ClearErrors("SouperVendredi");
				base.OnNotify("SouperVendredi");
			}
		}
		/// <summary>
		/// Stored as a plain nullable integer. TypeDesc maps it to a label, and any value is
		/// accepted.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? Type
		{
			get
			{
				return this._current.Type;
			}
			set
			{
				if (this._current.Type == value)
				{
					return;
				}
				this._current.Type = value;
				base.IsDirty = true;
				base.ClearErrors("Type");
				base.OnNotify("Type");
			}
		}
		/// <summary>
		/// Along with VendrediFin, this decides VendrediActif and VendrediDesc in OnValidate.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? VendrediDebut
		{
			get
			{
				return this._current.VendrediDebut;
			}
			set
			{
				if (this._current.VendrediDebut == value)
				{
					return;
				}
				this._current.VendrediDebut = value;
				base.IsDirty = true;
				base.ClearErrors("VendrediDebut");
				base.OnNotify("VendrediDebut");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? VendrediFin
		{
			get
			{
				return this._current.VendrediFin;
			}
			set
			{
				if (this._current.VendrediFin == value)
				{
					return;
				}
				this._current.VendrediFin = value;
				base.IsDirty = true;
				base.ClearErrors("VendrediFin");
				base.OnNotify("VendrediFin");
			}
		}
		/// <summary>
		/// Loads the record whose id matches the Guid. The callback gets the first row, or null
		/// when nothing matches.
		/// </summary>
		public static void Load(Guid id, Action<HeureOuvertureRow> callback)
		{
			HeureOuvertureRow.LoadAsync(delegate(List<HeureOuvertureRow> list)
			{
				callback(list.FirstOrDefault<HeureOuvertureRow>());
			}, new RowLoader<HeureOuvertureRow>
			{
				Sql = " FROM " + HeureOuvertureRow.TableName + " WHERE t.id = " + id.ToSql()
			});
		}
		/// <summary>
		/// Loads the records that milieu_familial rows point to through heure_ouverture_id. The
		/// inner join gives one result per matching milieu_familial row, so a record shared by two
		/// of them appears twice.
		/// </summary>
		public static void LoadMfs(string mfs, Action<List<HeureOuvertureRow>> callback)
		{
			RowLoader<HeureOuvertureRow> rowLoader = new RowLoader<HeureOuvertureRow>
			{
				Sql = string.Concat(new object[]
				{
					" FROM  ",
					HeureOuvertureRow.TableName,
					" inner join milieu_familial mf on mf.heure_ouverture_id = t.id ",
					mfs.IsDefined() ? (" and mf.id in ( " + mfs) + ")" : ""
				})
			};
			HeureOuvertureRow.LoadAsync(callback, rowLoader);
		}
		/// <summary>
		/// Loads the records whose mf_id column equals mf, formatted by ToSql. This differs from
		/// LoadMfs, which follows milieu_familial.heure_ouverture_id instead.
		/// </summary>
		public static void LoadASync(string mf, Action<List<HeureOuvertureRow>> callback)
		{
			RowLoader<HeureOuvertureRow> rowLoader = new RowLoader<HeureOuvertureRow>
			{
				Sql = string.Concat(new string[]
				{
					" FROM  ",
					HeureOuvertureRow.TableName,
					" where mf_id =",
					mf.ToSql()
				})
			};
			HeureOuvertureRow.LoadAsync(callback, rowLoader);
		}
		/// <summary>
		/// Loads the record linked to one milieu_familial id and passes the caller's obj back
		/// unchanged with it. The row is null when nothing matches.
		/// </summary>
		public static void LoadMf(string id, object obj, Action<HeureOuvertureRow, object> callback)
		{
			HeureOuvertureRow.LoadAsync(delegate(List<HeureOuvertureRow> list)
			{
				callback(list.FirstOrDefault<HeureOuvertureRow>(), obj);
			}, new RowLoader<HeureOuvertureRow>
			{
				Sql = " FROM " + HeureOuvertureRow.TableName + " inner join milieu_familial mf on mf.heure_ouverture_id = t.id WHERE mf.id = " + id.ToSql()
			});
		}
		/// <summary>
		/// Recomputes the derived display state for each day from its start and end times. It
		/// assigns the Actif properties, not the fields, so their setters run.
		/// </summary>
		private void OnValidate()
		{
			// A day is active only when both times are set. A day with a start time but no end
			// time comes out inactive.
			this.DimancheActif = (this.DimancheDebut.HasValue && this.DimancheFin.HasValue);
			this.LundiActif = (this.LundiDebut.HasValue && this.LundiFin.HasValue);
			this.MardiActif = (this.MardiDebut.HasValue && this.MardiFin.HasValue);
			this.MercrediActif = (this.MercrediDebut.HasValue && this.MercrediFin.HasValue);
			this.JeudiActif = (this.JeudiDebut.HasValue && this.JeudiFin.HasValue);
			this.VendrediActif = (this.VendrediDebut.HasValue && this.VendrediFin.HasValue);
			this.SamediActif = (this.SamediDebut.HasValue && this.SamediFin.HasValue);
			// Only active days get a new description. For example, with Dimanche 07:00 to 17:00,
			// DimancheDesc becomes the Dimanche label followed by " : 07:00 - 17:00". An inactive
			// day keeps whatever description it had before.
			if (this.DimancheActif)
			{
				this.DimancheDesc = string.Concat(new string[]
				{
					ApplicationStrings.Dimanche,
					" : ",
					this.DimancheDebut.Value.ToString("HH:mm"),
					" - ",
					this.DimancheFin.Value.ToString("HH:mm")
				});
			}
			// Same rule as Dimanche, using the Lundi times and label.
			if (this.LundiActif)
			{
				this.LundiDesc = string.Concat(new string[]
				{
					ApplicationStrings.Lundi,
					" : ",
					this.LundiDebut.Value.ToString("HH:mm"),
					" - ",
					this.LundiFin.Value.ToString("HH:mm")
				});
			}
			if (this.MardiActif)
			{
				this.MardiDesc = string.Concat(new string[]
				{
					ApplicationStrings.Mardi,
					" : ",
					this.MardiDebut.Value.ToString("HH:mm"),
					" - ",
					this.MardiFin.Value.ToString("HH:mm")
				});
			}
			if (this.MercrediActif)
			{
				this.MercrediDesc = string.Concat(new string[]
				{
					ApplicationStrings.Mercredi,
					" : ",
					this.MercrediDebut.Value.ToString("HH:mm"),
					" - ",
					this.MercrediFin.Value.ToString("HH:mm")
				});
			}
			if (this.JeudiActif)
			{
				this.JeudiDesc = string.Concat(new string[]
				{
					ApplicationStrings.Jeudi,
					" : ",
					this.JeudiDebut.Value.ToString("HH:mm"),
					" - ",
					this.JeudiFin.Value.ToString("HH:mm")
				});
			}
			if (this.VendrediActif)
			{
				this.VendrediDesc = string.Concat(new string[]
				{
					ApplicationStrings.Vendredi,
					" : ",
					this.VendrediDebut.Value.ToString("HH:mm"),
					" - ",
					this.VendrediFin.Value.ToString("HH:mm")
				});
			}
			// Same rule for Samedi. HH:mm is a 24-hour format, so 17:00 is never shown as 05:00.
			if (this.SamediActif)
			{
				this.SamediDesc = string.Concat(new string[]
				{
					ApplicationStrings.Samedi,
					" : ",
					this.SamediDebut.Value.ToString("HH:mm"),
					" - ",
					this.SamediFin.Value.ToString("HH:mm")
				});
			}
		}
		/// <summary>
		/// Maps Type to a label: 0 gives "Jour", 1 gives "Soir", and every other value, including
		/// null, gives "Nuit".
		/// </summary>
		public string TypeDesc
		{
			get
			{
				// A null Type fails both tests, because each one also requires Type to be
				// non-null. So a null Type falls through to "Nuit", just as Type 2 does.
				return this._current.IsNotNull(null) ? ((this._current.Type.GetValueOrDefault() == 0 && this._current.Type != null) ? "Jour" : ((this._current.Type.GetValueOrDefault() == 1 && this._current.Type != null) ? "Soir" : "Nuit")) : null;
			}
		}
		/// <summary>
		/// Only display text. Its setter notifies listeners but never marks the row dirty, and it
		/// is not part of any SQL.
		/// </summary>
		public string DimancheDesc
		{
			get
			{
				return this._current.DimancheDesc;
			}
			set
			{
				if (this._current.DimancheDesc == value)
				{
					return;
				}
				this._current.DimancheDesc = value;
				base.OnNotify("DimancheDesc");
			}
		}
		/// <summary>
		/// Derived text that OnValidate sets only while SamediActif is true.
		/// </summary>
		public string SamediDesc
		{
			get
			{
				return this._current.SamediDesc;
			}
			set
			{
				if (this._current.SamediDesc == value)
				{
					return;
				}
				this._current.SamediDesc = value;
				base.OnNotify("SamediDesc");
			}
		}
		public string LundiDesc
		{
			get
			{
				return this._current.LundiDesc;
			}
			set
			{
				if (this._current.LundiDesc == value)
				{
					return;
				}
				this._current.LundiDesc = value;
				base.OnNotify("LundiDesc");
			}
		}
		public string MardiDesc
		{
			get
			{
				return this._current.MardiDesc;
			}
			set
			{
				if (this._current.MardiDesc == value)
				{
					return;
				}
				this._current.MardiDesc = value;
				base.OnNotify("MardiDesc");
			}
		}
		public string MercrediDesc
		{
			get
			{
				return this._current.MercrediDesc;
			}
			set
			{
				if (this._current.MercrediDesc == value)
				{
					return;
				}
				this._current.MercrediDesc = value;
				base.OnNotify("MercrediDesc");
			}
		}
		public string JeudiDesc
		{
			get
			{
				return this._current.JeudiDesc;
			}
			set
			{
				if (this._current.JeudiDesc == value)
				{
					return;
				}
				this._current.JeudiDesc = value;
				base.OnNotify("JeudiDesc");
			}
		}
		public string VendrediDesc
		{
			get
			{
				return this._current.VendrediDesc;
			}
			set
			{
				if (this._current.VendrediDesc == value)
				{
					return;
				}
				this._current.VendrediDesc = value;
				base.OnNotify("VendrediDesc");
			}
		}
		/// <summary>
		/// Switching a day on fills any missing time with the defaults, and switching it off clears
		/// both times. The flag itself is not saved, but the time setters it calls mark the row
		/// dirty.
		/// </summary>
		public bool DimancheActif
		{
			get
			{
				return this._current.DimancheActif;
			}
			set
			{
				// Assigning the flag its current value returns here. For this reason OnValidate
				// setting a day that is already inactive to false does not clear a lone start or
				// end time.
				if (this._current.DimancheActif == value)
				{
					return;
				}
				// The flag is stored before the times are changed, and the time setters do not
				// read it back.
				this._current.DimancheActif = value;
				if (value)
				{
					// Times that already exist are kept, so switching Dimanche on with only a
					// 09:00 start gives 09:00 to 17:00.
					if (!this.DimancheDebut.HasValue)
					{
						this.DimancheDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.DimancheFin.HasValue)
					{
						this.DimancheFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					// Both times are cleared through their setters, which sets the row dirty when
					// a time was set. DimancheDesc keeps its text until Validate runs again.
					this.DimancheDebut = null;
					this.DimancheFin = null;
				}
				base.OnNotify("DimancheActif");
			}
		}
		/// <summary>
		/// Same behaviour as DimancheActif, applied to LundiDebut and LundiFin.
		/// </summary>
		public bool LundiActif
		{
			get
			{
				return this._current.LundiActif;
			}
			set
			{
				if (this._current.LundiActif == value)
				{
					return;
				}
				this._current.LundiActif = value;
				if (value)
				{
					if (!this.LundiDebut.HasValue)
					{
						this.LundiDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.LundiFin.HasValue)
					{
						this.LundiFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					this.LundiDebut = null;
					this.LundiFin = null;
				}
				base.OnNotify("LundiActif");
			}
		}
		/// <summary>
		/// Same behaviour as DimancheActif, applied to the Mardi times.
		/// </summary>
		public bool MardiActif
		{
			get
			{
				return this._current.MardiActif;
			}
			set
			{
				if (this._current.MardiActif == value)
				{
					return;
				}
				this._current.MardiActif = value;
				if (value)
				{
					if (!this.MardiDebut.HasValue)
					{
						this.MardiDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.MardiFin.HasValue)
					{
						this.MardiFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					this.MardiDebut = null;
					this.MardiFin = null;
				}
				base.OnNotify("MardiActif");
			}
		}
		/// <summary>
		/// Same behaviour as DimancheActif, applied to the Mercredi times.
		/// </summary>
		public bool MercrediActif
		{
			get
			{
				return this._current.MercrediActif;
			}
			set
			{
				if (this._current.MercrediActif == value)
				{
					return;
				}
				this._current.MercrediActif = value;
				if (value)
				{
					if (!this.MercrediDebut.HasValue)
					{
						this.MercrediDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.MercrediFin.HasValue)
					{
						this.MercrediFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					this.MercrediDebut = null;
					this.MercrediFin = null;
				}
				base.OnNotify("MercrediActif");
			}
		}
		/// <summary>
		/// Same behaviour as DimancheActif, applied to the Jeudi times.
		/// </summary>
		public bool JeudiActif
		{
			get
			{
				return this._current.JeudiActif;
			}
			set
			{
				if (this._current.JeudiActif == value)
				{
					return;
				}
				this._current.JeudiActif = value;
				if (value)
				{
					if (!this.JeudiDebut.HasValue)
					{
						this.JeudiDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.JeudiFin.HasValue)
					{
						this.JeudiFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					this.JeudiDebut = null;
					this.JeudiFin = null;
				}
				base.OnNotify("JeudiActif");
			}
		}
		/// <summary>
		/// Same behaviour as DimancheActif, applied to the Vendredi times.
		/// </summary>
		public bool VendrediActif
		{
			get
			{
				return this._current.VendrediActif;
			}
			set
			{
				if (this._current.VendrediActif == value)
				{
					return;
				}
				this._current.VendrediActif = value;
				if (value)
				{
					if (!this.VendrediDebut.HasValue)
					{
						this.VendrediDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.VendrediFin.HasValue)
					{
						this.VendrediFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					this.VendrediDebut = null;
					this.VendrediFin = null;
				}
				base.OnNotify("VendrediActif");
			}
		}
		/// <summary>
		/// Same behaviour as DimancheActif, applied to the Samedi times. Switching Samedi on with
		/// no times sets 07:00 to 17:00.
		/// </summary>
		public bool SamediActif
		{
			get
			{
				return this._current.SamediActif;
			}
			set
			{
				if (this._current.SamediActif == value)
				{
					return;
				}
				this._current.SamediActif = value;
				if (value)
				{
					if (!this.SamediDebut.HasValue)
					{
						this.SamediDebut = new DateTime?(HeureOuvertureRow.DebutDefault);
					}
					if (!this.SamediFin.HasValue)
					{
						this.SamediFin = new DateTime?(HeureOuvertureRow.FinDefault);
					}
				}
				else
				{
					this.SamediDebut = null;
					this.SamediFin = null;
				}
				base.OnNotify("SamediActif");
			}
		}
	}
}
