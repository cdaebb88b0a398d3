// Stand-in for the Silverlight runtime: System.Windows.Media (Color, Colors, SolidColorBrush).
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color c = new Color();
            c.A = a;
            c.R = r;
            c.G = g;
            c.B = b;
            return c;
        }
    }

    public static class Colors
    {
        public static Color Red { get { return Color.FromArgb(0xFF, 0xFF, 0x00, 0x00); } }
        public static Color Transparent { get { return Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF); } }
    }

    /// <summary>
    /// This class derives straight from DependencyObject here, whereas in Silverlight it derives
    /// from Brush.
    /// </summary>
    public class SolidColorBrush : DependencyObject
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
