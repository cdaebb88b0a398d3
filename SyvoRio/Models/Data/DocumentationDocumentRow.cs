/*
 * Maps one row of the documentation_document table, which links a documentation id to a document
 * id, to an editable object with change tracking and validation. A private record struct is kept
 * as _current for edits and as _original for the last loaded or saved values, and the key columns
 * in _original locate the row for UPDATE. The record also carries a description and a date that
 * only LoadASync fills, by joining the documents table and reading two extra columns through its
 * Load selector. SaveAsync never writes these two, and their setters do not mark the row dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Helpers;
using System;
using SyvoRio.Models;
namespace SyvoRio.Models.Data
{
    public class DocumentationDocumentRow : Row, IEditableObject
    {
        /// <summary>
        /// Only the two ids are columns of this table; Description and Date come from the joined
        /// documents table when LoadASync is used and stay null otherwise.
        /// </summary>
        private struct DocumentationDocumentRecord
        {
            public string DocumentationId;
            public string DocumentId;
            public string Description;
            public DateTime? Date;
        }

        /// <summary>
        /// Nombre de champs de la ligne
        /// </summary>
        public const int FieldCount = 2;

        /// <summary>
        /// Requête de sélection par défaut
        /// </summary>
        public const string SelectClause = "SELECT t.documentation_id,t.document_id";
        
        /// <summary>
        /// Boxed snapshot of the whole record, Date and Description included, so CancelEdit
        /// restores the joined values too; null means no edit is open.
        /// </summary>
        private object _backup;
        /// <summary>
        /// Dirty flag captured with the snapshot and restored by CancelEdit.
        /// </summary>
        private bool _backupIsDirty;
        
        private DocumentationDocumentRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private DocumentationDocumentRecord _original;

        /// <summary>
        /// Aliased name used in SELECT text, where the custom join in LoadASync refers to t.
        /// </summary>
        public static string TableName;

        /// <summary>
        /// Name without alias for INSERT, UPDATE and DELETE.
        /// </summary>
        public static string RealTableName;

        static DocumentationDocumentRow()
        {
            TableName = "documentation_document t";
            RealTableName = "documentation_document";
        }

        /// <summary>
        /// Constructeur de la ligne
        /// </summary>
        public DocumentationDocumentRow()
        {
            // par défaut, en création
            Validate();
        }
                
        /// <summary>
        /// Méthode qui met en buffer l'enregistrement courant
        /// </summary>
        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot.
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }
        
        /// <summary>
        /// Méthode qui annule les modifications de l'enregistrement courant
        /// </summary>
        public void CancelEdit()
        {
            if (_backup != null)
            {
                // Unboxing gives back a copy of the record as it was at BeginEdit.
                _current = ((DocumentationDocumentRecord)_backup);
                _backup = null;
                IsDirty = _backupIsDirty;
                // Errors are rebuilt for the restored ids, and the empty name in OnNotify stands
                // for every property.
                Validate();
                OnNotify("");
            }
        }
        
        /// <summary>
        /// Méthode qui supprime l'enregistrement courant
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            // A row with a save or delete in flight ignores the call, and callback is not invoked.
            if (IsProcessing)
                return;
            else
                IsProcessing = true;
            // The link is identified by both ids as currently held in _current.
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `documentation_id` = " + _current.DocumentationId.ToSql() + " AND `document_id` = " + _current.DocumentId.ToSql()
            };
            command.ExecuteNonQuery(result =>
            {
                // traite le résultat de la requête d'exécution
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Clearing IsDirty here means a later SaveAsync stops at the not-dirty check.
                RowState = RowState.Deleted;
                IsProcessing = false;
                IsDirty = false;
                // appel du callback
                if (callback != null)
                    callback();
            });
        }
        
        /// <summary>
        /// Méthode qui valide la modification de l'enregistrement courant
        /// </summary>
        public void EndEdit()
        {
            // Keeps the edited values and drops the snapshot; persisting is left to SaveAsync.
            _backup = null;
        }

        /// <summary>
        /// Called by BeginEdit after the snapshot; empty in this class.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Méthode qui charge les lignes de la table
        /// </summary>
        public static void LoadAsync(Action<List<DocumentationDocumentRow>> callback, RowLoader<DocumentationDocumentRow> rowLoader = null)
        {
            // Any Select passed in must keep documentation_id and document_id at positions 0 and
            // 1, which the loop reads by index.
            var selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // With Distinct set, every SELECT in the clause becomes SELECT DISTINCT.
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A non-empty Sql replaces " FROM " + TableName and may also add columns before its
            // FROM, as LoadASync does.
            var command = new WebCommand
            {
                CommandText = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql),
                IsSynchronizedWithDispatcher = false
            };
            command.ExecuteReader(result =>
            {
                // lit le résultat de la requête de chargement
                var r = result.ReadResult();
                try
                {
                    // The selector sees the reader positioned on the current record, so it can
                    // read columns past index 1.
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    var list = new List<DocumentationDocumentRow>();
                    while (r.Read())
                    {
                        // initialise la nouvelle ligne
                        var row = new DocumentationDocumentRow { RowState = RowState.Inserted, _current = new DocumentationDocumentRecord { DocumentationId = r.GetString(0), DocumentId = r.GetString(1) } };
                        if (selector != null)
                            selector(r, row);
                        // After the selector and validation run, the row is marked clean and
                        // _original is copied, so values the selector set count as loaded, not as
                        // edits.
                        row.Validate();
                        row.IsDirty = false;
                        row._original = row._current;
                        // ajoute la ligne à la liste
                        list.Add(row);
                    }
                    // si a lu les enregistrements
                    Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
                }
                finally
                {
                    // Disposal happens even when reading throws partway through.
                    if (r != null)
                        r.Dispose();
                }
            });
        }
        
        /// <summary>
        /// Méthode qui sauvegarde l'enregistrement courant
        /// </summary>
        public void SaveAsync(Action callback)
        {
            // A pending operation drops the call outright; an unmodified or deleted row completes
            // through callback without a request.
            if (IsProcessing)
                return;
            else if (!IsDirty)
            {
                // si l'enregistrement n'est pas modifié, on sort de la méthode
                if (callback != null)
                    callback();
                return;
            }
            else if (RowState == RowState.Deleted)
            {
                // si l'enregistrement est supprimé, on sort de la méthode
                if (callback != null)
                    callback();
                return;
            }

            IsProcessing = true;
            
            var command = new WebCommand();
            // Detached means never stored and takes an INSERT; otherwise the UPDATE finds the link
            // by the ids in _original, so changing either id relinks the existing row.
            if (RowState == RowState.Detached)
                command.CommandText = "INSERT INTO " + RealTableName + " (`documentation_id`,`document_id`) VALUES (" + _current.DocumentationId.ToSql() + "," + _current.DocumentId.ToSql() + ")";
            else
                command.CommandText = "UPDATE " + RealTableName + " SET `documentation_id`=" + _current.DocumentationId.ToSql() + ",`document_id`=" + _current.DocumentId.ToSql() + " WHERE `documentation_id` = " + _original.DocumentationId.ToSql() + " AND `document_id` = " + _original.DocumentId.ToSql();

            // Snapshot of what is being written, so edits made during the request do not end up in
            // _original.
            var saved = _current;
            command.ExecuteNonQuery(result =>
            {
                // traite le résultat de la requête d'exécution
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // A successful INSERT turns the row into Inserted, so further saves are UPDATEs.
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                // appel du callback
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Both ids are mandatory and at most 255 characters, since Math.Min(int.MaxValue, 255) is
        /// 255; the id setters repeat these checks, so the two must change together.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (string.IsNullOrWhiteSpace(DocumentationId))
                AddError("DocumentationId", ErrorResources.MandatoryField);
            if (DocumentationId != null && DocumentationId.Length > Math.Min(int.MaxValue, 255))
                AddError("DocumentationId", string.Format(ErrorResources.ContentToLong, 255));
            if (string.IsNullOrWhiteSpace(DocumentId))
                AddError("DocumentId", ErrorResources.MandatoryField);
            if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255))
                AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Propriété DocumentationId : Code unique de la documentation
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string DocumentationId
        {
            get { return _current.DocumentationId; }
            set
            {
                // Null and "" are treated as the same value, so swapping one for the other neither
                // dirties the row nor notifies.
                if ((_current.DocumentationId ?? "") == (value ?? ""))
                    return;
                
                // teste si c'est la valeur null qui est remplacé par une chaîne vide ou l'inverse 
                if ((_current.DocumentationId == "" ? null : _current.DocumentationId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.DocumentationId;
                // Only this field's errors are cleared and rechecked; a value of 300 characters,
                // for example, is stored but flagged ContentToLong.
                _current.DocumentationId = value;
                IsDirty = true;
                ClearErrors("DocumentationId");
                if (string.IsNullOrWhiteSpace(DocumentationId))
                    AddError("DocumentationId", ErrorResources.MandatoryField);
                if (DocumentationId != null && DocumentationId.Length > Math.Min(int.MaxValue, 255))
                    AddError("DocumentationId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("DocumentationId");
            }
        }

        /// <summary>
        /// Propriété DocumentId : Code unique du document
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string DocumentId
        {
            get { return _current.DocumentId; }
            set
            {
                // Same rule as DocumentationId: null and "" compare equal here.
                if ((_current.DocumentId ?? "") == (value ?? ""))
                    return;
                
                // teste si c'est la valeur null qui est remplacé par une chaîne vide ou l'inverse 
                if ((_current.DocumentId == "" ? null : _current.DocumentId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.DocumentId;
                // Changing DocumentId leaves _original as it was, so SaveAsync rewrites the row
                // stored under the old document id.
                _current.DocumentId = value;
                IsDirty = true;
                ClearErrors("DocumentId");
                if (string.IsNullOrWhiteSpace(DocumentId))
                    AddError("DocumentId", ErrorResources.MandatoryField);
                if (DocumentId != null && DocumentId.Length > Math.Min(int.MaxValue, 255))
                    AddError("DocumentId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("DocumentId");
            }
        }

        public static void LoadASync(string documentation, Action<List<DocumentationDocumentRow>> callback)
        {
            // Appends d.description and d.date to the default SelectClause, giving "SELECT
            // t.documentation_id,t.document_id, d.description, d.date from documentation_document
            // t inner join documents d on t.document_id = d.id where t.documentation_id = ...";
            // the inner join leaves out any link whose document has no match in documents.
            var r = new RowLoader<DocumentationDocumentRow>() { Sql = ", d.description, d.date from " + TableName + " inner join documents d on t.document_id = d.id  where t.documentation_id = " + documentation.ToSql(), Selector = Load };
            // Callback receives every linked row, or an empty list when there is none.
            LoadAsync(rows => callback(rows), r);
        }

        /// <summary>
        /// Runs as the loader's Selector after the ids at indexes 0 and 1 are set and reads the
        /// joined columns at 2 and 3; the values become part of _original when LoadAsync copies
        /// _current.
        /// </summary>
        private static void Load(WebReader w, DocumentationDocumentRow r)
        {
            r.Description = w.GetString(2, "");
            r.Date = w.GetDateTime(3, DateTime.Now);
        }

        /// <summary>
        /// Propriété Date : Date du document
        /// </summary>
        public DateTime? Date
        {
            get { return _current.Date; }
            set
            {
                // Nullable.Equals treats two nulls as equal and otherwise compares the values; the
                // setter neither marks the row dirty nor validates, so a Date change alone is
                // skipped by SaveAsync's not-dirty check.
                if (Nullable.Equals(_current.Date, value))
                    return;
                
                _current.Date = value;
                OnNotify("Date");
            }
        }

        /// <summary>
        /// Propriété Description : Libellé du document
        /// </summary>
        public string Description
        {
            get { return _current.Description; }
            set
            {
                // Ordinal comparison; as with Date, a change only raises a notification and is
                // never sent to the database.
                if (string.Equals(_current.Description, value))
                    return;
                
                _current.Description = value;
                OnNotify("Description");
            }
        }
    }
}
