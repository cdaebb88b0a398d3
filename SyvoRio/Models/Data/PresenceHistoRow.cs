using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
    public class PresenceHistoRow : Row, System.ComponentModel.IEditableObject
    {
        #region Constructor

        /// <summary>
        /// Number of columns in SelectClause, at indexes 0 to 20. Loaders that append extra columns
        /// read them starting at this index, so LoadPresence and LoadFT use 21, 22 and 23.
        /// </summary>
        public const int FieldCount = 21;
        /// <summary>
        /// The column order here must match the ordinal reads in LoadAsync. Adding or moving a
        /// column means updating those indexes, FieldCount and both SQL statements in SaveAsync.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.date_histo,t.date_imported,t.date_load,t.end_time,t.export_csg,t.groupe_age_id,t.horairecode_id,t.horaire_id,t.id,t.imported,t.installation_id,t.installation_puce_id,t.ip,t.lieu_id,t.mf_id,t.personne_id,t.service_id,t.start_time,t.statut,t.systeme";
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit. Because PresenceHistoRecord is a struct,
        /// later edits to _current do not reach this snapshot. It is non-null only while an edit is
        /// open.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit opened, so CancelEdit can restore it along with the
        /// values.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Live values behind every property. The property setters mutate it in place.
        /// </summary>
        private PresenceHistoRecord _current;
        /// <summary>
        /// Copy of _current taken after the last successful load or save. SaveAsync uses its Id in
        /// the UPDATE's WHERE clause, so a row whose Id was edited still updates the database row
        /// it came from.
        /// </summary>
        private PresenceHistoRecord _original;

        /// <summary>
        /// Carries the alias t, which the WHERE clauses in the loaders depend on. INSERT, UPDATE
        /// and DELETE use RealTableName instead, with no alias.
        /// </summary>
        public static string TableName = "presence_histo t";
        public static string RealTableName = "presence_histo";

        #region PrivateFields

        /// <summary>
        /// Invoked synchronously by the PersonneId, MfId, InstallationId and HorairecodeId setters
        /// after the new value is stored. It is a plain delegate field, so assigning to it replaces
        /// any earlier handler.
        /// </summary>
        public Action<PresenceHistoRow> ImportedFieldChanged;
        /// <summary>
        /// Invoked only when HorairecodeId changes, after ImportedFieldChanged.
        /// </summary>
        public Action<PresenceHistoRow> CodeHoraireChanged;

        #endregion

        /// <summary>
        /// _current is still the default record here, with every string null, so the length checks
        /// in Validate add no errors. Only base.Validate can contribute.
        /// </summary>
        public PresenceHistoRow()
        {
            Validate();
        }

        /// <summary>
        /// A second BeginEdit before EndEdit or CancelEdit is ignored, so the snapshot always
        /// reflects the state when the first edit began.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            // Assigning the struct to an object field boxes a copy, which is what lets CancelEdit
            // roll back.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Without an open edit this does nothing. Otherwise it puts back the snapshot values and
        /// the old dirty flag, then recomputes errors, because the restored values may differ from
        /// what the setters last validated.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;

            _current = (PresenceHistoRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // Passes an empty property name so listeners refresh all properties, since any number
            // of fields may have reverted.
            OnNotify("");
        }

        /// <summary>
        /// A call made while another save or delete is in flight returns at once and never invokes
        /// its callback. On success the row is marked Deleted and clean, so a later SaveAsync skips
        /// it.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            cmd.ExecuteNonQuery(result =>
            {
                // When the command fails, IsProcessing is cleared before rethrowing so the row can
                // be retried. RowState and IsDirty stay untouched and the callback is not invoked.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values and the current dirty flag. It only discards the snapshot, so a
        /// later CancelEdit has nothing to restore. Nothing is saved here.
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
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Builds one SELECT and maps each result row into a clean PresenceHistoRow. The loader can
        /// replace the column list, add DISTINCT, replace everything from FROM onward with its own
        /// Sql, and run a Selector per row to read extra columns. The list is handed to callback on
        /// the UI dispatcher.
        /// </summary>
        public static void LoadAsync(Action<List<PresenceHistoRow>> callback, RowLoader<PresenceHistoRow> rowLoader = null)
        {
            string selectClause = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            // Replace touches every "SELECT" in the column clause. With the default clause and
            // Distinct set, the result starts "SELECT DISTINCT t.bc_id,...".
            selectClause = selectClause.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
            // A custom Sql must supply its own FROM. It may begin with extra columns, as in ",
            // hc.code ... FROM", which then land at index FieldCount and above.
            string commandText = selectClause + ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
            var cmd = new WebCommand
            {
                CommandText = commandText,
                IsSynchronizedWithDispatcher = false,
            };
            cmd.ExecuteReader(result =>
            {
                // This read sits outside the try, so if it throws there is no reader to dispose
                // and callback is never invoked.
                var reader = result.ReadResult();
                var list = new List<PresenceHistoRow>();
                try
                {
                    var func = rowLoader == null ? null : rowLoader.Selector;

                    while (reader.Read())
                    {
                        var row = new PresenceHistoRow();
                        // Loaded rows are marked Inserted, which SaveAsync treats as already
                        // stored and answers with UPDATE rather than INSERT.
                        row.RowState = RowState.Inserted;
						// Ordinals follow SelectClause. Columns 5 (export_csg) and 9 (id) are read
						// as non-nullable ints, so their properties are int rather than int?.
						row._current = new PresenceHistoRecord
                        {
                            BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
                            DateHisto = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),
                            DateImported = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2),
                            DateLoad = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                            EndTime = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4),
                            ExportCsg = reader.GetInt32(5),
                            GroupeAgeId = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6),
                            HorairecodeId = reader.IsDbNull(7) ? (int?)null : reader.GetInt32(7),
                            HoraireId = reader.IsDbNull(8) ? (int?)null : reader.GetInt32(8),
                            Id = reader.GetInt32(9),
                            Imported = reader.IsDbNull(10) ? (int?)null : reader.GetInt32(10),
                            InstallationId = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11),
                            InstallationPuceId = reader.IsDbNull(12) ? (int?)null : reader.GetInt32(12),
                            Ip = reader.IsDbNull(13) ? (string)null : reader.GetString(13),
                            LieuId = reader.IsDbNull(14) ? (int?)null : reader.GetInt32(14),
                            MfId = reader.IsDbNull(15) ? (string)null : reader.GetString(15),
                            PersonneId = reader.IsDbNull(16) ? (string)null : reader.GetString(16),
                            ServiceId = reader.IsDbNull(17) ? (int?)null : reader.GetInt32(17),
                            StartTime = reader.IsDbNull(18) ? (DateTime?)null : reader.GetDateTime(18),
                            Statut = reader.IsDbNull(19) ? (int?)null : reader.GetInt32(19),
                            Systeme = reader.IsDbNull(20) ? (int?)null : reader.GetInt32(20),
                        };
                        // The selector runs after the base columns are mapped and before the row
                        // is marked clean, so any values it sets through the setters do not leave
                        // the row dirty.
                        if (func != null)
							func(reader, row);
                        row.Validate();
                        // Validate and any selector may go through setters that set IsDirty, so
                        // the flag is reset here. A freshly loaded row is then saved only after a
                        // real edit.
                        row.IsDirty = false;
                        // Struct copy, so later edits to _current leave _original as loaded.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // Disposes the reader even when a mapping step throws. The exception still
                    // propagates and callback is not invoked.
                    if (reader != null) reader.Dispose();
                }
                // Rows are built wherever the command completes, and the callback is marshalled
                // onto the UI dispatcher so handlers may touch bound controls.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// The outcome depends on the row's state. A call while busy is dropped with no callback. A
        /// clean row or a deleted row gets its callback immediately, with no command sent. A
        /// Detached row is INSERTed, and any other row is UPDATEd by its original Id.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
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

                var cmd = new WebCommand();
                if (RowState == RowState.Detached)
                {
                    // The column list and value list are in the same order, id included, so a
                    // caller-set Id is sent. The trailing LAST_INSERT_ID query supplies the scalar
                    // read into Id.
                    cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date_histo`,`date_imported`,`date_load`,`end_time`,`export_csg`,`groupe_age_id`,`horairecode_id`,`horaire_id`,`id`,`imported`,`installation_id`,`installation_puce_id`,`ip`,`lieu_id`,`mf_id`,`personne_id`,`service_id`,`start_time`,`statut`,`systeme`) VALUES (" +
                        _current.BcId.ToSql() + "," + _current.DateHisto.ToSql() + "," + _current.DateImported.ToSql() + "," + _current.DateLoad.ToSql() + "," + _current.EndTime.ToSql() + "," + _current.ExportCsg.ToSql() + "," + _current.GroupeAgeId.ToSql() + "," + _current.HorairecodeId.ToSql() + "," + _current.HoraireId.ToSql() + "," + _current.Id.ToSql() + "," + _current.Imported.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.InstallationPuceId.ToSql() + "," + _current.Ip.ToSql() + "," + _current.LieuId.ToSql() + "," + _current.MfId.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.ServiceId.ToSql() + "," + _current.StartTime.ToSql() + "," + _current.Statut.ToSql() + "," + _current.Systeme.ToSql() +
                        ");SELECT LAST_INSERT_ID();";
                    cmd.ExecuteScalar(result =>
                    {
                        // Assigning Id goes through the setter, which sets IsDirty. The flag is
                        // cleared a few lines below, after _original captures the record including
                        // the new Id.
                        try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        _original = _current;
                        // From here on the row is treated as stored, so the next save issues an
                        // UPDATE.
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                }
                else
                {
                    // Every column is written, including id from _current. The row is located by
                    // _original.Id, so renaming the key in _current moves the stored row to the
                    // new id.
                    cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`date_histo`=" + _current.DateHisto.ToSql() + ",`date_imported`=" + _current.DateImported.ToSql() + ",`date_load`=" + _current.DateLoad.ToSql() + ",`end_time`=" + _current.EndTime.ToSql() + ",`export_csg`=" + _current.ExportCsg.ToSql() + ",`groupe_age_id`=" + _current.GroupeAgeId.ToSql() + ",`horairecode_id`=" + _current.HorairecodeId.ToSql() + ",`horaire_id`=" + _current.HoraireId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`imported`=" + _current.Imported.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`installation_puce_id`=" + _current.InstallationPuceId.ToSql() + ",`ip`=" + _current.Ip.ToSql() + ",`lieu_id`=" + _current.LieuId.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`service_id`=" + _current.ServiceId.ToSql() + ",`start_time`=" + _current.StartTime.ToSql() + ",`statut`=" + _current.Statut.ToSql() + ",`systeme`=" + _current.Systeme.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                    // Struct copy of what is being written. Edits made while the UPDATE is in
                    // flight stay out of _original, though IsDirty is still cleared on completion.
                    var saved = _current;
                    cmd.ExecuteNonQuery(result =>
                    {
                        // On failure IsProcessing is cleared so the save can be retried.
                        // _original, RowState and IsDirty keep their pre-save values.
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                }
            }
        }

        /// <summary>
        /// Adds length errors for the three string columns on top of the base checks.
        /// Math.Min(Int32.MaxValue, n) evaluates to n, so the limits are 45 characters for Ip and
        /// 100 for MfId and PersonneId. For example, a 46-character Ip gets one error naming 45.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (Ip != null && Ip.Length > Math.Min(Int32.MaxValue, 45))
                AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
            if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 100))
                AddError("MfId", String.Format(ErrorResources.ContentToLong, 100));
            if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 100))
                AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 100));
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Every persisted property follows the same setter pattern. An equal value returns early,
        /// so the row does not go dirty and nothing is raised. Otherwise the setter stores into
        /// _current, marks the row dirty, clears this field's errors and raises the change
        /// notification.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                // The == on int? is true when both sides are null or both hold the same number, so
                // re-setting null is a no-op.
                if (_current.BcId == value) return;
                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateHisto
        {
            get { return _current.DateHisto; }
            set
            {
                if (_current.DateHisto == value) return;
                var oldValue = _current.DateHisto;
                _current.DateHisto = value;
                IsDirty = true;
                ClearErrors("DateHisto");
                OnNotify("DateHisto");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateImported
        {
            get { return _current.DateImported; }
            set
            {
                if (_current.DateImported == value) return;
                var oldValue = _current.DateImported;
                _current.DateImported = value;
                IsDirty = true;
                ClearErrors("DateImported");
                OnNotify("DateImported");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateLoad
        {
            get { return _current.DateLoad; }
            set
            {
                if (_current.DateLoad == value) return;
                var oldValue = _current.DateLoad;
                _current.DateLoad = value;
                IsDirty = true;
                ClearErrors("DateLoad");
                OnNotify("DateLoad");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? EndTime
        {
            get { return _current.EndTime; }
            set
            {
                if (_current.EndTime == value) return;
                var oldValue = _current.EndTime;
                _current.EndTime = value;
                IsDirty = true;
                ClearErrors("EndTime");
                OnNotify("EndTime");
            }
        }

        /// <summary>
        /// Non-nullable, matching the loader's unchecked read of column 5. New records start at 0.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int ExportCsg
        {
            get { return _current.ExportCsg; }
            set
            {
                if (_current.ExportCsg == value) return;
                var oldValue = _current.ExportCsg;
                _current.ExportCsg = value;
                IsDirty = true;
                ClearErrors("ExportCsg");
                OnNotify("ExportCsg");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? GroupeAgeId
        {
            get { return _current.GroupeAgeId; }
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

        [Display(AutoGenerateField = false)]
        public int? HorairecodeId
        {
            get { return _current.HorairecodeId; }
            set
            {
                if (_current.HorairecodeId == value) return;
                var oldValue = _current.HorairecodeId;
                _current.HorairecodeId = value;
                IsDirty = true;
                // Runs before errors are cleared and the notification is raised, so handlers see
                // the new value in _current while this field's old errors are still recorded.
                OnHorairecodeIdChanged(oldValue, value);
                ClearErrors("HorairecodeId");
                OnNotify("HorairecodeId");
            }
        }

        [Display(AutoGenerateField = false)]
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

        /// <summary>
        /// Changing Id marks the row dirty. An UPDATE still targets the row by _original.Id.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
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

        [Display(AutoGenerateField = false)]
        public int? Imported
        {
            get { return _current.Imported; }
            set
            {
                if (_current.Imported == value) return;
                var oldValue = _current.Imported;
                _current.Imported = value;
                IsDirty = true;
                ClearErrors("Imported");
                OnNotify("Imported");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? InstallationId
        {
            get { return _current.InstallationId; }
            set
            {
                if (_current.InstallationId == value) return;
                var oldValue = _current.InstallationId;
                _current.InstallationId = value;
                IsDirty = true;
                // Fires ImportedFieldChanged after the value is stored.
                OnInstallationIdChanged(oldValue, value);
                ClearErrors("InstallationId");
                OnNotify("InstallationId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? InstallationPuceId
        {
            get { return _current.InstallationPuceId; }
            set
            {
                if (_current.InstallationPuceId == value) return;
                var oldValue = _current.InstallationPuceId;
                _current.InstallationPuceId = value;
                IsDirty = true;
                ClearErrors("InstallationPuceId");
                OnNotify("InstallationPuceId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Ip
        {
            get { return _current.Ip; }
            set
            {
                // Null and empty string count as equal. Setting "" on a null Ip, or null on "",
                // changes nothing and leaves the row clean.
                if ((_current.Ip ?? "") == (value ?? "")) return;
                var oldValue = _current.Ip;
                _current.Ip = value;
                IsDirty = true;
                ClearErrors("Ip");
                // Repeats the Validate rule inline, so a too-long value is flagged as soon as it
                // is set, before any save.
                if (Ip != null && Ip.Length > Math.Min(Int32.MaxValue, 45))
                    AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Ip");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? LieuId
        {
            get { return _current.LieuId; }
            set
            {
                if (_current.LieuId == value) return;
                var oldValue = _current.LieuId;
                _current.LieuId = value;
                IsDirty = true;
                ClearErrors("LieuId");
                OnNotify("LieuId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string MfId
        {
            get { return _current.MfId; }
            set
            {
                if ((_current.MfId ?? "") == (value ?? "")) return;
                var oldValue = _current.MfId;
                _current.MfId = value;
                IsDirty = true;
                // Raises ImportedFieldChanged before errors are cleared and the 100-character
                // check is repeated.
                OnMfIdChanged(oldValue, value);
                ClearErrors("MfId");
                if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 100))
                    AddError("MfId", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("MfId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                // Same ordering as MfId: the hook runs first, then errors are cleared and the
                // length limit of 100 is checked again.
                OnPersonneIdChanged(oldValue, value);
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 100))
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField = false)]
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

        [Display(AutoGenerateField = false)]
        public DateTime? StartTime
        {
            get { return _current.StartTime; }
            set
            {
                if (_current.StartTime == value) return;
                var oldValue = _current.StartTime;
                _current.StartTime = value;
                IsDirty = true;
                ClearErrors("StartTime");
                OnNotify("StartTime");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? Statut
        {
            get { return _current.Statut; }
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

        [Display(AutoGenerateField = false)]
        public int? Systeme
        {
            get { return _current.Systeme; }
            set
            {
                if (_current.Systeme == value) return;
                var oldValue = _current.Systeme;
                _current.Systeme = value;
                IsDirty = true;
                ClearErrors("Systeme");
                OnNotify("Systeme");
            }
        }

		/// <summary>
		/// Loads one organisation's rows for the given persons. An empty person list yields "and 1
		/// = 0" and therefore an empty result. An installation of -1 matches every installation,
		/// and a defined mfId restricts to persons whose personne row has personne_type_id -1 and
		/// that mf_id.
		/// </summary>
		public static void LoadPresenceAsync(int bc_id, string enfant, DateTime? start, DateTime? end, int installation, string mfId, Action<List<PresenceHistoRow>> callback)
		{
			var rowLoader = new RowLoader<PresenceHistoRow>
			{
				Sql = " FROM " + TableName + " WHERE t.bc_id = " + bc_id.ToSql() + (enfant.IsDefined() ? " and t.personne_id in (" + ToSqlList(enfant) + ")" : " and 1 = 0") + (start.HasValue ? " and t.start_time >= " + start.ToSql() : "") + (end.HasValue ? " and t.start_time < " + end.Value.AddDays(1).ToSql() : "") + " and (-1 = " + installation.ToSql() + " or t.installation_id = " + installation.ToSql() + ")" + (mfId.IsDefined() ? " and exists ( select 1 from personne p where personne_type_id = -1 and p.id = t.personne_id and p.mf_id = " + mfId.ToSql() + ")" : ""),
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Same filters as LoadPresenceAsync, except that mfId is matched against the presence
		/// row's own mf_id instead of going through personne.
		/// </summary>
		public static void LoadPresenceEnfantAsync(int bc_id, string enfant, DateTime? start, DateTime? end, int installation, string mfId, Action<List<PresenceHistoRow>> callback)
		{
			var rowLoader = new RowLoader<PresenceHistoRow>
			{
				Sql = " FROM " + TableName + " WHERE t.bc_id = " + bc_id.ToSql() + (enfant.IsDefined() ? " and t.personne_id in (" + ToSqlList(enfant) + ")" : " and 1 = 0") + (start.HasValue ? " and t.start_time >= " + start.ToSql() : "") + (end.HasValue ? " and t.start_time < " + end.Value.AddDays(1).ToSql() : "") + " and (-1 = " + installation.ToSql() + " or t.installation_id = " + installation.ToSql() + ")" + (mfId.IsDefined() ? " and t.mf_id = " + mfId.ToSql() : ""),
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Unlike the other two presence loaders, an empty person list applies no person filter.
		/// Dates are compared with date(), so both start and end days are included whole. The query
		/// appends three columns that LoadPresence reads into HoraireCode, Include and
		/// InstallationPuceDossierId.
		/// </summary>
		public static void LoadSuiviPresenceAsync(int bc_id, string enfant, DateTime? start, DateTime? end, int installation, string mfId, int serviceId, Action<List<PresenceHistoRow>> callback)
		{
			// The service overlap is computed only when serviceId passes IsDefined and the
			// session's organisation type is Ecole. In every other case the include column is the
			// constant 1.
			var service = serviceId.IsDefined() && Session.SessionManager.BcRow.Type == TypeBC.Ecole;
			var rowLoader = new RowLoader<PresenceHistoRow>
			{
				Sql = ", hc.code " + (service ? ", case when t.statut = 2 or se.id is not null then intToInt11(1) else  intToInt11(0) end" : ", intToInt11(1)") + ", pu.installation_id FROM " + TableName + " left outer join horairecode hc on hc.id = t.horairecode_id join personne p on p.id = t.personne_id left outer join puce pu on pu.id = p.puce_id " + 
					(service ? string.Format(" left outer join service se on se.bc_id = {0} and se.id = {1} and ( TIME(heure_debut) <= TIME(t.end_time) or t.end_time is null ) and time(heure_fin) >= time(t.start_time)", bc_id, serviceId) : "") + " WHERE t.bc_id = " + bc_id.ToSql() + (enfant.IsDefined() ? " and t.personne_id in (" + ToSqlList(enfant) + ")" : "") + (start.HasValue ? " and date(t.start_time) >= " + start.ToSql() : "") + (end.HasValue ? " and date(t.start_time) <= " + end.ToSql() : "") +
				string.Format(" and (-1 = {0} or exists ( select 1 from personne p where personne_type_id = -1 and bc_id = {1} and installation_id = {0} and p.id = t.personne_id) OR t.installation_id = {0} or t.installation_puce_id = {0})", installation.ToSql(), bc_id.ToSql()) + (mfId.IsDefined() ? " and ( EXISTS ( SELECT 1 FROM personne p WHERE personne_type_id = -1 and p.id = t.personne_id and p.mf_id = " + mfId.ToSql() + ") OR t.mf_id = " + mfId.ToSql() + ")" : ""),
				Selector = LoadPresence,
			};
			LoadAsync(callback, rowLoader);
		}

        /// <summary>
        /// Splits on commas, trims spaces and then surrounding single or double quotes from each
        /// item, and passes each through ToSql. Input "'A', \"B\"" gives items A and B, each
        /// formatted by ToSql and rejoined with commas.
        /// </summary>
        private static string ToSqlList(string values)
        {
            var items = values.Split(',');
            for (int i = 0; i < items.Length; i++)
                items[i] = items[i].Trim().Trim('\'', '"').ToSql();
            return string.Join(",", items);
        }

        /// <summary>
        /// Selector for LoadSuiviPresenceAsync, reading the three columns that query appends after
        /// the standard ones. The second argument of each read is passed to the reader as the value
        /// to use when the column has none.
        /// </summary>
        public static void LoadPresence(WebReader r, PresenceHistoRow row)
        {
            row.HoraireCode = r.GetString(FieldCount, "");
            // Include is true only when column 22 reads as 1. Without the service join it is
            // always 1.
            row.Include = r.GetInt32(22, 1) == 1;
            row.InstallationPuceDossierId = r.GetInt32(23, 0);
        }

		/// <summary>
		/// Rows whose start_time falls on the given day. The installation filter applies only when
		/// installation passes IsDefined, and it compares installation_id without the t alias.
		/// </summary>
		public static void LoadSuiviPresenceEmployeAsync(int bc_id, DateTime start, int installation, Action<List<PresenceHistoRow>> callback)
		{
			var rowLoader = new RowLoader<PresenceHistoRow>
			{
				Sql = " FROM " + TableName + " WHERE t.bc_id = " + bc_id.ToSql() + " and date(t.start_time) = " + start.ToSql() + (installation.IsDefined() ? " and installation_id = " + installation.ToSql() : ""),
			};
			LoadAsync(callback, rowLoader);
		}

        /// <summary>
        /// Display-only values filled by LoadPresence. These setters do not set IsDirty, and
        /// neither INSERT nor UPDATE writes them. Because they live in _current, CancelEdit still
        /// restores them.
        /// </summary>
        public string HoraireCode
        {
            get { return _current.HoraireCode;}
            set
            {
                if (_current.HoraireCode == value) return;
                _current.HoraireCode = value;
                OnNotify("HoraireCode");
            }
        }

        public bool Include
        {
            get { return _current.Include; }
            set
            {
                if (_current.Include == value) return;
                _current.Include = value;
                OnNotify("Include");
            }
        }


        public int InstallationPuceDossierId
        {
            get { return _current.InstallationPuceDossierId; }
            set
            {
                if (_current.InstallationPuceDossierId == value) return;
                _current.InstallationPuceDossierId = value;
                OnNotify("InstallationPuceDossierId");
            }
        }

        /// <summary>
        /// Duration from the time-of-day parts of StartTime and EndTime, counting whole hours plus
        /// minutes / 60 and ignoring seconds, rounded to 2 decimals with midpoints away from zero.
        /// From 08:15 to 10:45 gives 2.5, and a 20-minute span gives 0.33. It is 0 when either end
        /// is null.
        /// </summary>
        public float Heure
        {
            get {
                float heure = 0;
                if (StartTime != null && EndTime != null)
                {
                    // Only the time of day is subtracted, so dates are ignored. A start of 23:00
                    // and end of 01:00 give -22 hours.
                    var diff = EndTime.Value.TimeOfDay.Subtract(StartTime.Value.TimeOfDay);
                    heure = (diff.Hours) + (float)(diff.Minutes / 60.0);
                }
                return (float)Convert.ToDecimal(heure).Round(2, SyvoRio.Helpers.MidpointRounding.AwayFromZero);

            }
            
        }


        #region Methods
        /// <summary>
        /// Backs PresenceFT. It is kept outside _current, so BeginEdit and CancelEdit do not
        /// snapshot or restore it.
        /// </summary>
        private List<string> _presenceFT;

        /// <summary>
        /// The inner join keeps only histo rows linked to this presence_ft id through
        /// presence_ft_presence_histo.
        /// </summary>
        public static void LoadPresenceFTAsync(int presenceFtId, Action<List<PresenceHistoRow>> callback)
        {
            var rowLoader = new RowLoader<PresenceHistoRow>
            {
                Sql = " FROM " + TableName + String.Format(" INNER JOIN presence_ft_presence_histo p on p.presence_ft_id = {0} and p.presence_histo_id = t.id ", presenceFtId)
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// One row per presence (GROUP BY t.id), with an extra column at index 21 holding its
        /// linked presence_ft ids joined by commas. The left join keeps presences with no link, and
        /// those get NULL there. Both date bounds are inclusive.
        /// </summary>
        public static void LoadFTAsync(int bc_id, string personnes, int installationId, DateTime start, DateTime end, Action<List<PresenceHistoRow>> callback)
        {
            var rowLoader = new RowLoader<PresenceHistoRow>
            {
                Sql = ",GROUP_CONCAT(p.presence_ft_id SEPARATOR ',') FROM " + TableName + " LEFT OUTER JOIN presence_ft_presence_histo p on p.presence_histo_id = t.id " +
                    " WHERE t.bc_id = " + bc_id.ToSql() + " and t.personne_id in (" + ToSqlList(personnes) + ") and (-1 = " + installationId.ToSql() + " or t.installation_id = " + installationId.ToSql() + ") and date(t.start_time) >= " + start.Date.ToSql() + " and date(t.start_time) <= " + end.Date.ToSql() + " GROUP BY t.id",
                Selector = LoadFT
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Selector for LoadFTAsync. When column 21 is NULL, PresenceFT stays null rather than
        /// becoming an empty list. A value of "3,7" yields the strings "3" and "7".
        /// </summary>
        public static void LoadFT(WebReader r, PresenceHistoRow row)
        {
            

            if (!r.IsDbNull(FieldCount))
            {
                var arrString = r.GetString(FieldCount);
                row.PresenceFT = new List<string>(arrString.Split(','));   
            }
        }

        #endregion

        public List<string> PresenceFT
        {
            get { return _presenceFT; }
            set { _presenceFT = value; }
        }

        #endregion Methods

        /// <summary>
        /// These four hooks receive old and new values but only forward the row to the delegates.
        /// </summary>
        private void OnPersonneIdChanged(string oldValue, string newValue)
        {
            if (ImportedFieldChanged != null)
                ImportedFieldChanged(this);
        }

        private void OnMfIdChanged(string oldValue, string newValue)
        {
            if (ImportedFieldChanged != null)
                ImportedFieldChanged(this);
        }

        private void OnInstallationIdChanged(int? oldValue, int? newValue)
        {
            if (ImportedFieldChanged != null)
                ImportedFieldChanged(this);
        }

        private void OnHorairecodeIdChanged(int? oldValue, int? newValue)
        {
            if (ImportedFieldChanged != null)
                ImportedFieldChanged(this);
            if (CodeHoraireChanged != null)
                CodeHoraireChanged(this);
        }

		/// <summary>
		/// Value type. Every assignment of _current to _backup, _original or saved copies all
		/// fields, and that copying is what makes snapshots independent of later edits. The last
		/// three fields are display values that are never persisted.
		/// </summary>
		private struct PresenceHistoRecord
		{
			public int? BcId;
			public DateTime? DateHisto;
			public DateTime? DateImported;
			public DateTime? DateLoad;
			public DateTime? EndTime;
			public int ExportCsg;
			public int? GroupeAgeId;
			public int? HorairecodeId;
			public int? HoraireId;
			public int Id;
			public int? Imported;
			public int? InstallationId;
			public int? InstallationPuceId;
			public string Ip;
			public int? LieuId;
			public string MfId;
			public string PersonneId;
			public int? ServiceId;
			public DateTime? StartTime;
			public int? Statut;
			public int? Systeme;
			public string HoraireCode;
			public bool Include;
			public int InstallationPuceDossierId;
		}
    }
}
