/*
 * Holds a single public Text field and has no behavior.
 */
using System.Linq.Expressions;
using System.Windows.Threading;


namespace SyvoRio.Models.Data
{
    public class StandardFilters
    {
        public string Text;
    }
}
