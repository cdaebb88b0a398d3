/*
 * Follows the same flow as the ensemble loader but for detail rows. LoadData starts a
 * session-bound MySQLDataAccess query and remembers the target dataset. The reply handler then
 * parses the XML into EnsembleDetailRow items and calls DataLoaded.
 */
using System;
using System.Linq;
using SyvoRio.Helpers;
using System.Xml.Linq;

namespace SyvoRio.Models.Data
{
    public class EnsembleDetailDatasetLoader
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

        private EnsembleDetailDataset fEnsembleDetailDataset;
        public void LoadData(EnsembleDetailDataset ds, string tablename, string sql)
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                fEnsembleDetailDataset = ds;

                helper.UploadComplete += helper_UploadComplete;
                // Any exception from creating or executing the query is discarded, and no
                // DataLoaded call follows.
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

                // id uses an explicit int cast on the element, which throws when the id element is
                // absent, while the string-cast fields throw only at Trim; either way ToList
                // aborts, Items keeps its old list, and DataLoaded still runs after.
                var query = result.Descendants("data").Select(data => new EnsembleDetailRow
                { 
                    id      = (int)data.Element("id"),
                    Day      = Convert.ToInt32(((String)data.Element("day")).Trim()), 
                    Activite = ((String)data.Element("activite_id")).Trim(),
                    Ensemble = ((String)data.Element("ensemble_id")).Trim(),
                    Time     = Convert.ToInt32(((String)data.Element("time")).Trim())
                });
                
                fEnsembleDetailDataset.Items = query.ToList();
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
