/*
 * Keeps one row of the province table in memory as an editable record, including the integer
 * PaysId, and loads, inserts, updates and deletes it through SQL text sent by WebCommand.
 * LoadAsync reads four ordered columns into fresh rows marked Inserted and clean and hands the
 * list to the callback on the dispatcher. Setters dirty the row and recheck one field, and
 * BeginEdit, CancelEdit and EndEdit keep and restore a copy of the record. Only the stored id is
 * kept between saves, in _originalId, and it is the WHERE key for the UPDATE; IsProcessing stops a
 * save or delete from starting while another is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Models.Data;
using SyvoRio.Helpers;
using System.Windows;

namespace SyvoRio.Models.Data
{
    public class ProvinceRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the four columns of SelectClause and the four ProvinceRecord fields.
        /// </summary>
        public const int FieldCount = 4;
        /// <summary>
        /// Ordinals used by LoadAsync follow this order: 0 abv, 1 id, 2 nom, 3 pays_id.
        /// </summary>
        public const string SelectClause = "SELECT t.abv,t.id,t.nom,t.pays_id";
        public static string TableName;
        /// <summary>
        /// Bare name for the write statements; TableName adds the alias t that SelectClause needs.
        /// </summary>
        public static string RealTableName;
        public static void LoadAsync(Action<List<ProvinceRow>> callback)
        {
            // Sends the same FROM text the other overload would use by default, giving every row
            // of the table.
            var rowLoader = new RowLoader<ProvinceRow> { Sql = " FROM " + TableName };
            LoadAsync(callback, rowLoader);
        }

        static ProvinceRow()
        {
            TableName = "province t";
            RealTableName = "province";
        }

        /// <summary>
        /// A struct, so _backup receives a copy and later changes to _current do not alter it.
        /// </summary>
        private struct ProvinceRecord
        {
            public string Abv;
            public int Id;
            public string Nom;
            public int PaysId;
        }

        private object _backup;
        private bool _backupIsDirty;
        private ProvinceRecord _current;
        /// <summary>
        /// Only the id is kept from the stored version, since UPDATE and DELETE need nothing else
        /// to find the row.
        /// </summary>
        private int _originalId;

        public ProvinceRow()
        {
            // A new row holds null Abv and Nom, so it starts with their mandatory-field errors.
            Validate();
        }

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot until the edit is ended or cancelled.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            // Unboxes the saved copy and restores the dirty flag, then validates all fields again
            // because the setters only rechecked their own.
            _current = (ProvinceRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // Raised with an empty name instead of per property.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText =
                    "DELETE FROM " + RealTableName +
                    " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery(
                result =>
                {
                    // Resetting IsProcessing before the rethrow lets a failed delete be retried;
                    // RowState stays as it was.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
        }

        public void EndEdit()
        {
            // Ends the edit by discarding the copy; changes and IsDirty remain.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<ProvinceRow>> callback, RowLoader<ProvinceRow> rowLoader = null)
        {
            // Loader-supplied Select and Sql replace SelectClause and " FROM province t" when not
            // empty; Distinct turns SELECT into SELECT DISTINCT, e.g. "SELECT DISTINCT
            // t.abv,t.id,t.nom,t.pays_id FROM province t".
            string cmd = (rowLoader != null && rowLoader.Select != "")
                ? rowLoader.Select
                : SelectClause;
            cmd = cmd.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            cmd += (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName;

            var command = new WebCommand
            {
                CommandText = cmd,
                IsSynchronizedWithDispatcher = false
            };
            // This handler runs without dispatcher synchronization, so the list is posted back
            // with Dispatcher.BeginInvoke before the callback sees it.
            command.ExecuteReader(result =>
            {
                var reader = result.ReadResult();
                var selector = (rowLoader != null) ? rowLoader.Selector : null;
                var list = new List<ProvinceRow>();
                try
                {
                    while (reader.Read())
                    {
                        var t = new ProvinceRow();
                        // Marked as stored so a later save issues UPDATE.
                        t.RowState = RowState.Inserted;
                        t._current = new ProvinceRecord
                        {
                            Abv = reader.GetString(0),
                            Id = reader.GetInt32(1),
                            Nom = reader.GetString(2),
                            PaysId = reader.GetInt32(3)
                        };
                        // Runs after the four standard columns are filled, so it can read further
                        // columns or adjust fields before validation.
                        if (selector != null) selector(reader, t);
                        t.Validate();
                        // Clears the dirty flag that any selector assignment set, so loaded rows
                        // start clean.
                        t.IsDirty = false;
                        // Recorded after the selector, so an id it sets becomes the UPDATE key.
                        t._originalId = t._current.Id;
                        list.Add(t);
                    }
                }
                finally
                {
                    // Runs even when a read throws, in which case the callback is never reached.
                    if (reader != null) reader.Dispose();
                }

                Deployment.Current.Dispatcher.BeginInvoke(delegate { callback(list); });
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // Nothing to send for a clean or deleted row, yet the callback still runs; only the
            // IsProcessing check returns without calling it.
            if (!IsDirty)
            { if (callback != null) callback(); return; }
            if (RowState == RowState.Deleted)
            { if (callback != null) callback(); return; }
            IsProcessing = true;

            var command = new WebCommand();
            // Detached selects INSERT; Inserted or any other state except Deleted selects UPDATE.
            if (RowState == RowState.Detached)
            {
                command.CommandText =
                    "INSERT INTO " + RealTableName +
                    " (`abv`,`id`,`nom`,`pays_id`) VALUES (" +
                    _current.Abv.ToSql() + 
                    "," + _current.Id.ToSql() + 
                    "," + _current.Nom.ToSql() + 
                    "," + _current.PaysId.ToSql() + 
                    ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // The Id setter takes the value from LAST_INSERT_ID, marking the row dirty
                    // until the lines below clear it.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // The UPDATE key becomes the id the server just returned.
                    _originalId = Id;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // The WHERE uses _originalId, so a row loaded with id 4 and edited to 9 sends "SET
                // ...,`id`=9,... WHERE `id` = 4".
                command.CommandText =
                    "UPDATE " + RealTableName + " SET " +
                    "`abv`=" + _current.Abv.ToSql() + 
                    ",`id`=" + _current.Id.ToSql() + 
                    ",`nom`=" + _current.Nom.ToSql() + 
                    ",`pays_id`=" + _current.PaysId.ToSql() + 
                    " WHERE `id` = " + _originalId.ToSql();
                command.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // Takes _current.Id as it stands when the reply arrives, not a copy made when
                    // the command was sent.
                    _originalId = _current.Id;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Abv needs 1 to 2 non-blank characters and Nom up to 255; Id and PaysId are not checked
        /// here.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (string.IsNullOrWhiteSpace(Abv))
                AddError("Abv", ErrorResources.MandatoryField);
            if ((Abv ?? "").Length > Math.Min(int.MaxValue, 2))
                AddError("Abv", string.Format(ErrorResources.ContentToLong, 2));
            if (string.IsNullOrWhiteSpace(Nom))
                AddError("Nom", ErrorResources.MandatoryField);
            if ((Nom ?? "").Length > Math.Min(int.MaxValue, 255))
                AddError("Nom", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Kept out of fields generated automatically from DataAnnotations.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Abv
        {
            get { return _current.Abv; }
            set
            {
                // Treats null and "" as equal, so swapping one for the other changes nothing.
                if ((_current.Abv ?? "") == (value ?? "")) return;
                if ((_current.Abv == "" ? null : _current.Abv) == (value == "" ? null : value)) return;
                _current.Abv = value;
                IsDirty = true;
                // Clears then re-adds only Abv errors, with the same rules and limits as Validate.
                ClearErrors("Abv");
                if (string.IsNullOrWhiteSpace(Abv))
                    AddError("Abv", ErrorResources.MandatoryField);
                if ((Abv ?? "").Length > Math.Min(int.MaxValue, 2))
                    AddError("Abv", string.Format(ErrorResources.ContentToLong, 2));
                OnNotify("Abv");
            }
        }
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // Integer fields have no rule; the setter only records the change, clears old
                // errors and notifies.
                if (_current.Id == value) return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Nom
        {
            get { return _current.Nom; }
            set
            {
                if ((_current.Nom ?? "") == (value ?? "")) return;
                if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value)) return;
                _current.Nom = value;
                IsDirty = true;
                ClearErrors("Nom");
                // A whitespace-only name such as "  " fails the mandatory check even though its
                // length is within 255.
                if (string.IsNullOrWhiteSpace(Nom))
                    AddError("Nom", ErrorResources.MandatoryField);
                if ((Nom ?? "").Length > Math.Min(int.MaxValue, 255))
                    AddError("Nom", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Nom");
            }
        }
        [Display(AutoGenerateField = false)]
        public int PaysId
        {
            get { return _current.PaysId; }
            set
            {
                // An unchanged value returns early, so assigning the same PaysId never dirties the
                // row.
                if (_current.PaysId == value) return;
                _current.PaysId = value;
                IsDirty = true;
                ClearErrors("PaysId");
                OnNotify("PaysId");
            }
        }
    }
}
