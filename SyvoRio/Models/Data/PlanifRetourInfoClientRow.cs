/*
 * Maps one row of the planif_retour_info_client table (a bc_id key plus three nullable text
 * fields) to an editable object. LoadAsync builds a SELECT, reads each result row by column
 * position into a record and marks it clean. SaveAsync sends an INSERT for a detached row and
 * otherwise an UPDATE keyed on the last saved bc_id; DeleteAsync removes the row by its current
 * bc_id. Every write sets IsProcessing until its callback runs, and further calls are ignored
 * meanwhile. BeginEdit, CancelEdit and EndEdit keep a snapshot of the record so edits can be
 * rolled back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
    public class PlanifRetourInfoClientRow: Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the four columns in SelectClause, which LoadAsync reads by positions 0 to 3.
        /// </summary>
        public const int FieldCount = 4;
        public const string SelectClause = "SELECT" +
			" t.bc_id" +
			",t.courriel" +
			",t.nom" +
			",t.telephone";
        /// <summary>
        /// Carries the alias t that the t. prefixes in SelectClause rely on; writes use
        /// RealTableName, which has no alias.
        /// </summary>
        public static string TableName = "planif_retour_info_client t";
        public static string RealTableName = "planif_retour_info_client";

        /// <summary>
        /// Holding the values in a struct lets a plain assignment copy them, which is how _original
        /// and the edit snapshot are taken.
        /// </summary>
        private struct PlanifRetourInfoClientRecord
        {
            public int BcId;
            public string Courriel;
            public string Nom;
            public string Telephone;
        }

        /// <summary>
        /// Holds a boxed copy of _current while an edit is open; null means no edit is in progress.
        /// </summary>
        private object _backup = null;
        private bool _backupIsDirty;
        private PlanifRetourInfoClientRecord _current;
        /// <summary>
        /// Values as last loaded or saved; its BcId is the key that UPDATE targets, so a changed
        /// BcId still finds the stored row.
        /// </summary>
        private PlanifRetourInfoClientRecord _original;
        
        public PlanifRetourInfoClientRow()
        {
            // Runs the base rules on the empty record; all strings are null here, so no length
            // error can be added.
            Validate();
        }
        
        public void BeginEdit()
        {
            // Nested BeginEdit calls keep the first snapshot, so CancelEdit rolls back to where
            // the outermost edit began.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (PlanifRetourInfoClientRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // Notifies with an empty name rather than once per field, because any of the four
            // fields may have been restored.
            OnNotify("");
        }
        
        public void DeleteAsync(System.Action callback)
        {
            // A second call while a save or delete is pending is dropped without running its
            // callback.
            if (IsProcessing) return;
            IsProcessing = true;
            
            var command = new WebCommand()
            {
                CommandText = "DELETE FROM " + PlanifRetourInfoClientRow.RealTableName + " WHERE `bc_id` = " + _current.BcId.ToSql()
            };
            
            command.ExecuteNonQuery(result =>
            {
                // A failed result clears IsProcessing before rethrowing so the row can be used
                // again; the callback does not run in that case.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                // Clearing IsDirty makes a later SaveAsync only run its callback instead of
                // writing the deleted row again.
                IsDirty = false;
                
                if (callback != null) callback();
            });
        }
        
        public void EndEdit()
        {
            // Keeps the edited values and drops the snapshot, so a later CancelEdit has nothing to
            // restore.
            _backup = null;
        }
        
        protected override void OnBeginEdit()
        {
        }
        
        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(System.Action<List<PlanifRetourInfoClientRow>> callback, RowLoader<PlanifRetourInfoClientRow> rowLoader = null)
        {
            // With no loader or an empty Select, the default column list is used; a custom list
            // must keep the same column order, because rows are read by position.
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// String.Replace swaps every occurrence of SELECT, so Distinct turns the statement
			// into SELECT DISTINCT.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // A loader's Sql replaces the whole FROM part, so it must contain its own FROM clause;
            // for example no loader gives SELECT t.bc_id,t.courriel,t.nom,t.telephone FROM
            // planif_retour_info_client t.
            var commandText = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            
            var command = new WebCommand()
            {
                CommandText = commandText,
                IsSynchronizedWithDispatcher = false
            };
                
            command.ExecuteReader(result =>
            {
                var reader = result.ReadResult();
                var selector = rowLoader == null ? null : rowLoader.Selector;
                var list = new List<PlanifRetourInfoClientRow>();

                try
                {
                    while (reader.Read())
                    {
                        // Loaded rows get RowState.Inserted, meaning they already exist in the
                        // table, so SaveAsync will send an UPDATE for them.
                        var row = new PlanifRetourInfoClientRow()
                        {
                            RowState = RowState.Inserted,
                        
                            _current = new PlanifRetourInfoClientRecord()
                            {
                            BcId = reader.GetInt32(0),
                        
                            Courriel = reader.IsDbNull(1) ? null : reader.GetString(1),
                        
                            Nom = reader.IsDbNull(2) ? null : reader.GetString(2),
                        
                            Telephone = reader.IsDbNull(3) ? null : reader.GetString(3)
                            }
                        
                        };
                        // The selector may set extra values from the same reader before the row is
                        // validated and marked clean.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        // Clearing IsDirty after the initializer and selector means values set
                        // while loading do not count as unsaved changes.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    if (reader != null) reader.Dispose();
                }
                // The callback gets the list even when it is empty, and it runs only after the
                // reader is disposed.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        
        public void SaveAsync(System.Action callback)
        {
            if (IsProcessing) return;
            
            if (!IsDirty)
            {
                if (callback != null) callback();
            }
            else if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }
            else
            {
                IsProcessing = true;

                var command = new WebCommand();

                // Captures the values being sent so _original matches what was written, even if
                // fields change before the reply arrives.
                var saved = _current;
                // Detached marks a row never stored, as with a new instance; loaded and saved rows
                // carry Inserted.
                if (RowState == RowState.Detached)
                {
                    command.CommandText = "INSERT INTO "+PlanifRetourInfoClientRow.RealTableName+" (`bc_id`,`courriel`,`nom`,`telephone`) VALUES (" + 
                        _current.BcId.ToSql() + "," + 
                        _current.Courriel.ToSql() + "," + 
                        _current.Nom.ToSql() + "," + 
                        _current.Telephone.ToSql() + 
                        ");SELECT LAST_INSERT_ID();";
                    
                    command.ExecuteScalar(result =>
                    {
                        // The scalar result is read only to surface an error; bc_id comes from the
                        // record and is not taken from LAST_INSERT_ID.
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;

                        if (callback != null) callback();
                    });
                }
                else
                {
                    command.CommandText = "UPDATE " + PlanifRetourInfoClientRow.RealTableName + " SET " +
                        "`bc_id`=" + _current.BcId.ToSql() + "," +
                        "`courriel`=" + _current.Courriel.ToSql() + "," +
                        "`nom`=" + _current.Nom.ToSql() + "," +
                        "`telephone`=" + _current.Telephone.ToSql() +
                        " WHERE `bc_id` = " + _original.BcId.ToSql();
                    
                    command.ExecuteNonQuery(result =>
                    {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        RowState = RowState.Inserted;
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
            
            // Math.Min(Int32.MaxValue, 255) is 255, so a 256-character value gets a ContentToLong
            // error naming 255.
            if (Courriel != null && Courriel.Length > Math.Min(Int32.MaxValue, 255)) AddError("Courriel", String.Format(ErrorResources.ContentToLong, 255));
            
            if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 255)) AddError("Nom", String.Format(ErrorResources.ContentToLong, 255));
            
            if (Telephone != null && Telephone.Length > Math.Min(Int32.MaxValue, 255)) AddError("Telephone", String.Format(ErrorResources.ContentToLong, 255));
        }

        [Display(AutoGenerateField = false)]
        public int BcId
        {
            get
            {
                return _current.BcId;
            }
            
            set
            {
                // An unchanged value returns early so IsDirty and notifications stay untouched; no
                // length rule applies to an int, so only its errors are cleared.
                if (_current.BcId == value) return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Courriel
        {
            get
            {
                return _current.Courriel;
            }
            
            set
            {
                // Together with the next check, null and the empty string count as equal, so
                // setting "" on a null field (or the reverse) changes nothing and leaves the row
                // clean.
                if ((_current.Courriel == null ? "" : _current.Courriel) == (value == null ? "" : value)) return;
                if ((_current.Courriel == "" ? null : _current.Courriel) == (value == "" ? null : value)) return;
                var oldValue = _current.Courriel;
                _current.Courriel = value;
                IsDirty = true;
                ClearErrors("Courriel");
                // Rechecks only this field's length right away, so its errors are current without
                // a full Validate.
                if (Courriel != null && Courriel.Length > Math.Min(Int32.MaxValue, 255)) AddError("Courriel", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Courriel");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Nom
        {
            get
            {
                return _current.Nom;
            }
            
            set
            {
                if ((_current.Nom == null ? "" : _current.Nom) == (value == null ? "" : value)) return;
                if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value)) return;
                var oldValue = _current.Nom;
                _current.Nom = value;
                IsDirty = true;
                ClearErrors("Nom");
                // Same 255-character limit as in Validate, applied just to Nom after its old
                // errors are cleared.
                if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 255)) AddError("Nom", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Nom");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Telephone
        {
            get
            {
                return _current.Telephone;
            }
            
            set
            {
                if ((_current.Telephone == null ? "" : _current.Telephone) == (value == null ? "" : value)) return;
                if ((_current.Telephone == "" ? null : _current.Telephone) == (value == "" ? null : value)) return;
                var oldValue = _current.Telephone;
                _current.Telephone = value;
                IsDirty = true;
                ClearErrors("Telephone");
                // Same 255-character limit as in Validate, applied just to Telephone after its old
                // errors are cleared.
                if (Telephone != null && Telephone.Length > Math.Min(Int32.MaxValue, 255)) AddError("Telephone", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Telephone");
            }
        }
    }
}
