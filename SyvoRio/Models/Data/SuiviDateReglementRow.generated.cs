/*
 * Maps rows of the suivi_date_reglement table to an editable row object that is read through
 * WebCommand and written back with SQL text built from its values. Each row keeps two copies of
 * its data. The properties edit `_current`, while `_original` holds the values last read from or
 * written to the database, and a boxed copy serves IEditableObject edit sessions. LoadAsync builds
 * the SELECT, fills the rows and hands the list to the dispatcher. SaveAsync chooses INSERT for
 * Detached rows and UPDATE otherwise, and DeleteAsync removes by id. IsProcessing stops a second
 * save or delete from starting while one is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows;

using SyvoRio.Helpers;
using SyvoRio.Models;
namespace SyvoRio.Models.Data
{
    public class SuiviDateReglementRow : Row, IEditableObject
    {
        public const int FieldCount = 4;

        /// <summary>
        /// Column order here must match the reader ordinals 0 to 3 used in LoadAsync, so reordering
        /// or adding columns means changing both.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.id,t.reglement_detail_id,t.suivi_date_id";

        /// <summary>
        /// Because this is a struct, assigning it to `_backup` or `_original` copies all four
        /// fields, so later property sets leave those snapshots unchanged.
        /// </summary>
        struct SuiviDateReglementRecord
        {
            public int? BcId;
            public int Id;
            public int? ReglementDetailId;
            public string SuiviDateId;
        }

        /// <summary>
        /// TableName carries the alias `t` that the `t.` prefixes in SelectClause rely on, and
        /// RealTableName has no alias, for use in INSERT, UPDATE and DELETE.
        /// </summary>
        static SuiviDateReglementRow()
        {
            TableName = "suivi_date_reglement t";
            RealTableName = "suivi_date_reglement";
        }

        /// <summary>
        /// Null means no edit session is open. Otherwise it holds a boxed copy of `_current` taken
        /// at BeginEdit.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private SuiviDateReglementRecord _current;
        /// <summary>
        /// The UPDATE's WHERE uses `_original.Id`, so a row whose Id was edited still targets the
        /// stored record.
        /// </summary>
        private SuiviDateReglementRecord _original;

        public static string TableName;
        public static string RealTableName;

        /// <summary>
        /// Runs the checks on the default values, so a new row starts with its error set in place.
        /// Here a null SuiviDateId counts as length 0 and adds no error.
        /// </summary>
        public SuiviDateReglementRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, so CancelEdit always restores the state from the
            // first call.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if(_backup == null)
                return;

            // Validate runs again because the errors were computed against the edited values that
            // are being discarded.
            _current = (SuiviDateReglementRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while another operation is pending returns without running the callback.
            if(IsProcessing)
                return;

            IsProcessing = true;
            var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            cmd.ExecuteNonQuery(result =>
                                      {
                                          // On failure IsProcessing is cleared before rethrowing,
                                          // so the row can be retried. RowState and IsDirty stay
                                          // unchanged.
                                          try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                                          // Once marked Deleted, a later SaveAsync does nothing
                                          // but run its callback.
                                          RowState = RowState.Deleted;
                                          IsProcessing = false;
                                          IsDirty = false;

                                          if(callback != null)
                                              callback();
                                      });
        }

        public void EndEdit()
        {
            // Keeps the edited values and the dirty flag and only drops the snapshot.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if(RowChanged != null)
                RowChanged(this);
        }

        public static void LoadAsync(Action<List<SuiviDateReglementRow>> callback, RowLoader<SuiviDateReglementRow> rowLoader = null)
        {
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // Replace changes every occurrence of the text. For example, with Distinct set,
            // "SELECT t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...".
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // With no loader this gives SelectClause + " FROM suivi_date_reglement t". A loader's
            // Sql replaces the whole tail, so it must supply its own " FROM ...".
            var sql = select + (String.IsNullOrEmpty(rowLoader == null ? null : rowLoader.Sql) ? " FROM "+TableName : rowLoader.Sql);

            // The callback for the whole list is posted to the dispatcher explicitly at the end of
            // the reader callback.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
                                      {
                                          var reader = result.ReadResult();
                                          var list = new List<SuiviDateReglementRow>();
                                          try
                                          {
                                              var selector = rowLoader == null ? null : rowLoader.Selector;

                                              while(reader.Read())
                                              {
                                                  // The nullable columns are checked with IsDbNull
                                                  // first. Id is read directly. Inserted marks the row
                                                  // as already stored, so a later save issues an
                                                  // UPDATE.
                                                  var row = new SuiviDateReglementRow { RowState = RowState.Inserted, _current = new SuiviDateReglementRecord { BcId = reader.IsDbNull(0) ? null : (int?)reader.GetInt32(0), Id = reader.GetInt32(1), ReglementDetailId = reader.IsDbNull(2) ? null : (int?)reader.GetInt32(2), SuiviDateId = reader.IsDbNull(3) ? null : reader.GetString(3) } };

                                                  // The selector can read extra columns and set
                                                  // properties on the row. Those setters mark the row
                                                  // dirty, which the next lines undo.
                                                  if(selector != null)
                                                      selector(reader, row);

                                                  row.Validate();
                                                  row.IsDirty = false;
                                                  row._original = row._current;
                                                  list.Add(row);
                                              }
                                          }
                                          finally
                                          {
                                              // The reader is disposed even if a read throws. In
                                              // that case the callback is never posted.
                                              if(reader != null) reader.Dispose();
                                          }
                                          Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                      });
        }

        public void SaveAsync(Action callback)
        {
            if(IsProcessing)
                return;

            // An unchanged row, or one already deleted, completes at once by running the callback
            // without a round trip.
            if(!IsDirty)
            {
                if(callback != null)
                    callback();

                return;
            }

            if(RowState == RowState.Deleted)
            {
                if(callback != null)
                    callback();

                return;
            }

            IsProcessing = true;

            var command = new WebCommand();

            // Detached means the row was never stored. The statement also returns
            // LAST_INSERT_ID(), the key the database generated.
            if(RowState == RowState.Detached)
            {
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`id`,`reglement_detail_id`,`suivi_date_id`) VALUES (" + _current.BcId.ToSql() + "," + _current.Id.ToSql() + "," + _current.ReglementDetailId.ToSql() + "," + _current.SuiviDateId.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                                          {
                                              // The key is written through the Id setter, which
                                              // sets IsDirty. That is why IsDirty is cleared after
                                              // `_original` and RowState are updated.
                                              try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                              _original = _current;
                                              RowState = RowState.Inserted;

                                              IsProcessing = false;
                                              IsDirty = false;

                                              if(callback != null)
                                                  callback();
                                          });
            }
            else
            {
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`reglement_detail_id`=" + _current.ReglementDetailId.ToSql() + ",`suivi_date_id`=" + _current.SuiviDateId.ToSql() + " WHERE `id` = "+ _original.Id.ToSql();
                // The values are captured before sending, so `_original` records what the UPDATE
                // wrote even if properties change while the request is pending.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                                             {
                                                 try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                                 _original = saved;

                                                 RowState = RowState.Inserted;
                                                 IsProcessing = false;
                                                 IsDirty = false;

                                                 if(callback != null)
                                                     callback();
                                             });
            }
        }

        public override void Validate()
        {
            base.Validate();

            // The limit works out to 255. A string of 256 characters gets the ContentToLong error,
            // and null is treated as length 0.
            if((SuiviDateId ?? "").Length > Math.Min(Int32.MaxValue, 255))
                AddError("SuiviDateId", String.Format(ErrorResources.ContentToLong, 255));
        }

        [DisplayAttribute(AutoGenerateField = false)]
        public int? BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                // Setting the same value returns early, without marking the row dirty or raising a
                // notification.
                if(_current.BcId == value)
                    return;

                var oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;

                ClearErrors("BcId");

                OnNotify("BcId");
            }
        }

        [DisplayAttribute(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                if(_current.Id == value)
                    return;

                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;

                ClearErrors("Id");

                OnNotify("Id");
            }
        }

        [DisplayAttribute(AutoGenerateField = false)]
        public int? ReglementDetailId
        {
            get
            {
                return _current.ReglementDetailId;
            }
            set
            {
                if(_current.ReglementDetailId == value)
                    return;

                var oldValue = _current.ReglementDetailId;
                _current.ReglementDetailId = value;
                IsDirty = true;

                ClearErrors("ReglementDetailId");

                OnNotify("ReglementDetailId");
            }
        }

        [DisplayAttribute(AutoGenerateField = false)]
        public string SuiviDateId
        {
            get
            {
                return _current.SuiviDateId;
            }
            set
            {
                // Null and empty are treated as equal, so switching between them neither marks the
                // row dirty nor notifies.
                if((_current.SuiviDateId ?? "") == (value ?? ""))
                    return;

                if((_current.SuiviDateId == "" ? null : _current.SuiviDateId) == (value == "" ? null : value))
                    return;

                var oldValue  =_current.SuiviDateId;
                _current.SuiviDateId = value;
                IsDirty = true;

                ClearErrors("SuiviDateId");

                // ClearErrors removed every error for this property, so the length check has to
                // run again here.
                if((SuiviDateId ?? "").Length > Math.Min(Int32.MaxValue, 255))
                    AddError("SuiviDateId", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("SuiviDateId");
            }
        }

        public static void LoadAsync(string suiviDateId, Action<List<SuiviDateReglementRow>> callback)
        {
            // The id is converted with ToSql before it is added to the WHERE clause, and the
            // loader keeps the default column list.
            var rowLoader = new RowLoader<SuiviDateReglementRow> { Sql = " FROM "+TableName+" WHERE suivi_date_id = " + suiviDateId.ToSql() };

            LoadAsync(callback,rowLoader);
        }
    }
}
