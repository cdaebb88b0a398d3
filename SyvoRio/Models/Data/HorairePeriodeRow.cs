/*
 * Maps one row of the horaire_periode table to a bindable object whose column values live in a
 * private struct, with separate current, original and edit-backup copies. The static LoadAsync
 * methods build a SELECT, read each record by fixed column position off the dispatcher thread and
 * pass the finished list to the callback on the dispatcher. SaveAsync inserts a detached row or
 * updates an existing one by its original id, and DeleteAsync removes it; while IsProcessing is
 * set, both return without doing anything. BeginEdit snapshots the record, CancelEdit restores it,
 * and EndEdit only drops the snapshot. The date setters compare new values with that snapshot to
 * fill the Message fields.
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
    public class HorairePeriodeRow: Row, IEditableObject
    {
        /// <summary>
        /// Matches the eleven columns in SelectClause, which LoadAsync reads at positions 0 to 10.
        /// </summary>
        public const int FieldCount = 11;
		/// <summary>
		/// Column order is fixed: LoadAsync reads by position, so a custom RowLoader.Select must
		/// keep these eleven columns first and in this order. The alias t comes from TableName.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.cycle_modele,t.date_debut,t.date_fin_periode,t.description,t.horairecode_modele_id,t.id,t.new_modele,t.rotation_modele,t.rotation_weekend,t.type";

        #region Record

        /// <summary>
        /// Being a struct, each assignment to _backup or _original copies every field, including
        /// the non-database Message and Old fields. CancelEdit therefore restores those fields
        /// along with the columns.
        /// </summary>
        private struct HorairePeriodeRecord
        {
			public Nullable<int> BcId;
			public int CycleModele;
			public Nullable<DateTime> DateDebut;
			public Nullable<DateTime> DateFinPeriode;
			public string Description;
			public Nullable<int> HorairecodeModeleId;
			public int Id;
			public Nullable<bool> NewModele;
			public bool RotationModele;
			public bool RotationWeekend;
			public Nullable<int> Type;
			public string Message;
			public string Message1;
			public string Message2;
			public Nullable<DateTime> OldDebut;
			public Nullable<DateTime> OldFin;
		}
        
        #endregion

        #region Variables

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open. The date-change
        /// handlers read it to see whether a value differs from the pre-edit one.
        /// </summary>
        object _backup;
        /// <summary>
        /// IsDirty as it was at BeginEdit, put back by CancelEdit.
        /// </summary>
        bool _backupIsDirty;
		
		HorairePeriodeRecord _current;
		/// <summary>
		/// Last state known to match the database; UPDATE targets _original.Id, so Id itself can be
		/// changed and saved.
		/// </summary>
		HorairePeriodeRecord _original;
        
        #endregion

        #region Construction

        /// <summary>
        /// Includes the alias t, which the SELECT column list and the subquery in LoadAsync(bc,
        /// personne, type) refer to. RealTableName has no alias and is used for INSERT, UPDATE and
        /// DELETE.
        /// </summary>
        public static string TableName;
		public static string RealTableName;

		static HorairePeriodeRow()
		{
			TableName = "horaire_periode t";
			RealTableName = "horaire_periode";
		}

        public HorairePeriodeRow()
        {
			Validate();
        }
        #endregion
        #region IEditableObject

        #region Methods
		
        /// <summary>
        /// A second BeginEdit while a backup exists is ignored, so nested edits keep the first
        /// snapshot.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null)
                return;
			_backup = _current;
			_backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;

			// Unboxing copies the snapshot back into _current, undoing every setter call made
			// since BeginEdit.
			_current = (HorairePeriodeRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Must run after the restore: it copies the restored dates into OldDebut and OldFin
            // and clears the messages.
            OnEditCancelled();
            Validate();            
            // Sends a single notification with an empty name instead of one per field.
            OnNotify("");
        }
        #endregion

        
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;

            IsProcessing = true;
            // Uses _current.Id rather than _original.Id, so an unsaved Id change would target the
            // new value.
            var command = new WebCommand { CommandText="DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            command.ExecuteNonQuery(result =>
            {
                // On failure IsProcessing is cleared before rethrowing so later calls are not
                // blocked; the callback is not invoked.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marks the row Deleted; a later SaveAsync then invokes its callback without
                // sending anything.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }

        
        /// <summary>
        /// Only discards the backup; IsDirty is unchanged and nothing is written until SaveAsync
        /// runs.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Runs from BeginEdit after _backup is set, so the Old dates record the values at the
        /// start of the edit.
        /// </summary>
        protected override void OnBeginEdit()
        {
            OnBeginEditing();
        }

        void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }
        #endregion

        #region Public methods

        
        public static void LoadAsync(Action<List<HorairePeriodeRow>> callback, RowLoader<HorairePeriodeRow> rowLoader = null)
        {
            // An empty Select string, like a missing loader, falls back to SelectClause.
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace changes every "SELECT" in the text, including any inside a custom Select
            // expression, not just the leading keyword.
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql is appended directly after the column list, so it must supply its own
            // leading " FROM ...", as the two LoadAsync wrappers below do.
            var sql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            // Reading runs without dispatcher synchronisation; the list is handed back through the
            // dispatcher at the end instead.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher= false };
            command.ExecuteReader(result =>
            {
                List<HorairePeriodeRow> list = new List<HorairePeriodeRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new HorairePeriodeRow();
                        // Loaded rows already exist in the database, so they are marked Inserted
                        // and a later save issues an UPDATE rather than an INSERT.
                        row.RowState = RowState.Inserted;
                        row._current.BcId = reader.IsDbNull(0) ? (Nullable<int>)null : reader.GetInt32(0);
						// CycleModele, Id, RotationModele and RotationWeekend have no DBNull
						// check, so a NULL in those columns fails the read.
						row._current.CycleModele = reader.GetInt32(1);
						row._current.DateDebut = reader.IsDbNull(2) ? (Nullable<DateTime>)null : reader.GetDateTime(2);
						row._current.DateFinPeriode = reader.IsDbNull(3) ? (Nullable<DateTime>)null : reader.GetDateTime(3);
						row._current.Description = reader.IsDbNull(4) ? null : reader.GetString(4);
						row._current.HorairecodeModeleId = reader.IsDbNull(5) ? (Nullable<int>)null : reader.GetInt32(5);
						row._current.Id = reader.GetInt32(6);
						row._current.NewModele = reader.IsDbNull(7) ? (Nullable<bool>)null : reader.GetBoolean(7);
						row._current.RotationModele = reader.GetBoolean(8);
						row._current.RotationWeekend = reader.GetBoolean(9);
						row._current.Type = reader.IsDbNull(10) ? (Nullable<int>)null : reader.GetInt32(10);

                        // The selector can read columns beyond position 10 and set further
                        // properties on the row.
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        // Reset after the selector and Validate, since setters used by the
                        // selector mark the row dirty.
                        row.IsDirty = false;
                        // Snapshot taken last, so it includes any values the selector set.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // Called even when no records match, with an empty list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
             });
        }

        
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // A clean row triggers the callback right away without a round trip.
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

            IsProcessing = true;
            var command = new WebCommand();
            // Only Detached rows are inserted; Inserted rows, the state set by loading and by a
            // successful save, go to the UPDATE branch.
            if (RowState == RowState.Detached)
            {
                // The current Id is sent in the column list, and LAST_INSERT_ID() is read back in
                // the same command to get the key the database assigned.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`cycle_modele`,`date_debut`,`date_fin_periode`,`description`,`horairecode_modele_id`,`id`,`new_modele`,`rotation_modele`,`rotation_weekend`,`type`) VALUES (" + _current.BcId.ToSql() + "," + _current.CycleModele.ToSql() + "," + _current.DateDebut.ToSql() + "," + _current.DateFinPeriode.ToSql() + "," + _current.Description.ToSql() + "," + _current.HorairecodeModeleId.ToSql() + "," + _current.Id.ToSql() + "," + _current.NewModele.ToSql() + "," + _current.RotationModele.ToSql() + "," + _current.RotationWeekend.ToSql() + "," + _current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // Setting Id through the property marks the row dirty again, which is why
                    // IsDirty is cleared afterwards.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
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
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`cycle_modele`=" + _current.CycleModele.ToSql() + ",`date_debut`=" + _current.DateDebut.ToSql() + ",`date_fin_periode`=" + _current.DateFinPeriode.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`horairecode_modele_id`=" + _current.HorairecodeModeleId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`new_modele`=" + _current.NewModele.ToSql() + ",`rotation_modele`=" + _current.RotationModele.ToSql() + ",`rotation_weekend`=" + _current.RotationWeekend.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Captures the values sent, so edits made while the request is pending are not
                // copied into _original when the reply arrives.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                {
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


        /// <summary>
        /// Adds to the base checks the 100-character limit on Description that the Description
        /// setter also enforces.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

			if (Description != null && Description.Length > 100)
				AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
        }
        #endregion

        #region Properties - AutoGenerateField false
		#region BcId
        [Display(AutoGenerateField = false)]
        public Nullable<int> BcId 
		{ 
			get
			{
				return _current.BcId;
			}
			set
			{
                // Setting an equal value returns early, so it neither marks the row dirty nor
                // raises a notification.
                if (_current.BcId == value)
                    return;

                var oldValue = _current.BcId;
				_current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
			}
		}
		#endregion
		

		#region CycleModele
        [Display(AutoGenerateField = false)]
        public int CycleModele 
		{ 
			get
			{
				return _current.CycleModele;
			}
			set
			{
                if (_current.CycleModele == value)
                    return;

                var oldValue = _current.CycleModele;
				_current.CycleModele = value;
                IsDirty = true;
                ClearErrors("CycleModele");
                OnNotify("CycleModele");
			}
		}
		#endregion
		

		#region DateDebut
        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateDebut 
		{ 
			get
			{
				return _current.DateDebut;
			}
			set
			{
                if (_current.DateDebut == value)
                    return;

                var oldValue = _current.DateDebut;
				_current.DateDebut = value;
                IsDirty = true;
                // Runs before ClearErrors and the notification, so the Message fields are up to
                // date when bound controls refresh.
                OnDateDebutChanged(oldValue, value);
                ClearErrors("DateDebut");
                OnNotify("DateDebut");
			}
		}
		#endregion
		

		#region DateFinPeriode
        [Display(AutoGenerateField = false)]
        public Nullable<DateTime> DateFinPeriode 
		{ 
			get
			{
				return _current.DateFinPeriode;
			}
			set
			{
                if (_current.DateFinPeriode == value)
                    return;

                var oldValue = _current.DateFinPeriode;
				_current.DateFinPeriode = value;
                IsDirty = true;
                // Runs before ClearErrors and the notification, so Message1 and Message2 are
                // already set when DateFinPeriode is announced.
                OnDateFinPeriodeChanged(oldValue, value);
                ClearErrors("DateFinPeriode");
                OnNotify("DateFinPeriode");
			}
		}
		#endregion
		

		#region Description
        [Display(AutoGenerateField = false)]
        public string Description 
		{ 
			get
			{
				return _current.Description;
			}
			set
			{
				// Treats null and "" as the same value, so a bound text box clearing an empty
				// description does not make the row dirty.
				if((_current.Description??"") == (value??""))
					return;
                if((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Description;
				_current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
				// The length check runs right after ClearErrors, so a value over 100 characters
				// shows its error at once instead of waiting for Validate.
				if (Description != null && Description.Length > 100)
					AddError("Description", string.Format(ErrorResources.ContentToLong,100));
                OnNotify("Description");
			}
		}
		#endregion
		

		#region HorairecodeModeleId
        [Display(AutoGenerateField = false)]
        public Nullable<int> HorairecodeModeleId 
		{ 
			get
			{
				return _current.HorairecodeModeleId;
			}
			set
			{
                if (_current.HorairecodeModeleId == value)
                    return;

                var oldValue = _current.HorairecodeModeleId;
				_current.HorairecodeModeleId = value;
                IsDirty = true;
                ClearErrors("HorairecodeModeleId");
                OnNotify("HorairecodeModeleId");
			}
		}
		#endregion
		

		#region Id
        [Display(AutoGenerateField = false)]
        public int Id 
		{ 
			get
			{
				return _current.Id;
			}
			set
			{
                if (_current.Id == value)
                    return;

                var oldValue = _current.Id;
				_current.Id = value;
                // Changing the key marks the row dirty; the UPDATE still finds the record through
                // _original.Id.
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
			}
		}
		#endregion
		

		#region NewModele
        [Display(AutoGenerateField = false)]
        public Nullable<bool> NewModele 
		{ 
			get
			{
				return _current.NewModele;
			}
			set
			{
                if (_current.NewModele == value)
                    return;

                var oldValue = _current.NewModele;
				_current.NewModele = value;
                IsDirty = true;
                ClearErrors("NewModele");
                OnNotify("NewModele");
			}
		}
		#endregion
		

		#region RotationModele
        [Display(AutoGenerateField = false)]
        public bool RotationModele 
		{ 
			get
			{
				return _current.RotationModele;
			}
			set
			{
                if (_current.RotationModele == value)
                    return;

                var oldValue = _current.RotationModele;
				_current.RotationModele = value;
                IsDirty = true;
                ClearErrors("RotationModele");
                OnNotify("RotationModele");
			}
		}
		#endregion
		

		#region RotationWeekend
        [Display(AutoGenerateField = false)]
        public bool RotationWeekend 
		{ 
			get
			{
				return _current.RotationWeekend;
			}
			set
			{
                if (_current.RotationWeekend == value)
                    return;

                var oldValue = _current.RotationWeekend;
				_current.RotationWeekend = value;
                IsDirty = true;
                ClearErrors("RotationWeekend");
                OnNotify("RotationWeekend");
			}
		}
		#endregion
		

		#region Type
        [Display(AutoGenerateField = false)]
        public Nullable<int> Type 
		{ 
			get
			{
				return _current.Type;
			}
			set
			{
                if (_current.Type == value)
                    return;

                var oldValue = _current.Type;
				_current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                OnNotify("Type");
			}
		}
		#endregion
		#endregion
		#region Methods & requests

        /// <summary>
        /// Charge la liste des HorairePeriode en cour pour une type de service (vertireux, matin, apres midi, nuit) pour une direction
        /// </summary>
        /// <param name="bc">Code Directionnelle de la direction</param>
        /// <param name="personne">Matricule personnel</param>
        /// <param name="type">Type de service (vertireux, matin, apres midi, nuit)</param>
        public static void LoadAsync(int bc, string personne, HorairePeriodeType type, Action<List<HorairePeriodeRow>> callback)
        {
            // A personne of "-1" drops the person filter; otherwise the EXISTS clause keeps only
            // periods linked through horaire_base to an horaire_employe record for that person.
            var loader = new RowLoader<HorairePeriodeRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id  =" + bc.ToSql() + " and type = " + ((int)type).ToSql() +
                      (personne != "-1" ? " and exists (" +
                                          " select 1" +
                                          " from horaire_base hb inner join horaire_employe e on e.base_id = hb.id" +
                                          " where hb.horaire_periode_id = t.id and e.base_id = hb.id and e.personne_id = " + personne.ToSql() + ")" : "") +
                      ""
            };
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// Loads the FT async.
        /// </summary>
        /// <param name="bc">The bc.</param>
        /// <param name="start">The start.</param>
        /// <param name="callback">The callback.</param>
        public static void LoadFTAsync(int bc, DateTime? start, Action<List<HorairePeriodeRow>> callback)
        {
            // Returns type-0 periods of the direction whose date_debut..date_fin_periode range
            // contains start.
            var loader = new RowLoader<HorairePeriodeRow>
            {
                Sql = " FROM " + TableName + " WHERE bc_id  =" + bc.ToSql() + " and type = 0  AND " + start.ToSql() + " BETWEEN date_debut AND date_fin_periode "
            };
            LoadAsync(callback, loader);
        }
        #endregion

        #region Non database properties

					
		/// <summary>
		/// These values are kept in the record but never sent to the database; their setters leave
		/// IsDirty unchanged, so changing them does not make SaveAsync run.
		/// </summary>
		public string Message
		{ 
			get
			{
				return _current.Message;
			}
			set
			{
                if (_current.Message == value)
                    return;

				_current.Message = value;
                OnNotify("Message");
			}
		}
		

					
		public string Message1
		{ 
			get
			{
				return _current.Message1;
			}
			set
			{
                if (_current.Message1 == value)
                    return;

				_current.Message1 = value;
                OnNotify("Message1");
			}
		}
		

					
		public string Message2
		{ 
			get
			{
				return _current.Message2;
			}
			set
			{
                if (_current.Message2 == value)
                    return;

				_current.Message2 = value;
                OnNotify("Message2");
			}
		}
		

					
		public Nullable<DateTime> OldDebut
		{ 
			get
			{
				return _current.OldDebut;
			}
			set
			{
                if (_current.OldDebut == value)
                    return;

				_current.OldDebut = value;
                OnNotify("OldDebut");
			}
		}
		

					
		public Nullable<DateTime> OldFin
		{ 
			get
			{
				return _current.OldFin;
			}
			set
			{
                if (_current.OldFin == value)
                    return;

				_current.OldFin = value;
                OnNotify("OldFin");
			}
		}
		
		
        /// <summary>
        /// Clears the messages and records the dates at the start of the edit.
        /// </summary>
        void OnBeginEditing()
        {
            Message = "";
            Message1 = "";
            Message2 = "";
            OldDebut = DateDebut;
            OldFin = DateFinPeriode;
        }

        /// <summary>
        /// Runs after CancelEdit restores the record, so the Old dates take the restored values.
        /// </summary>
        void OnEditCancelled()
        {
            Message = "";
            Message1 = "";
            Message2 = "";
            OldDebut = DateDebut;
            OldFin = DateFinPeriode;
        }

        /// <summary>
        /// Reached only from the setter after a real change, so Message is first set. It is cleared
        /// when no edit is open or the new start equals the one in the backup. Example: backup
        /// start day 1, set to day 3, then back to day 1: the message appears, then clears.
        /// </summary>
        void OnDateDebutChanged(DateTime? oldValue, DateTime? newValue)
        {
            if (oldValue != newValue)
                Message = ApplicationStrings.PeriodeDebutMustDelete;

            if (_backup == null || newValue == ((HorairePeriodeRecord)_backup).DateDebut)
                Message = "";

            // With a null end date, the lifted > comparison is false, so only a null start or a
            // start after a known end flags InvalidDate.
            if (newValue == null || DateDebut > DateFinPeriode)
                Message2 = ApplicationStrings.InvalidDate;
            else
                Message2 = "";

            // Clears Message2 when no edit is open or both dates match the backup again, so
            // restoring the original values removes the warning.
            if (_backup == null || !(DateFinPeriode != ((HorairePeriodeRecord)_backup).DateFinPeriode || DateDebut != ((HorairePeriodeRecord)_backup).DateDebut))
               Message2 = "";
        }
		
        void OnDateFinPeriodeChanged(DateTime? oldValue, DateTime? newValue)
        {
            // Warns only when both dates are set and the new end is earlier than the old one.
            // Example: end day 30 moved to day 20 sets Message1; moving it to day 31, or to or
            // from null, does not.
            if (oldValue != null && (newValue != null && !(oldValue <= newValue)))
                Message1 = ApplicationStrings.DateFinPeriodeDelete;

            // Cleared when no edit is open or the end is back to its backed-up value.
            if (_backup == null || newValue == ((HorairePeriodeRecord)_backup).DateFinPeriode)
                Message1 = "";

            // Same start and end check as the start-date handler, so either date change refreshes
            // InvalidDate.
            if (newValue == null || DateDebut > DateFinPeriode)
                Message2 = ApplicationStrings.InvalidDate;
            else
                Message2 = "";

            // Clears Message2 when no edit is open or neither date differs from the backup, as in
            // the start-date handler.
            if (_backup == null || !(DateFinPeriode != ((HorairePeriodeRecord)_backup).DateFinPeriode || DateDebut != ((HorairePeriodeRecord)_backup).DateDebut))
                Message2 = "";
        }
        #endregion

    }
}
