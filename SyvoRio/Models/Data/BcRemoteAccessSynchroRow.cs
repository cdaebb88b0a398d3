using System;
using System.Collections.Generic;
using DataAnnotations = System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Security.Principal;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Row implementation.
    /// </summary>
    public class BcRemoteAccessSynchroRow : Row, IEditableObject
    {
        /// <summary>
        /// The fields count
        /// </summary>
        public const int FieldCount = 7;
        /// <summary>
        /// The select clause
        /// </summary>
        public const string SelectClause = "SELECT t.bc_remote_access_database_id,t.code,t.date_asked,t.date_done,t.enfant,t.id,t.statut";

        /// <summary>
        /// Loads BcRemoteAccessSynchroRow list with associated filters.
        /// </summary>
        /// <param name="bcRemoteAccessDatabaseId">The bc_remote_access_database_id.</param>
        /// <param name="callback">The action to call after data treatment.</param>
        public static void LoadAsync(System.Int32 bcRemoteAccessDatabaseId, Action<List<BcRemoteAccessSynchroRow>> callback) {
            var rowLoader = new RowLoader<BcRemoteAccessSynchroRow> {
                Sql = " FROM " + TableName + " WHERE date_done is null and bc_remote_access_database_id = " + bcRemoteAccessDatabaseId.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Loads BcRemoteAccessSynchroRow list with associated filters.
        /// </summary>
        /// <param name="callback">The action to call after data treatment.</param>
        /// <param name="rowLoader">Loaders allows to change SELECT or add aliases or distinct or filter clause.</param>
        public static void LoadAsync(Action<List<BcRemoteAccessSynchroRow>> callback, RowLoader<BcRemoteAccessSynchroRow> rowLoader = null) {
            var realSelectClause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            var realSqlClause = realSelectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            realSqlClause += rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName;
            var webCommand = new WebCommand { CommandText = realSqlClause, IsSynchronizedWithDispatcher = false };
            webCommand.ExecuteReader(result => {
                using (var reader = result.ReadResult()) {
                    var list = new List<BcRemoteAccessSynchroRow>();
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        var row = new BcRemoteAccessSynchroRow {
                            RowState = RowState.Inserted,
                            _current = new BcRemoteAccessSynchroRecord {
                                BcRemoteAccessDatabaseId = reader.IsDbNull(0) ? null : (System.Int32?)reader.GetInt32(0),
                                Code = reader.IsDbNull(1) ? null : reader.GetString(1),
                                DateAsked = reader.IsDbNull(2) ? null : (System.DateTime?)reader.GetDateTime(2),
                                DateDone = reader.IsDbNull(3) ? null : (System.DateTime?)reader.GetDateTime(3),
                                Enfant = reader.IsDbNull(4) ? null : reader.GetString(4),
                                Id = reader.GetInt32(5),
                                Statut = reader.GetInt32(6),
                            }
                        };
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                    // Because Deployment.Current.Dispatcher.BeginInvoke it's highly probable that the caller is 
                    // a creating a reader to the same database in a syncrhonous mode to that database will not be able
                    // to be opened asynchronously
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            });
        }

        /// <summary>
        /// Begin editing this row.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        /// <summary>
        /// Cancel editing of this row.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (BcRemoteAccessSynchroRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }
        /// <summary>
        /// End edit of this row.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// The backup buffer
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// The current record buffer.
        /// </summary>
        private BcRemoteAccessSynchroRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private BcRemoteAccessSynchroRecord _original;

        /// <summary>
        /// The structure of BcRemoteAccessSynchroRow record.
        /// </summary>
        struct BcRemoteAccessSynchroRecord
        {
            /// <summary>
            /// Gets or sets the bc_remote_access_database_id. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The bc_remote_access_database_id.
            /// </value>
            public System.Int32? BcRemoteAccessDatabaseId { get; set; }
            /// <summary>
            /// Gets or sets the code. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The code.
            /// </value>
            public string Code { get; set; }
            /// <summary>
            /// Gets or sets the date_asked. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The date_asked.
            /// </value>
            public System.DateTime? DateAsked { get; set; }
            /// <summary>
            /// Gets or sets the date_done. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The date_done.
            /// </value>
            public System.DateTime? DateDone { get; set; }
            /// <summary>
            /// Gets or sets the enfant. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The enfant.
            /// </value>
            public string Enfant { get; set; }
            /// <summary>
            /// Gets or sets the id. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The id.
            /// </value>
            public Int32 Id { get; set; }
            /// <summary>
            /// Gets or sets the statut. This property store the corresponding field value of BcRemoteAccessSynchroRow record.
            /// </summary>
            /// <value>
            /// The statut.
            /// </value>
            public int Statut { get; set; }
        }

        /// <summary>
        /// Called when [row changed].
        /// </summary>
        void OnRowChanged() {
            if (RowChanged != null)
                RowChanged(this);
        }
        
        /// <summary>
        /// The table name in the SQL data base
        /// </summary>
        public static string TableName = "bc_remote_access_synchro t";
        /// <summary>
        /// The real table name in the SQL data base (used by Insert, Update, Delete commands)
        /// </summary>
        public static string RealTableName = "bc_remote_access_synchro";
        /// <summary>
        /// Creates a new instance of BcRemoteAccessSynchroRow
        /// </summary>
        public BcRemoteAccessSynchroRow() {
            Validate();
        }


        /// <summary>
        /// Deletes the record.
        /// </summary>
        /// <param name="callback">The callback used to call the end of the process.</param>
        public void DeleteAsync(Action callback) {
            if (IsProcessing) return;
            IsProcessing = true;
            var webCommand = new WebCommand {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            webCommand.ExecuteNonQuery(result => {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) {
                    callback();
                }
            });
        }

        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Saves BcRemoteAccessSynchroRow record.
        /// </summary>
        /// <param name="callback">The callback used to call when data saving have been completed.</param>
        public void SaveAsync(Action callback) {
            if (IsProcessing) return;
            if (!IsDirty) {
                if (callback != null) {
                    callback();
                }
                return;
            }
            if (RowState == RowState.Deleted) {
                if (callback != null) {
                    callback();
                }
                return;
            }
            IsProcessing = true;
            var webCommand = new WebCommand();
            if (RowState == RowState.Detached) {
                webCommand.CommandText = "INSERT INTO " + RealTableName + " (`bc_remote_access_database_id`,`code`,`date_asked`,`date_done`,`enfant`,`id`,`statut`) VALUES (" + _current.BcRemoteAccessDatabaseId.ToSql() + "," + _current.Code.ToSql() + "," + _current.DateAsked.ToSql() + "," + _current.DateDone.ToSql() + "," + _current.Enfant.ToSql() + "," + _current.Id.ToSql() + "," + _current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();";
                webCommand.ExecuteScalar(result => {
                    try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) {
                        callback();
                    }
                });
            } else {
                webCommand.CommandText = "UPDATE " + RealTableName + " SET `bc_remote_access_database_id`=" + _current.BcRemoteAccessDatabaseId.ToSql() + ",`code`=" + _current.Code.ToSql() + ",`date_asked`=" + _current.DateAsked.ToSql() + ",`date_done`=" + _current.DateDone.ToSql() + ",`enfant`=" + _current.Enfant.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`statut`=" + _current.Statut.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
                var saved = _current;
                webCommand.ExecuteNonQuery(result => {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) {
                        callback();
                    }
                });
            } 
        }

        /// <summary>
        /// Validates BcRemoteAccessSynchroRow record.
        /// </summary>
        public override void Validate() {
            base.Validate();
            if (Code != null && Code.Length > Math.Min(int.MaxValue, 45)) AddError("Code", string.Format(ErrorResources.ContentToLong, 45));
            if (Enfant != null && Enfant.Length > Math.Min(int.MaxValue, 45)) AddError("Enfant", string.Format(ErrorResources.ContentToLong, 45));
        }

        /// <summary>
        /// Gets or sets the bc_remote_access_database_id.
        /// </summary>
        /// <value>
        /// The bc_remote_access_database_id.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public Nullable<int> BcRemoteAccessDatabaseId {
            get { return _current.BcRemoteAccessDatabaseId; }
            set {
                if (_current.BcRemoteAccessDatabaseId == value) return;
                var oldValue = _current.BcRemoteAccessDatabaseId;
                _current.BcRemoteAccessDatabaseId = value;
                IsDirty = true;
                ClearErrors("BcRemoteAccessDatabaseId");
                OnNotify("BcRemoteAccessDatabaseId");
            }
        }
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public string Code {
            get { return _current.Code; }
            set {
                if ((_current.Code ?? "") == (value ?? "")) return;
                var oldValue = _current.Code;
                _current.Code = value;
                IsDirty = true;
                ClearErrors("Code");
                if (Code != null && Code.Length > Math.Min(int.MaxValue, 45)) AddError("Code", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Code");
            }
        }
        /// <summary>
        /// Gets or sets the date_asked.
        /// </summary>
        /// <value>
        /// The date_asked.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateAsked {
            get { return _current.DateAsked; }
            set {
                if (_current.DateAsked == value) return;
                var oldValue = _current.DateAsked;
                _current.DateAsked = value;
                IsDirty = true;
                ClearErrors("DateAsked");
                OnNotify("DateAsked");
            }
        }
        /// <summary>
        /// Gets or sets the date_done.
        /// </summary>
        /// <value>
        /// The date_done.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateDone {
            get { return _current.DateDone; }
            set {
                if (_current.DateDone == value) return;
                var oldValue = _current.DateDone;
                _current.DateDone = value;
                IsDirty = true;
                ClearErrors("DateDone");
                OnNotify("DateDone");
            }
        }
        /// <summary>
        /// Gets or sets the enfant.
        /// </summary>
        /// <value>
        /// The enfant.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public string Enfant {
            get { return _current.Enfant; }
            set {
                if ((_current.Enfant ?? "") == (value ?? "")) return;
                var oldValue = _current.Enfant;
                _current.Enfant = value;
                IsDirty = true;
                ClearErrors("Enfant");
                if (Enfant != null && Enfant.Length > Math.Min(int.MaxValue, 45)) AddError("Enfant", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Enfant");
            }
        }
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public int Id {
            get { return _current.Id; }
            set {
                if (_current.Id == value) return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        /// <summary>
        /// Gets or sets the statut.
        /// </summary>
        /// <value>
        /// The statut.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public int Statut {
            get { return _current.Statut; }
            set {
                if (_current.Statut == value) return;
                var oldValue = _current.Statut;
                _current.Statut = value;
                IsDirty = true;
                ClearErrors("Statut");
                OnNotify("Statut");
            }
        }
    }
}
