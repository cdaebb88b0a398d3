/*
 * Maps each row of the evenement_acces table to an editable, validated object and moves it to and
 * from the server through WebCommand. A loaded row copies the reader's columns into the _current
 * record and keeps a copy in _original. Property setters change _current and mark the row dirty.
 * SaveAsync then sends an INSERT or an UPDATE depending on RowState, and DeleteAsync removes the
 * stored row by id. LoadBCAsync runs a count query first, then a paged joined query, and its
 * selector fills display-only properties that are never saved.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Graphics;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using System.Text;
using Telerik.Windows.Controls.GridView;

/// <summary>
/// This is a generated file and it can be recreated at any time from its template.
/// All your changes to this file may therefore be lost in the future.
/// </summary>
namespace SyvoRio.Models.Data
{
	public class EvenementAccesRow: Row, IEditableObject
	{
		/// <summary>
		/// Matches the eight columns of SelectClause, so any extra columns a selector reads start
		/// at ordinal 8.
		/// </summary>
		public const int FieldCount = 8;
		/// <summary>
		/// The column order here fixes the ordinals 0 to 7 that LoadAsync reads, so both must
		/// change together.
		/// </summary>
		public const string SelectClause = "SELECT t.action,t.date,t.error,t.event,t.id,t.input,t.puce_id,t.tableau_id";
		/// <summary>
		/// Holds a boxed copy of the record while an edit is open; because the record is a struct,
		/// later property sets on _current leave this copy untouched. Null means no edit is open.
		/// </summary>
		object _backup;
		bool _backupIsDirty;
		EvenementAccesRecord _current;
		/// <summary>
		/// The last values known to match the database; UPDATE targets its Id, so changing Id in
		/// memory still updates the stored row.
		/// </summary>
		EvenementAccesRecord _original;
		/// <summary>
		/// TableName carries the alias t used by the SELECT clauses and joins; RealTableName has no
		/// alias and is used in INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName, RealTableName;

		static EvenementAccesRow()
		{
			TableName = "evenement_acces t";
			RealTableName = "evenement_acces";
		}

		public EvenementAccesRow()
		{
			// Validating at construction gives a new row, whose PuceId is null, a mandatory-field
			// error from the start.
			Validate();
		}

		public void BeginEdit()
		{
			// Repeated BeginEdit calls keep the first snapshot until EndEdit or CancelEdit clears
			// it.
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup != null)
			{
				_current = (EvenementAccesRecord)_backup;
				_backup = null;
				IsDirty = _backupIsDirty;
				Validate();
				// Notifies with an empty name instead of one call per restored property.
				OnNotify("");
			}
		}

		public void DeleteAsync(Action callback)
		{
			// A call made while another request is in flight returns without running the callback.
			if (IsProcessing)
				return;
			IsProcessing = true;
			var c = new WebCommand
			{
				CommandText =
					"DELETE FROM " + RealTableName +
					" WHERE `id` = " + _current.Id.ToSql()
			};
			c.ExecuteNonQuery(result =>
			{
				// Clears IsProcessing before rethrowing, so a failed delete does not block later
				// calls.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
			});
		}

		public void EndEdit()
		{
			// Keeps the edited values and leaves IsDirty as it is, so SaveAsync is still needed to
			// persist them.
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		void OnRowChanged()
		{
			if (RowChanged != null)
				RowChanged(this);
		}

		public static void LoadAsync(
			Action<List<EvenementAccesRow>> callback,
			RowLoader<EvenementAccesRow> rowLoader = null)
		{
            // With no loader, the query is SelectClause plus " FROM evenement_acces t". A loader's
            // Sql must supply its own FROM part, and it may start with extra columns.
            string sql = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Only the select clause has been built at this point, so a SELECT inside
            // rowLoader.Sql is not turned into SELECT DISTINCT.
            sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            string r = sql +
                (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ?
                " FROM " + TableName :
                rowLoader.Sql);
            // The result handler is not requested on the dispatcher; the finished list is posted
            // to it explicitly at the end.
            var c = new WebCommand { CommandText = r, IsSynchronizedWithDispatcher = false };
			c.ExecuteReader(result =>
			{
				using (var reader = result.ReadResult())
				{
					var list = new List<EvenementAccesRow>();
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Inserted marks the row as already stored, so a later SaveAsync sends an
						// UPDATE.
						var row = new EvenementAccesRow
						{
							RowState = RowState.Inserted,
							_current = new EvenementAccesRecord
							{
								Action = reader.GetInt32(0),
								Date = reader.GetDateTime(1),
								Error = reader.GetInt32(2),
								Event = reader.GetInt32(3),
								Id = reader.GetInt32(4),
								Input = reader.GetInt32(5),
								PuceId = reader.GetString(6),
								TableauId = reader.GetInt32(7)
							}
						};
						// Lets a loader read columns past ordinal 7 into the extra properties.
						if (selector != null)
							selector(reader, row);
						row.Validate();
						// Clears the dirty flag after the row has been filled, so a freshly loaded
						// row counts as unchanged.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing)
				return;
			// A clean row, or one already deleted, completes at once through the callback without
			// a request.
			if (!IsDirty)
			{
				if (callback != null)
					callback();
				return;
			}
			if (this.RowState == RowState.Deleted)
			{
				if (callback != null)
					callback();
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand();
			if (RowState == RowState.Detached)
			{
				// Sends the id explicitly and then reads LAST_INSERT_ID(). Assigning that value
				// through the Id setter marks the row dirty, and the flag is cleared again at the
				// end of the handler.
				cmd.CommandText =
					"INSERT INTO " + RealTableName + " (`action`,`date`,`error`,`event`,`id`,`input`,`puce_id`,`tableau_id`) " +
					"VALUES (" + _current.Action.ToSql() +
					"," + _current.Date.ToSql() +
					"," + _current.Error.ToSql() +
					"," + _current.Event.ToSql() +
					"," + _current.Id.ToSql() +
					"," + _current.Input.ToSql() +
					"," + _current.PuceId.ToSql() +
					"," + _current.TableauId.ToSql() +
					");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(result =>
				{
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
				cmd.CommandText =
					"UPDATE " + RealTableName + " SET " +
					"`action`=" + _current.Action.ToSql() +
					",`date`=" + _current.Date.ToSql() +
					",`error`=" + _current.Error.ToSql() +
					",`event`=" + _current.Event.ToSql() +
					",`id`=" + _current.Id.ToSql() +
					",`input`=" + _current.Input.ToSql() +
					",`puce_id`=" + _current.PuceId.ToSql() +
					",`tableau_id`=" + _current.TableauId.ToSql() +
					" WHERE `id` = " + _original.Id.ToSql();
				// Captures the values actually sent, so _original reflects the request rather than
				// any edits made while it is pending.
				var saved = _current;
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
		}

		public override void Validate()
		{
			base.Validate();
			// PuceId is mandatory; the length check below caps it at 20 characters, because
			// Math.Min here always yields 20.
			if (String.IsNullOrWhiteSpace(PuceId))
				AddError("PuceId", ErrorResources.MandatoryField);
			if (PuceId != null && PuceId.Length > Math.Min(Int32.MaxValue, 20))
				AddError("PuceId", String.Format(ErrorResources.ContentToLong, 20));
		}


		struct EvenementAccesRecord
		{
			public int Action;
			public DateTime Date;
			public int Error;
			public int Event;
			public int Id;
			public int Input;
			public string PuceId;
			public int TableauId;
		}

		[Display(AutoGenerateField=false)]
		public int Action
		{
			get
			{
				return _current.Action;
			}
			set
			{
				// The numeric and date setters follow one pattern: they act only on a real change,
				// mark the row dirty, clear that field's errors and notify. None of them
				// validates.
				if (_current.Action != value)
				{
					var oldvalue = _current.Action;
					_current.Action = value;
					IsDirty = true;
					ClearErrors("Action");
					OnNotify("Action");
				}
			}
		}

		public static void LoadAsync(
			int tableau_id,
			Action<List<EvenementAccesRow>> callback)
		{
			// Loads every event of one tableau through the general loader.
			var rowLoader = new RowLoader<EvenementAccesRow> {
				Sql = " FROM " + TableName +
				" WHERE tableau_id = " + tableau_id.ToSql()
			};
			LoadAsync(callback, rowLoader);
		}
		
		[Display(AutoGenerateField=false)]
		public DateTime Date
		{
			get
			{
				return _current.Date;
			}
			set
			{
				if (_current.Date != value)
				{
					var oldvalue = _current.Date;
					_current.Date = value;
					IsDirty = true;
					ClearErrors("Date");
					OnNotify("Date");
				}
			}
		}

		[Display(AutoGenerateField=false)]
		public int Error
		{
			get
			{
				return _current.Error;
			}
			set
			{
				if (_current.Error != value)
				{
					var oldvalue = _current.Error;
					_current.Error = value;
					IsDirty = true;
					ClearErrors("Error");
					OnNotify("Error");
				}
			}
		}

		[Display(AutoGenerateField=false)]
		public int Event
		{
			get
			{
				return _current.Event;
			}
			set
			{
				if (_current.Event != value)
				{
					var oldvalue = _current.Event;
					_current.Event = value;
					IsDirty = true;
					ClearErrors("Event");
					OnNotify("Event");
				}
			}
		}

		[Display(AutoGenerateField=false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}
			set
			{
				if (_current.Id != value)
				{
					var oldvalue = _current.Id;
					_current.Id = value;
					IsDirty = true;
					ClearErrors("Id");
					OnNotify("Id");
				}
			}
		}

		[Display(AutoGenerateField=false)]
		public int Input
		{
			get
			{
				return _current.Input;
			}
			set
			{
				if (_current.Input != value)
				{
					var oldvalue = _current.Input;
					_current.Input = value;
					IsDirty = true;
					ClearErrors("Input");
					OnNotify("Input");
				}
			}
		}

		[Display(AutoGenerateField=false)]
		public string PuceId
		{
			get
			{
				return _current.PuceId;
			}
			set
			{
				// Treats null and "" as equal. With a current value of null, setting "" counts as
				// no change, so the row stays clean.
				if ((_current.PuceId ?? "") != (value ?? "")
					&& (_current.PuceId == "" ? null : _current.PuceId) != (value == "" ? null : value))
				{
					var oldvalue = _current.PuceId;
					_current.PuceId = value;
					IsDirty = true;
					ClearErrors("PuceId");
					// Repeats Validate's rules for this field only, so the field's error state is
					// current after each change.
					if (String.IsNullOrWhiteSpace(PuceId))
						AddError("PuceId", ErrorResources.MandatoryField);
					if (PuceId != null && PuceId.Length > Math.Min(Int32.MaxValue, 20))
						AddError("PuceId", String.Format(ErrorResources.ContentToLong, 20));
					OnNotify("PuceId");
				}
			}
		}

		[Display(AutoGenerateField=false)]
		public int TableauId
		{
			get
			{
				return _current.TableauId;
			}
			set
			{
				if (_current.TableauId != value)
				{
					var oldvalue = _current.TableauId;
					_current.TableauId = value;
					IsDirty = true;
					ClearErrors("TableauId");
					OnNotify("TableauId");
				}
			}
		}

		/// <summary>
		/// The display properties below are not part of the record, so they are not saved, not
		/// restored by CancelEdit and not tracked by IsDirty.
		/// </summary>
		public string ModeleAcces { get; set; }

		public string PersonneNom { get; set; }

		public string PersonneId { get; set; }

		public string InstallationNom { get; set; }

		public string PuceCode { get; set; }

		public static void LoadBCAsync(
			int bc_id,
			DateTime startFilter, 
			DateTime endFilter, 
			string personneFiltre, 
			int installationId, 
			int personneType,
			int pageIndex,
			int pageSize,
			Action< List<EvenementAccesRow>, int> callback)
		{
			// Receives the COUNT(DISTINCT t.id) result and is passed to the callback as its second
			// argument.
			int _pageCount = 0;
			// personneFiltre must be non-null, because its Length is read here.
			string personneIds = personneFiltre.Length > 0 ? SanitizeIdList(personneFiltre) : "";

			// The schedule join matches an event when its time falls inside the debut to fin
			// window. When debut is later than fin, the window crosses midnight: with debut 22:00
			// and fin 06:00, an event at 23:30 matches. Equal times match the whole day, and
			// dayofweek 1 selects dimanche. The date filter runs from 00:00:00 on the start day to
			// 23:59:59 on the end day.
			string sql = 
			" FROM " + EvenementAccesRow.TableName +
			" INNER JOIN Tableau ta ON ta.id = t.tableau_id" +
			" INNER JOIN bc_remote_access bra ON ta.bc_remote_access_id = bra.id" +
			" INNER JOIN installation i ON i.id = ta.installation_id" +
			" LEFT OUTER JOIN puce pu ON pu.id = t.puce_id" +
			" LEFT OUTER JOIN educatrice_puce ep ON t.puce_id = ep.puce_id" +
			" LEFT OUTER JOIN personne p ON ep.personne_id = p.id" +
			" LEFT OUTER JOIN personne p2 ON p2.puce_id = t.puce_id AND p2.bc_id = " + bc_id.ToSql() +

			" LEFT OUTER JOIN " +
			"( SELECT hi.Description,hi.dimanche,hi.lundi,hi.mardi,hi.mercredi,hi.jeudi,hi.vendredi,hi.samedi,hi.installation_id,hi.debut,hi.fin,hup.puce_id " +
			"FROM horaire_installation hi INNER JOIN horaire_installation_puce hup ON hi.id = hup.horaire_installation_id ) " +
			"hi ON hi.installation_id = ta.installation_id " +
			"AND (IF(TIME(hi.debut) > TIME(hi.fin),TIME(t.date) <= TIME(hi.fin) OR TIME(hi.debut) <= TIME(t.date),TIME(t.date) BETWEEN TIME(hi.debut) AND TIME(hi.fin)) OR TIME(hi.debut) = TIME(hi.fin)) " +
			"AND hi.puce_id = t.puce_id AND  " +
			"CASE WHEN dayofweek(t.date) = 1 THEN hi.dimanche = 1 WHEN dayofweek(t.date) = 2 THEN hi.lundi = 1 WHEN dayofweek(t.date) = 3 THEN hi.mardi = 1 WHEN dayofweek(t.date) = 4 THEN hi.mercredi = 1 WHEN dayofweek(t.date) = 5 THEN hi.jeudi = 1 WHEN dayofweek(t.date) = 6 THEN hi.vendredi = 1 WHEN dayofweek(t.date) = 7 THEN hi.samedi = 1 END " +

			" WHERE bra.bc_id = " + bc_id.ToSql() +
			" AND t.date BETWEEN " + new DateTime(startFilter.Year, startFilter.Month, startFilter.Day, 00, 00, 00).ToSql() + " AND " + new DateTime(endFilter.Year, endFilter.Month, endFilter.Day, 23, 59, 59).ToSql() +
			(personneFiltre.Length > 0 ? " AND (p.id IN (" + personneIds + ") OR p2.id IN (" + personneIds + "))" : "") +
			(installationId > 0 ? " AND ta.installation_id = " + installationId : "") +
			(personneType > 0 ? " AND (p.personne_type_id = " + personneType + " OR p2.personne_type_id = " + personneType + ")" : "");

			var w = new WebCommand();
			// Counts distinct events first, so the total ignores duplicate rows produced by the
			// left joins.
			w.CommandText = "SELECT COUNT(DISTINCT t.id) " + sql;
            w.ExecuteScalar(r => {
 
                _pageCount = Convert.ToInt32(r.ReadResult());

				// The leading comma appends five columns after SelectClause at ordinals 8 to 12,
				// and the FROM part follows them. The offset is pageIndex times pageSize:
				// pageIndex 2 with pageSize 50 gives LIMIT 100, 50. Distinct removes duplicate
				// joined rows.
				RowLoader<EvenementAccesRow> rowLoader = new RowLoader<EvenementAccesRow> {
					Sql = ",IF(p.nom is null AND p.prenom is null,CONCAT(p2.nom,' ',p2.prenom),CONCAT(p.nom,' ',p.prenom)) AS PersonneNom" +
					",hi.Description" +
					",IF(p.id is null,p2.id,p.id) AS PersonneId" +
					",i.nom AS InstallationNom" +
					",COALESCE(pu.code,t.puce_id) AS PuceCode" +
					sql +
					" ORDER BY t.date DESC LIMIT " + (pageIndex * pageSize) + ", " + pageSize,
					Selector = LoadBC,
	                Distinct = true
				};
				EvenementAccesRow.LoadAsync((List<EvenementAccesRow> list) => callback(list, _pageCount), rowLoader);
            });
		}

		static string SanitizeIdList(string ids)
		{
			// Trims each comma-separated part, skips empty ones and converts the rest with ToSql.
			// If nothing is left it returns NULL, and IN (NULL) matches no row.
			var valid = new List<string>();
			foreach (var part in ids.Split(','))
			{
				if (part.Trim().Length > 0)
					valid.Add(part.Trim().ToSql());
			}
			return valid.Count > 0 ? String.Join(",", valid.ToArray()) : "NULL";
		}

		static void LoadBC(WebReader w, EvenementAccesRow r)
		{
			// Reads ordinals in the order of the extra columns in LoadBCAsync, so hi.Description
			// lands in ModeleAcces.
			r.PersonneNom = w.GetString(8, "");
			r.ModeleAcces = w.GetString(9, "");
			r.PersonneId = w.GetString(10, "");
			r.InstallationNom = w.GetString(11, "");
			r.PuceCode = w.GetString(12, "");
		}

		public static void DeleteBCAsync(
			int bc_id,
			DateTime startFilter,
			DateTime endFilter,
			Action callback)
		{
			var w = new WebCommand();
			// Deletes every event of the given bc_id in the inclusive day range, reaching bc_id
			// through the tableau's installation.
			w.CommandText =
			"DELETE ea " +
			" FROM evenement_acces ea" +
			" INNER JOIN tableau t ON ea.tableau_id = t.id" +
			" INNER JOIN installation i ON i.id = t.installation_id" +
			" WHERE i.bc_id = " + bc_id.ToSql() +
			" AND ea.date BETWEEN " + new DateTime(startFilter.Year, startFilter.Month, startFilter.Day, 00, 00, 00).ToSql() + " AND " + new DateTime(endFilter.Year, endFilter.Month, endFilter.Day, 23, 59, 59).ToSql();

			w.ExecuteNonQuery(r => {
				if (callback.IsNotNull(null))
					callback();
			});
		}

    }
}
