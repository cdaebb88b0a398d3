/*
 * Maps rows of the documents table to editable, validated objects and builds the SQL text that
 * WebCommand sends to load, insert, update and delete them. Each row keeps its column values in a
 * private struct held twice: _current holds the live values, and _original holds the values last
 * loaded or saved, whose Id locates the row in an UPDATE. LoadAsync is the single read path. The
 * static Load* helpers only fill a RowLoader with a FROM/WHERE tail, extra columns and a selector
 * that turns those columns into a Personne. Setters and the BeginEdit/CancelEdit/EndEdit trio
 * change _current, while SaveAsync and DeleteAsync set IsProcessing and return early if called
 * again while it is set.
 */
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyvoRio.Models.Data
{
    public class DocumentsRow : Row, IEditableObject
    {
        /// <summary>
        /// Equals the number of columns in SelectClause, so extra columns that the Load* helpers
        /// append begin at reader ordinal 13.
        /// </summary>
        public const int FieldCount = 13;
        /// <summary>
        /// The column order here fixes ordinals 0 to 12, which LoadAsync reads by position.
        /// Reordering or adding a column means changing that mapping, the INSERT column list and
        /// the inline copy of this list in LoadPhotosAsync.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.categorie_id,t.date,t.description,t.file_name,t.id,t.id_rsg_assurance,t.mf_id,t.personne_id,t.size,t.suivi_id,t.type,t.usager_id";

        /// <summary>
        /// TableName carries the alias t that the select lists, joins and WHERE clauses rely on.
        /// RealTableName has no alias and is used for INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;

        static DocumentsRow()
        {
            TableName = "documents t";
            RealTableName = "documents";
        }

        public DocumentsRow()
        {
            // Running Validate here records the mandatory-field error on Id, because Id starts
            // null.
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit returns to the state
            // before the outermost BeginEdit. DocumentsRecord is a struct, so storing it in an
            // object field boxes a copy, and later writes to _current leave the snapshot
            // unchanged.
            if (_backup != null) return;
            _backup = _current;
            // IsDirty is saved with the values so that a cancel also restores whether the row
            // still needs saving.
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            // Without a pending BeginEdit there is nothing to restore, and the call does nothing.
            if (_backup == null) return;
            _current = (DocumentsRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // The field checks are re-run against the restored values, and one notification with
            // an empty name then covers every field at once, since any of them may have changed.
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A second delete while a command is in flight returns without calling the callback.
            if (IsProcessing)
                return;

            IsProcessing = true;

            // The row is matched by the Id currently held in _current, formatted by ToSql.
            var cmd = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName
                    + " WHERE `id` = " + _current.Id.ToSql()
            };

            cmd.ExecuteNonQuery(result =>
            {
                // If reading the result throws, IsProcessing is reset before rethrowing, so the
                // row can be retried. The state changes and the callback below are skipped in that
                // case.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted makes any later SaveAsync return without sending a
                // command.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        public void EndEdit()
        {
            // Dropping the snapshot keeps the edited values. IsDirty stays as the setters left it,
            // so a later SaveAsync still writes the edits.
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
        /// The statement is built from three parts: a select list, an optional DISTINCT and a
        /// FROM/WHERE tail. For example, a loader that has only Sql " FROM documents t WHERE id =
        /// …" yields SelectClause followed by that tail.
        /// </summary>
        public static void LoadAsync(Action<List<DocumentsRow>> callback, RowLoader<DocumentsRow> rowLoader = null)
        {
            // A missing loader or an empty Select falls back to the 13 standard columns.
            var sql = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            // Replace runs before the tail is appended, so a SELECT inside the tail, such as the
            // UNION in LoadPhotosAsync, is never turned into SELECT DISTINCT.
            sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole default FROM clause, so it must supply its own
            // FROM. Any extra columns it adds come before that FROM, continuing the select list.
            string sqlSentence = sql + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand
            {
                CommandText = sqlSentence,
                IsSynchronizedWithDispatcher = false
            };

            cmd.ExecuteReader(result =>
            {
                using (var reader = result.ReadResult())
                {
                    var list = new List<DocumentsRow>();
                    var selector = (rowLoader != null ? rowLoader.Selector : null);
                    while (reader.Read())
                    {
                        // Loaded rows are marked Inserted, meaning they already exist in the
                        // table, so SaveAsync sends an UPDATE for them rather than an INSERT.
                        var item = new DocumentsRow { RowState = RowState.Inserted };
                        // Every nullable column maps DB null to null. Id at ordinal 5 is read
                        // without a null check, and Size is read as a string.
                        item._current = new DocumentsRecord()
                        {

                            BcId = (!reader.IsDbNull(0) ? reader.GetString(0) : null),
                            CategorieId = (!reader.IsDbNull(1) ? new int?(reader.GetInt32(1)) : null),
                            Date = (!reader.IsDbNull(2) ? new DateTime?(reader.GetDateTime(2)) : null),
                            Description = (!reader.IsDbNull(3) ? reader.GetString(3) : null),
                            FileName = (!reader.IsDbNull(4) ? reader.GetString(4) : null),
                            Id = (reader.GetString(5)),
                            IdRsgAssurance = (!reader.IsDbNull(6) ? new int?(reader.GetInt32(6)) : null),
                            MfId = (!reader.IsDbNull(7) ? reader.GetString(7) : null),
                            PersonneId = (!reader.IsDbNull(8) ? reader.GetString(8) : null),
                            Size = (!reader.IsDbNull(9) ? reader.GetString(9) : null),
                            SuiviId = (!reader.IsDbNull(10) ? reader.GetString(10) : null),
                            Type = (!reader.IsDbNull(11) ? reader.GetString(11) : null),
                            UsagerId = (!reader.IsDbNull(12) ? reader.GetString(12) : null)};
                        // The selector runs after the 13 base fields are set and reads only the
                        // extra ordinals that its own loader appended.
                        if (selector != null)
                            selector(reader, item);
                        // Validate runs on the loaded values. IsDirty is then cleared and
                        // _original copies _current, so an untouched row skips saving, and an
                        // UPDATE later finds the row by its loaded Id.
                        item.Validate();
                        item.IsDirty = false;
                        item._original = item._current;
                        list.Add(item);
                    }


                    // The callback receives the list on the UI dispatcher. A query with no matches
                    // gives it an empty list.
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // A clean row finishes at once: the callback is called without a round trip to the
            // server.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();

                return;
            }

            // A deleted row is never written back. The callback is still called.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();

                return;
            }

            IsProcessing = true;
            var cmd = new WebCommand();

            // Detached means the row was never stored, so every one of the 13 columns is inserted,
            // in SelectClause order.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName
                    + " (`bc_id`,`categorie_id`,`date`,`description`,`file_name`,`id`,`id_rsg_assurance`,`mf_id`,`personne_id`,`size`,`suivi_id`,`type`,`usager_id`) VALUES ("
                    + _current.BcId.ToSql()
                    + "," + _current.CategorieId.ToSql()
                    + "," + _current.Date.ToSql()
                    + "," + _current.Description.ToSql()
                    + "," + _current.FileName.ToSql()
                    + "," + _current.Id.ToSql()
                    + "," + _current.IdRsgAssurance.ToSql()
                    + "," + _current.MfId.ToSql()
                    + "," + _current.PersonneId.ToSql()
                    + "," + _current.Size.ToSql()
                    + "," + _current.SuiviId.ToSql()
                    + "," + _current.Type.ToSql()
                    + "," + _current.UsagerId.ToSql()
                    + ")";
            }
            else
            {
                // The UPDATE rewrites every column, including id, and finds the row by
                // _original.Id. If a loaded Id "A" is changed to "B", the statement sets id to "B"
                // where id equals "A", renaming the row.
                cmd.CommandText = "UPDATE " + RealTableName
                    + " SET `bc_id`=" + _current.BcId.ToSql() 
                    + ",`categorie_id`=" + _current.CategorieId.ToSql() 
                    + ",`date`=" + _current.Date.ToSql() 
                    + ",`description`=" + _current.Description.ToSql() 
                    + ",`file_name`=" + _current.FileName.ToSql() 
                    + ",`id`=" + _current.Id.ToSql() 
                    + ",`id_rsg_assurance`=" + _current.IdRsgAssurance.ToSql() 
                    + ",`mf_id`=" + _current.MfId.ToSql() 
                    + ",`personne_id`=" + _current.PersonneId.ToSql() 
                    + ",`size`=" + _current.Size.ToSql() 
                    + ",`suivi_id`=" + _current.SuiviId.ToSql() 
                    + ",`type`=" + _current.Type.ToSql() 
                    + ",`usager_id`=" + _current.UsagerId.ToSql() 
                    + " WHERE `id` = " + _original.Id.ToSql();
            }

            // The values are copied before the command runs, so _original receives exactly what
            // was sent, even if _current is edited while the command is in flight.
            var saved = _current;
            cmd.ExecuteNonQuery(result =>
            {
                // On failure IsProcessing is reset and the exception is rethrown. RowState and
                // IsDirty stay unchanged, so the same save can be attempted again.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // After success the row counts as stored, so the next save is an UPDATE keyed on
                // the values just written.
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Limits are 255 characters for the id fields and FileName, 1000 for Description and 25
        /// for Size and Type, and Id is mandatory. CategorieId, IdRsgAssurance and Date have no
        /// checks. The setters repeat these same checks per field, so a limit change must be made
        /// in both places.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (BcId != null && BcId.Length > 255) AddError("BcId", string.Format(ErrorResources.ContentToLong, 255));

            if (Description != null && Description.Length > 1000) AddError("Description", string.Format(ErrorResources.ContentToLong, 1000));

            if (FileName != null && FileName.Length > 255) AddError("FileName", string.Format(ErrorResources.ContentToLong, 255));

            // A blank or whitespace-only Id fails here. An over-long whitespace Id would collect
            // both errors.
            if (string.IsNullOrWhiteSpace(Id)) AddError("Id", ErrorResources.MandatoryField);
            if (Id != null && Id.Length > 255) AddError("Id", string.Format(ErrorResources.ContentToLong, 255));

            if (MfId != null && MfId.Length > 255) AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));

            if (PersonneId != null && PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));

            if (Size != null && Size.Length > 25) AddError("Size", string.Format(ErrorResources.ContentToLong, 25));

            if (SuiviId != null && SuiviId.Length > 255) AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));

            if (Type != null && Type.Length > 25) AddError("Type", string.Format(ErrorResources.ContentToLong, 25));

            if (UsagerId != null && UsagerId.Length > 255) AddError("UsagerId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Holds the boxed snapshot made by BeginEdit. Null means no edit is in progress.
        /// </summary>
        private Object _backup;
        private bool _backupIsDirty;
		/// <summary>
		/// Being a struct, every assignment copies all 13 fields, which is what the edit snapshot
		/// and the _original bookkeeping depend on.
		/// </summary>
		private struct DocumentsRecord
		{
            public string BcId;
            public int? CategorieId;
            public DateTime? Date;
            public string Description;
            public string FileName;
            public string Id;
            public int? IdRsgAssurance;
            public string MfId;
            public string PersonneId;
            public string Size;
            public string SuiviId;
            public string Type;
            public string UsagerId;
		}
		private DocumentsRecord _current;
		private DocumentsRecord _original;

        [Display(AutoGenerateField = false)]
        public global::System.String BcId
        {
            get
            {
                return _current.BcId ;
            }

            set
            {
                // Null and "" count as equal, so switching between them neither dirties the row
                // nor raises a notification. A real change stores the value as given, though: with
                // "abc" held, setting "" stores "" rather than null.
                var _new = (value == "" ? null : value);
                var _old = (_current.BcId == "" ? null : _current.BcId);
                if (_old == _new)
                    return;
                var backup = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                // Only this field's errors are cleared and rechecked before listeners are
                // notified, so errors on other fields stay in place.
                ClearErrors("BcId");

                if (BcId != null && BcId.Length > 255) AddError("BcId", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("BcId");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.Nullable<global::System.Int32> CategorieId
        {
            get
            {
                return _current.CategorieId ;
            }

            set
            {
                // Nullable comparison treats two nulls as equal and null against a value as
                // different, so clearing a set value still dirties the row.
                var _new = value;
                var _old = _current.CategorieId;
                if (_old == _new)
                    return;
                var backup = _current.CategorieId;
                _current.CategorieId = value;
                IsDirty = true;
                ClearErrors("CategorieId");

                OnNotify("CategorieId");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.Nullable<global::System.DateTime> Date
        {
            get
            {
                return _current.Date ;
            }

            set
            {
                // Date has no validation, so after its errors are cleared nothing new is added.
                var _new = value;
                var _old = _current.Date;
                if (_old == _new)
                    return;
                var backup = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");

                OnNotify("Date");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String Description
        {
            get
            {
                return _current.Description ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.Description == "" ? null : _current.Description);
                if (_old == _new)
                    return;
                var backup = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");

                if (Description != null && Description.Length > 1000) AddError("Description", string.Format(ErrorResources.ContentToLong, 1000));

                OnNotify("Description");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String FileName
        {
            get
            {
                return _current.FileName ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.FileName == "" ? null : _current.FileName);
                if (_old == _new)
                    return;
                var backup = _current.FileName;
                _current.FileName = value;
                IsDirty = true;
                ClearErrors("FileName");

                if (FileName != null && FileName.Length > 255) AddError("FileName", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("FileName");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String Id
        {
            get
            {
                return _current.Id ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.Id == "" ? null : _current.Id);
                if (_old == _new)
                    return;
                var backup = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");

                // The mandatory check uses IsNullOrWhiteSpace, so an Id of spaces is accepted by
                // the equality test above but still flagged here.
                if (string.IsNullOrWhiteSpace(Id)) AddError("Id", ErrorResources.MandatoryField);
                if (Id != null && Id.Length > 255) AddError("Id", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.Nullable<global::System.Int32> IdRsgAssurance
        {
            get
            {
                return _current.IdRsgAssurance ;
            }

            set
            {
                var _new = value;
                var _old = _current.IdRsgAssurance;
                if (_old == _new)
                    return;
                var backup = _current.IdRsgAssurance;
                _current.IdRsgAssurance = value;
                IsDirty = true;
                ClearErrors("IdRsgAssurance");

                OnNotify("IdRsgAssurance");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String MfId
        {
            get
            {
                return _current.MfId ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.MfId == "" ? null : _current.MfId);
                if (_old == _new)
                    return;
                var backup = _current.MfId;
                _current.MfId = value;
                IsDirty = true;
                ClearErrors("MfId");

                if (MfId != null && MfId.Length > 255) AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("MfId");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String PersonneId
        {
            get
            {
                return _current.PersonneId ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.PersonneId == "" ? null : _current.PersonneId);
                if (_old == _new)
                    return;
                var backup = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");

                if (PersonneId != null && PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("PersonneId");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String Size
        {
            get
            {
                return _current.Size ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.Size == "" ? null : _current.Size);
                if (_old == _new)
                    return;
                var backup = _current.Size;
                _current.Size = value;
                IsDirty = true;
                ClearErrors("Size");

                // Size is a string limited to 25 characters, the same limit as Type.
                if (Size != null && Size.Length > 25) AddError("Size", string.Format(ErrorResources.ContentToLong, 25));

                OnNotify("Size");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String SuiviId
        {
            get
            {
                return _current.SuiviId ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.SuiviId == "" ? null : _current.SuiviId);
                if (_old == _new)
                    return;
                var backup = _current.SuiviId;
                _current.SuiviId = value;
                IsDirty = true;
                ClearErrors("SuiviId");

                if (SuiviId != null && SuiviId.Length > 255) AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("SuiviId");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String Type
        {
            get
            {
                return _current.Type ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.Type == "" ? null : _current.Type);
                if (_old == _new)
                    return;
                var backup = _current.Type;
                _current.Type = value;
                IsDirty = true;
                ClearErrors("Type");

                if (Type != null && Type.Length > 25) AddError("Type", string.Format(ErrorResources.ContentToLong, 25));

                OnNotify("Type");
            }
        }
        [Display(AutoGenerateField = false)]
        public global::System.String UsagerId
        {
            get
            {
                return _current.UsagerId ;
            }

            set
            {
                var _new = (value == "" ? null : value);
                var _old = (_current.UsagerId == "" ? null : _current.UsagerId);
                if (_old == _new)
                    return;
                var backup = _current.UsagerId;
                _current.UsagerId = value;
                IsDirty = true;
                ClearErrors("UsagerId");

                if (UsagerId != null && UsagerId.Length > 255) AddError("UsagerId", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("UsagerId");
            }
        }

        #region BC
        /// <summary>
        /// These references are filled only by the selectors in LoadHistoDocuments (usager) and the
        /// photo loaders (personne). Rows from the other loaders leave them null.
        /// </summary>
        public Personne usager = null;
        public Personne personne = null;
        /// <summary>
        /// Joins nom and prenom with a space, for example "X" and "Y" give "X Y". When no usager
        /// was attached it returns an empty string.
        /// </summary>
        public string UsagerNom { get { return usager.IsNotNull() ? usager.nom + " " + usager.prenom : ""; } }
        #endregion
        #region ADHERENT
        #region LOAD FILES
        #region GENERIC
        /// <summary>
        /// Matches on the id column and passes every matching row to the callback.
        /// </summary>
        public static void LoadDocument(string id, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            filter.Sql = " FROM " + TableName + " WHERE id = " + id.ToSql();
            LoadAsync(callback, filter);
        }

        public static void LoadDocumentPersonne(string id, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            filter.Sql = " FROM " + TableName + " WHERE personne_id = " + id.ToSql();
            LoadAsync(callback, filter);
        }

        /// <summary>
        /// Narrows the personne_id match to the Signature category, whose integer value is placed
        /// straight into the SQL text.
        /// </summary>
        public static void LoadDocumentSignature(string id, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            filter.Sql = " FROM " + TableName + " WHERE personne_id = " + id.ToSql()
                        + " AND categorie_id = " + (int)CategoryDoc.Signature;
            LoadAsync(callback, filter);
        }
        #endregion

        #region BC
        public static void LoadDocumentBc(int bc, CategoryDoc categ, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            // Both the number and the cast category pass through ToSql before being joined into
            // the WHERE clause.
            filter.Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql() + " and categorie_id = " + ((int)categ).ToSql();
            LoadAsync(callback, filter);
        }

        public static void LoadDocumentBc(int bc, CategoryDoc categ, string suiviId, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            // The suivi_id condition is appended only when suiviId.IsDefined() holds. Otherwise
            // all rows for that bc and category are returned.
            filter.Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql() + " and categorie_id = " + ((int)categ).ToSql() 
                + (suiviId.IsDefined() ? " and suivi_id = " + suiviId.ToSql() : "") ;
            LoadAsync(callback, filter);
        }

        public static void LoadModeleBc(int bc, CategoryDoc categ, string suiviId, int suiviType, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            // Returns the bc's rows in the category (and suivi when given) together with any row
            // whose ID starts with MODELE_ followed by suiviType, whatever its bc_id. For example,
            // suiviType 3 gives ID LIKE 'MODELE_3%'.
            filter.Sql = string.Format(" FROM " + TableName + " WHERE (bc_id = " + bc.ToSql() + " and categorie_id = " + ((int)categ).ToSql()
                + (suiviId.IsDefined() ? " and suivi_id = " + suiviId.ToSql() : "") + ") OR ({0})", string.Format("ID LIKE 'MODELE_{0}%'", suiviType));
            LoadAsync(callback, filter);
        }

        public static void LoadDocumentBc(int bc, CategoryDoc[] categorieFilter, Action<List<DocumentsRow>> callback)
        {
            // Builds a comma-separated list of the categories' integer values. Categories whose
            // values are 2 and 5 give "IN (2,5)", and an empty array drops the category condition
            // entirely.
            string filt = "";
            foreach (CategoryDoc c in categorieFilter)
            {
                if (!string.IsNullOrEmpty(filt))
                    filt += ",";
                filt += ((int)c).ToString();
            }

            var filter = new RowLoader<DocumentsRow>();
            filter.Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql() + (filt.IsDefined() ? " and categorie_id IN (" + filt + ")" : "");
            LoadAsync(callback, filter);
        }
        #endregion

        #region HISTO
        public static void LoadHistoDocuments(int bc, string reportName, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            // The inner join on usager_id leaves out documents whose usager has no personne row.
            // Name and surname are appended at ordinals 13 and 14. A null reportName returns every
            // file name in the category.
            filter.Sql = ",u.nom,u.prenom " +
                            " FROM " + TableName +
                            " INNER JOIN personne u ON t.usager_id = u.id" +
                            " WHERE t.bc_id = " + bc.ToSql() + " and t.categorie_id = " + (int)CategoryDoc.Rapport_entretien_suivi_cr_ou_email +
                            (reportName != null ? " AND t.file_name = " + reportName.ToSql() : "");
           
            // Builds a Personne only when column 13 is not null, reading names from 13 and 14.
            // Other rows keep usager null.
            filter.Selector = (w, r) =>
            {
                if (!w.IsDbNull(13))
                {
                    r.usager= new Personne
                    {
                        nom = w.GetString(13, ""),
                        prenom = w.GetString(14, "")
                    };
                }
            };
            LoadAsync(callback, filter);
        }
        #endregion

        public static void LoadPhotosAsync(int bc_id, int? assigneType, string mfId, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            // The UNION combines two result sets. The first has documents linked through
            // personne_id to a person of this bc matching the optional mf and type filters. The
            // second has documents of this bc in category 1 with no person. The second half pads
            // four nulls so both halves return 17 columns.
            filter.Sql = ",p.id,p.nom,p.prenom,p.personne_type_id "
                            + " FROM " + TableName
                            + " INNER JOIN personne p ON t.personne_id = p.id"
                            + " WHERE p.bc_id = " + bc_id.ToSql()
                            + " AND (t.categorie_id = 1 OR t.categorie_id IS NULL) AND p.statut = 208 "
                            + (mfId.IsNotNull() ? " AND p.mf_id = " + mfId.ToSql() : "")
                            + (assigneType.IsNotNull() ? " AND p.personne_type_id = " + assigneType.ToSql() : "")
                            + " UNION SELECT t.bc_id,t.categorie_id,t.date,t.description,t.file_name,t.id,t.id_rsg_assurance,t.mf_id,t.personne_id,t.size,t.suivi_id,t.type,t.usager_id,null,null,null,null "
                            + " FROM " + TableName
                            + " WHERE t.bc_id = " + bc_id.ToSql() + " and t.categorie_id = 1 AND t.personne_id IS NULL";
            // Rows from the padded half have null at ordinal 13 and therefore get no Personne.
            // Others receive id, nom, prenom and type from ordinals 13 to 16.
            filter.Selector = (w, r) =>
            {
                if (!w.IsDbNull(13))
                {
                    r.personne = new Personne
                    {
                        id = w.GetString(13, ""),
                        nom = w.GetString(14, ""),
                        prenom = w.GetString(15, ""),
                        type = w.GetInt32(16, -1)
                    };
                }
            };
            LoadAsync(callback, filter);
        }

        public static void LoadPhotoAsync(string id, Action<List<DocumentsRow>> callback)
        {
            var filter = new RowLoader<DocumentsRow>();
            // The left outer join still returns the document when no person matches. Here ordinal
            // 13 is the concatenated name, 14 the person id and 15 the type, an order that differs
            // from LoadPhotosAsync.
            filter.Sql = ",CONCAT(p.nom,' ',p.prenom),p.id,p.personne_type_id FROM " + TableName
                          + " LEFT OUTER JOIN personne p ON t.personne_id = p.id"
                          + " WHERE t.id = " + id.ToSql();
            // The full name from ordinal 13 goes into nom, and prenom stays empty.
            filter.Selector = (w, r) =>
            {
                if (!w.IsDbNull(13))
                {
                    r.personne = new Personne
                    {
                        id = w.GetString(14, ""),
                        nom = w.GetString(13, ""),
                        type = w.GetInt32(15, -1)
                    };
                }
            };
            LoadAsync(callback, filter);
        }


        #endregion


        /// <summary>
        /// Holds the person columns that the loader selectors attach to a row. The string fields
        /// start as empty strings, and type is whatever the selector sets.
        /// </summary>
        public class Personne
        {
            public int type;
            public string id = string.Empty;
            public string nom = string.Empty;
            public string prenom = string.Empty;
        }
        #endregion
    }
}
