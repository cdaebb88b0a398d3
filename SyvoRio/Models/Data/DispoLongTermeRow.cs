/*
 * Maps one row of the dispo_long_terme table to an editable, change-notifying object and moves it
 * to and from the server as SQL text sent through WebCommand. All column values live in a private
 * value-type record held in _current. _original keeps a copy of the values last read or saved, and
 * a boxed copy in _backup supports the BeginEdit, CancelEdit and EndEdit cycle. LoadAsync builds a
 * SELECT, reads each result row by column position into a new record, and hands the list to its
 * callback through the dispatcher. SaveAsync then sends an INSERT for detached rows or an UPDATE
 * keyed on the original id, and DeleteAsync removes the row by id; IsProcessing drops a second
 * save or delete while one is in flight. Property setters mark the row dirty, refresh length
 * errors and notify listeners, and turning a weekday flag off also clears that day's start and end
 * hours.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Cette classe représente une ligne de la table 'dispo_long_terme' de la BD
	/// </summary>
	public class DispoLongTermeRow : Row, IEditableObject
	{
        /// <summary>
        /// Number of columns in SelectClause, which are read at positions 0 to 30. It is therefore
        /// also the position of the first extra column that a custom query appends, which is the
        /// column LoadCalc reads.
        /// </summary>
        public const int FieldCount = 31;
        /// <summary>
        /// LoadAsync reads columns by position, so the order here is a contract: bc_id is at 0, id
        /// at 20 and vendredi at 30. A custom Select passed through RowLoader must keep this order.
        /// The t. prefix relies on the alias carried by TableName.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.debut,t.dimanche,t.fin,t.heure_debut,t.heure_debut_dim,t.heure_debut_jeu,t.heure_debut_lun,t.heure_debut_mar,t.heure_debut_mer,t.heure_debut_sam,t.heure_debut_ven,t.heure_fin,t.heure_fin_dim,t.heure_fin_jeu,t.heure_fin_lun,t.heure_fin_mar,t.heure_fin_mer,t.heure_fin_sam,t.heure_fin_ven,t.id,t.import_key,t.jeudi,t.lundi,t.mardi,t.mercredi,t.note,t.personne_id,t.raison_dispo_id,t.samedi,t.vendredi";
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open. Because the
        /// record is a struct, later setter changes to _current do not reach this copy.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it stood when the edit began; CancelEdit puts it back.
        /// </summary>
        private bool _backupIsDirty;
        /// <summary>
        /// Live column values, read and written by every property.
        /// </summary>
        private DispoLongTermeRecord _current;
        /// <summary>
        /// Copy of the values last loaded or saved. The UPDATE in SaveAsync uses its Id in the
        /// WHERE clause, so the stored row is still found after Id has been edited.
        /// </summary>
        private DispoLongTermeRecord _original;

        /// <summary>
        /// Table name with the alias t, used in FROM clauses so that the t.-prefixed columns of
        /// SelectClause and of the filtered LoadAsync resolve.
        /// </summary>
        public static string TableName;
        /// <summary>
        /// Bare table name for INSERT, UPDATE and DELETE, whose statements use unprefixed column
        /// names.
        /// </summary>
        public static string RealTableName;
        
        /// <summary>
        /// Sets both names once, before the type is first used. They are public static fields, so
        /// other code can still reassign them.
        /// </summary>
        static DispoLongTermeRow()
        {
            TableName = "dispo_long_terme t";
            RealTableName = "dispo_long_terme";
        }
        
		public DispoLongTermeRow()
		{
			// Validates the empty record: all nullable columns and strings start null and Id
			// starts at 0, so the three length checks find nothing. LoadAsync overwrites _current
			// after this runs and then validates again.
			Validate();
		}
		
	    #region Public methods

        /// <summary>
        /// A second call while an edit is open returns early, so the snapshot always reflects the
        /// state at the first BeginEdit. Assigning the struct to an object field boxes a copy,
        /// which is what lets CancelEdit restore it.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            // Hook for subclasses; it is empty in this class.
            OnBeginEdit();
        }
        
        /// <summary>
        /// Does nothing unless BeginEdit has been called since the last EndEdit or CancelEdit.
        /// Restoring replaces all fields at once, NomPrenom included, and bypasses the setters, so
        /// no weekday hook or per-field notification runs.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup != null)
            {
                _current = (DispoLongTermeRecord)_backup;
                _backup = null;
                IsDirty = _backupIsDirty;
                // During the edit the setters cleared and set errors field by field, so the errors
                // are rebuilt from the restored values.
                Validate();
                // Passes an empty name instead of one call per field, because any number of
                // columns may have changed back.
                OnNotify("");
            }
        }
        
        /// <summary>
        /// Sends a DELETE for the current Id. On success it marks the row Deleted and clean, then
        /// invokes callback. A call made while another delete or save is running is dropped, and
        /// callback is not called.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;

            // Set before the command is sent, and cleared in the completion delegate on both
            // success and failure.
            IsProcessing = true;

            // The key comes from _current, not _original, so an unsaved change to Id changes which
            // row is deleted.
            var command = new WebCommand
                              {
                                  CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
                              };
            command.ExecuteNonQuery(result =>
                                        {
                                            // ReadResult surfaces a server failure as an
                                            // exception. IsProcessing is reset before the rethrow
                                            // so the row can be saved or deleted again, and the
                                            // state changes and callback below are skipped.
                                            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                            // Once the row is Deleted, SaveAsync returns early for
                                            // it without sending SQL.
                                            RowState = RowState.Deleted;
                                            IsProcessing = false;
                                            IsDirty = false;
                                            if (callback != null)
                                                callback();
                                        });
        }

        /// <summary>
        /// Keeps the edited values and drops the snapshot. IsDirty stays as the setters left it,
        /// and the database is untouched until SaveAsync.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }
        
        protected override void OnBeginEdit()
        {}
        
	    /// <summary>
	    /// Copies the delegate into a local before the null test, so the handlers invoked are the
	    /// same ones that were tested even if a handler is removed in between.
	    /// </summary>
	    private void OnRowChanged()
	    {
	        var localEvent = RowChanged;
	        if (localEvent != null)
	            localEvent(this);
	    }
        
	    /// <summary>
	    /// Builds the query from three parts. The column list is SelectClause, or rowLoader.Select
	    /// when that is not empty; DISTINCT is optional; the tail is FROM TableName, or
	    /// rowLoader.Sql when that is not null or empty. With no loader, the command is the full
	    /// SELECT clause followed by FROM dispo_long_terme t, with no filter.
	    /// </summary>
	    public static void LoadAsync(Action<List<DispoLongTermeRow>> callback, RowLoader<DispoLongTermeRow> rowLoader = null)
        {
            var strQuery = rowLoader == null || rowLoader.Select == ""
                       ? SelectClause
                       : rowLoader.Select;
            // string.Replace changes every SELECT in the column part, so a custom Select that
            // contains a subquery gets DISTINCT there too. rowLoader.Sql is not touched by this
            // step.
            strQuery = strQuery.Replace("SELECT", rowLoader != null && rowLoader.Distinct
                                            ? "SELECT DISTINCT"
                                            : "SELECT");
            // A non-empty Sql replaces the FROM part entirely, so it must supply its own FROM,
            // joins and WHERE.
            var cmd = strQuery + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
                               ? " FROM " + TableName
                               : rowLoader.Sql);
			
			// IsSynchronizedWithDispatcher is off here, and the finished list reaches callback
			// through the dispatcher call at the end of this delegate.
			var command = new WebCommand { CommandText = cmd, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(delegate(WebResult<WebReader> result)
			{
                // Called outside the try. If it throws, the exception leaves this delegate and
                // callback is never invoked.
                WebReader r = result.ReadResult();
                var list = new List<DispoLongTermeRow>();
                try
                {
                    // Optional per-row hook. The filtered LoadAsync sets it to LoadCalc to read
                    // the extra name column.
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (r.Read())
                    {
                        // Rows are marked Inserted, meaning already stored, so a later SaveAsync
                        // sends an UPDATE rather than an INSERT. The record is written straight
                        // into _current, so no setter runs: the row is not marked dirty, no hours
                        // are cleared and no listener is notified. Each column is read at its
                        // SelectClause position. Only id, at 20, is read without a null test,
                        // because it is the record's one non-nullable column.
                        var row = new DispoLongTermeRow
                                      {
                                          RowState = RowState.Inserted,
                                          _current =
                                              new DispoLongTermeRecord
                                                  {
                                                       BcId = r.IsDbNull(0) ? (int?) null : r.GetInt32(0),
                                                       Debut = r.IsDbNull(1) ? (DateTime?) null : r.GetDateTime(1),
                                                       Dimanche = r.IsDbNull(2) ? (bool?) null : r.GetBoolean(2),
                                                       Fin = r.IsDbNull(3) ? (DateTime?) null : r.GetDateTime(3),
                                                       HeureDebut = r.IsDbNull(4) ? (DateTime?) null : r.GetDateTime(4),
                                                       HeureDebutDim = r.IsDbNull(5) ? (DateTime?) null : r.GetDateTime(5),
                                                       HeureDebutJeu = r.IsDbNull(6) ? (DateTime?) null : r.GetDateTime(6),
                                                       HeureDebutLun = r.IsDbNull(7) ? (DateTime?) null : r.GetDateTime(7),
                                                       HeureDebutMar = r.IsDbNull(8) ? (DateTime?) null : r.GetDateTime(8),
                                                       HeureDebutMer = r.IsDbNull(9) ? (DateTime?) null : r.GetDateTime(9),
                                                       HeureDebutSam = r.IsDbNull(10) ? (DateTime?) null : r.GetDateTime(10),
                                                       HeureDebutVen = r.IsDbNull(11) ? (DateTime?) null : r.GetDateTime(11),
                                                       HeureFin = r.IsDbNull(12) ? (DateTime?) null : r.GetDateTime(12),
                                                       HeureFinDim = r.IsDbNull(13) ? (DateTime?) null : r.GetDateTime(13),
                                                       HeureFinJeu = r.IsDbNull(14) ? (DateTime?) null : r.GetDateTime(14),
                                                       HeureFinLun = r.IsDbNull(15) ? (DateTime?) null : r.GetDateTime(15),
                                                       HeureFinMar = r.IsDbNull(16) ? (DateTime?) null : r.GetDateTime(16),
                                                       HeureFinMer = r.IsDbNull(17) ? (DateTime?) null : r.GetDateTime(17),
                                                       HeureFinSam = r.IsDbNull(18) ? (DateTime?) null : r.GetDateTime(18),
                                                       HeureFinVen = r.IsDbNull(19) ? (DateTime?) null : r.GetDateTime(19),
                                                       Id = r.GetInt32(20),
                                                       ImportKey = r.IsDbNull(21) ? null : r.GetString(21),
                                                       Jeudi = r.IsDbNull(22) ? (bool?) null : r.GetBoolean(22),
                                                       Lundi = r.IsDbNull(23) ? (bool?) null : r.GetBoolean(23),
                                                       Mardi = r.IsDbNull(24) ? (bool?) null : r.GetBoolean(24),
                                                       Mercredi = r.IsDbNull(25) ? (bool?) null : r.GetBoolean(25),
                                                       Note = r.IsDbNull(26) ? null : r.GetString(26),
                                                       PersonneId = r.IsDbNull(27) ? null : r.GetString(27),
                                                       RaisonDispoId = r.IsDbNull(28) ? (int?) null : r.GetInt32(28),
                                                       Samedi = r.IsDbNull(29) ? (bool?) null : r.GetBoolean(29),
                                                       Vendredi = r.IsDbNull(30) ? (bool?) null : r.GetBoolean(30)
                                                  }
                                      };
                        // The hook runs before Validate, so any values it sets are checked too. It
                        // also runs before _original is taken, so those values are part of the
                        // loaded snapshot.
                        if (selector != null)
                            selector(r, row);
                        row.Validate();
                        // Clears any dirty flag the hook's setters may have raised. A freshly
                        // loaded row therefore counts as unchanged, and SaveAsync on it calls
                        // callback at once.
                        row.IsDirty = false;
                        // Struct assignment copies, so later edits to _current leave _original as
                        // loaded.
                        row._original = row._current;
                        list.Add(row);
                    }
                }
                finally
                {
                    // The finally block disposes the reader even when a column read throws. In
                    // that case the exception propagates and callback is not called.
                    if (r != null)
                        r.Dispose();
                }
                // callback runs later through the dispatcher with the complete list, which is
                // empty when the query matched nothing.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                                                              {
                                                                  callback(list);
                                                              });
			}); 
		}
        
        /// <summary>
        /// The early returns come in a set order. A call made during another save or delete is
        /// dropped, and callback is not called. An unchanged row, or a deleted one, calls callback
        /// at once and sends no SQL. Otherwise a Detached row is inserted and a row in any other
        /// state is updated.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            if (!IsDirty)
            {
                if (callback != null)
                    callback();
                return;
            }

            // Reached only when the row is dirty, for instance when it was edited after
            // DeleteAsync. No SQL is sent, but callback still runs.
            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;

            var command = new WebCommand();

            // Detached marks a row that was never stored. Rows from LoadAsync, or from a completed
            // save, are Inserted and take the UPDATE branch.
            if (RowState == RowState.Detached)
            {
            // Every column is written, id included. The trailing SELECT LAST_INSERT_ID() makes the
            // command return the id the server reports, which is read as a scalar below.
            command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`debut`,`dimanche`,`fin`,`heure_debut`,`heure_debut_dim`,`heure_debut_jeu`,`heure_debut_lun`,`heure_debut_mar`,`heure_debut_mer`,`heure_debut_sam`,`heure_debut_ven`,`heure_fin`,`heure_fin_dim`,`heure_fin_jeu`,`heure_fin_lun`,`heure_fin_mar`,`heure_fin_mer`,`heure_fin_sam`,`heure_fin_ven`,`id`,`import_key`,`jeudi`,`lundi`,`mardi`,`mercredi`,`note`,`personne_id`,`raison_dispo_id`,`samedi`,`vendredi`) VALUES (" + _current.BcId.ToSql() + "," + _current.Debut.ToSql() + "," + _current.Dimanche.ToSql() + "," + _current.Fin.ToSql() + "," + _current.HeureDebut.ToSql() + "," + _current.HeureDebutDim.ToSql() + "," + _current.HeureDebutJeu.ToSql() + "," + _current.HeureDebutLun.ToSql() + "," + _current.HeureDebutMar.ToSql() + "," + _current.HeureDebutMer.ToSql() + "," + _current.HeureDebutSam.ToSql() + "," + _current.HeureDebutVen.ToSql() + "," + _current.HeureFin.ToSql() + "," + _current.HeureFinDim.ToSql() + "," + _current.HeureFinJeu.ToSql() + "," + _current.HeureFinLun.ToSql() + "," + _current.HeureFinMar.ToSql() + "," + _current.HeureFinMer.ToSql() + "," + _current.HeureFinSam.ToSql() + "," + _current.HeureFinVen.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImportKey.ToSql() + "," + _current.Jeudi.ToSql() + "," + _current.Lundi.ToSql() + "," + _current.Mardi.ToSql() + "," + _current.Mercredi.ToSql() + "," + _current.Note.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RaisonDispoId.ToSql() + "," + _current.Samedi.ToSql() + "," + _current.Vendredi.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                                          {
                                              // The returned id is written straight into the
                                              // record field, bypassing the Id setter, so no Id
                                              // notification is raised. On failure IsProcessing is
                                              // reset and the exception rethrown, which leaves the
                                              // row Detached and dirty, so a retry inserts again.
                                              try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                                              // _original now matches the stored row, so a later
                                              // UPDATE targets the new id.
                                              _original = _current;
                                              RowState = RowState.Inserted;
                                              IsProcessing = false;
                                              IsDirty = false;
                                              if (callback != null)
                                                  callback();
                                          });
            }
            else
            {
            // SET rewrites every column from _current, id included, while the WHERE uses
            // _original.Id. Example: a row loaded with id 7 whose Id was then set to 9 produces
            // SET `id`=9 and WHERE `id` = 7.
            command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`debut`=" + _current.Debut.ToSql() + ",`dimanche`=" + _current.Dimanche.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`heure_debut`=" + _current.HeureDebut.ToSql() + ",`heure_debut_dim`=" + _current.HeureDebutDim.ToSql() + ",`heure_debut_jeu`=" + _current.HeureDebutJeu.ToSql() + ",`heure_debut_lun`=" + _current.HeureDebutLun.ToSql() + ",`heure_debut_mar`=" + _current.HeureDebutMar.ToSql() + ",`heure_debut_mer`=" + _current.HeureDebutMer.ToSql() + ",`heure_debut_sam`=" + _current.HeureDebutSam.ToSql() + ",`heure_debut_ven`=" + _current.HeureDebutVen.ToSql() + ",`heure_fin`=" + _current.HeureFin.ToSql() + ",`heure_fin_dim`=" + _current.HeureFinDim.ToSql() + ",`heure_fin_jeu`=" + _current.HeureFinJeu.ToSql() + ",`heure_fin_lun`=" + _current.HeureFinLun.ToSql() + ",`heure_fin_mar`=" + _current.HeureFinMar.ToSql() + ",`heure_fin_mer`=" + _current.HeureFinMer.ToSql() + ",`heure_fin_sam`=" + _current.HeureFinSam.ToSql() + ",`heure_fin_ven`=" + _current.HeureFinVen.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_key`=" + _current.ImportKey.ToSql() + ",`jeudi`=" + _current.Jeudi.ToSql() + ",`lundi`=" + _current.Lundi.ToSql() + ",`mardi`=" + _current.Mardi.ToSql() + ",`mercredi`=" + _current.Mercredi.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`raison_dispo_id`=" + _current.RaisonDispoId.ToSql() + ",`samedi`=" + _current.Samedi.ToSql() + ",`vendredi`=" + _current.Vendredi.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Copy of the values being sent, taken now because _current can change before the
                // server answers.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                                            {
                                                // On failure the row stays dirty and keeps its old
                                                // _original, so a retry sends the same WHERE.
                                                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                                                // _original becomes exactly what was written, not
                                                // whatever _current holds when the reply arrives.
                                                _original = saved;
                                                RowState = RowState.Inserted;
                                                IsProcessing = false;
                                                IsDirty = false;
                                                if (callback != null)
                                                    callback();
                                            });
            }
        }
        
        /// <summary>
        /// Adds length errors on top of whatever base.Validate reports. The limits are 255 for
        /// ImportKey and PersonneId and 500 for Note, since Math.Min with Int32.MaxValue yields the
        /// smaller figure. Example: a 256-character ImportKey gets an error formatted from
        /// ErrorResources.ContentToLong with 255. Null strings are skipped. The string setters
        /// repeat these checks, so this method matters after construction, loading and CancelEdit,
        /// which all bypass the setters.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
            if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 500))
                AddError("Note", string.Format(ErrorResources.ContentToLong, 500));
            if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }
        
	    #endregion

	    // Définition des champs
#region Définitions

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'bc_id' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int? BcId
        {
            get { return _current.BcId; }
	        set
            {
                // Assigning the value already held does nothing: IsDirty, errors and listeners are
                // left alone. The nullable == operator treats two nulls as equal.
                if (_current.BcId == value)
                    return;
                var oldValue = _current.BcId;
                _current.BcId = value;
			    // Any real change marks the row dirty, and that is what makes SaveAsync send SQL.
			    IsDirty = true;
                // Only this field's errors are dropped. No rule for BcId exists in this class, so
                // nothing is added back.
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'debut' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? Debut
        {
            // The filtered LoadAsync compares this column with its fin argument and treats null as
            // an open start.
            get { return _current.Debut; }
	        set
            {
                if (_current.Debut == value)
                    return;
                var oldValue = _current.Debut;
                _current.Debut = value;
			    IsDirty = true;
                ClearErrors("Debut");
                OnNotify("Debut");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'dimanche' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Dimanche
        {
            get { return _current.Dimanche; }
	        set
            {
                if (_current.Dimanche == value)
                    return;
                var oldValue = _current.Dimanche;
                _current.Dimanche = value;
			    IsDirty = true;
                // Runs before ClearErrors and OnNotify for Dimanche. It may null HeureDebutDim and
                // HeureFinDim through their setters, so listeners can receive those two
                // notifications first.
                OnDimancheChanged(oldValue, value);
                ClearErrors("Dimanche");
                OnNotify("Dimanche");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'fin' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? Fin
        {
            // The filtered LoadAsync treats null here as open-ended, so such rows pass any debut
            // bound.
            get { return _current.Fin; }
	        set
            {
                if (_current.Fin == value)
                    return;
                var oldValue = _current.Fin;
                _current.Fin = value;
			    IsDirty = true;
                ClearErrors("Fin");
                OnNotify("Fin");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebut
        {
            // Unlike the per-day hours, this general hour is not cleared by any weekday flag.
            get { return _current.HeureDebut; }
	        set
            {
                if (_current.HeureDebut == value)
                    return;
                var oldValue = _current.HeureDebut;
                _current.HeureDebut = value;
			    IsDirty = true;
                ClearErrors("HeureDebut");
                OnNotify("HeureDebut");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_dim' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutDim
        {
            // Set to null through this setter by OnDimancheChanged whenever Dimanche becomes false
            // or null.
            get { return _current.HeureDebutDim; }
	        set
            {
                if (_current.HeureDebutDim == value)
                    return;
                var oldValue = _current.HeureDebutDim;
                _current.HeureDebutDim = value;
			    IsDirty = true;
                ClearErrors("HeureDebutDim");
                OnNotify("HeureDebutDim");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_jeu' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutJeu
        {
            get { return _current.HeureDebutJeu; }
	        set
            {
                if (_current.HeureDebutJeu == value)
                    return;
                var oldValue = _current.HeureDebutJeu;
                _current.HeureDebutJeu = value;
			    IsDirty = true;
                ClearErrors("HeureDebutJeu");
                OnNotify("HeureDebutJeu");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_lun' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutLun
        {
            // Cleared together with HeureFinLun when Lundi is turned off.
            get { return _current.HeureDebutLun; }
	        set
            {
                if (_current.HeureDebutLun == value)
                    return;
                var oldValue = _current.HeureDebutLun;
                _current.HeureDebutLun = value;
			    IsDirty = true;
                ClearErrors("HeureDebutLun");
                OnNotify("HeureDebutLun");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_mar' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutMar
        {
            get { return _current.HeureDebutMar; }
	        set
            {
                if (_current.HeureDebutMar == value)
                    return;
                var oldValue = _current.HeureDebutMar;
                _current.HeureDebutMar = value;
			    IsDirty = true;
                ClearErrors("HeureDebutMar");
                OnNotify("HeureDebutMar");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_mer' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutMer
        {
            get { return _current.HeureDebutMer; }
	        set
            {
                if (_current.HeureDebutMer == value)
                    return;
                var oldValue = _current.HeureDebutMer;
                _current.HeureDebutMer = value;
			    IsDirty = true;
                ClearErrors("HeureDebutMer");
                OnNotify("HeureDebutMer");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_sam' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutSam
        {
            get { return _current.HeureDebutSam; }
	        set
            {
                if (_current.HeureDebutSam == value)
                    return;
                var oldValue = _current.HeureDebutSam;
                _current.HeureDebutSam = value;
			    IsDirty = true;
                ClearErrors("HeureDebutSam");
                OnNotify("HeureDebutSam");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_debut_ven' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureDebutVen
        {
            get { return _current.HeureDebutVen; }
	        set
            {
                if (_current.HeureDebutVen == value)
                    return;
                var oldValue = _current.HeureDebutVen;
                _current.HeureDebutVen = value;
			    IsDirty = true;
                ClearErrors("HeureDebutVen");
                OnNotify("HeureDebutVen");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFin
        {
            // Like HeureDebut, not tied to any weekday flag.
            get { return _current.HeureFin; }
	        set
            {
                if (_current.HeureFin == value)
                    return;
                var oldValue = _current.HeureFin;
                _current.HeureFin = value;
			    IsDirty = true;
                ClearErrors("HeureFin");
                OnNotify("HeureFin");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_dim' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinDim
        {
            get { return _current.HeureFinDim; }
	        set
            {
                if (_current.HeureFinDim == value)
                    return;
                var oldValue = _current.HeureFinDim;
                _current.HeureFinDim = value;
			    IsDirty = true;
                ClearErrors("HeureFinDim");
                OnNotify("HeureFinDim");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_jeu' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinJeu
        {
            get { return _current.HeureFinJeu; }
	        set
            {
                if (_current.HeureFinJeu == value)
                    return;
                var oldValue = _current.HeureFinJeu;
                _current.HeureFinJeu = value;
			    IsDirty = true;
                ClearErrors("HeureFinJeu");
                OnNotify("HeureFinJeu");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_lun' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinLun
        {
            get { return _current.HeureFinLun; }
	        set
            {
                if (_current.HeureFinLun == value)
                    return;
                var oldValue = _current.HeureFinLun;
                _current.HeureFinLun = value;
			    IsDirty = true;
                ClearErrors("HeureFinLun");
                OnNotify("HeureFinLun");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_mar' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinMar
        {
            get { return _current.HeureFinMar; }
	        set
            {
                if (_current.HeureFinMar == value)
                    return;
                var oldValue = _current.HeureFinMar;
                _current.HeureFinMar = value;
			    IsDirty = true;
                ClearErrors("HeureFinMar");
                OnNotify("HeureFinMar");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_mer' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinMer
        {
            get { return _current.HeureFinMer; }
	        set
            {
                if (_current.HeureFinMer == value)
                    return;
                var oldValue = _current.HeureFinMer;
                _current.HeureFinMer = value;
			    IsDirty = true;
                ClearErrors("HeureFinMer");
                OnNotify("HeureFinMer");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_sam' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinSam
        {
            get { return _current.HeureFinSam; }
	        set
            {
                if (_current.HeureFinSam == value)
                    return;
                var oldValue = _current.HeureFinSam;
                _current.HeureFinSam = value;
			    IsDirty = true;
                ClearErrors("HeureFinSam");
                OnNotify("HeureFinSam");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'heure_fin_ven' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime? HeureFinVen
        {
            get { return _current.HeureFinVen; }
	        set
            {
                if (_current.HeureFinVen == value)
                    return;
                var oldValue = _current.HeureFinVen;
                _current.HeureFinVen = value;
			    IsDirty = true;
                ClearErrors("HeureFinVen");
                OnNotify("HeureFinVen");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'id' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int Id
        {
            // Changing Id changes which row DeleteAsync removes. SaveAsync's UPDATE still finds
            // the row through _original.Id and writes the new value into the id column.
            get { return _current.Id; }
	        set
            {
                if (_current.Id == value)
                    return;
                var oldValue = _current.Id;
                _current.Id = value;
			    IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'import_key' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public string ImportKey
        {
            get { return _current.ImportKey; }
	        set
            {
                // Null and the empty string count as the same value. Assigning "" to a null field,
                // or null to "", changes nothing and does not mark the row dirty.
                if ((_current.ImportKey ?? "") == (value ?? ""))
                    return;
                const string nullValue = ""; 
                if ((_current.ImportKey == nullValue ? null : _current.ImportKey) == (value == nullValue ? null : value))
                    return;
                var oldValue = _current.ImportKey;
                _current.ImportKey = value;
			    IsDirty = true;
                ClearErrors("ImportKey");
                // The length rule is checked right away, so the error shows while editing without
                // waiting for Validate. A 256-character key fails; one of 255 passes.
                if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ImportKey");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'jeudi' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Jeudi
        {
            get { return _current.Jeudi; }
	        set
            {
                if (_current.Jeudi == value)
                    return;
                var oldValue = _current.Jeudi;
                _current.Jeudi = value;
			    IsDirty = true;
                OnJeudiChanged(oldValue, value);
                ClearErrors("Jeudi");
                OnNotify("Jeudi");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'lundi' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Lundi
        {
            get { return _current.Lundi; }
	        set
            {
                if (_current.Lundi == value)
                    return;
                var oldValue = _current.Lundi;
                _current.Lundi = value;
			    IsDirty = true;
                // Example: when Lundi goes from true to false, HeureDebutLun and HeureFinLun are
                // set to null, each raising its own notification, and then Lundi is notified. When
                // it goes to true, the hours are left as they are.
                OnLundiChanged(oldValue, value);
                ClearErrors("Lundi");
                OnNotify("Lundi");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'mardi' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Mardi
        {
            get { return _current.Mardi; }
	        set
            {
                if (_current.Mardi == value)
                    return;
                var oldValue = _current.Mardi;
                _current.Mardi = value;
			    IsDirty = true;
                OnMardiChanged(oldValue, value);
                ClearErrors("Mardi");
                OnNotify("Mardi");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'mercredi' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Mercredi
        {
            get { return _current.Mercredi; }
	        set
            {
                if (_current.Mercredi == value)
                    return;
                var oldValue = _current.Mercredi;
                _current.Mercredi = value;
			    IsDirty = true;
                OnMercrediChanged(oldValue, value);
                ClearErrors("Mercredi");
                OnNotify("Mercredi");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'note' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public string Note
        {
            get { return _current.Note; }
	        set
            {
                // Same null-equals-empty rule as ImportKey.
                if ((_current.Note ?? "") == (value ?? ""))
                    return;
                const string nullValue = ""; 
                if ((_current.Note == nullValue ? null : _current.Note) == (value == nullValue ? null : value))
                    return;
                var oldValue = _current.Note;
                _current.Note = value;
			    IsDirty = true;
                ClearErrors("Note");
                // Note allows up to 500 characters, twice the limit of the other string columns.
                if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 500))
                    AddError("Note", string.Format(ErrorResources.ContentToLong, 500));
                OnNotify("Note");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'personne_id' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
	        set
            {
                // Same null-equals-empty rule. The filtered LoadAsync joins this column to
                // personne.id.
                if ((_current.PersonneId ?? "") == (value ?? ""))
                    return;
                const string nullValue = ""; 
                if ((_current.PersonneId == nullValue ? null : _current.PersonneId) == (value == nullValue ? null : value))
                    return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
			    IsDirty = true;
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'raison_dispo_id' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public int? RaisonDispoId
        {
            // No rule or hook is attached here; a change only marks the row dirty and notifies.
            get { return _current.RaisonDispoId; }
	        set
            {
                if (_current.RaisonDispoId == value)
                    return;
                var oldValue = _current.RaisonDispoId;
                _current.RaisonDispoId = value;
			    IsDirty = true;
                ClearErrors("RaisonDispoId");
                OnNotify("RaisonDispoId");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'samedi' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Samedi
        {
            get { return _current.Samedi; }
	        set
            {
                if (_current.Samedi == value)
                    return;
                var oldValue = _current.Samedi;
                _current.Samedi = value;
			    IsDirty = true;
                // Same rule as the other weekday flags: false or null clears HeureDebutSam and
                // HeureFinSam.
                OnSamediChanged(oldValue, value);
                ClearErrors("Samedi");
                OnNotify("Samedi");
            }
        }

        /// <summary>
        /// Retourne ou assigne la valeur de la colonne 'vendredi' de la ligne.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public bool? Vendredi
        {
            get { return _current.Vendredi; }
	        set
            {
                if (_current.Vendredi == value)
                    return;
                var oldValue = _current.Vendredi;
                _current.Vendredi = value;
			    IsDirty = true;
                OnVendrediChanged(oldValue, value);
                ClearErrors("Vendredi");
                OnNotify("Vendredi");
            }
        }

        /// <summary>
        /// Loads the rows whose person belongs to bc, joined with personne p so that the person's
        /// concatenated nom and prenom come back as an extra column. The Sql starts with a comma,
        /// so it extends the standard column list before its own FROM. Each result row has 32
        /// columns, the last at position FieldCount.
        /// </summary>
        public static void LoadAsync(int bc, string personne, DateTime? debut, DateTime? fin, bool onlyActif, Action<List<DispoLongTermeRow>> callback)
        {
            // With onlyActif, the join itself requires p.statut = 208, so rows whose person has
            // another statut drop out of the inner join. When personne.IsDefined() holds, personne
            // is inserted as is if its upper-case form contains SELECT, and otherwise goes through
            // ToSql as a single value. debut and fin keep rows whose period overlaps the range, a
            // null end or start counting as open. Example: debut day 10 and fin day 20 keep a row
            // running from day 5 to day 12, and drop one that ends on day 8.
            var rl = new RowLoader<DispoLongTermeRow>
                         {
                             Sql =
                                 ", concat(p.nom, ' ',p.prenom) FROM " + TableName + " join personne p on t.personne_id = p.id " + (onlyActif  ? " and p.statut = 208 " : "") + " WHERE exists ( select 1 from personne where bc_id = " +
                                 bc.ToSql() + " and id = t.personne_id )" +
                                 (personne.IsDefined()
                                      ? " and personne_id in ( " + (personne.ToUpper().Contains("SELECT") ? personne : personne.ToSql())
                                        + ")"
                                      : "") +
                                 (debut.HasValue
                                      ? " and ( t.fin >= " + debut.ToSql() + " or t.fin is null) "
                                      : "") +
                                 (fin.HasValue
                                      ? " and ( t.debut <= " + fin.ToSql() + " or t.debut is null) "
                                      : ""),
                             Selector = LoadCalc
                         };
            // Passes the loader to the general LoadAsync, which uses this Sql as the whole tail
            // after the column list and runs LoadCalc for each row.
            LoadAsync(callback, rl);
        }

        /// <summary>
        /// Reads column 31, the concat(p.nom, ' ', p.prenom) appended by the filtered overload's
        /// Sql, into NomPrenom, passing "" as the second argument of GetString. It fits only
        /// queries that add that column.
        /// </summary>
        private static void LoadCalc(WebReader r, DispoLongTermeRow row)
        {
            row.NomPrenom = r.GetString(FieldCount, "");
        }
#endregion
		
		#region Changed Functions
        /// <summary>
        /// Turning a day off, whether to false or to null, clears both of that day's hours through
        /// their setters, so each clearing marks the row dirty and notifies. Turning the day on
        /// leaves any existing hours unchanged. The six other day hooks below follow the same rule
        /// for their own day.
        /// </summary>
        private void OnDimancheChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutDim = null;
                HeureFinDim = null;
            }
        }

        private void OnLundiChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutLun = null;
                HeureFinLun = null;
            }
        }

        private void OnMardiChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutMar = null;
                HeureFinMar = null;
            }
        }

        private void OnMercrediChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutMer = null;
                HeureFinMer = null;
            }
        }

        private void OnJeudiChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutJeu = null;
                HeureFinJeu = null;
            }
        }

        private void OnVendrediChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutVen = null;
                HeureFinVen = null;
            }
        }

        private void OnSamediChanged(bool? oldValue, bool? newValue)
        {
            if (!(newValue ?? false))
            {
                HeureDebutSam = null;
                HeureFinSam = null;
            }
        }

        /// <summary>
        /// Display value filled by LoadCalc. It is not a column of the table, so it appears in
        /// neither the INSERT nor the UPDATE, and its setter neither marks the row dirty nor
        /// touches errors.
        /// </summary>
        public string NomPrenom
        {
            get { return _current.NomPrenom; }
	        set
            {
                if (_current.NomPrenom == value)
                    return;
                _current.NomPrenom = value;
                OnNotify("NomPrenom");
            }
        }
		#endregion
		
        /// <summary>
        /// A value type, so every assignment (to _original, to the boxed _backup, to saved in
        /// SaveAsync) copies all fields. The snapshots kept by this class depend on that.
        /// </summary>
        private struct DispoLongTermeRecord
        {
			public Nullable<Int32> BcId;
			public Nullable<DateTime> Debut;
			public Nullable<Boolean> Dimanche;
			public Nullable<DateTime> Fin;
			public Nullable<DateTime> HeureDebut;
			public Nullable<DateTime> HeureDebutDim;
			public Nullable<DateTime> HeureDebutJeu;
			public Nullable<DateTime> HeureDebutLun;
			public Nullable<DateTime> HeureDebutMar;
			public Nullable<DateTime> HeureDebutMer;
			public Nullable<DateTime> HeureDebutSam;
			public Nullable<DateTime> HeureDebutVen;
			public Nullable<DateTime> HeureFin;
			public Nullable<DateTime> HeureFinDim;
			public Nullable<DateTime> HeureFinJeu;
			public Nullable<DateTime> HeureFinLun;
			public Nullable<DateTime> HeureFinMar;
			public Nullable<DateTime> HeureFinMer;
			public Nullable<DateTime> HeureFinSam;
			public Nullable<DateTime> HeureFinVen;
			/// <summary>
			/// The only non-nullable column. It is 0 until a load or an insert supplies the key.
			/// </summary>
			public Int32 Id;
			public String ImportKey;
			public Nullable<Boolean> Jeudi;
			public Nullable<Boolean> Lundi;
			public Nullable<Boolean> Mardi;
			public Nullable<Boolean> Mercredi;
			public String Note;
			public String PersonneId;
			public Nullable<Int32> RaisonDispoId;
			public Nullable<Boolean> Samedi;
			public Nullable<Boolean> Vendredi;
			/// <summary>
			/// Not a column: holds the joined person name that LoadCalc reads.
			/// </summary>
			public string NomPrenom;
        }
	}
}
