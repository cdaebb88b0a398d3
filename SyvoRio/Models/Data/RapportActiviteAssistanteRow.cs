/*
 * Maps one row of the rapport_activite_assistante table to an editable object that validates and
 * notifies, and moves it to and from the server through WebCommand. Field values live in a private
 * struct: _current holds the live values, _original the values last loaded or saved, and _backup a
 * copy taken by BeginEdit that CancelEdit restores. LoadAsync builds a SELECT, fills each new row
 * by column position, validates it and marks it clean, then hands the list to the callback on the
 * dispatcher. SaveAsync sends an INSERT for a row whose RowState is still the default and an
 * UPDATE keyed on _original.Id otherwise. DeleteAsync removes the row by its current Id, and
 * IsProcessing makes save and delete return while a command is in flight.
 */
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class RapportActiviteAssistanteRow : Row, System.ComponentModel.IEditableObject
	{
		#region IEditableObject Members

		/// <summary>
		/// Only the first call takes a snapshot, so nested BeginEdit calls all roll back to the
		/// state at the first one. Assigning the struct to an object field boxes a copy, so later
		/// setter changes to _current leave the snapshot untouched.
		/// </summary>
		public void BeginEdit() {
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// <summary>
		/// Without an open snapshot this does nothing. Validate runs again so the error list
		/// matches the restored values, and one OnNotify call with an empty name covers all fields
		/// at once.
		/// </summary>
		public void CancelEdit() {
			if (_backup == null)
				return;
			_current = (RapportActiviteAssistanteRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		/// <summary>
		/// Keeps the edits and only drops the snapshot, so the next BeginEdit takes a fresh one.
		/// </summary>
		public void EndEdit() {
			_backup = null;
		}

		#endregion

		/// <summary>
		/// While another save or delete is running, this returns without calling the callback.
		/// </summary>
		public void DeleteAsync(System.Action callback) {
			if (IsProcessing)
				return;
			IsProcessing = true;
			var cmd = new WebCommand {CommandText =  "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()};
			cmd.ExecuteNonQuery(result => {
				// If the server reports an error, IsProcessing is reset before rethrowing so the
				// row can be used again, and the callback is not called.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
			    // A Deleted row is skipped by later SaveAsync calls.
			    RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		/// <summary>
		/// Matches the twelve columns of SelectClause and reader ordinals 0 to 11.
		/// </summary>
		public const int FieldCount = 12;

		/// <summary>
		/// LoadAsync reads these columns by position, so reordering or adding a column here must be
		/// matched in the reader code.
		/// </summary>
		public const string SelectClause = @"SELECT t.date_debut,t.date_fin,t.id,t.mf_id,t.nom,t.nom_rsg,t.personne_id,t.prenom,t.prenom_rsg,t.rapport_activite_id,t.sexe,t.statut";
		
		/// <summary>
		/// Carries the alias t that the qualified column names and WHERE clauses rely on. Write
		/// commands use RealTableName, which has no alias.
		/// </summary>
		public static string TableName = "rapport_activite_assistante t";

		public static string RealTableName = "rapport_activite_assistante";
		
		/// <summary>
		/// Keeps only rows with statut above 0 for the given rapport; the exact statut match is
		/// added only when statut.IsDefined() holds.
		/// </summary>
		public static void LoadAsync(int rapportActiviteId, int statut, System.Action<System.Collections.Generic.List<RapportActiviteAssistanteRow>> callback) {
			var rowLoader = new RowLoader<RapportActiviteAssistanteRow> {Sql = @" FROM " + TableName + @" WHERE t.statut > 0 and t.rapport_activite_id = " + rapportActiviteId.ToSql() + (statut.IsDefined() ? " and t.statut = " + statut : "")};
			LoadAsync(callback, rowLoader);
		}
		
		private void OnRowChanged() {
		    if (RowChanged != null)
		        RowChanged(this);
		}
        
		/// <summary>
		/// A null loader, or one with an empty Select, falls back to SelectClause. When Distinct is
		/// set, Replace changes every "SELECT" in the text to "SELECT DISTINCT".
		/// </summary>
		public static void LoadAsync(System.Action<System.Collections.Generic.List<RapportActiviteAssistanteRow>> callback, RowLoader<RapportActiviteAssistanteRow> rowLoader = null) {

			string query = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			query = query.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

            // The loader's Sql must supply its own FROM and any WHERE; without it the whole table
            // is read.
            string sql = query + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? (" FROM " + TableName) : rowLoader.Sql);
			// The result callback is not tied to the dispatcher, so the list is built off it and
			// only the final callback is posted back.
			var cmd = new WebCommand {CommandText =  sql, IsSynchronizedWithDispatcher = false};
			cmd.ExecuteReader(result => {
				var list = new System.Collections.Generic.List<RapportActiviteAssistanteRow>();
				using(WebReader reader = result.ReadResult()) {
				    // The loader's Selector runs after the standard fields are filled, using the
				    // same reader position, so it can set more on the row.
				    System.Action<WebReader, RapportActiviteAssistanteRow> selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read()) {
						// RowState Inserted marks the row as already stored, which makes a later
						// SaveAsync send an UPDATE rather than an INSERT.
						var row = new RapportActiviteAssistanteRow {RowState = RowState.Inserted, _current = new RapportActiviteAssistanteRecord
                        {
							DateDebut = reader.IsDbNull(0) ? (System.DateTime?)null : reader.GetDateTime(0),
							DateFin = reader.IsDbNull(1) ? (System.DateTime?)null : reader.GetDateTime(1),
							Id =  reader.GetInt32(2),
							MfId = reader.IsDbNull(3) ? (string)null : reader.GetString(3),
							Nom = reader.IsDbNull(4) ? (string)null : reader.GetString(4),
							NomRsg = reader.IsDbNull(5) ? (string)null : reader.GetString(5),
							PersonneId = reader.IsDbNull(6) ? (string)null : reader.GetString(6),
							Prenom = reader.IsDbNull(7) ? (string)null : reader.GetString(7),
							PrenomRsg = reader.IsDbNull(8) ? (string)null : reader.GetString(8),
							RapportActiviteId = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9),
							Sexe = reader.IsDbNull(10) ? (string)null : reader.GetString(10),
							Statut = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11),
						}};
						if (selector != null)
							selector(reader, row);
						row.Validate();
						// A Selector may have set properties through the setters, so the dirty
						// flag is cleared only after it runs.
						row.IsDirty = false;
						// The struct copy becomes the key source for a later UPDATE.
						row._original = row._current;
						list.Add(row);
					}
				}
                // An empty result still calls back, with an empty list.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
		}
		
		/// <summary>
		/// A call while busy returns without a callback. A clean or deleted row calls back at once
		/// and sends nothing.
		/// </summary>
		public void SaveAsync(System.Action callback) {
			if (IsProcessing)
				return;
			if (!IsDirty) {
				if (callback != null)
					callback();
				return;
			}
			if (RowState == RowState.Deleted) {
				if (callback != null)
					callback();
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand();
			// Only a row never loaded or saved keeps the default RowState; load and save both set
			// Inserted.
			if (RowState == default(RowState)) {
				// The id column is sent as well, and the appended SELECT LAST_INSERT_ID() returns
				// the key that replaces Id afterwards.
				cmd.CommandText =  "INSERT INTO " + RealTableName + " (`date_debut`,`date_fin`,`id`,`mf_id`,`nom`,`nom_rsg`,`personne_id`,`prenom`,`prenom_rsg`,`rapport_activite_id`,`sexe`,`statut`) VALUES (" + _current.DateDebut.ToSql() + "," + _current.DateFin.ToSql() + "," + _current.Id.ToSql() + "," + _current.MfId.ToSql() + "," + _current.Nom.ToSql() + "," + _current.NomRsg.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.Prenom.ToSql() + "," + _current.PrenomRsg.ToSql() + "," + _current.RapportActiviteId.ToSql() + "," + _current.Sexe.ToSql() + "," + _current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();";

				cmd.ExecuteScalar(result => {
					int id; try { id = System.Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					// The Id setter may set IsDirty and notify. IsDirty is cleared again below.
					this.Id = id;
					// Taken after the new Id is set, so a later UPDATE targets the key the server
					// assigned.
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
				return;
			}
			// The WHERE uses _original.Id, so even a changed Id updates the stored row, and the id
			// column is rewritten with the new value.
			cmd.CommandText =  "UPDATE " + RealTableName + " SET `date_debut`=" + _current.DateDebut.ToSql() + ",`date_fin`=" + _current.DateFin.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`nom`=" + _current.Nom.ToSql() + ",`nom_rsg`=" + _current.NomRsg.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`prenom`=" + _current.Prenom.ToSql() + ",`prenom_rsg`=" + _current.PrenomRsg.ToSql() + ",`rapport_activite_id`=" + _current.RapportActiviteId.ToSql() + ",`sexe`=" + _current.Sexe.ToSql() + ",`statut`=" + _current.Statut.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
			// Captures the values sent, so _original matches the server even if setters run before
			// the reply.
			var saved = _current;
			cmd.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		
		/// <summary>
		/// Boxed copy of the record while an edit is open; null otherwise.
		/// </summary>
		object _backup;
		bool _backupIsDirty;

		/// <summary>
		/// Live values behind every property; _original holds the last loaded or saved state.
		/// </summary>
		RapportActiviteAssistanteRecord _current;
		RapportActiviteAssistanteRecord _original;
		
		/// <summary>
		/// On a new row all strings are null, so none of the length checks in Validate add an
		/// error.
		/// </summary>
		public RapportActiviteAssistanteRow() {
			Validate();
		}

        /// <summary>
        /// Math.Min(int.MaxValue, n) always gives n. For example, a 101-character Nom gets
        /// ContentToLong formatted with 100, and MfId is allowed up to 255.
        /// </summary>
        public override void Validate() {
			base.Validate();
			if (MfId != null && MfId.Length > System.Math.Min(int.MaxValue, 255)) {
				AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
			}
			if (Nom != null && Nom.Length > System.Math.Min(int.MaxValue, 100)) {
				AddError("Nom", string.Format(ErrorResources.ContentToLong, 100));
			}
			if (NomRsg != null && NomRsg.Length > System.Math.Min(int.MaxValue, 100)) {
				AddError("NomRsg", string.Format(ErrorResources.ContentToLong, 100));
			}
			if (PersonneId != null && PersonneId.Length > System.Math.Min(int.MaxValue, 100)) {
				AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
			}
			if (Prenom != null && Prenom.Length > System.Math.Min(int.MaxValue, 100)) {
				AddError("Prenom", string.Format(ErrorResources.ContentToLong, 100));
			}
			if (PrenomRsg != null && PrenomRsg.Length > System.Math.Min(int.MaxValue, 100)) {
				AddError("PrenomRsg", string.Format(ErrorResources.ContentToLong, 100));
			}
			if (Sexe != null && Sexe.Length > System.Math.Min(int.MaxValue, 100)) {
				AddError("Sexe", string.Format(ErrorResources.ContentToLong, 100));
			}
		}

		protected override void OnBeginEdit() {
		}

		/// <summary>
		/// Being a value type, every assignment copies it, which the backup and _original snapshots
		/// depend on.
		/// </summary>
		struct RapportActiviteAssistanteRecord {
			public System.DateTime? DateDebut;
			public System.DateTime? DateFin;
			public int Id;
			public string MfId;
			public string Nom;
			public string NomRsg;
			public string PersonneId;
			public string Prenom;
			public string PrenomRsg;
			public int? RapportActiviteId;
			public string Sexe;
			public int? Statut;
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public System.DateTime? DateDebut {
			get { return _current.DateDebut; }
			set { 
			    if (_current.DateDebut == value)
					return;
				_current.DateDebut = value;
				IsDirty = true; 
				ClearErrors("DateDebut");
				OnNotify("DateDebut"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public System.DateTime? DateFin {
			get { return _current.DateFin; }
			set { 
			    if (_current.DateFin == value)
					return;
				_current.DateFin = value;
				IsDirty = true; 
				ClearErrors("DateFin");
				OnNotify("DateFin"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public int Id {
			get { return _current.Id; }
			set { 
			    if (_current.Id == value)
					return;
				_current.Id = value;
				IsDirty = true; 
				ClearErrors("Id");
				OnNotify("Id"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string MfId {
			get { return _current.MfId; }
			set { 
			    // The two checks make null and "" count as equal. For example, going from null to
			    // "", the first check compares "" with "" and returns, so the row stays clean.
			    if ((_current.MfId == null ? "" : _current.MfId) == (value == null ? "" : value))
					return;
				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value))
					return;
				_current.MfId = value;
				IsDirty = true; 
				ClearErrors("MfId");
				// Only this field's length rule is checked again, not the whole Validate.
				if (MfId != null && MfId.Length > System.Math.Min(int.MaxValue, 255)) {
					AddError("MfId", string.Format(ErrorResources.ContentToLong, 255));
				}
				OnNotify("MfId"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string Nom {
			get { return _current.Nom; }
			set { 
			    if ((_current.Nom == null ? "" : _current.Nom) == (value == null ? "" : value))
					return;
				if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value))
					return;
				_current.Nom = value;
				IsDirty = true; 
				ClearErrors("Nom");
				if (Nom != null && Nom.Length > System.Math.Min(int.MaxValue, 100)) {
					AddError("Nom", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Nom"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string NomRsg {
			get { return _current.NomRsg; }
			set { 
			    if ((_current.NomRsg == null ? "" : _current.NomRsg) == (value == null ? "" : value))
					return;
				if ((_current.NomRsg == "" ? null : _current.NomRsg) == (value == "" ? null : value))
					return;
				_current.NomRsg = value;
				IsDirty = true; 
				ClearErrors("NomRsg");
				if (NomRsg != null && NomRsg.Length > System.Math.Min(int.MaxValue, 100)) {
					AddError("NomRsg", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("NomRsg"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string PersonneId {
			get { return _current.PersonneId; }
			set { 
			    if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value))
					return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;
				_current.PersonneId = value;
				IsDirty = true; 
				ClearErrors("PersonneId");
				if (PersonneId != null && PersonneId.Length > System.Math.Min(int.MaxValue, 100)) {
					AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("PersonneId"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string Prenom {
			get { return _current.Prenom; }
			set { 
			    if ((_current.Prenom == null ? "" : _current.Prenom) == (value == null ? "" : value))
					return;
				if ((_current.Prenom == "" ? null : _current.Prenom) == (value == "" ? null : value))
					return;
				_current.Prenom = value;
				IsDirty = true; 
				ClearErrors("Prenom");
				if (Prenom != null && Prenom.Length > System.Math.Min(int.MaxValue, 100)) {
					AddError("Prenom", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Prenom"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string PrenomRsg {
			get { return _current.PrenomRsg; }
			set { 
			    if ((_current.PrenomRsg == null ? "" : _current.PrenomRsg) == (value == null ? "" : value))
					return;
				if ((_current.PrenomRsg == "" ? null : _current.PrenomRsg) == (value == "" ? null : value))
					return;
				_current.PrenomRsg = value;
				IsDirty = true; 
				ClearErrors("PrenomRsg");
				if (PrenomRsg != null && PrenomRsg.Length > System.Math.Min(int.MaxValue, 100)) {
					AddError("PrenomRsg", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("PrenomRsg"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public int? RapportActiviteId {
			get { return _current.RapportActiviteId; }
			set { 
			    if (_current.RapportActiviteId == value)
					return;
				_current.RapportActiviteId = value;
				IsDirty = true; 
				ClearErrors("RapportActiviteId");
				OnNotify("RapportActiviteId"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public string Sexe {
			get { return _current.Sexe; }
			set { 
			    if ((_current.Sexe == null ? "" : _current.Sexe) == (value == null ? "" : value))
					return;
				if ((_current.Sexe == "" ? null : _current.Sexe) == (value == "" ? null : value))
					return;
				_current.Sexe = value;
				IsDirty = true; 
				ClearErrors("Sexe");
				if (Sexe != null && Sexe.Length > System.Math.Min(int.MaxValue, 100)) {
					AddError("Sexe", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Sexe"); 
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField = false)]
		public int? Statut {
			get { return _current.Statut; }
			set { 
			    if (_current.Statut == value)
					return;
				_current.Statut = value;
				IsDirty = true; 
				ClearErrors("Statut");
				OnNotify("Statut"); 
			}
		}
	}
}
