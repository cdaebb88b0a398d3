/*
 * Represents a placement of a custom field: it refers to a custom_field row by id and records a
 * location, a sub-location and a label, stored in custom_field_detail. The lifecycle matches the
 * field row: id "-1" means unsaved, the first Update inserts under a new GUID, and later calls
 * update. Each completed write triggers Refresh, which reloads by id through
 * CustomFieldDetailLoader and copies the values back. That loader filters by the session's person
 * type, so a refresh can find no row for a detail the current user cannot see.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows.Threading;


namespace SyvoRio.Models.Data
{
    public class CustomFieldDetail : EditableRow
    {
        private string fCustomField;
        private CustomFieldLocation fLocation;
        private CustomFieldSubLocation fSubLocation;
        private string fSubLocationLabel;

        private bool fRefreshing = false;

        private string fId;

        /// <summary>
        /// Defaults describe an unsaved detail: it is placed on the MF location's page control,
        /// with no label and no field chosen yet.
        /// </summary>
        public CustomFieldDetail()
            : base()
        {
            this.id = "-1";
            this.Location = CustomFieldLocation.cflMF;
            this.SubLocation = CustomFieldSubLocation.cfslPageControl;
            this.SubLocationLabel = "";
            this.CustomField = "";
        }
        
        public string id { get => fId; set => fId = value; }
		
        public object This
        {
            get { return this; }
        }

        public bool Refreshing
        {
            get { return fRefreshing; }
            set { fRefreshing = value; }
        }


        /// <summary>
        /// A modified row is written at once whenever it reports a content change.
        /// </summary>
        protected override void ContentStateChanged()
        {
            if (Modified) Update();
        }

        /// <summary>
        /// Holds the id of the referenced custom_field row, not its label; the grid's combo column
        /// shows the matching DisplayLabel.
        /// </summary>
        public string CustomField
        {
            get
            {
                return fCustomField;
            }
            set
            {
                this.ClearErrors(() => this.CustomField);
                fCustomField = value;
                OnNotify(() => this.CustomField);
            }
        }

        public CustomFieldLocation Location
        {
            get
            {
                return fLocation;
            }
            set
            {
                fLocation = value;
                OnNotify(() => this.Location);
            }
        }

        public CustomFieldSubLocation SubLocation
        {
            get
            {
                return fSubLocation;
            }
            set
            {
                fSubLocation = value;
                OnNotify(() => this.SubLocation);
            }
        }

        public string SubLocationLabel
        {
            get
            {
                return fSubLocationLabel;
            }
            set
            {
                fSubLocationLabel = value;
                OnNotify(() => this.SubLocationLabel);
            }
        }

        /// <summary>
        /// Uses the same escaping as the field row: a\b becomes a\\b and it's becomes it''s, so
        /// values stay inside their quotes.
        /// </summary>
        private static string Escape(string value)
        {
            if (value == null) return "";
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        public override void Update()
        {
            string sql;
            MySQLDataUpdater updater;
            if (this.id != "-1")
            {
                sql = "update custom_field_detail set ";
                sql = sql + "sub_location_label = '" + Escape(SubLocationLabel) + "',";
                sql = sql + "location = " + ((int)Location) + ",";
                sql = sql + "sub_location = " + ((int)SubLocation) + ",";
                // The field reference is quoted because custom_field ids are text, such as the
                // GUIDs that CustomField inserts.
                sql = sql + "custom_field_id = '" + Escape(CustomField) + "'";
                sql = sql + " where id = '" + Escape(this.id) + "'";

                updater = new MySQLDataUpdater(Session.SessionManager.Id, sql);
                updater.UploadComplete += Update_UploadComplete;
                updater.Execute();
            }
            else
            {
                // The id is generated here, before the insert, so Refresh can find the new row by
                // that id as soon as the insert completes.
                this.id = Guid.NewGuid().ToString();

                sql = "insert into custom_field_detail (id, sub_location_label, location, sub_location, custom_field_id) values ( ";
                sql = sql + "'" + Escape(this.id) + "',";
                sql = sql + "'" + Escape(SubLocationLabel) + "',";
                sql = sql + ((int)Location) + ",";
                sql = sql + ((int)SubLocation) + ",";
                sql = sql + "'" + Escape(CustomField) + "'";
                sql += ")";

                updater = new MySQLDataUpdater(Session.SessionManager.Id, sql);
                updater.UploadComplete += Update_UploadComplete;
                updater.Execute();
            }
        }
        
        public override void Delete()
        {
            if (this.id != "'")
            {
                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, "delete from custom_field_detail where id = '" + Escape(this.id) + "'");
                updater.UploadComplete += Delete_UploadComplete;
                updater.Execute();
            }
        }

        private void Update_UploadComplete(string r)
        {
            Refresh();
        }

        public override void Refresh()
        {
            fRefreshing = true;
            CustomFieldDetailLoader loader = new CustomFieldDetailLoader();
            loader.DataLoaded = loader.DataLoaded + Select_UploadComplete;
            loader.LoadData("id = '" + Escape(this.id) + "'");
        }
        
        private void Delete_UploadComplete(string r)
        {
        }

        /// <summary>
        /// Values are copied only on exactly one match; Modified and the refreshing flag are
        /// cleared in every case, so the row stops counting as edited.
        /// </summary>
        private void Select_UploadComplete(List<CustomFieldDetail> list)
        {
            if (list.Count == 1)
            {
                CopyRow(list[0], this);
            }
            Modified = false;
            fRefreshing = false;
        }

        /// <summary>
        /// Each assignment goes through a property and raises a notification; id is left alone
        /// because it selected the row.
        /// </summary>
        private void CopyRow(CustomFieldDetail source, CustomFieldDetail dest)
        {
            dest.CustomField = source.CustomField;
            dest.Location = source.Location;
            dest.SubLocation = source.SubLocation;
            dest.SubLocationLabel = source.SubLocationLabel;
        }
    }
}
