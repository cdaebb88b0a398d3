/*
 * Holds one row of per-installation person counts by status, read from v_presence_total_statut or
 * from a custom aggregate query, and exposes its fields for editable UI binding. All field values
 * live in one private struct. BeginEdit and CancelEdit snapshot and restore that struct so an edit
 * can be rolled back. LoadAsync builds the SQL text, runs it through WebCommand, builds rows from
 * the reader off the UI thread and hands the list to the callback on the dispatcher. The overload
 * taking bc and installation supplies its own FROM clause, and StatutCalc turns the numeric Statut
 * into a display label.
 */
namespace SyvoRio.Models.Data {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows;
    using SyvoRio.Helpers;
    using Telerik.Windows.Data;
    using System.ComponentModel.DataAnnotations;
    using System.Windows.Resources;

    /// <summary>
    /// Every property reads and writes the single _current struct, so replacing _current swaps all
    /// fields at once, which is what CancelEdit relies on.
    /// </summary>
    public class VPresenceTotalStatutRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the five columns in SelectClause; StatutDesc is not among them.
        /// </summary>
        public const int FieldCount=5;
        /// <summary>
        /// The reader in LoadAsync reads columns by position (0 bc_id, 1 compte, 2 installation, 3
        /// installation_id, 4 statut), so reordering this list breaks loading. The "t." prefixes
        /// require the source to be aliased t.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.compte,t.installation,t.installation_id,t.statut";
        /// <summary>
        /// Holds a boxed copy of _current while an edit is open; null means no edit is in progress.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit began, restored by CancelEdit.
        /// </summary>
        private bool _backupIsDirty;
        private VPresenceTotalStatutRecord _current;
        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit is ignored, so the snapshot stays
            // the one from the first call.
            if (_backup != null) return;
            // Assigning the struct boxes a copy, so later setter changes to _current do not reach
            // the snapshot.
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (VPresenceTotalStatutRecord)_backup;
            _backup = null;
            // Validate runs again because setters cleared and re-added errors for the edited
            // values, which may not match the restored ones. OnNotify("") then signals that every
            // property may have changed.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }
        public static string TableName;
        public static string RealTableName;
        static VPresenceTotalStatutRow()
        {
            // The trailing alias t is what the "t." prefixes in SelectClause refer to when no
            // custom Sql is given.
            TableName = "v_presence_total_statut t";
            RealTableName = "v_presence_total_statut";
        }
        /// <summary>
        /// A new row has default struct values; with Installation null, Validate adds no error.
        /// </summary>
        public VPresenceTotalStatutRow() { Validate(); }

        public void DeleteAsync(Action callback)
        {
        }

        public void EndEdit()
        {
            // Keeps the edited values and only drops the snapshot; IsDirty stays as the setters
            // left it.
            _backup = null;
        }
        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// The rowLoader can replace the column list, request DISTINCT, replace the FROM part, and
        /// post-process each row through its Selector.
        /// </summary>
        public static void LoadAsync(Action<List<VPresenceTotalStatutRow>> callback, RowLoader<VPresenceTotalStatutRow> rowLoader=null)
        {
            // An empty loader Select falls back to SelectClause.
            var select=rowLoader==null||rowLoader.Select==""?SelectClause:rowLoader.Select;
            // string.Replace changes every "SELECT" in the text, so a Distinct loader whose Select
            // holds a subselect gets DISTINCT there as well.
            select=select.Replace("SELECT", rowLoader!=null&&rowLoader.Distinct?"SELECT DISTINCT":"SELECT");
            // Without a loader the text is "SELECT
            // t.bc_id,t.compte,t.installation,t.installation_id,t.statut FROM
            // v_presence_total_statut t". A loader Sql must carry its own leading " from", as the
            // overload below does.
            var query = select+(rowLoader==null||string.IsNullOrEmpty(rowLoader.Sql)?" FROM " + TableName :rowLoader.Sql);
            // With dispatcher sync off, the result delegate runs off the UI thread, which is why
            // the list is marshalled back at the end.
            var cmd = new WebCommand { CommandText = query, IsSynchronizedWithDispatcher=false };
            cmd.ExecuteReader(delegate(WebResult<WebReader> result)
            {
                var list = new List<VPresenceTotalStatutRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Inserted marks the row as already present in the store, not as one to
                        // insert.
                        var row = new VPresenceTotalStatutRow(); row.RowState = RowState.Inserted;
                        // installation_id is read without a null check, so the query must not
                        // return NULL in column 3.
                        row._current = new VPresenceTotalStatutRecord {  BcId = reader.IsDbNull(0)?(int?)null:reader.GetInt32(0),  Compte = reader.IsDbNull(1)?(int?)null:reader.GetInt32(1),  Installation = reader.IsDbNull(2)?null:reader.GetString(2),  InstallationId = reader.GetInt32(3),  Statut = reader.IsDbNull(4)?(int?)null:reader.GetInt32(4) };
                        // The selector runs after the base fields are filled, so it can overwrite
                        // them or fill StatutDesc.
                        if(selector!=null)selector(reader, row);
                        row.Validate();
                        // Clearing IsDirty after the selector keeps values it sets through setters
                        // from marking a freshly loaded row as changed.
                        row.IsDirty = false; list.Add(row);
                    }
                }
                // The callback always runs on the UI thread, also with an empty list when no rows
                // match.
                Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
            }
            );
        }

        public void SaveAsync(Action callback)
        {
        }


        public override void Validate()
        {
            base.Validate();
                // Math.Min(int.MaxValue, 255) is 255, so a 256-character Installation gets a
                // ContentToLong error.
                if (Installation != null && Installation.Length > Math.Min(int.MaxValue, 255))
                    AddError("Installation", string.Format(ErrorResources.ContentToLong, 255));

        }

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                // Setting the same value returns early: no dirty flag, no error reset, no
                // notification.
                if (_current.BcId == value) return;
                var oldValue = _current.BcId;
                _current.BcId = value; IsDirty = true;
                ClearErrors("BcId");
                OnNotify( "BcId");

            }
        }

        [Display(AutoGenerateField = false)]
        public int? Compte
        {
            get { return _current.Compte; }
            set
            {
                if (_current.Compte == value) return;
                var oldValue = _current.Compte;
                _current.Compte = value; IsDirty = true;
                ClearErrors("Compte");
                OnNotify( "Compte");

            }
        }

        [Display(AutoGenerateField = false)]
        public string Installation
        {
            get { return _current.Installation; }
            set
            {
                // Null and "" count as equal: if the current value is null and "" is assigned,
                // both sides become "" and the setter returns without marking the row dirty.
                if ((_current.Installation ?? "") == (value ?? "")) return;
                if ((_current.Installation == "" ? null : _current.Installation) == (value == "" ? null : value)) return;
                var oldValue = _current.Installation;
                _current.Installation = value; IsDirty = true;
                ClearErrors("Installation");
                // ClearErrors runs first, so a stale too-long error disappears once the text is
                // shortened to 255 or fewer characters.
                if (Installation != null && Installation.Length > Math.Min(int.MaxValue, 255))
                    AddError("Installation", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify( "Installation");

            }
        }

        [Display(AutoGenerateField = false)]
        public int InstallationId
        {
            get { return _current.InstallationId; }
            set
            {
                if (_current.InstallationId == value) return;
                var oldValue = _current.InstallationId;
                _current.InstallationId = value; IsDirty = true;
                ClearErrors("InstallationId");
                OnNotify( "InstallationId");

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
                _current.Statut = value; IsDirty = true;
                ClearErrors("Statut");
                OnNotify( "Statut");

            }
        }
        /// <summary>
        /// A value type, so assigning it to _backup copies it. StatutDesc has no column in
        /// SelectClause and is set only by a selector or its setter.
        /// </summary>
        private struct VPresenceTotalStatutRecord
        {
           public int? BcId; 
           public int? Compte; 
           public string Installation; 
           public int InstallationId; 
           public int? Statut; 
           public string StatutDesc; 
        }

        /// <summary>
        /// Loads today's counts for one bc. The four-part UNION ALL is wrapped in a derived table
        /// aliased t, so the default SelectClause columns resolve against it. With installation -1
        /// the test "-1 = -1" is true and no installation filter applies; any other value keeps
        /// only that installation id, and only when its statut is 208. Both ints are formatted
        /// straight into the SQL text.
        /// </summary>
        public static void LoadAsync(int bc, int installation,Action<List<VPresenceTotalStatutRow>> callback)
        {
            // Each branch yields bc_id, installation_id, installation, a constant statut and a
            // distinct count, grouped by bc and installation. Names come from the first branch, so
            // later aliases such as `2` are irrelevant, only column position. Statut 1 counts open
            // presence_histo entries started today; 3 counts people whose entries today are all
            // closed; 2 counts statut-2 entries whose horairecode is absent or not 'C'; 0 counts
            // people with no entry today, or code 'C', whose contract detail flags today,
            // DAYOFWEEK mapping 1 to dimanche through 7 to samedi.
            var rowLoader = new RowLoader<VPresenceTotalStatutRow>
            {
                Sql=string.Format(@" from ( 
                                select 
                                    `h`.`bc_id` AS `bc_id`,
                                    `i`.`id` AS `installation_id`,
                                    `i`.`Nom` AS `installation`,
                                    inttoint11(1) AS  statut,
                                    inttoint11(count(distinct h.personne_id)) AS `compte`
                                from
                                    ((`presence_histo` `h`
                                    join `personne` `e` ON (((`e`.`id` = convert( `h`.`personne_id` using utf8))
                                        and (`e`.`personne_type_id` = -(1)))))
                                    join `installation` `i` ON ((`i`.`id` = `e`.`installation_id`)))
                                where
                                    (`h`.`statut` <> 2) and h.bc_id = {0}
                                    and ( {1} = -1 or i.id = {1} and i.statut = 208)
                                    and `e`.statut = 208
                                        and isnull(`h`.`end_time`)
                                        and `h`.`start_time` >= curdate() and h.start_time < date_add(curDate(), interval 1 day)
                                group by `h`.`bc_id` , `i`.`id` , `i`.`Nom` 
                                union all select                                
                                    `h`.`bc_id` AS `bc_id`,
                                    `i`.`id` AS `installation_id`,
                                    `i`.`Nom` AS `installation`,
                                    inttoint11(3) AS  statut,
                                    inttoint11(count(distinct h.personne_id)) AS `compte`
                                from
                                    ((`presence_histo` `h`
                                    join `personne` `e` ON (((`e`.`id` = convert( `h`.`personne_id` using utf8))
                                        and (`e`.`personne_type_id` = -(1)))))
                                    join `installation` `i` ON ((`i`.`id` = `e`.`installation_id`)))
                                where
                                    (`h`.`statut` <> 2) and h.bc_id = {0}
                                    and ( {1} = -1 or i.id = {1} and i.statut = 208)
                                        and `h`.`end_time` is not null
                                        and `e`.statut = 208
                                        and not exists ( select 1 from presence_histo hh
                                            where hh.personne_id = h.personne_id
                                            and `hh`.`start_time` >= curdate() and hh.start_time < date_add(curDate(), interval 1 day)
                                            and hh.end_time is null)

                                        and `h`.`start_time` >= curdate() and h.start_time < date_add(curDate(), interval 1 day)
                                group by `h`.`bc_id` , `i`.`id` , `i`.`Nom` 

                                union all select 
                                    `h`.`bc_id` AS `bc_id`,
                                    `i`.`id` AS `installation_id`,
                                    `i`.`Nom` AS `installation`,
                                    inttoint11(2) AS `2`,
                                    inttoint11(count(distinct h.personne_id)) AS `compte`
                                from
                                    ((`presence_histo` `h`
                                    join `personne` `e` ON (((`e`.`id` = convert( `h`.`personne_id` using utf8))
                                        and (`e`.`personne_type_id` = -(1)))))
                                    join `installation` `i` ON ((`i`.`id` = `e`.`installation_id`)))
                                    LEFT OUTER JOIN horairecode hc ON hc.id = h.horairecode_id
                                where
                                    (`h`.`statut` = 2) and h.bc_id = {0} AND (hc.code IS NULL OR hc.code != 'C')
                                    and ( {1} = -1 or i.id = {1} and i.statut = 208)
                                    and `e`.statut = 208
                                and `h`.`start_time` >= curdate() and h.start_time < date_add(curDate(), interval 1 day)

                                group by `h`.`bc_id` , `i`.`id` , `i`.`Nom` 
                                union all select 
                                    `e`.`bc_id` AS `bc_id`,
                                    `i`.`id` AS `installation_id`,
                                    `i`.`Nom` AS `installation`,
                                    inttoint11(0) AS `0`,
                                    inttoint11(count(distinct e.id)) AS `compte`
                                from
                                    `personne` `e`
                                    join `installation` `i` ON `i`.`id` = `e`.`installation_id`
                                    left join `presence_histo` `h` ON `h`.`bc_id` = `e`.`bc_id`
                                        and `h`.`personne_id` = `e`.`id`
                                        and `h`.`start_time` >= curdate() and h.start_time < date_add(curDate(), interval 1 day)
                                    LEFT OUTER JOIN horairecode hc ON hc.id = h.horairecode_id
                                where
                                    ((`e`.`personne_type_id` = -(1))
                                        and `e`.bc_id = {0}
                                        and isnull(`h`.`id`) OR hc.code = 'C') 
                                    and `e`.statut = 208
                                    and ( {1} = -1 or i.id = {1} and i.statut = 208)
                                    AND `e`.`id` IN (
                                    SELECT p.id
                                    FROM personne p
                                    INNER JOIN contrat c ON c.personne_id = p.id

		                                join
                                                    (select 
                                                        contrat_id, max(semaine) semaine
                                                    from contrat_detail
                                                    where bc_id = {0}
                                                    group by contrat_id) m ON m.contrat_id = c.id
                                                    
                                                    left outer join contrat_detail cd ON cd.contrat_id = c.id and cd.bc_id = {0}
                                                        and cd.semaine = getsemaine(c.date_debut, CURRENT_DATE, greatest(m.semaine,c.periodicite))    

                                    WHERE p.bc_id = {0} AND p.personne_type_id = -1 AND curdate() >= c.date_debut AND ( curdate() <= c.date_fin OR c.date_fin IS NULL) 
                                    AND (P.DATE_EMBAUCHE IS NULL OR DATE(P.DATE_EMBAUCHE) <= CURRENT_DATE) AND (P.DATE_DEPART IS NULL OR DATE(P.DATE_DEPART) >= CURRENT_DATE) 

                                    AND 
                                    (CASE DAYOFWEEK(curdate())
	                                    WHEN 1 THEN cd.dimanche 
	                                    WHEN 2 THEN cd.lundi
	                                    WHEN 3 THEN cd.mardi
	                                    WHEN 4 THEN cd.mercredi
	                                    WHEN 5 THEN cd.jeudi
	                                    WHEN 6 THEN cd.vendredi
	                                    WHEN 7 THEN cd.samedi											
                                    END) = 1) 
                                group by `e`.`bc_id` , `i`.`id` , `i`.`Nom`) t ", bc, installation)
            };
            // The loader leaves column selection to SelectClause and only supplies the FROM part.
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// A non-empty StatutDesc always wins. Otherwise Statut 0 to 3 maps to a label, matching
        /// the constants produced by the bc and installation query, e.g. 3 gives
        /// ApplicationStrings.Depart.
        /// </summary>
        public string StatutCalc
        {
            get
            {
                if (StatutDesc == null || StatutDesc == "")
                    switch (Statut)
                    {
                        case 0: return ApplicationStrings.Attente;
                        case 1: return ApplicationStrings.Present;
                        case 2: return ApplicationStrings.AbsentJournee;
                        case 3: return ApplicationStrings.Depart;
                    }
                else
                    return StatutDesc;
                // Reached when Statut is null or outside 0 to 3, since a null int? matches no
                // case.
                return "";
            }
        }


        public string StatutDesc
        {
            get { return _current.StatutDesc; }
            set
            {
                // This setter neither sets IsDirty nor validates, so changing the display text
                // does not make the row count as edited.
                if (_current.StatutDesc == value) return;
                _current.StatutDesc = value; 
                OnNotify( "StatutDesc");

            }
        }
    }
}
