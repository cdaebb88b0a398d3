/*
 * Maps rows of the import_cache table to an editable object that raises change notifications, and
 * loads, inserts, updates and deletes them as SQL text sent through WebCommand. Values are held in
 * the private struct _current, and _original keeps the last loaded or saved copy, whose id locates
 * the row for an UPDATE. Two text fields carry length limits, 255 for KeyValue and 3000 for
 * SqlStatement. Their setters check these limits on assignment, and Validate checks them again for
 * values that arrive without going through the setters. A LoadAsync overload selects the rows for
 * one remote access id within a range of days. IsProcessing blocks overlapping saves and deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
#region ImportCacheRow Class

/// <summary>
/// Represents a record of the 'import_cache' table.
/// </summary>
public  class ImportCacheRow : Row, IEditableObject
{
///<summary>
/// Number of fields
///</summary>
public const int FieldCount = 6;

/// <summary>
/// Boxed snapshot of _current taken by BeginEdit. Null means no edit is open.
/// </summary>
private object _backup;
/// <summary>
/// IsDirty at the moment BeginEdit took its snapshot; CancelEdit restores it.
/// </summary>
private bool _backupIsDirty;
/// <summary>
/// Working values behind every property. Because this is a struct, an assignment copies all six
/// fields.
/// </summary>
private ImportCacheRecord _current;
/// <summary> Holds the values of the row as last read from or written to the database. </summary>
private ImportCacheRecord _original;

/// <summary>
/// TableName carries the alias t used by the t. prefixes in SelectClause and appears only after
/// FROM. RealTableName is the bare name used by DELETE, INSERT and UPDATE.
/// </summary>
public static string TableName;
public static string RealTableName;

#region Constructors

static ImportCacheRow()
{
TableName = "import_cache t";
RealTableName = "import_cache";
}

///<summary>
/// Default constructor
///</summary>
public ImportCacheRow()
{
Validate();
}
#endregion

#region Fields Selection Clause
/// <summary>
/// This order defines the reader ordinals in LoadAsync, from 0 for bc_remote_access_id to 5 for
/// sql_statement. A custom Select must keep it.
/// </summary>
public const string SelectClause = "SELECT t.bc_remote_access_id,"+
                                                   "t.date,"+
                                                   "t.id,"+
                                                   "t.import_table_cfg_id,"+
                                                   "t.key_value,"+
                                                   "t.sql_statement";

#endregion

#region Record
private struct ImportCacheRecord
{
public int? BcRemoteAccessId;
public DateTime? Date;
public int Id;
public int? ImportTableCfgId;
public string KeyValue;
public string SqlStatement;
}
#endregion

#region Properties

#region BcRemoteAccessId
[Display(AutoGenerateField=false)]
public int? BcRemoteAccessId
{
get 
{
  return _current.BcRemoteAccessId;
}
set
{
// An unchanged value returns early, without setting IsDirty or raising a notification.
if (_current.BcRemoteAccessId==value)
{
return;
}

var oldValue = _current.BcRemoteAccessId;
_current.BcRemoteAccessId = value;
IsDirty = true;
ClearErrors("BcRemoteAccessId");
OnNotify("BcRemoteAccessId");

}

}

#endregion
#region Date
[Display(AutoGenerateField=false)]
public DateTime? Date
{
get 
{
  return _current.Date;
}
set
{
if (_current.Date==value)
{
return;
}

var oldValue = _current.Date;
_current.Date = value;
IsDirty = true;
ClearErrors("Date");
OnNotify("Date");

}

}

#endregion
#region Id
[Display(AutoGenerateField=false)]
public int Id
{
get 
{
  return _current.Id;
}
set
{
// Changing Id does not retarget the update: SaveAsync writes the new value but matches the row on
// _original.Id.
if (_current.Id==value)
{
return;
}

var oldValue = _current.Id;
_current.Id = value;
IsDirty = true;
ClearErrors("Id");
OnNotify("Id");

}

}

#endregion
#region ImportTableCfgId
[Display(AutoGenerateField=false)]
public int? ImportTableCfgId
{
get 
{
  return _current.ImportTableCfgId;
}
set
{
if (_current.ImportTableCfgId==value)
{
return;
}

var oldValue = _current.ImportTableCfgId;
_current.ImportTableCfgId = value;
IsDirty = true;
ClearErrors("ImportTableCfgId");
OnNotify("ImportTableCfgId");

}

}

#endregion
#region KeyValue
[Display(AutoGenerateField=false)]
public string KeyValue
{
get 
{
  return _current.KeyValue;
}
set
{
// Null and "" compare as equal here, so setting "" on a null KeyValue, or null on "", does nothing
// and the old value stays.
if ((_current.KeyValue ?? "")==(value ?? ""))
{
return;
}

var oldValue = _current.KeyValue;
_current.KeyValue = value;
IsDirty = true;
ClearErrors("KeyValue");
// Math.Min(int.MaxValue,255) evaluates to 255. A 256-character value is therefore still stored,
// because the assignment has already happened, and is flagged with an error rather than rejected.
if (KeyValue != null && KeyValue.Length > Math.Min(int.MaxValue,255))
{
AddError("KeyValue", string.Format(ErrorResources.ContentToLong,255));
}
OnNotify("KeyValue");

}

}

#endregion
#region SqlStatement
[Display(AutoGenerateField=false)]
public string SqlStatement
{
get 
{
  return _current.SqlStatement;
}
set
{
if ((_current.SqlStatement ?? "")==(value ?? ""))
{
return;
}

var oldValue = _current.SqlStatement;
_current.SqlStatement = value;
IsDirty = true;
ClearErrors("SqlStatement");
// The same rule with a limit of 3000 characters: a longer statement is kept and marked with an
// error.
if (SqlStatement != null && SqlStatement.Length > Math.Min(int.MaxValue,3000))
{
AddError("SqlStatement", string.Format(ErrorResources.ContentToLong,3000));
}
OnNotify("SqlStatement");

}

}

#endregion

#endregion


#region Data Operations
public void DeleteAsync(Action callback)
{
// A delete or save that is already pending makes this call return at once without invoking its
// callback.
if (IsProcessing)
{
return;
}

IsProcessing = true;

var cmd = new WebCommand
{
CommandText = "DELETE FROM " + RealTableName +
            " WHERE `id` = " + _current.Id.ToSql()
};

cmd.ExecuteNonQuery(result =>
            {
                // A failed read clears IsProcessing and rethrows, and the row keeps its RowState
                // and IsDirty.
                int re; try { re = result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback!=null)callback();
            });
}

private void OnRowChanged()
{
if (RowChanged != null) RowChanged(this);
}

public static void LoadAsync(Action<List<ImportCacheRow>> callback, RowLoader<ImportCacheRow> rowLoader = null)
{
// Only an empty Select switches back to the standard column list.
string selectClause = rowLoader == null || rowLoader.Select == ""
? SelectClause : rowLoader.Select;

selectClause = selectClause.Replace("SELECT",
rowLoader == null || !rowLoader.Distinct
? "SELECT"
: "SELECT DISTINCT");

// A non-empty Sql replaces the entire FROM part, so it must start with " FROM " and use the alias
// t.
string query = selectClause +
(rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
? " FROM " + TableName
: rowLoader.Sql);



var cmd = new WebCommand(){CommandText=query, IsSynchronizedWithDispatcher=false};
cmd.ExecuteReader(result =>
                  {
                        var list = new List<ImportCacheRow>();

                        using (var reader = result.ReadResult())
                        {
                            var select= rowLoader==null?null:rowLoader.Selector;

                            while (reader.Read())
                            {
                             // Rows read from the table are Inserted, which sends a later
                             // SaveAsync down the UPDATE path.
                             var row = new ImportCacheRow{RowState = RowState.Inserted};

                             // Id at ordinal 2 is read without a null check, so the column must
                             // always hold a value.
                             row._current = new ImportCacheRecord{

                             BcRemoteAccessId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),

                             Date = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),

                             Id = reader.GetInt32(2),

                             ImportTableCfgId = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),

                             KeyValue = reader.IsDbNull(4) ? null : reader.GetString(4),

                             SqlStatement = reader.IsDbNull(5) ? null : reader.GetString(5) };
                             // The Selector runs before the dirty flag is cleared and _original is
                             // copied, so any values it sets become part of the loaded state.
                             if (select!= null) select(reader, row);

                             // records are loaded are valid
                             row.Validate();

                             // the record hasn't been updated yet
                             row.IsDirty = false;
                             // This copy becomes the key that a later UPDATE matches on.
                             row._original = row._current;
                             list.Add(row);
                            }
                        }
                        // The callback is queued on the Silverlight dispatcher, so it runs on the
                        // UI thread.
                        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));		
                      });
}

public static void LoadAsync(int bcRemoteAccessId, DateTime start, DateTime end,
Action<List<ImportCacheRow>> callback)
{
// The lower bound is inclusive and the upper bound is end plus one day, exclusive. When start and
// end fall on the same midnight value, every row dated on that one day is selected.
var rowLoader = new RowLoader<ImportCacheRow>{
Sql = " FROM " + TableName + " WHERE bc_remote_access_id = " + bcRemoteAccessId.ToSql()+
" and date >= "+start.ToSql()+  " and date < "+ end.AddDays(1).ToSql()};
LoadAsync(callback, rowLoader);
}
#endregion

#region IEditableObject interface

public void BeginEdit()
{
// A nested BeginEdit keeps the first snapshot, but OnBeginEdit is still called every time.
if (_backup == null)
{
_backup = _current;
_backupIsDirty = IsDirty;
}
OnBeginEdit();
}

public void CancelEdit()
{
if (_backup == null)
return;
// Restores the snapshot over the working record. The empty name in the later OnNotify covers every
// field that may have reverted.
_current = (ImportCacheRecord)_backup;
_backup = null;
IsDirty = _backupIsDirty;
Validate();
OnNotify("");
}

public void EndEdit()
{
// Commits by discarding the snapshot; the current values and IsDirty stay as they are.
_backup = null;
}

protected override void OnBeginEdit()
{

}
#endregion

#region Save

/// <summary>
/// save the current record to the server
/// </summary>
public void SaveAsync(Action callback)
{
if (IsProcessing)
{
return;
}

// A row that is not dirty, or one already deleted, completes synchronously without sending a
// command.
if (IsDirty == false)
{
if (callback!=null)callback();
}
else if (RowState==RowState.Deleted)
{
if (callback!=null)callback();
}
else
{
IsProcessing = true;

var cmd = new WebCommand ();

switch (RowState)
{
// Only Detached rows are inserted; every other state, including Inserted, becomes an UPDATE.
case RowState.Detached:
// Create a new record with an auto-generated primary key
cmd.CommandText = "INSERT INTO " + RealTableName +
           " (`bc_remote_access_id`," + "`date`," + "`id`," + "`import_table_cfg_id`," + "`key_value`," + "`sql_statement`)"+
           " VALUES (" +
           _current.BcRemoteAccessId.ToSql() + "," +
           _current.Date.ToSql() + "," +
           _current.Id.ToSql() + "," +
           _current.ImportTableCfgId.ToSql() + "," +
           _current.KeyValue.ToSql() + "," +
           _current.SqlStatement.ToSql() + ");SELECT LAST_INSERT_ID();";

cmd.ExecuteScalar(result =>
            {
                // The value returned by SELECT LAST_INSERT_ID() is stored as Id and then copied
                // into _original.
                try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                _original = _current;

                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback!=null)callback();
            });
                break;

default:
// Update an existing record
cmd.CommandText =  "UPDATE " + RealTableName + " SET " +
"`bc_remote_access_id`=" + _current.BcRemoteAccessId.ToSql() + "," +
"`date`=" + _current.Date.ToSql() + "," +
"`id`=" + _current.Id.ToSql() + "," +
"`import_table_cfg_id`=" + _current.ImportTableCfgId.ToSql() + "," +
"`key_value`=" + _current.KeyValue.ToSql() + "," +
"`sql_statement`=" + _current.SqlStatement.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

// Snapshot of the values sent, so that _original records exactly what the server received even if
// edits happen before the reply.
var saved = _current;
cmd.ExecuteNonQuery(result =>
            {

                // On failure IsProcessing is reset and the exception is rethrown; _original and
                // IsDirty are left unchanged.
                int re; try { re = result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback!=null)callback();
            });
                  break;
}

}
}
#endregion
#region Validate
public override void Validate()
{
base.Validate();
// Repeats the length checks from the setters. This matters for rows built by LoadAsync and rows
// restored by CancelEdit, which fill _current directly and bypass the setters.
if (KeyValue != null && KeyValue.Length > Math.Min(int.MaxValue,255))
{
AddError("KeyValue", string.Format(ErrorResources.ContentToLong,255));
}
if (SqlStatement != null && SqlStatement.Length > Math.Min(int.MaxValue,3000))
{
AddError("SqlStatement", string.Format(ErrorResources.ContentToLong,3000));
}
}
#endregion
}
 #endregion
}
