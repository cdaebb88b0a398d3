/*
 * Maps one row of the personne_lien table to an editable, validated object and moves it to and
 * from the server as SQL text sent through WebCommand. The column values live in a private struct
 * held in more than one place: _current receives edits, and _original keeps the last loaded or
 * saved values so that an UPDATE can find the row by its key as it was before the edits.
 * BeginEdit, CancelEdit and EndEdit take and restore a snapshot of _current. Property setters mark
 * the row dirty, check their field and raise a notification. LoadAsync reads rows by column
 * position in SelectClause order, and the static helpers build FROM/WHERE clauses; the
 * person-based helpers join link rows to person rows once both parallel loads have finished.
 */
namespace SyvoRio.Models.Data
{
	using SyvoRio.Helpers;
	using SyvoRio.Models;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	
	public class PersonneLienRow: Row, System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// Matches the nine columns in SelectClause and the nine fields of PersonneLienRecord.
		/// </summary>
		public const int FieldCount = 9;
		/// <summary>
		/// Column order matters: LoadAsync reads ordinals 0 to 8 in exactly this order, so adding
		/// or reordering a column needs matching changes to the reader indices.
		/// </summary>
		public const string SelectClause = "SELECT t.aut_venir_chercher,t.contact_urgence,t.csg_statut,t.date_modif,t.id_csg,t.personne_id,t.personne_liee_id,t.type,t.type_lien";
		object _backup;
		bool _backupIsDirty;
		PersonneLienRecord _current;
		PersonneLienRecord _original;
		
		#region FromClause

		/// <summary>
		/// TableName carries the alias t that SelectClause and the helper WHERE clauses use;
		/// RealTableName is the bare name used by INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;
		static PersonneLienRow()
		{
			TableName = "personne_lien t";
			RealTableName = "personne_lien";
		}
		
		#endregion FromClause
		
		#region Constructor
		
		/// <summary>
		/// Validate runs on the default record, whose key strings are null, so a new row starts
		/// with MandatoryField errors on PersonneId and PersonneLieeId until they are set.
		/// </summary>
		public PersonneLienRow()
		{
			Validate();
		}
		
		#endregion Constructor
		
		#region Methods
		
		/// <summary>
		/// Only the first call takes a snapshot; repeated calls do nothing until EndEdit or
		/// CancelEdit clears _backup. Because the record is a struct, _backup holds a boxed copy
		/// that later setter changes to _current do not reach. The dirty flag is saved as well so
		/// that a cancel can restore it.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = this._current;
			_backupIsDirty = IsDirty;
			this.OnBeginEdit();
		}
		
		/// <summary>
		/// Restores the values and the dirty flag, then re-runs Validate so the error list matches
		/// the restored values, and notifies with an empty property name instead of once per field.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup == null)
				return;
			this._current = (PersonneLienRecord)_backup;
			this._backup = null;
		
			this.IsDirty = this._backupIsDirty;
			this.Validate();
			this.OnNotify("");
		}
		
		/// <summary>
		/// A delete or save already in progress makes this return at once, and the callback is not
		/// called. The row is located by the composite key taken from _current, not from _original.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if (IsProcessing)
				return;
			IsProcessing = true;
		
			new WebCommand()
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _current.PersonneId.ToSql() + " AND `personne_liee_id` = " + _current.PersonneLieeId.ToSql()
			}.ExecuteNonQuery(result =>
			{
				// If reading the result throws, the processing flag is reset before the rethrow so
				// later calls are not blocked; RowState and IsDirty stay unchanged and the
				// callback is not called.
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				this.RowState = RowState.Deleted;
				this.IsProcessing = false;
				this.IsDirty = false;
				if (callback != null)
					callback();
			});
		}
		
		/// <summary>
		/// Keeps the edited values and only drops the snapshot, so the next BeginEdit takes a fresh
		/// one.
		/// </summary>
		public void EndEdit()
		{
			this._backup = null;
		}
		
		protected override void OnBeginEdit()
		{
		}
		
		private void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}
		
		/// <summary>
		/// With no rowLoader the query is SelectClause + " FROM personne_lien t". Distinct turns
		/// every "SELECT" in the select text into "SELECT DISTINCT". A non-empty rowLoader.Sql
		/// replaces the whole FROM part, so it must begin with its own " FROM".
		/// </summary>
		public static void LoadAsync(Action<List<PersonneLienRow>> callback, RowLoader<PersonneLienRow> rowLoader = null)
		{
			var selectClause = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var commandText = selectClause + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			
			// The reply is not synchronized with the dispatcher here; the finished list is handed
			// to the UI dispatcher explicitly at the end.
			var command = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
			
			command.ExecuteReader( result =>
			{
				var reader = result.ReadResult();
				var list = new List<PersonneLienRow>();
				
				try
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while(reader.Read())
					{
						var element = new PersonneLienRow();
						// Loaded rows count as already stored, so SaveAsync issues an UPDATE for
						// them, never an INSERT.
						element.RowState = RowState.Inserted;
				
						// Columns 0, 4, 7 and 8 are tested for NULL; the other columns are read
						// directly as non-null values.
						element._current.AutVenirChercher =  reader.IsDbNull(0) ? (System.Nullable<System.Boolean>)null : reader.GetBoolean(0);
						element._current.ContactUrgence = reader.GetBoolean(1);
						element._current.CsgStatut = reader.GetInt32(2);
						element._current.DateModif = reader.GetDateTime(3);
						element._current.IdCsg =  reader.IsDbNull(4) ? (System.Nullable<System.Int32>)null : reader.GetInt32(4);
						element._current.PersonneId = reader.GetString(5);
						element._current.PersonneLieeId = reader.GetString(6);
						element._current.Type =  reader.IsDbNull(7) ? (System.Nullable<System.Int32>)null : reader.GetInt32(7);
						element._current.TypeLien = reader.IsDbNull(8) ? null : reader.GetString(8);
						// The selector hook lets a caller fill extra data from a custom Select
						// after the nine standard columns are read.
						if (selector != null)
							selector(reader, element);
						// _original is copied only after the selector and validation have run, so
						// it includes whatever the selector set.
						element.Validate();
						element.IsDirty = false;
						element._original = element._current;
						list.Add(element);
					}
				}
				finally
				{
					// The reader is disposed even when a row fails to parse; the exception then
					// propagates and the callback never runs.
					if (reader != null)
						reader.Dispose();
				}
				
				// The callback receives an empty list when the query returns no rows.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}
		
		/// <summary>
		/// If a command is pending, this returns without calling back. If the row is clean or
		/// deleted, the callback runs at once and nothing is sent. Otherwise a Detached row is
		/// inserted and any other row is updated.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
		
			if (!IsDirty)
			{
				if (null != callback)
					callback();
			}
			else if (this.RowState == RowState.Deleted)
			{
				if (null != callback)
					callback();
			}
			else
			{
				IsProcessing = true;
				var command = new WebCommand();
				if (this.RowState == RowState.Detached)
				{
					command.CommandText = "INSERT INTO " + RealTableName + " " +
						"(`aut_venir_chercher`,`contact_urgence`,`csg_statut`,`date_modif`,`id_csg`,`personne_id`,`personne_liee_id`,`type`,`type_lien`) " +
						"VALUES (" + 
						_current.AutVenirChercher.ToSql() + "," + _current.ContactUrgence.ToSql() + "," + _current.CsgStatut.ToSql() + "," + _current.DateModif.ToSql() + "," + _current.IdCsg.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.PersonneLieeId.ToSql() + "," + _current.Type.ToSql() + "," + _current.TypeLien.ToSql() +")";
				}
				else
				{
					// The WHERE clause uses the _original key, so changing PersonneId or
					// PersonneLieeId rewrites the existing row's key. For example, a row loaded as
					// (A, B) and then given PersonneLieeId C is updated with personne_liee_id set
					// to C where the key is A and B.
					command.CommandText = "UPDATE " + RealTableName + " " +
						"SET " +
						"`aut_venir_chercher`=" + _current.AutVenirChercher.ToSql() + ",`contact_urgence`=" + _current.ContactUrgence.ToSql() + ",`csg_statut`=" + _current.CsgStatut.ToSql() + ",`date_modif`=" + _current.DateModif.ToSql() + ",`id_csg`=" + _current.IdCsg.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`personne_liee_id`=" + _current.PersonneLieeId.ToSql() + ",`type`=" + _current.Type.ToSql() + ",`type_lien`=" + _current.TypeLien.ToSql() + " " +
						"WHERE `personne_id` = " + _original.PersonneId.ToSql() + " AND `personne_liee_id` = " + _original.PersonneLieeId.ToSql();
				}
				// A struct copy of the values as sent; only this copy becomes _original, so edits
				// made while the command is pending are not taken for saved values.
				var saved = _current;
				command.ExecuteNonQuery(result =>
				{
					try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
					_original = saved;
					// After a successful INSERT the row is marked Inserted, so the next save sends
					// an UPDATE.
					this.RowState = RowState.Inserted;
					this.IsProcessing = false;
					this.IsDirty = false;
					if (callback != null)
						callback();
				});
			}
		}
		
		/// <summary>
		/// Math.Min(Int32.MaxValue, n) is simply n. TypeLien allows one character: "A" and null
		/// pass, while "AB" adds ContentToLong.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if (string.IsNullOrWhiteSpace(PersonneId))
				AddError("PersonneId", ErrorResources.MandatoryField);
			if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
			if (string.IsNullOrWhiteSpace(PersonneLieeId))
				AddError("PersonneLieeId", ErrorResources.MandatoryField);
			if (PersonneLieeId != null && PersonneLieeId.Length > Math.Min(Int32.MaxValue, 255))
				AddError("PersonneLieeId", string.Format(ErrorResources.ContentToLong, 255));
			if (TypeLien != null && TypeLien.Length > Math.Min(Int32.MaxValue, 1))
				AddError("TypeLien", string.Format(ErrorResources.ContentToLong, 1));
		}
		
		#endregion Methods
		
		#region AutVenirChercher
		[Display(AutoGenerateField=false)]
		
		public System.Nullable<System.Boolean> AutVenirChercher
		{
			get
			{
				return _current.AutVenirChercher;
			}
			set
			{
		
				// Non-string setters share this pattern: return when the value is equal, otherwise
				// store it, mark the row dirty, clear the field's errors and notify. Two nulls
				// compare equal.
				if (_current.AutVenirChercher == value)
					return;
				var oldValue = _current.AutVenirChercher;
				_current.AutVenirChercher = value;
				IsDirty = true;
				ClearErrors("AutVenirChercher");
		
				OnNotify("AutVenirChercher");
			}
		}


		#endregion AutVenirChercher
		#region ContactUrgence
		[Display(AutoGenerateField=false)]
		public bool ContactUrgence
		{
			get
			{
				return _current.ContactUrgence;
			}
			set
			{
		
				if (_current.ContactUrgence == value)
					return;
				var oldValue = _current.ContactUrgence;
				_current.ContactUrgence = value;
				IsDirty = true;
				ClearErrors("ContactUrgence");
		
				OnNotify("ContactUrgence");
			}
		}


		#endregion ContactUrgence
		#region CsgStatut
		[Display(AutoGenerateField=false)]
		public int CsgStatut
		{
			get
			{
				return _current.CsgStatut;
			}
			set
			{
		
				if (_current.CsgStatut == value)
					return;
				var oldValue = _current.CsgStatut;
				_current.CsgStatut = value;
				IsDirty = true;
				ClearErrors("CsgStatut");
		
				OnNotify("CsgStatut");
			}
		}


		#endregion CsgStatut
		#region DateModif
		[Display(AutoGenerateField=false)]
		public DateTime DateModif
		{
			get
			{
				return _current.DateModif;
			}
			set
			{
		
				if (_current.DateModif == value)
					return;
				var oldValue = _current.DateModif;
				_current.DateModif = value;
				IsDirty = true;
				ClearErrors("DateModif");
		
				OnNotify("DateModif");
			}
		}


		#endregion DateModif
		#region IdCsg
		[Display(AutoGenerateField=false)]
		public System.Nullable<System.Int32> IdCsg
		{
			get
			{
				return _current.IdCsg;
			}
			set
			{
		
				if (_current.IdCsg == value)
					return;
				var oldValue = _current.IdCsg;
				_current.IdCsg = value;
				IsDirty = true;
				ClearErrors("IdCsg");
		
				OnNotify("IdCsg");
			}
		}


		#endregion IdCsg
		#region PersonneId
		[Display(AutoGenerateField=false)]
		public string PersonneId
		{
			get
			{
				return _current.PersonneId;
			}
			set
			{
		
				// null and "" count as the same value, so swapping one for the other neither marks
				// the row dirty nor notifies.
				if ((_current.PersonneId ?? "") == (value ?? ""))
					return;
				if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
					return;
				var oldValue = _current.PersonneId;
				_current.PersonneId = value;
				IsDirty = true;
				ClearErrors("PersonneId");
				// Unlike the non-string setters, this one re-applies the field's Validate rules at
				// once, so errors follow the value as it changes.
				if (string.IsNullOrWhiteSpace(PersonneId))
					AddError("PersonneId", ErrorResources.MandatoryField);
				if (PersonneId != null && PersonneId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
		
				OnNotify("PersonneId");
			}
		}


		#endregion PersonneId
		#region PersonneLieeId
		[Display(AutoGenerateField=false)]
		public string PersonneLieeId
		{
			get
			{
				return _current.PersonneLieeId;
			}
			set
			{
		
				if ((_current.PersonneLieeId ?? "") == (value ?? ""))
					return;
				if ((_current.PersonneLieeId == "" ? null : _current.PersonneLieeId) == (value == "" ? null : value))
					return;
				var oldValue = _current.PersonneLieeId;
				_current.PersonneLieeId = value;
				IsDirty = true;
				ClearErrors("PersonneLieeId");
				if (string.IsNullOrWhiteSpace(PersonneLieeId))
					AddError("PersonneLieeId", ErrorResources.MandatoryField);
				if (PersonneLieeId != null && PersonneLieeId.Length > Math.Min(Int32.MaxValue, 255))
					AddError("PersonneLieeId", string.Format(ErrorResources.ContentToLong, 255));
		
				OnNotify("PersonneLieeId");
			}
		}


		#endregion PersonneLieeId
		#region Type
		[Display(AutoGenerateField=false)]
		public System.Nullable<System.Int32> Type
		{
			get
			{
				return _current.Type;
			}
			set
			{
		
				if (_current.Type == value)
					return;
				var oldValue = _current.Type;
				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
		
				OnNotify("Type");
			}
		}


		#endregion Type
		#region TypeLien
		[Display(AutoGenerateField=false)]
		public string TypeLien
		{
			get
			{
				return _current.TypeLien;
			}
			set
			{
		
				if ((_current.TypeLien ?? "") == (value ?? ""))
					return;
				if ((_current.TypeLien == "" ? null : _current.TypeLien) == (value == "" ? null : value))
					return;
				var oldValue = _current.TypeLien;
				_current.TypeLien = value;
				IsDirty = true;
				ClearErrors("TypeLien");
				if (TypeLien != null && TypeLien.Length > Math.Min(Int32.MaxValue, 1))
					AddError("TypeLien", string.Format(ErrorResources.ContentToLong, 1));
		
				OnNotify("TypeLien");
			}
		}


		#endregion TypeLien

		#region Method Extensions
			
		/// <summary>
		/// The link query and the person query run in parallel; WaitCountEvent(2) runs the join
		/// once both loads have signalled. Links are paired with persons on PersonneLieeId, and
		/// DistinctBy keeps the first link for each person, so a person linked twice appears once.
		/// </summary>
		public static void LoadParentsOfChildAsync(string enfantId, Action<List<PersonneLien>> callback)
		{
		var rowLoader = new RowLoader<PersonneLienRow>
		{
			Sql = string.Format(" FROM " + PersonneLienRow.TableName + " " +
				"WHERE t.personne_id = " + enfantId.ToSql() + " AND t.`type` in ({0},{1},{2},{3},{4},{5},{6},{7})",
				1, -106, -107, -108, -118, -119, -120, -121)
		};
		List<PersonneRow> personneRows = null;
		List<PersonneLienRow> personneLienRows = null;
		var wce = new WaitCountEvent(2, () =>
		{
			var list = (from l in personneLienRows join p in personneRows on l.PersonneLieeId equals p.Id select new PersonneLien { Lien = l, Personne = p }).ToList().DistinctBy(a => a.Personne.Id).ToList();
			callback(list);
		});
		PersonneLienRow.LoadAsync(
			r =>
			{
				personneLienRows = r;
				wce.Signal();
			}
		,rowLoader );
			PersonneRow.LoadParentsOfEnfantsAsync(enfantId, r =>
			{
				personneRows = r;
				wce.Signal();
			});
		}
			
		/// <summary>
		/// coalesce turns a NULL type into 0, which is not in the list, so links without a type
		/// land here and not among the parents.
		/// </summary>
		public static void LoadAutresOfChildAsync(string enfantId, Action<List<PersonneLien>> callback)
		{
		var rowLoader = new RowLoader<PersonneLienRow>
		{
			Sql = string.Format(" FROM " + PersonneLienRow.TableName + " " +
				"WHERE t.personne_id = " + enfantId.ToSql() + " AND coalesce(t.`type`,0) not in ({0},{1},{2},{3},{4},{5},{6},{7}) ",
				1, -106, -107, -108, -118, -119, -120, -121)
		};
		List<PersonneRow> personneRows = null;
		List<PersonneLienRow> personneLienRows = null;
		var wce = new WaitCountEvent(2, () =>
		{
			var list = (from l in personneLienRows join p in personneRows on l.PersonneLieeId equals p.Id select new PersonneLien { Lien = l, Personne = p }).ToList().DistinctBy(a => a.Personne.Id).ToList();
			callback(list);
		});
		PersonneLienRow.LoadAsync(
			r =>
			{
				personneLienRows = r;
				wce.Signal();
			}
		,rowLoader );
			PersonneRow.LoadAutresOfEnfantsAsync(enfantId, r =>
			{
				personneRows = r;
				wce.Signal();
			});
		}
			
		/// <summary>
		/// Returns raw link rows without joining persons. It selects the links whose personne_id
		/// belongs to a person with the given bc_id and whose type is in the same list as
		/// LoadParentsOfChildAsync.
		/// </summary>
		public static void LoadLinkForBCListAsync(int bcId, Action<List<PersonneLienRow>> callback)
		{
		var rowLoader = new RowLoader<PersonneLienRow>
		{
			Sql = string.Format(" FROM " + PersonneLienRow.TableName + " " +
				"JOIN personne p on t.personne_id = p.id WHERE p.bc_id = " + bcId.ToSql() + " AND t.`type` in ({0},{1},{2},{3},{4},{5},{6},{7})",
				1, -106, -107, -108, -118, -119, -120, -121)
		};
			LoadAsync(callback , rowLoader);
		}
			
		/// <summary>
		/// Takes links where the child is on either side. Each link is joined to persons through
		/// both ends, persons with Statut 220 are dropped, and DistinctBy then keeps one entry for
		/// each person.
		/// </summary>
		public static void LoadFreresSoeursOfChildAsync(string enfantId, Action<List<PersonneLien>> callback)
		{
		var rowLoader = new RowLoader<PersonneLienRow>
		{
			Sql = " FROM " + PersonneLienRow.TableName + " " +
				"WHERE (t.personne_id = " + enfantId.ToSql() + " or t.personne_liee_id =  " + enfantId.ToSql() + ")"
		};
		List<PersonneRow> personneRows = null;
		List<PersonneLienRow> personneLienRows = null;
		var wce = new WaitCountEvent(2, () =>
		{
			var list = (from l in personneLienRows join p in personneRows on l.PersonneLieeId equals p.Id where p.Statut != 220 select new PersonneLien { Lien = l, Personne = p })
			.Union(from l in personneLienRows join p in personneRows on l.PersonneId equals p.Id where p.Statut != 220 select new PersonneLien { Lien = l, Personne = p })
			.ToList().DistinctBy(a => a.Personne.Id).ToList();
			callback(list);
		});
		PersonneLienRow.LoadAsync(
			r =>
			{
				personneLienRows = r;
				wce.Signal();
			}
		,rowLoader );
			PersonneRow.LoadFreresSoeursOfEnfantsAsync(enfantId, r =>
			{
				personneRows = r;
				wce.Signal();
			});
		}
			#endregion

		#region current

		/// <summary>
		/// A struct, so each assignment copies every field; this keeps _backup, _original and the
		/// pending-save copy independent of later edits. Because _current is a field and not a
		/// property, its members can be assigned in place, as LoadAsync does.
		/// </summary>
		private struct PersonneLienRecord
		{
			public System.Nullable<System.Boolean> AutVenirChercher;
			public bool ContactUrgence;
			public int CsgStatut;
			public DateTime DateModif;
			public System.Nullable<System.Int32> IdCsg;
			public string PersonneId;
			public string PersonneLieeId;
			public System.Nullable<System.Int32> Type;
			public string TypeLien;
		}
		#endregion current
	}
}
