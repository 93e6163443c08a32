// Stands in for ExpressMapper namespaces that the middle tier imports but uses nothing from
// (an internal placeholder type each, so that the namespace reaches the other assembly).
namespace ExpressMapper.Extensions { internal static class NamespaceAnchor { } }
namespace ExpressMapper.Services { internal static class NamespaceAnchor { } }
