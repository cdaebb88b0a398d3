/*
 * Loads the custom field definitions for the session's BC and returns them as CustomField objects
 * through the DataLoaded delegate, and sets up a RadGridView to edit them. LoadData sends the
 * query through MySQLDataAccess. helper_UploadComplete parses the XML reply and raises DataLoaded
 * with the parsed list, or with an empty list when parsing fails.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    public class CustomFieldLoader
    {
        private DataLoadedCustomFieldEvent fDataLoaded;

        public DataLoadedCustomFieldEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        private List<CustomField> fList;

        /// <summary>
        /// Every query is limited to the session's BC, and a non-empty filter is added as raw SQL
        /// in parentheses; with BC 3, "id = 'x'" gives "... where bc_id = 3 and ( id = 'x')".
        /// </summary>
        private string SQL(string filter)
        {
            string sql = "select * from custom_field where bc_id = " + Session.SessionManager.BC;

            if (filter != "") 
                sql = sql + " and ( " + filter + ")";

            return sql;
        }

        /// <summary>
        /// Setup errors are swallowed, and DataLoaded is then not raised.
        /// </summary>
        public void LoadData(string filter = "")
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, "custom_field", SQL(filter));
                helper.UploadComplete += helper_UploadComplete;
                helper.Execute();
            }
            catch
            {
            }
        }

        private void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument XDoc = XDocument.Parse(xml);
                var data = from qry in XDoc.Descendants("data")
                           select new CustomField()
                           {
                               id = ((string)qry.Element("id")).Trim(),
                               DisplayLabel = ((string)qry.Element("display_label")).Trim(),
                               FieldType = (CustomFieldType)(int)qry.Element("field_type"),
                               BC = (int)qry.Element("bc_id"),
                           };
                fList = data.ToList<CustomField>();

                // Loaded rows are marked unmodified, so they do not count as edits.
                foreach (CustomField r in fList)
                    r.Modified = false;
            }
            catch
            {
                fList = new List<CustomField>();
            }
            if (fDataLoaded != null)
                fDataLoaded(fList);
        }

        /// <summary>
        /// Replaces any existing columns with a type selector and a label column that fills the
        /// remaining width.
        /// </summary>
        public void SetGrid(RadGridView grid)
        {
            grid.Columns.Clear();
            GridViewComboBoxColumn cbcolumn;

            cbcolumn = new GridViewComboBoxColumn();
            cbcolumn.Header = ApplicationStrings.Type;
            cbcolumn.Width = GridViewLength.Auto;
            cbcolumn.DataMemberBinding = new Binding("FieldType");
            cbcolumn.ItemsSource = CustomFieldTypes;
            grid.Columns.Add(cbcolumn);

            GridViewDataColumn column;

            column = new GridViewDataColumn();
            column.Header = ApplicationStrings.DisplayLabel;
            column.Width = new GridViewLength(1, GridViewLengthUnitType.Star);
            column.DataMemberBinding = new System.Windows.Data.Binding("DisplayLabel");
            grid.Columns.Add(column);
        }

        /// <summary>
        /// Choice list for the type column, rebuilt on every read.
        /// </summary>
        private List<CustomFieldType> CustomFieldTypes
        {
            get
            {
                return new List<CustomFieldType>()
                {                    
                    CustomFieldType.cftDate,
                    CustomFieldType.cftDateTime,
                    CustomFieldType.cftDouble,
                    CustomFieldType.cftInteger,
                    CustomFieldType.cftVarchar
                };
            }
        }

    }
}
