/*
 * Loads person records into a PersonneDataset by running a query through MySQLDataAccess and
 * turning the XML reply into PersonRow objects. LoadData stores the target dataset in a field,
 * hooks the helper's UploadComplete event and starts the query. helper_UploadComplete then parses
 * the reply, fills the dataset's Items and MemoryItems with the same rows and resets its changes.
 * A parse failure leaves both collections empty, and DataLoaded is raised after either outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class UserDataSetLoader
    {
        /// <summary>
        /// Raised with no arguments at the end of each completed load, whether rows were read or
        /// parsing failed.
        /// </summary>
        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }
        private DataLoadedEvent fDataLoaded;
        /// <summary>
        /// Assigned only in LoadData and read only by helper_UploadComplete, so the handler writes
        /// into the dataset from the latest LoadData call that reached that assignment.
        /// </summary>
        private PersonneDataset fPersonneDataset;

        public void LoadData(PersonneDataset ds, string tablename, string sql)
        {
            try
            {
                // If the helper's constructor or Execute throws, the empty catch drops the
                // exception, and this call does not raise DataLoaded.
                MySQLDataAccess helper = new MySQLDataAccess(Session.SessionManager.Id, tablename, sql);
                fPersonneDataset = ds;
                helper.UploadComplete += (x) => helper_UploadComplete(x);
                helper.Execute();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the string by position: characters 0-3 give the year, 4-5 the month and 6-7 the
        /// day, and anything after the eighth character is ignored. Null or empty text gives
        /// today's date. A shorter string throws ArgumentOutOfRangeException and non-digits throw
        /// FormatException, and both reach the catch in helper_UploadComplete.
        /// </summary>
        private DateTime ConvertStringToDate(string date)
        {
            if (date != null && date!="")
            {
                DateTime mydate = new DateTime(Convert.ToInt32(date.Substring(0, 4)), Convert.ToInt32(date.Substring(4, 2)), Convert.ToInt32(date.Substring(6, 2)));
                return mydate;
            }
            else return DateTime.Today;
        }

        private void helper_UploadComplete(string xml)
        {
            try
            {
                // Malformed or empty text makes Parse throw, which sends control to the catch
                // below.
                var xmlDoc = XDocument.Parse(xml);

                // ToList runs every row conversion here, inside the try, so one bad row aborts the
                // whole load rather than failing later when Items is enumerated.
                IEnumerable<PersonRow> PersonRow = (from data
                                              in xmlDoc.Descendants("data")
                                              select new PersonRow()
                                              {
                                                  // A missing element cast to string gives null, and
                                                  // the following Trim then throws, as do the int and
                                                  // DateTime casts on a missing element, so every
                                                  // listed element must be present in each row.
                                                  // Assistante, Remplacante, BAC, CER, DEC and AEC use
                                                  // "0" when IsDefined returns false, and are true
                                                  // only for the value 1. DateEmbauche becomes null
                                                  // for empty text, while DateNaissance uses
                                                  // DateTime.MinValue and is never null.
                                                  id = ((string)data.Element("id")).Trim(),
                                                  Ville = (int)data.Element("ville_id"),
                                                  VilleDesc = ((string)data.Element("VilleDesc")).Trim(),
                                                  Adresse = ((string)data.Element("adresse")).Trim(),
                                                  LastVisit = ConvertStringToDate((string)data.Element("last_visit")),
                                                  CodePostal = ((string)data.Element("code_postal")).Trim(),
                                                  Indicatif1=((string)data.Element("indicatif1")).Trim(),
                                                  Indicatif2 = ((string)data.Element("indicatif2")).Trim(),
                                                  ImportKey = ((string)data.Element("import_key")).Trim(),
                                                  Tel1Part1 = ((string)data.Element("tel1part1")).Trim(),
                                                  Tel1Part2 = ((string)data.Element("tel1part2")).Trim(),
                                                  Tel2Part1 = ((string)data.Element("tel2part1")).Trim(),
                                                  Tel2Part2 = ((string)data.Element("tel2part2")).Trim(),
                                                  Note = ((string)data.Element("note")).Trim(),
                                                  Secteur = ((string)data.Element("secteur")).Trim(),
                                                  Usager = ((string)data.Element("usager")).Trim(),                                                  
                                                  Nom = ((string)data.Element("nom")).Trim(),
                                                  Prenom = ((string)data.Element("prenom")).Trim(),
                                                  Sexe = ((string)data.Element("sexe")).Trim(),
                                                  BcDesc = ((string)data.Element("BCDesc")).Trim(),
                                                  MfDesc = ((string)data.Element("MFDesc")).Trim(),
                                                  TypePersonneDesc = ((string)data.Element("personnetypedesc")).Trim(),
                                                  BureauCoord = Convert.ToInt32(((string)data.Element("bc_id")).Trim()),
                                                  Statut = Convert.ToInt32(((string)data.Element("statut")).Trim()),
                                                  Assistante = Convert.ToInt32(((string)data.Element("assistante")).Trim().IsDefined()?((string)data.Element("assistante")).Trim():"0") == 1,
                                                  Remplacante = Convert.ToInt32(((string)data.Element("remplacante")).Trim().IsDefined() ? ((string)data.Element("remplacante")).Trim() : "0") == 1,
                                                  Lien = -100,
                                                  BAC = Convert.ToInt32(((string)data.Element("bac")).Trim().IsDefined() ? ((string)data.Element("bac")).Trim() : "0") == 1,
                                                  CER = Convert.ToInt32(((string)data.Element("cer")).Trim().IsDefined() ? ((string)data.Element("cer")).Trim() : "0") == 1, 
                                                  DEC = Convert.ToInt32(((string)data.Element("dec")).Trim().IsDefined() ? ((string)data.Element("dec")).Trim() : "0") == 1,
                                                  AEC = Convert.ToInt32(((string)data.Element("aec")).Trim().IsDefined() ? ((string)data.Element("aec")).Trim() : "0") == 1,
                                                  MilieuFamilial = ((string)data.Element("mf_id")).Trim(),
                                                  StatutDesc = ((string)data.Element("statutdesc")).Trim(),
                                                  DateModif = ((DateTime)data.Element("date_modif")),                                              
                                                  TypePersonne = Convert.ToInt32(((string)data.Element("personne_type_id")).Trim()),
                                                  Admin = Convert.ToInt32(((string)data.Element("admin")).Trim()),
                                                  Super = Convert.ToInt32(((string)data.Element("super")).Trim()),
                                                  MotPasse = ((string)data.Element("mot_de_passe")).Trim(),
                                                  MotPasseConf = ((string)data.Element("mot_de_passe")).Trim(),
                                                  DateEmbauche = (data.Element("date_embauche").Value != "" ? (DateTime?)data.Element("date_embauche") : (DateTime?)null),
                                                  EmailActif = Convert.ToInt32(((string)data.Element("email_actif")).Trim())==1,
                                                  DateNaissance = new DateTime?(data.Element("date_naissance").Value != "" ? (DateTime)data.Element("date_naissance") : DateTime.MinValue)
                                              }).ToList();
                // Items and MemoryItems get the same PersonRow objects, so an edit made through
                // one collection is visible in the other.
                fPersonneDataset.Items = PersonRow;
                fPersonneDataset.MemoryItems.Clear();
                foreach (PersonRow p in PersonRow)
                    fPersonneDataset.MemoryItems.Add(p);

                // Runs only on success, after both collections hold the new rows; the catch path
                // skips it.
                fPersonneDataset.ResetAllChanges();
            }
            catch (Exception)
            {
                // On failure, Items is replaced with an empty list rather than keeping the
                // previous rows.
                fPersonneDataset.Items = new List<PersonRow>();
                fPersonneDataset.MemoryItems.Clear();
            }
            // Because this runs after both paths, a subscriber sees an empty Items both when the
            // reply held no rows and when parsing failed.
            if (fDataLoaded != null)
                fDataLoaded();




        }
    }
}
