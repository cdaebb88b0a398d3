/*
 * Maps rows of the message_destinataire table to an editable object that checks its own fields.
 * LoadAsync builds a SELECT, reads each result row into a private value-type record and returns
 * the list on the UI dispatcher. Property setters change that record, mark the row dirty, recheck
 * that field's limits and raise change notifications. SaveAsync then sends an INSERT or UPDATE,
 * and DeleteAsync sends a DELETE, both keyed on message_id and personne_id. Two copies of the
 * record are kept: the live one, and the last one known to match the database, whose key finds the
 * row on update. BeginEdit, CancelEdit and EndEdit keep a third copy so an edit session can be
 * rolled back.
 */
namespace SyvoRio.Models.Data
{
    using SyvoRio;
    using SyvoRio.Helpers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Implements IEditableObject so an editor can take a snapshot and roll back a row. The dirty,
    /// processing and row-state flags and the error tracking are all reached through the Row base.
    /// </summary>
    public class MessageDestinataireRow : Row, IEditableObject
    {
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit. Because the record is a struct, the box is an
        /// independent snapshot that later setter edits cannot touch. Null means no edit session is
        /// open.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit session began. CancelEdit restores it so that a
        /// cancelled edit does not leave a clean row marked dirty.
        /// </summary>
        private bool _backupIsDirty;
        private MessageDestinataireRecord _current;
        /// <summary>
        /// Values as last loaded or saved. Its MessageId and PersonneId form the WHERE clause of
        /// UPDATE, so changing either key on _current still targets the stored row.
        /// </summary>
        private MessageDestinataireRecord _original;
        /// <summary>
        /// Matches the fourteen columns of SelectClause and the reader ordinals 0 to 13 in
        /// LoadAsync.
        /// </summary>
        public const int FieldCount = 14;
        /// <summary>
        /// Column order fixes the reader ordinals in LoadAsync, so a replacement Select from a
        /// RowLoader must keep the same order and count. The t prefix is the alias declared in
        /// TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.answer,t.bc_id,t.body_final,t.date_answered,t.date_invoiced,t.date_sent,t.from,t.invoiced,t.message_id,t.personne_id,t.statut,t.to,t.twilio_message_id,t.twilio_statut";
        /// <summary>
        /// Carries the alias t used by SelectClause; only the SELECT built by LoadAsync uses it.
        /// </summary>
        public static string TableName = "message_destinataire t";
        /// <summary>
        /// Unaliased name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string RealTableName = "message_destinataire";

        /// <summary>
        /// Validates at once so a new row starts with its mandatory-field errors: the default
        /// record has null BodyFinal and PersonneId, so both get MandatoryField.
        /// </summary>
        public MessageDestinataireRow()
        {
            this.Validate();
        }

        /// <summary>
        /// A second call while a snapshot exists is ignored, so nested calls keep the earliest
        /// snapshot. base.OnBeginEdit calls the base implementation directly, so the empty override
        /// below does not suppress it.
        /// </summary>
        public void BeginEdit()
        {
            if (this._backup != null) return;
            this._backup = this._current;
            this._backupIsDirty = this.IsDirty;
            base.OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and the dirty flag, then rebuilds all errors with Validate,
        /// because setters may have added or cleared some. OnNotify with an empty name signals that
        /// every property may have changed. Without an open session it does nothing.
        /// </summary>
        public void CancelEdit()
        {
            if (this._backup != null)
            {
                this._current = (MessageDestinataireRecord) this._backup;
                this._backup = null;
                base.IsDirty = _backupIsDirty;
                this.Validate();
                base.OnNotify("");
            }
        }

        /// <summary>
        /// Deletes by the key values in _current, including any unsaved edits to MessageId or
        /// PersonneId. It is ignored, and the callback is not called, while another save or delete
        /// is running. On success the row is marked Deleted and clean, so a later SaveAsync only
        /// calls back.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (!base.IsProcessing)
            {
                base.IsProcessing = true;
                WebCommand command = new WebCommand {
                    CommandText = "DELETE FROM " + RealTableName + " WHERE `message_id` = " + this._current.MessageId.ToSql() + " AND `personne_id` = " + this._current.PersonneId.ToSql()
                };
                command.ExecuteNonQuery(result => {
                    // ReadResult raises a server failure as an exception. IsProcessing is cleared
                    // first so the row is not left busy; then the exception propagates and the
                    // state changes below are skipped.
                    try { result.ReadResult(); } catch { base.IsProcessing = false; throw; }
                    base.RowState = RowState.Deleted;
                    base.IsProcessing = false;
                    base.IsDirty = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Keeps the edits and drops the snapshot; IsDirty stays as the setters left it.
        /// </summary>
        public void EndEdit()
        {
            this._backup = null;
        }

        /// <summary>
        /// Calls made through the virtual OnBeginEdit do nothing here, while BeginEdit reaches the
        /// base version directly.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row as its argument, only when a handler is attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (this.RowChanged != null)
            {
                this.RowChanged(this);
            }
        }

        /// <summary>
        /// Builds the query from an optional RowLoader. A non-empty Select replaces the column
        /// list, and Distinct turns every SELECT in it into SELECT DISTINCT. Sql replaces the whole
        /// tail, so it must begin with its own FROM. With no loader the query is SelectClause plus
        /// " FROM message_destinataire t".
        /// </summary>
        public static void LoadAsync(Action<List<MessageDestinataireRow>> callback, RowLoader<MessageDestinataireRow> rowLoader = null)
        {
            var select = (!ReferenceEquals(rowLoader, null) && (rowLoader.Select != "")) ? rowLoader.Select : SelectClause;
            string sql = select.Replace("SELECT", (!ReferenceEquals(rowLoader, null) && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT") + ((!ReferenceEquals(rowLoader, null) && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : (" FROM " + TableName));
            // IsSynchronizedWithDispatcher is false, so the result handler is not tied to the
            // dispatcher; the callback is posted to the dispatcher explicitly at the end.
            WebCommand command = new WebCommand {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result => {
                List<MessageDestinataireRow> list = new List<MessageDestinataireRow>();
                WebReader reader = result.ReadResult();
                try
                {
                    // Optional hook that receives the reader and the filled row, for reading extra
                    // columns or adjusting fields.
                    Action<WebReader, MessageDestinataireRow> rowCreation = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        MessageDestinataireRow row = new MessageDestinataireRow();
                        // Inserted marks a row that exists in the database, so a later SaveAsync
                        // issues UPDATE instead of INSERT.
                        row.RowState = RowState.Inserted;
                        // Ordinals follow SelectClause, and nullable columns are checked with
                        // IsDbNull. bc_id, body_final, invoiced, message_id, personne_id and
                        // statut are read directly, so a custom query must not return NULL for
                        // them.
                        row._current = new MessageDestinataireRecord { Answer = reader.IsDbNull(0) ? null : reader.GetString(0), BcId = reader.GetInt32(1), BodyFinal = reader.GetString(2), DateAnswered = reader.IsDbNull(3) ? null : new DateTime?(reader.GetDateTime(3)), DateInvoiced = reader.IsDbNull(4) ? null : new DateTime?(reader.GetDateTime(4)), DateSent = reader.IsDbNull(5) ? null : new DateTime?(reader.GetDateTime(5)), From = reader.IsDbNull(6) ? null : reader.GetString(6), Invoiced = reader.GetBoolean(7), MessageId = reader.GetInt32(8), PersonneId = reader.GetString(9), Statut = reader.GetInt32(10), To = reader.IsDbNull(11) ? null : reader.GetString(11), TwilioMessageId = reader.IsDbNull(12) ? null : reader.GetString(12), TwilioStatut = reader.IsDbNull(13) ? null : new int?(reader.GetInt32(13)) };
                        MessageDestinataireRow current = row;
                        // The hook runs before Validate and before IsDirty is cleared. Changes it
                        // makes through setters are therefore validated, do not leave the row
                        // dirty, and become part of _original.
                        if (rowCreation != null)
                        {
                            rowCreation(reader, current);
                        }
                        current.Validate();
                        current.IsDirty = false;
                        // Struct assignment copies the record, so later edits to _current leave
                        // _original unchanged.
                        current._original = current._current;
                        list.Add(current);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
                // Calls back on the UI dispatcher. An empty result still calls back, with an empty
                // list.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    callback(list);
                });
            });
        }

        /// <summary>
        /// A call made while a save or delete is running returns without calling back. A clean row,
        /// or a dirty row already marked Deleted, calls back with no query. Otherwise a Detached
        /// row is inserted and any other row is updated. On success _original takes the saved
        /// values and the row becomes Inserted and clean.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (base.IsProcessing)
            {
                return;
            }
            if (!base.IsDirty)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else if (base.RowState == RowState.Deleted)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                base.IsProcessing = true;
                WebCommand command = new WebCommand();
                if (base.RowState == RowState.Detached)
                {
                    // Backticks quote each column name, which lets from and to, both SQL keywords,
                    // serve as columns. Values are rendered by ToSql in the same order as the
                    // column list.
                    command.CommandText = "INSERT INTO " + RealTableName + " (`answer`,`bc_id`,`body_final`,`date_answered`,`date_invoiced`,`date_sent`,`from`,`invoiced`,`message_id`,`personne_id`,`statut`,`to`,`twilio_message_id`,`twilio_statut`) VALUES (" + this._current.Answer.ToSql() + "," + this._current.BcId.ToSql() + "," + this._current.BodyFinal.ToSql() + "," + this._current.DateAnswered.ToSql() + "," + this._current.DateInvoiced.ToSql() + "," + this._current.DateSent.ToSql() + "," + this._current.From.ToSql() + "," + this._current.Invoiced.ToSql() + "," + this._current.MessageId.ToSql() + "," + this._current.PersonneId.ToSql() + "," + this._current.Statut.ToSql() + "," + this._current.To.ToSql() + "," + this._current.TwilioMessageId.ToSql() + "," + this._current.TwilioStatut.ToSql() + ")";
                }
                else
                {
                    // All fourteen columns are rewritten, keys included, while the WHERE clause
                    // uses _original, so an edited key moves the stored row. Example: a row loaded
                    // with message_id 5 and edited to 6 produces SET message_id=6 … WHERE
                    // message_id = 5.
                    command.CommandText = "UPDATE " + RealTableName + " SET `answer`=" + this._current.Answer.ToSql() + ",`bc_id`=" + this._current.BcId.ToSql() + ",`body_final`=" + this._current.BodyFinal.ToSql() + ",`date_answered`=" + this._current.DateAnswered.ToSql() + ",`date_invoiced`=" + this._current.DateInvoiced.ToSql() + ",`date_sent`=" + this._current.DateSent.ToSql() + ",`from`=" + this._current.From.ToSql() + ",`invoiced`=" + this._current.Invoiced.ToSql() + ",`message_id`=" + this._current.MessageId.ToSql() + ",`personne_id`=" + this._current.PersonneId.ToSql() + ",`statut`=" + this._current.Statut.ToSql() + ",`to`=" + this._current.To.ToSql() + ",`twilio_message_id`=" + this._current.TwilioMessageId.ToSql() + ",`twilio_statut`=" + this._current.TwilioStatut.ToSql() + " WHERE `message_id` = " + this._original.MessageId.ToSql() + " AND `personne_id` = " + this._original.PersonneId.ToSql();
                }
                // Copy of the values being sent. Edits made while the command is in flight stay in
                // _current but do not reach _original.
                var saved = this._current;
                command.ExecuteNonQuery(result => {
                    // As in DeleteAsync, IsProcessing is reset and the exception rethrown before
                    // any state changes.
                    try { result.ReadResult(); } catch { base.IsProcessing = false; throw; }
                    this._original = saved;
                    // A newly inserted row now exists in the database, so its next save is an
                    // UPDATE.
                    base.RowState = RowState.Inserted;
                    base.IsProcessing = false;
                    base.IsDirty = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Rechecks every field with the same limits the setters apply one field at a time.
        /// BodyFinal and PersonneId can each hold both errors at once; for example, a PersonneId of
        /// 101 spaces is both blank and too long.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            // 0xffffff equals 16777215, so the message states the limit being tested.
            if (((this.Answer != null) && (this.Answer.Length > 16777215)))
            {
                base.AddError("Answer", string.Format(ErrorResources.ContentToLong, 0xffffff));
            }
            if (string.IsNullOrWhiteSpace(this.BodyFinal))
            {
                base.AddError("BodyFinal", ErrorResources.MandatoryField);
            }
            if (((this.BodyFinal != null) && (this.BodyFinal.Length > 16777215)))
            {
                base.AddError("BodyFinal", string.Format(ErrorResources.ContentToLong, 0xffffff));
            }
            if (((this.From != null) && (this.From.Length > 20)))
            {
                base.AddError("From", string.Format(ErrorResources.ContentToLong, 20));
            }
            if (string.IsNullOrWhiteSpace(this.PersonneId))
            {
                base.AddError("PersonneId", ErrorResources.MandatoryField);
            }
            if (((this.PersonneId != null) && (this.PersonneId.Length > 100)))
            {
                base.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
            }
            if (((this.To != null) && (this.To.Length > 20)))
            {
                base.AddError("To", string.Format(ErrorResources.ContentToLong, 20));
            }
            if (((this.TwilioMessageId != null) && (this.TwilioMessageId.Length > 100)))
            {
                base.AddError("TwilioMessageId", string.Format(ErrorResources.ContentToLong, 100));
            }
        }

        [Display(AutoGenerateField=false)]
        public string Answer
        {
            get
            {
                return this._current.Answer;
            }
            set
            {
                // Null and the empty string count as equal: the first test maps null to empty, the
                // second maps empty to null, and both must differ. Example: going from null to ""
                // fails the first test, so nothing is stored, IsDirty stays as it was and no
                // notification fires. Going from "a" to "b" passes both tests.
                if ((((this._current.Answer != null) ? this._current.Answer : "") != ((value != null) ? value : "")) && (((this._current.Answer == "") ? null : this._current.Answer) != ((value == "") ? null : value)))
                {
                    this._current.Answer = value;
                    base.IsDirty = true;
                    // Clears only this field's errors and rechecks only its own rule, so errors on
                    // other fields stay as they were.
                    base.ClearErrors("Answer");
                    if (((this.Answer != null) && (this.Answer.Length > 16777215)))
                    {
                        base.AddError("Answer", string.Format(ErrorResources.ContentToLong, 0xffffff));
                    }
                    base.OnNotify("Answer");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int BcId
        {
            get
            {
                return this._current.BcId;
            }
            set
            {
                if (this._current.BcId != value)
                {
                    this._current.BcId = value;
                    base.IsDirty = true;
                    base.ClearErrors("BcId");
                    base.OnNotify("BcId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public string BodyFinal
        {
            get
            {
                return this._current.BodyFinal;
            }
            set
            {
                // Same null-versus-empty equality as Answer.
                if ((((this._current.BodyFinal != null) ? this._current.BodyFinal : "") != ((value != null) ? value : "")) && (((this._current.BodyFinal == "") ? null : this._current.BodyFinal) != ((value == "") ? null : value)))
                {
                    this._current.BodyFinal = value;
                    base.IsDirty = true;
                    base.ClearErrors("BodyFinal");
                    // A null, empty or whitespace value is still stored, but the row keeps a
                    // MandatoryField error until it is replaced.
                    if (string.IsNullOrWhiteSpace(this.BodyFinal))
                    {
                        base.AddError("BodyFinal", ErrorResources.MandatoryField);
                    }
                    if (((this.BodyFinal != null) && (this.BodyFinal.Length > 16777215)))
                    {
                        base.AddError("BodyFinal", string.Format(ErrorResources.ContentToLong, 0xffffff));
                    }
                    base.OnNotify("BodyFinal");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? DateAnswered
        {
            get
            {
                return this._current.DateAnswered;
            }
            set
            {
                // Lifted nullable equality: two nulls are equal, and two dates compare by value.
                if (this._current.DateAnswered == value)
                {
                    return;
                }
                this._current.DateAnswered = value;
                base.IsDirty = true;
                base.ClearErrors("DateAnswered");
                base.OnNotify("DateAnswered");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? DateInvoiced
        {
            get
            {
                return this._current.DateInvoiced;
            }
            set
            {
                if (this._current.DateInvoiced == value)
                {
                    return;
                }
                this._current.DateInvoiced = value;
                base.IsDirty = true;
                base.ClearErrors("DateInvoiced");
                base.OnNotify("DateInvoiced");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? DateSent
        {
            get
            {
                return this._current.DateSent;
            }
            set
            {
                if (this._current.DateSent == value)
                {
                    return;
                }
                this._current.DateSent = value;
                base.IsDirty = true;
                base.ClearErrors("DateSent");
                base.OnNotify("DateSent");
            }
        }

        [Display(AutoGenerateField=false)]
        public string From
        {
            get
            {
                return this._current.From;
            }
            set
            {
                // Same null-versus-empty equality as Answer; the 20-character limit is rechecked
                // below.
                if ((((this._current.From != null) ? this._current.From : "") != ((value != null) ? value : "")) && (((this._current.From == "") ? null : this._current.From) != ((value == "") ? null : value)))
                {
                    this._current.From = value;
                    base.IsDirty = true;
                    base.ClearErrors("From");
                    if (((this.From != null) && (this.From.Length > 20)))
                    {
                        base.AddError("From", string.Format(ErrorResources.ContentToLong, 20));
                    }
                    base.OnNotify("From");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool Invoiced
        {
            get
            {
                return this._current.Invoiced;
            }
            set
            {
                if (this._current.Invoiced != value)
                {
                    this._current.Invoiced = value;
                    base.IsDirty = true;
                    base.ClearErrors("Invoiced");
                    base.OnNotify("Invoiced");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int MessageId
        {
            get
            {
                return this._current.MessageId;
            }
            set
            {
                // Part of the key. The next UPDATE moves the row away from _original's key, and
                // DeleteAsync uses the new value at once.
                if (this._current.MessageId != value)
                {
                    this._current.MessageId = value;
                    base.IsDirty = true;
                    base.ClearErrors("MessageId");
                    base.OnNotify("MessageId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public string PersonneId
        {
            get
            {
                return this._current.PersonneId;
            }
            set
            {
                // Same null-versus-empty equality as Answer; this field is both mandatory and
                // limited to 100 characters.
                if ((((this._current.PersonneId != null) ? this._current.PersonneId : "") != ((value != null) ? value : "")) && (((this._current.PersonneId == "") ? null : this._current.PersonneId) != ((value == "") ? null : value)))
                {
                    this._current.PersonneId = value;
                    base.IsDirty = true;
                    base.ClearErrors("PersonneId");
                    if (string.IsNullOrWhiteSpace(this.PersonneId))
                    {
                        base.AddError("PersonneId", ErrorResources.MandatoryField);
                    }
                    if (((this.PersonneId != null) && (this.PersonneId.Length > 100)))
                    {
                        base.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
                    }
                    base.OnNotify("PersonneId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int Statut
        {
            get
            {
                return this._current.Statut;
            }
            set
            {
                if (this._current.Statut != value)
                {
                    this._current.Statut = value;
                    base.IsDirty = true;
                    base.ClearErrors("Statut");
                    base.OnNotify("Statut");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public string To
        {
            get
            {
                return this._current.To;
            }
            set
            {
                // Same null-versus-empty equality as Answer.
                if ((((this._current.To != null) ? this._current.To : "") != ((value != null) ? value : "")) && (((this._current.To == "") ? null : this._current.To) != ((value == "") ? null : value)))
                {
                    this._current.To = value;
                    base.IsDirty = true;
                    base.ClearErrors("To");
                    if (((this.To != null) && (this.To.Length > 20)))
                    {
                        base.AddError("To", string.Format(ErrorResources.ContentToLong, 20));
                    }
                    base.OnNotify("To");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public string TwilioMessageId
        {
            get
            {
                return this._current.TwilioMessageId;
            }
            set
            {
                // Same null-versus-empty equality as Answer.
                if ((((this._current.TwilioMessageId != null) ? this._current.TwilioMessageId : "") != ((value != null) ? value : "")) && (((this._current.TwilioMessageId == "") ? null : this._current.TwilioMessageId) != ((value == "") ? null : value)))
                {
                    this._current.TwilioMessageId = value;
                    base.IsDirty = true;
                    base.ClearErrors("TwilioMessageId");
                    if (((this.TwilioMessageId != null) && (this.TwilioMessageId.Length > 100)))
                    {
                        base.AddError("TwilioMessageId", string.Format(ErrorResources.ContentToLong, 100));
                    }
                    base.OnNotify("TwilioMessageId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int? TwilioStatut
        {
            get
            {
                return this._current.TwilioStatut;
            }
            set
            {
                // Lifted inequality treats null and 0 as different, so replacing a status of 0
                // with null marks the row dirty.
                if (this._current.TwilioStatut != value)
                {
                    this._current.TwilioStatut = value;
                    base.IsDirty = true;
                    base.ClearErrors("TwilioStatut");
                    base.OnNotify("TwilioStatut");
                }
            }
        }

        /// <summary>
        /// Loads only the rows for one bc_id and keeps the default column list, since only the tail
        /// after the columns is replaced.
        /// </summary>
        public static void LoadBcAsync(int bc_id, Action<List<MessageDestinataireRow>> callback)
        {
            MessageDestinataireRow.LoadAsync(callback, new RowLoader<MessageDestinataireRow> { 
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()
            });
        }

        /// <summary>
        /// Being a struct, the record is copied on every assignment, which lets _backup, _original
        /// and the local copy in SaveAsync act as snapshots. Setters can change _current's fields
        /// in place because _current is a field, not a property.
        /// </summary>
        private struct MessageDestinataireRecord
        {
            public string Answer;
            public int BcId;
            public string BodyFinal;
            public DateTime? DateAnswered;
            public DateTime? DateInvoiced;
            public DateTime? DateSent;
            public string From;
            public bool Invoiced;
            public int MessageId;
            public string PersonneId;
            public int Statut;
            public string To;
            public string TwilioMessageId;
            public int? TwilioStatut;
        }
    }
}
