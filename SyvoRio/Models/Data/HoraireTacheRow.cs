/*
 * Maps rows of the horaire_tache table to an editable object that raises change notifications, and
 * moves those rows to and from the server as SQL text sent through WebCommand. Field values live
 * in the private struct _current, while _original keeps the values last loaded or saved so that an
 * update can find the row by its stored id. LoadAsync builds a SELECT, reads each row into a new
 * object marked Inserted and not dirty, and hands the list back through the dispatcher. SaveAsync
 * issues an INSERT for Detached rows and an UPDATE otherwise, and DeleteAsync removes the row by
 * id. IsProcessing blocks a save or delete while another is pending, and BeginEdit and CancelEdit
 * snapshot and restore _current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
#region HoraireTacheRow Class

/// <summary>
/// Represents a record of the 'horaire_tache' table.
/// </summary>
public  class HoraireTacheRow : Row, IEditableObject
{
///<summary>
/// Number of fields
///</summary>
public const int FieldCount = 5;

/// <summary>
/// Boxed copy of _current taken by BeginEdit. Null means no edit is open, and both the BeginEdit
/// guard and CancelEdit test for that.
/// </summary>
private object _backup;
/// <summary>
/// IsDirty as it stood when the edit began. CancelEdit restores it, so cancelling an edit on a row
/// that was already modified leaves the row modified.
/// </summary>
private bool _backupIsDirty;
/// <summary>
/// Working values that every property reads and writes. Because this is a struct, assigning it to
/// _backup, _original or saved copies all fields at once.
/// </summary>
private HoraireTacheRecord _current;
/// <summary> Holds the values of the row as last read from or written to the database. </summary>
private HoraireTacheRecord _original;

/// <summary>
/// Table name with the alias t, which the t. prefixes in SelectClause rely on; it is used only in
/// FROM clauses. RealTableName has no alias and is used for DELETE, INSERT and UPDATE.
/// </summary>
public static string TableName;
public static string RealTableName;

#region Constructors

static HoraireTacheRow()
{
TableName = "horaire_tache t";
RealTableName = "horaire_tache";
}

///<summary>
/// Default constructor
///</summary>
public HoraireTacheRow()
{
Validate();
}
#endregion

#region Fields Selection Clause
/// <summary>
/// The column order fixes the reader ordinals in LoadAsync, from 0 for debut to 4 for id. A custom
/// Select must keep this order.
/// </summary>
public const string SelectClause = "SELECT t.debut,"+
                                                   "t.fin,"+
                                                   "t.horairecode_id,"+
                                                   "t.horaire_id,"+
                                                   "t.id";

#endregion

#region Record
private struct HoraireTacheRecord
{
public DateTime? Debut;
public DateTime? Fin;
public int? HorairecodeId;
public int? HoraireId;
public int Id;
}
#endregion

#region Properties

#region Debut
[Display(AutoGenerateField=false)]
public DateTime? Debut
{
get 
{
  return _current.Debut;
}
set
{
// Assigning a value equal to the current one returns early, so IsDirty is not set and no change
// notification is raised.
if (_current.Debut==value)
{
return;
}

var oldValue = _current.Debut;
_current.Debut = value;
IsDirty = true;
ClearErrors("Debut");
OnNotify("Debut");

}

}

#endregion
#region Fin
[Display(AutoGenerateField=false)]
public DateTime? Fin
{
get 
{
  return _current.Fin;
}
set
{
if (_current.Fin==value)
{
return;
}

var oldValue = _current.Fin;
_current.Fin = value;
IsDirty = true;
ClearErrors("Fin");
OnNotify("Fin");

}

}

#endregion
#region HorairecodeId
[Display(AutoGenerateField=false)]
public int? HorairecodeId
{
get 
{
  return _current.HorairecodeId;
}
set
{
if (_current.HorairecodeId==value)
{
return;
}

var oldValue = _current.HorairecodeId;
_current.HorairecodeId = value;
IsDirty = true;
ClearErrors("HorairecodeId");
OnNotify("HorairecodeId");

}

}

#endregion
#region HoraireId
[Display(AutoGenerateField=false)]
public int? HoraireId
{
get 
{
  return _current.HoraireId;
}
set
{
if (_current.HoraireId==value)
{
return;
}

var oldValue = _current.HoraireId;
_current.HoraireId = value;
IsDirty = true;
ClearErrors("HoraireId");
OnNotify("HoraireId");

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
if (_current.Id==value)
{
return;
}

var oldValue = _current.Id;
// Changing Id does not move the row: SaveAsync still targets _original.Id in its WHERE clause and
// writes the new value into the id column.
_current.Id = value;
IsDirty = true;
ClearErrors("Id");
OnNotify("Id");

}

}

#endregion

#endregion


#region Data Operations
public void DeleteAsync(Action callback)
{
// A call made while a save or delete is pending returns at once, and its callback is never
// invoked.
if (IsProcessing)
{
return;
}

IsProcessing = true;

// The row is targeted by its current Id value.
var cmd = new WebCommand
{
CommandText = "DELETE FROM " + RealTableName +
            " WHERE `id` = " + _current.Id.ToSql()
};

cmd.ExecuteNonQuery(result =>
            {
                // On a failed read, IsProcessing is reset before the exception is rethrown, so the
                // row can be saved or deleted again; RowState and IsDirty keep their old values.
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

public static void LoadAsync(Action<List<HoraireTacheRow>> callback, RowLoader<HoraireTacheRow> rowLoader = null)
{
// Only an empty Select falls back to the standard column list.
string selectClause = rowLoader == null || rowLoader.Select == ""
? SelectClause : rowLoader.Select;

// For example, with Distinct set and no custom Select, the query starts "SELECT DISTINCT
// t.debut,".
selectClause = selectClause.Replace("SELECT",
rowLoader == null || !rowLoader.Distinct
? "SELECT"
: "SELECT DISTINCT");

// A non-empty Sql replaces the whole FROM part, so it must begin with " FROM " and name the table
// with alias t, as the horaireId overload does.
string query = selectClause +
(rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
? " FROM " + TableName
: rowLoader.Sql);



var cmd = new WebCommand(){CommandText=query, IsSynchronizedWithDispatcher=false};
cmd.ExecuteReader(result =>
                  {
                        var list = new List<HoraireTacheRow>();

                        using (var reader = result.ReadResult())
                        {
                            var select= rowLoader==null?null:rowLoader.Selector;

                            while (reader.Read())
                            {
                             // Loaded rows are marked Inserted so that a later SaveAsync issues an
                             // UPDATE rather than an INSERT.
                             var row = new HoraireTacheRow{RowState = RowState.Inserted};

                             row._current = new HoraireTacheRecord{

                             Debut = reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0),

                             Fin = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),

                             HorairecodeId = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2),

                             HoraireId = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),

                             Id = reader.GetInt32(4) };
                             // The optional Selector runs after the standard columns are read but
                             // before the dirty flag is cleared and _original is copied. Anything
                             // it sets therefore counts as loaded state, not as an edit.
                             if (select!= null) select(reader, row);

                             // records are loaded are valid
                             row.Validate();

                             // the record hasn't been updated yet
                             row.IsDirty = false;
                             row._original = row._current;
                             list.Add(row);
                            }
                        }
                        // The list reaches the caller through the Silverlight dispatcher, so the
                        // callback runs on the UI thread even though the command was not set to
                        // synchronize with it.
                        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));		
                      });
}

public static void LoadAsync(int horaireId,
Action<List<HoraireTacheRow>> callback)
{
// For example, horaireId 7 gives " FROM horaire_tache t WHERE horaire_id = " followed by 7 as
// rendered by ToSql.
var rowLoader = new RowLoader<HoraireTacheRow>{
Sql = " FROM " + TableName + " WHERE horaire_id = " + horaireId.ToSql()};
LoadAsync(callback, rowLoader);
}
#endregion

#region IEditableObject interface

public void BeginEdit()
{
// A nested BeginEdit keeps the first snapshot and, unlike the first call, skips OnBeginEdit.
if (_backup != null) return;
_backup = _current;
_backupIsDirty = IsDirty;
OnBeginEdit();
}

public void CancelEdit()
{
if (_backup == null)
return;
// Unboxes the snapshot back over the working record. The later OnNotify passes an empty name
// because any of the fields may have reverted.
_current = (HoraireTacheRecord)_backup;
_backup = null;
IsDirty = _backupIsDirty;
Validate();
OnNotify("");
}

public void EndEdit()
{
// Commits the edit by dropping the snapshot; the edited values stay in _current and IsDirty is
// left unchanged.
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

// A row that is not dirty, or one already deleted, needs no command, so its callback runs
// synchronously.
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
// Only Detached rows are inserted. Every other state, including the Inserted rows that LoadAsync
// creates, falls through to the UPDATE branch.
case RowState.Detached:
// Create a new record with an auto-generated primary key
cmd.CommandText = "INSERT INTO " + RealTableName +
           " (`debut`," + "`fin`," + "`horairecode_id`," + "`horaire_id`," + "`id`)"+
           " VALUES (" +
           _current.Debut.ToSql() + "," +
           _current.Fin.ToSql() + "," +
           _current.HorairecodeId.ToSql() + "," +
           _current.HoraireId.ToSql() + "," +
           _current.Id.ToSql() + ");SELECT LAST_INSERT_ID();";

cmd.ExecuteScalar(result =>
            {
                // The scalar result is converted and stored as Id, then copied into _original so
                // that later updates find the new row.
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
"`debut`=" + _current.Debut.ToSql() + "," +
"`fin`=" + _current.Fin.ToSql() + "," +
"`horairecode_id`=" + _current.HorairecodeId.ToSql() + "," +
"`horaire_id`=" + _current.HoraireId.ToSql() + "," +
"`id`=" + _current.Id.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

// Captures the values being sent, so that _original matches what the server received even if
// properties change before the reply arrives.
var saved = _current;
cmd.ExecuteNonQuery(result =>
            {

                // A failure resets IsProcessing and rethrows without touching _original or
                // IsDirty.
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
/// <summary>
/// Adds no field rules beyond the base class. It runs from the constructor, from LoadAsync and from
/// CancelEdit.
/// </summary>
public override void Validate()
{
base.Validate();
}
#endregion
}
 #endregion
}
