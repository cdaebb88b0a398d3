/*
 * Wraps one row of the raison_dispo table as an editable, validated object and moves it to and
 * from the server as SQL text sent through WebCommand. Loading builds a SELECT, reads each result
 * row into a private record struct and hands the finished list to the callback on the UI
 * dispatcher. Property setters write into that record, mark the row dirty, recheck length limits
 * and raise change notifications, while BeginEdit and CancelEdit snapshot and restore the record.
 * SaveAsync picks INSERT or UPDATE from RowState, and both saving and deleting use IsProcessing to
 * ignore calls made while a command is still outstanding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class RaisonDispoRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the four columns in SelectClause, which LoadAsync reads by ordinals 0 to 3.
        /// </summary>
        public const int FieldCount = 4;
        /// <summary>
        /// The column order fixes the reader ordinals in LoadAsync (0 bc_id, 1 description, 2 id, 3
        /// import_key), so reordering here means changing those reads too.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.import_key";
        static RaisonDispoRow()
        {
            // TableName carries the alias t that SelectClause's t. prefixes need, while INSERT,
            // UPDATE and DELETE use the bare RealTableName.
            TableName = "raison_dispo t";
            RealTableName = "raison_dispo";
        }

        public RaisonDispoRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit returns to the state
            // before the outermost edit; since the record is a struct, boxing it into _backup
            // copies it and later setter changes leave the snapshot untouched.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // Clearing _backup after the restore lets the next BeginEdit take a fresh snapshot;
            // errors are then rebuilt from the restored values.
            _current = (RaisonDispoRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A second delete or save issued while one is pending returns here without ever
            // invoking its callback.
            if (IsProcessing)
                return;
            IsProcessing = true;
            var cmd2 = new WebCommand
                {
                    CommandText = string.Concat("DELETE FROM ", RealTableName, " WHERE `id` = ", _current.Id.ToSql())
                };
            cmd2.ExecuteNonQuery(
                result =>
                    {
                        // On a failed read the flag is cleared before rethrowing, so the row can
                        // be retried, and its state and dirty flag stay as they were.
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        // Marking the row Deleted makes any later SaveAsync skip it.
                        RowState = RowState.Deleted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
        }

        public void EndEdit()
        {
            // Keeps the edited values and the dirty flag; only the snapshot is dropped.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            var handler = RowChanged;
            if (handler != null)
                handler(this);
        }

        public static void LoadAsync(Action<List<RaisonDispoRow>> callback, RowLoader<RaisonDispoRow> rowLoader = null)
        {
            // With no loader this yields SelectClause + " FROM raison_dispo t"; Distinct rewrites
            // the SELECT keyword into SELECT DISTINCT.
            var sql = rowLoader != null && rowLoader.Select != string.Empty ? rowLoader.Select : SelectClause;
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A custom Sql is appended directly after the column list, so it must start with its
            // own FROM clause.
            var where = rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)
                            ? rowLoader.Sql
                            : " FROM " + TableName;
            sql += where;
            var cmd1 = new WebCommand
                {
                    CommandText = sql,
                    IsSynchronizedWithDispatcher = false
                };
            // The command is not synchronized with the dispatcher, so the list is built off the UI
            // thread and passed back through Dispatcher.BeginInvoke.
            cmd1.ExecuteReader(
                result =>
                    {
                        var list = new List<RaisonDispoRow>();
                        using (var reader = result.ReadResult())
                        {
                            var selector = rowLoader == null ? null : rowLoader.Selector;
                            while (reader.Read())
                            {
                                // Rows read from the table are marked Inserted so that SaveAsync
                                // issues an UPDATE for them rather than an INSERT.
                                var row = new RaisonDispoRow {RowState = RowState.Inserted};
                                row._current = new RaisonDispoRecord
                                    {
                                        BcId = reader.IsDbNull(0) ? (int?) null : reader.GetInt32(0),
                                        Description = reader.IsDbNull(1) ? null : reader.GetString(1),
                                        Id = reader.GetInt32(2),
                                        ImportKey = reader.IsDbNull(3) ? null : reader.GetString(3)
                                    };
                                row._originalId = row._current.Id;
                                // A selector can read further columns from a custom SELECT and set
                                // them on the row before validation.
                                if (selector != null)
                                    selector(reader, row);
                                row.Validate();
                                // The dirty flag is reset last so that the selector and the record
                                // setup leave a freshly loaded row clean.
                                row.IsDirty = false;
                                list.Add(row);
                            }
                        }
                        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                    });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;
            // A clean row sends nothing and calls back at once; a Deleted row is likewise skipped.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
            }
            else if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
            }
            else
            {
                IsProcessing = true;
                var cmd1 = new WebCommand();
                // Detached means the row was never stored, so it is inserted and the key the
                // database assigns is read back.
                if (RowState == RowState.Detached)
                {
                    cmd1.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`id`,`import_key`) VALUES (" +
                                           _current.BcId.ToSql() +
                                           "," +
                                           _current.Description.ToSql() + "," + _current.Id.ToSql() + "," +
                                           _current.ImportKey.ToSql() + ");SELECT LAST_INSERT_ID();";
                    cmd1.ExecuteScalar(
                        result =>
                            {
                                // If Id was 0 and the database assigns 17, both Id and _originalId
                                // become 17, so the next save updates id 17.
                                try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                _originalId = _current.Id;
                                RowState = RowState.Inserted;
                                IsProcessing = false;
                                IsDirty = false;
                                if (callback != null)
                                    callback();
                            });
                }
                else
                {
                    // The WHERE uses the Id the row was loaded or last saved with, so the key
                    // column is matched against the stored value.
                    var savedId = _current.Id;
                    // Loaded with id 5 and then given Id 9, the row sends SET `id`=9 WHERE `id` =
                    // 5, and afterwards _originalId becomes 9.
                    cmd1.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() +
                                           ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() +
                                           ",`import_key`=" + _current.ImportKey.ToSql() + " WHERE `id` = " +
                                           _originalId.ToSql();
                    cmd1.ExecuteNonQuery(
                        result =>
                            {
                                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                // savedId was taken before the command was sent, so a setter call
                                // during the round trip does not move the stored key.
                                _originalId = savedId;
                                RowState = RowState.Inserted;
                                IsProcessing = false;
                                IsDirty = false;
                                if (callback != null)
                                    callback();
                            });
                }
            }
        }

        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 250) is simply 250; these limits repeat the setter checks so
            // that a full validation pass rebuilds every error.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 250))
            {
                AddError("Description", string.Format(ErrorResources.ContentToLong, 250));
            }
            if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255))
            {
                AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                if (_current.BcId == value)
                    return;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Description
        {
            get { return _current.Description; }
            set
            {
                // Null and empty are treated as equal, so assigning "" to a null description
                // neither marks the row dirty nor raises a notification.
                if ((_current.Description ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.Description == String.Empty
                         ? (string) null
                         : _current.Description) == (value == String.Empty ? (string) null : value))
                    return;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Only this field's error is cleared and rechecked, so a new value over 250
                // characters is flagged immediately.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 250))
                {
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 250));
                }
                OnNotify("Description");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // Setting the same value returns early, which leaves the dirty flag and
                // notifications alone.
                if (_current.Id == value)
                    return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string ImportKey
        {
            get { return _current.ImportKey; }
            set
            {
                // As with Description, null and empty count as the same import key.
                if ((_current.ImportKey ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((_current.ImportKey == String.Empty ? (string) null : _current.ImportKey) ==
                    (value == String.Empty ? (string) null : value))
                    return;
                _current.ImportKey = value;
                IsDirty = true;
                ClearErrors("ImportKey");
                if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255))
                {
                    AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
                }
                OnNotify("ImportKey");
            }
        }

        public static void LoadAsync(int bc_id, Action<List<RaisonDispoRow>> callback)
        {
            // Loads only the rows whose bc_id equals the argument, using the aliased table name in
            // the FROM clause.
            var rowLoader = new RowLoader<RaisonDispoRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Holds the boxed record snapshot; null means no edit is in progress.
        /// </summary>
        private Object _backup;
        private bool _backupIsDirty;
        private RaisonDispoRecord _current;
        /// <summary>
        /// The key as last loaded or saved, used in the UPDATE's WHERE so that changing Id still
        /// finds the stored row.
        /// </summary>
        private int _originalId;
        public static string TableName;
        public static string RealTableName;
        /// <summary>
        /// Being a struct, assignments copy the whole record, which the edit snapshot relies on.
        /// </summary>
        private struct RaisonDispoRecord
        {
            public int? BcId;
            public string Description;
            public int Id;
            public string ImportKey;
        }
    }
}
