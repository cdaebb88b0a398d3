/*
 * Holds one row of the puce table and loads, saves and deletes such rows through WebCommand SQL
 * text. Field values live in a private struct, while dirty state, row state and validation errors
 * come from the Row base. Every static loader builds a RowLoader whose Sql tail is appended to the
 * fixed eight-column select, and the shared LoadAsync maps reader rows into PuceRow objects. An
 * optional selector can read a ninth column, and the finished list is handed back through the
 * dispatcher. SaveAsync chooses INSERT or UPDATE from RowState and matches the UPDATE on the id as
 * loaded. Other static helpers run bulk updates and deletes, and two string helpers work on chip
 * ids.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.DataVisualization;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls;
namespace SyvoRio.Models.Data
{
public class PuceRow : Row, System.ComponentModel.IEditableObject
{
    /// <summary>
    /// Matches the eight columns of SelectClause, so a selector that reads extra columns starts at
    /// reader index 8.
    /// </summary>
    public const  int FieldCount = 8;
/// <summary>
/// The column order fixes the reader indexes 0 to 7 used in LoadAsync; LoadEducatricesAsync repeats
/// this list after its UNION, so both must stay in step.
/// </summary>
public const  string SelectClause = "SELECT t.bc_id,t.code,t.date,t.id,t.installation_id,t.ip,t.server,t.type";
/// <summary>
/// Assigning the struct _current to this object field boxes a copy, so edits made after BeginEdit
/// leave the snapshot unchanged.
/// </summary>
private  object _backup;
private  bool _backupIsDirty;
private  PuceRecord _current;
/// <summary>
/// The alias t is relied on by SelectClause and by every Sql tail built below.
/// </summary>
public static  string TableName = "puce t";
public static  string RealTableName = "puce";
/// <summary>
/// Shared by all rows; IdCalc strips it from Id for display.
/// </summary>
public static  string Prefix;
private  string _personneId;
/// <summary>
/// Id as loaded or last saved. UPDATE matches on it, so an edited Id still updates the stored row;
/// it is null for a row never loaded or saved.
/// </summary>
private  string _originalId;
public PuceRow()
{
// A new row has a null Id, so this records the mandatory-field error for Id straight away.
Validate();
}
public  void BeginEdit()
{
// Nested BeginEdit calls keep the first snapshot until EndEdit or CancelEdit clears it.
if (_backup != null) return;
_backup = _current;
_backupIsDirty = IsDirty;
OnBeginEdit();
}
public  void CancelEdit()
{
if (_backup == null)
{
return; //to avoid double call 
}

// Restores the values and the dirty flag, then re-validates to rebuild errors for them; OnNotify
// gets an empty name rather than one property, since any field may have changed.
_current = (PuceRecord)_backup;
_backup = null;
IsDirty = _backupIsDirty;
Validate();
OnNotify("");
}
public  void DeleteAsync(Action callback)
{
// A delete requested while a save or delete is in flight is dropped, and its callback is not
// called.
if (IsProcessing)
{
return;
}

IsProcessing = true;
var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
command.ExecuteNonQuery(result =>
{
// On a failed result IsProcessing is reset so the row can be tried again; the exception propagates
// and RowState stays unchanged.
try { result.ReadResult(); } catch { IsProcessing = false; throw; }
RowState = RowState.Deleted;
IsProcessing = false;
IsDirty = false;
if (callback != null)
{
callback();
}

});
}
public  void EndEdit()
{
// Keeps the edited values and drops the snapshot; IsDirty stays as the edits left it.
_backup = null;
}
protected  override void OnBeginEdit()
{}
private  void OnRowChanged()
{
if (RowChanged != null)
{
RowChanged(this);
}

}
public static  void LoadAsync(Action<List<PuceRow>> callback, RowLoader<PuceRow> rowLoader = null)
{
var sql = (rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause);
// The replace runs before the Sql tail is appended, so SELECTs inside the tail's subqueries are
// untouched. With Distinct set, "SELECT t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...".
sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT"));
// A custom tail must supply its own FROM clause, or begin with a comma that adds columns ahead of
// it.
var cmdText = sql + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
var command = new WebCommand
{
CommandText = cmdText,
IsSynchronizedWithDispatcher = false
};
command.ExecuteReader(result =>
{
var reader = result.ReadResult();
var list = new List<PuceRow>();
try
{
var selector = (rowLoader == null ? null : rowLoader.Selector);
while (reader.Read())
{
var row = new PuceRow();
// Loaded rows are marked Inserted, meaning they already exist, so SaveAsync will issue an UPDATE
// for them.
row.RowState = RowState.Inserted;
row._current = new PuceRecord
{
BcId = reader.IsDbNull(0) ? (int?) null : reader.GetInt32(0),
Code = reader.IsDbNull(1) ? (string) null : reader.GetString(1),
Date = reader.IsDbNull(2) ? (DateTime?) null : reader.GetDateTime(2),
Id = reader.GetString(3),
InstallationId = reader.IsDbNull(4) ? (int?) null : reader.GetInt32(4),
Ip = reader.IsDbNull(5) ? (string) null : reader.GetString(5),
Server = reader.IsDbNull(6) ? (string) null : reader.GetString(6),
Type = reader.IsDbNull(7) ? (int?) null : reader.GetInt32(7),
};
// Runs after the record is filled, so the selector can set extra properties from columns beyond
// index 7.
if (selector != null)
{
selector(reader, row);
}

row.Validate();
// Cleared after Validate so a freshly loaded row counts as unchanged, even when it carries
// validation errors.
row.IsDirty = false;
row._originalId = row._current.Id;
list.Add(row);
}

}
finally 
{
// The reader is disposed even if mapping throws; in that case the callback is never called.
if (reader != null)
{
reader.Dispose();
}

}
Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
});
}
public  void SaveAsync(Action callback)
{
// A save during another operation is dropped without a callback, while a clean or deleted row
// calls back at once without sending any command.
if (IsProcessing)
{
return;
}
else if (!IsDirty)
{
if (callback != null)
{
callback();
}

}
else if (RowState == RowState.Deleted)
{
if (callback != null)
{
callback();
}

}
else
{
IsProcessing = true;
var command = new WebCommand();
// Captured before the command runs so that _originalId becomes the id actually written, even if Id
// changes while the save is in flight.
var savedId = _current.Id;
// Detached marks a row never stored, so it gets an INSERT; every other state gets an UPDATE.
if (RowState == RowState.Detached)
{
//puce
command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`code`,`date`,`id`,`installation_id`,`ip`,`server`,`type`) VALUES (" + _current.BcId.ToSql() + "," + _current.Code.ToSql() + "," + _current.Date.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Ip.ToSql() + "," + _current.Server.ToSql() + "," + _current.Type.ToSql() + ")";
}
else
{
// For example, a row loaded as "A1" whose Id was set to "B2" produces SET `id`='B2' ... WHERE `id`
// = 'A1'.
command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`code`=" + _current.Code.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`ip`=" + _current.Ip.ToSql() + ",`server`=" + _current.Server.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + (_originalId ?? _current.Id).ToSql();
}

command.ExecuteNonQuery(result =>
{
try { result.ReadResult(); } catch { IsProcessing = false; throw; }
// Once saved, the row counts as stored, so the next save issues an UPDATE.
RowState = RowState.Inserted;
_originalId = savedId;
IsProcessing = false;
IsDirty = false;
if (callback != null)
{
callback();
}

});
}

}
public  override void Validate()
{
base.Validate();
// Math.Min(int.MaxValue,45) is simply 45. The limits are Code 45, Id 20, Ip 45 and Server 255, and
// the setters repeat them, so both places must change together.
if (Code != null && Code.Length > Math.Min(int.MaxValue,45))
{
AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
}
if (string.IsNullOrWhiteSpace(Id))
{
AddError("Id", ErrorResources.MandatoryField);
}
if (Id != null && Id.Length > Math.Min(int.MaxValue,20))
{
AddError("Id", String.Format(ErrorResources.ContentToLong, 20));
}
if (Ip != null && Ip.Length > Math.Min(int.MaxValue,45))
{
AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
}
if (Server != null && Server.Length > Math.Min(int.MaxValue,255))
{
AddError("Server", String.Format(ErrorResources.ContentToLong, 255));
}
}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  int? BcId
{
get
{
return _current.BcId;
}
set
{
// Setting an equal value returns early, so IsDirty and the change notification are skipped.
if (_current.BcId == value)
{
return;
}

var prev = _current.BcId;
_current.BcId = value;
IsDirty = true;
ClearErrors("BcId");
OnNotify("BcId");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  string Code
{
get
{
return _current.Code;
}
set
{
// Null and "" count as equal, so setting "" on a null Code changes nothing.
if ((_current.Code ?? "") == (value ?? ""))
{
return;
}

if ((_current.Code == "" ? null : _current.Code) == (value == "" ? null : value))
{
return;
}

var prev = _current.Code;
_current.Code = value;
IsDirty = true;
ClearErrors("Code");
// Only Code's own rules are rechecked here; errors on other fields are left as they are.
if (Code != null && Code.Length > Math.Min(int.MaxValue,45))
{
AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
}
OnNotify("Code");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  DateTime? Date
{
get
{
return _current.Date;
}
set
{
if (_current.Date == value)
{
return;
}

var prev = _current.Date;
_current.Date = value;
IsDirty = true;
ClearErrors("Date");
OnNotify("Date");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  string Id
{
get
{
return _current.Id;
}
set
{
if ((_current.Id ?? "") == (value ?? ""))
{
return;
}

if ((_current.Id == "" ? null : _current.Id) == (value == "" ? null : value))
{
return;
}

var prev = _current.Id;
_current.Id = value;
IsDirty = true;
ClearErrors("Id");
// Clearing Id adds the mandatory error again, and the length limit is rechecked as well.
if (string.IsNullOrWhiteSpace(Id))
{
AddError("Id", ErrorResources.MandatoryField);
}
if (Id != null && Id.Length > Math.Min(int.MaxValue,20))
{
AddError("Id", String.Format(ErrorResources.ContentToLong, 20));
}
OnNotify("Id");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  int? InstallationId
{
get
{
return _current.InstallationId;
}
set
{
if (_current.InstallationId == value)
{
return;
}

var prev = _current.InstallationId;
_current.InstallationId = value;
IsDirty = true;
ClearErrors("InstallationId");
OnNotify("InstallationId");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  string Ip
{
get
{
return _current.Ip;
}
set
{
if ((_current.Ip ?? "") == (value ?? ""))
{
return;
}

if ((_current.Ip == "" ? null : _current.Ip) == (value == "" ? null : value))
{
return;
}

var prev = _current.Ip;
_current.Ip = value;
IsDirty = true;
ClearErrors("Ip");
if (Ip != null && Ip.Length > Math.Min(int.MaxValue,45))
{
AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
}
OnNotify("Ip");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  string Server
{
get
{
return _current.Server;
}
set
{
if ((_current.Server ?? "") == (value ?? ""))
{
return;
}

if ((_current.Server == "" ? null : _current.Server) == (value == "" ? null : value))
{
return;
}

var prev = _current.Server;
_current.Server = value;
IsDirty = true;
ClearErrors("Server");
if (Server != null && Server.Length > Math.Min(int.MaxValue,255))
{
AddError("Server", String.Format(ErrorResources.ContentToLong, 255));
}
OnNotify("Server");
}

}
[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
public  int? Type
{
get
{
return _current.Type;
}
set
{
if (_current.Type == value)
{
return;
}

var prev = _current.Type;
_current.Type = value;
IsDirty = true;
ClearErrors("Type");
OnNotify("Type");
}

}
// From table puce

/// <summary>
/// Load puces non attribuées du bc
/// </summary>
/// <param name="bc"></param>
/// <param name="callback"></param>
public static  void LoadPuceDispoAsync(int bc, Action<List<PuceRow>> callback)
{
// Loads puces of this bc that no personne of the same bc holds, either directly or through
// educatrice_puce; bc fills all three {0} slots.
var rowLoader = new RowLoader<PuceRow>
{
Sql = string.Format(@" FROM puce t 
                        WHERE not exists (                        
                        SELECT 1 
                                FROM personne pe 
                                WHERE pe.bc_id = {0} AND pe.puce_id IS NOT NULL and pe.puce_id = t.id)
                        
                        and not exists (                        
                        SELECT 1 
                                FROM educatrice_puce ep 
                                INNER JOIN personne pe2 ON pe2.id = ep.personne_id
                                WHERE pe2.bc_id = {0} AND ep.puce_id IS NOT NULL and ep.puce_id = t.id)
                        
                        AND t.bc_id = {0}",bc.ToSql())
};
LoadAsync(callback, rowLoader);
}
public static  void LoadPuceAccesDispoAsync(int bc, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " from puce t where not exists (select 1 from personne pe where t.id = pe.puce_id) and not exists (select 1 from educatrice_puce ep where t.id = ep.puce_id) and t.bc_id = " + bc.ToSql() + " AND t.type = " + (int)TypePuce.Acces + ""
};
LoadAsync(callback, rowLoader);
}
public static  void LoadPuceTableauDispoAsync(int bc, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " from puce t where not exists (select 1 from personne pe where t.id = pe.puce_id) and not exists (select 1 from educatrice_puce ep where t.id = ep.puce_id) and t.bc_id = " + bc.ToSql() + " AND t.type = " + (int)TypePuce.Tableau + ""
};
LoadAsync(callback, rowLoader);
}
public static  void LoadAsync(int bc, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = @",COALESCE(p.id,pe.id,null) FROM " + TableName + @" LEFT OUTER JOIN personne p ON p.puce_id = t.id AND p.bc_id = " + bc.ToSql() + @" LEFT OUTER JOIN educatrice_puce ep ON ep.puce_id = t.id LEFT OUTER JOIN personne pe ON pe.id = ep.personne_id AND pe.bc_id = " + bc.ToSql() + @" WHERE t.bc_id = " + bc.ToSql() + @"",
Selector = LoadPuces
};
LoadAsync(callback, rowLoader);
}
public static  void LoadByIdAsync(string puceId, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " FROM " + TableName + " WHERE t.id = " + puceId.ToSql() + ""
};
LoadAsync(callback, rowLoader);
}
public static  void LoadAllAsync(TypePuce? type, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " FROM " + TableName + "" + (type == null ? "" : " where type = " + (int)type)
};
LoadAsync(callback, rowLoader);
}
public static  void LoadAccesAsync(int bc, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " FROM " + TableName + " where type = " + (int)TypePuce.Acces + " AND bc_id = " + bc.ToSql()
};
LoadAsync(callback, rowLoader);
}
public static  void LoadTableauAsync(int bc, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " FROM " + TableName + " where type = " + (int)TypePuce.Tableau + " AND bc_id = " + bc.ToSql()
};
LoadAsync(callback, rowLoader);
}
public static  void LoadEducatriceAsync(string personne, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " FROM " + TableName + " INNER JOIN educatrice_puce ep ON ep.puce_id = t.id WHERE ep.personne_id = " + personne.ToSql() + ""
};
LoadAsync(callback, rowLoader);
}
public static  void LoadPersonneAsync(string personne, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = " FROM " + TableName + " LEFT OUTER JOIN educatrice_puce ep ON ep.puce_id = t.id LEFT OUTER JOIN personne p ON p.puce_id = t.id WHERE ep.personne_id = " + personne.ToSql() + " OR p.id = " + personne.ToSql() + ""
};
LoadAsync(callback, rowLoader);
}
public static  void LoadEducatricesAsync(int bc, Action<List<PuceRow>> callback)
{
var rowLoader = new RowLoader<PuceRow>
{
Sql = @",p1.id FROM " + TableName + @" INNER JOIN personne p1 ON p1.puce_id = t.id WHERE t.bc_id = " + bc.ToSql() + @" AND p1.personne_type_id = " + (int)PersonneType.Educatrice + @" UNION SELECT t.bc_id,t.code,t.date,t.id,t.installation_id,t.ip,t.server,t.type,p.id FROM " + TableName + @" INNER JOIN educatrice_puce ep ON ep.puce_id = t.id INNER JOIN personne p ON ep.personne_id = p.id WHERE t.bc_id = " + bc.ToSql() + @" AND p.personne_type_id = " + (int)PersonneType.Educatrice + "",
Selector = LoadPuces
};
LoadAsync(callback, rowLoader);
}
private static  void LoadPuces(WebReader w,PuceRow r)
{
// Column 8 exists only when the loader's Sql adds it, so this selector is used just with such
// queries.
r.PersonneId = w.IsDbNull(8) ? (string) null : w.GetString(8);
}
public static  void RemovePuceAsync(string puceId, int bcId, Action callback)
{
var command = new WebCommand
{
CommandText = string.Format(@"DELETE FROM educatrice_puce WHERE puce_id = {0};
                                                  UPDATE personne SET puce_id = null WHERE puce_id = {0} and bc_id = {1};
                                                  DELETE FROM horaire_installation_puce WHERE puce_id = {0};", puceId.ToSql(), bcId)
};
command.ExecuteNonQuery(result =>
{
if (callback != null)
{
callback();
}

});
}
public static  void UpdateServerAsync(int bcId, string oldServerName, string newServerName, Action callback)
{
var command = new WebCommand { CommandText = "UPDATE puce SET"
+ "`server`=" + newServerName.ToSql() + " WHERE `bc_id` = " + bcId.ToSql() + " AND `server` <=> " + oldServerName.ToSql() + "" };
command.ExecuteNonQuery(result =>
{
if (callback != null)
{
callback();
}

});
}
public static  void UpdateIpAndInstallationAsync(int bcId,string oldIp,string newIp, int? oldInstallation, int? newInstallation, Action callback)
{
// Only rows matching both the old ip and the old installation, each compared null-safe, get the
// new values.
var command = new WebCommand { CommandText = "UPDATE puce SET"
+ "`ip`=" + newIp.ToSql() + ",`installation_id`=" + newInstallation.ToSql() + " WHERE `bc_id` = " + bcId.ToSql() + " AND `ip` <=> " + oldIp.ToSql() + " AND `installation_id` <=> " + oldInstallation.ToSql() + "" };
command.ExecuteNonQuery(result =>
{
if (callback != null)
{
callback();
}

});
}
public  string PersonneId
{
get
{
return _personneId;
}
set
{
_personneId = value;
}

}
/// <summary>
/// Reverses the byte order of a 16-character chip id.
/// </summary>
public static  string ReversePuceId(string s)
{
//code[16]  : "CAFE0200010049A0"

if (s == null) return "ERR_N"; 
// Null or a wrong length returns a marker string instead of throwing.
if (s.Length != 16)
    return "ERR_L";

string tmp0 = s.Substring(14,2); //A0
string tmp1 = s.Substring(12,2); //49
string tmp2 = s.Substring(10,2); //00
string tmp3 = s.Substring(8,2);  //01
string tmp4 = s.Substring(6,2);  //00
string tmp5 = s.Substring(4,2);  //02
string tmp6 = s.Substring(2,2);  //FE
string tmp7 = s.Substring(0,2);  //CA
// The eight two-character pairs are joined in reverse order, so "0123456789ABCDEF" becomes
// "EFCDAB8967452301".
string ret = tmp0+tmp1+tmp2+tmp3+tmp4+tmp5+tmp6+tmp7;

return ret.ToUpper();
}
public static  string CommonPrefix(List<string> list)
{
    // Returns the longest prefix shared by every string: an empty list gives "" and a single item
    // gives itself. For ["AB12","AB34","A"], k=0 matches 'A', and at k=1 the length of "A" stops
    // it, returning "A".
    if(list.Count == 0)
    {
        return "";
    }
    else if(list.Count == 1)
    {
        return list[0];
    }
    else
    {
        int k = 0;
        string s0 = list[0];
        while(k < s0.Length)
        {
            char c = s0[k];
            foreach(string s in list)
            {
                if(s.Length <= k || s[k] != c)
                {
                    return list[0].Substring(0,k);
                }
            }
            k++;
        }
    }
    // Reached when all of list[0] is a prefix of every other string.
    return list[0];
}
//coupe le prefix
public  string IdCalc
{
get
{
// Replace removes every occurrence of Prefix, not only a leading one; with Prefix "AB", Id
// "AB12AB" gives "12".
if (Prefix != "")
{
if (this.Id.Contains(Prefix))
return this.Id.Replace(Prefix,"");
else
return Id;
}
return Id;
}

}

public  string CodeCalc
{
    get
    {
        // Falls back to IdCalc when Code is null or empty.
        if (Code == null || Code=="")
            return IdCalc;
        else
            return Code;

    }
}


public  string PuceType
{
    get
    {
        // Any other type, including null, is shown as Acces.
        if (Type == (int)TypePuce.Tableau)
            return ApplicationStrings.Tableau;
        else
            return ApplicationStrings.Acces;
    }
}
/// <summary>
/// A value type, so copying _current into _backup snapshots all eight fields at once.
/// </summary>
private  struct PuceRecord
{
public  int? BcId;
public  string Code;
public  DateTime? Date;
public  string Id;
public  int? InstallationId;
public  string Ip;
public  string Server;
public  int? Type;
}

}

}
