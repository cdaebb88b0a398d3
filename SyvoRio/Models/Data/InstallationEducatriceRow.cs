/*
 * Maps rows of the installation_educatrice table, keyed by the pair installation_id and
 * personne_id, to an editable object that holds its values in a private record struct. LoadAsync
 * builds a SELECT from a RowLoader or the default clause, reads each result row into _current,
 * validates it and marks it clean, then runs the callback on the UI dispatcher. Setters compare,
 * write into _current, set IsDirty and notify, while BeginEdit, CancelEdit and EndEdit take and
 * restore a snapshot of that record. SaveAsync issues an INSERT for detached rows or an UPDATE
 * located by the loaded keys, and DeleteAsync removes by the current keys.
 */
using System; 
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{ 
	public class InstallationEducatriceRow : Row, IEditableObject
	{ 
		/// <summary>
		/// Matches the four columns of SelectClause, in the same order that LoadAsync reads them by
		/// ordinal.
		/// </summary>
		public const int FieldCount = 4;
		
		public const string SelectClause = "SELECT t.date_modif,t.installation_id,t.personne_id,t.type";
		
		/// <summary>
		/// Holds a boxed copy of _current while an edit is open; boxing a struct copies it, so
		/// setter writes to _current never reach this snapshot. Null means no edit is in progress.
		/// </summary>
		private object _backup;
		
		private InstallationEducatriceRecord _current;
		
		/// <summary>
		/// Key values as last loaded or saved; null until then, in which case UPDATE falls back to
		/// _current for its WHERE clause.
		/// </summary>
		private InstallationEducatriceRecord? _original;
		
		/// <summary>
		/// IsDirty as it was at BeginEdit, restored by CancelEdit so cancelling an edit on a clean
		/// row leaves it clean.
		/// </summary>
		private bool _backupIsDirty;
		
		public static string TableName;
		
		public static string RealTableName;
	
		// static constructor 
		static InstallationEducatriceRow()
		{
			TableName = "installation_educatrice t";
			RealTableName = "installation_educatrice";
		}
		
		// constructor
		public InstallationEducatriceRow()
		{
			// A new row has a null PersonneId, so it starts with the mandatory-field error on that
			// property.
			Validate();
		}
		
		// Begin Edit
		public void BeginEdit()
		{
			// A nested BeginEdit is ignored, so the first snapshot is kept until EndEdit or
			// CancelEdit.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
	 
		// Cancel Edit
		public void CancelEdit()
		{
			if (_backup == null) return;
			_current = (InstallationEducatriceRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;	
			// Setters cleared errors field by field, so errors are rebuilt from the restored
			// values.
			Validate();		
			OnNotify("");

		}
 	 
		// Delete in database
		public void DeleteAsync(Action callback)
		{
			// A call made while another command is in flight returns without running the callback.
			if (IsProcessing) return;
			IsProcessing = true;
			// Deletes by the keys in _current, so unsaved edits to InstallationId or PersonneId
			// change which row is targeted.
			var command = new WebCommand
			              {
			              	CommandText = "DELETE FROM " + RealTableName + " WHERE `installation_id` = " + _current.InstallationId.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql(),
			              };
			command.ExecuteNonQuery(
				result =>
				{
					// On failure IsProcessing is reset and the exception rethrown; RowState,
					// IsDirty and the callback are left untouched.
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
			// Keeps the edited values and IsDirty; only the snapshot is dropped.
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
		public static void LoadAsync(Action<List<InstallationEducatriceRow>> callback, RowLoader<InstallationEducatriceRow> rowLoader = null)
		{
			// Example: with no loader the text is SelectClause plus " FROM installation_educatrice
			// t"; with Distinct set, every "SELECT" becomes "SELECT DISTINCT". A custom Select
			// must keep these four columns first and in this order, since they are read by
			// ordinal.
			string sqlCommand = rowLoader == null || rowLoader.Select == ""
				? SelectClause
				: rowLoader.Select;
			sqlCommand = sqlCommand.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			sqlCommand += rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)
							? " FROM " + TableName
							: rowLoader.Sql;
							
			// Not synchronized with the dispatcher, so the result lambda runs off the UI thread
			// and the callback is marshalled back with BeginInvoke at the end.
			var command = new WebCommand
							{
								CommandText = sqlCommand,
								IsSynchronizedWithDispatcher = false
							};
			command.ExecuteReader(
				result =>
				{
					var list = new List<InstallationEducatriceRow>();
					using (var reader = result.ReadResult()) 
					{
					 	var selector = rowLoader == null ? null : rowLoader.Selector;
						while (reader.Read())
						{
							var row = new InstallationEducatriceRow();
							// Inserted marks a row that exists in the database, so a later
							// SaveAsync sends an UPDATE rather than an INSERT.
							row.RowState = RowState.Inserted;
							row._current = new InstallationEducatriceRecord
							{
								DateModif = reader.IsDbNull(0) ? (DateTime?)null : reader.GetDateTime(0), 
								InstallationId = reader.GetInt32(1), 
								PersonneId = reader.GetString(2), 
								Type = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
							};
							// The selector can read extra columns or set properties; IsDirty is
							// reset after it so the loaded row starts clean.
							if(selector != null) selector(reader, row);
							row.Validate();
							row.IsDirty = false;
							// Copying the struct fixes the keys that SaveAsync will use to find
							// this row, even after they are edited.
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
			// A clean row, or one already deleted, completes at once with no command sent.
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
			// Captured before the command so _original gets the values actually sent, not edits
			// made while it is in flight.
			var saved = _current;
			var command = new WebCommand();
			if(RowState == RowState.Detached)
			{
				// The key is the supplied pair of ids, so nothing is read back after the insert.
				command.CommandText = "INSERT INTO " + RealTableName + " (" + "`date_modif`" + ","+ "`installation_id`" + ","+ "`personne_id`" + ","+ "`type`" + ") VALUES (" + _current.DateModif.ToSql() +","+ _current.InstallationId.ToSql() +","+ _current.PersonneId.ToSql() +","+ _current.Type.ToSql() +")";
			}
			else
			{
				command.CommandText = "UPDATE " + RealTableName + 
				" SET `date_modif`=" + _current.DateModif.ToSql()+",`installation_id`=" + _current.InstallationId.ToSql()+",`personne_id`=" + _current.PersonneId.ToSql()+",`type`=" + _current.Type.ToSql()+
				" WHERE `installation_id` = " + (_original ?? _current).InstallationId.ToSql() + " AND `personne_id` = " + (_original ?? _current).PersonneId.ToSql();
			}
			command.ExecuteNonQuery(
				result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					// because reset all the fields bindings RowState should be set before
					RowState = RowState.Inserted;
					_original = saved;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
					return;			
				});
		}
											
		// Validation
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField); 
			// Math.Min(int.MaxValue, 255) evaluates to 255, so a 256-character id gets the
			// too-long error.
			if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255)); 
		
		}
		
		// field accessors		
		[Display(AutoGenerateField = false)]
		public DateTime? DateModif			
		{
			get
			{ 
				return _current.DateModif;
			}
			set
			{ 
				if (_current.DateModif == value) return; 	
				var oldValue = _current.DateModif;
				_current.DateModif = value; 
				IsDirty = true; 
				ClearErrors("DateModif");
				OnNotify("DateModif"); 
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
		public string PersonneId			
		{
			get
			{ 
				return _current.PersonneId;
			}
			set
			{ 
				// Null and empty are treated as equal: changing null to "" returns here without
				// marking the row dirty.
				if ((_current.PersonneId ?? "") == (value ?? "")) return;  
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;	
				var oldValue = _current.PersonneId;
				_current.PersonneId = value; 
				IsDirty = true; 
				ClearErrors("PersonneId");
				// PersonneId is revalidated on each change, unlike the other fields, which only
				// clear their errors.
				if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField); 
				if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255)); 
				OnNotify("PersonneId"); 
			}
		}
		
		[Display(AutoGenerateField = false)]
		public int? Type			
		{
			get
			{ 
				return _current.Type;
			}
			set
			{ 
				if (_current.Type == value) return; 	
				var oldValue = _current.Type;
				_current.Type = value; 
				IsDirty = true; 
				ClearErrors("Type");
				OnNotify("Type"); 
			}
		}
		
		// table foreign key loader 
		public static void LoadAsync(int installation, Action<List<InstallationEducatriceRow>> callback)
		{ 
			var rowLoader = new RowLoader<InstallationEducatriceRow>
			{
				Sql = " FROM " + TableName + " inner join personne p on p.id = t.personne_id and p.statut = 208 WHERE t.installation_id = " + installation.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		
		private struct InstallationEducatriceRecord
		{
			public DateTime? DateModif;
			public int InstallationId;
			public string PersonneId;
			public int? Type;
		}
	}
}
