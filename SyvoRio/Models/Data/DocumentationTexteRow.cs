/*
 * Maps rows of the documentation_texte table, keyed by documentation_id and holding a texte
 * column, to editable objects that validate themselves and load, save and delete through
 * WebCommand SQL strings. Field values live in a private struct so that BeginEdit can snapshot
 * them by copy and CancelEdit can restore them. LoadAsync builds rows from a reader, clears their
 * dirty flag and remembers each loaded key, so a later SaveAsync can UPDATE the stored row even
 * after its key was edited. Save and Delete share the IsProcessing flag, which blocks overlapping
 * calls while a request is in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
  public class DocumentationTexteRow : Row, IEditableObject
  {
    /// <summary>
    /// Matches the two columns listed in SelectClause.
    /// </summary>
    public const int FieldCount = 2;

    /// <summary>
    /// Uses the alias t from TableName, so the two must change together.
    /// </summary>
    public const string SelectClause = "SELECT t.documentation_id,t.texte";

    /// <summary>
    /// Holds a boxed copy of the _current struct taken at BeginEdit, so later field edits leave the
    /// snapshot untouched.
    /// </summary>
    private object _backup;
    private bool _backupIsDirty;

    private DocumentationTexteRecord _current;

    /// <summary>
    /// The key as last read or saved, used in the UPDATE WHERE clause so that renaming the key
    /// updates the existing row.
    /// </summary>
    private string _originalDocumentationId;

    public static string TableName;

    /// <summary>
    /// Has no alias, unlike TableName, because the INSERT, UPDATE and DELETE statements name the
    /// table without one.
    /// </summary>
    public static string RealTableName;

    static DocumentationTexteRow()
    {
      TableName = "documentation_texte t";
      RealTableName = "documentation_texte";
    }

    public DocumentationTexteRow()
    {
      // A fresh row has no DocumentationId, so it starts with the mandatory-field error.
      this.Validate();
    }

    public void BeginEdit()
    {
      // A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot.
      if (this._backup != null) return;
      this._backup = this._current;
      this._backupIsDirty = this.IsDirty;
      this.OnBeginEdit();
    }

    public void CancelEdit()
    {
      if (this._backup == null)
        return;
      this._current = (DocumentationTexteRecord) this._backup;
      this._backup = null;
      this.IsDirty = this._backupIsDirty;
      this.Validate();
      ((Row) this).OnNotify("");
    }

    public void DeleteAsync(Action callback)
    {
      // While a request is in flight, the call returns without running the callback.
      if (this.IsProcessing)
        return;
      this.IsProcessing = true;
      new WebCommand()
      {
        CommandText = "DELETE FROM " + DocumentationTexteRow.RealTableName + " WHERE `documentation_id` = " + this._current.DocumentationId.ToSql()
      }.ExecuteNonQuery((Action<WebResult<int>>) (result =>
      {
        // On failure, IsProcessing is reset before rethrowing so the row is not left locked.
        try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
        this.RowState = RowState.Deleted;
        this.IsProcessing = false;
        this.IsDirty = false;
        if (callback == null)
          return;
        callback();
      }));
    }

    public void EndEdit()
    {
      // Keeps the edited values and discards only the snapshot.
      this._backup = null;
    }

    protected override void OnBeginEdit()
    {
    }

    private void OnRowChanged()
    {
      if (this.RowChanged == null)
        return;
      this.RowChanged((Row) this);
    }

    public static void LoadAsync(
      Action<List<DocumentationTexteRow>> callback,
      RowLoader<DocumentationTexteRow> rowLoader = null)
    {
      // An empty or missing loader Select falls back to SelectClause, and a loader Sql replaces
      // the whole FROM part. With no loader the query is "SELECT t.documentation_id,t.texte FROM
      // documentation_texte t".
      string str1 = rowLoader == null || !(rowLoader.Select != "") ? DocumentationTexteRow.SelectClause : rowLoader.Select;
      string commandText = str1.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT") + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + DocumentationTexteRow.TableName);
      new WebCommand()
      {
        CommandText = commandText,
        IsSynchronizedWithDispatcher = false
      }.ExecuteReader((Action<WebResult<WebReader>>) (result =>
      {
        // The loader Selector runs after the two fixed columns are set and before Validate, so it
        // can fill extra state that validation then sees.
        Action<WebReader, DocumentationTexteRow> action = rowLoader == null ? (Action<WebReader, DocumentationTexteRow>) null : rowLoader.Selector;
        List<DocumentationTexteRow> list = new List<DocumentationTexteRow>();
        using (WebReader webReader = result.ReadResult())
        {
          while (webReader.Read())
          {
            DocumentationTexteRow documentationTexteRow = new DocumentationTexteRow()
            {
              RowState = RowState.Inserted,
              _current = {
                DocumentationId = webReader.GetString(0),
                Texte = webReader.IsDbNull(1) ? null : webReader.GetString(1)
              }
            };
            if (action != null)
              action(webReader, documentationTexteRow);
            documentationTexteRow.Validate();
            // Cleared after the Selector, because setters called there mark the row dirty.
            documentationTexteRow.IsDirty = false;
            documentationTexteRow._originalDocumentationId = documentationTexteRow._current.DocumentationId;
            list.Add(documentationTexteRow);
          }
        }
        // The reader runs without dispatcher synchronization, so the finished list is posted to
        // the UI dispatcher here.
        Deployment.Current.Dispatcher.BeginInvoke((Action) (() => callback(list)));
      }));
    }

    public void SaveAsync(Action callback)
    {
      if (this.IsProcessing)
        return;
      // A clean row or one already deleted needs no request, and the callback runs at once.
      if (!this.IsDirty)
      {
        if (callback == null)
          return;
        callback();
      }
      else if (this.RowState == RowState.Deleted)
      {
        if (callback == null)
          return;
        callback();
      }
      else
      {
        this.IsProcessing = true;
        // Captured before the request so the key that was actually written becomes the original,
        // even if it is edited again before the reply.
        string savedDocumentationId = this._current.DocumentationId;
        // A Detached row is inserted. Any other state updates the row matching the original key,
        // or the current key when none was recorded.
        new WebCommand() { CommandText = (this.RowState != RowState.Detached ? "UPDATE " + DocumentationTexteRow.RealTableName + " SET `documentation_id`=" + this._current.DocumentationId.ToSql() + ",`texte`=" + this._current.Texte.ToSql() + " WHERE `documentation_id` = " + (this._originalDocumentationId ?? this._current.DocumentationId).ToSql() : "INSERT INTO " + DocumentationTexteRow.RealTableName + " (`documentation_id`,`texte`) VALUES (" + this._current.DocumentationId.ToSql() + "," + this._current.Texte.ToSql() + ")") }.ExecuteNonQuery((Action<WebResult<int>>) (result =>
        {
          try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
          this._originalDocumentationId = savedDocumentationId;
          this.RowState = RowState.Inserted;
          this.IsProcessing = false;
          this.IsDirty = false;
          if (callback == null)
            return;
          callback();
        }));
      }
    }

    public override void Validate()
    {
      base.Validate();
      if (string.IsNullOrWhiteSpace(this.DocumentationId))
        this.AddError("DocumentationId", ErrorResources.MandatoryField);
      // Math.Min(2147483647, 255) gives a 255-character limit for the key.
      if (this.DocumentationId != null && this.DocumentationId.Length > (int) Math.Min(2147483647L, (long) byte.MaxValue))
        this.AddError("DocumentationId", string.Format(ErrorResources.ContentToLong, byte.MaxValue));
      if (this.Texte == null || this.Texte.Length <= (int) Math.Min(2147483647L, (long) uint.MaxValue))
        return;
      this.AddError("Texte", string.Format(ErrorResources.ContentToLong, uint.MaxValue));
    }

    [Display(AutoGenerateField = false)]
    public string DocumentationId
    {
      get
      {
        return this._current.DocumentationId;
      }
      set
      {
        // Null and empty count as equal, so changing null to "" neither marks the row dirty nor
        // notifies.
        if ((this._current.DocumentationId != null ? this._current.DocumentationId : "") == (value != null ? value : ""))
          return;
        if ((this._current.DocumentationId != "" ? this._current.DocumentationId : null) == (value != "" ? value : null))
          return;
        this._current.DocumentationId = value;
        this.IsDirty = true;
        // Only this field's errors are rebuilt, repeating the key rules from Validate.
        this.ClearErrors("DocumentationId");
        if (string.IsNullOrWhiteSpace(this.DocumentationId))
          this.AddError("DocumentationId", ErrorResources.MandatoryField);
        if (this.DocumentationId != null && this.DocumentationId.Length > (int) Math.Min(2147483647L, (long) byte.MaxValue))
          this.AddError("DocumentationId", string.Format(ErrorResources.ContentToLong, byte.MaxValue));
        ((Row) this).OnNotify("DocumentationId");
      }
    }

    [Display(AutoGenerateField = false)]
    public string Texte
    {
      get
      {
        return this._current.Texte;
      }
      set
      {
        if ((this._current.Texte != null ? this._current.Texte : "") == (value != null ? value : ""))
          return;
        if ((this._current.Texte != "" ? this._current.Texte : null) == (value != "" ? value : null))
          return;
        this._current.Texte = value;
        this.IsDirty = true;
        this.ClearErrors("Texte");
        // Math.Min(2147483647, 4294967295) sets the limit to 2147483647 characters.
        if (this.Texte != null && this.Texte.Length > (int) Math.Min(2147483647L, (long) uint.MaxValue))
          this.AddError("Texte", string.Format(ErrorResources.ContentToLong, uint.MaxValue));
        ((Row) this).OnNotify("Texte");
      }
    }

    public static void LoadAsync(string id, Action<DocumentationTexteRow> callback)
    {
      // FirstOrDefault passes null to the callback when no row has this id.
      RowLoader<DocumentationTexteRow> rowLoader = new RowLoader<DocumentationTexteRow>() { Sql = (" FROM " + DocumentationTexteRow.TableName + " WHERE documentation_id = " + (id.ToSql() + "")) };
      DocumentationTexteRow.LoadAsync((Action<List<DocumentationTexteRow>>) (list => callback(list.FirstOrDefault<DocumentationTexteRow>())), rowLoader);
    }

    /// <summary>
    /// A struct, so assigning it to _backup copies the values instead of sharing them.
    /// </summary>
    private struct DocumentationTexteRecord
    {
      public string DocumentationId;
      public string Texte;
    }
  }
}
