/*
 * Maps one row of the horairecode table to an editable, validating object and moves it to and from
 * the database by sending SQL text through WebCommand. The field values live in a private struct,
 * with three copies kept: _current for edits, _original for the last loaded or saved state, and
 * _backup for IEditableObject rollback. The static LoadAsync builds rows from reader columns in
 * the fixed SelectClause order, while the named loaders add WHERE clauses for business-unit,
 * id-list, child and employee queries. SaveAsync picks INSERT or UPDATE from RowState, and
 * DeleteAsync removes the row by id; both guard against overlapping calls with IsProcessing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class HorairecodeRow : Row, IEditableObject
	{
		/// <summary>
		/// Matches the twenty columns in SelectClause, the record fields and the reader ordinals 0
		/// to 19 used in LoadAsync.
		/// </summary>
		public const int FieldCount = 20;
		/// <summary>
		/// Column order here fixes the ordinals LoadAsync reads, so reordering or inserting a
		/// column means changing every GetXxx index in step. A custom RowLoader.Select must keep
		/// these same first twenty columns in this order.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.code,t.code_paie,t.color,t.defaut_presence,t.demande_conge,t.description,t.dispo,t.font_color,t.horairecode_ft_id,t.id,t.paie_code_id,t.paie_code_type_id,t.remplace,t.rempl_avantage,t.show_horaire,t.show_presence,t.tache_presence,t.transfert_ft,t.type";
		/// <summary>
		/// Holds a boxed copy of _current while an edit is open, and is null otherwise; boxing the
		/// struct copies it, so later edits to _current leave the backup intact.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private HorairecodeRecord _current;
		/// <summary>
		/// Last state known to match the database, set after load and after each successful save;
		/// its Id is the key used in the UPDATE WHERE clause.
		/// </summary>
		private HorairecodeRecord _original;
		/// <summary>
		/// Includes the alias t, which the t.-prefixed columns in SelectClause and the correlated
		/// subquery in LoadEnfantAsync rely on; INSERT, UPDATE and DELETE use RealTableName
		/// instead.
		/// </summary>
		public static string TableName = "horairecode t";
		public static string RealTableName = "horairecode";

		private struct HorairecodeRecord
		{
			public int? BcId;
			public string Code;
			public string CodePaie;
			public string Color;
			public int? DefautPresence;
			public bool DemandeConge;
			public string Description;
			public bool Dispo;
			public string FontColor;
			public int? HorairecodeFtId;
			public int Id;
			public int? PaieCodeId;
			public int? PaieCodeTypeId;
			public int? Remplace;
			public bool RemplAvantage;
			public bool ShowHoraire;
			public bool ShowPresence;
			public int? TachePresence;
			public bool? TransfertFt;
			public int? Type;
		}

		static HorairecodeRow()
		{
		}

		public HorairecodeRow()
		{
			// Runs the length checks once so a freshly built row starts with its error state
			// computed.
			Validate();
		}

		public void BeginEdit()
		{
			// A second BeginEdit while an edit is open is ignored, so the first snapshot is the
			// one CancelEdit restores.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			// With no open edit there is nothing to restore, so CancelEdit is a no-op.
			if (_backup == null) return;
			_current = (HorairecodeRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			// Errors are recomputed for the restored values, and a single notification with an
			// empty property name is raised instead of one per field.
			Validate(); OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			// A delete or save already in flight makes this call return silently without invoking
			// the callback.
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand {
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			};

			command.ExecuteNonQuery(delegate(WebResult<int> result) {
				// If the server reports an error, the busy flag is cleared before rethrowing so
				// the row can be retried; RowState and IsDirty stay unchanged in that case.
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
			// Keeps the edited values and drops the snapshot; IsDirty is left as the edits set it.
			_backup = null;
		}

		/// <summary>
		/// Hook run by BeginEdit after the snapshot is taken; empty here.
		/// </summary>
		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(Action<List<HorairecodeRow>> callback, RowLoader<HorairecodeRow> rowLoader = null)
		{
			// A RowLoader with a non-empty Select replaces the default column list; a null loader
			// or an empty Select uses SelectClause.
			var sql = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			// Replace rewrites every occurrence of SELECT in the select text, so Distinct also
			// affects any subquery written into a custom Select.
			sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

			// A loader's Sql must supply its own FROM clause, because it replaces the default "
			// FROM horairecode t" rather than being appended to it.
			var sqlCommand = sql + (rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			var command = new WebCommand {
				CommandText = sqlCommand, IsSynchronizedWithDispatcher = false
			};

			command.ExecuteReader(delegate(WebResult<WebReader> result) {
				// Reading the result can throw before the try block, in which case no reader
				// exists to dispose and the callback never runs.
				var reader = result.ReadResult();
				var selector = rowLoader == null ? null : rowLoader.Selector;
				var list = new List<HorairecodeRow>();
				HorairecodeRow row;

				try {
					while (reader.Read()) {
						// Loaded rows are marked Inserted, meaning already stored, so a later
						// SaveAsync issues an UPDATE instead of an INSERT.
						var value = new HorairecodeRow {
							RowState = RowState.Inserted
						};

						// Nullable columns are null-checked; the bool columns at ordinals 5, 7,
						// 14, 15 and 16 and the id at 10 are read directly.
						value._current = new HorairecodeRecord {
							BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0), 
							Code = reader.IsDbNull(1) ? null : reader.GetString(1), 
							CodePaie = reader.IsDbNull(2) ? null : reader.GetString(2), 
							Color = reader.IsDbNull(3) ? null : reader.GetString(3), 
							DefautPresence = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4), 
							DemandeConge = reader.GetBoolean(5), 
							Description = reader.IsDbNull(6) ? null : reader.GetString(6), 
							Dispo = reader.GetBoolean(7), 
							FontColor = reader.IsDbNull(8) ? null : reader.GetString(8), 
							HorairecodeFtId = reader.IsDbNull(9) ? (int?)null : reader.GetInt32(9), 
							Id = reader.GetInt32(10), 
							PaieCodeId = reader.IsDbNull(11) ? (int?)null : reader.GetInt32(11), 
							PaieCodeTypeId = reader.IsDbNull(12) ? (int?)null : reader.GetInt32(12), 
							Remplace = reader.IsDbNull(13) ? (int?)null : reader.GetInt32(13), 
							RemplAvantage = reader.GetBoolean(14), 
							ShowHoraire = reader.GetBoolean(15), 
							ShowPresence = reader.GetBoolean(16), 
							TachePresence = reader.IsDbNull(17) ? (int?)null : reader.GetInt32(17), 
							TransfertFt = reader.IsDbNull(18) ? (bool?)null : reader.GetBoolean(18), 
							Type = reader.IsDbNull(19) ? (int?)null : reader.GetInt32(19)
						};
						row = value;

						// The selector sees the reader positioned on the current row, so it can
						// read columns beyond the first twenty and set extra properties on the
						// row.
						if (selector != null)
							selector(reader, row);
						row.Validate();
						// Clearing IsDirty and copying _current to _original after the selector
						// makes any values it set part of the baseline, so they do not count as
						// unsaved changes.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				finally {
					if (reader != null)
						reader.Dispose();
				}
				// The finished list is handed to the caller through the deployment dispatcher, so
				// the callback runs on that thread even though the command was created with
				// IsSynchronizedWithDispatcher off.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// A clean row still gets its callback, so callers can chain saves without checking
			// IsDirty first.
			if (!IsDirty) {
				if (callback != null) callback();
				return;
			}
			// Deleted rows are never written back, even when dirty.
			if (RowState == RowState.Deleted) {
				if (callback != null) callback();
				return;
			}
			IsProcessing = true;

			var command = new WebCommand();
			// Only a Detached row is inserted; every other state, including Inserted after a load
			// or save, takes the UPDATE path.
			if (RowState == RowState.Detached) {
				// The id column is sent with the current Id, then LAST_INSERT_ID() is read back as
				// the scalar result and written to _current.Id. For a new row whose Id was left at
				// 0, the id the server generates, for example 57, becomes the row's Id.
				command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`code`,`code_paie`,`color`,`defaut_presence`,`demande_conge`,`description`,`dispo`,`font_color`,`horairecode_ft_id`,`id`,`paie_code_id`,`paie_code_type_id`,`remplace`,`rempl_avantage`,`show_horaire`,`show_presence`,`tache_presence`,`transfert_ft`,`type`) VALUES (" + _current.BcId.ToSql() + "," + _current.Code.ToSql() + "," + _current.CodePaie.ToSql() + "," + _current.Color.ToSql() + "," + _current.DefautPresence.ToSql() + "," + _current.DemandeConge.ToSql() + "," + _current.Description.ToSql() + "," + _current.Dispo.ToSql() + "," + _current.FontColor.ToSql() + "," + _current.HorairecodeFtId.ToSql() + "," + _current.Id.ToSql() + "," + _current.PaieCodeId.ToSql() + "," + _current.PaieCodeTypeId.ToSql() + "," + _current.Remplace.ToSql() + "," + _current.RemplAvantage.ToSql() + "," + _current.ShowHoraire.ToSql() + "," + _current.ShowPresence.ToSql() + "," + _current.TachePresence.ToSql() + "," + _current.TransfertFt.ToSql() + "," + _current.Type.ToSql() + ");SELECT LAST_INSERT_ID();";

				command.ExecuteScalar(delegate(WebResult<object> result) {
					// On failure the busy flag is cleared and the exception rethrown, leaving
					// RowState Detached so the insert can be attempted again.
					try { _current.Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			} else {
				// SET includes id from _current while WHERE matches _original.Id, so changing the
				// Id property renames the stored key: with _original.Id 4 and Id set to 9, the row
				// stored under 4 is updated to id 9.
				command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + _current.BcId.ToSql() + ",`code`=" + _current.Code.ToSql() + ",`code_paie`=" + _current.CodePaie.ToSql() + ",`color`=" + _current.Color.ToSql() + ",`defaut_presence`=" + _current.DefautPresence.ToSql() + ",`demande_conge`=" + _current.DemandeConge.ToSql() + ",`description`=" + _current.Description.ToSql() + ",`dispo`=" + _current.Dispo.ToSql() + ",`font_color`=" + _current.FontColor.ToSql() + ",`horairecode_ft_id`=" + _current.HorairecodeFtId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`paie_code_id`=" + _current.PaieCodeId.ToSql() + ",`paie_code_type_id`=" + _current.PaieCodeTypeId.ToSql() + ",`remplace`=" + _current.Remplace.ToSql() + ",`rempl_avantage`=" + _current.RemplAvantage.ToSql() + ",`show_horaire`=" + _current.ShowHoraire.ToSql() + ",`show_presence`=" + _current.ShowPresence.ToSql() + ",`tache_presence`=" + _current.TachePresence.ToSql() + ",`transfert_ft`=" + _current.TransfertFt.ToSql() + ",`type`=" + _current.Type.ToSql()	+ " WHERE `id` = " + _original.Id.ToSql();
				// Captures the values actually sent, so edits made while the request is pending do
				// not become the new _original.
				var saved = _current;
				command.ExecuteNonQuery(delegate(WebResult<int> result) {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null)
						callback();
				});
			}
		}

		public override void Validate()
		{
			base.Validate();
			// Limits are 45 characters for Code, CodePaie and Description and 20 for Color and
			// FontColor; Math.Min with Int32.MaxValue just yields the literal limit.
			if (Code != null && Code.Length > Math.Min(Int32.MaxValue, 45)) AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
			if (CodePaie != null && CodePaie.Length > Math.Min(Int32.MaxValue, 45)) AddError("CodePaie", String.Format(ErrorResources.ContentToLong, 45));
			if (Color != null && Color.Length > Math.Min(Int32.MaxValue, 20)) AddError("Color", String.Format(ErrorResources.ContentToLong, 20));
			if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 45)) AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
			if (FontColor != null && FontColor.Length > Math.Min(Int32.MaxValue, 20)) AddError("FontColor", String.Format(ErrorResources.ContentToLong, 20));
		}

		#region Properties
		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get { return _current.BcId; }
			// Setting the same value returns early without marking the row dirty or notifying;
			// non-string setters clear errors but add no validation of their own.
			set {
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
		public string Code
		{
			get { return _current.Code; }
			set {
				// The first test treats null and empty as equal, so assigning "" over null, or
				// null over "", changes nothing and leaves IsDirty untouched.
				if ((_current.Code ?? "") == (value ?? "")) return; if ((_current.Code ?? null) == (value ?? null)) return;
				var oldValue = _current.Code;
				_current.Code = value;
				IsDirty = true;
				ClearErrors("Code");
				// Only this field's error is recomputed; other fields' errors are unchanged until
				// a full Validate.
				if (Code != null && Code.Length > Math.Min(Int32.MaxValue, 45)) AddError("Code", String.Format(ErrorResources.ContentToLong, 45));
				OnNotify("Code");
			}
		}

		[Display(AutoGenerateField = false)]
		public string CodePaie
		{
			get { return _current.CodePaie; }
			set {
				if ((_current.CodePaie ?? "") == (value ?? "")) return; if ((_current.CodePaie ?? null) == (value ?? null)) return;
				var oldValue = _current.CodePaie;
				_current.CodePaie = value;
				IsDirty = true;
				ClearErrors("CodePaie");
				if (CodePaie != null && CodePaie.Length > Math.Min(Int32.MaxValue, 45)) AddError("CodePaie", String.Format(ErrorResources.ContentToLong, 45));
				OnNotify("CodePaie");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Color
		{
			get { return _current.Color; }
			set {
				if ((_current.Color ?? "") == (value ?? "")) return; if ((_current.Color ?? null) == (value ?? null)) return;
				var oldValue = _current.Color;
				_current.Color = value;
				IsDirty = true;
				ClearErrors("Color");
				if (Color != null && Color.Length > Math.Min(Int32.MaxValue, 20)) AddError("Color", String.Format(ErrorResources.ContentToLong, 20));
				OnNotify("Color");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? DefautPresence
		{
			get { return _current.DefautPresence; }
			set {
				if (_current.DefautPresence == value)
					return;
				var oldValue = _current.DefautPresence;
				_current.DefautPresence = value;
				IsDirty = true;
				ClearErrors("DefautPresence");
				OnNotify("DefautPresence");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool DemandeConge
		{
			get { return _current.DemandeConge; }
			set {
				if (_current.DemandeConge == value)
					return;
				var oldValue = _current.DemandeConge;
				_current.DemandeConge = value;
				IsDirty = true;
				ClearErrors("DemandeConge");
				OnNotify("DemandeConge");
			}
		}

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get { return _current.Description; }
			set {
				if ((_current.Description ?? "") == (value ?? "")) return; if ((_current.Description ?? null) == (value ?? null)) return;
				var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				if (Description != null && Description.Length > Math.Min(Int32.MaxValue, 45)) AddError("Description", String.Format(ErrorResources.ContentToLong, 45));
				OnNotify("Description");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool Dispo
		{
			get { return _current.Dispo; }
			set {
				if (_current.Dispo == value)
					return;
				var oldValue = _current.Dispo;
				_current.Dispo = value;
				IsDirty = true;
				ClearErrors("Dispo");
				OnNotify("Dispo");
			}
		}

		[Display(AutoGenerateField = false)]
		public string FontColor
		{
			get { return _current.FontColor; }
			set {
				if ((_current.FontColor ?? "") == (value ?? "")) return; if ((_current.FontColor ?? null) == (value ?? null)) return;
				var oldValue = _current.FontColor;
				_current.FontColor = value;
				IsDirty = true;
				ClearErrors("FontColor");
				if (FontColor != null && FontColor.Length > Math.Min(Int32.MaxValue, 20)) AddError("FontColor", String.Format(ErrorResources.ContentToLong, 20));
				OnNotify("FontColor");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? HorairecodeFtId
		{
			get { return _current.HorairecodeFtId; }
			set {
				if (_current.HorairecodeFtId == value)
					return;
				var oldValue = _current.HorairecodeFtId;
				_current.HorairecodeFtId = value;
				IsDirty = true;
				ClearErrors("HorairecodeFtId");
				OnNotify("HorairecodeFtId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int Id
		{
			get { return _current.Id; }
			set {
				// Changing Id marks the row dirty; SaveAsync then updates the stored id while
				// still locating the row through _original.Id.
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
		public int? PaieCodeId
		{
			get { return _current.PaieCodeId; }
			set {
				if (_current.PaieCodeId == value)
					return;
				var oldValue = _current.PaieCodeId;
				_current.PaieCodeId = value;
				IsDirty = true;
				ClearErrors("PaieCodeId");
				OnNotify("PaieCodeId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? PaieCodeTypeId
		{
			get { return _current.PaieCodeTypeId; }
			set {
				if (_current.PaieCodeTypeId == value)
					return;
				var oldValue = _current.PaieCodeTypeId;
				_current.PaieCodeTypeId = value;
				IsDirty = true;
				ClearErrors("PaieCodeTypeId");
				OnNotify("PaieCodeTypeId");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Remplace
		{
			get { return _current.Remplace; }
			set {
				if (_current.Remplace == value)
					return;
				var oldValue = _current.Remplace;
				_current.Remplace = value;
				IsDirty = true;
				ClearErrors("Remplace");
				OnNotify("Remplace");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool RemplAvantage
		{
			get { return _current.RemplAvantage; }
			set {
				if (_current.RemplAvantage == value)
					return;
				var oldValue = _current.RemplAvantage;
				_current.RemplAvantage = value;
				IsDirty = true;
				ClearErrors("RemplAvantage");
				OnNotify("RemplAvantage");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool ShowHoraire
		{
			get { return _current.ShowHoraire; }
			set {
				if (_current.ShowHoraire == value)
					return;
				var oldValue = _current.ShowHoraire;
				_current.ShowHoraire = value;
				IsDirty = true;
				ClearErrors("ShowHoraire");
				OnNotify("ShowHoraire");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool ShowPresence
		{
			get { return _current.ShowPresence; }
			set {
				if (_current.ShowPresence == value)
					return;
				var oldValue = _current.ShowPresence;
				_current.ShowPresence = value;
				IsDirty = true;
				ClearErrors("ShowPresence");
				OnNotify("ShowPresence");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? TachePresence
		{
			get { return _current.TachePresence; }
			set {
				if (_current.TachePresence == value)
					return;
				var oldValue = _current.TachePresence;
				_current.TachePresence = value;
				IsDirty = true;
				ClearErrors("TachePresence");
				OnNotify("TachePresence");
			}
		}

		[Display(AutoGenerateField = false)]
		public bool? TransfertFt
		{
			get { return _current.TransfertFt; }
			set {
				if (_current.TransfertFt == value)
					return;
				var oldValue = _current.TransfertFt;
				_current.TransfertFt = value;
				IsDirty = true;
				ClearErrors("TransfertFt");
				OnNotify("TransfertFt");
			}
		}

		[Display(AutoGenerateField = false)]
		public int? Type
		{
			get { return _current.Type; }
			set {
				if (_current.Type == value)
					return;
				var oldValue = _current.Type;
				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
				OnNotify("Type");
			}
		}
		#endregion
		
		#region " ByBc "
		/// <summary>
		/// Selects rows of business unit bc whose type is 0, 1 or NULL, since Coalesce maps NULL to
		/// 0; for example a row with type 2 is excluded.
		/// </summary>
		public static void LoadAsync(int bc, Action<List<HorairecodeRow>> callback)    {
			var rowLoader = new RowLoader<HorairecodeRow> {
				Sql = " FROM " + TableName + " WHERE Coalesce(type,0) in (0,1) and bc_id  =" + bc.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion
		#region " Byidtxt "
		public static void LoadAsync(String idList, Action<List<HorairecodeRow>> callback)    {
			var ids = new List<string>();
			// Parts that do not parse as integers are dropped: "3, x,7" yields id in (3,7), and a
			// null or empty list yields id in (NULL), which by SQL comparison rules returns no
			// rows.
			foreach (var part in (idList ?? "").Split(',')) {
				int id;
				if (Int32.TryParse(part.Trim(), out id))
					ids.Add(id.ToSql());
			}
			var rowLoader = new RowLoader<HorairecodeRow> {
				Sql = " FROM " + TableName + " WHERE id in (" + (ids.Count > 0 ? String.Join(",", ids.ToArray()) : "NULL") + ")"
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion
		#region " ByBcEnfant "
		/// <summary>
		/// Returns type 2 codes for business unit bc, plus the bc_id -1 codes that bc does not
		/// override with a row of the same code. With bc 5 and rows (5,A), (-1,A), (-1,B), the
		/// result is A from bc 5 and B from -1. GROUP BY t.Code keeps one row per code, and ORDER
		/// BY bc_id DESC places rows with non-negative bc_id before the -1 defaults.
		/// </summary>
		public static void LoadEnfantAsync(int bc, Action<List<HorairecodeRow>> callback)    {
			var rowLoader = new RowLoader<HorairecodeRow> {
				Sql = " FROM " + TableName + " WHERE type = 2 and (bc_id = " + bc.ToSql() + " OR (bc_id = -1 AND NOT EXISTS (SELECT 1 FROM " + RealTableName + " h WHERE h.type = 2 AND h.bc_id = " + bc.ToSql() + " AND h.code = t.code))) GROUP BY t.Code ORDER BY bc_id DESC"
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion
		#region " Reclamation "
		/// <summary>
		/// Returns only the shared type 2 rows stored under bc_id -1, the same defaults
		/// LoadEnfantAsync falls back to.
		/// </summary>
		public static void LoadReclamationAsync(Action<List<HorairecodeRow>> callback)    {
			var rowLoader = new RowLoader<HorairecodeRow> {
				Sql = " FROM " + TableName + " WHERE type = 2 and bc_id = -1"
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion
		#region " ByBcEmploye "
		/// <summary>
		/// Keeps every row of business unit bc except type 2, counting a NULL type as included,
		/// which is the complement of the type 2 set LoadEnfantAsync draws from.
		/// </summary>
		public static void LoadEmployeAsync(int bc, Action<List<HorairecodeRow>> callback)    {
			var rowLoader = new RowLoader<HorairecodeRow> {
				Sql = " FROM " + TableName + " WHERE (`type` != 2 OR type IS NULL) and bc_id = " + bc.ToSql() + " ORDER BY bc_id DESC"
			};
			LoadAsync(callback, rowLoader);
		}
		#endregion

	}
}
