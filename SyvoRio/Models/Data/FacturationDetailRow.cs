/*
 * Maps rows of the facturation_detail table to an editable, change-notifying object used as the
 * row type of a data grid. Loading runs a SELECT through WebCommand, reads 20 columns by ordinal
 * into a private struct, and hands the list to the caller on the dispatcher thread. Property
 * setters write into the current struct, mark the row dirty and re-check length limits. BeginEdit
 * and CancelEdit snapshot and restore that struct, while _original keeps the last stored copy,
 * whose Id is the key for an UPDATE. SaveAsync inserts a detached row or updates a stored one, and
 * DeleteAsync removes it; both ignore a second call while a request on the same row is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;
using System.ComponentModel.DataAnnotations;

// Cette classe est le type de ligne du grid FacturationDetail.

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Implements IEditableObject so a data grid can open, commit and cancel an edit on a row. All
    /// field values live in one FacturationDetailRecord struct, so a whole-row snapshot is taken by
    /// plain assignment.
    /// </summary>
    public class FacturationDetailRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; a non-null value means an edit is open, and
        /// CancelEdit copies it back. Because the record is a struct, setter changes made to
        /// _current after the snapshot do not reach this copy.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it was when the edit began, so cancelling restores the previous dirty state
        /// instead of forcing it to true or false.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Working values that every property reads and writes; the INSERT and UPDATE statements
        /// are built from it.
        /// </summary>
        private FacturationDetailRecord _current;
        /// <summary>
        /// Copy of the values last loaded or saved. Its Id is the key in the UPDATE's WHERE clause,
        /// so changing Id and then saving moves the stored row to the new key.
        /// </summary>
        private FacturationDetailRecord _original;

        /// <summary>
        /// A fresh record holds only nulls and an Id of 0, so this class's length checks find
        /// nothing here; they only fire on non-null strings.
        /// </summary>
        public FacturationDetailRow()
        {
            Validate();
        }

        /// <summary>
        /// A second BeginEdit while a snapshot exists is ignored. Nested calls therefore keep the
        /// values from the first call, and a single CancelEdit reverts to them.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Hook run at the end of BeginEdit, after the snapshot is stored; it is left empty here.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row when a handler is attached; the null check avoids
        /// invoking an event that has no subscribers.
        /// </summary>
        private void OnRowChanged()
        {
            if(this.RowChanged!=null)
                this.RowChanged(this);

        }

        /// <summary>
        /// Restores the snapshot taken by BeginEdit, closes the edit, restores the earlier dirty
        /// flag, re-runs validation on the restored values and notifies bindings. Without an open
        /// snapshot it does nothing.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;
            // The unbox copies the saved struct back, which discards every property change made
            // since BeginEdit, including changes to the display-only fields.
            _current = (FacturationDetailRecord)_backup;
            _backup = null;
            this.IsDirty = this._backupIsDirty;
            this.Validate();
            this.OnNotify("");
        }

        /// <summary>
        /// Deletes the stored row whose id equals the current Id, then marks this row Deleted and
        /// clean, so later SaveAsync calls return without writing. The callback runs only after the
        /// server reply has been read without error.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            // While a save or delete on this row is pending, the call returns at once and the
            // callback is not run.
            if (this.IsProcessing)
                return;
            this.IsProcessing = true;
            var cmd = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };
            cmd.ExecuteNonQuery(result =>
            {
                // If reading the reply throws, IsProcessing is reset before the exception is
                // rethrown. Without the reset the row would stay locked, and every later save or
                // delete would silently return.
                try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                this.IsProcessing = false;
                this.IsDirty = false;
                if (callback != null)
                    callback();
            }
            );
        }

        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Number of columns in SelectClause. LoadAsync reads ordinals 0 to 19, which must line up
        /// with this order.
        /// </summary>
        public const int FieldCount = 20;
        /// <summary>
        /// The position of each column is the reader ordinal used in LoadAsync; for example, t.id
        /// is the thirteenth column and is read at ordinal 12. Adding or reordering a column means
        /// updating those ordinals.
        /// </summary>
        public const string SelectClause = "SELECT t.date,t.debut,t.description,t.description2,t.facturation_id,t.fin,t.fonction_id,t.frais_id,t.groupe_age_id,t.horairecode_id,t.horaire_frais_id,t.horaire_id,t.id,t.personne_id,t.remplacement_frais,t.remplacement_id,t.statut,t.tache_id,t.taux,t.valeur";

        /// <summary>
        /// Table name with the alias t, which the qualified columns of SelectClause refer to; it is
        /// used only in the FROM clause of reads.
        /// </summary>
        public static string TableName = "facturation_detail t";
        /// <summary>
        /// Bare table name used in INSERT, UPDATE and DELETE statements, where no alias is written.
        /// </summary>
        public static string RealTableName = "facturation_detail";

        /// <summary>
        /// Builds the query from SelectClause or the loader's own select text plus a FROM part,
        /// runs it, turns each result row into a clean FacturationDetailRow and passes the list to
        /// callback. A custom select must still start with the same 20 columns in the same order,
        /// because they are read by ordinal.
        /// </summary>
        public static void LoadAsync(Action<List<FacturationDetailRow>> callback, RowLoader<FacturationDetailRow> rowLoader=null)
      {
            // A loader whose Select is empty falls back to the default column list.
            var sql=rowLoader==null || rowLoader.Select=="" ? SelectClause : rowLoader.Select;
            // With Distinct set, SELECT becomes SELECT DISTINCT; otherwise the replace leaves the
            // text unchanged.
            sql=sql.Replace("SELECT",rowLoader!=null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // The loader's Sql replaces the whole default FROM part, so it must bring its own FROM
            // clause. With no loader, the text is SelectClause followed by " FROM
            // facturation_detail t".
            var session = sql + (rowLoader== null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM "+TableName : rowLoader.Sql);
            var cmd = new WebCommand
            {
                CommandText = session, IsSynchronizedWithDispatcher = false
            };
           // The command is created with IsSynchronizedWithDispatcher set to false. The handler
           // builds the list itself and then posts the finished list to the dispatcher at the end.
           cmd.ExecuteReader(result =>
            {
                var list=new List<FacturationDetailRow>();
                using (var reader = result.ReadResult())
                {
                    // Optional hook that receives the reader and the freshly filled row, so a
                    // custom loader can read columns after the twentieth or adjust values before
                    // validation runs.
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Loaded rows are marked Inserted, meaning they already exist in the
                        // table, so SaveAsync takes the UPDATE path for them.
                        var row = new FacturationDetailRow { RowState = RowState.Inserted };
                        // Every column except id is null-checked before it is read; a null id
                        // would make GetInt32 fail for that row. The three display fields are not
                        // read here and stay null unless the selector sets them.
                        row._current = new FacturationDetailRecord
                        {
                            Date = reader.IsDbNull(0) ? null : (DateTime?)reader.GetDateTime(0),
                            Debut = reader.IsDbNull(1) ? null : (DateTime?)reader.GetDateTime(1),
                            Description = reader.IsDbNull(2) ? null : reader.GetString(2),
                            Description2 = reader.IsDbNull(3) ? null : reader.GetString(3),
                            FacturationId = reader.IsDbNull(4) ? null : (int?)reader.GetInt32(4),
                            Fin = reader.IsDbNull(5) ? null : (DateTime?)reader.GetDateTime(5),
                            FonctionId = reader.IsDbNull(6) ? null : (int?)reader.GetInt32(6),
                            FraisId = reader.IsDbNull(7) ? null : (int?)reader.GetInt32(7),
                            GroupeAgeId = reader.IsDbNull(8) ? null : (int?)reader.GetInt32(8),
                            HorairecodeId = reader.IsDbNull(9) ? null : (int?)reader.GetInt32(9),
                            HoraireFraisId = reader.IsDbNull(10) ? null : (int?)reader.GetInt32(10),
                            HoraireId = reader.IsDbNull(11) ? null : (int?)reader.GetInt32(11),
                            Id = reader.GetInt32(12),
                            PersonneId = reader.IsDbNull(13) ? null : reader.GetString(13),
                            RemplacementFrais = reader.IsDbNull(14) ? null : (int?)reader.GetInt32(14),
                            RemplacementId = reader.IsDbNull(15) ? null : (int?)reader.GetInt32(15),
                            Statut = reader.IsDbNull(16) ? null : (int?)reader.GetInt32(16),
                            TacheId = reader.IsDbNull(17) ? null : (int?)reader.GetInt32(17),
                            Taux = reader.IsDbNull(18) ? null : (decimal?)reader.GetDecimal(18),
                            Valeur = reader.IsDbNull(19) ? null : (decimal?)reader.GetDecimal(19)
                        };
                        if (selector!=null)
                            selector(reader, row);
                        row.Validate();
                        // The selector may assign values through setters, which mark the row
                        // dirty. Clearing the flag here makes a freshly loaded row start clean.
                        row.IsDirty = false;
                        // Struct assignment copies the loaded values, so _original keeps them even
                        // after later edits to _current.
                        row._original = row._current;
                        list.Add(row);
                    }
                } 
                // Hands the whole list to the caller on the dispatcher thread in a single call,
                // after the reader has been disposed. An empty result still calls back with an
                // empty list.
                Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
            }
      );
      }

        /// <summary>
        /// Persists the row: a Detached row is inserted and receives its Id from the server, and
        /// any other dirty, non-deleted row is updated in place. The callback runs after success,
        /// or at once when there is nothing to save. It does not run at all if another request on
        /// this row is pending.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if(this.IsProcessing)
                return;
            // A clean row needs no write, so the callback fires at once.
            if (!this.IsDirty)
            {
                if (callback!=null)
                    callback();
                return;
            }
            // A deleted row is never written again; the callback still fires.
            if (this.RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }
            this.IsProcessing = true;
            var cmd = new WebCommand();
            // Detached marks a row that has not been stored yet; every other state reaching this
            // point goes to the UPDATE branch.
            if(this.RowState==RowState.Detached)
            {
                // All 20 columns are written, including id as currently held. The same command
                // then selects LAST_INSERT_ID(), so the reply carries the id the server assigned.
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`date`,`debut`,`description`,`description2`,`facturation_id`,`fin`,`fonction_id`,`frais_id`,`groupe_age_id`,`horairecode_id`,`horaire_frais_id`,`horaire_id`,`id`,`personne_id`,`remplacement_frais`,`remplacement_id`,`statut`,`tache_id`,`taux`,`valeur`) VALUES ("+
                _current.Date.ToSql()+","+
                _current.Debut.ToSql()+","+
                _current.Description.ToSql()+","+
                _current.Description2.ToSql()+","+
                _current.FacturationId.ToSql()+","+
                _current.Fin.ToSql()+","+
                _current.FonctionId.ToSql()+","+
                _current.FraisId.ToSql()+","+
                _current.GroupeAgeId.ToSql()+","+
                _current.HorairecodeId.ToSql()+","+
                _current.HoraireFraisId.ToSql()+","+
                _current.HoraireId.ToSql()+","+
                _current.Id.ToSql()+","+
                _current.PersonneId.ToSql()+","+
                _current.RemplacementFrais.ToSql()+","+
                _current.RemplacementId.ToSql()+","+
                _current.Statut.ToSql()+","+
                _current.TacheId.ToSql()+","+
                _current.Taux.ToSql()+","+
                _current.Valeur.ToSql()+");"+
                "SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result =>
                {
                    // Reading the reply sets Id through its setter, which flags the row dirty
                    // until the reset below. On failure, IsProcessing is cleared before the
                    // exception is rethrown, so the row is not left locked.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
                    // This copy is made after Id is set, so the next UPDATE's WHERE clause targets
                    // the newly inserted row.
                    _original = _current;
                    // From here on the row counts as stored, so further saves update it instead of
                    // inserting it again.
                    RowState = RowState.Inserted;
                    this.IsProcessing = false;
                    this.IsDirty = false;
                    if (callback != null)
                        callback();
                }
                );
            }
            else
            {
                // Every column is rewritten, including id, while the WHERE clause uses the id from
                // _original. For example, a row loaded with id 7 and edited to id 9 updates stored
                // row 7 so that it becomes row 9.
                cmd.CommandText = "UPDATE " + RealTableName + " SET `date`=" + _current.Date.ToSql()+",`debut`="+_current.Debut.ToSql()+",`description`="+_current.Description.ToSql()+",`description2`="+_current.Description2.ToSql()+",`facturation_id`="+_current.FacturationId.ToSql()+",`fin`="+_current.Fin.ToSql()+",`fonction_id`="+_current.FonctionId.ToSql()+",`frais_id`="+_current.FraisId.ToSql()+",`groupe_age_id`="+_current.GroupeAgeId.ToSql()+",`horairecode_id`="+_current.HorairecodeId.ToSql()+",`horaire_frais_id`="+_current.HoraireFraisId.ToSql()+",`horaire_id`="+_current.HoraireId.ToSql()+",`id`="+_current.Id.ToSql()+",`personne_id`="+_current.PersonneId.ToSql()+",`remplacement_frais`="+_current.RemplacementFrais.ToSql()+",`remplacement_id`="+_current.RemplacementId.ToSql()+",`statut`="+_current.Statut.ToSql()+",`tache_id`="+_current.TacheId.ToSql()+",`taux`="+_current.Taux.ToSql()+",`valeur`="+_current.Valeur.ToSql()+" WHERE `id` = "+_original.Id.ToSql()+"";
                // Copy of the values sent in this statement. It becomes _original when the reply
                // arrives, so changes made to _current while the request is pending are not
                // recorded as saved values.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                    {
                        // On a failed reply, IsProcessing is reset before rethrowing so the row
                        // can be saved again.
                        try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
                        _original = saved;
                        RowState = RowState.Inserted;
                        this.IsProcessing = false;
                        this.IsDirty = false;
                        if (callback != null)
                            callback();
                    }
                );
            }
        }

        /// <summary>
        /// Adds a length error for each string field over its limit: 4000 characters for
        /// Description, 200 for Description2 and 255 for PersonneId. Math.Min with int.MaxValue
        /// yields the limit itself, so a 4001-character Description gets ContentToLong formatted
        /// with 4000.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if(this.Description!=null && this.Description.Length>Math.Min(int.MaxValue,4000))
                this.AddError("Description", string.Format(ErrorResources.ContentToLong, 4000)); //Emis par le gestionnaire
            if(this.Description2!=null && this.Description2.Length>Math.Min(int.MaxValue,200))
                this.AddError("Description2", string.Format(ErrorResources.ContentToLong, 200)); //Emis par le gestionnaire
            if(this.PersonneId!=null && this.PersonneId.Length>Math.Min(int.MaxValue,255))
                this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255)); //Emis par le gestionnaire
        }


        /// <summary>
        /// Keeps the property out of automatically generated grid columns, as on every mapped
        /// property below.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime? Date
        {
            get{return  _current.Date;}

            set
            {
                DateTime? oldValue = _current.Date;
                // Equal values, including two nulls, return early, so no dirty flag or change
                // notification is raised. Every nullable property setter below uses the same
                // pattern.
                if (oldValue == value)
                    return;
                oldValue = _current.Date;
                _current.Date = value;
                this.IsDirty = true;
                this.ClearErrors("Date");
                this.OnNotify("Date");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? Debut
        {
            get{return  _current.Debut;}

            set
            {
                DateTime? oldValue = _current.Debut;
                if (oldValue == value)
                    return;
                oldValue = _current.Debut;
                _current.Debut = value;
                this.IsDirty = true;
                this.ClearErrors("Debut");
                this.OnNotify("Debut");
            }
        }
        /// <summary>
        /// Description du temps facturé
        /// </summary>

        [Display(AutoGenerateField = false)]
        public string Description
        {
            get{return  _current.Description;}

            set
            {
                string oldValue = _current.Description;
                // Null and the empty string count as the same value here. Replacing null with ""
                // returns without marking the row dirty, while any real change falls through.
                if ((oldValue??"") == (value??""))
                    return;
                if(_current.Description=="")
                    oldValue=null;
                if (oldValue == (value=="" ? null : value))
                    return;
                oldValue = _current.Description;
                // The value is stored exactly as given, so an empty string is not turned into
                // null.
                _current.Description = value;
                this.IsDirty = true;
                this.ClearErrors("Description");
                // After this field's errors are cleared, only its own limit is re-checked; errors
                // on other fields are left as they were.
                if(this.Description!=null && this.Description.Length>Math.Min(int.MaxValue,4000))
                    this.AddError("Description", string.Format(ErrorResources.ContentToLong, 4000)); //Emis par le gestionnaire
                this.OnNotify("Description");
            }
        }
        /// <summary>
        /// champ optionnel pour désigner une deuxième personne associée au temps facturé
        /// </summary>

        [Display(AutoGenerateField = false)]
        public string Description2
        {
            get{return  _current.Description2;}

            set
            {
                string oldValue = _current.Description2;
                if ((oldValue??"") == (value??""))
                    return;
                if(_current.Description2=="")
                    oldValue=null;
                if (oldValue == (value=="" ? null : value))
                    return;
                oldValue = _current.Description2;
                _current.Description2 = value;
                this.IsDirty = true;
                this.ClearErrors("Description2");
                if(this.Description2!=null && this.Description2.Length>Math.Min(int.MaxValue,200))
                    this.AddError("Description2", string.Format(ErrorResources.ContentToLong, 200)); //Emis par le gestionnaire
                this.OnNotify("Description2");
            }
        }
        /// <summary>
        /// Champ de relation vers facturation
        /// </summary>

        [Display(AutoGenerateField = false)]
        public int? FacturationId
        {
            get{return  _current.FacturationId;}

            set
            {
                int? oldValue = _current.FacturationId;
                if (oldValue == value)
                    return;
                oldValue = _current.FacturationId;
                _current.FacturationId = value;
                this.IsDirty = true;
                this.ClearErrors("FacturationId");
                this.OnNotify("FacturationId");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? Fin
        {
            get{return  _current.Fin;}

            set
            {
                DateTime? oldValue = _current.Fin;
                if (oldValue == value)
                    return;
                oldValue = _current.Fin;
                _current.Fin = value;
                this.IsDirty = true;
                this.ClearErrors("Fin");
                this.OnNotify("Fin");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? FonctionId
        {
            get{return  _current.FonctionId;}

            set
            {
                int? oldValue = _current.FonctionId;
                if (oldValue == value)
                    return;
                oldValue = _current.FonctionId;
                _current.FonctionId = value;
                this.IsDirty = true;
                this.ClearErrors("FonctionId");
                this.OnNotify("FonctionId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? FraisId
        {
            get{return  _current.FraisId;}

            set
            {
                int? oldValue = _current.FraisId;
                if (oldValue == value)
                    return;
                oldValue = _current.FraisId;
                _current.FraisId = value;
                this.IsDirty = true;
                this.ClearErrors("FraisId");
                this.OnNotify("FraisId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? GroupeAgeId
        {
            get{return  _current.GroupeAgeId;}

            set
            {
                int? oldValue = _current.GroupeAgeId;
                if (oldValue == value)
                    return;
                oldValue = _current.GroupeAgeId;
                _current.GroupeAgeId = value;
                this.IsDirty = true;
                this.ClearErrors("GroupeAgeId");
                this.OnNotify("GroupeAgeId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? HorairecodeId
        {
            get{return  _current.HorairecodeId;}

            set
            {
                int? oldValue = _current.HorairecodeId;
                if (oldValue == value)
                    return;
                oldValue = _current.HorairecodeId;
                _current.HorairecodeId = value;
                this.IsDirty = true;
                this.ClearErrors("HorairecodeId");
                this.OnNotify("HorairecodeId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? HoraireFraisId
        {
            get{return  _current.HoraireFraisId;}

            set
            {
                int? oldValue = _current.HoraireFraisId;
                if (oldValue == value)
                    return;
                oldValue = _current.HoraireFraisId;
                _current.HoraireFraisId = value;
                this.IsDirty = true;
                this.ClearErrors("HoraireFraisId");
                this.OnNotify("HoraireFraisId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? HoraireId
        {
            get{return  _current.HoraireId;}

            set
            {
                int? oldValue = _current.HoraireId;
                if (oldValue == value)
                    return;
                oldValue = _current.HoraireId;
                _current.HoraireId = value;
                this.IsDirty = true;
                this.ClearErrors("HoraireId");
                this.OnNotify("HoraireId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int Id
        {
            get{return  _current.Id;}

            set
            {
                int oldValue = _current.Id;
                // Changing Id marks the row dirty like any other field. On the next update, the
                // stored row is still located by the Id held in _original.
                if (oldValue == value)
                    return;
                oldValue = _current.Id;
                _current.Id = value;
                this.IsDirty = true;
                this.ClearErrors("Id");
                this.OnNotify("Id");
            }
        }
        /// <summary>
        /// membre du personnel à facturer
        /// </summary>

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get{return  _current.PersonneId;}

            set
            {
                string oldValue = _current.PersonneId;
                // Follows the same null-versus-empty rule as Description, with a 255-character
                // limit checked below.
                if ((oldValue??"") == (value??""))
                    return;
                if(_current.PersonneId=="")
                    oldValue=null;
                if (oldValue == (value=="" ? null : value))
                    return;
                oldValue = _current.PersonneId;
                _current.PersonneId = value;
                this.IsDirty = true;
                this.ClearErrors("PersonneId");
                if(this.PersonneId!=null && this.PersonneId.Length>Math.Min(int.MaxValue,255))
                    this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255)); //Emis par le gestionnaire
                this.OnNotify("PersonneId");
            }
        }
        /// <summary>
        /// Frais à utiliser pendant une remplacement
        /// </summary>

        [Display(AutoGenerateField = false)]
        public int? RemplacementFrais
        {
            get{return  _current.RemplacementFrais;}

            set
            {
                int? oldValue = _current.RemplacementFrais;
                if (oldValue == value)
                    return;
                oldValue = _current.RemplacementFrais;
                _current.RemplacementFrais = value;
                this.IsDirty = true;
                this.ClearErrors("RemplacementFrais");
                this.OnNotify("RemplacementFrais");
            }
        }
        /// <summary>
        /// Champ de relation vers remplacement
        /// </summary>

        [Display(AutoGenerateField = false)]
        public int? RemplacementId
        {
            get{return  _current.RemplacementId;}

            set
            {
                int? oldValue = _current.RemplacementId;
                if (oldValue == value)
                    return;
                oldValue = _current.RemplacementId;
                _current.RemplacementId = value;
                this.IsDirty = true;
                this.ClearErrors("RemplacementId");
                this.OnNotify("RemplacementId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Statut
        {
            get{return  _current.Statut;}

            set
            {
                int? oldValue = _current.Statut;
                if (oldValue == value)
                    return;
                oldValue = _current.Statut;
                _current.Statut = value;
                this.IsDirty = true;
                this.ClearErrors("Statut");
                this.OnNotify("Statut");
            }
        }
        /// <summary>
        /// tache associee au frais
        /// </summary>

        [Display(AutoGenerateField = false)]
        public int? TacheId
        {
            get{return  _current.TacheId;}

            set
            {
                int? oldValue = _current.TacheId;
                if (oldValue == value)
                    return;
                oldValue = _current.TacheId;
                _current.TacheId = value;
                this.IsDirty = true;
                this.ClearErrors("TacheId");
                this.OnNotify("TacheId");
            }
        }
        [Display(AutoGenerateField = false)]
        public decimal? Taux
        {
            get{return  _current.Taux;}

            set
            {
                decimal? oldValue = _current.Taux;
                if (oldValue == value)
                    return;
                oldValue = _current.Taux;
                _current.Taux = value;
                this.IsDirty = true;
                this.ClearErrors("Taux");
                this.OnNotify("Taux");
            }
        }
        /// <summary>
        /// Nobre d'heures / jours à facturer.
        /// </summary>

        [Display(AutoGenerateField = false)]
        public decimal? Valeur
        {
            get{return  _current.Valeur;}

            set
            {
                decimal? oldValue = _current.Valeur;
                if (oldValue == value)
                    return;
                oldValue = _current.Valeur;
                _current.Valeur = value;
                this.IsDirty = true;
                this.ClearErrors("Valeur");
                this.OnNotify("Valeur");
            }
        }
        /// <summary>
        /// Loads only the details whose facturation_id equals the given value, reusing the general
        /// loader with the default column list. For 42, the FROM part is the aliased table followed
        /// by a WHERE on facturation_id with 42 converted by ToSql.
        /// </summary>
        public static void LoadAsync(Int32 facturation,Action<List<FacturationDetailRow>> callback)
        {
            // Sql starts with its own FROM because the general loader uses it in place of the
            // default FROM clause.
            var rowLoader = new RowLoader < FacturationDetailRow>
                {
                    Sql = " FROM " + TableName + " WHERE facturation_id = " + facturation.ToSql()
                };
                LoadAsync(callback, rowLoader);
        }

        /// <summary>
        /// Display-only values: they are not in SelectClause, the INSERT or the UPDATE. Their
        /// setters only notify; they neither mark the row dirty nor touch validation errors. They
        /// live in the record, so CancelEdit restores them as well.
        /// </summary>
        public int? InstallationId { get { return _current.InstallationId; } set { if (_current.InstallationId == value) return; _current.InstallationId = value; OnNotify("InstallationId"); } }
        public string NomPrenom { get { return _current.NomPrenom; } set { if (_current.NomPrenom == value) return; _current.NomPrenom = value; OnNotify("NomPrenom"); } }
        public string InstallationNom { get { return _current.InstallationNom; } set { if (_current.InstallationNom == value) return; _current.InstallationNom = value; OnNotify("InstallationNom"); } }
        /// <summary>
        /// Value type holding one row's fields. Copying it by assignment is what gives _backup and
        /// _original independent snapshots.
        /// </summary>
        private struct FacturationDetailRecord
        {
            public DateTime? Date;

            public DateTime? Debut;
            /// <summary>
            /// Description du temps facturé
            /// </summary>

            public string Description;
            /// <summary>
            /// champ optionnel pour désigner une deuxième personne associée au temps facturé
            /// </summary>

            public string Description2;
            /// <summary>
            /// Champ de relation vers facturation
            /// </summary>

            public int? FacturationId;

            public DateTime? Fin;

            public int? FonctionId;

            public int? FraisId;

            public int? GroupeAgeId;

            public int? HorairecodeId;

            public int? HoraireFraisId;

            public int? HoraireId;

            /// <summary>
            /// Non-nullable, so a new record starts at 0; LoadAsync reads it without a null check.
            /// </summary>
            public int Id;
            /// <summary>
            /// membre du personnel à facturer
            /// </summary>

            public string PersonneId;
            /// <summary>
            /// Frais à utiliser pendant une remplacement
            /// </summary>

            public int? RemplacementFrais;
            /// <summary>
            /// Champ de relation vers remplacement
            /// </summary>

            public int? RemplacementId;

            public int? Statut;
            /// <summary>
            /// tache associee au frais
            /// </summary>

            public int? TacheId;

            public decimal? Taux;
            /// <summary>
            /// Nobre d'heures / jours à facturer.
            /// </summary>

            public decimal? Valeur;
            /// <summary>
            /// Held only in memory: filled by a loader's selector or by callers, and never written
            /// to the table.
            /// </summary>
            public int? InstallationId;
            public string NomPrenom;
            public string InstallationNom;
        }
    }
}
