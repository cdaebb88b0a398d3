/*
 * Maps rows of the appel_remplacement table onto editable, change-notifying objects and runs their
 * asynchronous load, insert, update and delete commands through WebCommand. Column values live in
 * a private struct held in three copies: _current for live edits, _original for the last loaded or
 * saved state, and a boxed _backup for an IEditableObject edit session. Static LoadAsync overloads
 * build SQL text and pass it, with an optional column selector, to the core LoadAsync. That method
 * reads each result row into a new object and hands the list back on the UI dispatcher. SaveAsync
 * chooses INSERT or UPDATE from RowState, and an IsProcessing flag drops any save or delete
 * started while another is still in flight.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Gives IEditableObject semantics: BeginEdit snapshots _current, CancelEdit restores it, and
    /// EndEdit keeps the edits. Edits stay in memory until SaveAsync is called.
    /// </summary>
    public class AppelRemplacementRow : Row, IEditableObject
    {
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit session is open.
        /// </summary>
        object _backup;
        /// <summary>
        /// IsDirty as it was at BeginEdit, so CancelEdit can restore the flag together with the
        /// values.
        /// </summary>
        bool _backupIsDirty;
        /// <summary>
        /// Live column values read and written by every property; assigning this struct copies all
        /// its fields.
        /// </summary>
        AppelRemplacementRecord _current;
        /// <summary>
        /// Snapshot from the last load or save; its Id is the key in the UPDATE WHERE clause, so
        /// changing Id and saving moves the row to the new key.
        /// </summary>
        AppelRemplacementRecord _original;
        /// <summary>
        /// Number of table columns in SelectClause; extra columns added by the custom loaders are
        /// read from index 12 onward.
        /// </summary>
        public const int FieldCount = 12;
        public const string SelectClause = "SELECT t.appel_raison_id,t.date,t.date_remplacement,t.debut_remplacement,t.fin_remplacement,t.horaire_id,t.id,t.note,t.personne_id,t.personne_rempl_id,t.remplacement_id,t.statut";
        /// <summary>
        /// Includes the alias t, which SelectClause and the joins in the custom loaders refer to.
        /// </summary>
        public static string TableName = "appel_remplacement t";
        /// <summary>
        /// Unaliased name used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string RealTableName = "appel_remplacement";

        public AppelRemplacementRow()
        {
            // Runs the length checks against the default record, in which all strings are null, so
            // a new row starts with no length errors.
            Validate();
        }

        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot, so a
            // cancel reverts to the state at the start of the outermost edit.
            if (_backup != null) return;
            // Because the record is a struct, this boxes a copy; later edits to _current do not
            // reach the backup.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // Unboxing restores every field, including the display-only ones such as DescRaison
            // and Heures.
            _current = (AppelRemplacementRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // An empty property name is the usual INotifyPropertyChanged signal that all
            // properties may have changed.
            OnNotify(string.Empty);
        }

        public void DeleteAsync(Action callback)
        {
            // Drops the call without invoking the callback if another save or delete is still
            // running.
            if (IsProcessing)
                return;
            IsProcessing = true;
            // Deletes by the current Id, not _original.Id, so an unsaved Id change targets the new
            // key.
            var cmd = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql(),
            };
            cmd.ExecuteNonQuery(result =>
                {
                    // On a failed result the flag is reset before rethrowing, so the row can be
                    // retried; RowState and IsDirty stay unchanged.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    // After a delete, SaveAsync sees RowState.Deleted and only runs its callback
                    // for a dirty row.
                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
        }

        public void EndEdit()
        {
            // Discards the snapshot and keeps the edited values and IsDirty; nothing is written
            // until SaveAsync.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Runs the SELECT and builds the row list; rowLoader can replace the column list, the FROM
        /// clause and tail, and add a per-row selector for extra columns.
        /// </summary>
        public static void LoadAsync(Action<List<AppelRemplacementRow>> callback, RowLoader<AppelRemplacementRow> rowLoader = null)
        {
            // An empty Select falls back to SelectClause.
            var sqlSelect = rowLoader == null || rowLoader.Select == String.Empty ? SelectClause : rowLoader.Select;
            // Replace acts on every occurrence of "SELECT" in the text, so with Distinct the
            // default clause becomes "SELECT DISTINCT t.appel_raison_id,...".
            sqlSelect = sqlSelect.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A custom Sql is appended right after the column list, so it must supply its own
            // FROM; the loaders here start it with ", r.description, ..." to add columns after the
            // twelve table columns.
            var selectSql = sqlSelect + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

            // The reader callback does not run on the dispatcher, so the final callback is
            // marshalled back explicitly at the end.
            var cmd = new WebCommand { CommandText = selectSql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                var list = new List<AppelRemplacementRow>();
                // Column positions 0–11 follow the order of SelectClause; Id at position 6 is read
                // without a null check because the mapped field is a non-nullable int.
                using (WebReader r = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
                        var w = new AppelRemplacementRow();
                        // Loaded rows are marked Inserted, which SaveAsync treats as existing rows
                        // to UPDATE rather than INSERT.
                        w.RowState = RowState.Inserted;
                        w._current = new AppelRemplacementRecord
                        {
                            AppelRaisonId = r.IsDbNull(0) ? null : (Int32?)r.GetInt32(0),
                            Date = r.IsDbNull(1) ? null : (DateTime?)r.GetDateTime(1),
                            DateRemplacement = r.IsDbNull(2) ? null : (DateTime?)r.GetDateTime(2),
                            DebutRemplacement = r.IsDbNull(3) ? null : (DateTime?)r.GetDateTime(3),
                            FinRemplacement = r.IsDbNull(4) ? null : (DateTime?)r.GetDateTime(4),
                            HoraireId = r.IsDbNull(5) ? null : (Int32?)r.GetInt32(5),
                            Id = r.GetInt32(6),
                            Note = r.IsDbNull(7) ? null : r.GetString(7),
                            PersonneId = r.IsDbNull(8) ? null : r.GetString(8),
                            PersonneRemplId = r.IsDbNull(9) ? null : r.GetString(9),
                            RemplacementId = r.IsDbNull(10) ? null : (Int32?)r.GetInt32(10),
                            Statut = r.IsDbNull(11) ? null : (Int32?)r.GetInt32(11),
                        };
                        // The selector runs before validation and before the dirty flag is
                        // cleared, so values it sets do not leave the row dirty.
                        if (selector != null)
                            selector(r, w);
                        w.Validate();
                        // Reset after loading because the row now matches the database.
                        w.IsDirty = false;
                        // Struct copy, so later edits to _current do not change _original or its
                        // key.
                        w._original = w._current;
                        list.Add(w);
                    }
                }
                // The list is handed over on the UI dispatcher; an empty result yields an empty
                // list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
        
        /// <summary>
        /// Writes the row if it is dirty; clean or deleted rows complete at once by running the
        /// callback without a command.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;
            // A row whose setters all got equal values never becomes dirty, so saving it sends
            // nothing.
            if (!IsDirty)
            {
                if(callback != null)
                    callback();
            }
            else if (this.RowState == RowState.Deleted)
            {
                if(callback != null)
                    callback();
            }
            else
            {
                // Set before the command is sent so a second SaveAsync or DeleteAsync called
                // during the round trip returns at once.
                IsProcessing = true;
                WebCommand cmd = new WebCommand();
                // Detached rows, never loaded or saved, are inserted; rows in any other state that
                // get here are updated.
                if (this.RowState == RowState.Detached)
                {
                    // The insert also sends the current Id and ends with SELECT LAST_INSERT_ID(),
                    // whose result replaces _current.Id with the key the database reports.
                    cmd.CommandText = "INSERT INTO " + RealTableName + " (`appel_raison_id`,`date`,`date_remplacement`,`debut_remplacement`,`fin_remplacement`,`horaire_id`,`id`,`note`,`personne_id`,`personne_rempl_id`,`remplacement_id`,`statut`) VALUES (" + _current.AppelRaisonId.ToSql() + "," + _current.Date.ToSql() + "," + _current.DateRemplacement.ToSql() + "," + _current.DebutRemplacement.ToSql() + "," + _current.FinRemplacement.ToSql() + "," + _current.HoraireId.ToSql() + "," + _current.Id.ToSql() + "," + _current.Note.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.PersonneRemplId.ToSql() + "," + _current.RemplacementId.ToSql() + "," + _current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();";
                    cmd.ExecuteScalar((result) =>
                    {
                        // Failures reset IsProcessing before rethrowing, leaving RowState Detached
                        // and IsDirty set so the save can be retried.
                        try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        // Copied after the new Id is stored, so a later UPDATE targets the
                        // inserted row.
                        _original = _current;
                        // From now on SaveAsync will issue UPDATE for this row.
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null)
                            callback();
                    });
                }
                else
                {
                    // The SET list writes all twelve columns, Id included, and the WHERE clause
                    // uses the key from _original.
                    cmd.CommandText = "UPDATE " + RealTableName + " SET `appel_raison_id`=" + _current.AppelRaisonId.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`date_remplacement`=" + _current.DateRemplacement.ToSql() + ",`debut_remplacement`=" + _current.DebutRemplacement.ToSql() + ",`fin_remplacement`=" + _current.FinRemplacement.ToSql() + ",`horaire_id`=" + _current.HoraireId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`personne_rempl_id`=" + _current.PersonneRemplId.ToSql() + ",`remplacement_id`=" + _current.RemplacementId.ToSql() + ",`statut`=" + _current.Statut.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
                    // Captures the values being sent; after success _original becomes this copy,
                    // not edits made while the command was in flight, but IsDirty is still
                    // cleared.
                    var saved = _current;
                    cmd.ExecuteNonQuery(result =>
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
        }

        /// <summary>
        /// Adds the column-length errors after the base checks; the same limits are checked again
        /// in the string setters on each change.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 1000) is 1000, so a 1001-character Note gets an error and
            // 1000 characters pass.
            if (Note != null && Note.Length > Math.Min(int.MaxValue, 1000))
                AddError("Note", String.Format(ErrorResources.ContentToLong, 1000));
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
            if (PersonneRemplId != null && PersonneRemplId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneRemplId", String.Format(ErrorResources.ContentToLong, 255));
        }

        [Display(AutoGenerateField = false)]
        public Int32? AppelRaisonId
        {
            get { return _current.AppelRaisonId; }
            set
            {
                // Setting an equal value returns early, so the row is neither marked dirty nor
                // notified.
                if (_current.AppelRaisonId == value)
                    return;
                var oldValue = _current.AppelRaisonId;
                _current.AppelRaisonId = value;
                // Any real change marks the row dirty so SaveAsync will write it; for the
                // non-string columns existing errors are cleared and nothing is rechecked.
                IsDirty = true;
                ClearErrors("AppelRaisonId");
                OnNotify("AppelRaisonId");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? Date
        {
            get { return _current.Date; }
            set
            {
                if (_current.Date == value)
                    return;
                var oldValue = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                OnNotify("Date");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateRemplacement
        {
            get { return _current.DateRemplacement; }
            set
            {
                if (_current.DateRemplacement == value)
                    return;
                var oldValue = _current.DateRemplacement;
                _current.DateRemplacement = value;
                IsDirty = true;
                ClearErrors("DateRemplacement");
                OnNotify("DateRemplacement");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DebutRemplacement
        {
            get { return _current.DebutRemplacement; }
            set
            {
                if (_current.DebutRemplacement == value)
                    return;
                var oldValue = _current.DebutRemplacement;
                _current.DebutRemplacement = value;
                IsDirty = true;
                ClearErrors("DebutRemplacement");
                OnNotify("DebutRemplacement");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? FinRemplacement
        {
            get { return _current.FinRemplacement; }
            set
            {
                if (_current.FinRemplacement == value)
                    return;
                var oldValue = _current.FinRemplacement;
                _current.FinRemplacement = value;
                IsDirty = true;
                ClearErrors("FinRemplacement");
                OnNotify("FinRemplacement");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? HoraireId
        {
            get { return _current.HoraireId; }
            set
            {
                if (_current.HoraireId == value)
                    return;
                var oldValue = _current.HoraireId;
                _current.HoraireId = value;
                IsDirty = true;
                ClearErrors("HoraireId");
                OnNotify("HoraireId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32 Id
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
        public String Note
        {
            get { return _current.Note; }
            set
            {
                // Null and empty are treated as the same value: changing Note from null to ""
                // returns here with IsDirty unchanged.
                if ((_current.Note ?? string.Empty) == (value ?? string.Empty))
                    return;
                if ((_current.Note == string.Empty ? (string)null : _current.Note) == (value == string.Empty ? (string)null : value))
                    return;
                var oldValue = _current.Note;
                _current.Note = value;
                IsDirty = true;
                ClearErrors("Note");
                // The length is checked again on each change, so binding sees the error right away
                // instead of only on the next Validate.
                if (Note != null && Note.Length > Math.Min(int.MaxValue, 1000))
                    AddError("Note", String.Format(ErrorResources.ContentToLong, 1000));
                OnNotify("Note");
            }
        }

        [Display(AutoGenerateField = false)]
        public String PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                if ((_current.PersonneId ?? string.Empty) == (value ?? string.Empty))
                    return;
                if ((_current.PersonneId == string.Empty ? (string)null : _current.PersonneId) == (value == string.Empty ? (string)null : value))
                    return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField = false)]
        public String PersonneRemplId
        {
            get { return _current.PersonneRemplId; }
            set
            {
                if ((_current.PersonneRemplId ?? string.Empty) == (value ?? string.Empty))
                    return;
                if ((_current.PersonneRemplId == string.Empty ? (string)null : _current.PersonneRemplId) == (value == string.Empty ? (string)null : value))
                    return;
                var oldValue = _current.PersonneRemplId;
                _current.PersonneRemplId = value;
                IsDirty = true;
                ClearErrors("PersonneRemplId");
                if (PersonneRemplId != null && PersonneRemplId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneRemplId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneRemplId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? RemplacementId
        {
            get { return _current.RemplacementId; }
            set
            {
                if (_current.RemplacementId == value)
                    return;
                var oldValue = _current.RemplacementId;
                _current.RemplacementId = value;
                IsDirty = true;
                ClearErrors("RemplacementId");
                OnNotify("RemplacementId");
            }
        }

        [Display(AutoGenerateField = false)]
        public Int32? Statut
        {
            get { return _current.Statut; }
            set
            {
                if (_current.Statut == value)
                    return;
                var oldValue = _current.Statut;
                _current.Statut = value;
                IsDirty = true;
                ClearErrors("Statut");
                OnNotify("Statut");
            }
        }
        /// <summary>
        /// Loads calls whose person belongs to bc_id, with their reason text and the names of both
        /// people.
        /// </summary>
        public static void LoadAsync(Int32 bc_id, String horaireIds, String personne, bool showAccepter, Action<List<AppelRemplacementRow>> callback)
        {
            // An empty horaireIds means no schedule filter, personne "-1" means no person filter,
            // and showAccepter false drops statut 0. In SQL, NULL <> 0 is not true, so rows with a
            // null statut are dropped as well. The inner joins to personne also drop rows whose
            // personne_id or personne_rempl_id matches no person.
            var rowLoader = new RowLoader<AppelRemplacementRow>() { Sql = ", r.description, concat(p.nom, ' ',p.prenom), concat(pr.nom, ' ', pr.prenom) FROM " + TableName + " left outer join appel_raison r on r.id = t.appel_raison_id "
                + " inner join personne p on p.id = t.personne_id"
                + " inner join personne pr on pr.id = t.personne_rempl_id "
                + " WHERE exists ( select 1 from personne p where p.id = t.personne_id and p.bc_id = " + bc_id.ToSql() + ")" + (horaireIds != "" ? " and horaire_id in (" + ToIdList(horaireIds) + ")" : "") + (!showAccepter ? " and t.statut <> 0 " : "") +
                (personne != "-1"? " and personne_id = " + personne.ToSql() : ""),
                Selector = LoadCalc};
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Turns a comma-separated text into an SQL list of integers.
        /// </summary>
        private static string ToIdList(string ids)
        {
            int value;
            // Items are trimmed and any that do not parse as Int32 are dropped: "3, x, 7" becomes
            // "3,7".
            var list = ids.Split(',').Select(s => s.Trim()).Where(s => Int32.TryParse(s, out value)).ToArray();
            // With no valid item the list is "NULL", so "horaire_id in (NULL)" matches no rows
            // instead of producing invalid SQL.
            return list.Length == 0 ? "NULL" : String.Join(",", list);
        }

        /// <summary>
        /// Reads the three columns the first overload adds after the twelve table columns: reason
        /// description, person name, replacement person name.
        /// </summary>
        private static void LoadCalc(WebReader w, AppelRemplacementRow r)
        {
            r.DescRaison = w.GetString(12, "");
            r.PersonneNomPrenom = w.GetString(13, "");
            r.PersonneRemplNomPrenom = w.GetString(14, "");
            
        }
        
        /// <summary>
        /// Loads calls with reason, person name, installation name and the first start, last start
        /// and summed hours of the schedules tied to each remplacement.
        /// </summary>
        public static void LoadRemplacementAsync(Int32 remplacement, bool rempl_mandatory, bool showAccepter, Action<List<AppelRemplacementRow>> callback)
        {
            // If remplacement is not defined but required, the callback gets null and no query is
            // sent, so callers must handle a null list. If it is not required, the query runs
            // without a remplacement filter.
            if (!remplacement.IsDefined() &&  rempl_mandatory)
            {
               if (callback.IsNotNull()) callback(null);
               return;
            }
            // The hr subquery groups horaire by remplacement_id and adds, per schedule, both
            // adjustments minus pause plus the fin−debut span in hours. Example: debut 08:00, fin
            // 12:30, pause 0.5, no adjustments gives 4 + 30/60 − 0.5 = 4.0. The inner join to
            // remplacement drops calls whose remplacement_id matches no remplacement.
            var rowLoader = new RowLoader<AppelRemplacementRow>()
            {
                Sql = ", r.description, concat(p.nom, ' ',p.prenom), i.nom,hr.debut, hr.fin,hr.heures FROM " + TableName + " left outer join appel_raison r on r.id = t.appel_raison_id "
                + " inner join personne p on p.id = t.personne_id "
                + " inner join remplacement re on re.id = t.remplacement_id "
                + " left outer join installation i "
                + " on i.id = re.installation_id "
    			+ " left outer join (select remplacement_id, MAX(start_time) fin, MIN(start_time) debut "
                + " , sum(coalesce(ajustement,0) + coalesce(ajustement_employe,0) - coalesce(pause,0) + coalesce(hour(timediff(time(fin), time(debut))) + (minute(timediff(time(fin), time(debut))) / 60),0)) heures from horaire where remplacement_id is not null group by remplacement_id) hr on hr.remplacement_id = t.remplacement_id "
                + " WHERE 1 = 1 " +  (remplacement.IsDefined() ? " and t.remplacement_id = " + remplacement.ToSql() : "") + (!showAccepter ? " and t.statut <> 0 " : ""),
                Selector = LoadCalcRemplacement
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Same columns as LoadRemplacementAsync, but the filter depends on whether date falls on
        /// today's date.
        /// </summary>
        public static void LoadRemplacementDateAsync(Int32 remplacement, DateTime date, Action<List<AppelRemplacementRow>> callback)
        {
            // With a defined remplacement and today's date, rows are filtered by the calendar day
            // of t.date only, not by remplacement; on another date they are filtered by
            // remplacement_id; with no defined remplacement there is no filter. No statut filter
            // is applied here.
            var rowLoader = new RowLoader<AppelRemplacementRow>()
            {
                Sql = ", r.description, concat(p.nom, ' ',p.prenom), i.nom,hr.debut, hr.fin,hr.heures FROM " + TableName + " left outer join appel_raison r on r.id = t.appel_raison_id "
                + " inner join personne p on p.id = t.personne_id "
                + " inner join remplacement re on re.id = t.remplacement_id "
                + " left outer join installation i "
                + " on i.id = re.installation_id "
				+ " left outer join (select remplacement_id, MAX(start_time) fin, MIN(start_time) debut "
                + " , sum(coalesce(ajustement,0) + coalesce(ajustement_employe,0) - coalesce(pause,0) + coalesce(hour(timediff(time(fin), time(debut))) + (minute(timediff(time(fin), time(debut))) / 60),0)) heures from horaire where remplacement_id is not null group by remplacement_id) hr on hr.remplacement_id = t.remplacement_id "
                + " WHERE 1 = 1 " +  (remplacement.IsDefined() && (date.Date == DateTime.Now.Date) ? " and date(t.`date`) = " + DateTime.Now.Date.ToSql() : "") + (remplacement.IsDefined() && (date.Date != DateTime.Now.Date) ? " and t.remplacement_id = " + remplacement.ToSql() : ""),
                Selector = LoadCalcRemplacement
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Same columns as the remplacement loaders, filtered by the person's bc_id, optionally by
        /// personne and by statut as in the other overloads.
        /// </summary>
        public static void LoadRemplacementAsync(Int32 bc, string personne, bool showAccepter, Action<List<AppelRemplacementRow>> callback)
        {
            var rowLoader = new RowLoader<AppelRemplacementRow>()
            {
                Sql = ", r.description, concat(p.nom, ' ',p.prenom), i.nom,hr.debut, hr.fin,hr.heures FROM " + TableName + " left outer join appel_raison r on r.id = t.appel_raison_id "
                + " inner join personne p on p.id = t.personne_id "
                + " inner join remplacement re on re.id = t.remplacement_id "
                + " left outer join installation i "
                + " on i.id = re.installation_id "
    			+ " left outer join (select remplacement_id, MAX(start_time) fin, MIN(start_time) debut "
                + " , sum(coalesce(ajustement,0) + coalesce(ajustement_employe,0) - coalesce(pause,0) + coalesce(hour(timediff(time(fin), time(debut))) + (minute(timediff(time(fin), time(debut))) / 60),0)) heures from horaire where remplacement_id is not null group by remplacement_id) hr on hr.remplacement_id = t.remplacement_id "
                + " WHERE 1 = 1 and p.bc_id = " + bc.ToSql() +  (personne.IsDefined() ? " and t.personne_id = " + personne.ToSql() : "") + (!showAccepter ? " and t.statut <> 0 " : ""),
                Selector = LoadCalcRemplacement
            };
            LoadAsync(callback, rowLoader);
        }
        

        /// <summary>
        /// Reads the six columns the remplacement loaders add, from position 12 onward.
        /// </summary>
        private static void LoadCalcRemplacement(WebReader w, AppelRemplacementRow r)
        {
            r.DescRaison = w.GetString(12, "");
            r.PersonneNomPrenom = w.GetString(13, "");
            r.CPERemplacement = w.GetString(14, "");
            // DateTime.MinValue acts as the "no value" marker and is turned into null, for example
            // for calls with no schedule in the hr subquery.
            r.DebutRemplacementCalc = w.GetDateTime(15, DateTime.MinValue);
            if (r.DebutRemplacementCalc == DateTime.MinValue)
                r.DebutRemplacementCalc = null;
            r.FinRemplacementCalc = w.GetDateTime(16, DateTime.MinValue);
            if (r.FinRemplacementCalc == DateTime.MinValue)
                r.FinRemplacementCalc = null;
            // Hours are read as a decimal, with 0 as the fallback value.
            r.Heures = w.GetDecimal(17, 0);
        }

        /// <summary>
        /// Text for the numeric Statut; only 0 to 4 have a label.
        /// </summary>
        public string DescStatut
        {
            get
            {
                // A null Statut matches no case.
                switch (_current.Statut)
                {
                    case 0:
                        return SyvoRio.ApplicationStrings.Accepter;
                    case 1:
                        return SyvoRio.ApplicationStrings.Refuser;
                    case 2:
                        return SyvoRio.ApplicationStrings.Nonrejoint;
                    case 3:
                        return SyvoRio.ApplicationStrings.Affectation;
                    case 4:
                        return SyvoRio.ApplicationStrings.Desistement;
                }
                // Any unlisted value, or null, gives an empty string.
                return "";
            }
        }

        /// <summary>
        /// The display-only properties below are filled by the selectors, never mark the row dirty
        /// and are not part of any INSERT or UPDATE. They are stored in the record, so CancelEdit
        /// reverts them too.
        /// </summary>
        public String DescRaison
        {
            get { return _current.DescRaison; }
            set
            {
                if (_current.DescRaison == value)
                    return;
                _current.DescRaison = value;
                OnNotify("DescRaison");
            }
        }
        public String PersonneRemplNomPrenom
        {
            get { return _current.PersonneRemplNomPrenom; }
            set
            {
                if (_current.PersonneRemplNomPrenom == value)
                    return;
                _current.PersonneRemplNomPrenom = value;
                OnNotify("PersonneRemplNomPrenom");
            }
        }
        public String PersonneNomPrenom
        {
            get { return _current.PersonneNomPrenom; }
            set
            {
                if (_current.PersonneNomPrenom == value)
                    return;
                _current.PersonneNomPrenom = value;
                OnNotify("PersonneNomPrenom");
            }
        }
        public String CPERemplacement
        {
            get { return _current.CPERemplacement; }
            set
            {
                if (_current.CPERemplacement == value)
                    return;
                _current.CPERemplacement = value;
                OnNotify("CPERemplacement");
            }
        }
        public DateTime? DebutRemplacementCalc {
            get { return _current.DebutRemplacementCalc; }
            set
            {
                if (_current.DebutRemplacementCalc == value)
                    return;
                _current.DebutRemplacementCalc = value;
                OnNotify("DebutRemplacementCalc");
            }
        }
        public DateTime? FinRemplacementCalc
        {
            get { return _current.FinRemplacementCalc; }
            set
            {
                if (_current.FinRemplacementCalc == value)
                    return;
                _current.FinRemplacementCalc = value;
                OnNotify("FinRemplacementCalc");
            }
        }
        public decimal Heures
        {
            get { return _current.Heures; }
            set
            {
                if (_current.Heures == value)
                    return;
                _current.Heures = value;
                OnNotify("Heures");
            }
        }
        /// <summary>
        /// Holds the twelve table columns plus the display-only values; as a struct, each
        /// assignment between _current, _original and _backup makes an independent copy.
        /// </summary>
        private struct AppelRemplacementRecord
        {
            public Int32? AppelRaisonId;
            public DateTime? Date;
            public DateTime? DateRemplacement;
            public DateTime? DebutRemplacement;
            public DateTime? FinRemplacement;
            public Int32? HoraireId;
            public Int32 Id;
            public String Note;
            public String PersonneId;
            public String PersonneRemplId;
            public Int32? RemplacementId;
            public Int32? Statut;
            public string DescRaison;
            public string CPERemplacement;
            public string PersonneNomPrenom;
            public string PersonneRemplNomPrenom;
            public DateTime? DebutRemplacementCalc;
            public DateTime? FinRemplacementCalc;
            public decimal Heures;
        }
    }
}
