/*
 * Holds one bc_remote_access_database_param_valeur record as an editable, change-tracked row. The
 * record is a Valeur keyed by the pair BcRemoteAccessDatabaseId and BcRemoteAccessDatabaseParamId,
 * and it is sent to the server as WebCommand SQL text. LoadAsync builds rows from reader columns,
 * copies each into _original and clears IsDirty. Setters then mark the row dirty and check the
 * length of Valeur. SaveAsync inserts a Detached row or updates a loaded one, matching the key
 * pair held in _original, while DeleteAsync matches the current pair. BeginEdit, CancelEdit and
 * EndEdit keep a boxed copy for rollback, and IsProcessing blocks a second save or delete while
 * one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models;

namespace SyvoRio.Models.Data
{
    public class BcRemoteAccessDatabaseParamValeurRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the three columns in SelectClause and the three fields of the record struct.
        /// </summary>
        public const int FieldCount = 3;
        /// <summary>
        /// Reader ordinals 0 to 2 in LoadAsync follow this column order, so both must change
        /// together.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_remote_access_database_id,t.bc_remote_access_database_param_id,t.valeur";

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; non-null means an edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// A struct, so copying it into _backup or _original takes the values, and later setter
        /// changes do not reach those copies.
        /// </summary>
        private BcRemoteAccessDatabaseParamValeurRecord _current;
        /// <summary>
        /// Key pair as last stored; UPDATE matches on it, so either key column can be changed and
        /// saved.
        /// </summary>
        private BcRemoteAccessDatabaseParamValeurRecord _original;
        /// <summary>
        /// Carries the alias t needed by the t. prefixes in SelectClause; RealTableName, without
        /// alias, serves INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "bc_remote_access_database_param_valeur t";
        public static string RealTableName = "bc_remote_access_database_param_valeur";

        #region Constructor      

        public BcRemoteAccessDatabaseParamValeurRow() 
		{
            // Runs on the default record; LoadAsync assigns _current through the initializer
            // afterwards and validates again.
            Validate();
        }
        #endregion
        #region Fields    

        [DisplayAttribute(AutoGenerateField = false)]
        public int BcRemoteAccessDatabaseId
        {
          get {
                return _current.BcRemoteAccessDatabaseId;
            }
          set {
                // Assigning the same value leaves IsDirty and notifications untouched.
                if (_current.BcRemoteAccessDatabaseId == value)
                                      return;
                var old = _current.BcRemoteAccessDatabaseId;
                _current.BcRemoteAccessDatabaseId = value;
                IsDirty = true;
                ClearErrors("BcRemoteAccessDatabaseId");				
										
                OnNotify("BcRemoteAccessDatabaseId");
            }
        } 

        [DisplayAttribute(AutoGenerateField = false)]
        public int BcRemoteAccessDatabaseParamId
        {
          get {
                return _current.BcRemoteAccessDatabaseParamId;
            }
          set {
                // Part of the key, so a change here is saved by an UPDATE that matches on the old
                // pair in _original.
                if (_current.BcRemoteAccessDatabaseParamId == value)
                                      return;
                var old = _current.BcRemoteAccessDatabaseParamId;
                _current.BcRemoteAccessDatabaseParamId = value;
                IsDirty = true;
                ClearErrors("BcRemoteAccessDatabaseParamId");				
										
                OnNotify("BcRemoteAccessDatabaseParamId");
            }
        } 
  
        /// <summary>
        /// Maximum Length: 500
        /// </summary>
        [DisplayAttribute(AutoGenerateField = false)]
        public string Valeur
        {
          get {
                return _current.Valeur;
            }
          set {
                                        // null and "" count as the same value, so switching
                                        // between them neither marks the row dirty nor notifies.
                                        if ((_current.Valeur == null ? "" : _current.Valeur) == (value == null ? "" : value))
                                        return;

                if ((_current.Valeur == "" ? null : _current.Valeur) == (value == "" ? null : value))
                                        return;

                var old = _current.Valeur;
                _current.Valeur = value;
                IsDirty = true;
                ClearErrors("Valeur");				
										// Math.Min yields 500, so a 501-character value records a
										// ContentToLong error while still being stored.
										if(Valeur != null && Valeur.Length > Math.Min(int.MaxValue, 500))
						AddError("Valeur", string.Format(ErrorResources.ContentToLong, 500)); 

                OnNotify("Valeur");
            }
        } 
		        #endregion

        #region Load

        /// <summary>
        /// Filters on one side of the key; the other LoadAsync prefixes SelectClause, giving SELECT
        /// t.bc_remote_access_database_id,t.bc_remote_access_database_param_id,t.valeur FROM
        /// bc_remote_access_database_param_valeur t WHERE bc_remote_access_database_id = followed
        /// by id as ToSql renders it.
        /// </summary>
        public static void LoadAsync(int id, Action<List<BcRemoteAccessDatabaseParamValeurRow>> callback)
        {
        RowLoader<BcRemoteAccessDatabaseParamValeurRow> rowLoader = new RowLoader<BcRemoteAccessDatabaseParamValeurRow> 
                                {
                                    Sql = " FROM " + BcRemoteAccessDatabaseParamValeurRow.TableName +
                                            string.Format(" WHERE bc_remote_access_database_id = {0}", id.ToSql())
                                };
        LoadAsync(callback, rowLoader); 
        }
        #endregion

		#region IEditableObject

		public void BeginEdit()
		{
            // A nested BeginEdit keeps the first snapshot, so CancelEdit returns to the state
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
            _current = (BcRemoteAccessDatabaseParamValeurRecord)_backup;
            _backup = null;
            // Restores the saved dirty flag and re-runs Validate because setter errors belonged to
            // the discarded values.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void EndEdit()
        {
            // Keeps the edits and drops the snapshot, so a later CancelEdit does nothing.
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
                CommandText = "DELETE FROM " + RealTableName + " WHERE `bc_remote_access_database_id` = " + _current.BcRemoteAccessDatabaseId.ToSql() + " AND `bc_remote_access_database_param_id` = " + _current.BcRemoteAccessDatabaseParamId.ToSql()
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
                // Both key columns are sent as given and no generated key is read back, so the
                // pair must be set before saving.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_remote_access_database_id`,`bc_remote_access_database_param_id`,`valeur`) VALUES (" + _current.BcRemoteAccessDatabaseId.ToSql()+ "," + _current.BcRemoteAccessDatabaseParamId.ToSql()+ "," + _current.Valeur.ToSql() + ")"; 
                // Captures the sent values so edits made while the command is pending are not
                // recorded as saved.
                var saved = _current;
                command.ExecuteNonQuery((result) => 
                { 
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // The WHERE uses the pair from _original, so a row whose key was edited is found
                // by its stored key and given the new one.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_remote_access_database_id`=" + _current.BcRemoteAccessDatabaseId.ToSql()+ ",`bc_remote_access_database_param_id`=" + _current.BcRemoteAccessDatabaseParamId.ToSql()+ ",`valeur`=" + _current.Valeur.ToSql() + " WHERE `bc_remote_access_database_id` = " + _original.BcRemoteAccessDatabaseId.ToSql() + " AND `bc_remote_access_database_param_id` = " + _original.BcRemoteAccessDatabaseParamId.ToSql();
                // Same capture as the insert branch, so _original matches exactly what the UPDATE
                // wrote.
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
        /// Repeats the setter's Valeur length rule so loaded or restored rows get the same error.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
			if(Valeur != null && Valeur.Length > Math.Min(int.MaxValue, 500))
                AddError("Valeur", string.Format(ErrorResources.ContentToLong, 500));			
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
            Action<List<BcRemoteAccessDatabaseParamValeurRow>> callback,
            RowLoader<BcRemoteAccessDatabaseParamValeurRow> rowLoader = null
        )
        {
		    // With no loader or an empty Select, SelectClause is used; with Distinct, every SELECT
		    // in the text becomes SELECT DISTINCT.
		    string select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole FROM part, so it must begin with " FROM " and use
            // the alias t.
            string sql = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + BcRemoteAccessDatabaseParamValeurRow.TableName);
            WebCommand command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader((result) =>
                {
                    List<BcRemoteAccessDatabaseParamValeurRow> list = new List<BcRemoteAccessDatabaseParamValeurRow>();
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    using (WebReader reader = result.ReadResult())
                    {
                        while (reader.Read())
                        {
                            // The constructor runs Validate on an empty record before the
                            // initializer sets RowState and _current.
                            var row = new BcRemoteAccessDatabaseParamValeurRow 
                                {
                                    RowState = RowState.Inserted,
                                    _current = new BcRemoteAccessDatabaseParamValeurRecord
                                        {
                                            BcRemoteAccessDatabaseId = reader.GetInt32(0),
                                            BcRemoteAccessDatabaseParamId = reader.GetInt32(1),
                                            Valeur = reader.IsDbNull(2) ? null : reader.GetString(2),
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
                            // Copies the loaded key pair, which later UPDATEs use to find this
                            // row.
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
        /// Value record backing the row; its fields map to the SelectClause columns in order, the
        /// first two forming the key.
        /// </summary>
        struct BcRemoteAccessDatabaseParamValeurRecord
        { 
            public int BcRemoteAccessDatabaseId;
            public int BcRemoteAccessDatabaseParamId;
            public string Valeur;
        }
    }
}
