/*
 * Maps one row of horaire_sondage_reponse to a bindable object, and keeps its column values in a
 * private struct. Loads build SQL from SelectClause plus a FROM/WHERE tail, read each row into a
 * clean Inserted instance and post the list to the UI dispatcher. Saves issue an INSERT or an
 * UPDATE, and a full copy of the last stored record in _original supplies the Id that the UPDATE
 * matches. One loader appends a computed name column that is read into EnfantNomPrenom, a display
 * value that is never written back. Validate and the string setters report required and
 * 255-character errors on the text columns.
 */
#pragma warning disable 414, 649
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyvoRio.Models.Data
{
    public class HoraireSondageReponseRow : Row, IEditableObject
    {
        public const int FieldCount = 6;
        public const string SelectClause = "SELECT t.date_reponse,t.horaire_sondage_id,t.id,t.note,t.parent_id,t.personne_id";

        public static void LoadPeriodeAsync(int bcId, int horairePeriodeId, Action<List<HoraireSondageReponseRow>> callback)
        {
            // The joins restrict answers to horaire_sondage rows of type 2 in the given period and
            // to personne rows with the given bcId. Only SelectClause columns are returned, so no
            // selector is needed.
            var rowLoader = new RowLoader<HoraireSondageReponseRow> { Sql = " FROM " + TableName + " JOIN horaire_sondage hs ON t.horaire_sondage_id = hs.id AND hs.type = 2 JOIN personne p on t.personne_id = p.id and p.bc_id = " + bcId.ToSql() + " WHERE hs.horaire_periode_id = " + horairePeriodeId.ToSql() };
            LoadAsync(callback, rowLoader);
        }

        public static void LoadAsync(int bcId, int sondageId, Action<List<HoraireSondageReponseRow>> callback)
        {
            // The tail starts with a comma because it is appended directly after SelectClause,
            // which adds the concatenated name as a seventh column at index 6 for LoadEnfant.
            // COALESCE turns a missing part into an empty string: nom null and prenom "X" gives "
            // X".
            var rowLoader = new RowLoader<HoraireSondageReponseRow> { Selector = LoadEnfant, Sql = ", CONCAT(COALESCE(p.nom, ''), ' ', COALESCE(p.prenom, '')) FROM " + TableName + " JOIN personne p on t.personne_id = p.id and p.bc_id = " + bcId.ToSql() + " WHERE t.horaire_sondage_id = " + sondageId.ToSql() };
            LoadAsync(callback, rowLoader);
        }

		/// <summary>
		/// Runs as the selector for each row and reads index 6, a column that exists only when the
		/// name-concatenating tail above is used.
		/// </summary>
		private static void LoadEnfant(WebReader w, HoraireSondageReponseRow r)
		{
			r.EnfantNomPrenom = w.GetString(6, "");
		}
		/// <summary>
		/// Display-only: the setter neither marks the row dirty nor validates, and the column is
		/// not part of INSERT or UPDATE.
		/// </summary>
		public string EnfantNomPrenom
		{
		    get { return _current.EnfantNomPrenom; }
		    set
		    {
		        if (_current.EnfantNomPrenom == value) return;
		        _current.EnfantNomPrenom = value;
		        OnNotify("EnfantNomPrenom");
		    }
		}

        private object _backup;
        private bool _backupIsDirty;
        private HoraireSondageReponseRecord _current;
        /// <summary>
        /// A copy of the record as last loaded or saved. UPDATE matches on its Id, so a changed Id
        /// can be written.
        /// </summary>
        private HoraireSondageReponseRecord _original;

        public static string TableName;
        public static string RealTableName;
		 
        static HoraireSondageReponseRow()
        {
            TableName = "horaire_sondage_reponse t";
            RealTableName = "horaire_sondage_reponse";
        }

        public HoraireSondageReponseRow()
        {
            Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, which holds a boxed copy of the struct
            // that later setter changes do not reach.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;
            _current = (HoraireSondageReponseRecord) _backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            // After restoring, Validate rebuilds the errors, and the empty name refreshes every
            // bound property.
            OnNotify("");
        }

        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            // If the read fails, IsProcessing is reset before the exception is rethrown, so
            // RowState, IsDirty and the callback stay untouched.
            cmd.ExecuteNonQuery(result => { try { result.ReadResult(); } catch { IsProcessing = false; throw; } // rows affected ignored
				RowState = RowState.Deleted; IsProcessing = false; IsDirty = false; if (callback != null) callback(); });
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

        public static void LoadAsync(Action<List<HoraireSondageReponseRow>> callback, RowLoader<HoraireSondageReponseRow> rowLoader = null)
        {
	        var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
	        select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A loader's Sql replaces the default FROM clause entirely, so it must start with its
            // own FROM, or with extra columns followed by FROM as in the name loader.
            var sql = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result => {
				var reader = result.ReadResult();
                try
                {
					var list = new List<HoraireSondageReponseRow>();
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
                    {
					// DateReponse, ParentId and PersonneId are read without a null check, while
					// HoraireSondageId and Note map DBNull to null. The Inserted state makes a
					// later save issue an UPDATE.
					var data = new HoraireSondageReponseRow { RowState = RowState.Inserted, _current = new HoraireSondageReponseRecord
					{
					   DateReponse = reader.GetDateTime(0),
					   HoraireSondageId = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1),
					   Id = reader.GetInt32(2),
					   Note = reader.IsDbNull(3) ? null : reader.GetString(3),
					   ParentId = reader.GetString(4),
					   PersonneId = reader.GetString(5),
					}};
					if (selector != null) selector(reader, data);
					data.Validate();
					data.IsDirty = false;
					// Taken after the selector and IsDirty reset, so the snapshot holds the loaded
					// Id and any selector values.
					data._original = data._current;
						list.Add(data);
					};
					// The command runs with IsSynchronizedWithDispatcher false, so the list is
					// posted to the UI thread here. If reading throws, the reader is still
					// disposed and the callback is never called.
					Deployment.Current.Dispatcher.BeginInvoke(()=>callback(list));
				}
                finally
                {
                    if (reader != null)
						reader.Dispose();
                }
			});
        }

        public void SaveAsync(Action callback)
        {
			if (IsProcessing) return;
			// A clean or deleted row completes at once: the callback runs synchronously and the
			// server is not contacted.
			if (!IsDirty) { if (callback != null) callback(); return; };
			if (RowState == RowState.Deleted) { if (callback != null) callback(); return; };
			
			IsProcessing = true;
			var cmd = new WebCommand();
			if (RowState == RowState.Detached)
			{
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`date_reponse`,`horaire_sondage_id`,`id`,`note`,`parent_id`,`personne_id`) VALUES (" 
					 + _current.DateReponse.ToSql() + "," 
					 + _current.HoraireSondageId.ToSql() + "," 
					 + _current.Id.ToSql() + "," 
					 + _current.Note.ToSql() + "," 
					 + _current.ParentId.ToSql() + "," 
					 + _current.PersonneId.ToSql() + ");SELECT LAST_INSERT_ID();"
;
				// The returned id goes through the Id setter, and then _original copies _current
				// as it stands when the callback runs, so later updates match that id.
				cmd.ExecuteScalar(result => { try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; } _original = _current; RowState = RowState.Inserted; IsProcessing = false; IsDirty = false; if (callback != null) callback(); });
			}
			else
			{
				cmd.CommandText = "UPDATE " + RealTableName + " SET `date_reponse`=" + _current.DateReponse.ToSql() + ",`horaire_sondage_id`=" + _current.HoraireSondageId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`parent_id`=" + _current.ParentId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql()  + " WHERE `id` = " + _original.Id.ToSql();
				// Captured before sending, so _original records exactly what the UPDATE wrote,
				// even if properties change while the command runs.
				var saved = _current;
				cmd.ExecuteNonQuery(result => { try { result.ReadResult(); } catch { IsProcessing = false; throw; } // rows affected ignored
				 _original = saved;
				 RowState = RowState.Inserted; IsProcessing = false; IsDirty = false; if (callback != null) callback(); });
			}
        }
        
        public override void Validate()
        {
            base.Validate();
            // Math.Min(int.MaxValue, 255) is 255, so a 256-character Note adds ContentToLong
            // formatted with 255.
            if (Note != null && Note.Length > Math.Min(int.MaxValue, 255)) AddError("Note", string.Format(ErrorResources.ContentToLong, 255));
            // The required and length checks are independent: a ParentId of 300 spaces gets both
            // the MandatoryField and the ContentToLong error.
            if (string.IsNullOrWhiteSpace(ParentId)) AddError("ParentId", ErrorResources.MandatoryField);
            if (ParentId != null && ParentId.Length > Math.Min(int.MaxValue, 255)) AddError("ParentId", string.Format(ErrorResources.ContentToLong, 255));
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }
        
        #region Public Properties

        [Display(AutoGenerateField = false)]
        public DateTime DateReponse
        {
            get
            {
                return _current.DateReponse;
            }
            set
            {
                if (_current.DateReponse == value) return;
                var oldValue = _current.DateReponse;
                _current.DateReponse = value;
                IsDirty = true;
                 ClearErrors("DateReponse");
                OnNotify("DateReponse");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? HoraireSondageId
        {
            get
            {
                return _current.HoraireSondageId;
            }
            set
            {
                if (_current.HoraireSondageId == value) return;
                var oldValue = _current.HoraireSondageId;
                _current.HoraireSondageId = value;
                IsDirty = true;
                 ClearErrors("HoraireSondageId");
                OnNotify("HoraireSondageId");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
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

        [Display(AutoGenerateField = false)]
        public string Note
        {
            get
            {
                return _current.Note;
            }
            set
            {
                // Null and "" count as the same value, so switching between them neither marks the
                // row dirty nor raises a notification. Example: with current null and value "",
                // both sides become "" and the setter returns.
                if ((_current.Note ?? "") == (value ?? "")) return;
                if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;
                var oldValue = _current.Note;
                _current.Note = value;
                IsDirty = true;
                 ClearErrors("Note");
                // Reapplies the Validate rule for this field as soon as the value is set, so the
                // error appears without a full Validate call.
                if (Note != null && Note.Length > Math.Min(int.MaxValue, 255)) AddError("Note", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Note");
            }
        }

        [Display(AutoGenerateField = false)]
        public string ParentId
        {
            get
            {
                return _current.ParentId;
            }
            set
            {
                if ((_current.ParentId ?? "") == (value ?? "")) return;
                if ((_current.ParentId == "" ? null : _current.ParentId) == (value == "" ? null : value)) return;
                var oldValue = _current.ParentId;
                _current.ParentId = value;
                IsDirty = true;
                 ClearErrors("ParentId");
                // Because of the early return above, changing null to "" adds no error here, but
                // Validate still reports the empty ParentId as missing.
                if (string.IsNullOrWhiteSpace(ParentId)) AddError("ParentId", ErrorResources.MandatoryField);
                if (ParentId != null && ParentId.Length > Math.Min(int.MaxValue, 255)) AddError("ParentId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("ParentId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get
            {
                return _current.PersonneId;
            }
            set
            {
                if ((_current.PersonneId ?? "") == (value ?? "")) return;
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                 ClearErrors("PersonneId");
                if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        #endregion Public Properties

		/// <summary>
		/// A struct, so assignment copies every field; BeginEdit, CancelEdit and the _original
		/// snapshots rely on this.
		/// </summary>
		private struct HoraireSondageReponseRecord
		{
			public string EnfantNomPrenom;
			public DateTime DateReponse;
			public int? HoraireSondageId;
			public int Id;
			public string Note;
			public string ParentId;
			public string PersonneId;
		}
    }
}
