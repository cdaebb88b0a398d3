/*
 * Maps one groupe_contact database row to an editable, validating object whose values live in a
 * private record struct, with _current holding edits and _original the last stored state.
 * LoadAsync fills rows from a WebCommand reader and posts the list to the UI dispatcher. SaveAsync
 * chooses INSERT or UPDATE from RowState, and DeleteAsync deletes by Id. LoadMembresAsync chains
 * two loads: the contact's GroupeContactUserRow links, then one PersonneRow per link, returning
 * the collected people once every lookup has answered.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;
using SyvoRio.Models;
using SyvoRio.Models.Data;


namespace SyvoRio.Models.Data
{

	public class GroupeContactRow : Row, IEditableObject
	{
		public const int FieldCount = 5;

		/// <summary>
		/// Reader ordinals 0 to 4 in LoadAsync follow this column order.
		/// </summary>
		public const string SelectClause = "SELECT t.bc_id,t.id,t.nom,t.personne_id,t.status";

		private object _backup;
		private bool _backupIsDirty;

		private GroupeContactRecord _current;
		/// <summary>
		/// Holds the stored values; the UPDATE in SaveAsync matches the row on _original.Id.
		/// </summary>
		private GroupeContactRecord _original;

		private struct GroupeContactRecord
		{
			public int? BcId;

			public int Id;

			public string Nom;

			public string PersonneId;

			public int? Status;

		}

		public static string TableName;

		public static string RealTableName;

		static GroupeContactRow()
		{
			TableName = "groupe_contact t";
			RealTableName = "groupe_contact";
		}


		public GroupeContactRow()
		{
			Validate();
		}


		public void BeginEdit()
		{
			// Keeps the first snapshot when BeginEdit is called again while an edit is open.
			if (this._backup != null) return;
			this._backup = this._current;
			this._backupIsDirty = this.IsDirty;
			this.OnBeginEdit();
		}


		public void CancelEdit()
		{
			if (this._backup == null)
				return;
			// Unboxes the copy taken at BeginEdit and restores the dirty flag saved with it.
			this._current = (GroupeContactRecord)this._backup;
			this._backup = null;
			this.IsDirty = this._backupIsDirty;
			this.Validate();
			this.OnNotify("");
		}


		public void DeleteAsync(Action callback)
		{
			// Returns without calling the callback when another operation is in flight.
			if (this.IsProcessing)
				return;
			this.IsProcessing = true;
			WebCommand command = new WebCommand()
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + this._current.Id.ToSql()
			};
			command.ExecuteNonQuery(delegate(WebResult<int> result)
			{
				// On failure IsProcessing is reset and the exception is rethrown; RowState and
				// IsDirty stay as they were.
				try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
				this.RowState = RowState.Deleted;
				this.IsProcessing = false;
				this.IsDirty = false;
				if (callback != null) callback();
			});
		}


		public void EndEdit()
		{
			this._backup = null;
		}


		protected override void OnBeginEdit()
		{
		}


		private void OnRowChanged()
		{
			if (this.RowChanged != null)
				this.RowChanged(this);
		}


		public static void LoadAsync(Action<List<GroupeContactRow>> callback, RowLoader<GroupeContactRow> rowLoader = null)
		{
			string select = rowLoader==null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			// With Distinct, every "SELECT" in the clause becomes "SELECT DISTINCT".
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			string command = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			// Not synchronized with the dispatcher, hence the explicit BeginInvoke for the
			// callback below.
			WebCommand wc = new WebCommand() { CommandText = command, IsSynchronizedWithDispatcher = false };
			wc.ExecuteReader(delegate(WebResult<WebReader> result)
			{
				var list = new List<GroupeContactRow>();
				using (WebReader reader = result.ReadResult())
				{
					Action<WebReader, GroupeContactRow> selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						GroupeContactRow row = new GroupeContactRow() { RowState = RowState.Inserted };
						// Ordinals must match the select order (bc_id, id, nom, personne_id,
						// status); id is read as non-null.
						row._current = new GroupeContactRecord()
						{
							BcId = reader.IsDbNull(0) ? (int?)null : reader.GetInt32(0),
							Id = reader.GetInt32(1),
							Nom = reader.IsDbNull(2) ? null : reader.GetString(2),
							PersonneId = reader.IsDbNull(3) ? null : reader.GetString(3),
							Status = reader.IsDbNull(4) ? (int?)null : reader.GetInt32(4)
						};
						if (selector != null) selector(reader, row);
						row.Validate();
						// Validate and the selector run first, so IsDirty is reset after them and
						// the copy to _original marks the loaded state.
						row.IsDirty = false;
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(delegate()
				{
					callback(list);
				});
			});
		}


		public void SaveAsync(Action callback)
		{
			if (this.IsProcessing)
				return;
			// Nothing is sent for an unchanged or deleted row, yet the callback still runs.
			if (!this.IsDirty)
			{
				if (callback != null) callback();
			}
			else if (this.RowState == RowState.Deleted)
			{
				if (callback != null) callback();
			}
			else
			{
				this.IsProcessing = true;
				WebCommand command = new WebCommand();
				Action<WebResult<object>> selector = null;
				if (this.RowState == RowState.Detached)
				{
					// The database's new id comes back from SELECT LAST_INSERT_ID() and is stored
					// in Id by the handler.
					command.CommandText = "INSERT INTO " + RealTableName + " (`bc_id`,`id`,`nom`,`personne_id`,`status`) VALUES (" + this._current.BcId.ToSql() + "," + this._current.Id.ToSql() + "," + this._current.Nom.ToSql() + "," + this._current.PersonneId.ToSql() + "," + this._current.Status.ToSql() + ");SELECT LAST_INSERT_ID();";
					command.ExecuteScalar(selector ?? (selector = delegate(WebResult<object> result)
					{
						try { this.Id = Convert.ToInt32(result.ReadResult()); } catch { this.IsProcessing = false; throw; }
						_original = _current;
						this.RowState = RowState.Inserted;
						this.IsProcessing = false;
						this.IsDirty = false;
						if (callback != null) callback();
					}));
				}
				else
				{
					// id itself is in the SET list, while the WHERE uses the original id, so an
					// edited Id is written to the same row.
					command.CommandText = "UPDATE " + RealTableName + " SET `bc_id`=" + this._current.BcId.ToSql() + ",`id`=" + this._current.Id.ToSql() + ",`nom`=" + this._current.Nom.ToSql() + ",`personne_id`=" + this._current.PersonneId.ToSql() + ",`status`=" + this._current.Status.ToSql() + " WHERE `id` = " + this._original.Id.ToSql();
					// Snapshot of the values sent; it becomes _original when the update succeeds.
					var saved = _current;
					command.ExecuteNonQuery(delegate(WebResult<int> result)
					{
						try { result.ReadResult(); } catch { this.IsProcessing = false; throw; }
						_original = saved;
						this.RowState = RowState.Inserted;
						this.IsProcessing = false;
						this.IsDirty = false;
						if (callback != null) callback();
					});
				}
			}
		}


		[Display(AutoGenerateField = false)]
		public int? BcId
		{
			get
			{
				return this._current.BcId;
			}

			set
			{
				if (this._current.BcId == value)
					return;
				this._current.BcId = value;
				this.IsDirty = true;
				this.ClearErrors("BcId");

				this.OnNotify("BcId");
			}
		}


		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return this._current.Id;
			}

			set
			{
				if (this._current.Id == value)
					return;
				this._current.Id = value;
				this.IsDirty = true;
				this.ClearErrors("Id");


				this.OnNotify("Id");
			}
		}


		[Display(AutoGenerateField = false)]
		public string Nom
		{
			get
			{
				return this._current.Nom;
			}

			set
			{
				// Both sides are compared with null counted as empty, so null to "" or back is not
				// a change.
				if ((this._current.Nom??"") == (value??""))
					return;
				if ((this._current.Nom=="" ? null : this._current.Nom) == (value=="" ? null : value))
					return;
				this._current.Nom = value;
				this.IsDirty = true;
				this.ClearErrors("Nom");
				// Nom allows at most 100 characters; longer values are kept but flagged with
				// ContentToLong.
				if (this.Nom != null && this.Nom.Length > Math.Min(int.MaxValue, 100))
					this.AddError("Nom", string.Format(ErrorResources.ContentToLong, 100));

				this.OnNotify("Nom");
			}
		}


		[Display(AutoGenerateField = false)]
		public string PersonneId
		{
			get
			{
				return this._current.PersonneId;
			}

			set
			{
				if ((this._current.PersonneId??"") == (value??""))
					return;
				if ((this._current.PersonneId=="" ? null : this._current.PersonneId) == (value=="" ? null : value))
					return;
				this._current.PersonneId = value;
				this.IsDirty = true;
				this.ClearErrors("PersonneId");
				// Same 100-character limit as Nom.
				if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 100))
					this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));

				this.OnNotify("PersonneId");
			}
		}


		[Display(AutoGenerateField = false)]
		public int? Status
		{
			get
			{
				return this._current.Status;
			}

			set
			{
				if (this._current.Status == value)
					return;
				this._current.Status = value;
				this.IsDirty = true;
				this.ClearErrors("Status");

				this.OnNotify("Status");
			}
		}


		public override void Validate()
		{
			base.Validate();
			if (this.Nom != null && this.Nom.Length > Math.Min(int.MaxValue, 100))
				this.AddError("Nom", string.Format(ErrorResources.ContentToLong, 100));
			if (this.PersonneId != null && this.PersonneId.Length > Math.Min(int.MaxValue, 100))
				this.AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 100));
		}


		public static void LoadAsync(int bc, Action<List<GroupeContactRow>> callback)
		{
			// Filters on t.bc_id by supplying only the FROM part; the default SelectClause is
			// kept.
			var loader = new RowLoader<GroupeContactRow> { Sql = " FROM " + TableName + " WHERE t.bc_id = " + bc.ToSql() };
			LoadAsync(callback, loader);
		}

		public static void LoadMembresAsync(int id, Action<List<PersonneRow>> callback)
		{
			// Shared by every PersonneRow callback below; people are appended in the order their
			// lookups complete, not in link order.
			List<PersonneRow> list = new List<PersonneRow>();
			GroupeContactUserRow.LoadAsync(id, delegate(List<GroupeContactUserRow> rows)
			{
				if (rows.Count == 0)
				{
					// With no links, the empty list is posted straight away, since no lookup would
					// ever signal.
					Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
				}
				else
				{
					// Created with one count per link; each completed PersonneRow lookup signals
					// it, and its delegate posts the filled list to the dispatcher.
					var wce = new WaitCountEvent(rows.Count, delegate()
					{
						Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
					}, true);

					foreach (GroupeContactUserRow membre in rows)
					{
						// Lookups are started for all links at once, keyed by each link's
						// PersonneId.
						PersonneRow.LoadByIdAsync(membre.PersonneId, personne =>
						{
							list.Add(personne);
							wce.Signal();
						});
					}
				}
			});
		}
	}
}
