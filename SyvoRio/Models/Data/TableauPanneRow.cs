/*
 * Represents one row of the tableau_panne table as an editable object that raises change
 * notifications and tracks validation errors. Each property writes into the private record
 * _current, marks the row dirty, rebuilds its length error and notifies listeners, while _original
 * keeps the values last loaded or saved. BeginEdit, CancelEdit and EndEdit take and restore a copy
 * of _current for cancellable editing. The static LoadAsync builds a SELECT, runs it through
 * WebCommand, maps each reader row by column position and posts the list to the dispatcher.
 * SaveAsync chooses INSERT or UPDATE from RowState, and DeleteAsync removes the row by Id; both
 * are guarded by IsProcessing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace SyvoRio.Models.Data {
    /// <summary>
    /// Detail row for tableau_panne with some added logic
    /// </summary>
    public class TableauPanneRow : Row, IEditableObject {
        /// <summary>
        /// Runs the same checks as after a load, so a new row's error state matches its default
        /// values, which are all null strings and add no length errors here.
        /// </summary>
        public TableauPanneRow() {
            Validate();
        }

        #region Database informations
        /// <summary>
        /// Matches the 13 columns in SelectClause and the reader ordinals 0 to 12 read in
        /// LoadAsync.
        /// </summary>
        public const int FieldCount = 13;
        /// <summary>
        /// Column order here fixes the ordinals LoadAsync reads by position, so adding or moving a
        /// column means changing this list, the record struct, the reader mapping and the INSERT
        /// and UPDATE column lists together.
        /// </summary>
        public const string SelectClause = @"SELECT t.bc_id,t.creation_time,t.description,t.email_id,t.end_time,t.id,t.ip,t.jira_courriel_id,t.jira_id,t.last_sent,t.raison,t.start_time,t.tableau_id";

        /// <summary>
        /// Carries the alias t that SelectClause uses, so it only fits SELECT queries; INSERT,
        /// UPDATE and DELETE use RealTableName without the alias.
        /// </summary>
        public static string TableName = @"tableau_panne t";
        public static string RealTableName = @"tableau_panne";
        #endregion

        #region All fields
        /// <summary>
        /// Because this is a struct, assigning it to _original or boxing it into _backup copies
        /// every field, which is what lets snapshots and CancelEdit restore earlier values.
        /// </summary>
        private struct TableauPanneRecord {
            public Int32? BcId;
            public DateTime CreationTime;
            public String Description;
            public Int32? EmailId;
            public DateTime? EndTime;
            public Int32 Id;
            public String Ip;
            public String JiraCourrielId;
            public String JiraId;
            public DateTime? LastSent;
            public String Raison;
            public DateTime? StartTime;
            public Int32? TableauId;
        }

        /// <summary>
        /// Values as currently edited; every property reads and writes here and SaveAsync sends
        /// these.
        /// </summary>
        private TableauPanneRecord _current;
        /// <summary>
        /// Values as last loaded or saved; only its Id is used, as the key in the UPDATE WHERE
        /// clause.
        /// </summary>
        private TableauPanneRecord _original;

        #region BcId
        [Display(AutoGenerateField = false)]
        public Int32? BcId {
            get { return _current.BcId; } 
            set {
                var old = _current.BcId;
                // Returning on an equal value means IsDirty and the notification are only raised
                // on a real change.
                if(old == value) return;

                old = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                // Errors for the property are cleared before notifying, so listeners read the
                // updated error state.
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        #endregion

        #region CreationTime
        [Display(AutoGenerateField = false)]
        public DateTime CreationTime {
            get { return _current.CreationTime; } 
            set {
                if(_current.CreationTime == value) return;

                var old = _current.CreationTime;
                _current.CreationTime = value;
                IsDirty = true;
                ClearErrors("CreationTime");
                OnNotify("CreationTime");
            }
        }
        #endregion

        #region Description
        [Display(AutoGenerateField = false)]
        public String Description {
            get { return _current.Description; } 
            set {
                // Null and "" count as equal here, so setting "" on a null Description returns
                // without marking the row dirty.
                if((_current.Description ?? "") == (value ?? "")) return;
                if((_current.Description == "" ? null : _current.Description) 
                    == (value == "" ? null : value)) return;

                var old = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // An over-long value is still stored; it only gets an error, e.g. 256 characters
                // exceeds the limit of 255. Math.Min(Int32.MaxValue, 255) evaluates to 255.
                if(Description != null && Description.Length > Math.Min(Int32.MaxValue, 255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Description");
            }
        }
        #endregion

        #region EmailId
        [Display(AutoGenerateField = false)]
        public Int32? EmailId {
            get { return _current.EmailId; } 
            set {
                var old = _current.EmailId;
                if(old == value) return;

                old = _current.EmailId;
                _current.EmailId = value;
                IsDirty = true;
                ClearErrors("EmailId");
                OnNotify("EmailId");
            }
        }
        #endregion

        #region EndTime
        [Display(AutoGenerateField = false)]
        public DateTime? EndTime {
            get { return _current.EndTime; } 
            set {
                var old = _current.EndTime;
                if(old == value) return;

                old = _current.EndTime;
                _current.EndTime = value;
                IsDirty = true;
                ClearErrors("EndTime");
                OnNotify("EndTime");
            }
        }
        #endregion

        #region Id
        [Display(AutoGenerateField = false)]
        public Int32 Id {
            get { return _current.Id; } 
            set {
                if(_current.Id == value) return;

                var old = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        #endregion

        #region Ip
        [Display(AutoGenerateField = false)]
        public String Ip {
            get { return _current.Ip; } 
            set {
                if((_current.Ip ?? "") == (value ?? "")) return;
                if((_current.Ip == "" ? null : _current.Ip) 
                    == (value == "" ? null : value)) return;

                var old = _current.Ip;
                _current.Ip = value;
                IsDirty = true;
                ClearErrors("Ip");
                // Same rule with a limit of 45: a 46-character value is stored and gets an error.
                if(Ip != null && Ip.Length > Math.Min(Int32.MaxValue, 45)) AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Ip");
            }
        }
        #endregion

        #region JiraCourrielId
        [Display(AutoGenerateField = false)]
        public String JiraCourrielId {
            get { return _current.JiraCourrielId; } 
            set {
                if((_current.JiraCourrielId ?? "") == (value ?? "")) return;
                if((_current.JiraCourrielId == "" ? null : _current.JiraCourrielId) 
                    == (value == "" ? null : value)) return;

                var old = _current.JiraCourrielId;
                _current.JiraCourrielId = value;
                IsDirty = true;
                ClearErrors("JiraCourrielId");
                // Limit of 45, as for Ip.
                if(JiraCourrielId != null && JiraCourrielId.Length > Math.Min(Int32.MaxValue, 45)) AddError("JiraCourrielId", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("JiraCourrielId");
            }
        }
        #endregion

        #region JiraId
        [Display(AutoGenerateField = false)]
        public String JiraId {
            get { return _current.JiraId; } 
            set {
                if((_current.JiraId ?? "") == (value ?? "")) return;
                if((_current.JiraId == "" ? null : _current.JiraId) 
                    == (value == "" ? null : value)) return;

                var old = _current.JiraId;
                _current.JiraId = value;
                IsDirty = true;
                ClearErrors("JiraId");
                // Limit of 45, as for Ip.
                if(JiraId != null && JiraId.Length > Math.Min(Int32.MaxValue, 45)) AddError("JiraId", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("JiraId");
            }
        }
        #endregion

        #region LastSent
        [Display(AutoGenerateField = false)]
        public DateTime? LastSent {
            get { return _current.LastSent; } 
            set {
                var old = _current.LastSent;
                if(old == value) return;

                old = _current.LastSent;
                _current.LastSent = value;
                IsDirty = true;
                ClearErrors("LastSent");
                OnNotify("LastSent");
            }
        }
        #endregion

        #region Raison
        [Display(AutoGenerateField = false)]
        public String Raison {
            get { return _current.Raison; } 
            set {
                if((_current.Raison ?? "") == (value ?? "")) return;
                if((_current.Raison == "" ? null : _current.Raison) 
                    == (value == "" ? null : value)) return;

                var old = _current.Raison;
                _current.Raison = value;
                IsDirty = true;
                ClearErrors("Raison");
                // Limit of 500, the largest of the string columns.
                if(Raison != null && Raison.Length > Math.Min(Int32.MaxValue, 500)) AddError("Raison", String.Format(ErrorResources.ContentToLong, 500));
                OnNotify("Raison");
            }
        }
        #endregion

        #region StartTime
        [Display(AutoGenerateField = false)]
        public DateTime? StartTime {
            get { return _current.StartTime; } 
            set {
                var old = _current.StartTime;
                if(old == value) return;

                old = _current.StartTime;
                _current.StartTime = value;
                IsDirty = true;
                ClearErrors("StartTime");
                OnNotify("StartTime");
            }
        }
        #endregion

        #region TableauId
        [Display(AutoGenerateField = false)]
        public Int32? TableauId {
            get { return _current.TableauId; } 
            set {
                var old = _current.TableauId;
                if(old == value) return;

                old = _current.TableauId;
                _current.TableauId = value;
                IsDirty = true;
                ClearErrors("TableauId");
                OnNotify("TableauId");
            }
        }
        #endregion

        #endregion
        #region IEditableObject interface
        private Object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// Only the first BeginEdit takes a snapshot; later calls while _backup is set are ignored,
        /// so CancelEdit returns to the state before the outermost edit began.
        /// </summary>
        public void BeginEdit() {
            if (_backup != null) return;
            _backup = _current;
            // IsDirty is saved with the values so cancelling also restores whether the row needed
            // saving.
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        /// <summary>
        /// Does nothing without a pending BeginEdit; otherwise it restores values and dirty state
        /// and reruns Validate so errors match the restored values.
        /// </summary>
        public void CancelEdit() {
            if(_backup == null) return;

            _current = (TableauPanneRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // An empty property name is the usual way to signal that every property may have
            // changed, since all fields were replaced at once.
            OnNotify("");
        }
        /// <summary>
        /// Keeps the edited values and IsDirty, so a later SaveAsync still writes them.
        /// </summary>
        public void EndEdit() {
            _backup = null;
        }
        protected override void OnBeginEdit() { }
        #endregion
        /// <summary>
        /// Passes this row to the RowChanged handlers when any are attached.
        /// </summary>
        private void OnRowChanged() {
            if(RowChanged != null) RowChanged(this);
        }
        #region Validate
        /// <summary>
        /// Runs the base checks first, then re-adds the same length errors the setters add, with
        /// the same limits.
        /// </summary>
        public override void Validate() {
            base.Validate();
            if(Description != null && Description.Length > Math.Min(Int32.MaxValue, 255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
            if(Ip != null && Ip.Length > Math.Min(Int32.MaxValue, 45)) AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
            if(JiraCourrielId != null && JiraCourrielId.Length > Math.Min(Int32.MaxValue, 45)) AddError("JiraCourrielId", String.Format(ErrorResources.ContentToLong, 45));
            if(JiraId != null && JiraId.Length > Math.Min(Int32.MaxValue, 45)) AddError("JiraId", String.Format(ErrorResources.ContentToLong, 45));
            if(Raison != null && Raison.Length > Math.Min(Int32.MaxValue, 500)) AddError("Raison", String.Format(ErrorResources.ContentToLong, 500));
        }
        #endregion
        #region Load & Save async
        /// <summary>
        /// Query building: the loader's Select replaces SelectClause unless it is the empty string,
        /// Distinct turns SELECT into SELECT DISTINCT, and a non-empty loader Sql replaces the
        /// whole FROM part. With no loader the text is SelectClause + " FROM tableau_panne t".
        /// </summary>
        public static void LoadAsync(Action<List<TableauPanneRow>> callback, RowLoader<TableauPanneRow> rowLoader = null) {
            var select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            // String.Replace changes every occurrence of "SELECT" in the text, not only the first.
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            String  cmd = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);

            WebCommand webCommand = new WebCommand {
                CommandText = cmd,
                IsSynchronizedWithDispatcher = false
            };
            // The rows are built in this callback and the finished list is posted to the
            // dispatcher at the end, instead of relying on WebCommand to call back on that thread.
            webCommand.ExecuteReader(result => {
                var list = new List<TableauPanneRow>();
                using(var reader = result.ReadResult()) {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while(reader.Read()) {
                        // Loaded rows are marked Inserted so that SaveAsync issues UPDATE rather
                        // than INSERT for them. CreationTime and Id are read without a null check,
                        // so those columns must not be null.
                        var row = new TableauPanneRow {
                            RowState = RowState.Inserted,
                            _current = new TableauPanneRecord {
                                BcId = !reader.IsDbNull(0) ? reader.GetInt32(0) : (Int32?) null,
                                CreationTime = reader.GetDateTime(1),
                                Description = reader.IsDbNull(2) ? null : reader.GetString(2),
                                EmailId = !reader.IsDbNull(3) ? reader.GetInt32(3) : (Int32?) null,
                                EndTime = !reader.IsDbNull(4) ? reader.GetDateTime(4) : (DateTime?) null,
                                Id = reader.GetInt32(5),
                                Ip = reader.IsDbNull(6) ? null : reader.GetString(6),
                                JiraCourrielId = reader.IsDbNull(7) ? null : reader.GetString(7),
                                JiraId = reader.IsDbNull(8) ? null : reader.GetString(8),
                                LastSent = !reader.IsDbNull(9) ? reader.GetDateTime(9) : (DateTime?) null,
                                Raison = reader.IsDbNull(10) ? null : reader.GetString(10),
                                StartTime = !reader.IsDbNull(11) ? reader.GetDateTime(11) : (DateTime?) null,
                                TableauId = !reader.IsDbNull(12) ? reader.GetInt32(12) : (Int32?) null
                            }
                        };
                        // The selector can read extra columns or change the row; any change it
                        // makes through setters marks the row dirty, which the reset below undoes.
                        if(selector != null) selector(reader, row);
                        row.Validate();
                        // Reset after Validate so a freshly loaded row counts as unchanged even if
                        // setters ran.
                        row.IsDirty = false;
                        // Snapshot of the loaded values, giving UPDATE the loaded id even if Id is
                        // changed later.
                        row._original = row._current;

                        list.Add(row);
                    }
                }
                // The callback receives the list on the dispatcher thread, an empty list when no
                // rows match.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        /// <summary>
        /// A call while another request for this row is in flight returns at once and its callback
        /// is never invoked. On a failed result IsProcessing is cleared and the exception is
        /// rethrown, so the callback is skipped.
        /// </summary>
        public void DeleteAsync(Action callback) {
            if(IsProcessing) return;
            IsProcessing = true;

            var webCommand = new WebCommand {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            webCommand.ExecuteNonQuery(result => {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                // Marking the row Deleted makes later SaveAsync calls skip it and only invoke
                // their callback.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if(callback != null) callback();
            });
        }
        /// <summary>
        /// A clean row or a deleted row only gets its callback; otherwise a Detached row is
        /// inserted and any other state is updated. Like DeleteAsync, a call while processing
        /// returns without calling back.
        /// </summary>
        public void SaveAsync(Action callback) {
            if(IsProcessing) return;
            if(!IsDirty) {
                if(callback != null) callback();
            }
            else if(RowState == RowState.Deleted) {
                if(callback != null) callback();
            }
            else {
                IsProcessing = true;

                var webCommand = new WebCommand();
                if(RowState == RowState.Detached) {
                    // The INSERT also writes the current Id; the id returned by LAST_INSERT_ID
                    // then replaces _current.Id, so the row carries the value stored by the
                    // database.
                    webCommand.CommandText = "INSERT INTO " + RealTableName +
                        " (`bc_id`,`creation_time`,`description`,`email_id`,`end_time`,`id`,`ip`,`jira_courriel_id`,`jira_id`,`last_sent`,`raison`,`start_time`,`tableau_id`) VALUES (" +
                        _current.BcId.ToSql() + "," +
                        _current.CreationTime.ToSql() + "," +
                        _current.Description.ToSql() + "," +
                        _current.EmailId.ToSql() + "," +
                        _current.EndTime.ToSql() + "," +
                        _current.Id.ToSql() + "," +
                        _current.Ip.ToSql() + "," +
                        _current.JiraCourrielId.ToSql() + "," +
                        _current.JiraId.ToSql() + "," +
                        _current.LastSent.ToSql() + "," +
                        _current.Raison.ToSql() + "," +
                        _current.StartTime.ToSql() + "," +
                        _current.TableauId.ToSql() +
                        ");SELECT LAST_INSERT_ID();";
                    webCommand.ExecuteScalar(result => {
                        // On failure IsProcessing is cleared and the exception rethrown before the
                        // row is marked Inserted, so the row stays Detached and a later save tries
                        // INSERT again.
                        try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;

                        if(callback != null) callback();
                    });
                }
                else {
                    // Every column is written, keyed on the id last loaded or saved, so changing
                    // Id moves the key: loaded with id 7 and Id set to 9 gives SET `id`=9 ...
                    // WHERE `id` = 7.
                    webCommand.CommandText = "UPDATE " + RealTableName + " SET " +
                        "`bc_id`=" + _current.BcId.ToSql() + "," +
                        "`creation_time`=" + _current.CreationTime.ToSql() + "," +
                        "`description`=" + _current.Description.ToSql() + "," +
                        "`email_id`=" + _current.EmailId.ToSql() + "," +
                        "`end_time`=" + _current.EndTime.ToSql() + "," +
                        "`id`=" + _current.Id.ToSql() + "," +
                        "`ip`=" + _current.Ip.ToSql() + "," +
                        "`jira_courriel_id`=" + _current.JiraCourrielId.ToSql() + "," +
                        "`jira_id`=" + _current.JiraId.ToSql() + "," +
                        "`last_sent`=" + _current.LastSent.ToSql() + "," +
                        "`raison`=" + _current.Raison.ToSql() + "," +
                        "`start_time`=" + _current.StartTime.ToSql() + "," +
                        "`tableau_id`=" + _current.TableauId.ToSql() +
                        " WHERE `id` = " + _original.Id.ToSql() + "";
                    // Copy taken when the request is sent, so _original becomes the values
                    // actually written even if properties change before the reply.
                    var saved = _current;
                    webCommand.ExecuteNonQuery(result => {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;

                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if(callback != null) callback();
                    });
                }
            }
        }
        #endregion
        #region Client side queries
        /// <summary>
        /// Loads the rows whose tableau_id equals id; only the FROM part is replaced, so
        /// SelectClause still supplies the columns. For id 42 the text is SelectClause + " FROM
        /// tableau_panne t WHERE tableau_id = " + 42.ToSql().
        /// </summary>
        public static void LoadAsync(Int32 id, Action<List<TableauPanneRow>> callback) {
            var rowLoader = new RowLoader<TableauPanneRow> {
                Sql = " FROM " + TableName + " WHERE tableau_id = " + id.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }
        #endregion
    }
}
