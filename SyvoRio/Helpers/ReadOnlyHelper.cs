/*
 * Declares an empty helper class with no fields or methods.
 */
using System.Windows.Controls;

namespace SyvoRio.Helpers
{
    public class ReadOnlyHelper
    {
    }
}
