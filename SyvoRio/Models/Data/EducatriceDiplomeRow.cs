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
	public class EducatriceDiplomeRow: Row, IEditableObject
	{
		/// <summary>
		/// Gets the integer equivalent of the FieldCount
		/// </summary>
		public const int FieldCount = 4;
		/// <summary>
		/// Gets the select clause to load instance of this class using LoadAsync.
		/// </summary>
		public const string SelectClause = "SELECT t.date,t.diplome_id,t.personne_id,t.statut";
		/// <summary>
		/// Gets or sets the table name including the aliased name
		/// </summary>
		public static string TableName;
		/// <summary>
		/// Gets the database defined table name
		/// </summary>
		public static string RealTableName;
		static EducatriceDiplomeRow()
		{
			TableName = "educatrice_diplome t";
			RealTableName = "educatrice_diplome";
		}
		public EducatriceDiplomeRow()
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
		private EducatriceDiplomeRecord _current;
		/// <summary>
		/// Values of the record as last loaded or saved.
		/// </summary>
		private EducatriceDiplomeRecord _original;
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
			_current = (EducatriceDiplomeRecord)_backup;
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
			var cmd = new WebCommand {CommandText = ("DELETE FROM " + RealTableName + " WHERE `diplome_id` = " + _current.DiplomeId.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql())};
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
		public static void LoadAsync(Action<List<EducatriceDiplomeRow>> callback, RowLoader<EducatriceDiplomeRow> rowLoader = null)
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
			                  		var list = new List<EducatriceDiplomeRow>();
			                  		using (reader)
			                  		{
			                  			while (reader.Read())
			                  			{
			                  				var row = new EducatriceDiplomeRow
			                  				          	{
			                  				          		RowState = RowState.Inserted,
			                  				          		_current = new EducatriceDiplomeRecord
			                  				          		           	{
																		Date = (reader.IsDbNull(0) ? (System.DateTime?)null : reader.GetDateTime(0))																	,
																		DiplomeId = reader.GetInt32(1)																	,
																		PersonneId = reader.GetString(2)																	,
																		Statut = (reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3))
			                  				          									}
			                  				          	};
			                  				if (selector != null) selector(reader, row);
			                  				row.Validate();
			                  				row._original = row._current;
			                  				row.IsDirty = false;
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
			var saved = _current;
			if (RowState == RowState.Detached)
				cmd.CommandText = ("INSERT INTO " + RealTableName + " (`date`,`diplome_id`,`personne_id`,`statut`) VALUES (" +     _current.Date.ToSql() + "," +     _current.DiplomeId.ToSql() + "," +     _current.PersonneId.ToSql() + "," +     _current.Statut.ToSql() + ")");
			else
		
				cmd.CommandText = ("UPDATE " + RealTableName + " SET `date`=" +_current.Date.ToSql() +",`diplome_id`=" +_current.DiplomeId.ToSql() +",`personne_id`=" +_current.PersonneId.ToSql() +",`statut`=" +_current.Statut.ToSql() +
								   " WHERE `diplome_id` = " + _original.DiplomeId.ToSql() + " AND `personne_id` = " + _original.PersonneId.ToSql());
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
			if (string.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);
			if (PersonneId != null && (PersonneId.Length > Math.Min(int.MaxValue, 255)))
				AddError("PersonneId", String.Format(ErrorResources.ContentToLong, 255));
		}

		#endregion
		#region Properties
		private struct EducatriceDiplomeRecord
		{
			public DateTime? Date;
			public int DiplomeId;
			public string PersonneId;
			public int? Statut;
		}

		[Display(AutoGenerateField = false)]
		public DateTime? Date
		{
			get{ return _current.Date; }
			set
			{
				if(_current.Date == value) 
					return;
				var oldvalue = _current.Date;
				_current.Date = value;
				IsDirty = true;
				ClearErrors("Date");
				OnNotify("Date");
			}
		}
		[Display(AutoGenerateField = false)]
		public int DiplomeId
		{
			get{ return _current.DiplomeId; }
			set
			{
				if(_current.DiplomeId == value) 
					return;
				var oldvalue = _current.DiplomeId;
				_current.DiplomeId = value;
				IsDirty = true;
				ClearErrors("DiplomeId");
				OnNotify("DiplomeId");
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
		[Display(AutoGenerateField = false)]
		public int? Statut
		{
			get{ return _current.Statut; }
			set
			{
				if(_current.Statut == value) 
					return;
				var oldvalue = _current.Statut;
				_current.Statut = value;
				IsDirty = true;
				ClearErrors("Statut");
				OnNotify("Statut");
			}
		}
		#endregion
		/// <summary>
		/// Deserializes the rows and call the callback method with the rows.
		/// </summary>
		/// <param name="personne">The identifier of the person whose rows are loaded</param><param name="callback">
		/// The action to method to call at the end of the async operation with the loaded rows
		/// </param>
		public static void LoadAsync(string personne, Action<List<EducatriceDiplomeRow>> callback)
		{
			var rowLoader = new RowLoader<EducatriceDiplomeRow> {Sql = " FROM " + TableName + " WHERE personne_id = " + personne.ToSql()};
			LoadAsync(callback, rowLoader);
		}
	}
}
