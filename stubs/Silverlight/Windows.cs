// Stand-in for the Silverlight runtime: System.Windows (Deployment, Application, element base classes, Style, MessageBox).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>The running plug-in; its Dispatcher is the UI thread's queue.</summary>
    public sealed class Deployment
    {
        private static readonly Deployment current = new Deployment();

        private Deployment() { Dispatcher = new Dispatcher(); }

        public static Deployment Current { get { return current; } }

        public Dispatcher Dispatcher { get; private set; }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
        public StartupEventArgs(IDictionary<string, string> initParams)
        {
            InitParams = new Dictionary<string, string>(initParams ?? new Dictionary<string, string>());
        }

        /// <summary>The host page's initParams (name=value pairs).</summary>
        public IDictionary<string, string> InitParams { get; private set; }
    }

    public class Application
    {
        public Application()
        {
            Resources = new ResourceDictionary();
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        public event StartupEventHandler Startup;

        /// <summary>
        /// Plays the plug-in's part: raises Startup with the host page's init params on the dispatcher
        /// thread (as Silverlight does on the UI thread) and returns when the handlers are done.
        /// </summary>
        public void RaiseStartup(IDictionary<string, string> initParams)
        {
            StartupEventArgs e = new StartupEventArgs(initParams);
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                StartupEventHandler handler = Startup;
                if (handler != null)
                    handler(this, e);
            });
        }
    }

    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> items = new Dictionary<object, object>();

        /// <summary>A missing key gives null.</summary>
        public object this[object key]
        {
            get
            {
                object value;
                return items.TryGetValue(key, out value) ? value : null;
            }
            set { items[key] = value; }
        }
    }

    /// <summary>
    /// This body is empty here, whereas Silverlight's DependencyObject carries a Dispatcher and
    /// GetValue/SetValue.
    /// </summary>
    public class DependencyObject
    {
    }

    /// <summary>Identifies a property that a Style Setter can set (no property system behind it).</summary>
    public sealed class DependencyProperty
    {
        /// <summary>
        /// This stub has a public constructor, whereas Silverlight has none and creates properties
        /// through DependencyProperty.Register.
        /// </summary>
        public DependencyProperty(string name, Type propertyType, Type ownerType)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
    }

    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1
    }

    public class UIElement : DependencyObject
    {
        public UIElement() { Visibility = Visibility.Visible; }

        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        public FrameworkElement() { Width = double.NaN; }

        public double Width { get; set; }

        public object DataContext { get; set; }
    }

    public enum TextWrapping
    {
        NoWrap = 1,
        Wrap = 2
    }

    public abstract class SetterBase : DependencyObject
    {
    }

    public sealed class SetterBaseCollection : Collection<SetterBase>
    {
    }

    public sealed class Setter : SetterBase
    {
        public Setter(DependencyProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class Style : DependencyObject
    {
        public Style(Type targetType)
        {
            TargetType = targetType;
            Setters = new SetterBaseCollection();
        }

        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; private set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public static class MessageBox
    {
        /// <summary>No dialog here: the text goes to standard output.</summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.Out.WriteLine(messageBoxText);
            // This always returns OK without waiting for a user, whereas Silverlight blocks until
            // the dialog is closed.
            return MessageBoxResult.OK;
        }
    }
}
