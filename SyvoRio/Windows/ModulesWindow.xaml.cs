/*
 * Dialog for choosing one module from a list. The constructor wraps the list in a Contexte,
 * preselects its first module and makes that Contexte the DataContext, so bindings read Modules
 * and SelectedModule from it. Ok and Cancel set DialogResult to true or false and close. Contexte
 * raises PropertyChanged from each setter and keeps its subscribers through compare-and-swap add
 * and remove accessors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using SyvoRio.Helpers;

using System.Collections.Generic;
using System.Linq;

using Telerik.Windows.Controls;


namespace SyvoRio.Windows
{
    public partial class ModulesWindow : RadWindow
    {
        private Contexte context;
        public Contexte Context
        {
            get
            {
                return context;
            }
            set
            {
                // Replacing Context after construction does not update DataContext, which keeps
                // the earlier instance.
                context = value;
            }
        }

        public ModulesWindow(List<Modules> modules)
        {
            InitializeComponent();

            Context = new Contexte();
            Context.Modules = modules;
            // An empty list gives a null selection through FirstOrDefault; a null list leaves
            // SelectedModule unset and raises no event for it.
            if (modules != null)
                Context.SelectedModule = modules.FirstOrDefault();
            this.DataContext = Context;
        }

        private void RadButton_Click_2(object sender, RoutedEventArgs e)
        {

        }
        #region button_handler
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close so it is already in place when the window closes.
            this.DialogResult = true;
            this.Close();
        }
        #endregion
    }

    public class Contexte : INotifyPropertyChanged
    {
        private Modules selectedModule;
        private List<Modules> modules;

        #region Propriétés
        public Modules SelectedModule
        {
            get
            {
                return selectedModule;
            }
            set
            {
                selectedModule = value;
                RaisePropertyChanged("SelectedModule");
            }
        }

        public List<Modules> Modules
        {
            get
            {
                return this.modules;
            }
            set
            {
                modules = value;
                // Only replacing the list notifies; adding to or removing from the same List
                // raises nothing.
                RaisePropertyChanged("Modules");
            }
        }
        #endregion

        #region Misc Handling
        private PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // This retries until no other thread has changed the field in between. CompareExchange
            // stores the combined delegate only if the field still equals previous, and otherwise
            // returns the newer value to combine again. With A present and B and C added at once,
            // one swap fails, sees A+C, and retries to give A+C+B.
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, combined, previous);

                }
                while (current != previous);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    // Removing the last handler leaves null, so RaisePropertyChanged then does
                    // nothing.
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChanged, remaining, previous);
                }
                while (current != previous);
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {

            if (propertyChanged != null)
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));


        }

        #endregion

    }

}
