/*
 * Maps one row of the allergie_personne table to an editable, bindable object and moves it to and
 * from the server as SQL text sent through WebCommand. LoadAsync builds a SELECT, reads each
 * result row into an AllergiePersonneRecord struct held in _current, and posts the finished list
 * to the UI dispatcher. Property setters change _current, set IsDirty and refresh that property's
 * errors. SaveAsync then sends an INSERT for a Detached row or an UPDATE keyed on _original.Id,
 * and DeleteAsync removes the row by _current.Id. BeginEdit, CancelEdit and EndEdit keep a copy of
 * _current in _backup so an edit can be rolled back.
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
    public class AllergiePersonneRow : Row, IEditableObject
    {
        /// <summary>
        /// Counts the columns in SelectClause; LoadAsync reads them by ordinal 0 to 5 in this same
        /// order.
        /// </summary>
        public const int FieldCount = 6;
        /// <summary>
        /// The t. prefix matches the alias in TableName, so this clause only works with a FROM part
        /// that gives the table that alias.
        /// </summary>
        public const string SelectClause = "SELECT t.allergie_id,t.epipen,t.id,t.note,t.personne_id,t.severite_id";

        /// <summary>
        /// TableName carries the alias t used by SelectClause and by loader SQL, while INSERT,
        /// UPDATE and DELETE name the table through RealTableName, which has no alias.
        /// </summary>
        static AllergiePersonneRow()
        {
            AllergiePersonneRow.TableName = "allergie_personne t";
            AllergiePersonneRow.RealTableName = "allergie_personne";
        }

        /// <summary>
        /// Validates at once so a new row starts with errors computed for its default values: null
        /// strings and Id 0.
        /// </summary>
        public AllergiePersonneRow()
        {
            Validate();
        }

        /// <summary>
        /// AllergiePersonneRecord is a struct, so storing it in the object field boxes a copy and
        /// later setter changes to _current leave the snapshot intact. A non-null _backup means an
        /// edit is already open, so a repeated BeginEdit keeps the first snapshot.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and the dirty flag, then revalidates because setters may have
        /// added errors for values that are now gone. OnNotify gets an empty name since every field
        /// may have changed at once. Without an open edit this does nothing.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup != null)
            {
                _current = (AllergiePersonneRecord) _backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                Validate();
                OnNotify("");
            }
        }

        /// <summary>
        /// A second call while a request is running returns at once and its callback never runs.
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
                                        // If reading the result throws, only IsProcessing is reset
                                        // before rethrowing, so the row keeps its state and the
                                        // callback is not called.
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
        /// Drops the snapshot and keeps _current and IsDirty as they are, so the changes stay
        /// pending until SaveAsync.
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
        /// Builds the query from a select part and a FROM part. With no loader the text is
        /// SelectClause plus " FROM allergie_personne t"; with loader.Sql set, that string replaces
        /// the whole FROM part, so it must start with its own FROM clause and may add WHERE or
        /// ORDER BY.
        /// </summary>
        public static void LoadAsync(Action<List<AllergiePersonneRow>> callback, RowLoader<AllergiePersonneRow> rowLoader = null)
        {
            var selectClause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // Replace changes every occurrence of "SELECT" in the clause, which turns the leading
            // keyword into "SELECT DISTINCT" when Distinct is set.
            selectClause = selectClause.Replace("SELECT",
                                                rowLoader != null && rowLoader.Distinct
                                                    ? "SELECT DISTINCT"
                                                    : "SELECT");
            var commandText = selectClause + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)
                                                  ? rowLoader.Sql
                                                  : " FROM " + TableName);
            // The reply lambda is not synchronized with the dispatcher, which is why the list is
            // handed over with BeginInvoke at the end.
            var command = new WebCommand {CommandText = commandText, IsSynchronizedWithDispatcher = false};

            command.ExecuteReader(result =>
                                      {
                                          var list = new List<AllergiePersonneRow>();
                                          // ReadResult runs before the try block, so if it throws
                                          // there is no reader to dispose and the callback is
                                          // never called.
                                          var reader = result.ReadResult();
                                          try
                                          {
                                              var rowSelector = rowLoader == null ? null : rowLoader.Selector;
                                              while (reader.Read())
                                              {
                                                  var row = new AllergiePersonneRow();

                                                  // Loaded rows are marked Inserted, meaning they
                                                  // already exist in the table, so SaveAsync will send
                                                  // an UPDATE for them rather than an INSERT.
                                                  row.RowState = RowState.Inserted;
                                                  // Fills the struct directly, bypassing the setters.
                                                  // The id column at ordinal 2 is read without a null
                                                  // check, while every nullable column is tested with
                                                  // IsDbNull first.
                                                  row._current = new AllergiePersonneRecord {AllergieId = reader.IsDbNull(0) ? (int? ) null : reader.GetInt32(0), Epipen = reader.IsDbNull(1) ? (bool? ) null : reader.GetBoolean(1), Id = reader.GetInt32(2), Note = reader.IsDbNull(3) ? null : reader.GetString(3), PersonneId = reader.IsDbNull(4) ? null : reader.GetString(4), SeveriteId = reader.IsDbNull(5) ? (int? ) null : reader.GetInt32(5)};
                                                  // The selector can read extra columns from the same
                                                  // reader position and set further values on the row.
                                                  if (rowSelector != null)
                                                  {
                                                      rowSelector(reader, row);
                                                  }
                                                  row.Validate();
                                                  // Cleared after the selector, which may have used
                                                  // setters that mark the row dirty; _original then
                                                  // records the loaded values that UPDATE uses as its
                                                  // key.
                                                  row.IsDirty = false;
                                                  row._original = row._current;
                                                  list.Add(row);
                                              }
                                         }
                                         finally
                                         {
                                              if (reader != null)
                                              {
                                                  reader.Dispose();
                                              }
                                          }

                                          // Runs on the UI dispatcher, and also with an empty list
                                          // when no rows match.
                                          Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                      });
        }

        /// <summary>
        /// The guards run in a fixed order: a running request makes the call return with no
        /// callback, while a clean row or a deleted row calls back at once without sending
        /// anything.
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
            // A Detached row has never been stored, so it is inserted with all six columns,
            // including the current Id, and the same command returns the generated key.
            if (RowState == RowState.Detached)
            {
                command.CommandText = "INSERT INTO " + RealTableName + " (`allergie_id`,`epipen`,`id`,`note`,`personne_id`,`severite_id`) VALUES ("
                                      + Extensions.ToSql(_current.AllergieId) + "," 
                                      + Extensions.ToSql(_current.Epipen) + "," 
                                      + Extensions.ToSql(_current.Id) + "," 
                                      + Extensions.ToSql(_current.Note) + "," 
                                      + Extensions.ToSql(_current.PersonneId) + "," 
                                      + Extensions.ToSql(_current.SeveriteId) + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                                          {
                                              // Assigning through the Id setter marks the row
                                              // dirty again, so IsDirty is cleared after it. For
                                              // example, a server reply of 42 sets Id to 42 and
                                              // _original then copies _current with that key.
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
                // The WHERE uses _original.Id so a changed Id still targets the stored row: with
                // _original.Id 7 and _current.Id 9 the text ends in "`id`=9 ... WHERE `id` = 7".
                command.CommandText = "UPDATE " + RealTableName + " SET `allergie_id`="
                                      + Extensions.ToSql(_current.AllergieId) + ",`epipen`="
                                      + Extensions.ToSql(_current.Epipen) + ",`id`="
                                      + Extensions.ToSql(_current.Id) + ",`note`="
                                      + Extensions.ToSql(_current.Note) + ",`personne_id`="
                                      + Extensions.ToSql(_current.PersonneId) + ",`severite_id`="
                                      + Extensions.ToSql(_current.SeveriteId) + " WHERE `id` = "
                                      + Extensions.ToSql(_original.Id) + "";

                // Keeps the values that were sent, so _original matches the stored row even if
                // _current changes before the reply arrives.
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
    /// Adds length errors after the base checks: 65535 characters for Note and 255 for PersonneId.
    /// Math.Min against Int32.MaxValue always yields the given limit.
    /// </summary>
    public override void Validate()
    {
        base.Validate();
        if (Note != null && Note.Length > Math.Min(Int32.MaxValue,65535))
        {
            AddError("Note", String.Format(ErrorResources.ContentToLong, 65535));
        }
        if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
        {
            AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
        }
    }

        [Display(AutoGenerateField = false)]
        public int? AllergieId
        {
            get
            {
                return _current.AllergieId;
            }
            set
            {
                // Setting the same value, including null over null, returns without marking the
                // row dirty or raising a notification.
                int? oldAllergieId = _current.AllergieId;
                if (oldAllergieId == value)
                {
                    return;
                }
                oldAllergieId = _current.AllergieId;
                _current.AllergieId = value;
                IsDirty = true;
                ClearErrors("AllergieId");
                OnNotify("AllergieId");
            }
        }

        [Display(AutoGenerateField = false)]
        public bool? Epipen
        {
            get
            {
                return _current.Epipen;
            }
            set
            {
                bool? oldEpipen = _current.Epipen;
                if (oldEpipen == value)
                {
                    return;
                }
                oldEpipen = _current.Epipen;
                _current.Epipen = value;
                IsDirty = true;
                ClearErrors("Epipen");
                OnNotify("Epipen");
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
        public string Note
        {
            get
            {
                return _current.Note;
            }
            set
            {
                // null and "" count as equal here, so swapping one for the other leaves IsDirty
                // unchanged.
                if ((_current.Note ?? "") == (value ?? ""))
                {
                    return;
                }
                if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
                {
                    return;
                }
                string oldNote = _current.Note;
                _current.Note = value;
                IsDirty = true;
                ClearErrors("Note");
                // Rechecks the length right away so the error shows without a full Validate call.
                if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 65535))
                {
                    AddError("Note", String.Format(ErrorResources.ContentToLong, 65535));
                }
                OnNotify("Note");
            }
        }

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? ""))
                {
                    return;
                }
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                {
                    return;
                }
                string oldPersonneId = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // Applies the same 255-character limit as Validate for this one field only.
                if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                {
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
                }
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? SeveriteId
        {
            get
            {
                return _current.SeveriteId;
            }
            set
            {
                int? oldSeveriteId = _current.SeveriteId;
                if (oldSeveriteId == value)
                {
                    return;
                }
                oldSeveriteId = _current.SeveriteId;
                _current.SeveriteId = value;
                IsDirty = true;
                ClearErrors("SeveriteId");
                OnNotify("SeveriteId");
            }
        }

        /// <summary>
        /// Passes only a FROM part, so the default column list is kept and just the rows whose
        /// personne_id matches the given value are loaded.
        /// </summary>
        public static void LoadAllergiePersonneAsync(string personne, Action<List<AllergiePersonneRow>> callback)
        {
            RowLoader<AllergiePersonneRow> loader = new RowLoader<AllergiePersonneRow>();
            loader.Sql = " FROM " + TableName + " WHERE personne_id = " + Extensions.ToSql(personne) + "";
            LoadAsync(callback, loader);
        }
        /// <summary>
        /// A value type, so each copy kept in _backup, _original or the saved local is independent
        /// of later edits to _current.
        /// </summary>
        struct AllergiePersonneRecord
        {
            public int? AllergieId;
            public bool? Epipen;
            public int Id;
            public string Note;
            public string PersonneId;
            public int? SeveriteId;
        }

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open.
        /// </summary>
        object _backup;
        bool _backupIsDirty;
        AllergiePersonneRecord _current;
        /// <summary>
        /// Values last loaded or saved; its Id is the key that UPDATE targets.
        /// </summary>
        AllergiePersonneRecord _original;
        public static string TableName;
        public static string RealTableName;    }
}
