/*
 * Maps one row of the allergie table to an editable, bindable object and loads, inserts, updates
 * and deletes it through WebCommand SQL text. Results are read into an AllergieRecord struct held
 * in _current, the setters change that struct and flag the row dirty, and SaveAsync picks INSERT
 * or UPDATE from RowState. _original holds the last stored values, whose Id keys the UPDATE, and
 * _backup holds a boxed copy for rolling back an edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;
using System.ComponentModel;
using System.Text;
using System.Net.NetworkInformation;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
    public class AllergieRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the four columns of SelectClause, which LoadAsync reads by ordinal in this
        /// order.
        /// </summary>
        public const int FieldCount = 4;
        /// <summary>
        /// The t. prefix relies on the alias given in TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.import_key";

        /// <summary>
        /// TableName includes the alias for SELECT queries, while RealTableName is used by the
        /// statements that change data.
        /// </summary>
        static AllergieRow()
        {
            AllergieRow.TableName = "allergie t";
            AllergieRow.RealTableName = "allergie";
        }

        /// <summary>
        /// Computes errors for the empty defaults so a new row reports its state from the start.
        /// </summary>
        public AllergieRow()
        {
            Validate();
        }

        /// <summary>
        /// The first BeginEdit wins; later calls before EndEdit or CancelEdit keep the original
        /// snapshot.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Brings back the values and the dirty flag from before BeginEdit, revalidates them and
        /// notifies with an empty name because more than one field may have changed.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup != null)
            {
                _current = (AllergieRecord) _backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                Validate();
                OnNotify("");
            }
        }

        /// <summary>
        /// Deletes by the current Id. A call made while another request runs is ignored.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
            {
                return;
            }
            IsProcessing = true;
            var command = new WebCommand();
            command.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = "
                                  + Extensions.ToSql(_current.Id) + "";

            command.ExecuteNonQuery(result =>
                                    {
                                        // On a read failure IsProcessing is reset and the
                                        // exception rethrown, so the row is not marked Deleted and
                                        // the callback is skipped.
                                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                        RowState = RowState.Deleted;
                                        IsProcessing = false;
                                        IsDirty = false;
                                        if (callback != null)
                                        {
                                            callback();
                                        }
                                    });
        }

        /// <summary>
        /// Keeps the edited values; they are sent only by a later SaveAsync.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null)
            {
                RowChanged(this);
            }
        }

        /// <summary>
        /// Without a loader the text is SelectClause plus " FROM allergie t". A loader with an
        /// empty Select keeps the default columns, and a non-empty loader.Sql replaces the FROM
        /// part completely.
        /// </summary>
        public static void LoadAsync(Action<List<AllergieRow>> callback, RowLoader<AllergieRow> rowLoader = null)
        {
            var selectClause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            selectClause = selectClause.Replace("SELECT",
                                                rowLoader != null && rowLoader.Distinct
                                                    ? "SELECT DISTINCT"
                                                    : "SELECT");
            var commandText = selectClause + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)
                                                  ? rowLoader.Sql
                                                  : " FROM " + TableName);
            // The reply lambda is not synchronized with the dispatcher; the final BeginInvoke is
            // what brings the list back to the UI thread.
            var command = new WebCommand {CommandText = commandText, IsSynchronizedWithDispatcher = false};

            command.ExecuteReader(result =>
                                      {
                                          var list = new List<AllergieRow>();
                                          // If ReadResult throws, the exception leaves the lambda
                                          // and no list is delivered.
                                          var reader = result.ReadResult();
                                          try
                                          {
                                              var rowSelector = rowLoader == null ? null : rowLoader.Selector;
                                              while (reader.Read())
                                              {
                                                  var row = new AllergieRow();

                                                  // Inserted marks rows that already exist in the
                                                  // table, which routes a later save to UPDATE.
                                                  row.RowState = RowState.Inserted;
                                                  // The id column at ordinal 2 is read without a null
                                                  // check; bc_id, description and import_key are
                                                  // tested with IsDbNull first.
                                                  row._current = new AllergieRecord {BcId = reader.IsDbNull(0) ? (int? ) null : reader.GetInt32(0), Description = reader.IsDbNull(1) ? null : reader.GetString(1), Id = reader.GetInt32(2), ImportKey = reader.IsDbNull(3) ? null : reader.GetString(3)};
                                                  if (rowSelector != null)
                                                  {
                                                      rowSelector(reader, row);
                                                  }
                                                  row.Validate();
                                                  // Reset after the optional selector, whose setter
                                                  // calls would mark the row dirty, then snapshot into
                                                  // _original for the UPDATE key.
                                                  row.IsDirty = false;
                                                  row._original = row._current;
                                                  list.Add(row);
                                              }
                                         }
                                         finally
                                         {
                                              // The reader is disposed even when a column read or
                                              // the selector throws.
                                              if (reader != null)
                                              {
                                                  reader.Dispose();
                                              }
                                          }

                                          Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                      });
        }

        /// <summary>
        /// A running request makes the call return with no callback, while a clean row or a deleted
        /// row calls back at once without sending anything.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
            {
                return;
            }
            if (!IsDirty)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            IsProcessing = true;
            var command = new WebCommand();
            if (RowState == RowState.Detached)
            {
                // A Detached row is inserted with its current Id, and the trailing SELECT returns
                // the generated key through ExecuteScalar.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`id`,`import_key`) VALUES ("
                                      + Extensions.ToSql(_current.BcId) + "," 
                                      + Extensions.ToSql(_current.Description) + "," 
                                      + Extensions.ToSql(_current.Id) + "," 
                                      + Extensions.ToSql(_current.ImportKey) + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                                          {
                                              // The Id setter sets IsDirty, so the flag is cleared
                                              // only after this assignment. For example, a reply
                                              // of 15 sets Id to 15 and _original then holds Id
                                              // 15.
                                              try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                              _original = _current;
                                              RowState = RowState.Inserted;
                                              IsProcessing = false;
                                              IsDirty = false;
                                              if (callback != null)
                                              {
                                                  callback();
                                              }
                                          });
            }
            else
            {
                // Every column, id included, is rewritten, and the row is found by _original.Id,
                // so changing Id from 3 to 8 updates the row stored as 3.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`="
                                      + Extensions.ToSql(_current.BcId) + ",`description`="
                                      + Extensions.ToSql(_current.Description) + ",`id`="
                                      + Extensions.ToSql(_current.Id) + ",`import_key`="
                                      + Extensions.ToSql(_current.ImportKey) + " WHERE `id` = "
                                      + Extensions.ToSql(_original.Id) + "";

                // The values that were sent become _original, even if _current changes before the
                // reply.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                                     {
                                                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                                    _original = saved;
                                                    RowState = RowState.Inserted;
                                                    IsProcessing = false;
                                                    IsDirty = false;
                                                    if (callback != null)
                                                    {
                                                        callback();
                                                    }
                                                });
            }
        }

    /// <summary>
    /// Adds length errors to the base checks: 50 characters for Description and 255 for ImportKey.
    /// </summary>
    public override void Validate()
    {
        base.Validate();
        if (Description != null && Description.Length > Math.Min(Int32.MaxValue,50))
        {
            AddError("Description", String.Format(ErrorResources.ContentToLong, 50));
        }
        if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
        {
            AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
        }
    }

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                // An equal value, null over null included, returns without marking the row dirty
                // or notifying.
                int? oldBcId = _current.BcId;
                if (oldBcId == value)
                {
                    return;
                }
                oldBcId = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                // null and "" are treated as the same value, so swapping one for the other is not
                // a change.
                if ((_current.Description ?? "") == (value ?? ""))
                {
                    return;
                }
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                {
                    return;
                }
                string oldDescription = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Applies the 50-character limit at once so the error appears while editing.
                if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 50))
                {
                    AddError("Description", String.Format(ErrorResources.ContentToLong, 50));
                }
                OnNotify("Description");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                if (_current.Id == value)
                {
                    return;
                }
                int oldId = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public string ImportKey
        {
            get
            {
                return _current.ImportKey;
            }
            set
            {
                if ((_current.ImportKey ?? "") == (value ?? ""))
                {
                    return;
                }
                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
                {
                    return;
                }
                string oldImportKey = _current.ImportKey;
                _current.ImportKey = value;
                IsDirty = true;
                ClearErrors("ImportKey");
                // Same 255-character limit that Validate applies.
                if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                {
                    AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
                }
                OnNotify("ImportKey");
            }
        }

        /// <summary>
        /// Loads only the rows whose bc_id equals the argument, keeping the default column list.
        /// </summary>
        public static void LoadAllergieAsync(int bc_id, Action<List<AllergieRow>> callback)
        {
            RowLoader<AllergieRow> loader = new RowLoader<AllergieRow>();
            loader.Sql = " FROM " + TableName + " WHERE bc_id = " + Extensions.ToSql(bc_id) + "";
            LoadAsync(callback, loader);
        }
        /// <summary>
        /// Struct copies give _backup, _original and the saved local their own values.
        /// </summary>
        struct AllergieRecord
        {
            public int? BcId;
            public string Description;
            public int Id;
            public string ImportKey;
        }

        /// <summary>
        /// Holds the boxed snapshot during an edit and is null otherwise.
        /// </summary>
        object _backup;
        bool _backupIsDirty;
        AllergieRecord _current;
        AllergieRecord _original;
        public static string TableName;
        public static string RealTableName;    }
}
