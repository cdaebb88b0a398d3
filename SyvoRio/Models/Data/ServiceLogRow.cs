/*
 * Maps rows of the service_log table to an editable, validated object that reads, inserts, updates
 * and deletes them by sending SQL text through WebCommand asynchronously. The field values live in
 * a ServiceLogRecord struct kept in two copies: _current, which receives edits, and _original,
 * which holds the last loaded or saved state and supplies the Id that UPDATE matches on. The
 * IEditableObject methods snapshot _current into _backup so an edit can be rolled back. Save and
 * delete are guarded by IsProcessing, and they clear IsDirty only after the server result has been
 * read without error.
 */
using System; 
using System.Collections.Generic;
using System.ComponentModel; 
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class ServiceLogRow : Row, IEditableObject
    {
		/// <summary>
		/// Matches the seven columns in SelectClause, whose order fixes the reader ordinals 0 to 6
		/// used in LoadAsync.
		/// </summary>
		public const int FieldCount = 7;        
		public const string SelectClause = "SELECT t.bc_id,t.date,t.id,t.message,t.public_key,t.serveur,t.service_log_message_id";
        /// <summary>
        /// Returns early when a snapshot already exists, so a repeated BeginEdit keeps the first
        /// one. Assigning the struct to an object field boxes a copy, so later edits to _current do
        /// not reach _backup.
        /// </summary>
        public void BeginEdit() { if (_backup != null) return; _backup = _current; _backupIsDirty = IsDirty; OnBeginEdit(); }
        public void CancelEdit() 
        { 
			// Restores the snapshot's values and dirty flag, then re-runs Validate so the error
			// state matches the restored values, and notifies with an empty name because any field
			// may have changed.
			if (_backup == null) return; _current = (ServiceLogRecord)_backup; _backup = null; IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}
        public void DeleteAsync(Action callback)
		{
			// A call made while another request is running is dropped, and its callback is never
			// invoked.
			if (IsProcessing) return; 	IsProcessing = true;
			var wc = new WebCommand 
			{ CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			wc.ExecuteNonQuery((result) => 
			{
				// If reading the result throws, IsProcessing is reset before rethrowing, and
				// RowState and the callback are left untouched. On success, RowState becomes
				// Deleted, which makes a later SaveAsync a no-op.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; } RowState = RowState.Deleted; IsProcessing = false; IsDirty = false;
				if (callback != null) callback();
			});
		}
        /// <summary>
        /// Keeps the edits and discards the snapshot, and IsDirty stays as it is.
        /// </summary>
        public void EndEdit() { _backup = null; }
        protected override void OnBeginEdit() { }
        private void OnRowChanged() { if (RowChanged != null) RowChanged(this); }
		public static void LoadAsync(Action<List<ServiceLogRow>> callback, RowLoader<ServiceLogRow> rowLoader = null)
		{
			// A custom Select is used only when it is non-empty. When Distinct is set, every
			// "SELECT" in the text is rewritten, for example "SELECT t.bc_id,..." becomes "SELECT
			// DISTINCT t.bc_id,...".
			var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT" );
			// A non-empty Sql replaces the whole FROM part. The default " FROM service_log t"
			// supplies the alias t that the column list refers to.
			var query = select + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			var wc = new WebCommand { CommandText = query, IsSynchronizedWithDispatcher = false };
			wc.ExecuteReader((result) =>
			{
				using (var reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					var list = new List<ServiceLogRow>();
					while (reader.Read()) 
					{
						// Inserted marks a row that already exists in the table, so SaveAsync will
						// send an UPDATE rather than an INSERT.
						var row = new ServiceLogRow { RowState = RowState.Inserted };
						// Columns are read by position, so a custom Select must keep these seven
						// columns first and in this order. Id is read without a null check.
						row._current = new ServiceLogRecord
                        { 
                            BcId = reader.IsDbNull(0) ? (System.Nullable<int>)null : reader.GetInt32(0), 
                            Date = reader.IsDbNull(1) ? (System.Nullable<DateTime>)null : reader.GetDateTime(1), 
                            Id = reader.GetInt32(2), 
                            Message = reader.IsDbNull(3) ? null : reader.GetString(3), 
                            PublicKey = reader.IsDbNull(4) ? null : reader.GetString(4), 
                            Serveur = reader.IsDbNull(5) ? null : reader.GetString(5), 
                            ServiceLogMessageId = reader.IsDbNull(6) ? (System.Nullable<int>)null : reader.GetInt32(6)
                        };
						// The selector can read extra columns past ordinal 6 into the row.
						if (selector != null) selector(reader, row);
						// Copying into _original makes the loaded Id the key for a later UPDATE,
						// and the row starts out not dirty.
						row.Validate(); row.IsDirty = false; row._original = row._current; list.Add(row); 
					}
					// The list is handed back on the UI dispatcher, including when it is empty.
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}                			
			});
		}
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // A clean or deleted row gets its callback at once and no SQL is sent.
            if (!IsDirty) { if (callback != null) callback(); return; }
            if (RowState == RowState.Deleted) { if (callback != null) callback(); return; }
            IsProcessing = true;
            var wc = new WebCommand();
            // Detached marks a row that has never been stored, so it is inserted.
            if (RowState == RowState.Detached)
            { 
                // The id column is sent with its current value, and LAST_INSERT_ID() then returns
                // the id the server assigned. The Id setter marks the row dirty, and the success
                // path clears that again.
                wc.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date`,`id`,`message`,`public_key`,`serveur`,`service_log_message_id`) VALUES (" + (_current.BcId).ToSql() + "," + (_current.Date).ToSql() + "," + (_current.Id).ToSql() + "," + (_current.Message).ToSql() + "," + (_current.PublicKey).ToSql() + "," + (_current.Serveur).ToSql() + "," + (_current.ServiceLogMessageId).ToSql() + ");SELECT LAST_INSERT_ID();";
                wc.ExecuteScalar((result) =>
                {
                    // Id is set before _original is copied, so _original holds the server's id.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; } _original = _current; RowState = RowState.Inserted; IsProcessing = false; IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // Matching on _original.Id means that if Id was changed, the stored key is
                // rewritten from the old value to the new one.
                wc.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + (_current.BcId).ToSql() + ",`date`=" + (_current.Date).ToSql() + ",`id`=" + (_current.Id).ToSql() + ",`message`=" + (_current.Message).ToSql() + ",`public_key`=" + (_current.PublicKey).ToSql() + ",`serveur`=" + (_current.Serveur).ToSql() + ",`service_log_message_id`=" + (_current.ServiceLogMessageId).ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
                // Captures the values sent, so _original records what the server actually received
                // even if _current is edited during the round trip.
                var saved = _current;
                wc.ExecuteNonQuery((result) =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; } _original = saved; RowState = RowState.Inserted; IsProcessing = false; IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }
        public override void Validate() 
        { 
            base.Validate(); 
			// Math.Min only yields the limit here. For example, a Message of 2001 characters gets
			// the ContentToLong error formatted with 2000.
			if (Message != null && Message.Length > Math.Min(Int32.MaxValue, 2000)) AddError("Message", String.Format(ErrorResources.ContentToLong, 2000));
			if (PublicKey != null && PublicKey.Length > Math.Min(Int32.MaxValue, 255)) AddError("PublicKey", String.Format(ErrorResources.ContentToLong, 255));
			if (Serveur != null && Serveur.Length > Math.Min(Int32.MaxValue, 255)) AddError("Serveur", String.Format(ErrorResources.ContentToLong, 255));
		}

		[Display(AutoGenerateField = false)]                
		public Nullable<int> BcId
        {
            get { return _current.BcId; }
            set
            {
				// Nullable equality treats null and null as equal, so setting null again does not
				// mark the row dirty.
				if (_current.BcId == value) return; _current.BcId = value; IsDirty = true; ClearErrors("BcId"); OnNotify("BcId");
            }
        }

		[Display(AutoGenerateField = false)]                
		public Nullable<DateTime> Date
        {
            get { return _current.Date; }
            set
            {
				if (_current.Date == value) return; _current.Date = value; IsDirty = true; ClearErrors("Date"); OnNotify("Date");
            }
        }

		[Display(AutoGenerateField = false)]                
		public int Id
        {
            get { return _current.Id; }
            set
            {
				if (_current.Id == value) return; _current.Id = value; IsDirty = true; ClearErrors("Id"); OnNotify("Id");
            }
        }

		[Display(AutoGenerateField = false)]                
		public String Message
        {
            get { return _current.Message; }
            set
            {
				// null and "" count as the same value, so changing between them sends no
				// notification and leaves IsDirty unchanged. Only this field's length is checked
				// again, not the whole row.
				if ((_current.Message ?? "") == (value ?? "")) return; if ((_current.Message == "" ? (String)null : _current.Message) == (value == "" ? (String)null : value)) return; _current.Message = value; IsDirty = true; ClearErrors("Message");
				if (Message != null && Message.Length > Math.Min(Int32.MaxValue, 2000)) AddError("Message", String.Format(ErrorResources.ContentToLong, 2000));
				OnNotify("Message");
            }
        }

		[Display(AutoGenerateField = false)]                
		public String PublicKey
        {
            get { return _current.PublicKey; }
            set
            {
				if ((_current.PublicKey ?? "") == (value ?? "")) return; if ((_current.PublicKey == "" ? (String)null : _current.PublicKey) == (value == "" ? (String)null : value)) return; _current.PublicKey = value; IsDirty = true; ClearErrors("PublicKey");
				if (PublicKey != null && PublicKey.Length > Math.Min(Int32.MaxValue, 255)) AddError("PublicKey", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PublicKey");
            }
        }

		[Display(AutoGenerateField = false)]                
		public String Serveur
        {
            get { return _current.Serveur; }
            set
            {
				if ((_current.Serveur ?? "") == (value ?? "")) return; if ((_current.Serveur == "" ? (String)null : _current.Serveur) == (value == "" ? (String)null : value)) return; _current.Serveur = value; IsDirty = true; ClearErrors("Serveur");
				if (Serveur != null && Serveur.Length > Math.Min(Int32.MaxValue, 255)) AddError("Serveur", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Serveur");
            }
        }

		[Display(AutoGenerateField = false)]                
		public Nullable<int> ServiceLogMessageId
        {
            get { return _current.ServiceLogMessageId; }
            set
            {
				if (_current.ServiceLogMessageId == value) return; _current.ServiceLogMessageId = value; IsDirty = true; ClearErrors("ServiceLogMessageId"); OnNotify("ServiceLogMessageId");
            }
        }


		public static void LoadAsync(String public_key, String serveur, Action<List<ServiceLogRow>> callback)
		{
			// Both values pass through ToSql. The query returns at most the 30 newest rows by date
			// for that key and server.
			var rowLoader = new RowLoader<ServiceLogRow>() { Sql = " FROM " + TableName + " WHERE t.public_key = " + public_key.ToSql() + " and t.serveur = " + serveur.ToSql() + " ORDER BY DATE DESC LIMIT 0, 30 " };
			LoadAsync(callback, rowLoader);
		}

		
			
		object _backup;
		bool _backupIsDirty;
		ServiceLogRecord _current;
		ServiceLogRecord _original;
		/// <summary>
		/// Because this is a struct, each assignment between _current, _original and _backup copies
		/// the values.
		/// </summary>
		struct ServiceLogRecord
        {
			public Nullable<int> BcId;
			public Nullable<DateTime> Date;
			public int Id;
			public String Message;
			public String PublicKey;
			public String Serveur;
			public Nullable<int> ServiceLogMessageId;
		}
		
		public static String TableName;
		public static String RealTableName;
		/// <summary>
		/// TableName carries the alias t for SELECT, while RealTableName has no alias and is used
		/// by INSERT, UPDATE and DELETE.
		/// </summary>
		static ServiceLogRow()
		{
			TableName = "service_log t";
			RealTableName = "service_log";			
		}

		/// <summary>
		/// Validate runs at construction so a new row starts with an error state that matches its
		/// empty fields.
		/// </summary>
		public ServiceLogRow() { Validate(); }
	}
}
