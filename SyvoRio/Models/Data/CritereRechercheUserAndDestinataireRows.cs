/*
 * Maps rows of the critere_recherche_user and destinataire tables to editable objects that load,
 * insert, update and delete themselves by building SQL text and sending it through WebCommand.
 * Each class keeps its column values in a private record struct held twice: _current, which the
 * property setters change and which marks the row dirty, and _original, which holds the values
 * last read or saved and which UPDATE uses to find the stored row. LoadAsync reads rows, runs an
 * optional selector, validates them and marks them clean. SaveAsync picks INSERT for a Detached
 * row and UPDATE otherwise. BeginEdit, CancelEdit and EndEdit keep a snapshot of _current so an
 * edit can be rolled back.
 */
namespace SyvoRio.Models.Data {
    
    
    /// <summary>
    /// Represents an editable row of "critere_recherche_user".
    /// </summary>
    public class CritereRechercheUserRow : Row, System.ComponentModel.IEditableObject {
        /// <summary>
        /// Gets the row field count.
        /// </summary>
        public const int FieldCount = 3;
        
        /// <summary>
        /// Represents the SELECT clause to use when loading the row.
        /// </summary>
        public const string SelectClause = "SELECT t.critere_recherche_id,t.personne_id,t.statut";
        
        /// <summary>
        /// Represents the name of the table or view to use for table or view clauses.
        /// </summary>
        public static string TableName;
        
        /// <summary>
        /// Represents the name of the table to use for non-select queries.
        /// </summary>
        public static string RealTableName;
        
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit. Null means no edit is open, and both
        /// BeginEdit and CancelEdit test for that.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when BeginEdit ran, so CancelEdit can restore the flag along with the
        /// values.
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// Values as currently edited. Every property reads and writes here, and INSERT and the SET
        /// part of UPDATE send these values.
        /// </summary>
        private CritereRechercheUserRow.CritereRechercheUserRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private CritereRechercheUserRow.CritereRechercheUserRecord _original;

        /// <summary>
        /// Initializes static members of the <see cref="CritereRechercheUserRow"/> class.
        /// </summary>
        static CritereRechercheUserRow() {
            // TableName carries the alias "t" that SelectClause and any custom loader SQL use in
            // "t.column". RealTableName has no alias because INSERT, UPDATE and DELETE name the
            // table directly.
            TableName = "critere_recherche_user t";
            RealTableName = "critere_recherche_user";
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CritereRechercheUserRow"/> class.
        /// </summary>
        public CritereRechercheUserRow() {
            // Validation runs at once, so a new row with no PersonneId already carries a
            // mandatory-field error on that field.
            this.Validate();
        }

        /// <summary>
        /// Begins the element edit.
        /// </summary>
        public void BeginEdit() {
            // A second BeginEdit while an edit is open does nothing, so the first snapshot
            // survives nested calls.
            if (_backup != null) return;
            // The record is a struct, so assigning it to an object field boxes a copy. Later
            // setter changes to _current do not reach the snapshot.
            _backup = _current;
            _backupIsDirty = IsDirty;
            // A base call goes straight to Row's implementation, not to the empty override in this
            // class.
            base.OnBeginEdit();
        }

        /// <summary>
        /// Cancels the element edit.
        /// </summary>
        public void CancelEdit() {
            if (_backup == null)
                return;

            // Unboxes the snapshot back into _current. Every field returns to its value from the
            // moment BeginEdit ran.
            _current = (CritereRechercheUserRow.CritereRechercheUserRecord)_backup;
            _backup = null;
            // The dirty flag returns to its value at BeginEdit. A row that was clean before the
            // edit counts as unchanged again and is skipped by SaveAsync.
            IsDirty = _backupIsDirty;
            Validate();
            // The notice carries an empty property name rather than one field, because any of the
            // fields may have been restored.
            OnNotify("");
        }

        /// <summary>
        /// Deletes the element from database asynchronously.
        /// </summary>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        public void DeleteAsync(System.Action callback) {
            // A delete or save already in flight makes this call return at once, and the callback
            // is not invoked.
            if (this.IsProcessing)
                return;
            IsProcessing = true;
            // The row is found by the pair critere_recherche_id and personne_id, taken from the
            // current values, not from _original.
            var webCommand = new SyvoRio.Helpers.WebCommand() {
                CommandText = "DELETE FROM " + CritereRechercheUserRow.RealTableName + " WHERE `critere_recherche_id` = " + SyvoRio.Helpers.Extensions.ToSql(_current.CritereRechercheId) + " AND `personne_id` = " + SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId)};
            webCommand.ExecuteNonQuery(delegate(SyvoRio.Helpers.WebResult<int> result) {
                // ReadResult throws when the server call failed. The busy flag is cleared before
                // rethrowing so the row can be saved or deleted again, and the callback is
                // skipped.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted makes any later SaveAsync return early through its
                // Deleted check without sending SQL.
                this.RowState = SyvoRio.Models.Data.RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Ends the element edit.
        /// </summary>
        public void EndEdit() {
            // Keeps the edited values and the dirty flag and only drops the snapshot, so a later
            // CancelEdit has nothing to restore.
            _backup = null;
        }

        /// <summary>
        /// This function is invoked before the beginning of the element edit.
        /// </summary>
        protected override void OnBeginEdit() {
        }

        /// <summary>
        /// Calls the RowChanged handlers with this row when at least one is attached.
        /// </summary>
        private void OnRowChanged() {
            if (RowChanged != null) {
                RowChanged(this);
            }
        }

        /// <summary>
        /// Loads the rows asynchronously.
        /// </summary>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        /// <param name="rowLoader">The row loader to specify custom select query, sql, filters, offset, row count and paging, if any.</param>
        public static void LoadAsync(System.Action<System.Collections.Generic.List<CritereRechercheUserRow>> callback, RowLoader<CritereRechercheUserRow> rowLoader = null) {
            // A loader whose Select is exactly "" falls back to the default column list. Any other
            // Select text replaces the column list.
            string selectClause = rowLoader == null || rowLoader.Select == "" ? CritereRechercheUserRow.SelectClause : rowLoader.Select;
            // Replace acts on every "SELECT" in the text. With Distinct set, "SELECT
            // t.critere_recherche_id,..." becomes "SELECT DISTINCT t.critere_recherche_id,...",
            // and without it the text is unchanged.
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // Loader Sql replaces the whole default " FROM critere_recherche_user t" tail, so it
            // must bring its own FROM and may add extra columns before it. Those extra columns
            // follow the three standard ones and start at index 3.
            string s = selectClause + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + CritereRechercheUserRow.TableName);
            // The reader callback is not tied to the dispatcher, which is why the finished list is
            // handed over through Dispatcher.BeginInvoke at the end.
            var webCommand = new SyvoRio.Helpers.WebCommand(){CommandText = s, IsSynchronizedWithDispatcher = false};
            webCommand.ExecuteReader(delegate(SyvoRio.Helpers.WebResult<SyvoRio.Helpers.WebReader> result) {
                var list = new System.Collections.Generic.List<SyvoRio.Models.Data.CritereRechercheUserRow>();
                using (var reader = result.ReadResult()) {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        var row = new SyvoRio.Models.Data.CritereRechercheUserRow();
                        // Inserted marks a row that already exists in the database, so SaveAsync
                        // will send UPDATE for it rather than INSERT.
                        row.RowState = SyvoRio.Models.Data.RowState.Inserted;
                        // Column indexes follow SelectClause order: 0 critere_recherche_id, 1
                        // personne_id, 2 statut. Only statut is read as nullable, and a database
                        // NULL becomes a null int?.
                        row._current = new CritereRechercheUserRow.CritereRechercheUserRecord(){
                                CritereRechercheId = reader.GetInt32(0), 
                                PersonneId = reader.GetString(1), 
                                Statut = reader.IsDbNull(2) ? default(int?) : reader.GetInt32(2)};
                        // The selector runs before validation and before the row is marked clean,
                        // so values it sets neither leave the row dirty nor are they in the
                        // snapshot taken below.
                        if (selector != null) 
                            selector(reader, row);
                        // Validation is rerun on the loaded values. The constructor already ran it
                        // while PersonneId was still null.
                        row.Validate();
                        row.IsDirty = false;
                        // Copies the struct, so _original keeps the loaded values while later
                        // edits change only _current.
                        row._original = row._current;
                        list.Add(row);
                    }
                }

                // The list is built off the UI thread, and the callback is queued on the
                // Silverlight dispatcher so handlers may touch bound UI. An empty result still
                // calls back with an empty list.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Saves the element asynchronously.
        /// </summary>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        public void SaveAsync(System.Action callback) {
            // While a save or delete is running the call is dropped, and its callback never runs.
            if (this.IsProcessing)
                return;
            // A clean row costs no round trip. The callback runs at once, in the caller's thread.
            if (!IsDirty) {
                if (callback != null)
                    callback();
                return;
            }
            // A row already deleted is not written back, even if it was edited after the delete.
            if (this.RowState == SyvoRio.Models.Data.RowState.Deleted) {
                if (callback != null)
                    callback();
                return;
            }
            this.IsProcessing = true;
            var webCommand = new SyvoRio.Helpers.WebCommand();
            // Detached rows were never stored, so they are inserted. Any other state is treated as
            // stored and is updated.
            if (this.RowState == SyvoRio.Models.Data.RowState.Detached) {
                webCommand.CommandText = "INSERT INTO " + CritereRechercheUserRow.RealTableName + " (`critere_recherche_id`,`personne_id`,`statut`) VALUES (" + SyvoRio.Helpers.Extensions.ToSql(_current.CritereRechercheId) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Statut) + ")";
            }
            else {
                // The WHERE clause uses _original, so a change to either key column is written
                // over the row it was loaded as. For example, editing critere_recherche_id from 3
                // to 5 produces SET critere_recherche_id=5 ... WHERE critere_recherche_id = 3.
                webCommand.CommandText = "UPDATE " + CritereRechercheUserRow.RealTableName + " SET `critere_recherche_id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.CritereRechercheId) + ",`personne_id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId) + ",`statut`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Statut) + " WHERE `critere_recherche_id` = " + SyvoRio.Helpers.Extensions.ToSql(_original.CritereRechercheId) + " AND `personne_id` = " + SyvoRio.Helpers.Extensions.ToSql(_original.PersonneId);
            }
            // Copies the record as it is sent, so _original later matches what the database
            // received even if fields change while the request is pending.
            var saved = _current;
            webCommand.ExecuteNonQuery(delegate(SyvoRio.Helpers.WebResult<int> result) {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Once stored, the sent values become the key source for the next UPDATE or the
                // baseline for comparison.
                _original = saved;
                // A row inserted from Detached turns Inserted here, so its next save becomes an
                // UPDATE.
                this.RowState = SyvoRio.Models.Data.RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Validates the element.
        /// </summary>
        public override void Validate() {
            base.Validate();
            // Null, empty and all-whitespace ids all fail the mandatory check.
            if (string.IsNullOrWhiteSpace(PersonneId))
                AddError("PersonneId", ErrorResources.MandatoryField);
            // Math.Min(int.MaxValue, 255) is simply 255, so a 256-character id gets the
            // ContentToLong error with 255 as its argument.
            if (PersonneId != null && PersonneId.Length > System.Math.Min(int.MaxValue, 255))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Gets the <see cref="CritereRechercheUserRow"/>'s CritereRechercheId field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public int CritereRechercheId {
            get {
                return _current.CritereRechercheId;
            }
            set {
                // Setting the same value returns early, leaving the row's dirty flag and
                // notifications untouched.
                if (_current.CritereRechercheId == value)
                    return;
                int originalValue = _current.CritereRechercheId;
                _current.CritereRechercheId = value;
                IsDirty = true;
                ClearErrors("CritereRechercheId");
                OnNotify("CritereRechercheId");
            }
        }

        /// <summary>
        /// Gets the <see cref="CritereRechercheUserRow"/>'s PersonneId field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public string PersonneId {
            get {
                return _current.PersonneId;
            }
            set {
                // Null and "" count as equal, so switching between them neither marks the row
                // dirty nor raises a notification.
                if ((_current.PersonneId ?? "") == (value ?? ""))
                    return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;
                string originalValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // The setter clears and then re-checks only this field's rules, the same two
                // checks Validate applies, so its errors reflect the new value at once.
                if (string.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > System.Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        /// <summary>
        /// Gets the <see cref="CritereRechercheUserRow"/>'s Statut field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public int? Statut {
            get {
                return _current.Statut;
            }
            set {
                // Lifted comparison: null equals null, and null never equals a number, so a change
                // from null to 0 is a real change.
                if (_current.Statut == value)
                    return;
                int? originalValue = _current.Statut;
                _current.Statut = value;
                IsDirty = true;
                ClearErrors("Statut");
                OnNotify("Statut");
            }
        }

        /// <summary>
        /// Loads all rows of "critere_recherche_user" with specific personneId.
        /// </summary>
        /// <param name="id">The "personne_id".</param>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        public static void LoadAsync(string id, System.Action<System.Collections.Generic.List<SyvoRio.Models.Data.CritereRechercheUserRow>> callback) {
            // Before loading, adds a row for this person for each critere_recherche id not yet
            // linked to them, with statut 0 when the id is 16 or 17 and 1 for any other id.
            // Existing links are left unchanged by the NOT EXISTS filter, so calling this again
            // adds nothing new.
            string sqlquery = "insert into critere_recherche_user " +
                " (personne_id, critere_recherche_id,statut)" +
                " select " + SyvoRio.Helpers.Extensions.ToSql(id) + ", id, CASE id when 17 then 0 when 16 then 0 else 1 end from critere_recherche c where not exists (" +
                " select 1 from critere_recherche_user c2 where c.id = c2.critere_recherche_id and c2.personne_id = " + SyvoRio.Helpers.Extensions.ToSql(id) + ")";

            var command = new SyvoRio.Helpers.WebCommand();

            command.CommandText = sqlquery;
            // The load is started from the completion callback, so it reads the table after the
            // insert has run.
            command.ExecuteNonQuery((r) =>
            {
                RowLoader<SyvoRio.Models.Data.CritereRechercheUserRow> loader = new RowLoader<CritereRechercheUserRow>();
                // Sql replaces the default FROM tail and filters on personne_id. The columns still
                // come from SelectClause.
                loader.Sql = " FROM " + TableName + " WHERE personne_id = " + SyvoRio.Helpers.Extensions.ToSql(id);
                LoadAsync(callback, loader);
            });
        }

        /// <summary>
        /// A value type, so each assignment among _current, _original and the boxed _backup is an
        /// independent copy.
        /// </summary>
        private struct CritereRechercheUserRecord {
            public int CritereRechercheId;

            public string PersonneId;

            public int? Statut;
        }
    }

    /// <summary>
    /// Represents an editable row of "destinataire".
    /// </summary>
    public class DestinataireRow : Row, System.ComponentModel.IEditableObject {
        /// <summary>
        /// Gets the row field count.
        /// </summary>
        public const int FieldCount = 8;
        
        /// <summary>
        /// Represents the SELECT clause to use when loading the row.
        /// </summary>
        public const string SelectClause = "SELECT t.date,t.date_read,t.direct_email,t.email_id,t.header_id,t.id,t.personne_id,t.statut";
        
        /// <summary>
        /// Represents the name of the table or view to use for table or view clauses.
        /// </summary>
        public static string TableName;
        
        /// <summary>
        /// Represents the name of the table to use for non-select queries.
        /// </summary>
        public static string RealTableName;
        
        /// <summary>
        /// Boxed snapshot of _current made by BeginEdit, null while no edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        /// <summary>
        /// Values as currently edited. The four display strings live here too, but no INSERT or
        /// UPDATE sends them.
        /// </summary>
        private DestinataireRow.DestinataireRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private DestinataireRow.DestinataireRecord _original;

        /// <summary>
        /// Initializes static members of the <see cref="DestinataireRow"/> class.
        /// </summary>
        static DestinataireRow() {
            // The alias "t" here is what the "t." columns of SelectClause and the joins in the
            // email-based loader refer to.
            TableName = "destinataire t";
            RealTableName = "destinataire";
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DestinataireRow"/> class.
        /// </summary>
        public DestinataireRow() {
            // With every string field still null, validation at this point records only the
            // PersonneId mandatory error.
            this.Validate();
        }

        /// <summary>
        /// Begins the element edit.
        /// </summary>
        public void BeginEdit() {
            // Nested BeginEdit calls keep the first snapshot, so CancelEdit rolls back to the
            // start of the outermost edit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }

        /// <summary>
        /// Cancels the element edit.
        /// </summary>
        public void CancelEdit() {
            if (_backup == null)
                return;

            // The restored struct also brings back Nom, Prenom, Courriel and Produit as they were
            // at BeginEdit.
            _current = (DestinataireRow.DestinataireRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Deletes the element from database asynchronously.
        /// </summary>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        public void DeleteAsync(System.Action callback) {
            // A concurrent save or delete makes this a no-op without a callback.
            if (this.IsProcessing)
                return;
            IsProcessing = true;
            // Unlike critere_recherche_user, this table is keyed by the single id column, read
            // from _current.
            var webCommand = new SyvoRio.Helpers.WebCommand() {
                CommandText = "DELETE FROM " + DestinataireRow.RealTableName + " WHERE `id` = " + SyvoRio.Helpers.Extensions.ToSql(_current.Id)};
            webCommand.ExecuteNonQuery(delegate(SyvoRio.Helpers.WebResult<int> result) {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                this.RowState = SyvoRio.Models.Data.RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Ends the element edit.
        /// </summary>
        public void EndEdit() {
            _backup = null;
        }

        /// <summary>
        /// This function is invoked before the beginning of the element edit.
        /// </summary>
        protected override void OnBeginEdit() {
        }

        private void OnRowChanged() {
            if (RowChanged != null) {
                RowChanged(this);
            }
        }

        /// <summary>
        /// Loads the rows asynchronously.
        /// </summary>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        /// <param name="rowLoader">The row loader to specify custom select query, sql, filters, offset, row count and paging, if any.</param>
        public static void LoadAsync(System.Action<System.Collections.Generic.List<DestinataireRow>> callback, RowLoader<DestinataireRow> rowLoader = null) {
            // An empty Select falls back to the eight default columns, in the order date,
            // date_read, direct_email, email_id, header_id, id, personne_id, statut.
            string selectClause = rowLoader == null || rowLoader.Select == "" ? DestinataireRow.SelectClause : rowLoader.Select;
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // Custom Sql replaces the FROM tail. Columns it places before FROM follow the eight
            // standard ones, so they start at index 8, which the Load selector depends on.
            string s = selectClause + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + DestinataireRow.TableName);
            var webCommand = new SyvoRio.Helpers.WebCommand(){CommandText = s, IsSynchronizedWithDispatcher = false};
            webCommand.ExecuteReader(delegate(SyvoRio.Helpers.WebResult<SyvoRio.Helpers.WebReader> result) {
                var list = new System.Collections.Generic.List<SyvoRio.Models.Data.DestinataireRow>();
                using (var reader = result.ReadResult()) {
                    // Selector is read once before the loop and applied to every row.
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        var row = new SyvoRio.Models.Data.DestinataireRow();
                        row.RowState = SyvoRio.Models.Data.RowState.Inserted;
                        // date, date_read, direct_email and header_id accept database NULL.
                        // email_id, id, personne_id and statut are read as if always present.
                        row._current = new DestinataireRow.DestinataireRecord(){
                                Date = reader.IsDbNull(0) ? default(System.DateTime?) : reader.GetDateTime(0), 
                                DateRead = reader.IsDbNull(1) ? default(System.DateTime?) : reader.GetDateTime(1), 
                                DirectEmail = (reader.IsDbNull(2) ? null : reader.GetString(2)), 
                                EmailId = reader.GetInt32(3), 
                                HeaderId = (reader.IsDbNull(4) ? null : reader.GetString(4)), 
                                Id = reader.GetInt32(5), 
                                PersonneId = reader.GetString(6), 
                                Statut = reader.GetInt32(7)};
                        // The selector fills the display fields from the extra columns before
                        // validation and before the clean state is set.
                        if (selector != null) 
                            selector(reader, row);
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }

                // Hands the finished list to the UI thread, since the reader callback did not run
                // through the dispatcher.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Saves the element asynchronously.
        /// </summary>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        public void SaveAsync(System.Action callback) {
            // Same order of early exits as the other row type: busy first, then clean, then
            // deleted.
            if (this.IsProcessing)
                return;
            if (!IsDirty) {
                if (callback != null)
                    callback();
                return;
            }
            if (this.RowState == SyvoRio.Models.Data.RowState.Deleted) {
                if (callback != null)
                    callback();
                return;
            }
            this.IsProcessing = true;
            var webCommand = new SyvoRio.Helpers.WebCommand();
            // Inserts go through ExecuteScalar because the statement ends with SELECT
            // LAST_INSERT_ID(), whose single value is read back.
            if (this.RowState == SyvoRio.Models.Data.RowState.Detached) {
                // The id column is sent with the current value of Id. The trailing query returns
                // the MySQL id generated by this insert on the same connection.
                webCommand.CommandText = "INSERT INTO " + DestinataireRow.RealTableName + " (`date`,`date_read`,`direct_email`,`email_id`,`header_id`,`id`,`personne_id`,`statut`) VALUES (" + SyvoRio.Helpers.Extensions.ToSql(_current.Date) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.DateRead) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.DirectEmail) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.EmailId) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.HeaderId) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Id) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId) + "," + SyvoRio.Helpers.Extensions.ToSql(_current.Statut) + ");SELECT LAST_INSERT_ID();";
                webCommand.ExecuteScalar(delegate(SyvoRio.Helpers.WebResult<object> result) {
                    // The returned id goes straight into the record without the Id setter, so no
                    // notification is raised and the row is not marked dirty. A conversion or
                    // server error clears the busy flag and rethrows.
                    try { _current.Id = System.Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Copies _current after the id is set, so the next UPDATE's WHERE clause
                    // targets the newly assigned id.
                    _original = _current;
                    this.RowState = SyvoRio.Models.Data.RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
            else {
                // Every column, id included, is rewritten, and the row is found by _original.Id.
                // Changing Id from 10 to 12 sends SET ...`id`=12... WHERE `id` = 10.
                webCommand.CommandText = "UPDATE " + DestinataireRow.RealTableName + " SET `date`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Date) + ",`date_read`=" + SyvoRio.Helpers.Extensions.ToSql(_current.DateRead) + ",`direct_email`=" + SyvoRio.Helpers.Extensions.ToSql(_current.DirectEmail) + ",`email_id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.EmailId) + ",`header_id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.HeaderId) + ",`id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Id) + ",`personne_id`=" + SyvoRio.Helpers.Extensions.ToSql(_current.PersonneId) + ",`statut`=" + SyvoRio.Helpers.Extensions.ToSql(_current.Statut) + " WHERE `id` = " + SyvoRio.Helpers.Extensions.ToSql(_original.Id);
                // Snapshot of the values being sent, applied to _original only after the update
                // succeeds.
                var saved = _current;
                webCommand.ExecuteNonQuery(delegate(SyvoRio.Helpers.WebResult<int> result) {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    this.RowState = SyvoRio.Models.Data.RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }

        /// <summary>
        /// Validates the element.
        /// </summary>
        public override void Validate() {
            base.Validate();
            // The limits are 100 characters for direct_email, 36 for header_id and 100 for
            // personne_id, and null passes every length check.
            if (DirectEmail != null && DirectEmail.Length > System.Math.Min(int.MaxValue, 100))
                AddError("DirectEmail", string.Format(ErrorResources.ContentToLong, 100));
            // A 37-character header id gets ContentToLong with 36.
            if (HeaderId != null && HeaderId.Length > System.Math.Min(int.MaxValue, 36))
                AddError("HeaderId", string.Format(ErrorResources.ContentToLong, 36));
            if (string.IsNullOrWhiteSpace(PersonneId))
                AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > System.Math.Min(int.MaxValue, 100))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s Date field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public System.DateTime? Date {
            get {
                return _current.Date;
            }
            set {
                // Nullable DateTime comparison treats two nulls as equal and null as different
                // from any date.
                if (_current.Date == value)
                    return;
                System.DateTime? originalValue = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                OnNotify("Date");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s DateRead field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public System.DateTime? DateRead {
            get {
                return _current.DateRead;
            }
            set {
                if (_current.DateRead == value)
                    return;
                System.DateTime? originalValue = _current.DateRead;
                _current.DateRead = value;
                IsDirty = true;
                ClearErrors("DateRead");
                OnNotify("DateRead");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s DirectEmail field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public string DirectEmail {
            get {
                return _current.DirectEmail;
            }
            set {
                // Null and "" count as the same direct email and cause no change.
                if ((_current.DirectEmail ?? "") == (value ?? ""))
                    return;
                if ((_current.DirectEmail == "" ? null : _current.DirectEmail) == (value == "" ? null : value))
                    return;
                string originalValue = _current.DirectEmail;
                _current.DirectEmail = value;
                IsDirty = true;
                ClearErrors("DirectEmail");
                if (DirectEmail != null && DirectEmail.Length > System.Math.Min(int.MaxValue, 100))
                    AddError("DirectEmail", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("DirectEmail");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s EmailId field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public int EmailId {
            get {
                return _current.EmailId;
            }
            set {
                if (_current.EmailId == value)
                    return;
                int originalValue = _current.EmailId;
                _current.EmailId = value;
                IsDirty = true;
                ClearErrors("EmailId");
                OnNotify("EmailId");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s HeaderId field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public string HeaderId {
            get {
                return _current.HeaderId;
            }
            set {
                if ((_current.HeaderId ?? "") == (value ?? ""))
                    return;
                if ((_current.HeaderId == "" ? null : _current.HeaderId) == (value == "" ? null : value))
                    return;
                string originalValue = _current.HeaderId;
                _current.HeaderId = value;
                IsDirty = true;
                ClearErrors("HeaderId");
                // Only the length rule applies to HeaderId, and null or empty is allowed.
                if (HeaderId != null && HeaderId.Length > System.Math.Min(int.MaxValue, 36))
                    AddError("HeaderId", string.Format(ErrorResources.ContentToLong, 36));
                OnNotify("HeaderId");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s Id field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public int Id {
            get {
                return _current.Id;
            }
            set {
                // Changing Id only marks the row dirty. The next UPDATE writes the new id over the
                // stored row whose id is in _original.
                if (_current.Id == value)
                    return;
                int originalValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s PersonneId field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public string PersonneId {
            get {
                return _current.PersonneId;
            }
            set {
                // Null and "" are treated as the same person id, so only a real content change
                // marks the row dirty.
                if ((_current.PersonneId ?? "") == (value ?? ""))
                    return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;
                string originalValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (string.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > System.Math.Min(int.MaxValue, 100))
                    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("PersonneId");
            }
        }

        /// <summary>
        /// Gets the <see cref="DestinataireRow"/>'s Statut field value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField=(bool)false)]
        public int Statut {
            get {
                return _current.Statut;
            }
            set {
                // Statut is a plain int here, not nullable as in the other row type, and the
                // loader reads it without a NULL check.
                if (_current.Statut == value)
                    return;
                int originalValue = _current.Statut;
                _current.Statut = value;
                IsDirty = true;
                ClearErrors("Statut");
                OnNotify("Statut");
            }
        }

        /// <summary>
        /// Loads all rows of "destinataire" with specific emailId.
        /// </summary>
        /// <param name="email">The "email_id".</param>
        /// <param name="callback">The delegate to be invoked once completed.</param>
        public static void LoadAsync(int email, System.Action<System.Collections.Generic.List<SyvoRio.Models.Data.DestinataireRow>> callback) {
            // Chooses between two loader queries. Both produce four extra columns after the
            // standard eight, in the order name, first name, address and origin, and both hand
            // them to the Load selector.
            if (!SyvoRio.Helpers.SyvoRioUrl.IsCRM) {
                var loader = new RowLoader<DestinataireRow>();
                // Inner join, so a recipient whose personne_id matches no personne row is left
                // out. The address prefers direct_email and falls back to p.usager, and the origin
                // column is always empty.
                loader.Sql = ", p.nom, p.prenom, coalesce(t.direct_email,p.usager), ('') AS Provenance FROM " + TableName + " inner join personne p on p.id = t.personne_id WHERE t.email_id = " + SyvoRio.Helpers.Extensions.ToSql(email);
                loader.Selector = Load;
                LoadAsync(callback, loader);
            }
            else {
                // Left outer joins against three personne tables keep every recipient of the
                // email, even one found in none of them.
                var loader = new RowLoader<DestinataireRow>();
                // coalesce takes the first non-null value in the order gestion, cpe, groupe.
                // Provenance follows the same priority: 'BC' when a gestion person matched, else
                // 'CPE', else 'GROUPE', else ''. A person in both gestion and cpe shows the
                // gestion name and 'BC'.
                loader.Sql = ", coalesce(bc.nom, cpe.nom, groupe.nom), coalesce(bc.prenom, cpe.prenom, groupe.prenom), coalesce(t.direct_email,coalesce(bc.usager, cpe.usager, groupe.usager)) , case when bc.id is null THEN case when cpe.id is null THEN case when groupe.id is null THEN '' ELSE 'GROUPE' END ELSE 'CPE' END ELSE 'BC' END AS Provenance " +
                 " FROM " + TableName + " left outer join syvorio_gestion.personne bc on bc.id = t.personne_id " +
                 " left outer join syvorio_cpe.personne cpe on cpe.id = t.personne_id " +
                 " left outer join syvorio_groupe.personne groupe on groupe.id = t.personne_id " +
                 " WHERE t.email_id = " + SyvoRio.Helpers.Extensions.ToSql(email);
                loader.Selector = Load;
                LoadAsync(callback, loader);
            }
        }

        /// <summary>
        /// Selector for the email-based loader. It reads the extra columns 8 to 11 by index, so it
        /// only fits SQL that places them in that order after the eight standard columns.
        /// </summary>
        private static void Load(SyvoRio.Helpers.WebReader r, DestinataireRow row) {
            try {
                // Column 10 is the coalesced address, direct_email first.
                row.Courriel = r.GetString(10, "");
                // The branch depends on the person id, so PersonneId must already be filled from
                // column 6, as it is before the selector runs.
                if (SyvoRio.Helpers.Extensions.IsDefined(row.PersonneId))
                {
                    row.Nom = r.GetString(8, "");
                    row.Prenom = r.GetString(9, "");
                }
                else
                {
                    // In this branch the name shows the address from column 10, and Prenom is left
                    // unset.
                    row.Nom = r.GetString(10, "");
                }
                // Column 11 is the Provenance value, empty in the non-CRM query.
                row.Produit = r.GetString(11, "");
            }
            catch (System.Exception e)
            {
                var s = e.Message;
            }
        }

        /// <summary>
        /// Display-only value. The setter neither marks the row dirty nor validates, and no INSERT
        /// or UPDATE includes it, so changing it never triggers or affects a save.
        /// </summary>
        public string Nom {
            get { return _current.Nom; }
            set {
                if (_current.Nom == value)
                    return;
                _current.Nom = value;
                OnNotify("Nom");
            }
        }

        public string Produit
        {
            get { return _current.Produit; }
            set
            {
                if (_current.Produit == value)
                    return;
                _current.Produit = value;
                OnNotify("Produit");
            }
        }

        public string Prenom {
            get { return _current.Prenom; }
            set {
                if (_current.Prenom == value)
                    return;
                _current.Prenom = value;
                OnNotify("Prenom");
            }
        }

        /// <summary>
        /// Display copy of the resolved address, not the stored direct_email column. Editing it
        /// writes nothing back.
        /// </summary>
        public string Courriel {
            get { return _current.Courriel; }
            set {
                if (_current.Courriel == value)
                    return;
                _current.Courriel = value;
                OnNotify("Courriel");
            }
        }

        /// <summary>
        /// Value type copied on every assignment. That copying is what keeps _current, _original
        /// and the BeginEdit snapshot independent.
        /// </summary>
        private struct DestinataireRecord {
            public System.DateTime? Date;

            public System.DateTime? DateRead;

            public string DirectEmail;

            public int EmailId;

            public string HeaderId;

            public int Id;

            public string PersonneId;

            public int Statut;

            /// <summary>
            /// Display fields filled only by the Load selector. They are copied with the struct but
            /// never sent to the database.
            /// </summary>
            public string Nom;
            public string Prenom;
            public string Courriel;
            public string Produit;
        }
    }
}
