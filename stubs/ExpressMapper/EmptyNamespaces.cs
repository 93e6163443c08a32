// Stands in for ExpressMapper namespaces that the middle tier imports but uses nothing from.
namespace ExpressMapper.Extensions { }
namespace ExpressMapper.Services { }
