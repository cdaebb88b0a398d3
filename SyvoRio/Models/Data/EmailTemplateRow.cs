/*
 * Holds one row of the email_template table for Silverlight data binding, keeping the five column
 * values in a struct with a current copy, an original copy and a boxed edit snapshot. Property
 * setters update the current copy, mark the row dirty and refresh per-property validation errors.
 * SaveAsync and DeleteAsync build SQL text from those values and send it through WebCommand. Their
 * completion callbacks then update RowState, IsDirty and IsProcessing. LoadAsync builds a SELECT,
 * turns each record into a clean row marked Inserted, and hands the list to the caller on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.ComponentModel.DataAnnotations;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class EmailTemplateRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the five fields of EmailTemplateRecord and the five columns listed in
        /// SelectClause.
        /// </summary>
        public const int FieldCount = 5;

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailTemplateRow"/> class.
        /// </summary>
        public EmailTemplateRow()
        {
            // Runs before any field is set, so it checks default values; Description and Template
            // are null here and add no length error.
            Validate();
        }

        static EmailTemplateRow()
        {
            // The alias "t" matches the t. prefixes in SelectClause and is used only for loading;
            // inserts, updates and deletes use RealTableName without an alias.
            TableName = "email_template t";
            RealTableName = "email_template";
        }

        #endregion

        #region Properties

        // Fields
        struct EmailTemplateRecord
        {
            /// <summary>
            /// Being a struct, the record is copied on every assignment, so _original, _backup and
            /// the saved copy in SaveAsync stay independent of later edits to _current.
            /// </summary>
            public int? BcId;
            public string Description;
            public int Id;
            public string Template;
            public int Type;
        }

        /// <summary>
        /// Null when no edit is in progress; otherwise a boxed copy of _current taken by BeginEdit.
        /// </summary>
        object _backup;
        bool _backupIsDirty;
        EmailTemplateRecord _current;
        /// <summary>
        /// Values last read from or written to the database; the UPDATE targets _original.Id, so a
        /// changed Id still finds the stored row.
        /// </summary>
        EmailTemplateRecord _original;

        #endregion

        #region Event Handlers

        void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Begins the edit of <see cref="EmailTemplateRow"/>. Called by Silverlight data controls.
        /// </summary>
        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, so the first snapshot survives until EndEdit or
            // CancelEdit.
            if (_backup != null)
                return;

            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Cancels the edit of <see cref="EmailTemplateRow"/>. Called by Silverlight data controls.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            // IsDirty is restored as well because setters set it during the edit, and Validate
            // reruns because errors added by setters refer to the discarded values; the
            // notification names no single property since any field may have reverted.
            _current = (EmailTemplateRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call while another command is running returns without calling the callback.
            if (IsProcessing)
                return;

            IsProcessing = true;
            var cmd = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName
                    + " WHERE `id` = " + _current.Id.ToSql()
            };
            cmd.ExecuteNonQuery(result =>
            {
                // On failure IsProcessing is cleared before rethrowing, so the row can be tried
                // again; RowState and IsDirty stay as they were and the callback is not called.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Ends the edit of <see cref="EmailTemplateRow"/>. Called by Silverlight data controls.
        /// </summary>
        public void EndEdit()
        {
            // Keeps the edited values and IsDirty; nothing is sent to the database.
            _backup = null;
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // A clean row, or one already deleted, sends no command and calls the callback at
            // once.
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
            WebCommand cmd = new WebCommand();
            // A detached row has never been stored, so it is inserted and the new key is read back
            // with LAST_INSERT_ID.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName
                    + " (`bc_id`,`description`,`id`,`template`,`type`)"
                    + " VALUES (" + _current.BcId.ToSql()
                    + "," + _current.Description.ToSql()
                    + "," + _current.Id.ToSql()
                    + "," + _current.Template.ToSql()
                    + "," + _current.Type.ToSql()
                    + ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                {
                    // Setting Id through the property marks the row dirty again, which is why
                    // IsDirty is cleared afterwards.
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
                // Example: a row loaded with Id 7 whose Id is set to 9 sends SET `id`=9 WHERE `id`
                // = 7.
                cmd.CommandText = "UPDATE " + RealTableName
                    + " SET `bc_id`=" + _current.BcId.ToSql()
                    + ",`description`=" + _current.Description.ToSql()
                    + ",`id`=" + _current.Id.ToSql()
                    + ",`template`=" + _current.Template.ToSql()
                    + ",`type`=" + _current.Type.ToSql()
                    + " WHERE `id` = " + _original.Id.ToSql();
                // Captures the values actually sent, so _original matches the stored row even if
                // _current changes before the reply arrives.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // Inserted marks the row as present in the database, so the next save issues
                    // an UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }

        public override void Validate()
        {
            base.Validate();

            // Limits are 100 characters for Description and 16777215 for Template, matching the
            // checks in the two setters.
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                AddError(nameof(Description), string.Format(ErrorResources.ContentToLong, 100));
            if (Template != null && Template.Length > Math.Min(int.MaxValue, 16777215))
                AddError(nameof(Template), string.Format(ErrorResources.ContentToLong, 16777215));
        }
        protected override void OnBeginEdit()
        {
        }

        #endregion

        #region Properties

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                // An equal value returns early, so it neither marks the row dirty nor raises a
                // notification.
                if (_current.BcId == value)
                    return;

                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors(nameof(BcId));

                OnNotify(nameof(BcId));
            }
        }

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get { return _current.Description; }
            set
            {
                // Null and an empty string count as equal, so switching between them leaves the
                // row clean.
                if ((_current.Description ?? "") == (value ?? ""))
                    return;

				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors(nameof(Description));

                // Errors for this property were cleared just above, so only the length check
                // decides whether it carries an error.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 100))
                    AddError(nameof(Description), string.Format(ErrorResources.ContentToLong, 100));

                OnNotify(nameof(Description));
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
                ClearErrors(nameof(Id));

                OnNotify(nameof(Id));
            }
        }

        [Display(AutoGenerateField = false)]
        public string Template
        {
            get { return _current.Template; }
            set
            {
                // Same null-versus-empty rule as Description.
                if ((_current.Template ?? "") == (value ?? ""))
                    return;

				if ((_current.Template == "" ? null : _current.Template) == (value == "" ? null : value)) return;
                var oldValue = _current.Template;
                _current.Template = value;
                IsDirty = true;
                ClearErrors(nameof(Template));

                if (Template != null && Template.Length > Math.Min(int.MaxValue, 16777215))
                    AddError(nameof(Template), string.Format(ErrorResources.ContentToLong, 16777215));

                OnNotify(nameof(Template));
            }
        }

        [Display(AutoGenerateField = false)]
        public int Type
        {
            get { return _current.Type; }
            set
            {
                if (_current.Type == value)
                    return;

                var oldValue = _current.Type;
                _current.Type = value;
                IsDirty = true;
                ClearErrors(nameof(Type));

                OnNotify(nameof(Type));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passes a FROM ... WHERE fragment as rowLoader.Sql; the general overload appends it after
        /// the select clause, giving SelectClause + " FROM email_template t WHERE bc_id = " + the
        /// converted bc_id.
        /// </summary>
        public static void LoadAsync(int bc_id, Action<List<EmailTemplateRow>> callback)
        {
            var rowLoader = new RowLoader<EmailTemplateRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }

        #endregion

        #region Not DB

        /// <summary>
        /// The column order fixes the reader ordinals 0 to 4 used when rows are built.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.template,t.type";

        public static string TableName;
        public static string RealTableName;

        public static void LoadAsync(Action<List<EmailTemplateRow>> callback, RowLoader<EmailTemplateRow> rowLoader = null)
        {
            // A loader with a non-empty Select overrides the default columns; with Distinct set,
            // every "SELECT" in the clause becomes "SELECT DISTINCT".
            var selectClause = rowLoader == null || rowLoader.Select == ""
                ? SelectClause : rowLoader.Select;
            selectClause = selectClause.Replace("SELECT",
                rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // A loader's Sql is appended directly after the columns, so it has to begin with its
            // own FROM clause.
            var sql = selectClause + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql))
                ? " FROM " + TableName : rowLoader.Sql);
            var cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            // No try block wraps the read, so a failure escapes here and the callback is never
            // called.
            cmd.ExecuteReader(result =>
            {
                var list = new List<EmailTemplateRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new EmailTemplateRow();
                        row.RowState = RowState.Inserted;
                        // Fields are written straight into the record, bypassing setters, so no
                        // dirty flag or notification is raised; Id and Type are read without a
                        // null check.
                        row._current = new EmailTemplateRecord()
                        {
                            BcId = reader.IsDbNull(0) ? null : (int?)reader.GetInt32(0),
							Description = reader.IsDbNull(1) ? null : reader.GetString(1),
							Id = reader.GetInt32(2),
							Template = reader.IsDbNull(3) ? null : reader.GetString(3),
							Type = reader.GetInt32(4)
                        };
                        // Lets the caller read extra columns into the row after the standard ones
                        // are filled.
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        // Clearing IsDirty and copying _current into _original makes each loaded
                        // row start clean, with later updates targeting the loaded Id.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // The command was not synchronized with the dispatcher, so the finished list is
                // posted to it here.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        #endregion
    }
}
