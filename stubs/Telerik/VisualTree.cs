// Stand-in for the visual-tree helper GetVisualDescendants (Silverlight Toolkit), reachable through Telerik.Windows.Controls.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Every element below the given one, depth first: the children of a Panel and the
        /// Content of a ContentControl when that content is an element.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualDescendants(this DependencyObject element)
        {
            if (element == null)
                throw new System.ArgumentNullException("element");
            return Walk(element);
        }

        private static IEnumerable<DependencyObject> Walk(DependencyObject element)
        {
            foreach (UIElement child in ChildrenOf(element))
            {
                yield return child;
                foreach (DependencyObject d in Walk(child))
                    yield return d;
            }
        }

        private static IEnumerable<UIElement> ChildrenOf(DependencyObject element)
        {
            Panel panel = element as Panel;
            if (panel != null)
                return panel.Children.ToArray();
            ContentControl control = element as ContentControl;
            if (control != null && control.Content is UIElement)
                return new[] { (UIElement)control.Content };
            return new UIElement[0];
        }
    }
}
