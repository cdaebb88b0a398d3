/*
 * Maps rows of the rappel_bc table to an editable, validating object whose values live in a
 * private struct, and reads and writes them by building SQL text that is sent through WebCommand.
 * LoadAsync reads rows by column position, records each row's key pair (bc_id, rappel_id) and
 * hands the list back on the UI dispatcher. SaveAsync sends an INSERT or an UPDATE depending on
 * RowState, and DeleteAsync removes the row by key. BeginEdit and CancelEdit take and restore a
 * copy of the struct. IsProcessing blocks overlapping save or delete calls on the same row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class RappelBcRow : Row, IEditableObject
	{
		/// <summary>
		/// Equals the number of columns in SelectClause and of reader positions 0 to 9 read in
		/// LoadAsync.
		/// </summary>
		public const int FieldCount = 10;

		/// <summary>
		/// LoadAsync reads columns by position, so this column order must match the
		/// GetInt32/GetString indexes there.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.frequence_rappel,t.rappel_id,t.send_type,t.statut,t.sujet,t.template,t.template2,t.type,t.unite_rappel";
		private RappelBcRecord _current;
		/// <summary>
		/// TableName carries the alias "t" that SelectClause's "t." prefixes need. RealTableName
		/// has no alias and is used in DELETE, INSERT and UPDATE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;
		/// <summary>
		/// Holds a boxed copy of the record while an edit is open; null means no edit is in
		/// progress.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// Key values as last loaded or saved. UPDATE uses them in its WHERE clause, so editing
		/// BcId or RappelId still targets the stored row.
		/// </summary>
		private int _originalBcId;
		private int _originalRappelId;

		static RappelBcRow()
		{
			TableName = "rappel_bc t";
			RealTableName = "rappel_bc";
		}

		public RappelBcRow()
		{
			Validate();
		}

		public void BeginEdit()
		{
			if (_backup != null) return;
			// RappelBcRecord is a struct, so this stores a copy, and later property sets do not
			// change the snapshot.
			_backup = _current;
			_backupIsDirty = IsDirty;
			// Calls the base hook directly, because this class overrides OnBeginEdit with an empty
			// body.
			base.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null) return;
			// Restores only the field values. The original key pair is left as it was.
			_current = (RappelBcRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;
			var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `bc_id` = " + _current.BcId.ToSql() + " AND `rappel_id` = " + _current.RappelId.ToSql() };
			cmd.ExecuteNonQuery(result => {
				// On failure, IsProcessing is cleared so the call can be retried, and the error is
				// rethrown. RowState and IsDirty stay unchanged and the callback is not run.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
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
			if (RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(Action<List<RappelBcRow>> callback, RowLoader<RappelBcRow> rowLoader = null)
		{
			string clause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			// Replaces every "SELECT" in the clause. For example, with Distinct set, "SELECT
			// t.bc_id,..." becomes "SELECT DISTINCT t.bc_id,...".
			clause = clause.Replace("SELECT", (rowLoader == null || rowLoader.Distinct == false) ? "SELECT" : "SELECT DISTINCT");
			// A loader's Sql replaces the whole FROM part, so it must supply its own " FROM ..."
			// text, as the bc overload below does.
			var sql = clause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			// The result callback does not run on the dispatcher, which is why the list is passed
			// back through Dispatcher.BeginInvoke.
			var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			cmd.ExecuteReader(result => {
				var reader = result.ReadResult();
				var list = new List<RappelBcRow>();
				var selector = rowLoader == null ? null : rowLoader.Selector;
				try
				{
					while (reader.Read())
					{
						// Loaded rows are marked Inserted, so a later SaveAsync sends an UPDATE,
						// not an INSERT.
						var row = new RappelBcRow { RowState = RowState.Inserted };
						var record = new RappelBcRecord();
						record.BcId = reader.GetInt32(0);
						record.FrequenceRappel = reader.IsDbNull(1) ? (int?)null : reader.GetInt32(1);
						record.RappelId = reader.GetInt32(2);
						record.SendType = reader.GetInt32(3);
						record.Statut = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4);
						record.Sujet = reader.IsDbNull(5) ? null : reader.GetString(5);
						record.Template = reader.IsDbNull(6) ? null : reader.GetString(6);
						record.Template2 = reader.IsDbNull(7) ? null : reader.GetString(7);
						record.Type = reader.IsDbNull(8) ? (int?)null : reader.GetInt32(8);
						record.UniteRappel = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9);
						row._current = record;
						row._originalBcId = record.BcId;
						row._originalRappelId = record.RappelId;
						// The selector can read extra columns or adjust the row. It runs before
						// Validate and before IsDirty is reset, so its changes do not leave the
						// row dirty.
						if (selector != null)
							selector(reader, row);
						row.Validate();
						row.IsDirty = false;
						list.Add(row);
					}
				}
				finally
				{
					// The reader is disposed even if Read throws. In that case the callback is
					// never called.
					if (reader != null) reader.Dispose();
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			// A call made while a command is running is dropped and its callback is not invoked.
			if (IsProcessing)
				return;
			// With nothing to save, the callback runs at once, synchronously.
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
			var cmd = new WebCommand();
			// Detached rows are inserted; rows in any other state are updated through the original
			// keys. Example: a row loaded as (5,2) with RappelId set to 3 gives "... `rappel_id`=3
			// WHERE `bc_id` = 5 AND `rappel_id` = 2".
			if (RowState == RowState.Detached)
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`frequence_rappel`,`rappel_id`,`send_type`,`statut`,`sujet`,`template`,`template2`,`type`,`unite_rappel`) VALUES (" + _current.BcId.ToSql() + "," + _current.FrequenceRappel.ToSql() + "," + _current.RappelId.ToSql() + "," + _current.SendType.ToSql() + "," + _current.Statut.ToSql() + "," + _current.Sujet.ToSql() + "," + _current.Template.ToSql() + "," + _current.Template2.ToSql() + "," + _current.Type.ToSql() + "," + _current.UniteRappel.ToSql() + ")";
			else
				cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`frequence_rappel`=" + _current.FrequenceRappel.ToSql() + ",`rappel_id`=" + _current.RappelId.ToSql() + ",`send_type`=" + _current.SendType.ToSql() + ",`statut`=" + _current.Statut.ToSql() + ",`sujet`=" + _current.Sujet.ToSql() + ",`template`=" + _current.Template.ToSql() + ",`template2`=" + _current.Template2.ToSql() + ",`type`=" + _current.Type.ToSql() + ",`unite_rappel`=" + _current.UniteRappel.ToSql() + " WHERE `bc_id` = " + _originalBcId.ToSql() + " AND `rappel_id` = " + _originalRappelId.ToSql();
			// The keys are captured before sending, so the original keys become the values that
			// were actually written, even if the properties change while the command is in flight.
			var savedBcId = _current.BcId;
			var savedRappelId = _current.RappelId;
			cmd.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// After a successful INSERT, the row counts as stored, so its next save is an
				// UPDATE.
				RowState = RowState.Inserted;
				_originalBcId = savedBcId;
				_originalRappelId = savedRappelId;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null)
					callback();
			});
		}

		public override void Validate()
		{
			base.Validate();
			// Math.Min leaves the limits unchanged: 500 characters for Sujet and 16777215 for each
			// template.
			if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 500))
				AddError("Sujet", string.Format(ErrorResources.ContentToLong, 500));
			if (Template != null && Template.Length > Math.Min(int.MaxValue, 16777215))
				AddError("Template", string.Format(ErrorResources.ContentToLong, 16777215));
			if (Template2 != null && Template2.Length > Math.Min(int.MaxValue, 16777215))
				AddError("Template2", string.Format(ErrorResources.ContentToLong, 16777215));
		}

		[Display(AutoGenerateField=false)]
		public int BcId { get { return _current.BcId; }
			// Only a real change sets IsDirty, clears this property's errors and raises the
			// notification.
			set { if (_current.BcId != value) { var oldValue = _current.BcId; _current.BcId = value; IsDirty = true; ClearErrors("BcId"); OnNotify("BcId"); } } 
		}

		[Display(AutoGenerateField=false)]
		public int? FrequenceRappel { get { return _current.FrequenceRappel; }
			set { if (_current.FrequenceRappel != value) { var oldValue = _current.FrequenceRappel; _current.FrequenceRappel = value; IsDirty = true; ClearErrors("FrequenceRappel"); OnNotify("FrequenceRappel"); } } 
		}

		[Display(AutoGenerateField=false)]
		public int RappelId { get { return _current.RappelId; }
			set { if (_current.RappelId != value) { var oldValue = _current.RappelId; _current.RappelId = value; IsDirty = true; ClearErrors("RappelId"); OnNotify("RappelId"); } } 
		}

		[Display(AutoGenerateField=false)]
		public int SendType { get { return _current.SendType; }
			set { if (_current.SendType != value) { var oldValue = _current.SendType; _current.SendType = value; IsDirty = true; ClearErrors("SendType"); OnNotify("SendType"); } } 
		}

		[Display(AutoGenerateField=false)]
		public int? Statut { get { return _current.Statut; }
			set { if (_current.Statut != value) { var oldValue = _current.Statut; _current.Statut = value; IsDirty = true; ClearErrors("Statut"); OnNotify("Statut"); } } 
		}

		[Display(AutoGenerateField=false)]
		public string Sujet { get { return _current.Sujet; }
			// Null and "" count as equal. Setting "" on a null Sujet, or null on "", changes
			// nothing and leaves IsDirty as it was. Unlike the int setters, this setter checks the
			// length limit again after the assignment.
			set { if ((_current.Sujet ?? "") != (value ?? "") && (_current.Sujet == "" ? null : _current.Sujet) != (value == "" ? null : value)) { var oldValue = _current.Sujet; _current.Sujet = value; IsDirty = true; ClearErrors("Sujet"); if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 500)) AddError("Sujet", string.Format(ErrorResources.ContentToLong, 500)); OnNotify("Sujet"); } } 
		}

		[Display(AutoGenerateField=false)]
		public string Template { get { return _current.Template; }
			// Follows the same null-or-empty comparison and length check as Sujet, with the
			// 16777215 limit.
			set { if ((_current.Template ?? "") != (value ?? "") && (_current.Template == "" ? null : _current.Template) != (value == "" ? null : value)) { var oldValue = _current.Template; _current.Template = value; IsDirty = true; ClearErrors("Template"); if (Template != null && Template.Length > Math.Min(int.MaxValue, 16777215)) AddError("Template", string.Format(ErrorResources.ContentToLong, 16777215)); OnNotify("Template"); } } 
		}

		[Display(AutoGenerateField=false)]
		public string Template2 { get { return _current.Template2; }
			set { if ((_current.Template2 ?? "") != (value ?? "") && (_current.Template2 == "" ? null : _current.Template2) != (value == "" ? null : value)) { var oldValue = _current.Template2; _current.Template2 = value; IsDirty = true; ClearErrors("Template2"); if (Template2 != null && Template2.Length > Math.Min(int.MaxValue, 16777215)) AddError("Template2", string.Format(ErrorResources.ContentToLong, 16777215)); OnNotify("Template2"); } } 
		}

		[Display(AutoGenerateField=false)]
		public int? Type { get { return _current.Type; }
			set { if (_current.Type != value) { var oldValue = _current.Type; _current.Type = value; IsDirty = true; ClearErrors("Type"); OnNotify("Type"); } } 
		}

		[Display(AutoGenerateField=false)]
		public int? UniteRappel { get { return _current.UniteRappel; }
			set { if (_current.UniteRappel != value) { var oldValue = _current.UniteRappel; _current.UniteRappel = value; IsDirty = true; ClearErrors("UniteRappel"); OnNotify("UniteRappel"); } } 
		}

		public static void LoadAsync(int bc, Action<List<RappelBcRow>> callback)
		{
			// When bc is 99999, rows with bc_id 99999 and 88888 are both loaded. Any other value
			// filters on that exact bc_id.
			RowLoader<RappelBcRow> rowLoader = new RowLoader<RappelBcRow>{ Sql = " FROM " + TableName + " WHERE " + (bc == 99999 ? " bc_id in (99999,88888)" : " bc_id = " + bc.ToSql()) };
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Being a struct, the record is copied on assignment, and the edit snapshot relies on
		/// that.
		/// </summary>
		private struct RappelBcRecord
		{
			public int BcId;
			public int? FrequenceRappel;
			public int RappelId;
			public int SendType;
			public int? Statut;
			public string Sujet;
			public string Template;
			public string Template2;
			public int? Type;
			public int? UniteRappel;
		}
	}
}
