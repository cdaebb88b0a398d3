using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using SyvoRio;
using SyvoRio.Models;
using SyvoRio.Models.Data;
using SyvoRio.Helpers;
#if !SILVERLIGHT
using System.Data;
#endif
using System.ComponentModel;

namespace SyvoRio.Models.Data {
	
	/// <summary>
	/// Row for RappelSuiviUserRow table.
	/// </summary>
	public class RappelSuiviUserRow : Row, System.ComponentModel.IEditableObject {
		#region Data Map
		private struct RappelSuiviUserRecord
		{
			public int Id;
			public string PersonneId;
			public int? Rappel;
			public string SuiviId;
			public string SuiviDesc;

		}
		/// <summary>
		/// Number of defined fields.
		/// </summary>
		public new const int FieldCount = 4;

		public const string SelectClause = "SELECT t.id,t.personne_id,t.rappel,t.suivi_id";

		public static string TableName = "rappel_suivi_user t";

		public static string RealTableName = "rappel_suivi_user";
		#endregion
		#region Construction and Disposition
		public RappelSuiviUserRow() : base() {
			Validate();
		}
		#endregion
		#region Factory Methods
		/// <summary>
		/// Executes the query and returns a list of RappelSuiviUserRow instances.
		/// </summary>
		public static void LoadAsync(Action<List<RappelSuiviUserRow>> callback, RowLoader<RappelSuiviUserRow> rowLoader = null) {
			string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var sql = select + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			var cmd = new WebCommand {CommandText = sql, IsSynchronizedWithDispatcher = false,};
			cmd.ExecuteReader(result =>
			{
				var list = new List<RappelSuiviUserRow>();
				using(var reader = result.ReadResult()) {
					var selector = rowLoader == null? null: rowLoader.Selector;
					while(reader.Read()) {
						var r = new RappelSuiviUserRow{RowState = RowState.Inserted, _current = new RappelSuiviUserRecord{
							Id = reader.GetInt32(0)
							,PersonneId = reader.IsDbNull(1)? null: reader.GetString(1)
							,Rappel = reader.IsDbNull(2)? new int?(): reader.GetInt32(2)
							,SuiviId = reader.IsDbNull(3)? null: reader.GetString(3)
						}};
						if(selector != null)
							selector(reader, r);
						r.Validate();
						r.IsDirty = false;
						r._original = r._current;
						list.Add(r);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}
		#endregion
		#region Dynamic Where Load Methods
		/// <summary>
		/// Load RappelSuiviUserRow list from loader
		/// </summary>
		public static void LoadAsync(string id, Action<List<RappelSuiviUserRow>> callback) {
			var rowLoader = new RowLoader<RappelSuiviUserRow>{ Sql = ", s.titre FROM " + TableName + " inner join suivi s on s.id = t.suivi_id" +
				" WHERE t.personne_id = " + id.ToSql() + " and s.email_actif > 0", Selector = LoadCalc};
			LoadAsync(callback, rowLoader);
		}
		#endregion
		private static void LoadCalc(WebReader w, RappelSuiviUserRow r) {
			r.SuiviDesc = w.GetString(4, "");
		}
		/// <summary>
		/// The actual record.
		/// </summary>
		RappelSuiviUserRecord _current;
		/// <summary> Holds the values of the row as last read from or written to the database. </summary>
		RappelSuiviUserRecord _original;
		#region Clone and Editing
		object _backup;
		bool _backupIsDirty;
		
		public void BeginEdit() {
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit() {
			if(_backup == null)
				return;
			_current = (RappelSuiviUserRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void EndEdit() {
			_backup = null;
		}

		protected override void OnBeginEdit() { }

		private void OnRowChanged() { if( RowChanged != null ) RowChanged(this); }
		#endregion

		/// <summary>
		/// Save this instance to the database.
		/// </summary>
		public void SaveAsync(Action callback) {
			if(IsProcessing)
				return;
			if(!IsDirty) {
				if(callback != null) callback();
				return;
			}
			if(RowState == RowState.Deleted) {
				if(callback != null) callback();
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand();
			if(RowState == RowState.Detached) {
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`id`,`personne_id`,`rappel`,`suivi_id`) " +
					"VALUES (" + _current.Id.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.Rappel.ToSql() + "," + _current.SuiviId.ToSql() + ");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(result => {
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if(callback != null) callback();
				});
				return;
			}
			else
				cmd.CommandText = "UPDATE " + RealTableName + " SET " +
					"`id`=" + _current.Id.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`rappel`=" + _current.Rappel.ToSql() + ",`suivi_id`=" + _current.SuiviId.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
			var saved = _current;
			cmd.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if(callback != null) callback();
			});
		}
		/// <summary>
		/// Executes a command to delete this instance from the database.
		/// </summary>
		public void DeleteAsync(Action callback) {
			if(IsProcessing)
				return;
			IsProcessing = true;
			var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() + "" };
			cmd.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if(callback != null) callback();
			});
		}
		/// <summary>
		/// Validates this instance and add all errors to Errors member.
		/// </summary>
		public override void Validate() {
			base.Validate();
			// PersonneId
			if(PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
				AddError("PersonneId", String.Format( ErrorResources.ContentToLong, 255));

			// SuiviId
			if(SuiviId != null && SuiviId.Length > Math.Min(int.MaxValue, 255))
				AddError("SuiviId", String.Format( ErrorResources.ContentToLong, 255));
		}
		#region Model

		[DisplayAttribute(AutoGenerateField=false)]
		public int Id {
			get { return _current.Id; }
			set {
				if(_current.Id == value)
					return;
				int _old = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[DisplayAttribute(AutoGenerateField=false)]
		public string PersonneId {
			get { return _current.PersonneId; }
			set {
				if(_current.PersonneId == value || (_current.PersonneId == "" ? null: _current.PersonneId) == (value == "" ? null: value))
					return;
				string _old = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				// PersonneId
				if(PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
					AddError("PersonneId", String.Format( ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}

		[DisplayAttribute(AutoGenerateField=false)]
		public int? Rappel {
			get { return _current.Rappel; }
			set {
				if(_current.Rappel == value || (_current.Rappel == null ? null: _current.Rappel) == (value == null ? null: value))
					return;
				int? _old = _current.Rappel;
				_current.Rappel = value;
				IsDirty = true;
				ClearErrors("Rappel");
				OnNotify("Rappel");
			}
		}

		[DisplayAttribute(AutoGenerateField=false)]
		public string SuiviId {
			get { return _current.SuiviId; }
			set {
				if(_current.SuiviId == value || (_current.SuiviId == "" ? null: _current.SuiviId) == (value == "" ? null: value))
					return;
				string _old = _current.SuiviId;
				_current.SuiviId = value;
				IsDirty = true;
				ClearErrors("SuiviId");
				// SuiviId
				if(SuiviId != null && SuiviId.Length > Math.Min(int.MaxValue, 255))
					AddError("SuiviId", String.Format( ErrorResources.ContentToLong, 255));
				OnNotify("SuiviId");
			}
		}

		public string SuiviDesc {
			get { return _current.SuiviDesc; }
			set {
				if(_current.SuiviDesc == value)
					return;
				_current.SuiviDesc = value;
				OnNotify("SuiviDesc");
			}
		}
		#endregion
	}
}
