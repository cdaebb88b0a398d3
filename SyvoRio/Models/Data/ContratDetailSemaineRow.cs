/*
 * Holds one row of the contrat_detail_semaine table and moves it to and from the server as
 * WebCommand SQL text. The row has a contract-detail id, a week number, a person id and one
 * nullable integer per weekday. LoadAsync builds rows straight from reader columns and snapshots
 * them into _original. Property setters change _current, mark the row dirty and check the length
 * rule. SaveAsync sends an INSERT for detached rows or an UPDATE keyed on _original.Id,
 * DeleteAsync removes by the current Id, and IsProcessing stops a second save or delete while one
 * is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    public partial class ContratDetailSemaineRow : Row, IEditableObject
    {
        /// <summary>
        /// Matches the eleven columns of SelectClause, which LoadAsync reads as ordinals 0 to 10 in
        /// that same order.
        /// </summary>
        public const int FieldCount = 11;

        /// <summary>
        /// Column order here fixes the reader ordinals used in LoadAsync, so adding or reordering a
        /// column means changing both together; the t prefix relies on the alias that TableName
        /// supplies.
        /// </summary>
        public const string SelectClause = "SELECT " + 
                                           "t.contrat_detail_id," +
                                           "t.dimanche," +
                                           "t.id," +
                                           "t.jeudi," +
                                           "t.lundi," +
                                           "t.mardi," +
                                           "t.mercredi," +
                                           "t.personne_id," +
                                           "t.samedi," +
                                           "t.semaine," +
                                           "t.vendredi" + "";

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; boxing copies the struct, so later edits to
        /// _current leave it untouched. Null means no edit is pending.
        /// </summary>
        object _backup;

        /// <summary>
        /// IsDirty as it was at BeginEdit, restored by CancelEdit so undoing an edit on a clean row
        /// leaves it clean again.
        /// </summary>
        bool _backupIsDirty;

        /// <summary>
        /// Live values read and written by the properties and sent by SaveAsync and DeleteAsync.
        /// </summary>
        ContratDetailSemaineRecord _current;
        /// <summary>
        /// Values as last loaded or saved; only its Id is used, as the key in the UPDATE WHERE
        /// clause, so a row whose Id was edited still updates the stored record.
        /// </summary>
        ContratDetailSemaineRecord _original;

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> ContratDetailId
        {
            get
            {
                return _current.ContratDetailId;
            }
            set
            {
                  // Equal values, null against null included, return early so a no-op assignment
                  // raises no dirty flag and no notification; the other int setters follow the
                  // same pattern.
                  if (_current.ContratDetailId == value) return;

                _current.ContratDetailId = value;
                // This flag is what SaveAsync checks before sending anything.
                IsDirty = true;
                ClearErrors("ContratDetailId");

                OnNotify("ContratDetailId");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Dimanche
        {
            get
            {
                return _current.Dimanche;
            }
            set
            {
                  if (_current.Dimanche == value) return;

                _current.Dimanche = value;
                IsDirty = true;
                ClearErrors("Dimanche");

                OnNotify("Dimanche");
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
                  // Changing Id marks the row dirty like any column; on save the UPDATE writes the
                  // new id while matching the old one through _original.Id.
                  if (_current.Id == value) return;

                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");

                OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Jeudi
        {
            get
            {
                return _current.Jeudi;
            }
            set
            {
                  if (_current.Jeudi == value) return;

                _current.Jeudi = value;
                IsDirty = true;
                ClearErrors("Jeudi");

                OnNotify("Jeudi");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Lundi
        {
            get
            {
                return _current.Lundi;
            }
            set
            {
                  if (_current.Lundi == value) return;

                _current.Lundi = value;
                IsDirty = true;
                ClearErrors("Lundi");

                OnNotify("Lundi");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Mardi
        {
            get
            {
                return _current.Mardi;
            }
            set
            {
                  if (_current.Mardi == value) return;

                _current.Mardi = value;
                IsDirty = true;
                ClearErrors("Mardi");

                OnNotify("Mardi");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Mercredi
        {
            get
            {
                return _current.Mercredi;
            }
            set
            {
                  if (_current.Mercredi == value) return;

                _current.Mercredi = value;
                IsDirty = true;
                ClearErrors("Mercredi");

                OnNotify("Mercredi");
            }
        }

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }
            set
            {
                  // Null and empty string count as the same value, so replacing null with "" or
                  // the reverse changes nothing and leaves the row clean.
                  if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value)) return;
                  if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;

                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                // A value over 255 characters is still stored; the error is only recorded
                // alongside it.
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));

                OnNotify("PersonneId");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Samedi
        {
            get
            {
                return _current.Samedi;
            }
            set
            {
                  if (_current.Samedi == value) return;

                _current.Samedi = value;
                IsDirty = true;
                ClearErrors("Samedi");

                OnNotify("Samedi");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Semaine
        {
            get
            {
                return _current.Semaine;
            }
            set
            {
                  if (_current.Semaine == value) return;

                _current.Semaine = value;
                IsDirty = true;
                ClearErrors("Semaine");

                OnNotify("Semaine");
            }
        }

        [Display(AutoGenerateField = false)]
        public System.Nullable<int> Vendredi
        {
            get
            {
                return _current.Vendredi;
            }
            set
            {
                  if (_current.Vendredi == value) return;

                _current.Vendredi = value;
                IsDirty = true;
                ClearErrors("Vendredi");

                OnNotify("Vendredi");
            }
        }

        /// <summary>
        /// Plain value type, so assigning it to _backup, _original or saved takes an independent
        /// copy of all eleven fields.
        /// </summary>
        struct ContratDetailSemaineRecord
        {
            public System.Nullable<int> ContratDetailId;
            public System.Nullable<int> Dimanche;
            public int Id;
            public System.Nullable<int> Jeudi;
            public System.Nullable<int> Lundi;
            public System.Nullable<int> Mardi;
            public System.Nullable<int> Mercredi;
            public string PersonneId;
            public System.Nullable<int> Samedi;
            public System.Nullable<int> Semaine;
            public System.Nullable<int> Vendredi;
        }


        /// <summary>
        /// The aliased form follows FROM in SELECTs so the t.-prefixed column list resolves;
        /// RealTableName is used in INSERT, UPDATE and DELETE, where no alias is written.
        /// </summary>
        public static string TableName = "contrat_detail_semaine t";
        public static string RealTableName = "contrat_detail_semaine";

        public ContratDetailSemaineRow()
        {
            // Runs the length rule at once, so a new row starts with its error state filled in.
            Validate();
        }


        public void BeginEdit()
        {
            // A second BeginEdit while an edit is pending keeps the first snapshot, so CancelEdit
            // goes back to the state before the first call.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            // Restores the snapshot values; errors are then recomputed, and an empty property name
            // is passed so one notification covers every field.
            _current = (ContratDetailSemaineRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            // Returns without calling back while a save or delete is running, so callers cannot
            // count on the callback in that case.
            if (IsProcessing) return;
            IsProcessing = true;

            var cmd = new WebCommand
            {
                CommandText =
                    "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql(),
            };

            cmd.ExecuteNonQuery(result =>
                                {
                                    // On failure IsProcessing is cleared before rethrowing, so the
                                    // row can be retried with its state unchanged; the callback
                                    // runs only on success.
                                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                                    // Once Deleted, a later SaveAsync sends nothing and just calls
                                    // back.
                                    RowState = RowState.Deleted;
                                    IsProcessing = false;
                                    IsDirty = false;
                                    if (callback != null) callback();
                                });
        }

        public void EndEdit()
        {
            // Keeps the edited values and dirty flag and only drops the snapshot; nothing reaches
            // the server until SaveAsync.
            _backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            // Raises RowChanged with this row only when a handler is attached.
            if (RowChanged != null) RowChanged(this);
        }

        public static void LoadAsync(Action<List<ContratDetailSemaineRow>> callback, RowLoader<ContratDetailSemaineRow> rowLoader = null)
        {
            // A non-empty loader Select replaces the default column list; with Distinct set, every
            // "SELECT" in it becomes "SELECT DISTINCT", so "SELECT t.contrat_detail_id,..." turns
            // into "SELECT DISTINCT t.contrat_detail_id,...".
            string sqlSelect = rowLoader != null && rowLoader.Select != ""? rowLoader.Select : SelectClause;
            sqlSelect = sqlSelect.Replace("SELECT", rowLoader != null && rowLoader.Distinct? "SELECT DISTINCT" : "SELECT");

            // A non-empty loader Sql replaces the whole FROM part, so it must name the table
            // itself and keep the t alias the column list uses.
            string sql = sqlSelect + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };
            // The reader callback is not synchronized with the dispatcher, so the list is built
            // off the UI thread and handed to callback through Dispatcher.BeginInvoke at the end.
            cmd.ExecuteReader(result =>
                {
                    var list = new List<ContratDetailSemaineRow>();

                    using (var reader = result.ReadResult())
                    {
                        var _loader = rowLoader == null? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            // Fields go straight into _current, bypassing the setters, so loading
                            // raises no notifications; RowState Inserted marks the row as already
                            // stored.
                            var row = new ContratDetailSemaineRow()
                            {
                                RowState = RowState.Inserted,
                                _current = new ContratDetailSemaineRecord()
                                {
                                    ContratDetailId = reader.IsDbNull(0)? (System.Nullable<int>) null : reader.GetInt32(0),
                                    Dimanche = reader.IsDbNull(1)? (System.Nullable<int>) null : reader.GetInt32(1),
                                    Id = reader.GetInt32(2),
                                    Jeudi = reader.IsDbNull(3)? (System.Nullable<int>) null : reader.GetInt32(3),
                                    Lundi = reader.IsDbNull(4)? (System.Nullable<int>) null : reader.GetInt32(4),
                                    Mardi = reader.IsDbNull(5)? (System.Nullable<int>) null : reader.GetInt32(5),
                                    Mercredi = reader.IsDbNull(6)? (System.Nullable<int>) null : reader.GetInt32(6),
                                    PersonneId = reader.IsDbNull(7) ? null : reader.GetString(7),
                                    Samedi = reader.IsDbNull(8)? (System.Nullable<int>) null : reader.GetInt32(8),
                                    Semaine = reader.IsDbNull(9)? (System.Nullable<int>) null : reader.GetInt32(9),
                                    Vendredi = reader.IsDbNull(10)? (System.Nullable<int>) null : reader.GetInt32(10),
                                }
                            };

                            // The selector gets the same reader and row, so it can read columns
                            // past ordinal 10 and fill extra data before validation.
                            if (_loader != null) _loader(reader, row);
                            row.Validate();
                            // Cleared after the selector and Validate, since either may go through
                            // setters that mark the row dirty; _original is then snapshotted so
                            // later UPDATEs key on the loaded id.
                            row.IsDirty = false;
                            row._original = row._current;

                            list.Add(row);
                        }
                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // A clean row sends nothing and still calls back.
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }
    
            // A deleted row is never reinserted; the caller just gets its callback.
            if (RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;

            var cmd = new WebCommand();

            // Detached rows are inserted with every column, id included, and the same command
            // reads back LAST_INSERT_ID as the new key.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText =
                    @"INSERT INTO " + RealTableName + @" (`contrat_detail_id`,`dimanche`,`id`,`jeudi`,`lundi`,`mardi`,`mercredi`,`personne_id`,`samedi`,`semaine`,`vendredi`) VALUES (" +
                    _current.ContratDetailId.ToSql() + @"," + 
                    _current.Dimanche.ToSql() + @"," + 
                    _current.Id.ToSql() + @"," + 
                    _current.Jeudi.ToSql() + @"," + 
                    _current.Lundi.ToSql() + @"," + 
                    _current.Mardi.ToSql() + @"," + 
                    _current.Mercredi.ToSql() + @"," + 
                    _current.PersonneId.ToSql() + @"," + 
                    _current.Samedi.ToSql() + @"," + 
                    _current.Semaine.ToSql() + @"," + 
                    _current.Vendredi.ToSql() + @");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                              {
                                  // Id is set through its setter, which marks the row dirty, so
                                  // IsDirty must be cleared after it; _original is copied after Id
                                  // so the next UPDATE matches the id the server returned.
                                  try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                  _original = _current;

                                  RowState = RowState.Inserted;
                                  IsProcessing = false;
                                  IsDirty = false;
                                  if (callback != null) callback();
                              });
            }
            else
            {
                // Every column is written, id included, and the record is matched on _original.Id,
                // so an edited Id moves the record to the new key.
                cmd.CommandText =
                    "UPDATE " + RealTableName + " SET " +
                    "`contrat_detail_id`=" + _current.ContratDetailId.ToSql() +
                    ",`dimanche`=" + _current.Dimanche.ToSql() +
                    ",`id`=" + _current.Id.ToSql() +
                    ",`jeudi`=" + _current.Jeudi.ToSql() +
                    ",`lundi`=" + _current.Lundi.ToSql() +
                    ",`mardi`=" + _current.Mardi.ToSql() +
                    ",`mercredi`=" + _current.Mercredi.ToSql() +
                    ",`personne_id`=" + _current.PersonneId.ToSql() +
                    ",`samedi`=" + _current.Samedi.ToSql() +
                    ",`semaine`=" + _current.Semaine.ToSql() +
                    ",`vendredi`=" + _current.Vendredi.ToSql() +
                    " WHERE `id` = " + _original.Id.ToSql();
                // Copy of the values actually sent, taken before the async call, so edits made
                // while the command runs do not become the new _original.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                              {
                                  try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                  _original = saved;

                                  // A successful update leaves the row Inserted, the same state
                                  // loaded rows have.
                                  RowState = RowState.Inserted;
                                  IsProcessing = false;
                                  IsDirty = false;
                                  if (callback != null) callback();
                              });
            }
        }


        public override void Validate()
        {
            // Base rules first, then the 255-character limit that the PersonneId setter also
            // applies; the constructor, CancelEdit and LoadAsync all call this.
            base.Validate();

            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

    }

    public partial class ContratDetailSemaineRow
    {
        /// <summary>
        /// Loads the rows of one contract detail; the loader sets only Sql, a FROM plus WHERE
        /// fragment that keeps the t alias the default column list needs.
        /// </summary>
        public static void LoadAsync(int contrat_detail_id, Action<List<ContratDetailSemaineRow>> callback)
        {
            var loader = new RowLoader<ContratDetailSemaineRow>()
            {
                Sql = " FROM " + TableName + " WHERE contrat_detail_id = " + contrat_detail_id.ToSql(),
            };
            LoadAsync(callback, loader);
        }

    }
}
