// Stand-in for the XAML compiler's output for ModulesWindow.xaml (no XAML compiler runs here): named fields and InitializeComponent.
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace SyvoRio.Windows
{
    public partial class ModulesWindow
    {
        internal Grid LayoutRoot;
        internal RadButton btnOk;
        internal RadButton btnCancel;

        private bool _contentLoaded;

        /// <summary>Builds the tree that ModulesWindow.xaml describes and hooks the buttons' Click handlers.</summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            this.LayoutRoot = new Grid();
            StackPanel buttons = new StackPanel();
            this.LayoutRoot.Children.Add(buttons);

            this.btnOk = new RadButton();
            this.btnOk.Content = "OK";
            this.btnOk.Click += this.btnOk_Click;
            buttons.Children.Add(this.btnOk);

            this.btnCancel = new RadButton();
            this.btnCancel.Content = "Annuler";
            this.btnCancel.Click += this.btnCancel_Click;
            buttons.Children.Add(this.btnCancel);

            this.Content = this.LayoutRoot;
        }
    }
}
