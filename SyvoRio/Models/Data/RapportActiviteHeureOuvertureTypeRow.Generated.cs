/*
 * Represents rows of rapport_activite_heure_ouverture_type as editable objects that load and save
 * themselves by sending SQL strings through WebCommand. The seven columns include a nullable
 * count, Nombre, and a Type text. Field values live in a private record struct: _current is what
 * callers edit, _original is the last state read or written and supplies the id for UPDATE, and
 * _backup holds the state that BeginEdit captures for CancelEdit. Loading produces clean rows in
 * RowState Inserted, setters flag changes and check text lengths, and SaveAsync inserts Detached
 * rows or updates the others, reporting completion through a callback.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows;

namespace SyvoRio.Models.Data
{
	public class RapportActiviteHeureOuvertureTypeRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the seven columns of SelectClause; LoadAsync reads ordinals 0 to 6 in that same
		/// order, with id first.
		/// </summary>
		public const int FieldCount = 7;
		public static string TableName = "rapport_activite_heure_ouverture_type t";
		public static string RealTableName = "rapport_activite_heure_ouverture_type";
		public const string SelectClause = "SELECT t.id,t.mf_id,t.nom,t.nombre,t.prenom,t.rapport_activite_id,t.type";


		public static void LoadAsync(int rapportActiviteId, Action<List<RapportActiviteHeureOuvertureTypeRow>> callback)
		{
			var rowLoader = new RowLoader<RapportActiviteHeureOuvertureTypeRow>();
			// For rapportActiviteId 7 this gives the tail " FROM
			// rapport_activite_heure_ouverture_type t WHERE rapport_activite_id = " plus 7 as
			// ToSql renders it, and LoadAsync adds the column list in front.
			rowLoader.Sql = " FROM " + TableName + " WHERE rapport_activite_id = " + rapportActiviteId.ToSql();

			LoadAsync(callback, rowLoader);
		}

		public RapportActiviteHeureOuvertureTypeRow()
		{
			// A new row's fields start null or zero, so this class's length checks add nothing
			// here; whatever base.Validate reports still applies.
			Validate();
		}

		public void BeginEdit()
		{
			if (_backup != null) return;
			// Only the first call stores a copy; further calls before EndEdit or CancelEdit do
			// nothing, so the earliest state is kept.
			_backup = _current;
			_backupIsDirty = IsDirty;

			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;

			_current = (RapportActiviteHeureOuvertureTypeRecord)_backup;
			_backup = null;
			// IsDirty returns to its value at BeginEdit, so cancelling edits on a clean row leaves
			// it clean again.
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand();

			// DELETE matches on the current Id, while UPDATE matches on _original.Id.
			command.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();

			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }

				// Marking the row Deleted makes a later SaveAsync send nothing.
				this.RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;

				if (callback != null)
					callback();
			});
		}

		public void EndEdit()
		{
			// Dropping the snapshot keeps the edits and lets the next BeginEdit capture a fresh
			// one.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(Action<List<RapportActiviteHeureOuvertureTypeRow>> callback, RowLoader<RapportActiviteHeureOuvertureTypeRow> rowLoader = null)
		{
			// Custom Select text replaces the default column list only when it is not empty.
			// Because values are read by position, its first seven columns must follow
			// SelectClause's order.
			var select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var initSql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) 
				? " FROM " + TableName 
				: rowLoader.Sql);

			// With IsSynchronizedWithDispatcher false, rows are built wherever WebCommand runs the
			// reader callback; only the final call to callback is posted to the dispatcher.
			var command = new WebCommand { CommandText = initSql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
			{
				var rows = new List<RapportActiviteHeureOuvertureTypeRow>();
				using (var reader = result.ReadResult())
				{
				// Read once per load, outside the loop, and then called for each row.
				var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Each loaded row starts in RowState Inserted, which marks it as already
						// stored, so a later SaveAsync sends an UPDATE rather than an INSERT.
						var row = new RapportActiviteHeureOuvertureTypeRow { 
							RowState = RowState.Inserted, 
							_current = new RapportActiviteHeureOuvertureTypeRecord
							{
								Id = reader.GetInt32(0),
								MfId = reader.IsDbNull(1) ? (string)null : reader.GetString(1),
								Nom = reader.IsDbNull(2) ? (string)null : reader.GetString(2),
								Nombre = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
								Prenom = reader.IsDbNull(4) ? (string)null : reader.GetString(4),
								RapportActiviteId = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
								Type = reader.IsDbNull(6) ? (string)null : reader.GetString(6),
							}
						};

						if (selector != null)
							selector(reader, row);

						// Validate checks the final values, including any the selector set, before
						// the dirty flag is cleared.
						row.Validate();
						row.IsDirty = false;
						// The loaded snapshot becomes _original, whose Id keys later UPDATEs.
						row._original = row._current;
						rows.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(rows));
			});
		} 

		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			// Unchanged rows return at once and still receive the callback.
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

			// Only Detached rows are inserted; every other state except Deleted reaches the UPDATE
			// below.
			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`id`,`mf_id`,`nom`,`nombre`,`prenom`,`rapport_activite_id`,`type`) VALUES (" +  
					_current.Id.ToSql() + "," +  
					_current.MfId.ToSql() + "," +  
					_current.Nom.ToSql() + "," +  
					_current.Nombre.ToSql() + "," +  
					_current.Prenom.ToSql() + "," +  
					_current.RapportActiviteId.ToSql() + "," +  
					_current.Type.ToSql() + 
 ");SELECT LAST_INSERT_ID();";

				// ExecuteScalar returns the single value produced by SELECT LAST_INSERT_ID(). The
				// row then switches to Inserted, so its next save is an UPDATE.
				command.ExecuteScalar(result =>
				{
					// On failure IsProcessing is cleared and the exception rethrown, leaving the
					// row Detached and dirty so SaveAsync can run again.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;

					RowState = RowState.Inserted;

					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
						callback();
				});
				return;
			}

			// Every column, id included, is written from _current, and the row is matched on
			// _original.Id. For example, changing Id from 5 to 9 sends SET `id`=9 ... WHERE `id` =
			// 5, with both numbers as ToSql renders them.
			command.CommandText = "UPDATE " + RealTableName + " SET `id`=" + _current.Id.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`nom`=" + _current.Nom.ToSql() + ",`nombre`=" + _current.Nombre.ToSql() + ",`prenom`=" + _current.Prenom.ToSql() + ",`rapport_activite_id`=" + _current.RapportActiviteId.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

			// A copy of the values being sent, so _original matches what the database holds once
			// this UPDATE succeeds.
			var saved = _current;
			command.ExecuteNonQuery(result =>
			{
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
		/// A value type, so _backup, _current and _original are independent copies of all seven
		/// fields.
		/// </summary>
		struct RapportActiviteHeureOuvertureTypeRecord
		{
			
			public int Id;
			public string MfId;
			public string Nom;
			public int? Nombre;
			public string Prenom;
			public int? RapportActiviteId;
			public string Type;
		}
		
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// Holds the edited values that the properties read and write.
		/// </summary>
		RapportActiviteHeureOuvertureTypeRecord _current;
		RapportActiviteHeureOuvertureTypeRecord _original;
		

		[Display(AutoGenerateField=false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if (_current.Id == value)
					return;

				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");				OnNotify("Id");
			}
		}
		[Display(AutoGenerateField=false)]
		public string MfId
		{
			get { return _current.MfId; }
			set
			{
				// Treats null and "" as equal, so replacing one with the other changes nothing and
				// raises nothing.
				if ((_current.MfId ?? "") == (value ?? ""))
					return;
				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value))
					return;

				_current.MfId = value;
				IsDirty = true;
				ClearErrors("MfId");
				if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 255))
				{
					AddError("MfId", String.Format(ErrorResources.ContentToLong, 255));
				}
				OnNotify("MfId");
			}
		}
		[Display(AutoGenerateField=false)]
		public string Nom
		{
			get { return _current.Nom; }
			set
			{
				if ((_current.Nom ?? "") == (value ?? ""))
					return;
				if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value))
					return;

				_current.Nom = value;
				IsDirty = true;
				ClearErrors("Nom");
				if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 100))
				{
					AddError("Nom", String.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Nom");
			}
		}
		[Display(AutoGenerateField=false)]
		public int? Nombre
		{
			get { return _current.Nombre; }
			set
			{
				// A nullable comparison: null equals only null, so going from null to 0 counts as
				// a change and marks the row dirty.
				if (_current.Nombre == value)
					return;

				_current.Nombre = value;
				IsDirty = true;
				ClearErrors("Nombre");				OnNotify("Nombre");
			}
		}
		[Display(AutoGenerateField=false)]
		public string Prenom
		{
			get { return _current.Prenom; }
			set
			{
				if ((_current.Prenom ?? "") == (value ?? ""))
					return;
				if ((_current.Prenom == "" ? null : _current.Prenom) == (value == "" ? null : value))
					return;

				_current.Prenom = value;
				IsDirty = true;
				ClearErrors("Prenom");
				if (Prenom != null && Prenom.Length > Math.Min(Int32.MaxValue, 100))
				{
					AddError("Prenom", String.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Prenom");
			}
		}
		[Display(AutoGenerateField=false)]
		public int? RapportActiviteId
		{
			get { return _current.RapportActiviteId; }
			set
			{
				if (_current.RapportActiviteId == value)
					return;

				_current.RapportActiviteId = value;
				IsDirty = true;
				ClearErrors("RapportActiviteId");				OnNotify("RapportActiviteId");
			}
		}
		[Display(AutoGenerateField=false)]
		public string Type
		{
			get { return _current.Type; }
			set
			{
				if ((_current.Type ?? "") == (value ?? ""))
					return;
				if ((_current.Type == "" ? null : _current.Type) == (value == "" ? null : value))
					return;

				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
				// The limit is 100, since Math.Min with Int32.MaxValue leaves 100. A 101-character
				// Type gets the ContentToLong error, and because errors are cleared first, a later
				// shorter value drops it.
				if (Type != null && Type.Length > Math.Min(Int32.MaxValue, 100))
				{
					AddError("Type", String.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Type");
			}
		}

		/// <summary>
		/// Checks the four text fields against the same limits as their setters: 255 for MfId and
		/// 100 for Nom, Prenom and Type.
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			if (MfId != null && MfId.Length > Math.Min(Int32.MaxValue, 255))
			{
				AddError("MfId", String.Format(ErrorResources.ContentToLong, 255));
			}
			if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 100))
			{
				AddError("Nom", String.Format(ErrorResources.ContentToLong, 100));
			}
			if (Prenom != null && Prenom.Length > Math.Min(Int32.MaxValue, 100))
			{
				AddError("Prenom", String.Format(ErrorResources.ContentToLong, 100));
			}
			if (Type != null && Type.Length > Math.Min(Int32.MaxValue, 100))
			{
				AddError("Type", String.Format(ErrorResources.ContentToLong, 100));
			}
		}
	}
}
