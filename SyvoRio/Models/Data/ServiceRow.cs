/*
 * Maps rows of the service table to editable, change-notifying objects that can be loaded,
 * inserted, updated and deleted through asynchronous web commands. Field values live in a private
 * struct; reads and writes go through properties that mark the row dirty, rerun the length checks
 * and raise notifications. A second copy of that struct holds the values last read from or written
 * to the database, and its Id picks the row that an UPDATE targets. The IEditableObject methods
 * snapshot the struct so that CancelEdit can roll edits back. The IsProcessing flag blocks a
 * second save or delete on the same row until the pending command's callback has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;



namespace SyvoRio.Models.Data
{
    //Data table service
    
    public class ServiceRow : Row, IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause and in the INSERT column list; LoadAsync reads
        /// ordinals 0 through 12.
        /// </summary>
        public const int FieldCount = 13;
        /// <summary>
        /// The t. prefix relies on the alias "t" that the static constructor puts into TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.depart_auto,t.description,t.groupe_age_sys_id,t.heure_debut,t.heure_fin,t.id,t.import_key,t.pcr,t.plage,t.service_type_id,t.type,t.unite";
    
        /// <summary>
        /// TableName carries the alias used by the SELECT clause, while RealTableName has no alias
        /// and is used in INSERT, UPDATE and DELETE.
        /// </summary>
        static ServiceRow()
        {
            TableName = "service t";
            RealTableName = "service";
        }
    
        public ServiceRow()
        {
            // A new row has all strings null, so the length checks add no errors here; only
            // base.Validate can report anything.
            Validate();
        }
    
        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot; further calls are ignored until EndEdit
            // or CancelEdit clears _backup.
            if (_backup != null) return;
            // ServiceRecord is a struct, so this stores a boxed copy that later edits to _current
            // do not change.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
    
        public void CancelEdit()
        {
            // Without a prior BeginEdit there is nothing to restore, so the call does nothing.
            if (_backup == null) return;
            _current = (ServiceRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are rebuilt from the restored values because the setters may have added or
            // cleared errors during the edit.
            Validate();
            OnNotify("");
        }    
        /// <summary>
        /// If a save or delete is already pending, the call returns at once and the callback is
        /// never invoked.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            // The row is matched on the current Id, not on _original.Id as UPDATE does.
            var cmd = new WebCommand {CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()};
            cmd.ExecuteNonQuery((result)=>
                {
                    // A failed command makes ReadResult throw; the flag is reset before
                    // rethrowing, so the row can be retried, and the callback is skipped.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
        }    
        /// <summary>
        /// Keeps the edits and drops the snapshot; nothing is saved until SaveAsync is called.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        protected override void  OnBeginEdit()
        {
        }    
        /// <summary>
        /// Raises RowChanged with this row only when a handler is attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }
        /// <summary>
        /// Builds the query from SELECT clause plus FROM part, runs it, turns each record into a
        /// clean row and passes the list to callback. With no rowLoader the command is SelectClause
        /// + " FROM service t".
        /// </summary>
        public static void LoadAsync(Action<List<ServiceRow>> callback, RowLoader<ServiceRow> rowLoader = null)
        {
            // A custom Select must still return the same 13 columns first and in the same order,
            // because the reader below uses fixed ordinals.
            string selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace affects every "SELECT" in the clause, so with Distinct set, "SELECT
            // t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...".
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct == true ? "SELECT DISTINCT" : "SELECT");
            // A custom Sql replaces the whole FROM part and must begin with its own " FROM ..."
            // text, as the overload taking bc does.
            var sqlCommand = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // The reader callback is not tied to the dispatcher, so rows are built off it and only
            // the final callback is posted back below.
            var cmd = new WebCommand { CommandText = sqlCommand, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader((result) =>
                                   {
                                      // If the command failed, ReadResult throws before the loop,
                                      // and callback is never called.
                                      var reader = result.ReadResult();
                                      Action<WebReader, ServiceRow> selector = rowLoader == null ? null : rowLoader.Selector;
                                      var list = new List<ServiceRow>();
                                      try
                                      {
                                          while (reader.Read())
                                          {
                                              var row = new ServiceRow();
                                              // Loaded rows are marked Inserted because they
                                              // already exist in the table, so SaveAsync will send
                                              // an UPDATE rather than an INSERT.
                                              row.RowState = RowState.Inserted;
                                              {
                                                   // o is a copy of the struct, so the assignment back
                                                   // to row._current at the end of this block is what
                                                   // stores the values.
                                                   var o = row._current;
                                                   o.BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0);
                                                   // depart_auto, id, pcr and unite are read without a
                                                   // null check; a NULL in those columns is not handled
                                                   // here.
                                                   o.DepartAuto = reader.GetBoolean(1);
                                                   o.Description = reader.IsDbNull(2) ? null : reader.GetString(2);
                                                   o.GroupeAgeSysId = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3);
                                                   o.HeureDebut = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4);
                                                   o.HeureFin = reader.IsDbNull(5) ? (DateTime?)null : reader.GetDateTime(5);
                                                   o.Id = reader.GetInt32(6);
                                                   o.ImportKey = reader.IsDbNull(7) ? null : reader.GetString(7);
                                                   o.Pcr = reader.GetBoolean(8);
                                                   o.Plage = reader.IsDbNull(9) ? null : reader.GetString(9);
                                                   o.ServiceTypeId = reader.IsDbNull(10) ? (int?)null : reader.GetInt32(10);
                                                   o.Type = reader.IsDbNull(11) ? null : reader.GetString(11);
                                                   o.Unite = reader.GetDecimal(12);
                                                   row._current = o;
                                               }
                                              // The selector runs after the standard fields are
                                              // filled, letting callers read extra columns from
                                              // the same reader into the row.
                                              if (selector != null)
                                                  selector(reader, row);
                                              row.Validate();
                                              // Validate and the property setters can leave the
                                              // row dirty, so the flag is cleared only after they
                                              // have run.
                                              row.IsDirty = false;
                                              // Captures the loaded values as the database state;
                                              // a later UPDATE uses _original.Id in its WHERE
                                              // clause.
                                              row._original = row._current;
                                              list.Add(row);
                                          }
                                      }
                                      finally
                                      {
                                          // Disposes the reader even when a Read or Get call
                                          // throws, in which case the callback is not posted.
                                          if (reader != null)
                                              reader.Dispose();
                                      }
                                      // The list is handed to the caller through the deployment's
                                      // dispatcher, so callback runs there rather than on the
                                      // command's thread.
                                      Deployment.Current.Dispatcher.BeginInvoke(() => { callback(list); });
                                   });
        }
        /// <summary>
        /// Chooses INSERT for a Detached row and UPDATE otherwise. A clean or deleted row gets its
        /// callback at once with no command, while a busy row returns without calling it.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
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
            var cmd = new WebCommand();
            // Detached means the row has never been stored; loaded and saved rows are Inserted.
            if (RowState == RowState.Detached)
            {
                // The id column is sent with the current value, and the appended SELECT
                // LAST_INSERT_ID() returns the id the server assigned, which is written back into
                // the row.
                cmd.CommandText = "INSERT INTO " + RealTableName + 
                    " (`bc_id`,`depart_auto`,`description`,`groupe_age_sys_id`,`heure_debut`,`heure_fin`,`id`,`import_key`,`pcr`,`plage`,`service_type_id`,`type`,`unite`) VALUES (" + 
                    _current.BcId.ToSql() + "," + 
                    _current.DepartAuto.ToSql() + "," + 
                    _current.Description.ToSql() + "," + 
                    _current.GroupeAgeSysId.ToSql() + "," + 
                    _current.HeureDebut.ToSql() + "," + 
                    _current.HeureFin.ToSql() + "," + 
                    _current.Id.ToSql() + "," + 
                    _current.ImportKey.ToSql() + "," + 
                    _current.Pcr.ToSql() + "," + 
                    _current.Plage.ToSql() + "," + 
                    _current.ServiceTypeId.ToSql() + "," + 
                    _current.Type.ToSql() + "," + 
                    _current.Unite.ToSql() + 
                    ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar((result) =>
                                    {
                                        // A failed insert resets the flag and rethrows inside the
                                        // callback, leaving the row Detached and dirty so it can
                                        // be saved again.
                                        try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                        // Struct assignment, so _original holds its own copy
                                        // including the new Id.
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
                // Every column is written, including id, while the WHERE uses _original.Id. This
                // means a changed Id still finds the stored row; for example, original 7 and
                // current 9 give "...`id`=9... WHERE `id` = 7".
                cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" +
                    _current.BcId.ToSql() + ",`depart_auto`=" +
                    _current.DepartAuto.ToSql() + ",`description`=" +
                    _current.Description.ToSql() + ",`groupe_age_sys_id`=" +
                    _current.GroupeAgeSysId.ToSql() + ",`heure_debut`=" +
                    _current.HeureDebut.ToSql() + ",`heure_fin`=" +
                    _current.HeureFin.ToSql() + ",`id`=" +
                    _current.Id.ToSql() + ",`import_key`=" +
                    _current.ImportKey.ToSql() + ",`pcr`=" +
                    _current.Pcr.ToSql() + ",`plage`=" +
                    _current.Plage.ToSql() + ",`service_type_id`=" +
                    _current.ServiceTypeId.ToSql() + ",`type`=" +
                    _current.Type.ToSql() + ",`unite`=" +
                    _current.Unite.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Copies the values being sent, so that edits made while the command is pending do
                // not become _original.
                var saved = _current;
                cmd.ExecuteNonQuery((result) =>
                                     {
                                         try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                         // _original becomes exactly the values that were written,
                                         // while _current keeps any later edits.
                                         _original = saved;
                                         RowState = RowState.Inserted;
                                         IsProcessing = false;
                                         IsDirty = false;
                                         if (callback != null)
                                             callback();
                                     });
            }
        } 
        /// <summary>
        /// Adds the string length errors on top of the base checks; null strings pass.
        /// Math.Min(int.MaxValue, n) is always n, so the limits are 100, 255, 1 and 50.
        /// </summary>
        public override void Validate()
        {base.Validate();
            if (Description != null)
            {
                if (Description.Length > Math.Min(int.MaxValue, 100))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
            }
            if (ImportKey != null)
            {
                if (ImportKey.Length > Math.Min(int.MaxValue, 255))
                    AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
            }
            if (Plage != null)
            {
                if (Plage.Length > Math.Min(int.MaxValue, 1))
                    AddError("Plage", string.Format(ErrorResources.ContentToLong, 1));
            }
            if (Type != null)
            {
                if (Type.Length > Math.Min(int.MaxValue, 50))
                    AddError("Type", string.Format(ErrorResources.ContentToLong, 50));
            }
        }

        /// <summary>
        /// Hidden from UIs that build fields from DataAnnotations; the same attribute is on every
        /// column property.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int? BcId
        {
            get
            {
            	return _current.BcId;
            }
            set
            {
                // Setting the same value does nothing, so no dirty flag and no notification; the
                // other non-string setters follow the same steps.
                if (_current.BcId == value)
                    return;
                var oldValue = _current.BcId;
            	_current.BcId = value;
                IsDirty = true;
                // Only errors keyed by this property are cleared; errors on other properties stay.
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField=false)]
        public bool DepartAuto
        {
            get
            {
            	return _current.DepartAuto;
            }
            set
            {
                if (_current.DepartAuto == value)
                    return;
                var oldValue = _current.DepartAuto;
            	_current.DepartAuto = value;
                IsDirty = true;
                ClearErrors("DepartAuto");
                OnNotify("DepartAuto");
            }
        }

        [Display(AutoGenerateField=false)]
        public string Description
        {
            get
            {
            	return _current.Description;
            }
            set
            {
                // null and "" count as equal, so replacing null with "" does not mark the row
                // dirty.
                if ((_current.Description ?? "") == (value ?? ""))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Description;
            	_current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // The 100 character check from Validate is repeated so the error appears as soon
                // as the value is set; a 101 character string adds ContentToLong formatted with
                // 100.
                if (Description != null)
                {
                    if (Description.Length > Math.Min(int.MaxValue, 100))
                        AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
                }
                OnNotify("Description");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? GroupeAgeSysId
        {
            get
            {
            	return _current.GroupeAgeSysId;
            }
            set
            {
                if (_current.GroupeAgeSysId == value)
                    return;
                var oldValue = _current.GroupeAgeSysId;
            	_current.GroupeAgeSysId = value;
                IsDirty = true;
                ClearErrors("GroupeAgeSysId");
                OnNotify("GroupeAgeSysId");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebut
        {
            get
            {
            	return _current.HeureDebut;
            }
            set
            {
                if (_current.HeureDebut == value)
                    return;
                var oldValue = _current.HeureDebut;
            	_current.HeureDebut = value;
                IsDirty = true;
                ClearErrors("HeureDebut");
                OnNotify("HeureDebut");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? HeureFin
        {
            get
            {
            	return _current.HeureFin;
            }
            set
            {
                if (_current.HeureFin == value)
                    return;
                var oldValue = _current.HeureFin;
            	_current.HeureFin = value;
                IsDirty = true;
                ClearErrors("HeureFin");
                OnNotify("HeureFin");
            }
        }

        [Display(AutoGenerateField=false)]
        public int Id
        {
            get
            {
            	return _current.Id;
            }
            set
            {
                if (_current.Id == value)
                    return;
                var oldValue = _current.Id;
            	_current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField=false)]
        public string ImportKey
        {
            get
            {
            	return _current.ImportKey;
            }
            set
            {
                // Same null and empty string equality as Description.
                if ((_current.ImportKey ?? "") == (value ?? ""))
                    return;
                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
                    return;
                var oldValue = _current.ImportKey;
            	_current.ImportKey = value;
                IsDirty = true;
                ClearErrors("ImportKey");
                // Limit of 255 characters, matching Validate.
                if (ImportKey != null)
                {
                    if (ImportKey.Length > Math.Min(int.MaxValue, 255))
                        AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
                }
                OnNotify("ImportKey");
            }
        }

        [Display(AutoGenerateField=false)]
        public bool Pcr
        {
            get
            {
            	return _current.Pcr;
            }
            set
            {
                if (_current.Pcr == value)
                    return;
                var oldValue = _current.Pcr;
            	_current.Pcr = value;
                IsDirty = true;
                ClearErrors("Pcr");
                OnNotify("Pcr");
            }
        }

        [Display(AutoGenerateField=false)]
        public string Plage
        {
            get
            {
            	return _current.Plage;
            }
            set
            {
                // Same null and empty string equality as Description.
                if ((_current.Plage ?? "") == (value ?? ""))
                    return;
                if ((_current.Plage == "" ? null : _current.Plage) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Plage;
            	_current.Plage = value;
                IsDirty = true;
                ClearErrors("Plage");
                // The limit is 1, so any value of two or more characters adds an error.
                if (Plage != null)
                {
                    if (Plage.Length > Math.Min(int.MaxValue, 1))
                        AddError("Plage", string.Format(ErrorResources.ContentToLong, 1));
                }
                OnNotify("Plage");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? ServiceTypeId
        {
            get
            {
            	return _current.ServiceTypeId;
            }
            set
            {
                if (_current.ServiceTypeId == value)
                    return;
                var oldValue = _current.ServiceTypeId;
            	_current.ServiceTypeId = value;
                IsDirty = true;
                ClearErrors("ServiceTypeId");
                OnNotify("ServiceTypeId");
            }
        }

        [Display(AutoGenerateField=false)]
        public string Type
        {
            get
            {
            	return _current.Type;
            }
            set
            {
                // Same null and empty string equality as Description.
                if ((_current.Type ?? "") == (value ?? ""))
                    return;
                if ((_current.Type == "" ? null : _current.Type) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Type;
            	_current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                // Limit of 50 characters, matching Validate.
                if (Type != null)
                {
                    if (Type.Length > Math.Min(int.MaxValue, 50))
                        AddError("Type", string.Format(ErrorResources.ContentToLong, 50));
                }
                OnNotify("Type");
            }
        }

        [Display(AutoGenerateField=false)]
        public decimal Unite
        {
            get
            {
            	return _current.Unite;
            }
            set
            {
                if (_current.Unite == value)
                    return;
                var oldValue = _current.Unite;
            	_current.Unite = value;
                IsDirty = true;
                ClearErrors("Unite");
                OnNotify("Unite");
            }
        }

        /// <summary>
        /// Loads the services whose bc_id equals bc, leaving out rows whose type is 'hidden'.
        /// COALESCE turns a NULL type into '' so rows without a type are kept, where a plain !=
        /// would drop them.
        /// </summary>
        public static void LoadAsync(int bc, Action<List<ServiceRow>> callback)
        {
           var rowLoader = new RowLoader<ServiceRow> { Sql = " FROM " + TableName + " WHERE COALESCE(type,'') != 'hidden' AND bc_id = " + bc.ToSql() };
           LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Boxed snapshot taken by BeginEdit; null means no edit is open.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was at BeginEdit, restored by CancelEdit.
        /// </summary>
        private bool _backupIsDirty;
        
        
        /// <summary>
        /// Values shown and edited through the properties; it is written into the SQL for INSERT
        /// and UPDATE.
        /// </summary>
        private ServiceRecord _current;
        /// <summary>
        /// Values as last loaded or saved; its Id picks the row in UPDATE.
        /// </summary>
        private ServiceRecord _original;
        
        public static string TableName;
        public static string RealTableName;    
        /// <summary>
        /// Plain value type, so each assignment between _current, _original, _backup and saved
        /// copies all thirteen fields.
        /// </summary>
        private struct ServiceRecord
        {
            public int? BcId;
            public bool DepartAuto;
            public string Description;
            public int? GroupeAgeSysId;
            public DateTime? HeureDebut;
            public DateTime? HeureFin;
            public int Id;
            public string ImportKey;
            public bool Pcr;
            public string Plage;
            public int? ServiceTypeId;
            public string Type;
            public decimal Unite;
        }
    }
}
