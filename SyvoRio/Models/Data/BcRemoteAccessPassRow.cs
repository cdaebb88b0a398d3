/*
 * Maps one row of the bc_remote_access_pass table to a bindable object, and keeps its column
 * values in a private struct held in _current. LoadAsync builds a SELECT, reads each result row
 * into a new instance marked Inserted and clean, and passes the list to the callback on the UI
 * dispatcher. The property setters mark the row dirty, and BeginEdit, CancelEdit and EndEdit
 * snapshot and restore the struct. SaveAsync sends an INSERT for a Detached row or an UPDATE keyed
 * on the id last read or written, and DeleteAsync removes the row by id.
 */
#pragma warning disable 414, 649
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyvoRio.Models.Data
{
    public class BcRemoteAccessPassRow : Row, IEditableObject
    {
        public const int FieldCount = 5;
        /// <summary>
        /// The column order here fixes the reader indexes 0 to 4 used in LoadAsync, so a column
        /// that is added or moved must also be changed there and in FieldCount.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.bc_remote_access_id,t.date_last,t.date_next,t.id";

        public static void LoadAsync(int bcRemoteAccessId, Action<List<BcRemoteAccessPassRow>> callback)
        {
            var rowLoader = new RowLoader<BcRemoteAccessPassRow> { Sql = " FROM " + TableName + " WHERE bc_remote_access_id = " + bcRemoteAccessId.ToSql() };
            LoadAsync(callback, rowLoader);
        }
		
        /// <summary>
        /// Holds a boxed copy of _current taken by BeginEdit. The record is a value type, so later
        /// setter changes to _current do not reach this copy. Null means no edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private BcRemoteAccessPassRecord _current;
        /// <summary>
        /// The id the row had in the table when it was loaded or last saved. UPDATE matches on this
        /// value, so the Id property itself can be changed and written.
        /// </summary>
        private int _originalId;

        /// <summary>
        /// TableName carries the alias t, which the SelectClause columns and loader filters refer
        /// to. RealTableName is the bare name that INSERT, UPDATE and DELETE use.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
		 
        static BcRemoteAccessPassRow()
        {
            TableName = "bc_remote_access_pass t";
            RealTableName = "bc_remote_access_pass";
        }

        public BcRemoteAccessPassRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, so the first snapshot and dirty flag stay until
            // EndEdit or CancelEdit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (BcRemoteAccessPassRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // An empty property name tells bindings that every property may have changed.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while another save or delete is running returns without invoking the
            // callback.
            if (IsProcessing) return;
            IsProcessing = true;
            var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            // If the read fails, IsProcessing is reset before the exception is rethrown, so
            // RowState, IsDirty and the callback stay untouched.
            cmd.ExecuteNonQuery(result => { try { result.ReadResult(); } catch { IsProcessing = false; throw; } // rows affected ignored
				RowState = RowState.Deleted; IsProcessing = false; IsDirty = false; if (callback != null) callback(); });
        }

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
                RowChanged(this);
        }

        public static void LoadAsync(Action<List<BcRemoteAccessPassRow>> callback, RowLoader<BcRemoteAccessPassRow> rowLoader = null)
        {
	        // An empty loader Select falls back to SelectClause, and Distinct turns the leading
	        // SELECT into SELECT DISTINCT. With no loader the text is SelectClause + " FROM
	        // bc_remote_access_pass t".
	        var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
	        select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // The command does not marshal results to the UI thread, which is why the finished
            // list is posted through the dispatcher below.
            var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result => {
				var reader = result.ReadResult();
                try
                {
					var list = new List<BcRemoteAccessPassRow>();
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
                    {
					// Rows read from the table are marked Inserted, so a later save issues an
					// UPDATE rather than an INSERT. DBNull dates become null.
					var data = new BcRemoteAccessPassRow { RowState = RowState.Inserted, _current = new BcRemoteAccessPassRecord
					{
					   BcId = reader.GetInt32(0),
					   BcRemoteAccessId = reader.GetInt32(1),
					   DateLast = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2),
					   DateNext = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
					   Id = reader.GetInt32(4),
					}, _originalId = reader.GetInt32(4) };
					if (selector != null) selector(reader, data);
					data.Validate();
					// Cleared after the selector and Validate, so values set while loading do not
					// count as edits.
					data.IsDirty = false;
						list.Add(data);
					};
					// If reading throws, the finally block still disposes the reader and the
					// callback is never called.
					Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
				}
                finally
                {
                    if (reader != null)
						reader.Dispose();
                }
			});
        }

        public void SaveAsync(Action callback)
        {
			if (IsProcessing) return;
			// A clean or deleted row completes at once: the callback runs synchronously and the
			// server is not contacted.
			if (!IsDirty) { if (callback != null) callback(); return; };
			if (RowState == RowState.Deleted) { if (callback != null) callback(); return; };
			
			IsProcessing = true;
			var cmd = new WebCommand();
			if (RowState == RowState.Detached)
			{
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`bc_remote_access_id`,`date_last`,`date_next`,`id`) VALUES (" 
					 + _current.BcId.ToSql() + "," 
					 + _current.BcRemoteAccessId.ToSql() + "," 
					 + _current.DateLast.ToSql() + "," 
					 + _current.DateNext.ToSql() + "," 
					 + _current.Id.ToSql() + ");SELECT LAST_INSERT_ID();"
;
				// Assigning Id through the setter marks the row dirty and raises a notification,
				// so IsDirty is cleared afterwards. _originalId takes the returned id so later
				// updates find the row.
				cmd.ExecuteScalar(result => { try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; } _originalId = Id; RowState = RowState.Inserted; IsProcessing = false; IsDirty = false; if (callback != null) callback(); });
			}
			else
			{
				// Captured before sending, so _originalId moves to the id that was written even if
				// Id changes while the command runs. Example: a row loaded with id 10 and then
				// given Id 12 sends an UPDATE that matches id 10 and sets id 12, after which
				// _originalId is 12.
				var newId = _current.Id;
				cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`bc_remote_access_id`=" + _current.BcRemoteAccessId.ToSql() + ",`date_last`=" + _current.DateLast.ToSql() + ",`date_next`=" + _current.DateNext.ToSql() + ",`id`=" + _current.Id.ToSql()  + " WHERE `id` = " + _originalId.ToSql();
				cmd.ExecuteNonQuery(result => { try { result.ReadResult(); } catch { IsProcessing = false; throw; } // rows affected ignored
				 _originalId = newId; RowState = RowState.Inserted; IsProcessing = false; IsDirty = false; if (callback != null) callback(); });
			}
        }
        
        public override void Validate()
        {
            base.Validate();
        }
        
        #region Public Properties

        /// <summary>
        /// Each setter ignores an unchanged value, so rebinding the same value does not mark the
        /// row dirty. Otherwise it stores the value into _current, sets IsDirty, clears that
        /// field's errors and raises a change notification.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                if (_current.BcId == value) return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                 ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int BcRemoteAccessId
        {
            get
            {
                return _current.BcRemoteAccessId;
            }
            set
            {
                if (_current.BcRemoteAccessId == value) return;
                var oldValue = _current.BcRemoteAccessId;
                _current.BcRemoteAccessId = value;
                IsDirty = true;
                 ClearErrors("BcRemoteAccessId");
                OnNotify("BcRemoteAccessId");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateLast
        {
            get
            {
                return _current.DateLast;
            }
            set
            {
                if (_current.DateLast == value) return;
                var oldValue = _current.DateLast;
                _current.DateLast = value;
                IsDirty = true;
                 ClearErrors("DateLast");
                OnNotify("DateLast");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateNext
        {
            get
            {
                return _current.DateNext;
            }
            set
            {
                if (_current.DateNext == value) return;
                var oldValue = _current.DateNext;
                _current.DateNext = value;
                IsDirty = true;
                 ClearErrors("DateNext");
                OnNotify("DateNext");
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
                if (_current.Id == value) return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                 ClearErrors("Id");
                OnNotify("Id");
            }
        }

        #endregion Public Properties

		/// <summary>
		/// A struct, so plain assignment copies every column; BeginEdit and CancelEdit rely on this
		/// to snapshot and restore the row.
		/// </summary>
		private struct BcRemoteAccessPassRecord
		{
			public int BcId;
			public int BcRemoteAccessId;
			public DateTime? DateLast;
			public DateTime? DateNext;
			public int Id;
		}
    }
}
