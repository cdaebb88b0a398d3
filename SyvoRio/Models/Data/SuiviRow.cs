/*
 * Maps rows of the suivi table to editable, validated objects and sends reads, inserts, updates
 * and deletes as SQL text through WebCommand. Each row's field values live in a single SuiviRecord
 * struct, _current. A second copy, _original, holds the values last loaded or saved, so an UPDATE
 * can find the row by its old id. BeginEdit, CancelEdit and EndEdit keep a boxed copy of _current
 * so edits can be rolled back. Every static loader builds a FROM/WHERE tail and hands it to the
 * general LoadAsync. That method reads columns by ordinal in SelectClause order and returns the
 * rows on the dispatcher.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Row entity for the suivi table; implements IEditableObject so bound editors can start,
    /// cancel or commit an edit. Field values are kept in struct copies rather than directly in
    /// properties.
    /// </summary>
    public class SuiviRow : Row, IEditableObject
    {
        /// <summary>
        /// Raises RowChanged with this row as its argument, only when at least one handler is
        /// attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }
        /// <summary>
        /// Value type holding one copy of every column. Assigning it copies all 27 fields, which is
        /// what lets _current, _original and the edit backup act as independent snapshots.
        /// </summary>
        private struct SuiviRecord
        {
            public int? Aec;
            public int? Assistante;
            public int? Bac;
            public int? BcId;
            public int? Cer;
            public string Debut;
            public int? Dec;
            public string Description;
            public int? EmailActif;
            public string Fin;
            public int? Frequence;
            public int? FrequenceRappel;
            /// <summary>
            /// Id is a string key and is the only string field that Validate makes mandatory.
            /// </summary>
            public string Id;
            public int? IdAssrempl;
            public int? Remplacante;
            public int? Rsg;
            public int? SubType;
            /// <summary>
            /// The only non-nullable column, so a new row starts with 0 here, and LoadAsync reads
            /// this ordinal without a null check.
            /// </summary>
            public int SuiviType;
            public string Titre;
            public string Titre1;
            public string Titre2;
            public string Titre3;
            public string Titre4;
            public string Titre5;
            public int? Unique;
            public int? Unite;
            public int? UniteRappel;
        }

        /// <summary>
        /// Matches the 27 columns of SelectClause. A custom Select can add columns after ordinal 26
        /// for a RowLoader selector to read.
        /// </summary>
        public const int FieldCount = 27;
        /// <summary>
        /// Column order here is binding: LoadAsync reads by ordinal 0..26 in exactly this order, so
        /// adding, removing or reordering a column means changing the reader indices too. The "t."
        /// prefix requires the alias defined in TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.aec,t.assistante,t.bac,t.bc_id,t.cer,t.debut,t.dec,t.description,t.email_actif,t.fin,t.frequence,t.frequence_rappel,t.id,t.id_assrempl,t.remplacante,t.rsg,t.sub_type,t.suivi_type,t.titre,t.titre1,t.titre2,t.titre3,t.titre4,t.titre5,t.unique,t.unite,t.unite_rappel";

        /// <summary>
        /// Live values that the properties read and write.
        /// </summary>
        private SuiviRecord _current;
        /// <summary>
        /// Values as last loaded from or saved to the database; SaveAsync uses its Id in the
        /// UPDATE's WHERE clause.
        /// </summary>
        private SuiviRecord _original;
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when BeginEdit ran, restored by CancelEdit.
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// "suivi t" gives the table the alias t that SELECT and WHERE clauses use; it is meant for
        /// FROM clauses only.
        /// </summary>
        public static string TableName;
        /// <summary>
        /// Unaliased name used by INSERT, UPDATE and DELETE statements.
        /// </summary>
        public static string RealTableName;

        static SuiviRow()
        {
            TableName = "suivi t";
            RealTableName = "suivi";
        }

        /// <summary>
        /// Runs validation at once, so a new row already carries the mandatory-field error for its
        /// null Id until an Id is assigned.
        /// </summary>
        public SuiviRow()
        {
            Validate();
        }

        /// <summary>
        /// A second BeginEdit during an open edit is ignored, so the snapshot always reflects the
        /// state before the first call. Boxing the struct stores a copy, so later property sets do
        /// not alter the backup.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        /// <summary>
        /// Does nothing when no edit is open. Otherwise restores the snapshot and the dirty flag,
        /// then re-validates because the errors recorded during editing may no longer apply.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            _current = (SuiviRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;

            Validate();
            // Passes an empty name rather than one property, since any field may have been rolled
            // back.
            OnNotify("");
        }
        /// <summary>
        /// Deletes the row from the database by its current Id. If another save or delete is
        /// running, it returns at once and the callback is never called. The row's state changes
        /// only when the server call succeeds.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;
            IsProcessing = true;

            var insertCommand = new WebCommand
                                    {
                                        CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
                                    };
            // Runs asynchronously; the lambda runs when the server answers.
            insertCommand.ExecuteNonQuery(result =>
                                              {
                                                  try
                                                  {
                                                      // ReadResult surfaces a server-side failure as an
                                                      // exception. IsProcessing is cleared before
                                                      // rethrowing so the row can accept another save or
                                                      // delete. In that case the callback is skipped and
                                                      // RowState is unchanged.
                                                      try { result.ReadResult(); } catch { IsProcessing = false; throw; } // to manage exception
                                                  }
                                                  catch
                                                  {
                                                      IsProcessing = false;
                                                      throw;
                                                  }

                                                  // Marks the row deleted so a later SaveAsync skips
                                                  // it and only invokes its callback.
                                                  RowState = RowState.Deleted;
                                                  IsProcessing = false;
                                                  IsDirty = false;

                                                  if (callback != null)
                                                      callback();
                                              });

        }
        /// <summary>
        /// Commits the edit only in memory by dropping the backup. Nothing is written to the
        /// database until SaveAsync runs.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }
        /// <summary>
        /// Empty hook called by BeginEdit after the snapshot is taken.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }
        /// <summary>
        /// General loader that all the other LoadAsync overloads funnel into. rowLoader can replace
        /// the column list (Select), the FROM/WHERE tail (Sql), add DISTINCT, and supply a Selector
        /// that reads extra data from each record. With no rowLoader it loads every row of the
        /// table.
        /// </summary>
        public static void LoadAsync(Action<List<SuiviRow>> callback, RowLoader<SuiviRow> rowLoader = null)
        {
            // An empty Select counts as absent, so the 27 standard columns are used.
            var sql = rowLoader == null || rowLoader.Select == ""
                          ? SelectClause
                          : rowLoader.Select;
            // Replace acts on every "SELECT" occurrence in the text. With Distinct set and the
            // default clause, the text becomes "SELECT DISTINCT t.aec,t.assistante,...".
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // A custom Sql string replaces the whole " FROM suivi t" part, so it must begin with
            // its own FROM clause, as the overloads below do.
            var command = new WebCommand
                              {
                                  CommandText = sql + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
                                                           ? " FROM " + TableName
                                                           : rowLoader.Sql),
                                  IsSynchronizedWithDispatcher = false,
                              };

            // Because the command is not synchronized with the dispatcher, this handler's result
            // is handed back through the dispatcher further down.
            command.ExecuteReader(result =>
                                      {
                                          // Sits outside the try, so if ReadResult throws, the
                                          // exception propagates and the callback is never called.
                                          var tmp = result.ReadResult();
                                          try
                                          {
                                              var list = new List<SuiviRow>();
                                              var selector = rowLoader == null
                                                                 ? null
                                                                 : rowLoader.Selector;

                                              while (tmp.Read())
                                              {
                                                  var row = new SuiviRow();

                                                  // Loaded rows are marked Inserted, meaning they
                                                  // already exist in the database. SaveAsync then
                                                  // issues an UPDATE for them, while only Detached
                                                  // rows get an INSERT.
                                                  row.RowState = RowState.Inserted;
                                                  // The struct is set directly instead of through the
                                                  // properties, so no notifications or dirty marks
                                                  // happen during the load. Each ordinal matches its
                                                  // position in SelectClause; for example ordinal 12
                                                  // is t.id.
                                                  row._current = new SuiviRecord
                                                                     {
                                                                         Aec = !tmp.IsDbNull(0) ? (int?)tmp.GetInt32(0) : null,
                                                                         Assistante = !tmp.IsDbNull(1) ? (int?)tmp.GetInt32(1) : null,
                                                                         Bac = !tmp.IsDbNull(2) ? (int?)tmp.GetInt32(2) : null,
                                                                         BcId = !tmp.IsDbNull(3) ? (int?)tmp.GetInt32(3) : null,
                                                                         Cer = !tmp.IsDbNull(4) ? (int?)tmp.GetInt32(4) : null,
                                                                         Debut = !tmp.IsDbNull(5) ? tmp.GetString(5) : null,
                                                                         Dec = !tmp.IsDbNull(6) ? (int?)tmp.GetInt32(6) : null,
                                                                         Description = !tmp.IsDbNull(7) ? tmp.GetString(7) : null,
                                                                         EmailActif = !tmp.IsDbNull(8) ? (int?)tmp.GetInt32(8) : null,
                                                                         Fin = !tmp.IsDbNull(9) ? tmp.GetString(9) : null,
                                                                         Frequence = !tmp.IsDbNull(10) ? (int?)tmp.GetInt32(10) : null,
                                                                         FrequenceRappel = !tmp.IsDbNull(11) ? (int?)tmp.GetInt32(11) : null,
                                                                         Id = tmp.GetString(12),
                                                                         IdAssrempl = !tmp.IsDbNull(13) ? (int?)tmp.GetInt32(13) : null,
                                                                         Remplacante = !tmp.IsDbNull(14) ? (int?)tmp.GetInt32(14) : null,
                                                                         Rsg = !tmp.IsDbNull(15) ? (int?)tmp.GetInt32(15) : null,
                                                                         SubType = !tmp.IsDbNull(16) ? (int?)tmp.GetInt32(16) : null,
                                                                         SuiviType = tmp.GetInt32(17),
                                                                         Titre = !tmp.IsDbNull(18) ? tmp.GetString(18) : null,
                                                                         Titre1 = !tmp.IsDbNull(19) ? tmp.GetString(19) : null,
                                                                         Titre2 = !tmp.IsDbNull(20) ? tmp.GetString(20) : null,
                                                                         Titre3 = !tmp.IsDbNull(21) ? tmp.GetString(21) : null,
                                                                         Titre4 = !tmp.IsDbNull(22) ? tmp.GetString(22) : null,
                                                                         Titre5 = !tmp.IsDbNull(23) ? tmp.GetString(23) : null,
                                                                         Unique = !tmp.IsDbNull(24) ? (int?)tmp.GetInt32(24) : null,
                                                                         Unite = !tmp.IsDbNull(25) ? (int?)tmp.GetInt32(25) : null,
                                                                         UniteRappel = !tmp.IsDbNull(26) ? (int?)tmp.GetInt32(26) : null,
                                                                     };

                                                  // Runs after the standard columns are mapped, so a
                                                  // selector can read extra columns from the same
                                                  // record and set more state on the row.
                                                  if (selector != null)
                                                      selector(tmp, row);

                                                  // Validation runs on the loaded values, so stored
                                                  // data that breaks a length rule is flagged at load
                                                  // time. IsDirty is then reset in case Validate or
                                                  // the selector set it.
                                                  row.Validate();
                                                  row.IsDirty = false;
                                                  // Snapshot of the freshly loaded values; SaveAsync
                                                  // uses it to address the row in an UPDATE.
                                                  row._original = row._current;
                                                  list.Add(row);
                                              }

                                              // Queues the callback on the UI dispatcher with the
                                              // complete list, which is empty when the query
                                              // returns no rows.
                                              Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                          }
                                          finally
                                          {
                                              // Disposes the reader whether mapping succeeds or
                                              // throws, for example on a null id or suivi_type
                                              // value.
                                              if (tmp != null)
                                                  tmp.Dispose();
                                          }
                                      });
        }
        /// <summary>
        /// Writes the row to the database when it has changes. If a save or delete is already
        /// running, it returns without calling back. A clean row and a deleted row both get their
        /// callback at once, with no SQL sent. A Detached row is inserted; any other state is
        /// updated.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;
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

                var insertCommand = new WebCommand();

                // Only rows never stored (Detached) get an INSERT. Backticks quote every column
                // name, which covers names such as `dec` and `unique` that are SQL keywords.
                // Values are rendered by the ToSql extensions in the same order as the column
                // list.
                if (RowState == RowState.Detached)
                    insertCommand.CommandText = "INSERT INTO " + RealTableName + " ("
                                                + "`aec`,`assistante`,`bac`,`bc_id`,`cer`,`debut`,`dec`,`description`,`email_actif`,`fin`,`frequence`,`frequence_rappel`,`id`,`id_assrempl`,`remplacante`,`rsg`,`sub_type`,`suivi_type`,`titre`,`titre1`,`titre2`,`titre3`,`titre4`,`titre5`,`unique`,`unite`,`unite_rappel`"
                                                + ") VALUES ("
                                                + _current.Aec.ToSql() + ","
                                                + _current.Assistante.ToSql() + ","
                                                + _current.Bac.ToSql() + ","
                                                + _current.BcId.ToSql() + ","
                                                + _current.Cer.ToSql() + ","
                                                + _current.Debut.ToSql() + ","
                                                + _current.Dec.ToSql() + ","
                                                + _current.Description.ToSql() + ","
                                                + _current.EmailActif.ToSql() + ","
                                                + _current.Fin.ToSql() + ","
                                                + _current.Frequence.ToSql() + ","
                                                + _current.FrequenceRappel.ToSql() + ","
                                                + _current.Id.ToSql() + ","
                                                + _current.IdAssrempl.ToSql() + ","
                                                + _current.Remplacante.ToSql() + ","
                                                + _current.Rsg.ToSql() + ","
                                                + _current.SubType.ToSql() + ","
                                                + _current.SuiviType.ToSql() + ","
                                                + _current.Titre.ToSql() + ","
                                                + _current.Titre1.ToSql() + ","
                                                + _current.Titre2.ToSql() + ","
                                                + _current.Titre3.ToSql() + ","
                                                + _current.Titre4.ToSql() + ","
                                                + _current.Titre5.ToSql() + ","
                                                + _current.Unique.ToSql() + ","
                                                + _current.Unite.ToSql() + ","
                                                + _current.UniteRappel.ToSql() + ""
                                                + ")";
                else
                    insertCommand.CommandText = "UPDATE " + RealTableName + " SET "
                                                + "`aec`=" + _current.Aec.ToSql() + ","
                                                + "`assistante`=" + _current.Assistante.ToSql() + ","
                                                + "`bac`=" + _current.Bac.ToSql() + ","
                                                + "`bc_id`=" + _current.BcId.ToSql() + ","
                                                + "`cer`=" + _current.Cer.ToSql() + ","
                                                + "`debut`=" + _current.Debut.ToSql() + ","
                                                + "`dec`=" + _current.Dec.ToSql() + ","
                                                + "`description`=" + _current.Description.ToSql() + ","
                                                + "`email_actif`=" + _current.EmailActif.ToSql() + ","
                                                + "`fin`=" + _current.Fin.ToSql() + ","
                                                + "`frequence`=" + _current.Frequence.ToSql() + ","
                                                + "`frequence_rappel`=" + _current.FrequenceRappel.ToSql() + ","
                                                + "`id`=" + _current.Id.ToSql() + ","
                                                + "`id_assrempl`=" + _current.IdAssrempl.ToSql() + ","
                                                + "`remplacante`=" + _current.Remplacante.ToSql() + ","
                                                + "`rsg`=" + _current.Rsg.ToSql() + ","
                                                + "`sub_type`=" + _current.SubType.ToSql() + ","
                                                + "`suivi_type`=" + _current.SuiviType.ToSql() + ","
                                                + "`titre`=" + _current.Titre.ToSql() + ","
                                                + "`titre1`=" + _current.Titre1.ToSql() + ","
                                                + "`titre2`=" + _current.Titre2.ToSql() + ","
                                                + "`titre3`=" + _current.Titre3.ToSql() + ","
                                                + "`titre4`=" + _current.Titre4.ToSql() + ","
                                                + "`titre5`=" + _current.Titre5.ToSql() + ","
                                                + "`unique`=" + _current.Unique.ToSql() + ","
                                                + "`unite`=" + _current.Unite.ToSql() + ","
                                                + "`unite_rappel`=" + _current.UniteRappel.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

                // Struct copy of the values being sent. It becomes _original on success even if
                // properties change while the request is in flight.
                var saved = _current;
                insertCommand.ExecuteNonQuery(result =>
                {
                    try
                    {
                        // On failure IsProcessing is reset before rethrowing. _original, RowState
                        // and IsDirty stay as they were, so the same change can be saved again.
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; } // to manage exception
                    }
                    catch
                    {
                        IsProcessing = false;
                        throw;
                    }

                    // After a successful save the row counts as stored. A later save therefore
                    // issues an UPDATE addressed by the id just written.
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
        /// Adds the length and required-field rules on top of the base checks, and is re-run by the
        /// constructor, CancelEdit and LoadAsync. Math.Min(int.MaxValue, n) always evaluates to n.
        /// The limits are 8 characters for Debut and Fin, 1000 for Description, 255 for Id, 300 for
        /// Titre and 100 for Titre1 to Titre5. Null strings pass the length rules.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (Debut != null && Debut.Length > Math.Min(int.MaxValue, 8))
                AddError("Debut", string.Format(ErrorResources.ContentToLong, 8));
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 1000))
                AddError("Description", string.Format(ErrorResources.ContentToLong, 1000));
            if (Fin != null && Fin.Length > Math.Min(int.MaxValue, 8))
                AddError("Fin", string.Format(ErrorResources.ContentToLong, 8));
            // Null, empty and whitespace-only ids all fail. For example, "   " gets only the
            // mandatory error, while a whitespace-only id longer than 255 characters gets both
            // errors.
            if (string.IsNullOrWhiteSpace(Id))
                AddError("Id", ErrorResources.MandatoryField);
            if (Id != null && Id.Length > Math.Min(int.MaxValue, 255))
                AddError("Id", string.Format(ErrorResources.ContentToLong, 255));
            if (Titre != null && Titre.Length > Math.Min(int.MaxValue, 300))
                AddError("Titre", string.Format(ErrorResources.ContentToLong, 300));
            if (Titre1 != null && Titre1.Length > Math.Min(int.MaxValue, 100))
                AddError("Titre1", string.Format(ErrorResources.ContentToLong, 100));
            if (Titre2 != null && Titre2.Length > Math.Min(int.MaxValue, 100))
                AddError("Titre2", string.Format(ErrorResources.ContentToLong, 100));
            if (Titre3 != null && Titre3.Length > Math.Min(int.MaxValue, 100))
                AddError("Titre3", string.Format(ErrorResources.ContentToLong, 100));
            if (Titre4 != null && Titre4.Length > Math.Min(int.MaxValue, 100))
                AddError("Titre4", string.Format(ErrorResources.ContentToLong, 100));
            if (Titre5 != null && Titre5.Length > Math.Min(int.MaxValue, 100))
                AddError("Titre5", string.Format(ErrorResources.ContentToLong, 100));
        }

        /// <summary>
        /// AutoGenerateField = false keeps views that build their fields automatically from showing
        /// this property, as with every property below.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? Aec
        {
            get { return _current.Aec; }
            set
            {
                // Setting the same value is a no-op, so no dirty flag or notification is raised.
                // Otherwise the value is stored, the row is marked dirty, any error recorded under
                // this name is cleared, and a change notification is sent. The other nullable
                // integer properties follow the same steps.
                if (_current.Aec == value)
                    return;
                _current.Aec = value;
                IsDirty = true;
                ClearErrors("Aec");
                OnNotify("Aec");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Assistante
        {
            get { return _current.Assistante; }
            set
            {
                if (_current.Assistante == value)
                    return;
                _current.Assistante = value;
                IsDirty = true;
                ClearErrors("Assistante");
                OnNotify("Assistante");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Bac
        {
            get { return _current.Bac; }
            set
            {
                if (_current.Bac == value)
                    return;
                _current.Bac = value;
                IsDirty = true;
                ClearErrors("Bac");
                OnNotify("Bac");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                if (_current.BcId == value)
                    return;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Cer
        {
            get { return _current.Cer; }
            set
            {
                if (_current.Cer == value)
                    return;
                _current.Cer = value;
                IsDirty = true;
                ClearErrors("Cer");
                OnNotify("Cer");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Debut
        {
            get { return _current.Debut; }
            set
            {
                // Null and "" count as the same value, so setting "" on a null field, or the
                // reverse, neither marks the row dirty nor notifies.
                if ((_current.Debut ?? "") == (value ?? ""))
                    return;
                if ((_current.Debut == "" ? null : _current.Debut) == (value == "" ? null : value))
                    return;
                _current.Debut = value;
                IsDirty = true;
                ClearErrors("Debut");
                // Repeats the 8-character rule from Validate so that an over-long value is flagged
                // as soon as it is set, instead of waiting for the next full validation.
                if (Debut != null && Debut.Length > Math.Min(int.MaxValue, 8))
                    AddError("Debut", string.Format(ErrorResources.ContentToLong, 8));
                OnNotify("Debut");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Dec
        {
            get { return _current.Dec; }
            set
            {
                if (_current.Dec == value)
                    return;
                _current.Dec = value;
                IsDirty = true;
                ClearErrors("Dec");
                OnNotify("Dec");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Description
        {
            get { return _current.Description; }
            set
            {
                // Null and "" are treated as equal here too, as in every string setter.
                if ((_current.Description ?? "") == (value ?? ""))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Same 1000-character limit that Validate applies.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 1000))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("Description");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? EmailActif
        {
            get { return _current.EmailActif; }
            set
            {
                if (_current.EmailActif == value)
                    return;
                _current.EmailActif = value;
                IsDirty = true;
                ClearErrors("EmailActif");
                OnNotify("EmailActif");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Fin
        {
            get { return _current.Fin; }
            set
            {
                if ((_current.Fin ?? "") == (value ?? ""))
                    return;
                if ((_current.Fin == "" ? null : _current.Fin) == (value == "" ? null : value))
                    return;
                _current.Fin = value;
                IsDirty = true;
                ClearErrors("Fin");
                // Same 8-character limit as Debut, checked right after the error list for this
                // field is cleared.
                if (Fin != null && Fin.Length > Math.Min(int.MaxValue, 8))
                    AddError("Fin", string.Format(ErrorResources.ContentToLong, 8));
                OnNotify("Fin");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Frequence
        {
            get { return _current.Frequence; }
            set
            {
                if (_current.Frequence == value)
                    return;
                _current.Frequence = value;
                IsDirty = true;
                ClearErrors("Frequence");
                OnNotify("Frequence");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? FrequenceRappel
        {
            get { return _current.FrequenceRappel; }
            set
            {
                if (_current.FrequenceRappel == value)
                    return;
                _current.FrequenceRappel = value;
                IsDirty = true;
                ClearErrors("FrequenceRappel");
                OnNotify("FrequenceRappel");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Id
        {
            get { return _current.Id; }
            set
            {
                // The same null/empty equivalence applies to the key. Changing Id on a loaded row
                // does not move _original.Id, which SaveAsync still uses to find the stored
                // record.
                if ((_current.Id ?? "") == (value ?? ""))
                    return;
                if ((_current.Id == "" ? null : _current.Id) == (value == "" ? null : value))
                    return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                // Both Id rules run again after ClearErrors, so assigning "" or whitespace
                // restores the mandatory error that the constructor adds for a new row.
                if (string.IsNullOrWhiteSpace(Id))
                    AddError("Id", ErrorResources.MandatoryField);
                if (Id != null && Id.Length > Math.Min(int.MaxValue, 255))
                    AddError("Id", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? IdAssrempl
        {
            get { return _current.IdAssrempl; }
            set
            {
                if (_current.IdAssrempl == value)
                    return;
                _current.IdAssrempl = value;
                IsDirty = true;
                ClearErrors("IdAssrempl");
                OnNotify("IdAssrempl");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Remplacante
        {
            get { return _current.Remplacante; }
            set
            {
                if (_current.Remplacante == value)
                    return;
                _current.Remplacante = value;
                IsDirty = true;
                ClearErrors("Remplacante");
                OnNotify("Remplacante");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Rsg
        {
            get { return _current.Rsg; }
            set
            {
                if (_current.Rsg == value)
                    return;
                _current.Rsg = value;
                IsDirty = true;
                ClearErrors("Rsg");
                OnNotify("Rsg");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? SubType
        {
            get { return _current.SubType; }
            set
            {
                if (_current.SubType == value)
                    return;
                _current.SubType = value;
                IsDirty = true;
                ClearErrors("SubType");
                OnNotify("SubType");
            }
        }
        [Display(AutoGenerateField = false)]
        public int SuiviType
        {
            get { return _current.SuiviType; }
            set
            {
                // Plain int comparison; there is no null state, and a new row holds 0 until it is
                // set.
                if (_current.SuiviType == value)
                    return;
                _current.SuiviType = value;
                IsDirty = true;
                ClearErrors("SuiviType");
                OnNotify("SuiviType");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Titre
        {
            get { return _current.Titre; }
            set
            {
                if ((_current.Titre ?? "") == (value ?? ""))
                    return;
                if ((_current.Titre == "" ? null : _current.Titre) == (value == "" ? null : value))
                    return;
                _current.Titre = value;
                IsDirty = true;
                ClearErrors("Titre");
                // 300-character limit, larger than the 100 allowed for the numbered titles.
                if (Titre != null && Titre.Length > Math.Min(int.MaxValue, 300))
                    AddError("Titre", string.Format(ErrorResources.ContentToLong, 300));
                OnNotify("Titre");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Titre1
        {
            get { return _current.Titre1; }
            set
            {
                if ((_current.Titre1 ?? "") == (value ?? ""))
                    return;
                if ((_current.Titre1 == "" ? null : _current.Titre1) == (value == "" ? null : value))
                    return;
                _current.Titre1 = value;
                IsDirty = true;
                ClearErrors("Titre1");
                // Titre1 through Titre5 share the 100-character limit.
                if (Titre1 != null && Titre1.Length > Math.Min(int.MaxValue, 100))
                    AddError("Titre1", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Titre1");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Titre2
        {
            get { return _current.Titre2; }
            set
            {
                if ((_current.Titre2 ?? "") == (value ?? ""))
                    return;
                if ((_current.Titre2 == "" ? null : _current.Titre2) == (value == "" ? null : value))
                    return;
                _current.Titre2 = value;
                IsDirty = true;
                ClearErrors("Titre2");
                if (Titre2 != null && Titre2.Length > Math.Min(int.MaxValue, 100))
                    AddError("Titre2", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Titre2");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Titre3
        {
            get { return _current.Titre3; }
            set
            {
                if ((_current.Titre3 ?? "") == (value ?? ""))
                    return;
                if ((_current.Titre3 == "" ? null : _current.Titre3) == (value == "" ? null : value))
                    return;
                _current.Titre3 = value;
                IsDirty = true;
                ClearErrors("Titre3");
                if (Titre3 != null && Titre3.Length > Math.Min(int.MaxValue, 100))
                    AddError("Titre3", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Titre3");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Titre4
        {
            get { return _current.Titre4; }
            set
            {
                if ((_current.Titre4 ?? "") == (value ?? ""))
                    return;
                if ((_current.Titre4 == "" ? null : _current.Titre4) == (value == "" ? null : value))
                    return;
                _current.Titre4 = value;
                IsDirty = true;
                ClearErrors("Titre4");
                if (Titre4 != null && Titre4.Length > Math.Min(int.MaxValue, 100))
                    AddError("Titre4", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Titre4");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Titre5
        {
            get { return _current.Titre5; }
            set
            {
                if ((_current.Titre5 ?? "") == (value ?? ""))
                    return;
                if ((_current.Titre5 == "" ? null : _current.Titre5) == (value == "" ? null : value))
                    return;
                _current.Titre5 = value;
                IsDirty = true;
                ClearErrors("Titre5");
                if (Titre5 != null && Titre5.Length > Math.Min(int.MaxValue, 100))
                    AddError("Titre5", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Titre5");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Unique
        {
            get { return _current.Unique; }
            set
            {
                if (_current.Unique == value)
                    return;
                _current.Unique = value;
                IsDirty = true;
                ClearErrors("Unique");
                OnNotify("Unique");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Unite
        {
            get { return _current.Unite; }
            set
            {
                if (_current.Unite == value)
                    return;
                _current.Unite = value;
                IsDirty = true;
                ClearErrors("Unite");
                OnNotify("Unite");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? UniteRappel
        {
            get { return _current.UniteRappel; }
            set
            {
                if (_current.UniteRappel == value)
                    return;
                _current.UniteRappel = value;
                IsDirty = true;
                ClearErrors("UniteRappel");
                OnNotify("UniteRappel");
            }
        }

        /// <summary>
        /// Loads rows for one bc_id that match both a suivi type and a sub type. The enum values
        /// are cast to their int codes. Rows whose sub_type is NULL never match an equality test,
        /// so they are left out.
        /// </summary>
        public static void LoadAsync(int bc, SuiviType t, SubType sub, Action<List<SuiviRow>> callback)
        {
            RowLoader<SuiviRow> rowLoader = new RowLoader<SuiviRow>() 
                                                { 
                                                    Sql = " FROM " + TableName + 
                                                          " WHERE bc_id = " + bc.ToSql() + 
                                                          " and suivi_type = " + ((int)t).ToSql() +
                                                          " and sub_type = " + ((int)sub).ToSql()
                                                };
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Same as the overload above but without the sub_type filter, so every sub type of the
        /// given suivi type is returned.
        /// </summary>
        public static void LoadAsync(int bc, SuiviType t, Action<List<SuiviRow>> callback)
        {
            RowLoader<SuiviRow> rowLoader = new RowLoader<SuiviRow>()
            {
                Sql = " FROM " + TableName +
                      " WHERE bc_id = " + bc.ToSql() +
                      " and suivi_type = " + ((int)t).ToSql()
            };
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Loads every row of a bc_id except suivi_type 230, optionally narrowed to a
        /// comma-separated list of type codes. Entries are trimmed and only those that parse as int
        /// are kept, so only numbers reach the SQL; for example "201, x,  205" becomes "201,205".
        /// When IsDefined reports the input as not defined, or no entry parses, no IN filter is
        /// added and all non-230 types are returned.
        /// </summary>
        public static void LoadAsync(int bc, string types, Action<List<SuiviRow>> callback)
        {
            var typeList = types.IsDefined()
                               ? string.Join(",", types.Split(',').Select(s => s.Trim()).Where(s => { int n; return int.TryParse(s, out n); }).ToArray())
                               : "";
            RowLoader<SuiviRow> rowLoader = new RowLoader<SuiviRow>()
            {
                Sql = " FROM " + TableName +
                      " WHERE t.suivi_type <> 230 and t.bc_id = " + bc.ToSql() +
                      (typeList != ""
                            ? " and t.suivi_type in (" + typeList + ")"
                            : "")
            };
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Loads every row of the bc_id with no type filter, so type 230 rows are included, unlike
        /// the string-list overload.
        /// </summary>
        public static void LoadAllAsync(int bc, Action<List<SuiviRow>> callback)
        {
            RowLoader<SuiviRow> rowLoader = new RowLoader<SuiviRow>()
            {
                Sql = " FROM " + TableName +
                      " WHERE t.bc_id = " + bc.ToSql() 
            };
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Loads only suivi_type 230 rows for the bc_id, the type the string-list overload leaves
        /// out. With loadAll false it also requires email_actif &lt;&gt; 0; rows whose email_actif
        /// is NULL fail that comparison and are dropped as well.
        /// </summary>
        public static void LoadAutreAsync(int bc, Action<List<SuiviRow>> callback, bool loadAll = true)
        {
            RowLoader<SuiviRow> rowLoader = new RowLoader<SuiviRow>()
            {
                Sql = " FROM " + TableName +
                      " WHERE t.suivi_type = 230 and t.bc_id = " + bc.ToSql() + (!loadAll ? " AND email_actif <> 0" : "")  
            };
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Loads the bc_id's rows whose suivi_type is one of seven fixed codes listed inline.
        /// Changing that set means editing the IN list in this method.
        /// </summary>
        public static void LoadAdminFormationAsync(int bc, Action<List<SuiviRow>> callback)
        {
            RowLoader<SuiviRow> rowLoader = new RowLoader<SuiviRow>()
            {
                Sql = " FROM " + TableName +
                      " WHERE bc_id = " + bc.ToSql() + " and (suivi_type  in (200,211,199,203,202,210,240))"
            };
            LoadAsync(callback, rowLoader);
        }

    }
}
