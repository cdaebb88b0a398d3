/*
 * Maps rows of the remplacement_frais table to editable, validated objects that read and write
 * themselves through WebCommand SQL text. Field values live in a private struct, held twice:
 * _current carries edits and _original keeps the state last read from or written to the server,
 * and because it is a struct each assignment copies every field. LoadAsync builds a SELECT, turns
 * each reader row into a record and hands the list to the caller on the UI dispatcher. SaveAsync
 * picks INSERT or UPDATE from RowState, and DeleteAsync removes by Id. BeginEdit, CancelEdit and
 * EndEdit snapshot and restore _current.
 */
namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
    using SyvoRio.Helpers;
    using Telerik.Windows.Data;

    public class RemplacementFraisRow : Row, IEditableObject
    {
        #region Static

        /// <summary>
        /// Column order here fixes the reader ordinals in LoadAsync (0 description, 1 frais_id, 2
        /// id, 3 remplacement_id, 4 valeur), so a custom Select from a RowLoader must keep the same
        /// order.
        /// </summary>
        public const string SelectClause = "SELECT t.description,t.frais_id,t.id,t.remplacement_id,t.valeur";
        public const int FieldCount = 5;

        /// <summary>
        /// The trailing alias t matches the t. prefixes in SelectClause; RealTableName is the bare
        /// name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "remplacement_frais t";
        public static string RealTableName = "remplacement_frais";
        #endregion

        #region Instance

        private RemplacementFraisRecord _current;
        /// <summary>
        /// UPDATE uses this copy's Id in its WHERE clause, so Id can be changed in _current and
        /// still find the stored row.
        /// </summary>
        private RemplacementFraisRecord _original;

        #region IEditableObject

        /// <summary>
        /// Holds a boxed copy of _current; boxing a struct copies it, so later edits do not reach
        /// the snapshot. Non-null means an edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        public void BeginEdit()
        {
            // A second BeginEdit keeps the first snapshot, so CancelEdit returns to the state
            // before the first call.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;

            _current = (RemplacementFraisRecord)_backup;
            _backup = null;
            // Restores the dirty flag from before the edit, then Validate rebuilds errors for the
            // restored values.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void EndEdit()
        {
            // Keeps the edited values; IsDirty stays as the setters left it.
            _backup = null;
        }

        #endregion
        public RemplacementFraisRow()
        {
            Validate();
        }

        public void DeleteAsync(Action callback)
        {
            // Only one command may run per row; a call made while one is pending returns without
            // running the callback.
            if (IsProcessing) return;
            IsProcessing = true;

            WebCommand cmd = new WebCommand();
            cmd.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();
            cmd.ExecuteNonQuery(result =>
                {
                    // On a failed result the processing flag is cleared so the row can be retried,
                    // the exception propagates, and the callback is not run.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // A Deleted row makes any later SaveAsync return at once.
                    RowState = RowState.Deleted;

                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
        }

        /// <summary>
        /// Empty override; BeginEdit calls base.OnBeginEdit directly, so the base behaviour still
        /// runs there.
        /// </summary>
        protected override void OnBeginEdit()
        {

        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged.Invoke(this);
        }

        public static void LoadAsync(Action<List<RemplacementFraisRow>> callback, RowLoader<RemplacementFraisRow> rowLoader = null)
        {
            // With no loader the text becomes "SELECT t.description,…,t.valeur FROM
            // remplacement_frais t"; loader.Sql replaces the whole FROM part, and Distinct turns
            // SELECT into SELECT DISTINCT.
            string select = (rowLoader != null &&
            rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", (rowLoader != null &&
            rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            var sql = select + ((rowLoader != null &&
            !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);

            // The reader callback is not tied to the dispatcher; the finished list is passed to
            // the caller through Dispatcher.BeginInvoke at the end.
            var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                var reader = result.ReadResult();
                var list = new List<RemplacementFraisRow>();
                try
                {
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Rows read from the server start as Inserted, so a later SaveAsync sends
                        // UPDATE. Only description and valeur are checked for NULL.
                        var row = new RemplacementFraisRow
                        {
                            RowState = RowState.Inserted,
                            _current = new RemplacementFraisRecord
                            {
                                Description = reader.IsDbNull(0) ? null : reader.GetString(0),
                                FraisId = reader.GetInt32(1),
                                Id = reader.GetInt32(2),
                                RemplacementId = reader.GetInt32(3),
                                Valeur = reader.IsDbNull(4) ? new Decimal?() : reader.GetDecimal(4)
                            }
                        };

                        // A loader selector may read extra columns from the same reader into the
                        // row.
                        if (selector != null) selector.Invoke(reader, row);

                        row.Validate();
                        // The selector may have set properties, which mark the row dirty; clearing
                        // the flag afterwards makes every loaded row start clean.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The reader is disposed even if a read throws; the exception then propagates
                    // and the caller's callback is never run.
                    if (reader != null)
                        reader.Dispose();
                }

                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // A clean row needs no round trip, so the callback runs at once.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }

            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;

            WebCommand cmd = new WebCommand();
            // Detached rows are inserted; the appended SELECT LAST_INSERT_ID() returns the key
            // generated by the server.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO "
                        + RealTableName
                        + " (`description`,`frais_id`,`id`,`remplacement_id`,`valeur`) VALUES ("
                        + _current.Description.ToSql() + ","
                        + _current.FraisId.ToSql() + ","
                        + _current.Id.ToSql() + ","
                        + _current.RemplacementId.ToSql() + ","
                        + _current.Valeur.ToSql() + ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                {
                    // Assigning Id through its setter marks the row dirty; the flag is cleared
                    // below once the state is settled.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Copied after Id is set, so the next UPDATE matches on the new key.
                    _original = _current;
                    RowState = RowState.Inserted;

                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // Matches on _original.Id, so a changed Id in _current is written as the new key.
                cmd.CommandText = "UPDATE "
                        + RealTableName
                        + " SET `description`=" + _current.Description.ToSql() + ",`frais_id`="
                        + _current.FraisId.ToSql() + ",`id`="
                        + _current.Id.ToSql() + ",`remplacement_id`="
                        + _current.RemplacementId.ToSql() + ",`valeur`="
                        + _current.Valeur.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Struct copy of the values being sent, so _original records exactly what was
                // saved even if _current changes while the command runs.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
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

        public override void Validate()
        {
            base.Validate();
            // Math.Min(Int32.MaxValue, 100) is 100; a 101-character Description adds an error,
            // which leaves it invalid but still saveable here.
            if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 100)) AddError("Description", String.Format(ErrorResources.ContentToLong, (Int32)100));
        }

        [Display(AutoGenerateField = false)]
        public String Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                // null and "" count as equal, so setting "" on a null Description leaves the row
                // clean.
                if ((_current.Description ?? "") == (value ?? "")) return;
                if ((_current.Description ?? "") == (value ?? "")) return;
                var oldValue = _current.Description;

                _current.Description = value;

                IsDirty = true;

                ClearErrors("Description");
                // Same rule as Validate, applied to the one field just changed.
                if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 100)) AddError("Description", String.Format(ErrorResources.ContentToLong, (Int32)100));
                OnNotify("Description");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 FraisId
        {
            get
            {
                return _current.FraisId;
            }
            set
            {
                // No rule applies to FraisId, so the setter only clears errors and notifies.
                if (_current.FraisId == value) return;
                var oldValue = _current.FraisId;

                _current.FraisId = value;

                IsDirty = true;

                ClearErrors("FraisId");
                OnNotify("FraisId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                if (_current.Id == value) return;
                var oldValue = _current.Id;

                _current.Id = value;

                IsDirty = true;

                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 RemplacementId
        {
            get
            {
                return _current.RemplacementId;
            }
            set
            {
                if (_current.RemplacementId == value) return;
                var oldValue = _current.RemplacementId;

                _current.RemplacementId = value;

                IsDirty = true;

                ClearErrors("RemplacementId");
                OnNotify("RemplacementId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Nullable<Decimal> Valeur
        {
            get
            {
                return _current.Valeur;
            }
            set
            {
                // Nullable comparison: null equals null, but null differs from 0, so 0 on a null
                // Valeur marks the row dirty.
                if (_current.Valeur == value) return;
                var oldValue = _current.Valeur;

                _current.Valeur = value;

                IsDirty = true;

                ClearErrors("Valeur");
                OnNotify("Valeur");
            }
        }

        /// <summary>
        /// Value semantics of this struct are what make the _backup and _original copies
        /// independent of _current.
        /// </summary>
        private struct RemplacementFraisRecord
        {
            public String Description;
            public Int32 FraisId;
            public Int32 Id;
            public Int32 RemplacementId;
            public Nullable<Decimal> Valeur;
        }

        #region Operations

        public static void LoadAsync(Int32 remplacementId, Action<List<RemplacementFraisRow>> callback)
        {
            // Selects every fee row of one remplacement, using the default SELECT with this FROM
            // and WHERE.
            var rowLoader = new RowLoader<RemplacementFraisRow>
            {
                Sql = " FROM " + TableName
                        + " WHERE remplacement_id = " + remplacementId.ToSql()
            };

            LoadAsync(callback, rowLoader);
        }

        #endregion
        #endregion// Instance
    }
}
