/*
 * Loads activity rows into an ActiviteDataset by running a SQL query through MySQLDataAccess and
 * parsing its XML reply. LoadData records the target dataset, hooks UploadComplete and calls
 * Execute. helper_UploadComplete turns each "data" element into an ActiviteRow, replaces the
 * dataset's Items and then invokes the DataLoaded delegate. The target is held in one field, so if
 * a second LoadData runs before the first reply arrives, that reply fills the newer dataset.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

using SyvoRio.Helpers;



namespace SyvoRio.Models.Data
{
    using System.Windows.Threading;
    using System.Xml.Linq;


    public class ActiviteDatasetLoader
    {
        
        private DataLoadedEvent fDataLoaded;
        private ActiviteDataset fActiviteDataset;
        

        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        public void LoadData(ActiviteDataset ds, string tablename, string sql)
        {
            try
            {

                var helper = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);

                // The dataset is stored and the handler attached before Execute, so the callback
                // finds its target even if the reply is raised during Execute.
                fActiviteDataset = ds;

                helper.UploadComplete += new Action<string>(helper_UploadComplete);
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
                XDocument doc = XDocument.Parse(xml);

                // The query is converted to a list before it is stored, so a missing text element
                // or a bad number fails inside this try block.
                var rows = from data in doc.Descendants("data")

                           select new ActiviteRow
                           {
                               id = (string)data.Element("id"),
                               Theme = (int)data.Element("theme_id"),
                               Personne = (string)data.Element("personne_id"),
                               GroupeAge = (int)data.Element("groupe_age_id"),
                               TypeActivite = (ActivityType)(int)data.Element("type_activite_id"),
                               Cout = (double)data.Element("cout"),
                               Nom = ((string)data.Element("nom")).Trim(),
                               Description = ((string)data.Element("description")).Trim(),
                               Benefices = ((string)data.Element("benefice")).Trim(),
                               Notes = ((string)data.Element("notes")).Trim(),
                               ThemeDesc = ((string)data.Element("theme")).Trim(),
                               TypeActiviteDesc = ((string)data.Element("typeactivite")).Trim(),
                               GroupeAgeDesc = ((string)data.Element("groupeage")).Trim(),
                               Duree = (double)data.Element("duree"),
                           };


                // Items is replaced, not appended to; if parsing throws, Items keeps its earlier
                // value.
                fActiviteDataset.Items = rows.ToList();
    
            }
            catch
            {
            }

            // This runs outside the try, so listeners are notified even when parsing failed.
            if (fDataLoaded != null)
                fDataLoaded();
        }

       
    }
}
