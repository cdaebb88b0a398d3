/*
 * Represents one record of the visitemf table as an editable, validating row that loads, saves and
 * deletes itself by sending SQL text through WebCommand. Values live in a private VisitemfRecord
 * struct held as _current; _original keeps the last loaded or saved copy, whose Id is the UPDATE
 * key, and _backup holds a copy during an IEditableObject edit so CancelEdit can restore it. The
 * filtered static LoadAsync overloads build a RowLoader that appends joined columns and a
 * selector, then call the core LoadAsync. The core LoadAsync fills rows by column position off the
 * UI thread and posts the list back on the dispatcher. Setters mark the row dirty, redo that
 * field's checks and raise change notifications; SaveAsync picks INSERT or UPDATE from RowState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// IsDirty, RowState, IsProcessing, RowChanged, AddError, ClearErrors and OnNotify are not
    /// declared here and are used as inherited members of Row.
    /// </summary>
    public class VisitemfRow : Row, IEditableObject
    {
		/// <summary>
		/// Matches the thirteen columns of SelectClause, so any appended joined column starts at
		/// reader ordinal 13, which LoadCalc and LoadCalcAnnuel rely on.
		/// </summary>
		public const int FieldCount = 13;
        /// <summary>
        /// Carries the alias t so the t. prefixes in SelectClause and the joins resolve; statements
        /// that write or delete use RealTableName, which has no alias.
        /// </summary>
        public static string TableName = "visitemf t";
        public static string RealTableName = "visitemf";
		/// <summary>
		/// The column order here fixes the ordinals 0 to 12 read in LoadAsync and the column order
		/// of the INSERT in SaveAsync; reordering one without the others shifts every value.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.debut,t.fin,t.id,t.import_key,t.ladate,t.ladate_fin,t.note,t.note2,t.personne_id,t.rsg_id,t.statut,t.type";

		/// <summary>
		/// Boxed copy of _current taken by BeginEdit; null means no edit is in progress.
		/// </summary>
		private object _backup;
		/// <summary>
		/// Dirty flag as it was at BeginEdit, restored by CancelEdit so a cancelled edit doesn't
		/// leave the row flagged for saving.
		/// </summary>
		private bool _backupIsDirty;
		/// <summary>
		/// Live values read and written by every property.
		/// </summary>
		private VisitemfRecord _current;
		/// <summary>
		/// Snapshot as last loaded or saved; its Id locates the database row in UPDATE even after
		/// Id has been changed in _current.
		/// </summary>
		private VisitemfRecord _original;

        /// <summary>
        /// Validating at construction gives a new empty row its mandatory-field errors on Id,
        /// PersonneId and RsgId right away.
        /// </summary>
        public VisitemfRow()
            : base()
        {
            this.Validate();
        }
		/// <summary>
		/// Being a value type, assigning it to _backup, _original or a local copies all fields at
		/// once, which is how snapshots are taken. The first thirteen fields mirror table columns;
		/// the rest are filled from joins or set in code and SaveAsync never writes them.
		/// </summary>
		private struct VisitemfRecord
		{
			public int?  BcId;
			public DateTime?  Debut;
			public DateTime?  Fin;
			public string  Id;
			public string  ImportKey;
			public DateTime?  Ladate;
			public DateTime?  LadateFin;
			public string  Note;
			public string  Note2;
			public string  PersonneId;
			public string  RsgId;
			public int?  Statut;
			public int?  Type;
			public string  NomMF;
			public string  NomEmploye;
			public Boolean  ModeAnnuel;
			public int?  TypeVisite;
			public string  TypeVisiteDesc;
			public string  Secteur;
		}
    /// <summary>
    /// A second BeginEdit while a snapshot exists is ignored, so the first snapshot is the one
    /// CancelEdit restores.
    /// </summary>
    public void BeginEdit()
    {
        if (this._backup != null) return;
        this._backup = this._current;
        this._backupIsDirty = this.IsDirty;
        this.OnBeginEdit();
    }
    [Display(AutoGenerateField = false)]
    public int?  BcId
    {
        get{ return this._current.BcId; }
        set
        {
            // Assigning an equal value returns early, so the row isn't marked dirty and no
            // notification fires; otherwise the field's errors are cleared and the change is
            // announced.
            if (this._current.BcId == value) return;
                int? oldValue = this._current.BcId;

            this._current.BcId = value;
            this.IsDirty = true;
            this.ClearErrors("BcId");
            this.OnNotify("BcId");
        }
    }
    /// <summary>
    /// Does nothing without a snapshot, so calling it twice or without BeginEdit is harmless.
    /// </summary>
    public void CancelEdit()
    {
        if(this._backup == null) return;
        this._current =  (VisitemfRecord)this._backup;
        this._backup = null;
        this.IsDirty = this._backupIsDirty;
        // Setters may have cleared or added errors during the edit, so the restored values are
        // validated again before the single notification with an empty name.
        this.Validate();
        this.OnNotify("");
    }
    /// <summary>
    /// rowLoader may be null, giving a plain SELECT of the thirteen columns FROM the aliased table.
    /// When rowLoader.Sql is set it replaces the whole " FROM ..." part and must bring its own
    /// FROM; the joined loaders start it with a comma, so their extra columns follow the thirteen
    /// base ones.
    /// </summary>
    public static void LoadAsync(Action<List<VisitemfRow>> callback, RowLoader<VisitemfRow> rowLoader = null)
    {
        string select = ((rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select);
        // string.Replace changes every occurrence of "SELECT" in the text, which is only the
        // leading keyword for SelectClause.
        select = select.Replace("SELECT", ((rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT"));
        string commandText = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + VisitemfRow.TableName : rowLoader.Sql);

        var cmd = new WebCommand { CommandText = commandText };
        // The reader callback is not marshalled to the dispatcher, so rows are built off the UI
        // thread and the finished list is posted back through BeginInvoke below.
        cmd.IsSynchronizedWithDispatcher = false;
        cmd.ExecuteReader(result =>
        {
            var list = new List<VisitemfRow>();
            using (WebReader reader = result.ReadResult())
            {
                var selector = rowLoader == null ? null : rowLoader.Selector;
                while (reader.Read())
                {
                    var r = new VisitemfRow();
                    // Marks the row as already stored, so a later SaveAsync issues UPDATE rather
                    // than INSERT, which is reserved for Detached rows.
                    r.RowState = SyvoRio.Models.Data.RowState.Inserted;
                    // Fields are written straight into the struct instead of through setters, so
                    // loading neither marks the row dirty nor runs OnLadateChanged.
                    r._current = new VisitemfRecord();
                    r._current.BcId = (reader.IsDbNull(0) ? (int? )null : reader.GetInt32(0));
                    r._current.Debut = (reader.IsDbNull(1) ? (DateTime? )null : reader.GetDateTime(1));
                    r._current.Fin = (reader.IsDbNull(2) ? (DateTime? )null : reader.GetDateTime(2));
                    // Id, PersonneId and RsgId are read without an IsDbNull check, unlike the
                    // other nullable columns.
                    r._current.Id = reader.GetString(3);
                    r._current.ImportKey = (reader.IsDbNull(4) ? null : reader.GetString(4));
                    r._current.Ladate = (reader.IsDbNull(5) ? (DateTime? )null : reader.GetDateTime(5));
                    r._current.LadateFin = (reader.IsDbNull(6) ? (DateTime? )null : reader.GetDateTime(6));
                    r._current.Note = (reader.IsDbNull(7) ? null : reader.GetString(7));
                    r._current.Note2 = (reader.IsDbNull(8) ? null : reader.GetString(8));
                    r._current.PersonneId = reader.GetString(9);
                    r._current.RsgId = reader.GetString(10);
                    r._current.Statut = (reader.IsDbNull(11) ? (int? )null : reader.GetInt32(11));
                    r._current.Type = (reader.IsDbNull(12) ? (int? )null : reader.GetInt32(12));
                    // The selector reads the appended joined columns and runs before validation
                    // and before the snapshot, so _original also carries them.
                    if (selector != null) selector(reader, r);
                    r.Validate();
                    // Clears the dirty flag, so a freshly loaded row is skipped by SaveAsync until
                    // it is edited.
                    r.IsDirty = false;
                    r._original = r._current;
                    list.Add(r);
                }
            }
            // The callback runs on the UI dispatcher with the full list, which is empty when the
            // query returns no rows.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                callback(list);
            });
        });
    }
    /// <summary>
    /// A call while another save or delete is running returns at once without invoking the
    /// callback.
    /// </summary>
    public void DeleteAsync(System.Action callback)
    {
        if (this.IsProcessing) return;
        this.IsProcessing = true;

        // Matches the row on the current Id value.
        var cmd = new WebCommand { CommandText = "DELETE FROM " + VisitemfRow.RealTableName + " WHERE `id` = " + this._current.Id.ToSql() };

        cmd.ExecuteNonQuery(result =>
        {
            // On failure the busy flag is reset before rethrowing, so the row can be retried;
            // RowState and IsDirty stay as they were.
            try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
            // Deleted makes later SaveAsync calls skip sending anything.
            this.RowState = SyvoRio.Models.Data.RowState.Deleted;
            this.IsProcessing = false;
            this.IsDirty = false;
            if (callback != null)
                callback();
        });
    }
    [Display(AutoGenerateField = false)]
    public DateTime?  Debut
    {
        get{ return this._current.Debut; }
        set
        {
            if (this._current.Debut == value) return;
                DateTime?  oldValue = this._current.Debut;

            this._current.Debut = value;
            this.IsDirty = true;
            this.ClearErrors("Debut");
            this.OnNotify("Debut");
        }
    }
    /// <summary>
    /// Keeps the edited values and the dirty flag; only the snapshot is dropped, so the next
    /// BeginEdit takes a fresh one.
    /// </summary>
    public void EndEdit()
    {
        this._backup = null;
    }
    [Display(AutoGenerateField = false)]
    public DateTime?  Fin
    {
        get{ return this._current.Fin; }
        set
        {
            if (this._current.Fin == value) return;
                DateTime?  oldValue = this._current.Fin;

            this._current.Fin = value;
            this.IsDirty = true;
            this.ClearErrors("Fin");
            this.OnNotify("Fin");
        }
    }
    /// <summary>
    /// Empty hook called from BeginEdit after the snapshot is taken.
    /// </summary>
    protected override void OnBeginEdit()
    {
    }
    [Display(AutoGenerateField = false)]
    public string  Id
    {
        get{ return this._current.Id; }
        set
        {
            // Treats null and "" as the same value, so changing null to "" or back returns without
            // marking the row dirty.
            if((this._current.Id?? "") == (value?? "")) return;
            if((this._current.Id == "" ? null : this._current.Id) == (value == "" ? null : value)) return;
                string  oldValue = this._current.Id;

            this._current.Id = value;
            this.IsDirty = true;
            this.ClearErrors("Id");
            // Id is mandatory and limited to 255 characters; these are the same checks Validate
            // runs for this field.
            if (string.IsNullOrWhiteSpace(this.Id))
                AddError("Id", ErrorResources.MandatoryField);
            if (this.Id != null && this.Id.Length > Math.Min(int.MaxValue, 255))
                AddError("Id", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 255)));
            this.OnNotify("Id");
        }
    }
    [Display(AutoGenerateField = false)]
    public string  ImportKey
    {
        get{ return this._current.ImportKey; }
        set
        {
            if((this._current.ImportKey?? "") == (value?? "")) return;
            if((this._current.ImportKey == "" ? null : this._current.ImportKey) == (value == "" ? null : value)) return;
                string  oldValue = this._current.ImportKey;

            this._current.ImportKey = value;
            this.IsDirty = true;
            this.ClearErrors("ImportKey");
            // ImportKey is optional, with only the 255-character limit.
            if (this.ImportKey != null && this.ImportKey.Length > Math.Min(int.MaxValue, 255))
                AddError("ImportKey", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 255)));
            this.OnNotify("ImportKey");
        }
    }
    /// <summary>
    /// Raises RowChanged with this row when any handler is attached.
    /// </summary>
    private void OnRowChanged()
    {
        if (this.RowChanged != null)
            this.RowChanged(this);
    }
    [Display(AutoGenerateField = false)]
    public DateTime?  Ladate
    {
        get{ return this._current.Ladate; }
        set
        {
            if (this._current.Ladate == value) return;
                DateTime?  oldValue = this._current.Ladate;

            this._current.Ladate = value;
            this.IsDirty = true;
            // Runs before this field's errors are cleared and announced; in annual mode it sets
            // LadateFin through its setter, which marks and notifies that field too.
            OnLadateChanged(oldValue, value);
            this.ClearErrors("Ladate");
            this.OnNotify("Ladate");
        }
    }
    [Display(AutoGenerateField = false)]
    public DateTime?  LadateFin
    {
        get{ return this._current.LadateFin; }
        set
        {
            if (this._current.LadateFin == value) return;
                DateTime?  oldValue = this._current.LadateFin;

            this._current.LadateFin = value;
            this.IsDirty = true;
            this.ClearErrors("LadateFin");
            this.OnNotify("LadateFin");
        }
    }
    [Display(AutoGenerateField = false)]
    public string  Note
    {
        get{ return this._current.Note; }
        set
        {
            if((this._current.Note?? "") == (value?? "")) return;
            if((this._current.Note == "" ? null : this._current.Note) == (value == "" ? null : value)) return;
                string  oldValue = this._current.Note;

            this._current.Note = value;
            this.IsDirty = true;
            // A change to Note also notifies NoteVisibility.
            OnNoteChanged(oldValue, value);
            this.ClearErrors("Note");
            if (this.Note != null && this.Note.Length > Math.Min(int.MaxValue, 1000))
                AddError("Note", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 1000)));
            this.OnNotify("Note");
        }
    }
    private void OnNoteChanged(string  oldValue, string  newValue)
    {
        this.OnNotify("NoteVisibility");
    }
    [Display(AutoGenerateField = false)]
    public string  Note2
    {
        get{ return this._current.Note2; }
        set
        {
            if((this._current.Note2?? "") == (value?? "")) return;
            if((this._current.Note2 == "" ? null : this._current.Note2) == (value == "" ? null : value)) return;
                string  oldValue = this._current.Note2;

            this._current.Note2 = value;
            this.IsDirty = true;
            this.ClearErrors("Note2");
            if (this.Note2 != null && this.Note2.Length > Math.Min(int.MaxValue, uint.MaxValue))
                AddError("Note2", string.Format(ErrorResources.ContentToLong, uint.MaxValue));
            this.OnNotify("Note2");
        }
    }
    [Display(AutoGenerateField = false)]
    public string  PersonneId
    {
        get{ return this._current.PersonneId; }
        set
        {
            if((this._current.PersonneId?? "") == (value?? "")) return;
            if((this._current.PersonneId == "" ? null : this._current.PersonneId) == (value == "" ? null : value)) return;
                string  oldValue = this._current.PersonneId;

            this._current.PersonneId = value;
            this.IsDirty = true;
            this.ClearErrors("PersonneId");
            // PersonneId is mandatory and limited to 100 characters.
            if (string.IsNullOrWhiteSpace(this.PersonneId))
                AddError("PersonneId", ErrorResources.MandatoryField);
            if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 100))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 100)));
            this.OnNotify("PersonneId");
        }
    }
    [Display(AutoGenerateField = false)]
    public string  RsgId
    {
        get{ return this._current.RsgId; }
        set
        {
            if((this._current.RsgId?? "") == (value?? "")) return;
            if((this._current.RsgId == "" ? null : this._current.RsgId) == (value == "" ? null : value)) return;
                string  oldValue = this._current.RsgId;

            this._current.RsgId = value;
            this.IsDirty = true;
            this.ClearErrors("RsgId");
            // RsgId is mandatory and limited to 100 characters.
            if (string.IsNullOrWhiteSpace(this.RsgId))
                AddError("RsgId", ErrorResources.MandatoryField);
            if (this.RsgId != null && this.RsgId.Length > Math.Min(int.MaxValue, 100))
                AddError("RsgId", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 100)));
            this.OnNotify("RsgId");
        }
    }
    [Display(AutoGenerateField = false)]
    public int?  Statut
    {
        get{ return this._current.Statut; }
        set
        {
            if (this._current.Statut == value) return;
                int?  oldValue = this._current.Statut;

            this._current.Statut = value;
            this.IsDirty = true;
            this.ClearErrors("Statut");
            this.OnNotify("Statut");
        }
    }
    [Display(AutoGenerateField = false)]
    public int?  Type
    {
        get{ return this._current.Type; }
        set
        {
            if (this._current.Type == value) return;
                int?  oldValue = this._current.Type;

            this._current.Type = value;
            this.IsDirty = true;
            this.ClearErrors("Type");
            this.OnNotify("Type");
        }
    }
    /// <summary>
    /// Reapplies the same string checks the setters use, after the base validation; the date and
    /// integer columns have no rules here.
    /// </summary>
    public override void Validate()
    {
        base.Validate();
        if (string.IsNullOrWhiteSpace(this.Id))
            AddError("Id", ErrorResources.MandatoryField);
        if (this.Id != null && this.Id.Length > Math.Min(int.MaxValue, 255))
            AddError("Id", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 255)));
        if (this.ImportKey != null && this.ImportKey.Length > Math.Min(int.MaxValue, 255))
            AddError("ImportKey", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 255)));
        if (this.Note != null && this.Note.Length > Math.Min(int.MaxValue, 1000))
            AddError("Note", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 1000)));
        if (this.Note2 != null && this.Note2.Length > Math.Min(int.MaxValue, uint.MaxValue))
            AddError("Note2", string.Format(ErrorResources.ContentToLong, uint.MaxValue));
        if (string.IsNullOrWhiteSpace(this.PersonneId))
            AddError("PersonneId", ErrorResources.MandatoryField);
        if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 100))
            AddError("PersonneId", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 100)));
        if (string.IsNullOrWhiteSpace(this.RsgId))
            AddError("RsgId", ErrorResources.MandatoryField);
        if (this.RsgId != null && this.RsgId.Length > Math.Min(int.MaxValue, 100))
            AddError("RsgId", string.Format(ErrorResources.ContentToLong, Math.Min(int.MaxValue, 100)));
    }
    /// <summary>
    /// The employee filter is built only when some but not all items are checked. With three items
    /// and two checked it becomes "t.personne_id in (a,b)". When every item is checked, or none is,
    /// no employee condition is added.
    /// </summary>
    public static void LoadAsync(int  bc, int  year, List<SimpleItem> employelist, Action<List<VisitemfRow>> callback)
    {
        string IdEmploye = "";
        if (employelist.Count != employelist.Where(c => c.IsChecked).Count())
            foreach (SimpleItem item in employelist.Where(a => a.IsChecked))
            {
                if (IdEmploye != "") IdEmploye += ",";
                IdEmploye += item.Ids.ToSql();
            }
        DateTime debut;
        DateTime fin;
        // With MMVisite equal to 1 the window is the calendar year. With any other month M it runs
        // from the first of month M in the given year to the day before the first of month M in
        // the following year. For M = 9 and year Y that is 1 September Y to 31 August Y+1.
        if (Session.SessionManager.BcRow.MMVisite == 1)
        {
            debut = new DateTime(Convert.ToInt32(year), 1, 1);
            fin = new DateTime(Convert.ToInt32(year), 12, 31);
        }
        else
        {
            debut = new DateTime(Convert.ToInt32(year), Session.SessionManager.BcRow.MMVisite, 1);
            fin = new DateTime(Convert.ToInt32(year) + 1, Session.SessionManager.BcRow.MMVisite,1);
            fin = fin.AddDays(-1);
        }
           // Appends five columns in the order LoadCalc reads them: mf.nom, the employee name (nom
           // then prenom here), d.type, rsg.secteur and d.description. The CASE yields an empty
           // name for one fixed person id. The "between" test includes both ends of the window,
           // and the left join keeps visits whose type has no match.
           var rowLoader = new RowLoader<VisitemfRow>
        {
            Sql = ", mf.nom, case p.id when '-1' THEN '' ELSE concat(p.nom, ' ', p.prenom) END, d.type, rsg.secteur, d.description FROM " + VisitemfRow.TableName + " inner join milieu_familial mf on mf.id = t.rsg_id and mf.statut = 208 inner join personne p on p.id = t.personne_id left outer join domainevaleur d on d.id = t.type inner join personne rsg on rsg.mf_id = mf.id and rsg.personne_type_id = 2 and rsg.statut = 208 WHERE " + ((IdEmploye != "") ? "t.personne_id in (" + IdEmploye + ") and " : "") + " mf.bc_id = " + bc.ToSql() + " and ladate between " + debut.ToSql() + " and " + fin.ToSql(),
            Selector = LoadCalc
        };

        LoadAsync(callback, rowLoader);
    }
    /// <summary>
    /// Same window and employee filter as the yearly loader, narrowed to one rsg_id. It uses
    /// LoadCalcAnnuel, so the rows come back with ModeAnnuel set and later Ladate edits move
    /// LadateFin.
    /// </summary>
    public static void LoadModeAnnuelRSGAsync(int bc, int year, List<SimpleItem> employelist, string personneid, System.Action<System.Collections.Generic.List<VisitemfRow>> callback)
    {
        string IdEmploye = "";
        if (employelist.Count != employelist.Where(c => c.IsChecked).Count())
            foreach (SimpleItem item in employelist.Where(a => a.IsChecked))
            {
                if (IdEmploye != "") IdEmploye += ",";
                IdEmploye += item.Ids.ToSql();
            }
        DateTime debut;
        DateTime fin;
        if (Session.SessionManager.BcRow.MMVisite == 1)
        {
            debut = new DateTime(Convert.ToInt32(year), 1, 1);
            fin = new DateTime(Convert.ToInt32(year), 12, 31);
        }
        else
        {
            debut = new DateTime(Convert.ToInt32(year), Session.SessionManager.BcRow.MMVisite, 1);
            fin = new DateTime(Convert.ToInt32(year) + 1, Session.SessionManager.BcRow.MMVisite, 1);
            fin = fin.AddDays(-1);
        }
        var rowLoader = new RowLoader<VisitemfRow>
        {
            Sql = ", mf.nom, case p.id when '-1' THEN '' ELSE concat(p.prenom, ' ', p.nom) END, d.type, rsg.secteur, d.description FROM " + VisitemfRow.TableName + " inner join milieu_familial mf on mf.id = t.rsg_id and mf.statut = 208 inner join personne p on p.id = t.personne_id left outer join domainevaleur d on d.id = t.type inner join personne rsg on rsg.mf_id = mf.id and rsg.personne_type_id = 2 and rsg.statut = 208 WHERE t.rsg_id = " + personneid.ToSql() + " and " + ((IdEmploye != "") ? "t.personne_id in (" + IdEmploye + ") and " : "") + " mf.bc_id = " + bc.ToSql() + " and ladate between " + debut.ToSql() + " and " + fin.ToSql(),
            Selector = LoadCalcAnnuel
        };

        LoadAsync(callback, rowLoader);
    }
    /// <summary>
    /// Same query as the yearly loader except for the prenom-then-nom name order and the annual
    /// selector.
    /// </summary>
    public static void LoadModeAnnuelAsync(int bc, int year, List<SimpleItem> employelist, System.Action<System.Collections.Generic.List<VisitemfRow>> callback)
    {
        string IdEmploye = "";
        if (employelist.Count != employelist.Where(c => c.IsChecked).Count())
            foreach (SimpleItem item in employelist.Where(a => a.IsChecked))
            {
                if (IdEmploye != "") IdEmploye += ",";
                IdEmploye += item.Ids.ToSql();
            }
        DateTime debut;
        DateTime fin;
        if (Session.SessionManager.BcRow.MMVisite == 1)
        {
            debut = new DateTime(Convert.ToInt32(year), 1, 1);
            fin = new DateTime(Convert.ToInt32(year), 12, 31);
        }
        else
        {
            debut = new DateTime(Convert.ToInt32(year), Session.SessionManager.BcRow.MMVisite, 1);
            fin = new DateTime(Convert.ToInt32(year) + 1, Session.SessionManager.BcRow.MMVisite, 1);
            fin = fin.AddDays(-1);
        }
        var rowLoader = new RowLoader<VisitemfRow>
        {
            Sql = ", mf.nom, case p.id when '-1' THEN '' ELSE concat(p.prenom, ' ', p.nom) END, d.type, rsg.secteur, d.description FROM " + VisitemfRow.TableName + " inner join milieu_familial mf on mf.id = t.rsg_id and mf.statut = 208 inner join personne p on p.id = t.personne_id left outer join domainevaleur d on d.id = t.type inner join personne rsg on rsg.mf_id = mf.id and rsg.personne_type_id = 2 and rsg.statut = 208 WHERE " + ((IdEmploye != "") ? "t.personne_id in (" + IdEmploye + ") and " : "") + " mf.bc_id = " + bc.ToSql() + " and ladate between " + debut.ToSql() + " and " + fin.ToSql(),
            Selector = LoadCalcAnnuel
        };

        LoadAsync(callback, rowLoader);
    }

    /// <summary>
    /// Selects visits linked to one suivi_date_id through visitemf_suivi_date, with no bc or date
    /// restriction.
    /// </summary>
    public static void LoadAsync(string suivi_date_id, Action<List<VisitemfRow>> callback)
    {
        var rowLoader = new RowLoader<VisitemfRow>
        {
            Sql = ", mf.nom, case p.id when '-1' THEN '' ELSE concat(p.prenom, ' ', p.nom) END, d.type, rsg.secteur, d.description FROM " + VisitemfRow.TableName + " inner join milieu_familial mf on mf.id = t.rsg_id and mf.statut = 208 inner join personne p on p.id = t.personne_id left outer join domainevaleur d on d.id = t.type inner join personne rsg on rsg.mf_id = mf.id and rsg.personne_type_id = 2 and rsg.statut = 208 inner join visitemf_suivi_date vsd ON t.id = vsd.visitemf_id WHERE vsd.suivi_date_id = " + suivi_date_id.ToSql(),
            Selector = LoadCalc
        };

        LoadAsync(callback, rowLoader);
    }

    /// <summary>
    /// Selects every visit of one rsg_id within the bc, with no date window.
    /// </summary>
    public static void LoadAsync(int bc, string personne_id, Action<List<VisitemfRow>> callback)
    {
        var rowLoader = new RowLoader<VisitemfRow>
        {
            Sql = ", mf.nom, case p.id when '-1' THEN '' ELSE concat(p.nom, ' ', p.prenom) END, d.type, rsg.secteur, d.description FROM " + VisitemfRow.TableName + " inner join milieu_familial mf on mf.id = t.rsg_id and mf.statut = 208 inner join personne p on p.id = t.personne_id left outer join domainevaleur d on d.id = t.type inner join personne rsg on rsg.mf_id = mf.id and rsg.personne_type_id = 2 and rsg.statut = 208 WHERE rsg_id = " + personne_id.ToSql() + " AND mf.bc_id = " + bc.ToSql(),
            Selector = LoadCalc
        };

        LoadAsync(callback, rowLoader);
    }
	#region Props Calc

        #region Joined Columns
    /// <summary>
    /// The joined and calculated properties only notify; they never mark the row dirty, have no
    /// validation and are not written by SaveAsync.
    /// </summary>
    public int?  TypeVisite
    {
        get{ return this._current.TypeVisite; }
        set
        {
            if (this._current.TypeVisite == value) return;
                int?  oldValue = this._current.TypeVisite;

            this._current.TypeVisite = value;
            this.OnNotify("TypeVisite");
        }
    }
    public string  NomMF
    {
        get{ return this._current.NomMF; }
        set
        {
            if (this._current.NomMF == value) return;
                string  oldValue = this._current.NomMF;

            this._current.NomMF = value;
            this.OnNotify("NomMF");
        }
    }
    public string  NomEmploye
    {
        get{ return this._current.NomEmploye; }
        set
        {
            if (this._current.NomEmploye == value) return;
                string  oldValue = this._current.NomEmploye;

            this._current.NomEmploye = value;
            this.OnNotify("NomEmploye");
        }
    }
    public string  Secteur
    {
        get{ return this._current.Secteur; }
        set
        {
            if (this._current.Secteur == value) return;
                string  oldValue = this._current.Secteur;

            this._current.Secteur = value;
            this.OnNotify("Secteur");
        }
    }
    public string  TypeVisiteDesc
    {
        get{ return this._current.TypeVisiteDesc; }
        set
        {
            if (this._current.TypeVisiteDesc == value) return;
                string  oldValue = this._current.TypeVisiteDesc;

            this._current.TypeVisiteDesc = value;
            this.OnNotify("TypeVisiteDesc");
        }
    }
        #endregion

        #region Calculated Columns
    /// <summary>
    /// When true, setting Ladate also sets LadateFin through OnLadateChanged.
    /// </summary>
    public bool  ModeAnnuel
    {
        get{ return this._current.ModeAnnuel; }
        set
        {
            if (this._current.ModeAnnuel == value) return;
                Boolean  oldValue = this._current.ModeAnnuel;

            this._current.ModeAnnuel = value;
            this.OnNotify("ModeAnnuel");
        }
    }
    /// <summary>
    /// Maps ordinals 13 to 17 to NomMF, NomEmploye, TypeVisite, Secteur and TypeVisiteDesc. The
    /// second argument of each read is "" for the strings and 1 for TypeVisite.
    /// </summary>
    private static void LoadCalc(WebReader w, VisitemfRow r)
    {
        r.NomMF = w.GetString(FieldCount, "");
        r.NomEmploye = w.GetString(FieldCount + 1, "");
        r.TypeVisite = (int?)w.GetInt32(FieldCount + 2, 1);
        r.Secteur = w.GetString(FieldCount + 3, "");
        r.TypeVisiteDesc = w.GetString(FieldCount + 4, "");
        // Setting ModeAnnuel here has no effect on loaded dates, because Ladate was written
        // straight into the struct and OnLadateChanged never ran.
        r.ModeAnnuel = false;
    }
    private static void LoadCalcAnnuel(WebReader w, VisitemfRow r)
    {
        r.NomMF = w.GetString(FieldCount, "");
        r.NomEmploye = w.GetString(FieldCount + 1, "");
        r.ModeAnnuel = true;
        r.TypeVisite = (int?)w.GetInt32(FieldCount + 2, 1);
        r.Secteur = w.GetString(FieldCount + 3, "");
        r.TypeVisiteDesc = w.GetString(FieldCount + 4, "");
        // Raises the same Start notification that OnLadateChanged sends.
        r.OnNotify("Start");
    }
        #endregion
    #endregion
	#region Props Complementary

        #region VCI no paginate
        #endregion
        #region Other Properties
    public string  DescriptionLongue
    {
        get
        {
            // Builds the short date in the current culture, two spaces, TypeVisiteDesc, a space
            // and Note; it is empty when Ladate is null.
            if (this.Ladate != null) return this.Ladate.Value.ToShortDateString() + "  " + this._current.TypeVisiteDesc + " " + this.Note; else return "";
        }
    }
    public int Day
    {
        get
        {
            // Requires Ladate to have a value; reading Value of an empty nullable throws
            // InvalidOperationException.
            return this.Ladate.Value.Day;
        }
    }
    public string Categorie
    {
        get
        {
            // Gives "" when Type is null, since a null nullable formats as an empty string.
            return this._current.Type.ToString();
        }
        set
        {
            // Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
            // text. Unlike the Type setter, this notifies only Categorie and does not touch
            // errors.
            int? oldValue = Convert.ToInt32(value);
            if (this._current.Type == oldValue) return;
            this._current.Type = oldValue;
            this.IsDirty = true;
            this.OnNotify("Categorie");
        }
    }
    public Boolean StatutBool
    {
        get
        {
            // Only an exact 0 reads as false; null and any other number read as true.
            if (Statut == 0) return false; else return true;
        }
        set
        {
            // Writes through Statut, so the row is marked dirty and Statut is notified as well.
            if (value == false) Statut = 0; else Statut = 1;
        }
    }
    #endregion
	#endregion
    private void OnLadateChanged(DateTime?  oldValue, DateTime?  newValue)
    {
        // Outside annual mode a Ladate change leaves LadateFin alone.
        if (!this.ModeAnnuel) return;
        if(newValue.HasValue)
        {
            // The end is always the day after: a Ladate of day D gives a LadateFin of D plus one
            // day at the same time of day.
            this.LadateFin = newValue.Value.AddDays(1);
        }
        else this.LadateFin = null;
        // Start, End and Day are notified after LadateFin is updated.
        this.OnNotify("Start");
        this.OnNotify("End");
        this.OnNotify("Day");
    }
    public void SaveAsync(System.Action callback)
    {
        // A save already in flight makes this return without invoking the callback.
        if (this.IsProcessing) return;
        var shouldSave = this.IsDirty;
        // A clean row or a deleted row invokes the callback right away without sending anything.
        if (!shouldSave)
        {
            if (callback != null)
                callback();
            return;
        }
        if (this.RowState == SyvoRio.Models.Data.RowState.Deleted)
        {
            if (callback != null)
                callback();
            return;
        }
        this.IsProcessing = true;
        var sb = new WebCommand();
        // Detached rows are inserted with all thirteen columns. Any other state updates every
        // column, matched on _original.Id, so a changed Id is also written.
        if (this.RowState == SyvoRio.Models.Data.RowState.Detached)
            sb.CommandText = "INSERT INTO " + VisitemfRow.RealTableName + " (`bc_id`,`debut`,`fin`,`id`,`import_key`,`ladate`,`ladate_fin`,`note`,`note2`,`personne_id`,`rsg_id`,`statut`,`type`) VALUES (" +this._current.BcId.ToSql() + "," +this._current.Debut.ToSql() + "," +this._current.Fin.ToSql() + "," +this._current.Id.ToSql() + "," +this._current.ImportKey.ToSql() + "," +this._current.Ladate.ToSql() + "," +this._current.LadateFin.ToSql() + "," +this._current.Note.ToSql() + "," +this._current.Note2.ToSql() + "," +this._current.PersonneId.ToSql() + "," +this._current.RsgId.ToSql() + "," +this._current.Statut.ToSql() + "," +this._current.Type.ToSql() + ")";
        else
            sb.CommandText = "UPDATE " + VisitemfRow.RealTableName + " SET `bc_id`=" +this._current.BcId.ToSql() + ",`debut`=" +this._current.Debut.ToSql() + ",`fin`=" +this._current.Fin.ToSql() + ",`id`=" +this._current.Id.ToSql() + ",`import_key`=" +this._current.ImportKey.ToSql() + ",`ladate`=" +this._current.Ladate.ToSql() + ",`ladate_fin`=" +this._current.LadateFin.ToSql() + ",`note`=" +this._current.Note.ToSql() + ",`note2`=" +this._current.Note2.ToSql() + ",`personne_id`=" +this._current.PersonneId.ToSql() + ",`rsg_id`=" +this._current.RsgId.ToSql() + ",`statut`=" +this._current.Statut.ToSql() + ",`type`=" +this._current.Type.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
        // Snapshot of the values being sent; it becomes _original only once the command succeeds.
        var saved = _current;
        sb.ExecuteNonQuery(result =>
        {
            // On failure the busy flag is reset and the error rethrown; the row stays dirty and
            // keeps its state for a retry.
            try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
            _original = saved;
            // After a first INSERT the row counts as stored, so the next save issues UPDATE.
            this.RowState = SyvoRio.Models.Data.RowState.Inserted;
            this.IsProcessing = false;
            this.IsDirty = false;
            if (callback != null)
                callback();
        });
    }

	}
}
