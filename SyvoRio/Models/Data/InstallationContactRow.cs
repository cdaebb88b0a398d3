/*
 * Maps one row of the installation_contact table to an editable, bindable object and moves it to
 * and from the server as SQL text sent through WebCommand. The static LoadAsync overloads build a
 * SELECT from SelectClause plus an optional RowLoader tail. They read the 13 table columns by
 * position into a private record, let a selector fill the joined extra columns, and hand the list
 * back on the UI dispatcher. Property setters write into that record, mark the row dirty, refresh
 * length errors and raise change notices. SaveAsync then sends an INSERT or an UPDATE depending on
 * RowState, DeleteAsync removes the row by id, and BeginEdit, CancelEdit and EndEdit keep a copy
 * of the record so an edit session can be rolled back.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Windows;
using SyvoRio.Helpers;
namespace SyvoRio.Models.Data
{
    public class InstallationContactRow : Row, IEditableObject
    {
        /// <summary>
        /// Runs the length checks once, so the error state matches the empty record from the moment
        /// the row is created.
        /// </summary>
        public InstallationContactRow()
        {
            Validate();
        }

        /// <summary>
        /// The record is a struct, so assigning it to the object field boxes an independent copy
        /// that later edits to _current cannot change. A second BeginEdit before EndEdit or
        /// CancelEdit is ignored, which keeps the first snapshot and the dirty flag as they were
        /// when the session began.
        /// </summary>
        public void BeginEdit()
		{
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
		protected override void OnBeginEdit()
		{
		}

		/// <summary>
		/// Does nothing when no snapshot is held. Otherwise it unboxes the snapshot back into
		/// _current and restores the dirty flag from BeginEdit time. It reruns Validate because the
		/// current errors describe the discarded values, then sends a single change notice with an
		/// empty name rather than one per field.
		/// </summary>
		public void CancelEdit()
	    {
	        if (_backup == null) return;
	        _current = (InstallationContactRecord) _backup;
	        _backup = null;
            IsDirty = _backupIsDirty;
	        Validate();
            OnNotify("");
        }

        /// <summary>
        /// Calls made while another save or delete is in flight return without running and without
        /// invoking the callback. The row is removed by its current Id.
        /// </summary>
        public void DeleteAsync(Action callback)
		{
            if (IsProcessing) return;
            IsProcessing = true;
            var command = new WebCommand() { CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql() };
            command.ExecuteNonQuery(result =>
            {
                // If reading the result throws, only IsProcessing is reset before the rethrow, so
                // RowState and IsDirty stay as they were and the delete can be retried.
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted and clean makes any later SaveAsync return straight to
                // its callback without sending SQL.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values and dirty flag and drops the snapshot, so the next BeginEdit
        /// takes a fresh copy.
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }
        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged(this);
        }


        /// <summary>
        /// The column list is SelectClause unless the loader supplies a non-empty Select. Distinct
        /// turns every occurrence of SELECT in that text into SELECT DISTINCT. Without a loader Sql
        /// the tail is just " FROM installation_contact t". A loader Sql replaces the whole tail,
        /// so it must begin with its extra columns after a comma and contain its own FROM. For
        /// example, LoadAsync(5, cb) produces the thirteen t. columns, then ", i.nom, '',
        /// inttoint11(0),inttoint11(0) FROM installation_contact t join installation ... WHERE
        /// t.installation_id = " followed by 5.ToSql().
        /// </summary>
        public static void LoadAsync(Action<List<InstallationContactRow>> callback, RowLoader<InstallationContactRow> rowLoader = null)
        {
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT",  rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var commandText = select + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            // With dispatcher synchronization turned off, the reader callback is handed the result
            // without being routed to the UI dispatcher, so the list is passed back through
            // BeginInvoke at the end.
            var command = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            command.ExecuteReader(result =>
            {
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? (Action<WebReader, InstallationContactRow>)null : rowLoader.Selector;
                    var list = new List<InstallationContactRow>();
                    while (reader.Read())
                    {
                        // Indexes 0 to 12 follow the column order of SelectClause; Id and
                        // InstallationId are read without a null check. Setting _current in the
                        // initializer bypasses the setters, so loading neither marks the row dirty
                        // nor raises notices. RowState Inserted marks the row as already stored,
                        // so SaveAsync will update it rather than insert it.
                        var item = new InstallationContactRow
                        {
                            RowState = RowState.Inserted, _current =  new InstallationContactRecord
                            {
                                AccesWeb = reader.IsDbNull(0) ? (int?) null : reader.GetInt32(0),
                                Courriel = reader.IsDbNull(1) ? null : reader.GetString(1),
                                Fonction = reader.IsDbNull(2) ? null : reader.GetString(2),
                                Id = reader.GetInt32(3),
                                InstallationId = reader.GetInt32(4),
                                Nom = reader.IsDbNull(5) ? null : reader.GetString(5),
                                Note = reader.IsDbNull(6) ? null : reader.GetString(6),
                                Prenom = reader.IsDbNull(7) ? null : reader.GetString(7),
                                Remplacement = reader.IsDbNull(8) ? (int?) null : reader.GetInt32(8),
                                Statut = reader.IsDbNull(9) ? (int?) null : reader.GetInt32(9),
                                Telephone1 = reader.IsDbNull(10) ? null : reader.GetString(10),
                                Telephone2 = reader.IsDbNull(11) ? null : reader.GetString(11),
                                Telephone3 = reader.IsDbNull(12) ? null : reader.GetString(12)
                            }
                        };
                        // The selector fills the extra joined columns through public setters that
                        // do not touch IsDirty. Validation runs afterwards so it sees the complete
                        // record.
                        if (selector != null) selector(reader, item);
                        item.Validate();
                        // Resets the dirty flag after the selector and validation, so a freshly
                        // loaded row always starts clean.
                        item.IsDirty = false;
                        // Copied after the selector has run; the UPDATE in SaveAsync filters on
                        // this copy's Id even if Id is edited later.
                        item._original = item._current;
                        list.Add(item);
                    }
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
            });
        }


        /// <summary>
        /// The checks run in a fixed order. A busy row is ignored without a callback, and a clean
        /// row or a deleted row gets its callback at once without any SQL. Otherwise a Detached row
        /// is inserted and any other state is updated.
        /// </summary>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;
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
			if (RowState == RowState.Detached)
            {
                // Every one of the 13 columns is sent, including the current Id. The trailing
                // SELECT LAST_INSERT_ID() makes the scalar result the key produced by the insert.
                command.CommandText = "INSERT INTO " + RealTableName + " (`acces_web`,`courriel`,`fonction`,`id`,`installation_id`,`nom`,`note`,`prenom`,`remplacement`,`statut`,`telephone1`,`telephone2`,`telephone3`) VALUES (" + _current.AccesWeb.ToSql() + "," + _current.Courriel.ToSql() + "," + _current.Fonction.ToSql() + "," + _current.Id.ToSql() + "," + _current.InstallationId.ToSql() + "," + _current.Nom.ToSql() + "," + _current.Note.ToSql() + "," + _current.Prenom.ToSql() + "," + _current.Remplacement.ToSql() + "," + _current.Statut.ToSql() + "," + _current.Telephone1.ToSql() + "," + _current.Telephone2.ToSql() + "," + _current.Telephone3.ToSql() + ");SELECT LAST_INSERT_ID();";
                command.ExecuteScalar(result =>
                {
                    // The key is stored through the Id setter, which sets IsDirty; IsDirty is
                    // cleared again below. On failure only IsProcessing is reset, so RowState
                    // stays Detached and a retry inserts again.
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    // Taken after Id is set, so a later UPDATE filters on the key returned by the
                    // insert.
                    _original = _current;
					RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
					if (callback != null) callback();
                });
			}
			else
            {
                // Writes all 13 columns, id among them, and filters on the Id loaded or inserted
                // last, so editing Id changes the key of the existing row.
                command.CommandText = "UPDATE " + RealTableName + " SET `acces_web`=" + _current.AccesWeb.ToSql() + ",`courriel`=" + _current.Courriel.ToSql() + ",`fonction`=" + _current.Fonction.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`installation_id`=" + _current.InstallationId.ToSql() + ",`nom`=" + _current.Nom.ToSql() + ",`note`=" + _current.Note.ToSql() + ",`prenom`=" + _current.Prenom.ToSql() + ",`remplacement`=" + _current.Remplacement.ToSql() + ",`statut`=" + _current.Statut.ToSql() + ",`telephone1`=" + _current.Telephone1.ToSql() + ",`telephone2`=" + _current.Telephone2.ToSql() + ",`telephone3`=" + _current.Telephone3.ToSql() + " WHERE `id` = " + _original.Id.ToSql();
                // A struct copy of the values actually sent; on success it becomes _original
                // instead of whatever _current holds by then.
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
		
		/// <summary>
		/// Maximum lengths per column: Courriel and Note 255, Fonction 100, Nom and Prenom 50, and
		/// each phone 30. Math.Min(int.MaxValue, n) always yields n. For example, a 31-character
		/// Telephone1 adds an error under "Telephone1" whose message is formatted with 30.
		/// </summary>
		public override void Validate()
		{
			base.Validate();
            if (Courriel != null && Courriel.Length > Math.Min(int.MaxValue, 255)) AddError("Courriel", string.Format(ErrorResources.ContentToLong, 255));
            if (Fonction != null && Fonction.Length > Math.Min(int.MaxValue, 100)) AddError("Fonction", string.Format(ErrorResources.ContentToLong, 100));
            if (Nom != null && Nom.Length > Math.Min(int.MaxValue, 50)) AddError("Nom", string.Format(ErrorResources.ContentToLong, 50));
            if (Note != null && Note.Length > Math.Min(int.MaxValue, 255)) AddError("Note", string.Format(ErrorResources.ContentToLong, 255));
            if (Prenom != null && Prenom.Length > Math.Min(int.MaxValue, 50)) AddError("Prenom", string.Format(ErrorResources.ContentToLong, 50));
            if (Telephone1 != null && Telephone1.Length > Math.Min(int.MaxValue, 30)) AddError("Telephone1", string.Format(ErrorResources.ContentToLong, 30));
            if (Telephone2 != null && Telephone2.Length > Math.Min(int.MaxValue, 30)) AddError("Telephone2", string.Format(ErrorResources.ContentToLong, 30));
            if (Telephone3 != null && Telephone3.Length > Math.Min(int.MaxValue, 30)) AddError("Telephone3", string.Format(ErrorResources.ContentToLong, 30));
		}


        /// <summary>
        /// Carries the alias t that SelectClause and the joins rely on. RealTableName is the bare
        /// name, used by INSERT, UPDATE and DELETE, which do not use the alias.
        /// </summary>
        public static string TableName = "installation_contact t";
		public static string RealTableName = "installation_contact";
        /// <summary>
        /// Holds the boxed record from BeginEdit; null means no edit session is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;
        /// <summary>
        /// Value semantics are what make _backup, _original and saved independent snapshots. The
        /// first 13 fields mirror the table columns. The last four are filled only from joined
        /// columns by LoadCalc and never appear in INSERT or UPDATE.
        /// </summary>
        private struct InstallationContactRecord
        {
            public int? AccesWeb;
            public string Courriel;
            public string Fonction;
            public int Id;
            public int InstallationId;
            public string Nom;
            public string Note;
            public string Prenom;
            public int? Remplacement;
            public int? Statut;
            public string Telephone1;
            public string Telephone2;
            public string Telephone3;
            public string Installation;
            public string Adresse;
            public int Mode;
            public int Type;
        }

        private InstallationContactRecord _current;
        private InstallationContactRecord _original;
        /// <summary>
        /// Both the number of columns in SelectClause and the index of the first extra column that
        /// LoadCalc reads.
        /// </summary>
        public const int FieldCount = 13;
        public const string SelectClause = "SELECT t.acces_web,t.courriel,t.fonction,t.id,t.installation_id,t.nom,t.note,t.prenom,t.remplacement,t.statut,t.telephone1,t.telephone2,t.telephone3";

        [Display(AutoGenerateField = false)]
        public int? AccesWeb
        {
            get { return _current.AccesWeb; }
            set
            {
                // Lifted comparison of nullable ints, so setting null over null, or an equal
                // number, changes nothing and raises no notice.
                if (_current.AccesWeb == value) return;
                var oldValue = _current.AccesWeb;
                _current.AccesWeb = value;
            	IsDirty = true;
   				ClearErrors("AccesWeb");
				OnNotify("AccesWeb");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Courriel
        {
            get { return _current.Courriel; }
            set
            {
// Null and the empty string count as the same value, so switching between them neither dirties the
// row nor raises a notice.
if((_current.Courriel ?? "") == (value ?? "")) return;
if((_current.Courriel == "" ? null : _current.Courriel) == (value == "" ? null : value)) return;
                var oldValue = _current.Courriel;
                _current.Courriel = value;
            	IsDirty = true;
   				// Clears the old error first so that a shortened value loses it; the length check
   				// then applies to the new value only. For example, a 256-character address gets an
   				// error formatted with 255.
   				ClearErrors("Courriel");
            	if( Courriel != null && Courriel.Length > Math.Min(int.MaxValue, 255)) AddError("Courriel", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Courriel");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Fonction
        {
            get { return _current.Fonction; }
            set
            {
if((_current.Fonction ?? "") == (value ?? "")) return;
if((_current.Fonction == "" ? null : _current.Fonction) == (value == "" ? null : value)) return;
                var oldValue = _current.Fonction;
                _current.Fonction = value;
            	IsDirty = true;
   				ClearErrors("Fonction");
            	if( Fonction != null && Fonction.Length > Math.Min(int.MaxValue, 100)) AddError("Fonction", string.Format(ErrorResources.ContentToLong, 100));
				OnNotify("Fonction");
            }
        }

        [Display(AutoGenerateField = false)]
        public int Id
        {
            get { return _current.Id; }
            set
            {
                // Changing Id marks the row dirty; the database row is still found through
                // _original.Id when the UPDATE runs.
                if (_current.Id == value) return;
                var oldValue = _current.Id;
                _current.Id = value;
            	IsDirty = true;
   				ClearErrors("Id");
				OnNotify("Id");
            }
        }

        [Display(AutoGenerateField = false)]
        public int InstallationId
        {
            get { return _current.InstallationId; }
            set
            {
                // No check is made here that the new installation exists.
                if (_current.InstallationId == value) return;
                var oldValue = _current.InstallationId;
                _current.InstallationId = value;
            	IsDirty = true;
   				ClearErrors("InstallationId");
				OnNotify("InstallationId");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Nom
        {
            get { return _current.Nom; }
            set
            {
if((_current.Nom ?? "") == (value ?? "")) return;
if((_current.Nom == "" ? null : _current.Nom) == (value == "" ? null : value)) return;
                var oldValue = _current.Nom;
                _current.Nom = value;
            	IsDirty = true;
   				ClearErrors("Nom");
            	if( Nom != null && Nom.Length > Math.Min(int.MaxValue, 50)) AddError("Nom", string.Format(ErrorResources.ContentToLong, 50));
				OnNotify("Nom");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Note
        {
            get { return _current.Note; }
            set
            {
if((_current.Note ?? "") == (value ?? "")) return;
if((_current.Note == "" ? null : _current.Note) == (value == "" ? null : value)) return;
                var oldValue = _current.Note;
                _current.Note = value;
            	IsDirty = true;
   				ClearErrors("Note");
            	if( Note != null && Note.Length > Math.Min(int.MaxValue, 255)) AddError("Note", string.Format(ErrorResources.ContentToLong, 255));
				OnNotify("Note");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Prenom
        {
            get { return _current.Prenom; }
            set
            {
if((_current.Prenom ?? "") == (value ?? "")) return;
if((_current.Prenom == "" ? null : _current.Prenom) == (value == "" ? null : value)) return;
                var oldValue = _current.Prenom;
                _current.Prenom = value;
            	IsDirty = true;
   				ClearErrors("Prenom");
            	if( Prenom != null && Prenom.Length > Math.Min(int.MaxValue, 50)) AddError("Prenom", string.Format(ErrorResources.ContentToLong, 50));
				OnNotify("Prenom");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? Remplacement
        {
            get { return _current.Remplacement; }
            set
            {
                if (_current.Remplacement == value) return;
                var oldValue = _current.Remplacement;
                _current.Remplacement = value;
            	IsDirty = true;
   				ClearErrors("Remplacement");
				OnNotify("Remplacement");
            }
        }

        [Display(AutoGenerateField = false)]
        public int? Statut
        {
            get { return _current.Statut; }
            set
            {
                if (_current.Statut == value) return;
                var oldValue = _current.Statut;
                _current.Statut = value;
            	IsDirty = true;
   				ClearErrors("Statut");
				OnNotify("Statut");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Telephone1
        {
            get { return _current.Telephone1; }
            set
            {
if((_current.Telephone1 ?? "") == (value ?? "")) return;
if((_current.Telephone1 == "" ? null : _current.Telephone1) == (value == "" ? null : value)) return;
                var oldValue = _current.Telephone1;
                _current.Telephone1 = value;
            	IsDirty = true;
   				ClearErrors("Telephone1");
            	if( Telephone1 != null && Telephone1.Length > Math.Min(int.MaxValue, 30)) AddError("Telephone1", string.Format(ErrorResources.ContentToLong, 30));
				OnNotify("Telephone1");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Telephone2
        {
            get { return _current.Telephone2; }
            set
            {
if((_current.Telephone2 ?? "") == (value ?? "")) return;
if((_current.Telephone2 == "" ? null : _current.Telephone2) == (value == "" ? null : value)) return;
                var oldValue = _current.Telephone2;
                _current.Telephone2 = value;
            	IsDirty = true;
   				ClearErrors("Telephone2");
            	if( Telephone2 != null && Telephone2.Length > Math.Min(int.MaxValue, 30)) AddError("Telephone2", string.Format(ErrorResources.ContentToLong, 30));
				OnNotify("Telephone2");
            }
        }

        [Display(AutoGenerateField = false)]
        public string Telephone3
        {
            get { return _current.Telephone3; }
            set
            {
if((_current.Telephone3 ?? "") == (value ?? "")) return;
if((_current.Telephone3 == "" ? null : _current.Telephone3) == (value == "" ? null : value)) return;
                var oldValue = _current.Telephone3;
                _current.Telephone3 = value;
            	IsDirty = true;
   				ClearErrors("Telephone3");
            	if( Telephone3 != null && Telephone3.Length > Math.Min(int.MaxValue, 30)) AddError("Telephone3", string.Format(ErrorResources.ContentToLong, 30));
				OnNotify("Telephone3");
            }
        }


        /// <summary>
        /// Loads every contact of one installation. The loader adds the installation name as column
        /// 13, an empty address, and zeros for mode and type, so LoadCalc finds the same four extra
        /// columns as in LoadAllAsync.
        /// </summary>
        public static void LoadAsync(int installation, Action<List<InstallationContactRow>> callback)
        {
            var loader = new RowLoader<InstallationContactRow>
                {
                    Sql = ", i.nom, '', inttoint11(0),inttoint11(0) FROM " + TableName + " join installation i on i.id = t.installation_id WHERE t.installation_id = " + installation.ToSql(),
                    Selector = LoadCalc
                };
            LoadAsync(callback, loader);
        }
        /// <summary>
        /// Same columns as the per-installation load, limited to rows with statut 208 and
        /// remplacement 1.
        /// </summary>
        public static void LoadDisplayAsync(int installation, Action<List<InstallationContactRow>> callback)
        {
            var loader = new RowLoader<InstallationContactRow>
                {
                    Sql = ", i.nom, '', inttoint11(0),inttoint11(0) FROM " + TableName + " join installation i on i.id = t.installation_id WHERE t.statut = 208 and remplacement = 1 and t.installation_id = " + installation.ToSql(),
                    Selector = LoadCalc
                };
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// Loads contacts with statut 208 from installations whose bc_id is bc. A defined text
        /// filter must also match the contact's name in either order or the installation name.
        /// </summary>
        public static void LoadAllAsync(int bc, string rangeFilter, Action<List<InstallationContactRow>> callback)
        {
            // Backslashes are doubled and quotes doubled for the LIKE literal, and each space
            // becomes %. For example, "jean tr" becomes the pattern '%jean%tr%', which matches
            // "jean tremblay" built by concat(t.prenom, ' ', t.nom).
            var filter = rangeFilter.IsDefined() ? rangeFilter.Replace("\\", "\\\\").Replace("'", "''").Replace(" ", "%") : rangeFilter;
            var loader = new RowLoader<InstallationContactRow>
            {
                Sql = ", i.nom, Concat(i.adresse, ' ',i.ville, ' ',i.code_postal), i.mode, i.type  FROM " + TableName + " join installation i on i.id = t.installation_id and i.bc_id = " + bc.ToSql() +  " where t.statut = 208 " + (rangeFilter.IsDefined() ? " and ( concat(t.nom, ' ', t.prenom) like '%" + filter + "%' or concat(t.prenom, ' ', t.nom) like '%" + filter + "%' or concat(i.nom) like '%" + filter + "%')" : ""),
                Selector = LoadCalc
            };
            LoadAsync(callback, loader);
        }

        /// <summary>
        /// Reads columns 13 to 16, the four extras that every loader's Sql appends after the table
        /// columns. It goes through the public setters, which raise notices but leave IsDirty
        /// untouched.
        /// </summary>
        private static void LoadCalc(WebReader w, InstallationContactRow r)
        {
            r.Installation = w.GetString(FieldCount, "");
            r.Adresse = w.GetString(14, "");
            r.Mode = w.GetInt32(15, 0);
            r.Type = w.GetInt32(16, 0);
        }
        /// <summary>
        /// Display-only value: setting it neither dirties the row nor validates it, and SaveAsync
        /// never writes it. Being part of the record, it is still restored by CancelEdit.
        /// </summary>
        public string Installation
        {
            get { return _current.Installation; }
            set
            {
                if (_current.Installation == value) return;
                _current.Installation = value;
                OnNotify("Installation");
            }
        }
        
        public string Adresse
        {
            get { return _current.Adresse; }
            set
            {
                if (_current.Adresse == value) return;
                _current.Adresse = value;
                OnNotify("Adresse");
            }
        }
        
        /// <summary>
        /// Filled from column 15. In the per-installation loads it is always 0, because that Sql
        /// selects a zero constant there.
        /// </summary>
        public int Mode
        {
            get { return _current.Mode; }
            set
            {
                if (_current.Mode == value) return;
                _current.Mode = value;
                OnNotify("Mode");
            }
        }
        
        /// <summary>
        /// Filled from column 16, with the same zero constant as Mode outside LoadAllAsync; like
        /// the other extras it is never written back.
        /// </summary>
        public int Type
        {
            get { return _current.Type; }
            set
            {
                if (_current.Type == value) return;
                _current.Type = value;
                OnNotify("Type");
            }
        }
    }
}
