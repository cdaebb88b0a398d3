/*
 * Maps rows of the reglement_section table to editable, validated objects and writes them back
 * through WebCommand SQL text. Loading reads the four columns in SelectClause order into a private
 * struct record, then marks each row clean with a matching original snapshot. SaveAsync chooses
 * INSERT for Detached rows and UPDATE otherwise, keyed on the original Id, while IsProcessing
 * blocks overlapping saves and deletes. BeginEdit, CancelEdit and EndEdit keep a struct copy so
 * grid edits can be rolled back.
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
	public class ReglementSectionRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the number of columns in SelectClause.
		/// </summary>
		public const int FieldCount = 4;

		public const string SelectClause = "SELECT t.code,t.description,t.id,t.reglement_chapitre_id";
	
		public ReglementSectionRow()
		{
			Validate();
		}
		
		public static string TableName = "reglement_section t";
		
		public static string RealTableName = "reglement_section";

		public static void LoadAsync(Action<List<ReglementSectionRow>> callback, RowLoader<ReglementSectionRow> rowLoader = null)
		{
			// An empty custom Select falls back to the default column list, so the reader indexes
			// below still line up.
			var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			// With Distinct set, "SELECT t.code,..." becomes "SELECT DISTINCT t.code,...". Replace
			// acts on every occurrence in the select text.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// Custom Sql replaces the whole FROM part, so it must carry its own FROM clause.
			var commandText = select + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			var webCommand = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false, };
			webCommand.ExecuteReader(result =>
			{
			    var list = new List<ReglementSectionRow>();
			    using (var reader = result.ReadResult())
			    {
				    var selector = rowLoader == null ? null : rowLoader.Selector;
				    while (reader.Read())
				    {
				        // Columns 0 to 3 follow SelectClause order; Id is read without a null
				        // check.
				        var row = new ReglementSectionRow { RowState = RowState.Inserted, _current = new ReglementSectionRecord
				        { 
					        Code = reader.IsDbNull(0) ? null : reader.GetString(0),
					        Description = reader.IsDbNull(1) ? null : reader.GetString(1),
					        Id = reader.GetInt32(2),
					        ReglementChapitreId = reader.IsDbNull(3) ? (int?)null : reader.GetInt32(3),
				        	} };
				        // Lets a caller read extra selected columns into the row after the four
				        // standard ones.
				        if (selector != null)
				            selector(reader, row);
				        row.Validate();
				        row.IsDirty = false;
				        // The record is a struct, so this copies the values and later edits leave
				        // the original intact.
				        row._original = row._current;
				        list.Add(row);
				    }
			    }
			    // The command is not synchronized with the dispatcher, so the callback is posted
			    // to the UI thread here.
			    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void DeleteAsync(Action callback)
		{
			// A call made while another save or delete is running returns without ever invoking
			// its callback.
			if (IsProcessing)
				return;
			IsProcessing = true;
			var webCommand = new WebCommand() { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			webCommand.ExecuteNonQuery(result =>
			{
				// On failure the flag is cleared and the exception rethrown, so the row state
				// stays unchanged and the callback is skipped.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// Clean rows and deleted rows still get their callback, but no command is sent.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}
			if (RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();
				return;
			}
			
			IsProcessing = true;
			var webCommand = new WebCommand();
			if (RowState == RowState.Detached)
			{
				webCommand.CommandText = "INSERT INTO " + RealTableName + " (`code`,`description`,`id`,`reglement_chapitre_id`) VALUES (" +
					_current.Code.ToSql() + "," +
					_current.Description.ToSql() + "," +
					_current.Id.ToSql() + "," +
					_current.ReglementChapitreId.ToSql() + ");" +
					"SELECT LAST_INSERT_ID();";
				webCommand.ExecuteScalar(result =>
				{
					// Setting Id through the property marks the row dirty. IsDirty is reset below,
					// and _original is taken afterwards so it holds the generated key.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
			else
			{
				webCommand.CommandText = "UPDATE " + RealTableName + " SET `code`=" + _current.Code.ToSql() +
					",`description`=" + _current.Description.ToSql() +
					",`id`=" + _current.Id.ToSql() +
					",`reglement_chapitre_id`=" + _current.ReglementChapitreId.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
				// Snapshot of the values actually sent, so edits made before the reply are not
				// recorded as saved.
				var saved = _current;
				webCommand.ExecuteNonQuery(result => 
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

		public override void Validate()
		{
			base.Validate();
			// Math.Min(Int32.MaxValue, 45) is simply 45.
			if (Code != null && Code.Length > Math.Min(Int32.MaxValue, 45))
				AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
			
			if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 1000))
				AddError("Description", String.Format(ErrorResources.ContentToLong, 1000));
		}

		private object _backup;
		private bool _backupIsDirty;

		private ReglementSectionRecord _current;
		private ReglementSectionRecord _original;

		[Display(AutoGenerateField = false)]
		public string Code
		{
			get { return _current.Code; }
		    set
			{
			    // Treats null and "" as equal, so changing null to "" neither marks the row dirty
			    // nor notifies.
			    if ((_current.Code??"") == (value??""))
					return;
		        if ((_current.Code == "" ? null : _current.Code) == (value == "" ? null : value))
					return;
				var oldValue = _current.Code;
			    _current.Code = value;
			    IsDirty = true;
				ClearErrors("Code");
				if (Code != null && Code.Length > Math.Min(Int32.MaxValue, 45))
					AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
				OnNotify("Code");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return _current.Description; }
		    set
			{
			    if ((_current.Description??"") == (value??""))
					return;
		        if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value))
					return;
				var oldValue = _current.Description;
			    _current.Description = value;
			    IsDirty = true;
				ClearErrors("Description");
				if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 1000))
					AddError("Description", String.Format(ErrorResources.ContentToLong, 1000));
				OnNotify("Description");
			}
		}

		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
		    set
			{
			    if (_current.Id == value)
					return;
				var oldValue = _current.Id;
			    _current.Id = value;
			    IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? ReglementChapitreId
		{
			get { return _current.ReglementChapitreId; }
		    set
			{
			    if (_current.ReglementChapitreId == value)
					return;
				var oldValue = _current.ReglementChapitreId;
			    _current.ReglementChapitreId = value;
			    IsDirty = true;
				ClearErrors("ReglementChapitreId");
				OnNotify("ReglementChapitreId");
			}
		}

		/// <summary>
		/// Loads only the sections whose reglement_chapitre_id equals the given value, using the
		/// custom FROM/WHERE path.
		/// </summary>
		public static void LoadAsync(int reglement_chapitre_id, Action<List<ReglementSectionRow>> callback)
		{
			var rowLoader = new RowLoader<ReglementSectionRow>
			{
				Sql = " FROM " + TableName + " WHERE " +"reglement_chapitre_id" + " = " + reglement_chapitre_id.ToSql(),
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Being a value type, each assignment of the record copies all four fields, which the
		/// original and backup snapshots depend on.
		/// </summary>
		private struct ReglementSectionRecord
		{
			public string Code;
			public string Description;
			public int Id;
			public int? ReglementChapitreId;
		}

		public void BeginEdit()
		{
		    // Nested BeginEdit calls keep the first snapshot.
		    if (_backup != null) return;
		    _backup = _current;
		    _backupIsDirty = IsDirty;
		    OnBeginEdit();
		}

		public void CancelEdit()
		{
		    if (_backup == null)
		        return;
		    _current = (ReglementSectionRecord)_backup;
		    _backup = null;
            // Restores the dirty flag from the start of the edit, so cancelling an edit on a clean
            // row leaves it clean again.
            IsDirty = _backupIsDirty;
			Validate();
			// An empty property name signals that every property may have changed.
			OnNotify("");
		}

		public void EndEdit()
		{
			// Keeps the current values and only drops the backup, so a later CancelEdit does
			// nothing.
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
	}
}
