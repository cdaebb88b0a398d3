// Stand-in for the Silverlight runtime: System.Windows.Data (Binding).
namespace System.Windows.Data
{
    public class Binding
    {
        public Binding(string path)
        {
            Path = path;
        }

        /// <summary>The property path of the bound source (kept as text).</summary>
        public string Path { get; set; }
    }
}
