/*
 * Maps one row of the educatrice_tache table, with a string PersonneId and an int TacheId that
 * together form the key, to an editable object that validates itself. Setters change a private
 * struct record, and the IEditableObject methods snapshot and restore it. LoadAsync fetches rows
 * for one person, for persons found through a join on personne, or with a custom loader. SaveAsync
 * inserts or updates, and DeleteAsync removes the row by its current key. IsProcessing keeps these
 * server calls from overlapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.Windows;
// Cette classe modélise la table educatrice_tache
namespace SyvoRio.Models.Data
{ 
    public class EducatriceTacheRow : Row, IEditableObject
    {
        #region Constructors
		public EducatriceTacheRow()
		{
			// A new row starts with a MandatoryField error on PersonneId. TacheId defaults to 0,
			// which no rule rejects.
			Validate();
		}
		#endregion
        #region IEditableObject
    	public void BeginEdit()
    	{
    		// Only the outermost BeginEdit takes a snapshot, and boxing the struct stores an
    		// independent copy.
    		if (_backup != null) return;
    		_backup = _current;
    		_backupIsDirty = IsDirty;
    		OnBeginEdit();
    	}
    	public void CancelEdit()
    	{
    		if (_backup == null)
    			return;
    		_current = (EducatriceTacheRecord)_backup;
    		_backup = null;
			// Restoring the dirty flag with the values keeps a cancelled edit on a clean row from
			// triggering a save.
			IsDirty = _backupIsDirty;
			Validate();
	    	OnNotify("");
    	}
    	public void EndEdit()
    	{
    		_backup = null;
    	}
    	protected override void OnBeginEdit()
    	{
    	}
        #endregion
        #region Fields
		public const int FieldCount = 2;
        [Display(AutoGenerateField = false)]
    	public string PersonneId
    	{
    		get
    		{
    			return _current.PersonneId;
    		}
    		set
    		{
				// Null and "" are treated as equal, so switching between them is ignored.
				if ((_current.PersonneId ?? "") == (value ?? ""))
					return;
				if ((string.IsNullOrEmpty(_current.PersonneId) ? null: _current.PersonneId) == (string.IsNullOrEmpty(value) ? null: value))
					return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value; 
    			IsDirty = true;
    			ClearErrors("PersonneId");
    			if (string.IsNullOrWhiteSpace(this.PersonneId))
    				AddError("PersonneId", ErrorResources.MandatoryField);
    			// Math.Min(int.MaxValue, 255) is 255, so 256 characters produce a ContentToLong
    			// error formatted with 255.
    			if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 255) )
    				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
    		}
    	}
        [Display(AutoGenerateField = false)]
    	public int TacheId
    	{
    		get
    		{
    			return _current.TacheId;
    		}
    		set
    		{
				// TacheId has no rule that adds an error after ClearErrors, so any int is
				// accepted.
				if (_current.TacheId == value)
					return;
				var oldValue = _current.TacheId;
				_current.TacheId = value; 
    			IsDirty = true;
    			ClearErrors("TacheId");
				OnNotify("TacheId");
    		}
    	}
        #endregion
        #region Load and Save
    	public void DeleteAsync(Action callback)
    	{
    		if (IsProcessing)
    			return;
			IsProcessing = true;
    		WebCommand command = new WebCommand() { CommandText = "DELETE FROM " + RealTableName +  " WHERE `personne_id` = " + _current.PersonneId.ToSql() +  " AND `tache_id` = " + _current.TacheId.ToSql() };
    		command.ExecuteNonQuery(result => {
    			// On failure IsProcessing is reset before rethrowing, and callback is skipped.
    			try { result.ReadResult(); } catch { IsProcessing = false; throw; }
    			RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
    			if (callback != null)
    				callback();
    		});
    	}
    	public void SaveAsync(Action callback)
    	{
    		if (IsProcessing)
    			return;
	 		// A clean or deleted row is not sent, but callback still runs.
	 		if (!IsDirty)
	 		{	if (callback != null)
	 				callback();
		 		return; }
			else if(RowState == RowState.Deleted) 
				{if (callback != null)
	 				callback();
		 		return;}				
			IsProcessing = true;
 			WebCommand command = new WebCommand();
    		// A Detached row is inserted. Otherwise the UPDATE matches on the _original key, so a
    		// changed PersonneId or TacheId still finds the stored row.
    		if (RowState == RowState.Detached)
    			command.CommandText = "INSERT INTO " + RealTableName + " (`personne_id`,`tache_id`) VALUES (" + _current.PersonneId.ToSql() +  "," + _current.TacheId.ToSql() +  ")";
    		else
    			command.CommandText = "UPDATE " + RealTableName + " SET `personne_id`="  + _current.PersonneId.ToSql() +  ",`tache_id`="  + _current.TacheId.ToSql() +  " WHERE `personne_id` = " + _original.PersonneId.ToSql() +  " AND `tache_id` = " + _original.TacheId.ToSql() ;
			var saved = _current;
			command.ExecuteNonQuery(result =>
			    {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					// The copy taken before the request becomes _original, and Inserted makes the
					// next save an UPDATE.
					_original = saved;
			        RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
			        if (callback != null)
			            callback();
			    });
    	}
		public static string TableName;
    	public static string RealTableName;
    	static EducatriceTacheRow()
    	{
    		// TableName carries the alias t used by SelectClause and by the join below;
    		// RealTableName is used in INSERT, UPDATE and DELETE.
    		TableName = "educatrice_tache t";
    		RealTableName = "educatrice_tache";
    	}
		public const string SelectClause = "SELECT t.personne_id,t.tache_id";
		public static void LoadAsync(string personne, Action<List<EducatriceTacheRow>> callback)
		{
			var rowLoader = new RowLoader<EducatriceTacheRow> { Sql = " FROM " + TableName +" WHERE personne_id = " + personne.ToSql() };
			LoadAsync(callback, rowLoader);
		}
		public static void LoadAsync(int bc, Action<List<EducatriceTacheRow>> callback)
		{
			// Joins personne on p.id = t.personne_id and keeps only rows whose person has statut
			// 208 and a bc_id equal to bc. The t. prefixes in SelectClause keep the read columns
			// on educatrice_tache.
			var rowLoader = new RowLoader<EducatriceTacheRow> { Sql = " FROM " + TableName +" inner join personne p on p.id = t.personne_id and p.statut = 208 WHERE p.bc_id = " + bc.ToSql() };
			LoadAsync(callback, rowLoader);
		}
        public static void LoadAsync(Action<List<EducatriceTacheRow>> callback, RowLoader<EducatriceTacheRow> rowLoader = null)
        {
			// A non-empty loader Select replaces the default list, but columns 0 and 1 must still
			// be personne_id and tache_id.
			var sql = (rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause);
			sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// The loader's Sql replaces the default " FROM educatrice_tache t", so it must include
			// its own FROM.
			var strSql = sql + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            WebCommand command = new WebCommand { CommandText = strSql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {     	
	    			List<EducatriceTacheRow> list = new List<EducatriceTacheRow>();
             	using (WebReader reader = result.ReadResult())
             	{
					Action<WebReader, EducatriceTacheRow> selector = rowLoader == null ? null : rowLoader.Selector;				
	    			while (reader.Read())
	    			{    			
		    			// The initializer writes _current directly, bypassing the setters, so
		    			// loading neither dirties the row nor adds errors before row.Validate.
		    			EducatriceTacheRow row = new EducatriceTacheRow 
		    				{ 
		    					RowState = RowState.Inserted,
		    					_current = new EducatriceTacheRecord
		    					{
				    				PersonneId = reader.GetString(0), 
				    				TacheId = reader.GetInt32(1) 
		    					}
		    				} ;
		    			if (selector != null)
		    				selector(reader, row);
		    			row.Validate();
		    			// The row is marked clean after the selector runs, and its loaded values
		    			// become the UPDATE key.
		    			row.IsDirty = false;
		    			row._original = row._current;
		    			list.Add(row);
		    		}
             	}
	    		// The list is posted to the UI dispatcher once every row has been read.
	    		Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
    		});           
        }
        #endregion
        #region Overrides
        public override void Validate()
        {
            base.Validate();
    			if (string.IsNullOrWhiteSpace(this.PersonneId))
    				AddError("PersonneId", ErrorResources.MandatoryField);
    			if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 255) )
    				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
        }
		private void OnRowChanged()
		{
		    if (RowChanged != null)
		        RowChanged(this);  
		}
        #endregion
		#region Private
		
            struct EducatriceTacheRecord 
			{ 
				public string PersonneId;
				public int TacheId;
			}
		private object _backup;
		private bool _backupIsDirty;
		private EducatriceTacheRecord _current;
		private EducatriceTacheRecord _original;
        #endregion
    }
}
