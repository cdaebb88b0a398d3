/*
 * Maps rows of the rapport_activite_heure_ouverture table to editable objects that raise change
 * notifications, and sends loads, inserts, updates and deletes to the database as SQL text through
 * WebCommand. Each instance keeps its field values in a private struct, _current, with struct
 * copies in _original (the state last loaded or saved) and _backup (the state at BeginEdit).
 * LoadAsync returns rows with IsDirty false and RowState Inserted. Setters mark a row dirty and
 * check text lengths. SaveAsync then sends an INSERT for Detached rows and an UPDATE for the rest,
 * keyed on the id held in _original.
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
	public class RapportActiviteHeureOuvertureRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the six columns in SelectClause, whose order also fixes the ordinals that
		/// LoadAsync reads.
		/// </summary>
		public const int FieldCount = 6;
		/// <summary>
		/// TableName carries the alias t that the t. prefixes in SelectClause refer to, and here it
		/// appears only in SELECT text; RealTableName has no alias and is used for INSERT, UPDATE
		/// and DELETE.
		/// </summary>
		public static string TableName = "rapport_activite_heure_ouverture t";
		public static string RealTableName = "rapport_activite_heure_ouverture";
		public const string SelectClause = "SELECT t.heure_par_jour,t.id,t.mf_id,t.nom,t.prenom,t.rapport_activite_id";


		public static void LoadAsync(int rapportActiviteId, Action<List<RapportActiviteHeureOuvertureRow>> callback)
		{
			var rowLoader = new RowLoader<RapportActiviteHeureOuvertureRow>();
			// Only the FROM/WHERE tail is set; the shared LoadAsync puts SelectClause in front of
			// it. For id 42 the query is "SELECT t.heure_par_jour,... FROM
			// rapport_activite_heure_ouverture t WHERE rapport_activite_id = " followed by 42 as
			// ToSql renders it.
			rowLoader.Sql = " FROM " + TableName + " WHERE rapport_activite_id = " + rapportActiviteId.ToSql();

			LoadAsync(callback, rowLoader);
		}

		public RapportActiviteHeureOuvertureRow()
		{
			Validate();
		}

		public void BeginEdit()
		{
			// A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot, so
			// cancelling returns to the state before the outermost edit.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;

			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;

			// Boxing the struct into _backup made a copy, so unboxing it here restores the values
			// exactly as they were at BeginEdit.
			_current = (RapportActiviteHeureOuvertureRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			// A call made while another save or delete is pending returns without sending a
			// command or running the callback.
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand();

			command.CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql();

			command.ExecuteNonQuery(result =>
			{
				// If reading the result throws, IsProcessing is cleared before the exception is
				// rethrown, and RowState, IsDirty and the callback are left as they were.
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

		public static void LoadAsync(Action<List<RapportActiviteHeureOuvertureRow>> callback, RowLoader<RapportActiviteHeureOuvertureRow> rowLoader = null)
		{
			// A loader whose Select is empty falls back to SelectClause. A custom Select must keep
			// these six columns first and in this order, because they are read by ordinal below.
			var select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			// Replace changes every occurrence of SELECT, so with Distinct set the query starts
			// with "SELECT DISTINCT t.heure_par_jour,...".
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// rowLoader.Sql is appended right after the column list, so it must start with its own
			// FROM clause, as the id overload's tail does.
			var initSql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) 
				? " FROM " + TableName 
				: rowLoader.Sql);

			var command = new WebCommand { CommandText = initSql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
			{
				var rows = new List<RapportActiviteHeureOuvertureRow>();
				using (var reader = result.ReadResult())
				{
				var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Filling _current through the initializer skips the property setters, so
						// reading a column raises no dirty flag, error or notification.
						var dummy = new RapportActiviteHeureOuvertureRow { 
							RowState = RowState.Inserted, 
							_current = new RapportActiviteHeureOuvertureRecord
							{
								HeureParJour = reader.IsDbNull(0) ? (decimal?)null : reader.GetDecimal(0),
								Id = reader.GetInt32(1),
								MfId = reader.IsDbNull(2) ? (string)null : reader.GetString(2),
								Nom = reader.IsDbNull(3) ? (string)null : reader.GetString(3),
								Prenom = reader.IsDbNull(4) ? (string)null : reader.GetString(4),
								RapportActiviteId = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
							}
						};

						// The selector runs after the standard columns are filled and can read
						// more columns from the same reader into the row.
						if (selector != null)
							selector(reader, dummy);

						dummy.Validate();
						// Cleared after the selector and Validate have run, so any setter the
						// selector called does not leave a newly loaded row marked as changed.
						dummy.IsDirty = false;
						dummy._original = dummy._current;
						rows.Add(dummy);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(rows));
			});
		} 

		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			// A clean row or a deleted row sends nothing but still gets its callback.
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

			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName + " (`heure_par_jour`,`id`,`mf_id`,`nom`,`prenom`,`rapport_activite_id`) VALUES (" +  
					_current.HeureParJour.ToSql() + "," +  
					_current.Id.ToSql() + "," +  
					_current.MfId.ToSql() + "," +  
					_current.Nom.ToSql() + "," +  
					_current.Prenom.ToSql() + "," +  
					_current.RapportActiviteId.ToSql() + 
 ");SELECT LAST_INSERT_ID();";

				command.ExecuteScalar(result =>
				{
					// Setting Id here replaces the written id with the value returned by SELECT
					// LAST_INSERT_ID(); the dirty flag the setter raises is cleared a few lines
					// below.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					// Taken after Id is updated, so a later UPDATE targets the newly inserted row.
					_original = _current;

					RowState = RowState.Inserted;

					IsProcessing = false;
					IsDirty = false;

					if (callback != null)
						callback();
				});
				return;
			}

			// The WHERE clause uses _original.Id, so changing Id on a saved row rewrites that
			// row's key.
			command.CommandText = "UPDATE " + RealTableName + " SET `heure_par_jour`=" + _current.HeureParJour.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`nom`=" + _current.Nom.ToSql() + ",`prenom`=" + _current.Prenom.ToSql() + ",`rapport_activite_id`=" + _current.RapportActiviteId.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

			// Captures the values being sent now, so _original records what the UPDATE wrote
			// rather than edits made while the request was pending.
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
		/// Because this is a struct, each assignment among _current, _original and _backup copies
		/// all six fields, and the snapshots never share state.
		/// </summary>
		struct RapportActiviteHeureOuvertureRecord
		{
			
			public decimal? HeureParJour;
			public int Id;
			public string MfId;
			public string Nom;
			public string Prenom;
			public int? RapportActiviteId;
		}
		
		/// <summary>
		/// Null means no edit is open; otherwise it holds a boxed copy of _current taken by
		/// BeginEdit.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		RapportActiviteHeureOuvertureRecord _current;
		RapportActiviteHeureOuvertureRecord _original;
		

		[Display(AutoGenerateField=false)]
		public decimal? HeureParJour
		{
			get { return _current.HeureParJour; }
			set
			{
				if (_current.HeureParJour == value)
					return;

				_current.HeureParJour = value;
				IsDirty = true;
				ClearErrors("HeureParJour");				OnNotify("HeureParJour");
			}
		}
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
				// Null and the empty string count as the same value, so switching between them
				// neither marks the row dirty nor raises a notification.
				if ((_current.MfId ?? "") == (value ?? ""))
					return;
				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value))
					return;

				_current.MfId = value;
				IsDirty = true;
				// Errors are cleared before the length check, so shortening the value removes an
				// earlier error. With the limit of 255, a 256-character value is flagged and a
				// 255-character one is not.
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

		/// <summary>
		/// Applies the setters' length limits (255 for MfId, 100 for Nom and Prenom) to the current
		/// values, after the base checks.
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
		}
	}
}
