/*
 * Maps one row of the log_horaire table to an editable object that loads, inserts, updates and
 * deletes itself by sending SQL text through WebCommand. LoadAsync builds rows from a reader,
 * marks them Inserted and records their id in _originalId. Property setters change the _current
 * record, set IsDirty and notify. SaveAsync then sends an INSERT for Detached rows, or an UPDATE
 * keyed on _originalId for the rest. BeginEdit, CancelEdit and EndEdit snapshot and restore
 * _current, and IsProcessing makes a second save or delete return while one is running.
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
  /// Représentation d'un enregistrement de la table "log_horaire" de la base données.
  /// </summary>
  public class LogHoraireRow : Row, System.ComponentModel.IEditableObject
  {
    /// <summary>
    /// Matches the five columns of SelectClause, which LoadAsync reads by ordinal 0 to 4 in this
    /// order; a custom Select has to keep these columns first with the same types.
    /// </summary>
    public const int FieldCount = 5;
    public const string SelectClause = "SELECT t.bc_id,t.email,t.id,t.message,t.timestamp";
    /// <summary>
    /// Conserve une copie de l'enregistrement en cours d'acquisition.
    /// </summary>
    private object _backup;
    /// <summary>
    /// Dirty flag saved by BeginEdit so that CancelEdit can put it back along with the record.
    /// </summary>
    private bool _backupIsDirty;
    /// <summary>
    /// Conserve l'état courant de la ligne.
    /// </summary>
    private LogHoraireRecord _current;
    /// <summary>
    /// Id of the row as stored in the table, used to target UPDATE statements.
    /// </summary>
    private int _originalId;
    /// <summary>
    /// TableName carries the alias t that the t. prefixes in SelectClause refer to; RealTableName
    /// is the bare name used by INSERT, UPDATE and DELETE, which use no alias.
    /// </summary>
    public static string TableName;
    public static string RealTableName;

    static LogHoraireRow()
    {
      TableName = "log_horaire" + " t";
      RealTableName = "log_horaire";
    }
    /// <summary>
    /// Runs the length checks once on the empty record; both strings are null, so this class adds
    /// no error here.
    /// </summary>
    public LogHoraireRow() { this.Validate(); }

    /// <summary>
    /// Because LogHoraireRecord is a struct, storing it in _backup boxes a copy, so later setter
    /// changes to _current leave the snapshot intact. A second BeginEdit before EndEdit or
    /// CancelEdit is ignored, which keeps the first snapshot.
    /// </summary>
    public void BeginEdit()
    {
      if (this._backup != null) return;
      this._backup = this._current;
      this._backupIsDirty = this.IsDirty;
      this.OnBeginEdit();
    }
    /// <summary>
    /// Restores the snapshot and its dirty flag, then re-runs Validate because errors added or
    /// cleared by setters during the edit no longer match the restored values. Without a pending
    /// BeginEdit it does nothing.
    /// </summary>
    public void CancelEdit()
    {
      if (this._backup == null) return;
      this._current = (LogHoraireRecord)this._backup;

      this._backup = null;
      this.IsDirty = this._backupIsDirty;
      this.Validate();
      // An empty name is passed instead of a single property, since any of the five fields may
      // have changed.
      this.OnNotify("");
    }

    /// <summary>
    /// Deletes by the current Id and, on success, marks the row Deleted so that a later SaveAsync
    /// only runs the callback. The call is ignored while another save or delete is running.
    /// </summary>
    public void DeleteAsync(Action callback)
    {
      if (this.IsProcessing) return;
      this.IsProcessing = true;
      WebCommand command = new WebCommand() { CommandText = "DELETE FROM " + LogHoraireRow.RealTableName + " WHERE " + "`id` = " + SyvoRio.Helpers.Extensions.ToSql(this._current.Id) };
      command.ExecuteNonQuery((result) =>
      {
        // IsProcessing is reset before the exception is rethrown so the row is not left blocked;
        // RowState, IsDirty and the callback are then skipped.
        try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
        this.RowState = SyvoRio.Models.Data.RowState.Deleted;
        this.IsProcessing = false;
        this.IsDirty = false;
        if (callback != null) callback();
      });
    }

    /// <summary>
    /// Keeps the edited values and the dirty flag; only the snapshot is dropped, so the next
    /// BeginEdit takes a fresh one.
    /// </summary>
    public void EndEdit()
    {
      this._backup = null;
    }

    protected override void OnBeginEdit() { }

    private void OnRowChanged() { if (this.RowChanged != null) this.RowChanged(this); }

    public static void LoadAsync(Action<List<LogHoraireRow>> callback, RowLoader<LogHoraireRow> rowLoader = null)
    {
      // A loader with a non-empty Select replaces the default column list; otherwise SelectClause
      // is used.
      var select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : LogHoraireRow.SelectClause;
      // Every occurrence of SELECT is replaced, so with Distinct the default becomes "SELECT
      // DISTINCT t.bc_id,...,t.timestamp".
      select = select.Replace("SELECT", (rowLoader != null && rowLoader.Distinct == true) ? "SELECT DISTINCT" : "SELECT");
      // A loader's Sql replaces the whole FROM part and must bring its own leading " FROM"; the
      // default gives "SELECT t.bc_id,t.email,t.id,t.message,t.timestamp FROM log_horaire t".
      var fromClause = (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + LogHoraireRow.TableName;
      var commandText = select + fromClause;
      // With synchronization off, the result callback relies on the Dispatcher.BeginInvoke at its
      // end to deliver the list.
      var command = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
      command.ExecuteReader((result) =>
      {
        var list = new List<LogHoraireRow>();
        using (var reader = result.ReadResult())
        {
          var selector = (rowLoader != null) ? rowLoader.Selector : null;
          while (reader.Read())
          {
            var newRow = new LogHoraireRow();
            // Rows read from the table are marked Inserted, which makes SaveAsync send an UPDATE
            // rather than an INSERT.
            newRow.RowState = RowState.Inserted;
            // Columns 0 and 2 are read without a null check, so bc_id and id are taken as never
            // null, while email, message and timestamp map NULL to null. Writing _current directly
            // skips the setters and their dirty flag.
            newRow._current = new LogHoraireRecord()
            {
              BcId = reader.GetInt32(0),
              Email = reader.IsDbNull(1) ? null : reader.GetString(1),
              Id = reader.GetInt32(2),
              Message = reader.IsDbNull(3) ? null : reader.GetString(3),
              Timestamp = reader.IsDbNull(4) ? (DateTime?)null : reader.GetDateTime(4),
            };
            // Remembers the key as loaded so that a later change to Id still updates this row.
            newRow._originalId = newRow._current.Id;
            var arg = newRow;
            // The selector may read extra columns or set properties, which marks the row dirty;
            // that is why Validate and the IsDirty reset come after it.
            if (selector != null) selector(reader, arg);
            arg.Validate();
            arg.IsDirty = false;
            list.Add(arg);
          }
        }
        // BeginInvoke posts the callback to the UI thread, where bound collections can be changed.
        Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
      });
    }

    /// <summary>
    /// Writes the row and calls callback on success. A running save or delete makes it return
    /// without calling callback, and a clean or deleted row gets callback at once with no server
    /// call.
    /// </summary>
    public void SaveAsync(Action callback)
    {
      if (this.IsProcessing) return;
      if (!this.IsDirty) { if (callback != null) callback(); return; }
      if (this.RowState == SyvoRio.Models.Data.RowState.Deleted) { if (callback != null) callback(); return; }
      this.IsProcessing = true;
      var command = new WebCommand() ;
      // A Detached row is inserted with all five columns, including its Id, and the same command
      // returns LAST_INSERT_ID. Other rows are updated by _originalId, so a changed Id rewrites
      // the key. Example: a row loaded with id 7 whose Id is set to 9 sends "... `id`=9 WHERE `id`
      // = 7".
      if (this.RowState == SyvoRio.Models.Data.RowState.Detached)
        command.CommandText = "INSERT INTO " + LogHoraireRow.RealTableName + " (`bc_id`,`email`,`id`,`message`,`timestamp`) VALUES (" + SyvoRio.Helpers.Extensions.ToSql(this._current.BcId) + "," + SyvoRio.Helpers.Extensions.ToSql(this._current.Email) + "," + SyvoRio.Helpers.Extensions.ToSql(this._current.Id)+ "," + SyvoRio.Helpers.Extensions.ToSql(this._current.Message) + "," + SyvoRio.Helpers.Extensions.ToSql(this._current.Timestamp)+ ");SELECT LAST_INSERT_ID();";
      else
        command.CommandText = "UPDATE " + LogHoraireRow.RealTableName + " SET `bc_id`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.BcId) + ",`email`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.Email) + ",`id`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.Id)+ ",`message`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.Message) + ",`timestamp`=" + SyvoRio.Helpers.Extensions.ToSql(this._current.Timestamp)+ " WHERE " + "`id` = " + SyvoRio.Helpers.Extensions.ToSql(this._originalId);
      if (this.RowState == SyvoRio.Models.Data.RowState.Detached)
        command.ExecuteScalar((result) =>
        {
          // The scalar is the generated id; going through the Id setter sets IsDirty, which is
          // reset below.
          try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
          // Later UPDATEs target the id that the server returned.
          this._originalId = this._current.Id;
          this.RowState = SyvoRio.Models.Data.RowState.Inserted;
          this.IsProcessing = false;
          this.IsDirty = false;
          if (callback != null) callback();
        });
      else
        command.ExecuteNonQuery((result) =>
        {
          try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
          // The current Id becomes the key for the next UPDATE, so in the example later saves use
          // WHERE `id` = 9.
          this._originalId = this._current.Id;
          this.RowState = SyvoRio.Models.Data.RowState.Inserted;
          this.IsProcessing = false;
          this.IsDirty = false;
          if (callback != null) callback();
        });
    }

    /// <summary>
    /// Rebuilds errors for the whole row after loads and CancelEdit, using the same limits the
    /// Email and Message setters check one at a time: 250 characters for Email and 16777215 for
    /// Message.
    /// </summary>
    public override void Validate()
    {
      base.Validate();
            if (this.Email != null) { if (this.Email.Length > System.Math.Min(Int32.MaxValue, 250)) { this.AddError("Email", string.Format(SyvoRio.ErrorResources.ContentToLong, 250)); } }
      if (this.Message != null) { if (this.Message.Length > System.Math.Min(Int32.MaxValue, 16777215)) { this.AddError("Message", string.Format(SyvoRio.ErrorResources.ContentToLong, 16777215)); } }
    }

    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public int BcId
    {
      get { return this._current.BcId; }
      set
      {
        if (this._current.BcId == value) return;
        var oldValue = this._current.BcId;

        this._current.BcId = value;
        this.IsDirty = true;
        this.ClearErrors("BcId");
        this.OnNotify("BcId");
      }
    }
    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public string Email
    {
      get { return this._current.Email; }
      set
      {
        // null and "" count as equal, so changing an unset Email to "" neither dirties the row nor
        // notifies.
        if ((this._current.Email ?? "") == (value ?? "")) return;
        if ((this._current.Email == "" ? null : this._current.Email) == (value == "" ? null : value)) return;
        var oldValue = this._current.Email;

        this._current.Email = value;
        this.IsDirty = true;
        // Old errors for this field are cleared before the length check, so a value cut back to
        // 250 characters or fewer loses its error.
        this.ClearErrors("Email");
        if (this.Email != null) { if (this.Email.Length > System.Math.Min(Int32.MaxValue, 250)) { this.AddError("Email", string.Format(SyvoRio.ErrorResources.ContentToLong, 250)); } }
        this.OnNotify("Email");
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

        // Changing Id leaves _originalId alone, so the next UPDATE still finds the row by its
        // stored key.
        this._current.Id = value;
        this.IsDirty = true;
        this.ClearErrors("Id");
                this.OnNotify("Id");
      }
    }
    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public string Message
    {
      get { return this._current.Message; }
      set
      {
        if ((this._current.Message ?? "") == (value ?? "")) return;
        if ((this._current.Message == "" ? null : this._current.Message) == (value == "" ? null : value)) return;
        var oldValue = this._current.Message;

        this._current.Message = value;
        this.IsDirty = true;
        this.ClearErrors("Message");
        // 16777215 characters is the same limit Validate enforces, and the error text receives the
        // limit as its format argument.
        if (this.Message != null) { if (this.Message.Length > System.Math.Min(Int32.MaxValue, 16777215)) { this.AddError("Message", string.Format(SyvoRio.ErrorResources.ContentToLong, 16777215)); } }
        this.OnNotify("Message");
      }
    }
    [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
    public DateTime? Timestamp
    {
      get { return this._current.Timestamp; }
      set
      {
        // Values are equal when both are null, or when both have values that match; null against
        // any date counts as a change.
        if (this._current.Timestamp.HasValue == value.HasValue && (!this._current.Timestamp.HasValue || this._current.Timestamp.GetValueOrDefault() == value.GetValueOrDefault())) return;
        var oldValue = this._current.Timestamp;

        this._current.Timestamp = value;
        this.IsDirty = true;
        this.ClearErrors("Timestamp");
        this.OnNotify("Timestamp");
      }
    }
    /// <summary>
    /// Plain value type holding the column values, so each assignment copies every field; this lets
    /// BeginEdit keep an independent snapshot.
    /// </summary>
    private struct LogHoraireRecord
    {
      public int BcId;
      public string Email;
      public int Id;
      public string Message;
      public DateTime? Timestamp;
    }
  }
}
