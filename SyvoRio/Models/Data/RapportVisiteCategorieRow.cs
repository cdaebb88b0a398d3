/*
 * Maps rows of the rapport_visite_categorie table to an editable object that the UI can bind to,
 * with asynchronous load, save and delete built as SQL text and run through WebCommand. Field
 * values live in a private value-type record: _current holds the edited values, _original the last
 * persisted ones, and _backup a boxed copy taken by BeginEdit so that CancelEdit can roll back.
 * LoadAsync marks each fetched row as Inserted and clean. SaveAsync then picks INSERT for Detached
 * rows and UPDATE otherwise, keyed on _original.Id. IsProcessing blocks a second save or delete
 * while one is pending.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls.Navigation;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class RapportVisiteCategorieRow: Row, IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause; the reader in LoadAsync reads them by position 0 to 3
        /// in this order.
        /// </summary>
        public const int FieldCount = 4;
        /// <summary>
        /// Columns carry the alias t, so they only resolve against TableName, which declares that
        /// alias.
        /// </summary>
        public const string SelectClause = "SELECT t.description,t.id,t.ordre,t.rapport_visite_id";

        /// <summary>
        /// Holds the alias form "rapport_visite_categorie t" for SELECT, while RealTableName is the
        /// bare name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
        
        /// <summary>
        /// Because the record is a struct, assigning it to _original or _backup copies every field,
        /// so later edits to _current leave those snapshots unchanged.
        /// </summary>
        private RapportVisiteCategorieRecord _current;
        private RapportVisiteCategorieRecord _original;
        private object _backup;
        private bool _backupIsDirty;
        
        static RapportVisiteCategorieRow()
        {
            TableName = "rapport_visite_categorie t";
            RealTableName = "rapport_visite_categorie";
        }

        public RapportVisiteCategorieRow()
        {
            // Runs the validation rules once so a new row starts with its error state already
            // computed.
            Validate();
        }


        public void BeginEdit()
        {
            // A non-null _backup means an edit is already open, so nested BeginEdit calls keep the
            // first snapshot.
            if (_backup != null) return;
            _backup = _current;
            // The dirty flag is saved with the values so a cancelled edit restores both.
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;

            // Unboxes the copy taken by BeginEdit, which discards every field change made since
            // then.
            _current = (RapportVisiteCategorieRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are recomputed because the restored values may differ from those that
            // produced the current errors.
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A pending save or delete on this row makes the call return without running the
            // callback.
            if (IsProcessing)
                return;

            IsProcessing = true;

            WebCommand command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };

            command.ExecuteNonQuery(result =>
            {
                // On a failed result, IsProcessing is cleared before rethrowing so the row can be
                // retried, and RowState stays as it was.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        public void EndEdit()
        {
            // Only drops the snapshot, which makes the edit permanent in memory; nothing is
            // written to the database.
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

        public static void LoadAsync(Action<List<RapportVisiteCategorieRow>> callback, RowLoader<RapportVisiteCategorieRow> rowLoader = null)
        {
            // An empty Select on the loader falls back to the default column list.
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // String.Replace rewrites every "SELECT" in the text, so with Distinct the default
            // becomes "SELECT DISTINCT t.description,t.id,...".
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // With no loader Sql, the default query is "SELECT
            // t.description,t.id,t.ordre,t.rapport_visite_id FROM rapport_visite_categorie t".
            // Otherwise loader Sql supplies the FROM and any WHERE.
            var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

            WebCommand command = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            // The reader callback runs without dispatcher synchronization, so rows are built off
            // the UI thread and only the final list is posted back at the end.
            command.ExecuteReader(result =>
            {
                var list = new List<RapportVisiteCategorieRow>();
                WebReader reader = result.ReadResult();
                try
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Setting _current directly bypasses the property setters, so no dirty
                        // flag or change notification fires while the row is filled.
                        RapportVisiteCategorieRow row = new RapportVisiteCategorieRow { RowState = RowState.Inserted, _current = new RapportVisiteCategorieRecord
                        {
                            Description = reader.IsDbNull(0) ? null : reader.GetString(0),
                            Id = reader.GetInt32(1),
                            Ordre = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2),
                            RapportVisiteId = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
                        }};

                        // The selector can read extra columns and set properties, which may mark
                        // the row dirty, so the reset below must come after it.
                        if (selector != null)
                            selector(reader, row);

                        row.Validate();
                        row.IsDirty = false;
                        // Makes the loaded values the persisted baseline that UPDATE uses in its
                        // WHERE clause.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Dispose();
                }

                // The callback receives the list on the UI dispatcher, even when it is empty.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    callback(list);
                });
            });
        }
        	
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // A clean row needs no statement, so the callback runs at once.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }

            // A deleted row is not written back; the callback runs at once.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;
            WebCommand command = new WebCommand();

            if (RowState == RowState.Detached)
            {
                // The statement ends with SELECT LAST_INSERT_ID() so that ExecuteScalar returns
                // the key the server assigned.
                command.CommandText = "INSERT INTO " + RealTableName + " (`description`,`id`,`ordre`,`rapport_visite_id`) VALUES (" +
                        _current.Description.ToSql() + "," +
                        _current.Id.ToSql() + "," +
                        _current.Ordre.ToSql() + "," +
                        _current.RapportVisiteId.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // Assigning through the Id property marks the row dirty and notifies. IsDirty
                    // is reset a few lines below, and _original is taken after the new Id is in
                    // place.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;

                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
            else
            {
                // The WHERE clause uses _original.Id, so if Id was edited, the stored key is
                // changed from the old value to the new one.
                command.CommandText = "UPDATE " + RealTableName + " SET `description`=" + _current.Description.ToSql()
                            + ",`id`=" + _current.Id.ToSql()
                            + ",`ordre`=" + _current.Ordre.ToSql()
                            + ",`rapport_visite_id`=" + _current.RapportVisiteId.ToSql()
                            + " WHERE `id` = " + _original.Id.ToSql();
                // Captures the values that were sent, so _original matches what the database holds
                // even if _current changes before the reply.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;

                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }

        public override void Validate()
        {
            base.Validate();

            // Math.Min(int.MaxValue, 50) is 50, so a description of 51 characters or more gets an
            // error.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 50))
                AddError("Description", String.Format(ErrorResources.ContentToLong,50));
        }

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get { return _current.Description; }
            set
            {
                var oldValue = _current.Description;
                // Null and "" count as equal here: going from null to "", or from "" to null,
                // returns early and leaves the row clean.
                if ((_current.Description == null ? "" : _current.Description) == (value == null ? "" : value))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;

                _current.Description = value;
                IsDirty = true;
                // Old errors are cleared before the length check so only the current value's error
                // remains.
                ClearErrors("Description");

                if (Description != null && Description.Length > Math.Min(int.MaxValue, 50))
                    AddError("Description", String.Format(ErrorResources.ContentToLong, 50));

                OnNotify("Description");
            }
        }
                

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // Assigning the same value changes nothing, so the row is not marked dirty.
                if (_current.Id == value)
                    return;

                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        
        

        [Display(AutoGenerateField = false)]
        public int? Ordre
        {
            get { return _current.Ordre; }
            set
            {
                if (_current.Ordre == value)
                    return;

                var oldValue = _current.Ordre;
                _current.Ordre = value;
                IsDirty = true;
                ClearErrors("Ordre");
                OnNotify("Ordre");
            }
        }
        
        

        [Display(AutoGenerateField = false)]
        public int? RapportVisiteId
        {
            get { return _current.RapportVisiteId; }
            set
            {
                if (_current.RapportVisiteId == value)
                    return;

                var oldValue = _current.RapportVisiteId;
                _current.RapportVisiteId = value;
                IsDirty = true;
                ClearErrors("RapportVisiteId");
                OnNotify("RapportVisiteId");
            }
        }

        
        /// <summary>
        /// Loads only the categories whose rapport_visite_id equals the given value, through the
        /// general loader with a custom FROM ... WHERE clause.
        /// </summary>
        public static void LoadAsync(int rapportVisite, Action<List<RapportVisiteCategorieRow>> callback)
        {
            var loader = new RowLoader<RapportVisiteCategorieRow>
            {
                Sql = " FROM " + TableName + " WHERE rapport_visite_id = " + rapportVisite.ToSql(),
            };
            LoadAsync(callback, loader);
        }				
        /// <summary>
        /// Each field matches one column of SelectClause, in the same order the reader fills it.
        /// </summary>
        private struct RapportVisiteCategorieRecord
        {
            public string Description;
            public int Id;
            public int? Ordre;
            public int? RapportVisiteId;
        }
    }
}
