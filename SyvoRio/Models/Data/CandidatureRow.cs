/*
 * Maps one row of the candidature table to an editable, change-notifying object and moves it to
 * and from the server through WebCommand SQL text. The static LoadAsync builds a SELECT, reads
 * each result row into a private CandidatureRecord struct by column position, and hands the list
 * to the caller through the UI dispatcher. Property setters write into the live record, set
 * IsDirty, refresh per-field length errors and raise change notifications, including derived
 * display properties such as the weekly hour ranges. SaveAsync then sends an INSERT or UPDATE
 * depending on RowState, and DeleteAsync removes the row by id. BeginEdit, CancelEdit and EndEdit
 * snapshot and restore the struct so that a grid edit can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models;
using Telerik.Windows.Controls.ScheduleView;
namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Keeps the row's data in two CandidatureRecord values: _current, which every property reads
	/// and writes, and _original, the last state known to match the database, whose Id is the key
	/// for UPDATE.
	/// </summary>
	public class CandidatureRow: Row, IEditableObject
	{
		/// <summary>
		/// Number of columns in SelectClause, so ordinals 0 to 51 are the table's own fields and
		/// ordinal 52 is the first extra column a custom loader appends (LoadCalc reads it).
		/// </summary>
		public const int FieldCount = 52;
		#region SelectClause
		/// <summary>
		/// Column order here must match the ordinals read in LoadAsync: 0 is actuallyOfferService,
		/// 18 is id, 37 is statut and 51 is why; inserting or reordering a column shifts every
		/// later GetXxx call.
		/// </summary>
		public const string SelectClause = "SELECT t.actuallyOfferService,t.address,t.addressIp,t.bc_id,t.birthday,t.classAService,t.classBService,t.classCService,t.dateCandidature,t.desiredChilds,t.desiredDate,t.eMail,t.empechement,t.firstName,t.friday,t.fridayEndTime,t.fridayStartTime,t.fumeur,t.id,t.langue_id,t.lastName,t.milieu_type,t.monday,t.mondayEndTime,t.mondayStartTime,t.note,t.noteAdmin,t.numberOfChildsAtHome,t.pcr,t.phoneHome,t.phoneMobile,t.postalCode,t.saturday,t.saturdayEndTime,t.saturdayStartTime,t.secourisme,t.secteur,t.statut,t.sunday,t.sundayEndTime,t.sundayStartTime,t.thursday,t.thursdayEndTime,t.thursdayStartTime,t.town,t.tuesday,t.tuesdayEndTime,t.tuesdayStartTime,t.wednesday,t.wednesdayEndTime,t.wednesdayStartTime,t.why";

		#endregion

		/// <summary>
		/// Aliased form used after FROM in queries, so the column list's "t." prefixes resolve.
		/// </summary>
		public static string TableName = "candidature t";
		/// <summary>
		/// Unaliased name, needed for INSERT, UPDATE and DELETE statements where the alias is not
		/// used.
		/// </summary>
		public static string RealTableName = "candidature";
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is in progress, which is
		/// what BeginEdit and CancelEdit test.
		/// </summary>
		private object _backup = null;
		/// <summary>
		/// IsDirty as it was when the edit began, restored by CancelEdit so cancelling an edit on a
		/// clean row leaves it clean.
		/// </summary>
		private bool _backupIsDirty;
		private CandidatureRecord _current;
		private CandidatureRecord _original;
		/// <summary>
		/// Indexed by the Statut value: 0 gives Nouveau, 1 Annule, through 6 Refuse, so Statut is
		/// expected to stay within 0 to 6.
		/// </summary>
		public static readonly string[] CandidatureStatutDescriptions = new string[] {ApplicationStrings.Nouveau,ApplicationStrings.Annule,ApplicationStrings.EnAttente,ApplicationStrings.EnProcessus,ApplicationStrings.Reconnu,ApplicationStrings.EnTraitement,ApplicationStrings.Refuse};
		/// <summary>
		/// Indexed by MilieuType: 0 gives Simple and 1 gives Double.
		/// </summary>
		public static readonly string[] CandidatureMilieuTypeDescriptions = new string[] {ApplicationStrings.Simple,ApplicationStrings.Double};
		/// <summary>
		/// Runs validation on the default record so a freshly created row starts with its error
		/// state computed; with all strings null no length error is added.
		/// </summary>
		public CandidatureRow()
		{
			Validate();
		}
		/// <summary>
		/// Snapshots the record for IEditableObject; because CandidatureRecord is a struct,
		/// assigning it to an object field boxes an independent copy, so later setter changes to
		/// _current do not touch the backup.
		/// </summary>
		public void BeginEdit()
		{
			// A second BeginEdit during an edit is ignored, keeping the first snapshot as the
			// rollback point.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
		/// <summary>
		/// Rolls back to the snapshot taken by BeginEdit; without a pending backup it does nothing.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null)
				return;
			// Unboxing copies the saved struct back into _current, restoring every field at once,
			// including Number.
			_current = (CandidatureRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			// Validate recomputes errors for the restored values, since setters had cleared or
			// added errors for the discarded ones.
			Validate();
			// Passes an empty property name, which under the usual property-change convention
			// tells bindings that all properties may have changed.
			OnNotify("");
		}
		/// <summary>
		/// Deletes the database row whose id equals _current.Id and marks this object Deleted; the
		/// callback runs only after the server reports success.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			// A save or delete already in flight makes this call return silently, and the callback
			// is not invoked.
			if (IsProcessing)
				return;
			IsProcessing = true;
			var c = new WebCommand();
			c.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();
			c.ExecuteNonQuery(result=>
			{
				// ReadResult surfaces a server error as an exception; IsProcessing is reset first
				// so the row is not left blocked, then the exception propagates and the callback
				// is skipped.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// A Deleted row is afterwards ignored by SaveAsync, which just calls back.
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		/// <summary>
		/// Commits an edit by dropping the snapshot; the changed values stay in _current and
		/// IsDirty stays as the setters left it.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}
		/// <summary>
		/// Hook invoked from BeginEdit after the snapshot is taken; this class adds no behaviour
		/// there.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}
		/// <summary>
		/// Invokes the RowChanged handler with this row when one is attached.
		/// </summary>
		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}
		/// <summary>
		/// Runs a query and builds one CandidatureRow per result row. With no rowLoader it sends
		/// SelectClause plus " FROM candidature t". A rowLoader can replace the column list
		/// (Select), add DISTINCT, supply the whole tail after the column list (Sql) and
		/// post-process each row (Selector).
		/// </summary>
		public static void LoadAsync(Action<List<CandidatureRow>> callback, RowLoader<CandidatureRow> rowLoader = null)
		{
			// An empty Select string counts the same as no override; any override must still
			// deliver the first 52 columns in SelectClause order because reading below is by
			// ordinal.
			string selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// Replace rewrites the keyword, so with Distinct set "SELECT
			// t.actuallyOfferService,..." becomes "SELECT DISTINCT t.actuallyOfferService,...".
			selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// The Sql tail is appended directly after the columns, so it must begin with its own
			// FROM or with extra columns, as in ",l.description FROM candidature t ... WHERE
			// t.bc_id = 7".
			var sql = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			var c = new WebCommand();
			c.CommandText = sql;
			// The reader callback does not run synchronised with the dispatcher; the finished list
			// is posted to the dispatcher at the end instead.
			c.IsSynchronizedWithDispatcher = false;
			c.ExecuteReader(result=>
			{
				var list = new List<CandidatureRow>();
				using (WebReader reader = result.ReadResult())
				{
					// Read once outside the loop; null means no per-row extra columns are
					// processed.
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						var row = new CandidatureRow();
					// Loaded rows are marked Inserted, which SaveAsync treats as already existing,
					// so saving them issues an UPDATE rather than an INSERT.
					row.RowState = RowState.Inserted;
						CandidatureRow r = row;
						CandidatureRecord record = new CandidatureRecord();
						// Columns declared without null handling here (actuallyOfferService,
						// bc_id, the seven day flags, id, statut) are read directly; the others
						// map a database NULL to null.
						record.ActuallyOfferService = reader.GetBoolean(0);
						record.Address = reader.IsDbNull(1) ? null : reader.GetString(1);
						record.AddressIp = reader.IsDbNull(2) ? null : reader.GetString(2);
						record.BcId = reader.GetInt32(3);
						record.Birthday = reader.IsDbNull(4) ? default(DateTime?) : reader.GetDateTime(4);
						record.ClassAService = reader.IsDbNull(5) ? default(bool ?) : reader.GetBoolean(5);
						record.ClassBService = reader.IsDbNull(6) ? default(bool ?) : reader.GetBoolean(6);
						record.ClassCService = reader.IsDbNull(7) ? default(bool ?) : reader.GetBoolean(7);
						record.DateCandidature = reader.IsDbNull(8) ? default(DateTime?) : reader.GetDateTime(8);
						record.DesiredChilds = reader.IsDbNull(9) ? default(int?) : reader.GetInt32(9);
						record.DesiredDate = reader.IsDbNull(10) ? default(DateTime?) : reader.GetDateTime(10);
						record.EMail = reader.IsDbNull(11) ? null : reader.GetString(11);
						record.Empechement = reader.IsDbNull(12) ? default(DateTime?) : reader.GetDateTime(12);
						record.FirstName = reader.IsDbNull(13) ? null : reader.GetString(13);
						record.Friday = reader.GetBoolean(14);
						record.FridayEndTime = reader.IsDbNull(15) ? default(DateTime?) : reader.GetDateTime(15);
						record.FridayStartTime = reader.IsDbNull(16) ? default(DateTime?) : reader.GetDateTime(16);
						record.Fumeur = reader.IsDbNull(17) ? default(int?) : reader.GetInt32(17);
						record.Id = reader.GetInt32(18);
						record.LangueId = reader.IsDbNull(19) ? default(int?) : reader.GetInt32(19);
						record.LastName = reader.IsDbNull(20) ? null : reader.GetString(20);
						record.MilieuType = reader.IsDbNull(21) ? default(int?) : reader.GetInt32(21);
						record.Monday = reader.GetBoolean(22);
						record.MondayEndTime = reader.IsDbNull(23) ? default(DateTime?) : reader.GetDateTime(23);
						record.MondayStartTime = reader.IsDbNull(24) ? default(DateTime?) : reader.GetDateTime(24);
						record.Note = reader.IsDbNull(25) ? null : reader.GetString(25);
						record.NoteAdmin = reader.IsDbNull(26) ? null : reader.GetString(26);
						record.NumberOfChildsAtHome = reader.IsDbNull(27) ? default(int?) : reader.GetInt32(27);
						record.Pcr = reader.IsDbNull(28) ? default(bool ?) : reader.GetBoolean(28);
						record.PhoneHome = reader.IsDbNull(29) ? null : reader.GetString(29);
						record.PhoneMobile = reader.IsDbNull(30) ? null : reader.GetString(30);
						record.PostalCode = reader.IsDbNull(31) ? null : reader.GetString(31);
						record.Saturday = reader.GetBoolean(32);
						record.SaturdayEndTime = reader.IsDbNull(33) ? default(DateTime?) : reader.GetDateTime(33);
						record.SaturdayStartTime = reader.IsDbNull(34) ? default(DateTime?) : reader.GetDateTime(34);
						record.Secourisme = reader.IsDbNull(35) ? default(DateTime?) : reader.GetDateTime(35);
						record.Secteur = reader.IsDbNull(36) ? null : reader.GetString(36);
						record.Statut = reader.GetInt32(37);
						record.Sunday = reader.GetBoolean(38);
						record.SundayEndTime = reader.IsDbNull(39) ? default(DateTime?) : reader.GetDateTime(39);
						record.SundayStartTime = reader.IsDbNull(40) ? default(DateTime?) : reader.GetDateTime(40);
						record.Thursday = reader.GetBoolean(41);
						record.ThursdayEndTime = reader.IsDbNull(42) ? default(DateTime?) : reader.GetDateTime(42);
						record.ThursdayStartTime = reader.IsDbNull(43) ? default(DateTime?) : reader.GetDateTime(43);
						record.Town = reader.IsDbNull(44) ? null : reader.GetString(44);
						record.Tuesday = reader.GetBoolean(45);
						record.TuesdayEndTime = reader.IsDbNull(46) ? default(DateTime?) : reader.GetDateTime(46);
						record.TuesdayStartTime = reader.IsDbNull(47) ? default(DateTime?) : reader.GetDateTime(47);
						record.Wednesday = reader.GetBoolean(48);
						record.WednesdayEndTime = reader.IsDbNull(49) ? default(DateTime?) : reader.GetDateTime(49);
						record.WednesdayStartTime = reader.IsDbNull(50) ? default(DateTime?) : reader.GetDateTime(50);
						record.Why = reader.IsDbNull(51) ? null : reader.GetString(51);
						// The record is filled completely before being attached, bypassing the
						// property setters, so loading raises no notifications and no day-hour or
						// Statut change hooks.
						r._current = record;
							// The selector runs after the record is in place, so it can read the
							// row's properties and extra columns at ordinal 52 and beyond.
							if (selector != null)
								selector(reader, r);
							// Validation runs after the selector so any values it set are checked
							// too.
							r.Validate();
							// Cleared after the selector because anything it assigned through
							// setters would have marked the row dirty.
							r.IsDirty = false;
							// Struct assignment copies the loaded values, so _original keeps the
							// database state while _current is edited.
							r._original = r._current;
						list.Add(r);
					}
				}
				// Posts the callback to the UI dispatcher, so the consumer receives the list on
				// that thread even though reading ran elsewhere.
				Deployment.Current.Dispatcher.BeginInvoke
				(
					new Action(
						()=>
						{
							callback(list);
						}

					)
				);
			});
		}
		/// <summary>
		/// Writes _current to the database. Rows that are not dirty or already deleted call back at
		/// once without a round trip; a Detached row is inserted and gets its new id, any other
		/// state is updated by the id in _original.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			// A save or delete already running makes this call return without invoking the
			// callback.
			if (IsProcessing)
				return;
			// A clean row needs no write, so the callback is invoked straight away.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}
			switch (RowState)
			{
				// A deleted row is not written back; the callback still runs so callers can
				// continue their sequence.
				case RowState.Deleted: //'ve bean deleted before update
					if (callback != null)
						callback();
					return;
			}
			// Set only after the early exits, so the flag is held only while a command is in
			// flight.
			IsProcessing = true;
			var c = new WebCommand();
			switch (RowState)
			{
				// Detached rows have never been stored, so they are inserted; the id column is
				// sent with whatever _current.Id holds.
				case RowState.Detached: //have bean created -> insert
					// Each value passes through ToSql and the column list matches SelectClause
					// order; the appended SELECT LAST_INSERT_ID() makes ExecuteScalar return the
					// id the database assigned.
					c.CommandText = "INSERT INTO " + RealTableName + " (`actuallyOfferService`,`address`,`addressIp`,`bc_id`,`birthday`,`classAService`,`classBService`,`classCService`,`dateCandidature`,`desiredChilds`,`desiredDate`,`eMail`,`empechement`,`firstName`,`friday`,`fridayEndTime`,`fridayStartTime`,`fumeur`,`id`,`langue_id`,`lastName`,`milieu_type`,`monday`,`mondayEndTime`,`mondayStartTime`,`note`,`noteAdmin`,`numberOfChildsAtHome`,`pcr`,`phoneHome`,`phoneMobile`,`postalCode`,`saturday`,`saturdayEndTime`,`saturdayStartTime`,`secourisme`,`secteur`,`statut`,`sunday`,`sundayEndTime`,`sundayStartTime`,`thursday`,`thursdayEndTime`,`thursdayStartTime`,`town`,`tuesday`,`tuesdayEndTime`,`tuesdayStartTime`,`wednesday`,`wednesdayEndTime`,`wednesdayStartTime`,`why`) VALUES (" + _current.ActuallyOfferService.ToSql()+","+_current.Address.ToSql()+","+_current.AddressIp.ToSql()+","+_current.BcId.ToSql()+","+_current.Birthday.ToSql()+","+_current.ClassAService.ToSql()+","+_current.ClassBService.ToSql()+","+_current.ClassCService.ToSql()+","+_current.DateCandidature.ToSql()+","+_current.DesiredChilds.ToSql()+","+_current.DesiredDate.ToSql()+","+_current.EMail.ToSql()+","+_current.Empechement.ToSql()+","+_current.FirstName.ToSql()+","+_current.Friday.ToSql()+","+_current.FridayEndTime.ToSql()+","+_current.FridayStartTime.ToSql()+","+_current.Fumeur.ToSql()+","+_current.Id.ToSql()+","+_current.LangueId.ToSql()+","+_current.LastName.ToSql()+","+_current.MilieuType.ToSql()+","+_current.Monday.ToSql()+","+_current.MondayEndTime.ToSql()+","+_current.MondayStartTime.ToSql()+","+_current.Note.ToSql()+","+_current.NoteAdmin.ToSql()+","+_current.NumberOfChildsAtHome.ToSql()+","+_current.Pcr.ToSql()+","+_current.PhoneHome.ToSql()+","+_current.PhoneMobile.ToSql()+","+_current.PostalCode.ToSql()+","+_current.Saturday.ToSql()+","+_current.SaturdayEndTime.ToSql()+","+_current.SaturdayStartTime.ToSql()+","+_current.Secourisme.ToSql()+","+_current.Secteur.ToSql()+","+_current.Statut.ToSql()+","+_current.Sunday.ToSql()+","+_current.SundayEndTime.ToSql()+","+_current.SundayStartTime.ToSql()+","+_current.Thursday.ToSql()+","+_current.ThursdayEndTime.ToSql()+","+_current.ThursdayStartTime.ToSql()+","+_current.Town.ToSql()+","+_current.Tuesday.ToSql()+","+_current.TuesdayEndTime.ToSql()+","+_current.TuesdayStartTime.ToSql()+","+_current.Wednesday.ToSql()+","+_current.WednesdayEndTime.ToSql()+","+_current.WednesdayStartTime.ToSql()+","+_current.Why.ToSql()+");SELECT LAST_INSERT_ID();";
					c.ExecuteScalar(
						result=>
						{
							// The new id is written straight into _current, skipping the Id
							// setter, so no notification is raised and IsDirty is not set again.
							try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
							// Copy taken after the id is stored, so later updates target the newly
							// assigned key.
							_original = _current;
							// From now on the row counts as existing, so the next save takes the
							// UPDATE branch.
							RowState = RowState.Inserted;
							IsProcessing = false;
							IsDirty = false;
							if (callback != null)
								callback();
						});
				break;
				// Any state other than Detached and Deleted reaches here, including Inserted rows
				// from LoadAsync and earlier saves.
				default: // have bean updated -> update
					// The WHERE uses _original.Id, so if Id was changed in _current the row is
					// found under its stored key and its id column is rewritten to the new value.
					c.CommandText = "UPDATE " + RealTableName + " SET `actuallyOfferService`="+_current.ActuallyOfferService.ToSql()+",`address`="+_current.Address.ToSql()+",`addressIp`="+_current.AddressIp.ToSql()+",`bc_id`="+_current.BcId.ToSql()+",`birthday`="+_current.Birthday.ToSql()+",`classAService`="+_current.ClassAService.ToSql()+",`classBService`="+_current.ClassBService.ToSql()+",`classCService`="+_current.ClassCService.ToSql()+",`dateCandidature`="+_current.DateCandidature.ToSql()+",`desiredChilds`="+_current.DesiredChilds.ToSql()+",`desiredDate`="+_current.DesiredDate.ToSql()+",`eMail`="+_current.EMail.ToSql()+",`empechement`="+_current.Empechement.ToSql()+",`firstName`="+_current.FirstName.ToSql()+",`friday`="+_current.Friday.ToSql()+",`fridayEndTime`="+_current.FridayEndTime.ToSql()+",`fridayStartTime`="+_current.FridayStartTime.ToSql()+",`fumeur`="+_current.Fumeur.ToSql()+",`id`="+_current.Id.ToSql()+",`langue_id`="+_current.LangueId.ToSql()+",`lastName`="+_current.LastName.ToSql()+",`milieu_type`="+_current.MilieuType.ToSql()+",`monday`="+_current.Monday.ToSql()+",`mondayEndTime`="+_current.MondayEndTime.ToSql()+",`mondayStartTime`="+_current.MondayStartTime.ToSql()+",`note`="+_current.Note.ToSql()+",`noteAdmin`="+_current.NoteAdmin.ToSql()+",`numberOfChildsAtHome`="+_current.NumberOfChildsAtHome.ToSql()+",`pcr`="+_current.Pcr.ToSql()+",`phoneHome`="+_current.PhoneHome.ToSql()+",`phoneMobile`="+_current.PhoneMobile.ToSql()+",`postalCode`="+_current.PostalCode.ToSql()+",`saturday`="+_current.Saturday.ToSql()+",`saturdayEndTime`="+_current.SaturdayEndTime.ToSql()+",`saturdayStartTime`="+_current.SaturdayStartTime.ToSql()+",`secourisme`="+_current.Secourisme.ToSql()+",`secteur`="+_current.Secteur.ToSql()+",`statut`="+_current.Statut.ToSql()+",`sunday`="+_current.Sunday.ToSql()+",`sundayEndTime`="+_current.SundayEndTime.ToSql()+",`sundayStartTime`="+_current.SundayStartTime.ToSql()+",`thursday`="+_current.Thursday.ToSql()+",`thursdayEndTime`="+_current.ThursdayEndTime.ToSql()+",`thursdayStartTime`="+_current.ThursdayStartTime.ToSql()+",`town`="+_current.Town.ToSql()+",`tuesday`="+_current.Tuesday.ToSql()+",`tuesdayEndTime`="+_current.TuesdayEndTime.ToSql()+",`tuesdayStartTime`="+_current.TuesdayStartTime.ToSql()+",`wednesday`="+_current.Wednesday.ToSql()+",`wednesdayEndTime`="+_current.WednesdayEndTime.ToSql()+",`wednesdayStartTime`="+_current.WednesdayStartTime.ToSql()+",`why`="+_current.Why.ToSql()+" WHERE `id` = " + _original.Id.ToSql();
					// Copies the struct as it is when the command text is built, so _original
					// afterwards equals exactly what was sent, not later edits made during the
					// round trip.
					var saved = _current;
					c.ExecuteNonQuery(result=>
					{
						try { result.ReadResult(); } catch { IsProcessing = false; throw; }
						_original = saved;
						// Keeps the row in the existing state after a successful update.
						RowState = RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;
						if (callback != null)
							callback();
					});
				break;
			}
		}
		/// <summary>
		/// Recomputes length errors over every string field after the base validation; setters
		/// repeat the check for their own field only.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			// Math.Min(int.MaxValue, n) evaluates to n, so the limit here is 100 characters; a
			// 101-character address gets a ContentToLong error formatted with 100.
			if (Address != null && Address.Length > Math.Min(int.MaxValue,100))
				AddError("Address",string.Format(ErrorResources.ContentToLong,100));
			if (AddressIp != null && AddressIp.Length > Math.Min(int.MaxValue,20))
				AddError("AddressIp",string.Format(ErrorResources.ContentToLong,20));
			if (EMail != null && EMail.Length > Math.Min(int.MaxValue,255))
				AddError("EMail",string.Format(ErrorResources.ContentToLong,255));
			if (FirstName != null && FirstName.Length > Math.Min(int.MaxValue,50))
				AddError("FirstName",string.Format(ErrorResources.ContentToLong,50));
			if (LastName != null && LastName.Length > Math.Min(int.MaxValue,50))
				AddError("LastName",string.Format(ErrorResources.ContentToLong,50));
			if (Note != null && Note.Length > Math.Min(int.MaxValue,65535))
				AddError("Note",string.Format(ErrorResources.ContentToLong,65535));
			if (NoteAdmin != null && NoteAdmin.Length > Math.Min(int.MaxValue,65535))
				AddError("NoteAdmin",string.Format(ErrorResources.ContentToLong,65535));
			if (PhoneHome != null && PhoneHome.Length > Math.Min(int.MaxValue,10))
				AddError("PhoneHome",string.Format(ErrorResources.ContentToLong,10));
			if (PhoneMobile != null && PhoneMobile.Length > Math.Min(int.MaxValue,10))
				AddError("PhoneMobile",string.Format(ErrorResources.ContentToLong,10));
			// Postal code limit is 6 characters, so "H2X 1Y4" with its space, 7 characters, is
			// flagged.
			if (PostalCode != null && PostalCode.Length > Math.Min(int.MaxValue,6))
				AddError("PostalCode",string.Format(ErrorResources.ContentToLong,6));
			if (Secteur != null && Secteur.Length > Math.Min(int.MaxValue,100))
				AddError("Secteur",string.Format(ErrorResources.ContentToLong,100));
			if (Town != null && Town.Length > Math.Min(int.MaxValue,100))
				AddError("Town",string.Format(ErrorResources.ContentToLong,100));
			// Long text fields (Note, NoteAdmin, Why) use 65535 as their limit.
			if (Why != null && Why.Length > Math.Min(int.MaxValue,65535))
				AddError("Why",string.Format(ErrorResources.ContentToLong,65535));
		}
		/// <summary>
		/// Non-nullable property pattern: equal values return early so IsDirty and notifications
		/// only happen on a real change; the setter clears this property's errors before notifying.
		/// </summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public bool ActuallyOfferService
		{
			get { return _current.ActuallyOfferService; }
			set
			{
				if(_current.ActuallyOfferService == value )
					return;
				var oldValue = _current.ActuallyOfferService;
				_current.ActuallyOfferService = value;
				IsDirty = true;
				ClearErrors("ActuallyOfferService");
				OnNotify("ActuallyOfferService");
			}
		}
		/// <summary>
		/// String properties share this pattern: compare ignoring the null versus empty difference,
		/// store, mark dirty, clear this field's errors and re-add the length error if the new
		/// value is too long.
		/// </summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public string Address
		{
			get { return _current.Address; }
			set
			{
				// Null and "" count as equal, so setting "" over a null address (or null over "")
				// returns without marking the row dirty.
				if((_current.Address ?? "") == (value ?? ""))
					return;
				if((_current.Address == "" ? null : _current.Address) == (value == "" ? null : value))
					return;
				var oldValue = _current.Address;
				_current.Address = value;
				IsDirty = true;
				// Errors are cleared before the length test so a value shortened back under the
				// limit loses its earlier error.
				ClearErrors("Address");
				if (Address != null && Address.Length > Math.Min(int.MaxValue,100))
					AddError("Address",string.Format(ErrorResources.ContentToLong,100));
				OnNotify("Address");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string AddressIp
		{
			get { return _current.AddressIp; }
			set
			{
				if((_current.AddressIp ?? "") == (value ?? ""))
					return;
				if((_current.AddressIp == "" ? null : _current.AddressIp) == (value == "" ? null : value))
					return;
				var oldValue = _current.AddressIp;
				_current.AddressIp = value;
				IsDirty = true;
				ClearErrors("AddressIp");
				if (AddressIp != null && AddressIp.Length > Math.Min(int.MaxValue,20))
					AddError("AddressIp",string.Format(ErrorResources.ContentToLong,20));
				OnNotify("AddressIp");
			}
		}
		/// <summary>
		/// Holds the bc_id column that the LoadAsync(bcId) overload filters on; changing it and
		/// saving moves the candidature to another bc_id.
		/// </summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public int BcId
		{
			get { return _current.BcId; }
			set
			{
				if(_current.BcId == value )
					return;
				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}
		/// <summary>
		/// Nullable values compare with lifted equality, so null equals null and setting null twice
		/// does nothing the second time.
		/// </summary>
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? Birthday
		{
			get { return _current.Birthday; }
			set
			{
				if (_current.Birthday == value)
					return;
				var oldValue = _current.Birthday;
				_current.Birthday = value;
				IsDirty = true;
				ClearErrors("Birthday");
				OnNotify("Birthday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public bool? ClassAService
		{
			get { return _current.ClassAService; }
			set
			{
				if (_current.ClassAService == value)
					return;
				var oldValue = _current.ClassAService;
				_current.ClassAService = value;
				IsDirty = true;
				ClearErrors("ClassAService");
				OnNotify("ClassAService");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public bool? ClassBService
		{
			get { return _current.ClassBService; }
			set
			{
				if (_current.ClassBService == value)
					return;
				var oldValue = _current.ClassBService;
				_current.ClassBService = value;
				IsDirty = true;
				ClearErrors("ClassBService");
				OnNotify("ClassBService");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public bool? ClassCService
		{
			get { return _current.ClassCService; }
			set
			{
				if (_current.ClassCService == value)
					return;
				var oldValue = _current.ClassCService;
				_current.ClassCService = value;
				IsDirty = true;
				ClearErrors("ClassCService");
				OnNotify("ClassCService");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? DateCandidature
		{
			get { return _current.DateCandidature; }
			set
			{
				if (_current.DateCandidature == value)
					return;
				var oldValue = _current.DateCandidature;
				_current.DateCandidature = value;
				IsDirty = true;
				ClearErrors("DateCandidature");
				OnNotify("DateCandidature");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public int? DesiredChilds
		{
			get { return _current.DesiredChilds; }
			set
			{
				if (_current.DesiredChilds == value)
					return;
				var oldValue = _current.DesiredChilds;
				_current.DesiredChilds = value;
				IsDirty = true;
				ClearErrors("DesiredChilds");
				OnNotify("DesiredChilds");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? DesiredDate
		{
			get { return _current.DesiredDate; }
			set
			{
				if (_current.DesiredDate == value)
					return;
				var oldValue = _current.DesiredDate;
				_current.DesiredDate = value;
				IsDirty = true;
				ClearErrors("DesiredDate");
				OnNotify("DesiredDate");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string EMail
		{
			get { return _current.EMail; }
			set
			{
				if((_current.EMail ?? "") == (value ?? ""))
					return;
				if((_current.EMail == "" ? null : _current.EMail) == (value == "" ? null : value))
					return;
				var oldValue = _current.EMail;
				_current.EMail = value;
				IsDirty = true;
				ClearErrors("EMail");
				if (EMail != null && EMail.Length > Math.Min(int.MaxValue,255))
					AddError("EMail",string.Format(ErrorResources.ContentToLong,255));
				OnNotify("EMail");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? Empechement
		{
			get { return _current.Empechement; }
			set
			{
				if (_current.Empechement == value)
					return;
				var oldValue = _current.Empechement;
				_current.Empechement = value;
				IsDirty = true;
				ClearErrors("Empechement");
				OnNotify("Empechement");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string FirstName
		{
			get { return _current.FirstName; }
			set
			{
				if((_current.FirstName ?? "") == (value ?? ""))
					return;
				if((_current.FirstName == "" ? null : _current.FirstName) == (value == "" ? null : value))
					return;
				var oldValue = _current.FirstName;
				_current.FirstName = value;
				IsDirty = true;
				ClearErrors("FirstName");
				if (FirstName != null && FirstName.Length > Math.Min(int.MaxValue,50))
					AddError("FirstName",string.Format(ErrorResources.ContentToLong,50));
				OnNotify("FirstName");
			}
		}
		/// <summary>
		/// Day flags also call their change hook, which raises the notification for the matching
		/// hour-range string such as HeuresVendredi.
		/// </summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Friday
		{
			get { return _current.Friday; }
			set
			{
				if(_current.Friday == value )
					return;
				var oldValue = _current.Friday;
				_current.Friday = value;
				IsDirty = true;
				OnFridayChanged(oldValue,value);
				ClearErrors("Friday");
				OnNotify("Friday");
			}
		}
		/// <summary>
		/// Start and end times trigger the same hour-range notification as the day flag, since all
		/// three feed that string.
		/// </summary>
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? FridayEndTime
		{
			get { return _current.FridayEndTime; }
			set
			{
				if (_current.FridayEndTime == value)
					return;
				var oldValue = _current.FridayEndTime;
				_current.FridayEndTime = value;
				IsDirty = true;
				OnFridayEndTimeChanged(oldValue,value);
				ClearErrors("FridayEndTime");
				OnNotify("FridayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? FridayStartTime
		{
			get { return _current.FridayStartTime; }
			set
			{
				if (_current.FridayStartTime == value)
					return;
				var oldValue = _current.FridayStartTime;
				_current.FridayStartTime = value;
				IsDirty = true;
				OnFridayStartTimeChanged(oldValue,value);
				ClearErrors("FridayStartTime");
				OnNotify("FridayStartTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public int? Fumeur
		{
			get { return _current.Fumeur; }
			set
			{
				if (_current.Fumeur == value)
					return;
				var oldValue = _current.Fumeur;
				_current.Fumeur = value;
				IsDirty = true;
				ClearErrors("Fumeur");
				OnNotify("Fumeur");
			}
		}
		/// <summary>
		/// Changing Id on a stored row changes the id written by UPDATE but not the WHERE key,
		/// which comes from _original.
		/// </summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if(_current.Id == value )
					return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}
		/// <summary>
		/// After storing the new language id the hook invokes LangueChanged; LangueDesc is not
		/// reloaded here.
		/// </summary>
		[DisplayAttribute(AutoGenerateField = false)]
		public int? LangueId
		{
			get { return _current.LangueId; }
			set
			{
				if (_current.LangueId == value)
					return;
				var oldValue = _current.LangueId;
				_current.LangueId = value;
				IsDirty = true;
				OnLangueIdChanged(oldValue,value);
				ClearErrors("LangueId");
				OnNotify("LangueId");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string LastName
		{
			get { return _current.LastName; }
			set
			{
				if((_current.LastName ?? "") == (value ?? ""))
					return;
				if((_current.LastName == "" ? null : _current.LastName) == (value == "" ? null : value))
					return;
				var oldValue = _current.LastName;
				_current.LastName = value;
				IsDirty = true;
				ClearErrors("LastName");
				if (LastName != null && LastName.Length > Math.Min(int.MaxValue,50))
					AddError("LastName",string.Format(ErrorResources.ContentToLong,50));
				OnNotify("LastName");
			}
		}
		/// <summary>
		/// The hook raises MilieuTypeDescription so the displayed label follows the numeric value.
		/// </summary>
		[DisplayAttribute(AutoGenerateField = false)]
		public int? MilieuType
		{
			get { return _current.MilieuType; }
			set
			{
				if (_current.MilieuType == value)
					return;
				var oldValue = _current.MilieuType;
				_current.MilieuType = value;
				IsDirty = true;
				OnMilieuTypeChanged(oldValue,value);
				ClearErrors("MilieuType");
				OnNotify("MilieuType");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Monday
		{
			get { return _current.Monday; }
			set
			{
				if(_current.Monday == value )
					return;
				var oldValue = _current.Monday;
				_current.Monday = value;
				IsDirty = true;
				OnMondayChanged(oldValue,value);
				ClearErrors("Monday");
				OnNotify("Monday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? MondayEndTime
		{
			get { return _current.MondayEndTime; }
			set
			{
				if (_current.MondayEndTime == value)
					return;
				var oldValue = _current.MondayEndTime;
				_current.MondayEndTime = value;
				IsDirty = true;
				OnMondayEndTimeChanged(oldValue,value);
				ClearErrors("MondayEndTime");
				OnNotify("MondayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? MondayStartTime
		{
			get { return _current.MondayStartTime; }
			set
			{
				if (_current.MondayStartTime == value)
					return;
				var oldValue = _current.MondayStartTime;
				_current.MondayStartTime = value;
				IsDirty = true;
				OnMondayStartTimeChanged(oldValue,value);
				ClearErrors("MondayStartTime");
				OnNotify("MondayStartTime");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string Note
		{
			get { return _current.Note; }
			set
			{
				if((_current.Note ?? "") == (value ?? ""))
					return;
				if((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
					return;
				var oldValue = _current.Note;
				_current.Note = value;
				IsDirty = true;
				ClearErrors("Note");
				if (Note != null && Note.Length > Math.Min(int.MaxValue,65535))
					AddError("Note",string.Format(ErrorResources.ContentToLong,65535));
				OnNotify("Note");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string NoteAdmin
		{
			get { return _current.NoteAdmin; }
			set
			{
				if((_current.NoteAdmin ?? "") == (value ?? ""))
					return;
				if((_current.NoteAdmin == "" ? null : _current.NoteAdmin) == (value == "" ? null : value))
					return;
				var oldValue = _current.NoteAdmin;
				_current.NoteAdmin = value;
				IsDirty = true;
				ClearErrors("NoteAdmin");
				if (NoteAdmin != null && NoteAdmin.Length > Math.Min(int.MaxValue,65535))
					AddError("NoteAdmin",string.Format(ErrorResources.ContentToLong,65535));
				OnNotify("NoteAdmin");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public int? NumberOfChildsAtHome
		{
			get { return _current.NumberOfChildsAtHome; }
			set
			{
				if (_current.NumberOfChildsAtHome == value)
					return;
				var oldValue = _current.NumberOfChildsAtHome;
				_current.NumberOfChildsAtHome = value;
				IsDirty = true;
				ClearErrors("NumberOfChildsAtHome");
				OnNotify("NumberOfChildsAtHome");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public bool? Pcr
		{
			get { return _current.Pcr; }
			set
			{
				if (_current.Pcr == value)
					return;
				var oldValue = _current.Pcr;
				_current.Pcr = value;
				IsDirty = true;
				ClearErrors("Pcr");
				OnNotify("Pcr");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string PhoneHome
		{
			get { return _current.PhoneHome; }
			set
			{
				if((_current.PhoneHome ?? "") == (value ?? ""))
					return;
				if((_current.PhoneHome == "" ? null : _current.PhoneHome) == (value == "" ? null : value))
					return;
				var oldValue = _current.PhoneHome;
				_current.PhoneHome = value;
				IsDirty = true;
				ClearErrors("PhoneHome");
				if (PhoneHome != null && PhoneHome.Length > Math.Min(int.MaxValue,10))
					AddError("PhoneHome",string.Format(ErrorResources.ContentToLong,10));
				OnNotify("PhoneHome");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string PhoneMobile
		{
			get { return _current.PhoneMobile; }
			set
			{
				if((_current.PhoneMobile ?? "") == (value ?? ""))
					return;
				if((_current.PhoneMobile == "" ? null : _current.PhoneMobile) == (value == "" ? null : value))
					return;
				var oldValue = _current.PhoneMobile;
				_current.PhoneMobile = value;
				IsDirty = true;
				ClearErrors("PhoneMobile");
				if (PhoneMobile != null && PhoneMobile.Length > Math.Min(int.MaxValue,10))
					AddError("PhoneMobile",string.Format(ErrorResources.ContentToLong,10));
				OnNotify("PhoneMobile");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string PostalCode
		{
			get { return _current.PostalCode; }
			set
			{
				if((_current.PostalCode ?? "") == (value ?? ""))
					return;
				if((_current.PostalCode == "" ? null : _current.PostalCode) == (value == "" ? null : value))
					return;
				var oldValue = _current.PostalCode;
				_current.PostalCode = value;
				IsDirty = true;
				ClearErrors("PostalCode");
				if (PostalCode != null && PostalCode.Length > Math.Min(int.MaxValue,6))
					AddError("PostalCode",string.Format(ErrorResources.ContentToLong,6));
				OnNotify("PostalCode");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Saturday
		{
			get { return _current.Saturday; }
			set
			{
				if(_current.Saturday == value )
					return;
				var oldValue = _current.Saturday;
				_current.Saturday = value;
				IsDirty = true;
				OnSaturdayChanged(oldValue,value);
				ClearErrors("Saturday");
				OnNotify("Saturday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? SaturdayEndTime
		{
			get { return _current.SaturdayEndTime; }
			set
			{
				if (_current.SaturdayEndTime == value)
					return;
				var oldValue = _current.SaturdayEndTime;
				_current.SaturdayEndTime = value;
				IsDirty = true;
				OnSaturdayEndTimeChanged(oldValue,value);
				ClearErrors("SaturdayEndTime");
				OnNotify("SaturdayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? SaturdayStartTime
		{
			get { return _current.SaturdayStartTime; }
			set
			{
				if (_current.SaturdayStartTime == value)
					return;
				var oldValue = _current.SaturdayStartTime;
				_current.SaturdayStartTime = value;
				IsDirty = true;
				OnSaturdayStartTimeChanged(oldValue,value);
				ClearErrors("SaturdayStartTime");
				OnNotify("SaturdayStartTime");
			}
		}
		/// <summary>
		/// 1er secours
		/// </summary>
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? Secourisme
		{
			get { return _current.Secourisme; }
			set
			{
				if (_current.Secourisme == value)
					return;
				var oldValue = _current.Secourisme;
				_current.Secourisme = value;
				IsDirty = true;
				ClearErrors("Secourisme");
				OnNotify("Secourisme");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string Secteur
		{
			get { return _current.Secteur; }
			set
			{
				if((_current.Secteur ?? "") == (value ?? ""))
					return;
				if((_current.Secteur == "" ? null : _current.Secteur) == (value == "" ? null : value))
					return;
				var oldValue = _current.Secteur;
				_current.Secteur = value;
				IsDirty = true;
				ClearErrors("Secteur");
				if (Secteur != null && Secteur.Length > Math.Min(int.MaxValue,100))
					AddError("Secteur",string.Format(ErrorResources.ContentToLong,100));
				OnNotify("Secteur");
			}
		}
		/// <summary>
		/// The hook raises StatutDescription so the label read from CandidatureStatutDescriptions
		/// follows the new value.
		/// </summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public int Statut
		{
			get { return _current.Statut; }
			set
			{
				if(_current.Statut == value )
					return;
				var oldValue = _current.Statut;
				_current.Statut = value;
				IsDirty = true;
				OnStatutChanged(oldValue,value);
				ClearErrors("Statut");
				OnNotify("Statut");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Sunday
		{
			get { return _current.Sunday; }
			set
			{
				if(_current.Sunday == value )
					return;
				var oldValue = _current.Sunday;
				_current.Sunday = value;
				IsDirty = true;
				OnSundayChanged(oldValue,value);
				ClearErrors("Sunday");
				OnNotify("Sunday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? SundayEndTime
		{
			get { return _current.SundayEndTime; }
			set
			{
				if (_current.SundayEndTime == value)
					return;
				var oldValue = _current.SundayEndTime;
				_current.SundayEndTime = value;
				IsDirty = true;
				OnSundayEndTimeChanged(oldValue,value);
				ClearErrors("SundayEndTime");
				OnNotify("SundayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? SundayStartTime
		{
			get { return _current.SundayStartTime; }
			set
			{
				if (_current.SundayStartTime == value)
					return;
				var oldValue = _current.SundayStartTime;
				_current.SundayStartTime = value;
				IsDirty = true;
				OnSundayStartTimeChanged(oldValue,value);
				ClearErrors("SundayStartTime");
				OnNotify("SundayStartTime");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Thursday
		{
			get { return _current.Thursday; }
			set
			{
				if(_current.Thursday == value )
					return;
				var oldValue = _current.Thursday;
				_current.Thursday = value;
				IsDirty = true;
				OnThursdayChanged(oldValue,value);
				ClearErrors("Thursday");
				OnNotify("Thursday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? ThursdayEndTime
		{
			get { return _current.ThursdayEndTime; }
			set
			{
				if (_current.ThursdayEndTime == value)
					return;
				var oldValue = _current.ThursdayEndTime;
				_current.ThursdayEndTime = value;
				IsDirty = true;
				OnThursdayEndTimeChanged(oldValue,value);
				ClearErrors("ThursdayEndTime");
				OnNotify("ThursdayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? ThursdayStartTime
		{
			get { return _current.ThursdayStartTime; }
			set
			{
				if (_current.ThursdayStartTime == value)
					return;
				var oldValue = _current.ThursdayStartTime;
				_current.ThursdayStartTime = value;
				IsDirty = true;
				OnThursdayStartTimeChanged(oldValue,value);
				ClearErrors("ThursdayStartTime");
				OnNotify("ThursdayStartTime");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string Town
		{
			get { return _current.Town; }
			set
			{
				if((_current.Town ?? "") == (value ?? ""))
					return;
				if((_current.Town == "" ? null : _current.Town) == (value == "" ? null : value))
					return;
				var oldValue = _current.Town;
				_current.Town = value;
				IsDirty = true;
				ClearErrors("Town");
				if (Town != null && Town.Length > Math.Min(int.MaxValue,100))
					AddError("Town",string.Format(ErrorResources.ContentToLong,100));
				OnNotify("Town");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Tuesday
		{
			get { return _current.Tuesday; }
			set
			{
				if(_current.Tuesday == value )
					return;
				var oldValue = _current.Tuesday;
				_current.Tuesday = value;
				IsDirty = true;
				OnTuesdayChanged(oldValue,value);
				ClearErrors("Tuesday");
				OnNotify("Tuesday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? TuesdayEndTime
		{
			get { return _current.TuesdayEndTime; }
			set
			{
				if (_current.TuesdayEndTime == value)
					return;
				var oldValue = _current.TuesdayEndTime;
				_current.TuesdayEndTime = value;
				IsDirty = true;
				OnTuesdayEndTimeChanged(oldValue,value);
				ClearErrors("TuesdayEndTime");
				OnNotify("TuesdayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? TuesdayStartTime
		{
			get { return _current.TuesdayStartTime; }
			set
			{
				if (_current.TuesdayStartTime == value)
					return;
				var oldValue = _current.TuesdayStartTime;
				_current.TuesdayStartTime = value;
				IsDirty = true;
				OnTuesdayStartTimeChanged(oldValue,value);
				ClearErrors("TuesdayStartTime");
				OnNotify("TuesdayStartTime");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public bool Wednesday
		{
			get { return _current.Wednesday; }
			set
			{
				if(_current.Wednesday == value )
					return;
				var oldValue = _current.Wednesday;
				_current.Wednesday = value;
				IsDirty = true;
				OnWednesdayChanged(oldValue,value);
				ClearErrors("Wednesday");
				OnNotify("Wednesday");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? WednesdayEndTime
		{
			get { return _current.WednesdayEndTime; }
			set
			{
				if (_current.WednesdayEndTime == value)
					return;
				var oldValue = _current.WednesdayEndTime;
				_current.WednesdayEndTime = value;
				IsDirty = true;
				OnWednesdayEndTimeChanged(oldValue,value);
				ClearErrors("WednesdayEndTime");
				OnNotify("WednesdayEndTime");
			}
		}
		[DisplayAttribute(AutoGenerateField = false)]
		public DateTime? WednesdayStartTime
		{
			get { return _current.WednesdayStartTime; }
			set
			{
				if (_current.WednesdayStartTime == value)
					return;
				var oldValue = _current.WednesdayStartTime;
				_current.WednesdayStartTime = value;
				IsDirty = true;
				OnWednesdayStartTimeChanged(oldValue,value);
				ClearErrors("WednesdayStartTime");
				OnNotify("WednesdayStartTime");
			}
		}
		[DisplayAttribute(AutoGenerateField=false)]
		public string Why
		{
			get { return _current.Why; }
			set
			{
				if((_current.Why ?? "") == (value ?? ""))
					return;
				if((_current.Why == "" ? null : _current.Why) == (value == "" ? null : value))
					return;
				var oldValue = _current.Why;
				_current.Why = value;
				IsDirty = true;
				ClearErrors("Why");
				if (Why != null && Why.Length > Math.Min(int.MaxValue,65535))
					AddError("Why",string.Format(ErrorResources.ContentToLong,65535));
				OnNotify("Why");
			}
		}
		/// <summary>
		/// Loads the candidatures for one bc_id together with each one's language description via a
		/// left outer join, so rows without a matching langue row are still returned.
		/// </summary>
		public static void LoadAsync(int bcId, Action<List<CandidatureRow>> callback)
		{
			// The Sql tail starts with ",l.description" so that column lands at ordinal 52,
			// directly after the 52 standard columns; bcId is concatenated as an integer.
			var rowLoader = new RowLoader<CandidatureRow> { Sql = ",l.description FROM " + TableName + " left outer join langue l on l.id = t.langue_id" +" WHERE t.bc_id = " + bcId, Selector = (w, r) => { LoadCalc(w, r); } };
			LoadAsync(callback, rowLoader);
		}
		/// <summary>
		/// Copies ordinal 52 (FieldCount), the l.description column added by the bcId overload,
		/// into LangueDesc; it is only valid with a query that appends that column.
		/// </summary>
		private static void LoadCalc(WebReader w, CandidatureRow r)
		{
				r.LangueDesc = w.GetString(FieldCount, "");
		}
		/// <summary>
		/// Each of the following day hooks only raises the notification for its weekday's
		/// hour-range property; the old and new values are not used.
		/// </summary>
		private void OnMondayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresLundi");
		}
		private void OnMondayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresLundi");
		}
		private void OnMondayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresLundi");
		}
		private void OnTuesdayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresMardi");
		}
		private void OnTuesdayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresMardi");
		}
		private void OnTuesdayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresMardi");
		}
		private void OnWednesdayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresMercredi");
		}
		private void OnWednesdayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresMercredi");
		}
		private void OnWednesdayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresMercredi");
		}
		private void OnThursdayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresJeudi");
		}
		private void OnThursdayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresJeudi");
		}
		private void OnThursdayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresJeudi");
		}
		private void OnFridayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresVendredi");
		}
		private void OnFridayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresVendredi");
		}
		private void OnFridayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresVendredi");
		}
		private void OnSaturdayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresSamedi");
		}
		private void OnSaturdayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresSamedi");
		}
		private void OnSaturdayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresSamedi");
		}
		private void OnSundayChanged(bool oldValue,bool newValue)
		{
				OnNotify("HeuresDimanche");
		}
		private void OnSundayStartTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresDimanche");
		}
		private void OnSundayEndTimeChanged(DateTime? oldValue,DateTime? newValue)
		{
				OnNotify("HeuresDimanche");
		}
		/// <summary>
		/// Refreshes the label bound to MilieuType.
		/// </summary>
		private void OnMilieuTypeChanged(int? oldValue,int? newValue)
		{
				OnNotify("MilieuTypeDescription");
		}
		/// <summary>
		/// Refreshes the label bound to Statut.
		/// </summary>
		private void OnStatutChanged(int oldValue,int newValue)
		{
				OnNotify("StatutDescription");
		}
		/// <summary>
		/// Invokes the LangueChanged handler with this row when one is attached, letting the owner
		/// refresh LangueDesc or related data.
		/// </summary>
		private void OnLangueIdChanged(int? oldValue, int? newValue)
	{
		if (LangueChanged != null)
			LangueChanged(this);
	}
		/// <summary>
		/// Gives Monday's range as "HH:mm-HH:mm" only when the day flag is set and both times
		/// exist; Monday true, 08:00 and 17:30 gives "08:00-17:30".
		/// </summary>
		public string HeuresLundi
		{
			get
			{
				// If the flag is false or either time is null the result is "", so a day with a
				// start time but no end shows nothing.
				if (_current.Monday && _current.MondayStartTime.HasValue && _current.MondayEndTime.HasValue)
					return _current.MondayStartTime.Value.ToString("HH:mm") + "-" + _current.MondayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
		/// <summary>
		/// Same rule for Tuesday, using the 24-hour HH format, so 13:05 to 18:00 gives
		/// "13:05-18:00".
		/// </summary>
		public string HeuresMardi
		{
			get
			{
				if (_current.Tuesday && _current.TuesdayStartTime.HasValue && _current.TuesdayEndTime.HasValue)
					return _current.TuesdayStartTime.Value.ToString("HH:mm") + "-" + _current.TuesdayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
		public string HeuresMercredi
		{
			get
			{
				if (_current.Wednesday && _current.WednesdayStartTime.HasValue && _current.WednesdayEndTime.HasValue)
					return _current.WednesdayStartTime.Value.ToString("HH:mm") + "-" + _current.WednesdayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
		public string HeuresJeudi
		{
			get
			{
				if (_current.Thursday && _current.ThursdayStartTime.HasValue && _current.ThursdayEndTime.HasValue)
					return _current.ThursdayStartTime.Value.ToString("HH:mm") + "-" + _current.ThursdayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
		/// <summary>
		/// Same rule for Friday; the hours show even if the end is earlier than the start, since no
		/// order is checked.
		/// </summary>
		public string HeuresVendredi
		{
			get
			{
				if (_current.Friday && _current.FridayStartTime.HasValue && _current.FridayEndTime.HasValue)
					return _current.FridayStartTime.Value.ToString("HH:mm") + "-" + _current.FridayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
		public string HeuresSamedi
		{
			get
			{
				if (_current.Saturday && _current.SaturdayStartTime.HasValue && _current.SaturdayEndTime.HasValue)
					return _current.SaturdayStartTime.Value.ToString("HH:mm") + "-" + _current.SaturdayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
		public string HeuresDimanche
		{
			get
			{
				if (_current.Sunday && _current.SundayStartTime.HasValue && _current.SundayEndTime.HasValue)
					return _current.SundayStartTime.Value.ToString("HH:mm") + "-" + _current.SundayEndTime.Value.ToString("HH:mm");
				else
					return "";
			}
		}
	/// <summary>
	/// Held outside CandidatureRecord, so CancelEdit does not restore it, saving never writes it
	/// and setting it does not mark the row dirty.
	/// </summary>
	string _languedesc = null;
	/// <summary>
	/// Filled by LoadCalc during loading; the setter always notifies, even when the value is
	/// unchanged.
	/// </summary>
	public string LangueDesc
	{
		get { return _languedesc; }
		set
		{
			_languedesc = value;
			OnNotify("LangueDesc");
		}
	}
		/// <summary>
		/// Null MilieuType gives null; otherwise the value indexes
		/// CandidatureMilieuTypeDescriptions, so 0 gives Simple and 1 gives Double.
		/// </summary>
		public string MilieuTypeDescription
		{
			get
			{
				if (MilieuType == null)
					return null;
				// Values outside 0 to 1 would index past the two-entry array and throw
				// IndexOutOfRangeException.
				return MilieuTypeDescriptions[MilieuType.Value];
			}
		}
		/// <summary>
		/// Instance access to the static list, for binding a selector's item list.
		/// </summary>
		public string[] MilieuTypeDescriptions
		{
			get
			{
				return CandidatureMilieuTypeDescriptions;
			}
		}
		/// <summary>
		/// Statut indexes the seven descriptions directly: 2 gives EnAttente, 6 gives Refuse; a
		/// value outside 0 to 6 throws IndexOutOfRangeException.
		/// </summary>
		public string StatutDescription
		{
			get
			{
				return CandidatureStatutDescriptions[Statut];
			}
		}
		/// <summary>
		/// Instance access to the static statut list, for binding a selector's item list.
		/// </summary>
		public string[] StatutDescriptions
		{
			get
			{
				return CandidatureStatutDescriptions;
			}
		}
	/// <summary>
	/// Single handler slot rather than an event, so assigning replaces any earlier handler.
	/// </summary>
	Action<CandidatureRow> _langueChanged = null;
	public Action<CandidatureRow> LangueChanged
	{
		get { return _langueChanged; }
		set { _langueChanged = value; }
	}
		/// <summary>
		/// Stored in the record but absent from every SQL statement; the setter neither sets
		/// IsDirty nor clears errors, so it only affects display and CancelEdit rollback.
		/// </summary>
		public int Number
		{
			get { return _current.Number; }
			set
			{
				if (_current.Number == value)
					return;
				_current.Number = value;
				OnNotify("Number");
			}
		}
		/// <summary>
		/// Value type so that plain assignment (to _original, to the boxed _backup, to saved in
		/// SaveAsync) makes an independent copy; strings inside are immutable, so the copies never
		/// share mutable state.
		/// </summary>
		private struct CandidatureRecord
		{
			public bool ActuallyOfferService;
			public string Address;
			public string AddressIp;
			public int BcId;
			public DateTime? Birthday;
			public bool? ClassAService;
			public bool? ClassBService;
			public bool? ClassCService;
			public DateTime? DateCandidature;
			public int? DesiredChilds;
			public DateTime? DesiredDate;
			public string EMail;
			public DateTime? Empechement;
			public string FirstName;
			public bool Friday;
			public DateTime? FridayEndTime;
			public DateTime? FridayStartTime;
			public int? Fumeur;
			public int Id;
			public int? LangueId;
			public string LastName;
			public int? MilieuType;
			public bool Monday;
			public DateTime? MondayEndTime;
			public DateTime? MondayStartTime;
			public string Note;
			public string NoteAdmin;
			public int? NumberOfChildsAtHome;
			public bool? Pcr;
			public string PhoneHome;
			public string PhoneMobile;
			public string PostalCode;
			public bool Saturday;
			public DateTime? SaturdayEndTime;
			public DateTime? SaturdayStartTime;
			public DateTime? Secourisme;
			public string Secteur;
			public int Statut;
			public bool Sunday;
			public DateTime? SundayEndTime;
			public DateTime? SundayStartTime;
			public bool Thursday;
			public DateTime? ThursdayEndTime;
			public DateTime? ThursdayStartTime;
			public string Town;
			public bool Tuesday;
			public DateTime? TuesdayEndTime;
			public DateTime? TuesdayStartTime;
			public bool Wednesday;
			public DateTime? WednesdayEndTime;
			public DateTime? WednesdayStartTime;
			public string Why;
			/// <summary>
			/// In-memory field with no database column; neither LoadAsync nor SaveAsync reads or
			/// writes it.
			/// </summary>
			public int Number;
		}
	}
}
