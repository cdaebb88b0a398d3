/*
 * Maps rows of the bc_remote_access_version table to editable objects. Property setters write into
 * the private _current record, mark the row dirty and re-check the Version length. LoadAsync
 * builds a SELECT, turns each result row into a record and posts the finished list to the UI
 * dispatcher. SaveAsync sends an INSERT for a detached row or an UPDATE keyed on _original.Id, and
 * DeleteAsync deletes by the current Id. IsProcessing is set while a save or delete is running, so
 * a second call made meanwhile returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class BcRemoteAccessVersionRow : Row, IEditableObject
    {
        public const int FieldCount = 4;

        /// <summary>
        /// The column order here fixes the reader ordinals used in LoadAsync: 0 is
        /// bc_remote_access_id, 1 date_installation, 2 id, 3 version, matching FieldCount 4.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_remote_access_id,t.date_installation,t.id,t.version";

        /// <summary>
        /// A struct, so assigning it to _backup, _original or a local copies all four fields, and
        /// later setter writes to _current leave those snapshots unchanged.
        /// </summary>
        private struct BcRemoteAccessVersionRecord
        {
            public int? BcRemoteAccessId;

            public DateTime? DateInstallation;

            public int Id;

            public string Version;
        }


        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open, which is what
        /// BeginEdit and CancelEdit test.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        /// <summary>
        /// The alias t is required because SelectClause prefixes every column with t.;
        /// RealTableName carries no alias and is used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "bc_remote_access_version" + " t";
 
        public static string RealTableName = "bc_remote_access_version";

        private BcRemoteAccessVersionRecord _current;
        /// <summary>
        /// Values as last loaded or saved; the UPDATE in SaveAsync finds the stored row through
        /// _original.Id, so a changed Id still targets the old row.
        /// </summary>
        private BcRemoteAccessVersionRecord _original;
 
        [Display(AutoGenerateField = false)]
        public int? BcRemoteAccessId
        {
            get
            {
                return _current.BcRemoteAccessId;
            }
            set
            {
                // Assigning an equal value returns early, so IsDirty and notifications stay
                // untouched; for the nullable int, null equals null here.
                if (_current.BcRemoteAccessId == value)
                {
                    return;
                }
                var oldValue = _current.BcRemoteAccessId;
                _current.BcRemoteAccessId = value;
                IsDirty = true;
                ClearErrors("BcRemoteAccessId");
                OnNotify("BcRemoteAccessId");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateInstallation
        {
            get
            {
                return _current.DateInstallation;
            }
            set
            {
                if (_current.DateInstallation == value)
                {
                    return;
                }
                var oldValue = _current.DateInstallation;
                _current.DateInstallation = value;
                IsDirty = true;
                ClearErrors("DateInstallation");
                OnNotify("DateInstallation");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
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
        public string Version
        {
            get
            {
                return _current.Version;
            }
            set
            {
                // Null and "" compare as equal, so replacing one with the other does not mark the
                // row dirty.
                if ((_current.Version ?? "") == (value ?? "")) return;
                if (string.IsNullOrEmpty(_current.Version) && string.IsNullOrEmpty(value)) return;
                var oldValue = _current.Version;
                _current.Version = value;
                IsDirty = true;
                ClearErrors("Version");
                // Errors are cleared first and then re-added, so the list reflects only the new
                // value; a 46-character string gets ContentToLong formatted with 45, the same
                // limit Validate applies.
                if (Version != null) {
                    if (Version.Length > 45) AddError("Version", string.Format(ErrorResources.ContentToLong, 45));
                }
                OnNotify("Version");
            }
        }


        /// <summary>
        /// Only the FROM and WHERE text is set, so the general LoadAsync supplies SelectClause and
        /// returns every version of one remote access.
        /// </summary>
        public static void LoadAsync(int bcRemoteAccessId, Action<List<BcRemoteAccessVersionRow>> callback)
        {
            var rowLoader = new RowLoader<BcRemoteAccessVersionRow>();
            rowLoader.Sql = " FROM " + TableName
                + " WHERE bc_remote_access_id = " + bcRemoteAccessId.ToSql();

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Selects the versions of all remote accesses whose bc_id matches, through a subquery on
        /// bc_remote_access.
        /// </summary>
        public static void LoadBcAsync(int bc_id, Action<List<BcRemoteAccessVersionRow>> callback)
        {
            var rowLoader = new RowLoader<BcRemoteAccessVersionRow>();
            rowLoader.Sql = " FROM " + TableName
                + " WHERE bc_remote_access_id IN (SELECT id FROM bc_remote_access WHERE bc_id = " + bc_id.ToSql() + ");";

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Validating at construction sets the error state before any property is assigned; with
        /// Version null no Version error is added.
        /// </summary>
        public BcRemoteAccessVersionRow()
        {
            Validate();
        }

        /// <summary>
        /// Repeated calls keep the first snapshot, so CancelEdit rolls back to the state before the
        /// first BeginEdit.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and the dirty flag, re-validates because the errors were set
        /// against the edited values, then notifies with an empty property name instead of once per
        /// field.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (BcRemoteAccessVersionRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Deletes by the current Id; once the server result is read the row becomes Deleted and no
        /// longer dirty, so a later SaveAsync only invokes its callback.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var cmd = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
	     	cmd.ExecuteNonQuery(result =>
            {
		        // If reading the result throws, IsProcessing is reset before rethrowing, so the
		        // row can accept another save or delete.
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
        /// Drops the snapshot and keeps both the edits and the dirty flag.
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
        /// Example: a loader with Select "", Distinct true and Sql empty yields "SELECT DISTINCT
        /// t.bc_remote_access_id,t.date_installation,t.id,t.version FROM bc_remote_access_version
        /// t".
        /// </summary>
        public static void LoadAsync(Action<List<BcRemoteAccessVersionRow>> callback, RowLoader<BcRemoteAccessVersionRow> rowLoader = null)
        {
            string select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", (rowLoader == null || !rowLoader.Distinct) ? "SELECT" : "SELECT DISTINCT");
            var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            var cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            cmd.ExecuteReader(result =>
            {
                var list = new List<BcRemoteAccessVersionRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Rows read from the database are marked Inserted, so a later SaveAsync
                        // issues an UPDATE rather than an INSERT.
                        var rowAdded = new BcRemoteAccessVersionRow
                        {
                            RowState = RowState.Inserted,
                            _current = new BcRemoteAccessVersionRecord
                            {
                                BcRemoteAccessId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
                                DateInstallation = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),
                                Id = reader.GetInt32(2),
                                Version = reader.IsDbNull(3) ? null : reader.GetString(3)
                            }
                        };
                        // The caller's Selector can read further columns beyond the standard four
                        // into the new row.
                        if (selector != null) selector(reader, rowAdded);
                        rowAdded.Validate();
                        // Cleared after the selector and Validate, so property writes made by the
                        // selector do not leave a freshly loaded row dirty; _original is
                        // snapshotted afterwards and includes them.
                        rowAdded.IsDirty = false;
                        rowAdded._original = rowAdded._current;
                        list.Add(rowAdded);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// While processing it returns without calling back; a clean or deleted row calls the
        /// callback at once without touching the server.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            if (!IsDirty)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            IsProcessing = true;
            var cmd = new WebCommand();
            // A detached row is inserted and the generated key comes back from LAST_INSERT_ID in
            // the same command.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_remote_access_id`,`date_installation`,`id`,`version`) VALUES ("
                    + _current.BcRemoteAccessId.ToSql() + "," + _current.DateInstallation.ToSql() + "," + _current.Id.ToSql()
                     +"," + _current.Version.ToSql() +");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                {
                    // Setting Id through the property marks the row dirty and notifies; the flag
                    // is cleared again a few lines down.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
                return;
            }
            cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_remote_access_id`=" + _current.BcRemoteAccessId.ToSql() + ",`date_installation`=" + _current.DateInstallation.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`version`=" + _current.Version.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
            // The values actually sent are copied before the asynchronous call, so _original
            // records them even if properties change while the UPDATE runs.
            var saved = _current;
            cmd.ExecuteNonQuery(result =>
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

        /// <summary>
        /// Repeats the Version length rule from the setter so a row built without setters, as in
        /// LoadAsync, gets the same errors.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (Version != null) {
                if (Version.Length > 45) AddError("Version", string.Format(ErrorResources.ContentToLong, 45));
            }
        }
    }
}
