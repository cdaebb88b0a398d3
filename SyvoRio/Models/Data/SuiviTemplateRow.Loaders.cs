/*
 * Adds template loaders that join each template to its follow-up and read that follow-up's
 * suivi_type into the row. Templates are filtered by bc_id alone, or by bc_id and suivi_id.
 */
namespace SyvoRio.Models.Data
{
  using System;
  using System.Collections.Generic;
  using SyvoRio.Helpers;

  public partial class SuiviTemplateRow
  {

    public static void LoadBCSuiviAsync(int bc_id, string suivi_id, Action<List<SuiviTemplateRow>> callback)
    {
      RowLoader<SuiviTemplateRow> rowLoader = new RowLoader<SuiviTemplateRow> { Sql = ",s.suivi_type FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id WHERE t.bc_id = " + bc_id.ToSql() + " AND t.suivi_id = "+ suivi_id.ToSql(), Selector = LoadSuivi };
      LoadAsync(callback, rowLoader);
    }

    private static void LoadSuivi(WebReader r, SuiviTemplateRow row)
    {
      // Index 6 is the s.suivi_type column that the loader Sql appends after the six SelectClause
      // columns 0 to 5; -1 is the fallback handed to the reader.
      row._suiviType = r.GetInt32(6, -1);
    }

    public static void LoadAsync(int bc_id, Action<List<SuiviTemplateRow>> callback)
    {
      RowLoader<SuiviTemplateRow> rowLoader = new RowLoader<SuiviTemplateRow> { Sql= ",s.suivi_type FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id WHERE t.bc_id = "+ bc_id.ToSql(), Selector = LoadSuivi };
      LoadAsync(callback, rowLoader);
    }

    public string SearchDescription
    {
      // Joins the title and text with two spaces; a null part concatenates as empty, so Titre "A"
      // with a null Texte gives "A  ".
      get { return Titre +"  "+ Texte; }
    }

    public int SuiviType
    {
      get { return _suiviType; }
      // Neither marks the row dirty nor notifies, and no save command includes this value.
      set
      {
        if (value == _suiviType)
          return;
          
        _suiviType = value;
      }
    }
  }
}
