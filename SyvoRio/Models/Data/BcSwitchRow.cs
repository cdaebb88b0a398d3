/*
 * Maps each record of the bc_switch table to an editable row object that a UI can bind to and that
 * can load, insert, update and delete itself through asynchronous WebCommand calls. LoadAsync
 * builds a SELECT, reads each result record by column position into a private BcSwitchRecord
 * struct, and hands the finished list to the callback on the UI dispatcher. Property setters write
 * into the current record, mark the row dirty and notify; BeginEdit, CancelEdit and EndEdit keep a
 * boxed copy so an edit can be rolled back. SaveAsync sends an INSERT or UPDATE built from the
 * current record, and after success that record becomes the original whose bc_id keys the next
 * UPDATE. SaveAsync and DeleteAsync both return early while IsProcessing is set, so only one of
 * their requests runs at a time per row.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    public class BcSwitchRow : Row, System.ComponentModel.IEditableObject
    {
        #region Constants

        /// <summary>
        /// Equals the number of columns listed in SelectClause and of fields in BcSwitchRecord;
        /// LoadAsync reads them by ordinals 0 to 20.
        /// </summary>
        public const int FieldCount = 21;
        /// <summary>
        /// Columns are in alphabetical order and each ordinal in LoadAsync depends on that
        /// position, e.g. bc_id is third and is read with GetInt32(2). The t. prefix needs the
        /// alias that TableName supplies.
        /// </summary>
        public const string SelectClause = @"SELECT t.absence_sms_remplacement,t.assurance_manuelle,t.bc_id,t.copie_horaire_exception,t.filtre_presence_covid_19,t.import_test,t.is_presence_history_activated,t.legacy_presence_send,t.liste_rappel_calendrier,t.log_savechanges_activated,t.modif_contact,t.modif_contrat,t.modif_enfant,t.modif_horaire_abs_avance,t.old_contact_system,t.parent_in_cahier,t.rapport_occupation,t.send_presence_parallel,t.show_bureau_ft,t.show_presence_duration,t.sms";

        /// <summary>
        /// Table name with the alias t, used after FROM in reads so the t.-prefixed columns of
        /// SelectClause resolve.
        /// </summary>
        public static string TableName;
        /// <summary>
        /// Bare table name without an alias, used by the INSERT, UPDATE and DELETE statements.
        /// </summary>
        public static string RealTableName;

        #endregion

        /// <summary>
        /// Runs before any instance is built or any static member is read, so both names are set
        /// before LoadAsync or a write method uses them.
        /// </summary>
        static BcSwitchRow()
        {
            TableName = "bc_switch t";
            RealTableName = "bc_switch";
        }

        /// <summary>
        /// Runs the base validation once so a freshly built row starts with the validation state
        /// the base class gives its default values.
        /// </summary>
        public BcSwitchRow()
        {
            Validate();
        }

        #region IEditableObject Members

        // Editing backup
        private object _backup;
        /// <summary>
        /// The _backup field above holds a boxed copy of the record while an edit is open and is
        /// null otherwise; this flag keeps IsDirty from the same moment so CancelEdit can restore
        /// both together.
        /// </summary>
        private bool _backupIsDirty;
        // Data table record
        private BcSwitchRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private BcSwitchRecord _original;
        
        /// <summary>
        /// A second BeginEdit while an edit is open is ignored, so the snapshot always reflects the
        /// state at the first call. Assigning the struct to an object field boxes a copy, so later
        /// setter writes into _current leave the snapshot unchanged.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Without an open edit this does nothing. Otherwise it unboxes the snapshot back into
        /// _current, restores the dirty flag from BeginEdit, revalidates, and sends one
        /// notification with an empty property name instead of one per field. Example: BeginEdit on
        /// a clean row, set Sms to 3, CancelEdit: Sms returns to its old value and IsDirty is false
        /// again.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (BcSwitchRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Deletes by the bc_id held in the current record. Returns without calling the callback
        /// while another request on this row is running. On success the row becomes Deleted and
        /// clean, so a later SaveAsync only calls back without sending anything.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand()
            {
                CommandText = "DELETE FROM "+RealTableName+" WHERE `bc_id` = " + _current.BcId.ToSql()
            };
            command.ExecuteNonQuery(result=>
            {
                // The result is read before the state changes, so if reading it throws, the row is
                // not marked deleted and IsProcessing is cleared.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values and only drops the snapshot; IsDirty stays as it is, so the
        /// changes still go out on the next SaveAsync.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Hook that BeginEdit calls after taking the snapshot; empty for this row type.
        /// </summary>
        protected override void OnBeginEdit()
        {}

        /// <summary>
        /// Raises RowChanged with this row as argument when at least one handler is attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// Without a loader, or with a loader whose Select is the empty string, the default column
        /// list is used. A loader's Sql replaces the default " FROM bc_switch t" and is joined
        /// without a separator, so it must start with its own leading space and FROM clause, as the
        /// overload below shows.
        /// </summary>
        public static void LoadAsync(Action<List<BcSwitchRow>> callback, RowLoader<BcSwitchRow> rowLoader = null)
        {
            var select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            // String.Replace acts on every case-sensitive occurrence of SELECT in the text, not
            // only the first one.
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            var sql = string.Concat(select, (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM "+TableName : rowLoader.Sql);
            // The reader callback is not synchronized with the dispatcher, so rows are built off
            // the UI thread and only the final callback is posted to it.
            var command = new WebCommand
            {
                CommandText = sql, IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result =>
            {
                // The using block disposes the reader once all rows are read, and also when a read
                // throws.
                using (var reader = result.ReadResult())
                {
                    var selector = (rowLoader == null ? null : rowLoader.Selector);
                    var list = new List<BcSwitchRow>();
                    while (reader.Read())
                    {
                        // The record is assigned directly rather than through the setters, so no
                        // notifications are raised and IsDirty is not set by them. RowState
                        // Inserted marks a row that exists in the table, which makes SaveAsync
                        // issue an UPDATE. Each ordinal matches the column position in
                        // SelectClause, so a custom Select must keep that order and those types;
                        // Sms is the only column checked for NULL, which loads as null.
                        var row = new BcSwitchRow
                        {
                            RowState = RowState.Inserted,
                            _current = new BcSwitchRecord
                            {
                                AbsenceSmsRemplacement = reader.GetBoolean(0),
                                AssuranceManuelle = reader.GetInt32(1),
                                BcId = reader.GetInt32(2),
                                CopieHoraireException = reader.GetInt32(3),
                                FiltrePresenceCovid19 = reader.GetBoolean(4),
                                ImportTest = reader.GetInt32(5),
                                IsPresenceHistoryActivated = reader.GetBoolean(6),
                                LegacyPresenceSend = reader.GetBoolean(7),
                                ListeRappelCalendrier = reader.GetInt32(8),
                                LogSavechangesActivated = reader.GetBoolean(9),
                                ModifContact = reader.GetInt32(10),
                                ModifContrat = reader.GetInt32(11),
                                ModifEnfant = reader.GetInt32(12),
                                ModifHoraireAbsAvance = reader.GetInt32(13),
                                OldContactSystem = reader.GetInt32(14),
                                ParentInCahier = reader.GetBoolean(15),
                                RapportOccupation = reader.GetInt32(16),
                                SendPresenceParallel = reader.GetBoolean(17),
                                ShowBureauFt = reader.GetBoolean(18),
                                ShowPresenceDuration = reader.GetBoolean(19),
                                Sms = (reader.IsDbNull(20) ? (int?)null : reader.GetInt32(20))
                            }
                        };
                        // The loader's selector runs after the standard fields are filled, so it
                        // sees the whole record and can change the row before validation.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        // Cleared after the selector and Validate so a freshly loaded row counts
                        // as unchanged even if those touched its properties.
                        row.IsDirty = false;
                        // The struct copy keeps the loaded values as the original, whose BcId keys
                        // later UPDATEs, unaffected by later edits to _current.
                        row._original = row._current;
                        list.Add(row);
                    }
                    // The list goes to the callback through the UI dispatcher; a query with no
                    // matching records still calls back, with an empty list.
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            });
        }

        /// <summary>
        /// Loads the rows whose bc_id equals the given value with the default column list. Example:
        /// for 5 the SQL is SelectClause followed by " FROM bc_switch t WHERE bc_id = " and the
        /// ToSql text of 5.
        /// </summary>
        public static void LoadAsync(int bcId, Action<List<BcSwitchRow>> callback)
        {
            var rowLoader = new RowLoader<BcSwitchRow>()
            {
                Sql = string.Concat(" FROM ", TableName, " WHERE bc_id = ", bcId.ToSql())
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Returns without calling the callback while a request is running; calls back at once
        /// without a request when nothing changed or the row is deleted.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
            if (this.RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }
            IsProcessing = true;
            var command = new WebCommand();
            // A Detached row gets an INSERT of all 21 columns; any other state gets an UPDATE of
            // all columns keyed by _original. Example: a row loaded with BcId 5 and then set to
            // BcId 7 sends bc_id=7 in the SET list and WHERE bc_id = 5.
            command.CommandText = this.RowState == RowState.Detached
                ? "INSERT INTO " + RealTableName + " (`absence_sms_remplacement`,`assurance_manuelle`,`bc_id`,`copie_horaire_exception`,`filtre_presence_covid_19`,`import_test`,`is_presence_history_activated`,`legacy_presence_send`,`liste_rappel_calendrier`,`log_savechanges_activated`,`modif_contact`,`modif_contrat`,`modif_enfant`,`modif_horaire_abs_avance`,`old_contact_system`,`parent_in_cahier`,`rapport_occupation`,`send_presence_parallel`,`show_bureau_ft`,`show_presence_duration`,`sms`) VALUES (" + _current.AbsenceSmsRemplacement.ToSql() + "," + _current.AssuranceManuelle.ToSql() + "," + _current.BcId.ToSql() + "," + _current.CopieHoraireException.ToSql() + "," + _current.FiltrePresenceCovid19.ToSql() + "," + _current.ImportTest.ToSql() + "," + _current.IsPresenceHistoryActivated.ToSql() + "," + _current.LegacyPresenceSend.ToSql() + "," + _current.ListeRappelCalendrier.ToSql() + "," + _current.LogSavechangesActivated.ToSql() + "," + _current.ModifContact.ToSql() + "," + _current.ModifContrat.ToSql() + "," + _current.ModifEnfant.ToSql() + "," + _current.ModifHoraireAbsAvance.ToSql() + "," + _current.OldContactSystem.ToSql() + "," + _current.ParentInCahier.ToSql() + "," + _current.RapportOccupation.ToSql() + "," + _current.SendPresenceParallel.ToSql() + "," + _current.ShowBureauFt.ToSql() + "," + _current.ShowPresenceDuration.ToSql() + "," + _current.Sms.ToSql() + ")"
                : "UPDATE " + RealTableName + " SET `absence_sms_remplacement`=" + _current.AbsenceSmsRemplacement.ToSql() + ",`assurance_manuelle`=" + _current.AssuranceManuelle.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`copie_horaire_exception`=" + _current.CopieHoraireException.ToSql() + ",`filtre_presence_covid_19`=" + _current.FiltrePresenceCovid19.ToSql() + ",`import_test`=" + _current.ImportTest.ToSql() + ",`is_presence_history_activated`=" + _current.IsPresenceHistoryActivated.ToSql() + ",`legacy_presence_send`=" + _current.LegacyPresenceSend.ToSql() + ",`liste_rappel_calendrier`=" + _current.ListeRappelCalendrier.ToSql() + ",`log_savechanges_activated`=" + _current.LogSavechangesActivated.ToSql() + ",`modif_contact`=" + _current.ModifContact.ToSql() + ",`modif_contrat`=" + _current.ModifContrat.ToSql() + ",`modif_enfant`=" + _current.ModifEnfant.ToSql() + ",`modif_horaire_abs_avance`=" + _current.ModifHoraireAbsAvance.ToSql() + ",`old_contact_system`=" + _current.OldContactSystem.ToSql() + ",`parent_in_cahier`=" + _current.ParentInCahier.ToSql() + ",`rapport_occupation`=" + _current.RapportOccupation.ToSql() + ",`send_presence_parallel`=" + _current.SendPresenceParallel.ToSql() + ",`show_bureau_ft`=" + _current.ShowBureauFt.ToSql() + ",`show_presence_duration`=" + _current.ShowPresenceDuration.ToSql() + ",`sms`=" + _current.Sms.ToSql() + " WHERE `bc_id` = " + _original.BcId.ToSql();
            // The struct copy fixes the values that were sent, so _original receives exactly those
            // even if setters change _current while the request runs.
            var saved = _current;
            command.ExecuteNonQuery(result=>
            {
                // If reading the result throws, IsProcessing is cleared and nothing else changes,
                // so the row stays dirty, keeps its RowState and can be saved again.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // After an INSERT the record now exists in the table, so Inserted makes the next
                // save an UPDATE keyed by the bc_id just written.
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds no checks of its own to the base validation; it is called by the constructor,
        /// CancelEdit and LoadAsync.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
        }

        #endregion

        #region private types

        /// <summary>
        /// Holds one table record. Because it is a struct, assigning it to _original, saved or
        /// _backup copies every field, which lets those snapshots stay fixed while setters change
        /// _current. Field order and types follow SelectClause; only Sms allows null.
        /// </summary>
        private struct BcSwitchRecord
        {
            public bool AbsenceSmsRemplacement;
            public int AssuranceManuelle;
            public int BcId;
            public int CopieHoraireException;
            public bool FiltrePresenceCovid19;
            public int ImportTest;
            public bool IsPresenceHistoryActivated;
            public bool LegacyPresenceSend;
            public int ListeRappelCalendrier;
            public bool LogSavechangesActivated;
            public int ModifContact;
            public int ModifContrat;
            public int ModifEnfant;
            public int ModifHoraireAbsAvance;
            public int OldContactSystem;
            public bool ParentInCahier;
            public int RapportOccupation;
            public bool SendPresenceParallel;
            public bool ShowBureauFt;
            public bool ShowPresenceDuration;
            public int? Sms;
        }

        #endregion

        #region public properties

        /// <summary>
        /// AutoGenerateField false keeps the property out of fields that a data form or grid
        /// generates automatically. Every setter in this class follows the same steps: return if
        /// the value is unchanged, so assigning the same value leaves IsDirty and notifications
        /// alone; write into _current; mark the row dirty; clear errors recorded under the property
        /// name; notify with that name.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool AbsenceSmsRemplacement
        {
            get { return _current.AbsenceSmsRemplacement; }
            set
            {
                if (_current.AbsenceSmsRemplacement == value) return;
                var oldValue = _current.AbsenceSmsRemplacement;
                _current.AbsenceSmsRemplacement = value;
                IsDirty = true;
                this.ClearErrors("AbsenceSmsRemplacement");
                OnNotify("AbsenceSmsRemplacement");
            }
        }

        /// <summary>
        /// Stored as int rather than bool; read from ordinal 1, the assurance_manuelle column.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int AssuranceManuelle
        {
            get { return _current.AssuranceManuelle; }
            set
            {
                if (_current.AssuranceManuelle == value) return;
                var oldValue = _current.AssuranceManuelle;
                _current.AssuranceManuelle = value;
                IsDirty = true;
                this.ClearErrors("AssuranceManuelle");
                OnNotify("AssuranceManuelle");
            }
        }

        /// <summary>
        /// Changing BcId changes the bc_id value that a later INSERT or UPDATE writes, while the
        /// UPDATE still finds the record by the loaded value in _original; DeleteAsync uses this
        /// current value instead.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int BcId
        {
            get { return _current.BcId; }
            set
            {
                if (_current.BcId == value) return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                this.ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int CopieHoraireException
        {
            get { return _current.CopieHoraireException; }
            set
            {
                if (_current.CopieHoraireException == value) return;
                var oldValue = _current.CopieHoraireException;
                _current.CopieHoraireException = value;
                IsDirty = true;
                this.ClearErrors("CopieHoraireException");
                OnNotify("CopieHoraireException");
            }
        }

        /// <summary>
        /// Backed by the filtre_presence_covid_19 column, read as a bool from ordinal 4.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool FiltrePresenceCovid19
        {
            get { return _current.FiltrePresenceCovid19; }
            set
            {
                if (_current.FiltrePresenceCovid19 == value) return;
                var oldValue = _current.FiltrePresenceCovid19;
                _current.FiltrePresenceCovid19 = value;
                IsDirty = true;
                this.ClearErrors("FiltrePresenceCovid19");
                OnNotify("FiltrePresenceCovid19");
            }
        }

        /// <summary>
        /// Stored as int and read from ordinal 5, the import_test column.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ImportTest
        {
            get { return _current.ImportTest; }
            set
            {
                if (_current.ImportTest == value) return;
                var oldValue = _current.ImportTest;
                _current.ImportTest = value;
                IsDirty = true;
                this.ClearErrors("ImportTest");
                OnNotify("ImportTest");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool IsPresenceHistoryActivated
        {
            get { return _current.IsPresenceHistoryActivated; }
            set
            {
                if (_current.IsPresenceHistoryActivated == value) return;
                var oldValue = _current.IsPresenceHistoryActivated;
                _current.IsPresenceHistoryActivated = value;
                IsDirty = true;
                this.ClearErrors("IsPresenceHistoryActivated");
                OnNotify("IsPresenceHistoryActivated");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool LegacyPresenceSend
        {
            get { return _current.LegacyPresenceSend; }
            set
            {
                if (_current.LegacyPresenceSend == value) return;
                var oldValue = _current.LegacyPresenceSend;
                _current.LegacyPresenceSend = value;
                IsDirty = true;
                this.ClearErrors("LegacyPresenceSend");
                OnNotify("LegacyPresenceSend");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ListeRappelCalendrier
        {
            get { return _current.ListeRappelCalendrier; }
            set
            {
                if (_current.ListeRappelCalendrier == value) return;
                var oldValue = _current.ListeRappelCalendrier;
                _current.ListeRappelCalendrier = value;
                IsDirty = true;
                this.ClearErrors("ListeRappelCalendrier");
                OnNotify("ListeRappelCalendrier");
            }
        }

        /// <summary>
        /// Backed by log_savechanges_activated, read as a bool from ordinal 9.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool LogSavechangesActivated
        {
            get { return _current.LogSavechangesActivated; }
            set
            {
                if (_current.LogSavechangesActivated == value) return;
                var oldValue = _current.LogSavechangesActivated;
                _current.LogSavechangesActivated = value;
                IsDirty = true;
                this.ClearErrors("LogSavechangesActivated");
                OnNotify("LogSavechangesActivated");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ModifContact
        {
            get { return _current.ModifContact; }
            set
            {
                if (_current.ModifContact == value) return;
                var oldValue = _current.ModifContact;
                _current.ModifContact = value;
                IsDirty = true;
                this.ClearErrors("ModifContact");
                OnNotify("ModifContact");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ModifContrat
        {
            get { return _current.ModifContrat; }
            set
            {
                if (_current.ModifContrat == value) return;
                var oldValue = _current.ModifContrat;
                _current.ModifContrat = value;
                IsDirty = true;
                this.ClearErrors("ModifContrat");
                OnNotify("ModifContrat");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ModifEnfant
        {
            get { return _current.ModifEnfant; }
            set
            {
                if (_current.ModifEnfant == value) return;
                var oldValue = _current.ModifEnfant;
                _current.ModifEnfant = value;
                IsDirty = true;
                this.ClearErrors("ModifEnfant");
                OnNotify("ModifEnfant");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ModifHoraireAbsAvance
        {
            get { return _current.ModifHoraireAbsAvance; }
            set
            {
                if (_current.ModifHoraireAbsAvance == value) return;
                var oldValue = _current.ModifHoraireAbsAvance;
                _current.ModifHoraireAbsAvance = value;
                IsDirty = true;
                this.ClearErrors("ModifHoraireAbsAvance");
                OnNotify("ModifHoraireAbsAvance");
            }
        }

        /// <summary>
        /// Stored as int and read from ordinal 14, the old_contact_system column.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int OldContactSystem
        {
            get { return _current.OldContactSystem; }
            set
            {
                if (_current.OldContactSystem == value) return;
                var oldValue = _current.OldContactSystem;
                _current.OldContactSystem = value;
                IsDirty = true;
                this.ClearErrors("OldContactSystem");
                OnNotify("OldContactSystem");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool ParentInCahier
        {
            get { return _current.ParentInCahier; }
            set
            {
                if (_current.ParentInCahier == value) return;
                var oldValue = _current.ParentInCahier;
                _current.ParentInCahier = value;
                IsDirty = true;
                this.ClearErrors("ParentInCahier");
                OnNotify("ParentInCahier");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int RapportOccupation
        {
            get { return _current.RapportOccupation; }
            set
            {
                if (_current.RapportOccupation == value) return;
                var oldValue = _current.RapportOccupation;
                _current.RapportOccupation = value;
                IsDirty = true;
                this.ClearErrors("RapportOccupation");
                OnNotify("RapportOccupation");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool SendPresenceParallel
        {
            get { return _current.SendPresenceParallel; }
            set
            {
                if (_current.SendPresenceParallel == value) return;
                var oldValue = _current.SendPresenceParallel;
                _current.SendPresenceParallel = value;
                IsDirty = true;
                this.ClearErrors("SendPresenceParallel");
                OnNotify("SendPresenceParallel");
            }
        }

        /// <summary>
        /// Backed by show_bureau_ft, read as a bool from ordinal 18.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool ShowBureauFt
        {
            get { return _current.ShowBureauFt; }
            set
            {
                if (_current.ShowBureauFt == value) return;
                var oldValue = _current.ShowBureauFt;
                _current.ShowBureauFt = value;
                IsDirty = true;
                this.ClearErrors("ShowBureauFt");
                OnNotify("ShowBureauFt");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public bool ShowPresenceDuration
        {
            get { return _current.ShowPresenceDuration; }
            set
            {
                if (_current.ShowPresenceDuration == value) return;
                var oldValue = _current.ShowPresenceDuration;
                _current.ShowPresenceDuration = value;
                IsDirty = true;
                this.ClearErrors("ShowPresenceDuration");
                OnNotify("ShowPresenceDuration");
            }
        }

        /// <summary>
        /// The only nullable property. The == test on int? treats two nulls as equal and null as
        /// different from every number, so switching between null and 0 does mark the row dirty and
        /// notify.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int? Sms
        {
            get { return _current.Sms; }
            set
            {
                if (_current.Sms == value) return;
                var oldValue = _current.Sms;
                _current.Sms = value;
                IsDirty = true;
                this.ClearErrors("Sms");
                OnNotify("Sms");
            }
        }

        #endregion
    }
}
