/*
 * Holds one user_option row, keyed by personne_id, for binding and editing. Every column value
 * lives in a private struct, so one assignment snapshots the whole row, both for cancelling an
 * edit and for remembering the last loaded or saved state. LoadAsync builds a SELECT, reads each
 * result row into a new instance and hands the list back through the UI dispatcher;
 * LoadOptionsAsync adds a join on personne to fill two display-only values. Property setters mark
 * the row dirty, re-check their own limits and notify. SaveAsync then sends an INSERT or UPDATE
 * chosen by RowState, DeleteAsync removes the row by personne_id, and an IsProcessing flag makes
 * either call return while a request is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;
using Math = System.Math;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Editable row over user_option. IEditableObject lets a bound control open an edit, then keep
    /// it with EndEdit or roll it back with CancelEdit, separately from any save to the server.
    /// </summary>
    public class UserOptionRow : Row, IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause. They are read by index 0 to 20, so any extra columns
        /// a RowLoader appends start at this index, 21.
        /// </summary>
        public const int FieldCount = 21;

        /// <summary>
        /// Default column list. Its order fixes the reader indices in LoadAsync, so a column added
        /// or moved here must also be matched there, in FieldCount, and in the INSERT and UPDATE
        /// built by SaveAsync.
        /// </summary>
        public const string SelectClause = "SELECT "
            + "t.depart_click_simple,"
            + "t.installation_id,"
            + "t.personne_id,"
            + "t.presence_absent_a_la_fin,"
            + "t.presence_affichage_nom,"
            + "t.presence_ask_service,"
            + "t.presence_cadre_couleur,"
            + "t.presence_click_simple,"
            + "t.presence_debut_rounding,"
            + "t.presence_deplacement,"
            + "t.presence_dossier_puce,"
            + "t.presence_fin_rounding,"
            + "t.presence_groupe_age,"
            + "t.presence_groupe_id,"
            + "t.presence_minute,"
            + "t.presence_show_personne_no_contract,"
            + "t.presence_type_affichage,"
            + "t.ribbon_minimized,"
            + "t.type_impression,"
            + "t.use_oob,"
            + "t.use_ribbon_menu"
        ;

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit. Non-null means an edit is open, and it is
        /// what CancelEdit restores.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it stood when the edit opened, so cancelling also restores whether the row
        /// had unsaved changes.
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// Live values that every property reads and writes. Setters change its fields in place.
        /// </summary>
        private UserOptionRecord _current;
        /// <summary>
        /// Values as last loaded or saved. The UPDATE in SaveAsync finds the stored row through
        /// this PersonneId, so changing PersonneId on the live record still updates the row it came
        /// from.
        /// </summary>
        private UserOptionRecord _original;

        /// <summary>
        /// Carries the alias t that SelectClause and the join queries refer to. RealTableName is
        /// the bare name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName = "user_option t";
        public static string RealTableName = "user_option";
    
        public UserOptionRow()
        {
            // Runs the checks on an empty record, so a new row starts with a MandatoryField error
            // on PersonneId until one is set.
            Validate();
        }

        #region IEditableObject

        public void BeginEdit()
        {
            // A nested BeginEdit while an edit is open is ignored, which keeps the first snapshot.
            if (_backup != null) return;
            // UserOptionRecord is a struct, so this stores a copy, and later setter changes to
            // _current do not reach the backup.
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Hook for subclasses; it is empty in this class.
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            // Without an open edit there is nothing to restore.
            if (_backup == null)
                return;

            // Unboxing gives back the values from BeginEdit, including PrenomNom and Email.
            _current = (UserOptionRecord)_backup;
            _backup = null;

            IsDirty = _backupIsDirty;

            // Re-runs the checks so the error state matches the restored values rather than the
            // discarded edits.
            Validate();

            // Passes an empty property name, which bindings that follow the INotifyPropertyChanged
            // convention treat as every property having changed.
            OnNotify("");
        }

        public void EndEdit()
        {
            // Keeps the edited values and closes the edit. Nothing is sent to the server, and
            // IsDirty stays as the setters left it.
            _backup = null;
        }
        
        protected override void OnBeginEdit()
        {
        }

        #endregion

        /// <summary>
        /// Sends a DELETE for the personne_id in the live record. On success the row is marked
        /// Deleted and clean, so a later SaveAsync goes straight to its callback without writing.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            // A call made while a save or delete is pending is dropped without invoking callback.
            if (IsProcessing)
                return;
                
            IsProcessing = true;
            
            // The key comes from _current, not _original, so an unsaved change to PersonneId
            // changes which row is deleted.
            WebCommand webCommand = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _current.PersonneId.ToSql()
            };

            webCommand.ExecuteNonQuery(result =>
            {
                // On failure the flag is cleared so the delete can be retried, and the exception
                // is rethrown with RowState and IsDirty unchanged and callback not called.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        private void OnRowChanged()
        {
            // Raises RowChanged with this row only when it has subscribers.
            if (RowChanged != null)
                RowChanged(this);
        }

        #region Validation

        /// <summary>
        /// Full check of the fields that have limits. Each string setter repeats the same test for
        /// its own property only, so a limit changed here must also change in the matching setter.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            // Null, empty or whitespace-only values are all errors; for example, "  " fails this
            // check.
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            // Math.Min(int.MaxValue, 255) is 255, so a 256-character PersonneId gets ContentToLong
            // formatted with 255. The limits for the four string columns are 255, 255, 100 and
            // 255.
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            if (PresenceAffichageNom != null && PresenceAffichageNom.Length > Math.Min(int.MaxValue, 255)) AddError("PresenceAffichageNom", string.Format(ErrorResources.ContentToLong, 255));
            if (PresenceGroupeId != null && PresenceGroupeId.Length > Math.Min(int.MaxValue, 100)) AddError("PresenceGroupeId", string.Format(ErrorResources.ContentToLong, 100));
            if (PresenceTypeAffichage != null && PresenceTypeAffichage.Length > Math.Min(int.MaxValue, 255)) AddError("PresenceTypeAffichage", string.Format(ErrorResources.ContentToLong, 255));
        }

        #endregion
       
        #region Properties

        /// <summary>
        /// The same setter pattern holds for every column property. An equal value returns with no
        /// notification; otherwise the value is written into _current, the row is marked dirty,
        /// this property's errors are cleared and the change is notified.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int? DepartClickSimple
        {
            get { return _current.DepartClickSimple; }
            set
            {
                // Nullable comparison: null equals only null, so setting null over 0 counts as a
                // change and marks the row dirty.
                if (_current.DepartClickSimple == value) return;
                var oldValue = _current.DepartClickSimple;
                _current.DepartClickSimple = value;
                IsDirty = true;
                ClearErrors("DepartClickSimple");
                OnNotify("DepartClickSimple");
            }
        }

        [Display(AutoGenerateField=false)]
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

        [Display(AutoGenerateField=false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                // Null and empty count as the same value. For example, going from null to ""
                // returns here and leaves the row clean.
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // Only PersonneId's own errors are rebuilt, using the same mandatory and length
                // checks as Validate.
                if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceAbsentALaFin
        {
            get { return _current.PresenceAbsentALaFin; }
            set
            {
                if (_current.PresenceAbsentALaFin == value) return;
                var oldValue = _current.PresenceAbsentALaFin;
                _current.PresenceAbsentALaFin = value;
                IsDirty = true;
                ClearErrors("PresenceAbsentALaFin");
                OnNotify("PresenceAbsentALaFin");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PresenceAffichageNom
        {
            get { return _current.PresenceAffichageNom; }
            set
            {
                if ((_current.PresenceAffichageNom ?? "") == (value ?? "")) return;
                if ((_current.PresenceAffichageNom == "" ? null : _current.PresenceAffichageNom) == (value == "" ? null : value))
                    return;

                var oldValue = _current.PresenceAffichageNom;
                _current.PresenceAffichageNom = value;
                IsDirty = true;
                ClearErrors("PresenceAffichageNom");
                // The limit is 255 characters; a null value skips the check.
                if (PresenceAffichageNom != null && PresenceAffichageNom.Length > Math.Min(int.MaxValue, 255)) AddError("PresenceAffichageNom", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PresenceAffichageNom");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceAskService
        {
            get { return _current.PresenceAskService; }
            set
            {
                if (_current.PresenceAskService == value) return;
                var oldValue = _current.PresenceAskService;
                _current.PresenceAskService = value;
                IsDirty = true;
                ClearErrors("PresenceAskService");
                OnNotify("PresenceAskService");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceCadreCouleur
        {
            get { return _current.PresenceCadreCouleur; }
            set
            {
                if (_current.PresenceCadreCouleur == value) return;
                var oldValue = _current.PresenceCadreCouleur;
                _current.PresenceCadreCouleur = value;
                IsDirty = true;
                ClearErrors("PresenceCadreCouleur");
                OnNotify("PresenceCadreCouleur");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceClickSimple
        {
            get { return _current.PresenceClickSimple; }
            set
            {
                if (_current.PresenceClickSimple == value) return;
                var oldValue = _current.PresenceClickSimple;
                _current.PresenceClickSimple = value;
                IsDirty = true;
                ClearErrors("PresenceClickSimple");
                OnNotify("PresenceClickSimple");
            }
        }

        /// <summary>
        /// This column is non-nullable in the record and read without a null check in LoadAsync, as
        /// are PresenceDossierPuce, PresenceFinRounding, PresenceGroupeAge and PresenceMinute. A
        /// new row sends 0 for each of them unless it is set.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int PresenceDebutRounding
        {
            get { return _current.PresenceDebutRounding; }
            set
            {
                if (_current.PresenceDebutRounding == value) return;
                var oldValue = _current.PresenceDebutRounding;
                _current.PresenceDebutRounding = value;
                IsDirty = true;
                ClearErrors("PresenceDebutRounding");
                OnNotify("PresenceDebutRounding");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceDeplacement
        {
            get { return _current.PresenceDeplacement; }
            set
            {
                if (_current.PresenceDeplacement == value) return;
                var oldValue = _current.PresenceDeplacement;
                _current.PresenceDeplacement = value;
                IsDirty = true;
                ClearErrors("PresenceDeplacement");
                OnNotify("PresenceDeplacement");
            }
        }

        [Display(AutoGenerateField=false)]
        public int PresenceDossierPuce
        {
            get { return _current.PresenceDossierPuce; }
            set
            {
                if (_current.PresenceDossierPuce == value) return;
                var oldValue = _current.PresenceDossierPuce;
                _current.PresenceDossierPuce = value;
                IsDirty = true;
                ClearErrors("PresenceDossierPuce");
                OnNotify("PresenceDossierPuce");
            }
        }

        [Display(AutoGenerateField=false)]
        public int PresenceFinRounding
        {
            get { return _current.PresenceFinRounding; }
            set
            {
                if (_current.PresenceFinRounding == value) return;
                var oldValue = _current.PresenceFinRounding;
                _current.PresenceFinRounding = value;
                IsDirty = true;
                ClearErrors("PresenceFinRounding");
                OnNotify("PresenceFinRounding");
            }
        }

        [Display(AutoGenerateField=false)]
        public int PresenceGroupeAge
        {
            get { return _current.PresenceGroupeAge; }
            set
            {
                if (_current.PresenceGroupeAge == value) return;
                var oldValue = _current.PresenceGroupeAge;
                _current.PresenceGroupeAge = value;
                IsDirty = true;
                ClearErrors("PresenceGroupeAge");
                OnNotify("PresenceGroupeAge");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PresenceGroupeId
        {
            get { return _current.PresenceGroupeId; }
            set
            {
                if ((_current.PresenceGroupeId ?? "") == (value ?? "")) return;
                if ((_current.PresenceGroupeId == "" ? null : _current.PresenceGroupeId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.PresenceGroupeId;
                _current.PresenceGroupeId = value;
                IsDirty = true;
                ClearErrors("PresenceGroupeId");
                // The limit here is 100 characters, so a 101-character value adds ContentToLong
                // formatted with 100.
                if (PresenceGroupeId != null && PresenceGroupeId.Length > Math.Min(int.MaxValue, 100)) AddError("PresenceGroupeId", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("PresenceGroupeId");
            }
        }

        [Display(AutoGenerateField=false)]
        public int PresenceMinute
        {
            get { return _current.PresenceMinute; }
            set
            {
                if (_current.PresenceMinute == value) return;
                var oldValue = _current.PresenceMinute;
                _current.PresenceMinute = value;
                IsDirty = true;
                ClearErrors("PresenceMinute");
                OnNotify("PresenceMinute");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? PresenceShowPersonneNoContract
        {
            get { return _current.PresenceShowPersonneNoContract; }
            set
            {
                if (_current.PresenceShowPersonneNoContract == value) return;
                var oldValue = _current.PresenceShowPersonneNoContract;
                _current.PresenceShowPersonneNoContract = value;
                IsDirty = true;
                ClearErrors("PresenceShowPersonneNoContract");
                OnNotify("PresenceShowPersonneNoContract");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PresenceTypeAffichage
        {
            get { return _current.PresenceTypeAffichage; }
            set
            {
                if ((_current.PresenceTypeAffichage ?? "") == (value ?? "")) return;
                if ((_current.PresenceTypeAffichage == "" ? null : _current.PresenceTypeAffichage) == (value == "" ? null : value))
                    return;

                var oldValue = _current.PresenceTypeAffichage;
                _current.PresenceTypeAffichage = value;
                IsDirty = true;
                ClearErrors("PresenceTypeAffichage");
                if (PresenceTypeAffichage != null && PresenceTypeAffichage.Length > Math.Min(int.MaxValue, 255)) AddError("PresenceTypeAffichage", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PresenceTypeAffichage");
            }
        }

        /// <summary>
        /// Read with GetBoolean unless the column is NULL, so the property can hold null, true or
        /// false.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? RibbonMinimized
        {
            get { return _current.RibbonMinimized; }
            set
            {
                if (_current.RibbonMinimized == value) return;
                var oldValue = _current.RibbonMinimized;
                _current.RibbonMinimized = value;
                IsDirty = true;
                ClearErrors("RibbonMinimized");
                OnNotify("RibbonMinimized");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? TypeImpression
        {
            get { return _current.TypeImpression; }
            set
            {
                if (_current.TypeImpression == value) return;
                var oldValue = _current.TypeImpression;
                _current.TypeImpression = value;
                IsDirty = true;
                ClearErrors("TypeImpression");
                OnNotify("TypeImpression");
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? UseOob
        {
            get { return _current.UseOob; }
            set
            {
                if (_current.UseOob == value) return;
                var oldValue = _current.UseOob;
                _current.UseOob = value;
                IsDirty = true;
                ClearErrors("UseOob");
                OnNotify("UseOob");
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? UseRibbonMenu
        {
            get { return _current.UseRibbonMenu; }
            set
            {
                if (_current.UseRibbonMenu == value) return;
                var oldValue = _current.UseRibbonMenu;
                _current.UseRibbonMenu = value;
                IsDirty = true;
                ClearErrors("UseRibbonMenu");
                OnNotify("UseRibbonMenu");
            }
        }

        #endregion

        #region Load Methods

        /// <summary>
        /// Builds the SQL as a select list plus a FROM part. Without a loader this is SelectClause
        /// followed by " FROM user_option t". A loader may replace the select list, ask for
        /// DISTINCT, and replace everything after the column list with its Sql, which must then
        /// begin with its own extra columns or FROM.
        /// </summary>
        public static void LoadAsync(Action<List<UserOptionRow>> callback, RowLoader<UserOptionRow> rowLoader = null)
        {
            // An empty loader Select falls back to SelectClause.
            string select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
        
            // When Distinct is set, every occurrence of SELECT in the select list becomes SELECT
            // DISTINCT.
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // With LoadOptionsAsync, SelectClause is followed by ", concat(...), p.usager FROM
            // user_option t inner join ...", which gives 23 columns.
            string sql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);

            var webCommand = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };

            // The reader callback builds every row, then posts the finished list to the UI
            // dispatcher.
            webCommand.ExecuteReader(result =>
            {
                var reader = result.ReadResult();
                List<UserOptionRow> list = new List<UserOptionRow>();
                // Optional per-row hook that reads columns beyond the first 21.
                Action<WebReader, UserOptionRow> selector = rowLoader == null ? null : rowLoader.Selector;

                try
                {
                    while (reader.Read())
                    {
                        // Fields are assigned straight into the record, bypassing the setters, so
                        // loading raises no notifications. Nullable columns test IsDbNull first,
                        // while personne_id and the five int columns are read directly.
                        var r = new UserOptionRow
                        {
                            RowState = RowState.Inserted,
                            _current = 
                            new UserOptionRecord()
                            {
                                DepartClickSimple = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
                                InstallationId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
                                PersonneId = reader.GetString(2),
                                PresenceAbsentALaFin = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
                                PresenceAffichageNom = reader.IsDbNull(4) ? (string)null : reader.GetString(4),
                                PresenceAskService = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
                                PresenceCadreCouleur = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6),
                                PresenceClickSimple = reader.IsDbNull(7) ? (int?)null : reader.GetInt32(7),
                                PresenceDebutRounding = reader.GetInt32(8),
                                PresenceDeplacement = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9),
                                PresenceDossierPuce = reader.GetInt32(10),
                                PresenceFinRounding = reader.GetInt32(11),
                                PresenceGroupeAge = reader.GetInt32(12),
                                PresenceGroupeId = reader.IsDbNull(13) ? (string)null : reader.GetString(13),
                                PresenceMinute = reader.GetInt32(14),
                                PresenceShowPersonneNoContract = reader.IsDbNull(15) ? (int?)null : reader.GetInt32(15),
                                PresenceTypeAffichage = reader.IsDbNull(16) ? (string)null : reader.GetString(16),
                                RibbonMinimized = reader.IsDbNull(17) ? (bool?)null : reader.GetBoolean(17),
                                TypeImpression = reader.IsDbNull(18) ? (int?)null : reader.GetInt32(18),
                                UseOob = reader.IsDbNull(19) ? (bool?)null : reader.GetBoolean(19),
                                UseRibbonMenu = reader.IsDbNull(20) ? (bool?)null : reader.GetBoolean(20)
                            }
                        };
                        // Runs before the snapshot below, so values the selector sets through
                        // properties, such as InstallationId, become part of _original.
                        if (selector != null) selector(reader, r);
                        // Validation runs on the loaded values, so data from the server that
                        // breaks a limit shows as an error right away.
                        r.Validate();
                        // The selector's setters may have marked the row dirty; a freshly loaded
                        // row starts clean.
                        r.IsDirty = false;
                        // Struct copy, so later edits to _current leave this snapshot as it was
                        // loaded.
                        r._original = r._current;
                        list.Add(r);
                    }
                }
                finally
                {
                    // The reader is disposed even when reading a row throws; in that case callback
                    // is never invoked.
                    if (reader != null)
                        reader.Dispose();
                }

                // The command was created with IsSynchronizedWithDispatcher set to false, so the
                // list is handed to callback through Deployment.Current.Dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Loads the rows of every personne whose bc_id equals bc. The concatenated prenom and nom
        /// are added as column 21 and usager as column 22, and LoadCalc reads both.
        /// </summary>
        public static void LoadOptionsAsync(int bc, Action<List<UserOptionRow>> callback)
        {
            var rowLoader = new RowLoader<UserOptionRow>
            {
                Sql = ", concat(p.prenom,' ',p.nom), p.usager FROM " + TableName + " inner join personne p on p.id = t.personne_id  where p.bc_id = " + bc.ToSql(),
                Selector = LoadCalc
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Same join and extra columns as the overload above, filtered on the given personne_id
        /// instead of bc_id.
        /// </summary>
        public static void LoadOptionsAsync(string id, Action<List<UserOptionRow>> callback)
        {
            var rowLoader = new RowLoader<UserOptionRow>
            {
                Sql = ", concat(p.prenom,' ',p.nom), p.usager FROM " + TableName + " inner join personne p on p.id = t.personne_id WHERE t.personne_id = " + id.ToSql(),
                Selector = LoadCalc
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Reads the joined columns by index: FieldCount (21) holds the concatenated name, and 22
        /// holds usager, which goes into Email.
        /// </summary>
        private static void LoadCalc(WebReader w, UserOptionRow r)
        {
            r.PrenomNom = w.GetString(UserOptionRow.FieldCount, "");
            r.Email = w.GetString(22, "");
            // In an admin session every loaded row gets InstallationId -1. This happens before the
            // load loop resets IsDirty and takes the _original snapshot, so the row looks clean,
            // yet a later save of that row writes -1.
            if (Session.SessionManager.IsAdmin)
                r.InstallationId = -1;
        }

        /// <summary>
        /// Display value from the join. Its setter does not mark the row dirty, and neither the
        /// INSERT nor the UPDATE includes it; Email works the same way.
        /// </summary>
        public string PrenomNom
        {
            get { return _current.PrenomNom; }
            set
            {
                if (_current.PrenomNom == value) return;
                _current.PrenomNom = value;
                OnNotify("PrenomNom");
            }
        }
        public string Email
        {
            get { return _current.Email; }
            set
            {
                if (_current.Email == value) return;
                _current.Email = value;
                OnNotify("Email");
            }
        }

        #endregion

        #region Save Methods

        /// <summary>
        /// Writes the live values: an INSERT when RowState is Detached, otherwise an UPDATE keyed
        /// on _original.PersonneId. On success the row becomes Inserted and clean.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            // Returns without invoking callback while a save or delete is pending.
            if (IsProcessing)
                return;

            // Nothing has changed, so callback runs at once without a request.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }
            
            // A deleted row is never written back, even if it is dirty.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;

            var webCommand = new WebCommand();

            // The column list and the VALUES list follow the same order as SelectClause, and each
            // value is converted with ToSql.
            if (RowState == RowState.Detached)
                webCommand.CommandText = "INSERT INTO " + RealTableName + " (`depart_click_simple`,`installation_id`,`personne_id`,`presence_absent_a_la_fin`,`presence_affichage_nom`,`presence_ask_service`,`presence_cadre_couleur`,`presence_click_simple`,`presence_debut_rounding`,`presence_deplacement`,`presence_dossier_puce`,`presence_fin_rounding`,`presence_groupe_age`,`presence_groupe_id`,`presence_minute`,`presence_show_personne_no_contract`,`presence_type_affichage`,`ribbon_minimized`,`type_impression`,`use_oob`,`use_ribbon_menu`) VALUES ("
                 + (_current.DepartClickSimple).ToSql() + "," 
                 + (_current.InstallationId).ToSql() + "," 
                 + (_current.PersonneId).ToSql() + "," 
                 + (_current.PresenceAbsentALaFin).ToSql() + "," 
                 + (_current.PresenceAffichageNom).ToSql() + "," 
                 + (_current.PresenceAskService).ToSql() + "," 
                 + (_current.PresenceCadreCouleur).ToSql() + "," 
                 + (_current.PresenceClickSimple).ToSql() + "," 
                 + (_current.PresenceDebutRounding).ToSql() + "," 
                 + (_current.PresenceDeplacement).ToSql() + "," 
                 + (_current.PresenceDossierPuce).ToSql() + "," 
                 + (_current.PresenceFinRounding).ToSql() + "," 
                 + (_current.PresenceGroupeAge).ToSql() + "," 
                 + (_current.PresenceGroupeId).ToSql() + "," 
                 + (_current.PresenceMinute).ToSql() + "," 
                 + (_current.PresenceShowPersonneNoContract).ToSql() + "," 
                 + (_current.PresenceTypeAffichage).ToSql() + "," 
                 + (_current.RibbonMinimized).ToSql() + "," 
                 + (_current.TypeImpression).ToSql() + "," 
                 + (_current.UseOob).ToSql() + "," 
                 + (_current.UseRibbonMenu).ToSql() + ")";
            else
                webCommand.CommandText = "UPDATE " + RealTableName + " SET `depart_click_simple`=" 
                    + (_current.DepartClickSimple).ToSql() + ",`installation_id`=" 
                    + (_current.InstallationId).ToSql() + ",`personne_id`=" 
                    + (_current.PersonneId).ToSql() + ",`presence_absent_a_la_fin`=" 
                    + (_current.PresenceAbsentALaFin).ToSql() + ",`presence_affichage_nom`=" 
                    + (_current.PresenceAffichageNom).ToSql() + ",`presence_ask_service`=" 
                    + (_current.PresenceAskService).ToSql() + ",`presence_cadre_couleur`=" 
                    + (_current.PresenceCadreCouleur).ToSql() + ",`presence_click_simple`=" 
                    + (_current.PresenceClickSimple).ToSql() + ",`presence_debut_rounding`=" 
                    + (_current.PresenceDebutRounding).ToSql() + ",`presence_deplacement`=" 
                    + (_current.PresenceDeplacement).ToSql() + ",`presence_dossier_puce`=" 
                    + (_current.PresenceDossierPuce).ToSql() + ",`presence_fin_rounding`=" 
                    + (_current.PresenceFinRounding).ToSql() + ",`presence_groupe_age`=" 
                    + (_current.PresenceGroupeAge).ToSql() + ",`presence_groupe_id`=" 
                    + (_current.PresenceGroupeId).ToSql() + ",`presence_minute`=" 
                    + (_current.PresenceMinute).ToSql() + ",`presence_show_personne_no_contract`=" 
                    + (_current.PresenceShowPersonneNoContract).ToSql() + ",`presence_type_affichage`=" 
                    + (_current.PresenceTypeAffichage).ToSql() + ",`ribbon_minimized`=" 
                    + (_current.RibbonMinimized).ToSql() + ",`type_impression`=" 
                    + (_current.TypeImpression).ToSql() + ",`use_oob`=" 
                    + (_current.UseOob).ToSql() + ",`use_ribbon_menu`=" 
                    + (_current.UseRibbonMenu).ToSql() + " WHERE `personne_id` = " 
                    + (_original.PersonneId).ToSql()
                ;
                
            // Snapshot of what is being sent. On success this snapshot, not whatever _current
            // holds at that later moment, becomes _original, so the next UPDATE finds the row by
            // the PersonneId just written.
            var saved = _current;
            webCommand.ExecuteNonQuery(result =>
            {
                // Failure clears IsProcessing and rethrows, leaving _original, RowState and
                // IsDirty as they were so the save can be retried.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // Inserted marks a row that exists on the server, so the next SaveAsync sends an
                // UPDATE instead of a second INSERT.
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        #endregion

        #region Undo Redo

        /// <summary>
        /// All values of one row are kept in a struct so that a single assignment copies them
        /// together. PrenomNom and Email travel with the column values but are never written to the
        /// table.
        /// </summary>
        private struct UserOptionRecord
        {
            public int? DepartClickSimple;
            public int? InstallationId;
            public string PersonneId;
            public int? PresenceAbsentALaFin;
            public string PresenceAffichageNom;
            public int? PresenceAskService;
            public int? PresenceCadreCouleur;
            public int? PresenceClickSimple;
            public int PresenceDebutRounding;
            public int? PresenceDeplacement;
            public int PresenceDossierPuce;
            public int PresenceFinRounding;
            public int PresenceGroupeAge;
            public string PresenceGroupeId;
            public int PresenceMinute;
            public int? PresenceShowPersonneNoContract;
            public string PresenceTypeAffichage;
            public bool? RibbonMinimized;
            public int? TypeImpression;
            public bool? UseOob;
            public bool? UseRibbonMenu;
            public string PrenomNom;
            public string Email;
        }

        #endregion
    }
}
