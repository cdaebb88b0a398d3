/*
 * Maps rows of the dispo table to editable, change-notifying objects and reads and writes them
 * with WebCommand SQL text. Values live in a DispoRecord struct: _current holds the edited values,
 * _original the last loaded or saved ones, and _backup a copy taken by BeginEdit for CancelEdit.
 * LoadAsync builds a SELECT from SelectClause or a RowLoader, builds one row per result line and
 * hands the list to the callback through the UI dispatcher. The two named loaders join person and
 * educatrice data and read the extra columns with the Load selector. SaveAsync inserts or updates
 * depending on RowState, and IsProcessing stops a second save or delete while one is pending.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data {
    // Clé primaire: Id
    // Champs : Debut, Description, EndTime, Fin, Id, PersonneId, StartTime, Type, Urgence

    /// <summary>
    /// Table dispo (T).
    /// </summary>
    public partial class DispoRow: Row, IEditableObject {
        /// <summary>
        /// Equals the number of columns in SelectClause, read at indices 0 to 8, so columns added
        /// by a loader start at index 9.
        /// </summary>
        public const int FieldCount = 9;

        /// <summary>
        /// Column order must match the reader indices in LoadAsync, from debut at 0 to urgence at
        /// 8. The alias t matches TableName, and the DISTINCT rewrite relies on the leading SELECT.
        /// </summary>
        public const string SelectClause = @"SELECT t.debut,t.description,t.end_time,t.fin,t.id,t.personne_id,t.start_time,t.type,t.urgence";

        /// <summary>
        /// Boxed copy of _current. DispoRecord is a struct, so later setter writes to _current do
        /// not reach it.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private DispoRecord _current;
        /// <summary>
        /// The UPDATE finds the row by _original.Id, so a row whose Id was edited still targets its
        /// stored record.
        /// </summary>
        private DispoRecord _original;
        /// <summary>
        /// TableName carries the alias t for SELECT queries. RealTableName is the bare name used by
        /// INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;

        static DispoRow() {
            TableName = "dispo t";
            RealTableName = "dispo";
        }

        public DispoRow() {
            Validate();
        }

        /// <summary>
        /// A second BeginEdit is ignored until EndEdit or CancelEdit clears _backup, so the first
        /// snapshot is kept.
        /// </summary>
        public void BeginEdit() {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Calls the base version directly because the override below is empty.
            base.OnBeginEdit();
        }

        /// <summary>
        /// Without a prior BeginEdit this does nothing. Validation reruns because errors from the
        /// discarded values no longer apply. The empty name in OnNotify follows the property-change
        /// convention for "all properties".
        /// </summary>
        public void CancelEdit() {
            if (_backup != null) {
                _current = (DispoRecord)_backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                Validate();
                OnNotify("");
            }
        }

        /// <summary>
        /// Returns without calling the callback while another operation is pending. If the delete
        /// fails, IsProcessing is reset and the exception is rethrown from the result handler, and
        /// the callback is not called.
        /// </summary>
        public void DeleteAsync(Action callback) {
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery(result => {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values and leaves IsDirty set, so SaveAsync is still needed to store
        /// them.
        /// </summary>
        public void EndEdit() {
            _backup = null;
        }

        protected override void OnBeginEdit() {
        }

        private void OnRowChanged() {
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// With no loader the query is "SELECT t.debut,…,t.urgence FROM dispo t". A loader's Sql
        /// replaces the FROM part and is appended right after the column list, so it must begin
        /// with a comma or with FROM. An empty Select falls back to SelectClause.
        /// </summary>
        public static void LoadAsync(Action<List<DispoRow>> callback, RowLoader<DispoRow> rowLoader = null) {
            var sql = (rowLoader == null || rowLoader.Select == "")
                ? SelectClause
                : rowLoader.Select;
            sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            sql += ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql))
            ? " FROM " + TableName
            : rowLoader.Sql);
            // The result is handed back through the dispatcher at the end, once the whole list is
            // built.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result => {
                var list = new List<DispoRow>();
                using (var reader = result.ReadResult()) {
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read()) {
                        // Inserted marks a row that already exists in the table, so SaveAsync
                        // issues an UPDATE for it, not an INSERT.
                        var r = new DispoRow { RowState = RowState.Inserted };
                        // Fields are written straight into the record, so no setter marks the row
                        // dirty or raises notifications. Id is read without a null check because
                        // it is the primary key.
                        r._current = new DispoRecord {
                            Debut = reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0),
                            Description = reader.IsDbNull(1) ? null : reader.GetString(1),
                            EndTime = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2),
                            Fin = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                            Id = reader.GetInt32(4),
                            PersonneId = reader.IsDbNull(5) ? null : reader.GetString(5),
                            StartTime = reader.IsDbNull(6) ? (DateTime?)null : reader.GetDateTime(6),
                            Type = reader.IsDbNull(7) ? (Int32?)null : reader.GetInt32(7),
                            Urgence = reader.IsDbNull(8) ? (Int32?)null : reader.GetInt32(8)
                        };
                        // Runs before the record is copied to _original, so the extra columns end
                        // up in both copies.
                        if (selector != null) selector(reader, r);
                        r.Validate();
                        // Reset so that a freshly loaded row counts as unchanged, whatever the
                        // selector or Validate did.
                        r.IsDirty = false;
                        r._original = r._current;
                        list.Add(r);
                    }
                }
                // The callback runs once, after every result line is read; an empty result gives
                // an empty list.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// A busy row returns without calling the callback. A clean or deleted row calls it at once
        /// and sends nothing.
        /// </summary>
        public void SaveAsync(Action callback) {
            if (IsProcessing) return;
            if (!IsDirty) {
                if (callback != null) callback();
                return;
            }
            if (RowState == RowState.Deleted) {
                if (callback != null) callback();
                return;
            }
            IsProcessing = true;

            var command = new WebCommand();
            // Detached means not yet stored. LAST_INSERT_ID() returns the generated key, which the
            // scalar result reads into Id.
            if (RowState == RowState.Detached) {
                command.CommandText = "INSERT INTO " + RealTableName + " (`debut`,`description`,`end_time`,`fin`,`id`,`personne_id`,`start_time`,`type`,`urgence`) VALUES (" + _current.Debut.ToSql() + "," + _current.Description.ToSql() + "," + _current.EndTime.ToSql() + "," + _current.Fin.ToSql() + "," + _current.Id.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.StartTime.ToSql() + "," + _current.Type.ToSql() + "," + _current.Urgence.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result => {
                    // The Id setter marks the row dirty; that flag is cleared a few lines below.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Copied after Id is assigned, so a later UPDATE's WHERE uses the generated
                    // key.
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });

            } else {
                // Every column is written, including id, while the WHERE clause uses _original.Id.
                command.CommandText = "UPDATE " + RealTableName + " SET `debut`=" + _current.Debut.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`end_time`=" + _current.EndTime.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`start_time`=" + _current.StartTime.ToSql() + ",`type`=" + _current.Type.ToSql() + ",`urgence`=" + _current.Urgence.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // A struct copy, so _original gets the values that were sent, not any edits made
                // while the command runs.
                var saved = _current;
                command.ExecuteNonQuery(result => {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Only string length is checked here. For example, a 4001-character Description gets a
        /// ContentToLong error formatted with 4000.
        /// </summary>
        public override void Validate() {
            base.Validate();
            if (Description != null && Description.Length > 4000) AddError("Description", string.Format(ErrorResources.ContentToLong, 4000));
            if (PersonneId != null && PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Each date and number setter skips unchanged values, marks the row dirty, clears earlier
        /// errors for the field and then notifies.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? Debut {
            get { return _current.Debut; } 
            set {
                if (_current.Debut == value) return;
                var oldValue = _current.Debut;
                _current.Debut = value;
                IsDirty = true;
                ClearErrors("Debut");
                OnNotify("Debut");
            }
        }

        [Display(AutoGenerateField=false)]
        public string Description {
            get { return _current.Description; } 
            set {
                // Null and "" count as the same value, so replacing null with "" neither dirties
                // the row nor notifies.
                if ((_current.Description ?? ("")) == (value ?? (""))) return;
                if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
                var oldValue = _current.Description;
                _current.Description = value;
                IsDirty = true;
                ClearErrors("Description");
                // Checked at once so the error shows while editing, not only at the next Validate.
                if (Description != null && Description.Length > 4000) AddError("Description", string.Format(ErrorResources.ContentToLong, 4000));
                OnNotify("Description");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? EndTime {
            get { return _current.EndTime; } 
            set {
                if (_current.EndTime == value) return;
                var oldValue = _current.EndTime;
                _current.EndTime = value;
                IsDirty = true;
                ClearErrors("EndTime");
                OnNotify("EndTime");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? Fin {
            get { return _current.Fin; } 
            set {
                if (_current.Fin == value) return;
                var oldValue = _current.Fin;
                _current.Fin = value;
                IsDirty = true;
                ClearErrors("Fin");
                OnNotify("Fin");
            }
        }

        /// <summary>
        /// A changed Id is written by the UPDATE, but the row is still found by _original.Id.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int Id {
            get { return _current.Id; } 
            set {
                if (_current.Id == value) return;
                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField=false)]
        public string PersonneId {
            get { return _current.PersonneId; } 
            set {
                // Same null-and-empty rule as Description; the 255 limit is checked again below.
                if ((_current.PersonneId ?? ("")) == (value ?? (""))) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? StartTime {
            get { return _current.StartTime; } 
            set {
                if (_current.StartTime == value) return;
                var oldValue = _current.StartTime;
                _current.StartTime = value;
                IsDirty = true;
                ClearErrors("StartTime");
                OnNotify("StartTime");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? Type {
            get { return _current.Type; } 
            set {
                if (_current.Type == value) return;
                var oldValue = _current.Type;
                _current.Type = value;
                IsDirty = true;
                // Runs before Type is notified, so any Debut and Fin changes from the hook are
                // announced first.
                OnTypeChanged(oldValue, value);
                ClearErrors("Type");
                OnNotify("Type");
            }
        }

        [Display(AutoGenerateField=false)]
        public int? Urgence {
            get { return _current.Urgence; } 
            set {
                if (_current.Urgence == value) return;
                var oldValue = _current.Urgence;
                _current.Urgence = value;
                IsDirty = true;
                ClearErrors("Urgence");
                OnNotify("Urgence");
            }
        }

        /// <summary>
        /// Loads one person's rows whose start_time lies between debut and fin inclusive, limited
        /// to educatrice entries with LISTE_RAPPEL = 1. The row argument is handed back unchanged,
        /// so the caller can match a result to its request.
        /// </summary>
        public static void LoadEmployeASync(object row, string personne, DateTime debut, DateTime fin, Action<List<DispoRow>, object> callback) {
            var loader = new RowLoader<DispoRow> {
                Sql = @", CONCAT(P.PRENOM, ' ', P.NOM), E.DIMANCHE, E.LUNDI, E.MARDI, E.MERCREDI, E.JEUDI, E.VENDREDI, E.SAMEDI  FROM " + TableName + @" INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID  INNER JOIN EDUCATRICE E ON E.PERSONNE_ID = T.PERSONNE_ID  WHERE E.LISTE_RAPPEL = 1 AND p.id = " + personne.ToSql() + @" and t.start_time between " + debut.ToSql() + @" and " + fin.ToSql() + @"",
                Selector = Load
            };
            LoadAsync(rows => callback(rows, row), loader);
        }

        /// <summary>
        /// Filters by p.bc_id and the start_time range. When personneIn.IsDefined() holds, its text
        /// goes as-is into an IN list, so it must already be a comma-separated list of SQL values.
        /// </summary>
        public static void LoadASync(int bc, DateTime debut, DateTime fin, string personneIn, Action<List<DispoRow>> callback) {
            var loader = new RowLoader<DispoRow> {
                Sql = @", CONCAT(P.PRENOM, ' ', P.NOM), E.DIMANCHE, E.LUNDI, E.MARDI, E.MERCREDI, E.JEUDI, E.VENDREDI, E.SAMEDI, E.LISTE_RAPPEL  FROM " + TableName + @" INNER JOIN PERSONNE P ON P.ID = T.PERSONNE_ID  INNER JOIN EDUCATRICE E ON E.PERSONNE_ID = T.PERSONNE_ID  WHERE p.bc_id = " + bc.ToSql() + @" and t.start_time between " + debut.ToSql() + @" and " + fin.ToSql() + (personneIn.IsDefined() ? " and t.personne_id in ( " + personneIn.ToString() + ")" : ""),
                Selector = Load
            };
            LoadAsync(rows => callback(rows), loader);
        }

        /// <summary>
        /// A struct, so each assignment to _backup, _original or saved copies all fields. The
        /// fields from PrenomNom on are filled only by Load and are never written to the table.
        /// </summary>
        private struct DispoRecord {
            public DateTime? Debut;
            public string Description;
            public DateTime? EndTime;
            public DateTime? Fin;
            public int Id;
            public string PersonneId;
            public DateTime? StartTime;
            public Int32? Type;
            public Int32? Urgence;
            public string PrenomNom;
            public int Dimanche;
            public int Lundi;
            public int Mardi;
            public int Mercredi;
            public int Jeudi;
            public int Vendredi;
            public int Samedi;
        }
    }
} // AmisGest.Models.Data
