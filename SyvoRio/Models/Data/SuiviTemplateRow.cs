/*
 * Represents one follow-up template row, identified by an integer id that the database generates
 * on insert, with its fields kept in a value-type record. LoadAsync reads rows and sets their
 * baseline. The setters update the current record, the dirty flag and length errors. SaveAsync and
 * DeleteAsync send SQL through WebCommand and set RowState when the server answers. BeginEdit and
 * CancelEdit snapshot and restore the current record, while _original keeps the stored id that an
 * UPDATE targets. _suiviType lives outside the record, so edit snapshots and save commands leave
 * it out.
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
  
  public partial class SuiviTemplateRow : Row, IEditableObject
  {
    /// <summary>
    /// Matches the SelectClause columns 0 to 5, which puts the first column a loader adds at index
    /// 6.
    /// </summary>
    public const int FieldCount = 6;
  
    public const string SelectClause = @"SELECT t.bc_id,t.id,t.suivi_id,t.texte,t.titre,t.type";

    private object _backup;
    private bool _backupIsDirty;

    /// <summary>
    /// As a struct the record is copied on assignment, so _backup and _original are snapshots that
    /// later setter calls do not change.
    /// </summary>
    private SuiviTemplateRecord _current;

    /// <summary> Holds the values of the row as last read from or written to the database. </summary>
    private SuiviTemplateRecord _original;

    public static string TableName;

    public static string RealTableName;
  
    static SuiviTemplateRow()
    {
      TableName = "suivi_template t";
      RealTableName = "suivi_template";
    }
  
    private struct SuiviTemplateRecord
    {
      public int? BcId;
    
      public int Id;
    
      public string SuiviId;
    
      public string Texte;
    
      public string Titre;
    
      public int? Type;
    }

    /// <summary>
    /// Filled by the joining loaders; rows from the plain query keep 0.
    /// </summary>
    private int _suiviType = 0;

    public SuiviTemplateRow()
    {
      Validate();
    }
    
    public void BeginEdit()
    {
      // Nested BeginEdit calls are ignored, so CancelEdit returns to the first snapshot.
      if (_backup != null) return;
      _backup = _current;
      _backupIsDirty = IsDirty;
      OnBeginEdit();
    }

    public void CancelEdit()
    {
      if (_backup == null)
        return;
        
      // Brings back the values and the dirty flag but not _suiviType, reruns Validate, and
      // notifies with an empty name instead of naming each property.
      _current = (SuiviTemplateRecord)_backup;
      _backup = null;
      IsDirty = _backupIsDirty;
      Validate();
      OnNotify("");
    }
    
    public void DeleteAsync(Action callback)
    {
      // A call while another save or delete is pending returns without running the callback.
      if (IsProcessing)
        return;
  
      IsProcessing = true;
    
      WebCommand cmd = new WebCommand
      {
        CommandText = @"DELETE FROM " + RealTableName + " WHERE " +
          "`id` = " + _current.Id.ToSql()
      };
  
      cmd.ExecuteNonQuery(result =>
      {
        // A failed delete clears IsProcessing and rethrows, leaving RowState unchanged.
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

    public static void LoadAsync(Action<List<SuiviTemplateRow>> callback, RowLoader<SuiviTemplateRow> rowLoader = null)
    {
      string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
      select = select.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
  
      string fromClause = (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ?
        " FROM " + TableName : rowLoader.Sql;
  
      WebCommand cmd = new WebCommand
      {
        CommandText = select + fromClause,
        IsSynchronizedWithDispatcher = false
      };
  
      cmd.ExecuteReader(result =>
      {
  	    List<SuiviTemplateRow> list = new List<SuiviTemplateRow>();
  
  	    using (WebReader r = result.ReadResult())
  	    {
  	      Action<WebReader, SuiviTemplateRow> selector = rowLoader == null ? null : rowLoader.Selector;
  
  	      while (r.Read())
  	      {
  		      SuiviTemplateRow row = new SuiviTemplateRow
  		      {
  		        RowState = RowState.Inserted,
                _current = new SuiviTemplateRecord
  		        {
  		          BcId = r.IsDbNull(0) ? (int?)null : r.GetInt32(0),
  		          Id = r.GetInt32(1),
  		          SuiviId = r.IsDbNull(2) ? (string)null : r.GetString(2),
  		          Texte = r.IsDbNull(3) ? (string)null : r.GetString(3),
  		          Titre = r.IsDbNull(4) ? (string)null : r.GetString(4),
  		          Type = r.IsDbNull(5) ? (int?)null : r.GetInt32(5),
  		        }
  		      };
        
  		       
          	// The selector, such as LoadSuivi, runs before the baseline copy and can read columns
          	// beyond index 5.
          	if (selector != null)
            	selector(r, row);
        
  	        row.Validate();
  		      row.IsDirty = false;
  		      row._original = row._current;
  		      list.Add(row);
  		    }
  		  }
  
        // The list is built off the UI thread and handed to callback on the dispatcher.
        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
  	  });
    }

    public void SaveAsync(Action callback)
    {
      if (IsProcessing)
        return;
    
      if (!IsDirty)
      {
        if (callback != null)
          callback();
        return;
      }
      
      // Clean and deleted rows run the callback at once without sending a command.
      if (RowState == RowState.Deleted)
      {
        if (callback != null)
          callback();
        return;
      }
  
      IsProcessing = true;
      WebCommand cmd = new WebCommand();
  
      if (RowState == RowState.Detached)
      {
        // The INSERT and the LAST_INSERT_ID query go in one command, and ExecuteScalar's result
        // carries the key the database just generated.
        cmd.CommandText = @"INSERT INTO " + RealTableName + " (`bc_id`,`id`,`suivi_id`,`texte`,`titre`,`type`) VALUES (" + 
          _current.BcId.ToSql() + "," + 
          _current.Id.ToSql() + "," + 
          _current.SuiviId.ToSql() + "," + 
          _current.Texte.ToSql() + "," + 
          _current.Titre.ToSql() + "," + 
          _current.Type.ToSql() + ");" + 
          "SELECT LAST_INSERT_ID();";
    
  	    cmd.ExecuteScalar(result =>
  	    {
  	      //  Auto generated primary key
  	      try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
  	      // Id was assigned through its setter, which marks the row dirty and notifies. The
  	      // baseline is then taken with the new id and IsDirty is cleared, so the next save
  	      // updates by that id.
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
        // The WHERE uses the stored id from _original, so an update that also changes Id still
        // finds the row: changing Id from 5 to 7 sets the new value with a WHERE on 5.
        cmd.CommandText = @"UPDATE " + RealTableName + " SET " + 
          "`bc_id`=" + _current.BcId.ToSql() + "," + 
          "`id`=" + _current.Id.ToSql() + "," +
          "`suivi_id`=" + _current.SuiviId.ToSql() + "," +
          "`texte`=" + _current.Texte.ToSql() + "," +
          "`titre`=" + _current.Titre.ToSql() + "," +
          "`type`=" + _current.Type.ToSql() +  
          " WHERE `id` = " + _original.Id.ToSql();

        // The values being sent are captured now, so the baseline becomes exactly what this UPDATE
        // wrote even if setters run before the reply.
        var saved = _current;
        cmd.ExecuteNonQuery(result =>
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
    }
    
    public override void Validate()
    {
      base.Validate();
    
  	  // Every template field is optional; only SuiviId, Texte and Titre are checked, each capped
  	  // at 255 characters because Math.Min(int.MaxValue, 255) is 255.
  	  if (SuiviId != null && SuiviId.Length > Math.Min(int.MaxValue, 255))
  	    AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
    
  	  if (Texte != null && Texte.Length > Math.Min(int.MaxValue, 255))
  	    AddError("Texte", string.Format(ErrorResources.ContentToLong, 255));
    
  	  if (Titre != null && Titre.Length > Math.Min(int.MaxValue, 255))
  	    AddError("Titre", string.Format(ErrorResources.ContentToLong, 255));
    
    }
    
    [Display(AutoGenerateField = false)]
    public int? BcId
    {
      get { return _current.BcId; }
      set
      {
        // This is a nullable comparison: null to null returns early, while null to 0 counts as a
        // change and marks the row dirty.
        if (_current.BcId == value)
          return;
  
        int? oldValue = _current.BcId;
        _current.BcId = value;
        IsDirty = true;
        ClearErrors("BcId");
    
        OnNotify("BcId");
      }
    }
  
    [Display(AutoGenerateField = false)]
    public int Id
    {
      get { return _current.Id; }
      set
      {
        if (_current.Id == value)
          return;
  
        int oldValue = _current.Id;
        _current.Id = value;
        IsDirty = true;
        ClearErrors("Id");
    
        OnNotify("Id");
      }
    }
  
    [Display(AutoGenerateField = false)]
    public string SuiviId
    {
      get { return _current.SuiviId; }
      set
      {
   
        // Null and "" count as equal here, so switching between them leaves the row clean.
        if ((_current.SuiviId == null ? "" : _current.SuiviId) == (value == null ? "" : value))
          return;

        if ((_current.SuiviId == "" ? null : _current.SuiviId) == (value == "" ? null : value))
          return;
  
        string oldValue = _current.SuiviId;
        _current.SuiviId = value;
        IsDirty = true;
        ClearErrors("SuiviId");
    
  	    if (SuiviId != null && SuiviId.Length > Math.Min(int.MaxValue, 255))
  	      AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
        OnNotify("SuiviId");
      }
    }
  
    [Display(AutoGenerateField = false)]
    public string Texte
    {
      get { return _current.Texte; }
      set
      {
   
        if ((_current.Texte == null ? "" : _current.Texte) == (value == null ? "" : value))
          return;

        if ((_current.Texte == "" ? null : _current.Texte) == (value == "" ? null : value))
          return;
  
        string oldValue = _current.Texte;
        _current.Texte = value;
        IsDirty = true;
        ClearErrors("Texte");
    
  	    if (Texte != null && Texte.Length > Math.Min(int.MaxValue, 255))
  	      AddError("Texte", string.Format(ErrorResources.ContentToLong, 255));
        OnNotify("Texte");
      }
    }
  
    [Display(AutoGenerateField = false)]
    public string Titre
    {
      get { return _current.Titre; }
      set
      {
   
        if ((_current.Titre == null ? "" : _current.Titre) == (value == null ? "" : value))
          return;

        if ((_current.Titre == "" ? null : _current.Titre) == (value == "" ? null : value))
          return;
  
        string oldValue = _current.Titre;
        _current.Titre = value;
        IsDirty = true;
        ClearErrors("Titre");
    
  	    if (Titre != null && Titre.Length > Math.Min(int.MaxValue, 255))
  	      AddError("Titre", string.Format(ErrorResources.ContentToLong, 255));
        OnNotify("Titre");
      }
    }
  
    [Display(AutoGenerateField = false)]
    public int? Type
    {
      get { return _current.Type; }
      set
      {
        if (_current.Type == value)
          return;
  
        int? oldValue = _current.Type;
        _current.Type = value;
        IsDirty = true;
        ClearErrors("Type");
    
        OnNotify("Type");
      }
    }
  }
}
