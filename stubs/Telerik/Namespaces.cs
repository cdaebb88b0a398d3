// Stand-in for the Telerik RadControls: namespaces the code imports and from which nothing is used.
namespace Telerik.Windows { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Data { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.GridView { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.Navigation { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.TreeView { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.DataVisualization { internal static class NamespaceAnchor { } }
namespace Telerik.Windows.Controls.DataVisualization.Chart { internal static class NamespaceAnchor { } }
