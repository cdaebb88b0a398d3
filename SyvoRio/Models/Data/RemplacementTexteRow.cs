/*
 * Maps rows of the remplacement_texte table, keyed by remplacement_id, to editable, validated
 * objects loaded and saved through WebCommand SQL text. Field values sit in a private struct in
 * _current; instead of a full original copy only the key last read or written is kept in
 * _originalId, and UPDATE uses it to find the stored row. LoadAsync reads rows into a list passed
 * back on the UI dispatcher, and the overload taking an id returns just the first match. Setting
 * Texte also raises the TexteChanged callback before the usual notification.
 */
namespace SyvoRio.Models.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
    using SyvoRio.Helpers;
    using Telerik.Windows.Data;

    public class RemplacementTexteRow : Row, IEditableObject
    {
        #region Static

        /// <summary>
        /// Reader ordinals in LoadAsync follow this order: 0 remplacement_id, 1 texte.
        /// </summary>
        public const string SelectClause = "SELECT t.remplacement_id,t.texte";
        public const int FieldCount = 2;

        public static string TableName = "remplacement_texte t";
        public static string RealTableName = "remplacement_texte";
        #endregion

        #region Instance

        private RemplacementTexteRecord _current;
        /// <summary>
        /// Key as last loaded or saved; changing RemplacementId and saving moves the stored row to
        /// the new key.
        /// </summary>
        private Int32 _originalId;

        #region IEditableObject

        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; non-null while an edit is open.
        /// </summary>
        private object _backup;
        private bool _backupIsDirty;

        public void BeginEdit()
        {
            // Nested BeginEdit calls keep the first snapshot.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            base.OnBeginEdit();
        }

        public void CancelEdit()
        {
            if (_backup == null) return;

            _current = (RemplacementTexteRecord)_backup;
            _backup = null;
            // Restores the dirty flag, then Validate and OnNotify refresh errors and bindings for
            // the restored text.
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void EndEdit()
        {
            _backup = null;
        }

        #endregion
        public RemplacementTexteRow()
        {
            Validate();
        }

        public void DeleteAsync(Action callback)
        {
            // A call made while another command is pending returns without running the callback.
            if (IsProcessing) return;
            IsProcessing = true;

            WebCommand cmd = new WebCommand();
            // Matches on the current RemplacementId, not on _originalId.
            cmd.CommandText = "DELETE FROM " + RealTableName + " WHERE `remplacement_id` = " + _current.RemplacementId.ToSql();
            cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    RowState = RowState.Deleted;

                    IsProcessing = false;
                    IsDirty = false;
                    if (callback != null) callback();
                });
        }

        protected override void OnBeginEdit()
        {

        }

        private void OnRowChanged()
        {
            if (RowChanged != null) RowChanged.Invoke(this);
        }

        public static void LoadAsync(Action<List<RemplacementTexteRow>> callback, RowLoader<RemplacementTexteRow> rowLoader = null)
        {
            string select = (rowLoader != null &&
            rowLoader.Select != "") ? rowLoader.Select : SelectClause;
            select = select.Replace("SELECT", (rowLoader != null &&
            rowLoader.Distinct) ? "SELECT DISTINCT" : "SELECT");
            var sql = select + ((rowLoader != null &&
            !String.IsNullOrEmpty(rowLoader.Sql)) ? rowLoader.Sql : " FROM " + TableName);

            var cmd = new WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                var reader = result.ReadResult();
                var list = new List<RemplacementTexteRow>();
                try
                {
                    var selector = (rowLoader == null) ? null : rowLoader.Selector;
                    while (reader.Read())
                    {
                        // Loaded rows start as Inserted so SaveAsync updates them; only texte is
                        // checked for NULL.
                        var row = new RemplacementTexteRow
                        {
                            RowState = RowState.Inserted,
                            _current = new RemplacementTexteRecord
                            {
                                RemplacementId = reader.GetInt32(0),
                                Texte = reader.IsDbNull(1) ? null : reader.GetString(1)
                            }
                        };

                        if (selector != null) selector.Invoke(reader, row);

                        // Validate runs before the dirty flag is cleared, which undoes any
                        // dirtiness from a selector.
                        row.Validate();
                        row.IsDirty = false;
                        row._originalId = row._current.RemplacementId;
                        list.Add(row);
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Dispose();
                }

                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(Action callback)
        {
            if (IsProcessing) return;

            // Clean rows and deleted rows both end at once with the callback.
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
            if (RowState == RowState.Detached)
            {
                // The caller supplies the key, so no generated id is read back.
                cmd.CommandText = "INSERT INTO "
                        + RealTableName
                        + " (`remplacement_id`,`texte`) VALUES ("
                        + _current.RemplacementId.ToSql() + ","
                        + _current.Texte.ToSql() + ")";
            }
            else
            {
                cmd.CommandText = "UPDATE "
                        + RealTableName
                        + " SET `remplacement_id`=" + _current.RemplacementId.ToSql() + ",`texte`="
                        + _current.Texte.ToSql() + " WHERE `remplacement_id` = " + _originalId.ToSql();
            }
            // One completion serves both INSERT and UPDATE: the row becomes Inserted and
            // _originalId takes the key from _current as it is when the result arrives.
            cmd.ExecuteNonQuery(result =>
            {
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                RowState = RowState.Inserted;
                _originalId = _current.RemplacementId;

                IsProcessing = false;
                IsDirty = false;
                if (callback != null) callback();
            });
        }

        public override void Validate()
        {
            base.Validate();
            // Math.Min of an Int32 and a UInt32 compares them as long, so the limit is
            // Int32.MaxValue.
            if (Texte != null && Texte.Length > Math.Min(Int32.MaxValue, UInt32.MaxValue)) AddError("Texte", String.Format(ErrorResources.ContentToLong, (UInt32)UInt32.MaxValue));
        }

        [Display(AutoGenerateField = false)]
        public Int32 RemplacementId
        {
            get
            {
                return _current.RemplacementId;
            }
            set
            {
                if (_current.RemplacementId == value) return;
                var oldValue = _current.RemplacementId;

                _current.RemplacementId = value;

                IsDirty = true;

                ClearErrors("RemplacementId");
                OnNotify("RemplacementId");
            }
        }

        [Display(AutoGenerateField = false)]
        public String Texte
        {
            get
            {
                return _current.Texte;
            }
            set
            {
                // null and "" count as equal, so swapping one for the other leaves the row clean.
                if ((_current.Texte ?? "") == (value ?? "")) return;
                if ((_current.Texte ?? "") == (value ?? "")) return;
                var oldValue = _current.Texte;

                _current.Texte = value;

                IsDirty = true;
                // Runs after the new value is stored, so a handler reading Texte sees the new
                // text, but before errors are refreshed.
                OnTexteChanged(oldValue, value);

                ClearErrors("Texte");
                if (Texte != null && Texte.Length > Math.Min(Int32.MaxValue, UInt32.MaxValue)) AddError("Texte", String.Format(ErrorResources.ContentToLong, (UInt32)UInt32.MaxValue));
                OnNotify("Texte");
            }
        }

        private struct RemplacementTexteRecord
        {
            public Int32 RemplacementId;
            public String Texte;
        }

        #region Operations

        public static void LoadAsync(Int32 id, Action<RemplacementTexteRow> callback)
        {
            // Uses the default SELECT with this FROM and WHERE.
            var rowLoader = new RowLoader<RemplacementTexteRow>
            {
                Sql = " FROM " + TableName
                        + " WHERE remplacement_id = " + id.ToSql()
            };

            // Passes the first matching row, or null when none is found.
            LoadAsync(list => callback(list.FirstOrDefault()), rowLoader);
        }

        #endregion
        #endregion// Instance

        private Action<RemplacementTexteRow> _TexteChanged;
        /// <summary>
        /// Holds a single delegate; assigning replaces any handler already set.
        /// </summary>
        public Action<RemplacementTexteRow> TexteChanged { get { return _TexteChanged; } set { _TexteChanged = value; } }

        private void OnTexteChanged(String oldValue, String newValue)
        {
            if (TexteChanged.IsNotNull()) TexteChanged(this);
        }
    }
}
