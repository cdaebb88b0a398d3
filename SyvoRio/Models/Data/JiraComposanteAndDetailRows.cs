/*
 * Maps the jira_composante and jira_detail tables onto editable, validated row objects. Each row
 * keeps its column values in a private struct `_current`. Property setters write into that struct,
 * mark the row dirty, recheck length limits and raise change notices. LoadAsync builds a SELECT
 * from SelectClause or a RowLoader, reads each record by column position, and posts the finished
 * list to the UI dispatcher. SaveAsync inserts Detached rows and updates the others by
 * `_original.Id`, while DeleteAsync removes by Id. The IEditableObject methods snapshot the struct
 * so that CancelEdit can restore it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
   public class JiraComposanteRow : Row, IEditableObject
   {

		#region Members

		/// <summary>
		/// Holds a boxed copy of the record taken by BeginEdit, and null when no edit is open.
		/// Boxing a struct copies its fields, so later setter calls never change this snapshot.
		/// </summary>
		private object _backup;
		private bool _backupIsDirty;
		/// <summary>
		/// The live values that every property reads and writes.
		/// </summary>
		private JiraComposanteRecord _current;
		/// <summary>
		/// The values as last loaded or saved. Its Id is the WHERE key of the UPDATE, so the stored
		/// row is still found after Id is changed.
		/// </summary>
		private JiraComposanteRecord _original;
		/// <summary>
		/// Matches the three columns of SelectClause, which LoadAsync reads at ordinals 0 to 2.
		/// </summary>
		public const int FieldCount = 3;
		/// <summary>
		/// The column order here fixes the ordinals LoadAsync reads: 0 is description, 1 is id and
		/// 2 is produit.
		/// </summary>
		public const string SelectClause = @"SELECT t.description,t.id,t.produit";
		/// <summary>
		/// TableName carries the alias t that SelectClause refers to. RealTableName has no alias
		/// and is used in INSERT, UPDATE and DELETE.
		/// </summary>
		public static string TableName;
		public static string RealTableName;

		#endregion Members
		#region Properties

		[Display(AutoGenerateField = false)]
		public string Description
		{
			get
			{
				return _current.Description;
			}
			set
			{
				// Null and "" count as equal here. Setting "" on a null Description returns
				// without marking the row dirty.
				if( (_current.Description ?? "") == (value ?? "") )
				{
					return;
				}
				if( _current.Description == ( value == "" ? null : value ) )
				{
					return;
				}
				var oldValue = _current.Description;

				_current.Description = value;
				IsDirty = true;
				ClearErrors("Description");
				// Recomputes this field's length error after each change. The Math.Min with
				// int.MaxValue leaves the limit at 100 characters.
				if( Description != null && Description.Length > Math.Min(int.MaxValue,100) )
				{
					AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
				}
				OnNotify("Description");
			}
		}
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}
			set
			{
				if( _current.Id == value )
				{
					return;
				}
				var oldValue = _current.Id;

				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Produit
		{
			get
			{
				return _current.Produit;
			}
			set
			{
				if( (_current.Produit ?? "") == (value ?? "") )
				{
					return;
				}
				if( _current.Produit == ( value == "" ? null : value ) )
				{
					return;
				}
				var oldValue = _current.Produit;

				_current.Produit = value;
				IsDirty = true;
				ClearErrors("Produit");
				// Produit is limited to 45 characters, checked the same way as Description.
				if( Produit != null && Produit.Length > Math.Min(int.MaxValue,45) )
				{
					AddError("Produit", string.Format(ErrorResources.ContentToLong, 45));
				}
				OnNotify("Produit");
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Sets the default table names before any static use of the class.
		/// </summary>
		static JiraComposanteRow()
		{
			
			TableName = "jira_composante t";
			RealTableName = "jira_composante";
		}

		public JiraComposanteRow()
		{
			// Validates at once so that the error state matches the empty starting record.
			Validate();
		}

		#endregion Constructors

		#region Event Handlers

		/// <summary>
		/// A second BeginEdit is ignored while a snapshot exists, so the first snapshot is the one
		/// a cancel restores.
		/// </summary>
		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		/// <summary>
		/// Restores both the values and the dirty flag. It revalidates because errors raised during
		/// the edit are stale. The empty name passed to OnNotify is the usual way to signal that
		/// all properties changed.
		/// </summary>
		public void CancelEdit()
		{
			if (_backup != null)
			{
				_current = (JiraComposanteRecord)_backup;
				_backup = null;
				IsDirty = _backupIsDirty;
				Validate();
				OnNotify("");
			}
		}

		/// <summary>
		/// When a request is already running, this returns without calling the callback.
		/// </summary>
		public void DeleteAsync(Action callback)
		{
			if( IsProcessing )
			{
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + Id.ToSql()
			};
			cmd.ExecuteNonQuery(
			result =>
			{
				// A failed request clears IsProcessing and rethrows. RowState then stays as it was
				// and the callback is not called.
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if( callback != null )
				{
					callback();
				}
			});
		}

		/// <summary>
		/// Keeps the edited values and drops the snapshot. IsDirty keeps whatever the setters left.
		/// </summary>
		public void EndEdit()
		{
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		private void OnRowChanged()
		{
			if( RowChanged != null )
			{
				RowChanged(this);
			}
		}

		/// <summary>
		/// A non-empty rowLoader.Select replaces the column list. A non-empty rowLoader.Sql
		/// replaces the whole tail, so it must include its own FROM. With Distinct set, "SELECT
		/// t.description,..." becomes "SELECT DISTINCT t.description,...".
		/// </summary>
		public static void LoadAsync(Action<List<JiraComposanteRow>> callback, RowLoader<JiraComposanteRow> rowLoader = null)
		{
			var sql = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var cmdText = sql + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			var cmd = new WebCommand
			{
				CommandText = cmdText,
				IsSynchronizedWithDispatcher = false
			};
			cmd.ExecuteReader(
			result =>
			{
				var list = new List<JiraComposanteRow>();
				using( var w = result.ReadResult())
				{
					var read = rowLoader == null ? null : rowLoader.Selector;
					while (w.Read())
					{
						var r = new JiraComposanteRow();
					    // Marks loaded rows as already stored, so SaveAsync issues an UPDATE for
					    // them instead of an INSERT.
					    r.RowState = RowState.Inserted;
						r._current = new JiraComposanteRecord
						{
							Description = w.IsDbNull(0) ? (string)null : w.GetString(0),
							Id = w.GetInt32(1),
							Produit = w.IsDbNull(2) ? (string)null : w.GetString(2)
						};
						// The optional selector can fill extra values from the same reader. It
						// runs before Validate and before IsDirty is cleared, so setter calls it
						// makes do not leave the row dirty.
						if( read != null )
						{
							read(w,r);
						}
						r.Validate();
					    r.IsDirty = false;
					    // Copies the struct, making the loaded values the baseline for later
					    // UPDATE keys.
					    r._original = r._current;
						list.Add(r);
					}
				}
				// The callback runs even when no rows matched, and then receives an empty list.
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		/// <summary>
		/// Checks run in order. A busy row returns without the callback. A clean row, or a deleted
		/// one, calls back at once and sends no SQL.
		/// </summary>
		public void SaveAsync(Action callback)
		{
			if( IsProcessing )
			{
				return;
			}
			if( !IsDirty )
			{
				if( callback != null )
				{
					callback();
				}
				return;
			}
			if( RowState == RowState.Deleted )
			{
				if( callback != null )
				{
					callback();
				}
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand();
			// A Detached row is inserted. The id the server generates comes back from the trailing
			// SELECT LAST_INSERT_ID().
			if( RowState == RowState.Detached )
			{
				cmd.CommandText = @"INSERT INTO " + RealTableName + " (`description`,`id`,`produit`) VALUES (" + _current.Description.ToSql() + "," + _current.Id.ToSql() + "," + _current.Produit.ToSql() + @");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(
				result =>
				{
					// The new Id goes through its setter, which marks the row dirty. IsDirty is
					// cleared a few lines below, and `_original` is copied after the assignment so
					// it holds the server's id.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if( callback != null )
					{
						callback();
					}
				});
			}
			else
			{
				// Every column is written, including id, but the match uses the old key. A row
				// loaded with Id 7 and changed to 9 sends "`id`=9 ... WHERE `id` = 7".
				cmd.CommandText = @"UPDATE " + RealTableName + " SET `description`=" + _current.Description.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`produit`=" + _current.Produit.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
				// Snapshots the values being sent, so `_original` reflects exactly what the server
				// received.
				var saved = _current;
				cmd.ExecuteNonQuery(
				result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if( callback != null )
					{
						callback();
					}
				});
			}
		}

		/// <summary>
		/// Runs the base checks, then adds a length error for each text field over its limit: 100
		/// for Description and 45 for Produit.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
			if( Description != null && Description.Length > Math.Min(int.MaxValue,100) )
			{
				AddError("Description", string.Format(ErrorResources.ContentToLong, 100));
			}
			if( Produit != null && Produit.Length > Math.Min(int.MaxValue,45) )
			{
				AddError("Produit", string.Format(ErrorResources.ContentToLong, 45));
			}
		}

		#endregion Event Handlers

		#region Nested Types

		/// <summary>
		/// A value type, so assigning it between `_current`, `_original` and `_backup` copies all
		/// three fields.
		/// </summary>
		private struct JiraComposanteRecord
		{
			public string Description;
			public int Id;
			public string Produit;
		}

		#endregion Nested Types
   }
}

namespace SyvoRio.Models.Data
{
   public  partial class JiraDetailRow : Row, IEditableObject
   {

		#region Members

		private object _backup;
		private bool _backupIsDirty;
		private JiraDetailRecord _current;
		private JiraDetailRecord _original;
		/// <summary>
		/// Matches the ten columns of SelectClause, which LoadAsync reads at ordinals 0 to 9 in
		/// this order.
		/// </summary>
		public const int FieldCount = 10;
		public const string SelectClause = @"SELECT t.a,t.date,t.de,t.email_id,t.id,t.jira_id,t.message,t.notified,t.sujet,t.type";
		public static string TableName;
		public static string RealTableName;

		#endregion Members
		#region Properties

		[Display(AutoGenerateField = false)]
		public string A
		{
			get
			{
				return _current.A;
			}
			set
			{
				if( (_current.A ?? "") == (value ?? "") )
				{
					return;
				}
				if( _current.A == ( value == "" ? null : value ) )
				{
					return;
				}
				var oldValue = _current.A;

				_current.A = value;
				IsDirty = true;
				ClearErrors("A");
				// A, De and Sujet are each limited to 255 characters. Message is limited to 65535.
				if( A != null && A.Length > Math.Min(int.MaxValue,255) )
				{
					AddError("A", string.Format(ErrorResources.ContentToLong, 255));
				}
				OnNotify("A");
			}
		}
		[Display(AutoGenerateField = false)]
		public DateTime? Date
		{
			get
			{
				return _current.Date;
			}
			set
			{
				// Nullable comparison: null equals null, and null never equals a value.
				if( _current.Date == value )
				{
					return;
				}
				var oldValue = _current.Date;

				_current.Date = value;
				IsDirty = true;
				ClearErrors("Date");
				OnNotify("Date");
			}
		}
		[Display(AutoGenerateField = false)]
		public string De
		{
			get
			{
				return _current.De;
			}
			set
			{
				if( (_current.De ?? "") == (value ?? "") )
				{
					return;
				}
				if( _current.De == ( value == "" ? null : value ) )
				{
					return;
				}
				var oldValue = _current.De;

				_current.De = value;
				IsDirty = true;
				ClearErrors("De");
				if( De != null && De.Length > Math.Min(int.MaxValue,255) )
				{
					AddError("De", string.Format(ErrorResources.ContentToLong, 255));
				}
				OnNotify("De");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? EmailId
		{
			get
			{
				return _current.EmailId;
			}
			set
			{
				if( _current.EmailId == value )
				{
					return;
				}
				var oldValue = _current.EmailId;

				_current.EmailId = value;
				IsDirty = true;
				ClearErrors("EmailId");
				OnNotify("EmailId");
			}
		}
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}
			set
			{
				if( _current.Id == value )
				{
					return;
				}
				var oldValue = _current.Id;

				_current.Id = value;
				IsDirty = true;
				ClearErrors("Id");
				OnNotify("Id");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? JiraId
		{
			get
			{
				return _current.JiraId;
			}
			set
			{
				if( _current.JiraId == value )
				{
					return;
				}
				var oldValue = _current.JiraId;

				_current.JiraId = value;
				IsDirty = true;
				ClearErrors("JiraId");
				OnNotify("JiraId");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Message
		{
			get
			{
				return _current.Message;
			}
			set
			{
				if( (_current.Message ?? "") == (value ?? "") )
				{
					return;
				}
				if( _current.Message == ( value == "" ? null : value ) )
				{
					return;
				}
				var oldValue = _current.Message;

				_current.Message = value;
				IsDirty = true;
				ClearErrors("Message");
				if( Message != null && Message.Length > Math.Min(int.MaxValue,65535) )
				{
					AddError("Message", string.Format(ErrorResources.ContentToLong, 65535));
				}
				OnNotify("Message");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? Notified
		{
			get
			{
				return _current.Notified;
			}
			set
			{
				if( _current.Notified == value )
				{
					return;
				}
				var oldValue = _current.Notified;

				_current.Notified = value;
				IsDirty = true;
				ClearErrors("Notified");
				OnNotify("Notified");
			}
		}
		[Display(AutoGenerateField = false)]
		public string Sujet
		{
			get
			{
				return _current.Sujet;
			}
			set
			{
				if( (_current.Sujet ?? "") == (value ?? "") )
				{
					return;
				}
				if( _current.Sujet == ( value == "" ? null : value ) )
				{
					return;
				}
				var oldValue = _current.Sujet;

				_current.Sujet = value;
				IsDirty = true;
				ClearErrors("Sujet");
				if( Sujet != null && Sujet.Length > Math.Min(int.MaxValue,255) )
				{
					AddError("Sujet", string.Format(ErrorResources.ContentToLong, 255));
				}
				OnNotify("Sujet");
			}
		}
		[Display(AutoGenerateField = false)]
		public int? Type
		{
			get
			{
				return _current.Type;
			}
			set
			{
				if( _current.Type == value )
				{
					return;
				}
				var oldValue = _current.Type;

				_current.Type = value;
				IsDirty = true;
				ClearErrors("Type");
				OnNotify("Type");
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Default, unqualified table names. The jira-filtered LoadAsync overwrites both with
		/// database-qualified names.
		/// </summary>
		static JiraDetailRow()
		{
			
			TableName = "jira_detail t";
			RealTableName = "jira_detail";
		}

		public JiraDetailRow()
		{
			Validate();
		}

		#endregion Constructors

		#region Event Handlers

		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup != null)
			{
				_current = (JiraDetailRecord)_backup;
				_backup = null;
				IsDirty = _backupIsDirty;
				Validate();
				OnNotify("");
			}
		}

		public void DeleteAsync(Action callback)
		{
			if( IsProcessing )
			{
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand
			{
				CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + Id.ToSql()
			};
			cmd.ExecuteNonQuery(
			result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if( callback != null )
				{
					callback();
				}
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
			if( RowChanged != null )
			{
				RowChanged(this);
			}
		}

		public static void LoadAsync(Action<List<JiraDetailRow>> callback, RowLoader<JiraDetailRow> rowLoader = null)
		{
			var sql = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
			sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var cmdText = sql + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
			var cmd = new WebCommand
			{
				CommandText = cmdText,
				IsSynchronizedWithDispatcher = false
			};
			cmd.ExecuteReader(
			result =>
			{
				var list = new List<JiraDetailRow>();
				using( var w = result.ReadResult())
				{
					var read = rowLoader == null ? null : rowLoader.Selector;
					while (w.Read())
					{
						var r = new JiraDetailRow();
					    r.RowState = RowState.Inserted;
						// Ordinal 4 is id and is read without a null check. Every other column
						// maps a database null to a C# null.
						r._current = new JiraDetailRecord
						{
							A = w.IsDbNull(0) ? (string)null : w.GetString(0),
							Date = w.IsDbNull(1) ? (DateTime? )null : w.GetDateTime(1),
							De = w.IsDbNull(2) ? (string)null : w.GetString(2),
							EmailId = w.IsDbNull(3) ? (int? )null : w.GetInt32(3),
							Id = w.GetInt32(4),
							JiraId = w.IsDbNull(5) ? (int? )null : w.GetInt32(5),
							Message = w.IsDbNull(6) ? (string)null : w.GetString(6),
							Notified = w.IsDbNull(7) ? (int? )null : w.GetInt32(7),
							Sujet = w.IsDbNull(8) ? (string)null : w.GetString(8),
							Type = w.IsDbNull(9) ? (int? )null : w.GetInt32(9)
						};
						if( read != null )
						{
							read(w,r);
						}
						r.Validate();
					    r.IsDirty = false;
					    r._original = r._current;
						list.Add(r);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if( IsProcessing )
			{
				return;
			}
			if( !IsDirty )
			{
				if( callback != null )
				{
					callback();
				}
				return;
			}
			if( RowState == RowState.Deleted )
			{
				if( callback != null )
				{
					callback();
				}
				return;
			}
			IsProcessing = true;
			var cmd = new WebCommand();
			if( RowState == RowState.Detached )
			{
				// The id column is sent with the current Id value, and the server's
				// LAST_INSERT_ID() result then replaces it.
				cmd.CommandText = @"INSERT INTO " + RealTableName + " (`a`,`date`,`de`,`email_id`,`id`,`jira_id`,`message`,`notified`,`sujet`,`type`) VALUES (" + _current.A.ToSql() + "," + _current.Date.ToSql() + "," + _current.De.ToSql() + "," + _current.EmailId.ToSql() + "," + _current.Id.ToSql() + "," + _current.JiraId.ToSql() + "," + _current.Message.ToSql() + "," + _current.Notified.ToSql() + "," + _current.Sujet.ToSql() + "," + _current.Type.ToSql() + @");SELECT LAST_INSERT_ID();";
				cmd.ExecuteScalar(
				result =>
				{
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if( callback != null )
					{
						callback();
					}
				});
			}
			else
			{
				// Like the other class, this writes all ten columns and matches on `_original.Id`,
				// so a changed Id is carried to the stored row.
				cmd.CommandText = @"UPDATE " + RealTableName + " SET `a`=" + _current.A.ToSql() + ",`date`=" + _current.Date.ToSql() + ",`de`=" + _current.De.ToSql() + ",`email_id`=" + _current.EmailId.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`jira_id`=" + _current.JiraId.ToSql() + ",`message`=" + _current.Message.ToSql() + ",`notified`=" + _current.Notified.ToSql() + ",`sujet`=" + _current.Sujet.ToSql() + ",`type`=" + _current.Type.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
				var saved = _current;
				cmd.ExecuteNonQuery(
				result =>
				{
					try { result.ReadResult(); } catch { IsProcessing = false; throw; }
					_original = saved;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if( callback != null )
					{
						callback();
					}
				});
			}
		}

		public override void Validate()
		{
			base.Validate();
			if( A != null && A.Length > Math.Min(int.MaxValue,255) )
			{
				AddError("A", string.Format(ErrorResources.ContentToLong, 255));
			}
			if( De != null && De.Length > Math.Min(int.MaxValue,255) )
			{
				AddError("De", string.Format(ErrorResources.ContentToLong, 255));
			}
			if( Message != null && Message.Length > Math.Min(int.MaxValue,65535) )
			{
				AddError("Message", string.Format(ErrorResources.ContentToLong, 65535));
			}
			if( Sujet != null && Sujet.Length > Math.Min(int.MaxValue,255) )
			{
				AddError("Sujet", string.Format(ErrorResources.ContentToLong, 255));
			}
		}

		#endregion Event Handlers

		#region Nested Types

		/// <summary>
		/// SecteurCalc is not part of SelectClause, INSERT or UPDATE. It is only set through its
		/// own property.
		/// </summary>
		private struct JiraDetailRecord
		{
			public string A;
			public DateTime? Date;
			public string De;
			public int? EmailId;
			public int Id;
			public int? JiraId;
			public string Message;
			public int? Notified;
			public string Sujet;
			public int? Type;
			public string SecteurCalc;
		}

		#endregion Nested Types
   }
}
