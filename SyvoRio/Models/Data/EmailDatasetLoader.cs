/*
 * Loads email rows into an EmailDataset by sending a table name and SQL query, with the current
 * session id, through MySQLDataAccess. The XML result comes back through UploadComplete. LoadData
 * keeps the target dataset in a field and starts the query. helper_UploadComplete converts each
 * data element into an EmailOldRow, swaps in the new Items list and then raises DataLoaded.
 * Listeners get DataLoaded whether loading worked or failed, so they can only rely on it to mean
 * the attempt has ended.
 */
using System;
using System.Linq;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models;
using System.Xml.Linq;

namespace SyvoRio.Models.Data
{
    public class EmailDatasetLoader
    {
        private DataLoadedEvent fDataLoaded;
        public DataLoadedEvent DataLoaded { get { return fDataLoaded; } set { fDataLoaded = value; } }
        public void LoadData(EmailDataset ds, string tablename, string sql)
        {
            try
            {
                MySQLDataAccess helper = new SyvoRio.Helpers.MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                // Set before Execute so that helper_UploadComplete has a dataset to write into
                // when the result arrives.
                fEmailDataset = ds;
                helper.UploadComplete += new Action<string>(helper_UploadComplete);
                helper.Execute();
            }
            catch
            {
                // If constructing the helper or starting the query throws, completion is still
                // signalled and Items is not touched.
                if (fDataLoaded != null) fDataLoaded();
            }
        }
        private EmailDataset fEmailDataset;
        private void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument doc = XDocument.Parse(xml);
                // The rows are built once, inside this try, before Items is set. Missing id or
                // person elements cast to null. Missing name, message or subject elements, or a
                // missing date or statut, throw here and are caught below.
                var data = from item in doc.Descendants("data")
                           select new EmailOldRow()
                           {
                               // The XElement explicit conversions keep id, sender and person as
                               // strings, while date becomes a DateTime and statut an int.
                               id = (string)item.Element("id"),
                               Expediteur = (string)item.Element("expediteur_id"),
		                       ExpediteurNom = item.Element("nom_ex").Value.Trim(),
		                       ExpediteurPrenom = item.Element("prenom_ex").Value.Trim(),
		                       Date = (DateTime)item.Element("date"),
		                       Message = item.Element("message").Value.Trim(),
		                       Personne = (string)item.Element("personne_id"),
		                       Statut = (int)item.Element("statut"),
		                       Sujet = item.Element("sujet").Value.Trim(),
                           };
                // Items is replaced only once every data element has converted; one bad element
                // leaves the previous list in place.
                fEmailDataset.Items = data.ToList();
            }
            catch
            {
            }
            // Raised after both the successful and the caught path, so listeners should check
            // Items themselves.
            if (fDataLoaded != null) fDataLoaded();
        }
    }
}
