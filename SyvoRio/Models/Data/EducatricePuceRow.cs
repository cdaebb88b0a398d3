/*
 * Maps one row of the educatrice_puce table, made of three string columns with personne_id and
 * puce_id as the key, to an editable object that validates itself. Setters write into a private
 * struct record, mark the row dirty and rebuild that field's errors. BeginEdit, CancelEdit and
 * EndEdit snapshot and restore that record. LoadAsync builds rows from a SELECT. SaveAsync sends
 * an INSERT for a Detached row and otherwise an UPDATE keyed on the last saved values, and
 * DeleteAsync removes the row by its current key. IsProcessing blocks a second save or delete
 * while one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.Windows;
// Cette classe modélise la table educatrice_puce
namespace SyvoRio.Models.Data
{ 
    public class EducatricePuceRow : Row, IEditableObject
    {
        #region Constructors
		public EducatricePuceRow()
		{
			// Validation runs at once, so a new row with empty PersonneId and PuceId already
			// carries their MandatoryField errors until values are set.
			Validate();
		}
		#endregion
        #region IEditableObject
    	public void BeginEdit()
    	{
    		// A second BeginEdit keeps the first snapshot, so CancelEdit returns to the state
    		// before the outermost edit. Storing the struct in an object boxes a copy that later
    		// setter calls leave unchanged.
    		if (_backup != null) return;
    		_backup = _current;
    		_backupIsDirty = IsDirty;
    		OnBeginEdit();
    	}
    	public void CancelEdit()
    	{
    		if (_backup == null)
    			return;
    		_current = (EducatricePuceRecord)_backup;
    		_backup = null;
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
		public const int FieldCount = 3;
        [Display(AutoGenerateField = false)]
    	public string Description
    	{
    		get
    		{
    			return _current.Description;
    		}
    		set
    		{
				// Null and empty compare equal here, so setting "" on a null Description returns
				// early without marking the row dirty or notifying.
				if ((_current.Description ?? "") == (value ?? ""))
					return;
				if ((string.IsNullOrEmpty(_current.Description) ? null: _current.Description) == (string.IsNullOrEmpty(value) ? null: value))
					return;
				var oldValue = _current.Description;
				_current.Description = value; 
    			IsDirty = true;
    			ClearErrors("Description");
    			// Math.Min(int.MaxValue, 45) is 45, so a 46-character Description gets a
    			// ContentToLong error formatted with 45, but the value is still stored.
    			if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 45) )
    				AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
				OnNotify("Description");
    		}
    	}
        [Display(AutoGenerateField = false)]
    	public string PersonneId
    	{
    		get
    		{
    			return _current.PersonneId;
    		}
    		set
    		{
				if ((_current.PersonneId ?? "") == (value ?? ""))
					return;
				if ((string.IsNullOrEmpty(_current.PersonneId) ? null: _current.PersonneId) == (string.IsNullOrEmpty(value) ? null: value))
					return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value; 
    			IsDirty = true;
    			ClearErrors("PersonneId");
    			// Whitespace-only values count as missing, so "  " gets MandatoryField; it is
    			// under 255 characters, so no length error is added.
    			if (string.IsNullOrWhiteSpace(this.PersonneId))
    				AddError("PersonneId", ErrorResources.MandatoryField);
    			if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 255) )
    				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
    		}
    	}
        [Display(AutoGenerateField = false)]
    	public string PuceId
    	{
    		get
    		{
    			return _current.PuceId;
    		}
    		set
    		{
				if ((_current.PuceId ?? "") == (value ?? ""))
					return;
				if ((string.IsNullOrEmpty(_current.PuceId) ? null: _current.PuceId) == (string.IsNullOrEmpty(value) ? null: value))
					return;
				var oldValue = _current.PuceId;
				_current.PuceId = value; 
    			IsDirty = true;
    			ClearErrors("PuceId");
    			if (string.IsNullOrWhiteSpace(this.PuceId))
    				AddError("PuceId", ErrorResources.MandatoryField);
    			if (this.PuceId != null && this.PuceId.Length > Math.Min(int.MaxValue, 20) )
    				AddError("PuceId", String.Format(ErrorResources.ContentToLong, 20));
				OnNotify("PuceId");
    		}
    	}
        #endregion
        #region Load and Save
    	public void DeleteAsync(Action callback)
    	{
    		if (IsProcessing)
    			return;
			IsProcessing = true;
    		// The row is matched by its current PersonneId and PuceId, each passed through ToSql,
    		// not by the last saved key that SaveAsync uses.
    		WebCommand command = new WebCommand() { CommandText = "DELETE FROM " + RealTableName +  " WHERE `personne_id` = " + _current.PersonneId.ToSql() +  " AND `puce_id` = " + _current.PuceId.ToSql() };
    		command.ExecuteNonQuery(result => {
    			// If reading the result throws, IsProcessing is reset before rethrowing, so later
    			// calls are not blocked; the state changes and callback below are skipped.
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
	 		// A clean row, or one already deleted, needs no server call, but callback is still
	 		// invoked so a caller waiting on it can continue.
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
    		// A Detached row is inserted. Any other state updates the stored row whose key matches
    		// _original, so a changed PersonneId or PuceId still finds the row by its old values.
    		if (RowState == RowState.Detached)
    			command.CommandText = "INSERT INTO " + RealTableName + " (`description`,`personne_id`,`puce_id`) VALUES (" + _current.Description.ToSql() +  "," + _current.PersonneId.ToSql() +  "," + _current.PuceId.ToSql() +  ")";
    		else
    			command.CommandText = "UPDATE " + RealTableName + " SET `description`="  + _current.Description.ToSql() +  ",`personne_id`="  + _current.PersonneId.ToSql() +  ",`puce_id`="  + _current.PuceId.ToSql() +  " WHERE `personne_id` = " + _original.PersonneId.ToSql() +  " AND `puce_id` = " + _original.PuceId.ToSql() ;
			// The struct is copied before the request, so _original becomes exactly the values
			// that were sent, even if setters change _current while the call is pending.
			var saved = _current;
			command.ExecuteNonQuery(result =>
			    {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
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
    	static EducatricePuceRow()
    	{
    		// TableName carries the alias t that SelectClause and the load FROM clauses rely on.
    		// RealTableName is the bare name used in INSERT, UPDATE and DELETE.
    		TableName = "educatrice_puce t";
    		RealTableName = "educatrice_puce";
    	}
		/// <summary>
		/// Rows are read by position (0 description, 1 personne_id, 2 puce_id), so a replacement
		/// select list must start with these three columns in this order.
		/// </summary>
		public const string SelectClause = "SELECT t.description,t.personne_id,t.puce_id";
		public static void LoadAsync(string personne, Action<List<EducatricePuceRow>> callback)
		{
			var rowLoader = new RowLoader<EducatricePuceRow> { Sql = " FROM " + TableName +" WHERE personne_id = " + personne.ToSql() };
			LoadAsync(callback, rowLoader);
		}
        public static void LoadAsync(Action<List<EducatricePuceRow>> callback, RowLoader<EducatricePuceRow> rowLoader = null)
        {
			var sql = (rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause);
			sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// The loader's Sql replaces the whole FROM part, so it must supply its own FROM, as
			// the personne overload does.
			var strSql = sql + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            WebCommand command = new WebCommand { CommandText = strSql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {     	
	    			List<EducatricePuceRow> list = new List<EducatricePuceRow>();
             	using (WebReader reader = result.ReadResult())
             	{
					Action<WebReader, EducatricePuceRow> selector = rowLoader == null ? null : rowLoader.Selector;				
	    			while (reader.Read())
	    			{    			
		    			// The initializer runs after the constructor's Validate and writes
		    			// _current directly, bypassing the setters, so these values neither mark
		    			// the row dirty nor produce field errors.
		    			EducatricePuceRow row = new EducatricePuceRow 
		    				{ 
		    					RowState = RowState.Inserted,
		    					_current = new EducatricePuceRecord
		    					{
				    				Description = reader.IsDbNull(0) ? null : reader.GetString(0), 
				    				PersonneId = reader.GetString(1), 
				    				PuceId = reader.GetString(2) 
		    					}
		    				} ;
		    			if (selector != null)
		    				selector(reader, row);
		    			row.Validate();
		    			// IsDirty is cleared after the selector runs, so assignments it makes
		    			// through setters do not make a freshly loaded row look unsaved.
		    			row.IsDirty = false;
		    			row._original = row._current;
		    			list.Add(row);
		    		}
             	}
	    		// The whole list, possibly empty, is posted to the UI dispatcher, so callback runs
	    		// there once, after every row has been read.
	    		Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
    		});           
        }
        #endregion
        #region Overrides
        public override void Validate()
        {
            base.Validate();
    			if (this.Description != null && this.Description.Length > Math.Min(int.MaxValue, 45) )
    				AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
    			if (string.IsNullOrWhiteSpace(this.PersonneId))
    				AddError("PersonneId", ErrorResources.MandatoryField);
    			if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 255) )
    				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
    			if (string.IsNullOrWhiteSpace(this.PuceId))
    				AddError("PuceId", ErrorResources.MandatoryField);
    			if (this.PuceId != null && this.PuceId.Length > Math.Min(int.MaxValue, 20) )
    				AddError("PuceId", String.Format(ErrorResources.ContentToLong, 20));
        }
		private void OnRowChanged()
		{
		    if (RowChanged != null)
		        RowChanged(this);  
		}
        #endregion
		#region Private
		
            struct EducatricePuceRecord 
			{ 
				public string Description;
				public string PersonneId;
				public string PuceId;
			}
		private object _backup;
		private bool _backupIsDirty;
		private EducatricePuceRecord _current;
		private EducatricePuceRecord _original;
        #endregion
    }
}
