using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Provides strongly-typed access to records of the 'paie_code' table.
    /// </summary>
    public class PaieCodeRow : Row, IEditableObject
    {
        /// <summary>
        /// Gets the number of columns in this table.
        /// </summary>
        public const Int32 FieldCount = 5;

        /// <summary>
        /// Gets a SQL-formatted COLUMN expression to load the necessary columns for this row.
        /// </summary>
        public const String SelectClause = "SELECT t.archived,t.bc_id,t.description,t.id,t.import_key";

        Object _backup;
        Boolean _backupIsDirty;
        PaieCodeRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        PaieCodeRecord _original;
        
        /// <summary>
        /// Initializes the <see cref="PaieCodeRow" /> type.
        /// </summary>
        static PaieCodeRow()
        {
            TableName = "paie_code t";
            RealTableName = "paie_code";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaieCodeRow" /> class.
        /// </summary>
        public PaieCodeRow()
        {
            Validate();
        }
        
        /// <summary>
        /// Begins an edit on a data object. 
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Discards changes since the last <see cref="M:PaieCodeRow.BeginEdit" /> call. 
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            _current = (PaieCodeRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify(String.Empty);
        }
        
        /// <summary>
        /// Deletes current <see cref="PaieCodeRow" /> instance.
        /// </summary>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;

            IsProcessing = true;

            var cmd = new Helpers.WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };

            cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                });
        }

        /// <summary>
        /// Ends an edit on a data object. 
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Called by <see cref="BeginEdit()" /> to notify
        /// this <see cref="PaieCodeRow" /> that a new edit sequence has started.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Loads the non-archived <see cref="PaieCodeRow" /> that belong to a given bc_id.
        /// </summary>
        /// <param name="bc_id">The value of the bc_id column to match.</param>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        public static void LoadAsync(Int32 bc_id, Action<List<PaieCodeRow>> callback)
        {
            var rowLoader = new RowLoader<PaieCodeRow>
            {
                Sql = " FROM " + TableName + " WHERE archived = 0 and bc_id = " + bc_id.ToSql()
            };

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Loads a collection of <see cref="PaieCodeRow" />.
        /// </summary>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        /// <param name="rowLoader">An object that specifies how the rows will be loaded from the database.</param>
        public static void LoadAsync(Action<List<PaieCodeRow>> callback, RowLoader<PaieCodeRow> rowLoader = null)
        {
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
            var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

            var cmd = new Helpers.WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };

            cmd.ExecuteReader(result =>
                {
                    var list = new List<PaieCodeRow>();

                    using (var reader = result.ReadResult())
                    {
                        var selector = rowLoader == null ? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            var t = new PaieCodeRow();
                            t.RowState = RowState.Inserted;
                            t._current = new PaieCodeRecord
                            {
                                Archived = reader.IsDbNull(0) ? new bool?() : reader.GetBoolean(0),
                                BcId = reader.IsDbNull(1) ? new Int32?() : reader.GetInt32(1),
                                Description = reader.IsDbNull(2) ? null : reader.GetString(2),
                                Id = reader.GetInt32(3),
                                ImportKey = reader.IsDbNull(4) ? null : reader.GetString(4),
                            };

                            if (selector != null)
                                selector(reader, t);

                            t.Validate();
                            t.IsDirty = false;
                            t._original = t._current;
                            list.Add(t);
                        }
                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }
        
        /// <summary>
        /// Saves changes made to a <see cref="PaieCodeRow" />.
        /// </summary>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        public void SaveAsync(Action callback)
        {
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

            var cmd = new Helpers.WebCommand();

            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`archived`,`bc_id`,`description`,`id`,`import_key`) VALUES (" + _current.Archived.ToSql() + "," + _current.BcId.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImportKey.ToSql() + ");SELECT LAST_INSERT_ID();";

                cmd.ExecuteScalar(result =>
                {
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;

                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                });
            }
            else
            {
                cmd.CommandText = "UPDATE " + RealTableName + " SET `archived`=" + _current.Archived.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_key`=" + _current.ImportKey.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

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
                });
            }
        }

        /// <summary>
        /// Validates current object data and calls the appropriate methods on the <see cref="Models.Data.Row.IsValid">IsValid</see> and <see cref="Models.Data.Row.Errors">Errors</see> properties.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 80))
                AddError("Description", String.Format(ErrorResources.ContentToLong, 80));

            if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Gets or sets the value of the 'archived' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Boolean? Archived
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Archived;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if (_current.Archived == value)
                    return;

                var oldValue = _current.Archived;
                _current.Archived = value;
                IsDirty = true;
                
                ClearErrors("Archived");

                
                

                OnNotify("Archived");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'bc_id' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Int32? BcId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.BcId;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if (_current.BcId == value)
                    return;

                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                
                ClearErrors("BcId");

                
                

                OnNotify("BcId");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'description' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String Description
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Description;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if ((_current.Description ?? "") == (value ?? ""))
                    return;

                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                
                ClearErrors("Description");

                
                if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 80))
                    AddError("Description", String.Format(ErrorResources.ContentToLong, 80));

                OnNotify("Description");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'id' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Id;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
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

        /// <summary>
        /// Gets or sets the value of the 'import_key' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String ImportKey
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.ImportKey;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if ((_current.ImportKey ?? "") == (value ?? ""))
                    return;

                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
                    return;

                var oldValue = _current.ImportKey;
                _current.ImportKey = value;
                IsDirty = true;
                
                ClearErrors("ImportKey");

                
                if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("ImportKey");
            }
        }

        #region Entity

        #region PaieCodeRecord

        struct PaieCodeRecord
        {
            public Boolean? Archived;
            public Int32? BcId;
            public String Description;
            public Int32 Id;
            public String ImportKey;
        }

        #endregion
        
        /// <summary>
        /// The table name with its alias, used in SELECT queries.
        /// </summary>
        public static string TableName;

        /// <summary>
        /// The table name used in INSERT, UPDATE and DELETE queries.
        /// </summary>
        public static string RealTableName;

        #endregion
    }
}
