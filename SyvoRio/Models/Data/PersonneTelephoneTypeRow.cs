/*
 * Holds one person's row of four telephone type ids and moves it between the UI and the database
 * as text SQL sent through WebCommand. Field values live in a private struct, so BeginEdit and
 * CancelEdit can snapshot and restore them by plain copying, and each setter marks the row dirty
 * and raises a change notification. LoadAsync builds rows from a reader in SelectClause column
 * order and marks them as stored. SaveAsync then chooses INSERT or UPDATE from RowState, and
 * DeleteAsync removes the row by person id. Both writers share the IsProcessing flag, so a call
 * made while another is in flight is ignored.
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
public class PersonneTelephoneTypeRow : Row, System.ComponentModel.IEditableObject
{
public const int FieldCount = 5;
/// <summary>
/// FieldCount matches the five columns of SelectClause, and LoadAsync reads those columns by
/// position in exactly this order.
/// </summary>
public const string SelectClause = "SELECT t.personne_id,t.telephone1_type_id,t.telephone2_type_id,t.telephone3_type_id,t.telephone4_type_id";
/// <summary>
/// TableName carries the alias t that SelectClause and the join in LoadAsync refer to, while
/// RealTableName is the bare name used by INSERT, UPDATE and DELETE, which take no alias.
/// </summary>
static PersonneTelephoneTypeRow()
{
TableName = "personne_telephone_type t";
RealTableName = "personne_telephone_type";
}

public PersonneTelephoneTypeRow() : base()
{
// Validating at once means a new row with no PersonneId already reports the mandatory-field error.
Validate();
}
public void BeginEdit()
{
// Only the first BeginEdit takes a snapshot; later calls before EndEdit or CancelEdit keep it, so
// cancelling returns to the state before the first call.
if (_backup != null) return;
// Boxing the struct copies it, so later setter changes to _current do not reach the backup.
_backup = _current;
_backupIsDirty = IsDirty;
OnBeginEdit();
}
public void CancelEdit()
{
if (_backup == null)
return;
// Restores both the fields and the dirty flag, then re-runs Validate so errors match the restored
// values; the empty name passed to OnNotify stands for the whole row, since any field may have
// changed.
_current = (PersonneTelephoneTypeRecord)_backup;
_backup = null;
IsDirty = _backupIsDirty;
Validate();
OnNotify("");
}
public void EndEdit()
{
// Keeps the edits and the dirty flag and only drops the snapshot, so the next BeginEdit can take a
// fresh one.
_backup = null;
}
private object _backup;
private bool _backupIsDirty;
/// <summary>
/// Key last read from or written to the database; UPDATE matches on it so that a changed PersonneId
/// rewrites the stored row instead of missing it.
/// </summary>
private string _originalPersonneId;
private PersonneTelephoneTypeRecord _current;
#region Properties
[Display(AutoGenerateField = false)]
public string PersonneId
{
get { return _current.PersonneId; }
set 
{
// Null and empty count as the same value, so setting "" on a null id, or the reverse, neither
// dirties the row nor notifies.
if ((_current.PersonneId ?? "") == (value ?? ""))
return;
if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
return;
var oldValue = _current.PersonneId; 
_current.PersonneId = value; 
IsDirty = true; 
ClearErrors("PersonneId");
// The id is mandatory and limited to 255 characters; these checks mirror Validate so errors appear
// on each edit.
if (string.IsNullOrWhiteSpace(PersonneId))
AddError("PersonneId", ErrorResources.MandatoryField);
if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
OnNotify("PersonneId");
}
}
[Display(AutoGenerateField = false)]
public System.Nullable<int> Telephone1TypeId
{
get { return _current.Telephone1TypeId; }
set 
{
if (_current.Telephone1TypeId == value)
return;
var oldValue = _current.Telephone1TypeId; 
_current.Telephone1TypeId = value; 
IsDirty = true; 
ClearErrors("Telephone1TypeId");
OnNotify("Telephone1TypeId");
}
}
[Display(AutoGenerateField = false)]
public System.Nullable<int> Telephone2TypeId
{
get { return _current.Telephone2TypeId; }
set 
{
if (_current.Telephone2TypeId == value)
return;
var oldValue = _current.Telephone2TypeId; 
_current.Telephone2TypeId = value; 
IsDirty = true; 
ClearErrors("Telephone2TypeId");
OnNotify("Telephone2TypeId");
}
}
[Display(AutoGenerateField = false)]
public System.Nullable<int> Telephone3TypeId
{
get { return _current.Telephone3TypeId; }
set 
{
if (_current.Telephone3TypeId == value)
return;
var oldValue = _current.Telephone3TypeId; 
_current.Telephone3TypeId = value; 
IsDirty = true; 
ClearErrors("Telephone3TypeId");
OnNotify("Telephone3TypeId");
}
}
[Display(AutoGenerateField = false)]
public System.Nullable<int> Telephone4TypeId
{
get { return _current.Telephone4TypeId; }
set 
{
if (_current.Telephone4TypeId == value)
return;
var oldValue = _current.Telephone4TypeId; 
_current.Telephone4TypeId = value; 
IsDirty = true; 
ClearErrors("Telephone4TypeId");
OnNotify("Telephone4TypeId");
}
}
#endregion
public override void Validate()
{
base.Validate();
if (string.IsNullOrWhiteSpace(PersonneId))
AddError("PersonneId", ErrorResources.MandatoryField);
if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
}

/// <summary>
/// The join keeps only rows whose personne record has the given bc_id.
/// </summary>
public static void LoadAsync(int bcId, Action<List<PersonneTelephoneTypeRow>> callback)
{
var rowLoader = new RowLoader<PersonneTelephoneTypeRow>
{
Sql = " FROM " + TableName + " JOIN personne p on t.personne_id = p.id where p.bc_id = " + SyvoRio.Helpers.Extensions.ToSql(bcId)
};
LoadAsync(callback, rowLoader);
}

private void OnRowChanged()
{
if (RowChanged != null)
RowChanged(this);
}
public static void LoadAsync(Action<List<PersonneTelephoneTypeRow>> callback, RowLoader<PersonneTelephoneTypeRow> rowLoader = null)
{
// An empty Select falls back to SelectClause; a custom one must still list the five columns first
// and in the same order, because the reader reads them by index.
string select = (rowLoader == null || rowLoader.Select == "")
    ? SelectClause
    : rowLoader.Select;

// Handle distinct select
select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
// A given rowLoader.Sql replaces the whole FROM part, joins and WHERE included, so it must name
// the table with the alias itself.
string commandText = select 
        + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql))
        ? rowLoader.Sql
        : (" FROM " + TableName));

// The reader callback is not synchronized with the dispatcher, so rows are built where the result
// arrives and only the final callback is posted to the UI dispatcher.
var command = new WebCommand
{   
    CommandText = commandText,
    IsSynchronizedWithDispatcher = false
};
command.ExecuteReader(result =>
{
    var list = new List<PersonneTelephoneTypeRow>();
    using (var reader = result.ReadResult())
    {
     var selector = (rowLoader == null ? null : rowLoader.Selector);
     while (reader.Read())
     {
      var item = new PersonneTelephoneTypeRow();
      // Inserted marks a row that already exists in the database, which makes SaveAsync issue
      // UPDATE rather than INSERT.
      item.RowState = RowState.Inserted;
      item._current.PersonneId = reader.GetString(0);
      // Records the loaded key for the WHERE clause of a later UPDATE.
      item._originalPersonneId = item._current.PersonneId;
      item._current.Telephone1TypeId = reader.IsDbNull(1) ? null : (System.Nullable<int>)reader.GetInt32(1);
      item._current.Telephone2TypeId = reader.IsDbNull(2) ? null : (System.Nullable<int>)reader.GetInt32(2);
      item._current.Telephone3TypeId = reader.IsDbNull(3) ? null : (System.Nullable<int>)reader.GetInt32(3);
      item._current.Telephone4TypeId = reader.IsDbNull(4) ? null : (System.Nullable<int>)reader.GetInt32(4);
      // The optional selector can read extra columns beyond index 4 or adjust the item after the
      // default fields are set.
      if (selector != null)
       selector(reader, item);
      item.Validate();
      // Clearing the dirty flag comes last, since the selector may have gone through setters that
      // set it.
      item.IsDirty = false;
      list.Add(item);
     }
    }
    
    Deployment.Current.Dispatcher.BeginInvoke((Action)(()=> callback(list)));
  });
}

public void DeleteAsync(Action callback)
{
// A call made while another save or delete runs is dropped without invoking its callback.
if (IsProcessing)
return;
IsProcessing = true;
var command = new WebCommand 
{ 
CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = "+SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId)
};
command.ExecuteNonQuery(result => 
{
// On failure the busy flag is reset so the row can be retried, and the exception is rethrown,
// leaving state, dirty flag and callback untouched.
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
// A clean row or an already deleted one needs no command, but the callback still runs so callers
// can chain saves.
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
// Detached marks a row never stored; any other state that is not deleted is treated as present and
// updated.
if (RowState == RowState.Detached)
{
command.CommandText = "INSERT INTO " + RealTableName + " (`personne_id`,`telephone1_type_id`,`telephone2_type_id`,`telephone3_type_id`,`telephone4_type_id`) VALUES ("
+(SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Telephone1TypeId)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Telephone2TypeId)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Telephone3TypeId)+(","
+(SyvoRio.Helpers.Extensions.ToSql(_current.Telephone4TypeId)+")")))))))));
// The id is captured now so that an edit made while the command runs does not become the stored
// key.
var savedPersonneId = _current.PersonneId;
command.ExecuteNonQuery(result => 
{
try { result.ReadResult(); } catch { IsProcessing = false; throw; }
_originalPersonneId = savedPersonneId;
RowState = RowState.Inserted;
IsProcessing = false;
IsDirty = false;

if (callback != null)
callback();
});
}
else
{
// Matches on the previously stored id, falling back to the current one when no load or save has
// set it, so a changed PersonneId renames the stored row.
command.CommandText = "UPDATE " + RealTableName + " SET `personne_id`="+SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId)+",`telephone1_type_id`="+SyvoRio.Helpers.Extensions.ToSql(_current.Telephone1TypeId)+",`telephone2_type_id`="+SyvoRio.Helpers.Extensions.ToSql(_current.Telephone2TypeId)+",`telephone3_type_id`="+SyvoRio.Helpers.Extensions.ToSql(_current.Telephone3TypeId)+",`telephone4_type_id`="+SyvoRio.Helpers.Extensions.ToSql(_current.Telephone4TypeId)+" WHERE `personne_id` = "+SyvoRio.Helpers.Extensions.ToSql(_originalPersonneId ?? _current.PersonneId);
var savedPersonneId = _current.PersonneId;
command.ExecuteNonQuery(result => 
{
try { result.ReadResult(); } catch { IsProcessing = false; throw; }
_originalPersonneId = savedPersonneId;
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

private struct PersonneTelephoneTypeRecord
{
public string PersonneId;
public System.Nullable<int> Telephone1TypeId;
public System.Nullable<int> Telephone2TypeId;
public System.Nullable<int> Telephone3TypeId;
public System.Nullable<int> Telephone4TypeId;
}
}
}
