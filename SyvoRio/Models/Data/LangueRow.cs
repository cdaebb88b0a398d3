/*
 * Maps rows of the langue table to editable objects, keeping the live values in a private struct
 * plus copies of it for cancelling edits and for the stored state. LoadAsync builds a SELECT,
 * reads each record into a row marked Inserted and clean, and hands the list back through the UI
 * dispatcher. SaveAsync chooses INSERT for Detached rows and UPDATE otherwise, and DeleteAsync
 * issues a DELETE. Both set IsProcessing for the duration, so a second call while a command is
 * pending returns without doing anything. Property setters mark the row dirty, recheck their own
 * length rule and raise a change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
namespace SyvoRio.Models.Data {
    public class LangueRow : Row, IEditableObject {
        public const int FieldCount = 4;
        public const string SelectClause = "SELECT t.bc_id,t.description,t.ID,t.import_key";
        /// <summary>
        /// Boxed copy of the record taken by BeginEdit. A non-null value means an edit session is
        /// open.
        /// </summary>
        object _backup;
        bool _backupIsDirty;
        /// <summary>
        /// Because LangueRecord is a struct, assigning it to _backup or _original copies the
        /// values, so later setter changes never alter those snapshots.
        /// </summary>
        LangueRecord _current;
        /// <summary>
        /// Values as last loaded or saved. The UPDATE's WHERE clause uses _original.ID, so a row
        /// whose ID was edited still targets its stored record.
        /// </summary>
        LangueRecord _original;
        /// <summary>
        /// TableName carries the alias t used by SelectClause. RealTableName has no alias and is
        /// used for INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName; 
        public static string RealTableName; 
        static LangueRow() {
            TableName = "langue t";
            RealTableName = "langue";
        }
        public LangueRow() {
            
            Validate();
            
        }
        public void BeginEdit() {
            // A second BeginEdit inside an open session keeps the first snapshot, so CancelEdit
            // rolls back to where the outer edit began.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        public void CancelEdit() {
            if (_backup == null)
                return;
            // Restores every field at once and restores the dirty flag saved at BeginEdit, then
            // revalidates because errors may belong to the discarded values.
            _current = ((LangueRecord)_backup);
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // The empty name stands for every property, since all of them may have changed.
            OnNotify("");
        }
        public void DeleteAsync(System.Action callback) {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand { CommandText = 
                  "DELETE FROM " + RealTableName
                + " WHERE `ID` = " + _current.ID.ToSql()
            };
            command.ExecuteNonQuery(result => {
                // If reading the result throws, IsProcessing is cleared before rethrowing so the
                // row does not stay locked against further saves or deletes.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }
        public void EndEdit() {
            // Keeps the edited values and leaves IsDirty as it is, so the row still needs
            // SaveAsync to persist them.
            _backup = null;
        }
        protected override void OnBeginEdit() {
        }
        void OnRowChanged() {
            if (RowChanged != null)
                RowChanged(this);
        }
        public static void LoadAsync(Action<List<LangueRow>> callback, RowLoader<LangueRow> rowLoader = null) {
            // A custom Select must keep bc_id, description, ID and import_key as its first four
            // columns in that order, because the reader below reads them by ordinals 0 to 3.
            var sql = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            // With Distinct set, "SELECT t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...".
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A custom Sql replaces the whole FROM part, so it must supply its own FROM clause.
            var selectClause = sql + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            var command = new WebCommand { CommandText = selectClause, IsSynchronizedWithDispatcher=false };
            command.ExecuteReader(result => {
                var list = new List<LangueRow>();
                using (var reader = result.ReadResult()) {

                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        var row = new LangueRow();
                        // Inserted marks the row as already stored, so a later SaveAsync issues
                        // UPDATE rather than INSERT.
                        row.RowState = RowState.Inserted;
                        row._current = new LangueRecord {
                            BcId = reader.IsDbNull(0) ? new int?() : reader.GetInt32(0),
                            Description = reader.IsDbNull(1) ? null : reader.GetString(1),
                            ID = reader.GetInt32(2),
                            ImportKey = reader.IsDbNull(3) ? null : reader.GetString(3),

                        };
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        // The selector may set properties, which marks the row dirty. Clearing the
                        // flag and taking _original afterwards makes the loaded state the clean
                        // baseline.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // The reader callback is not synchronized with the dispatcher, so the result is
                // posted to the UI dispatcher before calling back.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        public void SaveAsync(System.Action callback) {
            if (IsProcessing) return;
            // Clean rows and deleted rows send no command, but the callback still runs.
            if (!IsDirty) {
                if (callback != null)
                    callback();
            } else if (RowState == RowState.Deleted) {
                if (callback != null)
                    callback();
            } else {
                IsProcessing = true;
                var command = new WebCommand();
                if (RowState == RowState.Detached) {
                    command.CommandText =
                          "INSERT INTO " + RealTableName
                        + " (`bc_id`,`description`,`ID`,`import_key`) VALUES ("
                        + _current.BcId.ToSql()
                        + "," + _current.Description.ToSql()
                        + "," + _current.ID.ToSql()
                        + "," + _current.ImportKey.ToSql()
                        + ");SELECT LAST_INSERT_ID();"
                    ;
                    command.ExecuteScalar(result => {
                        // Setting ID through the property updates _current to the generated key.
                        // _original is copied after this, so it includes the new ID.
                        try { ID = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                } else {
                    command.CommandText =
                          "UPDATE " + RealTableName
                        + " SET `bc_id`=" + _current.BcId.ToSql()
                        + ",`description`=" + _current.Description.ToSql()
                        + ",`ID`=" + _current.ID.ToSql()
                        + ",`import_key`=" + _current.ImportKey.ToSql()
                        + " WHERE `ID` = " + _original.ID.ToSql()
                    ;
                    // Captures the values actually written, so edits made while the command runs
                    // are not taken as the saved baseline.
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
        }
        public override void Validate() {
            base.Validate();
            // Math.Min(int.MaxValue, 45) is 45, so a 46-character description adds a ContentToLong
            // error.
            if(Description != null && Description.Length > Math.Min(int.MaxValue, 45)) AddError("Description", string.Format(ErrorResources.ContentToLong, 45));
            if(ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 45)) AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 45));
        }
        [Display(AutoGenerateField=false)]
        public int? BcId {
            get {
                return _current.BcId;
            }
            set {
                if (_current.BcId == value) return;
                int? oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        [Display(AutoGenerateField=false)]
        public string Description {
            get {
                return _current.Description;
            }
            set {
                // Null and empty string count as equal. Setting "" on a null description returns
                // here without marking the row dirty.
                if ((_current.Description??"") == (value??"")) return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                string oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Only this field's error is cleared and rechecked, so errors on other properties
                // are left unchanged.
                if(Description != null && Description.Length > Math.Min(int.MaxValue, 45)) AddError("Description", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Description");
            }
        }
        [Display(AutoGenerateField=false)]
        public int ID {
            get {
                return _current.ID;
            }
            set {
                if (_current.ID == value) return;
                int oldValue = _current.ID;
                _current.ID = value;
                IsDirty = true;
                ClearErrors("ID");
                OnNotify("ID");
            }
        }
        [Display(AutoGenerateField=false)]
        public string ImportKey {
            get {
                return _current.ImportKey;
            }
            set {
                if ((_current.ImportKey??"") == (value??"")) return;
                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
                    return;
                string oldValue = _current.ImportKey;
                _current.ImportKey = value;
                IsDirty = true;
                ClearErrors("ImportKey");
                if(ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 45)) AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("ImportKey");
            }
        }
        public static void LoadAsync(int bc_id, System.Action<List<LangueRow>> callback) {
            // For example, bc_id 3 replaces the default FROM with " FROM langue t WHERE bc_id = "
            // followed by 3.ToSql(), keeping the default column list.
            var rowLoader = new RowLoader<LangueRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() };
            LoadAsync(callback, rowLoader);
        }
        private struct LangueRecord {
            public int? BcId;
            public string Description;
            public int ID;
            public string ImportKey;
        }
    }
}
