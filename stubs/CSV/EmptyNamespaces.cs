// Stands in for the namespaces of an outside CSV library that RequiredDriverInputService imports but uses nothing
// from (an internal placeholder type each, so that the namespace reaches the other assembly).
namespace CSV.Downloads { internal static class NamespaceAnchor { } }
namespace CSV.Schema { internal static class NamespaceAnchor { } }
namespace CSV.Schema.Attributes { internal static class NamespaceAnchor { } }
