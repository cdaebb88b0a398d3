/*
 * Maps rows of the email table to editable, change-notifying objects and reads and writes them
 * through WebCommand round trips. All column values live in a private EmailRecord struct held in
 * _current. Because it is a struct, copying it into _backup or _original takes a snapshot: the
 * IEditableObject methods restore from one, and SaveAsync uses the other to find the stored row.
 * The generic LoadAsync builds the fifteen-column SELECT and lets a RowLoader append columns,
 * joins and paging, whose extra columns a selector delegate reads. Each paged loader first runs a
 * COUNT query, then starts the page load inside its callback, and passes the list and the count to
 * the caller together.
 */
namespace SyvoRio.Models.Data
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using SyvoRio.Helpers;
    
	/// <summary>
	/// RowState tracks persistence: Detached rows are inserted by SaveAsync, Inserted rows (loaded
	/// or saved) are updated, and Deleted rows are skipped by SaveAsync.
	/// </summary>
	public class EmailRow : Row, IEditableObject
    {
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is open, which is how
		/// BeginEdit ignores a nested call and how CancelEdit knows there is nothing to restore.
		/// </summary>
		private object _backup;
		/// <summary>
		/// IsDirty as it was at BeginEdit, so cancelling restores the dirty flag along with the
		/// values.
		/// </summary>
		private bool _backupIsDirty;
		/// <summary>
		/// Live values that every property reads and writes.
		/// </summary>
		private EmailRecord _current;
		/// <summary>
		/// Values as last loaded or saved; UPDATE matches the stored row by _original.Id, so
		/// editing Id and saving rewrites the key of that row.
		/// </summary>
		private EmailRecord _original;
        
		/// <summary>
		/// Name with the alias t that SelectClause and the loaders' joins and WHERE clauses refer
		/// to.
		/// </summary>
		public static string TableName;
		/// <summary>
		/// Bare name for INSERT, UPDATE and DELETE, which use no alias.
		/// </summary>
		public static string RealTableName;

		/// <summary>
		/// Number of columns in SelectClause; columns appended by a RowLoader therefore start at
		/// ordinal 15, as LoadCalcD and LoadCalc expect.
		/// </summary>
		public const int FieldCount = 15;
        /// <summary>
        /// The column order here fixes the ordinals 0 to 14 read in LoadAsync, so the two must
        /// change together.
        /// </summary>
        public const string SelectClause = "SELECT t.abonnement,t.bc_id,t.date,t.emailcol,t.from_name,t.hide_connect,t.hide_unsubscribe,t.id,t.message,t.reply_to,t.sender_key,t.statut,t.sujet,t.support,t.type_envoi";

		static EmailRow()
        {
            TableName = "email t";
            RealTableName = "email";
        }

        #region Constructors

        /// <summary>
        /// Constructeur d'un nouvel email
        /// </summary>
        public EmailRow() { Validate(); }
        #endregion

        #region CRUD

        /// <summary>
        /// Only the first call takes a snapshot; a second BeginEdit before EndEdit or CancelEdit
        /// keeps the earlier one, so cancelling returns to the state before the outermost edit.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null)
                return;

			// Restores the whole struct, including MessageFinal, Compte and ListDestinataires;
			// DateEnvoi, DateLu and the recipient status sit in separate fields and are not rolled
			// back.
			_current = (EmailRecord)_backup;
            _backup  = null;
            IsDirty = _backupIsDirty;
			// Errors were cleared and re-added per property as values changed, so a full Validate
			// rebuilds them for the restored values.
			Validate();
			// Passes an empty name rather than one property, because any of the fields may have
			// changed.
			OnNotify(string.Empty);
        }

        /// <summary>
        /// Returns at once, without calling back, while a save or delete of this row is still
        /// running.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;

            IsProcessing = true;

            // Targets the current Id, not _original.Id, so an unsaved edit of Id changes which row
            // is deleted.
            var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			command.ExecuteNonQuery(
				result =>
				{
					// ReadResult surfaces a server error; IsProcessing is reset before rethrowing
					// so later calls are not blocked, and RowState, IsDirty and the callback are
					// left untouched.
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }

					RowState	 = RowState.Deleted;
					IsProcessing = false;
					IsDirty	     = false;
					
					if (callback != null) callback();
				});
        }

        /// <summary>
        /// Keeps the edited values and drops the snapshot; IsDirty stays as the edits left it, so
        /// SaveAsync still writes them.
        /// </summary>
        public void EndEdit() { _backup = null; }

        protected override void OnBeginEdit() {}

        private void OnRowChanged() { if (RowChanged != null) RowChanged(this); }

		/// <summary>
		/// Produces "SELECT [DISTINCT] columns" followed by either " FROM email t" or rowLoader.Sql
		/// as given, so a loader's Sql must begin with its own extra columns or FROM clause, for
		/// example ",destinataires FROM email t join ...".
		/// </summary>
		public static void LoadAsync(Action<List<EmailRow>> callback, RowLoader<EmailRow> rowLoader = null)
        {
			var selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;

			// With Distinct set, every occurrence of SELECT in the clause becomes SELECT DISTINCT.
			selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

			var sql = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // With dispatcher synchronization turned off here, the reader callback posts the
            // finished list through Deployment.Current.Dispatcher itself.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {
                using(var reader = result.ReadResult())
                {
					var selector = rowLoader == null ? null : rowLoader.Selector;
					var list     = new List<EmailRow>();

					while (reader.Read())
					{
						// Loaded rows are marked Inserted so that a later SaveAsync issues an
						// UPDATE for them rather than an INSERT.
						var record = new EmailRow() {RowState = RowState.Inserted};
						// Fields are set on the struct directly, bypassing the setters, so loading
						// raises no dirty flag and no notification; date, hide_unsubscribe and id
						// are read without a null check, so those columns must hold values.
						record._current = new EmailRecord()
						{
							Abonnement = reader.IsDbNull(0) ? (bool?)null : reader.GetBoolean(0),
							BcId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
							Date = reader.GetDateTime(2),
							Emailcol = reader.IsDbNull(3) ? null : reader.GetString(3),
							FromName = reader.IsDbNull(4) ? null : reader.GetString(4),
							HideConnect = reader.IsDbNull(5) ? (bool?)null : reader.GetBoolean(5),
							HideUnsubscribe = reader.GetInt32(6),
							Id = reader.GetInt32(7),
							Message = reader.IsDbNull(8) ? null : reader.GetString(8),
							ReplyTo = reader.IsDbNull(9) ? null : reader.GetString(9),
							SenderKey = reader.IsDbNull(10) ? null : reader.GetString(10),
							Statut = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11),
							Sujet = reader.IsDbNull(12) ? null : reader.GetString(12),
							Support = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13),
							TypeEnvoi = reader.IsDbNull(14) ? (int?)null : reader.GetInt32(14),
						};

						// The selector reads whatever columns the RowLoader appended, from ordinal
						// 15 on.
						if (selector != null) selector(reader, record);

						record.Validate();
						// Cleared after the selector ran, so values it set do not count as edits.
						record.IsDirty = false;
						// Copied last so the snapshot includes the selector's values.
						record._original = record._current;
						list.Add(record);						
					}

					// The callback runs once, after all rows are read; with no matching row it
					// gets an empty list.
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}
            });
        }

        /// <summary>
        /// Detached rows are inserted and other rows updated; a call while IsProcessing returns
        /// without calling back.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // Si pas modifie ni nouveau
            if (!IsDirty)
            {
                // Nothing to write, so the callback runs at once on the calling thread with no
                // round trip.
                if (callback != null) callback();
                return;
            }

            // Si un nouvel enregistrement mais supprime
            if (RowState == RowState.Deleted)
            {
                // A deleted row is never written, even if it still has changes.
                if (callback != null) callback();
                return;
            }
            
            IsProcessing = true;

            var command  = new WebCommand();

            if (RowState == RowState.Detached)
            {
                // Sends the current id with the other columns, then reads LAST_INSERT_ID() in the
                // same command and takes that scalar as the row's key.
                command.CommandText = "INSERT INTO " + RealTableName + " (`abonnement`,`bc_id`,`date`,`emailcol`,`from_name`,`hide_connect`,`hide_unsubscribe`,`id`,`message`,`reply_to`,`sender_key`,`statut`,`sujet`,`support`,`type_envoi`) VALUES (" + _current.Abonnement.ToSql() + "," + _current.BcId.ToSql() + "," + _current.Date.ToSql() + "," + _current.Emailcol.ToSql() + "," + _current.FromName.ToSql() + "," + _current.HideConnect.ToSql() + "," + _current.HideUnsubscribe.ToSql() + "," + _current.Id.ToSql() + "," + _current.Message.ToSql() + "," + _current.ReplyTo.ToSql() + "," + _current.SenderKey.ToSql() + "," + _current.Statut.ToSql() + "," + _current.Sujet.ToSql() + "," + _current.Support.ToSql() + "," + _current.TypeEnvoi.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // Affecte la nouvelle clé primaire
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Id was assigned through its setter, which sets IsDirty, hence the reset
                    // below; _original is copied after Id so later UPDATEs match the new key.
                    _original = _current;
                    RowState = RowState.Inserted;

                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null) callback();
                });
            }
            else
            {
                // Writes all fifteen columns, id included, and matches the stored row by its
                // previous key in _original.Id.
                command.CommandText = "UPDATE " + RealTableName + " SET " + "`abonnement`=" + _current.Abonnement.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`emailcol`=" + _current.Emailcol.ToSql() + ",`from_name`=" + _current.FromName.ToSql() + ",`hide_connect`=" + _current.HideConnect.ToSql() + ",`hide_unsubscribe`=" + _current.HideUnsubscribe.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`message`=" + _current.Message.ToSql() + ",`reply_to`=" + _current.ReplyTo.ToSql() + ",`sender_key`=" + _current.SenderKey.ToSql() + ",`statut`=" + _current.Statut.ToSql() + ",`sujet`=" + _current.Sujet.ToSql() + ",`support`=" + _current.Support.ToSql() + ",`type_envoi`=" + _current.TypeEnvoi.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // Captures the values actually sent; edits made while the request is pending are
                // not recorded in _original.
                var saved = _current;
                command.ExecuteNonQuery(result =>
                {
                    // As in DeleteAsync, IsProcessing is reset before the error propagates, and
                    // _original, RowState and IsDirty keep their values from before the save.
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;

                    RowState     = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty      = false;

                    if (callback != null) callback();
                });
            }
        }

        #endregion

        #region Validation
        /// <summary>
        /// Runs the base checks, then the same length limits the string setters apply, each error
        /// keyed by property name; Math.Min with int.MaxValue leaves each limit unchanged. A
        /// 46-character Emailcol, for example, yields one error carrying 45.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

         if (Emailcol != null && Emailcol.Length > Math.Min(int.MaxValue, 45)) { AddError("Emailcol", string.Format(ErrorResources.ContentToLong, 45)); }
         if (FromName != null && FromName.Length > Math.Min(int.MaxValue, 255)) { AddError("FromName", string.Format(ErrorResources.ContentToLong, 255)); }
         if (Message != null && Message.Length > Math.Min(int.MaxValue, 16777215)) { AddError("Message", string.Format(ErrorResources.ContentToLong, 16777215)); }
         if (ReplyTo != null && ReplyTo.Length > Math.Min(int.MaxValue, 255)) { AddError("ReplyTo", string.Format(ErrorResources.ContentToLong, 255)); }
         if (SenderKey != null && SenderKey.Length > Math.Min(int.MaxValue, 100)) { AddError("SenderKey", string.Format(ErrorResources.ContentToLong, 100)); }
         if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 255)) { AddError("Sujet", string.Format(ErrorResources.ContentToLong, 255)); }
        }
        #endregion

        #region Proprietes

		/// <summary>
		/// Point d'entree pour la propriete Email.Abonnement
		/// </summary>
		[Display(AutoGenerateField = false)]
		public bool? Abonnement
		{
			get { return _current.Abonnement; }
			set
			{
				var val = _current.Abonnement;
				// Equal values, including null against null, return early, so no dirty flag or
				// notification is raised.
				if (val == value) return;
				var old = _current.Abonnement;
                _current.Abonnement = value;
                // Any real change marks the row dirty, which is what makes SaveAsync write it.
                IsDirty = true;

                // Clears this property's errors; non-string fields have no check that would add
                // them back.
                ClearErrors("Abonnement");

				OnNotify("Abonnement");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.BcId
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			set
			{
				var val = _current.BcId;
				if (val == value) return;
				var old = _current.BcId;
                _current.BcId = value;
                IsDirty = true;

                ClearErrors("BcId");

				OnNotify("BcId");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Date
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime Date
		{
			get { return _current.Date; }
			set
			{
				var val = _current.Date;
				// DateTime equality compares ticks, so a change of time alone on the same day
				// still counts as an edit.
				if (val == value) return;
				var old = _current.Date;
                _current.Date = value;
                IsDirty = true;

                ClearErrors("Date");

				OnNotify("Date");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Emailcol
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Emailcol
		{
			get { return _current.Emailcol; }
			set
			{
				var val = _current.Emailcol;
				// Null and empty are treated alike, so setting "" on a null field, or null on "",
				// leaves the row clean and raises no notification.
				if ((val ?? "") == (value ?? "")) return;
				if ((val == "" ? (String)null : val) == (value == "" ? (String)null : value)) return;
				var old = _current.Emailcol;
                _current.Emailcol = value;
                IsDirty = true;

                ClearErrors("Emailcol");


				// The error is added right after clearing, so an over-long value is still stored
				// but flagged: 46 characters gives an error with 45.
				if (Emailcol != null && Emailcol.Length > Math.Min(int.MaxValue, 45)) { AddError("Emailcol", string.Format(ErrorResources.ContentToLong, 45)); }
				OnNotify("Emailcol");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.FromName
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string FromName
		{
			get { return _current.FromName; }
			set
			{
				var val = _current.FromName;
				if ((val ?? "") == (value ?? "")) return;
				if ((val == "" ? (String)null : val) == (value == "" ? (String)null : value)) return;
				var old = _current.FromName;
                _current.FromName = value;
                IsDirty = true;

                ClearErrors("FromName");


				// Same pattern with a 255-character limit.
				if (FromName != null && FromName.Length > Math.Min(int.MaxValue, 255)) { AddError("FromName", string.Format(ErrorResources.ContentToLong, 255)); }
				OnNotify("FromName");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.HideConnect
		/// </summary>
		[Display(AutoGenerateField = false)]
		public bool? HideConnect
		{
			get { return _current.HideConnect; }
			set
			{
				var val = _current.HideConnect;
				// Nullable comparison: null to false is a change, null to null is not.
				if (val == value) return;
				var old = _current.HideConnect;
                _current.HideConnect = value;
                IsDirty = true;

                ClearErrors("HideConnect");

				OnNotify("HideConnect");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.HideUnsubscribe
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int HideUnsubscribe
		{
			get { return _current.HideUnsubscribe; }
			set
			{
				var val = _current.HideUnsubscribe;
				// Plain int, so it never holds null; LoadAsync reads it without a null check.
				if (val == value) return;
				var old = _current.HideUnsubscribe;
                _current.HideUnsubscribe = value;
                IsDirty = true;

                ClearErrors("HideUnsubscribe");

				OnNotify("HideUnsubscribe");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Id
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				var val = _current.Id;
				// Editing Id marks the row dirty; for a stored row the UPDATE still finds it by
				// _original.Id and writes the new value into its id column.
				if (val == value) return;
				var old = _current.Id;
                _current.Id = value;
                IsDirty = true;

                ClearErrors("Id");

				OnNotify("Id");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Message
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Message
		{
			get { return _current.Message; }
			set
			{
				var val = _current.Message;
				if ((val ?? "") == (value ?? "")) return;
				if ((val == "" ? (String)null : val) == (value == "" ? (String)null : value)) return;
				var old = _current.Message;
                _current.Message = value;
                IsDirty = true;

                ClearErrors("Message");


				// The limit is 16777215 characters, far above the others, and is checked here and
				// in Validate alike.
				if (Message != null && Message.Length > Math.Min(int.MaxValue, 16777215)) { AddError("Message", string.Format(ErrorResources.ContentToLong, 16777215)); }
				OnNotify("Message");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.ReplyTo
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string ReplyTo
		{
			get { return _current.ReplyTo; }
			set
			{
				var val = _current.ReplyTo;
				if ((val ?? "") == (value ?? "")) return;
				if ((val == "" ? (String)null : val) == (value == "" ? (String)null : value)) return;
				var old = _current.ReplyTo;
                _current.ReplyTo = value;
                IsDirty = true;

                ClearErrors("ReplyTo");


				// Same pattern with a 255-character limit.
				if (ReplyTo != null && ReplyTo.Length > Math.Min(int.MaxValue, 255)) { AddError("ReplyTo", string.Format(ErrorResources.ContentToLong, 255)); }
				OnNotify("ReplyTo");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.SenderKey
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string SenderKey
		{
			get { return _current.SenderKey; }
			set
			{
				var val = _current.SenderKey;
				if ((val ?? "") == (value ?? "")) return;
				if ((val == "" ? (String)null : val) == (value == "" ? (String)null : value)) return;
				var old = _current.SenderKey;
                _current.SenderKey = value;
                IsDirty = true;

                ClearErrors("SenderKey");


				// Same pattern with a 100-character limit.
				if (SenderKey != null && SenderKey.Length > Math.Min(int.MaxValue, 100)) { AddError("SenderKey", string.Format(ErrorResources.ContentToLong, 100)); }
				OnNotify("SenderKey");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Statut
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? Statut
		{
			get { return _current.Statut; }
			set
			{
				var val = _current.Statut;
				// A null Statut is what TypeDesc reports as a reminder, and what LoadRSGAsync
				// admits when includeRappel is set.
				if (val == value) return;
				var old = _current.Statut;
                _current.Statut = value;
                IsDirty = true;

                ClearErrors("Statut");

				OnNotify("Statut");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Sujet
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Sujet
		{
			get { return _current.Sujet; }
			set
			{
				var val = _current.Sujet;
				if ((val ?? "") == (value ?? "")) return;
				if ((val == "" ? (String)null : val) == (value == "" ? (String)null : value)) return;
				var old = _current.Sujet;
                _current.Sujet = value;
                IsDirty = true;

                ClearErrors("Sujet");


				// Same pattern with a 255-character limit.
				if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 255)) { AddError("Sujet", string.Format(ErrorResources.ContentToLong, 255)); }
				OnNotify("Sujet");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.Support
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? Support
		{
			get { return _current.Support; }
			set
			{
				var val = _current.Support;
				if (val == value) return;
				var old = _current.Support;
                _current.Support = value;
                IsDirty = true;

                ClearErrors("Support");

				OnNotify("Support");
			}
		}

		/// <summary>
		/// Point d'entree pour la propriete Email.TypeEnvoi
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? TypeEnvoi
		{
			get { return _current.TypeEnvoi; }
			set
			{
				var val = _current.TypeEnvoi;
				if (val == value) return;
				var old = _current.TypeEnvoi;
                _current.TypeEnvoi = value;
                IsDirty = true;

                ClearErrors("TypeEnvoi");

				OnNotify("TypeEnvoi");
			}
		}
        #endregion
        #region Methodes statiques

        /// <summary>
        /// Loads one page of the year's emails for a bc_id, with the total count of matching rows
        /// as the callback's second argument.
        /// </summary>
        public static void LoadAsync(int year, string rangeFilter, int pageCount, int pageIndex, int pageSize, int bc_id, int statut, string personne, bool onlyMine, Action<List<EmailRow>, int> callback)
        {
            // Bounds are midnight on January 1 and December 31 of the year, inserted as {1} and
            // {2}.
            var start = new DateTime(year, 1, 1);
            var end   = new DateTime(year, 12, 31);
            var _pageCount = 0;
            // Spaces become wildcards, so "jean dupont" matches "%jean%dupont%"; braces are
            // doubled because the text is later passed through String.Format, where a literal
            // brace would be read as a placeholder.
            var like = rangeFilter.IsDefined() ? ("%" + rangeFilter.Replace(" ", "%") + "%").ToSql().Replace("{", "{{").Replace("}", "}}") : null;

			// Only sql is read from this object; it appends a destinataires column, the
			// group_concat of each recipient's name or direct email, which LoadCalcD reads at
			// ordinal 15.
			var query = new 
            {
                sql       = String.Format(@",destinataires FROM " + TableName + @" join ( select email_id, group_concat(destinataire) destinataires from( select email_id, coalesce(concat(p.nom, ' ', p.prenom), d.direct_email ) destinataire from destinataire d join email e on e.id = d.email_id left outer join personne p on p.id = d.personne_id and p.id <> '-1'  WHERE e.statut is not null AND e.date between {1} AND {2} and e.bc_id = {0} " + (statut.IsDefined() ? " and e.statut = " + statut.ToSql() : "") + (onlyMine ? " and e.reply_to = " + Session.SessionManager.UserName.ToSql() : "") + @" ) a group by email_id) a on a.email_id = t.id WHERE t.statut is not null AND t.date between {1} AND {2} and t.bc_id = {0} " + (statut.IsDefined() ? " and t.statut = " + statut.ToSql() : "") + (onlyMine ? " and t.reply_to = " + Session.SessionManager.UserName.ToSql() : "") + (!rangeFilter.IsDefined() ? "" : " and (t.id in ( select email_id from destinataire d join personne p on p.id = d.personne_id where ( concat(p.nom, ' ', p.prenom) like " + like + " or concat(p.prenom, ' ', p.nom) like " + like + ")) or ( t.sujet like " + like + " ) or ( t.reply_to like " + like + " ) or ( t.message like " + like + " ) )"), bc_id.ToSql(), start.ToSql(), end.ToSql()),
                pageIndex = pageIndex,
                pageSize  = pageSize,
                callback  = callback,

				_pageCount = _pageCount
			};

             // Same filters as query.sql, without the recipients join, used only for counting.
             var sql = @" FROM " + TableName + @" WHERE t.statut is not null and t.bc_id = {0}  AND t.date between {1} AND {2}" + (statut.IsDefined() ? " and t.statut = " + statut.ToSql() : "") + (onlyMine ? " and t.reply_to = " + Session.SessionManager.UserName.ToSql() : "") + (!rangeFilter.IsDefined() ? "" : @" and (t.id in ( select email_id from destinataire d join personne p on p.id = d.personne_id where ( concat(p.nom, ' ', p.prenom) like " + like + " or concat(p.prenom, ' ', p.nom) like " + like + ")) or ( t.sujet like " + like + " ) or ( t.reply_to like " + like + " ) or ( t.message like " + like + " ) )");

            var countCommand = new WebCommand
            {
                CommandText = "SELECT COUNT(*) " + String.Format(sql, bc_id.ToSql(), start.ToSql(), end.ToSql())
            };

            // The page query starts only after the count returns, so both values reach the caller
            // in a single callback.
            countCommand.ExecuteScalar(r =>
            {
                _pageCount = Convert.ToInt32(r.ReadResult());

				// LIMIT takes an offset, then a size: pageIndex 2 with pageSize 20 gives LIMIT 40,
				// 20.
				var info = new RowLoader<EmailRow>
								   {
									   Selector = LoadCalcD,
									   Sql = query.sql + " ORDER BY T.DATE DESC" + " LIMIT " + (pageIndex * pageSize) + ", " + pageSize
								   };

                LoadAsync(list => callback(list, _pageCount), info);
            });
        }
		/// <summary>
		/// Reads the destinataires column that query.sql in the year loader appends after the
		/// fifteen base columns.
		/// </summary>
		private static void LoadCalcD(WebReader w, EmailRow r)
		{
			r.ListDestinataires = w.GetString(15, "");
		}
        /// <summary>
        /// Lists one row per email sent to recipients tied to the given installation, either as one
        /// of its persons or through its courriel1 address, with per-email send and read dates.
        /// </summary>
        public static void LoadCRMAsync(string rangeFilter, int pageCount, int pageIndex, int pageSize, int bc_id, int statut, string personne, string installation, bool onlyMine, Action<List<EmailRow>, int> callback)
		{
            var _pageCount = 0;
            // Braces are not doubled here because this SQL never goes through String.Format.
            var like = rangeFilter.IsDefined() ? ("%" + rangeFilter.Replace(" ", "%") + "%").ToSql() : null;
            // The extra columns land at ordinals 15 to 20 in the order LoadCalc reads them; GROUP
            // BY t.id collapses the recipient rows, with MAX picking the latest send and read
            // dates.
            var query = new {
				sql = @", d.statut, d.message_final, d.id, intToInt11(c.compte),MAX(d.date) AS dateEnvoi,MAX(d.date_read) AS dateLu FROM " + TableName + @" INNER JOIN destinataire d ON t.id = d.email_id INNER JOIN ( select email_id, count(*) compte from destinataire group by email_id) c on c.email_id = t.id WHERE 1=1 " + (rangeFilter.IsDefined() ? " and t.id in ( select email_id from destinataire d join personne p on p.id = d.personne_id where ( concat(p.nom, ' ', p.prenom) like " + like + " or concat(p.prenom, ' ', p.nom) like " + like + "))" : "") + (onlyMine ? " and t.reply_to = " + Session.SessionManager.UserName.ToSql() : "") + @" and t.id in ( SELECT b.email_id FROM (SELECT d.email_id 
            FROM destinataire d 
            INNER JOIN email e ON e.id = d.email_id
            LEFT OUTER JOIN personne p ON p.id = d.personne_id AND p.installation_id = " + installation.ToSql() + @"
            LEFT OUTER JOIN installation i ON i.note = p.mf_id AND i.id = " + installation.ToSql() + @"
            WHERE (p.id is not null or i.id is not null) AND e.statut IS NOT NULL " + (statut >= 0 ? " AND e.statut = " + statut.ToSql() : "") + " AND e.bc_id = " + bc_id.ToSql() + (personne.IsDefined() ? " AND d.personne_id = " + personne.ToSql() : "") + @"
            UNION
            SELECT d.email_id 
            FROM destinataire d 
            INNER JOIN email e ON e.id = d.email_id
            INNER JOIN installation i ON i.courriel1 = d.direct_email
            WHERE e.statut IS NOT NULL " + (statut >= 0 ? " AND e.statut = " + statut.ToSql() : "") + " AND e.bc_id = " + bc_id.ToSql() + " AND i.id = " + installation.ToSql() + @" GROUP BY 1) b ) 
            GROUP BY t.id",
                pageIndex  = pageIndex,
                pageSize   = pageSize,
                callback   = callback,

				_pageCount = _pageCount
			};
			
			// Counting through a derived table counts the grouped rows; a bare COUNT(*) over the
			// GROUP BY query would return one count per email.
			var countCommand = new WebCommand
			{
				CommandText = "SELECT COUNT(*) FROM (SELECT 1 x" + query.sql + ") n"
			};

			countCommand.ExecuteScalar(r =>
            {
                _pageCount = Convert.ToInt32(r.ReadResult());

				var info = new RowLoader<EmailRow>
								   {
									   Sql      = query.sql + " ORDER BY T.DATE DESC" + " LIMIT " + (pageIndex * pageSize) + ", " + pageSize,
                                       Selector = LoadCalc
								   };

                LoadAsync(list => callback(list, _pageCount), info);
            });
		}    
        /// <summary>
        /// Returns one row per recipient, not per email, with each recipient's own send and read
        /// dates.
        /// </summary>
        public static void LoadRSGAsync(string rangeFilter, int pageCount, int pageIndex, int pageSize, int bc_id, int statut, string personne, bool includeRappel, bool onlyMine, Action<List<EmailRow>, int> callback)
        {
            var _pageCount = 0;
            // With includeRappel, a status filter also admits emails whose statut is null: statut
            // 1 gives "and ( ( t.statut is null ) or ( t.statut = 1))".
            var query = new {
				sql = @", d.statut, d.message_final, d.id, intToInt11(c.compte),d.date AS dateEnvoi,d.date_read AS dateLu FROM " + TableName + @" join destinataire d on t.id = d.email_id join ( select email_id, count(*) compte from destinataire group by email_id) c on c.email_id = t.id WHERE 1 = 1 " + (personne.IsDefined() ? "and d.personne_id = " + personne.ToSql() : "") + " and t.bc_id = " + bc_id.ToSql() + (statut.IsDefined() ? @" and (" + (includeRappel ? " ( t.statut is null ) or" : "") + " ( t.statut = " + statut.ToSql() + "))" : "") + (onlyMine ? " and t.reply_to = " + Session.SessionManager.UserName.ToSql() : ""),
                pageIndex  = pageIndex,
                pageSize   = pageSize,
                callback   = callback,

				_pageCount = _pageCount
			};
			
			// No GROUP BY here, so a plain COUNT(*) over the same SQL gives the total row count.
			var countCommand = new WebCommand
			{
				CommandText = "SELECT COUNT(*) " + query.sql
			};

			countCommand.ExecuteScalar(r =>
            {
                _pageCount = Convert.ToInt32(r.ReadResult());

				var info = new RowLoader<EmailRow>
								   {
									   Sql      = query.sql + " ORDER BY T.DATE DESC" + " LIMIT " + (pageIndex * pageSize) + ", " + pageSize,
                                       Selector = LoadCalc
								   };

                LoadAsync(list => callback(list, _pageCount), info);
            });
		}
		
        /// <summary>
        /// Reads ordinals 15 to 20 appended by the CRM and RSG loaders: recipient status, final
        /// message, recipient id, recipient count, send date and read date.
        /// </summary>
        private static void LoadCalc(WebReader w, EmailRow r)
        {
            r._statutdestinataire = w.GetInt32(15, -1);
            r.MessageFinal = w.GetString(16, "");
            r.DestinataireId = w.GetInt32(17, -1);
            r.Compte = w.GetInt32(18, 0);
            r.DateEnvoi = w.GetDateTimeOrNull(19);
            r.DateLu    = w.GetDateTimeOrNull(20);
        }

        /// <summary>
        /// Recipient status from LoadCalc, held outside _current so edit snapshots do not cover it.
        /// </summary>
        private int _statutdestinataire;
        public string StatutDestinataireDesc 
        {
            get
            {
                // Only 0 to 3 have a label; any other value, such as the -1 passed in LoadCalc,
                // gives an empty string.
                switch (_statutdestinataire)
                {
                    case 0: return ApplicationStrings.EnCours;
                    case 1: return ApplicationStrings.Envoye;
                    case 2: return ApplicationStrings.Lu;
                    case 3: return ApplicationStrings.ErrorAbonnement;
                }

                return "";
            }
        }

        /// <summary>
        /// Filled from the recipient row; its setter sets no dirty flag and SaveAsync never writes
        /// it.
        /// </summary>
        public string MessageFinal
        {
			get { return _current.MessageFinal; }
			set 
            {
				if (_current.MessageFinal == value) return;
				_current.MessageFinal = value;
				OnNotify("MessageFinal");
            }
        }

        public string Email
        {
			get { return _current.Email; }
			set 
            {
				if (_current.Email == value) return;
				_current.Email = value;
				OnNotify("Email");
            }
        }

        public int DestinataireId
        {
			get { return _current.DestinataireId; }
			set 
            {
				if (_current.DestinataireId == value) return;
				_current.DestinataireId = value;
				OnNotify("DestinataireId");
            }
        }


        /// <summary>
        /// Number of recipients of the email; TypeDesc treats exactly one as a direct send.
        /// </summary>
        public int Compte
        {
			get { return _current.Compte; }
			set 
            {
				if (_current.Compte == value) return;
				_current.Compte = value;
				OnNotify("Compte");
            }
        }

        /// <summary>
        /// The recipient's final message when it is non-empty, otherwise the email's own message.
        /// </summary>
        public string MessageDestinataire 
        {
            get
            {
                if (MessageFinal != null && MessageFinal != "") return MessageFinal;
                return Message;
            }
        }

        /// <summary>
        /// A null Statut wins over the recipient count; otherwise Compte 1 gives Direct and any
        /// other count gives Massif.
        /// </summary>
        public string TypeDesc 
        {
            get
            {
                if (Statut == null) return ApplicationStrings.Rappel;

                return Compte == 1 ? ApplicationStrings.Direct : ApplicationStrings.Massif;
            }
        }

        /// <summary>
        /// Kept outside _current, like DateLu, so CancelEdit leaves it as loaded.
        /// </summary>
        private DateTime? _dateEnvoi = null;
        public DateTime? DateEnvoi
        {
            get { return _dateEnvoi; }
            set
            {
                if (_dateEnvoi == value) return;
                _dateEnvoi = value; OnNotify("DateEnvoi");
            }
        }

        /// <summary>
        /// Set only by LoadCalcD; empty for rows loaded by the other loaders.
        /// </summary>
        public string ListDestinataires
        {
			get { return _current.ListDestinataires; }
			set 
            {
				if (_current.ListDestinataires == value) return;
				_current.ListDestinataires = value;
				OnNotify("ListDestinataires");
            }
        }

        private DateTime? _dateLu = null;
        public DateTime? DateLu
        {
            get { return _dateLu; }
            set
            {
                if (_dateLu == value) return;
                _dateLu = value; OnNotify("DateLu");
            }
        }


        #endregion

		/// <summary>
		/// The fifteen stored columns plus five values filled only by loaders; being a value type,
		/// each assignment copies it, which gives _backup and _original their independence from
		/// _current.
		/// </summary>
		private struct EmailRecord
		{			
			public bool? Abonnement { get; set; }
			public int? BcId { get; set; }
			public DateTime Date { get; set; }
			public string Emailcol { get; set; }
			public string FromName { get; set; }
			public bool? HideConnect { get; set; }
			public int HideUnsubscribe { get; set; }
			public int Id { get; set; }
			public string Message { get; set; }
			public string ReplyTo { get; set; }
			public string SenderKey { get; set; }
			public int? Statut { get; set; }
			public string Sujet { get; set; }
			public int? Support { get; set; }
			public int? TypeEnvoi { get; set; }
			public string MessageFinal { get; set; }
			public string Email { get; set; }
			public int DestinataireId { get; set; }
			public int Compte { get; set; }
			public string ListDestinataires { get; set; }
		}
	}
}
