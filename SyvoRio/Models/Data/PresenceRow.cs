/*
 * Maps rows of the presence table to bindable, editable objects and saves their changes back
 * through text SQL commands. The load methods build a SELECT from the fixed column list plus an
 * optional loader fragment, read each record into a private struct, and hand the list to a
 * callback on the UI dispatcher. Property setters change the current struct, mark the row dirty
 * and rerun the length checks. BeginEdit, CancelEdit and EndEdit snapshot and restore that struct.
 * SaveAsync picks INSERT or UPDATE from RowState, and SaveAsync and DeleteAsync share the
 * IsProcessing flag so only one command runs at a time.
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
  public class PresenceRow : Row, System.ComponentModel.IEditableObject
  {
    /// <summary>
    /// Matches the eight columns of SelectClause, read by ordinal 0 to 7 in LoadAsync; a joined
    /// extra column starts at index 8.
    /// </summary>
    public const int FieldCount = 8;

    public const string SelectClause = @"SELECT t.bc_id,t.id,t.ip,t.lieu_id,t.mf_id,t.personne_id,t.start_time,t.statut";

    /// <summary>
    /// Holds a boxed copy of _current while an edit is open; null means no edit is open, which
    /// BeginEdit and CancelEdit both test.
    /// </summary>
    private System.Object _backup;

    private System.Boolean _backupIsDirty;

    /// <summary>
    /// _current holds the live values and _original the values last loaded or saved; UPDATE uses
    /// _original.Id to find the database row.
    /// </summary>
    private PresenceRecord _current;
    private PresenceRecord _original;

    /// <summary>
    /// The aliased name is used in SELECTs, where the loader SQL refers to columns as t.x;
    /// RealTableName has no alias and is used for INSERT, UPDATE and DELETE.
    /// </summary>
    public static System.String TableName = @"presence t";

    public static System.String RealTableName = @"presence";

    public static void LoadPresenceAsync(System.Int32 bc_id, System.Int32 installation, System.Int32 personne_type_id, System.Action<System.Collections.Generic.List<PresenceRow>> callback)
    {
      // The fragment starts with ", i.nom" so it follows SelectClause and adds installation name
      // as column 8, read by LoadCalc. An installation of -1 makes the OR true, so every
      // installation matches. The outer joins keep presences that have no matching tableau or
      // installation.
      var rowLoader = new RowLoader<PresenceRow>
      {
        Sql = ", i.nom FROM " + TableName + " INNER JOIN PERSONNE P ON P.iD = t.personne_id left outer join tableau ta on ta.ip = t.ip left outer join bc_remote_access a on a.id = ta.bc_remote_access_id and a.bc_id = " + bc_id.ToSql() + " left outer join installation i on i.id = ta.installation_id WHERE p.bc_id = " + bc_id.ToSql() + " and ((p.installation_id = " + installation.ToSql() + ") or (-1 = " + installation.ToSql() + ")) and p.personne_type_id = " + personne_type_id.ToSql(),
        Selector = LoadCalc
      };

      LoadAsync(callback,rowLoader);
    }

    /// <summary>
    /// Runs for each record before Validate and before IsDirty is cleared, so setting Installation
    /// here leaves a freshly loaded row clean.
    /// </summary>
    private static void LoadCalc(WebReader r, PresenceRow row)
    {
      row.Installation = r.GetString(8, "");
    }

    /// <summary>
    /// Comes from a joined table and is never written by SaveAsync, so its setter does not mark the
    /// row dirty.
    /// </summary>
    public System.String Installation
    {
      get { return _current.Installation; }
      set
      {
        if(_current.Installation == value) return;
        _current.Installation = value;

        OnNotify("Installation");
      }
    }

    /// <summary>
    /// A null Statut fails the lifted &lt;= test and shows absent.png; 0 and 1 show present.png and
    /// 2 shows absent.png.
    /// </summary>
    public System.String StatutImageSource
    {
      get
      {
        if (_current.Statut <= 1)
            return SyvoRioUrl.ImageUrl + "present.png";
        return SyvoRioUrl.ImageUrl + "absent.png";
      }
    }

    /// <summary>
    /// Only 0 is dimmed: Statut 0 gives 0.25, while 1, 2 and null fall to the default of 1. With
    /// StatutImageSource, 0 gives a faint present icon.
    /// </summary>
    public System.Double StatutImageOpacity
    {
      get
      {
        switch (_current.Statut)
        {
          case 0:
            return 0.25;
          default:
            return 1d;
        }
      }
    }

    /// <summary>
    /// The two image properties depend on Statut and have no setters, so the Statut setter raises
    /// their change notices here.
    /// </summary>
    private void OnStatutChanged(System.Int32? oldValue, System.Int32? newValue)
    {
            OnNotify("StatutImageSource");
            OnNotify("StatutImageOpacity");
    }

    public PresenceRow()
    {
      Validate();
    }

    /// <summary>
    /// A second BeginEdit while an edit is open does nothing, so the first snapshot is kept.
    /// Assigning the struct to an object field boxes a copy, so later setter changes do not reach
    /// the backup.
    /// </summary>
    public void BeginEdit()
    {
      if (_backup != null) return;
      _backup = _current;
      _backupIsDirty = IsDirty;
      base.OnBeginEdit();
    }

    /// <summary>
    /// Restores both the values and the dirty flag from BeginEdit. It reruns Validate, because
    /// errors were set for the edited values, then sends a change notice with an empty name.
    /// </summary>
    public void CancelEdit()
    {
      if(_backup == null)return;
      _current = (PresenceRecord) _backup;
      _backup = null;
      IsDirty = _backupIsDirty;
      Validate();
      OnNotify("");
    }

    /// <summary>
    /// A call made while another command is in flight returns without running the callback. If the
    /// server reports an error, IsProcessing is reset and the exception is rethrown, so the row is
    /// not marked Deleted and the callback is skipped.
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

    /// <summary>
    /// Keeps the edited values and the current IsDirty; it only closes the edit so the next
    /// BeginEdit takes a fresh snapshot.
    /// </summary>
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
    /// An empty Select falls back to SelectClause. Distinct turns the leading SELECT into SELECT
    /// DISTINCT. A non-empty Sql replaces the whole FROM part, so it must supply its own FROM.
    /// Example: with no loader the text is SelectClause + " FROM presence t".
    /// </summary>
    public static void LoadAsync(System.Action<System.Collections.Generic.List<PresenceRow>> callback, RowLoader<PresenceRow> rowLoader = null)
    {

      string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
      select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
      
      string sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

      var command = new WebCommand
      {
        CommandText = sql,
        IsSynchronizedWithDispatcher = false
      };

      // The reader runs with IsSynchronizedWithDispatcher off, so the rows are built off the UI
      // thread and only the final callback is posted to the dispatcher.
      command.ExecuteReader(
        delegate(WebResult<WebReader> result)
        {
          List<PresenceRow> list = new List<PresenceRow>();

          using(var r = result.ReadResult())
          {
            Action<WebReader, PresenceRow> selector =
              rowLoader == null ? null : rowLoader.Selector;

            while(r.Read())
            {
              // Loaded rows get RowState.Inserted, meaning they already exist in the database, so
              // a later SaveAsync sends UPDATE, not INSERT. Column 1 is read without a null check.
              var row = new PresenceRow
              {
                RowState = RowState.Inserted,
                _current = new PresenceRecord
                {
                  BcId = r.IsDbNull(0) ? (int?) null : r.GetInt32(0),
                  Id = r.GetInt32(1),
                  Ip = r.IsDbNull(2) ? null : r.GetString(2),
                  LieuId = r.IsDbNull(3) ? (int?) null : r.GetInt32(3),
                  MfId = r.IsDbNull(4) ? null : r.GetString(4),
                  PersonneId = r.IsDbNull(5) ? null : r.GetString(5),
                  StartTime = r.IsDbNull(6) ? (System.DateTime?) null : r.GetDateTime(6),
                  Statut = r.IsDbNull(7) ? (int?) null : r.GetInt32(7)
                }
              };

              if(selector != null)
                  selector(r, row);

              row.Validate();
              row.IsDirty = false;
              // Taken after the selector and Validate so the first UPDATE targets the loaded id.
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
    /// Saving is skipped, with the callback still run, when nothing changed or the row was deleted.
    /// A call made during another command returns with no callback.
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

        // Detached rows are inserted. The batch ends with SELECT LAST_INSERT_ID(), whose scalar
        // result replaces _current.Id with the id the server generated.
        if(RowState == RowState.Detached)
        {
          command.CommandText = @"INSERT INTO "
                                + RealTableName
                                + " (`bc_id`,`id`,`ip`,`lieu_id`,`mf_id`,`personne_id`,`start_time`,`statut`) VALUES ("
                                + _current.BcId.ToSql()
                                + ","
                                + _current.Id.ToSql()
                                + ","
                                + _current.Ip.ToSql()
                                + ","
                                + _current.LieuId.ToSql()
                                + ","
                                + _current.MfId.ToSql()
                                + ","
                                + _current.PersonneId.ToSql()
                                + ","
                                + _current.StartTime.ToSql()
                                + ","
                                + _current.Statut.ToSql()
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
          // Every column, id included, is written, while the WHERE clause uses _original.Id.
          // Changing Id therefore moves the loaded row to the new key.
          command.CommandText = @"UPDATE "
                                + RealTableName
                                + " SET `bc_id`="
                                + _current.BcId.ToSql()
                                + ",`id`="
                                + _current.Id.ToSql()
                                + ",`ip`="
                                + _current.Ip.ToSql()
                                + ",`lieu_id`="
                                + _current.LieuId.ToSql()
                                + ",`mf_id`="
                                + _current.MfId.ToSql()
                                + ",`personne_id`="
                                + _current.PersonneId.ToSql()
                                + ",`start_time`="
                                + _current.StartTime.ToSql()
                                + ",`statut`="
                                + _current.Statut.ToSql()
                                + " WHERE `id` = " + _original.Id.ToSql();

          // Copies the struct at send time, so _original records what was actually written even if
          // setters run before the reply arrives.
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
    /// The limits are 45 characters for Ip and 255 for MfId and PersonneId; Math.Min with
    /// Int32.MaxValue leaves them unchanged. Null values are not checked.
    /// </summary>
    public override void Validate()
    {
      base.Validate();
      if(Ip!=null && Ip.Length> Math.Min(System.Int32.MaxValue, 45)) AddError("Ip", string.Format(ErrorResources.ContentToLong, 45));
      if(MfId!=null && MfId.Length> Math.Min(System.Int32.MaxValue, 255)) AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
      if(PersonneId!=null && PersonneId.Length> Math.Min(System.Int32.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
    }

    [Display(AutoGenerateField = false)]
    public System.Int32? BcId
    {
      get { return _current.BcId; }
      set
      {
        if(_current.BcId == value) return;
        var oldValue = _current.BcId;
        _current.BcId = value;
        IsDirty = true;
        ClearErrors("BcId");

        OnNotify("BcId");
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

    [Display(AutoGenerateField = false)]
    public System.String Ip
    {
      get { return _current.Ip; }
      set
      {
        // Null and empty count as equal, so changing null to "" or back leaves the row clean and
        // sends no notice.
        if((_current.Ip ?? "") == (value ?? "")) return;
        if((_current.Ip == "" ? null : _current.Ip) == (value == ""? null : value)) return;
        var oldValue = _current.Ip;
        _current.Ip = value;
        IsDirty = true;
        ClearErrors("Ip");
        // Only this property's error is cleared and checked again, so errors on other fields stay
        // as they were.
        if(Ip!=null && Ip.Length> Math.Min(System.Int32.MaxValue, 45)) AddError("Ip", string.Format(ErrorResources.ContentToLong, 45));

        OnNotify("Ip");
      }
    }

    [Display(AutoGenerateField = false)]
    public System.Int32? LieuId
    {
      get { return _current.LieuId; }
      set
      {
        if(_current.LieuId == value) return;
        var oldValue = _current.LieuId;
        _current.LieuId = value;
        IsDirty = true;
        ClearErrors("LieuId");

        OnNotify("LieuId");
      }
    }

    [Display(AutoGenerateField = false)]
    public System.String MfId
    {
      get { return _current.MfId; }
      set
      {
        if((_current.MfId ?? "") == (value ?? "")) return;
        if((_current.MfId == "" ? null : _current.MfId) == (value == ""? null : value)) return;
        var oldValue = _current.MfId;
        _current.MfId = value;
        IsDirty = true;
        ClearErrors("MfId");
        if(MfId!=null && MfId.Length> Math.Min(System.Int32.MaxValue, 255)) AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));

        OnNotify("MfId");
      }
    }

    [Display(AutoGenerateField = false)]
    public System.String PersonneId
    {
      get { return _current.PersonneId; }
      set
      {
        if((_current.PersonneId ?? "") == (value ?? "")) return;
        if((_current.PersonneId == "" ? null : _current.PersonneId) == (value == ""? null : value)) return;
        var oldValue = _current.PersonneId;
        _current.PersonneId = value;
        IsDirty = true;
        ClearErrors("PersonneId");
        if(PersonneId!=null && PersonneId.Length> Math.Min(System.Int32.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));

        OnNotify("PersonneId");
      }
    }

    [Display(AutoGenerateField = false)]
    public System.DateTime? StartTime
    {
      get { return _current.StartTime; }
      set
      {
        if(_current.StartTime == value) return;
        var oldValue = _current.StartTime;
        _current.StartTime = value;
        IsDirty = true;
        ClearErrors("StartTime");

        OnNotify("StartTime");
      }
    }

    [Display(AutoGenerateField = false)]
    public System.Int32? Statut
    {
      get { return _current.Statut; }
      set
      {
        if(_current.Statut == value) return;
        var oldValue = _current.Statut;
        _current.Statut = value;
        IsDirty = true;
        // Called after the struct is changed so the image getters read the new Statut when the
        // notices fire.
        OnStatutChanged(oldValue, value);
        ClearErrors("Statut");

        OnNotify("Statut");
      }
    }

    /// <summary>
    /// A value type, so assigning it to _original, _backup or saved copies all fields; that is what
    /// lets edits and cancels work on separate snapshots.
    /// </summary>
    private struct PresenceRecord
    {
      public System.String Installation;
      public System.Int32? BcId;
      public System.Int32 Id;
      public System.String Ip;
      public System.Int32? LieuId;
      public System.String MfId;
      public System.String PersonneId;
      public System.DateTime? StartTime;
      public System.Int32? Statut;
    }
  }
}
