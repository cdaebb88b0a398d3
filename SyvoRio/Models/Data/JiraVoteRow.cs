/*
 * Maps rows of the jira_vote table (jira id, jira number, person id, vote type) to editable
 * objects and writes them back through WebCommand. LoadAsync builds and runs a SELECT, fills one
 * record per result row and passes the list to the callback on the UI dispatcher. Setters and the
 * IEditableObject methods change only the in-memory record. SaveAsync sends an INSERT or an UPDATE
 * matched on the jira number and person id held in _original, and DeleteAsync removes by the
 * current pair. The string overload of LoadAsync first repoints the shared static table names at
 * the CRM database, then loads the votes of one jira number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SyvoRio.Helpers;
using System.Windows;
using System.Windows.Browser;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// The JiraVoteRow contains the row structure for table jira_vote
    /// </summary>
		public class JiraVoteRow : Row, IEditableObject
		{
            /// <summary>
            /// Value-type record so BeginEdit can snapshot by boxing and _original can be a plain
            /// copy; the ints are nullable because DBNull columns load as null.
            /// </summary>
            private struct JiraVoteRecord
            {
                public int? JiraId;
                public string JiraNo;
                public string PersonneId;
                public int? Type;
                
            }

    #region Constant and Enum definition

			/// <summary>
			/// The total field number
			/// </summary>
			public const int FieldCount = 4;
			/// <summary>
			/// Name of the underlying database table
			/// </summary>
			public new static string TableName = "jira_vote t";

			/// <summary>
			/// Name of the underlying database table, contrary to loader synchronization you can use it in delete/insert sql commands
			/// </summary>
			public new static string RealTableName = "jira_vote";

            /// <summary>
            /// Default Select Clause
            /// </summary>
            public const string SelectClause = "SELECT t.jira_id,t.jira_no,t.personne_id,t.type";

    #endregion

    #region Constructor

    /// <summary>
    /// Builds a new instance of the JiraVoteRow
    /// </summary>
            public JiraVoteRow()
            {
                Validate();
            }
    #endregion

#region Implementation of IEditableObject
            /// <summary>
            /// Live values read and written by the properties.
            /// </summary>
            private JiraVoteRecord _current;
            /// <summary> Holds the values of the row as last read from or written to the database. </summary>
            private JiraVoteRecord _original;
            /// <summary>
            /// Boxed copy of _current made by BeginEdit; null means no edit is open.
            /// </summary>
            private object _backup;
            /// <summary>
            /// Dirty flag at BeginEdit time, restored by CancelEdit.
            /// </summary>
            private bool _backupIsDirty;

            /// <summary>
            /// Starting from now any notify will be stocked until EndEdit
            /// After BeginEdit at least one of EndEdit or CacelEdit MUST be called
            /// </summary>
            public void BeginEdit()
            {
                // Nested BeginEdit calls are ignored so the earliest snapshot survives.
                if (_backup != null) return;
                _backup = _current;
                _backupIsDirty = IsDirty;
                OnBeginEdit();
            }

            /// <summary>
            /// Cancel all edition started by BeginEdit and reset all fields as before, 
            /// no changes will be notified.
            /// </summary>
            public void CancelEdit()
            {
                if (_backup == null)
                {
                    return;
                }

                // The whole record is restored without the setters, so errors are rebuilt by
                // Validate and one notification with an empty property name replaces per-field
                // ones.
                _current = (JiraVoteRecord) _backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                Validate();
                OnNotify("");
            }

            /// <summary>
            /// Commit changes and send notifications for all modified items.
            /// </summary>
            public void EndEdit()
            {
                // Edits are kept as they are and stay unsent until SaveAsync is called.
                _backup = null;
            }

            protected override void OnBeginEdit()
            {
            }

#endregion


    #region LoadAsync method

    /// <summary>
    /// Notify upper layer of any changes, actually relay to row changed
    /// </summary>
            private void OnRowChanged()
            {
                // Guards against raising the event with no subscribers.
                if (RowChanged != null)
                {
                    RowChanged(this);
                }
            }

    #endregion

#region Load methods
            
            /// <summary>
            /// Load json object into row
            /// </summary>
            public static void LoadAsync(Action<List<JiraVoteRow>> callback, RowLoader<JiraVoteRow> rowLoader = null)
            {
                // With no loader or an empty Select, the default four-column clause is used.
                var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
                // Distinct rewrites every SELECT in the clause to SELECT DISTINCT.
                select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
                // A loader's Sql replaces the default " FROM jira_vote t" entirely, so it must
                // include its own FROM and any filter.
                var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
                    ? " FROM " + TableName
                    : rowLoader.Sql);
                var cmd = new WebCommand
                              {
                                  CommandText = sql,
                                  IsSynchronizedWithDispatcher = false
                              };

                // The handler is not synchronized with the dispatcher, hence the explicit
                // BeginInvoke when the list is ready.
                cmd.ExecuteReader(result =>
                                      {
                                          var list = new List<JiraVoteRow>();
                                          using (var r = result.ReadResult())
                                          {
                                              var selector = rowLoader == null ? null : rowLoader.Selector;
                                              while (r.Read())
                                              {
                                                  // Positions are fixed: 0 jira_id, 1 jira_no, 2
                                                  // personne_id, 3 type; jira_id and type become null
                                                  // on DBNull, while the two strings are read
                                                  // directly.
                                                  var row = new JiraVoteRow()


                                                  {
                                                      RowState = RowState.Inserted,
                                                      _current =
                                                          new JiraVoteRecord()
                                                              {
                                                                  
                                                                                            JiraId =
                                          r.IsDbNull(0) ? (int?) null :
                                          r.GetInt32(0)

                                      ,                                                                  JiraNo =
                                          r.GetString(1)
                                      ,                                                                  PersonneId =
                                          r.GetString(2)
                                      ,                                                                  Type =
                                          r.IsDbNull(3) ? (int?) null :
                                          r.GetInt32(3)

                                      
                                                              }
                                                  };
                                                  // An optional selector may read further columns into
                                                  // the row.
                                                  if (selector != null)
                                                  selector(r, row);
                                                  row.Validate();
                                                  // Loaded rows start clean, so SaveAsync will not
                                                  // resend them unchanged.
                                                  row.IsDirty = false;
                                                  // Assigning the struct copies all four values, so
                                                  // later edits to _current do not alter _original.
                                                  row._original = row._current;
                                                  list.Add(row);
                                              }
                                          }
                                          // The callback gets the list on the UI thread, empty if
                                          // the query returned nothing.
                                          Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                      });
            }
#endregion

     #region execute update
            /// <summary>
            /// SendChange to the server as Async (do a delete/insert/update)
            /// </summary>
            /// <param name="callback">the callback executed when the server return result
            /// If the row was just fetched from server and never saved, no server call is done
            /// but callback is called</param>
            public void SaveAsync(Action callback)
            {
                // A pending save or delete makes this call return without running the callback.
                if (IsProcessing)
                    return;

                // Clean rows skip the server and complete immediately.
                if (!IsDirty)
                {
                    if (callback != null)
                        callback();
                    return;
                }

                // Rows deleted on the server are not written again.
                if (RowState == RowState.Deleted)
                {
                    if (callback != null)
                        callback();
                    return;
                }

                // Cleared by the result handler, whether the command succeeds or throws.
                IsProcessing = true;
                var cmd = new WebCommand();
                // Only Detached rows are inserted; loaded or previously saved rows get an UPDATE.
                if (RowState == RowState.Detached)
                {
                    cmd.CommandText = 
                    "INSERT INTO " + RealTableName 
                    + " (`jira_id`,`jira_no`,`personne_id`,`type`) VALUES ("
                    +_current.JiraId.ToSql()
                        +","+_current.JiraNo.ToSql()
                        +","+_current.PersonneId.ToSql()
                        +","+_current.Type.ToSql()
                    +")";
                }
                else
                {
                    // The match uses only the original jira_no and personne_id; for example, a
                    // vote loaded as ("J-1", "p") and then moved to "J-2" is updated where jira_no
                    // is "J-1" and personne_id is "p".
                    cmd.CommandText =
                        "UPDATE " + RealTableName + " SET `jira_id`=" + _current.JiraId.ToSql()
                        +",`jira_no`=" + _current.JiraNo.ToSql()
                        +",`personne_id`=" + _current.PersonneId.ToSql()
                        +",`type`=" + _current.Type.ToSql()
                                 + " WHERE `jira_no` = " + (_original.JiraNo).ToSql() 
                                 + " AND `personne_id` = " + (_original.PersonneId).ToSql() 
                                 ;
                }


                // The values being sent are copied now so the handler records exactly those as
                // _original, even if the row changes while the request is pending.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                                        {
                                            // A failure resets IsProcessing and rethrows, leaving
                                            // _original, RowState and the dirty flag as they were
                                            // so the save can be retried.
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                            // The next UPDATE will match on the values just
                                            // stored.
                                            _original = saved;
                                            RowState = RowState.Inserted;
                                            IsProcessing = false;
                                            IsDirty = false;
                                            if (callback != null)
                                                callback();
                                        });
            }

            /// <summary>
            /// Delete from the server as Async (do a delete)
            /// </summary>
            /// <param name="callback">the callback executed when the server return result</param>
            public void DeleteAsync(Action callback)
            {
                if (IsProcessing)
                    return;

                IsProcessing = true;
                // The DELETE uses the current JiraNo and PersonneId, not _original.
                var cmd = new WebCommand
                              {
                                  CommandText = "DELETE FROM " + RealTableName + " WHERE `jira_no` = " + _current.JiraNo.ToSql()

                                          + " AND `personne_id` = " + _current.PersonneId.ToSql()
                                  
                              };
                cmd.ExecuteNonQuery(result =>
                                        {
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                            // Marks the row so any later SaveAsync does nothing.
                                            RowState = RowState.Deleted;
                                            IsProcessing = false;
                                            IsDirty = false;
                                            if (callback != null)
                                                callback();
                                        });
            }
        #endregion




    #region Validation

            /// <summary>
            /// Method called to validate the row
            /// </summary>
            public override void Validate()
            {
                base.Validate();
                // JiraNo must be non-blank and at most 45 characters, PersonneId non-blank and at
                // most 255; JiraId and Type have no rule.
                if (string.IsNullOrWhiteSpace(JiraNo))
                    AddError("JiraNo", ErrorResources.MandatoryField);
                if (JiraNo != null && JiraNo.Length > Math.Min(int.MaxValue, 45))
                    AddError("JiraNo", String.Format(ErrorResources.ContentToLong, 45));
                if (string.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
            }

#endregion

    #region "PRIVATE" Properties

         



         [Display(AutoGenerateField=false)]        public int? JiraId
    {
        get
        {
            return _current.JiraId;
        }
        set
        {
            // Nullable comparison treats two nulls as equal, so clearing an already null id
            // changes nothing.
            if (_current.JiraId == value) return;
            var oldValue = _current.JiraId;
            _current.JiraId = value;
            IsDirty = true;
            ClearErrors("JiraId");
            
                OnNotify("JiraId");
        }
    }            [Display(AutoGenerateField=false)]        public string JiraNo
    {
        get
        {
            return _current.JiraNo;
        }
        set
        {
            // Null and empty count as the same value and leave the row clean.
            if ((_current.JiraNo??"") == (value??"")) return;
            if (_current.JiraNo == value) return;
            var oldValue = _current.JiraNo;
            _current.JiraNo = value;
            IsDirty = true;
            ClearErrors("JiraNo");
            
                // Only JiraNo's errors are rebuilt, with the same rules as Validate.
                if (string.IsNullOrWhiteSpace(JiraNo))
                    AddError("JiraNo", ErrorResources.MandatoryField);
                if (JiraNo != null && JiraNo.Length > Math.Min(int.MaxValue, 45))
                    AddError("JiraNo", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("JiraNo");
        }
    }            [Display(AutoGenerateField=false)]        public string PersonneId
    {
        get
        {
            return _current.PersonneId;
        }
        set
        {
            // As with JiraNo, null and empty are treated as equal.
            if ((_current.PersonneId??"") == (value??"")) return;
            if (_current.PersonneId == value) return;
            var oldValue = _current.PersonneId;
            _current.PersonneId = value;
            IsDirty = true;
            ClearErrors("PersonneId");
            
                // Rechecks only this field's mandatory and 255-character rules.
                if (string.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
        }
    }            [Display(AutoGenerateField=false)]        public int? Type
    {
        get
        {
            return _current.Type;
        }
        set
        {
            // Assigning the current value returns early without dirtying the row.
            if (_current.Type == value) return;
            var oldValue = _current.Type;
            _current.Type = value;
            IsDirty = true;
            ClearErrors("Type");
            
                OnNotify("Type");
        }
    }
    #endregion

        #region Load

        /// <summary>
        /// Loads the votes of the given jira
        /// </summary>
        /// <param name="jira">The jira number</param>
        /// <param name="callback">the callback receiving the loaded rows</param>
        public static void LoadAsync(string jira, Action<List<JiraVoteRow>> callback)
        {
            // TableName and RealTableName are static, so this prefix stays in effect for every
            // later load, save and delete of any JiraVoteRow.
            TableName = SyvoRioUrl.DataBaseCRM +
                        ".jira_vote t";
            RealTableName = SyvoRioUrl.DataBaseCRM +
                        ".jira_vote ";

            // With only Sql set, the default column list is used, followed by " FROM " plus the
            // prefixed table and a filter on jira_no formatted by ToSql.
            var rowLoader = new RowLoader<JiraVoteRow>
            {
                Sql = " FROM " + TableName + " WHERE jira_no = " + jira.ToSql()

            };
            // Delegates to the general overload, which delivers the rows through the callback on
            // the UI thread.
            LoadAsync(callback, rowLoader);
        }

        #endregion

  

	}
}
