using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

using SyvoRio.Helpers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Row type for the entite table; the column values live in an EntiteRecord struct so that
    /// whole-row snapshots can be taken and restored by plain assignment.
    /// </summary>
    public class EntiteRow: Row, IEditableObject
    {
#region EntiteRecord struct
        /// <summary>
        /// Because this is a struct, assigning it to another field copies all three values, which
        /// keeps _current, _original and the boxed _backup independent of each other.
        /// </summary>
        struct EntiteRecord
        {
            public int? BcId;
            public string Description;
            public int Id;
        }
#endregion
        EntiteRecord _current;
        /// <summary>
        /// Values as last loaded or saved; SaveAsync uses its Id in the UPDATE WHERE clause so that
        /// changing Id still targets the stored row.
        /// </summary>
        EntiteRecord _original;
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
        /// </summary>
        object _backup;
        /// <summary>
        /// IsDirty as it was at BeginEdit, restored by CancelEdit.
        /// </summary>
        bool _backupIsDirty;

        public EntiteRow(): base()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot instead of overwriting it.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;

            // Restores every field at once and clears _backup, which ends the edit.
            _current = (EntiteRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;

            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // While a save or delete is pending the call is ignored and the callback is not
            // invoked.
            if (IsProcessing)
                return;

            IsProcessing = true;

            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };

            command.ExecuteNonQuery(
                result =>
                {
                    // On a failed read IsProcessing is reset so later calls are not blocked, and
                    // the exception is rethrown before any state changes.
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
            // Keeps the edited values and drops the snapshot; IsDirty is left set so a later
            // SaveAsync still writes them.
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

        /// <summary>
        /// TableName carries the alias t used by SelectClause, while write statements use
        /// RealTableName without an alias.
        /// </summary>
        public static string TableName = "entite t";
        public static string RealTableName = "entite";

        public static void LoadAsync(Action<List<EntiteRow>> callback, RowLoader<EntiteRow> rowLoader = null)
        {
            // With no loader this builds "SELECT t.bc_id,t.description,t.id FROM entite t"; a
            // loader's Sql replaces the whole FROM part, so it must begin with its own FROM.
            var command = (rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select);
            // Replace acts on every "SELECT" in the text, not just the first.
            command = command.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
            command = command + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

            var webCommand = new WebCommand { CommandText = command, IsSynchronizedWithDispatcher = false };

            webCommand.ExecuteReader(
                result =>
                {
                    
                    var list = new List<EntiteRow>();

                    using (var reader = result.ReadResult())
                    {
                        var rowSelector = rowLoader == null ? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            var row = new EntiteRow();
                            // Loaded rows are marked Inserted so that SaveAsync issues an UPDATE
                            // for them rather than an INSERT.
                            row.RowState = RowState.Inserted;
                            // Ordinals 0, 1 and 2 follow SelectClause's column order, so a custom
                            // Select must keep that order; Id is read without a null check.
                            row._current = new EntiteRecord
                            {
                                BcId = reader.IsDbNull(0) ? (int?) null : reader.GetInt32(0),
                                Description = reader.IsDbNull(1) ? (string) null : reader.GetString(1),
                                Id = reader.GetInt32(2)
                            };

                            if (rowSelector != null)
                                rowSelector(reader, row);

                            row.Validate();
                            // Fields were set directly, bypassing the setters, and IsDirty is
                            // cleared after Validate so a freshly loaded row counts as unchanged.
                            row.IsDirty = false;
                            row._original = row._current;

                            list.Add(row);
                        }
                    }

                    // The list is handed to the callback through the dispatcher, since the result
                    // is handled with IsSynchronizedWithDispatcher off.
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            );
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // Clean rows and deleted rows complete at once with the callback and send nothing.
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

            // Detached rows are inserted; all others are updated by _original.Id, so an edited Id
            // is written as a new value.
            if (RowState == RowState.Detached)
            {
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`id`) VALUES (" 
                    + _current.BcId.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + ")";
            }
            else
            {
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`description`=" 
                    + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
            }

            // The values captured here, not any edits made while waiting, become _original once
            // the write succeeds.
            var saved = _current;
            command.ExecuteNonQuery(
                result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // After a successful write the row counts as stored, so the next save is an
                    // UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                }
            );
        }

        public const int FieldCount = 3;
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id";

        public override void Validate()
        {
            base.Validate();
            // The limit works out to 100, so a 101-character description adds an error.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                // Setting the same value leaves IsDirty and the errors untouched and raises no
                // notification.
                if (_current.BcId == value) return;
                var previous_value = _current.BcId;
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
                // Null and "" count as equal, so switching between them does not mark the row
                // dirty.
                if ((_current.Description == null ? "" : _current.Description) == (value == null ? "" : value)) return;
                if ((_current.Description == "" ? (string) null : _current.Description) == (value == "" ? (string) null : value)) return;
                var previous_value = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // The length rule is rechecked on each set so the error shows up immediately.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Description");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                if (_current.Id == value) return;
                var previous_value = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        /// <summary>
        /// Loads only the rows whose bc_id equals the given value by passing a loader that supplies
        /// its own FROM and WHERE.
        /// </summary>
        public static void LoadAsync(int bc_id, Action<List<EntiteRow>> callback)
        {
            var rowLoader = new RowLoader<EntiteRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()
            };

            LoadAsync(callback, rowLoader);
        }
    }
}
