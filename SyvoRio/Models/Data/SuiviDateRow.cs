/*
 * Represents one row of the suivi_date table as an editable object that raises change
 * notifications. Every persisted column lives in a private value-type record, _current. Its
 * setters update that record, flag the row dirty, refresh length errors and notify. _original
 * keeps the values last loaded or saved, and _backup holds a copy for IEditableObject cancel.
 * LoadAsync runs a SELECT whose first 34 columns fill the record by position, then lets a
 * RowLoader selector read any extra joined columns into non-persisted properties; the static Load*
 * helpers differ only in the SQL and selector they pass. SaveAsync inserts or updates from
 * _current, DeleteAsync removes by id and unique, and computed properties such as DatePrevue,
 * DateRappel and Delay derive due dates and status codes from the loaded values.
 */
#region Header
using System;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Collections.Generic;

using SyvoRio;
using SyvoRio.Models.Data;
using SyvoRio.Helpers;
using System.Linq;
#endregion
namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Implements IEditableObject. BeginEdit snapshots the record, CancelEdit restores the snapshot
    /// and EndEdit keeps the edits, so a binding that calls these can roll back an aborted edit.
    /// </summary>
    public class SuiviDateRow : Row, System.ComponentModel.IEditableObject
    {
        #region Constants
        /// <summary>
        /// Number of base columns in SelectClause that LoadAsync reads at indexes 0 to 33. Any
        /// extra column a RowLoader appends starts at this index, which is why every selector reads
        /// from index 34 on.
        /// </summary>
        public const int FieldCount = 34;
		/// <summary>
		/// Column order here fixes the positions LoadAsync reads: bc_email_id is index 0, id is 9,
		/// unique is 29 and Watchguard is 33. Adding, removing or reordering a column means
		/// changing the reader indexes in LoadAsync, FieldCount and every selector index past 33.
		/// The t. prefix relies on the alias in TableName.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_email_id,t.bc_id,t.date,t.date_d,t.date_reelle,t.date_reelle_calc,t.date_reelle_d,t.date_statut,t.document_id,t.id,t.installation_id,t.job,t.mf_id,t.modifie_le,t.note,t.note2,t.note3,t.note4,t.note5,t.no_article,t.parent_id,t.personne_id,t.rappel_count,t.rappel_counter,t.rsg_email_id,t.suivi_id,t.suivi_type_calc,t.traiter,t.type1,t.unique,t.usager_id,t.value,t.visibilite,t.Watchguard";
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; a non-null value means an edit is in
        /// progress. Because the record is a struct, boxing copies it, so later setter calls leave
        /// the backup unchanged.
        /// </summary>
        object _backup;
        /// <summary>
        /// Dirty flag as it stood at BeginEdit, put back by CancelEdit.
        /// </summary>
        bool _backupIsDirty;
        /// <summary>
        /// Live values behind every property; replaced as a whole on load and on cancel.
        /// </summary>
        SuiviDateRecord _current;
        /// <summary>
        /// Values as last loaded or saved. The update in SaveAsync finds the stored row by this
        /// record's Id and Unique, so an edited Id still updates the right row.
        /// </summary>
        SuiviDateRecord _original;
        /// <summary>
        /// FROM target carrying the alias t that SelectClause and the loader SQL fragments refer
        /// to.
        /// </summary>
        public static string TableName = "suivi_date t";
        /// <summary>
        /// Bare table name for INSERT, UPDATE and DELETE, where no alias is used.
        /// </summary>
        public static string RealTableName = "suivi_date";
        /// <summary>
        /// Invoked by the DateSaisi and DateDate setters only when the stored Date string really
        /// changes; DateReelleChanged plays the same role for DateReelleSaisi and DateReelleDate.
        /// Assigning Date directly raises neither.
        /// </summary>
        public Action DateChanged;
        public Action DateReelleChanged;
        #endregion

        /// <summary>
        /// Runs Validate on an empty record, so a new row starts with a mandatory-field error on Id
        /// until an Id is assigned.
        /// </summary>
        public SuiviDateRow()
        {
            Validate();
        }

        #region Overrides
        /// <summary>
        /// Rechecks every length limit and the mandatory Id against _current after the base checks.
        /// The limits are the same ones each string setter applies on assignment; CancelEdit and
        /// LoadAsync call this because swapping the whole record bypasses the setters.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            {
				// Math.Min(int.MaxValue, 12) evaluates to 12, so a Date of 13 or more characters
				// gets an error; null passes because the column is optional.
				if (Date != null && Date.Length > Math.Min(int.MaxValue, 12)) AddError("Date", string.Format(ErrorResources.ContentToLong, 12));
            }
            {
				if (DateReelle != null && DateReelle.Length > Math.Min(int.MaxValue, 12)) AddError("DateReelle", string.Format(ErrorResources.ContentToLong, 12));
            }
            {
				if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255)) AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
            }
            {
				// A null, empty or blank Id is an error; an overlong Id can carry this error and
				// the length error together.
				if (string.IsNullOrWhiteSpace(Id)) AddError("Id", ErrorResources.MandatoryField);
				if (Id != null && Id.Length > Math.Min(int.MaxValue, 255)) AddError("Id", string.Format(ErrorResources.ContentToLong, 255));

            }
            {
				if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 100)) AddError("MfId", string.Format(ErrorResources.ContentToLong, 100));
            }
            {
				if (Note != null && Note.Length > Math.Min(int.MaxValue, 2000)) AddError("Note", string.Format(ErrorResources.ContentToLong, 2000));
            }
            {
				if (Note2 != null && Note2.Length > Math.Min(int.MaxValue, 2000)) AddError("Note2", string.Format(ErrorResources.ContentToLong, 2000));
            }
            {
				if (Note3 != null && Note3.Length > Math.Min(int.MaxValue, 2000)) AddError("Note3", string.Format(ErrorResources.ContentToLong, 2000));
            }
            {
				if (Note4 != null && Note4.Length > Math.Min(int.MaxValue, 2000)) AddError("Note4", string.Format(ErrorResources.ContentToLong, 2000));
            }
            {
				if (Note5 != null && Note5.Length > Math.Min(int.MaxValue, 2000)) AddError("Note5", string.Format(ErrorResources.ContentToLong, 2000));
            }
            {
				if (NoArticle != null && NoArticle.Length > Math.Min(int.MaxValue, 50)) AddError("NoArticle", string.Format(ErrorResources.ContentToLong, 50));
            }
            {
				if (ParentId != null && ParentId.Length > Math.Min(int.MaxValue, 255)) AddError("ParentId", string.Format(ErrorResources.ContentToLong, 255));
            }
            {
				if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 100)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
            }
            {
				if (SuiviId != null && SuiviId.Length > Math.Min(int.MaxValue, 255)) AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
            }
            {
				if (UsagerId != null && UsagerId.Length > Math.Min(int.MaxValue, 100)) AddError("UsagerId", string.Format(ErrorResources.ContentToLong, 100));
            }
            {
				if (Watchguard != null && Watchguard.Length > Math.Min(int.MaxValue, 255)) AddError("Watchguard", string.Format(ErrorResources.ContentToLong, 255));
            }
		}
        #endregion

        #region Properties
        /// <summary>
        /// Every persisted column's setter follows one pattern. It returns early when the value is
        /// unchanged, stores into _current, sets IsDirty, clears the field's old errors, rechecks
        /// its limit if it has one, then notifies. Clearing before the check matters, otherwise a
        /// corrected value would keep its earlier error.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? BcEmailId
        {
            get { return _current.BcEmailId; }
            set
            {
                if (_current.BcEmailId == value) return;
                _current.BcEmailId = value;
                IsDirty = true;
                ClearErrors("BcEmailId");
                OnNotify("BcEmailId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? BcId
        {
            get { return _current.BcId; }
            set
            {
                if (_current.BcId == value) return;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Date
        {
            get { return _current.Date; }
            set
            {
                // Null and empty are treated as equal, so replacing null with an empty string
                // neither dirties the row nor notifies.
                if ((_current.Date ?? "") == (value ?? "")) return;
                _current.Date = value;
                IsDirty = true;
                ClearErrors("Date");
                if (Date != null && Date.Length > Math.Min(int.MaxValue, 12)) AddError("Date", string.Format(ErrorResources.ContentToLong, 12));
                OnNotify("Date");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? DateD
        {
            get { return _current.DateD; }
            set
            {
                if (_current.DateD == value) return;
                _current.DateD = value;
                IsDirty = true;
                ClearErrors("DateD");
                OnNotify("DateD");
            }
        }
        [Display(AutoGenerateField = false)]
        public string DateReelle
        {
            get { return _current.DateReelle; }
            set
            {
                if ((_current.DateReelle ?? "") == (value ?? "")) return;
                _current.DateReelle = value;
                IsDirty = true;
                ClearErrors("DateReelle");
                if (DateReelle != null && DateReelle.Length > Math.Min(int.MaxValue, 12)) AddError("DateReelle", string.Format(ErrorResources.ContentToLong, 12));
                OnNotify("DateReelle");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? DateReelleCalc
        {
            get { return _current.DateReelleCalc; }
            set
            {
                if (_current.DateReelleCalc == value) return;
                _current.DateReelleCalc = value;
                IsDirty = true;
                ClearErrors("DateReelleCalc");
                OnNotify("DateReelleCalc");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? DateReelleD
        {
            get { return _current.DateReelleD; }
            set
            {
                if (_current.DateReelleD == value) return;
                _current.DateReelleD = value;
                IsDirty = true;
                ClearErrors("DateReelleD");
                OnNotify("DateReelleD");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? DateStatut
        {
            get { return _current.DateStatut; }
            set
            {
                if (_current.DateStatut == value) return;
                _current.DateStatut = value;
                IsDirty = true;
                ClearErrors("DateStatut");
                OnNotify("DateStatut");
            }
        }
        [Display(AutoGenerateField = false)]
        public string DocumentId
        {
            get { return _current.DocumentId; }
            set
            {
                if ((_current.DocumentId ?? "") == (value ?? "")) return;
                _current.DocumentId = value;
                IsDirty = true;
                ClearErrors("DocumentId");
                if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255)) AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("DocumentId");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Id
        {
            get { return _current.Id; }
            set
            {
                if ((_current.Id ?? "") == (value ?? "")) return;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                // Only the Id setter adds a mandatory-field error; the other string columns accept
                // null or blank.
                if (string.IsNullOrWhiteSpace(Id)) AddError("Id", ErrorResources.MandatoryField);
                if (Id != null && Id.Length > Math.Min(int.MaxValue, 255)) AddError("Id", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Id");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? InstallationId
        {
            get { return _current.InstallationId; }
            set
            {
                if (_current.InstallationId == value) return;
                _current.InstallationId = value;
                IsDirty = true;
                ClearErrors("InstallationId");
                OnNotify("InstallationId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Job
        {
            get { return _current.Job; }
            set
            {
                if (_current.Job == value) return;
                _current.Job = value;
                IsDirty = true;
                ClearErrors("Job");
                OnNotify("Job");
            }
        }
        [Display(AutoGenerateField = false)]
        public string MfId
        {
            get { return _current.MfId; }
            set
            {
                if ((_current.MfId ?? "") == (value ?? "")) return;
                _current.MfId = value;
                IsDirty = true;
                ClearErrors("MfId");
                if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 100)) AddError("MfId", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("MfId");
            }
        }
        [Display(AutoGenerateField = false)]
        public DateTime? ModifieLe
        {
            get { return _current.ModifieLe; }
            set
            {
                if (_current.ModifieLe == value) return;
                _current.ModifieLe = value;
                IsDirty = true;
                ClearErrors("ModifieLe");
                OnNotify("ModifieLe");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Note
        {
            get { return _current.Note; }
            set
            {
                if ((_current.Note ?? "") == (value ?? "")) return;
                _current.Note = value;
                IsDirty = true;
                ClearErrors("Note");
                if (Note != null && Note.Length > Math.Min(int.MaxValue, 2000)) AddError("Note", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Note");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Note2
        {
            get { return _current.Note2; }
            set
            {
                if ((_current.Note2 ?? "") == (value ?? "")) return;
                _current.Note2 = value;
                IsDirty = true;
                ClearErrors("Note2");
                if (Note2 != null && Note2.Length > Math.Min(int.MaxValue, 2000)) AddError("Note2", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Note2");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Note3
        {
            get { return _current.Note3; }
            set
            {
                if ((_current.Note3 ?? "") == (value ?? "")) return;
                _current.Note3 = value;
                IsDirty = true;
                ClearErrors("Note3");
                if (Note3 != null && Note3.Length > Math.Min(int.MaxValue, 2000)) AddError("Note3", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Note3");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Note4
        {
            get { return _current.Note4; }
            set
            {
                if ((_current.Note4 ?? "") == (value ?? "")) return;
                _current.Note4 = value;
                IsDirty = true;
                ClearErrors("Note4");
                if (Note4 != null && Note4.Length > Math.Min(int.MaxValue, 2000)) AddError("Note4", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Note4");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Note5
        {
            get { return _current.Note5; }
            set
            {
                if ((_current.Note5 ?? "") == (value ?? "")) return;
                _current.Note5 = value;
                IsDirty = true;
                ClearErrors("Note5");
                if (Note5 != null && Note5.Length > Math.Min(int.MaxValue, 2000)) AddError("Note5", string.Format(ErrorResources.ContentToLong, 2000));
                OnNotify("Note5");
            }
        }
        [Display(AutoGenerateField = false)]
        public string NoArticle
        {
            get { return _current.NoArticle; }
            set
            {
                if ((_current.NoArticle ?? "") == (value ?? "")) return;
                _current.NoArticle = value;
                IsDirty = true;
                ClearErrors("NoArticle");
                if (NoArticle != null && NoArticle.Length > Math.Min(int.MaxValue, 50)) AddError("NoArticle", string.Format(ErrorResources.ContentToLong, 50));
                OnNotify("NoArticle");
            }
        }
        [Display(AutoGenerateField = false)]
        public string ParentId
        {
            get { return _current.ParentId; }
            set
            {
                if ((_current.ParentId ?? "") == (value ?? "")) return;
                _current.ParentId = value;
                IsDirty = true;
                ClearErrors("ParentId");
                if (ParentId != null && ParentId.Length > Math.Min(int.MaxValue, 255)) AddError("ParentId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ParentId");
            }
        }
        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 100)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("PersonneId");
            }
        }
        /// <summary>
        /// RappelCount, RappelCounter, Traiter and Unique are non-nullable ints, and LoadAsync
        /// reads them without a null check.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int RappelCount
        {
            get { return _current.RappelCount; }
            set
            {
                if (_current.RappelCount == value) return;
                _current.RappelCount = value;
                IsDirty = true;
                ClearErrors("RappelCount");
                OnNotify("RappelCount");
            }
        }
        [Display(AutoGenerateField = false)]
        public int RappelCounter
        {
            get { return _current.RappelCounter; }
            set
            {
                if (_current.RappelCounter == value) return;
                _current.RappelCounter = value;
                IsDirty = true;
                ClearErrors("RappelCounter");
                OnNotify("RappelCounter");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? RsgEmailId
        {
            get { return _current.RsgEmailId; }
            set
            {
                if (_current.RsgEmailId == value) return;
                _current.RsgEmailId = value;
                IsDirty = true;
                ClearErrors("RsgEmailId");
                OnNotify("RsgEmailId");
            }
        }
        [Display(AutoGenerateField = false)]
        public string SuiviId
        {
            get { return _current.SuiviId; }
            set
            {
                if ((_current.SuiviId ?? "") == (value ?? "")) return;
                _current.SuiviId = value;
                IsDirty = true;
                ClearErrors("SuiviId");
                if (SuiviId != null && SuiviId.Length > Math.Min(int.MaxValue, 255)) AddError("SuiviId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("SuiviId");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? SuiviTypeCalc
        {
            get { return _current.SuiviTypeCalc; }
            set
            {
                if (_current.SuiviTypeCalc == value) return;
                _current.SuiviTypeCalc = value;
                IsDirty = true;
                ClearErrors("SuiviTypeCalc");
                OnNotify("SuiviTypeCalc");
            }
        }
        [Display(AutoGenerateField = false)]
        public int Traiter
        {
            get { return _current.Traiter; }
            set
            {
                if (_current.Traiter == value) return;
                int oldValue = _current.Traiter;
                _current.Traiter = value;
                IsDirty = true;
                // Traiter feeds TraiterDesc, Delay and DelayDesc, so OnTraiterChanged notifies
                // those three before this property's own notification.
                OnTraiterChanged(oldValue, value);
                ClearErrors("Traiter");
                OnNotify("Traiter");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Type1
        {
            get { return _current.Type1; }
            set
            {
                if (_current.Type1 == value) return;
                _current.Type1 = value;
                IsDirty = true;
                ClearErrors("Type1");
                OnNotify("Type1");
            }
        }
        /// <summary>
        /// Second half of the key used by DeleteAsync and by the update in SaveAsync; after an
        /// insert SaveAsync overwrites it with the value returned by LAST_INSERT_ID.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int Unique
        {
            get { return _current.Unique; }
            set
            {
                if (_current.Unique == value) return;
                _current.Unique = value;
                IsDirty = true;
                ClearErrors("Unique");
                OnNotify("Unique");
            }
        }
        [Display(AutoGenerateField = false)]
        public string UsagerId
        {
            get { return _current.UsagerId; }
            set
            {
                if ((_current.UsagerId ?? "") == (value ?? "")) return;
                _current.UsagerId = value;
                IsDirty = true;
                ClearErrors("UsagerId");
                if (UsagerId != null && UsagerId.Length > Math.Min(int.MaxValue, 100)) AddError("UsagerId", string.Format(ErrorResources.ContentToLong, 100));
                OnNotify("UsagerId");
            }
        }
        /// <summary>
        /// Compared against 6 in Delay for Formation rows, and used by LoadSuiviDateDetail to split
        /// children with a value above zero from the rest. A null Value fails the Delay comparison.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public float? Value
        {
            get { return _current.Value; }
            set
            {
                if (_current.Value == value) return;
                _current.Value = value;
                IsDirty = true;
                ClearErrors("Value");
                OnNotify("Value");
            }
        }
        [Display(AutoGenerateField = false)]
        public int? Visibilite
        {
            get { return _current.Visibilite; }
            set
            {
                if (_current.Visibilite == value) return;
                _current.Visibilite = value;
                IsDirty = true;
                ClearErrors("Visibilite");
                OnNotify("Visibilite");
            }
        }
        [Display(AutoGenerateField = false)]
        public string Watchguard
        {
            get { return _current.Watchguard; }
            set
            {
                if ((_current.Watchguard ?? "") == (value ?? "")) return;
                _current.Watchguard = value;
                IsDirty = true;
                ClearErrors("Watchguard");
                if (Watchguard != null && Watchguard.Length > Math.Min(int.MaxValue, 255)) AddError("Watchguard", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Watchguard");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only the first call of a nested sequence takes a snapshot; later calls return until
        /// EndEdit or CancelEdit clears _backup. The snapshot boxes a copy of the struct, and
        /// OnBeginEdit runs afterward as a hook.
        /// </summary>
        public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
        }
        public void CancelEdit()
        {
			if (_backup == null) return;
			// Swaps the boxed copy back in one step. MinHeurePrec, MinHeurePrePrec and the
			// DateEcheance fields live outside the record and are not restored.
			_current = (SuiviDateRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			// The setters added or cleared errors during the edit, so errors are rebuilt from the
			// restored values.
			Validate();
            // Passes an empty property name, which under the INotifyPropertyChanged convention
            // tells bindings that every property may have changed, computed ones included.
            OnNotify("");
        }
        /// <summary>
        /// Deletes the stored row matching the current Id and Unique. A call made while
        /// IsProcessing is set returns without running the callback. On success the row becomes
        /// Deleted and clean, so a later SaveAsync only invokes its callback.
        /// </summary>
        public void DeleteAsync(Action callback)
        {
			if (IsProcessing) return;
			IsProcessing = true;
			WebCommand command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() + " AND `unique` = " + _current.Unique.ToSql() };
			command.ExecuteNonQuery(result => 
			{
				// If reading the result throws, IsProcessing is cleared before the rethrow so the
				// row is not left locked; RowState and IsDirty stay as they were.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = SyvoRio.Models.Data.RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
        }
        /// <summary>
        /// Keeps the edited values and drops the snapshot, so the next BeginEdit takes a fresh one.
        /// The dirty flag is left as it is.
        /// </summary>
        public void EndEdit()
        {
			_backup = null;
        }
        /// <summary>
        /// Hook called at the end of BeginEdit; empty here.
        /// </summary>
        protected override void OnBeginEdit() {}
        void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }
        /// <summary>
        /// Core reader behind every static loader. It builds SELECT [DISTINCT], the columns and
        /// then either the loader SQL or FROM suivi_date t. It reads each result row into a new
        /// SuiviDateRow and hands the list over through the dispatcher. A null rowLoader loads
        /// every row of the table with the 34 base columns.
        /// </summary>
        public static void LoadAsync(Action<List<SuiviDateRow>> callback, RowLoader<SuiviDateRow> rowLoader = null)
        {
			// A custom Select must still return the 34 base columns in SelectClause order, because
			// the reader below reads them by position.
			string select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// Replace acts on every occurrence of SELECT in the chosen clause; SelectClause
			// contains exactly one.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// Loader SQL is appended straight after the column list. It must therefore start
			// either with a comma and extra columns ending in FROM, or with its own FROM; the
			// fragments in this class use one form or the other.
			string sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			// Dispatcher synchronization is turned off for this command; the finished list is
			// posted to the dispatcher explicitly at the end instead.
			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result => 
			{
				List<SuiviDateRow> list = new List<SuiviDateRow>();
				using (WebReader reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						SuiviDateRow row = new SuiviDateRow();
						// Rows read from the database are marked Inserted, meaning already stored,
						// so SaveAsync issues an UPDATE for them rather than an INSERT.
						row.RowState = SyvoRio.Models.Data.RowState.Inserted;
						// Columns are read by position in SelectClause order. id (9), rappel_count
						// (22), rappel_counter (23), traiter (27) and unique (29) are read without
						// a null check; every other column maps DBNull to null.
						row._current = new SuiviDateRecord			  
							{
								BcEmailId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),BcId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),Date = reader.IsDbNull(2) ? null : reader.GetString(2),DateD = reader.IsDbNull(3) ? (DateTime?)null : reader.GetDateTime(3),DateReelle = reader.IsDbNull(4) ? null : reader.GetString(4),DateReelleCalc = reader.IsDbNull(5) ? (DateTime?)null : reader.GetDateTime(5),DateReelleD = reader.IsDbNull(6) ? (DateTime?)null : reader.GetDateTime(6),DateStatut = reader.IsDbNull(7) ? (DateTime?)null : reader.GetDateTime(7),DocumentId = reader.IsDbNull(8) ? null : reader.GetString(8),Id = reader.GetString(9),InstallationId = reader.IsDbNull(10) ? (int?)null : reader.GetInt32(10),Job = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11),MfId = reader.IsDbNull(12) ? null : reader.GetString(12),ModifieLe = reader.IsDbNull(13) ? (DateTime?)null : reader.GetDateTime(13),Note = reader.IsDbNull(14) ? null : reader.GetString(14),Note2 = reader.IsDbNull(15) ? null : reader.GetString(15),Note3 = reader.IsDbNull(16) ? null : reader.GetString(16),Note4 = reader.IsDbNull(17) ? null : reader.GetString(17),Note5 = reader.IsDbNull(18) ? null : reader.GetString(18),NoArticle = reader.IsDbNull(19) ? null : reader.GetString(19),ParentId = reader.IsDbNull(20) ? null : reader.GetString(20),PersonneId = reader.IsDbNull(21) ? null : reader.GetString(21),RappelCount = reader.GetInt32(22),RappelCounter = reader.GetInt32(23),RsgEmailId = reader.IsDbNull(24) ? (int?)null : reader.GetInt32(24),SuiviId = reader.IsDbNull(25) ? null : reader.GetString(25),SuiviTypeCalc = reader.IsDbNull(26) ? (int?)null : reader.GetInt32(26),Traiter = reader.GetInt32(27),Type1 = reader.IsDbNull(28) ? (int?)null : reader.GetInt32(28),Unique = reader.GetInt32(29),UsagerId = reader.IsDbNull(30) ? null : reader.GetString(30),Value = reader.IsDbNull(31) ? (float?)null : reader.GetFloat(31),Visibilite = reader.IsDbNull(32) ? (int?)null : reader.GetInt32(32),Watchguard = reader.IsDbNull(33) ? null : reader.GetString(33)
							};
						// The selector runs after the base record is in place and before
						// validation, the dirty reset and the _original snapshot. Anything it sets
						// therefore counts as loaded data and is not dirty, including values
						// written through persisted setters.
						if (selector != null) selector(reader, row);
						row.Validate();
						row.IsDirty = false;
						// Struct assignment copies the record, so later edits to _current leave
						// _original unchanged.
						row._original = row._current;
						list.Add(row);
					}
				}
				// When reading completes, the callback runs on the UI dispatcher, even for an
				// empty list.
				Deployment.Current.Dispatcher.BeginInvoke(() => { callback(list);});
			});
        }

		/// <summary>
		/// Persists the row. A Detached row is inserted and takes its Unique from the server; a row
		/// in any other state is updated by its original Id and Unique. Clean rows and deleted rows
		/// only invoke the callback, and a call during another operation returns without invoking
		/// it.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			if (!IsDirty)
			{
				if (callback != null) callback();
				return;
			}
			else if (RowState == SyvoRio.Models.Data.RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}
			// Set only once a statement is about to be sent, so the early returns above never
			// leave the row locked.
			IsProcessing = true;
			var command = new WebCommand();
			if (RowState == SyvoRio.Models.Data.RowState.Detached)
			{
				// Alongside the insert, an UPDATE of every column except id is attached as
				// UniqueCommandText. It targets rows with the same personne_id, mf_id, suivi_id
				// and Watchguard whose modifie_le is older than this row's.
				command.UniqueCommandText = "UPDATE " + RealTableName + " SET `bc_email_id`=" + _current.BcEmailId.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`date_d`=" + _current.DateD.ToSql() + ",`date_reelle`=" + _current.DateReelle.ToSql() + ",`date_reelle_calc`=" + _current.DateReelleCalc.ToSql() + ",`date_reelle_d`=" + _current.DateReelleD.ToSql() + ",`date_statut`=" + _current.DateStatut.ToSql() + ",`document_id`=" + _current.DocumentId.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`job`=" + _current.Job.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`modifie_le`=" + _current.ModifieLe.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`note2`=" + _current.Note2.ToSql() + ",`note3`=" + _current.Note3.ToSql() + ",`note4`=" + _current.Note4.ToSql() + ",`note5`=" + _current.Note5.ToSql() + ",`no_article`=" + _current.NoArticle.ToSql() + ",`parent_id`=" + _current.ParentId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`rappel_count`=" + _current.RappelCount.ToSql() + ",`rappel_counter`=" + _current.RappelCounter.ToSql() + ",`rsg_email_id`=" + _current.RsgEmailId.ToSql() + ",`suivi_id`=" + _current.SuiviId.ToSql() + ",`suivi_type_calc`=" + _current.SuiviTypeCalc.ToSql() + ",`traiter`=" + _current.Traiter.ToSql() + ",`type1`=" + _current.Type1.ToSql() + ",`unique`=" + _current.Unique.ToSql() + ",`usager_id`=" + _current.UsagerId.ToSql() + ",`value`=" + _current.Value.ToSql() + ",`visibilite`=" + _current.Visibilite.ToSql() + ",`Watchguard`=" + _current.Watchguard.ToSql() + " WHERE `PERSONNE_ID` = " + _current.PersonneId.ToSql() + " AND `MF_ID` = " + _current.MfId.ToSql() + " AND `SUIVI_ID` = " + _current.SuiviId.ToSql() + " AND `WATCHGUARD` = " + _current.Watchguard.ToSql() + " AND `MODIFIE_LE` < " + _current.ModifieLe.ToSql();
				// The insert lists all 34 columns, including id and the current unique. It is
				// followed by SELECT LAST_INSERT_ID() in the same text, so the scalar result is
				// the key assigned by the server.
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_email_id`,`bc_id`,`date`,`date_d`,`date_reelle`,`date_reelle_calc`,`date_reelle_d`,`date_statut`,`document_id`,`id`,`installation_id`,`job`,`mf_id`,`modifie_le`,`note`,`note2`,`note3`,`note4`,`note5`,`no_article`,`parent_id`,`personne_id`,`rappel_count`,`rappel_counter`,`rsg_email_id`,`suivi_id`,`suivi_type_calc`,`traiter`,`type1`,`unique`,`usager_id`,`value`,`visibilite`,`Watchguard`) VALUES (" + _current.BcEmailId.ToSql() + "," + _current.BcId.ToSql() + "," + _current.Date.ToSql() + "," + _current.DateD.ToSql() + "," + _current.DateReelle.ToSql() + "," + _current.DateReelleCalc.ToSql() + "," + _current.DateReelleD.ToSql() + "," + _current.DateStatut.ToSql() + "," + _current.DocumentId.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Job.ToSql() + "," + _current.MfId.ToSql() + "," + _current.ModifieLe.ToSql() + "," + _current.Note.ToSql() + "," + _current.Note2.ToSql() + "," + _current.Note3.ToSql() + "," + _current.Note4.ToSql() + "," + _current.Note5.ToSql() + "," + _current.NoArticle.ToSql() + "," + _current.ParentId.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.RappelCount.ToSql() + "," + _current.RappelCounter.ToSql() + "," + _current.RsgEmailId.ToSql() + "," + _current.SuiviId.ToSql() + "," + _current.SuiviTypeCalc.ToSql() + "," + _current.Traiter.ToSql() + "," + _current.Type1.ToSql() + "," + _current.Unique.ToSql() + "," + _current.UsagerId.ToSql() + "," + _current.Value.ToSql() + "," + _current.Visibilite.ToSql() + "," + _current.Watchguard.ToSql() + ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result => 
				{
					// Writing through the Unique property marks the row dirty and notifies, which
					// the IsDirty reset below undoes. _original is copied afterward so it holds
					// the new key.
					try { Unique = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					// A saved row counts as stored, so the next save becomes an update.
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
			else
			{
				// The SET list writes id and unique from _current while the WHERE uses _original,
				// so a changed key is written onto the row that held the old one.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_email_id`=" + _current.BcEmailId.ToSql() + ",`bc_id`=" + _current.BcId.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`date_d`=" + _current.DateD.ToSql() + ",`date_reelle`=" + _current.DateReelle.ToSql() + ",`date_reelle_calc`=" + _current.DateReelleCalc.ToSql() + ",`date_reelle_d`=" + _current.DateReelleD.ToSql() + ",`date_statut`=" + _current.DateStatut.ToSql() + ",`document_id`=" + _current.DocumentId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`job`=" + _current.Job.ToSql() + ",`mf_id`=" + _current.MfId.ToSql() + ",`modifie_le`=" + _current.ModifieLe.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`note2`=" + _current.Note2.ToSql() + ",`note3`=" + _current.Note3.ToSql() + ",`note4`=" + _current.Note4.ToSql() + ",`note5`=" + _current.Note5.ToSql() + ",`no_article`=" + _current.NoArticle.ToSql() + ",`parent_id`=" + _current.ParentId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`rappel_count`=" + _current.RappelCount.ToSql() + ",`rappel_counter`=" + _current.RappelCounter.ToSql() + ",`rsg_email_id`=" + _current.RsgEmailId.ToSql() + ",`suivi_id`=" + _current.SuiviId.ToSql() + ",`suivi_type_calc`=" + _current.SuiviTypeCalc.ToSql() + ",`traiter`=" + _current.Traiter.ToSql() + ",`type1`=" + _current.Type1.ToSql() + ",`unique`=" + _current.Unique.ToSql() + ",`usager_id`=" + _current.UsagerId.ToSql() + ",`value`=" + _current.Value.ToSql() + ",`visibilite`=" + _current.Visibilite.ToSql() + ",`Watchguard`=" + _current.Watchguard.ToSql() + " WHERE `id` = " + _original.Id.ToSql() + " AND `unique` = " + _original.Unique.ToSql();
				// Copy of the values actually sent. Edits made while the request is pending are
				// not recorded in _original, though IsDirty is still cleared on completion.
				var saved = _current;
				command.ExecuteNonQuery(result => 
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

        #endregion

        #region New data structure
		/// <summary>
		/// From here on the properties are not table columns; they are filled by loader selectors
		/// or computed. Their setters store into _current and notify, but neither set IsDirty nor
		/// validate, so changing only these leaves SaveAsync with nothing to write.
		/// </summary>
		public int AnneeRef
		{
			get { return _current.AnneeRef; }
			set
			{
				if (_current.AnneeRef == value) return;
				_current.AnneeRef = value;
				OnNotify("AnneeRef");
			}
		}
		/// <summary>
		/// Short date, title and note joined by spaces, or an empty string when DateDate has no
		/// value.
		/// </summary>
		public string DescriptionLongue
		{
			get { return (DateDate.HasValue) ? DateDate.Value.ToShortDateString() + " " + SuiviTitre + " " + Note : ""; }
		}
		public string SuiviTitre
		{
			get { return _current.SuiviTitre; }
			set
			{
				if (_current.SuiviTitre == value) return;
				_current.SuiviTitre = value;
				OnNotify("SuiviTitre");
			}
		}
		public SubType SubType
		{
			get { return _current.SubType; }
			set
			{
				if (_current.SubType == value) return;
                _current.SubType = value;
				OnNotify("SubType");
			}
		}
		public string NomMF
		{
			get { return _current.NomMF; }
			set
			{
				if (_current.NomMF == value) return;
                _current.NomMF = value;
				OnNotify("NomMF");
			}
		}
        /// <summary>
        /// DocumentVisibility and DocumentDownloadUri are computed from this value, so they are
        /// notified as well.
        /// </summary>
        public string DocumentIdCalc
        {
            get { return _current.DocumentIdCalc; }
            set
            {
                if (_current.DocumentIdCalc == value) return;
                _current.DocumentIdCalc = value;
                OnNotify("DocumentIdCalc");
                OnNotify("DocumentVisibility");
                OnNotify("DocumentDownloadUri");
            }
        }
		public string NomPrenom
		{
			get { return _current.NomPrenom; }
			set
			{
				if (_current.NomPrenom == value) return;
                _current.NomPrenom = value;
				OnNotify("NomPrenom");
			}
		}
        public string Articles
        {
            get { return _current.Articles; }
            set
            {
                if (_current.Articles == value) return;
                _current.Articles = value;
                OnNotify("Articles");
            }
        }
        public string Sujet
        {
            get { return _current.Sujet; }
            set
            {
                if (_current.Sujet == value) return;
                _current.Sujet = value;
                OnNotify("Sujet");
            }
        }
		public SuiviType SuiviType
		{
			get { return _current.SuiviType; }
			set
			{
				if (_current.SuiviType == value) return;
                _current.SuiviType = value;
				OnNotify("SuiviType");
			}
		}
		public int? Unite
		{
			get { return _current.Unite; }
			set
			{
				if (_current.Unite == value) return;
                _current.Unite = value;
				OnNotify("Unite");
			}
		}
        public int NbDocs
        {
            get { return _current.NbDocs; }
            set
            {
                if (_current.NbDocs == value) return;
                _current.NbDocs = value;
                OnNotify("NbDocs");
            }
        }
		public int? UniteRappel
		{
			get { return _current.UniteRappel; }
			set
			{
				if (_current.UniteRappel == value) return;
                _current.UniteRappel = value;
				OnNotify("UniteRappel");
			}
		}
		public int? Frequence
		{
			get { return _current.Frequence; }
			set
			{
				if (_current.Frequence == value) return;
                _current.Frequence = value;
				OnNotify("Frequence");
			}
		}
		public DateTime? DateRappelDB
		{
			get { return _current.DateRappelDB; }
			set
			{
				if (_current.DateRappelDB == value) return;
                _current.DateRappelDB = value;
				OnNotify("DateRappelDB");
			}
		}
		public bool Perfectionnement
		{
			get { return _current.Perfectionnement; }
			set
			{
				if (_current.Perfectionnement == value) return;
                _current.Perfectionnement = value;
				OnNotify("Perfectionnement");
			}
		}
		public bool HeureBeforeStart
		{
			get { return _current.HeureBeforeStart; }
			set
			{
				if (_current.HeureBeforeStart == value) return;
                _current.HeureBeforeStart = value;
				OnNotify("HeureBeforeStart");
			}
		}
		public bool HeurePrecBeforeStart
		{
			get { return _current.HeurePrecBeforeStart; }
			set
			{
				if (_current.HeurePrecBeforeStart == value) return;
                _current.HeurePrecBeforeStart = value;
				OnNotify("HeurePrecBeforeStart");
			}
		}
		public bool HeurePrePrecBeforeStart
		{
			get { return _current.HeurePrePrecBeforeStart; }
			set
			{
				if (_current.HeurePrePrecBeforeStart == value) return;
                _current.HeurePrePrecBeforeStart = value;
				OnNotify("HeurePrePrecBeforeStart");
			}
		}
		public bool Diplome
		{
			get { return _current.Diplome; }
			set
			{
				if (_current.Diplome == value) return;
                _current.Diplome = value;
				OnNotify("Diplome");
			}
		}
		public bool Paye
		{
			get { return _current.Paye; }
			set
			{
				if (_current.Paye == value) return;
                _current.Paye = value;
				OnNotify("Paye");
			}
		}
		public bool PayePrec
		{
			get { return _current.PayePrec; }
			set
			{
				if (_current.PayePrec == value) return;
                _current.PayePrec = value;
				OnNotify("PayePrec");
			}
		}
		public bool PayePrePrec
		{
			get { return _current.PayePrePrec; }
			set
			{
				if (_current.PayePrePrec == value) return;
                _current.PayePrePrec = value;
				OnNotify("PayePrePrec");
			}
		}
		public double? ProgEducDevEnfantHeure
		{
			get { return _current.ProgEducDevEnfantHeure; }
			set
			{
				if (_current.ProgEducDevEnfantHeure == value) return;
                _current.ProgEducDevEnfantHeure = value;
				OnNotify("ProgEducDevEnfantHeure");
			}
		}
		public double? ProgEducDevEnfantHeurePrec
		{
			get { return _current.ProgEducDevEnfantHeurePrec; }
			set
			{
				if (_current.ProgEducDevEnfantHeurePrec == value) return;
                _current.ProgEducDevEnfantHeurePrec = value;
				OnNotify("ProgEducDevEnfantHeurePrec");
			}
		}
		public double? ProgEducDevEnfantHeurePrePrec
		{
			get { return _current.ProgEducDevEnfantHeurePrePrec; }
			set
			{
				if (_current.ProgEducDevEnfantHeurePrePrec == value) return;
                _current.ProgEducDevEnfantHeurePrePrec = value;
				OnNotify("ProgEducDevEnfantHeurePrePrec");
			}
		}
		public double? MinProgEducDevEnfantHeure
		{
			get { return _current.MinProgEducDevEnfantHeure; }
			set
			{
				if (_current.MinProgEducDevEnfantHeure == value) return;
                _current.MinProgEducDevEnfantHeure = value;
				OnNotify("MinProgEducDevEnfantHeure");
			}

		}
		public double? MinProgEducDevEnfantHeurePrec
		{
			get { return _current.MinProgEducDevEnfantHeurePrec; }
			set
			{
				if (_current.MinProgEducDevEnfantHeurePrec == value) return;
                _current.MinProgEducDevEnfantHeurePrec = value;
				OnNotify("MinProgEducDevEnfantHeurePrec");
			}

		}
		public double? MinProgEducDevEnfantHeurePrePrec
		{
			get { return _current.MinProgEducDevEnfantHeurePrePrec; }
			set
			{
				if (_current.MinProgEducDevEnfantHeurePrePrec == value) return;
                _current.MinProgEducDevEnfantHeurePrePrec = value;
				OnNotify("MinProgEducDevEnfantHeurePrePrec");
			}

		}
		public double? Heure
		{
			get { return _current.Heure; }
			set
			{
				if (_current.Heure == value) return;
                _current.Heure = value;
				OnNotify("Heure");
			}
		}
		public double? HeurePrec
		{
			get { return _current.HeurePrec; }
			set
			{
				if (_current.HeurePrec == value) return;
                _current.HeurePrec = value;
				OnNotify("HeurePrec");
			}
		}
		public double? HeurePrePrec
		{
			get { return _current.HeurePrePrec; }
			set
			{
				if (_current.HeurePrePrec == value) return;
                _current.HeurePrePrec = value;
				OnNotify("HeurePrePrec");
			}
		}
		/// <summary>
		/// MinHeurePrec and MinHeurePrePrec sit in plain fields outside the record, so CancelEdit
		/// and the _original snapshot do not cover them, and a change raises no notification.
		/// </summary>
		double? _minHeurePrec;
		public double? MinHeurePrec
		{
			get { return _minHeurePrec; }
			set
			{
				_minHeurePrec = value;
			}
		}
		double? _minHeurePrePrec;
		public double? MinHeurePrePrec
		{
			get { return _minHeurePrePrec; }
			set
			{
				_minHeurePrePrec = value;
			}
		}
		public DateTime? DateReconnaissance
		{
			get { return _current.DateReconnaissance; }
			set
			{
				if (_current.DateReconnaissance == value) return;
                _current.DateReconnaissance = value;
				OnNotify("DateReconnaissance");
			}
		}
		public int? FrequenceRappel
		{
			get { return _current.FrequenceRappel; }
			set
			{
				if (_current.FrequenceRappel == value) return;
                _current.FrequenceRappel = value;
				OnNotify("FrequenceRappel");
			}
		}
		/// <summary>
		/// DateEcheance and DateEcheancePrec are filled by the day layout of LoadPerfectionnement
		/// from the end_perf columns. Like the fields above, they sit outside the record and never
		/// notify.
		/// </summary>
		DateTime _dateEcheance;
		public  DateTime DateEcheance
		{
			get { return _dateEcheance; }
			set { _dateEcheance = value; }
		}
		DateTime _dateEcheancePrec;
		public DateTime DateEcheancePrec
		{
			get { return _dateEcheancePrec; }
			set { _dateEcheancePrec = value; }
		}
		DateTime _dateEcheancePrePrec;
		public DateTime DateEcheancePrePrec
		{
			get { return _dateEcheancePrePrec; }
			set { _dateEcheancePrePrec = value; }
		}
		/// <summary>
		/// Empty when DateDate is null; otherwise Traiter is cast to SuiviStatus and described by
		/// SuiviDateOldRow.GetDescStatus.
		/// </summary>
		public string TraiterDesc
		{
			get
			{
                if (DateDate != null)
                {
                    SuiviStatus value = (SuiviStatus)Traiter;
				    return SuiviDateOldRow.GetDescStatus(value);
                }
                else
                    return "";
			}
		}
		/// <summary>
		/// Maps the code from Delay to display text: 1 to 3 come from the staged day counts, and 4
		/// to 8 from the due-date and reminder checks. 0 and any unlisted code give the OK text.
		/// </summary>
		public string DelayDesc
		{
			get
			{
                switch (Delay)
                {
                    case 1 : return ActiviteStrings.FirstDelay;
                    case 2 : return ActiviteStrings.SecondDelay;
                    case 3: return ActiviteStrings.ThirdDelay;
                    case 4: return ApplicationStrings.EcheanceDepasse;
                    case 5: return ApplicationStrings.RappelDepasse;
                    case 6: return ApplicationStrings.Delay30;
                    case 7: return ApplicationStrings.Delay120;
                    case 8: return ApplicationStrings.Delay150;
                }
                return ActiviteStrings.DelayOk;
			}
		}
		/// <summary>
		/// Scratch field reset on every read of Delay; it carries nothing between reads.
		/// </summary>
		int fDelay;
		/// <summary>
		/// Status code recomputed on each read and never stored. 0 means no delay, 1 to 3 count
		/// days for four particular suivi ids, 4 and 5 follow from DatePrevue and DateRappel, and 6
		/// to 8 from an upcoming Reconnaissance reminder. Each read uses DateTime.Now, so the value
		/// moves with the clock without any notification.
		/// </summary>
		public int Delay
		{
			get 
			{
				SuiviStatus statut = (SuiviStatus)Traiter;
				fDelay = 0;
                // For Autres rows, a refused status, a missing real date (null or MinValue) or an
                // OK status each short-circuit to 0.
                if (SuiviType == SuiviType.Autres && Traiter == (int)SuiviStatus.Refuse)
                    return fDelay;
                if (SuiviType == SuiviType.Autres && !(DateReelleDate != null && DateReelleDate != DateTime.MinValue))
                    return fDelay;

                    if (SuiviType == SuiviType.Autres && Traiter == (int)SuiviStatus.OK)
                        return fDelay;

                    // Formation rows with a Value of 6 or more give 0; a null Value fails the
                    // comparison and goes on.
                    if (SuiviType == SuiviType.Formation && Value >= 6)
                        return fDelay;
                     
                // For these four suivi ids only, the code grows with the time since DateDate while
                // the status is not OK.
                if (SuiviId == SuiviOldRow.SuiviAssiduiteA || SuiviId == SuiviOldRow.SuiviAssiduiteB || SuiviId == SuiviOldRow.SuiviReclamationA || SuiviId == SuiviOldRow.SuiviReclamationB)
                {
                    if (statut != SuiviStatus.OK)
                    {
                        fDelay = 0;
                        // Days since DateDate: under 1 gives 0, 1 up to 7 gives 1, 7 up to 17
                        // gives 2, and 17 or more gives 3. A DateDate ten days ago yields 2.
                        if (DateTime.Now >= DateDate.Value.AddDays(1) && DateTime.Now < DateDate.Value.AddDays(7))
                            fDelay = 1;
                        if (DateTime.Now >= DateDate.Value.AddDays(7) && DateTime.Now < DateDate.Value.AddDays(17))
                            fDelay = 2;
                        if (DateTime.Now >= DateDate.Value.AddDays(17))
                            fDelay = 3;
                    }
                }
                else
                {
                    // Without a Frequence no due date can be derived, so 0.
                    if (Frequence == null) return 0;
                    Frequence freq = (Frequence)Frequence;
                    // The four recurring frequencies. A recurring suivi whose DateDate is anything
                    // other than MinValue returns 0 at once, a null DateDate included.
                    bool rec = freq == SyvoRio.Models.Data.Frequence.AnneeRec || freq == SyvoRio.Models.Data.Frequence.JourRec || freq == SyvoRio.Models.Data.Frequence.MoisRec || freq == SyvoRio.Models.Data.Frequence.SemaineRec;
                    if ((rec) && DateDate != DateTime.MinValue)
                        return 0;
                    // Applies only when the session BC is an association. An AssRespCivile row
                    // still in AFournir gives 4 when its DateStatut is set and more than 15 days
                    // before today; a DateStatut 20 days ago qualifies.
                    if ((Session.SessionManager.BC > 0) && (Session.SessionManager.BcRow.Type == TypeBC.Association))
                    {
                        if (SuiviType == SuiviType.AssRespCivile)
                        {
                            if (Traiter == (int)SuiviStatus.AFournir)
                            {
                                if (DateStatut > DateTime.MinValue && DateStatut != null)
                                {
                                    if (DateStatut.Value.AddDays(15) < DateTime.Now.Date)
                                        return 4;
                                }
                            }
                        }
                    }

                    // Code 4 needs both a past DatePrevue and a DateDate more than a day old. A
                    // null DateDate fails the comparison and falls to the reminder checks.
                    if (DatePrevue < DateTime.Now && DateDate < DateTime.Now.AddDays(-1))
                    {
                        if (!rec)
                            fDelay = 4;
                        else if (DateDate != DateTime.MinValue)
                            fDelay = 0;
                        else
                            fDelay = 4;
                    }
                    else
                    {
                        // Non-Reconnaissance rows give 5 once DateRappel has passed, with the same
                        // test for recurring and non-recurring frequencies.
                        if (SuiviType != SuiviType.Reconnaissance)
                        {
                            if (!rec)
                            {
                                if (DateRappel < DateTime.Now)
                                    fDelay = 5;
                            }
                            else
                            {
                                if (DateRappel < DateTime.Now)
                                    fDelay = 5;
                            }
                        }
                        else
                        {
                            // Reconnaissance rows look ahead to DateRappel. Less than 30 days
                            // away, or already past, gives 6; under 120 days gives 7; under 150
                            // days gives 8. A reminder 90 days away gives 7.
                            DateTime tmp = DateRappel;
                            if (tmp.AddDays(-30) < DateTime.Now)
                                fDelay = 6;
                            else if (tmp.AddDays(-120) < DateTime.Now)
                                fDelay = 7;
                            else if (tmp.AddDays(-150) < DateTime.Now)
                                fDelay = 8;
                        }
                    }
                }
                return fDelay;
            }
		}
		/// <summary>
		/// The date setters below store a cleared date as the string for DateTime.MinValue, so that
		/// string counts as not entered, just like null or empty.
		/// </summary>
		public bool IsDateReelleSaisi
		{
			get { return DateReelle != "" && DateReelle != null && DateReelle != DateConverter.ConvertDateToString(DateTime.MinValue); }
		}
		public bool IsDateSaisi
		{
			get { return Date != "" && Date != null && Date != DateConverter.ConvertDateToString(DateTime.MinValue); }
		}
		/// <summary>
		/// Shows the entered Date when there is one, otherwise the computed DatePrevue.
		/// </summary>
		public DateTime? DateAff
		{
            get
            {
                if (IsDateSaisi)
                    return DateSaisi;
                else
                    return DatePrevue;
            }
		}
		/// <summary>
		/// The getter converts Date through ConvertStringToDateNull. The setter writes through
		/// Date, so dirtying and the length check still apply, and a null value is stored as the
		/// MinValue string rather than null.
		/// </summary>
		public DateTime? DateSaisi
		{
			get { return DateConverter.ConvertStringToDateNull(Date); }
			set
			{
				string dateSaisi = Date;
				if (value != null)
					Date = DateConverter.ConvertDateToString((DateTime)value);
				else
					Date = DateConverter.ConvertDateToString(DateTime.MinValue);
				// DatePrevue, DateRappel and Delay are computed from the dates, so they are
				// notified together with this property.
				OnNotify("DatePrevue");
				OnNotify("DateSaisi");
				OnNotify("DateRappel");
				OnNotify("Delay");
                // Compares the stored strings before and after, so setting the same date again
                // raises no DateChanged.
                if (dateSaisi != Date && DateChanged != null)
                    DateChanged();
			}
		}
		/// <summary>
		/// Same flow as DateSaisi applied to DateReelle, raising DateReelleChanged on a real
		/// change.
		/// </summary>
		public DateTime? DateReelleSaisi
		{
			get { return DateConverter.ConvertStringToDateNull(DateReelle); }
			set
			{
				string dateSaisi = DateReelle;
				if (value != null)
					DateReelle = DateConverter.ConvertDateToString((DateTime)value);
				else
					DateReelle = DateConverter.ConvertDateToString(DateTime.MinValue);
				OnNotify("DatePrevue");
				OnNotify("DateReelleSaisi");
				OnNotify("DateReelle");
				OnNotify("DateRappel");
				OnNotify("Delay");
                if (dateSaisi != DateReelle && DateReelleChanged != null)
                    DateReelleChanged();
			}
		}
		/// <summary>
		/// Same write path as DateSaisi, but the getter uses ConvertStringToDate, and outside CPE
		/// mode the setter also seeds an unset real date.
		/// </summary>
		public DateTime? DateDate
		{
			get { return DateConverter.ConvertStringToDate(Date); }
			set
			{
				  string dateSaisi = Date;
                  if (value != null)
                     Date = DateConverter.ConvertDateToString((DateTime)value);
                  else
                      Date = DateConverter.ConvertDateToString(DateTime.MinValue);
                  // Runs after Date is written, so DatePrevue is computed from the new date. With
                  // Perfectionnement off and DateReelleDate at MinValue, DatePrevue comes from
                  // GetDatePrevueCalc, and storing it also raises DateReelleChanged.
                  if (!SyvoRioUrl.IsCPE)
                  {
                      if(DateReelleDate == DateTime.MinValue)
                        DateReelleDate = DatePrevue;
                  }
				OnNotify("DatePrevue");
				OnNotify("DateDate");
				OnNotify("Date");
				OnNotify("DateRappel");
				OnNotify("Delay");
				if (dateSaisi != Date && DateChanged != null)
                    DateChanged();
			}
		}
		public DateTime? DateReelleDate
		{
			get { return DateConverter.ConvertStringToDate(DateReelle); }
			set
			{
				string dateSaisi = DateReelle;
				if (value != null)
					DateReelle = DateConverter.ConvertDateToString((DateTime)value);
				else
					DateReelle = DateConverter.ConvertDateToString(DateTime.MinValue);
				OnNotify("DatePrevue");
				OnNotify("DateReelleDate");
				OnNotify("DateReelle");
				OnNotify("DateRappel");
				OnNotify("Delay");
				if (dateSaisi != DateReelle && DateReelleChanged != null)
                    DateReelleChanged();
			}
		}
		/// <summary>
		/// Due date. For non-perfectionnement rows it is the real date when one is set, otherwise
		/// GetDatePrevueCalc. For perfectionnement rows it is the day before the next anniversary
		/// of DateDate, or MinValue when there is no DateDate.
		/// </summary>
		public DateTime DatePrevue
		{
			get
            {

                if (Perfectionnement == false)
                {
                    // A DateReelleDate equal to MinValue means no real date was entered, so the
                    // due date is computed from Date and the frequency.
                    if (DateReelleDate != null && DateReelleDate.GetValueOrDefault() == DateTime.MinValue)
                        return GetDatePrevueCalc().Value;
                    else
                        return DateReelleDate.Value;  
                }
                else
                {
                    if (DateDate == null) return DateTime.MinValue;

                    DateTime now = DateTime.Now.Date;
                    // Moves DateDate into the current year. If today is on or after that
                    // anniversary, the result is the day before next year's anniversary; if the
                    // anniversary is still ahead, it is the day before it.
                    DateTime dte = DateDate.Value.Date.AddYears(now.Year - DateDate.Value.Year);
                    if (DateTime.Now.Date >= dte)
                        return dte.AddYears(1).AddDays(-1);
                    else
                        return dte.AddDays(-1);
                }
            }
		}
		/// <summary>
		/// Reminder date counted back from DatePrevue.
		/// </summary>
		public DateTime DateRappel
		{
			get { return GetDateRappel(DatePrevue); }
		}
		/// <summary>
		/// Subtracts UniteRappel units of FrequenceRappel from date: Annee with 2 gives two years
		/// earlier, Semaine with 3 gives 21 days earlier. If both FrequenceRappel and Frequence are
		/// NA there is no reminder, so MaxValue. A MinValue date gives yesterday, which reads as
		/// already passed. A null UniteRappel returns the date unchanged, and any other reminder
		/// frequency gives MaxValue.
		/// </summary>
		public DateTime GetDateRappel(DateTime date)
		{
			Frequence freq = (Frequence)FrequenceRappel;
			Frequence freqa = (Frequence)Frequence;
			if (freq != SyvoRio.Models.Data.Frequence.NA || freqa != SyvoRio.Models.Data.Frequence.NA)
			{
				DateTime dte = date;
				if (dte != DateTime.MinValue)
				{
					if (UniteRappel == null)
						return dte;
					if (freq == SyvoRio.Models.Data.Frequence.Annee)
						return dte.AddYears(UniteRappel.Value* -1);
					if (freq == SyvoRio.Models.Data.Frequence.Mois)
						return dte.AddMonths(UniteRappel.Value* -1);
					if (freq == SyvoRio.Models.Data.Frequence.Jour)
						return dte.AddDays(UniteRappel.Value * -1);
					if (freq == SyvoRio.Models.Data.Frequence.Semaine)
						return dte.AddDays(UniteRappel.Value * -1 * 7);
					return DateTime.MaxValue;
				}
				return DateTime.Now.AddDays(-1);
			}
			return DateTime.MaxValue; 
		}

        #endregion

        #region Static methods
        /// <summary>
        /// Builds the last day of March. From January through March, that day included, it uses the
        /// previous year; from April on, the current year. yearsBack moves further back by that
        /// many years.
        /// </summary>
        public static DateTime GetLast31Mars(int yearsBack = 0)
		{
			if (DateTime.Now.Month <= 3)
				return new DateTime(DateTime.Now.Date.Year - (1 + yearsBack), 03, 31);
			return new DateTime(DateTime.Now.Date.Year - yearsBack, 03, 31);
		}
		/// <summary>
		/// Places the reference month and day in the current year plus yearOffset and steps back
		/// one day. If that day has been reached it is returned, otherwise the same day a year
		/// earlier. A reference on the first of a month thus yields the last day of the previous
		/// month.
		/// </summary>
		public static DateTime GetLastPeriodeEnd(DateTime reference, int yearOffset = 0)
        {
            var year = DateTime.Now.Year + yearOffset;
            reference = new DateTime(year, reference.Month, reference.Day);
            reference = reference.AddDays(-1);
            return DateTime.Now >= reference ? reference : new DateTime(reference.Year - 1, reference.Month, reference.Day);
        }
		/// <summary>
		/// Column layouts of LoadPerfectionnement; callers pass the numeric value as layout.
		/// </summary>
		enum PerfLayout
		{
			Periode,
			Jour,
		}
		/// <summary>
		/// Layout of the most recent LoadPerfectionnement call. The selector reads this static
		/// because it runs later inside LoadAsync and does not receive the argument.
		/// </summary>
		static int _previousLayout = (int)PerfLayout.Periode;
		/// <summary>
		/// Loads perfectionnement rows for one BC with hour totals for three yearly periods joined
		/// as extra columns, and wraps each row in SuiviDatePerfectionnement. Optional filters are
		/// active status, one person, a milieu name fragment, an agente, and rows without any
		/// diploma flag. The reference date is GetLast31Mars() in Periode layout and today in Jour
		/// layout.
		/// </summary>
		public static void LoadPerfectionnement(int bcId, string agente, bool filterDiplome, string personne, bool statut, string text, int layout, Action<List<SuiviDatePerfectionnement>> callback)
		{
			_previousLayout = layout;
			DateTime last31Mars = GetLast31Mars();
			if (layout == (int)PerfLayout.Jour)
				last31Mars = DateTime.Now.Date;
			// From index 34 the SQL adds mf.nom, frequence, frequence_rappel, suivi_type, unite,
			// unite_rappel, date_reconnaissance, the person name and the get_rappel result. Then
			// come hours, formation, minimum, before-start and paid columns for subqueries a, b
			// and c, with sub_type at 49, the diploma sum at 52 and the three end_perf dates at 60
			// to 62. Subquery a covers group rows whose range contains the reference plus one
			// year, b the reference and c the reference minus one year; {0} is bcId, {1} the
			// reference, {2} the person filter.
			RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow>
			{
				Sql =	@", mf.nom, s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, mf.date_reconnaissance, concat(p.nom, ' ',p.prenom)  , get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, a.end_perf ), coalesce(a.heures, 0),
                            case when a.progEduc > 0 or a.devEnfant > 0 then coalesce(a.formation, 0) else 0 end formationCourante,
	                        case when coalesce(a.heure1avril, 0) >= 6 then 0 else case when (6 -coalesce(a.heure1avril, 0)) > 3 then 3 else (6 -coalesce(a.heure1avril, 0)) end end  minimum_requis,
            
                            coalesce(b.heures, 0),
                            case when b.progEduc > 0 or b.devEnfant > 0 then coalesce(b.formation, 0) else 0 end formationPrec,
	                        case when b.allbefore1avril then 0 else case when coalesce(b.heure1avril, 0) >= 6 then 0 else case when (6 -coalesce(b.heure1avril, 0)) > 3 then 3 else (6 -coalesce(b.heure1avril, 0)) end end end  minimum_requis_prec,                                                        

                            s.sub_type,
                            inttoint11(case when a.parent_id is null then 0 else 1 end) heureBeforeStart,
                            inttoint11(case when b.parent_id is null then 0 else 1 end) heurePrecBeforeStart,
                            inttoint11(coalesce(p.bac, 0) + coalesce(p.dec, 0) + coalesce(p.aec, 0) + coalesce(p.cer, 0)), inttoint11(coalesce(a.paye,0)) paye, 
                            inttoint11(coalesce(b.paye,0)) paye_prec,
                            
                            coalesce(c.heures, 0),
                            case when c.progEduc > 0 or c.devEnfant > 0 then coalesce(c.formation, 0) else 0 end formationPrePrec,
	                        case when c.allbefore1avril then 0 else case when coalesce(c.heure1avril, 0) >= 6 then 0 else case when (6 -coalesce(c.heure1avril, 0)) > 3 then 3 else (6 -coalesce(c.heure1avril, 0)) end end end minimum_requis_preprec,
                            inttoint11(case when c.parent_id is null then 0 else 1 end) heurePrePrecBeforeStart,
                            inttoint11(coalesce(c.paye,0)) paye_preprec, a.end_perf, b.end_perf, c.end_perf
                            FROM " + TableName + @" INNER JOIN milieu_familial mf ON mf.id = t.mf_id 
                            INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN personne p on p.id = t.personne_id "
+ string.Format(@"left outer join
                                          (select 
                              g.parent_id,
                        g.date_reelle_d end_perf,
                        coalesce(g.type1,0) paye,
		                sum(coalesce(s1.value,0)) heures,
		                sum(case when coalesce(s1.traiter,0) = 1 or coalesce(s1.type1,0) = 1 then s1.value else 0 end) formation,
		                max(coalesce(s1.traiter,0)) progEduc,
		                max(coalesce(s1.type1,0)) devEnfant,
		                sum(coalesce(s1.value,0)) heure1avril,
                        case when g.date_reelle_d < '2014-04-01' then 1 else 0 end allbefore1avril
                    from
						suivi_date g 
						left outer join suivi_date s1 on s1.parent_id = g.parent_id and  coalesce(s1.note2,'0') <> 1 and s1.note3 = g.id             
						inner join suivi_date p ON g.parent_id = p.id

                    inner join milieu_familial mf ON mf.id = p.mf_id and mf.bc_id = {0}
                    inner join personne pe on pe.id = p.personne_id and pe.bc_id = {0} {2}
                    inner join suivi s ON s.id = p.suivi_id and s.bc_id = {0}
                        and s.suivi_type = 199
                        and s.sub_type = 1
                    where
                        g.parent_id is not null and coalesce(g.note2,'0') = 1 
		                and date_add({1}, interval 1 year) >= g.date_d
		                and date_add({1}, interval 1 year) <= g.date_reelle_d
	                    and g.date_d >= p.date_d
                    group by parent_id) a ON a.parent_id = t.id
      
		

                        left outer join
                    (select 
                        g.parent_id,
                        g.date_reelle_d end_perf,

                        coalesce(g.type1,0) paye,
		                sum(coalesce(s1.value,0)) heures,
		                sum(case when coalesce(s1.traiter,0) = 1 or coalesce(s1.type1,0) = 1 then s1.value else 0 end) formation,
		                max(coalesce(s1.traiter,0)) progEduc,
		                max(coalesce(s1.type1,0)) devEnfant,
		                sum(coalesce(s1.value,0)) heure1avril,	
                        case when g.date_reelle_d < '2014-04-01' then 1 else 0 end allbefore1avril	                   	
                    from
						suivi_date g 
						left outer join suivi_date s1 on s1.parent_id = g.parent_id and  coalesce(s1.note2,'0') <> 1 and s1.note3 = g.id             
						inner join suivi_date p ON g.parent_id = p.id
                        inner join milieu_familial mf ON mf.id = p.mf_id and mf.bc_id = {0}
                        inner join personne pe on pe.id = p.personne_id and pe.bc_id = {0} {2}
                    inner join suivi s ON s.id = p.suivi_id and s.bc_id = {0}
                        and s.suivi_type = 199
                        and s.sub_type = 1
                    where
                        g.parent_id is not null and coalesce(g.note2,'0') = 1 
		                and {1}  >= g.date_d
		                and {1}  <= g.date_reelle_d
	                    
                    group by parent_id) b ON b.parent_id = t.id

                    left outer join
                    (select 
                        g.parent_id,
                        g.date_reelle_d end_perf,

                        coalesce(g.type1,0) paye,
		                sum(coalesce(s1.value,0)) heures,
		                sum(case when coalesce(s1.traiter,0) = 1 or coalesce(s1.type1,0) = 1 then s1.value else 0 end) formation,
		                max(coalesce(s1.traiter,0)) progEduc,
		                max(coalesce(s1.type1,0)) devEnfant,
		                sum(coalesce(s1.value,0)) heure1avril,
		                case when g.date_reelle_d < '2014-04-01' then 1 else 0 end allbefore1avril
    	
                    from
						suivi_date g 
						left outer join suivi_date s1 on s1.parent_id = g.parent_id and  coalesce(s1.note2,'0') <> 1 and s1.note3 = g.id             
						inner join suivi_date p ON g.parent_id = p.id
                        inner join milieu_familial mf ON mf.id = p.mf_id and mf.bc_id = {0}
                        inner join personne pe on pe.id = p.personne_id and pe.bc_id = {0} {2}
                    inner join suivi s ON s.id = p.suivi_id and s.bc_id = {0}
                        and s.suivi_type = 199
                        and s.sub_type = 1
                    where
                        g.parent_id is not null and coalesce(g.note2,'0') = 1 
		                and date_add({1}, interval -1 year) >= g.date_d
		                and date_add({1}, interval -1 year) <= g.date_reelle_d
	                    
                    group by parent_id) c ON c.parent_id = t.id"
		, bcId, last31Mars.ToSql(), personne.IsDefined() ? " and pe.id = " + personne.ToSql() : "")
				+ " WHERE p.personne_type_id = 2 and s.sub_type = 1 and mf.bc_id = " + bcId.ToSql() + (statut ? " and mf.statut = " + ((int)MFStatus.Active).ToString() + " and p.statut = " + ((int)MFStatus.Active).ToString() : "") + (personne.IsDefined() ? " and p.id = " + personne.ToSql() : "") + (text != "" ? " and (mf.nom like  " + ("%" + text + "%").ToSql() + ")" : "") + (agente.IsDefined() ? " and ( mf.agente_ped_id = " + agente.ToSql() + " or mf.agente_conf_id = " + agente.ToSql() + ")" : "")
				+ (filterDiplome ? " and p.bac = 0 and p.dec = 0 and p.aec = 0 and p.cer = 0" : "")
				+ " ORDER BY mf.nom ASC",
				Selector = (w, u) =>
				{
					// Index FieldCount (34) is the first extra column, mf.nom here; each index
					// below must match the SQL column list above.
					u.NomMF = w.GetString(FieldCount, "");
					u.Frequence = w.GetInt32(35);
					u.FrequenceRappel = w.GetInt32(36);
					u.SuiviType = (SuiviType)w.GetInt32(37);
					u.Unite = w.GetInt32(38);
					u.UniteRappel = w.GetInt32(39);
					u.DateReconnaissance = w.IsDbNull(40) ? (DateTime?)null : w.GetDateTime(40);
					u.NomPrenom = w.GetString(41, "");

					u.DateRappelDB = w.IsDbNull(42) ? (DateTime?)null : w.GetDateTime(42);

                    // Column 49 is s.sub_type and column 52 is the sum of the four diploma flags,
                    // so any flag set makes Diplome true.
                    u.Perfectionnement = w.GetInt32(49, 0) == 1;
                    u.Diplome = w.GetInt32(52) > 0;

                    // Rows with no Date but a DateReconnaissance on or after the fixed cutoff get
                    // DateDate filled from it and saved at once. A null DateReconnaissance fails
                    // the comparison. Because the selector runs before LoadAsync resets IsDirty,
                    // the row reaches the caller clean either way.
                    if ((u.DateDate == null || u.DateDate == DateTime.MinValue) && u.DateReconnaissance >= new DateTime(2014,4,1))
                    {
                            u.DateDate = u.DateReconnaissance;
                            u.SaveAsync(null);
                    }

                    // The day layout shifts one period: subquery b becomes the current period and
                    // c the previous one. The end_perf dates of b and c (61, 62) become the due
                    // dates, with DateTime.MaxValue passed as the fallback.
                    if(_previousLayout == (int)PerfLayout.Jour)
                    { 
                        u.Heure = Math.Round(w.GetDouble(46), 2);
				        u.ProgEducDevEnfantHeure = Math.Round(w.GetDouble(47), 2);
				        u.MinProgEducDevEnfantHeure = Math.Round(w.GetDouble(48), 2);
				        u.HeurePrec = Math.Round(w.GetDouble(55), 2);
				        u.ProgEducDevEnfantHeurePrec = Math.Round(w.GetDouble(56), 2);
				        u.MinProgEducDevEnfantHeurePrec = Math.Round(w.GetDouble(57), 2);
                        u.DateEcheance = w.GetDateTime(61, DateTime.MaxValue);
                        u.DateEcheancePrec = w.GetDateTime(62, DateTime.MaxValue);
				        u.HeureBeforeStart = w.GetInt32(51) == 1;
				        u.HeurePrecBeforeStart = w.GetInt32(58) == 1;
                    }
                    else
                    { 
				        // The Periode layout maps a, b and c to the current, previous and earlier
				        // period. Each minimum column is 0 once heure1avril reaches 6, otherwise 6
				        // minus the hours capped at 3: 4 hours gives 2, and 1 hour gives 3.
				        u.Heure = Math.Round(w.GetDouble(43), 2);
				        u.ProgEducDevEnfantHeure = Math.Round(w.GetDouble(44), 2);
				        u.MinProgEducDevEnfantHeure = Math.Round(w.GetDouble(45), 2);
				        u.HeurePrec = Math.Round(w.GetDouble(46), 2);
				        u.ProgEducDevEnfantHeurePrec = Math.Round(w.GetDouble(47), 2);
				        u.MinProgEducDevEnfantHeurePrec = Math.Round(w.GetDouble(48), 2);
				        u.HeurePrePrec = Math.Round(w.GetDouble(55), 2);
				        u.ProgEducDevEnfantHeurePrePrec = Math.Round(w.GetDouble(56), 2);
				        u.MinProgEducDevEnfantHeurePrePrec = Math.Round(w.GetDouble(57), 2);
				        u.Paye = w.GetInt32(53) > 0;
				        u.PayePrec = w.GetInt32(54) > 0;
				        u.PayePrePrec = w.GetInt32(59) > 0;
				        u.HeureBeforeStart = w.GetInt32(50) == 1;
				        u.HeurePrecBeforeStart = w.GetInt32(51) == 1;
				        u.HeurePrePrecBeforeStart = w.GetInt32(58) == 1;
                    }

				}
			};
			// Each loaded row is wrapped before the caller's callback receives the list.
			LoadAsync(r => callback(r.Select(l => new SuiviDatePerfectionnement { SuiviDate = l }).ToList()), rowLoader);
		}
		/// <summary>
		/// Loads the dates of one suivi for persons of a BC, optionally for one person. In CPE or
		/// group mode, persons of type 2 are matched on their own bc_id with optional fonction,
		/// no-milieu and status filters. Otherwise persons are reached through milieu_familial and,
		/// when no person is given, must belong to a milieu of the BC directly or through
		/// personne_mf. Both SQL texts end their column list at index 45 so LoadCPE can read them.
		/// </summary>
		public static void LoadSuiviPersonne(int bcId, string suivi, PersonneRow pRow, bool checkStatut, bool onlyMfNull, string fonctions, int statut, Action<List<SuiviDateRow>> callback)
		{
			RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow> { Selector = LoadCPE };

			// Columns 41 to 44 here are placeholders (an empty document id and three nulls), so
			// LoadCPE falls back to 2 at index 44 and reads DateReconnaissance from a null column.
			if (SyvoRioUrl.IsCPE || SyvoRioUrl.IsGroupe)
				rowLoader.Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, concat(p.nom, ' ',p.prenom)  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)),'' document_id, null, null, null, s.sub_type  FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN personne p on p.id = t.personne_id and p.personne_type_id = 2 " +
													(pRow != null ? " and p.id = " + pRow.Id.ToSql() : "") +
													" WHERE t.suivi_id = " + suivi.ToSql() + " and p.bc_id = " + bcId.ToSql() +
													(fonctions.IsDefined() ? " and t.personne_id in ( select personne_id from educatrice_fonction where fonction_id in ("+ ToSqlList(fonctions) +"))" : "") +
													(onlyMfNull ? " and ( p.mf_id = '-1' or p.mf_id is null)" : "") +
													(checkStatut ? statut.IsDefined() ? " and p.statut = " + statut.ToSql() : "" : "");
		    
            else
				rowLoader.Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, concat(p.nom, ' ',p.prenom)  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)),'' document_id, case p.personne_type_id when 2 then mf.date_reconnaissance else null end, p.date_embauche, p.personne_type_id , s.sub_type FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN personne p on p.id = t.personne_id " +
													(pRow != null ? " and p.id = " + pRow.Id.ToSql() : "") +
													" LEFT OUTER JOIN milieu_familial mf on mf.id = t.mf_id and mf.bc_id = " + bcId.ToSql() +
													" WHERE t.suivi_id = " + suivi.ToSql() +
														(onlyMfNull ? " and ( p.mf_id = '-1' or p.mf_id is null)" : "") +
													(checkStatut ? " and p.statut = " + ((int)MFStatus.Active).ToString() + " and mf.statut = " + ((int)MFStatus.Active).ToString() : "") +
													(pRow == null ? " and (mf.id is not null or exists ( select 1 from personne_mf pmf join milieu_familial mf2 on mf2.id = pmf.mf_id where pmf.personne_id = t.personne_id and mf2.bc_id = " + bcId.ToSql() + "  ))" : "");
			LoadAsync(callback, rowLoader);
		}
		/// <summary>
		/// Paged load of one suivi's dates per milieu familial. A COUNT(*) over the same FROM and
		/// WHERE runs first, and its result goes to the callback as the second argument. The page
		/// offset is pageIndex × pageSize: page 2 with size 25 gives LIMIT 50, 25.
		/// </summary>
		public static void LoadSuiviMf(string rangeFilter, int pageCount, int pageIndex, int pageSize, int bcId, string suivi, MilieuFamilialRow mfRow, bool checkStatut, int statut, string agente, Action<List<SuiviDateRow>,int> callback)
		{
			int _pageCount = 0;

			// FROM and WHERE shared by the count and the page query, so both agree on the filters.
			// The documents join on the insurance id supplies d.id, which becomes DocumentIdCalc.
			string sql = " FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN milieu_familial mf on mf.id = t.mf_id " +
											(mfRow != null ? " and mf.id = " + mfRow.Id.ToSql() : "") +
											" LEFT OUTER JOIN DOCUMENTS D ON  D.ID_RSG_ASSURANCE = MF.ID_RSG_ASSURANCE " +
											" WHERE t.suivi_id = " + suivi.ToSql() + " and mf.bc_id = " + bcId.ToSql() +
												(checkStatut ? " and mf.statut = " + ((int)MFStatus.Active).ToString() : "") +
												( rangeFilter.IsDefined() ? " and mf.nom like " + ("%" + rangeFilter + "%").ToSql() : "" ) +
                                                (agente.IsDefined() ? " and ( mf.agente_ped_id = " + agente.ToSql() + " or mf.agente_conf_id = " + agente.ToSql() + ")" : "") +
                                                (statut.IsDefined() ? " and t.traiter = " + statut.ToSql() : "");

			var command = new WebCommand()
			{
				CommandText = "SELECT COUNT(*) " + sql
			};
			command.ExecuteScalar(r => 
				{
					_pageCount = Convert.ToInt32(r.ReadResult());
					// Column 44 is the constant 2, so LoadCPE takes DateReconnaissance from
					// mf.date_reconnaissance at 42; mf.nom at 39 fills both NomPrenom and NomMF.
					RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow> 
					{ 
						Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, mf.nom  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)), d.id, mf.date_reconnaissance, null, inttoint11(" + 2.ToString() + "), s.sub_type " + sql +
																" ORDER BY MF.NOM LIMIT " + (pageIndex * pageSize).ToString() + ", " + pageSize.ToString(),
						Selector = LoadCPE
					};
					LoadAsync(list => callback(list, _pageCount), rowLoader);
				});
		}

		/// <summary>
		/// Same count-then-page scheme as LoadSuiviMf, applied to installations. Without a given
		/// installation only those with mode 0 are included. The document and recognition columns
		/// are null, so these rows carry no DocumentIdCalc or DateReconnaissance.
		/// </summary>
		public static void LoadSuiviInstallation(string rangeFilter, int pageCount, int pageIndex, int pageSize, int bcId, string suivi, InstallationRow instRow, bool checkStatut, int statut, Action<List<SuiviDateRow>, int> callback)
		{
			int _pageCount = 0;

			string sql = " FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN installation i on i.id = t.installation_id " +
											(instRow != null ? " and i.id = " + instRow.Id.ToSql() : " and i.mode = 0") +
											" WHERE t.suivi_id = " + suivi.ToSql() + " and i.bc_id = " + bcId.ToSql() +
												(checkStatut ? " and i.statut = " + ((int)MFStatus.Active).ToString() : "") +
												(rangeFilter.IsDefined() ? " and i.nom like " + ("%" + rangeFilter + "%").ToSql() : "") +
                                                (statut.IsDefined() ? " and t.traiter = " + statut.ToSql() : "");

			var command = new WebCommand()
			{
				CommandText = "SELECT COUNT(*) " + sql
			};
			command.ExecuteScalar(r =>
			{
				_pageCount = Convert.ToInt32(r.ReadResult());
				RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow>
				{
					Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, i.nom  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)), null, null, null, inttoint11(" + 2.ToString() + "), s.sub_type " + sql +
															" ORDER BY I.NOM LIMIT " + (pageIndex * pageSize).ToString() + ", " + pageSize.ToString(),
					Selector = LoadCPE
				};
				LoadAsync(list => callback(list, _pageCount), rowLoader);
			});
		}

		/// <summary>
		/// Splits a comma list, trims blanks and single quotes from each item and re-quotes it with
		/// ToSql. The input 'a', b becomes the two quoted items a and b joined by a comma.
		/// </summary>
		private static string ToSqlList(string list)
		{
			return string.Join(",", list.Split(',').Select(f => f.Trim().Trim('\'').ToSql()).ToArray());
		}

		/// <summary>
		/// Selector for the person, milieu and installation loaders, which all put their extra
		/// columns at the same indexes 34 to 45.
		/// </summary>
		private static void LoadCPE(WebReader w, SuiviDateRow r)
		{
			r.Frequence = w.GetInt32(34);
			r.FrequenceRappel = w.GetInt32(35);
			r.SuiviType = (SuiviType)w.GetInt32(36);
			r.Unite = w.GetInt32(37);
			r.UniteRappel = w.GetInt32(38);
			// Column 39 holds the person's name or the milieu or installation name, depending on
			// the loader, so both properties receive it.
			r.NomPrenom = w.GetString(39, "");
            r.NomMF = w.GetString(39, "");

			r.DateRappelDB = w.IsDbNull(40) ? (DateTime?)null : w.GetDateTime(40);

            r.DocumentIdCalc = w.GetString(41, "");
            // Column 44 picks the recognition date source: 2, also the fallback when the column is
            // null, reads index 42, and any other value reads index 43. For the person loader
            // outside CPE mode these are the milieu recognition date and the hiring date.
            int x = w.GetInt32(44,2);
            if (x == 2)
            {
                r.DateReconnaissance = w.IsDbNull(42) ? (DateTime?)null : w.GetDateTime(42);
            }
            else
            {
                r.DateReconnaissance = w.IsDbNull(43) ? (DateTime?)null : w.GetDateTime(43);
            }
            // Runs after Frequence, Unite and DateReconnaissance are set, since GetDatePrevueCalc
            // reads them. A missing real date is filled through its setter, and LoadAsync clears
            // the resulting dirty flag afterward.
            if (r.DateReelleSaisi == null)
                r.DateReelleSaisi = r.GetDatePrevueCalc();

            r.SubType = (SubType)w.GetInt32(45, 0);



		}
		/// <summary>
		/// Loads dates of one suivi type and sub type for milieux of a BC, together with article
		/// codes, the note of a child row and the document count. Rows with visibilite 0 are kept
		/// only for the session's own person. A statut of -1 and empty text mean no filter, and
		/// visiteId adds a join to one visit's dates.
		/// </summary>
		public static void LoadSuivi(int bcId, SuiviType suivi, int sub_type, string personne, int statut, string text, string suivi_id, string mfId, string visiteId, Action<List<SuiviDateRow>> callback)
		{
			RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow>
            {
                Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, mf.nom  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)), s.titre, s.sub_type, a.articles, no.note, intToInt11(doc.nb_doc)  FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN milieu_familial mf on mf.id = t.mf_id " +
                (visiteId.IsDefined() ? " LEFT OUTER JOIN visitemf_suivi_date vsd on vsd.suivi_date_id = t.id " : "") +
                String.Format(@" left outer join ( select sd1.parent_id, sd1.note from suivi_date sd1 join suivi_date p on p.id = sd1.parent_id join suivi s1 on p.suivi_id = s1.id and s1.bc_id = {0}
                                           where coalesce(sd1.value,0) > 0 and sd1.parent_id is not null group by sd1.parent_id order by sd1.parent_id, sd1.value ) no on no.parent_id = t.id ", bcId.ToSql()) +
                @"left outer join ( select suivi_date_id, group_concat( concat(coalesce(r.code,''), ' ', coalesce(d.code,'')) separator ', ') articles from suivi_date_reglement sdr 
                                    join reglement_detail d on sdr.reglement_detail_id = d.id
                                    left outer join reglement_section s on s.id = d.reglement_section_id
                                    left outer join reglement_chapitre c on c.id = s.reglement_chapitre_id
                                    left outer join reglement r on r.id = c.reglement_id " +
                 @" group by suivi_date_id order by suivi_date_id, r.code, d.code) a on a.suivi_date_id = t.id" +
                 @" left outer join ( select suivi_date_id, count(*) nb_doc from suivi_document group by suivi_date_id) doc on doc.suivi_date_id = t.id " +
                " WHERE s.suivi_type = " + ((int)suivi).ToSql() + " and mf.bc_id = " + bcId.ToSql() + " and s.sub_type = " + sub_type.ToSql() +
                " AND ( t.visibilite = 1 OR (t.visibilite = 0 AND t.personne_id = " + Session.SessionManager.Id.ToSql() + " ))" +
                (suivi_id.IsDefined() ? " and s.id = " + suivi_id.ToSql() : "") +
                (personne.IsDefined() ? " and t.personne_id = " + personne.ToSql() : "") +
                (visiteId.IsDefined() ? " and vsd.visitemf_id = " + visiteId.ToSql() : "") +
                (mfId.IsDefined() ? " and t.mf_id = " + mfId.ToSql() : "") +
                (text != "" ? " and (t.note like " + ("%" + text + "%").ToSql() + " or mf.nom like  " + ("%" + text + "%").ToSql() + ")" : "") +
                (statut != -1 ? " and t.traiter = " + statut.ToSql() : ""),
				Selector = LoadSuiviCalc2
			};
			LoadAsync(callback, rowLoader);
		}
        /// <summary>
        /// Dates linked to one visit, with the same visibility rule as LoadSuivi and columns up to
        /// index 42 read by LoadSuiviCalc.
        /// </summary>
        public static void LoadSuiviVisite(string visite_id, Action<List<SuiviDateRow>> callback)
		{
			RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow>
			{
				Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, mf.nom  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)), s.titre, s.sub_type  FROM " + TableName + @" INNER JOIN visitemf_suivi_date vsd ON t.id = vsd.suivi_date_id INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN milieu_familial mf on mf.id = t.mf_id "
                      + " LEFT OUTER JOIN suivi_text st on st.suivi_date_id = t.id " +
                " WHERE vsd.visitemf_id = " + visite_id.ToSql() + "   AND ( t.visibilite = 1 OR (t.visibilite = 0 AND t.personne_id = " + Session.SessionManager.Id.ToSql() + " ))",
				Selector = LoadSuiviCalc
			};
			LoadAsync(callback, rowLoader);
		}
		/// <summary>
		/// Group variant keyed on persons (personne_crm in CRM mode) rather than milieux, with the
		/// text search also covering suivi_text. Rows with visibilite 0 still appear when the
		/// session person holds role 1 in role_personne. A suivi_id of null or "-1" means every
		/// suivi.
		/// </summary>
		public static void LoadGroupe(int bcId, SuiviType suivi, int sub_type, string personne, int statut, string text, string suivi_id, int installation, Action<List<SuiviDateRow>> callback)
		{
			RowLoader<SuiviDateRow> rowLoader = new RowLoader<SuiviDateRow>
            {
                Sql = ", s.frequence, s.frequence_rappel, s.suivi_type, s.unite, s.unite_rappel, concat(p.nom, ' ', p.prenom)  ,get_rappel(s.suivi_type,s.frequence_rappel, s.unite_rappel, get_echeance(s.frequence, s.unite, t.date, t.date_reelle, null)), s.titre, s.sub_type  FROM " + TableName + " INNER JOIN suivi s ON s.id = t.suivi_id INNER JOIN " + (SyvoRioUrl.IsCRM ? "personne_crm" : "personne") + " p on p.id = t.personne_id " +
                " LEFT OUTER JOIN suivi_text st on st.suivi_date_id = t.id " + 
                " WHERE s.suivi_type = " + ((int)suivi).ToSql() + " and s.bc_id = " + bcId.ToSql() + " and s.sub_type = " + sub_type.ToSql() +
                ( suivi_id != "-1" && suivi_id != null? " and s.id = " + suivi_id.ToSql() : "" ) +
                (personne.IsDefined() ? " and t.personne_id = " + personne.ToSql() : "") +
                  (installation.IsDefined() ? " and t.installation_id = " + installation.ToSql() : "") +
                  (text != "" ? " and (t.note like " + ("%" + text + "%").ToSql() + " or st.texte like " + ("%" + text + "%").ToSql() + ")" : "") +
                  "   AND ( exists (select 1 from role_personne where personne_id = " + Session.SessionManager.Id.ToSql() + " and role_id = 1) or t.visibilite = 1 OR (t.visibilite = 0 AND t.personne_id = " + Session.SessionManager.Id.ToSql() + " ))" +
                (statut != -1 ? " and t.traiter = " + statut.ToSql() : ""),
				Selector = LoadSuiviCalc
			};
			LoadAsync(callback, rowLoader);
        }


        /// <summary>
        /// Reads columns 34 to 42 in the layout of LoadGroupe and LoadSuiviVisite; missing numbers
        /// fall back to 0, except suivi_type.
        /// </summary>
        private static void LoadSuiviCalc(WebReader w, SuiviDateRow r)
		{
			r.Frequence = w.GetInt32(34, 0);
			r.FrequenceRappel = w.GetInt32(35, 0);
			r.SuiviType = (SuiviType)w.GetInt32(36);
			r.Unite = w.GetInt32(37, 0);
			r.UniteRappel = w.GetInt32(38, 0);
			r.NomPrenom = w.GetString(39, "");
            r.NomMF = w.GetString(39, "");

			r.DateRappelDB = w.IsDbNull(40) ? (DateTime?)null : w.GetDateTime(40);
			r.SuiviTitre = w.GetString(41, "");

            r.SubType = (SubType)w.GetInt32(42, 0);
		}

		/// <summary>
		/// Everything LoadSuiviCalc reads, plus articles (43), the child note shown as Sujet (44)
		/// and the document count (45), matching LoadSuivi.
		/// </summary>
		private static void LoadSuiviCalc2(WebReader w, SuiviDateRow r)
		{
			r.Frequence = w.GetInt32(34, 0);
			r.FrequenceRappel = w.GetInt32(35, 0);
			r.SuiviType = (SuiviType)w.GetInt32(36);
			r.Unite = w.GetInt32(37, 0);
			r.UniteRappel = w.GetInt32(38, 0);
			r.NomPrenom = w.GetString(39, "");
            r.NomMF = w.GetString(39, "");

			r.DateRappelDB = w.IsDbNull(40) ? (DateTime?)null : w.GetDateTime(40);
			r.SuiviTitre = w.GetString(41, "");

            r.SubType = (SubType)w.GetInt32(42, 0);
            r.Articles = w.GetString(43, "");
            r.Sujet = w.GetString(44, "");
            r.NbDocs = w.GetInt32(45, 0);
		}


		/// <summary>
		/// Loads the children of suivi_id whose note2 is '1'; LoadPerfectionnement's hour
		/// subqueries aggregate over these group rows. The list is wrapped in SuiviDateDetail once
		/// LoadAsync delivers it, signalled through a WaitCountEvent of count 1.
		/// </summary>
		public static void LoadSuiviDateGroupeDetail(string suivi_id, Action<List<SuiviDateDetail>> callback)
        {
            RowLoader<SuiviDateRow> rowLoad = new RowLoader<SuiviDateRow>
            {
                Sql = " FROM " + TableName +
                "  WHERE note2 is not null and note2 = '1' and t.parent_id = " + suivi_id.ToSql()
            };
            List<SuiviDateRow> perfectionnementsDetail = null;
            WaitCountEvent wce = new WaitCountEvent(1, () => { callback(perfectionnementsDetail.Select(l => new SuiviDateDetail { SuiviDate = l }).ToList()); }, true);
            LoadAsync(r => { perfectionnementsDetail = r; wce.Signal(); }, rowLoad);
        }

		/// <summary>
		/// Children of suivi_id split by value: with detailSuiviPerso only those above 0, otherwise
		/// those with 0 or null.
		/// </summary>
		public static void LoadSuiviDateDetail(string suivi_id, bool detailSuiviPerso, Action<List<SuiviDateDetail>> callback)
        {
            RowLoader<SuiviDateRow> rowLoad = new RowLoader<SuiviDateRow>
            {
                Sql = " FROM " + TableName +
                "  WHERE t.parent_id = " + suivi_id.ToSql() + (detailSuiviPerso ? " and coalesce(value,0) > 0 ":" and coalesce(value,0) = 0")
            };
            List<SuiviDateRow> perfectionnementsDetail = null;
            WaitCountEvent wce = new WaitCountEvent(1, () => { callback(perfectionnementsDetail.Select(l => new SuiviDateDetail { SuiviDate = l }).ToList()); }, true);
            LoadAsync(r => { perfectionnementsDetail = r; wce.Signal(); }, rowLoad);
        }

		/// <summary>
		/// Detail rows of one group: children of suivi_id that are not group rows (note2 other than
		/// '1', or null) and whose note3 points at groupeDetailId. This is the same link the hour
		/// subqueries use.
		/// </summary>
		public static void LoadPerfDetail(string suivi_id, string groupeDetailId, Action<List<SuiviDateDetail>> callback)
        {
            RowLoader<SuiviDateRow> rowLoad = new RowLoader<SuiviDateRow>
            {
                Sql = " FROM " + TableName +
                "  WHERE (note2 <> '1' or note2 is null) and t.parent_id = " + suivi_id.ToSql() + " and t.note3 = " + groupeDetailId.ToSql()
            };
            List<SuiviDateRow> perfectionnementsDetail = null;
            WaitCountEvent wce = new WaitCountEvent(1, () => { callback(perfectionnementsDetail.Select(l => new SuiviDateDetail { SuiviDate = l }).ToList()); }, true);
            LoadAsync(r => { perfectionnementsDetail = r; wce.Signal(); }, rowLoad);
        }

		/// <summary>
		/// Computes the due date by adding Unite units of Frequence to DateDate, or to the
		/// recognition date for recurring frequencies. Mois with 6 gives six months later, and
		/// Semaine with 2 gives 14 days later. A missing Frequence gives MinValue and NA gives
		/// MaxValue. A recurring suivi that already has a DateDate gives MinValue.
		/// </summary>
		public DateTime? GetDatePrevueCalc(DateTime? dateReconnaissance = null)
		{
            if (dateReconnaissance == null) dateReconnaissance = DateReconnaissance;
            if (Frequence == null) return DateTime.MinValue;
			Frequence freq = (Frequence)Frequence;
            if (freq == SyvoRio.Models.Data.Frequence.NA) return DateTime.MaxValue;
			bool rec = freq == SyvoRio.Models.Data.Frequence.AnneeRec || freq == SyvoRio.Models.Data.Frequence.JourRec || freq == SyvoRio.Models.Data.Frequence.MoisRec || freq == SyvoRio.Models.Data.Frequence.SemaineRec;
            // After the start date is chosen, each recurring frequency steps like its plain
            // counterpart.
            if (freq == SyvoRio.Models.Data.Frequence.AnneeRec)
                freq = SyvoRio.Models.Data.Frequence.Annee;
            else if (freq == SyvoRio.Models.Data.Frequence.JourRec)
                freq = SyvoRio.Models.Data.Frequence.Jour;
            else if (freq == SyvoRio.Models.Data.Frequence.MoisRec)
                freq = SyvoRio.Models.Data.Frequence.Mois;
            else if (freq == SyvoRio.Models.Data.Frequence.SemaineRec)
                freq = SyvoRio.Models.Data.Frequence.Semaine;
			DateTime? date = DateDate;
            DateTime dte = date.Value;
			if (rec) 
			{
				if (DateDate != DateTime.MinValue)
						return DateTime.MinValue;

                 // A recurring suivi without a DateDate starts from the recognition date, when one
                 // is known.
                 if (dateReconnaissance != null)
                        dte = dateReconnaissance.Value;
			}
			if (dte != DateTime.MinValue)
			{
                // A null Unite returns the start date. For recurring rows whose recognition date
                // is on or after the fixed cutoff, Formation rows outside the two DevEnfant sub
                // types also return the start date; the rest fall through to the step below.
                if ((Unite == null ) || (rec && dateReconnaissance != null && dateReconnaissance.Value >= new DateTime(2014,4,1)))
                {

                    if (((Unite == null ) || (rec && dateReconnaissance != null && dateReconnaissance.Value >= new DateTime(2014,4,1) && SuiviType == SyvoRio.Models.Data.SuiviType.Formation && SubType != SubType.DevEnfantAss && SubType != SubType.DevEnfantRempl)))
                        return dte;
                 if ((Unite == null ) || (rec && dateReconnaissance != null  && dateReconnaissance.Value < new DateTime(2014,4,1) && SuiviType == SyvoRio.Models.Data.SuiviType.Formation && (SubType == SubType.DevEnfantRempl || SubType == SubType.DevEnfantAss)))
                        return new DateTime(2014,9,30);
                }
				
				if (freq == SyvoRio.Models.Data.Frequence.Annee)
					return dte.AddYears(Unite.Value);
				if (freq == SyvoRio.Models.Data.Frequence.Mois)
					return dte.AddMonths(Unite.Value);
				if (freq == SyvoRio.Models.Data.Frequence.Jour)
					return dte.AddDays(Unite.Value);
				if (freq == SyvoRio.Models.Data.Frequence.Semaine)
					return dte.AddDays(Unite.Value * 7);
			}
			// Reached when the start date is MinValue or the frequency has no step.
			return DateTime.MinValue; 
		}

        /// <summary>
        /// Public path for raising a change notification from outside the row; both methods forward
        /// to OnNotify.
        /// </summary>
        public void RaisePropertyChangedPublic(string property)
        {
            RaisePropertyChanged(property);
        }
        public void RaisePropertyChanged(string property)
        {
            OnNotify(property);
        }

        /// <summary>
        /// Built anew on each read. It is null without DocumentIdCalc, otherwise GetDoc.aspx under
        /// RootUrl with the document id and a fresh random rnd value.
        /// </summary>
        public Uri DocumentDownloadUri
        {
            get
            {
                string hostName = SyvoRioUrl.RootUrl + "/GetDoc.aspx";
                return string.IsNullOrEmpty(DocumentIdCalc) ? null : new Uri(hostName + "?db=" + "syvorio_groupe" + "&id=" + DocumentIdCalc + "&rnd=" + new Random().Next(int.MaxValue), UriKind.Absolute);
            }
        }
        /// <summary>
        /// Collapsed when there is no DocumentIdCalc or when Job equals 1.
        /// </summary>
        public System.Windows.Visibility DocumentVisibility
        {
            get
            {
                return string.IsNullOrEmpty(DocumentIdCalc) || Job == 1 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Visible only for AssRespCivile rows.
        /// </summary>
        public System.Windows.Visibility AssuranceVisibility
        {
            get
            {
                return SuiviType == SuiviType.AssRespCivile ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Notifies the three properties computed from Traiter.
        /// </summary>
        void OnTraiterChanged(int oldValue, int newValue)
        {
            OnNotify("TraiterDesc");
            OnNotify("Delay");
            OnNotify("DelayDesc");
        }
        #endregion

        #region Record
        /// <summary>
        /// Value-type storage for one row. The first 34 fields mirror the SelectClause columns and
        /// are persisted; the fields from NomMF on come from joined columns or calculations. Each
        /// assignment copies every field, which is what keeps _backup and _original independent of
        /// later edits.
        /// </summary>
        struct SuiviDateRecord
        {
            public int? BcEmailId;
            public int? BcId;
            public string Date;
            public DateTime? DateD;
            public string DateReelle;
            public DateTime? DateReelleCalc;
            public DateTime? DateReelleD;
            public DateTime? DateStatut;
            public string DocumentId;
            public string Id;
            public int? InstallationId;
            public int? Job;
            public string MfId;
            public DateTime? ModifieLe;
            public string Note;
            public string Note2;
            public string Note3;
            public string Note4;
            public string Note5;
            public string NoArticle;
            public string ParentId;
            public string PersonneId;
            public int RappelCount;
            public int RappelCounter;
            public int? RsgEmailId;
            public string SuiviId;
            public int? SuiviTypeCalc;
            public int Traiter;
            public int? Type1;
            public int Unique;
            public string UsagerId;
            public float? Value;
            public int? Visibilite;
            public string Watchguard;
            public string NomMF;
            public string SuiviTitre;
            public SubType SubType;
            public string NomPrenom;
            public string Articles;
            public string Sujet;
            public int? Frequence;
            public int? FrequenceRappel;
            public SuiviType SuiviType;
            public int NbDocs;
            public int? Unite;
            public int? UniteRappel;
            public DateTime? DateReconnaissance;
            public DateTime? DateRappelDB;
            public string DocumentIdCalc;
            public double? Heure;
            public double? HeurePrec;
            public double? HeurePrePrec;
            public bool Perfectionnement;
            public bool HeureBeforeStart;
            public bool HeurePrecBeforeStart;
            public bool HeurePrePrecBeforeStart;
            public bool Diplome;
            public bool Paye;
            public bool PayePrec;
            public bool PayePrePrec;
            public double? ProgEducDevEnfantHeure;
            public double? ProgEducDevEnfantHeurePrec;
            public double? ProgEducDevEnfantHeurePrePrec;
            public double? MinProgEducDevEnfantHeure;
            public double? MinProgEducDevEnfantHeurePrec;
            public double? MinProgEducDevEnfantHeurePrePrec;
            public int AnneeRef;
        }
        #endregion
    }
}
