/*
 * Holds the follow-up data sets. SuiviDataset builds the SQL for follow-up definitions and hands
 * it to a FormationDatasetLoader. The date-count and visit sets keep a MemoryItems list beside the
 * Items shown. Initialize must run before Load, because Load uses the loader that Initialize
 * creates.
 */
using System.Collections.Generic;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Follow-up definitions (table suivi, alias a) matching Filter, loaded through FormationDatasetLoader.
    /// </summary>
    public class SuiviDataset
    {
        /// <summary>
        /// Null until Initialize runs, so calling Load first throws NullReferenceException.
        /// </summary>
        FormationDatasetLoader l;

        /// <summary>
        /// Appended as is after "where", so it must be a complete condition over alias a, for
        /// example a.suivi_type = 211.
        /// </summary>
        public string Filter { get; set; }

        public IEnumerable<SuiviOldRow> Items { get; set; }

        public void Initialize(DataLoadedEvent dataevent)
        {
            l = new FormationDatasetLoader();
            l.DataLoaded = dataevent;
        }

        public void Load()
        {
            // Dates come back as yyyyMMdd text, and null dates and missing descriptions from the
            // domainevaleur left joins come back as empty strings.
            string s = "select a.id, a.suivi_type, a.sub_type, a.titre, coalesce(f.description, '') frequencedesc, coalesce(fr.description, '') frequencerappeldesc,"
                + " coalesce(date_format(a.debut, '%Y%m%d'), '') debut, coalesce(date_format(a.fin, '%Y%m%d'), '') fin, coalesce(st.description, '') suivitypedesc, a.description,"
                + " a.frequence, a.unite, a.frequence_rappel, a.unite_rappel, a.rsg, a.remplacante, a.assistante, a.bac, a.cer, a.aec, a.`dec`, a.email_actif"
                + " from suivi a left join domainevaleur f on f.id = a.frequence left join domainevaleur fr on fr.id = a.frequence_rappel"
                + " left join domainevaleur st on st.id = a.suivi_type where " + Filter;
            l.LoadData(this, "suivi", s);
        }
    }

    /// <summary>
    /// Counts of follow-up dates, filled by SuiviDateStatDatasetLoader.
    /// </summary>
    public class SuiviDateDataset
    {
        public IEnumerable<SuiviDateOldRow> Items { get; set; }

        /// <summary>
        /// Getter only, so each dataset keeps the same list for its whole life.
        /// </summary>
        public List<SuiviDateOldRow> MemoryItems { get; } = new List<SuiviDateOldRow>();

        public void ResetAllChanges()
        {
            // Items gets a new list copied from MemoryItems, so adding to or removing from Items
            // later leaves MemoryItems unchanged. The row objects themselves are shared between
            // the two lists.
            Items = new List<SuiviDateOldRow>(MemoryItems);
        }
    }

    /// <summary>
    /// The yearly visit grid, filled by VisiteMemDatasetLoader.
    /// </summary>
    public class VisiteMemDataset
    {
        public IEnumerable<VisiteMemRow> Items { get; set; }

        public List<VisiteMemRow> MemoryItems { get; } = new List<VisiteMemRow>();
    }

    /// <summary>
    /// A count of follow-up dates by status (traiter).
    /// </summary>
    public class SuiviDateOldRow
    {
        /// <summary>
        /// The status code of the counted dates; Compte is how many dates have it.
        /// </summary>
        public int Traiter { get; set; }
        public int Compte { get; set; }

        public static string GetDescStatus(SuiviStatus status)
        {
            // ResourceManager.GetString returns null when no string bears the status name, and the
            // enum name is then shown as is.
            return ApplicationStrings.ResourceManager.GetString(status.ToString()) ?? status.ToString();
        }
    }
}
