/*
 * Represents one record of the statut table as an editable row that raises change notifications,
 * and moves it to and from the database through asynchronous WebCommand calls. The column values
 * live in a private value-type record. _current holds the edits, _original holds the last loaded
 * or saved state, and _backup holds a boxed copy taken at BeginEdit so CancelEdit can restore it.
 * LoadAsync builds a SELECT and reads each result row into a new row that is marked Inserted and
 * clean, then hands the list back through the dispatcher. SaveAsync picks INSERT for Detached rows
 * and UPDATE keyed on the original id otherwise, and DeleteAsync issues a DELETE. Property setters
 * mark the row dirty, refresh its errors and notify.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;
using System.ComponentModel;
using Telerik.Windows.Data;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data {
    /// <summary>
    /// Implementing IEditableObject lets an editor take a snapshot of the row with BeginEdit and
    /// roll it back with CancelEdit.
    /// </summary>
    public class StatutRow : Row, IEditableObject {
        /// <summary>
        /// Matches the 13 columns in SelectClause, the 13 record fields and the reader ordinals 0
        /// to 12 in LoadAsync, so all of these must change together.
        /// </summary>
        public const int FieldCount = 13;
        /// <summary>
        /// LoadAsync reads the columns by position, so this order fixes the ordinals:
        /// approbation_web is 0 and id is 10. A custom rowLoader.Select must keep the same order.
        /// </summary>
        public const string SelectClause = "SELECT t.approbation_web,t.bc_id,t.complete,t.defaut,t.demande,t.demande_employe,t.description,t.description_web,t.filtre_web,t.horaire,t.id,t.type,t.used";
        /// <summary>
        /// Carries the alias t that the SelectClause columns refer to. LoadAsync and the bc_id
        /// overload append it after FROM.
        /// </summary>
        public static String TableName = "statut t";
        /// <summary>
        /// Used without the alias for DELETE, INSERT and UPDATE.
        /// </summary>
        public static String RealTableName = "statut";
        public StatutRow() {
            // Computes the error state of a fresh row. Both strings start null, so only
            // base.Validate can add errors here.
            Validate();
        }

        /// <summary>
        /// Being a struct, an assignment copies every field, which keeps _original and the _backup
        /// snapshot independent of later edits to _current.
        /// </summary>
        private struct StatutRecord {
            public Nullable<int> ApprobationWeb;
            public Nullable<int> BcId;
            public Nullable<int> Complete;
            public Nullable<int> Defaut;
            public Nullable<int> Demande;
            public Boolean DemandeEmploye;
            public String Description;
            public String DescriptionWeb;
            public Nullable<bool> FiltreWeb;
            public Nullable<int> Horaire;
            public Int32 Id;
            public Nullable<int> Type;
            public Nullable<int> Used;
        }
        /// <summary>
        /// Null means no edit is in progress. BeginEdit and CancelEdit both use that as their flag.
        /// </summary>
        private Object _backup;
        /// <summary>
        /// IsDirty as it was at BeginEdit, so CancelEdit can restore the dirty state along with the
        /// values.
        /// </summary>
        private bool _backupIsDirty;
        private StatutRecord _current;
        /// <summary>
        /// Refreshed after a load or a successful save. UPDATE matches on _original.Id, so Id
        /// itself can be edited.
        /// </summary>
        private StatutRecord _original;

        public void BeginEdit() {
            // A nested BeginEdit is ignored, so the snapshot stays the one from the first call
            // until EndEdit or CancelEdit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        public void CancelEdit() {
            if (_backup == null)
                return;
            // Unboxing the snapshot restores every field at once.
            _current = (StatutRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are rebuilt for the restored values. The empty name passed to OnNotify refers
            // to no single property, so listeners can reread every field.
            Validate();
            OnNotify("");
        }
        public void DeleteAsync(Action callback) {
            // A busy row returns without invoking callback, so the caller gets no completion
            // signal.
            if (IsProcessing)
                return;
            IsProcessing = true;
            WebCommand command = new WebCommand {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery(result => {
                // If ReadResult throws, IsProcessing is reset before the rethrow so the row is not
                // left locked. RowState and IsDirty stay unchanged.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Once the row is marked Deleted, SaveAsync treats it as having nothing to save.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null)
                    callback();
            });
        }
        public void EndEdit() {
            // Only drops the snapshot. The edits stay in _current and IsDirty keeps its value.
            _backup = null;
        }
        protected override void OnBeginEdit() {
        }
        private void OnRowChanged() {
            if (RowChanged != null)
                RowChanged(this);
        }
        /// <summary>
        /// rowLoader is optional. Its Select replaces the column list, its Sql replaces the whole
        /// FROM tail, and Distinct adds DISTINCT.
        /// </summary>
        public static void LoadAsync(Action<List<StatutRow>> callback, RowLoader<StatutRow> rowLoader = null) {
            String selectClause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // string.Replace is case-sensitive and replaces every "SELECT". With Distinct true,
            // "SELECT t.approbation_web,..." becomes "SELECT DISTINCT t.approbation_web,...".
            selectClause = selectClause.Replace("SELECT", rowLoader!= null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A custom Sql must begin with its own FROM, as the bc_id overload does. A null or
            // empty Sql falls back to " FROM statut t".
            String sql = selectClause + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            // The result handler hands the list to the caller through
            // Deployment.Current.Dispatcher at the end rather than calling it directly.
            WebCommand command = new WebCommand {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false,
            };

            command.ExecuteReader(result => {
                // ReadResult is outside the try, so if it throws there is no reader to dispose and
                // callback is never called.
                var reader = result.ReadResult();
                var list = new List<StatutRow>();
                try {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        // Inserted marks a row that already exists in the database, so a later
                        // SaveAsync issues UPDATE rather than INSERT.
                        var row = new StatutRow { RowState = RowState.Inserted};
                        // DemandeEmploye and Id are read without an IsDbNull check because their
                        // record fields are not nullable.
                        row._current = new StatutRow.StatutRecord {
                            ApprobationWeb = reader.IsDbNull(0) ? null : (int?)reader.GetInt32(0),
                            BcId = reader.IsDbNull(1) ? null : (int?)reader.GetInt32(1),
                            Complete = reader.IsDbNull(2) ? null : (int?)reader.GetInt32(2),
                            Defaut = reader.IsDbNull(3) ? null : (int?)reader.GetInt32(3),
                            Demande = reader.IsDbNull(4) ? null : (int?)reader.GetInt32(4),
                            DemandeEmploye = reader.GetBoolean(5),
                            Description = reader.IsDbNull(6) ? null : reader.GetString(6),
                            DescriptionWeb = reader.IsDbNull(7) ? null : reader.GetString(7),
                            FiltreWeb = reader.IsDbNull(8) ? null : (bool?)reader.GetBoolean(8),
                            Horaire = reader.IsDbNull(9) ? null : (int?)reader.GetInt32(9),
                            Id = reader.GetInt32(10),
                            Type = reader.IsDbNull(11) ? null : (int?)reader.GetInt32(11),
                            Used = reader.IsDbNull(12) ? null : (int?)reader.GetInt32(12),
                        };
                        // The selector runs after the standard fields are filled. It can read
                        // extra columns from a custom Select or overwrite values before
                        // validation.
                        if (selector != null)
                            selector(reader, row);
                        row.Validate();
                        // Cleared after the selector, so property sets made inside it do not leave
                        // a freshly loaded row dirty.
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally {
                    // The finally disposes the reader even when a Get call throws. In that case
                    // the list is never delivered.
                    if (reader != null)
                        reader.Dispose();
                }
                // The callback runs on the dispatcher thread.
                Deployment.Current.Dispatcher.BeginInvoke(() => {
                    callback(list);
                });
            });
        }
        public void SaveAsync(Action callback) {
            // A save already in flight makes this call return silently, without invoking callback.
            if (IsProcessing)
                return;
            // A clean row completes at once, with no round trip.
            if (!IsDirty) {
                if (callback != null)
                    callback();
                return;
            }
            // A Deleted row is never written back, even when it is dirty.
            if (RowState == RowState.Deleted) {
                if (callback != null)
                    callback();
                return;
            }
            IsProcessing = true;
            WebCommand command = new WebCommand();
            if (RowState == RowState.Detached) {
                // The INSERT lists id too and then asks for LAST_INSERT_ID(). The scalar it
                // returns becomes the row's Id.
                command.CommandText = "INSERT INTO " + RealTableName + " (`approbation_web`,`bc_id`,`complete`,`defaut`,`demande`,`demande_employe`,`description`,`description_web`,`filtre_web`,`horaire`,`id`,`type`,`used`) VALUES (" + _current.ApprobationWeb.ToSql() + "," + _current.BcId.ToSql() + "," + _current.Complete.ToSql() + "," + _current.Defaut.ToSql() + "," + _current.Demande.ToSql() + "," + _current.DemandeEmploye.ToSql() + "," + _current.Description.ToSql() + "," + _current.DescriptionWeb.ToSql() + "," + _current.FiltreWeb.ToSql() + "," + _current.Horaire.ToSql() + "," + _current.Id.ToSql() + "," + _current.Type.ToSql() + "," + _current.Used.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result => {
                    // Going through the Id setter notifies listeners of the new key. IsDirty is
                    // cleared again a few lines later.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Copied after Id is set, so _original.Id holds the database key that a later
                    // UPDATE will match on.
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null)
                        callback();
                });
            }
            else {
                // Every column is written, including id, and the match is on _original.Id. For
                // example, a row loaded with Id 5 and then set to 7 sends SET id to 7 WHERE id is
                // 5.
                command.CommandText = "UPDATE " + RealTableName + " SET `approbation_web`=" + _current.ApprobationWeb.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`complete`=" + _current.Complete.ToSql() + ",`defaut`=" + _current.Defaut.ToSql() + ",`demande`=" + _current.Demande.ToSql() + ",`demande_employe`=" + _current.DemandeEmploye.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`description_web`=" + _current.DescriptionWeb.ToSql() + ",`filtre_web`=" + _current.FiltreWeb.ToSql() + ",`horaire`=" + _current.Horaire.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`type`=" + _current.Type.ToSql() + ",`used`=" + _current.Used.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // _original receives the values actually sent, not edits made while waiting.
                // IsDirty is still cleared afterwards.
                var saved = _current;
                command.ExecuteNonQuery(result => {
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
        /// Runs the base checks, then the length rules. Math.Min(Int32.MaxValue, 60) is 60, so a
        /// 61-character Description gets a ContentToLong error and a 60-character one does not.
        /// </summary>
        public override void Validate() {
            base.Validate();
            if (Description != null) {
                if (Description.Length > Math.Min(Int32.MaxValue, 60))
                    AddError("Description", string.Format(ErrorResources.ContentToLong, 60));
            }
            if (DescriptionWeb != null) {
                if (DescriptionWeb.Length > Math.Min(Int32.MaxValue, 60))
                    AddError("DescriptionWeb", string.Format(ErrorResources.ContentToLong, 60));
            }
        }
        /// <summary>
        /// With AutoGenerateField set to false, data-aware controls that generate fields from
        /// DataAnnotations skip this property.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Nullable<int> ApprobationWeb {
            get { return _current.ApprobationWeb; }
            set {
                // Nullable equality treats null == null as true, so setting null again changes
                // nothing and does not mark the row dirty.
                if (_current.ApprobationWeb == value)
                    return;
                var old = _current.ApprobationWeb;
                _current.ApprobationWeb = value;
                IsDirty = true;
                // Only this property's errors are cleared, and no rule is re-checked because
                // integer fields have none.
                ClearErrors("ApprobationWeb");
                OnNotify("ApprobationWeb");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> BcId {
            get { return _current.BcId; }
            set {
                if (_current.BcId == value)
                    return;
                var old = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> Complete {
            get { return _current.Complete; }
            set {
                if (_current.Complete == value)
                    return;
                var old = _current.Complete;
                _current.Complete = value;
                IsDirty = true;
                ClearErrors("Complete");
                OnNotify("Complete");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> Defaut {
            get { return _current.Defaut; }
            set {
                if (_current.Defaut == value)
                    return;
                var old = _current.Defaut;
                _current.Defaut = value;
                IsDirty = true;
                ClearErrors("Defaut");
                OnNotify("Defaut");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> Demande {
            get { return _current.Demande; }
            set {
                if (_current.Demande == value)
                    return;
                var old = _current.Demande;
                _current.Demande = value;
                IsDirty = true;
                ClearErrors("Demande");
                OnNotify("Demande");
            }
        }
        [Display(AutoGenerateField = false)]
        public Boolean DemandeEmploye {
            get { return _current.DemandeEmploye; }
            set {
                if (_current.DemandeEmploye == value)
                    return;
                var old = _current.DemandeEmploye;
                _current.DemandeEmploye = value;
                IsDirty = true;
                ClearErrors("DemandeEmploye");
                OnNotify("DemandeEmploye");
            }
        }
        [Display(AutoGenerateField = false)]
        public String Description {
            get { return _current.Description; }
            set {
                // null and "" count as equal, so setting "" on a null value, or the reverse,
                // leaves the row clean.
                if ((_current.Description ?? "") == (value ?? ""))
                    return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
                    return;
                var old = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Only this property's length rule is re-checked after its errors are cleared,
                // rather than running the full Validate.
                if (Description != null) {
                    if (Description.Length > Math.Min(Int32.MaxValue, 60))
                        AddError("Description", string.Format(ErrorResources.ContentToLong, 60));
                }
                OnNotify("Description");
            }
        }
        [Display(AutoGenerateField = false)]
        public String DescriptionWeb {
            get { return _current.DescriptionWeb; }
            set {
                if ((_current.DescriptionWeb ?? "") == (value ?? ""))
                    return;
                if ((_current.DescriptionWeb == "" ? null : _current.DescriptionWeb) == (value == "" ? null : value))
                    return;
                var old = _current.DescriptionWeb;
                _current.DescriptionWeb = value;
                IsDirty = true;
                ClearErrors("DescriptionWeb");
                // Same 60-character rule as in Validate, applied to this property alone.
                if (DescriptionWeb != null) {
                    if (DescriptionWeb.Length > Math.Min(Int32.MaxValue, 60))
                        AddError("DescriptionWeb", string.Format(ErrorResources.ContentToLong, 60));
                }
                OnNotify("DescriptionWeb");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<bool> FiltreWeb {
            get { return _current.FiltreWeb; }
            set {
                if (_current.FiltreWeb == value)
                    return;
                var old = _current.FiltreWeb;
                _current.FiltreWeb = value;
                IsDirty = true;
                ClearErrors("FiltreWeb");
                OnNotify("FiltreWeb");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> Horaire {
            get { return _current.Horaire; }
            set {
                if (_current.Horaire == value)
                    return;
                var old = _current.Horaire;
                _current.Horaire = value;
                IsDirty = true;
                ClearErrors("Horaire");
                OnNotify("Horaire");
            }
        }
        [Display(AutoGenerateField = false)]
        public Int32 Id {
            get { return _current.Id; }
            set {
                // A changed Id marks the row dirty. The next UPDATE still finds the record by
                // _original.Id.
                if (_current.Id == value)
                    return;
                var old = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> Type {
            get { return _current.Type; }
            set {
                if (_current.Type == value)
                    return;
                var old = _current.Type;
                _current.Type = value;
                IsDirty = true;
                ClearErrors("Type");
                OnNotify("Type");
            }
        }
        [Display(AutoGenerateField = false)]
        public Nullable<int> Used {
            get { return _current.Used; }
            set {
                if (_current.Used == value)
                    return;
                var old = _current.Used;
                _current.Used = value;
                IsDirty = true;
                ClearErrors("Used");
                OnNotify("Used");
            }
        }
        /// <summary>
        /// Filters on bc_id and on the integer value of the StatutRowType enum, then reuses the
        /// general loader with the default column list.
        /// </summary>
        public static void LoadAsync(Int32 bc_id, StatutRowType type, Action<List<StatutRow>> callback) {
            RowLoader<StatutRow> loader = new RowLoader<StatutRow>() { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()+" and t.type = "+((int)type).ToSql()};
            LoadAsync(callback, loader);
        }
    }
}
