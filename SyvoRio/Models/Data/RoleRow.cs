/*
 * Represents one row of the role table and keeps it in step with the database through asynchronous
 * web commands. Each column setter writes to the _current record, marks the row dirty, rechecks
 * any length rule and raises a change notice, and Validate reruns those rules for the whole row.
 * BeginEdit, CancelEdit and EndEdit keep a boxed copy of _current for rollback. LoadAsync fills
 * rows and snapshots them in _original, whose Id keys SaveAsync's UPDATE, while inserts read back
 * the generated Id with LAST_INSERT_ID. Selected, SelectedChanged and SubRoles hold display state
 * that no statement writes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Threading;
using SyvoRio.Models.Data;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// RowState chooses the write: Detached rows are inserted and read back their Id, Deleted rows
    /// are skipped, and any other state is updated by the Id last loaded or saved.
    /// </summary>
    public class RoleRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Number of field in row
        /// </summary>
        public const int FieldCount = 6;

        /// <summary>
        /// SQL select clause to select all fields in a select statement
        /// </summary>
        public const string SelectClause = "SELECT t.amisgest,t.common_role_id,t.description,t.id,t.mobile,t.role_id";

        /// <summary>
        /// A struct, so each assignment to _backup, _original or saved copies all fields, Selected
        /// included.
        /// </summary>
        private struct RoleRecord
        {
            public bool? Amisgest;
            public string CommonRoleId;
            public string Description;
            public int Id;
            public bool? Mobile;
            public int? RoleId;
            /// <summary>
            /// A view flag; no SQL statement reads or writes it.
            /// </summary>
            public bool Selected;
        }
        /// <summary>
        /// Null outside an edit; during one it holds a boxed copy of _current, and _backupIsDirty
        /// holds the dirty flag as it was at BeginEdit.
        /// </summary>
        private object _backup = null;
        private bool _backupIsDirty;
        private RoleRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private RoleRecord _original;

        /// <summary>
        /// TableName has the alias t that SelectClause and LoadFilteredAsync refer to;
        /// RealTableName is used for INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "role t";
        public static string RealTableName = "role";

        /// <summary>
        /// Public delegate field that the Selected setter invokes before raising the change notice.
        /// </summary>
        public System.Action<RoleRow> SelectedChanged;

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool? Amisgest
        {
            get
            {
                return _current.Amisgest;
            }
            set
            {
                // Nullable comparison: null and false are different values, so going from null to
                // false dirties the row.
                if (_current.Amisgest != value)
                {

                    var old = _current.Amisgest;
                    _current.Amisgest = value;

                    IsDirty = true;
                    ClearErrors("Amisgest");
                    OnNotify("Amisgest");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string CommonRoleId
        {
            get
            {
                return _current.CommonRoleId;
            }
            set
            {
                // Empty string and null count as equal, so switching between them does not dirty
                // the row.
                if ((_current.CommonRoleId == "" ? null : _current.CommonRoleId) != (value == "" ? null : value))
                {

                    var old = _current.CommonRoleId;
                    _current.CommonRoleId = value;

                    IsDirty = true;
                    ClearErrors("CommonRoleId");
                    // 100-character limit, the same one Validate applies.
                    if (CommonRoleId != null && CommonRoleId.Length > Math.Min(Int32.MaxValue, 100)) AddError("CommonRoleId", String.Format(ErrorResources.ContentToLong, 100));
                    OnNotify("CommonRoleId");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                if ((_current.Description == "" ? null : _current.Description) != (value == "" ? null : value))
                {

                    var old = _current.Description;
                    _current.Description = value;

                    IsDirty = true;
                    ClearErrors("Description");
                    // 255-character limit; Math.Min(Int32.MaxValue, 255) evaluates to 255.
                    if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                    OnNotify("Description");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                // SaveAsync also goes through this setter after an INSERT to store the generated
                // id.
                if (_current.Id != value)
                {

                    var old = _current.Id;
                    _current.Id = value;

                    IsDirty = true;
                    ClearErrors("Id");
                    OnNotify("Id");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool? Mobile
        {
            get
            {
                return _current.Mobile;
            }
            set
            {
                if (_current.Mobile != value)
                {

                    var old = _current.Mobile;
                    _current.Mobile = value;

                    IsDirty = true;
                    ClearErrors("Mobile");
                    OnNotify("Mobile");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? RoleId
        {
            get
            {
                return _current.RoleId;
            }
            set
            {
                // Null and a number are distinct, so clearing RoleId counts as a change.
                if (_current.RoleId != value)
                {

                    var old = _current.RoleId;
                    _current.RoleId = value;

                    IsDirty = true;
                    ClearErrors("RoleId");
                    OnNotify("RoleId");
                }
            }
        }      

        public RoleRow()
        {
            // Runs the length checks on the empty record; none of the checks here fires for null
            // strings.
            Validate();
        }        

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot, so nested calls cannot overwrite the
            // state to roll back to.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;

            // Unboxing restores every field, Selected included, without going through the setters,
            // so SelectedChanged is not raised.
            _current = (RoleRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are recomputed for the restored values, and the empty name notifies listeners
            // that all properties changed.
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // Ignored while a save or delete is pending, and callback is then not invoked.
            if (IsProcessing) return;

                IsProcessing = true;                                
                new WebCommand
                {
                    // Matches on the current Id.
                    CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
                }.ExecuteNonQuery(result =>
                {
                    // On failure IsProcessing is cleared before rethrowing so the row stays
                    // usable; RowState and the dirty flag keep their values.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    this.RowState = SyvoRio.Models.Data.RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();                    
                });
            
        }

        public void EndEdit()
        {
            // Changes already sit in _current; committing only drops the snapshot.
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

        public static void LoadAsync(Action<List<RoleRow>> callback, RowLoader<RoleRow> rowLoader = null)
        {

            // A loader's Select overrides SelectClause, and its Sql replaces the FROM part
            // entirely; LoadFilteredAsync supplies only FROM and WHERE, so SelectClause's six
            // columns stay.
            string select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            // With Distinct set, the SELECT keyword becomes SELECT DISTINCT.
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct == true ? "SELECT DISTINCT" : "SELECT");
            var cmd = new WebCommand
            {
                CommandText = select + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql))
                                                ? rowLoader.Sql
                                                : " FROM " + TableName),
                IsSynchronizedWithDispatcher = false
            };
            // Rows are built in the command's own callback context because
            // IsSynchronizedWithDispatcher is false; only the finished list goes to the
            // dispatcher.
            cmd.ExecuteReader(r => {
                WebReader reader = null;
                var list = new List<RoleRow>();
                try
                {
                    Action<WebReader, RoleRow> selector = rowLoader == null ? null : rowLoader.Selector;
                    reader = r.ReadResult();
                    while (reader.Read())
                    {
                        // Ordinals follow SelectClause: 0 amisgest, 1 common_role_id, 2
                        // description, 3 id, 4 mobile, 5 role_id. Only id is read without a NULL
                        // check, and the initializer bypasses the setters.
                        var row = new RoleRow
                                      {
                                          RowState = SyvoRio.Models.Data.RowState.Inserted,
                                          _current = new RoleRecord
                                                        {
                                                            Amisgest = reader.IsDbNull(0) ? (bool?)null : reader.GetBoolean(0),
                                                            CommonRoleId = reader.IsDbNull(1) ? (string)null : reader.GetString(1),
                                                            Description = reader.IsDbNull(2) ? (string)null : reader.GetString(2),
                                                            Id = reader.GetInt32(3),
                                                            Mobile = reader.IsDbNull(4) ? (bool?)null : reader.GetBoolean(4),
                                                            RoleId = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
                                                        }
                                      };
                        // The selector may fill extra fields before the row is validated and
                        // snapshotted.
                        if (selector != null) selector(reader, row);

                        // Validates the loaded values and clears the dirty flag, then takes the
                        // _original snapshot that later UPDATEs key on.
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The reader is disposed even when reading throws; in that case the exception
                    // leaves before callback is queued.
                    if (reader != null) reader.Dispose();
                }

                // Posts to the UI dispatcher, so callback runs on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
            });

            
        }
       


        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // Clean rows skip the round trip but still call back.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }

            // Deleted rows are not written back; the callback still runs.
            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;            

                var cmd = new WebCommand();                                                                                          

                // The INSERT sends the current Id too, then replaces it with the value returned by
                // LAST_INSERT_ID.
                if (this.RowState == RowState.Detached)
                {
                    cmd.CommandText = "INSERT INTO " + RealTableName + " (`amisgest`,`common_role_id`,`description`,`id`,`mobile`,`role_id`) VALUES (" + _current.Amisgest.ToSql() + "," + _current.CommonRoleId.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.Mobile.ToSql() + "," + _current.RoleId.ToSql() + ");SELECT LAST_INSERT_ID();";
                    // ExecuteScalar returns the result of the trailing SELECT LAST_INSERT_ID(),
                    // and Convert.ToInt32 turns it into the new Id. The Id setter dirties the row,
                    // which the IsDirty reset below undoes once _original holds the inserted
                    // values.
                    cmd.ExecuteScalar(result =>
                    {
                        try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        this.RowState = SyvoRio.Models.Data.RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                }
                else
                {
                    // The id column gets the current Id; the WHERE clause matches the Id last read or saved.
                    cmd.CommandText = "UPDATE " + RealTableName + " SET `amisgest`=" + _current.Amisgest.ToSql() + ",`common_role_id`=" + _current.CommonRoleId.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`mobile`=" + _current.Mobile.ToSql() + ",`role_id`=" + _current.RoleId.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                    // Captures what is sent, so _original reflects the database even if the row is
                    // edited before the reply arrives.
                    var saved = _current;
                    cmd.ExecuteNonQuery(result =>
                    {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        // The row stays Inserted, so the next save is again an UPDATE keyed on the
                        // saved Id.
                        this.RowState = SyvoRio.Models.Data.RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                    });
                }
            
        }

        public override void Validate()
        {
            base.Validate();
            // Same limits as the setters. Example: a 101-character CommonRoleId gets ContentToLong
            // with 100. Amisgest, Id, Mobile and RoleId have no rule.
            if (CommonRoleId != null && CommonRoleId.Length > Math.Min(Int32.MaxValue, 100)) AddError("CommonRoleId", String.Format(ErrorResources.ContentToLong, 100));
            if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
        }
        //Non Generated

        public static void LoadFilteredAsync(int bcId, Action<List<RoleRow>> callback)
        {
            // Keeps roles with amisgest = 1 that are either linked to bcId in role_bc or absent
            // from role_bc. Example: for bcId 3, a role with a role_bc row for 3 is kept, one
            // listed only for 5 is dropped, and one with no rows is kept. bcId fills the {0}
            // placeholder, and the default SelectClause supplies the columns.
            var filtre = new RowLoader<RoleRow>
            {
                Sql = String.Format(" FROM " + TableName + " left outer join role_bc rbc on rbc.role_id = t.id and rbc.bc_id = {0} " +
                                        "where t.amisgest = 1 and (rbc.role_id is not null or not exists ( select 1 from role_bc rbc2 where rbc2.role_id = t.id) )", bcId)
            };

            LoadAsync(callback, filtre);
        }

        private static void LoadRow(WebReader web, RolePersonneRow row)
        {
            row.Nom = web.GetString(3, "");

        }
        /// <summary>
        /// Changes only the view flag: it sets no dirty mark and runs no validation, and assigning
        /// the same value raises nothing.
        /// </summary>
        public bool Selected
        {
            get { return _current.Selected; }
            set
            {
                if (_current.Selected == value) return;
                _current.Selected = value;
                // SelectedChanged runs before the property notice.
                if (SelectedChanged != null) SelectedChanged(this);             
                OnNotify("Selected");
            }
        }

        /// <summary>
        /// False when SubRoles is null or empty.
        /// </summary>
        public bool HasSubRoles
        {
            get
            {
                return SubRoles != null && SubRoles.Count > 0;
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<RoleRow> _subRoles;
        /// <summary>
        /// Plain storage outside the record. Setting it raises no notice for SubRoles or
        /// HasSubRoles, and CancelEdit does not restore it.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RoleRow> SubRoles
        {
            get { return _subRoles; }
            set { _subRoles = value; }
        }
    }
}
