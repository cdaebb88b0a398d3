/*
 * Maps rows of the anciennete_horairecode table, keyed by an integer id, to editable, bindable
 * objects that load, insert, update and delete themselves through WebCommand. All column values
 * live in one record struct. _current holds the edited values, _original holds the last loaded or
 * saved copy, and a boxed copy in _backup supports BeginEdit/CancelEdit. Saving a Detached row
 * inserts it and reads the generated id back. Any other row is updated by the id it was loaded or
 * last saved with. A custom loader filters rows by syndicat_id.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models;

namespace SyvoRio.Models.Data
{
    public class AncienneteHorairecodeRow : Row, IEditableObject
    {
        #region Generated Reader

        public const int FieldCount = 5;
        public const string SelectClause = @"SELECT t.date_debut,t.date_fin,t.horairecode_id,t.id,t.syndicat_id";        
        #endregion

        #region Generated Members

        /// <summary>
        /// Every column is nullable except Id, which is the key used by delete and update.
        /// </summary>
        private struct AncienneteHorairecodeRecord
        {
            public DateTime? DateDebut;
            public DateTime? DateFin;
            public int? HorairecodeId;
            public int Id;
            public int? SyndicatId;
        }

        private object _backup;
        private bool _backupIsDirty;
        private AncienneteHorairecodeRecord _current;
        /// <summary>
        /// Copy of the record as last loaded or saved; its Id is the key in the UPDATE WHERE
        /// clause, so changing Id still targets the stored row.
        /// </summary>
        private AncienneteHorairecodeRecord _original;

        public static string TableName;
        public static string RealTableName;

        #endregion

        #region Generated Methods

        static AncienneteHorairecodeRow()
        {
            TableName = "anciennete_horairecode t";
            RealTableName = "anciennete_horairecode";
        }

        public AncienneteHorairecodeRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // Nested BeginEdit calls are ignored while a snapshot exists, so CancelEdit returns to
            // the state before the first one.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;

            _current = (AncienneteHorairecodeRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // The empty property name refreshes every binding after the whole record is restored.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while a save or delete is in flight returns without running its
            // callback.
            if (IsProcessing) return;
            IsProcessing = true;

            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + 
                    " WHERE `id` = " + Extensions.ToSql(_current.Id)
            };

            command.ExecuteNonQuery(result =>
            {
                // A failed delete clears the busy flag and rethrows inside the callback, leaving
                // RowState unchanged.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public void EndEdit()
        {
            // Commits by dropping the snapshot; IsDirty is left as it is for SaveAsync.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<AncienneteHorairecodeRow>> callback, RowLoader<AncienneteHorairecodeRow> rowLoader = null)
        {
            // An empty loader Select uses the default five columns, and Distinct rewrites SELECT
            // to SELECT DISTINCT.
            var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the default FROM tail entirely, so it must include its own
            // FROM clause.
            var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };

            command.ExecuteReader(result =>
            {
                var list = new List<AncienneteHorairecodeRow>();

                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;

                    while (reader.Read())
                    {
                        var row = new AncienneteHorairecodeRow
                        {
                            RowState = RowState.Inserted,
                            _current = new AncienneteHorairecodeRecord { DateDebut = reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0), DateFin = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1), HorairecodeId = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2), Id = reader.GetInt32(3), SyndicatId = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4) }
                        };

                        // Runs before validation and before IsDirty is cleared, so values set by
                        // the selector do not leave the row dirty.
                        if (selector != null) selector(reader, row);

                        row.Validate();
                        row.IsDirty = false;
                        // Each loaded row starts with _original equal to its loaded values.
                        row._original = row._current;
                        list.Add(row);
                    }
                }

                // The reader callback runs off the dispatcher, so the list is handed back through
                // the UI thread's dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // Clean rows and deleted rows complete at once without any database call.
            if (!IsDirty)
            {
                if (callback != null) callback();
            }
            else if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
            }
            else
            {
                IsProcessing = true;
                var command = new WebCommand();

                if (RowState == RowState.Detached)
                {
                    // The insert sends the current Id as well, then asks the server for
                    // LAST_INSERT_ID() in the same command so the stored key can be read back.
                    command.CommandText = "INSERT INTO " + RealTableName + " (`date_debut`,`date_fin`,`horairecode_id`,`id`,`syndicat_id`) VALUES (" + 
                        Extensions.ToSql(_current.DateDebut) + "," +
                        Extensions.ToSql(_current.DateFin) + "," +
                        Extensions.ToSql(_current.HorairecodeId) + "," +
                        Extensions.ToSql(_current.Id) + "," +
                        Extensions.ToSql(_current.SyndicatId) + ");SELECT LAST_INSERT_ID();";                            
                    command.ExecuteScalar(result => 
                    { 
                        // Assigning Id raises its change notification and marks the row dirty;
                        // IsDirty is reset below once the insert has been applied.
                        try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; } 
                        // Taken after Id is set, so the next UPDATE's WHERE clause uses the id
                        // returned by the database.
                        _original = _current;
                        RowState = RowState.Inserted; 
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                    });
                }
                else
                {
                    // Updates every column, id included, matching on _original.Id. For example, a
                    // row loaded with id 5 and edited to id 7 runs SET `id`=7 … WHERE `id`=5.
                    command.CommandText = "UPDATE " + RealTableName + " SET `date_debut`=" +
                        Extensions.ToSql(_current.DateDebut) + ",`date_fin`=" +
                        Extensions.ToSql(_current.DateFin) + ",`horairecode_id`=" +
                        Extensions.ToSql(_current.HorairecodeId) + ",`id`=" +
                        Extensions.ToSql(_current.Id) + ",`syndicat_id`=" +
                        Extensions.ToSql(_current.SyndicatId) + " WHERE `id` = " + Extensions.ToSql(_original.Id);
                    // Snapshot of the values actually sent, so edits made during the round trip do
                    // not become the stored copy.
                    var saved = _current;
                    command.ExecuteNonQuery(result => 
                    { 
                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                        // After a successful update, the next UPDATE matches on the id that was
                        // just written.
                        _original = saved;

                        RowState = RowState.Inserted; 
                        IsProcessing = false;
                        IsDirty = false;
                        if (callback != null) callback();
                    });
                }
            }
        }

        #endregion

        #region Generated Validation

        public override void Validate()
        {
            base.Validate();
        }

        #endregion

        #region Generated Properties

        [Display(AutoGenerateField = false)]
        public DateTime? DateDebut
        {
            get { return _current.DateDebut; }
            set
            {
                if (_current.DateDebut == value) return;

                var previous = _current.DateDebut;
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

                var previous = _current.DateFin;
                _current.DateFin = value;
                IsDirty = true;
                ClearErrors("DateFin");
                OnNotify("DateFin");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HorairecodeId
        {
            get { return _current.HorairecodeId; }
            set
            {
                if (_current.HorairecodeId == value) return;

                var previous = _current.HorairecodeId;
                _current.HorairecodeId = value;
                IsDirty = true;
                ClearErrors("HorairecodeId");
                OnNotify("HorairecodeId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                if (_current.Id == value) return;

                var previous = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? SyndicatId
        {
            get { return _current.SyndicatId; }
            set
            {
                if (_current.SyndicatId == value) return;

                var previous = _current.SyndicatId;
                _current.SyndicatId = value;
                IsDirty = true;
                ClearErrors("SyndicatId");
                OnNotify("SyndicatId");
            }
        }

        #endregion

        #region Custom Methods

		public static void LoadAsync(int syndicatId, Action<List<AncienneteHorairecodeRow>> callback)
        {
			// Keeps the default column list and replaces only the FROM tail, adding a syndicat_id
			// filter.
			RowLoader<AncienneteHorairecodeRow> rowLoader = new RowLoader<AncienneteHorairecodeRow> { Sql = " FROM " + TableName + " WHERE syndicat_id = " + Extensions.ToSql(syndicatId) };

			LoadAsync(callback, rowLoader);
		}

        #endregion
    }

}

#pragma warning restore 1591
