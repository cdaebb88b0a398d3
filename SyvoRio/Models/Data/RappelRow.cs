/*
 * Maps one record of the rappel table to an editable, observable row object and moves it to and
 * from the database as SQL text sent through WebCommand. The static LoadAsync builds a SELECT,
 * reads each result row by column position into a private record struct and hands the finished
 * list to a callback on the UI dispatcher. Property setters change that record, mark the row
 * dirty, recheck string lengths and notify listeners. SaveAsync then sends an INSERT for a
 * detached row or an UPDATE keyed on the last saved Id, and DeleteAsync sends a DELETE; both use
 * IsProcessing so only one command per row is in flight. BeginEdit, CancelEdit and EndEdit keep a
 * boxed copy of the record so an edit can be rolled back.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Class that implements the &quot;rappel&quot; generated row in the database
    /// </summary>
    public class RappelRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause, matching the ordinals 0 to 18 that LoadAsync reads.
        /// </summary>
        public const int FieldCount = 19;

		/// <summary>
		/// Column order here fixes the reader ordinals used in LoadAsync; a custom Select passed
		/// through RowLoader is read with the same ordinals, so it must yield these columns in this
		/// order. The t. prefix relies on the alias in TableName.
		/// </summary>
		public const string SelectClause = "SELECT t.debut,t.defaut,t.description,t.fin,t.id,t.key_field,t.main_table,t.message,t.message2,t.parallel,t.send_type,t.sql_text,t.sub_type,t.suivi_type,t.sujet,t.template,t.type,t.update_done,t.visible";

        /// <summary>
        /// Record structure to save the actual values of this row
        /// </summary>
        private struct RappelRecord
        {
            /// <summary>
            /// debut
            /// </summary>
            public DateTime? Debut;
            /// <summary>
            /// defaut
            /// </summary>
            public int? Defaut;
            /// <summary>
            /// description
            /// </summary>
            public string Description;
            /// <summary>
            /// fin
            /// </summary>
            public DateTime? Fin;
            /// <summary>
            /// id
            /// </summary>
            public int Id;
            /// <summary>
            /// key_field
            /// </summary>
            public string KeyField;
            /// <summary>
            /// main_table
            /// </summary>
            public string MainTable;
            /// <summary>
            /// message
            /// </summary>
            public string Message;
            /// <summary>
            /// message2
            /// </summary>
            public string Message2;
            /// <summary>
            /// parallel
            /// </summary>
            public bool Parallel;
            /// <summary>
            /// send_type
            /// </summary>
            public int SendType;
            /// <summary>
            /// sql_text
            /// </summary>
            public string SqlText;
            /// <summary>
            /// sub_type
            /// </summary>
            public int? SubType;
            /// <summary>
            /// suivi_type
            /// </summary>
            public int? SuiviType;
            /// <summary>
            /// sujet
            /// </summary>
            public string Sujet;
            /// <summary>
            /// template
            /// </summary>
            public string Template;
            /// <summary>
            /// type
            /// </summary>
            public int? Type;
            /// <summary>
            /// update_done
            /// </summary>
            public string UpdateDone;
            /// <summary>
            /// visible
            /// </summary>
            public int? Visible;
        }
        
		/// <summary>
        /// Current object record
        /// </summary>
        private RappelRecord _current;

        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private RappelRecord _original;

        /// <summary>
        /// Object of the row in the backup
        /// </summary>
        private object _backup;

        /// <summary>
        /// Dirty state of the row when the backup was taken
        /// </summary>
        private bool _backupIsDirty;

        // Setup some information about table names and SELECT command
		public static string TableName;
        /// <summary>
        /// TableName carries the alias t used by SelectClause, while RealTableName is the bare name
        /// used by the INSERT, UPDATE and DELETE statements, which use no alias.
        /// </summary>
        public static string RealTableName;
        /// <summary>
        /// Both names are set once, before any static or instance member of the class is first
        /// used.
        /// </summary>
        static RappelRow()
        {
            TableName = "rappel t";
            RealTableName = "rappel";
        }

		/// <summary>
        /// Initialize a new RappelRow object and validate its state
        /// </summary>
        public RappelRow() { Validate(); }

        /// <summary>
        /// Create a back up of the data for editing purpose
        /// </summary>
        public void BeginEdit()
        {
			// A second BeginEdit before EndEdit or CancelEdit is ignored, so the first snapshot
			// stays the one a cancel returns to.
			if (_backup != null) return;
			// _current is a struct, so storing it in an object field boxes a copy; later setter
			// changes to _current do not reach the backup.
			_backup = _current;
			// The dirty flag is kept with the snapshot so CancelEdit can restore it along with the
			// values.
			_backupIsDirty = IsDirty;
            // Hook for work at the start of an edit; in this class it does nothing.
            OnBeginEdit();
		}

        /// <summary>
        /// Cancel all modification done during the edit process
        /// </summary>
        public void CancelEdit()
        {
            // CancelEdit without a pending BeginEdit does nothing.
            if (_backup == null) return;
            // Unboxing copies the snapshot back, undoing every setter call made since BeginEdit.
            _current = (RappelRecord)_backup;
            _backup = null;
			// The row gets back the dirty state it had when BeginEdit was called, so unsaved
			// changes made before the edit began are still seen by SaveAsync.
			IsDirty = _backupIsDirty;
			// Length checks are run again because the restored values may differ from the ones the
			// current errors were built for.
			Validate();
            // An empty property name is passed instead of one name per field, since any of the
            // fields may have been restored.
            OnNotify("");
        }

        /// <summary>
        /// Delete the row
        /// </summary>
        /// <param name="callback">Action executed upon completion of the task, can be null</param>
        public void DeleteAsync(Action callback)
        {
            // While a save or delete is in flight the call returns at once and the callback is
            // never called.
            if (IsProcessing) return;
            IsProcessing = true;

            // The DELETE is keyed on the current Id, not on _original.Id, so an unsaved change of
            // Id changes which record it targets.
            WebCommand command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            // The lambda runs once the server has answered; the row state only changes after
            // ReadResult returns without an exception.
            command.ExecuteNonQuery(result =>
            {
                // If ReadResult throws, the lines below never run; IsProcessing is cleared so that
                // later SaveAsync and DeleteAsync calls still run.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted makes later SaveAsync calls return at once without
                // sending a command.
                RowState = RowState.Deleted;
                IsProcessing = false;
                // The row is no longer dirty after a delete, so the caller sees nothing left to
                // save.
                IsDirty = false;
				if (callback != null) callback();
            });
        }

        /// <summary>
        /// End the edit mode and clear the backup
        /// </summary>
        public void EndEdit()
        {
			// Keeps the edited values and drops the snapshot; the dirty flag stays as the setters
			// left it, and the next BeginEdit takes a new snapshot.
			_backup = null;
		}

        /// <summary>
        /// Empty override of the base hook called at the end of BeginEdit.
        /// </summary>
        protected override void OnBeginEdit()
        {
		}
		
        /// <summary>
        /// Event to be raised when the row is changed
        /// </summary>
        private void OnRowChanged()
        {
            // Raises RowChanged only when it has subscribers, passing this row.
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// Load some rows into the row
        /// </summary>
        /// <param name="callback">Action to execute upon completion, can be null</param>
        /// <param name="rowLoader">Extra information about what to load</param>
        public static void LoadAsync(Action<List<RappelRow>> callback, RowLoader<RappelRow> rowLoader = null)
        {
            // A loader whose Select is anything but the empty string replaces the default column
            // list; with no loader SelectClause is used.
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // Every occurrence of SELECT in the chosen text is replaced, so with Distinct set
            // "SELECT t.debut,..." becomes "SELECT DISTINCT t.debut,...".
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT": "SELECT");
            // A loader Sql supplies the whole tail including its own FROM; otherwise " FROM rappel
            // t" is appended. The bc overload below gives SelectClause followed by " FROM rappel t
            // WHERE id in ( ... )".
            string fullClause = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            
            // The command is not synchronized with the dispatcher, so rows are built inside the
            // result lambda and only the final callback is posted to the UI dispatcher.
            WebCommand command = new WebCommand { CommandText = fullClause, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {
                // Create the list
                List<RappelRow> list = new List<RappelRow>();
                // The using block disposes the reader once all rows are read, including when an
                // exception leaves the loop.
                using (WebReader reader = result.ReadResult())
                {
                    // The optional selector lets the caller read extra columns into each row after
                    // the standard fields are filled.
                    Action<WebReader, RappelRow> selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // The constructor runs Validate on an empty row; RowState Inserted marks
                        // the row as already stored, so SaveAsync will send an UPDATE for it, not
                        // an INSERT.
                        RappelRow row = new RappelRow();
                        // Inserted is the state SaveAsync treats as a stored row needing UPDATE.
                        row.RowState = RowState.Inserted;

                        RappelRecord record = new RappelRecord();
                        // Each nullable column is tested with IsDbNull first and stored as null;
                        // ordinals follow the column order of SelectClause.
                        record.Debut = reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0);
                        record.Defaut = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1);
                        record.Description = reader.IsDbNull(2) ? null : reader.GetString(2);
                        record.Fin = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3);
                        // Id, Parallel and SendType are read straight into non-nullable fields
                        // with no IsDbNull test.
                        record.Id = reader.GetInt32(4);
                        record.KeyField = reader.IsDbNull(5) ? null : reader.GetString(5);
                        record.MainTable = reader.IsDbNull(6) ? null : reader.GetString(6);
                        record.Message = reader.IsDbNull(7) ? null : reader.GetString(7);
                        record.Message2 = reader.IsDbNull(8) ? null : reader.GetString(8);
                        record.Parallel = reader.GetBoolean(9);
                        record.SendType = reader.GetInt32(10);
                        record.SqlText = reader.IsDbNull(11) ? null : reader.GetString(11);
                        record.SubType = reader.IsDbNull(12) ? (int?)null : reader.GetInt32(12);
                        record.SuiviType = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13);
                        record.Sujet = reader.IsDbNull(14) ? null : reader.GetString(14);
                        record.Template = reader.IsDbNull(15) ? null : reader.GetString(15);
                        record.Type = reader.IsDbNull(16) ? (int?)null : reader.GetInt32(16);
                        record.UpdateDone = reader.IsDbNull(17) ? null : reader.GetString(17);
                        record.Visible = reader.IsDbNull(18) ? (int?)null : reader.GetInt32(18);
                        // The whole record is assigned to the field directly, bypassing the
                        // setters, so no per-field dirty flag, error clearing or notification
                        // happens here.
                        row._current = record;

                        // The selector runs after the record is in place, so it can read or set
                        // properties; any dirty flag it causes is cleared below.
                        if (selector != null) selector(reader, row);

                        // Validate runs on the loaded values, then the row is marked clean and
                        // _original is set as the baseline whose Id the next UPDATE uses in its
                        // WHERE clause.
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // The list is posted to the UI dispatcher; with a null callback the loaded rows
                // are discarded, and if ReadResult throws no callback is made.
                if (callback != null) Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Save the data through update or insert command
        /// </summary>
        /// <param name="callback">A delegate that allows to complete specific action once</param>
        public void SaveAsync(Action callback)
        {
            // A save or delete already in flight makes this call a no-op, and the callback is not
            // called.
            if (IsProcessing) return;
            // With nothing changed no command is sent, but the callback still runs at once so
            // callers can chain on it.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
            // A deleted row is never written again; the callback still runs.
            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;

            // Store the command
            WebCommand command = new WebCommand();
            // Detached rows have no stored record yet and get an INSERT; every other state gets an
            // UPDATE.
            if (RowState == RowState.Detached)
            {
                // The column list and the value list follow the same order, and Id is sent with
                // the other fields; the trailing SELECT LAST_INSERT_ID() makes the command return
                // the generated key as its scalar result.
                command.CommandText = "INSERT INTO " + RealTableName + " (`debut`,`defaut`,`description`,`fin`,`id`,`key_field`,`main_table`,`message`,`message2`,`parallel`,`send_type`,`sql_text`,`sub_type`,`suivi_type`,`sujet`,`template`,`type`,`update_done`,`visible`) VALUES (" 
                    + _current.Debut.ToSql() + "," + _current.Defaut.ToSql() + "," + _current.Description.ToSql() + "," + _current.Fin.ToSql() + "," + _current.Id.ToSql() + "," + _current.KeyField.ToSql() + "," + _current.MainTable.ToSql() + "," + _current.Message.ToSql() + "," + _current.Message2.ToSql() + "," + _current.Parallel.ToSql() + "," + _current.SendType.ToSql() + "," + _current.SqlText.ToSql() + "," + _current.SubType.ToSql() + "," + _current.SuiviType.ToSql() + "," + _current.Sujet.ToSql() + "," + _current.Template.ToSql() + "," + _current.Type.ToSql() + "," + _current.UpdateDone.ToSql() + "," + _current.Visible.ToSql() + ");SELECT LAST_INSERT_ID();";
                // ExecuteScalar is used because the INSERT text ends with a query returning one
                // value, the new id.
                command.ExecuteScalar(result =>
                {
                    // Id is set through its setter, which marks the row dirty and notifies
                    // listeners; the dirty flag is cleared a few lines later.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // _original is taken after Id is set, so the next UPDATE is keyed on the new
                    // id.
                    _original = _current;
                    // The row now counts as stored, so the next save sends an UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // The WHERE clause uses the Id last read or saved, while `id` gets the current Id.
                // Changing Id before saving moves the row that was loaded to the new id.
                command.CommandText = "UPDATE " + RealTableName + " SET `debut`=" + _current.Debut.ToSql() + ",`defaut`=" + _current.Defaut.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`key_field`=" + _current.KeyField.ToSql() + ",`main_table`=" + _current.MainTable.ToSql() + ",`message`=" + _current.Message.ToSql() + ",`message2`=" + _current.Message2.ToSql() + ",`parallel`=" + _current.Parallel.ToSql() + ",`send_type`=" + _current.SendType.ToSql() + ",`sql_text`=" + _current.SqlText.ToSql() + ",`sub_type`=" + _current.SubType.ToSql() + ",`suivi_type`=" + _current.SuiviType.ToSql() + ",`sujet`=" + _current.Sujet.ToSql() + ",`template`=" + _current.Template.ToSql() + ",`type`=" + _current.Type.ToSql() + ",`update_done`=" + _current.UpdateDone.ToSql() + ",`visible`=" + _current.Visible.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Keeps the exact values sent, so _original matches what was written even if
                // setters change _current before the server answers.
                var saved = _current;
                // On success the lambda makes the sent values the new baseline and clears the
                // processing and dirty flags before the callback.
                command.ExecuteNonQuery(result =>
                {
                    // A failing ReadResult clears IsProcessing before the exception goes on, so
                    // the row can be saved or deleted later.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Validate the current state of the properties
        /// </summary>
        public override void Validate()
        {
            // The base checks run first, then a length limit for each string column;
            // Min(Int32.MaxValue, n) always yields n, so the limits are 255, 500, 255, 16777215,
            // 16777215, 16777215, 1000, 16777215 and 2000 in the order below.
            base.Validate();
			
            // Each error is stored under the property name, with the limit put into the
            // ContentToLong message.
            if (Description != null && Description.Length > System.Math.Min(Int32.MaxValue, 255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
            if (KeyField != null && KeyField.Length > System.Math.Min(Int32.MaxValue, 500)) AddError("KeyField", String.Format(ErrorResources.ContentToLong, 500));
            if (MainTable != null && MainTable.Length > System.Math.Min(Int32.MaxValue, 255)) AddError("MainTable", String.Format(ErrorResources.ContentToLong, 255));
            if (Message != null && Message.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("Message", String.Format(ErrorResources.ContentToLong, 16777215));
            if (Message2 != null && Message2.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("Message2", String.Format(ErrorResources.ContentToLong, 16777215));
            if (SqlText != null && SqlText.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("SqlText", String.Format(ErrorResources.ContentToLong, 16777215));
            if (Sujet != null && Sujet.Length > System.Math.Min(Int32.MaxValue, 1000)) AddError("Sujet", String.Format(ErrorResources.ContentToLong, 1000));
            if (Template != null && Template.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("Template", String.Format(ErrorResources.ContentToLong, 16777215));
            if (UpdateDone != null && UpdateDone.Length > System.Math.Min(Int32.MaxValue, 2000)) AddError("UpdateDone", String.Format(ErrorResources.ContentToLong, 2000));
        }

        /// <summary>
        /// debut
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime? Debut
        {
            // Getters read _current, so during an edit they return the uncommitted values.
            get
            {
                return _current.Debut;
            }
            set
            {
                // Lifted DateTime? equality treats two nulls as equal, so setting null on a null
                // field changes nothing and does not mark the row dirty.
                if (_current.Debut == value) return;
                DateTime? oldValue = _current.Debut;
                _current.Debut = value;
                // Any real change marks the row dirty, which SaveAsync checks before sending
                // anything.
                IsDirty = true;
                // Dates have no validation rule in this class, so clearing is the only error
                // handling for this field.
                ClearErrors("Debut");
                
                OnNotify("Debut");
            }
        }

        /// <summary>
        /// defaut
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? Defaut
        {
            get
            {
                return _current.Defaut;
            }
            set
            {
                // Only an actual change of value marks the row dirty and notifies listeners.
                if (_current.Defaut == value) return;
                int? oldValue = _current.Defaut;
                _current.Defaut = value;
                IsDirty = true;
                ClearErrors("Defaut");
                
                OnNotify("Defaut");
            }
        }

        /// <summary>
        /// description
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                // Null and the empty string count as the same value, so setting "" on a field
                // holding null returns at once without marking the row dirty.
                if ((_current.Description ?? "") == (value ?? "")) return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
                string oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // The same 255 limit used in Validate is applied right after clearing, so the
                // error state follows each new value.
                if (Description != null && Description.Length > System.Math.Min(Int32.MaxValue, 255)) AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                
                OnNotify("Description");
            }
        }

        /// <summary>
        /// fin
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime? Fin
        {
            get
            {
                return _current.Fin;
            }
            set
            {
                // Same change test as Debut: only a different value marks the row dirty.
                if (_current.Fin == value) return;
                DateTime? oldValue = _current.Fin;
                _current.Fin = value;
                IsDirty = true;
                ClearErrors("Fin");
                
                OnNotify("Fin");
            }
        }

        /// <summary>
        /// id
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                // Changing Id marks the row dirty, so the next save writes the new value to the
                // row that was loaded.
                if (_current.Id == value) return;
                int oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                
                OnNotify("Id");
            }
        }

        /// <summary>
        /// key_field
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string KeyField
        {
            get
            {
                return _current.KeyField;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.KeyField ?? "") == (value ?? "")) return;
                if ((_current.KeyField == "" ? null : _current.KeyField) == (value == "" ? null : value)) return;
                string oldValue = _current.KeyField;
                _current.KeyField = value;
                IsDirty = true;
                ClearErrors("KeyField");
                // Limit 500, matching Validate.
                if (KeyField != null && KeyField.Length > System.Math.Min(Int32.MaxValue, 500)) AddError("KeyField", String.Format(ErrorResources.ContentToLong, 500));
                
                OnNotify("KeyField");
            }
        }

        /// <summary>
        /// main_table
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string MainTable
        {
            get
            {
                return _current.MainTable;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.MainTable ?? "") == (value ?? "")) return;
                if ((_current.MainTable == "" ? null : _current.MainTable) == (value == "" ? null : value)) return;
                string oldValue = _current.MainTable;
                _current.MainTable = value;
                IsDirty = true;
                ClearErrors("MainTable");
                // Limit 255, matching Validate.
                if (MainTable != null && MainTable.Length > System.Math.Min(Int32.MaxValue, 255)) AddError("MainTable", String.Format(ErrorResources.ContentToLong, 255));
                
                OnNotify("MainTable");
            }
        }

        /// <summary>
        /// message
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Message
        {
            get
            {
                return _current.Message;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.Message ?? "") == (value ?? "")) return;
                if ((_current.Message == "" ? null : _current.Message) == (value == "" ? null : value)) return;
                string oldValue = _current.Message;
                _current.Message = value;
                IsDirty = true;
                ClearErrors("Message");
                // Limit 16777215, matching Validate.
                if (Message != null && Message.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("Message", String.Format(ErrorResources.ContentToLong, 16777215));
                
                OnNotify("Message");
            }
        }

        /// <summary>
        /// message2
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Message2
        {
            get
            {
                return _current.Message2;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.Message2 ?? "") == (value ?? "")) return;
                if ((_current.Message2 == "" ? null : _current.Message2) == (value == "" ? null : value)) return;
                string oldValue = _current.Message2;
                _current.Message2 = value;
                IsDirty = true;
                ClearErrors("Message2");
                // Limit 16777215, matching Validate.
                if (Message2 != null && Message2.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("Message2", String.Format(ErrorResources.ContentToLong, 16777215));
                
                OnNotify("Message2");
            }
        }

        /// <summary>
        /// parallel
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool Parallel
        {
            get
            {
                return _current.Parallel;
            }
            set
            {
                // A plain bool comparison; only a flip of the value marks the row dirty.
                if (_current.Parallel == value) return;
                bool oldValue = _current.Parallel;
                _current.Parallel = value;
                IsDirty = true;
                ClearErrors("Parallel");
                
                OnNotify("Parallel");
            }
        }

        /// <summary>
        /// send_type
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int SendType
        {
            get
            {
                return _current.SendType;
            }
            set
            {
                // Non-nullable int column; only a different value marks the row dirty.
                if (_current.SendType == value) return;
                int oldValue = _current.SendType;
                _current.SendType = value;
                IsDirty = true;
                ClearErrors("SendType");
                
                OnNotify("SendType");
            }
        }

        /// <summary>
        /// sql_text
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string SqlText
        {
            get
            {
                return _current.SqlText;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.SqlText ?? "") == (value ?? "")) return;
                if ((_current.SqlText == "" ? null : _current.SqlText) == (value == "" ? null : value)) return;
                string oldValue = _current.SqlText;
                _current.SqlText = value;
                IsDirty = true;
                ClearErrors("SqlText");
                // Limit 16777215, matching Validate.
                if (SqlText != null && SqlText.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("SqlText", String.Format(ErrorResources.ContentToLong, 16777215));
                
                OnNotify("SqlText");
            }
        }

        /// <summary>
        /// sub_type
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? SubType
        {
            get
            {
                return _current.SubType;
            }
            set
            {
                // Nullable comparison: null to null is no change, while null to 0 is a change.
                if (_current.SubType == value) return;
                int? oldValue = _current.SubType;
                _current.SubType = value;
                IsDirty = true;
                ClearErrors("SubType");
                
                OnNotify("SubType");
            }
        }

        /// <summary>
        /// suivi_type
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? SuiviType
        {
            get
            {
                return _current.SuiviType;
            }
            set
            {
                // Nullable comparison, as in SubType.
                if (_current.SuiviType == value) return;
                int? oldValue = _current.SuiviType;
                _current.SuiviType = value;
                IsDirty = true;
                ClearErrors("SuiviType");
                
                OnNotify("SuiviType");
            }
        }

        /// <summary>
        /// sujet
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Sujet
        {
            get
            {
                return _current.Sujet;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.Sujet ?? "") == (value ?? "")) return;
                if ((_current.Sujet == "" ? null : _current.Sujet) == (value == "" ? null : value)) return;
                string oldValue = _current.Sujet;
                _current.Sujet = value;
                IsDirty = true;
                ClearErrors("Sujet");
                // Limit 1000, matching Validate.
                if (Sujet != null && Sujet.Length > System.Math.Min(Int32.MaxValue, 1000)) AddError("Sujet", String.Format(ErrorResources.ContentToLong, 1000));
                
                OnNotify("Sujet");
            }
        }

        /// <summary>
        /// template
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Template
        {
            get
            {
                return _current.Template;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.Template ?? "") == (value ?? "")) return;
                if ((_current.Template == "" ? null : _current.Template) == (value == "" ? null : value)) return;
                string oldValue = _current.Template;
                _current.Template = value;
                IsDirty = true;
                ClearErrors("Template");
                // Limit 16777215, matching Validate.
                if (Template != null && Template.Length > System.Math.Min(Int32.MaxValue, 16777215)) AddError("Template", String.Format(ErrorResources.ContentToLong, 16777215));
                
                OnNotify("Template");
            }
        }

        /// <summary>
        /// type
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? Type
        {
            get
            {
                return _current.Type;
            }
            set
            {
                // Nullable comparison, as in SubType.
                if (_current.Type == value) return;
                int? oldValue = _current.Type;
                _current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                
                OnNotify("Type");
            }
        }

        /// <summary>
        /// update_done
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string UpdateDone
        {
            get
            {
                return _current.UpdateDone;
            }
            set
            {
                // Null and "" count as equal here, as in Description.
                if ((_current.UpdateDone ?? "") == (value ?? "")) return;
                if ((_current.UpdateDone == "" ? null : _current.UpdateDone) == (value == "" ? null : value)) return;
                string oldValue = _current.UpdateDone;
                _current.UpdateDone = value;
                IsDirty = true;
                ClearErrors("UpdateDone");
                // Limit 2000, matching Validate.
                if (UpdateDone != null && UpdateDone.Length > System.Math.Min(Int32.MaxValue, 2000)) AddError("UpdateDone", String.Format(ErrorResources.ContentToLong, 2000));
                
                OnNotify("UpdateDone");
            }
        }

        /// <summary>
        /// visible
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? Visible
        {
            get
            {
                return _current.Visible;
            }
            set
            {
                // Nullable comparison, as in SubType.
                if (_current.Visible == value) return;
                int? oldValue = _current.Visible;
                _current.Visible = value;
                IsDirty = true;
                ClearErrors("Visible");
                
                OnNotify("Visible");
            }
        }

        /// <summary>
        /// Load all rappel linked with a bc
        /// </summary>
        public static void LoadAsync(int bc, Action<List<RappelRow>> callback)
        {
            // Only Sql is set on the loader, so the default column list and a plain SELECT are
            // used.
            var rowLoader = new RowLoader<RappelRow>();
            // The tail keeps the rappel rows whose id appears as rappel_id in rappel_bc for the
            // given bc; the bc value is put into the text through ToSql.
            rowLoader.Sql = " FROM " + TableName + " WHERE id in ( select rappel_id from rappel_bc where bc_id = " + bc.ToSql() + ")";

            // Delegates to the general loader, so row building and the UI-dispatcher callback are
            // the same as for an unfiltered load.
            LoadAsync(callback, rowLoader);
        }
    }
}
