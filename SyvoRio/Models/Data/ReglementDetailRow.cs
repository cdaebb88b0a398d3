#pragma warning disable 1591

using System;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	/// <summary>
	///  row  
	/// </summary>
	public class ReglementDetailRow : Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Number of columns
		/// </summary>
		public const int FieldCount = 4;
		
		/// <summary>
		/// Select clause for our row
		/// </summary>
		public const string SelectClause = // language=MySQL
				"SELECT t.code,t.description,t.id,t.reglement_section_id";

		private object _backup;
		private bool _backupIsDirty;
		private ReglementDetailRecord _current;
		/// <summary> Holds the values of the row as last read from or written to the database. </summary>
		private ReglementDetailRecord _original;

		#region Constructor
		/// <summary>
		/// Table name for our DB table
		/// </summary>
		public static string TableName;
		/// <summary>
		/// Table name if no alias used
		/// </summary>
		public static string RealTableName;

		static ReglementDetailRow()
		{
			// language=MySQL
			TableName = "reglement_detail t";
			RealTableName = "reglement_detail";
		}
		#endregion


		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ReglementDetailRow()
		{
			Validate();
		}
		#endregion
		
		
		#region IEditableObject
		/// <inheritdoc />
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}
		
		/// <inheritdoc />
		public void CancelEdit()
		{
			if (_backup == null)
				return;
			
			_current = (ReglementDetailRecord) _backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}
		
		/// <inheritdoc />
		public void EndEdit()
		{
			_backup = null;
		}
		
		/// <inheritdoc />
		protected override void OnBeginEdit()
		{
		}
		#endregion


		#region RowChanged
		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}
		#endregion

		#region LoadAsync
		/// <summary>
		/// <para>Loads all the rows in database for the given or default query.</para>
		/// <para>Default query is SelectClause plus TableName.</para>
		/// <para>If RowLoader sql is set, it only makes a result using SelectClause plus sql, otherwise all the query is given by this sql.</para>
		/// </summary>
		/// <param name="callback">List of all the rows in database </param>
		/// <param name="rowLoader">RowLoader that contains a complete query or only a where clause and a selector.</param>
		public static void LoadAsync(System.Action<System.Collections.Generic.List<ReglementDetailRow>> callback, RowLoader<ReglementDetailRow> rowLoader = null)
		{
			// language=MySQL
			string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			string query = select
				+ (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

			var cmd = new WebCommand {CommandText = query, IsSynchronizedWithDispatcher = false};
			cmd.ExecuteReader(result =>
			{
				var list = new System.Collections.Generic.List<ReglementDetailRow>();
				using (var r = result.ReadResult())
				{
					var selecteur = rowLoader == null ? null : rowLoader.Selector;
					while (r.Read())
					{
						var row = new ReglementDetailRow {RowState = RowState.Inserted, _current = new ReglementDetailRecord
						{
							Code = r.IsDbNull(0)?(string)null:r.GetString(0), 
							Description = r.IsDbNull(1)?(string)null:r.GetString(1), 
							Id = r.GetInt32(2), 
							ReglementSectionId = r.IsDbNull(3)?(int?)null:r.GetInt32(3)
						}};
						if (selecteur != null)
							selecteur(r, row);
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}

				System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}
		#endregion
		
		#region DeleteAsync
		/// <summary>
		/// Deletes asynchronously the current row from the database and set RowState to Deleted..
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
			    return;
           	IsProcessing = true;
			
			var cmd = new WebCommand
			{
				// language=MySQL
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
		
		#region SaveAsync
		/// <summary>
		/// If RowState is Detached, generates an INSERT clause with sql to insert the current row in the database and get the id.
		/// If RowsState is Deleted, does nothing.
		/// If RowState is unchanged or changed, generates an UPDATE clause with sql to update the current row in the database.
		/// </summary>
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
				// language=MySQL
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`code`,`description`,`id`,`reglement_section_id`) VALUES ("
				+ _current.Code.ToSql() + ","
				+ _current.Description.ToSql() + ","
				+ _current.Id.ToSql() + ","
				+ _current.ReglementSectionId.ToSql() + ");SELECT LAST_INSERT_ID();";

				cmd.ExecuteScalar(result =>
				{
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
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
				// language=MySQL
				cmd.CommandText = "UPDATE " + RealTableName + " SET `code`=" + _current.Code.ToSql()
				+ ",`description`=" + _current.Description.ToSql()
				+ ",`id`=" + _current.Id.ToSql()
				+ ",`reglement_section_id`=" + _current.ReglementSectionId.ToSql()
				+ " WHERE `id` = " + _original.Id.ToSql();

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

		#region Validate
		/// <summary>
		/// Validate the row
		/// </summary>
		public override void Validate()
		{
			base.Validate();
		    if(Code != null && Code.Length > Math.Min(int.MaxValue, 100))
		       AddError("Code", (string.Format(ErrorResources.ContentToLong, 100)));
		    if(Description != null && Description.Length > Math.Min(int.MaxValue, 16777215))
		       AddError("Description", (string.Format(ErrorResources.ContentToLong, 16777215)));
		}
		#endregion
		

		#region Properties
		/// <summary>
		/// Gets or sets the code. 
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public string Code
		{
			get
			{
				return _current.Code;
			}
			set
			{
				if ((_current.Code ?? "") == (value ?? ""))
					return;

			    if ((_current.Code == "" ? null : _current.Code) == (value == "" ? null : value))
				    return;

			    var oldCode = _current.Code;
				_current.Code = value;
				IsDirty = true;
			    ClearErrors("Code");
			    if(Code != null && Code.Length > Math.Min(int.MaxValue, 100))
			       AddError("Code", (string.Format(ErrorResources.ContentToLong, 100)));
				OnNotify("Code");
			}
		}
		
		/// <summary>
		/// Gets or sets the description. 
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public string Description
		{
			get
			{
				return _current.Description;
			}
			set
			{
				if ((_current.Description ?? "") == (value ?? ""))
					return;

			    if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
				    return;

			    var oldDescription = _current.Description;
				_current.Description = value;
				IsDirty = true;
			    ClearErrors("Description");
			    if(Description != null && Description.Length > Math.Min(int.MaxValue, 16777215))
			       AddError("Description", (string.Format(ErrorResources.ContentToLong, 16777215)));
				OnNotify("Description");
			}
		}
		
		/// <summary>
		/// Gets or sets the id. 
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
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

			   
			    var oldId = _current.Id;
				_current.Id = value;
				IsDirty = true;
			    ClearErrors("Id");
				OnNotify("Id");
			}
		}
		
		/// <summary>
		/// Gets or sets the reglement_section_id. 
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public int? ReglementSectionId
		{
			get
			{
				return _current.ReglementSectionId;
			}
			set
			{
				if (_current.ReglementSectionId == value)
					return;

			   
			    var oldReglementSectionId = _current.ReglementSectionId;
				_current.ReglementSectionId = value;
				IsDirty = true;
			    ClearErrors("ReglementSectionId");
				OnNotify("ReglementSectionId");
			}
		}
		#endregion
		
		
		#region LoadAsync with parameters
		/// <summary>
		/// Loads all the rows by reglement_section_id in the database.
		/// </summary>
		/// <param name="reglement_section_id">Filter on this parameter.</param>
		public static void LoadAsync(int reglement_section_id, System.Action<System.Collections.Generic.List<ReglementDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ReglementDetailRow>
			{
				// language=MySQL
				Sql = " FROM " + TableName + " WHERE reglement_section_id = " + reglement_section_id.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion

		public static void LoadAllAsync(System.Action<System.Collections.Generic.List<ReglementDetailRow>> callback)
		{
			var rowLoader = new RowLoader<ReglementDetailRow>
			{
				Sql = ", r.code, c.code, s.code, r.date_debut, r.date_fin FROM " + TableName + 
				      " left outer join reglement_section s on s.id = t.reglement_section_id\n" +
				      "                                        left outer join reglement_chapitre c on c.id = s.reglement_chapitre_id\n" +
				      "                                                left outer join reglement r on r.id = c.reglement_id",
			    Selector = LoadCalc
			};
			LoadAsync(callback, rowLoader);
	    }
	
	    private static void LoadCalc(WebReader r, ReglementDetailRow row)
        {
            row.ReglementCode = r.GetString(4, "");
            row.ChapitreCode = r.GetString(5, "");
            row.SectionCode = r.GetString(6, "");
            row.DateDebut = r.GetDateTimeOrNull(7);
            row.DateFin = r.GetDateTimeOrNull(8);
        }	    
	    
	    public string SearchDescription
	    {
	        get { return ReglementCode + "  " + ChapitreCode + " " + SectionCode + " " + Code + " " + Description; }	        
	    }

	    public string ReglementCode
	    {
	        get
	        {
	            return _current.ReglementCode;
	        }
	        set
	        {
	            if (_current.ReglementCode == value)
	                return;
	            _current.ReglementCode = value;
	            OnNotify("ReglementCode");
	        }
	    }
	
	    public string ChapitreCode
	    {
	        get
	        {
	            return _current.ChapitreCode;
	        }
	        set
	        {
	            if (_current.ChapitreCode == value)
	                return;
	            _current.ChapitreCode = value;
	            OnNotify("ChapitreCode");
	        }
	    }

	
	    public string SectionCode
	    {
	        get
	        {
	            return _current.SectionCode;
	        }
	        set
	        {
	            if (_current.SectionCode == value)
	                return;
	            _current.SectionCode = value;
	            OnNotify("SectionCode");
	        }
	    }
	
	    public DateTime? DateDebut
	    {
	        get
	        {
	            return _current.DateDebut;
	        }
	        set
	        {
	            if (_current.DateDebut == value)
	                return;
	            _current.DateDebut = value;
	            OnNotify("DateDebut");
	        }
	    }
	
	    public DateTime? DateFin
	    {
	        get
	        {
	            return _current.DateFin;
	        }
	        set
	        {
	            if (_current.DateFin == value)
	                return;
	            _current.DateFin = value;
	            OnNotify("DateFin");
	        }
	    }

		private struct ReglementDetailRecord
		{
			public string Code;
			public string Description;
			public int Id;
			public int? ReglementSectionId;
			public string ReglementCode;
			public string ChapitreCode;
			public string SectionCode;
			public DateTime? DateDebut;
			public DateTime? DateFin;
		}
	}
}
#pragma warning restore 1591
