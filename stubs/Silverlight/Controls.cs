// Stand-in for the Silverlight runtime: System.Windows.Controls (Control, ContentControl, Panel/Grid/StackPanel, Frame, TextBlock).
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    /// <summary>An element holding child elements (the visual tree is Panel.Children and ContentControl.Content).</summary>
    public class Panel : FrameworkElement
    {
        private readonly List<UIElement> children = new List<UIElement>();

        public List<UIElement> Children { get { return children; } }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    /// <summary>Navigation host: remembers the last URI navigated to.</summary>
    public class Frame : Control
    {
        public Uri Source { get; set; }

        public bool Navigate(Uri source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            Source = source;
            return true;
        }
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            Text = "";
            TextWrapping = TextWrapping.NoWrap;
        }

        public string Text { get; set; }

        public TextWrapping TextWrapping { get; set; }
    }
}
