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
    /// DataRow which represents the horaire_sondage table
    /// </summary>
    public class HoraireSondageRow : Row, IEditableObject
    {   
        #region Constructor ...
        /// <summary>
        /// Initializes a new instance of the HoraireSondageRow class
        /// </summary>
        public HoraireSondageRow()
            : base()
        {
            // Validate runs at construction, while Description is still null. A new row therefore
            // starts with a MandatoryField error on Description.
            this.Validate();
        }

        #endregion

        #region IEditableObject ...
        /// <summary>
        /// Begin edit
        /// </summary>
        public void BeginEdit()
        {
            // Nested BeginEdit calls are ignored, so the state restored on cancel is the one from
            // the first call.
            if (this._backup != null) return;
            // Boxing the struct stores a copy, so setter writes to _current after this point do
            // not reach the snapshot.
            this._backup = this._current;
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

            // Restores all nine fields at once from the boxed copy, then clears _backup so a new
            // edit can begin.
            this._current = (HoraireSondageRecord)this._backup;
            this._backup = null;

            this.IsDirty = this._backupIsDirty;
            // Re-validating puts back any Description errors that matched the restored text, since
            // the setter replaced them during the edit.
            this.Validate();
            this.OnNotify(String.Empty);
        }

        /// <summary>
        /// Delete async
        /// </summary>
        public void DeleteAsync(Action  callback)
        {
            // A row with a request still running returns here without calling back.
            if (this.IsProcessing)
                return;
            this.IsProcessing = true;

            // The delete is keyed on the current Id, not _original.Id, so an unsaved Id change
            // redirects it.
            WebCommand webCommand = new WebCommand { CommandText = "DELETE FROM " + HoraireSondageRow.RealTableName + " WHERE `" + "id" + "` = " + this._current.Id.ToSql() };
            webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
            {
                // The processing flag is reset before rethrowing, so a failed delete does not lock
                // the row against later calls.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }

                // Update state of the current row
                this.RowState = RowState.Deleted;
                this.IsProcessing = false;
                // Clearing dirty means a later SaveAsync ends at its dirty check and sends nothing
                // for the deleted row.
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
            // Accepts the edit by dropping the snapshot, which leaves _current as edited.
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
            if (this.RowChanged != null)
                this.RowChanged(this);
        }

        #endregion

        #region LoaderHelper ...
        /// <summary>
        /// Load async
        /// </summary>
        public static void LoadAsync(Action<List<HoraireSondageRow>> callback, RowLoader<HoraireSondageRow> rowLoader = null)
        {
            // Select field defined in the view
            String selectCmd = (rowLoader == null || rowLoader.Select == String.Empty) ? SelectClause : rowLoader.Select;
            // Replace rewrites every SELECT in the clause when Distinct is set.
            selectCmd = selectCmd.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");

            // Without a loader this gives SelectClause followed by " FROM horaire_sondage t". The
            // overloads at the end pass their own FROM with a join, which relies on the t alias.
            String sql = selectCmd + ((rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            // With dispatcher synchronisation off, the rows are built in the command callback, and
            // the result is marshalled back at the end.
            WebCommand cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(delegate(WebResult<WebReader> result)
            {
                // Stays empty when no row matches, and callback still receives it.
                List<HoraireSondageRow> values = new List<HoraireSondageRow>();
                using (WebReader reader = result.ReadResult())
                {
                    Action<WebReader, HoraireSondageRow> rowSelector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Reads columns 0 to 8 in SelectClause order. dateDebut, dateFin,
                        // description, horaire_periode_id, id and statut are read without a null
                        // test, so only debut_inscription, fin_inscription and type may be NULL.
                        // The setters and their Description checks are skipped here.
                        HoraireSondageRow row = new HoraireSondageRow { RowState = RowState.Inserted, _current = { DateDebut = reader.GetDateTime(0), DateFin = reader.GetDateTime(1), DebutInscription = (reader.IsDbNull(2)) ? (DateTime?)null : reader.GetDateTime(2), Description = reader.GetString(3), FinInscription = (reader.IsDbNull(4)) ? (DateTime?)null : reader.GetDateTime(4), HorairePeriodeId = reader.GetInt32(5), Id = reader.GetInt32(6), Statut = reader.GetInt32(7), Type = (reader.IsDbNull(8)) ? (int?)null : reader.GetInt32(8) } };
                        // A selector from the loader can read columns past FieldCount 9 or adjust
                        // the row through its setters.
                        if (rowSelector != null)
                            rowSelector(reader, row);
                        // Validation after loading records Description errors on stored data too,
                        // for example a blank description.
                        row.Validate();
                        // Clears the dirty flag left by the construction, the selector or setter
                        // calls, since the row matches the database.
                        row.IsDirty = false;
                        // Saves the loaded values. The WHERE clause of the UPDATE uses this Id.
                        row._original = row._current;
                        values.Add(row);
                    }
                }
                // The finished list is handed over on the UI dispatcher.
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
            // Returns without running the callback while a request for this row is pending.
            if (this.IsProcessing)
                return;

            // Don't call if nothing is dirty
            if (!this.IsDirty)
            {
                // A clean row calls back at once with no request. This check comes before the
                // Deleted test.
                if (callback != null)
                    callback();
                return;
            }

            // Skip delete entry
            if (this.RowState == Data.RowState.Deleted)
            {
                // A deleted row is never written, even if dirtied again after the delete.
                if (callback != null)
                    callback();
                return;
            }

            this.IsProcessing = true;
            WebCommand webCommand = new WebCommand();
            // Only Detached rows are inserted. Loaded and saved rows are in the Inserted state and
            // take UPDATE.
            if (this.RowState == Data.RowState.Detached)
            {
                // The INSERT and SELECT LAST_INSERT_ID() go in one command text. The scalar result
                // is the id that becomes the row's Id.
                webCommand.CommandText = "INSERT INTO " + RealTableName + " (`dateDebut`,`dateFin`,`debut_inscription`,`description`,`fin_inscription`,`horaire_periode_id`,`id`,`statut`,`type`)" +
                    " VALUES (" + this._current.DateDebut.ToSql() + "," + this._current.DateFin.ToSql() + "," + this._current.DebutInscription.ToSql() + "," + this._current.Description.ToSql() + "," + this._current.FinInscription.ToSql() + "," + this._current.HorairePeriodeId.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.Statut.ToSql() + "," + this._current.Type.ToSql() + ");" +
                    "SELECT LAST_INSERT_ID();";
                // The id is set through the Id setter, which marks dirty and notifies. The flag is
                // cleared again after _original is updated.
                webCommand.ExecuteScalar(delegate(WebResult<object> result)
                {
                    // Update state of current row
                    try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                    // Taken after the Id assignment, so _original carries the id reported by the
                    // database.
                    _original = _current;
                    // A later save of this row takes the UPDATE branch.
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
                // Every column is set from _current, with the WHERE clause on _original.Id. A
                // changed Id is therefore written to the record found by the old one, for example
                // old 12 and new 15 gives SET id=15 WHERE id=12.
                webCommand.CommandText = "UPDATE " + RealTableName + " SET `dateDebut`=" + this._current.DateDebut.ToSql() + ",`dateFin`=" + this._current.DateFin.ToSql() + ",`debut_inscription`=" + this._current.DebutInscription.ToSql() + ",`description`=" + this._current.Description.ToSql() + ",`fin_inscription`=" + this._current.FinInscription.ToSql() + ",`horaire_periode_id`=" + this._current.HorairePeriodeId.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`statut`=" + this._current.Statut.ToSql() + ",`type`=" + this._current.Type.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
                // This copy of the struct holds the values sent. _original becomes this copy
                // rather than whatever _current holds when the response arrives.
                var saved = _current;
                webCommand.ExecuteNonQuery(delegate(WebResult<int> result)
                {
                    // Update state of current row
                    try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    // Later updates now look up the record by the Id that was just written.
                    _original = saved;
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
            // The base rules run first, then the Description rules, which also run in the
            // Description setter.
            base.Validate();
            // Null, empty or whitespace-only text such as "   " counts as missing.
            if (String.IsNullOrWhiteSpace(this.Description))
                this.AddError("Description", ErrorResources.MandatoryField);
            // Math.Min(Int32.MaxValue, 255) is 255, so a 256-character description adds
            // ContentToLong formatted with 255. A 300-space string gets both errors.
            if (this.Description != null && this.Description.Length > Math.Min(Int32.MaxValue, 255))
                this.AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
        }

        #endregion

        #region Properties ...

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime DateDebut
        {
            get { return this._current.DateDebut; }
            set
            {
                // Assigning an equal date returns before anything changes, so no dirty flag is set
                // and no notification is raised.
                if (this._current.DateDebut == value)
                    return;
                DateTime old = this._current.DateDebut;
                this._current.DateDebut = value;
                this.IsDirty = true;
                this.ClearErrors("DateDebut");
                this.OnNotify("DateDebut");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime DateFin
        {
            get { return this._current.DateFin; }
            set
            {
                if (this._current.DateFin == value)
                    return;
                DateTime old = this._current.DateFin;
                this._current.DateFin = value;
                this.IsDirty = true;
                this.ClearErrors("DateFin");
                this.OnNotify("DateFin");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Nullable<System.DateTime> DebutInscription
        {
            get { return this._current.DebutInscription; }
            set
            {
                // Nullable comparison treats null over null as equal, and null against a date as
                // different.
                if (this._current.DebutInscription == value)
                    return;
                Nullable<System.DateTime> old = this._current.DebutInscription;
                this._current.DebutInscription = value;
                this.IsDirty = true;
                this.ClearErrors("DebutInscription");
                this.OnNotify("DebutInscription");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string Description
        {
            get { return this._current.Description; }
            set
            {
                // The ?? fallbacks make null and "" compare equal, so replacing null with ""
                // returns without marking the row dirty.
                if ((this._current.Description ?? String.Empty) == (value ?? String.Empty))
                    return;
                if ((((this._current.Description == "") ? null : this._current.Description)) == (((value == "") ? null : value)))
                    return;
                string old = this._current.Description;
                this._current.Description = value;
                this.IsDirty = true;
                this.ClearErrors("Description");
                // Unlike the other setters, this one re-runs the Description rules right after
                // clearing, so the error state follows each assignment.
                if (String.IsNullOrWhiteSpace(this.Description))
                    this.AddError("Description", ErrorResources.MandatoryField);
                if (this.Description != null && this.Description.Length > Math.Min(Int32.MaxValue, 255))
                    this.AddError("Description", String.Format(ErrorResources.ContentToLong, 255));
                // Notification comes after the errors are updated, so listeners see the new errors
                // with the new value.
                this.OnNotify("Description");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Nullable<System.DateTime> FinInscription
        {
            get { return this._current.FinInscription; }
            set
            {
                if (this._current.FinInscription == value)
                    return;
                Nullable<System.DateTime> old = this._current.FinInscription;
                this._current.FinInscription = value;
                this.IsDirty = true;
                this.ClearErrors("FinInscription");
                this.OnNotify("FinInscription");
            }
        }

        /// <summary>
        /// Get or set the property
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int HorairePeriodeId
        {
            get { return this._current.HorairePeriodeId; }
            set
            {
                if (this._current.HorairePeriodeId == value)
                    return;
                int old = this._current.HorairePeriodeId;
                this._current.HorairePeriodeId = value;
                this.IsDirty = true;
                this.ClearErrors("HorairePeriodeId");
                this.OnNotify("HorairePeriodeId");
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
                // Changing Id leaves _original untouched, so a later UPDATE still matches the
                // former id.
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
        public int Statut
        {
            get { return this._current.Statut; }
            set
            {
                // An unchanged Statut returns early and does not dirty the row.
                if (this._current.Statut == value)
                    return;
                int old = this._current.Statut;
                this._current.Statut = value;
                this.IsDirty = true;
                this.ClearErrors("Statut");
                this.OnNotify("Statut");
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
                // Assigning null over null returns early, as any equal value does.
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
        private HoraireSondageRecord _current;

        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private HoraireSondageRecord _original;

        /// <summary>
        /// Construct backup object
        /// </summary>
        private object _backup;
        /// <summary>
        /// Holds the dirty flag from BeginEdit, which CancelEdit puts back.
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// Table name
        /// </summary>
        public static string TableName = "horaire_sondage t";

        /// <summary>
        /// Real Table name
        /// </summary>
        public static string RealTableName = "horaire_sondage";

        /// <summary>
        /// Field count from select
        /// </summary>
        public const int FieldCount = 9;

        /// <summary>
        /// Default select
        /// </summary>
        public const string SelectClause = @"SELECT t.dateDebut,t.dateFin,t.debut_inscription,t.description,t.fin_inscription,t.horaire_periode_id,t.id,t.statut,t.type";

        /// <summary>
        /// Row information
        /// </summary>
        private struct HoraireSondageRecord
        {
            /// <summary>
            /// dateDebut
            /// </summary>
            public DateTime DateDebut;

            /// <summary>
            /// dateFin
            /// </summary>
            public DateTime DateFin;

            /// <summary>
            /// debut_inscription
            /// </summary>
            public Nullable<System.DateTime> DebutInscription;

            /// <summary>
            /// description
            /// </summary>
            public string Description;

            /// <summary>
            /// fin_inscription
            /// </summary>
            public Nullable<System.DateTime> FinInscription;

            /// <summary>
            /// horaire_periode_id
            /// </summary>
            public int HorairePeriodeId;

            /// <summary>
            /// id
            /// </summary>
            public int Id;

            /// <summary>
            /// statut
            /// </summary>
            public int Statut;

            /// <summary>
            /// type
            /// </summary>
            public Nullable<int> Type;

        }
        #endregion

        public static void LoadAsync(int bcId, int horairePeriodeId, Action<List<HoraireSondageRow>> callback)
        {
            // The inner join keeps only rows whose horaire_periode record has the given bc_id, so
            // a period id that belongs to another bcId yields an empty list. The ON clause uses t,
            // the alias from TableName.
            RowLoader<HoraireSondageRow> rowLoader = new RowLoader<HoraireSondageRow> { Sql = " FROM " + TableName + " INNER JOIN horaire_periode hp ON hp.id = t.horaire_periode_id WHERE hp.bc_id = " + bcId.ToSql() + " AND t.horaire_periode_id = " + horairePeriodeId.ToSql() };
            LoadAsync(callback, rowLoader);
        }

        public static void LoadPeriodeAsync(int bcId, int horairePeriodeId, Action<List<HoraireSondageRow>> callback)
        {
            // Adds t.type = 2 to the same join and filters, so rows whose type is NULL or any
            // other value are left out.
            RowLoader<HoraireSondageRow> rowLoader = new RowLoader<HoraireSondageRow> { Sql = " FROM " + TableName + " INNER JOIN horaire_periode hp ON hp.id = t.horaire_periode_id WHERE hp.bc_id = " + bcId.ToSql() + " AND t.type = 2 AND t.horaire_periode_id = " + horairePeriodeId.ToSql() };
            LoadAsync(callback, rowLoader);
        }

    }
}

#pragma warning restore 1591
