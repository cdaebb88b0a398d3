/*
 * Holds one row linking a person id to a role id, with a description, and keeps it in step with
 * the database through asynchronous web commands. Each property setter writes to the _current
 * record, marks the row dirty, rechecks that property's length or mandatory rule and raises a
 * change notice. Validate reruns the same rules for the whole row. BeginEdit, CancelEdit and
 * EndEdit keep a boxed copy of _current so an edit can be rolled back. LoadAsync builds rows from
 * query results and snapshots their values in _original, whose key values SaveAsync then uses to
 * locate the row for an UPDATE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Threading;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// RowState tells SaveAsync which statement to send: Detached rows are inserted, Deleted rows
    /// are skipped, and any other state is updated.
    /// </summary>
    public class RolePersonneRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Number of field in row
        /// </summary>
        public const int FieldCount = 3;

        /// <summary>
        /// SQL select clause to select all fields in a select statement
        /// </summary>
        public const string SelectClause = "SELECT t.description,t.personne_id,t.role_id";

        /// <summary>
        /// A struct, so assigning it to _backup, _original or saved copies every field, which is
        /// what keeps those snapshots independent of later edits.
        /// </summary>
        private struct RolePersonneRecord
        {
            public string Description;
            public string PersonneId;
            public int RoleId;

            /// <summary>
            /// Filled only by the person-filtered LoadAsync through LoadRow; no INSERT or UPDATE
            /// sends it.
            /// </summary>
            public string Nom { get; set; }
        }
        /// <summary>
        /// Null outside an edit; during one it holds a boxed copy of _current, and _backupIsDirty
        /// holds the dirty flag as it was at BeginEdit.
        /// </summary>
        private object _backup = null;
        private bool _backupIsDirty;
        private RolePersonneRecord _current;
        /// <summary>
        /// Values as last loaded or successfully saved; SaveAsync's UPDATE finds the database row
        /// by their PersonneId and RoleId.
        /// </summary>
        private RolePersonneRecord _original;

        /// <summary>
        /// TableName carries the alias t used by SelectClause and the filtered query; RealTableName
        /// is the bare name used in INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "role_personne t";
        public static string RealTableName = "role_personne";


        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                // Empty string and null count as equal, so switching between them neither dirties
                // the row nor raises a notice.
                if ((_current.Description == "" ? null : _current.Description) != (value == "" ? null : value))
                {

                    var old = _current.Description;
                    _current.Description = value;

                    IsDirty = true;
                    ClearErrors("Description");
                    // Same 45-character limit as Validate; Math.Min(Int32.MaxValue, 45) is 45, so
                    // a 46-character value gets ContentToLong.
                    if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 45)) AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
                    OnNotify("Description");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }
            set
            {
                if ((_current.PersonneId == "" ? null : _current.PersonneId) != (value == "" ? null : value))
                {

                    var old = _current.PersonneId;
                    _current.PersonneId = value;

                    IsDirty = true;
                    ClearErrors("PersonneId");
                    // Null, empty or all-whitespace ids get MandatoryField, and an id over 255
                    // characters also gets ContentToLong.
                    if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                    if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
                    OnNotify("PersonneId");
                }
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int RoleId
        {
            get
            {
                return _current.RoleId;
            }
            set
            {
                // RoleId has no rule, so only its earlier errors are cleared.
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

        public RolePersonneRow()
        {
            // Runs the checks on the empty record, so a new row starts with the mandatory
            // PersonneId error until an id is set.
            Validate();
        }        

        public void BeginEdit()
        {
            // Nested BeginEdit calls keep the first snapshot, so CancelEdit returns to the state
            // before the outermost edit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;

            // Unboxing restores every field, Nom included, and the dirty flag goes back to its
            // value at BeginEdit.
            _current = (RolePersonneRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // Errors are recomputed for the restored values, and an empty property name is the
            // property-change convention for all properties.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call while a save or delete is pending is ignored, and callback is not invoked.
            if (IsProcessing) return;

                IsProcessing = true;                                
                new WebCommand
                {
                    // Matches on the current PersonneId and RoleId pair, the same two columns the
                    // UPDATE uses to locate a row.
                    CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _current.PersonneId.ToSql() + " AND `role_id` = " + _current.RoleId.ToSql()
                }.ExecuteNonQuery(result =>
                {
                    // A failed command clears IsProcessing before the exception propagates, so the
                    // row can be retried; RowState and the dirty flag stay as they were and
                    // callback is not invoked.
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
            // Edits already live in _current, so committing only discards the snapshot.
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

        public static void LoadAsync(Action<List<RolePersonneRow>> callback, RowLoader<RolePersonneRow> rowLoader = null)
        {

            // A loader's Select replaces SelectClause, and its Sql replaces the whole FROM part,
            // so it must supply its own FROM; the person overload puts an extra column before that
            // FROM.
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
            // With IsSynchronizedWithDispatcher false, rows are built in the command's callback
            // context and only the finished list is handed to the UI dispatcher.
            cmd.ExecuteReader(r => {
                WebReader reader = null;
                var list = new List<RolePersonneRow>();
                try
                {
                    Action<WebReader, RolePersonneRow> selector = rowLoader == null ? null : rowLoader.Selector;
                    reader = r.ReadResult();
                    while (reader.Read())
                    {
                        // Columns are read by position in SelectClause order; only description is
                        // NULL-checked. The initializer writes _current directly, bypassing the
                        // setters.
                        var row = new RolePersonneRow
                                      {
                                          RowState = SyvoRio.Models.Data.RowState.Inserted,
                                          _current = new RolePersonneRecord
                                                        {
                                                            Description = reader.IsDbNull(0) ? (string)null : reader.GetString(0),
                                                            PersonneId = reader.GetString(1),
                                                            RoleId = reader.GetInt32(2),
                                                        }
                                      };
                        // The selector runs before _original is taken, so extra values it fills,
                        // such as Nom, are part of the snapshot.
                        if (selector != null) selector(reader, row);
                        row._original = row._current;

                        // Checks the loaded values, then clears the dirty flag so a freshly loaded
                        // row is clean whatever the earlier steps set.
                        row.Validate();
                        row.IsDirty = false;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The reader is disposed even when reading throws; in that case the exception
                    // leaves before callback is queued.
                    if (reader != null) reader.Dispose();
                }

                // Posts to the UI dispatcher, so callback and anything bound to the list run on
                // the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
            });

            
        }
       


        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // A clean row sends nothing but still calls back, so callers can chain saves without
            // checking first.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }

            // Deleted rows are never written back; the callback still runs.
            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;            

                var cmd = new WebCommand();                                                                                          

                // Loaded or saved rows carry Inserted and take the UPDATE branch; only locally
                // created rows are inserted.
                if (this.RowState == RowState.Detached)
                {
                    
                    cmd.CommandText = "INSERT INTO " + RealTableName + " (`description`,`personne_id`,`role_id`) VALUES (" + _current.Description.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RoleId.ToSql() + ")";
                }
                else
                {                    
                    // The WHERE clause uses the key values last loaded or saved, so a changed key is found.
                    cmd.CommandText = "UPDATE " + RealTableName + " SET `description`=" + _current.Description.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`role_id`=" + _current.RoleId.ToSql() + " WHERE `personne_id` = " + _original.PersonneId.ToSql() + " AND `role_id` = " + _original.RoleId.ToSql();
                    
                }
                    // Captures the values being sent, so _original matches the database even if
                    // the row is edited before the reply arrives.
                    var saved = _current;
                    cmd.ExecuteNonQuery(result =>
                    {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        // After an INSERT the row becomes Inserted, so the next save is an UPDATE
                        // keyed on these values.
                        this.RowState = SyvoRio.Models.Data.RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                    });
            
        }

        public override void Validate()
        {
            base.Validate();
            // Same rules as the setters. Example: a PersonneId of three spaces gets
            // MandatoryField, and a 300-character one gets ContentToLong with 255.
            if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 45)) AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
        }


        /// <summary>
        /// Loads one person's roles, keeping only roles with AMISGEST = 1 that are either linked to
        /// the session's BC in role_bc or have no role_bc row at all. Example: a role listed only
        /// for another BC is dropped, while one never listed is kept. The Sql begins with ",
        /// P.NOM", which follows SelectClause and becomes column 3 for LoadRow. SyvoRioUrl.IsCRM
        /// picks personne_crm or PERSONNE as the person table.
        /// </summary>
        public static void LoadAsync(string personne, Action<List<RolePersonneRow>> callback)
        {
            var filtre = new RowLoader<RolePersonneRow>
                         {
                             Selector = LoadRow,
                             Sql = ", P.NOM FROM " + TableName 
                             + " INNER JOIN ROLE RR ON RR.ID = T.ROLE_ID AND RR.AMISGEST = 1"
                             + " left outer join role_bc rbc on rbc.role_id = rr.id and rbc.bc_id = " + Session.SessionManager.BC
                             + " INNER JOIN " + (SyvoRioUrl.IsCRM ? " personne_crm " : " PERSONNE ") + "  P ON P.ID = T.PERSONNE_ID " +
                                        " WHERE t.personne_id = " + personne.ToSql() + " " +
                                        "and (rbc.role_id is not null or not exists ( select 1 from role_bc rbc2 where rbc2.role_id = rr.id) )"
                         };

            LoadAsync(callback, filtre);
        }

        private static void LoadRow(WebReader web, RolePersonneRow row)
        {
            // Reads P.NOM at position 3, after the three SelectClause columns, passing an
            // empty-string fallback.
            row.Nom = web.GetString(3, "");
            
        }
        /// <summary>
        /// Writes _current directly, with no dirty flag, validation or change notice, and SaveAsync
        /// never sends it.
        /// </summary>
        public string Nom { 
            get { return _current.Nom; }
            set { _current.Nom = value; }
        }          
    }
}
