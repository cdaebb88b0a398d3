/*
 * Maps rows of the horaire_base_tache table to editable, change-tracking objects that a bound UI
 * can edit and save through asynchronous WebCommand calls. Each row keeps its values in a private
 * struct, _current, and keeps a copy of the last loaded or saved values in _original. An edit
 * backup in _backup lets CancelEdit roll back. LoadAsync reads result columns by position into new
 * rows marked Inserted. SaveAsync then sends an INSERT for Detached rows and an UPDATE for the
 * others, and IsProcessing stops a second command from starting while one is in flight.
 */
namespace SyvoRio.Models.Data
{
    using SyvoRio.Helpers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;

    /// <summary>
    /// Exposes one table row as bindable properties. Every setter writes into _current, sets
    /// IsDirty and raises a change notification. RowState decides which SQL statement SaveAsync
    /// sends.
    /// </summary>
    public class HoraireBaseTacheRow : Row, IEditableObject
    {
        /// <summary>
        /// Equals the number of columns in SelectClause, the INSERT column list and the fields of
        /// HoraireBaseTacheRecord.
        /// </summary>
        public const int FieldCount = 16;
        /// <summary>
        /// The column order here fixes the ordinals that LoadAsync reads, from 0 for cycle_horaire
        /// to 15 for vendredi. Reordering it without changing the reader calls would put values in
        /// the wrong fields.
        /// </summary>
        public const string SelectClause = "SELECT t.cycle_horaire,t.debut,t.dimanche,t.fin,t.horairecode_id,t.horaire_base_id,t.id,t.jeudi,t.lundi,t.mardi,t.mercredi,t.remplacant_abs_id,t.remplacant_id,t.rotation,t.samedi,t.vendredi";
        /// <summary>
        /// Holds a boxed copy of the record taken by BeginEdit. Null means no edit is open.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit began, so CancelEdit can restore it along with the
        /// values.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// The live values behind every property. Because the record is a struct, assigning it to
        /// another field copies all sixteen values.
        /// </summary>
        private HoraireBaseTacheRecord _current;
        /// <summary>
        /// Values as last read from or written to the database. UPDATE uses its Id to find the row
        /// to change.
        /// </summary>
        private HoraireBaseTacheRecord _original;
        /// <summary>
        /// Carries the alias t that the t.-prefixed columns of SelectClause refer to. INSERT,
        /// UPDATE and DELETE use RealTableName, which has no alias.
        /// </summary>
        public static string TableName = "horaire_base_tache t";
        public static string RealTableName = "horaire_base_tache";

        static HoraireBaseTacheRow()
        {
        }

        /// <summary>
        /// Validates the default record. Its two string fields are null, so the length checks add
        /// no error at this point.
        /// </summary>
        public HoraireBaseTacheRow()
        {
            this.Validate();
        }

        public void BeginEdit()
        {
            // Only the first BeginEdit takes a snapshot. Repeated calls before EndEdit or
            // CancelEdit keep the earliest state.
            if (this._backup != null) return;
            this._backup = this._current;
            this._backupIsDirty = this.IsDirty;
            this.OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (this._backup != null)
            {
                // Unboxing gives back the record as it was at BeginEdit, which discards every
                // property change made since.
                this._current = (HoraireBaseTacheRecord)this._backup;
                this._backup = null;
                this.IsDirty = this._backupIsDirty;
                // Errors are recomputed because setters cleared or added errors for values that no
                // longer apply.
                this.Validate();
                this.OnNotify("");
            }
        }

        /// <summary>
        /// Deletes the row whose id equals the current Id. The callback runs only after the server
        /// result has been read without an exception.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            // A call made while another command is pending does nothing, and its callback is never
            // invoked.
            if (!this.IsProcessing)
            {
                this.IsProcessing = true;
                WebCommand command = new WebCommand {
                    CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + this._current.Id.ToSql()
                };
                command.ExecuteNonQuery(result => {
                    // On a failed read the busy flag is reset before rethrowing, so the row can be
                    // used again. RowState and IsDirty are left unchanged.
                    try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                    this.RowState = RowState.Deleted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
        }

        public void EndEdit()
        {
            // Keeps the edited values and drops the backup, so the next BeginEdit takes a fresh
            // snapshot.
            this._backup = null;
        }

        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (this.RowChanged != null)
            {
                this.RowChanged(this);
            }
        }

        /// <summary>
        /// Builds a SELECT from the loader's optional Select, Distinct and Sql settings, then reads
        /// every result row into a new row object. It hands the list to callback on the UI
        /// dispatcher.
        /// </summary>
        public static void LoadAsync(Action<List<HoraireBaseTacheRow>> callback, RowLoader<HoraireBaseTacheRow> rowLoader = null)
        {
            // A loader with Select equal to "" falls back to the standard column list, the same as
            // passing no loader.
            string select = ((rowLoader == null) || (rowLoader.Select == "")) ? SelectClause : rowLoader.Select;
            // Replace changes every occurrence of SELECT. For example, Distinct with the default
            // clause gives "SELECT DISTINCT t.cycle_horaire,...".
            select = select.Replace("SELECT", ((rowLoader != null) && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            // A loader Sql replaces the whole FROM part, so it must supply its own FROM and any
            // WHERE. Without it, the query is " FROM horaire_base_tache t".
            string str2 = select + (((rowLoader != null) && !string.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : (" FROM " + TableName));
            // The result is not delivered on the dispatcher, so the list is built off the UI
            // thread and posted back at the end.
            WebCommand command = new WebCommand {
                CommandText = str2,
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result => {
                List<HoraireBaseTacheRow> list = new List<HoraireBaseTacheRow>();
                using (WebReader reader = result.ReadResult())
                {
                    Action<WebReader, HoraireBaseTacheRow> selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Inserted marks the row as already present in the database, which later
                        // makes SaveAsync send an UPDATE rather than an INSERT.
                        HoraireBaseTacheRow item = new HoraireBaseTacheRow {
                            RowState = RowState.Inserted
                        };
                        // Each nullable column is read only when it is not DB null. Id at ordinal
                        // 6 is read without a check, so a custom Select must return a non-null
                        // value there.
                        item._current = new HoraireBaseTacheRecord {
                            CycleHoraire = reader.IsDbNull(0) ? null : new int?(reader.GetInt32(0)),
                            Debut = reader.IsDbNull(1) ? null : new DateTime?(reader.GetDateTime(1)),
                            Dimanche = reader.IsDbNull(2) ? null : new bool?(reader.GetBoolean(2)),
                            Fin = reader.IsDbNull(3) ? null : new DateTime?(reader.GetDateTime(3)),
                            HorairecodeId = reader.IsDbNull(4) ? null : new int?(reader.GetInt32(4)),
                            HoraireBaseId = reader.IsDbNull(5) ? null : new int?(reader.GetInt32(5)),
                            Id = reader.GetInt32(6),
                            Jeudi = reader.IsDbNull(7) ? null : new bool?(reader.GetBoolean(7)),
                            Lundi = reader.IsDbNull(8) ? null : new bool?(reader.GetBoolean(8)),
                            Mardi = reader.IsDbNull(9) ? null : new bool?(reader.GetBoolean(9)),
                            Mercredi = reader.IsDbNull(10) ? null : new bool?(reader.GetBoolean(10)),
                            RemplacantAbsId = reader.IsDbNull(11) ? null : reader.GetString(11),
                            RemplacantId = reader.IsDbNull(12) ? null : reader.GetString(12),
                            Rotation = reader.IsDbNull(13) ? null : new bool?(reader.GetBoolean(13)),
                            Samedi = reader.IsDbNull(14) ? null : new bool?(reader.GetBoolean(14)),
                            Vendredi = reader.IsDbNull(15) ? null : new bool?(reader.GetBoolean(15))
                        };
                        HoraireBaseTacheRow arg = item;
                        if (selector != null)
                        {
                            // The selector runs after the standard fields are filled. It can read
                            // extra columns from the same reader position or overwrite values.
                            selector(reader, arg);
                        }
                        arg.Validate();
                        // Clears the flag after the selector, so values it set through properties
                        // do not count as unsaved edits.
                        arg.IsDirty = false;
                        // Copies the loaded record as the baseline whose Id later UPDATEs target.
                        arg._original = arg._current;
                        list.Add(arg);
                    }
                }
                // Posting to the dispatcher lets callback touch UI-bound collections. It runs
                // after the reader has been disposed.
                Deployment.Current.Dispatcher.BeginInvoke(delegate {
                    callback(list);
                });
            });
        }

        /// <summary>
        /// Sends the row's changes, if any. A row that is not dirty, or is marked Deleted,
        /// completes at once by calling callback with no command.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (!this.IsProcessing)
            {
                if (!this.IsDirty)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else if (base.RowState == RowState.Deleted)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    // Set before the command is built, so a second SaveAsync or DeleteAsync during
                    // the round trip returns without action.
                    this.IsProcessing = true;
                    WebCommand command = new WebCommand();
                    if (base.RowState == RowState.Detached)
                    {
                        // Sends all sixteen columns, including the current Id, and then asks for
                        // the last generated id in the same command text.
                        command.CommandText = "INSERT INTO " + RealTableName + " (`cycle_horaire`,`debut`,`dimanche`,`fin`,`horairecode_id`,`horaire_base_id`,`id`,`jeudi`,`lundi`,`mardi`,`mercredi`,`remplacant_abs_id`,`remplacant_id`,`rotation`,`samedi`,`vendredi`) VALUES (" + this._current.CycleHoraire.ToSql() + "," + this._current.Debut.ToSql() + "," + this._current.Dimanche.ToSql() + "," + this._current.Fin.ToSql() + "," + this._current.HorairecodeId.ToSql() + "," + this._current.HoraireBaseId.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.Jeudi.ToSql() + "," + this._current.Lundi.ToSql() + "," + this._current.Mardi.ToSql() + "," + this._current.Mercredi.ToSql() + "," + this._current.RemplacantAbsId.ToSql() + "," + this._current.RemplacantId.ToSql() + "," + this._current.Rotation.ToSql() + "," + this._current.Samedi.ToSql() + "," + this._current.Vendredi.ToSql() + ");SELECT LAST_INSERT_ID();";
                        command.ExecuteScalar(result => {
                            // The returned id goes through the Id setter, which sets IsDirty again
                            // until the line further down clears it.
                            try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                            // Copied after Id is assigned, so the baseline holds the server id
                            // that later UPDATEs will use in their WHERE clause.
                            _original = _current;
                            this.RowState = RowState.Inserted;
                            this.IsProcessing = false;
                            this.IsDirty = false;
                            if (callback != null)
                            {
                                callback();
                            }
                        });
                    }
                    else
                    {
                        // The WHERE clause uses _original.Id rather than _current.Id. If Id is
                        // changed to 9 on a row loaded with id 5, the statement updates row 5 and
                        // sets its id to 9.
                        command.CommandText = "UPDATE " + RealTableName + " SET `cycle_horaire`=" + this._current.CycleHoraire.ToSql() + ",`debut`=" + this._current.Debut.ToSql() + ",`dimanche`=" + this._current.Dimanche.ToSql() + ",`fin`=" + this._current.Fin.ToSql() + ",`horairecode_id`=" + this._current.HorairecodeId.ToSql() + ",`horaire_base_id`=" + this._current.HoraireBaseId.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`jeudi`=" + this._current.Jeudi.ToSql() + ",`lundi`=" + this._current.Lundi.ToSql() + ",`mardi`=" + this._current.Mardi.ToSql() + ",`mercredi`=" + this._current.Mercredi.ToSql() + ",`remplacant_abs_id`=" + this._current.RemplacantAbsId.ToSql() + ",`remplacant_id`=" + this._current.RemplacantId.ToSql() + ",`rotation`=" + this._current.Rotation.ToSql() + ",`samedi`=" + this._current.Samedi.ToSql() + ",`vendredi`=" + this._current.Vendredi.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
                        // Captures the values as sent. The baseline then matches the database even
                        // if properties change while the request is pending.
                        var saved = _current;
                        command.ExecuteNonQuery(result => {
                            try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                            // IsDirty is still cleared below, so an edit made during the request
                            // is not flagged as unsaved.
                            _original = saved;
                            this.RowState = RowState.Inserted;
                            this.IsProcessing = false;
                            this.IsDirty = false;
                            if (callback != null)
                            {
                                callback();
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the base checks a length limit on the two string columns. Math.Min(0x7fffffff,
        /// 100) is 100, so a 101-character value gets a ContentToLong error and a 100-character one
        /// passes.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if ((this.RemplacantAbsId != null) && (this.RemplacantAbsId.Length > Math.Min(0x7fffffff, 100)))
            {
                base.AddError("RemplacantAbsId", string.Format(ErrorResources.ContentToLong, 100));
            }
            if ((this.RemplacantId != null) && (this.RemplacantId.Length > Math.Min(0x7fffffff, 100)))
            {
                base.AddError("RemplacantId", string.Format(ErrorResources.ContentToLong, 100));
            }
        }

        [Display(AutoGenerateField=false)]
        public int? CycleHoraire
        {
            get => 
                this._current.CycleHoraire;
            set
            {
                // Nullable comparison treats null and a value as different, so changing 3 to null
                // counts as an edit. Setting the same value leaves IsDirty and the notifications
                // untouched.
                if (this._current.CycleHoraire != value)
                {
                    this._current.CycleHoraire = value;
                    this.IsDirty = true;
                    // Only this property's errors are cleared. The other properties keep their
                    // errors until their own setter or Validate runs.
                    base.ClearErrors("CycleHoraire");
                    this.OnNotify("CycleHoraire");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? Debut
        {
            get => 
                this._current.Debut;
            set
            {
                if (this._current.Debut != value)
                {
                    this._current.Debut = value;
                    this.IsDirty = true;
                    base.ClearErrors("Debut");
                    this.OnNotify("Debut");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Dimanche
        {
            get => 
                this._current.Dimanche;
            set
            {
                if (this._current.Dimanche != value)
                {
                    this._current.Dimanche = value;
                    this.IsDirty = true;
                    base.ClearErrors("Dimanche");
                    this.OnNotify("Dimanche");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public DateTime? Fin
        {
            get => 
                this._current.Fin;
            set
            {
                if (this._current.Fin != value)
                {
                    this._current.Fin = value;
                    this.IsDirty = true;
                    base.ClearErrors("Fin");
                    this.OnNotify("Fin");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int? HorairecodeId
        {
            get => 
                this._current.HorairecodeId;
            set
            {
                if (this._current.HorairecodeId != value)
                {
                    this._current.HorairecodeId = value;
                    this.IsDirty = true;
                    base.ClearErrors("HorairecodeId");
                    this.OnNotify("HorairecodeId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int? HoraireBaseId
        {
            get => 
                this._current.HoraireBaseId;
            set
            {
                if (this._current.HoraireBaseId != value)
                {
                    this._current.HoraireBaseId = value;
                    this.IsDirty = true;
                    base.ClearErrors("HoraireBaseId");
                    this.OnNotify("HoraireBaseId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public int Id
        {
            get => 
                this._current.Id;
            set
            {
                // Changing Id marks the row dirty. For a saved row, the next UPDATE writes the new
                // id into the row that _original.Id identifies.
                if (this._current.Id != value)
                {
                    this._current.Id = value;
                    this.IsDirty = true;
                    base.ClearErrors("Id");
                    this.OnNotify("Id");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Jeudi
        {
            get => 
                this._current.Jeudi;
            set
            {
                if (this._current.Jeudi != value)
                {
                    this._current.Jeudi = value;
                    this.IsDirty = true;
                    base.ClearErrors("Jeudi");
                    this.OnNotify("Jeudi");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Lundi
        {
            get => 
                this._current.Lundi;
            set
            {
                if (this._current.Lundi != value)
                {
                    this._current.Lundi = value;
                    this.IsDirty = true;
                    base.ClearErrors("Lundi");
                    this.OnNotify("Lundi");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Mardi
        {
            get => 
                this._current.Mardi;
            set
            {
                if (this._current.Mardi != value)
                {
                    this._current.Mardi = value;
                    this.IsDirty = true;
                    base.ClearErrors("Mardi");
                    this.OnNotify("Mardi");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Mercredi
        {
            get => 
                this._current.Mercredi;
            set
            {
                if (this._current.Mercredi != value)
                {
                    this._current.Mercredi = value;
                    this.IsDirty = true;
                    base.ClearErrors("Mercredi");
                    this.OnNotify("Mercredi");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public string RemplacantAbsId
        {
            get => 
                this._current.RemplacantAbsId;
            set
            {
                // The write is skipped when both sides are equal after mapping null to "", or
                // after mapping "" to null. For example, a current value of null and an incoming
                // "" counts as no change, so IsDirty stays false.
                if (!((((this._current.RemplacantAbsId == null) ? "" : this._current.RemplacantAbsId) == ((value == null) ? "" : value)) || (((this._current.RemplacantAbsId == "") ? null : this._current.RemplacantAbsId) == ((value == "") ? null : value))))
                {
                    this._current.RemplacantAbsId = value;
                    this.IsDirty = true;
                    base.ClearErrors("RemplacantAbsId");
                    // The length is checked right away, so a binding sees the error as soon as a
                    // value longer than 100 characters is entered.
                    if ((this.RemplacantAbsId != null) && (this.RemplacantAbsId.Length > Math.Min(0x7fffffff, 100)))
                    {
                        base.AddError("RemplacantAbsId", string.Format(ErrorResources.ContentToLong, 100));
                    }
                    this.OnNotify("RemplacantAbsId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public string RemplacantId
        {
            get => 
                this._current.RemplacantId;
            set
            {
                // The same null/"" equivalence as RemplacantAbsId, which avoids marking the row
                // dirty when a bound text box turns null into an empty string.
                if (!((((this._current.RemplacantId == null) ? "" : this._current.RemplacantId) == ((value == null) ? "" : value)) || (((this._current.RemplacantId == "") ? null : this._current.RemplacantId) == ((value == "") ? null : value))))
                {
                    this._current.RemplacantId = value;
                    this.IsDirty = true;
                    base.ClearErrors("RemplacantId");
                    if ((this.RemplacantId != null) && (this.RemplacantId.Length > Math.Min(0x7fffffff, 100)))
                    {
                        base.AddError("RemplacantId", string.Format(ErrorResources.ContentToLong, 100));
                    }
                    this.OnNotify("RemplacantId");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Rotation
        {
            get => 
                this._current.Rotation;
            set
            {
                if (this._current.Rotation != value)
                {
                    this._current.Rotation = value;
                    this.IsDirty = true;
                    base.ClearErrors("Rotation");
                    this.OnNotify("Rotation");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Samedi
        {
            get => 
                this._current.Samedi;
            set
            {
                if (this._current.Samedi != value)
                {
                    this._current.Samedi = value;
                    this.IsDirty = true;
                    base.ClearErrors("Samedi");
                    this.OnNotify("Samedi");
                }
            }
        }

        [Display(AutoGenerateField=false)]
        public bool? Vendredi
        {
            get => 
                this._current.Vendredi;
            set
            {
                if (this._current.Vendredi != value)
                {
                    this._current.Vendredi = value;
                    this.IsDirty = true;
                    base.ClearErrors("Vendredi");
                    this.OnNotify("Vendredi");
                }
            }
        }

        /// <summary>
        /// Loads only the rows whose horaire_base_id equals the given id. The loader's Sql replaces
        /// the default FROM with a filtered one.
        /// </summary>
        public static void LoadAsync(int horaireBaseId, Action<List<HoraireBaseTacheRow>> callback)
        {
            RowLoader<HoraireBaseTacheRow> rowLoader = new RowLoader<HoraireBaseTacheRow> {
                Sql = " FROM " + TableName + " WHERE horaire_base_id = " + horaireBaseId.ToSql()
            };
            LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// A value type, so every assignment between _current, _original, _backup and the locals in
        /// SaveAsync makes an independent copy rather than a shared reference.
        /// </summary>
        private struct HoraireBaseTacheRecord
        {
            public int? CycleHoraire;
            public DateTime? Debut;
            public bool? Dimanche;
            public DateTime? Fin;
            public int? HorairecodeId;
            public int? HoraireBaseId;
            public int Id;
            public bool? Jeudi;
            public bool? Lundi;
            public bool? Mardi;
            public bool? Mercredi;
            public string RemplacantAbsId;
            public string RemplacantId;
            public bool? Rotation;
            public bool? Samedi;
            public bool? Vendredi;
        }
    }
}
