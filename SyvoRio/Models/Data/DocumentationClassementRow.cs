/*
 * Maps one row of the documentation_classement table, keyed by a documentation id and a person id,
 * to an editable object with change tracking and validation. The field values live in a private
 * record struct that is held twice: _current takes edits, and _original keeps the values last
 * loaded or saved, whose key columns SaveAsync uses to find the row to update. BeginEdit,
 * CancelEdit and EndEdit keep a boxed copy of _current so that an edit can be rolled back.
 * LoadAsync, SaveAsync and DeleteAsync build SQL text and run it through WebCommand. IsProcessing
 * refuses a second save or delete while one is pending, and RowState chooses between INSERT and
 * UPDATE.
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
    public class DocumentationClassementRow : Row, IEditableObject
    {
        /// <summary>
        /// Value type holding every column; because it is a struct, assigning it to _backup,
        /// _original or a local variable takes a copy, so later edits to _current leave those
        /// snapshots untouched.
        /// </summary>
        private struct DocumentationClassementRecord
        {
            /// <summary>
            /// Nullable because the column can be NULL; LoadAsync checks IsDbNull on column 0
            /// before reading it.
            /// </summary>
            public int? Classement;
            public string DocumentationId;
            public string PersonneId;
        }

        /// <summary>
        /// Nombre de champs de la ligne
        /// </summary>
        public const int FieldCount = 3;

        /// <summary>
        /// Requête de sélection par défaut
        /// </summary>
        public const string SelectClause = "SELECT t.classement,t.documentation_id,t.personne_id";
        
        /// <summary>
        /// Boxed copy of _current taken by BeginEdit; null means no edit is open, which is how
        /// BeginEdit ignores a nested call and CancelEdit knows there is nothing to restore.
        /// </summary>
        private object _backup;
        /// <summary>
        /// IsDirty as it stood at BeginEdit, so CancelEdit restores the dirty flag as well as the
        /// values: a clean row that is edited and then cancelled is clean again.
        /// </summary>
        private bool _backupIsDirty;
        
        private DocumentationClassementRecord _current;
        /// <summary> Holds the values of the row as last read from or written to the database. </summary>
        private DocumentationClassementRecord _original;

        /// <summary>
        /// Table name with the alias t that SelectClause and custom loader SQL refer to; it appears
        /// only in SELECT statements.
        /// </summary>
        public static string TableName;

        /// <summary>
        /// Bare table name for INSERT, UPDATE and DELETE, which are written without the alias.
        /// </summary>
        public static string RealTableName;

        static DocumentationClassementRow()
        {
            TableName = "documentation_classement t";
            RealTableName = "documentation_classement";
        }

        /// <summary>
        /// Constructeur de la ligne
        /// </summary>
        public DocumentationClassementRow()
        {
            // par défaut, en création
            Validate();
        }
                
        /// <summary>
        /// Méthode qui met en buffer l'enregistrement courant
        /// </summary>
        public void BeginEdit()
        {
            // When a snapshot already exists the call returns, so a second BeginEdit does not
            // overwrite the values to roll back to.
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
                _current = ((DocumentationClassementRecord)_backup);
                _backup = null;
                IsDirty = _backupIsDirty;
                // Validation runs again because the restored values may differ from those whose
                // errors the setters last recorded; OnNotify gets an empty name rather than one
                // field, since any field may have changed.
                Validate();
                OnNotify("");
            }
        }
        
        /// <summary>
        /// Méthode qui supprime l'enregistrement courant
        /// </summary>
        public void DeleteAsync(Action callback)
        {
            // While a save or delete is pending the call returns at once and callback is never
            // run.
            if (IsProcessing)
                return;
            else
                IsProcessing = true;
            // The WHERE clause uses the key values in _current, not _original, so it targets the
            // row with the ids as currently edited.
            var command = new WebCommand
            {
                CommandText = "DELETE FROM " + RealTableName + " WHERE `documentation_id` = " + _current.DocumentationId.ToSql() + " AND `personne_id` = " + _current.PersonneId.ToSql()
            };
            command.ExecuteNonQuery(result =>
            {
                // traite le résultat de la requête d'exécution
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                // Marking the row Deleted and clean makes a later SaveAsync stop at its not-dirty
                // check without sending anything.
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
            // Commits only by dropping the snapshot; nothing reaches the database until SaveAsync.
            _backup = null;
        }

        /// <summary>
        /// Hook that BeginEdit calls after taking its snapshot; this class adds nothing to it.
        /// </summary>
        protected override void OnBeginEdit()
        {
        }

        /// <summary>
        /// Raises RowChanged with this row, and only when a handler is attached.
        /// </summary>
        private void OnRowChanged()
        {
            if (RowChanged != null)
                RowChanged(this);
        }

        /// <summary>
        /// Méthode qui charge les lignes de la table
        /// </summary>
        public static void LoadAsync(Action<List<DocumentationClassementRow>> callback, RowLoader<DocumentationClassementRow> rowLoader = null)
        {
            // A null loader or an empty Select keeps the default three-column SelectClause; any
            // other Select must still yield classement, documentation_id and personne_id at
            // indexes 0 to 2, because the reader loop reads them by position.
            var selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            // Replace acts on every occurrence of SELECT; with Distinct set, "SELECT
            // t.classement,..." becomes "SELECT DISTINCT t.classement,...".
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            // A non-empty loader Sql replaces the whole " FROM " + TableName tail, so it must
            // carry its own FROM clause, as LoadASync does.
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
                    // A Selector, when given, runs after the three standard columns are set and
                    // before validation, so a caller can read extra columns into the row.
                    var selector = rowLoader == null ? null : rowLoader.Selector;
                    var list = new List<DocumentationClassementRow>();
                    while (r.Read())
                    {
                        // initialise la nouvelle ligne
                        var row = new DocumentationClassementRow { RowState = RowState.Inserted, _current = new DocumentationClassementRecord { Classement = r.IsDbNull(0) ? (int?)null : r.GetInt32(0), DocumentationId = r.GetString(1), PersonneId = r.GetString(2) } };
                        if (selector != null)
                            selector(r, row);
                        // Validation runs once all the values are in place; IsDirty is then
                        // cleared and _original copied, so the loaded values count as unchanged
                        // and give the key for a later UPDATE.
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
                    // The reader is disposed whether the loop completes or a read throws.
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
            // The checks run in this order: a pending operation drops the call without invoking
            // callback, while an unmodified or deleted row invokes callback without sending SQL.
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
            // A Detached row has never been stored and gets an INSERT. Any other state updates the
            // row found by the key columns in _original, so editing DocumentationId or PersonneId
            // rewrites the existing row instead of adding a new one.
            if (RowState == RowState.Detached)
                command.CommandText = "INSERT INTO " + RealTableName + " (`classement`,`documentation_id`,`personne_id`) VALUES (" + _current.Classement.ToSql() + "," + _current.DocumentationId.ToSql() + "," + _current.PersonneId.ToSql() + ")";
            else
                command.CommandText = "UPDATE " + RealTableName + " SET `classement`=" + _current.Classement.ToSql() + ",`documentation_id`=" + _current.DocumentationId.ToSql() + ",`personne_id`=" + _current.PersonneId.ToSql() + " WHERE `documentation_id` = " + _original.DocumentationId.ToSql() + " AND `personne_id` = " + _original.PersonneId.ToSql();

            // Copies the values being sent; if the row is edited while the request runs, _original
            // becomes what was actually written, not the newer values.
            var saved = _current;
            command.ExecuteNonQuery(result =>
            {
                // traite le résultat de la requête d'exécution
                try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                _original = saved;
                // After the first successful INSERT the row becomes Inserted, so the next save is
                // an UPDATE keyed on the values just saved.
                RowState = RowState.Inserted;
                IsProcessing = false;
                IsDirty = false;
                // appel du callback
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Applies the same rules as the DocumentationId and PersonneId setters, so a limit changed
        /// in one place must be changed in the other; Classement has no rule.
        /// Math.Min(int.MaxValue, 255) is 255, so a 256-character id gets ContentToLong.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (string.IsNullOrWhiteSpace(DocumentationId))
                AddError("DocumentationId", ErrorResources.MandatoryField);
            if (DocumentationId != null && DocumentationId.Length > Math.Min(int.MaxValue, 255))
                AddError("DocumentationId", string.Format(ErrorResources.ContentToLong, 255));
            if (string.IsNullOrWhiteSpace(PersonneId))
                AddError("PersonneId", ErrorResources.MandatoryField);
            if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
        }

        /// <summary>
        /// Propriété Classement : classement de la documentation
        /// </summary>
        [Display(AutoGenerateField = false)]
        public int? Classement
        {
            get { return _current.Classement; }
            set
            {
                // Equal values, null to null included, return early and leave IsDirty and
                // notifications untouched; unlike the id setters, this setter adds no errors after
                // clearing them.
                if (_current.Classement == value)
                    return;
                
                var oldValue = _current.Classement;
                _current.Classement = value;
                IsDirty = true;
                ClearErrors("Classement");
                OnNotify("Classement");
            }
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
                // Null and empty count as equal: assigning "" while the value is null returns
                // here, and IsDirty stays false.
                if ((_current.DocumentationId ?? "") == (value ?? ""))
                    return;
                
                // teste si c'est la valeur null qui est remplacé par une chaîne vide ou l'inverse 
                if ((_current.DocumentationId == "" ? null : _current.DocumentationId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.DocumentationId;
                // The mandatory and length checks run again for this field alone after its errors
                // are cleared; a whitespace-only value such as "  " is stored but flagged
                // MandatoryField.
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
        /// Propriété PersonneId : Code unique de la personne
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string PersonneId
        {
            get { return _current.PersonneId; }
            set
            {
                // Same null-or-empty rule as DocumentationId; changing PersonneId on a saved row
                // leaves _original as it was, so SaveAsync still finds the row under its old key.
                if ((_current.PersonneId ?? "") == (value ?? ""))
                    return;
                
                // teste si c'est la valeur null qui est remplacé par une chaîne vide ou l'inverse 
                if ((_current.PersonneId == "" ? null : _current.PersonneId) == (value == "" ? null : value))
                    return;

                var oldValue = _current.PersonneId;
                _current.PersonneId = value;
                IsDirty = true;
                ClearErrors("PersonneId");
                if (string.IsNullOrWhiteSpace(PersonneId))
                    AddError("PersonneId", ErrorResources.MandatoryField);
                if (PersonneId != null && PersonneId.Length > Math.Min(int.MaxValue, 255))
                    AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("PersonneId");
            }
        }

        /// <summary>
        /// Loads the single row for one documentation and person pair through LoadAsync, using a
        /// custom FROM and WHERE; callback gets null when no row matches, and gets obj unchanged so
        /// the caller can carry context through.
        /// </summary>
        public static void LoadASync(string documentation, string personne, object obj, Action<DocumentationClassementRow, object> callback)
        {
            LoadAsync(list => callback(list.FirstOrDefault(), obj), new RowLoader<DocumentationClassementRow>() { Sql = " from " + TableName + " where t.documentation_id = " + documentation.ToSql() + " and t.personne_id = " + personne.ToSql() });
        }

        private static void Load(WebReader w, DocumentationClassementRow r)
        {
        }
    }
}
