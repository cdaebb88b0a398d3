/*
 * Maps one row of the educatrice table to a bindable, validating object and moves it to and from a
 * server by building SQL text for WebCommand. LoadAsync reads rows by fixed column ordinals into a
 * private EducatriceRecord struct, stores that struct as both the current and the original values,
 * and hands the list to the caller on the UI dispatcher; the two Load*Async helpers only supply
 * different FROM and WHERE text. Property setters write into the current record, mark the row
 * dirty, clear or add field errors and notify. The availability fields (the seven day values,
 * their start and end times, and ListeRappel) also raise DispoFieldChanged, and a day value set to
 * null or 0 clears its two times. SaveAsync inserts Detached rows, updates other rows keyed by the
 * original id, and sets IsProcessing so that a second SaveAsync or DeleteAsync made while one is
 * pending is dropped; BeginEdit, CancelEdit and EndEdit snapshot and restore the current record
 * for IEditableObject.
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
	/// <summary>
	/// Change tracking, error storage, notification and the processing flag come from Row; all 44
	/// column values live in EducatriceRecord copies rather than in separate backing fields per
	/// property.
	/// </summary>
	public class EducatriceRow : Row, IEditableObject
	{
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is open, which is how
		/// BeginEdit detects a nested call and how CancelEdit knows there is nothing to restore.
		/// </summary>
		private object _backup;
		/// <summary>
		/// IsDirty as it was at BeginEdit, so CancelEdit restores the flag along with the values;
		/// without it a cancelled edit of a clean row would stay marked dirty.
		/// </summary>
		private bool _backupIsDirty;

		/// <summary>
		/// Live values read and written by every property; because it is a struct field, setters
		/// change it in place.
		/// </summary>
		private EducatriceRow.EducatriceRecord _current;
		/// <summary>
		/// Values as last loaded or saved. SaveAsync's UPDATE matches on this Id, so a changed Id
		/// still reaches the stored row. LoadAsync and the two SaveAsync success paths are the only
		/// places that set it.
		/// </summary>
		private EducatriceRow.EducatriceRecord _original;

		/// <summary>
		/// Table name with the alias t that the column list in SelectClause depends on; it is used
		/// only in SELECT text, in LoadAsync and the two loader helpers.
		/// </summary>
		public static string TableName = "educatrice t";

		/// <summary>
		/// Bare table name for INSERT, UPDATE and DELETE, which do not refer to the alias.
		/// </summary>
		public static string RealTableName = "educatrice";

		/// <summary>
		/// Number of columns in SelectClause; LoadAsync reads ordinals 0 to 43 and both SaveAsync
		/// statements write the same 44 columns.
		/// </summary>
		public const int FieldCount = 44;

		/// <summary>
		/// The column order here fixes the reader ordinals in LoadAsync. The identical text is
		/// repeated as a literal in LoadAsync, so any column change must be made in both places, in
		/// the ordinal reads and in both SaveAsync statements.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.date_depart,t.date_reembauche,t.dernier_changement_echelon,t.dimanche,t.dimanche_debut,t.dimanche_fin,t.echelon,t.horaire_debut,t.horaire_fin,t.id,t.jeudi,t.jeudi_debut,t.jeudi_fin,t.liste_rappel,t.lundi,t.lundi_debut,t.lundi_fin,t.mapaq,t.mardi,t.mardi_debut,t.mardi_fin,t.mercredi,t.mercredi_debut,t.mercredi_fin,t.note_dispo,t.ordre_horaire,t.personne_id,t.probation_complete,t.qualifie,t.raison_depart,t.repas_debut,t.repas_fin,t.samedi,t.samedi_debut,t.samedi_fin,t.statut_emploi,t.taux_horaire,t.urgence,t.urgence_seulement,t.vendredi,t.vendredi_debut,t.vendredi_fin,t.voiture";

		/// <summary>
		/// Called with this row whenever an availability value changes: any of the seven day
		/// fields, any of their start and end times, or ListeRappel. It is a public delegate field,
		/// so assigning it with = replaces earlier listeners while += combines them.
		/// </summary>
		public Action<EducatriceRow> DispoFieldChanged;

		/// <summary>
		/// Computes the error state from the start on the all-default record; because every string
		/// field is null, none of the length checks in Validate adds an error here.
		/// </summary>
		public EducatriceRow()
		{
			this.Validate();
		}

		/// <summary>
		/// Opens an edit by boxing a copy of the current record. A second call before EndEdit or
		/// CancelEdit returns early, so the earliest snapshot is kept.
		/// </summary>
		public void BeginEdit()
		{
			if (this._backup != null) return;
			// Boxing copies the struct, so later setter changes to _current do not reach the
			// snapshot.
			this._backup = this._current;
			this._backupIsDirty = this.IsDirty;
			this.OnBeginEdit();
		}

		/// <summary>
		/// Restores the record and dirty flag saved by BeginEdit, then revalidates, since the
		/// restored strings may differ in length from the edited ones. It does nothing when no edit
		/// is open.
		/// </summary>
		public void CancelEdit()
		{
			if (this._backup == null)
				return;
			// Unboxes the snapshot back into _current; the box is then dropped so that a later
			// BeginEdit takes a fresh one.
			this._current = (EducatriceRow.EducatriceRecord)this._backup;
			this._backup = null;
			this.IsDirty = this._backupIsDirty;
			this.Validate();
			// An empty property name is passed because any number of fields may have reverted at
			// once.
			this.OnNotify("");
		}

		/// <summary>
		/// Sends a DELETE for the current Id and, on success, marks the row Deleted and clean
		/// before calling back. callback may be null.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			// A call made while a save or delete of this row is still pending is dropped without
			// calling back.
			if (this.IsProcessing)
				return;
			// Set before sending, so a second DeleteAsync or a SaveAsync made during the round
			// trip returns early.
			this.IsProcessing = true;
			new WebCommand()
			{
				// Keyed by _current.Id, unlike the UPDATE in SaveAsync, which matches on
				// _original.Id.
				CommandText = "DELETE FROM " + EducatriceRow.RealTableName + " WHERE `id` = " + this._current.Id.ToSql<int>()
			}.ExecuteNonQuery((Action<WebResult<int>>)(result =>
			{
				// If reading the result throws, IsProcessing is cleared so the row can be retried,
				// the exception propagates out of the result callback, and neither the state
				// change nor the callback happens.
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				// From here on, SaveAsync only calls back for this row and never writes it again.
				this.RowState = RowState.Deleted;
				this.IsProcessing = false;
				// Cleared so that the deleted row no longer reports unsaved changes.
				this.IsDirty = false;
				if (callback == null)
					return;
				callback();
			}));
		}

		/// <summary>
		/// Commits an edit by dropping the snapshot. The edited values and IsDirty stay as they
		/// are, and nothing is sent to the server.
		/// </summary>
		public void EndEdit()
		{
			this._backup = null;
		}

		/// <summary>
		/// Hook called at the end of BeginEdit; this row type adds nothing there.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Raises the base RowChanged delegate with this row when a handler is attached.
		/// </summary>
		private void OnRowChanged()
		{
			if (this.RowChanged == null)
				return;
			this.RowChanged((Row)this);
		}

		/// <summary>
		/// Runs one SELECT and builds a list of rows. rowLoader can replace the column list, add
		/// DISTINCT, replace the FROM and WHERE tail, and read extra data for each row through
		/// Selector. The caller receives the list, which is empty when no rows match, through
		/// Deployment.Current.Dispatcher.BeginInvoke.
		/// </summary>
		public static void LoadAsync(Action<List<EducatriceRow>> callback, RowLoader<EducatriceRow> rowLoader = null)
		{
			// A null rowLoader or an empty Select keeps the default 44 columns. A custom Select
			// must still return those columns at ordinals 0 to 43 in this order, because the reads
			// below use fixed ordinals.
			string str = !(rowLoader != null && !(rowLoader.Select == "")) ? "SELECT t.bc_id,t.date_depart,t.date_reembauche,t.dernier_changement_echelon,t.dimanche,t.dimanche_debut,t.dimanche_fin,t.echelon,t.horaire_debut,t.horaire_fin,t.id,t.jeudi,t.jeudi_debut,t.jeudi_fin,t.liste_rappel,t.lundi,t.lundi_debut,t.lundi_fin,t.mapaq,t.mardi,t.mardi_debut,t.mardi_fin,t.mercredi,t.mercredi_debut,t.mercredi_fin,t.note_dispo,t.ordre_horaire,t.personne_id,t.probation_complete,t.qualifie,t.raison_depart,t.repas_debut,t.repas_fin,t.samedi,t.samedi_debut,t.samedi_fin,t.statut_emploi,t.taux_horaire,t.urgence,t.urgence_seulement,t.vendredi,t.vendredi_debut,t.vendredi_fin,t.voiture" : rowLoader.Select;
			// DISTINCT is added by replacing every occurrence of SELECT in the column text, which
			// in the default list is only the leading keyword. The tail is rowLoader.Sql taken as
			// is, so it must start with its own FROM; otherwise " FROM educatrice t" is used.
			// Example: with no rowLoader the text is the default column list followed by " FROM
			// educatrice t".
			string sql = (str.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT") + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + EducatriceRow.TableName : rowLoader.Sql));
			// The command is created with dispatcher synchronization off, and the finished list is
			// posted to the UI dispatcher explicitly at the end of the result callback.
			new WebCommand()
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            }.ExecuteReader((Action<WebResult<WebReader>>)(result =>
			{
				// Locals reused for each row read.
				EducatriceRow educatriceRow;
				Action<WebReader, EducatriceRow> action;
				EducatriceRow row;
				EducatriceRow.EducatriceRecord record;

				List<EducatriceRow> list = new List<EducatriceRow>();

				// The reader is disposed when the loop ends, before the list is handed on, so
				// Selector can use it only during its own call.
				using (WebReader sqlReader = result.ReadResult())
				{
					// Selector, when given, runs once per row after the 44 standard fields are
					// filled, while the reader is still on that row.
					action = rowLoader == null ? null : rowLoader.Selector;

					while (sqlReader.Read())
					{
						educatriceRow = new EducatriceRow();
						// Loaded rows are marked Inserted, meaning already stored, so SaveAsync
						// issues an UPDATE for them rather than an INSERT.
						educatriceRow.RowState = RowState.Inserted;

						row = educatriceRow;
						// Each record starts with every nullable field null and Id 0 before the
						// columns are copied in.
						record = default(EducatriceRow.EducatriceRecord);

						// Each nullable column maps a database NULL to a null value; the ints,
						// dates, the decimal and the boolean use typed getters that must match the
						// column types.
						record.BcId = !sqlReader.IsDbNull(0) ? (int?)sqlReader.GetInt32(0) : new int?();
						record.DateDepart = !sqlReader.IsDbNull(1) ? (new DateTime?(sqlReader.GetDateTime(1))) : new DateTime?();
						record.DateReembauche = !sqlReader.IsDbNull(2) ? (new DateTime?(sqlReader.GetDateTime(2))) : new DateTime?();
						record.DernierChangementEchelon = !sqlReader.IsDbNull(3) ? (new DateTime?(sqlReader.GetDateTime(3))) : new DateTime?();
						record.Dimanche = !sqlReader.IsDbNull(4) ? (int?)sqlReader.GetInt32(4) : new int?();
						record.DimancheDebut = !sqlReader.IsDbNull(5) ? (new DateTime?(sqlReader.GetDateTime(5))) : new DateTime?();
						record.DimancheFin = !sqlReader.IsDbNull(6) ? (new DateTime?(sqlReader.GetDateTime(6))) : new DateTime?();
						// Echelon, NoteDispo and PersonneId are the string columns; a NULL stays
						// null rather than becoming an empty string.
						record.Echelon = sqlReader.IsDbNull(7) ? null : sqlReader.GetString(7);
						record.HoraireDebut = !sqlReader.IsDbNull(8) ? (new DateTime?(sqlReader.GetDateTime(8))) : new DateTime?();
						record.HoraireFin = !sqlReader.IsDbNull(9) ? (new DateTime?(sqlReader.GetDateTime(9))) : new DateTime?();
						// Id is read without a NULL check, so the id column must not be NULL in
						// the result.
						record.Id = sqlReader.GetInt32(10);
						record.Jeudi = !sqlReader.IsDbNull(11) ? (int?)sqlReader.GetInt32(11) : new int?();
						record.JeudiDebut = !sqlReader.IsDbNull(12) ? (new DateTime?(sqlReader.GetDateTime(12))) : new DateTime?();
						record.JeudiFin = !sqlReader.IsDbNull(13) ? (new DateTime?(sqlReader.GetDateTime(13))) : new DateTime?();
						record.ListeRappel = !sqlReader.IsDbNull(14) ? (int?)sqlReader.GetInt32(14) : new int?();
						record.Lundi = !sqlReader.IsDbNull(15) ? (int?)sqlReader.GetInt32(15) : new int?();
						record.LundiDebut = !sqlReader.IsDbNull(16) ? (new DateTime?(sqlReader.GetDateTime(16))) : new DateTime?();
						record.LundiFin = !sqlReader.IsDbNull(17) ? (new DateTime?(sqlReader.GetDateTime(17))) : new DateTime?();
						record.Mapaq = !sqlReader.IsDbNull(18) ? (int?)sqlReader.GetInt32(18) : new int?();
						record.Mardi = !sqlReader.IsDbNull(19) ? (int?)sqlReader.GetInt32(19) : new int?();
						record.MardiDebut = !sqlReader.IsDbNull(20) ? (new DateTime?(sqlReader.GetDateTime(20))) : new DateTime?();
						record.MardiFin = !sqlReader.IsDbNull(21) ? (new DateTime?(sqlReader.GetDateTime(21))) : new DateTime?();
						record.Mercredi = !sqlReader.IsDbNull(22) ? (int?)sqlReader.GetInt32(22) : new int?();
						record.MercrediDebut = !sqlReader.IsDbNull(23) ? (new DateTime?(sqlReader.GetDateTime(23))) : new DateTime?();
						record.MercrediFin = !sqlReader.IsDbNull(24) ? (new DateTime?(sqlReader.GetDateTime(24))) : new DateTime?();
						record.NoteDispo = sqlReader.IsDbNull(25) ? null : sqlReader.GetString(25);
						record.OrdreHoraire = !sqlReader.IsDbNull(26) ? (int?)sqlReader.GetInt32(26) : new int?();
						record.PersonneId = sqlReader.IsDbNull(27) ? null : sqlReader.GetString(27);
						record.ProbationComplete = !sqlReader.IsDbNull(28) ? (new bool?(sqlReader.GetBoolean(28))) : new bool?();
						record.Qualifie = !sqlReader.IsDbNull(29) ? (int?)sqlReader.GetInt32(29) : new int?();
						record.RaisonDepart = !sqlReader.IsDbNull(30) ? (int?)sqlReader.GetInt32(30) : new int?();
						record.RepasDebut = !sqlReader.IsDbNull(31) ? (new DateTime?(sqlReader.GetDateTime(31))) : new DateTime?();
						record.RepasFin = !sqlReader.IsDbNull(32) ? (new DateTime?(sqlReader.GetDateTime(32))) : new DateTime?();
						record.Samedi = !sqlReader.IsDbNull(33) ? (int?)sqlReader.GetInt32(33) : new int?();
						record.SamediDebut = !sqlReader.IsDbNull(34) ? (new DateTime?(sqlReader.GetDateTime(34))) : new DateTime?();
						record.SamediFin = !sqlReader.IsDbNull(35) ? (new DateTime?(sqlReader.GetDateTime(35))) : new DateTime?();
						record.StatutEmploi = !sqlReader.IsDbNull(36) ? (int?)sqlReader.GetInt32(36) : new int?();
						record.TauxHoraire = !sqlReader.IsDbNull(37) ? (new decimal?(sqlReader.GetDecimal(37))) : new decimal?();
						record.Urgence = !sqlReader.IsDbNull(38) ? (int?)sqlReader.GetInt32(38) : new int?();
						record.UrgenceSeulement = !sqlReader.IsDbNull(39) ? (int?)sqlReader.GetInt32(39) : new int?();
						record.Vendredi = !sqlReader.IsDbNull(40) ? (int?)sqlReader.GetInt32(40) : new int?();
						record.VendrediDebut = !sqlReader.IsDbNull(41) ? (new DateTime?(sqlReader.GetDateTime(41))) : new DateTime?();
						record.VendrediFin = !sqlReader.IsDbNull(42) ? (new DateTime?(sqlReader.GetDateTime(42))) : new DateTime?();
						record.Voiture = !sqlReader.IsDbNull(43) ? (int?)sqlReader.GetInt32(43) : new int?();

						// The record is assigned to _current directly rather than through the
						// setters, so loading causes no dirty flag, notification or
						// DispoFieldChanged call.
						row._current = record;
						educatriceRow = row;
						if (action != null)
							action(sqlReader, educatriceRow);
						// Validation runs after Selector so that any values it set are checked
						// too.
						educatriceRow.Validate();
						// Cleared after Selector and validation so that setter calls made by
						// Selector do not leave a freshly loaded row dirty.
						educatriceRow.IsDirty = false;
						// Snapshot of the loaded values. Struct assignment copies all 44 fields,
						// so later setter changes to _current do not affect it.
						educatriceRow._original = educatriceRow._current;
						list.Add(educatriceRow);
					}
				}

				// Hands over the finished list on the UI dispatcher; if ReadResult threw earlier,
				// this line is not reached and callback is never called.
				Deployment.Current.Dispatcher.BeginInvoke((Action)(() => callback(list)));
			}));
		}

		/// <summary>
		/// Persists the row. Nothing is sent when the row is not dirty or is Deleted; a Detached
		/// row is inserted and receives its new id; a row in any other state is updated. callback
		/// may be null, and it is not called when a call is dropped or the server call fails.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			// A pending save or delete makes this call return without calling back.
			if (this.IsProcessing)
				return;
			// A clean row calls back at once with no server round trip.
			if (!this.IsDirty)
			{
				if (callback == null)
					return;
				callback();
			}
			else if (this.RowState == RowState.Deleted)
			{
				// Deleted rows are not written back, even when dirty; the caller is only called
				// back.
				if (callback == null)
					return;
				callback();
			}
			else
			{
				// Set before the command is built, so a second SaveAsync or DeleteAsync arriving
				// during the round trip is dropped.
				this.IsProcessing = true;
				WebCommand webCommand = new WebCommand();
				object[] objArray;
				// Detached means not yet stored, which leads to an INSERT. Every other state that
				// reaches this point, including the Inserted state set by LoadAsync, takes the
				// UPDATE branch.
				if (this.RowState == RowState.Detached)
				{
					WebCommand insertCommand = webCommand;
					// 91 parts: "INSERT INTO ", the table, the column list, 44 values separated by
					// 43 commas, and the closing text (3 + 44 + 43 + 1). Values follow the same
					// order as the column list, which follows SelectClause.
					objArray = new object[91];
					objArray[0] = "INSERT INTO ";
					objArray[1] = EducatriceRow.RealTableName;
					// The id column is listed too, so the current Id value, 0 on a new row unless
					// set, is sent with the insert.
					objArray[2] = " (`bc_id`,`date_depart`,`date_reembauche`,`dernier_changement_echelon`,`dimanche`,`dimanche_debut`,`dimanche_fin`,`echelon`,`horaire_debut`,`horaire_fin`,`id`,`jeudi`,`jeudi_debut`,`jeudi_fin`,`liste_rappel`,`lundi`,`lundi_debut`,`lundi_fin`,`mapaq`,`mardi`,`mardi_debut`,`mardi_fin`,`mercredi`,`mercredi_debut`,`mercredi_fin`,`note_dispo`,`ordre_horaire`,`personne_id`,`probation_complete`,`qualifie`,`raison_depart`,`repas_debut`,`repas_fin`,`samedi`,`samedi_debut`,`samedi_fin`,`statut_emploi`,`taux_horaire`,`urgence`,`urgence_seulement`,`vendredi`,`vendredi_debut`,`vendredi_fin`,`voiture`) VALUES (";
					// ToSql renders each value as SQL text; the three string fields use the
					// overload without a type argument.
					objArray[3] = this._current.BcId.ToSql<int?>();
					objArray[4] = ",";
					objArray[5] = this._current.DateDepart.ToSql<DateTime?>();
					objArray[6] = ",";
					objArray[7] = this._current.DateReembauche.ToSql<DateTime?>();
					objArray[8] = ",";
					objArray[9] = this._current.DernierChangementEchelon.ToSql<DateTime?>();
					objArray[10] = ",";
					objArray[11] = this._current.Dimanche.ToSql<int?>();
					objArray[12] = ",";
					objArray[13] = this._current.DimancheDebut.ToSql<DateTime?>();
					objArray[14] = ",";
					objArray[15] = this._current.DimancheFin.ToSql<DateTime?>();
					objArray[16] = ",";
					objArray[17] = this._current.Echelon.ToSql();
					objArray[18] = ",";
					objArray[19] = this._current.HoraireDebut.ToSql<DateTime?>();
					objArray[20] = ",";
					objArray[21] = this._current.HoraireFin.ToSql<DateTime?>();
					objArray[22] = ",";
					objArray[23] = this._current.Id.ToSql<int>();
					objArray[24] = ",";
					objArray[25] = this._current.Jeudi.ToSql<int?>();
					objArray[26] = ",";
					objArray[27] = this._current.JeudiDebut.ToSql<DateTime?>();
					objArray[28] = ",";
					objArray[29] = this._current.JeudiFin.ToSql<DateTime?>();
					objArray[30] = ",";
					objArray[31] = this._current.ListeRappel.ToSql<int?>();
					objArray[32] = ",";
					objArray[33] = this._current.Lundi.ToSql<int?>();
					objArray[34] = ",";
					objArray[35] = this._current.LundiDebut.ToSql<DateTime?>();
					objArray[36] = ",";
					objArray[37] = this._current.LundiFin.ToSql<DateTime?>();
					objArray[38] = ",";
					objArray[39] = this._current.Mapaq.ToSql<int?>();
					objArray[40] = ",";
					objArray[41] = this._current.Mardi.ToSql<int?>();
					objArray[42] = ",";
					objArray[43] = this._current.MardiDebut.ToSql<DateTime?>();
					objArray[44] = ",";
					objArray[45] = this._current.MardiFin.ToSql<DateTime?>();
					objArray[46] = ",";
					objArray[47] = this._current.Mercredi.ToSql<int?>();
					objArray[48] = ",";
					objArray[49] = this._current.MercrediDebut.ToSql<DateTime?>();
					objArray[50] = ",";
					objArray[51] = this._current.MercrediFin.ToSql<DateTime?>();
					objArray[52] = ",";
					objArray[53] = this._current.NoteDispo.ToSql();
					objArray[54] = ",";
					objArray[55] = this._current.OrdreHoraire.ToSql<int?>();
					objArray[56] = ",";
					objArray[57] = this._current.PersonneId.ToSql();
					objArray[58] = ",";
					objArray[59] = this._current.ProbationComplete.ToSql<bool?>();
					objArray[60] = ",";
					objArray[61] = this._current.Qualifie.ToSql<int?>();
					objArray[62] = ",";
					objArray[63] = this._current.RaisonDepart.ToSql<int?>();
					objArray[64] = ",";
					objArray[65] = this._current.RepasDebut.ToSql<DateTime?>();
					objArray[66] = ",";
					objArray[67] = this._current.RepasFin.ToSql<DateTime?>();
					objArray[68] = ",";
					objArray[69] = this._current.Samedi.ToSql<int?>();
					objArray[70] = ",";
					objArray[71] = this._current.SamediDebut.ToSql<DateTime?>();
					objArray[72] = ",";
					objArray[73] = this._current.SamediFin.ToSql<DateTime?>();
					objArray[74] = ",";
					objArray[75] = this._current.StatutEmploi.ToSql<int?>();
					objArray[76] = ",";
					objArray[77] = this._current.TauxHoraire.ToSql<decimal?>();
					objArray[78] = ",";
					objArray[79] = this._current.Urgence.ToSql<int?>();
					objArray[80] = ",";
					objArray[81] = this._current.UrgenceSeulement.ToSql<int?>();
					objArray[82] = ",";
					objArray[83] = this._current.Vendredi.ToSql<int?>();
					objArray[84] = ",";
					objArray[85] = this._current.VendrediDebut.ToSql<DateTime?>();
					objArray[86] = ",";
					objArray[87] = this._current.VendrediFin.ToSql<DateTime?>();
					objArray[88] = ",";
					objArray[89] = this._current.Voiture.ToSql<int?>();
					// The second statement returns the id generated by the insert, which
					// ExecuteScalar delivers below.
					objArray[90] = ");SELECT LAST_INSERT_ID();";
					string str = string.Concat(objArray);
					insertCommand.CommandText = str;
					WebCommand scalarCommand = webCommand;
					scalarCommand.ExecuteScalar((Action<WebResult<object>>)(result =>
					{
						// The new id goes through the Id setter, which marks the row dirty and
						// notifies; IsDirty is reset a few lines later. On a read or conversion
						// failure IsProcessing is cleared and the exception propagates, leaving
						// the row Detached.
						try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
						// Taken after Id is set, so the snapshot holds the server's id and a later
						// UPDATE matches the inserted row.
						_original = _current;
						// From now on SaveAsync updates this row instead of inserting it again.
						this.RowState = RowState.Inserted;
						this.IsProcessing = false;
						this.IsDirty = false;
						if (callback == null)
							return;
						callback();
					}));
				}
				else
				{
					WebCommand updateCommand = webCommand;
					// 92 parts: "UPDATE ", the table, 44 pairs of column label and value (the
					// first label starting with " SET "), then the WHERE text and the original id
					// (2 + 88 + 2).
					objArray = new object[92];
					objArray[0] = "UPDATE ";
					objArray[1] = EducatriceRow.RealTableName;
					objArray[2] = " SET `bc_id`=";
					objArray[3] = this._current.BcId.ToSql<int?>();
					objArray[4] = ",`date_depart`=";
					objArray[5] = this._current.DateDepart.ToSql<DateTime?>();
					objArray[6] = ",`date_reembauche`=";
					objArray[7] = this._current.DateReembauche.ToSql<DateTime?>();
					objArray[8] = ",`dernier_changement_echelon`=";
					objArray[9] = this._current.DernierChangementEchelon.ToSql<DateTime?>();
					objArray[10] = ",`dimanche`=";
					objArray[11] = this._current.Dimanche.ToSql<int?>();
					objArray[12] = ",`dimanche_debut`=";
					objArray[13] = this._current.DimancheDebut.ToSql<DateTime?>();
					objArray[14] = ",`dimanche_fin`=";
					objArray[15] = this._current.DimancheFin.ToSql<DateTime?>();
					objArray[16] = ",`echelon`=";
					objArray[17] = this._current.Echelon.ToSql();
					objArray[18] = ",`horaire_debut`=";
					objArray[19] = this._current.HoraireDebut.ToSql<DateTime?>();
					objArray[20] = ",`horaire_fin`=";
					objArray[21] = this._current.HoraireFin.ToSql<DateTime?>();
					// Id is written like any other column, so a changed Id moves the stored row to
					// the new key. Example: a row loaded with Id 7 whose Id is then set to 9
					// produces a statement that sets `id` to 9 and matches `id` 7.
					objArray[22] = ",`id`=";
					objArray[23] = this._current.Id.ToSql<int>();
					objArray[24] = ",`jeudi`=";
					objArray[25] = this._current.Jeudi.ToSql<int?>();
					objArray[26] = ",`jeudi_debut`=";
					objArray[27] = this._current.JeudiDebut.ToSql<DateTime?>();
					objArray[28] = ",`jeudi_fin`=";
					objArray[29] = this._current.JeudiFin.ToSql<DateTime?>();
					objArray[30] = ",`liste_rappel`=";
					objArray[31] = this._current.ListeRappel.ToSql<int?>();
					objArray[32] = ",`lundi`=";
					objArray[33] = this._current.Lundi.ToSql<int?>();
					objArray[34] = ",`lundi_debut`=";
					objArray[35] = this._current.LundiDebut.ToSql<DateTime?>();
					objArray[36] = ",`lundi_fin`=";
					objArray[37] = this._current.LundiFin.ToSql<DateTime?>();
					objArray[38] = ",`mapaq`=";
					objArray[39] = this._current.Mapaq.ToSql<int?>();
					objArray[40] = ",`mardi`=";
					objArray[41] = this._current.Mardi.ToSql<int?>();
					objArray[42] = ",`mardi_debut`=";
					objArray[43] = this._current.MardiDebut.ToSql<DateTime?>();
					objArray[44] = ",`mardi_fin`=";
					objArray[45] = this._current.MardiFin.ToSql<DateTime?>();
					objArray[46] = ",`mercredi`=";
					objArray[47] = this._current.Mercredi.ToSql<int?>();
					objArray[48] = ",`mercredi_debut`=";
					objArray[49] = this._current.MercrediDebut.ToSql<DateTime?>();
					objArray[50] = ",`mercredi_fin`=";
					objArray[51] = this._current.MercrediFin.ToSql<DateTime?>();
					objArray[52] = ",`note_dispo`=";
					objArray[53] = this._current.NoteDispo.ToSql();
					objArray[54] = ",`ordre_horaire`=";
					objArray[55] = this._current.OrdreHoraire.ToSql<int?>();
					objArray[56] = ",`personne_id`=";
					objArray[57] = this._current.PersonneId.ToSql();
					objArray[58] = ",`probation_complete`=";
					objArray[59] = this._current.ProbationComplete.ToSql<bool?>();
					objArray[60] = ",`qualifie`=";
					objArray[61] = this._current.Qualifie.ToSql<int?>();
					objArray[62] = ",`raison_depart`=";
					objArray[63] = this._current.RaisonDepart.ToSql<int?>();
					objArray[64] = ",`repas_debut`=";
					objArray[65] = this._current.RepasDebut.ToSql<DateTime?>();
					objArray[66] = ",`repas_fin`=";
					objArray[67] = this._current.RepasFin.ToSql<DateTime?>();
					objArray[68] = ",`samedi`=";
					objArray[69] = this._current.Samedi.ToSql<int?>();
					objArray[70] = ",`samedi_debut`=";
					objArray[71] = this._current.SamediDebut.ToSql<DateTime?>();
					objArray[72] = ",`samedi_fin`=";
					objArray[73] = this._current.SamediFin.ToSql<DateTime?>();
					objArray[74] = ",`statut_emploi`=";
					objArray[75] = this._current.StatutEmploi.ToSql<int?>();
					objArray[76] = ",`taux_horaire`=";
					objArray[77] = this._current.TauxHoraire.ToSql<decimal?>();
					objArray[78] = ",`urgence`=";
					objArray[79] = this._current.Urgence.ToSql<int?>();
					objArray[80] = ",`urgence_seulement`=";
					objArray[81] = this._current.UrgenceSeulement.ToSql<int?>();
					objArray[82] = ",`vendredi`=";
					objArray[83] = this._current.Vendredi.ToSql<int?>();
					objArray[84] = ",`vendredi_debut`=";
					objArray[85] = this._current.VendrediDebut.ToSql<DateTime?>();
					objArray[86] = ",`vendredi_fin`=";
					objArray[87] = this._current.VendrediFin.ToSql<DateTime?>();
					objArray[88] = ",`voiture`=";
					objArray[89] = this._current.Voiture.ToSql<int?>();
					objArray[90] = " WHERE `id` = ";
					// The WHERE uses the last loaded or saved Id, not the current one.
					objArray[91] = this._original.Id.ToSql<int>();
					string str = string.Concat(objArray);
					updateCommand.CommandText = str;
					// Copies the record as sent, so the reply records these values as original
					// even if setters change _current before the reply arrives.
					var saved = _current;
					webCommand.ExecuteNonQuery((Action<WebResult<int>>)(result =>
					{
						// On failure IsProcessing is cleared and the exception propagates;
						// _original, IsDirty and the callback are left untouched.
						try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
						_original = saved;
						// Sets the stored state explicitly, whatever state other than Detached or
						// Deleted the row had before.
						this.RowState = RowState.Inserted;
						this.IsProcessing = false;
						this.IsDirty = false;
						if (callback == null)
							return;
						callback();
					}));
				}
			}
		}

		/// <summary>
		/// Runs the base checks, then adds a length error for each string field over its limit:
		/// Echelon over 20 characters, NoteDispo over 500, PersonneId over 255. Null strings pass.
		/// The string setters apply the same limits on each change.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (this.Echelon != null && this.Echelon.Length > 20)
				this.AddError("Echelon", string.Format(ErrorResources.ContentToLong, 20));
			if (this.NoteDispo != null && this.NoteDispo.Length > 500)
				this.AddError("NoteDispo", string.Format(ErrorResources.ContentToLong, 500));
			// byte.MaxValue gives the limit of 255; for example, a PersonneId of 256 characters
			// gets the error and one of 255 does not.
			if (this.PersonneId != null && this.PersonneId.Length > (int)byte.MaxValue)
				this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, byte.MaxValue));
		}

		/// <summary>
		/// As on every property below, the attribute keeps this one out of automatically generated
		/// fields and columns. Getters read _current; setters return early on an equal value, and
		/// otherwise write _current, set IsDirty, clear this property's errors and notify.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get
			{
				return this._current.BcId;
			}
			set
			{
				int? bcId = this._current.BcId;
				int? nullable = value;
				// Equal only when both are null or both hold the same number. Example: null versus
				// 0 gives equal defaults of 0 but different HasValue, so the change goes through.
				if (bcId.GetValueOrDefault() == nullable.GetValueOrDefault() && bcId.HasValue == nullable.HasValue)
					return;
				this._current.BcId = value;
				this.IsDirty = true;
				this.ClearErrors("BcId");
				this.OnNotify("BcId");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateDepart
		{
			get
			{
				return this._current.DateDepart;
			}
			set
			{
				DateTime? dateDepart = this._current.DateDepart;
				DateTime? nullable = value;
				// Dates compare HasValue first and then the values. DateTime equality compares
				// ticks only, so two values that differ only in Kind count as equal and no change
				// is recorded.
				if (dateDepart.HasValue == nullable.HasValue && (!dateDepart.HasValue || dateDepart.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.DateDepart = value;
				this.IsDirty = true;
				this.ClearErrors("DateDepart");
				this.OnNotify("DateDepart");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DateReembauche
		{
			get
			{
				return this._current.DateReembauche;
			}
			set
			{
				DateTime? dateReembauche = this._current.DateReembauche;
				DateTime? nullable = value;
				if (dateReembauche.HasValue == nullable.HasValue && (!dateReembauche.HasValue || dateReembauche.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.DateReembauche = value;
				this.IsDirty = true;
				this.ClearErrors("DateReembauche");
				this.OnNotify("DateReembauche");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DernierChangementEchelon
		{
			get
			{
				return this._current.DernierChangementEchelon;
			}
			set
			{
				DateTime? changementEchelon = this._current.DernierChangementEchelon;
				DateTime? nullable = value;
				if (changementEchelon.HasValue == nullable.HasValue && (!changementEchelon.HasValue || changementEchelon.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.DernierChangementEchelon = value;
				this.IsDirty = true;
				this.ClearErrors("DernierChangementEchelon");
				this.OnNotify("DernierChangementEchelon");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Dimanche
		{
			get
			{
				return this._current.Dimanche;
			}
			set
			{
				int? dimanche = this._current.Dimanche;
				int? nullable = value;
				if (dimanche.GetValueOrDefault() == nullable.GetValueOrDefault() && dimanche.HasValue == nullable.HasValue)
					return;
				// The old value is kept for OnDimancheChanged, which runs before this property's
				// own error clearing and notification.
				int? nullable1 = this._current.Dimanche;
				this._current.Dimanche = value;
				this.IsDirty = true;
				// For a null or 0 value this clears DimancheDebut and DimancheFin through their
				// setters, so those two fields notify before Dimanche does.
				this.OnDimancheChanged(nullable1, value);
				this.ClearErrors("Dimanche");
				this.OnNotify("Dimanche");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DimancheDebut
		{
			get
			{
				return this._current.DimancheDebut;
			}
			set
			{
				DateTime? dimancheDebut = this._current.DimancheDebut;
				DateTime? nullable = value;
				if (dimancheDebut.HasValue == nullable.HasValue && (!dimancheDebut.HasValue || dimancheDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.DimancheDebut;
				this._current.DimancheDebut = value;
				this.IsDirty = true;
				// Raises DispoFieldChanged through the hook; no other field is touched.
				this.OnDimancheDebutChanged(nullable1, value);
				this.ClearErrors("DimancheDebut");
				this.OnNotify("DimancheDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DimancheFin
		{
			get
			{
				return this._current.DimancheFin;
			}
			set
			{
				DateTime? dimancheFin = this._current.DimancheFin;
				DateTime? nullable = value;
				if (dimancheFin.HasValue == nullable.HasValue && (!dimancheFin.HasValue || dimancheFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.DimancheFin;
				this._current.DimancheFin = value;
				this.IsDirty = true;
				this.OnDimancheFinChanged(nullable1, value);
				this.ClearErrors("DimancheFin");
				this.OnNotify("DimancheFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Echelon
		{
			get
			{
				return this._current.Echelon;
			}
			set
			{
				// Both tests treat null and empty text as the same value, so replacing null with
				// "" or "" with null changes nothing and leaves the row clean.
				if ((this._current.Echelon ?? "") == (value ?? "") || (this._current.Echelon == "" ? (string)null : this._current.Echelon) == (value == "" ? (string)null : value))
					return;
				string echelon = this._current.Echelon;
				this._current.Echelon = value;
				this.IsDirty = true;
				this.ClearErrors("Echelon");
				// Unlike the non-string setters, which only clear errors, this setter rechecks the
				// length rule from Validate: more than 20 characters adds the error right after
				// clearing.
				if (this.Echelon != null && this.Echelon.Length > 20)
					this.AddError("Echelon", string.Format(ErrorResources.ContentToLong, 20));
				this.OnNotify("Echelon");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? HoraireDebut
		{
			get
			{
				return this._current.HoraireDebut;
			}
			set
			{
				DateTime? horaireDebut = this._current.HoraireDebut;
				DateTime? nullable = value;
				if (horaireDebut.HasValue == nullable.HasValue && (!horaireDebut.HasValue || horaireDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.HoraireDebut = value;
				this.IsDirty = true;
				this.ClearErrors("HoraireDebut");
				this.OnNotify("HoraireDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? HoraireFin
		{
			get
			{
				return this._current.HoraireFin;
			}
			set
			{
				DateTime? horaireFin = this._current.HoraireFin;
				DateTime? nullable = value;
				if (horaireFin.HasValue == nullable.HasValue && (!horaireFin.HasValue || horaireFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.HoraireFin = value;
				this.IsDirty = true;
				this.ClearErrors("HoraireFin");
				this.OnNotify("HoraireFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return this._current.Id;
			}
			set
			{
				// The key has no null state, so a plain comparison decides.
				if (this._current.Id == value)
					return;
				int id = this._current.Id;
				this._current.Id = value;
				// Setting Id marks the row dirty, which is why the insert path of SaveAsync resets
				// IsDirty after assigning the new id.
				this.IsDirty = true;
				this.ClearErrors("Id");
				this.OnNotify("Id");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Jeudi
		{
			get
			{
				return this._current.Jeudi;
			}
			set
			{
				int? jeudi = this._current.Jeudi;
				int? nullable = value;
				if (jeudi.GetValueOrDefault() == nullable.GetValueOrDefault() && jeudi.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.Jeudi;
				this._current.Jeudi = value;
				this.IsDirty = true;
				// Raises DispoFieldChanged and, for null or 0, clears JeudiDebut and JeudiFin
				// before Jeudi itself notifies.
				this.OnJeudiChanged(nullable1, value);
				this.ClearErrors("Jeudi");
				this.OnNotify("Jeudi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? JeudiDebut
		{
			get
			{
				return this._current.JeudiDebut;
			}
			set
			{
				DateTime? jeudiDebut = this._current.JeudiDebut;
				DateTime? nullable = value;
				if (jeudiDebut.HasValue == nullable.HasValue && (!jeudiDebut.HasValue || jeudiDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.JeudiDebut;
				this._current.JeudiDebut = value;
				this.IsDirty = true;
				this.OnJeudiDebutChanged(nullable1, value);
				this.ClearErrors("JeudiDebut");
				this.OnNotify("JeudiDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? JeudiFin
		{
			get
			{
				return this._current.JeudiFin;
			}
			set
			{
				DateTime? jeudiFin = this._current.JeudiFin;
				DateTime? nullable = value;
				if (jeudiFin.HasValue == nullable.HasValue && (!jeudiFin.HasValue || jeudiFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.JeudiFin;
				this._current.JeudiFin = value;
				this.IsDirty = true;
				this.OnJeudiFinChanged(nullable1, value);
				this.ClearErrors("JeudiFin");
				this.OnNotify("JeudiFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? ListeRappel
		{
			get
			{
				return this._current.ListeRappel;
			}
			set
			{
				int? listeRappel = this._current.ListeRappel;
				int? nullable = value;
				if (listeRappel.GetValueOrDefault() == nullable.GetValueOrDefault() && listeRappel.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.ListeRappel;
				this._current.ListeRappel = value;
				this.IsDirty = true;
				// ListeRappel raises DispoFieldChanged like the day fields but clears no times.
				this.OnListeRappelChanged(nullable1, value);
				this.ClearErrors("ListeRappel");
				this.OnNotify("ListeRappel");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Lundi
		{
			get
			{
				return this._current.Lundi;
			}
			set
			{
				int? lundi = this._current.Lundi;
				int? nullable = value;
				if (lundi.GetValueOrDefault() == nullable.GetValueOrDefault() && lundi.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.Lundi;
				this._current.Lundi = value;
				this.IsDirty = true;
				// Same order as the other day fields: the hook, and any clearing of LundiDebut and
				// LundiFin, run before this field's error clearing and notification.
				this.OnLundiChanged(nullable1, value);
				this.ClearErrors("Lundi");
				this.OnNotify("Lundi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? LundiDebut
		{
			get
			{
				return this._current.LundiDebut;
			}
			set
			{
				DateTime? lundiDebut = this._current.LundiDebut;
				DateTime? nullable = value;
				if (lundiDebut.HasValue == nullable.HasValue && (!lundiDebut.HasValue || lundiDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.LundiDebut;
				this._current.LundiDebut = value;
				this.IsDirty = true;
				this.OnLundiDebutChanged(nullable1, value);
				this.ClearErrors("LundiDebut");
				this.OnNotify("LundiDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? LundiFin
		{
			get
			{
				return this._current.LundiFin;
			}
			set
			{
				DateTime? lundiFin = this._current.LundiFin;
				DateTime? nullable = value;
				if (lundiFin.HasValue == nullable.HasValue && (!lundiFin.HasValue || lundiFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.LundiFin;
				this._current.LundiFin = value;
				this.IsDirty = true;
				this.OnLundiFinChanged(nullable1, value);
				this.ClearErrors("LundiFin");
				this.OnNotify("LundiFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Mapaq
		{
			get
			{
				return this._current.Mapaq;
			}
			set
			{
				int? mapaq = this._current.Mapaq;
				int? nullable = value;
				if (mapaq.GetValueOrDefault() == nullable.GetValueOrDefault() && mapaq.HasValue == nullable.HasValue)
					return;
				// This field has no change hook, so DispoFieldChanged is not raised for it.
				this._current.Mapaq = value;
				this.IsDirty = true;
				this.ClearErrors("Mapaq");
				this.OnNotify("Mapaq");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Mardi
		{
			get
			{
				return this._current.Mardi;
			}
			set
			{
				int? mardi = this._current.Mardi;
				int? nullable = value;
				if (mardi.GetValueOrDefault() == nullable.GetValueOrDefault() && mardi.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.Mardi;
				this._current.Mardi = value;
				this.IsDirty = true;
				// Raises DispoFieldChanged and, for null or 0, clears MardiDebut and MardiFin.
				this.OnMardiChanged(nullable1, value);
				this.ClearErrors("Mardi");
				this.OnNotify("Mardi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? MardiDebut
		{
			get
			{
				return this._current.MardiDebut;
			}
			set
			{
				DateTime? mardiDebut = this._current.MardiDebut;
				DateTime? nullable = value;
				if (mardiDebut.HasValue == nullable.HasValue && (!mardiDebut.HasValue || mardiDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.MardiDebut;
				this._current.MardiDebut = value;
				this.IsDirty = true;
				this.OnMardiDebutChanged(nullable1, value);
				this.ClearErrors("MardiDebut");
				this.OnNotify("MardiDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? MardiFin
		{
			get
			{
				return this._current.MardiFin;
			}
			set
			{
				DateTime? mardiFin = this._current.MardiFin;
				DateTime? nullable = value;
				if (mardiFin.HasValue == nullable.HasValue && (!mardiFin.HasValue || mardiFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.MardiFin;
				this._current.MardiFin = value;
				this.IsDirty = true;
				this.OnMardiFinChanged(nullable1, value);
				this.ClearErrors("MardiFin");
				this.OnNotify("MardiFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Mercredi
		{
			get
			{
				return this._current.Mercredi;
			}
			set
			{
				int? mercredi = this._current.Mercredi;
				int? nullable = value;
				if (mercredi.GetValueOrDefault() == nullable.GetValueOrDefault() && mercredi.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.Mercredi;
				this._current.Mercredi = value;
				this.IsDirty = true;
				// Raises DispoFieldChanged and, for null or 0, clears MercrediDebut and
				// MercrediFin.
				this.OnMercrediChanged(nullable1, value);
				this.ClearErrors("Mercredi");
				this.OnNotify("Mercredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? MercrediDebut
		{
			get
			{
				return this._current.MercrediDebut;
			}
			set
			{
				DateTime? mercrediDebut = this._current.MercrediDebut;
				DateTime? nullable = value;
				if (mercrediDebut.HasValue == nullable.HasValue && (!mercrediDebut.HasValue || mercrediDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.MercrediDebut;
				this._current.MercrediDebut = value;
				this.IsDirty = true;
				this.OnMercrediDebutChanged(nullable1, value);
				this.ClearErrors("MercrediDebut");
				this.OnNotify("MercrediDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? MercrediFin
		{
			get
			{
				return this._current.MercrediFin;
			}
			set
			{
				DateTime? mercrediFin = this._current.MercrediFin;
				DateTime? nullable = value;
				if (mercrediFin.HasValue == nullable.HasValue && (!mercrediFin.HasValue || mercrediFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.MercrediFin;
				this._current.MercrediFin = value;
				this.IsDirty = true;
				this.OnMercrediFinChanged(nullable1, value);
				this.ClearErrors("MercrediFin");
				this.OnNotify("MercrediFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public string NoteDispo
		{
			get
			{
				return this._current.NoteDispo;
			}
			set
			{
				if ((this._current.NoteDispo ?? "") == (value ?? "") || (this._current.NoteDispo == "" ? (string)null : this._current.NoteDispo) == (value == "" ? (string)null : value))
					return;
				string noteDispo = this._current.NoteDispo;
				this._current.NoteDispo = value;
				this.IsDirty = true;
				this.ClearErrors("NoteDispo");
				// Same rule as Validate: more than 500 characters adds the error.
				if (this.NoteDispo != null && this.NoteDispo.Length > 500)
					this.AddError("NoteDispo", string.Format(ErrorResources.ContentToLong, 500));
				this.OnNotify("NoteDispo");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? OrdreHoraire
		{
			get
			{
				return this._current.OrdreHoraire;
			}
			set
			{
				int? ordreHoraire = this._current.OrdreHoraire;
				int? nullable = value;
				if (ordreHoraire.GetValueOrDefault() == nullable.GetValueOrDefault() && ordreHoraire.HasValue == nullable.HasValue)
					return;
				// No change hook here either; ordering values changes do not raise
				// DispoFieldChanged.
				this._current.OrdreHoraire = value;
				this.IsDirty = true;
				this.ClearErrors("OrdreHoraire");
				this.OnNotify("OrdreHoraire");
			}
		}

		[Display(AutoGenerateField = false)]
		public string PersonneId
		{
			get
			{
				return this._current.PersonneId;
			}
			set
			{
				if ((this._current.PersonneId ?? "") == (value ?? "") || (this._current.PersonneId == "" ? (string)null : this._current.PersonneId) == (value == "" ? (string)null : value))
					return;
				string personneId = this._current.PersonneId;
				this._current.PersonneId = value;
				this.IsDirty = true;
				this.ClearErrors("PersonneId");
				// Same 255-character limit as in Validate.
				if (this.PersonneId != null && this.PersonneId.Length > (int)byte.MaxValue)
					this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, byte.MaxValue));
				this.OnNotify("PersonneId");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool? ProbationComplete
		{
			get
			{
				return this._current.ProbationComplete;
			}
			set
			{
				bool? probationComplete = this._current.ProbationComplete;
				bool? nullable = value;
				// Three states: null, false and true. null and false share the default false but
				// differ in HasValue, so moving between them counts as a change.
				if (probationComplete.GetValueOrDefault() == nullable.GetValueOrDefault() && probationComplete.HasValue == nullable.HasValue)
					return;
				this._current.ProbationComplete = value;
				this.IsDirty = true;
				this.ClearErrors("ProbationComplete");
				this.OnNotify("ProbationComplete");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Qualifie
		{
			get
			{
				return this._current.Qualifie;
			}
			set
			{
				int? qualifie = this._current.Qualifie;
				int? nullable = value;
				if (qualifie.GetValueOrDefault() == nullable.GetValueOrDefault() && qualifie.HasValue == nullable.HasValue)
					return;
				this._current.Qualifie = value;
				this.IsDirty = true;
				this.ClearErrors("Qualifie");
				this.OnNotify("Qualifie");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? RaisonDepart
		{
			get
			{
				return this._current.RaisonDepart;
			}
			set
			{
				int? raisonDepart = this._current.RaisonDepart;
				int? nullable = value;
				if (raisonDepart.GetValueOrDefault() == nullable.GetValueOrDefault() && raisonDepart.HasValue == nullable.HasValue)
					return;
				this._current.RaisonDepart = value;
				this.IsDirty = true;
				this.ClearErrors("RaisonDepart");
				this.OnNotify("RaisonDepart");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? RepasDebut
		{
			get
			{
				return this._current.RepasDebut;
			}
			set
			{
				DateTime? repasDebut = this._current.RepasDebut;
				DateTime? nullable = value;
				// Unlike the per-day times, the meal times have no change hook, so
				// DispoFieldChanged is not raised for them.
				if (repasDebut.HasValue == nullable.HasValue && (!repasDebut.HasValue || repasDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.RepasDebut = value;
				this.IsDirty = true;
				this.ClearErrors("RepasDebut");
				this.OnNotify("RepasDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? RepasFin
		{
			get
			{
				return this._current.RepasFin;
			}
			set
			{
				DateTime? repasFin = this._current.RepasFin;
				DateTime? nullable = value;
				if (repasFin.HasValue == nullable.HasValue && (!repasFin.HasValue || repasFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				this._current.RepasFin = value;
				this.IsDirty = true;
				this.ClearErrors("RepasFin");
				this.OnNotify("RepasFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Samedi
		{
			get
			{
				return this._current.Samedi;
			}
			set
			{
				int? samedi = this._current.Samedi;
				int? nullable = value;
				if (samedi.GetValueOrDefault() == nullable.GetValueOrDefault() && samedi.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.Samedi;
				this._current.Samedi = value;
				this.IsDirty = true;
				// Raises DispoFieldChanged and, for null or 0, clears SamediDebut and SamediFin.
				this.OnSamediChanged(nullable1, value);
				this.ClearErrors("Samedi");
				this.OnNotify("Samedi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? SamediDebut
		{
			get
			{
				return this._current.SamediDebut;
			}
			set
			{
				DateTime? samediDebut = this._current.SamediDebut;
				DateTime? nullable = value;
				if (samediDebut.HasValue == nullable.HasValue && (!samediDebut.HasValue || samediDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.SamediDebut;
				this._current.SamediDebut = value;
				this.IsDirty = true;
				this.OnSamediDebutChanged(nullable1, value);
				this.ClearErrors("SamediDebut");
				this.OnNotify("SamediDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? SamediFin
		{
			get
			{
				return this._current.SamediFin;
			}
			set
			{
				DateTime? samediFin = this._current.SamediFin;
				DateTime? nullable = value;
				if (samediFin.HasValue == nullable.HasValue && (!samediFin.HasValue || samediFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.SamediFin;
				this._current.SamediFin = value;
				this.IsDirty = true;
				this.OnSamediFinChanged(nullable1, value);
				this.ClearErrors("SamediFin");
				this.OnNotify("SamediFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? StatutEmploi
		{
			get
			{
				return this._current.StatutEmploi;
			}
			set
			{
				int? statutEmploi = this._current.StatutEmploi;
				int? nullable = value;
				if (statutEmploi.GetValueOrDefault() == nullable.GetValueOrDefault() && statutEmploi.HasValue == nullable.HasValue)
					return;
				this._current.StatutEmploi = value;
				this.IsDirty = true;
				this.ClearErrors("StatutEmploi");
				this.OnNotify("StatutEmploi");
			}
		}

		[Display(AutoGenerateField = false)]
		public Decimal? TauxHoraire
		{
			get
			{
				return this._current.TauxHoraire;
			}
			set
			{
				Decimal? tauxHoraire = this._current.TauxHoraire;
				Decimal? nullable = value;
				// Decimal equality is by numeric value, so 12.5 and 12.50 count as equal and no
				// change is recorded.
				if (tauxHoraire.GetValueOrDefault() == nullable.GetValueOrDefault() && tauxHoraire.HasValue == nullable.HasValue)
					return;
				this._current.TauxHoraire = value;
				this.IsDirty = true;
				this.ClearErrors("TauxHoraire");
				this.OnNotify("TauxHoraire");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Urgence
		{
			get
			{
				return this._current.Urgence;
			}
			set
			{
				int? urgence = this._current.Urgence;
				int? nullable = value;
				if (urgence.GetValueOrDefault() == nullable.GetValueOrDefault() && urgence.HasValue == nullable.HasValue)
					return;
				this._current.Urgence = value;
				this.IsDirty = true;
				this.ClearErrors("Urgence");
				this.OnNotify("Urgence");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? UrgenceSeulement
		{
			get
			{
				return this._current.UrgenceSeulement;
			}
			set
			{
				int? urgenceSeulement = this._current.UrgenceSeulement;
				int? nullable = value;
				if (urgenceSeulement.GetValueOrDefault() == nullable.GetValueOrDefault() && urgenceSeulement.HasValue == nullable.HasValue)
					return;
				this._current.UrgenceSeulement = value;
				this.IsDirty = true;
				this.ClearErrors("UrgenceSeulement");
				this.OnNotify("UrgenceSeulement");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Vendredi
		{
			get
			{
				return this._current.Vendredi;
			}
			set
			{
				int? vendredi = this._current.Vendredi;
				int? nullable = value;
				if (vendredi.GetValueOrDefault() == nullable.GetValueOrDefault() && vendredi.HasValue == nullable.HasValue)
					return;
				int? nullable1 = this._current.Vendredi;
				this._current.Vendredi = value;
				this.IsDirty = true;
				// Raises DispoFieldChanged and, for null or 0, clears VendrediDebut and
				// VendrediFin.
				this.OnVendrediChanged(nullable1, value);
				this.ClearErrors("Vendredi");
				this.OnNotify("Vendredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? VendrediDebut
		{
			get
			{
				return this._current.VendrediDebut;
			}
			set
			{
				DateTime? vendrediDebut = this._current.VendrediDebut;
				DateTime? nullable = value;
				if (vendrediDebut.HasValue == nullable.HasValue && (!vendrediDebut.HasValue || vendrediDebut.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.VendrediDebut;
				this._current.VendrediDebut = value;
				this.IsDirty = true;
				this.OnVendrediDebutChanged(nullable1, value);
				this.ClearErrors("VendrediDebut");
				this.OnNotify("VendrediDebut");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? VendrediFin
		{
			get
			{
				return this._current.VendrediFin;
			}
			set
			{
				DateTime? vendrediFin = this._current.VendrediFin;
				DateTime? nullable = value;
				if (vendrediFin.HasValue == nullable.HasValue && (!vendrediFin.HasValue || vendrediFin.GetValueOrDefault() == nullable.GetValueOrDefault()))
					return;
				DateTime? nullable1 = this._current.VendrediFin;
				this._current.VendrediFin = value;
				this.IsDirty = true;
				this.OnVendrediFinChanged(nullable1, value);
				this.ClearErrors("VendrediFin");
				this.OnNotify("VendrediFin");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Voiture
		{
			get
			{
				return this._current.Voiture;
			}
			set
			{
				int? voiture = this._current.Voiture;
				int? nullable = value;
				if (voiture.GetValueOrDefault() == nullable.GetValueOrDefault() && voiture.HasValue == nullable.HasValue)
					return;
				this._current.Voiture = value;
				this.IsDirty = true;
				this.ClearErrors("Voiture");
				this.OnNotify("Voiture");
			}
		}

		/// <summary>
		/// Loads the educatrice rows whose person row has the given bcId. A personne of "-1" keeps
		/// all of them; any other value also limits the result to that PERSONNE_ID. Uses the
		/// default columns and passes callback straight to LoadAsync.
		/// </summary>
		public static void LoadEducatriceDetailAsync(int bcId, string personne, Action<List<EducatriceRow>> callback)
		{
			// The tail starts with its own FROM, as LoadAsync requires. The EXISTS subquery
			// filters through the PERSONNE table instead of joining it, so each matching
			// educatrice row appears at most once.
			EducatriceRow.LoadAsync(callback, new RowLoader<EducatriceRow>()
			{
				Sql = (" FROM " + EducatriceRow.TableName + " WHERE EXISTS ( SELECT 1 FROM PERSONNE P WHERE P.ID = T.PERSONNE_ID AND P.BC_ID = " + bcId.ToSql<int>() + ")" + (!(personne != "-1") ? "" : " and T.PERSONNE_ID = " + personne.ToSql()))
			});
		}

		/// <summary>
		/// Loads educatrices whose person has the given bcId, who are linked to at least one
		/// installation in regionId, and who are not linked to installationId.
		/// </summary>
		public static void LoadEducatriceFromSectorAsync(int bcId, int installationId, int regionId, Action<List<EducatriceRow>> callback)
		{
			// The joins to educatrice_installation and installation give one result row per linked
			// installation in the region, and GROUP BY t.personne_id folds those into one row per
			// person. The NOT IN subquery drops anyone already linked to installationId. Example:
			// a person linked to two installations of the region and not to installationId comes
			// back once; a person also linked to installationId is left out.
			string str = " FROM " + EducatriceRow.TableName + " INNER JOIN educatrice_installation ei ON ei. personne_id = t.personne_id INNER JOIN installation i ON i.id = ei.installation_id WHERE i.region_id = " + regionId.ToSql<int>() + " AND EXISTS ( SELECT 1 FROM PERSONNE P WHERE P.ID = T.PERSONNE_ID AND P.BC_ID = " + bcId.ToSql<int>() + ") AND t.personne_id NOT IN (SELECT ei2.personne_id FROM educatrice_installation ei2 where ei2.installation_id = " + installationId.ToSql<int>() + ")  GROUP BY t.personne_id";
			EducatriceRow.LoadAsync(callback, new RowLoader<EducatriceRow>()
			{
				Sql = str
			});
		}

		/// <summary>
		/// Raises DispoFieldChanged and does nothing else; the old and new values are not used.
		/// </summary>
		private void OnListeRappelChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		/// <summary>
		/// Raises DispoFieldChanged, then, when the new value is null or 0, clears both Dimanche
		/// times through their setters. Each cleared time that was set raises DispoFieldChanged
		/// again through its own hook. Example: Dimanche going from 1 to 0 with both times set
		/// makes three calls; a time that is already null makes its setter return early and adds no
		/// call.
		/// </summary>
		private void OnDimancheChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			// The expression evaluates to 1 for null or 0 and to 0 otherwise, so only a nonzero
			// value returns here and keeps the times.
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.DimancheDebut = new DateTime?();
			this.DimancheFin = new DateTime?();
		}

		/// <summary>
		/// Same steps as OnDimancheChanged, applied to Lundi and its two times.
		/// </summary>
		private void OnLundiChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.LundiDebut = new DateTime?();
			this.LundiFin = new DateTime?();
		}

		/// <summary>
		/// Same steps as OnDimancheChanged, applied to Mardi and its two times.
		/// </summary>
		private void OnMardiChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.MardiDebut = new DateTime?();
			this.MardiFin = new DateTime?();
		}

		/// <summary>
		/// Same steps as OnDimancheChanged, applied to Mercredi and its two times.
		/// </summary>
		private void OnMercrediChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.MercrediDebut = new DateTime?();
			this.MercrediFin = new DateTime?();
		}

		/// <summary>
		/// Same steps as OnDimancheChanged, applied to Jeudi and its two times.
		/// </summary>
		private void OnJeudiChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.JeudiDebut = new DateTime?();
			this.JeudiFin = new DateTime?();
		}

		/// <summary>
		/// Same steps as OnDimancheChanged, applied to Vendredi and its two times.
		/// </summary>
		private void OnVendrediChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.VendrediDebut = new DateTime?();
			this.VendrediFin = new DateTime?();
		}

		/// <summary>
		/// Same steps as OnDimancheChanged, applied to Samedi and its two times.
		/// </summary>
		private void OnSamediChanged(int? oldValue, int? newValue)
		{
			if (this.DispoFieldChanged != null)
				this.DispoFieldChanged(this);
			int? nullable = newValue;
			if ((!nullable.HasValue ? 1 : (nullable.GetValueOrDefault() == 0 ? 1 : 0)) == 0)
				return;
			this.SamediDebut = new DateTime?();
			this.SamediFin = new DateTime?();
		}

		/// <summary>
		/// Each start and end time hook here and below only raises DispoFieldChanged; none of them
		/// touches other fields or uses its arguments.
		/// </summary>
		private void OnDimancheDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnDimancheFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnLundiDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnLundiFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnMardiDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnMardiFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnMercrediDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnMercrediFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnJeudiDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnJeudiFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnVendrediDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnVendrediFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnSamediDebutChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		private void OnSamediFinChanged(DateTime? oldValue, DateTime? newValue)
		{
			if (this.DispoFieldChanged == null)
				return;
			this.DispoFieldChanged(this);
		}

		/// <summary>
		/// Plain holder for the 44 columns in SelectClause order. Because it is a struct, each
		/// assignment between _current, _original, the BeginEdit box and the copy saved in
		/// SaveAsync copies every field.
		/// </summary>
		private struct EducatriceRecord
		{
			public int? BcId;

			public DateTime? DateDepart;

			public DateTime? DateReembauche;

			public DateTime? DernierChangementEchelon;

			public int? Dimanche;

			public DateTime? DimancheDebut;

			public DateTime? DimancheFin;

			/// <summary>
			/// Strings are immutable, so copies of the record that share a string cannot change
			/// each other through it.
			/// </summary>
			public string Echelon;

			public DateTime? HoraireDebut;

			public DateTime? HoraireFin;

			/// <summary>
			/// The only non-nullable field; a default record has Id 0.
			/// </summary>
			public int Id;

			public int? Jeudi;

			public DateTime? JeudiDebut;

			public DateTime? JeudiFin;

			public int? ListeRappel;

			public int? Lundi;

			public DateTime? LundiDebut;

			public DateTime? LundiFin;

			public int? Mapaq;

			public int? Mardi;

			public DateTime? MardiDebut;

			public DateTime? MardiFin;

			public int? Mercredi;

			public DateTime? MercrediDebut;

			public DateTime? MercrediFin;

			public string NoteDispo;

			public int? OrdreHoraire;

			public string PersonneId;

			public bool? ProbationComplete;

			public int? Qualifie;

			public int? RaisonDepart;

			public DateTime? RepasDebut;

			public DateTime? RepasFin;

			public int? Samedi;

			public DateTime? SamediDebut;

			public DateTime? SamediFin;

			public int? StatutEmploi;

			public Decimal? TauxHoraire;

			public int? Urgence;

			public int? UrgenceSeulement;

			public int? Vendredi;

			public DateTime? VendrediDebut;

			public DateTime? VendrediFin;

			public int? Voiture;
		}
	}
}
