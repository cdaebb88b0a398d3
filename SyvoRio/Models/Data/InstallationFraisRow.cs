/*
 * Maps rows of the installation_frais table, identified by an integer id, to an editable object
 * backed by a private record struct. LoadAsync composes a SELECT from an optional RowLoader, fills
 * _current for each result row, validates it, marks it clean and hands the list to the callback on
 * the UI dispatcher. Property setters change _current and flag the row dirty; BeginEdit,
 * CancelEdit and EndEdit snapshot and restore the record. SaveAsync inserts detached rows and
 * reads back the generated id, or updates by the id last loaded or saved; DeleteAsync removes by
 * the current id.
 */
using System; 
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{ 
	public class InstallationFraisRow : Row, IEditableObject
	{ 
		/// <summary>
		/// Equals the seven columns in SelectClause, which LoadAsync reads by ordinal 0 to 6.
		/// </summary>
		public const int FieldCount = 7;
		
		public const string SelectClause = "SELECT t.defaut_horaire,t.defaut_remplacement,t.description,t.frais_id,t.id,t.installation_id,t.valeur";
		
		/// <summary>
		/// Holds a boxed copy of the record during an edit, taken by value so setters cannot alter
		/// it; _backupIsDirty keeps IsDirty from BeginEdit for CancelEdit to restore.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		
		private InstallationFraisRecord _current;
		/// <summary>
		/// Record as last loaded or saved; its Id locates the row in UPDATE. On a row never loaded
		/// or inserted it stays at its default, with Id 0.
		/// </summary>
		private InstallationFraisRecord _original;
		
		public static string TableName;
		
		public static string RealTableName;
	
		// static constructor 
		static InstallationFraisRow()
		{
			TableName = "installation_frais t";
			RealTableName = "installation_frais";
		}
		
		// constructor
		public InstallationFraisRow()
		{
			// No field is mandatory here, so a new row with a null Description starts without
			// errors.
			Validate();
		}
		
		// Begin Edit
		public void BeginEdit()
		{
			// Keeps the first snapshot if BeginEdit is called again before EndEdit or CancelEdit.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
	 
		// Cancel Edit
		public void CancelEdit()
		{
			if (_backup == null) return;
			_current = (InstallationFraisRecord)_backup;
			_backup = null;
			// Returns the dirty flag to its BeginEdit value, then errors are rebuilt because
			// setters cleared them per field.
			IsDirty = _backupIsDirty;	
			Validate();		
			OnNotify("");

		}
 	 
		// Delete in database
		public void DeleteAsync(Action callback)
		{
			// A second call during a pending command returns silently, and its callback is not
			// run.
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand
			              {
			              	CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql(),
			              };
			command.ExecuteNonQuery(
				result =>
				{
					// A failing command resets IsProcessing and rethrows, leaving RowState and
					// IsDirty as they were.
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					RowState = RowState.Deleted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
		}		    
 	 
		// End Edit
		public void EndEdit()
		{
			_backup = null;
		}
				
		// client side field initialization
		protected override void OnBeginEdit()
		{
		}
		
		private void OnRowChanged()
		{
			if(RowChanged != null) RowChanged(this);
		}
		
		// read a list of record
		public static void LoadAsync(Action<List<InstallationFraisRow>> callback, RowLoader<InstallationFraisRow> rowLoader = null)
		{
			// Example: a loader with Distinct and an empty Select yields "SELECT DISTINCT
			// t.defaut_horaire,..." followed by " FROM installation_frais t"; a non-empty Sql
			// replaces the whole FROM part, table name included.
			string sqlCommand = rowLoader == null || rowLoader.Select == ""
				? SelectClause
				: rowLoader.Select;
			sqlCommand = sqlCommand.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			sqlCommand += rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
							? " FROM " + TableName
							: rowLoader.Sql;
							
			var command = new WebCommand
							{
								CommandText = sqlCommand,
								IsSynchronizedWithDispatcher = false
							};
			// The result is handled off the UI thread because IsSynchronizedWithDispatcher is
			// false; the callback is dispatched back once every row is read.
			command.ExecuteReader(
				result =>
				{
					var list = new List<InstallationFraisRow>();
					using (var reader = result.ReadResult()) 
					{
					 	var selector = rowLoader == null ? null : rowLoader.Selector;
						while (reader.Read())
						{
							var row = new InstallationFraisRow();
							// Inserted marks a row present in the database, which makes SaveAsync
							// choose UPDATE.
							row.RowState = RowState.Inserted;
							// Nullable columns are checked with IsDbNull before reading; FraisId,
							// Id and InstallationId are read directly.
							row._current = new InstallationFraisRecord
							{
								DefautHoraire = reader.IsDbNull(0) ? (bool?)null : reader.GetBoolean(0), 
								DefautRemplacement = reader.IsDbNull(1) ? (bool?)null : reader.GetBoolean(1), 
								Description = reader.IsDbNull(2) ? null : reader.GetString(2), 
								FraisId = reader.GetInt32(3), 
								Id = reader.GetInt32(4), 
								InstallationId = reader.GetInt32(5), 
								Valeur = reader.IsDbNull(6) ? (decimal?)null : reader.GetDecimal(6),
							};
							if(selector != null) selector(reader, row);
							row.Validate();
							// Reset after the selector, which may set properties, so a freshly
							// loaded row is clean; the record copy that follows becomes the
							// baseline for UPDATE.
							row.IsDirty = false;
							row._original = row._current;
							list.Add(row);
						}
					}		    
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				});
		}		    	  
		
		// Save in database
		public void SaveAsync(Action callback)
		{		
			if (IsProcessing) return; 
			// Nothing to send for a clean or deleted row, so the callback runs at once.
			if (!IsDirty) 
			{
				if(callback != null) callback();
				return;			
			}
			if (RowState == RowState.Deleted)
			{
				if(callback != null) callback();
				return;
			} 
			IsProcessing = true;
			var command = new WebCommand();
			if(RowState == RowState.Detached)
			{
				// The statement is followed by SELECT LAST_INSERT_ID(), and ExecuteScalar returns
				// that value as the new id. Example: if the server generates 42, _current.Id
				// becomes 42 whatever Id was sent.
				command.CommandText = "INSERT INTO " + RealTableName + " (" + "`defaut_horaire`" + ","+ "`defaut_remplacement`" + ","+ "`description`" + ","+ "`frais_id`" + ","+ "`id`" + ","+ "`installation_id`" + ","+ "`valeur`" + ") VALUES (" + _current.DefautHoraire.ToSql() +","+ _current.DefautRemplacement.ToSql() +","+ _current.Description.ToSql() +","+ _current.FraisId.ToSql() +","+ _current.Id.ToSql() +","+ _current.InstallationId.ToSql() +","+ _current.Valeur.ToSql() +");SELECT LAST_INSERT_ID();"; 
				command.ExecuteScalar(
					result =>
					{
						// Writing the struct field directly bypasses the Id setter, so no dirty
						// flag or change notification is raised for the new id.
						try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
						// The inserted record, new id included, becomes the baseline for later
						// updates.
						_original = _current;
						// because reset all the fields bindings RowState should be set before
						RowState = RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;
						if (callback != null) callback();
						return;			
					});
			}
			else
			{
				// Every column is rewritten, id included, while the WHERE uses _original.Id, so an
				// edited Id moves the row to the new value.
				command.CommandText = "UPDATE " + RealTableName + 
				" SET `defaut_horaire`=" + _current.DefautHoraire.ToSql()+",`defaut_remplacement`=" + _current.DefautRemplacement.ToSql()+",`description`=" + _current.Description.ToSql()+",`frais_id`=" + _current.FraisId.ToSql()+",`id`=" + _current.Id.ToSql()+",`installation_id`=" + _current.InstallationId.ToSql()+",`valeur`=" + _current.Valeur.ToSql()+
				" WHERE `id` = " + _original.Id.ToSql();
				// Taken when the command is built, so _original records what was sent rather than
				// later edits.
				var saved = _current;
				command.ExecuteNonQuery(
					result =>
					{
						try { result.ReadResult(); } catch { IsProcessing = false; throw; }
						_original = saved;
						// because reset all the fields bindings RowState should be set before
						RowState = RowState.Inserted;
						IsProcessing = false;
						IsDirty = false;
						if (callback != null) callback();
						return;			
					});
			}
		}
											
		// Validation
		public override void Validate()
		{
			base.Validate();
			// Math.Min(int.MaxValue, 100) is 100: a 101-character description fails, while null
			// and empty pass.
			if (Description != null && Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100)); 
		
		}
		
		// field accessors		
		[Display(AutoGenerateField = false)]
		public bool? DefautHoraire			
		{
			get
			{ 
				return _current.DefautHoraire;
			}
			set
			{ 
				if (_current.DefautHoraire == value) return; 	
				var oldValue = _current.DefautHoraire;
				_current.DefautHoraire = value; 
				IsDirty = true; 
				ClearErrors("DefautHoraire");
				OnNotify("DefautHoraire"); 
			}
		}
		
		[Display(AutoGenerateField = false)]
		public bool? DefautRemplacement			
		{
			get
			{ 
				return _current.DefautRemplacement;
			}
			set
			{ 
				if (_current.DefautRemplacement == value) return; 	
				var oldValue = _current.DefautRemplacement;
				_current.DefautRemplacement = value; 
				IsDirty = true; 
				ClearErrors("DefautRemplacement");
				OnNotify("DefautRemplacement"); 
			}
		}
		
		[Display(AutoGenerateField = false)]
		public string Description			
		{
			get
			{ 
				return _current.Description;
			}
			set
			{ 
				// Treats null and "" as the same value, so switching between them changes nothing
				// and leaves IsDirty alone.
				if ((_current.Description ?? "") == (value ?? "")) return;  
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;	
				var oldValue = _current.Description;
				_current.Description = value; 
				IsDirty = true; 
				ClearErrors("Description");
				// Only Description is rechecked on change; the other setters just clear their
				// errors.
				if (Description != null && Description.Length > Math.Min(int.MaxValue, 100)) AddError("Description", string.Format(ErrorResources.ContentToLong, 100)); 
				OnNotify("Description"); 
			}
		}
		
		[Display(AutoGenerateField = false)]
		public int FraisId			
		{
			get
			{ 
				return _current.FraisId;
			}
			set
			{ 
				if (_current.FraisId == value) return; 	
				var oldValue = _current.FraisId;
				_current.FraisId = value; 
				IsDirty = true; 
				ClearErrors("FraisId");
				OnNotify("FraisId"); 
			}
		}
		
		[Display(AutoGenerateField = false)]
		public int Id			
		{
			get
			{ 
				return _current.Id;
			}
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
		
		[Display(AutoGenerateField = false)]
		public int InstallationId			
		{
			get
			{ 
				return _current.InstallationId;
			}
			set
			{ 
				if (_current.InstallationId == value) return; 	
				var oldValue = _current.InstallationId;
				_current.InstallationId = value; 
				IsDirty = true; 
				ClearErrors("InstallationId");
				OnNotify("InstallationId"); 
			}
		}
		
		[Display(AutoGenerateField = false)]
		public decimal? Valeur			
		{
			get
			{ 
				return _current.Valeur;
			}
			set
			{ 
				if (_current.Valeur == value) return; 	
				var oldValue = _current.Valeur;
				_current.Valeur = value; 
				IsDirty = true; 
				ClearErrors("Valeur");
				OnNotify("Valeur"); 
			}
		}
		
		// table foreign key loader 
		public static void LoadAsync(int installationId, Action<List<InstallationFraisRow>> callback)
		{ 
			// Loads every fee row of one installation through the general loader, keeping the
			// default column list and replacing only the FROM part.
			var rowLoader = new RowLoader<InstallationFraisRow>
			{
				Sql = " FROM " + TableName + " WHERE installation_id = " + installationId.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		
		private struct InstallationFraisRecord
		{
			public bool? DefautHoraire;
			public bool? DefautRemplacement;
			public string Description;
			public int FraisId;
			public int Id;
			public int InstallationId;
			public decimal? Valeur;
		}
	}
}
