/*
 * Maps one row of the bc_remote_access table to an editable, bindable object and moves it to and
 * from the server as WebCommand SQL text. The static LoadAsync builds a SELECT from SelectClause
 * plus optional RowLoader parts, fills each row's private record straight from reader ordinals,
 * then hands the list to the UI dispatcher. Property setters write into the _current record, set
 * IsDirty, recheck string lengths and notify. SaveAsync then sends an INSERT for Detached rows or
 * else an UPDATE keyed on _original.Id, and DeleteAsync removes the row by _current.Id.
 * IEditableObject snapshots _current so CancelEdit can roll back, and IsProcessing blocks a second
 * save or delete while one is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Implements IEditableObject so a grid or form can open an edit with BeginEdit, roll it back
	/// with CancelEdit or keep it with EndEdit; none of the three touches the server, which only
	/// SaveAsync and DeleteAsync do.
	/// </summary>
	public class BcRemoteAccessRow : Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Number of columns in SelectClause, so reader ordinals 0 to 36 hold them; ordinal 37 is
		/// the first extra column a RowLoader can append, which LoadCalc reads into Ordre.
		/// </summary>
		public const int FieldCount = 37;
		/// <summary>
		/// The column order here is the ordinal contract for LoadAsync: column 0 is read as acces,
		/// and so on through column 36 as user. Adding, removing or reordering a column here means
		/// shifting every ordinal in LoadAsync and updating FieldCount. The t. prefix needs the
		/// alias carried by TableName.
		/// </summary>
		public const string SelectClause = "SELECT "+
@"t.acces,"+
@"t.acomba_facture,"+
@"t.acomba_ft,"+
@"t.acomba_repas,"+
@"t.bc_id,"+
@"t.connection_string,"+
@"t.data,"+
@"t.database_name,"+
@"t.data_step,"+
@"t.data_total,"+
@"t.enfantin_label_data,"+
@"t.error_margin_presence,"+
@"t.frequence_scan_service,"+
@"t.frequence_synchro,"+
@"t.frequence_tableau_scan,"+
@"t.hosts_tableau,"+
@"t.id,"+
@"t.id_serveur,"+
@"t.import_database_cfg_id,"+
@"t.ip_publique,"+
@"t.last_synchro,"+
@"t.machine_uuid,"+
@"t.must_create_user,"+
@"t.note,"+
@"t.param_synchro,"+
@"t.password,"+
@"t.pause_data,"+
@"t.presence,"+
@"t.presence_change_delay,"+
@"t.server,"+
@"t.service_debut,"+
@"t.service_fin,"+
@"t.start_presence,"+
@"t.stop_presence,"+
@"t.update_required,"+
@"t.update_updater_required,"+
@"t.user";

        public static string TableName;
        public static string RealTableName;

        /// <summary>
        /// TableName carries the alias t that SelectClause and the LoadDataAsync join refer to.
        /// RealTableName has no alias because the DELETE, INSERT and UPDATE texts name their
        /// columns without a prefix.
        /// </summary>
        static BcRemoteAccessRow()
        {
            TableName = "bc_remote_access t";
            RealTableName = "bc_remote_access";
        }
		
        /// <summary>
        /// Runs Validate on a record whose strings are all null, so this class adds no length
        /// errors here. RowState is left as Row sets it, and SaveAsync inserts only when it is
        /// Detached.
        /// </summary>
        public BcRemoteAccessRow()
        {
            Validate();
        }

        /// <summary>
        /// Live values that every property reads and writes. BcRemoteAccessRecord is a struct, so
        /// assigning it to another field copies every member; this is what makes _original and
        /// _backup independent snapshots.
        /// </summary>
        private BcRemoteAccessRecord _current;
        /// <summary>
        /// Values as last loaded or saved. The UPDATE in SaveAsync uses this Id in its WHERE
        /// clause, so an edited Id still targets the row that was loaded.
        /// </summary>
        private BcRemoteAccessRecord _original;
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; a non-null value means an edit is open.
        /// Boxing copies the struct, so later setter calls do not reach the copy.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit opened. CancelEdit restores it, so rolling back an edit
        /// on a clean row leaves the row clean.
        /// </summary>
        private bool _backupIsDirty;

        public void BeginEdit()
        {
            // Only the first BeginEdit of an open edit takes a snapshot. Repeated calls keep the
            // earliest values until EndEdit or CancelEdit clears _backup.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot taken by BeginEdit. With no edit open it does nothing, so a second
        /// CancelEdit cannot roll back to stale values.
        /// </summary>
        public void CancelEdit()
        {
			if (_backup == null) return;
            _current = (BcRemoteAccessRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Validate rebuilds the errors for the restored values, because setters called during
            // the edit may have added or cleared errors for values that are now gone.
            Validate();
            // Sends one notification with an empty property name rather than one per field, since
            // any field may have changed.
            OnNotify(string.Empty);
        }

        /// <summary>
        /// Deletes the row on the server by its current Id. On success it marks the row Deleted and
        /// clean, then calls callback. A call made while another save or delete is running is
        /// dropped without calling callback.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;
            // Set before the command is sent, so a second call that arrives during the round trip
            // returns at the guard above.
            IsProcessing = true;
            
            WebCommand cmd = new WebCommand()
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            cmd.ExecuteNonQuery((result) =>
            {
                // If reading the result throws, IsProcessing is reset so the row can be retried,
                // and the exception is rethrown. RowState, IsDirty and callback are then left
                // untouched.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Deleted makes later SaveAsync calls return at once through callback, so the row
                // is not written back.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values and only closes the edit by dropping the snapshot. IsDirty stays
        /// as the setters left it, and nothing is sent until SaveAsync runs.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Hook called at the end of BeginEdit, after the snapshot is taken; this class adds
        /// nothing there.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row typed as Row when a handler is attached. The null check
        /// avoids a NullReferenceException when none is attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged((Row)this);
        }

        /// <summary>
        /// Runs one SELECT and builds a list of rows from it. With no rowLoader the query is
        /// SelectClause plus " FROM bc_remote_access t". A rowLoader can replace the column list
        /// (Select), add DISTINCT, replace everything after the columns (Sql) and read extra
        /// columns (Selector). callback receives the list, which is empty when no rows match.
        /// </summary>
        public static void LoadAsync(Action<List<BcRemoteAccessRow>> callback, RowLoader<BcRemoteAccessRow> rowLoader = null)
        {
            // An empty Select falls back to SelectClause.
            string sql = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // string.Replace swaps every occurrence of SELECT. With Distinct set, "SELECT
            // t.acces,..." becomes "SELECT DISTINCT t.acces,..."; without it the text is
            // unchanged.
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A non-empty rowLoader.Sql replaces the whole FROM part, so it has to bring its own
            // FROM, joins and WHERE, as LoadAsync(int) and LoadDataAsync do. Anything placed
            // before FROM in it, such as the extra column in LoadDataAsync, lands right after the
            // SelectClause columns.
            string cmdText = sql + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            // The command is told not to synchronize with the dispatcher, so reading the rows need
            // not run on the UI thread. The callback is posted to the dispatcher explicitly at the
            // end.
            WebCommand cmd  = new WebCommand
            {
                CommandText = cmdText,
                IsSynchronizedWithDispatcher = false
            };
            cmd.ExecuteReader((result) =>
            {
                List<BcRemoteAccessRow> list = new List<BcRemoteAccessRow>();
                
                // The using block disposes the reader once all rows are read, before callback is
                // posted.
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader != null ? rowLoader.Selector : null;
                    while (reader.Read())
                    {
                        // Inserted marks a row that already exists on the server, so a later
                        // SaveAsync sends an UPDATE rather than an INSERT. The constructor has
                        // already run Validate on empty values at this point.
                        var row = new BcRemoteAccessRow {RowState = RowState.Inserted};
                        // Fields go straight into _current instead of through the setters. Loading
                        // therefore raises no notifications, sets no IsDirty and runs no per-field
                        // checks. Each nullable column maps SQL NULL to null.
                        row._current.Acces = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0);
						
                        row._current.AcombaFacture = reader.IsDbNull(1) ? (bool?)null : reader.GetBoolean(1);
						
                        row._current.AcombaFt = reader.IsDbNull(2) ? (bool?)null : reader.GetBoolean(2);
						
                        // acomba_repas, like id at ordinal 16, is read without a NULL check,
                        // matching its non-nullable record field.
                        row._current.AcombaRepas = reader.GetBoolean(3);
						
                        row._current.BcId = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4);
						
                        row._current.ConnectionString = reader.IsDbNull(5) ? null : reader.GetString(5);
						
                        row._current.Data = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6);
						
                        row._current.DatabaseName = reader.IsDbNull(7) ? null : reader.GetString(7);
						
                        row._current.DataStep = reader.IsDbNull(8) ? (int?)null : reader.GetInt32(8);
						
                        row._current.DataTotal = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9);
						
                        row._current.EnfantinLabelData = reader.IsDbNull(10) ? null : reader.GetString(10);
						
                        row._current.ErrorMarginPresence = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11);
						
                        row._current.FrequenceScanService = reader.IsDbNull(12) ? (int?)null : reader.GetInt32(12);
						
                        row._current.FrequenceSynchro = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13);
						
                        row._current.FrequenceTableauScan = reader.IsDbNull(14) ? (int?)null : reader.GetInt32(14);
						
                        row._current.HostsTableau = reader.IsDbNull(15) ? null : reader.GetString(15);
						
                        row._current.Id = reader.GetInt32(16);
						
                        row._current.IdServeur = reader.IsDbNull(17) ? null : reader.GetString(17);
						
                        row._current.ImportDatabaseCfgId = reader.IsDbNull(18) ? (int?)null : reader.GetInt32(18);
						
                        row._current.IpPublique = reader.IsDbNull(19) ? null : reader.GetString(19);
						
                        row._current.LastSynchro = reader.IsDbNull(20) ? (DateTime?)null : reader.GetDateTime(20);
						
                        row._current.MachineUuid = reader.IsDbNull(21) ? null : reader.GetString(21);
						
                        row._current.MustCreateUser = reader.IsDbNull(22) ? (int?)null : reader.GetInt32(22);
						
                        row._current.Note = reader.IsDbNull(23) ? null : reader.GetString(23);
						
                        row._current.ParamSynchro = reader.IsDbNull(24) ? null : reader.GetString(24);
						
                        row._current.Password = reader.IsDbNull(25) ? null : reader.GetString(25);
						
                        row._current.PauseData = reader.IsDbNull(26) ? (int?)null : reader.GetInt32(26);
						
                        row._current.Presence = reader.IsDbNull(27) ? (int?)null : reader.GetInt32(27);
						
                        row._current.PresenceChangeDelay = reader.IsDbNull(28) ? (int?)null : reader.GetInt32(28);
						
                        row._current.Server = reader.IsDbNull(29) ? null : reader.GetString(29);
						
                        row._current.ServiceDebut = reader.IsDbNull(30) ? (DateTime?)null : reader.GetDateTime(30);
						
                        row._current.ServiceFin = reader.IsDbNull(31) ? (DateTime?)null : reader.GetDateTime(31);
						
                        row._current.StartPresence = reader.IsDbNull(32) ? null : reader.GetString(32);
						
                        row._current.StopPresence = reader.IsDbNull(33) ? null : reader.GetString(33);
						
                        row._current.UpdateRequired = reader.IsDbNull(34) ? (int?)null : reader.GetInt32(34);
						
                        row._current.UpdateUpdaterRequired = reader.IsDbNull(35) ? (int?)null : reader.GetInt32(35);
						
                        row._current.User = reader.IsDbNull(36) ? null : reader.GetString(36);
						
                        // The selector runs after the 37 fixed columns are read. It can read
                        // ordinals from FieldCount on and overwrite any field before validation.
                        if (selector != null)
                            selector(reader, row);
                        // Validate runs once on the finished values, since the direct field writes
                        // above skipped the setters' length checks.
                        row.Validate();
                        // Cleared after the selector, so setters it calls do not leave a freshly
                        // loaded row marked as changed.
                        row.IsDirty = false;
                        // Copies the loaded values as the baseline whose Id the UPDATE in
                        // SaveAsync targets.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // callback is posted to the UI dispatcher, so its handlers can touch bound
                // controls and collections.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(
                    () => callback(list));
            });
        }

        /// <summary>
        /// Writes the row to the server: an INSERT when RowState is Detached, otherwise an UPDATE.
        /// A clean or Deleted row calls callback at once with no round trip. A call made while
        /// another save or delete is running returns without calling callback at all, so a caller
        /// waiting on it gets no signal.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // A clean row needs no write; callback still fires so callers can chain on it.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }
            // A Deleted row may be dirty again if it was edited after DeleteAsync; it is still
            // never written back.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            // Set before any command is sent. Every completion path in the callbacks below resets
            // it, including a failed read.
            IsProcessing = true;
            var cmd = new WebCommand();
            // Detached is the only state that inserts. Inserted, and any other state that is not
            // Deleted, leads to an UPDATE.
            if (RowState == RowState.Detached)
            {
                // The value list follows the column list position by position, so a column added
                // to one must go at the same place in the other. The id column is sent too,
                // holding whatever Id has (0 for a record never given one). The appended SELECT
                // LAST_INSERT_ID() returns the key the server reports for this insert.
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`acces`,`acomba_facture`,`acomba_ft`,`acomba_repas`,`bc_id`,`connection_string`,`data`,`database_name`,`data_step`,`data_total`,`enfantin_label_data`,`error_margin_presence`,`frequence_scan_service`,`frequence_synchro`,`frequence_tableau_scan`,`hosts_tableau`,`id`,`id_serveur`,`import_database_cfg_id`,`ip_publique`,`last_synchro`,`machine_uuid`,`must_create_user`,`note`,`param_synchro`,`password`,`pause_data`,`presence`,`presence_change_delay`,`server`,`service_debut`,`service_fin`,`start_presence`,`stop_presence`,`update_required`,`update_updater_required`,`user`) VALUES ("+
_current.Acces.ToSql()+
","+
_current.AcombaFacture.ToSql()+
","+
_current.AcombaFt.ToSql()+
","+
_current.AcombaRepas.ToSql()+
","+
_current.BcId.ToSql()+
","+
_current.ConnectionString.ToSql()+
","+
_current.Data.ToSql()+
","+
_current.DatabaseName.ToSql()+
","+
_current.DataStep.ToSql()+
","+
_current.DataTotal.ToSql()+
","+
_current.EnfantinLabelData.ToSql()+
","+
_current.ErrorMarginPresence.ToSql()+
","+
_current.FrequenceScanService.ToSql()+
","+
_current.FrequenceSynchro.ToSql()+
","+
_current.FrequenceTableauScan.ToSql()+
","+
_current.HostsTableau.ToSql()+
","+
_current.Id.ToSql()+
","+
_current.IdServeur.ToSql()+
","+
_current.ImportDatabaseCfgId.ToSql()+
","+
_current.IpPublique.ToSql()+
","+
_current.LastSynchro.ToSql()+
","+
_current.MachineUuid.ToSql()+
","+
_current.MustCreateUser.ToSql()+
","+
_current.Note.ToSql()+
","+
_current.ParamSynchro.ToSql()+
","+
_current.Password.ToSql()+
","+
_current.PauseData.ToSql()+
","+
_current.Presence.ToSql()+
","+
_current.PresenceChangeDelay.ToSql()+
","+
_current.Server.ToSql()+
","+
_current.ServiceDebut.ToSql()+
","+
_current.ServiceFin.ToSql()+
","+
_current.StartPresence.ToSql()+
","+
_current.StopPresence.ToSql()+
","+
_current.UpdateRequired.ToSql()+
","+
_current.UpdateUpdaterRequired.ToSql()+
","+
_current.User.ToSql()+
");SELECT LAST_INSERT_ID();";
                // ExecuteScalar fits because the batch ends in a SELECT whose single value is the
                // new key.
                cmd.ExecuteScalar((result) =>
                {
                    // Id goes through the property setter, which sets IsDirty; IsDirty is cleared
                    // again below. For example, if the server returns 42, Id and then _original.Id
                    // become 42, and a later save updates WHERE id = 42. A failed read resets
                    // IsProcessing and rethrows, leaving the row Detached for a retry.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // _original takes the values including the key just read, so the next UPDATE
                    // matches the inserted row.
                    _original = _current;
                    // Inserted makes the next SaveAsync send an UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) 
                        callback();
                });
            }
            else
            {
                // Every column is rewritten, changed or not, including id. The WHERE uses
                // _original.Id, so changing Id from 5 to 8 sends SET ...`id`=8... WHERE `id` = 5
                // and moves the row to the new key.
                cmd.CommandText = "UPDATE " + RealTableName + " SET `acces`=" +
_current.Acces.ToSql()+
",`acomba_facture`="+
_current.AcombaFacture.ToSql()+
",`acomba_ft`="+
_current.AcombaFt.ToSql()+
",`acomba_repas`="+
_current.AcombaRepas.ToSql()+
",`bc_id`="+
_current.BcId.ToSql()+
",`connection_string`="+
_current.ConnectionString.ToSql()+
",`data`="+
_current.Data.ToSql()+
",`database_name`="+
_current.DatabaseName.ToSql()+
",`data_step`="+
_current.DataStep.ToSql()+
",`data_total`="+
_current.DataTotal.ToSql()+
",`enfantin_label_data`="+
_current.EnfantinLabelData.ToSql()+
",`error_margin_presence`="+
_current.ErrorMarginPresence.ToSql()+
",`frequence_scan_service`="+
_current.FrequenceScanService.ToSql()+
",`frequence_synchro`="+
_current.FrequenceSynchro.ToSql()+
",`frequence_tableau_scan`="+
_current.FrequenceTableauScan.ToSql()+
",`hosts_tableau`="+
_current.HostsTableau.ToSql()+
",`id`="+
_current.Id.ToSql()+
",`id_serveur`="+
_current.IdServeur.ToSql()+
",`import_database_cfg_id`="+
_current.ImportDatabaseCfgId.ToSql()+
",`ip_publique`="+
_current.IpPublique.ToSql()+
",`last_synchro`="+
_current.LastSynchro.ToSql()+
",`machine_uuid`="+
_current.MachineUuid.ToSql()+
",`must_create_user`="+
_current.MustCreateUser.ToSql()+
",`note`="+
_current.Note.ToSql()+
",`param_synchro`="+
_current.ParamSynchro.ToSql()+
",`password`="+
_current.Password.ToSql()+
",`pause_data`="+
_current.PauseData.ToSql()+
",`presence`="+
_current.Presence.ToSql()+
",`presence_change_delay`="+
_current.PresenceChangeDelay.ToSql()+
",`server`="+
_current.Server.ToSql()+
",`service_debut`="+
_current.ServiceDebut.ToSql()+
",`service_fin`="+
_current.ServiceFin.ToSql()+
",`start_presence`="+
_current.StartPresence.ToSql()+
",`stop_presence`="+
_current.StopPresence.ToSql()+
",`update_required`="+
_current.UpdateRequired.ToSql()+
",`update_updater_required`="+
_current.UpdateUpdaterRequired.ToSql()+
",`user`="+
_current.User.ToSql()+
" WHERE `id` = "+
_original.Id.ToSql()+
"";
                // Copy of the values being sent, taken before the round trip. Afterwards _original
                // matches what the server received rather than edits made while waiting.
                var saved = _current;
                cmd.ExecuteNonQuery((result) =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // A successful update leaves the row Inserted, the state for a row that exists
                    // on the server.
                    RowState = RowState.Inserted;
                
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) 
                        callback();
                });
            }
        }

        /// <summary>
        /// Rechecks every length-limited string column after the base checks; numeric, date and
        /// bool fields get no checks here. Math.Min(int.MaxValue, n) evaluates to n, so the
        /// ConnectionString limit is 1000. A 1001-character value adds one ContentToLong error
        /// formatted with 1000; a 1000-character value adds none. Null strings are skipped.
        /// </summary>
        public override void Validate()
        {
            // Base checks run first. The errors added below are attached to the same property
            // names that the setters clear.
            base.Validate();
            if (ConnectionString != null && ConnectionString.Length > Math.Min(int.MaxValue, 1000))
                AddError("ConnectionString", String.Format(ErrorResources.ContentToLong, 1000));
			
            if (DatabaseName != null && DatabaseName.Length > Math.Min(int.MaxValue, 255))
                AddError("DatabaseName", String.Format(ErrorResources.ContentToLong, 255));
			
            if (EnfantinLabelData != null && EnfantinLabelData.Length > Math.Min(int.MaxValue, 255))
                AddError("EnfantinLabelData", String.Format(ErrorResources.ContentToLong, 255));
			
            if (HostsTableau != null && HostsTableau.Length > Math.Min(int.MaxValue, 255))
                AddError("HostsTableau", String.Format(ErrorResources.ContentToLong, 255));
			
            if (IdServeur != null && IdServeur.Length > Math.Min(int.MaxValue, 255))
                AddError("IdServeur", String.Format(ErrorResources.ContentToLong, 255));
			
            // IpPublique has the tightest limit here, 40 characters.
            if (IpPublique != null && IpPublique.Length > Math.Min(int.MaxValue, 40))
                AddError("IpPublique", String.Format(ErrorResources.ContentToLong, 40));
			
            if (MachineUuid != null && MachineUuid.Length > Math.Min(int.MaxValue, 255))
                AddError("MachineUuid", String.Format(ErrorResources.ContentToLong, 255));
			
            // Note allows up to 16777215 characters, far above the 255 used for most other
            // strings.
            if (Note != null && Note.Length > Math.Min(int.MaxValue, 16777215))
                AddError("Note", String.Format(ErrorResources.ContentToLong, 16777215));
			
            if (ParamSynchro != null && ParamSynchro.Length > Math.Min(int.MaxValue, 255))
                AddError("ParamSynchro", String.Format(ErrorResources.ContentToLong, 255));
			
            if (Password != null && Password.Length > Math.Min(int.MaxValue, 255))
                AddError("Password", String.Format(ErrorResources.ContentToLong, 255));
			
            if (Server != null && Server.Length > Math.Min(int.MaxValue, 255))
                AddError("Server", String.Format(ErrorResources.ContentToLong, 255));
			
            if (StartPresence != null && StartPresence.Length > Math.Min(int.MaxValue, 255))
                AddError("StartPresence", String.Format(ErrorResources.ContentToLong, 255));
			
            if (StopPresence != null && StopPresence.Length > Math.Min(int.MaxValue, 255))
                AddError("StopPresence", String.Format(ErrorResources.ContentToLong, 255));
			
            if (User != null && User.Length > Math.Min(int.MaxValue, 255))
                AddError("User", String.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// AutoGenerateField=false keeps this property out of automatically generated columns and
        /// fields. Properties with a Display Name are shown under that label instead.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int? Acces
        {
            get { return _current.Acces; }
            set {
                // Comparing nullables treats two nulls as equal, so setting null on a null field
                // returns here without marking the row dirty. Each numeric, bool and date property
                // below repeats the same steps: this early return, then the assignment, IsDirty,
                // ClearErrors and OnNotify.
                if (_current.Acces == value)
                    return;
                var prev = _current.Acces;
				_current.Acces = value;
                IsDirty = true;
                // Clearing the errors for this name drops any error earlier attached to Acces;
                // this property has no check of its own to add one back.
                ClearErrors("Acces");
                OnNotify("Acces");
            }
        }

        [Display(Name="Acomba Facture")]
        public bool? AcombaFacture
        {
            get { return _current.AcombaFacture; }
            set {
                if (_current.AcombaFacture == value)
                    return;
                var prev = _current.AcombaFacture;
				_current.AcombaFacture = value;
                IsDirty = true;
                ClearErrors("AcombaFacture");
                OnNotify("AcombaFacture");
            }
        }

        [Display(Name="Acomba Ft")]
        public bool? AcombaFt
        {
            get { return _current.AcombaFt; }
            set {
                if (_current.AcombaFt == value)
                    return;
                var prev = _current.AcombaFt;
				_current.AcombaFt = value;
                IsDirty = true;
                ClearErrors("AcombaFt");
                OnNotify("AcombaFt");
            }
        }

        /// <summary>
        /// The only non-nullable bool, which matches the load reading acomba_repas without a NULL
        /// check. A new record starts with false.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool AcombaRepas
        {
            get { return _current.AcombaRepas; }
            set {
                if (_current.AcombaRepas == value)
                    return;
                var prev = _current.AcombaRepas;
				_current.AcombaRepas = value;
                IsDirty = true;
                ClearErrors("AcombaRepas");
                OnNotify("AcombaRepas");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set {
                if (_current.BcId == value)
                    return;
                var prev = _current.BcId;
				_current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(Name="Chaine de connexion")]
        public string ConnectionString
        {
            get { return _current.ConnectionString; }
            set {
                // null and the empty string count as the same value. Setting "" on a field that
                // holds null, or null on "", returns here, so the row does not become dirty. Any
                // other difference, including a change of case, goes on to the assignment.
                if ((_current.ConnectionString ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.ConnectionString == String.Empty ? null : _current.ConnectionString) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.ConnectionString;
				_current.ConnectionString = value;
                IsDirty = true;
                ClearErrors("ConnectionString");
                // After clearing this field's errors, the setter repeats the Validate length check
                // for just this field. The error list for ConnectionString then reflects only the
                // new value.
                if (ConnectionString != null && ConnectionString.Length > Math.Min(int.MaxValue, 1000))
                    AddError("ConnectionString", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("ConnectionString");
            }
        }

        [Display(Name="Données")]
        public int? Data
        {
            get { return _current.Data; }
            set {
                if (_current.Data == value)
                    return;
                var prev = _current.Data;
				_current.Data = value;
                IsDirty = true;
                ClearErrors("Data");
                OnNotify("Data");
            }
        }

        [Display(Name="Nom de la base de données")]
        public string DatabaseName
        {
            get { return _current.DatabaseName; }
            set {
                if ((_current.DatabaseName ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.DatabaseName == String.Empty ? null : _current.DatabaseName) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.DatabaseName;
				_current.DatabaseName = value;
                IsDirty = true;
                ClearErrors("DatabaseName");
                if (DatabaseName != null && DatabaseName.Length > Math.Min(int.MaxValue, 255))
                    AddError("DatabaseName", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("DatabaseName");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? DataStep
        {
            get { return _current.DataStep; }
            set {
                if (_current.DataStep == value)
                    return;
                var prev = _current.DataStep;
				_current.DataStep = value;
                IsDirty = true;
                ClearErrors("DataStep");
                OnNotify("DataStep");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? DataTotal
        {
            get { return _current.DataTotal; }
            set {
                if (_current.DataTotal == value)
                    return;
                var prev = _current.DataTotal;
				_current.DataTotal = value;
                IsDirty = true;
                ClearErrors("DataTotal");
                OnNotify("DataTotal");
            }
        }

        [Display(AutoGenerateField=false)]
        public string EnfantinLabelData
        {
            get { return _current.EnfantinLabelData; }
            set {
                if ((_current.EnfantinLabelData ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.EnfantinLabelData == String.Empty ? null : _current.EnfantinLabelData) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.EnfantinLabelData;
				_current.EnfantinLabelData = value;
                IsDirty = true;
                ClearErrors("EnfantinLabelData");
                if (EnfantinLabelData != null && EnfantinLabelData.Length > Math.Min(int.MaxValue, 255))
                    AddError("EnfantinLabelData", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("EnfantinLabelData");
            }
        }

        [Display(Name="Marge d'erreur présence")]
        public int? ErrorMarginPresence
        {
            get { return _current.ErrorMarginPresence; }
            set {
                if (_current.ErrorMarginPresence == value)
                    return;
                var prev = _current.ErrorMarginPresence;
				_current.ErrorMarginPresence = value;
                IsDirty = true;
                ClearErrors("ErrorMarginPresence");
                OnNotify("ErrorMarginPresence");
            }
        }

        [Display(Name="Fréquence principale service")]
        public int? FrequenceScanService
        {
            get { return _current.FrequenceScanService; }
            set {
                if (_current.FrequenceScanService == value)
                    return;
                var prev = _current.FrequenceScanService;
				_current.FrequenceScanService = value;
                IsDirty = true;
                ClearErrors("FrequenceScanService");
                OnNotify("FrequenceScanService");
            }
        }

        [Display(Name="Fréquence synchro. données")]
        public int? FrequenceSynchro
        {
            get { return _current.FrequenceSynchro; }
            set {
                if (_current.FrequenceSynchro == value)
                    return;
                var prev = _current.FrequenceSynchro;
				_current.FrequenceSynchro = value;
                IsDirty = true;
                ClearErrors("FrequenceSynchro");
                OnNotify("FrequenceSynchro");
            }
        }

        [Display(Name="Fréquence scan tableau")]
        public int? FrequenceTableauScan
        {
            get { return _current.FrequenceTableauScan; }
            set {
                if (_current.FrequenceTableauScan == value)
                    return;
                var prev = _current.FrequenceTableauScan;
				_current.FrequenceTableauScan = value;
                IsDirty = true;
                ClearErrors("FrequenceTableauScan");
                OnNotify("FrequenceTableauScan");
            }
        }

        [Display(AutoGenerateField=false)]
        public string HostsTableau
        {
            get { return _current.HostsTableau; }
            set {
                if ((_current.HostsTableau ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.HostsTableau == String.Empty ? null : _current.HostsTableau) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.HostsTableau;
				_current.HostsTableau = value;
                IsDirty = true;
                ClearErrors("HostsTableau");
                if (HostsTableau != null && HostsTableau.Length > Math.Min(int.MaxValue, 255))
                    AddError("HostsTableau", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("HostsTableau");
            }
        }

        /// <summary>
        /// Id is the key. DeleteAsync deletes by it, and the INSERT sends it and then reads the
        /// server's value back into it. The UPDATE writes it while matching on _original.Id.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int Id
        {
            get { return _current.Id; }
            set {
                // The setter marks the row dirty like any other field, so changing Id alone is
                // enough for SaveAsync to send an UPDATE.
                if (_current.Id == value)
                    return;
                var prev = _current.Id;
				_current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(Name="Serveur")]
        public string IdServeur
        {
            get { return _current.IdServeur; }
            set {
                if ((_current.IdServeur ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.IdServeur == String.Empty ? null : _current.IdServeur) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.IdServeur;
				_current.IdServeur = value;
                IsDirty = true;
                ClearErrors("IdServeur");
                if (IdServeur != null && IdServeur.Length > Math.Min(int.MaxValue, 255))
                    AddError("IdServeur", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("IdServeur");
            }
        }

        [Display(Name="Schéma d'importation")]
        public int? ImportDatabaseCfgId
        {
            get { return _current.ImportDatabaseCfgId; }
            set {
                if (_current.ImportDatabaseCfgId == value)
                    return;
                var prev = _current.ImportDatabaseCfgId;
				_current.ImportDatabaseCfgId = value;
                IsDirty = true;
                ClearErrors("ImportDatabaseCfgId");
                OnNotify("ImportDatabaseCfgId");
            }
        }

        [Display(AutoGenerateField=false)]
        public string IpPublique
        {
            get { return _current.IpPublique; }
            set {
                if ((_current.IpPublique ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.IpPublique == String.Empty ? null : _current.IpPublique) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.IpPublique;
				_current.IpPublique = value;
                IsDirty = true;
                ClearErrors("IpPublique");
                if (IpPublique != null && IpPublique.Length > Math.Min(int.MaxValue, 40))
                    AddError("IpPublique", String.Format(ErrorResources.ContentToLong, 40));
                OnNotify("IpPublique");
            }
        }

        [Display(Name="Dernière mise à jour")]
        public DateTime? LastSynchro
        {
            get { return _current.LastSynchro; }
            set {
                if (_current.LastSynchro == value)
                    return;
                var prev = _current.LastSynchro;
				_current.LastSynchro = value;
                IsDirty = true;
                ClearErrors("LastSynchro");
                OnNotify("LastSynchro");
            }
        }

        [Display(AutoGenerateField=false)]
        public string MachineUuid
        {
            get { return _current.MachineUuid; }
            set {
                if ((_current.MachineUuid ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.MachineUuid == String.Empty ? null : _current.MachineUuid) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.MachineUuid;
				_current.MachineUuid = value;
                IsDirty = true;
                ClearErrors("MachineUuid");
                if (MachineUuid != null && MachineUuid.Length > Math.Min(int.MaxValue, 255))
                    AddError("MachineUuid", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("MachineUuid");
            }
        }

        [Display(Name="Création utilisateur")]
        public int? MustCreateUser
        {
            get { return _current.MustCreateUser; }
            set {
                if (_current.MustCreateUser == value)
                    return;
                var prev = _current.MustCreateUser;
				_current.MustCreateUser = value;
                IsDirty = true;
                ClearErrors("MustCreateUser");
                OnNotify("MustCreateUser");
            }
        }

        [Display(AutoGenerateField=false)]
        public string Note
        {
            get { return _current.Note; }
            set {
                if ((_current.Note ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.Note == String.Empty ? null : _current.Note) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.Note;
				_current.Note = value;
                IsDirty = true;
                ClearErrors("Note");
                if (Note != null && Note.Length > Math.Min(int.MaxValue, 16777215))
                    AddError("Note", String.Format(ErrorResources.ContentToLong, 16777215));
                OnNotify("Note");
            }
        }

        [Display(Name="Paramètre synchro")]
        public string ParamSynchro
        {
            get { return _current.ParamSynchro; }
            set {
                if ((_current.ParamSynchro ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.ParamSynchro == String.Empty ? null : _current.ParamSynchro) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.ParamSynchro;
				_current.ParamSynchro = value;
                IsDirty = true;
                ClearErrors("ParamSynchro");
                if (ParamSynchro != null && ParamSynchro.Length > Math.Min(int.MaxValue, 255))
                    AddError("ParamSynchro", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ParamSynchro");
            }
        }

        /// <summary>
        /// Like the other string columns, this is loaded with GetString, saved through ToSql and
        /// limited to 255 characters.
        /// </summary>
        [Display(Name="Mot de passe")]
        public string Password
        {
            get { return _current.Password; }
            set {
                if ((_current.Password ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.Password == String.Empty ? null : _current.Password) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.Password;
				_current.Password = value;
                IsDirty = true;
                ClearErrors("Password");
                if (Password != null && Password.Length > Math.Min(int.MaxValue, 255))
                    AddError("Password", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Password");
            }
        }

        [Display(Name="Pause données")]
        public int? PauseData
        {
            get { return _current.PauseData; }
            set {
                if (_current.PauseData == value)
                    return;
                var prev = _current.PauseData;
				_current.PauseData = value;
                IsDirty = true;
                ClearErrors("PauseData");
                OnNotify("PauseData");
            }
        }

        [Display(Name="Présence")]
        public int? Presence
        {
            get { return _current.Presence; }
            set {
                if (_current.Presence == value)
                    return;
                var prev = _current.Presence;
				_current.Presence = value;
                IsDirty = true;
                ClearErrors("Presence");
                OnNotify("Presence");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceChangeDelay
        {
            get { return _current.PresenceChangeDelay; }
            set {
                if (_current.PresenceChangeDelay == value)
                    return;
                var prev = _current.PresenceChangeDelay;
				_current.PresenceChangeDelay = value;
                IsDirty = true;
                ClearErrors("PresenceChangeDelay");
                OnNotify("PresenceChangeDelay");
            }
        }

        [Display(Name="Serveur")]
        public string Server
        {
            get { return _current.Server; }
            set {
                if ((_current.Server ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.Server == String.Empty ? null : _current.Server) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.Server;
				_current.Server = value;
                IsDirty = true;
                ClearErrors("Server");
                if (Server != null && Server.Length > Math.Min(int.MaxValue, 255))
                    AddError("Server", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Server");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? ServiceDebut
        {
            get { return _current.ServiceDebut; }
            set {
                if (_current.ServiceDebut == value)
                    return;
                var prev = _current.ServiceDebut;
				_current.ServiceDebut = value;
                IsDirty = true;
                ClearErrors("ServiceDebut");
                OnNotify("ServiceDebut");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? ServiceFin
        {
            get { return _current.ServiceFin; }
            set {
                if (_current.ServiceFin == value)
                    return;
                var prev = _current.ServiceFin;
				_current.ServiceFin = value;
                IsDirty = true;
                ClearErrors("ServiceFin");
                OnNotify("ServiceFin");
            }
        }

        [Display(AutoGenerateField=false)]
        public string StartPresence
        {
            get { return _current.StartPresence; }
            set {
                if ((_current.StartPresence ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.StartPresence == String.Empty ? null : _current.StartPresence) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.StartPresence;
				_current.StartPresence = value;
                IsDirty = true;
                ClearErrors("StartPresence");
                if (StartPresence != null && StartPresence.Length > Math.Min(int.MaxValue, 255))
                    AddError("StartPresence", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("StartPresence");
            }
        }

        [Display(AutoGenerateField=false)]
        public string StopPresence
        {
            get { return _current.StopPresence; }
            set {
                if ((_current.StopPresence ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.StopPresence == String.Empty ? null : _current.StopPresence) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.StopPresence;
				_current.StopPresence = value;
                IsDirty = true;
                ClearErrors("StopPresence");
                if (StopPresence != null && StopPresence.Length > Math.Min(int.MaxValue, 255))
                    AddError("StopPresence", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("StopPresence");
            }
        }

        [Display(Name="MAJ requise")]
        public int? UpdateRequired
        {
            get { return _current.UpdateRequired; }
            set {
                if (_current.UpdateRequired == value)
                    return;
                var prev = _current.UpdateRequired;
				_current.UpdateRequired = value;
                IsDirty = true;
                ClearErrors("UpdateRequired");
                OnNotify("UpdateRequired");
            }
        }

        [Display(Name="MAJ updater requise")]
        public int? UpdateUpdaterRequired
        {
            get { return _current.UpdateUpdaterRequired; }
            set {
                if (_current.UpdateUpdaterRequired == value)
                    return;
                var prev = _current.UpdateUpdaterRequired;
				_current.UpdateUpdaterRequired = value;
                IsDirty = true;
                ClearErrors("UpdateUpdaterRequired");
                OnNotify("UpdateUpdaterRequired");
            }
        }

        [Display(Name="Utilisateur")]
        public string User
        {
            get { return _current.User; }
            set {
                if ((_current.User ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.User == String.Empty ? null : _current.User) == (value == String.Empty ? null : value))
                    return;
                var prev = _current.User;
				_current.User = value;
                IsDirty = true;
                ClearErrors("User");
                if (User != null && User.Length > Math.Min(int.MaxValue, 255))
                    AddError("User", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("User");
            }
        }

        /// <summary>
        /// Loads the rows whose bc_id equals bc. Only the Sql part is set, so the columns stay
        /// those of SelectClause and no extra column is read. For bc = 3 the text ends with " FROM
        /// bc_remote_access t WHERE bc_id = " followed by 3 as ToSql renders it.
        /// </summary>
        public static void LoadAsync(int bc, Action<List<BcRemoteAccessRow>> callback)
        {
            var rowLoader = new RowLoader<BcRemoteAccessRow>()
            {
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }
        

        /// <summary>
        /// Loads the rows of bc whose data column is 1. Each row gets an Ordre taken from a
        /// matching bc_remote_access_database row, and the list is sorted by that row's id.
        /// </summary>
        public static void LoadDataAsync(int bc, Action<List<BcRemoteAccessRow>> callback)
        {
            // The Sql text starts with a comma, so after SelectClause it adds a 38th column at
            // ordinal 37 (FieldCount) before its own FROM. Only joined rows carrying the
            // import_database_cfg_id fixed in the join condition match. The left outer join keeps
            // rows with no match, and COALESCE turns their missing D.ID into 0, so such rows get
            // Ordre 0.
            var rowLoader = new RowLoader<BcRemoteAccessRow>()
            {
                Sql = ", IntToInt11(COALESCE(D.ID,0)) " +
					"FROM " + TableName + " " +
					"left outer join bc_remote_access_database d on d.bc_remote_access_id = t.id and d.import_database_cfg_id = 14 " +
					"WHERE data = 1 and bc_id = " + bc.ToSql() + " order by d.id"
	            ,
                Selector = LoadCalc
            };
            LoadAsync(callback, rowLoader);
        }

		/// <summary>
		/// Selector for LoadDataAsync: it reads the extra column at ordinal FieldCount (37), the
		/// first after the SelectClause columns, into Ordre. It only fits queries that append that
		/// column, as the one in LoadDataAsync does.
		/// </summary>
		public static void LoadCalc(WebReader r, BcRemoteAccessRow row)
		{
			row.Ordre = r.GetInt32(FieldCount, 0);
		}
		
		/// <summary>
		/// Ordre is computed at load time and never stored: it is not in SelectClause, the INSERT
		/// or the UPDATE. Its setter neither sets IsDirty nor runs validation, so changing only
		/// Ordre makes SaveAsync skip the write. Rows from the plain LoadAsync keep 0.
		/// </summary>
		public int Ordre
		{
			get { return _current.Ordre; }
			set
			{
				if (_current.Ordre == value)
					return;
				_current.Ordre = value;
				OnNotify("Ordre");
			}
		}

        /// <summary>
        /// Holds one row's column values. Because it is a struct, each assignment between _current,
        /// _original and _backup copies all fields, so those snapshots never share updates. Strings
        /// are shared references but immutable, so sharing them does not let one snapshot change
        /// another.
        /// </summary>
        private struct BcRemoteAccessRecord
        {
            public int? Acces;
            public bool? AcombaFacture;
            public bool? AcombaFt;
            public bool AcombaRepas;
            public int? BcId;
            public string ConnectionString;
            public int? Data;
            public string DatabaseName;
            public int? DataStep;
            public int? DataTotal;
            public string EnfantinLabelData;
            public int? ErrorMarginPresence;
            public int? FrequenceScanService;
            public int? FrequenceSynchro;
            public int? FrequenceTableauScan;
            public string HostsTableau;
            public int Id;
            public string IdServeur;
            public int? ImportDatabaseCfgId;
            public string IpPublique;
            public DateTime? LastSynchro;
            public string MachineUuid;
            public int? MustCreateUser;
            public string Note;
            public string ParamSynchro;
            public string Password;
            public int? PauseData;
            public int? Presence;
            public int? PresenceChangeDelay;
            public string Server;
            public DateTime? ServiceDebut;
            public DateTime? ServiceFin;
            public string StartPresence;
            public string StopPresence;
            public int? UpdateRequired;
            public int? UpdateUpdaterRequired;
            public string User;
            /// <summary>
            /// The only field with no table column behind it; LoadCalc fills it.
            /// </summary>
            public int Ordre;
        }
	
    }
}
