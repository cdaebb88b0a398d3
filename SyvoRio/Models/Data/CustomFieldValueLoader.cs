/*
 * Loads the custom field values for a record together with each field's definition and placement,
 * giving one CustomFieldValue per placed field whether or not a value has been stored yet. The SQL
 * joins custom_field_value to custom_field_detail and custom_field, and the parsed XML reply is
 * passed to DataLoaded.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Linq;
using Telerik.Windows.Controls;

namespace SyvoRio.Models.Data
{
    public class CustomFieldValueLoader
    {
        private DataLoadedCustomFieldValueEvent fDataLoaded;

        public DataLoadedCustomFieldValueEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        private List<CustomFieldValue> fList;

        private static string Escape(string value)
        {
            if (value == null) return "";
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// The right outer joins keep details that have no stored value, which yields rows with
        /// empty value columns, and "cfd.id is not null" drops fields that have no detail. A given
        /// key_value is selected as a constant, so those rows still carry the key: with "42", every
        /// row reads '42' key_value. An empty filter becomes 1=0 and returns no rows; a given
        /// filter is inserted as raw SQL.
        /// </summary>
        private string SQL(string filter, string key_value)
        {
            string sql = "select cfv.id, cfd.id custom_field_detail_id, ";
            
            if (key_value == "")
                sql += " cfv.key_value,";
            else
                sql += "'" + Escape(key_value) + "' key_value,";
            
            sql += " cfv.field_value, cfd.location, cfd.sub_location, cfd.sub_location_label, cf.field_type, cf.display_label ";
            sql += " from custom_field_value cfv";
            sql += " right outer join custom_field_detail cfd on cfv.custom_field_detail_id = cfd.id ";
            sql += " right outer join custom_field cf on  cf.id = cfd.custom_field_id";
            sql += " where cfd.id is not null ";
            if (filter != "")
                sql += " and ( " + filter + ")";
            else
                sql += " and (1=0)";
            return sql;
        }
        /// <summary>
        /// Setup errors are swallowed, and DataLoaded is then not raised.
        /// </summary>
        public void LoadData(string filter = "", string key_value="")
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, "custom_field_value", SQL(filter, key_value));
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
                           select new CustomFieldValue()
                           {
                               // A row with no stored value gets id "-1", the same not-yet-stored
                               // marker the other row classes here use, and an empty field value.
                               id = (qry.Element("id").Value != "") ? ((string)qry.Element("id")).Trim() : "-1",
                               FieldType = (CustomFieldType )(int)qry.Element("field_type"),
                               KeyValue = ((string)qry.Element("key_value")).Trim(),
                               FieldValue = (qry.Element("field_value").Value != "") ? ((string)qry.Element("field_value")).Trim() : "",
                               SubLocationLabel = ((string)qry.Element("sub_location_label")).Trim(),
                               Location = (CustomFieldLocation)(int)qry.Element("location"),
                               SubLocation = (CustomFieldSubLocation)(int)qry.Element("sub_location"),
                               CustomFieldDetail = ((string)qry.Element("custom_field_detail_id")).Trim(),
                               DisplayLabel = ((string)qry.Element("display_label")).Trim(),
                               
                           };
                fList = data.ToList<CustomFieldValue>();

                // Rows start unmodified, so loading alone does not count as an edit.
                foreach (CustomFieldValue r in fList)
                    r.Modified = false;
            }
            catch
            {
                fList = new List<CustomFieldValue>();
            }
            if (fDataLoaded != null)
                fDataLoaded(fList);

        }

        /// <summary>
        /// Appends two columns without clearing any existing ones.
        /// </summary>
        public void SetGrid(RadGridView grid)
        {
            GridViewDataColumn column;

            column = new GridViewDataColumn();
            column.Header = ApplicationStrings.DisplayLabel;
            column.Width = GridViewLength.Auto;
            column.DataMemberBinding = new System.Windows.Data.Binding("DisplayLabel");
            grid.Columns.Add(column);

            column = new GridViewDataColumn();
            column.Header = ApplicationStrings.Type;
            column.Width = GridViewLength.Auto;
            column.DataMemberBinding = new System.Windows.Data.Binding("SubLocationLabel");
            grid.Columns.Add(column);
        }
    }
}
