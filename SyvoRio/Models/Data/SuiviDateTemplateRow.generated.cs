/*
 * Maps rows of the suivi_date_template table, a two-column pair of SuiviDateId and
 * SuiviTemplateId, to an editable row object. The pair acts as the row's key. Delete and update
 * both match on the two columns, and inserts fetch no generated id. Loading, edit sessions and the
 * IsProcessing guard follow the same pattern as the other row classes: `_current` is edited, and
 * `_original` holds the values last known to be stored. SuiviDateId is mandatory and limited to
 * 255 characters.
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
    public class SuiviDateTemplateRow : Row, IEditableObject
    {
        public const int FieldCount = 2;

        /// <summary>
        /// LoadAsync reads ordinal 0 as a string and ordinal 1 as an int, so this order must be
        /// kept.
        /// </summary>
        public const string SelectClause = "SELECT t.suivi_date_id,t.suivi_template_id";

        struct SuiviDateTemplateRecord
        {
            public string SuiviDateId;
            public int SuiviTemplateId;
        }

        static SuiviDateTemplateRow()
        {
            TableName = "suivi_date_template t";
            RealTableName = "suivi_date_template";
        }

        /// <summary>
        /// Null means no edit session is open. Otherwise it holds a boxed copy of `_current`.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private SuiviDateTemplateRecord _current;
        private SuiviDateTemplateRecord _original;

        public static string TableName;
        public static string RealTableName;

        /// <summary>
        /// SuiviDateId defaults to null, so a new row starts with the MandatoryField error until a
        /// value is set.
        /// </summary>
        public SuiviDateTemplateRow()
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

            // Validate runs again after the restore because the errors reflected the discarded
            // values.
            _current = (SuiviDateTemplateRecord)_backup;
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
            // The row to delete is matched by both columns, using the values in `_current`.
            var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `suivi_date_id` = " + _current.SuiviDateId.ToSql() + " AND `suivi_template_id` = " + _current.SuiviTemplateId.ToSql() };
            cmd.ExecuteNonQuery(result =>
                                      {
                                          // IsProcessing is cleared before rethrowing, so a failed
                                          // delete can be retried.
                                          try { result.ReadResult(); } catch { IsProcessing = false; throw; }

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

        public static void LoadAsync(Action<List<SuiviDateTemplateRow>> callback, RowLoader<SuiviDateTemplateRow> rowLoader = null)
        {
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // Replace changes every "SELECT" in the text. With Distinct set, the clause becomes
            // "SELECT DISTINCT t.suivi_date_id,...".
            select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // With no loader this gives SelectClause + " FROM suivi_date_template t". A loader's
            // Sql must begin with its own FROM.
            var sql = select + (String.IsNullOrEmpty(rowLoader == null ? null : rowLoader.Sql) ? " FROM "+TableName : rowLoader.Sql);

            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
                                      {
                                          var reader = result.ReadResult();
                                          var list = new List<SuiviDateTemplateRow>();
                                          try
                                          {
                                              var selector = rowLoader == null ? null : rowLoader.Selector;

                                              while(reader.Read())
                                              {
                                                  // Neither column is checked with IsDbNull before it
                                                  // is read.
                                                  var row = new SuiviDateTemplateRow { RowState = RowState.Inserted, _current = new SuiviDateTemplateRecord { SuiviDateId = reader.GetString(0), SuiviTemplateId = reader.GetInt32(1) } };

                                                  // The selector may set properties, which marks the
                                                  // row dirty. IsDirty is reset right after.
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
                                              // The reader is disposed even if a read throws, and
                                              // in that case the callback is never posted.
                                              if(reader != null) reader.Dispose();
                                          }
                                          Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                      });
        }

        public void SaveAsync(Action callback)
        {
            if(IsProcessing)
                return;

            // An unchanged or already deleted row runs its callback at once, without a round trip.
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

            // The values are captured before sending, so both branches set `_original` to exactly
            // what was written, even if properties change while the request is pending.
            var saved = _current;
            var command = new WebCommand();

            if(RowState == RowState.Detached)
            {
                // Both columns are supplied here, so no generated key is read back.
                command.CommandText = "INSERT INTO " + RealTableName + " (`suivi_date_id`,`suivi_template_id`) VALUES (" + _current.SuiviDateId.ToSql() + "," + _current.SuiviTemplateId.ToSql() + ")";
                command.ExecuteNonQuery(result =>
                                            {
                                                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                                RowState = RowState.Inserted;
                                                _original = saved;

                                                IsProcessing = false;
                                                IsDirty = false;

                                                if(callback != null)
                                                    callback();
                                            });
            }
            else
            {
                // The WHERE clause uses the `_original` pair, so changing either key column still
                // updates the stored row.
                command.CommandText = "UPDATE " + RealTableName + " SET `suivi_date_id`=" + _current.SuiviDateId.ToSql() + ",`suivi_template_id`=" + _current.SuiviTemplateId.ToSql() + " WHERE `suivi_date_id` = " + _original.SuiviDateId.ToSql() + " AND `suivi_template_id` = " + _original.SuiviTemplateId.ToSql();
                command.ExecuteNonQuery(result =>
                                             {
                                                 try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                                                 RowState = RowState.Inserted;
                                                 _original = saved;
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

            // Null, empty or whitespace-only values all count as missing. A null value passes the
            // length check as length 0.
            if(String.IsNullOrWhiteSpace(SuiviDateId))
                AddError("SuiviDateId", ErrorResources.MandatoryField);

            if((SuiviDateId ?? "").Length > Math.Min(Int32.MaxValue, 255))
                AddError("SuiviDateId", String.Format(ErrorResources.ContentToLong, 255));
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

                // ClearErrors removed every error for this property, so both checks run again, and
                // a value can collect both errors.
                if(String.IsNullOrWhiteSpace(SuiviDateId))
                    AddError("SuiviDateId", ErrorResources.MandatoryField);

                if((SuiviDateId ?? "").Length > Math.Min(Int32.MaxValue, 255))
                    AddError("SuiviDateId", String.Format(ErrorResources.ContentToLong, 255));

                OnNotify("SuiviDateId");
            }
        }

        [DisplayAttribute(AutoGenerateField = false)]
        public int SuiviTemplateId
        {
            get
            {
                return _current.SuiviTemplateId;
            }
            set
            {
                // Setting the same value returns early, without marking the row dirty or raising a
                // notification.
                if(_current.SuiviTemplateId == value)
                    return;

                var oldValue = _current.SuiviTemplateId;
                _current.SuiviTemplateId = value;
                IsDirty = true;

                ClearErrors("SuiviTemplateId");

                OnNotify("SuiviTemplateId");
            }
        }

        public static void LoadSuiviAsync(string suivi_date_id, Action<List<SuiviDateTemplateRow>> callback)
        {
            // The id is converted with ToSql and placed in the WHERE clause, and the default
            // column list is kept.
            var rowLoader = new RowLoader<SuiviDateTemplateRow> { Sql = " FROM "+TableName+" WHERE suivi_date_id = " + suivi_date_id.ToSql() };

            LoadAsync(callback,rowLoader);
        }
    }
}
