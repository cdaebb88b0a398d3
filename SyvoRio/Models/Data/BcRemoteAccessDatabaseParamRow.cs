/*
 * Holds one bc_remote_access_database_param record as an editable, change-tracked row and moves it
 * to and from the server as WebCommand SQL text. Loading builds rows from a reader, copies each
 * into _original and clears IsDirty. Property setters then mark the row dirty and check the Name
 * length. SaveAsync chooses INSERT or UPDATE from RowState and, on success, copies the sent values
 * into _original. BeginEdit, CancelEdit and EndEdit keep a boxed copy of the record so an edit can
 * be rolled back, and IsProcessing makes further save or delete calls return at once while one is
 * pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models;

namespace SyvoRio.Models.Data
{
    public class BcRemoteAccessDatabaseParamRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the three columns in SelectClause and the three fields of the record struct.
        /// </summary>
        public const int FieldCount = 3;
        /// <summary>
        /// Reader ordinals 0, 1 and 2 in LoadAsync follow this column order, so a column added or
        /// moved here must be mirrored there.
        /// </summary>
        public const string SelectClause = "SELECT t.id,t.import_database_cfg_id,t.name";

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; non-null means an edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// A struct, so assigning it to _backup or _original copies the values, and later setter
        /// changes do not reach those copies.
        /// </summary>
        private BcRemoteAccessDatabaseParamRecord _current;
        /// <summary>
        /// Last values known to be stored; UPDATE matches on its Id, so a changed Id still finds
        /// the stored row.
        /// </summary>
        private BcRemoteAccessDatabaseParamRecord _original;
        /// <summary>
        /// Carries the alias t that the t. prefixes in SelectClause need; RealTableName, without
        /// alias, is used for INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "bc_remote_access_database_param t";
        public static string RealTableName = "bc_remote_access_database_param";

        #region Constructor      

        public BcRemoteAccessDatabaseParamRow() 
		{
            // Runs on the default record; LoadAsync's object initializer replaces _current only
            // after this, which is why it calls Validate again.
            Validate();
        }
        #endregion
        #region Fields    

        [DisplayAttribute(AutoGenerateField = false)]
        public int Id
        {
          get {
                return _current.Id;
            }
          set {
                // Assigning the same value leaves IsDirty and notifications untouched.
                if (_current.Id == value)
                                      return;
                var old = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");				
										
                OnNotify("Id");
            }
        } 

        [DisplayAttribute(AutoGenerateField = false)]
        public int? ImportDatabaseCfgId
        {
          get {
                return _current.ImportDatabaseCfgId;
            }
          set {
                                        if (_current.ImportDatabaseCfgId == value)
                                        return;

                
                var old = _current.ImportDatabaseCfgId;
                _current.ImportDatabaseCfgId = value;
                IsDirty = true;
                ClearErrors("ImportDatabaseCfgId");
                OnNotify("ImportDatabaseCfgId");
            }
        } 
  
        /// <summary>
        /// Maximum Length: 100
        /// </summary>
        [DisplayAttribute(AutoGenerateField = false)]
        public string Name
        {
          get {
                return _current.Name;
            }
          set {
                                        // null and "" count as the same name, so switching between
                                        // them neither marks the row dirty nor notifies.
                                        if ((_current.Name == null ? "" : _current.Name) == (value == null ? "" : value))
                                        return;

                if ((_current.Name == "" ? null : _current.Name) == (value == "" ? null : value))
                                        return;

                var old = _current.Name;
                _current.Name = value;
                IsDirty = true;
                ClearErrors("Name");				
										// Math.Min yields 100, so a 101-character name records a
										// ContentToLong error while the value is still stored.
										if(Name != null && Name.Length > Math.Min(int.MaxValue, 100))
						AddError("Name", string.Format(ErrorResources.ContentToLong, 100)); 

                OnNotify("Name");
            }
        } 
		        #endregion

        #region Load

        /// <summary>
        /// Supplies only the FROM and WHERE part; the other LoadAsync prefixes SelectClause, giving
        /// SELECT t.id,t.import_database_cfg_id,t.name FROM bc_remote_access_database_param t WHERE
        /// import_database_cfg_id = followed by databaseId as ToSql renders it.
        /// </summary>
        public static void LoadAsync(int databaseId, Action<List<BcRemoteAccessDatabaseParamRow>> callback)
        {
        RowLoader<BcRemoteAccessDatabaseParamRow> rowLoader = new RowLoader<BcRemoteAccessDatabaseParamRow> 
                                {
                                    Sql = " FROM " + BcRemoteAccessDatabaseParamRow.TableName +
                                            " WHERE import_database_cfg_id = " + databaseId.ToSql()
                                };
        LoadAsync(callback, rowLoader); 
        }
        #endregion

		#region IEditableObject

		public void BeginEdit()
		{
            // A nested BeginEdit keeps the first snapshot, so CancelEdit rolls back to the state
            // before the outer edit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
			OnBeginEdit();
		}

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            _current = (BcRemoteAccessDatabaseParamRecord)_backup;
            _backup = null;
            // Restores the saved dirty flag and re-runs Validate because errors added by the
            // setters belonged to the discarded values.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void EndEdit()
        {
            // Keeps the edited values and drops the snapshot, so a later CancelEdit does nothing.
            _backup = null;
        }

        #endregion

        #region Delete

        public void DeleteAsync(System.Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            WebCommand command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery((result) => 
            { 
                // If ReadResult throws, IsProcessing is cleared so the call can be repeated, and
                // RowState and IsDirty stay as they were.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }
        #endregion

		#region Save
		
		public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;
            // A clean row, or one already deleted, sends no command but still runs the callback.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }
            if (RowState == global::SyvoRio.Models.Data.RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;
            WebCommand command = new WebCommand();
            
            if (RowState == global::SyvoRio.Models.Data.RowState.Detached)
            { 
                // The id column is sent as given, and SELECT LAST_INSERT_ID() returns the key the
                // server generated, which is written back below.
                command.CommandText = "INSERT INTO " + RealTableName + " (`id`,`import_database_cfg_id`,`name`) VALUES (" + _current.Id.ToSql()+ "," + _current.ImportDatabaseCfgId.ToSql()+ "," + _current.Name.ToSql() + ");SELECT LAST_INSERT_ID();"; 
                command.ExecuteScalar((result) => 
                { 
                    // Assigning through the Id setter marks the row dirty again, so IsDirty is
                    // cleared afterwards; _original is copied after this so it holds the new key.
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
                command.CommandText = "UPDATE " + RealTableName + " SET `id`=" + _current.Id.ToSql()+ ",`import_database_cfg_id`=" + _current.ImportDatabaseCfgId.ToSql()+ ",`name`=" + _current.Name.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Captures the values sent in this UPDATE so edits made while the command is
                // pending are not recorded as saved.
                var saved = _current;
                command.ExecuteNonQuery((result) => 
                { 
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // Both insert and update leave the row Inserted, so its next save issues an
                    // UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }
        #endregion

        #region Validate
        /// <summary>
        /// Repeats the setter's Name length rule so loaded or restored rows get the same error.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
			if(Name != null && Name.Length > Math.Min(int.MaxValue, 100))
                AddError("Name", string.Format(ErrorResources.ContentToLong, 100));			
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called by BeginEdit after the snapshot is taken; it does nothing here.
        /// </summary>
        protected override void OnBeginEdit()
        {	
        }			
            
		/// <summary>
		/// Raises RowChanged with this row when a handler is attached.
		/// </summary>
		void OnRowChanged()
		{
			if(RowChanged!=null)
				RowChanged(this);
		}

        #endregion

        #region Row

        public static void LoadAsync(
            Action<List<BcRemoteAccessDatabaseParamRow>> callback,
            RowLoader<BcRemoteAccessDatabaseParamRow> rowLoader = null
        )
        {
		    // With no loader or an empty Select, SelectClause is used; with Distinct, every SELECT
		    // in the text becomes SELECT DISTINCT.
		    string select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole FROM part, so it must begin with " FROM " and use
            // the alias t.
            string sql = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + BcRemoteAccessDatabaseParamRow.TableName);
            WebCommand command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader((result) =>
                {
                    List<BcRemoteAccessDatabaseParamRow> list = new List<BcRemoteAccessDatabaseParamRow>();
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    using (WebReader reader = result.ReadResult())
                    {
                        while (reader.Read())
                        {
                            var row = new BcRemoteAccessDatabaseParamRow 
                                {
                                    RowState = RowState.Inserted,
                                    _current = new BcRemoteAccessDatabaseParamRecord
                                        {
                                            Id = reader.GetInt32(0),
                                            ImportDatabaseCfgId = reader.IsDbNull(1) ? new int?() :  reader.GetInt32(1),
                                            Name = reader.IsDbNull(2) ? null : reader.GetString(2),
                                        }
                                };
                            // The selector gets the reader and the built row before Validate, so
                            // it can read extra columns or change fields.
                            if(selector!=null)
                                selector.Invoke(reader, row);
                            row.Validate();
                            // Cleared after Validate and the selector, so values read from the
                            // database never count as unsaved changes.
                            row.IsDirty = false;
                            row._original = row._current;
                            list.Add(row);
                        }
                    }
                    // The list is built in the command callback and handed to the caller through
                    // the application dispatcher.
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }
        #endregion

        /// <summary>
        /// Value record backing the row; its fields map to the SelectClause columns in order.
        /// </summary>
        struct BcRemoteAccessDatabaseParamRecord
        { 
            public int Id;
            public int? ImportDatabaseCfgId;
            public string Name;
        }
    }
}
