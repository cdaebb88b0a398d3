/*
 * Maps rows of the covid_questionnaire_question table to editable objects that hold six text
 * columns: a column title, an Id, and English and French question texts for employees and for
 * parents. LoadAsync builds a SELECT, reads each result row into a private value-type record,
 * validates it, and passes the list to a callback on the UI dispatcher. Setters write into that
 * record, mark the row dirty and re-check only the changed field. SaveAsync and DeleteAsync then
 * send INSERT, UPDATE or DELETE commands and reset state when the server replies. BeginEdit,
 * CancelEdit and EndEdit snapshot and restore the record, so an edit can be rolled back.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;

#endregion

namespace SyvoRio.Models.Data
{
    public class CovidQuestionnaireQuestionRow : Row, IEditableObject
    {
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; it is non-null only while an edit is open.
        /// </summary>
        private object _backup;
        /// <summary>
        /// The IsDirty value at BeginEdit, so CancelEdit can restore it along with the data.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// A struct, so assigning it to _backup copies every field and later setter changes do not
        /// reach the snapshot.
        /// </summary>
        private CovidQuestionnaireQuestionRecord _current;
        /// <summary>
        /// The Id as last read from or written to the database. UPDATE uses it in its WHERE clause,
        /// so a row whose Id was edited still targets its stored record.
        /// </summary>
        private String _originalId;

        /// <summary>
        /// Matches the six columns in SelectClause and in the record.
        /// </summary>
        public const Int32 FieldCount = 6;

        /// <summary>
        /// Includes the alias "t" that SelectClause's "t." prefixes refer to, so it is used only in
        /// FROM clauses.
        /// </summary>
        public static String TableName;

        /// <summary>
        /// The bare table name without alias, used where an alias is not wanted: INSERT, UPDATE and
        /// DELETE.
        /// </summary>
        public static String RealTableName;

        /// <summary>
        /// Column order here fixes the ordinals 0 to 5 read back in LoadAsync; a custom Select must
        /// keep the same order.
        /// </summary>
        public const String SelectClause =
            "SELECT t.column_title,t.id,t.question_employe_en,t.question_employe_fr,t.question_parent_en,t.question_parent_fr";

        public static void LoadAsync(Action<List<CovidQuestionnaireQuestionRow>> callback)
        {
            // The FROM text built here is the same as the default in the other overload, so this
            // call loads the whole table.
            RowLoader<CovidQuestionnaireQuestionRow> rowLoader = new RowLoader<CovidQuestionnaireQuestionRow>
                {
                    Sql = " FROM " + TableName
                };
            LoadAsync(callback, rowLoader);
        }

        static CovidQuestionnaireQuestionRow()
        {
            // Set in the static constructor so both names exist before any load or save builds
            // SQL.
            TableName = "covid_questionnaire_question t";

            RealTableName = "covid_questionnaire_question";
        }

        public CovidQuestionnaireQuestionRow()
        {
            // All record fields start null, so a new row begins with a mandatory-field error on Id
            // until one is set.
            Validate();
        }

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot; repeated calls keep the original until
            // EndEdit or CancelEdit clears _backup.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            // Unboxing gives back the field values from BeginEdit time, dropping all changes made
            // since.
            _current = (CovidQuestionnaireQuestionRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Validate runs again and OnNotify("") is raised because every field may have changed;
            // an empty name signals all properties.
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Deletes by the current Id. A second call while a command is pending is ignored, and the
        /// callback is not invoked in that case.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            WebCommand command = new WebCommand
                {
                    CommandText =
                        String.Concat("DELETE FROM ", RealTableName, " WHERE ", "`id` = ", _current.Id.ToSql())
                };
            command.ExecuteNonQuery(delegate(WebResult<int> result)
                {
                    // ReadResult surfaces a server failure as an exception; IsProcessing is reset
                    // first so the row is not locked, and the exception is then rethrown.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // The row is marked Deleted, which makes a later SaveAsync do nothing but call
                    // back.
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
        }

        public void EndEdit()
        {
            // Commits the edit by dropping the snapshot; IsDirty keeps whatever the setters made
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

        public static void LoadAsync(Action<List<CovidQuestionnaireQuestionRow>> callback,
            RowLoader<CovidQuestionnaireQuestionRow> rowLoader = null)
        {
            // A null loader or an empty Select falls back to SelectClause.
            String text = rowLoader == null || rowLoader.Select == ""
                              ? SelectClause
                              : rowLoader.Select;
            // When Distinct is set, every "SELECT" in the text becomes "SELECT DISTINCT", giving
            // "SELECT DISTINCT t.column_title,...".
            text = text.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // Loader Sql replaces the whole FROM part, so it must start with its own FROM and may
            // add WHERE or ORDER BY; without it the text ends in " FROM
            // covid_questionnaire_question t".
            text = text + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)
                                     ? rowLoader.Sql
                                     : " FROM " + TableName);
            WebCommand webCommand = new WebCommand
                {
                    CommandText = text,
                    IsSynchronizedWithDispatcher = false
                };
            webCommand.ExecuteReader(delegate(WebResult<WebReader> result)
                {
                    var list = new List<CovidQuestionnaireQuestionRow>();
                    using (var webReader = result.ReadResult())
                    {
                        var visitor = rowLoader == null ? null : rowLoader.Selector;
                        while (webReader.Read())
                        {
                            // Fields are set directly on the record rather than through the
                            // setters, so loading raises no notifications. Id at ordinal 1 is read
                            // without a null check, unlike the other columns.
                            CovidQuestionnaireQuestionRow row = new CovidQuestionnaireQuestionRow
                                {
                                    RowState = RowState.Inserted,
                                    _originalId = webReader.GetString(1),
                                    _current = new CovidQuestionnaireQuestionRecord
                                        {
                                            ColumnTitle = webReader.IsDbNull(0) ? null : webReader.GetString(0),
                                            Id = webReader.GetString(1),
                                            QuestionEmployeEn = webReader.IsDbNull(2) ? null : webReader.GetString(2),
                                            QuestionEmployeFr = webReader.IsDbNull(3) ? null : webReader.GetString(3),
                                            QuestionParentEn = webReader.IsDbNull(4) ? null : webReader.GetString(4),
                                            QuestionParentFr = webReader.IsDbNull(5) ? null : webReader.GetString(5)
                                        }
                                };
                            // The loader's Selector can read extra columns from the same reader
                            // position and adjust the row before it is validated.
                            if (visitor != null)
                                visitor(webReader, row);
                            row.Validate();
                            // Cleared after the Selector and validation so a freshly loaded row
                            // counts as unchanged.
                            row.IsDirty = false;
                            list.Add(row);
                        }
                    }
                    // Hands the finished list to the callback on the UI thread, because the read
                    // ran without dispatcher synchronization.
                    Deployment.Current.Dispatcher.BeginInvoke(delegate { callback(list); });
                });
        }

        public void SaveAsync(Action callback)
        {
            // Calls during a pending command return without invoking the callback, while clean or
            // deleted rows call back at once without touching the server.
            if (IsProcessing) return;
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
            // Captured before the asynchronous call so _originalId later reflects the Id that was
            // actually written, even if it is edited meanwhile.
            String savedId = _current.Id;
            WebCommand webCommand = new WebCommand();
            // Detached means the row was never stored, so it is inserted; any other state updates
            // the row found by _originalId.
            if (RowState == RowState.Detached)
            {
                webCommand.CommandText =
                    String.Concat("INSERT INTO ", RealTableName, " ", "(`column_title`,`id`,`question_employe_en`,",
                                  "`question_employe_fr`,`question_parent_en`,`question_parent_fr`)", " VALUES (",
                                  _current.ColumnTitle.ToSql(), ",", _current.Id.ToSql(), ",",
                                  _current.QuestionEmployeEn.ToSql(), ",", _current.QuestionEmployeFr.ToSql(), ",",
                                  _current.QuestionParentEn.ToSql(), ",", _current.QuestionParentFr.ToSql(), ")");
            }
            else
            {
                webCommand.CommandText =
                    String.Concat("UPDATE ", RealTableName, " SET ", "`column_title`=", _current.ColumnTitle.ToSql(),
                                  ",`id`=", _current.Id.ToSql(), ",`question_employe_en`=",
                                  _current.QuestionEmployeEn.ToSql(), ",`question_employe_fr`=",
                                  _current.QuestionEmployeFr.ToSql(), ",`question_parent_en`=",
                                  _current.QuestionParentEn.ToSql(), ",`question_parent_fr`=",
                                  _current.QuestionParentFr.ToSql(), " WHERE `id` = ", (_originalId ?? _current.Id).ToSql());
            }
            webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // After a successful INSERT or UPDATE the row is treated as stored, so the
                    // next save is an UPDATE keyed by savedId.
                    RowState = RowState.Inserted;
                    _originalId = savedId;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
        }

        /// <summary>
        /// Rebuilds errors for all fields with the same rules the setters apply one field at a
        /// time: Id is required and at most 50 characters, ColumnTitle at most 255, and each
        /// question text at most 1000.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (ColumnTitle != null && ColumnTitle.Length > Math.Min(Int32.MaxValue, 255))
                AddError("ColumnTitle", String.Format(ErrorResources.ContentToLong, 255));
            if (String.IsNullOrWhiteSpace(Id))
                AddError("Id", ErrorResources.MandatoryField);
            if (Id != null && Id.Length > Math.Min(Int32.MaxValue, 50))
                AddError("Id", String.Format(ErrorResources.ContentToLong, 50));
            if (QuestionEmployeEn != null && QuestionEmployeEn.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("QuestionEmployeEn", String.Format(ErrorResources.ContentToLong, 1000));
            if (QuestionEmployeFr != null && QuestionEmployeFr.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("QuestionEmployeFr", String.Format(ErrorResources.ContentToLong, 1000));
            if (QuestionParentEn != null && QuestionParentEn.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("QuestionParentEn", String.Format(ErrorResources.ContentToLong, 1000));
            if (QuestionParentFr != null && QuestionParentFr.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("QuestionParentFr", String.Format(ErrorResources.ContentToLong, 1000));
        }


        #region Properties

        /// <summary>
        /// Hidden from automatically generated form fields; the same attribute is on every
        /// property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String ColumnTitle
        {
            get { return _current.ColumnTitle; }
            set
            {
                // null and "" count as equal, so clearing an empty field does not mark the row
                // dirty.
                if ((_current.ColumnTitle ?? "") == (value ?? ""))
                    return;
                if ((_current.ColumnTitle == "" ? null : _current.ColumnTitle) == (value == "" ? null : value))
                    return;
                var oldValue = _current.ColumnTitle;
                _current.ColumnTitle = value;
                IsDirty = true;
                // Only this field's errors are cleared and re-checked; errors on other fields stay
                // as they were.
                ClearErrors("ColumnTitle");
                if (ColumnTitle != null && ColumnTitle.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("ColumnTitle", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ColumnTitle");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Id
        {
            get { return _current.Id; }
            set
            {
                if ((_current.Id ?? "") == (value ?? ""))
                    return;
                if ((_current.Id == "" ? null : _current.Id) == (value == "" ? null : value))
                    return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                // A whitespace-only Id fails the mandatory rule but is still stored and marks the
                // row dirty.
                if (String.IsNullOrWhiteSpace(Id))
                    AddError("Id", ErrorResources.MandatoryField);
                if (Id != null && Id.Length > Math.Min(Int32.MaxValue, 50))
                    AddError("Id", String.Format(ErrorResources.ContentToLong, 50));
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public String QuestionEmployeEn
        {
            get { return _current.QuestionEmployeEn; }
            set
            {
                if ((_current.QuestionEmployeEn ?? "") == (value ?? ""))
                    return;
                if ((_current.QuestionEmployeEn == "" ? null : _current.QuestionEmployeEn) ==
                    (value == "" ? null : value))
                    return;
                var oldValue = _current.QuestionEmployeEn;
                _current.QuestionEmployeEn = value;
                IsDirty = true;
                ClearErrors("QuestionEmployeEn");
                if (QuestionEmployeEn != null && QuestionEmployeEn.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("QuestionEmployeEn", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("QuestionEmployeEn");
            }
        }

        [Display(AutoGenerateField = false)]
        public String QuestionEmployeFr
        {
            get { return _current.QuestionEmployeFr; }
            set
            {
                if ((_current.QuestionEmployeFr ?? "") == (value ?? ""))
                    return;
                if ((_current.QuestionEmployeFr == "" ? null : _current.QuestionEmployeFr) ==
                    (value == "" ? null : value))
                    return;
                var oldValue = _current.QuestionEmployeFr;
                _current.QuestionEmployeFr = value;
                IsDirty = true;
                ClearErrors("QuestionEmployeFr");
                if (QuestionEmployeFr != null && QuestionEmployeFr.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("QuestionEmployeFr", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("QuestionEmployeFr");
            }
        }

        [Display(AutoGenerateField = false)]
        public String QuestionParentEn
        {
            get { return _current.QuestionParentEn; }
            set
            {
                if ((_current.QuestionParentEn ?? "") == (value ?? ""))
                    return;
                if ((_current.QuestionParentEn == "" ? null : _current.QuestionParentEn) ==
                    (value == "" ? null : value))
                    return;
                var oldValue = _current.QuestionParentEn;
                _current.QuestionParentEn = value;
                IsDirty = true;
                ClearErrors("QuestionParentEn");
                if (QuestionParentEn != null && QuestionParentEn.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("QuestionParentEn", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("QuestionParentEn");
            }
        }

        [Display(AutoGenerateField = false)]
        public String QuestionParentFr
        {
            get { return _current.QuestionParentFr; }
            set
            {
                if ((_current.QuestionParentFr ?? "") == (value ?? ""))
                    return;
                if ((_current.QuestionParentFr == "" ? null : _current.QuestionParentFr) ==
                    (value == "" ? null : value))
                    return;
                var oldValue = _current.QuestionParentFr;
                _current.QuestionParentFr = value;
                IsDirty = true;
                ClearErrors("QuestionParentFr");
                if (QuestionParentFr != null && QuestionParentFr.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("QuestionParentFr", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("QuestionParentFr");
            }
        }

        #endregion

        /// <summary>
        /// A value type, so snapshots in BeginEdit are independent copies of all six fields.
        /// </summary>
        private struct CovidQuestionnaireQuestionRecord
        {
            public String ColumnTitle;

            public String Id;

            public String QuestionEmployeEn;

            public String QuestionEmployeFr;

            public String QuestionParentEn;

            public String QuestionParentFr;
        }
    }
}
