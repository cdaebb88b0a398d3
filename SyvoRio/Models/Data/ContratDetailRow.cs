/*
 * Maps records of the contrat_detail table (58 columns, most of them grouped by weekday) onto a
 * bindable row object that keeps its values in a private struct. The static LoadAsync overloads
 * build SQL text and send it through WebCommand. Each result column is read by ordinal into a new
 * row, and the finished list goes to the callback on the UI dispatcher. Property setters write
 * into the current record, mark the row dirty, refresh length errors and raise change
 * notifications; BeginEdit, CancelEdit and EndEdit snapshot and restore that record. SaveAsync
 * issues an INSERT or an UPDATE depending on RowState, DeleteAsync removes the record by id, and
 * the shared IsProcessing flag keeps a second save or delete from starting while one is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
namespace SyvoRio.Models.Data
{
	///<summary>
	///Enregistrement pour la table contrat_detail
	///</summary>
	public class ContratDetailRow : Row, IEditableObject
	{
		#region " Constructeurs, fermeture, clonage "

		/// <summary>
		/// Nombres de champs dans contrat_detail
		/// </summary>
		public const int FieldCount = 58;
		/// <summary>
		/// Nom de la table
		/// </summary>
		 public static string TableName = "contrat_detail t";
		/// <summary>
		/// Nom réel de la table
		/// </summary>
		 public static string RealTableName = "contrat_detail";
		/// <summary>
		/// Clause pour la sélection de la table
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.contrat_id,t.debut_dimanche,t.debut_jeudi,t.debut_lundi,t.debut_mardi,t.debut_mercredi,t.debut_samedi,t.debut_vendredi,t.dimanche,t.dimanche_ecp,t.dimanche_type,t.fin_dimanche,t.fin_jeudi,t.fin_lundi,t.fin_mardi,t.fin_mercredi,t.fin_samedi,t.fin_vendredi,t.id,t.import_key,t.installation_id,t.jeudi,t.jeudi_ecp,t.jeudi_type,t.lundi,t.lundi_ecp,t.lundi_type,t.mardi,t.mardi_ecp,t.mardi_type,t.mercredi,t.mercredi_ecp,t.mercredi_type,t.mf_id,t.note,t.periode1_dimanche,t.periode1_jeudi,t.periode1_lundi,t.periode1_mardi,t.periode1_mercredi,t.periode1_samedi,t.periode1_vendredi,t.periode2_dimanche,t.periode2_jeudi,t.periode2_lundi,t.periode2_mardi,t.periode2_mercredi,t.periode2_samedi,t.periode2_vendredi,t.samedi,t.samedi_ecp,t.samedi_type,t.semaine,t.service_id,t.vendredi,t.vendredi_ecp,t.vendredi_type";

		/// <summary>
		/// Validates the default record. Every string and nullable field is null, so the length
		/// checks in this class raise no error, and the int fields Id and the seven *Type fields
		/// start at 0.
		/// </summary>
		public ContratDetailRow()
		{
			Validate();
		}

		/// <summary>
		/// Boxed copy of _current taken by BeginEdit. Because the record is a struct, later setter
		/// calls change _current but not this copy. Null means no edit session is open, which is
		/// how BeginEdit and CancelEdit tell the states apart.
		/// </summary>
		private object _backup;
		/// <summary>
		/// Live values behind every mapped property. ContratDetailRecord is a struct, so assigning
		/// it to _original, _backup or a local copies all 58 fields, and those snapshots never
		/// follow later edits.
		/// </summary>
		private ContratDetailRecord _current;
		/// <summary> Holds the values of the row as last read from or written to the database. </summary>
		private ContratDetailRecord _original;
		/// <summary>
		/// IsDirty as it stood when BeginEdit ran. CancelEdit restores it, so a row that was clean
		/// before editing is clean again after a cancel, even though the setters set IsDirty during
		/// the edit.
		/// </summary>
		private bool _backupIsDirty;

		/// <summary>
		/// Only the first call of a session takes a snapshot; further calls before EndEdit or
		/// CancelEdit are ignored, so the snapshot keeps the state from the start of the session.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			// Runs after the snapshot is stored, so an override already sees the backup in place.
			OnBeginEdit();
		}

		/// <summary>
		/// Rolls the row back to the BeginEdit snapshot; with no open session it does nothing.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null) return;
			// Unboxes the snapshot back into _current, replacing every field edited since
			// BeginEdit, Id included.
			_current = (ContratDetailRecord)_backup;
			// Clearing the backup closes the session, so the next BeginEdit takes a fresh
			// snapshot.
			_backup = null;
			IsDirty = _backupIsDirty;
			// Setters recorded errors for the values typed during the edit; revalidating makes the
			// length errors match the restored values.
			Validate();
			// Notifies with an empty property name rather than once per field, since any of the 58
			// properties may have changed at once.
			OnNotify("");
		}

		/// <summary>
		/// Deletes the stored record whose id equals the current Id, then marks the row Deleted and
		/// clean before calling callback. While another save or delete on this row is still
		/// processing, it returns at once without calling callback.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing) return;
			IsProcessing = true;
			// Fabrication commande
			var command = new WebCommand() { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			// The WHERE uses _current.Id, so an Id that was changed but not yet saved is matched
			// by its new value, not by the one held in _original.
			command.ExecuteNonQuery(result =>
				{
					// On a server failure, IsProcessing is released before the exception is
					// rethrown so later calls are not blocked; RowState and IsDirty stay as they
					// were.
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					// SaveAsync skips Deleted rows, and with IsDirty false it also returns early,
					// so a later save never writes a deleted row back.
					RowState = RowState.Deleted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
		}

		/// <summary>
		/// Accepts the edits made since BeginEdit by dropping the snapshot. IsDirty keeps whatever
		/// the setters left, so the values still need SaveAsync to reach the database.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}

		/// <summary>
		/// Empty override of the hook that BeginEdit calls after taking its snapshot.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Raises RowChanged with this row as argument, and only when a handler is attached.
		/// </summary>
		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		//Charge contrat_detail dans une liste
		public static void LoadAsync(Action<List<ContratDetailRow>> callback, RowLoader<ContratDetailRow> rowLoader = null)
		{
			// Sélection depuis TableName si Sql est nul ou vide
			// Attention si la premier mot de la description sql est WHERE, ne pas mettre de `TableName t`
			var selectClause = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			// When the loader asks for Distinct, SELECT becomes SELECT DISTINCT. Replace rewrites
			// every occurrence, which for the default SelectClause is just its first word.
			selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			// The select list is followed either by " FROM contrat_detail t" or by the loader's
			// Sql text exactly as given, so a custom Sql must carry its own FROM clause and may
			// first append extra columns, as LoadGroupeAsync does. Rows are built off the
			// dispatcher and are handed back explicitly at the end.
			var command = new WebCommand()
			{
				CommandText = selectClause + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ?
					" FROM " + TableName : rowLoader.Sql),
				IsSynchronizedWithDispatcher = false
			};
			
			// Exécution asynchrone
			command.ExecuteReader(result =>
			{
				// Collects every row of the result; an empty result still reaches callback as an
				// empty list.
				var list = new List<ContratDetailRow>();
				using (var reader = result.ReadResult())
				{
					// Optional hook that reads columns beyond the 58 mapped ones into the row.
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Rows read from the database are marked Inserted. SaveAsync treats any
						// state other than Detached as already stored and saves such rows with
						// UPDATE rather than INSERT.
						var row = new ContratDetailRow() { RowState = RowState.Inserted };
			// Charge le record
			var record = new ContratDetailRecord();
			// Ordinals 0 to 57 follow the column order of SelectClause, which is alphabetical by
			// column name. A loader that supplies its own Select must return the same columns in
			// the same order.
			record.BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0);
			record.ContratId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1);
			record.DebutDimanche = reader.IsDbNull(2) ? (DateTime?)null : reader.GetDateTime(2);
			record.DebutJeudi = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3);
			record.DebutLundi = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4);
			record.DebutMardi = reader.IsDbNull(5) ? (DateTime?)null : reader.GetDateTime(5);
			record.DebutMercredi = reader.IsDbNull(6) ? (DateTime?)null : reader.GetDateTime(6);
			record.DebutSamedi = reader.IsDbNull(7) ? (DateTime?)null : reader.GetDateTime(7);
			record.DebutVendredi = reader.IsDbNull(8) ? (DateTime?)null : reader.GetDateTime(8);
			record.Dimanche = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9);
			record.DimancheEcp = reader.IsDbNull(10) ? (decimal?)null : reader.GetDecimal(10);
			// The seven *Type columns (11, 24, 27, 30, 33, 52, 57) and id (19) are read without an
			// IsDbNull check, matching their non-nullable int fields in the record.
			record.DimancheType = reader.GetInt32(11);
			record.FinDimanche = reader.IsDbNull(12) ? (DateTime?)null : reader.GetDateTime(12);
			record.FinJeudi = reader.IsDbNull(13) ? (DateTime?)null : reader.GetDateTime(13);
			record.FinLundi = reader.IsDbNull(14) ? (DateTime?)null : reader.GetDateTime(14);
			record.FinMardi = reader.IsDbNull(15) ? (DateTime?)null : reader.GetDateTime(15);
			record.FinMercredi = reader.IsDbNull(16) ? (DateTime?)null : reader.GetDateTime(16);
			record.FinSamedi = reader.IsDbNull(17) ? (DateTime?)null : reader.GetDateTime(17);
			record.FinVendredi = reader.IsDbNull(18) ? (DateTime?)null : reader.GetDateTime(18);
			// The loaded id becomes _original.Id below and serves as the filter of any later
			// UPDATE.
			record.Id = reader.GetInt32(19);
			record.ImportKey = reader.IsDbNull(20) ? null : reader.GetString(20);
			record.InstallationId = reader.IsDbNull(21) ? (int?)null : reader.GetInt32(21);
			record.Jeudi = reader.IsDbNull(22) ? (int?)null : reader.GetInt32(22);
			record.JeudiEcp = reader.IsDbNull(23) ? (decimal?)null : reader.GetDecimal(23);
			record.JeudiType = reader.GetInt32(24);
			record.Lundi = reader.IsDbNull(25) ? (int?)null : reader.GetInt32(25);
			record.LundiEcp = reader.IsDbNull(26) ? (decimal?)null : reader.GetDecimal(26);
			record.LundiType = reader.GetInt32(27);
			record.Mardi = reader.IsDbNull(28) ? (int?)null : reader.GetInt32(28);
			record.MardiEcp = reader.IsDbNull(29) ? (decimal?)null : reader.GetDecimal(29);
			record.MardiType = reader.GetInt32(30);
			record.Mercredi = reader.IsDbNull(31) ? (int?)null : reader.GetInt32(31);
			record.MercrediEcp = reader.IsDbNull(32) ? (decimal?)null : reader.GetDecimal(32);
			record.MercrediType = reader.GetInt32(33);
			record.MfId = reader.IsDbNull(34) ? null : reader.GetString(34);
			record.Note = reader.IsDbNull(35) ? null : reader.GetString(35);
			record.Periode1Dimanche = reader.IsDbNull(36) ? null : reader.GetString(36);
			record.Periode1Jeudi = reader.IsDbNull(37) ? null : reader.GetString(37);
			record.Periode1Lundi = reader.IsDbNull(38) ? null : reader.GetString(38);
			record.Periode1Mardi = reader.IsDbNull(39) ? null : reader.GetString(39);
			record.Periode1Mercredi = reader.IsDbNull(40) ? null : reader.GetString(40);
			record.Periode1Samedi = reader.IsDbNull(41) ? null : reader.GetString(41);
			record.Periode1Vendredi = reader.IsDbNull(42) ? null : reader.GetString(42);
			record.Periode2Dimanche = reader.IsDbNull(43) ? null : reader.GetString(43);
			record.Periode2Jeudi = reader.IsDbNull(44) ? null : reader.GetString(44);
			record.Periode2Lundi = reader.IsDbNull(45) ? null : reader.GetString(45);
			record.Periode2Mardi = reader.IsDbNull(46) ? null : reader.GetString(46);
			record.Periode2Mercredi = reader.IsDbNull(47) ? null : reader.GetString(47);
			record.Periode2Samedi = reader.IsDbNull(48) ? null : reader.GetString(48);
			record.Periode2Vendredi = reader.IsDbNull(49) ? null : reader.GetString(49);
			record.Samedi = reader.IsDbNull(50) ? (int?)null : reader.GetInt32(50);
			record.SamediEcp = reader.IsDbNull(51) ? (decimal?)null : reader.GetDecimal(51);
			record.SamediType = reader.GetInt32(52);
			record.Semaine = reader.IsDbNull(53) ? (int?)null : reader.GetInt32(53);
			record.ServiceId = reader.IsDbNull(54) ? (int?)null : reader.GetInt32(54);
			record.Vendredi = reader.IsDbNull(55) ? (int?)null : reader.GetInt32(55);
			record.VendrediEcp = reader.IsDbNull(56) ? (decimal?)null : reader.GetDecimal(56);
			record.VendrediType = reader.GetInt32(57);
			// Copies the filled struct into the row without going through the setters, so loading
			// sets no IsDirty flag, records no errors and raises no notifications.
			row._current = record;
			// Call selector and validate
			if (selector != null) selector(reader, row);
			row.Validate();
			// Reset after the selector and Validate, so a freshly loaded row never counts as
			// having unsaved edits.
			row.IsDirty = false;
			// Struct copy: the loaded values become the baseline whose Id a later UPDATE uses in
			// its WHERE clause.
			row._original = row._current;
			list.Add(row);
					}
				}
				// Posts the callback to the UI dispatcher so callers may bind the list directly;
				// by then the reader has already been disposed.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// A clean row or a Deleted row only runs callback, a Detached row is inserted, and a row
		/// in any other state is updated. As with DeleteAsync, a call made while IsProcessing is
		/// set returns without calling callback.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			// Rien à sauver
			if (!IsDirty)
			{
				// A clean row has nothing to send, but the callback still runs so callers can
				// chain on it.
				if (callback != null) callback();
				return;
			}
			// Deleted rows are never written back; the callback still runs so callers continue
			// normally.
			if (RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}
			// Set before the command is sent and cleared in the response handler on success or
			// failure, which keeps saves and deletes on this row one at a time.
			IsProcessing = true;
			var command = new WebCommand();
			// Detached rows have no stored record yet; any other state (in practice Inserted) has
			// one to update.
			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`contrat_id`,`debut_dimanche`,`debut_jeudi`,`debut_lundi`,`debut_mardi`,`debut_mercredi`,`debut_samedi`,`debut_vendredi`,`dimanche`,`dimanche_ecp`,`dimanche_type`,`fin_dimanche`,`fin_jeudi`,`fin_lundi`,`fin_mardi`,`fin_mercredi`,`fin_samedi`,`fin_vendredi`,`id`,`import_key`,`installation_id`,`jeudi`,`jeudi_ecp`,`jeudi_type`,`lundi`,`lundi_ecp`,`lundi_type`,`mardi`,`mardi_ecp`,`mardi_type`,`mercredi`,`mercredi_ecp`,`mercredi_type`,`mf_id`,`note`,`periode1_dimanche`,`periode1_jeudi`,`periode1_lundi`,`periode1_mardi`,`periode1_mercredi`,`periode1_samedi`,`periode1_vendredi`,`periode2_dimanche`,`periode2_jeudi`,`periode2_lundi`,`periode2_mardi`,`periode2_mercredi`,`periode2_samedi`,`periode2_vendredi`,`samedi`,`samedi_ecp`,`samedi_type`,`semaine`,`service_id`,`vendredi`,`vendredi_ecp`,`vendredi_type`) VALUES (" + _current.BcId.ToSql() + "," + _current.ContratId.ToSql() + "," + _current.DebutDimanche.ToSql() + "," + _current.DebutJeudi.ToSql() + "," + _current.DebutLundi.ToSql() + "," + _current.DebutMardi.ToSql() + "," + _current.DebutMercredi.ToSql() + "," + _current.DebutSamedi.ToSql() + "," + _current.DebutVendredi.ToSql() + "," + _current.Dimanche.ToSql() + "," + _current.DimancheEcp.ToSql() + "," + _current.DimancheType.ToSql() + "," + _current.FinDimanche.ToSql() + "," + _current.FinJeudi.ToSql() + "," + _current.FinLundi.ToSql() + "," + _current.FinMardi.ToSql() + "," + _current.FinMercredi.ToSql() + "," + _current.FinSamedi.ToSql() + "," + _current.FinVendredi.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImportKey.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Jeudi.ToSql() + "," + _current.JeudiEcp.ToSql() + "," + _current.JeudiType.ToSql() + "," + _current.Lundi.ToSql() + "," + _current.LundiEcp.ToSql() + "," + _current.LundiType.ToSql() + "," + _current.Mardi.ToSql() + "," + _current.MardiEcp.ToSql() + "," + _current.MardiType.ToSql() + "," + _current.Mercredi.ToSql() + "," + _current.MercrediEcp.ToSql() + "," + _current.MercrediType.ToSql() + "," + _current.MfId.ToSql() + "," + _current.Note.ToSql() + "," + _current.Periode1Dimanche.ToSql() + "," + _current.Periode1Jeudi.ToSql() + "," + _current.Periode1Lundi.ToSql() + "," + _current.Periode1Mardi.ToSql() + "," + _current.Periode1Mercredi.ToSql() + "," + _current.Periode1Samedi.ToSql() + "," + _current.Periode1Vendredi.ToSql() + "," + _current.Periode2Dimanche.ToSql() + "," + _current.Periode2Jeudi.ToSql() + "," + _current.Periode2Lundi.ToSql() + "," + _current.Periode2Mardi.ToSql() + "," + _current.Periode2Mercredi.ToSql() + "," + _current.Periode2Samedi.ToSql() + "," + _current.Periode2Vendredi.ToSql() + "," + _current.Samedi.ToSql() + "," + _current.SamediEcp.ToSql() + "," + _current.SamediType.ToSql() + "," + _current.Semaine.ToSql() + "," + _current.ServiceId.ToSql() + "," + _current.Vendredi.ToSql() + "," + _current.VendrediEcp.ToSql() + "," + _current.VendrediType.ToSql() + ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result =>
				{
					// Storing the returned key through the Id setter marks the row dirty and
					// notifies "Id"; IsDirty is reset a few lines below.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					// Taken after Id is assigned, so _original carries the database key and the
					// next UPDATE targets it.
					_original = _current;
					// From now on the row counts as stored, so the next SaveAsync issues an
					// UPDATE.
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
			else
			{
				// Writes every column, id included, but filters on _original.Id, the key last
				// loaded or saved. Example: a row loaded with Id 12 whose Id is then set to 15
				// sends SET ... `id`=15 ... WHERE `id` = 12, which moves the record to the new
				// key.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`contrat_id`=" + _current.ContratId.ToSql() + ",`debut_dimanche`=" + _current.DebutDimanche.ToSql() + ",`debut_jeudi`=" + _current.DebutJeudi.ToSql() + ",`debut_lundi`=" + _current.DebutLundi.ToSql() + ",`debut_mardi`=" + _current.DebutMardi.ToSql() + ",`debut_mercredi`=" + _current.DebutMercredi.ToSql() + ",`debut_samedi`=" + _current.DebutSamedi.ToSql() + ",`debut_vendredi`=" + _current.DebutVendredi.ToSql() + ",`dimanche`=" + _current.Dimanche.ToSql() + ",`dimanche_ecp`=" + _current.DimancheEcp.ToSql() + ",`dimanche_type`=" + _current.DimancheType.ToSql() + ",`fin_dimanche`=" + _current.FinDimanche.ToSql() + ",`fin_jeudi`=" + _current.FinJeudi.ToSql() + ",`fin_lundi`=" + _current.FinLundi.ToSql() + ",`fin_mardi`=" + _current.FinMardi.ToSql() + ",`fin_mercredi`=" + _current.FinMercredi.ToSql() + ",`fin_samedi`=" + _current.FinSamedi.ToSql() + ",`fin_vendredi`=" + _current.FinVendredi.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`import_key`=" + _current.ImportKey.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`jeudi`=" + _current.Jeudi.ToSql() + ",`jeudi_ecp`=" + _current.JeudiEcp.ToSql() + ",`jeudi_type`=" + _current.JeudiType.ToSql() + ",`lundi`=" + _current.Lundi.ToSql() + ",`lundi_ecp`=" + _current.LundiEcp.ToSql() + ",`lundi_type`=" + _current.LundiType.ToSql() + ",`mardi`=" + _current.Mardi.ToSql() + ",`mardi_ecp`=" + _current.MardiEcp.ToSql() + ",`mardi_type`=" + _current.MardiType.ToSql() + ",`mercredi`=" + _current.Mercredi.ToSql() + ",`mercredi_ecp`=" + _current.MercrediEcp.ToSql() + ",`mercredi_type`=" + _current.MercrediType.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`periode1_dimanche`=" + _current.Periode1Dimanche.ToSql() + ",`periode1_jeudi`=" + _current.Periode1Jeudi.ToSql() + ",`periode1_lundi`=" + _current.Periode1Lundi.ToSql() + ",`periode1_mardi`=" + _current.Periode1Mardi.ToSql() + ",`periode1_mercredi`=" + _current.Periode1Mercredi.ToSql() + ",`periode1_samedi`=" + _current.Periode1Samedi.ToSql() + ",`periode1_vendredi`=" + _current.Periode1Vendredi.ToSql() + ",`periode2_dimanche`=" + _current.Periode2Dimanche.ToSql() + ",`periode2_jeudi`=" + _current.Periode2Jeudi.ToSql() + ",`periode2_lundi`=" + _current.Periode2Lundi.ToSql() + ",`periode2_mardi`=" + _current.Periode2Mardi.ToSql() + ",`periode2_mercredi`=" + _current.Periode2Mercredi.ToSql() + ",`periode2_samedi`=" + _current.Periode2Samedi.ToSql() + ",`periode2_vendredi`=" + _current.Periode2Vendredi.ToSql() + ",`samedi`=" + _current.Samedi.ToSql() + ",`samedi_ecp`=" + _current.SamediEcp.ToSql() + ",`samedi_type`=" + _current.SamediType.ToSql() + ",`semaine`=" + _current.Semaine.ToSql() + ",`service_id`=" + _current.ServiceId.ToSql() + ",`vendredi`=" + _current.Vendredi.ToSql() + ",`vendredi_ecp`=" + _current.VendrediEcp.ToSql() + ",`vendredi_type`=" + _current.VendrediType.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
				// Copy of the values actually sent. Edits made while the request is in flight
				// change _current but not this copy, so _original matches what the database holds.
				var saved = _current;
				command.ExecuteNonQuery(result =>
				{
					// On failure only IsProcessing is reset; _original, RowState and IsDirty keep
					// their earlier values, so a retry sends the same UPDATE filter.
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					// Becomes the baseline for the WHERE clause of the next UPDATE.
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
		}

		#endregion
		
		#region " Validation "
		/// <summary>
		/// Checks the string fields against their column limits after the base checks: 255 for
		/// ImportKey and MfId, 1000 for Note and 10 for each of the fourteen Periode fields.
		/// Math.Min(int.MaxValue, n) is simply n. A Note of 1001 characters gets a ContentToLong
		/// error formatted with 1000, a Note of exactly 1000 passes, and null strings are skipped.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			// ImportKey
			if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255)) AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
			// MfId
			if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 255)) AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
			// Note
			if (Note != null && Note.Length > Math.Min(int.MaxValue, 1000)) AddError("Note", string.Format(ErrorResources.ContentToLong, 1000));
			// Periode1Dimanche
			if (Periode1Dimanche != null && Periode1Dimanche.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Dimanche", string.Format(ErrorResources.ContentToLong, 10));
			// Periode1Jeudi
			if (Periode1Jeudi != null && Periode1Jeudi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Jeudi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode1Lundi
			if (Periode1Lundi != null && Periode1Lundi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Lundi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode1Mardi
			if (Periode1Mardi != null && Periode1Mardi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Mardi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode1Mercredi
			if (Periode1Mercredi != null && Periode1Mercredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Mercredi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode1Samedi
			if (Periode1Samedi != null && Periode1Samedi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Samedi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode1Vendredi
			if (Periode1Vendredi != null && Periode1Vendredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Vendredi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Dimanche
			if (Periode2Dimanche != null && Periode2Dimanche.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Dimanche", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Jeudi
			if (Periode2Jeudi != null && Periode2Jeudi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Jeudi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Lundi
			if (Periode2Lundi != null && Periode2Lundi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Lundi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Mardi
			if (Periode2Mardi != null && Periode2Mardi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Mardi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Mercredi
			if (Periode2Mercredi != null && Periode2Mercredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Mercredi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Samedi
			if (Periode2Samedi != null && Periode2Samedi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Samedi", string.Format(ErrorResources.ContentToLong, 10));
			// Periode2Vendredi
			if (Periode2Vendredi != null && Periode2Vendredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Vendredi", string.Format(ErrorResources.ContentToLong, 10));
		}
		#endregion" Validations "

		#region " Properties "
		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			set
			{
				var oldValue = _current.BcId;
				// Lifted nullable comparison: null equals null, while null and any number differ,
				// so setting null over a value counts as a change.
				if (oldValue == value) return;
				_current.BcId = value;
				IsDirty = true;
				// Drops any error stored under this name, whether it came from Validate or from an
				// earlier set.
				ClearErrors("BcId");
				// Raised last, once the value and the errors are both updated, so bound controls
				// see a consistent state.
				OnNotify("BcId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? ContratId
		{
			get { return _current.ContratId; }
			set
			{
				var oldValue = _current.ContratId;
				if (oldValue == value) return;
				_current.ContratId = value;
				IsDirty = true;
				ClearErrors("ContratId");
				OnNotify("ContratId");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutDimanche
		{
			get { return _current.DebutDimanche; }
			set
			{
				var oldValue = _current.DebutDimanche;
				if (oldValue == value) return;
				_current.DebutDimanche = value;
				IsDirty = true;
				ClearErrors("DebutDimanche");
				OnNotify("DebutDimanche");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutJeudi
		{
			get { return _current.DebutJeudi; }
			set
			{
				var oldValue = _current.DebutJeudi;
				if (oldValue == value) return;
				_current.DebutJeudi = value;
				IsDirty = true;
				ClearErrors("DebutJeudi");
				OnNotify("DebutJeudi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutLundi
		{
			get { return _current.DebutLundi; }
			set
			{
				var oldValue = _current.DebutLundi;
				if (oldValue == value) return;
				_current.DebutLundi = value;
				IsDirty = true;
				ClearErrors("DebutLundi");
				OnNotify("DebutLundi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutMardi
		{
			get { return _current.DebutMardi; }
			set
			{
				var oldValue = _current.DebutMardi;
				if (oldValue == value) return;
				_current.DebutMardi = value;
				IsDirty = true;
				ClearErrors("DebutMardi");
				OnNotify("DebutMardi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutMercredi
		{
			get { return _current.DebutMercredi; }
			set
			{
				var oldValue = _current.DebutMercredi;
				if (oldValue == value) return;
				_current.DebutMercredi = value;
				IsDirty = true;
				ClearErrors("DebutMercredi");
				OnNotify("DebutMercredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutSamedi
		{
			get { return _current.DebutSamedi; }
			set
			{
				var oldValue = _current.DebutSamedi;
				if (oldValue == value) return;
				_current.DebutSamedi = value;
				IsDirty = true;
				ClearErrors("DebutSamedi");
				OnNotify("DebutSamedi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? DebutVendredi
		{
			get { return _current.DebutVendredi; }
			set
			{
				var oldValue = _current.DebutVendredi;
				if (oldValue == value) return;
				_current.DebutVendredi = value;
				IsDirty = true;
				ClearErrors("DebutVendredi");
				OnNotify("DebutVendredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Dimanche
		{
			get { return _current.Dimanche; }
			set
			{
				var oldValue = _current.Dimanche;
				if (oldValue == value) return;
				_current.Dimanche = value;
				IsDirty = true;
				ClearErrors("Dimanche");
				OnNotify("Dimanche");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? DimancheEcp
		{
			get { return _current.DimancheEcp; }
			set
			{
				var oldValue = _current.DimancheEcp;
				if (oldValue == value) return;
				_current.DimancheEcp = value;
				IsDirty = true;
				ClearErrors("DimancheEcp");
				OnNotify("DimancheEcp");
			}
		}

		/// <summary>
		/// Non-nullable int, so a new row holds 0 and there is no null state. Here the equality
		/// test runs before oldValue is read, with the same outcome as in the nullable setters.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int DimancheType
		{
			get { return _current.DimancheType; }
			set
			{
				if (_current.DimancheType == value) return;
				var oldValue = _current.DimancheType;
				_current.DimancheType = value;
				IsDirty = true;
				ClearErrors("DimancheType");
				OnNotify("DimancheType");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinDimanche
		{
			get { return _current.FinDimanche; }
			set
			{
				var oldValue = _current.FinDimanche;
				if (oldValue == value) return;
				_current.FinDimanche = value;
				IsDirty = true;
				ClearErrors("FinDimanche");
				OnNotify("FinDimanche");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinJeudi
		{
			get { return _current.FinJeudi; }
			set
			{
				var oldValue = _current.FinJeudi;
				if (oldValue == value) return;
				_current.FinJeudi = value;
				IsDirty = true;
				ClearErrors("FinJeudi");
				OnNotify("FinJeudi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinLundi
		{
			get { return _current.FinLundi; }
			set
			{
				var oldValue = _current.FinLundi;
				if (oldValue == value) return;
				_current.FinLundi = value;
				IsDirty = true;
				ClearErrors("FinLundi");
				OnNotify("FinLundi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinMardi
		{
			get { return _current.FinMardi; }
			set
			{
				var oldValue = _current.FinMardi;
				if (oldValue == value) return;
				_current.FinMardi = value;
				IsDirty = true;
				ClearErrors("FinMardi");
				OnNotify("FinMardi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinMercredi
		{
			get { return _current.FinMercredi; }
			set
			{
				var oldValue = _current.FinMercredi;
				if (oldValue == value) return;
				_current.FinMercredi = value;
				IsDirty = true;
				ClearErrors("FinMercredi");
				OnNotify("FinMercredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinSamedi
		{
			get { return _current.FinSamedi; }
			set
			{
				var oldValue = _current.FinSamedi;
				if (oldValue == value) return;
				_current.FinSamedi = value;
				IsDirty = true;
				ClearErrors("FinSamedi");
				OnNotify("FinSamedi");
			}
		}

		[Display(AutoGenerateField = false)]
		public DateTime? FinVendredi
		{
			get { return _current.FinVendredi; }
			set
			{
				var oldValue = _current.FinVendredi;
				if (oldValue == value) return;
				_current.FinVendredi = value;
				IsDirty = true;
				ClearErrors("FinVendredi");
				OnNotify("FinVendredi");
			}
		}

		/// <summary>
		/// Key column. SaveAsync sets it from LAST_INSERT_ID() after an insert. Changing it on a
		/// stored row makes the next UPDATE move the record from _original.Id to the new value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if (_current.Id == value) return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		/// <summary>
		/// String setters treat null and the empty string as the same value. They also recheck the
		/// length limit right after clearing errors, so an over-long entry is flagged at once
		/// rather than on the next Validate.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string ImportKey
		{
			get { return _current.ImportKey; }
			set
			{
				// Example: a stored null and an incoming "" both coalesce to "", so the setter
				// returns and the row stays clean; a stored "A" and an incoming null differ, so
				// null is stored.
				if ((_current.ImportKey ?? "") == (value ?? "")) return;
				if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value)) return;
				var oldValue = _current.ImportKey;
				_current.ImportKey = value;
				IsDirty = true;
				ClearErrors("ImportKey");
				// Same 255-character limit that Validate applies; the value is kept even when too
				// long, and only an error is recorded.
				if (ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue, 255)) AddError("ImportKey", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ImportKey");
			}
		}

		/// <summary>
		/// Besides the usual updates, this setter fires InstallationIdChanged.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? InstallationId
		{
			get { return _current.InstallationId; }
			set
			{
				var oldValue = _current.InstallationId;
				if (oldValue == value) return;
				_current.InstallationId = value;
				IsDirty = true;
				// Runs after the new value is stored but before errors are cleared and the
				// notification is raised, so a handler reading InstallationId already sees the new
				// value.
				OnInstallationIdChanged(oldValue, value);
				ClearErrors("InstallationId");
				OnNotify("InstallationId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Jeudi
		{
			get { return _current.Jeudi; }
			set
			{
				var oldValue = _current.Jeudi;
				if (oldValue == value) return;
				_current.Jeudi = value;
				IsDirty = true;
				ClearErrors("Jeudi");
				OnNotify("Jeudi");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? JeudiEcp
		{
			get { return _current.JeudiEcp; }
			set
			{
				var oldValue = _current.JeudiEcp;
				if (oldValue == value) return;
				_current.JeudiEcp = value;
				IsDirty = true;
				ClearErrors("JeudiEcp");
				OnNotify("JeudiEcp");
			}
		}

		[Display(AutoGenerateField = false)]
		public int JeudiType
		{
			get { return _current.JeudiType; }
			set
			{
				if (_current.JeudiType == value) return;
				var oldValue = _current.JeudiType;
				_current.JeudiType = value;
				IsDirty = true;
				ClearErrors("JeudiType");
				OnNotify("JeudiType");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Lundi
		{
			get { return _current.Lundi; }
			set
			{
				var oldValue = _current.Lundi;
				if (oldValue == value) return;
				_current.Lundi = value;
				IsDirty = true;
				ClearErrors("Lundi");
				OnNotify("Lundi");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? LundiEcp
		{
			get { return _current.LundiEcp; }
			set
			{
				var oldValue = _current.LundiEcp;
				if (oldValue == value) return;
				_current.LundiEcp = value;
				IsDirty = true;
				ClearErrors("LundiEcp");
				OnNotify("LundiEcp");
			}
		}

		[Display(AutoGenerateField = false)]
		public int LundiType
		{
			get { return _current.LundiType; }
			set
			{
				if (_current.LundiType == value) return;
				var oldValue = _current.LundiType;
				_current.LundiType = value;
				IsDirty = true;
				ClearErrors("LundiType");
				OnNotify("LundiType");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Mardi
		{
			get { return _current.Mardi; }
			set
			{
				var oldValue = _current.Mardi;
				if (oldValue == value) return;
				_current.Mardi = value;
				IsDirty = true;
				ClearErrors("Mardi");
				OnNotify("Mardi");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? MardiEcp
		{
			get { return _current.MardiEcp; }
			set
			{
				var oldValue = _current.MardiEcp;
				if (oldValue == value) return;
				_current.MardiEcp = value;
				IsDirty = true;
				ClearErrors("MardiEcp");
				OnNotify("MardiEcp");
			}
		}

		[Display(AutoGenerateField = false)]
		public int MardiType
		{
			get { return _current.MardiType; }
			set
			{
				if (_current.MardiType == value) return;
				var oldValue = _current.MardiType;
				_current.MardiType = value;
				IsDirty = true;
				ClearErrors("MardiType");
				OnNotify("MardiType");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Mercredi
		{
			get { return _current.Mercredi; }
			set
			{
				var oldValue = _current.Mercredi;
				if (oldValue == value) return;
				_current.Mercredi = value;
				IsDirty = true;
				ClearErrors("Mercredi");
				OnNotify("Mercredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? MercrediEcp
		{
			get { return _current.MercrediEcp; }
			set
			{
				var oldValue = _current.MercrediEcp;
				if (oldValue == value) return;
				_current.MercrediEcp = value;
				IsDirty = true;
				ClearErrors("MercrediEcp");
				OnNotify("MercrediEcp");
			}
		}

		[Display(AutoGenerateField = false)]
		public int MercrediType
		{
			get { return _current.MercrediType; }
			set
			{
				if (_current.MercrediType == value) return;
				var oldValue = _current.MercrediType;
				_current.MercrediType = value;
				IsDirty = true;
				ClearErrors("MercrediType");
				OnNotify("MercrediType");
			}
		}

		/// <summary>
		/// Uses the same null/empty equivalence and 255-character check as ImportKey, and also
		/// fires MfIdChanged.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string MfId
		{
			get { return _current.MfId; }
			set
			{
				if ((_current.MfId ?? "") == (value ?? "")) return;
				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value)) return;
				var oldValue = _current.MfId;
				_current.MfId = value;
				IsDirty = true;
				// Called after the new value is stored but before ClearErrors, so the handler sees
				// the new MfId while errors recorded for the previous value may still be present.
				OnMfIdChanged(oldValue, value);
				ClearErrors("MfId");
				if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 255)) AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("MfId");
			}
		}

		/// <summary>
		/// Free-text field limited to 1000 characters, checked on each change and again in
		/// Validate.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Note
		{
			get { return _current.Note; }
			set
			{
				if ((_current.Note ?? "") == (value ?? "")) return;
				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;
				var oldValue = _current.Note;
				_current.Note = value;
				IsDirty = true;
				ClearErrors("Note");
				// Example: a 1001-character note is stored but gets an error formatted with 1000;
				// shortening it to 1000 characters clears the error on that set.
				if (Note != null && Note.Length > Math.Min(int.MaxValue, 1000)) AddError("Note", string.Format(ErrorResources.ContentToLong, 1000));
				OnNotify("Note");
			}
		}

		/// <summary>
		/// All fourteen Periode properties share this shape with a 10-character limit; an
		/// 11-character value is stored and flagged, not rejected.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Periode1Dimanche
		{
			get { return _current.Periode1Dimanche; }
			set
			{
				if ((_current.Periode1Dimanche ?? "") == (value ?? "")) return;
				if ((_current.Periode1Dimanche == "" ? null : _current.Periode1Dimanche) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Dimanche;
				_current.Periode1Dimanche = value;
				IsDirty = true;
				ClearErrors("Periode1Dimanche");
				if (Periode1Dimanche != null && Periode1Dimanche.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Dimanche", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Dimanche");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode1Jeudi
		{
			get { return _current.Periode1Jeudi; }
			set
			{
				if ((_current.Periode1Jeudi ?? "") == (value ?? "")) return;
				if ((_current.Periode1Jeudi == "" ? null : _current.Periode1Jeudi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Jeudi;
				_current.Periode1Jeudi = value;
				IsDirty = true;
				ClearErrors("Periode1Jeudi");
				if (Periode1Jeudi != null && Periode1Jeudi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Jeudi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Jeudi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode1Lundi
		{
			get { return _current.Periode1Lundi; }
			set
			{
				if ((_current.Periode1Lundi ?? "") == (value ?? "")) return;
				if ((_current.Periode1Lundi == "" ? null : _current.Periode1Lundi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Lundi;
				_current.Periode1Lundi = value;
				IsDirty = true;
				ClearErrors("Periode1Lundi");
				if (Periode1Lundi != null && Periode1Lundi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Lundi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Lundi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode1Mardi
		{
			get { return _current.Periode1Mardi; }
			set
			{
				if ((_current.Periode1Mardi ?? "") == (value ?? "")) return;
				if ((_current.Periode1Mardi == "" ? null : _current.Periode1Mardi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Mardi;
				_current.Periode1Mardi = value;
				IsDirty = true;
				ClearErrors("Periode1Mardi");
				if (Periode1Mardi != null && Periode1Mardi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Mardi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Mardi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode1Mercredi
		{
			get { return _current.Periode1Mercredi; }
			set
			{
				if ((_current.Periode1Mercredi ?? "") == (value ?? "")) return;
				if ((_current.Periode1Mercredi == "" ? null : _current.Periode1Mercredi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Mercredi;
				_current.Periode1Mercredi = value;
				IsDirty = true;
				ClearErrors("Periode1Mercredi");
				if (Periode1Mercredi != null && Periode1Mercredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Mercredi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Mercredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode1Samedi
		{
			get { return _current.Periode1Samedi; }
			set
			{
				if ((_current.Periode1Samedi ?? "") == (value ?? "")) return;
				if ((_current.Periode1Samedi == "" ? null : _current.Periode1Samedi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Samedi;
				_current.Periode1Samedi = value;
				IsDirty = true;
				ClearErrors("Periode1Samedi");
				if (Periode1Samedi != null && Periode1Samedi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Samedi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Samedi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode1Vendredi
		{
			get { return _current.Periode1Vendredi; }
			set
			{
				if ((_current.Periode1Vendredi ?? "") == (value ?? "")) return;
				if ((_current.Periode1Vendredi == "" ? null : _current.Periode1Vendredi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode1Vendredi;
				_current.Periode1Vendredi = value;
				IsDirty = true;
				ClearErrors("Periode1Vendredi");
				if (Periode1Vendredi != null && Periode1Vendredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode1Vendredi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode1Vendredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Dimanche
		{
			get { return _current.Periode2Dimanche; }
			set
			{
				if ((_current.Periode2Dimanche ?? "") == (value ?? "")) return;
				if ((_current.Periode2Dimanche == "" ? null : _current.Periode2Dimanche) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Dimanche;
				_current.Periode2Dimanche = value;
				IsDirty = true;
				ClearErrors("Periode2Dimanche");
				if (Periode2Dimanche != null && Periode2Dimanche.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Dimanche", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Dimanche");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Jeudi
		{
			get { return _current.Periode2Jeudi; }
			set
			{
				if ((_current.Periode2Jeudi ?? "") == (value ?? "")) return;
				if ((_current.Periode2Jeudi == "" ? null : _current.Periode2Jeudi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Jeudi;
				_current.Periode2Jeudi = value;
				IsDirty = true;
				ClearErrors("Periode2Jeudi");
				if (Periode2Jeudi != null && Periode2Jeudi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Jeudi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Jeudi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Lundi
		{
			get { return _current.Periode2Lundi; }
			set
			{
				if ((_current.Periode2Lundi ?? "") == (value ?? "")) return;
				if ((_current.Periode2Lundi == "" ? null : _current.Periode2Lundi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Lundi;
				_current.Periode2Lundi = value;
				IsDirty = true;
				ClearErrors("Periode2Lundi");
				if (Periode2Lundi != null && Periode2Lundi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Lundi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Lundi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Mardi
		{
			get { return _current.Periode2Mardi; }
			set
			{
				if ((_current.Periode2Mardi ?? "") == (value ?? "")) return;
				if ((_current.Periode2Mardi == "" ? null : _current.Periode2Mardi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Mardi;
				_current.Periode2Mardi = value;
				IsDirty = true;
				ClearErrors("Periode2Mardi");
				if (Periode2Mardi != null && Periode2Mardi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Mardi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Mardi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Mercredi
		{
			get { return _current.Periode2Mercredi; }
			set
			{
				if ((_current.Periode2Mercredi ?? "") == (value ?? "")) return;
				if ((_current.Periode2Mercredi == "" ? null : _current.Periode2Mercredi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Mercredi;
				_current.Periode2Mercredi = value;
				IsDirty = true;
				ClearErrors("Periode2Mercredi");
				if (Periode2Mercredi != null && Periode2Mercredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Mercredi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Mercredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Samedi
		{
			get { return _current.Periode2Samedi; }
			set
			{
				if ((_current.Periode2Samedi ?? "") == (value ?? "")) return;
				if ((_current.Periode2Samedi == "" ? null : _current.Periode2Samedi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Samedi;
				_current.Periode2Samedi = value;
				IsDirty = true;
				ClearErrors("Periode2Samedi");
				if (Periode2Samedi != null && Periode2Samedi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Samedi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Samedi");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Periode2Vendredi
		{
			get { return _current.Periode2Vendredi; }
			set
			{
				if ((_current.Periode2Vendredi ?? "") == (value ?? "")) return;
				if ((_current.Periode2Vendredi == "" ? null : _current.Periode2Vendredi) == (value == "" ? null : value)) return;
				var oldValue = _current.Periode2Vendredi;
				_current.Periode2Vendredi = value;
				IsDirty = true;
				ClearErrors("Periode2Vendredi");
				if (Periode2Vendredi != null && Periode2Vendredi.Length > Math.Min(int.MaxValue, 10)) AddError("Periode2Vendredi", string.Format(ErrorResources.ContentToLong, 10));
				OnNotify("Periode2Vendredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Samedi
		{
			get { return _current.Samedi; }
			set
			{
				var oldValue = _current.Samedi;
				if (oldValue == value) return;
				_current.Samedi = value;
				IsDirty = true;
				ClearErrors("Samedi");
				OnNotify("Samedi");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? SamediEcp
		{
			get { return _current.SamediEcp; }
			set
			{
				var oldValue = _current.SamediEcp;
				if (oldValue == value) return;
				_current.SamediEcp = value;
				IsDirty = true;
				ClearErrors("SamediEcp");
				OnNotify("SamediEcp");
			}
		}

		[Display(AutoGenerateField = false)]
		public int SamediType
		{
			get { return _current.SamediType; }
			set
			{
				if (_current.SamediType == value) return;
				var oldValue = _current.SamediType;
				_current.SamediType = value;
				IsDirty = true;
				ClearErrors("SamediType");
				OnNotify("SamediType");
			}
		}

		/// <summary>
		/// Nullable int like the weekday values: null over null is ignored, and null over a number
		/// marks the row dirty.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? Semaine
		{
			get { return _current.Semaine; }
			set
			{
				var oldValue = _current.Semaine;
				if (oldValue == value) return;
				_current.Semaine = value;
				IsDirty = true;
				ClearErrors("Semaine");
				OnNotify("Semaine");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? ServiceId
		{
			get { return _current.ServiceId; }
			set
			{
				var oldValue = _current.ServiceId;
				if (oldValue == value) return;
				_current.ServiceId = value;
				IsDirty = true;
				ClearErrors("ServiceId");
				OnNotify("ServiceId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Vendredi
		{
			get { return _current.Vendredi; }
			set
			{
				var oldValue = _current.Vendredi;
				if (oldValue == value) return;
				_current.Vendredi = value;
				IsDirty = true;
				ClearErrors("Vendredi");
				OnNotify("Vendredi");
			}
		}

		[Display(AutoGenerateField = false)]
		public decimal? VendrediEcp
		{
			get { return _current.VendrediEcp; }
			set
			{
				var oldValue = _current.VendrediEcp;
				if (oldValue == value) return;
				_current.VendrediEcp = value;
				IsDirty = true;
				ClearErrors("VendrediEcp");
				OnNotify("VendrediEcp");
			}
		}

		/// <summary>
		/// Last of the seven non-nullable *Type properties; its column sits at ordinal 57, the
		/// final position of SelectClause.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int VendrediType
		{
			get { return _current.VendrediType; }
			set
			{
				if (_current.VendrediType == value) return;
				var oldValue = _current.VendrediType;
				_current.VendrediType = value;
				IsDirty = true;
				ClearErrors("VendrediType");
				OnNotify("VendrediType");
			}
		}
		#endregion " Properties "

		#region " Helpers "
		/// <summary>
		/// Value-type holder for the 58 column values in SelectClause order. Being a struct, each
		/// assignment makes an independent copy, which the snapshots in BeginEdit, LoadAsync and
		/// SaveAsync rely on. Its string fields share references, which strings' immutability makes
		/// harmless.
		/// </summary>
		private struct ContratDetailRecord
		{
			public int? BcId;
			public int? ContratId;
			public DateTime? DebutDimanche;
			public DateTime? DebutJeudi;
			public DateTime? DebutLundi;
			public DateTime? DebutMardi;
			public DateTime? DebutMercredi;
			public DateTime? DebutSamedi;
			public DateTime? DebutVendredi;
			public int? Dimanche;
			public decimal? DimancheEcp;
			/// <summary>
			/// Non-nullable like Id and the other *Type fields; the remaining fields are nullable
			/// or strings, so a database NULL maps to null.
			/// </summary>
			public int DimancheType;
			public DateTime? FinDimanche;
			public DateTime? FinJeudi;
			public DateTime? FinLundi;
			public DateTime? FinMardi;
			public DateTime? FinMercredi;
			public DateTime? FinSamedi;
			public DateTime? FinVendredi;
			public int Id;
			public string ImportKey;
			public int? InstallationId;
			public int? Jeudi;
			public decimal? JeudiEcp;
			public int JeudiType;
			public int? Lundi;
			public decimal? LundiEcp;
			public int LundiType;
			public int? Mardi;
			public decimal? MardiEcp;
			public int MardiType;
			public int? Mercredi;
			public decimal? MercrediEcp;
			public int MercrediType;
			public string MfId;
			public string Note;
			public string Periode1Dimanche;
			public string Periode1Jeudi;
			public string Periode1Lundi;
			public string Periode1Mardi;
			public string Periode1Mercredi;
			public string Periode1Samedi;
			public string Periode1Vendredi;
			public string Periode2Dimanche;
			public string Periode2Jeudi;
			public string Periode2Lundi;
			public string Periode2Mardi;
			public string Periode2Mercredi;
			public string Periode2Samedi;
			public string Periode2Vendredi;
			public int? Samedi;
			public decimal? SamediEcp;
			public int SamediType;
			public int? Semaine;
			public int? ServiceId;
			public int? Vendredi;
			public decimal? VendrediEcp;
			public int VendrediType;
		}
		#endregion
		/// <summary>
		/// Filtrage des periodes de contrat donnees
		/// </summary>
		public static void LoadAsync(int contrat_id, Action<List<ContratDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ContratDetailRow>();
			// The extra contrat_id > 0 test means a zero or negative argument matches nothing;
			// contrat_id 0, for example, yields an empty list even if some rows store 0 in that
			// column.
			rowLoader.Sql = " FROM " + TableName + " WHERE contrat_id > 0 and contrat_id = " + contrat_id.ToSql();
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Chargement des periodes d'un enfant avec tous ses contrats
		/// </summary>
		public static void LoadEnfantAsync(string personne, Action<List<ContratDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ContratDetailRow>();
			// Selects the detail rows of every contrat whose personne_id equals the given value,
			// through a subquery on contrat.
			rowLoader.Sql = " FROM " + TableName + " WHERE contrat_id in (select id from contrat where personne_id =  " + personne.ToSql() + ")";
			LoadAsync(callback, rowLoader);
		}
		
		/// <summary>
		/// Charge les infos distinct de contrat_Detail
		/// </summary>
		public static void LoadDistinctAsync(string personne, Action<List<ContratDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ContratDetailRow>();
			// Same filter as LoadEnfantAsync, but read from the v_contrat_detail view aliased t,
			// so that view must expose the columns of SelectClause in the same positions.
			rowLoader.Sql = " FROM v_contrat_detail t WHERE contrat_id in (select id from contrat where personne_id =  " + personne.ToSql() + ")";
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Charge les contrats_detail des enfants donnée
		/// </summary>
		public static void LoadGroupeAsync(string mfid, Action<List<ContratDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ContratDetailRow>();
			// Sql begins with extra select-list columns, so the query returns c.personne_id at
			// ordinal 58 and c.date_debut at 59, after the 58 mapped columns. The WHERE keeps
			// contracts of the given mf_id that are active at call time: now lies between
			// date_debut and date_fin, or the contract has started and has no date_fin.
			// DateTime.Now is read once per condition.
			rowLoader.Sql = ",c.personne_id,c.date_debut FROM " + TableName + " INNER JOIN contrat c ON t.contrat_id = c.id " + 
				" WHERE ((" + DateTime.Now.ToSql() + " BETWEEN c.date_debut AND c.date_fin) OR (" + DateTime.Now.ToSql() + " >= c.date_debut AND c.date_fin IS NULL)) AND c.mf_id = " + mfid.ToSql();
			// LoadInstallation then copies the two extra columns into the row's unmapped
			// properties.
			rowLoader.Selector = LoadInstallation;
			LoadAsync(callback, rowLoader);
		}
		/// <summary>
		/// Selector for LoadGroupeAsync, run for each result row before validation.
		/// </summary>
		static void LoadInstallation(WebReader w, ContratDetailRow r)
		{
			// FieldCount is 58, the ordinal of the first column after the mapped ones, and 59 is
			// the next. These positions exist only in queries that append two extra columns, as
			// LoadGroupeAsync does.
			r.PersonneId = w.GetString(FieldCount);
			r.DateDebut = w.GetDateTime(59);
		}
		/// <summary>
		/// Charge les heures réalisées depuis un BC
		/// </summary>
		public static void LoadDistinctAsync(int bc, Action<List<ContratDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ContratDetailRow>();
			// Detail rows, read from v_contrat_detail, for contracts whose bc_id equals bc. The
			// overload is chosen over the string version by the argument type.
			rowLoader.Sql = " FROM v_contrat_detail t WHERE contrat_id in (select id from contrat where bc_id =  " + bc.ToSql() + ")";
			LoadAsync(callback, rowLoader);
		}
		#region " Events "
		/// <summary>
		/// Parameterless callback fired by the InstallationId setter after a real change. It is a
		/// property, not an event, so assigning it replaces any previous handler.
		/// </summary>
		public Action InstallationIdChanged { get; set; }
		/// <summary>
		/// Receives the old and new values but does not pass them on; handlers read InstallationId
		/// themselves.
		/// </summary>
		private void OnInstallationIdChanged(int? oldValue, int? newValue)
		{
			if (InstallationIdChanged != null)
				InstallationIdChanged();
		}
		/// <summary>
		/// Same pattern for MfId: a single replaceable Action, invoked without arguments.
		/// </summary>
		public Action MfIdChanged { get; set; }
		private void OnMfIdChanged(string oldValue, string newValue)
		{
			if (MfIdChanged != null)
				MfIdChanged();
		}
		#endregion

		#region " Non mappé "

		/// <summary>
		/// Unmapped value set only by LoadInstallation, so it stays null for rows loaded by other
		/// queries. It is never saved, never marks the row dirty and raises no notification.
		/// </summary>
		private string _personneId = null;
		public string PersonneId
		{
			get { return _personneId; }
			private set
			{
				if (value == _personneId) return;
				_personneId = value;
			}
		}

		private DateTime? _dateDebut = null;
		public DateTime DateDebut
		{
			// Falls back to DateTime.MinValue when IsNull reports the stored date as null. That is
			// its state unless LoadInstallation set it, so callers always get a non-nullable
			// DateTime.
			get { return _dateDebut.IsNull() ? DateTime.MinValue : _dateDebut.Value; }
			private set
			{
				// Compares the incoming DateTime with the nullable field. An unset field never
				// equals a value, so the first assignment always stores it.
				if (value == _dateDebut) return;
				_dateDebut = value;
			}
		}
		#endregion
	}
}
