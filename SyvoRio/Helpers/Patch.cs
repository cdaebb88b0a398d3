/*
 * Closes every open split button and drop-down button found among an element's visual descendants.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace SyvoRio.Helpers
{
    public class Patch
    {
        public static void CloseAllDropDown(UIElement p)
        {
            foreach (UIElement u in p.GetVisualDescendants())
            {
                // The two checks are independent, and controls of other types are left unchanged.
                if (u is RadSplitButton)
                    (u as RadSplitButton).IsOpen = false;
                if (u is RadDropDownButton)
                    (u as RadDropDownButton).IsOpen = false;
            }
        }
    }
}
