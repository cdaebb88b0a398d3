using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
	/// <summary>
	/// A complaint, identified by its numeric id, which the database generates on insert.
	/// </summary>
	public class PlainteRow : Row, IEditableObject
	{
		public const int FieldCount = 16;
		public const string SelectClause = "SELECT t.attente,t.bc_id,t.date,t.demarche_description,t.demarche_effectue,t.description,t.email,t.id,t.mf_id,t.nom,t.note,t.prenom,t.statut,t.sujet,t.telephone,t.type";

		private object _backup;
		private bool _backupIsDirty;
		private PlainteRecord _current;
		private PlainteRecord _original;

		public static string TableName = "plainte t";
		public static string RealTableName = "plainte";

		/// <summary>
		/// Indexed by Statut: StatutDescription reads entry Statut. Codes run 0 to 4 in this order,
		/// so reordering the array changes the label shown for stored codes.
		/// </summary>
		public static readonly string[] PlainteStatutDescriptions = new[]
		{
			ApplicationStrings.Nouveau,
			ApplicationStrings.Annule,
			ApplicationStrings.EnAttente,
			ApplicationStrings.EnCours,
			ApplicationStrings.Regle
		};

		/// <summary>
		/// Indexed by Type: TypeDescription reads entry Type, so the codes are 0 and 1 in this
		/// order.
		/// </summary>
		public static readonly string[] PlainteTypeDescriptions = new[]
		{
			ApplicationStrings.Plainte,
			ApplicationStrings.Denonciation
		};

		public PlainteRow()
		{
			Validate();
		}

		public void BeginEdit()
		{
			if (_backup != null) return;
			_backup = _current;
			_backupIsDirty = IsDirty;
			OnBeginEdit();
		}

		public void CancelEdit()
		{
			if (_backup == null) return;
			_current = (PlainteRecord)_backup;
			_backup = null;
			IsDirty = _backupIsDirty;
			Validate();
			OnNotify("");
		}

		public void DeleteAsync(Action callback)
		{
			if (IsProcessing) return;
			IsProcessing = true;
			var command = new WebCommand { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
			command.ExecuteNonQuery(result =>
			{
				try { result.ReadResult(); } catch { IsProcessing = false; throw; }
				RowState = RowState.Deleted;
				IsProcessing = false;
				IsDirty = false;
				if (callback != null) callback();
			});
		}

		public void EndEdit()
		{
			_backup = null;
		}

		protected override void OnBeginEdit()
		{
		}

		public static void LoadAsync(Action<List<PlainteRow>> callback, RowLoader<PlainteRow> rowLoader = null)
		{
			// A custom Select replaces the column list, and the reads below go by position in the
			// default order. A custom Sql replaces the whole FROM part.
			var select = rowLoader != null && rowLoader.Select != "" ? rowLoader.Select : SelectClause;
			select = select.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
			var sql = select + (rowLoader != null && !string.IsNullOrEmpty(rowLoader.Sql) ? rowLoader.Sql : " FROM " + TableName);
			var command = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
			command.ExecuteReader(result =>
			{
				var list = new List<PlainteRow>();
				using (var reader = result.ReadResult())
				{
					var selector = rowLoader == null ? null : rowLoader.Selector;
					while (reader.Read())
					{
						// Columns 1, 2, 4, 7, 8, 12, 13 and 15 are read with no null check.
						var row = new PlainteRow
						{
							RowState = RowState.Inserted,
							_current = new PlainteRecord
							{
								Attente = reader.IsDbNull(0) ? null : reader.GetString(0),
								BcId = reader.GetInt32(1),
								Date = reader.GetDateTime(2),
								DemarcheDescription = reader.IsDbNull(3) ? null : reader.GetString(3),
								DemarcheEffectue = reader.GetBoolean(4),
								Description = reader.IsDbNull(5) ? null : reader.GetString(5),
								Email = reader.IsDbNull(6) ? null : reader.GetString(6),
								Id = reader.GetInt32(7),
								MfId = reader.GetString(8),
								Nom = reader.IsDbNull(9) ? null : reader.GetString(9),
								Note = reader.IsDbNull(10) ? null : reader.GetString(10),
								Prenom = reader.IsDbNull(11) ? null : reader.GetString(11),
								Statut = reader.GetInt32(12),
								Sujet = reader.GetString(13),
								Telephone = reader.IsDbNull(14) ? null : reader.GetString(14),
								Type = reader.GetInt32(15)
							}
						};
						if (selector != null) selector(reader, row);
						row.Validate();
						row.IsDirty = false;
						// Taken after the selector has run, so values the selector sets count as
						// loaded.
						row._original = row._current;
						list.Add(row);
					}
				}
				Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
			});
		}

		public void SaveAsync(Action callback)
		{
			if (IsProcessing) return;
			// Clean or deleted rows are not sent, but the callback still runs.
			if (!IsDirty || RowState == RowState.Deleted)
			{
				if (callback != null) callback();
				return;
			}

			IsProcessing = true;
			var command = new WebCommand();
			if (RowState == RowState.Detached)
			{
				// The appended SELECT LAST_INSERT_ID() makes the scalar result the id generated
				// for this insert. That value replaces Id below.
				command.CommandText = "INSERT INTO " + RealTableName
					+ " (`attente`,`bc_id`,`date`,`demarche_description`,`demarche_effectue`,`description`,`email`,`id`,`mf_id`,`nom`,`note`,`prenom`,`statut`,`sujet`,`telephone`,`type`) VALUES ("
					+ _current.Attente.ToSql() + ","
					+ _current.BcId.ToSql() + ","
					+ _current.Date.ToSql() + ","
					+ _current.DemarcheDescription.ToSql() + ","
					+ _current.DemarcheEffectue.ToSql() + ","
					+ _current.Description.ToSql() + ","
					+ _current.Email.ToSql() + ","
					+ _current.Id.ToSql() + ","
					+ _current.MfId.ToSql() + ","
					+ _current.Nom.ToSql() + ","
					+ _current.Note.ToSql() + ","
					+ _current.Prenom.ToSql() + ","
					+ _current.Statut.ToSql() + ","
					+ _current.Sujet.ToSql() + ","
					+ _current.Telephone.ToSql() + ","
					+ _current.Type.ToSql()
					+ ");SELECT LAST_INSERT_ID();";
				command.ExecuteScalar(result =>
				{
					// Assigning Id through the setter marks the row dirty and notifies the change.
					// IsDirty is reset a few lines further down.
					try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
					// Taken after Id is assigned, so later updates match on the generated id.
					_original = _current;
					RowState = RowState.Inserted;
					IsProcessing = false;
					IsDirty = false;
					if (callback != null) callback();
				});
			}
			else
			{
				// Matched on _original.Id, so a changed Id still targets the stored row.
				command.CommandText = "UPDATE " + RealTableName
					+ " SET `attente`=" + _current.Attente.ToSql()
					+ ",`bc_id`=" + _current.BcId.ToSql()
					+ ",`date`=" + _current.Date.ToSql()
					+ ",`demarche_description`=" + _current.DemarcheDescription.ToSql()
					+ ",`demarche_effectue`=" + _current.DemarcheEffectue.ToSql()
					+ ",`description`=" + _current.Description.ToSql()
					+ ",`email`=" + _current.Email.ToSql()
					+ ",`id`=" + _current.Id.ToSql()
					+ ",`mf_id`=" + _current.MfId.ToSql()
					+ ",`nom`=" + _current.Nom.ToSql()
					+ ",`note`=" + _current.Note.ToSql()
					+ ",`prenom`=" + _current.Prenom.ToSql()
					+ ",`statut`=" + _current.Statut.ToSql()
					+ ",`sujet`=" + _current.Sujet.ToSql()
					+ ",`telephone`=" + _current.Telephone.ToSql()
					+ ",`type`=" + _current.Type.ToSql()
					+ " WHERE `id` = " + _original.Id.ToSql();
				// Copy of the values being sent, so _original matches what was written even if
				// edits happen while the command is in flight.
				var saved = _current;
				command.ExecuteNonQuery(result =>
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
			// Limits, in characters: 65535 for the long text fields, 255 for Email, 100 for MfId,
			// 60 for Nom and Prenom, 512 for Sujet and 10 for Telephone. MfId and Sujet are also
			// mandatory.
			if (Attente != null && Attente.Length > Math.Min(int.MaxValue, 65535)) AddError("Attente", String.Format(ErrorResources.ContentToLong, 65535));
			if (DemarcheDescription != null && DemarcheDescription.Length > Math.Min(int.MaxValue, 65535)) AddError("DemarcheDescription", String.Format(ErrorResources.ContentToLong, 65535));
			if (Description != null && Description.Length > Math.Min(int.MaxValue, 65535)) AddError("Description", String.Format(ErrorResources.ContentToLong, 65535));
			if (Email != null && Email.Length > Math.Min(int.MaxValue, 255)) AddError("Email", String.Format(ErrorResources.ContentToLong, 255));
			if (string.IsNullOrWhiteSpace(MfId)) AddError("MfId", ErrorResources.MandatoryField);
			if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 100)) AddError("MfId", String.Format(ErrorResources.ContentToLong, 100));
			if (Nom != null && Nom.Length > Math.Min(int.MaxValue, 60)) AddError("Nom", String.Format(ErrorResources.ContentToLong, 60));
			if (Note != null && Note.Length > Math.Min(int.MaxValue, 65535)) AddError("Note", String.Format(ErrorResources.ContentToLong, 65535));
			if (Prenom != null && Prenom.Length > Math.Min(int.MaxValue, 60)) AddError("Prenom", String.Format(ErrorResources.ContentToLong, 60));
			if (string.IsNullOrWhiteSpace(Sujet)) AddError("Sujet", ErrorResources.MandatoryField);
			if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 512)) AddError("Sujet", String.Format(ErrorResources.ContentToLong, 512));
			if (Telephone != null && Telephone.Length > Math.Min(int.MaxValue, 10)) AddError("Telephone", String.Format(ErrorResources.ContentToLong, 10));
		}

		/// <summary>
		/// The attente
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Attente
		{
			get
			{
				return _current.Attente;
			}

			set
			{
				if ((_current.Attente ?? "") == (value ?? "")) return;
				if ((_current.Attente == "" ? null : _current.Attente) == (value == "" ? null : value)) return;
				var oldValue = _current.Attente;
				_current.Attente = value;
				IsDirty = true;
			    ClearErrors("Attente");
                if (Attente != null && Attente.Length > Math.Min(int.MaxValue, 65535)) AddError("Attente", String.Format(ErrorResources.ContentToLong, 65535));

			    OnNotify("Attente");
			}
		}

		/// <summary>
		/// The bc
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int BcId
		{
			get
			{
				return _current.BcId;
			}

			set
			{
				if (_current.BcId == value) return;
				var oldValue = _current.BcId;
				_current.BcId = value;
				IsDirty = true;
			    ClearErrors("BcId");
			    
                OnNotify("BcId");
			}
		}

		/// <summary>
		/// The date
		/// </summary>
		[Display(AutoGenerateField = false)]
		public DateTime Date
		{
			get
			{
				return _current.Date;
			}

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

		/// <summary>
		/// Description de la démarche
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string DemarcheDescription
		{
			get
			{
				return _current.DemarcheDescription;
			}

			set
			{
				if ((_current.DemarcheDescription ?? "") == (value ?? "")) return;
				if ((_current.DemarcheDescription == "" ? null : _current.DemarcheDescription) == (value == "" ? null : value)) return;
				var oldValue = _current.DemarcheDescription;
				_current.DemarcheDescription = value;
				IsDirty = true;
			    ClearErrors("DemarcheDescription");
                if (DemarcheDescription != null && DemarcheDescription.Length > Math.Min(int.MaxValue, 65535)) AddError("DemarcheDescription", String.Format(ErrorResources.ContentToLong, 65535));

			    OnNotify("DemarcheDescription");
			}
		}

		/// <summary>
		/// Démarche effectuée
		/// </summary>
		[Display(AutoGenerateField = false)]
		public bool DemarcheEffectue
		{
			get
			{
				return _current.DemarcheEffectue;
			}

			set
			{
				if (_current.DemarcheEffectue == value) return;
				var oldValue = _current.DemarcheEffectue;
				_current.DemarcheEffectue = value;
				IsDirty = true;
			    ClearErrors("DemarcheEffectue");
			    
                OnNotify("DemarcheEffectue");
			}
		}

		/// <summary>
		/// The description
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Description
		{
			get
			{
				return _current.Description;
			}

			set
			{
				if ((_current.Description ?? "") == (value ?? "")) return;
				if ((_current.Description == "" ? null : _current.Description) == (value == "" ? null : value)) return;
				var oldValue = _current.Description;
				_current.Description = value;
				IsDirty = true;
			    ClearErrors("Description");
                if (Description != null && Description.Length > Math.Min(int.MaxValue, 65535)) AddError("Description", String.Format(ErrorResources.ContentToLong, 65535));

			    OnNotify("Description");
			}
		}

		/// <summary>
		/// The email
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Email
		{
			get
			{
				return _current.Email;
			}

			set
			{
				if ((_current.Email ?? "") == (value ?? "")) return;
				if ((_current.Email == "" ? null : _current.Email) == (value == "" ? null : value)) return;
				var oldValue = _current.Email;
				_current.Email = value;
				IsDirty = true;
			    ClearErrors("Email");
                if (Email != null && Email.Length > Math.Min(int.MaxValue, 255)) AddError("Email", String.Format(ErrorResources.ContentToLong, 255));

			    OnNotify("Email");
			}
		}

		/// <summary>
		/// The id
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Id
		{
			get
			{
				return _current.Id;
			}

			set
			{
				if (_current.Id == value) return;
				var oldValue = _current.Id;
				_current.Id = value;
				IsDirty = true;
			    ClearErrors("Id");
			    
                OnNotify("Id");
			}
		}

		/// <summary>
		/// The mf
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string MfId
		{
			get
			{
				return _current.MfId;
			}

			set
			{
				if ((_current.MfId ?? "") == (value ?? "")) return;
				if ((_current.MfId == "" ? null : _current.MfId) == (value == "" ? null : value)) return;
				var oldValue = _current.MfId;
				_current.MfId = value;
				IsDirty = true;
			    ClearErrors("MfId");
                if (string.IsNullOrWhiteSpace(MfId)) AddError("MfId", ErrorResources.MandatoryField);
                if (MfId != null && MfId.Length > Math.Min(int.MaxValue, 100)) AddError("MfId", String.Format(ErrorResources.ContentToLong, 100));

			    OnNotify("MfId");
			}
		}

		/// <summary>
		/// The nom
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Nom
		{
			get
			{
				return _current.Nom;
			}

			set
			{
				if ((_current.Nom ?? "") == (value ?? "")) return;
				if ((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value)) return;
				var oldValue = _current.Nom;
				_current.Nom = value;
				IsDirty = true;
			    ClearErrors("Nom");
                if (Nom != null && Nom.Length > Math.Min(int.MaxValue, 60)) AddError("Nom", String.Format(ErrorResources.ContentToLong, 60));

			    OnNotify("Nom");
			}
		}

		/// <summary>
		/// The note
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Note
		{
			get
			{
				return _current.Note;
			}

			set
			{
				if ((_current.Note ?? "") == (value ?? "")) return;
				if ((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;
				var oldValue = _current.Note;
				_current.Note = value;
				IsDirty = true;
			    ClearErrors("Note");
                if (Note != null && Note.Length > Math.Min(int.MaxValue, 65535)) AddError("Note", String.Format(ErrorResources.ContentToLong, 65535));

			    OnNotify("Note");
			}
		}

		/// <summary>
		/// The prenom
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Prenom
		{
			get
			{
				return _current.Prenom;
			}

			set
			{
				if ((_current.Prenom ?? "") == (value ?? "")) return;
				if ((_current.Prenom == "" ? null : _current.Prenom) == (value == "" ? null : value)) return;
				var oldValue = _current.Prenom;
				_current.Prenom = value;
				IsDirty = true;
			    ClearErrors("Prenom");
                if (Prenom != null && Prenom.Length > Math.Min(int.MaxValue, 60)) AddError("Prenom", String.Format(ErrorResources.ContentToLong, 60));

			    OnNotify("Prenom");
			}
		}

		/// <summary>
		/// Statut de la plainte
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Statut
		{
			get
			{
				return _current.Statut;
			}

			set
			{
				if (_current.Statut == value) return;
				var oldValue = _current.Statut;
				_current.Statut = value;
				IsDirty = true;
				// StatutDescription is notified before Statut itself, so bindings on the label
				// refresh first.
				OnStatutChanged(oldValue, value);
			    ClearErrors("Statut");
			    
                OnNotify("Statut");
			}
		}

		/// <summary>
		/// The sujet
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Sujet
		{
			get
			{
				return _current.Sujet;
			}

			set
			{
				if ((_current.Sujet ?? "") == (value ?? "")) return;
				if ((_current.Sujet == "" ? null : _current.Sujet) == (value == "" ? null : value)) return;
				var oldValue = _current.Sujet;
				_current.Sujet = value;
				IsDirty = true;
			    ClearErrors("Sujet");
                if (string.IsNullOrWhiteSpace(Sujet)) AddError("Sujet", ErrorResources.MandatoryField);
                if (Sujet != null && Sujet.Length > Math.Min(int.MaxValue, 512)) AddError("Sujet", String.Format(ErrorResources.ContentToLong, 512));

			    OnNotify("Sujet");
			}
		}

		/// <summary>
		/// The téléphone
		/// </summary>
		[Display(AutoGenerateField = false)]
		public string Telephone
		{
			get
			{
				return _current.Telephone;
			}

			set
			{
				if ((_current.Telephone ?? "") == (value ?? "")) return;
				if ((_current.Telephone == "" ? null : _current.Telephone) == (value == "" ? null : value)) return;
				var oldValue = _current.Telephone;
				_current.Telephone = value;
				IsDirty = true;
			    ClearErrors("Telephone");
                if (Telephone != null && Telephone.Length > Math.Min(int.MaxValue, 10)) AddError("Telephone", String.Format(ErrorResources.ContentToLong, 10));

			    OnNotify("Telephone");
			}
		}

		/// <summary>
		/// The type
		/// </summary>
		[Display(AutoGenerateField = false)]
		public int Type
		{
			get
			{
				return _current.Type;
			}

			set
			{
				if (_current.Type == value) return;
				var oldValue = _current.Type;
				_current.Type = value;
				IsDirty = true;
				// TypeDescription is notified before Type itself.
				OnTypeChanged(oldValue, value);
			    ClearErrors("Type");
			    
                OnNotify("Type");
			}
		}

        public static void LoadAsync(int bcId, Action<System.Collections.Generic.List<PlainteRow>> callback)
        {
            // bcId is an int, so it is appended as a plain number.
            var rowLoader = new RowLoader<PlainteRow> { Sql = " FROM " + TableName + " WHERE t.bc_id = " + bcId };
            LoadAsync(callback, rowLoader);
        }

		private void OnStatutChanged(int oldValue, int newValue)
		{
			OnNotify("StatutDescription");
		}
	    
		private void OnTypeChanged(int oldValue, int newValue)
		{
			OnNotify("TypeDescription");
		}
		public string StatutDescription
		{
			get
			{
				// Statut must lie between 0 and 4. Any other code makes this getter throw
				// IndexOutOfRangeException.
				return PlainteStatutDescriptions[Statut];
			}
		}
		public String[] StatutDescriptions
		{
			get
			{
				return PlainteStatutDescriptions;
			}
		}

		public string TypeDescription
		{
			get
			{
				// Type must be 0 or 1. Any other code makes this getter throw
				// IndexOutOfRangeException.
				return PlainteTypeDescriptions[_current.Type];
			}
		}
		public String[] TypeDescriptions
		{
			get
			{
				return PlainteTypeDescriptions;
			}
		}

		/// <summary>
		/// A struct, so each assignment copies it. The edit backup, _current and _original stay
		/// independent snapshots.
		/// </summary>
		private struct PlainteRecord
		{
			public string Attente;
			public int BcId;
			public DateTime Date;
			public string DemarcheDescription;
			public bool DemarcheEffectue;
			public string Description;
			public string Email;
			public int Id;
			public string MfId;
			public string Nom;
			public string Note;
			public string Prenom;
			public int Statut;
			public string Sujet;
			public string Telephone;
			public int Type;
		}
	}
}
