/*
 * Maps rows of the rapport_visite_choix table to an editable, bindable object. Each row holds
 * three columns: bc_id, choix and id. Loading builds rows on a background reader and posts the
 * finished list to the UI dispatcher. Saving sends an INSERT for Detached rows, which reads back
 * the new key, and an UPDATE otherwise, addressed by the last persisted Id. BeginEdit, CancelEdit
 * and EndEdit roll back in-memory edits by keeping a boxed copy of the value-type record, and
 * IsProcessing keeps a save or delete from starting while one is still pending.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls.Navigation;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class RapportVisiteChoixRow: Row, IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause, which the reader reads by index: bc_id at 0, choix at
        /// 1, id at 2.
        /// </summary>
        public const int FieldCount = 3;
        public const string SelectClause = "SELECT t.bc_id,t.choix,t.id";

        public static string TableName;
        /// <summary>
        /// The bare name, with no alias, which the INSERT, UPDATE and DELETE statements need.
        /// </summary>
        public static string RealTableName;
        
        private RapportVisiteChoixRecord _current;
        private RapportVisiteChoixRecord _original;
        /// <summary>
        /// Non-null only between BeginEdit and EndEdit or CancelEdit, and holds the record as it
        /// was when the edit opened.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        
        static RapportVisiteChoixRow()
        {
            TableName = "rapport_visite_choix t";
            RealTableName = "rapport_visite_choix";
        }

        public RapportVisiteChoixRow()
        {
            Validate();
        }


        public void BeginEdit()
        {
            if (_backup != null) return;
            // Boxing the struct stores a copy, so later setter calls on _current leave the
            // snapshot unchanged.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;

            // Restores the pre-edit values and dirty flag, then revalidates so the Choix length
            // error matches the restored text.
            _current = (RapportVisiteChoixRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // Set before the request is sent, so a second delete or save on this row is ignored
            // until the reply arrives.
            IsProcessing = true;

            WebCommand command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };

            command.ExecuteNonQuery(result =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                // Marks the row Deleted, so a later SaveAsync returns without writing.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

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
                RowChanged(this);
        }

        public static void LoadAsync(Action<List<RapportVisiteChoixRow>> callback, RowLoader<RapportVisiteChoixRow> rowLoader = null)
        {
            // A loader with an empty Select uses the default bc_id, choix, id list; custom text
            // must keep that column order for the reader below.
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // Loader Sql replaces the whole FROM part, so it has to name the table itself, as
            // LoadBcAsync does.
            var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

            WebCommand command = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result =>
            {
                var list = new List<RapportVisiteChoixRow>();
                WebReader reader = result.ReadResult();
                try
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Rows from the database start as Inserted, which makes SaveAsync issue an
                        // UPDATE rather than an INSERT for them.
                        RapportVisiteChoixRow row = new RapportVisiteChoixRow { RowState = RowState.Inserted, _current = new RapportVisiteChoixRecord
                        {
                            BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
                            Choix = reader.IsDbNull(1) ? null : reader.GetString(1),
                            Id = reader.GetInt32(2),
                        }};

                        if (selector != null)
                            selector(reader, row);

                        row.Validate();
                        // Any change the selector made is discarded from the dirty flag, so a
                        // freshly loaded row reports clean.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The reader is disposed even when reading or building a row throws, and in
                    // that case the callback is never called.
                    if (reader != null)
                        reader.Dispose();
                }

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    callback(list);
                });
            });
        }
        	
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // With no pending change there is nothing to send, and the callback still runs once,
            // synchronously.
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
            WebCommand command = new WebCommand();

            if (RowState == RowState.Detached)
            {
                // The new row's id is sent as well, and the reply to LAST_INSERT_ID() is then
                // assigned back to Id.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`choix`,`id`) VALUES (" +
                        _current.BcId.ToSql() + "," +
                        _current.Choix.ToSql() + "," +
                        _current.Id.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // The baseline is taken after Id holds the server key, so the next UPDATE
                    // targets that key.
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
                // Every column is rewritten, including id, and the row is found by its last
                // persisted Id.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql()
                            + ",`choix`=" + _current.Choix.ToSql()
                            + ",`id`=" + _current.Id.ToSql()
                            + " WHERE `id` = " + _original.Id.ToSql();
                var saved = _current;
                command.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // Uses the snapshot taken before sending rather than _current, so edits made
                    // while waiting stay out of the baseline.
                    _original = saved;

                    // RowState Inserted here means persisted; it stays the same after an UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }

        public override void Validate()
        {
            base.Validate();

            // Math.Min(int.MaxValue, 255) is 255, so only text of 256 characters or more adds a
            // Choix error.
            if (Choix != null && Choix.Length > Math.Min(int.MaxValue, 255))
                AddError("Choix", String.Format(ErrorResources.ContentToLong,255));
        }

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                // Nullable comparison: null to null returns early, and null to 5 counts as a
                // change that marks the row dirty.
                if (_current.BcId == value)
                    return;

                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        

        [Display(AutoGenerateField = false)]
        public string Choix
        {
            get { return _current.Choix; }
            set
            {
                var oldValue = _current.Choix;
                // Null and "" are treated as the same value, so swapping one for the other does
                // not dirty the row.
                if ((_current.Choix == null ? "" : _current.Choix) == (value == null ? "" : value))
                    return;
                if ((_current.Choix == "" ? null : _current.Choix) == (value == "" ? null : value))
                    return;

                _current.Choix = value;
                IsDirty = true;
                ClearErrors("Choix");

                // Rechecked on every change, so the error appears as soon as the text passes 255
                // characters and clears once it is shortened.
                if (Choix != null && Choix.Length > Math.Min(int.MaxValue, 255))
                    AddError("Choix", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("Choix");
            }
        }
                

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // An unchanged Id does not dirty the row. A changed Id is written by the next
                // UPDATE, while the WHERE clause still uses the old one from _original.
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
        /// Loads only rows whose bc_id equals the argument, reusing the default column list with a
        /// custom FROM ... WHERE clause.
        /// </summary>
        public static void LoadBcAsync(int bc_id, Action<List<RapportVisiteChoixRow>> callback)
        {
            var loader = new RowLoader<RapportVisiteChoixRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql(),
            };
            LoadAsync(callback, loader);
        }				
        /// <summary>
        /// A value type, so _original, _current and the boxed _backup each hold an independent copy
        /// of these three fields.
        /// </summary>
        private struct RapportVisiteChoixRecord
        {
            public int? BcId;
            public string Choix;
            public int Id;
        }
    }
}
