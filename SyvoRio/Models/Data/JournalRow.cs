/*
 * Wraps one journal table row for data binding, holding its column values in a JournalRecord
 * struct that is read and written through change-tracking properties. LoadAsync runs a SELECT
 * through WebCommand, builds one row per record, and marks each row clean with a snapshot in
 * _original. Property setters update _current, set IsDirty, recheck length limits and raise
 * notifications. SaveAsync then sends an INSERT or an UPDATE depending on RowState, and
 * DeleteAsync sends a DELETE. IEditableObject support keeps a boxed copy of _current so an edit
 * can be rolled back, and LoadJournalAsync first creates the missing entries for a group and date,
 * then loads them.
 */
using System;
using System.Collections.Generic;
using SyvoRio.Helpers;
using System.Windows;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
	public partial class JournalRow : Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Number of columns in SelectClause; reader ordinals 0 to 20 map to them, so extra columns
		/// appended through a RowLoader start at ordinal 21.
		/// </summary>
		public const int FieldCount = 21;
		/// <summary>
		/// Column order here must match the ordinals read in LoadAsync; the alias t comes from
		/// TableName.
		/// </summary>
		public const string SelectClause = "SELECT t.activite_exterieur,t.activite_exterieur_note,t.alimentation,t.alimentation_note,t.date_journal,t.email_id,t.fait,t.humeur,t.humeur_note,t.id,t.interaction,t.interaction_note,t.note,t.participation,t.participation_note,t.personne_id,t.responsable_id,t.selle,t.selle_note,t.sommeil,t.sommeil_note";

		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
		/// </summary>
		private object _backup;
		/// <summary>
		/// IsDirty as it was at BeginEdit, restored by CancelEdit so a cancelled edit also undoes
		/// the dirty flag.
		/// </summary>
		private bool _backupIsDirty;
		/// <summary>
		/// JournalRecord is a struct, so assigning it to _original, _backup or a local copies every
		/// field, and later edits to _current do not reach those snapshots.
		/// </summary>
		private JournalRecord _current;
		/// <summary>
		/// Values last read from or written to the database; its Id is the key used in the UPDATE
		/// WHERE clause.
		/// </summary>
		private JournalRecord _original;

		/// <summary>
		/// Includes the alias t for SELECT statements; RealTableName is used in INSERT, UPDATE and
		/// DELETE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		static JournalRow()
		{
			TableName = "journal t";
			RealTableName = "journal";
		}

		/// <summary>
		/// Runs validation on the default record, where every nullable field is null, so none of
		/// the length checks in this class can fire.
		/// </summary>
		public JournalRow()
		{
			Validate();
		}

		/// <summary>
		/// A second BeginEdit before EndEdit or CancelEdit is ignored, so the first snapshot is the
		/// one a cancel returns to.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// <summary>
		/// Without a prior BeginEdit there is nothing to restore and the call does nothing.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null)
				return;

			// Unboxing copies the snapshot back, which also reverts PrenomNom since it lives in
			// the same record.
			_current = (JournalRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			// An empty property name is raised instead of one notification per field, since any
			// field may have changed.
			OnNotify("");
		}

		/// <summary>
		/// Does nothing while another save or delete is in progress, and in that case callback is
		/// not called.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;

			IsProcessing = true;

			var command = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName +
					" WHERE `id` = " + Extensions.ToSql(_current.Id)
			};

			command.ExecuteNonQuery(result =>
			{
				// On a failed request the processing flag is cleared before the exception is
				// rethrown, so the row can be retried; RowState and callback are left untouched.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// A deleted row is skipped by SaveAsync, which calls back without sending SQL.
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;

				if (callback != null)
					callback();
			});
		}

		/// <summary>
		/// Dropping the snapshot keeps the changes made since BeginEdit; IsDirty stays as the
		/// setters left it.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}

		/// <summary>
		/// Hook run at the end of BeginEdit after the snapshot is taken; empty here.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Raises RowChanged with this row when it has subscribers.
		/// </summary>
		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		/// <summary>
		/// Charge les données de la table Journal.
		/// </summary>
		/// <param name="callback">Délégué à appeler lorsque les Journals sont chargés.</param>
		public static void LoadAsync(Action<List<JournalRow>> callback, RowLoader<JournalRow> rowLoader = null)
		{
			// An empty Select on the loader falls back to SelectClause, but a null Select would
			// reach Replace and throw.
			var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// String.Replace changes every occurrence of SELECT, so a loader query containing a
			// subquery would get DISTINCT there too.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT"); 

			// A loader Sql replaces the whole FROM part and is appended right after the columns,
			// so it must bring its own FROM and may start with extra columns, as in
			// LoadJournalAsync.
			var commandText = select
				+ (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

			// Because the command does not synchronize with the dispatcher, the final callback is
			// queued on the UI dispatcher explicitly below.
			var command = new WebCommand
			{
				CommandText = commandText,
				IsSynchronizedWithDispatcher = false
			};

			command.ExecuteReader(result =>
			{
				var list = new List<JournalRow>();

				// With no matching rows the loop never runs and callback still receives an empty
				// list.
				using (var reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;

					while (reader.Read())
					{
						// Fields are set on the record directly rather than through the setters,
						// so loading does not mark the row dirty; Id is read without a null check,
						// and RowState Inserted makes a later save an UPDATE.
						var row = new JournalRow
						{
							RowState = RowState.Inserted,
							_current = new JournalRecord
							{
	ActiviteExterieur = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
	ActiviteExterieurNote = reader.IsDbNull(1) ? null : reader.GetString(1),
	Alimentation = reader.IsDbNull(2) ? (int?)null : reader.GetInt32(2),
	AlimentationNote = reader.IsDbNull(3) ? null : reader.GetString(3),
	DateJournal = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4),
	EmailId = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
	Fait = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6),
	Humeur = reader.IsDbNull(7) ? (int?)null : reader.GetInt32(7),
	HumeurNote = reader.IsDbNull(8) ? null : reader.GetString(8),
	Id = reader.GetInt32(9),
	Interaction = reader.IsDbNull(10) ? (int?)null : reader.GetInt32(10),
	InteractionNote = reader.IsDbNull(11) ? null : reader.GetString(11),
	Note = reader.IsDbNull(12) ? null : reader.GetString(12),
	Participation = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13),
	ParticipationNote = reader.IsDbNull(14) ? null : reader.GetString(14),
	PersonneId = reader.IsDbNull(15) ? null : reader.GetString(15),
	ResponsableId = reader.IsDbNull(16) ? null : reader.GetString(16),
	Selle = reader.IsDbNull(17) ? (int?)null : reader.GetInt32(17),
	SelleNote = reader.IsDbNull(18) ? null : reader.GetString(18),
	Sommeil = reader.IsDbNull(19) ? (int?)null : reader.GetInt32(19),
	SommeilNote = reader.IsDbNull(20) ? null : reader.GetString(20)

							}
						};

						// The selector reads any columns past ordinal 20, such as the names added
						// by LoadJournalAsync.
						if (selector != null)
							selector(reader, row);

						// Validation runs after the selector so length errors reflect the stored
						// values; the row is then marked clean and _original gets a copy of
						// _current.
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}

				// The list is built off the dispatcher and handed to callback on the UI thread.
				System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Sauvegarde le Journal dans la base de donnée.
		/// </summary>
		/// <param name="callback">Délégué à appeler lorsque Journal est sauvegardé.</param>
		public void SaveAsync(Action callback)
		{
			// A call made while a request is pending is dropped without calling callback.
			if (IsProcessing)
				return;

			// A clean row needs no SQL, so callback runs at once.
			if (!IsDirty)
			{
				if (callback != null)
					callback();

				return;
			}

			if (RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();

				return;
			}

			IsProcessing = true;

			var command = new WebCommand();
			
			// Detached rows are new and get an INSERT; every other non-deleted state gets an
			// UPDATE.
			if (RowState == RowState.Detached)
			{
				// All 21 columns are sent, id included, and the trailing SELECT LAST_INSERT_ID()
				// makes the scalar result the key the server assigned.
				command.CommandText =
					"INSERT INTO " + RealTableName + " (`activite_exterieur`,`activite_exterieur_note`,`alimentation`,`alimentation_note`,`date_journal`,`email_id`,`fait`,`humeur`,`humeur_note`,`id`,`interaction`,`interaction_note`,`note`,`participation`,`participation_note`,`personne_id`,`responsable_id`,`selle`,`selle_note`,`sommeil`,`sommeil_note`) VALUES (" + Extensions.ToSql(_current.ActiviteExterieur) +
					"," + Extensions.ToSql(_current.ActiviteExterieurNote) +
					"," + Extensions.ToSql(_current.Alimentation) +
					"," + Extensions.ToSql(_current.AlimentationNote) +
					"," + Extensions.ToSql(_current.DateJournal) +
					"," + Extensions.ToSql(_current.EmailId) +
					"," + Extensions.ToSql(_current.Fait) +
					"," + Extensions.ToSql(_current.Humeur) +
					"," + Extensions.ToSql(_current.HumeurNote) +
					"," + Extensions.ToSql(_current.Id) +
					"," + Extensions.ToSql(_current.Interaction) +
					"," + Extensions.ToSql(_current.InteractionNote) +
					"," + Extensions.ToSql(_current.Note) +
					"," + Extensions.ToSql(_current.Participation) +
					"," + Extensions.ToSql(_current.ParticipationNote) +
					"," + Extensions.ToSql(_current.PersonneId) +
					"," + Extensions.ToSql(_current.ResponsableId) +
					"," + Extensions.ToSql(_current.Selle) +
					"," + Extensions.ToSql(_current.SelleNote) +
					"," + Extensions.ToSql(_current.Sommeil) +
					"," + Extensions.ToSql(_current.SommeilNote) +
					");SELECT LAST_INSERT_ID();";

				command.ExecuteScalar(result =>
				{
					// The returned key is written into _current before it is copied into
					// _original, so both carry it.
					try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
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
				// SET includes id while WHERE uses _original.Id, so a changed Id property moves
				// the record to the new key; for example, original 5 and current 9 updates the row
				// with id 5 to id 9.
				command.CommandText =
					"UPDATE " + RealTableName +
					" SET `activite_exterieur`=" + Extensions.ToSql(_current.ActiviteExterieur) +
					",`activite_exterieur_note`=" + Extensions.ToSql(_current.ActiviteExterieurNote) +
					",`alimentation`=" + Extensions.ToSql(_current.Alimentation) +
					",`alimentation_note`=" + Extensions.ToSql(_current.AlimentationNote) +
					",`date_journal`=" + Extensions.ToSql(_current.DateJournal) +
					",`email_id`=" + Extensions.ToSql(_current.EmailId) +
					",`fait`=" + Extensions.ToSql(_current.Fait) +
					",`humeur`=" + Extensions.ToSql(_current.Humeur) +
					",`humeur_note`=" + Extensions.ToSql(_current.HumeurNote) +
					",`id`=" + Extensions.ToSql(_current.Id) +
					",`interaction`=" + Extensions.ToSql(_current.Interaction) +
					",`interaction_note`=" + Extensions.ToSql(_current.InteractionNote) +
					",`note`=" + Extensions.ToSql(_current.Note) +
					",`participation`=" + Extensions.ToSql(_current.Participation) +
					",`participation_note`=" + Extensions.ToSql(_current.ParticipationNote) +
					",`personne_id`=" + Extensions.ToSql(_current.PersonneId) +
					",`responsable_id`=" + Extensions.ToSql(_current.ResponsableId) +
					",`selle`=" + Extensions.ToSql(_current.Selle) +
					",`selle_note`=" + Extensions.ToSql(_current.SelleNote) +
					",`sommeil`=" + Extensions.ToSql(_current.Sommeil) +
					",`sommeil_note`=" + Extensions.ToSql(_current.SommeilNote) +
					" WHERE `id` = " + Extensions.ToSql(_original.Id);

				// Copy of the values actually sent, so edits made while the request is pending do
				// not become the original.
				var saved = _current;
				command.ExecuteNonQuery(result =>
				{
					// On failure IsDirty stays true and callback is not called, leaving the row
					// ready for another save.
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					// After an update the row stays Inserted, so the next save is again an UPDATE.
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
						callback();
				});
			}
		}

		/// <summary>
		/// Adds length errors after the base checks; Math.Min(int.MaxValue, n) is just n, so the
		/// limits are 100 for the note fields, 4000 for Note and 255 for PersonneId and
		/// ResponsableId.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (ActiviteExterieurNote != null && ActiviteExterieurNote.Length > Math.Min(int.MaxValue, 100)) AddError("ActiviteExterieurNote", string.Format(ErrorResources.ContentToLong, 100));
			if (AlimentationNote != null && AlimentationNote.Length > Math.Min(int.MaxValue, 100)) AddError("AlimentationNote", string.Format(ErrorResources.ContentToLong, 100));
			if (HumeurNote != null && HumeurNote.Length > Math.Min(int.MaxValue, 100)) AddError("HumeurNote", string.Format(ErrorResources.ContentToLong, 100));
			if (InteractionNote != null && InteractionNote.Length > Math.Min(int.MaxValue, 100)) AddError("InteractionNote", string.Format(ErrorResources.ContentToLong, 100));
			if (Note != null && Note.Length > Math.Min(int.MaxValue, 4000)) AddError("Note", string.Format(ErrorResources.ContentToLong, 4000));
			if (ParticipationNote != null && ParticipationNote.Length > Math.Min(int.MaxValue, 100)) AddError("ParticipationNote", string.Format(ErrorResources.ContentToLong, 100));
			if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
			if (ResponsableId != null && ResponsableId.Length > Math.Min(int.MaxValue, 255)) AddError("ResponsableId", string.Format(ErrorResources.ContentToLong, 255));
			if (SelleNote != null && SelleNote.Length > Math.Min(int.MaxValue, 100)) AddError("SelleNote", string.Format(ErrorResources.ContentToLong, 100));
			if (SommeilNote != null && SommeilNote.Length > Math.Min(int.MaxValue, 100)) AddError("SommeilNote", string.Format(ErrorResources.ContentToLong, 100));
		}
	
		/// <summary>
		/// Keeps the property out of automatically generated grid columns and form fields;
		/// PrenomNom has no such attribute.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? ActiviteExterieur
		{
			get { return _current.ActiviteExterieur; }
			set
			{
				// Setting the same value returns early, so no dirty flag and no notification.
				if (_current.ActiviteExterieur == value)
					return;

				var attr = _current.ActiviteExterieur;
				_current.ActiviteExterieur = value;
				IsDirty = true;
				ClearErrors("ActiviteExterieur");

				OnNotify("ActiviteExterieur");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string ActiviteExterieurNote
		{
			get { return _current.ActiviteExterieurNote; }
			set
			{
				// Null and empty string count as the same value; replacing null with empty, or the
				// reverse, leaves the row clean and raises nothing.
				if ((_current.ActiviteExterieurNote == null ? "" : _current.ActiviteExterieurNote) == (value == null ? "" : value)) return;
				if ((_current.ActiviteExterieurNote == "" ? null : _current.ActiviteExterieurNote) == (value == "" ? null : value)) return;

				var attr = _current.ActiviteExterieurNote;
				_current.ActiviteExterieurNote = value;
				IsDirty = true;
				ClearErrors("ActiviteExterieurNote");
				// The length check is repeated right after ClearErrors so an over-long value shows
				// its error as soon as it is set, not only on Validate.
				if (ActiviteExterieurNote != null && ActiviteExterieurNote.Length > Math.Min(int.MaxValue, 100)) AddError("ActiviteExterieurNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("ActiviteExterieurNote");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Alimentation
		{
			get { return _current.Alimentation; }
			set
			{
				if (_current.Alimentation == value)
					return;

				var attr = _current.Alimentation;
				_current.Alimentation = value;
				IsDirty = true;
				ClearErrors("Alimentation");

				OnNotify("Alimentation");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string AlimentationNote
		{
			get { return _current.AlimentationNote; }
			set
			{
				if ((_current.AlimentationNote == null ? "" : _current.AlimentationNote) == (value == null ? "" : value)) return;
				if ((_current.AlimentationNote == "" ? null : _current.AlimentationNote) == (value == "" ? null : value)) return;

				var attr = _current.AlimentationNote;
				_current.AlimentationNote = value;
				IsDirty = true;
				ClearErrors("AlimentationNote");
				if (AlimentationNote != null && AlimentationNote.Length > Math.Min(int.MaxValue, 100)) AddError("AlimentationNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("AlimentationNote");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public DateTime? DateJournal
		{
			get { return _current.DateJournal; }
			set
			{
				if (_current.DateJournal == value)
					return;

				var attr = _current.DateJournal;
				_current.DateJournal = value;
				IsDirty = true;
				ClearErrors("DateJournal");

				OnNotify("DateJournal");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? EmailId
		{
			get { return _current.EmailId; }
			set
			{
				if (_current.EmailId == value)
					return;

				var attr = _current.EmailId;
				_current.EmailId = value;
				IsDirty = true;
				ClearErrors("EmailId");

				OnNotify("EmailId");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Fait
		{
			get { return _current.Fait; }
			set
			{
				if (_current.Fait == value)
					return;

				var attr = _current.Fait;
				_current.Fait = value;
				IsDirty = true;
				ClearErrors("Fait");

				OnNotify("Fait");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Humeur
		{
			get { return _current.Humeur; }
			set
			{
				if (_current.Humeur == value)
					return;

				var attr = _current.Humeur;
				_current.Humeur = value;
				IsDirty = true;
				ClearErrors("Humeur");

				OnNotify("Humeur");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string HumeurNote
		{
			get { return _current.HumeurNote; }
			set
			{
				if ((_current.HumeurNote == null ? "" : _current.HumeurNote) == (value == null ? "" : value)) return;
				if ((_current.HumeurNote == "" ? null : _current.HumeurNote) == (value == "" ? null : value)) return;

				var attr = _current.HumeurNote;
				_current.HumeurNote = value;
				IsDirty = true;
				ClearErrors("HumeurNote");
				if (HumeurNote != null && HumeurNote.Length > Math.Min(int.MaxValue, 100)) AddError("HumeurNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("HumeurNote");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				// Changing Id only alters _current; the UPDATE still targets _original.Id.
				if (_current.Id == value)
					return;

				var attr = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");

				OnNotify("Id");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Interaction
		{
			get { return _current.Interaction; }
			set
			{
				if (_current.Interaction == value)
					return;

				var attr = _current.Interaction;
				_current.Interaction = value;
				IsDirty = true;
				ClearErrors("Interaction");

				OnNotify("Interaction");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string InteractionNote
		{
			get { return _current.InteractionNote; }
			set
			{
				if ((_current.InteractionNote == null ? "" : _current.InteractionNote) == (value == null ? "" : value)) return;
				if ((_current.InteractionNote == "" ? null : _current.InteractionNote) == (value == "" ? null : value)) return;

				var attr = _current.InteractionNote;
				_current.InteractionNote = value;
				IsDirty = true;
				ClearErrors("InteractionNote");
				if (InteractionNote != null && InteractionNote.Length > Math.Min(int.MaxValue, 100)) AddError("InteractionNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("InteractionNote");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string Note
		{
			get { return _current.Note; }
			set
			{
				if ((_current.Note == null ? "" : _current.Note) == (value == null ? "" : value)) return;
				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;

				var attr = _current.Note;
				_current.Note = value;
				IsDirty = true;
				ClearErrors("Note");
				if (Note != null && Note.Length > Math.Min(int.MaxValue, 4000)) AddError("Note", string.Format(ErrorResources.ContentToLong, 4000));
				OnNotify("Note");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Participation
		{
			get { return _current.Participation; }
			set
			{
				if (_current.Participation == value)
					return;

				var attr = _current.Participation;
				_current.Participation = value;
				IsDirty = true;
				ClearErrors("Participation");

				OnNotify("Participation");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string ParticipationNote
		{
			get { return _current.ParticipationNote; }
			set
			{
				if ((_current.ParticipationNote == null ? "" : _current.ParticipationNote) == (value == null ? "" : value)) return;
				if ((_current.ParticipationNote == "" ? null : _current.ParticipationNote) == (value == "" ? null : value)) return;

				var attr = _current.ParticipationNote;
				_current.ParticipationNote = value;
				IsDirty = true;
				ClearErrors("ParticipationNote");
				if (ParticipationNote != null && ParticipationNote.Length > Math.Min(int.MaxValue, 100)) AddError("ParticipationNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("ParticipationNote");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string PersonneId
		{
			get { return _current.PersonneId; }
			set
			{
				if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value)) return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;

				var attr = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string ResponsableId
		{
			get { return _current.ResponsableId; }
			set
			{
				if ((_current.ResponsableId == null ? "" : _current.ResponsableId) == (value == null ? "" : value)) return;
				if ((_current.ResponsableId == "" ? null : _current.ResponsableId) == (value == "" ? null : value)) return;

				var attr = _current.ResponsableId;
				_current.ResponsableId = value;
				IsDirty = true;
				ClearErrors("ResponsableId");
				if (ResponsableId != null && ResponsableId.Length > Math.Min(int.MaxValue, 255)) AddError("ResponsableId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ResponsableId");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Selle
		{
			get { return _current.Selle; }
			set
			{
				if (_current.Selle == value)
					return;

				var attr = _current.Selle;
				_current.Selle = value;
				IsDirty = true;
				ClearErrors("Selle");

				OnNotify("Selle");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string SelleNote
		{
			get { return _current.SelleNote; }
			set
			{
				if ((_current.SelleNote == null ? "" : _current.SelleNote) == (value == null ? "" : value)) return;
				if ((_current.SelleNote == "" ? null : _current.SelleNote) == (value == "" ? null : value)) return;

				var attr = _current.SelleNote;
				_current.SelleNote = value;
				IsDirty = true;
				ClearErrors("SelleNote");
				if (SelleNote != null && SelleNote.Length > Math.Min(int.MaxValue, 100)) AddError("SelleNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("SelleNote");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Sommeil
		{
			get { return _current.Sommeil; }
			set
			{
				if (_current.Sommeil == value)
					return;

				var attr = _current.Sommeil;
				_current.Sommeil = value;
				IsDirty = true;
				ClearErrors("Sommeil");

				OnNotify("Sommeil");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string SommeilNote
		{
			get { return _current.SommeilNote; }
			set
			{
				if ((_current.SommeilNote == null ? "" : _current.SommeilNote) == (value == null ? "" : value)) return;
				if ((_current.SommeilNote == "" ? null : _current.SommeilNote) == (value == "" ? null : value)) return;

				var attr = _current.SommeilNote;
				_current.SommeilNote = value;
				IsDirty = true;
				ClearErrors("SommeilNote");
				if (SommeilNote != null && SommeilNote.Length > Math.Min(int.MaxValue, 100)) AddError("SommeilNote", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("SommeilNote");
			}
		}
		/// <summary>
		/// Creates the missing journal entries for a group and date, then loads that group's
		/// entries with each person's names attached.
		/// </summary>
		public static void LoadJournalAsync(string groupe, DateTime date, Action<List<JournalRow>> callback)

		{
			var command = new WebCommand();
			// Inserts one entry, with only personne_id and date_journal, for each person matching
			// the group and the fixed statut and type filters; the NOT EXISTS clause prevents a
			// second entry for the same person and date when this runs again.
			command.CommandText =  
    			"insert into journal (personne_id, date_journal) " +
                "select p.id,  " + Extensions.ToSql(date) +
                " from personne p " +
                "where p.statut = 208 " +
                "and p.mf_id = " + Extensions.ToSql(groupe) +
                " and p.personne_type_id = -1 " + 
                " and not exists ( " + 
                     "select 1 from journal j where j.personne_id = p.id and date_journal =  " + Extensions.ToSql(date) + ")";
			command.ExecuteNonQuery(r =>
			    {
				
				// The join on personne and the mf_id filter limit the result to the group's
				// people, and the two name columns become ordinals 21 and 22 for Load.
				var rowLoader = new RowLoader<JournalRow>()
				{
					 Sql = ", p.prenom, p.nom " +
                        "FROM " + TableName + " , personne p " +
 
                        " WHERE p.id = t.personne_id " +
                        "and p.mf_id = " + Extensions.ToSql(groupe) +
                        " and date_journal = " + Extensions.ToSql(date),
					Selector = Load
					
				};
                   // The load runs only after the insert request has completed, so the new entries
                   // are included.
                   LoadAsync(callback, rowLoader);

			});
		}

		/// <summary>
		/// Joins the first and last name with one space; for example A and B give "A B".
		/// </summary>
		private static void Load(WebReader w, JournalRow r)

		{
		r.PrenomNom = w.GetString(21) + " " + w.GetString(22);
		}
		/// <summary>
		/// Display-only value: setting it does not mark the row dirty, is not validated, and is
		/// never written by SaveAsync.
		/// </summary>
		public string PrenomNom
		{
			get { return _current.PrenomNom; }
			set
			{
				if (_current.PrenomNom == value)
					return;

				_current.PrenomNom = value;
				OnNotify("PrenomNom");
			}
		}

		/// <summary>
		/// Holds every column value plus the display name; being a value type is what makes the
		/// snapshot fields independent copies.
		/// </summary>
		private struct JournalRecord
		{
			public int? ActiviteExterieur;
			public string ActiviteExterieurNote;
			public int? Alimentation;
			public string AlimentationNote;
			public DateTime? DateJournal;
			public int? EmailId;
			public int? Fait;
			public int? Humeur;
			public string HumeurNote;
			public int Id;
			public int? Interaction;
			public string InteractionNote;
			public string Note;
			public int? Participation;
			public string ParticipationNote;
			public string PersonneId;
			public string ResponsableId;
			public int? Selle;
			public string SelleNote;
			public int? Sommeil;
			public string SommeilNote;
			public string PrenomNom;
		}
	}
}
