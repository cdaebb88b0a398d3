// Do not modify this file since it will be overwritten when the model is refreshed

#pragma warning disable 1591

namespace SyvoRio.Models.Data
{
    using SyvoRio.Helpers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// DataRow which represents the horaire_rotation table
    /// </summary>
    public class HoraireRotationRow : Row, IEditableObject
    {   
        #region Constructor ...
        /// <summary>
        /// Initializes a new instance of the HoraireRotationRow class
        /// </summary>
        public HoraireRotationRow()
            : base()
        {
            // Validate runs once on the default field values, so any errors exist before a
            // property is set. Here Validate adds nothing beyond base.Validate.
            this.Validate();
        }

        #endregion

        #region IEditableObject ...
        /// <summary>
        /// Begin edit
        /// </summary>
        public void BeginEdit()
        {
            // A second BeginEdit while a snapshot exists is ignored. The snapshot stays the one
            // from the first call until EndEdit or CancelEdit clears _backup.
            if (this._backup != null) return;
            // Assigning the struct to an object field boxes a copy, so later writes to _current
            // through the setters leave this snapshot unchanged.
            this._backup = this._current;
            // The dirty flag is saved as well. Cancelling an edit on a clean row then makes it
            // clean again, instead of leaving the dirty flag the setters raised.
            this._backupIsDirty = this.IsDirty;
            this.OnBeginEdit();
        }

        /// <summary>
        /// Cancel edit
        /// </summary>
        public void CancelEdit()
        {
            if (this._backup == null)
                return;

            // Unboxing the snapshot into _current undoes every property change made since
            // BeginEdit. Clearing _backup afterwards lets a later BeginEdit take a fresh snapshot.
            this._current = (HoraireRotationRecord)this._backup;
            this._backup = null;

            this.IsDirty = this._backupIsDirty;
            // Errors are recomputed for the restored values, because the setters cleared each
            // field's errors during the edit.
            this.Validate();
            // One notification with an empty name replaces one per field, since any of the four
            // fields may have changed back.
            this.OnNotify(String.Empty);
        }

        /// <summary>
        /// Delete async
        /// </summary>
        public void DeleteAsync(Action  callback)
        {
            // If a save or delete for this row is still pending, the call returns here and the
            // callback is not run.
            if (this.IsProcessing)
                return;
            this.IsProcessing = true;

            // The row is deleted by the current Id, not by _original.Id. An Id changed since the
            // last load or save therefore targets the new value.
            WebCommand webCommand = new WebCommand { CommandText = "DELETE FROM " + HoraireRotationRow.RealTableName + " WHERE `" + "id" + "` = " + this._current.Id.ToSql() };
            webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
            {
                // On failure the processing flag is reset before the exception is rethrown.
                // Without this, the row would stay marked as processing and block every later save
                // or delete.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }

                // Update state of the current row
                this.RowState = RowState.Deleted;
                this.IsProcessing = false;
                // Clearing dirty together with RowState Deleted makes a later SaveAsync on this
                // row return early at its dirty check.
                this.IsDirty = false;

                // Forward call
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// End edit
        /// </summary>
        public void EndEdit()
        {
            // The edited values stay in _current and only the snapshot is dropped. Without an
            // earlier BeginEdit this changes nothing.
            this._backup = null;
        }

        #endregion

        #region OnEvent ...
        /// <summary>
        /// On begin edit
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raise the row changed notification
        /// </summary>
        private void OnRowChanged()
        {
            // The row itself is passed to the RowChanged handlers. Nothing happens when no handler
            // is attached.
            if (this.RowChanged != null)
                this.RowChanged(this);
        }

        #endregion

        #region LoaderHelper ...
        /// <summary>
        /// Load async
        /// </summary>
        public static void LoadAsync(Action<List<HoraireRotationRow>> callback, RowLoader<HoraireRotationRow> rowLoader = null)
        {
            // Select field defined in the view
            String selectCmd = (rowLoader == null || rowLoader.Select == String.Empty) ? SelectClause : rowLoader.Select;
            // String.Replace acts on every occurrence of SELECT in the clause, not only the first
            // one.
            selectCmd = selectCmd.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");

            // Without a loader this yields "SELECT
            // t.horaire_base_id,t.horaire_base_lie_id,t.id,t.type FROM horaire_rotation t". A
            // loader's Sql replaces the whole FROM part and must use the t alias itself, as the
            // int overload below does.
            String sql = selectCmd + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            // Dispatcher synchronisation is turned off for this command. Rows are built in the
            // reader callback, and only the finished list is handed back through the dispatcher.
            WebCommand cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(delegate(WebResult<WebReader> result)
            {
                // The list starts empty, so a query with no matching rows still calls callback,
                // with an empty list.
                List<HoraireRotationRow> values = new List<HoraireRotationRow>();
                using (WebReader reader = result.ReadResult())
                {
                    Action<WebReader, HoraireRotationRow> rowSelector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Columns are read by position 0 to 3 in SelectClause order, so a custom
                        // Select must keep that order. The nested initializer writes the struct
                        // fields directly and skips the setters. Id is read without a null test,
                        // so column 2 must hold a value. RowState Inserted marks the row as
                        // already stored, so SaveAsync will UPDATE it.
                        HoraireRotationRow row = new HoraireRotationRow { RowState = RowState.Inserted, _current = { HoraireBaseId = (reader.IsDbNull(0)) ? (int?)null : reader.GetInt32(0), HoraireBaseLieId = (reader.IsDbNull(1)) ? (int?)null : reader.GetInt32(1), Id = reader.GetInt32(2), Type = (reader.IsDbNull(3)) ? (int?)null : reader.GetInt32(3) } };
                        // The optional selector runs after the four base columns are set. It can
                        // read further columns past FieldCount or set properties through the
                        // setters.
                        if (rowSelector != null)
                            rowSelector(reader, row);
                        // Validation runs after the selector, so values the selector set are
                        // checked too.
                        row.Validate();
                        // Dirty is reset after the selector and validation. Setter calls made
                        // while loading would otherwise mark a row dirty even though it matches
                        // the database.
                        row.IsDirty = false;
                        // This is the snapshot of the loaded values. The WHERE clause of a later
                        // UPDATE finds the database row by its Id.
                        row._original = row._current;
                        values.Add(row);
                    }
                }
                // BeginInvoke queues the callback on the UI dispatcher, so the caller receives the
                // list there even though the rows were built in the command callback.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(values));
            });
        }

        #endregion

        #region Save ...
        /// <summary>
        /// Save async
        /// </summary>
        public void SaveAsync(Action callback)
        {
            // A pending request makes this return without running the callback, so callers cannot
            // count on the callback always arriving.
            if (this.IsProcessing)
                return;

            // Don't call if nothing is dirty
            if (!this.IsDirty)
            {
                // A row that is not dirty gets its callback at once, with no request. DeleteAsync
                // clears dirty, so a deleted row normally leaves here.
                if (callback != null)
                    callback();
                return;
            }

            // Skip delete entry
            if (this.RowState == Data.RowState.Deleted)
            {
                // A deleted row that was dirtied again afterwards is still not written back.
                if (callback != null)
                    callback();
                return;
            }

            this.IsProcessing = true;
            WebCommand webCommand = new WebCommand();
            // Detached means the row is not in the table yet and gets an INSERT. Every other
            // state, including Inserted from LoadAsync, takes the UPDATE branch.
            if (this.RowState == Data.RowState.Detached)
            {
                // Both statements go in one command text. ExecuteScalar returns the value of
                // MySQL's LAST_INSERT_ID(), which replaces the local Id below.
                webCommand.CommandText = "INSERT INTO " + RealTableName + " (`horaire_base_id`,`horaire_base_lie_id`,`id`,`type`)" +
                    " VALUES (" + this._current.HoraireBaseId.ToSql() + "," + this._current.HoraireBaseLieId.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.Type.ToSql() + ");" +
                    "SELECT LAST_INSERT_ID();";
                // The returned id goes through the Id setter, which marks the row dirty and
                // notifies. The dirty flag is cleared again a few lines later.
                webCommand.ExecuteScalar(delegate(WebResult<object> result)
                {
                    // Update state of current row
                    try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                    // _original is taken after the Id update, so the next UPDATE's WHERE clause
                    // uses the id the database reported.
                    _original = _current;
                    // From now on the row counts as stored, and the next save of a dirty row takes
                    // the UPDATE branch.
                    this.RowState = Data.RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    // Forward call
                    if (callback != null)
                        callback();
                });
            }
            else
            {
                // SET writes every column from _current, including id, while WHERE matches
                // _original.Id. For example, a row loaded with Id 7 and changed to 9 gets id set
                // to 9 in the record where id was 7.
                webCommand.CommandText = "UPDATE " + RealTableName + " SET `horaire_base_id`=" + this._current.HoraireBaseId.ToSql() + ",`horaire_base_lie_id`=" + this._current.HoraireBaseLieId.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`type`=" + this._current.Type.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
                // This struct copy holds exactly the values being sent. _original is set from it
                // rather than from _current, which may change before the response arrives.
                var saved = _current;
                webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
                {
                    // Update state of current row
                    try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    _original = saved;
                    // An updated row stays in the Inserted state.
                    this.RowState = Data.RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    // Forward call
                    if (callback != null)
                        callback();
                });
            }
        }

        #endregion

        #region Validate ...
        /// <summary>
        /// Validate the row
        /// </summary>
        public override void Validate()
        {
            base.Validate();
        }

        #endregion

        #region Properties ...

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Nullable<int> HoraireBaseId
        {
            get { return this._current.HoraireBaseId; }
            set
            {
                // Assigning an equal value, including null over null, returns before anything
                // changes, so no dirty flag is set and no notification is raised.
                if (this._current.HoraireBaseId == value)
                    return;
                Nullable<int> old = this._current.HoraireBaseId;
                this._current.HoraireBaseId = value;
                // Any real change marks the row dirty. SaveAsync sends nothing for a row that is
                // not dirty.
                this.IsDirty = true;
                // Only this field's errors are cleared. No rule is re-run here, since Validate
                // adds none of its own.
                this.ClearErrors("HoraireBaseId");
                this.OnNotify("HoraireBaseId");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Nullable<int> HoraireBaseLieId
        {
            get { return this._current.HoraireBaseLieId; }
            set
            {
                if (this._current.HoraireBaseLieId == value)
                    return;
                Nullable<int> old = this._current.HoraireBaseLieId;
                this._current.HoraireBaseLieId = value;
                this.IsDirty = true;
                this.ClearErrors("HoraireBaseLieId");
                this.OnNotify("HoraireBaseLieId");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return this._current.Id; }
            set
            {
                // Changing Id leaves _original alone, so a later UPDATE still finds the record by
                // its former id.
                if (this._current.Id == value)
                    return;
                int old = this._current.Id;
                this._current.Id = value;
                this.IsDirty = true;
                this.ClearErrors("Id");
                this.OnNotify("Id");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Nullable<int> Type
        {
            get { return this._current.Type; }
            set
            {
                if (this._current.Type == value)
                    return;
                Nullable<int> old = this._current.Type;
                this._current.Type = value;
                this.IsDirty = true;
                this.ClearErrors("Type");
                this.OnNotify("Type");
            }
        }

        #endregion

        #region TableStructure ...
        /// <summary>
        /// Current row
        /// </summary>
        private HoraireRotationRecord _current;

        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private HoraireRotationRecord _original;

        /// <summary>
        /// Construct backup object
        /// </summary>
        private object _backup;

        /// <summary>
        /// Dirty state when the edit began
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// Table name
        /// </summary>
        public static string TableName = "horaire_rotation t";

        /// <summary>
        /// Real Table name
        /// </summary>
        public static string RealTableName = "horaire_rotation";

        /// <summary>
        /// Field count from select
        /// </summary>
        public const int FieldCount = 4;

        /// <summary>
        /// Default select
        /// </summary>
        public const string SelectClause = @"SELECT t.horaire_base_id,t.horaire_base_lie_id,t.id,t.type";

        /// <summary>
        /// Row information
        /// </summary>
        private struct HoraireRotationRecord
        {
            /// <summary>
            /// horaire_base_id
            /// </summary>
            public Nullable<int> HoraireBaseId;

            /// <summary>
            /// horaire_base_lie_id
            /// </summary>
            public Nullable<int> HoraireBaseLieId;

            /// <summary>
            /// id
            /// </summary>
            public int Id;

            /// <summary>
            /// type
            /// </summary>
            public Nullable<int> Type;

        }
        #endregion

        /// <summary>
        /// horaire_base_id &lt;&gt; 0 excludes stored zeros, and the equality never matches NULL.
        /// Passing 0 for horaireBase therefore yields an empty list. The default select is kept
        /// because only Sql is set.
        /// </summary>
        public static void LoadAsync(int horaireBase, Action<List<HoraireRotationRow>> callback)
        {
            RowLoader<HoraireRotationRow> rowLoader = new RowLoader<HoraireRotationRow> { Sql = " FROM " + TableName + " WHERE horaire_base_id <> 0 and horaire_base_id =  " + horaireBase.ToSql() };
            LoadAsync(callback, rowLoader);
        }

    }
}

#pragma warning restore 1591
