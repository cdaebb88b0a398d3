/*
 * Wraps one horaire_employe database row so a UI can edit it, check it and save it back. The
 * column values live in a private struct: _current holds the edited values and _original holds the
 * last loaded or saved values. LoadAsync reads rows through a WebCommand reader and builds rows in
 * a clean Inserted state. Property setters change _current and mark the row dirty. SaveAsync sends
 * an INSERT for Detached rows and an UPDATE for others, and DeleteAsync removes the row by Id.
 * BeginEdit, CancelEdit and EndEdit keep a boxed copy of _current so an edit can be undone.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using System.Windows;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
  public class HoraireEmployeRow : SyvoRio.Models.Data.Row, System.ComponentModel.IEditableObject
  {
    /// <summary>
    /// Number of columns in SelectClause; the reader in LoadAsync reads them by position 0 to 9 in
    /// this order.
    /// </summary>
    public const int FieldCount = 10;
    /// <summary>
    /// The t. prefix matches the alias in TableName, so a custom RowLoader.Sql must still alias the
    /// table as t when this clause is used.
    /// </summary>
    public const string SelectClause = "SELECT t.base_id,t.date_debut,t.date_fin,t.horairecode_id,t.horaire_employe_id,t.horaire_periode_id,t.id,t.personne_id,t.remplacant_id,t.type";
    public static string TableName;
    public static string RealTableName;
    /// <summary>
    /// TableName carries the alias t for SELECT statements, while RealTableName has no alias
    /// because INSERT, UPDATE and DELETE use it directly.
    /// </summary>
    static HoraireEmployeRow()
    {
      TableName = "horaire_employe t";
      RealTableName = "horaire_employe";    

    }
    
    public HoraireEmployeRow() : base()
    {
        // Runs validation at once so a new row has its length errors from the start.
        Validate();
    }

    /// <summary>
    /// Holds a boxed copy of the _current struct; boxing copies the value type, so later edits to
    /// _current do not reach this snapshot.
    /// </summary>
    private object _backup = null;
    private bool _backupIsDirty;
    public void BeginEdit()
    {
        // A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot, so cancelling
        // returns to the state before the first call.
        if (_backup != null) return;
        _backup = _current;
        _backupIsDirty = IsDirty;
        OnBeginEdit();
    }

    public void CancelEdit()
    {
        // Without a pending BeginEdit there is nothing to restore and nothing is notified.
        if (_backup != null)
        {
            _current = (HoraireEmployeRecord)_backup;
            _backup = null;
            // Restores the dirty flag from BeginEdit time, because the setters set IsDirty to true
            // even if the values are later put back.
            base.IsDirty = _backupIsDirty;
	        Validate();

            // Notifies with an empty property name, since the whole record was replaced and not
            // one field.
            OnNotify("");
        }
    }

    public void DeleteAsync(System.Action callback)
    {
      // A call made while another command is running is dropped, and its callback is never
      // invoked.
      if (IsProcessing) return;
      IsProcessing = true;
      WebCommand command = new WebCommand()
      {
        CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
      };
      
      command.ExecuteNonQuery(result =>
            {
                // If reading the result throws, the processing flag is cleared so later calls are
                // not blocked, and the exception is rethrown; the row state stays unchanged and
                // the callback is skipped.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                
                RowState = RowState.Deleted;
                this.IsProcessing = false;
                base.IsDirty = false;
	            if (callback != null)
		        callback();
	      });
    }
    
    public void EndEdit()
    {
        // Drops the snapshot and keeps the edited values; the dirty flag stays as the setters left
        // it.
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
    
    public static void LoadAsync(Action<List<HoraireEmployeRow>> callback, RowLoader<HoraireEmployeRow> rowLoader = null)
    {
      // An empty RowLoader.Select falls back to the full column list, but the reader still reads
      // ten columns by position, so a custom Select must keep that column order.
      String sql = (rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select);
      // String.Replace changes every "SELECT" in the clause, not only the first one.
      sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT"));
      // A RowLoader.Sql replaces the whole FROM part, so it must begin with its own " FROM ..."
      // text, as the filtered LoadAsync overload does.
      String commandText = sql + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
      WebCommand command = new WebCommand()
      {
        CommandText = commandText,
        IsSynchronizedWithDispatcher = false
      };
      
      command.ExecuteReader(result =>
            {
		        // The reader is disposed after all rows are read and the callback is queued.
		        using (WebReader reader = result.ReadResult())
		        {
                var list = new List<HoraireEmployeRow>();
                Action<WebReader, HoraireEmployeRow> selector = rowLoader == null ? null : rowLoader.Selector;
		          while (reader.Read())
		          {
                    // Loaded rows are marked Inserted, which here means the row already exists in
                    // the table, so SaveAsync sends an UPDATE for them.
                    HoraireEmployeRow row = new HoraireEmployeRow()
                    {
                        RowState = RowState.Inserted,
                        _current = new HoraireEmployeRecord()
                        {
                            BaseId = reader.IsDbNull(0) ? (Nullable<Int32>)null :reader.GetInt32(0),
                            DateDebut = reader.IsDbNull(1) ? (Nullable<DateTime>)null :reader.GetDateTime(1),
                            DateFin = reader.IsDbNull(2) ? (Nullable<DateTime>)null :reader.GetDateTime(2),
                            HorairecodeId = reader.IsDbNull(3) ? (Nullable<Int32>)null :reader.GetInt32(3),
                            HoraireEmployeId = reader.IsDbNull(4) ? (Nullable<Int32>)null :reader.GetInt32(4),
                            HorairePeriodeId = reader.IsDbNull(5) ? (Nullable<Int32>)null :reader.GetInt32(5),
                            Id = reader.GetInt32(6),
                            PersonneId = reader.IsDbNull(7) ? null : reader.GetString(7),
                            RemplacantId = reader.IsDbNull(8) ? null : reader.GetString(8),
                            Type = reader.IsDbNull(9) ? (Nullable<Int32>)null :reader.GetInt32(9),
                        }
                    };
                    // Lets the loader read extra columns beyond the ten standard ones into the
                    // row.
                    if (selector != null) selector(reader, row);
                    
                    row.Validate();
                    // Filling _current in the initializer skips the setters, but the selector may
                    // use them; clearing the flag here makes every loaded row start clean.
                    row.IsDirty = false;
                    // Copies the struct, so _original is a separate snapshot used later as the key
                    // for UPDATE.
                    row._original = row._current;
                    list.Add(row);
		          }
                  // The command is not synchronized with the dispatcher, so the list is handed
                  // back on the UI thread here.
                  System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		        }
	      });

    }
    
    public void SaveAsync(System.Action callback)
    {
        if (IsProcessing) return;
        // A clean row, or one already deleted, needs no command, so the callback runs at once.
        if (!IsDirty)
        {
	      if (callback != null)
		    callback();
	      return;
	    }
      else if (RowState == RowState.Deleted)
    	{
	      if (callback != null)
		    callback();
	      return;
          }
        IsProcessing = true;
        WebCommand command = new WebCommand();
        
	    // Detached rows are new and are inserted; every other state is saved with an UPDATE.
	    if (RowState == RowState.Detached)
          {
          command.CommandText = "INSERT INTO " + RealTableName + " (`base_id`,`date_debut`,`date_fin`,`horairecode_id`,`horaire_employe_id`,`horaire_periode_id`,`id`,`personne_id`,`remplacant_id`,`type`) VALUES (" +  _current.BaseId.ToSql() + "," + _current.DateDebut.ToSql() + "," + _current.DateFin.ToSql() + "," + _current.HorairecodeId.ToSql() + "," + _current.HoraireEmployeId.ToSql() + "," + _current.HorairePeriodeId.ToSql() + "," + _current.Id.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RemplacantId.ToSql() + "," + _current.Type.ToSql() + ");" + 
                "SELECT LAST_INSERT_ID();";
          command.ExecuteScalar(result =>
                {
                    // Setting Id through its property sets IsDirty to true; this is cleared below
                    // once the insert succeeds.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // _original takes the values after the key has been written back, so later
                    // updates target the new id.
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    base.IsDirty = false;
		            if (callback != null)
		                callback();
              
                });
      }
      else
      {
        // The WHERE clause uses _original.Id, so a changed Id renames the stored row instead of
        // missing it.
        command.CommandText = "UPDATE " + RealTableName + " SET `base_id`=" +  _current.BaseId.ToSql() + ",`date_debut`=" + _current.DateDebut.ToSql() + ",`date_fin`=" + _current.DateFin.ToSql() + ",`horairecode_id`=" + _current.HorairecodeId.ToSql() + ",`horaire_employe_id`=" + _current.HoraireEmployeId.ToSql() + ",`horaire_periode_id`=" + _current.HorairePeriodeId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`remplacant_id`=" + _current.RemplacantId.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
        // Takes a copy of the record as sent, so _original matches what the UPDATE wrote, not any
        // edits made while it was running.
        var saved = _current;
        command.ExecuteNonQuery(result =>
              {
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                _original = saved;
                
                RowState = RowState.Inserted;
                this.IsProcessing = false;
                base.IsDirty = false;
	            if (callback != null)
		        callback();
	      });
      }
    }


    public override void Validate()
    {
      base.Validate();
            // Math.Min(Int32.MaxValue,255) is just 255, so strings of 256 characters or more get a
            // ContentToLong error.
            if(PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue,255))
                AddError("PersonneId",string.Format(ErrorResources.ContentToLong,Math.Min(Int32.MaxValue,255)));
            if(RemplacantId != null && RemplacantId.Length > Math.Min(Int32.MaxValue,255))
                AddError("RemplacantId",string.Format(ErrorResources.ContentToLong,Math.Min(Int32.MaxValue,255)));
    }

    [Display(AutoGenerateField = false)]
    public Int32? BaseId
    {
      get { return _current.BaseId; }
      set
      {
        // Nullable comparison treats two nulls as equal, so setting null over null does not mark
        // the row dirty.
        if (_current.BaseId != value)
        {
          var oldValue = _current.BaseId;
          _current.BaseId = value;
          base.IsDirty = true;
	      ClearErrors("BaseId"); OnNotify("BaseId");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public DateTime? DateDebut
    {
      get { return _current.DateDebut; }
      set
      {
        if (_current.DateDebut != value)
        {
          var oldValue = _current.DateDebut;
          _current.DateDebut = value;
          base.IsDirty = true;
	      ClearErrors("DateDebut"); OnNotify("DateDebut");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public DateTime? DateFin
    {
      get { return _current.DateFin; }
      set
      {
        if (_current.DateFin != value)
        {
          var oldValue = _current.DateFin;
          _current.DateFin = value;
          base.IsDirty = true;
	      ClearErrors("DateFin"); OnNotify("DateFin");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public Int32? HorairecodeId
    {
      get { return _current.HorairecodeId; }
      set
      {
        if (_current.HorairecodeId != value)
        {
          var oldValue = _current.HorairecodeId;
          _current.HorairecodeId = value;
          base.IsDirty = true;
	      ClearErrors("HorairecodeId"); OnNotify("HorairecodeId");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public Int32? HoraireEmployeId
    {
      get { return _current.HoraireEmployeId; }
      set
      {
        if (_current.HoraireEmployeId != value)
        {
          var oldValue = _current.HoraireEmployeId;
          _current.HoraireEmployeId = value;
          base.IsDirty = true;
	      ClearErrors("HoraireEmployeId"); OnNotify("HoraireEmployeId");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public Int32? HorairePeriodeId
    {
      get { return _current.HorairePeriodeId; }
      set
      {
        if (_current.HorairePeriodeId != value)
        {
          var oldValue = _current.HorairePeriodeId;
          _current.HorairePeriodeId = value;
          base.IsDirty = true;
	      ClearErrors("HorairePeriodeId"); OnNotify("HorairePeriodeId");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public Int32 Id
    {
      get { return _current.Id; }
      set
      {
        if (_current.Id != value)
        {
          var oldValue = _current.Id;
          _current.Id = value;
          base.IsDirty = true;
	      ClearErrors("Id"); OnNotify("Id");
        }
      }
    }

    [Display(AutoGenerateField = false)]
    public String PersonneId
    {
      get { return _current.PersonneId; }
      set
      {
        // Null and "" count as the same value: with a stored null and a new "", the first test
        // compares "" with "" and returns, so the row stays clean.
        if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value))
            return;
        if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
            return;
        var oldValue = _current.PersonneId;
        _current.PersonneId = value;
        base.IsDirty = true;
	      // Unlike the other setters, the string setters re-run the length check themselves after
	      // clearing this field's errors.
	      ClearErrors("PersonneId");
            if(PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue,255))
                AddError("PersonneId",string.Format(ErrorResources.ContentToLong,Math.Min(Int32.MaxValue,255)));
	      OnNotify("PersonneId");
      }
    }

    [Display(AutoGenerateField = false)]
    public String RemplacantId
    {
      get { return _current.RemplacantId; }
      set
      {
        if ((_current.RemplacantId == null ? "" : _current.RemplacantId) == (value == null ? "" : value))
            return;
        if ((_current.RemplacantId == "" ? null : _current.RemplacantId) == (value == "" ? null : value))
            return;
        var oldValue = _current.RemplacantId;
        _current.RemplacantId = value;
        base.IsDirty = true;
	      ClearErrors("RemplacantId");
            if(RemplacantId != null && RemplacantId.Length > Math.Min(Int32.MaxValue,255))
                AddError("RemplacantId",string.Format(ErrorResources.ContentToLong,Math.Min(Int32.MaxValue,255)));
	      OnNotify("RemplacantId");
      }
    }

    [Display(AutoGenerateField = false)]
    public Int32? Type
    {
      get { return _current.Type; }
      set
      {
        if (_current.Type != value)
        {
          var oldValue = _current.Type;
          _current.Type = value;
          base.IsDirty = true;
	      ClearErrors("Type"); OnNotify("Type");
        }
      }
    }
    
    /// <summary>
    /// Loads the rows of one period for one person; both values are formatted with ToSql into the
    /// WHERE clause, and personne_id is compared as a string.
    /// </summary>
    public static void LoadAsync(Int32 horairePeriodeId, String personneId, Action<List<HoraireEmployeRow>> callback)
    {
      RowLoader<HoraireEmployeRow> rowLoader = new RowLoader<HoraireEmployeRow>()
      {
        Sql = " FROM " + TableName + String.Format(" WHERE t.horaire_periode_id = {0} and t.personne_id = {1} ", horairePeriodeId.ToSql(), personneId.ToSql())
      };
      LoadAsync(callback, rowLoader);
    }

    private HoraireEmployeRecord _current;
    private HoraireEmployeRecord _original;
    /// <summary>
    /// A value type, so every assignment between _current, _original and _backup makes a full copy
    /// of the field values.
    /// </summary>
    private struct HoraireEmployeRecord
    {
        public Int32? BaseId;
        public DateTime? DateDebut;
        public DateTime? DateFin;
        public Int32? HorairecodeId;
        public Int32? HoraireEmployeId;
        public Int32? HorairePeriodeId;
        public Int32 Id;
        public String PersonneId;
        public String RemplacantId;
        public Int32? Type;
    }
  }
}
