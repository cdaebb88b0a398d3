/*
 * Wraps one row of the bc_remote_access_database table as an editable, change-notifying object and
 * loads and saves it by sending SQL text through WebCommand. The live values sit in a private
 * record struct, with two copies beside it: one kept while an edit is open so it can be cancelled,
 * and one holding what was last loaded or saved. The static loaders build a query, read each
 * result row by column position into a new instance, and hand the list back on the UI dispatcher.
 * SaveAsync and DeleteAsync send their SQL asynchronously, and IsProcessing blocks a second call
 * while one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;
using Telerik.Windows.Data;

namespace SyvoRio.Models.Data
{
    public class BcRemoteAccessDatabaseRow : Row, IEditableObject
    {
        #region " Overrides "

        #region " BeginEdit "
        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit rolls back to where the
            // outermost edit began. Because the record is a struct, the assignment below stores a
            // boxed copy that later edits to _current do not touch.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        #endregion

        #region " CancelEdit "
        public void CancelEdit()
        {
            // Nothing is restored unless BeginEdit took a snapshot, so a CancelEdit with no edit
            // open, or one after EndEdit, does nothing.
            if (_backup != null)
            {
                _current = (BcRemoteAccessDatabaseRecord)_backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                Validate();
                // An empty name is passed rather than one property name, since any of the fields
                // may have reverted.
                OnNotify("");
            }
        }
        #endregion

        #region " DeleteAsync "
        public void DeleteAsync(Action callback)
        {
            // A second call while a request is pending returns without running its callback.
            if (IsProcessing)
                return;
            IsProcessing = true;
            // The row is matched on the Id currently in _current, not on _original.
            var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            command.ExecuteNonQuery(result =>
                            {
                                // On a failed read, IsProcessing is cleared before rethrowing, so
                                // the row does not stay locked and RowState is left unchanged.
                                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                RowState = RowState.Deleted;
                                IsProcessing = false;
                                IsDirty = false;
                                if (callback != null)
                                    callback();
                            });
        }
        #endregion

        #region " EndEdit "
        /// <summary>
        /// Only drops the snapshot; IsDirty stays as it is, so the edits still have to be written
        /// with SaveAsync.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }
        #endregion

        #region " OnBeginEdit "
        protected override void OnBeginEdit()
        {
        }
        #endregion

        #region " OnRowChanged "
        void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }
        #endregion

        #region " LoadAsync "
        public static void LoadAsync(Action<List<BcRemoteAccessDatabaseRow>> callback, RowLoader<BcRemoteAccessDatabaseRow> rowLoader = null)
        {
            // A custom Select must return the same first eight columns in the same order as
            // SelectClause, because the reader below reads them by position 0 to 7.
            var select = rowLoader == null || rowLoader.Select == ""
                ? SelectClause
                : rowLoader.Select;
            // Every occurrence of SELECT is replaced, so with Distinct set, SelectClause becomes
            // "SELECT DISTINCT t.active,...".
            select = select.Replace("SELECT",
                                    rowLoader != null && rowLoader.Distinct
                                        ? "SELECT DISTINCT"
                                        : "SELECT");
            // A non-empty rowLoader.Sql replaces the whole default " FROM
            // bc_remote_access_database t" tail, so it must carry its own FROM clause.
            var sql = select +
                (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
                        ? " FROM " + TableName
                        : rowLoader.Sql);
            // The reply is not delivered on the dispatcher, so the list is built off the UI thread
            // and only the callback is marshalled back below.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
                {
                    var reader = result.ReadResult();
                    var selector = rowLoader == null ? null : (Action<WebReader, BcRemoteAccessDatabaseRow>)rowLoader.Selector;
                    List<BcRemoteAccessDatabaseRow> list;
                    try
                    {
                        list = new List<BcRemoteAccessDatabaseRow>();
                        while (reader.Read())
                        {
                            // Loaded rows are marked Inserted, the same state SaveAsync sets after
                            // writing, so a later save sends an UPDATE and not an INSERT.
                            var row = new BcRemoteAccessDatabaseRow { RowState = RowState.Inserted };
                            row._current = new BcRemoteAccessDatabaseRecord
                            {
                                Active = (reader.GetBoolean(0)),
                                BcRemoteAccessId = (reader.GetInt32(1)),
                                Force = (reader.IsDbNull(2) ? (bool?)null : reader.GetBoolean(2)),
                                ForceParam = (reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3)),
                                Id = (reader.GetInt32(4)),
                                ImportDatabaseCfgId = (reader.GetInt32(5)),
                                LastUpdate = (reader.IsDbNull(6) ? (DateTime?)null : reader.GetDateTime(6)),
                                Ordre = (reader.GetInt32(7))
                            };
                            // The selector runs after the eight base fields are filled, so it can
                            // overwrite them or read extra columns from the same reader.
                            if (selector != null)
                                selector(reader, row);
                            row.Validate();
                            // Validate and the selector can mark the row dirty, so the flag is
                            // cleared afterwards and a freshly loaded row counts as unchanged.
                            row.IsDirty = false;
                            row._original = row._current;
                            list.Add(row);
                        }
                    }
                    finally
                    {
                        // If the read loop throws, the reader is still disposed, but the exception
                        // propagates and the callback is never invoked.
                        if (reader != null)
                            reader.Dispose();
                    }
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }
        #endregion

        #region " SaveAsync "
        public void SaveAsync(Action callback)
        {
            // The guards run in order: a pending request returns with no callback, while a clean
            // row or a deleted row calls back at once without sending anything.
            if (IsProcessing)
                return;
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
            var command = new WebCommand();
            if (RowState == RowState.Detached)
            {
                // The id column is sent along with the other fields, and LAST_INSERT_ID() then
                // returns the key the server assigned, if it assigned one.
                command.CommandText = "INSERT INTO "+RealTableName+" (`active`,`bc_remote_access_id`,`force`,`force_param`,`id`,`import_database_cfg_id`,`last_update`,`ordre`) VALUES (" + _current.Active.ToSql() + "," + _current.BcRemoteAccessId.ToSql() + "," + _current.Force.ToSql() + "," + _current.ForceParam.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImportDatabaseCfgId.ToSql() + "," + _current.LastUpdate.ToSql() + "," + _current.Ordre.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                    {
                        // The new key goes through the Id setter, which marks the row dirty again;
                        // that is why _original is copied after this line and IsDirty is cleared
                        // last.
                        try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                return;
            }
            // The WHERE clause uses _original.Id, so a row whose Id was edited still finds its
            // stored record under the old key.
            command.CommandText = "UPDATE " + RealTableName + " SET `active`=" + _current.Active.ToSql() + ",`bc_remote_access_id`=" + _current.BcRemoteAccessId.ToSql() + ",`force`=" + _current.Force.ToSql() + ",`force_param`=" + _current.ForceParam.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_database_cfg_id`=" + _current.ImportDatabaseCfgId.ToSql() + ",`last_update`=" + _current.LastUpdate.ToSql() + ",`ordre`=" + _current.Ordre.ToSql() + " WHERE `id` = "+_original.Id.ToSql();
            // Captures the values that were actually sent, so _original matches what was written
            // even if _current changes before the reply arrives.
            var saved = _current;
            command.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
        }

        #endregion

        #region " Validate "
        public override void Validate()
        {
            base.Validate();
        }
        #endregion
        #endregion

        #region " Properties "
        [Display(AutoGenerateField = false)]
        public bool Active
        {
            get { return _current.Active; }
            set
            {
                // Setting the value a field already holds returns early, so it neither marks the
                // row dirty nor raises a notification; every setter below follows this pattern.
                if (_current.Active == value)
                    return;
                var oldValue = _current.Active;
                _current.Active = value;
                IsDirty = true;
                // Errors for this one field are cleared before listeners are told of the change.
                ClearErrors("Active");
                OnNotify("Active");
            }
        }

        [Display(AutoGenerateField = false)]
        public int BcRemoteAccessId
        {
            get { return _current.BcRemoteAccessId; }
            set
            {
                if (_current.BcRemoteAccessId == value)
                    return;
                var oldValue = _current.BcRemoteAccessId;
                _current.BcRemoteAccessId = value;
                IsDirty = true;
                ClearErrors("BcRemoteAccessId");
                OnNotify("BcRemoteAccessId");
            }
        }

        [Display(AutoGenerateField = false)]
        public bool? Force
        {
            get { return _current.Force; }
            set
            {
                if (_current.Force == value)
                    return;
                var oldValue = _current.Force;
                _current.Force = value;
                IsDirty = true;
                ClearErrors("Force");
                OnNotify("Force");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? ForceParam
        {
            get { return _current.ForceParam; }
            set
            {
                if (_current.ForceParam == value)
                    return;
                var oldValue = _current.ForceParam;
                _current.ForceParam = value;
                IsDirty = true;
                ClearErrors("ForceParam");
                OnNotify("ForceParam");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            // SaveAsync also writes this property after an INSERT, to store the key returned by
            // the server.
            get { return _current.Id; }
            set
            {
                if (_current.Id == value)
                    return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public int ImportDatabaseCfgId
        {
            get { return _current.ImportDatabaseCfgId; }
            set
            {
                if (_current.ImportDatabaseCfgId == value)
                    return;
                var oldValue = _current.ImportDatabaseCfgId;
                _current.ImportDatabaseCfgId = value;
                IsDirty = true;
                ClearErrors("ImportDatabaseCfgId");
                OnNotify("ImportDatabaseCfgId");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? LastUpdate
        {
            get { return _current.LastUpdate; }
            set
            {
                // Nullable comparison: null equals null, so setting null on an empty value changes
                // nothing.
                if (_current.LastUpdate == value)
                    return;
                var oldValue = _current.LastUpdate;
                _current.LastUpdate = value;
                IsDirty = true;
                ClearErrors("LastUpdate");
                OnNotify("LastUpdate");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Ordre
        {
            get { return _current.Ordre; }
            set
            {
                if (_current.Ordre == value)
                    return;
                var oldValue = _current.Ordre;
                _current.Ordre = value;
                IsDirty = true;
                ClearErrors("Ordre");
                OnNotify("Ordre");
            }
        }
        #endregion

        #region " Load functions "
        public static void LoadAsync(int bcRemoteAccessId, Action<List<BcRemoteAccessDatabaseRow>> callback)
        {
            // The filter string includes its own FROM, because LoadAsync uses it instead of the
            // default FROM clause.
            var rowLoader = new RowLoader<BcRemoteAccessDatabaseRow> { Sql = " FROM " + TableName + " WHERE bc_remote_access_id = "+bcRemoteAccessId.ToSql() };
            LoadAsync(callback, rowLoader);
        }
        #endregion
        public static void LoadActiveDataAsync(int bcRemoteAccessId,string _type, Action<List<BcRemoteAccessDatabaseRow>> callback)
        {
            // Backslashes are doubled and single quotes are doubled before the text is placed
            // inside a quoted LIKE pattern, so for example "o'k" becomes "o''k". Null or empty
            // stays as it is and turns off the name filter.
            var escapedType = string.IsNullOrEmpty(_type) ? _type : _type.Replace("\\", "\\\\").Replace("'", "''");
            var rowLoader = new RowLoader<BcRemoteAccessDatabaseRow> 
            { 
                Sql = String.Format(" FROM " + TableName +
                    " WHERE exists ( select * from import_database_cfg d join import_table_cfg ta on ta.import_database_cfg_id = d.id and coalesce(import_export,0) <> 1 where {0} d.id = t.import_database_cfg_id) " +
                    " and active = 1 and bc_remote_access_id = "+bcRemoteAccessId.ToSql(), (!string.IsNullOrEmpty(_type))?" upper(d.name) like upper('%" + escapedType + "%') and ":"") 
            };
            LoadAsync(callback, rowLoader);
        }

        #region " Structures "
        /// <summary>
        /// Matches the eight columns in SelectClause and the eight fields of the record.
        /// </summary>
        public const int FieldCount = 8;
        /// <summary>
        /// Carries the alias t that SelectClause and the LoadActiveDataAsync subquery refer to;
        /// INSERT, UPDATE and DELETE use RealTableName, which has no alias.
        /// </summary>
        public static string TableName = "bc_remote_access_database t";
        public static string RealTableName = "bc_remote_access_database";
        public const string SelectClause = "SELECT t.active,t.bc_remote_access_id,t.force,t.force_param,t.id,t.import_database_cfg_id,t.last_update,t.ordre";
        #endregion

        #region " Fields "
        /// <summary>
        /// Holds a boxed copy of _current while an edit is open, and is null otherwise.
        /// </summary>
        object _backup;
        bool _backupIsDirty;
        BcRemoteAccessDatabaseRecord _current;
        /// <summary>
        /// The values as last loaded or saved; SaveAsync uses its Id to locate the row to update.
        /// </summary>
        BcRemoteAccessDatabaseRecord _original;
        struct BcRemoteAccessDatabaseRecord
        {
            public bool Active;
            public int BcRemoteAccessId;
            public Boolean? Force;
            public int? ForceParam;
            public int Id;
            public int ImportDatabaseCfgId;
            public DateTime? LastUpdate;
            public int Ordre;
        }
        #endregion

        #region " Constructors "
        public BcRemoteAccessDatabaseRow()
        {
            // Runs validation at construction, so a row created in code starts with its validation
            // state already set before any field is assigned.
            Validate();
        }
        #endregion
    }
}
