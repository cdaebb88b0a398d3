/*
 * Maps rows of two database tables onto editable objects that raise change notifications and read
 * and write through WebCommand SQL strings. Each class keeps its column values in a private record
 * struct held twice. _current holds the values being edited, and _original holds the values last
 * loaded or saved; its key columns pick the row that UPDATE statements target. The static
 * LoadAsync builds a SELECT from SelectClause plus optional RowLoader parts and fills one row per
 * reader record. It then runs an optional selector for extra columns, clears the dirty flag and
 * posts the list to the dispatcher. BeginEdit, CancelEdit and EndEdit snapshot and restore
 * _current, while SaveAsync and DeleteAsync return at once, with no callback, while IsProcessing
 * is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;
// ReSharper disable RedundantNameQualifier
// ReSharper disable PartialTypeWithSinglePart
// ReSharper disable RedundantUsingDirective
// ReSharper disable InconsistentNaming

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Représentation d'un enregistrement dans la table client_document
    /// </summary>
    public class ClientDocumentRow: Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// The alias t in this name is what the t.-prefixed columns of SelectClause refer to;
        /// RealTableName has no alias and is the one used in INSERT, UPDATE and DELETE statements.
        /// </summary>
        public static string TableName = "client_document t";
        public static string RealTableName = "client_document";

        #region Fields

        /// <summary>
        /// Equals the number of columns in SelectClause, so the extra columns of a joined query
        /// start at reader index 3, as Load expects.
        /// </summary>
        public const int FieldCount = 3;
        public const string SelectClause = "SELECT "
                                                       + "t.bc_id,"
                                                       + "t.document_id,"
                                                       + "t.visibility";

        #endregion


        #region Constructeurs

        /// <summary>
        /// Constructeur pour l'instanciation rapide d'un objet ClientDocumentRow
        /// </summary>
        public ClientDocumentRow()
        {
            // Running validation here means a fresh row with a null DocumentId already carries the
            // mandatory-field error before any property is set.
            Validate();
        }

        #endregion


        #region Méthodes Static

        /// <summary>
        /// Charge de manière asynchrone une règle dans la classe ClientDocumentRow
        /// </summary>
        /// <param name="callback">Fonction de retour prenant en paramètre une liste de ClientDocumentRow </param>
        public static void LoadASync(int bcId, Action<List<ClientDocumentRow>> callback)
        {
            // Sql is appended directly after SelectClause by LoadAsync, so it both adds two
            // columns and supplies the FROM part: "SELECT t.bc_id,t.document_id,t.visibility,
            // d.description, d.date from client_document t inner join documents d on ... where
            // t.bc_id = <bcId>".
            var rowLoader = new RowLoader<ClientDocumentRow>
            {
                Sql = ", d.description, d.date from " + ClientDocumentRow.TableName + " inner join documents d on t.document_id = d.id "
                        + " where t.bc_id = " + bcId.ToSql(),
                Selector = Load
            };
            // Because of the inner join, only rows for this bcId that have a matching documents
            // record come back.
            ClientDocumentRow.LoadAsync(rows => callback(rows), rowLoader);
        }

        #endregion

        #region Méthodes Privées

        /// <summary>
        /// Selector for the joined query: columns 3 and 4 are the description and date from
        /// documents, placed after the three columns of SelectClause. It writes through the
        /// property setters, which only notify; LoadAsync clears the dirty flag after the selector
        /// anyway.
        /// </summary>
        private static void Load(WebReader w, ClientDocumentRow r)
        {
            r.Description = w.GetString(3, "");
            r.Date = w.GetDateTime(4, DateTime.Now);
        }


        #endregion

        #region Propriétés

        /// <summary>
        /// Date and Description come from the joined documents table; their setters never set
        /// IsDirty and SaveAsync never writes them, so they are read-only display values as far as
        /// the database goes.
        /// </summary>
        public DateTime? Date
        {
            get { return _current.Date; }
            set
            {
                if (_current.Date == value)
                    return;
                _current.Date = value;
                OnNotify("Date");
            }
        }

        public string Description
        {
            get { return _current.Description; }
            set
            {
                if (_current.Description == value)
                    return;
                _current.Description = value;
                OnNotify("Description");
            }
        }

        #endregion

        #region Champs

        /// <summary>
        /// A struct, so assigning it to _original or _backup copies all five values; later edits to
        /// _current don't reach those copies.
        /// </summary>
        struct ClientDocumentRecord
        {
            public int BcId;
            public string DocumentId;
            public int Visibility;
            public String Description;
            public DateTime? Date;
        }
        ClientDocumentRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        ClientDocumentRecord _original;
        #endregion

        #region Implémentation IEditableObject
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open.
        /// </summary>
        object _backup;
        bool _backupIsDirty;

        /// <summary>
        /// A second BeginEdit while an edit is open is ignored, so CancelEdit always returns to the
        /// state at the first call.
        /// </summary>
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
            // Unboxing restores every field, keys included, without going through the setters, so
            // no per-field notification or error clearing happens; the Validate and empty-name
            // OnNotify calls below cover that.
            _current = (ClientDocumentRecord)_backup;
            _backup = null;
            // The row gets back the dirty state it had when BeginEdit was called.
            IsDirty = _backupIsDirty;
            // Errors are rebuilt from the restored values, since the setters' ClearErrors/AddError
            // calls left errors that matched the abandoned edits.
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// If a save or delete is already running, the call returns and callback is never invoked.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;    

            IsProcessing = true;
            // The record is identified by the bc_id and document_id currently held in _current.
            var command = new WebCommand()
                              {CommandText = "DELETE FROM "+RealTableName+" WHERE `bc_id` = " + _current.BcId.ToSql() + " AND `document_id` = " + _current.DocumentId.ToSql()};
            command.ExecuteNonQuery(result =>
            {
                // On failure IsProcessing is reset before the exception is rethrown, so the row
                // can be retried; RowState stays as it was and callback is not called.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
            
        }
        

        /// <summary>
        /// Keeps the edited values and only drops the snapshot; it neither saves nor clears
        /// IsDirty.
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
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// With no loader the query is "SELECT t.bc_id,t.document_id,t.visibility FROM
        /// client_document t". A loader can swap the column list via Select, ask for DISTINCT, and
        /// replace the FROM part with Sql, which is appended directly and so must carry its own
        /// FROM.
        /// </summary>
        public static void LoadAsync(Action<List<ClientDocumentRow>> callback, RowLoader<ClientDocumentRow> rowLoader = null)
        {
            string sql;
            sql = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace runs before the Sql part is appended, so only SELECT keywords in the column
            // list are affected.
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            sql += (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName + "" : rowLoader.Sql);
            // IsSynchronizedWithDispatcher is false here, and the finished list is posted to the
            // UI dispatcher explicitly further down.
            var command = new WebCommand {CommandText = sql,IsSynchronizedWithDispatcher=false};
            command.ExecuteReader(result =>
            {
                WebReader r = result.ReadResult();
                try
                {
                    var list = new List<ClientDocumentRow>();
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
                        // RowState Inserted marks the row as already present in the table, so a
                        // later SaveAsync issues UPDATE rather than INSERT.
                        var row = new ClientDocumentRow
                                      {
                                          RowState = RowState.Inserted,
                                          _current =
                                              new ClientDocumentRow.ClientDocumentRecord
                                                  {
                                                      BcId = r.GetInt32(0), 
                                                      DocumentId = r.GetString(1), 
                                                      Visibility = r.GetInt32(2), 
                                                  }
                                      };
                        // The selector runs before Validate and before IsDirty is cleared, so
                        // values it sets are validated and don't leave the row dirty.
                        if (selector != null) selector(r, row);
                        row.Validate(); 
                        // _original is the struct copy whose keys SaveAsync later uses in the
                        // UPDATE WHERE clause.
                        row.IsDirty = false; row._original = row._current; list.Add(row);
                    }
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
                finally
                {
                    // The reader is disposed even when building a row throws, in which case
                    // callback is never posted.
                    if (r != null)
                        r.Dispose();
                }
            });
        }

        /// <summary>
        /// Order of guards: a running command drops the call with no callback; a clean row or a
        /// deleted row calls back at once without touching the database.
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

            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;

            // Detached rows are inserted; any other state updates the record found by the
            // _original keys, so a changed key rewrites the existing record. Example: loaded with
            // bc_id 5, BcId set to 6 gives "UPDATE ... SET `bc_id`=6 ... WHERE `bc_id` = 5 AND
            // ...".
            var command = new WebCommand()
                              {
                                                            
                                  
                                  CommandText = RowState == RowState.Detached
                                   ? "INSERT INTO " + RealTableName + " (`bc_id`,`document_id`,`visibility`) VALUES (" + _current.BcId.ToSql() + "," + _current.DocumentId.ToSql() + "," + _current.Visibility.ToSql() + ")"
                                   : "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`document_id`=" + _current.DocumentId.ToSql() + ",`visibility`=" + _current.Visibility.ToSql() + " WHERE `bc_id` = " + _original.BcId.ToSql() + " AND `document_id` = " + _original.DocumentId.ToSql() + ""

                              };
            // The values sent are captured now, so _original becomes exactly what was written even
            // if _current changes before the reply arrives.
            var saved = _current;
            command.ExecuteNonQuery(result =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // After a successful insert the row counts as stored, so its next save becomes an
                // UPDATE.
                this.RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });

            
        }

        /// <summary>
        /// Math.Min(int.MaxValue, 255) is 255: a 256-character DocumentId gets ContentToLong
        /// formatted with 255, and a null, empty or whitespace-only id gets MandatoryField.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (string.IsNullOrWhiteSpace(DocumentId))
                AddError("DocumentId", ErrorResources.MandatoryField);
            if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255))
                AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
        }

        #endregion

        #region Propriétés

        [Display(AutoGenerateField = false)]
        public int BcId
        {
            get { return _current.BcId; }
            set
            {
                // Assigning the same value returns early, without marking the row dirty or
                // notifying.
                if (_current.BcId == value)
                    return;
                int oldBcId = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string DocumentId
        {
            get { return _current.DocumentId; }
            set
            {
                // null and "" count as equal here, so setting "" on a null id, or the reverse, is
                // not a change and leaves IsDirty untouched.
                if ((_current.DocumentId ?? "") == (value ?? ""))
                    return;
                if ((_current.DocumentId == "" ? null : _current.DocumentId) == (value == "" ? null : value))
                    return;

                var oldDocumentId = _current.DocumentId;
                _current.DocumentId = value;
                IsDirty = true;
                // The field's errors are cleared and rebuilt with the same two checks as Validate,
                // so they follow each real assignment.
                ClearErrors("DocumentId");
                if (string.IsNullOrWhiteSpace(DocumentId))
                    AddError("DocumentId", ErrorResources.MandatoryField);
                if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255))
                    AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("DocumentId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Visibility
        {
            get { return _current.Visibility; }
            set
            {
                if (_current.Visibility == value)
                    return;
                int oldVisibility = _current.Visibility;
                _current.Visibility = value;
                IsDirty = true;
                ClearErrors("Visibility");
                OnNotify("Visibility");
            }
        }

        #endregion
    }
}


namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Représentation d'un enregistrement dans la table remplacement_demande_employe
    /// </summary>
    public class RemplacementDemandeEmployeRow: Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Same alias rule as in ClientDocumentRow: the t. columns of SelectClause need it, while
        /// RealTableName serves the write statements.
        /// </summary>
        public static string TableName = "remplacement_demande_employe t";
        public static string RealTableName = "remplacement_demande_employe";

        #region Fields

        /// <summary>
        /// Matches the eight columns of SelectClause, whose order fixes reader indices 0 to 7 in
        /// LoadAsync.
        /// </summary>
        public const int FieldCount = 8;
        public const string SelectClause = "SELECT "
                                                       + "t.date,"
                                                       + "t.note,"
                                                       + "t.personne_id,"
                                                       + "t.remplacement_id,"
                                                       + "t.response,"
                                                       + "t.response_date,"
                                                       + "t.sent,"
                                                       + "t.sent_date";

        #endregion


        #region Constructeurs

        /// <summary>
        /// Constructeur pour l'instanciation rapide d'un objet RemplacementDemandeEmployeRow
        /// </summary>
        public RemplacementDemandeEmployeRow()
        {
            // Validate runs at construction, so a new row without PersonneId starts with the
            // mandatory-field error.
            Validate();
        }

        #endregion


        #region Méthodes Static

        /// <summary>
        /// Charge de manière asynchrone une règle dans la classe RemplacementDemandeEmployeRow
        /// </summary>
        /// <param name="callback">Fonction de retour prenant en paramètre une liste de RemplacementDemandeEmployeRow </param>
        public static void LoadAsync(int id, Action<RemplacementDemandeEmployeRow> callback)
        {
            // Builds "SELECT t.date,...,t.sent_date FROM remplacement_demande_employe t WHERE
            // remplacement_id = <id>" and passes only the first row to callback, or null when
            // nothing matches. Several rows can share a remplacement_id with different personne_id
            // values; the rest are dropped and, with no ORDER BY, which one comes first isn't
            // fixed.
            RemplacementDemandeEmployeRow.LoadAsync(
                                                    (rows =>
                                                    callback(rows.FirstOrDefault())),
                                                    
                                                                   new RowLoader<RemplacementDemandeEmployeRow>
                                                                       {
                                                                           Sql =
                                                                                   " FROM " + TableName
                                                                                   + " WHERE remplacement_id = " + id.ToSql()
                                                                       });
        }

        #endregion

        #region Champs

        /// <summary>
        /// Copied by value like the other record; Date, PersonneId, RemplacementId, Response and
        /// Sent are read without a null check, while Note, ResponseDate and SentDate may hold null.
        /// </summary>
        struct RemplacementDemandeEmployeRecord
        {
            public DateTime Date;
            public string Note;
            public string PersonneId;
            public int RemplacementId;
            public int Response;
            public DateTime? ResponseDate;
            public bool Sent;
            public DateTime? SentDate;
        }
        RemplacementDemandeEmployeRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        RemplacementDemandeEmployeRecord _original;
        #endregion

        #region Implémentation IEditableObject
        object _backup;
        bool _backupIsDirty;

        public void BeginEdit()
        {
            if (_backup != null) return;
            // Only the first BeginEdit of an open edit takes the snapshot.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // Restores all eight fields in one step, bypassing the setters; Validate and
            // OnNotify("") below refresh errors and bindings.
            _current = (RemplacementDemandeEmployeRecord)_backup;
            _backup = null;
            // The row gets back the dirty state it had at BeginEdit.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // Returns with no callback while another command on this row is running.
            if (IsProcessing)
                return;    

            IsProcessing = true;
            // Deletes by the personne_id and remplacement_id held in _current.
            var command = new WebCommand()
                              {CommandText = "DELETE FROM "+RealTableName+" WHERE `personne_id` = " + _current.PersonneId.ToSql() + " AND `remplacement_id` = " + _current.RemplacementId.ToSql()};
            command.ExecuteNonQuery(result =>
            {
                // Failure resets IsProcessing and rethrows; RowState is left unchanged and
                // callback isn't called.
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

        /// <summary>
        /// Same query building as in ClientDocumentRow; with no loader it reads all eight columns
        /// from every row of the table.
        /// </summary>
        public static void LoadAsync(Action<List<RemplacementDemandeEmployeRow>> callback, RowLoader<RemplacementDemandeEmployeRow> rowLoader = null)
        {
            string sql;
            sql = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            sql += (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName + "" : rowLoader.Sql);
            var command = new WebCommand {CommandText = sql,IsSynchronizedWithDispatcher=false};
            command.ExecuteReader(result =>
            {
                WebReader r = result.ReadResult();
                try
                {
                    var list = new List<RemplacementDemandeEmployeRow>();
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
                        // Note, ResponseDate and SentDate are checked with IsDbNull first, so a
                        // database NULL becomes null; the other five columns are read directly.
                        var row = new RemplacementDemandeEmployeRow
                                      {
                                          RowState = RowState.Inserted,
                                          _current =
                                              new RemplacementDemandeEmployeRow.RemplacementDemandeEmployeRecord
                                                  {
                                                      Date = r.GetDateTime(0), 
                                                      Note = ((r.IsDbNull(1)) ? null : r.GetString(1)), 
                                                      PersonneId = r.GetString(2), 
                                                      RemplacementId = r.GetInt32(3), 
                                                      Response = r.GetInt32(4), 
                                                      ResponseDate = ((r.IsDbNull(5)) ? null : (DateTime?)r.GetDateTime(5)), 
                                                      Sent = r.GetBoolean(6), 
                                                      SentDate = ((r.IsDbNull(7)) ? null : (DateTime?)r.GetDateTime(7)), 
                                                  }
                                      };
                        // The selector runs before validation and before the dirty flag is
                        // cleared.
                        if (selector != null) selector(r, row);
                        row.Validate(); 
                        // _original keeps the loaded keys that later updates use in their WHERE
                        // clause.
                        row.IsDirty = false; row._original = row._current; list.Add(row);
                    }
                    // Posted to the dispatcher because the command was created with
                    // IsSynchronizedWithDispatcher false.
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
                finally
                {
                    if (r != null)
                        r.Dispose();
                }
            });
        }

        /// <summary>
        /// Same guard order as in ClientDocumentRow: busy drops the call, clean or deleted calls
        /// back without writing.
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

            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;

            // INSERT for Detached rows, otherwise UPDATE matched on the original personne_id and
            // remplacement_id, so reassigning either key rewrites the existing record. All eight
            // columns are written every time, changed or not.
            var command = new WebCommand()
                              {
                                                            
                                  
                                  CommandText = RowState == RowState.Detached
                                   ? "INSERT INTO " + RealTableName + " (`date`,`note`,`personne_id`,`remplacement_id`,`response`,`response_date`,`sent`,`sent_date`) VALUES (" + _current.Date.ToSql() + "," + _current.Note.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RemplacementId.ToSql() + "," + _current.Response.ToSql() + "," + _current.ResponseDate.ToSql() + "," + _current.Sent.ToSql() + "," + _current.SentDate.ToSql() + ")"
                                   : "UPDATE " + RealTableName + " SET `date`=" + _current.Date.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`remplacement_id`=" + _current.RemplacementId.ToSql() + ",`response`=" + _current.Response.ToSql() + ",`response_date`=" + _current.ResponseDate.ToSql() + ",`sent`=" + _current.Sent.ToSql() + ",`sent_date`=" + _current.SentDate.ToSql() + " WHERE `personne_id` = " + _original.PersonneId.ToSql() + " AND `remplacement_id` = " + _original.RemplacementId.ToSql() + ""

                              };
            // Snapshot taken before the asynchronous call, so _original records exactly the values
            // sent.
            var saved = _current;
            command.ExecuteNonQuery(result =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // A newly inserted row now counts as stored, making its next save an UPDATE.
                this.RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });

            
        }

        /// <summary>
        /// Note is optional but limited to 1000 characters; PersonneId is mandatory and limited to
        /// 255. Example: a 1001-character note gets ContentToLong formatted with 1000.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (Note != null && Note.Length > Math.Min(int.MaxValue, 1000))
                AddError("Note", string.Format(ErrorResources.ContentToLong, 1000));
            if (string.IsNullOrWhiteSpace(PersonneId))
                AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

        #endregion

        #region Propriétés

        [Display(AutoGenerateField = false)]
        public DateTime Date
        {
            get { return _current.Date; }
            set
            {
                // Date is non-nullable and always written by SaveAsync; assigning the same value
                // does nothing.
                if (_current.Date == value)
                    return;
                DateTime oldDate = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                OnNotify("Date");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Note
        {
            get { return _current.Note; }
            set
            {
                // null and "" are treated as the same note, so switching between them is not a
                // change.
                if ((_current.Note ?? "") == (value ?? ""))
                    return;
                if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
                    return;

                var oldNote = _current.Note;
                _current.Note = value;
                IsDirty = true;
                ClearErrors("Note");
                // Only the length check applies to Note; an empty or null note stays valid.
                if (Note != null && Note.Length > Math.Min(int.MaxValue, 1000))
                    AddError("Note", string.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("Note");
            }
        }

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? ""))
                    return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;

                var oldPersonneId = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // Same two checks as Validate, rerun on each real change after clearing the
                // field's errors.
                if (string.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int RemplacementId
        {
            get { return _current.RemplacementId; }
            set
            {
                if (_current.RemplacementId == value)
                    return;
                int oldRemplacementId = _current.RemplacementId;
                _current.RemplacementId = value;
                IsDirty = true;
                ClearErrors("RemplacementId");
                OnNotify("RemplacementId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Response
        {
            get { return _current.Response; }
            set
            {
                if (_current.Response == value)
                    return;
                int oldResponse = _current.Response;
                _current.Response = value;
                IsDirty = true;
                ClearErrors("Response");
                OnNotify("Response");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? ResponseDate
        {
            get { return _current.ResponseDate; }
            set
            {
                // Nullable comparison treats null as equal to null, so clearing an already empty
                // date doesn't dirty the row.
                if (_current.ResponseDate == value)
                    return;
                var oldResponseDate = _current.ResponseDate;
                _current.ResponseDate = value;
                IsDirty = true;
                ClearErrors("ResponseDate");
                OnNotify("ResponseDate");
            }
        }

        [Display(AutoGenerateField = false)]
        public bool Sent
        {
            get { return _current.Sent; }
            set
            {
                if (_current.Sent == value)
                    return;
                bool oldSent = _current.Sent;
                _current.Sent = value;
                IsDirty = true;
                ClearErrors("Sent");
                OnNotify("Sent");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? SentDate
        {
            get { return _current.SentDate; }
            set
            {
                // Same nullable comparison as ResponseDate: null to null is no change, and null to
                // a date or back is one.
                if (_current.SentDate == value)
                    return;
                var oldSentDate = _current.SentDate;
                _current.SentDate = value;
                IsDirty = true;
                ClearErrors("SentDate");
                OnNotify("SentDate");
            }
        }

        #endregion
    }
}
