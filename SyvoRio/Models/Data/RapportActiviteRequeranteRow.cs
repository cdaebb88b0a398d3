/*
 * Maps records of the rapport_activite_requerante table to editable row objects that talk to the
 * server through WebCommand. The static LoadAsync builds a SELECT from the fixed column list plus
 * any loader clauses, then turns each record into a row, copying _current into _original and
 * clearing IsDirty. Property setters change _current, mark the row dirty and re-run the length
 * checks, while BeginEdit and CancelEdit keep a copy of the record for rollback. SaveAsync sends
 * an INSERT for a row whose RowState is still the default, or an UPDATE keyed on the Id in
 * _original. DeleteAsync deletes by the current Id, and IsProcessing blocks a second save or
 * delete until the first one's result has been read.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;

namespace SyvoRio.Models.Data
{
	public class RapportActiviteRequeranteRow: Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Equals the seven columns in SelectClause and the seven fields of the record struct.
		/// </summary>
		public const int FieldCount = 7;
	
		/// <summary>
		/// Column order matters: LoadAsync reads the values by ordinal 0 to 6 in exactly this
		/// order.
		/// </summary>
		public const string SelectClause = "SELECT t.candidature_id,t.dateCandidature,t.id,t.nom,t.prenom,t.rapport_activite_id,t.statut";

		/// <summary>
		/// Holds a boxed copy of the record while an edit is open; null means no edit is in
		/// progress.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private RapportActiviteRequeranteRecord _current;
		/// <summary>
		/// Snapshot taken at the last load or save; its Id is the key the UPDATE targets.
		/// </summary>
		private RapportActiviteRequeranteRecord _original;

		/// <summary>
		/// The alias t is used by SelectClause and by WHERE clauses, while INSERT, UPDATE and
		/// DELETE use RealTableName without an alias.
		/// </summary>
		public static string TableName = "rapport_activite_requerante t";
		public static string RealTableName = "rapport_activite_requerante";

		private struct RapportActiviteRequeranteRecord
		{
			public int? CandidatureId;
			public DateTime? DateCandidature;
			public int Id;
			public string Nom;
			public string Prenom;
			public int? RapportActiviteId;
			public int? Statut;
		}

		/// <summary>
		/// Loads the rows of one activity report that have statut above zero; the statut filter is
		/// added only when IsDefined returns true for it.
		/// </summary>
		public static void LoadAsync(int rapportActiviteId, int statut, Action<List<RapportActiviteRequeranteRow>> callback)
		{
			RowLoader<RapportActiviteRequeranteRow> loader = new RowLoader<RapportActiviteRequeranteRow>()
			{
				Sql = " FROM " + TableName + " WHERE " +
						"t.statut > 0 and " +
						"t.rapport_activite_id = " + rapportActiviteId.ToSql() + (statut.IsDefined() ? " and t.statut = " + statut : "") + ""
			}; 

			RapportActiviteRequeranteRow.LoadAsync(callback, loader);
		}

		public RapportActiviteRequeranteRow()
		{
			Validate();
		}

		public void BeginEdit()
		{
			// A nested BeginEdit is ignored, so the snapshot from the first call is the one kept.
			if (_backup != null) return;
			// Boxing copies the struct, so later setter changes to _current leave the backup
			// untouched.
			_backup = _current;
			_backupIsDirty = IsDirty;
			base.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;
		
			// Restores the whole record and the dirty flag from BeginEdit, then Validate rebuilds
			// the errors for the restored values.
			_current = (RapportActiviteRequeranteRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;

			IsProcessing = true;

			WebCommand command = new WebCommand 
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};

			command.ExecuteNonQuery(result =>
			{
				// On failure IsProcessing is cleared so the delete can be retried, and RowState
				// only becomes Deleted after success.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				this.RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;

				if (callback != null)
					callback();
			});
		}

		public void EndEdit()
		{
			// Keeps the edits and drops the backup, so CancelEdit does nothing until the next
			// BeginEdit.
			_backup = null;
		}

		/// <summary>
		/// Empty on purpose at this level; BeginEdit calls base.OnBeginEdit directly, so the base
		/// behaviour runs only from there.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

        private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}
		public static void LoadAsync(Action<List<RapportActiviteRequeranteRow>> callback, RowLoader<RapportActiviteRequeranteRow> rowLoader = null)
		{
			// An empty loader Select falls back to the full column list; Distinct rewrites SELECT
			// as SELECT DISTINCT.
			string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");

			// A loader's Sql must carry its own FROM clause, as the first LoadAsync overload does.
			string commandText = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
	
			// The reader callback does not run through the dispatcher, so the result is marshalled
			// by hand at the end.
			WebCommand command = new WebCommand 
			{
				CommandText = commandText, 
				IsSynchronizedWithDispatcher = false
			};

			command.ExecuteReader(result =>
			{
				List<RapportActiviteRequeranteRow> rows = new List<RapportActiviteRequeranteRow>();
				using (WebReader reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;

					while (reader.Read())
					{
						// Loaded rows get RowState.Inserted so that SaveAsync updates them instead
						// of inserting them; Id is the only column read without a null check.
						RapportActiviteRequeranteRow row = new RapportActiviteRequeranteRow 
						{ 
							RowState = RowState.Inserted,
							_current = new RapportActiviteRequeranteRecord
							{
								CandidatureId = reader.IsDbNull(0)? (int?)null: reader.GetInt32(0),
								DateCandidature = reader.IsDbNull(1)? (DateTime?)null: reader.GetDateTime(1),
								Id = reader.GetInt32(2),
								Nom = reader.IsDbNull(3)? (string)null: reader.GetString(3),
								Prenom = reader.IsDbNull(4)? (string)null: reader.GetString(4),
								RapportActiviteId = reader.IsDbNull(5)? (int?)null: reader.GetInt32(5),
								Statut = reader.IsDbNull(6)? (int?)null: reader.GetInt32(6)
							}
						};

						// The selector runs after the standard fields are set, so it can override
						// them or read extra columns before validation.
						if (selector != null)
							selector(reader, row);
						
						row.Validate();
						// Clears any dirty flag the selector set through the properties, then
						// snapshots the values as the original.
						row.IsDirty = false;
						row._original = row._current;
						rows.Add(row);
					}
				}
				// The callback runs on the UI dispatcher and always gets a list, which is empty
				// when nothing matched.
				System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(rows));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;

			// A clean row sends no command but still gets its callback.
			if (!IsDirty)
			{
				if (callback != null)
					callback();

				return;
			}

			if (this.RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();

				return;
			}

			IsProcessing = true;

			WebCommand command = new WebCommand();
			
			// The default RowState marks a row that was built by the constructor and never stored.
			if (this.RowState == default(RowState))
			{
				command.CommandText = 
					"INSERT INTO " + RealTableName + " (`candidature_id`,`dateCandidature`,`id`,`nom`,`prenom`,`rapport_activite_id`,`statut`) VALUES (" + _current.CandidatureId.ToSql() + "," + _current.DateCandidature.ToSql() + "," + _current.Id.ToSql() + "," + _current.Nom.ToSql() + "," + _current.Prenom.ToSql() + "," + _current.RapportActiviteId.ToSql() + "," + _current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();"
				;

				command.ExecuteScalar(result => 
				{
					// Assigning through the Id property marks the row dirty, which the reset below
					// clears; _original then carries the new key.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;

					this.RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
						callback();
				});
			}
			else
			{
				// The WHERE clause uses _original.Id, so a row whose Id was changed still updates
				// the record it was loaded from.
				command.CommandText = 
					"UPDATE " + RealTableName + " SET `candidature_id`=" + _current.CandidatureId.ToSql() + ",`dateCandidature`=" + _current.DateCandidature.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`nom`=" + _current.Nom.ToSql() + ",`prenom`=" + _current.Prenom.ToSql() + ",`rapport_activite_id`=" + _current.RapportActiviteId.ToSql() + ",`statut`=" + _current.Statut.ToSql() + " WHERE `id` = " + _original.Id.ToSql()
				;

				// Captures the values that were sent, so edits made while the command runs do not
				// become the original.
				var saved = _current;
				command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					this.RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
						callback();
				});
			}
		}

		public override void Validate()
		{
			base.Validate();

			// The limit works out to 100 characters, so a 101-character Nom adds a ContentToLong
			// error.
			if (this.Nom != null && this.Nom.Length > Math.Min(int.MaxValue, 100))
				AddError("Nom", String.Format(ErrorResources.ContentToLong, 100));

			if (this.Prenom != null && this.Prenom.Length > Math.Min(int.MaxValue, 100))
				AddError("Prenom", String.Format(ErrorResources.ContentToLong, 100));
		}
		
		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public int? CandidatureId
		{
			get
			{
				return _current.CandidatureId;
			}

			set
			{
				int? previous = _current.CandidatureId;
				
				// An unchanged value returns early, so it neither marks the row dirty nor sends a
				// notification.
				if (previous == value)
					return;
					
				_current.CandidatureId = value;
				this.IsDirty = true;
				ClearErrors("CandidatureId");
				OnNotify("CandidatureId");
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public DateTime? DateCandidature
		{
			get
			{
				return _current.DateCandidature;
			}

			set
			{
				DateTime? previous = _current.DateCandidature;
				
				// Two nulls count as equal; a change is recorded only when presence differs or
				// both hold different dates.
				if (previous.HasValue != value.HasValue || (previous.HasValue && previous.GetValueOrDefault() != value.GetValueOrDefault()))
				{
					_current.DateCandidature = value;
					this.IsDirty = true;
					ClearErrors("DateCandidature");
					OnNotify("DateCandidature");
				}
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}

			set
			{
				int previous = _current.Id;
				
				if (previous == value)
					return;
					
				_current.Id = value;
				this.IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public string Nom
		{
			get
			{
				return _current.Nom;
			}

			set
			{
				// Null and empty string count as the same value, so setting "" over null changes
				// nothing.
				string previous = _current.Nom ?? "";
				
				if (previous == (value ?? ""))
					return;
			
				if ((_current.Nom == "" ? null: _current.Nom) == (value == "" ? null: value))
					return;
					
				_current.Nom = value;
				this.IsDirty = true;
				ClearErrors("Nom");
				// The length is checked as soon as the value is set, so a bound view shows the
				// error before Validate runs again.
				if (this.Nom != null && this.Nom.Length > Math.Min(int.MaxValue, 100))
					AddError("Nom", String.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Nom");
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public string Prenom
		{
			get
			{
				return _current.Prenom;
			}

			set
			{
				// Same null-versus-empty rule as Nom.
				string previous = _current.Prenom ?? "";
				
				if (previous == (value ?? ""))
					return;
			
				if ((_current.Prenom == "" ? null: _current.Prenom) == (value == "" ? null: value))
					return;
					
				_current.Prenom = value;
				this.IsDirty = true;
				ClearErrors("Prenom");
				// Same 100-character limit that Validate applies.
				if (this.Prenom != null && this.Prenom.Length > Math.Min(int.MaxValue, 100))
					AddError("Prenom", String.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Prenom");
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public int? RapportActiviteId
		{
			get
			{
				return _current.RapportActiviteId;
			}

			set
			{
				int? previous = _current.RapportActiviteId;
				
				if (previous == value)
					return;
					
				_current.RapportActiviteId = value;
				this.IsDirty = true;
				ClearErrors("RapportActiviteId");
				OnNotify("RapportActiviteId");
			}
		}

		[System.ComponentModel.DataAnnotations.DisplayAttribute(AutoGenerateField=false)]
		public int? Statut
		{
			get
			{
				return _current.Statut;
			}

			set
			{
				int? previous = _current.Statut;
				
				// Nullable comparison: null equals null, and null never equals a number.
				if (previous == value)
					return;
					
				_current.Statut = value;
				this.IsDirty = true;
				ClearErrors("Statut");
				OnNotify("Statut");
			}
		}
	}
	    
}
