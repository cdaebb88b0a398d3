/*
 * Maps rows of the presence_histo_detail table to bindable objects that support edit snapshots and
 * asynchronous insert, update and delete through WebCommand, and builds per-time-slot presence
 * counts from large SQL templates. All values live in the private PresenceHistoDetailRecord struct
 * _current; _original holds the copy last loaded or saved, and _backup holds the copy taken by
 * BeginEdit. The core LoadAsync runs a query and turns each reader row into a row object, with
 * ordinals 0–6 going into the record and, through an optional Selector such as LoadCalc, ordinals
 * 7–15 going into calculated fields. It then posts the list to the UI dispatcher. The view,
 * presence and Entente loaders only compose the SELECT and FROM text for it, and the combined
 * LoadAsync merges the presence and Entente results after both have returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;

namespace SyvoRio.Models.Data {
    /// <summary>
    /// Implements IEditableObject so grids can snapshot and restore a row. Persistent properties
    /// map one to one onto table columns, while calculated ones are filled only by loaders.
    /// </summary>
    public class PresenceHistoDetailRow : Row, System.ComponentModel.IEditableObject {

        public PresenceHistoDetailRow() : base() {
            // Validates once at construction, the same call CancelEdit and LoadAsync repeat after
            // they replace the record.
            Validate();
        }

        public void BeginEdit() {
            // A second BeginEdit before EndEdit or CancelEdit is ignored, so the snapshot always
            // reflects the state at the first call.
            if (_backup != null) return;
            // _current is a struct, so this boxes a copy; later property edits change _current but
            // not the snapshot.
            _backup = this._current;
            // The dirty flag is kept too, so cancelling an edit on a clean row leaves it clean
            // again.
            _backupIsDirty = IsDirty;
            // Hook called after the snapshot is taken; this class overrides it with an empty body.
            OnBeginEdit();
        }

        public void CancelEdit() {
            // Without a pending BeginEdit there is nothing to restore, and the call does nothing.
            if (this._backup == null)
                return;
            // Unboxes the snapshot back into _current, reverting persistent and calculated fields
            // alike; HourStringFormat is outside the record and is not reverted.
            this._current = (PresenceHistoDetailRecord)this._backup;
            // Clearing the snapshot lets the next BeginEdit take a fresh one.
            this._backup = null;
            this.IsDirty = this._backupIsDirty;
            // Revalidates because property setters cleared per-field errors during the edit.
            Validate();
            // Notifies with an empty name rather than one property, since any number of fields may
            // have been reverted at once.
            this.OnNotify("");
        }

        public void DeleteAsync(Action callback) {
            // While another save or delete is in flight, the call returns at once and the callback
            // is never invoked.
            if (IsProcessing)
                return;
            IsProcessing = true;
            // Targets the current Id, not _original.Id, and uses RealTableName because TableName
            // carries the ' t' alias.
            string sql = "DELETE FROM " + RealTableName + " WHERE `id` = " + this._current.Id.ToSql();
            var command = new WebCommand { CommandText = sql };
            command.ExecuteNonQuery(result => {
                // If reading the result throws, IsProcessing is reset before rethrowing so later
                // calls are not blocked; RowState, IsDirty and the callback are then left
                // untouched.
                int count; try { count = result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted makes later SaveAsync calls return through the callback
                // without issuing SQL.
                this.RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        public void EndEdit() {
            // Keeps the edits and the current IsDirty and drops only the snapshot, so a CancelEdit
            // afterwards does nothing.
            this._backup = null;
        }

        protected override void OnBeginEdit() {
        }

        /// <summary>
        /// Raises RowChanged with this row as argument when a handler is attached.
        /// </summary>
        private void OnRowChanged() {
            if (RowChanged != null)
                RowChanged(this);
        }

        #region Static load

        /// <summary>
        /// Generic loader behind every other Load method. Without a rowLoader, it selects the seven
        /// table columns from TableName. With a rowLoader, its Select and Sql replace the column
        /// list and the FROM part, and its Selector reads extra columns. Whatever SELECT is used
        /// must yield the seven record columns at ordinals 0–6 in SelectClause order.
        /// </summary>
        public static void LoadAsync(Action<List<PresenceHistoDetailRow>> callback, RowLoader<PresenceHistoDetailRow> rowLoader = null) {
            // Create select clause
            var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // Replaces every uppercase SELECT in the select text, so a Distinct loader turns
            // SELECT t.bc_id,… into SELECT DISTINCT t.bc_id,…; lowercase select inside the text is
            // left as is.
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // Create Sql
            string sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);

            // Execute query
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            // The command is not synchronized with the dispatcher, so rows are built off the UI
            // thread and only the finished list is posted back.
            command.ExecuteReader(result => {
                var list = new List<PresenceHistoDetailRow>();
                // The using block disposes the reader when the loop ends, also when a read throws.
                using (WebReader reader = result.ReadResult()) {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        PresenceHistoDetailRow obj = new PresenceHistoDetailRow();
                        // Rows read from the database are marked Inserted so SaveAsync issues an
                        // UPDATE rather than an INSERT for them.
                        obj.RowState = RowState.Inserted;
                        // Ordinals follow SelectClause; only bc_id (0) and start_time (6) are
                        // checked for NULL, and the other five are read directly.
                        obj._current = new PresenceHistoDetailRecord {
                            BcId = reader.IsDbNull(0) ? new int?() : reader.GetInt32(0),
                            Day = reader.GetInt32(1),
                            Hour = reader.GetInt32(2),
                            Id = reader.GetInt32(3),
                            Presence = reader.GetInt32(4),
                            PresenceHistoId = reader.GetInt32(5),
                            StartTime = reader.IsDbNull(6) ? new DateTime?() : reader.GetDateTime(6),
                        };

                        // The selector runs after the record is filled, so LoadCalc can read Hour
                        // when it builds HourStringFormat.
                        if (selector != null)
                            selector(reader, obj);

                        // IsDirty is cleared after the selector and validation, so values set
                        // while loading never count as unsaved changes.
                        obj.Validate();
                        obj.IsDirty = false;
                        // Struct copy: _original keeps the loaded values, and its Id is the key
                        // the UPDATE in SaveAsync targets.
                        obj._original = obj._current;
                        list.Add(obj);
                    }
                }

                // Posts the callback to the UI dispatcher so callers may touch bound controls; an
                // empty result still calls back with an empty list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Detached rows are INSERTed, and any other state is UPDATEd by its original Id. Clean or
        /// Deleted rows call back at once without SQL, while a call made during another operation
        /// returns without calling back.
        /// </summary>
        public void SaveAsync(Action callback) {
            if (IsProcessing)
                return;
            if (!IsDirty) {
                if (callback != null)
                    callback();
                return;
            }
            if (this.RowState == RowState.Deleted) {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;
            var command = new WebCommand();
            // Detached is the only state that inserts; loaded rows and rows after a successful
            // insert are Inserted, so a second save updates.
            if (this.RowState == RowState.Detached) {
                // The id column is sent with the current Id; the batch ends with SELECT
                // LAST_INSERT_ID(), and that scalar overwrites Id.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`day`,`hour`,`id`,`presence`,`presence_histo_id`,`start_time`) VALUES (" + this._current.BcId.ToSql() + "," + this._current.Day.ToSql() + "," + this._current.Hour.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.Presence.ToSql() + "," + this._current.PresenceHistoId.ToSql() + "," + this._current.StartTime.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result => {
                    // Assigning through the Id property marks the row dirty and notifies; IsDirty
                    // is cleared again a few lines below.
                    try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Taken after Id is set, so the next UPDATE matches the key the database
                    // returned.
                    this._original = this._current;
                    this.RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            } else {
                // The WHERE uses _original.Id, so a changed Id is written as the new key while
                // still finding the stored row. Example: loaded Id 10, then set Id to 12, gives
                // SET `id`=12 … WHERE `id` = 10.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + this._current.BcId.ToSql() + ",`day`=" + this._current.Day.ToSql() + ",`hour`=" + this._current.Hour.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`presence`=" + this._current.Presence.ToSql() + ",`presence_histo_id`=" + this._current.PresenceHistoId.ToSql() + ",`start_time`=" + this._current.StartTime.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
                // Copies the record as sent; if properties change before the reply, _original
                // still holds exactly what the database received.
                var saved = this._current;
                command.ExecuteNonQuery(result => {
                    // On a read failure, IsProcessing is reset and the exception rethrown;
                    // _original, RowState and IsDirty keep their pre-save values.
                    int count; try { count = result.ReadResult(); } catch { IsProcessing = false; throw; }
                    this._original = saved;
                    // State stays Inserted so further saves keep updating.
                    this.RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
        }

        /// <summary>
        /// Adds no row-specific rule; the result is whatever base validation produces.
        /// </summary>
        public override void Validate() {
            base.Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// DataAnnotations Display with AutoGenerateField = false keeps auto-generating grids and
        /// forms from creating a field for this property; every persistent property carries it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int ? BcId {
            get {
                return this._current.BcId;
            }
            set {
                // Each persistent setter works the same way: an equal value is ignored; otherwise
                // the record changes, the row becomes dirty so SaveAsync writes it, that field's
                // errors are cleared, and the change is notified.
                if (this._current.BcId == value)
                    return;
                var oldvalue = this._current.BcId;
                this._current.BcId = value;
                this.IsDirty = true;
                this.ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Day {
            get {
                return this._current.Day;
            }
            set {
                if (this._current.Day == value)
                    return;
                var oldvalue = this._current.Day;
                this._current.Day = value;
                this.IsDirty = true;
                this.ClearErrors("Day");
                OnNotify("Day");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Hour {
            get {
                return this._current.Hour;
            }
            set {
                if (this._current.Hour == value)
                    return;
                var oldvalue = this._current.Hour;
                this._current.Hour = value;
                this.IsDirty = true;
                this.ClearErrors("Hour");
                OnNotify("Hour");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Id {
            get {
                return this._current.Id;
            }
            set {
                if (this._current.Id == value)
                    return;
                var oldvalue = this._current.Id;
                this._current.Id = value;
                this.IsDirty = true;
                this.ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int Presence {
            get {
                return this._current.Presence;
            }
            set {
                if (this._current.Presence == value)
                    return;
                var oldvalue = this._current.Presence;
                this._current.Presence = value;
                this.IsDirty = true;
                this.ClearErrors("Presence");
                OnNotify("Presence");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public int PresenceHistoId {
            get {
                return this._current.PresenceHistoId;
            }
            set {
                if (this._current.PresenceHistoId == value)
                    return;
                var oldvalue = this._current.PresenceHistoId;
                this._current.PresenceHistoId = value;
                this.IsDirty = true;
                this.ClearErrors("PresenceHistoId");
                OnNotify("PresenceHistoId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime? StartTime {
            get {
                return this._current.StartTime;
            }
            set {
                if (this._current.StartTime == value)
                    return;
                var oldvalue = this._current.StartTime;
                this._current.StartTime = value;
                this.IsDirty = true;
                this.ClearErrors("StartTime");
                OnNotify("StartTime");
            }
        }

        // Calculated
        public string Installation {
            get {
                return this._current.Installation;
            }
            set {
                if (this._current.Installation == value)
                    return;
                this._current.Installation = value;
                OnNotify("Installation");
            }
        }

        /// <summary>
        /// LoadCalc passes -1 as the fallback for ordinal 8, and the view loaders select -1
        /// outright.
        /// </summary>
        public int InstallationId {
            get {
                return this._current.InstallationId;
            }
            set {
                if (this._current.InstallationId == value)
                    return;
                this._current.InstallationId = value;
                OnNotify("InstallationId");
            }
        }

        /// <summary>
        /// Read from groupe_age.description through a left join; LoadCalc passes "" as its
        /// fallback.
        /// </summary>
        public string GroupeAge {
            get {
                return this._current.GroupeAge;
            }
            set {
                if (this._current.GroupeAge == value)
                    return;
                this._current.GroupeAge = value;
                OnNotify("GroupeAge");
            }
        }

        /// <summary>
        /// LoadCalc passes -1 as the fallback, and the view loaders select -1 outright.
        /// </summary>
        public int GroupeAgeId {
            get {
                return this._current.GroupeAgeId;
            }
            set {
                if (this._current.GroupeAgeId == value)
                    return;
                this._current.GroupeAgeId = value;
                OnNotify("GroupeAgeId");
            }
        }

        /// <summary>
        /// Read from groupe_age.ratio; LoadCalc passes 0 as the fallback.
        /// </summary>
        public int Ratio {
            get {
                return this._current.Ratio;
            }
            set {
                if (this._current.Ratio == value)
                    return;
                this._current.Ratio = value;
                OnNotify("Ratio");
            }
        }
        /// <summary>
        /// Filled only when byEmployeGroupe is true; otherwise the loaders select empty strings for
        /// ordinals 12–15.
        /// </summary>
        public string PersonneId {
            get {
                return this._current.PersonneId;
            }
            set {
                if (this._current.PersonneId == value)
                    return;
                this._current.PersonneId = value;
                OnNotify("PersonneId");
            }
        }

        /// <summary>
        /// Built in SQL as prenom, a space, then nom, each coalesced to an empty string.
        /// </summary>
        public string NomPrenom {
            get {
                return this._current.NomPrenom;
            }
            set {
                if (this._current.NomPrenom == value)
                    return;
                this._current.NomPrenom = value;
                OnNotify("NomPrenom");
            }
        }
        public string MfId {
            get {
                return this._current.MfId;
            }
            set {
                if (this._current.MfId == value)
                    return;
                this._current.MfId = value;
                OnNotify("MfId");
            }
        }

        /// <summary>
        /// Read as coalesce(mf.nom,''), so it is an empty string when no milieu_familial row
        /// matches.
        /// </summary>
        public string Groupe {
            get {
                return this._current.Groupe;
            }
            set {
                if (this._current.Groupe == value)
                    return;
                this._current.Groupe = value;
                OnNotify("Groupe");
            }
        }

        /// <summary>
        /// Auto-property outside the record, set by LoadCalc from Hour; it is not saved, not
        /// reverted by CancelEdit and not notified when set.
        /// </summary>
        public string HourStringFormat {
            get;
            set;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Number of table columns in SelectClause and in the INSERT and UPDATE lists; loaders with
        /// a Selector return extra columns from ordinal 7 on.
        /// </summary>
        public const int FieldCount = 7;
        /// <summary>
        /// This order fixes reader ordinals 0–6 in LoadAsync, and the t. prefix relies on the alias
        /// in TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.day,t.hour,t.id,t.presence,t.presence_histo_id,t.start_time";

        /// <summary>
        /// Expected presences for dates after today. Subquery a keeps one row per person and date
        /// where a contract for bc_id {0} covers the date, the contrat_detail of the week from
        /// getsemaine has that weekday flag at 1, the personne's hire and departure bounds include
        /// the date, and no horaire with a code other than P or R exists that day. Subquery tt
        /// averages start and end times per person, installation and weekday over three whole
        /// Sunday–Saturday weeks, falling back to the installation's hours. On a Wednesday,
        /// DAYOFWEEK is 4, so the window runs from 24 days back (a Sunday) to 4 days back.
        /// </summary>
        private const string SQL_DETAIL_ENTENTE = @"SELECT DISTINCT a.personne_id, a.date start_time, DAYOFWEEK(a.date) DAY, IntToInt11(time_to_sec(time(t.time)) / 60) hour, case when time(t.time) >= time(tt.start_time) then 1 else 0 end presence, a.installation_id, {0} bc_id, a.mf_id  FROM (
                                            select coalesce(co.personne_id,'') personne_id, d.date, inttoint11(coalesce(MIN(COALESCE(cd.installation_id, co.installation_id)),0)) installation_id , coalesce(MIN(COALESCE(cd.mf_id, co.mf_id)),'') mf_id
                                                                            from
                                                                                all_dates d
                                                                                    join
                                                                                contrat co ON (co.date_debut is null
                                                                                    or co.date_debut <= d.date)
                                                                                    and (co.date_fin is null
                                                                                    or co.date_fin >= d.date)
                                                                                    join
                                                                                (select 
                                                                                    contrat_id, max(semaine) semaine
                                                                                from
                                                                                    contrat_detail cd join contrat c ON c.id = cd.contrat_id
                                                                                where
                                                                                    cd.bc_id = {0}
                                                                                group by contrat_id) m ON m.contrat_id = co.id
                                                                                    left outer join
                                                                                contrat_detail cd ON cd.contrat_id = co.id
                                                                                    and cd.semaine = getsemaine(co.date_debut, d.date, greatest(m.semaine,co.periodicite))
					                                                            join personne p on p.id = co.personne_id and (p.date_embauche is null or p.date_embauche <= d.date)
						                                                        and (p.date_depart is null or p.date_depart >= d.date)
                                                                            where co.bc_id = {0}
                                                                                AND d.date between {1} and {2} and d.date > current_date
                                                                                    and case dayofweek(d.date)
                                                                                    when 1 then cd.dimanche
                                                                                    when 2 then cd.lundi
                                                                                    when 3 then cd.mardi
                                                                                    when 4 then cd.mercredi
                                                                                    when 5 then cd.jeudi
                                                                                    when 6 then cd.vendredi
                                                                                    when 7 then cd.samedi
                                                                                    else 0
                                                                                end = 1 
                                                                        AND NOT EXISTS ( select 1 from horaire h join horairecode hc on hc.id = h.horairecode_id WHERE hc.code not IN ('P','R')  and date(h.start_time) = d.date and h.personne_id = co.personne_id)
  
                                              group by coalesce(co.personne_id,''), d.date) a 
                                              LEFT OUTER JOIN (                               
                                              SELECT COALESCE(SEC_TO_TIME(AVG(TIME_TO_SEC(ph.start_time))), ph.heure_ouverture)  AS start_time, COALESCE(SEC_TO_TIME(AVG(TIME_TO_SEC(ph.end_time))), ph.heure_fermeture) AS end_time, DAYOFWEEK(ph.start_time) AVG_DAY, ph.personne_id, ph.installatioN_id
                                              FROM 
                                              (
                                               SELECT ph.start_time, ph.personne_id, ph.end_time, i.heure_ouverture, i.heure_fermeture, ph.installation_id
                                               FROM presence_histo ph 
                                               INNER JOIN personne p ON p.id = ph.personne_id
                                               INNER JOIN enfant e ON e.personne_id = p.id
                                                JOIN INSTALLATION I ON I.ID = ph.installation_id
                                               WHERE p.statut = 208 AND p.bc_id = {0} AND time(ph.start_time) != '00:00:00' AND
                                               DATE(ph.start_time) BETWEEN (curdate() - INTERVAL DAYOFWEEK(curdate())+20 DAY) AND (curdate() - INTERVAL DAYOFWEEK(curdate()) DAY)
                                                 AND (ph.statut IS NULL OR ph.statut != 2) AND ph.bc_id = {0}
                                              ) ph
                                              GROUP BY ph.personne_id, ph.installation_id, DAYOFWEEK(ph.start_time)) tt on tt.personne_id = a.personne_id AND tt.installation_id = a.installation_id and tt.avg_day = DAYOFWEEK(a.date)
                                              join installation i on i.id = a.installation_id
                                                join all_time t
                                                where {4} and time(t.time) <= time(coalesce({6}, IF(a.date = current_date or i.id is null, current_timestamp, concat(date(current_date), ' ', time(i.heure_fermeture))))) 
                                                and time(t.time) >= {5}";
        /// <summary>
        /// One row per presence_histo record and all_time slot passing filter {4}, between start
        /// bound {5} and end bound {6}. When {6} is NULL, the end is the current time if the date
        /// is today or there is no installation, and otherwise the installation's heure_fermeture.
        /// {0} is bc_id, {1} and {2} bound all_dates, which is matched to h.date_histo, and {3}
        /// names the presence_histo installation column, exposed as installation_id. Records with
        /// statut 2 are left out.
        /// </summary>
        private const string SQL_DETAIL = @"SELECT distinct h.id presence_histo_id, date(h.start_time) start_time, dayofweek(h.start_time) day,
                                            IntToInt11(time_to_sec(time(t.time)) / 60) hour, case when time(t.time) >= {5} then 1 else 0 end presence, h.bc_id, h.{3} installation_id
                                            FROM all_time t   
                                            join all_dates da
                                            join presence_histo h 
                                            join personne p on h.personne_id = p.id and p.personne_type_id = -1 and p.bc_id = {0}
                                            left outer join contrat c on c.personne_id = p.id and (c.date_debut is null or c.date_debut <= date(h.start_time)) and (c.date_fin is null or c.date_fin >= date(h.start_time))
                                            left outer join milieu_familial mf on c.mf_id = mf.id
                                            left outer join installation i on h.{3} = i.id
                                             where {4} and h.bc_id = {0} and h.date_histo = da.date                                            
                                             and time(t.time) <= time(coalesce({6}, IF(da.date = current_date or i.id is null, current_timestamp, concat(date(current_date), ' ', time(i.heure_fermeture)) )           )) 
                                            and time(t.time) >= {5}
                                            and h.statut <> 2
                                            and da.date between {1} and {2}";


        #endregion

        /// <summary>
        /// Boxed copy of _current from BeginEdit; null means no edit is pending.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// Source of every property value; because it is a struct, assignment copies it, which
        /// keeps _backup and _original independent.
        /// </summary>
        private PresenceHistoDetailRecord _current;
        /// <summary>
        /// Values as last loaded or saved; the UPDATE uses its Id as the key.
        /// </summary>
        private PresenceHistoDetailRecord _original;

        private struct PresenceHistoDetailRecord {

            // Columns
            public int? BcId;
            public int Day;
            public int Hour;
            public int Id;
            public int Presence;
            public int PresenceHistoId;
            public DateTime? StartTime;

            // Calculated
            public string Groupe;
            public string MfId;
            public string NomPrenom;
            public string PersonneId;
            public string Installation;
            public int InstallationId;
            public string GroupeAge;
            public int GroupeAgeId;
            public int Ratio;
        }

        /// <summary>
        /// Aliased as t to match SelectClause; used only in the default FROM.
        /// </summary>
        public static string TableName = "presence_histo_detail t";

        /// <summary>
        /// Unaliased name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string RealTableName = "presence_histo_detail";

        /// <summary>
        /// Returns one row per bc_id, weekday and slot, whose Presence is the truncated average
        /// over the dates in range of the per-date head count from SQL_DETAIL. modeGroupeAge does
        /// not affect the query. Id, PresenceHistoId and the installation and group columns are
        /// constants that LoadCalc reads into the calculated fields.
        /// </summary>
        public static void LoadViewAsync(int bc_id, DateTime debut, DateTime fin, int installation, DateTime? ouverture, DateTime? fermeture, int modeInstallation, int modeGroupeAge, int intervalMinute, int debutRounding, int finRounding, Action<List<PresenceHistoDetailRow>> callback) {
            
            // Opening and closing times become minutes since midnight to compare with t.hour; for
            // example, 07:30 gives 450, and without ouverture the lower bound is 0.
            int start = 0;
            if (ouverture != null)
                start = ouverture.Value.Hour * 60 + ouverture.Value.Minute;

            // Upper bound used when fermeture is null; the comparison with t.hour is inclusive.
            int end = 1435;
            if (fermeture != null)
                end = fermeture.Value.Hour * 60 + fermeture.Value.Minute;

            // modeInstallation 0 uses presence_histo.installation_id; any other value uses
            // installation_puce_id.
            string installationField = modeInstallation == 0 ? "installation_id" : "installation_puce_id";
            // Slots are quarter hours by default and every fifth minute when intervalMinute is 5;
            // other values keep quarter-hour slots but still drive the rounding below.
            string minuteInterval = "minute(t.time) in (0,15,30,45)";
            if (intervalMinute == 5)
                minuteInterval = "minute(t.time) % 5 = 0";

            // The start bound rounds the arrival down to intervalMinute, and debutRounding 1
            // rounds it up. With 15 minutes, 08:07 is 487 minutes: floor(487/15)=32 gives 08:00,
            // and ceiling gives 33, which is 08:15.
            string debutInterval = string.Format("sec_to_time(floor(time_to_sec(time(h.start_time))/60/{0}) * {0} * 60)", intervalMinute);
            if (debutRounding == 1)
                debutInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(h.start_time))/60/{0}) * {0} * 60)", intervalMinute);

            // The end bound is the exact departure unless finRounding is 0, which rounds up: 16:52
            // with 15 minutes is 1012/15 = 67.47, ceiling 68, giving 17:00.
            string finInterval = "time(h.end_time)";
            if (finRounding == 0)
                finInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(h.end_time))/60/{0}) * {0} * 60)", intervalMinute);

            // The inner query sums slot flags per bc_id, date, weekday and slot, and the outer
            // query averages those sums per bc_id, weekday and slot. fin becomes its last second
            // (next day minus one second), so the whole last day counts, and installation -1 keeps
            // every installation.
            LoadAsync(callback, new RowLoader<PresenceHistoDetailRow> {
                Select = "SELECT t.bc_id,t.day,t.hour, IntToInt11(1), " +
                         "IntToInt11(truncate(avg(presence),0))" +
                         ",IntToInt11(1),current_timestamp(), '', IntToInt11(-1),IntToInt11(-1),'',IntToInt11(0),'','','','' ",
                Sql = " FROM (select t.bc_id, t.start_time, t.day, t.hour, sum(t.presence) presence from ( " +
                                string.Format(SQL_DETAIL, bc_id.ToSql(), debut.Date.ToSql(), (fin.Date.AddDays(1).AddSeconds(-1)).ToSql(), installationField, minuteInterval, debutInterval, finInterval) +
                        ") t inner join presence_histo h on h.id = t.presence_histo_id " +
                        " inner join personne p on p.id = h.personne_id and p.personne_type_id = -1 inner join installation i on i.id = t.installation_id where h.bc_id = " + (bc_id.ToSql()) +
                        " and h.start_time between " + (debut.Date.ToSql()) + " and " + (fin.Date.AddDays(1).AddSeconds(-1).ToSql()) +
                    (installation == -1 ? "" : " and i.id = " + installation.ToSql()) +
                                     " and t.hour >= " + start.ToSql() + " and t.hour <= " + end.ToSql() + " group by t.bc_id, t.start_time, t.day, t.hour ) t group by t.bc_id,t.day,t.hour ",
                Selector = LoadCalc
            });
        }

        /// <summary>
        /// Same weekday averages as LoadViewAsync, but counted from SQL_DETAIL_ENTENTE, so only
        /// future contract days contribute, with bounds taken from averaged history;
        /// modeInstallation and modeGroupeAge do not affect the query.
        /// </summary>
        public static void LoadViewEntenteAsync(int bc_id, DateTime debut, DateTime fin, int installation, DateTime? ouverture, DateTime? fermeture, int modeInstallation, int modeGroupeAge, int intervalMinute, int debutRounding, int finRounding, Action<List<PresenceHistoDetailRow>> callback) {

            // Same conversion to minutes since midnight as in LoadViewAsync.
            int start = 0;
            if (ouverture != null)
                start = ouverture.Value.Hour * 60 + ouverture.Value.Minute;

            int end = 1435;
            if (fermeture != null)
                end = fermeture.Value.Hour * 60 + fermeture.Value.Minute;

            string minuteInterval = "minute(t.time) in (0,15,30,45)";
            if (intervalMinute == 5)
                minuteInterval = "minute(t.time) % 5 = 0";

            // The rounding expressions refer to tt, the averaged-history alias inside
            // SQL_DETAIL_ENTENTE, instead of h.
            string debutInterval = string.Format("sec_to_time(floor(time_to_sec(time(tt.start_time))/60/{0}) * {0} * 60)", intervalMinute);
            if (debutRounding == 1)
                debutInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(tt.start_time))/60/{0}) * {0} * 60)", intervalMinute);

            string finInterval = "time(tt.end_time)";
            if (finRounding == 0)
                finInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(tt.end_time))/60/{0}) * {0} * 60)", intervalMinute);

            // The {3} placeholder gets an empty string, and bc_id and installation filter the
            // template's output columns instead of a presence_histo join.
            LoadAsync(callback, new RowLoader<PresenceHistoDetailRow> {
                Select = "SELECT t.bc_id,t.day,t.hour, IntToInt11(1), " +
                         "IntToInt11(truncate(avg(presence),0))" +
                        ",IntToInt11(1),current_timestamp(), '', IntToInt11(-1),IntToInt11(-1),'',IntToInt11(0),'','','','' ",
                Sql = " FROM (select t.bc_id, t.start_time, t.day, t.hour, sum(t.presence) presence from ( " +
                                string.Format(SQL_DETAIL_ENTENTE, bc_id.ToSql(), debut.Date.ToSql(), (fin.Date.AddDays(1).AddSeconds(-1)).ToSql(), "", minuteInterval, debutInterval, finInterval) +
                        ") t " +
                        " inner join personne p on p.id = t.personne_id and p.personne_type_id = -1 inner join installation i on i.id = t.installation_id where t.bc_id = " + (bc_id.ToSql()) +
                        (installation == -1 ? "" : " and i.id = " + installation.ToSql()) +
                                     " and t.hour >= " + start.ToSql() + " and t.hour <= " + end.ToSql() + " group by t.bc_id, t.start_time, t.day, t.hour ) t group by t.bc_id,t.day,t.hour ",
                Selector = LoadCalc
            });
        }

        /// <summary>
        /// Runs LoadPresenceAsync and LoadEntenteAsync with the same arguments at the same time and
        /// returns their rows in one list. Both replies come through the dispatcher, so the two
        /// AddRange calls do not overlap, and the order of the two blocks depends on which query
        /// finishes first.
        /// </summary>
        public static void LoadAsync(int bc_id, DateTime debut, DateTime fin, int installation, bool byEmployeGroupe, int? minutesWhere, int modeInstallation, int modeGroupeAge, int intervalMinute, int debutRounding, int finRounding, Action<List<PresenceHistoDetailRow>> callback) {
            List<PresenceHistoDetailRow> list = new List<PresenceHistoDetailRow>();
            // Set up for two signals, one per loader below; its action passes the merged list on
            // and skips the call when callback is null.
            var wce = new WaitCountEvent(2, () => {
                if (callback != null)
                    callback(list);
            }, true);

            LoadPresenceAsync(bc_id, debut, fin, installation, byEmployeGroupe, minutesWhere, modeInstallation, modeGroupeAge, intervalMinute, debutRounding, finRounding, rows => {
                list.AddRange(rows);
                wce.Signal();
            });
            LoadEntenteAsync(bc_id, debut, fin, installation, byEmployeGroupe, minutesWhere, modeInstallation, modeGroupeAge, intervalMinute, debutRounding, finRounding, rows => {
                list.AddRange(rows);
                wce.Signal();
            });

        }

        /// <summary>
        /// Counts recorded presences per bc_id, date, slot, installation and age group, and also
        /// per person and milieu_familial when byEmployeGroupe is set. Only records whose
        /// horairecode is P, R or C, or with no code and statut other than 2, count. minutesWhere
        /// keeps a single slot; for example, 480 keeps only 08:00.
        /// </summary>
        public static void LoadPresenceAsync(int bc_id, DateTime debut, DateTime fin, int installation, bool byEmployeGroupe, int? minutesWhere, int modeInstallation, int modeGroupeAge, int intervalMinute, int debutRounding, int finRounding, Action<List<PresenceHistoDetailRow>> callback) {

            string installationField = modeInstallation == 0 ? "installation_id" : "installation_puce_id";
            string minuteInterval = "minute(t.time) in (0,15,30,45)";
            if (intervalMinute == 5)
                minuteInterval = "minute(t.time) % 5 = 0";

            string debutInterval = string.Format("sec_to_time(floor(time_to_sec(time(h.start_time))/60/{0}) * {0} * 60)", intervalMinute);
            if (debutRounding == 1)
                debutInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(h.start_time))/60/{0}) * {0} * 60)", intervalMinute);

            string finInterval = "time(h.end_time)";
            if (finRounding == 0)
                finInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(h.end_time))/60/{0}) * {0} * 60)", intervalMinute);

            // modeGroupeAge 0 inner-joins enfant and takes its groupe_age_id. Any other value
            // picks, per person and day, the lowest groupe_age id whose age_min..age_max in whole
            // months contains the age that day, skipping groups with both bounds 0; a child 26
            // months old matches a 24–35 group. People without date_naissance stay in the result
            // through the left join but get no group.
            string joinEnfant = "";
            if (modeGroupeAge == 0)
                joinEnfant = string.Format(" join enfant e on p.id = e.personne_id and e.bc_id = {0} ", bc_id.ToSql());
            else
                joinEnfant = string.Format(@" left outer join ( 
                        select p.id personne_id, d.date, min(ga.id) groupe_age_id from personne p
                            join all_dates d on d.date between {1} and {2}
                            join groupe_age ga on ga.bc_id = {0} and TIMESTAMPDIFF(MONTH,p.date_naissance, d.date) >= ga.age_min
                            and TIMESTAMPDIFF(MONTH,p.date_naissance, d.date) <= ga.age_max and (ga.age_min <> 0 or ga.age_max <> 0)
                            where p.personne_type_id = -1 and p.bc_id = {0}
                            and p.date_naissance is not null
                            group by p.id, d.date) e on p.id = e.personne_id and e.date = t.start_time ", bc_id.ToSql(), debut.Date.ToSql(), (fin.Date.AddDays(1).AddSeconds(-1)).ToSql());

            // The Select keeps LoadCalc's layout: 7 installation name, 8 installation id, 9–11
            // group id, description and ratio, and 12–15 person id, name, milieu_familial id and
            // name. The format arguments are {0} bc_id, {1} and {2} extra inner and outer GROUP BY
            // columns, {3} extra inner columns, {4} the slot filter and {5} joinEnfant. The
            // formatted SQL_DETAIL and date literals are concatenated into this format string, so
            // any brace in them would be read as a placeholder.
            LoadAsync(callback, new RowLoader<PresenceHistoDetailRow> {
                Select = string.Format("SELECT t.bc_id,t.day,t.hour, IntToInt11(1), " + 
                         "IntToInt11(truncate(sum(presence),0))" +
                         ",IntToInt11(1),start_time, nom, id, groupe_age_id, groupe_age_desc, groupe_age_ratio{0} ", byEmployeGroupe ? ", t.personneId, t.nomPrenom , t.mfId, t.groupe" : ",'','','',''"),
                Sql = string.Format(@" FROM (select t.bc_id, t.start_time, t.day, t.hour, sum(t.presence) presence, i.nom, i.id, ga.id groupe_age_id, ga.description groupe_age_desc, ga.ratio groupe_age_ratio {3}
                        from (" + 
                            string.Format(SQL_DETAIL, bc_id.ToSql(), debut.Date.ToSql(), (fin.Date.AddDays(1).AddSeconds(-1)).ToSql(), installationField, minuteInterval, debutInterval, finInterval) +
                        @") t  
                        inner join presence_histo h on h.id = t.presence_histo_id 
                        inner join personne p on p.id = h.personne_id and p.personne_type_id = -1 and p.bc_id = {0} 
                        {5}                        
                        left outer join groupe_age ga on e.groupe_age_id = ga.id and ga.bc_id = {0}
                        inner join installation i on i.id = t.installation_id 
                        left outer join milieu_familial mf on mf.id = h.mf_id
                        LEFT OUTER JOIN horairecode hc ON hc.id = h.horairecode_id
                        where {4} (hc.code IN ('P','R','C') OR (hc.code IS NULL and h.statut <> 2)) AND h.bc_id = {0} and h.start_time between " +
                        (debut.Date.ToSql()) + " and " + (fin.Date.AddDays(1).AddSeconds(-1).ToSql()) +
                    (installation == -1 ? "" : " and i.id = " + installation.ToSql()) +
                        " group by t.bc_id, t.start_time, t.hour, i.nom, i.id, ga.id, ga.description, ga.ratio{1} ) t group by t.bc_id,t.start_time,t.hour, nom, id, groupe_age_id, groupe_age_desc, groupe_age_ratio{2}",
                        bc_id.ToSql(),
                        byEmployeGroupe ? ", p.id, mf.id" : "", 
                        byEmployeGroupe ? ", personneId, mfId" : "",
                        byEmployeGroupe ? ", p.id personneId, mf.id mfId, concat(coalesce(p.prenom,''), ' ', coalesce(p.nom,'')) nomPrenom, coalesce(mf.nom,'') groupe" : "",
                        minutesWhere.HasValue ? string.Format(" t.hour = {0} and ", minutesWhere.Value.ToSql()) : "",
                        joinEnfant),
                Selector = LoadCalc
            });
        }

        /// <summary>
        /// Same grouping and column layout as LoadPresenceAsync, but over the expected presences of
        /// SQL_DETAIL_ENTENTE. Person, installation and milieu_familial come from the template's
        /// contract columns instead of a presence_histo join, and modeInstallation does not affect
        /// the query.
        /// </summary>
        public static void LoadEntenteAsync(int bc_id, DateTime debut, DateTime fin, int installation, bool byEmployeGroupe, int? minutesWhere, int modeInstallation, int modeGroupeAge, int intervalMinute, int debutRounding, int finRounding, Action<List<PresenceHistoDetailRow>> callback) {

            string installationField = modeInstallation == 0 ? "installation_id" : "installation_puce_id";
            string minuteInterval = "minute(t.time) in (0,15,30,45)";
            if (intervalMinute == 5)
                minuteInterval = "minute(time) % 5 = 0";

            // The rounding expressions use tt, the averaged-history alias inside the template.
            string debutInterval = string.Format("sec_to_time(floor(time_to_sec(time(tt.start_time))/60/{0}) * {0} * 60)", intervalMinute);
            if (debutRounding == 1)
                debutInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(tt.start_time))/60/{0}) * {0} * 60)", intervalMinute);

            string finInterval = "time(tt.end_time)";
            if (finRounding == 0)
                finInterval = string.Format("sec_to_time(ceiling(time_to_sec(time(tt.end_time))/60/{0}) * {0} * 60)", intervalMinute);

            // Same age-group join as in LoadPresenceAsync; here e.date matches t.start_time, the
            // contract date emitted by the template.
            string joinEnfant = "";
            if (modeGroupeAge == 0)
                joinEnfant = string.Format(" join enfant e on p.id = e.personne_id and e.bc_id = {0} ", bc_id.ToSql());
            else
                joinEnfant = string.Format(@" left outer join ( 
                        select p.id personne_id, d.date, min(ga.id) groupe_age_id from personne p
                            join all_dates d on d.date between {1} and {2}
                            join groupe_age ga on ga.bc_id = {0} and TIMESTAMPDIFF(MONTH,p.date_naissance, d.date) >= ga.age_min
                            and TIMESTAMPDIFF(MONTH,p.date_naissance, d.date) <= ga.age_max and (ga.age_min <> 0 or ga.age_max <> 0)
                            where p.personne_type_id = -1 and p.bc_id = {0}
                            and p.date_naissance is not null
                            group by p.id, d.date) e on p.id = e.personne_id and e.date = t.start_time ", bc_id.ToSql(), debut.Date.ToSql(), (fin.Date.AddDays(1).AddSeconds(-1)).ToSql());

            // Filters on the template's t.bc_id and t.start_time; there is no horairecode filter
            // because the template already drops days with other horaire codes.
            LoadAsync(callback, new RowLoader<PresenceHistoDetailRow> {
                Select = string.Format("SELECT t.bc_id,t.day,t.hour, IntToInt11(1), " + 
                         "IntToInt11(truncate(sum(presence),0))" +
                         ",IntToInt11(1),start_time, nom, id, groupe_age_id, groupe_age_desc, groupe_age_ratio{0} ", byEmployeGroupe ? ", t.personneId, t.nomPrenom , t.mfId, t.groupe" : ",'','','',''"),
                Sql = string.Format(@" FROM (select t.bc_id, t.start_time, t.day, t.hour, sum(t.presence) presence, i.nom, i.id, ga.id groupe_age_id, ga.description groupe_age_desc, ga.ratio groupe_age_ratio {3}
                        from (" +
                            string.Format(SQL_DETAIL_ENTENTE, bc_id.ToSql(), debut.Date.ToSql(), (fin.Date.AddDays(1).AddSeconds(-1)).ToSql(), "", minuteInterval, debutInterval, finInterval) +
                        @") t                          
                        inner join personne p on p.id = t.personne_id and p.personne_type_id = -1 and p.bc_id = {0} 
                        {5}                        
                        left outer join groupe_age ga on e.groupe_age_id = ga.id and ga.bc_id = {0}
                        inner join installation i on i.id = t.installation_id 
                        left outer join milieu_familial mf on mf.id = t.mf_id
                        
                        where {4} t.bc_id = {0} and t.start_time between " +
                        (debut.Date.ToSql()) + " and " + (fin.Date.AddDays(1).AddSeconds(-1).ToSql()) +
                    (installation == -1 ? "" : " and i.id = " + installation.ToSql()) +
                        " group by t.bc_id, t.start_time, t.hour, i.nom, i.id, ga.id, ga.description, ga.ratio{1} ) t group by t.bc_id,t.start_time,t.hour, nom, id, groupe_age_id, groupe_age_desc, groupe_age_ratio{2}",
                        bc_id.ToSql(),
                        byEmployeGroupe ? ", p.id, mf.id" : "",
                        byEmployeGroupe ? ", personneId, mfId" : "",
                        byEmployeGroupe ? ", p.id personneId, mf.id mfId, concat(coalesce(p.prenom,''), ' ', coalesce(p.nom,'')) nomPrenom, coalesce(mf.nom,'') groupe" : "",
                        minutesWhere.HasValue ? string.Format(" t.hour = {0} and ", minutesWhere.Value.ToSql()) : "",
                        joinEnfant),
                Selector = LoadCalc
            });
        }

        /// <summary>
        /// Selector for the view, presence and Entente loaders: copies ordinals 7–15 into the
        /// calculated fields, passing "", -1 or 0 as each call's second argument, then formats
        /// Hour. It runs inside LoadAsync before IsDirty is cleared.
        /// </summary>
        private static void LoadCalc(WebReader w, PresenceHistoDetailRow r) {
            // Calculated
            r.Installation = w.GetString(7, "");
            r.InstallationId = w.GetInt32(8, -1);
            r.GroupeAgeId = w.GetInt32(9, -1);
            r.GroupeAge = w.GetString(10, "");
            r.Ratio = w.GetInt32(11, 0);
            r.PersonneId = w.GetString(12, "");
            r.NomPrenom = w.GetString(13, "");
            r.MfId = w.GetString(14, "");
            r.Groupe = w.GetString(15, "");
            // Hour is minutes since midnight, so 495 becomes 08:15; hh shows only the hours part
            // of the TimeSpan, so 1440 or more would not show a full day.
            var ts = TimeSpan.FromMinutes(r.Hour);
            r.HourStringFormat = ts.ToString(@"hh\:mm");
        }
    }
}
