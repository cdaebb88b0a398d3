/*
 * Maps one row of the medicament table to an editable object that loads, saves and deletes itself
 * through SQL text sent with WebCommand. Loads mark rows Inserted and record their id, setters set
 * IsDirty, and SaveAsync inserts Detached rows or updates the others by _originalId. Unlike the
 * id, bc_id may be null here. LoadMedicamentAsync narrows LoadAsync to the rows of one bc_id.
 * BeginEdit, CancelEdit and EndEdit snapshot and restore the record, and IsProcessing makes a
 * second save or delete return while one runs.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
  /// <summary>
  /// Représentation d'un enregistrement de la table "medicament" de la base données.
  /// </summary>
  public class MedicamentRow : Row, System.ComponentModel.IEditableObject
  {
    /// <summary>
    /// Matches the three columns of SelectClause, which LoadAsync reads by ordinal 0 to 2.
    /// </summary>
    public const int FieldCount = 3;
    public const string SelectClause = "SELECT t.bc_id,t.description,t.id";
    /// <summary>
    /// Conserve une copie de l'enregistrement en cours d'acquisition.
    /// </summary>
    private object _backup;
    /// <summary>
    /// Conserve l'état courant de la ligne.
    /// </summary>
    private MedicamentRecord _current;
    /// <summary>
    /// Conserve l'état "modifié" de la ligne au moment de BeginEdit.
    /// </summary>
    private bool _backupIsDirty;
    /// <summary>
    /// Conserve l'identifiant de l'enregistrement tel qu'il est stocké dans la table.
    /// </summary>
    private int _originalId;
    public static string TableName;
    public static string RealTableName;

    /// <summary>
    /// The alias t in TableName is what the t. prefixes in SelectClause refer to; write statements
    /// use the bare RealTableName.
    /// </summary>
    static MedicamentRow()
    {
      TableName = "medicament" + " t";
      RealTableName = "medicament";
    }
    public MedicamentRow() { this.Validate(); }

    /// <summary>
    /// The struct record is boxed into _backup as a copy, so setters cannot alter the snapshot;
    /// repeat calls keep the first one.
    /// </summary>
    public void BeginEdit()
    {
      if (this._backup != null) return;
      this._backup = this._current;
      this._backupIsDirty = this.IsDirty;
      this.OnBeginEdit();
    }
    /// <summary>
    /// Restores the record and dirty flag together, then rebuilds the errors to fit the restored
    /// Description.
    /// </summary>
    public void CancelEdit()
    {
      if (this._backup == null) return;
      this._current = (MedicamentRecord)this._backup;

      this._backup = null;
      this.IsDirty = this._backupIsDirty;
      this.Validate();
      this.OnNotify("");
    }

    /// <summary>
    /// Deletes by the current Id, and on success the row becomes Deleted so that later saves just
    /// run the callback. On failure IsProcessing is cleared and the exception is rethrown.
    /// </summary>
    public void DeleteAsync(Action callback)
    {
      if (this.IsProcessing) return;
      this.IsProcessing = true;
      WebCommand command = new WebCommand() { CommandText = "DELETE FROM " + MedicamentRow.RealTableName + " WHERE " + "`id` = " + SyvoRio.Helpers.Extensions.ToSql(this._current.Id) };
      command.ExecuteNonQuery((result) =>
      {
        try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
        this.RowState = SyvoRio.Models.Data.RowState.Deleted;
        this.IsProcessing = false;
        this.IsDirty = false;
        if (callback != null) callback();
      });
    }

    /// <summary>
    /// Commits by discarding the snapshot; IsDirty stays as it is until a save.
    /// </summary>
    public void EndEdit()
    {
      this._backup = null;
    }

    protected override void OnBeginEdit() { }

    private void OnRowChanged() { if (this.RowChanged != null) this.RowChanged(this); }

    public static void LoadAsync(Action<List<MedicamentRow>> callback, RowLoader<MedicamentRow> rowLoader = null)
    {
      // A non-empty Select replaces SelectClause, Distinct turns SELECT into SELECT DISTINCT, and
      // Sql replaces the FROM part, which defaults to " FROM medicament t".
      var select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : MedicamentRow.SelectClause;
      select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct == true) ? "SELECT DISTINCT" : "SELECT");
      var fromClause = (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + MedicamentRow.TableName;
      var commandText = select + fromClause;
      var command = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
      command.ExecuteReader((result) =>
      {
        var list = new List<MedicamentRow>();
        using (var reader = result.ReadResult())
        {
          var selector = (rowLoader != null) ? rowLoader.Selector : null;
          while (reader.Read())
          {
            var newRow = new MedicamentRow();
            newRow.RowState = RowState.Inserted;
            // Only bc_id, column 0, is read as a nullable int; id is read without a null check.
            // Setting _current directly skips the setters, so IsDirty is reset only after any
            // selector has run.
            newRow._current = new MedicamentRecord()
            {
              BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
              Description = reader.IsDbNull(1) ? null : reader.GetString(1),
              Id = reader.GetInt32(2),
            };
            // Key used by UPDATE even if Id is changed later.
            newRow._originalId = newRow._current.Id;
            var arg = newRow;
            if (selector != null) selector(reader, arg);
            arg.Validate();
            arg.IsDirty = false;
            list.Add(arg);
          }
        }
        // The list is posted to the UI dispatcher after the reader has been disposed.
        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
      });
    }

    /// <summary>
    /// Returns silently during another save or delete; a clean or deleted row just runs the
    /// callback.
    /// </summary>
    public void SaveAsync(Action callback)
    {
      if (this.IsProcessing) return;
      if (!this.IsDirty) { if (callback != null) callback(); return; }
      if (this.RowState == SyvoRio.Models.Data.RowState.Deleted) { if (callback != null) callback(); return; }
      this.IsProcessing = true;
      var command = new WebCommand() ;
      // Detached rows are inserted with their Id and LAST_INSERT_ID is read back; other rows are
      // updated WHERE `id` = _originalId.
      if (this.RowState == SyvoRio.Models.Data.RowState.Detached)
        command.CommandText = "INSERT INTO " + MedicamentRow.RealTableName + " (`bc_id`,`description`,`id`) VALUES (" + SyvoRio.Helpers.Extensions.ToSql(this._current.BcId) + "," + SyvoRio.Helpers.Extensions.ToSql(this._current.Description) + "," + SyvoRio.Helpers.Extensions.ToSql(this._current.Id)+ ");SELECT LAST_INSERT_ID();";
      else
        command.CommandText = "UPDATE " + MedicamentRow.RealTableName + " SET `bc_id`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.BcId) + ",`description`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.Description) + ",`id`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.Id)+ " WHERE " + "`id` = " + SyvoRio.Helpers.Extensions.ToSql(this._originalId);
      // Captures the Id being written so that the UPDATE callback records exactly that key, even
      // if Id changes while the request runs. Example: saved with Id 9 from original 7, then set
      // to 10 before the reply; _originalId becomes 9, and the next save sends WHERE `id` = 9.
      var savedId = this._current.Id;
      if (this.RowState == SyvoRio.Models.Data.RowState.Detached)
        command.ExecuteScalar((result) =>
        {
          // The generated id goes through the setter, which marks the row dirty until the reset
          // below.
          try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
          this._originalId = this.Id;
          this.RowState = SyvoRio.Models.Data.RowState.Inserted;
          this.IsProcessing = false;
          this.IsDirty = false;
          if (callback != null) callback();
        });
      else
        command.ExecuteNonQuery((result) =>
        {
          try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
          this._originalId = savedId;
          this.RowState = SyvoRio.Models.Data.RowState.Inserted;
          this.IsProcessing = false;
          this.IsDirty = false;
          if (callback != null) callback();
        });
    }

    /// <summary>
    /// Description is limited to 100 characters, the same check its setter makes.
    /// </summary>
    public override void Validate()
    {
      base.Validate();
            if (this.Description != null) { if (this.Description.Length > System.Math.Min(Int32.MaxValue, 100)) { this.AddError("Description", string.Format(SyvoRio.ErrorResources.ContentToLong, 100)); } }
    }

    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public int? BcId
    {
      get { return this._current.BcId; }
      set
      {
        // Both the value and its presence are compared, so null and 0 differ. Setting 0 on a null
        // BcId gives GetValueOrDefault 0 on both sides, but HasValue is false against true, so the
        // row is marked dirty.
        if (this._current.BcId.GetValueOrDefault() == value.GetValueOrDefault() && this._current.BcId.HasValue == value.HasValue) return;
        var oldValue = this._current.BcId;

        this._current.BcId = value;
        this.IsDirty = true;
        this.ClearErrors("BcId");
                this.OnNotify("BcId");
      }
    }
    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public string Description
    {
      get { return this._current.Description; }
      set
      {
        // null and "" are treated as the same value, so switching between them is not a change.
        if ((this._current.Description ?? "") == (value ?? "")) return;
        if ((this._current.Description == "" ? null : this._current.Description) == (value == "" ? null : value)) return;
        var oldValue = this._current.Description;

        this._current.Description = value;
        this.IsDirty = true;
        this.ClearErrors("Description");
        if (this.Description != null) { if (this.Description.Length > System.Math.Min(Int32.MaxValue, 100)) { this.AddError("Description", string.Format(SyvoRio.ErrorResources.ContentToLong, 100)); } }
        this.OnNotify("Description");
      }
    }
    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public int Id
    {
      get { return this._current.Id; }
      set
      {
        if (this._current.Id == value) return;
        var oldValue = this._current.Id;

        // _originalId is left alone, so the next UPDATE still targets the stored row and sets its
        // id to this value.
        this._current.Id = value;
        this.IsDirty = true;
        this.ClearErrors("Id");
                this.OnNotify("Id");
      }
    }
    /// <summary>
    /// Loads only the medicaments whose bc_id equals the argument by giving LoadAsync a FROM clause
    /// with a WHERE filter; the callback receives the list through the UI dispatcher.
    /// </summary>
    public static void LoadMedicamentAsync(int bc_id, Action<List<MedicamentRow>> callback)
    {
      var loader = new RowLoader<MedicamentRow>() { Sql = " FROM " + MedicamentRow.TableName + " WHERE bc_id = " + SyvoRio.Helpers.Extensions.ToSql(bc_id) };
      LoadAsync(callback, loader);
    }
    /// <summary>
    /// Value type, so each assignment copies all three fields; the snapshot taken by BeginEdit
    /// depends on this.
    /// </summary>
    private struct MedicamentRecord
    {
      public int? BcId;
      public string Description;
      public int Id;
    }
  }
}
