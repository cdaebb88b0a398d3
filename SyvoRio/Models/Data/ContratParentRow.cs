/*
 * Maps rows of the contrat_parent table, keyed by contrat_id together with personne_id, to
 * editable objects. Setters update the private _current record, mark the row dirty and re-check
 * PersonneId, which is mandatory and at most 255 characters. LoadAsync reads all three columns
 * into records and posts the list to the UI dispatcher. SaveAsync inserts a detached row or
 * updates the row found by the key held in _original, and DeleteAsync deletes by the current key.
 * IsProcessing blocks a second save or delete while one is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class ContratParentRow : Row, IEditableObject
    {
        public const int FieldCount = 3;

        public const string SelectClause = "SELECT t.contrat_id,t.pct,t.personne_id";

        /// <summary>
        /// A struct, so the snapshots in _backup, _original and saved are independent copies of all
        /// three fields.
        /// </summary>
        private struct ContratParentRecord
        {
            public int ContratId;

            public decimal Pct;

            public string PersonneId;
        }


        /// <summary>
        /// Boxed copy taken by BeginEdit; null means no edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        public static string TableName = "contrat_parent" + " t";
 
        public static string RealTableName = "contrat_parent";

        private ContratParentRecord _current;

        /// <summary>
        /// Key as last loaded or saved; the UPDATE matches on both of its fields, so changing
        /// ContratId or PersonneId moves the stored row instead of missing it.
        /// </summary>
        private ContratParentRecord _original;
 
        [Display(AutoGenerateField = false)]
        public int ContratId
        {
            get
            {
                return _current.ContratId;
            }
            set
            {
                if (_current.ContratId == value)
                {
                    return;
                }
                var oldValue = _current.ContratId;
                _current.ContratId = value;
                IsDirty = true;
                ClearErrors("ContratId");
                OnNotify("ContratId");
            }
        }

        [Display(AutoGenerateField = false)]
        public decimal Pct
        {
            get
            {
                return _current.Pct;
            }
            set
            {
                if (_current.Pct == value)
                {
                    return;
                }
                var oldValue = _current.Pct;
                _current.Pct = value;
                IsDirty = true;
                ClearErrors("Pct");
                OnNotify("Pct");
            }
        }

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }
            set
            {
                // Null and "" compare as equal here, so switching between them does not mark the
                // row dirty.
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                if (string.IsNullOrEmpty(_current.PersonneId) && string.IsNullOrEmpty(value)) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // A blank or whitespace-only value such as "  " gets MandatoryField; a
                // 256-character value gets ContentToLong formatted with 255.
                if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null) {
                    if (PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                }
                OnNotify("PersonneId");
            }
        }


        /// <summary>
        /// The contrat_id &gt; 0 condition means a contrat_id of 0 or below returns an empty list.
        /// </summary>
        public static void LoadAsync(int contrat_id, Action<List<ContratParentRow>> callback)
        {
            var rowLoader = new RowLoader<ContratParentRow>();
            rowLoader.Sql = " FROM " + TableName
                + " WHERE contrat_id > 0 and contrat_id = " + contrat_id.ToSql();

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// With PersonneId null, Validate gives a new row a MandatoryField error on PersonneId
        /// until one is set.
        /// </summary>
        public ContratParentRow()
        {
            Validate();
        }

        /// <summary>
        /// Later calls keep the first snapshot, so CancelEdit restores the state from before the
        /// first BeginEdit.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and dirty flag, re-validates against the restored values and sends
        /// one notification with an empty property name.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (ContratParentRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// The row is located by both key columns taken from _current; on success it becomes
        /// Deleted and clean, and a failed read resets IsProcessing before rethrowing.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var cmd = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `contrat_id` = " + _current.ContratId.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql()
            };
	     	cmd.ExecuteNonQuery(result =>
            {
		        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
				IsDirty = false;
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Discards the snapshot, keeping the edits and the dirty flag.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }


        protected override void OnBeginEdit()
        {
            
        }

        private void OnRowChanged()
        {
            if (RowChanged != null)
            {
				RowChanged(this);
            }
        }

        /// <summary>
        /// Builds the statement from the loader's Select, Distinct and Sql, falling back to
        /// SelectClause and the whole aliased table; all three columns are read without null
        /// checks.
        /// </summary>
        public static void LoadAsync(Action<List<ContratParentRow>> callback, RowLoader<ContratParentRow> rowLoader = null)
        {
            string select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", (rowLoader == null || !rowLoader.Distinct) ? "SELECT" : "SELECT DISTINCT");
            var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            var cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            cmd.ExecuteReader(result =>
            {
                var list = new List<ContratParentRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Marked Inserted so that saving a loaded row produces an UPDATE.
                        var rowAdded = new ContratParentRow
                        {
                            RowState = RowState.Inserted,
                            _current = new ContratParentRecord
                            {
                                ContratId = reader.GetInt32(0),
                                Pct = reader.GetDecimal(1),
                                PersonneId = reader.GetString(2)
                            }
                        };
                        if (selector != null) selector(reader, rowAdded);
                        rowAdded.Validate();
                        // Cleared after any selector writes and Validate, then _original is copied
                        // so the UPDATE key matches what was loaded.
                        rowAdded.IsDirty = false;
                        rowAdded._original = rowAdded._current;
                        list.Add(rowAdded);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// A processing row returns without a callback; a clean or deleted row calls back
        /// immediately.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            if (!IsDirty)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            IsProcessing = true;
            var cmd = new WebCommand();
            // Copied before either branch so both the INSERT and the UPDATE record the values that
            // were sent; unlike a generated Id, there is no key to read back.
            var saved = _current;
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`contrat_id`,`pct`,`personne_id`) VALUES ("
                    + _current.ContratId.ToSql() + "," + _current.Pct.ToSql() + "," + _current.PersonneId.ToSql()
                     + ")";
            }
            else
            {
            // Matching on the _original key lets an edit change ContratId or PersonneId and still
            // update the row stored under the old key.
            cmd.CommandText = "UPDATE " + RealTableName + " SET `contrat_id`=" + _current.ContratId.ToSql() + ",`pct`=" + _current.Pct.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + " WHERE `contrat_id` = " + _original.ContratId.ToSql() + " AND `personne_id` = " + _original.PersonneId.ToSql();
            }
            cmd.ExecuteNonQuery(result =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // After an INSERT the row becomes Inserted, so the next save issues an UPDATE
                // keyed on the saved values.
                RowState = RowState.Inserted;
                _original = saved;
                IsProcessing = false;
				IsDirty = false;
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Applies the same mandatory and 255-character PersonneId rules as the setter, for rows
        /// filled without setters.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null) {
                if (PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            }
        }
    }
}
