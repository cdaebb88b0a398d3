#pragma warning disable 1591

using System;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	/// <summary>
	///  row  
	/// </summary>
	public class ReglementChapitreRow : Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Number of columns
		/// </summary>
		public const int FieldCount = 4;
		
		/// <summary>
		/// Select clause for our row
		/// </summary>
		public const string SelectClause = // language=MySQL
				"SELECT t.code,t.description,t.id,t.reglement_id";

		private object _backup;
		private bool _backupIsDirty;
		private ReglementChapitreRecord _current;
		/// <summary> Holds the values of the row as last read from or written to the database. </summary>
		private ReglementChapitreRecord _original;

		#region Constructor
		/// <summary>
		/// Table name for our DB table
		/// </summary>
		public static string TableName;
		/// <summary>
		/// Table name if no alias used
		/// </summary>
		public static string RealTableName;

		static ReglementChapitreRow()
		{
			// language=MySQL
			TableName = "reglement_chapitre t";
			RealTableName = "reglement_chapitre";
		}
		#endregion


		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ReglementChapitreRow()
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
			
			_current = (ReglementChapitreRecord) _backup;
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
		public static void LoadAsync(System.Action<System.Collections.Generic.List<ReglementChapitreRow>> callback, RowLoader<ReglementChapitreRow> rowLoader = null)
		{
			// language=MySQL
			string select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			string query = select
				+ (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

			var cmd = new WebCommand {CommandText = query, IsSynchronizedWithDispatcher = false};
			cmd.ExecuteReader(result =>
			{
				var list = new System.Collections.Generic.List<ReglementChapitreRow>();
				using (var r = result.ReadResult())
				{
					var selecteur = rowLoader == null ? null : rowLoader.Selector;
					while (r.Read())
					{
						var row = new ReglementChapitreRow {RowState = RowState.Inserted, _current = new ReglementChapitreRecord
						{
							Code = r.IsDbNull(0)?(string)null:r.GetString(0), 
							Description = r.IsDbNull(1)?(string)null:r.GetString(1), 
							Id = r.GetInt32(2), 
							ReglementId = r.IsDbNull(3)?(int?)null:r.GetInt32(3)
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
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`code`,`description`,`id`,`reglement_id`) VALUES ("
				+ _current.Code.ToSql() + ","
				+ _current.Description.ToSql() + ","
				+ _current.Id.ToSql() + ","
				+ _current.ReglementId.ToSql() + ");SELECT LAST_INSERT_ID();";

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
				+ ",`reglement_id`=" + _current.ReglementId.ToSql()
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
		    if(Code != null && Code.Length > Math.Min(int.MaxValue, 45))
		       AddError("Code", (string.Format(ErrorResources.ContentToLong, 45)));
		    if(Description != null && Description.Length > Math.Min(int.MaxValue, 250))
		       AddError("Description", (string.Format(ErrorResources.ContentToLong, 250)));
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
			    if(Code != null && Code.Length > Math.Min(int.MaxValue, 45))
			       AddError("Code", (string.Format(ErrorResources.ContentToLong, 45)));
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
			    if(Description != null && Description.Length > Math.Min(int.MaxValue, 250))
			       AddError("Description", (string.Format(ErrorResources.ContentToLong, 250)));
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
		/// Gets or sets the reglement_id. 
		/// </summary>
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public int? ReglementId
		{
			get
			{
				return _current.ReglementId;
			}
			set
			{
				if (_current.ReglementId == value)
					return;

			   
			    var oldReglementId = _current.ReglementId;
				_current.ReglementId = value;
				IsDirty = true;
			    ClearErrors("ReglementId");
				OnNotify("ReglementId");
			}
		}
		#endregion
		
		
		#region LoadAsync with parameters
		/// <summary>
		/// Loads all the rows by reglement_id in the database.
		/// </summary>
		/// <param name="reglement_id">Filter on this parameter.</param>
		public static void LoadAsync(int reglement_id, System.Action<System.Collections.Generic.List<ReglementChapitreRow>> callback)
		{
			var rowLoader = new RowLoader<ReglementChapitreRow>
			{
				// language=MySQL
				Sql = " FROM " + TableName + " WHERE reglement_id = " + reglement_id.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion

		private struct ReglementChapitreRecord
		{
			public string Code;
			public string Description;
			public int Id;
			public int? ReglementId;
		}
	}
}
#pragma warning restore 1591
