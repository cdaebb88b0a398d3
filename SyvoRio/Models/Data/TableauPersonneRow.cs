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
    public class TableauPersonneRow : Row, IEditableObject
    {
        /// <summary>
        /// The fields count
        /// </summary>
        public const int FieldCount = 2;
        /// <summary>
        /// The select clause
        /// </summary>
        public const string SelectClause = "SELECT t.personne_id,t.tableau_id";

        /// <summary>
        /// Loads TableauPersonneRow list with associated filters.
        /// </summary>
        /// <param name="tableauId">The tableau_id.</param>
        /// <param name="callback">The action to call after data treatment.</param>
        public static void LoadAsync(System.Int32 tableauId, Action<List<TableauPersonneRow>> callback) {
            var rowLoader = new RowLoader<TableauPersonneRow> {
                Sql = " FROM " + TableName + " WHERE t.tableau_id = " + tableauId.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Loads TableauPersonneRow list with associated filters.
        /// </summary>
        /// <param name="callback">The action to call after data treatment.</param>
        /// <param name="rowLoader">Loaders allows to change SELECT or add aliases or distinct or filter clause.</param>
        public static void LoadAsync(Action<List<TableauPersonneRow>> callback, RowLoader<TableauPersonneRow> rowLoader = null) {
            var realSelectClause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            var realSqlClause = realSelectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            realSqlClause += rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName;
            var webCommand = new WebCommand { CommandText = realSqlClause, IsSynchronizedWithDispatcher = false };
            webCommand.ExecuteReader(result => {
                using (var reader = result.ReadResult()) {
                    var list = new List<TableauPersonneRow>();
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        var row = new TableauPersonneRow {
                            RowState = RowState.Inserted,
                            _current = new TableauPersonneRecord {
                                PersonneId = reader.GetString(0),
                                TableauId = reader.GetInt32(1),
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
            _current = (TableauPersonneRecord)_backup;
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
        private TableauPersonneRecord _current;
        /// <summary>
        /// The record values as last read from or written to the data base.
        /// </summary>
        private TableauPersonneRecord? _original;

        /// <summary>
        /// The structure of TableauPersonneRow record.
        /// </summary>
        struct TableauPersonneRecord
        {
            /// <summary>
            /// Gets or sets the personne_id. This property store the corresponding field value of TableauPersonneRow record.
            /// </summary>
            /// <value>
            /// The personne_id.
            /// </value>
            public string PersonneId { get; set; }
            /// <summary>
            /// Gets or sets the tableau_id. This property store the corresponding field value of TableauPersonneRow record.
            /// </summary>
            /// <value>
            /// The tableau_id.
            /// </value>
            public int TableauId { get; set; }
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
        public static string TableName = "tableau_personne t";
        /// <summary>
        /// The real table name in the SQL data base (used by Insert, Update, Delete commands)
        /// </summary>
        public static string RealTableName = "tableau_personne";
        /// <summary>
        /// Creates a new instance of TableauPersonneRow
        /// </summary>
        public TableauPersonneRow() {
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
                CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _current.PersonneId.ToSql() + " AND `tableau_id` = " + _current.TableauId.ToSql()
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
        /// Saves TableauPersonneRow record.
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
            var original = _original ?? _current;
            var saved = _current;
            if (RowState == RowState.Detached) webCommand.CommandText = "INSERT INTO " + RealTableName + " (`personne_id`,`tableau_id`) VALUES (" + _current.PersonneId.ToSql() + "," + _current.TableauId.ToSql() + ")";
            else webCommand.CommandText = "UPDATE " + RealTableName + " SET `personne_id`=" + _current.PersonneId.ToSql() + ",`tableau_id`=" + _current.TableauId.ToSql() + " WHERE `personne_id` = " + original.PersonneId.ToSql() + " AND `tableau_id` = " + original.TableauId.ToSql() + "";
            webCommand.ExecuteNonQuery(result => {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Inserted;
                _original = saved;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Validates TableauPersonneRow record.
        /// </summary>
        public override void Validate() {
            base.Validate();
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Gets or sets the personne_id.
        /// </summary>
        /// <value>
        /// The personne_id.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public string PersonneId {
            get { return _current.PersonneId; }
            set {
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }
        /// <summary>
        /// Gets or sets the tableau_id.
        /// </summary>
        /// <value>
        /// The tableau_id.
        /// </value>
        [DataAnnotations.Display(AutoGenerateField = false)]
        public int TableauId {
            get { return _current.TableauId; }
            set {
                if (_current.TableauId == value) return;
                var oldValue = _current.TableauId;
                _current.TableauId = value;
                IsDirty = true;
                ClearErrors("TableauId");
                OnNotify("TableauId");
            }
        }
    }
}
