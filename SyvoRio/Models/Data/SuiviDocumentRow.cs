/*
 * Represents one stored link between a document and a follow-up date, keyed by both ids, with its
 * values kept in a value-type record. LoadAsync builds rows from query results and fixes their
 * baseline. The property setters change the current record and track dirtiness and errors.
 * SaveAsync and DeleteAsync send SQL through WebCommand and set RowState when the server answers,
 * and IsProcessing turns away a second request while one is pending. BeginEdit and CancelEdit
 * snapshot and restore the current record, while _original keeps the stored keys that an update
 * targets.
 */
namespace SyvoRio.Models.Data
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.ComponentModel.DataAnnotations;
  using System.Text;
  using System.Windows;
  using SyvoRio.Helpers;
  
  public partial class SuiviDocumentRow : Row, IEditableObject
  {
    public const int FieldCount = 2;
  
    public const string SelectClause = @"SELECT t.document_id,t.suivi_date_id";

    /// <summary>
    /// Holds a boxed copy of _current while an edit is open; null means no edit is in progress.
    /// </summary>
    private object _backup;
    private bool _backupIsDirty;

    /// <summary>
    /// Because the record is a struct, assigning it to _backup or _original copies its values, so
    /// later setter calls leave those copies untouched.
    /// </summary>
    private SuiviDocumentRecord _current;

    /// <summary>
    /// Copy of the record as last loaded or saved; its keys identify the stored row on update.
    /// </summary>
    private SuiviDocumentRecord _original;

    public static string TableName;

    public static string RealTableName;
  
    static SuiviDocumentRow()
    {
      // TableName carries the alias t that SelectClause and the loader joins refer to;
      // RealTableName is used in INSERT, UPDATE and DELETE.
      TableName = "suivi_document t";
      RealTableName = "suivi_document";
    }
  
    private struct SuiviDocumentRecord
    {
      public string DocumentId;
    
      public string SuiviDateId;

      public string Description;

      public DateTime? Date;
    }

    public SuiviDocumentRow()
    {
      Validate();
    }
    
    public void BeginEdit()
    {
      // A second BeginEdit while an edit is open is ignored, so CancelEdit returns to the state of
      // the first call.
      if (_backup != null) return;
      _backup = _current;
      _backupIsDirty = IsDirty;
      OnBeginEdit();
    }

    public void CancelEdit()
    {
      if (_backup == null)
        return;
        
      // Restores the values and dirty flag from the snapshot, then reruns Validate because errors
      // raised by the cancelled changes no longer apply, and notifies with an empty name instead
      // of naming each field.
      _current = (SuiviDocumentRecord)_backup;
      _backup = null;
      IsDirty = _backupIsDirty;
      Validate();
      OnNotify("");
    }
    
    public void DeleteAsync(Action callback)
    {
      // A call while a save or delete is pending returns without running the callback.
      if (IsProcessing)
        return;
  
      IsProcessing = true;
    
      WebCommand cmd = new WebCommand
      {
        CommandText = @"DELETE FROM " + RealTableName + " WHERE " +
          "`document_id` = " + _current.DocumentId.ToSql() + " AND " +
          "`suivi_date_id` = " + _current.SuiviDateId.ToSql()
      };
  
      cmd.ExecuteNonQuery(result =>
      {
        // On a server error IsProcessing is cleared before rethrowing, so the row is not marked
        // deleted and can be retried.
        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
        RowState = RowState.Deleted;
        IsProcessing = false;
        IsDirty = false;
        if (callback != null)
          callback();
      });
    }
    
    public void EndEdit()
    {
      // Only drops the snapshot; the changed values stay and IsDirty keeps whatever the setters
      // made it.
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

    public static void LoadAsync(Action<List<SuiviDocumentRow>> callback, RowLoader<SuiviDocumentRow> rowLoader = null)
    {
      string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
      // With Distinct set, the leading SELECT becomes SELECT DISTINCT, giving e.g. "SELECT
      // DISTINCT t.document_id,t.suivi_date_id".
      select = select.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
  
      // A loader Sql replaces the whole default " FROM suivi_document t", so it must start with
      // any extra columns and carry its own FROM.
      string fromClause = (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ?
        " FROM " + TableName : rowLoader.Sql;
  
      WebCommand cmd = new WebCommand
      {
        CommandText = select + fromClause,
        IsSynchronizedWithDispatcher = false
      };
  
      // The reader callback is not tied to the UI dispatcher, so rows are built off the UI thread
      // and only the finished list is passed to callback through the dispatcher.
      cmd.ExecuteReader(result =>
      {
  	    List<SuiviDocumentRow> list = new List<SuiviDocumentRow>();
  
  	    using (WebReader r = result.ReadResult())
  	    {
  	      Action<WebReader, SuiviDocumentRow> selector = rowLoader == null ? null : rowLoader.Selector;
  
  	      while (r.Read())
  	      {
  		      // Loaded rows start as Inserted, meaning already stored, so a later SaveAsync sends
  		      // an UPDATE. _current is set directly, so no setter marks them dirty.
  		      SuiviDocumentRow row = new SuiviDocumentRow
  		      {
  		        RowState = RowState.Inserted,
                _current = new SuiviDocumentRecord
  		        {
  		          DocumentId = r.GetString(0),
  		          SuiviDateId = r.GetString(1),
  		        }
  		      };
        
  		       
          	// The selector fills columns past index 1 before the baseline copy, so its values
          	// become part of _original.
          	if (selector != null)
            	selector(r, row);
        
  	        row.Validate();
  		      row.IsDirty = false;
  		      row._original = row._current;
  		      list.Add(row);
  		    }
  		  }
  
        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
  	  });
    }

    public void SaveAsync(Action callback)
    {
      if (IsProcessing)
        return;
    
      // A clean row or a deleted row needs no command, but the callback still runs at once.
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
      WebCommand cmd = new WebCommand();
  
      // Detached marks a row that was never stored. In both branches only the two key columns are
      // written.
      if (RowState == RowState.Detached)
      {
        cmd.CommandText = @"INSERT INTO " + RealTableName + " (`document_id`,`suivi_date_id`) VALUES (" + 
          _current.DocumentId.ToSql() + "," + 
          _current.SuiviDateId.ToSql() + ")";
      }
      else
      {
        // The WHERE uses the key values as last loaded or saved, so a changed key still matches
        // the stored row.
        cmd.CommandText = @"UPDATE " + RealTableName + " SET " + 
          "`document_id`=" + _current.DocumentId.ToSql() + "," +
          "`suivi_date_id`=" + _current.SuiviDateId.ToSql() +  
          " WHERE `document_id` = " + _original.DocumentId.ToSql() + " AND `suivi_date_id` = " + _original.SuiviDateId.ToSql();
      }
      
      cmd.ExecuteNonQuery(result =>
      {
         //  For insert do not use LAST_INSERT_ID() as primary key is not an auto increment
          try { result.ReadResult(); } catch { IsProcessing = false; throw; }
        
        // After a successful write the row counts as stored, so the next save takes the UPDATE
        // branch with these keys in its WHERE.
        RowState = RowState.Inserted;
        _original = _current;
        IsProcessing = false;
        IsDirty = false;
        if (callback != null)
          callback();
      });
    }
    
    public override void Validate()
    {
      base.Validate();
    
  	  // Both keys are mandatory and at most 255 characters long, because Math.Min(int.MaxValue,
  	  // 255) is 255. A 256-character id therefore gets the ContentToLong error.
  	  if (string.IsNullOrWhiteSpace(DocumentId))
  	    AddError("DocumentId", ErrorResources.MandatoryField);
    
  	  if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255))
  	    AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
    
  	  if (string.IsNullOrWhiteSpace(SuiviDateId))
  	    AddError("SuiviDateId", ErrorResources.MandatoryField);
    
  	  if (SuiviDateId != null && SuiviDateId.Length > Math.Min(int.MaxValue, 255))
  	    AddError("SuiviDateId", string.Format(ErrorResources.ContentToLong, 255));
  
    }
    
    [Display(AutoGenerateField = false)]
    public string DocumentId
    {
      get { return _current.DocumentId; }
      set
      {
   
        // Null and empty are treated as the same value: setting "" over null returns here without
        // marking the row dirty or notifying.
        if ((_current.DocumentId == null ? "" : _current.DocumentId) == (value == null ? "" : value))
          return;

        if ((_current.DocumentId == "" ? null : _current.DocumentId) == (value == "" ? null : value))
          return;
  
        string oldValue = _current.DocumentId;
        _current.DocumentId = value;
        IsDirty = true;
        // Only this property's errors are cleared and rechecked, using the same rules as Validate.
        ClearErrors("DocumentId");
    
  	    if (string.IsNullOrWhiteSpace(DocumentId))
  	      AddError("DocumentId", ErrorResources.MandatoryField);
    
  	    if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255))
  	      AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
        OnNotify("DocumentId");
      }
    }
  
    [Display(AutoGenerateField = false)]
    public string SuiviDateId
    {
      get { return _current.SuiviDateId; }
      set
      {
   
        if ((_current.SuiviDateId == null ? "" : _current.SuiviDateId) == (value == null ? "" : value))
          return;

        if ((_current.SuiviDateId == "" ? null : _current.SuiviDateId) == (value == "" ? null : value))
          return;
  
        string oldValue = _current.SuiviDateId;
        _current.SuiviDateId = value;
        IsDirty = true;
        ClearErrors("SuiviDateId");
    
  	    if (string.IsNullOrWhiteSpace(SuiviDateId))
  	      AddError("SuiviDateId", ErrorResources.MandatoryField);
    
  	    if (SuiviDateId != null && SuiviDateId.Length > Math.Min(int.MaxValue, 255))
  	      AddError("SuiviDateId", string.Format(ErrorResources.ContentToLong, 255));
        OnNotify("SuiviDateId");
      }
    }
  }
}
