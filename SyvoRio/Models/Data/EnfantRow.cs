/*
 * Maps one row of the enfant table to an editable, change-notifying object and moves it to and
 * from the server through WebCommand SQL text. Field values live in two EnfantRecord struct
 * snapshots: _current, which the properties read and write, and _original, the last state known to
 * match the database. Each setter marks the row dirty, re-checks that field and raises a
 * notification. LoadAsync fills _current straight from a reader and copies it to _original.
 * SaveAsync sends an INSERT for a Detached row or an UPDATE keyed on _original for any other
 * state, then moves _original forward once the server succeeds. BeginEdit, CancelEdit and EndEdit
 * add IEditableObject rollback on top, using a boxed copy of _current.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Windows;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// The editable row type; Row supplies the dirty flag, the error store, notifications, RowState
    /// and IsProcessing that every member below relies on.
    /// </summary>
    public class EnfantRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the 21 columns in SelectClause, which LoadAsync reads by the indices 0 to 20.
        /// </summary>
        public const int FieldCount = 21;
        /// <summary>
        /// The column order here fixes the reader indices in LoadAsync, so adding or reordering a
        /// column means changing both. The t. prefix relies on the alias in TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.cpe,t.csg_statut,t.date_debut_mesure_trans,t.date_fin_mesure_trans,t.date_inscription,t.date_tranche_0_17,t.date_tranche_18_19,t.date_tranche_scolaire,t.expiration_ass_maladie,t.groupe_age_id,t.heure_arrivee_manuel,t.heure_arrivee_prevue,t.icsge_necsg,t.icsge_nirec,t.id,t.id_csg,t.nee_hors_quebec,t.note,t.no_ass_maladie,t.personne_id";
        
        /// <summary>
        /// Holds every field value. Because it is a struct, assigning one record to another copies
        /// all 21 fields, which is what lets _original, _backup and the saved copy in SaveAsync act
        /// as independent snapshots.
        /// </summary>
        private struct EnfantRecord
        {
            public Nullable<int> BcId;
            public Nullable<int> Cpe;
            public int CsgStatut;
            public Nullable<DateTime> DateDebutMesureTrans;
            public Nullable<DateTime> DateFinMesureTrans;
            public Nullable<DateTime> DateInscription;
            public Nullable<DateTime> DateTranche017;
            public Nullable<DateTime> DateTranche1819;
            public Nullable<DateTime> DateTrancheScolaire;
            public string ExpirationAssMaladie;
            public Nullable<int> GroupeAgeId;
            public int HeureArriveeManuel;
            public Nullable<DateTime> HeureArriveePrevue;
            public string IcsgeNecsg;
            public string IcsgeNirec;
            public Nullable<int> Id;
            public Nullable<int> IdCsg;
            public int NeeHorsQuebec;
            public string Note;
            public string NoAssMaladie;
            public string PersonneId;
        }

        /// <summary>
        /// A boxed copy of _current taken by BeginEdit; null means no edit is open, and both
        /// BeginEdit and CancelEdit test for that.
        /// </summary>
        private object _backup;
        /// <summary>
        /// The IsDirty value at BeginEdit, put back by CancelEdit so that rolling back also undoes
        /// the dirty flag.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// The live values behind every property and the values written by SaveAsync.
        /// </summary>
        private EnfantRecord _current;
        /// <summary>
        /// The values last loaded or saved; the UPDATE WHERE clause uses its Id and PersonneId so
        /// that it finds the stored row even after those keys are edited.
        /// </summary>
        private EnfantRecord _original;

        [Display(AutoGenerateField = false)]
        public Nullable<int> BcId
        {
            get { return this._current.BcId; }
            set
            {
                // Nullable equality treats two nulls as equal, so setting null over null, or the
                // same number again, changes nothing and raises no notification.
                if (this._current.BcId == value) return;
                Nullable<int> oldValue = this._current.BcId;
                this._current.BcId = value;
                // Every real change marks the row dirty, and SaveAsync skips rows that are not
                // dirty.
                this.IsDirty = true;
                // This field has no rule, so clearing its errors is enough; the string setters
                // clear and then re-check.
                this.ClearErrors("BcId");
                this.OnNotify("BcId");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<int> Cpe
        {
            get { return this._current.Cpe; }
            set
            {
                if (this._current.Cpe == value) return;
                Nullable<int> oldValue = this._current.Cpe;
                this._current.Cpe = value;
                this.IsDirty = true;
                this.ClearErrors("Cpe");
                this.OnNotify("Cpe");
            }
        }        

        [Display(AutoGenerateField = false)]
        public int CsgStatut
        {
            get { return this._current.CsgStatut; }
            set
            {
                // Non-nullable column, always read without a null check in LoadAsync.
                if (this._current.CsgStatut == value) return;
                int oldValue = this._current.CsgStatut;
                this._current.CsgStatut = value;
                this.IsDirty = true;
                this.ClearErrors("CsgStatut");
                this.OnNotify("CsgStatut");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateDebutMesureTrans
        {
            get { return this._current.DateDebutMesureTrans; }
            set
            {
                if (this._current.DateDebutMesureTrans == value) return;
                Nullable<DateTime> oldValue = this._current.DateDebutMesureTrans;
                this._current.DateDebutMesureTrans = value;
                this.IsDirty = true;
                this.ClearErrors("DateDebutMesureTrans");
                this.OnNotify("DateDebutMesureTrans");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateFinMesureTrans
        {
            get { return this._current.DateFinMesureTrans; }
            set
            {
                if (this._current.DateFinMesureTrans == value) return;
                Nullable<DateTime> oldValue = this._current.DateFinMesureTrans;
                this._current.DateFinMesureTrans = value;
                this.IsDirty = true;
                this.ClearErrors("DateFinMesureTrans");
                this.OnNotify("DateFinMesureTrans");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateInscription
        {
            get { return this._current.DateInscription; }
            set
            {
                if (this._current.DateInscription == value) return;
                Nullable<DateTime> oldValue = this._current.DateInscription;
                this._current.DateInscription = value;
                this.IsDirty = true;
                this.ClearErrors("DateInscription");
                this.OnNotify("DateInscription");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateTranche017
        {
            get { return this._current.DateTranche017; }
            set
            {
                if (this._current.DateTranche017 == value) return;
                Nullable<DateTime> oldValue = this._current.DateTranche017;
                this._current.DateTranche017 = value;
                this.IsDirty = true;
                this.ClearErrors("DateTranche017");
                this.OnNotify("DateTranche017");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateTranche1819
        {
            get { return this._current.DateTranche1819; }
            set
            {
                if (this._current.DateTranche1819 == value) return;
                Nullable<DateTime> oldValue = this._current.DateTranche1819;
                this._current.DateTranche1819 = value;
                this.IsDirty = true;
                this.ClearErrors("DateTranche1819");
                this.OnNotify("DateTranche1819");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateTrancheScolaire
        {
            get { return this._current.DateTrancheScolaire; }
            set
            {
                if (this._current.DateTrancheScolaire == value) return;
                Nullable<DateTime> oldValue = this._current.DateTrancheScolaire;
                this._current.DateTrancheScolaire = value;
                this.IsDirty = true;
                this.ClearErrors("DateTrancheScolaire");
                this.OnNotify("DateTrancheScolaire");
            }
        }        

        [Display(AutoGenerateField = false)]
        public string ExpirationAssMaladie
        {
            get { return this._current.ExpirationAssMaladie; }
            set
            {
                // Null and empty count as the same value, so replacing null with "" returns here
                // and leaves the row clean.
                if ((this._current.ExpirationAssMaladie ?? "") == (value ?? "")) return;
                if ((this._current.ExpirationAssMaladie == "" ? null : this._current.ExpirationAssMaladie) == (value == "" ? null : value)) return;
                string oldValue = this._current.ExpirationAssMaladie;
                this._current.ExpirationAssMaladie = value;
                this.IsDirty = true;
                this.ClearErrors("ExpirationAssMaladie");
                // Math.Min(Int32.MaxValue, 10) is just 10: an 11-character value is still stored,
                // but it carries a ContentToLong error formatted with 10.
                if (ExpirationAssMaladie != null && ExpirationAssMaladie.Length > Math.Min(Int32.MaxValue, 10))
                    this.AddError("ExpirationAssMaladie", string.Format(ErrorResources.ContentToLong, 10));
                this.OnNotify("ExpirationAssMaladie");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<int> GroupeAgeId
        {
            get { return this._current.GroupeAgeId; }
            set
            {
                if (this._current.GroupeAgeId == value) return;
                Nullable<int> oldValue = this._current.GroupeAgeId;
                this._current.GroupeAgeId = value;
                this.IsDirty = true;
                this.ClearErrors("GroupeAgeId");
                this.OnNotify("GroupeAgeId");
            }
        }        

        [Display(AutoGenerateField = false)]
        public int HeureArriveeManuel
        {
            get { return this._current.HeureArriveeManuel; }
            set
            {
                if (this._current.HeureArriveeManuel == value) return;
                int oldValue = this._current.HeureArriveeManuel;
                this._current.HeureArriveeManuel = value;
                this.IsDirty = true;
                this.ClearErrors("HeureArriveeManuel");
                this.OnNotify("HeureArriveeManuel");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> HeureArriveePrevue
        {
            get { return this._current.HeureArriveePrevue; }
            set
            {
                if (this._current.HeureArriveePrevue == value) return;
                Nullable<DateTime> oldValue = this._current.HeureArriveePrevue;
                this._current.HeureArriveePrevue = value;
                this.IsDirty = true;
                this.ClearErrors("HeureArriveePrevue");
                this.OnNotify("HeureArriveePrevue");
            }
        }        

        [Display(AutoGenerateField = false)]
        public string IcsgeNecsg
        {
            get { return this._current.IcsgeNecsg; }
            set
            {
                if ((this._current.IcsgeNecsg ?? "") == (value ?? "")) return;
                if ((this._current.IcsgeNecsg == "" ? null : this._current.IcsgeNecsg) == (value == "" ? null : value)) return;
                string oldValue = this._current.IcsgeNecsg;
                this._current.IcsgeNecsg = value;
                this.IsDirty = true;
                this.ClearErrors("IcsgeNecsg");
                // Same rule with a limit of 8; a 9-character value is kept and flagged.
                if (IcsgeNecsg != null && IcsgeNecsg.Length > Math.Min(Int32.MaxValue, 8))
                    this.AddError("IcsgeNecsg", string.Format(ErrorResources.ContentToLong, 8));
                this.OnNotify("IcsgeNecsg");
            }
        }        

        [Display(AutoGenerateField = false)]
        public string IcsgeNirec
        {
            get { return this._current.IcsgeNirec; }
            set
            {
                if ((this._current.IcsgeNirec ?? "") == (value ?? "")) return;
                if ((this._current.IcsgeNirec == "" ? null : this._current.IcsgeNirec) == (value == "" ? null : value)) return;
                string oldValue = this._current.IcsgeNirec;
                this._current.IcsgeNirec = value;
                this.IsDirty = true;
                this.ClearErrors("IcsgeNirec");
                // Limit of 13 characters, checked after ClearErrors so that a shorter value
                // removes the earlier error.
                if (IcsgeNirec != null && IcsgeNirec.Length > Math.Min(Int32.MaxValue, 13))
                    this.AddError("IcsgeNirec", string.Format(ErrorResources.ContentToLong, 13));
                this.OnNotify("IcsgeNirec");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<int> Id
        {
            get { return this._current.Id; }
            set
            {
                // Id is part of the key used by DeleteAsync and by the UPDATE WHERE clause.
                if (this._current.Id == value) return;
                Nullable<int> oldValue = this._current.Id;
                this._current.Id = value;
                this.IsDirty = true;
                this.ClearErrors("Id");
                this.OnNotify("Id");
            }
        }        

        [Display(AutoGenerateField = false)]
        public Nullable<int> IdCsg
        {
            get { return this._current.IdCsg; }
            set
            {
                if (this._current.IdCsg == value) return;
                Nullable<int> oldValue = this._current.IdCsg;
                this._current.IdCsg = value;
                this.IsDirty = true;
                this.ClearErrors("IdCsg");
                this.OnNotify("IdCsg");
            }
        }        

        [Display(AutoGenerateField = false)]
        public int NeeHorsQuebec
        {
            get { return this._current.NeeHorsQuebec; }
            set
            {
                if (this._current.NeeHorsQuebec == value) return;
                int oldValue = this._current.NeeHorsQuebec;
                this._current.NeeHorsQuebec = value;
                this.IsDirty = true;
                this.ClearErrors("NeeHorsQuebec");
                this.OnNotify("NeeHorsQuebec");
            }
        }        

        [Display(AutoGenerateField = false)]
        public string Note
        {
            get { return this._current.Note; }
            set
            {
                if ((this._current.Note ?? "") == (value ?? "")) return;
                if ((this._current.Note == "" ? null : this._current.Note) == (value == "" ? null : value)) return;
                string oldValue = this._current.Note;
                this._current.Note = value;
                this.IsDirty = true;
                this.ClearErrors("Note");
                // Limit of 65535 characters.
                if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 65535))
                    this.AddError("Note", string.Format(ErrorResources.ContentToLong, 65535));
                this.OnNotify("Note");
            }
        }        

        [Display(AutoGenerateField = false)]
        public string NoAssMaladie
        {
            get { return this._current.NoAssMaladie; }
            set
            {
                if ((this._current.NoAssMaladie ?? "") == (value ?? "")) return;
                if ((this._current.NoAssMaladie == "" ? null : this._current.NoAssMaladie) == (value == "" ? null : value)) return;
                string oldValue = this._current.NoAssMaladie;
                this._current.NoAssMaladie = value;
                this.IsDirty = true;
                this.ClearErrors("NoAssMaladie");
                // Limit of 20 characters.
                if (NoAssMaladie != null && NoAssMaladie.Length > Math.Min(Int32.MaxValue, 20))
                    this.AddError("NoAssMaladie", string.Format(ErrorResources.ContentToLong, 20));
                this.OnNotify("NoAssMaladie");
            }
        }        

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return this._current.PersonneId; }
            set
            {
                // PersonneId is the second key column, used with Id in the DELETE and UPDATE WHERE
                // clauses.
                if ((this._current.PersonneId ?? "") == (value ?? "")) return;
                if ((this._current.PersonneId == "" ? null : this._current.PersonneId) == (value == "" ? null : value)) return;
                string oldValue = this._current.PersonneId;
                this._current.PersonneId = value;
                this.IsDirty = true;
                this.ClearErrors("PersonneId");
                // Null, empty or whitespace-only values get a MandatoryField error; for example, "
                // " is stored and flagged as mandatory but not as too long.
                if (string.IsNullOrWhiteSpace(PersonneId))
                    this.AddError("PersonneId", ErrorResources.MandatoryField);
                // Runs independently of the mandatory check, so a value of 256 spaces carries both
                // errors at once.
                if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                    this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                this.OnNotify("PersonneId");
            }
        }        

        /// <summary>
        /// Validates the empty record so that a new row starts with the mandatory PersonneId error,
        /// since PersonneId is null; the length checks skip null values.
        /// </summary>
        public EnfantRow() { this.Validate(); }

        /// <summary>
        /// Includes the alias t that SelectClause and the default FROM in LoadAsync depend on.
        /// </summary>
        public static string TableName;
        /// <summary>
        /// The bare name, used where no alias is wanted: INSERT, UPDATE and DELETE.
        /// </summary>
        public static string RealTableName;
        static EnfantRow()
        {
            TableName = "enfant t";
            RealTableName = "enfant";
        }

        /// <summary>
        /// Nested calls are ignored while a backup exists, so CancelEdit always goes back to the
        /// state at the first BeginEdit.
        /// </summary>
        public void BeginEdit()
        {
            if (this._backup != null) return;
            // Boxing copies the struct, so later setter calls on _current do not change the
            // backup.
            this._backup = this._current;
            this._backupIsDirty = this.IsDirty;
            this.OnBeginEdit();
        }

        /// <summary>
        /// Does nothing unless BeginEdit ran first and EndEdit has not cleared the backup.
        /// </summary>
        public void CancelEdit()
        {
            if (this._backup == null) return;
            // Restores all fields at once without going through the setters, so no per-field dirty
            // marking or checks happen here.
            this._current = (EnfantRecord)this._backup;
            this._backup = null;
            this.IsDirty = this._backupIsDirty;
            // The setters are bypassed, so the field checks are re-run against the restored
            // values.
            this.Validate();
            // One notification with an empty name instead of 21, since any field may have
            // reverted.
            this.OnNotify("");
        }

        /// <summary>
        /// Deletes the row on the server by its current Id and PersonneId. A call made while
        /// another request is pending returns without running the callback.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (this.IsProcessing) return;
            this.IsProcessing = true;
            var command = new WebCommand()
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + this._current.Id.ToSql() + " AND `personne_id` = " + this._current.PersonneId.ToSql()
            };
            command.ExecuteNonQuery(result =>
            {
                // On failure the busy flag is released and the exception is rethrown, leaving
                // RowState and IsDirty as they were, and the callback is not called.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                // A Deleted row is then skipped by SaveAsync, which only runs the callback.
                this.RowState = Models.Data.RowState.Deleted;
                this.IsProcessing = false;
                this.IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Commits an edit by dropping the backup; it saves nothing, and the row stays dirty until
        /// SaveAsync succeeds.
        /// </summary>
        public void EndEdit()
        {
            this._backup = null;
        }

        /// <summary>
        /// The hook BeginEdit calls after taking its snapshot; this class adds no action to it.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            // The null check avoids a call when nothing is subscribed.
            if (this.RowChanged != null) this.RowChanged(this);
        }

        /// <summary>
        /// Runs a query and builds rows from it. With no rowLoader the query is SelectClause plus "
        /// FROM enfant t", and the callback gets an empty list when no rows match.
        /// </summary>
        public static void LoadAsync(Action<List<EnfantRow>> callback, RowLoader<EnfantRow> rowLoader = null)
        {
            // A rowLoader can replace the column list; the reader indices below still assume the
            // SelectClause order for columns 0 to 20.
            var select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            // Replaces every "SELECT" in the text, so "SELECT t.bc_id,..." becomes "SELECT
            // DISTINCT t.bc_id,...".
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // rowLoader.Sql is appended directly after the column list, so it must supply its own
            // leading space and FROM, as LoadEnfantDetailAsync does.
            string sql = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
            var command = new WebCommand()
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result =>
            {
                var list = new List<EnfantRow>();
                using(var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new EnfantRow();
                        // Marks the row as already stored, so a later SaveAsync sends an UPDATE
                        // instead of an INSERT.
                        row.RowState = Models.Data.RowState.Inserted;
                        // Assigning _current directly bypasses the setters, so loading raises no
                        // notifications and does no per-field checks. Columns 2, 11, 17 and 20 are
                        // read without a DB null check.
                        row._current = new EnfantRecord()
                        {
                            BcId = reader.IsDbNull(0) ? (Nullable<int>)null : reader.GetInt32(0),
                            Cpe = reader.IsDbNull(1) ? (Nullable<int>)null : reader.GetInt32(1),
                            CsgStatut = reader.GetInt32(2),
                            DateDebutMesureTrans = reader.IsDbNull(3) ? (Nullable<DateTime>)null : reader.GetDateTime(3),
                            DateFinMesureTrans = reader.IsDbNull(4) ? (Nullable<DateTime>)null : reader.GetDateTime(4),
                            DateInscription = reader.IsDbNull(5) ? (Nullable<DateTime>)null : reader.GetDateTime(5),
                            DateTranche017 = reader.IsDbNull(6) ? (Nullable<DateTime>)null : reader.GetDateTime(6),
                            DateTranche1819 = reader.IsDbNull(7) ? (Nullable<DateTime>)null : reader.GetDateTime(7),
                            DateTrancheScolaire = reader.IsDbNull(8) ? (Nullable<DateTime>)null : reader.GetDateTime(8),
                            ExpirationAssMaladie = reader.IsDbNull(9) ? (String)null : reader.GetString(9),
                            GroupeAgeId = reader.IsDbNull(10) ? (Nullable<int>)null : reader.GetInt32(10),
                            HeureArriveeManuel = reader.GetInt32(11),
                            HeureArriveePrevue = reader.IsDbNull(12) ? (Nullable<DateTime>)null : reader.GetDateTime(12),
                            IcsgeNecsg = reader.IsDbNull(13) ? (String)null : reader.GetString(13),
                            IcsgeNirec = reader.IsDbNull(14) ? (String)null : reader.GetString(14),
                            Id = reader.IsDbNull(15) ? (Nullable<int>)null : reader.GetInt32(15),
                            IdCsg = reader.IsDbNull(16) ? (Nullable<int>)null : reader.GetInt32(16),
                            NeeHorsQuebec = reader.GetInt32(17),
                            Note = reader.IsDbNull(18) ? (String)null : reader.GetString(18),
                            NoAssMaladie = reader.IsDbNull(19) ? (String)null : reader.GetString(19),
                            PersonneId = reader.GetString(20)
                        };
                        // The selector runs before the snapshot and the dirty reset, so any values
                        // it sets become part of _original and do not leave the row dirty.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        row.IsDirty = false;
                        // A struct copy that becomes the key source for the first UPDATE.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
            });
        }

        /// <summary>
        /// Sends the current values to the server. A busy row returns without running the callback;
        /// a clean or deleted row runs the callback at once without a request.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (this.IsProcessing) return;
            if (!this.IsDirty) { if (callback != null) callback(); return; }
            if (this.RowState == Models.Data.RowState.Deleted) { if (callback != null) callback(); return; }
            this.IsProcessing = true;
            var command = new WebCommand();
            // Only Detached rows are inserted; rows loaded by LoadAsync or saved before are
            // Inserted and go to the UPDATE branch.
            if(this.RowState == Models.Data.RowState.Detached)
            {
                // Writes all 21 columns, including id, so the caller supplies the key values.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`cpe`,`csg_statut`,`date_debut_mesure_trans`,`date_fin_mesure_trans`,`date_inscription`,`date_tranche_0_17`,`date_tranche_18_19`,`date_tranche_scolaire`,`expiration_ass_maladie`,`groupe_age_id`,`heure_arrivee_manuel`,`heure_arrivee_prevue`,`icsge_necsg`,`icsge_nirec`,`id`,`id_csg`,`nee_hors_quebec`,`note`,`no_ass_maladie`,`personne_id`) VALUES (" + this._current.BcId.ToSql() + "," + this._current.Cpe.ToSql() + "," + this._current.CsgStatut.ToSql() + "," + this._current.DateDebutMesureTrans.ToSql() + "," + this._current.DateFinMesureTrans.ToSql() + "," + this._current.DateInscription.ToSql() + "," + this._current.DateTranche017.ToSql() + "," + this._current.DateTranche1819.ToSql() + "," + this._current.DateTrancheScolaire.ToSql() + "," + this._current.ExpirationAssMaladie.ToSql() + "," + this._current.GroupeAgeId.ToSql() + "," + this._current.HeureArriveeManuel.ToSql() + "," + this._current.HeureArriveePrevue.ToSql() + "," + this._current.IcsgeNecsg.ToSql() + "," + this._current.IcsgeNirec.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.IdCsg.ToSql() + "," + this._current.NeeHorsQuebec.ToSql() + "," + this._current.Note.ToSql() + "," + this._current.NoAssMaladie.ToSql() + "," + this._current.PersonneId.ToSql() + ")";
            }
            else 
            {
                // Sets every column, including id and personne_id, but finds the row by the
                // _original keys. For example, a row loaded with Id 5 and then edited to Id 6 gets
                // `id`=6 WHERE `id` = 5.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + this._current.BcId.ToSql() + ",`cpe`=" + this._current.Cpe.ToSql() + ",`csg_statut`=" + this._current.CsgStatut.ToSql() + ",`date_debut_mesure_trans`=" + this._current.DateDebutMesureTrans.ToSql() + ",`date_fin_mesure_trans`=" + this._current.DateFinMesureTrans.ToSql() + ",`date_inscription`=" + this._current.DateInscription.ToSql() + ",`date_tranche_0_17`=" + this._current.DateTranche017.ToSql() + ",`date_tranche_18_19`=" + this._current.DateTranche1819.ToSql() + ",`date_tranche_scolaire`=" + this._current.DateTrancheScolaire.ToSql() + ",`expiration_ass_maladie`=" + this._current.ExpirationAssMaladie.ToSql() + ",`groupe_age_id`=" + this._current.GroupeAgeId.ToSql() + ",`heure_arrivee_manuel`=" + this._current.HeureArriveeManuel.ToSql() + ",`heure_arrivee_prevue`=" + this._current.HeureArriveePrevue.ToSql() + ",`icsge_necsg`=" + this._current.IcsgeNecsg.ToSql() + ",`icsge_nirec`=" + this._current.IcsgeNirec.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`id_csg`=" + this._current.IdCsg.ToSql() + ",`nee_hors_quebec`=" + this._current.NeeHorsQuebec.ToSql() + ",`note`=" + this._current.Note.ToSql() + ",`no_ass_maladie`=" + this._current.NoAssMaladie.ToSql() + ",`personne_id`=" + this._current.PersonneId.ToSql() + " WHERE `id` = " + this._original.Id.ToSql() + " AND `personne_id` = " + this._original.PersonneId.ToSql();
            }
            // The copy taken before the request, so _original later matches what was actually
            // sent.
            var saved = _current;
            command.ExecuteNonQuery(result =>
            {
                // On failure IsProcessing is released and the exception rethrown; _original,
                // RowState and IsDirty stay as they were, so a later save retries the same UPDATE
                // or INSERT.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                _original = saved;
                // After an INSERT this moves a Detached row to Inserted, so the next save becomes
                // an UPDATE keyed on the saved values.
                this.RowState = RowState.Inserted;
                this.IsProcessing = false;
                this.IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Runs the same checks as the string setters, but across all fields at once; the setters
        /// bypassed by LoadAsync and CancelEdit rely on this.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (ExpirationAssMaladie != null && ExpirationAssMaladie.Length > Math.Min(Int32.MaxValue, 10))
                this.AddError("ExpirationAssMaladie", string.Format(ErrorResources.ContentToLong, 10));
            if (IcsgeNecsg != null && IcsgeNecsg.Length > Math.Min(Int32.MaxValue, 8))
                this.AddError("IcsgeNecsg", string.Format(ErrorResources.ContentToLong, 8));
            if (IcsgeNirec != null && IcsgeNirec.Length > Math.Min(Int32.MaxValue, 13))
                this.AddError("IcsgeNirec", string.Format(ErrorResources.ContentToLong, 13));
            if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 65535))
                this.AddError("Note", string.Format(ErrorResources.ContentToLong, 65535));
            if (NoAssMaladie != null && NoAssMaladie.Length > Math.Min(Int32.MaxValue, 20))
                this.AddError("NoAssMaladie", string.Format(ErrorResources.ContentToLong, 20));
            if (string.IsNullOrWhiteSpace(PersonneId))
                this.AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }    

        /// <summary>
        /// Loads the rows whose bc_id equals bcId. For example, 42 gives "SELECT
        /// t.bc_id,...,t.personne_id FROM enfant t WHERE bc_id = 42". The default column list is
        /// kept because Select is left unset.
        /// </summary>
        public static void LoadEnfantDetailAsync(int bcId, Action<List<EnfantRow>> callback)
        {
            RowLoader<EnfantRow> Row = new RowLoader<EnfantRow>
            {
                Sql = String.Format(" FROM " + TableName + " WHERE bc_id = {0}", bcId)
            };
            EnfantRow.LoadAsync(callback, Row);
        }

    }

}
