/*
 * Loads the document links attached to one follow-up date, joined to their documents, and adds the
 * document description and date to each row. The loader's Sql supplies those two extra columns
 * plus its own FROM and WHERE, and LoadAsync appends it to the two-column select.
 */
namespace SyvoRio.Models.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using SyvoRio.Helpers;

  public partial class SuiviDocumentRow
  {
    public static void LoadASync( string suivi, Action<List<SuiviDocumentRow>> callback)
    {
      LoadAsync(callback, new RowLoader<SuiviDocumentRow> { Sql = ", d.description, d.date from " + TableName + " inner join documents d on t.document_id = d.id  where t.suivi_date_id = " + suivi.ToSql(), Selector = Load});
      
    }

    /// <summary>
    /// Columns 2 and 3 are the joined description and date, after document_id and suivi_date_id at
    /// 0 and 1. The second argument is the fallback handed to the reader.
    /// </summary>
    static void Load(WebReader w, SuiviDocumentRow r)
    {
      r.Description = w.GetString(2, "");
      r.Date = w.GetDateTime(3, DateTime.Now);
    }

    /// <summary>
    /// Unlike the key setters, this does not set IsDirty, and neither SaveAsync command writes this
    /// column.
    /// </summary>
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
