/*
 * Maps records of the rapport_visite_detail and rapport_visite_reponse tables onto bindable row
 * objects that load, insert, update and delete themselves by sending SQL text through WebCommand.
 * Each row keeps its field values in a private struct: _current holds the live values, _original
 * the values last loaded or saved, and _backup a boxed copy taken by BeginEdit so that CancelEdit
 * can restore it. Property setters write into _current, mark the row dirty, recheck length limits
 * and raise change notification. Static LoadAsync builds a SELECT from SelectClause or a
 * RowLoader, reads columns by position into new rows, and posts the list to the UI dispatcher.
 * SaveAsync sends INSERT for detached rows and UPDATE for all others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Automation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using SyvoRio.Helpers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls.TreeView;

namespace SyvoRio.Models.Data {
// RapportVisiteDetailRow

public class RapportVisiteDetailRow : Row, System.ComponentModel.IEditableObject {
	#region DB
	/// <summary>
	/// Boxed copy of _current taken by BeginEdit. Because the record is a struct, later setter
	/// writes to _current do not reach this copy. A non-null value means an edit is open.
	/// </summary>
	private object _backup;
	/// <summary>
	/// Dirty flag as it stood when the edit began, so that CancelEdit can restore it along with the
	/// values.
	/// </summary>
	private bool _backupIsDirty;
	private RapportVisiteDetailRecord _current;
	/// <summary>
	/// Values as last loaded or saved. UPDATE uses _original.Id in its WHERE clause, so a changed
	/// Id still targets the stored row.
	/// </summary>
	private RapportVisiteDetailRecord _original;
	/// <summary>
	/// If an edit is already open, this returns early so the first snapshot is kept; otherwise a
	/// second BeginEdit would overwrite it with values that have already been edited.
	/// </summary>
	public void BeginEdit()
	{
		if (_backup != null) return;
		_backup = _current;
		_backupIsDirty = IsDirty;
		OnBeginEdit();
	}

	/// <summary>
	/// Restores the snapshot and the dirty flag, then reruns Validate so the error list matches the
	/// restored values. The empty name passed to OnNotify conventionally signals that every
	/// property changed.
	/// </summary>
	public void CancelEdit()
	{
		if (_backup == null)
			return;
			
		_current = (RapportVisiteDetailRecord)_backup;
		_backup = null;
		IsDirty = _backupIsDirty;
		Validate();
		OnNotify("");
	}

	/// <summary>
	/// Ignored while another save or delete is in flight. The row is deleted by its current Id. On
	/// success the row becomes Deleted and clean, so a later SaveAsync does nothing.
	/// </summary>
	public void DeleteAsync(Action callback)
	{
		if (IsProcessing)
			return;
		IsProcessing = true;

		var command = new WebCommand
		{
			CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
		};
		command.ExecuteNonQuery(result =>
		{
			// IsProcessing is cleared before rethrowing so a failed delete does not leave the row
			// blocked for later attempts.
			try { result.ReadResult(); } catch { IsProcessing = false; throw; }
			RowState = RowState.Deleted;
			IsProcessing = false;
			IsDirty = false;
			if (callback != null)
				callback();
		});
	}

	/// <summary>
	/// Commits the edit by dropping the snapshot. The values stay in _current, and the row stays
	/// dirty until SaveAsync.
	/// </summary>
	public void EndEdit()
	{
		_backup = null;
	}

	protected override void OnBeginEdit()
	{
	}

	private void OnRowChanged()
	{
		if (RowChanged != null)
			RowChanged(this);
	}

	/// <summary>
	/// The select clause comes from rowLoader.Select when it is non-empty, else from SelectClause.
	/// With Distinct, every "SELECT" in it becomes "SELECT DISTINCT", e.g. "SELECT DISTINCT
	/// t.code,...". rowLoader.Sql is appended right after the column list, so it must begin with
	/// its own FROM text. Without it, " FROM rapport_visite_detail t" supplies the alias t that the
	/// column list uses.
	/// </summary>
	public static void LoadAsync(Action<List<RapportVisiteDetailRow>> callback, RowLoader<RapportVisiteDetailRow> rowLoader = null)
	{
		var selectClause = rowLoader == null || rowLoader.Select == ""
							? SelectClause
							: rowLoader.Select;
		selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
		var command = selectClause +
							   ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql))
								? rowLoader.Sql
								: " FROM " + TableName);

		// With dispatcher synchronisation off, rows are read inside the result callback and only
		// the finished list is posted to the UI dispatcher at the end.
		var wc = new WebCommand
		{
			CommandText=command,
			IsSynchronizedWithDispatcher = false
		};

		wc.ExecuteReader(result =>
		{
			var list = new List<RapportVisiteDetailRow>();
			var reader = result.ReadResult();
			try
			{
				var actionOnRow = rowLoader == null ? null : rowLoader.Selector;
								// Ordinals 0 to 8 follow SelectClause order, so a custom Select
								// must keep these nine columns first and in this order. Id is the
								// only one read without a DBNull check.
								while (reader.Read())
				{
					// Loaded rows are marked Inserted, meaning already stored, so SaveAsync will
					// send UPDATE for them rather than INSERT.
					var row = new RapportVisiteDetailRow
					{
						RowState = RowState.Inserted,
						_current = new RapportVisiteDetailRecord
						{
							Code = reader.IsDbNull(0) ? null : reader.GetString(0),
							Description = reader.IsDbNull(1) ? null : reader.GetString(1),
							Id = reader.GetInt32(2),
							IncludeNote = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
							Ordre = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4),
							RapportVisiteCategorieId = reader.IsDbNull(5) ? (int?)null : reader.GetInt32(5),
							RapportVisiteChoixId = reader.IsDbNull(6) ? (int?)null : reader.GetInt32(6),
							RapportVisiteId = reader.IsDbNull(7) ? (int?)null : reader.GetInt32(7),
							Type = reader.IsDbNull(8) ? (int?)null : reader.GetInt32(8),
						}
					};
					// The loader's Selector runs after the built-in fields and may read extra
					// columns or set more properties on the row.
					if (actionOnRow != null)
						actionOnRow(reader, row);
					row.Validate();
					// Reset after the Selector because any property setter it used sets IsDirty.
					// The snapshot into _original must also come after it.
					row.IsDirty = false;
					row._original = row._current;
					list.Add(row);
				}
			}
			finally
			{
				// The reader is disposed even if mapping throws; in that case the callback is not
				// reached.
				if (reader != null)
					reader.Dispose();
			}
			// Ensure we execute everything else on UI thread
			Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		});
	}

	/// <summary>
	/// Checks run in this order: operation in flight, nothing to save, row deleted. The two skip
	/// paths invoke the callback at once on the caller's thread. DeleteAsync clears IsDirty, so
	/// deleted rows usually leave at the first of these checks.
	/// </summary>
	public void SaveAsync(Action callback)
	{
		if (IsProcessing)
			return;

		// We don't need to save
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

		var command = new WebCommand();
		// Detached means the row was never stored. The INSERT lists the id column too, and the
		// trailing SELECT LAST_INSERT_ID() in the same command returns the key MySQL generated for
		// it.
		if (RowState == RowState.Detached)
		{
			command.CommandText = "INSERT INTO " + RealTableName + " (`code`,`description`,`id`,`include_note`,`ordre`,`rapport_visite_categorie_id`,`rapport_visite_choix_id`,`rapport_visite_id`,`type`) VALUES (" + _current.Code.ToSql() + "," + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.IncludeNote.ToSql() + "," + _current.Ordre.ToSql() + "," + _current.RapportVisiteCategorieId.ToSql() + "," + _current.RapportVisiteChoixId.ToSql() + "," + _current.RapportVisiteId.ToSql() + "," + _current.Type.ToSql() + ");" +
            "SELECT LAST_INSERT_ID();";
			command.ExecuteScalar(result =>
			{
				object id; try { id = result.ReadResult(); } catch { IsProcessing = false; throw; }
				// Assigning through the Id property sets IsDirty and notifies binding. IsDirty is
				// cleared just below. _original is copied after the new key is in place, so later
				// updates target it.
				Id = Convert.ToInt32(id);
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
			// The WHERE clause uses _original.Id, so setting Id renumbers the stored row rather
			// than updating a different one.
			command.CommandText = "UPDATE " + RealTableName + " SET `code`=" + _current.Code.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`include_note`=" + _current.IncludeNote.ToSql() + ",`ordre`=" + _current.Ordre.ToSql() + ",`rapport_visite_categorie_id`=" + _current.RapportVisiteCategorieId.ToSql() + ",`rapport_visite_choix_id`=" + _current.RapportVisiteChoixId.ToSql() + ",`rapport_visite_id`=" + _current.RapportVisiteId.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
			// Struct copy of the values as sent. _original records exactly these even if _current
			// is edited during the round trip.
			var saved = _current;
			command.ExecuteNonQuery(result =>
			{
				int id; try { id = result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
	}

	/// <summary>
	/// Runs the base checks, then adds length errors: 45 characters for Code and 255 for
	/// Description. Math.Min(int.MaxValue, n) is simply n.
	/// </summary>
	public override void Validate()
	{
		base.Validate();

		// Example: a 46-character Code adds one Code error with ContentToLong formatted with 45.
		if (Code != null && Code.Length > Math.Min(int.MaxValue, 45)) AddError("Code", string.Format(ErrorResources.ContentToLong, 45));
		if (Description != null && Description.Length > Math.Min(int.MaxValue, 255)) AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
	}

    /// <summary>
    /// The setter treats null and "" as the same value. Going from null to "" returns at the first
    /// check without marking the row dirty. A real change clears this field's errors and rechecks
    /// the length, so the error state follows each edit.
    /// </summary>
    [Display(AutoGenerateField=false)]
    public string Code
    {
        get { return _current.Code; }
        set
        {
			if ((_current.Code == null ? "" : _current.Code) == (value == null ? "": value)) return;
			if ((_current.Code == "" ? null : _current.Code) == (value == "" ? null : value)) return;
            var oldValue = _current.Code;
				_current.Code = value;
				IsDirty = true;
				ClearErrors("Code");
				if (Code != null && Code.Length > Math.Min(int.MaxValue, 45)) AddError("Code", string.Format(ErrorResources.ContentToLong, 45));
			OnNotify("Code");
		}
	}
    [Display(AutoGenerateField=false)]
    public string Description
    {
        get { return _current.Description; }
        set
        {
			if ((_current.Description == null ? "" : _current.Description) == (value == null ? "": value)) return;
			if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
            var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				if (Description != null && Description.Length > Math.Min(int.MaxValue, 255)) AddError("Description", string.Format(ErrorResources.ContentToLong, 255));
			OnNotify("Description");
		}
	}
    /// <summary>
    /// Changing Id marks the row dirty. On save, UPDATE writes the new id where the stored id
    /// equals _original.Id.
    /// </summary>
    [Display(AutoGenerateField=false)]
    public int Id
    {
        get { return _current.Id; }
        set
        {
			if (_current.Id == value) return;
            var oldValue = _current.Id;
			_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
			OnNotify("Id");
		}
	}
    /// <summary>
    /// == on int? is lifted, so null compared with null counts as unchanged and a setter call that
    /// keeps null does nothing.
    /// </summary>
    [Display(AutoGenerateField=false)]
    public int? IncludeNote
    {
        get { return _current.IncludeNote; }
        set
        {
			if (_current.IncludeNote == value) return;
            var oldValue = _current.IncludeNote;
			_current.IncludeNote = value;
				IsDirty = true;
				ClearErrors("IncludeNote");
			OnNotify("IncludeNote");
		}
	}
    [Display(AutoGenerateField=false)]
    public int? Ordre
    {
        get { return _current.Ordre; }
        set
        {
			if (_current.Ordre == value) return;
            var oldValue = _current.Ordre;
			_current.Ordre = value;
				IsDirty = true;
				ClearErrors("Ordre");
			OnNotify("Ordre");
		}
	}
    [Display(AutoGenerateField=false)]
    public int? RapportVisiteCategorieId
    {
        get { return _current.RapportVisiteCategorieId; }
        set
        {
			if (_current.RapportVisiteCategorieId == value) return;
            var oldValue = _current.RapportVisiteCategorieId;
			_current.RapportVisiteCategorieId = value;
				IsDirty = true;
				ClearErrors("RapportVisiteCategorieId");
			OnNotify("RapportVisiteCategorieId");
		}
	}
    [Display(AutoGenerateField=false)]
    public int? RapportVisiteChoixId
    {
        get { return _current.RapportVisiteChoixId; }
        set
        {
			if (_current.RapportVisiteChoixId == value) return;
            var oldValue = _current.RapportVisiteChoixId;
			_current.RapportVisiteChoixId = value;
				IsDirty = true;
				ClearErrors("RapportVisiteChoixId");
			OnNotify("RapportVisiteChoixId");
		}
	}
    [Display(AutoGenerateField=false)]
    public int? RapportVisiteId
    {
        get { return _current.RapportVisiteId; }
        set
        {
			if (_current.RapportVisiteId == value) return;
            var oldValue = _current.RapportVisiteId;
			_current.RapportVisiteId = value;
				IsDirty = true;
				ClearErrors("RapportVisiteId");
			OnNotify("RapportVisiteId");
		}
	}
    [Display(AutoGenerateField=false)]
    public int? Type
    {
        get { return _current.Type; }
        set
        {
			if (_current.Type == value) return;
            var oldValue = _current.Type;
			_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
			OnNotify("Type");
		}
	}

	/// <summary>
	/// A value type, so each assignment copies all fields. This is what keeps _current, _original,
	/// _backup and saved apart as independent snapshots.
	/// </summary>
	private struct RapportVisiteDetailRecord
	{
		public string Code;
		public string Description;
		public int Id;
		public int? IncludeNote;
		public int? Ordre;
		public int? RapportVisiteCategorieId;
		public int? RapportVisiteChoixId;
		public int? RapportVisiteId;
		public int? Type;
	}
	#endregion
    #region Generated extra code: Others
    /// <summary>
    /// Column order here fixes the reader ordinals used in LoadAsync. FieldCount matches its nine
    /// columns.
    /// </summary>
    public const string SelectClause = "SELECT t.code,t.description,t.id,t.include_note,t.ordre,t.rapport_visite" +
        "_categorie_id,t.rapport_visite_choix_id,t.rapport_visite_id,t.type";
    public const int FieldCount = 9;
    #endregion
    #region Generated paging methods

    /// <summary>
    /// Loads the detail rows that belong to one visit report and one category, both matched in the
    /// WHERE clause.
    /// </summary>
    public static void LoadAsync(int rapportVisite, int categorie, Action<List<RapportVisiteDetailRow>> callback)
	{
		var loader = new RowLoader<RapportVisiteDetailRow>
		{
			Sql = " FROM " + TableName + " WHERE rapport_visite_id = " + rapportVisite.ToSql() + " and rapport_visite_categorie_id = " + categorie.ToSql()
		};

		LoadAsync(callback, loader);
	}

    #endregion
    #region TableName and RealTableName
    /// <summary>
    /// TableName carries the alias t that SelectClause and the loaders' filters rely on.
    /// RealTableName has no alias and is used by INSERT, UPDATE and DELETE.
    /// </summary>
    public static string TableName = "rapport_visite_detail t";
    public static string RealTableName = "rapport_visite_detail";
    #endregion
    #region constructor
    /// <summary>
    /// Validates once so a new row starts with an error state that matches its default values: null
    /// strings and zero ids.
    /// </summary>
    public RapportVisiteDetailRow()
	{
		Validate();
    }
    #endregion
}
// RapportVisiteReponseRow

public class RapportVisiteReponseRow : Row, System.ComponentModel.IEditableObject {
	#region DB
	/// <summary>
	/// Same snapshot scheme as the detail row: a boxed copy of the record struct, taken by
	/// BeginEdit and restored by CancelEdit.
	/// </summary>
	private object _backup;
	private bool _backupIsDirty;
	private RapportVisiteReponseRecord _current;
	private RapportVisiteReponseRecord _original;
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
			
		_current = (RapportVisiteReponseRecord)_backup;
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

		var command = new WebCommand
		{
			CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
		};
		command.ExecuteNonQuery(result =>
		{
			try { result.ReadResult(); } catch { IsProcessing = false; throw; }
			RowState = RowState.Deleted;
			IsProcessing = false;
			IsDirty = false;
			if (callback != null)
				callback();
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
		if (RowChanged != null)
			RowChanged(this);
	}

	/// <summary>
	/// Builds the query the same way as the detail row's LoadAsync. Here ordinals 0 to 3 map to
	/// bc_id, id, rapport_visite_choix_id and reponse. The three int columns are read without
	/// DBNull checks, which matches their non-nullable properties.
	/// </summary>
	public static void LoadAsync(Action<List<RapportVisiteReponseRow>> callback, RowLoader<RapportVisiteReponseRow> rowLoader = null)
	{
		var selectClause = rowLoader == null || rowLoader.Select == ""
							? SelectClause
							: rowLoader.Select;
		selectClause = selectClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
		var command = selectClause +
							   ((rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql))
								? rowLoader.Sql
								: " FROM " + TableName);

		var wc = new WebCommand
		{
			CommandText=command,
			IsSynchronizedWithDispatcher = false
		};

		wc.ExecuteReader(result =>
		{
			var list = new List<RapportVisiteReponseRow>();
			var reader = result.ReadResult();
			try
			{
				var actionOnRow = rowLoader == null ? null : rowLoader.Selector;
				while (reader.Read())
				{
					var row = new RapportVisiteReponseRow
					{
						RowState = RowState.Inserted,
						_current = new RapportVisiteReponseRecord
						{
							BcId = reader.GetInt32(0),
							Id = reader.GetInt32(1),
							RapportVisiteChoixId = reader.GetInt32(2),
							Reponse = reader.IsDbNull(3) ? null : reader.GetString(3),
						}
					};
					if (actionOnRow != null)
						actionOnRow(reader, row);
					row.Validate();
					row.IsDirty = false;
					row._original = row._current;
					list.Add(row);
				}
			}
			finally
			{
				if (reader != null)
					reader.Dispose();
			}
			// Ensure we execute everything else on UI thread
			Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
		});
	}

	/// <summary>
	/// Follows the same order of checks and the same INSERT or UPDATE choice as the detail row's
	/// SaveAsync.
	/// </summary>
	public void SaveAsync(Action callback)
	{
		if (IsProcessing)
			return;

		// We don't need to save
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

		var command = new WebCommand();
		if (RowState == RowState.Detached)
		{
			// The insert sends all four columns, then returns the generated key through
			// LAST_INSERT_ID in the same command.
			command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`id`,`rapport_visite_choix_id`,`reponse`) VALUES (" + _current.BcId.ToSql() + "," + _current.Id.ToSql() + "," + _current.RapportVisiteChoixId.ToSql() + "," + _current.Reponse.ToSql() + ");" +
            "SELECT LAST_INSERT_ID();";
			command.ExecuteScalar(result =>
			{
				object id; try { id = result.ReadResult(); } catch { IsProcessing = false; throw; }
				Id = Convert.ToInt32(id);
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
			// As for the detail row, the WHERE clause uses the id from the last load or save, not
			// a possibly edited Id.
			command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`rapport_visite_choix_id`=" + _current.RapportVisiteChoixId.ToSql() + ",`reponse`=" + _current.Reponse.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + "";
			var saved = _current;
			command.ExecuteNonQuery(result =>
			{
				int id; try { id = result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}
	}

	/// <summary>
	/// Reponse is the only text field and is limited to 255 characters.
	/// </summary>
	public override void Validate()
	{
		base.Validate();

		if (Reponse != null && Reponse.Length > Math.Min(int.MaxValue, 255)) AddError("Reponse", string.Format(ErrorResources.ContentToLong, 255));
	}

    [Display(AutoGenerateField=false)]
    public int BcId
    {
        get { return _current.BcId; }
        set
        {
			if (_current.BcId == value) return;
            var oldValue = _current.BcId;
			_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
			OnNotify("BcId");
		}
	}
    [Display(AutoGenerateField=false)]
    public int Id
    {
        get { return _current.Id; }
        set
        {
			if (_current.Id == value) return;
            var oldValue = _current.Id;
			_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
			OnNotify("Id");
		}
	}
    [Display(AutoGenerateField=false)]
    public int RapportVisiteChoixId
    {
        get { return _current.RapportVisiteChoixId; }
        set
        {
			if (_current.RapportVisiteChoixId == value) return;
            var oldValue = _current.RapportVisiteChoixId;
			_current.RapportVisiteChoixId = value;
				IsDirty = true;
				ClearErrors("RapportVisiteChoixId");
			OnNotify("RapportVisiteChoixId");
		}
	}
    /// <summary>
    /// Null and "" count as equal, as in the detail row's string setters. A real change rechecks
    /// the 255-character limit right away.
    /// </summary>
    [Display(AutoGenerateField=false)]
    public string Reponse
    {
        get { return _current.Reponse; }
        set
        {
			if ((_current.Reponse == null ? "" : _current.Reponse) == (value == null ? "": value)) return;
			if ((_current.Reponse == "" ? null : _current.Reponse) == (value == "" ? null : value)) return;
            var oldValue = _current.Reponse;
				_current.Reponse = value;
				IsDirty = true;
				ClearErrors("Reponse");
				if (Reponse != null && Reponse.Length > Math.Min(int.MaxValue, 255)) AddError("Reponse", string.Format(ErrorResources.ContentToLong, 255));
			OnNotify("Reponse");
		}
	}

	/// <summary>
	/// The value type lets the backup, _original and saved copies stay independent of later edits.
	/// </summary>
	private struct RapportVisiteReponseRecord
	{
		public int BcId;
		public int Id;
		public int RapportVisiteChoixId;
		public string Reponse;
	}
	#endregion
    #region Generated extra code: Others
    /// <summary>
    /// Four columns, read by LoadAsync at ordinals 0 to 3.
    /// </summary>
    public const string SelectClause = "SELECT t.bc_id,t.id,t.rapport_visite_choix_id,t.reponse";
    public const int FieldCount = 4;
    #endregion
    #region Generated paging methods

    /// <summary>
    /// Loads every response row with the given bc_id, sorted by reply text ascending.
    /// </summary>
    public static void LoadBcAsync(int bc_id, Action<List<RapportVisiteReponseRow>> callback)
	{
		var loader = new RowLoader<RapportVisiteReponseRow>
		{
			Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() + " ORDER BY t.reponse ASC"
		};

		LoadAsync(callback, loader);
	}

	/// <summary>
	/// Adds a rapport_visite_question_id filter, a column used only in the WHERE clause and not
	/// among the loaded fields. Rows come sorted by reply text.
	/// </summary>
	public static void LoadQuestionAsync(int bc_id, int questionId, Action<List<RapportVisiteReponseRow>> callback)
	{
		var loader = new RowLoader<RapportVisiteReponseRow>
		{
			Sql = " FROM " + TableName + " WHERE bc_id = " + bc_id.ToSql() + " AND rapport_visite_question_id = " + questionId.ToSql() + " ORDER BY t.reponse ASC"
		};

		LoadAsync(callback, loader);
	}

    #endregion
    #region TableName and RealTableName
    /// <summary>
    /// The aliased name is for SELECT queries; the bare name is for statements that modify the
    /// table.
    /// </summary>
    public static string TableName = "rapport_visite_reponse t";
    public static string RealTableName = "rapport_visite_reponse";
    #endregion
    #region constructor
    /// <summary>
    /// Validates the default values right away, so binding sees the initial error state.
    /// </summary>
    public RapportVisiteReponseRow()
	{
		Validate();
    }
    #endregion
}
}
