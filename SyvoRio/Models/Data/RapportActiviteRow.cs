/*
 * Represents one rapport_activite record as an editable, bindable row and moves it to and from the
 * database through web commands. The live values sit in the `_current` struct. `_original` holds
 * the last loaded or saved copy, and its Id targets UPDATE and DELETE statements. `_backup` keeps
 * a snapshot for IEditableObject cancel. Loading builds a SELECT, reads columns by position, marks
 * each row as stored and clean, then hands the list to the callback on the dispatcher. SaveAsync
 * picks INSERT or UPDATE from RowState, and IsProcessing blocks overlapping commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
namespace SyvoRio.Models.Data
{
    #region RapportActiviteRow Class
    public class RapportActiviteRow : Row, IEditableObject
    {
        #region Constants

        /// <summary>
        /// Matches the six columns of SelectClause, which LoadAsync reads by ordinals 0 to 5.
        /// </summary>
        public const int FieldCount = 6;
        /// <summary>
        /// Column order here is the ordinal order LoadAsync reads, so reordering or adding columns
        /// needs the reader mapping changed to match.
        /// </summary>
        public const string SelectClause = "SELECT t.annee,t.bc_id,t.date_debut,t.date_fin,t.date_modif,t.id";
        #endregion
        #region Structures

        /// <summary>
        /// A struct, so every assignment copies all fields; that is what lets `_original`,
        /// `_backup` and `saved` act as independent snapshots.
        /// </summary>
        private struct RapportActiviteRecord
        {
            public int? Annee;
            public int? BcId;
            public DateTime? DateDebut;
            public DateTime? DateFin;
            public DateTime? DateModif;
            public int Id;
        }
        #endregion
        #region Member Variables

        /// <summary>
        /// Holds a boxed copy of `_current` while an edit is open; null means no edit is in
        /// progress.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private RapportActiviteRecord _current;
        /// <summary>
        /// Last values known to be in the database, set on load and after each successful save.
        /// </summary>
        private RapportActiviteRecord _original;
        /// <summary>
        /// The alias t is what the t.-prefixed columns of SelectClause refer to, while
        /// RealTableName has no alias for DELETE, INSERT and UPDATE.
        /// </summary>
        public static string TableName = "rapport_activite t";
        public static string RealTableName = "rapport_activite";
        #endregion
        #region Static Methods

        public static void LoadAsync(int bc_id, Action<List<RapportActiviteRow>> callback)
        {
            var loader = new RowLoader<RapportActiviteRow>();
            // The resulting query is SelectClause followed by " FROM rapport_activite t WHERE
            // bc_id = " and the ToSql form of bc_id.
            loader.Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql();
            LoadAsync(callback, loader);
        }
        #endregion
        #region Constructors

        public RapportActiviteRow()
        {
            Validate();
        }
        #endregion
        #region Instance Methods

        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, so the first snapshot stays the one CancelEdit
            // restores.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
            {
                return;
            }
            // Restores the values and the dirty flag as they were when the edit began.
            _current = (RapportActiviteRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // An empty property name signals bound views that every property may have changed.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // Calls made while another command runs are silently dropped and their callback never
            // fires.
            if (IsProcessing)
            {
                return;
            }
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery((result) =>
            {
                // Clears IsProcessing before rethrowing, so a failed delete does not leave the row
                // blocked from further commands.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted makes any later SaveAsync return without sending SQL.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public void EndEdit()
        {
            // Commits by discarding the snapshot; the edits and the dirty flag stay as they are.
            _backup = null;
        }

        protected override void OnBeginEdit() { }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<RapportActiviteRow>> callback, RowLoader<RapportActiviteRow> rowLoader = null)
        {
            // The loader's custom Select is used only when it is non-empty; otherwise SelectClause
            // is used.
            string select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql is appended directly after the select list, so it must begin with its
            // own FROM clause.
            string sql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            var command = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            // IsSynchronizedWithDispatcher is false, so this lambda may run off the UI thread, and
            // the callback is marshalled separately below.
            command.ExecuteReader((result) =>
            {
                var rows = new List<RapportActiviteRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Inserted marks a row that already exists in the table, so SaveAsync will
                        // issue an UPDATE for it.
                        var row = new RapportActiviteRow { RowState = RowState.Inserted };
                        row._current = new RapportActiviteRecord
                        {
                            Annee = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
                            BcId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
                            DateDebut = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2),
                            DateFin = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),
                            DateModif = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4),
                            Id = reader.GetInt32(5)
                        };
                        // The selector can read further columns past ordinal 5 and set extra state
                        // on the row.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        // The dirty flag is cleared after the selector and validation run, so
                        // loading never counts as an edit.
                        row.IsDirty = false;
                        row._original = row._current;
                        rows.Add(row);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(rows));
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // A clean row still gets its callback, so callers can chain saves without checking
            // IsDirty first.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }
            IsProcessing = true;
            var command = new WebCommand();
            switch (RowState)
            {
                // The default RowState marks a row that was never stored, and only that case
                // issues an INSERT.
                case default(RowState):
                    command.CommandText = "INSERT INTO " + RealTableName + " (`annee`,`bc_id`,`date_debut`,`date_fin`,`date_modif`,`id`) VALUES (" + _current.Annee.ToSql() + "," + _current.BcId.ToSql() + "," + _current.DateDebut.ToSql() + "," + _current.DateFin.ToSql() + "," + _current.DateModif.ToSql() + "," + _current.Id.ToSql() + ");SELECT LAST_INSERT_ID();";
                    command.ExecuteScalar((result) =>
                    {
                        // The Id setter sets IsDirty to true, which is reset a few lines below
                        // once the generated key is stored.
                        try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                        // `_original` is taken after the new Id is assigned, so later updates
                        // target the generated key.
                        _original = _current;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                    });
                    break;
                default:
                    // The WHERE clause uses `_original.Id`, so a changed Id still updates the
                    // stored record. For example, if Id changes from 5 to 9, the statement sets
                    // `id`=9 WHERE `id` = 5.
                    command.CommandText = "UPDATE " + RealTableName + " SET `annee`=" + _current.Annee.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`date_debut`=" + _current.DateDebut.ToSql() + ",`date_fin`=" + _current.DateFin.ToSql() + ",`date_modif`=" + _current.DateModif.ToSql() + ",`id`=" + _current.Id.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                    // The values are copied now, so edits made while the command runs are not
                    // recorded as saved.
                    var saved = _current;
                    command.ExecuteNonQuery((result) =>
                    {
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        _original = saved;
                        RowState = RowState.Inserted;
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                    });
                    break;
            }
        }

        public override void Validate()
        {
            base.Validate();
        }
        #endregion
        #region Public Properties

        [Display(AutoGenerateField = false)]
        public int? Annee
        {
            get { return _current.Annee; }
            set
            {
                // Assigning an equal value leaves the dirty flag, errors and notifications
                // untouched; the other setters below follow the same pattern.
                if (_current.Annee == value) return;
                _current.Annee = value;
                IsDirty = true;
                ClearErrors("Annee");
                OnNotify("Annee");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                if (_current.BcId == value) return;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateDebut
        {
            get { return _current.DateDebut; }
            set
            {
                if (_current.DateDebut == value) return;
                _current.DateDebut = value;
                IsDirty = true;
                ClearErrors("DateDebut");
                OnNotify("DateDebut");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateFin
        {
            get { return _current.DateFin; }
            set
            {
                if (_current.DateFin == value) return;
                _current.DateFin = value;
                IsDirty = true;
                ClearErrors("DateFin");
                OnNotify("DateFin");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateModif
        {
            get { return _current.DateModif; }
            set
            {
                if (_current.DateModif == value) return;
                _current.DateModif = value;
                IsDirty = true;
                ClearErrors("DateModif");
                OnNotify("DateModif");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                if (_current.Id == value) return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }
        #endregion
    }
    #endregion
}
