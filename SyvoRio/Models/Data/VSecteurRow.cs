/*
 * Wraps one sector value as an editable, validated row using a one-field private struct in
 * _current, snapshot-based cancel and a positional reader that posts the list to the UI
 * dispatcher. Secteur is required, so validation flags null, empty or whitespace-only values as
 * well as values longer than 255 characters. The bc_id overload supplies a custom query that
 * returns distinct, non-empty sectors for that bc_id in sorted order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SyvoRio.Helpers;
using SyvoRio.Models;
using System.Windows;


namespace SyvoRio.Models.Data
{
    public class VSecteurRow : Row, System.ComponentModel.IEditableObject
    {
        public const int FieldCount = 1;
        public const string SelectClause = "SELECT t.secteur";
        public static string TableName;

        public static string RealTableName;
        private VSecteurRecord _current;
        private object _backup;
        private bool _backupIsDirty;

        static VSecteurRow()
        {
            TableName = "v_secteur t";
            RealTableName = "v_secteur";
        }

        /// <summary>
        /// A new row starts with a MandatoryField error, because Secteur is null when Validate
        /// runs.
        /// </summary>
        public VSecteurRow()
        {
            Validate();
        }

        private struct VSecteurRecord
        {
            public String Secteur;
        }

        /// <summary>
        /// Only the first call takes a snapshot; later calls are ignored until EndEdit or
        /// CancelEdit clears it.
        /// </summary>
        public void BeginEdit()
        {
            if (_backup != null) return;
            _backup = _current;
            _backupIsDirty = IsDirty;
            OnBeginEdit();
        }

        /// <summary>
        /// Restores the snapshot and dirty flag, then re-validates so the mandatory and length
        /// errors match the restored value.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup == null)
                return;

            _current = (VSecteurRecord)_backup;
            _backup = null;
            IsDirty = _backupIsDirty;
            Validate();
            OnNotify("");
        }

        public void DeleteAsync(System.Action callback)
        {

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
            if (RowChanged != null)
                RowChanged(this);
        }
        public static void LoadAsync(Action<List<VSecteurRow>> callback, RowLoader<VSecteurRow> rowLoader = null)
        {
            string selectClause = rowLoader == null || rowLoader.Select == "" ? SelectClause : rowLoader.Select;
            selectClause = selectClause.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
            var commandText = selectClause + (rowLoader == null || string.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName : rowLoader.Sql);
            var cmd = new WebCommand() { CommandText = commandText, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                var list = new List<VSecteurRow>();
                using (var reader = result.ReadResult())
                {
                    var selector = rowLoader == null ? null: rowLoader.Selector;
                    while (reader.Read())
                    {
                        var row = new VSecteurRow();
                        row.RowState = SyvoRio.Models.Data.RowState.Inserted;

                        // Ordinal 0 is read without a null check; the custom query excludes null
                        // and empty sectors, so that column always holds a value there.
                        row._current = new VSecteurRecord()
                        {
                            Secteur = (String)(reader.GetString(0))
                        };
                        if (selector != null)
                            selector(reader, row);
                        // Runs after the selector and before IsDirty is cleared, so loaded rows
                        // arrive clean and with current errors.
                        row.Validate();
                        row.IsDirty = false;
                        list.Add(row);
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public void SaveAsync(System.Action callback)
        {

        }

        /// <summary>
        /// Controle la validité de l'objet
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            // Both checks can fire together: 300 spaces is whitespace-only and over 255
            // characters, so it gets both MandatoryField and ContentToLong.
            if (string.IsNullOrWhiteSpace(Secteur))
                AddError("Secteur", ErrorResources.MandatoryField);

            if (Secteur != null && Secteur.Length > Math.Min(Int32.MaxValue, 255))
                AddError("Secteur", string.Format(ErrorResources.ContentToLong, 255));
        }

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public string Secteur
        {
            get
            {
                return _current.Secteur;
            }
            set
            {
                // Null and "" compare equal, so switching between them returns early without
                // dirtying the row or re-validating.
                if ((_current.Secteur ?? "") == (value ?? ""))
                    return;

                if ((_current.Secteur == "" ? null : _current.Secteur) == (value == "" ? null : value))
                    return;

                var oldValue = _current.Secteur;
                _current.Secteur = value;
                IsDirty = true;
                // Errors are cleared and both rules reapplied, matching Validate for this field.
                ClearErrors("Secteur");


                if (string.IsNullOrWhiteSpace(Secteur))
                    AddError("Secteur", ErrorResources.MandatoryField);

                if (Secteur != null && Secteur.Length > Math.Min(Int32.MaxValue, 255))
                    AddError("Secteur", string.Format(ErrorResources.ContentToLong, 255));
                OnNotify("Secteur");
            }
        }
        /// <summary>
        /// DISTINCT is written into Select itself, so the loader's Distinct flag stays off. "order
        /// by 1" sorts by the single selected column, and both statut filters use the same fixed
        /// code.
        /// </summary>
        public static void LoadAsync(int bc_id, System.Action<List<VSecteurRow>> callback)
        {
            var loader = new RowLoader<VSecteurRow>()
            {
                Select = @"SELECT distinct p.secteur ",
                Sql = @" FROM milieu_familial t inner join personne p on p.mf_id = t.id WHERE p.secteur is not null and p.secteur <> '' and t.statut = 208 and p.statut = 208  " + 
                 @"   and t.bc_id = " + bc_id.ToSql() + @" order by 1"

            };
            LoadAsync(callback, loader);
        }
    }


}
