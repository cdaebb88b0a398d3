/*
 * Wraps one row of the installation_texte table as an editable object. A private struct holds the
 * current values, and a second copy holds the values last loaded or saved, so an UPDATE can still
 * find the stored key. LoadAsync builds a SELECT, runs it through WebCommand, fills rows from the
 * reader and passes the list to the callback on the UI dispatcher. Property setters mark the row
 * dirty and recheck it. SaveAsync sends an INSERT or an UPDATE depending on RowState, and
 * DeleteAsync deletes by key.
 */
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class InstallationTexteRow : Row, System.ComponentModel.IEditableObject
	{
		public InstallationTexteRow()
        {
			// _current is still a default struct here, with Texte null, so the Texte length check
			// cannot add an error.
			Validate();
		}
		public void BeginEdit()
        {
            // Nested BeginEdit calls keep the first snapshot. Storing the struct in an object
            // field boxes a copy, so later setter changes do not alter the backup.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
			OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (InstallationTexteRecord) _backup;
            _backup = null;
			IsDirty = _backupIsDirty;
            // Errors are rebuilt for the restored values, since setters may have added or cleared
            // them during the edit.
            Validate();
    		OnNotify("");
        }

		public void DeleteAsync(System.Action callback)
		{
            // A call made while a command is pending is ignored, and its callback never runs.
            if (IsProcessing) return;
			IsProcessing = true;
			var webCommand = new SyvoRio.Helpers.WebCommand { CommandText = "DELETE FROM "+RealTableName+" WHERE `installation_id` = "+_current.InstallationId.ToSql() };
			
			webCommand.ExecuteNonQuery(result =>
			{
				// On failure only IsProcessing is reset, so the row can be retried; the exception
				// propagates and the callback is skipped.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

        public void EndEdit()
        {
            // Keeps the edited values and drops the snapshot, so the next BeginEdit takes a fresh
            // one.
            _backup = null;
        }
        
        public const int FieldCount = 2;
 
		public const string SelectClause = "SELECT " 
			+ "t.installation_id," 
			+ "t.texte";
	
		private object _backup;
		private bool _backupIsDirty;
		private InstallationTexteRecord _current;
		private InstallationTexteRecord _original;
        /// <summary>
        /// The alias t matches the t. prefixes in SelectClause; write commands use RealTableName,
        /// which has no alias.
        /// </summary>
        public static string TableName = "installation_texte t";
        public static string RealTableName = "installation_texte";

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        public static void LoadAsync(System.Action<System.Collections.Generic.List<InstallationTexteRow>> callback, RowLoader<InstallationTexteRow> rowLoader = null)
        {
            var sSelectClause = (rowLoader == null || rowLoader.Select == "")
                ? SelectClause
                : rowLoader.Select;
                
            sSelectClause = sSelectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT": "SELECT"); 
                
            // A loader's Sql replaces the whole FROM part, so it must start with " FROM ", as the
            // single-id overload does.
            var query = sSelectClause
                + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)
                    ? rowLoader.Sql
                    : " FROM " + TableName)
            ;
			var webCommand = new SyvoRio.Helpers.WebCommand { CommandText = query, IsSynchronizedWithDispatcher = false };
            webCommand.ExecuteReader(result =>
			{
                var list = new System.Collections.Generic.List<InstallationTexteRow>();
				using (var reader = result.ReadResult())
				{
					var loader = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Loaded rows are marked Inserted, so a later SaveAsync sends an UPDATE
						// rather than an INSERT.
						var item = new InstallationTexteRow
						{
							RowState = RowState.Inserted,
							_current = new InstallationTexteRecord
			  					{
					              InstallationId = reader.GetInt32(0), 
					              Texte = reader.IsDbNull(1) ? null : reader.GetString(1)
          						}
          				};
          				if (loader != null) loader(reader, item);
						// OnLoaded assigns through the Texte setter, which sets IsDirty; that flag
						// is cleared just below so the row counts as unchanged.
						item.OnLoaded();
						item.Validate();
						item.IsDirty = false;
						// Struct assignment copies the values, so later edits to _current leave
						// the UPDATE key untouched.
						item._original = item._current;
						list.Add(item);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
		}

		public void SaveAsync(System.Action callback)
        {
            if (IsProcessing) return;
            // Clean or deleted rows skip the server round trip but still get their callback.
            if (!IsDirty)
            {
		        if (callback != null) callback();		        
		    }
	        else if(RowState == RowState.Deleted)
	        {
		        if (callback != null) callback();		    
	        }
            else
            {
				IsProcessing = true;
				var webCommand = new SyvoRio.Helpers.WebCommand();
				// The UPDATE matches on _original.InstallationId, so changing the id still updates
				// the stored row.
				if (RowState == RowState.Detached)
					webCommand.CommandText = "INSERT INTO "+RealTableName+" (`installation_id`,`texte`) VALUES ("
						+ _current.InstallationId.ToSql() +","
						+ _current.Texte.ToSql() +")"
					;
				else
					webCommand.CommandText = "UPDATE "+RealTableName+" SET `installation_id`="
						+ _current.InstallationId.ToSql() +",`texte`="
						+ _current.Texte.ToSql() + " WHERE `installation_id` = "
						+ _original.InstallationId.ToSql()
					;
				
				// Captures a copy of the values being sent, so edits made while the command is
				// pending do not reach _original.
				var saved = _current;
				webCommand.ExecuteNonQuery(result =>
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
			if (Texte != null && Texte.Length > System.Math.Min(2147483647u, uint.MaxValue))
                AddError("Texte", string.Format(ErrorResources.ContentToLong, uint.MaxValue));
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
		public int InstallationId
		{
			get { return _current.InstallationId; } 
	        set
	        {
	            if (_current.InstallationId == value) return;            
	            var oldValue = _current.InstallationId;
	            _current.InstallationId = value;
	            IsDirty = true;            
	            ClearErrors("InstallationId");
	            OnNotify("InstallationId");
	        }
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField=false)]
		public string Texte
		{
			get { return _current.Texte; } 
	        set
	        {
	            // Null and "" count as equal: setting "" when Texte is null returns without
	            // marking the row dirty.
	            if((_current.Texte ?? "") == (value ?? "")) return;
	            if((_current.Texte == "" ? null : _current.Texte) == (value == "" ? null : value)) return;            
	            var oldValue = _current.Texte;
	            _current.Texte = value;
	            IsDirty = true;
	            
                // TexteChanged fires before errors are refreshed and before OnNotify.
                OnTexteChanged(oldValue, value);
	            ClearErrors("Texte");
				if (Texte != null && Texte.Length > System.Math.Min(2147483647u, uint.MaxValue))
	                AddError("Texte", string.Format(ErrorResources.ContentToLong, uint.MaxValue));	            
	            OnNotify("Texte");
	        }
		}
        
		
		public static void LoadAsync(int id, System.Action<InstallationTexteRow> callback)
		{
			var rowLoader = new RowLoader<InstallationTexteRow>();
			rowLoader.Sql = " FROM " + TableName + " WHERE installation_id = "+ id.ToSql();
			// The callback gets null when no row has that id.
			LoadAsync((list) => callback(list.FirstOrDefault()), rowLoader);
		}

        private void OnLoaded()
        {
            // Newlines become <br/> in memory, and a later save writes the converted text back.
            if (Texte.IsNotNull()) Texte = Texte.Replace("\n", "<br/>");
        }

		public System.Action<InstallationTexteRow> TexteChanged { get; set; }
        private void OnTexteChanged(string oldValue, string newValue)
        {
            if (TexteChanged.IsNotNull()) TexteChanged(this);
        }
 
        private struct InstallationTexteRecord
        {
            public int InstallationId;
            public string Texte;
        }
	}
}
