/*
 * Keeps one paie_periode row as an editable, self-validating object and sends SQL text through
 * WebCommand to load, insert, update or delete it. Field values live in a private struct held
 * three ways: _current holds what the user edits, _original holds the last loaded or saved state,
 * and a boxed copy in _backup lets an edit be rolled back. Property setters change _current, mark
 * the row dirty and raise notifications. SaveAsync sends an INSERT for a Detached row and an
 * UPDATE keyed on _original's Id for any other dirty, undeleted row. IsProcessing makes a second
 * save or delete on the same row return silently while one is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
        /// <summary>
        /// Implements IEditableObject so an editing control can bracket a change with BeginEdit,
        /// CancelEdit and EndEdit; IsDirty, IsProcessing, RowState, OnNotify and the error methods
        /// come from the Row base class.
        /// </summary>
        public class PaiePeriodeRow: Row, IEditableObject
        {
                /// <summary>
                /// Nine matches the nine columns of SelectClause and the nine fields of the record;
                /// the column order here is the reader index order LoadAsync relies on (0 is bc_id,
                /// 5 is id, 8 is statut).
                /// </summary>
                public const int FieldCount = 9;
                public const string SelectClause = "SELECT t.bc_id,t.date_debut,t.date_fin,t.date_paie,t.description,t.id,t.import_key,t.repas_initialized,t.statut";
                public static string TableName;
                public static string RealTableName;

                /// <summary>
                /// TableName carries the alias t so it can follow FROM when the select list uses t.
                /// prefixes; RealTableName has no alias and is used in INSERT, UPDATE and DELETE
                /// text.
                /// </summary>
                static PaiePeriodeRow()
                {
                        TableName = "paie_periode t";
                        RealTableName = "paie_periode";
                }

                /// <summary>
                /// Because this is a value type, each assignment such as _original = _current
                /// copies every field, which is what makes the snapshots independent of later
                /// edits.
                /// </summary>
                private struct PaiePeriodeRecord
                {
                        public Nullable<Int32> BcId;
                        public Nullable<DateTime> DateDebut;
                        public Nullable<DateTime> DateFin;
                        public Nullable<DateTime> DatePaie;
                        public String Description;
                        public Int32 Id;
                        public String ImportKey;
                        public Boolean RepasInitialized;
                        public Nullable<Int32> Statut;
                }

                private PaiePeriodeRecord _current;
                /// <summary>
                /// Holds the values last read or saved; SaveAsync uses its Id in the UPDATE's WHERE
                /// clause, so a changed Id still updates the stored row.
                /// </summary>
                private PaiePeriodeRecord _original;

                /// <summary>
                /// Null means no edit is pending; otherwise it holds a boxed copy of _current taken
                /// by BeginEdit.
                /// </summary>
                private Object _backup;
                /// <summary>
                /// The dirty flag as it was at BeginEdit, restored by CancelEdit so cancelling a
                /// change to a clean row leaves it clean.
                /// </summary>
                private bool _backupIsDirty;

                /// <summary>
                /// Validation runs at construction so the error state matches the default values;
                /// LoadAsync validates again after it fills _current.
                /// </summary>
                public PaiePeriodeRow()
                {
                        Validate();
                }

                public void BeginEdit()
                {
                        // A second BeginEdit before EndEdit or CancelEdit is ignored, so the first
                        // snapshot survives instead of being replaced by half-edited values.
                        if (_backup != null) return;
                        _backup = _current;
                        _backupIsDirty = IsDirty;
                        OnBeginEdit();
                }

                public void CancelEdit()
                {
                        // Without a pending BeginEdit there is no snapshot to restore, so nothing
                        // changes.
                        if (_backup == null)
                                return;

                        // Setters may have cleared or added errors during the edit, so validation
                        // is re-run on the restored values, and the notification passes an empty
                        // property name because every field may have changed at once.
                        _current = (PaiePeriodeRecord)_backup;
                        _backup = null;
                        IsDirty = _backupIsDirty;
                        Validate();
                        OnNotify("");
                }

                /// <summary>
                /// Returns without invoking the callback if another save or delete is running. The
                /// WHERE clause uses _current.Id, not _original.Id.
                /// </summary>
                public void DeleteAsync(Action callback)
                {
                        if (IsProcessing)
                                return;
                        IsProcessing = true;
                        WebCommand command = new WebCommand();
                        command.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();
                        command.ExecuteNonQuery(result =>
                        {
                                // On a failed read IsProcessing is reset and the exception
                                // rethrown, leaving RowState and IsDirty as they were and skipping
                                // the callback.
                                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                // Once Deleted, a later SaveAsync sends no SQL and only invokes
                                // its callback.
                                RowState = RowState.Deleted;
                                IsProcessing = false;
                                IsDirty = false;
                                if (callback != null)
                                        callback();
                        });
                }

                /// <summary>
                /// Keeps the edited values and drops the snapshot; IsDirty stays as the setters
                /// left it.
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
                                RowChanged(this);
                }

                /// <summary>
                /// Without a rowLoader this selects every row with SelectClause; rowLoader can
                /// replace the select list, add DISTINCT, replace everything from FROM onward, and
                /// read extra columns through its Selector.
                /// </summary>
                public static void LoadAsync(Action<List<PaiePeriodeRow>> callback, RowLoader<PaiePeriodeRow> rowLoader = null)
                {
                        string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
                        // Replace changes every occurrence of SELECT, so with Distinct the default
                        // clause becomes "SELECT DISTINCT t.bc_id,...".
                        select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
                        // rowLoader.Sql replaces the whole FROM part, so it must start with " FROM
                        // " and name the alias t, as the bc_id overload below does.
                        string commandText = select + ( rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
                        WebCommand command = new WebCommand();
                        command.CommandText = commandText;
                        // The result is read without the dispatcher, and the finished list is
                        // handed to the dispatcher explicitly at the end.
                        command.IsSynchronizedWithDispatcher = false;
                        command.ExecuteReader(result =>
                        {
                                using (WebReader reader = result.ReadResult())
                                {
                                        List<PaiePeriodeRow> list = new List<PaiePeriodeRow>();
                                                Action<WebReader, PaiePeriodeRow> selector = rowLoader == null ? null : rowLoader.Selector;
                                                while (reader.Read())
                                                {
                                                        // Loaded rows get RowState Inserted so a later
                                                        // SaveAsync sends an UPDATE, not an INSERT. Columns
                                                        // are read by position, so a custom select list must
                                                        // keep the same nine columns in this order, and id
                                                        // and repas_initialized are read with no null check.
                                                        PaiePeriodeRow row = new PaiePeriodeRow()
                                                        {
                                                                RowState = RowState.Inserted, 
                                                                _current = new PaiePeriodeRecord()
                                                                {
                                                                        BcId = (reader.IsDbNull(0) ? (Int32?)null : reader.GetInt32(0)), DateDebut = (reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1)), DateFin = (reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2)), DatePaie = (reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3)), Description = reader.IsDbNull(4) ? null : reader.GetString(4), Id = reader.GetInt32(5), ImportKey = reader.IsDbNull(6) ? null : reader.GetString(6), RepasInitialized = reader.GetBoolean(7), Statut = (reader.IsDbNull(8) ? (Int32?)null : reader.GetInt32(8))
                                                                }

                                                };

                                                        // The selector runs after the standard fields are
                                                        // set, so it can read extra columns from the same
                                                        // reader position and assign them to the row.
                                                        if (selector != null)
                                                                selector(reader, row);
                                                        // IsDirty is cleared after the selector, whose
                                                        // property assignments mark the row dirty, and
                                                        // _original is copied last so it includes anything
                                                        // the selector set.
                                                        row.Validate();
                                                        row.IsDirty = false;
                                                        row._original = row._current;
                                                        list.Add(row);
                                        }
                                        // The callback runs on the dispatcher; an empty result
                                        // still calls it, with an empty list.
                                        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                }
                        });
                }

                /// <summary>
                /// Returns without invoking the callback while another operation is in flight; a
                /// clean row or a deleted row invokes the callback at once with no SQL sent.
                /// </summary>
                public void SaveAsync(Action callback)
                {
                        if (IsProcessing)
                                return;
                        if (!IsDirty)
                        {
                                if (callback != null)
                                        callback();
                        }
                        else
                        if (RowState == RowState.Deleted)
                        {
                                if (callback != null)
                                        callback();
                        }
                        else
                        {
                                IsProcessing = true;
                                WebCommand command = new WebCommand();
                                // Detached marks a row not yet stored, so it gets an INSERT;
                                // Inserted or any other state gets an UPDATE.
                                if (RowState == RowState.Detached)
                                {
                                        // The same command text also runs SELECT LAST_INSERT_ID(),
                                        // and ExecuteScalar returns that single value, which
                                        // becomes the row's Id.
                                        command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date_debut`,`date_fin`,`date_paie`,`description`,`id`,`import_key`,`repas_initialized`,`statut`) VALUES (" + _current.BcId.ToSql() + "," + _current.DateDebut.ToSql() + "," + _current.DateFin.ToSql() + "," + _current.DatePaie.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImportKey.ToSql() + "," + _current.RepasInitialized.ToSql() + "," + _current.Statut.ToSql() + ");"
                                         + "SELECT LAST_INSERT_ID();";
                                        command.ExecuteScalar(result =>
                                        {
                                                // Id is set through its property, which marks the
                                                // row dirty and notifies; IsDirty is cleared below,
                                                // and _original is copied only after Id changes so
                                                // later updates target the new id.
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
                                        // Every column is written, including id, and the WHERE
                                        // clause uses _original.Id, so an Id changed from 7 to 9
                                        // sends SET `id`=9 WHERE `id` = 7.
                                        command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`date_debut`=" + _current.DateDebut.ToSql() + ",`date_fin`=" + _current.DateFin.ToSql() + ",`date_paie`=" + _current.DatePaie.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_key`=" + _current.ImportKey.ToSql() + ",`repas_initialized`=" + _current.RepasInitialized.ToSql() + ",`statut`=" + _current.Statut.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                                        // The values sent are captured now, so _original becomes
                                        // exactly what was written even if _current changes before
                                        // the reply arrives.
                                        var saved = _current;
                                        command.ExecuteNonQuery(result =>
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
                }

                /// <summary>
                /// Adds a length error for Description or ImportKey above 255 characters;
                /// Math.Min(Int32.MaxValue, 255) is 255, so a 256-character value fails and a
                /// 255-character one passes.
                /// </summary>
                public override void Validate()
                {
                        base.Validate();
                        if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 255))
                                AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                        if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                                AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
                }

                /// <summary>
                /// AutoGenerateField = false keeps the property out of automatically generated
                /// fields and columns.
                /// </summary>
                [Display(AutoGenerateField = false)]
                public Nullable<Int32> BcId
                {
                        get { return _current.BcId; }
                        set
                        {
                                // Only a real change marks the row dirty, clears this property's
                                // errors and notifies; setting the same value again has no effect.
                                if (_current.BcId != value)
                                {
                                        var oldValue = _current.BcId;
                                        _current.BcId = value;
                                        IsDirty = true;
                                        ClearErrors("BcId");
                                        OnNotify("BcId");
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public Nullable<DateTime> DateDebut
                {
                        get { return _current.DateDebut; }
                        set
                        {
                                if (_current.DateDebut != value)
                                {
                                        var oldValue = _current.DateDebut;
                                        _current.DateDebut = value;
                                        IsDirty = true;
                                        ClearErrors("DateDebut");
                                        OnNotify("DateDebut");
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public Nullable<DateTime> DateFin
                {
                        get { return _current.DateFin; }
                        set
                        {
                                if (_current.DateFin != value)
                                {
                                        var oldValue = _current.DateFin;
                                        _current.DateFin = value;
                                        IsDirty = true;
                                        ClearErrors("DateFin");
                                        OnNotify("DateFin");
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public Nullable<DateTime> DatePaie
                {
                        get { return _current.DatePaie; }
                        set
                        {
                                if (_current.DatePaie != value)
                                {
                                        var oldValue = _current.DatePaie;
                                        _current.DatePaie = value;
                                        IsDirty = true;
                                        ClearErrors("DatePaie");
                                        OnNotify("DatePaie");
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public String Description
                {
                        get { return _current.Description; }
                        set
                        {
                                // Null and the empty string count as equal, so switching a null
                                // Description to "" leaves the stored null, IsDirty and the errors
                                // unchanged.
                                String description = _current.Description ?? "";
                                String value1 = value ?? "";
                                if (description != value1)
                                {
                                        if ((_current.Description == "" ? null : _current.Description) != (value == "" ? null : value))
                                        {
                                                var oldValue = _current.Description;
                                                _current.Description = value;
                                                IsDirty = true;
                                                ClearErrors("Description");
                                                // The length rule is checked as soon as the value is
                                                // set, so a 300-character text is stored but shows
                                                // an error at once.
                                                if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 255))
                                                        AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                                                OnNotify("Description");
                                        }
                                }
                        }

                }

                /// <summary>
                /// Changing Id does not change _original.Id, so the next UPDATE still finds the row
                /// by the id it was loaded or saved with.
                /// </summary>
                [Display(AutoGenerateField = false)]
                public Int32 Id
                {
                        get { return _current.Id; }
                        set
                        {
                                if (_current.Id != value)
                                {
                                        var oldValue = _current.Id;
                                        _current.Id = value;
                                        IsDirty = true;
                                        ClearErrors("Id");
                                        OnNotify("Id");
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public String ImportKey
                {
                        get { return _current.ImportKey; }
                        set
                        {
                                // Same rule as Description: null and "" are treated as one value,
                                // and the 255-character limit is checked on every real change.
                                String importKey = _current.ImportKey ?? "";
                                String value1 = value ?? "";
                                if (importKey != value1)
                                {
                                        if ((_current.ImportKey == "" ? null : _current.ImportKey) != (value == "" ? null : value))
                                        {
                                                var oldValue = _current.ImportKey;
                                                _current.ImportKey = value;
                                                IsDirty = true;
                                                ClearErrors("ImportKey");
                                                if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                                                        AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
                                                OnNotify("ImportKey");
                                        }
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public Boolean RepasInitialized
                {
                        get { return _current.RepasInitialized; }
                        set
                        {
                                // Compared directly because a Boolean has no null state to
                                // normalise.
                                if (_current.RepasInitialized != value)
                                {
                                        var oldValue = _current.RepasInitialized;
                                        _current.RepasInitialized = value;
                                        IsDirty = true;
                                        ClearErrors("RepasInitialized");
                                        OnNotify("RepasInitialized");
                                }
                        }

                }

                [Display(AutoGenerateField = false)]
                public Nullable<Int32> Statut
                {
                        get { return _current.Statut; }
                        set
                        {
                                if (_current.Statut != value)
                                {
                                        var oldValue = _current.Statut;
                                        _current.Statut = value;
                                        IsDirty = true;
                                        ClearErrors("Statut");
                                        OnNotify("Statut");
                                }
                        }

                }

                /// <summary>
                /// Loads only the rows with the given bc_id, keeping the default select list and
                /// replacing just the FROM part; for bc_id 12 the query ends with FROM paie_periode
                /// t WHERE bc_id = followed by 12 formatted by ToSql.
                /// </summary>
                public static void LoadAsync(Int32 bc_id, Action<List<PaiePeriodeRow>> callback)
                {
                        RowLoader<PaiePeriodeRow> rowLoader = new RowLoader<PaiePeriodeRow>();
                        rowLoader.Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql();
                        LoadAsync(callback, rowLoader);
                }
        }
}
