/*
 * Maps rows of the telephone type table, a description and an id, to bindable objects that can be
 * edited, cancelled, saved and deleted through text SQL. Loading reads each record into a private
 * struct, marks it clean and posts the list to the UI dispatcher. Setters mark the row dirty and
 * check length. SaveAsync sends INSERT for detached rows and UPDATE for others, and DeleteAsync
 * removes by id, with IsProcessing blocking overlapping commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
 using SyvoRio.Helpers;
namespace SyvoRio.Models.Data
{
  public class TelephoneTypeRow : Row, System.ComponentModel.IEditableObject
  {
    public const int FieldCount = 2;

    public const string SelectClause = @"SELECT t.description,t.id";

    private System.Object _backup;
    private bool _backupIsDirty;

    private TelephoneTypeRecord _current;
    private TelephoneTypeRecord _original;

    public static System.String TableName = @"telephone_type t";

    public static System.String RealTableName = @"telephone_type";

    /// <summary>
    /// A call with only a callback binds here rather than to the overload with an optional loader,
    /// since C# prefers a candidate without omitted optional parameters. The fragment it passes
    /// gives the same SQL as no loader.
    /// </summary>
    public static void LoadAsync(System.Action<System.Collections.Generic.List<TelephoneTypeRow>> callback)
    {
      var rowLoader = new RowLoader<TelephoneTypeRow>
      {
        Sql = " FROM " + TableName
      };

      LoadAsync(callback,rowLoader);
    }

    public TelephoneTypeRow()
    {
      Validate();
    }

    /// <summary>
    /// The struct is boxed into _backup as a copy. A nested BeginEdit keeps the first snapshot.
    /// </summary>
    public void BeginEdit()
    {
      if (_backup != null) return;
      _backup = _current;
      _backupIsDirty = IsDirty;
      base.OnBeginEdit();
    }

    /// <summary>
    /// Brings back both the values and the dirty flag from BeginEdit, then revalidates and sends a
    /// change notice with an empty name.
    /// </summary>
    public void CancelEdit()
    {
      if(_backup == null)return;
      _current = (TelephoneTypeRecord) _backup;
      _backup = null;
      IsDirty = _backupIsDirty;
      Validate();
      OnNotify("");
    }

    /// <summary>
    /// On a server error the flag is reset and the exception rethrown before RowState changes, so
    /// the callback is not run.
    /// </summary>
    public void DeleteAsync(System.Action callback)
    {
      if(IsProcessing) return;
      IsProcessing = true;
      var command = new WebCommand
      {
        CommandText = "DELETE FROM "+RealTableName+" WHERE `id` = " + _current.Id.ToSql()
      };

      command.ExecuteNonQuery(
        delegate(WebResult<System.Int32> result)
        {
         
          try { result.ReadResult(); } catch { IsProcessing = false; throw; }
          RowState = RowState.Deleted;
          IsProcessing = false;
          IsDirty = false;

          if(callback != null)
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
      if(RowChanged != null)
        RowChanged(this);
    }

    /// <summary>
    /// Builds the SELECT from the loader's Select, or from SelectClause when Select is empty, and
    /// from the loader's Sql, or " FROM telephone_type t" when none is given. Rows are built off
    /// the UI thread and the callback is posted to the dispatcher.
    /// </summary>
    public static void LoadAsync(System.Action<System.Collections.Generic.List<TelephoneTypeRow>> callback, RowLoader<TelephoneTypeRow> rowLoader = null)
    {

      string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
      select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
      
      string sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

      var command = new WebCommand
      {
        CommandText = sql,
        IsSynchronizedWithDispatcher = false
      };

      command.ExecuteReader(
        delegate(WebResult<WebReader> result)
        {
          List<TelephoneTypeRow> list = new List<TelephoneTypeRow>();

          using(var r = result.ReadResult())
          {
            Action<WebReader, TelephoneTypeRow> selector =
              rowLoader == null ? null : rowLoader.Selector;

            while(r.Read())
            {
              // Inserted marks the row as already stored, so a later save sends UPDATE. Id at
              // ordinal 1 is read without a null check.
              var row = new TelephoneTypeRow
              {
                RowState = RowState.Inserted,
                _current = new TelephoneTypeRecord
                {
                  Description = r.IsDbNull(0) ? null : r.GetString(0),
                  Id = r.GetInt32(1)
                }
              };

              if(selector != null)
                  selector(r, row);

              // Validate runs before IsDirty is cleared and _original is set, so a loaded row
              // starts clean even when the selector set fields.
              row.Validate();
              row.IsDirty = false;
              row._original = row._current;

              list.Add(row);
            }
          }

          Deployment.Current.Dispatcher.BeginInvoke(
            delegate
            {
              callback(list);
            });
        });

    }

    /// <summary>
    /// Clean or deleted rows only run the callback; a call during another command returns without
    /// it.
    /// </summary>
    public void SaveAsync(System.Action callback)
    {
      if(IsProcessing) return;

      if(!IsDirty)
      {
        if(callback != null)
          callback();
      }
      else if(RowState == RowState.Deleted)
      {
        if(callback != null)
          callback();
      }
      else
      {
        IsProcessing = true;

        var command = new WebCommand();

        if(RowState == RowState.Detached)
        {
          // The generated key from LAST_INSERT_ID replaces the Id sent in the INSERT, and then the
          // row counts as stored.
          command.CommandText = @"INSERT INTO "
                                + RealTableName
                                + " (`description`,`id`) VALUES ("
                                + _current.Description.ToSql()
                                + ","
                                + _current.Id.ToSql()
                                + ");"
                                +
                                "SELECT LAST_INSERT_ID();";

          command.ExecuteScalar(
            delegate(WebResult<System.Object> result)
            {
              try { _current.Id = System.Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
              _original = _current;
              RowState = RowState.Inserted;
              IsProcessing = false;
              IsDirty = false;

              if(callback != null)
                callback();
            });
        }
        else
        {
          // WHERE uses _original.Id, so an edited Id moves the stored row to the new key.
          command.CommandText = @"UPDATE "
                                + RealTableName
                                + " SET `description`="
                                + _current.Description.ToSql()
                                + ",`id`="
                                + _current.Id.ToSql()
                                + " WHERE `id` = " + _original.Id.ToSql();

          // Snapshot of what this UPDATE writes; it becomes _original once the server confirms.
          var saved = _current;
          command.ExecuteNonQuery(
            delegate(WebResult<System.Int32> result)
            {
              try { result.ReadResult(); } catch { IsProcessing = false; throw; }
              _original = saved;
              RowState = RowState.Inserted;
              IsProcessing = false;
              IsDirty = false;

              if(callback != null)
                callback();
            });
        }
      }
    }

    /// <summary>
    /// Description may be at most 255 characters; null is not checked.
    /// </summary>
    public override void Validate()
    {
      base.Validate();
      if(Description!=null && Description.Length> Math.Min(System.Int32.MaxValue, 255)) AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
    }

    [Display(AutoGenerateField = false)]
    public System.String Description
    {
      get { return _current.Description; }
      set
      {
        // Null and empty are treated as the same value, so switching between them does not dirty
        // the row.
        if((_current.Description ?? "") == (value ?? "")) return;
        if((_current.Description == "" ? null : _current.Description) == (value == ""? null : value)) return;
        var oldValue = _current.Description;
        _current.Description = value;
        IsDirty = true;
        ClearErrors("Description");
        if(Description!=null && Description.Length> Math.Min(System.Int32.MaxValue, 255)) AddError("Description", string.Format(ErrorResources.ContentToLong, 255));

        OnNotify("Description");
      }
    }

    [Display(AutoGenerateField = false)]
    public System.Int32 Id
    {
      get { return _current.Id; }
      set
      {
        if(_current.Id == value) return;
        var oldValue = _current.Id;
        _current.Id = value;
        IsDirty = true;
        ClearErrors("Id");

        OnNotify("Id");
      }
    }

    /// <summary>
    /// Copied by value into _original and _backup, which keeps those snapshots apart from later
    /// edits.
    /// </summary>
    private struct TelephoneTypeRecord
    {
      public System.String Description;
      public System.Int32 Id;
    }
  }
}
