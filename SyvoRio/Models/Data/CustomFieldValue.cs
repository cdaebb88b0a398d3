/*
 * Represents one stored value of a custom field and keeps it in step with the custom_field_value
 * table. Property setters raise notifications through OnNotify, and when the content state changes
 * while Modified is set, ContentStateChanged calls Update. Update sends an insert (for a row whose
 * id is still "-1", after giving it a new GUID) or an update through MySQLDataUpdater. When the
 * upload completes, Refresh reloads the row by id through CustomFieldValueLoader, copies the
 * stored columns back, and clears Modified and the Refreshing flag. Delete sends a command only
 * for rows that have an id.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls.Navigation;
using System.Linq.Expressions;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;

namespace SyvoRio.Models.Data
{
    public class CustomFieldValue : EditableRow
    {
        private string fCustomFieldDetail;
        private CustomFieldLocation fLocation;
        private CustomFieldSubLocation fSubLocation;
        private string fSubLocationLabel;
        private string fKeyValue;
        private string fFieldValue;
        private string fDisplayLabel;
        private CustomFieldType fFieldType;
        
        /// <summary>
        /// A new row starts with id "-1", the marker that Update and Delete use to tell an unsaved
        /// row from a stored one, plus default location values.
        /// </summary>
        public CustomFieldValue()
        {
            id = "-1";
            Location = CustomFieldLocation.cflMF;
            SubLocation = CustomFieldSubLocation.cfslPageControl;
        }

        public string id { get; set; }

        public object This { get { return this; } }
        
        bool fRefreshing = false;
        /// <summary>
        /// True from the start of Refresh until its reload callback has run, including when the
        /// reload finds no matching row.
        /// </summary>
        public bool Refreshing { get { return fRefreshing;  } set { fRefreshing = value; } }

        /// <summary>
        /// Saves only when the row is marked Modified; any other state change sends nothing to the
        /// database.
        /// </summary>
        protected override void ContentStateChanged()
        {
            if (Modified) Update();
        }
        
        public string CustomFieldDetail
        {
            get { return fCustomFieldDetail; }
            set
            {
                // Clears errors recorded against CustomFieldDetail before the new value is stored.
                // DisplayLabel's setter does the same, and the other setters do not.
                ClearErrors(() => CustomFieldDetail);
                fCustomFieldDetail = value;
                OnNotify(() => CustomFieldDetail);
            }
        }

        public CustomFieldLocation Location
        {
            get { return fLocation; }
            set
            {
                fLocation = value;
                OnNotify(() => Location);
            }
        }

        public CustomFieldSubLocation SubLocation
        {
            get { return fSubLocation; }
            set
            {
                fSubLocation = value;
                OnNotify(() => SubLocation);
            }
        }

        public string SubLocationLabel
        {
            get { return fSubLocationLabel; }
            set
            {
                fSubLocationLabel = value;
                OnNotify(() => SubLocationLabel);
            }
        }
        
        public string KeyValue
        {
            get { return fKeyValue; }
            set
            {
                fKeyValue = value;
                OnNotify(() => KeyValue);
            }
        }

        public string FieldValue
        {
            get { return fFieldValue; }
            set
            {
                fFieldValue = value;
                OnNotify(() => FieldValue);
            }
        }

        public string DisplayLabel
        {
            get { return fDisplayLabel; }
            set
            {
                ClearErrors(() => DisplayLabel);
                fDisplayLabel = value;
                OnNotify(() => DisplayLabel);
            }
        }

        public CustomFieldType FieldType
        {
            get { return fFieldType; }
            set
            {
                fFieldType = value;
                OnNotify(() => FieldType);
            }
        }

        /// <summary>
        /// Chooses between insert and update by the "-1" id marker. Both branches hand the SQL text
        /// to MySQLDataUpdater and reload the row when the upload completes.
        /// </summary>
        public override void Update()
        {
            if (id != "-1")
            {
                // Only key_value and field_value are written here; custom_field_detail_id is set
                // once, at insert.
                string command = "update custom_field_value set ";
                command += "key_value = " + KeyValue.ToSql() + ",";
                command += "field_value = " + FieldValue.ToSql();
                command += " where id = " + (id as string).ToSql();

                MySQLDataUpdater uploader = new MySQLDataUpdater(Session.SessionManager.Id, command);
                uploader.UploadComplete += new Action<string>(Update_UploadComplete);
                uploader.Execute();
            }
            else {
                // The GUID is assigned before the insert is sent, so from here on the row counts
                // as stored and a later Update takes the update branch.
                id = Guid.NewGuid().ToString();
                
                string command = "insert into custom_field_value (id, custom_field_detail_id, key_value, field_value) values ( ";
                command += (id as string).ToSql() + ",";
                command += (CustomFieldDetail as string).ToSql() + ",";
                command += KeyValue.ToSql() + ",";
                command += FieldValue.ToSql();
                command += ")";

                MySQLDataUpdater uploader = new MySQLDataUpdater(Session.SessionManager.Id, command);
                uploader.UploadComplete += new Action<string>(Update_UploadComplete);
                uploader.Execute();
            }
        }

        public override void Delete()
        {
            if (id != "-1")
            {
                // A row still carrying id "-1" has nothing stored to delete, so no command is sent
                // for it. Delete_UploadComplete ignores the result.
                MySQLDataUpdater uploader = new MySQLDataUpdater(Session.SessionManager.Id, "delete from custom_field_value where id = " + (id as string).ToSql());
                uploader.UploadComplete += new Action<string>(Delete_UploadComplete);
                uploader.Execute();                
            }
        }

        void Update_UploadComplete(string r)
        {
            Refresh();
        }

        public override void Refresh()
        {
            // The flag is raised before the asynchronous load starts and is lowered only in
            // Select_UploadComplete. The filter matches on cfv.id, so at most one row is expected.
            fRefreshing = true;
            CustomFieldValueLoader loader = new CustomFieldValueLoader();
            loader.DataLoaded += new DataLoadedCustomFieldValueEvent(Select_UploadComplete);
            loader.LoadData("cfv.id = " + (id as string).ToSql(), "");
        }

        void Delete_UploadComplete(string r)
        {
        }

        void Select_UploadComplete(List<CustomFieldValue> list)
        {
            // Values are copied only when exactly one row comes back. With zero or several matches
            // the current values stay, yet Modified and Refreshing are still cleared.
            if (list != null && list.Count == 1)
            {
                CopyRow(list[0], this);
            }
            
            Modified = false;
            fRefreshing = false;
        }

        /// <summary>
        /// Copies only the three columns that Update persists; Location, SubLocation, the labels
        /// and FieldType keep their current values. Each assignment goes through a setter, so
        /// notifications fire.
        /// </summary>
        private void CopyRow(CustomFieldValue source, CustomFieldValue dest)
        {
            dest.CustomFieldDetail = source.CustomFieldDetail;
            dest.KeyValue = source.KeyValue;
            dest.FieldValue = source.FieldValue;
        }
    }
}
