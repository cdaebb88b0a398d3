/*
 * Maps rows of the horaire_installation table, one schedule per installation with a start and end,
 * a description and seven weekday flags, onto an editable, validating object, and reads and writes
 * them through WebCommand SQL text. Each row keeps two copies of its fields: _current holds the
 * live values behind the properties, and _original holds the values last read or saved, whose Id
 * locates the stored row on UPDATE. LoadAsync builds rows straight from reader columns 0 to 16 in
 * SelectClause order and marks them Inserted, so a later SaveAsync issues an UPDATE; Detached rows
 * are INSERTed instead. IEditableObject support snapshots _current so that CancelEdit can roll
 * back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public partial class HoraireInstallationRow : Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Number of columns in SelectClause; a RowLoader selector can read extra joined columns
		/// starting at this index.
		/// </summary>
		public const int FieldCount = 17;
		/// <summary>
		/// Column order here must match the reader indexes used in LoadAsync, and the "t." alias
		/// must match the one declared in TableName.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.debut,t.defaut_employe,t.defaut_parent,t.description,t.dimanche,t.fin,t.id,t.installation_id,t.jeudi,t.lundi,t.mardi,t.mercredi,t.modified,t.samedi,t.tableau_id,t.vendredi";
		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; while it is non-null an edit is in progress.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// Plain value struct, so assigning it to another field or to _backup copies every column
		/// at once.
		/// </summary>
		private struct HoraireInstallationRecord
		{
			public int BcId;
			public System.DateTime Debut;
			public bool DefautEmploye;
			public bool DefautParent;
			public string Description;
			public bool Dimanche;
			public System.DateTime Fin;
			public int Id;
			public int InstallationId;
			public bool Jeudi;
			public bool Lundi;
			public bool Mardi;
			public bool Mercredi;
			public Nullable<System.DateTime> Modified;
			public bool Samedi;
			public int TableauId;
			public bool Vendredi;	
		}
		
		private HoraireInstallationRecord _current;
		/// <summary>
		/// Values as last loaded or saved; SaveAsync uses _original.Id in the UPDATE WHERE clause,
		/// so changing Id still updates the stored row.
		/// </summary>
		private HoraireInstallationRecord _original;
		/// <summary>
		/// Includes the alias "t" that SelectClause and every loader WHERE clause refer to, for
		/// example "t.tableau_id".
		/// </summary>
		public static string TableName;
		public static string RealTableName;
		
		static HoraireInstallationRow()
		{
			TableName = "horaire_installation t";
			RealTableName = "horaire_installation";
			
			
		}
		public HoraireInstallationRow()
		{
			// Runs validation up front, so a new row with no Description already reports the
			// mandatory-field error.
			Validate();
		}
		public void BeginEdit()
		{
			// A second BeginEdit before EndEdit or CancelEdit is ignored, so the first snapshot is
			// the one that gets restored.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
		public void CancelEdit()
		{
			if (_backup == null) return ;
			// Restores every field at once and also puts back the dirty flag as it was when the
			// edit began.
			_current = (HoraireInstallationRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			// An empty property name tells bindings that every property may have changed.
			OnNotify("");
		}
		public void DeleteAsync(Action callback)
		{
			// Calls made while a save or delete is still running are dropped without invoking the
			// callback.
			if (IsProcessing) return ;
			IsProcessing = true;
	
			WebCommand command = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};
			command.ExecuteNonQuery(result =>
									{
										// On failure the processing flag is cleared and the error
										// rethrown, leaving RowState and IsDirty unchanged.
										try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
										// Once a row is marked Deleted, SaveAsync sends nothing
										// for it.
										this.RowState = RowState.Deleted;
										this.IsProcessing = false;
										this.IsDirty = false;
										if (callback != null) callback();
									});
		}
		public void EndEdit()
		{
			// Keeps the edited values and drops the snapshot; a later CancelEdit then has nothing
			// to restore.
			_backup = null;
		}
		protected override void OnBeginEdit()
		{
		}
		private void OnRowChanged()
		{
			if (RowChanged != null) RowChanged(this);
		}
		/// <summary>
		/// Without a loader this reads the whole table; a loader can replace the column list, add a
		/// FROM and WHERE tail, request DISTINCT, and supply a selector that reads extra columns
		/// after the first 17.
		/// </summary>
		public static void LoadAsync(Action<List<HoraireInstallationRow>> callback, RowLoader<HoraireInstallationRow> rowLoader = null)
		{
			string select = rowLoader == null || rowLoader.Select == "" ?
				SelectClause : rowLoader.Select;
			// Replace affects every "SELECT" in the column list, including one inside a subquery
			// written in rowLoader.Select.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			string cmdText = select +
				(rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			// The reader callback is not marshalled to the UI thread, so the finished list is
			// posted to the dispatcher at the end.
			WebCommand command = new WebCommand { CommandText = cmdText, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
								  {
								  	var list = new List<HoraireInstallationRow>();
									using (var r = result.ReadResult())
									{
										var selector = rowLoader == null ? null : rowLoader.Selector;
										while (r.Read())
										{
											// Indexes 0 to 16 follow SelectClause order; Modified
											// is the only column read as nullable, and the row is
											// marked Inserted because it already exists in the
											// table.
											var row = new HoraireInstallationRow { RowState = RowState.Inserted, _current = new HoraireInstallationRecord { BcId = r.GetInt32(0), Debut = r.GetDateTime(1), DefautEmploye = r.GetBoolean(2), DefautParent = r.GetBoolean(3), Description = r.GetString(4), Dimanche = r.GetBoolean(5), Fin = r.GetDateTime(6), Id = r.GetInt32(7), InstallationId = r.GetInt32(8), Jeudi = r.GetBoolean(9), Lundi = r.GetBoolean(10), Mardi = r.GetBoolean(11), Mercredi = r.GetBoolean(12), Modified = r.IsDbNull(13) ? (Nullable<System.DateTime>)null : r.GetDateTime(13), Samedi = r.GetBoolean(14), TableauId = r.GetInt32(15), Vendredi = r.GetBoolean(16) } };

											// Runs before validation and before the original
											// snapshot, so values it sets count as loaded, not as
											// edits.
											if (selector != null) selector(r, row );
											row.Validate();
											// Validation and the selector may go through property
											// setters that set IsDirty, so the flag is cleared
											// afterwards.
											row.IsDirty = false;
											row._original = row._current;
											list.Add(row);
										}
									}
									Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
								  });
		}
		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return ;
			// A clean row calls back at once without any database request.
			if (! IsDirty)
			{
				if (callback != null) callback();
				return ;
			}
			else if (this.RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return ;
			}
			IsProcessing = true;
	
			WebCommand command = new WebCommand();
			// Detached rows are inserted; every other state, including Inserted rows from
			// LoadAsync, is updated.
			if (this.RowState == RowState.Detached)
			{
				// The id column is sent as well, and the id reported by LAST_INSERT_ID is then
				// stored as the row's Id.
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`debut`,`defaut_employe`,`defaut_parent`,`description`,`dimanche`,`fin`,`id`,`installation_id`,`jeudi`,`lundi`,`mardi`,`mercredi`,`modified`,`samedi`,`tableau_id`,`vendredi`) VALUES (" + _current.BcId.ToSql() + "," + _current.Debut.ToSql() + "," + _current.DefautEmploye.ToSql() + "," + _current.DefautParent.ToSql() + "," + _current.Description.ToSql() + "," + _current.Dimanche.ToSql() + "," + _current.Fin.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Jeudi.ToSql() + "," + _current.Lundi.ToSql() + "," + _current.Mardi.ToSql() + "," + _current.Mercredi.ToSql() + "," + _current.Modified.ToSql() + "," + _current.Samedi.ToSql() + "," + _current.TableauId.ToSql() + "," + _current.Vendredi.ToSql() + ");SELECT LAST_INSERT_ID();";
	
				command.ExecuteScalar(result =>
										{
											// If reading the result fails the row stays Detached
											// and dirty, so a retry inserts again.
											try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
											_original = _current;
											this.RowState = RowState.Inserted;
											this.IsProcessing = false;
											this.IsDirty = false;
											if (callback != null) callback();
										});
			}
			else
			{
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`debut`=" + _current.Debut.ToSql() + ",`defaut_employe`=" + _current.DefautEmploye.ToSql() + ",`defaut_parent`=" + _current.DefautParent.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`dimanche`=" + _current.Dimanche.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`jeudi`=" + _current.Jeudi.ToSql() + ",`lundi`=" + _current.Lundi.ToSql() + ",`mardi`=" + _current.Mardi.ToSql() + ",`mercredi`=" + _current.Mercredi.ToSql() + ",`modified`=" + _current.Modified.ToSql() + ",`samedi`=" + _current.Samedi.ToSql() + ",`tableau_id`=" + _current.TableauId.ToSql() + ",`vendredi`=" + _current.Vendredi.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
	
				// Snapshot of the values actually sent, so _original reflects them even if
				// properties change before the reply arrives.
				var saved = _current;
				command.ExecuteNonQuery(result =>
										{
											try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
											_original = saved;
											this.RowState = RowState.Inserted;
											this.IsProcessing = false;
											this.IsDirty = false;
											if (callback != null) callback();
										});
			}
		}
		/// <summary>
		/// Re-checks Description on top of the base rules: it must contain a non-blank character
		/// and at most 100 characters, so 101 characters add a ContentToLong error.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrWhiteSpace(Description))
				AddError("Description", ErrorResources.MandatoryField);
			
			if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 100))
				AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
			
		}
		[Display(AutoGenerateField = false)]
		public int BcId
		{
			get { return _current.BcId; }
			set
			{
				// Every setter returns early on an equal value, so no dirty flag, error clearing
				// or notification happens.
				if (_current.BcId == value) return ;
				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				
				// Only this property's errors are cleared; no new rule is checked, so a later
				// Validate call is needed to re-check the row.
				ClearErrors("BcId");
				
				OnNotify("BcId");
			}
		}
		[Display(AutoGenerateField = false)]
		public System.DateTime Debut
		{
			get { return _current.Debut; }
			set
			{
				if (_current.Debut == value) return ;
				var oldValue = _current.Debut;
				_current.Debut = value;
				IsDirty = true;
				
				ClearErrors("Debut");
				
				OnNotify("Debut");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool DefautEmploye
		{
			get { return _current.DefautEmploye; }
			set
			{
				if (_current.DefautEmploye == value) return ;
				var oldValue = _current.DefautEmploye;
				_current.DefautEmploye = value;
				IsDirty = true;
				
				ClearErrors("DefautEmploye");
				
				OnNotify("DefautEmploye");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool DefautParent
		{
			get { return _current.DefautParent; }
			set
			{
				if (_current.DefautParent == value) return ;
				var oldValue = _current.DefautParent;
				_current.DefautParent = value;
				IsDirty = true;
				
				ClearErrors("DefautParent");
				
				OnNotify("DefautParent");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return _current.Description; }
			set
			{
				// Both checks treat null and "" as equal, so switching between them does not mark
				// the row dirty.
				if ((_current.Description ?? "") == (value ?? "")) return ;
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
				var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				
				ClearErrors("Description");
				
				// Same rules as Validate, applied immediately so bindings show the error as the
				// value changes.
				if (string.IsNullOrWhiteSpace(Description))
					AddError("Description", ErrorResources.MandatoryField);
				
				if (Description != null && Description.Length > Math.Min(Int32.MaxValue,100))
					AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
										
				OnNotify("Description");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Dimanche
		{
			get { return _current.Dimanche; }
			set
			{
				if (_current.Dimanche == value) return ;
				var oldValue = _current.Dimanche;
				_current.Dimanche = value;
				IsDirty = true;
				
				ClearErrors("Dimanche");
				
				OnNotify("Dimanche");
			}
		}
		[Display(AutoGenerateField = false)]
		public System.DateTime Fin
		{
			get { return _current.Fin; }
			set
			{
				if (_current.Fin == value) return ;
				var oldValue = _current.Fin;
				_current.Fin = value;
				IsDirty = true;
				
				ClearErrors("Fin");
				
				OnNotify("Fin");
			}
		}
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				// Changing Id does not move the stored row until SaveAsync, which still finds it
				// by _original.Id.
				if (_current.Id == value) return ;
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
			get { return _current.InstallationId; }
			set
			{
				if (_current.InstallationId == value) return ;
				var oldValue = _current.InstallationId;
				_current.InstallationId = value;
				IsDirty = true;
				
				ClearErrors("InstallationId");
				
				OnNotify("InstallationId");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Jeudi
		{
			get { return _current.Jeudi; }
			set
			{
				if (_current.Jeudi == value) return ;
				var oldValue = _current.Jeudi;
				_current.Jeudi = value;
				IsDirty = true;
				
				ClearErrors("Jeudi");
				
				OnNotify("Jeudi");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Lundi
		{
			get { return _current.Lundi; }
			set
			{
				if (_current.Lundi == value) return ;
				var oldValue = _current.Lundi;
				_current.Lundi = value;
				IsDirty = true;
				
				ClearErrors("Lundi");
				
				OnNotify("Lundi");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Mardi
		{
			get { return _current.Mardi; }
			set
			{
				if (_current.Mardi == value) return ;
				var oldValue = _current.Mardi;
				_current.Mardi = value;
				IsDirty = true;
				
				ClearErrors("Mardi");
				
				OnNotify("Mardi");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Mercredi
		{
			get { return _current.Mercredi; }
			set
			{
				if (_current.Mercredi == value) return ;
				var oldValue = _current.Mercredi;
				_current.Mercredi = value;
				IsDirty = true;
				
				ClearErrors("Mercredi");
				
				OnNotify("Mercredi");
			}
		}
		[Display(AutoGenerateField = false)]
		public Nullable<System.DateTime> Modified
		{
			get { return _current.Modified; }
			set
			{
				if (_current.Modified == value) return ;
				var oldValue = _current.Modified;
				_current.Modified = value;
				IsDirty = true;
				
				ClearErrors("Modified");
				
				OnNotify("Modified");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Samedi
		{
			get { return _current.Samedi; }
			set
			{
				if (_current.Samedi == value) return ;
				var oldValue = _current.Samedi;
				_current.Samedi = value;
				IsDirty = true;
				
				ClearErrors("Samedi");
				
				OnNotify("Samedi");
			}
		}
		[Display(AutoGenerateField = false)]
		public int TableauId
		{
			get { return _current.TableauId; }
			set
			{
				if (_current.TableauId == value) return ;
				var oldValue = _current.TableauId;
				_current.TableauId = value;
				IsDirty = true;
				
				ClearErrors("TableauId");
				
				OnNotify("TableauId");
			}
		}
		[Display(AutoGenerateField = false)]
		public bool Vendredi
		{
			get { return _current.Vendredi; }
			set
			{
				if (_current.Vendredi == value) return ;
				var oldValue = _current.Vendredi;
				_current.Vendredi = value;
				IsDirty = true;
				
				ClearErrors("Vendredi");
				
				OnNotify("Vendredi");
			}
		}
	
		/// <summary>
		/// The convenience loaders only build the FROM and WHERE tail and pass it to LoadAsync with
		/// the default column list.
		/// </summary>
		public static void LoadAsync(int installation_id, Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName + " WHERE installation_id = " + installation_id.ToSql()
			};
			LoadAsync(callback, loader);
		}
			
		/// <summary>
		/// Joins installation to filter schedules by the bc_id of their installation rather than by
		/// t.bc_id.
		/// </summary>
		public static void LoadAllBCAsync(int bc_id, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName +" INNER JOIN installation i ON t.installation_id = i.id WHERE i.bc_id = " + bc_id.ToSql()
			};
			LoadAsync(callback, loader);
		}
		
		public static void LoadAccesAsync(int installation_id, int bc_id, Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName +" INNER JOIN installation i ON t.installation_id = i.id WHERE i.bc_id = " + bc_id.ToSql() +
					(installation_id.IsNotNull() && installation_id > 0 ? " AND i.id = " + installation_id.ToSql() : "")
			};
			LoadAsync(callback, loader);
		}
		
		/// <summary>
		/// Returns only schedules flagged defaut_parent across all installations of the given bc.
		/// </summary>
		public static void LoadDefautParentAccesBCAsync(int bc_id, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName +" INNER JOIN installation i ON t.installation_id = i.id WHERE i.bc_id = " + bc_id.ToSql() +
					" AND t.defaut_parent = 1",
			};
			LoadAsync(callback, loader);
		}
		
		public static void LoadDefautEmployeAccesBCAsync(int bc_id, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName +" INNER JOIN installation i ON t.installation_id = i.id WHERE i.bc_id = " + bc_id.ToSql() +
					" AND t.defaut_employe = 1",
			};
			LoadAsync(callback, loader);
		}
		
		/// <summary>
		/// Same default_parent filter as above, limited to one installation instead of a whole bc.
		/// </summary>
		public static void LoadDefautParentAccesInstallationAsync(int installation_id, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName +" INNER JOIN installation i ON t.installation_id = i.id WHERE i.id = " + installation_id.ToSql() +
					" AND t.defaut_parent = 1",
			};
			LoadAsync(callback, loader);
		}
		
		public static void LoadDefautEmployeAccesInstallationAsync(int installation_id, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName +" INNER JOIN installation i ON t.installation_id = i.id WHERE i.id = " + installation_id.ToSql() +
					" AND t.defaut_employe = 1",
			};
			LoadAsync(callback, loader);
		}		
	}
}
