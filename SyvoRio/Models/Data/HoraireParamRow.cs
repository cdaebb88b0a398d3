/*
 * Maps horaire_param rows to an editable object with asynchronous load, save and delete through
 * WebCommand SQL. Each row holds a bc_id with an optional debut_cycle date and an optional
 * horaire_cycle integer. bc_id is the key: DELETE finds the row by the current BcId, and UPDATE
 * finds it by _original.BcId, so a changed BcId overwrites the stored one. _current holds the live
 * values, _original the values last loaded or saved, and _backup the BeginEdit snapshot restored
 * by CancelEdit. LoadHoraireParam filters by bc_id and goes through the generic LoadAsync, which
 * reads columns by position and delivers the list on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class HoraireParamRow : Row, System.ComponentModel.IEditableObject
    {
        public const int FieldCount = 3;

        /// <summary>
        /// The column order fixes the reader positions in LoadAsync: 0 bc_id, 1 debut_cycle, 2
        /// horaire_cycle.
        /// </summary>
        public const string SelectClause = @"SELECT t.bc_id,t.debut_cycle,t.horaire_cycle";

        /// <summary>
        /// A boxed copy of _current while an edit is open, null otherwise. Boxing copies the
        /// struct, so later edits leave the snapshot unchanged.
        /// </summary>
        object _backup = null;
        /// <summary>
        /// IsDirty as it was at BeginEdit; CancelEdit restores it with _backup.
        /// </summary>
        bool _backupIsDirty;

        /// <summary>
        /// A value type, so every assignment copies all fields. The nullable fields carry NULL
        /// columns as null.
        /// </summary>
        private struct HoraireParamRecord
        {
            public int BcId;
            public Nullable<DateTime> DebutCycle;
            public Nullable<Int32> HoraireCycle;
        }

        private HoraireParamRecord _current;

        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private HoraireParamRecord _original;

        public static string TableName = @"horaire_param t";
        public static string RealTableName = @"horaire_param";

        static HoraireParamRow()
        {
        }

        public HoraireParamRow()
        {
            Validate();
        }

        /// <summary>
        /// Returns early when an edit is already open, so the first snapshot is kept.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and dirty flag, then re-validates. Without an open edit it does
        /// nothing.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;
            _current = (HoraireParamRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Dropped without a callback while another save or delete is pending. A failing ReadResult
        /// clears IsProcessing and rethrows. Otherwise the row becomes Deleted, and SaveAsync then
        /// only calls back.
        /// </summary>
        public void DeleteAsync(System.Action callback)
        {
            if (IsProcessing)
                return;
            IsProcessing = true;

            WebCommand cmd = new WebCommand
            {
                CommandText = @"DELETE FROM " + RealTableName
                + " WHERE `bc_id` = " + _current.BcId.ToSql()
            };

            cmd.ExecuteNonQuery(
            result =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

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
        /// The first three result columns must follow SelectClause's order. Columns 1 and 2 are
        /// checked with IsDbNull, so a NULL becomes null instead of being read as a value.
        /// </summary>
        public static void LoadAsync(System.Action<List<HoraireParamRow>> callback, RowLoader<HoraireParamRow> rowLoader = null)
        {
            string select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            if (rowLoader != null && rowLoader.Distinct)
                select = select.Replace("SELECT", "SELECT DISTINCT");
            string sql = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
            WebCommand cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };

            cmd.ExecuteReader(
            result =>
            {
                List<HoraireParamRow> list = new List<HoraireParamRow>();
                using (WebReader reader = result.ReadResult())
                {
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        HoraireParamRow item = new HoraireParamRow
                        {
                            RowState = RowState.Inserted,
                            _current = new HoraireParamRecord{
                                    BcId = reader.GetInt32(0),
                                    DebutCycle = reader.IsDbNull(1) ? (DateTime?)null : reader.GetDateTime(1),
                                    HoraireCycle = reader.IsDbNull(2) ? (Int32?)null : reader.GetInt32(2)
                            }
                        };
                        if (selector != null) selector(reader, item);
                        item.Validate();
                        item.IsDirty = false;
                        item._original = item._current;
                        list.Add(item);
                    }
                }

                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// A clean or Deleted row calls back at once. A Detached row is inserted with the BcId the
        /// caller set, and nothing is read back. Any other row is updated where bc_id equals the
        /// last stored BcId.
        /// </summary>
        public void SaveAsync(System.Action callback)
        {
            if (IsProcessing)
                return;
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

            WebCommand cmd = new WebCommand();
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = @"INSERT INTO " + RealTableName
                + " (`bc_id`,`debut_cycle`,`horaire_cycle`) VALUES ("
                    + _current.BcId.ToSql()
                    + "," + _current.DebutCycle.ToSql()
                    + "," + _current.HoraireCycle.ToSql()
                + ")";
            }
            else
            {
                cmd.CommandText = @"UPDATE " + RealTableName
                + " SET `bc_id`=" + _current.BcId.ToSql()
                + ",`debut_cycle`=" + _current.DebutCycle.ToSql()
                + ",`horaire_cycle`=" + _current.HoraireCycle.ToSql()
                + " WHERE `bc_id` = " + _original.BcId.ToSql();
            }
            // Both branches share this completion. Copying the record at send time keeps _original
            // equal to what was written, even if properties change before the reply.
            var saved = _current;
            cmd.ExecuteNonQuery(result => {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Adds no rules beyond base.Validate, so DebutCycle and HoraireCycle may both be null.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

        }


		[Display(AutoGenerateField=false)]
        public int BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                if (_current.BcId == value)
                    return;

                int oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

		[Display(AutoGenerateField=false)]
        public Nullable<DateTime> DebutCycle
        {
            get
            {
                return _current.DebutCycle;
            }
            set
            {
                // Returns early when both values are null or both hold equal dates. Null against a
                // value counts as a change, so setting a stored date to null marks the row dirty
                // and notifies.
                if ((_current.DebutCycle != null  && value != null && _current.DebutCycle == value) || (_current.DebutCycle == null && value == null ))
                    return;

                Nullable<DateTime> oldValue = _current.DebutCycle;
                _current.DebutCycle = value;
                IsDirty = true;
                ClearErrors("DebutCycle");
                OnNotify("DebutCycle");
            }
        }

		[Display(AutoGenerateField=false)]
        public Nullable<Int32> HoraireCycle
        {
            get
            {
                return _current.HoraireCycle;
            }
            set
            {
                // Same rule as DebutCycle: moving from 2 to null, or from null to 2, marks the row
                // dirty.
                if ((_current.HoraireCycle != null && value != null && _current.HoraireCycle == value)||(_current.HoraireCycle == null && value == null ))
                    return;

                Nullable<Int32> oldValue = _current.HoraireCycle;
                _current.HoraireCycle = value;
                IsDirty = true;
                ClearErrors("HoraireCycle");
                OnNotify("HoraireCycle");
            }
        }
        /// <summary>
        /// Chargement des paramétres de cycle
        /// </summary>
        /// <param name="callback"></param>
        public static void LoadHoraireParam(int bc_id,System.Action<System.Collections.Generic.List<HoraireParamRow>> callback){
            // The Selector is the empty Load, so rows hold only the three selected columns, and
            // the lambda forwards the list unchanged. An empty list means no row exists for bc_id.
            RowLoader<HoraireParamRow> rw = new RowLoader<HoraireParamRow>
            {
                Sql = " FROM " + TableName +" where bc_id = "+bc_id.ToSql(),
                Selector = Load
            };
            LoadAsync(rows =>
                {
                    callback(rows);
                },
                rw
                );
        }

        /// <summary>
        /// Runs for each row after its columns are read. Its empty body leaves the row as it was
        /// read.
        /// </summary>
        private static void Load(WebReader w, HoraireParamRow r)
        {
        }
    }
}
