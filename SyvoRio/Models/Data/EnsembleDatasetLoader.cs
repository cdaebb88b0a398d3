/*
 * Runs an SQL query for the current session through MySQLDataAccess. When the XML reply arrives,
 * it turns each data element into an EnsembleRow, replaces the Items of the dataset given to
 * LoadData, then calls DataLoaded.
 */
using System;
using System.Linq;
using SyvoRio.Helpers;
using System.Xml.Linq;

namespace SyvoRio.Models.Data
{
    public class EnsembleDatasetLoader
    {
        private DataLoadedEvent fDataLoaded;
        public DataLoadedEvent DataLoaded
        {
            get
            {
                return fDataLoaded;
            }
            set
            {
                fDataLoaded = value;
            }
        }

        /// <summary>
        /// Set by LoadData and read by the reply handler, so a later LoadData call redirects where
        /// the next reply is stored.
        /// </summary>
        private EnsembleDataset fEnsembleDataset;
        public void LoadData(EnsembleDataset ds, string tablename, string sql)
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                fEnsembleDataset = ds;

                helper.UploadComplete += helper_UploadComplete;
                // If setup or execution throws, the exception is discarded and DataLoaded is not
                // called.
                helper.Execute();
            }
            catch
            {
            }
        }

        void helper_UploadComplete(string xml)
        {
            // Load the result set into our dataset and notify our view
            try
            {
                XDocument result = XDocument.Parse(xml);

                // The conversions run lazily in ToList, inside the try, so a missing or
                // non-numeric days or theme_id leaves Items unchanged while DataLoaded still runs
                // afterwards; a days value of " 12 " trims and converts to 12.
                var query = result.Descendants("data").Select(data => new EnsembleRow 
                { 
                    id        = (String)data.Element("id"),
                    Days      = Convert.ToInt32(((String)data.Element("days")).Trim()), 
                    Ressource = ((String)data.Element("ressource_id")).Trim(),
                    ThemeDesc = ((String)data.Element("theme_desc")).Trim(),
                    Theme = Convert.ToInt32(((String)data.Element("theme_id")).Trim()),
                    StartDate = (DateTime)data.Element("startdate"),
                    Description = ((String)data.Element("description")).Trim()
                });
                
                fEnsembleDataset.Items = query.ToList();
            }
            catch
            {
            }
            // Notify view that data is ready
            if (fDataLoaded != null)
                fDataLoaded();
        }
    }
}
