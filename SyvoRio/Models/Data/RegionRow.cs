/*
 * Holds one row of the region table as an editable, self-validating object and moves it to and
 * from the database as SQL text sent through WebCommand. Field values live in a private
 * RegionRecord struct, and because it is a value type, copying it into _backup, _original or a
 * local takes a snapshot that later edits cannot reach. LoadAsync builds rows in state Inserted
 * with _original matching _current. Property setters mark the row dirty and recheck length rules.
 * SaveAsync sends an INSERT for Detached rows and otherwise an UPDATE keyed by _original.Id, and
 * BeginEdit, CancelEdit and EndEdit roll edits back over the same snapshots.
 */
namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel.DataAnnotations;
    using SyvoRio.Helpers;

    public class RegionRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the number of columns in SelectClause, and the ordinals 0 to 3 read in LoadAsync
        /// follow the same column order.
        /// </summary>
        public const int FieldCount = 4;
        /// <summary>
        /// A replacement Select given through a RowLoader must keep these four columns first and in
        /// this order, because LoadAsync reads them by position.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.import_key";

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open, which is how
        /// BeginEdit and CancelEdit tell whether a snapshot exists.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private RegionRecord _current;
        /// <summary>
        /// Values as last read or saved; SaveAsync matches on its Id in the UPDATE WHERE clause, so
        /// a row whose Id was edited still finds its stored record.
        /// </summary>
        private RegionRecord _original;

        /// <summary>
        /// TableName carries the alias t that the t. prefixes in SelectClause refer to, while
        /// RealTableName has no alias and is used for INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;

        static RegionRow()
        {
            TableName = "region t";
            RealTableName = "region";
        }
        public RegionRow()
        {
            // Runs the length rules once on the empty record, where null strings add no errors.
            Validate();
        }
        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit rolls back to the state
            // before the outermost edit began.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Calls the base hook directly, since this class overrides OnBeginEdit with an empty
            // body.
            base.OnBeginEdit();
        }
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            // Unboxes the snapshot back into the struct and restores the dirty flag it had, so
            // cancelling an edit on a clean row leaves it clean.
            _current = (RegionRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors were computed for the discarded values, so they are rebuilt for the restored
            // ones; the empty name then given to OnNotify stands for every property in the
            // INotifyPropertyChanged convention.
            Validate();
            OnNotify("");
        }
        public void DeleteAsync(Action callback)
        {
            // While a save or delete is pending, a new call returns at once and its callback never
            // runs.
            if (IsProcessing)
                return;

            IsProcessing = true;
            var cmd = new WebCommand();
            cmd.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + SyvoRio.Helpers.Extensions.ToSql(_current.Id);

            cmd.ExecuteNonQuery(result =>
                {
                    // On a server failure the busy flag is released before rethrowing, and
                    // RowState and IsDirty keep their earlier values.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                }
            );
        }
        public void EndEdit()
        {
            // Keeps the edited values and only drops the snapshot; IsDirty stays as the setters
            // left it.
            _backup = null;
        }
        protected override void OnBeginEdit()
        {
        }
        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }
        public static void LoadAsync(Action<List<RegionRow>> callback, RowLoader<RegionRow> rowLoader = null)
        {
            // With no loader the text is SELECT t.bc_id,t.description,t.id,t.import_key FROM
            // region t; Distinct turns each SELECT in the select part into SELECT DISTINCT, and a
            // non-empty loader Sql replaces the whole FROM part.
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
                {
                    var list = new List<RegionRow>();
                    using (var reader = result.ReadResult())
                    {
                        // The optional selector sees each reader position after the four standard
                        // fields are filled, so it can read extra columns or adjust the row.
                        var selector = rowLoader == null ? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            // Rows read from the database start in state Inserted; Id is read
                            // without a null check, so column 2 must hold a value.
                            Row row = new RegionRow
                            {
                                RowState = RowState.Inserted,
                                _current = new RegionRecord
                                {
                                    BcId = reader.IsDbNull(0) ? (int?)null : (reader.GetInt32(0)),
                                    Description = reader.IsDbNull(1) ? null : (reader.GetString(1)),
                                    Id = (reader.GetInt32(2)),
                                    ImportKey = reader.IsDbNull(3) ? null : (reader.GetString(3)),
                                }
                            };

                            if (selector != null)
                                selector(reader, (RegionRow)row);

                            // Validation and the clean flag come after the selector, so values it
                            // sets are checked but do not leave the row dirty; _original then
                            // snapshots the loaded values for later UPDATEs.
                            row.Validate();
                            row.IsDirty = false;
                            ((RegionRow)row)._original = ((RegionRow)row)._current;
                            list.Add((RegionRow)row);
                        }
                    }
                    // The finished list is queued to the dispatcher, so the caller's callback runs
                    // on the UI thread, receiving an empty list when no rows match.
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            );
        }
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // Clean rows and deleted rows need no statement, so the callback runs immediately.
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
            var cmd = new WebCommand();
            // Detached marks a row not yet stored; the INSERT also sends _current.Id and reads
            // LAST_INSERT_ID() in the same command text.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`id`,`import_key`) VALUES (" + SyvoRio.Helpers.Extensions.ToSql(_current.BcId) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Description) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Id) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.ImportKey) + ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                    {
                        // The returned key overwrites Id before _original is copied, so a later
                        // UPDATE targets the new key; on failure the flag is released and the
                        // exception rethrown with the row still Detached and dirty.
                        try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;

                        if (callback != null)
                            callback();
                    }
                );
            }
            else
            {
                // Setting id from _current while matching _original.Id lets a changed Id move the
                // row: with _original.Id 7 and Id 9, the WHERE clause matches 7 and the id column
                // is set to 9.
                cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.BcId) + ",`description`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Description) + ",`id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Id) + ",`import_key`=" + SyvoRio.Helpers.Extensions.ToSql(_current.ImportKey) + " WHERE `id` = " + SyvoRio.Helpers.Extensions.ToSql(_original.Id);

                // Copies the values actually sent, so edits made while the request runs do not end
                // up in _original.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                    {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;

                        if (callback != null)
                            callback();
                    }
                );
            }
        }
        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 100) is 100, so a 101-character Description adds an error
            // whose message is formatted with 100; ImportKey uses 255 the same way.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
            if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255))
                AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public int? BcId
        {
            get {
                return _current.BcId;
            }
            set {
                // Assigning the current value returns before IsDirty or any notification changes.
                if (_current.BcId == value)
                    return;
                int? oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public string Description
        {
            get {
                return _current.Description;
            }
            set {
                // Null and empty string count as equal, so assigning "" over null returns here and
                // leaves the row clean.
                if ((_current.Description ?? "") == (value ?? ""))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                // Only this property's errors are cleared and its own length rule rechecked, so
                // other properties keep theirs.
                ClearErrors("Description");
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Description");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public int Id
        {
            get {
                return _current.Id;
            }
            set {
                // Changing Id only marks the row dirty; SaveAsync still reaches the stored row
                // through _original.Id.
                if (_current.Id == value)
                    return;
                int oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public string ImportKey
        {
            get {
                return _current.ImportKey;
            }
            set {
                // As with Description, null and "" are treated as the same value.
                if ((_current.ImportKey ?? "") == (value ?? ""))
                    return;
                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
                    return;
                var oldValue = _current.ImportKey;
                _current.ImportKey = value;
                IsDirty = true;
                ClearErrors("ImportKey");
                if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255))
                    AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ImportKey");
            }
        }

        public static void LoadAsync(int bc_id, Action<List<RegionRow>> callback)
        {
            // Supplies only the FROM and WHERE part of the query; the bc_id value is formatted
            // with ToSql and compared against the bc_id column.
            var rowLoader = new RowLoader<RegionRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id = " + SyvoRio.Helpers.Extensions.ToSql(bc_id)
            };

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// A value type, so each assignment copies all four fields; the edit, original and saved
        /// snapshots all depend on that.
        /// </summary>
        private struct RegionRecord
        {
            public int? BcId;
            public string Description;
            public int Id;
            public string ImportKey;
        }

    }

}
