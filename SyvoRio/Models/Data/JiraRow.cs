/*
 * Maps rows of the `jira` table to a bindable, editable object that can load, insert, update and
 * delete itself by sending SQL text through WebCommand. Each instance keeps its column values in a
 * JiraRecord struct: _current holds live edits, _original the last loaded or saved snapshot whose
 * Id keys updates, and _backup a boxed copy used by IEditableObject cancel. The two paging loaders
 * first run COUNT(*) over a filtered FROM/WHERE fragment. They then hand extra columns plus that
 * fragment to the generic LoadAsync, whose Selector (LoadCalc or LoadAmelioCalc) reads the columns
 * after index 27 into unsaved display properties. Both paging loaders overwrite the static table
 * names, and every later save or delete uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Resources;

using SyvoRio.Helpers;
using System.Windows.Messaging;
using System.Windows.Controls;
using System.Windows.Browser;
using SyvoRio.Models.Data;
using SyvoRio.Personnalisation.Prendrerendezvous.ListeDemandes;


namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Property setters mark the row dirty and recheck column lengths. Only the 28 mapped columns
    /// are written back; the properties near the end of the class are filled by the loaders'
    /// selectors and are never saved.
    /// </summary>
    public class JiraRow : Row, IEditableObject
    {
        /// <summary>
        /// Equals the number of columns in SelectClause, so index 28 is the first column a loader's
        /// extra Sql adds after the mapped ones; LoadCalc and LoadAmelioCalc both read from that
        /// position onward.
        /// </summary>
        public const Int32 FieldCount = 28; // PAS MODIFIER SANS AVOIR REMODELER LE CALC
	    /// <summary>
	    /// The column order matches the reader indexes 0 to 27 in LoadAsync and the column list of
	    /// the INSERT statement. Adding or reordering a column shifts every index, including the
	    /// extra-column indexes used by LoadCalc.
	    /// </summary>
	    public const string SelectClause = "SELECT t.bc_id,t.case_closed,t.composante,t.date,t.date_rappel,t.description,t.email_user,t.id,t.jira,t.jira_composante_id,t.jira_id,t.jira_resolution,t.niveau2,t.note_interne,t.personne_id,t.personne_support_id,t.priorite,t.produit,t.public,t.read,t.resolution,t.sprint_id,t.sprint_updated,t.status,t.sujet,t.timer,t.timestamp,t.type_demande";
	    
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit. JiraRecord is a struct, so boxing copies it
        /// and later edits to _current leave the backup untouched. Null means no edit is open.
        /// </summary>
        private Object _backup;
        /// <summary>
        /// IsDirty as it was when the edit began, so CancelEdit can put it back.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Live values read and written by every property of the row.
        /// </summary>
        private JiraRecord _current;
        /// <summary>
        /// Snapshot from the last load or successful save. The UPDATE in SaveAsync locates the row
        /// by this Id, so editing Id changes the stored key instead of losing the row.
        /// </summary>
        private JiraRecord _original;
        /// <summary>
        /// The alias 't' is required because SelectClause and the filtered loaders' WHERE text
        /// qualify columns with it. This field and RealTableName are static, and both paging
        /// loaders overwrite them with a schema prefix, which affects every instance afterwards.
        /// </summary>
        public static string TableName = "jira t";
        /// <summary>
        /// Unaliased name used by the INSERT, UPDATE and DELETE statements.
        /// </summary>
        public static string RealTableName = "jira";
        
        public JiraRow()
        {
            // Runs while _current is still a default JiraRecord in which every string is null, so
            // none of the length checks below can fire and only the base rules apply.
            Validate();
        }

        public void BeginEdit()
        {
            // A second BeginEdit while an edit is open is ignored, so the first snapshot remains
            // the one CancelEdit restores.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Calls the base implementation directly, which bypasses the empty override further
            // down.
            base.OnBeginEdit();
        }

        public void CancelEdit()
        {
            // Without an open edit there is nothing to restore, so the call does nothing.
            if (_backup == null) return;
            _current = (JiraRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Setters may have added or cleared length errors for the discarded values, so the
            // errors are rebuilt from the restored record.
            Validate();
            // An empty property name tells bindings that every property may have changed, which
            // refreshes all of them after the rollback.
            OnNotify(string.Empty);
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while another delete or save is in flight returns at once, and its
            // callback is never run.
            if (IsProcessing) return;
            IsProcessing = true;
            // The row is located by the current Id, not by _original.Id.
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + Id.ToSql()
            };
            command.ExecuteNonQuery(result =>
            {
                // If reading the result fails, IsProcessing is reset so the row can be tried
                // again, and the exception is rethrown from the result callback. RowState and
                // IsDirty stay unchanged and the caller's callback is not run.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Only a confirmed delete marks the row Deleted. After that, SaveAsync skips the
                // row.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public void EndEdit()
        {
            // Commits the edit by dropping the snapshot. The changes stay in _current, and IsDirty
            // keeps whatever value the setters left.
            _backup = null;
        }

        /// <summary>
        /// Empty, so a virtual call to OnBeginEdit on this row does nothing; BeginEdit reaches the
        /// base version explicitly.
        /// </summary>
        protected override void OnBeginEdit()
        {
            
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<JiraRow>> callback, RowLoader<JiraRow> rowLoader = null)
        {
            // A loader with a non-empty Select replaces the default column list; otherwise the 28
            // columns of SelectClause are read.
            var sql = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            // When Distinct is set, each 'SELECT' in the column text becomes 'SELECT DISTINCT'.
            // The replacement is case-sensitive, so a lowercase 'select' is left as it is.
            sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the default ' FROM jira t' completely, so it must supply its
            // own FROM clause. The paging loaders begin it with extra columns, such as ',
            // Concat(...) personneBc, ...', followed by ' FROM ...'. Those extra columns land at
            // index 28 and above.
            var query = sql + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            // IsSynchronizedWithDispatcher is false, so the list is built inside the result
            // callback and then posted to the caller through the dispatcher at the end.
            var command = new WebCommand
            {
                CommandText = query,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result =>
            {
                var list = new List<JiraRow>();
                // If ReadResult throws, nothing here catches the exception and the callback is
                // never called.
                using (var reader = result.ReadResult())
                {
                    // The cast gives the conditional a delegate type. Without a loader, no
                    // selector runs.
                    var selector = rowLoader == null ? (Action<WebReader, JiraRow>)null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var r = new JiraRow();
                        // Inserted marks a row that already exists in the table, so a later
                        // SaveAsync issues UPDATE rather than INSERT.
                        r.RowState = RowState.Inserted;
                        // The indexes follow the SelectClause order, and each nullable column is
                        // read only when it is not DBNull. Id at index 7 is read without a null
                        // check, so every query must return it.
                        r._current = new JiraRecord
                        {
                            BcId = !reader.IsDbNull(0) ? reader.GetInt32(0) : (Int32?)null,
                            CaseClosed = !reader.IsDbNull(1) ? reader.GetInt32(1) : (Int32?)null,
                            Composante = !reader.IsDbNull(2) ? reader.GetString(2) : null,
                            Date = !reader.IsDbNull(3) ? reader.GetDateTime(3) : (DateTime?)null,
                            DateRappel = !reader.IsDbNull(4) ? reader.GetDateTime(4) : (DateTime?)null,
                            Description = !reader.IsDbNull(5) ? reader.GetString(5) : null,
                            EmailUser = !reader.IsDbNull(6) ? reader.GetString(6) : null,
                            Id = reader.GetInt32(7),
                            Jira = !reader.IsDbNull(8) ? reader.GetInt32(8) : (Int32?)null,
                            JiraComposanteId = !reader.IsDbNull(9) ? reader.GetInt32(9) : (Int32?)null,
                            JiraId = !reader.IsDbNull(10) ? reader.GetString(10) : null,
                            JiraResolution = !reader.IsDbNull(11) ? reader.GetString(11) : null,
                            Niveau2 = !reader.IsDbNull(12) ? reader.GetBoolean(12) : (Boolean?)null,
                            NoteInterne = !reader.IsDbNull(13) ? reader.GetString(13) : null,
                            PersonneId = !reader.IsDbNull(14) ? reader.GetString(14) : null,
                            PersonneSupportId = !reader.IsDbNull(15) ? reader.GetString(15) : null,
                            Priorite = !reader.IsDbNull(16) ? reader.GetInt32(16) : (Int32?)null,
                            Produit = !reader.IsDbNull(17) ? reader.GetString(17) : null,
                            Public = !reader.IsDbNull(18) ? reader.GetBoolean(18) : (Boolean?)null,
                            Read = !reader.IsDbNull(19) ? reader.GetInt32(19) : (Int32?)null,
                            Resolution = !reader.IsDbNull(20) ? reader.GetString(20) : null,
                            SprintId = !reader.IsDbNull(21) ? reader.GetString(21) : null,
                            SprintUpdated = !reader.IsDbNull(22) ? reader.GetInt32(22) : (Int32?)null,
                            Status = !reader.IsDbNull(23) ? reader.GetInt32(23) : (Int32?)null,
                            Sujet = !reader.IsDbNull(24) ? reader.GetString(24) : null,
                            Timer = !reader.IsDbNull(25) ? reader.GetInt32(25) : (Int32?)null,
                            Timestamp = !reader.IsDbNull(26) ? reader.GetDateTime(26) : (DateTime?)null,
                            TypeDemande = !reader.IsDbNull(27) ? reader.GetInt32(27) : (Int32?)null,

                        };
                        // The selector runs before validation and before IsDirty is reset. The
                        // properties it fills therefore neither leave the row dirty nor miss the
                        // snapshot taken below.
                        if (selector != null) selector(reader, r);
                        // Records length errors for values that were loaded from the database.
                        r.Validate();
                        // The record was filled directly rather than through the setters, and
                        // loading counts as no edit, so the row starts clean.
                        r.IsDirty = false;
                        // This is a struct copy, so _original becomes an independent snapshot of
                        // every field except Categories, whose list is shared by both copies.
                        r._original = r._current;
                        list.Add(r);
                    }
                }
                // Posted to the UI dispatcher so the caller can bind the list directly. A query
                // with no rows still delivers an empty list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Optional hook run by the PersonneSupportId setter whenever the value actually changes.
        /// It receives no arguments, so a handler reads the new value from the row.
        /// </summary>
        public System.Action PersonneSupportIdChanged { get; set; }

        /// <summary>
        /// The old and new values arrive here but are not passed on to the hook.
        /// </summary>
        private void OnPersonneSupportIdChanged(string oldValue, string newValue)
        {
            if (PersonneSupportIdChanged != null) PersonneSupportIdChanged();
        }

        /// <summary>
        /// Lets code outside the class raise the protected OnNotify for any property name.
        /// </summary>
        public void RaisePropertyChangedPublic(string propertyName)
        {
            OnNotify(propertyName);
        }

        public void SaveAsync(Action callback)
        {
            // A save requested while another save or delete is in flight is dropped without
            // calling back.
            if (IsProcessing) return;
            // An unchanged row still reports completion at once, so callers can chain work on the
            // callback in every case except the in-flight one.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
            // A deleted row is never written back, and the callback runs immediately.
            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }
            IsProcessing = true;

            var command = new WebCommand();
            // A Detached row is new and gets an INSERT. Every other state reaches the UPDATE
            // branch.
            if (RowState == RowState.Detached)
            {
                // All 28 columns are sent in SelectClause order, including the current Id. The
                // same command ends with SELECT LAST_INSERT_ID(), whose single value ExecuteScalar
                // returns.
                command.CommandText = "INSERT INTO " + RealTableName + 
                    " (`bc_id`,`case_closed`,`composante`,`date`,`date_rappel`,`description`,`email_user`,`id`,`jira`,`jira_composante_id`,`jira_id`,`jira_resolution`,`niveau2`,`note_interne`,`personne_id`,`personne_support_id`,`priorite`,`produit`,`public`,`read`,`resolution`,`sprint_id`,`sprint_updated`,`status`,`sujet`,`timer`,`timestamp`,`type_demande`) VALUES (" + 
                    _current.BcId.ToSql() + "," + 
                    _current.CaseClosed.ToSql() + "," + 
                    _current.Composante.ToSql() + "," + 
                    _current.Date.ToSql() + "," + 
                    _current.DateRappel.ToSql() + "," + 
                    _current.Description.ToSql() + "," + 
                    _current.EmailUser.ToSql() + "," + 
                    _current.Id.ToSql() + "," + 
                    _current.Jira.ToSql() + "," + 
                    _current.JiraComposanteId.ToSql() + "," + 
                    _current.JiraId.ToSql() + "," + 
                    _current.JiraResolution.ToSql() + "," + 
                    _current.Niveau2.ToSql() + "," + 
                    _current.NoteInterne.ToSql() + "," + 
                    _current.PersonneId.ToSql() + "," + 
                    _current.PersonneSupportId.ToSql() + "," + 
                    _current.Priorite.ToSql() + "," + 
                    _current.Produit.ToSql() + "," + 
                    _current.Public.ToSql() + "," + 
                    _current.Read.ToSql() + "," + 
                    _current.Resolution.ToSql() + "," + 
                    _current.SprintId.ToSql() + "," + 
                    _current.SprintUpdated.ToSql() + "," + 
                    _current.Status.ToSql() + "," + 
                    _current.Sujet.ToSql() + "," + 
                    _current.Timer.ToSql() + "," + 
                    _current.Timestamp.ToSql() + "," + 
                    _current.TypeDemande.ToSql() + 
                    ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // The returned key is written straight into the struct field, bypassing the Id
                    // setter, so no 'Id' notification is raised. A failure resets IsProcessing and
                    // rethrows, which leaves RowState Detached.
                    try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // The new snapshot already carries the returned Id, so the next UPDATE targets
                    // it.
                    _original = _current;
                    // From this point on, saves use UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // Every column is rewritten, including unchanged ones. The WHERE clause uses
                // _original.Id: a row loaded with Id 5 and then set to Id 7 produces "... `id`=7
                // ... WHERE `id` = 5".
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + 
                    _current.BcId.ToSql() + ",`case_closed`=" + 
                    _current.CaseClosed.ToSql() + ",`composante`=" + 
                    _current.Composante.ToSql() + ",`date`=" + 
                    _current.Date.ToSql() + ",`date_rappel`=" + 
                    _current.DateRappel.ToSql() + ",`description`=" + 
                    _current.Description.ToSql() + ",`email_user`=" + 
                    _current.EmailUser.ToSql() + ",`id`=" + 
                    _current.Id.ToSql() + ",`jira`=" + 
                    _current.Jira.ToSql() + ",`jira_composante_id`=" + 
                    _current.JiraComposanteId.ToSql() + ",`jira_id`=" + 
                    _current.JiraId.ToSql() + ",`jira_resolution`=" + 
                    _current.JiraResolution.ToSql() + ",`niveau2`=" + 
                    _current.Niveau2.ToSql() + ",`note_interne`=" + 
                    _current.NoteInterne.ToSql() + ",`personne_id`=" + 
                    _current.PersonneId.ToSql() + ",`personne_support_id`=" + 
                    _current.PersonneSupportId.ToSql() + ",`priorite`=" + 
                    _current.Priorite.ToSql() + ",`produit`=" + 
                    _current.Produit.ToSql() + ",`public`=" + 
                    _current.Public.ToSql() + ",`read`=" + 
                    _current.Read.ToSql() + ",`resolution`=" + 
                    _current.Resolution.ToSql() + ",`sprint_id`=" + 
                    _current.SprintId.ToSql() + ",`sprint_updated`=" + 
                    _current.SprintUpdated.ToSql() + ",`status`=" + 
                    _current.Status.ToSql() + ",`sujet`=" + 
                    _current.Sujet.ToSql() + ",`timer`=" + 
                    _current.Timer.ToSql() + ",`timestamp`=" + 
                    _current.Timestamp.ToSql() + ",`type_demande`=" + 
                    _current.TypeDemande.ToSql() + 
                    " WHERE `id` = " + 
                    _original.Id.ToSql();
                // Copy of the record as it was sent. Edits made while the command is in flight
                // stay in _current but do not become part of the new _original.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                {
                    // On failure, _original keeps the pre-save snapshot, so a retry still targets
                    // the old key.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // Sets the same state a freshly loaded row has.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Length limits per column: 255 characters for Composante, EmailUser, JiraId, PersonneId
        /// and PersonneSupportId; 2000 for Description, JiraResolution, NoteInterne and Resolution;
        /// 45 for Produit, SprintId and Sujet. Math.Min(int.MaxValue, n) evaluates to n, so a
        /// 256-character Composante fails while 255 passes. Null values are skipped. Each string
        /// setter repeats its own check.
        /// </summary>
        public override void Validate()
        {
            // The base rules run first, and length errors are added after them.
            base.Validate();
            if (Composante != null && Composante.Length > Math.Min(int.MaxValue, 255)) AddError("Composante", string.Format(ErrorResources.ContentToLong, 255));
            if (Description != null && Description.Length > Math.Min(int.MaxValue, 2000)) AddError("Description", string.Format(ErrorResources.ContentToLong, 2000));
            if (EmailUser != null && EmailUser.Length > Math.Min(int.MaxValue, 255)) AddError("EmailUser", string.Format(ErrorResources.ContentToLong, 255));
            if (JiraId != null && JiraId.Length > Math.Min(int.MaxValue, 255)) AddError("JiraId", string.Format(ErrorResources.ContentToLong, 255));
            if (JiraResolution != null && JiraResolution.Length > Math.Min(int.MaxValue, 2000)) AddError("JiraResolution", string.Format(ErrorResources.ContentToLong, 2000));
            if (NoteInterne != null && NoteInterne.Length > Math.Min(int.MaxValue, 2000)) AddError("NoteInterne", string.Format(ErrorResources.ContentToLong, 2000));
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            if (PersonneSupportId != null && PersonneSupportId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneSupportId", string.Format(ErrorResources.ContentToLong, 255));
            if (Produit != null && Produit.Length > Math.Min(int.MaxValue, 45)) AddError("Produit", string.Format(ErrorResources.ContentToLong, 45));
            if (Resolution != null && Resolution.Length > Math.Min(int.MaxValue, 2000)) AddError("Resolution", string.Format(ErrorResources.ContentToLong, 2000));
            if (SprintId != null && SprintId.Length > Math.Min(int.MaxValue, 45)) AddError("SprintId", string.Format(ErrorResources.ContentToLong, 45));
            if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 45)) AddError("Sujet", string.Format(ErrorResources.ContentToLong, 45));
        }

        /// <summary>
        /// AutoGenerateField = false keeps this and the other mapped columns out of automatically
        /// generated form fields and grid columns.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Int32? BcId
        {
            get { return _current.BcId; }
            set
            {
                // Nullable comparison treats null and 0 as different, so setting 0 on a null BcId
                // marks the row dirty. Setting the same value returns without marking the row
                // dirty or notifying.
                if (_current.BcId == value) return;
                var value_BcId = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                // Removes any error recorded earlier for this property. Numeric columns have no
                // length rule, so nothing is added back.
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? CaseClosed
        {
            get { return _current.CaseClosed; }
            set
            {
                if (_current.CaseClosed == value) return;
                var value_CaseClosed = _current.CaseClosed;
                _current.CaseClosed = value;
                IsDirty = true;
                ClearErrors("CaseClosed");
                OnNotify("CaseClosed");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Composante
        {
            get { return _current.Composante; }
            set
            {
                // Null and the empty string count as the same value. With a null Composante,
                // setting "" returns here without marking the row dirty or notifying.
                if ((_current.Composante ?? "") == (value ?? "")) return;
                if ((_current.Composante == "" ? null : _current.Composante) == (value == "" ? null : value)) return;
                var value_Composante = _current.Composante;
                _current.Composante = value;
                IsDirty = true;
                // Clearing first and then checking again means an error left by an earlier value
                // disappears as soon as the new value fits within 255 characters.
                ClearErrors("Composante");
                if (Composante != null && Composante.Length > Math.Min(int.MaxValue, 255)) AddError("Composante", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Composante");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? Date
        {
            get { return _current.Date; }
            set
            {
                // DateTime? equality compares the full value including the time, so a different
                // time on the same day counts as a change.
                if (_current.Date == value) return;
                var value_Date = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                OnNotify("Date");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateRappel
        {
            get { return _current.DateRappel; }
            set
            {
                if (_current.DateRappel == value) return;
                var value_DateRappel = _current.DateRappel;
                _current.DateRappel = value;
                IsDirty = true;
                ClearErrors("DateRappel");
                OnNotify("DateRappel");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Description
        {
            get { return _current.Description; }
            set
            {
                // Same null and empty equivalence as Composante. The limit checked again below is
                // 2000 characters.
                if ((_current.Description ?? "") == (value ?? "")) return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
                var value_Description = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 2000)) AddError("Description", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Description");
            }
        }

        [Display(AutoGenerateField = false)]
        public String EmailUser
        {
            get { return _current.EmailUser; }
            set
            {
                // Null and "" are treated as equal here as well; the limit is 255 characters.
                if ((_current.EmailUser ?? "") == (value ?? "")) return;
                if ((_current.EmailUser == "" ? null : _current.EmailUser) == (value == "" ? null : value)) return;
                var value_EmailUser = _current.EmailUser;
                _current.EmailUser = value;
                IsDirty = true;
                ClearErrors("EmailUser");
                if (EmailUser != null && EmailUser.Length > Math.Min(int.MaxValue, 255)) AddError("EmailUser", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("EmailUser");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            get { return _current.Id; }
            set
            {
                // Changing Id alters the value sent in the SET list of the next UPDATE, while the
                // row is still found by _original.Id. DeleteAsync, by contrast, uses this current
                // value.
                if (_current.Id == value) return;
                var value_Id = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Jira
        {
            get { return _current.Jira; }
            set
            {
                if (_current.Jira == value) return;
                var value_Jira = _current.Jira;
                _current.Jira = value;
                IsDirty = true;
                ClearErrors("Jira");
                OnNotify("Jira");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? JiraComposanteId
        {
            get { return _current.JiraComposanteId; }
            set
            {
                if (_current.JiraComposanteId == value) return;
                var value_JiraComposanteId = _current.JiraComposanteId;
                _current.JiraComposanteId = value;
                IsDirty = true;
                ClearErrors("JiraComposanteId");
                OnNotify("JiraComposanteId");
            }
        }

        [Display(AutoGenerateField = false)]
        public String JiraId
        {
            get { return _current.JiraId; }
            set
            {
                // The paging loaders match this text against issue keys built as project key, '-'
                // and issue number, so a project key ABC with issue number 42 gives 'ABC-42'.
                if ((_current.JiraId ?? "") == (value ?? "")) return;
                if ((_current.JiraId == "" ? null : _current.JiraId) == (value == "" ? null : value)) return;
                var value_JiraId = _current.JiraId;
                _current.JiraId = value;
                IsDirty = true;
                ClearErrors("JiraId");
                if (JiraId != null && JiraId.Length > Math.Min(int.MaxValue, 255)) AddError("JiraId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("JiraId");
            }
        }

        [Display(AutoGenerateField = false)]
        public String JiraResolution
        {
            get { return _current.JiraResolution; }
            set
            {
                if ((_current.JiraResolution ?? "") == (value ?? "")) return;
                if ((_current.JiraResolution == "" ? null : _current.JiraResolution) == (value == "" ? null : value)) return;
                var value_JiraResolution = _current.JiraResolution;
                _current.JiraResolution = value;
                IsDirty = true;
                ClearErrors("JiraResolution");
                if (JiraResolution != null && JiraResolution.Length > Math.Min(int.MaxValue, 2000)) AddError("JiraResolution", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("JiraResolution");
            }
        }

        [Display(AutoGenerateField = false)]
        public Boolean? Niveau2
        {
            get { return _current.Niveau2; }
            set
            {
                // Null, false and true are three distinct states here, so going from null to false
                // counts as a change.
                if (_current.Niveau2 == value) return;
                var value_Niveau2 = _current.Niveau2;
                _current.Niveau2 = value;
                IsDirty = true;
                ClearErrors("Niveau2");
                OnNotify("Niveau2");
            }
        }

        [Display(AutoGenerateField = false)]
        public String NoteInterne
        {
            get { return _current.NoteInterne; }
            set
            {
                if ((_current.NoteInterne ?? "") == (value ?? "")) return;
                if ((_current.NoteInterne == "" ? null : _current.NoteInterne) == (value == "" ? null : value)) return;
                var value_NoteInterne = _current.NoteInterne;
                _current.NoteInterne = value;
                IsDirty = true;
                ClearErrors("NoteInterne");
                if (NoteInterne != null && NoteInterne.Length > Math.Min(int.MaxValue, 2000)) AddError("NoteInterne", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("NoteInterne");
            }
        }

        [Display(AutoGenerateField = false)]
        public String PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
                var value_PersonneId = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField = false)]
        public String PersonneSupportId
        {
            get { return _current.PersonneSupportId; }
            set
            {
                // Null and "" are equal for this column too, so clearing an empty value does not
                // fire the change hook.
                if ((_current.PersonneSupportId ?? "") == (value ?? "")) return;
                if ((_current.PersonneSupportId == "" ? null : _current.PersonneSupportId) == (value == "" ? null : value)) return;
                var value_PersonneSupportId = _current.PersonneSupportId;
                _current.PersonneSupportId = value;
                IsDirty = true;
                // The hook runs before ClearErrors, the length check and OnNotify, so a handler
                // sees the new value but the old errors, and bindings have not been notified yet.
                OnPersonneSupportIdChanged(value_PersonneSupportId, value);
                ClearErrors("PersonneSupportId");
                if (PersonneSupportId != null && PersonneSupportId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneSupportId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneSupportId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Priorite
        {
            get { return _current.Priorite; }
            set
            {
                if (_current.Priorite == value) return;
                var value_Priorite = _current.Priorite;
                _current.Priorite = value;
                IsDirty = true;
                ClearErrors("Priorite");
                OnNotify("Priorite");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Produit
        {
            get { return _current.Produit; }
            set
            {
                // The loaders and LoadCalc compare this value against 'BC', 'CPE', 'REGROUPEMENT'
                // and 'SERVICEDEGARDE'; the column allows at most 45 characters.
                if ((_current.Produit ?? "") == (value ?? "")) return;
                if ((_current.Produit == "" ? null : _current.Produit) == (value == "" ? null : value)) return;
                var value_Produit = _current.Produit;
                _current.Produit = value;
                IsDirty = true;
                ClearErrors("Produit");
                if (Produit != null && Produit.Length > Math.Min(int.MaxValue, 45)) AddError("Produit", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Produit");
            }
        }

        [Display(AutoGenerateField = false)]
        public Boolean? Public
        {
            get { return _current.Public; }
            set
            {
                // With publicOnly set, the request loader keeps only rows where public = 1.
                if (_current.Public == value) return;
                var value_Public = _current.Public;
                _current.Public = value;
                IsDirty = true;
                ClearErrors("Public");
                OnNotify("Public");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Read
        {
            get { return _current.Read; }
            set
            {
                if (_current.Read == value) return;
                var value_Read = _current.Read;
                _current.Read = value;
                IsDirty = true;
                ClearErrors("Read");
                OnNotify("Read");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Resolution
        {
            get { return _current.Resolution; }
            set
            {
                // Same null and empty equivalence; the limit is 2000 characters.
                if ((_current.Resolution ?? "") == (value ?? "")) return;
                if ((_current.Resolution == "" ? null : _current.Resolution) == (value == "" ? null : value)) return;
                var value_Resolution = _current.Resolution;
                _current.Resolution = value;
                IsDirty = true;
                ClearErrors("Resolution");
                if (Resolution != null && Resolution.Length > Math.Min(int.MaxValue, 2000)) AddError("Resolution", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Resolution");
            }
        }

        [Display(AutoGenerateField = false)]
        public String SprintId
        {
            get { return _current.SprintId; }
            set
            {
                // Same null and empty equivalence; the limit is 45 characters.
                if ((_current.SprintId ?? "") == (value ?? "")) return;
                if ((_current.SprintId == "" ? null : _current.SprintId) == (value == "" ? null : value)) return;
                var value_SprintId = _current.SprintId;
                _current.SprintId = value;
                IsDirty = true;
                ClearErrors("SprintId");
                if (SprintId != null && SprintId.Length > Math.Min(int.MaxValue, 45)) AddError("SprintId", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("SprintId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? SprintUpdated
        {
            get { return _current.SprintUpdated; }
            set
            {
                if (_current.SprintUpdated == value) return;
                var value_SprintUpdated = _current.SprintUpdated;
                _current.SprintUpdated = value;
                IsDirty = true;
                ClearErrors("SprintUpdated");
                OnNotify("SprintUpdated");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Status
        {
            get { return _current.Status; }
            set
            {
                // LoadCalc turns this value into StatutDesc only at load time, so changing Status
                // here does not refresh StatutDesc.
                if (_current.Status == value) return;
                var value_Status = _current.Status;
                _current.Status = value;
                IsDirty = true;
                ClearErrors("Status");
                OnNotify("Status");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Sujet
        {
            get { return _current.Sujet; }
            set
            {
                // Same null and empty equivalence; the limit is 45 characters.
                if ((_current.Sujet ?? "") == (value ?? "")) return;
                if ((_current.Sujet == "" ? null : _current.Sujet) == (value == "" ? null : value)) return;
                var value_Sujet = _current.Sujet;
                _current.Sujet = value;
                IsDirty = true;
                ClearErrors("Sujet");
                if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 45)) AddError("Sujet", string.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Sujet");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Timer
        {
            get { return _current.Timer; }
            set
            {
                if (_current.Timer == value) return;
                var value_Timer = _current.Timer;
                _current.Timer = value;
                IsDirty = true;
                ClearErrors("Timer");
                OnNotify("Timer");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? Timestamp
        {
            get { return _current.Timestamp; }
            set
            {
                // This class never assigns the value itself; it is written back with the other
                // columns on save.
                if (_current.Timestamp == value) return;
                var value_Timestamp = _current.Timestamp;
                _current.Timestamp = value;
                IsDirty = true;
                ClearErrors("Timestamp");
                OnNotify("Timestamp");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? TypeDemande
        {
            get { return _current.TypeDemande; }
            set
            {
                // The request loader filters on this column when its typeDemande argument is not
                // -1.
                if (_current.TypeDemande == value) return;
                var value_TypeDemande = _current.TypeDemande;
                _current.TypeDemande = value;
                IsDirty = true;
                ClearErrors("TypeDemande");
                OnNotify("TypeDemande");
            }
        }

        //requete des demande 
        public static void LoadAsync(string produit, int bc, bool afficherTout, bool jiraEnCours, int typeDemande, string categorie, int statut, string order, int pageCount, int pageIndex, int pageSize, bool publicOnly,bool demandeEnCours, string filterJiraId, Action<List<JiraRow>, int> callback)
        {
            // Loads one page of requests with joined contact, sprint, vote and category columns
            // and calls back with that page and the total count. Both static table names are first
            // redirected to the DataBaseCRM schema, so later saves and deletes on any JiraRow use
            // that schema as well.
            TableName = SyvoRioUrl.DataBaseCRM + ".jira t";
            RealTableName = SyvoRioUrl.DataBaseCRM + ".jira ";
            // Holds the total number of matching rows from COUNT(*), which becomes the callback's
            // second argument. The fragment below starts with ' FROM ' and ends with 'WHERE 1 =
            // 1', so every filter is appended as ' and ...'. Person and bureau tables from four
            // schemas are left-joined by personne_id and bc_id, which leaves nulls for the schemas
            // that do not match.
            int _pageCount = 0;
            //requete SQL
            var sql =
                 " FROM " + TableName +
                 // autres tables
                 //tables SyvoRio
                 @" LEFT OUTER JOIN SYVORIO_GESTION.PERSONNE pBC ON pBC.ID = T.PERSONNE_ID " +
                 //tables CPE
                 @" LEFT OUTER JOIN SYVORIO_CPE.PERSONNE pCPE ON pCPE.ID = T.PERSONNE_ID " +
                 //tables Groupe
                 @" LEFT OUTER JOIN SYVORIO_GROUPE.PERSONNE pGROUPE ON pGROUPE.ID = T.PERSONNE_ID " +
                 //tables RSG
                 @" LEFT OUTER JOIN SYVORIO_RSG.PERSONNE pRSG ON pRSG.ID = T.PERSONNE_ID " +
                 // les BC
                 @" LEFT OUTER JOIN SYVORIO_GESTION.BUREAU_COORD bBC ON bBC.ID = T.BC_ID " +
                 // les CPE
                 @" LEFT OUTER JOIN SYVORIO_CPE.BUREAU_COORD bCPE ON bCPE.ID = T.BC_ID " +
                 // les Groupe , les BC = Bureau Coordonateur , les CPE = Centre de la petite enfance
                 @" LEFT OUTER JOIN SYVORIO_GROUPE.BUREAU_COORD bGROUPE ON bGROUPE.ID = T.BC_ID " +
                 // les Support BC (Pas de CPE ni de Groupe pour l'instant)
                 @" LEFT OUTER JOIN SYVORIO_GESTION.PERSONNE psBC ON psBC.ID = T.PERSONNE_SUPPORT_ID " +
                 // récupère les sprint pour le projet
                 @" left outer join (select s.sprint_id, s.sprint_name, s.projet, concat(p.pkey,'-',j.issuenum) cle, j.id from jira.jiraissue j join jira.project p on p.id = j.PROJECT
                                    left outer join ( SELECT c.issue, c.stringvalue sprint_id, s.name sprint_Name, s.started, s.closed, v.name projet FROM jira.customfieldvalue c join jira.ao_60db71_sprint s  on s.id = c.STRINGVALUE 
                                    join jira.ao_60db71_rapidview v on v.ID = s.rapid_view_id  where c.CUSTOMFIELD = 10305 and s.closed = 0) s on s.issue = j.id ) s on s.cle = t.jira_id " +
                 @" LEFT OUTER JOIN (SELECT v.jira_id, sum(type) popularity FROM crm_syvorio.jira_vote v group by v.jira_id) v on v.jira_id = t.id " +
                 @" LEFT OUTER JOIN ( select concat(p.pkey,'-',ji.issuenum) jira_id , group_concat(c.cname) categorie
                                      from jira.component c 
                                        inner join jira.nodeassociation na on na.sink_node_id = c.id 
                                        inner join jira.jiraissue ji on na.source_node_id = ji.id 
                                        inner join jira.project p on p.id = ji.project 
                                        where na.association_type = 'IssueComponent'  
                                        group by p.pkey,ji.issuenum  ) c on c.jira_id = t.jira_id" +
                 @" WHERE 1 = 1 ";
            // When a jira id filter is given, every other filter below is skipped: type, status,
            // bureau, product, public, open-case, category and the session's product restriction.
            if (filterJiraId.IsDefined())
            {

                // Numeric text is taken as the request's own id, so '1234' gives t.id = 1234. Any
                // other text is a substring match on jira_id, so 'ABC-4' matches both 'ABC-4' and
                // 'ABC-42'.
                if(filterJiraId.IsNumber())
                    sql += filterJiraId.IsDefined() ? " and t.id = " + filterJiraId : "";
                else
                    sql += filterJiraId.IsDefined() ? " and t.jira_id like '%" + filterJiraId.ToMySqlEscapeString() + "%'" : "";
                
            }
            else
            {
                // Each argument adds a condition only when it differs from its no-filter value: -1
                // for typeDemande, statut and bc, and "" for produit. The afficherTout block
                // applies only when no bureau is chosen. With jiraEnCours false it keeps rows with
                // no jira_id or with status 6. With jiraEnCours true it keeps rows linked by jira
                // = 1 or a jira_id whose status is not 1 or 10000, plus all rows without a
                // jira_id. Its case_closed <> 1 condition also drops rows where case_closed is
                // NULL.
                sql += (typeDemande != -1 ? " and t.type_demande = " + typeDemande.ToSql() : "") +
                    (statut != -1 ? " and t.status = " + statut.ToSql() : "") +
                    (!afficherTout && bc == -1 ? " and  (  " + ( !jiraEnCours ? " (t.jira_id is null or t.status = 6) " : " (((t.jira = 1 or t.jira_id is not null) and t.status not in (1,10000)) or t.jira_id is null) ") + " ) and case_closed <> 1" : "") +
                    (Session.SessionManager.IsOnlyRsg ? " and t.PRODUIT = 'SERVICEDEGARDE' " : "") +
                    (demandeEnCours == true ? " and t.case_closed = 0 " : "") +
                    (bc != -1 ? " and t.bc_id = " + bc.ToSql() : "") +
                    (produit != "" ? " and t.produit = " + produit.ToSql() : "") +
                    (publicOnly ? " and public = 1 " : "")+
                    (categorie != string.Empty ? (categorie != "Aucune" ? " AND c.CATEGORIE LIKE '%" + categorie.ToMySqlEscapeString() + "%' " : " AND ( c.CATEGORIE LIKE '' OR c.CATEGORIE IS NULL )") : "");
            }

            // The same fragment feeds both the count and the page query, so the total matches the
            // filters. Category 'Aucune' selects rows whose joined category list is empty or NULL,
            // and any other value is a LIKE substring match. A session with IsOnlyRsg set is
            // limited to produit 'SERVICEDEGARDE'.
            var command = new WebCommand
            {
                CommandText = "SELECT COUNT(*) " + sql,
            };
            // The page is requested only after the count has returned, from inside this callback.
            command.ExecuteScalar(r =>
            {
                _pageCount = Convert.ToInt32(r.ReadResult());

                // Sql opens with extra columns placed after the 28 of SelectClause, which fixes
                // their indexes: 28–30 person phones (BC, CPE, group), 31–33 bureau names, 34
                // support person, 35 a constant, 36 RSG person, 37 sprint name, 38 issue id, 39–42
                // person names, 43 categories, 44 popularity, 45–48 Usager columns, 49–51 bureau
                // phones, 52 RSG phone. LoadCalc reads them by these numbers.
                RowLoader<JiraRow> rowLoader = new RowLoader<JiraRow>
                {
                    Sql = (", Concat(Coalesce(pBC.Telephone1,'')) personneBc, " +
                        "  Concat(Coalesce(pCPE.telephone1,'')) personneCPE, " +
                        "  Concat(Coalesce(pGROUPE.telephone1,'')) personneGroupe, " +
                        "  Concat(bBC.Nom) BcNom, " +
                        " Concat(bCPE.Nom) CPENom, " +
                        " Concat(bGROUPE.Nom) GroupeNom, " +
                        " Concat(psBC.Prenom, Coalesce(Concat( ' ', psBC.Nom),'')) supportBc  " +
                        " , 'childcare-portal.example', " +
                        " Concat(pRSG.Prenom, ' ', pRSG.Nom) personneRsg, " +
                        " s.sprint_name, s.id, " +
                        " Concat(pBC.Prenom, ' ', pBC.Nom), " +
                        " Concat(pCPE.Prenom, ' ', pCPE.Nom), " +
                        " Concat(pGROUPE.Prenom, ' ', pGROUPE.Nom), " +
                        " Concat(pRSG.Prenom, ' ', pRSG.Nom), " +
                        " c.CATEGORIE AS CATEGORIE, " +
                        " IFNULL(v.POPULARITY, 0) AS POPULARITY, " +
                        "pBC.Usager,pCPE.Usager,pGROUPE.Usager,pRSG.Usager,\n\n" +
                        "                        Coalesce(Concat( ' (', bBC.Indicatif1, ') ', bBC.Tel1part1, '-', bBC.Tel1Part2),''),\n" +
                        "                        Coalesce(Concat( ' (', bCPE.Indicatif1, ') ', bCPE.Tel1part1, '-', bCPE.Tel1Part2),''),\n" +
                        "                        Coalesce(Concat( ' (', bGROUPE.Indicatif1, ') ', bGROUPE.Tel1part1, '-', bGROUPE.Tel1Part2),''),\n" +
                        "                        coalesce(pRSG.telephone1,'')\n\n"
                        + sql + 
                        " ORDER BY " + (order != string.Empty ? order + ", " : "") + " t.DATE DESC " +
                        " LIMIT " + (pageIndex * pageSize).ToString() + ", " + pageSize.ToString()),
                    Selector = LoadCalc,
                };
                // The caller's order text comes first, with t.DATE DESC as the tie-breaker. LIMIT
                // skips pageIndex*pageSize rows with zero-based pages, so pageIndex 2 and pageSize
                // 25 give 'LIMIT 50, 25'.
                LoadAsync(list => callback(list, _pageCount), rowLoader);
            });
        }

        //requête jira amelio
        public static void LoadAmelioAsync(string produit, string categorie, int statut, string order, bool filterByUser, int pageCount, int pageIndex, int pageSize, bool publicOnly, bool demandeEnCours, string filterJiraId, Action<List<JiraRow>, int> callback)
        {
            // Lists issues read directly from the jira schema tables rather than from the request
            // table. The fragment keeps issues with issuetype 7 and issuestatus 10000, joins the
            // summed vote type per issue key and the comma-joined component names per issue id,
            // and then applies the filters. Like the request loader, it redirects the static table
            // names and counts before loading the page.
            TableName = SyvoRioUrl.DataBaseCRM + ".jira t";
            RealTableName = SyvoRioUrl.DataBaseCRM + ".jira ";
            // Holds the total number of matching issues from COUNT(*), passed as the callback's
            // second argument.
            int _pageCount = 0;

            

            //requete SQL
            var sql =
                 " from\n                        jira.jiraissue j\n                            join\n                        jira.project_key p ON j.project = p.project_id\n\n                    LEFT OUTER JOIN (SELECT v.jira_no, sum(type) popularity FROM crm_syvorio.jira_vote v group by v.jira_no) v on v.jira_no = concat(p.project_key, '-', j.issuenum) \n\n                    LEFT OUTER JOIN ( select ji.id , group_concat(c.cname) categorie\n                                                          from jira.component c \n                                                            inner join jira.nodeassociation na on na.sink_node_id = c.id \n                                                            inner join jira.jiraissue ji on na.source_node_id = ji.id \n                                                            inner join jira.project_key p on p.project_id = ji.project \n                                                            where na.association_type = 'IssueComponent'  \n                                                            group by ji.id  ) c on c.id = j.id\n\n\n                    where\n                        j.issuetype = 7\n                            and j.issuestatus = 10000" +
                        

                        (statut != -1 ? " and j.issuestatus = " + statut.ToSql() : "") +
                        (!string.IsNullOrEmpty(filterJiraId) ? " and concat(p.project_key, '-', j.issuenum) = " + filterJiraId.ToSql() : "") +
                        (produit != "" ? " and case p.project_key\n                            when 'SYVORIO' then 'BC'\n                            when 'RSG' then 'SERVICEDEGARDE'\n                            ELSE p.project_key\n                                END = " + produit.ToSql() : "") +
                        (categorie != string.Empty ? (categorie != "Aucune" ? " AND c.CATEGORIE LIKE '%" + categorie.ToMySqlEscapeString() + "%' " : " AND ( c.CATEGORIE LIKE '' OR c.CATEGORIE IS NULL )") : "") +
                        (filterByUser ? string.Format(" and exists (SELECT 1 FROM crm_syvorio.jira_vote v1 where v1.jira_no = concat(p.project_key, '-', j.issuenum) and v1.personne_id = {0})",
                            Session.SessionManager.Id.ToSql()) : "");
            
            // Sorting by popularity, matched case-insensitively anywhere in order, also drops
            // issues whose summed votes are zero or missing. This condition is appended before the
            // count runs, so the total reflects it.
            if (order.ToUpper().Contains("POPULARITY"))
                sql += " and coalesce(v.popularity,0) <> 0";
            
            // A statut other than -1 adds a second issuestatus equality beside the fixed 10000, so
            // only 10000 can still match. filterJiraId must equal a full key such as 'ABC-42'.
            // produit is compared after mapping project key SYVORIO to 'BC' and RSG to
            // 'SERVICEDEGARDE', with other keys unchanged. filterByUser keeps only issues that
            // have a jira_vote row for the session Id.
            var command = new WebCommand
            {
                CommandText = "SELECT COUNT(*) " + sql,
            };
            command.ExecuteScalar(r =>
            {
                _pageCount = Convert.ToInt32(r.ReadResult());
                
                // The inner select renames issue columns to match SelectClause, so the outer
                // column list can read them from derived table t. Only jira_id (the key),
                // description, produit (mapped as above) and date (j.created) come from the issue.
                // Every other column is a constant from intToInt11(1), IntToBit1(0), an empty
                // string or current_date, so every row gets Id 1. 'categorie' lands at index
                // FieldCount.
                RowLoader<JiraRow> rowLoader = new RowLoader<JiraRow>
                {
                    Sql = (", categorie from (" +
                        "select \n" +
                        "                        crm_syvorio.intToInt11 (1) id,\n" +
                        "                        concat(p.project_key, '-', j.issuenum) jira_id,\n" +
                        "                        description,\n" +
                        "                        '' resolution,\n" +
                        "                        crm_syvorio.intToInt11 (1) status,\n" +
                        "                        '' personne_id,\n" +
                        "                        '' personne_support_id,\n" +
                        "                        crm_syvorio.intToInt11 (1) bc_id,\n" +
                        "                        case p.project_key\n" +
                        "                            when 'SYVORIO' then 'BC'\n" +
                        "                            when 'RSG' then 'SERVICEDEGARDE'\n" +
                        "                            ELSE p.project_key\n" +
                        "                        END produit,\n" +
                        "                        '' sujet,\n" +
                        "                        crm_syvorio.intToInt11 (1) jira,\n" +
                        "                        crm_syvorio.intToInt11 (1) case_closed,\n" +
                        "                        '' jira_resolution,\n" +
                        "                        j.created date,\n" +
                        "                        '' note_interne,\n" +
                        "                        crm_syvorio.intToInt11 (1) `read`,\n" +
                        "                        '' description1,\n" +
                        "                        crm_syvorio.intToInt11 (1) type_demande,\n" +
                        "                        crm_syvorio.intToInt11 (1) priorite,\n" +
                        "                        '' email_user,\n" +
                        "                        crm_syvorio.intToInt11 (1) timer,\n" +
                        "                        crm_syvorio.IntToBit1(0) niveau2,\n" +
                        "                        '' sprint_id,\n" +
                        "                        crm_syvorio.intToInt11 (1) sprint_updated,\n" +
                        "                        crm_syvorio.IntToBit1(0) public,\n" +
                        "                        crm_syvorio.intToInt11 (1) jira_composante_id,\n" +
                        "                        current_date timestamp,\n" +
                        "                        current_date date_rappel,\n" +
                        "                        '' composante,\n" +
                        "                    coalesce(v.popularity,0) popularity,\n" +
                        "\t                    c.categorie, j.created" +
                        "" + sql + ") t" +
                        " ORDER BY " + (order != string.Empty ? order + ", " : "") + " t.created DESC " +
                        " LIMIT " + (pageIndex * pageSize).ToString() + ", " + pageSize.ToString()),
                    Selector = LoadAmelioCalc,
                };
                // Rows are ordered by the caller's text and then newest first by created, with the
                // same LIMIT paging as the request loader.
                LoadAsync(list => callback(list, _pageCount), rowLoader);
            });
        }

        /// <summary>
        /// Only the category list is filled for these rows; contact, status text and sprint
        /// properties stay unset. Empty column text yields a list holding one empty string, because
        /// "".Split(',') returns [""].
        /// </summary>
        private static void LoadAmelioCalc(WebReader w, JiraRow r)
        {
            r.Categories = new List<string>(w.GetString(JiraRow.FieldCount, "").Split(','));
        }

        // méthode qui permet de récupérer les éléments de chaque row
        private static void LoadCalc(WebReader w, JiraRow r)
        {

            // Index 34 is the support person's name joined on personne_support_id. When it is
            // empty, it is replaced by 'Aucun' further down.
            r.Responsable = w.GetString(34, "");


            // Produit decides which schema's joined columns describe the client. BC, CPE and
            // REGROUPEMENT each read a bureau name, person phone, person name, Usager and bureau
            // phone. SERVICEDEGARDE has no TelClient. Any other produit leaves these properties
            // unset.
            if (r.Produit == "BC")
            {
                // Any '() -' text is removed from the bureau name at index 31. Contact is the BC
                // person's phone at index 28, passed through FormatTel. TelClient at index 49 is
                // built as ' (indicatif1) part1-part2' and is empty when any part is NULL, because
                // CONCAT then returns NULL.
                r.NomClient = w.GetString(31, "").Replace("() -", "");//BC find
                r.Contact = w.GetString(JiraRow.FieldCount, "").FormatTel();
                r.ContactNom = w.GetString(39, "");
                r.Courriel = w.GetString(45, "");
                r.TelClient = w.GetString(49, "");
            }
            else if (r.Produit == "CPE")
            {
                // Same layout shifted by one position: bureau name 32, phone 29, name 40, Usager
                // 46, bureau phone 50.
                r.NomClient = w.GetString(32, "").Replace("() -", ""); //CPE find
                r.Contact = w.GetString(29, "").FormatTel();
                r.ContactNom = w.GetString(40, "");
                r.Courriel = w.GetString(46, "");
                r.TelClient = w.GetString(50, "");
            }
            else if (r.Produit == "REGROUPEMENT")
            {
                // Group columns: bureau name 33, phone 30, name 41, Usager 47, bureau phone 51.
                r.NomClient = w.GetString(33, "").Replace("() -", ""); //Groupe find
                r.Contact = w.GetString(30, "").FormatTel();
                r.ContactNom = w.GetString(41, "");
                r.Courriel = w.GetString(47, "");
                r.TelClient = w.GetString(51, "");
            }
            else if (r.Produit == "SERVICEDEGARDE")
            {
                // Index 35 is the constant column of the loader's Sql, not a joined name. Contact
                // comes from index 52, the RSG person's phone.
                r.NomClient = w.GetString(35, "").Replace("() -", ""); //Service De Garde
                r.Contact = w.GetString(52, "").FormatTel();
                r.ContactNom = w.GetString(42, "");
                r.Courriel = w.GetString(48, "");
            }

            // An empty support name becomes 'Aucun', so the field always shows some text.
            if (r.Responsable == "")
                r.Responsable = "Aucun";



            //Créer le texte de statut
            r.StatutDesc = "";

            // Only recognised StatutDemande values get text. Resolu and Accepte share the resolved
            // text, while Ouvert and any unknown value keep the empty string set just above.
            switch (r.Status)
            {
                case (int)(ListeDemandes.StatutDemande.Nouvelle):
                    r.StatutDesc = ApplicationStrings.JiraOpen;
                    break;
                case (int)(ListeDemandes.StatutDemande.Ouvert):
                    break;
                case (int)(ListeDemandes.StatutDemande.EnCours):
                    r.StatutDesc = ApplicationStrings.JiraInProgress;
                    break;
                case (int)(ListeDemandes.StatutDemande.Resolu):
                    r.StatutDesc = ApplicationStrings.JiraResolved;
                    break;
                case (int)(ListeDemandes.StatutDemande.Accepte):
                    r.StatutDesc = ApplicationStrings.JiraResolved;
                    break;
                case (int)(ListeDemandes.StatutDemande.Ferme):
                    r.StatutDesc = ApplicationStrings.JiraClosed;
                    break;
                case (int)(ListeDemandes.StatutDemande.Analyse):
                    r.StatutDesc = ApplicationStrings.JiraAnalysis;
                    break;
                default:
                    break;
            }

            // Index 37 is empty when the linked issue has no open sprint. Index 38 is the issue's
            // own id, present whenever t.jira_id matches an issue key. It is read as a decimal
            // with 0 as the fallback and then converted to Int32.
            r.SprintName = w.GetString(37, "");
            r.JiraInternalId = Convert.ToInt32(w.GetDecimal(38, 0));
            // The comma-joined component names at index 43 are split into the list. An empty value
            // gives a single empty entry.
            r.Categories = new List<string>(w.GetString(43, "").Split(','));

        }

        /// <summary>
        /// Categories and the properties after it are filled only by the loaders' selectors. Their
        /// setters notify bindings but never set IsDirty, and SaveAsync never writes them. The
        /// comparison is by reference, so assigning a new list with the same items still notifies.
        /// </summary>
        public List<string> Categories
        {
            get { return _current.Categories; }
            set
            {
                if (_current.Categories == value)
                    return;

                _current.Categories = value;
                OnNotify("Categories");
            }
        }

        /// <summary>
        /// Client name chosen by produit in LoadCalc.
        /// </summary>
        public string NomClient
        {
            get { return _current.NomClient; }
            set
            {
                if (_current.NomClient == value) return;
                _current.NomClient = value;
                OnNotify("NomClient");
            }
        }

        /// <summary>
        /// Contact person's phone, formatted with FormatTel.
        /// </summary>
        public string Contact
        {
            get { return _current.Contact; }
            set
            {
                if (_current.Contact == value) return;
                _current.Contact = value;
                OnNotify("Contact");
            }
        }

        /// <summary>
        /// Taken from the Usager column of the person table that matches the row's produit.
        /// </summary>
        public string Courriel
        {
            get { return _current.Courriel; }
            set
            {
                if (_current.Courriel == value) return;
                _current.Courriel = value;
                OnNotify("Courriel");
            }
        }

        /// <summary>
        /// Bureau phone; it stays unset for SERVICEDEGARDE rows.
        /// </summary>
        public string TelClient
        {
            get { return _current.TelClient; }
            set
            {
                if (_current.TelClient == value) return;
                _current.TelClient = value;
                OnNotify("TelClient");
            }
        }

        /// <summary>
        /// First and last name of the person on personne_id, taken from the table that matches
        /// produit.
        /// </summary>
        public string ContactNom
        {
            get { return _current.ContactNom; }
            set
            {
                if (_current.ContactNom == value) return;
                _current.ContactNom = value;
                OnNotify("ContactNom");
            }
        }

        /// <summary>
        /// Status text computed once at load; it does not follow later Status changes.
        /// </summary>
        public string StatutDesc
        {
            get { return _current.StatutDesc; }
            set
            {
                if (_current.StatutDesc == value) return;
                _current.StatutDesc = value;
                OnNotify("StatutDesc");
            }
        }

        /// <summary>
        /// Name of the linked issue's open sprint, or empty when there is none.
        /// </summary>
        public string SprintName
        {
            get { return _current.SprintName; }
            set
            {
                if (_current.SprintName == value) return;
                _current.SprintName = value;
                OnNotify("SprintName");
            }
        }

        /// <summary>
        /// Support person's name, or 'Aucun' when LoadCalc found none.
        /// </summary>
        public string Responsable
        {
            get { return _current.Responsable; }
            set
            {
                if (_current.Responsable == value) return;
                _current.Responsable = value;
                OnNotify("Responsable");
            }
        }

        /// <summary>
        /// Internal id of the issue whose key equals jira_id, or 0 when LoadCalc matched none.
        /// </summary>
        public Int32 JiraInternalId
        {
            get { return _current.JiraInternalId; }
            set
            {
                if (_current.JiraInternalId == value) return;
                _current.JiraInternalId = value;
                OnNotify("JiraInternalId");
            }
        }

        /// <summary>
        /// A struct, so plain assignment copies every field: _backup, _original and the saved copy
        /// in SaveAsync are independent snapshots of the value and string fields, while Categories
        /// is one list shared by all copies. The fields up to TypeDemande mirror the 28 columns,
        /// and the rest hold values computed by the loaders.
        /// </summary>
        private struct JiraRecord
        {
            public Int32? BcId;
            public Int32? CaseClosed;
            public String Composante;
            public DateTime? Date;
            public DateTime? DateRappel;
            public String Description;
            public String EmailUser;
            /// <summary>
            /// The only non-nullable column. It is 0 on a new row until the INSERT result replaces
            /// it.
            /// </summary>
            public Int32 Id;
            public Int32? Jira;
            public Int32? JiraComposanteId;
            public String JiraId;
            public String JiraResolution;
            public Boolean? Niveau2;
            public String NoteInterne;
            public String PersonneId;
            public String PersonneSupportId;
            public Int32? Priorite;
            public String Produit;
            public Boolean? Public;
            public Int32? Read;
            public String Resolution;
            public String SprintId;
            public Int32? SprintUpdated;
            public Int32? Status;
            public String Sujet;
            public Int32? Timer;
            public DateTime? Timestamp;
            public Int32? TypeDemande;
            public List<string> Categories;
            public string NomClient;
            public string Contact;
            public string Courriel;
            public string TelClient;
            public string ContactNom;
            public string Responsable;
            public string StatutDesc;
            public string SprintName;
            public int JiraInternalId;

        }
    }
}
