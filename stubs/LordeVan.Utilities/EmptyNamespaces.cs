// Stands in for namespaces of the maker's utility library (and of its older names) that the middle tier imports
// with "using" but from which it uses nothing. Each holds only an internal placeholder type: a namespace without
// any type does not reach another assembly's "using", and an internal type captures no name there.
// (LordeVan.MiddleTier.* namespaces are deliberately not declared here: they belong to the project.)

namespace LordeVan.Utilities.Alerts { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.Cache { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.Caching { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.CommandCenterEmail { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.Configuration { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.ConfigurationSettings { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.FilterInformation { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.GenericEnums { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.Logging { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.Validation { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.WebParameters { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.General.Constants { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.General.DBUtilityClasses { internal static class NamespaceAnchor { } }
namespace LordeVan.Utilities.General.Enumerations { internal static class NamespaceAnchor { } }

// Former names of the same library (SyradexGeneral / SyradexUtilities assemblies)
namespace SyradexGeneral { internal static class NamespaceAnchor { } }
namespace SyradexGeneral.DataAccess { internal static class NamespaceAnchor { } }
namespace SyradexGeneral.Email.Interfaces { internal static class NamespaceAnchor { } }
namespace SyradexUtilities { internal static class NamespaceAnchor { } }
namespace SyradexUtilities.Redis { internal static class NamespaceAnchor { } }

// Other in-house libraries imported without use
namespace LordeVan.Library.DataAccess { internal static class NamespaceAnchor { } }
namespace LordeVan.middletier.notification { internal static class NamespaceAnchor { } }
namespace LordeVan.Models.CarrierOnline { internal static class NamespaceAnchor { } }
