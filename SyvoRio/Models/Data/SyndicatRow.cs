/*
 * Maps one row of the syndicat table to an editable, validating object with six columns, keyed by
 * the integer id, and builds the SQL text that loads, inserts, updates and deletes it through
 * WebCommand. Property setters write into the private _current record and mark the row dirty.
 * _original keeps the last loaded or saved values and supplies the key for UPDATE. An insert sends
 * the row and then reads the server-generated id back into Id. A second static LoadAsync narrows
 * loading to the syndicats of one bc_id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Windows;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class SyndicatRow : Row,IEditableObject
    {
        public const int FieldCount = 6;
        /// <summary>
        /// The reader uses these ordinals directly: 0 bc_id, 1 calcul_anc, 2 id, 3 max_heure_annee,
        /// 4 nom, 5 statut.
        /// </summary>
        public const string SelectClause = "SELECT t.bc_id,t.calcul_anc,t.id,t.max_heure_annee,t.nom,t.statut";
        public static string TableName;
        public static string RealTableName;
        private Object _backup;
        private bool _backupIsDirty;
        private SyndicatRecord _current;
        /// <summary>
        /// _original.Id is the key that UPDATE matches on, so it must hold the server value of the
        /// row as last saved or loaded.
        /// </summary>
        private SyndicatRecord _original;
        
        static SyndicatRow()
        {
            TableName = "syndicat t";
            RealTableName = "syndicat";
        }

        public SyndicatRow()
        {
            // A new row runs the same checks as a loaded one. Of the column rules, only the length
            // limit on Nom is checked here.
            this.Validate();
        }

        public void BeginEdit()
        {
            // Repeated BeginEdit calls keep the first snapshot; CancelEdit restores it and
            // recomputes errors.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }
        
        public void CancelEdit()
        {
            if (_backup == null) return;	
            _current = (SyndicatRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }
        
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing) return;
            IsProcessing = true;
            // The delete is keyed on the current Id, not on _original.Id.
            var command = new WebCommand { CommandText = "DELETE FROM "+RealTableName+" WHERE `id` = " + _current.Id.ToSql() };
            command.ExecuteNonQuery(
            delegate(WebResult<int> result)
            {
                // If the server reports an error, the row stays usable for a retry, and the
                // exception propagates without the callback running.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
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
            if (RowChanged != null) RowChanged(this);
        }
        
        public static void LoadAsync(Action<List<SyndicatRow>> callback, RowLoader<SyndicatRow> rowLoader = null)
        {
            var select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT",((rowLoader != null) && rowLoader.Distinct)?"SELECT DISTINCT":"SELECT");
            // When rowLoader.Sql is set, it replaces the whole FROM part, such as the FROM and
            // WHERE built by the bc_id overload below.
            var sql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            var com = new WebCommand { CommandText = sql,IsSynchronizedWithDispatcher = false};
            com.ExecuteReader(
            delegate(WebResult<WebReader> result)
            {
                var list = new List<SyndicatRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Nullable columns become null when the database value is NULL. The id is
                        // read without that check because the Id field is not nullable.
                        var item = new SyndicatRow {
                            RowState = RowState.Inserted,
                            _current = new SyndicatRecord {
	                            BcId = reader.IsDbNull(0)?(int?)null:reader.GetInt32(0),
	                            CalculAnc = reader.IsDbNull(1)?(int?)null:reader.GetInt32(1),
	                            Id = reader.GetInt32(2),
	                            MaxHeureAnnee = reader.IsDbNull(3)?(decimal?)null:reader.GetDecimal(3),
	                            Nom = reader.IsDbNull(4)?null:reader.GetString(4),
	                            Statut = reader.IsDbNull(5)?(int?)null:reader.GetInt32(5),
                            }
                        };
                        // The selector may set extra state before validation. IsDirty is cleared
                        // afterwards, so its assignments are not unsaved changes.
                        if (selector != null) selector(reader, item);
                        item.Validate();
                        item.IsDirty = false;
                        item._original = item._current;
                        list.Add(item);
                    }
                }
                // The reader callback is not synchronized with the dispatcher, so the list is
                // posted to the UI dispatcher before calling back.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { callback(list); });
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // No server call is made for a clean or deleted row; the callback still runs.
            if (!IsDirty) { if (callback != null) callback(); return; }
            if (RowState == RowState.Deleted) { if (callback != null) callback(); return; }
            IsProcessing = true;
            var command = new WebCommand();
            if (RowState == RowState.Detached)
            {
                // The id column is sent with the current Id value, and the batch ends with SELECT
                // LAST_INSERT_ID(), whose result ExecuteScalar returns.
                command.CommandText = "INSERT INTO "+RealTableName+" (`bc_id`,`calcul_anc`,`id`,`max_heure_annee`,`nom`,`statut`) VALUES ("+_current.BcId.ToSql()+","+_current.CalculAnc.ToSql()+","+_current.Id.ToSql()+","+_current.MaxHeureAnnee.ToSql()+","+_current.Nom.ToSql()+","+_current.Statut.ToSql()+");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(delegate(WebResult<object> result) {
                    // Assigning through the Id property raises a change notification for Id. The
                    // IsDirty flag that the setter raises is cleared a few lines below.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Copied after Id is set, so later updates match on the key returned by the
                    // server.
                    _original = _current;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
                // The insert path finishes in its own callback, so it must not fall through to the
                // ExecuteNonQuery used for updates.
                return;
            }
            else
            {
                // Every column is written, including id. If Id changed from 3 to 7, the row stored
                // under id 3 receives id 7.
                command.CommandText = "UPDATE "+RealTableName+" SET `bc_id`=" + _current.BcId.ToSql()
						+",`calcul_anc`=" + _current.CalculAnc.ToSql()
						+",`id`=" + _current.Id.ToSql()
						+",`max_heure_annee`=" + _current.MaxHeureAnnee.ToSql()
						+",`nom`=" + _current.Nom.ToSql()
						+",`statut`=" + _current.Statut.ToSql()
					+" WHERE `id` = " + _original.Id.ToSql();
            }
            // _original becomes the values actually sent, even if properties change while the
            // command is pending.
            var saved = _current;
            command.ExecuteNonQuery(
            delegate(WebResult<int> result)
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public override void Validate()
        {
            base.Validate();
            // Nom is limited to 100 characters, since Math.Min(Int32.MaxValue, 100) is 100.
            if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 100)) AddError("Nom", string.Format(ErrorResources.ContentToLong, 100));
        }

#region Columns
	
		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			set
			{
				// Nullable comparison treats null and 0 as different, so setting BcId from null to
				// 0 marks the row dirty.
				if (_current.BcId == value) return;
				var old = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
                ClearErrors("BcId");
				OnNotify("BcId");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? CalculAnc
		{
			get { return _current.CalculAnc; }
			set
			{
				if (_current.CalculAnc == value) return;
				var old = _current.CalculAnc;
				_current.CalculAnc = value;
				IsDirty = true;
                ClearErrors("CalculAnc");
				OnNotify("CalculAnc");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set
			{
				if (_current.Id == value) return;
				var old = _current.Id;
				_current.Id = value;
				IsDirty = true;
                ClearErrors("Id");
				OnNotify("Id");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public decimal? MaxHeureAnnee
		{
			get { return _current.MaxHeureAnnee; }
			set
			{
				// Decimal equality compares numeric value, so setting 1.00 when 1.0 is stored
				// returns early and leaves the row clean.
				if (_current.MaxHeureAnnee == value) return;
				var old = _current.MaxHeureAnnee;
				_current.MaxHeureAnnee = value;
				IsDirty = true;
                ClearErrors("MaxHeureAnnee");
				OnNotify("MaxHeureAnnee");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string Nom
		{
			get { return _current.Nom; }
			set
			{
				// Null and the empty string count as equal, so swapping one for the other changes
				// nothing.
				if ((_current.Nom ?? "") == (value ?? "")) return;
				if ((_current.Nom=="" ?null:_current.Nom) == (value=="" ?null:value)) return;				
				var old = _current.Nom;
				_current.Nom = value;
				IsDirty = true;
                ClearErrors("Nom");
                if (Nom != null && Nom.Length > Math.Min(Int32.MaxValue, 100)) AddError("Nom", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Nom");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public int? Statut
		{
			get { return _current.Statut; }
			set
			{
				if (_current.Statut == value) return;
				var old = _current.Statut;
				_current.Statut = value;
				IsDirty = true;
                ClearErrors("Statut");
				OnNotify("Statut");
			}
		}
	
#endregion
#region Structure
    private struct SyndicatRecord
    {
		public int? BcId;
		public int? CalculAnc;
		public int Id;
		public decimal? MaxHeureAnnee;
		public string Nom;
		public int? Statut;	
    }
#endregion		
#region Query
	/// <summary>
	/// Loads every syndicat with the given bc_id; the callback receives an empty list when none
	/// match.
	/// </summary>
	public static void LoadAsync(int bcId, Action<List<SyndicatRow>> callback)
	{
		var rowLoader = new RowLoader<SyndicatRow> {
			Sql = " FROM " + TableName + " WHERE bc_id =  " + bcId.ToSql()
		};
		LoadAsync(callback, rowLoader);		
	}
#endregion		
	}
}
