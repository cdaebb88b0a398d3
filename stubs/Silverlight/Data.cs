// Stand-in for the Silverlight runtime: System.Windows.Data (Binding, IValueConverter).
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding(string path)
        {
            Path = path;
        }

        /// <summary>The property path of the bound source (kept as text).</summary>
        public string Path { get; set; }

        public IValueConverter Converter { get; set; }
    }
}
