/*
 * Represents one row of the diplome table as an editable, validating object, and moves it to and
 * from the server as SQL text through WebCommand. Loading builds rows from a reader by column
 * position, marks them Inserted and not dirty, and keeps a snapshot of each as _original. Property
 * setters change the current record, set IsDirty and recheck length limits. SaveAsync sends an
 * INSERT for Detached rows and an UPDATE otherwise; the UPDATE is keyed on the original Id, so a
 * row whose Id changed still matches its stored row. BeginEdit, CancelEdit and EndEdit keep a copy
 * of the record so a grid edit can be rolled back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Controls.DataVisualization;
using Telerik.Windows.Controls.ScheduleView;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data {
	public class DiplomeRow : Row, IEditableObject {
		#region model
		/// <summary>
		/// Because this is a struct, assigning it to _backup or _original copies all four fields,
		/// so those snapshots do not follow later edits.
		/// </summary>
		private struct DiplomeRecord {
			public Int32? BcId;
			public String Description;
			public Int32 Id;
			public String ImportKey;
		}

		public const int FieldCount = 4;
		/// <summary>
		/// The column order here fixes the reader positions 0 to 3 that LoadAsync reads.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.description,t.id,t.import_key";

		/// <summary>
		/// Holds a boxed copy of _current taken by BeginEdit. A null value means no edit is in
		/// progress.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private DiplomeRecord _current;
		/// <summary>
		/// Holds the record as last loaded or saved. UPDATE uses its Id in the WHERE clause.
		/// </summary>
		private DiplomeRecord _original;

		public static string TableName;
		public static string RealTableName;

		static DiplomeRow() {
			// The alias t matches the t. prefixes in SelectClause and in the bc_id filter.
			TableName = "diplome t";
			RealTableName = "diplome";
		}

		public DiplomeRow() {
			Validate();
		}

		public void BeginEdit() {
			// A second BeginEdit during an edit keeps the first snapshot, so CancelEdit returns to
			// the state before the first call.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty; OnBeginEdit();
		}

		public void CancelEdit() {
			if(_backup == null) return;
			_current = (DiplomeRecord) _backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			// Rebuilds the errors for the restored values. OnNotify("") then signals that every
			// property changed.
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback) {
			if(IsProcessing)
				return;
			IsProcessing = true;
			WebCommand command = new WebCommand {
				CommandText = "DELETE FROM "+RealTableName+" WHERE `id` = "+_current.Id.ToSql()
			};
			command.ExecuteNonQuery(result => {
				// If reading the result throws, IsProcessing is cleared so the delete can be tried
				// again. The exception still propagates and RowState stays as it was.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if(callback != null)
					callback();
			});
		}

		public void EndEdit() { _backup = null; }
		protected override void OnBeginEdit() {}

		private void OnRowChanged() {
			if(RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(Action<List<DiplomeRow>> callback, RowLoader<DiplomeRow> rowLoader = null) {
			String select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// Replace affects every occurrence of "SELECT" in a custom select, not only the first.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// A loader's Sql replaces the whole default " FROM diplome t", so it must contain its
			// own FROM clause.
			String sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			WebCommand select_command = new WebCommand {
				CommandText = sql,
				IsSynchronizedWithDispatcher = false
			};
			// The reply is handled off the dispatcher, so the list is built there and the callback
			// is sent back to the UI thread.
			select_command.ExecuteReader(result => {
				List<DiplomeRow> list = new List<DiplomeRow>();
				using(WebReader reader = result.ReadResult()) {
					Action<WebReader,DiplomeRow> selector = rowLoader == null ? null : rowLoader.Selector;
					while(reader.Read()) {
						DiplomeRow row = new DiplomeRow();
						row.RowState = RowState.Inserted;
						// Assigning _current directly skips the setters and their notifications.
						// Id is read without a null check, unlike the other three columns.
						row._current = new DiplomeRecord {
							BcId = reader.IsDbNull(0) ? (int?) null : reader.GetInt32(0),
							Description = reader.IsDbNull(1) ? null : reader.GetString(1),
							Id = reader.GetInt32(2),
							ImportKey = reader.IsDbNull(3) ? null : reader.GetString(3)
						};
						if(selector != null)
							selector(reader, row);
						row.Validate();
						// IsDirty is cleared only after the selector and validation run, then the
						// record is snapshotted as _original.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(()=> { callback(list); });
			});
		}

		public void SaveAsync(Action callback) {
			if(IsProcessing) return;
			// If the row is unchanged or already deleted, the callback runs at once and no command
			// is sent.
			if(!IsDirty) {
				if(callback != null) callback(); return;
			}
			if(RowState == RowState.Deleted) {
				if(callback != null) callback(); return;
			}
			IsProcessing = true;
			WebCommand command = new WebCommand();
			if(RowState == RowState.Detached) {
				command.CommandText = "INSERT INTO "+RealTableName+" (`bc_id`,`description`,`id`,`import_key`) VALUES (" +
					_current.BcId.ToSql()+","+
					_current.Description.ToSql()+","+
					_current.Id.ToSql()+","+
					_current.ImportKey.ToSql()+");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result => {
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if(callback != null)
						callback();
				});
			} else {
				command.CommandText = "UPDATE "+RealTableName+" SET `bc_id`="+
					_current.BcId.ToSql()+",`description`="+
					_current.Description.ToSql()+",`id`="+
					_current.Id.ToSql()+",`import_key`="+
					_current.ImportKey.ToSql()+" WHERE `id` = "+_original.Id.ToSql();
				// Captures the record being written, so edits made while the request runs do not
				// become _original.
				var saved = _current;
				command.ExecuteNonQuery(result => {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if(callback != null)
						callback();
				});
			}
		}

		public override void Validate() {
			base.Validate();
			// Math.Min here yields 255. For example, a 256-character Description adds one
			// ContentToLong error under "Description".
			if(Description != null && Description.Length > Math.Min(int.MaxValue,255)) AddError("Description",String.Format(ErrorResources.ContentToLong,255));
			if(ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue,255)) AddError("ImportKey",String.Format(ErrorResources.ContentToLong,255));
		}
		#endregion
		#region properties
		[DisplayAttribute(AutoGenerateField = false)]
		public Int32? BcId {
			get { return _current.BcId; }
			set {
				if(_current.BcId == value) return;
				Int32? oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}

		[DisplayAttribute(AutoGenerateField = false)]
		public String Description {
			get { return _current.Description; }
			set {
				// Both checks treat null and "" as equal. Setting "" when the value is null
				// returns without marking the row dirty.
				if((_current.Description??"") == (value??"")) return;
				if((_current.Description=="" ? null : _current.Description) == (value=="" ? null : value)) return;
				String oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				if(Description != null && Description.Length > Math.Min(int.MaxValue,255)) AddError("Description",String.Format(ErrorResources.ContentToLong,255));
				OnNotify("Description");
			}
		}

		[DisplayAttribute(AutoGenerateField = false)]
		public Int32 Id {
			get { return _current.Id; }
			set {
				if(_current.Id == value) return;
				Int32 oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}

		[DisplayAttribute(AutoGenerateField = false)]
		public String ImportKey {
			get { return _current.ImportKey; }
			set {
				if((_current.ImportKey??"") == (value??"")) return;
				if((_current.ImportKey=="" ? null : _current.ImportKey) == (value=="" ? null : value)) return;
				String oldValue = _current.ImportKey;
				_current.ImportKey = value;
				IsDirty = true;
				ClearErrors("ImportKey");
				if(ImportKey != null && ImportKey.Length > Math.Min(int.MaxValue,255)) AddError("ImportKey",String.Format(ErrorResources.ContentToLong,255));
				OnNotify("ImportKey");
			}
		}

		#endregion
		#region foreign_reference

		/// <summary>
		/// Loads only the rows whose bc_id equals the given value, reusing the general loader with
		/// a FROM ... WHERE clause.
		/// </summary>
		public static void LoadAsync(Int32 bc_id, Action<List<DiplomeRow>> callback) {
			RowLoader<DiplomeRow> rowLoader = new RowLoader<DiplomeRow> {
				Sql = " FROM "+TableName+" WHERE t.bc_id = "+bc_id.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion
	}
}
