/*
 * Loads recipient rows from a query result. LoadData keeps the target dataset, subscribes to the
 * data access object's UploadComplete and runs it for the given table and SQL. When the XML
 * arrives, helper_UploadComplete turns each "data" element into a DestinataireOldRow, replaces the
 * dataset's Items and raises DataLoaded.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data {
	#region Data Loader

	public class DestinataireDatasetLoader {

		private DataLoadedEvent fDataLoaded;
		public DataLoadedEvent DataLoaded {
			get { return fDataLoaded; }
			set { fDataLoaded = value; }
		}

		private DestinataireDataset fDestinataireDataset;

		public void LoadData(DestinataireDataset ds, string tablename, string sql) {
			try {
				MySQLDataAccess DataAccess = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
				// Stored before Execute so the completion handler has a dataset to fill.
				fDestinataireDataset = ds;
				DataAccess.UploadComplete += new System.Action<string>(helper_UploadComplete);
				DataAccess.Execute();
			} catch { }
		}

		private void helper_UploadComplete(string xml) {
			try {
				XDocument xmlSource = XDocument.Parse(xml);

				var rows = xmlSource.Descendants("data").Select(data => new DestinataireOldRow() {
					id = (int)data.Element("id"),
					Statut = (StatutEmail)(int)data.Element("statut"),
					Prenom = (string)data.Element("prenom"),
					Nom = ((string)data.Element("nom")).Trim(),
					Email = ((string)data.Element("email_id")).Trim(),
					Personne = (string)data.Element("personne_id")
				}).ToList();

				fDestinataireDataset.Items = rows;

			} catch {}
			// Raised even when parsing throws, in which case Items keeps its earlier value.
			if (fDataLoaded != null)
				fDataLoaded();
		}

	}
	#endregion

}
