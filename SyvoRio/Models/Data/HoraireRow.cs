/*
 * Maps one row of the horaire table to a bindable object with change tracking, validation, and
 * asynchronous load, save and delete through WebCommand. Each instance keeps its column values in
 * a HoraireRecord struct held in _current. _original holds the values last read or written, and
 * _backup holds a boxed copy while an IEditableObject edit is open. LoadAsync runs a SELECT of the
 * 42 fixed columns, optionally followed by extra columns from a RowLoader, and builds the rows. A
 * selector then reads those extra columns from ordinal 42 onward, and the list goes to the
 * callback on the UI dispatcher. The many Load* helpers mostly differ only in the SQL tail they
 * build and the selector they pick. Property setters mark the row dirty, run field checks and
 * recompute Heure when times, adjustments or pause change; SaveAsync then sends an INSERT or an
 * UPDATE depending on RowState.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;

namespace SyvoRio.Models.Data
{
    /// <summary>represents a HoraireRow record</summary>
    public class HoraireRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>number of columns in Select clause</summary>
        public const int FieldCount = 42;
        /// <summary>
        /// Set to true by the Load, LoadGroupe and LoadBase selectors. It is an auto-property
        /// outside HoraireRecord, so CancelEdit does not restore it and no SQL here reads or writes
        /// it.
        /// </summary>
        public bool IsAllDayEvent { get; set; }
        /// <summary>columns that this table needs for it's Select clause</summary>
        public const string SelectClause = "SELECT t.ajustement,t.ajustement_employe,t.approuve_cpe,t.approuve_employe,t.bc_id,t.debut,t.debut_reel,t.debut_repas,t.description,t.end_time,t.fin,t.fin_reel,t.fin_repas,t.fonction_id,t.frais1_cpe,t.frais1_employe,t.horairecode_exc_id,t.horairecode_id,t.horairecode_prec_id,t.horaire_base_id,t.horaire_base_lie_id,t.horaire_employe_id,t.horaire_employe_rempl_id,t.horaire_id,t.horaire_periode_id,t.horaire_rempl_id,t.horaire_tache_id,t.id,t.installation_id,t.mf_id,t.mod,t.note_cpe,t.note_employe,t.pause,t.pause_reel,t.pause_reel_time,t.personne_id,t.remplacement_id,t.service_id,t.start_time,t.statut_horaire,t.type";

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; because HoraireRecord is a struct, later
        /// edits to _current do not reach it. A non-null value means an edit is open, and further
        /// BeginEdit calls do nothing until EndEdit or CancelEdit sets it back to null.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when BeginEdit ran, so CancelEdit can put the flag back; a row that
        /// was clean before the edit becomes clean again after a cancel.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Live values behind the column and display properties, Heure included. Assigning it to
        /// another field or local copies every field of the struct.
        /// </summary>
        HoraireRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        HoraireRecord _original;

        /// <summary>
        /// Carries the alias t that SelectClause and the SQL builders use in column references such
        /// as t.id, so it only fits after FROM in a SELECT.
        /// </summary>
        public static string TableName = "horaire t";
        /// <summary>
        /// Unaliased name used in the INSERT, UPDATE and DELETE statements.
        /// </summary>
        public static string RealTableName = "horaire";

        /// <summary>
        /// Each Action field is invoked by its OnXChanged helper after the new value is stored,
        /// with the row as argument. They are plain fields, so assigning with = replaces earlier
        /// subscribers while += combines them; a null field means nobody is called.
        /// </summary>
        public Action<HoraireRow> AjustementChanged;
        public Action<HoraireRow> AjustementEmployeChanged;
        public Action<HoraireRow> PauseChanged;
        public Action<HoraireRow> DebutChanged;
        public Action<HoraireRow> FinChanged;
        public Action<HoraireRow> ApprouveCpeChanged;
        public Action<HoraireRow> ApprouveEmployeChanged;
        /// <summary>
        /// Unlike the other hooks, this one receives the old and the new horairecode id as well as
        /// the row.
        /// </summary>
        public Action<HoraireRow, int?, int?> HorairecodeIdChanged;

        /// <summary>
        /// Runs Validate on the all-default record so the error state matches a fresh row. A row
        /// built here and not filled by LoadAsync is the kind SaveAsync inserts when its RowState
        /// is Detached.
        /// </summary>
        public HoraireRow()
        {
            Validate();
        }

        /// <summary>
        /// Takes the snapshot once per edit. A nested BeginEdit while a snapshot exists keeps the
        /// first one, so CancelEdit rolls back to the state before the outermost call.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Hook run after the snapshot is taken; the override further down has an empty body.
            OnBeginEdit();
        }
        /// <summary>
        /// Does nothing when no edit is open. Otherwise it restores every value in the snapshot,
        /// display fields and Heure included. It then re-validates so errors describe the restored
        /// values, and passes an empty property name to OnNotify.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup != null)
            {
                // Unboxing copies the snapshot back into _current; clearing _backup afterwards
                // makes a second CancelEdit a no-op.
                _current = (HoraireRecord)_backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                Validate();
                OnNotify(String.Empty);
            }
        }
        /// <summary>
        /// Returns without calling callback while another save or delete is in flight. The delete
        /// uses the current Id, not _original.Id, so an unsaved change to Id targets the new key.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;
            IsProcessing = true;
            // The key is turned into SQL text with ToSql and appended to the statement.
            var cmd = new WebCommand() { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            cmd.ExecuteNonQuery(delegate(WebResult<int> result)
            {
                // When the server result throws, IsProcessing is reset before rethrowing, so the
                // row can still be saved or deleted later.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; } // may generate exception that we are not catching
                // On success the row becomes Deleted and clean; SaveAsync returns at once for it
                // from then on.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }
        /// <summary>
        /// Keeps the edited values and only drops the snapshot. Nothing is saved, and IsDirty stays
        /// as the setters left it.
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
            // just a wrapper around the event, to make it easier to set a breakpoint and examine
            if (RowChanged != null)
                RowChanged(this);
        }
        /// <summary>
        /// Builds one SELECT from three parts: the column list, DISTINCT when requested, and the
        /// tail. The column list is SelectClause unless rowLoader.Select is non-empty. The tail is
        /// either ' FROM horaire t' or rowLoader.Sql, which then brings its own FROM and may first
        /// add extra columns. With no rowLoader the text is SelectClause plus ' FROM horaire t',
        /// loading the whole table.
        /// </summary>
        public static void LoadAsync(Action<System.Collections.Generic.List<HoraireRow>> callback, RowLoader<HoraireRow> rowLoader = null)
        {
            // A custom Select has to list the same 42 columns in the same order, since the reader
            // below reads them by ordinal 0 to 41.
            var selectTemp = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace acts on the column list only; subqueries inside rowLoader.Sql keep their
            // plain SELECT.
            selectTemp = selectTemp.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // Loaders such as LoadHoraireEmploye put ', mf.nom, ... FROM ...' in Sql, so their
            // extra columns land at ordinals 42 and up, right after the fixed ones.
            var commandText = selectTemp +  (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            var cmd = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(delegate(WebResult<WebReader> result)
            {
                var list = new System.Collections.Generic.List<HoraireRow>();
                // ReadResult is outside the try, so a failed request throws before any reader
                // exists, and callback is never called.
                var reader = result.ReadResult();
                try
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new HoraireRow();
                        // Loaded rows are marked Inserted, meaning they already exist in the
                        // table; SaveAsync then sends an UPDATE for them rather than an INSERT.
                        row.RowState = RowState.Inserted;
                        // Ordinals follow SelectClause exactly. Every column except id (27) is
                        // checked for NULL and mapped to null. SelectClause, the INSERT column
                        // list and these reads must change together when a column is added or
                        // moved.
                        row._current = new HoraireRecord
                        {
                            Ajustement = reader.IsDbNull(0) ? default(decimal?) : reader.GetDecimal(0),
                            AjustementEmploye = reader.IsDbNull(1) ? default(decimal?) : reader.GetDecimal(1),
                            ApprouveCpe = reader.IsDbNull(2) ? default(int?) : reader.GetInt32(2),
                            ApprouveEmploye = reader.IsDbNull(3) ? default(int?) : reader.GetInt32(3),
                            BcId = reader.IsDbNull(4) ? default(int?) : reader.GetInt32(4),
                            Debut = reader.IsDbNull(5) ? default(DateTime?) : reader.GetDateTime(5),
                            DebutReel = reader.IsDbNull(6) ? default(DateTime?) : reader.GetDateTime(6),
                            DebutRepas = reader.IsDbNull(7) ? default(DateTime?) : reader.GetDateTime(7),
                            Description = reader.IsDbNull(8) ? null : reader.GetString(8),
                            EndTime = reader.IsDbNull(9) ? default(DateTime?) : reader.GetDateTime(9),
                            Fin = reader.IsDbNull(10) ? default(DateTime?) : reader.GetDateTime(10),
                            FinReel = reader.IsDbNull(11) ? default(DateTime?) : reader.GetDateTime(11),
                            FinRepas = reader.IsDbNull(12) ? default(DateTime?) : reader.GetDateTime(12),
                            FonctionId = reader.IsDbNull(13) ? default(int?) : reader.GetInt32(13),
                            Frais1Cpe = reader.IsDbNull(14) ? default(bool?) : reader.GetBoolean(14),
                            Frais1Employe = reader.IsDbNull(15) ? default(bool?) : reader.GetBoolean(15),
                            HorairecodeExcId = reader.IsDbNull(16) ? default(int?) : reader.GetInt32(16),
                            HorairecodeId = reader.IsDbNull(17) ? default(int?) : reader.GetInt32(17),
                            HorairecodePrecId = reader.IsDbNull(18) ? default(int?) : reader.GetInt32(18),
                            HoraireBaseId = reader.IsDbNull(19) ? default(int?) : reader.GetInt32(19),
                            HoraireBaseLieId = reader.IsDbNull(20) ? default(int?) : reader.GetInt32(20),
                            HoraireEmployeId = reader.IsDbNull(21) ? default(int?) : reader.GetInt32(21),
                            HoraireEmployeRemplId = reader.IsDbNull(22) ? default(int?) : reader.GetInt32(22),
                            HoraireId = reader.IsDbNull(23) ? default(int?) : reader.GetInt32(23),
                            HorairePeriodeId = reader.IsDbNull(24) ? default(int?) : reader.GetInt32(24),
                            HoraireRemplId = reader.IsDbNull(25) ? default(int?) : reader.GetInt32(25),
                            HoraireTacheId = reader.IsDbNull(26) ? default(int?) : reader.GetInt32(26),
                            Id = reader.GetInt32(27),
                            InstallationId = reader.IsDbNull(28) ? default(int?) : reader.GetInt32(28),
                            MfId = reader.IsDbNull(29) ? null : reader.GetString(29),
                            Mod = reader.IsDbNull(30) ? default(int?) : reader.GetInt32(30),
                            NoteCpe = reader.IsDbNull(31) ? null : reader.GetString(31),
                            NoteEmploye = reader.IsDbNull(32) ? null : reader.GetString(32),
                            Pause = reader.IsDbNull(33) ? default(decimal?) : reader.GetDecimal(33),
                            PauseReel = reader.IsDbNull(34) ? default(decimal?) : reader.GetDecimal(34),
                            PauseReelTime = reader.IsDbNull(35) ? default(DateTime?) : reader.GetDateTime(35),
                            PersonneId = reader.IsDbNull(36) ? null : reader.GetString(36),
                            RemplacementId = reader.IsDbNull(37) ? default(int?) : reader.GetInt32(37),
                            ServiceId = reader.IsDbNull(38) ? default(int?) : reader.GetInt32(38),
                            StartTime = reader.IsDbNull(39) ? default(DateTime?) : reader.GetDateTime(39),
                            StatutHoraire = reader.IsDbNull(40) ? default(int?) : reader.GetInt32(40),
                            Type = reader.IsDbNull(41) ? default(int?) : reader.GetInt32(41),
                        };
                        // The selector runs after _current is filled, so it can inspect fields
                        // such as MfId, and reads the extra columns from ordinal 42. Any column
                        // setters it calls mark the row dirty, which the lines below undo.
                        if (selector != null)
                            selector(reader, row);
                        // Validation runs after the selector, so values it overwrote are checked
                        // too.
                        row.Validate();
                        // Clearing IsDirty and then copying _current into _original makes
                        // selector-written values part of the clean baseline. This covers
                        // PersonneId in LoadGroupe and the zeros in LoadFT, which a later save
                        // writes back to the table.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // Runs even when a selector throws; in that case the exception leaves the
                    // callback and callback is not called.
                    reader.Dispose();
                }
                // BeginInvoke queues callback on the UI thread's dispatcher, so the list arrives
                // there rather than on the thread that read the result.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { callback(list); });
            });
        }
        /// <summary>
        /// Checks in order. A request already in flight returns without calling callback. A clean
        /// row, or a Deleted row, calls callback at once and sends nothing. Otherwise a Detached
        /// row is inserted and any other row updated. Validation errors are not consulted, so a row
        /// holding errors is still written.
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
            // Set before the request and reset in both the success path and the catch, so a failed
            // request does not leave the row locked against later saves or deletes.
            IsProcessing = true;
            var txn = new WebCommand();
            // Only Detached rows take the INSERT branch; rows from LoadAsync or from an earlier
            // insert are Inserted and fall through to the UPDATE.
            if (RowState == RowState.Detached)
            {
                // Inserts all 42 columns including id, followed by SELECT LAST_INSERT_ID() in the
                // same command text. Each value passes through ToSql and is joined by commas in
                // the same order as the column list.
                txn.CommandText = "INSERT INTO " + RealTableName + " (`ajustement`,`ajustement_employe`,`approuve_cpe`,`approuve_employe`,`bc_id`,`debut`,`debut_reel`,`debut_repas`,`description`,`end_time`,`fin`,`fin_reel`,`fin_repas`,`fonction_id`,`frais1_cpe`,`frais1_employe`,`horairecode_exc_id`,`horairecode_id`,`horairecode_prec_id`,`horaire_base_id`,`horaire_base_lie_id`,`horaire_employe_id`,`horaire_employe_rempl_id`,`horaire_id`,`horaire_periode_id`,`horaire_rempl_id`,`horaire_tache_id`,`id`,`installation_id`,`mf_id`,`mod`,`note_cpe`,`note_employe`,`pause`,`pause_reel`,`pause_reel_time`,`personne_id`,`remplacement_id`,`service_id`,`start_time`,`statut_horaire`,`type`) VALUES (" + _current.Ajustement.ToSql() + "," + _current.AjustementEmploye.ToSql() + "," + _current.ApprouveCpe.ToSql() + "," + _current.ApprouveEmploye.ToSql() + "," + _current.BcId.ToSql() + "," + _current.Debut.ToSql() + "," + _current.DebutReel.ToSql() + "," + _current.DebutRepas.ToSql() + "," + _current.Description.ToSql() + "," + _current.EndTime.ToSql() + "," + _current.Fin.ToSql() + "," + _current.FinReel.ToSql() + "," + _current.FinRepas.ToSql() + "," + _current.FonctionId.ToSql() + "," + _current.Frais1Cpe.ToSql() + "," + _current.Frais1Employe.ToSql() + "," + _current.HorairecodeExcId.ToSql() + "," + _current.HorairecodeId.ToSql() + "," + _current.HorairecodePrecId.ToSql() + "," + _current.HoraireBaseId.ToSql() + "," + _current.HoraireBaseLieId.ToSql() + "," + _current.HoraireEmployeId.ToSql() + "," + _current.HoraireEmployeRemplId.ToSql() + "," + _current.HoraireId.ToSql() + "," + _current.HorairePeriodeId.ToSql() + "," + _current.HoraireRemplId.ToSql() + "," + _current.HoraireTacheId.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.MfId.ToSql() + "," + _current.Mod.ToSql() + "," + _current.NoteCpe.ToSql() + "," + _current.NoteEmploye.ToSql() + "," + _current.Pause.ToSql() + "," + _current.PauseReel.ToSql() + "," + _current.PauseReelTime.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RemplacementId.ToSql() + "," + _current.ServiceId.ToSql() + "," + _current.StartTime.ToSql() + "," + _current.StatutHoraire.ToSql() + "," + _current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";
                // ExecuteScalar returns the last statement's single value, which is the key
                // generated by the insert.
                txn.ExecuteScalar(delegate(WebResult<object> result)
                {
                    // Convert.ToInt32 turns that value into the new Id. If reading or converting
                    // fails, IsProcessing is reset and the exception rethrown, leaving the row
                    // Detached and dirty, so a retry inserts again.
                    try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // _original is copied after Id is set, so the next UPDATE matches on the
                    // generated key. Switching RowState to Inserted sends later saves down the
                    // UPDATE branch.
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
                // Writes every column, id included, and matches on _original.Id. Changing Id
                // through its setter therefore changes the key of the stored row rather than
                // pointing the update at another row.
                txn.CommandText = "UPDATE " + RealTableName + " SET `ajustement`=" + _current.Ajustement.ToSql() + ",`ajustement_employe`=" + _current.AjustementEmploye.ToSql() + ",`approuve_cpe`=" + _current.ApprouveCpe.ToSql() + ",`approuve_employe`=" + _current.ApprouveEmploye.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`debut`=" + _current.Debut.ToSql() + ",`debut_reel`=" + _current.DebutReel.ToSql() + ",`debut_repas`=" + _current.DebutRepas.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`end_time`=" + _current.EndTime.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`fin_reel`=" + _current.FinReel.ToSql() + ",`fin_repas`=" + _current.FinRepas.ToSql() + ",`fonction_id`=" + _current.FonctionId.ToSql() + ",`frais1_cpe`=" + _current.Frais1Cpe.ToSql() + ",`frais1_employe`=" + _current.Frais1Employe.ToSql() + ",`horairecode_exc_id`=" + _current.HorairecodeExcId.ToSql() + ",`horairecode_id`=" + _current.HorairecodeId.ToSql() + ",`horairecode_prec_id`=" + _current.HorairecodePrecId.ToSql() + ",`horaire_base_id`=" + _current.HoraireBaseId.ToSql() + ",`horaire_base_lie_id`=" + _current.HoraireBaseLieId.ToSql() + ",`horaire_employe_id`=" + _current.HoraireEmployeId.ToSql() + ",`horaire_employe_rempl_id`=" + _current.HoraireEmployeRemplId.ToSql() + ",`horaire_id`=" + _current.HoraireId.ToSql() + ",`horaire_periode_id`=" + _current.HorairePeriodeId.ToSql() + ",`horaire_rempl_id`=" + _current.HoraireRemplId.ToSql() + ",`horaire_tache_id`=" + _current.HoraireTacheId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`mod`=" + _current.Mod.ToSql() + ",`note_cpe`=" + _current.NoteCpe.ToSql() + ",`note_employe`=" + _current.NoteEmploye.ToSql() + ",`pause`=" + _current.Pause.ToSql() + ",`pause_reel`=" + _current.PauseReel.ToSql() + ",`pause_reel_time`=" + _current.PauseReelTime.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`remplacement_id`=" + _current.RemplacementId.ToSql() + ",`service_id`=" + _current.ServiceId.ToSql() + ",`start_time`=" + _current.StartTime.ToSql() + ",`statut_horaire`=" + _current.StatutHoraire.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Struct copy of the values being sent, taken before the request. On success this
                // copy becomes _original, not whatever _current holds by then.
                var saved = _current;
                txn.ExecuteNonQuery(delegate(WebResult<int> result)
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; } // may generate exception that we are not catching
                    _original = saved;
                    // Stays Inserted after an update; only DeleteAsync moves the row to Deleted.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }
        /// <summary>
        /// Re-runs the base checks, then the four time-order checks and the length limits of the
        /// five string columns. Math.Min(int.MaxValue, 4000) is just 4000. For example, a
        /// 4,001-character Description records ContentToLong formatted with 4000, while the text
        /// stays in the row.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            OnValidateDebut();
            OnValidateDebutRepas();
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 4000))
                AddError("Description", String.Format(ErrorResources.ContentToLong, 4000));
            OnValidateFin();
            OnValidateFinRepas();
            if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 100))
                AddError("MfId", String.Format(ErrorResources.ContentToLong, 100));
            if (NoteCpe != null && NoteCpe.Length > Math.Min(int.MaxValue, 250))
                AddError("NoteCpe", String.Format(ErrorResources.ContentToLong, 250));
            if (NoteEmploye != null && NoteEmploye.Length > Math.Min(int.MaxValue, 250))
                AddError("NoteEmploye", String.Format(ErrorResources.ContentToLong, 250));
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 100))
                AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 100));
        }
        /// <summary>
        /// Display(AutoGenerateField = false) keeps this and the other column properties out of
        /// fields that DataAnnotations-aware controls generate on their own.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? Ajustement
        {
            get { return _current.Ajustement; }
            // Column setters share one order: skip when unchanged, store, mark dirty, run the
            // change hook, clear this property's errors, re-check where needed, then notify. Here
            // the hook recomputes Heure first, so the Heure notification comes before the
            // Ajustement one.
            set
            {
                // Nullable comparison: null equals null and never equals a number, so going from 0
                // to null counts as a change and marks the row dirty.
                if (_current.Ajustement == value) return;
                var oldValue = _current.Ajustement;
                _current.Ajustement = value;
                IsDirty = true;
                OnAjustementChanged(oldValue, value);
                ClearErrors("Ajustement");
                OnNotify("Ajustement");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? AjustementEmploye
        {
            get { return _current.AjustementEmploye; }
            set
            {
                if (_current.AjustementEmploye == value) return;
                var oldValue = _current.AjustementEmploye;
                _current.AjustementEmploye = value;
                IsDirty = true;
                OnAjustementEmployeChanged(oldValue, value);
                ClearErrors("AjustementEmploye");
                OnNotify("AjustementEmploye");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? ApprouveCpe
        {
            get { return _current.ApprouveCpe; }
            set
            {
                // The hook only calls ApprouveCpeChanged; no value is recomputed.
                if (_current.ApprouveCpe == value) return;
                var oldValue = _current.ApprouveCpe;
                _current.ApprouveCpe = value;
                IsDirty = true;
                OnApprouveCpeChanged(oldValue, value);
                ClearErrors("ApprouveCpe");
                OnNotify("ApprouveCpe");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? ApprouveEmploye
        {
            get { return _current.ApprouveEmploye; }
            set
            {
                if (_current.ApprouveEmploye == value) return;
                var oldValue = _current.ApprouveEmploye;
                _current.ApprouveEmploye = value;
                IsDirty = true;
                OnApprouveEmployeChanged(oldValue, value);
                ClearErrors("ApprouveEmploye");
                OnNotify("ApprouveEmploye");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                // Plain column setter with no hook and no extra validation; the same holds for the
                // other id and flag columns without an On...Changed call.
                if (_current.BcId == value) return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? Debut
        {
            get { return _current.Debut; }
            set
            {
                // Changing Debut clears and re-checks only errors keyed to Debut. Errors recorded
                // under Fin, DebutRepas or FinRepas keep their earlier state until their own
                // setter or Validate runs.
                if (_current.Debut == value) return;
                var oldValue = _current.Debut;
                _current.Debut = value;
                IsDirty = true;
                // The hook recomputes Heure and notifies HoraireDesc, which is built from Debut,
                // Fin and Heure.
                OnDebutChanged(oldValue, value);
                ClearErrors("Debut");
                OnValidateDebut();
                OnNotify("Debut");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? DebutReel
        {
            get { return _current.DebutReel; }
            set
            {
                // DebutReel, FinReel and PauseReel play no part in Heure or validation here; the
                // onlyConflicts SQL is where they are used.
                if (_current.DebutReel == value) return;
                var oldValue = _current.DebutReel;
                _current.DebutReel = value;
                IsDirty = true;
                ClearErrors("DebutReel");
                OnNotify("DebutReel");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? DebutRepas
        {
            get { return _current.DebutRepas; }
            set
            {
                if (_current.DebutRepas == value) return;
                var oldValue = _current.DebutRepas;
                _current.DebutRepas = value;
                IsDirty = true;
                // Recomputes Heure, since the meal span is subtracted from the worked hours.
                OnDebutRepasChanged(oldValue, value);
                ClearErrors("DebutRepas");
                // Re-checks DebutRepas against Debut and Fin after its old errors are cleared.
                OnValidateDebutRepas();
                OnNotify("DebutRepas");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Description
        {
            get { return _current.Description; }
            set
            {
                // Null and the empty string count as the same value, so a stored null with a new
                // "" returns here without marking the row dirty. The next line applies the same
                // rule by mapping "" to null on both sides.
                if ((_current.Description ?? String.Empty) == (value ?? String.Empty)) return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Over-length text stays in the row and is only flagged; SaveAsync still sends it.
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 4000))
                    AddError("Description", String.Format(ErrorResources.ContentToLong, 4000));
                OnNotify("Description");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? EndTime
        {
            get { return _current.EndTime; }
            set
            {
                // Also assigned by OnStartTimeChanged each time StartTime changes.
                if (_current.EndTime == value) return;
                var oldValue = _current.EndTime;
                _current.EndTime = value;
                IsDirty = true;
                ClearErrors("EndTime");
                OnNotify("EndTime");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? Fin
        {
            get { return _current.Fin; }
            set
            {
                if (_current.Fin == value) return;
                var oldValue = _current.Fin;
                _current.Fin = value;
                IsDirty = true;
                // Recomputes Heure and notifies HoraireDesc, like the Debut hook.
                OnFinChanged(oldValue, value);
                ClearErrors("Fin");
                // Only Fin's own errors are rebuilt; an order error stored under Debut stays until
                // Debut or Validate runs again.
                OnValidateFin();
                OnNotify("Fin");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? FinReel
        {
            get { return _current.FinReel; }
            set
            {
                if (_current.FinReel == value) return;
                var oldValue = _current.FinReel;
                _current.FinReel = value;
                IsDirty = true;
                ClearErrors("FinReel");
                OnNotify("FinReel");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? FinRepas
        {
            get { return _current.FinRepas; }
            set
            {
                if (_current.FinRepas == value) return;
                var oldValue = _current.FinRepas;
                _current.FinRepas = value;
                IsDirty = true;
                // Recomputes Heure and notifies RepasDesc.
                OnFinRepasChanged(oldValue, value);
                ClearErrors("FinRepas");
                OnValidateFinRepas();
                OnNotify("FinRepas");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? FonctionId
        {
            get { return _current.FonctionId; }
            set
            {
                if (_current.FonctionId == value) return;
                var oldValue = _current.FonctionId;
                _current.FonctionId = value;
                IsDirty = true;
                ClearErrors("FonctionId");
                OnNotify("FonctionId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool? Frais1Cpe
        {
            get { return _current.Frais1Cpe; }
            set
            {
                // Frais1Cpe and Frais1Employe are compared with each other in the onlyConflicts
                // SQL of SQLHoraireRemplacement.
                if (_current.Frais1Cpe == value) return;
                var oldValue = _current.Frais1Cpe;
                _current.Frais1Cpe = value;
                IsDirty = true;
                ClearErrors("Frais1Cpe");
                OnNotify("Frais1Cpe");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool? Frais1Employe
        {
            get { return _current.Frais1Employe; }
            set
            {
                if (_current.Frais1Employe == value) return;
                var oldValue = _current.Frais1Employe;
                _current.Frais1Employe = value;
                IsDirty = true;
                ClearErrors("Frais1Employe");
                OnNotify("Frais1Employe");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HorairecodeExcId
        {
            get { return _current.HorairecodeExcId; }
            set
            {
                if (_current.HorairecodeExcId == value) return;
                var oldValue = _current.HorairecodeExcId;
                _current.HorairecodeExcId = value;
                IsDirty = true;
                ClearErrors("HorairecodeExcId");
                OnNotify("HorairecodeExcId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HorairecodeId
        {
            get { return _current.HorairecodeId; }
            set
            {
                // Captures the old value before the store so HorairecodeIdChanged gets both ids;
                // the hook runs before errors are cleared and before notification.
                if (_current.HorairecodeId == value) return;
                var oldValue = _current.HorairecodeId;
                _current.HorairecodeId = value;
                IsDirty = true;
                OnHorairecodeIdChanged(oldValue, value);
                ClearErrors("HorairecodeId");
                OnNotify("HorairecodeId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HorairecodePrecId
        {
            get { return _current.HorairecodePrecId; }
            set
            {
                if (_current.HorairecodePrecId == value) return;
                var oldValue = _current.HorairecodePrecId;
                _current.HorairecodePrecId = value;
                IsDirty = true;
                ClearErrors("HorairecodePrecId");
                OnNotify("HorairecodePrecId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireBaseId
        {
            get { return _current.HoraireBaseId; }
            set
            {
                if (_current.HoraireBaseId == value) return;
                var oldValue = _current.HoraireBaseId;
                _current.HoraireBaseId = value;
                IsDirty = true;
                ClearErrors("HoraireBaseId");
                OnNotify("HoraireBaseId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireBaseLieId
        {
            get { return _current.HoraireBaseLieId; }
            set
            {
                if (_current.HoraireBaseLieId == value) return;
                var oldValue = _current.HoraireBaseLieId;
                _current.HoraireBaseLieId = value;
                IsDirty = true;
                ClearErrors("HoraireBaseLieId");
                OnNotify("HoraireBaseLieId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireEmployeId
        {
            get { return _current.HoraireEmployeId; }
            set
            {
                if (_current.HoraireEmployeId == value) return;
                var oldValue = _current.HoraireEmployeId;
                _current.HoraireEmployeId = value;
                IsDirty = true;
                ClearErrors("HoraireEmployeId");
                OnNotify("HoraireEmployeId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireEmployeRemplId
        {
            get { return _current.HoraireEmployeRemplId; }
            set
            {
                if (_current.HoraireEmployeRemplId == value) return;
                var oldValue = _current.HoraireEmployeRemplId;
                _current.HoraireEmployeRemplId = value;
                IsDirty = true;
                ClearErrors("HoraireEmployeRemplId");
                OnNotify("HoraireEmployeRemplId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireId
        {
            get { return _current.HoraireId; }
            set
            {
                if (_current.HoraireId == value) return;
                var oldValue = _current.HoraireId;
                _current.HoraireId = value;
                IsDirty = true;
                ClearErrors("HoraireId");
                OnNotify("HoraireId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HorairePeriodeId
        {
            get { return _current.HorairePeriodeId; }
            set
            {
                if (_current.HorairePeriodeId == value) return;
                var oldValue = _current.HorairePeriodeId;
                _current.HorairePeriodeId = value;
                IsDirty = true;
                ClearErrors("HorairePeriodeId");
                OnNotify("HorairePeriodeId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireRemplId
        {
            get { return _current.HoraireRemplId; }
            set
            {
                if (_current.HoraireRemplId == value) return;
                var oldValue = _current.HoraireRemplId;
                _current.HoraireRemplId = value;
                IsDirty = true;
                ClearErrors("HoraireRemplId");
                OnNotify("HoraireRemplId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? HoraireTacheId
        {
            get { return _current.HoraireTacheId; }
            set
            {
                if (_current.HoraireTacheId == value) return;
                var oldValue = _current.HoraireTacheId;
                _current.HoraireTacheId = value;
                IsDirty = true;
                ClearErrors("HoraireTacheId");
                OnNotify("HoraireTacheId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // Id is the only non-nullable column. A loaded row's UPDATE still matches
                // _original.Id and writes this new value into the table, while DeleteAsync uses it
                // directly.
                if (_current.Id == value) return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? InstallationId
        {
            get { return _current.InstallationId; }
            set
            {
                if (_current.InstallationId == value) return;
                var oldValue = _current.InstallationId;
                _current.InstallationId = value;
                IsDirty = true;
                ClearErrors("InstallationId");
                OnNotify("InstallationId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string MfId
        {
            get { return _current.MfId; }
            set
            {
                // Same null-equals-empty rule as Description; the loaders compare MfId with "-1"
                // to decide whether to fill NomMF.
                if ((_current.MfId ?? String.Empty) == (value ?? String.Empty)) return;
                if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value)) return;
                var oldValue = _current.MfId;
                _current.MfId = value;
                IsDirty = true;
                ClearErrors("MfId");
                if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 100))
                    AddError("MfId", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("MfId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? Mod
        {
            get { return _current.Mod; }
            set
            {
                if (_current.Mod == value) return;
                var oldValue = _current.Mod;
                _current.Mod = value;
                IsDirty = true;
                ClearErrors("Mod");
                OnNotify("Mod");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string NoteCpe
        {
            get { return _current.NoteCpe; }
            set
            {
                // Same null-equals-empty rule; the limit here is 250 characters.
                if ((_current.NoteCpe ?? String.Empty) == (value ?? String.Empty)) return;
                if ((_current.NoteCpe == "" ? null : _current.NoteCpe) == (value == "" ? null : value)) return;
                var oldValue = _current.NoteCpe;
                _current.NoteCpe = value;
                IsDirty = true;
                ClearErrors("NoteCpe");
                if (NoteCpe != null && NoteCpe.Length > Math.Min(int.MaxValue, 250))
                    AddError("NoteCpe", String.Format(ErrorResources.ContentToLong, 250));
                OnNotify("NoteCpe");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string NoteEmploye
        {
            get { return _current.NoteEmploye; }
            set
            {
                if ((_current.NoteEmploye ?? String.Empty) == (value ?? String.Empty)) return;
                if ((_current.NoteEmploye == "" ? null : _current.NoteEmploye) == (value == "" ? null : value)) return;
                var oldValue = _current.NoteEmploye;
                _current.NoteEmploye = value;
                IsDirty = true;
                ClearErrors("NoteEmploye");
                if (NoteEmploye != null && NoteEmploye.Length > Math.Min(int.MaxValue, 250))
                    AddError("NoteEmploye", String.Format(ErrorResources.ContentToLong, 250));
                OnNotify("NoteEmploye");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? Pause
        {
            get { return _current.Pause; }
            set
            {
                // Pause is in hours: UpdateHeureJour subtracts it directly, and the onlyConflicts
                // SQL multiplies it by 60 * 60 to get seconds.
                if (_current.Pause == value) return;
                var oldValue = _current.Pause;
                _current.Pause = value;
                IsDirty = true;
                OnPauseChanged(oldValue, value);
                ClearErrors("Pause");
                OnNotify("Pause");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public decimal? PauseReel
        {
            get { return _current.PauseReel; }
            set
            {
                if (_current.PauseReel == value) return;
                var oldValue = _current.PauseReel;
                _current.PauseReel = value;
                IsDirty = true;
                ClearErrors("PauseReel");
                OnNotify("PauseReel");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? PauseReelTime
        {
            get { return _current.PauseReelTime; }
            set
            {
                if (_current.PauseReelTime == value) return;
                var oldValue = _current.PauseReelTime;
                _current.PauseReelTime = value;
                IsDirty = true;
                ClearErrors("PauseReelTime");
                OnNotify("PauseReelTime");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                // PersonneId is a string. The SQL filters compare it with the literal '-1' and
                // with the lists passed as personneIn, and LoadGroupe overwrites it.
                if ((_current.PersonneId ?? String.Empty) == (value ?? String.Empty)) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 100))
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("PersonneId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? RemplacementId
        {
            get { return _current.RemplacementId; }
            set
            {
                if (_current.RemplacementId == value) return;
                var oldValue = _current.RemplacementId;
                _current.RemplacementId = value;
                IsDirty = true;
                ClearErrors("RemplacementId");
                OnNotify("RemplacementId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? ServiceId
        {
            get { return _current.ServiceId; }
            set
            {
                if (_current.ServiceId == value) return;
                var oldValue = _current.ServiceId;
                _current.ServiceId = value;
                IsDirty = true;
                ClearErrors("ServiceId");
                OnNotify("ServiceId");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? StartTime
        {
            get { return _current.StartTime; }
            set
            {
                // The hook runs before ClearErrors and sets EndTime through its setter. A
                // StartTime change therefore also dirties EndTime and sends the EndTime
                // notification before the StartTime one.
                if (_current.StartTime == value) return;
                var oldValue = _current.StartTime;
                _current.StartTime = value;
                IsDirty = true;
                OnStartTimeChanged(oldValue, value);
                ClearErrors("StartTime");
                OnNotify("StartTime");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? StatutHoraire
        {
            get { return _current.StatutHoraire; }
            set
            {
                if (_current.StatutHoraire == value) return;
                var oldValue = _current.StatutHoraire;
                _current.StatutHoraire = value;
                IsDirty = true;
                ClearErrors("StatutHoraire");
                OnNotify("StatutHoraire");
            }
        }
        [global::System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? Type
        {
            get { return _current.Type; }
            set
            {
                if (_current.Type == value) return;
                var oldValue = _current.Type;
                _current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                OnNotify("Type");
            }
        }
        /// <summary>
        /// Returns a FROM and WHERE tail, with no columns, for LoadHoraireEmploye. The aliases it
        /// defines (mf, p, prr, phr, hcprec, hrr2, hc1, i, f) are the ones that loader's column
        /// list reads. Rows are kept when their person has p.statut = 208 and belongs to bc, or
        /// when personne_id is '-1'. _horaire_type picks type 1 instead of types 0 and 2. Each
        /// other argument adds one AND filter only when set.
        /// </summary>
        public static string SQLHoraireEmploye(int bc, bool _horaire_type, bool onlyAbsence, DateTime? dateDebut, bool onlyGroupeNull, string personneIn, DateTime? start, DateTime? end, int installation, int horairePeriode, string fonctions, bool onlyToReplace = false)
        {
            // hr2 pairs each row whose horaire_id points at an existing row with
            // find_real_replacee(id), and hrr2 pairs rows referenced by another row with
            // find_real_replacement(id). Both are narrowed to horairePeriode when it is defined.
            // onlyToReplace keeps rows where hrr.horaire_id is NULL. The installation filter lets
            // type 2 rows through whatever their installation. fonctions and personneIn are pasted
            // into IN lists as given, so callers pass values already in SQL form, comma-separated.
            return " FROM " + HoraireRow.TableName + " LEFT OUTER JOIN HORAIRE_BASE HB ON HB.ID = T.HORAIRE_BASE_ID  LEFT OUTER JOIN MILIEU_FAMILIAL MF ON MF.ID = T.MF_ID INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID "+ string.Format(@" left outer join (select id, find_real_replacee(id) horaire_id
                                        from horaire h where 
                                        exists (select 1 from horaire h2 where 
                                        h2.id = h.horaire_id) {0}
                                        ) hr2 on hr2.id = t.id", horairePeriode.IsDefined() ? " and h.horaire_periode_id = " + horairePeriode.ToSql() : "")  +  @" LEFT OUTER JOIN HORAIRE HR ON HR.ID = hr2.horaire_id  LEFT OUTER JOIN PERSONNE PHR ON PHR.ID = HR.PERSONNE_ID  LEFT OUTER JOIN HORAIRECODE HCPREC ON HCPREC.ID = T.HORAIRECODE_PREC_ID " + string.Format(@" left outer join (select id, find_real_replacement(id) horaire_id
                                        from horaire h where 
                                        exists (select 1 from horaire h2  where 
                                        h2.horaire_id = h.id) {0}
                                        ) hrr2 on hrr2.id = t.id

                                        left outer join horaire hrr on hrr.id = hrr2.horaire_id
                                        left outer join personne prr on prr.id = hrr.personne_id" , horairePeriode.IsDefined() ? " and h.horaire_periode_id = " + horairePeriode.ToSql() : "") + @" LEFT OUTER JOIN HORAIRECODE HC1 ON HC1.ID = T.HORAIRECODE_ID  LEFT OUTER JOIN INSTALLATION I ON I.ID = T.INSTALLATION_ID  LEFT OUTER JOIN FONCTION F ON F.ID = T.FONCTION_ID " + (onlyAbsence ? @" INNER JOIN HORAIRECODE HC ON HC.ID = T.HORAIRECODE_ID AND HC.TYPE = 1 AND HC.REMPLACE = 1" : "") + string.Format(" WHERE (( P.STATUT = 208 AND p.bc_id = {0}) or t.personne_id = '-1') and t.type in ", bc) + (_horaire_type ? "(1)" : "(0,2)") + @" and ( t.horaire_tache_id is null or exists ( select 1 from horaire hhh where hhh.id = t.horaire_tache_id) )" + (onlyGroupeNull ? @" and ( p.mf_id = '-1' or p.mf_id is null)" : "") + (dateDebut != null ? @" and t.start_time >= + " + ((DateTime)dateDebut).ToSql() : "") + (onlyToReplace ? @" and hrr.horaire_id is null " : "") + (fonctions.IsDefined() ? " and t.fonction_id in (" + fonctions + ")" : "") + (start.HasValue ? @" and t.start_time >= " + ((DateTime)start).ToSql() : "") + (end.HasValue ? @" and t.start_time <= " + ((DateTime)end).ToSql() : "") + (installation.IsDefined() ? @" and (t.type = 2 or t.installation_id = " + installation.ToSql() + ")" : "") + (horairePeriode.IsDefined() ? @" and t.horaire_periode_id = " + horairePeriode.ToSql() : "") + (personneIn.IsDefined() ? @" and ( t.personne_id = '-1' or t.personne_id in ( " + personneIn + "))" : "");
        }
        /// <summary>
        /// Tail for LoadHoraireEnfant, limited to types 0 and 2, for people of bc or rows whose
        /// personne_id is '-1'. The whole string goes through string.Format with bc as {0} for the
        /// HRR subquery, so the appended filter values must hold no braces. HRR joins one
        /// comma-joined list of names for each referenced row.
        /// </summary>
        public static string SQLHoraireEnfant(int bc, string personneIn, DateTime? start, DateTime? end, int installation, string mfId, int horairePeriode)
        {
            return string.Format(" FROM " + HoraireRow.TableName + @" LEFT OUTER JOIN HORAIRE_BASE HB ON HB.ID = T.HORAIRE_BASE_ID  LEFT OUTER JOIN MILIEU_FAMILIAL MF ON MF.ID = T.MF_ID INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID  LEFT OUTER JOIN HORAIRE HR ON HR.ID = T.HORAIRE_ID  LEFT OUTER JOIN PERSONNE PHR ON PHR.ID = HR.PERSONNE_ID  LEFT OUTER JOIN HORAIRECODE HCPREC ON HCPREC.ID = T.HORAIRECODE_PREC_ID  LEFT OUTER JOIN (SELECT h.horaire_id, group_concat(p.nom ) nom 
                            from horaire h join (select id, concat(nom, ' ', prenom) nom from personne where bc_id = {0} ) p on p.id = h.personne_id
                            where h.horaire_id is not null and h.bc_id = {0}
                            group by h.horaire_id) HRR ON T.ID = HRR.HORAIRE_ID  LEFT OUTER JOIN HORAIRECODE HC1 ON HC1.ID = T.HORAIRECODE_ID  LEFT OUTER JOIN INSTALLATION I ON I.ID = T.INSTALLATION_ID  LEFT OUTER JOIN FONCTION F ON F.ID = T.FONCTION_ID  WHERE (( p.bc_id = " + bc.ToSql() + " ) or t.personne_id = '-1') and t.type in (0,2) " + (start.HasValue ? @" and t.start_time >= " + ((DateTime)start).ToSql() : "") + (end.HasValue ? @" and t.start_time <= " + ((DateTime)end).ToSql() : "") + (installation.IsDefined() ? @" and t.installation_id = " + installation.ToSql() : "") + (mfId.IsDefined() ? @" and t.mf_id = " + mfId.ToSql() : "") + (horairePeriode.IsDefined() ? @" and t.horaire_periode_id = " + horairePeriode.ToSql() : "") + (personneIn.IsDefined() ? @" and ( t.personne_id = '-1' or t.personne_id in ( " + personneIn + "))" : ""), bc);
        }

        /// <summary>
        /// Adds 13 columns after the fixed 42, so Load's ordinals 42 to 54 line up. They are mf.nom
        /// at 42, three empty strings at 43 to 45 for the base fields, then the P name at 46, the
        /// PRR name at 47 and the PHR name at 48. Next come the previous code description at 49,
        /// hrr2.id at 50 and hc1.type at 51, with installation and fonction names at 52 and 53 and
        /// an empty code description at 54.
        /// </summary>
        public static void LoadHoraireEmploye(int bc, bool _horaire_type, bool onlyAbsence, DateTime? dateDebut, bool onlyGroupeNull, string personneIn, DateTime? start, DateTime? end, int installation, int horairePeriode, string fonctions, Action<System.Collections.Generic.List<HoraireRow>> callback, bool onlyToReplace = false)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", mf.nom,'', '', '', CONCAT(P.PRENOM, ' ', P.NOM), Concat(PRR.NOM,' ', PRR.PRENOM), CONCAT(PHR.PRENOM, ' ', PHR.NOM), HCPREC.DESCRIPTION, HRR2.ID, HC1.TYPE, I.NOM, F.DESCRIPTION, '' " + HoraireRow.SQLHoraireEmploye(bc, _horaire_type, onlyAbsence, dateDebut, onlyGroupeNull, personneIn, start, end, installation, horairePeriode, fonctions, onlyToReplace),
                Selector = Load
            };
            // The wrapper only adapts callback to LoadAsync's signature; rows arrive on the UI
            // thread.
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Three extra columns for LoadEnfant: mf.nom at 42, the person's name at 43 and the
        /// installation name at 44.
        /// </summary>
        public static void LoadHoraireEnfant(int bc, string personneIn, DateTime? start, DateTime? end, int installation, string mfId, int horairePeriode, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", mf.nom, CONCAT(P.PRENOM, ' ', P.NOM), I.NOM" + HoraireRow.SQLHoraireEnfant(bc, personneIn, start, end, installation, mfId, horairePeriode),
                Selector = LoadEnfant
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }

        
        /// <summary>
        /// Tail for LoadHoraireEmployeGroupe over type 0 rows, with two person joins. P is the
        /// person of the linked remplacement and P2 is the row's own person. Each join matches only
        /// people of bc whose mf_id is '-1' or NULL, and with status filterStatut when that is
        /// defined. A row is kept when its remplacement status has horaire = 1, or when it has a
        /// person and no remplacement at all.
        /// </summary>
        public static string SQLHoraireEmployeGroupe(int bc, DateTime? dateDebut, string personneIn, int installation, DateTime? start, DateTime? end, int filterStatut, int entiteId)
        {
            // SQL AND binds tighter than OR, so the personneIn clause reads as (remplacement
            // person in list and remplacement_id set) or (row person in list and remplacement_id
            // NULL). entiteId and installation test the remplacement's installation, so rows with
            // no remplacement drop out when either is set.
            return " FROM " + HoraireRow.TableName + " LEFT OUTER JOIN HORAIRE HR ON HR.ID = T.HORAIRE_ID  LEFT OUTER JOIN HORAIRECODE HCPREC ON HCPREC.ID = T.HORAIRECODE_PREC_ID  LEFT OUTER JOIN HORAIRECODE HC1 ON HC1.ID = T.HORAIRECODE_ID  LEFT OUTER JOIN REMPLACEMENT R ON R.ID = T.REMPLACEMENT_ID  LEFT OUTER JOIN INSTALLATION I ON I.ID = R.INSTALLATION_ID  LEFT OUTER JOIN STATUT S ON S.ID = R.STATUT  LEFT OUTER JOIN PERSONNE P ON P.ID = R.PERSONNE_ID "+(filterStatut.IsDefined() ? " AND P.STATUT =  " + filterStatut.ToSql() : "") +" AND p.bc_id = " + bc.ToSql() + @" and ( p.mf_id = '-1' or p.mf_id is null) LEFT OUTER JOIN PERSONNE P2 ON P2.ID = T.PERSONNE_ID "+(filterStatut.IsDefined() ? " AND P2.STATUT =  " + filterStatut.ToSql() : "") +" AND p2.bc_id = " + bc.ToSql() + @" and ( p2.mf_id = '-1' or p2.mf_id is null) WHERE t.type  = 0 and ( s.horaire = 1 or ( t.personne_id is not null and r.id is null)) " + (dateDebut != null ? @" and t.start_time >= + " + ((DateTime)dateDebut).ToSql() : "") + (start.HasValue ? @" and t.start_time >= " + ((DateTime)start).ToSql() : "") + (end.HasValue ? @" and t.start_time <= " + ((DateTime)end).ToSql() : "") + (personneIn.IsDefined() ? @" and (r.personne_id in ( " + personneIn + ") and t.remplacement_id is not null or t.personne_id in ( " + personneIn + ") and t.remplacement_id is null  )" : "") + (entiteId.IsDefined() ? @" and r.installation_id in ( select id from installation where entite_id = " + entiteId.ToSql() + ")" : "") + (installation.IsDefined() ? @" and r.installation_id = " + installation.ToSql() : "");
        }

        /// <summary>
        /// Nine extra columns at 42 to 50 for LoadGroupe. They hold the P name when P matched,
        /// otherwise the P2 name; the previous code description; hc1.type; the installation name;
        /// the remplacement status and its description; the person id from P or else P2; the
        /// installation id; and an empty code.
        /// </summary>
        public static void LoadHoraireEmployeGroupe(int bc, DateTime? dateDebut, string personneIn, int installation, DateTime? start, DateTime? end, int filterStatut, int entiteId, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", CASE WHEN P.ID IS NOT NULL THEN CONCAT(P.PRENOM, ' ', P.NOM) ELSE CONCAT(P2.PRENOM, ' ', P2.NOM) END, HCPREC.DESCRIPTION, HC1.TYPE, I.NOM, R.STATUT, S.DESCRIPTION, COALESCE(P.ID,P2.ID), I.ID, ''  " + HoraireRow.SQLHoraireEmployeGroupe(bc, dateDebut, personneIn, installation, start, end, filterStatut, entiteId),
                Selector = HoraireRow.LoadGroupe
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }

        /// <summary>
        /// Same column layout as LoadHoraireEmployeGroupe but with hc1.code at 50, and its own
        /// inline tail for rows of bc, type 0, with START_TIME between debut and fin inclusive.
        /// Both person joins skip people whose STATUT is -1, and SyvoRioUrl.IsGroupe adds the mf_id
        /// restriction on P2 only. The WHERE test on p.mf_id also passes when P matched nothing,
        /// since p.mf_id is then NULL.
        /// </summary>
        public static void LoadHoraireAllEmployeGroupe(int bc, DateTime debut, DateTime fin, string personneIn, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", CASE WHEN P.ID IS NOT NULL THEN CONCAT(P.PRENOM, ' ', P.NOM) ELSE CONCAT(P2.PRENOM, ' ', P2.NOM) END, HCPREC.DESCRIPTION, HC1.TYPE, I.NOM, R.STATUT, S.DESCRIPTION, COALESCE(P.ID,P2.ID), I.ID, HC1.CODE FROM " + HoraireRow.TableName
                        + @" LEFT OUTER JOIN HORAIRE HR ON HR.ID = T.HORAIRE_ID  LEFT OUTER JOIN HORAIRECODE HCPREC ON HCPREC.ID = T.HORAIRECODE_PREC_ID  LEFT OUTER JOIN HORAIRECODE HC1 ON HC1.ID = T.HORAIRECODE_ID  LEFT OUTER JOIN REMPLACEMENT R ON R.ID = T.REMPLACEMENT_ID  LEFT OUTER JOIN INSTALLATION I ON I.ID = R.INSTALLATION_ID  LEFT OUTER JOIN STATUT S ON S.ID = R.STATUT  LEFT OUTER JOIN PERSONNE P ON P.ID = R.PERSONNE_ID AND P.STATUT <> -1 AND p.bc_id = " + bc.ToSql() + @" and ( p.mf_id = '-1' or p.mf_id is null) LEFT OUTER JOIN PERSONNE P2 ON P2.ID = T.PERSONNE_ID AND P2.STATUT <> -1 AND p2.bc_id = " + bc.ToSql() + (SyvoRioUrl.IsGroupe ? @" and ( p2.mf_id = '-1' or p2.mf_id is null)" : "") + " WHERE t.bc_id = " + bc.ToSql() + @" and t.type  = 0 and ( p.mf_id = '-1' or p.mf_id is null) and ( p.id is not null or (p2.id is not null and t.remplacement_id is null) ) and ( S.HORAIRE = 1 or (p2.id is not null and t.remplacement_id is null))  and T.START_TIME between " + debut.ToSql() + " and " + fin.ToSql() + (personneIn.IsDefined() ? " and ( t.personne_id in ( " + personneIn + ") or r.personne_id in (" + personneIn + ") )" : ""),
                Selector = HoraireRow.LoadGroupe
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        
        /// <summary>
        /// Reads the nine extra columns. Column 45 replaces DescHoraire only when tmp.IsDefined()
        /// holds, and DescHoraireRempl copies the status description. PersonneId and InstallationId
        /// are set through their column setters, so values taken from P or P2 and from the
        /// remplacement's installation replace the row's own. After LoadAsync resets the dirty flag
        /// they are part of _original too, and saving such a row writes them.
        /// </summary>
        private static void LoadGroupe(WebReader w, HoraireRow r)
        {
            r.PrenomNom = w.GetString(42, "");
            r.HoraireCodePrec = w.GetString(43, "");
            r.HoraireCodeType = w.GetInt32(44, -1);
            var tmp = w.GetString(45, "");
            if (tmp.IsDefined())
                r.DescHoraire = tmp;
            r.StatutRemplacement = w.GetInt32(46, -1);
            r.StatutRemplacementDesc = w.GetString(47, "");
            r.DescHoraireRempl = r.StatutRemplacementDesc;
            // The prefix is added only to a non-empty description, giving
            // ApplicationStrings.PresenceOriginale, ': ' and the text; an empty one stays empty.
            if (r.HoraireCodePrec != "")
                r.HoraireCodePrec = ApplicationStrings.PresenceOriginale + ": " + r.HoraireCodePrec;
            r.PersonneId = w.GetString(48, "");
            r.InstallationId = w.GetInt32(49,0);
            r.HoraireCode = w.GetString(50, "");
            
            // UpdateHeureJour runs last, after every value it reads has been loaded.
            r.IsAllDayEvent = true;
            r.UpdateHeureJour();
        }
        /// <summary>
        /// No selector, so only the 42 fixed columns are read and display fields stay empty. Keeps
        /// rows whose mod is 1, with NULL counted as 0, whose person belongs to bc. personne,
        /// dateDebut and dateFin each narrow the result when non-null.
        /// </summary>
        public static void LoadHoraireEmployeModif(int bc, PersonneRow personne, DateTime? dateDebut, DateTime? dateFin, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = " FROM " + HoraireRow.TableName + " WHERE coalesce(`mod`,0) = 1 AND exists ( select 1 from personne p where p.id = t.personne_id and p.bc_id = " + bc.ToSql() + ")" +
                    (personne != null ? " and t.personne_id = " + personne.Id.ToSql() : "") +
                    (dateDebut != null ? @" and t.start_time >= + " + ((DateTime)dateDebut).ToSql() : "") +
                    (dateFin != null ? @" and t.start_time <= + " + ((DateTime)dateFin).ToSql() : "")
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Type 0 rows of people with statut 208 in bc whose START_TIME equals date exactly, in
        /// Load's 13-column layout; the last three columns are empty strings.
        /// </summary>
        public static void LoadHoraireAllEmploye(int bc, DateTime date, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", mf.nom,b.description, BL.CODE, BL.DESCRIPTION, CONCAT(P.PRENOM, ' ', P.NOM), CONCAT(PHRR.PRENOM, ' ', PHRR.NOM), CONCAT(PHR.PRENOM, ' ', PHR.NOM), HCPREC.DESCRIPTION, HRR.ID, HC.TYPE, '','',''   FROM " + HoraireRow.TableName +
                @" LEFT OUTER  JOIN HORAIRE_BASE HB ON HB.ID = T.HORAIRE_BASE_ID LEFT OUTER JOIN BASE B ON B.ID = HB.BASE_ID  LEFT OUTER JOIN HORAIRE_BASE HBL ON HBL.ID = T.HORAIRE_BASE_LIE_ID LEFT OUTER JOIN BASE BL ON BL.ID = HBL.BASE_ID  LEFT OUTER JOIN MILIEU_FAMILIAL MF ON MF.ID = T.MF_ID INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID  LEFT OUTER JOIN HORAIRE HR ON HR.ID = T.HORAIRE_ID  LEFT OUTER JOIN PERSONNE PHR ON PHR.ID = HR.PERSONNE_ID  LEFT OUTER JOIN HORAIRE HRR ON HRR.HORAIRE_ID = T.ID  LEFT OUTER JOIN PERSONNE PHRR ON PHRR.ID = HRR.PERSONNE_ID  LEFT OUTER JOIN HORAIRECODE HCPREC ON HCPREC.ID = T.HORAIRECODE_PREC_ID  LEFT OUTER JOIN HORAIRECODE HC ON HC.ID = T.HORAIRECODE_ID  WHERE P.STATUT = 208 AND  p.bc_id = " + bc.ToSql() + @" and t.type  = 0 and T.START_TIME = " + date.ToSql(),
                Selector = Load
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Slim range loader in which only the person's name, hc.type and hc.description are real
        /// columns. The others are empty strings or NULL, so Load's ordinals still line up. The
        /// INNER JOIN on HORAIRECODE drops rows without a code, and bc.ToSql() fills both {0}
        /// slots.
        /// </summary>
        public static void LoadHoraireAllEmployeLR(int bc, DateTime debut, DateTime fin, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = ", '','', '', '', CONCAT(P.PRENOM, ' ', P.NOM), '', '', '', null, HC.TYPE, '','', HC.DESCRIPTION FROM " + HoraireRow.TableName+ @" INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID  INNER JOIN HORAIRECODE HC ON HC.ID = T.HORAIRECODE_ID " +
                string.Format(@" WHERE P.STATUT = 208 AND t.bc_Id = {0} and p.bc_id = {0} and t.type = 0 and T.START_TIME between " + debut.ToSql() + " and " + fin.ToSql(), bc.ToSql()),
                Selector = Load
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Like the single-date overload but with START_TIME between debut and fin inclusive, and
        /// with real installation, fonction and code descriptions at 52 to 54.
        /// </summary>
        public static void LoadHoraireAllEmploye(int bc, DateTime debut, DateTime fin, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", mf.nom,b.description, BL.CODE, BL.DESCRIPTION, CONCAT(P.PRENOM, ' ', P.NOM), CONCAT(PHRR.PRENOM, ' ', PHRR.NOM), CONCAT(PHR.PRENOM, ' ', PHR.NOM), HCPREC.DESCRIPTION, HRR.ID, HC.TYPE, I.NOM,F.DESCRIPTION, HC.DESCRIPTION FROM " + HoraireRow.TableName +
                @" LEFT OUTER  JOIN HORAIRE_BASE HB ON HB.ID = T.HORAIRE_BASE_ID LEFT OUTER JOIN BASE B ON B.ID = HB.BASE_ID  LEFT OUTER JOIN HORAIRE_BASE HBL ON HBL.ID = T.HORAIRE_BASE_LIE_ID LEFT OUTER JOIN BASE BL ON BL.ID = HBL.BASE_ID  LEFT OUTER JOIN MILIEU_FAMILIAL MF ON MF.ID = T.MF_ID INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID  LEFT OUTER JOIN HORAIRE HR ON HR.ID = T.HORAIRE_ID  LEFT OUTER JOIN PERSONNE PHR ON PHR.ID = HR.PERSONNE_ID  LEFT OUTER JOIN HORAIRE HRR ON HRR.HORAIRE_ID = T.ID  LEFT OUTER JOIN INSTALLATION I ON I.ID = T.INSTALLATION_ID  LEFT OUTER JOIN FONCTION F ON F.ID = T.FONCTION_ID  LEFT OUTER JOIN PERSONNE PHRR ON PHRR.ID = HRR.PERSONNE_ID  LEFT OUTER JOIN HORAIRECODE HCPREC ON HCPREC.ID = T.HORAIRECODE_PREC_ID  LEFT OUTER JOIN HORAIRECODE HC ON HC.ID = T.HORAIRECODE_ID  WHERE P.STATUT = 208 AND  p.bc_id = " + bc.ToSql() + @" and t.type  = 0 and T.START_TIME between " + debut.ToSql() + " and " + fin.ToSql(),
                Selector = Load
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// When MfId is exactly "-1", NomMF is left unassigned and stays null; any other MfId, null
        /// included, reads column 42.
        /// </summary>
        private static void LoadEnfant(WebReader w, HoraireRow r)
        {
            if (r.MfId != "-1")
            r.NomMF = w.GetString(42, "");
            r.PrenomNom = w.GetString(43, "");
            r.InstallationNom = w.GetString(44, "");
        }
        /// <summary>
        /// Fills the 13 extra columns of the Load layout, then computes Heure. Base fields are
        /// assigned through HoraireBaseLieDesc and HoraireBaseLieCode, whose setters add their own
        /// prefix or parentheses.
        /// </summary>
        private static void Load(WebReader w, HoraireRow r)
        {
            if (r.MfId != "-1")
            r.NomMF = w.GetString(42, "");
            r.HoraireBaseDesc = w.GetString(43, "");
            r.HoraireBaseLieCode = w.GetString(44, "");
            r.HoraireBaseLieDesc = w.GetString(45, "");
            r.PrenomNom = w.GetString(46, "");
            // DescHoraire reads 48 and DescHoraireRempl reads 47, crossing the column order used
            // in the loaders' column lists.
            r.DescHoraire = w.GetString(48, "");
            r.DescHoraireRempl = w.GetString(47, "");
            r.HoraireCodePrec = w.GetString(49, "");
            // Column 50 is hrr2.id or HRR.ID in the loaders that join it, and NULL or absent in
            // the others.
            r.HoraireRemplIdCalc = w.GetInt32(50, 0);
            r.HoraireCodeType = w.GetInt32(51, -1);
            if (r.HoraireCodePrec != "")
                r.HoraireCodePrec = ApplicationStrings.PresenceOriginale + ": " + r.HoraireCodePrec;

            // Each description gets ApplicationStrings.RemplacementDe or RemplacementPar and a
            // space only when non-empty, so a row without a match shows nothing.
            if (r.DescHoraire != "")
                r.DescHoraire = ApplicationStrings.RemplacementDe + " " + r.DescHoraire;
            if (r.DescHoraireRempl != "")
                r.DescHoraireRempl = ApplicationStrings.RemplacementPar + " " + r.DescHoraireRempl;
            
            r.IsAllDayEvent = true;
            r.InstallationNom = w.GetString(52, "");
            r.FonctionDesc = w.GetString(53, "");
            r.HorairecodeDesc = w.GetString(54, "");

            r.UpdateHeureJour();
        }
        /// <summary>
        /// Every row linked to one remplacement id, with only the fixed columns; the selector just
        /// computes Heure.
        /// </summary>
        public static void LoadHoraireRemplacement(int remplacement, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = " FROM " + HoraireRow.TableName + " WHERE remplacement_id = " + remplacement.ToSql(),
                Selector = LoadRemplacementCalc
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }

        
        /// <summary>
        /// Tail over rows that belong to a remplacement whose statut is not -1, with the
        /// remplacement's person joined for the name search. installation and statut are skipped
        /// when -1; the other optional filters use IsDefined.
        /// </summary>
        public static string SQLHoraireRemplacement(int installation, DateTime? debut, DateTime? fin, int statut, int appCpe, int appEmploye, bool onlyConflicts, string rangeFilter, int entiteId)
        {
            // Doubles backslashes and single quotes, then turns spaces into % wildcards. For
            // example, a b'c becomes a%b''c, and the clause below becomes like '%a%b''c%', matched
            // against both name orders.
            var safeFilter = rangeFilter.IsDefined() ? rangeFilter.Replace("\\", "\\\\").Replace("'", "''").Replace(" ", "%") : rangeFilter;
            // onlyConflicts keeps two kinds of row. The first is approved by both sides with a
            // non-zero ajustement or differing frais flags. The second is one whose actual minus
            // planned hours, rounded to 2, differ from ajustement_employe. Example: planned 08:00
            // to 16:00 with pause 0.5 gives 7.5; actual 08:00 to 16:30 with no pause_reel_time
            // gives 8.0; 0.5 is a conflict unless ajustement_employe is 0.50. A NULL t.pause makes
            // the planned side NULL, so only the approval branch can then match.
            return " FROM " + HoraireRow.TableName + @" inner join remplacement r on r.id = t.remplacement_id left outer join personne p on r.personne_id = p.id  WHERE remplacement_id is not null and r.statut <> -1" +
                     (installation != -1 ? @" and r.installation_id = " + installation.ToSql() : "") +
                     (statut != -1 ? @" and r.statut = " + statut.ToSql() : "") +
                     (debut != null ? @" and t.start_time >= " + ((DateTime)debut).ToSql() : "") +
                     (fin != null ? @" and t.start_time <= " + ((DateTime)fin).ToSql() : "") +
                     (appCpe.IsDefined() ? @" and t.approuve_cpe = " + appCpe.ToSql() : "") +
                     (entiteId.IsDefined() ? @" and r.installation_id in ( select id from installation where entite_id = " + entiteId.ToSql() + ")" : "") +
                     (appEmploye.IsDefined() ? @" and t.approuve_employe = " + appEmploye.ToSql() : "") +
                     (rangeFilter.IsDefined() ? @" and ( concat(p.nom, ' ', p.prenom) like '%" + safeFilter + "%' or concat(p.prenom, ' ', p.nom) like '%" + safeFilter + "%')" : "") +
                     (onlyConflicts ? @" and ( (coalesce(t.approuve_employe,0) = 1 and coalesce(t.approuve_cpe,0) = 1 and ( coalesce(t.ajustement,0) <> 0 or ( coalesce(t.frais1_employe,0) <> coalesce(t.frais1_cpe,0)  ) ) 
                                    or round(time_to_sec(subtime(subtime(timediff( coalesce(time(t.fin_reel),time(t.fin)),coalesce(time(t.debut_reel),time(t.debut))), Coalesce(time(t.pause_reel_time),sec_to_time(coalesce(t.pause,0) * 60 * 60))),sec_to_time( time_to_sec(timediff( time(t.fin),time(t.debut))) - (t.pause * 60 * 60))   )) / 3600,2) <> round(coalesce(t.ajustement_employe,0),2)
                                                    ))" : "");
        }
        /// <summary>
        /// Same filters as SQLHoraireRemplacement, reading the fixed columns only;
        /// LoadRemplacementCalc computes Heure for each row.
        /// </summary>
        public static void LoadHoraireRemplacement(int installation, DateTime? debut, DateTime? fin, int statut, int appCpe, int appEmploye, bool onlyConflicts, string rangeFilter, int entiteId, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = SQLHoraireRemplacement(installation, debut, fin, statut, appCpe, appEmploye, onlyConflicts, rangeFilter, entiteId),
                Selector = LoadRemplacementCalc
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Reads no extra columns; it only derives Heure from the loaded times and adjustments.
        /// </summary>
        private static void LoadRemplacementCalc(WebReader w, HoraireRow r)
        {
            r.UpdateHeureJour();
        }
        /// <summary>
        /// Recomputes Heure before notifying HoraireDesc, so the description shows the new total,
        /// then calls the DebutChanged subscribers.
        /// </summary>
        private void OnDebutChanged(DateTime? oldValue, DateTime? newValue)
        {
            UpdateHeureJour();
            OnNotify("HoraireDesc");
            if (DebutChanged != null)
                DebutChanged(this);
        }
        private void OnFinChanged(DateTime? oldValue, DateTime? newValue)
        {
            UpdateHeureJour();
            OnNotify("HoraireDesc");
            if (FinChanged != null)
                FinChanged(this);
        }
        /// <summary>
        /// Recomputes Heure and notifies RepasDesc; the Heure setter sends its own notification
        /// when the total changes.
        /// </summary>
        private void OnDebutRepasChanged(DateTime? oldValue, DateTime? newValue)
        {
            UpdateHeureJour();
            OnNotify("RepasDesc");
        }
        private void OnFinRepasChanged(DateTime? oldValue, DateTime? newValue)
        {
            UpdateHeureJour();
            OnNotify("RepasDesc");
        }
        /// <summary>
        /// Compares only TimeOfDay, so dates are ignored: Debut 22:00 with Fin 06:00 fails even
        /// when Fin falls on the next day. Each pair is skipped when either value is null, and each
        /// failing pair adds its own error under Debut. The last two checks test the same
        /// inequality from both sides, so an end before the start records both ErrorFinDebut and
        /// ErrorDebutFin.
        /// </summary>
        private void OnValidateDebut()
        {
            // Validate Debut   
            bool isValid = (Debut == null || DebutRepas == null) || (((DateTime)DebutRepas).TimeOfDay >= ((DateTime)Debut).TimeOfDay);
            if (!isValid)
                AddError("Debut", ApplicationStrings.ErrorDebutPauseDebut);
            isValid = (Debut == null || FinRepas == null) || (((DateTime)FinRepas).TimeOfDay >= ((DateTime)Debut).TimeOfDay);
            if (!isValid)
                AddError("Debut", ApplicationStrings.ErrorFinPauseDebut);
            isValid = (Debut == null || Fin == null) || (((DateTime)Fin).TimeOfDay >= ((DateTime)Debut).TimeOfDay);
            if (!isValid)
                AddError("Debut", ApplicationStrings.ErrorFinDebut);
            isValid = (Debut == null || Fin == null) || (((DateTime)Debut).TimeOfDay <= ((DateTime)Fin).TimeOfDay);
            if (!isValid)
                AddError("Debut", ApplicationStrings.ErrorDebutFin);
        }
        /// <summary>
        /// Checks the two meal times against Fin only; the Debut versus Fin order is reported under
        /// Debut alone.
        /// </summary>
        private void OnValidateFin()
        {
            bool isValid = (Fin == null || DebutRepas == null) || (((DateTime)DebutRepas).TimeOfDay <= ((DateTime)Fin).TimeOfDay);
            if (!isValid)
                AddError("Fin", ApplicationStrings.ErrorDebutPauseFin);
            isValid = (Fin == null || FinRepas == null) || (((DateTime)FinRepas).TimeOfDay <= ((DateTime)Fin).TimeOfDay);
            if (!isValid)
                AddError("Fin", ApplicationStrings.ErrorFinPauseFin);
        }
        /// <summary>
        /// Places DebutRepas between Debut and Fin by time of day; each bound is skipped when it is
        /// null.
        /// </summary>
        private void OnValidateDebutRepas()
        {
            // Validate DebutRepas   
            bool isValid = (Debut == null || DebutRepas == null) || (((DateTime)DebutRepas).TimeOfDay >= ((DateTime)Debut).TimeOfDay);
            if (!isValid)
                AddError("DebutRepas", ApplicationStrings.ErrorDebutPauseDebut);
            isValid = (Fin == null || DebutRepas == null) || (((DateTime)Fin).TimeOfDay >= ((DateTime)DebutRepas).TimeOfDay);
            if (!isValid)
                AddError("DebutRepas", ApplicationStrings.ErrorDebutPauseFin);
        }
        /// <summary>
        /// Places FinRepas between Debut and Fin the same way, but never compares it with
        /// DebutRepas.
        /// </summary>
        private void OnValidateFinRepas()
        {
            // Validate FinRepas   
            bool isValid = (Debut == null || FinRepas == null) || (((DateTime)FinRepas).TimeOfDay >= ((DateTime)Debut).TimeOfDay);
            if (!isValid)
                AddError("FinRepas", ApplicationStrings.ErrorFinPauseDebut);
            isValid = (Fin == null || FinRepas == null) || (((DateTime)Fin).TimeOfDay >= ((DateTime)FinRepas).TimeOfDay);
            if (!isValid)
                AddError("FinRepas", ApplicationStrings.ErrorFinPauseFin);
        }

        private void OnApprouveCpeChanged(int? oldValue, int? newValue)
        {
            if (ApprouveCpeChanged != null)
                ApprouveCpeChanged(this);
        }
        private void OnApprouveEmployeChanged(int? oldValue, int? newValue)
        {
            if (ApprouveEmployeChanged != null)
                ApprouveEmployeChanged(this);
        }
        /// <summary>
        /// Heure includes Ajustement, so it is recomputed before subscribers run, and they read the
        /// new total.
        /// </summary>
        private void OnAjustementChanged(Decimal? oldValue, Decimal? newValue)
        {
            UpdateHeureJour();
            if (AjustementChanged != null)
                AjustementChanged(this);
        }
        private void OnAjustementEmployeChanged(Decimal? oldValue, Decimal? newValue)
        {
            UpdateHeureJour();
            if (AjustementEmployeChanged != null)
                AjustementEmployeChanged(this);
        }

        /// <summary>
        /// Pause is subtracted in UpdateHeureJour, so Heure is recomputed before the PauseChanged
        /// subscribers run.
        /// </summary>
        private void OnPauseChanged(Decimal? oldValue, Decimal? newValue)
        {
            UpdateHeureJour();
            if (PauseChanged != null)
                PauseChanged(this);
        }

        /// <summary>
        /// Derives Heure from the time-of-day span minus the meal span, plus both adjustments,
        /// minus Pause, rounded to two decimals. Example: 08:00 to 16:30 gives 8.5, and a meal from
        /// 12:00 to 12:30 brings it to 8.0. Ajustement 0.25 then gives 8.25, and Pause 0.25 brings
        /// it back to 8.0.
        /// </summary>
        private void UpdateHeureJour()
        {
            // Reset first, so a row that loses its times falls back to the adjustments alone.
            Heure = 0;
            if (Debut != null && Fin != null)
            {
                // Only Hours and Minutes are used, so seconds are dropped. An end earlier in the
                // day than the start gives a negative span: 22:00 to 06:00 yields -16.
                var diff = ((DateTime)Fin).TimeOfDay.Subtract(((DateTime)Debut).TimeOfDay);
                Heure = diff.Hours + (float)((double)diff.Minutes / 60);
                float diffRepas = 0;
                // The meal span counts only when both meal times are set; a single meal time
                // counts as no meal.
                if (DebutRepas != null && FinRepas != null)
                {
                    var diffR = ((DateTime)FinRepas).TimeOfDay.Subtract(((DateTime)DebutRepas).TimeOfDay);
                    diffRepas = diffR.Hours + (float)((double)diffR.Minutes / 60);
                }
                Heure = Heure - diffRepas;
            }
            // Adjustments and Pause apply even when Debut or Fin is missing, so a row with no
            // times and Ajustement 1.5 gets Heure 1.5.
            if (Ajustement != null)
                Heure = Heure + (float)Ajustement;
            if (AjustementEmploye != null)
                Heure = Heure + (float)AjustementEmploye;
            if (Pause != null)
                Heure = Heure - (float)Pause;
            // The float goes through decimal and Extensions.Round with 2 digits and AwayFromZero.
            // For example, 08:00 to 15:40 gives 7 + 40/60, stored as 7.67.
            Heure = (float)Extensions.Round(Convert.ToDecimal(Heure), 2, SyvoRio.Helpers.MidpointRounding.AwayFromZero);

        }

        /// <summary>
        /// Type 1 rows of one horaire_base, with the base description, linked base code and
        /// description, and IntToInt11(-1) as column 45 for Periode. The INNER JOINs drop rows
        /// whose horaire_base or base is missing. viewModel is handed back to callback unchanged.
        /// </summary>
        public static void LoadHoraireBase(int id, object viewModel, Action<System.Collections.Generic.List<HoraireRow>, object> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @" ,b.description, BL.CODE, BL.DESCRIPTION, IntToInt11(-1) FROM " + HoraireRow.TableName +
                @" INNER JOIN HORAIRE_BASE HB ON HB.ID = T.HORAIRE_BASE_ID INNER JOIN BASE B ON B.ID = HB.BASE_ID  LEFT OUTER JOIN HORAIRE_BASE HBL ON HBL.ID = T.HORAIRE_BASE_LIE_ID LEFT OUTER JOIN BASE BL ON BL.ID = HBL.BASE_ID  WHERE t.horaire_base_id = " + id.ToSql() + " and t.type  = 1",
                Selector = LoadBase
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows, viewModel);
            }, rowLoader);
        }
        /// <summary>
        /// Type 1 rows of bc in the period current at date and in every later one. The subquery
        /// finds the latest date_debut not after date, and hp.date_debut &gt;= that value keeps
        /// that period onward. When no period starts on or before date, MAX gives NULL and no row
        /// matches. HP.ID becomes column 45.
        /// </summary>
        public static void LoadHoraireBase(int bc, DateTime date, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @" ,b.description, BL.CODE, BL.DESCRIPTION, HP.ID FROM " + HoraireRow.TableName +
                @" INNER JOIN HORAIRE_BASE HB ON HB.ID = T.HORAIRE_BASE_ID  INNER JOIN HORAIRE_PERIODE HP ON HP.ID = HB.HORAIRE_PERIODE_ID  INNER JOIN BASE B ON B.ID = HB.BASE_ID  LEFT OUTER JOIN HORAIRE_BASE HBL ON HBL.ID = T.HORAIRE_BASE_LIE_ID LEFT OUTER JOIN BASE BL ON BL.ID = HBL.BASE_ID  WHERE t.type  = 1 and hp.bc_id = " + bc.ToSql() + @" and hp.date_debut >= (SELECT MAX(DATE_DEBUT) FROM HORAIRE_PERIODE WHERE BC_ID = " + bc.ToSql() + @" AND DATE_DEBUT <= " + date.ToSql() + @")",
                Selector = LoadBase
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Reads columns 42 to 45; the HoraireBaseLie setters add the prefix and parentheses, and
        /// column 45 goes to Periode.
        /// </summary>
        private static void LoadBase(WebReader w, HoraireRow r)
        {
            r.HoraireBaseDesc = w.GetString(42, "");
            r.HoraireBaseLieCode = w.GetString(43, "");
            r.HoraireBaseLieDesc = w.GetString(44, "");
            r.Periode = w.GetInt32(45);
            r.IsAllDayEvent = true;
        }
        /// <summary>
        /// Rows linked to presenceFtId through presence_ft_horaire, with hc.code as column 42. The
        /// left join keeps rows that have no code.
        /// </summary>
        public static void LoadFTAsync(int presenceFtId, Action<System.Collections.Generic.List<HoraireRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireRow>()
            {
                Sql = @", hc.code FROM " + HoraireRow.TableName + string.Format(@" left outer join horairecode hc on t.horairecode_id = hc.id INNER JOIN presence_ft_horaire p on p.presence_ft_id = {0} and p.horaire_id = t.id ", presenceFtId),
                Selector = LoadFT
            };
            HoraireRow.LoadAsync(delegate(System.Collections.Generic.List<HoraireRow> rows)
            {
                callback(rows);
            }, rowLoader);
        }
        /// <summary>
        /// Replaces a NULL ApprouveCpe or Pause with 0 through their setters, which also recompute
        /// Heure when Pause changes. No subscribers can be attached yet to a row built inside
        /// LoadAsync. LoadAsync then clears IsDirty, so the zeros become the baseline and a later
        /// save writes 0 instead of NULL.
        /// </summary>
        private static void LoadFT(WebReader w, HoraireRow r)
        {
            r.ApprouveCpe = r.ApprouveCpe ?? 0;
            r.Pause = r.Pause ?? 0;
            r.HoraireCode = w.GetString(42, "");
            r.UpdateHeureJour();
            
        }
        private void OnHorairecodeIdChanged(int? oldValue, int? newValue)
        {
            // Passes old and new ids straight from the HorairecodeId setter.
            if (HorairecodeIdChanged != null)
                HorairecodeIdChanged(this, oldValue, newValue);
        }
        /// <summary>
        /// EndTime follows StartTime by one day, so a start at midnight gives an end at midnight of
        /// the next day; clearing StartTime clears EndTime.
        /// </summary>
        private void OnStartTimeChanged(DateTime? oldValue, DateTime? newValue)
        {
            if (newValue != null)
                EndTime = ((DateTime)newValue).AddDays(1);
            else
                EndTime = default(DateTime?);
        }


        /// <summary>
        /// only for display purposes
        /// </summary>
        public string InstallationNom { get { return _current.InstallationNom; } set { if (_current.InstallationNom == value) return; _current.InstallationNom = value; OnNotify("InstallationNom"); } } 
        /// <summary>
        /// Display-only, like InstallationNom above: stored in _current, so CancelEdit restores it.
        /// It does not mark the row dirty, is not validated, and is never written by SaveAsync.
        /// </summary>
        public string FonctionDesc { get { return _current.FonctionDesc; } set { if (_current.FonctionDesc == value) return; _current.FonctionDesc = value; OnNotify("FonctionDesc"); } } 
        public string HorairecodeDesc { get { return _current.HorairecodeDesc; } set { if (_current.HorairecodeDesc == value) return; _current.HorairecodeDesc = value; OnNotify("HorairecodeDesc"); } } 
       
        
        public string StatutRemplacementDesc { get { return _current.StatutRemplacementDesc; } set { if (_current.StatutRemplacementDesc == value) return; _current.StatutRemplacementDesc = value; OnNotify("StatutRemplacementDesc"); } } 
        public int StatutRemplacement { get { return _current.StatutRemplacement; } set { if (_current.StatutRemplacement == value) return; _current.StatutRemplacement = value; OnNotify("StatutRemplacement"); } } 
        /// <summary>
        /// Written by UpdateHeureJour in this class and never saved; the notification fires only
        /// when the rounded total changes.
        /// </summary>
        public float Heure { get { return _current.Heure; } set { if (_current.Heure == value) return; _current.Heure = value; OnNotify("Heure"); } } 
        /// <summary>
        /// Loaders read it from the joined horairecode type, with -1 passed as the second argument
        /// of GetInt32.
        /// </summary>
        public int HoraireCodeType { get { return _current.HoraireCodeType; } set { if (_current.HoraireCodeType == value) return; _current.HoraireCodeType = value; OnNotify("HoraireCodeType"); } } 
        public int HoraireRemplIdCalc { get { return _current.HoraireRemplIdCalc; } set { if (_current.HoraireRemplIdCalc == value) return; _current.HoraireRemplIdCalc = value; OnNotify("HoraireRemplIdCalc"); } } 
        public string HoraireCodePrec { get { return _current.HoraireCodePrec; } set { if (_current.HoraireCodePrec == value) return; _current.HoraireCodePrec = value; OnNotify("HoraireCodePrec"); } } 
        public string HoraireCode { get { return _current.HoraireCode; } set { if (_current.HoraireCode == value) return; _current.HoraireCode = value; OnNotify("HoraireCode"); } } 
        public string DescHoraire { get { return _current.DescHoraire; } set { if (_current.DescHoraire == value) return; _current.DescHoraire = value; OnNotify("DescHoraire"); } } 
        public string DescHoraireRempl { get { return _current.DescHoraireRempl; } set { if (_current.DescHoraireRempl == value) return; _current.DescHoraireRempl = value; OnNotify("DescHoraireRempl"); } } 
        public string PrenomNom { get { return _current.PrenomNom; } set { if (_current.PrenomNom == value) return; _current.PrenomNom = value; OnNotify("PrenomNom"); } } 
        public string NomMF { get { return _current.NomMF; } set { if (_current.NomMF == value) return; _current.NomMF = value; OnNotify("NomMF"); } } 

        /// <summary>
        /// Filled by LoadBase from column 45.
        /// </summary>
        public int Periode { get { return _current.Periode; } set { if (_current.Periode == value) return; _current.Periode = value; OnNotify("Periode"); } } 
        public string HoraireBaseDesc { get { return _current.HoraireBaseDesc; } set { if (_current.HoraireBaseDesc == value) return; _current.HoraireBaseDesc = value; OnNotify("HoraireBaseDesc"); } } 
        /// <summary>
        /// A non-empty value is stored as ApplicationStrings.HoraireLie, ': ' and the text. Reading
        /// the value back and assigning it again adds a second prefix, since the stored text no
        /// longer equals the raw input.
        /// </summary>
        public string HoraireBaseLieDesc { get { return _current.HoraireBaseLieDesc; } set { if (_current.HoraireBaseLieDesc == value) return; 
            _current.HoraireBaseLieDesc = value;
            if (_current.HoraireBaseLieDesc != "")
                _current.HoraireBaseLieDesc = ApplicationStrings.HoraireLie + ": " + _current.HoraireBaseLieDesc;
            OnNotify("HoraireBaseLieDesc"); }
        } 
        /// <summary>
        /// A code A is stored as (A), and an empty value stays empty. Assigning the read-back (A)
        /// again gives ((A)).
        /// </summary>
        public string HoraireBaseLieCode { get { return _current.HoraireBaseLieCode; } set { if (_current.HoraireBaseLieCode == value) return;
            _current.HoraireBaseLieCode = value;
            if (_current.HoraireBaseLieCode != "")
                _current.HoraireBaseLieCode = "(" +_current.HoraireBaseLieCode + ")";
            OnNotify("HoraireBaseLieCode");
        } } 

            /// <summary>
            /// Both times give start, ApplicationStrings.To, end, then Heure with two decimals.
            /// Neither gives an empty string, and a single time gives just that time after a fixed
            /// label. ToShortTimeString follows the current culture. OnDebutChanged and
            /// OnFinChanged notify this name.
            /// </summary>
            public string HoraireDesc 
            {
                get
                {
                    if (_current.Debut != null && _current.Fin != null)
                        return ((DateTime)_current.Debut).ToShortTimeString() + " " + ApplicationStrings.To + " " + ((DateTime)_current.Fin).ToShortTimeString() + "  Heures : " + Heure.ToString("0.00");
                    else if (_current.Debut == null && _current.Fin == null)
                        return "";
                    else if (_current.Debut != null)
                        return "Début : " + ((DateTime)_current.Debut).ToShortTimeString();
                    else
                        return "Fin : " + ((DateTime)_current.Fin).ToShortTimeString();
                }
            }
            /// <summary>
            /// Same four cases as HoraireDesc for the meal times, without an hours figure; notified
            /// by the meal-time hooks.
            /// </summary>
            public string RepasDesc
            {
                get
                {
                    if (_current.DebutRepas != null && _current.FinRepas != null)
                        return "Pause : " + ((DateTime)_current.DebutRepas).ToShortTimeString() + " " + ApplicationStrings.To + " " + ((DateTime)_current.FinRepas).ToShortTimeString() ;
                    else if (_current.DebutRepas == null && _current.FinRepas == null)
                        return "";
                    else if (_current.DebutRepas != null)
                        return "Début pause : " + ((DateTime)_current.DebutRepas).ToShortTimeString();
                    else
                        return "Fin pause : " + ((DateTime)_current.FinRepas).ToShortTimeString();
                }
            }

        /// <summary>
        /// Holds every column in SelectClause order, followed by display-only fields. Since it is a
        /// struct, assignments between _current, _original, _backup and the saved local in
        /// SaveAsync copy all fields.
        /// </summary>
        private struct HoraireRecord
        {
            public decimal? Ajustement;
            public decimal? AjustementEmploye;
            public int? ApprouveCpe;
            public int? ApprouveEmploye;
            public int? BcId;
            public DateTime? Debut;
            public DateTime? DebutReel;
            public DateTime? DebutRepas;
            public string Description;
            public DateTime? EndTime;
            public DateTime? Fin;
            public DateTime? FinReel;
            public DateTime? FinRepas;
            public int? FonctionId;
            public bool? Frais1Cpe;
            public bool? Frais1Employe;
            public int? HorairecodeExcId;
            public int? HorairecodeId;
            public int? HorairecodePrecId;
            public int? HoraireBaseId;
            public int? HoraireBaseLieId;
            public int? HoraireEmployeId;
            public int? HoraireEmployeRemplId;
            public int? HoraireId;
            public int? HorairePeriodeId;
            public int? HoraireRemplId;
            public int? HoraireTacheId;
            /// <summary>
            /// The only non-nullable column; LoadAsync reads it without a NULL check.
            /// </summary>
            public int Id;
            public int? InstallationId;
            public string MfId;
            public int? Mod;
            public string NoteCpe;
            public string NoteEmploye;
            public decimal? Pause;
            public decimal? PauseReel;
            public DateTime? PauseReelTime;
            public string PersonneId;
            public int? RemplacementId;
            public int? ServiceId;
            public DateTime? StartTime;
            public int? StatutHoraire;
            public int? Type;
            /// <summary>
            /// Fields from here on are not table columns: selectors and UpdateHeureJour fill them,
            /// and no SQL here writes them.
            /// </summary>
            public string NomMF;
            public string HoraireBaseDesc;
            public string HoraireBaseLieDesc;
            public string HoraireBaseLieCode;
            public int Periode;
            public string DescHoraire;
            public string DescHoraireRempl;
            public string PrenomNom;
            public string HoraireCodePrec;
            public string HoraireCode;
            public int HoraireRemplIdCalc;
            public int HoraireCodeType;
            public float Heure;
            public int StatutRemplacement;
            public string StatutRemplacementDesc;
            public string InstallationNom;
            public string FonctionDesc;
            public string HorairecodeDesc;
        }
    }
}
