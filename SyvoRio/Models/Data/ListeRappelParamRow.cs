/*
 * Maps rows of the liste_rappel_param table to an editable, change-notifying object. LoadAsync
 * builds a SELECT over 39 columns, reads each result row by ordinal into a private record struct
 * and posts the list to the UI dispatcher. SaveAsync sends an INSERT or a full-column UPDATE, and
 * DeleteAsync sends a DELETE, each through a WebCommand callback. Property setters write into the
 * _current record, mark the row dirty, clear that property's errors and raise a notification.
 * Because the record is a struct, the copies kept in _original and _backup are independent
 * snapshots: _original holds the last database state and keys the UPDATE, and _backup holds the
 * state at BeginEdit for CancelEdit. IsProcessing allows one save or delete at a time per row, and
 * RowState decides between INSERT and UPDATE and stops saves after a delete.
 */
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Collections.Generic;


namespace SyvoRio.Models.Data {
    // ==========================================================================
    //  ListeRappelParamRow
    // ==========================================================================
    public class ListeRappelParamRow : Row, IEditableObject {
        // ==========================================================================
        //  SQL SelectClause
        // ==========================================================================
		public const int FieldCount = 39;
        /// <summary>
        /// Lists all 39 columns, matching FieldCount, in the order LoadAsync reads them by ordinal:
        /// bc_id is ordinal 0, id is 19 and synchro_secourisme is 38. Each name is prefixed with
        /// the alias t declared in TableName, so this clause only works with a FROM that uses that
        /// alias. Adding or moving a column means changing FieldCount, the reader ordinals, the
        /// INSERT and UPDATE column lists and the record struct together.
        /// </summary>
        public const string SelectClause = "SELECT t." + 
            "bc_id" + ",t." + 
            "compteur_employe" + ",t." + 
            "connect_link" + ",t." + 
            "date_debut_cycle_paie" + ",t." + 
            "debut_rotation_heure" + ",t." + 
            "debut_rotation_horaire" + ",t." + 
            "document_logo_id" + ",t." + 
            "doc_delay_after" + ",t." + 
            "doc_delay_before" + ",t." + 
            "fin_rotation_heure" + ",t." + 
            "from_adr" + ",t." + 
            "ft_import_horaire" + ",t." + 
            "heure_semaine" + ",t." + 
            "horairecode_absence_id" + ",t." + 
            "horairecode_debut_lt" + ",t." + 
            "horairecode_default_id" + ",t." + 
            "horairecode_groupe_id" + ",t." + 
            "horairecode_presence_id" + ",t." + 
            "horairecode_rempl_avantage" + ",t." + 
            "id" + ",t." + 
            "interval_rotation_heure" + ",t." + 
            "max_demi_journee" + ",t." + 
            "min_demi_journee" + ",t." + 
            "mode_assurance" + ",t." + 
            "montant_ass_membre" + ",t." + 
            "montant_ass_nonmembre" + ",t." + 
            "new_reglement" + ",t." + 
            "no_cie" + ",t." + 
            "pay_week" + ",t." + 
            "presence_delai" + ",t." + 
            "round_heure" + ",t." + 
            "round_heure_end" + ",t." + 
            "round_up_limit" + ",t." + 
            "round_up_limit_end" + ",t." + 
            "semaine" + ",t." + 
            "synchro_allergie" + ",t." + 
            "synchro_contact" + ",t." + 
            "synchro_empechement" + ",t." + 
            "synchro_secourisme"
;
        /// <summary>
        /// Boxed copy of the record taken at BeginEdit; null means no edit is open. It is typed
        /// object, so CancelEdit must unbox it back to the record type.
        /// </summary>
        private object _backup;
        /// <summary>
        /// Dirty flag as it stood when BeginEdit took the snapshot.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Live values that every property getter and setter reads and writes and that SaveAsync
        /// sends; loaded rows get them from the reader, and new rows start with the struct
        /// defaults.
        /// </summary>
        private ListeRappelParamRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private ListeRappelParamRecord _original;

        /// <summary>
        /// TableName carries the alias t for the SELECT built by LoadAsync and the bc_id overload,
        /// while RealTableName has no alias and is used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "liste_rappel_param t";
        public static string RealTableName = "liste_rappel_param";

        // ==========================================================================
        //  Constructor
        // ==========================================================================
        public ListeRappelParamRow() {
            // Runs the checks on the default record, whose string fields are null, so no length
            // error is added here; LoadAsync validates again after filling the row.
            Validate();
        }

        // ==========================================================================
        //  IEditableObject
        // ==========================================================================
        public void BeginEdit() {
            // Assigning the record struct to the object field below boxes a copy, so later setter
            // calls change _current only and leave the snapshot as it was.
            if (_backup != null) return;
            // A second call keeps the first snapshot, so CancelEdit rolls back to the first call.
            _backup = _current;
            // Example: a clean row that is edited and then cancelled ends clean, while a row
            // already dirty before BeginEdit stays dirty after CancelEdit.
            _backupIsDirty = IsDirty;
            // Called only when a new snapshot is taken; the override in this class is empty.
            OnBeginEdit();
        }

        public void CancelEdit() {
            // Without an open edit this does nothing, so a cancel after EndEdit leaves the
            // committed edits in place.
            if (_backup == null) return;
            // Unboxing copies the snapshot back, and clearing _backup closes the edit so the next
            // BeginEdit takes a fresh snapshot. _original is not touched, so the next UPDATE still
            // matches on the id the row was loaded or saved with.
            _current = (ListeRappelParamRecord)_backup;
            _backup = null;
            // The row gets back the dirty state it had before BeginEdit.
            IsDirty = _backupIsDirty;
            // Setters may have added length errors for values that are now gone, so the checks run
            // again on the restored values.
            Validate();
            // One notification without a property name follows the restore, not one per field,
            // because any of the 39 values may have changed.
            OnNotify("");
        }

        // ==========================================================================
        //  Row Methods
        // ==========================================================================
        public void DeleteAsync(Action callback) {
            // A row already saving or deleting returns at once without calling the callback, so a
            // caller waiting on it gets no signal.
            if (IsProcessing) return;
            IsProcessing = true;
            
            // The DELETE matches on the current Id value, while UPDATE in SaveAsync matches on
            // _original.Id; the two differ only while an Id change is unsaved.
            var webCommand = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            webCommand.ExecuteNonQuery(result => {
                // The row state, dirty flag and processing flag are updated only after ReadResult
                // returns. If ReadResult throws, only IsProcessing is cleared, so later saves and
                // deletes still run.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted makes a later SaveAsync call back without sending SQL.
                RowState = RowState.Deleted;
                IsProcessing = false;
                // Later setter calls can make the row dirty again, and it is then the Deleted
                // state that stops SaveAsync.
                IsDirty = false;
                // The callback runs only after a successful delete; on failure the exception is
                // rethrown from the WebCommand handler instead.
                if (callback != null) callback();
            });
        }

        public void EndEdit() {
            // Only the snapshot is dropped: the edited values and the dirty flag stay, and nothing
            // reaches the database until SaveAsync runs.
            _backup = null;
        }

        protected override void OnBeginEdit() {
        }

        private void OnRowChanged() {
            // Raises RowChanged with this row only when at least one handler is attached, so no
            // null delegate is invoked.
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// Static loader shared by the bc_id overload. Without a RowLoader it selects all columns
        /// from the whole table; a RowLoader can replace the column list, add DISTINCT, replace the
        /// FROM part and run a Selector on each row.
        /// </summary>
        public static void LoadAsync(Action<List<ListeRappelParamRow>> callback, RowLoader<ListeRappelParamRow> rowLoader = null) {
            // A loader Select replaces the default column list unless it is the empty string.
            // Since rows are read by ordinal, a custom Select must keep the same 39 columns, in
            // the same order, as its first columns.
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // String.Replace changes every occurrence of the uppercase word, so a custom Select
            // holding a subquery gets DISTINCT in each SELECT. Example: with Distinct true the
            // default clause becomes SELECT DISTINCT t.bc_id,... and so on.
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader Sql replaces the whole FROM part, so it must begin with its own FROM clause
            // and use the alias t, as the bc_id overload does; with no loader or an empty Sql the
            // text ends with FROM liste_rappel_param t.
            string text = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // This command sets IsSynchronizedWithDispatcher to false, and the finished list is
            // handed to the caller through Dispatcher.BeginInvoke at the end of the handler.
            var webCommand = new WebCommand { CommandText = text, IsSynchronizedWithDispatcher = false };
            webCommand.ExecuteReader(result => {
                var list = new List<ListeRappelParamRow>();
                // ReadResult runs outside the try, so if it throws there is no reader to dispose
                // and the caller's callback is not posted.
                var reader = result.ReadResult();
                try {
                    // Taken once per load; null when there is no loader or the loader has no
                    // selector.
                    Action<WebReader, ListeRappelParamRow> selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        // Loaded rows are marked Inserted, meaning they already exist, so
                        // SaveAsync sends UPDATE for them rather than INSERT. The constructor's
                        // Validate runs before this initializer, on an empty record.
                        var row = new ListeRappelParamRow { RowState = RowState.Inserted };
                        var record = new ListeRappelParamRecord();
                            // Each field is read by its ordinal in SelectClause; nullable columns
                            // are tested with IsDbNull first and become null, so a NULL bc_id at
                            // ordinal 0 leaves BcId null.
                            record.BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0);
                            record.CompteurEmploye = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1);
                            record.ConnectLink = reader.IsDbNull(2) ? null : reader.GetString(2);
                            record.DateDebutCyclePaie = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3);
                            record.DebutRotationHeure = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4);
                            record.DebutRotationHoraire = reader.IsDbNull(5) ? (DateTime?)null : reader.GetDateTime(5);
                            record.DocumentLogoId = reader.IsDbNull(6) ? null : reader.GetString(6);
                            // doc_delay_after, doc_delay_before, id, max_demi_journee and
                            // min_demi_journee (ordinals 7, 8, 19, 21 and 22) are read without an
                            // IsDbNull test, matching the non-nullable fields of the record.
                            record.DocDelayAfter = reader.GetInt32(7);
                            record.DocDelayBefore = reader.GetInt32(8);
                            record.FinRotationHeure = reader.IsDbNull(9) ? (DateTime?)null : reader.GetDateTime(9);
                            record.FromAdr = reader.IsDbNull(10) ? null : reader.GetString(10);
                            record.FtImportHoraire = reader.IsDbNull(11) ? (bool?)null : reader.GetBoolean(11);
                            record.HeureSemaine = reader.IsDbNull(12) ? (float?)null : reader.GetFloat(12);
                            record.HorairecodeAbsenceId = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13);
                            record.HorairecodeDebutLt = reader.IsDbNull(14) ? (int?)null : reader.GetInt32(14);
                            record.HorairecodeDefaultId = reader.IsDbNull(15) ? (int?)null : reader.GetInt32(15);
                            record.HorairecodeGroupeId = reader.IsDbNull(16) ? (int?)null : reader.GetInt32(16);
                            record.HorairecodePresenceId = reader.IsDbNull(17) ? (int?)null : reader.GetInt32(17);
                            record.HorairecodeRemplAvantage = reader.IsDbNull(18) ? (int?)null : reader.GetInt32(18);
                            record.Id = reader.GetInt32(19);
                            record.IntervalRotationHeure = reader.IsDbNull(20) ? (DateTime?)null : reader.GetDateTime(20);
                            record.MaxDemiJournee = reader.GetDateTime(21);
                            record.MinDemiJournee = reader.GetDateTime(22);
                            record.ModeAssurance = reader.IsDbNull(23) ? (int?)null : reader.GetInt32(23);
                            record.MontantAssMembre = reader.IsDbNull(24) ? (decimal?)null : reader.GetDecimal(24);
                            record.MontantAssNonmembre = reader.IsDbNull(25) ? (decimal?)null : reader.GetDecimal(25);
                            record.NewReglement = reader.IsDbNull(26) ? (bool?)null : reader.GetBoolean(26);
                            record.NoCie = reader.IsDbNull(27) ? null : reader.GetString(27);
                            record.PayWeek = reader.IsDbNull(28) ? (int?)null : reader.GetInt32(28);
                            record.PresenceDelai = reader.IsDbNull(29) ? (DateTime?)null : reader.GetDateTime(29);
                            record.RoundHeure = reader.IsDbNull(30) ? (int?)null : reader.GetInt32(30);
                            record.RoundHeureEnd = reader.IsDbNull(31) ? (int?)null : reader.GetInt32(31);
                            record.RoundUpLimit = reader.IsDbNull(32) ? (int?)null : reader.GetInt32(32);
                            record.RoundUpLimitEnd = reader.IsDbNull(33) ? (int?)null : reader.GetInt32(33);
                            record.Semaine = reader.IsDbNull(34) ? (int?)null : reader.GetInt32(34);
                            record.SynchroAllergie = reader.IsDbNull(35) ? (int?)null : reader.GetInt32(35);
                            record.SynchroContact = reader.IsDbNull(36) ? (int?)null : reader.GetInt32(36);
                            record.SynchroEmpechement = reader.IsDbNull(37) ? (int?)null : reader.GetInt32(37);
                            record.SynchroSecourisme = reader.IsDbNull(38) ? (int?)null : reader.GetInt32(38);
                        // The record is assigned straight to the field, bypassing the setters, so
                        // no dirty marks or notifications are raised while loading.
                        row._current = record;
                        // The selector runs after all 39 columns are stored, so it can read
                        // further columns of a custom Select or set properties. Because IsDirty is
                        // cleared and _original copied after it, its changes count as the loaded
                        // state rather than as pending edits.
                        if (selector != null) selector(reader, row);
                        // Loaded strings longer than their limits get errors here; for example, a
                        // 25-character no_cie adds an error citing 20.
                        row.Validate();
                        // Setter calls made by the selector set the flag, so it is cleared here so
                        // that every loaded row starts clean and SaveAsync skips it until edited.
                        row.IsDirty = false;
                        // This struct copy becomes the baseline whose Id keys the WHERE clause of
                        // the next UPDATE.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally {
                    // The reader is disposed even when Read or a Get call throws; the exception
                    // then leaves the handler and no list is posted.
                    if (reader != null) reader.Dispose();
                }
                // The list is posted even when no row matched, so callers receive an empty list
                // rather than no call; the bc_id overload depends on this to create a missing row.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Chooses among doing nothing, INSERT and UPDATE from IsProcessing, IsDirty and RowState,
        /// checked in that order. The callback runs after the server answers, or at once when there
        /// is nothing to send.
        /// </summary>
        public void SaveAsync(Action callback) {
            // A busy row returns without calling back, unlike the clean and deleted cases below,
            // which call back at once.
            if (IsProcessing) return;
            // A clean row calls back immediately without SQL, so a save right after loading or
            // after a successful save costs no round trip.
            if (!IsDirty) {
                if (callback != null) callback();
                return;
            }
            // Example: after DeleteAsync a setter marks the row dirty again; the save then stops
            // here and calls back without SQL.
            if (RowState == RowState.Deleted) {
                if (callback != null) callback();
                return;
            }

            // Set before the command is sent; both completion handlers below clear it on success
            // and, through their catch, on failure.
            IsProcessing = true;
            var webCommand = new WebCommand();
            // Only a Detached row is inserted; any other state, including Inserted for rows that
            // were loaded or already saved, takes the UPDATE branch.
            if (RowState == RowState.Detached) {
                // All 39 columns are written, id included, with each value turned into SQL text by
                // ToSql in the same order as the column list. The trailing SELECT LAST_INSERT_ID()
                // runs in the same command, so ExecuteScalar returns the key the server reports
                // for this insert.
                webCommand.CommandText = "INSERT INTO " + RealTableName + " " +
                    "(" +
                    "`bc_id`" + ",`compteur_employe`" + ",`connect_link`" + ",`date_debut_cycle_paie`" + ",`debut_rotation_heure`" + ",`debut_rotation_horaire`" + ",`document_logo_id`" + ",`doc_delay_after`" + ",`doc_delay_before`" + ",`fin_rotation_heure`" + ",`from_adr`" + ",`ft_import_horaire`" + ",`heure_semaine`" + ",`horairecode_absence_id`" + ",`horairecode_debut_lt`" + ",`horairecode_default_id`" + ",`horairecode_groupe_id`" + ",`horairecode_presence_id`" + ",`horairecode_rempl_avantage`" + ",`id`" + ",`interval_rotation_heure`" + ",`max_demi_journee`" + ",`min_demi_journee`" + ",`mode_assurance`" + ",`montant_ass_membre`" + ",`montant_ass_nonmembre`" + ",`new_reglement`" + ",`no_cie`" + ",`pay_week`" + ",`presence_delai`" + ",`round_heure`" + ",`round_heure_end`" + ",`round_up_limit`" + ",`round_up_limit_end`" + ",`semaine`" + ",`synchro_allergie`" + ",`synchro_contact`" + ",`synchro_empechement`" + ",`synchro_secourisme`" +") " +
                    "VALUES (" +
                    _current.BcId.ToSql() + "," +
                    _current.CompteurEmploye.ToSql() + "," +
                    _current.ConnectLink.ToSql() + "," +
                    _current.DateDebutCyclePaie.ToSql() + "," +
                    _current.DebutRotationHeure.ToSql() + "," +
                    _current.DebutRotationHoraire.ToSql() + "," +
                    _current.DocumentLogoId.ToSql() + "," +
                    _current.DocDelayAfter.ToSql() + "," +
                    _current.DocDelayBefore.ToSql() + "," +
                    _current.FinRotationHeure.ToSql() + "," +
                    _current.FromAdr.ToSql() + "," +
                    _current.FtImportHoraire.ToSql() + "," +
                    _current.HeureSemaine.ToSql() + "," +
                    _current.HorairecodeAbsenceId.ToSql() + "," +
                    _current.HorairecodeDebutLt.ToSql() + "," +
                    _current.HorairecodeDefaultId.ToSql() + "," +
                    _current.HorairecodeGroupeId.ToSql() + "," +
                    _current.HorairecodePresenceId.ToSql() + "," +
                    _current.HorairecodeRemplAvantage.ToSql() + "," +
                    _current.Id.ToSql() + "," +
                    _current.IntervalRotationHeure.ToSql() + "," +
                    _current.MaxDemiJournee.ToSql() + "," +
                    _current.MinDemiJournee.ToSql() + "," +
                    _current.ModeAssurance.ToSql() + "," +
                    _current.MontantAssMembre.ToSql() + "," +
                    _current.MontantAssNonmembre.ToSql() + "," +
                    _current.NewReglement.ToSql() + "," +
                    _current.NoCie.ToSql() + "," +
                    _current.PayWeek.ToSql() + "," +
                    _current.PresenceDelai.ToSql() + "," +
                    _current.RoundHeure.ToSql() + "," +
                    _current.RoundHeureEnd.ToSql() + "," +
                    _current.RoundUpLimit.ToSql() + "," +
                    _current.RoundUpLimitEnd.ToSql() + "," +
                    _current.Semaine.ToSql() + "," +
                    _current.SynchroAllergie.ToSql() + "," +
                    _current.SynchroContact.ToSql() + "," +
                    _current.SynchroEmpechement.ToSql() + "," +
                    _current.SynchroSecourisme.ToSql() +
                    ");SELECT LAST_INSERT_ID();";
                // On failure the row stays Detached and dirty, so the next SaveAsync attempts the
                // INSERT again.
                webCommand.ExecuteScalar(result => {
                    // Id is set through its property before _original is copied, so _original
                    // carries the returned key and the next UPDATE matches it. Example: a new row
                    // holds Id 0; if the scalar converts to 17, Id becomes 17 and so does
                    // _original.Id. The setter marks the row dirty, which is cleared a few lines
                    // below.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    // From here on the row counts as existing, so later saves take the UPDATE
                    // branch.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else {
                // Every column is rewritten, not only changed ones. The WHERE clause matches on
                // the Id that the row was loaded or last saved with, even after the Id property
                // changed.
                webCommand.CommandText = "UPDATE " + RealTableName + " SET " +
                    "`bc_id`=" + _current.BcId.ToSql() + "," +
                    "`compteur_employe`=" + _current.CompteurEmploye.ToSql() + "," +
                    "`connect_link`=" + _current.ConnectLink.ToSql() + "," +
                    "`date_debut_cycle_paie`=" + _current.DateDebutCyclePaie.ToSql() + "," +
                    "`debut_rotation_heure`=" + _current.DebutRotationHeure.ToSql() + "," +
                    "`debut_rotation_horaire`=" + _current.DebutRotationHoraire.ToSql() + "," +
                    "`document_logo_id`=" + _current.DocumentLogoId.ToSql() + "," +
                    "`doc_delay_after`=" + _current.DocDelayAfter.ToSql() + "," +
                    "`doc_delay_before`=" + _current.DocDelayBefore.ToSql() + "," +
                    "`fin_rotation_heure`=" + _current.FinRotationHeure.ToSql() + "," +
                    "`from_adr`=" + _current.FromAdr.ToSql() + "," +
                    "`ft_import_horaire`=" + _current.FtImportHoraire.ToSql() + "," +
                    "`heure_semaine`=" + _current.HeureSemaine.ToSql() + "," +
                    "`horairecode_absence_id`=" + _current.HorairecodeAbsenceId.ToSql() + "," +
                    "`horairecode_debut_lt`=" + _current.HorairecodeDebutLt.ToSql() + "," +
                    "`horairecode_default_id`=" + _current.HorairecodeDefaultId.ToSql() + "," +
                    "`horairecode_groupe_id`=" + _current.HorairecodeGroupeId.ToSql() + "," +
                    "`horairecode_presence_id`=" + _current.HorairecodePresenceId.ToSql() + "," +
                    "`horairecode_rempl_avantage`=" + _current.HorairecodeRemplAvantage.ToSql() + "," +
                    "`id`=" + _current.Id.ToSql() + "," +
                    "`interval_rotation_heure`=" + _current.IntervalRotationHeure.ToSql() + "," +
                    "`max_demi_journee`=" + _current.MaxDemiJournee.ToSql() + "," +
                    "`min_demi_journee`=" + _current.MinDemiJournee.ToSql() + "," +
                    "`mode_assurance`=" + _current.ModeAssurance.ToSql() + "," +
                    "`montant_ass_membre`=" + _current.MontantAssMembre.ToSql() + "," +
                    "`montant_ass_nonmembre`=" + _current.MontantAssNonmembre.ToSql() + "," +
                    "`new_reglement`=" + _current.NewReglement.ToSql() + "," +
                    "`no_cie`=" + _current.NoCie.ToSql() + "," +
                    "`pay_week`=" + _current.PayWeek.ToSql() + "," +
                    "`presence_delai`=" + _current.PresenceDelai.ToSql() + "," +
                    "`round_heure`=" + _current.RoundHeure.ToSql() + "," +
                    "`round_heure_end`=" + _current.RoundHeureEnd.ToSql() + "," +
                    "`round_up_limit`=" + _current.RoundUpLimit.ToSql() + "," +
                    "`round_up_limit_end`=" + _current.RoundUpLimitEnd.ToSql() + "," +
                    "`semaine`=" + _current.Semaine.ToSql() + "," +
                    "`synchro_allergie`=" + _current.SynchroAllergie.ToSql() + "," +
                    "`synchro_contact`=" + _current.SynchroContact.ToSql() + "," +
                    "`synchro_empechement`=" + _current.SynchroEmpechement.ToSql() + "," +
                    "`synchro_secourisme`=" + _current.SynchroSecourisme.ToSql() +
                    " WHERE `id` = " + _original.Id.ToSql();
                // Copying the struct fixes the values actually sent, so _original receives exactly
                // those even if properties change before the server answers.
                var saved = _current;
                webCommand.ExecuteNonQuery(result => {
                    // On failure _original, RowState and IsDirty stay as they were, so a retry
                    // sends the same kind of UPDATE against the old id.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// base.Validate runs first, then each string column is checked against its width; numeric
        /// and date columns get no checks here.
        /// </summary>
        public override void Validate() {
            base.Validate();
            // Math.Min(int.MaxValue, 255) is 255, so a ConnectLink of 256 characters gets an error
            // formatted with 255 and one of 255 passes. The same limits are repeated in the string
            // setters, so the two places have to stay equal.
            if (ConnectLink != null && ConnectLink.Length > Math.Min(int.MaxValue, 255)) AddError("ConnectLink", string.Format(ErrorResources.ContentToLong, 255));
            if (DocumentLogoId != null && DocumentLogoId.Length > Math.Min(int.MaxValue, 200)) AddError("DocumentLogoId", string.Format(ErrorResources.ContentToLong, 200));
            if (FromAdr != null && FromAdr.Length > Math.Min(int.MaxValue, 255)) AddError("FromAdr", string.Format(ErrorResources.ContentToLong, 255));
            // These errors are only recorded with AddError; SaveAsync does not look at them before
            // sending.
            if (NoCie != null && NoCie.Length > Math.Min(int.MaxValue, 20)) AddError("NoCie", string.Format(ErrorResources.ContentToLong, 20));
        }

        // ==========================================================================
        //  Properties
        // ==========================================================================
        [Display(AutoGenerateField = false)]
        public int? BcId {
            get { return _current.BcId; }
            // Each setter returns early when the value is unchanged, then stores it, marks the row
            // dirty, clears this property's errors and notifies by name. A value stored without
            // the dirty mark would be skipped by SaveAsync.
            set {
                // Nullable.Equals treats two nulls as equal and a null and a value as different,
                // so setting null on a null BcId changes nothing and leaves the row clean.
                if (Nullable.Equals(_current.BcId, value)) return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? CompteurEmploye {
            get { return _current.CompteurEmploye; }
            set {
                if (Nullable.Equals(_current.CompteurEmploye, value)) return;
                var oldValue = _current.CompteurEmploye;
                _current.CompteurEmploye = value;
                IsDirty = true;
                ClearErrors("CompteurEmploye");
                OnNotify("CompteurEmploye");
            }
        }

        [Display(AutoGenerateField = false)]
        public string ConnectLink {
            get { return _current.ConnectLink; }
            set {
                // Null and the empty string count as the same value here: with ConnectLink null,
                // assigning an empty string returns at once and the row stays clean, and the
                // reverse also holds.
                if ((_current.ConnectLink ?? "") == (value ?? "")) return;
                if ((_current.ConnectLink == "" ? null : _current.ConnectLink) == (value == "" ? null : value)) return;
                var oldValue = _current.ConnectLink;
                _current.ConnectLink = value;
                IsDirty = true;
                ClearErrors("ConnectLink");
                // Only this property's length rule is checked again, e.g. a 300-character link
                // adds an error citing 255; the value is stored and the row marked dirty either
                // way.
                if (ConnectLink != null && ConnectLink.Length > Math.Min(int.MaxValue, 255)) AddError("ConnectLink", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ConnectLink");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateDebutCyclePaie {
            get { return _current.DateDebutCyclePaie; }
            set {
                if (Nullable.Equals(_current.DateDebutCyclePaie, value)) return;
                var oldValue = _current.DateDebutCyclePaie;
                _current.DateDebutCyclePaie = value;
                IsDirty = true;
                ClearErrors("DateDebutCyclePaie");
                OnNotify("DateDebutCyclePaie");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DebutRotationHeure {
            get { return _current.DebutRotationHeure; }
            set {
                if (Nullable.Equals(_current.DebutRotationHeure, value)) return;
                var oldValue = _current.DebutRotationHeure;
                _current.DebutRotationHeure = value;
                IsDirty = true;
                ClearErrors("DebutRotationHeure");
                OnNotify("DebutRotationHeure");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DebutRotationHoraire {
            get { return _current.DebutRotationHoraire; }
            set {
                if (Nullable.Equals(_current.DebutRotationHoraire, value)) return;
                var oldValue = _current.DebutRotationHoraire;
                _current.DebutRotationHoraire = value;
                IsDirty = true;
                ClearErrors("DebutRotationHoraire");
                OnNotify("DebutRotationHoraire");
            }
        }

        [Display(AutoGenerateField = false)]
        public string DocumentLogoId {
            get { return _current.DocumentLogoId; }
            set {
                if ((_current.DocumentLogoId ?? "") == (value ?? "")) return;
                if ((_current.DocumentLogoId == "" ? null : _current.DocumentLogoId) == (value == "" ? null : value)) return;
                var oldValue = _current.DocumentLogoId;
                _current.DocumentLogoId = value;
                IsDirty = true;
                ClearErrors("DocumentLogoId");
                // The 200-character limit matches the one in Validate.
                if (DocumentLogoId != null && DocumentLogoId.Length > Math.Min(int.MaxValue, 200)) AddError("DocumentLogoId", string.Format(ErrorResources.ContentToLong, 200));
                OnNotify("DocumentLogoId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int DocDelayAfter {
            get { return _current.DocDelayAfter; }
            set {
                // A plain int compared with ==; loaded rows always carry a value here, and a new
                // row starts at 0.
                if (_current.DocDelayAfter == value) return;
                var oldValue = _current.DocDelayAfter;
                _current.DocDelayAfter = value;
                IsDirty = true;
                ClearErrors("DocDelayAfter");
                OnNotify("DocDelayAfter");
            }
        }

        [Display(AutoGenerateField = false)]
        public int DocDelayBefore {
            get { return _current.DocDelayBefore; }
            set {
                if (_current.DocDelayBefore == value) return;
                var oldValue = _current.DocDelayBefore;
                _current.DocDelayBefore = value;
                IsDirty = true;
                ClearErrors("DocDelayBefore");
                OnNotify("DocDelayBefore");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? FinRotationHeure {
            get { return _current.FinRotationHeure; }
            set {
                if (Nullable.Equals(_current.FinRotationHeure, value)) return;
                var oldValue = _current.FinRotationHeure;
                _current.FinRotationHeure = value;
                IsDirty = true;
                ClearErrors("FinRotationHeure");
                OnNotify("FinRotationHeure");
            }
        }

        [Display(AutoGenerateField = false)]
        public string FromAdr {
            get { return _current.FromAdr; }
            set {
                if ((_current.FromAdr ?? "") == (value ?? "")) return;
                if ((_current.FromAdr == "" ? null : _current.FromAdr) == (value == "" ? null : value)) return;
                var oldValue = _current.FromAdr;
                _current.FromAdr = value;
                IsDirty = true;
                ClearErrors("FromAdr");
                if (FromAdr != null && FromAdr.Length > Math.Min(int.MaxValue, 255)) AddError("FromAdr", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("FromAdr");
            }
        }

        [Display(AutoGenerateField = false)]
        public bool? FtImportHoraire {
            get { return _current.FtImportHoraire; }
            set {
                if (Nullable.Equals(_current.FtImportHoraire, value)) return;
                var oldValue = _current.FtImportHoraire;
                _current.FtImportHoraire = value;
                IsDirty = true;
                ClearErrors("FtImportHoraire");
                OnNotify("FtImportHoraire");
            }
        }

        [Display(AutoGenerateField = false)]
        public float? HeureSemaine {
            get { return _current.HeureSemaine; }
            set {
                // float? values compare with the lifted ==: two nulls are equal, but NaN never
                // equals itself, so assigning float.NaN counts as a change every time.
                if (_current.HeureSemaine == value) return;
                var oldValue = _current.HeureSemaine;
                _current.HeureSemaine = value;
                IsDirty = true;
                ClearErrors("HeureSemaine");
                OnNotify("HeureSemaine");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodeAbsenceId {
            get { return _current.HorairecodeAbsenceId; }
            set {
                if (Nullable.Equals(_current.HorairecodeAbsenceId, value)) return;
                var oldValue = _current.HorairecodeAbsenceId;
                _current.HorairecodeAbsenceId = value;
                IsDirty = true;
                ClearErrors("HorairecodeAbsenceId");
                OnNotify("HorairecodeAbsenceId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodeDebutLt {
            get { return _current.HorairecodeDebutLt; }
            set {
                if (Nullable.Equals(_current.HorairecodeDebutLt, value)) return;
                var oldValue = _current.HorairecodeDebutLt;
                _current.HorairecodeDebutLt = value;
                IsDirty = true;
                ClearErrors("HorairecodeDebutLt");
                OnNotify("HorairecodeDebutLt");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodeDefaultId {
            get { return _current.HorairecodeDefaultId; }
            set {
                if (Nullable.Equals(_current.HorairecodeDefaultId, value)) return;
                var oldValue = _current.HorairecodeDefaultId;
                _current.HorairecodeDefaultId = value;
                IsDirty = true;
                ClearErrors("HorairecodeDefaultId");
                OnNotify("HorairecodeDefaultId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodeGroupeId {
            get { return _current.HorairecodeGroupeId; }
            set {
                if (Nullable.Equals(_current.HorairecodeGroupeId, value)) return;
                var oldValue = _current.HorairecodeGroupeId;
                _current.HorairecodeGroupeId = value;
                IsDirty = true;
                ClearErrors("HorairecodeGroupeId");
                OnNotify("HorairecodeGroupeId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodePresenceId {
            get { return _current.HorairecodePresenceId; }
            set {
                if (Nullable.Equals(_current.HorairecodePresenceId, value)) return;
                var oldValue = _current.HorairecodePresenceId;
                _current.HorairecodePresenceId = value;
                IsDirty = true;
                ClearErrors("HorairecodePresenceId");
                OnNotify("HorairecodePresenceId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodeRemplAvantage {
            get { return _current.HorairecodeRemplAvantage; }
            set {
                if (Nullable.Equals(_current.HorairecodeRemplAvantage, value)) return;
                var oldValue = _current.HorairecodeRemplAvantage;
                _current.HorairecodeRemplAvantage = value;
                IsDirty = true;
                ClearErrors("HorairecodeRemplAvantage");
                OnNotify("HorairecodeRemplAvantage");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id {
            get { return _current.Id; }
            set {
                // Changing Id marks the row dirty, and the next UPDATE then writes the new id
                // value to the row that was loaded.
                if (_current.Id == value) return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? IntervalRotationHeure {
            get { return _current.IntervalRotationHeure; }
            set {
                if (Nullable.Equals(_current.IntervalRotationHeure, value)) return;
                var oldValue = _current.IntervalRotationHeure;
                _current.IntervalRotationHeure = value;
                IsDirty = true;
                ClearErrors("IntervalRotationHeure");
                OnNotify("IntervalRotationHeure");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime MaxDemiJournee {
            get { return _current.MaxDemiJournee; }
            set {
                // DateTime equality compares ticks only, so a value with the same ticks but a
                // different Kind is treated as unchanged and not stored.
                if (_current.MaxDemiJournee == value) return;
                var oldValue = _current.MaxDemiJournee;
                _current.MaxDemiJournee = value;
                IsDirty = true;
                ClearErrors("MaxDemiJournee");
                OnNotify("MaxDemiJournee");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime MinDemiJournee {
            get { return _current.MinDemiJournee; }
            set {
                if (_current.MinDemiJournee == value) return;
                var oldValue = _current.MinDemiJournee;
                _current.MinDemiJournee = value;
                IsDirty = true;
                ClearErrors("MinDemiJournee");
                OnNotify("MinDemiJournee");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? ModeAssurance {
            get { return _current.ModeAssurance; }
            set {
                if (Nullable.Equals(_current.ModeAssurance, value)) return;
                var oldValue = _current.ModeAssurance;
                _current.ModeAssurance = value;
                IsDirty = true;
                ClearErrors("ModeAssurance");
                OnNotify("ModeAssurance");
            }
        }

        [Display(AutoGenerateField = false)]
        public decimal? MontantAssMembre {
            get { return _current.MontantAssMembre; }
            set {
                // decimal equality ignores scale: with 1.0 stored, assigning 1.00 returns here and
                // the stored value keeps its old scale.
                if (Nullable.Equals(_current.MontantAssMembre, value)) return;
                var oldValue = _current.MontantAssMembre;
                _current.MontantAssMembre = value;
                IsDirty = true;
                ClearErrors("MontantAssMembre");
                OnNotify("MontantAssMembre");
            }
        }

        [Display(AutoGenerateField = false)]
        public decimal? MontantAssNonmembre {
            get { return _current.MontantAssNonmembre; }
            set {
                if (Nullable.Equals(_current.MontantAssNonmembre, value)) return;
                var oldValue = _current.MontantAssNonmembre;
                _current.MontantAssNonmembre = value;
                IsDirty = true;
                ClearErrors("MontantAssNonmembre");
                OnNotify("MontantAssNonmembre");
            }
        }

        [Display(AutoGenerateField = false)]
        public bool? NewReglement {
            get { return _current.NewReglement; }
            set {
                if (Nullable.Equals(_current.NewReglement, value)) return;
                var oldValue = _current.NewReglement;
                _current.NewReglement = value;
                IsDirty = true;
                ClearErrors("NewReglement");
                OnNotify("NewReglement");
            }
        }

        [Display(AutoGenerateField = false)]
        public string NoCie {
            get { return _current.NoCie; }
            set {
                if ((_current.NoCie ?? "") == (value ?? "")) return;
                if ((_current.NoCie == "" ? null : _current.NoCie) == (value == "" ? null : value)) return;
                var oldValue = _current.NoCie;
                _current.NoCie = value;
                IsDirty = true;
                ClearErrors("NoCie");
                // A company number of 21 characters gets an error citing 20; the limit matches
                // Validate.
                if (NoCie != null && NoCie.Length > Math.Min(int.MaxValue, 20)) AddError("NoCie", string.Format(ErrorResources.ContentToLong, 20));
                OnNotify("NoCie");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? PayWeek {
            get { return _current.PayWeek; }
            set {
                if (Nullable.Equals(_current.PayWeek, value)) return;
                var oldValue = _current.PayWeek;
                _current.PayWeek = value;
                IsDirty = true;
                ClearErrors("PayWeek");
                OnNotify("PayWeek");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? PresenceDelai {
            get { return _current.PresenceDelai; }
            set {
                if (Nullable.Equals(_current.PresenceDelai, value)) return;
                var oldValue = _current.PresenceDelai;
                _current.PresenceDelai = value;
                IsDirty = true;
                ClearErrors("PresenceDelai");
                OnNotify("PresenceDelai");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? RoundHeure {
            get { return _current.RoundHeure; }
            set {
                if (Nullable.Equals(_current.RoundHeure, value)) return;
                var oldValue = _current.RoundHeure;
                _current.RoundHeure = value;
                IsDirty = true;
                ClearErrors("RoundHeure");
                OnNotify("RoundHeure");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? RoundHeureEnd {
            get { return _current.RoundHeureEnd; }
            set {
                if (Nullable.Equals(_current.RoundHeureEnd, value)) return;
                var oldValue = _current.RoundHeureEnd;
                _current.RoundHeureEnd = value;
                IsDirty = true;
                ClearErrors("RoundHeureEnd");
                OnNotify("RoundHeureEnd");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? RoundUpLimit {
            get { return _current.RoundUpLimit; }
            set {
                if (Nullable.Equals(_current.RoundUpLimit, value)) return;
                var oldValue = _current.RoundUpLimit;
                _current.RoundUpLimit = value;
                IsDirty = true;
                ClearErrors("RoundUpLimit");
                OnNotify("RoundUpLimit");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? RoundUpLimitEnd {
            get { return _current.RoundUpLimitEnd; }
            set {
                if (Nullable.Equals(_current.RoundUpLimitEnd, value)) return;
                var oldValue = _current.RoundUpLimitEnd;
                _current.RoundUpLimitEnd = value;
                IsDirty = true;
                ClearErrors("RoundUpLimitEnd");
                OnNotify("RoundUpLimitEnd");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? Semaine {
            get { return _current.Semaine; }
            set {
                if (Nullable.Equals(_current.Semaine, value)) return;
                var oldValue = _current.Semaine;
                _current.Semaine = value;
                IsDirty = true;
                ClearErrors("Semaine");
                OnNotify("Semaine");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? SynchroAllergie {
            get { return _current.SynchroAllergie; }
            set {
                if (Nullable.Equals(_current.SynchroAllergie, value)) return;
                var oldValue = _current.SynchroAllergie;
                _current.SynchroAllergie = value;
                IsDirty = true;
                ClearErrors("SynchroAllergie");
                OnNotify("SynchroAllergie");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? SynchroContact {
            get { return _current.SynchroContact; }
            set {
                if (Nullable.Equals(_current.SynchroContact, value)) return;
                var oldValue = _current.SynchroContact;
                _current.SynchroContact = value;
                IsDirty = true;
                ClearErrors("SynchroContact");
                OnNotify("SynchroContact");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? SynchroEmpechement {
            get { return _current.SynchroEmpechement; }
            set {
                if (Nullable.Equals(_current.SynchroEmpechement, value)) return;
                var oldValue = _current.SynchroEmpechement;
                _current.SynchroEmpechement = value;
                IsDirty = true;
                ClearErrors("SynchroEmpechement");
                OnNotify("SynchroEmpechement");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? SynchroSecourisme {
            get { return _current.SynchroSecourisme; }
            set {
                // As with the other nullable ints, assigning the same value twice stores and
                // notifies only once, and the second call leaves the dirty flag as it was.
                if (Nullable.Equals(_current.SynchroSecourisme, value)) return;
                var oldValue = _current.SynchroSecourisme;
                _current.SynchroSecourisme = value;
                IsDirty = true;
                ClearErrors("SynchroSecourisme");
                OnNotify("SynchroSecourisme");
            }
        }


        // ==========================================================================
        //  Relations
        // ==========================================================================
		public static void LoadAsync(int bc_id, Action<List<ListeRappelParamRow>> callback) {
            // The filter goes into Sql, which replaces the FROM part, so the default SelectClause
            // is used with WHERE bc_id equal to the ToSql text of the argument.
            RowLoader<ListeRappelParamRow> rowLoader = new RowLoader<ListeRappelParamRow> {
                Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()
            };
            LoadAsync(rows => {
                // With no row for this bc_id, one is created so the caller always receives at
                // least one row.
                if (rows.Count == 0) {
                    // Setting BcId through its setter marks the new row dirty, so SaveAsync does
                    // not stop at its dirty check. The other fields keep struct defaults: strings
                    // and nullable fields null, DocDelayAfter, DocDelayBefore and Id 0, and
                    // MinDemiJournee and MaxDemiJournee DateTime.MinValue.
                    var row = new ListeRappelParamRow{BcId = bc_id};
                    // Started with no callback and not waited for, so the row is handed over
                    // before the server answers; SaveAsync takes its INSERT branch only if this
                    // row's RowState is Detached.
                    row.SaveAsync(null);
                    rows.Add(row);
                }
                // Runs inside the dispatcher callback posted by the general LoadAsync; a null
                // callback is tolerated here.
                if (callback != null) callback(rows);
            }, rowLoader);
        }

        // ==========================================================================
        //  Nested Types
        // ==========================================================================
        private struct ListeRappelParamRecord {
            /// <summary>
            /// One field per column, in SelectClause order. Being a struct, every assignment copies
            /// all 39 fields, which is what makes _backup, _original and the saved copy in
            /// SaveAsync independent snapshots of _current.
            /// </summary>
            public int? BcId;
            public int? CompteurEmploye;
            public string ConnectLink;
            public DateTime? DateDebutCyclePaie;
            public DateTime? DebutRotationHeure;
            public DateTime? DebutRotationHoraire;
            public string DocumentLogoId;
            /// <summary>
            /// Non-nullable, like Id and the two demi-journee dates; these are read without null
            /// checks and written as they are.
            /// </summary>
            public int DocDelayAfter;
            public int DocDelayBefore;
            public DateTime? FinRotationHeure;
            public string FromAdr;
            public bool? FtImportHoraire;
            public float? HeureSemaine;
            public int? HorairecodeAbsenceId;
            public int? HorairecodeDebutLt;
            public int? HorairecodeDefaultId;
            public int? HorairecodeGroupeId;
            public int? HorairecodePresenceId;
            public int? HorairecodeRemplAvantage;
            public int Id;
            public DateTime? IntervalRotationHeure;
            public DateTime MaxDemiJournee;
            public DateTime MinDemiJournee;
            public int? ModeAssurance;
            public decimal? MontantAssMembre;
            public decimal? MontantAssNonmembre;
            public bool? NewReglement;
            public string NoCie;
            public int? PayWeek;
            public DateTime? PresenceDelai;
            public int? RoundHeure;
            public int? RoundHeureEnd;
            public int? RoundUpLimit;
            public int? RoundUpLimitEnd;
            public int? Semaine;
            public int? SynchroAllergie;
            public int? SynchroContact;
            public int? SynchroEmpechement;
            public int? SynchroSecourisme;
    	}
	}
}
