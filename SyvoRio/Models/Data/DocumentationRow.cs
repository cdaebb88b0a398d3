/*
 * Holds one row of the documentation table in memory, with change tracking, validation and
 * asynchronous persistence through WebCommand. Field values live in the private struct _current;
 * _original keeps the values last loaded or saved, and its Id keys UPDATE statements; _backup
 * holds a boxed copy of _current during an IEditableObject edit. Property setters mark the row
 * dirty, re-run that field's checks and raise a notification. SaveAsync sends an INSERT for
 * detached rows and an UPDATE otherwise, DeleteAsync sends a DELETE, and LoadAsync builds a
 * SELECT, turns each result row into a clean DocumentationRow and passes the list to the callback
 * on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	public class DocumentationRow : Row, IEditableObject
	{
		/// <summary>
		/// Matches the ten columns of SelectClause; their order fixes the reader indexes 0 to 9
		/// used in LoadAsync, so adding a column means changing both places.
		/// </summary>
		public const int FieldCount = 10;
		public const string SelectClause = "SELECT t.bc_id,t.date,t.id,t.mot_cle,t.note,t.personne_id,t.titre,t.type,t.url,t.visibility";

		/// <summary>
		/// Carries the alias t that SelectClause and the LoadAsync filters refer to; RealTableName
		/// has no alias because INSERT, UPDATE and DELETE statements use it.
		/// </summary>
		public static string TableName = "documentation t";
		public static string RealTableName = "documentation";

		/// <summary>
		/// Typed as object so that null means no edit is in progress; assigning the struct to it
		/// boxes a copy of it.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		private DocumentationRecord _current;
		private DocumentationRecord _original;

		/// <summary>
		/// Being a struct, assigning one record to another copies every field, which is how
		/// _original and _backup take snapshots of _current.
		/// </summary>
		private struct DocumentationRecord
		{
			public Nullable<Int32> BcId;
			public Nullable<DateTime> Date;
			public String Id;
			public String MotCle;
			public Nullable<Int32> Note;
			public String PersonneId;
			public String Titre;
			public Nullable<Int32> Type;
			public String Url;
			public Nullable<Int32> Visibility;
		}

		public DocumentationRow()
		{
			// A new row has a null Id, so it starts out with the MandatoryField error on Id.
			Validate();
		}

		#region Edit Methods

		public void BeginEdit()
		{
			// A nested BeginEdit is ignored, so CancelEdit always returns to the values from the
			// first call.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			// Calls the base implementation directly, because the override below is empty.
			base.OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null) return;
			// Restores every field at once and also the dirty flag from before the edit, so
			// cancelling an edit on a clean row leaves it clean.
			_current = (DocumentationRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			// Sends one notification with an empty name instead of one per field.
			OnNotify("");
		}

		public void EndEdit()
		{
			// Keeps the edited values and only drops the snapshot; IsDirty stays as the setters
			// left it.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Math.Min(int.MaxValue, n) is simply n; for example, an Id of 256 characters gets
		/// ContentToLong formatted with 255.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrWhiteSpace(Id)) AddError("Id", SyvoRio.ErrorResources.MandatoryField);
			if (Id != null && Id.Length > Math.Min(int.MaxValue, 255)) AddError("Id", string.Format(SyvoRio.ErrorResources.ContentToLong, 255));
			if (MotCle != null && MotCle.Length > Math.Min(int.MaxValue, 1000)) AddError("MotCle", string.Format(SyvoRio.ErrorResources.ContentToLong, 1000));
			if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(SyvoRio.ErrorResources.ContentToLong, 255));
			if (Titre != null && Titre.Length > Math.Min(int.MaxValue, 1000)) AddError("Titre", string.Format(SyvoRio.ErrorResources.ContentToLong, 1000));
			if (Url != null && Url.Length > Math.Min(int.MaxValue, 1000)) AddError("Url", string.Format(SyvoRio.ErrorResources.ContentToLong, 1000));
		}

		#endregion Edit Methods

		#region Properties

		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public Nullable<Int32> BcId
		{
			get { return _current.BcId; }
			set 
			{ 
				// Nullable comparison treats two nulls as equal, so assigning null over null
				// changes nothing and does not dirty the row.
				if (_current.BcId == value) return;
				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
				// Numeric and date fields have no checks, so clearing their errors is the whole
				// validation step.
				ClearErrors("BcId");
				OnNotify("BcId");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public Nullable<DateTime> Date
		{
			get { return _current.Date; }
			set 
			{ 
				if (_current.Date == value) return;
				var oldValue = _current.Date;
				_current.Date = value;
				IsDirty = true;
				ClearErrors("Date");
				OnNotify("Date");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public String Id
		{
			get { return _current.Id; }
			set 
			{ 
				// null and "" count as the same value, so replacing null with "" returns early
				// without marking the row dirty.
				if ((_current.Id ?? "") == (value ?? "")) return;
				if ((_current.Id == "" ? null : _current.Id) == (value == "" ? null : value)) return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				 // ClearErrors has just removed this field's errors, so the same Id rules as
				 // Validate are applied again here for this field alone.
				 if (string.IsNullOrWhiteSpace(Id)) AddError("Id", SyvoRio.ErrorResources.MandatoryField);
 				if (Id != null && Id.Length > Math.Min(int.MaxValue, 255)) AddError("Id", string.Format(SyvoRio.ErrorResources.ContentToLong, 255));
				OnNotify("Id");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public String MotCle
		{
			get { return _current.MotCle; }
			set 
			{ 
				if ((_current.MotCle ?? "") == (value ?? "")) return;
				if ((_current.MotCle == "" ? null : _current.MotCle) == (value == "" ? null : value)) return;
				var oldValue = _current.MotCle;
				_current.MotCle = value;
				IsDirty = true;
				ClearErrors("MotCle");
				 if (MotCle != null && MotCle.Length > Math.Min(int.MaxValue, 1000)) AddError("MotCle", string.Format(SyvoRio.ErrorResources.ContentToLong, 1000));
				OnNotify("MotCle");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public Nullable<Int32> Note
		{
			get { return _current.Note; }
			set 
			{ 
				if (_current.Note == value) return;
				var oldValue = _current.Note;
				_current.Note = value;
				IsDirty = true;
				ClearErrors("Note");
				OnNotify("Note");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public String PersonneId
		{
			get { return _current.PersonneId; }
			set 
			{ 
				if ((_current.PersonneId ?? "") == (value ?? "")) return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				 if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255)) AddError("PersonneId", string.Format(SyvoRio.ErrorResources.ContentToLong, 255));
				OnNotify("PersonneId");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public String Titre
		{
			get { return _current.Titre; }
			set 
			{ 
				if ((_current.Titre ?? "") == (value ?? "")) return;
				if ((_current.Titre == "" ? null : _current.Titre) == (value == "" ? null : value)) return;
				var oldValue = _current.Titre;
				_current.Titre = value;
				IsDirty = true;
				ClearErrors("Titre");
				 if (Titre != null && Titre.Length > Math.Min(int.MaxValue, 1000)) AddError("Titre", string.Format(SyvoRio.ErrorResources.ContentToLong, 1000));
				OnNotify("Titre");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public Nullable<Int32> Type
		{
			get { return _current.Type; }
			set 
			{ 
				if (_current.Type == value) return;
				var oldValue = _current.Type;
				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
				OnNotify("Type");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public String Url
		{
			get { return _current.Url; }
			set 
			{ 
				if ((_current.Url ?? "") == (value ?? "")) return;
				if ((_current.Url == "" ? null : _current.Url) == (value == "" ? null : value)) return;
				var oldValue = _current.Url;
				_current.Url = value;
				IsDirty = true;
				ClearErrors("Url");
				 if (Url != null && Url.Length > Math.Min(int.MaxValue, 1000)) AddError("Url", string.Format(SyvoRio.ErrorResources.ContentToLong, 1000));
				OnNotify("Url");
			}
		}
		
		[System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
		public Nullable<Int32> Visibility
		{
			get { return _current.Visibility; }
			set 
			{ 
				if (_current.Visibility == value) return;
				var oldValue = _current.Visibility;
				_current.Visibility = value;
				IsDirty = true;
				ClearErrors("Visibility");
				OnNotify("Visibility");
			}
		}
		
		#endregion Properties

		#region Save Methods

		public void SaveAsync(System.Action callback)
		{
			// A call made while a save or delete is pending returns without invoking the callback.
			if (IsProcessing) return;
			// Clean or deleted rows need no command, so the callback runs at once, synchronously.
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
			var command = new WebCommand();
			// Only Detached rows are inserted; any other state, including Inserted after a load or
			// an earlier save, leads to an UPDATE.
			if (RowState == RowState.Detached)
			{
				command.CommandText = "INSERT INTO " + RealTableName +
					" (`bc_id`,`date`,`id`,`mot_cle`,`note`,`personne_id`,`titre`,`type`,`url`,`visibility`) VALUES (" +
					_current.BcId.ToSql() + "," +
					_current.Date.ToSql() + "," +
					_current.Id.ToSql() + "," +
					_current.MotCle.ToSql() + "," +
					_current.Note.ToSql() + "," +
					_current.PersonneId.ToSql() + "," +
					_current.Titre.ToSql() + "," +
					_current.Type.ToSql() + "," +
					_current.Url.ToSql() + "," +
					_current.Visibility.ToSql() + ")";
			}
			else
			{
				// The WHERE clause uses _original.Id, so a changed key still finds the stored row:
				// changing Id from "A" to "B" gives SET `id`='B' ... WHERE `id` = 'A'.
				command.CommandText = "UPDATE " + RealTableName +
					" SET `bc_id`=" + _current.BcId.ToSql() +
					",`date`=" + _current.Date.ToSql() +
					",`id`=" + _current.Id.ToSql() +
					",`mot_cle`=" + _current.MotCle.ToSql() +
					",`note`=" + _current.Note.ToSql() +
					",`personne_id`=" + _current.PersonneId.ToSql() +
					",`titre`=" + _current.Titre.ToSql() +
					",`type`=" + _current.Type.ToSql() +
					",`url`=" + _current.Url.ToSql() +
					",`visibility`=" + _current.Visibility.ToSql() +
					" WHERE `id` = " + _original.Id.ToSql();
			}
			// Captures the values that were sent; they become _original on success, so the next
			// UPDATE is keyed on the Id actually stored.
			var saved = _current;
			command.ExecuteNonQuery(result =>
			{
				// On failure only IsProcessing is reset before the exception is rethrown, so
				// RowState, IsDirty and _original stay unchanged and the callback is not called.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				_original = saved;
				// Marking the row Inserted makes the next SaveAsync issue an UPDATE instead of a
				// second INSERT.
				RowState = RowState.Inserted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public void DeleteAsync(System.Action callback)
		{
			if (IsProcessing) return;
			IsProcessing = true;
			// The key here comes from _current.Id, unlike UPDATE, which uses _original.Id.
			var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				// Once a row is Deleted, SaveAsync returns through its Deleted branch without
				// sending anything.
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		#endregion Save Methods

		#region Load Methods

		public static void LoadAsync(System.Action<List<DocumentationRow>> callback, RowLoader<DocumentationRow> rowLoader = null)
		{
			// An empty Select falls back to the default column list; the columns still have to
			// follow the order that the reader indexes below expect.
			var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			// string.Replace changes every occurrence of SELECT in the clause, not only the first.
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			// A custom Sql replaces the whole FROM part, so it has to supply the table and alias
			// itself.
			var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			// The reply is not synchronized with the dispatcher here; the list is handed to the UI
			// thread explicitly at the end.
			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
			{
				var list = new List<DocumentationRow>();
				var reader = result.ReadResult();
				using (reader)
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Loaded rows are Inserted, so saving them later issues an UPDATE keyed on
						// their loaded Id.
						var row = new DocumentationRow { RowState = RowState.Inserted };
						row._current = new DocumentationRecord
						{
							BcId = reader.IsDbNull(0) ? default(int?) : reader.GetInt32(0),
							Date = reader.IsDbNull(1) ? default(DateTime?) : reader.GetDateTime(1),
							Id = reader.GetString(2),
							MotCle = reader.IsDbNull(3) ? null : reader.GetString(3),
							Note = reader.IsDbNull(4) ? default(int?) : reader.GetInt32(4),
							PersonneId = reader.IsDbNull(5) ? null : reader.GetString(5),
							Titre = reader.IsDbNull(6) ? null : reader.GetString(6),
							Type = reader.IsDbNull(7) ? default(int?) : reader.GetInt32(7),
							Url = reader.IsDbNull(8) ? null : reader.GetString(8),
							Visibility = reader.IsDbNull(9) ? default(int?) : reader.GetInt32(9)
						};
						// The selector runs after the standard columns are filled and may read
						// more columns or set properties; the IsDirty reset and the _original
						// snapshot that follow then count those changes as loaded state.
						if (selector != null) selector(reader, row);
						row.Validate();
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				// Runs the callback on the dispatcher thread with the full list, which is empty
				// when no rows match.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Builds the FROM/WHERE part of the query; WHERE 1 = 1 lets each optional filter start
		/// with and. The text search wraps texte in % on both sides and matches keywords, title or
		/// the joined documentation_texte text. typeDoc 0 limits type to 0-2 and typeDoc 1 to 3-6;
		/// any other value adds no type-set filter. The bc filter keeps rows with that bc_id and
		/// visibility 1, rows with visibility 2, and rows whose personne_id equals personne.
		/// </summary>
		public static void LoadAsync(string texte, int type, int typeDoc, int bc, string personne, System.Action<List<DocumentationRow>> callback)
		{
			LoadAsync(callback, new RowLoader<DocumentationRow>
			{
			Sql = " FROM " + TableName + " LEFT OUTER JOIN documentation_texte dt on dt.documentation_id = t.id  WHERE 1 = 1 " +
			(texte.IsDefined()?" and (t.mot_cle like " + ("%" + texte + "%").ToSql() + " or t.titre like " + ("%" + texte + "%").ToSql() + " or dt.texte like " + ("%" + texte + "%").ToSql() + ")":"") +
			(type.IsDefined()?" and t.type = " + type.ToSql():"") +
			(typeDoc == 0?" and t.type in (0,1,2)":"") +
			(typeDoc == 1?" and t.type in (3,4,5,6)":"") +
			(bc.IsDefined()?" and ( (t.bc_id = " + bc.ToSql() + " and t.visibility = 1) or t.visibility = 2 or t.personne_id = " + personne.ToSql() + " )":"") +
			""
			});
		}

		#endregion Load Methods
	}
}
