/*
 * Maps rows of the covid_questionnaire_alerte table to an editable, validating object whose values
 * live in a private struct. Loading builds a SELECT over twelve columns plus optional extra SQL,
 * reads each result row into a fresh record, validates it and records it as the persisted
 * snapshot. Saving sends an INSERT for detached rows or an UPDATE keyed on the snapshot's id, then
 * treats the current values as persisted. Three copies of the record are shared across calls:
 * _current holds the live values, _original holds the last persisted ones, and _backup holds a
 * copy for CancelEdit between BeginEdit and EndEdit. IsProcessing keeps a second Save or Delete
 * from starting while one is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using SyvoRio;
using SyvoRio.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
    public class CovidQuestionnaireAlerteRow: Row , System.ComponentModel.IEditableObject
    {
    
        /// <summary>
        /// Number of columns in SelectClause; columns appended after them start at this index, so
        /// the joined loader reads its name and type at 12 and 13.
        /// </summary>
        public const int FieldCount = 12;
        
        /************************************************/
        public const string SelectClause = @"SELECT t.alerte_courriel,t.bc_id,t.dimanche,t.form_guid,t.id,t.jeudi,t.lundi,t.mardi,t.mercredi,t.personne_id,t.samedi,t.vendredi";
        
        /// <summary>
        /// Being a struct, every assignment of this record copies it, which lets _original and
        /// _backup hold independent snapshots of _current.
        /// </summary>
        private struct CovidQuestionnaireAlerteRecord
        {
            /// <summary>
            /// NomPrenom and Type are not part of SelectClause, INSERT or UPDATE; they are filled
            /// only by a loader's selector and are never written back.
            /// </summary>
            public string NomPrenom;
            public string Type;
            public bool AlerteCourriel;
            public int BcId;
            public int Dimanche;
            public string FormGuid;
            public int Id;
            public int Jeudi;
            public int Lundi;
            public int Mardi;
            public int Mercredi;
            public string PersonneId;
            public int Samedi;
            public int Vendredi;
        }
        
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private CovidQuestionnaireAlerteRecord _current;
        /// <summary>
        /// Last values known to be in the database; its Id is the WHERE key of the UPDATE, so
        /// changing Id and saving moves the row rather than touching a new one.
        /// </summary>
        private CovidQuestionnaireAlerteRecord _original;

        /// <summary>
        /// The alias t matches the column prefixes in SelectClause; RealTableName has no alias for
        /// INSERT, UPDATE and DELETE.
        /// </summary>
        public  static string TableName = "covid_questionnaire_alerte t";
        public  static string RealTableName = "covid_questionnaire_alerte";

        /// <summary>
        /// The Sql text begins with a comma because it is appended right after SelectClause's
        /// column list, adding a name column and a type label before its own FROM. With
        /// filterPersonType = 2 the join gains " AND p.personne_type_id = 2"; with null every
        /// person type is kept. The CASE maps type -1 to 'Enfant', 2 to 'Employé' and all others to
        /// 'Autre'.
        /// </summary>
        public static void LoadAsync(int bcId, int? filterPersonType, Action<List<CovidQuestionnaireAlerteRow>> callback)
        {
            var rowLoader = new RowLoader<CovidQuestionnaireAlerteRow>
            {
                Selector = LoadInfo,
                Sql = ", CONCAT(COALESCE(p.nom, ''), ' ', COALESCE(p.prenom, '')), "
                + "CASE WHEN p.personne_type_id = -1 THEN 'Enfant' WHEN p.personne_type_id = 2 THEN 'Employé' ELSE 'Autre' END "
                    + " FROM " + TableName
                    + " JOIN personne p on t.personne_id = p.id and p.bc_id = " + bcId.ToSql()
                    + (filterPersonType.HasValue ? " AND p.personne_type_id = " + filterPersonType.Value.ToSql() : "")
                    + " WHERE t.bc_id = " + bcId.ToSql()
            };

            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Reads the two columns added by the join, at indexes FieldCount and FieldCount + 1, into
        /// the display-only properties.
        /// </summary>
        private static void LoadInfo(WebReader w, CovidQuestionnaireAlerteRow r)
        {
            r.NomPrenom = w.GetString(FieldCount, "");
            r.Type = w.GetString(FieldCount + 1, "");
        }
        
        
        public string NomPrenom
        {
            get { return _current.NomPrenom; }
            set
            {
                // Unlike the persisted fields, this setter leaves IsDirty unchanged and does no
                // validation.
                if (_current.NomPrenom == value) return;
                _current.NomPrenom = value;
                OnNotify("NomPrenom");
            }
        }
        
        public string Type
        {
            get { return _current.Type; }
            set
            {
                if (_current.Type == value) return;
                _current.Type = value;
                OnNotify("Type");
            }
        }
        /************************************************/


        public CovidQuestionnaireAlerteRow()
        {
            // A new row has a null PersonneId, so it starts with the mandatory-field error on
            // PersonneId.
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit always returns to the
            // state before the outermost edit.
            if (_backup != null) return;
            _backup = _current;
            // The dirty flag is saved too, so cancelling edits on a clean row leaves it clean.
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            // Unboxing restores every field, including the display-only name and type.
            _current = (CovidQuestionnaireAlerteRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Setters may have cleared or added errors during the edit, so the rules are rerun
            // against the restored values.
            Validate();
            // A single notification with an empty name follows, rather than one per restored
            // field.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A pending Save or Delete makes this a silent no-op; the callback is not called.
            if (IsProcessing) return;
            IsProcessing = true;
            // Deletes by the current Id, not by _original.Id as UPDATE does.
            var cmd = new WebCommand {CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()};
            cmd.ExecuteNonQuery(result =>
            {
                // On failure the processing flag is cleared before rethrowing so the row can be
                // retried, and RowState and IsDirty stay as they were.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted; 
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public void EndEdit()
        {
            // Keeps the edited values and drops the snapshot; IsDirty stays as the setters left
            // it.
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
        /// With no loader the command is SelectClause + " FROM covid_questionnaire_alerte t". A
        /// loader's Sql, when not empty, replaces the whole FROM part, so it must bring its own
        /// FROM, joins and WHERE.
        /// </summary>
        public static void LoadAsync(Action<List<CovidQuestionnaireAlerteRow>> callback, RowLoader<CovidQuestionnaireAlerteRow> rowLoader = null)
        {
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace acts on every occurrence of "SELECT" in the text, not only the leading one.
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var commandText = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // The reply is handled off the dispatcher, which is why the callback is posted back to
            // it once the list is built.
            var cmd = new WebCommand {CommandText = commandText, IsSynchronizedWithDispatcher = false};
            cmd.ExecuteReader(result =>
            {
                var list = new List<CovidQuestionnaireAlerteRow>();
                using (var r = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
                        // The record is assigned directly, bypassing setters, so no notifications
                        // or per-field errors arise while reading. Column indexes must follow
                        // SelectClause order; only form_guid is checked for NULL.
                        var row = new CovidQuestionnaireAlerteRow
                        {
                            RowState = RowState.Inserted,
                            _current =
                                    new CovidQuestionnaireAlerteRecord
                                    {
                                        AlerteCourriel = r.GetBoolean(0),
                                        BcId = r.GetInt32(1),
                                        Dimanche = r.GetInt32(2),
                                        FormGuid = r.IsDbNull(3) ? null : r.GetString(3),
                                        Id = r.GetInt32(4),
                                        Jeudi = r.GetInt32(5),
                                        Lundi = r.GetInt32(6),
                                        Mardi = r.GetInt32(7),
                                        Mercredi = r.GetInt32(8),
                                        PersonneId = r.GetString(9),
                                        Samedi = r.GetInt32(10),
                                        Vendredi = r.GetInt32(11),
                                    }
                        };

                        // The selector runs before validation so it can fill extra properties from
                        // the same reader row.
                        if (selector != null) selector(r, row);
                        row.Validate();
                        // Loaded rows count as unchanged, so an immediate SaveAsync sends nothing.
                        row.IsDirty = false;
                        // Snapshot that supplies the UPDATE key for this row.
                        row._original = row._current;
                        list.Add(row);
                    }
                }

                // Runs on the dispatcher; an empty result still calls back with an empty list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;
            
            // A clean row sends no command, but the callback still runs.
            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }
            
            // Rows marked deleted are never written again; the callback still runs.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            
            IsProcessing = true;
            
            var cmd = new WebCommand();
            
            // Only a Detached row is inserted; every other state, including Inserted rows from a
            // load or earlier save, is updated.
            if (RowState == RowState.Detached)
            {
                // The id column is sent with the current Id, and LAST_INSERT_ID() is read back as
                // the row's Id.
                cmd.CommandText = "INSERT INTO " + RealTableName + @" (`alerte_courriel`,`bc_id`,`dimanche`,`form_guid`,`id`,`jeudi`,`lundi`,`mardi`,`mercredi`,`personne_id`,`samedi`,`vendredi`) VALUES ("
                     + _current.AlerteCourriel.ToSql() + ","
                     + _current.BcId.ToSql() + ","
                     + _current.Dimanche.ToSql() + ","
                     + _current.FormGuid.ToSql() + ","
                     + _current.Id.ToSql() + ","
                     + _current.Jeudi.ToSql() + ","
                     + _current.Lundi.ToSql() + ","
                     + _current.Mardi.ToSql() + ","
                     + _current.Mercredi.ToSql() + ","
                     + _current.PersonneId.ToSql() + ","
                     + _current.Samedi.ToSql() + ","
                     + _current.Vendredi.ToSql() 
                     + ");SELECT LAST_INSERT_ID();";
                     
                cmd.ExecuteScalar(result =>
                {
                    // The returned id is written to the record directly, without going through the
                    // Id setter, so no notification is raised.
                    try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // Every column, id included, is rewritten; the row is found by _original.Id.
                // Example: a row loaded with Id 7 then set to 9 sends "`id`=9 ... WHERE `id` = 7".
                cmd.CommandText = "UPDATE " + RealTableName + " SET `alerte_courriel`=" + _current.AlerteCourriel.ToSql()
                     + ",`bc_id`=" + _current.BcId.ToSql()
                     + ",`dimanche`=" + _current.Dimanche.ToSql()
                     + ",`form_guid`=" + _current.FormGuid.ToSql()
                     + ",`id`=" + _current.Id.ToSql()
                     + ",`jeudi`=" + _current.Jeudi.ToSql()
                     + ",`lundi`=" + _current.Lundi.ToSql()
                     + ",`mardi`=" + _current.Mardi.ToSql()
                     + ",`mercredi`=" + _current.Mercredi.ToSql()
                     + ",`personne_id`=" + _current.PersonneId.ToSql()
                     + ",`samedi`=" + _current.Samedi.ToSql()
                     + ",`vendredi`=" + _current.Vendredi.ToSql()
                     + " WHERE `id` = " + _original.Id.ToSql();
                    
                // Copy of the values actually sent, so _original matches the database even if
                // _current changes before the reply arrives.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    // After the first successful save the row is treated as existing, so later
                    // saves send UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Same rules as the FormGuid and PersonneId setters: FormGuid at most 255 characters,
        /// PersonneId required and at most 255 characters. Math.Min(int.MaxValue, 255) is simply
        /// 255.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (FormGuid != null && FormGuid.Length > Math.Min(int.MaxValue, 255))
                AddError("FormGuid", string.Format(ErrorResources.ContentToLong, 255));
            
            // A value of only spaces, such as "  ", fails the mandatory rule.
            if (String.IsNullOrWhiteSpace(PersonneId))
                AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            
        }
        
        /***********************************/
        [Display(AutoGenerateField = false)]
        public bool AlerteCourriel
        {
            get { return _current.AlerteCourriel; }
            set 
            {
                // Assigning the same value returns early, so it neither dirties the row nor
                // notifies.
                if (_current.AlerteCourriel == value) return;
                bool currentValue = _current.AlerteCourriel;
                _current.AlerteCourriel = value;
                IsDirty = true;
                // Errors are cleared and none are re-added, since integer and boolean fields have
                // no rules here.
                ClearErrors("AlerteCourriel");
                OnNotify("AlerteCourriel");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int BcId
        {
            get { return _current.BcId; }
            set 
            {
                if (_current.BcId == value) return;
                int currentValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Dimanche
        {
            get { return _current.Dimanche; }
            set 
            {
                if (_current.Dimanche == value) return;
                int currentValue = _current.Dimanche;
                _current.Dimanche = value;
                IsDirty = true;
                ClearErrors("Dimanche");
                OnNotify("Dimanche");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public string FormGuid
        {
            get { return _current.FormGuid; }
            set 
            {
                // null and "" count as equal, so setting "" on a null FormGuid is no change and
                // does not dirty the row.
                if ((_current.FormGuid ?? "") == (value ?? "")) return;
                if ((_current.FormGuid == "" ? null : _current.FormGuid) == (value == "" ? null : value)) return;
                string currentValue = _current.FormGuid;
                _current.FormGuid = value;
                IsDirty = true;
                ClearErrors("FormGuid");
                // The length rule is reapplied at once, so an over-long value shows its error
                // before any Validate call.
                if (FormGuid != null && FormGuid.Length > Math.Min(int.MaxValue, 255))
                    AddError("FormGuid", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("FormGuid");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set 
            {
                // Changing Id dirties the row, but UPDATE still targets the row at _original.Id.
                if (_current.Id == value) return;
                int currentValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Jeudi
        {
            get { return _current.Jeudi; }
            set 
            {
                if (_current.Jeudi == value) return;
                int currentValue = _current.Jeudi;
                _current.Jeudi = value;
                IsDirty = true;
                ClearErrors("Jeudi");
                OnNotify("Jeudi");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Lundi
        {
            get { return _current.Lundi; }
            set 
            {
                if (_current.Lundi == value) return;
                int currentValue = _current.Lundi;
                _current.Lundi = value;
                IsDirty = true;
                ClearErrors("Lundi");
                OnNotify("Lundi");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Mardi
        {
            get { return _current.Mardi; }
            set 
            {
                if (_current.Mardi == value) return;
                int currentValue = _current.Mardi;
                _current.Mardi = value;
                IsDirty = true;
                ClearErrors("Mardi");
                OnNotify("Mardi");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Mercredi
        {
            get { return _current.Mercredi; }
            set 
            {
                if (_current.Mercredi == value) return;
                int currentValue = _current.Mercredi;
                _current.Mercredi = value;
                IsDirty = true;
                ClearErrors("Mercredi");
                OnNotify("Mercredi");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set 
            {
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
                string currentValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // Clearing then re-adding keeps the errors in step with the new value: null, "" or
                // blank gives the mandatory error, more than 255 characters the length error.
                if (String.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Samedi
        {
            get { return _current.Samedi; }
            set 
            {
                // Same pattern as the other day fields: no change means no dirty flag and no
                // notification.
                if (_current.Samedi == value) return;
                int currentValue = _current.Samedi;
                _current.Samedi = value;
                IsDirty = true;
                ClearErrors("Samedi");
                OnNotify("Samedi");
            }
        }
        /***********************************/
        [Display(AutoGenerateField = false)]
        public int Vendredi
        {
            get { return _current.Vendredi; }
            set 
            {
                // Last day field; like the others it is sent as-is by both INSERT and UPDATE.
                if (_current.Vendredi == value) return;
                int currentValue = _current.Vendredi;
                _current.Vendredi = value;
                IsDirty = true;
                ClearErrors("Vendredi");
                OnNotify("Vendredi");
            }
        }
        /***********************************/

    }
}
