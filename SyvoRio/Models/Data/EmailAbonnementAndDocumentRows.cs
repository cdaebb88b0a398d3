using System;
using System.Collections.Generic;
using SyvoRio.Helpers;
using System.ComponentModel.DataAnnotations;
#if !SILVERLIGHT
using System.Data.Objects;
#endif
using System.ComponentModel;
using System.Windows;
using System.Diagnostics.Contracts;
using System.IO.IsolatedStorage;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DataVisualization;
using Telerik.Windows.Controls.DataVisualization.Chart;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows.Input;
using System.Windows.Controls;

namespace SyvoRio.Models.Data
{
/// <summary>
/// Represents a record of the email_abonnement table.
/// The record can be backed-up and restored thanks to the IEditableObject interface.
/// </summary>
public class EmailAbonnementRow : Row, IEditableObject
{
	/// <summary>
	/// The number of columns in the SELECT clause when fetching from email_abonnement
	/// </summary>
	public const int FieldCount = 9;

	/// <summary>
	/// The column names in the SELECT clause when fetching from email_abonnement
	/// </summary>
	public const string SelectClause = "SELECT t.bc_id,t.courriel,t.database,t.date_annulation,t.debut,t.email_id,t.fin,t.id,t.key";

	private object _backup;
	private bool _backupIsDirty;
	private EmailAbonnementRecord _current;
	/// <summary> Holds the values of the row as last read from or written to the database. </summary>
	private EmailAbonnementRecord _original;

	/// <summary>
	/// The table name followed by its alias
	/// </summary>
	public static string TableName = "email_abonnement t";

	/// <summary>
	/// The DBMS table name
	/// </summary>
	public static string RealTableName = "email_abonnement";

	public static void LoadAsync(int bc_id, Action<List<EmailAbonnementRow>> callback)
	{
		var loader = new RowLoader<EmailAbonnementRow>()
		{
			Sql = string.Format(", concat(p.nom, ' ', p.prenom) FROM crm_syvorio.email_abonnement t left outer join (select distinct nom, prenom, usager from personne ) p on p.usager = t.courriel WHERE t.`database` = {0} and t.bc_id = {1}"
				, SyvoRioUrl.DataBaseName.ToSql(), bc_id.ToSql()),
			Selector = Load
		};

		LoadAsync(callback, loader);
	}

	public static void Load(WebReader r, EmailAbonnementRow row)
	{
		row.NomPrenom = r.GetString(9, "");
	}

	public string NomPrenom
	{
		get { return _current.NomPrenom; }
		set
		{
			if (_current.NomPrenom == value)
				return;

			_current.NomPrenom = value;
			OnNotify("NomPrenom");
		}
	}

	public EmailAbonnementRow()
	{
		Validate();
	}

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

		_current = (EmailAbonnementRecord)_backup;
		_backup = null;
		IsDirty = _backupIsDirty;
		Validate();
		OnNotify("");
	}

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
			if (callback != null) callback();
		});
	}

	public void EndEdit()
	{
		_backup = null;
	}

	protected override void OnBeginEdit()
	{
	}

	private void OnRowChanged()
	{
		if (RowChanged != null) RowChanged(this);
	}

	public static void LoadAsync(Action<List<EmailAbonnementRow>> callback, RowLoader<EmailAbonnementRow> rowLoader = null)
	{
		var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
		select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
		var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

		var cmd = new WebCommand
		{
			CommandText = sql,
			IsSynchronizedWithDispatcher = false
		};
		cmd.ExecuteReader(result =>
		{
			var list = new List<EmailAbonnementRow>();
			var webReader = result.ReadResult();
			try
			{
				var selector = rowLoader == null ? null : rowLoader.Selector;
				while (webReader.Read())
				{
					var row = new EmailAbonnementRow() { RowState = RowState.Inserted };
					row._current = new EmailAbonnementRecord()
					{
						BcId = webReader.IsDbNull(0) ? (int?)null : webReader.GetInt32(0),
						Courriel = webReader.IsDbNull(1) ? null : webReader.GetString(1),
						Database = webReader.IsDbNull(2) ? null : webReader.GetString(2),
						DateAnnulation = webReader.IsDbNull(3) ? (DateTime?)null : webReader.GetDateTime(3),
						Debut = webReader.IsDbNull(4) ? (DateTime?)null : webReader.GetDateTime(4),
						EmailId = webReader.IsDbNull(5) ? (int?)null : webReader.GetInt32(5),
						Fin = webReader.IsDbNull(6) ? (DateTime?)null : webReader.GetDateTime(6),
						Id = webReader.GetInt32(7),
						Key = webReader.IsDbNull(8) ? null : webReader.GetString(8)
					};
					if (selector != null) selector(webReader, row);
					row.Validate();
					row.IsDirty = false;
					row._original = row._current;
					list.Add(row);
				}
			}
			finally
			{
				if (webReader != null) webReader.Dispose();
			}

			Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		});
	}

	public void SaveAsync(Action callback)
	{
		if (IsProcessing)
			return;
		if (!IsDirty)
		{
			if (callback != null) callback();
			return;
		}
		if (RowState == RowState.Deleted)
		{
			if (callback != null) callback();
			return;
		}

		IsProcessing = true;
		var cmd = new WebCommand();
		if (RowState == RowState.Detached)
		{
			cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`courriel`,`database`,`date_annulation`,`debut`,`email_id`,`fin`,`id`,`key`) VALUES (" + _current.BcId.ToSql() + "," + _current.Courriel.ToSql() + "," + _current.Database.ToSql() + "," + _current.DateAnnulation.ToSql() + "," + _current.Debut.ToSql() + "," + _current.EmailId.ToSql() + "," + _current.Fin.ToSql() + "," + _current.Id.ToSql() + "," + _current.Key.ToSql() + ");SELECT LAST_INSERT_ID();";
			cmd.ExecuteScalar(result =>
			{
				try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
				_original = _current;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}
		else
		{
			cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`courriel`=" + _current.Courriel.ToSql() + ",`database`=" + _current.Database.ToSql() + ",`date_annulation`=" + _current.DateAnnulation.ToSql() + ",`debut`=" + _current.Debut.ToSql() + ",`email_id`=" + _current.EmailId.ToSql() + ",`fin`=" + _current.Fin.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`key`=" + _current.Key.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
			var saved = _current;
			cmd.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}
	}

	public override void Validate()
	{
		base.Validate();

		if (Courriel != null && Courriel.Length > 255) AddError("Courriel", string.Format(ErrorResources.ContentToLong, 255));
		if (Database != null && Database.Length > 100) AddError("Database", string.Format(ErrorResources.ContentToLong, 100));
		if (Key != null && Key.Length > 255) AddError("Key", string.Format(ErrorResources.ContentToLong, 255));
	}

	[Display(AutoGenerateField = false)]
	public int? BcId
	{
		get { return _current.BcId; }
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
	public string Courriel
	{
		get { return _current.Courriel; }
		set
		{
			if ((_current.Courriel ?? "") == (value ?? ""))
				return;
            if ((_current.Courriel == "" ? null : _current.Courriel) == (value == "" ? null : value))
                return;

			var oldValue = _current.Courriel;
			_current.Courriel = value;
			IsDirty = true;
			ClearErrors("Courriel");
			if (Courriel != null && Courriel.Length > 255) AddError("Courriel", string.Format(ErrorResources.ContentToLong, 255));

			OnNotify("Courriel");
		}
	}

	[Display(AutoGenerateField = false)]
	public string Database
	{
		get { return _current.Database; }
		set
		{
			if ((_current.Database ?? "") == (value ?? ""))
				return;
            if ((_current.Database == "" ? null : _current.Database) == (value == "" ? null : value))
                return;

			var oldValue = _current.Database;
			_current.Database = value;
			IsDirty = true;
			ClearErrors("Database");
			if (Database != null && Database.Length > 100) AddError("Database", string.Format(ErrorResources.ContentToLong, 100));

			OnNotify("Database");
		}
	}

	[Display(AutoGenerateField = false)]
	public DateTime? DateAnnulation
	{
		get { return _current.DateAnnulation; }
		set
		{
			if (_current.DateAnnulation == value)
				return;

			var oldValue = _current.DateAnnulation;
			_current.DateAnnulation = value;
			IsDirty = true;
			ClearErrors("DateAnnulation");
			OnNotify("DateAnnulation");
		}
	}

	[Display(AutoGenerateField = false)]
	public DateTime? Debut
	{
		get { return _current.Debut; }
		set
		{
			if (_current.Debut == value)
				return;

			var oldValue = _current.Debut;
			_current.Debut = value;
			IsDirty = true;
			ClearErrors("Debut");
			OnNotify("Debut");
		}
	}

	[Display(AutoGenerateField = false)]
	public int? EmailId
	{
		get { return _current.EmailId; }
		set
		{
			if (_current.EmailId == value)
				return;

			var oldValue = _current.EmailId;
			_current.EmailId = value;
			IsDirty = true;
			ClearErrors("EmailId");
			OnNotify("EmailId");
		}
	}

	[Display(AutoGenerateField = false)]
	public DateTime? Fin
	{
		get { return _current.Fin; }
		set
		{
			if (_current.Fin == value)
				return;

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
	public string Key
	{
		get { return _current.Key; }
		set
		{
			if ((_current.Key ?? "") == (value ?? ""))
				return;
            if ((_current.Key == "" ? null : _current.Key) == (value == "" ? null : value))
                return;

			var oldValue = _current.Key;
			_current.Key = value;
			IsDirty = true;
			ClearErrors("Key");
			if (Key != null && Key.Length > 255) AddError("Key", string.Format(ErrorResources.ContentToLong, 255));

			OnNotify("Key");
		}
	}

	private struct EmailAbonnementRecord
	{
		public int? BcId;
		public string Courriel;
		public string Database;
		public DateTime? DateAnnulation;
		public DateTime? Debut;
		public int? EmailId;
		public DateTime? Fin;
		public int Id;
		public string Key;
        public string NomPrenom;
	}
}

/// <summary>
/// Represents a record of the email_document table.
/// The record can be backed-up and restored thanks to the IEditableObject interface.
/// </summary>
public class EmailDocumentRow : Row, IEditableObject
{
	/// <summary>
	/// The number of columns in the SELECT clause when fetching from email_document
	/// </summary>
	public const int FieldCount = 3;

	/// <summary>
	/// The column names in the SELECT clause when fetching from email_document
	/// </summary>
	public const string SelectClause = "SELECT t.attachment_type,t.document_id,t.email_id";

	private object _backup;
	private bool _backupIsDirty;
	private EmailDocumentRecord _current;
	/// <summary> Holds the values of the row as last read from or written to the database. </summary>
	private EmailDocumentRecord _original;

	/// <summary>
	/// The table name followed by its alias
	/// </summary>
	public static string TableName = "email_document t";

	/// <summary>
	/// The DBMS table name
	/// </summary>
	public static string RealTableName = "email_document";

    public static void LoadASync(int email, Action<List<EmailDocumentRow>> callback)
    {
        var loader = new RowLoader<EmailDocumentRow>()
        {
            Sql = ", d.description, d.date from " + TableName + " inner join documents d on t.document_id = d.id " + " where t.email_id = " + email.ToSql(),
            Selector = Load
        };

        LoadAsync((rows) => { callback(rows); }, loader);
    }

    private static void Load(WebReader w, EmailDocumentRow r)
    {
        r.Description = w.GetString(3, "");
        r.Date =  w.GetDateTime(4,DateTime.Now);
    }

	public EmailDocumentRow()
	{
		Validate();
	}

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

		_current = (EmailDocumentRecord)_backup;
		_backup = null;
		IsDirty = _backupIsDirty;
		Validate();
		OnNotify("");
	}

	public void DeleteAsync(Action callback)
	{
		if (IsProcessing)
			return;
		IsProcessing = true;

		var cmd = new WebCommand
		{
			CommandText = "DELETE FROM " + RealTableName + " WHERE `document_id` = " + _current.DocumentId.ToSql() +" AND `email_id` = " + _current.EmailId.ToSql()
		};
		cmd.ExecuteNonQuery(result =>
		{
			try { result.ReadResult(); } catch { IsProcessing = false; throw; }
			RowState = RowState.Deleted;
			IsProcessing = false;
			IsDirty = false;
			if (callback != null) callback();
		});
	}

	public void EndEdit()
	{
		_backup = null;
	}

	protected override void OnBeginEdit()
	{
	}

	private void OnRowChanged()
	{
		if (RowChanged != null) RowChanged(this);
	}

	public static void LoadAsync(Action<List<EmailDocumentRow>> callback, RowLoader<EmailDocumentRow> rowLoader = null)
	{
		var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
		select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
		var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

		var cmd = new WebCommand
		{
			CommandText = sql,
			IsSynchronizedWithDispatcher = false
		};
		cmd.ExecuteReader(result =>
		{
			var list = new List<EmailDocumentRow>();
			var webReader = result.ReadResult();
			try
			{
				var selector = rowLoader == null ? null : rowLoader.Selector;
				while (webReader.Read())
				{
					var row = new EmailDocumentRow() { RowState = RowState.Inserted };
					row._current = new EmailDocumentRecord()
					{
						AttachmentType = webReader.IsDbNull(0) ? (int?)null : webReader.GetInt32(0),
						DocumentId = webReader.GetString(1),
						EmailId = webReader.GetInt32(2)
					};
					if (selector != null) selector(webReader, row);
					row.Validate();
					row.IsDirty = false;
					row._original = row._current;
					list.Add(row);
				}
			}
			finally
			{
				if (webReader != null) webReader.Dispose();
			}

			Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		});
	}

	public void SaveAsync(Action callback)
	{
		if (IsProcessing)
			return;
		if (!IsDirty)
		{
			if (callback != null) callback();
			return;
		}
		if (RowState == RowState.Deleted)
		{
			if (callback != null) callback();
			return;
		}

		IsProcessing = true;
		var cmd = new WebCommand();
		if (RowState == RowState.Detached)
		{
			cmd.CommandText = "INSERT INTO " + RealTableName + " (`attachment_type`,`document_id`,`email_id`) VALUES (" + _current.AttachmentType.ToSql() + "," + _current.DocumentId.ToSql() + "," + _current.EmailId.ToSql() + ")";
		}
		else
		{
			cmd.CommandText = "UPDATE " + RealTableName + " SET `attachment_type`=" + _current.AttachmentType.ToSql() + ",`document_id`=" + _current.DocumentId.ToSql() + ",`email_id`=" + _current.EmailId.ToSql() + " WHERE `document_id` = " + _original.DocumentId.ToSql() + " AND `email_id` = " + _original.EmailId.ToSql();
		}
		var saved = _current;
		cmd.ExecuteNonQuery(result =>
		{
			try { result.ReadResult(); } catch { IsProcessing = false; throw; }
			_original = saved;
			RowState = RowState.Inserted;
			IsProcessing = false;
			IsDirty = false;
			if (callback != null) callback();
		});
	}

	public override void Validate()
	{
		base.Validate();

		if (String.IsNullOrWhiteSpace(DocumentId)) AddError("DocumentId", ErrorResources.MandatoryField);
		if (DocumentId != null && DocumentId.Length > 100) AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 100));
	}

	[Display(AutoGenerateField = false)]
	public int? AttachmentType
	{
		get { return _current.AttachmentType; }
		set
		{
			if (_current.AttachmentType == value)
				return;

			var oldValue = _current.AttachmentType;
			_current.AttachmentType = value;
			IsDirty = true;
			ClearErrors("AttachmentType");
			OnNotify("AttachmentType");
		}
	}

	[Display(AutoGenerateField = false)]
	public string DocumentId
	{
		get { return _current.DocumentId; }
		set
		{
			if ((_current.DocumentId ?? "") == (value ?? ""))
				return;
            if ((_current.DocumentId == "" ? null : _current.DocumentId) == (value == "" ? null : value))
                return;

			var oldValue = _current.DocumentId;
			_current.DocumentId = value;
			IsDirty = true;
			ClearErrors("DocumentId");
			if (String.IsNullOrWhiteSpace(DocumentId)) AddError("DocumentId", ErrorResources.MandatoryField);
			if (DocumentId != null && DocumentId.Length > 100) AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 100));

			OnNotify("DocumentId");
		}
	}

	[Display(AutoGenerateField = false)]
	public int EmailId
	{
		get { return _current.EmailId; }
		set
		{
			if (_current.EmailId == value)
				return;

			var oldValue = _current.EmailId;
			_current.EmailId = value;
			IsDirty = true;
			ClearErrors("EmailId");
			OnNotify("EmailId");
		}
	}

	private struct EmailDocumentRecord
	{
		public int? AttachmentType;
		public string DocumentId;
		public int EmailId;
        public string Description;
        public DateTime? Date;
	}

    public DateTime? Date
    {
        get { return _current.Date; }
        set
        {
            if (_current.Date == value)
                return;

            _current.Date = value;
            OnNotify("Date");
        }
    }

    public string Description
    {
        get { return _current.Description; }
        set
        {
            if (_current.Description == value)
                return;

            _current.Description = value;
            OnNotify("Description");
        }
    }
}

}
