/*
 * Fetches rows for a BcDataset through MySQLDataAccess and fills its Items list once the server's
 * XML reply arrives. LoadData remembers the target dataset and starts the request. The completion
 * handler turns each "data" element into a BcRow and stores the list on that dataset. It then
 * raises DataLoaded, even when the request or the parsing fails, because every exception is
 * swallowed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class BcDatasetLoader
    {
        private DataLoadedEvent fDataLoaded = null;
        /// <summary>
        /// Callback raised after each completed load, whether or not Items was replaced; it may
        /// stay null.
        /// </summary>
        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }
        /// <summary>
        /// Target of the pending load, set by LoadData and read by helper_UploadComplete.
        /// </summary>
        private BcDataset fBcDataset = null;
        public void LoadData(BcDataset ds, string tablename, string sql)
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                fBcDataset = ds;
                // The handler is attached before Execute, so a completion raised during Execute
                // still reaches it.
                helper.UploadComplete += new Action<string>(helper_UploadComplete);
                helper.Execute();
            }
            catch
            {
            }
        }

        void helper_UploadComplete(string xml)
        {
            try
            {
                // Parse the data returned from the server.
                XDocument xDoc = XDocument.Parse(xml);
                // Select Query into XElement
                var items = from data in xDoc.Descendants("data")
                            select new BcRow
                            {
                                // A missing element throws here: a null string fails on Trim, and
                                // an empty number fails in Convert.ToInt32. The integer cast to
                                // TypeBC does not check that the value is a defined member.
                                id = (int)(data.Element("id")),
                                Association = (int)data.Element("association_id"),
                                Nom = ((string)data.Element("nom")).Trim(),
                                PublicKey = ((string)data.Element("public_key")).Trim(),
                                Adresse = ((string)data.Element("adresse")).Trim(),
                                CodePostal = ((string)data.Element("code_postal")).Trim(),
                                VilleDesc = ((string)data.Element("ville")).Trim(),
                                Ville = Convert.ToInt32(((string)data.Element("ville_id")).Trim()),
                                ProvinceId = Convert.ToInt32(((string)data.Element("province_id")).Trim()),
                                MMVisite = Convert.ToInt32(((string)data.Element("mois_debut_visite")).Trim()),
                                DateVisite = Convert.ToInt32(((string)data.Element("date_visite")).Trim()),
                                PlaceDisponible = Convert.ToInt32(((string)data.Element("place_dispo")).Trim()),
                                PlaceTotal = Convert.ToInt32(((string)data.Element("place_total")).Trim()),
                                RefreshAffichagePresence = Convert.ToInt32(((string)data.Element("refresh_affichage_presence")).Trim()),
                                Indicatif1 = ((string)data.Element("indicatif1")).Trim(),
                                Longitude = (double)data.Element("longitude"),
                                Lattitude = (double)data.Element("lattitude"),
                                Tel1Part1 = ((string)data.Element("tel1part1")).Trim(),
                                Type = (TypeBC)(int)(data.Element("type")),
                                SuiviAssiduite = ((string)data.Element("assiduite_id")).Trim(),
                                SuiviReclamation = ((string)data.Element("reclamation_id")).Trim(),
                                Tel1Part2 = ((string)data.Element("tel1part2")).Trim()
                            };
                // ToList runs the whole query inside the try, so one bad row leaves Items
                // unchanged rather than partly filled.
                fBcDataset.Items = items.ToList();
            }
            catch
            {
            }
            // This sits outside the try, so listeners are told even after a parse failure.
            if (fDataLoaded != null)
                fDataLoaded();

        }
    }
}
