// Stand-in for the Telerik RadControls: RadWindow / WindowBase dialogs (nothing is shown; alerts go to standard output).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    public class WindowBase : ContentControl
    {
        public static readonly DependencyProperty IsTopmostProperty =
            new DependencyProperty("IsTopmost", typeof(bool), typeof(WindowBase));

        public bool? DialogResult { get; set; }

        /// <summary>True between ShowDialog and Close.</summary>
        public bool IsOpen { get; protected set; }

        public event EventHandler<WindowClosedEventArgs> Closed;

        /// <summary>Closes an open window and raises Closed with the current DialogResult; does nothing on a window that is not open.</summary>
        public void Close()
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            RadWindowManager.Current.Open.Remove(this);
            EventHandler<WindowClosedEventArgs> handler = Closed;
            if (handler != null)
                handler(this, new WindowClosedEventArgs { DialogResult = DialogResult });
        }
    }

    /// <summary>The windows that are open, as the window manager lists them.</summary>
    public class RadWindowManager
    {
        public static readonly RadWindowManager Current = new RadWindowManager();
        internal readonly List<WindowBase> Open = new List<WindowBase>();

        public IList<WindowBase> GetWindows()
        {
            return Open.ToArray();
        }
    }

    public class DialogParameters
    {
        public Style WindowStyle { get; set; }
        public object Header { get; set; }
        public object Content { get; set; }
    }

    public class RadWindow : WindowBase
    {
        /// <summary>Opens nothing: marks the window open; Close() ends it.</summary>
        public void ShowDialog()
        {
            IsOpen = true;
            RadWindowManager.Current.Open.Add(this);
        }

        /// <summary>No dialog here: the content's text goes to standard output.</summary>
        public static void Alert(object content)
        {
            Console.Out.WriteLine(TextOf(content));
        }

        /// <summary>No dialog here: "header: content" (or the content alone) goes to standard output.</summary>
        public static void Alert(DialogParameters dialogParameters)
        {
            if (dialogParameters == null)
                throw new ArgumentNullException("dialogParameters");
            string text = TextOf(dialogParameters.Content);
            if (dialogParameters.Header != null)
                text = TextOf(dialogParameters.Header) + ": " + text;
            Console.Out.WriteLine(text);
        }

        private static string TextOf(object content)
        {
            TextBlock block = content as TextBlock;
            if (block != null)
                return block.Text;
            return content == null ? "" : content.ToString();
        }
    }
}
