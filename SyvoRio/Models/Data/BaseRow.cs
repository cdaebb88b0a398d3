/*
 * Keeps one row of the base table in memory and sends its changes to the server as SQL text
 * through WebCommand. LoadAsync reads rows into BaseRow objects, and the property setters edit the
 * private BaseRecord while tracking IsDirty and errors. SaveAsync then issues an INSERT or an
 * UPDATE depending on RowState, and DeleteAsync issues a DELETE. BeginEdit, CancelEdit and EndEdit
 * give a one-level undo over the same record. IsProcessing lets only one save or delete run at a
 * time, and _originalId holds the key the row had when last loaded or saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class BaseRow : Row, IEditableObject
	{
        /// <summary>
        /// Matches the five columns in SelectClause and in BaseRecord.
        /// </summary>
        public const int FieldCount = 5;
        /// <summary>
        /// LoadAsync reads the columns by position, 0 to 4, so this order must stay bc_id, code,
        /// description, id, statut.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.code,t.description,t.id,t.statut";

        /// <summary>
        /// Holds a boxed copy of the BaseRecord struct taken at BeginEdit. Because the record is a
        /// value type, later setter calls on _current do not change this copy.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
		private BaseRecord _current;
        /// <summary>
        /// Key the row had in the database when last loaded or saved, used in the UPDATE WHERE
        /// clause so that a changed Id can still find the old row.
        /// </summary>
        private int _originalId;

        /// <summary>
        /// Includes the alias t used by SelectClause. RealTableName is the bare name used by
        /// DELETE, INSERT and UPDATE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;

        static BaseRow()
        {
            TableName = "base t";
            RealTableName = "base";
        }

        public BaseRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit is ignored, so CancelEdit always returns to the state at the
            // first BeginEdit.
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

            // Unboxes the saved copy, and IsDirty goes back to what it was then. Validate and
            // OnNotify with an empty name then refresh the errors and bindings for every property.
            _current = (BaseRecord)_backup;

            _backup = null;
            IsDirty = _backupIsDirty;

            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while another save or delete is running is dropped, and its callback
            // never runs.
            if (IsProcessing)
            {
                return;
            }

            IsProcessing = true;

            WebCommand cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            cmd.ExecuteNonQuery(result => 
                                    {
                                        // On failure IsProcessing is reset and the exception is
                                        // rethrown, so RowState and IsDirty stay as they were.
                                        try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                                        RowState = RowState.Deleted;
                                        IsProcessing = false;
                                        IsDirty = false;

                                        if (callback != null)
                                        {
                                            callback();
                                        }
                                    });
        }

        public void EndEdit()
        {
            // Keeps the edits and only drops the backup, which lets the next BeginEdit take a
            // fresh one.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null)
            {
                RowChanged(this);
            }
        }

        public static void LoadAsync(Action<List<BaseRow>> callback, RowLoader<BaseRow> rowLoader = null)
        {
            // A custom Select must keep the same five columns in the same order, since the reader
            // uses fixed ordinals.
            string sql = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // For example, Distinct turns the default clause into "SELECT DISTINCT t.bc_id,...".
            // Without a rowLoader Sql, " FROM base t" is appended.
            sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            sql = sql + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName );
            WebCommand cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            // The reader callback is not tied to the dispatcher, so rows are built off the UI
            // thread, and only the final list is passed back through Dispatcher.BeginInvoke.
            cmd.ExecuteReader(result =>
                                  {
                                      List<BaseRow> list = new List<BaseRow>();
                                      using (WebReader dr = result.ReadResult())
                                      {
                                          Action<WebReader, BaseRow> selector = rowLoader != null ? rowLoader.Selector : null;
                                          while (dr.Read())
                                          {
                                              BaseRow item = new BaseRow();
                                              // Marks a loaded row as already stored, so SaveAsync
                                              // will UPDATE it rather than INSERT it.
                                              item.RowState = RowState.Inserted;
                                              // Fields are written straight into the record, which
                                              // bypasses the setters and their dirty and error
                                              // handling. Validate runs once at the end instead.
                                              item._current = new BaseRecord();
                                              item._current.BcId = !dr.IsDbNull(0) ? dr.GetInt32(0) : (int?)null;
                                              item._current.Code = !dr.IsDbNull(1) ? dr.GetString(1) : null;
                                              item._current.Description = !dr.IsDbNull(2) ? dr.GetString(2) : null;
                                              // id is read without a null check, so the column
                                              // must never be NULL.
                                              item._current.Id = dr.GetInt32(3);
                                              item._current.Statut = !dr.IsDbNull(4) ? dr.GetInt32(4) : (int?)null;

                                              if (selector != null)
                                              {
                                                  // Lets the caller read any extra columns of a custom
                                                  // query into the row before it is validated.
                                                  selector(dr, item);
                                              }

                                              item.Validate();
                                              // Validate and the selector may have marked the row
                                              // dirty, so the flag is cleared last, leaving a
                                              // freshly loaded row clean.
                                              item.IsDirty = false;
                                              item._originalId = item._current.Id;

                                              list.Add(item);
                                          }
                                      }

                                      System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                                  });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
            {
                return;
            }

            // A clean row and a deleted row both skip the server and call back at once.
            if (!IsDirty)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else if (RowState == RowState.Deleted)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                IsProcessing = true;

                WebCommand cmd = new WebCommand();
                if (RowState == RowState.Detached)
                {
                    cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`code`,`description`,`id`,`statut`) VALUES ("
                            + _current.BcId.ToSql() + "," + _current.Code.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();";
                    cmd.ExecuteScalar(result =>
                                          {
                                              // Assigning through the Id setter sets IsDirty, and
                                              // it is cleared just below once the generated key is
                                              // stored. A failed read leaves the row Detached and
                                              // dirty.
                                              try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                              _originalId = Id;
                                              RowState = RowState.Inserted;
                                              IsProcessing = false;
                                              IsDirty = false;

                                              if (callback != null)
                                              {
                                                  callback();
                                              }
                                          });
                }
                else
                {
                    // The WHERE uses _originalId, so an edit to Id is saved as a change of key.
                    // For example, a row loaded as 7 and edited to 9 updates where id = 7 and then
                    // remembers 9.
                    cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + 
                                      ",`code`=" + _current.Code.ToSql() + 
                                      ",`description`=" + _current.Description.ToSql() + 
                                      ",`id`=" + _current.Id.ToSql() + 
                                      ",`statut`=" + _current.Statut.ToSql() + 
                                " WHERE `id` = " + _originalId.ToSql();
                    // Captured before the async call, so an Id edit made while the command runs
                    // does not become the new _originalId.
                    int savedId = _current.Id;
                    cmd.ExecuteNonQuery(result => 
                                            {
                                                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                                _originalId = savedId;

                                                RowState = RowState.Inserted;
                                                IsProcessing = false;
                                                IsDirty = false;

                                                if (callback != null)
                                                {
                                                    callback();
                                                }
                                            } );
                }
            }
        }

        public override void Validate()
        {
            base.Validate();

            // The Math.Min bound works out to 45 characters here, and to 255 for Description
            // below. These are the same limits the Code and Description setters check.
            if (Code != null && Code.Length > Math.Min(Int32.MaxValue, 45))
            {
                AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
            }

            if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 255))
            {
                AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
            }
        }

        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                // Nullable comparison: null to null is no change, while null to 0 counts as a
                // change.
                if (_current.BcId == value)
                {
                    return;
                }

                _current.BcId = value;
                IsDirty = true;

                ClearErrors("BcId");

                OnNotify("BcId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Code
        {
            get
            {
                return _current.Code;
            }
            set
            {
                // null and "" compare equal, so setting "" on a null Code neither marks the row
                // dirty nor notifies.
                if ((_current.Code ?? "") != (value ?? ""))
                {

                    _current.Code = value;
                    IsDirty = true;

                    ClearErrors("Code");
                    // Errors for this property are cleared and then checked again on the new
                    // value, so a 46-character code gets a ContentToLong error with 45 in its
                    // text.
                    if (Code != null && Code.Length > Math.Min(Int32.MaxValue, 45))
                    {
                        AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
                    }

                    OnNotify("Code");
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get
            {
                return _current.Description;
            }
            set
            {
                if ((_current.Description ?? "") != (value ?? ""))
                {

                    _current.Description = value;
                    IsDirty = true;

                    ClearErrors("Description");
                    if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 255))
                    {
                        AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                    }

                    OnNotify("Description");
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                // Changing Id here does not touch _originalId, so SaveAsync can still locate the
                // stored row.
                if (_current.Id != value)
                {

                    _current.Id = value;
                    IsDirty = true;

                    ClearErrors("Id");

                    OnNotify("Id");
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public int? Statut
        {
            get
            {
                return _current.Statut;
            }
            set
            {
                if (_current.Statut == value)
                {
                    return;
                }

                _current.Statut = value;
                IsDirty = true;

                ClearErrors("Statut");

                OnNotify("Statut");
            }
        }

        /// <summary>
        /// Value type, so copying it into _backup makes a separate snapshot of all five fields.
        /// </summary>
        struct BaseRecord
        {
            public int? BcId;
            public string Code;
            public string Description;
            public int Id;
            public int? Statut;
        }
    }
}
