using System;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// A home visit (table visitemf) as VisiteMFDataset lists and edits it.
    /// </summary>
    public class VisiteMFOldRow
    {
        public string id { get; set; }
        public DateTime Date { get; set; }
        public DateTime Time { get; set; }
        public string Nom { get; set; }
        public string Note { get; set; }
        public string Personne { get; set; }
        public string RSG { get; set; }
        public int Statut { get; set; }
        public string Type { get; set; }
        public int TypeId { get; set; }
    }
}
