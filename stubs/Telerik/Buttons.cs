// Stand-in for the Telerik RadControls: RadButton, RadDropDownButton, RadSplitButton.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadButton : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>Plays a user's click: raises Click.</summary>
        public void PerformClick()
        {
            RoutedEventHandler handler = Click;
            if (handler != null)
                handler(this, new RoutedEventArgs());
        }
    }

    public class RadDropDownButton : RadButton
    {
        public bool IsOpen { get; set; }
    }

    public class RadSplitButton : ContentControl
    {
        public bool IsOpen { get; set; }
    }
}
