/*
 * Declares the persistence contract on top of Row: each editable row must supply its own Update to
 * save, Delete to remove and Refresh to reload its data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls.Navigation;
using System.Linq.Expressions;
using SyvoRio.Helpers;
using System.Windows.Browser;
using System.Windows.Printing;

namespace SyvoRio.Models.Data
{
    public abstract class EditableRow : Row
    {
        public abstract void Update();

        public abstract void Delete();

        public abstract void Refresh();
    }

}
