/*
 * Represents one row of the statut_emploi table as an editable object whose values live in a
 * private struct record and are loaded, inserted, updated and deleted through SQL text sent by
 * WebCommand. Property setters write into _current, set IsDirty, recheck errors and call OnNotify,
 * while BeginEdit, CancelEdit and EndEdit snapshot and restore that record. LoadAsync builds a
 * SELECT from optional RowLoader parts and returns the rows on the UI dispatcher. SaveAsync issues
 * an INSERT for detached rows and otherwise an UPDATE keyed on the original Id, and IsProcessing
 * makes a save or delete return early while another is in flight.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using System.Collections.Generic;
using Telerik.Windows.Controls.ScheduleView;


namespace SyvoRio.Models.Data
{
    ///<summary>
    ///Description des statuts demplois
    ///</summary> 
    public class StatutEmploiRow : Row, System.ComponentModel.IEditableObject
    {
        public const int FieldCount = 4;
        public static string TableName;
        public static string RealTableName;
        /// <summary>
        /// Column order matters, because LoadAsync reads these four columns by ordinals 0 to 3.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.ordre_liste_rappel";

        /// <summary>
        /// TableName carries the alias t that SelectClause's prefixes need, while RealTableName has
        /// no alias and is used by INSERT, UPDATE and DELETE.
        /// </summary>
        static StatutEmploiRow()
        {
            TableName = "statut_emploi t";
            RealTableName = "statut_emploi";
        }

        public StatutEmploiRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A second BeginEdit is ignored, so the snapshot keeps the state from the first call;
            // assigning the struct to an object boxes a copy, so later setter changes leave it
            // untouched.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            this.OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // Unboxing copies the snapshot back, and OnNotify gets an empty name rather than one
            // property because every field may have reverted.
            _current = (StatutEmploiRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            this.Validate();
            OnNotify(string.Empty);
        }

        public void DeleteAsync(Action callback)
        {
            var cts = this;
            if (IsProcessing)
                return;
            // Set before the request is sent, and cleared in the callback on both success and a
            // failing ReadResult.
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery(result => {
                // On failure the flag is reset before rethrowing, so the row is not left locked,
                // while RowState and IsDirty stay unchanged and callback is not called.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                cts.RowState = RowState.Deleted;
                cts.IsProcessing = false;
                cts.IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        public void EndEdit()
        {
            // Keeps the edited values and leaves IsDirty as the setters left it.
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

        public static void LoadAsync(Action<List<StatutEmploiRow>> callback, RowLoader<StatutEmploiRow> rowLoader = null)
        {
            // With no Select and Distinct true, the text becomes "SELECT DISTINCT t.bc_id,...";
            // Replace acts on every occurrence of SELECT in the text.
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the default FROM, so it must supply its own FROM clause.
            var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            // The reader callback is not requested on the dispatcher, which is why the finished
            // list is handed over through Dispatcher.BeginInvoke below.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {
                var list = new List<StatutEmploiRow>();
                var reader = result.ReadResult();
                try
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;

                    while (reader.Read())
                    {
                        // Inserted marks rows that already exist in the table, so a later
                        // SaveAsync sends an UPDATE; null columns become null, while the Id column
                        // is read with no null check.
                        var row = new StatutEmploiRow { RowState = RowState.Inserted, _current = new StatutEmploiRecord {BcId = reader.IsDbNull(0) ? new Nullable<int>() : reader.GetInt32(0),Description = reader.IsDbNull(1) ? null : reader.GetString(1),Id = reader.GetInt32(2),OrdreListeRappel = reader.IsDbNull(3) ? new Nullable<int>() : reader.GetInt32(3)}};
                        // The selector can change the row from the same reader after the four
                        // standard fields are filled.
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        // Clears any dirtiness the selector's setters caused, so fresh rows are
                        // not saved; _original then holds the key for later updates.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The reader is disposed even when reading throws, in which case callback is
                    // never reached.
                    if (reader != null)
                        ((IDisposable)reader).Dispose();
                }

                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            var ctx = this;
            if (IsProcessing)
                return;

            // A clean row sends no command but still calls back, as does a deleted row below.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }
            
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;
            var command = new WebCommand();
            
            if (RowState == RowState.Detached) 
            {
                // SELECT LAST_INSERT_ID() returns the generated key, which overwrites Id before
                // _original is copied, so the stored original includes the new key.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`id`,`ordre_liste_rappel`) VALUES (" + _current.BcId.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.OrdreListeRappel.ToSql() + ");SELECT LAST_INSERT_ID();";            
                command.ExecuteScalar(result => {
                    try { ctx.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    ctx.RowState = RowState.Inserted;
                    ctx.IsProcessing = false;
                    // The Id setter just marked the row dirty, so the flag is cleared last.
                    ctx.IsDirty = false;

                    if (callback != null)
                        callback();
                });
            }
            else 
            {
                // Keying on _original.Id lets a changed Id still target the stored row.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`ordre_liste_rappel`=" + _current.OrdreListeRappel.ToSql() + " WHERE `id` = " + _original.Id.ToSql();           
                // A struct copy of the values sent becomes the new original when the update
                // succeeds.
                var saved = _current;
                command.ExecuteNonQuery(result => {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    ctx.RowState = RowState.Inserted;
                    ctx.IsProcessing = false;
                    ctx.IsDirty = false;

                    if (callback != null)
                        callback();
                });
            }
        }

        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 100) is 100, so a 101-character description gets an error.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
        }

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                if (_current.BcId == value)
                    return;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");                
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get { return _current.Description; }
            set
            {
                // Null and the empty string count as equal, so switching between them neither
                // dirties the row nor raises a notification.
                if ((_current.Description == null ? "" : _current.Description) == (value == null ? "" : value))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // The length check repeats here so the error appears as soon as the value is set.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Description");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // Assigning the current value returns early without marking the row dirty.
                if (_current.Id == value)
                    return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");                
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? OrdreListeRappel
        {
            get { return _current.OrdreListeRappel; }
            set
            {
                if (_current.OrdreListeRappel == value)
                    return;
                _current.OrdreListeRappel = value;
                IsDirty = true;
                ClearErrors("OrdreListeRappel");                
                OnNotify("OrdreListeRappel");
            }
        }
        
        /// <summary>
        /// Filters by bc_id by giving the loader a full FROM and WHERE clause, which replaces the
        /// default FROM in the main LoadAsync.
        /// </summary>
        public static void LoadAsync(int bc_id, Action<List<StatutEmploiRow>> callback)
        {
            var loader = new RowLoader<StatutEmploiRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()
            };
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// _current holds the working values; _original holds the last loaded or saved values.
        /// </summary>
        private StatutEmploiRecord _current;
        private StatutEmploiRecord _original;
        /// <summary>
        /// Holds a boxed record copy while an edit is open and is null otherwise.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        /// <summary>
        /// Being a struct, each assignment copies all four fields, which the snapshot, load and
        /// save steps rely on.
        /// </summary>
        private struct StatutEmploiRecord
        {
            public int? BcId;
            public string Description;
            public int Id;
            public int? OrdreListeRappel;
        }

    }
}
