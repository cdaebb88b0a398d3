/*
 * Maps rows of the bureau_coord table onto an editable object that tracks changes, checks string
 * lengths and writes itself back through SQL text sent with WebCommand. Column values live in a
 * private struct, _current. _original holds the values last loaded or saved, and _backup holds a
 * boxed copy used to cancel an IEditableObject edit. LoadAsync builds a SELECT, fills one row per
 * result record and hands the whole list to the callback on the UI dispatcher. SaveAsync then
 * picks INSERT or UPDATE from RowState, and DeleteAsync removes the row by id. Each setter marks
 * the row dirty, rechecks that column's length and notifies, while Validate rechecks every limit
 * at once.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	/// <summary>
	/// IsDirty, IsProcessing, RowState, AddError, ClearErrors and OnNotify are inherited, not
	/// declared here. IEditableObject adds BeginEdit, CancelEdit and EndEdit so an edit can be
	/// rolled back as a unit.
	/// </summary>
	public class BureauCoordRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the number of columns in SelectClause and of reader ordinals 0 to 40 read in
		/// LoadAsync, so it has to change along with them.
		/// </summary>
		public const int FieldCount = 41;
		/// <summary>
		/// The column order here fixes the reader ordinal each field is read from in LoadAsync, so
		/// inserting or reordering a column shifts every later index. The t. prefixes need the
		/// alias carried by TableName.
		/// </summary>
		public const string SelectClause = @"SELECT t.adresse,t.assiduite_id,t.association_id,t.bc_assoc_id,t.code_postal,t.connection_string,t.contact_id,t.CRM_KEY,t.database_name,t.date_visite,t.frequence_synchro,t.frequence_tableau_scan,t.hosts_tableau,t.id,t.import_computer,t.import_database_cfg_id,t.indicatif1,t.ip,t.last_synchro,t.lattitude,t.longitude,t.mois_debut_visite,t.nom,t.password,t.pays_id,t.presence_allow_edit,t.presence_change_delay,t.province_id,t.public_key,t.reclamation_id,t.refresh_affichage_presence,t.schema_bd,t.server,t.synchro_trace,t.tel1part1,t.tel1part2,t.Test,t.type,t.user,t.ville,t.ville_id";
		/// <summary>
		/// Carries the alias t that SelectClause's column prefixes refer to; it only ends up in
		/// FROM clauses.
		/// </summary>
		public static string TableName = @"bureau_coord t";
		/// <summary>
		/// Unaliased name used by INSERT, UPDATE and DELETE, whose SQL text here names columns
		/// without the t prefix.
		/// </summary>
		public static string RealTableName = @"bureau_coord";

		/// <summary>
		/// Boxed copy of _current taken by BeginEdit. Null means no edit is open, which is why a
		/// second BeginEdit is a no-op and CancelEdit without BeginEdit does nothing.
		/// </summary>
		private object _backup = null;
		/// <summary>
		/// IsDirty as it stood at BeginEdit, so CancelEdit can restore it together with the values.
		/// </summary>
		private bool _backupIsDirty;
		/// <summary>
		/// Live values read and written by every property. Because BureauCoordRecord is a struct,
		/// assigning it elsewhere copies all fields rather than sharing them.
		/// </summary>
		private BureauCoordRecord _current;
		/// <summary>
		/// Values as last loaded or saved. UPDATE uses its Id in the WHERE clause, so a changed Id
		/// still targets the stored row.
		/// </summary>
		private BureauCoordRecord _original;

		public BureauCoordRow()
		{
			// At this point _current holds only default values with null strings, so none of the
			// length checks in Validate add an error.
			Validate();
		}

		/// <summary>
		/// Snapshots the record and the dirty flag for CancelEdit. Assigning the struct to an
		/// object field boxes a copy, so later property changes to _current leave the snapshot
		/// intact.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// <summary>
		/// Restores the snapshot taken by BeginEdit and closes the edit. It reruns Validate so the
		/// error lists match the restored values, then raises one notification with an empty
		/// property name instead of one per field.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null)
				return;

			// Unboxing copies the saved struct back, so the restored record does not share storage
			// with the snapshot.
			_current = (BureauCoordRecord)_backup;
			_backup = null;
			// Restores the dirty flag from before the edit, so cancelling changes on a clean row
			// leaves it clean.
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify(String.Empty);
		}
		
		/// <summary>
		/// Deletes the stored row whose id matches the current Id. If another command of this row
		/// is still running it returns at once, and the callback is not called.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;

			IsProcessing = true;
			// The WHERE clause takes the id from _current, that is, the value the Id property
			// currently shows.
			var command = new WebCommand { CommandText = @"DELETE FROM " + RealTableName + @" WHERE `id` = " + _current.Id.ToSql() };
			command.ExecuteNonQuery(result =>
			{
				// If ReadResult throws, IsProcessing is reset before the exception is rethrown, so
				// the row is not left blocking later Save or Delete calls. The state change and
				// the callback are skipped.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }

				// A Deleted row makes later SaveAsync calls skip the database and only invoke
				// their callback.
				RowState = RowState.Deleted;

				IsProcessing = false;
				// The row no longer counts as having unsaved changes.
				IsDirty = false;

				if (callback != null)
					callback();
			});
		}

		/// <summary>
		/// Commits the edit by discarding the snapshot. The changes stay in _current and IsDirty is
		/// left as is until SaveAsync runs.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}

		/// <summary>
		/// Hook run at the end of BeginEdit; it does nothing in this class.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Invokes RowChanged with this row when at least one handler is attached.
		/// </summary>
		void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		/// <summary>
		/// Runs one SELECT and builds the full list before calling back. rowLoader can replace the
		/// column list, add DISTINCT, replace everything from FROM onward and read extra columns
		/// for each row.
		/// </summary>
		public static void LoadAsync(Action<List<BureauCoordRow>> callback, RowLoader<BureauCoordRow> rowLoader = null)
		{
			// A null loader or an empty Select keeps SelectClause. A custom Select must still
			// yield 41 columns at ordinals 0 to 40 in SelectClause's order, because the code below
			// reads them by position.
			var sql = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// String.Replace changes every occurrence of SELECT in the text, so a custom Select
			// that contains a subquery gets DISTINCT there as well.
			sql = sql.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
			// rowLoader.Sql replaces the whole FROM part and must start with its own FROM. For
			// example, LoadAllBureauAsync passes " FROM bureau_coord t WHERE id > 0", which is
			// appended directly after SelectClause.
			var commandText = sql + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			// With dispatcher synchronization turned off, the rows are built in the completion
			// lambda and only the final callback is marshalled to the dispatcher at the end.
			var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };

			command.ExecuteReader(result =>
			{
				var list = new List<BureauCoordRow>();
				using (var reader = result.ReadResult())
				{
					// Optional hook called for each row after its standard fields are filled, for
					// example to read extra columns past ordinal 40.
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Loaded rows get RowState Inserted, which SaveAsync treats as already
						// stored and saves with UPDATE. Ordinals 11, 13 and 26 are read without a
						// null check because their fields are non-nullable int.
						var row = new BureauCoordRow { RowState = RowState.Inserted, _current = new BureauCoordRecord
						{
							Adresse = reader.IsDbNull( 0) ? null : reader.GetString( 0),
							AssiduiteId = reader.IsDbNull( 1) ? null : reader.GetString( 1),
							AssociationId = reader.IsDbNull( 2) ? (int?)null : reader.GetInt32( 2),
							BcAssocId = reader.IsDbNull( 3) ? (int?)null : reader.GetInt32( 3),
							CodePostal = reader.IsDbNull( 4) ? null : reader.GetString( 4),
							ConnectionString = reader.IsDbNull( 5) ? null : reader.GetString( 5),
							ContactId = reader.IsDbNull( 6) ? (int?)null : reader.GetInt32( 6),
							CRMKEY = reader.IsDbNull( 7) ? null : reader.GetString( 7),
							DatabaseName = reader.IsDbNull( 8) ? null : reader.GetString( 8),
							DateVisite = reader.IsDbNull( 9) ? (int?)null : reader.GetInt32( 9),
							FrequenceSynchro = reader.IsDbNull( 10) ? (int?)null : reader.GetInt32( 10),
							FrequenceTableauScan = reader.GetInt32( 11),
							HostsTableau = reader.IsDbNull( 12) ? null : reader.GetString( 12),
							Id = reader.GetInt32( 13),
							ImportComputer = reader.IsDbNull( 14) ? null : reader.GetString( 14),
							ImportDatabaseCfgId = reader.IsDbNull( 15) ? (int?)null : reader.GetInt32( 15),
							Indicatif1 = reader.IsDbNull( 16) ? null : reader.GetString( 16),
							Ip = reader.IsDbNull( 17) ? null : reader.GetString( 17),
							LastSynchro = reader.IsDbNull( 18) ? (DateTime?)null : reader.GetDateTime( 18),
							Lattitude = reader.IsDbNull( 19) ? null : reader.GetString( 19),
							Longitude = reader.IsDbNull( 20) ? null : reader.GetString( 20),
							MoisDebutVisite = reader.IsDbNull( 21) ? (int?)null : reader.GetInt32( 21),
							Nom = reader.IsDbNull( 22) ? null : reader.GetString( 22),
							Password = reader.IsDbNull( 23) ? null : reader.GetString( 23),
							PaysId = reader.IsDbNull( 24) ? (int?)null : reader.GetInt32( 24),
							PresenceAllowEdit = reader.IsDbNull( 25) ? (int?)null : reader.GetInt32( 25),
							PresenceChangeDelay = reader.GetInt32( 26),
							ProvinceId = reader.IsDbNull( 27) ? (int?)null : reader.GetInt32( 27),
							PublicKey = reader.IsDbNull( 28) ? null : reader.GetString( 28),
							ReclamationId = reader.IsDbNull( 29) ? null : reader.GetString( 29),
							RefreshAffichagePresence = reader.IsDbNull( 30) ? (int?)null : reader.GetInt32( 30),
							SchemaBd = reader.IsDbNull( 31) ? null : reader.GetString( 31),
							Server = reader.IsDbNull( 32) ? null : reader.GetString( 32),
							SynchroTrace = reader.IsDbNull( 33) ? (int?)null : reader.GetInt32( 33),
							Tel1Part1 = reader.IsDbNull( 34) ? null : reader.GetString( 34),
							Tel1Part2 = reader.IsDbNull( 35) ? null : reader.GetString( 35),
							Test = reader.IsDbNull( 36) ? (int?)null : reader.GetInt32( 36),
							Type = reader.IsDbNull( 37) ? (int?)null : reader.GetInt32( 37),
							User = reader.IsDbNull( 38) ? null : reader.GetString( 38),
							Ville = reader.IsDbNull( 39) ? null : reader.GetString( 39),
							VilleId = reader.IsDbNull( 40) ? (int?)null : reader.GetInt32( 40)
						}};

						// Runs before Validate and before the dirty flag and baseline are set, so
						// whatever the selector changes is validated and counted as loaded data.
						if (selector != null)
							selector(reader, row);

						// Errors from stored strings that exceed a limit stay recorded on the row
						// after loading.
						row.Validate();
						// The object initializer bypasses the setters, but IsDirty is cleared
						// anyway, so a loaded row counts as unchanged even if the selector used
						// setters.
						row.IsDirty = false;
						// Struct copy, so later edits to _current leave _original holding the
						// loaded values.
						row._original = row._current;

						list.Add(row);
					}
				}

				// The list, which is empty when nothing matches, is passed to the callback on the
				// UI dispatcher thread.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}
		
		/// <summary>
		/// A clean or deleted row only calls back, a Detached row is INSERTed and any other row is
		/// UPDATEd. If a command is already running, the call returns without calling back.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;

			// Nothing to write, so the callback runs synchronously, before SaveAsync returns.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
			}
			else if (RowState == RowState.Deleted)
			{
				// A deleted row is never written back, even when it is dirty.
				if (callback != null)
					callback();
			}
			else
			{
				// Set before the command starts, so a second Save or Delete issued before this one
				// completes is ignored.
				IsProcessing = true;
				var command = new WebCommand();

				if (RowState == RowState.Detached)
				{
					// Lists every column including id, so the current Id value is sent as well.
					// The trailing SELECT LAST_INSERT_ID() returns the auto-increment value
					// generated by the insert, read below through ExecuteScalar.
					command.CommandText = @"INSERT INTO " + RealTableName + @" (`adresse`,`assiduite_id`,`association_id`,`bc_assoc_id`,`code_postal`,`connection_string`,`contact_id`,`CRM_KEY`,`database_name`,`date_visite`,`frequence_synchro`,`frequence_tableau_scan`,`hosts_tableau`,`id`,`import_computer`,`import_database_cfg_id`,`indicatif1`,`ip`,`last_synchro`,`lattitude`,`longitude`,`mois_debut_visite`,`nom`,`password`,`pays_id`,`presence_allow_edit`,`presence_change_delay`,`province_id`,`public_key`,`reclamation_id`,`refresh_affichage_presence`,`schema_bd`,`server`,`synchro_trace`,`tel1part1`,`tel1part2`,`Test`,`type`,`user`,`ville`,`ville_id`) VALUES (" + _current.Adresse.ToSql() + @"," + _current.AssiduiteId.ToSql() + @"," + _current.AssociationId.ToSql() + @"," + _current.BcAssocId.ToSql() + @"," + _current.CodePostal.ToSql() + @"," + _current.ConnectionString.ToSql() + @"," + _current.ContactId.ToSql() + @"," + _current.CRMKEY.ToSql() + @"," + _current.DatabaseName.ToSql() + @"," + _current.DateVisite.ToSql() + @"," + _current.FrequenceSynchro.ToSql() + @"," + _current.FrequenceTableauScan.ToSql() + @"," + _current.HostsTableau.ToSql() + @"," + _current.Id.ToSql() + @"," + _current.ImportComputer.ToSql() + @"," + _current.ImportDatabaseCfgId.ToSql() + @"," + _current.Indicatif1.ToSql() + @"," + _current.Ip.ToSql() + @"," + _current.LastSynchro.ToSql() + @"," + _current.Lattitude.ToSql() + @"," + _current.Longitude.ToSql() + @"," + _current.MoisDebutVisite.ToSql() + @"," + _current.Nom.ToSql() + @"," + _current.Password.ToSql() + @"," + _current.PaysId.ToSql() + @"," + _current.PresenceAllowEdit.ToSql() + @"," + _current.PresenceChangeDelay.ToSql() + @"," + _current.ProvinceId.ToSql() + @"," + _current.PublicKey.ToSql() + @"," + _current.ReclamationId.ToSql() + @"," + _current.RefreshAffichagePresence.ToSql() + @"," + _current.SchemaBd.ToSql() + @"," + _current.Server.ToSql() + @"," + _current.SynchroTrace.ToSql() + @"," + _current.Tel1Part1.ToSql() + @"," + _current.Tel1Part2.ToSql() + @"," + _current.Test.ToSql() + @"," + _current.Type.ToSql() + @"," + _current.User.ToSql() + @"," + _current.Ville.ToSql() + @"," + _current.VilleId.ToSql() + @");SELECT LAST_INSERT_ID();";
					command.ExecuteScalar(result => 
					{
						// Assigning through the Id property notifies and sets IsDirty, which is
						// cleared again a few lines down. Id is set before _original is copied, so
						// the returned key ends up in both records.
						try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
						_original = _current;
						
						// From now on the row counts as stored, so its next save is an UPDATE.
						RowState = RowState.Inserted;

						IsProcessing = false;
						IsDirty = false;

						if (callback != null)
							callback();
					});
				}
				else
				{
					// Every column is rewritten, id included, while the WHERE clause uses
					// _original.Id. For example, if Id was changed from 7 to 9, the row stored as
					// 7 is updated and its id becomes 9.
					command.CommandText = @"UPDATE " + RealTableName + @" SET `adresse`=" + _current.Adresse.ToSql() + @",`assiduite_id`=" + _current.AssiduiteId.ToSql() + @",`association_id`=" + _current.AssociationId.ToSql() + @",`bc_assoc_id`=" + _current.BcAssocId.ToSql() + @",`code_postal`=" + _current.CodePostal.ToSql() + @",`connection_string`=" + _current.ConnectionString.ToSql() + @",`contact_id`=" + _current.ContactId.ToSql() + @",`CRM_KEY`=" + _current.CRMKEY.ToSql() + @",`database_name`=" + _current.DatabaseName.ToSql() + @",`date_visite`=" + _current.DateVisite.ToSql() + @",`frequence_synchro`=" + _current.FrequenceSynchro.ToSql() + @",`frequence_tableau_scan`=" + _current.FrequenceTableauScan.ToSql() + @",`hosts_tableau`=" + _current.HostsTableau.ToSql() + @",`id`=" + _current.Id.ToSql() + @",`import_computer`=" + _current.ImportComputer.ToSql() + @",`import_database_cfg_id`=" + _current.ImportDatabaseCfgId.ToSql() + @",`indicatif1`=" + _current.Indicatif1.ToSql() + @",`ip`=" + _current.Ip.ToSql() + @",`last_synchro`=" + _current.LastSynchro.ToSql() + @",`lattitude`=" + _current.Lattitude.ToSql() + @",`longitude`=" + _current.Longitude.ToSql() + @",`mois_debut_visite`=" + _current.MoisDebutVisite.ToSql() + @",`nom`=" + _current.Nom.ToSql() + @",`password`=" + _current.Password.ToSql() + @",`pays_id`=" + _current.PaysId.ToSql() + @",`presence_allow_edit`=" + _current.PresenceAllowEdit.ToSql() + @",`presence_change_delay`=" + _current.PresenceChangeDelay.ToSql() + @",`province_id`=" + _current.ProvinceId.ToSql() + @",`public_key`=" + _current.PublicKey.ToSql() + @",`reclamation_id`=" + _current.ReclamationId.ToSql() + @",`refresh_affichage_presence`=" + _current.RefreshAffichagePresence.ToSql() + @",`schema_bd`=" + _current.SchemaBd.ToSql() + @",`server`=" + _current.Server.ToSql() + @",`synchro_trace`=" + _current.SynchroTrace.ToSql() + @",`tel1part1`=" + _current.Tel1Part1.ToSql() + @",`tel1part2`=" + _current.Tel1Part2.ToSql() + @",`Test`=" + _current.Test.ToSql() + @",`type`=" + _current.Type.ToSql() + @",`user`=" + _current.User.ToSql() + @",`ville`=" + _current.Ville.ToSql() + @",`ville_id`=" + _current.VilleId.ToSql() + @" WHERE `id` = " + _original.Id.ToSql();
					// Copies the values being sent, so _original records exactly what this UPDATE
					// wrote even if _current changes before the reply arrives.
					var saved = _current;
					command.ExecuteNonQuery(result =>
					{
						try { result.ReadResult(); } catch { IsProcessing = false; throw; }
						// Only after ReadResult succeeds do the sent values become the new
						// baseline.
						_original = saved;

						// Keeps the row in the stored state for later saves.
						RowState = RowState.Inserted;

						IsProcessing = false;
						IsDirty = false;

						if (callback != null)
							callback();
					});
				}
			}
		}
		
		/// <summary>
		/// Rechecks each string column against its length limit and adds an error for each value
		/// that is too long. Integer and date columns have no checks here.
		/// </summary>
		public override void Validate()
		{
			// Base checks run first, and the length checks below add to whatever errors they
			// record.
			base.Validate();
			// Math.Min(int.MaxValue, 255) evaluates to 255, so a 256-character Adresse gets one
			// error whose message is formatted with 255.
			if (Adresse != null && Adresse.Length > Math.Min(int.MaxValue, 255))
				AddError("Adresse", string.Format(ErrorResources.ContentToLong, 255));

			if (AssiduiteId != null && AssiduiteId.Length > Math.Min(int.MaxValue, 255))
				AddError("AssiduiteId", string.Format(ErrorResources.ContentToLong, 255));

			// The tightest limits are CodePostal at 7, Tel1Part2 at 4, and Indicatif1 and
			// Tel1Part1 at 3. For example, an 8-character postal code fails.
			if (CodePostal != null && CodePostal.Length > Math.Min(int.MaxValue, 7))
				AddError("CodePostal", string.Format(ErrorResources.ContentToLong, 7));

			if (ConnectionString != null && ConnectionString.Length > Math.Min(int.MaxValue, 1000))
				AddError("ConnectionString", string.Format(ErrorResources.ContentToLong, 1000));

			if (CRMKEY != null && CRMKEY.Length > Math.Min(int.MaxValue, 255))
				AddError("CRMKEY", string.Format(ErrorResources.ContentToLong, 255));

			if (DatabaseName != null && DatabaseName.Length > Math.Min(int.MaxValue, 255))
				AddError("DatabaseName", string.Format(ErrorResources.ContentToLong, 255));

			if (HostsTableau != null && HostsTableau.Length > Math.Min(int.MaxValue, 255))
				AddError("HostsTableau", string.Format(ErrorResources.ContentToLong, 255));

			if (ImportComputer != null && ImportComputer.Length > Math.Min(int.MaxValue, 255))
				AddError("ImportComputer", string.Format(ErrorResources.ContentToLong, 255));

			if (Indicatif1 != null && Indicatif1.Length > Math.Min(int.MaxValue, 3))
				AddError("Indicatif1", string.Format(ErrorResources.ContentToLong, 3));

			if (Ip != null && Ip.Length > Math.Min(int.MaxValue, 255))
				AddError("Ip", string.Format(ErrorResources.ContentToLong, 255));

			// Lattitude and Longitude are stored as text with a 20-character limit.
			if (Lattitude != null && Lattitude.Length > Math.Min(int.MaxValue, 20))
				AddError("Lattitude", string.Format(ErrorResources.ContentToLong, 20));

			if (Longitude != null && Longitude.Length > Math.Min(int.MaxValue, 20))
				AddError("Longitude", string.Format(ErrorResources.ContentToLong, 20));

			if (Nom != null && Nom.Length > Math.Min(int.MaxValue, 200))
				AddError("Nom", string.Format(ErrorResources.ContentToLong, 200));

			if (Password != null && Password.Length > Math.Min(int.MaxValue, 255))
				AddError("Password", string.Format(ErrorResources.ContentToLong, 255));

			if (PublicKey != null && PublicKey.Length > Math.Min(int.MaxValue, 100))
				AddError("PublicKey", string.Format(ErrorResources.ContentToLong, 100));

			if (ReclamationId != null && ReclamationId.Length > Math.Min(int.MaxValue, 255))
				AddError("ReclamationId", string.Format(ErrorResources.ContentToLong, 255));

			if (SchemaBd != null && SchemaBd.Length > Math.Min(int.MaxValue, 100))
				AddError("SchemaBd", string.Format(ErrorResources.ContentToLong, 100));

			if (Server != null && Server.Length > Math.Min(int.MaxValue, 255))
				AddError("Server", string.Format(ErrorResources.ContentToLong, 255));

			if (Tel1Part1 != null && Tel1Part1.Length > Math.Min(int.MaxValue, 3))
				AddError("Tel1Part1", string.Format(ErrorResources.ContentToLong, 3));

			if (Tel1Part2 != null && Tel1Part2.Length > Math.Min(int.MaxValue, 4))
				AddError("Tel1Part2", string.Format(ErrorResources.ContentToLong, 4));

			if (User != null && User.Length > Math.Min(int.MaxValue, 255))
				AddError("User", string.Format(ErrorResources.ContentToLong, 255));

			if (Ville != null && Ville.Length > Math.Min(int.MaxValue, 255))
				AddError("Ville", string.Format(ErrorResources.ContentToLong, 255));
		}
		
		[Display(AutoGenerateField = false)]
		public string Adresse
		{
			get { return _current.Adresse; }
			set
			{
				// Null and the empty string compare equal here, so setting "" over null, or null
				// over "", is a no-op and does not mark the row dirty.
				if ((_current.Adresse ?? "") == (value ?? "")) return;
				// Turns "" into null on both sides, so it only returns in cases the line above
				// already caught.
				if ((_current.Adresse == "" ? null : _current.Adresse) == (value == "" ? null : value)) return;
				var oldValue = _current.Adresse;
				_current.Adresse = value;
				// Any real change marks the row dirty, even one that restores the loaded value,
				// because the comparison is made against _current, not _original.
				IsDirty = true;
				// Only this column's errors are cleared and rechecked; errors on other columns
				// stay as they were.
				ClearErrors("Adresse");
				if (Adresse != null && Adresse.Length > Math.Min(int.MaxValue, 255))
					AddError("Adresse", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Adresse");
			}
		}
		[Display(AutoGenerateField = false)]
		public string AssiduiteId
		{
			get { return _current.AssiduiteId; }
			set
			{
				if ((_current.AssiduiteId ?? "") == (value ?? "")) return;
				if ((_current.AssiduiteId == "" ? null : _current.AssiduiteId) == (value == "" ? null : value)) return;
				var oldValue = _current.AssiduiteId;
				_current.AssiduiteId = value;
				IsDirty = true;
				ClearErrors("AssiduiteId");
				if (AssiduiteId != null && AssiduiteId.Length > Math.Min(int.MaxValue, 255))
					AddError("AssiduiteId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("AssiduiteId");
			}
		}
		/// <summary>
		/// Nullable int setters use lifted equality: null equals null, but null differs from 0, so
		/// setting 0 over null marks the row dirty.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? AssociationId
		{
			get { return _current.AssociationId; }
			set
			{
				if (_current.AssociationId == value) return;
				var oldValue = _current.AssociationId;
				_current.AssociationId = value;
				IsDirty = true;
				ClearErrors("AssociationId");
				OnNotify("AssociationId");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? BcAssocId
		{
			get { return _current.BcAssocId; }
			set
			{
				if (_current.BcAssocId == value) return;
				var oldValue = _current.BcAssocId;
				_current.BcAssocId = value;
				IsDirty = true;
				ClearErrors("BcAssocId");
				OnNotify("BcAssocId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string CodePostal
		{
			get { return _current.CodePostal; }
			set
			{
				if ((_current.CodePostal ?? "") == (value ?? "")) return;
				if ((_current.CodePostal == "" ? null : _current.CodePostal) == (value == "" ? null : value)) return;
				var oldValue = _current.CodePostal;
				_current.CodePostal = value;
				IsDirty = true;
				ClearErrors("CodePostal");
				if (CodePostal != null && CodePostal.Length > Math.Min(int.MaxValue, 7))
					AddError("CodePostal", string.Format(ErrorResources.ContentToLong, 7));
				OnNotify("CodePostal");
			}
		}
		[Display(AutoGenerateField = false)]
		public string ConnectionString
		{
			get { return _current.ConnectionString; }
			set
			{
				if ((_current.ConnectionString ?? "") == (value ?? "")) return;
				if ((_current.ConnectionString == "" ? null : _current.ConnectionString) == (value == "" ? null : value)) return;
				var oldValue = _current.ConnectionString;
				_current.ConnectionString = value;
				IsDirty = true;
				ClearErrors("ConnectionString");
				if (ConnectionString != null && ConnectionString.Length > Math.Min(int.MaxValue, 1000))
					AddError("ConnectionString", string.Format(ErrorResources.ContentToLong, 1000));
				OnNotify("ConnectionString");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? ContactId
		{
			get { return _current.ContactId; }
			set
			{
				if (_current.ContactId == value) return;
				var oldValue = _current.ContactId;
				_current.ContactId = value;
				IsDirty = true;
				ClearErrors("ContactId");
				OnNotify("ContactId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string CRMKEY
		{
			get { return _current.CRMKEY; }
			set
			{
				if ((_current.CRMKEY ?? "") == (value ?? "")) return;
				if ((_current.CRMKEY == "" ? null : _current.CRMKEY) == (value == "" ? null : value)) return;
				var oldValue = _current.CRMKEY;
				_current.CRMKEY = value;
				IsDirty = true;
				ClearErrors("CRMKEY");
				if (CRMKEY != null && CRMKEY.Length > Math.Min(int.MaxValue, 255))
					AddError("CRMKEY", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("CRMKEY");
			}
		}
		[Display(AutoGenerateField = false)]
		public string DatabaseName
		{
			get { return _current.DatabaseName; }
			set
			{
				if ((_current.DatabaseName ?? "") == (value ?? "")) return;
				if ((_current.DatabaseName == "" ? null : _current.DatabaseName) == (value == "" ? null : value)) return;
				var oldValue = _current.DatabaseName;
				_current.DatabaseName = value;
				IsDirty = true;
				ClearErrors("DatabaseName");
				if (DatabaseName != null && DatabaseName.Length > Math.Min(int.MaxValue, 255))
					AddError("DatabaseName", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("DatabaseName");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? DateVisite
		{
			get { return _current.DateVisite; }
			set
			{
				if (_current.DateVisite == value) return;
				var oldValue = _current.DateVisite;
				_current.DateVisite = value;
				IsDirty = true;
				ClearErrors("DateVisite");
				OnNotify("DateVisite");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? FrequenceSynchro
		{
			get { return _current.FrequenceSynchro; }
			set
			{
				if (_current.FrequenceSynchro == value) return;
				var oldValue = _current.FrequenceSynchro;
				_current.FrequenceSynchro = value;
				IsDirty = true;
				ClearErrors("FrequenceSynchro");
				OnNotify("FrequenceSynchro");
			}
		}
		/// <summary>
		/// Non-nullable, matching the load code that reads ordinal 11 with no null check.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int FrequenceTableauScan
		{
			get { return _current.FrequenceTableauScan; }
			set
			{
				if (_current.FrequenceTableauScan == value) return;
				var oldValue = _current.FrequenceTableauScan;
				_current.FrequenceTableauScan = value;
				IsDirty = true;
				ClearErrors("FrequenceTableauScan");
				OnNotify("FrequenceTableauScan");
			}
		}
		[Display(AutoGenerateField = false)]
		public string HostsTableau
		{
			get { return _current.HostsTableau; }
			set
			{
				if ((_current.HostsTableau ?? "") == (value ?? "")) return;
				if ((_current.HostsTableau == "" ? null : _current.HostsTableau) == (value == "" ? null : value)) return;
				var oldValue = _current.HostsTableau;
				_current.HostsTableau = value;
				IsDirty = true;
				ClearErrors("HostsTableau");
				if (HostsTableau != null && HostsTableau.Length > Math.Min(int.MaxValue, 255))
					AddError("HostsTableau", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("HostsTableau");
			}
		}
		/// <summary>
		/// Changing Id does not change which stored row UPDATE targets, since the WHERE clause uses
		/// _original.Id. An INSERT sends this value in the id column.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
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
		public string ImportComputer
		{
			get { return _current.ImportComputer; }
			set
			{
				if ((_current.ImportComputer ?? "") == (value ?? "")) return;
				if ((_current.ImportComputer == "" ? null : _current.ImportComputer) == (value == "" ? null : value)) return;
				var oldValue = _current.ImportComputer;
				_current.ImportComputer = value;
				IsDirty = true;
				ClearErrors("ImportComputer");
				if (ImportComputer != null && ImportComputer.Length > Math.Min(int.MaxValue, 255))
					AddError("ImportComputer", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ImportComputer");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? ImportDatabaseCfgId
		{
			get { return _current.ImportDatabaseCfgId; }
			set
			{
				if (_current.ImportDatabaseCfgId == value) return;
				var oldValue = _current.ImportDatabaseCfgId;
				_current.ImportDatabaseCfgId = value;
				IsDirty = true;
				ClearErrors("ImportDatabaseCfgId");
				OnNotify("ImportDatabaseCfgId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Indicatif1
		{
			get { return _current.Indicatif1; }
			set
			{
				if ((_current.Indicatif1 ?? "") == (value ?? "")) return;
				if ((_current.Indicatif1 == "" ? null : _current.Indicatif1) == (value == "" ? null : value)) return;
				var oldValue = _current.Indicatif1;
				_current.Indicatif1 = value;
				IsDirty = true;
				ClearErrors("Indicatif1");
				if (Indicatif1 != null && Indicatif1.Length > Math.Min(int.MaxValue, 3))
					AddError("Indicatif1", string.Format(ErrorResources.ContentToLong, 3));
				OnNotify("Indicatif1");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Ip
		{
			get { return _current.Ip; }
			set
			{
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
		/// <summary>
		/// Lifted DateTime equality compares ticks, so values that differ by any amount of time
		/// mark the row dirty, and null differs from any date.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime? LastSynchro
		{
			get { return _current.LastSynchro; }
			set
			{
				if (_current.LastSynchro == value) return;
				var oldValue = _current.LastSynchro;
				_current.LastSynchro = value;
				IsDirty = true;
				ClearErrors("LastSynchro");
				OnNotify("LastSynchro");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Lattitude
		{
			get { return _current.Lattitude; }
			set
			{
				if ((_current.Lattitude ?? "") == (value ?? "")) return;
				if ((_current.Lattitude == "" ? null : _current.Lattitude) == (value == "" ? null : value)) return;
				var oldValue = _current.Lattitude;
				_current.Lattitude = value;
				IsDirty = true;
				ClearErrors("Lattitude");
				if (Lattitude != null && Lattitude.Length > Math.Min(int.MaxValue, 20))
					AddError("Lattitude", string.Format(ErrorResources.ContentToLong, 20));
				OnNotify("Lattitude");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Longitude
		{
			get { return _current.Longitude; }
			set
			{
				if ((_current.Longitude ?? "") == (value ?? "")) return;
				if ((_current.Longitude == "" ? null : _current.Longitude) == (value == "" ? null : value)) return;
				var oldValue = _current.Longitude;
				_current.Longitude = value;
				IsDirty = true;
				ClearErrors("Longitude");
				if (Longitude != null && Longitude.Length > Math.Min(int.MaxValue, 20))
					AddError("Longitude", string.Format(ErrorResources.ContentToLong, 20));
				OnNotify("Longitude");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? MoisDebutVisite
		{
			get { return _current.MoisDebutVisite; }
			set
			{
				if (_current.MoisDebutVisite == value) return;
				var oldValue = _current.MoisDebutVisite;
				_current.MoisDebutVisite = value;
				IsDirty = true;
				ClearErrors("MoisDebutVisite");
				OnNotify("MoisDebutVisite");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Nom
		{
			get { return _current.Nom; }
			set
			{
				if ((_current.Nom ?? "") == (value ?? "")) return;
				if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value)) return;
				var oldValue = _current.Nom;
				_current.Nom = value;
				IsDirty = true;
				ClearErrors("Nom");
				if (Nom != null && Nom.Length > Math.Min(int.MaxValue, 200))
					AddError("Nom", string.Format(ErrorResources.ContentToLong, 200));
				OnNotify("Nom");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Password
		{
			get { return _current.Password; }
			set
			{
				if ((_current.Password ?? "") == (value ?? "")) return;
				if ((_current.Password == "" ? null : _current.Password) == (value == "" ? null : value)) return;
				var oldValue = _current.Password;
				_current.Password = value;
				IsDirty = true;
				ClearErrors("Password");
				if (Password != null && Password.Length > Math.Min(int.MaxValue, 255))
					AddError("Password", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Password");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? PaysId
		{
			get { return _current.PaysId; }
			set
			{
				if (_current.PaysId == value) return;
				var oldValue = _current.PaysId;
				_current.PaysId = value;
				IsDirty = true;
				ClearErrors("PaysId");
				OnNotify("PaysId");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? PresenceAllowEdit
		{
			get { return _current.PresenceAllowEdit; }
			set
			{
				if (_current.PresenceAllowEdit == value) return;
				var oldValue = _current.PresenceAllowEdit;
				_current.PresenceAllowEdit = value;
				IsDirty = true;
				ClearErrors("PresenceAllowEdit");
				OnNotify("PresenceAllowEdit");
			}
		}
		/// <summary>
		/// Non-nullable, and loaded from ordinal 26 without a null check.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int PresenceChangeDelay
		{
			get { return _current.PresenceChangeDelay; }
			set
			{
				if (_current.PresenceChangeDelay == value) return;
				var oldValue = _current.PresenceChangeDelay;
				_current.PresenceChangeDelay = value;
				IsDirty = true;
				ClearErrors("PresenceChangeDelay");
				OnNotify("PresenceChangeDelay");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? ProvinceId
		{
			get { return _current.ProvinceId; }
			set
			{
				if (_current.ProvinceId == value) return;
				var oldValue = _current.ProvinceId;
				_current.ProvinceId = value;
				IsDirty = true;
				ClearErrors("ProvinceId");
				OnNotify("ProvinceId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string PublicKey
		{
			get { return _current.PublicKey; }
			set
			{
				if ((_current.PublicKey ?? "") == (value ?? "")) return;
				if ((_current.PublicKey == "" ? null : _current.PublicKey) == (value == "" ? null : value)) return;
				var oldValue = _current.PublicKey;
				_current.PublicKey = value;
				IsDirty = true;
				ClearErrors("PublicKey");
				if (PublicKey != null && PublicKey.Length > Math.Min(int.MaxValue, 100))
					AddError("PublicKey", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("PublicKey");
			}
		}
		[Display(AutoGenerateField = false)]
		public string ReclamationId
		{
			get { return _current.ReclamationId; }
			set
			{
				if ((_current.ReclamationId ?? "") == (value ?? "")) return;
				if ((_current.ReclamationId == "" ? null : _current.ReclamationId) == (value == "" ? null : value)) return;
				var oldValue = _current.ReclamationId;
				_current.ReclamationId = value;
				IsDirty = true;
				ClearErrors("ReclamationId");
				if (ReclamationId != null && ReclamationId.Length > Math.Min(int.MaxValue, 255))
					AddError("ReclamationId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ReclamationId");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? RefreshAffichagePresence
		{
			get { return _current.RefreshAffichagePresence; }
			set
			{
				if (_current.RefreshAffichagePresence == value) return;
				var oldValue = _current.RefreshAffichagePresence;
				_current.RefreshAffichagePresence = value;
				IsDirty = true;
				ClearErrors("RefreshAffichagePresence");
				OnNotify("RefreshAffichagePresence");
			}
		}
		[Display(AutoGenerateField = false)]
		public string SchemaBd
		{
			get { return _current.SchemaBd; }
			set
			{
				if ((_current.SchemaBd ?? "") == (value ?? "")) return;
				if ((_current.SchemaBd == "" ? null : _current.SchemaBd) == (value == "" ? null : value)) return;
				var oldValue = _current.SchemaBd;
				_current.SchemaBd = value;
				IsDirty = true;
				ClearErrors("SchemaBd");
				if (SchemaBd != null && SchemaBd.Length > Math.Min(int.MaxValue, 100))
					AddError("SchemaBd", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("SchemaBd");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Server
		{
			get { return _current.Server; }
			set
			{
				if ((_current.Server ?? "") == (value ?? "")) return;
				if ((_current.Server == "" ? null : _current.Server) == (value == "" ? null : value)) return;
				var oldValue = _current.Server;
				_current.Server = value;
				IsDirty = true;
				ClearErrors("Server");
				if (Server != null && Server.Length > Math.Min(int.MaxValue, 255))
					AddError("Server", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Server");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? SynchroTrace
		{
			get { return _current.SynchroTrace; }
			set
			{
				if (_current.SynchroTrace == value) return;
				var oldValue = _current.SynchroTrace;
				_current.SynchroTrace = value;
				IsDirty = true;
				ClearErrors("SynchroTrace");
				OnNotify("SynchroTrace");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Tel1Part1
		{
			get { return _current.Tel1Part1; }
			set
			{
				if ((_current.Tel1Part1 ?? "") == (value ?? "")) return;
				if ((_current.Tel1Part1 == "" ? null : _current.Tel1Part1) == (value == "" ? null : value)) return;
				var oldValue = _current.Tel1Part1;
				_current.Tel1Part1 = value;
				IsDirty = true;
				ClearErrors("Tel1Part1");
				if (Tel1Part1 != null && Tel1Part1.Length > Math.Min(int.MaxValue, 3))
					AddError("Tel1Part1", string.Format(ErrorResources.ContentToLong, 3));
				OnNotify("Tel1Part1");
			}
		}
		/// <summary>
		/// Tel1Part2 allows up to 4 characters, one more than Tel1Part1.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Tel1Part2
		{
			get { return _current.Tel1Part2; }
			set
			{
				if ((_current.Tel1Part2 ?? "") == (value ?? "")) return;
				if ((_current.Tel1Part2 == "" ? null : _current.Tel1Part2) == (value == "" ? null : value)) return;
				var oldValue = _current.Tel1Part2;
				_current.Tel1Part2 = value;
				IsDirty = true;
				ClearErrors("Tel1Part2");
				if (Tel1Part2 != null && Tel1Part2.Length > Math.Min(int.MaxValue, 4))
					AddError("Tel1Part2", string.Format(ErrorResources.ContentToLong, 4));
				OnNotify("Tel1Part2");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? Test
		{
			get { return _current.Test; }
			set
			{
				if (_current.Test == value) return;
				var oldValue = _current.Test;
				_current.Test = value;
				IsDirty = true;
				ClearErrors("Test");
				OnNotify("Test");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? Type
		{
			get { return _current.Type; }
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
		[Display(AutoGenerateField = false)]
		public string User
		{
			get { return _current.User; }
			set
			{
				if ((_current.User ?? "") == (value ?? "")) return;
				if ((_current.User == "" ? null : _current.User) == (value == "" ? null : value)) return;
				var oldValue = _current.User;
				_current.User = value;
				IsDirty = true;
				ClearErrors("User");
				if (User != null && User.Length > Math.Min(int.MaxValue, 255))
					AddError("User", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("User");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Ville
		{
			get { return _current.Ville; }
			set
			{
				if ((_current.Ville ?? "") == (value ?? "")) return;
				if ((_current.Ville == "" ? null : _current.Ville) == (value == "" ? null : value)) return;
				var oldValue = _current.Ville;
				_current.Ville = value;
				IsDirty = true;
				ClearErrors("Ville");
				if (Ville != null && Ville.Length > Math.Min(int.MaxValue, 255))
					AddError("Ville", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Ville");
			}
		}
		/// <summary>
		/// Last column, at ordinal 40 in SelectClause and in the INSERT and UPDATE lists.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? VilleId
		{
			get { return _current.VilleId; }
			set
			{
				if (_current.VilleId == value) return;
				var oldValue = _current.VilleId;
				_current.VilleId = value;
				IsDirty = true;
				ClearErrors("VilleId");
				OnNotify("VilleId");
			}
		}

		/// <summary>
		/// Loads every row whose id is greater than 0 by supplying only a FROM and WHERE tail. It
		/// keeps SelectClause's columns and does not add DISTINCT.
		/// </summary>
		public static void LoadAllBureauAsync(Action<List<BureauCoordRow>> callback)
		{
			var rowLoader = new RowLoader<BureauCoordRow> { Sql = " FROM " + TableName + " WHERE id > 0" };
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Display text combining the name and the key. For example, Nom "Centre" with Id 12 gives
		/// "Centre (12)", and a null Nom gives " (12)" because concatenation treats null as empty.
		/// </summary>
		public string NomId
		{
			get
			{
				return Nom + " (" + Id.ToString() + ")";
			}
		}

		/// <summary>
		/// Plain field container for one table row. Being a struct, any assignment copies every
		/// field, which the snapshots in BeginEdit, LoadAsync and SaveAsync rely on.
		/// </summary>
		private struct BureauCoordRecord
		{
			public string Adresse;
			public string AssiduiteId;
			public int? AssociationId;
			public int? BcAssocId;
			public string CodePostal;
			public string ConnectionString;
			public int? ContactId;
			public string CRMKEY;
			public string DatabaseName;
			public int? DateVisite;
			public int? FrequenceSynchro;
			public int FrequenceTableauScan;
			public string HostsTableau;
			public int Id;
			public string ImportComputer;
			public int? ImportDatabaseCfgId;
			public string Indicatif1;
			public string Ip;
			public DateTime? LastSynchro;
			public string Lattitude;
			public string Longitude;
			public int? MoisDebutVisite;
			public string Nom;
			public string Password;
			public int? PaysId;
			public int? PresenceAllowEdit;
			public int PresenceChangeDelay;
			public int? ProvinceId;
			public string PublicKey;
			public string ReclamationId;
			public int? RefreshAffichagePresence;
			public string SchemaBd;
			public string Server;
			public int? SynchroTrace;
			public string Tel1Part1;
			public string Tel1Part2;
			public int? Test;
			public int? Type;
			public string User;
			public string Ville;
			public int? VilleId;
		}
	}
}
