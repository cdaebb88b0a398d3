/*
 * Maps one row of the visitemf_suivi_date table, identified in every WHERE clause by the pair of
 * string ids, and reads, inserts, updates and deletes it through WebCommand SQL. Field values sit
 * in the struct _current. _original keeps the pair last loaded or saved, so UPDATE can still find
 * the stored row after either id changes. BeginEdit and CancelEdit snapshot and restore _current,
 * and setters validate and set IsDirty. SaveAsync sends INSERT for Detached rows and UPDATE
 * otherwise. IsProcessing makes save and delete calls return without effect while a command is
 * pending.
 */
namespace SyvoRio.Models.Data {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows;
    using SyvoRio.Helpers;
    using Telerik.Windows.Data;
    using System.ComponentModel.DataAnnotations;
    using System.Windows.Resources;

    public class VisitemfSuiviDateRow : Row, System.ComponentModel.IEditableObject
    {
        public const int FieldCount=2;
        public const string SelectClause = "SELECT t.suivi_date_id,t.visitemf_id";
        private object _backup;
        private bool _backupIsDirty;
        private VisitemfSuiviDateRecord _current;
        /// <summary>
        /// The key pair as stored; the UPDATE WHERE clause matches on it, not on _current.
        /// </summary>
        private VisitemfSuiviDateRecord _original;
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (VisitemfSuiviDateRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }
        public static string TableName;
        public static string RealTableName;
        static VisitemfSuiviDateRow()
        {
            TableName = "visitemf_suivi_date t";
            RealTableName = "visitemf_suivi_date";
        }
        /// <summary>
        /// Both ids start null, so a new row carries two MandatoryField errors until they are set.
        /// </summary>
        public VisitemfSuiviDateRow() { Validate(); }

        public void DeleteAsync(Action callback)
        {
            // A delete or save still pending makes this call return without running the callback.
            if (IsProcessing) return;
            IsProcessing = true;
            // Targets the current values, so a key edit not yet saved changes which stored row is
            // deleted.
            var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `suivi_date_id` = " + _current.SuiviDateId.ToSql() + " AND `visitemf_id` = " + _current.VisitemfId.ToSql() };
            cmd.ExecuteNonQuery(delegate(WebResult<int> result)
            {
                // On failure IsProcessing is reset before rethrowing, and RowState and IsDirty
                // stay unchanged.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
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
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<VisitemfSuiviDateRow>> callback, RowLoader<VisitemfSuiviDateRow> rowLoader=null)
        {
            var select=rowLoader==null||rowLoader.Select==""?SelectClause:rowLoader.Select;
            select=select.Replace("SELECT", rowLoader!=null&&rowLoader.Distinct?"SELECT DISTINCT":"SELECT");
            var query = select+(rowLoader==null||string.IsNullOrEmpty(rowLoader.Sql)?" FROM " + TableName :rowLoader.Sql);
            var cmd = new WebCommand { CommandText = query, IsSynchronizedWithDispatcher=false };
            cmd.ExecuteReader(delegate(WebResult<WebReader> result)
            {
                var list = new List<VisitemfSuiviDateRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new VisitemfSuiviDateRow(); row.RowState = RowState.Inserted;
                        // Both columns are read without null checks, then copied into _original so
                        // a later UPDATE can locate this row.
                        row._current = new VisitemfSuiviDateRecord {  SuiviDateId = reader.GetString(0),  VisitemfId = reader.GetString(1) };
                        row._original = row._current;
                        if(selector!=null)selector(reader, row);
                        row.Validate();
                        row.IsDirty = false; list.Add(row);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
            }
            );
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // A clean row, or one already deleted, needs no SQL; the callback runs at once.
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
            var cmd = new WebCommand();
            // Snapshot taken before sending, so edits made while the command is pending do not
            // become _original.
            var saved = _current;
            // Detached means not yet stored. After a successful save RowState becomes Inserted, so
            // the next save sends UPDATE.
            if (RowState == RowState.Detached)
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`suivi_date_id`,`visitemf_id`) VALUES (" + _current.SuiviDateId.ToSql() + "," + _current.VisitemfId.ToSql() + ")";
            else
                cmd.CommandText = "UPDATE " + RealTableName + " SET `suivi_date_id`=" + _current.SuiviDateId.ToSql() + ",`visitemf_id`=" + _current.VisitemfId.ToSql() + " WHERE `suivi_date_id` = " + _original.SuiviDateId.ToSql() + " AND `visitemf_id` = " + _original.VisitemfId.ToSql() + "";
           
            cmd.ExecuteNonQuery(delegate(WebResult<int> result)
            {
                int count; try { count = result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Stores the saved pair as the new key; e.g. changing visitemf_id from "a" to "b"
                // makes the next UPDATE match "b".
                _original = saved;
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }



        public override void Validate()
        {
            base.Validate();
                // Both ids are mandatory: null, "" or whitespace only each add MandatoryField.
                // Lengths over 255 add ContentToLong.
                if (string.IsNullOrWhiteSpace(SuiviDateId))
                    AddError("SuiviDateId", ErrorResources.MandatoryField);

                if (SuiviDateId != null && SuiviDateId.Length > Math.Min(int.MaxValue, 255))
                    AddError("SuiviDateId", string.Format(ErrorResources.ContentToLong, 255));

                if (string.IsNullOrWhiteSpace(VisitemfId))
                    AddError("VisitemfId", ErrorResources.MandatoryField);

                if (VisitemfId != null && VisitemfId.Length > Math.Min(int.MaxValue, 255))
                    AddError("VisitemfId", string.Format(ErrorResources.ContentToLong, 255));

        }

        [Display(AutoGenerateField = false)]
        public string SuiviDateId
        {
            get { return _current.SuiviDateId; }
            set
            {
                // Null and "" count as equal, so swapping one for the other does not mark the row
                // dirty.
                if ((_current.SuiviDateId ?? "") == (value ?? "")) return;
                if ((_current.SuiviDateId == "" ? null : _current.SuiviDateId) == (value == "" ? null : value)) return;
                var oldValue = _current.SuiviDateId;
                _current.SuiviDateId = value; IsDirty = true;
                ClearErrors("SuiviDateId");
                if (string.IsNullOrWhiteSpace(SuiviDateId))
                    AddError("SuiviDateId", ErrorResources.MandatoryField);

                if (SuiviDateId != null && SuiviDateId.Length > Math.Min(int.MaxValue, 255))
                    AddError("SuiviDateId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify( "SuiviDateId");

            }
        }

        [Display(AutoGenerateField = false)]
        public string VisitemfId
        {
            get { return _current.VisitemfId; }
            set
            {
                if ((_current.VisitemfId ?? "") == (value ?? "")) return;
                if ((_current.VisitemfId == "" ? null : _current.VisitemfId) == (value == "" ? null : value)) return;
                var oldValue = _current.VisitemfId;
                _current.VisitemfId = value; IsDirty = true;
                ClearErrors("VisitemfId");
                if (string.IsNullOrWhiteSpace(VisitemfId))
                    AddError("VisitemfId", ErrorResources.MandatoryField);

                if (VisitemfId != null && VisitemfId.Length > Math.Min(int.MaxValue, 255))
                    AddError("VisitemfId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify( "VisitemfId");

            }
        }
        /// <summary>
        /// A value type, so assignments to _original, _backup and saved each take independent
        /// copies.
        /// </summary>
        private struct VisitemfSuiviDateRecord
        {
           public string SuiviDateId; 
           public string VisitemfId; 
        }
    }
}
