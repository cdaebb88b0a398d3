/*
 * Runs a SQL query through MySQLDataAccess for the current session and turns the XML it returns
 * into rows of a DomaineValeurDataset. LoadData stores the target dataset, hooks
 * helper_UploadComplete to UploadComplete, then starts the query. The handler parses every data
 * element, replaces Items and raises DataLoaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using SyvoRio;
using SyvoRio.Helpers;
using SyvoRio.Models;
using System.Xml.Linq;

namespace SyvoRio.Models.Data
{
    public class DomaineValeurLoader
    {
        private DataLoadedEvent fDataLoaded;
        public DataLoadedEvent DataLoaded { get { return fDataLoaded; } set { fDataLoaded = value; } }
        public void LoadData(DomaineValeurDataset ds, string tablename, string sql)
        {
            try
            {
                // The dataset is stored and the handler subscribed before Execute, because the
                // handler reads fDomaineValeurDataset when it runs.
                MySQLDataAccess helper = new SyvoRio.Helpers.MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                fDomaineValeurDataset = ds;
                helper.UploadComplete += new Action<string>(helper_UploadComplete);
                helper.Execute();
            }
            catch
            {
                // Raising DataLoaded here still gives the listener its completion signal when
                // setup or Execute throws.
                if (fDataLoaded != null) fDataLoaded();
            }
        }

        /// <summary>
        /// Holds the dataset from the latest LoadData call; the handler fills whichever dataset is
        /// held when it runs.
        /// </summary>
        private DomaineValeurDataset fDomaineValeurDataset;

        private void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument doc = XDocument.Parse(xml);
                // The query is materialized here, so the casts and Trim calls run inside this try.
                // A missing id, domaine or type element then throws here.
                var data = from item in doc.Descendants("data")
                           select new DomaineValeurOldRow()
                           {
                               // A missing color or description element also throws, because Value
                               // is read on a null element.
                               id = (int)item.Element("id"),
                               Domaine = (int)item.Element("domaine"),
                               Color = item.Element("color").Value.Trim(),
                               Type = (int)item.Element("type"),
                               Description = item.Element("description").Value.Trim(),
                           };
                fDomaineValeurDataset.Items = data.ToList();
            }
            catch
            {
            }
            // Runs after success and after a caught failure alike; on failure Items keeps its
            // earlier list.
            if (fDataLoaded != null) fDataLoaded();
        }
    }
}
