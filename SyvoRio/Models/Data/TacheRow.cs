/*
 * Holds one row of the tache table in memory and syncs it with the server as SQL text sent through
 * WebCommand, keyed by Id. Its values sit in a private record struct kept in three copies:
 * _current for edits, _original for the last loaded or saved state, and _backup for an open
 * IEditableObject edit. LoadAsync builds clean rows marked Inserted, and setters mark the row
 * dirty and recheck their own field. SaveAsync inserts a Detached row and updates any other, and
 * DeleteAsync removes the row by Id. IsProcessing stops these operations from overlapping on one
 * row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class TacheRow : Row, System.ComponentModel.IEditableObject
    {

        /// <summary>
        /// Boxing copies the struct into _backup. A repeated BeginEdit keeps the first snapshot,
        /// and the base call reaches the base behaviour past the empty override.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }

        /// <summary>
        /// Without a snapshot this does nothing. Otherwise it restores values and the dirty flag,
        /// reruns Validate, and notifies once with an empty name.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (TacheRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Deletes by _current.Id, so an unsaved Id edit changes the target. The call is ignored
        /// while busy. On a read failure IsProcessing is cleared and the exception rethrown, so
        /// callback does not run.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() 
            };
            
            command.ExecuteNonQuery((result) =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                this.RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Only drops the snapshot; the row stays dirty until SaveAsync.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Equals the number of columns in SelectClause, read by position in LoadAsync.
        /// </summary>
        public const int FieldCount = 6;

        protected override void OnBeginEdit()
        {
            
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// The query is SelectClause, or the loader's non-empty Select, with DISTINCT added on
        /// request. The tail is the loader's Sql, which must include FROM, or else " FROM tache t".
        /// The first six result columns must follow SelectClause order because they are read by
        /// ordinal.
        /// </summary>
        public static void LoadAsync(Action<List<TacheRow>> callback, RowLoader<TacheRow> rowLoader = null)
        {
            var select = (rowLoader==null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", rowLoader!=null && rowLoader.Distinct ? "SELECT DISTINCT" :"SELECT");
            var commandText = select + (rowLoader!=null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            var command = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader((result) =>
            {
                var list = new List<TacheRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Inserted means already stored, so SaveAsync will UPDATE this row. Values
                        // bypass the setters. Only ordinal 4, Id, is read without a null check.
                        var row = new TacheRow { RowState = RowState.Inserted };
                        
                        row._current = new TacheRecord
                        {
                            BcId = (reader.IsDbNull(0)? null : (Int32?)reader.GetInt32(0)),
                            Description = (reader.IsDbNull(1)? null : reader.GetString(1)),
                            DescriptionWeb = (reader.IsDbNull(2)? null : reader.GetString(2)),
                            FiltreWeb = (reader.IsDbNull(3)? null : (Boolean?)reader.GetBoolean(3)),
                            Id = reader.GetInt32(4),
                            ImportKey = (reader.IsDbNull(5)? null : reader.GetString(5)),
                        };

                        // Selector may read extra columns or call setters. Because setters mark
                        // the row dirty, IsDirty is cleared afterwards, and _original is copied
                        // last.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // The list reaches callback through the dispatcher, and only after the reader has
                // been read to the end without throwing.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }


        /// <summary>
        /// A busy row is ignored. A clean or Deleted row calls back at once. Otherwise a Detached
        /// row is inserted and any other row is updated.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }

            if (this.RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;
            var command = new WebCommand();
            
            if (this.RowState == RowState.Detached){
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`description_web`,`filtre_web`,`id`,`import_key`) VALUES (" +_current.BcId.ToSql() + "," +_current.Description.ToSql() + "," +_current.DescriptionWeb.ToSql() + "," +_current.FiltreWeb.ToSql() + "," +_current.Id.ToSql() + "," +_current.ImportKey.ToSql() + ");SELECT LAST_INSERT_ID();";command.ExecuteScalar((result) =>
                {
                    // The Id setter marks the row dirty, which is cleared below. _original, taken
                    // next, keeps the server-assigned Id. On failure the row stays Detached.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    this.RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // WHERE uses _original.Id, so an edited Id still finds the stored row. For
                // example, Id 4 changed to 9 sends `id`=9 in SET and `id` = 4 in WHERE.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`description_web`=" + _current.DescriptionWeb.ToSql() + ",`filtre_web`=" + _current.FiltreWeb.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_key`=" + _current.ImportKey.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // This copy records what was sent, so later edits do not end up in _original.
                var saved = _current;
                command.ExecuteNonQuery((result) =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    this.RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// No field is required; only lengths are checked. Description and ImportKey may be at most
        /// 255 characters and DescriptionWeb at most 60. A 61-character DescriptionWeb gets the
        /// ContentToLong error with 60.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            
            if (Description != null && Description.Length > Math.Min(Int32.MaxValue,255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
            if (DescriptionWeb != null && DescriptionWeb.Length > Math.Min(Int32.MaxValue,60)) AddError("DescriptionWeb", String.Format(ErrorResources.ContentToLong, 60));
            if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue,255)) AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// As a struct, each assignment copies the whole row.
        /// </summary>
        private struct TacheRecord
        {
            public Int32? BcId;
            public String Description;
            public String DescriptionWeb;
            public Boolean? FiltreWeb;
            public Int32 Id;
            public String ImportKey;
        }
        /// <summary>
        /// Boxed snapshot taken by BeginEdit; null means no edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private TacheRecord _current;
        /// <summary>
        /// Only its Id is read here, as the WHERE value of an UPDATE.
        /// </summary>
        private TacheRecord _original;
        
        public TacheRow()
        {
            // The string fields start null, and null passes every length rule, so this class's own
            // checks add no error here.
            Validate();
        }


        public const string SelectClause = "SELECT t.bc_id,t.description,t.description_web,t.filtre_web,t.id,t.import_key";
        /// <summary>
        /// The alias t matches SelectClause's t. prefixes; RealTableName leaves it out for INSERT,
        /// UPDATE and DELETE.
        /// </summary>
        public static string TableName = "tache t";
        public static string RealTableName = "tache";

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public Int32? BcId
        {
            get { return _current.BcId; }
            set
            {
                // Nullable comparison: null equals only null, so null to null returns early, while
                // null to 0 counts as a change.
                if (_current.BcId == value) return;
                var oldvalue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String Description
        {
            get { return _current.Description; }
            set
            {
                // Null and "" count as equal, so swapping them changes nothing. After a real
                // change only this field's length rule is rerun.
                if ((_current.Description ?? "") == (value ?? "")) return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
                var oldvalue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                if (Description != null && Description.Length > Math.Min(Int32.MaxValue,255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Description");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String DescriptionWeb
        {
            get { return _current.DescriptionWeb; }
            set
            {
                if ((_current.DescriptionWeb ?? "") == (value ?? "")) return;
                if ((_current.DescriptionWeb == "" ? null : _current.DescriptionWeb) == (value == "" ? null : value)) return;
                var oldvalue = _current.DescriptionWeb;
                _current.DescriptionWeb = value;
                IsDirty = true;
                ClearErrors("DescriptionWeb");
                if (DescriptionWeb != null && DescriptionWeb.Length > Math.Min(Int32.MaxValue,60)) AddError("DescriptionWeb", String.Format(ErrorResources.ContentToLong, 60));
                OnNotify("DescriptionWeb");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public Boolean? FiltreWeb
        {
            get { return _current.FiltreWeb; }
            set
            {
                // FiltreWeb has three states: null, false and true. Any move between two of them
                // marks the row dirty.
                if (_current.FiltreWeb == value) return;
                var oldvalue = _current.FiltreWeb;
                _current.FiltreWeb = value;
                IsDirty = true;
                ClearErrors("FiltreWeb");
                OnNotify("FiltreWeb");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public Int32 Id
        {
            get { return _current.Id; }
            set
            {
                // The next UPDATE still targets _original.Id, but DeleteAsync would use this new
                // value.
                if (_current.Id == value) return;
                var oldvalue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String ImportKey
        {
            get { return _current.ImportKey; }
            set
            {
                if ((_current.ImportKey ?? "") == (value ?? "")) return;
                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value)) return;
                var oldvalue = _current.ImportKey;
                _current.ImportKey = value;
                IsDirty = true;
                ClearErrors("ImportKey");
                if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue,255)) AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ImportKey");
            }
        }

        public static void LoadAsync(Int32 bc_id, Action<List<TacheRow>> callback) 
        {
            // Filters rows by bc_id through a loader Sql that replaces the default FROM tail. With
            // bc_id 3 the tail is " FROM tache t WHERE bc_id = " + 3.ToSql().
            var rowLoader = new RowLoader<TacheRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() };
            LoadAsync(callback, rowLoader);
        }
    }
}
