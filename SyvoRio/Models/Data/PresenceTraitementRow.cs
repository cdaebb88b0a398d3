/*
 * Represents one row of the presence_traitement table as an editable, validating object that
 * loads, inserts, updates and deletes itself by sending SQL text through WebCommand. Field values
 * live in a private record struct held in _current. Property setters write into it, mark the row
 * dirty and rerun the length checks. _original keeps the last values read or saved, so an update
 * can find the row by its stored id. BeginEdit, CancelEdit and EndEdit snapshot and restore that
 * struct, and queries run asynchronously and hand results back through callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using Telerik.Windows.Controls;

// ReSharper disable once CheckNamespace

namespace SyvoRio.Models.Data{ 
    public class PresenceTraitementRow : Row, IEditableObject {

        #region Properties
            [Display(AutoGenerateField = false)]
            public int? BcId {
				get { return _current.BcId;}
				set { 
					// All mapped setters follow this pattern: an equal value returns early, so
					// IsDirty and change notifications happen only on a real change, and the
					// field's errors are cleared before any re-check.
					if (_current.BcId == value) return; 
					_current.BcId = value;
					IsDirty = true; 
					ClearErrors("BcId");
					OnNotify("BcId");
				}
			}
            [Display(AutoGenerateField = false)]
            public DateTime? Date {
				get { return _current.Date;}
				set { 
					if (_current.Date == value) return; 
					_current.Date = value;
					IsDirty = true; 
					ClearErrors("Date");
					OnNotify("Date");
				}
			}
            [Display(AutoGenerateField = false)]
            public int? Duree {
				get { return _current.Duree;}
				set { 
					if (_current.Duree == value) return; 
					_current.Duree = value;
					IsDirty = true; 
					ClearErrors("Duree");
					OnNotify("Duree");
				}
			}
            [Display(AutoGenerateField = false)]
            public int Id {
				get { return _current.Id;}
				set { 
					if (_current.Id == value) return; 
					_current.Id = value;
					IsDirty = true; 
					ClearErrors("Id");
					OnNotify("Id");
				}
			}
            [Display(AutoGenerateField = false)]
            public int? InstallationId {
				get { return _current.InstallationId;}
				set { 
					if (_current.InstallationId == value) return; 
					_current.InstallationId = value;
					IsDirty = true; 
					ClearErrors("InstallationId");
					OnNotify("InstallationId");
				}
			}
            [Display(AutoGenerateField = false)]
            public string Ip {
				get { return _current.Ip;}
				set { 
					// Null and empty string count as the same value here, so assigning "" to a
					// null Ip neither dirties the row nor notifies.
					if((_current.Ip ?? "") == (value ?? "")) return;
					// ReSharper disable once RedundantCheckBeforeAssignment
					if ((string.IsNullOrEmpty(_current.Ip) ? null : _current.Ip) == (string.IsNullOrEmpty(value) ? null : value)) return;
					_current.Ip = value;
					IsDirty = true; 
					ClearErrors("Ip");
					// The 45-character limit is checked right after clearing, so a 46-character
					// value is still stored but carries an error.
					if (Ip != null && Ip.Length > 45)
						AddError("Ip", string.Format(ErrorResources.ContentToLong, 45));
					OnNotify("Ip");
				}
			}
            [Display(AutoGenerateField = false)]
            public string PuceId {
				get { return _current.PuceId;}
				set { 
					if((_current.PuceId ?? "") == (value ?? "")) return;
					// ReSharper disable once RedundantCheckBeforeAssignment
					if ((string.IsNullOrEmpty(_current.PuceId) ? null : _current.PuceId) == (string.IsNullOrEmpty(value) ? null : value)) return;
					_current.PuceId = value;
					IsDirty = true; 
					ClearErrors("PuceId");
					// Same pattern as Ip with a limit of 255 characters; a longer value is kept
					// and flagged rather than rejected.
					if (PuceId != null && PuceId.Length > 255)
						AddError("PuceId", string.Format(ErrorResources.ContentToLong, 255));
					OnNotify("PuceId");
				}
			}
        #endregion    
            
        #region Members&constructor

        /// <summary>
        /// Working copy of the values. Because the record is a struct, every assignment to or from
        /// this field copies all fields, which is what makes _original and _backup independent
        /// snapshots.
        /// </summary>
        private PresenceTraitementRecord _current;
        /// <summary>
        /// Values as last loaded or saved; its Id is the key used in the UPDATE WHERE clause, so Id
        /// itself can be changed and saved.
        /// </summary>
        private PresenceTraitementRecord _original;
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// Number of mapped columns in SelectClause; a custom loader's extra columns start at this
        /// index.
        /// </summary>
        public const int FieldCount = 7;
        public const string SelectClause = "SELECT t.bc_id,t.date,t.duree,t.id,t.installation_id,t.ip,t.puce_id";
        /// <summary>
        /// TableName carries the alias t used by SELECT and joins, while RealTableName, without
        /// alias, is used by INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
		public static string RealTableName;
        static PresenceTraitementRow() {
            TableName = "presence_traitement t";
			RealTableName = "presence_traitement";        
        }
        /// <summary>
        /// Validation runs at once so a new empty row carries its errors from the start.
        /// </summary>
        public PresenceTraitementRow() { Validate(); }
        #endregion

        #region Methods
			
		/// <summary>
		/// Only the first BeginEdit takes a snapshot; nested calls leave the earlier one in place,
		/// and the dirty flag is saved alongside it.
		/// </summary>
		public void BeginEdit() { if (_backup != null) return; _backup = _current; _backupIsDirty = IsDirty; OnBeginEdit(); }

        /// <summary>
        /// Restores the snapshot and dirty flag, then revalidates because errors added during the
        /// edit belong to the discarded values.
        /// </summary>
        public void CancelEdit() {
            if (_backup == null) return;
			_current = (PresenceTraitementRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			// re-validate with old data
			Validate();
			// An empty property name is the INotifyPropertyChanged convention for all properties,
			// since any of them may have reverted.
			OnNotify("");
        }

        public void DeleteAsync(Action callback)  {

            // IsProcessing makes a second delete or save while a request is pending a silent
            // no-op.
            if (IsProcessing) return;
			IsProcessing = true;

            //----------- delete command---------------
            var command = new WebCommand {
                CommandText = "DELETE FROM " + RealTableName
                            + " WHERE `id` = " + _current.Id.ToSql()
            };
            command.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; } // Throw exception if there was a web error
				// The object stays in memory marked Deleted, and SaveAsync afterwards treats it as
				// nothing to do.
				RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values by dropping the snapshot, so a following CancelEdit has nothing
        /// to restore.
        /// </summary>
        public void EndEdit() { _backup = null; }

        protected override void OnBeginEdit() { }
      
        private void OnRowChanged() {
            if (RowChanged != null) RowChanged(this);
        }

        /// <summary>
        /// Builds the SELECT from SelectClause or the loader's Select, then appends FROM with
        /// TableName or the loader's own Sql tail. For example, with no loader the text is
        /// SelectClause followed by " FROM presence_traitement t".
        /// </summary>
        public static void LoadAsync(Action<List<PresenceTraitementRow>> callback, RowLoader<PresenceTraitementRow> rowLoader = null)  {
            var sqlSelect = (rowLoader == null || rowLoader.Select == "") ? SelectClause 
						: rowLoader.Select;
			// Replace swaps every occurrence of SELECT in the clause, not only the first.
			sqlSelect = sqlSelect.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			// Build SQL ---loader sql----
			var sql = sqlSelect + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql );
            // The reader callback is not marshalled to the dispatcher, so rows are built off the
            // UI thread and only the finished list is posted back below.
            var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result => {
                var list = new List<PresenceTraitementRow>();
                using (var r = result.ReadResult()) {
                    //----Iterate----
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    // Columns are read by position, so indexes 0 to 6 must follow the order of
                    // SelectClause; id is read without a null check.
                    while (r.Read()) {
                        // create row
                        var row = new PresenceTraitementRow {
                            RowState = RowState.Inserted,
                            _current = new PresenceTraitementRecord {
                                BcId = r.IsDbNull(0) ? (int?) null : r.GetInt32(0),
	                            Date = r.IsDbNull(1) ? (DateTime?) null : r.GetDateTime(1),
	                            Duree = r.IsDbNull(2) ? (int?) null : r.GetInt32(2),
	                            Id = r.GetInt32(3),
	                            InstallationId = r.IsDbNull(4) ? (int?) null : r.GetInt32(4),
	                            Ip = r.IsDbNull(5) ? null : r.GetString(5),
	                            PuceId = r.IsDbNull(6) ? null : r.GetString(6),
                            }
                        };

                        // The loader's Selector reads columns beyond FieldCount before validation,
                        // so calculated values are present when the row is handed out.
                        if (selector != null) selector(r, row);
                        row.Validate();
                        // Cleared after Validate and the selector because loading is not a user
                        // change; _original then records the loaded values.
                        row.IsDirty = false;
                        row._original = row._current;
                         list.Add(row);    
                     }
                   }
                  // callback on UI thread
                  Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }

        public void SaveAsync(Action callback) {
            if (IsProcessing) return;
            // A clean row or a deleted row completes immediately, still calling the callback,
            // without sending anything.
            if (!IsDirty) {if (callback != null) callback(); return;}
            if (RowState == RowState.Deleted) { if (callback != null) callback(); return;}
			IsProcessing = true;

			// ---------Insert------------
			var command = new WebCommand();
			// Detached marks a row never stored; every other state is saved with an UPDATE.
			if (RowState == RowState.Detached) {
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`date`,`duree`,`id`,`installation_id`,`ip`,`puce_id`) VALUES (" 
				+ _current.BcId.ToSql() + "," 
				+ _current.Date.ToSql() + "," 
				+ _current.Duree.ToSql() + "," 
				+ _current.Id.ToSql() + "," 
				+ _current.InstallationId.ToSql() + "," 
				+ _current.Ip.ToSql() + "," 
				+ _current.PuceId.ToSql() + ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result => {
					// The LAST_INSERT_ID scalar replaces Id; going through the setter marks the
					// row dirty, which is reset a few lines below.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
            else {
				// ---------Update------------
				command.CommandText = "UPDATE " + RealTableName + " SET " 
				+ "`bc_id`=" + _current.BcId.ToSql() + "," 
				+ "`date`=" + _current.Date.ToSql() + "," 
				+ "`duree`=" + _current.Duree.ToSql() + "," 
				+ "`id`=" + _current.Id.ToSql() + "," 
				+ "`installation_id`=" + _current.InstallationId.ToSql() + "," 
				+ "`ip`=" + _current.Ip.ToSql() + "," 
				+ "`puce_id`=" + _current.PuceId.ToSql()
				+ " WHERE `id` = " + _original.Id.ToSql();
                // Captures the values actually sent, so _original matches what was written even if
                // _current is edited while the update is pending.
                var saved = _current;
                command.ExecuteNonQuery(result => {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; } // Throw exception if there was a web error
					_original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }  
        }

		/// <summary>
		/// Adds length errors after the base validation. Math.Min(Int32.MaxValue, 45) is simply 45,
		/// so the limits match the setters.
		/// </summary>
		public override void Validate() {
			base.Validate();
			if (Ip != null && Ip.Length > Math.Min(Int32.MaxValue, 45))
				AddError("Ip", string.Format(ErrorResources.ContentToLong, 45));
			if (PuceId != null && PuceId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PuceId", string.Format(ErrorResources.ContentToLong, 255));
		}
		
		#endregion

		#region Custom Code

/// <summary>
/// Loads the rows for one bc_id and calendar day. The Sql starts with a comma so its columns
/// continue SelectClause: index 7 is the installation name, 8 the time of date plus duree minus one
/// minute, and 9 the names found through personne and educatrice_puce, joined as nom1,nom2. For
/// example, 08:00 with duree 30 gives 08:29:00. {0} is filled with bc in every subquery.
/// </summary>
public static void LoadAsync(int bc, DateTime date, Action<List<PresenceTraitementRow>> callback)  {
	// Build SQL ---loader sql----
 	var loader = new RowLoader<PresenceTraitementRow>() { 
		Sql = string.Format(", i.nom, time(date_add(t.date, interval t.duree-1 minute)), concat(coalesce(nom1,''), ',', coalesce(nom2,''))  FROM " + TableName 
		+ " left outer join installation i on i.id = t.installation_id " 
		+ "  left outer join (select puce_id, group_concat( prenom, ' ', nom) nom1 from personne where bc_id = {0} group by puce_id) p on p.puce_id = t.puce_id "
        + "  left outer join (select ep.puce_id, group_concat( p.prenom, ' ', p.nom) nom2 from educatrice_puce ep join personne p on ep.personne_id = p.id where p.bc_id = {0} group by ep.puce_id) ep on ep.puce_id = t.puce_id "
                        + " WHERE t.bc_id = {0} and date(t.date) = " + date.Date.ToSql(), bc),
		Selector = LoadCalc
	};
	LoadAsync(callback, loader);
}
		
/// <summary>
/// Passed as Selector, so it runs once per record before validation and fills the calculated
/// properties from columns 7 to 9.
/// </summary>
private static void LoadCalc(WebReader r, PresenceTraitementRow row)  {			
	row.InstallationNom = r.GetString(7, "");
	row.DateFin = r.GetDateTimeOrNull(8);
	// Column 8 holds only a time of day, so it is moved onto the day of Date; it stays as read
	// when Date is null.
	if (row.Date != null && row.DateFin != null)
		row.DateFin = new DateTime(row.Date.Value.Year, row.Date.Value.Month, row.Date.Value.Day, 
		row.DateFin.Value.Hour, row.DateFin.Value.Minute, row.DateFin.Value.Second);
	row.NomPersonnes = r.GetString(9, "");
	// concat always inserts a comma, so "A," from an empty nom2 loses its trailing comma and ","
	// from two empty parts becomes an empty string.
	if (row.NomPersonnes.LastIndexOf(',') == row.NomPersonnes.Length -1) row.NomPersonnes = row.NomPersonnes.Substring(0, row.NomPersonnes.Length-1);
}

        /// <summary>
        /// Calculated properties only notify: they never set IsDirty, are not validated and take no
        /// part in INSERT or UPDATE.
        /// </summary>
        public string InstallationNom {
            get { return _current.InstallationNom; }
            set { if (_current.InstallationNom == value) return; _current.InstallationNom = value; OnNotify("InstallationNom");} 
        } 
        public string NomPersonnes {
            get { return _current.NomPersonnes; }
            set { if (_current.NomPersonnes == value) return; _current.NomPersonnes = value; OnNotify("NomPersonnes");} 
        } 
        public DateTime? DateFin {
            get { return _current.DateFin; }
            set { if (_current.DateFin == value) return; _current.DateFin = value; OnNotify("DateFin");} 
        } 
		#endregion

		#region Embedded Structure
			/// <summary>
			/// Fields mirror the seven columns in SelectClause order, followed by the values
			/// LoadCalc fills.
			/// </summary>
			struct PresenceTraitementRecord {
				public int? BcId;
				public DateTime? Date;
				public int? Duree;
				public int Id;
				public int? InstallationId;
				public string Ip;
				public string PuceId;
                // Calculated
                public string InstallationNom;
                public DateTime? DateFin;
                public string NomPersonnes;
                
			}
		#endregion
    }
      
}
