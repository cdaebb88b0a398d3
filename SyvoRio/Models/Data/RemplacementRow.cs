/*
 * Maps one row of the remplacement table to an editable object that reports property changes.
 * LoadAsync builds a SELECT, sends it through WebCommand and reads the 22 table columns by
 * position into the private record struct. An optional selector such as LoadCalc then reads the
 * extra joined columns after position 21. Property setters change only _current, mark the row
 * dirty and re-check errors. BeginEdit and CancelEdit copy that struct to undo edits. SaveAsync
 * sends an INSERT for Detached rows and an UPDATE for the rest, DeleteAsync removes the row by id,
 * and IsProcessing stops a second save or delete from starting while one is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;
using System.Windows;

namespace SyvoRio.Models.Data
{
    // ----------------------------------------------------------------
    // RemplacementRow
    // ----------------------------------------------------------------
    public class RemplacementRow : Row, IEditableObject
    {
        #region Fields

        /// <summary>
        /// Equals the number of columns in SelectClause, which LoadAsync reads at positions 0 to
        /// 21; extra columns from a loader's Sql therefore start at position 22, which is where
        /// LoadCalc begins.
        /// </summary>
        public const int FieldCount = 22;
        /// <summary>
        /// The column order here is a positional contract with the reader in LoadAsync: for example
        /// t.id is the eleventh column and is read with GetInt32(10). Reordering or adding a column
        /// means changing the reader, FieldCount, the INSERT and UPDATE column lists and LoadCalc's
        /// positions together.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.confirmation_installation,t.confirmation_personne,t.conf_inst_date,t.conf_pers_date,t.date,t.date_creation,t.date_modification,t.fonction_id,t.groupe_age_id,t.id,t.installation_id,t.modification,t.note,t.note_client,t.personne_creation_id,t.personne_id,t.personne_modification_id,t.qualifie,t.statut,t.tache_id,t.voiture_requise";
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open. Because the
        /// record is a struct, the assignment copies every field, so later setter calls on _current
        /// leave this snapshot unchanged.
        /// </summary>
        private object _backup;
        /// <summary>
        /// The IsDirty value at the time of BeginEdit, put back by CancelEdit so that cancelling an
        /// edit on a clean row leaves it clean again.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Includes the alias t that every column in SelectClause and in the loader joins is
        /// prefixed with; RealTableName below has no alias and is the one used by INSERT, UPDATE
        /// and DELETE.
        /// </summary>
        public static string TableName = "remplacement t";
        public static string RealTableName = "remplacement";

        /// <summary>
        /// Définition des champs
        /// </summary>
        private struct RemplacementRecord
        {
            /// <summary>
            /// The fields from BcId to VoitureRequise mirror the table columns in SelectClause
            /// order and are the only ones written by SaveAsync.
            /// </summary>
            public int? BcId;
            public int? ConfirmationInstallation;
            public int? ConfirmationPersonne;
            public DateTime? ConfInstDate;
            public DateTime? ConfPersDate;
            public DateTime? Date;
            public DateTime? DateCreation;
            public DateTime? DateModification;
            public int? FonctionId;
            public int? GroupeAgeId;
            /// <summary>
            /// The only non-nullable column field; LoadAsync reads position 10 without an IsDbNull
            /// check, and a new row keeps 0 until SaveAsync stores the id returned by the insert.
            /// </summary>
            public int Id;
            public int? InstallationId;
            public bool? Modification;
            public string Note;
            public string NoteClient;
            public string PersonneCreationId;
            public string PersonneId;
            public string PersonneModificationId;
            public int? Qualifie;
            public int? Statut;
            public int? TacheId;
            public bool? VoitureRequise;

            /// <summary>
            /// From here down the values come from joined tables and horaire aggregates filled in
            /// by LoadCalc; they are never sent in an INSERT or UPDATE and their setters do not
            /// mark the row dirty.
            /// </summary>
            public DateTime? DateDebut;
            public DateTime? DateFin;
            public DateTime? HeureDebut;
            public string InstallationDesc;
            public string InstallationTel;
            public string CandidatePrenomNom;
            public string CandidateTel;
            public decimal Heure;
            public bool Voiture;
            public string ModificationNom;
            public string CreationNom;
        }

        /// <summary>
        /// _current holds the live values that bindings and SaveAsync read. _original is the state
        /// last loaded or saved, and its Id is what the UPDATE's WHERE clause targets, so changing
        /// Id on a stored row still updates the row it was loaded from.
        /// </summary>
        private RemplacementRecord _current;
        private RemplacementRecord _original;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Runs the length checks once on the default record; with every string null, none of them
        /// adds an error.
        /// </summary>
        public RemplacementRow()
        {
            // Runs before any loader values are copied in; LoadAsync calls Validate again after
            // filling the record.
            Validate();
        }

        #endregion // Constructor

        #region IEditableObject

        /// <summary>
        /// A second BeginEdit while a snapshot exists is ignored, so CancelEdit always returns to
        /// the state at the first BeginEdit, not to a later intermediate one.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Does nothing without an open edit. Otherwise it restores every field, including the
        /// joined display values, puts back the saved dirty flag and re-runs Validate so error
        /// entries match the restored values. It then notifies once with an empty property name
        /// instead of once per field.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;

            _current = (RemplacementRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Ignored while another save or delete is running, and no callback is invoked in that
        /// case. The DELETE uses _current.Id, so a row whose Id was edited but not saved is deleted
        /// by its new value.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;

            IsProcessing = true;

            // Delete 
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };

            // If ReadResult throws, IsProcessing is reset so the row can be retried, the exception
            // is rethrown and the callback is not invoked. On success the row becomes Deleted,
            // which makes a later SaveAsync return at once without writing.
            command.ExecuteNonQuery(result =>
            {
                // Check result
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                // Delete entity 
                RowState = RowState.Deleted;
                // The row is cleared only after the server confirms the delete, so a failed delete
                // leaves the dirty flag as it was.
                IsProcessing = false;
                IsDirty = false;

                // Invoke callback
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Only drops the snapshot and keeps the edits in _current; nothing is written until
        /// SaveAsync is called, and IsDirty stays set.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Hook called by BeginEdit after the snapshot is taken; this class adds no behaviour to
        /// it.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row when a handler is attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        #endregion // IEditableObject

        #region Row Loaders

        /// <summary>
        /// Builds "columns + FROM part". With a null loader the text is SelectClause followed by "
        /// FROM remplacement t". A loader can replace the column list (Select), ask for DISTINCT,
        /// and replace the FROM part through Sql. It can also supply a Selector that reads extra
        /// columns. The finished list is handed to the callback through
        /// Deployment.Current.Dispatcher.BeginInvoke, because the command is created with
        /// IsSynchronizedWithDispatcher set to false.
        /// </summary>
        public static void LoadAsync(Action<List<RemplacementRow>> callback, RowLoader<RemplacementRow> rowLoader = null)
        {
            // -------------------------------
            // Build the command

            // CommandText
            var commandText = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            // This runs before Sql is appended, so only the column list gets DISTINCT; any SELECT
            // inside the loader's joins or subqueries is left as written.
            commandText = commandText.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql is appended directly after the column list with no separator. It must
            // therefore begin with any extra columns, as in ", hr.debut, ...", and contain its own
            // FROM clause, as both filtered overloads below do.
            commandText += (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql;

            // Create command
            var command = new WebCommand
            {
                CommandText = commandText,
                IsSynchronizedWithDispatcher = false
            };

            // -------------------------------
            // Perform a asynchronous execute reader
            command.ExecuteReader(result =>
            {
                // Create enumerator
                var list = new List<RemplacementRow>();

                // Read result
                var reader = result.ReadResult();

                // The finally disposes the reader even if a column read or the selector throws; in
                // that case the exception propagates and the callback is never dispatched.
                try
                {
                    // Selector
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;

                    // Read values
                    while (reader.Read())
                    {
                        // Create new row
                        var row = new RemplacementRow { RowState = RowState.Inserted };

                        // Load record
                        row._current = new RemplacementRecord
                        {
                            BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
                            ConfirmationInstallation = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
                            ConfirmationPersonne = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2),
                            ConfInstDate = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                            ConfPersDate = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4),
                            Date = reader.IsDbNull(5) ? (DateTime?)null : reader.GetDateTime(5),
                            DateCreation = reader.IsDbNull(6) ? (DateTime?)null : reader.GetDateTime(6),
                            DateModification = reader.IsDbNull(7) ? (DateTime?)null : reader.GetDateTime(7),
                            FonctionId = reader.IsDbNull(8) ? (int?)null : reader.GetInt32(8),
                            GroupeAgeId = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9),
                            Id = reader.GetInt32(10),
                            InstallationId = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11),
                            Modification = reader.IsDbNull(12) ? (bool?)null : reader.GetBoolean(12),
                            Note = reader.IsDbNull(13) ? null : reader.GetString(13),
                            NoteClient = reader.IsDbNull(14) ? null : reader.GetString(14),
                            PersonneCreationId = reader.IsDbNull(15) ? null : reader.GetString(15),
                            PersonneId = reader.IsDbNull(16) ? null : reader.GetString(16),
                            PersonneModificationId = reader.IsDbNull(17) ? null : reader.GetString(17),
                            Qualifie = reader.IsDbNull(18) ? (int?)null : reader.GetInt32(18),
                            Statut = reader.IsDbNull(19) ? (int?)null : reader.GetInt32(19),
                            TacheId = reader.IsDbNull(20) ? (int?)null : reader.GetInt32(20),
                            VoitureRequise = reader.IsDbNull(21) ? (bool?)null : reader.GetBoolean(21)
                        };

                        // Additional fields
                        if (selector != null) selector(reader, row);

                        // Validate row
                        row.Validate();

                        // Clear dirty bit and state
                        row.IsDirty = false;
                        // Taken after the selector and Validate have run, so the snapshot includes
                        // the joined display values and the loaded Id that a later UPDATE targets.
                        // Rows are created with RowState.Inserted so that SaveAsync treats them as
                        // already stored and sends an UPDATE.
                        row._original = row._current;

                        // Add the item
                        list.Add(row);
                    }
                }
                finally
                {
                    // Dispose reader
                    if (reader != null) reader.Dispose();
                }

                // ------------
                // Dispatch callback
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// The checks run in a fixed order. A running operation returns without any callback, and a
        /// clean row invokes the callback at once. A Deleted row also invokes the callback without
        /// writing. Only then is IsProcessing set and a statement built, so every early return
        /// leaves IsProcessing untouched.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            // Unlike the two cases below, this early return does not invoke the callback, so
            // callers waiting on it will not be notified.
            if (IsProcessing) return;

            if (!IsDirty)
            {
                // ------------
                // Nothing to save
                if (callback != null) callback();
                return;
            }

            // Check validation
            if (RowState == RowState.Deleted)
            {
                // ------------
                // Row deleted
                if (callback != null) callback();
                return;
            }

            // Set before the command is sent and cleared in the result handler. While it is true,
            // the confirmation change hooks stay silent and further SaveAsync or DeleteAsync calls
            // are ignored.
            IsProcessing = true;

            // Create command
            var command = new WebCommand();

            // Detached marks a row that was never stored. The INSERT lists all 22 columns,
            // including id with the current Id value, in the same order as SelectClause. It is
            // followed by SELECT LAST_INSERT_ID(), so ExecuteScalar returns the key MySQL
            // generated for the new row.
            if (RowState == RowState.Detached)
            {
                // ------------
                // Insert query
                command.CommandText =
                    "INSERT INTO " + RealTableName + " (`bc_id`,`confirmation_installation`,`confirmation_personne`,`conf_inst_date`,`conf_pers_date`,`date`,`date_creation`,`date_modification`,`fonction_id`,`groupe_age_id`,`id`,`installation_id`,`modification`,`note`,`note_client`,`personne_creation_id`,`personne_id`,`personne_modification_id`,`qualifie`,`statut`,`tache_id`,`voiture_requise`) VALUES (" +
                    _current.BcId.ToSql() + "," + _current.ConfirmationInstallation.ToSql() + "," + _current.ConfirmationPersonne.ToSql() + "," + _current.ConfInstDate.ToSql() + "," + _current.ConfPersDate.ToSql() + "," + _current.Date.ToSql() + "," + _current.DateCreation.ToSql() + "," + _current.DateModification.ToSql() + "," + _current.FonctionId.ToSql() + "," + _current.GroupeAgeId.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Modification.ToSql() + "," + _current.Note.ToSql() + "," + _current.NoteClient.ToSql() + "," + _current.PersonneCreationId.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.PersonneModificationId.ToSql() + "," + _current.Qualifie.ToSql() + "," + _current.Statut.ToSql() + "," + _current.TacheId.ToSql() + "," + _current.VoitureRequise.ToSql() + ");SELECT LAST_INSERT_ID();";

                // Perform insert command
                command.ExecuteScalar(result =>
                {
                    // Set id
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Copied after the Id property has been set to the returned key, so the
                    // snapshot, and with it the WHERE clause of the next UPDATE, carries the
                    // generated id. The Id setter marks the row dirty, which the lines below clear
                    // again.
                    _original = _current;

                    // Clear the dirty bit
                    RowState = RowState.Inserted;
                    // After the insert the row is marked Inserted, so any later SaveAsync on it
                    // sends an UPDATE instead of inserting a second row.
                    IsProcessing = false;
                    IsDirty = false;

                    // Reached only on success; when ReadResult throws, the exception is rethrown
                    // after IsProcessing is reset and the callback is skipped.
                    if (callback != null) callback();
                });
            }
            else
            {
                // ------------
                // Update query
                command.CommandText =
                    "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`confirmation_installation`=" + _current.ConfirmationInstallation.ToSql() + ",`confirmation_personne`=" + _current.ConfirmationPersonne.ToSql() + ",`conf_inst_date`=" + _current.ConfInstDate.ToSql() + ",`conf_pers_date`=" + _current.ConfPersDate.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`date_creation`=" + _current.DateCreation.ToSql() + ",`date_modification`=" + _current.DateModification.ToSql() + ",`fonction_id`=" + _current.FonctionId.ToSql() + ",`groupe_age_id`=" + _current.GroupeAgeId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`modification`=" + _current.Modification.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`note_client`=" + _current.NoteClient.ToSql() + ",`personne_creation_id`=" + _current.PersonneCreationId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`personne_modification_id`=" + _current.PersonneModificationId.ToSql() + ",`qualifie`=" + _current.Qualifie.ToSql() + ",`statut`=" + _current.Statut.ToSql() + ",`tache_id`=" + _current.TacheId.ToSql() + ",`voiture_requise`=" + _current.VoitureRequise.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

                // Execute update
                var saved = _current;
                // The record is copied into saved before sending, so _original records exactly the
                // values sent in this UPDATE. The SET part also writes id from _current, while the
                // WHERE part matches the previous id held in _original.
                command.ExecuteNonQuery(result =>
                {
                    // Check result
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // Uses the copy taken before sending rather than reading _current again when
                    // the result arrives.
                    _original = saved;

                    // Clear the dirty bit
                    RowState = RowState.Inserted;
                    // IsProcessing is reset before the dirty flag is cleared and the callback
                    // runs, so the callback may start another save or delete on this row.
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Runs the base checks, then adds length errors: Note and NoteClient may hold at most 2000
        /// characters and the three person id fields at most 255. Math.Min(Int32.MaxValue, n)
        /// always evaluates to n. For example, a 2001-character Note adds an error for "Note" with
        /// 2000 put into the ContentToLong message.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            // Note
            if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 2000)) AddError("Note", String.Format(ErrorResources.ContentToLong, 2000));

            // NoteClient
            if (NoteClient != null && NoteClient.Length > Math.Min(Int32.MaxValue, 2000)) AddError("NoteClient", String.Format(ErrorResources.ContentToLong, 2000));

            // PersonneCreationId
            if (PersonneCreationId != null && PersonneCreationId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneCreationId", String.Format(ErrorResources.ContentToLong, 255));

            // PersonneId
            if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));

            // PersonneModificationId
            if (PersonneModificationId != null && PersonneModificationId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneModificationId", String.Format(ErrorResources.ContentToLong, 255));

        }

        /// <summary>
        /// AutoGenerateField=false keeps generated forms and grids from creating a field for this
        /// property. Like the other column setters, it returns early when the value is unchanged,
        /// so there is no dirty flag and no notification. Otherwise it stores the value in
        /// _current, marks the row dirty, clears this property's errors and notifies.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int? BcId
        {
            get
            {
                return _current.BcId;
            }

            set
            {
                if (_current.BcId == value) return;

                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;

                ClearErrors("BcId");

                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? ConfirmationInstallation
        {
            get
            {
                return _current.ConfirmationInstallation;
            }

            set
            {
                if (_current.ConfirmationInstallation == value) return;

                var oldValue = _current.ConfirmationInstallation;
                _current.ConfirmationInstallation = value;
                IsDirty = true;

                // The two confirmation setters are the only ones that call a change hook. The hook
                // runs after the new value is stored and the row is marked dirty, but before
                // errors are cleared and the change is notified.
                OnConfirmationInstallationChanged(oldValue, value);

                ClearErrors("ConfirmationInstallation");

                OnNotify("ConfirmationInstallation");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? ConfirmationPersonne
        {
            get
            {
                return _current.ConfirmationPersonne;
            }

            set
            {
                if (_current.ConfirmationPersonne == value) return;

                var oldValue = _current.ConfirmationPersonne;
                _current.ConfirmationPersonne = value;
                IsDirty = true;

                OnConfirmationPersonneChanged(oldValue, value);

                ClearErrors("ConfirmationPersonne");

                OnNotify("ConfirmationPersonne");
            }
        }

        /// <summary>
        /// Plain delegate fields rather than events. Assigning one replaces any earlier handler,
        /// and each handler receives only the row, not the old or new value.
        /// </summary>
        public Action<RemplacementRow> ConfirmationInstallationChanged;

        public Action<RemplacementRow> ConfirmationPersonneChanged;

        [Display(AutoGenerateField=false)]
        public DateTime? ConfInstDate
        {
            get
            {
                return _current.ConfInstDate;
            }

            set
            {
                if (_current.ConfInstDate == value) return;

                var oldValue = _current.ConfInstDate;
                _current.ConfInstDate = value;
                IsDirty = true;

                ClearErrors("ConfInstDate");

                OnNotify("ConfInstDate");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? ConfPersDate
        {
            get
            {
                return _current.ConfPersDate;
            }

            set
            {
                if (_current.ConfPersDate == value) return;

                var oldValue = _current.ConfPersDate;
                _current.ConfPersDate = value;
                IsDirty = true;

                ClearErrors("ConfPersDate");

                OnNotify("ConfPersDate");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? Date
        {
            get
            {
                return _current.Date;
            }

            set
            {
                if (_current.Date == value) return;

                var oldValue = _current.Date;
                _current.Date = value;
                IsDirty = true;

                ClearErrors("Date");

                OnNotify("Date");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? DateCreation
        {
            get
            {
                return _current.DateCreation;
            }

            set
            {
                if (_current.DateCreation == value) return;

                var oldValue = _current.DateCreation;
                _current.DateCreation = value;
                IsDirty = true;

                ClearErrors("DateCreation");

                OnNotify("DateCreation");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? DateModification
        {
            get
            {
                return _current.DateModification;
            }

            set
            {
                if (_current.DateModification == value) return;

                var oldValue = _current.DateModification;
                _current.DateModification = value;
                IsDirty = true;

                ClearErrors("DateModification");

                OnNotify("DateModification");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? FonctionId
        {
            get
            {
                return _current.FonctionId;
            }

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

        [Display(AutoGenerateField=false)]
        public int? GroupeAgeId
        {
            get
            {
                return _current.GroupeAgeId;
            }

            set
            {
                if (_current.GroupeAgeId == value) return;

                var oldValue = _current.GroupeAgeId;
                _current.GroupeAgeId = value;
                IsDirty = true;

                ClearErrors("GroupeAgeId");

                OnNotify("GroupeAgeId");
            }
        }

        /// <summary>
        /// SaveAsync sets this after an insert. Setting it on a stored row changes the id written
        /// by the next UPDATE, while that UPDATE still locates the row by _original.Id.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }

            set
            {
                if (_current.Id == value) return;

                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;

                ClearErrors("Id");

                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? InstallationId
        {
            get
            {
                return _current.InstallationId;
            }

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
        public bool? Modification
        {
            get
            {
                return _current.Modification;
            }

            set
            {
                if (_current.Modification == value) return;

                var oldValue = _current.Modification;
                _current.Modification = value;
                IsDirty = true;

                ClearErrors("Modification");

                OnNotify("Modification");
            }
        }

        [Display(AutoGenerateField=false)]
        public string Note
        {
            get
            {
                return _current.Note;
            }

            set
            {
                // Treats null and "" as the same value. A current null set to "", or a current ""
                // set to null, returns early, so clearing an already empty text field neither
                // dirties the row nor notifies.
                if ((_current.Note == null ? "" : _current.Note) == (value == null ? "" : value)) return;
                if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;

                var oldValue = _current.Note;
                _current.Note = value;
                IsDirty = true;

                ClearErrors("Note");

                // Note
                if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 2000)) AddError("Note", String.Format(ErrorResources.ContentToLong, 2000));

                OnNotify("Note");
            }
        }

        [Display(AutoGenerateField=false)]
        public string NoteClient
        {
            get
            {
                return _current.NoteClient;
            }

            set
            {
                // null and "" compare as equal here too, so toggling between them leaves the row
                // clean.
                if ((_current.NoteClient == null ? "" : _current.NoteClient) == (value == null ? "" : value)) return;
                if ((_current.NoteClient == "" ? null : _current.NoteClient) == (value == "" ? null : value)) return;

                var oldValue = _current.NoteClient;
                _current.NoteClient = value;
                IsDirty = true;

                ClearErrors("NoteClient");

                // NoteClient
                if (NoteClient != null && NoteClient.Length > Math.Min(Int32.MaxValue, 2000)) AddError("NoteClient", String.Format(ErrorResources.ContentToLong, 2000));

                OnNotify("NoteClient");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PersonneCreationId
        {
            get
            {
                return _current.PersonneCreationId;
            }

            set
            {
                // Same null-equals-empty rule as the other string setters, followed by the
                // 255-character check below.
                if ((_current.PersonneCreationId == null ? "" : _current.PersonneCreationId) == (value == null ? "" : value)) return;
                if ((_current.PersonneCreationId == "" ? null : _current.PersonneCreationId) == (value == "" ? null : value)) return;

                var oldValue = _current.PersonneCreationId;
                _current.PersonneCreationId = value;
                IsDirty = true;

                ClearErrors("PersonneCreationId");

                // PersonneCreationId
                if (PersonneCreationId != null && PersonneCreationId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneCreationId", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("PersonneCreationId");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }

            set
            {
                // Same null-equals-empty rule as the other string setters, followed by the
                // 255-character check below.
                if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value)) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;

                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;

                ClearErrors("PersonneId");

                // PersonneId
                if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PersonneModificationId
        {
            get
            {
                return _current.PersonneModificationId;
            }

            set
            {
                // Same null-equals-empty rule as the other string setters, followed by the
                // 255-character check below.
                if ((_current.PersonneModificationId == null ? "" : _current.PersonneModificationId) == (value == null ? "" : value)) return;
                if ((_current.PersonneModificationId == "" ? null : _current.PersonneModificationId) == (value == "" ? null : value)) return;

                var oldValue = _current.PersonneModificationId;
                _current.PersonneModificationId = value;
                IsDirty = true;

                ClearErrors("PersonneModificationId");

                // PersonneModificationId
                if (PersonneModificationId != null && PersonneModificationId.Length > Math.Min(Int32.MaxValue, 255)) AddError("PersonneModificationId", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("PersonneModificationId");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? Qualifie
        {
            get
            {
                return _current.Qualifie;
            }

            set
            {
                if (_current.Qualifie == value) return;

                var oldValue = _current.Qualifie;
                _current.Qualifie = value;
                IsDirty = true;

                ClearErrors("Qualifie");

                OnNotify("Qualifie");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? Statut
        {
            get
            {
                return _current.Statut;
            }

            set
            {
                if (_current.Statut == value) return;

                var oldValue = _current.Statut;
                _current.Statut = value;
                IsDirty = true;

                ClearErrors("Statut");

                OnNotify("Statut");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? TacheId
        {
            get
            {
                return _current.TacheId;
            }

            set
            {
                if (_current.TacheId == value) return;

                var oldValue = _current.TacheId;
                _current.TacheId = value;
                IsDirty = true;

                ClearErrors("TacheId");

                OnNotify("TacheId");
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? VoitureRequise
        {
            get
            {
                return _current.VoitureRequise;
            }

            set
            {
                if (_current.VoitureRequise == value) return;

                var oldValue = _current.VoitureRequise;
                _current.VoitureRequise = value;
                IsDirty = true;

                ClearErrors("VoitureRequise");

                OnNotify("VoitureRequise");
            }
        }

        /// <summary>
        /// Loads the rows of one bc_id whose statut is at least 0. It filters by statut only when
        /// Extensions.IsDefined accepts it. When exists is given, it is inserted as a subquery, and
        /// its remplacement_id column must match t.id for a row to be kept. The Sql starts with
        /// eleven extra columns, which land at positions 22 to 32 for LoadCalc.
        /// </summary>
        public static void LoadAsync(int bc_id, int statut, string exists, Action<List<RemplacementRow>> callback)
        {
            // Join hr sums, per remplacement, the adjustments minus pause plus each horaire
            // duration in hours. For example, a slot from 08:00 to 12:30 with no adjustments or
            // pause gives 4 + 30/60 = 4.5. Join hr2 takes the smallest debut among the horaire
            // rows at the earliest start_time.
            var loader = new RowLoader<RemplacementRow>
            {
                Sql = ", hr.debut, hr.fin, hr2.debut, i.nom, i.telephone1, concat(p.nom, ' ', p.prenom), p.telephone1, hr.heures, i.voiture_requise, concat(pc.prenom, ' ', pc.nom), concat(pm.prenom, ' ', pm.nom) " +
                        "FROM " + TableName + " " +
                        "inner join installation i on i.id = t.installation_id " +
                        "left outer join personne p on p.id = t.personne_id " +
                        "left outer join personne pc on pc.id = t.personne_creation_id " +
                        "left outer join personne pm on pm.id = t.personne_modification_id " +
                        "left outer join (select remplacement_id, MAX(start_time) fin, MIN(start_time) debut , sum(coalesce(ajustement,0) + coalesce(ajustement_employe,0) - coalesce(pause,0) + coalesce(hour(timediff(time(fin), time(debut))) + (minute(timediff(time(fin), time(debut))) / 60),0)) heures from horaire where remplacement_id is not null group by remplacement_id) hr on hr.remplacement_id = t.id " +
                        "left outer join (select remplacement_id, start_time, Min(debut) debut from horaire where remplacement_id is not null group by remplacement_id, start_time) hr2 on hr2.remplacement_id = t.id and hr2.start_time = hr.debut " +
                        "WHERE t.statut >= 0 and t.bc_id = " + bc_id.ToSql() + (Extensions.IsDefined(statut) ? " and t.statut = " + statut.ToSql() : "") + (Extensions.IsDefined(exists) ? " and exists ( select * from ( " + exists + ") a where t.id = a.remplacement_id)" : ""),
                Selector = LoadCalc
            };

            // Load
            LoadAsync(callback, loader);
        }
        /// <summary>
        /// Builds one shared FROM and WHERE text. It then runs SELECT COUNT(*) with it, and only
        /// when that result arrives does it load the requested page with the same filters. The
        /// callback receives the page's rows and the total number of matching rows.
        /// </summary>
        public static void LoadAsyncRanged(string rangeFilter, int pageCount, int pageIndex, int pageSize, int bc_id, int installation, int statut, int? remplacement_id, string personne, int fonction, DateTime? pdebut, DateTime? pfin, int entiteId, string idRempl, Action<List<RemplacementRow>, int> callback)
        {
            // A missing start falls back to 1980-01-01 and a missing end to DateTime.MaxValue, so
            // the period filter below is effectively open on that side.
            var debutPeriode = pdebut.HasValue ? pdebut.Value : new DateTime(1980, 1, 1);
            var finPeriode = pfin.HasValue ? pfin.Value : DateTime.MaxValue;
            var _pageCount = 0;
            // The period test keeps a row when its horaire span overlaps the period, meaning
            // hr.debut is not after the end and hr.fin is not before the start. It also keeps any
            // row with no horaire at all. In the name filter, spaces become % wildcards: "jean
            // dup" becomes "%jean%dup%", which is matched against both "nom prenom" and "prenom
            // nom" of the person.
            var sql = " FROM " + TableName + " " +
                        "inner join installation i on i.id = t.installation_id " +
                        "left outer join personne p on p.id = t.personne_id " +
                        "left outer join personne pc on pc.id = t.personne_creation_id " +
                        "left outer join personne pm on pm.id = t.personne_modification_id " +
                        "left outer join (select remplacement_id, MAX(start_time) fin, MIN(start_time) debut , sum(coalesce(ajustement,0) + coalesce(ajustement_employe,0) - coalesce(pause,0) + coalesce(hour(timediff(time(fin), time(debut))) + (minute(timediff(time(fin), time(debut))) / 60),0)) heures from horaire where remplacement_id is not null group by remplacement_id) hr on hr.remplacement_id = t.id " +
                        "left outer join (select remplacement_id, start_time, Min(debut) debut from horaire where remplacement_id is not null group by remplacement_id, start_time) hr2 on hr2.remplacement_id = t.id and hr2.start_time = hr.debut " +
                        "WHERE t.statut >= 0 and t.bc_id = " + bc_id.ToSql() +
                        (Extensions.IsDefined(installation) ? " and t.installation_id = " + installation.ToSql() : "") +
                        (Extensions.IsDefined(statut) ? " and t.statut = " + statut.ToSql() : "") +
                        (Extensions.IsDefined(personne) ? " and t.personne_id = " + personne.ToSql() : "") +
                        (Extensions.IsDefined(fonction) ? " and t.fonction_id = " + fonction.ToSql() : "") +
                        (Extensions.IsDefined(idRempl) ? " and t.id = " + idRempl.ToSql() : "") +
                        (Extensions.IsDefined(entiteId) ? " and t.installation_id in ( select id from installation where entite_id = " + entiteId.ToSql() + ")" : "") +
                        " and ( (hr.debut <= " + finPeriode.ToSql() + " and hr.fin >= " + debutPeriode.ToSql() + ") or hr.debut is null)" +
                        (Extensions.IsDefined(rangeFilter) ? " and ( concat(p.nom, ' ', p.prenom) like " + ("%" + rangeFilter.Replace(" ", "%") + "%").ToSql() + " or concat(p.prenom, ' ', p.nom) like " + ("%" + rangeFilter.Replace(" ", "%") + "%").ToSql() + ")" : "") +
                        ((remplacement_id.HasValue && Extensions.IsDefined(remplacement_id.Value)) ? " and t.id = " + remplacement_id.Value.ToSql() : "");

            // This count query has no ORDER BY or LIMIT, so it counts all matching rows, not just
            // one page.
            var command = new WebCommand();
            command.CommandText = "SELECT COUNT(*) " + sql;
            command.ExecuteScalar(r =>
            {
                // This is the total row count returned by COUNT(*), and it is passed to the
                // callback together with the page.
                _pageCount = Convert.ToInt32(r.ReadResult());

                // The offset is pageIndex * pageSize. For example, pageIndex 2 with pageSize 25
                // gives LIMIT 50, 25, which is rows 51 to 75 in hr.debut then installation-name
                // order.
                var loader = new RowLoader<RemplacementRow>
                {
                    Sql = ", hr.debut, hr.fin, hr2.debut, i.nom, i.telephone1, concat(p.nom, ' ', p.prenom), p.telephone1, hr.heures, i.voiture_requise, concat(pc.prenom, ' ', pc.nom), concat(pm.prenom, ' ', pm.nom) "
                        + sql
                        + " ORDER BY hr.debut, I.NOM LIMIT " + (pageIndex * pageSize).ToString() + ", " + pageSize.ToString(),
                    Selector = LoadCalc
                };

                // Load
                LoadAsync(list => callback(list, _pageCount), loader);
            });
        }

        /// <summary>
        /// Reads positions 22 to 32 in the order of the extra column list: hr.debut, hr.fin,
        /// hr2.debut, installation name and phone, "nom prenom" and phone of the person, hours, the
        /// installation's voiture_requise, then the creator's and modifier's "prenom nom". It
        /// writes them through setters that only notify, so the row stays clean.
        /// </summary>
        private static void LoadCalc(WebReader w, RemplacementRow r)
        {
                // DateTime.MinValue is the fallback for a missing value and is turned back into
                // null here, so a row with no horaire shows no start date.
                r.DateDebut = w.GetDateTime(22, DateTime.MinValue);
                if (r.DateDebut == DateTime.MinValue)
                    r.DateDebut = null;

                r.DateFin = w.GetDateTime(23, DateTime.MinValue);
                if (r.DateFin == DateTime.MinValue)
                    r.DateFin = null;

                // Holds the smallest debut among the horaire rows at the earliest start_time,
                // taken from join hr2.
                r.HeureDebut = w.GetDateTime(24, DateTime.MinValue);
                if (r.HeureDebut == DateTime.MinValue)
                    r.HeureDebut = null;

                // Text columns fall back to "" rather than null, for instance when the left outer
                // join finds no person.
                r.InstallationDesc = w.GetString(25, "");

                r.InstallationTel = w.GetString(26, "");

                r.CandidatePrenomNom = w.GetString(27, "");

                r.CandidateTel = w.GetString(28, "");

                // Summed hours from join hr, or 0 when the row has no horaire.
                r.Heure = w.GetDecimal(29, 0);
                // True only when the installation's voiture_requise value is exactly 1; null or
                // any other value gives false.
                r.Voiture = w.GetInt32(30, 0) == 1;

                // Creator and modifier names come from the pc and pm person joins, built in
                // "prenom nom" order.
                r.CreationNom = w.GetString(31, "");
                r.ModificationNom = w.GetString(32, "");

            
        }

        /// <summary>
        /// The display-only properties from here on compare, store and notify. They never set
        /// IsDirty or clear errors and are not part of INSERT or UPDATE, so changing them is never
        /// saved.
        /// </summary>
        public string ModificationNom
        {
            get
            {
                return _current.ModificationNom;
            }
            set
            {
                if (_current.ModificationNom == value) return;
                _current.ModificationNom = value;
                OnNotify("ModificationNom");
            }
        }

        public string CreationNom
        {
            get
            {
                return _current.CreationNom;
            }
            set
            {
                if (_current.CreationNom == value) return;
                _current.CreationNom = value;
                OnNotify("CreationNom");
            }
        }

        public bool Voiture
        {
            get
            {
                return _current.Voiture;
            }
            set
            {
                if (_current.Voiture == value) return;
                _current.Voiture = value;
                OnNotify("Voiture");
            }
        }


        /// <summary>
        /// Total hours from the hr aggregate, with 0 when the row has no horaire.
        /// </summary>
        public decimal Heure
        {
            get
            {
                return _current.Heure;
            }
            set
            {
                if (_current.Heure == value) return;
                _current.Heure = value;
                OnNotify("Heure");
            }
        }

		/// <summary>
		/// The earliest start_time among the horaire rows linked to this remplacement, or null when
		/// there are none.
		/// </summary>
		public DateTime? DateDebut
        {
            get
            {
                return _current.DateDebut;
            }

            set
            {
                if (_current.DateDebut == value) return;

                _current.DateDebut = value;
                OnNotify("DateDebut");
            }
        }

        /// <summary>
        /// The latest start_time among the linked horaire rows, or null when there are none.
        /// </summary>
        public DateTime? DateFin
        {
            get
            {
                return _current.DateFin;
            }

            set
            {
                if (_current.DateFin == value) return;

                _current.DateFin = value;
                OnNotify("DateFin");
            }
        }


        public DateTime? HeureDebut
        {
            get
            {
                return _current.HeureDebut;
            }

            set
            {
                if (_current.HeureDebut == value) return;

                _current.HeureDebut = value;
                OnNotify("HeureDebut");
            }
        }

        public string InstallationDesc
        {
            get
            {
                return _current.InstallationDesc;
            }
            set
            {
                if (_current.InstallationDesc == value) return;
                _current.InstallationDesc = value;
                OnNotify("InstallationDesc");
            }
        }



        public string InstallationTel
        {
            get
            {
                return _current.InstallationTel;
            }
            set
            {
                if (_current.InstallationTel == value) return;
                _current.InstallationTel = value;
                OnNotify("InstallationTel");
            }
        }

 

        /// <summary>
        /// Filled from concat(p.nom, ' ', p.prenom), so the family name comes first despite the
        /// property's name; it is "" when no person is linked.
        /// </summary>
        public string CandidatePrenomNom
        {
            get
            {
                return _current.CandidatePrenomNom;
            }
            set
            {
                if (_current.CandidatePrenomNom == value) return;
                _current.CandidatePrenomNom = value;
                OnNotify("CandidatePrenomNom");
            }
        }



        public string CandidateTel
        {
            get
            {
                return _current.CandidateTel;
            }
            set
            {
                if (_current.CandidateTel == value) return;
                _current.CandidateTel = value;
                OnNotify("CandidateTel");
            }
        }

        /// <summary>
        /// Stays silent while a save or delete is in flight, so values applied during one do not
        /// reach the handler. Otherwise it invokes the handler with the row only.
        /// </summary>
        private void OnConfirmationInstallationChanged(int? oldValue, int? newValue)
        {
            if (IsProcessing) return;
            if (ConfirmationInstallationChanged != null) ConfirmationInstallationChanged(this);
        }

        /// <summary>
        /// Same rule as the installation hook: nothing is raised while IsProcessing is set.
        /// </summary>
        private void OnConfirmationPersonneChanged(int? oldValue, int? newValue)
        {
            if (IsProcessing) return;
            if (ConfirmationPersonneChanged != null) ConfirmationPersonneChanged(this);
        }

        #endregion // Row Loaders
    }
}
