using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
	public class EducatriceEntiteRow: Row, IEditableObject
	{
		/// <summary>
		/// Gets the integer equivalent of the FieldCount
		/// </summary>
		public const int FieldCount = 3;
		/// <summary>
		/// Gets the select clause to load instance of this class using LoadAsync.
		/// </summary>
		public const string SelectClause = "SELECT t.entite_id,t.import_key,t.personne_id";
		/// <summary>
		/// Gets or sets the table name including the aliased name
		/// </summary>
		public static string TableName;
		/// <summary>
		/// Gets the database defined table name
		/// </summary>
		public static string RealTableName;
		static EducatriceEntiteRow()
		{
			TableName = "educatrice_entite t";
			RealTableName = "educatrice_entite";
		}
		public EducatriceEntiteRow()
		{
			Validate();
		}
		#region Implementation of IEditableObject
		/// <summary>
		/// Backup of the record when editing.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// Current values of the record.
		/// </summary>
		private EducatriceEntiteRecord _current;
		/// <summary>
		/// Values of the record as last loaded from or saved to the database.
		/// </summary>
		private EducatriceEntiteRecord _original;
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
		public void CancelEdit()
		{
			if (_backup == null)
				return;
			_current = (EducatriceEntiteRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}
		public void EndEdit()
		{
			_backup = null;
		}
		#endregion
		protected override void OnBeginEdit()
		{
		}
		/// <summary>
		/// Deletes the row asynchronously.
		/// </summary>
		/// 
		/// <param name="callback">
        /// The action to perform at the end of the delete operation
        /// </param>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;
			var cmd = new WebCommand {CommandText = ("DELETE FROM " + RealTableName + " WHERE `entite_id` = " + _current.EntiteId.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql())};
			cmd.ExecuteNonQuery(delegate(WebResult<int> result){ 
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = SyvoRio.Models.Data.RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if(callback != null) callback();
			});
		}
		private void OnRowChanged()
		{
		    if (RowChanged != null) RowChanged(this);
		}
		/// <summary>
		/// Deserializes the rows and call the callback method with the rows.
		/// </summary>
		/// 
		/// <param name="rowLoader">
        /// The custom sql query and event handler used to load the dataset
        /// </param>
		/// <param name="callback">
		/// The action to method to call at the end of the async operation with the loaded rows
		/// </param>
		public static void LoadAsync(Action<List<EducatriceEntiteRow>> callback, RowLoader<EducatriceEntiteRow> rowLoader = null)
		{
			var sql = (rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select);
			sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var cmdText = sql + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			var cmd = new WebCommand
							{
								CommandText = cmdText,
								IsSynchronizedWithDispatcher = false
							};
			cmd.ExecuteReader(delegate(WebResult<WebReader> result)
			                  	{
			                  		var reader = result.ReadResult();
									var selector = (rowLoader == null ? null : rowLoader.Selector);
			                  		var list = new List<EducatriceEntiteRow>();
			                  		using (reader)
			                  		{
			                  			while (reader.Read())
			                  			{
			                  				var row = new EducatriceEntiteRow
			                  				          	{
			                  				          		RowState = RowState.Inserted,
			                  				          		_current = new EducatriceEntiteRecord
			                  				          		           	{
																		EntiteId = reader.GetInt32(0)																	,
																		ImportKey = (reader.IsDbNull(1) ? null : reader.GetString(1))																	,
																		PersonneId = reader.GetString(2)
			                  				          									}
			                  				          	};
			                  				if (selector != null) selector(reader, row);
			                  				row.Validate();
			                  				row.IsDirty = false;
			                  				row._original = row._current;
			                  				list.Add(row);
			                  			}
			                  		}
			                  		Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			                  	});
		}
		/// <summary>
		/// Saves the row asynchronously, inserting or updating it.
        /// </summary>
        /// 
		/// <param name="callback">
        /// The action to perform at the end of the savesync method
        /// </param>
		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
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
			var cmd = new WebCommand();
			if (RowState == RowState.Detached)
				cmd.CommandText = ("INSERT INTO " + RealTableName + " (`entite_id`,`import_key`,`personne_id`) VALUES (" +     _current.EntiteId.ToSql() + "," +     _current.ImportKey.ToSql() + "," +     _current.PersonneId.ToSql() + ")");
			else
		
				cmd.CommandText = ("UPDATE " + RealTableName + " SET `entite_id`=" +_current.EntiteId.ToSql() +",`import_key`=" +_current.ImportKey.ToSql() +",`personne_id`=" +_current.PersonneId.ToSql() +
								   " WHERE `entite_id` = " + _original.EntiteId.ToSql() + " AND `personne_id` = " + _original.PersonneId.ToSql());
			var saved = _current;
			cmd.ExecuteNonQuery(delegate(WebResult<int> result){ 
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = SyvoRio.Models.Data.RowState.Inserted;
				_original = saved;
				IsProcessing = false;
				IsDirty = false;
				if(callback != null) callback();
			});
		}
		#region Validation

		/// <summary>
		/// Validates this instance.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (ImportKey != null && (ImportKey.Length > Math.Min(int.MaxValue, 255)))
				AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
			if (string.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);
			if (PersonneId != null && (PersonneId.Length > Math.Min(int.MaxValue, 255)))
				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
		}

		#endregion
		#region Properties
		private struct EducatriceEntiteRecord
		{
			public int EntiteId;
			public string ImportKey;
			public string PersonneId;
		}

		[Display(AutoGenerateField = false)]
		public int EntiteId
		{
			get{ return _current.EntiteId; }
			set
			{
				if(_current.EntiteId == value) 
					return;
				var oldvalue = _current.EntiteId;
				_current.EntiteId = value;
				IsDirty = true;
				ClearErrors("EntiteId");
				OnNotify("EntiteId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string ImportKey
		{
			get{ return _current.ImportKey; }
			set
			{
				if((_current.ImportKey ?? "") == (value ?? "")) 
					return;
                if ((_current.ImportKey == "" ? null : _current.ImportKey) == (value == "" ? null : value))
                    return;
				var oldvalue = _current.ImportKey;
				_current.ImportKey = value;
				IsDirty = true;
				ClearErrors("ImportKey");
				if (ImportKey != null && (ImportKey.Length > Math.Min(int.MaxValue, 255)))
					AddError("ImportKey", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("ImportKey");
			}
		}
		[Display(AutoGenerateField = false)]
		public string PersonneId
		{
			get{ return _current.PersonneId; }
			set
			{
				if((_current.PersonneId ?? "") == (value ?? "")) 
					return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;
				var oldvalue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				if (string.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);
				if (PersonneId != null && (PersonneId.Length > Math.Min(int.MaxValue, 255)))
					AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}
		#endregion
		/// <summary>
		/// Deserializes the rows and call the callback method with the rows.
		/// </summary>
		/// <param name="personne">The identifier of the person whose rows are loaded</param><param name="callback">
		/// The action to method to call at the end of the async operation with the loaded rows
		/// </param>
		public static void LoadAsync(string personne, Action<List<EducatriceEntiteRow>> callback)
		{
			var rowLoader = new RowLoader<EducatriceEntiteRow> {Sql = " FROM " + TableName + " WHERE personne_id = " + personne.ToSql()};
			LoadAsync(callback, rowLoader);
		}
	}
}
