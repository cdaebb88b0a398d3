/*
 * Wraps one row of the appel_raison table for editing and saving through asynchronous web
 * commands. The field values live in a private struct, so each assignment copies it: _current
 * holds the edits, _original holds the last loaded or saved state, and _backup holds a boxed copy
 * taken by BeginEdit. LoadAsync builds rows from a reader and marks them as persisted. SaveAsync
 * then sends either an INSERT for a detached row or an UPDATE keyed on the original id.
 * DeleteAsync removes the row by its current id, and IsProcessing blocks a second request while
 * one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows;

using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data {
    // Row wrapper for table appel_raison.
    public class AppelRaisonRow : Row, IEditableObject {

        // private current values
        private AppelRaisonRecord _current;
        /// <summary>
        /// Snapshot of the values last read or written. UPDATE uses its Id in the WHERE clause, so
        /// a row whose Id was changed is still found under its old key.
        /// </summary>
        private AppelRaisonRecord _original;
        /// <summary>
        /// Held as object, so it stores a boxed copy of the struct. A null value means no edit is
        /// open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        public const int FieldCount = 3;
        /// <summary>
        /// The column order here fixes the reader indexes used in LoadAsync: bc_id is 0,
        /// description is 1 and id is 2.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id";
        public static string TableName;
        public static string RealTableName;

        // constructor
        static AppelRaisonRow() {
            // The alias t matches the t. prefixes in SelectClause. INSERT, UPDATE and DELETE use
            // RealTableName, which has no alias.
            TableName = "appel_raison t";
            RealTableName = "appel_raison";
        }
        public AppelRaisonRow()
            : base() {
            // Runs validation on the empty record, so a new row starts with its error state
            // computed.
            Validate();
        }
        // Starts an edit transaction.
        public void BeginEdit() {
            // A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot rather than
            // overwriting it.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            this.OnBeginEdit();
        }

        // Cancels an edit transaction.
        public void CancelEdit() {
            if(_backup == null)
                return;
            // Unboxing gives back the values from BeginEdit, dropping every setter change made
            // since.
            _current = (AppelRaisonRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // The empty property name notifies that every property may have changed.
            this.OnNotify("");
        }
        public void DeleteAsync(Action callback) {
            if (this.IsProcessing)
                return;
            this.IsProcessing = true;
            var cmd = new WebCommand {
                CommandText =
                    "DELETE FROM " + AppelRaisonRow.RealTableName +
                    " WHERE `id` = " + _current.Id.ToSql()
            };
            cmd.ExecuteNonQuery((result) => {
                // If reading the result throws, IsProcessing is cleared before rethrowing so the
                // row can try again.
                int k; try { k = result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                this.RowState = RowState.Deleted;
                this.IsProcessing = false;
                this.IsDirty = false;
                if(callback != null)
                    callback();
            });
        }

        // Ends an edit transaction.
        public void EndEdit() {
            // Keeps the edited values and only discards the snapshot, so a later CancelEdit does
            // nothing.
            _backup = null;
        }
        protected override void OnBeginEdit() {
        }
        private void OnRowChanged() {
            if (this.RowChanged != null) this.RowChanged(this);
        }

        // asynchronously loads data from database using the specified loader
        public static void LoadAsync(Action<List<AppelRaisonRow>> callback, RowLoader<AppelRaisonRow> rowLoader = null) {
            // An empty loader Select falls back to the default column list.
            string select = (rowLoader == null || rowLoader.Select == "") ? AppelRaisonRow.SelectClause : rowLoader.Select;
            // With Distinct, the SELECT keyword becomes SELECT DISTINCT.
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader Sql replaces the whole FROM part and anything after it. Without one, the
            // query reads the full aliased table.
            string sql = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand {
              CommandText = sql,
              IsSynchronizedWithDispatcher = false
            };

            cmd.ExecuteReader((result) => {
                var reader = result.ReadResult();
                List<AppelRaisonRow> list = new List<AppelRaisonRow>();
                try {
                    // Optional hook that can read extra columns into the item after the standard
                    // fields are set.
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        var item = new AppelRaisonRow();
                        // Inserted marks a row that already exists in the database, so SaveAsync
                        // will UPDATE it rather than INSERT.
                        item.RowState = RowState.Inserted;
                        item._current = new AppelRaisonRecord {
                            BcId = reader.IsDbNull(0) ? (Int32?)null : reader.GetInt32(0),
                            Description = reader.IsDbNull(1) ? (String)null : reader.GetString(1),
                            Id = reader.GetInt32(2)
                        };
                        if (selector != null)
                            selector(reader, item);
                        item.Validate();
                        // Cleared after the selector runs, so values it set do not count as
                        // unsaved edits.
                        item.IsDirty = false;
                        item._original = item._current;
                        list.Add(item);
                    }
                }
                finally {
                    if (reader != null)
                        reader.Dispose();
                }
                // The command does not sync with the dispatcher, so the callback is posted to the
                // UI thread here.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        public static void LoadAsync(Int32 bc_id, Action<List<AppelRaisonRow>> callback) {
            // For example, LoadAsync(5, cb) runs SelectClause + " FROM appel_raison t WHERE bc_id
            // = " followed by the ToSql form of 5.
            var rowLoader = new RowLoader<AppelRaisonRow> {
                Sql = " FROM " + AppelRaisonRow.TableName + 
                    " WHERE bc_id = " + bc_id.ToSql()
            };
            AppelRaisonRow.LoadAsync(callback, rowLoader);
        }

        // Saves changes.
        public void SaveAsync(Action callback) {
            if (this.IsProcessing)
                return;
            // A clean row skips the round trip but still runs the callback.
            if(!this.IsDirty) {
                if(callback != null)
                    callback();
                return;
            }
            if (this.RowState == RowState.Deleted) {
                if(callback != null)
                    callback();
                return;
            }
            this.IsProcessing = true;
            var cmd = new WebCommand();
            if (this.RowState == RowState.Detached) {
                // The trailing SELECT LAST_INSERT_ID() makes the scalar result the key the
                // database assigned.
                cmd.CommandText =
                    "INSERT INTO " + AppelRaisonRow.RealTableName + " (`bc_id`,`description`,`id`) VALUES (" +
                        _current.BcId.ToSql() + "," +
                        _current.Description.ToSql() + "," +
                        _current.Id.ToSql() + ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar((result) => {
                    object k; try { k = result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    // Going through the Id setter marks the row dirty, and IsDirty is cleared
                    // again a few lines below.
                    this.Id = Convert.ToInt32(k);
                    _original = _current;
                    this.RowState = RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if(callback != null)
                        callback();
                });
            }
            else {
                cmd.CommandText =
                    "UPDATE " + AppelRaisonRow.RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Copies the values being sent, so edits made while the request is in flight do
                // not become the new original.
                var saved = _current;
                cmd.ExecuteNonQuery((result) => {
                    int k; try { k = result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    _original = saved;
                    this.RowState = RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if(callback != null)
                        callback();
                });
            }
        }

        // Validates current values.
        public override void Validate() {
            base.Validate();
                // Description is limited to 100 characters, and the limit is passed into the
                // resource message.
                if (this.Description != null && this.Description.Length > 100) this.AddError("Description", String.Format(ErrorResources.ContentToLong, 100));
        }
        // BcId
        [Display(AutoGenerateField = false)]
        public Int32? BcId {
            get {
                return _current.BcId;
            }
            set {
                if(_current.BcId == value)
                    return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                this.ClearErrors("BcId");
                this.OnNotify("BcId");
            }
        }

        // Description
        [Display(AutoGenerateField = false)]
        public String Description {
            get {
                return _current.Description;
            }
            set {
                // Null and the empty string count as the same value, so switching between them
                // neither dirties the row nor raises a notification.
                if((_current.Description == null ? "" : _current.Description) == (value == null ? "" : value))
                    return;
                if((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                this.ClearErrors("Description");
            // Unlike the other setters, this one checks the length again at once instead of
            // waiting for Validate.
            if (this.Description != null && Description.Length > 100) this.AddError("Description", String.Format(ErrorResources.ContentToLong, 100));
                this.OnNotify("Description");
            }
        }

        // Id
        [Display(AutoGenerateField = false)]
        public Int32 Id {
            get {
                return _current.Id;
            }
            set {
                if(_current.Id == value)
                    return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                this.ClearErrors("Id");
                this.OnNotify("Id");
            }
        }
        // current record
        private struct AppelRaisonRecord {
            public Int32? BcId;
            public String Description;
            public Int32 Id;
        }
    }
}
