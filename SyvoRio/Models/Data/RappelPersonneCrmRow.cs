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
	/// Row for RappelPersonneCrmRow table.
	/// </summary>
	public class RappelPersonneCrmRow : Row, System.ComponentModel.IEditableObject {
		#region Data Map
		private struct RappelPersonneCrmRecord
		{
			public string KeyValue;
			public DateTime? LastSent;
			public string PersonneId;
			public int RappelId;

		}
		/// <summary>
		/// Number of defined fields.
		/// </summary>
		public new const int FieldCount = 4;

		public const string SelectClause = "SELECT t.key_value,t.last_sent,t.personne_id,t.rappel_id";

		public static string TableName = "rappel_personne_crm t";

		public static string RealTableName = "rappel_personne_crm";
		#endregion
		#region Construction and Disposition
		public RappelPersonneCrmRow() : base() {
			Validate();
		}
		#endregion
		#region Factory Methods
		/// <summary>
		/// Executes the query and returns a list of RappelPersonneCrmRow instances.
		/// </summary>
		public static void LoadAsync(Action<List<RappelPersonneCrmRow>> callback, RowLoader<RappelPersonneCrmRow> rowLoader = null) {
			string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var sql = select + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			var cmd = new WebCommand {CommandText = sql, IsSynchronizedWithDispatcher = false,};
			cmd.ExecuteReader(result =>
			{
				var list = new List<RappelPersonneCrmRow>();
				using(var reader = result.ReadResult()) {
					var selector = rowLoader == null? null: rowLoader.Selector;
					while(reader.Read()) {
						var r = new RappelPersonneCrmRow{RowState = RowState.Inserted, _current = new RappelPersonneCrmRecord{
							KeyValue = reader.GetString(0)
							,LastSent = reader.IsDbNull(1)? new DateTime?(): reader.GetDateTime(1)
							,PersonneId = reader.GetString(2)
							,RappelId = reader.GetInt32(3)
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
		/// Load RappelPersonneCrmRow list from loader
		/// </summary>
		public static void LoadAsync(string personne, Action<List<RappelPersonneCrmRow>> callback) {
			var rowLoader = new RowLoader<RappelPersonneCrmRow>{ Sql = " FROM " + TableName +
				" WHERE key_value = 'PARAM' and personne_id = " + personne.ToSql() };
			LoadAsync(callback, rowLoader);
		}
		#endregion
		#region Dynamic Where Load Methods
		/// <summary>
		/// Load RappelPersonneCrmRow list from loader
		/// </summary>
		public static void LoadAsync(Action<List<RappelPersonneCrmRow>> callback) {
			var rowLoader = new RowLoader<RappelPersonneCrmRow>{ Sql = " FROM " + TableName +
				" WHERE key_value = 'PARAM' GROUP BY rappel_id" };
			LoadAsync(callback, rowLoader);
		}
		#endregion
		/// <summary>
		/// The actual record.
		/// </summary>
		RappelPersonneCrmRecord _current;
		/// <summary>
		/// The record as last read from or written to the database.
		/// </summary>
		RappelPersonneCrmRecord? _original;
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
			_current = (RappelPersonneCrmRecord)_backup;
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
			var saved = _current;
			var key = _original ?? _current;
			if(RowState == RowState.Detached)
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`key_value`,`last_sent`,`personne_id`,`rappel_id`) " +
					"VALUES (" + _current.KeyValue.ToSql() + "," + _current.LastSent.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RappelId.ToSql() + ")";
			else
				cmd.CommandText = "UPDATE " + RealTableName + " SET " +
					"`key_value`=" + _current.KeyValue.ToSql() + ",`last_sent`=" + _current.LastSent.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`rappel_id`=" + _current.RappelId.ToSql() + " WHERE `key_value` = " + key.KeyValue.ToSql() + " AND `personne_id` = " + key.PersonneId.ToSql() + " AND `rappel_id` = " + key.RappelId.ToSql() + "";
			cmd.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Inserted;
				_original = saved;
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
			var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `key_value` = " + _current.KeyValue.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql() + " AND `rappel_id` = " + _current.RappelId.ToSql() + "" };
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
			// KeyValue
			if(String.IsNullOrWhiteSpace(KeyValue))
				AddError("KeyValue", ErrorResources.MandatoryField);
			if(KeyValue != null && KeyValue.Length > Math.Min(int.MaxValue, 255))
				AddError("KeyValue", String.Format( ErrorResources.ContentToLong, 255));

			// PersonneId
			if(String.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);
			if(PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
				AddError("PersonneId", String.Format( ErrorResources.ContentToLong, 255));
		}
		#region Model

		[DisplayAttribute(AutoGenerateField=false)]
		public string KeyValue {
			get { return _current.KeyValue; }
			set {
				if(_current.KeyValue == value || (_current.KeyValue == "" ? null: _current.KeyValue) == (value == "" ? null: value))
					return;
				string _old = _current.KeyValue;
				_current.KeyValue = value;
				IsDirty = true;
				ClearErrors("KeyValue");
				// KeyValue
				if(String.IsNullOrWhiteSpace(KeyValue))
					AddError("KeyValue", ErrorResources.MandatoryField);
				if(KeyValue != null && KeyValue.Length > Math.Min(int.MaxValue, 255))
					AddError("KeyValue", String.Format( ErrorResources.ContentToLong, 255));
				OnNotify("KeyValue");
			}
		}

		[DisplayAttribute(AutoGenerateField=false)]
		public DateTime? LastSent {
			get { return _current.LastSent; }
			set {
				if(_current.LastSent == value || (_current.LastSent == null ? null: _current.LastSent) == (value == null ? null: value))
					return;
				DateTime? _old = _current.LastSent;
				_current.LastSent = value;
				IsDirty = true;
				ClearErrors("LastSent");
				OnNotify("LastSent");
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
				if(String.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);
				if(PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
					AddError("PersonneId", String.Format( ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}

		[DisplayAttribute(AutoGenerateField=false)]
		public int RappelId {
			get { return _current.RappelId; }
			set {
				if(_current.RappelId == value)
					return;
				int _old = _current.RappelId;
				_current.RappelId = value;
				IsDirty = true;
				ClearErrors("RappelId");
				OnNotify("RappelId");
			}
		}
		#endregion
	}
}
