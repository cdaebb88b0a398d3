using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Provides strongly-typed access to records of the 'message_utilisateur' table.
    /// </summary>
    public class MessageUtilisateurRow : Row, IEditableObject
    {
        /// <summary>
        /// Gets the number of columns in this table.
        /// </summary>
        public const Int32 FieldCount = 6;

        /// <summary>
        /// Gets a SQL-formatted COLUMN expression to load the necessary columns for this row.
        /// </summary>
        public const String SelectClause = "SELECT t.date,t.id,t.img_link,t.link,t.message,t.titre";

        Object _backup;
        bool _backupIsDirty;
        MessageUtilisateurRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        MessageUtilisateurRecord _original;
        
        /// <summary>
        /// Initializes the <see cref="MessageUtilisateurRow" /> type.
        /// </summary>
        static MessageUtilisateurRow()
        {
            TableName = "message_utilisateur t";
            RealTableName = "message_utilisateur";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageUtilisateurRow" /> class.
        /// </summary>
        public MessageUtilisateurRow()
        {
            Validate();
        }
        
        /// <summary>
        /// Begins an edit on a data object. 
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Discards changes since the last <see cref="M:MessageUtilisateurRow.BeginEdit" /> call. 
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            _current = (MessageUtilisateurRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify(String.Empty);
        }
        
        /// <summary>
        /// Deletes current <see cref="MessageUtilisateurRow" /> instance.
        /// </summary>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        public void DeleteAsync(Action callback)
        {
            if (IsProcessing)
                return;

            IsProcessing = true;

            var cmd = new Helpers.WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `id` = " + _current.Id.ToSql()
            };

            cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }

                    RowState = RowState.Deleted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                });
        }

        /// <summary>
        /// Ends an edit on a data object. 
        /// </summary>
        public void EndEdit()
        {
            _backup = null;
        }

        /// <summary>
        /// Called by <see cref="BeginEdit()" /> to notify
        /// this <see cref="MessageUtilisateurRow" /> that a new edit sequence has started.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Loads a collection of <see cref="MessageUtilisateurRow" />.
        /// </summary>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        /// <param name="rowLoader">An object that specifies how the rows will be loaded from the database.</param>
        public static void LoadAsync(Action<List<MessageUtilisateurRow>> callback, RowLoader<MessageUtilisateurRow> rowLoader = null)
        {
            var select = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            select = select.Replace("SELECT", rowLoader == null || !rowLoader.Distinct ? "SELECT" : "SELECT DISTINCT");
            var sql = select + (rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);

            var cmd = new Helpers.WebCommand { CommandText = sql, IsSynchronizedWithDispatcher = false };

            cmd.ExecuteReader(result =>
                {
                    var list = new List<MessageUtilisateurRow>();

                    using (var reader = result.ReadResult())
                    {
                        var selector = rowLoader == null ? null : rowLoader.Selector;

                        while (reader.Read())
                        {
                            var t = new MessageUtilisateurRow();
                            t.RowState = RowState.Inserted;
                            t._current = new MessageUtilisateurRecord
                            {
                                Date = reader.IsDbNull(0) ? new DateTime?() : reader.GetDateTime(0),
                                Id = reader.GetInt32(1),
                                ImgLink = reader.IsDbNull(2) ? null : reader.GetString(2),
                                Link = reader.IsDbNull(3) ? null : reader.GetString(3),
                                Message = reader.IsDbNull(4) ? null : reader.GetString(4),
                                Titre = reader.IsDbNull(5) ? null : reader.GetString(5),
                            };

                            if (selector != null)
                                selector(reader, t);

                            t.Validate();
                            t.IsDirty = false;
                            t._original = t._current;
                            list.Add(t);
                        }
                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                });
        }

        /// <summary>
        /// Loads a collection of <see cref="MessageUtilisateurRow" />.
        /// </summary>
        /// <param name="all">True to load every message; false to load only the messages of the last two weeks not yet linked to the current user.</param>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        public static void LoadAsync(Boolean all, Action<List<MessageUtilisateurRow>> callback)
        {
            var rowLoader = new RowLoader<MessageUtilisateurRow>
            {
                Sql = " FROM " + TableName + (
                        all ? "" : 
                        String.Format(" WHERE date >= date_add(current_date, interval -2 week) and not exists ( select 1 from message_utilisateur_personne p where p.message_utilisateur_id = t.id and p.personne_id = {0})", Session.SessionManager.Id.ToSql()))
            };

            LoadAsync(callback, rowLoader);
        }
        
        /// <summary>
        /// Saves changes made to a <see cref="MessageUtilisateurRow" />.
        /// </summary>
        /// <param name="callback">The delegate to invoke when the command has completed execution.</param>
        public void SaveAsync(Action callback)
        {
            if (IsProcessing)
                return;

            if (!IsDirty)
            {
                if (callback != null)
                    callback();

                return;
            }

            if (RowState == RowState.Deleted)
            {
                if (callback != null)
                    callback();

                return;
            }

            IsProcessing = true;

            var cmd = new Helpers.WebCommand();

            if (RowState == RowState.Detached)
            {
                cmd.CommandText = "INSERT INTO " + RealTableName + " (`date`,`id`,`img_link`,`link`,`message`,`titre`) VALUES (" + _current.Date.ToSql() + "," + _current.Id.ToSql() + "," + _current.ImgLink.ToSql() + "," + _current.Link.ToSql() + "," + _current.Message.ToSql() + "," + _current.Titre.ToSql() + ");SELECT LAST_INSERT_ID();";

                cmd.ExecuteScalar(result =>
                {
                    try { Id = Convert.ToInt32(result.ReadResult()); } catch { IsProcessing = false; throw; }
                    _original = _current;

                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                });
            }
            else
            {
                cmd.CommandText = "UPDATE " + RealTableName + " SET `date`=" + _current.Date.ToSql() + ",`id`=" + _current.Id.ToSql() + ",`img_link`=" + _current.ImgLink.ToSql() + ",`link`=" + _current.Link.ToSql() + ",`message`=" + _current.Message.ToSql() + ",`titre`=" + _current.Titre.ToSql() + " WHERE `id` = " + _original.Id.ToSql();

                var saved = _current;
                cmd.ExecuteNonQuery(result =>
                {
                    try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                    _original = saved;

                    RowState = RowState.Inserted;
                    IsProcessing = false;
                    IsDirty = false;

                    if (callback != null)
                        callback();
                });
            }
        }

        /// <summary>
        /// Validates current object data and calls the appropriate methods on the <see cref="Models.Data.Row.IsValid">IsValid</see> and <see cref="Models.Data.Row.Errors">Errors</see> properties.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (ImgLink != null && ImgLink.Length > Math.Min(Int32.MaxValue, 2000))
                AddError("ImgLink", String.Format(ErrorResources.ContentToLong, 2000));

            if (Link != null && Link.Length > Math.Min(Int32.MaxValue, 2000))
                AddError("Link", String.Format(ErrorResources.ContentToLong, 2000));

            if (Message != null && Message.Length > Math.Min(Int32.MaxValue, 65535))
                AddError("Message", String.Format(ErrorResources.ContentToLong, 65535));

            if (Titre != null && Titre.Length > Math.Min(Int32.MaxValue, 1000))
                AddError("Titre", String.Format(ErrorResources.ContentToLong, 1000));
        }

        /// <summary>
        /// Gets or sets the value of the 'date' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime? Date
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Date;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if (_current.Date == value)
                    return;

                var oldValue = _current.Date;
                _current.Date = value;
                IsDirty = true;
                
                ClearErrors("Date");

                
                

                OnNotify("Date");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'id' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Int32 Id
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Id;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if (_current.Id == value)
                    return;

                var oldValue = _current.Id;
                _current.Id = value;
                IsDirty = true;
                
                ClearErrors("Id");

                
                

                OnNotify("Id");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'img_link' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String ImgLink
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.ImgLink;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if ((_current.ImgLink ?? "") == (value ?? ""))
                    return;

                if ((_current.ImgLink == "" ? null : _current.ImgLink) == (value == "" ? null : value))
                    return;

                var oldValue = _current.ImgLink;
                _current.ImgLink = value;
                IsDirty = true;
                
                ClearErrors("ImgLink");

                
                if (ImgLink != null && ImgLink.Length > Math.Min(Int32.MaxValue, 2000))
                    AddError("ImgLink", String.Format(ErrorResources.ContentToLong, 2000));

                OnNotify("ImgLink");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'link' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String Link
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Link;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if ((_current.Link ?? "") == (value ?? ""))
                    return;

                if ((_current.Link == "" ? null : _current.Link) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Link;
                _current.Link = value;
                IsDirty = true;
                
                ClearErrors("Link");

                
                if (Link != null && Link.Length > Math.Min(Int32.MaxValue, 2000))
                    AddError("Link", String.Format(ErrorResources.ContentToLong, 2000));

                OnNotify("Link");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'message' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String Message
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Message;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if ((_current.Message ?? "") == (value ?? ""))
                    return;

                if ((_current.Message == "" ? null : _current.Message) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Message;
                _current.Message = value;
                IsDirty = true;
                
                ClearErrors("Message");

                
                if (Message != null && Message.Length > Math.Min(Int32.MaxValue, 65535))
                    AddError("Message", String.Format(ErrorResources.ContentToLong, 65535));

                OnNotify("Message");
            }
        }

        /// <summary>
        /// Gets or sets the value of the 'titre' column.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public String Titre
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return _current.Titre;
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            set
            {
                if ((_current.Titre ?? "") == (value ?? ""))
                    return;

                if ((_current.Titre == "" ? null : _current.Titre) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Titre;
                _current.Titre = value;
                IsDirty = true;
                
                ClearErrors("Titre");

                
                if (Titre != null && Titre.Length > Math.Min(Int32.MaxValue, 1000))
                    AddError("Titre", String.Format(ErrorResources.ContentToLong, 1000));

                OnNotify("Titre");
            }
        }

        #region Entity

        #region MessageUtilisateurRecord

        struct MessageUtilisateurRecord
        {
            public DateTime? Date;
            public Int32 Id;
            public String ImgLink;
            public String Link;
            public String Message;
            public String Titre;
        }

        #endregion
        
        /// <summary>
        /// The table name with its alias, used in SELECT queries.
        /// </summary>
        public static string TableName;

        /// <summary>
        /// The table name used in INSERT, UPDATE and DELETE queries.
        /// </summary>
        public static string RealTableName;

        #endregion
    }
}
