using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace SyvoRio.Models.Data {
    /// <summary>
    /// Correspondances de la config d'import d'elements et d'adherents
    /// </summary>
    public class ImportCorrCfgRow : Row, IEditableObject {
        /// <summary>
        /// Returns the number of columns in a row.
        /// </summary>
        public const int FieldCount = 4;

        /// <summary>
        /// Gets an SQL SELECT clause that can be used to populate this class.
        /// </summary>
        public const string SelectClause = @"SELECT t.corr,t.id,t.import_field_cfg_id,t.valeur";

        /// <summary>
        /// Gets the name of the table or view associated with this class.
        /// </summary>
        public static string TableName;

        /// <summary>
        /// Gets the real name of the table or view associated with this class.
        /// </summary>
        public static string RealTableName;

        private object _backup;
        private bool _backupIsDirty;
        private ImportCorrCfgRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private ImportCorrCfgRecord _original;

        /// <summary>
        /// Initializes static members of the ImportCorrCfgRow class.
        /// </summary>
        static ImportCorrCfgRow()
        {
            TableName = @"import_corr_cfg t";
            RealTableName = @"import_corr_cfg";
        }

        /// <summary>
        /// Initializes a new instance of the ImportCorrCfgRow class.
        /// </summary>
        public ImportCorrCfgRow()
        {
            // At this point _current is a default struct, so both strings are null and no length
            // errors are added.
            Validate();
        }

        /// <summary>
        /// Starts editing a record.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            // Boxing the struct snapshots all four fields; a later BeginEdit without EndEdit or
            // CancelEdit keeps the first snapshot.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Cancels editing a record, restoring the original values, if changed.
        /// </summary>
        public void CancelEdit()
        {
            // Without a prior BeginEdit there is nothing to restore, so edits stay and IsDirty is
            // left unchanged.
            if (_backup == null)
                return;

            // _current is a struct, so _backup holds a boxed copy taken at BeginEdit; unboxing it
            // here restores every field at once, and edits made since then to _current never
            // touched that copy.
            _current = (ImportCorrCfgRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // An empty property name signals that every property may have changed, since all
            // fields were replaced together.
            OnNotify("");
        }

        /// <summary>
        /// Deletes the current instance from the underlying data store.
        /// </summary>
        /// <param name="callback">Code to execute when the method returns.</param>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // IsProcessing is only reset inside the result callback; if the command never calls
            // back, the row stays blocked for later saves and deletes.
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText = @"DELETE FROM " + RealTableName + @" WHERE `id` = " + _current.Id.ToSql()
            };

            command.ExecuteNonQuery( result => 
                {
                    try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    this.RowState = RowState.Deleted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if (callback != null)
                        callback();
                });
        }

        /// <summary>
        /// Commits a record's changes to memory.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Executes when BeginEdit is called.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Loads record(s) from the underlying datastore.
        /// </summary>
        /// <param name="callback">Code to execute when the method returns.</param>
        /// <param name="rowLoader">The rowLoader to use to override the default SELECT and WHERE clauses.</param>
        public static void LoadAsync(Action<List<ImportCorrCfgRow>> callback, RowLoader<ImportCorrCfgRow> rowLoader = null)
        {
            // An empty Select on the loader falls back to the default column list; any custom
            // Select must still start with SELECT for the DISTINCT replacement to apply.
            var selectClause = (rowLoader == null || rowLoader.Select == @"") ? SelectClause : rowLoader.Select;
            selectClause = selectClause.Replace(@"SELECT", (rowLoader != null && rowLoader.Distinct) ? @"SELECT DISTINCT" : @"SELECT");
            // A loader Sql replaces the whole FROM part, so it must begin with " FROM " and name
            // the table alias t used by the select list.
            var commandText = selectClause + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? @" FROM " + TableName : rowLoader.Sql);
            // The reader callback is not on the UI thread, so the result list is handed back
            // through the dispatcher below.
            var command = new WebCommand {CommandText = commandText, IsSynchronizedWithDispatcher = false};
            command.ExecuteReader( result =>
            {
                var list = new List<ImportCorrCfgRow>();
                var reader = result.ReadResult();
                try
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Loaded rows are marked Inserted so a later save issues an UPDATE, not an
                        // INSERT.
                        var item = new ImportCorrCfgRow {RowState = RowState.Inserted};
                        // Column order matches SelectClause: 0 corr, 1 id, 2 import_field_cfg_id,
                        // 3 valeur. Id is read without a null check, so it must never be NULL.
                        item._current = new ImportCorrCfgRecord {Corr = reader.IsDbNull(0) ? null : reader.GetString(0), Id = reader.GetInt32(1), ImportFieldCfgId = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2), Valeur = reader.IsDbNull(3) ? null : reader.GetString(3)};

                        // The selector runs after the default fields are filled, so it can read
                        // extra columns or override values; Validate and IsDirty come after it so
                        // its changes do not leave the row dirty.
                        if (selector != null) selector(reader, item);
                        item.Validate();
                        item.IsDirty = false;
                        item._original = item._current;
                        list.Add(item);
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Dispose();
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Saves the current instance to the underlying data store.
        /// </summary>
        /// <param name="callback">Code to execute when the method returns.</param>
        public void SaveAsync(Action callback)
        {
            // While a command is running, a second save or delete returns at once and its callback
            // never runs.
            if (IsProcessing)
                return;

            // A clean or deleted row still runs the callback, so callers can chain on SaveAsync
            // without checking state first.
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
                var command = new WebCommand();

                if (RowState == RowState.Detached)
                {
                    // LAST_INSERT_ID is read back so Id takes the value the database assigned; the
                    // Id sent in the INSERT column list may be replaced by it.
                    command.CommandText = @"INSERT INTO " + RealTableName + @" (`corr`,`id`,`import_field_cfg_id`,`valeur`) VALUES (" + _current.Corr.ToSql() + @"," + _current.Id.ToSql() + @"," + _current.ImportFieldCfgId.ToSql() + @"," + _current.Valeur.ToSql() + @");SELECT LAST_INSERT_ID();";
                    command.ExecuteScalar( result => 
                    {
                        // Setting Id through the property marks the row dirty again, so IsDirty is
                        // cleared after it, not before.
                        try { Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                        _original = _current;
                        this.RowState = RowState.Inserted;
                        this.IsProcessing = false;
                        this.IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                }
                else
                {
                    // The WHERE clause uses the Id last read or saved, so if Id was changed since
                    // loading, this still updates the row that was loaded.
                    command.CommandText = @"UPDATE " + RealTableName + @" SET `corr`=" + _current.Corr.ToSql() + @",`id`=" + _current.Id.ToSql() + @",`import_field_cfg_id`=" + _current.ImportFieldCfgId.ToSql() + @",`valeur`=" + _current.Valeur.ToSql() + @" WHERE `id` = " + _original.Id.ToSql();
                    var saved = _current;
                    command.ExecuteNonQuery( result => 
                    {
                        try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                        _original = saved;
                        this.RowState = RowState.Inserted;
                        this.IsProcessing = false;
                        this.IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                }
            }
        }

        /// <summary>
        /// Validates this instance, adding error messages to the collection.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            
            if (Corr != null)
                if (Corr.Length > Math.Min(int.MaxValue, 255))
                    AddError("Corr", String.Format(ErrorResources.ContentToLong, 255));
            
            if (Valeur != null)
                if (Valeur.Length > Math.Min(int.MaxValue, 255))
                    AddError("Valeur", String.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Gets or sets the Corr property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Corr
        {
            get { return _current.Corr; }
            set
            {
                // The first check treats null and "" as equal, so switching between them neither
                // marks the row dirty nor raises a notification; the second check repeats that
                // rule from the other side.
                if ((_current.Corr == null ? "" : _current.Corr) == (value == null ? "" : value))
                    return;

                if ((_current.Corr == "" ? (string)null : _current.Corr) == (value == "" ? (string)null : value))
                    return;

                var oldValue = _current.Corr;
                _current.Corr = value;
                IsDirty = true;
                ClearErrors("Corr");

                // The length check is repeated here because ClearErrors above removed any earlier
                // error for this field; Math.Min(int.MaxValue, 255) is always 255.
                if (Corr != null)
                    if (Corr.Length > Math.Min(int.MaxValue, 255))
                        AddError("Corr", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("Corr");
            }
        }

        /// <summary>
        /// Gets or sets the Id property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int Id
        {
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

        /// <summary>
        /// Gets or sets the ImportFieldCfgId property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? ImportFieldCfgId
        {
            get { return _current.ImportFieldCfgId; }
            set
            {
                if (_current.ImportFieldCfgId == value)
                    return;

                var oldValue = _current.ImportFieldCfgId;
                _current.ImportFieldCfgId = value;
                IsDirty = true;
                ClearErrors("ImportFieldCfgId");

                OnNotify("ImportFieldCfgId");
            }
        }

        /// <summary>
        /// Gets or sets the Valeur property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Valeur
        {
            get { return _current.Valeur; }
            set
            {
                // Same rule as Corr: null and "" count as the same value, so neither change
                // dirties the row.
                if ((_current.Valeur == null ? "" : _current.Valeur) == (value == null ? "" : value))
                    return;

                if ((_current.Valeur == "" ? (string)null : _current.Valeur) == (value == "" ? (string)null : value))
                    return;

                var oldValue = _current.Valeur;
                _current.Valeur = value;
                IsDirty = true;
                ClearErrors("Valeur");

                if (Valeur != null)
                    if (Valeur.Length > Math.Min(int.MaxValue, 255))
                        AddError("Valeur", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("Valeur");
            }
        }

        public static void LoadCorrAsync(int id, Action<List<ImportCorrCfgRow>> callback)
        {
            // Returns only the rows tied to one field setting; with an id that has no rows, the
            // callback gets an empty list.
            var rowLoader = new RowLoader<ImportCorrCfgRow> { Sql = @" FROM " + TableName + @" WHERE import_field_cfg_id = " + id.ToSql()};
            LoadAsync(callback, rowLoader);
        }

        private struct ImportCorrCfgRecord
        {
            public string Corr;
            public int Id;
            public int? ImportFieldCfgId;
            public string Valeur;
        }
    }
}
