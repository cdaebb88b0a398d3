// Stand-in for the Telerik RadControls: RadGridView and its column classes (columns are only kept, nothing is drawn).
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadGridView : Control
    {
        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();

        public GridViewColumnCollection Columns { get { return columns; } }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
    }

    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        Star
    }

    public struct GridViewLength
    {
        public GridViewLength(double value)
            : this(value, GridViewLengthUnitType.Pixel)
        {
        }

        public GridViewLength(double value, GridViewLengthUnitType type)
        {
            Value = value;
            UnitType = type;
        }

        public static GridViewLength Auto { get { return new GridViewLength(1, GridViewLengthUnitType.Auto); } }

        public double Value { get; private set; }

        public GridViewLengthUnitType UnitType { get; private set; }
    }

    public class GridViewColumn : DependencyObject
    {
        public GridViewColumn()
        {
            Width = GridViewLength.Auto;
        }

        /// <summary>
        /// These are plain properties here, so bindings and styles cannot set them, unlike
        /// Telerik's GridViewColumn, where Header, Width and IsReadOnly are dependency properties.
        /// </summary>
        public object Header { get; set; }
        public GridViewLength Width { get; set; }
        public bool IsReadOnly { get; set; }
        public Style HeaderCellStyle { get; set; }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    public class GridViewComboBoxColumn : GridViewBoundColumnBase
    {
        public IEnumerable ItemsSource { get; set; }
        public string DisplayMemberPath { get; set; }
        public string SelectedValueMemberPath { get; set; }
    }

    public class RadColorPickerColumn : GridViewBoundColumnBase
    {
    }
}
