/*
 * Represents one row of the domainevaleur table as an editable, validating object that loads,
 * inserts, updates and deletes itself through asynchronous WebCommand SQL. Field values live in a
 * private record struct: _current holds the edited values, _original holds the values as last
 * loaded or saved, and _backup holds the snapshot taken by BeginEdit. LoadAsync builds a SELECT
 * from SelectClause or a RowLoader, turns each reader row into a record and posts the list to the
 * callback on the UI dispatcher. The three named loaders supply only a FROM/WHERE clause.
 * SaveAsync sends an INSERT for detached rows and otherwise an UPDATE keyed on the original id.
 */
namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using SyvoRio.Helpers;
    
    public class DomainevaleurRow : Row, System.ComponentModel.IEditableObject
    {
        public const int FieldCount = 6;
        /// <summary>
        /// The alias t matches TableName, so loader clauses built from TableName can name t
        /// columns. The column order fixes the reader ordinals 0 to 5 that LoadAsync reads.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.color,t.description,t.domaine,t.id,t.type";
        /// <summary>
        /// Assigning the _current struct here boxes a copy, so later setter changes to _current
        /// leave the snapshot intact. A null value means no edit is in progress.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private DomainevaleurRecord _current;
        private DomainevaleurRecord _original;
        /// <summary>
        /// TableName carries the alias t for SELECT statements, while RealTableName is the bare
        /// name used in INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
        static DomainevaleurRow()
        {
            TableName = "domainevaleur t";
            RealTableName = "domainevaleur";
        }
        
        public DomainevaleurRow()
        {
            // Validating the empty record means a new row starts with the mandatory-field error on
            // Description, because Description is null.
            Validate();
        }
        
        public void BeginEdit()
        {
            // Repeated BeginEdit calls are ignored, so the first snapshot stays until EndEdit or
            // CancelEdit clears _backup.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        
        public void CancelEdit()
        {
            if (_backup == null) return;
            // Restores both the values and the dirty flag, then revalidates because the setters
            // changed the error set. OnNotify("") signals that every property changed.
            _current = (DomainevaleurRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }
        
        public void DeleteAsync(Action callback)
        {
            // A call made while a save or delete is pending returns without running the callback.
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand() { 
                    CommandText = "DELETE FROM " + RealTableName + 
                                " WHERE `id` = " + _current.Id.ToSql()
                };
            command.ExecuteNonQuery(result =>
            {
                // ReadResult surfaces a server error. The catch resets IsProcessing so the row can
                // be retried, then rethrows, which leaves RowState unchanged and skips the
                // callback.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // A Deleted row is later treated by SaveAsync as having nothing to save.
                this.RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }
        
        public void EndEdit()
        {
            // Keeps the edited values and only drops the snapshot.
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
        
        public static void LoadAsync(Action<List<DomainevaleurRow>> callback, RowLoader<DomainevaleurRow> rowLoader = null)
        {
            // A loader whose Select is empty also falls back to SelectClause. For example, a
            // loader with Distinct true and no Select produces "SELECT DISTINCT t.bc_id,...".
            var select = (rowLoader == null || rowLoader.Select == "")
                            ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole FROM part, so it must begin with " FROM ".
            var sql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql))
                ? " FROM " + TableName : rowLoader.Sql);
            // The command does not synchronise with the dispatcher, so the finished list is posted
            // back explicitly through Deployment.Current.Dispatcher at the end.
            var command = new WebCommand() { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {
                var list = new List<DomainevaleurRow>();
                var reader = result.ReadResult();
                try
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new DomainevaleurRow();
                        // Loaded rows are marked Inserted, so a later SaveAsync sends an UPDATE
                        // rather than an INSERT.
                        row.RowState = RowState.Inserted;
                        // Only bc_id, color and type are checked with IsDbNull. The description,
                        // domaine and id columns are read directly.
                        row._current = new DomainevaleurRecord {
                            BcId = (reader.IsDbNull(0) ? ((int?)null) : reader.GetInt32(0)),
                            Color = (reader.IsDbNull(1) ? null : reader.GetString(1)),
                            Description = reader.GetString(2),
                            Domaine = reader.GetInt32(3),
                            Id = reader.GetInt32(4),
                            Type = (reader.IsDbNull(5) ? ((int?)null) : reader.GetInt32(5)) 
                        };
                        // The selector runs after the standard fields are filled, so it can read
                        // extra columns or override values.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        // Clearing the dirty flag after the selector and validation makes a
                        // freshly loaded row count as unchanged. Copying the struct into _original
                        // fixes the id that later UPDATEs use as their key.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The reader is disposed even if a read throws. In that case the callback is
                    // never reached.
                    if (reader != null)
                        reader.Dispose();
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // Clean rows and deleted rows complete at once without any command, but the callback
            // still runs.
            if (!IsDirty)
            {
                if (callback != null) callback();
            }
            else if(this.RowState == RowState.Deleted)
            {
                if (callback != null) callback();
            }
            else
            {
                IsProcessing = true;
                var command = new WebCommand();
                if (this.RowState == RowState.Detached)
                {
                    // LAST_INSERT_ID returns the generated key. For example, if the key is 42, the
                    // Id setter stores 42, which marks the row dirty until the flag is reset
                    // below.
                    command.CommandText = "INSERT INTO " + RealTableName + 
                                " (`bc_id`,`color`,`description`,`domaine`,`id`,`type`) VALUES (" + 
                                _current.BcId.ToSql() + "," + _current.Color.ToSql() + "," + _current.Description.ToSql() + "," + _current.Domaine.ToSql() + "," + _current.Id.ToSql() + "," + _current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";
                    command.ExecuteScalar(result => {
                        try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        // _original is taken after Id is updated, so the next UPDATE's WHERE
                        // clause targets the new key.
                        _original = _current;
                        this.RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                        });
                }
                else
                {
                    // The WHERE clause uses _original.Id, so a changed Id is written to the row
                    // stored under its previous id.
                    command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`color`=" + _current.Color.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`domaine`=" + _current.Domaine.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`type`=" + _current.Type.ToSql() + 
                                " WHERE `id` = " + _original.Id.ToSql();
                    // The record is captured as sent, so _original matches what the server
                    // received even if properties change while the command is pending.
                    var saved = _current;
                    command.ExecuteNonQuery(result => {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        this.RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                        });
                }
            }
        }
        
        public override void Validate()
        {
            base.Validate();
            // The limits are 20 characters for Color and 200 for Description. A Description of 201
            // spaces would receive both the mandatory-field error and the length error.
            if (Color != null && Color.Length > Math.Min(int.MaxValue, 20)) AddError("Color", string.Format(ErrorResources.ContentToLong, 20));
            if (string.IsNullOrWhiteSpace(Description)) AddError("Description", ErrorResources.MandatoryField);
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 200)) AddError("Description", string.Format(ErrorResources.ContentToLong, 200));
        }
        
        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                var originalValue = _current.BcId;
                // With nullable comparison, null equals null, so setting null over null changes
                // nothing.
                if (originalValue == value) return;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        
        [Display(AutoGenerateField = false)]
        public string Color
        {
            get
            {
                return _current.Color;
            }
            set
            {
                // Null and empty string are treated as equal, so switching between them neither
                // marks the row dirty nor raises a notification.
                if ((_current.Color??"") == (value??"")) return;
                if ((_current.Color=="" ? null : _current.Color) == (value=="" ? null : value)) return;
                var originalValue = _current.Color;
                _current.Color = value;
                IsDirty = true;
                ClearErrors("Color");
                // After clearing this property's errors, only the Color length rule is rerun, so
                // the error shows immediately without a full Validate.
                if (Color != null && Color.Length > Math.Min(int.MaxValue, 20)) AddError("Color", string.Format(ErrorResources.ContentToLong, 20));
                OnNotify("Color");
            }
        }
        
        [Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                if ((_current.Description??"") == (value??"")) return;
                if ((_current.Description=="" ? null : _current.Description) == (value=="" ? null : value)) return;
                var originalValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Both Description rules are rerun here, matching the rules in Validate.
                if (string.IsNullOrWhiteSpace(Description)) AddError("Description", ErrorResources.MandatoryField);
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 200)) AddError("Description", string.Format(ErrorResources.ContentToLong, 200));
                OnNotify("Description");
            }
        }
        
        [Display(AutoGenerateField = false)]
        public int Domaine
        {
            get
            {
                return _current.Domaine;
            }
            set
            {
                if (_current.Domaine == value) return;
                var originalValue = _current.Domaine;
                _current.Domaine = value;
                IsDirty = true;
                ClearErrors("Domaine");
                OnNotify("Domaine");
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
                // SaveAsync also uses this setter to store the key returned after an INSERT.
                if (_current.Id == value) return;
                var originalValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        
        [Display(AutoGenerateField = false)]
        public int? Type
        {
            get
            {
                return _current.Type;
            }
            set
            {
                var originalValue = _current.Type;
                if (originalValue == value) return;
                _current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                OnNotify("Type");
            }
        }
        
        /// <summary>
        /// Being a struct, every assignment between _current, _original and _backup makes an
        /// independent copy rather than a shared reference.
        /// </summary>
        private struct DomainevaleurRecord
        {
            public int? BcId;
            public string Color;
            public string Description;
            public int Domaine;
            public int Id;
            public int? Type;
        }
        
        /// <summary>
        /// Charge tous les domainevaleurs pour le domaine de reference.
        /// </summary>
        public static void LoadAsync(int bc, int domaine, Action<List<DomainevaleurRow>> callback)
        {
            // Both values pass through ToSql before being placed in the WHERE clause. The
            // resulting FROM/WHERE text is the loader's Sql, so the default SelectClause columns
            // are kept.
            var loader = new RowLoader<DomainevaleurRow>() { Sql = " FROM " + TableName + " " +
                                                "WHERE bc_id = " + bc.ToSql() + " and domaine = " + domaine.ToSql()};
            LoadAsync(callback, loader);
        }
        
        /// <summary>
        /// Charge toutes les frequences possibles
        /// </summary>
        public static void LoadFrequence(Action<List<DomainevaleurRow>> callback)
        {
            // Uses the same fixed bc_id and domaine filter as LoadFrequenceFormation, but excludes
            // ids 216 through 219.
            var loader = new RowLoader<DomainevaleurRow>() { Sql = " FROM " + TableName + " " +
                                                "WHERE bc_id = -1 and domaine = 7 and (id not in (216, 217, 218, 219))"};
            LoadAsync(callback, loader);
        }
        
        /// <summary>
        /// Charge toutes les frequences pour la formation
        /// </summary>
        public static void LoadFrequenceFormation(Action<List<DomainevaleurRow>> callback)
        {
            // Returns every row for the fixed bc_id and domaine, with no id exclusions.
            var loader = new RowLoader<DomainevaleurRow>() { Sql = " FROM " + TableName + " " +
                                                "WHERE bc_id = -1 and domaine = 7"};
            LoadAsync(callback, loader);
        }
    }
}
