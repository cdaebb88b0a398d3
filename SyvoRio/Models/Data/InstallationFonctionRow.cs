/*
 * Maps one installation_fonction row, identified by its fonction_id and installation_id pair, to a
 * bindable object that can be loaded, edited, saved and deleted. The values sit in a private
 * struct held twice: _current takes edits, and _original keeps the values last read from or
 * written to the database. UPDATE finds its row through _original's keys. LoadAsync builds a
 * SELECT, turns each reader row into a clean item marked Inserted, and hands the list back on the
 * dispatcher. SaveAsync sends INSERT for Detached rows and UPDATE for the rest, and each
 * completion callback resets IsProcessing, RowState and IsDirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class InstallationFonctionRow : Row, IEditableObject
	{
		#region Constants

		/// <summary>
		/// Matches the four columns of SelectClause, which LoadAsync reads by position 0 to 3.
		/// </summary>
		public const int FieldCount = 4;
		public const string SelectClause = "SELECT t.bc_id,t.code_paie,t.fonction_id,t.installation_id";

		#endregion

		#region Fields

		/// <summary>
		/// Holds a boxed copy of the _current struct while an edit is open, and null otherwise.
		/// Because the record is a value type, later property sets change _current and leave this
		/// copy as it was.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private InstallationFonctionRecord _current;
		private InstallationFonctionRecord _original;

		#endregion

		#region Constructors

		/// <summary>
		/// TableName carries the alias t that SelectClause's columns refer to. RealTableName is the
		/// bare name used by INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		static InstallationFonctionRow()
		{
			TableName = "installation_fonction t";
			RealTableName = "installation_fonction";
		}

		public InstallationFonctionRow()
		{
			Validate();
		}

		#endregion

		#region IEditableObject Implementations

		public void BeginEdit()
		{
			// A second BeginEdit while an edit is open is ignored, so the snapshot keeps the state
			// from the first call.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null)
				return;
			// The snapshot and the IsDirty value saved at BeginEdit are restored. Validate then
			// re-runs the length check against the restored values, and the notification goes out
			// with an empty name rather than one property.
			_current = (InstallationFonctionRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			// A call made while a save or delete is in flight returns without running the
			// callback.
			if (IsProcessing)
				return;
			IsProcessing = true;
			// The row is matched on the current fonction_id and installation_id, not on _original.
			var cmd = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `fonction_id` = " + _current.FonctionId.ToSql() + " AND `installation_id` = " + _current.InstallationId.ToSql() };
			cmd.ExecuteNonQuery(result =>
			{
				// If reading the result throws, IsProcessing is cleared before the rethrow so the
				// row can be tried again. RowState and IsDirty keep their earlier values.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public void EndEdit()
		{
			// Keeps the edits and drops the snapshot, and IsDirty stays as it is.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		#endregion

		#region Event Handlers

		private void OnRowChanged()
		{
			if (RowChanged != null) RowChanged(this);
		}

		#endregion

		#region Methods

		public static void LoadBcAsync(int bcId, Action<List<InstallationFonctionRow>> callback)
		{
			// The inner joins drop links whose installation or fonction row is missing. They also
			// keep only installations whose statut equals 208, and only links with the given
			// bc_id.
			var rowLoader = new RowLoader<InstallationFonctionRow> { Sql = " FROM " + TableName + "" +
					" join installation i on i.id = t.installation_id" +
					" and i.statut = 208" +
					" join fonction f on f.id = t.fonction_id" +
					" where t.bc_id = " + bcId.ToSql() };
			LoadAsync(callback, rowLoader);
		}
		

		public static void LoadAsync(Action<List<InstallationFonctionRow>> callback, RowLoader<InstallationFonctionRow> rowLoader = null)
		{
			// An empty Select falls back to SelectClause. Distinct swaps SELECT for SELECT
			// DISTINCT through Replace, which rewrites every occurrence in the text. With no
			// loader the result is SELECT t.bc_id,t.code_paie,t.fonction_id,t.installation_id FROM
			// installation_fonction t.
			var sql = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
			sql = sql.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
			var commandText = sql + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? " FROM " + TableName : rowLoader.Sql);

			var cmd = new WebCommand { CommandText = commandText, IsSynchronizedWithDispatcher = false };

			cmd.ExecuteReader(result =>
			{
				var list = new List<InstallationFonctionRow>();
				using (var reader = result.ReadResult())
				{
					var selector = (rowLoader == null) ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Columns are read by position, so a custom Select must keep bc_id,
						// code_paie, fonction_id and installation_id first, in that order.
						// fonction_id and installation_id are read with no null check.
						var item = new InstallationFonctionRow { RowState = RowState.Inserted, _current = new InstallationFonctionRecord
						{
							BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
							CodePaie = reader.IsDbNull(1) ? null : reader.GetString(1),
							FonctionId = reader.GetInt32(2),
							InstallationId = reader.GetInt32(3),
						} };
						// The loader's Selector can copy extra columns into the item before it is
						// validated.
						if (selector != null) selector(reader, item);
						item.Validate();
						// IsDirty is cleared after the Selector and Validate have run. _original
						// is taken last, so a later UPDATE locates the row by the keys it was
						// loaded with.
						item.IsDirty = false;
						item._original = item._current;
						list.Add(item);
					}
				}
				// **!!!**
				// We are on the server thead
				// If some binading come up to server side it will crash silverlight
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// A clean row sends nothing and calls back at once, and a Deleted row does the same
			// below.
			if (!IsDirty)
			{
				if (callback != null) callback();
				return;
			}
			if (RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}
			IsProcessing = true;
			// The values are captured before the request, so _original becomes exactly what was
			// sent even if properties change before the reply arrives.
			var saved = _current;
			var cmd = new WebCommand();
			// Only Detached rows are treated as new and get INSERT, while every other state goes
			// to UPDATE.
			if (RowState == RowState.Detached)
			{
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`code_paie`,`fonction_id`,`installation_id`) VALUES ("
					+ _current.BcId.ToSql() + "," + _current.CodePaie.ToSql() + "," + _current.FonctionId.ToSql() + "," + _current.InstallationId.ToSql() + ")";
				cmd.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
				return;
			}

			// The WHERE uses _original's keys, so editing a key moves the existing row. For
			// example, a row loaded as (3, 7) and edited to (3, 9) gets SET fonction_id 3,
			// installation_id 9 WHERE the keys are 3 and 7.
			cmd.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`code_paie`=" + _current.CodePaie.ToSql() +
				",`fonction_id`=" + _current.FonctionId.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + "" +
				" WHERE `fonction_id` = " + _original.FonctionId.ToSql() + " AND `installation_id` = " + _original.InstallationId.ToSql()
				;
			cmd.ExecuteNonQuery(result =>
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
			// Math.Min(int.MaxValue, 45) is 45, so a 46-character CodePaie gets an error, while
			// null passes.
			if (CodePaie != null && CodePaie.Length > Math.Min(int.MaxValue, 45))
				AddError("CodePaie", string.Format(ErrorResources.ContentToLong, 45));
		}

		#endregion

		#region Properties

		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			set
			{
				if (_current.BcId == value)
					return;
				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		[Display(AutoGenerateField = false)]
		public string CodePaie
		{
			get { return _current.CodePaie; }
			set
			{
				// Null and empty string count as equal, so setting "" on a null CodePaie returns
				// before the row is marked dirty.
				if ((_current.CodePaie ?? "") == (value ?? ""))
					return;
				if ((_current.CodePaie == "" ? null : _current.CodePaie) == (value == "" ? null : value))
					return;
				var oldValue = _current.CodePaie;
				_current.CodePaie = value;
				IsDirty = true;
				ClearErrors("CodePaie");
				if (CodePaie != null && CodePaie.Length > Math.Min(int.MaxValue, 45))
					AddError("CodePaie", string.Format(ErrorResources.ContentToLong, 45));
				OnNotify("CodePaie");
			}
		}

		[Display(AutoGenerateField = false)]
		public int FonctionId
		{
			get { return _current.FonctionId; }
			set
			{
				if (_current.FonctionId == value)
					return;
				var oldValue = _current.FonctionId;
				_current.FonctionId = value;
				IsDirty = true;
				ClearErrors("FonctionId");
				OnNotify("FonctionId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int InstallationId
		{
			get { return _current.InstallationId; }
			set
			{
				if (_current.InstallationId == value)
					return;
				var oldValue = _current.InstallationId;
				_current.InstallationId = value;
				IsDirty = true;
				ClearErrors("InstallationId");
				OnNotify("InstallationId");
			}
		}

		#endregion

		/// <summary>
		/// As a struct, assigning it copies every field, which is what the edit snapshot and
		/// _original rely on.
		/// </summary>
		private struct InstallationFonctionRecord
		{
			public int? BcId;
			public string CodePaie;
			public int FonctionId;
			public int InstallationId;
		}
	}
}
