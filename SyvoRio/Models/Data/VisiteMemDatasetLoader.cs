/*
 * Loads rows into a VisiteMemDataset in two steps. LoadData stores the target dataset and starts a
 * MySQLDataAccess query. When the query completes with an XML string, the handler turns each
 * "data" element into a VisiteMemRow, sets the dataset's Items and refills MemoryItems with the
 * same rows. The handler writes to whichever dataset the most recent LoadData stored, then invokes
 * DataLoaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio.Models.Data;
using System.Xml.Linq;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class VisiteMemDatasetLoader
    {
        DataLoadedEvent fDataLoaded;
        VisiteMemDataset fVisiteMemDataset;

        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        public void LoadData(VisiteMemDataset ds, string tablename, string sql)
        {
            try
            {
                // Loading dataset 
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id,tablename,sql);
                // This must be set before Execute, because the completion handler reads the field
                // rather than receiving the dataset.
                fVisiteMemDataset = ds;
                helper.UploadComplete += new Action<string>(helper_UploadComplete);
                helper.Execute();
            }catch{
            }
        }

        /// <summary>
        /// A 12-character string also supplies hour and minute. Strings of 8 to 11 characters give
        /// midnight and ignore the characters after the eighth. An empty string or one under 8
        /// characters gives MinValue. A null input or non-digit text throws, and that exception
        /// surfaces in the parsing handler's catch.
        /// </summary>
        private DateTime ConvertStringToDate(string date) {
            if (date != "") {
                int hour = 0;
                int min =  0;
                int year = 0;
                int month = 0;
                int day =0;
                if (date.Length == 12) { // yyyymmddhhmm
                    hour = Convert.ToInt32(date.Substring(8, 2));
                    min = Convert.ToInt32(date.Substring(10, 2));
                }
                DateTime resDatetime = DateTime.MinValue;
                if (date.Length >= 8) {
                    year = Convert.ToInt32(date.Substring(0, 4));
                    month = Convert.ToInt32(date.Substring(4, 2));
                    day = Convert.ToInt32(date.Substring(6, 2));
                    resDatetime = new DateTime(year, month, day, hour, min, 0);
                }
                return resDatetime;
            }
            return DateTime.MinValue;
        }

        void helper_UploadComplete(string xml)
        {
            try
            {
                // xml parsing
                XDocument doc = XDocument.Parse(xml);

                // Delegate for converting the nodes into item object
                var query = (from data in doc.Descendants("data")
                            select new VisiteMemRow
                            {
                                // A missing child element casts to null. Here that only leaves id
                                // null, but on the trimmed fields it throws, which drops the whole
                                // list.
                                id = (string)data.Element("id"),
                                Nom = ((string)data.Element("nom")).Trim(),
                                Statut = Convert.ToInt32(((string)data.Element("statut")).Trim()),
                                Adresse = ((string)data.Element("adresse")).Trim(),
                                CodePostal = ((string)data.Element("code_postal")).Trim(),
                                VilleDesc = ((string)data.Element("ville")).Trim(),
                                Renouv = ConvertStringToDate((string)data.Element("renouv")),
                                DateReconnaissance = data.Element("date_reconnaissance").Value != "" ? (DateTime)data.Element("date_reconnaissance") : DateTime.MinValue,
                            }).ToList();

                // assignment to the Items property forces the PropertyChanged event to be raised
                // the DataGrid will use this event to refresh its content
                fVisiteMemDataset.Items = query;
                // we need to update the MemoryItems collection
                fVisiteMemDataset.MemoryItems.Clear();
                // Copy data from query inside the memory
                foreach (var item in query)
                    fVisiteMemDataset.MemoryItems.Add(item);
            }catch {           
            }
            // This runs even when parsing failed, in which case Items and MemoryItems keep their
            // previous contents.
            if (fDataLoaded != null)
                fDataLoaded();
        }

    }
}
