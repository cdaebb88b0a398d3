using System;
using System.Linq;
using System.Xml.Linq;

using SyvoRio.Helpers;


namespace SyvoRio.Models.Data
{
    public class SuiviDateStatDatasetLoader
    {
        public DataLoadedEvent DataLoaded { get; set; } // event proceeds data load asynchronously 

        //-----------------------------------------------------------------------------------------
        // Member: fFormationRecueDataset
        // Purpose: Instance of Dataset that will be loaded and sent to the caller
        //-----------------------------------------------------------------------------------------
        private SuiviDateDataset fFormationRecueDataset;

        //-----------------------------------------------------------------------------------------
        // Method: LoadData
        // Purpose: Load data from data services (php script) into the dataset edited
        //-----------------------------------------------------------------------------------------
        public void LoadData(SuiviDateDataset ds, string tablename, string sql)
        {
            // Handle possible errors in the web service
            try
            {
                // load data asynchronously (not needed but it clarify syntax)
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                // Kept in a field for the callback; a second LoadData before completion replaces
                // it.
                fFormationRecueDataset = ds;

                // Subscribed before Execute so the completion callback cannot be missed.
                helper.UploadComplete += helper_UploadComplete;
                helper.Execute();
            }
            catch
            { }
        }

        //-----------------------------------------------------------------------------------------
        // Method: ConvertStringToDate
        // Purpose: Convert a yyyyMMdd string into a date
        //-----------------------------------------------------------------------------------------
        DateTime ConvertStringToDate(string date)
        {
            if (date != "")
            {
                // Characters 0-3 are the year, 4-5 the month, 6-7 the day; a null string throws on
                // Substring.
                DateTime d = new DateTime(Convert.ToInt32(date.Substring(0, 4)),
                     Convert.ToInt32(date.Substring(4, 2)),
                     Convert.ToInt32(date.Substring(6, 2))); return d;
            }
            else return DateTime.MinValue;
        }

        void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument parsedQuery = XDocument.Parse(xml);
                var query = (from data in parsedQuery.Descendants("data")
                            select new SuiviDateOldRow
                            {
                                // The explicit int cast throws when an element is missing or not
                                // an integer; the catch then leaves the dataset as it was.
                                Traiter = (int)data.Element("traiter"),
                                Compte = (int)data.Element("compte")
                            }).ToList();

                fFormationRecueDataset.Items = query;

                fFormationRecueDataset.MemoryItems.Clear();
                foreach (SuiviDateOldRow entry in query)
                {
                    fFormationRecueDataset.MemoryItems.Add(entry);
                }
                // Reset after filling so the loaded rows are not counted as user changes.
                fFormationRecueDataset.ResetAllChanges();
            }
            catch { }

            // Raised outside the try, so callers are notified even when parsing failed.
            if (DataLoaded != null)
                DataLoaded();
        }

    }
}
