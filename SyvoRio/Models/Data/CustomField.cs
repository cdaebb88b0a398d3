/*
 * Represents one custom field definition (label, type and BC number) and keeps it in step with the
 * custom_field table. A new object has the id "-1", so its first Update inserts it under a fresh
 * GUID and later calls update that row. Every completed insert or update calls Refresh, which
 * reloads the row by id through CustomFieldLoader, copies the stored values back and clears
 * Modified. Values are placed into SQL text after Escape, and each database call runs
 * asynchronously with the session id.
 */
using SyvoRio.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows.Threading;


namespace SyvoRio.Models.Data
{
    public class CustomField : EditableRow
    {
        private string fDisplayLabel;
        private int fBC;
        private CustomFieldType fFieldType;

        private bool fRefreshing = false;

        private string fId;

        /// <summary>
        /// The "-1" id marks the row as not yet stored, so the first Update takes the insert
        /// branch; BC starts as the session's value.
        /// </summary>
        public CustomField()
            : base()
        {
            this.id = "-1";
            this.BC = Session.SessionManager.BC;
            this.FieldType = CustomFieldType.cftVarchar;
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
        /// A modified row is written as soon as its content changes, so edits reach the database
        /// without a separate save step.
        /// </summary>
        protected override void ContentStateChanged()
        {
            if (Modified) Update();
        }

        public string DisplayLabel
        {
            get
            {
                return fDisplayLabel;
            }
            set
            {
                this.ClearErrors(() => this.DisplayLabel);
                fDisplayLabel = value;
                OnNotify(() => this.DisplayLabel);
            }
        }

        public int BC
        {
            get
            {
                return fBC;
            }
            set
            {
                fBC = value;
                OnNotify(() => this.BC);
            }
        }

        public CustomFieldType FieldType
        {
            get
            {
                return fFieldType;
            }
            set
            {
                fFieldType = value;
                OnNotify(() => this.FieldType);
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the text stays inside a quoted SQL literal; for
        /// example O'Brien becomes O''Brien. Null becomes an empty string.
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
                sql = "update custom_field set ";
                sql = sql + "display_label = '" + Escape(DisplayLabel) + "',";
                sql = sql + "field_type = " + ((int)FieldType) + ",";
                sql = sql + "bc_id = " + BC;
                sql = sql + " where id = '" + Escape(this.id) + "'";

                updater = new MySQLDataUpdater(Session.SessionManager.Id, sql);
                updater.UploadComplete += Update_UploadComplete;
                updater.Execute();
            }
            else
            {
                // The GUID is assigned before the insert is sent, so an Update that arrives before
                // completion takes the update branch instead of inserting again.
                this.id = Guid.NewGuid().ToString();

                sql = "insert into custom_field (id, display_label, field_type, bc_id) values ( ";
                sql = sql + "'" + Escape(this.id) + "',";
                sql = sql + "'" + Escape(DisplayLabel) + "',";
                sql = sql + ((int)FieldType) + ",";
                sql = sql + BC; 
                sql += ")";

                updater = new MySQLDataUpdater(Session.SessionManager.Id, sql);
                updater.UploadComplete += Update_UploadComplete;
                updater.Execute();
            }
        }
        
        /// <summary>
        /// Removes the row by id; its completion handler does nothing, so the object's fields stay
        /// as they were.
        /// </summary>
        public override void Delete()
        {
            if (this.id != "'")
            {
                MySQLDataUpdater updater = new MySQLDataUpdater(Session.SessionManager.Id, "delete from custom_field where id = '" + Escape(this.id) + "'");
                updater.UploadComplete += Delete_UploadComplete;
                updater.Execute();
            }
        }

        private void Update_UploadComplete(string r)
        {
            Refresh();
        }

        /// <summary>
        /// The query goes through CustomFieldLoader, which also limits results to the session's BC,
        /// so a row stored under another BC comes back as an empty list.
        /// </summary>
        public override void Refresh()
        {
            fRefreshing = true;
            CustomFieldLoader loader = new CustomFieldLoader();
            loader.DataLoaded = loader.DataLoaded + Select_UploadComplete;
            loader.LoadData("id = '" + Escape(this.id) + "'");
        }
        
        private void Delete_UploadComplete(string r)
        {
        }

        /// <summary>
        /// Values are copied only when exactly one row matches; with zero or several rows the
        /// fields stay unchanged, but Modified and the refreshing flag are still cleared.
        /// </summary>
        private void Select_UploadComplete(List<CustomField> list)
        {
            if (list.Count == 1)
            {
                CopyRow(list[0], this);
            }
            Modified = false;
            fRefreshing = false;
        }

        /// <summary>
        /// Copies through the property setters, so each assignment raises its change notification;
        /// id is not copied because it was the lookup key.
        /// </summary>
        private void CopyRow(CustomField source, CustomField dest)
        {
            dest.DisplayLabel = source.DisplayLabel;
            dest.FieldType = source.FieldType;
            dest.BC = source.BC;
        }
    }
}
