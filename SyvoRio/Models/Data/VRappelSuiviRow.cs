/*
 * Wraps one row of the v_rappel_suivi view as an editable, validated object and loads lists of
 * such rows asynchronously through WebCommand. The seven column values live in a private struct
 * held in _current. Property setters change that struct, mark the row dirty and recheck field
 * lengths. BeginEdit and CancelEdit snapshot and restore the whole struct. The generic LoadAsync
 * builds SQL from the default clause and table or from a RowLoader's Select and Sql. It reads the
 * columns by position and posts the finished list to the UI dispatcher. The three parameterised
 * loaders only assemble custom queries whose column order matches that positional read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SyvoRio.Helpers;
using SyvoRio.Models;
using System.Windows;


namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Implements IEditableObject so bound controls can open, commit or cancel an edit; error
    /// tracking, IsDirty and OnNotify are inherited members.
    /// </summary>
    public class VRappelSuiviRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Matches the seven columns in SelectClause and the seven struct fields, read at ordinals
        /// 0 to 6.
        /// </summary>
        public const int FieldCount = 7;
        /// <summary>
        /// The t prefix matches the alias carried by TableName, and this column order fixes the
        /// ordinals LoadAsync reads.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.compte,t.nom,t.sub_type,t.suivi_id,t.suivi_type,t.titre";
        /// <summary>
        /// Holds the view name plus its alias, so it can follow " FROM " directly; RealTableName
        /// holds the bare name.
        /// </summary>
        public static string TableName;

        public static string RealTableName;
        /// <summary>
        /// A struct, so assigning it to the object field _backup boxes a copy; later setter changes
        /// leave that snapshot untouched.
        /// </summary>
        private VRappelSuiviRecord _current;
        /// <summary>
        /// Non-null only while an edit is open; BeginEdit and CancelEdit use null to tell whether a
        /// snapshot exists.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was at BeginEdit, restored by CancelEdit.
        /// </summary>
        private bool _backupIsDirty;

        static VRappelSuiviRow()
        {
            TableName = "v_rappel_suivi t";
            RealTableName = "v_rappel_suivi";
        }

        /// <summary>
        /// Validate runs at construction so error state exists before any binding; with every
        /// string null, none of this class's checks fires.
        /// </summary>
        public VRappelSuiviRow()
        {
            Validate();
        }

        /// <summary>
        /// BcId is the only non-nullable column, which is why LoadAsync reads ordinal 0 without a
        /// null check.
        /// </summary>
        private struct VRappelSuiviRecord
        {
            public Int32 BcId;
            public Int64? Compte;
            public String Nom;
            public Int32? SubType;
            public String SuiviId;
            public Int32? SuiviType;
            public String Titre;
        }

        /// <summary>
        /// A second BeginEdit while a snapshot exists is ignored, so the state from the first call
        /// is kept until EndEdit or CancelEdit clears it.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and the earlier dirty flag. It then re-validates, because the
        /// current errors were computed for the discarded values, and notifies with an empty
        /// property name instead of per field.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            _current = (VRappelSuiviRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(System.Action callback)
        {

        }

        /// <summary>
        /// Commits by dropping the snapshot; the values stay in _current and IsDirty keeps what the
        /// setters set.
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
        /// Without a loader it queries the whole view; a loader can replace the column list and the
        /// FROM part, ask for DISTINCT and post-process each row.
        /// </summary>
        public static void LoadAsync(Action<List<VRappelSuiviRow>> callback, RowLoader<VRappelSuiviRow> rowLoader = null)
        {
            // Falls back to the default clause when there is no loader or its Select is exactly
            // the empty string.
            string selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replaces the uppercase keyword, so with Distinct "SELECT t.bc_id,..." becomes
            // "SELECT DISTINCT t.bc_id,..."; otherwise the replacement changes nothing.
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces " FROM " + TableName entirely, so it must supply its own
            // FROM; with no loader the text is "SELECT t.bc_id,...,t.titre FROM v_rappel_suivi t".
            var commandText = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // Dispatcher sync is turned off for the command; the list is instead posted to the UI
            // dispatcher explicitly once reading is done.
            var cmd = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                var list = new List<VRappelSuiviRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null: rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new VRappelSuiviRow();
                        row.RowState = SyvoRio.Models.Data.RowState.Inserted;

                        // Columns are read by ordinal, so any custom Select must yield seven
                        // columns in this order with these types. The custom loaders below put
                        // count(*) at ordinal 1, so the count lands in Compte.
                        row._current = new VRappelSuiviRecord()
                        {
                            BcId = (Int32)reader.GetInt32(0)
                                                , Compte = (Int64?)(reader.IsDbNull(1) ? null : (Int64?)reader.GetInt64(1))
                                                , Nom = (String)(reader.IsDbNull(2) ? null : reader.GetString(2))
                                                , SubType = (Int32?)(reader.IsDbNull(3) ? null : (Int32?)reader.GetInt32(3))
                                                , SuiviId = (String)(reader.IsDbNull(4) ? null : reader.GetString(4))
                                                , SuiviType = (Int32?)(reader.IsDbNull(5) ? null : (Int32?)reader.GetInt32(5))
                                                , Titre = (String)(reader.IsDbNull(6) ? null : reader.GetString(6))
                        };
                        // The selector runs after the positional mapping, so it can overwrite
                        // fields or read extra columns from the same reader.
                        if (selector != null)
                            selector(reader, row);
                        // Fields were assigned straight into the struct, bypassing the setter
                        // checks, so validation runs here. IsDirty is cleared last because any
                        // setter the selector called would have set it.
                        row.Validate();
                        row.IsDirty = false;
                        list.Add(row);
                    }
                }
                // The callback runs on the UI dispatcher and receives the list even when it is
                // empty.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(System.Action callback)
        {

        }

        /// <summary>
        /// Controle la validité de l'objet
        /// </summary>
        public override void Validate()
        {
            // Runs the base checks first, then the length checks. Math.Min(Int32.MaxValue, 255) is
            // always 255, so a 256-character Nom gets ContentToLong formatted with 255, while null
            // passes.
            base.Validate();

            if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 255))
                AddError("Nom", string.Format(ErrorResources.ContentToLong, 255));

            if (SuiviId != null && SuiviId.Length > Math.Min(Int32.MaxValue, 255))
                AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));

            if (Titre != null && Titre.Length > Math.Min(Int32.MaxValue, 255))
                AddError("Titre", string.Format(ErrorResources.ContentToLong, 255));
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public Int32 BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                // An equal value returns early with no dirty flag or notification; this numeric
                // field has no length check, only its errors are cleared.
                if (_current.BcId == value)
                    return;

                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }


        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public Int64? Compte
        {
            get
            {
                return _current.Compte;
            }
            set
            {
                if (_current.Compte == value)
                    return;

                var oldValue = _current.Compte;
                _current.Compte = value;
                IsDirty = true;
                ClearErrors("Compte");
                OnNotify("Compte");
            }
        }


        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Nom
        {
            get
            {
                return _current.Nom;
            }
            set
            {
                // Null and "" count as the same value: current null with value "" gives "" == ""
                // and returns, so switching between them never dirties the row.
                if ((_current.Nom ?? "") == (value ?? ""))
                    return;

                if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Nom;
                _current.Nom = value;
                IsDirty = true;
                // Clears the field's errors and then reapplies only the length check, so the error
                // list reflects the new value alone.
                ClearErrors("Nom");

                if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("Nom", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Nom");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public Int32? SubType
        {
            get
            {
                return _current.SubType;
            }
            set
            {
                if (_current.SubType == value)
                    return;

                var oldValue = _current.SubType;
                _current.SubType = value;
                IsDirty = true;
                ClearErrors("SubType");
                OnNotify("SubType");
            }
        }


        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string SuiviId
        {
            get
            {
                return _current.SuiviId;
            }
            set
            {
                // Same null-equals-empty comparison as Nom: null to "" is not treated as a change.
                if ((_current.SuiviId ?? "") == (value ?? ""))
                    return;

                if ((_current.SuiviId == "" ? null : _current.SuiviId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.SuiviId;
                _current.SuiviId = value;
                IsDirty = true;
                // Errors are rebuilt for this field only, with the same 255-character limit as
                // Validate.
                ClearErrors("SuiviId");

                if (SuiviId != null && SuiviId.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("SuiviId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public Int32? SuiviType
        {
            get
            {
                return _current.SuiviType;
            }
            set
            {
                if (_current.SuiviType == value)
                    return;

                var oldValue = _current.SuiviType;
                _current.SuiviType = value;
                IsDirty = true;
                ClearErrors("SuiviType");
                OnNotify("SuiviType");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Titre
        {
            get
            {
                return _current.Titre;
            }
            set
            {
                // Same null-equals-empty rule and 255-character check as Nom and SuiviId.
                if ((_current.Titre ?? "") == (value ?? ""))
                    return;

                if ((_current.Titre == "" ? null : _current.Titre) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Titre;
                _current.Titre = value;
                IsDirty = true;
                ClearErrors("Titre");

                if (Titre != null && Titre.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("Titre", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Titre");
            }
        }

        /// <summary>
        /// Counts reminder dates due today or earlier, grouped per suivi item, for one bc_id. The
        /// columns line up with the positional read: sdc.bc_id to BcId, count(*) to Compte, bc.nom
        /// to Nom, then sub_type, s.id as suivi_id, suivi_type and titre. A non-empty agente keeps
        /// only milieu_familial rows whose agente_ped_id or agente_conf_id equals it; an empty
        /// agente adds no filter.
        /// </summary>
        public static void LoadAsync(int bc_id, string agente, System.Action<List<VRappelSuiviRow>> callback)
        {
            var loader = new RowLoader<VRappelSuiviRow>()
            {
                Select = @"SELECT sdc.bc_id 
                                    , count(*) 
                                    , bc.nom, s.sub_type
                                    , s.id suivi_id, s.suivi_type, s.titre ",
                Sql = @" FROM suivi s 
                          INNER JOIN suivi_date sd ON s.id = sd.suivi_id 
                            inner join suivi_date_calc sdc on sd.id = sdc.id and sd.mf_id = sdc.mf_id 
                            INNER JOIN personne rsg ON sd.mf_id = rsg.mf_id AND rsg.personne_type_id = 2 AND rsg.statut = 208
                              INNER JOIN bureau_coord bc ON s.bc_id = bc.id 
                                INNER JOIN milieu_familial mf ON mf.id = sd.mf_id
                              INNER JOIN personne pp ON sd.personne_id = pp.id
                              LEFT OUTER JOIN personne p ON sd.personne_id = p.id AND p.id != '-1' AND p.statut = 208 AND p.usager IS NOT NULL AND TRIM(p.usager) != '' " +@"
                          WHERE s.suivi_type IN (199,202,203,210,211, 230) 
                            AND (s.suivi_type <> 199 or ((pp.remplacante = 1 and s.remplacante = 1) or (pp.assistante = 1 and s.assistante = 1) or (pp.personne_type_id = 2 and s.rsg = 1))) 
                            AND (s.suivi_type <> 199 or ( case when (pp.aec = 1 and s.aec = 1) or (pp.dec = 1 and s.dec = 1) or (pp.bac = 1 and s.bac = 1) or (pp.cer = 1 and s.cer = 1) then 0 else 1 end = 1)) 
                            AND (pp.personne_type_id not in (229) or s.suivi_type <> 202) 
                            and ( sdc.date_rappel <= current_date() and sdc.date_rappel is not null) 
                            and (sdc.mf_id = sd.mf_id)
                            and sdc.bc_id = " + bc_id.ToSql() + 
                                (agente != "" ? " and ( mf.agente_ped_id = " + agente.ToSql() + " or mf.agente_conf_id = " + agente.ToSql() + ")" : "") + @"
                                group by bc.id , bc.nom, s.id , s.titre, s.sub_type;
                "
                        
            };
            // Distinct is left off, so the generic loader keeps the SELECT keyword unchanged.
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// Builds the same query as the bc_id and agente overload. Only the date condition differs:
        /// the reminder date must share the current date's week() and year() as the database
        /// computes them, rather than being due on or before today.
        /// </summary>
        public static void LoadSemaineAsync(int bc_id, string agente, System.Action<List<VRappelSuiviRow>> callback)
        {
            var loader = new RowLoader<VRappelSuiviRow>()
            {
                Select = @"SELECT sdc.bc_id 
                                    , count(*) 
                                    , bc.nom, s.sub_type
                                    , s.id suivi_id, s.suivi_type, s.titre ",
                Sql = @" FROM suivi s 
                          INNER JOIN suivi_date sd ON s.id = sd.suivi_id 
                            inner join suivi_date_calc sdc on sd.id = sdc.id and sd.mf_id = sdc.mf_id 
                            INNER JOIN personne rsg ON sd.mf_id = rsg.mf_id AND rsg.personne_type_id = 2 AND rsg.statut = 208
                              INNER JOIN bureau_coord bc ON s.bc_id = bc.id 
                                INNER JOIN milieu_familial mf ON mf.id = sd.mf_id
                              INNER JOIN personne pp ON sd.personne_id = pp.id
                              LEFT OUTER JOIN personne p ON sd.personne_id = p.id AND p.id != '-1' AND p.statut = 208 AND p.usager IS NOT NULL AND TRIM(p.usager) != '' " + @"
                          WHERE s.suivi_type IN (199,202,203,210,211, 230) 
                            AND (s.suivi_type <> 199 or ((pp.remplacante = 1 and s.remplacante = 1) or (pp.assistante = 1 and s.assistante = 1) or (pp.personne_type_id = 2 and s.rsg = 1))) 
                            AND (s.suivi_type <> 199 or ( case when (pp.aec = 1 and s.aec = 1) or (pp.dec = 1 and s.dec = 1) or (pp.bac = 1 and s.bac = 1) or (pp.cer = 1 and s.cer = 1) then 0 else 1 end = 1)) 
                            AND (pp.personne_type_id not in (229) or s.suivi_type <> 202) 
                            and ( week(sdc.date_rappel) = week(current_date()) and year(sdc.date_rappel) = year(current_date())  and sdc.date_rappel is not null) 
                            and (sdc.mf_id = sd.mf_id)
                            and sdc.bc_id = " + bc_id.ToSql() + 
                                (agente != "" ? " and ( mf.agente_ped_id = " + agente.ToSql() + " or mf.agente_conf_id = " + agente.ToSql() + ")" : "") + @"
                                group by bc.id , bc.nom, s.id , s.titre, s.sub_type;
                "

            };
            // Same generic path; rows come back marked clean and validated.
            LoadAsync(callback, loader);
        }




        /// <summary>
        /// Builds per-city statistics for a single suivi_type. Constant columns fill the unused
        /// slots: IntToInt11(-1) goes to BcId, mf.ville to Nom, IntToInt11(0) to SubType and '' to
        /// SuiviId, with count(*) again in Compte. An installation of -1 skips the installation
        /// filter. A null debut or fin leaves that bound open, and both bounds are inclusive.
        /// </summary>
        public static void LoadStatAsync(int bc, DateTime? debut, DateTime? fin, int installation, System.Action<List<VRappelSuiviRow>> callback)
        {
            var loader = new RowLoader<VRappelSuiviRow>()
            {
                Select = @"SELECT IntToInt11(-1) 
                                    , count(*) 
                                    , mf.ville, IntToInt11(0)
                                    ,'', s.suivi_type, s.titre ",
                Sql = @" FROM syvorio_gestion.suivi s 
                          INNER JOIN syvorio_gestion.suivi_date sd ON s.id = sd.suivi_id 
                            inner join syvorio_gestion.suivi_date_calc sdc on sd.id = sdc.id and sd.mf_id = sdc.mf_id 
                            INNER JOIN syvorio_gestion.personne rsg ON sd.mf_id = rsg.mf_id AND rsg.personne_type_id = 2 AND rsg.statut = 208
                              INNER JOIN syvorio_gestion.bureau_coord bc ON s.bc_id = bc.id 
                                INNER JOIN syvorio_gestion.milieu_familial mf ON mf.id = sd.mf_id
                              INNER JOIN syvorio_gestion.personne pp ON sd.personne_id = pp.id
                              LEFT OUTER JOIN syvorio_gestion.personne p ON sd.personne_id = p.id AND p.id != '-1' AND p.statut = 208 AND p.usager IS NOT NULL AND TRIM(p.usager) != '' 
                              INNER JOIN installation I ON I.BC_GROUPE_ID = SDC.BC_ID " + @"
                          WHERE s.suivi_type = 199 
                            AND (((pp.remplacante = 1 and s.remplacante = 1) or (pp.assistante = 1 and s.assistante = 1) or (pp.personne_type_id = 2 and s.rsg = 1))) 
                            AND (( case when (pp.aec = 1 and s.aec = 1) or (pp.dec = 1 and s.dec = 1) or (pp.bac = 1 and s.bac = 1) or (pp.cer = 1 and s.cer = 1) then 0 else 1 end = 1)) 
                            and ( sdc.date_rappel is not null)
                            " + (installation != -1 ? " and i.id = " + installation.ToSql() : "") + @"
                            " + (debut != null ? " and sdc.date_rappel >= " + debut.ToSql() : "") + @"
                            " + (fin != null ? " and sdc.date_rappel <= " + fin.ToSql() : "") + @"
                            and (sdc.mf_id = sd.mf_id)
                            and i.bc_id = " + bc.ToSql() + @"
                            group by mf.ville, s.suivi_type, s.titre
                                
                                 ;
                "

            };
            // Results are grouped by city, type and title, so each row is one count for that
            // combination.
            LoadAsync(callback, loader);
        }



    }


}
