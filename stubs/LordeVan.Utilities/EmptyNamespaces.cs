// Stands in for namespaces of the maker's utility library (and of its older names) that the middle tier imports
// with "using" but from which it uses nothing. Each is declared empty so that the using directives compile.
// (LordeVan.MiddleTier.* namespaces are deliberately not declared here: they belong to the project.)

namespace LordeVan.Utilities.Alerts { }
namespace LordeVan.Utilities.Cache { }
namespace LordeVan.Utilities.Caching { }
namespace LordeVan.Utilities.CommandCenterEmail { }
namespace LordeVan.Utilities.Configuration { }
namespace LordeVan.Utilities.ConfigurationSettings { }
namespace LordeVan.Utilities.FilterInformation { }
namespace LordeVan.Utilities.GenericEnums { }
namespace LordeVan.Utilities.Logging { }
namespace LordeVan.Utilities.Validation { }
namespace LordeVan.Utilities.WebParameters { }
namespace LordeVan.Utilities.General.Constants { }
namespace LordeVan.Utilities.General.DBUtilityClasses { }
namespace LordeVan.Utilities.General.Enumerations { }

// Former names of the same library (SyradexGeneral / SyradexUtilities assemblies)
namespace SyradexGeneral { }
namespace SyradexGeneral.DataAccess { }
namespace SyradexGeneral.Email.Interfaces { }
namespace SyradexUtilities { }
namespace SyradexUtilities.Redis { }

// Other in-house libraries imported without use
namespace LordeVan.Library.DataAccess { }
namespace LordeVan.middletier.notification { }
namespace LordeVan.Models.CarrierOnline { }
