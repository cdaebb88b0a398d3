/*
 * Runs a SQL query through MySQLDataAccess under the current session id, then parses the returned
 * XML into MaterielRow items when the helper raises UploadComplete. The target dataset is kept in
 * a field between LoadData and the callback, which fills it and then raises DataLoaded.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using SyvoRio.Helpers;


namespace SyvoRio.Models.Data
{
    public class MaterielDatasetLoader
    {
        DataLoadedEvent fDataLoaded;
        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        MaterielDataset fMaterielDataset;

        public void LoadData(MaterielDataset ds, string tablename, string sql)
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(
                    Session.SessionManager.Id,
                    tablename, sql
                );
                // Set before Execute so the callback has a dataset to fill; the field holds only
                // the latest one passed in.
                fMaterielDataset = ds;
                helper.UploadComplete += helper_UploadComplete;
                helper.Execute();
            }
            catch (Exception)
            {
            }
        }

        void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument doc = XDocument.Parse(xml);
                // The query is deferred and runs at ToList inside the try, so a missing element,
                // whose cast or Trim throws, is caught.
                var items = from data in doc.Descendants("data")
                       select new MaterielRow
                       {
                           id = (int)data.Element("id"),
                           ActiviteId = ((string)data.Element("activite_id")).Trim(),
                           Ordre = ((int)data.Element("ordre")),
                           Description = ((string)data.Element("description")).Trim(),
                           Quantite = (double)data.Element("quantite"),
                           Unite = (int)data.Element("unite"),

                       };
                fMaterielDataset.Items = items.ToList();
            }
            catch (Exception)
            {
                // On failure the dataset gets an empty list rather than keeping its previous
                // items.
                fMaterielDataset.Items = new List<MaterielRow>();
            }
            // Raised after both success and failure.
            if (fDataLoaded != null) fDataLoaded();
        }

    }
}
