/*
 * Maps rows of the jira_document table, each pairing a document id with a jira id, to editable
 * objects and writes them back through WebCommand. LoadAsync builds a SELECT from a default or
 * loader-supplied clause and fills one record per result row. An optional selector can fill extra
 * columns, and the finished list goes to the callback on the UI dispatcher. Setters and
 * BeginEdit/CancelEdit/EndEdit change only the in-memory record and the dirty flag. SaveAsync then
 * sends an INSERT for detached rows or an UPDATE keyed on the values last loaded or saved, and
 * DeleteAsync removes by the current key. LoadASync joins the documents table to add a description
 * and date for one jira id.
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
    /// The JiraDocumentRow contains the row structure for table jira_document
    /// </summary>
		public class JiraDocumentRow : Row, IEditableObject
		{
            /// <summary>
            /// All values live in one struct so BeginEdit can snapshot them by boxing a copy and
            /// CancelEdit can restore them with a single assignment.
            /// </summary>
            private struct JiraDocumentRecord
            {
                public string DocumentId;
                public int JiraId;
                
                
                // Custom fields
                 public string Description;
                /// <summary>
                /// Description and Date are filled only by Load from the joined documents table;
                /// SaveAsync and DeleteAsync never write them.
                /// </summary>
                public DateTime? Date;
                
            }

    #region Constant and Enum definition

			/// <summary>
			/// The total field number
			/// </summary>
			public const int FieldCount = 2;
			/// <summary>
			/// Name of the underlying database table
			/// </summary>
			public new static string TableName = "jira_document t";

			/// <summary>
			/// Name of the underlying database table, contrary to loader synchronization you can use it in delete/insert sql commands
			/// </summary>
			public new static string RealTableName = "jira_document";

            /// <summary>
            /// Default Select Clause
            /// </summary>
            public const string SelectClause = "SELECT t.document_id,t.jira_id";

    #endregion

    #region Constructor

    /// <summary>
    /// Builds a new instance of the JiraDocumentRow
    /// </summary>
            public JiraDocumentRow()
            {
                // A new row has a null DocumentId, so validating here gives it the mandatory-field
                // error from the start.
                Validate();
            }
    #endregion

#region Implementation of IEditableObject
            /// <summary>
            /// Live values read and written by the properties.
            /// </summary>
            private JiraDocumentRecord _current;
            /// <summary>
            /// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
            /// </summary>
            private object _backup;
            /// <summary>
            /// Dirty flag as it was at BeginEdit, put back by CancelEdit.
            /// </summary>
            private bool _backupIsDirty;
            /// <summary>
            /// Key values as last loaded or successfully saved; the UPDATE matches on these so a
            /// changed key still finds the stored row.
            /// </summary>
            private string _originalDocumentId;
            private int _originalJiraId;

            /// <summary>
            /// Starting from now any notify will be stocked until EndEdit
            /// After BeginEdit at least one of EndEdit or CacelEdit MUST be called
            /// </summary>
            public void BeginEdit()
            {
                // A second BeginEdit keeps the first snapshot, so CancelEdit always goes back to
                // the state before the outermost edit.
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

                // Unboxing restores every field at once without going through the setters, so
                // Validate is rerun and a single notification with an empty property name is
                // raised instead of one per field.
                _current = (JiraDocumentRecord) _backup;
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
                // Dropping the snapshot keeps the edited values and the dirty flag; nothing
                // reaches the server until SaveAsync.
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
                // The null check avoids a failure when no handler is attached.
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
            public static void LoadAsync(Action<List<JiraDocumentRow>> callback, RowLoader<JiraDocumentRow> rowLoader = null)
            {
                // An empty Select chooses the default clause; with no loader the final text is
                // "SELECT t.document_id,t.jira_id FROM jira_document t".
                var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
                // Every occurrence of SELECT in the clause is replaced, so Distinct turns the
                // default into "SELECT DISTINCT t.document_id,t.jira_id".
                select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
                // A loader's Sql replaces the whole tail after the column list, so it must carry
                // its own FROM, optionally preceded by extra columns as in LoadASync.
                var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
                    ? " FROM " + TableName
                    : rowLoader.Sql);
                // The reader callback is not tied to the dispatcher here, which is why the
                // finished list is passed on through Dispatcher.BeginInvoke below.
                var cmd = new WebCommand
                              {
                                  CommandText = sql,
                                  IsSynchronizedWithDispatcher = false
                              };

                cmd.ExecuteReader(result =>
                                      {
                                          var list = new List<JiraDocumentRow>();
                                          using (var r = result.ReadResult())
                                          {
                                              var selector = rowLoader == null ? null : rowLoader.Selector;
                                              while (r.Read())
                                              {
                                                  // Columns are read by position, 0 as document_id and
                                                  // 1 as jira_id, so a custom Select must keep them
                                                  // first and in this order; Inserted marks the row as
                                                  // already stored, so SaveAsync will UPDATE it.
                                                  var row = new JiraDocumentRow()

                                                  {
                                                      RowState = RowState.Inserted,
                                                      _current =
                                                          new JiraDocumentRecord()
                                                              {
                                                                  
                                                                                            DocumentId =
                                          r.GetString(0)
                                      ,                                                                  JiraId =
                                          r.GetInt32(1)
                                      
                                                              }
                                                  };
                                                  // The selector reads any columns beyond the first
                                                  // two into the new row.
                                                  if (selector != null)
                                                  selector(r, row);
                                                  row.Validate();
                                                  // Clearing the flag after the selector and Validate
                                                  // means a freshly loaded row counts as unchanged and
                                                  // SaveAsync skips it.
                                                  row.IsDirty = false;
                                                  // The original key is captured here for later UPDATE
                                                  // statements.
                                                  row._originalDocumentId = row._current.DocumentId;
                                                  row._originalJiraId = row._current.JiraId;
                                                  list.Add(row);
                                              }
                                          }
                                          // The callback runs on the UI thread even when no rows
                                          // were read.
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
                // While a save or delete is pending, the call returns without running the
                // callback.
                if (IsProcessing)
                    return;

                // An unchanged row needs no server call, so the callback runs at once.
                if (!IsDirty)
                {
                    if (callback != null)
                        callback();
                    return;
                }

                // A row already deleted is never written again.
                if (RowState == RowState.Deleted)
                {
                    if (callback != null)
                        callback();
                    return;
                }

                // IsProcessing stays set until the result handler clears it on success or failure.
                IsProcessing = true;
                // The sent key is captured so that, after success, the original key matches what
                // the server holds even if the row is edited meanwhile.
                var savedDocumentId = _current.DocumentId;
                var savedJiraId = _current.JiraId;
                var cmd = new WebCommand();
                // Detached rows are inserted; every other state is sent as an UPDATE.
                if (RowState == RowState.Detached)
                {
                    cmd.CommandText = 
                    "INSERT INTO " + RealTableName 
                    + " (`document_id`,`jira_id`) VALUES ("
                    +_current.DocumentId.ToSql()
                        +","+_current.JiraId.ToSql()
                    +")";
                }
                else
                {
                    // With a row loaded as ("A", 5) and DocumentId then set to "B", this sets
                    // document_id to "B" where document_id is "A" and jira_id is 5, with values
                    // formatted by ToSql.
                    cmd.CommandText =
                        "UPDATE " + RealTableName + " SET `document_id`=" + _current.DocumentId.ToSql()
                        +",`jira_id`=" + _current.JiraId.ToSql()
                                 + " WHERE `document_id` = " + (_originalDocumentId).ToSql() 
                                 + " AND `jira_id` = " + (_originalJiraId).ToSql() 
                                 ;
                }


                cmd.ExecuteNonQuery(result =>
                                        {
                                            // On a failed result IsProcessing is reset so the row
                                            // can be saved again and the exception is rethrown,
                                            // leaving RowState and the dirty flag unchanged.
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                            // After a successful INSERT the row counts as stored,
                                            // so the next save becomes an UPDATE keyed on the
                                            // values just sent.
                                            RowState = RowState.Inserted;
                                            _originalDocumentId = savedDocumentId;
                                            _originalJiraId = savedJiraId;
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
                // The DELETE matches on the current key values, not on _originalDocumentId and
                // _originalJiraId.
                var cmd = new WebCommand
                              {
                                  CommandText = "DELETE FROM " + RealTableName + " WHERE `document_id` = " + _current.DocumentId.ToSql()

                                          + " AND `jira_id` = " + _current.JiraId.ToSql()
                                  
                              };
                cmd.ExecuteNonQuery(result =>
                                        {
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                            // The Deleted state makes any later SaveAsync return
                                            // without a server call.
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
                // DocumentId must be non-blank and at most 100 characters; JiraId has no rule.
                if (string.IsNullOrWhiteSpace(DocumentId))
                    AddError("DocumentId", ErrorResources.MandatoryField);
                if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 100))
                    AddError("DocumentId", String.Format(ErrorResources.ContentToLong, 100));
            }

#endregion

    #region "PRIVATE" Properties

         



         [Display(AutoGenerateField=false)]        public string DocumentId
    {
        get
        {
            return _current.DocumentId;
        }
        set
        {
            // Null and empty are treated as equal, so switching between them neither dirties the
            // row nor notifies.
            if ((_current.DocumentId??"") == (value??"")) return;
            if (_current.DocumentId == value) return;
            var oldValue = _current.DocumentId;
            _current.DocumentId = value;
            IsDirty = true;
            // Only this field's errors are cleared and rechecked with the same rules as Validate.
            ClearErrors("DocumentId");
            
                if (string.IsNullOrWhiteSpace(DocumentId))
                    AddError("DocumentId", ErrorResources.MandatoryField);
                if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 100))
                    AddError("DocumentId", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("DocumentId");
        }
    }            [Display(AutoGenerateField=false)]        public int JiraId
    {
        get
        {
            return _current.JiraId;
        }
        set
        {
            // An unchanged value returns early, so assigning the same id leaves the row clean.
            if (_current.JiraId == value) return;
            var oldValue = _current.JiraId;
            _current.JiraId = value;
            IsDirty = true;
            ClearErrors("JiraId");
            
                OnNotify("JiraId");
        }
    }
    #endregion


         #region custom fields and Props

        /// <summary>
        /// Selector for LoadASync: columns 2 and 3 come from the joined documents table, with ""
        /// and the current time as the defaults passed to the reader.
        /// </summary>
        private static void Load(WebReader w, JiraDocumentRow r)
        {
            r.Description = w.GetString(2, "");
            r.Date = w.GetDateTime(3, DateTime.Now);
        }

        /// <summary>
        /// For jira 42 the query becomes the default column list plus ", d.description, d.date from
        /// jira_document t inner join documents d on t.document_id = d.id where t.jira_id = "
        /// followed by 42 as formatted by ToSql; the inner join drops links whose document has no
        /// row in documents.
        /// </summary>
        public static void LoadASync(int jira, Action<List<JiraDocumentRow>> callback)
        {
            var rowLoader = new RowLoader<JiraDocumentRow>
            {
                Sql = ", d.description, d.date from " + JiraDocumentRow.TableName + " inner join documents d on t.document_id = d.id  where t.jira_id = " + jira.ToSql(),
                Selector = JiraDocumentRow.Load
            };
            JiraDocumentRow.LoadAsync(rows =>
            {
                callback(rows);
            }, rowLoader);
        }

        /// <summary>
        /// Date and Description notify but do not set IsDirty, so changing only these never makes
        /// SaveAsync send anything.
        /// </summary>
        public DateTime? Date
        {
            get { return _current.Date; }
            set
            {
                if (_current.Date == value) return;
                _current.Date = value;
                OnNotify("Date");
            }
        }

        public string Description
        {
            get { return _current.Description; }
            set
            {
                if (_current.Description == value) return;
                _current.Description = value;
                OnNotify("Description");
            }
        }



        #endregion




  

	}
}
