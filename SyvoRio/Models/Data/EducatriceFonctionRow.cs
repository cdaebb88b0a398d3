/*
 * Keeps one educatrice_fonction record in memory as a bindable, editable object, loads lists of
 * such records through WebCommand queries, and writes changes back with INSERT, UPDATE or DELETE
 * statements. The column values live in a private struct: _current holds live edits, _original
 * holds the values last read or saved (its key columns pick the row to update), and _backup holds
 * a snapshot taken by BeginEdit for CancelEdit. Property setters mark the row dirty and raise
 * notifications, and SaveAsync writes only dirty rows, choosing INSERT for Detached rows and
 * UPDATE for the rest. The specialised loaders build extra SQL with computed columns and pass it,
 * with a selector, to the general LoadAsync, which reads the 13 standard columns and hands the
 * later columns to that selector. IsProcessing makes a save or delete return at once while another
 * request of this row is pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
namespace SyvoRio.Models.Data
{
    ///<summary>
    /// Represents the row of the database table **educatrice_fonction**.
    ///</summary>
    public class EducatriceFonctionRow : Row, IEditableObject
    {
        /// <summary> Gets the number of columns. </summary>
		public const int FieldCount = 13;

        /// <summary> Contains the columns list with the prefix "t." separated by comma. </summary>
        public const string SelectClause = "SELECT t.date_evaluation,t.dernier_changement_echelon,t.echelon,t.fonction_id,t.heure_experience,t.mapaq,t.personne_id,t.probation_complete,t.qualifie,t.rappel,t.statut_emploi_id,t.taux_facturation_id,t.taux_horaire";

        /// <summary> Contains the table name and the alias with the prefix "t." for the FROM clause. </summary>
        public static string TableName = "educatrice_fonction t";

        /// <summary> Contains the table name without alias and the prefix to use within a sql select query. </summary>
        public static string RealTableName = "educatrice_fonction";


        /// <summary> Saves initial values on <a href="http://msdn.microsoft.com/en-US/library/system.componentmodel.ieditableobject.beginedit.aspx">BeginEdit</a>
        /// and restores the record on <a href="http://msdn.microsoft.com/en-US/library/system.componentmodel.ieditableobject.canceledit.aspx">CancelEdit</a>.
        /// </summary>
        private object _backup;
        /// <summary>
        /// Dirty flag captured by BeginEdit, so CancelEdit can put IsDirty back to what it was
        /// before the edit began.
        /// </summary>
        private bool _backupIsDirty;

        /// <summary>
        /// Live column values that every property reads and writes; it starts as the default
        /// struct, so every nullable field is null, FonctionId is 0 and PersonneId is null.
        /// </summary>
        EducatriceFonctionRecord _current;

        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        EducatriceFonctionRecord _original;

        ///<summary> Constructs a new instance and validates itself.</summary>
        public EducatriceFonctionRow()
        {
            // The record is still the default struct here, so PersonneId is null and the
            // mandatory-field rule in Validate flags it right away.
            Validate();
        }

        /// <summary>
        /// Saves initial values on <a href="http://msdn.microsoft.com/en-US/library/system.componentmodel.ieditableobject.beginedit.aspx">BeginEdit</a>
        /// and restores the record on <a href="http://msdn.microsoft.com/en-US/library/system.componentmodel.ieditableobject.canceledit.aspx">CancelEdit</a>.
        /// </summary>
        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit is ignored, so the snapshot taken by
            // the first call is kept.
            if (this._backup != null) return;
            // Because the record is a struct, this assignment boxes a copy, so later setter
            // changes to _current do not alter the snapshot.
            this._backup = this._current;
            this._backupIsDirty = this.IsDirty;
        }

        /// <summary> Restores initial values on <a href="http://msdn.microsoft.com/en-US/library/system.componentmodel.ieditableobject.canceledit.aspx">CancelEdit</a>.</summary>
        public void CancelEdit()
        {
            // Without a pending BeginEdit there is nothing to restore, and the row is left as it
            // is.
            if (this._backup == null)
                return;

            this._current = (EducatriceFonctionRecord)_backup;
            this._backup = null;
            // Restoring the saved flag means cancelling edits made on a clean row leaves it clean
            // again, so SaveAsync will skip it.
            IsDirty = _backupIsDirty;
            // The restored values may differ from the edited ones, so the errors are recomputed
            // for the whole record.
            Validate();
            // The whole record was replaced at once, so a single notification with an empty
            // property name is raised instead of one per property.
            OnNotify("");
        }

        /// <summary>
        /// Deletes the row in the database.
        /// </summary>
        /// <param name="callback">Specifies the callback function.</param>
        public void DeleteAsync(Action callback)
        {
            // While another save or delete of this row is pending the call returns at once, and
            // the callback is not invoked.
            if (IsProcessing)
                return;

            IsProcessing = true;

            // The row is identified by its two key columns, fonction_id and personne_id, read from
            // the current values.
            WebCommand command = new WebCommand { CommandText = "DELETE FROM " + RealTableName +
                " WHERE `fonction_id` = " + _current.FonctionId.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql() };
            command.ExecuteNonQuery(result =>
            {
                // If reading the result throws, IsProcessing is reset before rethrowing so the row
                // can be retried; RowState and IsDirty stay unchanged and the callback is not
                // called.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                // Marking the row Deleted makes a later SaveAsync skip the database and only run
                // the callback.
                RowState = RowState.Deleted;

                IsProcessing = false;
                IsDirty = false;
                
                if (callback != null)
                    callback();
            });
        }

        /// <summary> Sets <c>null</c> on <a href="http://msdn.microsoft.com/en-US/library/system.componentmodel.ieditableobject.endedit.aspx">EndEdit</a>.</summary>
        public void EndEdit()
        {
            // Drops the snapshot, keeping the edited values in memory only; nothing is written
            // until SaveAsync.
            _backup = null;
        }

        /// <summary>
        /// Does nothing here; the snapshot for cancelling is taken in BeginEdit.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            // Raises RowChanged with this row only when a handler is attached.
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Loads EducatriceFonctionRow list.
        /// </summary>
        /// <param name="callback">Specifies the callback function.</param>
        public static void LoadAsync(Action<List<EducatriceFonctionRow>> callback, RowLoader<EducatriceFonctionRow> rowLoader = null)
        {
            // A loader with a non-empty Select replaces the default list of the 13 columns;
            // otherwise SelectClause is used.
            string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
            // The replacement is done before the loader's Sql is appended, so the lower-case
            // select keywords in its subqueries are not touched, and only the leading keyword
            // becomes SELECT DISTINCT.
            select = select.Replace("SELECT",  rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // A loader's Sql must start with any extra columns and carry its own FROM clause, as
            // the loaders below do with text such as ", a.heures, b.heures FROM
            // educatrice_fonction t ...". Without a loader the text is SelectClause plus " FROM
            // educatrice_fonction t".
            string commandText = select +
                (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // The reader callback is not synchronised with the dispatcher; only the final callback
            // is posted to it at the end of this method.
            WebCommand command = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {
                // A query that returns no rows still ends with the callback receiving this empty
                // list.
                List<EducatriceFonctionRow> list = new List<EducatriceFonctionRow>();
                using (WebReader r = result.ReadResult())
                { 
                    Action<WebReader, EducatriceFonctionRow> selector = (rowLoader == null ? null : rowLoader.Selector);
                    while (r.Read())
                    {
                        // The constructor runs Validate on an empty record; Validate is called
                        // again below once the values are filled in.
                        var row = new EducatriceFonctionRow();
                        // Rows read from the database are marked Inserted, so SaveAsync later
                        // sends an UPDATE for them instead of an INSERT.
                        row.RowState = RowState.Inserted;

                        // Ordinals 0 to 12 follow the column order of SelectClause, so the two
                        // must change together with FieldCount. The key columns fonction_id and
                        // personne_id are read without a null check; every other column maps a
                        // database null to a null value.
                        row._current = new EducatriceFonctionRecord {
                            DateEvaluation = (r.IsDbNull(0) ? (DateTime?)null : r.GetDateTime(0)),
                            DernierChangementEchelon = (r.IsDbNull(1) ? (DateTime?)null : r.GetDateTime(1)),
                            Echelon = (r.IsDbNull(2) ? (int?)null : r.GetInt32(2)),
                            FonctionId = r.GetInt32(3),
                            HeureExperience = (r.IsDbNull(4) ? (decimal?)null : r.GetDecimal(4)),
                            Mapaq = (r.IsDbNull(5) ? (int?)null : r.GetInt32(5)),
                            PersonneId = r.GetString(6),
                            ProbationComplete = (r.IsDbNull(7) ? (bool?)null : r.GetBoolean(7)),
                            Qualifie = (r.IsDbNull(8) ? (int?)null : r.GetInt32(8)),
                            Rappel = (r.IsDbNull(9) ? (int?)null : r.GetInt32(9)),
                            StatutEmploiId = (r.IsDbNull(10) ? (int?)null : r.GetInt32(10)),
                            TauxFacturationId = (r.IsDbNull(11) ? (int?)null : r.GetInt32(11)),
                            TauxHoraire = (r.IsDbNull(12) ? (decimal?)null : r.GetDecimal(12))
                        };

                        // The selector reads the columns after the 13 standard ones, from ordinal
                        // FieldCount on, and stores them in the extracted properties.
                        if (selector != null)
                            selector(r, row);

                        row.Validate();
                        // The setters called by the selector may have touched the flag, so it is
                        // cleared here to leave every freshly loaded row clean.
                        row.IsDirty = false;
                        // This copy is taken after the selector ran, so it also holds the
                        // extracted values; SaveAsync uses its key columns in the WHERE clause of
                        // an UPDATE.
                        row._original = row._current;
                        list.Add(row);
                    }
                }

                // The list is built off the dispatcher and handed to the callback on the
                // dispatcher thread of the current deployment. If ReadResult throws, this is never
                // reached and the callback is not called.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    callback(list);
                });
            });
        }

        /// <summary>
        /// Saves the row in the database.
        /// </summary>
        /// <param name="callback">Specifies the callback function.</param>
        public void SaveAsync(Action callback)
        {
            // While a save or delete of this row is pending the call returns without invoking the
            // callback.
            if (IsProcessing)
                return;

            // A clean row needs no statement, so the callback runs at once without a database
            // round trip.
            if (!IsDirty) {
                if (callback != null)
                    callback();

            } else if (RowState == RowState.Deleted) {
                // A row already deleted by DeleteAsync is not written again.
                if (callback != null)
                    callback();

            } else {
                IsProcessing = true;

                WebCommand command = new WebCommand();
                // A Detached row has no database counterpart yet, so all 13 columns are inserted
                // in the order of SelectClause.
                if (RowState == RowState.Detached) {
                    command.CommandText = "INSERT INTO " + RealTableName + " (`date_evaluation`,`dernier_changement_echelon`,`echelon`,`fonction_id`,`heure_experience`,`mapaq`,`personne_id`,`probation_complete`,`qualifie`,`rappel`,`statut_emploi_id`,`taux_facturation_id`,`taux_horaire`) VALUES (" +
    _current.DateEvaluation.ToSql() + "," + _current.DernierChangementEchelon.ToSql() + "," + _current.Echelon.ToSql() + "," + _current.FonctionId.ToSql() + "," + _current.HeureExperience.ToSql() + "," + _current.Mapaq.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.ProbationComplete.ToSql() + "," + _current.Qualifie.ToSql() + "," + _current.Rappel.ToSql() + "," + _current.StatutEmploiId.ToSql() + "," + _current.TauxFacturationId.ToSql() + "," + _current.TauxHoraire.ToSql() + ")";

                } else {
                    // Every column, key columns included, is set from the current values, while
                    // the WHERE clause uses _original. Example: a row loaded with fonction_id 3
                    // and changed to 5 sends SET fonction_id=5 ... WHERE fonction_id = 3, so the
                    // stored row is still found.
                    command.CommandText = "UPDATE " + RealTableName + " SET `date_evaluation`=" + _current.DateEvaluation.ToSql() + ",`dernier_changement_echelon`=" + _current.DernierChangementEchelon.ToSql() + ",`echelon`=" + _current.Echelon.ToSql() + ",`fonction_id`=" + _current.FonctionId.ToSql() + ",`heure_experience`=" + _current.HeureExperience.ToSql() + ",`mapaq`=" + _current.Mapaq.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`probation_complete`=" + _current.ProbationComplete.ToSql() + ",`qualifie`=" + _current.Qualifie.ToSql() + ",`rappel`=" + _current.Rappel.ToSql() + ",`statut_emploi_id`=" + _current.StatutEmploiId.ToSql() + ",`taux_facturation_id`=" + _current.TauxFacturationId.ToSql() + ",`taux_horaire`=" + _current.TauxHoraire.ToSql() + " WHERE `fonction_id` = " + _original.FonctionId.ToSql() + " AND `personne_id` = " + _original.PersonneId.ToSql();
                }
                // Copies the struct as it was sent, so _original becomes the values actually
                // written even if properties change while the request is pending.
                var saved = _current;
                command.ExecuteNonQuery(result => {
                    // On failure IsProcessing is reset before rethrowing; _original, RowState and
                    // IsDirty keep their old values and the callback is not called.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                    _original = saved;
                    // After an insert the row exists in the database, so the next save of this row
                    // becomes an UPDATE.
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                });
            }
        }

        /// <summary> Validates the current instance. </summary>
        public override void Validate()
        {
            // The base class rules run first, then the only column rules of this row, both on
            // PersonneId.
            base.Validate();

            // Null, empty and whitespace-only values such as three spaces all count as missing.
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            // The limit works out to 255 characters; a 256-character id gets the ContentToLong
            // message formatted with 255.
            if(PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, (255))) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary> Gets or sets the 'date_evaluation'. </summary>
		[Display(AutoGenerateField=false)]
        public DateTime? DateEvaluation  {
            get { return _current.DateEvaluation; }
            set {
			    // Each column setter follows the same steps: return when the value is unchanged,
			    // store it in _current, mark the row dirty, clear that property's errors and
			    // notify.
			    DateTime? oldValue = _current.DateEvaluation;
                // Nullable values compare as lifted equality, so setting null over null, or the
                // same date again, neither marks the row dirty nor notifies.
                if(oldValue == value) return; // No change ? exit setter...
                _current.DateEvaluation = value;
                // Any real change makes the row dirty, which is what lets SaveAsync send a
                // statement.
                IsDirty = true;

                ClearErrors("DateEvaluation");
                OnNotify("DateEvaluation");
            }
        }

        /// <summary> Gets or sets the 'dernier_changement_echelon'. </summary>
		[Display(AutoGenerateField=false)]
        public DateTime? DernierChangementEchelon  {
            get { return _current.DernierChangementEchelon; }
            set {
			    DateTime? oldValue = _current.DernierChangementEchelon;
                // Setting the same value again does not mark the row dirty, so it causes no
                // UPDATE.
                if(oldValue == value) return; // No change ? exit setter...
                _current.DernierChangementEchelon = value;
                IsDirty = true;

                ClearErrors("DernierChangementEchelon");
                OnNotify("DernierChangementEchelon");
            }
        }

        /// <summary> Gets or sets the 'echelon'. </summary>
		[Display(AutoGenerateField=false)]
        public int? Echelon  {
            get { return _current.Echelon; }
            set {
			    int? oldValue = _current.Echelon;
                // An unchanged value leaves the row clean and raises no notification.
                if(oldValue == value) return; // No change ? exit setter...
                _current.Echelon = value;
                IsDirty = true;

                // Only errors are cleared here; unlike PersonneId, this column has no rule of its
                // own to re-check.
                ClearErrors("Echelon");
                OnNotify("Echelon");
            }
        }

        /// <summary> Gets or sets the 'fonction_id'. </summary>
		[Display(AutoGenerateField=false)]
        public int FonctionId  {
            get { return _current.FonctionId; }
            set {
			    // FonctionId is part of the key; a change here is written by the UPDATE, whose
			    // WHERE clause still matches the loaded key in _original.
			    int oldValue = _current.FonctionId;
                if(oldValue == value) return; // No change ? exit setter...
                _current.FonctionId = value;
                IsDirty = true;

                ClearErrors("FonctionId");
                OnNotify("FonctionId");
            }
        }

        /// <summary> Gets or sets the 'heure_experience'. </summary>
		[Display(AutoGenerateField=false)]
        public decimal? HeureExperience  {
            get { return _current.HeureExperience; }
            set {
			    decimal? oldValue = _current.HeureExperience;
                // Decimal comparison ignores trailing zeros, so setting 4.50 over 4.5 counts as no
                // change.
                if(oldValue == value) return; // No change ? exit setter...
                _current.HeureExperience = value;
                IsDirty = true;

                ClearErrors("HeureExperience");
                OnNotify("HeureExperience");
            }
        }

        /// <summary> Gets or sets the 'mapaq'. </summary>
		[Display(AutoGenerateField=false)]
        public int? Mapaq  {
            get { return _current.Mapaq; }
            set {
			    int? oldValue = _current.Mapaq;
                // Same steps as the other column setters; an equal value exits before IsDirty is
                // touched.
                if(oldValue == value) return; // No change ? exit setter...
                _current.Mapaq = value;
                IsDirty = true;

                ClearErrors("Mapaq");
                OnNotify("Mapaq");
            }
        }

        /// <summary> Gets or sets the 'personne_id'. </summary>
		[Display(AutoGenerateField=false)]
        public string PersonneId  {
            get { return _current.PersonneId; }
            set {
                // Null and the empty string count as the same value, so setting "" over null, or
                // null over "", changes nothing.
                if((_current.PersonneId ?? "") == (value ?? "")) return; // No change ? exit setter...
			    if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
                string oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;

                // Unlike the other setters, the rules of Validate for this column are re-applied
                // at once, so the binding shows a missing or too long id as soon as it is typed.
                ClearErrors("PersonneId");
                // The getter now returns the new value, so the check applies to what was just
                // assigned.
                if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                if(PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, (255))) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        /// <summary> Gets or sets the 'probation_complete'. </summary>
		[Display(AutoGenerateField=false)]
        public bool? ProbationComplete  {
            get { return _current.ProbationComplete; }
            set {
			    bool? oldValue = _current.ProbationComplete;
                // Lifted bool? equality treats null, false and true as three distinct values, so
                // going from null to false is a change.
                if(oldValue == value) return; // No change ? exit setter...
                _current.ProbationComplete = value;
                IsDirty = true;

                ClearErrors("ProbationComplete");
                OnNotify("ProbationComplete");
            }
        }

        /// <summary> Gets or sets the 'qualifie'. </summary>
		[Display(AutoGenerateField=false)]
        public int? Qualifie  {
            get { return _current.Qualifie; }
            set {
			    int? oldValue = _current.Qualifie;
                // An unchanged value returns early, leaving IsDirty as it was.
                if(oldValue == value) return; // No change ? exit setter...
                _current.Qualifie = value;
                IsDirty = true;

                ClearErrors("Qualifie");
                OnNotify("Qualifie");
            }
        }

        /// <summary> Gets or sets the 'rappel'. </summary>
		[Display(AutoGenerateField=false)]
        public int? Rappel  {
            get { return _current.Rappel; }
            set {
			    int? oldValue = _current.Rappel;
                // A changed value marks the row dirty and clears this property's errors before
                // notifying.
                if(oldValue == value) return; // No change ? exit setter...
                _current.Rappel = value;
                IsDirty = true;

                ClearErrors("Rappel");
                OnNotify("Rappel");
            }
        }

        /// <summary> Gets or sets the 'statut_emploi_id'. </summary>
		[Display(AutoGenerateField=false)]
        public int? StatutEmploiId  {
            get { return _current.StatutEmploiId; }
            set {
			    int? oldValue = _current.StatutEmploiId;
                // Equal values exit before the record is touched, so no notification is raised.
                if(oldValue == value) return; // No change ? exit setter...
                _current.StatutEmploiId = value;
                IsDirty = true;

                ClearErrors("StatutEmploiId");
                OnNotify("StatutEmploiId");
            }
        }

        /// <summary> Gets or sets the 'taux_facturation_id'. </summary>
		[Display(AutoGenerateField=false)]
        public int? TauxFacturationId  {
            get { return _current.TauxFacturationId; }
            set {
			    int? oldValue = _current.TauxFacturationId;
                // Same early return on an unchanged value as the other column setters.
                if(oldValue == value) return; // No change ? exit setter...
                _current.TauxFacturationId = value;
                IsDirty = true;

                ClearErrors("TauxFacturationId");
                OnNotify("TauxFacturationId");
            }
        }

        /// <summary> Gets or sets the 'taux_horaire'. </summary>
		[Display(AutoGenerateField=false)]
        public decimal? TauxHoraire  {
            get { return _current.TauxHoraire; }
            set {
			    decimal? oldValue = _current.TauxHoraire;
                // Decimal equality ignores scale, so 12.5 and 12.50 count as the same rate.
                if(oldValue == value) return; // No change ? exit setter...
                _current.TauxHoraire = value;
                IsDirty = true;

                ClearErrors("TauxHoraire");
                OnNotify("TauxHoraire");
            }
        }

        /// <summary>
        /// Holds the column values of the row.
        /// </summary>
        private struct EducatriceFonctionRecord
        {
            /// <summary>
            /// As a struct the record is copied by every assignment, which is what makes _backup
            /// and _original independent snapshots of _current.
            /// </summary>
            public DateTime? DateEvaluation;
            public DateTime? DernierChangementEchelon;
            public int? Echelon;
            public int FonctionId;
            public decimal? HeureExperience;
            public int? Mapaq;
            public string PersonneId;
            public bool? ProbationComplete;
            public int? Qualifie;
            public int? Rappel;
            public int? StatutEmploiId;
            public int? TauxFacturationId;
            public decimal? TauxHoraire;
            /// <summary>
            /// The fields from here down are not columns of the table: the selectors fill them from
            /// computed columns, and no INSERT or UPDATE writes them.
            /// </summary>
            public decimal HeureAcc;
            public decimal HeureAccEval;
            public string NomPrenom;
            public string Fonction;
            public DateTime? DateEmbauche;
            public int? OrdreListeRappel;
        }

        // Extracted variables
        public decimal HeureAcc { get { return _current.HeureAcc; } set { if (_current.HeureAcc == value) return; _current.HeureAcc = value; OnNotify("HeureAcc"); } }
        /// <summary>
        /// The extracted properties never set IsDirty, so changing them alone never causes
        /// SaveAsync to write, and their values are not written anyway.
        /// </summary>
        public decimal HeureAccEval { get { return _current.HeureAccEval; } set { if (_current.HeureAccEval == value) return; _current.HeureAccEval = value; OnNotify("HeureAccEval"); } }
        public int? OrdreListeRappel { get { return _current.OrdreListeRappel; } set { if (_current.OrdreListeRappel == value) return; _current.OrdreListeRappel = value; OnNotify("OrdreListeRappel"); } }
        public string NomPrenom { get { return _current.NomPrenom; } set { if (_current.NomPrenom == value) return; _current.NomPrenom = value; OnNotify("NomPrenom"); } }
        public string Fonction { get { return _current.Fonction; } set { if (_current.Fonction == value) return; _current.Fonction = value; OnNotify("Fonction"); } }
        public DateTime? DateEmbauche { get { return _current.DateEmbauche; } set { if (_current.DateEmbauche == value) return; _current.DateEmbauche = value; OnNotify("DateEmbauche"); } }

        /// <summary>
        /// Loads the rows of a person with the hours accumulated since the last step change and since the last evaluation.
        /// </summary>
        /// <param name="callback">Specifies the callback function.</param>
        public static void LoadAsync(string personne, Action<List<EducatriceFonctionRow>> callback)
        {
            // Two derived tables sum hours per person and function: a counts from
            // dernier_changement_echelon and b from date_evaluation, each falling back to
            // p.date_embauche when that date is null. Only replacements whose statut has complete
            // = 1 and schedule entries starting no later than current_date count. Each entry adds
            // both adjustments, subtracts the pause and adds whole hours plus minutes / 60 of fin
            // minus debut, rounded to two decimals. Example: 08:00 to 12:30 with a pause of 0.5
            // and no adjustments gives 4 + 30 / 60 - 0.5 = 4.00. A replacement with a null
            // fonction_id joins every function of the person, so its hours count for each of them.
            var loader = new RowLoader<EducatriceFonctionRow>() {
                Sql = @", a.heures, b.heures FROM " + TableName + @" left outer join  

                        (select p.id personne_id, ef.fonction_id,
                            sum(round(
                            coalesce(hr.ajustement,0) 
                            + coalesce(hr.ajustement_employe,0) 
                            - coalesce(pause,0)
                            + coalesce(hour(timediff(time(hr.fin), time(hr.debut))) + (minute(timediff(time(hr.fin), time(hr.debut))) / 60),0),2)) heures

                            FROM remplacement t
                            inner join installation i on i.id = t.installation_id
                            inner join personne p on p.id = t.personne_id
                            inner join educatrice_fonction ef on ef.personne_id = p.id and ( ef.fonction_id = t.fonction_id or t.fonction_id is null)
                            inner join horaire hr on hr.remplacement_id = t.id 
                            inner join statut s on s.id = t.statut and s.complete = 1         WHERE t.personne_id = " + personne.ToSql() + @" and hr.start_time >= coalesce(ef.dernier_changement_echelon, p.date_embauche)
                            and ( ef.dernier_changement_echelon is not null or p.date_embauche is not null) and hr.start_time <= current_date
                            group by p.id, ef.fonction_id ) a on a.personne_id = t.personne_id and a.fonction_id = t.fonction_id  left outer join  

                        (select p.id personne_id, ef.fonction_id,
                            sum(round(
                            coalesce(hr.ajustement,0) 
                            + coalesce(hr.ajustement_employe,0) 
                            - coalesce(pause,0)
                            + coalesce(hour(timediff(time(hr.fin), time(hr.debut))) + (minute(timediff(time(hr.fin), time(hr.debut))) / 60),0),2)) heures

                            FROM remplacement t
                            inner join installation i on i.id = t.installation_id
                            inner join personne p on p.id = t.personne_id
                            inner join educatrice_fonction ef on ef.personne_id = p.id and ( ef.fonction_id = t.fonction_id or t.fonction_id is null)
                            inner join horaire hr on hr.remplacement_id = t.id 
                            inner join statut s on s.id = t.statut and s.complete = 1         WHERE t.personne_id = " + personne.ToSql() + @" and hr.start_time >= coalesce(ef.date_evaluation, p.date_embauche)
                            and ( ef.date_evaluation is not null or p.date_embauche is not null) and hr.start_time <= current_date
                            group by p.id, ef.fonction_id ) b on b.personne_id = t.personne_id and b.fonction_id = t.fonction_id  WHERE t.personne_id = " + personne.ToSql(),
                Selector = LoadCalc
            };

            // The extra columns a.heures and b.heures come after the 13 standard ones, at ordinals
            // 13 and 14, which LoadCalc reads.
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// Loads the rows of every person of one bc_id whose p.statut is 208, with one hours total
        /// per person and function.
        /// </summary>
        public static void LoadRappelAsync(int bc, RappelFonction rappel, Action<List<EducatriceFonctionRow>> callback)
        {
            // The rappel argument picks the start date of the summed hours:
            // dernier_changement_echelon for RappelFonction.Echelon, date_evaluation for any other
            // value, falling back to p.date_embauche in both cases. The hours formula and filters
            // are the same as in the single-person loader. The extra columns, in order, are the
            // hours total, the name built by concat from nom and prenom, the function description
            // and the hiring date, at ordinals 13 to 16. The inner joins to personne and fonction
            // drop rows without a matching person or function.
            var loader = new RowLoader<EducatriceFonctionRow>() {
                Sql = @", a.heures, concat(p.nom, ' ',p.prenom), f.description, p.date_embauche FROM " + TableName + " join personne p on p.id = t.personne_id and p.statut = 208 and p.bc_id = " + bc.ToSql()
                    + @" join fonction f on f.id = t.fonction_id  left outer join  (select p.id personne_id, ef.fonction_id,
                            sum(round(
                            coalesce(hr.ajustement,0) 
                            + coalesce(hr.ajustement_employe,0) 
                            - coalesce(pause,0)
                            + coalesce(hour(timediff(time(hr.fin), time(hr.debut))) + (minute(timediff(time(hr.fin), time(hr.debut))) / 60),0),2)) heures

                            FROM remplacement t
                            inner join installation i on i.id = t.installation_id
                            inner join personne p on p.id = t.personne_id and p.statut = 208
                            inner join educatrice_fonction ef on ef.personne_id = p.id and ( ef.fonction_id = t.fonction_id or t.fonction_id is null)
                            inner join horaire hr on hr.remplacement_id = t.id 
                            inner join statut s on s.id = t.statut and s.complete = 1  WHERE p.bc_id = " 
                            + bc.ToSql() + @" and hr.start_time >= coalesce(ef." + (rappel==RappelFonction.Echelon ? "dernier_changement_echelon" : "date_evaluation") + @", p.date_embauche)
                            and ( ef." + (rappel==RappelFonction.Echelon ? "dernier_changement_echelon" : "date_evaluation") + @" is not null or p.date_embauche is not null) and hr.start_time <= current_date
                            group by p.id, ef.fonction_id ) a on a.personne_id = t.personne_id and a.fonction_id = t.fonction_id",
                Selector = LoadCalcBc
            };

            // LoadCalcBc is the selector that reads the four extra columns.
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// Reads the two hours totals placed after the 13 standard columns, ordinal FieldCount (13)
        /// for hours since the last step change and 14 for hours since the last evaluation.
        /// </summary>
        private static void LoadCalc(WebReader r, EducatriceFonctionRow row)
        {
            // A left outer join yields a null total when a person has no counted hours for the
            // function; 0 is passed to GetDecimal for that column.
            row.HeureAcc = r.GetDecimal(FieldCount, 0);
            row.HeureAccEval = r.GetDecimal(14, 0);
        }

        /// <summary>
        /// Reads the hours total at ordinal 13, the full name at 14, the function description at 15
        /// and the hiring date at 16, matching the order of the extra columns in LoadRappelAsync.
        /// </summary>
        private static void LoadCalcBc(WebReader r, EducatriceFonctionRow row)
        {
            row.HeureAcc = r.GetDecimal(FieldCount, 0);
            row.NomPrenom = r.GetString(14, "");
            row.Fonction = r.GetString(15, "");
            row.DateEmbauche = r.GetDateTimeOrNull(16);
        }


        /// <summary>
        /// Loads EducatriceFonctionRow list.
        /// </summary>
        /// <param name="callback">Specifies the callback function.</param>
        public static void LoadAsync(int bc, int statut, Action<List<EducatriceFonctionRow>> callback)
        {
            // The person filter sits in the ON clause of the inner join on personne, so rows of
            // other statut values are dropped. When statut.IsDefined() is false the literal 208 is
            // used; otherwise the given value is. The left outer join keeps rows whose
            // statut_emploi_id has no match, with a null ordre_liste_rappel.
            var loader = new RowLoader<EducatriceFonctionRow>() {
                Sql = ", s.ordre_liste_rappel  FROM " + TableName + " left outer join statut_emploi s on s.id = t.statut_emploi_id inner join personne p on p.id = t.personne_id "
                    + (!statut.IsDefined() ? " and p.statut = 208 " : " and p.statut = " + statut.ToSql()) + " WHERE p.bc_id = " + bc.ToSql(),
                Selector = LoadCalc2
            };

            // The only extra column, s.ordre_liste_rappel, lands at ordinal FieldCount and is read
            // by LoadCalc2.
            LoadAsync(callback, loader);
        }


        private static void LoadCalc2(WebReader r, EducatriceFonctionRow row)
        {
            // On a null column the property is not set and keeps the struct default, which is null
            // for int?.
            if (!r.IsDbNull(FieldCount)) row.OrdreListeRappel = r.GetInt32(FieldCount);
        }
    }
}
