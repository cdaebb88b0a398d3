/*
 * Represents one educatrice_anciennete row, keyed by personne_id and syndicat_id, and loads,
 * edits, validates, inserts, updates and deletes it by sending SQL text through WebCommand
 * callbacks. The live values sit in the private struct _current, and struct copies of it give the
 * snapshots: _original holds the values as last loaded or saved, and _backup holds the values from
 * before an IEditableObject edit. The two parameterised LoadAsync overloads first insert any
 * missing person and syndicat pairings. They then pass a RowLoader to the general LoadAsync, whose
 * extra columns LoadCalc reads into HeureAcc and DateAnc. GetAncienneteDateDesc turns DateAnc into
 * a years-and-days text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class EducatriceAncienneteRow : Row, IEditableObject
    {
		/// <summary>
		/// Matches the five columns of SelectClause, which LoadAsync reads by reader index 0 to 4.
		/// </summary>
		public const int FieldCount = 5;
		/// <summary>
		/// The column order here fixes the reader indices in LoadAsync, and any extra columns a
		/// RowLoader adds start at index 5.
		/// </summary>
		public const string SelectClause = "SELECT t.cumul,t.date_cumul,t.fonction_id,t.personne_id,t.syndicat_id";
        /// <summary>
        /// Live field values; every property getter and setter reads or writes this copy.
        /// </summary>
        private EducatriceAncienneteRecord _current;
        /// <summary>
        /// Snapshot from the last load or successful save; SaveAsync builds the UPDATE WHERE clause
        /// from its key fields, so a changed key still finds the stored row.
        /// </summary>
        private EducatriceAncienneteRecord _original;
        /// <summary>
        /// Kept as object so that null can mean no edit is in progress; otherwise it holds a boxed
        /// copy of _current.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit began, restored by CancelEdit.
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// Carries the alias t that SelectClause and the loader SQL refer to; RealTableName is used
        /// for INSERT, UPDATE and DELETE, which take no alias.
        /// </summary>
        public static string TableName = "educatrice_anciennete t";
        public static string RealTableName = "educatrice_anciennete";
        
        /// <summary>
        /// A struct, so each assignment copies all fields, which is what makes _backup and
        /// _original independent snapshots.
        /// </summary>
        struct EducatriceAncienneteRecord
        {
            public decimal? Cumul;
            public DateTime? DateCumul;
            public int? FonctionId;
            public string PersonneId;
            public int SyndicatId;
			/// <summary>
			/// HeureAcc and DateAnc are filled only by LoadCalc and are not part of any INSERT or
			/// UPDATE.
			/// </summary>
			public decimal HeureAcc;
			public DateTime? DateAnc;
		}

		public EducatriceAncienneteRow()
        {
            // Runs at construction, so a new row starts with the mandatory-field error on its
            // empty PersonneId.
            Validate();
        }

        public void BeginEdit()
        {
            // Nested BeginEdit calls keep the first snapshot until EndEdit or CancelEdit clears
            // it.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (EducatriceAncienneteRow.EducatriceAncienneteRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // The restored values may differ from the ones last validated, so errors are rebuilt
            // before listeners are notified.
            Validate();
            // An empty property name is passed, since any field may have changed.
            OnNotify("");
        }

        /// <summary>
        /// Deletes by the current key. When IsProcessing is already set the call returns without
        /// running callback; on a failed result, IsProcessing is reset, the exception is rethrown
        /// and callback is not run.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand() { CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _current.PersonneId.ToSql() + " AND `syndicat_id` = " + _current.SyndicatId.ToSql() };
            command.ExecuteNonQuery(result => {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = SyvoRio.Models.Data.RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
			});
        }

        public void EndEdit()
        {
            // Keeps the edited values and leaves IsDirty as it is, so SaveAsync still sees the
            // change.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<EducatriceAncienneteRow>> callback, RowLoader<EducatriceAncienneteRow> rowLoader = null)
        {
            // Without a loader the text is "SELECT t.cumul,... FROM educatrice_anciennete t". With
            // a loader, Sql must begin with whatever follows the column list, such as ", b.heures,
            // ... FROM ...", and Distinct turns the leading SELECT into SELECT DISTINCT.
            string selectClause = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            var selectCommandText = selectClause + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            var command = new WebCommand() { CommandText = selectCommandText, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result => {
                var list = new List<EducatriceAncienneteRow>();
                using (var r = result.ReadResult())
                {
                    var f = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
                        var row = new EducatriceAncienneteRow();
                        // Marked as already stored, so a later SaveAsync sends an UPDATE rather
                        // than an INSERT.
                        row.RowState = SyvoRio.Models.Data.RowState.Inserted;

                        var rec0 = new EducatriceAncienneteRecord();
                        rec0.Cumul = r.IsDbNull(0) ? (decimal?)null : r.GetDecimal(0);
                        rec0.DateCumul = r.IsDbNull(1) ? (DateTime?)null : r.GetDateTime(1);
                        rec0.FonctionId = r.IsDbNull(2) ? (int?)null : r.GetInt32(2);
                        // The key columns are read with no null check, unlike the three nullable
                        // columns above.
                        rec0.PersonneId = r.GetString(3);
                        rec0.SyndicatId = r.GetInt32(4);

						row._current = rec0;
                        // The selector runs after the base fields are set and before _original is
                        // copied, so the snapshot includes what it reads.
                        if (f != null) f(r, row);
                        row.Validate();
                        // A freshly loaded row counts as unchanged, so SaveAsync skips it until a
                        // setter marks it dirty.
                        row.IsDirty = false;
                        row._original = row._current;
						list.Add(row);
					}
                }
                // The list is handed to the caller through the UI dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(delegate() { callback(list); });
            });
		}

        /// <summary>
        /// Returns without running callback while another command runs. A clean or deleted row runs
        /// callback at once with no server call; a Detached row is inserted, and any other row is
        /// updated by its _original key.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            if (!IsDirty)
            {
                if (callback != null) callback();
            }
            else if (this.RowState == SyvoRio.Models.Data.RowState.Deleted)
            {
                if (callback != null) callback();
            }
            else
            {
                IsProcessing = true;
                var command = new WebCommand();
                if (this.RowState == SyvoRio.Models.Data.RowState.Detached) command.CommandText = "INSERT INTO " + RealTableName + " (`cumul`,`date_cumul`,`fonction_id`,`personne_id`,`syndicat_id`) VALUES (" + _current.Cumul.ToSql() + "," + _current.DateCumul.ToSql() + "," + _current.FonctionId.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.SyndicatId.ToSql() +")";
                else command.CommandText = "UPDATE " + RealTableName + " SET `cumul`=" + _current.Cumul.ToSql() + ",`date_cumul`=" + _current.DateCumul.ToSql() + ",`fonction_id`=" + _current.FonctionId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`syndicat_id`=" + _current.SyndicatId.ToSql() + " WHERE `personne_id` = " + _original.PersonneId.ToSql() + " AND `syndicat_id` = " + _original.SyndicatId.ToSql();
                // The values sent are captured before the round trip, so edits made while it runs
                // do not become the new _original.
                var saved = _current;
                command.ExecuteNonQuery(result => {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // After an INSERT the row counts as stored, so the next save issues an UPDATE.
                    RowState = SyvoRio.Models.Data.RowState.Inserted;
                    IsProcessing = false;
			        IsDirty = false;
			        if (callback != null) callback();
				});
            }
        }

        public override void Validate()
        {
            base.Validate();
            // PersonneId is the only field with rules: it must not be blank and may hold at most
            // 255 characters.
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
		}


        #region Base Properties

        [System.ComponentModel.DataAnnotations.Display( AutoGenerateField = false)]        
        public decimal? Cumul
        {
            get { return _current.Cumul; }
            set 
            {
                // When the value is unchanged, IsDirty stays as it is and no notification is sent.
                if (_current.Cumul == value) return;
                var oldValue = _current.Cumul;
                _current.Cumul = value;
				IsDirty = true;
				ClearErrors("Cumul");
				OnNotify("Cumul");                
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? DateCumul
        {
            get { return _current.DateCumul; }
            set
            {
                if (_current.DateCumul == value) return;
                var oldValue = _current.DateCumul;
                _current.DateCumul = value;
                IsDirty = true;
                ClearErrors("DateCumul");
                OnNotify("DateCumul");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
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

        [System.ComponentModel.DataAnnotations.Display( AutoGenerateField = false)]        
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set 
            {
                // Null and empty count as equal here, so switching between them neither dirties
                // the row nor notifies.
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
				IsDirty = true;
                ClearErrors("PersonneId");
                // Applies Validate's PersonneId rules again, so the errors follow each new value
                // as it is set.
                if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");                
            }
        }

        [System.ComponentModel.DataAnnotations.Display( AutoGenerateField = false)]        
        public int SyndicatId
        {
            get { return _current.SyndicatId; }
            set 
            {
                if (_current.SyndicatId == value) return;
                var oldValue = _current.SyndicatId;
                _current.SyndicatId = value;
				IsDirty = true;
				ClearErrors("SyndicatId");
				OnNotify("SyndicatId");                
            }
        }

        #endregion Base Properties

        /// <summary>
        /// First inserts an educatrice_anciennete pairing for this person with each syndicat
        /// sharing the person's bc_id, but only when personne_type_id is 2 and the pairing is
        /// absent. New pairings have no cumul or date_cumul. It then loads this person's rows whose
        /// syndicat has statut 208.
        /// </summary>
        public static void LoadAsync(string personneId, Action<List<EducatriceAncienneteRow>> callback)
        {
            var c = new WebCommand();
            c.CommandText = string.Format(@"insert into educatrice_anciennete (personne_id, syndicat_id)
                                    select p.id,  s.id 
                                    from 
                                    personne p
                                    join syndicat s on s.bc_id = p.bc_id
                                    where p.id = {0} and p.personne_type_id = 2
                                    and not exists (select 1 from educatrice_anciennete ea
                                    where ea.personne_id = p.id
                                    and ea.syndicat_id = s.id)", personneId.ToSql());
            // The load runs inside the insert's callback, so the new pairings exist before the
            // SELECT.
            c.ExecuteNonQuery(r =>
                {
                    // Hours are summed per week, and each week is capped at max_heure_annee / 52,
                    // so with 1820 a 40-hour week counts as 35. One shift from 08:00 to 16:30
                    // gives 8 + 30/60 = 8.5 hours, plus adjustments, less pause. Only shifts from
                    // date_cumul up to the day before today count, and only when their horairecode
                    // is listed for the syndicat on that date.
                    var loader = new RowLoader<SyvoRio.Models.Data.EducatriceAncienneteRow>()
                    {
                        Sql = $@", b.heures, coalesce(t.date_cumul, p.date_embauche)  FROM {EducatriceAncienneteRow.TableName} join personne p on p.id = t.personne_id join syndicat s on s.id = t.syndicat_id and s.statut = 208 
                                        left outer join  

                        (select personne_id, syndicat_id, sum(heures) heures
                            from (
                            select p.id personne_id, ea.syndicat_id,
                            week(hr.start_time), 
                                                     least(sum(
                            round(
                            coalesce(hr.ajustement,0) 
                            + coalesce(hr.ajustement_employe,0) 
                            - coalesce(pause,0)
                            + coalesce(hour(timediff(time(hr.fin), time(hr.debut))) + (minute(timediff(time(hr.fin), time(hr.debut))) / 60),0),2)),sy.max_heure_annee / 52) heures

                            FROM educatrice_anciennete ea
                            inner join syndicat sy on sy.id = ea.syndicat_id
                            inner join installation i on i.syndicat_id = sy.id                            
                            inner join personne p on p.id = ea.personne_id                                                        
                            inner join horaire hr on hr.installation_id = i.id and ea.personne_id = hr.personne_id and hr.personne_id = {personneId.ToSql()}                          
                                                        
                            WHERE  ea.date_cumul is not null and  hr.start_time >= ea.date_cumul  and hr.start_time < current_date
                            and exists ( select 1 from anciennete_horairecode a where a.syndicat_id = sy.id and a.horairecode_id = hr.horairecode_id and (a.date_debut is null or a.date_debut <= hr.start_time) and (a.date_fin is null or a.date_fin >= hr.start_time))
                            group by p.id, ea.syndicat_id, week(hr.start_time)) a
                            group by personne_id, syndicat_id
                             ) b on b.personne_id = t.personne_id and b.syndicat_id = t.syndicat_id 
                        
                        WHERE t.personne_id = {personneId.ToSql()}",
                        Selector = EducatriceAncienneteRow.LoadCalc
                    };

                    LoadAsync(callback, loader);
                });
            
		}

        /// <summary>
        /// Works like the personne overload, except that pairings are created for every person of
        /// bcId and hours are counted only for that bc's people, for shifts before date rather than
        /// before today.
        /// </summary>
        public static void LoadAsync(int bcId, DateTime? date, Action<List<EducatriceAncienneteRow>> callback)
        {
            if (!date.HasValue)
            {
                // With no date given, shifts are counted up to the day before today.
                date = DateTime.Now.Date;
            }

            var c = new WebCommand();
            c.CommandText = string.Format(@"insert into educatrice_anciennete (personne_id, syndicat_id)
                                    select p.id, s.id 
                                    from 
                                    personne p
                                    
                                    join syndicat s on s.bc_id = p.bc_id
                                    where p.bc_id = {0} and p.personne_type_id = 2
                                    and not exists (select 1 from educatrice_anciennete ea
                                    where ea.personne_id = p.id 
                                    and ea.syndicat_id = s.id)", bcId.ToSql());
            c.ExecuteNonQuery(r =>
            {
                var loader = new RowLoader<SyvoRio.Models.Data.EducatriceAncienneteRow>()
                {
                    Sql = $@", b.heures, coalesce(t.date_cumul, p.date_embauche) FROM {EducatriceAncienneteRow.TableName}  join personne p on p.id = t.personne_id join syndicat s on s.id = t.syndicat_id and s.statut = 208  
                                        left outer join  

                        (select personne_id, syndicat_id, sum(heures) heures
                                    from (
                                    select p.id personne_id,  ea.syndicat_id,
                                    week(hr.start_time), 
                         least(sum(
                            round(
                            coalesce(hr.ajustement,0) 
                            + coalesce(hr.ajustement_employe,0) 
                            - coalesce(pause,0)
                            + coalesce(hour(timediff(time(hr.fin), time(hr.debut))) + (minute(timediff(time(hr.fin), time(hr.debut))) / 60),0),2)),sy.max_heure_annee / 52) heures

                            FROM educatrice_anciennete ea
                            inner join syndicat sy on sy.id = ea.syndicat_id
                            inner join installation i on i.syndicat_id = sy.id                            
                            inner join personne p on p.id = ea.personne_id  and p.bc_id = {bcId.ToSql()}                                                       
                            inner join horaire hr on hr.installation_id = i.id and ea.personne_id = hr.personne_id 
                                                        
                            WHERE ea.date_cumul is not null and hr.start_time >= ea.date_cumul and hr.start_time < {date.Value.ToSql()}
                            and exists ( select 1 from anciennete_horairecode a where a.syndicat_id = sy.id and a.horairecode_id = hr.horairecode_id and (a.date_debut is null or a.date_debut <= hr.start_time) and (a.date_fin is null or a.date_fin >= hr.start_time))
                            group by p.id, ea.syndicat_id, week(hr.start_time)) a
                            group by personne_id,syndicat_id
                             ) b on b.personne_id = t.personne_id and b.syndicat_id = t.syndicat_id ",
                    Selector = EducatriceAncienneteRow.LoadCalc
                };

                LoadAsync(callback, loader);

            });
            
        }

        /// <summary>
        /// Columns 5 and 6 are the two expressions that each loader's Sql adds after SelectClause's
        /// five columns: the summed hours and coalesce(date_cumul, date_embauche). HeureAcc is read
        /// with 0 passed as the second argument. Rows without a date_cumul match no hour total.
        /// </summary>
        private static void LoadCalc(WebReader r, EducatriceAncienneteRow row)
        {
            row.HeureAcc = r.GetDecimal(5, 0);
            row.DateAnc = r.GetDateTimeOrNull(6);
        }

        /// <summary>
        /// Calculated value; setting it notifies listeners but does not mark the row dirty.
        /// </summary>
        public decimal HeureAcc
        {
            get { return _current.HeureAcc; }
            set
            {
                if (_current.HeureAcc == value) return;
                _current.HeureAcc = value;
                OnNotify("HeureAcc");
            }
        }

        /// <summary>
        /// Counts whole years by stepping from one anniversary of dateRef to the next while the
        /// anniversary is on or before today, and subtracts each year's length from the total days.
        /// For a date 400 days back that crosses one 365-day year, this gives "1 an - 35 jours";
        /// fewer than one year gives "0 an - n jours", and null gives an empty string.
        /// </summary>
        public static string GetAncienneteDateDesc(DateTime? dateRef)
        {
            string ancienneteDateDesc = "";
            if (dateRef.HasValue)
            {
                TimeSpan t = DateTime.Today.Subtract(dateRef.Value.Date);
                double DOY = t.TotalDays;
                int years = 0;
                for (DateTime p = dateRef.Value, d = p.AddYears(1); d <= DateTime.Now.Date; p = d, d = d.AddYears(1))
                {
                    DOY -= d.Subtract(p).TotalDays;
                    years++;
                }
                var anneeDisplay = " an";
                // The plural "ans" starts at two, and the day part is left out when no days
                // remain.
                if (years > 1) anneeDisplay += "s";
                ancienneteDateDesc = years.ToString() + anneeDisplay;
                if (DOY > 0)
                {
                    var jourDisplay = " jour";
                    if (DOY > 1) jourDisplay += "s";
                    ancienneteDateDesc = ancienneteDateDesc + " - " + DOY.ToString() + jourDisplay;
                }
            }          
            return ancienneteDateDesc;
        }

        public string AncienneteDateDesc
        {
            // Recomputed on each read from DateAnc and today's date.
            get { return GetAncienneteDateDesc(DateAnc); }
        }

        /// <summary>
        /// Like HeureAcc, this is loaded rather than edited, so setting it does not mark the row
        /// dirty.
        /// </summary>
        public DateTime? DateAnc
        {
            get { return _current.DateAnc; }
            set
            {
                var oldValue = _current.DateAnc;
                if (oldValue == value) return;
                _current.DateAnc = value;                
                OnNotify("DateAnc");
            }
        }

    }
}
