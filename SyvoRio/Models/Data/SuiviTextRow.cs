/*
 * Maps one row of the suivi_text table to an editable, validating object and builds the SQL text
 * that loads, inserts, updates and deletes it through WebCommand. Column values live in a private
 * SuiviTextRecord struct held twice: _current is what the properties read and write, and _original
 * is the last state read from or saved to the server, which supplies the key for UPDATE. BeginEdit
 * copies _current into a boxed backup that CancelEdit restores. IsProcessing turns away a second
 * save or delete while one is pending. A row whose RowState is Detached is inserted on save; any
 * other row that is not deleted is updated.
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
    public class SuiviTextRow : Row,IEditableObject
    {
        public const int FieldCount = 2;
        /// <summary>
        /// LoadAsync reads ordinal 0 as suivi_date_id and ordinal 1 as texte, so a custom Select
        /// must keep these two columns first and in this order.
        /// </summary>
        public const string SelectClause = "SELECT t.suivi_date_id,t.texte";
        /// <summary>
        /// TableName carries the alias t that SelectClause refers to, while RealTableName has no
        /// alias and is used in INSERT, UPDATE and DELETE.
        /// </summary>
        public static string TableName;
        public static string RealTableName;
        /// <summary>
        /// Held as object so that null can mean no edit is in progress, which a struct field could
        /// not express.
        /// </summary>
        private Object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// Because the record is a struct, assigning it to _backup or _original copies the values,
        /// so later property sets on _current leave those snapshots unchanged.
        /// </summary>
        private SuiviTextRecord _current;
        private SuiviTextRecord _original;
        
        static SuiviTextRow()
        {
            TableName = "suivi_text t";
            RealTableName = "suivi_text";
        }

        public SuiviTextRow()
        {
            // An empty row has a null SuiviDateId, so it reports the mandatory-field error from
            // the start.
            this.Validate();
        }

        public void BeginEdit()
        {
            // A nested BeginEdit keeps the first snapshot, so CancelEdit returns to the state
            // before the outermost edit.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }
        
        public void CancelEdit()
        {
            if (_backup == null) return;	
            _current = (SuiviTextRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            // Errors are recomputed for the restored values, and the empty property name tells
            // bindings that every property may have changed.
            Validate();
            OnNotify("");
        }
        
        public void DeleteAsync(Action callback)
        {
            // A call made while busy returns without running the callback.
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand { CommandText = "DELETE FROM "+RealTableName+" WHERE `suivi_date_id` = " + _current.SuiviDateId.ToSql() };
            command.ExecuteNonQuery(
            delegate(WebResult<int> result)
            {
                // On failure IsProcessing is reset so the row can be retried, RowState stays as it
                // was and the exception propagates without the callback running.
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
        
        public static void LoadAsync(Action<List<SuiviTextRow>> callback, RowLoader<SuiviTextRow> rowLoader = null)
        {
            var select = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
            // With Distinct set, SELECT t.suivi_date_id,t.texte becomes SELECT DISTINCT
            // t.suivi_date_id,t.texte.
            select = select.Replace("SELECT",((rowLoader != null) && rowLoader.Distinct)?"SELECT DISTINCT":"SELECT");
            // rowLoader.Sql replaces the whole FROM part, so it must begin with its own FROM, as
            // the single-row LoadAsync below does.
            var sql = select + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);
            var com = new WebCommand { CommandText = sql,IsSynchronizedWithDispatcher = false};
            com.ExecuteReader(
            delegate(WebResult<WebReader> result)
            {
                var list = new List<SuiviTextRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Loaded rows start as Inserted, so a later SaveAsync issues an UPDATE
                        // rather than an INSERT.
                        var item = new SuiviTextRow {
                            RowState = RowState.Inserted,
                            _current = new SuiviTextRecord {
	                            SuiviDateId = reader.GetString(0),
	                            Texte = reader.IsDbNull(1)?null:reader.GetString(1),
                            }
                        };
                        // The selector runs before IsDirty is cleared, so whatever it assigns does
                        // not count as an unsaved change.
                        if (selector != null) selector(reader, item);
                        item.Validate();
                        item.IsDirty = false;
                        item._original = item._current;
                        list.Add(item);
                    }
                }
                // The command is not synchronized with the dispatcher, so the finished list is
                // posted to the UI dispatcher explicitly.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { callback(list); });
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
            // A clean row or a deleted row completes at once, with no server call.
            if (!IsDirty) { if (callback != null) callback(); return; }
            if (RowState == RowState.Deleted) { if (callback != null) callback(); return; }
            IsProcessing = true;
            var command = new WebCommand();
            if (RowState == RowState.Detached)
            {
                command.CommandText = "INSERT INTO "+RealTableName+" (`suivi_date_id`,`texte`) VALUES ("+_current.SuiviDateId.ToSql()+","+_current.Texte.ToSql()+")";
            }
            else
            {
                // The WHERE clause uses the key from _original, so changing SuiviDateId from A to
                // B rewrites the row stored under A.
                command.CommandText = "UPDATE "+RealTableName+" SET `suivi_date_id`=" + _current.SuiviDateId.ToSql()
						+",`texte`=" + _current.Texte.ToSql()
					+" WHERE `suivi_date_id` = " + _original.SuiviDateId.ToSql();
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
            if (string.IsNullOrWhiteSpace(SuiviDateId)) AddError("SuiviDateId", ErrorResources.MandatoryField);
            if (SuiviDateId != null && SuiviDateId.Length > Math.Min(Int32.MaxValue, 255)) AddError("SuiviDateId", string.Format(ErrorResources.ContentToLong, 255));
            if (Texte != null && Texte.Length > Math.Min(Int32.MaxValue, UInt32.MaxValue)) AddError("Texte", string.Format(ErrorResources.ContentToLong, UInt32.MaxValue));
        }

#region Columns
	
		[Display(AutoGenerateField = false)]
		public string SuiviDateId
		{
			get { return _current.SuiviDateId; }
			set
			{
				// Null and the empty string count as the same value, so setting an empty string on
				// a null field neither marks the row dirty nor raises a notification.
				if ((_current.SuiviDateId ?? "") == (value ?? "")) return;
				if ((_current.SuiviDateId=="" ?null:_current.SuiviDateId) == (value=="" ?null:value)) return;				
				var old = _current.SuiviDateId;
				_current.SuiviDateId = value;
				IsDirty = true;
                // Only this property's errors are recomputed, using the same rules as Validate.
                ClearErrors("SuiviDateId");
                if (string.IsNullOrWhiteSpace(SuiviDateId)) AddError("SuiviDateId", ErrorResources.MandatoryField);
                if (SuiviDateId != null && SuiviDateId.Length > Math.Min(Int32.MaxValue, 255)) AddError("SuiviDateId", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("SuiviDateId");
			}
		}
	
		[Display(AutoGenerateField = false)]
		public string Texte
		{
			get { return _current.Texte; }
			set
			{
				if ((_current.Texte ?? "") == (value ?? "")) return;
				if ((_current.Texte=="" ?null:_current.Texte) == (value=="" ?null:value)) return;				
				var old = _current.Texte;
				_current.Texte = value;
				IsDirty = true;
                ClearErrors("Texte");
                if (Texte != null && Texte.Length > Math.Min(Int32.MaxValue, UInt32.MaxValue)) AddError("Texte", string.Format(ErrorResources.ContentToLong, UInt32.MaxValue));
				OnNotify("Texte");
			}
		}
	
#endregion
#region Structure
    private struct SuiviTextRecord
    {
		public string SuiviDateId;
		public string Texte;	
    }
#endregion		
#region Query
	/// <summary>
	/// FirstOrDefault hands the callback null when no row has that id.
	/// </summary>
	public static void LoadAsync(string id, Action<SuiviTextRow> callback)
	{
		var rowLoader = new RowLoader<SuiviTextRow> {
			Sql = " FROM " + TableName + " WHERE suivi_date_id = " + id.ToSql()
		};
		LoadAsync(list => callback(list.FirstOrDefault()), rowLoader);		
	}
#endregion		
	}
}
