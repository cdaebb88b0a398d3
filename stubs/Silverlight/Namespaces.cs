// Stand-in for the Silverlight runtime: framework namespaces the code imports that .NET 10 lacks and from which nothing is used.
namespace System.Windows.Controls.Navigation { internal static class NamespaceAnchor { } }
namespace System.Windows.Documents { internal static class NamespaceAnchor { } }
namespace System.Windows.Graphics { internal static class NamespaceAnchor { } }
namespace System.Windows.Ink { internal static class NamespaceAnchor { } }
namespace System.Windows.Media.Animation { internal static class NamespaceAnchor { } }
namespace System.Windows.Messaging { internal static class NamespaceAnchor { } }
namespace System.Windows.Printing { internal static class NamespaceAnchor { } }
namespace System.Windows.Resources { internal static class NamespaceAnchor { } }
namespace System.ServiceModel.DomainServices.Client { internal static class NamespaceAnchor { } }
namespace System.Runtime.InteropServices.Automation { internal static class NamespaceAnchor { } }
namespace System.Data.Objects { internal static class NamespaceAnchor { } }
