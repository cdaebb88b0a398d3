/*
 * Holds a list of recipient rows and a selected position in it, and turns edits of the current row
 * into SQL sent through MySQLDataUpdater. Initialize creates the loader, and Load hands it this
 * dataset together with a query joining destinataire and personne. Navigation (Next, Prior, Add,
 * FindRow and SelectedIndex) moves the index, and SyncCurrent copies that item's fields into one
 * shared Row object. Update and Delete read that shared Row. A caller therefore selects or adds
 * first, edits CurrentItem, then calls Update, and completion is reported through
 * AddUpdateDeleteComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.GridView;

namespace SyvoRio.Models.Data
{
  public class DestinataireDataset : Dataset
  {
    /// <summary>
    /// Must hold an IEnumerable&lt;DestinataireOldRow&gt;, because every member casts it to that
    /// type before enumerating it. It must be set before Count, Eof, SyncCurrent or FindRow run.
    /// </summary>
    private IEnumerable fItems;
    private DestinataireDatasetLoader fLoader;
    /// <summary>
    /// Single reused object behind Row and CurrentItem. SyncCurrent overwrites its fields instead
    /// of pointing it at a list element, so edits to it do not change the items.
    /// </summary>
    private DestinataireOldRow fRow;
    /// <summary>
    /// Zero-based position in fItems; -1 means a new row is being prepared for insert.
    /// </summary>
    private int fSelectedIndex;

    private int _pageIndex = -1;
    private string fFilter = "";
    private string fRangeFilter = "";
    private Action<string> fAddUpdateDeleteComplete;

    public override Action<string> AddUpdateDeleteComplete
    {
      get { return this.fAddUpdateDeleteComplete; }
      set { this.fAddUpdateDeleteComplete = value; }
    }

    public override IEnumerable Items
    {
      get { return this.fItems; }
      // Throws InvalidCastException when the value is not an IEnumerable<DestinataireOldRow>.
      set { this.fItems = (IEnumerable<DestinataireOldRow>) value; }
    }

    private int fPageSize;

    public override int PageSize
    {
      get { return this.fPageSize; }
      set { this.fPageSize = value; }
    }

    public override int PageIndex
    {
      get
      {
        return this._pageIndex;
      }
      set
      {
        this._pageIndex = value;
      }
    }

    public override int Count
    {
      get
      {
        // For sequences that are not collections, Count and ElementAt walk the items on every
        // call.
        return ((IEnumerable<DestinataireOldRow>) this.fItems).Count<DestinataireOldRow>();
      }
    }

    public override bool Bof
    {
      get
      {
        return this.fSelectedIndex == 0;
      }
    }

    public override bool Eof
    {
      get
      {
        // With 3 items Eof is true at index 2; with no items it is true at index -1, that is, in
        // add mode.
        return ((IEnumerable<DestinataireOldRow>) this.fItems).Count<DestinataireOldRow>() - 1 == this.fSelectedIndex;
      }
    }

    public DestinataireOldRow Row
    {
      get
      {
        if (this.fRow == null)
          this.fRow = new DestinataireOldRow();
        return this.fRow;
      }
    }

    public override int SelectedIndex
    {
      get
      {
        return this.fSelectedIndex;
      }
      set
      {
        this.fSelectedIndex = value;
        // Setting the index always refreshes the shared Row, which is how Add, Next, Prior and
        // FindRow load data.
        this.SyncCurrent();
      }
    }

    public override object CurrentItem
    {
      get
      {
        return this.Row;
      }
    }

    public override string Filter
    {
      get
      {
        return this.fFilter;
      }
      set
      {
        this.fFilter = value;
      }
    }

      public override string RangeFilter
      {
          get
          {
              return this.fRangeFilter;
          }
          set
          {
              this.fRangeFilter = value;
          }
      }

    private static string EscapeSql(string value)
    {
      if (value == null)
        return "";
      // Doubles each backslash and each single quote so the text can sit inside a quoted SQL
      // literal; for example O'Brien becomes O''Brien. Null becomes an empty string.
      return value.Replace("\\", "\\\\").Replace("'", "''");
    }

    private void SyncCurrent()
    {
      if (this.fSelectedIndex >= 0)
      {
        // An index at or beyond Count makes ElementAt throw ArgumentOutOfRangeException; negative
        // indexes take the else branch instead.
        this.Row.id = ((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(this.fSelectedIndex).id;
        this.Row.Personne = ((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(this.fSelectedIndex).Personne;
        this.Row.Nom = ((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(this.fSelectedIndex).Nom;
        this.Row.Prenom = ((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(this.fSelectedIndex).Prenom;
        this.Row.Email = ((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(this.fSelectedIndex).Email;
        this.Row.Statut = ((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(this.fSelectedIndex).Statut;
      }
      else
      {
        // Any negative index resets Email, Personne and Statut for a new entry, while id, Nom and
        // Prenom keep whatever the previous row held.
        this.Row.Email = "";
		this.Row.Personne = "-1";
        this.Row.Statut = StatutEmail.New;
      }
    }

    public override IEnumerable GetFilteredItems(object filter)
    {
      if (filter != null && filter is StandardFilters)
      {
        StandardFilters standardFilters = (StandardFilters) filter;
        IEnumerable<DestinataireOldRow> destinataireRows = (IEnumerable<DestinataireOldRow>) this.fItems;
        // Case-insensitive substring match on Nom only: text "DU" keeps "Dupont" and "Leduc", and
        // empty text returns every item.
        if (standardFilters.Text != "")
          destinataireRows = destinataireRows.Where<DestinataireOldRow>((Func<DestinataireOldRow, bool>) (DestinataireOldRow => DestinataireOldRow.Nom.ToUpper().IndexOf(standardFilters.Text.ToUpper()) >= 0));
        return (IEnumerable) destinataireRows;
      }
      // Any other filter object, or null, returns the full list unfiltered.
      return (IEnumerable<DestinataireOldRow>) this.fItems;
    }

    public override bool FindRow(object row)
    {
      DestinataireOldRow destinataireOldRow = (DestinataireOldRow) row;
      // Linear scan comparing only id; the first match wins.
      for (int i = 0; i <= ((IEnumerable<DestinataireOldRow>) this.fItems).Count<DestinataireOldRow>()-1; i++)
      {
        if (((IEnumerable<DestinataireOldRow>) this.fItems).ElementAt<DestinataireOldRow>(i).id == destinataireOldRow.id)
        {
          // Setting SelectedIndex syncs Row, whose values are then copied back into the caller's
          // object, so the argument comes back filled with the stored data.
          this.SelectedIndex = i;
          destinataireOldRow.Personne = this.Row.Personne;
          destinataireOldRow.Nom = this.Row.Nom;
          destinataireOldRow.Prenom = this.Row.Prenom;
          destinataireOldRow.Email = this.Row.Email;
          destinataireOldRow.id = this.Row.id;
          destinataireOldRow.Statut = this.Row.Statut;

          return true;
            
        }
      }
      // No match leaves the selection and the argument unchanged.
      return false;
    }

    public override void Prior()
    {
      if (this.SelectedIndex > 0)
        this.SelectedIndex -= 1;
      else
        this.SelectedIndex = Math.Min(0, this.Count - 1);
    }

    public override void Delete()
    {
      if (this.SelectedIndex >= 0)
      {
        // Deletes by the id held in the shared Row, which SyncCurrent copied from the selected
        // item.
        MySQLDataUpdater dataUpdater = new MySQLDataUpdater(Session.SessionManager.Id, "delete from destinataire where id =" + ((DestinataireOldRow) this.CurrentItem).id);
        // The handler is attached before Execute so it is already subscribed when the upload
        // reports completion.
        dataUpdater.UploadComplete += this.AddUpdateDeleteComplete;
        dataUpdater.Execute();
      }
    }

    public override void Update(object row)
    {
      // The row argument is not read; values come from CurrentItem. Index 0 or above updates the
      // stored record, -1 inserts, and any other negative index does nothing.
      if (this.SelectedIndex >= 0)
      {
        string sql = "update destinataire set ";
        sql += "email_id = '" + EscapeSql(((DestinataireOldRow) this.CurrentItem).Email) + "',";
		sql += "personne_id = '" + EscapeSql(((DestinataireOldRow)this.CurrentItem).Personne.ToString()) + "',";
		// Statut is written as its integer value, unquoted.
		sql += "statut = " + ((int)((DestinataireOldRow)this.CurrentItem).Statut).ToString();
        sql += " where id = '" + ((DestinataireOldRow) this.CurrentItem).id + "'";
        MySQLDataUpdater dataUpdater = new MySQLDataUpdater(Session.SessionManager.Id, sql);
        dataUpdater.UploadComplete += this.AddUpdateDeleteComplete;
        dataUpdater.Execute();
      }
      else if (this.SelectedIndex == -1)
      {
        // The insert writes only personne_id, email_id and statut, with Personne left at "-1"
        // unless the caller replaced the default set by Add.
        string sql = "insert into destinataire ";
        sql += "(personne_id, email_id, statut) ";
        sql += "values ( ";
		sql += "'" + EscapeSql(((DestinataireOldRow)this.CurrentItem).Personne.ToString()) + "',";
		sql += "'" + EscapeSql(((DestinataireOldRow) this.CurrentItem).Email) + "',";
		sql += ((int)((DestinataireOldRow)this.CurrentItem).Statut).ToString();
        sql += ")";
        MySQLDataUpdater dataUpdater = new MySQLDataUpdater(Session.SessionManager.Id, sql);
        dataUpdater.UploadComplete += this.AddUpdateDeleteComplete;
        dataUpdater.Execute();
      }
    }

    public override void Add()
    {
      // -1 triggers SyncCurrent's reset branch, so the next Update inserts instead of updating.
      this.SelectedIndex = -1;
    }

    public override void Next()
    {
      // Stops at the last item; with an empty list it sets -1, which is add mode.
      if (this.SelectedIndex < this.Count - 1)
        this.SelectedIndex = this.SelectedIndex + 1;
      else
        this.SelectedIndex = this.Count - 1;
    }

    public override void Initialize(DataLoadedEvent dataevent)
    {
      this.fLoader = new DestinataireDatasetLoader();
      // Must run before Load, which uses fLoader without a null check.
      this.fLoader.DataLoaded = dataevent;
    }

    public override void Load()
    {
      // Joins each destinataire with its personne to bring prenom and nom in alongside the
      // destinataire columns.
      string sql = "select e.*, de.prenom, de.nom "
                   + " from destinataire e, personne de "
                   + "where e.personne_id = de.id ";
      // A non-empty Filter narrows the result to an exact email_id match, passed through
      // EscapeSql.
      if (this.fFilter != "")
      {
        sql = sql + " and ( email_id = '" + EscapeSql(this.fFilter)+"')";
      }

      // Hands this dataset, the table name and the query to the loader created by Initialize.
      this.fLoader.LoadData(this, "destinataire", sql);
    }

	public override void SetGrid(Telerik.Windows.Controls.RadGridView grid)
	{
	}
  }
}
