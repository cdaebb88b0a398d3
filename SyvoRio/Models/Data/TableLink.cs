/*
 * Pairs a linked table's name with a field, as two plain strings.
 */
namespace SyvoRio.Models.Data
{
    public class TableLink
    {
        public string TableLinked { get; set; }
        public string Field { get; set; }
    }
}
