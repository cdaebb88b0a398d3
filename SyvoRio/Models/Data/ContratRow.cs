/*
 * Maps one row of the contrat table to an editable object. Static loaders build a SELECT from
 * SelectClause plus an optional RowLoader filter, read each result record by column position into
 * a private ContratRecord struct, and hand the finished list to a callback through the dispatcher.
 * Every column property reads and writes that live _current struct, marks the row dirty, refreshes
 * that field's length errors and raises a change notification. _original keeps the last loaded or
 * saved snapshot, and its Id is the key the UPDATE targets, while _backup holds a boxed copy for
 * the BeginEdit/CancelEdit pair. SaveAsync picks INSERT or UPDATE from RowState, DeleteAsync
 * issues a DELETE, and both use IsProcessing to refuse a second call while one is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Contains methods for asynchronously loading and saving field values of a single row in the Contrat table.
	/// </summary>
	public class ContratRow : Row, IEditableObject
	{
		/// <summary>
		/// Number of columns in SelectClause and of values read per record: LoadAsync reads
		/// ordinals 0 to 61. A new column has to be added to this count, the clause, the struct,
		/// the reader loop, the INSERT and the UPDATE together, or positions shift and values land
		/// in the wrong fields.
		/// </summary>
		public const int FieldCount = 62;
		/// <summary>
		/// The order of this list is what LoadAsync relies on, because each column's position is
		/// the ordinal passed to the reader. For example, t.id is the 36th entry and is read with
		/// GetInt32(35). The t. prefixes depend on the alias in TableName.
		/// </summary>
		public const string SelectClause = @"SELECT t.annexe_a,t.annexe_b,t.annexe_c,t.annexe_d,t.autre_horaire,t.bc_id,t.calendrier_semaine_debut_id,t.calendrier_semaine_fin_id,t.clsc,t.code_age,t.csg_manuel,t.csg_statut,t.date_debut,t.date_fin,t.date_modif_csg,t.date_premier_versement,t.date_resiliation,t.debut_dimanche,t.debut_jeudi,t.debut_lundi,t.debut_mardi,t.debut_mercredi,t.debut_samedi,t.debut_vendredi,t.document_regie_interne,t.ecp,t.exemption_paiement_base,t.fin_dimanche,t.fin_jeudi,t.fin_lundi,t.fin_mardi,t.fin_mercredi,t.fin_samedi,t.fin_vendredi,t.handicape,t.id,t.id_csg,t.import_key,t.imp_montant_annuel,t.imp_montant_semaine,t.imp_nb_presence,t.installation_id,t.mesure_transitoire,t.mf_id,t.modalite_paiement,t.mode_paiement,t.nombre_pages,t.note,t.note_horaire,t.parent_autre_id,t.parent_id,t.pcr,t.periodicite,t.personne_id,t.place_remplacant,t.plage,t.plus_20_jours,t.poupon,t.precision_frequentation,t.remplacant,t.scolaire,t.use_calendar";
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit. Because ContratRecord is a struct, boxing
		/// copies every field, so later edits to _current do not reach it. A non-null value means
		/// an edit session is open.
		/// </summary>
		object _backup;
		/// <summary>
		/// IsDirty as it was when BeginEdit ran, so that CancelEdit can restore the dirty flag
		/// along with the values.
		/// </summary>
		bool _backupIsDirty;

		/// <summary>
		/// Holds all 62 column values in one value type, so a whole row state is copied by plain
		/// assignment. That is how _original, _backup and the snapshot in SaveAsync are taken.
		/// Nullable members match the columns LoadAsync checks with IsDbNull; non-nullable members
		/// are read with no null check.
		/// </summary>
		private struct ContratRecord
		{
			public bool AnnexeA;
			public bool AnnexeB;
			public bool AnnexeC;
			public bool AnnexeD;
			public string AutreHoraire;
			public int? BcId;
			public int? CalendrierSemaineDebutId;
			public int? CalendrierSemaineFinId;
			public bool Clsc;
			public string CodeAge;
			public bool CsgManuel;
			public int CsgStatut;
			public DateTime? DateDebut;
			public DateTime? DateFin;
			public DateTime? DateModifCsg;
			public DateTime? DatePremierVersement;
			public DateTime? DateResiliation;
			public DateTime? DebutDimanche;
			public DateTime? DebutJeudi;
			public DateTime? DebutLundi;
			public DateTime? DebutMardi;
			public DateTime? DebutMercredi;
			public DateTime? DebutSamedi;
			public DateTime? DebutVendredi;
			public bool? DocumentRegieInterne;
			public bool Ecp;
			public bool ExemptionPaiementBase;
			public DateTime? FinDimanche;
			public DateTime? FinJeudi;
			public DateTime? FinLundi;
			public DateTime? FinMardi;
			public DateTime? FinMercredi;
			public DateTime? FinSamedi;
			public DateTime? FinVendredi;
			public bool Handicape;
			/// <summary>
			/// Primary key. The UPDATE matches on the _original copy of this value, while DELETE
			/// uses the _current copy.
			/// </summary>
			public int Id;
			public int? IdCsg;
			public string ImportKey;
			public decimal? ImpMontantAnnuel;
			public decimal? ImpMontantSemaine;
			public int? ImpNbPresence;
			public int? InstallationId;
			public bool MesureTransitoire;
			public string MfId;
			public int? ModalitePaiement;
			public int? ModePaiement;
			public int? NombrePages;
			public string Note;
			public string NoteHoraire;
			public string ParentAutreId;
			public string ParentId;
			public bool Pcr;
			public int Periodicite;
			public string PersonneId;
			public bool? PlaceRemplacant;
			public string Plage;
			/// <summary>
			/// Kept as a nullable signed byte, read with GetSByte, rather than as a bool like the
			/// other flags.
			/// </summary>
			public sbyte? Plus20Jours;
			public bool Poupon;
			public string PrecisionFrequentation;
			public bool Remplacant;
			public bool Scolaire;
			public bool UseCalendar;
		}

		/// <summary>
		/// Live values that every property reads and writes, and that INSERT and UPDATE send to the
		/// database.
		/// </summary>
		private ContratRecord _current;
		/// <summary>
		/// Snapshot of the values last loaded or saved. The UPDATE finds the database row by
		/// _original.Id, so an Id changed since then is written to the row that still holds the old
		/// key.
		/// </summary>
		private ContratRecord _original;
		/// <summary>
		/// Used in the FROM clauses of reads. The alias t matches the t. prefixes of SelectClause,
		/// so a custom RowLoader.Sql that keeps the default select list also needs the alias t.
		/// </summary>
		public static string TableName = "contrat t";
		/// <summary>
		/// Bare table name used by DELETE, INSERT and UPDATE, which use no alias.
		/// </summary>
		public static string RealTableName = "contrat";

		public ContratRow()
		{
			// A new row starts from a default record (false flags, zero ints, null strings and
			// dates) and is validated at once. With every string null, none of the length checks
			// in this class adds an error.
			Validate();
		}

		public static void LoadContratAsync(string enfant_id, Action<List<ContratRow>> callback)
		{
			// Only Sql is set on this loader, so the select list and the DISTINCT choice in
			// LoadAsync stay at whatever the loader holds by default.
			RowLoader<ContratRow> rowLoader = new RowLoader<ContratRow>();
			// Keeps rows whose personne_id equals enfant_id. The value is rendered by ToSql and
			// placed after the select list, so the text must start with its own FROM.
			rowLoader.Sql = " FROM " + TableName + " WHERE personne_id = " + enfant_id.ToSql();
			LoadAsync(callback, rowLoader);
		}

		public static void LoadContratAsync(string enfant_id, string mfId, Action<List<ContratRow>> callback)
		{
			RowLoader<ContratRow> rowLoader = new RowLoader<ContratRow>();
			// Same filter as the first overload plus an mf_id condition joined with AND, so both
			// values must match for a row to load.
			rowLoader.Sql = " FROM " + TableName + " WHERE personne_id = " + enfant_id.ToSql() + " AND mf_id = " + mfId.ToSql();
			LoadAsync(callback, rowLoader);
		}

		public static void LoadContratAsync(int bc_id, Action<List<ContratRow>> callback)
		{
			RowLoader<ContratRow> rowLoader = new RowLoader<ContratRow>();
			// Filters on bc_id; the int goes through its own ToSql overload instead of the string
			// one used above.
			rowLoader.Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql();
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Stores the current Field values.
		/// </summary>
		public void BeginEdit()
		{
			// A second BeginEdit while a session is open is ignored, so the restore point stays at
			// the values from the first call.
			if (_backup != null) return;
			_backup = _current;
			// Example: a row loaded clean (IsDirty false), then edited (setters set IsDirty true),
			// then cancelled comes back with IsDirty false.
			_backupIsDirty = IsDirty;
			// Hook for derived classes; the override in this class does nothing.
			OnBeginEdit();
		}

		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Reverts the Field values stored during the last BeginEdit call.
		/// </summary>
		public void CancelEdit()
		{
			// With no open session there is nothing to restore, so the call returns without
			// touching values or flags.
			if (_backup == null)
				return;

			// Unboxes the snapshot back into _current, replacing all fields at once. The setters
			// are bypassed, so no per-field notification, change hook or error refresh runs at
			// this point.
			_current = (ContratRecord)_backup;
			// Closes the session, so the next BeginEdit takes a new snapshot.
			_backup = null;
			IsDirty = _backupIsDirty;
			// Errors are rebuilt from the restored values because the per-field errors left by the
			// abandoned edits describe values that are gone. A single notification with an empty
			// property name follows instead of one per field.
			Validate();
			OnNotify("");
		}

		/// <summary>
		/// Delete the row from the table asynchronously.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			// Returns without calling the callback when a save or delete is already running on
			// this row.
			if (IsProcessing)
				return;

			// Set before the command is sent, so a second DeleteAsync or SaveAsync made meanwhile
			// hits the guard.
			IsProcessing = true;

			WebCommand cmd = new WebCommand();
			// The key comes from _current.Id, not from _original.Id as in the UPDATE branch of
			// SaveAsync.
			cmd.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();

			cmd.ExecuteNonQuery((result) =>
			{
				// If reading the result throws, IsProcessing is reset before rethrowing so the row
				// can be used again. RowState and IsDirty stay as they were in that case.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// Once marked Deleted, the row is never written again by SaveAsync, which only
				// calls its callback for such rows.
				RowState = SyvoRio.Models.Data.RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;

				// The callback is optional; a null callback is allowed here and in SaveAsync.
				if (callback != null)
					callback();
			});
		}

		/// <summary>
		/// Commit the Field values previously stored using the BeginEdit method.
		/// </summary>
		public void EndEdit()
		{
			// Keeps the edited values and IsDirty as they are and only drops the restore point, so
			// a later CancelEdit does nothing until BeginEdit runs again.
			_backup = null;
		}

		void OnRowChanged()
		{
			// Invokes RowChanged with this row as its argument, and only when a handler is
			// attached.
			if (RowChanged != null)
				RowChanged(this);
		}

		/// <summary>
		/// Load all Contrat rows from the database asynchronously.
		/// </summary>
		public static void LoadAsync(Action<List<ContratRow>> callback, RowLoader<ContratRow> rowLoader = null)
		{
			// A RowLoader with a non-empty Select replaces the whole column list; otherwise the
			// 62-column SelectClause is used. A custom list must still yield columns in the order
			// the loop below reads them, since every value is taken by position.
			string sqlSelect = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			// Replace changes every case-sensitive occurrence of SELECT, which in SelectClause is
			// only the leading keyword. When Distinct is false or there is no loader, it swaps
			// SELECT for itself and the text is unchanged.
			sqlSelect = sqlSelect.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");

			// Without a loader, or with an empty Sql, the query reads the whole table through the
			// aliased TableName. A loader's Sql replaces the FROM part entirely, which is why the
			// LoadContratAsync overloads begin theirs with " FROM ".
			string commandText = sqlSelect + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
			WebCommand cmd = new WebCommand();
			cmd.CommandText = commandText;
			// Turned off for this command. The list is built inside the result callback and passed
			// to the caller through Dispatcher.BeginInvoke at the end instead.
			cmd.IsSynchronizedWithDispatcher = false;

			cmd.ExecuteReader((result) =>
			{
				// An empty result still produces an empty list, and the callback is still called
				// with it.
				List<ContratRow> list = new List<ContratRow>();

				// The using block disposes the reader when the loop ends or when a read throws. An
				// exception here escapes before the dispatcher call, so the caller's callback is
				// not invoked.
				using (WebReader dr = result.ReadResult())
				{
					// Optional per-row hook that receives the reader and the filled row, so it can
					// take further values from the same record after the standard fields are set.
					var rowSelector = rowLoader == null ? null : rowLoader.Selector;

					while (dr.Read())
					{
						ContratRow row = new ContratRow();
						// Inserted here marks a row that already exists in the database. SaveAsync
						// inserts only Detached rows, so rows loaded here are saved with UPDATE.
						row.RowState = Models.Data.RowState.Inserted;
						// Values go into a fresh struct rather than through the properties, so
						// loading raises no notifications, fires no change hooks and sets no dirty
						// flag.
						ContratRecord record = new ContratRecord();
					
						// Non-nullable columns such as this flag are read with no IsDbNull test,
						// matching the non-nullable bool in ContratRecord.
						record.AnnexeA = dr.GetBoolean(0);

						record.AnnexeB = dr.GetBoolean(1);

						record.AnnexeC = dr.GetBoolean(2);

						record.AnnexeD = dr.GetBoolean(3);

						// Nullable columns are tested with IsDbNull first and stored as null, so
						// the typed getter only runs on a real value.
						record.AutreHoraire = dr.IsDbNull(4) ? null : dr.GetString(4);

						record.BcId = dr.IsDbNull(5) ? (int?)null : dr.GetInt32(5);

						record.CalendrierSemaineDebutId = dr.IsDbNull(6) ? (int?)null : dr.GetInt32(6);

						record.CalendrierSemaineFinId = dr.IsDbNull(7) ? (int?)null : dr.GetInt32(7);

						record.Clsc = dr.GetBoolean(8);

						record.CodeAge = dr.IsDbNull(9) ? null : dr.GetString(9);

						record.CsgManuel = dr.GetBoolean(10);

						// csg_statut maps to a non-nullable int, so it is read directly like the
						// boolean flags.
						record.CsgStatut = dr.GetInt32(11);

						record.DateDebut = dr.IsDbNull(12) ? (DateTime?)null : dr.GetDateTime(12);

						record.DateFin = dr.IsDbNull(13) ? (DateTime?)null : dr.GetDateTime(13);

						record.DateModifCsg = dr.IsDbNull(14) ? (DateTime?)null : dr.GetDateTime(14);

						record.DatePremierVersement = dr.IsDbNull(15) ? (DateTime?)null : dr.GetDateTime(15);

						record.DateResiliation = dr.IsDbNull(16) ? (DateTime?)null : dr.GetDateTime(16);

						record.DebutDimanche = dr.IsDbNull(17) ? (DateTime?)null : dr.GetDateTime(17);

						record.DebutJeudi = dr.IsDbNull(18) ? (DateTime?)null : dr.GetDateTime(18);

						record.DebutLundi = dr.IsDbNull(19) ? (DateTime?)null : dr.GetDateTime(19);

						record.DebutMardi = dr.IsDbNull(20) ? (DateTime?)null : dr.GetDateTime(20);

						record.DebutMercredi = dr.IsDbNull(21) ? (DateTime?)null : dr.GetDateTime(21);

						record.DebutSamedi = dr.IsDbNull(22) ? (DateTime?)null : dr.GetDateTime(22);

						record.DebutVendredi = dr.IsDbNull(23) ? (DateTime?)null : dr.GetDateTime(23);

						// document_regie_interne is one of the nullable flags; NULL stays null
						// rather than becoming false.
						record.DocumentRegieInterne = dr.IsDbNull(24) ? (bool?)null : dr.GetBoolean(24);

						record.Ecp = dr.GetBoolean(25);

						record.ExemptionPaiementBase = dr.GetBoolean(26);

						record.FinDimanche = dr.IsDbNull(27) ? (DateTime?)null : dr.GetDateTime(27);

						record.FinJeudi = dr.IsDbNull(28) ? (DateTime?)null : dr.GetDateTime(28);

						record.FinLundi = dr.IsDbNull(29) ? (DateTime?)null : dr.GetDateTime(29);

						record.FinMardi = dr.IsDbNull(30) ? (DateTime?)null : dr.GetDateTime(30);

						record.FinMercredi = dr.IsDbNull(31) ? (DateTime?)null : dr.GetDateTime(31);

						record.FinSamedi = dr.IsDbNull(32) ? (DateTime?)null : dr.GetDateTime(32);

						record.FinVendredi = dr.IsDbNull(33) ? (DateTime?)null : dr.GetDateTime(33);

						record.Handicape = dr.GetBoolean(34);

						// Ordinal 35 is t.id, the 36th entry of SelectClause.
						record.Id = dr.GetInt32(35);

						record.IdCsg = dr.IsDbNull(36) ? (int?)null : dr.GetInt32(36);

						record.ImportKey = dr.IsDbNull(37) ? null : dr.GetString(37);

						record.ImpMontantAnnuel = dr.IsDbNull(38) ? (decimal?)null : dr.GetDecimal(38);

						record.ImpMontantSemaine = dr.IsDbNull(39) ? (decimal?)null : dr.GetDecimal(39);

						record.ImpNbPresence = dr.IsDbNull(40) ? (int?)null : dr.GetInt32(40);

						record.InstallationId = dr.IsDbNull(41) ? (int?)null : dr.GetInt32(41);

						record.MesureTransitoire = dr.GetBoolean(42);

						record.MfId = dr.IsDbNull(43) ? null : dr.GetString(43);

						record.ModalitePaiement = dr.IsDbNull(44) ? (int?)null : dr.GetInt32(44);

						record.ModePaiement = dr.IsDbNull(45) ? (int?)null : dr.GetInt32(45);

						record.NombrePages = dr.IsDbNull(46) ? (int?)null : dr.GetInt32(46);

						record.Note = dr.IsDbNull(47) ? null : dr.GetString(47);

						record.NoteHoraire = dr.IsDbNull(48) ? null : dr.GetString(48);

						record.ParentAutreId = dr.IsDbNull(49) ? null : dr.GetString(49);

						record.ParentId = dr.IsDbNull(50) ? null : dr.GetString(50);

						record.Pcr = dr.GetBoolean(51);

						record.Periodicite = dr.GetInt32(52);

						record.PersonneId = dr.IsDbNull(53) ? null : dr.GetString(53);

						record.PlaceRemplacant = dr.IsDbNull(54) ? (bool?)null : dr.GetBoolean(54);

						record.Plage = dr.IsDbNull(55) ? null : dr.GetString(55);

						// plus_20_jours is read as a signed byte to fit the sbyte? field.
						record.Plus20Jours = dr.IsDbNull(56) ? (sbyte?)null : dr.GetSByte(56);

						record.Poupon = dr.GetBoolean(57);

						record.PrecisionFrequentation = dr.IsDbNull(58) ? null : dr.GetString(58);

						record.Remplacant = dr.GetBoolean(59);

						record.Scolaire = dr.GetBoolean(60);

						record.UseCalendar = dr.GetBoolean(61);

						// The record is placed in the row before the selector runs, so the
						// selector sees the standard values and can change them through the
						// properties.
						row._current = record;

						if (rowSelector != null)
							rowSelector(dr, row);

						// Validation runs after the selector, and IsDirty is then cleared, so
						// property writes made by the selector do not leave a freshly loaded row
						// dirty.
						row.Validate();
						row.IsDirty = false;
						// The clean snapshot is taken last, so it includes any selector changes.
						// Its Id is the key a later UPDATE matches on.
						row._original = row._current;
						list.Add(row);
					}
				}

				// The callback is queued on the dispatcher and runs after this lambda returns, not
				// inside it.
				System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Insert or update the row in the table asynchronously.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			// A call made while a save or delete is running returns without invoking the callback.
			if (IsProcessing)
				return;

			// Clean rows skip the round trip but still get the callback, so callers can chain on
			// it whether or not anything was written.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
			}
			else if (RowState == SyvoRio.Models.Data.RowState.Deleted)
			{
				// A Deleted row is not written back even if it was edited after deletion; only the
				// callback runs.
				if (callback != null)
					callback();
			}
			else
			{
				// Every completion path below clears this flag again, including the failure paths
				// just before they rethrow.
				IsProcessing = true;

				WebCommand cmd = new WebCommand();

				// Detached is the only state that inserts; rows that were loaded or saved before
				// carry Inserted and take the UPDATE branch.
				if (RowState == SyvoRio.Models.Data.RowState.Detached)
				{
					// The column list follows SelectClause order, and the values follow in the
					// same order, each rendered by ToSql; the id column is sent with the current
					// Id. The trailing SELECT LAST_INSERT_ID() makes the scalar result the value
					// read back as the new Id.
					cmd.CommandText = "INSERT INTO " + RealTableName
						+ " (`annexe_a`,`annexe_b`,`annexe_c`,`annexe_d`,`autre_horaire`,`bc_id`,`calendrier_semaine_debut_id`,`calendrier_semaine_fin_id`,`clsc`,`code_age`,`csg_manuel`,`csg_statut`,`date_debut`,`date_fin`,`date_modif_csg`,`date_premier_versement`,`date_resiliation`,`debut_dimanche`,`debut_jeudi`,`debut_lundi`,`debut_mardi`,`debut_mercredi`,`debut_samedi`,`debut_vendredi`,`document_regie_interne`,`ecp`,`exemption_paiement_base`,`fin_dimanche`,`fin_jeudi`,`fin_lundi`,`fin_mardi`,`fin_mercredi`,`fin_samedi`,`fin_vendredi`,`handicape`,`id`,`id_csg`,`import_key`,`imp_montant_annuel`,`imp_montant_semaine`,`imp_nb_presence`,`installation_id`,`mesure_transitoire`,`mf_id`,`modalite_paiement`,`mode_paiement`,`nombre_pages`,`note`,`note_horaire`,`parent_autre_id`,`parent_id`,`pcr`,`periodicite`,`personne_id`,`place_remplacant`,`plage`,`plus_20_jours`,`poupon`,`precision_frequentation`,`remplacant`,`scolaire`,`use_calendar`) VALUES ("
						+ _current.AnnexeA.ToSql() + "," + _current.AnnexeB.ToSql() + "," + _current.AnnexeC.ToSql() + "," + _current.AnnexeD.ToSql() + ","
						+ _current.AutreHoraire.ToSql() + "," + _current.BcId.ToSql() + "," + _current.CalendrierSemaineDebutId.ToSql() + "," + _current.CalendrierSemaineFinId.ToSql() + ","
						+ _current.Clsc.ToSql() + "," + _current.CodeAge.ToSql() + "," + _current.CsgManuel.ToSql() + "," + _current.CsgStatut.ToSql() + ","
						+ _current.DateDebut.ToSql() + "," + _current.DateFin.ToSql() + "," + _current.DateModifCsg.ToSql() + "," + _current.DatePremierVersement.ToSql() + "," + _current.DateResiliation.ToSql() + ","
						+ _current.DebutDimanche.ToSql() + "," + _current.DebutJeudi.ToSql() + "," + _current.DebutLundi.ToSql() + "," + _current.DebutMardi.ToSql() + ","
						+ _current.DebutMercredi.ToSql() + "," + _current.DebutSamedi.ToSql() + "," + _current.DebutVendredi.ToSql() + ","
						+ _current.DocumentRegieInterne.ToSql() + "," + _current.Ecp.ToSql() + "," + _current.ExemptionPaiementBase.ToSql() + ","
						+ _current.FinDimanche.ToSql() + "," + _current.FinJeudi.ToSql() + "," + _current.FinLundi.ToSql() + "," + _current.FinMardi.ToSql() + ","
						+ _current.FinMercredi.ToSql() + "," + _current.FinSamedi.ToSql() + "," + _current.FinVendredi.ToSql() + ","
						+ _current.Handicape.ToSql() + "," + _current.Id.ToSql() + "," + _current.IdCsg.ToSql() + "," + _current.ImportKey.ToSql() + ","
						+ _current.ImpMontantAnnuel.ToSql() + "," + _current.ImpMontantSemaine.ToSql() + "," + _current.ImpNbPresence.ToSql() + ","
						+ _current.InstallationId.ToSql() + "," + _current.MesureTransitoire.ToSql() + "," + _current.MfId.ToSql() + ","
						+ _current.ModalitePaiement.ToSql() + "," + _current.ModePaiement.ToSql() + "," + _current.NombrePages.ToSql() + ","
						+ _current.Note.ToSql() + "," + _current.NoteHoraire.ToSql() + "," + _current.ParentAutreId.ToSql() + "," + _current.ParentId.ToSql() + ","
						+ _current.Pcr.ToSql() + "," + _current.Periodicite.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.PlaceRemplacant.ToSql() + ","
						+ _current.Plage.ToSql() + "," + _current.Plus20Jours.ToSql() + "," + _current.Poupon.ToSql() + "," + _current.PrecisionFrequentation.ToSql() + ","
						+ _current.Remplacant.ToSql() + "," + _current.Scolaire.ToSql() + "," + _current.UseCalendar.ToSql()
						+ ");SELECT LAST_INSERT_ID();";

					cmd.ExecuteScalar((result) =>
					{
						// Id is assigned through its property, which marks the row dirty and
						// notifies; the IsDirty reset a few lines below clears that again. On
						// failure only IsProcessing is reset and the row stays Detached, so a
						// later save tries the INSERT again.
						try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
						// Snapshot taken after the Id is set, so later UPDATEs match on the key
						// returned by the insert. It copies _current as it stands when the result
						// arrives.
						_original = _current;
						// From here on this row saves with UPDATE instead of INSERT.
						RowState = SyvoRio.Models.Data.RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;

						if (callback != null)
							callback();
					});
				}
				else
				{
					// Writes every column, including id, whether changed or not, and matches the
					// row by _original.Id. Example: a row loaded with Id 7 whose Id is then set to
					// 9 sends SET `id`=9 ... WHERE `id` = 7.
					cmd.CommandText = "UPDATE " + RealTableName
						+ " SET `annexe_a`=" + _current.AnnexeA.ToSql()
						+ ",`annexe_b`=" + _current.AnnexeB.ToSql()
						+ ",`annexe_c`=" + _current.AnnexeC.ToSql()
						+ ",`annexe_d`=" + _current.AnnexeD.ToSql()
						+ ",`autre_horaire`=" + _current.AutreHoraire.ToSql()
						+ ",`bc_id`=" + _current.BcId.ToSql()
						+ ",`calendrier_semaine_debut_id`=" + _current.CalendrierSemaineDebutId.ToSql()
						+ ",`calendrier_semaine_fin_id`=" + _current.CalendrierSemaineFinId.ToSql()
						+ ",`clsc`=" + _current.Clsc.ToSql()
						+ ",`code_age`=" + _current.CodeAge.ToSql()
						+ ",`csg_manuel`=" + _current.CsgManuel.ToSql()
						+ ",`csg_statut`=" + _current.CsgStatut.ToSql()
						+ ",`date_debut`=" + _current.DateDebut.ToSql()
						+ ",`date_fin`=" + _current.DateFin.ToSql()
						+ ",`date_modif_csg`=" + _current.DateModifCsg.ToSql()
						+ ",`date_premier_versement`=" + _current.DatePremierVersement.ToSql()
						+ ",`date_resiliation`=" + _current.DateResiliation.ToSql()
						+ ",`debut_dimanche`=" + _current.DebutDimanche.ToSql()
						+ ",`debut_jeudi`=" + _current.DebutJeudi.ToSql()
						+ ",`debut_lundi`=" + _current.DebutLundi.ToSql()
						+ ",`debut_mardi`=" + _current.DebutMardi.ToSql()
						+ ",`debut_mercredi`=" + _current.DebutMercredi.ToSql()
						+ ",`debut_samedi`=" + _current.DebutSamedi.ToSql()
						+ ",`debut_vendredi`=" + _current.DebutVendredi.ToSql()
						+ ",`document_regie_interne`=" + _current.DocumentRegieInterne.ToSql()
						+ ",`ecp`=" + _current.Ecp.ToSql()
						+ ",`exemption_paiement_base`=" + _current.ExemptionPaiementBase.ToSql()
						+ ",`fin_dimanche`=" + _current.FinDimanche.ToSql()
						+ ",`fin_jeudi`=" + _current.FinJeudi.ToSql()
						+ ",`fin_lundi`=" + _current.FinLundi.ToSql()
						+ ",`fin_mardi`=" + _current.FinMardi.ToSql()
						+ ",`fin_mercredi`=" + _current.FinMercredi.ToSql()
						+ ",`fin_samedi`=" + _current.FinSamedi.ToSql()
						+ ",`fin_vendredi`=" + _current.FinVendredi.ToSql()
						+ ",`handicape`=" + _current.Handicape.ToSql()
						+ ",`id`=" + _current.Id.ToSql()
						+ ",`id_csg`=" + _current.IdCsg.ToSql()
						+ ",`import_key`=" + _current.ImportKey.ToSql()
						+ ",`imp_montant_annuel`=" + _current.ImpMontantAnnuel.ToSql()
						+ ",`imp_montant_semaine`=" + _current.ImpMontantSemaine.ToSql()
						+ ",`imp_nb_presence`=" + _current.ImpNbPresence.ToSql()
						+ ",`installation_id`=" + _current.InstallationId.ToSql()
						+ ",`mesure_transitoire`=" + _current.MesureTransitoire.ToSql()
						+ ",`mf_id`=" + _current.MfId.ToSql()
						+ ",`modalite_paiement`=" + _current.ModalitePaiement.ToSql()
						+ ",`mode_paiement`=" + _current.ModePaiement.ToSql()
						+ ",`nombre_pages`=" + _current.NombrePages.ToSql()
						+ ",`note`=" + _current.Note.ToSql()
						+ ",`note_horaire`=" + _current.NoteHoraire.ToSql()
						+ ",`parent_autre_id`=" + _current.ParentAutreId.ToSql()
						+ ",`parent_id`=" + _current.ParentId.ToSql()
						+ ",`pcr`=" + _current.Pcr.ToSql()
						+ ",`periodicite`=" + _current.Periodicite.ToSql()
						+ ",`personne_id`=" + _current.PersonneId.ToSql()
						+ ",`place_remplacant`=" + _current.PlaceRemplacant.ToSql()
						+ ",`plage`=" + _current.Plage.ToSql()
						+ ",`plus_20_jours`=" + _current.Plus20Jours.ToSql()
						+ ",`poupon`=" + _current.Poupon.ToSql()
						+ ",`precision_frequentation`=" + _current.PrecisionFrequentation.ToSql()
						+ ",`remplacant`=" + _current.Remplacant.ToSql()
						+ ",`scolaire`=" + _current.Scolaire.ToSql()
						+ ",`use_calendar`=" + _current.UseCalendar.ToSql()
						+ " WHERE `id` = " + _original.Id.ToSql();

					// Struct copy of exactly the values being sent. Edits made while the command
					// runs change _current but not this copy, so after success _original equals
					// what was written.
					var saved = _current;
					cmd.ExecuteNonQuery((result) =>
					{
						// On failure IsProcessing is cleared and the exception rethrown. _original
						// keeps its old Id, so a retry still matches the same database row.
						try { result.ReadResult(); } catch { IsProcessing = false; throw; }
						_original = saved;
						// Sets Inserted no matter which non-Detached, non-Deleted state the row
						// held before this save.
						RowState = SyvoRio.Models.Data.RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;

						if (callback != null)
							callback();
					});
				}
			}
		}

		/// <summary>
		/// Validate all Fields and cached RowErrors, and update the HasErrors and Errors Properties.
		/// </summary>
		public override void Validate()
		{
			// The base class runs first. The checks below then add an error for each string longer
			// than its column limit, passing the limit into the ContentToLong message format. Null
			// strings never fail these checks.
			base.Validate();
					
			// Math.Min(Int32.MaxValue, 100) evaluates to 100, so a 101-character value gets an
			// error and a 100-character value does not. The same form sets each limit below.
			if (AutreHoraire != null && AutreHoraire.Length > Math.Min(Int32.MaxValue, 100))
				AddError("AutreHoraire", String.Format(ErrorResources.ContentToLong, 100));

			if (CodeAge != null && CodeAge.Length > Math.Min(Int32.MaxValue, 10))
				AddError("CodeAge", String.Format(ErrorResources.ContentToLong, 10));

			if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
				AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));

			if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("MfId", String.Format(ErrorResources.ContentToLong, 255));

			if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 1000))
				AddError("Note", String.Format(ErrorResources.ContentToLong, 1000));

			if (NoteHoraire != null && NoteHoraire.Length > Math.Min(Int32.MaxValue, 1000))
				AddError("NoteHoraire", String.Format(ErrorResources.ContentToLong, 1000));

			if (ParentAutreId != null && ParentAutreId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("ParentAutreId", String.Format(ErrorResources.ContentToLong, 255));

			if (ParentId != null && ParentId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("ParentId", String.Format(ErrorResources.ContentToLong, 255));

			if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));

			// Plage allows a single character: "A" passes, and "AB" (length 2) gets an error.
			if (Plage != null && Plage.Length > Math.Min(Int32.MaxValue, 1))
				AddError("Plage", String.Format(ErrorResources.ContentToLong, 1));

			if (PrecisionFrequentation != null && PrecisionFrequentation.Length > Math.Min(Int32.MaxValue, 100))
				AddError("PrecisionFrequentation", String.Format(ErrorResources.ContentToLong, 100));
		}

		/// <summary>
		/// Represents a row in the AnnexeA column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean AnnexeA
		{
			// Reads straight from the live record, so after CancelEdit or a load the getter
			// reflects the new struct at once.
			get { return _current.AnnexeA; }

			set
			{
				// Writing the value already held does nothing: no dirty flag and no notification.
				if (_current.AnnexeA == value)
					return;

				Boolean currentValue = _current.AnnexeA;
				_current.AnnexeA = value;
				// Any real change marks the whole row dirty, and that is the condition SaveAsync
				// checks before sending anything.
				IsDirty = true;

				// No length rule applies to a bool, so this only removes errors recorded earlier
				// under this name.
				ClearErrors("AnnexeA");
				// The notification comes after the error update, so a listener reacting to it sees
				// the field's new error state.
				OnNotify("AnnexeA");
			}
		}

		/// <summary>
		/// Represents a row in the AnnexeB column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean AnnexeB
		{
			get { return _current.AnnexeB; }

			set
			{
				if (_current.AnnexeB == value)
					return;

				Boolean currentValue = _current.AnnexeB;
				_current.AnnexeB = value;
				IsDirty = true;

				ClearErrors("AnnexeB");
				OnNotify("AnnexeB");
			}
		}

		/// <summary>
		/// Represents a row in the AnnexeC column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean AnnexeC
		{
			get { return _current.AnnexeC; }

			set
			{
				if (_current.AnnexeC == value)
					return;

				Boolean currentValue = _current.AnnexeC;
				_current.AnnexeC = value;
				IsDirty = true;

				ClearErrors("AnnexeC");
				OnNotify("AnnexeC");
			}
		}

		/// <summary>
		/// Represents a row in the AnnexeD column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean AnnexeD
		{
			get { return _current.AnnexeD; }

			set
			{
				if (_current.AnnexeD == value)
					return;

				Boolean currentValue = _current.AnnexeD;
				_current.AnnexeD = value;
				IsDirty = true;

				ClearErrors("AnnexeD");
				OnNotify("AnnexeD");
			}
		}

		/// <summary>
		/// Represents a row in the AutreHoraire column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String AutreHoraire
		{
			get { return _current.AutreHoraire; }

			set
			{
				// null and "" count as equal here: going from null to "" or from "" to null
				// returns at this check, so the row is not marked dirty and nothing is raised.
				if ((_current.AutreHoraire == null ? "" : _current.AutreHoraire) == (value == null ? "" : value))
					return;

				if ((_current.AutreHoraire == "" ? null : _current.AutreHoraire) == (value == "" ? null : value))
					return;

				String currentValue = _current.AutreHoraire;
				_current.AutreHoraire = value;
				IsDirty = true;

				// This field's errors are cleared and re-added only if the new value still exceeds
				// 100 characters, which is the same rule Validate applies. Shortening the text
				// therefore removes an earlier too-long error.
				ClearErrors("AutreHoraire");
				if (AutreHoraire != null && AutreHoraire.Length > Math.Min(Int32.MaxValue, 100))
					AddError("AutreHoraire", String.Format(ErrorResources.ContentToLong, 100));

				OnNotify("AutreHoraire");
			}
		}

		/// <summary>
		/// Represents a row in the BcId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? BcId
		{
			get { return _current.BcId; }

			set
			{
				// Nullable comparison: null equals only null, so going from null to 0 counts as a
				// change and marks the row dirty.
				if (_current.BcId == value)
					return;

				Int32? currentValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;

				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		/// <summary>
		/// Represents a row in the CalendrierSemaineDebutId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? CalendrierSemaineDebutId
		{
			get { return _current.CalendrierSemaineDebutId; }

			set
			{
				if (_current.CalendrierSemaineDebutId == value)
					return;

				Int32? currentValue = _current.CalendrierSemaineDebutId;
				_current.CalendrierSemaineDebutId = value;
				IsDirty = true;

				ClearErrors("CalendrierSemaineDebutId");
				OnNotify("CalendrierSemaineDebutId");
			}
		}

		/// <summary>
		/// Represents a row in the CalendrierSemaineFinId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? CalendrierSemaineFinId
		{
			get { return _current.CalendrierSemaineFinId; }

			set
			{
				if (_current.CalendrierSemaineFinId == value)
					return;

				Int32? currentValue = _current.CalendrierSemaineFinId;
				_current.CalendrierSemaineFinId = value;
				IsDirty = true;

				ClearErrors("CalendrierSemaineFinId");
				OnNotify("CalendrierSemaineFinId");
			}
		}

		/// <summary>
		/// Represents a row in the Clsc column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Clsc
		{
			get { return _current.Clsc; }

			set
			{
				if (_current.Clsc == value)
					return;

				Boolean currentValue = _current.Clsc;
				_current.Clsc = value;
				IsDirty = true;

				ClearErrors("Clsc");
				OnNotify("Clsc");
			}
		}

		/// <summary>
		/// Represents a row in the CodeAge column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String CodeAge
		{
			get { return _current.CodeAge; }

			set
			{
				// Same null-versus-empty handling as AutreHoraire, with a 10-character limit. An
				// 11-character code is still stored in _current and only flagged with an error.
				if ((_current.CodeAge == null ? "" : _current.CodeAge) == (value == null ? "" : value))
					return;

				if ((_current.CodeAge == "" ? null : _current.CodeAge) == (value == "" ? null : value))
					return;

				String currentValue = _current.CodeAge;
				_current.CodeAge = value;
				IsDirty = true;

				ClearErrors("CodeAge");
				if (CodeAge != null && CodeAge.Length > Math.Min(Int32.MaxValue, 10))
					AddError("CodeAge", String.Format(ErrorResources.ContentToLong, 10));

				OnNotify("CodeAge");
			}
		}

		/// <summary>
		/// Represents a row in the CsgManuel column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean CsgManuel
		{
			get { return _current.CsgManuel; }

			set
			{
				if (_current.CsgManuel == value)
					return;

				Boolean currentValue = _current.CsgManuel;
				_current.CsgManuel = value;
				IsDirty = true;

				ClearErrors("CsgManuel");
				OnNotify("CsgManuel");
			}
		}

		/// <summary>
		/// Represents a row in the CsgStatut column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32 CsgStatut
		{
			get { return _current.CsgStatut; }

			set
			{
				if (_current.CsgStatut == value)
					return;

				Int32 currentValue = _current.CsgStatut;
				_current.CsgStatut = value;
				IsDirty = true;

				ClearErrors("CsgStatut");
				OnNotify("CsgStatut");
			}
		}

		/// <summary>
		/// Represents a row in the DateDebut column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DateDebut
		{
			get { return _current.DateDebut; }

			set
			{
				// DateTime? equality compares the full value including the time of day, so the
				// same date with a different time counts as a change.
				if (_current.DateDebut == value)
					return;

				DateTime? currentValue = _current.DateDebut;
				_current.DateDebut = value;
				IsDirty = true;

				ClearErrors("DateDebut");
				OnNotify("DateDebut");
			}
		}

		/// <summary>
		/// Represents a row in the DateFin column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DateFin
		{
			get { return _current.DateFin; }

			set
			{
				if (_current.DateFin == value)
					return;

				DateTime? currentValue = _current.DateFin;
				_current.DateFin = value;
				IsDirty = true;

				ClearErrors("DateFin");
				OnNotify("DateFin");
			}
		}

		/// <summary>
		/// Represents a row in the DateModifCsg column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DateModifCsg
		{
			get { return _current.DateModifCsg; }

			set
			{
				if (_current.DateModifCsg == value)
					return;

				DateTime? currentValue = _current.DateModifCsg;
				_current.DateModifCsg = value;
				IsDirty = true;

				ClearErrors("DateModifCsg");
				OnNotify("DateModifCsg");
			}
		}

		/// <summary>
		/// Represents a row in the DatePremierVersement column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DatePremierVersement
		{
			get { return _current.DatePremierVersement; }

			set
			{
				if (_current.DatePremierVersement == value)
					return;

				DateTime? currentValue = _current.DatePremierVersement;
				_current.DatePremierVersement = value;
				IsDirty = true;

				ClearErrors("DatePremierVersement");
				OnNotify("DatePremierVersement");
			}
		}

		/// <summary>
		/// Represents a row in the DateResiliation column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DateResiliation
		{
			get { return _current.DateResiliation; }

			set
			{
				if (_current.DateResiliation == value)
					return;

				DateTime? currentValue = _current.DateResiliation;
				_current.DateResiliation = value;
				IsDirty = true;

				ClearErrors("DateResiliation");
				OnNotify("DateResiliation");
			}
		}

		/// <summary>
		/// Represents a row in the DebutDimanche column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutDimanche
		{
			get { return _current.DebutDimanche; }

			set
			{
				if (_current.DebutDimanche == value)
					return;

				DateTime? currentValue = _current.DebutDimanche;
				_current.DebutDimanche = value;
				IsDirty = true;

				ClearErrors("DebutDimanche");
				OnNotify("DebutDimanche");
			}
		}

		/// <summary>
		/// Represents a row in the DebutJeudi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutJeudi
		{
			get { return _current.DebutJeudi; }

			set
			{
				if (_current.DebutJeudi == value)
					return;

				DateTime? currentValue = _current.DebutJeudi;
				_current.DebutJeudi = value;
				IsDirty = true;

				ClearErrors("DebutJeudi");
				OnNotify("DebutJeudi");
			}
		}

		/// <summary>
		/// Represents a row in the DebutLundi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutLundi
		{
			get { return _current.DebutLundi; }

			set
			{
				if (_current.DebutLundi == value)
					return;

				DateTime? currentValue = _current.DebutLundi;
				_current.DebutLundi = value;
				IsDirty = true;

				ClearErrors("DebutLundi");
				OnNotify("DebutLundi");
			}
		}

		/// <summary>
		/// Represents a row in the DebutMardi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutMardi
		{
			get { return _current.DebutMardi; }

			set
			{
				if (_current.DebutMardi == value)
					return;

				DateTime? currentValue = _current.DebutMardi;
				_current.DebutMardi = value;
				IsDirty = true;

				ClearErrors("DebutMardi");
				OnNotify("DebutMardi");
			}
		}

		/// <summary>
		/// Represents a row in the DebutMercredi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutMercredi
		{
			get { return _current.DebutMercredi; }

			set
			{
				if (_current.DebutMercredi == value)
					return;

				DateTime? currentValue = _current.DebutMercredi;
				_current.DebutMercredi = value;
				IsDirty = true;

				ClearErrors("DebutMercredi");
				OnNotify("DebutMercredi");
			}
		}

		/// <summary>
		/// Represents a row in the DebutSamedi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutSamedi
		{
			get { return _current.DebutSamedi; }

			set
			{
				if (_current.DebutSamedi == value)
					return;

				DateTime? currentValue = _current.DebutSamedi;
				_current.DebutSamedi = value;
				IsDirty = true;

				ClearErrors("DebutSamedi");
				OnNotify("DebutSamedi");
			}
		}

		/// <summary>
		/// Represents a row in the DebutVendredi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DebutVendredi
		{
			get { return _current.DebutVendredi; }

			set
			{
				if (_current.DebutVendredi == value)
					return;

				DateTime? currentValue = _current.DebutVendredi;
				_current.DebutVendredi = value;
				IsDirty = true;

				ClearErrors("DebutVendredi");
				OnNotify("DebutVendredi");
			}
		}

		/// <summary>
		/// Represents a row in the DocumentRegieInterne column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean? DocumentRegieInterne
		{
			get { return _current.DocumentRegieInterne; }

			set
			{
				// For this nullable flag, null, false and true are three distinct values, and any
				// move between them marks the row dirty.
				if (_current.DocumentRegieInterne == value)
					return;

				Boolean? currentValue = _current.DocumentRegieInterne;
				_current.DocumentRegieInterne = value;
				IsDirty = true;

				ClearErrors("DocumentRegieInterne");
				OnNotify("DocumentRegieInterne");
			}
		}

		/// <summary>
		/// Represents a row in the Ecp column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Ecp
		{
			get { return _current.Ecp; }

			set
			{
				if (_current.Ecp == value)
					return;

				Boolean currentValue = _current.Ecp;
				_current.Ecp = value;
				IsDirty = true;

				ClearErrors("Ecp");
				OnNotify("Ecp");
			}
		}

		/// <summary>
		/// Represents a row in the ExemptionPaiementBase column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean ExemptionPaiementBase
		{
			get { return _current.ExemptionPaiementBase; }

			set
			{
				if (_current.ExemptionPaiementBase == value)
					return;

				Boolean currentValue = _current.ExemptionPaiementBase;
				_current.ExemptionPaiementBase = value;
				IsDirty = true;

				ClearErrors("ExemptionPaiementBase");
				OnNotify("ExemptionPaiementBase");
			}
		}

		/// <summary>
		/// Represents a row in the FinDimanche column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinDimanche
		{
			get { return _current.FinDimanche; }

			set
			{
				if (_current.FinDimanche == value)
					return;

				DateTime? currentValue = _current.FinDimanche;
				_current.FinDimanche = value;
				IsDirty = true;

				ClearErrors("FinDimanche");
				OnNotify("FinDimanche");
			}
		}

		/// <summary>
		/// Represents a row in the FinJeudi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinJeudi
		{
			get { return _current.FinJeudi; }

			set
			{
				if (_current.FinJeudi == value)
					return;

				DateTime? currentValue = _current.FinJeudi;
				_current.FinJeudi = value;
				IsDirty = true;

				ClearErrors("FinJeudi");
				OnNotify("FinJeudi");
			}
		}

		/// <summary>
		/// Represents a row in the FinLundi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinLundi
		{
			get { return _current.FinLundi; }

			set
			{
				if (_current.FinLundi == value)
					return;

				DateTime? currentValue = _current.FinLundi;
				_current.FinLundi = value;
				IsDirty = true;

				ClearErrors("FinLundi");
				OnNotify("FinLundi");
			}
		}

		/// <summary>
		/// Represents a row in the FinMardi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinMardi
		{
			get { return _current.FinMardi; }

			set
			{
				if (_current.FinMardi == value)
					return;

				DateTime? currentValue = _current.FinMardi;
				_current.FinMardi = value;
				IsDirty = true;

				ClearErrors("FinMardi");
				OnNotify("FinMardi");
			}
		}

		/// <summary>
		/// Represents a row in the FinMercredi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinMercredi
		{
			get { return _current.FinMercredi; }

			set
			{
				if (_current.FinMercredi == value)
					return;

				DateTime? currentValue = _current.FinMercredi;
				_current.FinMercredi = value;
				IsDirty = true;

				ClearErrors("FinMercredi");
				OnNotify("FinMercredi");
			}
		}

		/// <summary>
		/// Represents a row in the FinSamedi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinSamedi
		{
			get { return _current.FinSamedi; }

			set
			{
				if (_current.FinSamedi == value)
					return;

				DateTime? currentValue = _current.FinSamedi;
				_current.FinSamedi = value;
				IsDirty = true;

				ClearErrors("FinSamedi");
				OnNotify("FinSamedi");
			}
		}

		/// <summary>
		/// Represents a row in the FinVendredi column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? FinVendredi
		{
			get { return _current.FinVendredi; }

			set
			{
				if (_current.FinVendredi == value)
					return;

				DateTime? currentValue = _current.FinVendredi;
				_current.FinVendredi = value;
				IsDirty = true;

				ClearErrors("FinVendredi");
				OnNotify("FinVendredi");
			}
		}

		/// <summary>
		/// Represents a row in the Handicape column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Handicape
		{
			get { return _current.Handicape; }

			set
			{
				if (_current.Handicape == value)
					return;

				Boolean currentValue = _current.Handicape;
				_current.Handicape = value;
				IsDirty = true;

				ClearErrors("Handicape");
				OnNotify("Handicape");
			}
		}

		/// <summary>
		/// Represents the primary key in the Id column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32 Id
		{
			get { return _current.Id; }

			set
			{
				// Changing the key marks the row dirty like any other field. The next UPDATE then
				// writes the new id while still matching the row by _original.Id.
				if (_current.Id == value)
					return;

				Int32 currentValue = _current.Id;
				_current.Id = value;
				IsDirty = true;

				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		/// <summary>
		/// Represents a row in the IdCsg column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? IdCsg
		{
			get { return _current.IdCsg; }

			set
			{
				if (_current.IdCsg == value)
					return;

				Int32? currentValue = _current.IdCsg;
				_current.IdCsg = value;
				IsDirty = true;

				ClearErrors("IdCsg");
				OnNotify("IdCsg");
			}
		}

		/// <summary>
		/// Represents a row in the ImportKey column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String ImportKey
		{
			get { return _current.ImportKey; }

			set
			{
				// Same null-versus-empty handling as the other strings, with a 255-character limit
				// checked below.
				if ((_current.ImportKey == null ? "" : _current.ImportKey) == (value == null ? "" : value))
					return;

				if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
					return;

				String currentValue = _current.ImportKey;
				_current.ImportKey = value;
				IsDirty = true;

				ClearErrors("ImportKey");
				if (ImportKey != null && ImportKey.Length > Math.Min(Int32.MaxValue, 255))
					AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));

				OnNotify("ImportKey");
			}
		}

		/// <summary>
		/// Represents a row in the ImpMontantAnnuel column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public decimal? ImpMontantAnnuel
		{
			get { return _current.ImpMontantAnnuel; }

			set
			{
				// Decimal equality is by numeric value, so writing 1.00 over 1.0 is treated as no
				// change.
				if (_current.ImpMontantAnnuel == value)
					return;

				decimal? currentValue = _current.ImpMontantAnnuel;
				_current.ImpMontantAnnuel = value;
				IsDirty = true;

				ClearErrors("ImpMontantAnnuel");
				OnNotify("ImpMontantAnnuel");
			}
		}

		/// <summary>
		/// Represents a row in the ImpMontantSemaine column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public decimal? ImpMontantSemaine
		{
			get { return _current.ImpMontantSemaine; }

			set
			{
				if (_current.ImpMontantSemaine == value)
					return;

				decimal? currentValue = _current.ImpMontantSemaine;
				_current.ImpMontantSemaine = value;
				IsDirty = true;

				ClearErrors("ImpMontantSemaine");
				OnNotify("ImpMontantSemaine");
			}
		}

		/// <summary>
		/// Represents a row in the ImpNbPresence column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? ImpNbPresence
		{
			get { return _current.ImpNbPresence; }

			set
			{
				if (_current.ImpNbPresence == value)
					return;

				Int32? currentValue = _current.ImpNbPresence;
				_current.ImpNbPresence = value;
				IsDirty = true;

				ClearErrors("ImpNbPresence");
				OnNotify("ImpNbPresence");
			}
		}

		/// <summary>
		/// Represents a row in the InstallationId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? InstallationId
		{
			get { return _current.InstallationId; }

			set
			{
				if (_current.InstallationId == value)
					return;

				Int32? currentValue = _current.InstallationId;
				_current.InstallationId = value;
				IsDirty = true;
				// Fires the InstallationIdChanged action after the value and dirty flag are
				// updated, but before errors are cleared and OnNotify runs. A handler reading the
				// property sees the new value.
				OnInstallationIdChanged(currentValue, value);

				ClearErrors("InstallationId");
				OnNotify("InstallationId");
			}
		}

		/// <summary>
		/// Represents a row in the MesureTransitoire column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean MesureTransitoire
		{
			get { return _current.MesureTransitoire; }

			set
			{
				if (_current.MesureTransitoire == value)
					return;

				Boolean currentValue = _current.MesureTransitoire;
				_current.MesureTransitoire = value;
				IsDirty = true;

				ClearErrors("MesureTransitoire");
				OnNotify("MesureTransitoire");
			}
		}

		/// <summary>
		/// Represents a row in the MfId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String MfId
		{
			get { return _current.MfId; }

			set
			{
				if ((_current.MfId == null ? "" : _current.MfId) == (value == null ? "" : value))
					return;

				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value))
					return;

				String currentValue = _current.MfId;
				_current.MfId = value;
				IsDirty = true;
				// Fires the MfIdChanged action with the new value already stored, before this
				// field's 255-character check and before OnNotify.
				OnMfIdChanged(currentValue, value);

				ClearErrors("MfId");
				if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("MfId", String.Format(ErrorResources.ContentToLong, 255));

				OnNotify("MfId");
			}
		}

		/// <summary>
		/// Represents a row in the ModalitePaiement column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? ModalitePaiement
		{
			get { return _current.ModalitePaiement; }

			set
			{
				if (_current.ModalitePaiement == value)
					return;

				Int32? currentValue = _current.ModalitePaiement;
				_current.ModalitePaiement = value;
				IsDirty = true;

				ClearErrors("ModalitePaiement");
				OnNotify("ModalitePaiement");
			}
		}

		/// <summary>
		/// Represents a row in the ModePaiement column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? ModePaiement
		{
			get { return _current.ModePaiement; }

			set
			{
				if (_current.ModePaiement == value)
					return;

				Int32? currentValue = _current.ModePaiement;
				_current.ModePaiement = value;
				IsDirty = true;

				ClearErrors("ModePaiement");
				OnNotify("ModePaiement");
			}
		}

		/// <summary>
		/// Represents a row in the NombrePages column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32? NombrePages
		{
			get { return _current.NombrePages; }

			set
			{
				if (_current.NombrePages == value)
					return;

				Int32? currentValue = _current.NombrePages;
				_current.NombrePages = value;
				IsDirty = true;

				ClearErrors("NombrePages");
				OnNotify("NombrePages");
			}
		}

		/// <summary>
		/// Represents a row in the Note column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String Note
		{
			get { return _current.Note; }

			set
			{
				if ((_current.Note == null ? "" : _current.Note) == (value == null ? "" : value))
					return;

				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
					return;

				String currentValue = _current.Note;
				_current.Note = value;
				IsDirty = true;

				ClearErrors("Note");
				// Note allows up to 1000 characters; 1001 characters are stored but flagged.
				if (Note != null && Note.Length > Math.Min(Int32.MaxValue, 1000))
					AddError("Note", String.Format(ErrorResources.ContentToLong, 1000));

				OnNotify("Note");
			}
		}

		/// <summary>
		/// Represents a row in the NoteHoraire column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String NoteHoraire
		{
			get { return _current.NoteHoraire; }

			set
			{
				if ((_current.NoteHoraire == null ? "" : _current.NoteHoraire) == (value == null ? "" : value))
					return;

				if ((_current.NoteHoraire == "" ? null : _current.NoteHoraire) == (value == "" ? null : value))
					return;

				String currentValue = _current.NoteHoraire;
				_current.NoteHoraire = value;
				IsDirty = true;

				ClearErrors("NoteHoraire");
				if (NoteHoraire != null && NoteHoraire.Length > Math.Min(Int32.MaxValue, 1000))
					AddError("NoteHoraire", String.Format(ErrorResources.ContentToLong, 1000));

				OnNotify("NoteHoraire");
			}
		}

		/// <summary>
		/// Represents a row in the ParentAutreId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String ParentAutreId
		{
			get { return _current.ParentAutreId; }

			set
			{
				if ((_current.ParentAutreId == null ? "" : _current.ParentAutreId) == (value == null ? "" : value))
					return;

				if ((_current.ParentAutreId == "" ? null : _current.ParentAutreId) == (value == "" ? null : value))
					return;

				String currentValue = _current.ParentAutreId;
				_current.ParentAutreId = value;
				IsDirty = true;

				ClearErrors("ParentAutreId");
				if (ParentAutreId != null && ParentAutreId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("ParentAutreId", String.Format(ErrorResources.ContentToLong, 255));

				OnNotify("ParentAutreId");
			}
		}

		/// <summary>
		/// Represents a row in the ParentId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String ParentId
		{
			get { return _current.ParentId; }

			set
			{
				if ((_current.ParentId == null ? "" : _current.ParentId) == (value == null ? "" : value))
					return;

				if ((_current.ParentId == "" ? null : _current.ParentId) == (value == "" ? null : value))
					return;

				String currentValue = _current.ParentId;
				_current.ParentId = value;
				IsDirty = true;

				ClearErrors("ParentId");
				if (ParentId != null && ParentId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("ParentId", String.Format(ErrorResources.ContentToLong, 255));

				OnNotify("ParentId");
			}
		}

		/// <summary>
		/// Represents a row in the Pcr column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Pcr
		{
			get { return _current.Pcr; }

			set
			{
				if (_current.Pcr == value)
					return;

				Boolean currentValue = _current.Pcr;
				_current.Pcr = value;
				IsDirty = true;

				ClearErrors("Pcr");
				OnNotify("Pcr");
			}
		}

		/// <summary>
		/// Represents a row in the Periodicite column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Int32 Periodicite
		{
			get { return _current.Periodicite; }

			set
			{
				// Periodicite is a non-nullable int, so unlike the nullable ints here it can never
				// be set to null.
				if (_current.Periodicite == value)
					return;

				Int32 currentValue = _current.Periodicite;
				_current.Periodicite = value;
				IsDirty = true;

				ClearErrors("Periodicite");
				OnNotify("Periodicite");
			}
		}

		/// <summary>
		/// Represents a row in the PersonneId column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String PersonneId
		{
			get { return _current.PersonneId; }

			set
			{
				if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value))
					return;

				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;

				String currentValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;

				ClearErrors("PersonneId");
				if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));

				OnNotify("PersonneId");
			}
		}

		/// <summary>
		/// Represents a row in the PlaceRemplacant column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean? PlaceRemplacant
		{
			get { return _current.PlaceRemplacant; }

			set
			{
				if (_current.PlaceRemplacant == value)
					return;

				Boolean? currentValue = _current.PlaceRemplacant;
				_current.PlaceRemplacant = value;
				IsDirty = true;

				ClearErrors("PlaceRemplacant");
				OnNotify("PlaceRemplacant");
			}
		}

		/// <summary>
		/// Represents a row in the Plage column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String Plage
		{
			get { return _current.Plage; }

			set
			{
				if ((_current.Plage == null ? "" : _current.Plage) == (value == null ? "" : value))
					return;

				if ((_current.Plage == "" ? null : _current.Plage) == (value == "" ? null : value))
					return;

				String currentValue = _current.Plage;
				_current.Plage = value;
				IsDirty = true;

				ClearErrors("Plage");
				// The one-character limit makes any value longer than a single character an error,
				// e.g. "AB".
				if (Plage != null && Plage.Length > Math.Min(Int32.MaxValue, 1))
					AddError("Plage", String.Format(ErrorResources.ContentToLong, 1));

				OnNotify("Plage");
			}
		}

		/// <summary>
		/// Represents a row in the Plus20Jours column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public sbyte? Plus20Jours
		{
			get { return _current.Plus20Jours; }

			set
			{
				// Nullable sbyte comparison: null and 0 are different values, so switching between
				// them marks the row dirty.
				if (_current.Plus20Jours == value)
					return;

				sbyte? currentValue = _current.Plus20Jours;
				_current.Plus20Jours = value;
				IsDirty = true;

				ClearErrors("Plus20Jours");
				OnNotify("Plus20Jours");
			}
		}

		/// <summary>
		/// Represents a row in the Poupon column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Poupon
		{
			get { return _current.Poupon; }

			set
			{
				if (_current.Poupon == value)
					return;

				Boolean currentValue = _current.Poupon;
				_current.Poupon = value;
				IsDirty = true;

				ClearErrors("Poupon");
				OnNotify("Poupon");
			}
		}

		/// <summary>
		/// Represents a row in the PrecisionFrequentation column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public String PrecisionFrequentation
		{
			get { return _current.PrecisionFrequentation; }

			set
			{
				if ((_current.PrecisionFrequentation == null ? "" : _current.PrecisionFrequentation) == (value == null ? "" : value))
					return;

				if ((_current.PrecisionFrequentation == "" ? null : _current.PrecisionFrequentation) == (value == "" ? null : value))
					return;

				String currentValue = _current.PrecisionFrequentation;
				_current.PrecisionFrequentation = value;
				IsDirty = true;

				ClearErrors("PrecisionFrequentation");
				if (PrecisionFrequentation != null && PrecisionFrequentation.Length > Math.Min(Int32.MaxValue, 100))
					AddError("PrecisionFrequentation", String.Format(ErrorResources.ContentToLong, 100));

				OnNotify("PrecisionFrequentation");
			}
		}

		/// <summary>
		/// Represents a row in the Remplacant column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Remplacant
		{
			get { return _current.Remplacant; }

			set
			{
				if (_current.Remplacant == value)
					return;

				Boolean currentValue = _current.Remplacant;
				_current.Remplacant = value;
				IsDirty = true;

				ClearErrors("Remplacant");
				OnNotify("Remplacant");
			}
		}

		/// <summary>
		/// Represents a row in the Scolaire column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean Scolaire
		{
			get { return _current.Scolaire; }

			set
			{
				if (_current.Scolaire == value)
					return;

				Boolean currentValue = _current.Scolaire;
				_current.Scolaire = value;
				IsDirty = true;

				ClearErrors("Scolaire");
				OnNotify("Scolaire");
			}
		}

		/// <summary>
		/// Represents a row in the UseCalendar column.</summary>
		[DisplayAttribute(AutoGenerateField=false)]
		public Boolean UseCalendar
		{
			get { return _current.UseCalendar; }

			set
			{
				// Same equality guard, dirty flag and notification order as the other non-string
				// columns; no length rule applies.
				if (_current.UseCalendar == value)
					return;

				Boolean currentValue = _current.UseCalendar;
				_current.UseCalendar = value;
				IsDirty = true;

				ClearErrors("UseCalendar");
				OnNotify("UseCalendar");
			}
		}

		/// <summary>
		/// Occurs when a value has changed in a Field named InstallationId.
		/// </summary>
		public Action InstallationIdChanged { get; set; }

		/// <summary>
		/// Occurs when a value has changed in a Field named MfId.
		/// </summary>
		public Action MfIdChanged { get; set; }

		/// <summary>
		/// Invokes InstallationIdChanged only if it is set. The old and new values are received
		/// here, but the action takes no arguments, so a handler must read the property itself.
		/// </summary>
		void OnInstallationIdChanged(Int32? oldValue, Int32? newValue)
		{
			if (InstallationIdChanged != null)
				InstallationIdChanged();
		}

		/// <summary>
		/// Invokes MfIdChanged only if it is set, without passing on the old and new values it
		/// receives.
		/// </summary>
		void OnMfIdChanged(String oldValue, String newValue)
		{
			if (MfIdChanged != null)
				MfIdChanged();
		}
	}
}
