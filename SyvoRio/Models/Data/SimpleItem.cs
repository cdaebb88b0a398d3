namespace SyvoRio.Models.Data
{
    /// <summary>
    /// An entry of a check list: the ids it stands for, and whether it is ticked.
    /// </summary>
    public class SimpleItem
    {
        public string Ids { get; set; }
        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// The installation a list is asked for.
    /// </summary>
    public class InstallationRow : Row
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// The family daycare (milieu familial) a list is asked for.
    /// </summary>
    public class MilieuFamilialRow : Row
    {
        public string Id { get; set; }
    }
}
