/*
 * Wraps one row of the frais table for data-bound editing: each property reads and writes a
 * private FraisRecord struct, marks the row dirty, re-checks length limits and raises change
 * notification. LoadAsync builds a SELECT, fills rows by column position and hands the list to the
 * caller on the UI dispatcher. SaveAsync turns the current values into an INSERT for detached rows
 * and an UPDATE keyed by the last saved Id otherwise, and DeleteAsync removes the row by Id.
 * BeginEdit, CancelEdit and EndEdit use a snapshot of the record so a grid can roll back edits,
 * and IsProcessing stops a second save or delete while one is pending.
 */
using System;
using System.Collections.Generic;
using SyvoRio.Helpers;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyvoRio.Models.Data {
    public class FraisRow : Row, IEditableObject {
        /// <summary>
        /// Only the first BeginEdit of an edit session takes a snapshot, so a nested call keeps the
        /// state from before any edits. Because FraisRecord is a struct, storing it in the object
        /// field boxes a copy, and later setter calls on _current do not reach the snapshot.
        /// </summary>
        public void BeginEdit() {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        /// <summary>
        /// Unboxes the snapshot back into _current and restores the dirty flag it had when editing
        /// began. Validate then rebuilds the errors for the restored values, and a single
        /// notification with an empty name is sent because every field may have changed.
        /// </summary>
        public void CancelEdit() {
            if (_backup == null) return;
            _current = (FraisRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }
        /// <summary>
        /// A second call while a save or delete is pending returns without running and without
        /// calling the callback. If ReadResult throws, IsProcessing is reset before rethrowing, so
        /// the row can be tried again and stays in its old state with no callback.
        /// </summary>
        public void DeleteAsync(Action callback) {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            command.ExecuteNonQuery(result =>
                                        {
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                            RowState = RowState.Deleted;
                                            IsProcessing = false;
                                            IsDirty = false;
                                            if (callback != null) callback();
                                        });
        }
        /// <summary>
        /// Discards the snapshot so the edited values stand and the next BeginEdit takes a new one.
        /// </summary>
        public void EndEdit() {
            _backup = null;
        }
        /// <summary>
        /// Matches the 15 columns of SelectClause and the ordinals 0 to 14 that LoadAsync reads.
        /// </summary>
        public const int FieldCount = 15;
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<int> BcId {
            get { return _current.BcId; }
            // Every value setter follows the same pattern: return on an unchanged value, store it,
            // mark the row dirty, clear that field's errors and notify.
            set { if (_current.BcId == value) return;
                    var oldValue = _current.BcId;
                    _current.BcId = value;
                    IsDirty = true;
		            ClearErrors("BcId");
                    OnNotify("BcId"); }
        }
        /// <summary>
        /// Column order here is what LoadAsync's reader indexes depend on, so a column added or
        /// moved here must be mirrored there. The alias t comes from TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.code_facturation,t.code_paie,t.defaut_cpe,t.defaut_horaire,t.defaut_remplacement,t.defaut_valeur,t.demande_web,t.description,t.id,t.rapport_web,t.taux_paie,t.taxable,t.type,t.valeur_facturation";
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public string CodeFacturation {
            get { return _current.CodeFacturation; }
            // The two checks together treat null and "" as the same value. For example, if the
            // stored value is null and "" is assigned, the first test fails (null is not ""), but
            // the second maps both to null and returns, so the row is not marked dirty.
            set { if (_current.CodeFacturation == (value??"")) return;
                if ((_current.CodeFacturation == ""?null:_current.CodeFacturation) == (value == ""?null:value)) return;
                    var oldValue = _current.CodeFacturation;
                    _current.CodeFacturation = value;
                    IsDirty = true;
		            ClearErrors("CodeFacturation");
		            // Math.Min(Int32.MaxValue, 45) is 45, so a 46-character code is stored but
		            // gets a ContentToLong error that names 45.
		            if (value != null && value.Length > Math.Min(Int32.MaxValue, 45)) AddError("CodeFacturation", string.Format(ErrorResources.ContentToLong, 45));
                    OnNotify("CodeFacturation"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public string CodePaie {
            get { return _current.CodePaie; }
            set { if (_current.CodePaie == (value??"")) return;
                if ((_current.CodePaie == ""?null:_current.CodePaie) == (value == ""?null:value)) return;
                    var oldValue = _current.CodePaie;
                    _current.CodePaie = value;
                    IsDirty = true;
		            ClearErrors("CodePaie");
		            if (value != null && value.Length > Math.Min(Int32.MaxValue, 45)) AddError("CodePaie", string.Format(ErrorResources.ContentToLong, 45));
                    OnNotify("CodePaie"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<bool> DefautCpe {
            get { return _current.DefautCpe; }
            set { if (_current.DefautCpe == value) return;
                    var oldValue = _current.DefautCpe;
                    _current.DefautCpe = value;
                    IsDirty = true;
		            ClearErrors("DefautCpe");
                    OnNotify("DefautCpe"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<bool> DefautHoraire {
            get { return _current.DefautHoraire; }
            set { if (_current.DefautHoraire == value) return;
                    var oldValue = _current.DefautHoraire;
                    _current.DefautHoraire = value;
                    IsDirty = true;
		            ClearErrors("DefautHoraire");
                    OnNotify("DefautHoraire"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<bool> DefautRemplacement {
            get { return _current.DefautRemplacement; }
            set { if (_current.DefautRemplacement == value) return;
                    var oldValue = _current.DefautRemplacement;
                    _current.DefautRemplacement = value;
                    IsDirty = true;
		            ClearErrors("DefautRemplacement");
                    OnNotify("DefautRemplacement"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<decimal> DefautValeur {
            get { return _current.DefautValeur; }
            set { if (_current.DefautValeur == value) return;
                    var oldValue = _current.DefautValeur;
                    _current.DefautValeur = value;
                    IsDirty = true;
		            ClearErrors("DefautValeur");
                    OnNotify("DefautValeur"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<int> DemandeWeb {
            get { return _current.DemandeWeb; }
            set { if (_current.DemandeWeb == value) return;
                    var oldValue = _current.DemandeWeb;
                    _current.DemandeWeb = value;
                    IsDirty = true;
		            ClearErrors("DemandeWeb");
                    OnNotify("DemandeWeb"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public string Description {
            get { return _current.Description; }
            set { if (_current.Description == (value??"")) return;
                if ((_current.Description == ""?null:_current.Description) == (value == ""?null:value)) return;
                    var oldValue = _current.Description;
                    _current.Description = value;
                    IsDirty = true;
		            ClearErrors("Description");
		            // Same check as the codes but with a limit of 100 characters.
		            if (value != null && value.Length > Math.Min(Int32.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
                    OnNotify("Description"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public int Id {
            get { return _current.Id; }
            // Changing Id only changes _current, while UPDATE still finds the row through
            // _original.Id, so the stored row can be given a new key.
            set { if (_current.Id == value) return;
                    var oldValue = _current.Id;
                    _current.Id = value;
                    IsDirty = true;
		            ClearErrors("Id");
                    OnNotify("Id"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<bool> RapportWeb {
            get { return _current.RapportWeb; }
            set { if (_current.RapportWeb == value) return;
                    var oldValue = _current.RapportWeb;
                    _current.RapportWeb = value;
                    IsDirty = true;
		            ClearErrors("RapportWeb");
                    OnNotify("RapportWeb"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<decimal> TauxPaie {
            get { return _current.TauxPaie; }
            set { if (_current.TauxPaie == value) return;
                    var oldValue = _current.TauxPaie;
                    _current.TauxPaie = value;
                    IsDirty = true;
		            ClearErrors("TauxPaie");
                    OnNotify("TauxPaie"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<bool> Taxable {
            get { return _current.Taxable; }
            set { if (_current.Taxable == value) return;
                    var oldValue = _current.Taxable;
                    _current.Taxable = value;
                    IsDirty = true;
		            ClearErrors("Taxable");
                    OnNotify("Taxable"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<int> Type {
            get { return _current.Type; }
            set { if (_current.Type == value) return;
                    var oldValue = _current.Type;
                    _current.Type = value;
                    IsDirty = true;
		            ClearErrors("Type");
                    OnNotify("Type"); }
        }
        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
        public Nullable<decimal> ValeurFacturation {
            get { return _current.ValeurFacturation; }
            set { if (_current.ValeurFacturation == value) return;
                    var oldValue = _current.ValeurFacturation;
                    _current.ValeurFacturation = value;
                    IsDirty = true;
		            ClearErrors("ValeurFacturation");
                    OnNotify("ValeurFacturation"); }
        }
        /// <summary>
        /// Validating at construction gives a new detached row the same error state that the
        /// setters would produce.
        /// </summary>
        public FraisRow() {
            Validate();
        }
        /// <summary>
        /// Empty hook that BeginEdit calls after taking its snapshot.
        /// </summary>
        protected override void OnBeginEdit() {
        }
        /// <summary>
        /// Holds a boxed FraisRecord while an edit session is open and is null otherwise. BeginEdit
        /// and CancelEdit both test it to tell whether a session is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        public static string RealTableName;
        /// <summary>
        /// TableName carries the alias t for SELECTs, and RealTableName is the bare name used by
        /// INSERT, UPDATE and DELETE.
        /// </summary>
        static FraisRow() {
            TableName = "frais t";
            RealTableName = "frais";
        }
        /// <summary>
        /// Raises RowChanged with this row when it has subscribers.
        /// </summary>
        private void OnRowChanged() {
            if (RowChanged != null) RowChanged(this);
        }
        /// <summary>
        /// A custom rowLoader.Select replaces the default column list, but the reader below still
        /// reads ordinals 0 to 14, so it must return the same columns in the same order. When
        /// Distinct is set, every occurrence of SELECT in the clause becomes SELECT DISTINCT.
        /// </summary>
        public static void LoadAsync(Action<List<FraisRow>> callback, RowLoader<FraisRow> rowLoader = null) {
            var sql = (rowLoader == null || rowLoader.Select == "")? SelectClause : rowLoader.Select;
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A custom Sql replaces the whole FROM part, so it has to begin with its own " FROM
            // ...", as the bc_id overload does.
            var commandText = sql + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? (" FROM " + TableName) : rowLoader.Sql);
            var command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result => {
                                   var list = new List<FraisRow>();
                                   WebReader reader = null;
                                   try {
                                       reader = result.ReadResult();
                                       var selector = rowLoader == null ? null : rowLoader.Selector;
                                       while (reader.Read()) {
                                           // Rows read from the database get RowState.Inserted,
                                           // which SaveAsync treats as already stored, so a later
                                           // save sends an UPDATE instead of an INSERT. The object
                                           // initializer fills _current directly and skips the
                                           // setters.
                                           var row = new FraisRow { RowState = RowState.Inserted, _current = new FraisRecord()
						            {
						                BcId = reader.IsDbNull(0) ? null : (Nullable<int>)(reader.GetInt32(0)),
						                CodeFacturation = reader.IsDbNull(1) ? null : reader.GetString(1),
						                CodePaie = reader.IsDbNull(2) ? null : reader.GetString(2),
						                DefautCpe = reader.IsDbNull(3) ? null : (Nullable<bool>)(reader.GetBoolean(3)),
						                DefautHoraire = reader.IsDbNull(4) ? null : (Nullable<bool>)(reader.GetBoolean(4)),
						                DefautRemplacement = reader.IsDbNull(5) ? null : (Nullable<bool>)(reader.GetBoolean(5)),
						                DefautValeur = reader.IsDbNull(6) ? null : (Nullable<decimal>)(reader.GetDecimal(6)),
						                DemandeWeb = reader.IsDbNull(7) ? null : (Nullable<int>)(reader.GetInt32(7)),
						                Description = reader.IsDbNull(8) ? null : reader.GetString(8),
						                Id = reader.GetInt32(9),
						                RapportWeb = reader.IsDbNull(10) ? null : (Nullable<bool>)(reader.GetBoolean(10)),
						                TauxPaie = reader.IsDbNull(11) ? null : (Nullable<decimal>)(reader.GetDecimal(11)),
						                Taxable = reader.IsDbNull(12) ? null : (Nullable<bool>)(reader.GetBoolean(12)),
						                Type = reader.IsDbNull(13) ? null : (Nullable<int>)(reader.GetInt32(13)),
						                ValeurFacturation = reader.IsDbNull(14) ? null : (Nullable<decimal>)(reader.GetDecimal(14))
						            }};
                                           // The optional selector runs after the standard columns
                                           // are filled, so it can read more columns or adjust the
                                           // row before validation.
                                           if (selector != null) selector(reader, row);
                                           row.Validate();
                                           // The selector may have gone through setters that mark
                                           // the row dirty, so the flag is cleared afterward.
                                           // _original is then taken as the saved state that
                                           // UPDATE's WHERE clause uses.
                                           row.IsDirty = false;
                                           row._original = row._current;
                                           list.Add(row);
                                       }
                                   } finally {
                                       // If reading fails, the reader is still disposed and the
                                       // exception leaves before the callback is posted, so the
                                       // caller gets no list.
                                       if (reader != null) reader.Dispose();
                                   }
                                   // The command runs with IsSynchronizedWithDispatcher off, so
                                   // the finished list is posted to the UI dispatcher here and the
                                   // caller's callback runs on that thread.
                                   Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                               });
        }
        public static void LoadAsync(int bc_id, Action<List<FraisRow>> callback) {
            // bc_id goes through ToSql before it is placed in the WHERE clause, and the FROM text
            // is repeated because a custom Sql replaces the default FROM.
            var rowLoader = new RowLoader<FraisRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() };
            LoadAsync(callback, rowLoader);
        }
        /// <summary>
        /// Checks run in order. A pending operation makes the call return with no callback. A clean
        /// row, or one already deleted, calls the callback without sending anything. Otherwise a
        /// detached row is inserted and any other row is updated.
        /// </summary>
        public void SaveAsync(Action callback) {
            if (IsProcessing) return;
            if (!IsDirty) {
                if (callback != null) callback();
                return;
            } else if (RowState == RowState.Deleted) {
                if (callback != null) callback();
                return;
            } else {
                IsProcessing = true;
                var command = new WebCommand();
                if (RowState == RowState.Detached) {
                    // The INSERT and SELECT LAST_INSERT_ID() go in one command, so the scalar
                    // result is the key just generated.
                    command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`code_facturation`,`code_paie`,`defaut_cpe`,`defaut_horaire`,`defaut_remplacement`,`defaut_valeur`,`demande_web`,`description`,`id`,`rapport_web`,`taux_paie`,`taxable`,`type`,`valeur_facturation`) VALUES (" + _current.BcId.ToSql()
                     + "," + _current.CodeFacturation.ToSql()
                     + "," + _current.CodePaie.ToSql()
                     + "," + _current.DefautCpe.ToSql()
                     + "," + _current.DefautHoraire.ToSql()
                     + "," + _current.DefautRemplacement.ToSql()
                     + "," + _current.DefautValeur.ToSql()
                     + "," + _current.DemandeWeb.ToSql()
                     + "," + _current.Description.ToSql()
                     + "," + _current.Id.ToSql()
                     + "," + _current.RapportWeb.ToSql()
                     + "," + _current.TauxPaie.ToSql()
                     + "," + _current.Taxable.ToSql()
                     + "," + _current.Type.ToSql()
                     + "," + _current.ValeurFacturation.ToSql() + ");SELECT LAST_INSERT_ID();";
                    command.ExecuteScalar(result =>
						                      	{
						                      	    // Assigning through the Id setter marks the row
						                      	    // dirty and notifies bindings, and IsDirty is
						                      	    // cleared again a few lines later. _original then
						                      	    // takes the new Id, so a later UPDATE finds this
						                      	    // row.
						                      	    try { Id = System.Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
						                      	    _original = _current;
					                              RowState = RowState.Inserted;
						                      	    IsProcessing = false;
						                      	    IsDirty = false;
									                  if (callback != null) callback();
						                      	});
                } else {
                    // Every column is written, including id, and the row is found by _original.Id,
                    // which is the key as last loaded or saved.
                    command.CommandText = "UPDATE " + RealTableName + " SET " + "`bc_id`=" + _current.BcId.ToSql()
                     + ",`code_facturation`=" + _current.CodeFacturation.ToSql()
                     + ",`code_paie`=" + _current.CodePaie.ToSql()
                     + ",`defaut_cpe`=" + _current.DefautCpe.ToSql()
                     + ",`defaut_horaire`=" + _current.DefautHoraire.ToSql()
                     + ",`defaut_remplacement`=" + _current.DefautRemplacement.ToSql()
                     + ",`defaut_valeur`=" + _current.DefautValeur.ToSql()
                     + ",`demande_web`=" + _current.DemandeWeb.ToSql()
                     + ",`description`=" + _current.Description.ToSql()
                     + ",`id`=" + _current.Id.ToSql()
                     + ",`rapport_web`=" + _current.RapportWeb.ToSql()
                     + ",`taux_paie`=" + _current.TauxPaie.ToSql()
                     + ",`taxable`=" + _current.Taxable.ToSql()
                     + ",`type`=" + _current.Type.ToSql()
                     + ",`valeur_facturation`=" + _current.ValeurFacturation.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                    // Captures the values actually sent, so edits made while the command is
                    // pending are not recorded as the saved state.
                    var saved = _current;
                    command.ExecuteNonQuery(result =>
						                        	{
						                        	    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
						                        	    _original = saved;
				                                      RowState = RowState.Inserted;
						                        	    IsProcessing = false;
						                        	    IsDirty = false;
									                      if (callback != null) callback();
						                        	});
                }
            }
        }
        /// <summary>
        /// Re-runs all three length checks after the base validation. This catches values that
        /// bypass the setters, such as those loaded by LoadAsync or restored by CancelEdit.
        /// </summary>
        public override void Validate() {
            base.Validate();
            if (CodeFacturation != null && CodeFacturation.Length > Math.Min(Int32.MaxValue, 45)) AddError("CodeFacturation", string.Format(ErrorResources.ContentToLong, 45));
            if (CodePaie != null && CodePaie.Length > Math.Min(Int32.MaxValue, 45)) AddError("CodePaie", string.Format(ErrorResources.ContentToLong, 45));
            if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
        }
        /// <summary>
        /// _current holds the live values and _original the last loaded or saved ones. Both are
        /// structs, so assigning one to the other copies the fields.
        /// </summary>
        private FraisRecord _current;
        private FraisRecord _original;
        public static string TableName;
        /// <summary>
        /// A value type, so snapshots of it for rollback and for the saved state are independent
        /// copies, not shared references.
        /// </summary>
        private struct FraisRecord
        {
		    public Nullable<int> BcId;
		    public string CodeFacturation;
		    public string CodePaie;
		    public Nullable<bool> DefautCpe;
		    public Nullable<bool> DefautHoraire;
		    public Nullable<bool> DefautRemplacement;
		    public Nullable<decimal> DefautValeur;
		    public Nullable<int> DemandeWeb;
		    public string Description;
		    public int Id;
		    public Nullable<bool> RapportWeb;
		    public Nullable<decimal> TauxPaie;
		    public Nullable<bool> Taxable;
		    public Nullable<int> Type;
		    public Nullable<decimal> ValeurFacturation;
        }
    }
}
