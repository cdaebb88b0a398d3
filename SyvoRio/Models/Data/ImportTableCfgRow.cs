/*
 * Maps one row of the import_table_cfg table onto an editable object with change tracking,
 * validation and asynchronous database access. LoadAsync reads rows through a WebCommand and fills
 * each row's private record. The property setters change the working copy, mark the row dirty and
 * re-check length limits. SaveAsync then writes it back with an INSERT or an UPDATE, depending on
 * RowState, and DeleteAsync removes it by Id. BeginEdit, CancelEdit and EndEdit keep a snapshot of
 * the record so that an edit can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    ///<summary>
    ///Mapping Classe for ImportTableCfgRow.
    ///</summary>
    public class ImportTableCfgRow : Row, IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause; LoadAsync reads ordinals 0 to 10, one per column.
        /// </summary>
        public const Int32 FieldCount = 11;
        /// <summary>
        /// The column order here must match the ordinals read in LoadAsync, so adding or reordering
        /// a column means changing both places.
        /// </summary>
        public const String SelectClause = "SELECT " + "t.after_process,t.id,t.import_database_cfg_id,t.import_export," +
                                           "t.import_procedure,t.join_clause,t.ordre,t.table_name,t.table_name_imp," +
                                           "t.type_import,t.where_clause";

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is in progress, and
        /// CancelEdit uses it to roll back.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when BeginEdit ran, restored by CancelEdit so that a cancelled edit
        /// does not leave the row marked dirty.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Working values behind every mapping property; because the record is a struct, each
        /// assignment from it copies all eleven fields.
        /// </summary>
        private ImportTableCfgRecord _current;
        /// <summary>
        /// Values last read from or written to the database; its Id is the key the UPDATE targets,
        /// so a changed Id still updates the stored row.
        /// </summary>
        private ImportTableCfgRecord _original;

        /// <summary>
        /// Includes the alias t that SelectClause's column prefixes rely on, so it is only used for
        /// SELECT statements.
        /// </summary>
        public static String TableName = "import_table_cfg t";
        /// <summary>
        /// Name without the alias, used by the INSERT, UPDATE and DELETE statements.
        /// </summary>
        public static String RealTableName = "import_table_cfg";
        public ImportTableCfgRow()
        {
            // _current starts as the default record with every string null, so this first
            // validation adds no length errors.
            Validate();
        }

        public void BeginEdit()
        {
            // A second BeginEdit while an edit is open is ignored, so the first snapshot is kept.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // Unboxing gives back the values as they were at BeginEdit; the backup is then cleared
            // so that a later BeginEdit takes a fresh snapshot.
            _current = (ImportTableCfgRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are rebuilt for the restored values, and the empty property name notifies
            // listeners that every property may have changed.
            this.Validate();
            this.OnNotify("");
        }

        /// <summary> 
        /// Deletes instance by Id from Database. 
        /// </summary> 
        public void DeleteAsync(Action callback)
        {
            // A call made while another command on this row is pending returns at once without
            // running the callback.
            if (IsProcessing)
                return;

            IsProcessing = true;

            // The row is located by its current Id, not by _original.Id.
            var webCommand = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };

            webCommand.ExecuteNonQuery(result =>
            {
                // If reading the result throws, the processing flag is cleared before the
                // exception is rethrown, so the row can still be used; the callback is not run.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                // The row is only marked deleted after the command succeeds; SaveAsync then treats
                // it as having nothing to write.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Drops the snapshot and keeps the edited values; the row stays dirty until SaveAsync
        /// succeeds.
        /// </summary>
        public void EndEdit()
        {
            this._backup = null;
        }

        ///<summary>
        ///Prepares this object for editting.
        ///</summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row as the argument, but only when handlers are attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (this.RowChanged != null)
            {
                this.RowChanged(this);
            }
        }

        ///<summary>
        ///List a collection of instances from the Database.
        ///</summary>
        ///<param name="callback">Callback for returing the instances.</param>
        ///<param name="rowLoader">Custom behaviour for the executed command.</param>
        public static void LoadAsync(Action<List<ImportTableCfgRow>> callback, RowLoader<ImportTableCfgRow> rowLoader = null)
        {
            // A custom Select replaces the default column list only when it is not empty; its
            // columns must still follow the ordinals read below.
            var selectClause = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            // Replace acts on every occurrence of SELECT, so with Distinct set the default clause
            // becomes "SELECT DISTINCT t.after_process,...".
            selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole FROM part, so it has to contain its own FROM and
            // the alias t.
            var sql = selectClause + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);

            // The reader callback is not marshalled to the dispatcher, so rows are built where the
            // command completes and the list is handed over through BeginInvoke further down.
            var webCommand = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };

            webCommand.ExecuteReader(result =>
            {
                var list = new List<ImportTableCfgRow>();
                Action<WebReader, ImportTableCfgRow> selector = rowLoader == null ? null : rowLoader.Selector;

                using (var reader = result.ReadResult())
                {
                    while (reader.Read())
                    {
                        var row = new ImportTableCfgRow();
                        // Rows read from the database are marked Inserted, so a later SaveAsync
                        // issues an UPDATE instead of an INSERT.
                        row.RowState = SyvoRio.Models.Data.RowState.Inserted;

                        var current = new ImportTableCfgRecord();

                        // Each nullable column is checked with IsDbNull before it is read; Id at
                        // ordinal 1 is read directly, so it is taken to be non-null.
                        current.AfterProcess = reader.IsDbNull(0) ? null : reader.GetString(0);
                        current.Id = reader.GetInt32(1);
                        current.ImportDatabaseCfgId = reader.IsDbNull(2) ? (Int32?)null : reader.GetInt32(2);
                        current.ImportExport = reader.IsDbNull(3) ? (Boolean?)null : reader.GetBoolean(3);
                        current.ImportProcedure = reader.IsDbNull(4) ? null : reader.GetString(4);
                        current.JoinClause = reader.IsDbNull(5) ? null : reader.GetString(5);
                        current.Ordre = reader.IsDbNull(6) ? (Int32?)null : reader.GetInt32(6);
                        current.TableName_ = reader.IsDbNull(7) ? null : reader.GetString(7);
                        current.TableNameImp = reader.IsDbNull(8) ? null : reader.GetString(8);
                        current.TypeImport = reader.IsDbNull(9) ? (Int32?)null : reader.GetInt32(9);
                        current.WhereClause = reader.IsDbNull(10) ? null : reader.GetString(10);

                        row._current = current;

                        // The selector runs after the standard columns are filled and before
                        // validation, so anything it sets becomes part of the original values.
                        if (selector != null)
                            selector(reader, row);

                        // After validation the row is marked clean and _original copies _current,
                        // so a freshly loaded row has no pending change.
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                (Deployment.Current.Dispatcher).BeginInvoke(() =>
                {
                    // The callback runs on the UI dispatcher, so it can touch bound collections
                    // directly.
                    callback(list);
                });
            });
        }

        ///<summary> 
        /// Saves instance value in database. 
        /// </summary> 
        public void SaveAsync(Action callback)
        {
            // While a command is pending the call is dropped and the callback does not run.
            if (IsProcessing)
                return;

            // A clean row sends no command but still runs the callback, so callers can chain on
            // it.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }

            // A deleted row is never written again, even when it is dirty.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;

            var webCommand = new WebCommand();

            // Detached rows are new and get an INSERT; every other state gets an UPDATE.
            if (RowState == RowState.Detached)
            {
                // The SQL text is built from each value's ToSql form, and the trailing SELECT
                // LAST_INSERT_ID() returns the key the database assigned, read below as a scalar.
                webCommand.CommandText = "INSERT INTO " + RealTableName + " (`after_process`,`id`,`import_database_cfg_id`,`import_export`," +
                                         "`import_procedure`,`join_clause`,`ordre`,`table_name`,`table_name_imp`," +
                                         "`type_import`,`where_clause`) VALUES (" + _current.AfterProcess.ToSql() + "," +
                                         _current.Id.ToSql() + "," + _current.ImportDatabaseCfgId.ToSql() + "," +
                                         _current.ImportExport.ToSql() + "," + _current.ImportProcedure.ToSql() + "," +
                                         _current.JoinClause.ToSql() + "," + _current.Ordre.ToSql() + "," +
                                         _current.TableName_.ToSql() + "," + _current.TableNameImp.ToSql() + "," +
                                         _current.TypeImport.ToSql() + "," + _current.WhereClause.ToSql() + ");SELECT LAST_INSERT_ID();";

                // Setting Id through the property marks the row dirty again; IsDirty is cleared a
                // few lines later, after _original has taken the new values.
                webCommand.ExecuteScalar(result =>
                {
                    //Assume that last result returns a scalar value. 
                    //Note that with asynchronous execution it is
                    //not possible to read output using web command output parameters.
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
                // Every column is set, including id, and the WHERE uses _original.Id, so an Id
                // changed in the UI moves the stored row to the new key.
                webCommand.CommandText = "UPDATE " + RealTableName + " SET `after_process`=" + _current.AfterProcess.ToSql() + ",`id`=" + _current.Id.ToSql() +
                                         ",`import_database_cfg_id`=" + _current.ImportDatabaseCfgId.ToSql() + ",`import_export`=" +
                                         _current.ImportExport.ToSql() + ",`import_procedure`=" + _current.ImportProcedure.ToSql() +
                                         ",`join_clause`=" + _current.JoinClause.ToSql() + ",`ordre`=" + _current.Ordre.ToSql() +
                                         ",`table_name`=" + _current.TableName_.ToSql() + ",`table_name_imp`=" + _current.TableNameImp.ToSql() +
                                         ",`type_import`=" + _current.TypeImport.ToSql() + ",`where_clause`=" + _current.WhereClause.ToSql() +
                                         " WHERE `id` = " + _original.Id.ToSql();

                // Copies the record as it is being sent, so that _original matches what was
                // written even if _current changes before the reply arrives.
                var saved = _current;
                webCommand.ExecuteNonQuery(result =>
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

        ///<summary>
        ///Validates the field of specific row
        ///</summary>
        public override void Validate()
        {
            // Runs all the length checks at once, for example after loading or cancelling; the
            // setters repeat the same check for their own field only.
            base.Validate();

            // Math.Min(Int32.MaxValue, 500) is simply 500; a value of 501 characters adds one
            // ContentToLong error under the AfterProcess key.
            if (AfterProcess != null && AfterProcess.Length > Math.Min(Int32.MaxValue, 500))
                AddError("AfterProcess", String.Format(ErrorResources.ContentToLong, 500));
            if (ImportProcedure != null && ImportProcedure.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("ImportProcedure", String.Format(ErrorResources.ContentToLong, 1000));
            if (JoinClause != null && JoinClause.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("JoinClause", String.Format(ErrorResources.ContentToLong, 1000));
            if (TableName_ != null && TableName_.Length > Math.Min(Int32.MaxValue, 100))
                AddError("TableName_", String.Format(ErrorResources.ContentToLong, 100));
            if (TableNameImp != null && TableNameImp.Length > Math.Min(Int32.MaxValue, 100))
                AddError("TableNameImp", String.Format(ErrorResources.ContentToLong, 100));
            if (WhereClause != null && WhereClause.Length > Math.Min(Int32.MaxValue, 2000))
                AddError("WhereClause", String.Format(ErrorResources.ContentToLong, 2000));
        }

        #region Mapping Columns

        [Display(AutoGenerateField = false)]
        public String AfterProcess
        {
            get { return _current.AfterProcess; }
            set
            {
                // Null and the empty string count as equal, so setting "" on a null field neither
                // marks the row dirty nor sends a notification.
                if ((_current.AfterProcess ?? "") == (value ?? "")) return;

                var oldAfterProcess = _current.AfterProcess;
                _current.AfterProcess = value;
                // Any real change marks the whole row dirty, and that is what SaveAsync checks
                // before writing.
                IsDirty = true;
                // Only this field's errors are cleared and checked again, so errors on other
                // fields stay as they are.
                ClearErrors("AfterProcess");
                if (AfterProcess != null && AfterProcess.Length > Math.Min(Int32.MaxValue, 500))
                    AddError("AfterProcess", String.Format(ErrorResources.ContentToLong, 500));
                OnNotify("AfterProcess");

            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            get { return _current.Id; }
            set
            {
                // Changing Id does not change the row targeted by UPDATE, which keys on
                // _original.Id until a save succeeds.
                if (_current.Id == value) return;

                var oldId = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");

            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? ImportDatabaseCfgId
        {
            get { return _current.ImportDatabaseCfgId; }
            set
            {
                // Nullable comparison: null equals only null, so changing from null to 0 counts as
                // a change.
                if (_current.ImportDatabaseCfgId == value) return;

                var oldImportDatabaseCfgId = _current.ImportDatabaseCfgId;
                _current.ImportDatabaseCfgId = value;
                IsDirty = true;
                ClearErrors("ImportDatabaseCfgId");
                OnNotify("ImportDatabaseCfgId");

            }
        }

        [Display(AutoGenerateField = false)]
        public Boolean? ImportExport
        {
            get { return _current.ImportExport; }
            set
            {
                if (_current.ImportExport == value) return;

                var oldImportExport = _current.ImportExport;
                _current.ImportExport = value;
                IsDirty = true;
                ClearErrors("ImportExport");
                OnNotify("ImportExport");

            }
        }

        [Display(AutoGenerateField = false)]
        public String ImportProcedure
        {
            get { return _current.ImportProcedure; }
            set
            {
                if ((_current.ImportProcedure ?? "") == (value ?? "")) return;

                var oldImportProcedure = _current.ImportProcedure;
                _current.ImportProcedure = value;
                IsDirty = true;
                ClearErrors("ImportProcedure");
                if (ImportProcedure != null && ImportProcedure.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("ImportProcedure", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("ImportProcedure");

            }
        }

        [Display(AutoGenerateField = false)]
        public String JoinClause
        {
            get { return _current.JoinClause; }
            set
            {
                if ((_current.JoinClause ?? "") == (value ?? "")) return;

                var oldJoinClause = _current.JoinClause;
                _current.JoinClause = value;
                IsDirty = true;
                ClearErrors("JoinClause");
                if (JoinClause != null && JoinClause.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("JoinClause", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("JoinClause");

            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Ordre
        {
            get { return _current.Ordre; }
            set
            {
                if (_current.Ordre == value) return;

                var oldOrdre = _current.Ordre;
                _current.Ordre = value;
                IsDirty = true;
                ClearErrors("Ordre");
                OnNotify("Ordre");

            }
        }

        [Display(AutoGenerateField = false)]
        public String TableName_
        {
            get { return _current.TableName_; }
            set
            {
                if ((_current.TableName_ ?? "") == (value ?? "")) return;

                var oldTableName_ = _current.TableName_;
                _current.TableName_ = value;
                IsDirty = true;
                ClearErrors("TableName_");
                if (TableName_ != null && TableName_.Length > Math.Min(Int32.MaxValue, 100))
                    AddError("TableName_", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("TableName_");

            }
        }

        [Display(AutoGenerateField = false)]
        public String TableNameImp
        {
            get { return _current.TableNameImp; }
            set
            {
                if ((_current.TableNameImp ?? "") == (value ?? "")) return;

                var oldTableNameImp = _current.TableNameImp;
                _current.TableNameImp = value;
                IsDirty = true;
                ClearErrors("TableNameImp");
                if (TableNameImp != null && TableNameImp.Length > Math.Min(Int32.MaxValue, 100))
                    AddError("TableNameImp", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("TableNameImp");

            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? TypeImport
        {
            get { return _current.TypeImport; }
            set
            {
                if (_current.TypeImport == value) return;

                var oldTypeImport = _current.TypeImport;
                _current.TypeImport = value;
                IsDirty = true;
                ClearErrors("TypeImport");
                OnNotify("TypeImport");

            }
        }

        [Display(AutoGenerateField = false)]
        public String WhereClause
        {
            get { return _current.WhereClause; }
            set
            {
                // The limit here is 2000, the same as in Validate; the two must be kept in step.
                if ((_current.WhereClause ?? "") == (value ?? "")) return;

                var oldWhereClause = _current.WhereClause;
                _current.WhereClause = value;
                IsDirty = true;
                ClearErrors("WhereClause");
                if (WhereClause != null && WhereClause.Length > Math.Min(Int32.MaxValue, 2000))
                    AddError("WhereClause", String.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("WhereClause");

            }
        }

        #endregion

        public static void LoadTableAsync(int id, Action<List<ImportTableCfgRow>> callback)
        {
            // "WHERE 1 = 1" lets the optional filter always start with "and"; when IsDefined
            // rejects the id, every row is loaded.
            var rowLoader = new RowLoader<ImportTableCfgRow>
            {
                Sql = " FROM " + TableName + " WHERE 1 = 1 " + (id.IsDefined() ? " and t.import_database_cfg_id = " + id.ToSql() : ""),
            };
            LoadAsync(callback, rowLoader);
        }
        public String LongDescription
        {
            // For database 3, Id 12, TableNameImp "src" and TableName_ "dst" this gives " DB: 3,
            // 12 - src - dst"; a null database id prints as an empty string.
            get { return " DB: " + _current.ImportDatabaseCfgId.ToString() + ", " + _current.Id.ToString() + " - " + _current.TableNameImp + " - " + _current.TableName_ ; }
        }
        public int ImportExportInt
        {
            // A null ImportExport reads as 0, the same as false.
            get { return ImportExport.GetValueOrDefault(false) ? 1 : 0; }
            set
            {
                // Any nonzero value, negative ones included, is stored as true.
                if (value == 0 ) ImportExport = false;
                else ImportExport = true;
                // Raised even when the ImportExport setter has already notified; bindings on
                // ImportExportInt itself receive no notification.
                OnNotify("ImportExport");
            }
        }

        /// <summary>
        /// Plain value holder for the eleven columns; being a struct, it lets _backup and _original
        /// be taken as copies simply by assignment.
        /// </summary>
        private struct ImportTableCfgRecord
        {
            public String AfterProcess;
            public Int32 Id;
            public Int32? ImportDatabaseCfgId;
            public Boolean? ImportExport;
            public String ImportProcedure;
            public String JoinClause;
            public Int32? Ordre;
            public String TableName_;
            public String TableNameImp;
            public Int32? TypeImport;
            public String WhereClause;
        }
    }
}
