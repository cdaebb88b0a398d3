/*
 * Holds one row of the tableau_presence table in memory and moves it to and from the server as SQL
 * text sent through WebCommand. Its values live in a private record struct kept in three copies:
 * _current holds edits, _original holds the last loaded or saved state, and _backup holds the
 * snapshot of an open IEditableObject edit. LoadAsync builds clean rows marked Inserted, and
 * property setters mark the row dirty and recheck their own field. SaveAsync then sends an INSERT
 * for a Detached row or an UPDATE for any other, and DeleteAsync removes the row by Key.
 * IsProcessing keeps saves and deletes on one row from overlapping.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class TableauPresenceRow : Row, System.ComponentModel.IEditableObject
    {

        /// <summary>
        /// Boxing copies the struct, so _backup is an independent snapshot. A second BeginEdit
        /// before EndEdit or CancelEdit returns early, so the first snapshot survives. The explicit
        /// base call runs the base behaviour, which the empty override below would otherwise hide.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }

        /// <summary>
        /// Without a snapshot this does nothing. Otherwise it restores the values and dirty flag
        /// from BeginEdit, and reruns Validate because several fields may have rolled back. It then
        /// notifies once with an empty name instead of once per field.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (TableauPresenceRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// Deletes by the current Key, not _original, so an unsaved Key edit changes which row is
        /// targeted. A call while busy is ignored and its callback never runs. On a read failure,
        /// IsProcessing is cleared and the exception rethrown, leaving RowState unchanged. On
        /// success the row becomes Deleted and clean, so a later SaveAsync only calls its callback.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            
            IsProcessing = true;
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `key` = " + _current.Key.ToSql() 
            };
            
            command.ExecuteNonQuery((result) =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                this.RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Only drops the snapshot; IsDirty stays set, so the row still needs SaveAsync.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Equals the number of columns in SelectClause, which LoadAsync reads at ordinals 0 to 6.
        /// </summary>
        public const int FieldCount = 7;

        protected override void OnBeginEdit()
        {
            
        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// When there is no loader or its Select is empty, SelectClause is used. Distinct replaces
        /// every "SELECT" in the text with "SELECT DISTINCT". A non-empty loader Sql replaces the
        /// whole tail, so it must supply its own FROM. A custom Select must still return the seven
        /// standard columns first, in SelectClause order, because columns are read by position.
        /// With no loader the query is SelectClause + " FROM tableau_presence t".
        /// </summary>
        public static void LoadAsync(Action<List<TableauPresenceRow>> callback, RowLoader<TableauPresenceRow> rowLoader = null)
        {
            var select = (rowLoader==null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", rowLoader!=null && rowLoader.Distinct ? "SELECT DISTINCT" :"SELECT");
            var commandText = select + (rowLoader!=null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
            var command = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader((result) =>
            {
                var list = new List<TableauPresenceRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Inserted marks the row as already stored, so SaveAsync will send an
                        // UPDATE. Values go straight into the record, which bypasses the setters'
                        // dirty and notify effects. Ordinals 0, 3, 4 and 5 are read without a null
                        // check.
                        var row = new TableauPresenceRow { RowState = RowState.Inserted };
                        
                        row._current = new TableauPresenceRecord
                        {
                            BcId = reader.GetInt32(0),
                            DateModif = (reader.IsDbNull(1)? (DateTime?) null : reader.GetDateTime(1)),
                            Id = (reader.IsDbNull(2)? null : reader.GetString(2)),
                            Ip = reader.GetString(3),
                            Key = reader.GetInt32(4),
                            PuceId = reader.GetString(5),
                            Server = (reader.IsDbNull(6)? null : reader.GetString(6)),
                        };

                        // Selector runs after the standard columns, so it can read extra ones. Any
                        // setter it calls marks the row dirty, which is why IsDirty is cleared
                        // next. _original is copied last so that it includes the selector's
                        // changes.
                        if (selector != null) selector(reader, row);
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                // If ReadResult or a read throws, execution never reaches this line, so callback
                // never receives a partial list.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }


        /// <summary>
        /// A busy row ignores the call without running the callback. A clean row or a Deleted row
        /// calls back at once without contacting the server. Otherwise RowState chooses the
        /// statement.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            
            if (!IsDirty)
            {
                if (callback != null) callback();
                return;
            }

            if (this.RowState == RowState.Deleted)
            {
                if (callback != null) callback();
                return;
            }

            IsProcessing = true;
            var command = new WebCommand();
            
            if (this.RowState == RowState.Detached){
                // SELECT LAST_INSERT_ID() runs in the same command, and ExecuteScalar hands back
                // its value.
                command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date_modif`,`id`,`ip`,`key`,`puce_id`,`server`) VALUES (" +_current.BcId.ToSql() + "," +_current.DateModif.ToSql() + "," +_current.Id.ToSql() + "," +_current.Ip.ToSql() + "," +_current.Key.ToSql() + "," +_current.PuceId.ToSql() + "," +_current.Server.ToSql() + ");SELECT LAST_INSERT_ID();";command.ExecuteScalar((result) =>
                {
                    // Setting the new key through the property marks the row dirty; the flag is
                    // cleared a few lines below. _original is taken after this step, so the next
                    // UPDATE's WHERE uses the server's key. On failure the row stays Detached.
                    try { Key = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;
                    this.RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else
            {
                // SET writes every column from _current, while WHERE uses _original.Key, so a
                // changed Key still finds the stored row. For example, a row loaded with Key 12
                // and edited to 15 sends `key`=15 in SET and `key` = 12 in WHERE.
                command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`date_modif`=" + _current.DateModif.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`ip`=" + _current.Ip.ToSql() + ",`key`=" + _current.Key.ToSql() + ",`puce_id`=" + _current.PuceId.ToSql() + ",`server`=" + _current.Server.ToSql() + " WHERE `key` = " + _original.Key.ToSql();
                // This struct copy records exactly what was sent, so edits made while the request
                // is in flight are not stored in _original.
                var saved = _current;
                command.ExecuteNonQuery((result) =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;
                    this.RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// Id, PuceId and Server may be at most 255 characters and Ip at most 45, and Ip and PuceId
        /// must not be blank. An Ip of 50 spaces gets both the mandatory-field error and the length
        /// error.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            
            if (Id != null && Id.Length > Math.Min(Int32.MaxValue,255)) AddError("Id", String.Format(ErrorResources.ContentToLong, 255));
            if (String.IsNullOrWhiteSpace(Ip)) AddError("Ip", ErrorResources.MandatoryField);
            if (Ip != null && Ip.Length > Math.Min(Int32.MaxValue,45)) AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
            if (String.IsNullOrWhiteSpace(PuceId)) AddError("PuceId", ErrorResources.MandatoryField);
            if (PuceId != null && PuceId.Length > Math.Min(Int32.MaxValue,255)) AddError("PuceId", String.Format(ErrorResources.ContentToLong, 255));
            if (Server != null && Server.Length > Math.Min(Int32.MaxValue,255)) AddError("Server", String.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Assigning the struct copies the whole row at once.
        /// </summary>
        private struct TableauPresenceRecord
        {
            public Int32 BcId;
            public DateTime? DateModif;
            public String Id;
            public String Ip;
            public Int32 Key;
            public String PuceId;
            public String Server;
        }
        /// <summary>
        /// Boxed snapshot taken by BeginEdit; null means no edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        private TableauPresenceRecord _current;
        /// <summary>
        /// Only its Key is read here, as the WHERE value of an UPDATE.
        /// </summary>
        private TableauPresenceRecord _original;
        
        public TableauPresenceRow()
        {
            // A new row starts with Ip and PuceId null, so it already reports both as mandatory.
            Validate();
        }


        public const string SelectClause = "SELECT t.bc_id,t.date_modif,t.id,t.ip,t.key,t.puce_id,t.server";
        /// <summary>
        /// The alias t is needed by the t. prefixes in SelectClause; RealTableName leaves it out
        /// for write statements.
        /// </summary>
        public static string TableName = "tableau_presence t";
        public static string RealTableName = "tableau_presence";

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public Int32 BcId
        {
            get { return _current.BcId; }
            set
            {
                // A repeated value is ignored. Otherwise the row becomes dirty and this field's
                // errors are cleared, with no rule rechecked.
                if (_current.BcId == value) return;
                var oldvalue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public DateTime? DateModif
        {
            get { return _current.DateModif; }
            set
            {
                if (_current.DateModif == value) return;
                var oldvalue = _current.DateModif;
                _current.DateModif = value;
                IsDirty = true;
                ClearErrors("DateModif");
                OnNotify("DateModif");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String Id
        {
            get { return _current.Id; }
            set
            {
                // Null and "" count as equal, so swapping one for the other neither marks the row
                // dirty nor notifies. Only this field's rule is rerun, which keeps its errors
                // current without a full Validate.
                if ((_current.Id ?? "") == (value ?? "")) return;
                if ((_current.Id == "" ? null : _current.Id) == (value == "" ? null : value)) return;
                var oldvalue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                if (Id != null && Id.Length > Math.Min(Int32.MaxValue,255)) AddError("Id", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Id");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String Ip
        {
            get { return _current.Ip; }
            set
            {
                if ((_current.Ip ?? "") == (value ?? "")) return;
                if ((_current.Ip == "" ? null : _current.Ip) == (value == "" ? null : value)) return;
                var oldvalue = _current.Ip;
                _current.Ip = value;
                IsDirty = true;
                ClearErrors("Ip");
                if (String.IsNullOrWhiteSpace(Ip)) AddError("Ip", ErrorResources.MandatoryField);
                if (Ip != null && Ip.Length > Math.Min(Int32.MaxValue,45)) AddError("Ip", String.Format(ErrorResources.ContentToLong, 45));
                OnNotify("Ip");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public Int32 Key
        {
            get { return _current.Key; }
            set
            {
                // A changed Key still leaves the next UPDATE aimed at _original.Key, but
                // DeleteAsync would use the new value.
                if (_current.Key == value) return;
                var oldvalue = _current.Key;
                _current.Key = value;
                IsDirty = true;
                ClearErrors("Key");
                OnNotify("Key");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String PuceId
        {
            get { return _current.PuceId; }
            set
            {
                if ((_current.PuceId ?? "") == (value ?? "")) return;
                if ((_current.PuceId == "" ? null : _current.PuceId) == (value == "" ? null : value)) return;
                var oldvalue = _current.PuceId;
                _current.PuceId = value;
                IsDirty = true;
                ClearErrors("PuceId");
                if (String.IsNullOrWhiteSpace(PuceId)) AddError("PuceId", ErrorResources.MandatoryField);
                if (PuceId != null && PuceId.Length > Math.Min(Int32.MaxValue,255)) AddError("PuceId", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PuceId");
            }
        }

        [System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
        public String Server
        {
            get { return _current.Server; }
            set
            {
                if ((_current.Server ?? "") == (value ?? "")) return;
                if ((_current.Server == "" ? null : _current.Server) == (value == "" ? null : value)) return;
                var oldvalue = _current.Server;
                _current.Server = value;
                IsDirty = true;
                ClearErrors("Server");
                if (Server != null && Server.Length > Math.Min(Int32.MaxValue,255)) AddError("Server", String.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Server");
            }
        }

        public static void LoadAsync(Int32 bc, Action<List<TableauPresenceRow>> callback) 
        {
            // Rows are filtered by bc_id through a loader whose Sql replaces the default FROM
            // tail. With bc 7 the query is SelectClause + " FROM tableau_presence t WHERE bc_id =
            // " + 7.ToSql().
            var rowLoader = new RowLoader<TableauPresenceRow> { Sql = " FROM " + TableName + " WHERE bc_id = " + bc.ToSql() };
            LoadAsync(callback, rowLoader);
        }
    }
}
