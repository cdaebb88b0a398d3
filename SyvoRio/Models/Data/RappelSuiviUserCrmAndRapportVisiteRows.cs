/*
 * Two row classes map the rows of two database tables to bindable, editable objects. Each keeps
 * its column values in a private record struct, held three ways: the live copy, an original copy
 * set after a load or save, and a backup copy taken for edit cancellation. Static LoadAsync builds
 * a SELECT, runs it through WebCommand, turns each reader row into a clean row marked Inserted,
 * and hands the list to the caller on the UI dispatcher. SaveAsync sends an INSERT for Detached
 * rows and an UPDATE keyed on the original Id otherwise. DeleteAsync removes by the current Id,
 * and IsProcessing stops overlapping calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using SyvoRio.Models.Data;
using SyvoRio.Helpers;


/*
* Classe RappelSuiviUserCrmRow
* Requête RappelSuiviUserCrm()
*/
namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Row for rappel_suivi_user_crm. Besides the four stored columns it carries SuiviDesc, which
	/// only the personne-filtered loader fills and which no INSERT or UPDATE writes.
	/// </summary>
	public class RappelSuiviUserCrmRow: Row, IEditableObject
	{
		#region Metadata
		public const int FieldCount = 4;
		public const string SelectClause = "SELECT t.id,t.personne_id,t.rappel,t.suivi_id";
		/// <summary>
		/// TableName carries the alias t that SelectClause and the custom loader SQL refer to.
		/// RealTableName has no alias and is used by the INSERT, UPDATE and DELETE statements.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		static RappelSuiviUserCrmRow()
		{
			TableName = "rappel_suivi_user_crm t";
			RealTableName = "rappel_suivi_user_crm";
		}

		#endregion

		#region CTors

		/// <summary>
		/// The record is a struct, so assigning it to _original or boxing it into _backup takes a
		/// copy. Later edits to _current leave those snapshots unchanged.
		/// </summary>
		private RappelSuiviUserCrmRecord _current;
		private RappelSuiviUserCrmRecord _original;
		private object _backup;
		private bool _backupIsDirty;

		public RappelSuiviUserCrmRow() : base()
		{
			//Initial validate
			Validate();
		}

		/// <summary>
		/// Without a prior BeginEdit this does nothing. Otherwise it restores the values and the
		/// dirty flag from BeginEdit and revalidates, since errors raised by the edited values may
		/// no longer apply. It then notifies with an empty name, the usual INotifyPropertyChanged
		/// signal for all properties.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null)
				return;

			_current = (RappelSuiviUserCrmRecord) _backup;
			_backup = null;

			IsDirty = _backupIsDirty;

			Validate();
			OnNotify("");	
		}

		public void BeginEdit()
		{
			// Nested BeginEdit calls keep the first snapshot, so CancelEdit rolls back to the
			// state before the outermost edit.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			base.OnBeginEdit();
		}

		/// <summary>
		/// Commits the edit in memory only; nothing reaches the database until SaveAsync.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}

		#endregion

		#region Delete

		public void DeleteAsync(Action callback)
		{
			// A call made while another operation is running returns without invoking the
			// callback.
			if (IsProcessing)
				return;
			IsProcessing = true;

			var cmd = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};
			cmd.ExecuteNonQuery(result =>
			{
				// On failure the flag is reset and the exception rethrown, so RowState stays as it
				// was and the callback is not called.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// A Deleted row makes any later SaveAsync invoke its callback without sending
				// anything.
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		#endregion

		#region Reader

		/// <summary>
		/// Left empty; BeginEdit calls the base version directly, so that base behaviour still
		/// runs.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged()
		{
			var handler = RowChanged;
			if(handler != null)
				handler(this);
		}

		#endregion

		#region Load

		public static void LoadAsync(Action<List<RappelSuiviUserCrmRow>> callback, RowLoader<RappelSuiviUserCrmRow> rowLoader = null)
		{
			// The reader below always takes ordinals 0 to 3 with fixed types, so a custom Select
			// must list id, personne_id, rappel and suivi_id first and in that order. An empty
			// Select falls back to SelectClause.
			string sel = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			// With Distinct set, "SELECT t.id,..." becomes "SELECT DISTINCT t.id,...".
			sel = sel.Replace("SELECT", 
				(rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			// A custom Sql replaces the whole default FROM part, so it must supply its own FROM.
			// It may also start with extra columns, as in ", s.titre FROM ...".
			string sql = sel +
				((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
			var cmd = new WebCommand
			{
				CommandText = sql,
				IsSynchronizedWithDispatcher = false
			};
			cmd.ExecuteReader(result =>
			{
				var list = new List<RappelSuiviUserCrmRow>();
				using (WebReader reader = result.ReadResult())
				{
					// The Selector runs after the fixed columns are read, so it can pick up extra
					// columns at ordinal 4 and beyond.
					var read = (rowLoader == null) ? null : rowLoader.Selector;
					while (reader.Read())
					{
						var row = new RappelSuiviUserCrmRow();
						// Loaded rows count as Inserted, so a later SaveAsync issues an UPDATE
						// rather than an INSERT.
						row.RowState = RowState.Inserted;
						row._current = new RappelSuiviUserCrmRecord
						{
							Id = reader.GetInt32(0),
							PersonneId = reader.IsDbNull(1) ?  (string)null : reader.GetString(1),
							Rappel = reader.IsDbNull(2) ?  (Int32?)null : reader.GetInt32(2),
							SuiviId = reader.IsDbNull(3) ?  (string)null : reader.GetString(3)		
						};

						if (read != null)
							read(reader, row);
						row.Validate();
						// Dirty is cleared after the Selector and Validate, so property setters
						// called by the Selector do not leave a fresh row dirty. _original is
						// copied last so that it includes the Selector's values.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				// The command runs without dispatcher synchronisation, so the finished list is
				// posted back to the UI dispatcher here.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}


		#endregion

		#region Save

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// Clean rows and deleted rows finish at once, with the callback still invoked.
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

			var cmd = new WebCommand();
			// Detached marks a row that has never been stored.
			if (RowState == RowState.Detached)
			{
				// The SELECT LAST_INSERT_ID() appended here makes the scalar result the key the
				// database assigned. That key then replaces the Id that was sent.
				cmd.CommandText = "INSERT INTO " + RealTableName +
					" (`id`,`personne_id`,`rappel`,`suivi_id`) VALUES (" + 
					_current.Id.ToSql() + "," + 
					_current.PersonneId.ToSql() + "," + 
					_current.Rappel.ToSql() + "," + 
					_current.SuiviId.ToSql() + ");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(result =>
				{
					// Convert.ToInt32 accepts the scalar in whatever numeric or string form the
					// reader returns, e.g. 42L becomes 42.
					try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
			else
			{
				// The WHERE clause uses _original.Id, so changing the Id property changes the key.
				// With original 7 and current 9, this sends SET `id`=9 ... WHERE `id` = 7.
				cmd.CommandText = "UPDATE " + RealTableName  + 
					" SET `id`=" + _current.Id.ToSql() + "," + 
					"`personne_id`=" + _current.PersonneId.ToSql() + "," + 
					"`rappel`=" + _current.Rappel.ToSql() + "," + 
					"`suivi_id`=" + _current.SuiviId.ToSql() +
					" WHERE `id` = " + _original.Id.ToSql();
				// The values are captured as they were sent, so _original records what the server
				// received even if the row is edited while the command runs.
				var saved = _current;
				cmd.ExecuteNonQuery(result =>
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
		}


		#endregion

		#region Properties


		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}
			set
			{
				// Setting the same value returns early, so it neither dirties the row nor raises a
				// notification.
				if (_current.Id == value)
					return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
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
				// Null and "" count as equal. Setting "" over a stored null maps both sides to ""
				// and returns without marking the row dirty.
				if ((_current.PersonneId == null ? "" : _current.PersonneId) == (value == null ? "" : value))
					return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				// The value is stored before the check, so a 256-character string is kept and
				// dirties the row, but it also carries a ContentToLong error.
				if (PersonneId != null && PersonneId.Length > 255)
					this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}


		[Display(AutoGenerateField = false)]
		public Int32? Rappel
		{
			get
			{
				return _current.Rappel;
			}
			set
			{
				if (_current.Rappel == value)
					return;
				var oldValue = _current.Rappel;
				_current.Rappel = value;
				IsDirty = true;
				ClearErrors("Rappel");
				OnNotify("Rappel");
			}
		}


		[Display(AutoGenerateField = false)]
		public string SuiviId
		{
			get
			{
				return _current.SuiviId;
			}
			set			
			{
				if ((_current.SuiviId == null ? "" : _current.SuiviId) == (value == null ? "" : value))
					return;
				if ((_current.SuiviId == "" ? null : _current.SuiviId) == (value == "" ? null : value))
					return;
				var oldValue = _current.SuiviId;
				_current.SuiviId = value;
				IsDirty = true;
				ClearErrors("SuiviId");
				if (SuiviId != null && SuiviId.Length > 255)
					this.AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("SuiviId");
			}
		}

		#endregion

		#region Validate

		/// <summary>
		/// Runs after base.Validate and rechecks each string's 255-character limit on its own.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
							if (PersonneId != null)
				if (PersonneId.Length > 255)
					this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
				if (SuiviId != null)
				if (SuiviId.Length > 255)
					this.AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
		}

		#endregion

		/// <summary>
		/// Joins suivi to add its titre as a fifth column, at ordinal 4, and keeps only reminders
		/// of the given personne whose suivi has email_actif above zero.
		/// </summary>
		public static void LoadAsync(string id, Action<List<RappelSuiviUserCrmRow>> callback)
		{
		    var rowLoader = new RowLoader<RappelSuiviUserCrmRow>
		    {
		        Sql = ", s.titre FROM " + TableName + " inner join suivi s on s.id = t.suivi_id WHERE t.personne_id = " + id.ToSql() + " and s.email_actif > 0",
                Selector = LoadCalc
		    };
		    LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Copies the joined s.titre at ordinal 4 into SuiviDesc.
		/// </summary>
		private static void LoadCalc(WebReader w, RappelSuiviUserCrmRow r)
		{
            r.SuiviDesc = w.GetString(4, "");
		}
	    /// <summary>
	    /// The setter neither marks the row dirty nor touches errors, and the column is never
	    /// saved, so the value is for display only. Because it lives in the record, CancelEdit
	    /// restores it along with the rest.
	    /// </summary>
	    public string SuiviDesc
	    {
	        get
	        {
	            return _current.SuiviDesc;
	        }
	        set
	        {
	            if (_current.SuiviDesc == value)
	                return;
	            _current.SuiviDesc = value;
	            OnNotify("SuiviDesc");
	        }
	    }

		#region Record

		private struct RappelSuiviUserCrmRecord
		{
			public int Id;
			public string PersonneId;
			public Int32? Rappel;
			public string SuiviId;
			public string SuiviDesc;
		}

		#endregion
	}
}

/*
* Classe RapportVisiteRow
* Requête RapportVisite()
*/
namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Row for rapport_visite, following the same load, edit, save and delete pattern as the class
	/// above.
	/// </summary>
	public class RapportVisiteRow: Row, IEditableObject
	{
		#region Metadata
		public const int FieldCount = 4;
		/// <summary>
		/// The columns are listed as bc_id, description, id, statut, so Id is read at ordinal 2
		/// rather than 0.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.statut";
		public static string TableName;
		public static string RealTableName;

		static RapportVisiteRow()
		{
			TableName = "rapport_visite t";
			RealTableName = "rapport_visite";
		}

		#endregion

		#region CTors

		private RapportVisiteRecord _current;
		private RapportVisiteRecord _original;
		private object _backup;
		private bool _backupIsDirty;

		public RapportVisiteRow() : base()
		{
			//Initial validate
			Validate();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;

			_current = (RapportVisiteRecord) _backup;
			_backup = null;

			IsDirty = _backupIsDirty;

			Validate();
			OnNotify("");	
		}

		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			base.OnBeginEdit();
		}

		public void EndEdit()
		{
			_backup = null;
		}

		#endregion

		#region Delete

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;

			var cmd = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};
			cmd.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		#endregion

		#region Reader

		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged()
		{
			var handler = RowChanged;
			if(handler != null)
				handler(this);
		}

		#endregion

		#region Load

		public static void LoadAsync(Action<List<RapportVisiteRow>> callback, RowLoader<RapportVisiteRow> rowLoader = null)
		{
			string sel = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			sel = sel.Replace("SELECT", 
				(rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			string sql = sel +
				((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
			var cmd = new WebCommand
			{
				CommandText = sql,
				IsSynchronizedWithDispatcher = false
			};
			cmd.ExecuteReader(result =>
			{
				var list = new List<RapportVisiteRow>();
				using (WebReader reader = result.ReadResult())
				{
					var read = (rowLoader == null) ? null : rowLoader.Selector;
					while (reader.Read())
					{
						var row = new RapportVisiteRow();
						row.RowState = RowState.Inserted;
						// A custom Select must keep this column order: BcId, Description, Id,
						// Statut.
						row._current = new RapportVisiteRecord
						{
							BcId = reader.IsDbNull(0) ?  (Int32?)null : reader.GetInt32(0),
							Description = reader.IsDbNull(1) ?  (string)null : reader.GetString(1),
							Id = reader.GetInt32(2),
							Statut = reader.IsDbNull(3) ?  (Int32?)null : reader.GetInt32(3)		
						};

						if (read != null)
							read(reader, row);
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}


		#endregion

		#region Save

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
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

			var cmd = new WebCommand();
			if (RowState == RowState.Detached)
			{
				// The column order in this statement matches SelectClause. The Id sent here is
				// then replaced by the LAST_INSERT_ID() result.
				cmd.CommandText = "INSERT INTO " + RealTableName +
					" (`bc_id`,`description`,`id`,`statut`) VALUES (" + 
					_current.BcId.ToSql() + "," + 
					_current.Description.ToSql() + "," + 
					_current.Id.ToSql() + "," + 
					_current.Statut.ToSql() + ");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(result =>
				{
					try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
			else
			{
				// The key comes from _original.Id, so a changed Id is written as the new value of
				// the row found under the old one.
				cmd.CommandText = "UPDATE " + RealTableName  + 
					" SET `bc_id`=" + _current.BcId.ToSql() + "," + 
					"`description`=" + _current.Description.ToSql() + "," + 
					"`id`=" + _current.Id.ToSql() + "," + 
					"`statut`=" + _current.Statut.ToSql() +
					" WHERE `id` = " + _original.Id.ToSql();
				var saved = _current;
				cmd.ExecuteNonQuery(result =>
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
		}


		#endregion

		#region Properties


		[Display(AutoGenerateField = false)]
		public Int32? BcId
		{
			get
			{
				return _current.BcId;
			}
			set
			{
				if (_current.BcId == value)
					return;
				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
				OnNotify("BcId");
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
				// As with the strings above, null and "" are treated as the same value.
				if ((_current.Description == null ? "" : _current.Description) == (value == null ? "" : value))
					return;
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
					return;
				var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				// Description is limited to 100 characters. A longer value is still stored but
				// gets an error.
				if (Description != null && Description.Length > 100)
					this.AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Description");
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
				if (_current.Id == value)
					return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}


		[Display(AutoGenerateField = false)]
		public Int32? Statut
		{
			get
			{
				return _current.Statut;
			}
			set
			{
				if (_current.Statut == value)
					return;
				var oldValue = _current.Statut;
				_current.Statut = value;
				IsDirty = true;
				ClearErrors("Statut");
				OnNotify("Statut");
			}
		}

		#endregion

		#region Validate

		public override void Validate()
		{
			base.Validate();
							// Rechecks the 100-character limit so that loaded rows and restored
							// edits show the same error as the setter.
							if (Description != null)
				if (Description.Length > 100)
					this.AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
		}

		#endregion

		/// <summary>
		/// Supplies only a FROM and WHERE clause and no Selector, so the default four columns are
		/// read for every report with the given bc_id.
		/// </summary>
		public static void LoadAsync(int bc_id, Action<List<RapportVisiteRow>> callback)
		{
		    var rowLoader = new RowLoader<RapportVisiteRow>
		    {
		        Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql()
            };
		    LoadAsync(callback, rowLoader);
		}

		#region Record

		/// <summary>
		/// A value type, like the record above, so the snapshots in _original and _backup are
		/// independent copies.
		/// </summary>
		private struct RapportVisiteRecord
		{
			public Int32? BcId;
			public string Description;
			public int Id;
			public Int32? Statut;
		}

		#endregion
	}
}
