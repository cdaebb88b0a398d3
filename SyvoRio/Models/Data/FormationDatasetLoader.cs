/*
 * Runs a MySQL query through a helper, turns the XML it returns into tracking rows and puts them
 * on a dataset, then calls a no-argument callback. LoadData stores the target dataset in a field,
 * subscribes the completion handler and starts the query. The handler parses the XML and writes
 * the rows into that stored dataset. The callback is raised in LoadData's catch, and at the end of
 * every handler run whether parsing worked or not.
 */
namespace SyvoRio.Models.Data
{
    public class FormationDatasetLoader
    {
        /// <summary>
        /// Callback raised when loading ends, with or without rows; left null, nothing is raised.
        /// </summary>
        private DataLoadedEvent fDataLoaded;

        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        /// <summary>
        /// Set on each LoadData call and read by the completion handler, so two loads in flight on
        /// one loader would both write to the dataset given last.
        /// </summary>
        private SuiviDataset fSuiviDataset;

        public void LoadData(SuiviDataset ds, string tablename, string sql)
        {
            try
            {
                SyvoRio.Helpers.MySQLDataAccess helper = new SyvoRio.Helpers.MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                fSuiviDataset = ds;
                // Subscribed before Execute so that a completion raised from inside Execute still
                // reaches the handler.
                helper.UploadComplete += new System.Action<string>(helper_UploadComplete);
                helper.Execute();
            }
            catch
            {
                // A failure while setting up or starting the query still raises the callback, and
                // the dataset's Items are left as they were.
                if (fDataLoaded != null)
                    fDataLoaded();
            }
        }

        private System.DateTime ConvertStringToDate(string date)
        {
            // Expects at least eight digits as year (four), month (two), day (two); an empty
            // string gives MinValue, and a shorter or non-numeric string throws.
            System.DateTime res = System.DateTime.MinValue;
            if (date != "")
                res = new System.DateTime(System.Convert.ToInt32(date.Substring(0, 4)), System.Convert.ToInt32(date.Substring(4, 2)), System.Convert.ToInt32(date.Substring(6, 2)));
            return res;
        }

        void helper_UploadComplete(string xml)
         {
            try
            {
                System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(xml);
                System.Collections.Generic.List<SuiviOldRow> itemList = new System.Collections.Generic.List<SuiviOldRow>();
                foreach (System.Xml.Linq.XElement itemElement in doc.Descendants("data"))
                {
                    // Rows with empty id or suivi_type are skipped; a missing element of any kind
                    // makes Value throw, which the catch below swallows.
                    if (!(string.IsNullOrEmpty(itemElement.Element("id").Value)) && !(string.IsNullOrEmpty(itemElement.Element("suivi_type").Value)))
                    {
                        SuiviOldRow row = new SuiviOldRow();
                        row.id = itemElement.Element("id").Value;
                        row.SuiviType = (SuiviType)SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("suivi_type").Value, 0);
                        row.SubType = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("sub_type").Value, 0);
                        row.Titre = itemElement.Element("titre").Value;
                        row.FrequenceDesc = itemElement.Element("frequencedesc").Value;
                        row.FrequenceRappelDesc = itemElement.Element("frequencerappeldesc").Value;
                        row.Debut = ConvertStringToDate(itemElement.Element("debut").Value);
                        row.Fin = ConvertStringToDate(itemElement.Element("fin").Value);
                        row.SuiviTypeDesc = itemElement.Element("suivitypedesc").Value;
                        row.Description = itemElement.Element("description").Value;
                        row.Frequence = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("frequence").Value, (int)Frequence.NA);
                        row.Unite = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("unite").Value, 0);
                        row.FrequenceRappel = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("frequence_rappel").Value, (int)Frequence.NA);
                        row.UniteRappel = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("unite_rappel").Value, 0);
                        // Each flag is true only when ToInt returns exactly 1.
                        row.RSG = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("rsg").Value, 0) == 1;
                        row.Remplacante = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("remplacante").Value, 0) == 1;
                        row.Assistante = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("assistante").Value, 0) == 1;
                        row.BAC = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("bac").Value, 0) == 1;
                        row.CER = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("cer").Value, 0) == 1;
                        row.AEC = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("aec").Value, 0) == 1;
                        row.DEC = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("dec").Value, 0) == 1;
                        row.EmailActif = SyvoRio.Helpers.Extensions.ToInt(itemElement.Element("email_actif").Value, 0);
                        itemList.Add(row);
                    }
                }
                // Items is replaced only after the whole document parses, so any exception keeps
                // the earlier list.
                fSuiviDataset.Items = itemList;
            }
            catch
            {
            }
           
            // Raised after both success and a swallowed error, so listeners can tell them apart
            // only through Items.
            if (fDataLoaded != null)
                fDataLoaded();
        }
    }
}
