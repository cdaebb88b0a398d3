/*
 * Maps rows of horaire_installation_puce to an editable object that loads, inserts, updates and
 * deletes them through asynchronous WebCommand SQL. Each row links a bc_id, a
 * horaire_installation_id and a puce_id under an integer id. The row keeps three copies of its
 * values: _current, which the properties read and write; _original, the values last loaded or
 * saved, whose Id locates the stored row for UPDATE; and _backup, the BeginEdit snapshot used by
 * CancelEdit. The static loaders build a FROM/WHERE tail and pass it to LoadAsync, which reads
 * columns by position and delivers the list through the dispatcher. A Detached row is inserted by
 * SaveAsync and an Inserted one is updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class HoraireInstallationPuceRow : Row, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Number of columns in SelectClause and in the record; LoadAsync reads positions 0 to 3.
        /// </summary>
        public const int FieldCount = 4;

        /// <summary>
        /// The column order here fixes the reader positions in LoadAsync: 0 bc_id, 1
        /// horaire_installation_id, 2 id, 3 puce_id. The t prefix relies on the alias that
        /// TableName supplies.
        /// </summary>
        public const string SelectClause = @"SELECT t.bc_id,t.horaire_installation_id,t.id,t.puce_id";

        /// <summary>
        /// Holds a boxed copy of _current while an edit is open, and is null when none is. Boxing a
        /// struct copies it, so later property changes do not alter the snapshot.
        /// </summary>
        object _backup = null;

        /// <summary>
        /// IsDirty as it was when BeginEdit ran; CancelEdit restores it together with _backup.
        /// </summary>
        bool _backupIsDirty;

        /// <summary>
        /// A value type, so assigning it to _original, _backup or saved copies all four fields at
        /// once.
        /// </summary>
        private struct HoraireInstallationPuceRecord
        {
            public int BcId;
            public int HoraireInstallationId;
            public int Id;
            public string PuceId;
        }

        /// <summary>
        /// Live values behind the properties, and the values SaveAsync writes.
        /// </summary>
        private HoraireInstallationPuceRecord _current;

        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private HoraireInstallationPuceRecord _original;

        /// <summary>
        /// TableName carries the alias t used by SelectClause and the loaders' joins. RealTableName
        /// is the bare name used by INSERT, UPDATE and DELETE, which take no alias.
        /// </summary>
        public static string TableName = @"horaire_installation_puce t";
        public static string RealTableName = @"horaire_installation_puce";

        static HoraireInstallationPuceRow()
        {
        }

        /// <summary>
        /// Because Validate runs at construction, a new row whose PuceId is null starts with a
        /// mandatory-field error on PuceId.
        /// </summary>
        public HoraireInstallationPuceRow()
        {
            Validate();
        }

        /// <summary>
        /// A second BeginEdit while an edit is open returns early, so the snapshot stays the one
        /// taken at the first call.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and the dirty flag, closes the edit, and re-runs Validate because
        /// errors set by the setters may not match the restored values. Without an open edit it
        /// does nothing.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;
            _current = (HoraireInstallationPuceRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        /// <summary>
        /// While a save or delete is pending, the call is dropped and callback never runs. The
        /// WHERE uses the current Id. A failing ReadResult clears IsProcessing and rethrows,
        /// leaving RowState unchanged. On success the row becomes Deleted, and after that SaveAsync
        /// only invokes its callback.
        /// </summary>
        public void DeleteAsync(System.Action callback)
        {
            if (IsProcessing)
                return;
            IsProcessing = true;

            WebCommand cmd = new WebCommand
            {
                CommandText = @"DELETE FROM " + RealTableName
                + " WHERE `id` = " + _current.Id.ToSql()
            };

            cmd.ExecuteNonQuery(
            result =>
            {
                try { result.ReadResult(); }
                catch { IsProcessing = false; throw; }
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Keeps the edited values and drops the snapshot; IsDirty stays as the setters left it.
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
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// A non-empty rowLoader.Select replaces SelectClause, and rowLoader.Sql replaces the
        /// default FROM tail, so a custom Sql must start with its own FROM. Either way, the first
        /// four result columns must follow SelectClause's order and types.
        /// </summary>
        public static void LoadAsync(System.Action<List<HoraireInstallationPuceRow>> callback, RowLoader<HoraireInstallationPuceRow> rowLoader = null)
        {
            string select = (rowLoader != null && rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            // Replace changes every occurrence of SELECT in the clause, not only the first.
            if (rowLoader != null && rowLoader.Distinct)
                select = select.Replace("SELECT", "SELECT DISTINCT");
            string sql = select + ((rowLoader != null && !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);
            WebCommand cmd = new WebCommand
            {
                CommandText = sql,
                IsSynchronizedWithDispatcher = false
            };

            cmd.ExecuteReader(
            result =>
            {
                List<HoraireInstallationPuceRow> list = new List<HoraireInstallationPuceRow>();
                using (WebReader reader = result.ReadResult())
                {
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        HoraireInstallationPuceRow item = new HoraireInstallationPuceRow
                        {
                            RowState = RowState.Inserted,
                            _current = new HoraireInstallationPuceRecord{
                                    BcId = reader.GetInt32(0),
                                    HoraireInstallationId = reader.GetInt32(1),
                                    Id = reader.GetInt32(2),
                                    PuceId = reader.GetString(3)
                            }
                        };
                        // The selector runs after the four columns are set and before Validate, so
                        // anything it assigns is validated and then counted as clean.
                        if (selector != null) selector(reader, item);
                        item.Validate();
                        // Clearing IsDirty means a freshly loaded row needs no save, even if the
                        // selector went through property setters.
                        item.IsDirty = false;
                        // The copy lets a later UPDATE find the row by the Id it had when it was
                        // read.
                        item._original = item._current;
                        list.Add(item);
                    }
                }

                // callback is queued on the dispatcher rather than called here, so it runs after
                // this handler returns. It gets an empty list when no row matches.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        /// <summary>
        /// Returns at once with the callback when the row is clean or deleted. A call made while a
        /// save or delete is pending is dropped and gets no callback.
        /// </summary>
        public void SaveAsync(System.Action callback)
        {
            if (IsProcessing)
                return;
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

            WebCommand cmd = new WebCommand();
            // Detached rows have never been stored, so they are inserted; any other state leads to
            // an UPDATE.
            if (RowState == RowState.Detached)
            {
                cmd.CommandText = @"INSERT INTO " + RealTableName
                + " (`bc_id`,`horaire_installation_id`,`id`,`puce_id`) VALUES ("
                    + _current.BcId.ToSql()
                    + "," + _current.HoraireInstallationId.ToSql()
                    + "," + _current.Id.ToSql()
                    + "," + _current.PuceId.ToSql()
                + ");SELECT LAST_INSERT_ID();";
                cmd.ExecuteScalar(result => {
                        // Assigning through Id notifies and sets IsDirty, which is cleared below.
                        // This runs before _original is copied so that _original holds the
                        // reported id. Example: if the scalar is 57, Id and _original.Id both
                        // become 57, and the next save updates WHERE id = 57.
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
                // The WHERE uses the Id last read or saved, so a changed Id still updates the
                // stored row.
                cmd.CommandText = @"UPDATE " + RealTableName
                + " SET `bc_id`=" + _current.BcId.ToSql()
                + ",`horaire_installation_id`=" + _current.HoraireInstallationId.ToSql()
                + ",`id`=" + _current.Id.ToSql()
                + ",`puce_id`=" + _current.PuceId.ToSql()
                + " WHERE `id` = " + _original.Id.ToSql();
                // Copies the record at send time, so _original holds exactly what this UPDATE
                // wrote even if properties change before the reply.
                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); }
                    catch { IsProcessing = false; throw; }
                    _original = saved;
                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
            }
        }

        /// <summary>
        /// PuceId is required and may hold at most 20 characters, since Math.Min(int.MaxValue, 20)
        /// is 20. A blank or all-space value gets the mandatory error, and a 21-character value
        /// gets the too-long error. The other columns add no rules.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (String.IsNullOrWhiteSpace(PuceId))
                AddError("PuceId", ErrorResources.MandatoryField);
            if (PuceId != null && PuceId.Length > Math.Min(int.MaxValue, 20))
                AddError("PuceId", string.Format(ErrorResources.ContentToLong, 20));
        }


		/// <summary>
		/// Setting an equal value returns early, without a dirty flag or a notification. Any other
		/// value marks the row dirty and clears the errors recorded for BcId.
		/// </summary>
		[Display(AutoGenerateField=false)]
        public int BcId
        {
            get
            {
                return _current.BcId;
            }
            set
            {
                if (_current.BcId == value)
                    return;

                int oldValue = _current.BcId;
                _current.BcId = value;
                IsDirty = true;
                ClearErrors("BcId");
                OnNotify("BcId");
            }
        }

		[Display(AutoGenerateField=false)]
        public int HoraireInstallationId
        {
            get
            {
                return _current.HoraireInstallationId;
            }
            set
            {
                if (_current.HoraireInstallationId == value)
                    return;

                int oldValue = _current.HoraireInstallationId;
                _current.HoraireInstallationId = value;
                IsDirty = true;
                ClearErrors("HoraireInstallationId");
                OnNotify("HoraireInstallationId");
            }
        }

		/// <summary>
		/// Changing Id on a stored row rewrites the id column on the next save, because UPDATE
		/// targets _original.Id. DeleteAsync, by contrast, uses this current value.
		/// </summary>
		[Display(AutoGenerateField=false)]
        public int Id
        {
            get
            {
                return _current.Id;
            }
            set
            {
                if (_current.Id == value)
                    return;

                int oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                ClearErrors("Id");
                OnNotify("Id");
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
                // Null and empty count as the same value. Example: replacing null with "" returns
                // here and leaves IsDirty and notifications untouched.
                if ((_current.PuceId ?? "") == (value ?? ""))
                    return;
                if ((_current.PuceId=="" ? null :_current.PuceId) == (value=="" ? null:value))
                    return;

                string oldValue = _current.PuceId;
                _current.PuceId = value;
                IsDirty = true;
                ClearErrors("PuceId");
                // Only PuceId is rechecked, with the same rules as Validate, so errors on other
                // fields stay as they were.
                if (String.IsNullOrWhiteSpace(PuceId))
                    AddError("PuceId", ErrorResources.MandatoryField);
                if (PuceId != null && PuceId.Length > Math.Min(int.MaxValue, 20))
                    AddError("PuceId", string.Format(ErrorResources.ContentToLong, 20));
                OnNotify("PuceId");
            }
        }
        /// <summary>
        /// Charge la totalité des accès d'une installation
        /// </summary>
        /// <param name="installation_id"></param>
        /// <param name="callback"></param>
        public static void LoadAsync(int installation_id, System.Action<System.Collections.Generic.List<HoraireInstallationPuceRow>> callback)
        {
            // The INNER JOIN keeps only links whose horaire_installation row has the given
            // installation_id. Only t's columns are selected, so the joined table adds no fields.
            RowLoader<HoraireInstallationPuceRow> ld = new RowLoader<HoraireInstallationPuceRow>
            {
                Sql = " FROM " + TableName + " INNER JOIN horaire_installation hi ON hi.id = t.horaire_installation_id WHERE hi.installation_id = " + installation_id.ToSql()
            };
            LoadAsync(callback, ld);
        }
        /// <summary>
        /// Charge la totalité des accès d'une personne 
        /// </summary>
        /// <param name="bc_id"></param>
        /// <param name="callback"></param>
        public static void LoadAccesAsync(int installation_id, int bc_id, System.Action<System.Collections.Generic.List<HoraireInstallationPuceRow>> callback)
        {
            // For installation_id 0 or less no join is added, and every link of bc_id is returned.
            // A positive id adds a join that drops links of other installations. Example: (0, 12)
            // filters on bc_id 12 alone.
            RowLoader<HoraireInstallationPuceRow> ld = new RowLoader<HoraireInstallationPuceRow>
            {
                Sql = " FROM " + TableName + 
                (installation_id > 0 ? 
                    " INNER JOIN horaire_installation hi ON hi.id = t.horaire_installation_id AND hi.installation_id = " + installation_id.ToSql(): "") +
                    " WHERE t.bc_id = " + bc_id.ToSql()
            };
            LoadAsync(callback, ld);
        }

        /// <summary>
        /// Retourne la totalité des accès pour une puce
        /// </summary>
        /// <param name="puceId"></param>
        /// <param name="callback"></param>
        public static void LoadAccesPuceAsync(string puceId, System.Action<System.Collections.Generic.List<HoraireInstallationPuceRow>> callback)
        {
            // Filters on puce_id alone, without a join.
            string sql = " FROM " + TableName + " WHERE puce_id = " + puceId.ToSql();
            RowLoader<HoraireInstallationPuceRow> ld = new RowLoader<HoraireInstallationPuceRow>
            {
                Sql = sql
            };
            LoadAsync(callback, ld);
        }

        /// <summary>
        /// Charge la totalité des accès d'une personne
        /// </summary>
        /// <param name="bc_id"></param>
        /// <param name="callback"></param>
        public static void LoadAllBCAsync(int bc_id, System.Action<System.Collections.Generic.List<HoraireInstallationPuceRow>> callback)
        {
            // A LEFT OUTER JOIN keeps links that have no matching horaire_installation, so this
            // returns every link of bc_id across installations.
            RowLoader<HoraireInstallationPuceRow> ld = new RowLoader<HoraireInstallationPuceRow>
            {
                Sql = " FROM " + TableName + " LEFT OUTER JOIN horaire_installation hi ON hi.id = t.horaire_installation_id WHERE t.bc_id = " + bc_id.ToSql()
            };
            LoadAsync(callback, ld);
        }

        /// <summary>
        /// Suppression de tous les accès d'une puce
        /// </summary>
        /// <param name="puceId"></param>
        /// <param name="callback"></param>
        public static void DeleteAccesAsync(string puceId, System.Action callback)
        {
            // Removes every link of puceId with one statement, apart from any loaded row. It has
            // no IsProcessing guard, and the callback runs without ReadResult being called on the
            // result.
            WebCommand cmd = new WebCommand();
            cmd.CommandText = "DELETE FROM horaire_installation_puce WHERE puce_id = " + puceId.ToSql();

            cmd.ExecuteNonQuery(
            result =>
            {
                if (callback != null) callback();
            });
        }

    }
}
