/*
 * Holds one row of the critere_recherche table, a description and an id, and loads, inserts,
 * updates and deletes it as WebCommand SQL text. LoadAsync fills _current from the reader and
 * snapshots it into _original. Setters change _current, mark the row dirty and check the
 * 100-character limit. SaveAsync picks INSERT or UPDATE from RowState and keys updates on
 * _original.Id, while BeginEdit, CancelEdit and EndEdit keep a boxed copy for undo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    public class CritereRechercheRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the two columns of SelectClause, read as ordinals 0 and 1 in LoadAsync.
        /// </summary>
        public const int FieldCount = 2;

        /// <summary>
        /// Order sets the reader ordinals: description is 0, id is 1, so both must change together.
        /// </summary>
        public const string SelectClause = "SELECT " + 
                                           "t.description," +
                                           "t.id" + "";

        /// <summary>
        /// Boxed snapshot from BeginEdit, null when no edit is pending; boxing copies the struct.
        /// </summary>
        object _backup;
        /// <summary>
        /// Dirty flag at BeginEdit time, restored by CancelEdit.
        /// </summary>
        bool _backupIsDirty;

        CritereRechercheRecord _current;
        /// <summary>
        /// Last loaded or saved values; its Id is the key in the UPDATE WHERE clause.
        /// </summary>
        CritereRechercheRecord _original;

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                  // Null and "" are treated as equal, so switching between them leaves the row
                  // clean.
                  if ((_current.Description == null ? "" : _current.Description) == (value == null ? "" : value)) return;
                  if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;

                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Over-long text is kept and only flagged: 101 characters stores the value and
                // adds a ContentToLong error formatted with 100.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));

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
                  // Same-value assignments return early, raising no dirty flag or notification.
                  if (_current.Id == value) return;

                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");

                OnNotify("Id");
            }
        }

        /// <summary>
        /// Value type, so every assignment of it copies both fields.
        /// </summary>
        struct CritereRechercheRecord
        {
            public string Description;
            public int Id;
        }


        /// <summary>
        /// Aliased name for SELECTs; RealTableName serves the INSERT, UPDATE and DELETE text.
        /// </summary>
        public static string TableName = "critere_recherche t";
        public static string RealTableName = "critere_recherche";

        public CritereRechercheRow()
        {
            Validate();
        }


        public void BeginEdit()
        {
            // A repeated BeginEdit keeps the first snapshot.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            // Restores the snapshot, recomputes errors and notifies with an empty name to refresh
            // every field.
            _current = (CritereRechercheRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A busy row returns without calling back.
            if (IsProcessing) return;
            IsProcessing = true;

            var cmd = new WebCommand
            {
                CommandText =
                    "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql(),
            };

            cmd.ExecuteNonQuery(result =>
                                {
                                    // Failure clears IsProcessing and rethrows; the callback runs
                                    // only on success.
                                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                                    RowState = RowState.Deleted;
                                    IsProcessing = false;
                                    IsDirty = false;
                                    if (callback != null) callback();
                                });
        }

        public void EndEdit()
        {
            // Keeps edits and dirty flag, only dropping the snapshot.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<CritereRechercheRow>> callback, RowLoader<CritereRechercheRow> rowLoader = null)
        {
            // Loader Select and Distinct adjust the column list; a non-empty loader Sql replaces
            // the whole FROM part.
            string sqlSelect = rowLoader != null && rowLoader.Select != ""? rowLoader.Select : SelectClause;
            sqlSelect = sqlSelect.Replace("SELECT", rowLoader != null && rowLoader.Distinct? "SELECT DISTINCT" : "SELECT");

            string sql = sqlSelect + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            // Rows are built off the UI thread, then passed to callback through
            // Dispatcher.BeginInvoke.
            cmd.ExecuteReader(result =>
                {
                    var list = new List<CritereRechercheRow>();

                    using (var reader = result.ReadResult())
                    {
                        var _loader = rowLoader == null? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            // Fields are set directly, bypassing setters, and Inserted marks the
                            // row as stored.
                            var row = new CritereRechercheRow()
                            {
                                RowState = RowState.Inserted,
                                _current = new CritereRechercheRecord()
                                {
                                    Description = reader.IsDbNull(0) ? null : reader.GetString(0),
                                    Id = reader.GetInt32(1),
                                }
                            };

                            if (_loader != null) _loader(reader, row);
                            row.Validate();
                            // Cleared after the selector and Validate, which may set it; _original
                            // is then snapshotted.
                            row.IsDirty = false;
                            row._original = row._current;

                            list.Add(row);
                        }
                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // Clean and deleted rows call back without contacting the server.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
    
            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;

            var cmd = new WebCommand();

            if (RowState == RowState.Detached)
            {
                // Inserts both columns and reads LAST_INSERT_ID back as the new key.
                cmd.CommandText =
                    @"INSERT INTO " + RealTableName + @" (`description`,`id`) VALUES (" +
                    _current.Description.ToSql() + @"," + 
                    _current.Id.ToSql() + @");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                              {
                                  // Id's setter marks the row dirty, so IsDirty is cleared
                                  // afterwards; _original is copied after the new Id.
                                  try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                  _original = _current;

                                  RowState = RowState.Inserted;
                                  IsProcessing = false;
                                  IsDirty = false;
                                  if (callback != null) callback();
                              });
            }
            else
            {
                // Matches on _original.Id, so an edited Id moves the record.
                cmd.CommandText =
                    "UPDATE " + RealTableName + " SET " +
                    "`description`=" + _current.Description.ToSql() +
                    ",`id`=" + _current.Id.ToSql() +
                    " WHERE `id` = " + _original.Id.ToSql();
                // Values sent are captured before the async call and become _original on success.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                              {
                                  try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                  _original = saved;

                                  RowState = RowState.Inserted;
                                  IsProcessing = false;
                                  IsDirty = false;
                                  if (callback != null) callback();
                              });
            }
        }


        public override void Validate()
        {
            base.Validate();

            // Base rules, then the 100-character limit; called from the constructor, CancelEdit
            // and LoadAsync.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
        }

    }
}
