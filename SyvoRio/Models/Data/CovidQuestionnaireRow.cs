/*
 * Maps rows of the covid_questionnaire table to an editable object that raises change
 * notifications, and moves them to and from the server as SQL text sent through WebCommand.
 * Reading starts in LoadAsync. The filtered overload builds a FROM/JOIN/WHERE tail and a selector.
 * The general overload puts the 22-column select list in front of that tail, reads each result row
 * into a record struct, lets the selector fill the two note fields, then validates the row and
 * snapshots it as _original. Property setters change _current, mark the row dirty and notify.
 * SaveAsync picks INSERT or UPDATE from RowState, and DeleteAsync removes the row by Id; both
 * return early while IsProcessing is set.
 */
using SyvoRio.Helpers;using System.ComponentModel;using System.ComponentModel.DataAnnotations;using System.Windows;using System;using Telerik.Windows.Controls.ScheduleView;using System.Collections.Generic;using System.Linq;using System.Xml.Linq;using SyvoRio;namespace SyvoRio.Models.Data{ 
public class CovidQuestionnaireRow : Row, System.ComponentModel.IEditableObject

{

/// <summary>
/// Holds every column value plus the two computed note fields. Because it is a value type,
/// assigning it to _backup or _original takes a copy, and rollback and the UPDATE's original-id
/// lookup rely on that.
/// </summary>
private struct CovidQuestionnaireRecord
{
public bool NoteVisible;
public String Note;
public bool AttenteTest;
public int BcId;
public DateTime Date;
public int Id;
public bool LettreSantePublique;
public bool MedicamentTemperature;
public string PersonneFormulaireId;
public string PersonneId;
public bool Question1;
public bool Question10;
public bool Question2;
public bool Question3;
public bool Question4;
public bool Question5;
public bool Question6;
public bool Question7;
public bool Question8;
public bool Question9;
public bool Symptome;
public bool Temperature;
public bool TestPositif;
public bool Voyage;
}

/// <summary>
/// Number of columns in SelectClause, so result indexes 0 to 21 are the table's columns. LoadCalc
/// reads the appended note columns at indexes 22 and 23, so this must change together with
/// SelectClause.
/// </summary>
public const int FieldCount = 22;

/// <summary>
/// Columns are in alphabetical order, which is why question_10 comes right after question_1. The
/// reader in the general LoadAsync depends on this exact order: attente_test is at index 0 and
/// voyage at index 21.
/// </summary>
public const string SelectClause = "SELECT t.attente_test,t.bc_id,t.date,t.id,t.lettre_sante_publique,t.medicament_temperature,t.personne_formulaire_id,t.personne_id,t.question_1,t.question_10,t.question_2,t.question_3,t.question_4,t.question_5,t.question_6,t.question_7,t.question_8,t.question_9,t.symptome,t.temperature,t.test_positif,t.voyage";

/// <summary>
/// Boxed copy of _current taken by BeginEdit. Null means no edit is in progress.
/// </summary>
private object _backup;
/// <summary>
/// Value of IsDirty when BeginEdit ran, restored by CancelEdit.
/// </summary>
private bool _backupIsDirty;
 private CovidQuestionnaireRecord _current;
 /// <summary>
 /// Snapshot from the last load or save. UPDATE uses its Id in the WHERE clause, so a changed Id
 /// still targets the stored row.
 /// </summary>
 private CovidQuestionnaireRecord _original;
 /// <summary>
 /// Builds the query tail and passes it, with LoadCalc as the selector, to the general LoadAsync,
 /// which puts SelectClause in front. The tail starts with a comma so that its two expressions, the
 /// note count and the note text, extend the select list. The derived table counts note rows per
 /// questionnaire of this bcId and keeps the greatest note text, with null notes treated as ''.
 /// hasChecked keeps only rows where at least one of the 17 flag columns is 1.
 /// </summary>
 public static void LoadAsync(
	 int bcId,
	 DateTime? startDate,
	 DateTime? endDate,
	 bool hasChecked,
	 DateTime? startPeriode,
	 DateTime? endPeriod, 
     Action<List<CovidQuestionnaireRow>> callback)
 {
     // With both dates, the upper bound is endDate plus one day minus one second, so an endDate at
     // midnight includes that whole day up to 23:59:59. With only endDate, the bound is the next
     // midnight itself. startPeriode and endPeriod add further bounds that are ANDed with these.
     var rowLoader = new RowLoader<CovidQuestionnaireRow>()
        {		
          Sql = ", IntToInt11(COALESCE(C.COUNT,0)), C.QUESTION_NOTE FROM " + TableName + " LEFT OUTER JOIN " +
           " (SELECT N.COVID_QUESTIONNAIRE_ID, COUNT(*) COUNT, MAX(COALESCE(QUESTION_NOTE,'')) QUESTION_NOTE " +
            " FROM COVID_QUESTIONNAIRE C1 JOIN COVID_QUESTIONNAIRE_NOTE N ON C1.ID = COVID_QUESTIONNAIRE_ID " +
            " WHERE C1.BC_ID = " + bcId + " GROUP BY 1 ) C ON C.COVID_QUESTIONNAIRE_ID = T.ID " + 
             " WHERE t.bc_id = " + bcId +
			 (startDate.HasValue && endDate.HasValue ? " AND t.date BETWEEN " + startDate.Value.ToSql() + " AND " + endDate.Value.AddDays(1).AddSeconds(-1).ToSql() : "") +
			 (startDate.HasValue && !endDate.HasValue ? " AND t.date >= " + startDate.Value.ToSql() : "") +
			 (!startDate.HasValue && endDate.HasValue ? " AND t.date <= " + endDate.Value.AddDays(1).ToSql() : "") +
			 (startPeriode.HasValue ? " AND t.date >= " + startPeriode.Value.ToSql() : "") +
			 (endPeriod.HasValue ? " AND t.date <= " + endPeriod.Value.ToSql() : "") +
			 (hasChecked ? " AND (t.symptome = 1 OR t.temperature = 1 OR t.attente_test = 1 OR t.test_positif = 1 OR t.lettre_sante_publique = 1 OR t.voyage = 1 OR t.medicament_temperature = 1 OR t.question_1 = 1 OR t.question_2 = 1" +
			 " OR t.question_3 = 1 OR t.question_4 = 1 OR t.question_5 = 1 OR t.question_6 = 1 OR t.question_7 = 1 OR t.question_8 = 1 OR t.question_9 = 1 OR t.question_10 = 1)" : ""),
           Selector = LoadCalc
        };

     LoadAsync(callback, rowLoader);
 }
 
/// <summary>
/// Reads the two columns that only the filtered LoadAsync appends. The query's COALESCE already
/// turns a questionnaire with no notes into a count of 0, so NoteVisible is true when at least one
/// note row exists.
/// </summary>
public static void LoadCalc(WebReader r, CovidQuestionnaireRow row)
{
  row.NoteVisible = r.GetInt32(FieldCount,0) >= 1 ;
  row.Note = r.GetString(FieldCount + 1,"");
}
/// <summary>
/// NoteVisible and Note do not set IsDirty, and SaveAsync never writes them, so changing them is
/// never persisted.
/// </summary>
public Boolean NoteVisible {
get { return _current.NoteVisible; }
set { if (_current.NoteVisible == value) return;
_current.NoteVisible = value;
OnNotify("NoteVisible");
}
}
public String Note {
get { return _current.Note; }
set { if (_current.Note == value) return;
_current.Note = value;
OnNotify("Note");
}
}
/// <summary>
/// TableName carries the alias t so that the "t." column prefixes in SelectClause and the filters
/// resolve. RealTableName, without the alias, is used for INSERT, UPDATE and DELETE.
/// </summary>
public static string TableName;
public static string RealTableName;
static CovidQuestionnaireRow() {
TableName = "covid_questionnaire t";
RealTableName = "covid_questionnaire";
}
/// <summary>
/// Validating at construction means a new row starts with the PersonneId mandatory-field error
/// already recorded.
/// </summary>
public CovidQuestionnaireRow()
 {
     Validate();
 }
 /// <summary>
 /// Repeated calls are ignored while a backup exists, so CancelEdit rolls back to the state at the
 /// first BeginEdit.
 /// </summary>
 public void BeginEdit()
 {
     if (_backup != null) return;
     _backup = _current;
     _backupIsDirty = IsDirty;
     OnBeginEdit();
 }
 /// <summary>
 /// Does nothing without a prior BeginEdit. The restored values bypass the setters, so errors are
 /// rebuilt with Validate, and notifying with an empty property name tells bindings that every
 /// property changed.
 /// </summary>
 public void CancelEdit()
 {
     if (_backup != null)
     {
         _current = (CovidQuestionnaireRecord)_backup;
         _backup = null;
         IsDirty = _backupIsDirty;
         Validate();
         OnNotify("");
     }
 }
/// <summary>
/// Deletes by _current.Id. If reading the result throws, IsProcessing is reset and the exception is
/// rethrown inside the command callback, leaving RowState untouched. On success the row becomes
/// Deleted, which turns any later SaveAsync into a no-op.
/// </summary>
public void DeleteAsync(Action callback)
{
 if (IsProcessing) return ;

     IsProcessing = true;
     var command = new WebCommand
     {
         CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
     };

     command.ExecuteNonQuery(result =>
     {
     try { result.ReadResult(); } catch { IsProcessing = false; throw; }
     RowState = RowState.Deleted;
     IsProcessing = false;
     IsDirty = false;
     if (callback != null)
         callback();
     });
 }
 /// <summary>
 /// Drops the backup and keeps the edited values. IsDirty stays as the setters left it.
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
     if (RowChanged != null) RowChanged(this);
 }

 /// <summary>
 /// A non-empty rowLoader.Select replaces SelectClause. The DISTINCT replacement touches only this
 /// select part, so the SELECT inside a subquery in rowLoader.Sql is left alone. Without a tail,
 /// the query is just " FROM covid_questionnaire t".
 /// </summary>
 public static void LoadAsync(Action<List<CovidQuestionnaireRow>> callback, RowLoader<CovidQuestionnaireRow> rowLoader = null )
 {

 string sql = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
     sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

        string commandText = sql + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
         
     var command = new WebCommand
     {
         CommandText = commandText,
         IsSynchronizedWithDispatcher = false
     };

     // The list is built inside the result callback and handed to the caller through
     // Deployment.Current.Dispatcher.BeginInvoke, so the caller's callback runs on the dispatcher
     // thread.
     command.ExecuteReader(result =>
     {
     var list = new List<CovidQuestionnaireRow>();
     var r = result.ReadResult();
         try
         {
         var selector = rowLoader == null ? null : rowLoader.Selector;
             while (r.Read())
            {
                 // Loaded rows start as Inserted, meaning already stored, so SaveAsync will UPDATE
                 // them. Detached rows get an INSERT instead. Values are set straight on _current,
                 // bypassing setters, so no dirty flag or notification fires.
                 // personne_formulaire_id is the only column read as nullable.
                 var row = new CovidQuestionnaireRow
                 {
                        RowState = RowState.Inserted, _current = new CovidQuestionnaireRecord
                        { AttenteTest = r.GetBoolean(0), BcId = r.GetInt32(1), Date = r.GetDateTime(2), Id = r.GetInt32(3), LettreSantePublique = r.GetBoolean(4), MedicamentTemperature = r.GetBoolean(5), PersonneFormulaireId = r.IsDbNull(6) ? null : r.GetString(6), PersonneId = r.GetString(7), Question1 = r.GetBoolean(8), Question10 = r.GetBoolean(9), Question2 = r.GetBoolean(10), Question3 = r.GetBoolean(11), Question4 = r.GetBoolean(12), Question5 = r.GetBoolean(13), Question6 = r.GetBoolean(14), Question7 = r.GetBoolean(15), Question8 = r.GetBoolean(16), Question9 = r.GetBoolean(17), Symptome = r.GetBoolean(18), Temperature = r.GetBoolean(19), TestPositif = r.GetBoolean(20), Voyage = r.GetBoolean(21)
                        }
                 };
                if (selector != null)
                    selector(r, row);
                // Validation runs after the selector so the errors reflect the final values.
                // IsDirty is then cleared and _original snapshotted, making the loaded state the
                // baseline.
                row.Validate();
                row.IsDirty = false;
                row._original = row._current;
                list.Add(row);
            }
        }
        finally
        {
            // The reader is disposed even if a GetX call throws. In that case the exception leaves
            // the callback and the caller's callback is never invoked.
            if (r != null)
                r.Dispose();
        }
        Deployment.Current.Dispatcher.BeginInvoke(() =>  callback(list));
    });
}
 /// <summary>
 /// Check order matters. A row that is busy returns without calling back. A row that is clean or
 /// Deleted calls back at once without contacting the server. Validation errors are not checked
 /// before sending.
 /// </summary>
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
         // The INSERT includes id from _current and then selects LAST_INSERT_ID(). That result
         // goes through the Id setter, which sets IsDirty; IsDirty is cleared afterwards, so that
         // step must stay after the Id assignment. _original is copied after the Id is set so it
         // carries the new id.
         command.CommandText = "INSERT INTO " + RealTableName + " (`attente_test`,`bc_id`,`date`,`id`,`lettre_sante_publique`,`medicament_temperature`,`personne_formulaire_id`,`personne_id`,`question_1`,`question_10`,`question_2`,`question_3`,`question_4`,`question_5`,`question_6`,`question_7`,`question_8`,`question_9`,`symptome`,`temperature`,`test_positif`,`voyage`) VALUES (" +
         _current.AttenteTest.ToSql() + "," +
         _current.BcId.ToSql() + "," +
         _current.Date.ToSql() + "," +
         _current.Id.ToSql() + "," +
         _current.LettreSantePublique.ToSql() + "," +
         _current.MedicamentTemperature.ToSql() + "," +
         _current.PersonneFormulaireId.ToSql() + "," +
         _current.PersonneId.ToSql() + "," +
         _current.Question1.ToSql() + "," +
         _current.Question10.ToSql() + "," +
         _current.Question2.ToSql() + "," +
         _current.Question3.ToSql() + "," +
         _current.Question4.ToSql() + "," +
         _current.Question5.ToSql() + "," +
         _current.Question6.ToSql() + "," +
         _current.Question7.ToSql() + "," +
         _current.Question8.ToSql() + "," +
         _current.Question9.ToSql() + "," +
         _current.Symptome.ToSql() + "," +
         _current.Temperature.ToSql() + "," +
         _current.TestPositif.ToSql() + "," +
         _current.Voyage.ToSql() + ");SELECT LAST_INSERT_ID();";

         command.ExecuteScalar(result =>
     {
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
         // Writes all 22 columns, id included, and targets the row by _original.Id. For example, a
         // row loaded with Id 5 and edited to Id 7 updates row 5 and sets its id to 7.
         command.CommandText = "UPDATE " + RealTableName + " SET `attente_test`=" + _current.AttenteTest.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`lettre_sante_publique`=" + _current.LettreSantePublique.ToSql() + ",`medicament_temperature`=" + _current.MedicamentTemperature.ToSql() + ",`personne_formulaire_id`=" + _current.PersonneFormulaireId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`question_1`=" + _current.Question1.ToSql() + ",`question_10`=" + _current.Question10.ToSql() + ",`question_2`=" + _current.Question2.ToSql() + ",`question_3`=" + _current.Question3.ToSql() + ",`question_4`=" + _current.Question4.ToSql() + ",`question_5`=" + _current.Question5.ToSql() + ",`question_6`=" + _current.Question6.ToSql() + ",`question_7`=" + _current.Question7.ToSql() + ",`question_8`=" + _current.Question8.ToSql() + ",`question_9`=" + _current.Question9.ToSql() + ",`symptome`=" + _current.Symptome.ToSql() + ",`temperature`=" + _current.Temperature.ToSql() + ",`test_positif`=" + _current.TestPositif.ToSql() + ",`voyage`=" + _current.Voyage.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
     // Captures the values sent, so _original records what was stored even if _current changes
     // during the round trip.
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
/// <summary>
/// PersonneFormulaireId is optional but limited to 255 characters. PersonneId is required, must not
/// be blank, and is also limited to 255 characters. Math.Min(int.MaxValue, 255) is simply 255.
/// </summary>
public override void Validate()
{base.Validate();



if (PersonneFormulaireId != null && PersonneFormulaireId.Length > Math.Min(int.MaxValue, 255))
    AddError("PersonneFormulaireId", string.Format(ErrorResources.ContentToLong, 255));
if (string.IsNullOrWhiteSpace(PersonneId))
    AddError("PersonneId", ErrorResources.MandatoryField);
if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
}

/// <summary>
/// Every scalar setter follows the same pattern: an equal value returns early with no dirty flag or
/// notification. Otherwise it stores the value, sets IsDirty, clears that property's errors and
/// notifies. These properties have no rules, so their errors stay cleared.
/// </summary>
[Display(AutoGenerateField = false)]
public Boolean AttenteTest { set { if (_current.AttenteTest == value) return;
var oldValue = _current.AttenteTest;
_current.AttenteTest = value;
IsDirty = true;
ClearErrors("AttenteTest");
OnNotify("AttenteTest");
} get { return _current.AttenteTest; } }
[Display(AutoGenerateField = false)]
public int BcId { set { if (_current.BcId == value) return;
var oldValue = _current.BcId;
_current.BcId = value;
IsDirty = true;
ClearErrors("BcId");
OnNotify("BcId");
} get { return _current.BcId; } }
[Display(AutoGenerateField = false)]
public DateTime Date { set { if (_current.Date == value) return;
var oldValue = _current.Date;
_current.Date = value;
IsDirty = true;
ClearErrors("Date");
OnNotify("Date");
} get { return _current.Date; } }
[Display(AutoGenerateField = false)]
public int Id { set { if (_current.Id == value) return;
var oldValue = _current.Id;
_current.Id = value;
IsDirty = true;
ClearErrors("Id");
OnNotify("Id");
} get { return _current.Id; } }
[Display(AutoGenerateField = false)]
public Boolean LettreSantePublique { set { if (_current.LettreSantePublique == value) return;
var oldValue = _current.LettreSantePublique;
_current.LettreSantePublique = value;
IsDirty = true;
ClearErrors("LettreSantePublique");
OnNotify("LettreSantePublique");
} get { return _current.LettreSantePublique; } }
[Display(AutoGenerateField = false)]
public Boolean MedicamentTemperature { set { if (_current.MedicamentTemperature == value) return;
var oldValue = _current.MedicamentTemperature;
_current.MedicamentTemperature = value;
IsDirty = true;
ClearErrors("MedicamentTemperature");
OnNotify("MedicamentTemperature");
} get { return _current.MedicamentTemperature; } }
[Display(AutoGenerateField = false)]
public String PersonneFormulaireId { set { if ((_current.PersonneFormulaireId ?? "") == (value ?? "")) return;
if ((_current.PersonneFormulaireId == "" ? null : _current.PersonneFormulaireId) == (value == "" ? null : value)) return;
var oldValue = _current.PersonneFormulaireId;
_current.PersonneFormulaireId = value;
IsDirty = true;
ClearErrors("PersonneFormulaireId");
if (PersonneFormulaireId != null && PersonneFormulaireId.Length > Math.Min(int.MaxValue, 255))
    AddError("PersonneFormulaireId", string.Format(ErrorResources.ContentToLong, 255));
OnNotify("PersonneFormulaireId");
} get { return _current.PersonneFormulaireId; } }
[Display(AutoGenerateField = false)]
public String PersonneId { set { if ((_current.PersonneId ?? "") == (value ?? "")) return;
if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
var oldValue = _current.PersonneId;
_current.PersonneId = value;
IsDirty = true;
ClearErrors("PersonneId");
if (string.IsNullOrWhiteSpace(PersonneId))
    AddError("PersonneId", ErrorResources.MandatoryField);
if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
OnNotify("PersonneId");
} get { return _current.PersonneId; } }
/// <summary>
/// Question properties follow the table's alphabetical column order, so Question10 is read at index
/// 9, between Question1 and Question2.
/// </summary>
[Display(AutoGenerateField = false)]
public Boolean Question1 { set { if (_current.Question1 == value) return;
var oldValue = _current.Question1;
_current.Question1 = value;
IsDirty = true;
ClearErrors("Question1");
OnNotify("Question1");
} get { return _current.Question1; } }
[Display(AutoGenerateField = false)]
public Boolean Question10 { set { if (_current.Question10 == value) return;
var oldValue = _current.Question10;
_current.Question10 = value;
IsDirty = true;
ClearErrors("Question10");
OnNotify("Question10");
} get { return _current.Question10; } }
[Display(AutoGenerateField = false)]
public Boolean Question2 { set { if (_current.Question2 == value) return;
var oldValue = _current.Question2;
_current.Question2 = value;
IsDirty = true;
ClearErrors("Question2");
OnNotify("Question2");
} get { return _current.Question2; } }
[Display(AutoGenerateField = false)]
public Boolean Question3 { set { if (_current.Question3 == value) return;
var oldValue = _current.Question3;
_current.Question3 = value;
IsDirty = true;
ClearErrors("Question3");
OnNotify("Question3");
} get { return _current.Question3; } }
[Display(AutoGenerateField = false)]
public Boolean Question4 { set { if (_current.Question4 == value) return;
var oldValue = _current.Question4;
_current.Question4 = value;
IsDirty = true;
ClearErrors("Question4");
OnNotify("Question4");
} get { return _current.Question4; } }
[Display(AutoGenerateField = false)]
public Boolean Question5 { set { if (_current.Question5 == value) return;
var oldValue = _current.Question5;
_current.Question5 = value;
IsDirty = true;
ClearErrors("Question5");
OnNotify("Question5");
} get { return _current.Question5; } }
[Display(AutoGenerateField = false)]
public Boolean Question6 { set { if (_current.Question6 == value) return;
var oldValue = _current.Question6;
_current.Question6 = value;
IsDirty = true;
ClearErrors("Question6");
OnNotify("Question6");
} get { return _current.Question6; } }
[Display(AutoGenerateField = false)]
public Boolean Question7 { set { if (_current.Question7 == value) return;
var oldValue = _current.Question7;
_current.Question7 = value;
IsDirty = true;
ClearErrors("Question7");
OnNotify("Question7");
} get { return _current.Question7; } }
[Display(AutoGenerateField = false)]
public Boolean Question8 { set { if (_current.Question8 == value) return;
var oldValue = _current.Question8;
_current.Question8 = value;
IsDirty = true;
ClearErrors("Question8");
OnNotify("Question8");
} get { return _current.Question8; } }
[Display(AutoGenerateField = false)]
public Boolean Question9 { set { if (_current.Question9 == value) return;
var oldValue = _current.Question9;
_current.Question9 = value;
IsDirty = true;
ClearErrors("Question9");
OnNotify("Question9");
} get { return _current.Question9; } }
[Display(AutoGenerateField = false)]
public Boolean Symptome { set { if (_current.Symptome == value) return;
var oldValue = _current.Symptome;
_current.Symptome = value;
IsDirty = true;
ClearErrors("Symptome");
OnNotify("Symptome");
} get { return _current.Symptome; } }
[Display(AutoGenerateField = false)]
public Boolean Temperature { set { if (_current.Temperature == value) return;
var oldValue = _current.Temperature;
_current.Temperature = value;
IsDirty = true;
ClearErrors("Temperature");
OnNotify("Temperature");
} get { return _current.Temperature; } }
[Display(AutoGenerateField = false)]
public Boolean TestPositif { set { if (_current.TestPositif == value) return;
var oldValue = _current.TestPositif;
_current.TestPositif = value;
IsDirty = true;
ClearErrors("TestPositif");
OnNotify("TestPositif");
} get { return _current.TestPositif; } }
[Display(AutoGenerateField = false)]
public Boolean Voyage { set { if (_current.Voyage == value) return;
var oldValue = _current.Voyage;
_current.Voyage = value;
IsDirty = true;
ClearErrors("Voyage");
OnNotify("Voyage");
} get { return _current.Voyage; } }
}
}
