/*
 * Maps one row of the rapport_visite_resultat table to an editable, validating object and moves it
 * to and from the database as SQL text sent through WebCommand. The column values live in a
 * private struct: _current holds the edited values, _original the values last loaded or saved, and
 * _backup a copy taken by BeginEdit for CancelEdit. Property setters mark the row dirty, recheck
 * the length and mandatory rules and raise change notifications. LoadAsync builds a SELECT, reads
 * each result row into a new instance and hands the list to the dispatcher. SaveAsync sends an
 * INSERT for detached rows and an UPDATE otherwise, DeleteAsync removes the row by id, and
 * IsProcessing makes a second save or delete a no-op while one is in flight.
 */
namespace SyvoRio.Models.Data
{    
	using System;
	using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
	using SyvoRio.Helpers;

    /// <summary>
    /// Implements IEditableObject through BeginEdit, CancelEdit and EndEdit, so an editor can open
    /// a transaction on the row and roll it back to the snapshot taken when the transaction began.
    /// </summary>
    public class RapportVisiteResultatRow : Row, IEditableObject
    {
		#region Initialization
				
		/// <summary>
		/// Equals the number of columns in SelectClause, so ordinal 13 is the first extra column a
		/// loader appends after them, which is where LoadCalc reads the person name.
		/// </summary>
		public const int FieldCount = 13;
		/// <summary>
		/// The column order here fixes the ordinals 0 to 12 that LoadAsync reads, so adding or
		/// reordering a column means changing both places.
		/// </summary>
		public const string SelectClause = "SELECT t.archived,t.date_rapport,t.date_visite,t.document_id,t.email_id,t.id,t.installation_id,t.mf_id,t.numero_unique,t.personne_id,t.rapport_description,t.rapport_visite_id,t.signature";

        static RapportVisiteResultatRow()
        {
           // TableName carries the alias t, which the default query and the joins in the loaders
           // refer to as t.column. RealTableName has no alias because INSERT, UPDATE and DELETE
           // name the table directly.
           TableName = "rapport_visite_resultat t";
           RealTableName = "rapport_visite_resultat";
        }

        public RapportVisiteResultatRow()
        {
            // Running the checks at once means a new row, whose Id is still null, starts out with
            // the mandatory-field error on Id.
            Validate();
        }
        
        #region Field Change Notification
        
        
        #region Archived
        
		[Display(AutoGenerateField = false)]
        public int? Archived
        {
            get { return _current.Archived; }
            set 
            {               
                // Returning on an equal value keeps a no-op assignment from marking the row dirty
                // or raising a notification.
                if (_current.Archived == value) return;
                var oldValue = _current.Archived;
                _current.Archived = value;
                IsDirty = true;
                // Old errors for the field are cleared before any recheck, so only the errors that
                // apply to the new value remain.
                ClearErrors("Archived");
                OnNotify("Archived");
            }
        }
		#endregion        
        #region DateRapport
        
		[Display(AutoGenerateField = false)]
        public DateTime? DateRapport
        {
            get { return _current.DateRapport; }
            set 
            {               
                if (_current.DateRapport == value) return;
                var oldValue = _current.DateRapport;
                _current.DateRapport = value;
                IsDirty = true;
                ClearErrors("DateRapport");
                OnNotify("DateRapport");
            }
        }
		#endregion        
        #region DateVisite
        
		[Display(AutoGenerateField = false)]
        public DateTime? DateVisite
        {
            get { return _current.DateVisite; }
            set 
            {               
                if (_current.DateVisite == value) return;
                var oldValue = _current.DateVisite;
                _current.DateVisite = value;
                IsDirty = true;
                ClearErrors("DateVisite");
                OnNotify("DateVisite");
            }
        }
		#endregion        
        #region DocumentId
        
		[Display(AutoGenerateField = false)]
        public String DocumentId
        {
            get { return _current.DocumentId; }
            set 
            {               
                // Null and empty compare as equal here, so replacing null with "" counts as no
                // change and leaves IsDirty as it was.
                if ((_current.DocumentId??"") == (value??"")) return;
                if ((_current.DocumentId=="" ? null : _current.DocumentId) == (value=="" ? null : value)) return;
                var oldValue = _current.DocumentId;
                _current.DocumentId = value;
                IsDirty = true;
                ClearErrors("DocumentId");
                // Math.Min(int.MaxValue,255) is 255. A 256-character value is still stored and
                // notified, but the field then carries a ContentToLong error formatted with 255.
                if (this.DocumentId != null && this.DocumentId.Length > Math.Min(int.MaxValue,255)) AddError("DocumentId", String.Format(ErrorResources.ContentToLong,255));
                OnNotify("DocumentId");
            }
        }
		#endregion        
        #region EmailId
        
		[Display(AutoGenerateField = false)]
        public int? EmailId
        {
            get { return _current.EmailId; }
            set 
            {               
                if (_current.EmailId == value) return;
                var oldValue = _current.EmailId;
                _current.EmailId = value;
                IsDirty = true;
                ClearErrors("EmailId");
                OnNotify("EmailId");
            }
        }
		#endregion        
        #region Id
        
		[Display(AutoGenerateField = false)]
        public String Id
        {
            get { return _current.Id; }
            set 
            {               
                if ((_current.Id??"") == (value??"")) return;
                if ((_current.Id=="" ? null : _current.Id) == (value=="" ? null : value)) return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                // Whitespace counts as missing, so "  " gets the mandatory-field error. A
                // 101-character Id instead gets the length error on the next line.
                if (string.IsNullOrWhiteSpace(this.Id)) AddError("Id", ErrorResources.MandatoryField);
                if (this.Id != null && this.Id.Length > Math.Min(int.MaxValue,100)) AddError("Id", String.Format(ErrorResources.ContentToLong,100));
                OnNotify("Id");
            }
        }
		#endregion        
        #region InstallationId
        
		[Display(AutoGenerateField = false)]
        public int? InstallationId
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
		#endregion        
        #region MfId
        
		[Display(AutoGenerateField = false)]
        public String MfId
        {
            get { return _current.MfId; }
            set 
            {               
                if ((_current.MfId??"") == (value??"")) return;
                if ((_current.MfId=="" ? null : _current.MfId) == (value=="" ? null : value)) return;
                var oldValue = _current.MfId;
                _current.MfId = value;
                IsDirty = true;
                ClearErrors("MfId");
                if (this.MfId != null && this.MfId.Length > Math.Min(int.MaxValue,255)) AddError("MfId", String.Format(ErrorResources.ContentToLong,255));
                OnNotify("MfId");
            }
        }
		#endregion        
        #region NumeroUnique
        
		[Display(AutoGenerateField = false)]
        public Int64 NumeroUnique
        {
            get { return _current.NumeroUnique; }
            set 
            {               
                // NumeroUnique is a non-nullable Int64, and SaveAsync overwrites it with the value
                // returned by the insert.
                if (_current.NumeroUnique == value) return;
                var oldValue = _current.NumeroUnique;
                _current.NumeroUnique = value;
                IsDirty = true;
                ClearErrors("NumeroUnique");
                OnNotify("NumeroUnique");
            }
        }
		#endregion        
        #region PersonneId
        
		[Display(AutoGenerateField = false)]
        public String PersonneId
        {
            get { return _current.PersonneId; }
            set 
            {               
                if ((_current.PersonneId??"") == (value??"")) return;
                if ((_current.PersonneId=="" ? null : _current.PersonneId) == (value=="" ? null : value)) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue,255)) AddError("PersonneId", String.Format(ErrorResources.ContentToLong,255));
                OnNotify("PersonneId");
            }
        }
		#endregion        
        #region RapportDescription
        
		[Display(AutoGenerateField = false)]
        public String RapportDescription
        {
            get { return _current.RapportDescription; }
            set 
            {               
                if ((_current.RapportDescription??"") == (value??"")) return;
                if ((_current.RapportDescription=="" ? null : _current.RapportDescription) == (value=="" ? null : value)) return;
                var oldValue = _current.RapportDescription;
                _current.RapportDescription = value;
                IsDirty = true;
                ClearErrors("RapportDescription");
                if (this.RapportDescription != null && this.RapportDescription.Length > Math.Min(int.MaxValue,100)) AddError("RapportDescription", String.Format(ErrorResources.ContentToLong,100));
                OnNotify("RapportDescription");
            }
        }
		#endregion        
        #region RapportVisiteId
        
		[Display(AutoGenerateField = false)]
        public int? RapportVisiteId
        {
            get { return _current.RapportVisiteId; }
            set 
            {               
                if (_current.RapportVisiteId == value) return;
                var oldValue = _current.RapportVisiteId;
                _current.RapportVisiteId = value;
                IsDirty = true;
                ClearErrors("RapportVisiteId");
                OnNotify("RapportVisiteId");
            }
        }
		#endregion        
        #region Signature
        
		[Display(AutoGenerateField = false)]
        public String Signature
        {
            get { return _current.Signature; }
            set 
            {               
                if ((_current.Signature??"") == (value??"")) return;
                if ((_current.Signature=="" ? null : _current.Signature) == (value=="" ? null : value)) return;
                var oldValue = _current.Signature;
                _current.Signature = value;
                IsDirty = true;
                ClearErrors("Signature");
                // Signature allows up to 65535 characters, far more than the 100 or 255 allowed
                // for the other text fields.
                if (this.Signature != null && this.Signature.Length > Math.Min(int.MaxValue,65535)) AddError("Signature", String.Format(ErrorResources.ContentToLong,65535));
                OnNotify("Signature");
            }
        }
		#endregion        
        #endregion
        
        public static string TableName;
        public static string RealTableName;

        /// <summary>
        /// A second BeginEdit is ignored while a snapshot exists. Because the record is a struct,
        /// assigning it to the object field boxes a copy, so later edits to _current leave the
        /// snapshot untouched.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {        
            if (_backup == null) return;
            // Unboxes the snapshot back into _current and restores the dirty flag as it was when
            // editing began.
            _current = (RapportVisiteResultatRecord)_backup;
            _backup = null;
            this.IsDirty = this._backupIsDirty;
            // The setters left errors that match the edited values, so the checks run again on the
            // restored ones.
            Validate();
            // Notifies with an empty property name instead of one name per field, since any field
            // may have changed.
            OnNotify("");
        }

        // Deletes this row from the database.        
        public void DeleteAsync(Action callback)
        {
			
            // A call made while another save or delete is running returns without running the
            // callback.
            if (IsProcessing) return;
            IsProcessing = true;

            // The key is taken from _current.Id, the edited value, whereas an update locates the
            // row through _original.Id.
            var command = new WebCommand ()
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
                
            command.ExecuteNonQuery(result =>
            {
            	// If reading the result fails, IsProcessing is reset so the row can be retried,
            	// and the exception is rethrown with RowState and IsDirty unchanged.
            	try { result.ReadResult(); } catch { IsProcessing = false; throw; } 
	            // Once the row is marked Deleted, a later SaveAsync only runs its callback and
	            // sends nothing.
	            RowState = RowState.Deleted;
	            IsProcessing = false;
	            IsDirty = false;
                if (callback != null) callback();
            });
        }

        public void EndEdit()
        {
            // Keeps the edits and the dirty flag, and drops the snapshot so the next BeginEdit
            // takes a fresh one.
            _backup = null;
        }

        /// <summary>
        /// Hook called at the end of BeginEdit. It does nothing for this row type.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            // Raises RowChanged only when a handler is attached.
            if (RowChanged != null) RowChanged(this);
        }


        // Loads a set of Rows from the database.
		public static void LoadAsync(Action<List<RapportVisiteResultatRow>> callback, RowLoader<RapportVisiteResultatRow> rowLoader = null)
        {
			string select;
			string cmdText;
			WebCommand cmd;
			
            // An empty Select on the loader falls back to SelectClause.
            select = rowLoader == null || rowLoader.Select=="" ? SelectClause : rowLoader.Select;
            // Replace acts on every occurrence of SELECT in the text. With Distinct set, "SELECT
            // t.archived,..." becomes "SELECT DISTINCT t.archived,...".
            select = select.Replace("SELECT", rowLoader!= null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole FROM part, so it must begin with any extra columns
            // or with FROM itself, as the two loaders below do with ", concat(...) FROM ...".
            cmdText = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // The reader callback is not tied to the dispatcher here, which is why the finished
            // list is handed over with Dispatcher.BeginInvoke further down.
            cmd = new WebCommand {CommandText = cmdText, IsSynchronizedWithDispatcher = false};
            cmd.ExecuteReader(result =>
            {
                var list = new List<RapportVisiteResultatRow>();
                using(var r = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
						var row = new RapportVisiteResultatRow(); 
						// Loaded rows are marked Inserted, meaning they already exist in the
						// table, so SaveAsync will issue an UPDATE rather than an INSERT for them.
						row.RowState = RowState.Inserted;
				        // The record is assigned as a whole, bypassing the setters, so reading
				        // raises no per-field notifications. Id and NumeroUnique are read without
				        // a null check.
				        row._current = new RapportVisiteResultatRecord
				        {
				            Archived = r.IsDbNull(0) ? default(int?) : r.GetInt32(0),
				            DateRapport = r.IsDbNull(1) ? default(DateTime?) : r.GetDateTime(1),
				            DateVisite = r.IsDbNull(2) ? default(DateTime?) : r.GetDateTime(2),
				            DocumentId = r.IsDbNull(3) ? null : r.GetString(3),
				            EmailId = r.IsDbNull(4) ? default(int?) : r.GetInt32(4),
				            Id = r.GetString(5),
				            InstallationId = r.IsDbNull(6) ? default(int?) : r.GetInt32(6),
				            MfId = r.IsDbNull(7) ? null : r.GetString(7),
				            NumeroUnique = r.GetInt64(8),
				            PersonneId = r.IsDbNull(9) ? null : r.GetString(9),
				            RapportDescription = r.IsDbNull(10) ? null : r.GetString(10),
				            RapportVisiteId = r.IsDbNull(11) ? default(int?) : r.GetInt32(11),
				            Signature = r.IsDbNull(12) ? null : r.GetString(12)
						};
					    // The loader's selector receives the same reader and row, letting it read
					    // the extra columns that follow ordinal 12.
					    if (selector != null)
                            selector(r, row);

						row.Validate();
						// A freshly loaded row starts clean, and its values become _original, the
						// baseline whose Id is used as the key of the next UPDATE.
						row.IsDirty = false;
						row._original = row._current;
                        list.Add(row);
                    }
                }
                // The callback runs later on the UI dispatcher with every row read. When the query
                // returns nothing, it receives an empty list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }



        // Save this instance of Row to the database.
        public void SaveAsync(Action callback)
        {
            // A call made while a command is in flight returns without running the callback.
            if (IsProcessing) return;

            // A clean row needs no SQL, so the callback runs at once.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
            
            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;
            var cmd = new WebCommand();
            // A Detached row has never been stored, so it is inserted. LAST_INSERT_ID is appended
            // so the same command returns the value the database generated.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`archived`,`date_rapport`,`date_visite`,`document_id`,`email_id`,`id`,`installation_id`,`mf_id`,`numero_unique`,`personne_id`,`rapport_description`,`rapport_visite_id`,`signature`) VALUES ("
                    + _current.Archived.ToSql() + "," + _current.DateRapport.ToSql() + "," + _current.DateVisite.ToSql() + "," + _current.DocumentId.ToSql() + "," + _current.EmailId.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.MfId.ToSql() + "," + _current.NumeroUnique.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RapportDescription.ToSql() + "," + _current.RapportVisiteId.ToSql() + "," + _current.Signature.ToSql() + ");SELECT LAST_INSERT_ID();";
                               	// The record is a struct, so saved holds the values as they were
                               	// sent, and edits made while the command is waiting do not reach
                               	// _original.
                               	var saved = _current;
                               	cmd.ExecuteScalar(
                               	    result =>
                               	    {
                               	        // Setting NumeroUnique through the property marks the row
                               	        // dirty, and that flag is cleared again a few lines later.
                               	        // The result goes through Convert.ToInt32 before widening
                               	        // to Int64.
                               	        try { NumeroUnique = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                               	        _original = saved;
                               	        // From now on the row counts as stored, so its next save
                               	        // becomes an UPDATE.
                               	        RowState = RowState.Inserted;
                               	        IsProcessing = false;
                               	        IsDirty = false;
                               	        if (callback != null) callback();
                               	    });
            }
            else
            {
                // Every column is written and the row is found by its previous key. For example,
                // changing Id from "A" to "B" sends SET `id`='B' ... WHERE `id`='A'.
                cmd.CommandText = "UPDATE " + RealTableName + " SET `archived`=" + _current.Archived.ToSql() + ",`date_rapport`=" + _current.DateRapport.ToSql() + ",`date_visite`=" + _current.DateVisite.ToSql() + ",`document_id`=" + _current.DocumentId.ToSql() + ",`email_id`=" + _current.EmailId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`numero_unique`=" + _current.NumeroUnique.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`rapport_description`=" + _current.RapportDescription.ToSql() + ",`rapport_visite_id`=" + _current.RapportVisiteId.ToSql() + ",`signature`=" + _current.Signature.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                                var saved = _current;
                                cmd.ExecuteNonQuery(
                                    result =>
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

        /// <summary>
        /// Repeats the per-field checks of the setters over all fields at once. Only Id is
        /// mandatory; null text fields pass, and numeric and date fields are not checked here.
        /// </summary>
        public override void Validate() 
        {
            base.Validate();            
            if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue,255)) AddError("DocumentId",String.Format(ErrorResources.ContentToLong,255));
            if (string.IsNullOrWhiteSpace(Id)) AddError("Id", ErrorResources.MandatoryField);
            if (Id != null && Id.Length > Math.Min(int.MaxValue,100)) AddError("Id",String.Format(ErrorResources.ContentToLong,100));
            if (MfId != null && MfId.Length > Math.Min(int.MaxValue,255)) AddError("MfId",String.Format(ErrorResources.ContentToLong,255));
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue,255)) AddError("PersonneId",String.Format(ErrorResources.ContentToLong,255));
            if (RapportDescription != null && RapportDescription.Length > Math.Min(int.MaxValue,100)) AddError("RapportDescription",String.Format(ErrorResources.ContentToLong,100));
            if (Signature != null && Signature.Length > Math.Min(int.MaxValue,65535)) AddError("Signature",String.Format(ErrorResources.ContentToLong,65535));
        }
		
				
		/// <summary>
		/// Being a struct, every assignment of this record copies all its fields, which is what
		/// lets _original and _backup hold independent snapshots. NomPrenom is not a table column
		/// and appears in neither INSERT nor UPDATE.
		/// </summary>
		private struct RapportVisiteResultatRecord
		{		
		    public int? Archived;
		    public DateTime? DateRapport;
		    public DateTime? DateVisite;
		    public String DocumentId;
		    public int? EmailId;
		    public String Id;
		    public int? InstallationId;
		    public String MfId;
		    public Int64 NumeroUnique;
		    public String PersonneId;
		    public String RapportDescription;
		    public int? RapportVisiteId;
		    public String Signature;
            public String NomPrenom;
        }
		#endregion
		
		#region Data
		
			/// <summary>
			/// Holds the boxed snapshot taken by BeginEdit, or null when no edit is open.
			/// </summary>
			private object _backup;
			/// <summary>
			/// The dirty flag as it was when BeginEdit ran, restored by CancelEdit.
			/// </summary>
			private bool _backupIsDirty;
			private RapportVisiteResultatRecord _current;	
			/// <summary>
			/// The values last loaded or saved. Its Id is the WHERE key of the UPDATE.
			/// </summary>
			private RapportVisiteResultatRecord _original;
        #endregion		

		#region Loaders
		/// <summary>
		/// Loads the rows whose mf_id equals mf. The left outer join keeps rows that have no
		/// matching personne, and IFNULL turns a missing name into "", so such a row gets " " as
		/// its name.
		/// </summary>
		public static void LoadAsync(string mf, Action<List<RapportVisiteResultatRow>> callback)
        {
            var rowLoader = new RowLoader<RapportVisiteResultatRow>()
                                {Sql = ", concat(IFNULL(p.nom,''), ' ',IFNULL(p.prenom,'')) FROM " + TableName + " left outer join personne p on p.id = t.personne_id WHERE t.mf_id = " + mf.ToSql(), Selector = LoadCalc};
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Does the same as the loader above, but filters on installation_id instead of mf_id.
        /// </summary>
        public static void LoadInstallationAsync(int installationId, Action<List<RapportVisiteResultatRow>> callback)
        {
            var rowLoader = new RowLoader<RapportVisiteResultatRow>()
                                {Sql = ", concat(IFNULL(p.nom,''), ' ',IFNULL(p.prenom,'')) FROM " + TableName + " left outer join personne p on p.id = t.personne_id WHERE t.installation_id = " + installationId.ToSql(), Selector = LoadCalc};
            LoadAsync(callback, rowLoader);
        }
		private static void LoadCalc(WebReader r, RapportVisiteResultatRow row)
        {
            // Reads the concatenated name at ordinal FieldCount, i.e. 13, just after the table
            // columns, passing "" as the fallback argument.
            row.NomPrenom = r.GetString(FieldCount, "");
        }

		/// <summary>
		/// A display value filled in by the loaders. Its setter neither marks the row dirty nor
		/// validates, and it is never written back to the table.
		/// </summary>
		public string NomPrenom
        {
            get { return _current.NomPrenom; }
            set 
            {               
                if (_current.NomPrenom == value) return;
                _current.NomPrenom = value;
                OnNotify("NomPrenom");
            }
        }
		#endregion		
	}	
}
