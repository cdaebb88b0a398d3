using System;
using System.Collections.Generic;
using System.ComponentModel;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;

namespace SyvoRio.Models.Data {
	/// <summary>
	/// Represents a <see cref="RapportVisiteResultatDetailRow"/> entry.
	/// </summary>
	public class RapportVisiteResultatDetailRow : global::SyvoRio.Models.Data.Row, System.ComponentModel.IEditableObject {
		/// <summary>
		/// The number of fields of the <c>rapport_visite_resultat_detail</c> table, which will always 
		/// be incremented when a new column is added to it.
		/// </summary>
		public const int FieldCount = 13;

		/// <summary>
		/// A convenient select clause that can be reused when querying the <c>rapport_visite_resultat_detail</c> table.
		/// </summary>
		public const string SelectClause = 	"SELECT " +
											"t.categorie_description," +
											"t.categorie_ordre," +
											"t.detail_code," +
											"t.detail_description," +
											"t.detail_include_note," +
											"t.detail_ordre," +
											"t.detail_type," +
											"t.id," +
											"t.note," +
											"t.numeric_value," +
											"t.rapport_visite_detail_id," +
											"t.rapport_visite_resultat_id," +
											"t.text_value";

		/// <summary>
		/// The backup data manager, used during the edition process.
		/// </summary>
		private object _backup = null;

		/// <summary>
		/// The dirty state saved when the edition process began.
		/// </summary>
		private bool _backupIsDirty = false;

		/// <summary>
		/// The current data manager, which references every column value of this row.
		/// </summary>
		private RapportVisiteResultatDetailRecord _current;

		/// <summary> Holds the values of the row as last read from or written to the database. </summary>
		private RapportVisiteResultatDetailRecord _original;

		/// <summary>
		/// The table used when querying this row.
		/// </summary>
		public static string TableName = "rapport_visite_resultat_detail t";

		/// <summary>
		/// The real table that must be referenced in an update, insert or a delete clause.
		/// </summary>
		public static string RealTableName = "rapport_visite_resultat_detail";



		/// <summary>
		/// Constructs a new <see cref="RapportVisiteResultatDetailRow"/> instance.
		/// </summary>
		public RapportVisiteResultatDetailRow() {
			Validate();
		}
		/// <summary>
		/// Saves the original data manager temporarly.
		/// </summary>
		public void BeginEdit() {
			if (_backup == null) {
				_backup = _current;
				_backupIsDirty = IsDirty;
			}
			OnBeginEdit();
		}

		/// <summary>
		/// Cancel all the modifications applied to this row.
		/// </summary>
		public void CancelEdit() {
			if (_backup == null)
				return;
			_current = (RapportVisiteResultatDetailRecord) _backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		/// <summary>
		/// Deletes this row asynchronously. This method must be called from the UI thread.
		/// </summary>
		/// <param name="callback">The callback to execute when the deletion completes.</param>
		public void DeleteAsync(Action callback) {
			if (IsProcessing)
				return;

			IsProcessing = true;
			
			new WebCommand() {
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
			}.ExecuteNonQuery(result => {
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		/// <summary>
		/// Confirms the modifications applied to this row.
		/// </summary>
		public void EndEdit() {
			_backup = null;
		}

		/// <inheritdoc/>
		/// <exclude/>
		protected override void OnBeginEdit() {
		}

		/// <summary>
		/// Raises the <see cref="RowChanged"/> event.
		/// </summary>
		private void OnRowChanged () {
			if (RowChanged != null) RowChanged(this);
		}
		/// <summary>
		/// Loads all row entries asynchronously. This method must be called in the UI thread.
		/// </summary>
		/// <param name="callback">The callback called when row entries have been loaded.</param>
		/// <param name="rowLoader">The optional row loader, to customize the fetching operation.</param>
		public static void LoadAsync (Action<List<RapportVisiteResultatDetailRow>> callback, RowLoader<RapportVisiteResultatDetailRow> rowLoader = null) {
			// Which select clause will be used ?
			string query = rowLoader != null && rowLoader.Select != ""  ? rowLoader.Select : SelectClause;
			query = query.Replace ("SELECT",rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");

			// Records are fetched in a different thread, not dependent of the UI thread.
			string sql = query + (rowLoader == null || string.IsNullOrEmpty (rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false }.ExecuteReader (result => {
				var list = new List<RapportVisiteResultatDetailRow>();
				using (var reader = result.ReadResult()) {
					var selector = rowLoader == null ? null : rowLoader.Selector;
							
					// Iterate through rows
					while (reader.Read()) {
						var row = new RapportVisiteResultatDetailRow();
						row.RowState = RowState.Inserted;
						row._current = new RapportVisiteResultatDetailRecord {
							CategorieDescription = reader.IsDbNull (0) ? null : reader.GetString(0),
							CategorieOrdre = reader.IsDbNull (1) ? (int?) null : reader.GetInt32(1),
							DetailCode = reader.IsDbNull (2) ? null : reader.GetString(2),
							DetailDescription = reader.IsDbNull (3) ? null : reader.GetString(3),
							DetailIncludeNote = reader.IsDbNull (4) ? (int?) null : reader.GetInt32(4),
							DetailOrdre = reader.IsDbNull (5) ? (int?) null : reader.GetInt32(5),
							DetailType = reader.IsDbNull (6) ? (int?) null : reader.GetInt32(6),
							Id = reader.GetInt32(7),
							Note = reader.IsDbNull (8) ? null : reader.GetString(8),
							NumericValue = reader.IsDbNull (9) ? (decimal?) null : reader.GetDecimal(9),
							RapportVisiteDetailId = reader.IsDbNull (10) ? (int?) null : reader.GetInt32(10),
							RapportVisiteResultatId = reader.IsDbNull (11) ? null : reader.GetString(11),
							TextValue = reader.IsDbNull (12) ? null : reader.GetString(12)
						};
						
						if (selector != null)
							selector(reader, row);
						
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Saves the modifications applied to this row asynchronously. This method must be called from the UI thread.
		/// </summary>
		/// <param name="callback">The callback to execute when the modifications have been saved successfully.</param>
		public void SaveAsync(Action callback) {
			if (IsProcessing)
				return;
			
			if (!IsDirty) {
				if (callback != null) callback();
				return;
			}
			else if (RowState == RowState.Deleted) {
				if (callback != null) callback();
				return;
			}

			IsProcessing = true;
			var cmd = new WebCommand ();
			if (RowState == RowState.Detached) {
				cmd.CommandText = "INSERT INTO " + RealTableName + " (`categorie_description`,`categorie_ordre`,`detail_code`,`detail_description`,`detail_include_note`,`detail_ordre`,`detail_type`,`id`,`note`,`numeric_value`,`rapport_visite_detail_id`,`rapport_visite_resultat_id`,`text_value`) VALUES (" +
								  _current.CategorieDescription.ToSql () + "," +
								  _current.CategorieOrdre.ToSql () + "," +
								  _current.DetailCode.ToSql () + "," +
								  _current.DetailDescription.ToSql () + "," +
								  _current.DetailIncludeNote.ToSql () + "," +
								  _current.DetailOrdre.ToSql () + "," +
								  _current.DetailType.ToSql () + "," +
								  _current.Id.ToSql () + "," +
								  _current.Note.ToSql () + "," +
								  _current.NumericValue.ToSql () + "," +
								  _current.RapportVisiteDetailId.ToSql () + "," +
								  _current.RapportVisiteResultatId.ToSql () + "," +
								  _current.TextValue.ToSql () + ");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar (result => {
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
			else {
				cmd.CommandText = "UPDATE " + RealTableName + " SET `categorie_description`=" + _current.CategorieDescription.ToSql () +
								  ",`categorie_ordre`=" + _current.CategorieOrdre.ToSql () +
								  ",`detail_code`=" + _current.DetailCode.ToSql () +
								  ",`detail_description`=" + _current.DetailDescription.ToSql () +
								  ",`detail_include_note`=" + _current.DetailIncludeNote.ToSql () +
								  ",`detail_ordre`=" + _current.DetailOrdre.ToSql () +
								  ",`detail_type`=" + _current.DetailType.ToSql () +
								  ",`id`=" + _current.Id.ToSql () +
								  ",`note`=" + _current.Note.ToSql () +
								  ",`numeric_value`=" + _current.NumericValue.ToSql () +
								  ",`rapport_visite_detail_id`=" + _current.RapportVisiteDetailId.ToSql () +
								  ",`rapport_visite_resultat_id`=" + _current.RapportVisiteResultatId.ToSql () +
								  ",`text_value`=" + _current.TextValue.ToSql () +
								  " WHERE `id` = " + _original.Id.ToSql ();
				var saved = _current;
				cmd.ExecuteNonQuery (result => {
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
		}

		/// <inheritdoc/>
		public override void Validate() {
			base.Validate();
			if (CategorieDescription != null && CategorieDescription.Length > Math.Min(int.MaxValue,50)) AddError ("CategorieDescription",string.Format(ErrorResources.ContentToLong,50));
			if (DetailCode != null && DetailCode.Length > Math.Min(int.MaxValue,45)) AddError ("DetailCode",string.Format(ErrorResources.ContentToLong,45));
			if (DetailDescription != null && DetailDescription.Length > Math.Min(int.MaxValue,255)) AddError ("DetailDescription",string.Format(ErrorResources.ContentToLong,255));
			if (Note != null && Note.Length > Math.Min(int.MaxValue,65535)) AddError ("Note",string.Format(ErrorResources.ContentToLong,65535));
			if (RapportVisiteResultatId != null && RapportVisiteResultatId.Length > Math.Min(int.MaxValue,100)) AddError ("RapportVisiteResultatId",string.Format(ErrorResources.ContentToLong,100));
			if (TextValue != null && TextValue.Length > Math.Min(int.MaxValue,65535)) AddError ("TextValue",string.Format(ErrorResources.ContentToLong,65535));
		}

		/// <summary>
		/// Gets or sets the <c>categorie_description</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string CategorieDescription {
		    get {
		        return _current.CategorieDescription;
		    }
		    set {
				if ((_current.CategorieDescription ?? "") == (value ?? ""))
					return;
				if ((_current.CategorieDescription == "" ? null : _current.CategorieDescription) == (value == "" ? null : value))
					return;
		        _current.CategorieDescription = value;
		        IsDirty = true;
				ClearErrors("CategorieDescription");
				if (CategorieDescription != null && CategorieDescription.Length > Math.Min(int.MaxValue,50)) AddError ("CategorieDescription",string.Format(ErrorResources.ContentToLong,50));
				OnNotify("CategorieDescription");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>categorie_ordre</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? CategorieOrdre {
		    get {
		        return _current.CategorieOrdre;
		    }
		    set {
				if (_current.CategorieOrdre == value)
					return;
		        _current.CategorieOrdre = value;
		        IsDirty = true;
				ClearErrors("CategorieOrdre");
				OnNotify("CategorieOrdre");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>detail_code</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string DetailCode {
		    get {
		        return _current.DetailCode;
		    }
		    set {
				if ((_current.DetailCode ?? "") == (value ?? ""))
					return;
				if ((_current.DetailCode == "" ? null : _current.DetailCode) == (value == "" ? null : value))
					return;
		        _current.DetailCode = value;
		        IsDirty = true;
				ClearErrors("DetailCode");
				if (DetailCode != null && DetailCode.Length > Math.Min(int.MaxValue,45)) AddError ("DetailCode",string.Format(ErrorResources.ContentToLong,45));
				OnNotify("DetailCode");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>detail_description</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string DetailDescription {
		    get {
		        return _current.DetailDescription;
		    }
		    set {
				if ((_current.DetailDescription ?? "") == (value ?? ""))
					return;
				if ((_current.DetailDescription == "" ? null : _current.DetailDescription) == (value == "" ? null : value))
					return;
		        _current.DetailDescription = value;
		        IsDirty = true;
				ClearErrors("DetailDescription");
				if (DetailDescription != null && DetailDescription.Length > Math.Min(int.MaxValue,255)) AddError ("DetailDescription",string.Format(ErrorResources.ContentToLong,255));
				OnNotify("DetailDescription");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>detail_include_note</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? DetailIncludeNote {
		    get {
		        return _current.DetailIncludeNote;
		    }
		    set {
				if (_current.DetailIncludeNote == value)
					return;
		        _current.DetailIncludeNote = value;
		        IsDirty = true;
				ClearErrors("DetailIncludeNote");
				OnNotify("DetailIncludeNote");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>detail_ordre</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? DetailOrdre {
		    get {
		        return _current.DetailOrdre;
		    }
		    set {
				if (_current.DetailOrdre == value)
					return;
		        _current.DetailOrdre = value;
		        IsDirty = true;
				ClearErrors("DetailOrdre");
				OnNotify("DetailOrdre");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>detail_type</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? DetailType {
		    get {
		        return _current.DetailType;
		    }
		    set {
				if (_current.DetailType == value)
					return;
		        _current.DetailType = value;
		        IsDirty = true;
				ClearErrors("DetailType");
				OnNotify("DetailType");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>id</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id {
		    get {
		        return _current.Id;
		    }
		    set {
				if (_current.Id == value)
					return;
		        _current.Id = value;
		        IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>note</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Note {
		    get {
		        return _current.Note;
		    }
		    set {
				if ((_current.Note ?? "") == (value ?? ""))
					return;
				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value))
					return;
		        _current.Note = value;
		        IsDirty = true;
				ClearErrors("Note");
				if (Note != null && Note.Length > Math.Min(int.MaxValue,65535)) AddError ("Note",string.Format(ErrorResources.ContentToLong,65535));
				OnNotify("Note");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>numeric_value</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public decimal? NumericValue {
		    get {
		        return _current.NumericValue;
		    }
		    set {
				if (_current.NumericValue == value)
					return;
		        _current.NumericValue = value;
		        IsDirty = true;
				ClearErrors("NumericValue");
				OnNotify("NumericValue");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>rapport_visite_detail_id</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int? RapportVisiteDetailId {
		    get {
		        return _current.RapportVisiteDetailId;
		    }
		    set {
				if (_current.RapportVisiteDetailId == value)
					return;
		        _current.RapportVisiteDetailId = value;
		        IsDirty = true;
				ClearErrors("RapportVisiteDetailId");
				OnNotify("RapportVisiteDetailId");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>rapport_visite_resultat_id</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string RapportVisiteResultatId {
		    get {
		        return _current.RapportVisiteResultatId;
		    }
		    set {
				if ((_current.RapportVisiteResultatId ?? "") == (value ?? ""))
					return;
				if ((_current.RapportVisiteResultatId == "" ? null : _current.RapportVisiteResultatId) == (value == "" ? null : value))
					return;
		        _current.RapportVisiteResultatId = value;
		        IsDirty = true;
				ClearErrors("RapportVisiteResultatId");
				if (RapportVisiteResultatId != null && RapportVisiteResultatId.Length > Math.Min(int.MaxValue,100)) AddError ("RapportVisiteResultatId",string.Format(ErrorResources.ContentToLong,100));
				OnNotify("RapportVisiteResultatId");
		    }
		}


		/// <summary>
		/// Gets or sets the <c>text_value</c> value.
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string TextValue {
		    get {
		        return _current.TextValue;
		    }
		    set {
				if ((_current.TextValue ?? "") == (value ?? ""))
					return;
				if ((_current.TextValue == "" ? null : _current.TextValue) == (value == "" ? null : value))
					return;
		        _current.TextValue = value;
		        IsDirty = true;
				ClearErrors("TextValue");
				if (TextValue != null && TextValue.Length > Math.Min(int.MaxValue,65535)) AddError ("TextValue",string.Format(ErrorResources.ContentToLong,65535));
				OnNotify("TextValue");
		    }
		}


		/// <summary>
		/// Loads all row entries asynchronously. This method must be called in the UI thread.
		/// </summary>
		/// <param name="rapportVisiteResultat">The <c>rapport_visite_resultat_id</c> field.</param>
		/// <param name="callback">The callback called when row entries have been loaded.</param>
		public static void LoadAsync(int rapportVisiteResultat, Action<List<RapportVisiteResultatDetailRow>> callback) {
			var rowLoader = new RowLoader<RapportVisiteResultatDetailRow> {
				Sql = " FROM " + TableName + " WHERE rapport_visite_resultat_id = " + rapportVisiteResultat.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}

		/// <summary>
		/// Holds every column value of a <c>rapport_visite_resultat_detail</c> row.
		/// </summary>
		private struct RapportVisiteResultatDetailRecord {
			public string CategorieDescription;
			public int? CategorieOrdre;
			public string DetailCode;
			public string DetailDescription;
			public int? DetailIncludeNote;
			public int? DetailOrdre;
			public int? DetailType;
			public int Id;
			public string Note;
			public decimal? NumericValue;
			public int? RapportVisiteDetailId;
			public string RapportVisiteResultatId;
			public string TextValue;
		}
	}
}
