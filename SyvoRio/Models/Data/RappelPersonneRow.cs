/*
 * Maps one row of the rappel_personne table to an editable, self-validating object, and loads,
 * inserts, updates and deletes such rows by sending SQL text through WebCommand. Column values
 * live in a private struct: _current holds the edited values and _original holds the values last
 * loaded or saved. UPDATE finds the stored row by the key_value, personne_id and rappel_id of
 * _original, while DELETE uses those of _current. Each property setter marks the row dirty and
 * re-checks only its own field, and Validate re-checks every field. The static LoadAsync overloads
 * build a FROM/WHERE tail and pass it to the general LoadAsync, which reads rows on a background
 * callback and hands the list back through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoRio.Helpers;
using SyvoRio.Models;
using SyvoRio.Models.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyvoRio.Models.Data {
public class RappelPersonneRow : Row, IEditableObject
{
    #region Properties

    /// <summary>
    /// Equals the eight columns in SelectClause and the reader ordinals 0 to 7 used in LoadAsync.
    /// </summary>
    public const int FieldCount = 8;

    /// <summary>
    /// The column order here sets the ordinals read in LoadAsync, so reordering it means changing
    /// the dr.Get indices too. The prefix t matches the alias in TableName.
    /// </summary>
    public const string SelectClause = @"SELECT t.contexte,t.email_id,t.key_value,t.last_sent,t.message_id,t.personne_id,t.provenance,t.rappel_id";

    /// <summary>
    /// Holds a boxed copy of the record while an edit is open, and null when no edit is open.
    /// Because the record is a struct, later changes to _current do not reach this copy.
    /// </summary>
    private object _backup;
    private bool _backupIsDirty;

    private RappelPersonneRecord _current;

    /// <summary>
    /// The key columns of this snapshot form the WHERE clause of UPDATE, so a changed key is
    /// written onto the row that was actually stored.
    /// </summary>
    private RappelPersonneRecord _original;

    /// <summary>
    /// Carries the alias t for FROM clauses whose columns are written as t.column.
    /// </summary>
    public static string TableName;

    /// <summary>
    /// Bare name without alias, used by INSERT, UPDATE and DELETE.
    /// </summary>
    public static string RealTableName;

    [Display(AutoGenerateField=false)]
    public string Contexte
    {
        get
        {
            return _current.Contexte;
        }
        set 
        {
            // Null and empty compare equal here, so changing null to "" neither marks the row
            // dirty nor raises a notification.
            if ((_current.Contexte ?? "") == (value ?? "")) return;
            if ((_current.Contexte == "" ? null : _current.Contexte) == (value == "" ? null : value)) return;
            var old = _current.Contexte;
            _current.Contexte = value;
            IsDirty = true;
            ClearErrors("Contexte");
            // Math.Min(1 << 30, 100) is 100, so a 101-character value is still stored but gets a
            // ContentToLong error. Errors never block the assignment.
            if (Contexte != null && Contexte.Length > Math.Min(1 << 30, 100)) AddError("Contexte", string.Format(ErrorResources.ContentToLong, 100));
            OnNotify("Contexte");
        }
    }

    [Display(AutoGenerateField=false)]
    public int? EmailId
    {
        get
        {
            return _current.EmailId;
        }
        set 
        {
            if (_current.EmailId == value) return;
            var old = _current.EmailId;
            _current.EmailId = value;
            IsDirty = true;
            ClearErrors("EmailId");
            OnNotify("EmailId");
        }
    }

    [Display(AutoGenerateField=false)]
    public string KeyValue
    {
        get
        {
            return _current.KeyValue;
        }
        set 
        {
            if ((_current.KeyValue ?? "") == (value ?? "")) return;
            if ((_current.KeyValue == "" ? null : _current.KeyValue) == (value == "" ? null : value)) return;
            var old = _current.KeyValue;
            _current.KeyValue = value;
            IsDirty = true;
            ClearErrors("KeyValue");
            // KeyValue is mandatory. Because ClearErrors ran first, a whitespace-only value gets
            // MandatoryField, and an over-long value gets ContentToLong.
            if (string.IsNullOrWhiteSpace(KeyValue)) AddError("KeyValue", ErrorResources.MandatoryField);
            if (KeyValue != null && KeyValue.Length > Math.Min(1 << 30, 255)) AddError("KeyValue", string.Format(ErrorResources.ContentToLong, 255));
            OnNotify("KeyValue");
        }
    }

    [Display(AutoGenerateField=false)]
    public DateTime? LastSent
    {
        get
        {
            return _current.LastSent;
        }
        set 
        {
            if (_current.LastSent == value) return;
            var old = _current.LastSent;
            _current.LastSent = value;
            IsDirty = true;
            ClearErrors("LastSent");
            OnNotify("LastSent");
        }
    }

    [Display(AutoGenerateField=false)]
    public int? MessageId
    {
        get
        {
            return _current.MessageId;
        }
        set 
        {
            if (_current.MessageId == value) return;
            var old = _current.MessageId;
            _current.MessageId = value;
            IsDirty = true;
            ClearErrors("MessageId");
            OnNotify("MessageId");
        }
    }

    [Display(AutoGenerateField=false)]
    public string PersonneId
    {
        get
        {
            return _current.PersonneId;
        }
        set 
        {
            if ((_current.PersonneId ?? "") == (value ?? "")) return;
            if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value)) return;
            var old = _current.PersonneId;
            _current.PersonneId = value;
            IsDirty = true;
            ClearErrors("PersonneId");
            if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            // Same limit of 255 as KeyValue. PersonneId is also one of the three key columns.
            if (PersonneId != null && PersonneId.Length > Math.Min(1 << 30, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            OnNotify("PersonneId");
        }
    }

    [Display(AutoGenerateField=false)]
    public string Provenance
    {
        get
        {
            return _current.Provenance;
        }
        set 
        {
            if ((_current.Provenance ?? "") == (value ?? "")) return;
            if ((_current.Provenance == "" ? null : _current.Provenance) == (value == "" ? null : value)) return;
            var old = _current.Provenance;
            _current.Provenance = value;
            IsDirty = true;
            ClearErrors("Provenance");
            // Provenance has the smallest limit here, 45 characters.
            if (Provenance != null && Provenance.Length > Math.Min(1 << 30, 45)) AddError("Provenance", string.Format(ErrorResources.ContentToLong, 45));
            OnNotify("Provenance");
        }
    }

    [Display(AutoGenerateField=false)]
    public int RappelId
    {
        get
        {
            return _current.RappelId;
        }
        set 
        {
            // A non-nullable key column, so it is compared directly with no null or empty mapping.
            if (_current.RappelId == value) return;
            var old = _current.RappelId;
            _current.RappelId = value;
            IsDirty = true;
            ClearErrors("RappelId");
            OnNotify("RappelId");
        }
    }


    #endregion
    #region Constructors

    /// <summary>
    /// Fills both table names once, before any static LoadAsync can build SQL from them.
    /// </summary>
    static RappelPersonneRow()
    {
        TableName = "rappel_personne t";
        RealTableName = "rappel_personne";
    }

    public RappelPersonneRow()
    {
        // A new row starts with null KeyValue and PersonneId, so it begins with MandatoryField
        // errors on both.
        Validate();
    }

    #endregion
    #region Methods
    #region Public 

    public void BeginEdit()
    {
        // A nested BeginEdit is ignored, so the first snapshot and dirty flag are the ones kept.
        if (_backup != null) return;
        _backup = _current;
        _backupIsDirty = IsDirty;
        OnBeginEdit();
    }

    public void CancelEdit()
    {
        if (_backup == null) return;
        // Restores both the values and the dirty flag captured at BeginEdit. Validate then
        // rebuilds the error list, and the notify with an empty name stands for every property at
        // once.
        _current = (RappelPersonneRecord)_backup;
        _backup = null;
        IsDirty = _backupIsDirty;
        Validate();
        OnNotify("");
    }

    public void DeleteAsync(Action callback)
    {
        // A call made while a command is running returns at once and never invokes its callback.
        if (IsProcessing) return;
        IsProcessing = true;

        var cmd = new WebCommand();
        cmd.CommandText = "DELETE FROM " + RealTableName + " WHERE `key_value` = " + _current.KeyValue.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql() + " AND `rappel_id` = " + _current.RappelId.ToSql();
        cmd.ExecuteNonQuery(result =>
        {
            // On failure the busy flag is cleared so a later call can retry, and the exception is
            // rethrown. The callback is not called and RowState stays unchanged.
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
        // write them.
        _backup = null;
    }

    protected override void OnBeginEdit()
    {
    }

    private void OnRowChanged()
    {
        if (RowChanged != null) RowChanged(this);
    }

    public void SaveAsync(Action callback)
    {
        if (IsProcessing) return;
        // A clean row, or one already deleted, sends no command but still reports completion
        // through the callback.
        if (!IsDirty) 
        {
            if (callback != null) callback();
            return;
        }
        if (RowState == Models.Data.RowState.Deleted)
        {
            if (callback != null) callback();
            return;
        }

        IsProcessing = true;
        // Captured before the command runs, so _original becomes the values actually sent even if
        // properties change while the command is in flight.
        var saved = _current;
        var cmd = new WebCommand();
        // A Detached row has never been stored and is inserted. Any other state is updated,
        // matched by the key of _original.
        if (RowState == Models.Data.RowState.Detached)
        {
            cmd.CommandText = "INSERT INTO " + RealTableName + " (`contexte`,`email_id`,`key_value`,`last_sent`,`message_id`,`personne_id`,`provenance`,`rappel_id`) VALUES (" + _current.Contexte.ToSql() + "," + _current.EmailId.ToSql() + "," + _current.KeyValue.ToSql() + "," + _current.LastSent.ToSql() + "," + _current.MessageId.ToSql() + "," + _current.PersonneId.ToSql() + "," + _current.Provenance.ToSql() + "," + _current.RappelId.ToSql() + ")";
        }
        else
        {
            cmd.CommandText = "UPDATE " + RealTableName + " SET `contexte`=" + _current.Contexte.ToSql() + ",`email_id`=" + _current.EmailId.ToSql() + ",`key_value`=" + _current.KeyValue.ToSql() + ",`last_sent`=" + _current.LastSent.ToSql() + ",`message_id`=" + _current.MessageId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + ",`provenance`=" + _current.Provenance.ToSql() + ",`rappel_id`=" + _current.RappelId.ToSql() + " WHERE `key_value` = " + _original.KeyValue.ToSql() + " AND `personne_id` = " + _original.PersonneId.ToSql() + " AND `rappel_id` = " + _original.RappelId.ToSql();
        }

        cmd.ExecuteNonQuery(result =>
        {
            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
            // After a successful insert or update the row counts as stored, so the next save
            // produces an UPDATE.
            RowState = Models.Data.RowState.Inserted;
            _original = saved;
            IsProcessing = false;
            IsDirty = false;
            if (callback != null) callback();
        }); 
    }

    public override void Validate()
    {
        // Repeats every check the setters perform, for the whole row at once.
        base.Validate();
        if (Contexte != null && Contexte.Length > Math.Min(1 << 30, 100)) AddError("Contexte", string.Format(ErrorResources.ContentToLong, 100));
        if (string.IsNullOrWhiteSpace(KeyValue)) AddError("KeyValue", ErrorResources.MandatoryField);
        if (KeyValue != null && KeyValue.Length > Math.Min(1 << 30, 255)) AddError("KeyValue", string.Format(ErrorResources.ContentToLong, 255));
        if (string.IsNullOrWhiteSpace(PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
        if (PersonneId != null && PersonneId.Length > Math.Min(1 << 30, 255)) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        if (Provenance != null && Provenance.Length > Math.Min(1 << 30, 45)) AddError("Provenance", string.Format(ErrorResources.ContentToLong, 45));
    }

    #endregion
    #region Public Static

    public static void LoadAsync(Action<List<RappelPersonneRow>> callback, RowLoader<RappelPersonneRow> rowLoader = null)
    {
        // An empty Select on the loader falls back to the default column list.
        var sqlClause = (rowLoader == null || rowLoader.Select == "") ? SelectClause : rowLoader.Select;
        // With Distinct set, the clause becomes for example "SELECT DISTINCT t.contexte,...". The
        // Replace runs before the tail is appended, so it only touches the select part.
        sqlClause = sqlClause.Replace("SELECT", (rowLoader != null && rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
        // A custom Sql tail must bring its own FROM; the overloads below all start with " FROM ".
        var sql = sqlClause + ((rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql)) ? (" FROM " + TableName) : rowLoader.Sql);

        var cmd = new WebCommand();
        cmd.CommandText = sql;
        // The reader callback is not tied to the dispatcher, so the list is passed back through
        // Dispatcher.BeginInvoke further down.
        cmd.IsSynchronizedWithDispatcher = false;
        cmd.ExecuteReader(result =>
        {
            var list = new List<RappelPersonneRow>();

            using (var dr = result.ReadResult())
            {
                var selector = rowLoader == null ? null : rowLoader.Selector;
                while (dr.Read())
                {
                    var row = new RappelPersonneRow();
                    row.RowState = RowState.Inserted;
                    // key_value, personne_id and rappel_id are read without IsDbNull checks, so
                    // those columns must never be NULL in the result.
                    row._current = new RappelPersonneRecord
                    {
                        Contexte = dr.IsDbNull(0) ? null : dr.GetString(0),
                        EmailId = dr.IsDbNull(1) ? (int?)null : dr.GetInt32(1),
                        KeyValue = dr.GetString(2),
                        LastSent = dr.IsDbNull(3) ? (DateTime?)null : dr.GetDateTime(3),
                        MessageId = dr.IsDbNull(4) ? (int?)null : dr.GetInt32(4),
                        PersonneId = dr.GetString(5),
                        Provenance = dr.IsDbNull(6) ? null : dr.GetString(6),
                        RappelId = dr.GetInt32(7)
                    };
                    // A struct copy, so later edits to _current leave _original as loaded.
                    row._original = row._current;
                    // Lets the caller read extra columns or adjust the row after the record is
                    // filled and before it is validated.
                    if (selector != null) selector(dr, row);
                    row.Validate();
                    // Cleared last, so a loaded row starts clean even if the selector assigned
                    // properties.
                    row.IsDirty = false;
                    list.Add(row);
                }
            }

            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                callback(list);
            });
        });
    }

    public static void LoadAsync(int bcId, string personne, Action<List<RappelPersonneRow>> callback)
    {
        var loader = new RowLoader<RappelPersonneRow>();

        // Returns the PARAM rows of one person, limited to rappels linked to the given bc through
        // rappel_bc. The bcId fills {0}.
        loader.Sql = " FROM " + TableName + string.Format(" WHERE rappel_id in ( select rappel_id from rappel_bc where bc_id = {0}) and key_value = 'PARAM' and personne_id = " + personne.ToSql(), bcId);
        LoadAsync(callback, loader);
    }

    public static void LoadAsync(Action<List<RappelPersonneRow>> callback)
    {
        var loader = new RowLoader<RappelPersonneRow>();

        // Among the PARAM rows, groups by rappel_id so the result holds one row per rappel.
        loader.Sql = " FROM " + TableName + " WHERE key_value = 'PARAM' GROUP BY rappel_id";          
        LoadAsync(callback, loader);
    }

    public static void LoadBcAsync(int bcId, Action<List<RappelPersonneRow>> callback)
    {
        var loader = new RowLoader<RappelPersonneRow>();

        // The join keeps only rows whose person belongs to bcId. The select list still reads only
        // the t columns.
        loader.Sql = " FROM " + TableName + " INNER JOIN personne p ON t.personne_id = p.id WHERE p.bc_id = " + bcId;
        LoadAsync(callback, loader);
    }
    

    #endregion
    #endregion
    #region Data

    /// <summary>
    /// Being a value type, plain assignment copies all eight fields, which the backup and original
    /// snapshots rely on.
    /// </summary>
    private struct RappelPersonneRecord
    {
        public string Contexte;

        public int? EmailId;

        public string KeyValue;

        public DateTime? LastSent;

        public int? MessageId;

        public string PersonneId;

        public string Provenance;

        public int RappelId;

    }

    #endregion
}
}
