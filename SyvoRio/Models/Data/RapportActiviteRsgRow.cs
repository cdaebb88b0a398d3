/*
 * Maps rows of the rapport_activite_rsg table to editable objects that report their changes,
 * keeping all sixteen column values in a private struct record. LoadAsync builds a SELECT from
 * SelectClause or from a RowLoader, runs it through WebCommand, reads each row by fixed column
 * position into a record, validates it, marks it clean and hands the list to the callback on the
 * UI dispatcher. Property setters update the record, mark the row dirty, refresh its length errors
 * and raise notifications. BeginEdit, CancelEdit and EndEdit snapshot and restore the record.
 * SaveAsync inserts detached rows or updates the others by their original Id, DeleteAsync removes
 * a row by its current Id, and IsProcessing blocks a second save or delete while one is pending.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
    public class RapportActiviteRsgRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the sixteen columns in SelectClause and the reader positions 0 to 15 used in
        /// LoadAsync.
        /// </summary>
        public const int FieldCount = 16;
        /// <summary>
        /// The column order fixes the reader positions in LoadAsync, so adding or moving a column
        /// here means changing the positions there as well. Every column carries the alias t, which
        /// TableName supplies.
        /// </summary>
        public const string SelectClause =
            "SELECT t.date_cessation,t.date_debut_bc,t.date_fin_bc,t.date_reconnaissance,t.date_suspension,t.id,t.logo,t.mf_id,t.nom,t.personne_id,t.place_total,t.prenom,t.rapport_activite_id,t.reconnu,t.sexe,t.statut";

        /// <summary>
        /// Boxed copy of the record taken by BeginEdit. While it is non-null an edit is open, and
        /// CancelEdit can restore it.
        /// </summary>
        private object _backup;
        /// <summary>
        /// Dirty flag as it was at BeginEdit, so that CancelEdit can give it back along with the
        /// values.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Working values that every property reads and writes. Because the record is a struct,
        /// assigning it elsewhere copies it.
        /// </summary>
        private RapportActiviteRsgRecord _current;
        /// <summary>
        /// Values as last loaded or saved. The UPDATE's WHERE clause uses this Id, so a row whose
        /// Id was edited still targets its stored record.
        /// </summary>
        private RapportActiviteRsgRecord _original;

        /// <summary>
        /// TableName carries the alias t that the SELECT columns need. RealTableName has no alias
        /// and is used by INSERT, UPDATE and DELETE.
        /// </summary>
        static RapportActiviteRsgRow()
        {
            TableName = "rapport_activite_rsg t";
            RealTableName = "rapport_activite_rsg";
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public DateTime? DateCessation
        {
            get
            {
                return _current.DateCessation;
            }
            set
            {
                // Assigning the same value returns here, so a no-op assignment neither dirties the
                // row nor raises a notification. Every setter below follows this pattern.
                if (_current.DateCessation == value)
                    return;
                _current.DateCessation = value;
                // The dirty flag is set before the notification, so listeners already see the row
                // as modified.
                IsDirty = true;
                ClearErrors("DateCessation");
                OnNotify("DateCessation");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public DateTime? DateDebutBc
        {
            get
            {
                return _current.DateDebutBc;
            }
            set
            {
                if (_current.DateDebutBc == value)
                    return;
                _current.DateDebutBc = value;
                IsDirty = true;
                ClearErrors("DateDebutBc");
                OnNotify("DateDebutBc");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public DateTime? DateFinBc
        {
            get
            {
                return _current.DateFinBc;
            }
            set
            {
                if (_current.DateFinBc == value)
                    return;
                _current.DateFinBc = value;
                IsDirty = true;
                ClearErrors("DateFinBc");
                OnNotify("DateFinBc");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public DateTime? DateReconnaissance
        {
            get
            {
                return _current.DateReconnaissance;
            }
            set
            {
                if (_current.DateReconnaissance == value)
                    return;
                _current.DateReconnaissance = value;
                IsDirty = true;
                ClearErrors("DateReconnaissance");
                OnNotify("DateReconnaissance");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public DateTime? DateSuspension
        {
            get
            {
                return _current.DateSuspension;
            }
            set
            {
                if (_current.DateSuspension == value)
                    return;
                _current.DateSuspension = value;
                IsDirty = true;
                ClearErrors("DateSuspension");
                OnNotify("DateSuspension");
            }
        }

        /// <summary>
        /// Changing Id marks the row dirty like any other column. SaveAsync then writes the new id
        /// while still finding the row by _original.Id.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                if (_current.Id == value)
                    return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public bool Logo
        {
            get
            {
                return _current.Logo;
            }
            set
            {
                if (_current.Logo == value)
                    return;
                _current.Logo = value;
                IsDirty = true;
                ClearErrors("Logo");
                OnNotify("Logo");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public string MfId
        {
            get
            {
                return _current.MfId;
            }
            set
            {
                // Null and empty are treated as the same value. For example, if the current value
                // is null and "" is assigned, both sides become "" and the setter returns without
                // dirtying the row.
                if ((_current.MfId ?? "") == (value ?? ""))
                    return;
                if ((_current.MfId=="" ? null : _current.MfId) == (value == "" ? null : value))
                    return;
                _current.MfId = value;
                IsDirty = true;
                // Old errors for the column are cleared before the length check, so only an error
                // about the value just stored remains.
                ClearErrors("MfId");
                // The limit works out to 255 characters, so a 256-character value adds an error.
                // The value is still stored, because the error only flags it.
                if (this.MfId != null && this.MfId.Length > Math.Min(int.MaxValue, 255))
                    AddError("MfId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("MfId");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public string Nom
        {
            get
            {
                return _current.Nom;
            }
            set
            {
                if ((_current.Nom ?? "") == (value ?? ""))
                    return;
                if ((_current.Nom=="" ? null : _current.Nom) == (value == "" ? null : value))
                    return;
                _current.Nom = value;
                IsDirty = true;
                ClearErrors("Nom");
                // Nom is limited to 100 characters. A 101-character name is kept but flagged.
                if (this.Nom != null && this.Nom.Length > Math.Min(int.MaxValue, 100))
                    AddError("Nom", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Nom");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? ""))
                    return;
                if ((_current.PersonneId=="" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // PersonneId has the same 255-character limit as MfId.
                if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public int PlaceTotal
        {
            get
            {
                return _current.PlaceTotal;
            }
            set
            {
                if (_current.PlaceTotal == value)
                    return;
                _current.PlaceTotal = value;
                IsDirty = true;
                ClearErrors("PlaceTotal");
                OnNotify("PlaceTotal");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public string Prenom
        {
            get
            {
                return _current.Prenom;
            }
            set
            {
                if ((_current.Prenom ?? "") == (value ?? ""))
                    return;
                if ((_current.Prenom=="" ? null : _current.Prenom) == (value == "" ? null : value))
                    return;
                _current.Prenom = value;
                IsDirty = true;
                ClearErrors("Prenom");
                // Prenom is limited to 100 characters, the same as Nom.
                if (this.Prenom != null && this.Prenom.Length > Math.Min(int.MaxValue, 100))
                    AddError("Prenom", String.Format(ErrorResources.ContentToLong, 100));
                OnNotify("Prenom");
            }
        }

        /// <summary>
        /// Nullable because the reader maps a NULL column to null. The first LoadAsync overload
        /// filters on this column.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public int? RapportActiviteId
        {
            get
            {
                return _current.RapportActiviteId;
            }
            set
            {
                if (_current.RapportActiviteId == value)
                    return;
                _current.RapportActiviteId = value;
                IsDirty = true;
                ClearErrors("RapportActiviteId");
                OnNotify("RapportActiviteId");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public bool Reconnu
        {
            get
            {
                return _current.Reconnu;
            }
            set
            {
                if (_current.Reconnu == value)
                    return;
                _current.Reconnu = value;
                IsDirty = true;
                ClearErrors("Reconnu");
                OnNotify("Reconnu");
            }
        }

        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public string Sexe
        {
            get
            {
                return _current.Sexe;
            }
            set
            {
                if ((_current.Sexe ?? "") == (value ?? ""))
                    return;
                if ((_current.Sexe=="" ? null : _current.Sexe) == (value == "" ? null : value))
                    return;
                _current.Sexe = value;
                IsDirty = true;
                ClearErrors("Sexe");
                // The limit is one character, so "MF" (length 2) adds an error, while null or a
                // single letter does not.
                if (this.Sexe != null && this.Sexe.Length > Math.Min(int.MaxValue, 1))
                    AddError("Sexe", String.Format(ErrorResources.ContentToLong, 1));
                OnNotify("Sexe");
            }
        }

        /// <summary>
        /// Nullable column. The first LoadAsync overload returns only rows whose value is greater
        /// than 0.
        /// </summary>
        [global::System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public int? Statut
        {
            get
            {
                return _current.Statut;
            }
            set
            {
                if (_current.Statut == value)
                    return;
                _current.Statut = value;
                IsDirty = true;
                ClearErrors("Statut");
                OnNotify("Statut");
            }
        }


        /// <summary>
        /// Runs the checks on an empty record, where every string is null, so none of the length
        /// checks in this class add an error.
        /// </summary>
        public RapportActiviteRsgRow()
        {

            this.Validate();
        }

        /// <summary>
        /// A second call while a backup exists is ignored, so the first snapshot is kept. Since the
        /// record is a struct, the boxed backup is a copy, and later property changes do not reach
        /// it.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// With no open edit this does nothing. Otherwise it puts the snapshot back, restores the
        /// dirty flag, and rebuilds the errors for the restored values. The empty property name
        /// then tells bindings that all properties changed.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (RapportActiviteRsgRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Returns without calling the callback if a save or delete is already pending.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (this.IsProcessing)
                return;

            this.IsProcessing = true;

            // Deletes by the current Id, not by _original.Id as UPDATE does.
            WebCommand command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            command.ExecuteNonQuery((result) =>
            {
                // If reading the result fails, the processing flag is cleared and the exception
                // passes on, so the row state stays the same and the callback is not called.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }

                // Once the row is marked Deleted, SaveAsync will skip it and only call its
                // callback.
                this.RowState = RowState.Deleted;
                this.IsProcessing = false;
                this.IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Accepts the edit by dropping the backup. The current values and dirty flag stay, and the
        /// next BeginEdit can take a new snapshot.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Hook called at the end of BeginEdit. It does nothing here.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row, if anything has subscribed.
        /// </summary>
        private void OnRowChanged()
        {
            if (this.RowChanged != null)
                this.RowChanged(this);
        }

        /// <summary>
        /// Every query keeps t.statut &gt; 0 and filters on the report id. The equality on statut
        /// is added only when IsDefined() holds for it. For example, 12 and a defined 2 give " FROM
        /// rapport_activite_rsg t WHERE t.statut &gt; 0 and t.rapport_activite_id = " + 12.ToSql()
        /// + " and t.statut = 2".
        /// </summary>
        public static void LoadAsync(int rapportActiviteId, int statut, Action<List<RapportActiviteRsgRow>> callback)
        {
            var rowLoader = new RowLoader<RapportActiviteRsgRow> { Sql = " FROM " + RapportActiviteRsgRow.TableName + " WHERE t.statut > 0 and t.rapport_activite_id = " + rapportActiviteId.ToSql() +  (statut.IsDefined() ? " and t.statut = " + statut : "")  };
            LoadAsync(callback, rowLoader);
        }

        public static void LoadAsync(Action<List<RapportActiviteRsgRow>> callback, RowLoader<RapportActiviteRsgRow> rowLoader = null)
        {
            // An empty Select on the loader falls back to SelectClause, so any custom select must
            // keep the same column order that the reader expects.
            string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace rewrites every occurrence of "SELECT" in the text whenever Distinct is set.
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // The loader's Sql is appended directly after the select, so it must begin with its
            // own FROM. If it is empty, only the plain table follows.
            string commandText = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + RapportActiviteRsgRow.TableName : rowLoader.Sql);

            // The reply is not marshalled to the dispatcher, so rows are built off the UI thread.
            // The callback is sent back through the dispatcher at the end.
            WebCommand command = new WebCommand
            {
                CommandText = commandText,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader((result) =>
            {
                var array = new List<RapportActiviteRsgRow>();
                // The reader is disposed after the last row, before the callback is queued.
                using (WebReader reader = result.ReadResult())
                {
                    // Optional hook that lets the caller read extra columns, beyond position 15,
                    // into each item after the standard fields are filled.
                    Action<WebReader, RapportActiviteRsgRow> selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Inserted marks the row as already stored, so a later SaveAsync sends an
                        // UPDATE rather than an INSERT.
                        var item = new RapportActiviteRsgRow
                        {
                            RowState = RowState.Inserted
                        };
                        // Each position must match SelectClause. Id, Logo, PlaceTotal and Reconnu
                        // are read without a NULL check, so they must never come back NULL.
                        item._current = new RapportActiviteRsgRecord
                        {
                            DateCessation = reader.IsDbNull(0) ? null : (DateTime?)reader.GetDateTime(0),
                            DateDebutBc = reader.IsDbNull(1) ? null : (DateTime?)reader.GetDateTime(1),
                            DateFinBc = reader.IsDbNull(2) ? null : (DateTime?)reader.GetDateTime(2),
                            DateReconnaissance = reader.IsDbNull(3) ? null : (DateTime?)reader.GetDateTime(3),
                            DateSuspension = reader.IsDbNull(4) ? null : (DateTime?)reader.GetDateTime(4),
                            Id = reader.GetInt32(5),
                            Logo = reader.GetBoolean(6),
                            MfId = reader.IsDbNull(7) ? null : reader.GetString(7),
                            Nom = reader.IsDbNull(8) ? null : reader.GetString(8),
                            PersonneId = reader.IsDbNull(9) ? null : reader.GetString(9),
                            PlaceTotal = reader.GetInt32(10),
                            Prenom = reader.IsDbNull(11) ? null : reader.GetString(11),
                            RapportActiviteId = reader.IsDbNull(12) ? null : (int?)reader.GetInt32(12),
                            Reconnu = reader.GetBoolean(13),
                            Sexe = reader.IsDbNull(14) ? null : reader.GetString(14),
                            Statut = reader.IsDbNull(15) ? null : (int?)reader.GetInt32(15),
                        };

                        if (selector != null)
                            selector(reader, item);
                        // The record was assigned directly rather than through the setters, so
                        // errors are built here. The row then starts clean, with _original holding
                        // a copy of the loaded values.
                        item.Validate();
                        item.IsDirty = false;
                        item._original = item._current;

                        array.Add(item);
                    }
                }

                // Only the callback runs on the UI thread. The whole list is delivered at once,
                // and an empty result gives an empty list.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    callback(array);
                });
            });
        }

        /// <summary>
        /// The checks run in this order. If a save or delete is pending, the method returns without
        /// calling the callback. An unchanged or deleted row gets its callback at once and no query
        /// is sent. Otherwise a detached row is inserted and any other row is updated.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (this.IsProcessing)
                return;
            if (!this.IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }

            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            this.IsProcessing = true;

            WebCommand command = new WebCommand();

            if (this.RowState == RowState.Detached)
            {
                // The statement writes all sixteen columns, including the current Id, and then
                // asks for LAST_INSERT_ID() so the stored id comes back as the scalar.
                command.CommandText = "INSERT INTO " + RealTableName + " (" + 
                    "`date_cessation`," +
                    "`date_debut_bc`," +
                    "`date_fin_bc`," +
                    "`date_reconnaissance`," +
                    "`date_suspension`," +
                    "`id`," +
                    "`logo`," +
                    "`mf_id`," +
                    "`nom`," +
                    "`personne_id`," +
                    "`place_total`," +
                    "`prenom`," +
                    "`rapport_activite_id`," +
                    "`reconnu`," +
                    "`sexe`," +
                    "`statut`" +
                    ") VALUES (" + 
                    _current.DateCessation.ToSql() + "," +
                    _current.DateDebutBc.ToSql() + "," +
                    _current.DateFinBc.ToSql() + "," +
                    _current.DateReconnaissance.ToSql() + "," +
                    _current.DateSuspension.ToSql() + "," +
                    _current.Id.ToSql() + "," +
                    _current.Logo.ToSql() + "," +
                    _current.MfId.ToSql() + "," +
                    _current.Nom.ToSql() + "," +
                    _current.PersonneId.ToSql() + "," +
                    _current.PlaceTotal.ToSql() + "," +
                    _current.Prenom.ToSql() + "," +
                    _current.RapportActiviteId.ToSql() + "," +
                    _current.Reconnu.ToSql() + "," +
                    _current.Sexe.ToSql() + "," +
                    _current.Statut.ToSql() + 
                    ");SELECT LAST_INSERT_ID();";
                // Assigning through the Id property dirties the row and notifies listeners.
                // _original then takes the record with the returned id, and IsDirty is cleared
                // afterwards.
                command.ExecuteScalar((result) =>
                {
                    try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                    _original = _current;
                    this.RowState = RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;

                    if (callback != null)
                        callback();
                });
                return;
            }

            // SET writes every column from _current. WHERE uses _original.Id, so a changed Id
            // moves the stored row to its new key.
            command.CommandText = "UPDATE " + RealTableName + " SET " +
                "`date_cessation`=" + _current.DateCessation.ToSql() + "," +
                "`date_debut_bc`=" + _current.DateDebutBc.ToSql() + "," +
                "`date_fin_bc`=" + _current.DateFinBc.ToSql() + "," +
                "`date_reconnaissance`=" + _current.DateReconnaissance.ToSql() + "," +
                "`date_suspension`=" + _current.DateSuspension.ToSql() + "," +
                "`id`=" + _current.Id.ToSql() + "," +
                "`logo`=" + _current.Logo.ToSql() + "," +
                "`mf_id`=" + _current.MfId.ToSql() + "," +
                "`nom`=" + _current.Nom.ToSql() + "," +
                "`personne_id`=" + _current.PersonneId.ToSql() + "," +
                "`place_total`=" + _current.PlaceTotal.ToSql() + "," +
                "`prenom`=" + _current.Prenom.ToSql() + "," +
                "`rapport_activite_id`=" + _current.RapportActiviteId.ToSql() + "," +
                "`reconnu`=" + _current.Reconnu.ToSql() + "," +
                "`sexe`=" + _current.Sexe.ToSql() + "," +
                "`statut`=" + _current.Statut.ToSql() + 
                " WHERE `id` = " + _original.Id.ToSql();
            // Captures the values being sent, so _original records what was written even if
            // _current changes before the reply.
            var saved = _current;
            command.ExecuteNonQuery((result) =>
            {
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                _original = saved;
                // After a successful update the row counts as stored and clean. A failure rethrows
                // after clearing IsProcessing and leaves the dirty flag set.
                this.RowState = RowState.Inserted;
                this.IsProcessing = false;
                this.IsDirty = false;

                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Uses the same length limits as the setters. It runs after loading and after CancelEdit,
        /// when values were set without going through the setters.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (this.MfId != null && this.MfId.Length > Math.Min(int.MaxValue, 255))
                AddError("MfId", String.Format(ErrorResources.ContentToLong, 255));
            if (this.Nom != null && this.Nom.Length > Math.Min(int.MaxValue, 100))
                AddError("Nom", String.Format(ErrorResources.ContentToLong, 100));
            if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
            if (this.Prenom != null && this.Prenom.Length > Math.Min(int.MaxValue, 100))
                AddError("Prenom", String.Format(ErrorResources.ContentToLong, 100));
            if (this.Sexe != null && this.Sexe.Length > Math.Min(int.MaxValue, 1))
                AddError("Sexe", String.Format(ErrorResources.ContentToLong, 1));
        }
        /// <summary>
        /// Being a value type, this record is copied on every assignment. That copying is what
        /// keeps _backup, _original and the saved values independent of later edits.
        /// </summary>
        private struct RapportActiviteRsgRecord
        {
            public DateTime? DateCessation;
            public DateTime? DateDebutBc;
            public DateTime? DateFinBc;
            public DateTime? DateReconnaissance;
            public DateTime? DateSuspension;
            public int Id;
            public bool Logo;
            public string MfId;
            public string Nom;
            public string PersonneId;
            public int PlaceTotal;
            public string Prenom;
            public int? RapportActiviteId;
            public bool Reconnu;
            public string Sexe;
            public int? Statut;
        }

        /// <summary>
        /// TableName includes the alias t and is used in FROM clauses. RealTableName is the bare
        /// name used by the write statements.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
    }
}
