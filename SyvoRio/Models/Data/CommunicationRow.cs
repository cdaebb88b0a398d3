/*
 * Maps rows of the communication table to an editable, validating object and saves changes through
 * asynchronous web commands. LoadAsync builds a SELECT, reads each result row into a
 * CommunicationRecord struct and keeps a copy as the original. Property setters change the current
 * record, mark the row dirty and recheck length limits. SaveAsync then sends an INSERT or an
 * UPDATE, chosen by RowState. The IEditableObject methods snapshot the record so that an edit can
 * be rolled back. The IsProcessing flag blocks a second save or delete while a command is still
 * pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;
using System.Windows;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    public class CommunicationRow : Row, IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause; LoadAsync reads indexes 0 to 4 in that same order.
        /// </summary>
        public const Int32 FieldCount = 5;
        
        /// <summary>
        /// Columns carry the alias "t", which must match the alias in TableName whenever this
        /// clause is joined with the default FROM part.
        /// </summary>
        public const String SelectClause = "SELECT t.date,t.id,t.titre,t.type,t.url";

        /// <summary>
        /// Aliased name used only in SELECT queries; RealTableName holds the bare name used by
        /// INSERT, UPDATE and DELETE.
        /// </summary>
        public static String TableName;
        public static String RealTableName;

        static CommunicationRow()
        {
            TableName = "communication t";
            RealTableName = "communication";
        }

        /// <summary>
        /// A new row starts from a default record, so Validate runs once here to set the error
        /// state from the start.
        /// </summary>
        public CommunicationRow() : base()
        {
            Validate();
        }

        /// <summary>
        /// Holds a boxed copy of the CommunicationRecord struct, so later writes to _current leave
        /// this snapshot unchanged.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot; nested calls are ignored until EndEdit or
            // CancelEdit clears _backup.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;

            OnBeginEdit();
        }

        public void CancelEdit()
        {
            // Without a pending BeginEdit there is nothing to restore.
            if (_backup == null)
                return;

            _current = (CommunicationRecord)_backup;
            _backup = null;
            // Dirtiness goes back to its value at BeginEdit, and errors are recomputed for the
            // restored values.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // Returns at once while a save or delete is pending, and the callback is not called in
            // that case.
            if (IsProcessing)
                return;

            IsProcessing = true;

            WebCommand command = new WebCommand()
            {
                CommandText =
                    "DELETE FROM " + RealTableName +
                    " WHERE `id` = " + _current.Id.ToSql()
            };

            command.ExecuteNonQuery(delegate(WebResult<Int32> result)
            {
                // If ReadResult throws, IsProcessing is reset so that later calls can run, and the
                // exception is rethrown without calling the callback or changing RowState.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        public void EndEdit()
        {
            // Keeps the edited values and only drops the snapshot, so a later CancelEdit does
            // nothing.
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

        public static void LoadAsync(Action<List<CommunicationRow>> callback, RowLoader<CommunicationRow> rowLoader = null)
        {
            // An empty or missing custom Select falls back to SelectClause; a custom one must
            // still return date, id, titre, type and url as its first five columns.
            string text = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // Replace acts on every occurrence of "SELECT" in the text, not only the leading one.
            text = text.Replace(
                "SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT"
            );

            // With no loader the query becomes "SELECT t.date,t.id,t.titre,t.type,t.url FROM
            // communication t"; a loader Sql replaces the whole FROM part.
            string sql = text + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);

            WebCommand command = new WebCommand()
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };

            // The callback is not synchronized with the dispatcher, so the rows are built off the
            // UI thread and handed back later through BeginInvoke.
            command.ExecuteReader(delegate(WebResult<WebReader> result)
            {
                List<CommunicationRow> list = new List<CommunicationRow>();
                using (WebReader reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Loaded rows are marked Inserted, so a later SaveAsync sends an UPDATE
                        // instead of an INSERT; Id is read without a DbNull check.
                        CommunicationRow row = new CommunicationRow()
                        {
                            RowState = RowState.Inserted,
                            _current = new CommunicationRecord()
                            {
                                Date = (reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0)),
                                Id = reader.GetInt32(1),
                                Titre = (reader.IsDbNull(2) ? null : reader.GetString(2)),
                                Type = (reader.IsDbNull(3) ? null : reader.GetString(3)),
                                Url = (reader.IsDbNull(4) ? null : reader.GetString(4))
                            }
                        };
                        // The optional selector can read extra columns from the reader into the
                        // row before validation.
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        // The setters are bypassed here, but Validate and the clearing of IsDirty
                        // make the freshly loaded row appear unchanged.
                        row.IsDirty = false;
                        // The struct is copied, so _original keeps the loaded values, including
                        // the Id that UPDATE uses in its WHERE clause.
                        row._original = row._current;
                        list.Add(row);
                    }
                }

                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    callback(list);
                });
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) 
                return;

            // Clean rows and deleted rows finish at once: the callback runs without any database
            // call.
            if (!IsDirty) 
            {
                if (callback != null)
                    callback();
            } 
            else if (RowState == RowState.Deleted) 
            {
                if (callback != null)
                    callback();
            } 
            else 
            {     
                IsProcessing = true;
                WebCommand command = new WebCommand();

                if (RowState == RowState.Detached) 
                {
                    // Id is written with its current value, and then LAST_INSERT_ID() is read back
                    // as the scalar result.
                    command.CommandText =
                        "INSERT INTO " + RealTableName + " (`date`,`id`,`titre`,`type`,`url`) VALUES (" + _current.Date.ToSql() + "," + _current.Id.ToSql() + "," + _current.Titre.ToSql() + "," + _current.Type.ToSql() + "," + _current.Url.ToSql() + ");SELECT LAST_INSERT_ID();";

                    command.ExecuteScalar(delegate(WebResult<object> result)
                    {
                        // The returned value replaces Id; on failure the row stays Detached and
                        // the exception is rethrown.
                        try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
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
                    // The WHERE clause uses the original Id, so changing the Id property updates
                    // the row that was loaded, not a row matching the new value.
                    command.CommandText =
                        "UPDATE " + RealTableName +
                        " SET `date`=" + _current.Date.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`titre`=" + _current.Titre.ToSql() + ",`type`=" + _current.Type.ToSql() + ",`url`=" + _current.Url.ToSql() +
                        " WHERE `id` = " + _original.Id.ToSql();

                    // Copies the record at send time, so edits made while the command is pending
                    // do not become the new original.
                    var saved = _current;
                    command.ExecuteNonQuery(delegate(WebResult<Int32> result)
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
        }

        public override void Validate()
        {
            base.Validate();
            // Math.Min(Int32.MaxValue, 255) is 255; for example, a 300-character Titre adds one
            // ContentToLong error formatted with 255.
            if (Titre != null && Titre.Length > Math.Min(Int32.MaxValue, 255)) AddError("Titre", String.Format(ErrorResources.ContentToLong, 255));
            if (Type != null && Type.Length > Math.Min(Int32.MaxValue, 45)) AddError("Type", String.Format(ErrorResources.ContentToLong, 45));
            if (Url != null && Url.Length > Math.Min(Int32.MaxValue, 1000)) AddError("Url", String.Format(ErrorResources.ContentToLong, 1000));
        }

        [Display(AutoGenerateField = false)]
        public DateTime? Date
        {
            get
            {
                return _current.Date;
            }
            set
            {
                if (_current.Date == value)
                    return;
                DateTime? oldValue = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                OnNotify("Date");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                if (_current.Id == value)
                    return;
                Int32 oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Titre
        {
            get
            {
                return _current.Titre;
            }
            set
            {
                // Null and the empty string count as the same value, so setting "" over null
                // raises no change and leaves IsDirty unchanged.
                if ((_current.Titre == null ? "" : _current.Titre) == (value == null ? "" : value)) 
                    return;
                if (((_current.Titre == "") ? null : _current.Titre) == ((value == "") ? null : value)) 
                    return;
                String oldValue = _current.Titre;
                _current.Titre = value;
                IsDirty = true;
                ClearErrors("Titre");
                // Only this field's errors are rechecked here; the other fields keep the errors
                // that Validate set earlier.
                if (Titre != null && Titre.Length > Math.Min(Int32.MaxValue, 255)) AddError("Titre", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Titre");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Type
        {
            get
            {
                return _current.Type;
            }
            set
            {
                if ((_current.Type == null ? "" : _current.Type) == (value == null ? "" : value)) 
                    return;
                if (((_current.Type == "") ? null : _current.Type) == ((value == "") ? null : value)) 
                    return;
                String oldValue = _current.Type;
                _current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                // The same limit check as in Validate, with 45 characters for Type.
                if (Type != null && Type.Length > Math.Min(Int32.MaxValue, 45)) AddError("Type", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Type");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Url
        {
            get
            {
                return _current.Url;
            }
            set
            {
                if ((_current.Url == null ? "" : _current.Url) == (value == null ? "" : value)) 
                    return;
                if (((_current.Url == "") ? null : _current.Url) == ((value == "") ? null : value)) 
                    return;
                String oldValue = _current.Url;
                _current.Url = value;
                IsDirty = true;
                ClearErrors("Url");
                // The same limit check as in Validate, with 1000 characters for Url.
                if (Url != null && Url.Length > Math.Min(Int32.MaxValue, 1000)) AddError("Url", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("Url");
            }
        }

        #region RowLoader

        /// <summary>
        /// Loads every row: "WHERE 1=1" matches all records and gives the same result as the
        /// default FROM part.
        /// </summary>
        public static void LoadAsync(Action<List<CommunicationRow>> callback)
        {
            RowLoader<CommunicationRow> rowLoader = new RowLoader<CommunicationRow>()
            {
                Sql = " FROM " + TableName + " WHERE 1=1"
            };
            LoadAsync(callback, rowLoader);
        }

        #endregion

        #region ExtraFields


        public string Source
        {
            get
            {
                // The comparison ignores case through ToUpper, so "video" and "Video" both match;
                // other types return an empty string instead of null.
                if (this.Type != null && this.Type.ToUpper() == "VIDEO")
                    return this.Url;
                else
                    return "";
            }
        }

        public string Pdf
        {
            get
            {
                // Builds a relative path by prefixing Url with "../pdf/"; for example, Url "a.pdf"
                // gives "../pdf/a.pdf". Other types return null.
                if (this.Type != null && this.Type.ToUpper() == "PDF")
                    return "../pdf/" + this.Url;
                else
                    return null ;
            }
        }

        /// <summary>
        /// Uses the same VIDEO test as Source, so the video element shows exactly when Source is
        /// non-empty.
        /// </summary>
        public Visibility VideoVisibility
        {
            get
            {
                if (this.Type != null && this.Type.ToUpper() == "VIDEO")
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility PdfVisibility
        {
            get
            {
                if (this.Type != null && this.Type.ToUpper() == "PDF")
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Because the record is a struct, assigning _current to _original or _backup copies all
        /// five fields rather than sharing one instance.
        /// </summary>
        private CommunicationRecord _current;
        private CommunicationRecord _original;

        private struct CommunicationRecord
        {
            public System.DateTime? Date;
            public Int32 Id;
            public String Titre;
            public String Type;
            public String Url;
        }

    }
}
