/*
 * Holds one billing rate row (bc id, description, id, rate) and moves it between the UI and the
 * database as text SQL sent through WebCommand. Field values sit in a private struct that
 * BeginEdit and CancelEdit snapshot by copying. A second copy, _original, keeps the values last
 * read or written, so UPDATE can find the stored row by its former id. LoadAsync fills rows from a
 * reader in SelectClause column order. SaveAsync inserts detached rows and takes the new id back
 * from the database, or updates stored ones, and DeleteAsync removes by id, with the shared
 * IsProcessing flag making overlapping calls return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
public class TauxFacturationRow : Row, System.ComponentModel.IEditableObject
{
public const int FieldCount = 4;
public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.taux";
static TauxFacturationRow()
{
TableName = "taux_facturation t";
RealTableName = "taux_facturation";
}

public TauxFacturationRow() : base()
{
Validate();
}
public void BeginEdit()
{
if (_backup != null) return;
_backup = _current;
_backupIsDirty = IsDirty;
OnBeginEdit();
}
public void CancelEdit()
{
if (_backup == null)
return;
_current = (TauxFacturationRecord)_backup;
_backup = null;
IsDirty = _backupIsDirty;
Validate();
OnNotify("");
}
public void EndEdit()
{
_backup = null;
}
private object _backup;
private bool _backupIsDirty;
private TauxFacturationRecord _current;
/// <summary>
/// Set after load and after each successful save; UPDATE uses its Id as the key so an edited Id
/// still finds the stored row.
/// </summary>
private TauxFacturationRecord _original;

#region Properties
[Display(AutoGenerateField = false)]
public System.Nullable<int> BcId
{
get { return _current.BcId; }
set 
{
if (_current.BcId == value)
return;
var oldValue = _current.BcId; 
_current.BcId = value; 
IsDirty = true; 
ClearErrors("BcId");
OnNotify("BcId");
}
}
[Display(AutoGenerateField = false)]
public string Description
{
get { return _current.Description; }
set 
{
// Null and empty descriptions count as equal, so switching between them is no change.
if ((_current.Description ?? "") == (value ?? ""))
return;
if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
return;
var oldValue = _current.Description; 
_current.Description = value; 
IsDirty = true; 
ClearErrors("Description");
// The description is optional but limited to 45 characters, the same rule Validate applies.
if (Description != null && Description.Length > Math.Min(int.MaxValue, 45))
AddError("Description", string.Format(ErrorResources.ContentToLong, 45));
OnNotify("Description");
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
var oldValue = _current.Id; 
_current.Id = value; 
IsDirty = true; 
ClearErrors("Id");
OnNotify("Id");
}
}
[Display(AutoGenerateField = false)]
public System.Nullable<decimal> Taux
{
get { return _current.Taux; }
set 
{
if (_current.Taux == value)
return;
var oldValue = _current.Taux; 
_current.Taux = value; 
IsDirty = true; 
ClearErrors("Taux");
OnNotify("Taux");
}
}
#endregion
public override void Validate()
{
base.Validate();
if (Description != null && Description.Length > Math.Min(int.MaxValue, 45))
AddError("Description", string.Format(ErrorResources.ContentToLong, 45));
}

/// <summary>
/// Filters on this table's own bc_id column, with no join needed.
/// </summary>
public static void LoadAsync(int bc_id, Action<List<TauxFacturationRow>> callback)
{
var rowLoader = new RowLoader<TauxFacturationRow>
{
Sql = " FROM " + TableName + " WHERE bc_id = " + SyvoRio.Helpers.Extensions.ToSql(bc_id)
};
LoadAsync(callback, rowLoader);
}

private void OnRowChanged()
{
if (RowChanged != null)
RowChanged(this);
}
public static void LoadAsync(Action<List<TauxFacturationRow>> callback, RowLoader<TauxFacturationRow> rowLoader = null)
{
string select = (rowLoader == null || rowLoader.Select == "")
    ? SelectClause
    : rowLoader.Select;

// Handle distinct select
select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
// A given rowLoader.Sql replaces the whole FROM part, and a custom Select must keep the four
// default columns first and in order, since they are read by index.
string commandText = select 
        + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql))
        ? rowLoader.Sql
        : (" FROM " + TableName));

var command = new WebCommand
{   
    CommandText = commandText,
    IsSynchronizedWithDispatcher = false
};
command.ExecuteReader(result =>
{
    var list = new List<TauxFacturationRow>();
    using (var reader = result.ReadResult())
    {
     var selector = (rowLoader == null ? null : rowLoader.Selector);
     while (reader.Read())
     {
      var item = new TauxFacturationRow();
      item.RowState = RowState.Inserted;
      item._current.BcId = reader.IsDbNull(0) ? null : (System.Nullable<int>)reader.GetInt32(0);
      item._current.Description = reader.IsDbNull(1) ? null : reader.GetString(1);
      // The id is read without a null check, so the column must hold a value in every row.
      item._current.Id = reader.GetInt32(2);
      item._current.Taux = reader.IsDbNull(3) ? null : (System.Nullable<decimal>)reader.GetDecimal(3);
      if (selector != null)
       selector(reader, item);
      item.Validate();
      item.IsDirty = false;
      // The snapshot is taken after the selector and the dirty reset, so it holds exactly the
      // loaded values.
      item._original = item._current;
      list.Add(item);
     }
    }
    
    Deployment.Current.Dispatcher.BeginInvoke((Action)(()=> callback(list)));
  });
}

public void DeleteAsync(Action callback)
{
// A call made while another save or delete runs returns without invoking its callback.
if (IsProcessing)
return;
IsProcessing = true;
var command = new WebCommand 
{ 
CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = "+SyvoRio.Helpers.Extensions.ToSql(_current.Id)
};
command.ExecuteNonQuery(result => 
{
// Failure resets the busy flag and rethrows, leaving the state, dirty flag and callback untouched.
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

var command = new WebCommand();
if (RowState == RowState.Detached)
{
// The trailing SELECT LAST_INSERT_ID() makes the batch return the id the database assigned, which
// ExecuteScalar hands back as its result.
command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`description`,`id`,`taux`) VALUES ("
+(SyvoRio.Helpers.Extensions.ToSql(_current.BcId)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Description)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Id)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Taux)+");SELECT LAST_INSERT_ID();")))))));
command.ExecuteScalar(result => 
{
// Assigning through the Id setter dirties the row and notifies bound views; the dirty flag is
// cleared below, after _original takes the new id.
try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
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
// The WHERE uses _original.Id, so a row whose Id was edited is still found, while SET writes the
// new Id.
command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`="+SyvoRio.Helpers.Extensions.ToSql(_current.BcId)+",`description`="+SyvoRio.Helpers.Extensions.ToSql(_current.Description)+",`id`="+SyvoRio.Helpers.Extensions.ToSql(_current.Id)+",`taux`="+SyvoRio.Helpers.Extensions.ToSql(_current.Taux)+" WHERE `id` = "+SyvoRio.Helpers.Extensions.ToSql(_original.Id);
// Copy of the values being sent, so edits made during the call are not recorded as stored.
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
}

protected override void OnBeginEdit()
{
}
public static string TableName;public static string RealTableName;

/// <summary>
/// Being a struct, each assignment copies all four fields, which the backup and the _original
/// snapshots rely on.
/// </summary>
private struct TauxFacturationRecord
{
public System.Nullable<int> BcId;
public string Description;
public int Id;
public System.Nullable<decimal> Taux;
}
}
}
