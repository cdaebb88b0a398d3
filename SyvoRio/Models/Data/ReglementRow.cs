/*
 * Holds one row of the reglement table (a code, start and end dates, a description and an id) as
 * an editable, self-validating object saved and loaded as SQL text through WebCommand. All field
 * values sit in the private ReglementRecord struct. BeginEdit copies that struct into _backup for
 * CancelEdit. LoadAsync and each successful save copy it into _original, whose Id keys the UPDATE.
 * Setters flag the row dirty, clear and recheck their own errors and notify. SaveAsync picks
 * INSERT for Detached rows and UPDATE otherwise, and DeleteAsync marks the row Deleted once the
 * server confirms.
 */
namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel.DataAnnotations;
    using SyvoRio.Helpers;

    public class ReglementRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Equals the five columns of SelectClause, which LoadAsync reads by ordinals 0 to 4 in
        /// alphabetical column order, with id last.
        /// </summary>
        public const int FieldCount = 5;
        /// <summary>
        /// A custom Select from a RowLoader has to keep these columns first and in this order,
        /// since the reader uses fixed positions.
        /// </summary>
        public const string SelectClause = "SELECT t.code,t.date_debut,t.date_fin,t.description,t.id";

        /// <summary>
        /// Holds a boxed copy of _current while an edit is open and null otherwise; _backupIsDirty
        /// records the dirty flag at the same moment.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private ReglementRecord _current;
        /// <summary>
        /// Snapshot of the stored values; its Id identifies the database row in UPDATE even after
        /// the Id property changes.
        /// </summary>
        private ReglementRecord _original;

        /// <summary>
        /// The t alias in TableName serves the t. prefixes of SelectClause; statements that change
        /// data use the alias-free RealTableName.
        /// </summary>
        public static string TableName;
        public static string RealTableName;

        static ReglementRow()
        {
            TableName = "reglement t";
            RealTableName = "reglement";
        }
        public ReglementRow()
        {
            // Checks the empty record, where null Code and Description pass the length rules.
            Validate();
        }
        public void BeginEdit()
        {
            // Repeated BeginEdit calls keep the first snapshot instead of overwriting it with
            // partly edited values.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Runs the base class hook, since this class's own OnBeginEdit override is empty.
            base.OnBeginEdit();
        }
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            // Restores both the values and the dirty flag saved by BeginEdit, then clears the
            // snapshot so a second CancelEdit does nothing.
            _current = (ReglementRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are recomputed for the restored values, and the empty name given to OnNotify
            // stands for every property in the INotifyPropertyChanged convention.
            Validate();
            OnNotify("");
        }
        public void DeleteAsync(Action callback)
        {
            // A delete or save already in flight makes this call return without running its
            // callback.
            if (IsProcessing)
                return;

            IsProcessing = true;
            var cmd = new WebCommand();
            cmd.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + SyvoRio.Helpers.Extensions.ToSql(_current.Id);

            cmd.ExecuteNonQuery(result =>
                {
                    // A failed delete releases the busy flag and rethrows, leaving RowState and
                    // IsDirty as they were; on success the row becomes Deleted and clean.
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
            // Commits by discarding the snapshot only; the values and IsDirty stay as the edit
            // left them.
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
        public static void LoadAsync(Action<List<ReglementRow>> callback, RowLoader<ReglementRow> rowLoader = null)
        {
            // Default query: SELECT t.code,t.date_debut,t.date_fin,t.description,t.id FROM
            // reglement t; the loader may swap the column list, add DISTINCT to every SELECT in
            // it, or replace everything from FROM on.
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
                {
                    var list = new List<ReglementRow>();
                    using (var reader = result.ReadResult())
                    {
                        // When present, the selector runs for each row after the standard fields
                        // are set, so it can read additional columns or change the row.
                        var selector = rowLoader == null ? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            // Loaded rows are marked Inserted because they already exist in the
                            // table; nullable columns become null, but column 4, the id, must not
                            // be null.
                            Row row = new ReglementRow
                            {
                                RowState = RowState.Inserted,
                                _current = new ReglementRecord
                                {
                                    Code = reader.IsDbNull(0) ? null : (reader.GetString(0)),
                                    DateDebut = reader.IsDbNull(1) ? (DateTime?)null : (reader.GetDateTime(1)),
                                    DateFin = reader.IsDbNull(2) ? (DateTime?)null : (reader.GetDateTime(2)),
                                    Description = reader.IsDbNull(3) ? null : (reader.GetString(3)),
                                    Id = (reader.GetInt32(4)),
                                }
                            };

                            if (selector != null)
                                selector(reader, (ReglementRow)row);

                            // Validate and the clean flag follow the selector, so its changes are
                            // checked but not counted as edits; _original is taken last.
                            row.Validate();
                            row.IsDirty = false;
                            ((ReglementRow)row)._original = ((ReglementRow)row)._current;
                            list.Add((ReglementRow)row);
                        }
                    }
                    // The callback is queued to the dispatcher, so it runs on the UI thread with
                    // every row read, or with an empty list.
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            );
        }
        public void SaveAsync(Action callback)
        {
            // Only one save or delete at a time: a call during a pending request returns and skips
            // its callback.
            if (IsProcessing)
                return;

            // A clean row or one already deleted needs no statement, so the callback runs
            // immediately.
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
            var cmd = new WebCommand();
            // Detached rows are new; the INSERT includes _current.Id and then fetches
            // LAST_INSERT_ID() in the same command text.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`code`,`date_debut`,`date_fin`,`description`,`id`) VALUES (" + SyvoRio.Helpers.Extensions.ToSql(_current.Code) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.DateDebut) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.DateFin) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Description) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Id) + ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                    {
                        // The generated key replaces Id before _original is copied, so the next
                        // UPDATE matches it; a failure releases the flag and rethrows, leaving the
                        // row Detached and dirty.
                        try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;

                        if (callback != null)
                            callback();
                    }
                );
            }
            else
            {
                // The SET list includes id from _current while WHERE uses _original.Id, so editing
                // Id from 3 to 8 updates the row stored under 3 and gives it id 8.
                cmd.CommandText = "UPDATE " + RealTableName + " SET `code`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Code) + ",`date_debut`=" + SyvoRio.Helpers.Extensions.ToSql(_current.DateDebut) + ",`date_fin`=" + SyvoRio.Helpers.Extensions.ToSql(_current.DateFin) + ",`description`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Description) + ",`id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Id) + " WHERE `id` = " + SyvoRio.Helpers.Extensions.ToSql(_original.Id);

                // Captures the values actually sent, so edits made while the UPDATE runs are not
                // copied into _original.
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
                    }
                );
            }
        }
        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 100) is 100: a Code of 101 characters adds an error formatted
            // with 100, and Description is limited to 250 the same way.
            if (Code != null && Code.Length > Math.Min(int.MaxValue, 100))
                AddError("Code", string.Format(ErrorResources.ContentToLong, 100));
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 250))
                AddError("Description", string.Format(ErrorResources.ContentToLong, 250));
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public string Code
        {
            get {
                return _current.Code;
            }
            set {
                // Null and "" are equal here, so replacing a null Code with "" changes nothing and
                // keeps the row clean.
                if ((_current.Code ?? "") == (value ?? ""))
                    return;
                if ((_current.Code == "" ? null : _current.Code) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Code;
                _current.Code = value;
                IsDirty = true;
                ClearErrors("Code");
                // Only Code's errors are cleared and its length rule rerun, so other properties
                // keep their errors.
                if (Code != null && Code.Length > Math.Min(int.MaxValue, 100))
                    AddError("Code", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Code");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public DateTime? DateDebut
        {
            get {
                return _current.DateDebut;
            }
            set {
                // Nullable DateTime equality compares values, and two nulls are equal, so an
                // unchanged date does not mark the row dirty.
                if (_current.DateDebut == value)
                    return;
                DateTime? oldValue = _current.DateDebut;
                _current.DateDebut = value;
                IsDirty = true;
                ClearErrors("DateDebut");
                OnNotify("DateDebut");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public DateTime? DateFin
        {
            get {
                return _current.DateFin;
            }
            set {
                // Same rule as DateDebut: no change, no dirty flag and no notification.
                if (_current.DateFin == value)
                    return;
                DateTime? oldValue = _current.DateFin;
                _current.DateFin = value;
                IsDirty = true;
                ClearErrors("DateFin");
                OnNotify("DateFin");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public string Description
        {
            get {
                return _current.Description;
            }
            set {
                // Treats null and "" as the same value before storing.
                if ((_current.Description ?? "") == (value ?? ""))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 250))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 250));
                OnNotify("Description");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
        public int Id
        {
            get {
                return _current.Id;
            }
            set {
                // A new Id only marks the row dirty; SaveAsync still finds the stored row through
                // _original.Id.
                if (_current.Id == value)
                    return;
                int oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        public static void LoadAsync(int contrat_detail_id, Action<List<ReglementRow>> callback)
        {
            // Sets the loader's Sql to just " FROM reglement t" and hands it to the general
            // LoadAsync.
            var rowLoader = new RowLoader<ReglementRow>
            {
                Sql = " FROM " + TableName
            };

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Copied by value, so assigning it to _backup, _original or saved freezes all five fields
        /// at that moment.
        /// </summary>
        private struct ReglementRecord
        {
            public string Code;
            public DateTime? DateDebut;
            public DateTime? DateFin;
            public string Description;
            public int Id;
        }

    }

}
