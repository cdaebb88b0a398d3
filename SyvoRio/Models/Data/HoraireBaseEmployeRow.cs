//HoraireBaseEmployeRow

using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Holds one row of the horaire_base_employe table and loads, inserts, updates and deletes it
    /// by sending SQL text through WebCommand. Field values live in the _current struct, and
    /// _original keeps the values last loaded or saved, so an UPDATE can find the row by its stored
    /// id even after Id is edited. IEditableObject support snapshots _current into _backup so that
    /// CancelEdit can roll it back. LoadAsync reads rows in a callback and hands the list to the UI
    /// dispatcher, while SaveAsync and DeleteAsync use IsProcessing to refuse a second request
    /// while one is pending.
    /// </summary>
    public class HoraireBaseEmployeRow : Row, IEditableObject
    {
        public const int FieldCount = 7;
        /// <summary>
        /// LoadAsync reads columns by ordinal 0 to 6, so this column order must match the reader
        /// indices used there and FieldCount.
        /// </summary>
        public const string SelectClause = "SELECT t.date_debut,t.date_fin,t.horairecode_id,t.horaire_base_id,t.id,t.personne_id,t.type";
        /// <summary>
        /// TableName carries the alias "t" that SelectClause and the filtered LoadAsync rely on,
        /// while RealTableName has no alias and is used in DELETE, INSERT and UPDATE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
        static HoraireBaseEmployeRow()
        {
            TableName = "horaire_base_employe t";
            RealTableName = "horaire_base_employe";
        }
        /// <summary>
        /// Validating at construction makes a new row's error state match its default field values.
        /// </summary>
        public HoraireBaseEmployeRow() { Validate(); }
        /// <summary>
        /// Being a struct, assigning a record copies every field, which is what lets _original and
        /// _backup act as independent snapshots.
        /// </summary>
        private struct HoraireBaseEmployeRecord
        {
            public Nullable<DateTime> DateDebut;
            public Nullable<DateTime> DateFin;
            public Nullable<Int32> HorairecodeId;
            public Nullable<Int32> HoraireBaseId;
            public Int32 Id;
            public String PersonneId;
            public Nullable<Int32> Type;
        }
        private HoraireBaseEmployeRecord _current;
        private HoraireBaseEmployeRecord _original;
        /// <summary>
        /// Stored as object so that null can mean no edit is in progress; the assignment in
        /// BeginEdit boxes a copy of _current.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, so the first snapshot is the one CancelEdit restores.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // Restores the values and the dirty flag from BeginEdit, re-runs Validate, then raises
            // one notification with an empty name instead of one per field.
            _current = (HoraireBaseEmployeRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            this.Validate();
            this.OnNotify(String.Empty);
        }

        public void DeleteAsync(Action callback)
        {
            // While another request is pending, the call returns without running the callback.
            if (!IsProcessing)
            {
                IsProcessing = true;
                var command = new WebCommand
                {
                    CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
                };
                command.ExecuteNonQuery((WebResult<int> result) =>
                {
                    // On a read failure IsProcessing is cleared before rethrowing, so the row can
                    // be retried, and RowState and IsDirty are left unchanged.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }

        public void EndEdit()
        {
            // Keeps the edited values and the current IsDirty by simply dropping the snapshot.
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

        public static void LoadAsync(Action<List<HoraireBaseEmployeRow>> callback, RowLoader<HoraireBaseEmployeRow> rowLoader = null)
        {
            // With no loader or an empty Select, the default column list is used.
            var select = rowLoader == null || rowLoader.Select == String.Empty ? SelectClause : rowLoader.Select;
            // Replace rewrites every "SELECT" in the text, including any inside a custom Select,
            // when Distinct is requested.
            select = select.Replace("SELECT", rowLoader == null || rowLoader.Distinct == false ? "SELECT" : "SELECT DISTINCT");
            // A loader's Sql replaces the whole FROM part, so it must start with its own " FROM
            // ...". With no loader the SQL is SelectClause followed by " FROM horaire_base_employe
            // t".
            var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            var command = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader((WebResult<WebReader> result) =>
            {
                var list = new List<HoraireBaseEmployeRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Loaded rows are marked Inserted, so a later SaveAsync issues an UPDATE
                        // rather than an INSERT.
                        var row = new HoraireBaseEmployeRow
                        {
                            RowState = RowState.Inserted,
                            _current = new HoraireBaseEmployeRecord
                            {
                                DateDebut = reader.IsDbNull(0) ? (Nullable<DateTime>)null : reader.GetDateTime(0),
                                DateFin = reader.IsDbNull(1) ? (Nullable<DateTime>)null : reader.GetDateTime(1),
                                HorairecodeId = reader.IsDbNull(2) ? (Nullable<Int32>)null : reader.GetInt32(2),
                                HoraireBaseId = reader.IsDbNull(3) ? (Nullable<Int32>)null : reader.GetInt32(3),
                                Id = reader.GetInt32(4),
                                PersonneId = reader.IsDbNull(5) ? null : reader.GetString(5),
                                Type = reader.IsDbNull(6) ? (Nullable<Int32>)null : reader.GetInt32(6),
                            }
                        };
                        // The selector runs before Validate and before IsDirty is reset, so it can
                        // read extra columns past index 6 or set properties without leaving the
                        // row dirty.
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        row.IsDirty = false;
                        // Taking the snapshot after the selector makes its changes part of the
                        // stored values.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // The list is built inside the result callback, and the caller's callback is
                // queued on the UI dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            // A pending request makes the call return without running the callback, while the
            // clean and deleted cases below do run it.
            if (IsProcessing)
                return;
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }
            if (RowState == SyvoRio.Models.Data.RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;
            var command = new WebCommand();
            if (RowState == SyvoRio.Models.Data.RowState.Detached)
            {
                // Detached rows are inserted with their Id included, and the appended SELECT
                // LAST_INSERT_ID() returns the id that Id is set from.
                command.CommandText = "INSERT INTO " + RealTableName + " (`date_debut`,`date_fin`,`horairecode_id`,`horaire_base_id`,`id`,`personne_id`,`type`) VALUES (" +
_current.DateDebut.ToSql() + "," +
_current.DateFin.ToSql() + "," +
_current.HorairecodeId.ToSql() + "," +
_current.HoraireBaseId.ToSql() + "," +
_current.Id.ToSql() + "," +
_current.PersonneId.ToSql() + "," +
_current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar((WebResult<Object> result) =>
                {
                    // Setting Id through the property marks the row dirty, which the reset below
                    // clears.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    RowState = SyvoRio.Models.Data.RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
            else
            {
                // The WHERE clause uses _original.Id, so an edited Id rewrites the key of the
                // stored record.
                command.CommandText = "UPDATE " + RealTableName + " SET `date_debut`=" +
_current.DateDebut.ToSql() + ",`date_fin`=" +
_current.DateFin.ToSql() + ",`horairecode_id`=" +
_current.HorairecodeId.ToSql() + ",`horaire_base_id`=" +
_current.HoraireBaseId.ToSql() + ",`id`=" +
_current.Id.ToSql() + ",`personne_id`=" +
_current.PersonneId.ToSql() + ",`type`=" +
_current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Copies the values sent now, so edits made while the request is pending do not
                // become the new _original.
                var saved = _current;
                command.ExecuteNonQuery((WebResult<int> result) =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = SyvoRio.Models.Data.RowState.Inserted;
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
            // Math.Min(Int32.MaxValue, 255) is 255, so PersonneId is limited to 255 characters and
            // null is allowed.
            if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                this.AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
        }

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateDebut
        {
            get { return _current.DateDebut; }
            set
            {
                // Nullable equality compares values, with null equal to null, so assigning the
                // same value neither dirties the row nor raises a notification.
                if (_current.DateDebut == value)
                    return;
                _current.DateDebut = value;
                IsDirty = true;
                this.ClearErrors("DateDebut");
                OnNotify("DateDebut");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateFin
        {
            get { return _current.DateFin; }
            set
            {
                if (_current.DateFin == value)
                    return;
                _current.DateFin = value;
                IsDirty = true;
                this.ClearErrors("DateFin");
                OnNotify("DateFin");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<Int32> HorairecodeId
        {
            get { return _current.HorairecodeId; }
            set
            {
                if (_current.HorairecodeId == value)
                    return;
                _current.HorairecodeId = value;
                IsDirty = true;
                this.ClearErrors("HorairecodeId");
                OnNotify("HorairecodeId");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<Int32> HoraireBaseId
        {
            get { return _current.HoraireBaseId; }
            set
            {
                if (_current.HoraireBaseId == value)
                    return;
                _current.HoraireBaseId = value;
                IsDirty = true;
                this.ClearErrors("HoraireBaseId");
                OnNotify("HoraireBaseId");
            }
        }
        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            get { return _current.Id; }
            set
            {
                if (_current.Id == value)
                    return;
                _current.Id = value;
                IsDirty = true;
                this.ClearErrors("Id");
                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public String PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                if (_current.PersonneId == value)
                    return;
                // Empty string and null count as equal here. For example, a current value of null
                // and a new value of "" both map to null, so the setter returns and the row stays
                // clean.
                if ((_current.PersonneId == String.Empty ? null : _current.PersonneId) == (value == String.Empty ? null : value))
                    return;
                _current.PersonneId = value;
                IsDirty = true;
                this.ClearErrors("PersonneId");
                // Unlike the other setters, which only clear errors, this one re-checks the length
                // limit at once.
                if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                    this.AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<Int32> Type
        {
            get { return _current.Type; }
            set
            {
                if (_current.Type == value)
                    return;
                _current.Type = value;
                IsDirty = true;
                this.ClearErrors("Type");
                OnNotify("Type");
            }
        }

        /// <summary>
        /// Fetches the rows with the given horaire_base_id and type by supplying only a FROM and
        /// WHERE clause and keeping the default columns.
        /// </summary>
        public static void LoadAsync(Int32 horaireBaseId, Int32 type, Action<List<HoraireBaseEmployeRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireBaseEmployeRow>
            {
                Sql = " FROM " + TableName + " WHERE horaire_base_id = " + horaireBaseId.ToSql() + " and type = " + type.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }
    }
}
