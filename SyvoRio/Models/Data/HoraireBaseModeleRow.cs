/*
 * Maps one row of the horaire_base_modele table to an editable, validating object that talks to
 * the server through WebCommand SQL strings. LoadAsync builds rows from a reader, stores a copy of
 * each loaded record in _original, and hands the list to the caller on the dispatcher. Property
 * setters change the private _current record, set IsDirty, and raise notifications. BeginEdit,
 * CancelEdit and EndEdit snapshot and restore that record. SaveAsync then issues an INSERT for
 * Detached rows or an UPDATE keyed on the original Id, and DeleteAsync removes the row.
 * IsProcessing blocks overlapping saves and deletes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class HoraireBaseModeleRow : Row, System.ComponentModel.IEditableObject
    {
		/// <summary>
		/// Number of columns in SelectClause and in HoraireBaseModeleRecord; LoadAsync reads them
		/// by position 0 to 14.
		/// </summary>
		public const int FieldCount = 15;
        /// <summary>
        /// Includes the alias "t" so it fits SelectClause's "t." prefixes in a FROM clause; INSERT,
        /// UPDATE and DELETE use RealTableName instead.
        /// </summary>
        public static string TableName = "horaire_base_modele t";
        public static string RealTableName = "horaire_base_modele";
        public const string SelectClause = "SELECT t.debut,t.fin,t.fonction_id,t.horairecode_id,t.horaire_base_id,t.horaire_base_modele_copie_id,t.horaire_base_modele_id,t.id,t.installation_id,t.jour,t.mf_id,t.pause_non_remu,t.personne_id,t.remplacant_id,t.semaine";

        /// <summary>
        /// Holds a boxed copy of the _current struct while an edit is open, so later writes to
        /// _current leave it untouched; null means no edit is in progress.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
		private HoraireBaseModeleRecord _current;
		/// <summary>
		/// Copy of the record as last loaded or saved. The UPDATE uses its Id in the WHERE clause,
		/// so even a changed Id still targets the stored row.
		/// </summary>
		private HoraireBaseModeleRecord _original;

	    public HoraireBaseModeleRow()
	    {
	        // Runs the length checks on the default record, where every string is null, so a new
	        // row starts with no length errors.
	        Validate();
	    }
		public void BeginEdit()
        {
			// A nested BeginEdit is ignored, so CancelEdit always goes back to the state from the
			// first call.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
        }
        public void CancelEdit()
        {
			if (_backup == null)
				return;
			// Unboxing restores the record as it was at BeginEdit. The dirty flag is restored too,
			// so an edit session that is cancelled leaves the row exactly as clean or dirty as
			// before.
			_current = (HoraireBaseModeleRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
            Validate();
			// Sends a single notification with an empty name instead of one per property, since
			// any field may have changed.
			OnNotify("");
        }
        public void DeleteAsync(Action callback)
        {
			// A second delete while a command is pending is dropped, and its callback is never
			// called.
			if (IsProcessing)
				return;			
			IsProcessing = true;
            // Keys on the current Id, not _original.Id as SaveAsync does.
            var command = new WebCommand{CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()};
            command.ExecuteNonQuery(result =>
                                        {
                                            // On a server error, the processing flag is cleared so
                                            // the row can be used again, and the exception is
                                            // rethrown. RowState and IsDirty keep their old
                                            // values.
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
											RowState = RowState.Deleted;
											IsProcessing = false;
											// Clearing IsDirty makes a later SaveAsync on this row
											// return early through its not-dirty branch.
											IsDirty = false;
                                            if (callback != null)
                                                callback();
                                        });
        }
        public void EndEdit()
        {
			// Keeps the edits and drops the snapshot, so the next BeginEdit takes a new one.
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
        public static void LoadAsync(Action<List<HoraireBaseModeleRow>> callback, RowLoader<HoraireBaseModeleRow> rowLoader = null)
        {
            // An empty or missing Select from the loader falls back to the full column list. A
            // custom Select must still produce the same 15 columns in the same order, because the
            // reader below reads by index.
            var selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace changes every "SELECT" in the clause, not only the first one. For example,
            // "SELECT a" becomes "SELECT DISTINCT a" when Distinct is set.
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole tail after the column list, so it must begin with
            // its own " FROM ..." as LoadAllAsync does.
            var sql = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // The reader callback is not tied to the dispatcher here. The finished list is handed
            // over through Dispatcher.BeginInvoke below.
            var command = new WebCommand{CommandText = sql, IsSynchronizedWithDispatcher = false};
            command.ExecuteReader(result =>
                                      {
										  var list = new List<HoraireBaseModeleRow>();
								          using (var reader = result.ReadResult())
								          {
										      var selector = (rowLoader == null ? null : rowLoader.Selector);
										      while (reader.Read())
										      {
												  var row = new HoraireBaseModeleRow();
												  // Inserted marks a row that exists on the server.
												  // Only Detached rows make SaveAsync issue an INSERT.
												  row.RowState = RowState.Inserted;
						                          row._current = new HoraireBaseModeleRecord
						                          {
						                              Debut = (DateTime?)(reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0)),
						                              Fin = (DateTime?)(reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1)),
						                              FonctionId = (int?)(reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2)),
						                              HorairecodeId = (int?)(reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3)),
						                              HoraireBaseId = (int?)(reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4)),
						                              HoraireBaseModeleCopieId = (int?)(reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5)),
						                              HoraireBaseModeleId = (int?)(reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6)),
						                              Id = reader.GetInt32(7),
						                              InstallationId = (int?)(reader.IsDbNull(8) ? (int?)null : reader.GetInt32(8)),
						                              Jour = (int?)(reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9)),
						                              MfId = (string)(reader.IsDbNull(10) ? null : reader.GetString(10)),
						                              PauseNonRemu = (decimal?)(reader.IsDbNull(11) ? (decimal?)null : reader.GetDecimal(11)),
						                              PersonneId = (string)(reader.IsDbNull(12) ? null : reader.GetString(12)),
						                              RemplacantId = (string)(reader.IsDbNull(13) ? null : reader.GetString(13)),
						                              Semaine = (int?)(reader.IsDbNull(14) ? (int?)null : reader.GetInt32(14))
						                          };
											      // The loader's selector runs after the record is
											      // filled and before validation. Any property it sets
											      // would mark the row dirty, but that flag is reset
											      // just below.
											      if (selector != null)
													  selector(reader, row);
                                                  row.Validate();
												  row.IsDirty = false;
												  // Copying the struct makes _original an independent
												  // snapshot of the loaded values.
												  row._original = row._current;
												  list.Add(row);
										      }
								          }
								          // The callback gets the list on the UI dispatcher, so it
								          // can update bound controls directly.
								          Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
								                                                                   {
								                                                                       callback(list);
								                                                                   }));
                                      });
        }
        public void SaveAsync(Action callback)
        {
            // While a command is pending, the call returns without invoking the callback.
            if (IsProcessing)
                return;
			if (!IsDirty)
			{
                if (callback != null)
                    callback();
				return;
			}
			// A deleted row is never written back. The callback still runs so callers can chain
			// saves.
			if (RowState == RowState.Deleted)
			{
                if (callback != null)
                    callback();
				return;
			}
			IsProcessing = true;
            var command = new WebCommand();
			if (RowState == RowState.Detached)
			{
	            // The statement inserts every column, including id, and then asks for
	            // LAST_INSERT_ID in the same command text. The id the server reports replaces
	            // _current.Id.
	            command.CommandText =
	                "INSERT INTO " + RealTableName + " (`debut`,`fin`,`fonction_id`,`horairecode_id`,`horaire_base_id`,`horaire_base_modele_copie_id`,`horaire_base_modele_id`,`id`,`installation_id`,`jour`,`mf_id`,`pause_non_remu`,`personne_id`,`remplacant_id`,`semaine`) VALUES (" + 
	                    _current.Debut.ToSql() + "," +
	                    _current.Fin.ToSql() + "," +
	                    _current.FonctionId.ToSql() + "," +
	                    _current.HorairecodeId.ToSql() + "," +
	                    _current.HoraireBaseId.ToSql() + "," +
	                    _current.HoraireBaseModeleCopieId.ToSql() + "," +
	                    _current.HoraireBaseModeleId.ToSql() + "," +
	                    _current.Id.ToSql() + "," +
	                    _current.InstallationId.ToSql() + "," +
	                    _current.Jour.ToSql() + "," +
	                    _current.MfId.ToSql() + "," +
	                    _current.PauseNonRemu.ToSql() + "," +
	                    _current.PersonneId.ToSql() + "," +
	                    _current.RemplacantId.ToSql() + "," +
	                    _current.Semaine.ToSql() + ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result =>
	                                      {
	                                          // If the server call or the int conversion fails,
	                                          // the processing flag is cleared and the exception
	                                          // rethrown. The row stays Detached and dirty, so
	                                          // SaveAsync can try the INSERT again.
	                                          int id; try { id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
				                              // Writes the field directly, so no Id change
				                              // notification is raised and IsDirty is not set.
				                              _current.Id = id;
				                              _original = _current;
											  RowState = RowState.Inserted;
											  IsProcessing = false;
											  IsDirty = false;
	                                          if (callback != null)
	                                              callback();
	                                      });
				return;
			} 
            // Writes all columns, including id, and matches on _original.Id. For example, changing
            // Id from 5 to 8 sends "`id`=8 ... WHERE `id` = 5".
            command.CommandText =
                "UPDATE " + RealTableName + " SET `debut`=" + _current.Debut.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`fonction_id`=" + _current.FonctionId.ToSql() + ",`horairecode_id`=" + _current.HorairecodeId.ToSql() + ",`horaire_base_id`=" + _current.HoraireBaseId.ToSql() + ",`horaire_base_modele_copie_id`=" + _current.HoraireBaseModeleCopieId.ToSql() + ",`horaire_base_modele_id`=" + _current.HoraireBaseModeleId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`jour`=" + _current.Jour.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`pause_non_remu`=" + _current.PauseNonRemu.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`remplacant_id`=" + _current.RemplacantId.ToSql() + ",`semaine`=" + _current.Semaine.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
            // Captures the record sent to the server. Edits made before the reply arrives stay out
            // of _original and keep IsDirty true until the assignment below.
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
        /// <summary>
        /// Adds per-field errors for the three string columns. Math.Min(int.MaxValue, 255) is
        /// always 255, so strings of 256 characters or more are flagged.
        /// </summary>
        public override void Validate()
        {
			base.Validate();
            if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 255))
                AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            if (RemplacantId != null && RemplacantId.Length > Math.Min(int.MaxValue, 255))
                AddError("RemplacantId", string.Format(ErrorResources.ContentToLong, 255));
        }

		[Display(AutoGenerateField = false)]
        public DateTime? Debut
        {
            get { return _current.Debut; }
            set
            {
				// Setting an equal value returns early, so it neither marks the row dirty nor
				// raises a notification. Every setter below follows this pattern.
				if (_current.Debut == value)
					return;
				var oldValue = _current.Debut;
				_current.Debut = value;
				IsDirty = true;
	            // Errors for the field are cleared before notifying. Only the string setters
	            // re-check their length, so for the other fields this removes any error for the
	            // property.
	            ClearErrors("Debut");
                OnNotify("Debut");
            }
        }
		[Display(AutoGenerateField = false)]
        public DateTime? Fin
        {
            get { return _current.Fin; }
            set
            {
				if (_current.Fin == value)
					return;
				var oldValue = _current.Fin;
				_current.Fin = value;
				IsDirty = true;
	            ClearErrors("Fin");
                OnNotify("Fin");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? FonctionId
        {
            get { return _current.FonctionId; }
            set
            {
				if (_current.FonctionId == value)
					return;
				var oldValue = _current.FonctionId;
				_current.FonctionId = value;
				IsDirty = true;
	            ClearErrors("FonctionId");
                OnNotify("FonctionId");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? HorairecodeId
        {
            get { return _current.HorairecodeId; }
            set
            {
				if (_current.HorairecodeId == value)
					return;
				var oldValue = _current.HorairecodeId;
				_current.HorairecodeId = value;
				IsDirty = true;
				// Raises the HorairecodeIdChanged callback with the old and new values before
				// error clearing and OnNotify, so handlers see the new value already stored.
				OnHorairecodeIdChanged(oldValue, value);
	            ClearErrors("HorairecodeId");
                OnNotify("HorairecodeId");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? HoraireBaseId
        {
            get { return _current.HoraireBaseId; }
            set
            {
				if (_current.HoraireBaseId == value)
					return;
				var oldValue = _current.HoraireBaseId;
				_current.HoraireBaseId = value;
				IsDirty = true;
	            ClearErrors("HoraireBaseId");
                OnNotify("HoraireBaseId");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? HoraireBaseModeleCopieId
        {
            get { return _current.HoraireBaseModeleCopieId; }
            set
            {
				if (_current.HoraireBaseModeleCopieId == value)
					return;
				var oldValue = _current.HoraireBaseModeleCopieId;
				_current.HoraireBaseModeleCopieId = value;
				IsDirty = true;
	            ClearErrors("HoraireBaseModeleCopieId");
                OnNotify("HoraireBaseModeleCopieId");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? HoraireBaseModeleId
        {
            get { return _current.HoraireBaseModeleId; }
            set
            {
				if (_current.HoraireBaseModeleId == value)
					return;
				var oldValue = _current.HoraireBaseModeleId;
				_current.HoraireBaseModeleId = value;
				IsDirty = true;
	            ClearErrors("HoraireBaseModeleId");
                OnNotify("HoraireBaseModeleId");
            }
        }
		/// <summary>
		/// Changing Id marks the row dirty. The UPDATE then writes the new id while still targeting
		/// the original one.
		/// </summary>
		[Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
				if (_current.Id == value)
					return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
	            ClearErrors("Id");
                OnNotify("Id");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? InstallationId
        {
            get { return _current.InstallationId; }
            set
            {
				if (_current.InstallationId == value)
					return;
				var oldValue = _current.InstallationId;
				_current.InstallationId = value;
				IsDirty = true;
	            ClearErrors("InstallationId");
                OnNotify("InstallationId");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? Jour
        {
            get { return _current.Jour; }
            set
            {
				if (_current.Jour == value)
					return;
				var oldValue = _current.Jour;
				_current.Jour = value;
				IsDirty = true;
	            ClearErrors("Jour");
                OnNotify("Jour");
            }
        }
		[Display(AutoGenerateField = false)]
        public string MfId
        {
            get { return _current.MfId; }
            set
            {
				// Treats null and the empty string as the same value. Switching between them is a
				// no-op that leaves IsDirty and notifications untouched.
				if ((_current.MfId ?? "") == (value ?? ""))
					return;
				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value))
					return;
				var oldValue = _current.MfId;
				_current.MfId = value;
				IsDirty = true;
	            ClearErrors("MfId");
	            // Checks the length at once, so a binding sees a too-long value flagged before the
	            // next full Validate.
	            if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 255))
		            AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("MfId");
            }
        }
		[Display(AutoGenerateField = false)]
        public decimal? PauseNonRemu
        {
            get { return _current.PauseNonRemu; }
            set
            {
				if (_current.PauseNonRemu == value)
					return;
				var oldValue = _current.PauseNonRemu;
				_current.PauseNonRemu = value;
				IsDirty = true;
	            ClearErrors("PauseNonRemu");
                OnNotify("PauseNonRemu");
            }
        }
		[Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
				// Null and empty compare equal, as in MfId.
				if ((_current.PersonneId ?? "") == (value ?? ""))
					return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
	            ClearErrors("PersonneId");
	            // The same 255-character limit as in Validate, applied at once on assignment.
	            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
		            AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }
		[Display(AutoGenerateField = false)]
        public string RemplacantId
        {
            get { return _current.RemplacantId; }
            set
            {
				// Null and empty compare equal, as in MfId.
				if ((_current.RemplacantId ?? "") == (value ?? ""))
					return;
				if ((_current.RemplacantId == "" ? null : _current.RemplacantId) == (value == "" ? null : value))
					return;
				var oldValue = _current.RemplacantId;
				_current.RemplacantId = value;
				IsDirty = true;
	            ClearErrors("RemplacantId");
	            // The same 255-character limit as in Validate, applied at once on assignment.
	            if (RemplacantId != null && RemplacantId.Length > Math.Min(int.MaxValue, 255))
		            AddError("RemplacantId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("RemplacantId");
            }
        }
		[Display(AutoGenerateField = false)]
        public int? Semaine
        {
            get { return _current.Semaine; }
            set
            {
				if (_current.Semaine == value)
					return;
				var oldValue = _current.Semaine;
				_current.Semaine = value;
				IsDirty = true;
	            ClearErrors("Semaine");
                OnNotify("Semaine");
            }
        }


	    /// <summary>
	    /// Loads only the rows whose horaire_base_id equals the given value, with the default
	    /// column list and no DISTINCT.
	    /// </summary>
	    public static void LoadAllAsync(int horaireBaseId, Action<List<HoraireBaseModeleRow>> callback)
        {
            var rowLoader = new RowLoader<HoraireBaseModeleRow>{
                Sql = " FROM " + TableName + " WHERE horaire_base_id   =" + horaireBaseId.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }
		public string DayWeek
		{
			// A null Jour falls back to 0.GetDay(), so the property always returns a value.
			get { return Jour.IsNotNull() ? Jour.Value.GetDay() : 0.GetDay(); }
		}
        #region Handle HorairecodeId Events
        /// <summary>
        /// A single settable delegate rather than an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public Action<HoraireBaseModeleRow, int?, int?> HorairecodeIdChanged { get; set; }
		
        private void OnHorairecodeIdChanged(int? oldValue, int? newValue)
        {
            if (HorairecodeIdChanged != null)
                HorairecodeIdChanged(this, oldValue, newValue);
        }
        #endregion
        /// <summary>
        /// Because this is a struct, each assignment copies it. _current, _original, _backup and
        /// the saved copy in SaveAsync each hold their own values, and property setters change only
        /// _current.
        /// </summary>
        private struct HoraireBaseModeleRecord
        {
            public DateTime? Debut;
            public DateTime? Fin;
            public int? FonctionId;
            public int? HorairecodeId;
            public int? HoraireBaseId;
            public int? HoraireBaseModeleCopieId;
            public int? HoraireBaseModeleId;
            /// <summary>
            /// The only non-nullable column; it defaults to 0 in a new row until an INSERT or a
            /// load fills it.
            /// </summary>
            public int Id;
            public int? InstallationId;
            public int? Jour;
            public string MfId;
            public decimal? PauseNonRemu;
            public string PersonneId;
            public string RemplacantId;
            public int? Semaine;
        }
    }
}
