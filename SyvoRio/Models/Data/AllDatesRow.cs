/*
 * Maps rows of the all_dates table, keyed by their date column, to editable, bindable objects that
 * load, insert, update and delete themselves through WebCommand. Each object holds its values in
 * one record struct, and BeginEdit/CancelEdit swap a boxed copy of it in and out. _originalDate
 * keeps the key as last loaded or saved, so an UPDATE still finds the stored row after Date is
 * changed. A custom loader adds a computed horaire_exists column, read through the selector hook
 * into HoraireExists.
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
    public class AllDatesRow : Row, IEditableObject
    {
        #region Generated Reader

        public const int FieldCount = 3;
        public const string SelectClause = @"SELECT t.date,t.date_end,t.date_start";        
        #endregion

        #region Generated Members

        /// <summary>
        /// Holds every column value in one struct, so a plain assignment copies the whole row state
        /// for backup and restore.
        /// </summary>
        private struct AllDatesRecord
        {
            public DateTime Date;
            public DateTime? DateEnd;
            public DateTime? DateStart;
            /// <summary>
            /// Comes from a computed column, not from the table, and is never written back by
            /// SaveAsync.
            /// </summary>
            public bool HoraireExists;
        }

        private object _backup;
        private bool _backupIsDirty;
        private AllDatesRecord _current;
        /// <summary>
        /// Stored key used in the UPDATE WHERE clause. It is set after a load or a successful save,
        /// so a changed Date can still target the old row.
        /// </summary>
        private DateTime _originalDate;

        public static string TableName;
        public static string RealTableName;

        #endregion

        #region Generated Methods

        static AllDatesRow()
        {
            TableName = "all_dates t";
            RealTableName = "all_dates";
        }

        public AllDatesRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A second BeginEdit while a backup exists is ignored, so CancelEdit always returns to
            // the state before the first BeginEdit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;

            _current = (AllDatesRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // The empty property name tells bindings that every property may have changed after
            // the restore.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while another save or delete is running is ignored, and its callback
            // never runs.
            if (IsProcessing) return;
            IsProcessing = true;

            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + 
                    " WHERE `date` = " + Extensions.ToSql(_current.Date)
            };

            command.ExecuteNonQuery(result =>
            {
                // On failure the busy flag is cleared so the row can be retried, and RowState
                // stays as it was.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public void EndEdit()
        {
            // Keeps the edited values and the IsDirty flag; only the snapshot is dropped.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<AllDatesRow>> callback, RowLoader<AllDatesRow> rowLoader = null)
        {
            // An empty Select on the loader falls back to the default column list, and Distinct
            // turns the leading SELECT into SELECT DISTINCT.
            var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the whole default " FROM all_dates t" tail, so it must
            // supply its own FROM clause and may first add extra columns.
            var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };

            command.ExecuteReader(result =>
            {
                var list = new List<AllDatesRow>();

                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;

                    while (reader.Read())
                    {
                        var row = new AllDatesRow
                        {
                            RowState = RowState.Inserted,
                            _current = new AllDatesRecord { Date = reader.GetDateTime(0), DateEnd = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1), DateStart = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2) }
                        };

                        // The selector runs before IsDirty is cleared, so any property setters it
                        // calls leave the loaded row clean.
                        if (selector != null) selector(reader, row);

                        row.Validate();
                        row.IsDirty = false;
                        row._originalDate = row._current.Date;
                        list.Add(row);
                    }
                }

                // The reader callback does not run on the dispatcher, so the finished list is
                // handed back to the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // A clean row and a deleted row both complete at once without a round trip.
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

                // A Detached row is inserted; any other state is treated as already stored and
                // updated by its original date. For example, a row loaded with date D1 and changed
                // to D2 runs SET `date`=D2 … WHERE `date`=D1.
                if (RowState == RowState.Detached)
                    command.CommandText = "INSERT INTO " + RealTableName + " (`date`,`date_end`,`date_start`) VALUES (" + 
                        Extensions.ToSql(_current.Date) + "," +
                        Extensions.ToSql(_current.DateEnd) + "," +
                        Extensions.ToSql(_current.DateStart) + ")";       
                else
                    command.CommandText = "UPDATE " + RealTableName + " SET `date`=" +
                        Extensions.ToSql(_current.Date) + ",`date_end`=" +
                        Extensions.ToSql(_current.DateEnd) + ",`date_start`=" +
                        Extensions.ToSql(_current.DateStart) + " WHERE `date` = " + Extensions.ToSql(_originalDate);
                command.ExecuteNonQuery(result => 
                { 
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                    // After a successful write, the row is marked as stored and its key is moved
                    // to the saved date, so the next UPDATE targets D2.
                    RowState = RowState.Inserted; 
                    IsProcessing = false;
                    IsDirty = false;
                    _originalDate = _current.Date;
                    if (callback != null) callback();
                });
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
        public DateTime Date
        {
            get { return _current.Date; }
            set
            {
                if (_current.Date == value) return;

                var previous = _current.Date;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                OnNotify("Date");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateEnd
        {
            get { return _current.DateEnd; }
            set
            {
                if (_current.DateEnd == value) return;

                var previous = _current.DateEnd;
                _current.DateEnd = value;
                IsDirty = true;
                ClearErrors("DateEnd");
                OnNotify("DateEnd");
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime? DateStart
        {
            get { return _current.DateStart; }
            set
            {
                if (_current.DateStart == value) return;

                var previous = _current.DateStart;
                _current.DateStart = value;
                IsDirty = true;
                ClearErrors("DateStart");
                OnNotify("DateStart");
            }
        }

        #endregion

        #region Custom Methods

		public static void LoadAsync(int bc_id, string personne, Action<List<AllDatesRow>> callback)
        {
			// The Sql starts with a comma, so the horaire_exists value becomes column 3 after the
			// three default columns. The query keeps only dates where MySQL's dayofweek returns 1
			// (Sunday), from one week ago to one year ahead, and tests each week from date to
			// date+6.
			RowLoader<AllDatesRow> rowLoader = new RowLoader<AllDatesRow> 
			{ 
				Sql = ", horaire_exists(" + Extensions.ToSql(bc_id) + "," + Extensions.ToSql(personne) + ", t.date, date_add(t.date, interval 6 day)) FROM " + TableName + " where dayofweek(t.date) = 1  and t.date > date_add(current_date, interval -1 week)  and t.date < date_add(current_date, interval 1 year) ",
                Selector = Load
			};

			LoadAsync(callback, rowLoader);
		}

		static void Load(WebReader w, AllDatesRow r)
		{
			// Reads the extra column 3 appended by the custom Sql above.
			r.HoraireExists = w.GetBool(3);
		}

		public bool HoraireExists
		{ 
			get { return _current.HoraireExists; } 
			// Unlike the table-backed properties, this setter does not mark the row dirty.
			set
			{
				if (_current.HoraireExists == value) return;

				_current.HoraireExists = value;
				OnNotify("HoraireExists");
			}
		}

        #endregion
    }

}

#pragma warning restore 1591
