/*
 * Wraps one row of the jira_work_log table as an editable, validating object that loads, inserts,
 * updates and deletes itself by sending SQL text through WebCommand. The six column values live in
 * a private struct that is held twice. _current receives every property change, and _original
 * keeps the state last read from or written to the server; its Id picks the row that UPDATE
 * targets. BeginEdit, CancelEdit and EndEdit snapshot and restore _current for editing controls.
 * DeleteAsync and SaveAsync share the IsProcessing flag, so a second call is dropped while one is
 * pending, and each success clears IsDirty before the callback runs.
 */
#pragma warning disable 1591

namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
    using SyvoRio.Helpers;
    
    
    public class JiraWorkLogRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the six columns of SelectClause, which LoadAsync reads by ordinals 0 to 5.
        /// </summary>
        public const int FieldCount = 6;
        
        /// <summary>
        /// The column order here fixes the reader ordinals in LoadAsync, so a custom
        /// RowLoader.Select must keep these six columns first and in this order. The alias t
        /// matches TableName.
        /// </summary>
        public const string SelectClause = @"SELECT t.date,t.description,t.id,t.jira_id,t.statut,t.timer";
        
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit. Null means no edit is in progress.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        
        /// <summary>
        /// Property setters change _current, while _original holds the values last loaded or saved.
        /// </summary>
        private JiraWorkLogRecord _current;
        private JiraWorkLogRecord _original;
        
        /// <summary>
        /// TableName carries the alias used in SELECT queries, and RealTableName is the bare name
        /// used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        
        public static string RealTableName;
        
        static JiraWorkLogRow()
        {
            TableName = @"jira_work_log t";
            RealTableName = @"jira_work_log";
        }
        
        public JiraWorkLogRow()
        {
            // The record starts at its default, with Id 0 and all other fields null, so this first
            // validation adds no Description error.
            Validate();
        }
        
        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit is ignored, so the first snapshot
            // and its dirty flag are kept.
            if (this._backup != null) return;
            this._backup = _current;
            this._backupIsDirty = this.IsDirty;
            this.OnBeginEdit();
        }
        
        public void CancelEdit()
        {
            if (this._backup == null)
            {
                return;
            }
            // Restores the values and dirty flag saved by BeginEdit, reruns validation for them,
            // then calls OnNotify once with an empty name instead of once per property.
            this._current = ((JiraWorkLogRecord)(_backup));
            this._backup = null;
            this.IsDirty = this._backupIsDirty;
            this.Validate();
            this.OnNotify("");
        }
        
        /// <summary>
        /// Delete the current row.
        /// </summary>
        public void DeleteAsync(System.Action callback)
        {
            // Returns without calling the callback while another delete or save of this row is
            // running.
            if (this.IsProcessing)
            {
                return;
            }
            this.IsProcessing = true;

            var sql = new WebCommand
            {
                CommandText = @"DELETE FROM " + RealTableName + @" WHERE `id` = " + _current.Id.ToSql()
            };
            sql.ExecuteNonQuery(result =>
            {
                // On failure IsProcessing is reset so the row can be retried, and the exception is
                // rethrown with RowState and IsDirty unchanged.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                this.RowState = RowState.Deleted;
                this.IsProcessing = false;
                this.IsDirty = false;
                if (callback != null)
                {
                    callback();
                }
            });

        }
        
        public void EndEdit()
        {
            // Drops only the snapshot; changes stay in _current and IsDirty is left as it is, so
            // saving remains a separate SaveAsync call.
            this._backup = null;
        }
        
        protected override void OnBeginEdit()
        {
        }
        
        private void OnRowChanged()
        {
            if ((RowChanged != null))
            {
                RowChanged(this);
            }
        }
        
        /// <summary>
        /// Load the current table.
        /// </summary>
        /// <param name="callback">Callback containing the result of the request.</param>
        public static void LoadAsync(System.Action<List<JiraWorkLogRow>> callback, RowLoader<JiraWorkLogRow> rowLoader = null)
        {
            // A RowLoader may supply its own select list and a Sql tail that replaces the whole
            // FROM part. With no loader the query is SelectClause followed by " FROM jira_work_log
            // t".
            var query = rowLoader != null && !string.IsNullOrEmpty(rowLoader.Select)
                            ? rowLoader.Select
                            : SelectClause;
            // Replace acts on every occurrence of SELECT in the text, so a select list containing
            // a subquery gets DISTINCT there too.
            query = query.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var commandText = query + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + JiraWorkLogRow.TableName);

            // Results are read off the dispatcher thread, and only the final callback is
            // marshalled back through Dispatcher.BeginInvoke.
            var sql = new WebCommand
            {
                CommandText = commandText,
                IsSynchronizedWithDispatcher = false
            };

            sql.ExecuteReader(result =>
            {
                var list = new List<JiraWorkLogRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var value = new JiraWorkLogRow();
                        value.RowState = RowState.Inserted;
                        // Id is read without a null check; every other column maps a database NULL
                        // to null.
                        value._current = new JiraWorkLogRecord()
                        {
                            Date = reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0),
                            Description = reader.IsDbNull(1) ? null : reader.GetString(1),
                            Id = reader.GetInt32(2),
                            JiraId = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
                            Statut = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4),
                            Timer = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5)
                        };

                        // The selector may read columns beyond the first six and set more state on
                        // the row before it is validated.
                        if (selector != null)
                        {
                            selector(reader, value);
                        }

                        value.Validate();
                        // Cleared because a selector writing through the setters would have set
                        // it; _original then takes a copy of the loaded values.
                        value.IsDirty = false;
                        value._original = value._current;
                        list.Add(value);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        
        /// <summary>
        /// Save the current row if it's dirty.
        /// </summary>
        /// <param name="callback">Callback containing the result of the request.</param>
        public void SaveAsync(System.Action callback)
        {
            if (this.IsProcessing)
            {
                return;
            }
            // Clean rows and deleted rows report success through the callback without sending
            // anything.
            if (!this.IsDirty)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            this.IsProcessing = true;
            var sql = new WebCommand();
            // Detached rows are inserted; any other state leads to an UPDATE.
            if (this.RowState == RowState.Detached)
            {
                sql.CommandText = @"INSERT INTO " + RealTableName + @" (`date`,`description`,`id`,`jira_id`,`statut`,`timer`) VALUES (" + _current.Date.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.JiraId.ToSql() + "," + _current.Statut.ToSql() + "," + _current.Timer.ToSql() + @");SELECT LAST_INSERT_ID();";
                sql.ExecuteScalar(result =>
                {
                    // Setting Id through the property marks the row dirty, which is cleared below.
                    // Id is set before _original is copied, so later updates target the new key.
                    try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                    _original = _current;
                    this.RowState = RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
            else
            {
                // All six columns are written, including id, and the WHERE uses _original.Id, so
                // changing Id and then saving moves the row to the new key.
                sql.CommandText = @"UPDATE " + RealTableName + @" SET `date`=" + _current.Date.ToSql() + @",`description`=" + _current.Description.ToSql() + @",`id`=" + _current.Id.ToSql() + @",`jira_id`=" + _current.JiraId.ToSql() + @",`statut`=" + _current.Statut.ToSql() + @",`timer`=" + _current.Timer.ToSql() + @" WHERE `id` = " + _original.Id.ToSql();
                // Snapshot of the values as sent. _original takes this copy rather than whatever
                // _current holds when the reply arrives.
                var saved = _current;
                sql.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    _original = saved;
                    this.RowState = RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }
        
        /// <summary>
        /// Validate the current row.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 200) is 200, so a 201-character description adds one
            // ContentToLong error and a 200-character one passes.
            if (((Description != null) 
                        && (Description.Length > Math.Min(int.MaxValue, 200))))
            {
                this.AddError("Description", string.Format(ErrorResources.ContentToLong, 200));
            }
        }
        
        [Display(AutoGenerateField=false)]
        public System.Nullable<System.DateTime> Date
        {
            get
            {
                return this._current.Date;
            }
            set
            {
                // Equal values return early with no dirty flag and no notification; for nullable
                // values, null equals null.
                if ((this._current.Date == value))
                {
                    return;
                }
                _current.Date = value;
                this.IsDirty = true;
                this.ClearErrors("Date");
                this.OnNotify("Date");
            }
        }
        
        [Display(AutoGenerateField=false)]
        public string Description
        {
            get
            {
                return this._current.Description;
            }
            set
            {
                // Null and empty count as equal here, so changing null to "" does not mark the row
                // dirty.
                if (((_current.Description ?? "") == (value ?? "")))
                {
                    return;
                }
                _current.Description = value;
                this.IsDirty = true;
                this.ClearErrors("Description");
                // Applies the same 200-character limit as Validate, rechecked after this field's
                // errors are cleared.
                if (((Description != null) 
                            && (Description.Length > Math.Min(int.MaxValue, 200))))
                {
                    this.AddError("Description", string.Format(ErrorResources.ContentToLong, 200));
                }
                this.OnNotify("Description");
            }
        }
        
        [Display(AutoGenerateField=false)]
        public int Id
        {
            get
            {
                return this._current.Id;
            }
            set
            {
                if ((this._current.Id == value))
                {
                    return;
                }
                _current.Id = value;
                this.IsDirty = true;
                this.ClearErrors("Id");
                this.OnNotify("Id");
            }
        }
        
        [Display(AutoGenerateField=false)]
        public System.Nullable<int> JiraId
        {
            get
            {
                return this._current.JiraId;
            }
            set
            {
                if ((this._current.JiraId == value))
                {
                    return;
                }
                _current.JiraId = value;
                this.IsDirty = true;
                this.ClearErrors("JiraId");
                this.OnNotify("JiraId");
            }
        }
        
        [Display(AutoGenerateField=false)]
        public System.Nullable<int> Statut
        {
            get
            {
                return this._current.Statut;
            }
            set
            {
                if ((this._current.Statut == value))
                {
                    return;
                }
                _current.Statut = value;
                this.IsDirty = true;
                this.ClearErrors("Statut");
                this.OnNotify("Statut");
            }
        }
        
        [Display(AutoGenerateField=false)]
        public System.Nullable<int> Timer
        {
            get
            {
                return this._current.Timer;
            }
            set
            {
                if ((this._current.Timer == value))
                {
                    return;
                }
                _current.Timer = value;
                this.IsDirty = true;
                this.ClearErrors("Timer");
                this.OnNotify("Timer");
            }
        }
        
        /// <summary>
        /// A value type, so each assignment copies all six fields; this is what lets _backup and
        /// _original act as snapshots of _current.
        /// </summary>
        private struct JiraWorkLogRecord
        {
            public System.Nullable<System.DateTime> Date;
            
            public string Description;
            
            public int Id;
            
            public System.Nullable<int> JiraId;
            
            public System.Nullable<int> Statut;
            
            public System.Nullable<int> Timer;
        }
    }
}
#pragma warning restore 1591
