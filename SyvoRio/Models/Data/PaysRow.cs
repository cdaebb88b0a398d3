/*
 * Keeps one row of the pays table in memory as an editable record and moves it to and from the
 * server as SQL text sent through WebCommand. LoadAsync builds a SELECT, turns each result row
 * into a PaysRow marked Inserted and clean, and hands the list to the callback on the dispatcher.
 * Property setters mark the row dirty and revalidate that one field, while BeginEdit, CancelEdit
 * and EndEdit take and restore a snapshot of the record. SaveAsync then sends an INSERT or an
 * UPDATE keyed by the id last loaded or saved, and DeleteAsync removes the row by its current id;
 * IsProcessing makes a second save or delete return while one is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Models.Data;
using SyvoRio.Helpers;
using System.Windows;

namespace SyvoRio.Models.Data
{
    public class PaysRow : Row, IEditableObject
    {
        public const int FieldCount = 3;
        /// <summary>
        /// Column order sets the ordinals LoadAsync reads (0 alpha2, 1 id, 2 nom), so a custom
        /// rowLoader.Select must keep it.
        /// </summary>
        public const string SelectClause = "SELECT t.alpha2,t.id,t.nom";
        /// <summary>
        /// Carries the alias t that SelectClause columns refer to, while RealTableName is the bare
        /// name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
        /// <summary>
        /// Passes " FROM pays t", the same text the two-argument overload falls back to, so this
        /// loads the whole table.
        /// </summary>
        public static void LoadAsync(Action<List<PaysRow>> callback)
        {
            var rowLoader = new RowLoader<PaysRow> { Sql = " FROM " + TableName };
            LoadAsync(callback, rowLoader);
        }

        static PaysRow()
        {
            TableName = "pays t";
            RealTableName = "pays";
        }

        /// <summary>
        /// Being a struct, assigning it to _backup, _original or saved copies the fields, so later
        /// setter writes to _current leave those snapshots untouched.
        /// </summary>
        private struct PaysRecord
        {
            public string Alpha2;
            public int Id;
            public string Nom;
        }

        /// <summary>
        /// Null means no edit is open; otherwise it holds a boxed copy of _current.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private PaysRecord _current;
        /// <summary>
        /// Record as last loaded or saved; its Id is the WHERE key of the UPDATE, so editing Id
        /// still targets the stored row.
        /// </summary>
        private PaysRecord _original;

        public PaysRow()
        {
            // Runs the rules on the empty record, so a new row starts with mandatory-field errors
            // on Alpha2 and Nom.
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, keeping the first snapshot until EndEdit or
            // CancelEdit clears it.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            // Restores the record and dirty flag, then reruns Validate because the setters left
            // per-field errors for values that are now gone.
            _current = (PaysRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // Notifies once with an empty property name rather than once per field.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText =
                    "DELETE FROM " + RealTableName +
                    " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery(
                result =>
                {
                    // On a server error IsProcessing is reset before rethrowing, so the row can be
                    // saved or deleted again; its state and dirty flag stay unchanged.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
        }

        public void EndEdit()
        {
            // Drops the snapshot while keeping the edits and the dirty flag.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<PaysRow>> callback, RowLoader<PaysRow> rowLoader = null)
        {
            // With no loader this gives "SELECT t.alpha2,t.id,t.nom FROM pays t"; with Distinct
            // set it becomes "SELECT DISTINCT t.alpha2,..."; an empty Sql falls back to " FROM " +
            // TableName.
            string cmd = (rowLoader != null && rowLoader.Select != "")
                ? rowLoader.Select
                : SelectClause;
            cmd = cmd.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            cmd += (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName;

            var command = new WebCommand
            {
                CommandText = cmd,
                IsSynchronizedWithDispatcher = false
            };
            // The handler is not synchronized with the dispatcher, which is why the finished list
            // reaches the callback through Dispatcher.BeginInvoke below.
            command.ExecuteReader(result =>
            {
                var reader = result.ReadResult();
                var selector = (rowLoader != null) ? rowLoader.Selector : null;
                var list = new List<PaysRow>();
                try
                {
                    while (reader.Read())
                    {
                        var t = new PaysRow();
                        // Inserted marks the row as already stored, so a later SaveAsync sends an
                        // UPDATE rather than an INSERT.
                        t.RowState = RowState.Inserted;
                        t._current = new PaysRecord
                        {
                            Alpha2 = reader.GetString(0),
                            Id = reader.GetInt32(1),
                            Nom = reader.GetString(2)
                        };
                        // The selector runs after the three standard fields are filled and before
                        // validation; any setter it calls dirties the row, which the next lines
                        // undo.
                        if (selector != null) selector(reader, t);
                        t.Validate();
                        t.IsDirty = false;
                        // Taken after the selector, so the UPDATE key reflects what the selector
                        // left.
                        t._original = t._current;
                        list.Add(t);
                    }
                }
                finally
                {
                    // The reader is disposed even if a read throws, in which case no list reaches
                    // the callback.
                    if (reader != null) reader.Dispose();
                }

                Deployment.Current.Dispatcher.BeginInvoke(delegate { callback(list); });
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // A clean or deleted row sends nothing but still gets its callback; a call made while
            // IsProcessing is set returns without one.
            if (!IsDirty)
            { if (callback != null) callback(); return; }
            if (RowState == RowState.Deleted)
            { if (callback != null) callback(); return; }
            IsProcessing = true;

            var command = new WebCommand();
            // A Detached row gets an INSERT; every other state that reaches here gets an UPDATE.
            if (RowState == RowState.Detached)
            {
                command.CommandText =
                    "INSERT INTO " + RealTableName +
                    " (`alpha2`,`id`,`nom`) VALUES (" +
                    _current.Alpha2.ToSql() + 
                    "," + _current.Id.ToSql() + 
                    "," + _current.Nom.ToSql() + 
                    ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // Writing the returned LAST_INSERT_ID through the Id setter dirties the row
                    // and notifies, and IsDirty is cleared just below.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // Keyed on the saved id, so changing Id from 5 to 7 sends "...,`id`=7,... WHERE
                // `id` = 5".
                command.CommandText =
                    "UPDATE " + RealTableName + " SET " +
                    "`alpha2`=" + _current.Alpha2.ToSql() + 
                    ",`id`=" + _current.Id.ToSql() + 
                    ",`nom`=" + _current.Nom.ToSql() + 
                    " WHERE `id` = " + _original.Id.ToSql();
                // Copies the record as sent, so edits made while the command runs stay unsaved and
                // _original matches what the server holds.
                var saved = _current;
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

        /// <summary>
        /// Alpha2 must be non-blank and at most 2 characters, and Nom non-blank and at most 255;
        /// "ABC" for Alpha2 adds ContentToLong with 2. Id has no rule.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (string.IsNullOrWhiteSpace(Alpha2))
                AddError("Alpha2", ErrorResources.MandatoryField);
            if ((Alpha2 ?? "").Length > Math.Min(int.MaxValue, 2))
                AddError("Alpha2", string.Format(ErrorResources.ContentToLong, 2));
            if (string.IsNullOrWhiteSpace(Nom))
                AddError("Nom", ErrorResources.MandatoryField);
            if ((Nom ?? "").Length > Math.Min(int.MaxValue, 255))
                AddError("Nom", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// AutoGenerateField false keeps this property out of fields that DataAnnotations-aware
        /// controls generate on their own.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Alpha2
        {
            get { return _current.Alpha2; }
            set
            {
                // Null and empty count as the same value, so replacing null with "" neither
                // dirties the row nor notifies.
                if ((_current.Alpha2 ?? "") == (value ?? "")) return;
                if ((_current.Alpha2 == "" ? null : _current.Alpha2) == (value == "" ? null : value)) return;
                _current.Alpha2 = value;
                IsDirty = true;
                // Only this field's errors are cleared and re-added, using the same rules as
                // Validate.
                ClearErrors("Alpha2");
                if (string.IsNullOrWhiteSpace(Alpha2))
                    AddError("Alpha2", ErrorResources.MandatoryField);
                if ((Alpha2 ?? "").Length > Math.Min(int.MaxValue, 2))
                    AddError("Alpha2", string.Format(ErrorResources.ContentToLong, 2));
                OnNotify("Alpha2");
            }
        }
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // No rule applies to Id, so its error list is only cleared.
                if (_current.Id == value) return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Nom
        {
            get { return _current.Nom; }
            set
            {
                if ((_current.Nom ?? "") == (value ?? "")) return;
                if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value)) return;
                _current.Nom = value;
                IsDirty = true;
                ClearErrors("Nom");
                if (string.IsNullOrWhiteSpace(Nom))
                    AddError("Nom", ErrorResources.MandatoryField);
                if ((Nom ?? "").Length > Math.Min(int.MaxValue, 255))
                    AddError("Nom", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Nom");
            }
        }
    }
}
