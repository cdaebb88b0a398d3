/*
 * Loads custom_field_detail rows asynchronously, returns them as CustomFieldDetail objects through
 * the DataLoaded delegate, and sets up a RadGridView to edit them. The query is scoped by the
 * session's person type before any caller filter is added. SetGrid loads the custom field
 * definitions first and builds the columns only after they arrive, because the field column uses
 * those definitions as its choice list, held in fListFields.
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
    public class CustomFieldDetailLoader
    {
        private DataLoadedCustomFieldDetailEvent fDataLoaded;

        public DataLoadedCustomFieldDetailEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        private List<CustomFieldDetail> fList;

        /// <summary>
        /// Starts from "where 1 = 1" so each condition can be appended with "and". An AdminBC
        /// session sees only details of fields in its own BC. An Educatrice session sees details
        /// whose field BC matches the BC of its MF row. Other person types get no scope condition.
        /// The filter is inserted as raw SQL, so callers must escape any values in it.
        /// </summary>
        private string SQL(string filter)
        {
            string sql = "select * from custom_field_detail where 1 = 1 ";

            if (Session.SessionManager.TypePersonne == (int)PersonneType.AdminBC)
            {
                sql = sql + " and custom_field_id in ( select id from custom_field where bc_id = " + Session.SessionManager.BC + ")";
            }
            if (Session.SessionManager.TypePersonne == (int)PersonneType.Educatrice)
            {
                sql = sql + " and custom_field_id in ( select id from custom_field where bc_id in ( select bc_id from milieu_familial where id = '" + Session.SessionManager.MF + "'))";
            }
            
            if (filter != "") 
                sql = sql + " and ( " + filter + ")";

            return sql;
        }

        /// <summary>
        /// Errors while setting up the request are swallowed, and in that case DataLoaded is never
        /// raised.
        /// </summary>
        public void LoadData(string filter = "")
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, "custom_field_detail", SQL(filter));
                helper.UploadComplete += helper_UploadComplete;
                helper.Execute();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each "data" element becomes one row. A missing element makes Trim or the int cast throw,
        /// and the catch then supplies an empty list. DataLoaded is raised in both cases if it is
        /// assigned.
        /// </summary>
        private void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument XDoc = XDocument.Parse(xml);
                var data = from qry in XDoc.Descendants("data")
                           select new CustomFieldDetail()
                           {
                               id = ((string)qry.Element("id")).Trim(),
                               CustomField = ((string)qry.Element("custom_field_id")).Trim(),
                               SubLocationLabel = ((string)qry.Element("sub_location_label")).Trim(),
                               Location = (CustomFieldLocation)(int)qry.Element("location"),
                               SubLocation = (CustomFieldSubLocation)(int)qry.Element("sub_location"),
                           };
                fList = data.ToList<CustomFieldDetail>();

                // Rows built from the database start unmodified, so they are not treated as
                // pending edits.
                foreach (CustomFieldDetail r in fList)
                    r.Modified = false;
            }
            catch
            {
                fList = new List<CustomFieldDetail>();
            }
            if (fDataLoaded != null)
                fDataLoaded(fList);
        }

        private RadGridView grid;

        /// <summary>
        /// The grid has no columns until the field list arrives and CustomFieldLoaderLoaded runs.
        /// </summary>
        public void SetGrid(RadGridView grid)
        {
            this.grid = grid;

            CustomFieldLoader loader = new CustomFieldLoader();
            loader.DataLoaded = loader.DataLoaded + CustomFieldLoaderLoaded;
            loader.LoadData("");
        }

        private void CustomFieldLoaderLoaded(List<CustomField> list)
        {
            // The same list instance is refilled, so the combo column's ItemsSource keeps pointing
            // at current data.
            fListFields.Clear();
            foreach (CustomField c in list) fListFields.Add(c);

            grid.Columns.Clear();
            GridViewComboBoxColumn cbcolumn;

            cbcolumn = new GridViewComboBoxColumn();
            cbcolumn.Header = ApplicationStrings.Field;
            cbcolumn.Width = GridViewLength.Auto;
            cbcolumn.ItemsSource = fListFields;
            // Stores the selected field's id in CustomField while showing its DisplayLabel.
            cbcolumn.DataMemberBinding = new Binding("CustomField");
            cbcolumn.DisplayMemberPath = "DisplayLabel";
            cbcolumn.SelectedValueMemberPath = "id";
            grid.Columns.Add(cbcolumn);

            cbcolumn = new GridViewComboBoxColumn();
            cbcolumn.Header = ApplicationStrings.Location;
            cbcolumn.Width = GridViewLength.Auto;
            cbcolumn.DataMemberBinding = new Binding("Location");
            cbcolumn.ItemsSource = CustomFieldLocations;
            grid.Columns.Add(cbcolumn);

            cbcolumn = new GridViewComboBoxColumn();
            cbcolumn.Header = ApplicationStrings.SubLocation;
            cbcolumn.Width = GridViewLength.Auto;
            cbcolumn.DataMemberBinding = new Binding("SubLocation");
            cbcolumn.ItemsSource = CustomFieldSubLocations;
            grid.Columns.Add(cbcolumn);

            GridViewDataColumn column;

            column = new GridViewDataColumn();
            column.Header = ApplicationStrings.SectionLabel;
            // The label column takes the remaining width; the combo columns size to their content.
            column.Width = new GridViewLength(1, GridViewLengthUnitType.Star);
            column.DataMemberBinding = new System.Windows.Data.Binding("SubLocationLabel");
            grid.Columns.Add(column);
        }

        /// <summary>
        /// Offers the two locations a detail can be placed at; a new list is built on each read.
        /// </summary>
        private List<CustomFieldLocation> CustomFieldLocations
        {
            get
            {
                return new List<CustomFieldLocation>()
                {                    
                    CustomFieldLocation.cflAutreSuivi,
                    CustomFieldLocation.cflMF
                };
            }
        }

        /// <summary>
        /// The page control is the only sub-location offered.
        /// </summary>
        private List<CustomFieldSubLocation> CustomFieldSubLocations
        {
            get
            {
                return new List<CustomFieldSubLocation>()
                {
                    CustomFieldSubLocation.cfslPageControl
                };
            }
        }

        private List<CustomField> fListFields = new List<CustomField>();

    }
}
